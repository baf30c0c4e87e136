/*
 * Drives the mobile-data upload page from a view model that owns the upload state. On the first
 * Loaded the page validates the BDEP ID inside a processing state, then shows the bulk upload
 * status. It also starts a 30-second timer that refreshes that status while nothing is processing
 * and a UID exists. Keys map Escape to QuitRec and F2 to the start-upload command. The view
 * model's close requests either navigate back at once or after a deferral. CloseAndCleanup, which
 * runs from Unloaded and from both close paths, stops the timer and calls the view model's
 * Cleanup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Services;
using CrossCutting.Constants;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmUploadMobileData : Page
    {
        private FrmUploadMobileDataViewModel vm;
        private DispatcherTimer _statusPollingTimer;
        /// <summary>
        /// Loaded can fire again when the page re-enters the visual tree, so this flag keeps BDEP
        /// ID validation to the first load only.
        /// </summary>
        private bool _validateUIDDone = false;

        public FrmUploadMobileData()
        {
            InitializeComponent();

            // Attach theme controls for dynamic theme changes
            ThemeManager.Attach(this);       // BusyBackground → Page.Background

            vm = new FrmUploadMobileDataViewModel();
            this.DataContext = vm;

            this.Loaded += FrmUploadMobileData_Loaded;
            this.Unloaded += FrmUploadMobileData_Unloaded;
            this.PreviewKeyDown += FrmUploadMobileData_PreviewKeyDown;
            vm.RequestClose += Vm_RequestClose;
            vm.RequestDeferredClose += Vm_RequestDeferredClose;
        }

        private void FrmUploadMobileData_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_validateUIDDone)
            {
                _validateUIDDone = true;
                // Validation runs synchronously between the two state calls, and the cursor
                // override is cleared afterwards so the normal cursor returns.
                vm.SetProcessingState(true);
                vm.ValidateBDEPID();
                vm.SetProcessingState(false);
                Mouse.OverrideCursor = null;
            }

            // Show InfoText based on IsProcessing
            vm.ShowBulkUploadStatus();

            if (DevEnv.DEBUG_MODE)
            {
                BtnOldUpload.Visibility = Visibility.Visible;
            }

            // Initialize and start polling timer
            if (_statusPollingTimer == null)
            {
                _statusPollingTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(30) // Poll/Time interval
                };
                _statusPollingTimer.Tick += StatusPollingTimer_Tick;
                _statusPollingTimer.Start();
            }

            // The focus change is queued at Input priority rather than done inside Loaded, and the
            // button is focused only when upload is enabled.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (vm.IsUploadEnabled)
                {
                    BtnStartUpload?.Focus();
                }
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void FrmUploadMobileData_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseAndCleanup();
        }

        /// <summary>
        /// Can run more than once, for example from a close request and again from Unloaded. After
        /// the first call the timer block is skipped, but vm.Cleanup is called each time.
        /// </summary>
        public void CloseAndCleanup()
        {
            if (_statusPollingTimer != null)
            {
                _statusPollingTimer.Stop();
                // Detaching the handler as well as stopping the timer means a tick already queued
                // cannot call back into this page.
                _statusPollingTimer.Tick -= StatusPollingTimer_Tick;
                _statusPollingTimer = null;
            }
            vm?.Cleanup();
        }

        private void StatusPollingTimer_Tick(object? sender, EventArgs e)
        {
            // Only poll if not processing, so manual actions always have priority
            if (!vm.IsProcessing && vm.HasUID)
            {
                // A missing UID also skips the refresh, so the timer does nothing until the view
                // model has one.
                vm.ShowBulkUploadStatus();
            }
        }

        /// <summary>
        /// Public entry so a host can forward key presses to the same handling the page uses
        /// itself.
        /// </summary>
        public void HandleKeyDown(object sender, KeyEventArgs e)
        {
            FrmUploadMobileData_PreviewKeyDown(sender, e);
        }

        private void FrmUploadMobileData_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 1. EXIT
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                vm.QuitRec();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is marked handled even when the command cannot execute, so it never reaches
                // parent handlers.
                if (vm.StartUploadCommand.CanExecute(null))
                {
                    vm.StartUploadCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Shift+F10 and Shift+F11 are swallowed with no action, so they stop here instead
                // of bubbling on.
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.F11 && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                e.Handled = true;
                return;
            }
        }

        private void Vm_RequestClose(object sender, EventArgs e)
        {
            // While processing, a close request is refused with a beep and the page stays open
            // with its timer running.
            if (vm.IsProcessing)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            CloseAndCleanup();
            // Navigates back only if this page is still the current content, so a late request
            // cannot pop a different page.
            if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            }
        }

        private void Vm_RequestDeferredClose(object sender, EventArgs e)
        {
            // Defer navigation so the pending click can finish before the page closes.
            // BeginInvoke ensures this still runs on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CloseAndCleanup();
                if (Presentation.Services.NavigationService.Instance.CurrentContent != this) return;
                // Unlike Vm_RequestClose, this path also checks CanGoBack and does not check
                // IsProcessing.
                if (Presentation.Services.NavigationService.Instance.CanGoBack)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                }
            }), DispatcherPriority.Background);
        }
    }
}
