/*
 * Hosts the HSN/SAC search page. The constructor creates the view model with the popup-mode flag
 * and binds it as the DataContext. Esc and F2 are routed to the view model's back and search
 * commands. On each Loaded the page sets up the two suggestion-list fields and the code field,
 * then focuses the option field. Picking an option sets the code's length limit and clears the
 * code. Enter or a double-click on the result grid shows the selected row's description in an info
 * popup.
 */
using Presentation.ViewModels;
using Presentation.Services;
using Controller.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmSearchHSN : Page
    {
        /// <summary>
        /// Created once in the constructor, before any handler is wired, so every handler below can
        /// use it without a null check.
        /// </summary>
        private frmSearchHSNViewModel vm;

        /// <summary>
        /// Read-only access to the same instance that serves as the DataContext.
        /// </summary>
        public frmSearchHSNViewModel ViewModel => vm;

        /// <summary>
        /// A parameterless creation falls through to popup mode.
        /// </summary>
        public frmSearchHSN() : this(true)
        {
        }

        public frmSearchHSN(bool isPopupMode)
        {
            InitializeComponent();

            // Attach ThemeManager to page and all UI components
            ThemeManager.Attach(this);
            ThemeManager.Attach(popSelectOptionCard);
            ThemeManager.Attach(popSelectPortalCard);
            ThemeManager.Attach(lstSelectOption);
            ThemeManager.Attach(lstSelectPortal);

            // Initialize ViewModel
            vm = new frmSearchHSNViewModel(isPopupMode);
            this.DataContext = vm;

            // Setup keyboard handling
            this.PreviewKeyDown += frmSearchHSN_PreviewKeyDown;

            // Initialize controls and set focus on page load
            this.Loaded += frmSearchHSN_Loaded;
        }

        /// <summary>
        /// Keyboard-only: Esc exits (via TopMenu back), F2 runs the search.
        /// </summary>
        private void frmSearchHSN_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // PreviewKeyDown tunnels before child controls get the key, so Esc and F2 work even
            // while a text field has focus. Marking the event handled keeps the key from reaching
            // that field.
            if (e.Key == Key.Escape)
            {
                // If TopMenu or its BackCommand is null, Esc is still swallowed but does nothing.
                vm.TopMenu?.BackCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                vm.SearchCommand?.Execute(null);
                e.Handled = true;
            }
        }

        private void frmSearchHSN_Loaded(object sender, RoutedEventArgs e)
        {
            initializeControls();
            // Focus is deferred at Loaded priority so it runs after the pending load work. Focus
            // sets logical focus and Keyboard.Focus sets keyboard focus.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                txtSelectOption.Focus();
                System.Windows.Input.Keyboard.Focus(txtSelectOption);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }



        private void initializeControls()
        {
            // Select Option Field - Editable with suggestion list
            lstSelectOption.Visibility = Visibility.Visible;
            // ItemsSource is cleared first because WPF throws when Items is changed while
            // ItemsSource is set. This matters because the method runs on every Loaded, not just
            // once.
            lstSelectOption.ItemsSource = null;
            lstSelectOption.Items.Clear();
            txtSelectOption.BoxType = 4; // 4 = Editable with suggestion list
            txtSelectOption.MaxChar = 30;
            txtSelectOption.MaxElmt = 2;
            lstSelectOption.ItemsSource = vm.OptionList;
            txtSelectOption.UpdateListBox(lstSelectOption, popSelectOption);
            txtSelectOption.ShowListAtStartup = true;

            // Select Portal Field - Editable with suggestion list
            lstSelectPortal.Visibility = Visibility.Visible;
            lstSelectPortal.ItemsSource = null;
            lstSelectPortal.Items.Clear();
            txtSelectPortal.BoxType = 4; // 4 = Editable with suggestion list
            txtSelectPortal.MaxChar = 20;
            txtSelectPortal.MaxElmt = 2;
            lstSelectPortal.ItemsSource = vm.PortalList;
            txtSelectPortal.UpdateListBox(lstSelectPortal, popSelectPortal);
            txtSelectPortal.ShowListAtStartup = true;

            // HSN/ SAC Code Field - Text box
            txtHSNSACCode.BoxType = 0; // 0 = Text box
            // Starts at 8, the same limit the selection handler uses for any option other than
            // description search.
            txtHSNSACCode.MaxChar = 8;
        }

        private void txtSelectOption_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtSelectOption_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void lstSelectOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (lstSelectOption.SelectedItem != null)
            {
                string selectedOption = lstSelectOption.SelectedItem.ToString();

                // The match is exact. Any other text, even a different casing, gets the
                // 8-character limit; for example, choosing "Search HSN/SAC Description" allows 40
                // characters.
                if(selectedOption == "Search HSN/SAC Description")
                {
                    txtHSNSACCode.MaxChar = 40;
                }
                else
                {
                    txtHSNSACCode.MaxChar = 8;
                }
                // Cleared on every selection so a value typed under the earlier limit, such as a
                // 40-character description, does not stay once the limit drops to 8.
                vm.HSNSACCode = "";
            }

        }

        private void txtSelectPortal_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void txtSelectPortal_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void lstSelectPortal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstSelectPortal.SelectedItem != null)
            {
            }
        }

        /// <summary>
        /// Keyboard-only: Enter/double-click shows Description in popup (same as row double-click).
        /// </summary>
        private void dgSearchHSN_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With no selected row, Enter is left unhandled so the grid's own Enter handling still
            // runs.
            if (e.Key == Key.Return)
            {
                var item = vm.SelectedHSNItem;
                if (item != null)
                {
                    string value = item.Description;
                    // The popup shows only when BlankStr is false. The key is marked handled
                    // either way, as long as a row is selected.
                    if (!CommonFnc.BlankStr(value))
                        PopupService.Instance.ShowInfo("Description", value);
                    e.Handled = true;
                }

            }
        }


        /// <summary>
        /// Same as the Enter path but leaves the event unhandled. It relies on the click having
        /// already updated SelectedHSNItem.
        /// </summary>
        private void dgSearchHSN_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = vm.SelectedHSNItem;
            if (item != null)
            {
                string value = item.Description;
                if (!CommonFnc.BlankStr(value))
                    PopupService.Instance.ShowInfo("Description", value);
            }
        }
    }
}
