/*
 * Drives the licence-file request form. Resend asks the licence server for an OTP and keeps the
 * returned tokenId. Get verifies the typed OTP against that token, runs LicenseValidationService
 * against the resolved company-info store, and then hands the resulting licence context to
 * MainWindow. The IDataErrorInfo indexer serves both as binding validation and as the check the
 * commands run before calling the server. _tokenId is null until a resend succeeds, so resend has
 * to come first for verification to carry a token.
 */
using Heimdall.Licensing;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for requesting a license file with serial number, email and OTP; validation goes
    /// through IDataErrorInfo. The OTP is sent to the e-mail and checked by the licence server, which
    /// then has to confirm the serial number's licence for this machine before its file is written.
    /// </summary>
    public class frmGetLicenseFileViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _serialNo;
        public string SerialNo
        {
            get { return _serialNo; }
            // The equality guard avoids redundant notifications, which matters because each one
            // makes bound validation re-query the indexer.
            set
            {
                if (_serialNo != value)
                {
                    _serialNo = value;
                    onPropertyChanged(nameof(SerialNo));
                }
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    onPropertyChanged(nameof(Email));
                }
            }
        }

        private string _otp;
        public string OTP
        {
            get { return _otp; }
            set
            {
                if (_otp != value)
                {
                    _otp = value;
                    onPropertyChanged(nameof(OTP));
                }
            }
        }

        public ICommand ResendOTPCommand { get; set; }
        public ICommand GetLicenseFileCommand { get; set; }

        /// <summary>
        /// GetLicenseFileCommand stays disabled until all three fields contain non-whitespace text.
        /// </summary>
        public frmGetLicenseFileViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText           = "Get License File",
                    UsedForListing      = false,
                    StarSource          = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand         = new RelayCommand(backCmdExecute)
                }
            };

            ResendOTPCommand = new RelayCommand(resendOTPExecute);
            GetLicenseFileCommand = new RelayCommand(getLicenseFileExecute, canGetLicenseFile);
        }

        /// <summary>
        /// Goes back through the element's navigation host when it has history, and otherwise
        /// closes the element's window. Any other parameter does nothing.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (obj is DependencyObject element)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }

                var window = Window.GetWindow(element);
                window?.Close();
            }
        }

        /// <summary>
        /// One client is shared by the OTP calls and the validation service, so every request comes
        /// from the same instance.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();
        /// <summary>
        /// Set only by a successful resend and replaced on each later one, so verification always
        /// uses the most recent token.
        /// </summary>
        private string _tokenId;

        /// <summary>
        /// Asks the licence server to send the OTP to the e-mail; its refusal is shown.
        /// </summary>
        private async void resendOTPExecute(object obj)
        {
            // The indexer returns error text for an invalid e-mail, and that same text is shown as
            // the message.
            if (!string.IsNullOrEmpty(this["Email"]))
            {
                MessageBox.Show(this["Email"], "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ApiResponse response = await _api.SendOtpAsync("", Email.Trim(), false);
            if (!response.Success)
            {
                // A network failure gets a fixed connection message. Otherwise the server's
                // message is shown, or a fallback when the server gave none.
                MessageBox.Show(response.IsNetworkError ? "Could not reach the licence server. Please check your internet connection." : response.ErrorMessage ?? "The OTP could not be sent.",
                    "Resend OTP", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            _tokenId = response.GetString("tokenId");
            MessageBox.Show("OTP has been sent.", "Resend OTP", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Checks only for presence. E-mail format is checked later by validateAll when the command
        /// runs.
        /// </summary>
        private bool canGetLicenseFile(object obj)
        {
            return !string.IsNullOrWhiteSpace(SerialNo)
                && !string.IsNullOrWhiteSpace(Email)
                && !string.IsNullOrWhiteSpace(OTP);
        }

        /// <summary>
        /// The licence server checks the OTP, then confirms the serial number's licence for this machine;
        /// only then is the licence file written and the licence put in force. Every refusal is shown.
        /// </summary>
        private async void getLicenseFileExecute(object obj)
        {
            // validateAll also rejects a malformed e-mail, which still produces this "fill all
            // required fields" message.
            if (!validateAll())
            {
                MessageBox.Show("Please fill all required fields.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Uses whatever token the last resend stored, which may be null if no resend
            // succeeded.
            ApiResponse otp = await _api.VerifyOtpAsync(_tokenId, "", OTP.Trim());
            if (!otp.Success)
            {
                MessageBox.Show(otp.IsNetworkError ? "Could not reach the licence server. Please check your internet connection." : otp.ErrorMessage ?? "OTP is incorrect or has expired.",
                    "Get License File", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string appPath = System.AppDomain.CurrentDomain.BaseDirectory;
            var (backend, source) = CompInfoConnectionResolver.Resolve();
            // The context is shared with MainWindow and, after success, handed back to it for the
            // heartbeat.
            var ctx = MainWindow.GetOrCreateLicenseContext();
            var result = await new LicenseValidationService(ctx, _api, appPath, new CompInfoLicenseStore(backend, source))
                .RetrieveLicenseFileAsync(SerialNo);
            if (result != ManualRevalidateResult.Success)
            {
                // On a non-network failure, the reason the service recorded on the context is
                // shown, with a fallback text.
                MessageBox.Show(result == ManualRevalidateResult.NetworkError ? "Could not reach the licence server. Please check your internet connection." : ctx.StateReason ?? "The licence server refused this licence.",
                    "Get License File", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Reached only after a successful retrieval, so a failed attempt leaves MainWindow's
            // licence state untouched.
            MainWindow.AdoptLicenseStateForHeartbeat(ctx, appPath, backend, source);
            MessageBox.Show("License file retrieved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// True only when the indexer returns no error for any of the three fields.
        /// </summary>
        private bool validateAll()
        {
            return string.IsNullOrEmpty(this["SerialNo"])
                && string.IsNullOrEmpty(this["Email"])
                && string.IsNullOrEmpty(this["OTP"]);
        }

        #region IDataErrorInfo

        /// <summary>
        /// No object-level error is reported. All errors are per field.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns the error text for a field, or null when it is valid. Field names other than
        /// these three always return null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case "SerialNo":
                        if (string.IsNullOrWhiteSpace(SerialNo)) error = "Serial No. is required";
                        break;
                    case "Email":
                        if (string.IsNullOrWhiteSpace(Email)) error = "Email is required";
                        else if (!isValidEmail(Email)) error = "Invalid email format";
                        break;
                    case "OTP":
                        if (string.IsNullOrWhiteSpace(OTP)) error = "OTP is required";
                        break;
                }
                return error;
            }
        }

        private bool isValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            // Only checks that '@' and '.' both appear somewhere. For example, "a.b@c" passes even
            // though the dot comes before the '@'.
            return email.Contains("@") && email.Contains(".");
        }
        #endregion
    }
}
