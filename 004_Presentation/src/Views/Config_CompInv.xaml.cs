/*
 * Code-behind for a WPF inventory-settings page. Its view model is built once in the constructor,
 * set as DataContext and wired to the busy indicator before the page loads. On Loaded it limits
 * three fields to a single typed or pasted digit by hooking the TextBox inside each named control,
 * caps two count fields at two characters, and binds six option lists to their pick-list boxes. It
 * then places the expander's header toggle in the tab order and focuses the batch toggle. Popups
 * close through the view model, from the close button or from Escape, which otherwise navigates
 * back.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class Config_CompInv : Page
    {
        /// <summary>
        /// Set once in the constructor and used by the close and Escape handlers; Loaded reads the
        /// same object back through DataContext.
        /// </summary>
        private CompConfigInvViewModel vm;

        public Config_CompInv()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupStockValueMethodCard);
            Services.ThemeManager.Attach(LstStockValueMethod);
            Services.ThemeManager.Attach(PopupSalesPurcAccountWithCard);
            Services.ThemeManager.Attach(LstSalesPurcAccountWith);
            Services.ThemeManager.Attach(PopupStockAccountWithCard);
            Services.ThemeManager.Attach(LstStockAccountWith);
            Services.ThemeManager.Attach(PopupDiscountTypeCard);
            Services.ThemeManager.Attach(LstDiscountType);
            Services.ThemeManager.Attach(PopupMarkupTypeCard);
            Services.ThemeManager.Attach(LstMarkupType);
            Services.ThemeManager.Attach(PopupDontMaintainStockBalCard);
            Services.ThemeManager.Attach(LstDontMaintainStockBal);

            vm = new CompConfigInvViewModel();
            this.DataContext = vm;
            // Subscribed here rather than on Loaded, so each handler is added once per page
            // instance however often the page loads.
            vm.StartProgressRequested += (duration) => BusyPG.Start(duration);
            vm.CompleteProgressRequested += () => BusyPG.Complete();

            this.Loaded += FrmCompConfigInv_Loaded;
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        /// <summary>
        /// Runs after the page's control templates are applied, which both visual-tree searches
        /// below depend on; before that the searched controls have no visual children and the
        /// searches return null.
        /// </summary>
        private void FrmCompConfigInv_Loaded(object sender, RoutedEventArgs e)
        {
            attachValidationToControl("TxtQtyDecimal");
            attachValidationToControl("TxtItemWiseDiscDecimal");
            attachValidationToControl("TxtAltQtyDecimal");
            // MaxChar caps these two count fields at two characters.
            TxtNoOfLastTranForSale.MaxChar = 2;
            TxtNoOfLastTransInPurc.MaxChar = 2;

            if (this.DataContext is CompConfigInvViewModel vm)
            {
                LstStockValueMethod.Visibility = Visibility.Visible;
                // Each pick list follows the same order: clear ItemsSource to detach any earlier
                // collection, set the box's mode and limits, bind the view model's options, hand
                // the list to the box, then set ShowListAtStartup.
                LstStockValueMethod.ItemsSource = null;
                TxtStockValueMethod.BoxType = 4;
                TxtStockValueMethod.MaxChar = 50;
                TxtStockValueMethod.MaxElmt = 3;
                LstStockValueMethod.ItemsSource = vm.StockValueMethodOptions;
                TxtStockValueMethod.UpdateListBox(LstStockValueMethod);
                TxtStockValueMethod.ShowListAtStartup = true;

                LstSalesPurcAccountWith.Visibility = Visibility.Visible;
                LstSalesPurcAccountWith.ItemsSource = null;
                TxtSalesPurcAccountWith.BoxType = 4;
                TxtSalesPurcAccountWith.MaxChar = 50;
                TxtSalesPurcAccountWith.MaxElmt = 3;
                LstSalesPurcAccountWith.ItemsSource = vm.SalesPurcAccountWithOptions;
                TxtSalesPurcAccountWith.UpdateListBox(LstSalesPurcAccountWith);
                TxtSalesPurcAccountWith.ShowListAtStartup = true;

                LstStockAccountWith.Visibility = Visibility.Visible;
                LstStockAccountWith.ItemsSource = null;
                TxtStockAccountWith.BoxType = 4;
                TxtStockAccountWith.MaxChar = 50;
                TxtStockAccountWith.MaxElmt = 3;
                LstStockAccountWith.ItemsSource = vm.StockAccountWithOptions;
                TxtStockAccountWith.UpdateListBox(LstStockAccountWith);
                TxtStockAccountWith.ShowListAtStartup = true;

                LstDiscountType.Visibility = Visibility.Visible;
                LstDiscountType.ItemsSource = null;
                TxtDiscountType.BoxType = 4;
                TxtDiscountType.MaxChar = 50;
                TxtDiscountType.MaxElmt = 3;
                LstDiscountType.ItemsSource = vm.DiscountTypeOptions;
                TxtDiscountType.UpdateListBox(LstDiscountType);
                TxtDiscountType.ShowListAtStartup = true;

                LstMarkupType.Visibility = Visibility.Visible;
                LstMarkupType.ItemsSource = null;
                TxtMarkupType.BoxType = 4;
                TxtMarkupType.MaxChar = 50;
                TxtMarkupType.MaxElmt = 3;
                LstMarkupType.ItemsSource = vm.MarkupTypeOptions;
                TxtMarkupType.UpdateListBox(LstMarkupType);
                TxtMarkupType.ShowListAtStartup = true;

                LstDontMaintainStockBal.ItemsSource = null;
                TxtDontMaintainStockBal.BoxType = 4;
                TxtDontMaintainStockBal.MaxChar = 50;
                TxtDontMaintainStockBal.MaxElmt = 3;
                LstDontMaintainStockBal.ItemsSource = vm.DontMaintainStockBalOptions;
                TxtDontMaintainStockBal.UpdateListBox(LstDontMaintainStockBal);
                TxtDontMaintainStockBal.ShowListAtStartup = true;
            }
            // The expander's header toggle comes from its template rather than from the XAML, so
            // it is found by walking the visual tree; the first ToggleButton reached is the one
            // that gets the tab index.
            var toggleButton = findToggleButtonInVisualTree(ShowMoreFeaturesExpander);
            if (toggleButton != null)
            {
                toggleButton.TabIndex = 28;
            }
            // Puts initial keyboard focus on the batch toggle once the page is shown.
            Keyboard.Focus(TglBatch);
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own descendants, and
        /// children are visited in index order. The result is the first ToggleButton met on that
        /// walk, or null when there is none or parent is null.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton findToggleButtonInVisualTree(DependencyObject parent)
        {
            if (parent == null) return null;

            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                var toggleButton = child as System.Windows.Controls.Primitives.ToggleButton;
                if (toggleButton != null)
                {
                    return toggleButton;
                }

                var result = findToggleButtonInVisualTree(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        private void TxtStockValueMethod_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtStockValueMethod_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtSalesPurcAccountWith_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtSalesPurcAccountWith_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtStockAccountWith_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtStockAccountWith_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtDiscountType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtDiscountType_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtMarkupType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtMarkupType_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtDontMaintainStockBal_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtDontMaintainStockBal_LostFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Looks up the named control, then the first TextBox inside it, and hooks three guards on
        /// it: digit-only typing, a MaxLength of 1, and a paste filter. A name that FindName does
        /// not resolve, or a control without a TextBox inside, is skipped silently.
        /// </summary>
        private void attachValidationToControl(string controlName)
        {
            var control = this.FindName(controlName) as FrameworkElement;
            if (control != null)
            {
                var textBox = findTextBoxInVisualTree(control);
                if (textBox != null)
                {
                    textBox.PreviewTextInput += decimalTextBox_PreviewTextInput;
                    textBox.MaxLength = 1;
                    DataObject.AddPastingHandler(textBox, decimalTextBox_Pasting);
                }
            }
        }

        /// <summary>
        /// Same depth-first walk as findToggleButtonInVisualTree, returning the first TextBox found
        /// or null.
        /// </summary>
        private TextBox findTextBoxInVisualTree(DependencyObject parent)
        {
            if (parent == null) return null;
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is TextBox textBox)
                    return textBox;
                var result = findTextBoxInVisualTree(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Allows a keystroke only when it is a single digit and the box is empty or has a
        /// selection to replace. Example: with "3" in the box and nothing selected, typing "5" is
        /// blocked; selecting the "3" first lets "5" replace it, and a letter is blocked either
        /// way.
        /// </summary>
        private void decimalTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex("^[0-9]$");
            if (!regex.IsMatch(e.Text))
            {
                e.Handled = true;
                return;
            }
            var textBox = sender as TextBox;
            // A sender that is not a TextBox skips this check, leaving only the digit test.
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text) && textBox.SelectionLength == 0)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Cancels any paste whose data is not a string or fails the same one-digit pattern used
        /// for typing, so "7" can be pasted but "12" or "a" cannot.
        /// </summary>
        private void decimalTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var pastingText = (string)e.DataObject.GetData(typeof(string));
                var regex = new System.Text.RegularExpressions.Regex("^[0-9]$");
                if (!regex.IsMatch(pastingText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Escape first closes an open popup through the view model; with none open it goes back if
        /// the navigation history allows, and otherwise leaves the key unhandled so it keeps
        /// bubbling.
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The field is set in the constructor, so it is available here even before Loaded
                // has run.
                if (vm.IsPopupOverlayOpen)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                }
                else if (this.NavigationService != null && this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                    e.Handled = true;
                }
            }
        }
    }
}
