/*
 * Runs a two-stage OTP identity check before licence activation. The first button press validates
 * the contact fields and asks the server to send an OTP, keeping the token id it returns. The
 * second press joins the four-box codes and verifies them against that token. After verification
 * the flow takes one of three paths: a demo saves its data and writes a registry marker, a
 * reactivation runs the licence validation service with the registered contacts, and a new
 * activation opens the licence activation page. IsOtpSent and IsBusy switch the button between
 * stages and gate both commands, while two dispatcher timers drive the 60-second resend cooldown
 * and clear the resend notice.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Presentation.Commands;
using Heimdall.Licensing;
using Presentation.Services;
using Presentation.Views;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Exposes field errors in two ways: through the explicit Validate methods, which set the Error
    /// properties, and through the IDataErrorInfo indexer, which checks only for required fields.
    /// </summary>
    public class frmValidateOtpForActivationViewModel : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Passed unchanged to the activation page or to the reactivation call, together with
        /// ServerDate.
        /// </summary>
        internal string ActivationKey { get; }
        internal DateTime ServerDate { get; }

        /// <summary>
        /// In reactivation the contact fields hold masked values and cannot be edited, and the OTP
        /// can be sent without a click.
        /// </summary>
        public bool IsReactivation { get; }

        /// <summary>
        /// Set from each send or resend response and passed to verification, so only the token from
        /// the latest send is used.
        /// </summary>
        private string _tokenId;
        private readonly DispatcherTimer _cooldownTimer;
        private readonly DispatcherTimer _successClearTimer;
        /// <summary>
        /// Unmasked registered contacts, set only in reactivation. They stay null otherwise, so
        /// sending falls back to the typed fields through ??.
        /// </summary>
        private readonly string _actualMobile;
        private readonly string _actualEmail;

        public bool IsDemo { get; }

        private string _mobileNumber;
        public string MobileNumber
        {
            get => _mobileNumber;
            // Raises CanExecuteChanged because the validate command's can-execute reads mobile,
            // email and pincode.
            set { _mobileNumber = value; OnPropertyChanged(nameof(MobileNumber)); (ValidateIdentityCommand as RelayCommand)?.RaiseCanExecuteChanged(); }
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            // Lowercases only outside reactivation. The masked reactivation values are set
            // straight on the field in the constructor, so they never pass through this setter.
            set { _emailAddress = IsReactivation ? value : value?.ToLower(); OnPropertyChanged(nameof(EmailAddress)); (ValidateIdentityCommand as RelayCommand)?.RaiseCanExecuteChanged(); }
        }

        private string _pincode;
        public string Pincode
        {
            get => _pincode;
            set { _pincode = value; OnPropertyChanged(nameof(Pincode)); (ValidateIdentityCommand as RelayCommand)?.RaiseCanExecuteChanged(); }
        }

        private string _dealerCode;
        public string DealerCode
        {
            get => _dealerCode;
            // Does not affect the command; it is only sent with demo activation data.
            set { _dealerCode = value; OnPropertyChanged(nameof(DealerCode)); }
        }

        private string _mobileError;
        public string MobileError
        {
            get => _mobileError;
            // Also notifies HasMobileError, because that computed flag reads the same field and
            // bindings would not refresh otherwise.
            set { _mobileError = value; OnPropertyChanged(nameof(MobileError)); OnPropertyChanged(nameof(HasMobileError)); }
        }

        private string _emailError;
        public string EmailError
        {
            get => _emailError;
            set { _emailError = value; OnPropertyChanged(nameof(EmailError)); OnPropertyChanged(nameof(HasEmailError)); }
        }

        private string _pincodeError;
        public string PincodeError
        {
            get => _pincodeError;
            set { _pincodeError = value; OnPropertyChanged(nameof(PincodeError)); OnPropertyChanged(nameof(HasPincodeError)); }
        }

        /// <summary>
        /// A null or empty message means no error, so the Validate methods clear an error by
        /// assigning null.
        /// </summary>
        public bool HasMobileError => !string.IsNullOrEmpty(_mobileError);
        public bool HasEmailError => !string.IsNullOrEmpty(_emailError);
        public bool HasPincodeError => !string.IsNullOrEmpty(_pincodeError);
        /// <summary>
        /// Demo forms show a pincode column in place of the email column.
        /// </summary>
        public bool ShowEmailColumn => !IsDemo;
        public bool ShowPincodeColumn => IsDemo;

        /// <summary>
        /// The required check runs before the format check, so "   " gives "Mobile number is
        /// required." rather than the format message.
        /// </summary>
        public void ValidateMobile() =>
            MobileError = string.IsNullOrWhiteSpace(MobileNumber) ? "Mobile number is required."
                : !ActivationInputValidator.IsValidMobile(MobileNumber) ? "Enter a valid 10-digit mobile number."
                : null;

        public void ValidateEmail() =>
            EmailError = string.IsNullOrWhiteSpace(EmailAddress) ? "Email address is required."
                : !ActivationInputValidator.IsValidEmail(EmailAddress) ? "Enter a valid email address."
                : null;

        /// <summary>
        /// Exactly six digits with no trimming: "560001" passes, while "56001" and " 560001" both
        /// get the format message.
        /// </summary>
        public void ValidatePincode() =>
            PincodeError = string.IsNullOrWhiteSpace(Pincode) ? "Pincode is required."
                : !System.Text.RegularExpressions.Regex.IsMatch(Pincode, @"^\d{6}$") ? "Enter a valid 6-digit pincode."
                : null;

        // Mobile OTP — 4 separate boxes
        private string _mobileOtp1, _mobileOtp2, _mobileOtp3, _mobileOtp4;
        /// <summary>
        /// The OTP boxes do not raise CanExecuteChanged. Completeness is checked only at click
        /// time, by the length of the joined code.
        /// </summary>
        public string MobileOtp1 { get => _mobileOtp1; set { _mobileOtp1 = value; OnPropertyChanged(nameof(MobileOtp1)); } }
        public string MobileOtp2 { get => _mobileOtp2; set { _mobileOtp2 = value; OnPropertyChanged(nameof(MobileOtp2)); } }
        public string MobileOtp3 { get => _mobileOtp3; set { _mobileOtp3 = value; OnPropertyChanged(nameof(MobileOtp3)); } }
        public string MobileOtp4 { get => _mobileOtp4; set { _mobileOtp4 = value; OnPropertyChanged(nameof(MobileOtp4)); } }

        // Email OTP — 4 separate boxes
        private string _emailOtp1, _emailOtp2, _emailOtp3, _emailOtp4;
        public string EmailOtp1 { get => _emailOtp1; set { _emailOtp1 = value; OnPropertyChanged(nameof(EmailOtp1)); } }
        public string EmailOtp2 { get => _emailOtp2; set { _emailOtp2 = value; OnPropertyChanged(nameof(EmailOtp2)); } }
        public string EmailOtp3 { get => _emailOtp3; set { _emailOtp3 = value; OnPropertyChanged(nameof(EmailOtp3)); } }
        public string EmailOtp4 { get => _emailOtp4; set { _emailOtp4 = value; OnPropertyChanged(nameof(EmailOtp4)); } }

        private bool _isOtpSent;
        public bool IsOtpSent
        {
            get => _isOtpSent;
            // Also notifies ButtonText and CanEditContact, which both derive from this flag.
            set { _isOtpSent = value; OnPropertyChanged(nameof(IsOtpSent)); OnPropertyChanged(nameof(ButtonText)); OnPropertyChanged(nameof(CanEditContact)); }
        }

        /// <summary>
        /// Contacts are editable only before an OTP is sent, and never in reactivation.
        /// </summary>
        public bool CanEditContact => !IsOtpSent && !IsReactivation;

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            // Guards against re-entry in OnButtonClick and ResendOtp while a request is in flight.
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        private int _resendCooldownSeconds;
        public int ResendCooldownSeconds
        {
            get => _resendCooldownSeconds;
            // Private so that only StartCooldown and the cooldown timer change it. Each change
            // refreshes the label and re-evaluates the resend command, which re-enables once it
            // reaches 0.
            private set
            {
                _resendCooldownSeconds = value;
                OnPropertyChanged(nameof(ResendCooldownSeconds));
                OnPropertyChanged(nameof(ResendButtonText));
                OnPropertyChanged(nameof(IsResendCooldown));
                _resendOtpCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// At 42 seconds left this shows "Resend OTP (42s)".
        /// </summary>
        public string ResendButtonText => ResendCooldownSeconds > 0
            ? $"Resend OTP ({ResendCooldownSeconds}s)"
            : "Resend OTP";

        public bool IsResendCooldown => ResendCooldownSeconds > 0;

        private string _resendSuccessMessage;
        /// <summary>
        /// Cleared by the success-clear timer three seconds after a resend.
        /// </summary>
        public string ResendSuccessMessage
        {
            get => _resendSuccessMessage;
            private set { _resendSuccessMessage = value; OnPropertyChanged(nameof(ResendSuccessMessage)); OnPropertyChanged(nameof(HasResendSuccess)); }
        }
        public bool HasResendSuccess => !string.IsNullOrEmpty(_resendSuccessMessage);

        /// <summary>
        /// Shows "Send OTP" before sending; afterwards it shows "Activate Demo" in demo mode and
        /// "Validate" otherwise.
        /// </summary>
        public string ButtonText => IsOtpSent ? (IsDemo ? "Activate Demo" : "Validate") : "Send OTP";

        public ICommand ValidateIdentityCommand { get; }

        private readonly RelayCommand _resendOtpCommand;
        public ICommand ResendOtpCommand => _resendOtpCommand;

        /// <summary>
        /// One client serves send, verify and resend, and the same instance is handed to
        /// LicenseValidationService during reactivation.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();

        /// <summary>
        /// In reactivation the masked contacts are written to the backing fields, so no change
        /// notification or lowercasing happens here.
        /// </summary>
        public frmValidateOtpForActivationViewModel(string activationKey, DateTime serverDate, bool isReactivation = false, string registeredMobile = null, string registeredEmail = null, bool isDemo = false)
        {
            ActivationKey = activationKey;
            ServerDate = serverDate;
            IsReactivation = isReactivation;
            IsDemo = isDemo;

            if (isReactivation)
            {
                _actualMobile = registeredMobile;
                _actualEmail = registeredEmail;
                _mobileNumber = ActivationInputValidator.MaskMobile(registeredMobile);
                _emailAddress = ActivationInputValidator.MaskEmail(registeredEmail);
            }

            // Demo requires mobile and pincode, other modes require mobile and email. In
            // reactivation the masked values fill these, so the command is enabled whenever
            // contacts were registered.
            ValidateIdentityCommand = new RelayCommand(
                _ => OnButtonClick(),
                _ => IsDemo
                    ? !string.IsNullOrWhiteSpace(MobileNumber) && !string.IsNullOrWhiteSpace(Pincode)
                    : !string.IsNullOrWhiteSpace(MobileNumber) && !string.IsNullOrWhiteSpace(EmailAddress));

            // Resend is allowed only after a send, while idle, and once the cooldown has fully run
            // out.
            _resendOtpCommand = new RelayCommand(
                _ => ResendOtp(),
                _ => IsOtpSent && !IsBusy && ResendCooldownSeconds == 0);

            _cooldownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            // Counts down once per second. The tick that finds 0 stops the timer, so it runs one
            // extra tick after reaching zero.
            _cooldownTimer.Tick += (_, __) =>
            {
                if (ResendCooldownSeconds > 0)
                    ResendCooldownSeconds--;
                else
                    _cooldownTimer.Stop();
            };

            _successClearTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            // Works as a one-shot: the first tick clears the message and stops the timer.
            _successClearTimer.Tick += (_, __) =>
            {
                ResendSuccessMessage = null;
                _successClearTimer.Stop();
            };
        }

        /// <summary>
        /// Stopping first resets the interval, so the first decrement comes a full second after the
        /// 60 is set.
        /// </summary>
        private void StartCooldown()
        {
            _cooldownTimer.Stop();
            ResendCooldownSeconds = 60;
            _cooldownTimer.Start();
        }

        /// <summary>
        /// Lets the view start the send automatically for reactivation, skipping it if an OTP is
        /// already sent or a request is running.
        /// </summary>
        public void TriggerAutoSendOtpIfReactivation()
        {
            if (IsReactivation && !IsOtpSent && !IsBusy)
                OnButtonClick();
        }

        /// <summary>
        /// Runs both stages, chosen by IsOtpSent: stage one sends an OTP and stage two verifies it.
        /// </summary>
        private async void OnButtonClick()
        {
            // Ignores clicks while a request is pending, so double-clicks cannot start overlapping
            // requests.
            if (IsBusy) return;

            if (!IsOtpSent)
            {
                // Reactivation skips field validation because the fields hold masked text.
                if (IsDemo)
                {
                    ValidateMobile();
                    ValidatePincode();
                    if (HasMobileError || HasPincodeError) return;
                }
                else if (!IsReactivation)
                {
                    ValidateMobile();
                    ValidateEmail();
                    if (HasMobileError || HasEmailError) return;
                }

                // The busy flag and wait cursor are set before the await. The finally block
                // restores both on every exit, including the early returns.
                IsBusy = true;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    // Prefers the unmasked registered mobile, otherwise the trimmed typed value.
                    var mobile = _actualMobile ?? MobileNumber?.Trim();
                    // Demo sends an empty email because demo forms collect no email.
                    var email  = IsDemo ? "" : (_actualEmail ?? EmailAddress?.Trim());

                    // The third argument is true only for a new, non-demo activation.
                    var response = await _api.SendOtpAsync(mobile, email, !IsReactivation && !IsDemo);
                    // A network error is checked before Success so that it gets its own connection
                    // message.
                    if (response.IsNetworkError)
                    {
                        PopupService.Instance.ShowError(
                            "Connection Error",
                            "Could not reach the server. Please check your internet connection.");
                        return;
                    }
                    if (!response.Success)
                    {
                        PopupService.Instance.ShowError("Could not send OTP", response.ErrorMessage ?? "Please try again in a moment.");
                        return;
                    }

                    // The token is stored before IsOtpSent flips, so the button's next press
                    // verifies against this token.
                    _tokenId   = response.GetString("tokenId");
                    IsOtpSent  = true;
                    StartCooldown();
                }
                finally
                {
                    IsBusy = false;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
            else
            {
                // Null boxes become empty in interpolation: "1", "2", null, "4" joins to "124",
                // whose length of 3 fails the check.
                var mobileOtp = $"{MobileOtp1}{MobileOtp2}{MobileOtp3}{MobileOtp4}";
                // In demo the email code is empty and is excluded from the length check.
                var emailOtp  = IsDemo ? "" : $"{EmailOtp1}{EmailOtp2}{EmailOtp3}{EmailOtp4}";

                if (mobileOtp.Length < 4 || (!IsDemo && emailOtp.Length < 4))
                {
                    PopupService.Instance.ShowError("Incomplete OTP", IsDemo
                        ? "Please enter all 4 digits of the OTP."
                        : "Please enter all 4 digits for both OTPs.");
                    return;
                }

                IsBusy = true;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    // Verifies with the token from the most recent send or resend.
                    var response = await _api.VerifyOtpAsync(_tokenId, mobileOtp, emailOtp);
                    if (response.IsNetworkError)
                    {
                        PopupService.Instance.ShowError(
                            "Connection Error",
                            "Could not reach the server. Please check your internet connection.");
                        return;
                    }
                    if (!response.Success)
                    {
                        PopupService.Instance.ShowError("Invalid OTP", response.ErrorMessage ?? "OTP is incorrect or has expired.");
                        return;
                    }

                    // After success, demo is checked first, then reactivation; any other case goes
                    // on to the activation page.
                    if (IsDemo)
                    {
                        await DoDemoActivationAsync();
                        return;
                    }

                    if (IsReactivation)
                    {
                        await DoReactivationAsync();
                        return;
                    }

                    // A new activation passes the trimmed typed contacts, which were validated in
                    // stage one.
                    MainWindow.ShowActivationPage(new frmActivateLicenseNew(
                        ActivationKey, MobileNumber.Trim(), EmailAddress.Trim(), ServerDate));
                }
                finally
                {
                    IsBusy = false;
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// An online save failure only warns and any exception from it is swallowed. A failure to
        /// write the registry marker aborts before DEMO_COPY is set.
        /// </summary>
        private async System.Threading.Tasks.Task DoDemoActivationAsync()
        {
            try
            {
                var (success, error) = await Controller.Services.BWSService.Instance
                    .SaveDemoActivationData(MobileNumber, Pincode, DealerCode);
                if (!success)
                    PopupService.Instance.ShowWarning(
                        "Registration Not Saved Online",
                        "Your demo will start on this machine, but the registration could not " +
                        "be saved on the server" +
                        (string.IsNullOrWhiteSpace(error) ? "." : $":\n\n{error}"));
            }
            catch { }

            try
            {
                DemoRegistryMarker.Write(MobileNumber, Pincode);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Demo Activation Failed",
                    $"Could not save demo registration: {ex.Message}");
                return;
            }

            // Set only after the marker has been written successfully.
            Controller.Constants.GlobalVars.DEMO_COPY = true;

            MainWindow.HideActivationOverlay(null);
        }

        /// <summary>
        /// Builds a validation service from the shared licence context, the resolved company-info
        /// store and the API client, then reactivates.
        /// </summary>
        private async System.Threading.Tasks.Task DoReactivationAsync()
        {
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            var licContext = MainWindow.GetOrCreateLicenseContext();
            var (compBackend, compConnStr) = CompInfoConnectionResolver.Resolve();
            var compInfoStore = new Heimdall.Licensing.CompInfoLicenseStore(compBackend, compConnStr);
            var service = new LicenseValidationService(licContext, _api, appPath, compInfoStore);

            // Uses the unmasked registered contacts, never the masked display text.
            ActivationResult result = await service.ReactivateAsync(
                ActivationKey?.Trim(), _actualEmail?.Trim(), _actualMobile?.Trim(), ServerDate);

            if (!result.Success)
            {
                PopupService.Instance.ShowError("Reactivation Failed",
                    result.ErrorMessage ?? "Could not reactivate the licence. Please try again.");
                return;
            }

            // Checked after Success, so a successful result can still be blocked. The popup is
            // given a callback that shuts the application down.
            if (result.BlockedByRdpPolicy)
            {
                PopupService.Instance.ShowError(
                    "Remote Desktop Not Allowed", result.ErrorMessage,
                    () => System.Windows.Application.Current.Shutdown());
                return;
            }

            // The overlay is hidden with the context's cache first, and a failure to adopt the
            // heartbeat state is ignored.
            MainWindow.HideActivationOverlay(licContext.Cache);

            try
            {
                MainWindow.AdoptLicenseStateForHeartbeat(licContext, appPath, compBackend, compConnStr);
            }
            catch { }
        }

        /// <summary>
        /// Clears every OTP box before sending, so codes typed for the old token are not reused.
        /// </summary>
        private async void ResendOtp()
        {
            if (IsBusy) return;

            MobileOtp1 = MobileOtp2 = MobileOtp3 = MobileOtp4 = "";
            EmailOtp1  = EmailOtp2  = EmailOtp3  = EmailOtp4  = "";

            IsBusy = true;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                var mobile = _actualMobile ?? MobileNumber?.Trim();
                var email  = IsDemo ? "" : (_actualEmail ?? EmailAddress?.Trim());

                var response = await _api.SendOtpAsync(mobile, email, !IsReactivation && !IsDemo);
                // A network error and a server failure get the same popup here, unlike the first
                // send.
                if (response.IsNetworkError || !response.Success)
                {
                    PopupService.Instance.ShowError("Could not resend OTP", response.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                // Replaces the token, so only the newly sent code can verify.
                _tokenId = response.GetString("tokenId");
                StartCooldown();
                ResendSuccessMessage = IsDemo ? "OTP resent to your mobile." : "OTP resent to your mobile and email.";
                // Stop then Start restarts the three-second window, so each resend's notice stays
                // visible for the full time.
                _successClearTimer.Stop();
                _successClearTimer.Start();
            }
            finally
            {
                IsBusy = false;
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Stops both timers so they no longer tick and update this view model.
        /// </summary>
        public void Dispose()
        {
            _cooldownTimer.Stop();
            _successClearTimer.Stop();
        }

        /// <summary>
        /// There is no object-level error; only per-property errors come from the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Reports only empty required fields, and only before an OTP is sent outside reactivation.
        /// Format errors come from the Validate methods.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (!IsOtpSent && !IsReactivation)
                {
                    if (columnName == nameof(MobileNumber) && string.IsNullOrWhiteSpace(MobileNumber))
                        return "Mobile number is required";
                    if (!IsDemo && columnName == nameof(EmailAddress) && string.IsNullOrWhiteSpace(EmailAddress))
                        return "Email address is required";
                    if (IsDemo && columnName == nameof(Pincode) && string.IsNullOrWhiteSpace(Pincode))
                        return "Pincode is required";
                }
                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller passes nameof, so the CallerMemberName default is not relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string prop = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
