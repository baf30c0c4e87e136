/*
 * Drives a mobile-app sync screen. It decides which actions are usable from license state,
 * internet access and local and server bulk-upload status, runs a user-confirmed data sync, and
 * hosts popup pages. EnableDisableControls and ShowBulkUploadStatus read the upload status and set
 * the Is*Enabled flags and info texts. ExecuteSyncData runs approval sync, download and
 * incremental upload, falls back to StartBulkUpload, then offers MultiFYBulkUpload for other
 * financial years and finally recomputes the flags. The fields _uid, _serviceUrl, _extProvider and
 * the bucket, key and region fields are filled by ValidateBDEPService and read by later steps, so
 * StartBulkUpload depends on an earlier validation call. Commands refuse to run while _processing
 * is set, and navigation is requested only by raising events.
 */
using Controller;
using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Services;
using Domain.Users.Policies;
using Microsoft.VisualBasic;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public partial class FrmMobileAppOnboardingViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled by ValidateBDEPService inside EnableDisableControls and ExecuteSyncData and stays
        /// zero until one of them succeeds. ShowBulkUploadStatus returns at once while it is zero.
        /// </summary>
        long _uid = 0;
        /// <summary>
        /// Passed by ref into every ValidateBDEPService call made with the fields, so each
        /// validation starts from the value the previous one left. Nothing else in this class reads
        /// it.
        /// </summary>
        int _extProvider = 0;

        #region Field

        /// <summary>
        /// Backing field for Processing. The sync code writes this field directly, so the command
        /// CanExecute checks see the change but the Processing setter is bypassed.
        /// </summary>
        bool _processing;
        /// <summary>
        /// Service address returned by validation and passed into the approval, download,
        /// incremental and bulk upload calls. StartBulkUpload also inspects it to choose its
        /// success message.
        /// </summary>
        private string _serviceUrl = "";
        private readonly CloudSyncService _cloudSyncService;
        /// <summary>
        /// Rebuilt at the start of every MultiFYBulkUpload call. It holds only the pending
        /// financial-year dates that matched a known year and passed the year and status filters.
        /// </summary>
        private List<DateTime> _finYrsCol = new List<DateTime>();
        /// <summary>
        /// This field and the three after it are written only by the ValidateBDEPService overload
        /// that takes them by ref, in ExecuteSyncData and MultiFYBulkUpload. StartBulkUpload passes
        /// whatever the most recent validation left here to PerformBulkUpload.
        /// </summary>
        private string _bucketName = "";
        private string _awsAccessKey = "";
        private string _awsSecretKey = "";
        private string _region = "";

        #endregion

        #region Property

        /// <summary>
        /// Exposes _processing with change notification, but the sync methods assign the field
        /// directly.
        /// </summary>
        public bool Processing
        {
            get => _processing;
            set => SetProperty(ref _processing, value);
        }
        public bool TriggerConfigOnLoad { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _infoText1 = "";
        public string InfoText1
        {
            get => _infoText1;
            set => SetProperty(ref _infoText1, value);
        }

        private string _infoText2 = "";
        public string InfoText2
        {
            get => _infoText2;
            set => SetProperty(ref _infoText2, value);
        }

        private double _infoText2FontSize = 11;
        public double InfoText2FontSize
        {
            get => _infoText2FontSize;
            set => SetProperty(ref _infoText2FontSize, value);
        }

        private string _fyText = "";
        public string FYText
        {
            get => _fyText;
            set => SetProperty(ref _fyText, value);
        }

        private bool _isConfigureEnabled = true;
        public bool IsConfigureEnabled
        {
            get => _isConfigureEnabled;
            set => SetProperty(ref _isConfigureEnabled, value);
        }

        private bool _isManageUsersEnabled = true;
        public bool IsManageUsersEnabled
        {
            get => _isManageUsersEnabled;
            set => SetProperty(ref _isManageUsersEnabled, value);
        }

        private bool _isViewDownloadEnabled = true;
        public bool IsViewDownloadEnabled
        {
            get => _isViewDownloadEnabled;
            set => SetProperty(ref _isViewDownloadEnabled, value);
        }

        private bool _isSyncDataEnabled = true;
        public bool IsSyncDataEnabled
        {
            get => _isSyncDataEnabled;
            set => SetProperty(ref _isSyncDataEnabled, value);
        }

        private bool _isQuitEnabled = true;
        public bool IsQuitEnabled
        {
            get => _isQuitEnabled;
            set => SetProperty(ref _isQuitEnabled, value);
        }

        /// <summary>
        /// Reads CompSettings.SeriesType each time it is read. No change notification is raised for
        /// it here, so a binding only sees a new value when it re-reads the property.
        /// </summary>
        public bool IsVchReviewVisible => CompSettings.SeriesType == 1;
        #endregion

        #region Startup

        /// <summary>
        /// The four commands are created in the constructor. Each can execute only while its
        /// Is*Enabled flag is true and _processing is false.
        /// </summary>
        public ICommand ConfigureCommand { get; }
        public ICommand ManageUsersCommand { get; }
        public ICommand ViewDownloadCommand { get; }
        public ICommand SyncDataCommand { get; }

        #endregion

        /// <summary>
        /// Raised by the back command. The view model performs no navigation itself; the view acts
        /// on this and the Request* events.
        /// </summary>
        public event EventHandler? CloseRequested;
        public event EventHandler? RequestOpenConfigure;
        public event EventHandler? RequestOpenManageUsers;
        public event EventHandler? RequestOpenViewDownload;
        public event EventHandler? RequestRestoreFocus;

        private bool _isPopupOpen;
        /// <summary>
        /// Set true by the OpenPopup variants and false by ClosePopup, together with
        /// CurrentPopupPage.
        /// </summary>
        public bool IsPopupOpen { get => _isPopupOpen; set => SetProperty(ref _isPopupOpen, value); }

        /// <summary>
        /// Callback run once by ClosePopup. OpenPopup replaces it, OpenPopupModal replaces it with
        /// its own frame-ending callback, and ClosePopup clears it before calling it.
        /// </summary>
        private Action? _onPopupClosed;

        private Page? _currentPopupPage;
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                // PopupTitle is refreshed on every assignment, so clearing the page also clears
                // the title to null.
                SetProperty(ref _currentPopupPage, value);
                PopupTitle = value?.Title;  // Bind title from page
            }
        }

        private string? _popupTitle;
        public string? PopupTitle
        {
            get => _popupTitle;
            set => SetProperty(ref _popupTitle, value);
        }

        public void OpenPopup(Page page)
        {
            // Clears any callback left by an earlier popup so it cannot fire when this popup
            // closes.
            _onPopupClosed = null;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Same as the single-argument overload, but onClose runs after the popup has been hidden
        /// and its page cleared.
        /// </summary>
        public void OpenPopup(Page page, Action onClose)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            // The popup is hidden and its page cleared before the callback runs, so the callback
            // sees the closed state.
            IsPopupOpen = false;
            CurrentPopupPage = null;
            // The callback is copied and the field cleared before invoking. If the callback opens
            // another popup with its own onClose, that new callback survives instead of being
            // wiped afterwards.
            var callback = _onPopupClosed;
            _onPopupClosed = null;
            callback?.Invoke();
        }

        /// <summary>
        /// Opens popup and blocks until it is closed, then returns the result from getResult.
        /// Use this when the caller needs to wait for modal completion (e.g. before calling SyncData).
        /// </summary>
        public TResult? OpenPopupModal<TResult>(Page page, Func<TResult?> getResult)
        {
            // Receives getResult's value inside the close callback. It stays default if the frame
            // ends any other way.
            TResult? result = default;
            var frame = new System.Windows.Threading.DispatcherFrame();
            // ClosePopup runs this callback. It reads the result after the page has been cleared,
            // so getResult must not depend on CurrentPopupPage, then ends the nested frame.
            _onPopupClosed = () =>
            {
                result = getResult();
                frame.Continue = false;
            };
            // Any callback set by an earlier OpenPopup is replaced by the one above.
            CurrentPopupPage = page;
            IsPopupOpen = true;
            // Invoking an empty action at Render priority on the current dispatcher lets queued
            // work at that priority and above run first, so the popup's state changes are
            // processed before the nested frame starts.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => { }));
            // PushFrame runs a nested message loop and returns only when frame.Continue becomes
            // false, that is after ClosePopup. If ClosePopup is never called, this call does not
            // return.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return result;
        }

        #region Constructor

        /// <summary>
        /// Creates the cloud sync service used by every status check and upload, builds the single
        /// top-bar entry whose back command raises CloseRequested, and wires the four commands.
        /// </summary>
        public FrmMobileAppOnboardingViewModel()
        {
            _cloudSyncService = new CloudSyncService();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Mobile App",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // initialize strings and other fields
            InfoText1 = "";
            InfoText2 = "";
            FYText = "";
            // Sets the field rather than Processing, so construction raises no notification for
            // it.
            _processing = false;

            // The CanExecute lambdas read _processing directly. This is why ExecuteSyncData can
            // block the commands just by setting the field.
            ConfigureCommand = new RelayCommand(_ => onConfigure(), _ => IsConfigureEnabled && !_processing);
            ManageUsersCommand = new RelayCommand(_ => onManageUsers(), _ => IsManageUsersEnabled && !_processing);
            ViewDownloadCommand = new RelayCommand(_ => onViewDownload(), _ => IsViewDownloadEnabled && !_processing);
            SyncDataCommand = new RelayCommand(_ => ExecuteSyncData(), _ => IsSyncDataEnabled && !_processing);
        }

        #endregion

        #region methods
        /// <summary>
        /// async void, so callers cannot await it. Up to the first await it runs synchronously;
        /// after that it resumes on the captured context. Any exception anywhere is swallowed by
        /// the outer catch, leaving the flags as they were at that moment.
        /// </summary>
        public async void EnableDisableControls()
        {
            try
            {
                // Quit is re-enabled first because ExecuteSyncData disables it before syncing and
                // relies on this method to turn it back on.
                IsQuitEnabled = true;

                // check busy license validity
                bool blsExpired = false;
                // A missing comp object counts as not expired, and a throwing getter or failed
                // cast is ignored the same way.
                try { blsExpired = (bool)(BusyObj.comp?.BLSExpired ?? false); } catch { }
                // With an expired license every action but Quit is disabled and the method stops.
                // The BdepID and Configure overrides at the end are not reached.
                if (blsExpired)
                {
                    IsConfigureEnabled = false;
                    IsManageUsersEnabled = false;
                    IsViewDownloadEnabled = false;
                    IsSyncDataEnabled = false;
                    return;
                }

                bool tmpInternetAvailable = false;
                // If the check throws, tmpInternetAvailable stays false, so a failed check is
                // treated like no internet.
                try { tmpInternetAvailable = await BWSService.Instance.isInternetAvailable(); } catch { }

                // If no internet, disable relevant controls and return (no extra Task.Run wrapper needed)
                if (!tmpInternetAvailable)
                {
                    IsSyncDataEnabled = false;
                    IsConfigureEnabled = false;
                    IsManageUsersEnabled = false;
                    IsViewDownloadEnabled = false;
                    return;
                }

                // Snapshot captured fields
                var capturedUid = _uid;
                var capturedServiceUrl = _serviceUrl;
                var capturedExtProvider = _extProvider;

                var validateTaskResult = await Task.Run(() =>
                {
                    var uid = capturedUid;
                    var serviceUrl = capturedServiceUrl;
                    var extProvider = capturedExtProvider;
                    // The server date output is discarded; only success, uid, service URL and
                    // provider are returned.
                    var localLoginDate = DateTime.MinValue;
                    bool success = CSLoginService.Instance.ValidateBDEPService(ref uid, ref serviceUrl, ref localLoginDate, ref extProvider);
                    // Tuple order matters below: Item1 is success, Item2 uid, Item3 service URL
                    // and Item4 provider.
                    return (success, uid, serviceUrl, extProvider);
                });

                // Apply results on UI thread
                _uid = validateTaskResult.Item2;
                // The fields take whatever validation wrote, even when it reports failure.
                _serviceUrl = validateTaskResult.Item3;
                _extProvider = validateTaskResult.Item4;

                // A failed validation disables the user, download and sync actions. Configure is
                // left alone here and is forced on at the end.
                if (!validateTaskResult.Item1)
                {
                    IsManageUsersEnabled = false;
                    IsViewDownloadEnabled = false;
                    IsSyncDataEnabled = false;
                }
                else
                {
                    // Snapshot status variable used after await
                    int bulkUploadStatus = 0;
                    // The local status check is done on the calling thread. On a false result,
                    // bulkUploadStatus holds the local status, which is shown and all the cloud
                    // actions are disabled without asking the server.
                    if (!_cloudSyncService.CheckBulkUploadStatus(ref bulkUploadStatus))
                    {
                        // A TransferFailed status also shows the support line in the smaller
                        // 7-point font. Every other status uses the normal 11-point font with no
                        // second line.
                        if (bulkUploadStatus == (int)CloudSyncService.DataUploadStatus.TransferFailed)
                        {
                            InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(bulkUploadStatus)}";
                            InfoText2 = "(Something went wrong. Contact support : +00-5550100100.)";
                            InfoText2FontSize = 7;
                        }
                        else
                        {
                            InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(bulkUploadStatus)}";
                            InfoText2 = "";
                            InfoText2FontSize = 11;
                        }
                        IsManageUsersEnabled = false;
                        IsViewDownloadEnabled = false;
                        IsSyncDataEnabled = false;
                    }
                    else
                    {
                        // Snapshot uid for server check
                        var uidForServer = _uid;

                        // The server is queried on a worker thread with locals only. The call's
                        // other outputs are dropped; only success, status, machine name and the
                        // two last-upload dates are returned.
                        var checkTaskResult = await Task.Run(() =>
                        {
                            int localStatus = 0;
                            DateTime localBulkUploadDateTransaction = DateTime.MinValue;
                            DateTime localBulkUploadDateTARMaster = DateTime.MinValue;
                            string localMachName = "", localApiIP = "", localErrMsg = "";
                            int localSeriesType = 0;
                            bool localLineAccess = false;
                            string localErrMsgOut = "";

                            bool success = CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(
                                uidForServer,
                                ref localStatus,
                                ref localMachName,
                                ref localApiIP,
                                ref localErrMsg,
                                ref localSeriesType,
                                ref localLineAccess,
                                ref localErrMsgOut,
                                ref localBulkUploadDateTransaction,
                                ref localBulkUploadDateTARMaster
                            );

                            return (success, status: localStatus, machName: localMachName,
                                    bulkUploadDateTransaction: localBulkUploadDateTransaction,
                                    bulkUploadDateTARMaster: localBulkUploadDateTARMaster);
                        });

                        // Item1 is the server call's success, Item2 the server status and Item3
                        // the machine name.
                        if (checkTaskResult.Item1)
                        {
                            // The server status is pushed into the local store only when the local
                            // status is Processed and the server reports something else. For
                            // example, local Processed with server Live triggers
                            // UpdateBulkUploadStatusInBusy(Live, machName).
                            if (bulkUploadStatus == (int)CloudSyncService.DataUploadStatus.Processed &&
                                bulkUploadStatus != checkTaskResult.Item2)
                            {
                                _cloudSyncService.UpdateBulkUploadStatusInBusy(checkTaskResult.Item2, checkTaskResult.Item3);
                            }

                            // Only a Live server status enables viewing and syncing. Managing
                            // users and configuring also need a super user or auth enabled for the
                            // company.
                            if (checkTaskResult.Item2 == (int)CloudSyncService.DataUploadStatus.Live)
                            {
                                // UserService is constructed here only to ask
                                // isAuthEnabledInCompany.
                                var staff = new Controller.Authorization.AuthServices.UserService();

                                if (Domain.Users.Policies.UserPolicy.isSuperUser().Invoke() || staff.isAuthEnabledInCompany())
                                {
                                    IsManageUsersEnabled = true;
                                    IsConfigureEnabled = true;
                                }
                                else
                                {
                                    IsManageUsersEnabled = false;
                                    IsConfigureEnabled = false;
                                }

                                IsViewDownloadEnabled = true;
                                IsSyncDataEnabled = true;
                            }
                            else
                            {
                                IsManageUsersEnabled = false;
                                IsConfigureEnabled = false;
                                IsViewDownloadEnabled = false;
                                IsSyncDataEnabled = false;
                            }

                        }
                        else
                        {
                            // When the server call fails, its status and machine name outputs are
                            // still written to the local store, whatever values the call left in
                            // them.
                            _cloudSyncService.UpdateBulkUploadStatusInBusy(checkTaskResult.Item2, checkTaskResult.Item3);
                            IsManageUsersEnabled = false;
                            IsViewDownloadEnabled = false;
                            IsSyncDataEnabled = false;
                        }

                        // The info text uses the server status even when the server call failed,
                        // because the tuple carries whatever status the call left.
                        if (checkTaskResult.Item2 == (int)CloudSyncService.DataUploadStatus.Live)
                        {
                            // The later of the two server dates is shown as the last sync. It is
                            // formatted with a three-letter month and a 12-hour clock with an
                            // AM/PM marker; if both dates are DateTime.MinValue, that minimum date
                            // is shown.
                            DateTime lastSync = checkTaskResult.bulkUploadDateTransaction > checkTaskResult.bulkUploadDateTARMaster ? checkTaskResult.bulkUploadDateTransaction : checkTaskResult.bulkUploadDateTARMaster;
                            InfoText1 = $"Last synced : {lastSync:dd-MMM-yyyy hh:mm:ss tt}";
                            InfoText2 = "";
                            InfoText2FontSize = 11;
                        }
                        else if (checkTaskResult.Item2 == (int)CloudSyncService.DataUploadStatus.TransferFailed)
                        {
                            InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(checkTaskResult.Item2)}";
                            InfoText2 = "(Something went wrong. Contact support : +00-5550100100.)";
                            InfoText2FontSize = 7;
                        }
                        else
                        {
                            InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(checkTaskResult.Item2)}";
                            InfoText2 = "";
                            InfoText2FontSize = 11;
                        }
                    }
                }
                // Runs after every non-early-return path and overrides the Sync flag set above.
                // With a non-empty BdepID, Sync is enabled even when validation or the server
                // check disabled it.
                if (!string.IsNullOrEmpty(CompSettings.BdepID))
                {
                    IsSyncDataEnabled = true;
                }
                else
                {
                    IsSyncDataEnabled = false;
                }
                // Also overrides every earlier Configure decision on the non-early-return paths.
                // Only the expired-license and no-internet returns leave Configure disabled.
                IsConfigureEnabled = true;
            }
            catch { }
        }
        /// <summary>
        /// Runs on the UI thread and blocks it during the network and upload calls. Order: confirm,
        /// check internet, validate, compare local and server status, then approval sync, download
        /// and incremental upload when Live, or bulk upload otherwise. After that it offers other
        /// financial years and recomputes the flags. _success and onlineSyncDone together decide
        /// whether the final summary popup is shown.
        /// </summary>
        public void ExecuteSyncData()
        {
            // In demo mode nothing is disabled or changed; the method returns after the message.
            if (GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowInfo("Demo Mode", "You are in Demo Mode. This feature is not available.");
                return;
            }

            DateTime _serverDate = DateTime.MinValue;
            string _errMsg = "";
            int _temp = 0;
            bool _success = true;
            bool onlineSyncDone = true;
            bool _newDataFound = false;
            bool multiUserErr = false;
            string appPath;
            try
            {
                // Log file in the export folder. If the path lookup throws, appPath is empty and
                // SaveErrLog's write then fails and is swallowed.
                appPath = (string)BusyObj.fi1.GetAppPathForExport() + "\\MobileAppSyncingLog.Txt";
            }
            catch { appPath = ""; }
            InfoText2 = "";

            // From here the commands' CanExecute checks fail and every action, including Quit, is
            // disabled. If the user answers No below, EnableDisableControls at the end restores
            // them.
            _processing = true;

            IsManageUsersEnabled = false;
            IsConfigureEnabled = false;
            IsViewDownloadEnabled = false;
            IsSyncDataEnabled = false;
            IsQuitEnabled = false;
            multiUserErr = false;
            if (PopupService.Instance.AskYesNo("Do you want to start data sync ?", "Start Syncing ?"))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                bool internetAvailable = false;
                try
                {
                    // Task.Run makes the async check start on a thread-pool thread without the UI
                    // synchronization context, so blocking on Wait here does not wait on the UI
                    // thread it is holding.
                    var t = Task.Run(async () => await BWSService.Instance.isInternetAvailable());
                    t.Wait();
                    internetAvailable = t.Result;
                }
                catch { }

                // Without internet the method shows an error, undoes the processing state and
                // returns early, so it neither restores focus nor offers the multi-year upload.
                if (internetAvailable)
                {
                    // This overload also fills the bucket, key and region fields used later by
                    // StartBulkUpload. On failure onlineSyncDone becomes false and no message is
                    // shown here.
                    if (CSLoginService.Instance.ValidateBDEPService(ref _uid, ref _serviceUrl, ref _serverDate, ref _extProvider, "", ref _bucketName, ref _awsAccessKey, ref _awsSecretKey, ref _region))
                    {
                        // A true local status check leads to the server comparison. A false one
                        // skips straight to a bulk upload.
                        if (_cloudSyncService.CheckBulkUploadStatus(ref _temp))
                        {
                            int _dataUploadStatus = 0;
                            string _machName = "";
                            string _apiIP = "";
                            string _errMsg1 = "";
                            int _pendingSeriesType = 0;
                            bool _pendingLineAccess = false;
                            DateTime _bulkUploadDateTransaction = DateTime.MinValue;
                            DateTime _bulkUploadDateTARMaster = DateTime.MinValue;
                            // The server's error text goes into _errMsg, which the stages below
                            // may overwrite or log.
                            if (CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(_uid, ref _dataUploadStatus, ref _machName, ref _apiIP, ref _errMsg1, ref _pendingSeriesType, ref _pendingLineAccess, ref _errMsg, ref _bulkUploadDateTransaction, ref _bulkUploadDateTARMaster))
                            {
                                // Compares the local status against the literal 4 rather than an
                                // enum member. The local store is updated when they differ.
                                if (_temp == 4 && _temp != _dataUploadStatus)
                                {
                                    _cloudSyncService.UpdateBulkUploadStatusInBusy(_dataUploadStatus, _machName);
                                }
                                if (_dataUploadStatus == (int)CloudSyncService.DataUploadStatus.Live) // Now Service will Be available
                                {
                                    // download online data
                                    InfoText1 = "***Syncing In Progress***";
                                    // The three stages below each run only while onlineSyncDone is
                                    // true. A failed stage logs its error and asks whether to
                                    // continue, and a No stops the remaining stages and suppresses
                                    // the success summary.
                                    if (onlineSyncDone)
                                    {
                                        // resolve approval/rejection local entries with cloud entries
                                        try
                                        {
                                            // _newDataFound, _errMsg and _success are passed by
                                            // ref, so this call can set them. A later stage can
                                            // overwrite _errMsg, and a false _success suppresses
                                            // the summary.
                                            if (!(bool)BusyObj.cProcess.StartApprovalEntriesSync(_uid, _serviceUrl, ref _newDataFound, ref _errMsg, ref _success))
                                            {
                                                SaveErrLog(appPath, _errMsg);
                                                if (PopupService.Instance.AskYesNo("Oops! Something went wrong while syncing approval/rejection entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                                {
                                                    onlineSyncDone = true;
                                                }
                                                else
                                                {
                                                    onlineSyncDone = false;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // An exception is treated like a false return: it is
                                            // logged with its message and the same continue prompt
                                            // is shown.
                                            SaveErrLog(appPath, ex.Message);
                                            if (PopupService.Instance.AskYesNo("Oops! Something went wrong while syncing approval/rejection entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                            {
                                                onlineSyncDone = true;
                                            }
                                            else
                                            {
                                                onlineSyncDone = false;
                                            }
                                        }
                                    }
                                    if (onlineSyncDone)
                                    {
                                        // download masters/transactions
                                        try
                                        {
                                            // Downloads masters and transactions with the same ref
                                            // outputs. A call that finds data sets _newDataFound,
                                            // which later chooses between the success and "no
                                            // data" messages.
                                            if (!(bool)BusyObj.cProcess.DownloadMobileData(_uid, _serviceUrl, ref _newDataFound, ref _errMsg, ref _success))
                                            {
                                                SaveErrLog(appPath, _errMsg);
                                                if (PopupService.Instance.AskYesNo("Oops! Something went wrong while downloading masters/transactions entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                                {
                                                    onlineSyncDone = true;
                                                }
                                                else
                                                {
                                                    onlineSyncDone = false;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SaveErrLog(appPath, ex.Message);
                                            if (PopupService.Instance.AskYesNo("Oops! Something went wrong while downloading masters/transactions entries. Do you want to continue with incremental sync ?", "Downloading Failed !"))
                                            {
                                                onlineSyncDone = true;
                                            }
                                            else
                                            {
                                                onlineSyncDone = false;
                                            }
                                        }
                                    }
                                    if (onlineSyncDone)
                                    {
                                        // incremental upload of local changes
                                        if (_cloudSyncService.CheckIncrementalDataFound())
                                        {
                                            _newDataFound = true;
                                            InfoText1 = "***Incremental Upload***";
                                            try
                                            {
                                                var incrService = new IncrementalSyncService();
                                                if (!incrService.UploadMobileDataIncr(_uid, _serviceUrl, ref _errMsg, ref _success))
                                                {
                                                    // In debug mode a failed incremental upload only
                                                    // shows the error and does not fall back. Otherwise
                                                    // it falls back to a full bulk upload. Either way
                                                    // _success becomes false, so the summary popup is
                                                    // not shown.
                                                    if (GlobalVars.DEBUG_MODE)
                                                    {
                                                        PopupService.Instance.ShowInfo("Error Occurred  !!", _errMsg);
                                                    }
                                                    else
                                                    {
                                                        InfoText1 = "***Bulk Upload***";
                                                        onlineSyncDone = StartBulkUpload(_uid, _serviceUrl, ref _errMsg, "", false, ref multiUserErr);
                                                    }
                                                    _success = false;
                                                }
                                                else
                                                {
                                                    onlineSyncDone = true;
                                                    _success = true;
                                                }
                                            }
                                            catch
                                            {
                                                // An exception from the incremental service also
                                                // falls back to a bulk upload, in debug mode too.
                                                InfoText1 = "***Bulk Upload***";
                                                onlineSyncDone = StartBulkUpload(_uid, _serviceUrl, ref _errMsg, "", false, ref multiUserErr);
                                                _success = false;
                                            }
                                            InfoText1 = "";
                                        }
                                    }
                                }
                                else if (_dataUploadStatus == (int)CloudSyncService.DataUploadStatus.Processed)
                                {
                                    // Under Processed no upload is attempted and the summary is
                                    // suppressed; the multi-year offer below can still run.
                                    onlineSyncDone = false;
                                    PopupService.Instance.ShowInfo("Data Sync !", "Data upload is already in progress. Please wait for the current upload to finish before initiating a new one. Thank you for your patience.");
                                }
                                else
                                {
                                    // Any status other than Live or Processed leads to a full bulk
                                    // upload. Setting _success false keeps the generic summary
                                    // from appearing, since StartBulkUpload shows its own message.
                                    onlineSyncDone = StartBulkUpload(_uid, _serviceUrl, ref _errMsg, "", false, ref multiUserErr);
                                    _success = false;
                                }
                            }
                            else
                            {
                                // If the server check fails, its returned status and machine name
                                // are still stored locally before the bulk upload is attempted.
                                _cloudSyncService.UpdateBulkUploadStatusInBusy(_dataUploadStatus, _machName);
                                onlineSyncDone = StartBulkUpload(_uid, _serviceUrl, ref _errMsg, "", false, ref multiUserErr);
                                _success = false;
                            }
                        }
                        else
                        {
                            onlineSyncDone = StartBulkUpload(_uid, _serviceUrl, ref _errMsg, "", false, ref multiUserErr);
                            _success = false;
                        }
                    }
                    else
                    {
                        onlineSyncDone = false;
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Internet Connection Error !", "Internet connection is not available. Can't sync data.");
                    _processing = false;
                    Mouse.OverrideCursor = null;
                    EnableDisableControls();
                    return;
                }
                InfoText1 = "";
                InfoText2 = "";
                // The summary appears only when no stage failed and the sync was not stopped. Any
                // path through StartBulkUpload leaves _success false, so it never produces this
                // popup.
                if ((_success && onlineSyncDone))
                {
                    string _finYearStr = "";
                    // The year text falls back to an empty string if the lookup throws, so the
                    // message is still shown.
                    try { _finYearStr = (string)BusyObj.fi1.GetFYStrWithoutCaption(CompSettings.CurFY); } catch { }
                    if (_newDataFound)
                    {
                        PopupService.Instance.ShowSuccess("Process Completed !", $"Data Synced Successfully For F.Y. : {_finYearStr}");
                    }
                    else
                    {
                        PopupService.Instance.ShowInfo("Data Not Found  !!", $"No Data Found To Sync For F.Y. : {_finYearStr}");
                    }
                }
                // Internet is checked again before offering other financial years. A multi-user
                // error from StartBulkUpload also skips that offer.
                bool tmpInternetAvailable = false;
                try
                {
                    var t = Task.Run(async () => await BWSService.Instance.isInternetAvailable());
                    t.Wait();
                    tmpInternetAvailable = t.Result;
                }
                catch { }
                if (tmpInternetAvailable && !multiUserErr)
                {
                    MultiFYBulkUpload();
                }
            }
            // Recomputes the flags on both the confirmed and the declined path. Being async void,
            // it may still be running when _processing is cleared on the next line.
            EnableDisableControls();

            _processing = false;
            Mouse.OverrideCursor = null;
            // Lets the view put focus back after the blocking sync and its popups.
            RequestRestoreFocus?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Uploads the whole company data for one financial year, or the current one when fy is
        /// empty. It refuses when other users are in the company, holds exclusive mode around the
        /// work, and decides from the server status whether to start, restart or skip. The return
        /// value is true only when PerformBulkUpload succeeded. With multiFY true, its own success
        /// and error popups are suppressed.
        /// </summary>
        public bool StartBulkUpload(long uid, string serviceUrl, ref string errMsg, string fy, bool multiFY, ref bool multiUserErr)
        {
            string _serverTimeStr = null;
            DateTime _localTime = default;
            bool isUploaded = true;
            int _dataUploadStatus = 0;
            string _machName = "";
            string _apiIP = "";
            string _errMsg = "";
            int _pendingSeriesType = 0;
            bool _pendingLineAccess = false;
            string _cloudSyncError = "";
            string _comp_Helper_Busy = GlobalVars.dataPath + GlobalVars.compCode;
            bool multiUserFound;
            // The multi-user check uses the BusyObj interface for the BUSY provider and
            // CompanyService for any other provider.
            if (GlobalVars.provider == (int)Providers.BUSY)
            {
                multiUserFound = (bool)BusyObj.fi1.UserExistInCompany(_comp_Helper_Busy, 0);
            }
            else
            {
                multiUserFound = new CompanyService().userExistsInCompany(GlobalVars.compCode);
            }
            // Returns before exclusive mode is taken, so nothing needs resetting. multiUserErr
            // lets callers skip further uploads and their own error popups.
            if (multiUserFound)
            {
                PopupService.Instance.ShowError(" Can't Bulk Upload !", "Multiple users are logged in to this company. Please logout other users to proceed with data syncing.");
                multiUserErr = true;
                return false;
            }
            // Exclusive mode is taken before the try, and the finally block always tries to
            // release it; a failure while releasing is ignored.
            BusyObj.fi1.SetExclusiveMode(_comp_Helper_Busy);
            try
            {
                // The server-date check runs only for companies whose country is India. On failure
                // the text returned in _serverTimeStr is shown as the message.
                if (isUploaded && CompSettings.Country == (int)GlobalEnum.Country.India)
                {
                    isUploaded = CSLoginService.Instance.GetCSLoginServerDate(ref _serverTimeStr, ref _localTime);
                    if (!isUploaded)
                    {
                        PopupService.Instance.ShowInfo("Invalid Date !", _serverTimeStr);
                    }
                }
                if (isUploaded)
                {
                    DateTime _bulkUploadDateTransaction = DateTime.MinValue;
                    DateTime _bulkUploadDateTARMaster = DateTime.MinValue;
                    // The caller's errMsg receives the server's error output here, before the
                    // upload can replace it.
                    if (!CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(uid, ref _dataUploadStatus, ref _machName, ref _apiIP, ref _errMsg, ref _pendingSeriesType, ref _pendingLineAccess, ref errMsg, ref _bulkUploadDateTransaction,
                    ref _bulkUploadDateTARMaster))
                    {
                        // A failed server call does not always stop the upload. Transferred with
                        // line access asks whether to restart, Transferred without it names the
                        // computer at _apiIP and stops, and TransferFailed or any other status
                        // starts anyway.
                        isUploaded = false;
                        if (_dataUploadStatus == (int)CloudSyncService.DataUploadStatus.Transferred)
                        {
                            if (_pendingLineAccess)
                            {
                                if (PopupService.Instance.AskYesNo("It seems Bulk Upload was started before, but currently not responding. Do you wish to start Bulk Upload again ?", "Start Bulk Upload ?"))
                                {
                                    isUploaded = true;  //Restart
                                }
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Bulk Upload Not Started !", $"Bulk Upload to Mobile App Server is already In-Progress at '{_apiIP}' computer.");
                            }
                        }
                        else if (_dataUploadStatus == (int)CloudSyncService.DataUploadStatus.TransferFailed) // Error
                        {
                            isUploaded = true;  //Restart
                        }
                        else
                        {
                            isUploaded = true;  //Start
                        }
                    }
                    else if (_dataUploadStatus == (int)CloudSyncService.DataUploadStatus.Processed)
                    {
                        isUploaded = false;
                        PopupService.Instance.ShowInfo("Data Sync !", "Data upload is already in progress. Please wait for the current upload to finish before initiating a new one. Thank you for your patience.");
                    }
                    else
                    {
                        isUploaded = true;  //Start
                    }
                    if (isUploaded)
                    {
                        InfoText1 = "***Bulk Upload***";
                        // A local copy guards against a null errMsg before passing it by ref. The
                        // copy is written back so the caller gets PerformBulkUpload's error text.
                        string errMsgRef = errMsg ?? "";
                        isUploaded = _cloudSyncService.PerformBulkUpload(uid, serviceUrl, _bucketName, _awsAccessKey, _awsSecretKey, _region, ref errMsgRef, fy, multiFY);
                        errMsg = errMsgRef;
                        // A service URL containing "localhost" in any letter case counts as local.
                        // Its upload is reported as fully uploaded, while a remote one is reported
                        // as submitted for later processing.
                        bool isLocal = !string.IsNullOrEmpty(serviceUrl) && serviceUrl.IndexOf("localhost", StringComparison.OrdinalIgnoreCase) >= 0;
                        if (isUploaded)
                        {
                            if (!multiFY)
                            {
                                if (!isLocal)
                                {
                                    PopupService.Instance.ShowSuccess("Data Sync !", "Data submitted for upload. Please allow some time for it to be processed and synced.");
                                }
                                else
                                {
                                    PopupService.Instance.ShowSuccess("Bulk Data Uploaded !!", "All the data has been uploaded successfully to Mobile App Server.");
                                }
                            }
                        }
                        else
                        {
                            isUploaded = false;
                            if (!multiFY)
                            {
                                // RaiseCloudSyncError turns the raw error into the text shown. In
                                // multi-year mode no popup appears and the caller shows one
                                // generic error.
                                CloudSyncService.RaiseCloudSyncError(ref errMsgRef, ref _cloudSyncError, 0);
                                PopupService.Instance.ShowError("Can't Proceed !", _cloudSyncError);
                            }
                        }
                    }
                }
            }
            finally
            {
                try { BusyObj.fi1.ResetExclusiveMode(); } catch { }
            }
            // The info texts are cleared on every path that took exclusive mode, even when the
            // upload was skipped.
            InfoText1 = "";
            InfoText2 = "";
            return isUploaded;
        }
        /// <summary>
        /// Finds financial years the server still lists as pending and uploads each after the user
        /// agrees. For each year it switches the company database to that year, revalidates, calls
        /// StartBulkUpload in multi-year mode, and restores the saved database. Successful years
        /// are reported together at the end.
        /// </summary>
        public void MultiFYBulkUpload()
        {
            bool _success = true;
            string _errMsg = "";
            bool _multiUserErr = false;
            // Reset on every call, so only years found in this run are uploaded.
            _finYrsCol = new List<DateTime>();
            List<string> _bulkUpdatedFYCol = new List<string>();
            dynamic _tempObj = null;
            // The year list is a dynamic collection. If fetching it throws, no year is examined
            // and the error popup below shows _errMsg, which is still empty at that point.
            try { _tempObj = BusyObj.fi1.GetAllFinYears(); }
            catch { _success = false; }

            List<DateTime> _pendingFYCol = null;
            List<int> _pendingFYStatusCol = null;
            if (_success)
            {
                // _pendingFYCol and _pendingFYStatusCol are read with the same index i, so each
                // status belongs to the date at that position.
                _success = CSLoginService.Instance.GetPendingBulkFYList(CompSettings.BdepID, "", ref _pendingFYCol, ref _pendingFYStatusCol, ref _errMsg);
                if (_success && _pendingFYCol != null)
                {
                    for (int i = 0; i < _pendingFYCol.Count; i++)
                    {
                        string _fyStrToChk ="";
                        // For BS-dated companies the pending date is converted and its year is
                        // used. If the conversion throws, the plain calendar year is used instead.
                        if (CompanyConfig.dateType == (int)GlobalEnum.DATE_TYPE.BS)
                        {
                            try
                            {
                                DateTime _nepDate = (DateTime)BusyObj.cl.ConvertDateRoman2Nepali(_pendingFYCol[i], false);
                                _fyStrToChk = _nepDate.Year.ToString();
                            }
                            catch { _fyStrToChk = _pendingFYCol[i].Year.ToString(); }
                        }
                        else
                        {
                            _fyStrToChk = _pendingFYCol[i].Year.ToString();
                        }
                        if (_tempObj != null)
                        {
                            try
                            {
                                // The collection is walked with 1-based Item(p) calls up to Count,
                                // comparing each entry's text with the year string.
                                int _fyCnt = _tempObj.Count;
                                for (int p = 1; p <= _fyCnt; p++)
                                {
                                    string _finYr = _tempObj.Item(p).ToString();

                                    if (string.Equals(_finYr, _fyStrToChk, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Only the years curFy-1, curFy-2 and curFy+1 qualify.
                                        // With curFy equal to N, N-1, N-2 and N+1 pass, while N
                                        // itself and N-3 are skipped.
                                        int _curFy = GlobalVars.curFy;
                                        // check for only previous two years and next year data
                                        if (_fyStrToChk != (_curFy - 1).ToString() && _fyStrToChk != (_curFy - 2).ToString() && _fyStrToChk != (_curFy + 1).ToString())
                                        {
                                            break;
                                        }
                                        // A year already Live or Processed on the server is
                                        // skipped. The first matching entry ends the inner loop
                                        // either way.
                                        if (_pendingFYStatusCol[i] == (int)CloudSyncService.DataUploadStatus.Live || _pendingFYStatusCol[i] == (int)CloudSyncService.DataUploadStatus.Processed)
                                        {
                                            break;
                                        }
                                        _finYrsCol.Add(_pendingFYCol[i]);
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            if (_success)
            {
                if (_finYrsCol.Count > 0)
                {
                    if (PopupService.Instance.AskYesNo("There are some other financial years in which data needs to be Synced.\r\nDo you want to start data sync ?", "Pending Bulk Upload!"))
                    {
                        for (int i = 0; i < _finYrsCol.Count; i++)
                        {
                            bool _isUploaded = false;
                            // Filled by SaveCurrentDB so the current database can be restored
                            // after this year's upload. A failed save leaves them null.
                            object _backed_CurData = null;
                            object _s1 = null;
                            try
                            {
                                BusyObj.fi1.SaveCurrentDB(ref _backed_CurData, ref _s1); // save current db
                            }
                            catch { }
                            string _finYearStr;
                            if (CompanyConfig.dateType == (int)GlobalEnum.DATE_TYPE.BS)
                            {
                                try
                                {
                                    DateTime _nepDate = (DateTime)BusyObj.cl.ConvertDateRoman2Nepali(_finYrsCol[i], false);
                                    _finYearStr = _nepDate.Year.ToString();
                                }
                                catch { _finYearStr = _finYrsCol[i].Year.ToString(); }
                            }
                            else
                            {
                                _finYearStr = _finYrsCol[i].Year.ToString();
                            }
                            // Switches the open company database to the pending year. The year
                            // string uses the same BS conversion and fallback as the matching
                            // step.
                            try { BusyObj.fi1.ChangeDB(_finYearStr); } catch { }
                            // These locals hide the same-named fields, so validation here does not
                            // change the fields used by the main sync. The bucket, key and region
                            // fields are still overwritten.
                            long _uid = 0;
                            string _serviceUrl = "";
                            int _extProvider = 0;
                            DateTime _serverTime = default;
                            // The year is passed as a dd-MM-yyyy date string. If validation fails,
                            // no upload happens, _isUploaded stays false, and the saved database
                            // is restored below.
                            if (CSLoginService.Instance.ValidateBDEPService(ref _uid, ref _serviceUrl, ref _serverTime, ref _extProvider, _finYrsCol[i].ToString("dd-MM-yyyy"), ref _bucketName, ref _awsAccessKey, ref _awsSecretKey, ref _region))
                            {
                                // Set FY text
                                string _finYrStr = "";
                                try { _finYrStr = (string)BusyObj.fi1.GetFYStrWithoutCaption(_finYrsCol[i]); }
                                catch { }
                                FYText = $"F.Y. : {_finYrStr}";

                                // Bulk Upload
                                string _bulkErrMsg = "";
                                // A multi-user error leaves _multiUserErr set. Only the multi-user
                                // message is shown, and the loop stops after restoring the
                                // database.
                                if (StartBulkUpload(_uid, _serviceUrl, ref _bulkErrMsg, _finYrsCol[i].ToString("dd-MM-yyyy"), true, ref _multiUserErr))
                                {
                                    _isUploaded = true;
                                    try
                                    {
                                        _bulkUpdatedFYCol.Add((string)BusyObj.fi1.GetFYStrWithoutCaption(_finYrsCol[i]));
                                    }
                                    catch { }
                                }
                                else
                                {
                                    if (!_multiUserErr)
                                    {
                                        PopupService.Instance.ShowError("Can't Proceed !", "Oops! Something went wrong. Try again later or contact support at +00-5550100100 if the issue persists.");
                                    }
                                    _isUploaded = false;
                                }
                                FYText = "";
                            }
                            // The saved database is restored after any failed year. After a
                            // successful year it is restored only for the BUSY provider; for other
                            // providers the database stays switched.
                            if (!_isUploaded)
                            {
                                try { BusyObj.fi1.RestoreCurrentDB(ref _backed_CurData, ref _s1); } catch { }
                            }
                            else if (GlobalVars.provider == (int)Providers.BUSY)
                            {
                                try { BusyObj.fi1.RestoreCurrentDB(ref _backed_CurData, ref _s1); } catch { }
                            }
                            if (_multiUserErr) break;
                        }
                        // Successful years are listed in one message, joined by commas. Nothing is
                        // shown when no year succeeded or the user declined.
                        if (_bulkUpdatedFYCol.Count > 0)
                        {
                            PopupService.Instance.ShowSuccess("Process Completed !", $"Data Synced Successfully for F.Y. : {string.Join(",", _bulkUpdatedFYCol)}");
                        }
                    }
                }
            }
            else
            {
                PopupService.Instance.ShowError("Error !", _errMsg);
            }
        }
        /// <summary>
        /// async void: it reads the local status, and only when that check returns true asks the
        /// server on a worker thread. It then updates the user and download flags and the info
        /// texts. It never changes the Configure or Sync flags, and any exception is swallowed.
        /// </summary>
        public async void ShowBulkUploadStatus()
        {
            try
            {
                // Snapshot UID (avoid referencing DB objects inside Task.Run)
                var uid = _uid;

                if (uid == 0) return;

                // check pending
                int status = 0;
                // Returns when the local check is false, the opposite of EnableDisableControls,
                // which shows status in that case.
                if (!_cloudSyncService.CheckBulkUploadStatus(ref status)) return;

                var capturedStatus = status;

                // Run remote check off the UI thread
                var tResult = await Task.Run(() =>
                {
                    // The server status starts from the local status, so if the call leaves it
                    // unchanged the local status is displayed. The call's success flag is ignored.
                    int serverStatus = capturedStatus;
                    DateTime bulkUploadDateTransaction = DateTime.MinValue;
                    DateTime bulkUploadDateTARMaster = DateTime.MinValue;
                    string machName = "", apiIP = "", errMsg = "";
                    int seriesType = 0;
                    bool lineAccess = false;
                    string errMsgOut = "";

                    CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(
                        uid,
                        ref serverStatus,
                        ref machName,
                        ref apiIP,
                        ref errMsg,
                        ref seriesType,
                        ref lineAccess,
                        ref errMsgOut,
                        ref bulkUploadDateTransaction,
                        ref bulkUploadDateTARMaster
                    );

                    return (serverStatus, bulkUploadDateTransaction, bulkUploadDateTARMaster);
                });

                // Apply UI updates safely on UI thread (await resumes on UI synchronization context)
                status = tResult.serverStatus;
                if (status == (int)CloudSyncService.DataUploadStatus.Live)
                {
                    var staff = new Controller.Authorization.AuthServices.UserService();
                    // Under Live, managing users is turned on only for a super user or a company
                    // with auth enabled, and is never turned off here. Viewing downloads is always
                    // enabled.
                    if (Domain.Users.Policies.UserPolicy.isSuperUser().Invoke() || staff.isAuthEnabledInCompany())
                    {
                        IsManageUsersEnabled = true;
                    }
                    IsViewDownloadEnabled = true;
                    DateTime lastSync = tResult.bulkUploadDateTransaction > tResult.bulkUploadDateTARMaster ? tResult.bulkUploadDateTransaction : tResult.bulkUploadDateTARMaster;
                    InfoText1 = $"Last synced : {lastSync:dd-MMM-yyyy hh:mm:ss tt}";
                    InfoText2 = "";
                    InfoText2FontSize = 11;
                }
                else if (status == (int)CloudSyncService.DataUploadStatus.Processed)
                {
                    IsManageUsersEnabled = false;
                    IsViewDownloadEnabled = false;
                    InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(status)}";
                    InfoText2 = "";
                    InfoText2FontSize = 11;
                }
                else if (status == (int)CloudSyncService.DataUploadStatus.TransferFailed)
                {
                    InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(status)}";
                    InfoText2 = "(Something went wrong. Contact support : +00-5550100100.)";
                    InfoText2FontSize = 7;
                }
                else
                {
                    InfoText1 = $"Data Sync Status : {GetBulkUploadStatusStr(status)}";
                    InfoText2 = "";
                    InfoText2FontSize = 11;
                }
            }
            catch { }
        }
        /// <summary>
        /// Maps a stored status to display text. Pending and Transferred both read "Pending", and
        /// any unlisted value gives an empty string.
        /// </summary>
        private string GetBulkUploadStatusStr(int bulkStatus)
        {
            switch (bulkStatus)
            {
                case (int)CloudSyncService.DataUploadStatus.Pending:
                    return "Pending";
                case (int)CloudSyncService.DataUploadStatus.Transferred:
                    return "Pending";
                case (int)CloudSyncService.DataUploadStatus.Live:
                    return "Live";
                case (int)CloudSyncService.DataUploadStatus.TransferFailed:
                    return "Error";
                case (int)CloudSyncService.DataUploadStatus.Processed:
                    return "Under process";
            }
            return "";
        }
        #endregion

        #region command handlers
        private void backCommandExecute(object? obj)
        {
            // return to start up view
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Demo mode blocks Configure with a message; otherwise the view is asked to open the
        /// configuration page.
        /// </summary>
        private void onConfigure()
        {
            if (GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowInfo("Demo Mode", "You are in Demo Mode. This feature is not available.");
                return;
            }

            RequestOpenConfigure?.Invoke(this, EventArgs.Empty);
        }

        private void onManageUsers()
        {
            RequestOpenManageUsers?.Invoke(this, EventArgs.Empty);
        }

        private void onViewDownload()
        {
            RequestOpenViewDownload?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Appends a newline, the message and the local timestamp. Any write failure, including an
        /// empty path, is swallowed so logging never interrupts the sync.
        /// </summary>
        private void SaveErrLog(string filePath, string errMsg)
        {
            try
            {
                File.AppendAllText(filePath, $"\n{errMsg} {DateTime.Now.ToString()}");
            }
            catch { }
        }
        #endregion
    }
}
