/*
 * Hosts the license page and creates the LicensePageViewModel that serves as its DataContext. The
 * constructor's systemInfoOnly flag chooses which control gets keyboard focus after loading. It
 * also decides how the close buttons and Escape behave. In system-info mode, closing goes straight
 * through PopupService. Otherwise Escape first closes the view model's popup, and with no popup
 * open it steps back in the page's navigation history.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class CreateLicensePage
    {
        /// <summary>
        /// Created once in the constructor and also set as DataContext; the close and Escape
        /// handlers read SystemInfoOnly and IsPopupOpen from it.
        /// </summary>
        private readonly LicensePageViewModel vm;

        public CreateLicensePage(bool systemInfoOnly = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new LicensePageViewModel { SystemInfoOnly = systemInfoOnly };
            DataContext = vm;
            // The usage-counter load is started but not awaited, so the constructor returns
            // without waiting for it.
            vm.LoadUsageCounterAsync();

            if (systemInfoOnly)
            {
                Loaded += (s, e) =>
                {
                    // Focus is queued at Input priority, so it runs after the Loaded handler has
                    // returned rather than inside it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Keyboard.Focus(BtnCloseSystemInfo);
                    }), DispatcherPriority.Input);
                };
                // Returning here means only one Loaded handler is attached, so the activation
                // border never competes for focus in system-info mode.
                return;
            }

            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BdrActivateLicense.Focus();
                }), DispatcherPriority.Input);
            };
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        private void BtnCloseSystemInfo_Click(object sender, RoutedEventArgs e)
        {
            PopupService.Instance.Close();
        }

        private void BtnCopyValue_Click(object sender, RoutedEventArgs e)
        {
            // The text to copy comes from the clicked button's Tag; a missing, non-string or blank
            // Tag copies nothing.
            string value = (sender as Button)?.Tag as string;
            if (string.IsNullOrWhiteSpace(value))
                return;

            try
            {
                Clipboard.SetText(value.Trim());
            }
            catch
            {
                // The clipboard may be locked by another process.
            }
        }

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is handled in order: in system-info mode the popup service closes; otherwise
            // an open view-model popup closes; otherwise the page goes back if history allows.
            // When none applies, the key stays unhandled.
            if (e.Key != Key.Escape)
                return;

            if (vm.SystemInfoOnly)
            {
                PopupService.Instance.Close();
                e.Handled = true;
                return;
            }

            if (vm.IsPopupOpen)
            {
                vm.ClosePopup();
                e.Handled = true;
                return;
            }

            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                e.Handled = true;
            }
        }
    }
}
