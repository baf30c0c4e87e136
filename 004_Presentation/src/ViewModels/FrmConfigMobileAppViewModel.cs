/*
 * Backs the mobile app configuration screen. It loads stored series, sale-type, warehouse,
 * signature and shared-folder settings into bindable properties, validates the BDEP ID against the
 * cloud-sync login service, and on save writes everything back to CompSettings before uploading or
 * syncing company data. The _processing flag is the shared guard: while it is true, property
 * setters skip their side effects (popups, focus requests, desktop series lookups), so
 * programmatic loading does not act like user input, and the save and quit commands are disabled.
 * Saving runs ExecuteSave, then Save, then PostSaveBulkUploadFlow, which picks SyncData or
 * StartBulkUpload. The popups these show decide whether the screen navigates back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmConfigMobileApp (Mobile App Configuration)
    /// </summary>
    public class FrmConfigMobileAppViewModel : ViewModelBase, IDataErrorInfo
    {
        // Series creation type constants
        private const int SERIES_TYPE_NONE = 0;
        /// <summary>
        /// SERIES_TYPE_SAME and SERIES_TYPE_NEW are the values Save writes to
        /// CompSettings.SeriesType and LoadDataInternal reads back to pick a radio option. Any
        /// other stored value, including SERIES_TYPE_NONE, leaves both options unselected unless
        /// transaction rights force Same Series on. Save writes SERIES_TYPE_NONE (0) whenever
        /// transaction rights are off, whichever radio is selected.
        /// </summary>
        private const int SERIES_TYPE_SAME = 1;
        private const int SERIES_TYPE_NEW = 2;
        /// <summary>
        /// Compared against FileInfo.Length in bytes, so 102400 is 100 × 1024. A file of exactly
        /// 102400 bytes is accepted, and one byte more is rejected by ExecuteBrowseSignature.
        /// </summary>
        private const long MAX_SIGNATURE_SIZE = 102400; // 100 KB

        #region Services

        /// <summary>
        /// The BDEP, login and BWS services come from their shared Instance properties, while
        /// CloudSyncService is created for each view-model in the constructor. All four are
        /// assigned once and never replaced.
        /// </summary>
        private readonly BDEPService _bdepService;
        private readonly CSLoginService _csLoginService;
        private readonly BWSService _bwsService;
        private readonly CloudSyncService _cloudSyncService;

        #endregion

        #region Private Fields

        /// <summary>
        /// _processing is the re-entry and side-effect guard. While it is true, SaveCommand and
        /// QuitCommand cannot execute, ExecuteSave returns at once, the TransactionRights setter
        /// skips OnTransactionRightsChanged, and OnSameSeriesSelected and OnNewSeriesSelected
        /// return before showing popups or requesting focus. The places that set it true clear it
        /// again later, some of them in finally blocks, and none of them restores an earlier value.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Holds the last result of ValidateBDEPID and is the second condition of SaveCommand's
        /// CanExecute. It is recomputed only in the constructor and in HandleAfterBDEPConfigured.
        /// Each time, RaiseCanExecuteChanged follows so the Save button state refreshes.
        /// </summary>
        private bool _bdepValidated;

        // Series data
        private MobileAppSeriesDTO _seriesData;
        /// <summary>
        /// Keeps CompSettings.SeriesType as read by LoadDataInternal. _seriesData, declared just
        /// above, is a snapshot of the saved series, sale-type, purchase-type and warehouse codes.
        /// ValidateSeriesField passes its code for the matching voucher type as the existing code,
        /// so validation compares user input against the last loaded configuration, not against
        /// unsaved edits.
        /// </summary>
        private int _oldSeriesType;
        /// <summary>
        /// Starts at 1 and is recalculated at the end of construction: 2 when
        /// CompSettings.SaleVchSeriesCode is non-zero. It is passed unchanged to
        /// ValidateVchSeries4CSUser.
        /// </summary>
        private int _inputMode;

        // UID & service URL for cloud sync
        private long _uid;
        /// <summary>
        /// _uid, declared above, is the cloud-sync UID, and 0 means none is known yet; HasUID and
        /// the constructor's bulk-status block both test for that. _uid is set by LoadDataInternal,
        /// ValidateBDEPID, Save and SyncData. _serviceUrl is set by ValidateBDEPID and SyncData.
        /// Both are then reused by the bulk-status checks and uploads.
        /// </summary>
        private string? _serviceUrl;

        // Signature-related
        private bool _removeSignFlag;
        /// <summary>
        /// _removeSignFlag, above, is raised by ExecuteRemoveSignature and acted on only in Save,
        /// which clears it after a successful save. _originalFileName is the signature path shown
        /// when data was loaded or last saved. Save uploads a signature only when UserSignaturePath
        /// no longer equals it, so choosing a new file triggers an upload while an untouched path
        /// is stored as is.
        /// </summary>
        private string? _originalFileName;
        /// <summary>
        /// Starts as CompSettings.SignatureImageLink (empty when that is null) and is handed to
        /// DownloadUserSignature. Save replaces it with the result of RemoveSignature and, at the
        /// end, with the saved UserSignaturePath.
        /// </summary>
        private string? _signaturePath;

        // AWS credentials
        private string? _bucketName;
        /// <summary>
        /// The bucket, access key, key and region fields start null. They are filled through out
        /// arguments of HandshakeForCloudSync or ValidateBDEPServiceForSync. StartBulkUpload passes
        /// them to PerformBulkUpload with the null-forgiving operator, and each of its callers
        /// fetches them just before starting a bulk upload.
        /// </summary>
        private string? _awsAccessKey;
        private string? _awsSecretKey;
        private string? _region;

        // FOC Claim flag
        private bool _focClaimAlreadyRun;

        // Closing the form after the bulk upload result popup
        private bool _closeFormOnBulkResult;
        /// <summary>
        /// _closeFormOnBulkResult and _bulkResultPopupShown coordinate navigation after a save.
        /// ExecuteSave sets the first to true and the second to false before
        /// PostSaveBulkUploadFlow. StartBulkUpload sets _bulkResultPopupShown before showing its
        /// result popup, whose callback is CloseFormAfterBulkResult. If no such popup was shown,
        /// ExecuteSave clears _closeFormOnBulkResult and navigates back itself, so the form is left
        /// only once.
        /// </summary>
        private bool _bulkResultPopupShown;

        #endregion

        #region Top Menu

        /// <summary>
        /// Holds a single header entry whose BackCommand leads to ExecuteBackCommand, the same
        /// navigation that QuitCommand uses.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        /// <summary>
        /// Reads and writes _inputMode directly without raising PropertyChanged, so a binding sees
        /// a new value only when it next reads the property.
        /// </summary>
        public int InputMode
        {
            get => _inputMode;
            set => _inputMode = value;
        }

        #region BDEP ID Properties

        private string? _bdepId;
        /// <summary>
        /// Setting BDEPID also notifies IsBDEPConfigured, which is computed from the same field, so
        /// controls bound to it re-evaluate when LoadDataInternal copies CompSettings.BdepID in. No
        /// notification is raised when the value is unchanged.
        /// </summary>
        public string? BDEPID
        {
            get => _bdepId;
            set 
            { 
                if (SetProperty(ref _bdepId, value))
                {
                    OnPropertyChanged(nameof(IsBDEPConfigured));
                }
            }
        }

        /// <summary>
        /// Returns true when BDEPID is not blank and not null, meaning the user has configured it.
        /// Used to disable configuration controls until the user adds the BDEP ID and Password
        /// </summary>
        public bool IsBDEPConfigured => !string.IsNullOrWhiteSpace(_bdepId);

        private string? _bdepIdWarning;
        public string? BDEPIDWarning
        {
            get => _bdepIdWarning;
            set => SetProperty(ref _bdepIdWarning, value);
        }

        private bool _isBdepIdWarningVisible;
        public bool IsBDEPIDWarningVisible
        {
            get => _isBdepIdWarningVisible;
            set => SetProperty(ref _isBdepIdWarningVisible, value);
        }

        private string? _createBDEPButtonText;
        public string? CreateBDEPButtonText
        {
            get => _createBDEPButtonText;
            set => SetProperty(ref _createBDEPButtonText, value);
        }

        #endregion

        #region Transaction Rights Properties

        private string? _transactionRights;
        /// <summary>
        /// Transaction rights are held as Yes/No text. A real change re-raises the three properties
        /// derived from it and, unless _processing is set, runs OnTransactionRightsChanged. Values
        /// assigned while loading or auto-configuring therefore update the UI without popups, focus
        /// moves or field clearing.
        /// </summary>
        public string? TransactionRights
        {
            get => _transactionRights;
            set
            {
                if (SetProperty(ref _transactionRights, value))
                {
                    OnPropertyChanged(nameof(IsTransactionRightsEnabled));
                    OnPropertyChanged(nameof(IsSeriesCreationVisible));
                    OnPropertyChanged(nameof(IsSeriesCreationEnabled));
                    if (!_processing)
                        OnTransactionRightsChanged();
                }
            }
        }

        /// <summary>
        /// Only "Yes" or "Y", in any letter case, count as enabled. Null, empty, "No" and any other
        /// text count as disabled. For example, "yes" enables, but "Yes " with a trailing space
        /// does not, because the comparison is exact apart from case.
        /// </summary>
        public bool IsTransactionRightsEnabled =>
            string.Equals(_transactionRights, "Yes", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(_transactionRights, "Y", StringComparison.OrdinalIgnoreCase);

        private string? _transactionRightsUser;
        public string? TransactionRightsUser
        {
            get => _transactionRightsUser;
            set => SetProperty(ref _transactionRightsUser, value);
        }

        #endregion

        #region Series Properties

        private string? _seriesName;
        /// <summary>
        /// The name typed in the New Series panel. It can be defaulted to "Mobile" by LoadData,
        /// OnNewSeriesSelected, ExecuteCreateSeries and CreateNewSeriesForFoc. It is cleared when
        /// Same Series is chosen, when the New Series handler runs with rights off, or when
        /// transaction rights are turned off.
        /// </summary>
        public string? SeriesName
        {
            get => _seriesName;
            set => SetProperty(ref _seriesName, value);
        }

        private string? _salesSeries;
        /// <summary>
        /// The series properties hold display names, not codes. SeriesCode2Name fills them from
        /// codes on load, and WriteData2Object turns them back into codes on save.
        /// </summary>
        public string? SalesSeries
        {
            get => _salesSeries;
            set => SetProperty(ref _salesSeries, value);
        }

        private string? _salesReturnSeries;
        public string? SalesReturnSeries
        {
            get => _salesReturnSeries;
            set => SetProperty(ref _salesReturnSeries, value);
        }

        private string? _purchaseSeries;
        public string? PurchaseSeries
        {
            get => _purchaseSeries;
            set => SetProperty(ref _purchaseSeries, value);
        }

        private string? _purchaseReturnSeries;
        public string? PurchaseReturnSeries
        {
            get => _purchaseReturnSeries;
            set => SetProperty(ref _purchaseReturnSeries, value);
        }

        private string? _paymentSeries;
        public string? PaymentSeries
        {
            get => _paymentSeries;
            set => SetProperty(ref _paymentSeries, value);
        }

        private string? _receiptSeries;
        public string? ReceiptSeries
        {
            get => _receiptSeries;
            set => SetProperty(ref _receiptSeries, value);
        }

        private string? _salesOrderSeries;
        public string? SalesOrderSeries
        {
            get => _salesOrderSeries;
            set => SetProperty(ref _salesOrderSeries, value);
        }

        private string? _salesQuotationSeries;
        public string? SalesQuotationSeries
        {
            get => _salesQuotationSeries;
            set => SetProperty(ref _salesQuotationSeries, value);
        }

        private string? _localSaleType;
        /// <summary>
        /// Sale types, purchase types and Warehouse are master names: masterCode2NameIfExist
        /// resolves them on load and MasterName2CodeIfExist on save.
        /// </summary>
        public string? LocalSaleType
        {
            get => _localSaleType;
            set => SetProperty(ref _localSaleType, value);
        }

        private string? _centralSaleType;
        public string? CentralSaleType
        {
            get => _centralSaleType;
            set => SetProperty(ref _centralSaleType, value);
        }

        private string? _localPurchaseType;
        public string? LocalPurchaseType
        {
            get => _localPurchaseType;
            set => SetProperty(ref _localPurchaseType, value);
        }

        private string? _centralPurchaseType;
        public string? CentralPurchaseType
        {
            get => _centralPurchaseType;
            set => SetProperty(ref _centralPurchaseType, value);
        }

        private string? _warehouse;
        public string? Warehouse
        {
            get => _warehouse;
            set => SetProperty(ref _warehouse, value);
        }

        #endregion

        #region Signature Properties

        private string? _userSignaturePath;
        /// <summary>
        /// Holds a local file chosen in ExecuteBrowseSignature, the path of a downloaded signature,
        /// or the relative path written by Save. An empty value means no signature; preview and
        /// remove both treat blank as nothing to act on.
        /// </summary>
        public string? UserSignaturePath
        {
            get => _userSignaturePath;
            set => SetProperty(ref _userSignaturePath, value);
        }

        private bool _isSignatureEnabled = true;
        /// <summary>
        /// The CanExecute of all three signature commands. The constructor sets it to false,
        /// together with the explanatory note, when the local bulk-upload status check fails.
        /// </summary>
        public bool IsSignatureEnabled
        {
            get => _isSignatureEnabled;
            set => SetProperty(ref _isSignatureEnabled, value);
        }

        private string? _signatureNote;
        public string? SignatureNote
        {
            get => _signatureNote;
            set => SetProperty(ref _signatureNote, value);
        }

        private bool _isSignatureNoteVisible;
        /// <summary>
        /// Changing this flag also notifies IsMaxSizeNoteVisible, its inverse, so exactly one of
        /// the two notes is visible.
        /// </summary>
        public bool IsSignatureNoteVisible
        {
            get => _isSignatureNoteVisible;
            set
            {
                if (SetProperty(ref _isSignatureNoteVisible, value))
                    OnPropertyChanged(nameof(IsMaxSizeNoteVisible));
            }
        }

        /// <summary>
        /// Shows the default "Max. height...width..." note when the bulk-upload
        /// unavailable note is NOT displayed.
        /// </summary>
        public bool IsMaxSizeNoteVisible => !_isSignatureNoteVisible;

        #endregion

        #region Sync & Other Properties

        private string? _lastSyncedText;
        public string? LastSyncedText
        {
            get => _lastSyncedText;
            set => SetProperty(ref _lastSyncedText, value);
        }

        private bool _focClaim;
        /// <summary>
        /// Writes _focClaim without change notification. It selects the debug-only FOC path in
        /// PostSaveBulkUploadFlow. It must be true before ExecuteFOCClaimAutoConfig is first
        /// called, because that method marks itself as run before it checks the flag.
        /// </summary>
        public bool FOCClaim
        {
            get => _focClaim;
            set => _focClaim = value;
        }

        private string? _saveButtonText = "Save";
        /// <summary>
        /// Changes together with SaveButtonWidth in HandleAfterBDEPConfigured: 120 wide for "Save",
        /// and 180 wide for the longer "Save and Sync Data" label.
        /// </summary>
        public string? SaveButtonText
        {
            get => _saveButtonText;
            set => SetProperty(ref _saveButtonText, value);
        }

        private int _saveButtonWidth = 120;
        public int SaveButtonWidth
        {
            get => _saveButtonWidth;
            set => SetProperty(ref _saveButtonWidth, value);
        }

        private string? _statusInfoText;
        /// <summary>
        /// Shows the current stage banner during StartBulkUpload and SyncData, and is cleared when
        /// they finish.
        /// </summary>
        public string? StatusInfoText
        {
            get => _statusInfoText;
            set => SetProperty(ref _statusInfoText, value);
        }

        private string? _errorInfoText;
        /// <summary>
        /// Set only for bulk status 3, by UpdateBulkUploadStatusDisplay. It is cleared at the start
        /// of PollBulkUploadStatus and StartBulkUpload, and near the end of SyncData.
        /// </summary>
        public string? ErrorInfoText
        {
            get => _errorInfoText;
            set => SetProperty(ref _errorInfoText, value);
        }

        private double _progressValue;
        /// <summary>
        /// Set to 0 when a bulk upload or sync starts, and to 100 or 0 when it ends; this class
        /// sets no values in between.
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        private bool _isProgressVisible;
        public bool IsProgressVisible
        {
            get => _isProgressVisible;
            set => SetProperty(ref _isProgressVisible, value);
        }

        private bool _isFormDisabled;
        /// <summary>
        /// The setter always raises IsFormEnabled, even when SetProperty reports no change, so the
        /// inverse property is refreshed on every assignment.
        /// </summary>
        public bool IsFormDisabled
        {
            get => _isFormDisabled;
            set
            {
                SetProperty(ref _isFormDisabled, value);
                OnPropertyChanged(nameof(IsFormEnabled));
            }
        }

        public bool IsFormEnabled => !_isFormDisabled;

        #endregion

        #region Computed Properties

        /// <summary>
        /// True when processing is already in progress (guards against re-entry)
        /// </summary>
        public bool IsProcessing => _processing;

        /// <summary>
        /// True when a UID already exists (previously synced)
        /// </summary>
        public bool HasUID => _uid != 0;

        #endregion

        #region Add on - Shared Folder and Series creation Properties

        private bool _isSameSeriesSelected;
        /// <summary>
        /// Only a change of value triggers work. Turning it on calls OnSameSeriesSelected, and
        /// every change refreshes the series-creation and shared-folder visibility properties.
        /// Neither this setter nor IsNewSeriesSelected clears the other flag, so the two options
        /// are kept apart only by whatever sets them.
        /// </summary>
        public bool IsSameSeriesSelected
        {
            get => _isSameSeriesSelected;
            set
            {
                if (SetProperty(ref _isSameSeriesSelected, value))
                {
                    if (value)
                        OnSameSeriesSelected();

                    OnPropertyChanged(nameof(IsSeriesCreationEnabled));
                    OnPropertyChanged(nameof(IsSeriesCreationVisible));
                    OnPropertyChanged(nameof(IsSharedFolderVisible));
                }
            }
        }

        private bool _isNewSeriesSelected;
        /// <summary>
        /// Mirrors IsSameSeriesSelected: turning it on calls OnNewSeriesSelected, and every change
        /// refreshes the same three dependent properties.
        /// </summary>
        public bool IsNewSeriesSelected
        {
            get => _isNewSeriesSelected;
            set
            {
                if (SetProperty(ref _isNewSeriesSelected, value))
                {
                    if (value)
                        OnNewSeriesSelected();

                    OnPropertyChanged(nameof(IsSeriesCreationEnabled));
                    OnPropertyChanged(nameof(IsSeriesCreationVisible));
                    OnPropertyChanged(nameof(IsSharedFolderVisible));
                }
            }
        }

        /// <summary>
        /// IsSeriesCreationEnabled and IsSeriesCreationVisible use the same condition: New Series
        /// selected and transaction rights on. The first is also the CanExecute of
        /// CreateSeriesCommand.
        /// </summary>
        public bool IsSeriesCreationEnabled =>
            _isNewSeriesSelected && IsTransactionRightsEnabled;

        public bool IsSeriesCreationVisible =>
            _isNewSeriesSelected && IsTransactionRightsEnabled;

        private string? _sharedFolderPath;
        public string? SharedFolderPath
        {
            get => _sharedFolderPath;
            set => SetProperty(ref _sharedFolderPath, value);
        }

        /// <summary>
        /// The shared folder is shown only for Same Series, and only when GlobalVars.provider is
        /// not 1 and GlobalVars.BusyOnline is false. ValidateData requires a path under exactly
        /// this condition, and LoadDataInternal loads one only when the last two parts hold.
        /// </summary>
        public bool IsSharedFolderVisible =>
            _isSameSeriesSelected && GlobalVars.provider != 1 && !GlobalVars.BusyOnline;

        /// <summary>
        /// These four flags read company settings on every access and raise no notifications. They
        /// decide which optional fields are filled, validated and written; for example,
        /// SalesOrderSeries is used only when ShowSalesOrder is true.
        /// </summary>
        public bool ShowSalesOrder => CompSettings.OrderProcessing;
        public bool ShowSalesQuotation => CompSettings.EnableSaleQuotation;
        public bool ShowSaleType => CompSettings.SalesTaxReports;
        public bool ShowWarehouse => CompSettings.MultiGodown;

        #endregion

        #region Commands

        /// <summary>
        /// Each RelayCommand evaluates its own CanExecute condition. This class calls
        /// RaiseCanExecuteChanged only on SaveCommand, after _bdepValidated changes.
        /// </summary>
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand CreateBDEPIDCommand { get; }
        public ICommand BrowseSignatureCommand { get; }
        public ICommand PreviewSignatureCommand { get; }
        public ICommand RemoveSignatureCommand { get; }
        public ICommand CreateSeriesCommand { get; }
        public ICommand BrowseSharedFolderCommand { get; }

        #endregion

        #region Events

        /// <summary>
        /// RequestOpenBDEPID is raised by CreateBDEPIDCommand. FocusRequested carries the name of a
        /// view control, such as "TxtSales" or "TxtSeriesName", that should receive focus.
        /// SeriesListRefreshRequested follows ExecuteCreateSeries. RequestFlushBindings is raised
        /// by ExecuteSave before ValidateData so the view can push pending input into the
        /// properties.
        /// </summary>
        public event EventHandler? RequestOpenBDEPID;
        public event EventHandler<FocusRequestEventArgs>? FocusRequested;
        public event EventHandler? SeriesListRefreshRequested;

        /// <summary>
        /// Event to request flushing bindings from the View
        /// </summary>
        public event EventHandler? RequestFlushBindings;

        #endregion

        #region Constructor

        /// <summary>
        /// Construction does real work. It loads settings, may pre-fill the desktop series,
        /// validates the BDEP ID against the server (which can show popups), reads bulk-upload
        /// status, and may disable the signature section. Creating the view-model therefore has the
        /// same service calls and popups as opening the screen.
        /// </summary>
        public FrmConfigMobileAppViewModel()
        {
            // These repeat the field initialisers. _inputMode is recalculated further down, once
            // settings are loaded.
            _inputMode = 1;
            _isSignatureEnabled = true;
            _saveButtonText = "Save";
            _saveButtonWidth = 120;

            _bdepService = BDEPService.Instance;
            _csLoginService = CSLoginService.Instance;
            _bwsService = BWSService.Instance;
            _cloudSyncService = new CloudSyncService();

            _processing = false;
            _seriesData = new MobileAppSeriesDTO();

            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Mobile App Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(ExecuteBackCommand)
                }
            };

            // Stays disabled until ValidateBDEPID has succeeded, and while any processing runs.
            SaveCommand = new RelayCommand(
                _ => ExecuteSave(),
                _ => !_processing && _bdepValidated);
            QuitCommand = new RelayCommand(
                _ => ExecuteBackCommand(null),
                _ => !_processing);
            CreateBDEPIDCommand = new RelayCommand(
                _ => ExecuteCreateBDEPCommand(),
                _ => !_processing);
            // The three signature commands share IsSignatureEnabled, which the bulk-status check
            // near the end of the constructor may turn off.
            BrowseSignatureCommand = new RelayCommand(
                _ => ExecuteBrowseSignature(),
                _ => IsSignatureEnabled);
            PreviewSignatureCommand = new RelayCommand(
                _ => ExecutePreviewSignature(),
                _ => IsSignatureEnabled);
            RemoveSignatureCommand = new RelayCommand(
                _ => ExecuteRemoveSignature(),
                _ => IsSignatureEnabled);
            // Series creation command
            CreateSeriesCommand = new RelayCommand(
                _ => ExecuteCreateSeries(),
                _ => IsSeriesCreationEnabled);
            QuitCommand = new RelayCommand(
                _ => ExecuteBackCommand(null),
                _ => !_processing);

            // Load initial data
            LoadData();

            // Pre-populate series before validation so SaveCommand enables on first screen load
            if (IsBDEPConfigured && !CompanyConfig.enableCloudSync)
            {
                // Runs only for a configured BDEP ID while CompanyConfig.enableCloudSync is false;
                // Save is where this class sets that flag to true. With _processing set, the
                // TransactionRights setter skips OnTransactionRightsChanged and
                // OnSameSeriesSelected returns early, so no terms popup or focus request appears.
                // UpdateDesktopVchSeries is therefore called explicitly, and it runs before
                // ValidateBDEPID so the fields are filled when Save first becomes available.
                _processing = true;
                // Default transaction rights ON; series type same (on desktop)
                TransactionRights = "Yes";
                IsSameSeriesSelected = true;
                // Get series if same
                UpdateDesktopVchSeries();
                _processing = false;
            }

            // ValidateBDEPID returns false at once for an empty BDEP ID. Otherwise it contacts the
            // server and may show popups while the screen is still being built.
            _bdepValidated = ValidateBDEPID();
            ((RelayCommand)SaveCommand).RaiseCanExecuteChanged();

            // Computed after LoadData from the saved sale series: 2 when a code is stored, 1 when
            // it is 0.
            _inputMode = CompSettings.SaleVchSeriesCode != 0 ? 2 : 1;

            // --- Bulk Upload In Progress ---
            if (_uid != 0)
            {
                // Runs only when LoadDataInternal found an existing UID. bulkStatus is the locally
                // recorded status from CheckBulkUploadStatus, and bStatus starts as a copy before
                // the server overwrites it. If the local record says 4 (Under process) and the
                // server reports something else, the local record takes the server value. When the
                // server call fails, the local record is written with bStatus and computerName as
                // the call left them, and the local status is displayed.
                int bStatus = 0, bulkStatus = 0;
                DateTime bulkDateTime = DateTime.MinValue, incrDateTime = DateTime.MinValue;

                if (_cloudSyncService.CheckBulkUploadStatus(ref bulkStatus))
                {
                    bStatus = bulkStatus;
                    string computerName = "", csUser = "", bdepId = "", errMsg = "";
                    int extProvider = 0;
                    bool migDone = false;
                    if (_csLoginService.CheckBulkUploadStatusFromCSLoginServer(
                            _uid, ref bStatus, ref computerName, ref csUser, ref bdepId,
                            ref extProvider, ref migDone, ref errMsg,
                            ref bulkDateTime, ref incrDateTime))
                    {
                        if (bulkStatus == 4 && bulkStatus != bStatus)
                            _cloudSyncService.UpdateBulkUploadStatusInBusy(bStatus, computerName);

                        UpdateBulkUploadStatusDisplay(bStatus, bulkDateTime, incrDateTime);
                    }
                    else
                    {
                        _cloudSyncService.UpdateBulkUploadStatusInBusy(bStatus, computerName);
                        UpdateBulkUploadStatusDisplay(bulkStatus, bulkDateTime, incrDateTime);
                    }
                }

                Mouse.OverrideCursor = null;
            }

            // A second local status check decides whether signatures can be edited. When
            // CheckBulkUploadStatus returns false, the signature commands are disabled and,
            // through IsMaxSizeNoteVisible, the note replaces the size hint. The value written
            // into status is not used.
            int status = 0;
            if (!_cloudSyncService.CheckBulkUploadStatus(ref status))
            {
                IsSignatureEnabled = false;
                IsSignatureNoteVisible = true;
                SignatureNote = "(This Feature will be enabled after the data is bulk uploaded)";
            }

            // --- Add on - Shared Folder and Series creation COMMANDS ---
            BrowseSharedFolderCommand = new RelayCommand(
                _ => ExecuteBrowseSharedFolder(),
                _ => IsSharedFolderVisible);
        }

        #endregion

        #region BDEP ID Handling

        /// <summary>
        /// Only raises RequestOpenBDEPID and leaves the response to the event's handler.
        /// HandleAfterBDEPConfigured is the public method for refreshing this screen after the BDEP
        /// ID has been configured.
        /// </summary>
        private void ExecuteCreateBDEPCommand()
        {
            RequestOpenBDEPID?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called after BDEP was configured. Re-loads data and, for a newly created BDEP,
        /// defaults the series section to the desktop series.
        /// </summary>
        public void HandleAfterBDEPConfigured(bool newBDEPCreated)
        {
            // Reloads everything from CompSettings first, so the BDEP ID and stored series are in
            // place before the defaults below. For a newly created BDEP and a super user (or when
            // no users exist), transaction rights are forced on with _processing set, so
            // OnTransactionRightsChanged is skipped and the desktop series are filled directly.
            // IsSameSeriesSelected is set after _processing is cleared, so OnSameSeriesSelected
            // shows its terms popup, but only if the flag was false; if LoadData already selected
            // Same Series, the setter sees no change.
            LoadData();

            if (newBDEPCreated && (UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()()))
            {
                #region Series Section
                _processing = true;

                TransactionRights = "Yes";
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSales"));
                UpdateDesktopVchSeries();
                _processing = false;

                IsSameSeriesSelected = true;       // ← also triggers OnSameSeriesSelected
                #endregion
            }

            // BDEP validation and the Save button state are refreshed after the reload, as in the
            // constructor.
            _bdepValidated = ValidateBDEPID();
            ((RelayCommand)SaveCommand).RaiseCanExecuteChanged();

            // A successful server status call keeps the plain "Save" label; a failed one switches
            // to "Save and Sync Data" with a wider button. bulkStatus starts at 0, which shows as
            // Pending, and is displayed as the call leaves it.
            int bulkStatus = 0;
            DateTime bulkDT = DateTime.MinValue, incrDT = DateTime.MinValue;
            string cn = "", key = "", url = "", bid = "";
            int provider = 0;
            bool midDone = false;

            if (_csLoginService.CheckBulkUploadStatusFromCSLoginServer(
                    _uid, ref bulkStatus, ref cn, ref key, ref url, ref provider,
                    ref midDone, ref bid, ref bulkDT, ref incrDT))
            {
                SaveButtonText = "Save";
                SaveButtonWidth = 120;
            }
            else
            {
                SaveButtonText = "Save and Sync Data";
                SaveButtonWidth = 180;
            }

            UpdateBulkUploadStatusDisplay(bulkStatus, bulkDT, incrDT);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Load existing data
        /// </summary>
        public void LoadData()
        {
            // LoadDataInternal runs with _processing set, so every property it assigns skips its
            // user-facing side effects. The finally block clears the flag even if loading throws,
            // and the exception still reaches the caller. The series-name default is applied
            // afterwards, outside the guarded section, and only when New Series ended up selected
            // with transaction rights on.
            _processing = true;

            try
            {
                LoadDataInternal();
            }
            finally
            {
                _processing = false;
            }

            // Default series name for super user or when no user exists
            if (_isNewSeriesSelected && IsTransactionRightsEnabled)
            {
                if (UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()())
                {
                    SeriesName = "Mobile";
                }
            }
        }

        /// <summary>
        /// Copies stored settings into the view-model in a fixed order: BDEP state and button
        /// label, the _seriesData snapshot, transaction rights and series type, then display names,
        /// signature and shared folder. Rights show as on either when enabled in settings or when a
        /// sale series code is stored. For example, EnableTransactionRights false with
        /// SaleVchSeriesCode 5 still yields "Yes".
        /// </summary>
        private void LoadDataInternal()
        {
            BDEPID = CompSettings.BdepID;
            if (string.IsNullOrWhiteSpace(BDEPID))
            {
                BDEPIDWarning = "Please create a BDEP ID first to configure Mobile App.";
                IsBDEPIDWarningVisible = true;
                CreateBDEPButtonText = "Create BDEP ID";
            }
            else
            {
                IsBDEPIDWarningVisible = false;
                CreateBDEPButtonText = "Modify BDEP";
            }

            // Load series / types from CompSettings
            _seriesData.SaleVchSeriesCode = CompSettings.SaleVchSeriesCode;
            _seriesData.ReceiptVchSeriesCode = CompSettings.ReceiptVchSeriesCode;
            _seriesData.SOVchSeriesCode = CompSettings.SOVchSeriesCode;
            _seriesData.SQVchSeriesCode = CompSettings.SQVchSeriesCode;
            _seriesData.SRVchSeriesCode = CompSettings.SRVchSeriesCode;
            _seriesData.PaymentVchSeriesCode = CompSettings.PaymentVchSeriesCode;
            _seriesData.PurcVchSeriesCode = CompSettings.PurcVchSeriesCode;
            _seriesData.PRVchSeriesCode = CompSettings.PRVchSeriesCode;
            _seriesData.LocalSTCode = CompSettings.LocalSTCode;
            _seriesData.CentralSTCode = CompSettings.CentralSTCode;
            _seriesData.LocalPTCode = CompSettings.LocalPTCode;
            _seriesData.CentralPTCode = CompSettings.CentralPTCode;
            _seriesData.MCCode = CompSettings.MCCode;
            TransactionRights = CompSettings.EnableTransactionRights ? "Yes" : "No";
            if (_seriesData.SaleVchSeriesCode != 0)
                TransactionRights = "Yes";

            // Selects the radio that matches the stored series type; because _processing is set,
            // the selection handlers return early. If rights are on but neither type is stored,
            // Same Series is chosen so that one option is selected.
            _oldSeriesType = CompSettings.SeriesType;
            if (_oldSeriesType == SERIES_TYPE_SAME)
                IsSameSeriesSelected = true;
            else if (_oldSeriesType == SERIES_TYPE_NEW)
                IsNewSeriesSelected = true;

            // Ensure one option is always selected when transaction rights is enabled
            if (IsTransactionRightsEnabled && !_isSameSeriesSelected && !_isNewSeriesSelected)
                IsSameSeriesSelected = true;

            SalesSeries = SeriesCode2Name(_seriesData.SaleVchSeriesCode);
            SalesReturnSeries = SeriesCode2Name(_seriesData.SRVchSeriesCode);
            PurchaseSeries = SeriesCode2Name(_seriesData.PurcVchSeriesCode);
            PurchaseReturnSeries = SeriesCode2Name(_seriesData.PRVchSeriesCode);
            PaymentSeries = SeriesCode2Name(_seriesData.PaymentVchSeriesCode);
            ReceiptSeries = SeriesCode2Name(_seriesData.ReceiptVchSeriesCode);
            SalesOrderSeries = SeriesCode2Name(_seriesData.SOVchSeriesCode);
            SalesQuotationSeries = SeriesCode2Name(_seriesData.SQVchSeriesCode);

            LocalSaleType = MasterHelper.masterCode2NameIfExist(_seriesData.LocalSTCode);
            CentralSaleType = MasterHelper.masterCode2NameIfExist(_seriesData.CentralSTCode);
            LocalPurchaseType = MasterHelper.masterCode2NameIfExist(_seriesData.LocalPTCode);
            CentralPurchaseType = MasterHelper.masterCode2NameIfExist(_seriesData.CentralPTCode);
            Warehouse = MasterHelper.masterCode2NameIfExist(_seriesData.MCCode);

            // Signature path
            _signaturePath = CompSettings.SignatureImageLink ?? "";

            // Check if UID already exists
            if (_csLoginService.CheckIfUIDExistsForCloudSync(out long uid, out string serviceUrl, out string bdepId))
            {
                // The signature is downloaded only when a cloud-sync UID exists. A returned path
                // is used only if the file is actually on disk; otherwise the field is blanked.
                // _originalFileName records the shown path so Save can later tell whether the user
                // picked a different file.
                _uid = uid;
                var superUserName = (string)BusyObj.fi1.GetSuperUserName();
                string signaturePath = _csLoginService.DownloadUserSignature(_signaturePath, serviceUrl, "", _uid, superUserName);

                if (!string.IsNullOrEmpty(signaturePath) && File.Exists(signaturePath))
                {
                    UserSignaturePath = CommonFnc.GetActualImageFileNameBONL(signaturePath);
                    _originalFileName = UserSignaturePath;
                }
                else
                {
                    UserSignaturePath = "";
                }
            }

            // --- Shared Folder & Series creation  ---
            if (GlobalVars.provider != 1 && !GlobalVars.BusyOnline)
            {
                // The shared folder path is loaded only under the provider and online conditions
                // that IsSharedFolderVisible also uses. IsSharedFolderVisible is notified either
                // way, because it reads those global values.
                LoadSharedFolderPath();
            }

            OnPropertyChanged(nameof(IsSharedFolderVisible));
        }

        /// <summary>
        /// Reacts to a user change of transaction rights; the setter calls it only when _processing
        /// is false. When rights are turned on, the first matching rule wins: select Same Series if
        /// nothing is selected (its own handler does the rest); keep the New Series panel active
        /// for a super user; refill desktop series for a super user on Same Series; otherwise focus
        /// the sales field. When rights are turned off, every series, type, warehouse and
        /// series-name field is emptied.
        /// </summary>
        private void OnTransactionRightsChanged()
        {
            if (IsTransactionRightsEnabled)
            {
                // Ensure at least one series option is always selected (target ON state)
                if (!_isSameSeriesSelected && !_isNewSeriesSelected)
                {
                    IsSameSeriesSelected = true;
                    return;
                }

                // --- Add on - Shared Folder and Series creation ---
                // If New Series is already selected when Transaction Rights is turned ON,
                // enable the series creation panel and focus name field
                if ((UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()()) && _isNewSeriesSelected)
                {
                    OnPropertyChanged(nameof(IsSeriesCreationEnabled));
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSeriesName"));
                    return;
                }

                // --- Add on - Shared Folder and Series creation ---
                // If Same Series is already selected, populate series from desktop
                if ((UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()()) && _isSameSeriesSelected)
                {
                    OnSameSeriesSelected();
                    return;
                }

                // Focus first series field (SalesSeries)
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSales"));
            }
            else
            {
                // Clear all series fields when Transaction Rights is toggled off
                SalesSeries = "";
                ReceiptSeries = "";
                SalesReturnSeries = "";
                PaymentSeries = "";
                SalesOrderSeries = "";
                SalesQuotationSeries = "";
                PurchaseSeries = "";
                PurchaseReturnSeries = "";
                LocalSaleType = "";
                CentralSaleType = "";
                LocalPurchaseType = "";
                CentralPurchaseType = "";
                Warehouse = "";
                SeriesName = "";
            }
        }

        /// <summary>
        /// Shows legal terms popup (OK/Close) when the same-series radio is toggled ON.
        /// </summary>
        private void OnSameSeriesSelected()
        {
            // Skipped while loading. Each time the user switches this option on, it clears the
            // new-series name and shows the same-series terms. Then, with rights on, it focuses
            // the sales field and replaces the series fields with the desktop series.
            // IsSharedFolderVisible is notified because its result depends on this option.
            if (_processing) return;

            // Clear the series name textbox in the New Series panel
            SeriesName = "";
            PopupService.Instance.ShowMessage(
                MessageBoxType.Information,
                "Same Series Terms & Conditions",
                "1. Internet on desktop is mandatory.\n" +
                "2. In case no internet, temporary voucher numbers will be allotted.\n" +
                "3. EWB and E-INV cannot be created for temporary vouchers.\n" +
                "4. Temporary vouchers can be reviewed once the internet connection is available.",
                "OK", "Close");
            OnPropertyChanged(nameof(IsSharedFolderVisible));

            if (IsTransactionRightsEnabled)
            {
                // Focus first series field when Same Series radio is selected
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSales"));

                UpdateDesktopVchSeries();
            }
        }

        /// <summary>
        /// Handles the new-series radio being toggled ON.
        /// </summary>
        private void OnNewSeriesSelected()
        {
            // Skipped while loading. With rights on, it enables the series-creation panel; a super
            // user (or when no users exist) gets "Mobile" as the proposed name and focus in the
            // name box, and other users go to the sales field. With rights off, the name is
            // cleared.
            if (_processing) return;

            if (_isNewSeriesSelected && IsTransactionRightsEnabled)
            {
                OnPropertyChanged(nameof(IsSeriesCreationEnabled));
                if (UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()())
                {
                    SeriesName = "Mobile";
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSeriesName"));
                }
                else
                {
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSales"));
                }
            }
            else
            {
                SeriesName = "";
                OnPropertyChanged(nameof(IsSeriesCreationEnabled));
            }

            OnPropertyChanged(nameof(IsSharedFolderVisible));
        }

        /// <summary>
        /// Populates series fields from the last stored desktop series
        /// </summary>
        private void UpdateDesktopVchSeries()
        {
            // Looks up each voucher type with GetLastVchSeriesForCallVchTypes; a result of 0 is
            // replaced by a fixed fallback code for that type before conversion to a name. Sales
            // Order and Sales Quotation are looked up even when hidden, but then set to empty
            // text. Any exception ends the method silently: fields already assigned keep their new
            // values, and the rest keep their old ones.
            try
            {
                int lastSaleSeries = _bdepService.GetLastVchSeriesForCallVchTypes(9);
                if (lastSaleSeries == 0) lastSaleSeries = 258;
                SalesSeries = SeriesCode2Name(lastSaleSeries);

                int lastReceiptSeries = _bdepService.GetLastVchSeriesForCallVchTypes(14);
                if (lastReceiptSeries == 0) lastReceiptSeries = 263;
                ReceiptSeries = SeriesCode2Name(lastReceiptSeries);

                int lastSOSeries = _bdepService.GetLastVchSeriesForCallVchTypes(12);
                if (lastSOSeries == 0) lastSOSeries = 261;
                SalesOrderSeries = ShowSalesOrder ? SeriesCode2Name(lastSOSeries) : "";

                int lastSQSeries = _bdepService.GetLastVchSeriesForCallVchTypes(26);
                if (lastSQSeries == 0) lastSQSeries = 269;
                SalesQuotationSeries = ShowSalesQuotation ? SeriesCode2Name(lastSQSeries) : "";

                int lastSRSeries = _bdepService.GetLastVchSeriesForCallVchTypes(3);
                if (lastSRSeries == 0) lastSRSeries = 252;
                SalesReturnSeries = SeriesCode2Name(lastSRSeries);

                int lastPaySeries = _bdepService.GetLastVchSeriesForCallVchTypes(19);
                if (lastPaySeries == 0) lastPaySeries = 268;
                PaymentSeries = SeriesCode2Name(lastPaySeries);

                int lastPurcSeries = _bdepService.GetLastVchSeriesForCallVchTypes(2);
                if (lastPurcSeries == 0) lastPurcSeries = 251;
                PurchaseSeries = SeriesCode2Name(lastPurcSeries);

                int lastPRSeries = _bdepService.GetLastVchSeriesForCallVchTypes(10);
                if (lastPRSeries == 0) lastPRSeries = 259;
                PurchaseReturnSeries = SeriesCode2Name(lastPRSeries);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Code 0 maps to empty text without any lookup. Otherwise the code is turned into a master
        /// name, that name is passed to BusyObj.fi.MasterName2Series, and a null result also
        /// becomes empty text, so callers always get a non-null string.
        /// </summary>
        private string SeriesCode2Name(int seriesCode) =>
            seriesCode == 0 ? string.Empty :
                (string?)BusyObj.fi.MasterName2Series(MasterHelper.masterCode2NameIfExist(seriesCode)) ?? string.Empty;

        /// <summary>
        /// Returns true when the MobileUser query for Rectype 2 yields at least one row. It returns
        /// false when the query yields none, or when anything throws, including a failed cast of
        /// the dynamic result.
        /// </summary>
        private bool IfCloudSyncUserFound()
        {
            try
            {
                int recordType = 2;
                string sql = "SELECT * FROM MobileUser where Rectype = " + recordType.ToString() + " ORDER BY NAME";
                dynamic dta = BusyObj.os.GetRecordsetFromDB(sql);
                return (int)dta.RecordCount > 0 ? true : false;
            }
            catch { return false; }
        }

        #endregion

        #region BDEP Validation

        /// <summary>
        /// Returns false at once when no BDEP ID is stored. Otherwise the handshake runs first: a
        /// not-in-use result shows its message as information, an isBehind1 result offers an update
        /// button, and either one fails validation. Only after a clean handshake is the ID checked
        /// with the server.
        /// </summary>
        private bool ValidateBDEPID()
        {
            string bdepID = CompSettings.BdepID;
            if (string.IsNullOrWhiteSpace(bdepID))
                return false;

            _csLoginService.HandshakeForCloudSync(out string err, out bool isBehind, out bool isBehind1, out bool not_inUse, out string errCode);

            bool bSuccess = true;
            if (not_inUse)
            {
                bSuccess = false;
                if (!string.IsNullOrWhiteSpace(err))
                {
                    PopupService.Instance.ShowInfo("Mobile App !", err);
                }
            }
            else if (isBehind1)
            {
                bSuccess = false;
                if (!string.IsNullOrWhiteSpace(err))
                {
                    PopupService.Instance.ShowMessage(
                        MessageBoxType.Warning, "Mobile App !",
                        message: err,
                        primaryButtonText: "Update Now",
                        onPrimary: () =>
                        {
                            try { System.Diagnostics.Process.Start("https://download.example/"); }
                            catch { }
                        },
                        secondaryButtonText: "Close"
                    );
                }
            }

            if (!bSuccess)
                return false;

            long uid = 0;
            string serviceURL = "";
            bool isDifferentCompany = false;
            string compUsed = "";
            int extProvider = 0;
            DateTime dbDate = DateTime.MinValue;
            int parentUID = 0;
            // When the server accepts the ID, CheckUID confirms the UID. For an active company,
            // the UID and service URL are passed to SaveCloudSyncUID, and BusyObj.comp.load is
            // then called with an empty path. An inactive company skips that step but still leads
            // to true. A failed CheckUID shows an error, keeps the returned UID and URL, and
            // returns false.
            if (_csLoginService.ValidateBDEPIDForCloudSync(out uid, out serviceURL, out errCode, out isDifferentCompany, out compUsed, out extProvider, out dbDate, out parentUID, ""))
            {
                bool isCompActive = false;
                if (_csLoginService.CheckUID(ref uid, ref serviceURL, ref errCode, ref isCompActive, ref extProvider, ref parentUID))
                {
                    if (isCompActive)
                    {
                        string whereCond = "";
                        try
                        {
                            bSuccess = (bool)BusyObj.fi1.SaveCloudSyncUID(uid, serviceURL, whereCond);
                        }
                        catch
                        {
                            bSuccess = false;
                        }

                        string logPath = "";
                        BusyObj.comp.load(logPath);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Error in Configuring !", "Some error occurs while configuring this BDEP ID on mobile server.");
                    _uid = uid;
                    _serviceUrl = serviceURL;
                    return false;
                }

                _uid = uid;
                _serviceUrl = serviceURL;
            }
            else if (isDifferentCompany)
            {
                // When the ID already belongs to another company, the user may delete that
                // company's uploaded data after entering the BDEP password. A successful delete
                // returns true without setting _uid or _serviceUrl. A declined prompt, a failed or
                // cancelled password entry, or a failed delete returns false.
                if (PopupService.Instance.AskYesNo(
                        $"Configured BDEP ID - '{bdepID}' is already associated with different Company '{compUsed}'. Do you want to DELETE all previous uploaded data ?",
                        "Delete Prev. Data ?"))
                {
                    string bdepPwd = "";
                    bool ok = false;
                    try { ok = (bool)BusyObj.fi1.InputBDEPPwdForCloudSync(bdepID, ref bdepPwd); } catch { }

                    if (ok)
                    {
                        string? deleteErr = null;
                        if (_csLoginService.DeleteCloudSyncDataByBDEPID(bdepID, bdepPwd, ref deleteErr))
                        {
                            PopupService.Instance.ShowInfo("Deleted !", $"Mobile App data associated with BDEP ID - '{bdepID}' has been deleted successfully from the server.");
                            return true;
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Error in Deleting !", $"Mobile App data associated with BDEP ID - '{bdepID}' cannot be deleted ({deleteErr}).");
                            return false;
                        }
                    }
                }
                return false;
            }
            else
            {
                // Any other rejection shows the server's error code as the message.
                PopupService.Instance.ShowError("Error !", errCode);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used by SyncData before any download or upload. It requires EnableBDEP and a stored BDEP
        /// ID, and runs the handshake with the given fy argument. The returned bucket, keys and
        /// region are copied to the out parameters before anything is checked, so they hold
        /// handshake values even when validation fails. uid, serviceUrl and extProvider change only
        /// when both ValidateBDEPIDForCloudSync and CheckUID succeed. showErrMsg suppresses only
        /// the "not enabled" and "bulk upload pending" errors.
        /// </summary>
        private bool ValidateBDEPServiceForSync(ref long uid, ref string serviceUrl, ref int extProvider, bool showErrMsg, string fy,
                                                out string bucketName, out string awsAccessKey, out string awsSecretKey, out string region)
        {
            bucketName = string.Empty;
            awsAccessKey = string.Empty;
            awsSecretKey = string.Empty;
            region = string.Empty;

            bool success = true;

            try
            {
                string bdepId = CompSettings.BdepID;

                if (CompSettings.EnableBDEP && !string.IsNullOrWhiteSpace(bdepId))
                {
                    _csLoginService.HandshakeForCloudSync(out string err, out bool isBehind, out bool isBehind1,
                                            out bool not_inUse, out string errCode, out string bucket, out string key1, out string key2, out string cRegion, fy);
                    bucketName = bucket;
                    awsAccessKey = key1;
                    awsSecretKey = key2;
                    region = cRegion;

                    bool bSuccess = true;
                    if (not_inUse)
                    {
                        bSuccess = false;
                        success = false;
                    }
                    else if (isBehind1)
                    {
                        bSuccess = false;
                        success = false;
                    }

                    // The handshake message is shown whenever it is non-empty, even if neither
                    // failure flag is set. It appears as an update prompt when isBehind1 is true,
                    // and as information otherwise.
                    if (!string.IsNullOrWhiteSpace(err))
                    {
                        if (isBehind1)
                        {
                            PopupService.Instance.ShowMessage(
                                MessageBoxType.Warning, "Mobile App !",
                                message: err,
                                primaryButtonText: "Update Now",
                                onPrimary: () =>
                                {
                                    try { System.Diagnostics.Process.Start("https://download.example/"); }
                                    catch { }
                                },
                                secondaryButtonText: "Close"
                            );
                        }
                        else
                        {
                            PopupService.Instance.ShowInfo("Mobile App !", err);
                        }
                    }

                    if (bSuccess)
                    {
                        // The stored BDEP password must be present before server validation is
                        // attempted; a blank one is reported as a configuration issue.
                        string bdepPwd = CompSettings.BdepPwd;
                        if (!string.IsNullOrWhiteSpace(bdepPwd))
                        {
                            long CsUID = 0;
                            string? csServiceUrl = null;
                            bool isBDEPIdAssignedForDiffSC = false;
                            string? compUsed = null;
                            int csExtProvider = 0;
                            DateTime dbDate = default;
                            int parentUID = 0;
                            if (_csLoginService.ValidateBDEPIDForCloudSync(out CsUID, out csServiceUrl, out errCode,
                                out isBDEPIdAssignedForDiffSC, out compUsed, out csExtProvider, out dbDate, out parentUID, fy))
                            {
                                bool isComActive = false;
                                if (_csLoginService.CheckUID(ref CsUID, ref csServiceUrl, ref errCode, ref isComActive, ref csExtProvider, ref parentUID))
                                {
                                    uid = CsUID;
                                    serviceUrl = csServiceUrl;
                                    extProvider = parentUID;
                                }
                                else
                                {
                                    if (showErrMsg)
                                    {
                                        PopupService.Instance.ShowError("Bulk Upload Pending !", "You can not sync data as Bulk Upload is not completed.");
                                    }
                                    success = false;
                                }
                            }
                            else if (isBDEPIdAssignedForDiffSC)
                            {
                                success = false;
                                if (PopupService.Instance.AskYesNo(
                                    $"Configured BDEP ID - '{bdepId}' is already associated with different Company '{compUsed}'. Do you want to DELETE all previous uploaded data ?",
                                     "Delete Prev. Data ?"))
                                {
                                    string pwd = "";
                                    bool ok = false;
                                    try { ok = (bool)BusyObj.fi1.InputBDEPPwdForCloudSync(bdepId, ref pwd); } catch { }

                                    if (ok)
                                    {
                                        string? deleteErr = null;
                                        if (_csLoginService.DeleteCloudSyncDataByBDEPID(bdepId, pwd, ref deleteErr))
                                        {
                                            PopupService.Instance.ShowInfo("Deleted !", $"Previous BUSY data uploaded for BDEP ID - '{bdepId}' has been deleted successfully from the server.");
                                            // After deleting the old company's data, success is
                                            // set back to true, but uid and serviceUrl are not
                                            // updated by this branch.
                                            success = true;
                                        }
                                        else
                                        {
                                            PopupService.Instance.ShowError("Error in Deleting !", $"Previous BUSY data uploaded cannot be deleted ({deleteErr}).");
                                            success = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Error !", errCode);
                                success = false;
                            }
                        }
                        else
                        {
                            PopupService.Instance.ShowError("BDEP Configuration Issue !", "There seems to be an issue with the BDEP configuration. Please verify the configuration settings.");
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    if (showErrMsg)
                    {
                        PopupService.Instance.ShowError("BDEP Not Enabled !", "Please enable BDEP Configuration in the company.");
                    }
                    success = false;
                }
                return success;
            }
            catch
            {
                // Any exception, including one from the handshake or a popup, ends validation with
                // the generic configuration message and false.
                PopupService.Instance.ShowError("BDEP Configuration Issue !", "There seems to be an issue with the BDEP configuration. Please verify the configuration settings.");
                return false;
            }
        }

        #endregion

        #region Bulk Upload Status

        /// <summary>
        /// Maps the stored bulk-upload status to text: 0 and 1 both read Pending, 2 is Live, 3 is
        /// Error, 4 is Under process, and any other value gives empty text.
        /// </summary>
        private string GetBulkUploadStatusStr(int bulkStatus)
        {
            switch (bulkStatus)
            {
                case 0: return "Pending";
                case 1: return "Pending";
                case 2: return "Live";
                case 3: return "Error";
                case 4: return "Under process";
                default: return "";
            }
        }

        /// <summary>
        /// For status 2, the label shows the later of the bulk and incremental times, formatted as
        /// day-month-year with a 12-hour clock. If one time is DateTime.MinValue, the other is
        /// used. Status 3 also sets the support message in ErrorInfoText, which this method never
        /// clears; PollBulkUploadStatus clears it before calling here.
        /// </summary>
        private void UpdateBulkUploadStatusDisplay(int bulkStatus, DateTime bulkDateTime, DateTime incrDateTime)
        {
            if (bulkStatus == 2)
            {
                DateTime useDate = bulkDateTime > incrDateTime ? bulkDateTime : incrDateTime;
                LastSyncedText = "Last synced : " + useDate.ToString("dd-MMM-yyyy hh:mm:ss tt");
            }
            else if (bulkStatus == 3)
            {
                LastSyncedText = "Data Sync Status : " + GetBulkUploadStatusStr(bulkStatus);
                ErrorInfoText = "(Something went wrong. Contact support : +00-0000000000.)";
            }
            else
            {
                LastSyncedText = "Data Sync Status : " + GetBulkUploadStatusStr(bulkStatus);
            }
        }

        /// <summary>
        /// Re-validate bulk upload status and refresh sync label
        /// </summary>
        public void PollBulkUploadStatus()
        {
            // The server is consulted only when CheckBulkUploadStatus reports a local record.
            // Otherwise bulkStatus is displayed as the local check left it, and both dates stay at
            // DateTime.MinValue. The server call's return value is ignored, so its ref outputs are
            // used as written. ErrorInfoText is cleared first so an old error does not stay beside
            // a new status.
            int bulkStatus = 0;
            DateTime bulkDateTimeCs = DateTime.MinValue, incrDateTimeCs = DateTime.MinValue;
            string? computerName = null, csUser = null, bdepId = null, errMsg = null;
            int extProvider = 0;
            bool migDone = false;

            // Check if Bulk Upload was started in this device (refresh status)
            if (_cloudSyncService.CheckBulkUploadStatus(ref bulkStatus))
            {
                _csLoginService.CheckBulkUploadStatusFromCSLoginServer(
                    _uid, ref bulkStatus,
                    ref computerName, ref csUser, ref bdepId,
                    ref extProvider, ref migDone, ref errMsg,
                    ref bulkDateTimeCs, ref incrDateTimeCs);
            }

            ErrorInfoText = "";
            UpdateBulkUploadStatusDisplay(bulkStatus, bulkDateTimeCs, incrDateTimeCs);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Puts the form into a busy state, runs the pre-check, and performs the bulk upload with
        /// the credentials held in the fields. Every exit, including the early returns from the
        /// pre-check switch, passes through the finally block. That block resets exclusive mode,
        /// clears _processing, re-enables the form and hides the progress bar. Returns true only
        /// when PerformBulkUpload succeeds.
        /// </summary>
        private bool StartBulkUpload()
        {
            ErrorInfoText = "";
            _processing = true;
            Mouse.OverrideCursor = Cursors.Wait;

            IsFormDisabled = true;
            IsProgressVisible = true;
            ProgressValue = 0;
            StatusInfoText = "***Bulk Upload***";

            try
            {
                var preCheck = _cloudSyncService.PreCheckForBulkUpload(_uid);

                // A date that is behind or invalid, or an upload already running on another
                // computer, stops here. A server that is not responding lets the user choose to
                // restart the upload. Ok and any unlisted status continue.
                switch (preCheck.Status)
                {
                    case BulkUploadPreCheckStatus.DateIsBehind:
                        PopupService.Instance.ShowError(" Can't Bulk Upload !", preCheck.ErrorMessage);
                        return false;

                    case BulkUploadPreCheckStatus.DateInvalid:
                        PopupService.Instance.ShowInfo("Invalid Date !", preCheck.ErrorMessage);
                        return false;

                    case BulkUploadPreCheckStatus.ServerError:
                        if (!PopupService.Instance.AskYesNo(
                                "It seems Bulk Upload was started before, but currently not responding. Do you wish to start Bulk Upload again ?",
                                "Start Bulk Upload ?"))
                            return false;
                        break;

                    case BulkUploadPreCheckStatus.AlreadyInProgress:
                        PopupService.Instance.ShowError(
                            "Bulk Upload Not Started !",
                            $"Bulk Upload to Mobile App Server is already In-Progress at '{preCheck.BulkComputerName}' computer.");
                        return false;

                    case BulkUploadPreCheckStatus.Ok:
                    default:
                        break;
                }

                string _err = "";
                bool isBulkSuccess = _cloudSyncService.PerformBulkUpload(
                    _uid, _serviceUrl!, _bucketName!, _awsAccessKey!, _awsSecretKey!, _region!, ref _err);

                // On success, the wording depends on the service URL: a URL containing
                // "localhost", in any case, gets the "synced" text, and any other gets the
                // "submitted" text. Super users (or when no users exist) also see the desktop
                // login hint. _bulkResultPopupShown is set before each popup so ExecuteSave does
                // not navigate away itself; the popup callbacks call CloseFormAfterBulkResult.
                if (isBulkSuccess)
                {
                    bool isLocalHostURL = _serviceUrl != null && _serviceUrl.IndexOf("localhost", StringComparison.OrdinalIgnoreCase) >= 0;
                    string bdepId = CompSettings.BdepID;
                    if (!isLocalHostURL)
                    {
                        if (UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()())
                        {
                            _bulkResultPopupShown = true;
                            PopupService.Instance.ShowMessage(MessageBoxType.Success, "Mobile App Configured Successfully", $"Data submitted for upload. Please allow some time for it to be processed and synced.\n Once uploaded login on the mobile app using:\n\n BDEPID - {bdepId}\nSuper User - (Same as Desktop)\nPassword - (Same as Desktop)", "OK", "Close", CloseFormAfterBulkResult, CloseFormAfterBulkResult);
                        }
                        else
                        {
                            _bulkResultPopupShown = true;
                            PopupService.Instance.ShowSuccess("Data Sync !", $"Data submitted for upload. Please allow some time for it to be processed and synced. Please login on the mobile app using BDEPID - '{bdepId}' and your mobile user credentials.", CloseFormAfterBulkResult);
                        }
                    }
                    else
                    {
                        if (UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()())
                        {
                            _bulkResultPopupShown = true;
                            PopupService.Instance.ShowMessage(MessageBoxType.Success, "Data Synced Successfully !", $"Your data has been successfully uploaded on the mobile app server.\n Please login on the mobile app using:\n\n BDEPID - {bdepId}\nSuper User - (Same as Desktop)\nPassword - (Same as Desktop)", "OK", "Close", CloseFormAfterBulkResult, CloseFormAfterBulkResult);
                        }
                        else
                        {
                            _bulkResultPopupShown = true;
                            PopupService.Instance.ShowSuccess("Data Synced Successfully !", $"Your data has been successfully uploaded on the mobile app server. Please login on the mobile app using BDEPID - '{bdepId}' and your mobile user credentials.", CloseFormAfterBulkResult);
                        }
                    }
                    
                }
                else
                {
                    // On failure, RaiseCloudSyncError fills eStr from the raw error, and the error
                    // popup closes the form through the same callback.
                    string? eStr = null;
                    CloudSyncService.RaiseCloudSyncError(ref _err, ref eStr, 1);
                    _bulkResultPopupShown = true;
                    PopupService.Instance.ShowError("Data Not Uploaded !", eStr, CloseFormAfterBulkResult);
                }

                return isBulkSuccess;
            }
            finally
            {
                _cloudSyncService.ResetExclusiveMode();
                _processing = false;
                Mouse.OverrideCursor = null;
                IsFormDisabled = false;
                ProgressValue = 100;
                IsProgressVisible = false;
                StatusInfoText = "";
            }
        }

        /// <summary>
        /// Runs only after a successful Save, along one of three paths. Same Series: a non-blank
        /// shared folder path (when not online) is appended to SharedFolderPath.txt under the
        /// folder from BusyObj.detectBusyPath and stored in the silent config, the same-series text
        /// files are created, and SyncData starts. SyncData is async void, so this method returns
        /// at its first await. FOC claim in debug mode: handshake for credentials, then bulk
        /// upload. Otherwise a bulk upload starts only when the server status call fails; if it
        /// succeeds, nothing further happens here.
        /// </summary>
        private void PostSaveBulkUploadFlow()
        {
            if (_isSameSeriesSelected)
            {
                // --- Add on - Shared Folder and Series creation ---
                if (!string.IsNullOrWhiteSpace(SharedFolderPath) && !GlobalVars.BusyOnline)
                {
                    string folderPath = SharedFolderPath.Trim();
                    string sharedFolderPathFile = Path.Combine(BusyObj.detectBusyPath(), "XMPPMessages\\SharedFolderPath.txt");
                    SameSeriesService.AppendStringToFile(sharedFolderPathFile, folderPath, true, true);
                    ServiceRegistry.Resolve<IMasterServiceRepository>().updateSilentConfigSharedFolderPath(folderPath);
                }

                // --- Add on - Shared Folder and Series creation ---
                SameSeriesService.CreateSameSeriesTextFiles();

                SyncData();
            }
            else if (_focClaim && GlobalVars.DEBUG_MODE)
            {
                _csLoginService.HandshakeForCloudSync(out _, out _, out _, out _, out _, out _bucketName, out _awsAccessKey, out _awsSecretKey, out _region, "");
                StartBulkUpload();
            }
            else
            {
                int csStatus = 0;
                DateTime bulkDT = DateTime.MinValue, incrDT = DateTime.MinValue;
                string? computerName = null, csUser = null, bdepId = null, csErr = null;
                int extProvider = 0;
                bool migDone = false;

                // Check if server allows bulk upload before starting
                if (!_csLoginService.CheckBulkUploadStatusFromCSLoginServer(
                        _uid, ref csStatus, ref computerName, ref csUser, ref bdepId,
                        ref extProvider, ref migDone, ref csErr, ref bulkDT, ref incrDT))
                {
                    _csLoginService.HandshakeForCloudSync(out _, out _, out _, out _, out _, out _bucketName, out _awsAccessKey, out _awsSecretKey, out _region, "");
                    StartBulkUpload();
                }
            }
        }

        #endregion

        #region Save Method

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each with its own message.
        /// The order is: BDEP ID; the voucher series, when Same Series is not selected and rights
        /// are on; the shared folder for Same Series; sale types; then warehouse. Purchase types
        /// are not checked here.
        /// </summary>
        public bool ValidateData()
        {
            // BDEP ID must be created
            if (string.IsNullOrWhiteSpace(BDEPID))
            {
                PopupService.Instance.FieldInvalidMsg("Please create a BDEP ID first.", "Invalid Data !!");
                return false;
            }

            // If Series selection in same as desktop mode, then no further validation is needed
            if (!_isSameSeriesSelected)
            {
                // Only validate series when Transaction Rights is enabled
                if (IsTransactionRightsEnabled)
                {
                    // The voucher type numbers match those that WriteData2Object and
                    // UpdateDesktopVchSeries use for the same fields, for example 9 with Sales and
                    // 14 with Receipt.
                    if (!ValidateSeriesField(SalesSeries, 9, "Sales")) return false;
                    if (!ValidateSeriesField(SalesReturnSeries, 3, "Sales Return")) return false;
                    if (!ValidateSeriesField(ReceiptSeries, 14, "Receipt")) return false;
                    if (!ValidateSeriesField(PaymentSeries, 19, "Payment")) return false;
                    if (!ValidateSeriesField(PurchaseSeries, 2, "Purchase")) return false;
                    if (!ValidateSeriesField(PurchaseReturnSeries, 10, "Purchase Return")) return false;
                }

                // Sales Order and Sales Quotation series validation
                if (IsTransactionRightsEnabled && ShowSalesOrder)
                    if (!ValidateSeriesField(SalesOrderSeries, 12, "Sales Order")) return false;

                if (IsTransactionRightsEnabled && ShowSalesQuotation)
                    if (!ValidateSeriesField(SalesQuotationSeries, 26, "Sales Quotation")) return false;
            }

            // --- Add on - Shared Folder and Series creation ---
            // Shared folder mandatory check — only when Same Series is selected
            if (_isSameSeriesSelected && GlobalVars.provider != 1 && !GlobalVars.BusyOnline && string.IsNullOrWhiteSpace(SharedFolderPath))
            {
                PopupService.Instance.FieldInvalidMsg("Shared Folder Path cannot be blank.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSharedFolderPath"));
                return false;
            }

            // Sale type
            if (ShowSaleType && IsTransactionRightsEnabled)
            {
                if (string.IsNullOrWhiteSpace(LocalSaleType))
                {
                    PopupService.Instance.FieldInvalidMsg("Local Sale Type cannot be blank.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtLocalSaleType"));
                    return false;
                }
                // Central Sale Type may be blank unless CompanyConfig.country is exactly "India";
                // the comparison is case-sensitive.
                if (string.IsNullOrWhiteSpace(CentralSaleType))
                {
                    if (CompanyConfig.country == "India")
                    {
                        PopupService.Instance.FieldInvalidMsg("Central Sale Type cannot be blank.", "Invalid Data !!");
                        FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtCentralSaleType"));
                        return false;
                    }
                }
            }

            if (ShowWarehouse && IsTransactionRightsEnabled && string.IsNullOrWhiteSpace(Warehouse))
            {
                PopupService.Instance.FieldInvalidMsg("Warehouse cannot be blank.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtWarehouse"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blank name always fails, and under Same Series a non-blank name is enough. Otherwise
        /// the voucher type picks the saved code from _seriesData as the existing code, and
        /// ValidateVchSeries4CSUser decides using that code and _inputMode; a type outside the
        /// switch uses 0. For example, a type equal to VoucherConstants.SALE passes the saved
        /// SaleVchSeriesCode.
        /// </summary>
        public bool ValidateSeriesField(string? seriesName, int vchType, string fieldLabel)
        {
            if (string.IsNullOrWhiteSpace(seriesName))
            {
                PopupService.Instance.FieldInvalidMsg(fieldLabel + " series is blank.", "Invalid Data !!");
                return false;
            }

            // For Same-series selection: only require non-blank here
            if (_isSameSeriesSelected)
                return true;

            // For add-new, validate via bdep service
            string errMessage;
            int existingSeriesCode = 0;
            switch (vchType)
            {
                case VoucherConstants.SALE: existingSeriesCode = _seriesData.SaleVchSeriesCode; break;
                case VoucherConstants.RECEIPT: existingSeriesCode = _seriesData.ReceiptVchSeriesCode; break;
                case VoucherConstants.SALE_RETURN: existingSeriesCode = _seriesData.SRVchSeriesCode; break;
                case VoucherConstants.PAYMENT: existingSeriesCode = _seriesData.PaymentVchSeriesCode; break;
                case VoucherConstants.PURCHASE: existingSeriesCode = _seriesData.PurcVchSeriesCode; break;
                case VoucherConstants.PURCHASE_RETURN: existingSeriesCode = _seriesData.PRVchSeriesCode; break;
                case VoucherConstants.SALE_ORDER: existingSeriesCode = _seriesData.SOVchSeriesCode; break;
                case VoucherConstants.SALE_QUOTATION: existingSeriesCode = _seriesData.SQVchSeriesCode; break;
            }

            if (!_bdepService.ValidateVchSeries4CSUser(seriesName, vchType, _inputMode, existingSeriesCode, out errMessage))
            {
                PopupService.Instance.FieldInvalidMsg(errMessage, "Invalid Data !!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh DTO from the displayed names. Each series name goes through
        /// Series2MasterName with its voucher type, then MasterName2CodeIfExist in the series
        /// master. Sales Order and Sales Quotation codes are resolved only when those fields are
        /// shown. Sale and purchase types are resolved only when ShowSaleType is on and the text is
        /// non-blank; otherwise they keep the new DTO's initial values. Any exception shows its
        /// message and returns false, so ExecuteSave stops before saving.
        /// </summary>
        private bool WriteData2Object(out MobileAppSeriesDTO seriesDto)
        {
            seriesDto = new MobileAppSeriesDTO();

            try
            {
                // Resolve names to codes
                string n = (string)BusyObj.os.Series2MasterName(9, SalesSeries ?? "");
                seriesDto.SaleVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                n = (string)BusyObj.os.Series2MasterName(14, ReceiptSeries ?? "");
                seriesDto.ReceiptVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                if (ShowSalesOrder)
                {
                    n = (string)BusyObj.os.Series2MasterName(12, SalesOrderSeries ?? "");
                    seriesDto.SOVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);
                }

                if (ShowSalesQuotation)
                {
                    n = (string)BusyObj.os.Series2MasterName(26, SalesQuotationSeries ?? "");
                    seriesDto.SQVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);
                }

                n = (string)BusyObj.os.Series2MasterName(3, SalesReturnSeries ?? "");
                seriesDto.SRVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                n = (string)BusyObj.os.Series2MasterName(19, PaymentSeries ?? "");
                seriesDto.PaymentVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                n = (string)BusyObj.os.Series2MasterName(2, PurchaseSeries ?? "");
                seriesDto.PurcVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                n = (string)BusyObj.os.Series2MasterName(10, PurchaseReturnSeries ?? "");
                seriesDto.PRVchSeriesCode = MasterHelper.MasterName2CodeIfExist(n, MasterConstants.SERIES_MAST);

                if (ShowSaleType && !string.IsNullOrWhiteSpace(LocalSaleType))
                    seriesDto.LocalSTCode = MasterHelper.MasterName2CodeIfExist(LocalSaleType, MasterConstants.ST_MAST);
                if (ShowSaleType && !string.IsNullOrWhiteSpace(CentralSaleType))
                    seriesDto.CentralSTCode = MasterHelper.MasterName2CodeIfExist(CentralSaleType, MasterConstants.ST_MAST);
                if (ShowSaleType && !string.IsNullOrWhiteSpace(LocalPurchaseType))
                    seriesDto.LocalPTCode = MasterHelper.MasterName2CodeIfExist(LocalPurchaseType, MasterConstants.PT_MAST);
                if (ShowSaleType && !string.IsNullOrWhiteSpace(CentralPurchaseType))
                    seriesDto.CentralPTCode = MasterHelper.MasterName2CodeIfExist(CentralPurchaseType, MasterConstants.PT_MAST);

                // The warehouse code is resolved only when the field is shown and filled. When the
                // field is hidden, the fixed code 201 is stored; when it is shown but blank, the
                // initial value stays. ValidateData already rejects a blank shown warehouse when
                // rights are on.
                if (ShowWarehouse && !string.IsNullOrWhiteSpace(Warehouse))
                    seriesDto.MCCode = MasterHelper.MasterName2CodeIfExist(Warehouse, MasterConstants.MC_MAST);
                else if (!ShowWarehouse)
                    seriesDto.MCCode = 201;  // GUID_0201

                return true;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Runs the save steps in order: skip if busy; for Same Series, check the same-series
        /// service; ask the view to flush bindings so typed text reaches the properties; validate;
        /// build the DTO; then call Save under the busy flag and wait cursor. The navigation flags
        /// are reset only after Save, just before PostSaveBulkUploadFlow.
        /// </summary>
        private void ExecuteSave()
        {
            if (_processing) return;

            // For same-series: block save if server is down
            if (_isSameSeriesSelected)
            {
                try
                {
                    // A failed ServiceCheck, or an exception from it, blocks the save before
                    // bindings are flushed, and the popup shows the reason.
                    if (!SameSeriesService.ServiceCheck(out string msg, true))
                    {
                        PopupService.Instance.ShowError("Can't Proceed !", msg);
                        return;
                    }
                }
                catch (Exception sscEx)
                {
                    PopupService.Instance.ShowError("Can't Proceed !", sscEx.Message);
                    return;
                }
            }

            // Flush bindings before validation and save
            RequestFlushBindings?.Invoke(this, EventArgs.Empty);

            if (!ValidateData()) return;
            if (!WriteData2Object(out MobileAppSeriesDTO seriesDto)) return;

            _processing = true;
            Mouse.OverrideCursor = Cursors.Wait;

            bool success = false;

            try
            {
                success = Save(seriesDto);
            }
            finally
            {
                _processing = false;
                Mouse.OverrideCursor = null;
            }

            // Set after Save so that result popups shown during PostSaveBulkUploadFlow can close
            // the form. If the save failed or Same Series is not selected, and no bulk-upload
            // result popup appeared, the form navigates back at once; for a failed save, this
            // follows Save's own error popup. After a successful Same Series save, navigation is
            // left to the popups from SyncData.
            _closeFormOnBulkResult = true;
            _bulkResultPopupShown = false;

            if (success)
                PostSaveBulkUploadFlow();

            if (!success || !_isSameSeriesSelected)
            {
                if (!_bulkResultPopupShown)
                {
                    _closeFormOnBulkResult = false;
                    NavigationService.Instance.GoBack();
                }
            }
        }

        /// <summary>
        /// Popups pass this as both the OK and Close callback, so the flag makes it one-shot: the
        /// first call navigates back and clears the flag, and later calls do nothing. ExecuteSave
        /// also clears the flag when it navigates itself.
        /// </summary>
        private void CloseFormAfterBulkResult()
        {
            if (!_closeFormOnBulkResult)
                return;

            _closeFormOnBulkResult = false;
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Persists the configuration and returns true only when saveCompSettings succeeds. Later
        /// failures, such as IP publishing or no internet, only show popups. Series type is stored
        /// as 0 when rights are off. The signature is handled before settings are written because
        /// its resulting path goes into SignatureImageLink.
        /// </summary>
        private bool Save(MobileAppSeriesDTO seriesDto)
        {
            try
            {
                int seriesType = 0;
                if (IsTransactionRightsEnabled)
                {
                    if (_isSameSeriesSelected) seriesType = SERIES_TYPE_SAME;
                    else if (_isNewSeriesSelected) seriesType = SERIES_TYPE_NEW;
                }

                var companyService = new CompanyService();

                string? userSigPath = "";

                // Handle superuser name
                String superUserName = (String)BusyObj.fi1.GetSuperUserName();

                string? err = null;
                // Get UID & service URL
                string _serviceUrl = "";
                if (_csLoginService.CheckIfUIDExistsForCloudSync(out long uid, out _serviceUrl, out string bdepId))
                {
                    _uid = uid;
                }

                // Remove signature
                if (_removeSignFlag)
                {
                    // Runs only when the user asked for removal. On success, the returned path
                    // replaces _signaturePath; a failure leaves err set without a popup.
                    if (_csLoginService.RemoveSignature(_uid, _serviceUrl, superUserName, out string resSigPath, out err))
                        _signaturePath = resSigPath;
                }

                if (!string.IsNullOrWhiteSpace(UserSignaturePath))
                {
                    // The file name sent for upload is first passed through
                    // CheckSpecialForImageName, and the local path given by ref comes from
                    // GetActualImageFileNameBONL.
                    var fileName = Path.GetFileName(UserSignaturePath);
                    fileName = _bdepService.CheckSpecialForImageName(fileName);

                    var path = CommonFnc.GetActualImageFileNameBONL(UserSignaturePath);
                    // A path different from the loaded one is a new local file and is uploaded,
                    // with the path updated by the call; a failed upload stores an empty path and
                    // shows the error. An unchanged path is cut to start at "UserSignature": for
                    // C:\Data\UserSignature\a.jpg the index is 8, so the prefix C:\Data\ is
                    // removed, giving UserSignature\a.jpg. A path that starts with
                    // "UserSignature", or does not contain it, is kept whole.
                    if (_originalFileName != UserSignaturePath)
                    {
                        // new file – upload
                        if (_csLoginService.UploadSignature(fileName, _serviceUrl, ref path, _uid, superUserName, ref err))
                        {
                            userSigPath = path;
                        }
                        else
                        {
                            userSigPath = "";
                            PopupService.Instance.ShowError("Could Not Upload !", err);
                        }
                    }
                    else
                    {
                        int index = UserSignaturePath.IndexOf("UserSignature");

                        if (index > 0)
                        {
                            string substring = UserSignaturePath.Substring(0, index);

                            userSigPath = UserSignaturePath.Replace(substring, "");
                        }
                        else
                        {
                            userSigPath = UserSignaturePath;
                        }
                    }
                }

                UserSignaturePath = userSigPath;

                // Update CompSettings with DTO values
                CompSettings.SaleVchSeriesCode = seriesDto.SaleVchSeriesCode;
                // All codes come from the DTO built by WriteData2Object, so hidden optional fields
                // are stored with the DTO's values rather than the earlier settings.
                CompSettings.ReceiptVchSeriesCode = seriesDto.ReceiptVchSeriesCode;
                CompSettings.SOVchSeriesCode = seriesDto.SOVchSeriesCode;
                CompSettings.SQVchSeriesCode = seriesDto.SQVchSeriesCode;
                CompSettings.SRVchSeriesCode = seriesDto.SRVchSeriesCode;
                CompSettings.PaymentVchSeriesCode = seriesDto.PaymentVchSeriesCode;
                CompSettings.PurcVchSeriesCode = seriesDto.PurcVchSeriesCode;
                CompSettings.PRVchSeriesCode = seriesDto.PRVchSeriesCode;
                CompSettings.LocalSTCode = seriesDto.LocalSTCode;
                CompSettings.CentralSTCode = seriesDto.CentralSTCode;
                CompSettings.LocalPTCode = seriesDto.LocalPTCode;
                CompSettings.CentralPTCode = seriesDto.CentralPTCode;
                CompSettings.MCCode = seriesDto.MCCode;
                CompSettings.EnableTransactionRights = IsTransactionRightsEnabled;
                CompSettings.SignatureImageLink = UserSignaturePath ?? "";
                CompSettings.SeriesType = seriesType;

                // Auto download vch settings
                CompSettings.AutoDownloadCSVch = false;
                // Saving from this screen enables cloud sync and BDEP and turns off automatic
                // voucher download, whatever the earlier values were.
                CompSettings.Ask4DownloadCSVch = 2;
                CompSettings.EnableCloudSync = true;
                CompSettings.EnableBDEP = true;
                CompSettings.CloudSyncUID = uid.ToString();
                CompSettings.CloudSyncServiceURL = _serviceUrl ?? "";

                // Save settings
                string errors = "";
                // saveCompSettings reports problems through errors, and an empty message falls
                // back to a generic one. A false result stops Save before any network work.
                bool saved = companyService.saveCompSettings(ref errors);

                if (!saved)
                {
                    PopupService.Instance.ShowError("Save Error", !string.IsNullOrWhiteSpace(errors) ? errors : "Failed to save Mobile App Configuration.");
                    return false;
                }

                // Both async calls run on the thread pool, and Save waits for their Result before
                // continuing. The IP is published only when internet is available; without it, a
                // warning is shown but Save still returns true.
                if (Task.Run(async () => await _bwsService.isInternetAvailable()).Result)
                {
                    var (success, message) = Task.Run(async () =>
                         await _bdepService.PublishIPAddressAsync(CompSettings.BdepID, CompSettings.BdepPwd)).Result;

                    // Show error if failed
                    if (!success)
                    {
                        PopupService.Instance.ShowError("BDEP IP Publish !", message);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Mobile App. will Not Work !", "Internet Connection is not available, so BUSY Mobile App. feature will not work properly.");
                }

                // After a successful save, the in-memory state matches what was stored: cloud sync
                // is on, the removal request is cleared, and the saved signature path becomes the
                // baseline for the next change check.
                CompanyConfig.enableCloudSync = true;
                _removeSignFlag = false;
                _originalFileName = UserSignaturePath;
                _signaturePath = UserSignaturePath ?? "";

                return true;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Save Error", ex.Message);
                return false;
            }
        }

        #endregion

        #region Signature Methods

        /// <summary>
        /// The filter offers JPG, BMP or all image types. A chosen file larger than
        /// MAX_SIGNATURE_SIZE is rejected, and the previous path stays. Accepting a file only
        /// changes UserSignaturePath; the upload happens in Save because the new path differs from
        /// _originalFileName. An earlier removal request stays set.
        /// </summary>
        private void ExecuteBrowseSignature()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "JPG Files (*.jpg)|*.jpg|BMP Files (*.bmp)|*.bmp|All Image Files|*.jpg;*.jpeg;*.bmp;*.png",
                Title = "Select Signature File"
            };

            if (dlg.ShowDialog() == true)
            {
                var selectedFileName = dlg.FileName;
                var fileInfo = new FileInfo(selectedFileName);
                if (fileInfo.Length > MAX_SIGNATURE_SIZE)
                {
                    PopupService.Instance.FieldInvalidMsg("Maximum file size allowed is 100 KB.", "Invalid Data !!");
                    return;
                }
                UserSignaturePath = selectedFileName;
            }
        }

        /// <summary>
        /// Does nothing for a blank path. The image opens in a modal FrmShowImage dialog, and any
        /// error while opening it is shown rather than thrown.
        /// </summary>
        private void ExecutePreviewSignature()
        {
            if (string.IsNullOrWhiteSpace(UserSignaturePath))
                return;

            try
            {
                var frm = new FrmShowImage();
                frm.setImagePath(UserSignaturePath);
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Preview Error", ex.Message);
            }
        }

        /// <summary>
        /// async void so it can await the internet check. The removal itself is deferred: this only
        /// blanks UserSignaturePath and sets _removeSignFlag, and Save makes the server call.
        /// Without internet, or if the user answers no, nothing changes.
        /// </summary>
        private async void ExecuteRemoveSignature()
        {
            if (!string.IsNullOrWhiteSpace(UserSignaturePath))
            {
                if (await _bwsService.isInternetAvailable())
                {
                    if (PopupService.Instance.AskYesNo(
                            "Do you want to remove the User Signature ?",
                            "Remove Signature"))
                    {
                        UserSignaturePath = string.Empty;
                        _removeSignFlag = true;
                    }
                }
                else
                {
                    PopupService.Instance.ShowError(
                        "Internet Connection Error !",
                        "Internet Connection is not available. Please connect your machine to the internet.");
                }
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg("No User Signature to remove.", "Invalid Data !!");
            }
        }

        #endregion

        #region Add on - Shared Folder and Series creation

        /// <summary>
        /// validates series name
        /// </summary>
        private bool CanBeSavedVchSeries()
        {
            // The name must be non-blank and at most 10 characters after trimming, so "  Mobile  "
            // passes as 6 characters and "MobileSeries" (12) fails. Each failure shows a message
            // and focuses the name box.
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                PopupService.Instance.FieldInvalidMsg("Vch. Series not specified.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSeriesName"));
                return false;
            }

            if (SeriesName.Trim().Length > 10)
            {
                PopupService.Instance.FieldInvalidMsg("Vch. Series Name can not be more than 10 characters.", "Invalid Data !!");
                FocusRequested?.Invoke(this, new FocusRequestEventArgs("TxtSeriesName"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a series with the given name for each listed voucher type: six always, plus
        /// Sales Order and Sales Quotation when shown. For each type, the existing code for that
        /// name is read before SaveVchSeriesForMultiSeriesCreation, and a different returned code
        /// counts the type as newly created. ConfigMobileAppSeries runs for every type, new or not.
        /// The fields are filled with the name either way, then series lists are refreshed and the
        /// view is told to reload its listing.
        /// </summary>
        private void ExecuteCreateSeries()
        {
            if (string.IsNullOrWhiteSpace(SeriesName))
                SeriesName = "Mobile";

            if (!CanBeSavedVchSeries())
                return;

            var vchTypes = new List<(int vchType, string label)>
            {
                (9,  "Sales"),
                (14, "Receipt"),
                (3,  "Sales Return (Cr. Note)"),
                (19, "Payment"),
                (2,  "Purchase"),
                (10, "Purchase Return (Dr. Note)")
            };

            if (ShowSalesOrder)
                vchTypes.Add((12, "Sales Order"));
            if (ShowSalesQuotation)
                vchTypes.Add((26, "Sales Quotation"));

            var createdTypeNames = new List<string>();
            var seriesNameTrimmed = SeriesName.Trim();

            foreach (var (vchType, label) in vchTypes)
            {
                string? seriesNameStr = (string?)BusyObj.os.Series2MasterName(vchType, seriesNameTrimmed);
                int existingCode = MasterHelper.MasterName2CodeIfExist(seriesNameStr, MasterConstants.SERIES_MAST);

                int newCode = (int)BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation(seriesNameTrimmed, vchType);

                if (existingCode != newCode)
                    createdTypeNames.Add(label);

                BusyObj.fi1.ConfigMobileAppSeries(newCode);
            }

            // Joins the created labels with commas and "and". Sales, Receipt and Payment give "For
            // Sales, Receipt and Payment."; Sales alone gives "For Sales.". With no new types, it
            // reports that the series already exists.
            if (createdTypeNames.Count > 0)
            {
                string typeList = createdTypeNames.Count == 1
                    ? createdTypeNames[0] + "."
                    : string.Join(", ", createdTypeNames.Take(createdTypeNames.Count - 1)) + " and " + createdTypeNames.Last() + ".";

                PopupService.Instance.ShowSuccess(
                    "Series Creation !!",
                    "Series named '" + seriesNameTrimmed + "' Created Successfully For " + typeList);
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg("Voucher Series already exists.", "Invalid Data !!");
            }

            // Auto-fill all series fields
            SalesSeries = seriesNameTrimmed;
            ReceiptSeries = seriesNameTrimmed;
            SalesReturnSeries = seriesNameTrimmed;
            PaymentSeries = seriesNameTrimmed;
            PurchaseSeries = seriesNameTrimmed;
            PurchaseReturnSeries = seriesNameTrimmed;
            SalesOrderSeries = ShowSalesOrder ? seriesNameTrimmed : "";
            SalesQuotationSeries = ShowSalesQuotation ? seriesNameTrimmed : "";

            InvoiceService.refreshSeriesListAfterComCreate();

            // Notify view to refresh series listing
            SeriesListRefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates 8 new voucher series for FOC claim
        /// </summary>
        private bool CreateNewSeriesForFoc()
        {
            // FOC variant of ExecuteCreateSeries. It is called while _processing is set, so the
            // TransactionRights and IsNewSeriesSelected setters skip their handlers. The name is
            // always "Mobile", and all eight voucher types are created whatever ShowSalesOrder or
            // ShowSalesQuotation say. Each false return clears _processing itself, and on success
            // the caller clears it. When nothing new was created it fails, so an existing series
            // stops the automatic save.
            TransactionRights = "Yes";
            IsNewSeriesSelected = true;
            SeriesName = "Mobile";

            if (!CanBeSavedVchSeries())
            {
                _processing = false;
                return false;
            }

            var vchTypes = new (int vchType, string label)[]
            {
                (9,  "Sales"),
                (14, "Receipt"),
                (3,  "Sales Return (Cr. Note)"),
                (19, "Payment"),
                (12, "Sales Order"),
                (26, "Sales Quotation"),
                (2,  "Purchase"),
                (10, "Purchase Return (Dr. Note)")
            };

            var createdTypes = new List<string>();
            var seriesNameTrimmed = SeriesName.Trim();

            foreach (var (vchType, label) in vchTypes)
            {
                string? seriesNameStr = (string?)BusyObj.os.Series2MasterName(vchType, seriesNameTrimmed);
                int existingCode = MasterHelper.MasterName2CodeIfExist(seriesNameStr, MasterConstants.SERIES_MAST);

                int newCode = (int)BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation(seriesNameTrimmed, vchType);

                if (existingCode != newCode)
                    createdTypes.Add(label);

                BusyObj.fi1.ConfigMobileAppSeries(newCode);
            }

            InvoiceService.refreshSeriesListAfterComCreate();

            if (createdTypes.Count == 0)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Voucher Series already exists.Kindly create new series and sync",
                    "Invalid Data !!");
                _processing = false;
                return false;
            }

            // Auto-populate series fields
            SalesSeries = seriesNameTrimmed;
            ReceiptSeries = seriesNameTrimmed;
            SalesOrderSeries = ShowSalesOrder ? seriesNameTrimmed : "";
            SalesQuotationSeries = ShowSalesQuotation ? seriesNameTrimmed : "";
            SalesReturnSeries = seriesNameTrimmed;
            PaymentSeries = seriesNameTrimmed;
            PurchaseSeries = seriesNameTrimmed;
            PurchaseReturnSeries = seriesNameTrimmed;

            // Activity log
            try { BusyObj.fi1.SaveConfigUserLog("M02-02-04", "Multiple Series Creation", 1, 3); } catch { }

            return true;
        }

        /// <summary>
        /// Executes FOC Claim auto-configuration
        /// </summary>
        public void ExecuteFOCClaimAutoConfig(string firstLocalSaleType, string firstCentralSaleType)
        {
            // Runs at most once per view-model, and only in debug mode. _focClaimAlreadyRun is set
            // before _focClaim is tested, so a first call with FOCClaim still false uses up the
            // single run. Fields are filled with _processing set: from the saved codes when a sale
            // series is stored, from the desktop series under Same Series, and otherwise from
            // newly created "Mobile" series. The last two take the passed sale types, with null
            // becoming empty. _processing is cleared before ExecuteSave, which would otherwise
            // return at once.
            if (_focClaimAlreadyRun || !GlobalVars.DEBUG_MODE)
                return;
            _focClaimAlreadyRun = true;

            if (!_focClaim)
                return;

            _processing = true;

            bool proceed;
            if (CompSettings.SaleVchSeriesCode != 0)
            {
                proceed = true;
                SalesSeries = SeriesCode2Name(CompSettings.SaleVchSeriesCode);
                ReceiptSeries = SeriesCode2Name(CompSettings.ReceiptVchSeriesCode);
                if (ShowSalesOrder)
                    SalesOrderSeries = SeriesCode2Name(CompSettings.SOVchSeriesCode);
                if (ShowSalesQuotation)
                    SalesQuotationSeries = SeriesCode2Name(CompSettings.SQVchSeriesCode);
                LocalSaleType = MasterHelper.masterCode2NameIfExist(CompSettings.LocalSTCode);
                CentralSaleType = MasterHelper.masterCode2NameIfExist(CompSettings.CentralSTCode);
                Warehouse = MasterHelper.masterCode2NameIfExist(CompSettings.MCCode);
                SalesReturnSeries = SeriesCode2Name(CompSettings.SRVchSeriesCode);
                PaymentSeries = SeriesCode2Name(CompSettings.PaymentVchSeriesCode);
                PurchaseSeries = SeriesCode2Name(CompSettings.PurcVchSeriesCode);
                PurchaseReturnSeries = SeriesCode2Name(CompSettings.PRVchSeriesCode);
            }
            else if (_isSameSeriesSelected)
            {
                UpdateDesktopVchSeries();
                LocalSaleType = firstLocalSaleType ?? "";
                CentralSaleType = firstCentralSaleType ?? "";
                proceed = true;
            }
            else
            {
                proceed = CreateNewSeriesForFoc();
                if (proceed)
                {
                    LocalSaleType = firstLocalSaleType ?? "";
                    CentralSaleType = firstCentralSaleType ?? "";
                }
            }

            _processing = false;

            if (proceed)
                ExecuteSave();
        }


        #endregion

        #region Navigation

        /// <summary>
        /// Navigates back without saving or asking for confirmation; the parameter is ignored.
        /// </summary>
        private void ExecuteBackCommand(object? parameter)
        {
            NavigationService.Instance.GoBack();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Appends a new line with the message and the current local time. An empty filePath makes
        /// AppendAllText throw, and that and any other I/O error are swallowed, so logging never
        /// interrupts the sync.
        /// </summary>
        private void SaveErrLog(string filePath, string errMsg)
        {
            try { System.IO.File.AppendAllText(filePath, "\n" + errMsg + " " + DateTime.Now.ToString()); }
            catch { }
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions. It marks the form busy,
        /// prepares the log path and checks internet. It then validates BDEP through
        /// ValidateBDEPServiceForSync, which also refreshes _uid, the service URL and the stored
        /// credentials. Depending on bulk status, it runs the three sync stages, reports an upload
        /// already in progress, or falls back to a full bulk upload.
        /// </summary>
        private async void SyncData()
        {
            _processing = true;

            Mouse.OverrideCursor = Cursors.Wait;

            IsFormDisabled = true;
            IsProgressVisible = true;
            ProgressValue = 0;
            StatusInfoText = "***Syncing In Progress***";
            int bStatus = 0, bulkStatus = 0, extProvider = 0, csExtProvider = 0;
            string serviceUrl = _serviceUrl!, cs_user_name = "", bdepId = "", err = "", computerName = "";
            bool isLocalHostURL = true, isMigDone = false, isUploadedAtLeastOneRecord = false;
            bool success = true;

            // The log file goes in the folder returned by GetAppPathForExport. If that call fails,
            // the path is empty and SaveErrLog writes nothing.
            string eLogPath;
            try
            {
                string appPath = (string)BusyObj.fi1.GetAppPathForExport();
                eLogPath = appPath + @"\MobileAppSyncingLog.Txt";
            }
            catch
            {
                eLogPath = "";
            }

            bool isLive = await _bwsService.isInternetAvailable();
            if (isLive)
            {
                // If validation fails, nothing is synced, and execution falls through to the final
                // reset with no popup beyond those the validation showed.
                if (ValidateBDEPServiceForSync(ref _uid, ref serviceUrl, ref extProvider, false, "",
                                                out _bucketName, out _awsAccessKey, out _awsSecretKey, out _region))
                {
                    _serviceUrl = serviceUrl;

                    // check bulk upload status and do bulk upload (if needed)
                    if (_cloudSyncService.CheckBulkUploadStatus(ref bulkStatus))
                    {
                        DateTime dtBulk = DateTime.MinValue, dtIncr = DateTime.MinValue;
                        // bulkStatus is the local status and bStatus the server's. As in the
                        // constructor, a local 4 that the server no longer reports is overwritten.
                        // Server status 2 runs the staged sync, 4 reports an upload in progress,
                        // and any other status starts a bulk upload. A failed server call updates
                        // the local record and also starts a bulk upload.
                        if (_csLoginService.CheckBulkUploadStatusFromCSLoginServer(
                                _uid, ref bStatus, ref computerName, ref cs_user_name, ref bdepId,
                                ref csExtProvider, ref isMigDone, ref err,
                                ref dtBulk, ref dtIncr))
                        {
                            if (bulkStatus == 4 && bulkStatus != bStatus)
                                _cloudSyncService.UpdateBulkUploadStatusInBusy(bStatus, computerName);

                            if (bStatus == 2)
                            {
                                // ===================================================================
                                // Stage 1: Download Approval Sync Entries
                                // ===================================================================
                                IsFormDisabled = true;
                                StatusInfoText = "***Syncing In Progress***";

                                // Stages run in order, and each runs only while success is true. A
                                // stage that fails or throws logs the error and asks whether to
                                // continue; answering no skips the later stages. The ref flags
                                // carry over between stages, and isUploadedAtLeastOneRecord and
                                // isLocalHostURL then decide the final success popup.
                                if (success)
                                {
                                    try
                                    {
                                        if (!(bool)BusyObj.fi1.StartApprovalEntriesSync(BusyObj.cProcess, _uid, serviceUrl,
                                                                                        ref isUploadedAtLeastOneRecord, ref err, ref isLocalHostURL))
                                        {
                                            SaveErrLog(eLogPath, err);
                                            if (PopupService.Instance.AskYesNo("Oops! Something went wrong while syncing approval/rejection entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                                success = true;
                                            else
                                                success = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        SaveErrLog(eLogPath, ex.Message);
                                        if (PopupService.Instance.AskYesNo("Oops! Something went wrong while syncing approval/rejection entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                            success = true;
                                        else
                                            success = false;
                                    }
                                }

                                // ===================================================================
                                // Stage 2: Download Masters/Transactions Sync Entries
                                // ===================================================================
                                if (success)
                                {
                                    try
                                    {
                                        if (!(bool)BusyObj.fi1.DownloadMobileData(BusyObj.cProcess, _uid, serviceUrl,
                                                                                    ref isUploadedAtLeastOneRecord, ref err, ref isLocalHostURL))
                                        {
                                            SaveErrLog(eLogPath, err);
                                            if (PopupService.Instance.AskYesNo("Oops! Something went wrong while downloading masters/transactions entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                                success = true;
                                            else
                                                success = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        SaveErrLog(eLogPath, ex.Message);
                                        if (PopupService.Instance.AskYesNo("Oops! Something went wrong while downloading masters/transactions entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                            success = true;
                                        else
                                            success = false;
                                    }
                                }

                                // ===================================================================
                                // Stage 3: Upload Incremental Sync Entries
                                // ===================================================================
                                if (success)
                                {
                                    // Incremental upload runs only when local incremental data
                                    // exists, and that alone counts as having uploaded a record.
                                    // If it fails or throws, a full bulk upload replaces it, and
                                    // isLocalHostURL is set false so the final popup gives way to
                                    // StartBulkUpload's own result popup.
                                    if (_cloudSyncService.CheckIncrementalDataFound())
                                    {
                                        isUploadedAtLeastOneRecord = true;
                                        StatusInfoText = "***Incremental Upload***";

                                        try
                                        {
                                            if (!new IncrementalSyncService().UploadMobileDataIncr(_uid, serviceUrl, ref err, ref isLocalHostURL))
                                            {
                                                StatusInfoText = "***Bulk Upload***";
                                                success = StartBulkUpload();
                                                isLocalHostURL = false;
                                            }
                                            else
                                            {
                                                success = true;
                                                isLocalHostURL = true;
                                            }
                                        }
                                        catch
                                        {
                                            StatusInfoText = "***Bulk Upload***";
                                            success = StartBulkUpload();
                                            isLocalHostURL = false;
                                        }

                                        StatusInfoText = "";
                                    }
                                }

                                IsFormDisabled = false;
                            }
                            else if (bStatus == 4)
                            {
                                // data upload in progress so no need to sync data (as data may be still uploading)
                                success = false;
                                PopupService.Instance.ShowInfo("Data Sync !", "Data upload is already in progress. Please wait for the current upload to finish before initiating a new one. Thank you for your patience.");
                            }
                            else
                            {
                                success = StartBulkUpload();
                                isLocalHostURL = false;
                            }
                        }
                        else
                        {
                            _cloudSyncService.UpdateBulkUploadStatusInBusy(bStatus, computerName);
                            success = StartBulkUpload();
                            isLocalHostURL = false;
                        }
                    }
                    else
                    {
                        // When the local status check returns false, a full bulk upload starts
                        // directly, without asking the server.
                        success = StartBulkUpload();
                        isLocalHostURL = false;
                    }
                }
            }
            else
            {
                PopupService.Instance.ShowError(
                    "Internet Connection Error !",
                    "Internet connection is not available. Can't sync data.",
                    () => NavigationService.Instance.GoBack());

                _processing = false;
                Mouse.OverrideCursor = null;

                IsFormDisabled = false;
                IsProgressVisible = false;
                StatusInfoText = "";

                return;
            }

            StatusInfoText = "";

            ErrorInfoText = "";
            // The success popup, which navigates back when closed, appears only when at least one
            // record was moved, every stage succeeded or the user chose to continue, and
            // isLocalHostURL is still true. Any bulk upload in this run sets that flag false.
            // Otherwise the form stays open.
            if (isUploadedAtLeastOneRecord && success && isLocalHostURL)
            {
                PopupService.Instance.ShowSuccess("Process Completed !", "Data Synced Successfully.", () => NavigationService.Instance.GoBack());
            }

            _processing = false;
            Mouse.OverrideCursor = null;

            IsFormDisabled = false;
            IsProgressVisible = false;
            ProgressValue = 0;
            StatusInfoText = "";
        }

        /// <summary>
        /// IDataErrorInfo reports no errors: Error and every column return null, so bindings report
        /// no field errors, and all checking happens in ValidateData and its popups.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Add on - Shared Folder and Series creation

        /// <summary>
        /// Opens WinForms FolderBrowserDialog to select the Shared Folder Path
        /// </summary>
        private void ExecuteBrowseSharedFolder()
        {
            // Uses the WinForms folder dialog, which allows creating a new folder; cancelling
            // leaves SharedFolderPath unchanged.
            var dlg = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select Shared Folder",
                ShowNewFolderButton = true
            };

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SharedFolderPath = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Loads the shared folder path from the first non-empty line of SharedFolderPath.txt.
        /// Falls back to the silent config if the file is not found or is empty.
        /// </summary>
        private void LoadSharedFolderPath()
        {
            // When not working on the server, the path comes only from the silent config.
            // Otherwise the first non-blank, trimmed line of SharedFolderPath.txt wins and is also
            // written back to the silent config. For lines "", "  D:\Shared  " and "E:\Other", the
            // path becomes D:\Shared. A missing file, a file of blank lines, or a read error falls
            // back to the silent config value.
            var app_service = ServiceRegistry.Resolve<IMasterServiceRepository>();
            string sharedFilePath = Path.Combine(BusyObj.detectBusyPath(), "XMPPMessages\\SharedFolderPath.txt");

            if (!new BackupRestoreService().IsWorkingOnServer())
            {
                SharedFolderPath = app_service.getSilentConfigSharedFolderPath();
                return;
            }


            if (File.Exists(sharedFilePath))
            {
                try
                {
                    foreach (var rawLine in File.ReadLines(sharedFilePath))
                    {
                        string trimmed = rawLine.Trim();
                        if (!string.IsNullOrEmpty(trimmed))
                        {
                            SharedFolderPath = trimmed;
                            app_service.updateSilentConfigSharedFolderPath(trimmed);
                            return;
                        }
                    }
                    // File exists but all lines are empty → fallback to silent config
                    SharedFolderPath = app_service.getSilentConfigSharedFolderPath();
                }
                catch
                {
                    SharedFolderPath = app_service.getSilentConfigSharedFolderPath();
                }
            }
            else
            {
                // No file → fallback to silent config
                SharedFolderPath = app_service.getSilentConfigSharedFolderPath();
            }
        }

        #endregion
    }
}
