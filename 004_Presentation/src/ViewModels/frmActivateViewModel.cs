/*
 * Drives the first activation page, where the user either enters a license key or starts a demo.
 * Both paths end by opening frmValidateOtpForActivation through MainWindow.ShowActivationPage.
 * ActivateLicense gets the server date, checks the key with the server and passes the reactivation
 * details on. StartDemoTrial opens the page at once in demo mode. IsBusy and the LicenseKey setter
 * refresh both commands' CanExecute, so the buttons reflect the current state.
 */
using Controller.Helpers;
using Controller.Services;
using CrossCutting.API.DTOs.GWS;
using Heimdall.Licensing;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    public class frmActivateViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ── Fields ─────────────────────────────────────────────────────────────
        private string _licenseKey;
        private bool _isBusy;
        private readonly LicenseApiClient _api = new LicenseApiClient();

        // ── Properties ─────────────────────────────────────────────────────────
        public string LicenseKey
        {
            get => _licenseKey;
            // The key is stored uppercased, and null stays null. Raising CanExecuteChanged enables
            // the Activate button as soon as the text is non-blank.
            set { _licenseKey = value?.ToUpper(); OnPropertyChanged(); ((RelayCommand)ActivateLicenseCommand)?.RaiseCanExecuteChanged(); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            // Both commands are disabled while IsBusy is true.
            set { _isBusy = value; OnPropertyChanged(); ((RelayCommand)ActivateLicenseCommand)?.RaiseCanExecuteChanged(); ((RelayCommand)StartDemoTrialCommand)?.RaiseCanExecuteChanged(); }
        }

        // ── Commands ───────────────────────────────────────────────────────────
        public ICommand ActivateLicenseCommand { get; }
        public ICommand StartDemoTrialCommand  { get; }

        // ── Demo tile visibility ───────────────────────────────────────────────
        // The "Start 1-Day Demo Trial" link is hidden once a demo trial has
        // been used on this machine (registry marker present).
        public bool ShowDemoTrialLink { get; }

        public frmActivateViewModel()
        {
            // Resolved once when this page is built: visible only when no
            // demo marker exists.
            ShowDemoTrialLink = !DemoRegistryMarker.IsRegistered();

            ActivateLicenseCommand = new RelayCommand(
                _ => ActivateLicense(),
                _ => !IsBusy && !string.IsNullOrWhiteSpace(LicenseKey));

            StartDemoTrialCommand = new RelayCommand(
                _ => StartDemoTrial(),
                _ => !IsBusy);
        }

        // ── Actions ────────────────────────────────────────────────────────────
        private void StartDemoTrial()
        {
            // StartDemoTrial runs synchronously, so IsBusy is only set while ShowActivationPage is
            // running.
            if (IsBusy) return;
            IsBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // For a demo, the date passed is the local machine's date rather than the
                // server's, and there is no key.
                MainWindow.ShowActivationPage(new frmValidateOtpForActivation(
                    activationKey:    null,
                    serverDate:       DateTime.Today,
                    isReactivation:   false,
                    registeredMobile: null,
                    registeredEmail:  null,
                    isDemo:           true));
            }
            finally
            {
                IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }

        private async void ActivateLicense()
        {
            // Repeats the command's CanExecute condition, so a call that bypasses the command
            // still gets a message.
            if (string.IsNullOrWhiteSpace(LicenseKey))
            {
                PopupService.Instance.ShowError(
                    "License Key Required",
                    "Please enter your license key to continue");
                return;
            }

            if (IsBusy) return;
            IsBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // Get server date for key validation
                var serverDateResponse = await _api.GetServerDateAsync();
                // A network error and a server-side failure show the same message.
                if (serverDateResponse.IsNetworkError || !serverDateResponse.Success)
                {
                    PopupService.Instance.ShowError(
                        "Connection Error",
                        "Unable to connect to the server. Please check your internet connection and try again.");
                    return;
                }

                var serverDateStr = serverDateResponse.GetString("date");
                // Expects a day, an abbreviated month and a four-digit year in the invariant
                // culture. If parsing fails, the local date is used and the key check still goes
                // ahead.
                if (!DateTime.TryParseExact(serverDateStr, "dd-MMM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var serverDate))
                    serverDate = DateTime.Today;

                var checkResult = await _api.CheckKeyAsync(LicenseKey.Trim(), serverDate);
                // A network error is reported separately from an invalid key, so the user knows to
                // retry.
                if (checkResult.IsNetworkError)
                {
                    PopupService.Instance.ShowError(
                        "Connection Error",
                        "Unable to connect to the server. Please check your internet connection and try again.");
                    return;
                }
                if (!checkResult.Ok)
                {
                    PopupService.Instance.ShowError(
                        "Invalid Key",
                        checkResult.ErrorMessage ?? "The activation key is invalid or has already been used.");
                    return;
                }

                // Key is valid — show OTP screen
                MainWindow.ShowActivationPage(new frmValidateOtpForActivation(
                    activationKey:    LicenseKey.Trim(),
                    serverDate:       serverDate,
                    isReactivation:   checkResult.IsReactivation,
                    registeredMobile: checkResult.RegisteredMobile,
                    registeredEmail:  checkResult.RegisteredEmail,
                    isDemo:           false));
            }
            finally
            {
                IsBusy = false;
                Mouse.OverrideCursor = null;
            }
        }

        #region IDataErrorInfo
        public string Error => null;
        public string this[string columnName]
        {
            get
            {
                // Only LicenseKey has a validation message. Every other column returns null.
                return columnName == nameof(LicenseKey) && string.IsNullOrWhiteSpace(LicenseKey)
                    ? "License key is required"
                    : null;
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        #endregion

    }
}
