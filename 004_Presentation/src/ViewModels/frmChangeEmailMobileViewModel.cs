using Heimdall.Licensing;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the "Change SoftLock Email/Mobile" window.
    ///
    /// Flow:
    ///   1. On load the server date and the registered email are fetched, and an OTP
    ///      is sent automatically to the registered email as a re-verification step.
    ///   2. User types the 4-digit Email OTP and validates it.
    ///   3. On success the new Email/Mobile fields and Send OTP become active.
    ///      Each section uses its own resend cooldown.
    ///   4. User enters new details and taps Send OTP; an OTP is sent to the NEW
    ///      details. User enters the matching OTPs and taps Validate and Update.
    ///      Only after the new OTPs are verified does the app ask the server to
    ///      replace the email/mobile on file.
    /// </summary>
    public class frmChangeEmailMobileViewModel : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        /// <summary>Tell the View to move focus to a named field (e.g. "TxtEmailOtp").</summary>
        public Action<string> RequestFocusField;

        private readonly LicenseApiClient api = new LicenseApiClient();

        // Separate tokens for the current details and the new details.
        private string currentTokenId;   // populated when the current OTP is sent
        private string newTokenId;       // populated when the new OTP is sent
        private DateTime serverDate;     // server date, used for every license date computation

        private string maskedEmail = "";

        /// <summary>
        /// The flag is never reset, so reopening the flow needs a new instance of this view model.
        /// </summary>
        private bool isInitialized;      // guard so the async bootstrap runs exactly once on first load

        private const int RESEND_COOLDOWN_SECONDS = 30;

        // Count down to allow resending the Email OTP.
        private readonly DispatcherTimer currentCooldownTimer;

        // Count down to allow resending the new contact OTPs.
        private readonly DispatcherTimer newCooldownTimer;

        // ------------------------------------------------------------------
        // Form fields
        // ------------------------------------------------------------------

        private string serialNo;
        public string SerialNo
        {
            get { return serialNo; }
            set
            {
                serialNo = value;
                onPropertyChanged("SerialNo");
            }
        }

        private string email;       // registered on file, auto-fetched
        private string mobile;

        /// <summary>
        /// Email is masked in the UI; the full value
        /// is kept here so OTP send/verify calls still work.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                // A null value is stored as empty so that MaskEmailCompact and the Trim calls
                // always receive a string.
                email = value ?? "";
                // MaskedEmail is updated before the Email change is raised, so the masked text is
                // already current when bindings refresh.
                MaskedEmail = ActivationInputValidator.MaskEmailCompact(email) ?? "";
                onPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Email masked for UI display only. Bound to the
        /// read-only Email field so the full address is never shown on screen.
        /// </summary>
        public string MaskedEmail
        {
            get { return maskedEmail; }
            private set { maskedEmail = value; onPropertyChanged("MaskedEmail"); }
        }

        public string Mobile
        {
            get { return mobile; }
            set
            {
                mobile = value;
                onPropertyChanged("Mobile");
            }
        }

        private string emailOtp;
        public string EmailOtp
        {
            get { return emailOtp; }
            set
            {
                emailOtp = value;
                onPropertyChanged("EmailOtp");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool isEmailOtpSectionEnabled = true;
        public bool IsEmailOtpSectionEnabled
        {
            get { return isEmailOtpSectionEnabled; }
            set
            {
                isEmailOtpSectionEnabled = value;
                onPropertyChanged("IsEmailOtpSectionEnabled");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool isCurrentOtpValidated;
        public bool IsCurrentOtpValidated
        {
            get { return isCurrentOtpValidated; }
            set
            {
                isCurrentOtpValidated = value;
                onPropertyChanged("IsCurrentOtpValidated");
                onPropertyChanged("AreNewFieldsEnabled");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private int currentCooldownSeconds;
        /// <summary>
        /// Seconds remaining before Resend is allowed again; 0 means enabled.
        /// Raised alongside ResendOtpButtonText so the button caption updates live.
        /// </summary>
        public int CurrentCooldownSeconds
        {
            get { return currentCooldownSeconds; }
            private set
            {
                currentCooldownSeconds = value;
                onPropertyChanged("CurrentCooldownSeconds");
                onPropertyChanged("ResendOtpButtonText");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string ResendOtpButtonText
        {
            // For example, 12 seconds left gives "Resend OTP (12s)", and 0 gives "Resend OTP".
            get { return CurrentCooldownSeconds > 0 ? string.Format("Resend OTP ({0}s)", CurrentCooldownSeconds) : "Resend OTP"; }
        }

        private string newEmail;
        public string NewEmail
        {
            get { return newEmail; }
            set
            {
                newEmail = value;
                onPropertyChanged("NewEmail");
                clearNewEmailError();

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private string newMobile;
        public string NewMobile
        {
            get { return newMobile; }
            set
            {
                newMobile = value;
                onPropertyChanged("NewMobile");
                clearNewMobileError();

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private string newEmailOtp;
        public string NewEmailOtp
        {
            get { return newEmailOtp; }
            set
            {
                newEmailOtp = value;
                onPropertyChanged("NewEmailOtp");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private string newMobileOtp;
        public string NewMobileOtp
        {
            get { return newMobileOtp; }
            set
            {
                newMobileOtp = value;
                onPropertyChanged("NewMobileOtp");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool isNewOtpSent;
        public bool IsNewOtpSent
        {
            get { return isNewOtpSent; }
            set
            {
                isNewOtpSent = value;
                onPropertyChanged("IsNewOtpSent");
                onPropertyChanged("AreNewFieldsEnabled");
                onPropertyChanged("AreNewOtpFieldsEnabled");
                onPropertyChanged("IsNewEmailOtpEnabled");
                onPropertyChanged("IsNewMobileOtpEnabled");
                onPropertyChanged("SendNewOtpButtonText");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool AreNewFieldsEnabled
        {
            // IsBusy is included so the new fields are locked during a request. For this reason
            // the IsBusy setter also raises the AreNewFieldsEnabled change.
            get { return IsCurrentOtpValidated && !IsNewOtpSent && !IsBusy; }
        }

        public bool AreNewOtpFieldsEnabled
        {
            get { return IsCurrentOtpValidated && IsNewOtpSent; }
        }

        /// <summary>Enabled once Send OTP has been clicked and a new email was entered.</summary>
        public bool IsNewEmailOtpEnabled
        {
            // This enabled state depends on NewEmail, but the NewEmail setter does not raise a
            // change for it. It is refreshed only when IsNewOtpSent changes, and NewEmail is
            // read-only after that point.
            get { return IsCurrentOtpValidated && IsNewOtpSent && !string.IsNullOrWhiteSpace(NewEmail); }
        }

        public bool IsNewMobileOtpEnabled
        {
            get { return IsCurrentOtpValidated && IsNewOtpSent && !string.IsNullOrWhiteSpace(NewMobile); }
        }

        private int newCooldownSeconds;
        public int NewCooldownSeconds
        {
            get { return newCooldownSeconds; }
            private set
            {
                newCooldownSeconds = value;
                onPropertyChanged("NewCooldownSeconds");
                onPropertyChanged("SendNewOtpButtonText");

                // Keep command states (Enabled/Disabled) in sync with the field value
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string SendNewOtpButtonText
        {
            // The text reads "Resend New OTP (30s)" down to "(1s)" while the cooldown runs. After
            // that it shows "Resend New OTP" if an OTP was sent, and "Send OTP" before then.
            get { return NewCooldownSeconds > 0 ? string.Format("Resend New OTP ({0}s)", NewCooldownSeconds) : (IsNewOtpSent ? "Resend New OTP" : "Send OTP"); }
        }

        private string newEmailError;
        public string NewEmailError
        {
            get { return newEmailError; }
            private set { newEmailError = value; onPropertyChanged("NewEmailError"); onPropertyChanged("HasNewEmailError"); }
        }
        public bool HasNewEmailError { get { return !string.IsNullOrEmpty(newEmailError); } }

        private string newMobileError;
        public string NewMobileError
        {
            get { return newMobileError; }
            private set { newMobileError = value; onPropertyChanged("NewMobileError"); onPropertyChanged("HasNewMobileError"); }
        }
        public bool HasNewMobileError { get { return !string.IsNullOrEmpty(newMobileError); } }

        /// <summary>
        /// The error is cleared only when one is present, which avoids raising change notifications
        /// on every keystroke.
        /// </summary>
        private void clearNewEmailError() { if (HasNewEmailError) { NewEmailError = null; } }
        private void clearNewMobileError() { if (HasNewMobileError) { NewMobileError = null; } }

        /// <summary>Validate NewEmail format on leaving the field.</summary>
        public void validateNewEmail()
        {
            // An empty field is not an error, because either contact may be left blank.
            if (string.IsNullOrWhiteSpace(NewEmail)) { NewEmailError = null; return; }
            NewEmailError = ActivationInputValidator.IsValidEmail(NewEmail) ? null : "Enter a valid email address.";
        }

        /// <summary>Validate NewMobile format on leaving the field.</summary>
        public void validateNewMobile()
        {
            if (string.IsNullOrWhiteSpace(NewMobile)) { NewMobileError = null; return; }
            NewMobileError = ActivationInputValidator.IsValidMobile(NewMobile) ? null : "Enter a valid 10-digit mobile number.";
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                onPropertyChanged("IsBusy");
                onPropertyChanged("AreNewFieldsEnabled");

                // BUSY INDICATOR: set the wait cursor for the whole application while
                // an operation is in flight, and clear the override back to the default
                // when it ends so the normal cursor returns for the user.
                Mouse.OverrideCursor = value ? Cursors.Wait : null;

                // Keep command states (Enabled/Disabled) in sync with the busy state
                CommandManager.InvalidateRequerySuggested();
            }
        }

        // ------------------------------------------------------------------
        // Commands
        // ------------------------------------------------------------------

        public ICommand ResendOtpCommand { get; }
        public ICommand ValidateOtpCommand { get; }
        public ICommand SendOtpCommand { get; }
        public ICommand ValidateAndUpdateCommand { get; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public frmChangeEmailMobileViewModel()
        {
            // Each CanExecute reads properties whose setters call InvalidateRequerySuggested. That
            // call is what makes these predicates run again.
            ResendOtpCommand = new RelayCommand(_ => onResendCurrentOtp(), _ => IsEmailOtpSectionEnabled && !IsBusy && CurrentCooldownSeconds == 0);
            ValidateOtpCommand = new RelayCommand(_ => onValidateCurrentOtp(), _ => IsEmailOtpSectionEnabled && !IsBusy && !string.IsNullOrWhiteSpace(EmailOtp));
            // The Send button also requires at least one new contact, so the "Nothing to Update"
            // popup in onSendNewOtp appears only if the command is invoked some other way.
            SendOtpCommand = new RelayCommand(_ => onSendNewOtp(), _ => IsCurrentOtpValidated && !IsBusy && hasNewContact() && NewCooldownSeconds == 0);
            // Only one of the two OTPs needs text here. onValidateAndUpdate then checks that each
            // OTP belonging to a filled-in contact has four digits.
            ValidateAndUpdateCommand = new RelayCommand(_ => onValidateAndUpdate(), _ => IsCurrentOtpValidated && IsNewOtpSent && !IsBusy && hasNewOtp());

            currentCooldownTimer = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(1) };
            currentCooldownTimer.Tick += delegate
            {
                // The timer decrements once per second. The tick that finds the counter at 0 stops
                // the timer, so a 30-second cooldown takes 31 ticks before the timer stops.
                if (CurrentCooldownSeconds > 0) { CurrentCooldownSeconds--; }
                else { currentCooldownTimer.Stop(); }
            };

            newCooldownTimer = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(1) };
            newCooldownTimer.Tick += delegate
            {
                if (NewCooldownSeconds > 0) { NewCooldownSeconds--; }
                else { newCooldownTimer.Stop(); }
            };

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                new TopBarMenuMasterViewModel {
                    TitleText = "Change SoftLock Email/Mobile", UsedForListing = false, ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(onBack, null)
                }
            };

            // If there is no license, SerialNo is empty, and initializeAsync then shows the error
            // and closes without calling the server.
            SerialNo = Controller.Constants.GlobalVars.LicenseInfo?.SerialNo ?? "";
        }

        /// <summary>
        /// Called once when the window is loaded and safe to show dialogs on.
        /// Establishes the server date (used for all date math this window does),
        /// fetches the registered email, then automatically kicks off the
        /// Email OTP as a deliberate re-verification step.
        /// </summary>
        public async void initializeAsync()
        {
            // The flag is set before the first await, so a second Loaded event that arrives while
            // the bootstrap is still running also returns here.
            if (isInitialized)                          // never run the bootstrap twice, even if Loaded fires again
                return;
            isInitialized = true;

            if (string.IsNullOrWhiteSpace(SerialNo))
            {
                PopupService.Instance.ShowError("License Not Active",
                    "No active license found. Please activate the product first.",
                    onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                return;
            }

            bool proceedWithOtp = false;

            // Every early return below still goes through finally, so IsBusy and the wait cursor
            // are always cleared.
            IsBusy = true;
            try
            {
                var dateResponse = await api.GetServerDateAsync();
                if (dateResponse.IsNetworkError || !dateResponse.Success)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        dateResponse.ErrorMessage ?? "Could not reach the server. Please check your internet connection.",
                        onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                    return;
                }
                // The server date must match exactly the form "dd-MMM-yyyy" under the invariant
                // culture, for example "05-Mar-2024". Any other shape closes the window.
                if (!System.DateTime.TryParseExact(dateResponse.GetString("date"), "dd-MMM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out serverDate))
                {
                    PopupService.Instance.ShowError("Server Error", "Could not read server date.",
                        onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                    return;
                }

                // The server date from the previous step is sent along, which is why the date call
                // has to succeed first.
                var contactsResponse = await api.GetRegisteredContactsAsync(SerialNo, serverDate);
                if (contactsResponse.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error", "Could not reach the server. Please check your internet connection.",
                        onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                    return;
                }
                if (!contactsResponse.Success)
                {
                    PopupService.Instance.ShowError("Could not load contacts", contactsResponse.ErrorMessage ?? "Please try again in a moment.",
                        onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                    return;
                }

                Email = contactsResponse.GetString("email") ?? "";
                // With Mobile blank, the re-verification OTP goes to the email alone.
                Mobile = ""; // Intentionally blank -- the user identifies the current contact via Email

                if (string.IsNullOrWhiteSpace(Email))
                {
                    PopupService.Instance.ShowError("Email Not Registered",
                        "No SoftLock email is registered for this serial number.",
                        onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                    return;
                }

                proceedWithOtp = true;
            }
            finally
            {
                IsBusy = false;
            }

            // This runs after the finally block has set IsBusy back to false; inside the try,
            // onResendCurrentOtp would see IsBusy still true and return without sending anything.
            if (proceedWithOtp)
            {
                // Deliberately NOT inside the try above -- onResendCurrentOtp manages
                // IsBusy itself and returns immediately while IsBusy is still set.
                onResendCurrentOtp();
            }
        }

        // ------------------------------------------------------------------
        // Phase 2 -- Resend OTP to the registered contact
        // ------------------------------------------------------------------
        private async void onResendCurrentOtp()
        {
            // Each async handler checks IsBusy itself, because these methods are async void and a
            // command can be invoked before requery turns the button off. A second tap during an
            // await would otherwise send a second request.
            if (IsBusy) { return; }
            EmailOtp = string.Empty; // Clear OTP field on new OTP to prevent wrong entry

            IsBusy = true;
            try
            {
                // Mobile is always empty at this point (see initializeAsync), so this OTP goes
                // only to the registered email.
                ApiResponse response = await api.SendOtpAsync(Mobile?.Trim() ?? "", Email?.Trim() ?? "", isForgotPassword: false);

                if (response.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }
                if (!response.Success)
                {
                    PopupService.Instance.ShowError("Could not send OTP",
                        response.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                // The token replaces any earlier one, so only the most recent Email OTP can be
                // verified. If the server sends no tokenId, the value is null and validation will
                // ask the user to resend.
                currentTokenId = response.GetString("tokenId");

                startCurrentCooldown();
            }
            finally
            {
                IsBusy = false;
            }
        }

        // ------------------------------------------------------------------
        // Phase 2 -- Validate OTP (Email OTP only)
        // ------------------------------------------------------------------
        private async void onValidateCurrentOtp()
        {
            if (IsBusy) { return; }

            string email_otp = EmailOtp?.Trim() ?? "";

            // The check is done on the client so a malformed code never uses a server call. Only
            // exactly four ASCII-style digits pass; "123" and "12345" are both rejected.
            if (!Regex.IsMatch(email_otp, @"^\d{4}$"))
            {
                PopupService.Instance.ShowError("Invalid OTP", "Please enter the 4-digit Email OTP.",
                    onClose: () => RequestFocusField?.Invoke("TxtEmailOtp"));
                return;
            }
            // currentTokenId stays null if the automatic send at load failed. In that case
            // validation cannot proceed until a resend succeeds.
            if (string.IsNullOrEmpty(currentTokenId))
            {
                PopupService.Instance.ShowError("OTP Not Sent", "Please tap Resend OTP first.");
                return;
            }

            IsBusy = true;
            try
            {
                ApiResponse response = await api.VerifyOtpAsync(currentTokenId, mobile_otp: "", email_otp: email_otp);

                if (response.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }
                if (!response.Success)
                {
                    PopupService.Instance.ShowError("Invalid OTP", response.ErrorMessage ?? "OTP is incorrect or has expired.",
                        onClose: () => RequestFocusField?.Invoke("TxtEmailOtp"));
                    return;
                }

                // Setting IsCurrentOtpValidated raises the AreNewFieldsEnabled change, which
                // unlocks the new contact fields. Turning off the Email OTP section stops the user
                // from resending or validating again.
                IsCurrentOtpValidated = true;
                IsEmailOtpSectionEnabled = false;
                // The timer is stopped before the counter is reset to 0, so the timer cannot fire
                // one more tick after the section is disabled.
                currentCooldownTimer.Stop();
                CurrentCooldownSeconds = 0;
                PopupService.Instance.ShowSuccess("OTP Validated", "Email OTP validated. You may now enter new details.",
                    onClose: () => RequestFocusField?.Invoke("TxtNewEmail"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        // ------------------------------------------------------------------
        // Phase 3 -- Send OTP to NEW details (new Email/Mobile -- NOT the registered ones)
        // Resets both new OTP fields.
        // ------------------------------------------------------------------
        private async void onSendNewOtp()
        {
            if (IsBusy) { return; }

            // Both fields are validated again here because the leave-field validation may never
            // have run, for example when the user clicks Send without tabbing out. A blank field
            // gives no error, so leaving one contact empty is allowed.
            validateNewEmail();
            validateNewMobile();
            if (HasNewEmailError || HasNewMobileError) { return; }

            if (!hasNewContact())
            {
                PopupService.Instance.ShowError("Nothing to Update", "Please enter at least one of: new Email or new Mobile No.");
                return;
            }

            // Automatically reset new OTPs when asking for new OTPs
            NewEmailOtp = string.Empty;
            NewMobileOtp = string.Empty;

            IsBusy = true;
            try
            {
                ApiResponse response = await api.SendOtpAsync(NewMobile?.Trim() ?? "", NewEmail?.Trim() ?? "", isForgotPassword: false);

                if (response.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }
                if (!response.Success)
                {
                    PopupService.Instance.ShowError("Could not send OTP",
                        response.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                newTokenId = response.GetString("tokenId");
                // IsNewOtpSent locks the new email and mobile fields, through AreNewFieldsEnabled,
                // and unlocks the OTP boxes. This keeps the OTPs tied to the addresses they were
                // sent to.
                IsNewOtpSent = true;

                startNewCooldown();
            }
            finally
            {
                IsBusy = false;
            }
        }

        // ------------------------------------------------------------------
        // Phase 3 -- Validate OTPs and Update the new contacts together
        // ------------------------------------------------------------------
        private async void onValidateAndUpdate()
        {
            if (IsBusy) { return; }
            if (string.IsNullOrEmpty(newTokenId))
            {
                PopupService.Instance.ShowError("OTP Not Sent", "Please tap Send OTP first.");
                return;
            }

            string mobile_otp = NewMobileOtp?.Trim() ?? "";
            string email_otp = NewEmailOtp?.Trim() ?? "";

            if (!string.IsNullOrWhiteSpace(NewEmail) && !Regex.IsMatch(email_otp, @"^\d{4}$"))
            {
                PopupService.Instance.ShowError("Invalid OTP", "Please enter the 4-digit New Email OTP.",
                    onClose: () => RequestFocusField?.Invoke("TxtNewEmailOtp"));
                return;
            }
            if (!string.IsNullOrWhiteSpace(NewMobile) && !Regex.IsMatch(mobile_otp, @"^\d{4}$"))
            {
                PopupService.Instance.ShowError("Invalid OTP", "Please enter the 4-digit New Mobile OTP.",
                    onClose: () => RequestFocusField?.Invoke("TxtNewMobileOtp"));
                return;
            }

            // The OTP for a contact that was left blank is sent as empty, so text typed into a
            // disabled OTP box never reaches the server.
            if (string.IsNullOrWhiteSpace(NewEmail)) { email_otp = ""; }
            if (string.IsNullOrWhiteSpace(NewMobile)) { mobile_otp = ""; }

            IsBusy = true;
            try
            {
                // Step 1: validate the token -- nothing is written yet.
                ApiResponse verifyResponse = await api.VerifyOtpAsync(newTokenId, mobile_otp, email_otp);

                if (verifyResponse.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }
                if (!verifyResponse.Success)
                {
                    // Focus always goes to the new email OTP box, even when only a mobile OTP was
                    // entered.
                    PopupService.Instance.ShowError("Invalid OTP",
                        verifyResponse.ErrorMessage ?? "OTP is incorrect or has expired.",
                        onClose: () => RequestFocusField?.Invoke("TxtNewEmailOtp"));
                    return;
                }

                // Step 2: OTP verified -- only now does the server update the contacts.
                ApiResponse updateResponse = await api.UpdateContactsAsync(SerialNo, NewMobile?.Trim() ?? "", NewEmail?.Trim() ?? "", serverDate);

                if (updateResponse.IsNetworkError)
                {
                    PopupService.Instance.ShowError("Connection Error",
                        "Could not reach the server. Please check your internet connection.");
                    return;
                }
                if (!updateResponse.Success)
                {
                    PopupService.Instance.ShowError("Could not update contacts",
                        updateResponse.ErrorMessage ?? "Please try again in a moment.");
                    return;
                }

                PopupService.Instance.ShowSuccess("Updated", "The SoftLock email/mobile details have been updated successfully.",
                    onClose: () => RequestClose?.Invoke(this, System.EventArgs.Empty));
                // The dialog stays open until the user presses OK, and closing is deferred to that
                // callback. The finally block still clears IsBusy after this return.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        // ------------------------------------------------------------------
        // Helpers
        // ------------------------------------------------------------------

        private bool hasNewContact()
        {
            return !string.IsNullOrWhiteSpace(NewEmail) || !string.IsNullOrWhiteSpace(NewMobile);
        }

        private bool hasNewOtp()
        {
            return !string.IsNullOrWhiteSpace(NewEmailOtp) || !string.IsNullOrWhiteSpace(NewMobileOtp);
        }

        private void startCurrentCooldown()
        {
            // The timer is stopped first so a resend restarts a full second-long interval and the
            // count starts again from 30.
            currentCooldownTimer.Stop();
            CurrentCooldownSeconds = RESEND_COOLDOWN_SECONDS;
            currentCooldownTimer.Start();
        }

        private void startNewCooldown()
        {
            newCooldownTimer.Stop();
            NewCooldownSeconds = RESEND_COOLDOWN_SECONDS;
            newCooldownTimer.Start();
        }

        /// <summary>Stop timers when the window is torn down so no stale tick fires afterwards.</summary>
        public void Dispose()
        {
            // A DispatcherTimer that keeps running holds the view model alive and keeps changing
            // the countdown properties after the window has closed.
            currentCooldownTimer?.Stop();
            newCooldownTimer?.Stop();
        }

        // ------------------------------------------------------------------
        // IDataErrorInfo -- all validation here is done explicitly in the commands above.
        // ------------------------------------------------------------------
        public string Error { get { return null; } }

        /// <summary>
        /// Returning null tells WPF binding that no field has an error, so errors are shown only
        /// through NewEmailError and NewMobileError.
        /// </summary>
        public string this[string columnName] { get { return null; } }

        private void onBack(object obj)
        {
            // Defer navigation with Background priority and only go back when there is history.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Going back only when there is history means a window opened with nothing to
                // return to stays open instead of throwing. Background priority lets pending input
                // and rendering finish first.
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
