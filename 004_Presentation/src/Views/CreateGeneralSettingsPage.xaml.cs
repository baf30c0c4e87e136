/*
 * Sets up the general-settings page around a single GeneralSettingsViewModel, which becomes the
 * DataContext. The view model drives the page through events: progress start and completion go to
 * BusyPG, and RequestClose navigates back. The two audit toggle handlers re-read the model after
 * each click so the toggles show the model's value. Escape closes an open popup overlay first, and
 * navigates back only when no popup is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class CreateGeneralSettingsPage : Page
    {
        /// <summary>
        /// Assigned once in the constructor; every handler and event subscription below uses this
        /// same instance.
        /// </summary>
        private readonly GeneralSettingsViewModel vm;

        public CreateGeneralSettingsPage()
        {
            InitializeComponent();

            // Attach ThemeManager to this new Page
            Services.ThemeManager.Attach(this);

            // Initialize VM
            vm = new GeneralSettingsViewModel();
            this.DataContext = vm;

            // Start the progress bar when VM requests it
            vm.StartProgressRequested += (duration) =>
            {
                BusyPG.Start(duration, false);
            };

            vm.CompleteProgressRequested += () =>
            {
                BusyPG.Complete();
            };

            this.Loaded += (s, e) =>
            {
                // This ensures we don't have repeated space key events
                ToggleAudit.Focus();
            };

            // Close Page
            vm.RequestClose += () =>
            {
                // NavigationService is null when the page is not hosted in a navigation frame, and
                // GoBack throws when there is no back entry, so both are checked first.
                if (this.NavigationService != null && this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            };
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        private void ToggleAudit_Click(object sender, RoutedEventArgs e)
        {
            // Keep the button state in sync with model
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs at Background priority, after the click's own toggle and any binding update
                // have been processed. The toggle ends up checked only when AuditTrail is exactly
                // "Y"; any other value, including null, unchecks it.
                ToggleAudit.IsChecked = (vm.AuditTrail == "Y");
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void ToggleDetailedAudit_Click(object sender, RoutedEventArgs e)
        {
            // Keep the button state in sync with model
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ToggleDetailedAudit.IsChecked = (vm.DetailedAuditTrail == "Y");
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // An open popup takes priority: Escape closes it and stops there, without
                // navigating back.
                if (vm.IsPopupOverlayOpen)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                }
                else
                {
                    if (this.NavigationService != null && this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                        // The key is marked handled only when an action was taken, so an unused
                        // Escape keeps routing.
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
