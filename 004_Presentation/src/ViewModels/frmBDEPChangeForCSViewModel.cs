/*
 * Drives a WPF form that either creates a new BDEP ID or edits the details of an existing one,
 * depending on the mode passed to the constructor. The constructor clears every field. It then
 * fills them from the given BDEPConfigDTO in modify mode, or from company settings in add mode.
 * Saving runs through ExecuteSaveRec: an internet check, ValidateData, BuildBDEPConfigFromForm,
 * then the create or modify service call, a logo upload, and a popup whose callback closes the
 * window through RequestClose. _processing blocks a second save or a quit while one is running,
 * and _imagePath tracks the logo file currently previewed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmBDEPChange (Add/Modify BDEP ID)
    /// </summary>
    public class frmBDEPChangeForCSViewModel : INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Values for InputMode. IsAddMode and IsModifyMode compare against these exactly, so any
        /// other number makes both false.
        /// </summary>
        public const int MODE_ADD = 0;
        public const int MODE_MODIFY = 1;
        private const int ACC_NAME_LEN = 75;
        private const int ADD_LEN = 40;
        private const int MOBILE_LEN = 40;
        private const int CONTACT_LEN = 40;
        private const int EMAIL_LEN = 40;
        /// <summary>
        /// Compared with FileInfo.Length in bytes by ValidateImageFile. A file of exactly 100000
        /// bytes passes and one of 100001 bytes is rejected.
        /// </summary>
        private const long MAX_IMAGE_SIZE = 100000; // 100 KB
        #endregion

        #region Services
        /// <summary>
        /// Both are taken from the services' static Instance properties in the constructor and are
        /// never reassigned.
        /// </summary>
        private readonly BDEPService _bdepService;
        private readonly BWSService _bwsService;
        #endregion

        #region Private Fields
        /// <summary>
        /// Re-entry guard for saving. It is set for the whole of ExecuteSaveRec, and CanSave and
        /// QuitRec read it, so a second save or a window close cannot start while a request is
        /// pending. IsProcessing is its bindable copy for the view.
        /// </summary>
        private bool _processing;
        private int _inputMode;
        /// <summary>
        /// Local file behind the logo preview: either the file picked in ExecuteBrowseFile or the
        /// temporary copy downloaded in LoadBDEPDetails. It feeds CanRemoveLogo and
        /// GetImagePathForPreview. ExecuteRemoveLogo only calls the service when this is non-empty
        /// in modify mode.
        /// </summary>
        private string _imagePath;
        /// <summary>
        /// ID and password of record. In modify mode BuildBDEPConfigFromForm sends these instead of
        /// the form fields. ExecuteCreateBDEP sets them after a successful create, so GetBDEPID can
        /// report the new ID.
        /// </summary>
        private string _bdepIdOriginal;
        private string _pwdOriginal;
        /// <summary>
        /// The constructor replaces a null argument with an empty DTO, so LoadVars in modify mode
        /// still runs without a config and loads empty values.
        /// </summary>
        private BDEPConfigDTO _bdepConfig;
        #endregion

        #region Public Properties

        /// <summary>
        /// Indicates whether the entry was done (for external access)
        /// </summary>
        public bool EntryDone { get; set; }

        /// <summary>
        /// Request close of the parent window.
        /// </summary>
        public Action RequestClose { get; set; }

        /// <summary>
        /// Action to be executed before navigating back (for data preservation)
        /// </summary>
        public Action BeforeQuit { get; set; }

        /// <summary>
        /// Event raised when focus should be given to a specific control
        /// </summary>
        public event EventHandler<FocusRequestEventArgs> FocusRequested;

        /// <summary>
        /// Input mode: 0 = Add, 1 = Modify
        /// </summary>
        public int InputMode
        {
            get { return _inputMode; }
            set
            {
                // The mode-dependent properties below are computed from _inputMode and have no
                // setters, so their change notices must be raised here or bound controls keep the
                // old mode's state.
                if (SetProperty(ref _inputMode, value))
                {
                    OnPropertyChanged(nameof(IsAddMode));
                    OnPropertyChanged(nameof(IsModifyMode));
                    OnPropertyChanged(nameof(PasswordRowVisibility));
                    OnPropertyChanged(nameof(RecheckPasswordRowVisibility));
                    OnPropertyChanged(nameof(SaveButtonText));
                    OnPropertyChanged(nameof(TitleText));
                    OnPropertyChanged(nameof(IsBdepIdEditable));
                }
            }
        }

        public bool IsAddMode => _inputMode == MODE_ADD;
        public bool IsModifyMode => _inputMode == MODE_MODIFY;

        /// <summary>
        /// Password and recheck rows appear only when adding. Modify mode reuses the stored
        /// password from _pwdOriginal and never reads these fields.
        /// </summary>
        public Visibility PasswordRowVisibility => IsAddMode ? Visibility.Visible : Visibility.Collapsed;
        public Visibility RecheckPasswordRowVisibility => IsAddMode ? Visibility.Visible : Visibility.Collapsed;
        public string SaveButtonText => IsAddMode ? "Create" : "Update";
        public string TitleText => IsAddMode ? "Create New BDEP ID" : "Update BDEP Details";
        /// <summary>
        /// The ID can only be typed in add mode. In modify mode the saved ID always comes from
        /// _bdepIdOriginal, whatever BDEPID holds.
        /// </summary>
        public bool IsBdepIdEditable => IsAddMode;

        /// <summary>
        /// Top bar menu collection.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Indicates whether BusyOnline mode is active.
        /// When true, image operations use start path instead of BDEP logo path.
        /// </summary>
        public bool IsBusyOnlineMode => GlobalVars.BusyOnline;

        /// <summary>
        /// Visibility for Browse button.
        /// Hidden (Collapsed) when BusyOnline mode is true.
        /// </summary>
        public Visibility BrowseButtonVisibility => IsBusyOnlineMode ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Visibility for GSTIN row.
        /// Hidden when SalesTaxReports is false.
        /// </summary>
        public Visibility GstRowVisibility => CompSettings.SalesTaxReports ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Label text for tax registration (GSTIN or TIN).
        /// </summary>
        public string GstLabelText => CompSettings.SalesTaxType == 1 ? "GSTIN" : "TIN";

        /// <summary>
        /// Visibility for Remove Logo button.
        /// Only visible in Modify mode.
        /// </summary>
        public Visibility RemoveLogoVisibility => IsModifyMode ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when a setter calls this without
        /// an argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the stored value actually changed. Setters use that result to
        /// decide whether to also refresh command state. For strings, Equals compares contents, so
        /// assigning the same text again raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        #region Form Field Properties

        private string _bdepID;
        public string BDEPID
        {
            get { return _bdepID; }
            set
            {
                // The value is uppercased before the comparison. For example, typing "abc" when
                // "ABC" is already stored changes nothing. InvalidateRequerySuggested asks WPF to
                // re-run CanExecute on the commands.
                if (SetProperty(ref _bdepID, value?.ToUpper()))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                if (SetProperty(ref _password, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _recheckPassword;
        public string RecheckPassword
        {
            get { return _recheckPassword; }
            set
            {
                if (SetProperty(ref _recheckPassword, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                SetProperty(ref _companyName, value);
            }
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set
            {
                SetProperty(ref _address, value);
            }
        }

        private string _mobile;
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                if (SetProperty(ref _mobile, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _whatsAppNo;
        public string WhatsAppNo
        {
            get { return _whatsAppNo; }
            set
            {
                if (SetProperty(ref _whatsAppNo, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                // Lowercased before storing, so the address checked by ValidateData and sent by
                // BuildBDEPConfigFromForm is always lowercase.
                if (SetProperty(ref _email, value?.ToLower()))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _contactPerson;
        public string ContactPerson
        {
            get { return _contactPerson; }
            set
            {
                if (SetProperty(ref _contactPerson, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _typeOfTrade;
        public string TypeOfTrade
        {
            get { return _typeOfTrade; }
            set
            {
                if (SetProperty(ref _typeOfTrade, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private string _gstin;
        public string GSTIN
        {
            get { return _gstin; }
            set
            {
                // Uppercased like BDEPID, but without a command requery, since no CanExecute
                // depends on it.
                SetProperty(ref _gstin, value?.ToUpper());
            }
        }

        private string _itpan;
        public string ITPAN
        {
            get { return _itpan; }
            set
            {
                SetProperty(ref _itpan, value?.ToUpper());
            }
        }

        private string _bdepLogoPath;
        public string BDEPLogoPath
        {
            get { return _bdepLogoPath; }
            set
            {
                SetProperty(ref _bdepLogoPath, value);
            }
        }

        private BitmapImage _bdepLogoPreview;
        public BitmapImage BDEPLogoPreview
        {
            get { return _bdepLogoPreview; }
            set
            {
                SetProperty(ref _bdepLogoPreview, value);
            }
        }

        /// <summary>
        /// Computed property indicating if logo can be removed
        /// </summary>
        public bool CanRemoveLogo => !string.IsNullOrEmpty(_imagePath) || !string.IsNullOrEmpty(BDEPLogoPath);

        private bool _isProcessing;
        /// <summary>
        /// Bindable mirror of _processing, set and cleared alongside it in ExecuteSaveRec.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                SetProperty(ref _isProcessing, value);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs both create and update. Only its label differs by mode, through SaveButtonText.
        /// </summary>
        public ICommand CreateCommand { get; set; }
        public ICommand BrowseLogoCommand { get; set; }
        public ICommand RemoveLogoCommand { get; set; }
        public ICommand QuitCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor - uses Add mode
        /// </summary>
        public frmBDEPChangeForCSViewModel() : this(MODE_ADD)
        {
        }

        /// <summary>
        /// Full constructor with mode and BDEP configuration
        /// </summary>
        /// <param name="inputMode">0 = Add, 1 = Modify</param>
        /// <param name="bdepConfig">BDEP configuration data (null for Add mode)</param>
        public frmBDEPChangeForCSViewModel(int inputMode, BDEPConfigDTO bdepConfig = null)
        {
            // Order matters: _inputMode and _bdepConfig must be set before InitializeTopMenu reads
            // TitleText and before LoadVars reads the config.
            _bdepService = BDEPService.Instance;
            _bwsService = BWSService.Instance;

            _inputMode = inputMode;
            // _inputMode is written directly rather than through InputMode, so no change notices
            // are raised before any view is bound.
            _bdepConfig = bdepConfig ?? new BDEPConfigDTO();
            _processing = false;
            EntryDone = false;
            _imagePath = string.Empty;

            // In add mode the originals stay null until a successful create. GetBDEPID turns null
            // into an empty string.
            if (inputMode == MODE_MODIFY && bdepConfig != null)
            {
                _bdepIdOriginal = bdepConfig.BDEPID;
                _pwdOriginal = bdepConfig.Pwd;
            }

            InitializeTopMenu();
            InitializeCommands();
            // InitVars first resets every field to an empty string, then exactly one of the two
            // loaders below overwrites the fields it knows.
            InitVars();

            if (inputMode == MODE_MODIFY)
            {
                LoadVars();
            }
            else
            {
                UpdateCompanyDetails();
            }
        }

        #endregion

        #region Initialization

        private void InitializeTopMenu()
        {
            // The menu's title is a copy of TitleText taken here, so it reflects the mode given to
            // the constructor.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(ExecuteBackCommand)
                }
            };
        }

        private void ExecuteBackCommand(object obj)
        {
            // BeforeQuit always runs, even when QuitRec then refuses to close because a save is in
            // progress.
            BeforeQuit?.Invoke();
            QuitRec();
        }

        private void InitializeCommands()
        {
            // CanSave only returns false while _processing is set, which is why ExecuteSaveRec
            // requeries commands right after setting it.
            CreateCommand = new RelayCommand(
                _ => ExecuteSaveRec(),
                _ => CanSave());

            BrowseLogoCommand = new RelayCommand(
                _ => ExecuteBrowseFile());

            RemoveLogoCommand = new RelayCommand(
                _ => ExecuteRemoveLogo(),
                _ => CanRemoveLogo);

            QuitCommand = new RelayCommand(
                _ => ExecuteBackCommand(null));
        }

        /// <summary>
        /// Goes through the property setters, so every field raises PropertyChanged. _imagePath has
        /// no setter and is cleared directly.
        /// </summary>
        private void InitVars()
        {
            BDEPID = string.Empty;
            CompanyName = string.Empty;
            Password = string.Empty;
            RecheckPassword = string.Empty;
            Address = string.Empty;
            Mobile = string.Empty;
            WhatsAppNo = string.Empty;
            Email = string.Empty;
            ContactPerson = string.Empty;
            TypeOfTrade = string.Empty;
            GSTIN = string.Empty;
            ITPAN = string.Empty;
            BDEPLogoPath = string.Empty;
            BDEPLogoPreview = null;
            _imagePath = string.Empty;
        }

        private void LoadVars()
        {
            // Only reachable with null after SetBDEPConfig was given null, because the constructor
            // never leaves this field null.
            if (_bdepConfig == null)
                return;

            BDEPID = _bdepConfig.BDEPID;
            LoadBDEPDetails(_bdepConfig);
        }

        private void LoadBDEPDetails(BDEPConfigDTO bdepConfig)
        {
            CompanyName = bdepConfig.Name;

            var addressLines = new[] { bdepConfig.Add1, bdepConfig.Add2, bdepConfig.Add3, bdepConfig.Add4 };
            // Keeps only the non-blank address lines, joined one per line. Example: Add1 "12 Main
            // St", Add2 "", Add3 "Block B", Add4 null gives two lines. ParseAddressToLines
            // reverses this, so on save "Block B" moves up into Add2.
            Address = string.Join(Environment.NewLine, Array.FindAll(addressLines, s => !string.IsNullOrWhiteSpace(s)));

            Mobile = bdepConfig.Mobile;
            WhatsAppNo = bdepConfig.WhatsAppNo;
            Email = bdepConfig.EMail;
            ContactPerson = bdepConfig.ContactPerson;
            TypeOfTrade = bdepConfig.TypeOfTrade;

            // The single GSTIN field holds GSTNo or TIN depending on SalesTaxType, matching how
            // BuildBDEPConfigFromForm writes it back.
            if (CompSettings.SalesTaxType == 1)
            {
                GSTIN = bdepConfig.GSTNo;
            }
            else
            {
                GSTIN = bdepConfig.TIN;
            }

            ITPAN = bdepConfig.PAN;

            // Load logo image
            string tempPath;
            if (!string.IsNullOrWhiteSpace(bdepConfig.ImageFilePath))
            {
                // The service downloads the stored image and returns a local file path. The
                // preview is attempted only when the call succeeds and that file exists.
                if (_bdepService.DownloadBDEPImage(bdepConfig.ImageFilePath, out tempPath))
                {
                    if (File.Exists(tempPath))
                    {
                        // LoadImagePreview catches its own errors, so exceptions reaching this
                        // catch come from the BusyOnline path lookup or Path.Combine. On such a
                        // failure the preview is cleared while _imagePath keeps the temporary
                        // path.
                        try
                        {
                            LoadImagePreview(tempPath);
                            // Store the downloaded image file path
                            _imagePath = tempPath;

                            // Outside BusyOnline, BDEPLogoPath stays empty after loading, so
                            // UploadImageIfNeeded uploads nothing on save unless a new file is
                            // browsed. In BusyOnline it is filled, so the same image is uploaded
                            // again on save.
                            if (IsBusyOnlineMode && IsModifyMode)
                            {
                                // Show the image path under the start path in the textbox
                                dynamic currentWorkingPath = Controller.BusyObjects.BusyObj.fi1;
                                string startPath = (string)currentWorkingPath.GetImagePathToBeShownInBONL();
                                BDEPLogoPath = Path.Combine(startPath, Path.GetFileName(tempPath));
                            }
                        }
                        catch
                        {
                            BDEPLogoPreview = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add-mode defaults come from the company's own settings. Fields with no company value
        /// keep the empty strings set by InitVars.
        /// </summary>
        private void UpdateCompanyDetails()
        {
            CompanyName = CompanyConfig.companyName;

            // With no company address object, Address stays empty.
            if (CompanyConfig.companyAddress != null)
            {
                var addressLines = new[] {
                    CompanyConfig.companyAddress.companyAddress1,
                    CompanyConfig.companyAddress.companyAddress2,
                    CompanyConfig.companyAddress.companyAddress3,
                    CompanyConfig.companyAddress.companyAddress4
                };
                Address = string.Join(Environment.NewLine, Array.FindAll(addressLines, s => !string.IsNullOrWhiteSpace(s)));
            }

            Email = CompanyConfig.companyEMail;

            // GSTIN for add mode: use Company GSTNo when available
            if (CompSettings.SalesTaxType == 1)
            {
                GSTIN = CompSettings.GSTNo;
            }

            ITPAN = CompanyConfig.companyITPAN;

            // In BusyOnline mode, set default logo path using start path
            if (IsBusyOnlineMode)
            {
                dynamic currentWorkingPath = Controller.BusyObjects.BusyObj.fi1;
                string startPath = (string)currentWorkingPath.GetImagePathToBeShownInBONL();
                // Leaves the logo path ending in a separator with no file name. This is a
                // non-blank path, so CanRemoveLogo is true at once.
                BDEPLogoPath = startPath + "\\";
            }
        }

        /// <summary>
        /// Set the BDEP configuration for Modify mode.
        /// </summary>
        public void SetBDEPConfig(BDEPConfigDTO bdepConfig)
        {
            // The argument must not be null, because its members are read directly. The form is
            // not cleared first, so values LoadBDEPDetails does not set, such as an earlier logo
            // preview when the new config has no image, remain.
            _bdepConfig = bdepConfig;
            _bdepIdOriginal = bdepConfig.BDEPID;
            _pwdOriginal = bdepConfig.Pwd;

            if (InputMode == MODE_MODIFY)
            {
                LoadVars();
            }
        }

        /// <summary>
        /// Get BDEPID and password values.
        /// </summary>
        public void GetBDEPID(out string bdepId, out string pwd)
        {
            // Reports the ID and password of record, not the form fields: the stored values in
            // modify mode, the new ones after a successful create, and empty strings otherwise.
            bdepId = _bdepIdOriginal ?? string.Empty;
            pwd = _pwdOriginal ?? string.Empty;
        }
        #endregion

        #region Command Implementations

        public void QuitRec()
        {
            // Closing is refused while a save is running, so RequestClose cannot tear down the
            // window under a pending request.
            if (_processing)
            {
                return;
            }

            // Success paths close through the popup callback instead of this method, so EntryDone
            // stays true after a save and false after a quit.
            EntryDone = false;
            RequestClose?.Invoke();
        }

        private bool CanSave()
        {
            return !_processing;
        }

        /// <summary>
        /// The flags are set before the first await, so a second click during the internet check
        /// returns at once. The finally block resets them on every exit, including the early
        /// returns for no internet or invalid data.
        /// </summary>
        public async void ExecuteSaveRec()
        {
            if (_processing)
            {
                return;
            }

            _processing = true;
            IsProcessing = true;
            CommandManager.InvalidateRequerySuggested();

            try
            {
                if (!await _bwsService.isInternetAvailable())
                {
                    PopupService.Instance.ShowError(
                        "Internet Connection Error !",
                        "Internet Connection is not available. Please connect your machine to the internet.");
                    return;
                }

                if (!ValidateData())
                {
                    return;
                }

                // The wait cursor is set only after validation, so validation popups appear with
                // the normal cursor. The finally block restores it.
                Mouse.OverrideCursor = Cursors.Wait;

                var bdepConfig = BuildBDEPConfigFromForm();

                if (IsAddMode)
                {
                    await ExecuteCreateBDEP(bdepConfig);
                }
                else
                {
                    await ExecuteModifyBDEP(bdepConfig);
                }
            }
            finally
            {
                _processing = false;
                IsProcessing = false;
                Mouse.OverrideCursor = null;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private async Task ExecuteCreateBDEP(BDEPConfigDTO bdepConfig)
        {
            // The service call runs on a worker thread through Task.Run. Item1 is the generated
            // code and Item2 the error text. A code of 0 means failure.
            var idResult = await Task.Run(async () => await _bdepService.GenerateBDEPIDAsync(bdepConfig));

            if (idResult.Item1 != 0)
            {
                bdepConfig.BDEPCode = idResult.Item1;

                // The logo is uploaded only after the ID exists, because the upload and the
                // file-name update are keyed by BDEPID. The upload outcome does not change the
                // success message.
                await UploadImageIfNeeded(bdepConfig);

                EntryDone = true;
                // Records the new ID and password so GetBDEPID returns them once the window
                // closes.
                _bdepIdOriginal = bdepConfig.BDEPID;
                _pwdOriginal = bdepConfig.Pwd;

                PopupService.Instance.ShowSuccess(
                    "BDEP ID Generated !",
                    $"BDEP ID '{bdepConfig.BDEPID}' generated successfully.",
                    () => RequestClose?.Invoke());
            }
            else
            {
                PopupService.Instance.ShowError(
                    "BDEP ID Generation Error !",
                    idResult.Item2);
            }
        }

        private async Task ExecuteModifyBDEP(BDEPConfigDTO bdepConfig)
        {
            var updateResult = await Task.Run(async () => await _bdepService.ModifyBDEPDetailsAsync(bdepConfig));

            // Item1 is the success flag and Item2 the error text shown on failure.
            if (updateResult.Item1)
            {
                await UploadImageIfNeeded(bdepConfig);

                // The image counter and link are fetched after the upload so the locally saved
                // config reflects any new image. Only Item2 of each result is used.
                var imgCtrResult = await Task.Run(async () => await _bdepService.GetBDEPIDImageCtrAsync(bdepConfig.BDEPID));
                var imgLinkResult = await Task.Run(async () => await _bdepService.GetBDEPIDImageLinkAsync(bdepConfig.BDEPID));

                bdepConfig.ImageCtr = imgCtrResult.Item2;
                bdepConfig.ImageLink = imgLinkResult.Item2;

                // Saves the updated config locally, including the refreshed image counter and
                // link.
                _bdepService.SaveBDEPConfig(bdepConfig);

                EntryDone = true;

                PopupService.Instance.ShowSuccess(
                    "BDEP ID Details Updated !",
                    $"BDEP ID '{bdepConfig.BDEPID}' details updated successfully.",
                    () => RequestClose?.Invoke());
            }
            else
            {
                PopupService.Instance.ShowError(
                    "BDEP ID Updation Error !",
                    updateResult.Item2);
            }
        }

        private async Task UploadImageIfNeeded(BDEPConfigDTO bdepConfig)
        {
            // Nothing is uploaded when the logo path is blank. That holds in modify mode outside
            // BusyOnline until the user browses a file.
            if (!string.IsNullOrWhiteSpace(BDEPLogoPath))
            {
                var filename = Path.GetFileName(BDEPLogoPath);
                // The name returned by the service is used both for the upload and for the name
                // recorded against the ID, so the two always agree.
                filename = _bdepService.CheckSpecialForImageName(filename);

                // Convert BONL path to actual file path before upload
                var filePath = CommonFnc.GetActualImageFileNameBONL(BDEPLogoPath)?.Trim();

                var uploadResult = await Task.Run(async () => await _bdepService.UploadImageToBDEPAsync(filename, filePath, bdepConfig.BDEPID));

                // The file name is recorded against the ID only after the upload reports success.
                if (uploadResult.Item1)
                {
                    await Task.Run(async () => await _bdepService.UpdateImageFileNameInBDEPIDAsync(bdepConfig.BDEPID, filename));
                }
            }
        }

        /// <summary>
        /// Builds a fresh DTO from the form, turning null fields into empty strings and trimming
        /// the rest. Image fields are not set here; ExecuteModifyBDEP fills ImageCtr and ImageLink
        /// afterwards.
        /// </summary>
        private BDEPConfigDTO BuildBDEPConfigFromForm()
        {
            var bdepConfig = new BDEPConfigDTO();

            if (IsAddMode)
            {
                bdepConfig.BDEPID = BDEPID?.Trim() ?? string.Empty;
                bdepConfig.Pwd = Password?.Trim() ?? string.Empty;
            }
            else
            {
                // The ID box is read-only and the password rows are hidden in modify mode, so the
                // stored originals are sent instead.
                bdepConfig.BDEPID = _bdepIdOriginal;
                bdepConfig.Pwd = _pwdOriginal;
            }

            bdepConfig.Name = CompanyName?.Trim() ?? string.Empty;
            ParseAddressToLines(Address, bdepConfig);

            bdepConfig.Mobile = Mobile?.Trim() ?? string.Empty;
            bdepConfig.WhatsAppNo = WhatsAppNo?.Trim() ?? string.Empty;
            bdepConfig.EMail = Email?.Trim() ?? string.Empty;
            bdepConfig.ContactPerson = ContactPerson?.Trim() ?? string.Empty;
            bdepConfig.TypeOfTrade = TypeOfTrade?.Trim() ?? string.Empty;

            // Only one of GSTNo and TIN is filled; the other keeps the DTO's default.
            if (CompSettings.SalesTaxType == 1)
            {
                bdepConfig.GSTNo = GSTIN?.Trim() ?? string.Empty;
            }
            else
            {
                bdepConfig.TIN = GSTIN?.Trim() ?? string.Empty;
            }

            bdepConfig.PAN = ITPAN?.Trim() ?? string.Empty;

            return bdepConfig;
        }

        /// <summary>
        /// Splits the multi-line address box into up to four lines. Lines past the fourth are
        /// dropped, and blank input clears all four.
        /// </summary>
        private void ParseAddressToLines(string address, BDEPConfigDTO config)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                config.Add1 = config.Add2 = config.Add3 = config.Add4 = string.Empty;
                return;
            }

            // RemoveEmptyEntries drops empty pieces but not lines of only spaces, which trim to ""
            // and still take a slot. For example, "A\r\n  \r\nB" gives Add1 "A", Add2 "", Add3
            // "B", Add4 "".
            var lines = address.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            config.Add1 = lines.Length > 0 ? lines[0].Trim() : string.Empty;
            config.Add2 = lines.Length > 1 ? lines[1].Trim() : string.Empty;
            config.Add3 = lines.Length > 2 ? lines[2].Trim() : string.Empty;
            config.Add4 = lines.Length > 3 ? lines[3].Trim() : string.Empty;
        }

        private void ExecuteBrowseFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "JPG Files (*.jpg)|*.jpg|BMP Files (*.bmp)|*.bmp|All Image Files|*.jpg;*.jpeg;*.bmp;*.png",
                Title = "Select BDEP Logo"
            };

            // ShowDialog returns a nullable bool, so only an explicit OK counts. Cancel or close
            // leaves the current logo untouched.
            if (dialog.ShowDialog() == true)
            {
                string selectedPath = dialog.FileName;

                // A file that fails the existence or size check is rejected before any field
                // changes, so the previous logo stays in place. The dialog filter is the only
                // check on file type.
                if (!ValidateImageFile(selectedPath, out string errMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errMsg);
                    return;
                }

                // The picked file becomes both the path to upload and the previewed file.
                BDEPLogoPath = selectedPath;
                _imagePath = selectedPath;
                LoadImagePreview(selectedPath);
            }
        }

        private async void ExecuteRemoveLogo()
        {
            // Removing a stored logo in modify mode needs an internet connection and a
            // confirmation. Local fields are cleared only after the service reports success. In
            // modify mode with no loaded image, nothing happens.
            if (IsModifyMode && !string.IsNullOrWhiteSpace(_imagePath))
            {
                var internetAvailable = await _bwsService.isInternetAvailable();
                if (!internetAvailable)
                {
                    PopupService.Instance.ShowError(
                        "Internet Connection Error !",
                        "Internet Connection is not available. Please connect your machine to the internet.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBDEPLogo"));
                    return;
                }

                if (!PopupService.Instance.AskYesNo("Do you want to remove BDEP Logo ?", "Remove Logo ?"))
                {
                    return;
                }

                string errMsg = null;
                // Removal is keyed by the ID of record. On failure the service fills errMsg, which
                // is shown in the popup.
                if (_bdepService.RemoveBDEPImage(_bdepIdOriginal, ref errMsg))
                {
                    PopupService.Instance.ShowSuccess("Logo Removed !", "BDEP Logo removed successfully.");
                    _imagePath = string.Empty;
                    BDEPLogoPath = string.Empty;
                    BDEPLogoPreview = null;
                    OnPropertyChanged(nameof(CanRemoveLogo));
                }
                else
                {
                    PopupService.Instance.ShowError("BDEP Error !", errMsg);
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBDEPLogo"));
                }
            }
            else if (IsAddMode)
            {
                // In add mode nothing has been uploaded yet, so the logo is simply cleared locally
                // without any service call.
                _imagePath = string.Empty;
                BDEPLogoPath = string.Empty;
                BDEPLogoPreview = null;
                OnPropertyChanged(nameof(CanRemoveLogo));
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows a message and
        /// moves focus to that field. Address, GSTIN and ITPAN are not checked.
        /// </summary>
        private bool ValidateData()
        {
            if (IsAddMode)
            {
                if (!ValidateBDEPID(BDEPID?.Trim()))
                    return false;

                if (string.IsNullOrWhiteSpace(Password))
                {
                    PopupService.Instance.FieldInvalidMsg("Password is blank.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtPassword"));
                    return false;
                }

                // The comparison is exact and case-sensitive, on untrimmed text, while
                // BuildBDEPConfigFromForm trims the password it saves.
                if (!string.Equals(Password, RecheckPassword))
                {
                    PopupService.Instance.FieldInvalidMsg("Password does not match with Recheck Password.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtRecheckPassword"));
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(CompanyName))
            {
                PopupService.Instance.FieldInvalidMsg("Name is blank.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtCompanyName"));
                return false;
            }

            if (string.IsNullOrWhiteSpace(Mobile))
            {
                PopupService.Instance.FieldInvalidMsg("Mobile No. cannot be Blank.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtMobile"));
                return false;
            }

            var mobile = Mobile.Trim();
            // After trimming there must be exactly 10 digits and the first must be 6 or higher.
            // "9876543210" passes, "5876543210" fails on its first digit, and "98765 43210" fails
            // on length.
            if (mobile.Length != 10 || !mobile.All(char.IsDigit) || mobile[0] < '6')
            {
                PopupService.Instance.FieldInvalidMsg("Please enter a valid phone number.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtMobile"));
                return false;
            }

            if (!ValidateWhatsAppNo())
                return false;

            if (string.IsNullOrWhiteSpace(Email))
            {
                PopupService.Instance.FieldInvalidMsg("Email ID cannot be Blank.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtEmail"));
                return false;
            }

            // Basic email validation
            if (!Email.Contains("@"))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Email ID.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtEmail"));
                return false;
            }

            if (string.IsNullOrWhiteSpace(ContactPerson))
            {
                PopupService.Instance.FieldInvalidMsg("Name of Contact Person cannot be Blank.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtContactPerson"));
                return false;
            }

            if (string.IsNullOrWhiteSpace(TypeOfTrade))
            {
                PopupService.Instance.FieldInvalidMsg("Type of Trade cannot be Blank.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtTypeOfTrade"));
                return false;
            }

            return true;
        }

        private bool ValidateBDEPID(string bdepId)
        {
            if (string.IsNullOrWhiteSpace(bdepId))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid BDEP ID.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBDEPID"));
                return false;
            }

            // The service reports the offending character, which is quoted back in the message.
            if (!_bdepService.CheckSpecialCharForBDEPName(bdepId, out string specialChar))
            {
                PopupService.Instance.FieldInvalidMsg($"BDEP ID contains special character '{specialChar}'.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBDEPID"));
                return false;
            }

            // Only the add branch of ValidateData calls this, so this service check runs for every
            // ID being created.
            if (IsAddMode && !_bdepService.CheckBDEPID(bdepId, out string errMsg))
            {
                PopupService.Instance.ShowError(
                    "Invalid BDEP ID!",
                    errMsg);
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtBDEPID"));
                return false;
            }

            return true;
        }

        private bool ValidateWhatsAppNo()
        {
            // Optional: a blank WhatsApp No. is accepted
            if (string.IsNullOrWhiteSpace(WhatsAppNo))
            {
                return true;
            }

            if (!_bdepService.CheckNumericInStr(WhatsAppNo, true))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "WhatsApp No. should be numeric starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX)",
                    "Invalid WhatsApp No.");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtWhatsAppNo"));
                return false;
            }

            // Extra rules for country setting 1: at least 10 characters, and a number longer than
            // 10 must not start with "0". "0987654321" (10 characters) passes, while a
            // 12-character number starting with "0" fails.
            if (CompSettings.Country == 1)
            {
                if (WhatsAppNo.Length < 10)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "WhatsApp No. cannot be less than 10 characters.",
                        "Invalid WhatsApp No.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtWhatsAppNo"));
                    return false;
                }

                if (WhatsAppNo.Length > 10 && WhatsAppNo.StartsWith("0"))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "WhatsApp No. should be starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX)",
                        "Invalid WhatsApp No.");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtWhatsAppNo"));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Public entry point to the same WhatsApp check used by ValidateData, with the same popups
        /// and focus requests.
        /// </summary>
        public bool ValidateWhatsAppNoField()
        {
            return ValidateWhatsAppNo();
        }

        /// <summary>
        /// Public entry point to ValidateImageFile. The message comes back through errMsg instead
        /// of a popup.
        /// </summary>
        public bool ValidateImageFileField(string imagePath, out string errMsg)
        {
            return ValidateImageFile(imagePath, out errMsg);
        }

        /// <summary>
        /// Checks in order: blank path, missing file, then size over MAX_IMAGE_SIZE. On success
        /// errMsg is an empty string. Neither the extension nor the file content is examined.
        /// </summary>
        private bool ValidateImageFile(string imagePath, out string errMsg)
        {
            errMsg = string.Empty;

            if (string.IsNullOrWhiteSpace(imagePath))
            {
                errMsg = "Please specify a valid Image file.";
                return false;
            }

            string actualPath = imagePath;

            if (!File.Exists(actualPath))
            {
                errMsg = "The specified file does not exist.";
                return false;
            }

            var fileInfo = new FileInfo(actualPath);
            if (fileInfo.Length > MAX_IMAGE_SIZE)
            {
                errMsg = "Maximum File size allowed to be uploaded is 100 KB.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Auto-fill WhatsApp number from Mobile if WhatsApp is empty.
        /// </summary>
        public void OnWhatsAppNoGotFocus()
        {
            // Fills the field only when it is empty, so a number the user typed is never replaced.
            // The service derives it from the mobile number and the country setting.
            if (!string.IsNullOrWhiteSpace(Mobile) && string.IsNullOrWhiteSpace(WhatsAppNo))
            {
                WhatsAppNo = _bdepService.GetWhatsAppNoFromMobileNo(Mobile, CompSettings.Country);
            }
        }

        /// <summary>
        /// Get the image file path suitable for the image preview dialog.
        /// Returns the logo path in Add mode, or the stored image path in Modify mode.
        /// </summary>
        public string GetImagePathForPreview()
        {
            // In add mode this can be a BusyOnline display path, or a bare folder path ending in a
            // separator, rather than a real file.
            if (IsAddMode)
            {
                return BDEPLogoPath;
            }

            // In modify mode, use the stored image file path
            if (string.IsNullOrWhiteSpace(_imagePath))
            {
                return string.Empty;
            }

            return _imagePath;
        }

        /// <summary>
        /// Load image for preview from the BONL image path (converts to actual file path).
        /// </summary>
        public void LoadImageFromBONLPath(string logoPath)
        {
            // The preview and _imagePath change only when the converted path names an existing
            // file; otherwise both keep their earlier values. BDEPLogoPath is never changed here.
            var actualPath = CommonFnc.GetActualImageFileNameBONL(logoPath)?.Trim();
            if (!string.IsNullOrWhiteSpace(actualPath) && File.Exists(actualPath))
            {
                LoadImagePreview(actualPath);
                _imagePath = actualPath;
            }
        }

        private void LoadImagePreview(string imagePath)
        {
            try
            {
                // A missing or blank path clears the preview instead of throwing. A relative path
                // also ends up cleared, because new Uri needs an absolute path and the catch below
                // handles the resulting exception.
                if (string.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
                {
                    BDEPLogoPreview = null;
                    return;
                }

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(imagePath);
                // OnLoad reads the whole file during EndInit, so the file is not held open
                // afterwards. IgnoreImageCache forces a fresh decode when the same path is loaded
                // again with new content.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.EndInit();
                // Freezing makes the bitmap immutable and usable from any thread.
                bitmapImage.Freeze();

                BDEPLogoPreview = bitmapImage;
            }
            catch
            {
                BDEPLogoPreview = null;
            }
        }

        #endregion
    }
}
