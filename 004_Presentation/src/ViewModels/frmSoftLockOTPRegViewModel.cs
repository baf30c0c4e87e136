/*
 * Runs the activation flow in order. Send or Resend checks the mobile and e-mail text, then
 * sendOtpAsync asks LicenseApiClient to send the codes and keeps the returned tokenId. Validate
 * checks that both code fields are filled and sends them with that token to VerifyOtpAsync. The
 * single _api instance and _tokenId are shared by all three commands, so validation has to follow
 * a successful send to carry a token. On a confirmed code the callback given to the constructor
 * runs; every outcome is reported in a MessageBox.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Input;
using Heimdall.Licensing;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for licence activation: collects a mobile number and e-mail, sends and resends
    /// one-time codes, then checks the two codes entered, all through the licence server (its refusal is
    /// shown; only its confirmation counts as validated). It also implements IDataErrorInfo so
    /// bindings can show per-field messages.
    /// </summary>
    public class frmSoftLockOTPRegViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Optional callback from the creator, run after each successful verification; when it is
        /// null, success only shows the message.
        /// </summary>
        private readonly Action _onValidateOtp;
        public frmSoftLockOTPRegViewModel(Action onValidateOtp = null)
        {
            _onValidateOtp = onValidateOtp;
            initializeTopMenu();
            initializeCommands();
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "License Activation",
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }
        private void initializeCommands()
        {
            // Send is enabled only when both fields have text, but Resend has no CanExecute, so
            // its own validateOtpInputs call is what stops it on blank input.
            SendOtpCommand = new RelayCommand(_ => executeSendOtp(),_ => canExecuteSendOtp());
            ResendOtpCommand = new RelayCommand(_ => executeResendOtp());
            ValidateOtpCommand = new RelayCommand(_ => executeValidateOtp(),_ => canExecuteValidateOtp());
        }
        private string _mobile;
        public string Mobile
        {
            get => _mobile;
            set { _mobile = value; onPropertyChanged(nameof(Mobile)); }
        }
        private string _email;
        public string Email
        {
            get => _email;
            set { _email = value; onPropertyChanged(nameof(Email)); }
        }
        private string _mobileOtp;
        public string MobileOtp
        {
            get => _mobileOtp;
            set { _mobileOtp = value; onPropertyChanged(nameof(MobileOtp)); }
        }

        private string _emailOtp;
        public string EmailOtp
        {
            get => _emailOtp;
            set { _emailOtp = value; onPropertyChanged(nameof(EmailOtp)); }
        }
        public ICommand SendOtpCommand { get; private set; }
        public ICommand ResendOtpCommand { get; private set; }
        public ICommand ValidateOtpCommand { get; private set; }
        /// <summary>
        /// A presence test for enabling Send; the format rules are in validateOtpInputs.
        /// </summary>
        private bool canExecuteSendOtp() => !string.IsNullOrWhiteSpace(Mobile) && !string.IsNullOrWhiteSpace(Email);
        private readonly LicenseApiClient _api = new LicenseApiClient();
        /// <summary>
        /// Null until the first successful send and replaced only by a later successful send; a
        /// failed resend keeps the previous token.
        /// </summary>
        private string _tokenId;
        /// <summary>
        /// Has the licence server send the OTPs to Mobile and Email (a fresh activation's send); a refusal
        /// is shown and false returned. The token of the last send is the one the codes are checked against.
        /// </summary>
        private async Task<bool> sendOtpAsync()
        {
            ApiResponse response = await _api.SendOtpAsync(Mobile.Trim(), Email.Trim(), true);
            if (!response.Success)
            {
                // A network failure gets fixed text; otherwise the server's ErrorMessage is shown,
                // or the fallback text when it is null.
                MessageBox.Show(response.IsNetworkError ? "Could not reach the licence server. Please check your internet connection." : response.ErrorMessage ?? "The OTP could not be sent.",
                    "Send OTP", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            _tokenId = response.GetString("tokenId");
            return true;
        }
        /// <summary>
        /// Handler for SendOtpCommand: the input check runs first and no request goes out when it
        /// fails; success is announced only when sendOtpAsync returns true.
        /// </summary>
        private async void executeSendOtp()
        {
            if (!validateOtpInputs(out string error))
            {
                MessageBox.Show(error, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (await sendOtpAsync())
                MessageBox.Show("OTP sent successfully to your mobile and email.", "Success",MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Same path as executeSendOtp, including the same send flag, so a resend also replaces
        /// _tokenId on success; only the success text differs.
        /// </summary>
        private async void executeResendOtp()
        {
            if (!validateOtpInputs(out string error))
            {
                MessageBox.Show(error, "Validation Error",MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (await sendOtpAsync())
                MessageBox.Show("OTP resent successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private bool canExecuteValidateOtp() => !string.IsNullOrWhiteSpace(MobileOtp) && !string.IsNullOrWhiteSpace(EmailOtp);
        private async void executeValidateOtp()
        {
            if (!validateOtpVerification(out string error))
            {
                MessageBox.Show(error, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Codes are trimmed before sending; if no send has succeeded yet, _tokenId is still
            // null and is passed as it is.
            ApiResponse response = await _api.VerifyOtpAsync(_tokenId, MobileOtp.Trim(), EmailOtp.Trim());
            if (!response.Success)
            {
                MessageBox.Show(response.IsNetworkError ? "Could not reach the licence server. Please check your internet connection." : response.ErrorMessage ?? "OTP is incorrect or has expired.",
                    "Validate OTP", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBox.Show("OTP validated successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            // The callback runs only after the success box is dismissed, since MessageBox.Show
            // blocks until then.
            _onValidateOtp?.Invoke();
        }
        /// <summary>
        /// Navigation history is tried first, then the owning window is closed; a parameter that is
        /// not a DependencyObject does nothing.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }
                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }
        private bool validateOtpInputs(out string error)
        {
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(Mobile))
            {
                error = "Mobile number is required.";
                return false;
            }
            // Length is measured on the untrimmed text and only the length is tested, e.g. "98765
            // 4321" with its inner space has length 10 and passes.
            if (Mobile.Length < 10)
            {
                error = "Please enter a valid mobile number.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(Email))
            {
                error = "Email is required.";
                return false;
            }
            // Each character only has to appear somewhere in the text, e.g. "a.b@c" passes because
            // it contains both.
            if (!Email.Contains("@") || !Email.Contains("."))
            {
                error = "Please enter a valid email address.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only presence is checked here; the code values themselves are checked by the licence
        /// server in executeValidateOtp.
        /// </summary>
        private bool validateOtpVerification(out string error)
        {
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(MobileOtp))
            {
                error = "Mobile OTP is required.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(EmailOtp))
            {
                error = "Email OTP is required.";
                return false;
            }
            return true;
        }
        public string Error => null;
        /// <summary>
        /// Repeats the rules of validateOtpInputs and validateOtpVerification with shorter messages
        /// so bound fields can show errors; names outside the four cases give null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(Mobile):
                        if (string.IsNullOrWhiteSpace(Mobile))
                            result = "Mobile is required.";
                        else if (Mobile.Length < 10)
                            result = "Invalid mobile number.";
                        break;
                    case nameof(Email):
                        if (string.IsNullOrWhiteSpace(Email))
                            result = "Email is required.";
                        else if (!Email.Contains("@") || !Email.Contains("."))
                            result = "Invalid email format.";
                        break;
                    case nameof(MobileOtp):
                        if (string.IsNullOrWhiteSpace(MobileOtp))
                            result = "Mobile OTP is required.";
                        break;
                    case nameof(EmailOtp):
                        if (string.IsNullOrWhiteSpace(EmailOtp))
                            result = "Email OTP is required.";
                        break;
                }
                    return result;
            }
        } 
        /// <summary>
        /// There is no CallerMemberName attribute here, so every setter passes its own name with
        /// nameof.
        /// </summary>
        protected void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
