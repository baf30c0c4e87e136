/*
 * Backs a WPF dialog where a BDEP ID and password are entered, checked against the BDEP service
 * and, once valid, shown with the registered name, address, contact, tax and logo details. Typing
 * a new ID clears any shown details, while a password entry or a return from a sub-dialog runs
 * ValidateAndShowDetails, which fills the detail properties and the _bdepConfig DTO. Saving runs
 * ValidateBDEPID, a password check, ValidateBDEPDetails and CheckForCloudSyncData in that order
 * and stops at the first failure; it then writes the edited fields into _bdepConfig, saves it and
 * raises RequestClose. Navigation, focus and close requests are raised as events for the view to
 * handle, and popups are hosted through OpenPopup and ClosePopup. The _processing flag keeps a
 * second save from starting while one runs and makes QuitRec ignore calls during it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The view binds to these properties and commands, handles the events declared at the end, and
    /// reads the result through EntryDone and GetBDEPID.
    /// </summary>
    public class FrmBDEPIDViewModel : ViewModelBase
    {
        /// <summary>
        /// True while ExecuteSaveRec runs. SaveCommand's CanExecute and QuitRec both check it, and
        /// the finally block in ExecuteSaveRec resets it on every exit.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// The DTO returned by the last successful login check, or null after ClearDetails.
        /// WriteBDEPDetails changes it before SaveBDEPConfig, and ExecuteUpdateDetails refuses to
        /// navigate while it is null.
        /// </summary>
        private BDEPConfigDTO _bdepConfig;
        /// <summary>
        /// Trimmed credentials from the last successful validation or save. GetBDEPID returns these
        /// in preference to the current text.
        /// </summary>
        private string _savedBdepId;
        private string _savedPwd;
        /// <summary>
        /// Set by ExecuteNewUser. When it is non-empty, CheckForCloudSyncData uses it as the old ID
        /// instead of CompSettings.BdepID.
        /// </summary>
        private string _originalBdepIdBeforeCreate;
        /// <summary>
        /// True only after ValidateAndShowDetails succeeds. It enables UpdateDetailsCommand and
        /// makes any change to BdepId clear the shown details.
        /// </summary>
        private bool _detailsLoaded;
        /// <summary>
        /// Reset at the start of each save. ValidateBDEPID sets it when the company details stored
        /// for the ID are missing or differ from this company, and the save then pushes the current
        /// company details to the server.
        /// </summary>
        private bool _updateCompDet;

        private readonly BDEPService _bdepService;
        private readonly BWSService _bwsService;

        private bool _isPopupOpen;
        private object _currentPopupPage;
        private string _bdepId;
        private string _password;
        private string _nameValue;
        private string _add1Value;
        private string _add2Value;
        private string _add3Value;
        private string _add4Value;
        private string _mobileValue;
        private string _whatsAppNoValue;
        private string _emailValue;
        private string _contactPersonValue;
        private string _typeOfTradeValue;
        private string _gstinValue;
        private string _itPanValue;
        private BitmapImage _bdepLogoPreview;
        private string _infoLabelText;
        private Brush _infoLabelForeground;
        private string _warningText;

        // ── EntryDone: signals dialog closed ─────────────────────
        public bool EntryDone { get; private set; }

        // ── Popup hosting ─────────────────────────────────────────
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged("IsPopupOpen");
            }
        }
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged("CurrentPopupPage");
            }
        }
        /// <summary>
        /// The page is assigned before the popup opens, so the host already has content when
        /// IsPopupOpen turns true. ClosePopup does the reverse: it closes first and then drops the
        /// page.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// A single-item collection built by InitializeTopMenu.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Entry fields ──────────────────────────────────────────
        public string BdepId
        {
            get => _bdepId;
            set
            {
                // The ID is stored upper-cased, so typing 'a1' stores 'A1', and SetProperty
                // reports a change only when the upper-cased text differs. A null value stays
                // null.
                if (SetProperty(ref _bdepId, value?.ToUpper(), "BdepId"))
                {
                    // Any edit to the ID makes the earlier validated details stale, so they are
                    // hidden and blanked until the next validation.
                    if (_detailsLoaded)
                    {
                        ClearDetails();
                    }
                    // Forces a CanExecute re-query, because the ChangePassword, ForgotPassword and
                    // DeleteBDEP commands depend on BdepId being non-blank.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                if (SetProperty(ref _password, value, "Password"))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        // ── Details ───────────────────────────────────────────────
        public string NameValue
        {
            get => _nameValue;
            set => SetProperty(ref _nameValue, value, "NameValue");
        }
        public string Add1Value
        {
            get => _add1Value;
            set => SetProperty(ref _add1Value, value, "Add1Value");
        }
        public string Add2Value
        {
            get => _add2Value;
            set => SetProperty(ref _add2Value, value, "Add2Value");
        }
        public string Add3Value
        {
            get => _add3Value;
            set => SetProperty(ref _add3Value, value, "Add3Value");
        }
        public string Add4Value
        {
            get => _add4Value;
            set => SetProperty(ref _add4Value, value, "Add4Value");
        }
        public string MobileValue
        {
            get => _mobileValue;
            set => SetProperty(ref _mobileValue, value, "MobileValue");
        }
        public string WhatsAppNoValue
        {
            get => _whatsAppNoValue;
            set => SetProperty(ref _whatsAppNoValue, value, "WhatsAppNoValue");
        }
        public string EmailValue
        {
            get => _emailValue;
            set => SetProperty(ref _emailValue, value, "EmailValue");
        }
        public string ContactPersonValue
        {
            get => _contactPersonValue;
            set => SetProperty(ref _contactPersonValue, value, "ContactPersonValue");
        }
        public string TypeOfTradeValue
        {
            get => _typeOfTradeValue;
            set => SetProperty(ref _typeOfTradeValue, value, "TypeOfTradeValue");
        }
        public string GstinValue
        {
            get => _gstinValue;
            set => SetProperty(ref _gstinValue, value, "GstinValue");
        }
        public string ItPanValue
        {
            get => _itPanValue;
            set => SetProperty(ref _itPanValue, value, "ItPanValue");
        }
        public BitmapImage BdepLogoPreview
        {
            get => _bdepLogoPreview;
            set => SetProperty(ref _bdepLogoPreview, value, "BdepLogoPreview");
        }
        public string InfoLabelText
        {
            get => _infoLabelText;
            set => SetProperty(ref _infoLabelText, value, "InfoLabelText");
        }
        public Brush InfoLabelForeground
        {
            get => _infoLabelForeground;
            set => SetProperty(ref _infoLabelForeground, value, "InfoLabelForeground");
        }

        public Visibility InfoLabelVisibility
        {
            get => _infoLabelVisibility;
            set => SetProperty(ref _infoLabelVisibility, value, "InfoLabelVisibility");
        }
        public Visibility DetailsVisibility
        {
            get => _detailsVisibility;
            set => SetProperty(ref _detailsVisibility, value, "DetailsVisibility");
        }
        /// <summary>
        /// Read from CompSettings on every get. No change notification is raised for it, so this
        /// class never pushes a later change in SalesTaxReports to the view.
        /// </summary>
        public Visibility GstRowVisibility
        {
            get => CompSettings.SalesTaxReports
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        /// <summary>
        /// A SalesTaxType of 1 selects the GSTIN label and any other value shows TIN. This matches
        /// the DTO field that LoadBDEPDetails copies into GstinValue.
        /// </summary>
        public string GstLabelText => CompSettings.SalesTaxType == 1
            ? "GSTIN"
            : "TIN";
        public string WarningText
        {
            get => _warningText;
            set => SetProperty(ref _warningText, value, "WarningText");
        }
        public Visibility WarningVisibility
        {
            get => _warningVisibility;
            set => SetProperty(ref _warningVisibility, value, "WarningVisibility");
        }
        /// <summary>
        /// These start collapsed, so the info label, detail panel and warning stay hidden until the
        /// constructor or a validation shows them.
        /// </summary>
        private Visibility _infoLabelVisibility = Visibility.Collapsed;
        private Visibility _detailsVisibility = Visibility.Collapsed;
        private Visibility _warningVisibility = Visibility.Collapsed;
        // ── Commands ─────────────────────────────────────────────
        public ICommand NewUserCommand
        {
            get;
        }
        public ICommand UpdateDetailsCommand
        {
            get;
        }
        public ICommand ChangePasswordCommand
        {
            get;
        }
        public ICommand ForgotPasswordCommand
        {
            get;
        }
        public ICommand DeleteBDEPCommand
        {
            get;
        }
        public ICommand SaveCommand
        {
            get;
        }
        public ICommand QuitCommand
        {
            get;
        }
        // ── Constructor ───────────────────────────────────────────
        public FrmBDEPIDViewModel()
        {
            _bdepService = BDEPService.Instance;
            _bwsService = BWSService.Instance;

            _processing = false;
            EntryDone = false;
            _detailsLoaded = false;

            InitializeTopMenu();

            NewUserCommand = new Commands.RelayCommand(_ => ExecuteNewUser());
            // UpdateDetails is enabled only after a successful validation. The next three commands
            // need a non-blank ID, and Save is disabled while a save is running.
            UpdateDetailsCommand = new Commands.RelayCommand(_ => ExecuteUpdateDetails(), _ => _detailsLoaded);
            ChangePasswordCommand = new Commands.RelayCommand(_ => ExecuteChangePassword(), _ => !string.IsNullOrWhiteSpace(BdepId));
            ForgotPasswordCommand = new Commands.RelayCommand(_ => ExecuteForgotPassword(), _ => !string.IsNullOrWhiteSpace(BdepId));
            DeleteBDEPCommand = new Commands.RelayCommand(_ => ExecuteDeleteBDEP(), _ => !string.IsNullOrWhiteSpace(BdepId));
            SaveCommand = new Commands.RelayCommand(_ => ExecuteSaveRec(), _ => !_processing);
            // Quit has no CanExecute, but QuitRec itself ignores calls while a save is running.
            QuitCommand = new Commands.RelayCommand(_ => QuitRec());

            // LoadVars runs before the warning is set. A stored ID and password are therefore
            // validated during construction through a synchronous service call that shows the wait
            // cursor.
            LoadVars();
            // Without license info the expiry falls back to DateTime.MinValue, and that value is
            // still formatted into the message.
            var expiryDate = GlobalVars.LicenseInfo?.ValidUpto ?? DateTime.MinValue;
            WarningText = $"The service is available only " +
                          $"with an active BUSY License Subscription " +
                          $"({CommonFnc.formatDate(expiryDate, true)})";
            // The warning is made visible in every case, whatever the expiry.
            WarningVisibility = Visibility.Visible;
        }

        /// <summary>
        /// The top bar's back arrow calls QuitRec, so it behaves exactly like the Quit command.
        /// </summary>
        private void InitializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "BDEP Configuration",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand( _ => QuitRec() )
                }
            };
        }

        /// <summary>
        /// Assigning BdepId here goes through its setter, so the stored ID is upper-cased;
        /// _detailsLoaded is still false, so nothing is cleared. Validation runs only when both
        /// stored values are non-blank.
        /// </summary>
        private void LoadVars()
        {
            BdepId = CompSettings.BdepID ?? string.Empty;
            Password = CompSettings.BdepPwd ?? string.Empty;

            if (
                !string.IsNullOrWhiteSpace(BdepId) &&
                !string.IsNullOrWhiteSpace(Password)
            )
            {
                ValidateAndShowDetails();
            }
        }

        /// <summary>
        /// Both values are trimmed before use. If either is blank, the details are cleared without
        /// any message, and the info label keeps whatever it showed before.
        /// </summary>
        public void ValidateAndShowDetails()
        {
            string bdepId = (BdepId ?? "").Trim();
            string pwd = (Password ?? "").Trim();

            if (string.IsNullOrWhiteSpace(bdepId) || string.IsNullOrWhiteSpace(pwd))
            {
                ClearDetails();
                return;
            }

            // The finally block restores the cursor and re-queries commands even if CheckBDEPLogin
            // throws. The exception itself is not caught here.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // On success the trimmed pair becomes the saved pair. _detailsLoaded is set only
                // after the fields are filled, so UpdateDetailsCommand becomes available when the
                // re-query in finally runs.
                if (_bdepService.CheckBDEPLogin(bdepId, pwd, out string errMsg, out BDEPConfigDTO data))
                {
                    _bdepConfig = data;
                    _savedBdepId = bdepId;
                    _savedPwd = pwd;

                    LoadBDEPDetails(data);
                    _detailsLoaded = true;

                    InfoLabelText = "BDEP ID Validated Successfully.";
                    InfoLabelForeground = new SolidColorBrush(Color.FromRgb(0, 128, 0));

                    // Show form
                    InfoLabelVisibility = Visibility.Visible;
                    DetailsVisibility = Visibility.Visible;
                }
                else
                {
                    ClearDetails();
                    // The service's own message is preferred and a blank one falls back to generic
                    // text. The detail panel stays collapsed because ClearDetails hid it.
                    InfoLabelText = !string.IsNullOrWhiteSpace(errMsg)
                        ? errMsg
                        : "Invalid BDEP ID or Password.";
                    InfoLabelForeground = new SolidColorBrush(Colors.Red);

                    InfoLabelVisibility = Visibility.Visible;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Copies the DTO into the bound properties, turning each null into an empty string. The
        /// config itself must be non-null, since its members are read directly.
        /// </summary>
        private void LoadBDEPDetails(BDEPConfigDTO config)
        {
            NameValue = config.Name ?? string.Empty;
            Add1Value = config.Add1 ?? string.Empty;
            Add2Value = config.Add2 ?? string.Empty;
            Add3Value = config.Add3 ?? string.Empty;
            Add4Value = config.Add4 ?? string.Empty;
            MobileValue = config.Mobile ?? string.Empty;
            WhatsAppNoValue = config.WhatsAppNo ?? string.Empty;
            EmailValue = config.EMail ?? string.Empty;
            ContactPersonValue = config.ContactPerson ?? string.Empty;
            TypeOfTradeValue = config.TypeOfTrade ?? string.Empty;

            // GST or Tin
            if (CompSettings.SalesTaxType == 1)
            {
                GstinValue = config.GSTNo ?? string.Empty;
            }
            else
            {
                GstinValue = config.TIN ?? string.Empty;
            }

            ItPanValue = config.PAN ?? string.Empty;

            // Logo
            LoadBDEPImage(config.ImageFilePath);
        }

        /// <summary>
        /// The preview is cleared first, so a blank path, a failed download, a missing local file
        /// or any exception all leave no logo shown.
        /// </summary>
        private void LoadBDEPImage(string imageFilePath)
        {
            BdepLogoPreview = null;

            if (string.IsNullOrWhiteSpace(imageFilePath))
            {
                return;
            }

            try
            {
                if (_bdepService.DownloadBDEPImage(imageFilePath, out string localPath))
                {
                    if (System.IO.File.Exists(localPath))
                    {
                        var bi = new BitmapImage();
                        bi.BeginInit();
                        // OnLoad reads the whole file during EndInit, so the file is not kept open
                        // afterwards. IgnoreImageCache makes a file downloaded again to the same
                        // path load fresh rather than from WPF's cache, and Freeze makes the
                        // bitmap read-only and usable across threads.
                        bi.UriSource = new Uri(localPath);
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        bi.EndInit();
                        bi.Freeze();
                        BdepLogoPreview = bi;
                    }
                }
            }
            catch
            {
                BdepLogoPreview = null;
            }
        }

        /// <summary>
        /// Resets the loaded state and _bdepConfig before blanking the fields. This disables
        /// UpdateDetailsCommand and makes ExecuteUpdateDetails refuse to navigate. BdepId,
        /// Password, the saved pair and the info label are left untouched.
        /// </summary>
        private void ClearDetails()
        {
            _detailsLoaded = false;
            _bdepConfig = null;

            DetailsVisibility = Visibility.Collapsed;

            NameValue = string.Empty;
            Add1Value = string.Empty;
            Add2Value = string.Empty;
            Add3Value = string.Empty;
            Add4Value = string.Empty;
            MobileValue = string.Empty;
            WhatsAppNoValue = string.Empty;
            EmailValue = string.Empty;
            ContactPersonValue = string.Empty;
            TypeOfTradeValue = string.Empty;
            GstinValue = string.Empty;
            ItPanValue = string.Empty;
            BdepLogoPreview = null;

            CommandManager.InvalidateRequerySuggested();
        }

        // ── Store field validation ────────────────────────────────
        public void OnPasswordValidateEntry()
        {
            // Called when password entry is finished. It does nothing for a blank password and
            // validates only when an ID is also present.
            if (string.IsNullOrWhiteSpace(Password)) return;

            if (!string.IsNullOrWhiteSpace(BdepId))
            {
                ValidateAndShowDetails();
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and blocks during the connectivity checks. At
        /// the first failed step it shows a message, asks the view to focus TxtBdepId and returns
        /// false. Besides its result, it may set _updateCompDet.
        /// </summary>
        private bool ValidateBDEPID()
        {
            string _bdepId = (BdepId ?? "").Trim();

            // BDEP ID validation
            bool bOkay = true;
            string errMsg = "";

            if (string.IsNullOrWhiteSpace(_bdepId))
            {
                bOkay = false;
                PopupService.Instance.FieldInvalidMsg("Please specify a valid BDEP ID.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return bOkay;
            }

            // Check internet connectivity for BDEP validation
            if (bOkay)
            {
                bool isOnline = false;
                try
                {
                    // Task.Run followed by Wait blocks the caller until the check finishes. Any
                    // exception, including the AggregateException thrown by Wait, is swallowed and
                    // leaves isOnline false, so it is reported as no connection.
                    Task<bool> internetTask = Task.Run(async () => await _bwsService.isInternetAvailable());
                    internetTask.Wait();
                    isOnline = internetTask.Result;
                }
                catch { }

                if (!isOnline)
                {
                    bOkay = false;
                    PopupService.Instance.ShowError("Internet Connection Error !",
                        "Internet Connection is not available. Please connect your machine to the internet.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                    return bOkay;
                }
            }


            // validating bdep id now
            if(bOkay)
            {
                // A true result from CheckBDEPID takes the failure branch with the 'does not
                // exist' message, and a false result lets validation continue.
                if(_bdepService.CheckBDEPID(_bdepId, out errMsg))
                {
                    bOkay = false;
                    PopupService.Instance.ShowError("Invalid BDEP ID!", "BDEP ID does not exists.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                    return bOkay;
                }
            }


            // BDEP ID - Busy CloudSync Association check
            bool isOnline2 = false;
            // A second connectivity check runs before the association lookup and fails the same
            // way as the first.
            try
            {
                Task<bool> internetTask = Task.Run(async () => await _bwsService.isInternetAvailable());
                internetTask.Wait();
                isOnline2 = internetTask.Result;
            }
            catch { }

            if (!isOnline2)
            {
                bOkay = false;
                PopupService.Instance.ShowError("Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return bOkay;
            }

            string compDetStr = default;
            // If the lookup itself returns false, the association check is skipped, _updateCompDet
            // stays false and validation passes.
            if (_bdepService.GetBDEPIDComDetStr(_bdepId, ref compDetStr, ref errMsg))
            {
                string compName = "";
                string compGuid = "";
                string compCode = "";

                if (!string.IsNullOrWhiteSpace(compDetStr))
                {
                    // The stored string holds the company name, GUID and code joined by 'ÿ', the
                    // same layout ExecuteSaveRec writes. Missing parts stay empty; for example, a
                    // string with no separator yields only a name.
                    var _parts = compDetStr.Split('ÿ');
                    if (_parts.Length > 0) compName = _parts[0];
                    if (_parts.Length > 1) compGuid = _parts[1];
                    if (_parts.Length > 2) compCode = _parts[2];
                }

                // A different GUID asks the user: yes marks the details for overwrite and no fails
                // the save. A matching GUID with a blank or different code also marks an update,
                // and so does an empty name. Only a matching GUID and code leave the stored
                // details as they are.
                if (!string.IsNullOrWhiteSpace(compName))
                {
                    if (!string.Equals(CompanyConfig.compGUID, compGuid, StringComparison.OrdinalIgnoreCase))
                    {
                        bool confirm = PopupService.Instance.AskYesNo($"Configured BDEP ID - '{_bdepId}' is already associated with different Company '{compName}'. Do you still want to continue?", "Continue ?");
                        if (confirm)
                        {
                            _updateCompDet = true;
                        }
                        else
                        {
                            bOkay = false;
                            PopupService.Instance.ShowError("BDEP ID Already Used!", "BDEP ID already in use.");
                            FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                            return bOkay;
                        }
                    }
                    else if (string.IsNullOrWhiteSpace(compCode) || !string.Equals(compCode, GlobalVars.compCode, StringComparison.OrdinalIgnoreCase))
                    {
                        _updateCompDet = true;
                    }
                }
                else
                {
                    _updateCompDet = true;
                }
            }

            return bOkay;
        }

        /// <summary>
        /// Hides the detail panel first and reloads the fields only on success. Nothing in this
        /// method shows the panel again.
        /// </summary>
        private async Task<bool> ValidateBDEPDetails()
        {
            bool bOkay = false;
            DetailsVisibility = Visibility.Collapsed;

            if (!await _bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowError("Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return bOkay;
            }


            // Trim is called on BdepId and Password directly. By this point ExecuteSaveRec has
            // confirmed that both are non-blank. The awaits resume on the UI thread because they
            // capture the WPF synchronization context.
            var loginResult = await Task.Run(async () => await _bdepService.CheckBDEPLoginAsync(BdepId.Trim(), Password.Trim()));
            if (loginResult.success)
            {
                // The fields are loaded before _bdepConfig is replaced. _detailsLoaded and the
                // saved pair are not updated here.
                LoadBDEPDetails(loginResult.data);
                _bdepConfig = loginResult.data;
                bOkay = true;
            }
            else
            {
                // The wait cursor is cleared before the error popup, so the popup appears with the
                // normal pointer.
                Mouse.OverrideCursor = null;
                PopupService.Instance.ShowError("Invalid Credentials !", loginResult.errMsg);
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
            }

            return bOkay;
        }


        /// <summary>
        /// Returns true immediately when cloud sync is off for the company. Otherwise, when the ID
        /// changes from one non-blank value to another, it asks whether to purge mobile data and
        /// opens a validation page. Declining either one returns false and the save stops.
        /// </summary>
        private async Task<bool> CheckForCloudSyncData()
        {
            bool bOkay = false;
            if (!CompanyConfig.enableCloudSync)
            {
                return true;
            }

            if (!await _bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowError("Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return bOkay;
            }


            bool dwm = false;
            // The old ID is the one captured by ExecuteNewUser if that is set, otherwise the
            // stored configuration's ID. For example, stored 'A1' and typed 'a2' (stored as 'A2')
            // give dwm true; typed 'a1' equals 'A1' when case is ignored and gives false; an empty
            // old ID never triggers the purge.
            string oldBdepId = string.IsNullOrWhiteSpace(_originalBdepIdBeforeCreate)
                ? (CompSettings.BdepID ?? "")
                : _originalBdepIdBeforeCreate;
            string newBdepId = (BdepId ?? "").Trim();

            if (!string.Equals(oldBdepId, newBdepId, StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(oldBdepId) && !string.IsNullOrWhiteSpace(newBdepId)
            )
            {
                dwm = true;
            }

            if (dwm)
            {
                Mouse.OverrideCursor = null;
                if (!PopupService.Instance.AskYesNo("Changing BDEP ID will delete previous upload data from Mobile App Server. Do you still want to continue?", "Delete Data from Mobile App ?"))
                {
                    return bOkay;
                }
                var validatePage = new Views.FrmValidateBDEPChange(oldBdepId, BdepId.Trim(), false);
                // The TaskCompletionSource turns the page's RequestClose into an awaitable result,
                // which is the page's EntryDone. The handler closes the host before completing,
                // and TrySetResult ignores any second close.
                var tcs = new TaskCompletionSource<bool>();
                validatePage.RequestClose += (s, args) =>
                {
                    ClosePopup();
                    tcs.TrySetResult(validatePage.EntryDone);
                };
                OpenPopup(validatePage);
                bool needValidation = await tcs.Task;

                Mouse.OverrideCursor = Cursors.Wait;
                if (needValidation)
                {
                    // The old ID's server data is deleted using the stored CompSettings.BdepPwd,
                    // while the new ID later uses the typed password. A failure here stops the
                    // save before any local change.
                    var oldResult = await Task.Run(async () =>
                        await Controller.Services.CSLoginService.Instance.DeleteCloudSyncDataByBDEPIDAsync(
                            oldBdepId, CompSettings.BdepPwd ?? ""));

                    if (!oldResult.success)
                    {
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.ShowError("Error in Deleting !",
                            $"Mobile App data associated with BDEP ID - '{oldBdepId}' cannot be deleted ({oldResult.Item2}).");
                        bOkay = false;
                        return bOkay;
                    }

                    // Local mobile-app voucher rows are removed only after the old server data is
                    // deleted. Errors are ignored, so the flow continues even if the rows remain.
                    try
                    {
                        dynamic os = Controller.BusyObjects.BusyObj.os;
                        os.ExecuteStrQry("DELETE FROM VchDataMobileApp");
                    }
                    catch { }

                    bOkay = true;

                    if (bOkay)
                    {
                        // The new ID's server data is deleted as well. If that fails, false is
                        // returned after the old server data and the local rows are already gone.
                        var newResult = await Task.Run(async () =>
                            await Controller.Services.CSLoginService.Instance.DeleteCloudSyncDataByBDEPIDAsync(
                                newBdepId, Password.Trim()));
                        if (!newResult.success)
                        {
                            Mouse.OverrideCursor = null;
                            PopupService.Instance.ShowError("Error in Deleting !",
                                $"Mobile App data associated with BDEP ID - '{newBdepId}' cannot be deleted ({newResult.Item2}).");
                            bOkay = false;
                            return bOkay;
                        }
                        bOkay = true;
                    }

                    if (bOkay)
                    {
                        PopupService.Instance.ShowSuccess("Mobile App Data Purged !",
                            $"Mobile App data associated with BDEP ID - '{oldBdepId}' has been deleted successfully from the server.");
                    }
                }

                // Reached with bOkay true only after the page confirmed and both deletes
                // succeeded. It then sets DownloadSyncStatus to 0 on all rows in VchDataMobileApp
                // and ignores errors.
                if (bOkay)
                {
                    try
                    {
                        dynamic os = Controller.BusyObjects.BusyObj.os;
                        os.ExecuteStrQry("UPDATE VchDataMobileApp SET DownloadSyncStatus = 0");
                    }
                    catch { }
                }
            }
            else
            {
                bOkay = true;
            }

            return bOkay;
        }
        /// <summary>
        /// Overwrites the credentials, name, WhatsApp number, mobile number and email in
        /// _bdepConfig from the form, then refreshes the image counter and link from the service.
        /// Other fields keep the values from the last login. _bdepConfig must be non-null, which a
        /// successful ValidateBDEPDetails ensures.
        /// </summary>
        private void WriteBDEPDetails()
        {
            _bdepConfig.BDEPID = BdepId.Trim();
            _bdepConfig.Pwd = Password.Trim();
            _bdepConfig.Name = NameValue ?? "";
            _bdepConfig.WhatsAppNo = WhatsAppNoValue ?? "";
            _bdepConfig.Mobile = MobileValue ?? "";
            _bdepConfig.EMail = EmailValue ?? "";

            // imageID
            _bdepService.GetBDEPIDImageCtr(_bdepConfig.BDEPID, out long imgCtr, out string tmp1);
            // The counter and link are stored whatever the lookups return.
            var _rImageID = imgCtr;
            _bdepConfig.ImageCtr = _rImageID;

            string imgLink = default;
            _bdepService.GetBDEPIDImageLink(_bdepConfig.BDEPID, ref imgLink, ref tmp1);
            string _rImageLink = imgLink;
            _bdepConfig.ImageLink = _rImageLink;
        }

        // ── Quit ──────────────────────────────────────────────────
        public void QuitRec()
        {
            // Ignored while a save runs. Otherwise it asks the view to close and leaves EntryDone
            // unchanged.
            if (!_processing)
                RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ── ExecuteSaveRec ────────────────────────────────────────
        public async void ExecuteSaveRec()
        {
            // _processing is set on entry and cleared on every exit, so a second click during the
            // awaits below cannot start another save.
            if (_processing) return;
            _processing = true;

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Cleared on every attempt, so only this run's ValidateBDEPID can request a
                // company-details update.
                _updateCompDet = false;

                // Validate BDEP ID
                bool bOkay = true;
                if (bOkay)
                {
                    // Each failed step sets EntryDone to false and returns. The finally block then
                    // clears _processing and the cursor.
                    bOkay = ValidateBDEPID();
                    if (!bOkay)
                    {
                        Mouse.OverrideCursor = null;
                        EntryDone = false;
                        return;
                    }
                }

                // Validate Password
                if (bOkay)
                {
                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        bOkay = false;
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.FieldInvalidMsg("Please specify a valid Password.", "Invalid Data !!");
                        FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtPassword"));
                        EntryDone = false;
                        return;
                    }
                }


                if (bOkay)
                {
                    // If one of the awaited steps throws, the finally block still resets
                    // _processing and the cursor.
                    bOkay = await ValidateBDEPDetails();
                    if (!bOkay)
                    {
                        Mouse.OverrideCursor = null;
                        EntryDone = false;
                        return;
                    }
                }

                if (bOkay)
                {
                    bOkay = await CheckForCloudSyncData();
                    if (!bOkay)
                    {
                        Mouse.OverrideCursor = null;
                        EntryDone = false;
                        return;
                    }
                }

                if (bOkay)
                {
                    // Quit and the Save command's CanExecute stay disabled until the close
                    // request.
                    _processing = true;
                    WriteBDEPDetails();

                    // The configuration is saved before the company-details push, so the local
                    // save stands even when the push is skipped offline.
                    _bdepService.SaveBDEPConfig(_bdepConfig);

                    if (_updateCompDet)
                    {
                        // The company string uses the same 'ÿ' layout that ValidateBDEPID parses.
                        // When the machine is offline the push is skipped without a message.
                        bool isOnline = await _bwsService.isInternetAvailable();
                        if (isOnline)
                        {
                            string compDetStr =
                                $"{CompanyConfig.companyName}" +
                                $"ÿ{CompanyConfig.compGUID}" +
                                $"ÿ{GlobalVars.compCode}";

                            await Task.Run(() =>
                            {
                                _bdepService.UpdateBDEPIDComDetStr(
                                    BdepId.Trim(), compDetStr, out string errMsg);
                            });
                        }
                    }

                    // The saved pair is what GetBDEPID hands to the caller after the dialog
                    // closes.
                    _savedBdepId = _bdepConfig.BDEPID;
                    _savedPwd = _bdepConfig.Pwd;
                    EntryDone = true;

                    // _processing is cleared before RequestClose is raised, so the close handler
                    // sees the dialog as idle.
                    _processing = false;
                    Mouse.OverrideCursor = null;

                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    EntryDone = false;
                }
            }
            finally
            {
                _processing = false;
                Mouse.OverrideCursor = null;
            }
        }

        private void ExecuteNewUser()
        {
            // Records the ID in use before navigating away, so a later save can detect a switch to
            // the newly created ID.
            _originalBdepIdBeforeCreate = CompSettings.BdepID ?? "";
            RequestNavigateToAddBDEP?.Invoke(this, EventArgs.Empty);
        }

        private void ExecuteUpdateDetails()
        {
            // The guard covers the case where the details were cleared after a validation.
            // Otherwise the current _bdepConfig instance is passed to the modify page.
            if (_bdepConfig == null)
            {
                PopupService.Instance.FieldInvalidMsg("Please validate BDEP ID first.", "Invalid Data !!");
                return;
            }
            RequestNavigateToModifyBDEP?.Invoke(this,
                new BDEPConfigEventArgs(_bdepConfig));
        }

        private void ExecuteChangePassword()
        {
            RequestNavigateToChangePwd?.Invoke(this, EventArgs.Empty);
        }

        private async void ExecuteForgotPassword()
        {
            // Needs a non-blank ID and a working connection. It then looks up the registered
            // email, confirms with the user and asks the service to mail the password.
            string bdepId = (BdepId ?? "").Trim();

            if (string.IsNullOrWhiteSpace(bdepId))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a BDEP ID first.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return;
            }

            if (!await _bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowError("Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // An early return inside try still passes through finally, which restores the
                // cursor.
                if (!_bdepService.GetBDEPEmailID(bdepId, out string regEmailId, out string regErrMsg))
                {
                    PopupService.Instance.ShowError("BDEP Error !", !string.IsNullOrWhiteSpace(regErrMsg) ? regErrMsg : "Unable to retrieve email for this BDEP ID.");
                    return;
                }

                // The cursor is cleared before the yes/no prompt and set to wait again only after
                // the user agrees.
                Mouse.OverrideCursor = null;

                if (!PopupService.Instance.AskYesNo(
                        $"Password for BDEP ID '{bdepId}' will be sent to '{regEmailId}'. Do you want to proceed?",
                        "Forgot Password"))
                {
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;

                if (
                    _bdepService.SendBDEPRegistrationPwdMail(bdepId, out string errMsg)
                )
                {
                    PopupService.Instance.ShowSuccess("Password Sent !", $"Password has been sent to '{regEmailId}' successfully.");
                }
                else
                {
                    PopupService.Instance.ShowError("BDEP Error !", !string.IsNullOrWhiteSpace(errMsg) ? errMsg : "Failed to send password email.");
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private async void ExecuteDeleteBDEP()
        {
            // The prompt may return a different ID from the one typed here, and the returned ID is
            // used for every later step.
            string bdepId = (BdepId ?? "").Trim();

            if (string.IsNullOrWhiteSpace(bdepId))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a BDEP ID first.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBdepId"));
                return;
            }

            // Runs synchronously and receives callbacks that host its page in this view's popup.
            var pwdResult = PopupService.Instance.InputBDEPIDForDeletion(
                bdepId,
                page => OpenPopup(page),
                () => ClosePopup());

            bdepId = pwdResult.bdepId;
            string bdepPwd = pwdResult.password;

            // Cancelling, or a blank ID or password from the prompt, ends the command without any
            // message.
            if (!pwdResult.entryDone || string.IsNullOrWhiteSpace(bdepId) || string.IsNullOrWhiteSpace(bdepPwd))
                return;

            if (!await _bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowError("Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // validate credentials first
                if (!_bdepService.CheckBDEPLogin(bdepId, bdepPwd, out string errMsg, out BDEPConfigDTO _))
                {
                    string displayMsg = string.IsNullOrWhiteSpace(errMsg) ? "Service not available." : errMsg;
                    PopupService.Instance.ShowError("BDEP Error !", displayMsg);
                    return;
                }

                // get delete summary
                if (!_bdepService.GetBDEPIDDeleteSummary(bdepId, bdepPwd, out string deletedCount, out string delErrMsg))
                {
                    PopupService.Instance.ShowError("BDEP Error !", !string.IsNullOrWhiteSpace(delErrMsg) ? delErrMsg : "Unable to retrieve delete summary.");
                    return;
                }

                Mouse.OverrideCursor = null;

                string confirmMsg;
                // When the service returns summary text, it is shown between the ID and the
                // question; otherwise a short confirmation is used.
                if (!string.IsNullOrWhiteSpace(deletedCount))
                {
                    confirmMsg =
                        $"BDEP ID : {bdepId}\n\n" +
                        $"{deletedCount}\n\n" +
                        $"Do you still want to proceed ?";
                }
                else
                {
                    confirmMsg = "Do you wish to proceed to Delete BDEP ID '" + bdepId + "' ?";
                }

                if (!PopupService.Instance.AskYesNo(confirmMsg, "Delete BDEP ID ?"))
                    return;

                // A second confirmation is asked only when cloud sync is enabled in the settings,
                // and declining it stops the delete.
                if (CompSettings.EnableCloudSync &&
                    !PopupService.Instance.AskYesNo(
                        "Since Mobile App feature is enabled, deleting BDEP ID will delete previous upload data. Do you still want to continue ?",
                        "Continue ?"))
                    return;

                Mouse.OverrideCursor = Cursors.Wait;

                if (_bdepService.DeleteBDEPID(bdepId, bdepPwd, out string delFuncErrMsg))
                {
                    // The comparison ignores case, so deleting 'a1' while 'A1' is configured
                    // counts as the current ID and clears the stored configuration.
                    bool isCurrentBdep = string.Equals(
                        CompSettings.BdepID, bdepId, StringComparison.OrdinalIgnoreCase);
                    if (isCurrentBdep)
                    {
                        _bdepService.ClearBDEPConfig();
                    }

                    PopupService.Instance.ShowSuccess("BDEP ID Deleted !", "BDEP ID deleted successfully.");
                    // Local mobile-app vouchers are removed only when the deleted ID was the
                    // current one and the mobile app feature, whose warning was answered, is on.
                    if (isCurrentBdep && CompSettings.EnableCloudSync)
                    {
                        ServiceRegistry.Resolve<Controller.Interfaces.ICloudSyncRepository>().DeleteVchDataMobileApp();
                    }

                    // Only for the current ID are the fields, the saved pair and the details
                    // reset, and the dialog closed with EntryDone true. Deleting another ID leaves
                    // the dialog open with its values unchanged.
                    if (isCurrentBdep)
                    {
                        BdepId = string.Empty;
                        Password = string.Empty;
                        _savedBdepId = string.Empty;
                        _savedPwd = string.Empty;
                        ClearDetails();

                        EntryDone = true;
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("BDEP Delete Error !", !string.IsNullOrWhiteSpace(delFuncErrMsg) ? delFuncErrMsg : "Failed to delete BDEP ID.");
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        // ── Called by dialogs after success ───────────────────────
        public void OnNewUserReturned(string bdepId, string pwd)
        {
            // Assigning BdepId may clear loaded details first. The new pair is then validated,
            // which blanks the details if either value is empty.
            BdepId = bdepId;
            Password = pwd;
            ValidateAndShowDetails();
        }
        public void OnUpdateDetailsReturned()
        {
            // Re-validates the current pair, so the detail fields show the values as they are
            // after modification.
            ValidateAndShowDetails();
        }
        public void GetBDEPID(out string bdepId, out string pwd)
        {
            // The saved values win whenever they are non-null, even when empty. The trimmed
            // current text is used only before any validation or save has set them, and after the
            // current ID is deleted both outputs are empty strings.
            bdepId = _savedBdepId ?? (BdepId ?? "").Trim();
            pwd = _savedPwd ?? (Password ?? "").Trim();
        }
        public void SetBDEPConfig(BDEPConfigDTO config)
        {
            // A null config is ignored. Otherwise the pair is applied and validated only when both
            // values are non-blank, as in LoadVars.
            if (config == null) return;

            BdepId = config.BDEPID ?? string.Empty;
            Password = config.Pwd ?? string.Empty;

            // Auto-validate to show details
            if (
                !string.IsNullOrWhiteSpace(BdepId) &&
                !string.IsNullOrWhiteSpace(Password)
            )
            {
                ValidateAndShowDetails();
            }
        }

        // ── Events ────────────────────────────────────────────────
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised by ExecuteNewUser. OnNewUserReturned takes the created ID and password back into
        /// this view model.
        /// </summary>
        public event EventHandler RequestNavigateToAddBDEP;
        /// <summary>
        /// Carries the current _bdepConfig to the modify page.
        /// </summary>
        public event EventHandler<BDEPConfigEventArgs> RequestNavigateToModifyBDEP;
        public event EventHandler RequestNavigateToChangePwd;
        /// <summary>
        /// The argument names the control to focus, either TxtBdepId or TxtPassword as used here.
        /// </summary>
        public event EventHandler<FocusRequestEventArgs> FocusRequested;
    }
}
