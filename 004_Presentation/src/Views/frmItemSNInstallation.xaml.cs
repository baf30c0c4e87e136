/*
 * Code-behind for a WPF page that uses a new view model instance as its data context and then sets
 * up every entry box's input type and length limit. Four of the boxes (item, dealer, country,
 * state) are lookups, each paired with a browse helper and a ListBox shown in a popup. For each
 * lookup, gaining focus opens the popup and losing focus closes it unless the list took the focus.
 * Picking a list entry copies its text into the box and closes the popup. A digit filter guards
 * the pincode box, and a helper reports whether the left mouse button is pressed over the page's
 * top bar, side bar or window buttons.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmItemSNInstallation.xaml
    /// </summary>
    public partial class FrmItemSNInstallation : Page
    {
        FrmItemSNInstallationViewModel vm;
        public FrmItemSNInstallation()
        {
            InitializeComponent();
            vm = new FrmItemSNInstallationViewModel();
            DataContext = vm;
            // This must run after InitializeComponent, because the named controls it configures
            // only exist once the XAML has been loaded; calling it earlier would hit null fields.
            initializeControls();
        }

        /// <summary>
        /// Sets each QuaraNex's input type and length cap. The four lookup fields (item, dealer,
        /// country, state) are also tied to a browse helper and to the ListBox inside their popup.
        /// </summary>
        private void initializeControls()
        {
            TxtItemName.BoxType = QuaraNex.TextBoxTypes.Language;
            TxtItemName.MaxChar = 40;
            TxtItemName.MasterType = MasterConstants.ITEM_MAST; // Productcode Master
            // This helper serves the item box first with RecType 3, and is then reused for the
            // dealer box, keeping its MaxElmt of 10.
            CBrHelp1 BrHelp = new CBrHelp1();
            BrHelp.MaxElmt = 10;
            BrHelp.RecType = 3; // Productcode Master
            TxtItemName.UpdateBrowse(BrHelp, false);
            // The box is bound to the ListBox held in PopupItemName, which the focus and selection
            // handlers below open and close.
            TxtItemName.UpdateListBox(LstItemName);
            TxtItemName.ShowListAtStartup = true;

            TxtSerialNo.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtSerialNo.MaxChar = 15;

            TxtInvoiceNo.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtInvoiceNo.MaxChar = 25;

            TxtInvoiceDate.BoxType = QuaraNex.TextBoxTypes.DateControl;
            TxtInvoiceDate.MaxChar = 10;

            TxtInstallationDate.BoxType = QuaraNex.TextBoxTypes.DateControl;
            TxtInstallationDate.MaxChar = 10;

            TxtInstallationWarMonths.BoxType = QuaraNex.TextBoxTypes.Numeric;
            TxtInstallationWarMonths.MaxChar = 4;

            // Only RecType is changed before the same helper is handed to the dealer box, so
            // MaxElmt stays at the 10 set above.
            BrHelp.RecType = 104; // Dealer Master
            TxtDealerName.BoxType = QuaraNex.TextBoxTypes.Language;
            TxtDealerName.MaxChar = 40;
            TxtDealerName.MasterType = MasterConstants.ACC_MAST;
            TxtDealerName.UpdateBrowse(BrHelp, false);
            TxtDealerName.UpdateListBox(LstDealerName);
            TxtDealerName.ShowListAtStartup = true;

            TxtOrganization.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtOrganization.MaxChar = 40;

            TxtContactPerson.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtContactPerson.MaxChar = 40;

            TxtMobileNo.BoxType = QuaraNex.TextBoxTypes.Numeric;
            TxtMobileNo.MaxChar = 80;

            TxtEmailId.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtEmailId.MaxChar = 80;

            TxtAddress.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtAddress.MaxChar = 40;

            // The country list is made visible and emptied before it is bound, so the lookup
            // starts with no leftover entries.
            LstCountry.Visibility = Visibility.Visible;
            LstCountry.Items.Clear();
            TxtCountry.BoxType = QuaraNex.TextBoxTypes.Language;
            TxtCountry.MaxChar = 40;
            TxtCountry.MasterType = MasterConstants.COUNTRY_MAST;// Country
            // Country and state each get their own helper instance, both with RecType 1, instead
            // of sharing the item/dealer one.
            CBrHelp1 cBrHelp = new CBrHelp1();
            cBrHelp.MaxElmt = 10;
            cBrHelp.RecType = 1;
            TxtCountry.UpdateBrowse(cBrHelp, false);
            TxtCountry.UpdateListBox(LstCountry);
            TxtCountry.ShowListAtStartup = true;

            LstState.Visibility = Visibility.Visible;
            LstState.Items.Clear();
            TxtState.BoxType = QuaraNex.TextBoxTypes.Language;
            TxtState.MaxChar = 40;
            TxtState.MasterType = MasterConstants.STATE_MAST;  // State
            CBrHelp1 cBrHelp1 = new CBrHelp1();
            cBrHelp1.MaxElmt = 10;
            cBrHelp1.RecType = 1;
            TxtState.UpdateBrowse(cBrHelp1, false);
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;

            TxtCity.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtCity.MaxChar = 10;

            // No BoxType is set for the pincode box; its digit restriction comes from
            // TxtPincode_MyPreviewTextInput.
            TxtPincode.MaxChar = 10;

            TxtNarration.BoxType = QuaraNex.TextBoxTypes.Text;
            TxtNarration.MaxChar = 94;
        }

        #region ItemName
        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemName.IsOpen = true;
        }

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus fires before focus lands on its new target, so the check is queued at
            // Background priority. By then a click into the list has moved keyboard focus into it,
            // the popup stays open, and SelectionChanged can still run.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemName.IsKeyboardFocusWithin)
                {
                    PopupItemName.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstItemName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and then the box text is left
            // alone. Otherwise the box shows the item's ToString value.
            if (LstItemName.SelectedItem != null)
            {
                TxtItemName.Text = LstItemName.SelectedItem.ToString();
                PopupItemName.IsOpen = false;
            }
        }
        #endregion

        #region DealerName
        private void TxtDealerName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDealerName.IsOpen = true;
        }

        private void TxtDealerName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the item lookup, so clicking into LstDealerName keeps
            // PopupDealerName open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDealerName.IsKeyboardFocusWithin)
                {
                    PopupDealerName.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstDealerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstDealerName.SelectedItem != null)
            {
                TxtDealerName.Text = LstDealerName.SelectedItem.ToString();
                PopupDealerName.IsOpen = false;
            }
        }
        #endregion

        #region Country
        private void TxtCountry_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCountry.IsOpen = true;
        }

        private void TxtCountry_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, so focus moving into LstCountry keeps PopupCountry open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCountry.IsKeyboardFocusWithin)
                {
                    PopupCountry.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstCountry.SelectedItem != null)
            {
                TxtCountry.Text = LstCountry.SelectedItem.ToString();
                PopupCountry.IsOpen = false;
            }
        }
        #endregion

        #region State
        private void TxtState_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupState.IsOpen = true;
        }

        private void TxtState_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, so focus moving into LstState keeps PopupState open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstState.IsKeyboardFocusWithin)
                {
                    PopupState.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstState.SelectedItem != null)
            {
                TxtState.Text = LstState.SelectedItem.ToString();
                PopupState.IsOpen = false;
            }
        }
        #endregion

        private void TxtPincode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is tested. Typing "7" is let through,
            // while typing "a" is marked handled and so never reaches the box.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true only while the left mouse button is down over the top bar menu, the top
        /// bar, the side bar or the window control buttons, or over any element nested inside one
        /// of them.
        /// </summary>
        private bool isNavigationBypass()
        {
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // The walk starts at the innermost element under the pointer and climbs one visual
                // parent at a time. For example, a click on a button inside SideBar reaches
                // SideBar within a few steps and returns true.
                DependencyObject current = System.Windows.Input.Mouse.DirectlyOver as DependencyObject;
                while (current != null)
                {
                    if (current is Presentation.Controls.TopBarMenuMaster ||
                        current is TopBar ||
                        current is SideBar ||
                        current is Presentation.Controls.WindowControlButtons)
                    {                        
                        return true;
                    }
                    // GetParent yields null once the visual root is passed, which ends the loop,
                    // and then false is returned.
                    current = System.Windows.Media.VisualTreeHelper.GetParent(current);
                }
            }

            return false;
        }
    }
}
