/*
 * Sets up the item print details page: the constructor binds a new view model, configures the
 * page's input boxes in code and handles Escape. Three picker boxes are string boxes fed from the
 * view model's lists and show their list when entered. A click in a list copies the picked entry
 * into its box and closes that box's popup. All remaining boxes get the same numeric format.
 * Escape goes back when the page's navigation history allows it, and otherwise closes the window
 * hosting the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for ItemPrintDet.xaml
    /// </summary>
    public partial class ItemPrintDet : Page
    {
        /// <summary>
        /// Created in the constructor before initializeControls runs, because that method binds the
        /// view model's lists.
        /// </summary>
        private ItemPrintDetViewModel vm;

        public ItemPrintDet()
        {
            InitializeComponent();
            
            // Initialize ViewModel
            vm = new ItemPrintDetViewModel();
            DataContext = vm;
            
            // Initialize ListBoxes and set item sources
            initializeControls();
            
            // Escape is handled in PreviewKeyDown, the tunnelling pass, so it reaches the page
            // before a focused box can consume it.
            wireEvents();
        }

        private void wireEvents()
        {
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Uses the navigation service of the page's host; with no host or no back history,
                // the window is closed instead.
                var nav = NavigationService.GetNavigationService(this);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
                else
                {
                    // Window.GetWindow returns null when the page is not in a window, in which
                    // case Escape only marks the key handled.
                    var window = Window.GetWindow(this);
                    if (window != null)
                        window.Close();
                }
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Runs after InitializeComponent so the named controls exist, and after the view model is
        /// created so its lists can be bound.
        /// </summary>
        private void initializeControls()
        {
            // Initialize TypeOfDetails ListBox
            LstTypeOfDetails.Visibility = Visibility.Visible;
            // A ListBox's Items must be empty before ItemsSource is set, or WPF throws an
            // InvalidOperationException.
            LstTypeOfDetails.Items.Clear();
            // A string box of up to 40 characters whose entries come from the list below; MaxElmt
            // is 5 here and 3 for the other two pickers.
            TxtTypeOfDetails.BoxType = Presentation.Controls.BoxType.Strings;
            TxtTypeOfDetails.MaxChar = 40;
            TxtTypeOfDetails.MaxElmt = 5;
            LstTypeOfDetails.ItemsSource = vm.TypeOfDetailsList;
            // Links the box to its list after ItemsSource is set, so the list already holds the
            // view model's entries.
            TxtTypeOfDetails.UpdateListBox(LstTypeOfDetails);
            // Opens the list as soon as the box is entered, which is why the GotFocus handlers
            // below do nothing.
            TxtTypeOfDetails.ShowListAtStartup = true;
            
            // Initialize FieldToBeUsed ListBox
            LstFieldToBeUsed.Visibility = Visibility.Visible;
            // Same setup as the type-of-details picker, but with MaxElmt 3.
            LstFieldToBeUsed.Items.Clear();
            TxtFieldToBeUsed.BoxType = Presentation.Controls.BoxType.Strings;
            TxtFieldToBeUsed.MaxChar = 40;
            TxtFieldToBeUsed.MaxElmt = 3;
            LstFieldToBeUsed.ItemsSource = vm.FieldToBeUsedList;
            TxtFieldToBeUsed.UpdateListBox(LstFieldToBeUsed);
            TxtFieldToBeUsed.ShowListAtStartup = true;
            
            // Initialize AmtBasis ListBox
            LstAmtBasis.Visibility = Visibility.Visible;
            // Third picker, set up the same way as the one above.
            LstAmtBasis.Items.Clear();
            TxtAmtBasis.BoxType = Presentation.Controls.BoxType.Strings;
            TxtAmtBasis.MaxChar = 40;
            TxtAmtBasis.MaxElmt = 3;
            LstAmtBasis.ItemsSource = vm.AmtBasisList;
            TxtAmtBasis.UpdateListBox(LstAmtBasis);
            TxtAmtBasis.ShowListAtStartup = true;
            
            // Set up all TextBox Format properties
            TxtItemGrp.BoxType = Presentation.Controls.BoxType.Double;
            TxtItemGrp.MaxChar = 2;
            TxtItemGrp.MaxDecimal = 0;
            
            TxtItemMRP.BoxType = Presentation.Controls.BoxType.Double;
            TxtItemMRP.MaxChar = 2;
            TxtItemMRP.MaxDecimal = 0;
            
            TxtAddField.BoxType = Presentation.Controls.BoxType.Double;
            TxtAddField.MaxChar = 2;
            TxtAddField.MaxDecimal = 0;
            
            // Column Configuration section
            TxtQty.BoxType = Presentation.Controls.BoxType.Double;
            TxtQty.MaxChar = 2;
            TxtQty.MaxDecimal = 0;
            
            TxtUnitName.BoxType = Presentation.Controls.BoxType.Double;
            TxtUnitName.MaxChar = 2;
            TxtUnitName.MaxDecimal = 0;
            
            TxtPrice.BoxType = Presentation.Controls.BoxType.Double;
            TxtPrice.MaxChar = 2;
            TxtPrice.MaxDecimal = 0;
            
            TxtQtyAltUnit.BoxType = Presentation.Controls.BoxType.Double;
            TxtQtyAltUnit.MaxChar = 2;
            TxtQtyAltUnit.MaxDecimal = 0;
            
            TxtUnitNameAltUnit.BoxType = Presentation.Controls.BoxType.Double;
            TxtUnitNameAltUnit.MaxChar = 2;
            TxtUnitNameAltUnit.MaxDecimal = 0;
            
            TxtPriceAltUnit.BoxType = Presentation.Controls.BoxType.Double;
            TxtPriceAltUnit.MaxChar = 2;
            TxtPriceAltUnit.MaxDecimal = 0;
            
            TxtListPrice.BoxType = Presentation.Controls.BoxType.Double;
            TxtListPrice.MaxChar = 2;
            TxtListPrice.MaxDecimal = 0;
            
            TxtDiscPercent.BoxType = Presentation.Controls.BoxType.Double;
            TxtDiscPercent.MaxChar = 2;
            TxtDiscPercent.MaxDecimal = 0;
            
            TxtDiscountAmount.BoxType = Presentation.Controls.BoxType.Double;
            TxtDiscountAmount.MaxChar = 2;
            TxtDiscountAmount.MaxDecimal = 0;
            
            TxtDiscountAmountPerUnit.BoxType = Presentation.Controls.BoxType.Double;
            TxtDiscountAmountPerUnit.MaxChar = 2;
            TxtDiscountAmountPerUnit.MaxDecimal = 0;
            
            TxtAmount.BoxType = Presentation.Controls.BoxType.Double;
            TxtAmount.MaxChar = 2;
            TxtAmount.MaxDecimal = 0;
            
            // Bill Sundries Configuration
            TxtTotalWidthLeft.BoxType = Presentation.Controls.BoxType.Double;
            TxtTotalWidthLeft.MaxChar = 2;
            TxtTotalWidthLeft.MaxDecimal = 0;
            
            TxtBillSundryName.BoxType = Presentation.Controls.BoxType.Double;
            TxtBillSundryName.MaxChar = 2;
            TxtBillSundryName.MaxDecimal = 0;
            
            TxtBillSundryShort.BoxType = Presentation.Controls.BoxType.Double;
            TxtBillSundryShort.MaxChar = 2;
            TxtBillSundryShort.MaxDecimal = 0;
            
            TxtPercentage.BoxType = Presentation.Controls.BoxType.Double;
            TxtPercentage.MaxChar = 2;
            TxtPercentage.MaxDecimal = 0;
            
            TxtAmountRight.BoxType = Presentation.Controls.BoxType.Double;
            TxtAmountRight.MaxChar = 2;
            TxtAmountRight.MaxDecimal = 0;
            
            // Batch Configuration
            TxtBatchNo.BoxType = Presentation.Controls.BoxType.Double;
            TxtBatchNo.MaxChar = 2;
            TxtBatchNo.MaxDecimal = 0;
            
            TxtExpiryDate.BoxType = Presentation.Controls.BoxType.Double;
            TxtExpiryDate.MaxChar = 2;
            TxtExpiryDate.MaxDecimal = 0;
            
            // Table Width Configuration (Right Page)
            TxtTotalWidthRight.BoxType = Presentation.Controls.BoxType.Double;
            TxtTotalWidthRight.MaxChar = 2;
            TxtTotalWidthRight.MaxDecimal = 0;
        }
        
        #region TypeOfDetails Event Handlers
        
        private void TxtTypeOfDetails_GotFocus(object sender, RoutedEventArgs e)
        {
            // ShowListAtStartup already handles popup display
        }
        
        /// <summary>
        /// Leaving the box runs no check; whatever text it holds stays as entered.
        /// </summary>
        private void TxtTypeOfDetails_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// SelectionChanged also fires when the selection is cleared or the source is reset, so a
        /// null item is ignored. Picking the entry that is already selected raises no event and
        /// leaves the popup open. A row the box highlights itself (its list opening, filtering as a key is typed, the
        /// arrow keys) is no pick: only a click in the list is taken here (Enter in the box takes its highlighted row).
        /// </summary>
        private void LstTypeOfDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTypeOfDetails.SelectedItem != null && LstTypeOfDetails.IsMouseOver && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // The box receives the item's string form, and closing the popup ends the pick.
                TxtTypeOfDetails.Text = LstTypeOfDetails.SelectedItem.ToString();
                PopupTypeOfDetails.IsOpen = false;
            }
        }
        
        #endregion
        
        #region FieldToBeUsed Event Handlers
        
        private void TxtFieldToBeUsed_GotFocus(object sender, RoutedEventArgs e)
        {
            // ShowListAtStartup already handles popup display
        }
        
        private void TxtFieldToBeUsed_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        
        private void LstFieldToBeUsed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same click-only guard as the type-of-details list, so keyboard highlighting does not
            // overwrite the typed text.
            if (LstFieldToBeUsed.SelectedItem != null && LstFieldToBeUsed.IsMouseOver && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Copies the clicked entry's string form into the box and closes this box's popup.
                TxtFieldToBeUsed.Text = LstFieldToBeUsed.SelectedItem.ToString();
                PopupFieldToBeUsed.IsOpen = false;
            }
        }

        #endregion

        #region AmtBasis Event Handlers

        private void TxtAmtBasis_GotFocus(object sender, RoutedEventArgs e)
        {
            // ShowListAtStartup already handles popup display
        }

        /// <summary>
        /// As with the other pickers, leaving this box does nothing.
        /// </summary>
        private void TxtAmtBasis_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void LstAmtBasis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null item after a reset, or a selection made without a mouse click over the list,
            // leaves the box unchanged.
            if (LstAmtBasis.SelectedItem != null && LstAmtBasis.IsMouseOver && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Writes the picked entry into the amount basis box and closes its popup.
                TxtAmtBasis.Text = LstAmtBasis.SelectedItem.ToString();
                PopupAmtBasis.IsOpen = false;
            }
        }

        #endregion
    }
}
