/*
 * Drives the email settings screen. It starts with fixed defaults, then tries to load a stored
 * configuration through MailService; if one comes back without error, it switches to update mode
 * so later saves call updateEmailConfig instead of saveEmailConfig. The Test and Save commands
 * share validateDirectModeFields, which checks fields only when SelectedMode is "Directly", and
 * both build their data with populateDTO. Test runs sendMail on a worker thread between
 * StartSendingRequested and CompleteSendingRequested. Save is posted to the dispatcher at
 * Background priority between StartProgressRequested and CompleteProgressRequested, and send
 * errors are translated by formatEmailError before PopupService shows them.
 */
using CrossCutting;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ConfigEmailViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor before LoadExistingConfiguration runs, because that call
        /// reads from it; the same instance serves loading, test sends and saves.
        /// </summary>
        private Controller.Services.MailService mailService;

        // Existing mode detection
        private bool _isModifyMode = false;

        #region Backend Communication and Data Services

        private bool _isSending;
        /// <summary>
        /// True from just before the test send starts until after CompleteSendingRequested has been
        /// raised.
        /// </summary>
        public bool IsSending
        {
            get => _isSending;
            set => SetProperty(ref _isSending, value);
        }
        /// <summary>
        /// Raised on the UI thread before the worker task starts. CompleteSendingRequested follows
        /// in a finally block, so every start is matched by a completion even when sendMail throws.
        /// </summary>
        public event Action StartSendingRequested;
        public event Action CompleteSendingRequested;

        private bool _isSaving;
        /// <summary>
        /// Set in onSaveConfig before the save is queued and cleared in saveConfigBackground's
        /// finally block, so it stays true for the whole queued save even if the service throws.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set => SetProperty(ref _isSaving, value);
        }

        /// <summary>
        /// onSaveConfig always passes a fixed 10-second span. CompleteProgressRequested is raised
        /// once the save ends, whether it succeeded, reported an error or threw.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        #endregion

        #region TopBar Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns whether the value actually changed. Equals compares strings by value, so
        /// assigning the same text twice raises no PropertyChanged, and callers such as
        /// SelectedMode use the result to notify dependent properties only on a real change.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        #endregion 

        #region Email Configuration Properties

        private string _selectedMode;
        public string SelectedMode
        {
            get => _selectedMode;
            set
            {
                // IsDirectMode is computed from SelectedMode and has no setter, so its change
                // notice has to be raised here by hand. Without it, controls bound to IsDirectMode
                // would keep their old state.
                if (SetProperty(ref _selectedMode, value))
                {
                    OnPropertyChanged(nameof(IsDirectMode));
                }
            }
        }
        
        /// <summary>
        /// Exact, case-sensitive match against the ModeList entry. Any other value, including null,
        /// counts as non-direct and switches off the SMTP field checks.
        /// </summary>
        public bool IsDirectMode => SelectedMode == "Directly";

        private string _selectedReportAs;
        public string SelectedReportAs
        {
            get => _selectedReportAs;
            set => SetProperty(ref _selectedReportAs, value);
        }

        private string _smtpServer;
        public string SmtpServer
        {
            get => _smtpServer;
            set => SetProperty(ref _smtpServer, value);
        }

        private string _username;
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        private string _appPassword;
        public string AppPassword
        {
            get => _appPassword;
            set => SetProperty(ref _appPassword, value);
        }

        /// <summary>
        /// Kept as text so the box can hold any input. populateDTO converts it to a short and sends
        /// 0 when it does not parse; for example "70000" exceeds the short range and becomes 0.
        /// </summary>
        private string _port;
        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        private string _fromName;
        public string FromName
        {
            get => _fromName;
            set => SetProperty(ref _fromName, value);
        }

        private string _replyTo;
        public string ReplyTo
        {
            get => _replyTo;
            set => SetProperty(ref _replyTo, value);
        }

        private bool _rememberCc;
        public bool RememberCc
        {
            get => _rememberCc;
            set => SetProperty(ref _rememberCc, value);
        }

        private bool _rememberBcc;
        public bool RememberBcc
        {
            get => _rememberBcc;
            set => SetProperty(ref _rememberBcc, value);
        }

        private string _emailHeader;
        public string EmailHeader
        {
            get => _emailHeader;
            set => SetProperty(ref _emailHeader, value);
        }

        private string _emailFooter;
        public string EmailFooter
        {
            get => _emailFooter;
            set => SetProperty(ref _emailFooter, value);
        }
        #endregion

        #region ComboBox Collections

        /// <summary>
        /// These texts must match the literals "Directly" and "MS Outlook" that IsDirectMode,
        /// LoadFromDTO and populateDTO compare against exactly.
        /// </summary>
        public ObservableCollection<string> ModeList { get; }
        public ObservableCollection<string> ReportAsList { get; }

        #endregion 

        #region Commands

        public ICommand TestEmailCommand { get; set; }
        public ICommand SaveEmailConfigurationCommand { get; set; }
        public ICommand SetDefaultPortCommand { get; set; }

        #endregion

        #region Property for Labels 

        public string ModeLabel { get; } = "Mode";
        public string ReportAsLabel { get; } = "Report As";
        public string ServerInfoLabel { get; } = "Server Information";
        public string SmtpLabel { get; } = "SMTP Server";
        public string UsernameLabel { get; } = "Username";
        public string PasswordLabel { get; } = "App Password";
        public string PortLabel { get; } = "Port";
        public string FromLabel { get; } = "From";
        public string ReplyToLabel { get; } = "Reply To";
        public string RememberCcLabel { get; set; } = "Remember CC";
        public string RememberBccLabel { get; set; } = "Remember BCC";
        public string EmailHeaderLabel { get; } = "Email Header";
        public string EmailFooterLabel { get; } = "Email Footer";
        /// <summary>
        /// Built when the instance is constructed, so it shows the user current at that moment.
        /// Later changes to currUser don't update it, and it raises no change notice.
        /// </summary>
        public string UserEmailConfigLabel { get; } = $"* Email configuration for User : {Controller.Constants.GlobalVars.currUser}";

        public string ModeHint { get; } = "Select Mode";
        public string ReportAsHint { get; } = "Select Type";
        public string SmtpHint { get; } = "Enter SMTP server";
        public string UsernameHint { get; } = "Enter username";
        public string PasswordHint { get; } = "Enter app password";
        public string PortHint { get; } = "Enter port number";
        public string FromHint { get; } = "Enter your name";
        public string ReplyToHint { get; } = "Enter email id";
        public string EmailHeaderHint { get; } = "Enter email header (max 255 characters)";
        public string EmailFooterHint { get; } = "Enter email footer (max 255 characters)";

        #endregion

        #region Constructor

        public ConfigEmailViewModel()
        {
            InitializeTopMenu();

            mailService = new Controller.Services.MailService();

            ModeList = new ObservableCollection<string>
            {
                "Directly",
                "MS Outlook"
            };

            ReportAsList = new ObservableCollection<string>
            {
                "PDF"
            };

            // Set default values
            SelectedMode = "Directly";
            SelectedReportAs = "PDF";
            // These defaults are set before LoadExistingConfiguration, which overwrites every
            // editable field when a stored config exists. The Gmail server paired with 587 matches
            // what autoDetectPortFromServer returns for it.
            SmtpServer = "smtp.gmail.com";
            Port = "587";

            // Initialize Commands
            TestEmailCommand = new RelayCommand(onTestEmail);
            SaveEmailConfigurationCommand = new RelayCommand(onSaveConfig);
            SetDefaultPortCommand = new RelayCommand(onSetDefaultPort);

            // Load existing configuration if available
            LoadExistingConfiguration();
        }

        #endregion

        #region TopBar Methods

        private void InitializeTopMenu()
        {
            // Assigned once in the constructor, before any binding exists, so the property needs
            // no change notice.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Email Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        private void BackCommandExecute()
        {
            // Does nothing when there is no page to go back to. It is also the success-popup
            // callback in saveConfigBackground.
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }
        #endregion

        #region Methods 

        /// <summary>
        /// Loads existing email configuration from database
        /// </summary>
        private void LoadExistingConfiguration()
        {
            // Update mode needs both a non-null config and an empty error string; a config
            // returned together with an error message is ignored and the defaults stay. Any
            // exception is swallowed, leaving insert mode and the constructor defaults.
            try
            {
                string errorMsg = string.Empty;
                var config = mailService.getEmailConfig(out errorMsg);

                if (config != null && string.IsNullOrEmpty(errorMsg))
                {
                    _isModifyMode = true;
                    LoadFromDTO(config);
                }
                else
                {
                    _isModifyMode = false;
                }
            }
            catch (Exception ex)
            {
                // If error occurs or no config found, remain in SaveMode
                _isModifyMode = false;
            }
        }

        /// <summary>
        /// Populates the ViewModel properties from EmailDTO
        /// </summary>
        /// <param name="emailDTO">The email configuration data transfer object</param>
        private void LoadFromDTO(Controller.DTOs.EmailDTO emailDTO)
        {
            // A null DTO leaves the current values untouched. Otherwise only emailSendMode 1
            // becomes "Directly", and any other code, such as the 4 that populateDTO writes for
            // Outlook, becomes "MS Outlook".
            if (emailDTO == null) return;

            // Map emailSendMode to SelectedMode
            SelectedMode = emailDTO.emailSendMode == 1 ? "Directly" : "MS Outlook";

            // Map emailBodyType to SelectedReportAs (1 = PDF, 2 = Email Body)
            SelectedReportAs = emailDTO.emailBodyType == 1 ? "PDF" : "Email Body";

            // Map server info fields
            SmtpServer = emailDTO.smtpServer ?? "";
            // Null text fields become empty strings. The mapping mirrors populateDTO (senderEmail
            // to Username, recipientEmail to ReplyTo, senderUserName to FromName), so loading and
            // then saving keeps each value in its own field.
            Username = emailDTO.senderEmail ?? "";
            AppPassword = emailDTO.emailAppPassword ?? "";
            // smtpPort is numeric, so a stored 0 shows as "0", which autoFillPortIfDefault treats
            // as unset.
            Port = emailDTO.smtpPort.ToString();
            FromName = emailDTO.senderUserName ?? "";
            ReplyTo = emailDTO.recipientEmail ?? "";

            // Map checkbox fields
            RememberCc = emailDTO.rememberCC;
            RememberBcc = emailDTO.rememberBCC;

            // Map email content fields
            EmailHeader = emailDTO.emailHeader ?? "";
            EmailFooter = emailDTO.emailFooter ?? "";
        }

        /// <summary>
        /// Auto-detects SMTP port based on the server name.
        /// Gmail, Yahoo and Live servers use 587.
        /// Returns 0 for unknown servers.
        /// </summary>
        private int autoDetectPortFromServer(string serverName)
        {
            // Matching is a substring test on the upper-cased name, so the word may appear
            // anywhere. For example "smtp.live.com" gives 587, while "mail.example.org" gives 0,
            // which callers read as no suggestion.
            if (string.IsNullOrWhiteSpace(serverName)) return 0;

            string server = serverName.ToUpperInvariant();

            if (server.Contains("GMAIL")) return 587;
            if (server.Contains("YAHOO")) return 587;
            if (server.Contains("LIVE"))   return 587;

            return 0; // unknown server — user must enter manually
        }

        /// <summary>
        /// Sets the SMTP port to the auto-detected default for the current server name.
        /// Called by the "Set Default" button.
        /// </summary>
        private void onSetDefaultPort(object obj)
        {
            int detectedPort = autoDetectPortFromServer(SmtpServer);
            // A result of 0 means the server was not recognised, so the port the user already has
            // is kept instead of being cleared.
            if (detectedPort != 0)
            {
                Port = detectedPort.ToString();
            }
        }

        /// <summary>
        /// Fills empty From and Reply To fields with the username.
        /// </summary>
        public void autoFillFromAndReplyToFromUsername()
        {
            string userName = (Username ?? "").Trim();
            if (userName.Length == 0) return;

            if (string.IsNullOrWhiteSpace(FromName))
            {
                FromName = userName;
            }
            if (string.IsNullOrWhiteSpace(ReplyTo))
            {
                ReplyTo = userName;
            }
        }

        /// <summary>Fills the detected port for a known server when the port is empty, 0 or 25.</summary>
        public void autoFillPortIfDefault()
        {
            int detectedPort = autoDetectPortFromServer(SmtpServer);
            if (detectedPort == 0) return;

            // Only placeholder-like values are replaced. With server "smtp.yahoo.com", a Port of
            // "25" or "0" becomes "587", while "465" is kept.
            if (string.IsNullOrWhiteSpace(Port) || Port.Trim() == "0" || Port.Trim() == "25")
            {
                Port = detectedPort.ToString();
            }
        }

        /// <summary>
        /// An async void command handler, so the code after the await resumes on the UI thread,
        /// where the popups are shown. Exceptions from sendMail are caught and turned into the
        /// error text rather than escaping the handler.
        /// </summary>
        private async void onTestEmail(object obj)
        {
            // Validate required fields
            if (!validateDirectModeFields()) return;

            // Create the DTO with current property values
            Controller.DTOs.EmailDTO emailDTO = populateDTO();
            // The subject and body are set only on this test DTO; populateDTO leaves emailBody
            // empty.
            emailDTO.subject = "Test Mail to check Busy Mail Settings.";
            emailDTO.emailBody = "This is a test mail sent from BUSY.";

            // Use reply-to, or the sender name if it is an address, as test recipient
            if (emailDTO.emailSendMode == (short)1)
            {
                // Only direct mode picks an explicit recipient. In Outlook mode the DTO reaches
                // sendMail with the recipientEmail that populateDTO derived from ReplyTo, and
                // recipientEmailList is not assigned.
                string testRecipient = "";
                // A candidate counts only if it contains "@". ReplyTo, stored in recipientEmail,
                // is preferred, and FromName, stored in senderUserName, is the fallback.
                if (!string.IsNullOrWhiteSpace(emailDTO.recipientEmail) && emailDTO.recipientEmail.Contains("@"))
                {
                    testRecipient = emailDTO.recipientEmail;
                }
                else if (!string.IsNullOrWhiteSpace(emailDTO.senderUserName) && emailDTO.senderUserName.Contains("@"))
                {
                    testRecipient = emailDTO.senderUserName;
                }

                if (string.IsNullOrWhiteSpace(testRecipient))
                {
                    PopupService.Instance.ShowError("Validation Error",
                        "Please enter a valid email address in the Reply To or Username field to send a test email.");
                    return;
                }
                emailDTO.recipientEmail = testRecipient;
                // The single field and the one-element list hold the same address, so either one
                // the service reads points at the same recipient.
                emailDTO.recipientEmailList = new List<string> { testRecipient };
            }

            // Send the email on a background thread to keep the UI responsive
            IsSending = true;
            StartSendingRequested?.Invoke();
            // Stays null on success. The lambda copies the service's missingArgs into it, so any
            // non-empty text left there, or an exception message, is treated as a failure.
            string sendError = null;
            try
            {
                await Task.Run(() =>
                {
                    string missingArgs = string.Empty;
                    mailService.sendMail(emailDTO, ref missingArgs);
                    sendError = missingArgs;
                });
            }
            catch (Exception ex)
            {
                sendError = ex.Message;
            }
            finally
            {
                CompleteSendingRequested?.Invoke();
                IsSending = false;
            }

            if (string.IsNullOrEmpty(sendError))
            {
                PopupService.Instance.ShowSuccess("Success", "Test email sent successfully.");
            }
            else
            {
                PopupService.Instance.ShowError("Test Email Failed", formatEmailError(sendError));
            }
        }

        /// <summary>
        /// Validation runs synchronously before anything is queued, so a rejected form never raises
        /// the progress events.
        /// </summary>
        private void onSaveConfig(object obj)
        {
            // Validate SMTP-specific required fields (no-op when Directly not selected)
            if (!validateDirectModeFields()) return;

            IsSaving = true;
            // The save is queued rather than run inline so that IsSaving and the progress display
            // can render first. Background priority is below rendering and input, yet
            // saveConfigBackground still runs on the UI thread once dispatched.
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            // Use Background priority instead of ThreadPool.QueueUserWorkItem to prevent UI thread starvation
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(saveConfigBackground));
        }

        /// <summary>
        /// Validates email format using regex.
        /// </summary>
        private bool isValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            return System.Text.RegularExpressions.Regex.IsMatch(email.Trim(),
                @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Returns true for a blank server, leaving the blank message to the caller's own check. On
        /// failure it shows its own error popup and returns false, so callers only need to stop.
        /// </summary>
        public bool validateSmtpServerFormat()
        {
            // 1. Cannot contain spaces
            string server = (SmtpServer ?? "").Trim();
            if (string.IsNullOrEmpty(server)) return true; // Skip further checks if empty

            if (System.Text.RegularExpressions.Regex.IsMatch(server, @"\s"))
            {
                PopupService.Instance.ShowError("Validation Error", "SMTP Server cannot contain spaces.");
                return false;
            }

            // 2. Must have at least 3 parts separated by a dot ("address.domain.tld")
            // and TLD must be at least 2 alphabetic/numeric characters
            if (!System.Text.RegularExpressions.Regex.IsMatch(server,
                    @"^[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?){2,}$"))
            {
                // The pattern needs three or more dot-separated labels, each starting and ending
                // with a letter or digit, with hyphens only inside. "smtp.gmail.com" passes;
                // "gmail.com" has only two labels and "smtp-.gmail.com" ends a label with a
                // hyphen, so both fail.
                PopupService.Instance.ShowError("Validation Error", "Please enter a valid SMTP Server address (e.g. smtp.gmail.com).");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates SMTP-specific fields only when Send Mode = Directly.
        /// Returns true immediately (no-op) when MS Outlook is selected.
        /// </summary>
        private bool validateDirectModeFields()
        {
            // Checks stop at the first failure, each with its own popup, so the user sees one
            // message at a time in field order. FromName and Port are not checked here;
            // populateDTO turns an unparsable port into 0.
            if (!IsDirectMode) return true; // MS Outlook mode — skip all required-field checks

            // 1. SMTP Server: required + format
            if (string.IsNullOrWhiteSpace(SmtpServer))
            {
                PopupService.Instance.ShowError("Validation Error", "SMTP Server cannot be blank.");
                return false;
            }
            if (!validateSmtpServerFormat()) return false;

            // 2. Username: required + valid email format
            if (string.IsNullOrWhiteSpace(Username))
            {
                PopupService.Instance.ShowError("Validation Error", "Username cannot be blank.");
                return false;
            }
            if (!isValidEmail(Username))
            {
                PopupService.Instance.ShowError("Validation Error", "Username must be a valid email address.");
                return false;
            }

            // 3. App Password: required only
            if (string.IsNullOrWhiteSpace(AppPassword))
            {
                PopupService.Instance.ShowError("Validation Error", "App Password cannot be blank.");
                return false;
            }

            // 8. Reply To: required + valid email format
            if (string.IsNullOrWhiteSpace(ReplyTo))
            {
                PopupService.Instance.ShowError("Validation Error", "Reply To field cannot be blank.");
                return false;
            }
            if (!isValidEmail(ReplyTo))
            {
                PopupService.Instance.ShowError("Validation Error", "Reply To must be a valid email address.");
                return false;
            }

            // 10. Email Header: optional, max 255 chars
            if (!string.IsNullOrEmpty(EmailHeader) && EmailHeader.Length > 255)
            {
                PopupService.Instance.ShowError("Validation Error", "Email Header cannot exceed 255 characters.");
                return false;
            }

            // 11. Email Footer: optional, max 255 chars
            if (!string.IsNullOrEmpty(EmailFooter) && EmailFooter.Length > 255)
            {
                PopupService.Instance.ShowError("Validation Error", "Email Footer cannot exceed 255 characters.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Formats a raw SMTP error string into a clear, human-readable message.
        /// The backend error is checked against known SMTP error patterns and
        /// returns an appropriate user-friendly explanation.
        /// </summary>
        private string formatEmailError(string error)
        {
            // Tests run in order on a lower-cased copy, and the first match wins. "5.7.8 Username
            // and Password not accepted" gives the credentials message, and because "ssl" and
            // "tls" are tested before "sender", an error that mentions both gets the
            // secure-connection message.
            if (string.IsNullOrEmpty(error)) return "An unknown error occurred.";

            string e = error.ToLower();

            // 535 / Authentication failure
            if (e.Contains("5.7.8") || e.Contains("authentication failed")
                || e.Contains("username and password not accepted")
                || e.Contains("invalid credentials"))
                return "Authentication failed. Please check your Username and App Password. " +
                       "If using Gmail, make sure you are using an App Password (not your regular password).";

            if (e.Contains("5.7.0") || e.Contains("less secure"))
                return "Authentication failed. Your email provider requires an App Password or has blocked this sign-in attempt. " +
                       "Please generate an App Password from your email provider's security settings.";

            // DNS / host not found
            if (e.Contains("no such host") || e.Contains("could not resolve")
                || e.Contains("name or service not known") || e.Contains("getaddrinfo"))
                return "Could not connect to the SMTP server. Please check the SMTP Server address.";

            // Connection refused
            if (e.Contains("connection refused") || e.Contains("actively refused"))
                return "Connection was refused by the SMTP server. Please verify the SMTP Server address and Port number.";

            // Timeout
            if (e.Contains("timed out") || e.Contains("timeout"))
                return "Connection to the SMTP server timed out. Please check your internet connection and verify the SMTP Server and Port are correct.";

            // SSL / TLS errors
            if (e.Contains("ssl") || e.Contains("tls") || e.Contains("secure channel"))
                return "A secure connection could not be established. Please verify the Port number (587 for TLS, 465 for SSL).";

            // Sender rejected
            if (e.Contains("sender") || e.Contains("5.1.0") || e.Contains("mail from"))
                return "The From email address was rejected by the server. Please check the From field.";

            // Recipient rejected
            if (e.Contains("recipient") || e.Contains("5.1.1") || e.Contains("rcpt to"))
                return "The recipient email address was rejected by the server. Please check the Reply To field.";

            // Relay denied
            if (e.Contains("relay") || e.Contains("5.7.1"))
                return "The server does not allow relaying. Please ensure the From address matches your authenticated account.";

            // Generic SMTP error code fallback
            var match = Regex.Match(error, @"(\d\.\d\.\d)");
            // Runs on the original text and reports the first digit-dot-digit-dot-digit group;
            // "4.4.2 try again later" gives code 4.4.2. Text with no such code falls through to
            // the raw message.
            if (match.Success)
                return $"The email server returned an error (code {match.Value}). Please verify your email settings and try again.";

            return $"Failed to send email: {error}";
        }

        /// <summary>
        /// Populates EmailDTO from current ViewModel properties
        /// </summary>
        private Controller.DTOs.EmailDTO populateDTO()
        {
            // A null SelectedMode, or any value other than "MS Outlook", gives send mode 1, the
            // code that LoadFromDTO reads back as "Directly".
            bool isMSOutlook = SelectedMode != null && SelectedMode.Equals("MS Outlook");

            short port = 0;
            // short.TryParse rejects non-numbers and values outside -32768 to 32767, leaving port
            // 0; "587" gives 587 and "abc" gives 0.
            if (!string.IsNullOrWhiteSpace(Port) && short.TryParse(Port, out short portVal))
            {
                port = portVal;
            }

            // Username, ReplyTo and SmtpServer are lower-cased but not trimmed, while FromName is
            // trimmed; a blank value in any field becomes "". emailBody starts empty, and
            // onTestEmail fills it only for test sends.
            return new Controller.DTOs.EmailDTO()
            {
                emailSendMode = isMSOutlook ? (short)4 : (short)1,
                emailBodyType = (SelectedReportAs != null && SelectedReportAs.Equals("PDF")) ? (short)1 : (short)2,
                emailHeader = EmailHeader ?? "",
                emailFooter = EmailFooter ?? "",
                emailBody = "",
                rememberCC = RememberCc,
                rememberBCC = RememberBcc,
                // 3. Email address normalization: store Username and Reply To as lowercase
                senderEmail = !string.IsNullOrWhiteSpace(Username) ? Username.ToLower() : "",
                recipientEmail = !string.IsNullOrWhiteSpace(ReplyTo) ? ReplyTo.ToLower() : "",
                smtpServer = !string.IsNullOrWhiteSpace(SmtpServer) ? SmtpServer.ToLower() : "",
                // 4. Full value must be stored — no trim
                emailAppPassword = !string.IsNullOrWhiteSpace(AppPassword) ? AppPassword : "",
                smtpPort = port,
                senderUserName = !string.IsNullOrWhiteSpace(FromName) ? FromName.Trim() : ""
            };
        }

        /// <summary>
        /// Raises PropertyChanged event for the specified property
        /// </summary>
        /// <param name="propertyName">Name of the property that changed</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Used for computed properties such as IsDirectMode, which have no backing field to
            // pass to SetProperty.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Saves email configuration at background dispatcher priority
        /// </summary>
        private void saveConfigBackground()
        {
            // There is only a finally block, so whatever happens during the save, IsSaving is
            // cleared and CompleteProgressRequested fires.
            try
            {
                string errorMsg = string.Empty;
                var emailDTO = populateDTO();
                
                // Determine whether to save or update based on existing configuration
                if (_isModifyMode)
                {
                    mailService.updateEmailConfig(emailDTO, ref errorMsg);
                }
                else
                {
                    mailService.saveEmailConfig(emailDTO, ref errorMsg);
                }

                if (string.IsNullOrEmpty(errorMsg))
                {
                    // Read before _isModifyMode is set to true below, so the first save reports
                    // "saved" and later ones report "updated".
                    string actionType = _isModifyMode ? "updated" : "saved";
                    
                    // The popup's callback navigates back, so the screen is left only after the
                    // user dismisses it. The error path keeps the user on the form with the values
                    // intact.
                    PopupService.Instance.ShowSuccess(
                        "Success", 
                        $"Email configuration {actionType} successfully.",
                        () => 
                        {
                            BackCommandExecute();
                        }
                    );
                    
                    // Set to modify mode for future saves in this session
                    _isModifyMode = true;
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Error saving email configuration: {errorMsg}");
                }
            }
            finally
            {
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }
        }

        private void onBackClicked()
        {
            BackCommandExecute();
        }


        #endregion

    }
}
