/*
 * Code-behind for a page that collects a vendor/user ID, a certificate name, a password and a
 * search string, all bound to a Config_DSCViewModel built with the popup flag passed to the
 * constructor. The vendor and name boxes are suggestion-list boxes fed from the view model's
 * collections and shown in popups. Each popup opens when its box gets focus and closes once a
 * suggestion is picked or focus has left both the box and its list. Picking a suggestion writes
 * its text into the view model. F2 runs the OK command when it can execute, and focus goes to the
 * vendor box after load.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class Config_DSC : Page
    {
        /// <summary>
        /// Created once in the constructor and used by every handler; InitializeControls reads its
        /// lists, so it must be assigned before that call.
        /// </summary>
        private Config_DSCViewModel vm;

        public Config_DSC(bool isPopupMode = false)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupDSCVendorCard);    // Popup content: Vendor/UserID
            Services.ThemeManager.Attach(LstDSCVendor);          // Suggestions list: Vendor/UserID
            Services.ThemeManager.Attach(PopupDSCNameCard);      // Popup content: Certificate Name
            Services.ThemeManager.Attach(LstDSCName);            // Suggestions list: Certificate Name
            vm = new Config_DSCViewModel(isPopupMode);
            this.DataContext = vm;

            // Initialize controls
            InitializeControls();

            // Set focus on load (deferred)
            this.Loaded += (s, e) =>
            {
                // Focus is queued at Input priority so it runs after Loaded returns and
                // higher-priority layout work is done.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtDSCVendor.Focus();
                    Keyboard.Focus(TxtDSCVendor);
                }), DispatcherPriority.Input);
            };

            // F2 = OK / Save
            this.PreviewKeyDown += (s, e) =>
            {
                // PreviewKeyDown tunnels, so F2 is caught here before a focused child box sees it,
                // and marking it handled stops it there. If the command cannot execute, the key
                // passes on unchanged.
                if (e.Key == Key.F2 && vm.OkCommand != null && vm.OkCommand.CanExecute(null))
                {
                    vm.OkCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }

        private void InitializeControls()
        {
            // Vendor/UserID suggestion list
            LstDSCVendor.Visibility = Visibility.Visible;
            TxtDSCVendor.BoxType = QuaraNex.BoxTypes.Suggestion_List;
            TxtDSCVendor.MaxChar = 50;
            // ItemsSource is set before UpdateListBox, so the box is linked to a list that already
            // holds the vendor suggestions.
            LstDSCVendor.ItemsSource = vm.DSCVendorList;
            TxtDSCVendor.UpdateListBox(LstDSCVendor);
            TxtDSCVendor.ShowListAtStartup = true;

            // Certificate Name suggestion list
            LstDSCName.Visibility = Visibility.Visible;
            TxtDSCName.BoxType = QuaraNex.BoxTypes.Suggestion_List;
            TxtDSCName.MaxChar = 100;
            LstDSCName.ItemsSource = vm.DSCNameList;
            TxtDSCName.UpdateListBox(LstDSCName);
            TxtDSCName.ShowListAtStartup = true;

            // Password
            TxtPassword.BoxType = QuaraNex.BoxTypes.Plain_Text;
            TxtPassword.MaxChar = 50;

            // Search String
            TxtSearchString.BoxType = QuaraNex.BoxTypes.Plain_Text;
            TxtSearchString.MaxChar = 100;
        }

        private void TxtDSCVendor_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDSCVendor.IsOpen = true;
        }

        private void TxtDSCVendor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing is deferred to Background priority so focus has settled first: if LostFocus
            // came from a click into the suggestion list, the popup stays open and the selection
            // can land.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDSCVendor.IsKeyboardFocusWithin)
                {
                    PopupDSCVendor.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstDSCVendor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared; that null case is ignored
            // so the view model value is not blanked.
            if (LstDSCVendor.SelectedItem != null)
            {
                vm.SelectedDSCVendor = LstDSCVendor.SelectedItem.ToString();
                PopupDSCVendor.IsOpen = false;
            }
        }

        private void TxtDSCName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDSCName.IsOpen = true;
        }

        private void TxtDSCName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the vendor box, made against the certificate name list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDSCName.IsKeyboardFocusWithin)
                {
                    PopupDSCName.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstDSCName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstDSCName.SelectedItem != null)
            {
                vm.SelectedDSCName = LstDSCName.SelectedItem.ToString();
                PopupDSCName.IsOpen = false;
            }
        }
    }
}
