/*
 * Backs the SMS and WhatsApp API configuration page: it holds one named format's settings as
 * bindable string properties, maps them to and from SmsApiDTO, and saves, renames and deletes
 * formats through the repository resolved from ServiceRegistry. Choosing a non-blank FormatName
 * loads that format unless _isLoadingConfig is set, which is why the code that assigns FormatName
 * itself sets that flag around the assignment. Flags are held as "Y"/"N" strings and numbers as
 * text, then converted in loadConfigFromDTO and buildDTOFromFields. _inputMode (1 or 2) records
 * whether the current format was found or saved, and is passed to SaveSmsApiConfig. Saving
 * validates synchronously, then queues the repository call on the dispatcher between the start and
 * complete progress events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Constants;
using Controller.Services;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;


namespace Presentation.ViewModels
{
    public class FrmConfigSMSViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in the constructor; every load, save, delete and name listing in this view
        /// model goes through this repository.
        /// </summary>
        private readonly ISmsApiConfigRepository _repo;
        /// <summary>
        /// While true, the FormatName setter does not call loadConfigByName, so code can assign
        /// FormatName without reloading. Each method that sets it true resets it to false at its
        /// end.
        /// </summary>
        private bool _isLoadingConfig = false;
        private readonly System.Windows.Controls.Page _ownerPage;
        /// <summary>
        /// 1 until the current format is found in the repository or saved, then 2. Example: a new
        /// format is first saved with 1, and after that save succeeds later saves pass 2.
        /// </summary>
        private int _inputMode = 1;
        /// <summary>
        /// Non-null only in rename mode: modifyFormatExecute sets it, and addNewFormatExecute and
        /// the rename branch of addFormatOkExecute clear it. addFormatOkExecute uses it to tell a
        /// rename from an add.
        /// </summary>
        private string? _editingOriginalName;
        /// <summary>
        /// Name of the format last chosen through configureFormatAsync; while it is set, choosing a
        /// different name there asks before switching. clearAllFields nulls it, but the add path
        /// saves and restores it around that call.
        /// </summary>
        private string? _loadedApiName = null;
        private bool _isSaving = false;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        // ── Save progress ──────────────────────────────────────────────────
        public bool IsSaving
        {
            get => _isSaving;
            // Set true just before the save is queued and reset in the save's finally block.
            set { _isSaving = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Raised with an expected duration (10 seconds from saveExecute) before the queued save.
        /// CompleteProgressRequested is raised from the finally block, so it fires whether the save
        /// succeeds, fails or throws.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;
        // ── Properties ──────────────────────────────────────────────────────
        public Action? ResetFormatFilterCache { get; set; }
        /// <summary>
        /// Raised only after a newly added format's first save succeeds in addFormatOkExecute.
        /// </summary>
        public event Action? FormatAdded;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Rebuilt from GetAllSmsApiNames by loadFormatNames and reloadFormatNameList; only
        /// reloadFormatNameList also invokes ResetFormatFilterCache.
        /// </summary>
        public ObservableCollection<string> FormatNameList { get; set; }
        public ObservableCollection<string> ServiceProviderServerList { get; set; }
        public ObservableCollection<string> TreatmentOfMobileNumberList { get; set; }

        private string _formatName;
        public string FormatName
        {
            get => _formatName;
            set
            {
                _formatName = value;
                OnPropertyChanged();
                // A non-blank value set from the UI loads that format's stored settings at once.
                // Blank values, and values set while _isLoadingConfig is true, only update the
                // field.
                if (!_isLoadingConfig && !string.IsNullOrWhiteSpace(value))
                    loadConfigByName(value);
            }
        }

        /// <summary>
        /// Field default is "N", but clearAllFields and loadFreeWhatsAppApi set "Y".
        /// buildDTOFromFields maps "Y" to a non-zero uploadFileToServer.
        /// </summary>
        private string _sendPDFLinkForInvoice = "N";
        public string SendPDFLinkForInvoice
        {
            get => _sendPDFLinkForInvoice;
            set { _sendPDFLinkForInvoice = value; OnPropertyChanged(); }
        }

        private string _serviceProviderServer;
        public string ServiceProviderServer
        {
            get => _serviceProviderServer;
            set { _serviceProviderServer = value; OnPropertyChanged(); }
        }

        private string _whatsAppSMSAPI;
        public string WhatsAppSMSAPI
        {
            get => _whatsAppSMSAPI;
            set
            {
                _whatsAppSMSAPI = value;
                OnPropertyChanged();
                // IsAvoidDuplicateWhatsAppMsgsEnabled is derived from this URL, so its change
                // notice is raised here.
                OnPropertyChanged(nameof(IsAvoidDuplicateWhatsAppMsgsEnabled));
            }
        }

        public bool ShowWhatsAppSMSAPI => true;

        private string _userNameParam;
        public string UserNameParam
        {
            get => _userNameParam;
            set { _userNameParam = value; OnPropertyChanged(); }
        }

        private string _userNameValue;
        public string UserNameValue
        {
            get => _userNameValue;
            set { _userNameValue = value; OnPropertyChanged(); }
        }

        private string _passwordParam;
        public string PasswordParam
        {
            get => _passwordParam;
            set { _passwordParam = value; OnPropertyChanged(); }
        }

        private string _passwordValue;
        public string PasswordValue
        {
            get => _passwordValue;
            set { _passwordValue = value; OnPropertyChanged(); }
        }

        private string _senderIDParam;
        public string SenderIDParam
        {
            get => _senderIDParam;
            set { _senderIDParam = value; OnPropertyChanged(); }
        }

        private string _senderIDValue;
        public string SenderIDValue
        {
            get => _senderIDValue;
            set { _senderIDValue = value; OnPropertyChanged(); }
        }

        private string _mobileParam;
        public string MobileParam
        {
            get => _mobileParam;
            set { _mobileParam = value; OnPropertyChanged(); }
        }

        private string _messageParam;
        public string MessageParam
        {
            get => _messageParam;
            set { _messageParam = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Kept as text for binding; every reader parses it with int.TryParse, so non-numeric input
        /// counts as 0.
        /// </summary>
        private string _noOfOtherParameters = "0";
        public string NoOfOtherParameters
        {
            get => _noOfOtherParameters;
            set
            {
                _noOfOtherParameters = value;
                OnPropertyChanged();
                // The three visibility flags depend on this count. Example: "2" shows rows 1 and 2
                // and hides row 3; "abc" hides all three.
                OnPropertyChanged(nameof(IsOtherParam1Visible));
                OnPropertyChanged(nameof(IsOtherParam2Visible));
                OnPropertyChanged(nameof(IsOtherParam3Visible));
            }
        }

        private string _otherParam1Name;
        public string OtherParam1Name
        {
            get => _otherParam1Name;
            set { _otherParam1Name = value; OnPropertyChanged(); }
        }

        private string _otherParam1Value;
        public string OtherParam1Value
        {
            get => _otherParam1Value;
            set { _otherParam1Value = value; OnPropertyChanged(); }
        }

        private string _otherParam2Name;
        public string OtherParam2Name
        {
            get => _otherParam2Name;
            set { _otherParam2Name = value; OnPropertyChanged(); }
        }

        private string _otherParam2Value;
        public string OtherParam2Value
        {
            get => _otherParam2Value;
            set { _otherParam2Value = value; OnPropertyChanged(); }
        }

        private string _otherParam3Name;
        public string OtherParam3Name
        {
            get => _otherParam3Name;
            set { _otherParam3Name = value; OnPropertyChanged(); }
        }

        private string _otherParam3Value;
        public string OtherParam3Value
        {
            get => _otherParam3Value;
            set { _otherParam3Value = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Run-time change flags are "Y"/"N" strings; buildDTOFromFields maps only an exact "Y" to
        /// true.
        /// </summary>
        private string _senderIDChangeAtRunTime = "N";
        public string SenderIDChangeAtRunTime
        {
            get => _senderIDChangeAtRunTime;
            set
            {
                _senderIDChangeAtRunTime = value;
                OnPropertyChanged();
            }
        }

        private string _otherParam1ChangeAtRunTime = "N";
        public string OtherParam1ChangeAtRunTime
        {
            get => _otherParam1ChangeAtRunTime;
            set
            {
                _otherParam1ChangeAtRunTime = value;
                OnPropertyChanged();
            }
        }

        private string _otherParam2ChangeAtRunTime = "N";
        public string OtherParam2ChangeAtRunTime
        {
            get => _otherParam2ChangeAtRunTime;
            set
            {
                _otherParam2ChangeAtRunTime = value;
                OnPropertyChanged();
            }
        }

        private string _otherParam3ChangeAtRunTime = "N";
        public string OtherParam3ChangeAtRunTime
        {
            get => _otherParam3ChangeAtRunTime;
            set
            {
                _otherParam3ChangeAtRunTime = value;
                OnPropertyChanged();
            }
        }

        private string _internetViaProxy = "N";
        public string InternetViaProxy
        {
            get => _internetViaProxy;
            set
            {
                _internetViaProxy = value;
                OnPropertyChanged();
                // IsIPAddressEnabled is derived from this flag, so it is notified together with
                // it.
                OnPropertyChanged(nameof(IsIPAddressEnabled));
            }
        }

        /// <summary>
        /// Only an exact "Y" enables the IP address input; any other value, including "y", leaves
        /// it disabled.
        /// </summary>
        public bool IsIPAddressEnabled => InternetViaProxy == "Y";

        private bool _isConfigLoaded = false;
        public bool IsConfigLoaded
        {
            get => _isConfigLoaded;
            // Private setter; Save, Modify and Delete read this value in their CanExecute, so each
            // change asks those commands to re-query.
            private set
            {
                _isConfigLoaded = value;
                OnPropertyChanged();
                (SaveCommand as RelayCommand)?.RaiseCanExecuteChanged();
                (ModifyFormatCommand as RelayCommand)?.RaiseCanExecuteChanged();
                (DeleteFormatCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        public bool IsAvoidDuplicateWhatsAppMsgsEnabled => isWhatsAppAPI();

        /// <summary>
        /// Example: NoOfOtherParameters "5" parses to 5, so all three rows show; validateInputs
        /// then rejects the value because it is above 3.
        /// </summary>
        public bool IsOtherParam1Visible => int.TryParse(NoOfOtherParameters, out int n) && n >= 1;
        public bool IsOtherParam2Visible => int.TryParse(NoOfOtherParameters, out int n) && n >= 2;
        public bool IsOtherParam3Visible => int.TryParse(NoOfOtherParameters, out int n) && n >= 3;

        private string _ipAddress;
        public string IPAddress
        {
            get => _ipAddress;
            set { _ipAddress = value; OnPropertyChanged(); }
        }

        private string _portNo;
        public string PortNo
        {
            get => _portNo;
            set { _portNo = value; OnPropertyChanged(); }
        }

        private string _separateInternetCallPerNo = "N";
        public string SeparateInternetCallPerNo
        {
            get => _separateInternetCallPerNo;
            set { _separateInternetCallPerNo = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// validateInputs rejects values above 999. loadConfigFromDTO falls back to "500" when the
        /// stored smsLength is 0 or less.
        /// </summary>
        private string _maxCharactersPerSMS = "500";
        public string MaxCharactersPerSMS
        {
            get => _maxCharactersPerSMS;
            set { _maxCharactersPerSMS = value; OnPropertyChanged(); }
        }

        private string _treatmentOfMobileNumber = "Leave as it is";
        public string TreatmentOfMobileNumber
        {
            get => _treatmentOfMobileNumber;
            set
            {
                // The three choices map to formattingChoice 0, 1 and 2 in buildDTOFromFields, and
                // both enable flags depend on this value.
                _treatmentOfMobileNumber = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsMobileNumberLengthEnabled));
                OnPropertyChanged(nameof(IsPrefixEnabled));
                // Default number length to 10 when truncation is selected
                if (value == "Truncate" || value == "Truncate with prefix")
                {
                    // A length that is already set is kept; only an empty or blank length gets the
                    // default.
                    if (string.IsNullOrWhiteSpace(MobileNumberLength))
                        MobileNumberLength = "10";
                }
            }
        }

        /// <summary>
        /// The length input is enabled for both truncate choices, and the prefix input only for
        /// "Truncate with prefix".
        /// </summary>
        public bool IsMobileNumberLengthEnabled => TreatmentOfMobileNumber == "Truncate" || TreatmentOfMobileNumber == "Truncate with prefix";
        public bool IsPrefixEnabled => TreatmentOfMobileNumber == "Truncate with prefix";

        private string _mobileNumberLength;
        public string MobileNumberLength
        {
            get => _mobileNumberLength;
            set { _mobileNumberLength = value; OnPropertyChanged(); }
        }

        private string _prefix;
        public string Prefix
        {
            get => _prefix;
            set { _prefix = value; OnPropertyChanged(); }
        }

        private string _removeLineFeed = "N";
        public string RemoveLineFeed
        {
            get => _removeLineFeed;
            set { _removeLineFeed = value; OnPropertyChanged(); }
        }

        private string _avoidDuplicateWhatsAppMsgs = "N";
        public string AvoidDuplicateWhatsAppMsgs
        {
            get => _avoidDuplicateWhatsAppMsgs;
            set { _avoidDuplicateWhatsAppMsgs = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// One overlay serves both adding and renaming; PopupTitle and _editingOriginalName tell
        /// the two modes apart.
        /// </summary>
        private bool _showAddFormatOverlay = false;
        public bool ShowAddFormatOverlay
        {
            get => _showAddFormatOverlay;
            set { _showAddFormatOverlay = value; OnPropertyChanged(); }
        }

        private string _newFormatName = "";
        public string NewFormatName
        {
            get => _newFormatName;
            set { _newFormatName = value; OnPropertyChanged(); }
        }

        private string _popupTitle = "SMS API Format Name";
        public string PopupTitle
        {
            get => _popupTitle;
            set { _popupTitle = value; OnPropertyChanged(); }
        }

        // ── Commands ───────────────────────────────────────────────────────
        public ICommand SaveCommand { get; set; }
        public ICommand AddNewFormatCommand { get; set; }
        public ICommand ModifyFormatCommand { get; set; }
        public ICommand DeleteFormatCommand { get; set; }
        public ICommand AddFormatOkCommand { get; set; }
        public ICommand AddFormatCancelCommand { get; set; }

        // ── Field validation commands ───────────────────────────────────────
        public ICommand ValidateUserNameCommand { get; set; }
        public ICommand ValidatePasswordCommand { get; set; }
        public ICommand ValidateSenderIDCommand { get; set; }
        public ICommand ValidateMobileCommand { get; set; }
        public ICommand ValidateMessageCommand { get; set; }
        public ICommand ValidateOtherParam1Command { get; set; }
        public ICommand ValidateOtherParam2Command { get; set; }
        public ICommand ValidateOtherParam3Command { get; set; }
        public ICommand ValidateNoOfOtherParametersCommand { get; set; }

        // ── Constructor ─────────────────────────────────────────────────────
        public FrmConfigSMSViewModel(System.Windows.Controls.Page ownerPage)
        {
            // FormatNameList is created in initializeLists, so loadFormatNames and
            // reloadFormatNameList can only work after this constructor has run.
            _ownerPage = ownerPage;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "WA / SMS Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }
            };

            // Resolved before initializeCommands, so the command handlers can rely on _repo being
            // set.
            _repo = ServiceRegistry.Resolve<ISmsApiConfigRepository>();
            initializeLists();
            initializeCommands();
        }

        private void initializeLists()
        {
            FormatNameList = new ObservableCollection<string>();
            // Starts with a single server choice; isServiceProviderAPI and buildDTOFromFields
            // compare ServiceProviderServer against the literal "Service Provider".
            ServiceProviderServerList = new ObservableCollection<string> { "Busy Server" };
            TreatmentOfMobileNumberList = new ObservableCollection<string>
            {
                "Leave as it is",
                "Truncate",
                "Truncate with prefix"
            };
        }

        /// <summary>
        /// Public refresh of the name list from the repository; unlike reloadFormatNameList, it
        /// does not invoke ResetFormatFilterCache.
        /// </summary>
        public void loadFormatNames()
        {
            var names = _repo.GetAllSmsApiNames();
            FormatNameList.Clear();
            foreach (var name in names)
                FormatNameList.Add(name);
        }

        private void initializeCommands()
        {
            // Save is enabled only once a configuration is loaded; Modify and Delete also need a
            // non-blank FormatName.
            SaveCommand = new RelayCommand(saveExecute, _ => IsConfigLoaded);
            AddNewFormatCommand = new RelayCommand(addNewFormatExecute);
            ModifyFormatCommand = new RelayCommand(modifyFormatExecute, _ => canModifyFormat());
            DeleteFormatCommand = new RelayCommand(deleteFormatExecute, _ => canDeleteFormat());
            AddFormatOkCommand = new RelayCommand(addFormatOkExecute);
            // Cancel only hides the overlay. _editingOriginalName is reset by the next add or
            // modify, so a stale value is not reused.
            AddFormatCancelCommand = new RelayCommand(_ => { ShowAddFormatOverlay = false; });

            // Field validation
            ValidateUserNameCommand = new RelayCommand(validateUserName);
            ValidatePasswordCommand = new RelayCommand(validatePassword);
            ValidateSenderIDCommand = new RelayCommand(validateSenderID);
            ValidateMobileCommand = new RelayCommand(validateMobile);
            ValidateMessageCommand = new RelayCommand(validateMessage);
            ValidateOtherParam1Command = new RelayCommand(validateOtherParam1);
            ValidateOtherParam2Command = new RelayCommand(validateOtherParam2);
            ValidateOtherParam3Command = new RelayCommand(validateOtherParam3);
            ValidateNoOfOtherParametersCommand = new RelayCommand(validateNoOfOtherParameters);
        }

        // ── Commands ───────────────────────────────────────────────────────
        private void saveExecute(object? obj)
        {
            // Validation runs synchronously before any progress starts; on failure it has already
            // shown its own message, and nothing is queued.
            if (!validateInputs()) return;

            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // BeginInvoke at Background priority queues the work on the UI thread behind
            // higher-priority work such as rendering. This gives the UI a chance to show the
            // IsSaving change and the progress bar before the repository call blocks the thread.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    try
                    {
                        // The DTO is built inside the queued action, so it reflects the field
                        // values at the moment the action runs.
                        var dto = buildDTOFromFields();
                        string error = "";
                        // On failure the repository fills error through ref, and that text is
                        // appended to the message shown.
                        if (_repo.SaveSmsApiConfig(dto, _inputMode, ref error))
                        {
                            // The success popup gets a callback that navigates back when it runs.
                            PopupService.Instance.ShowSuccess("Success", "SMS configuration saved successfully!",
                            new Action(() => backCommandExecute()));
                            // A successful save means the format exists, so any later save from
                            // this page passes mode 2.
                            _inputMode = 2;
                            reloadFormatNameList();
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Error", $"Failed to save: {error}");
                        }
                    }
                    finally
                    {
                        // Runs even if building or saving throws, so IsSaving and the progress
                        // display are always reset; the exception itself is not caught here.
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        private void addNewFormatExecute(object? obj)
        {
            // Clearing the original name is what makes addFormatOkExecute treat the OK click as an
            // add, not a rename.
            _editingOriginalName = null;
            PopupTitle = "SMS API Format Name";
            NewFormatName = "";
            ShowAddFormatOverlay = true;
        }
        /// <summary>
        /// Both checks have the same condition: a loaded configuration and a non-blank selected
        /// name.
        /// </summary>
        private bool canModifyFormat() => IsConfigLoaded && !string.IsNullOrWhiteSpace(FormatName);
        private bool canDeleteFormat() => IsConfigLoaded && !string.IsNullOrWhiteSpace(FormatName);
        private void modifyFormatExecute(object? obj)
        {
            // Checked again here because Execute can be called without the command's CanExecute
            // having been queried.
            if (!canModifyFormat())
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to modify.");
                return;
            }
            // Remembered so addFormatOkExecute can allow the unchanged name in its duplicate check
            // and pass it as the old name to the repository.
            _editingOriginalName = FormatName;
            PopupTitle = "Modify Format Name";
            NewFormatName = FormatName;
            ShowAddFormatOverlay = true;
        }

        private void deleteFormatExecute(object? obj)
        {
            if (!canDeleteFormat())
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to delete.");
                return;
            }

            // Answering No leaves both the repository and the form unchanged.
            if (!PopupService.Instance.AskYesNo(
                $"Are you sure you want to delete format '{FormatName}'?", "Confirm Delete"))
                return;

            var error = "";
            if (_repo.DeleteSmsApiConfig(FormatName, ref error))
            {
                reloadFormatNameList();
                // After a delete the form is reset, including _loadedApiName and IsConfigLoaded,
                // which disables Save, Modify and Delete.
                clearAllFields();
            }
            else
            {
                PopupService.Instance.ShowError("Error", $"Failed to delete: {error}");
            }
        }

        private void addFormatOkExecute(object? obj)
        {
            // The name is trimmed before both the empty check and the duplicate check; a null
            // entry becomes null and is rejected as empty.
            var newName = NewFormatName?.Trim();
            if (string.IsNullOrWhiteSpace(newName))
            {
                PopupService.Instance.FieldInvalidMsg("Format Name cannot be empty.", "Validation Error");
                return;
            }

            // Rename mode is detected from _editingOriginalName, which only modifyFormatExecute
            // sets.
            bool isRenameMode = !string.IsNullOrWhiteSpace(_editingOriginalName);

            foreach (var existing in FormatNameList)
            {
                if (string.Equals(existing, newName, StringComparison.OrdinalIgnoreCase))
                {
                    // Names are compared ignoring case. In rename mode, a match with the format's
                    // own original name is allowed. Example: renaming "Promo" to "PROMO" passes
                    // this loop, and the equality check below then returns without saving.
                    if (!isRenameMode || !string.Equals(existing, _editingOriginalName, StringComparison.OrdinalIgnoreCase))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Format Name '{newName}' already exists.", "Validation Error");
                        return;
                    }
                }
            }

            if (isRenameMode)
            {
                string oldName = _editingOriginalName!;
                // The overlay is closed and the rename state cleared before any repository work,
                // so on failure the overlay stays closed and the error popup is shown.
                ShowAddFormatOverlay = false;
                _editingOriginalName = null;
                if (string.Equals(newName, oldName, StringComparison.OrdinalIgnoreCase))
                    return;

                // The rename copies the stored record under the old name, changing only apiName.
                // Unsaved edits in the form are not part of the rename.
                var dto = _repo.LoadSmsApiConfig(oldName);
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Error", "Failed to rename: configuration could not be loaded.");
                    return;
                }
                dto.apiName = newName;
                string error = "";
                // This overload takes the old name, so the repository can store the record under
                // the new name in place of the old one.
                if (_repo.SaveSmsApiConfig(dto, 2, oldName, ref error))
                {
                    _inputMode = 2;
                    // The flag stops the FormatName setter from reloading the record that has just
                    // been saved.
                    _isLoadingConfig = true;
                    FormatName = newName;
                    _isLoadingConfig = false;
                    IsConfigLoaded = true;
                    // The load lock follows the rename, so configureFormatAsync does not prompt
                    // about the same format under its new name.
                    if (string.Equals(_loadedApiName, oldName, StringComparison.OrdinalIgnoreCase))
                        _loadedApiName = newName;
                    reloadFormatNameList();
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Failed to rename: {error}");
                }
            }
            else
            {
                ShowAddFormatOverlay = false;
                // clearAllFields nulls _loadedApiName. The value is saved here and restored after
                // the clear, so the lock on the earlier format survives an add.
                string? savedLocked = _loadedApiName;

                clearAllFields();
                _loadedApiName = savedLocked;

                // Mode 1 for the first save of the new name. It stays 1 if that save fails, so a
                // later Save click passes 1 again.
                _inputMode = 1;
                _isLoadingConfig = true;
                FormatName = newName;
                _isLoadingConfig = false;
                IsConfigLoaded = true;

                // The new name is saved at once with the defaults from clearAllFields: parameters
                // "phoneNo" and "message", 500 characters and the PDF link flag "Y". This is what
                // makes it appear in FormatNameList.
                var minDto = buildDTOFromFields();
                string saveError = "";
                if (_repo.SaveSmsApiConfig(minDto, 1, ref saveError))
                {
                    _inputMode = 2;
                    reloadFormatNameList();
                    FormatAdded?.Invoke();
                }
            }
        }

        // ── Field validation helpers ────────────────────────────────────────
        private bool validateInputs()
        {
            // Checks run in this order, and the first failure shows one message and returns false,
            // so the user sees one problem at a time.
            if (string.IsNullOrWhiteSpace(FormatName))
            { PopupService.Instance.FieldInvalidMsg("Format Name is not specified.", "Validation Error"); return false; }

            if (string.IsNullOrWhiteSpace(WhatsAppSMSAPI))
            { PopupService.Instance.FieldInvalidMsg("API has not been specified", "Validation Error"); return false; }

            // Only counts above 3 are rejected here. Non-numeric or negative text passes and
            // counts as 0 in the loop below.
            if (!string.IsNullOrWhiteSpace(NoOfOtherParameters) && int.TryParse(NoOfOtherParameters, out int noOtherCheck) && noOtherCheck > 3)
            { PopupService.Instance.FieldInvalidMsg("No. of fields could not be more than 3.", "Validation Error"); return false; }

            if (string.IsNullOrWhiteSpace(MobileParam))
            { PopupService.Instance.FieldInvalidMsg("Mobile Parameter name cannot be empty.", "Validation Error"); return false; }

            if (string.IsNullOrWhiteSpace(MessageParam))
            { PopupService.Instance.FieldInvalidMsg("Message Parameter name cannot be empty.", "Validation Error"); return false; }

            // These containment checks lower-case both strings and run whatever kind of API is
            // configured. Example: MessageParam "Message" passes against a URL containing
            // "&message=".
            if (!WhatsAppSMSAPI.ToLower().Contains(MessageParam.ToLower()))
            { PopupService.Instance.FieldInvalidMsg("Message Parameter is not mentioned in the sms api", "Validation Error"); return false; }

            if (!WhatsAppSMSAPI.ToLower().Contains(MobileParam.ToLower()))
            { PopupService.Instance.FieldInvalidMsg("Mobile Parameter is not mentioned in the sms api", "Validation Error"); return false; }

            if (!string.IsNullOrWhiteSpace(MaxCharactersPerSMS) && int.TryParse(MaxCharactersPerSMS, out int maxChars) && maxChars > 999)
            { PopupService.Instance.FieldInvalidMsg("Max Characters per SMS cannot exceed 999.", "Validation Error"); return false; }

            bool skipApiChecks = isWhatsAppAPI() || isServiceProviderAPI();

            if (!skipApiChecks && !string.IsNullOrWhiteSpace(MobileParam) && WhatsAppSMSAPI.IndexOf(MobileParam, StringComparison.OrdinalIgnoreCase) < 0)
            { PopupService.Instance.FieldInvalidMsg("Mobile Parameter name not found in specified API.", "Validation Error"); return false; }

            if (!skipApiChecks && !string.IsNullOrWhiteSpace(MessageParam) && WhatsAppSMSAPI.IndexOf(MessageParam, StringComparison.OrdinalIgnoreCase) < 0)
            { PopupService.Instance.FieldInvalidMsg("Message Parameter name not found in specified API.", "Validation Error"); return false; }

            // Each name/value pair must be both filled or both blank; the value check comes before
            // the name check.
            if (!string.IsNullOrWhiteSpace(UserNameParam) && string.IsNullOrWhiteSpace(UserNameValue))
            { PopupService.Instance.FieldInvalidMsg("User Name value is not specified.", "Validation Error"); return false; }
            if (string.IsNullOrWhiteSpace(UserNameParam) && !string.IsNullOrWhiteSpace(UserNameValue))
            { PopupService.Instance.FieldInvalidMsg("User Name parameter name is not specified.", "Validation Error"); return false; }

            if (!string.IsNullOrWhiteSpace(PasswordParam) && string.IsNullOrWhiteSpace(PasswordValue))
            { PopupService.Instance.FieldInvalidMsg("Password value is not specified.", "Validation Error"); return false; }
            if (string.IsNullOrWhiteSpace(PasswordParam) && !string.IsNullOrWhiteSpace(PasswordValue))
            { PopupService.Instance.FieldInvalidMsg("Password parameter name is not specified.", "Validation Error"); return false; }

            if (!string.IsNullOrWhiteSpace(SenderIDParam) && string.IsNullOrWhiteSpace(SenderIDValue))
            { PopupService.Instance.FieldInvalidMsg("Sender ID value is not specified.", "Validation Error"); return false; }
            if (string.IsNullOrWhiteSpace(SenderIDParam) && !string.IsNullOrWhiteSpace(SenderIDValue))
            { PopupService.Instance.FieldInvalidMsg("Sender ID parameter name is not specified.", "Validation Error"); return false; }

            // A failed parse leaves noOther at 0, so the loop is skipped; i < 3 caps it at the
            // three slots that exist.
            int.TryParse(NoOfOtherParameters, out int noOther);
            var paramNames = new[] { OtherParam1Name, OtherParam2Name, OtherParam3Name };
            var paramValues = new[] { OtherParam1Value, OtherParam2Value, OtherParam3Value };
            for (int i = 0; i < noOther && i < 3; i++)
            {
                if (string.IsNullOrWhiteSpace(paramNames[i]))
                { PopupService.Instance.FieldInvalidMsg($"Other Parameter {i + 1} name is not specified but No. of Other Parameters is {noOther}.", "Validation Error"); return false; }
                if (string.IsNullOrWhiteSpace(paramValues[i]))
                { PopupService.Instance.FieldInvalidMsg($"Other Parameter {i + 1} value is not specified but No. of Other Parameters is {noOther}.", "Validation Error"); return false; }
                // Other parameter names must appear in the URL even when skipApiChecks is true.
                if (WhatsAppSMSAPI.IndexOf(paramNames[i], StringComparison.OrdinalIgnoreCase) < 0)
                { PopupService.Instance.FieldInvalidMsg($"Other Parameter {i + 1} name not found in specified API.", "Validation Error"); return false; }
            }

            // User, password and sender ID names are only checked against the URL for plain
            // HTTP-style APIs.
            if (!skipApiChecks)
            {
                if (!string.IsNullOrWhiteSpace(UserNameParam) && WhatsAppSMSAPI.IndexOf(UserNameParam, StringComparison.OrdinalIgnoreCase) < 0)
                { PopupService.Instance.FieldInvalidMsg("User Name parameter name not found in specified API.", "Validation Error"); return false; }

                if (!string.IsNullOrWhiteSpace(PasswordParam) && WhatsAppSMSAPI.IndexOf(PasswordParam, StringComparison.OrdinalIgnoreCase) < 0)
                { PopupService.Instance.FieldInvalidMsg("Password parameter name not found in specified API.", "Validation Error"); return false; }

                if (!string.IsNullOrWhiteSpace(SenderIDParam) && WhatsAppSMSAPI.IndexOf(SenderIDParam, StringComparison.OrdinalIgnoreCase) < 0)
                { PopupService.Instance.FieldInvalidMsg("Sender ID parameter name not found in specified API.", "Validation Error"); return false; }
            }

            return true;
        }

        /// <summary>
        /// Called from the FormatName setter. If no record is found, mode drops to 1 and the
        /// current fields are left as they are.
        /// </summary>
        private void loadConfigByName(string apiName)
        {
            var dto = _repo.LoadSmsApiConfig(apiName);
            if (dto != null)
            {
                _inputMode = 2;
                loadConfigFromDTO(dto);
            }
            else
            {
                _inputMode = 1;
            }
        }

        /// <summary>
        /// Called with a chosen format name. It may ask to switch away from an already loaded
        /// format, records the new name as loaded, and may offer the free WhatsApp format before
        /// falling back to the stored record.
        /// </summary>
        public async Task configureFormatAsync(string apiName)
        {
            if (string.IsNullOrWhiteSpace(apiName)) return;

            if (!string.IsNullOrWhiteSpace(_loadedApiName))
            {
                // Choosing the same name again, ignoring case, is a no-op with no prompt.
                if (string.Equals(apiName, _loadedApiName, StringComparison.OrdinalIgnoreCase))
                    return; // same format already loaded, nothing to do

                bool loadNew = PopupService.Instance.AskYesNo(
                    $"Configuration is already loaded for Format '{_loadedApiName}'. Do you want to load another one.",
                    "Configuration Already Loaded !!");

                if (!loadNew)
                {
                    // Declining reloads the earlier format's name and fields from the repository,
                    // undoing any load that the selection triggered through the FormatName setter.
                    restoreLoadedFormat();
                    return;
                }
            }

            var dto = _repo.LoadSmsApiConfig(apiName);
            _inputMode = dto != null ? 2 : 1;
            // The name becomes the load lock even when no stored record exists.
            _loadedApiName = apiName;

            // The free format is only offered when there is no stored record or the stored URL is
            // blank.
            if (string.IsNullOrWhiteSpace(dto?.smsApi))
            {
                var freeApi = await getFreeWhatsAppApiIfNotAlreadyUsed();
                if (freeApi != null &&
                    PopupService.Instance.AskYesNo(
                        "Would you like to load the format for free WhatsApp API?",
                        "Whatsapp Api Configuration"))
                {
                    // Returning here keeps any stored record from overwriting the free format's
                    // values. Fields that loadFreeWhatsAppApi does not set keep their earlier
                    // values.
                    loadFreeWhatsAppApi(freeApi);
                    return;
                }
            }

            // A missing record leaves the fields as they were, with _inputMode at 1.
            if (dto != null)
                loadConfigFromDTO(dto);
        }
        private void restoreLoadedFormat()
        {
            var dto = _repo.LoadSmsApiConfig(_loadedApiName!);
            // If the earlier format can no longer be loaded, the form is left unchanged.
            if (dto == null) return;

            _isLoadingConfig = true;
            // The flag stops the FormatName setter from loading the record a second time before
            // loadConfigFromDTO runs.
            FormatName = _loadedApiName!;
            _isLoadingConfig = false;
            _inputMode = 2;
            loadConfigFromDTO(dto);
        }

        private async Task<SmsApiDTO?> getFreeWhatsAppApiIfNotAlreadyUsed()
        {
            // Returns null when the feature gate is off, so no remote call and no prompt happen.
            if (!FeatureGate.IsEnabled("BMG_DEFAULT_WHATSAPP_API_FORMAT"))
            {
                return null;
            }

            var service = new BWSService();
            SmsApiDTO? freeApi;
            try
            {
                // Any exception from the remote call is logged to file and treated as having no
                // free API to offer.
                freeApi = await service.getFreeWhatsAppAPIDet();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmConfigSMSViewModel.getFreeWhatsAppApi",
                    "error : " + ex.Message, ex, "", "", 0);
                return null;
            }

            if (string.IsNullOrWhiteSpace(freeApi?.smsApi)) return null;

            // Loads every stored format and compares its trimmed URL with the free one, ignoring
            // case. A match means it is already configured, so no offer is made; this costs one
            // repository load per format.
            foreach (var existingName in _repo.GetAllSmsApiNames())
            {
                var existing = _repo.LoadSmsApiConfig(existingName);
                if (existing != null &&
                    string.Equals((existing.smsApi ?? "").Trim(),
                                  freeApi.smsApi.Trim(),
                                  StringComparison.OrdinalIgnoreCase))
                {
                    return null; // already configured — skip prompt
                }
            }
            return freeApi;
        }

        private void loadFreeWhatsAppApi(SmsApiDTO freeApi)
        {
            // Only the URL, the mobile and message parameter names, the length and the PDF flag
            // are set; everything else keeps its current value.
            _isLoadingConfig = true;
            WhatsAppSMSAPI = freeApi.smsApi ?? "";
            MobileParam = freeApi.mobileParameter ?? "";
            MessageParam = freeApi.messageParameter ?? "";
            MaxCharactersPerSMS = "500";
            SendPDFLinkForInvoice = "Y";
            // Marks a configuration as loaded so Save becomes enabled even though nothing is
            // stored yet.
            IsConfigLoaded = true;
            _isLoadingConfig = false;
        }

        private void loadConfigFromDTO(SmsApiDTO dto)
        {
            _isLoadingConfig = true;

            WhatsAppSMSAPI = dto.smsApi ?? "";
            UserNameParam = dto.uid?.parameterName ?? "";
            UserNameValue = dto.uid?.parameterValue ?? "";
            PasswordParam = dto.pwd?.parameterName ?? "";
            PasswordValue = dto.pwd?.parameterValue ?? "";
            SenderIDParam = dto.senderId?.parameterName ?? "";
            SenderIDValue = dto.senderId?.parameterValue ?? "";
            SenderIDChangeAtRunTime = (dto.senderId?.changeAtRunTime ?? false) ? "Y" : "N";
            MobileParam = dto.mobileParameter ?? "";
            MessageParam = dto.messageParameter ?? "";
            // The stored count is shown as text, so NoOfOtherParameters and the row visibility
            // follow it.
            NoOfOtherParameters = dto.noOfOthersParameter.ToString();

            // When parameterInfo is null, all three other-parameter rows keep their previous
            // values; missing slots beyond the array's length become blank with "N".
            if (dto.parameterInfo != null)
            {
                OtherParam1Name = dto.parameterInfo.Length > 0 ? dto.parameterInfo[0].parameterName ?? "" : "";
                OtherParam1Value = dto.parameterInfo.Length > 0 ? dto.parameterInfo[0].parameterValue ?? "" : "";
                OtherParam1ChangeAtRunTime = dto.parameterInfo.Length > 0 && dto.parameterInfo[0].changeAtRunTime ? "Y" : "N";
                OtherParam2Name = dto.parameterInfo.Length > 1 ? dto.parameterInfo[1].parameterName ?? "" : "";
                OtherParam2Value = dto.parameterInfo.Length > 1 ? dto.parameterInfo[1].parameterValue ?? "" : "";
                OtherParam2ChangeAtRunTime = dto.parameterInfo.Length > 1 && dto.parameterInfo[1].changeAtRunTime ? "Y" : "N";
                OtherParam3Name = dto.parameterInfo.Length > 2 ? dto.parameterInfo[2].parameterName ?? "" : "";
                OtherParam3Value = dto.parameterInfo.Length > 2 ? dto.parameterInfo[2].parameterValue ?? "" : "";
                OtherParam3ChangeAtRunTime = dto.parameterInfo.Length > 2 && dto.parameterInfo[2].changeAtRunTime ? "Y" : "N";
            }

            InternetViaProxy = dto.usingProxy ? "Y" : "N";
            IPAddress = dto.ipAddress ?? "";
            PortNo = dto.port ?? "";
            SeparateInternetCallPerNo = dto.makeSeperateCall ? "Y" : "N";
            // A stored length of 0 or less shows the default "500".
            MaxCharactersPerSMS = dto.smsLength > 0 ? dto.smsLength.ToString() : "500";

            // formattingChoice 1 and 2 select the truncate choices; any other value shows "Leave
            // as it is".
            if (dto.formattingChoice == 1) TreatmentOfMobileNumber = "Truncate";
            else if (dto.formattingChoice == 2) TreatmentOfMobileNumber = "Truncate with prefix";
            else TreatmentOfMobileNumber = "Leave as it is";

            // Runs after the treatment setter, so it overwrites any default the setter applied.
            // Example: choice 1 with numberLength 0 first gets "10" from the setter if the field
            // was empty, then this line sets it back to "".
            MobileNumberLength = dto.numberLength > 0 ? dto.numberLength.ToString() : "";
            Prefix = dto.prefix ?? "";
            RemoveLineFeed = dto.removeLineFeed ? "Y" : "N";
            AvoidDuplicateWhatsAppMsgs = dto.avoidDuplicateWhatsAppMsgs ? "Y" : "N";

            // uploadFileToServer 0 gives "N" with the default server; 1 gives "Y" with the default
            // server; 2 gives "Y" with "Service Provider". buildDTOFromFields maps these back the
            // same way.
            SendPDFLinkForInvoice = dto.uploadFileToServer > 0 ? "Y" : "N";
            ServiceProviderServer = dto.uploadFileToServer == 2 ? "Service Provider" : "Busy Server";

            // Set after every field has been assigned, so commands re-query once the form is
            // filled.
            IsConfigLoaded = true;
            _isLoadingConfig = false;
        }

        private SmsApiDTO buildDTOFromFields()
        {
            var dto = new SmsApiDTO();

            dto.apiName = FormatName ?? "";
            // Reads the backing field; it holds the same value as WhatsAppSMSAPI.
            dto.smsApi = _whatsAppSMSAPI ?? "";
            dto.uid.parameterName = UserNameParam ?? "";
            dto.uid.parameterValue = UserNameValue ?? "";
            dto.pwd.parameterName = PasswordParam ?? "";
            dto.pwd.parameterValue = PasswordValue ?? "";
            dto.senderId.parameterName = SenderIDParam ?? "";
            dto.senderId.parameterValue = SenderIDValue ?? "";
            dto.senderId.changeAtRunTime = SenderIDChangeAtRunTime == "Y";
            dto.mobileParameter = MobileParam ?? "";
            dto.messageParameter = MessageParam ?? "";


            // A non-numeric count is stored as 0.
            int.TryParse(NoOfOtherParameters, out int noOthers);
            dto.noOfOthersParameter = noOthers;
            // All three parameter slots are written whatever the count is, so values typed in
            // hidden rows are saved too.
            dto.parameterInfo[0].parameterName = OtherParam1Name ?? "";
            dto.parameterInfo[0].parameterValue = OtherParam1Value ?? "";
            dto.parameterInfo[0].changeAtRunTime = OtherParam1ChangeAtRunTime == "Y";
            dto.parameterInfo[1].parameterName = OtherParam2Name ?? "";
            dto.parameterInfo[1].parameterValue = OtherParam2Value ?? "";
            dto.parameterInfo[1].changeAtRunTime = OtherParam2ChangeAtRunTime == "Y";
            dto.parameterInfo[2].parameterName = OtherParam3Name ?? "";
            dto.parameterInfo[2].parameterValue = OtherParam3Value ?? "";
            dto.parameterInfo[2].changeAtRunTime = OtherParam3ChangeAtRunTime == "Y";

            dto.usingProxy = InternetViaProxy == "Y";
            dto.ipAddress = IPAddress ?? "";
            dto.port = PortNo ?? "";
            dto.makeSeperateCall = SeparateInternetCallPerNo == "Y";

            // Non-numeric text such as "abc" stores a length of 0; loadConfigFromDTO shows such a
            // length as "500" when the record is reloaded.
            int.TryParse(MaxCharactersPerSMS, out int smsLength);
            dto.smsLength = smsLength;

            if (TreatmentOfMobileNumber == "Truncate") dto.formattingChoice = 1;
            else if (TreatmentOfMobileNumber == "Truncate with prefix") dto.formattingChoice = 2;
            else dto.formattingChoice = 0;

            int.TryParse(MobileNumberLength, out int numLength);
            dto.numberLength = numLength;
            dto.prefix = Prefix ?? "";
            dto.removeLineFeed = RemoveLineFeed == "Y";
            dto.avoidDuplicateWhatsAppMsgs = AvoidDuplicateWhatsAppMsgs == "Y";

            // The reverse of the mapping in loadConfigFromDTO: "N" gives 0, "Y" gives 1, or 2 when
            // the server is "Service Provider".
            if (SendPDFLinkForInvoice == "Y")
                dto.uploadFileToServer = ServiceProviderServer == "Service Provider" ? 2 : 1;
            else
                dto.uploadFileToServer = 0;

            return dto;
        }

        // ── Helpers ────────────────────────────────────────────────────────
        private void clearAllFields()
        {
            // The flag keeps the FormatName = "" assignment from triggering a load.
            _isLoadingConfig = true;

            FormatName = "";
            WhatsAppSMSAPI = "";
            UserNameParam = ""; UserNameValue = "";
            PasswordParam = ""; PasswordValue = "";
            SenderIDParam = ""; SenderIDValue = "";
            SenderIDChangeAtRunTime = "N";
            // Blank forms start with the parameter names "phoneNo" and "message", and the first
            // save of a new format stores these.
            MobileParam = "phoneNo";
            MessageParam = "message";
            NoOfOtherParameters = "0";
            OtherParam1Name = ""; OtherParam1Value = ""; OtherParam1ChangeAtRunTime = "N";
            OtherParam2Name = ""; OtherParam2Value = ""; OtherParam2ChangeAtRunTime = "N";
            OtherParam3Name = ""; OtherParam3Value = ""; OtherParam3ChangeAtRunTime = "N";
            InternetViaProxy = "N";
            IPAddress = "";
            PortNo = "";
            SeparateInternetCallPerNo = "N";
            MaxCharactersPerSMS = "500";
            TreatmentOfMobileNumber = "Leave as it is";
            MobileNumberLength = "";
            Prefix = "";
            RemoveLineFeed = "N";
            AvoidDuplicateWhatsAppMsgs = "N";
            // Cleared forms default the PDF link to "Y", unlike the field's initial "N".
            SendPDFLinkForInvoice = "Y";
            ServiceProviderServer = "Busy Server";
            _loadedApiName = null;
            // Leaves no configuration loaded, which disables Save, Modify and Delete until a
            // format is loaded or added.
            IsConfigLoaded = false;
            _isLoadingConfig = false;
        }

        private void reloadFormatNameList()
        {
            var names = _repo.GetAllSmsApiNames();
            FormatNameList.Clear();
            foreach (var name in names)
                FormatNameList.Add(name);
            // Lets the view reset its cached filter over the names after the list is rebuilt.
            ResetFormatFilterCache?.Invoke();
        }

        private void backCommandExecute()
        {
            // Navigates back only when history allows it; otherwise this does nothing.
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }

        // ── Field validation commands ───────────────────────────────────────
        private void validateUserName(object? obj) =>
            validateParameterNameValue("User ID", UserNameParam, UserNameValue);

        private void validatePassword(object? obj) =>
            validateParameterNameValue("Password", PasswordParam, PasswordValue);

        private void validateSenderID(object? obj) =>
            validateParameterNameValue("Sender ID", SenderIDParam, SenderIDValue);

        private void validateMobile(object? obj)
        {
            // Field-level check: it stays silent when either field is blank, or when the URL is a
            // WhatsApp link or the server is "Service Provider".
            if (!string.IsNullOrWhiteSpace(MobileParam) && !string.IsNullOrWhiteSpace(WhatsAppSMSAPI) && !isWhatsAppAPI() && !isServiceProviderAPI()
                && WhatsAppSMSAPI.IndexOf(MobileParam, StringComparison.OrdinalIgnoreCase) < 0)
            {
                PopupService.Instance.FieldInvalidMsg("Mobile Parameter name not found in specified api.", "Validation Error");
            }
        }

        private void validateMessage(object? obj)
        {
            if (!string.IsNullOrWhiteSpace(MessageParam) && !string.IsNullOrWhiteSpace(WhatsAppSMSAPI) && !isWhatsAppAPI() && !isServiceProviderAPI()
                && WhatsAppSMSAPI.IndexOf(MessageParam, StringComparison.OrdinalIgnoreCase) < 0)
            {
                PopupService.Instance.FieldInvalidMsg("Message Parameter name not found in specified api.", "Validation Error");
            }
        }

        private bool isWhatsAppAPI()
        {
            return !string.IsNullOrEmpty(WhatsAppSMSAPI) &&
                   WhatsAppSMSAPI.IndexOf("whatsapp://send", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private bool isServiceProviderAPI()
        {
            // Exact, case-sensitive match against the server choice text.
            return ServiceProviderServer == "Service Provider";
        }

        private void validateOtherParam1(object? obj) =>
            validateParameterNameValue("Other Parameter 1", OtherParam1Name, OtherParam1Value);

        private void validateOtherParam2(object? obj) =>
            validateParameterNameValue("Other Parameter 2", OtherParam2Name, OtherParam2Value);

        private void validateOtherParam3(object? obj) =>
            validateParameterNameValue("Other Parameter 3", OtherParam3Name, OtherParam3Value);

        private void validateNoOfOtherParameters(object? obj)
        {
            // Same limit as validateInputs: only a parsed value above 3 warns, and blank or
            // non-numeric text is ignored.
            if (!string.IsNullOrWhiteSpace(NoOfOtherParameters) && int.TryParse(NoOfOtherParameters, out int n) && n > 3)
            {
                PopupService.Instance.FieldInvalidMsg("No. of fields could not be more than 3.", "Validation Error");
            }
        }

        private void validateParameterNameValue(string fieldLabel, string? paramName, string? paramValue)
        {
            // A value without a name is reported first, and the check then stops. The reverse
            // case, a name without a value, is only caught by validateInputs on save.
            if (string.IsNullOrWhiteSpace(paramName) && !string.IsNullOrWhiteSpace(paramValue))
            {
                PopupService.Instance.FieldInvalidMsg($"{fieldLabel} Parameter name is not specified.", "Validation Error");
                return;
            }
            // The URL check applies only when a name and a URL are both present and the API is
            // neither a WhatsApp link nor "Service Provider".
            if (!string.IsNullOrWhiteSpace(paramName) && !string.IsNullOrWhiteSpace(WhatsAppSMSAPI) && !isWhatsAppAPI() && !isServiceProviderAPI()
                && WhatsAppSMSAPI.IndexOf(paramName, StringComparison.OrdinalIgnoreCase) < 0)
            {
                PopupService.Instance.FieldInvalidMsg($"{fieldLabel} Parameter name not found in specified api.", "Validation Error");
            }
        }
    }
}
