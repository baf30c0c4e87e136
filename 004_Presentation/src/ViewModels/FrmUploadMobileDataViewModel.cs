/*
 * Backs a window that uploads the current company's data in bulk to a mobile app server and shows
 * local counts, data size and sync status. The constructor reads master, voucher, table and size
 * figures from COM objects and builds the top bar and two upload commands. The commands stay
 * disabled until ValidateBDEPID succeeds. That call checks the BDEP ID through CSLoginService and
 * stores the UID, service URL, provider and storage credentials in fields the uploads read later.
 * Both upload commands run the same checks and prompts, then upload on a worker thread and report
 * through PopupService. Each attempt ends by clearing state and raising RequestClose, and the
 * shared _processing flag blocks re-entry while one runs.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmUploadMobileDataViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        // System
        private dynamic _cProcess;
        /// <summary>
        /// True while the constructor runs and while an upload attempt is in progress. Both command
        /// predicates, both upload methods and QuitRec check it. It raises no PropertyChanged of
        /// its own, so IsProcessing bindings are not told when it changes.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Zero until ValidateBDEPID passes CheckUID. HasUID reads it, and status checks and
        /// uploads send it to the server.
        /// </summary>
        private long _uid;
        /// <summary>
        /// Null until validation sets it. It is the upload target, the URL the approval check sends
        /// its GET to, and the text the server number is read from.
        /// </summary>
        private string _serviceUrl;
        /// <summary>
        /// Whole megabytes worked out in SetInputControls, used only to estimate upload time.
        /// </summary>
        private long _companySizeMB;
        /// <summary>
        /// Provider code from validation. Once the user confirms a bulk upload it is overwritten
        /// with 4, which is why each upload method first copies the earlier value into
        /// actualProvider.
        /// </summary>
        private int _csProvider;
        private int _extProvider;
        /// <summary>
        /// These four are filled by the out parameters of HandshakeForCloudSync and passed
        /// unchanged into both upload paths. They stay null if validation never ran.
        /// </summary>
        private string _bucketName = null;
        private string _awsAccessKey = null;
        private string _awsSecretKey = null;
        private string _region = null;

        // Services
        private readonly CSLoginService _csLoginService;

        // Controller
        private readonly CloudSyncService _cloudSyncService;

        // Visibility/State
        private string _bdepIdText;
        private string _uidText;
        private string _lastBulkUploadText;
        /// <summary>
        /// Only made visible in debug mode when a previous export time exists. Otherwise that text
        /// goes into UidText.
        /// </summary>
        private Visibility _lastBulkUploadVisibility = Visibility.Collapsed;
        private string _dataSizeText;
        private string _approxTimeText;
        private string _totalMastersText;
        private string _totalVouchersText;
        private string _tablesToSyncText;
        private string _infoText1;
        private string _infoText2;
        /// <summary>
        /// Default size. ShowBulkUploadStatus drops it to 7 for the longer error text and sets it
        /// back to 11 on each call.
        /// </summary>
        private double _infoText2FontSize = 11d;
        private string _subscriptionText;
        private bool _isUploadEnabled;
        private bool _isPopupOpen;
        private object _currentPopupPage;
        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter in this class calls this even when the new value equals the old one, so
        /// bindings refresh on each assignment.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region Public Properties

        // TopbarMenus
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }


        // Header Input Controls
        public string BdepIdText
        {
            get => _bdepIdText;
            set
            {
                _bdepIdText = value;
                OnPropertyChanged(nameof(BdepIdText));
            }
        }

        public string UidText
        {
            get => _uidText;
            set { _uidText = value; OnPropertyChanged(nameof(UidText)); }
        }

        public string LastBulkUploadText
        {
            get => _lastBulkUploadText;
            set { _lastBulkUploadText = value; OnPropertyChanged(nameof(LastBulkUploadText)); }
        }

        public Visibility LastBulkUploadVisibility
        {
            get => _lastBulkUploadVisibility;
            set { _lastBulkUploadVisibility = value; OnPropertyChanged(nameof(LastBulkUploadVisibility)); }
        }

        public string DataSizeText
        {
            get => _dataSizeText;
            set { _dataSizeText = value; OnPropertyChanged(nameof(DataSizeText)); }
        }

        public string ApproxTimeText
        {
            get => _approxTimeText;
            set { _approxTimeText = value; OnPropertyChanged(nameof(ApproxTimeText)); }
        }
        public string TotalMastersText
        {
            get => _totalMastersText;
            set { _totalMastersText = value; OnPropertyChanged(nameof(TotalMastersText)); }
        }
        public string TotalVouchersText
        {
            get => _totalVouchersText;
            set { _totalVouchersText = value; OnPropertyChanged(nameof(TotalVouchersText)); }
        }

        public string TablesToSyncText
        {
            get => _tablesToSyncText;
            set { _tablesToSyncText = value; OnPropertyChanged(nameof(TablesToSyncText)); }
        }

        public string InfoText1
        {
            get => _infoText1;
            set { _infoText1 = value; OnPropertyChanged(nameof(InfoText1)); }
        }

        public string InfoText2
        {
            get => _infoText2;
            set { _infoText2 = value; OnPropertyChanged(nameof(InfoText2)); }
        }

        public double InfoText2FontSize
        {
            get => _infoText2FontSize;
            set { _infoText2FontSize = value; OnPropertyChanged(nameof(InfoText2FontSize)); }
        }
        public string SubscriptionText
        {
            get => _subscriptionText;
            set { _subscriptionText = value; OnPropertyChanged(nameof(SubscriptionText)); }
        }
        // Available for other classes to access
        public bool EntryDone { get; set; }

        /// <summary>
        /// False after SetInputControls, true after successful validation and again after each
        /// upload attempt. Both commands need it to be true.
        /// </summary>
        public bool IsUploadEnabled
        {
            get => _isUploadEnabled;
            set
            {
                _isUploadEnabled = value;
                OnPropertyChanged(nameof(IsUploadEnabled));
            }
        }
        /// <summary>
        /// Read-only view of _processing with no change notification.
        /// </summary>
        public bool IsProcessing => _processing;
        public bool HasUID => _uid != 0;


        #endregion

        #region Popup Properties

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// The page is assigned before the popup opens, so the bound popup already has content when
        /// it shows. ClosePopup does the reverse and clears the page after closing.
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

        #endregion

        #region Commands

        /// <summary>
        /// Both commands use the same predicate: not processing and upload enabled.
        /// </summary>
        public ICommand StartUploadCommand { get; }
        public ICommand OldBulkUploadCommand { get; }
        #endregion

        #region Events

        /// <summary>
        /// RequestClose is raised by QuitRec and at the end of every upload attempt, including
        /// cancelled ones. RequestDeferredClose is raised only after data tied to another company
        /// has been deleted in ValidateBDEPID.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler RequestDeferredClose;
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here. SetInputControls needs _cProcess to exist first, and the commands
        /// are created last so their predicates see the final state of _processing.
        /// </summary>
        public FrmUploadMobileDataViewModel()
        {


            _csLoginService = CSLoginService.Instance;
            _cloudSyncService = new CloudSyncService(); 
            // A failure here is swallowed and leaves _cProcess null. Later dynamic calls on it
            // then throw inside SetInputControls' own try, so the counts show "0".
            try
            {
                _cProcess = BusyObj.createObject("BMExt.CProcessesWithEvents");
            }
            catch
            {

            }

            _processing = true;
            // Initialize defaults
            EntryDone = false;

            // Also sets IsUploadEnabled to false, so neither command can run until ValidateBDEPID
            // enables uploads.
            SetInputControls();

            if (CompSettings.EnableBDEP)
            {
                BdepIdText = "My BDEPID : " + CompSettings.BdepID;
            }
            else
            {
                BdepIdText = "My BDEPID : --- ";
            }

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Upload Bulk Data to Mobile App Server",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(ExecuteBackCommand)
                }

            };

            // Resets the display texts to their starting state after SetInputControls. InfoText
            // fields are cleared a second time here.
            UidText = "";
            LastBulkUploadText = "";
            LastBulkUploadVisibility = Visibility.Collapsed;
            InfoText1 = "";
            InfoText2 = "";
            InfoText2FontSize = 11d;
            _processing = false;

            // Each predicate is checked again on every CanExecute query, so it follows the current
            // values of _processing and _isUploadEnabled rather than those at construction.
            StartUploadCommand = new RelayCommand(_ => ExecuteUpload(), _ => !_processing && _isUploadEnabled);
            OldBulkUploadCommand = new RelayCommand(_ => ExecuteOldBulkUpload(),  _ => !_processing && _isUploadEnabled);

        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the header figures. Every COM read is wrapped so that any failure gives zero
        /// values instead of an exception from the constructor.
        /// </summary>
        private void SetInputControls()
        {

            SubscriptionText = "( " + CommonFnc.GetSubscriptionMsgStr() + ") ";

            try
            {
                // Dynamic late-bound calls. A null _cProcess or a missing method throws at runtime
                // and lands in the catch.
                TotalMastersText = _cProcess.GetTotalMastersCount().ToString();
                TotalVouchersText = _cProcess.GetTotalVchCount().ToString();
            }
            catch
            {
                TotalMastersText = "0";
                TotalVouchersText = "0";
            }


            dynamic compObj = null;
            try
            {
                // A short-lived COM object whose only job is to supply the table list and company
                // size. The finally block releases it whether or not these calls succeed.
                compObj = BusyObj.createObject("BMExt.COtherServices1");
                var list = compObj.GetTableColForBulkTableDump();
                TablesToSyncText = ((int)list.Count).ToString();
                // companySizeInBytes
                double _compSize = Math.Round(((double)compObj.GetCompanySizeforCurYr(GlobalVars.compCode) / 1048576), 2);

                // The byte count is divided by 1048576 (1024×1024) and rounded to two places, then
                // rounded again to a whole number. Math.Round rounds halves to the even number, so
                // 2.50 MB becomes 2 while 3.50 becomes 4. For example, 157286400 bytes gives
                // 150.00 and then 150 MB.
                _companySizeMB = (long)Math.Round(_compSize);
                DataSizeText = ((long)Math.Round(_compSize)).ToString() + " MB";

            }
            catch
            {
                TablesToSyncText = "0";
                _companySizeMB = 0;
                DataSizeText = "0 MB";
            }
            finally
            {
                if (compObj != null)
                {
                    BusyObj.releaseCom(ref compObj);
                }
            }

            // Needs _companySizeMB to be set first, including the zero set by the catch.
            ApproxTimeText = GetTimeCount(_companySizeMB);
            IsUploadEnabled = false;
            InfoText1 = "";
            InfoText2 = "";
        }


        /// <summary>
        /// Estimates minutes at 20 MB per minute, rounded to the even number at halves, and adds
        /// one minute when GlobalVars.provider is 1. For example, 150 MB gives 7.5, rounded to 8,
        /// and provider 1 makes it 9. 50 MB gives 2.5, rounded to 2. 0 MB gives 0 minutes, or 1
        /// with provider 1.
        /// </summary>
        private string GetTimeCount(long sizeMB)
        {
            long _valMin;

            if (GlobalVars.provider == 1) // Access Provider
            {
                _valMin = (long)Math.Round((sizeMB / 20.00)) + 1;
            }
            else
            {
                _valMin = (long)Math.Round((sizeMB / 20.00));
            }

            return "(Approx. Time" + " : " + _valMin.ToString() + " Min)";
        }
        /// <summary>
        /// Always returns 1. ExecuteOldBulkUpload uses it as the upload mode when the provider read
        /// before the upload is Access.
        /// </summary>
        private int BulkUploadModeStr2Type()
        {
            return 1;
        }

        /// <summary>
        /// Public entry point that must run before uploading. Returning true does not always mean
        /// uploads are enabled. If the BDEP ID is linked to another company and the user declines
        /// deletion or the password check fails, control reaches the final return true without
        /// setting _uid or enabling upload. The deletion path also returns true after raising
        /// RequestDeferredClose. Every exit after the wait cursor is set calls ClearAnimation
        /// first.
        /// </summary>
        public bool ValidateBDEPID()
        {
            string cfgBdepId = CompSettings.BdepID;
            // Without BDEP enabled and a non-blank ID, nothing is sent to the server.
            if (!CompSettings.EnableBDEP || string.IsNullOrWhiteSpace(cfgBdepId))
            {

                PopupService.Instance.ShowError(
                    "BDEP Not Enabled !",
                    "Please enable BDEP Configuration in the company.");
                return false;
            }

            // The wait cursor stays in place during the blocking server calls below, and
            // ClearAnimation removes it.
            Mouse.OverrideCursor = Cursors.Wait;
            InfoText1 = "Please wait while validating BDEP ID with BUSY Server !!!";
            InfoText2 = "";

            string msgToUser;
            bool pwdExpired, bdepIdNotFound, authFailed;
            string errMsg;
            // Perform Handshake
            _csLoginService.HandshakeForCloudSync(out msgToUser, out pwdExpired, out bdepIdNotFound, out authFailed, out errMsg,out _bucketName, out _awsAccessKey, out _awsSecretKey, out _region);

            // The handshake has already written the bucket name, keys and region into fields
            // through its out parameters. Only authFailed and bdepIdNotFound stop validation here;
            // pwdExpired and errMsg are not checked. The server message is shown only when it is
            // not blank.
            bool _success = true;
            if (authFailed)
            {
                _success = false;
                if (!string.IsNullOrWhiteSpace(msgToUser))
                {
                    PopupService.Instance.ShowInfo("Mobile App !", msgToUser);
                }
            }
            else if (bdepIdNotFound)
            {
                _success = false;
                if (!string.IsNullOrWhiteSpace(msgToUser))
                {
                    PopupService.Instance.ShowInfo("Mobile App !", msgToUser);
                }

            }

            if (!_success)
            {
                ClearAnimation();
                return false;
            }

            long uid;
            string serviceUrl;
            // Perform ValidateBDEPID for Mobile App
            bool bdepIdLinkedToOtherComp;
            string bdepIdAssocLinkedCompName;
            int csProvider = 0;
            int extProvider = 0;
            DateTime lastExportTime;
            int lastExportResult;
            // When this succeeds it supplies uid, service URL, provider code and last export time.
            // When it fails, bdepIdLinkedToOtherComp picks between the deletion offer and a plain
            // error showing errMsg.
            if (_csLoginService.ValidateBDEPIDForCloudSync(out uid, out serviceUrl, out errMsg, out bdepIdLinkedToOtherComp, out bdepIdAssocLinkedCompName, out csProvider, out lastExportTime, out lastExportResult, msgToUser: ""))
            {
                bool needDataDeletion = false;
                // CheckUID may change uid, serviceUrl and csProvider through ref, and sets
                // extProvider and needDataDeletion. If it returns false, validation ends and the
                // fields below keep their earlier values.
                if (_csLoginService.CheckUID(ref uid, ref serviceUrl, ref errMsg, ref needDataDeletion, ref csProvider, ref extProvider))
                {
                    // When the server asks for data deletion, the UID and URL are saved locally
                    // through COM and the company is then reloaded. An exception from the save is
                    // swallowed and does not stop validation.
                    if (needDataDeletion)
                    {
                        // Save UID and Cloud Service Details
                        string errStr = "";
                        bool isSuccess = false;
                        try
                        {
                            isSuccess = BusyObj.fi1.SaveCloudSyncUID(uid, serviceUrl, errStr);
                        } catch { 
                            isSuccess= false;    
                        }

                        string errStr2 = "";
                        BusyObj.comp.load(errStr2);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Error in Configuring !", "Some error occurs while configuring this BDEP ID on mobile server.");
                    ClearAnimation();
                    return false;
                }


                // Update Services
                _uid = uid;
                // The fields change only after both server checks pass, so a failed validation
                // leaves an earlier successful result in place.
                _serviceUrl = serviceUrl;
                _csProvider = csProvider;
                _extProvider = extProvider;



                string lastBulkUpldStr = "";
                // DateTime.MinValue means the server reported no previous export, and then only
                // the server label is built.
                if (lastExportTime != DateTime.MinValue)
                {
                    if (GlobalVars.DEBUG_MODE)
                    {
                        lastBulkUpldStr = "Last Bulk Upload: " + lastExportTime.ToString();
                    }
                    else
                    {
                        // Reads the digits after "csdata" in the service URL. A URL containing
                        // "/CSData12/" gives "Server: S12", and one with no digits there gives
                        // "Server: S".
                        string serverNo1 = GetServerNumberFromCSDATAURL(this._serviceUrl);
                        lastBulkUpldStr = "Last Bulk Upload: " + lastExportTime.ToString() + ", Server: S" + serverNo1;
                    }
                }
                else
                {
                    string serverNo = GetServerNumberFromCSDATAURL(this._serviceUrl);
                    lastBulkUpldStr = "Server: S" + serverNo;
                }



                // The only place in this method that enables the upload commands.
                IsUploadEnabled = true;
                // Debug mode shows the provider code and full URL, and puts the last upload time
                // on its own line. Otherwise the label is appended to UidText and
                // LastBulkUploadVisibility stays collapsed.
                if (GlobalVars.DEBUG_MODE)
                {
                    UidText = "Mobile App UID : " + _uid.ToString() + ",Mode: " + _csProvider.ToString() + " ,URL: " + _serviceUrl;
                    if (lastExportTime != DateTime.MinValue)
                    {
                        LastBulkUploadText = lastBulkUpldStr;
                        LastBulkUploadVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    UidText = "Mobile App UID : " + _uid.ToString() + ", " + lastBulkUpldStr;
                }


            }
            else
            {
                string errMessage = "";
                if (bdepIdLinkedToOtherComp)
                {
                    // The company name comes from the failed validation call, and the BDEP ID from
                    // company settings.
                    string msg = "Configured BDEP ID - '" + cfgBdepId + "' is already associated with different Company '" + bdepIdAssocLinkedCompName +
                        "'. Do you want to DELETE all previous uploaded data ?";

                    bool answer1 = PopupService.Instance.AskYesNo(
                        msg,
                        "Delete Prev. Data ?");

                    if (answer1)
                    {
                        // Check For Password
                        string _errStrMesg = "";
                        bool bdepPwdOK = false;
                        try
                        {
                            // Asks for the BDEP password through COM. An exception counts as a
                            // wrong password and falls through to the final return true.
                            bdepPwdOK = BusyObj.fi1.InputBDEPPwdForCloudSync(cfgBdepId, ref _errStrMesg);
                        } catch { }

                        if (bdepPwdOK)
                        {
                            // On success the window is asked to close after this method returns,
                            // and true is returned even though no UID was set.
                            if (_csLoginService.DeleteCloudSyncDataByBDEPID(cfgBdepId,_errStrMesg, ref errMessage))
                            {
                                PopupService.Instance.ShowInfo("Deleted !",
                                    "Mobile App data associated with BDEP ID - '" + cfgBdepId + "' has been deleted successfully from the server.");

                                RequestDeferredClose?.Invoke(this, EventArgs.Empty);
                                ClearAnimation();
                                return true;

                            }
                            PopupService.Instance.ShowError(
                                 "Error in Deleting !",
                                 "Mobile App data associated with BDEP ID - '" + cfgBdepId + "' cannot be deleted (" + errMessage + ").");
                            ClearAnimation();
                            return false;
                        }
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Error !", errMsg);
                    ClearAnimation();
                    return false;
                }
            }

            ClearAnimation();
            return true;
        }


        /// <summary>
        /// Public and meant to run after validation, since it sends _uid. It first asks
        /// CloudSyncService for a local status. Only when that returns true does it query the login
        /// server, which overwrites bulkStatus and both timestamps; that call's return value is not
        /// checked. If the local check returns false, the timestamps stay at DateTime.MinValue.
        /// </summary>
        public void ShowBulkUploadStatus()
        {
            InfoText2FontSize = 11;
            int bulkStatus = 0;
            DateTime lastBulkUploadedTime = DateTime.MinValue;
            DateTime lastDataUploadedTime = DateTime.MinValue;
            if (_cloudSyncService.CheckBulkUploadStatus(ref bulkStatus))
            {
                // Get the current status
                string _errStr = "";
                int bulkStatus1 = 0;
                string computerName = "";
                string localIP = "";
                string localExtIP = "";
                bool stillInProgress = false;


                _csLoginService.CheckBulkUploadStatusFromCSLoginServer(_uid, ref bulkStatus, ref _errStr, ref computerName, ref localIP, ref bulkStatus1, ref stillInProgress, ref localExtIP, ref lastBulkUploadedTime, ref lastDataUploadedTime);

            }

            // For the uploaded status the later of the two server timestamps is shown. If neither
            // was fetched, this prints DateTime.MinValue.
            if (bulkStatus == (int)CloudSyncService.BulkUploadStatus.Uploaded)
            {
                DateTime _lastSyncTime = (lastBulkUploadedTime > lastDataUploadedTime)
                                      ? lastBulkUploadedTime
                                      : lastDataUploadedTime;
                InfoText1 = "Last synced : " + _lastSyncTime.ToString("dd-MMM-yyyy hh:mm:ss tt");
                 
                InfoText2 = "";
            }
            else if (bulkStatus == (int)CloudSyncService.BulkUploadStatus.ErrorBulkUpload)
            {
                InfoText1 = "Data Sync Status : " + GetBulkUploadStatusStr(bulkStatus);
                InfoText2 =  "(Something went wrong. Contact support : +91-0000000000.)";
                // The smaller font makes room for the longer support message.
                InfoText2FontSize = 7;
            }
            else
            {
                // Unlisted status codes map to an empty string in GetBulkUploadStatusStr, so the
                // label ends after the colon.
                InfoText1 = "Data Sync Status : " + GetBulkUploadStatusStr(bulkStatus);
                InfoText2 = "";
            }

            // Always clears the cursor override, whatever branch ran.
            Mouse.OverrideCursor = null;
        }



        /// <summary>
        /// async void, so exceptions from the awaited work are not caught by a caller. The
        /// try/finally here is what always restores the UI. Checks run in this order: BLS expiry,
        /// server date (country 1 only), pending approval data (authorisation only), user
        /// confirmation, then server-side upload status. Any check that fails skips the upload but
        /// still reaches the finally block.
        /// </summary>
        private async void ExecuteUpload()
        {
            // Stops a second run if the command fires again before CanExecute is requeried.
            if (_processing) return;

            Mouse.OverrideCursor = Cursors.Wait;
            InfoText1 = "Please wait while preparing Upload to Mobile App Server ...";
            InfoText2 = "";
            _processing = true;
            IsUploadEnabled = false;

            bool okToContinue = true;

            try
            {
                string _errStr = "";
                DateTime _currSrv = DateTime.MinValue;

                bool blsExpired = false;
                try
                {
                    // A failed read of the COM property counts as not expired.
                    blsExpired = (bool)BusyObj.comp.BLSExpired;
                }
                catch { }

                if (blsExpired)
                {
                    okToContinue = false;
                    PopupService.Instance.ShowInfo("BLS Expired !", "Please Renew BLS to Upload Data to Mobile App Server.");
                }

                if (okToContinue && CompSettings.Country == 1)
                {
                    // Only for country code 1. A false return blocks the upload and shows the
                    // server's error text.
                    okToContinue = _csLoginService.GetCSLoginServerDate(ref _errStr, ref _currSrv);
                    if (!okToContinue)
                    {
                        PopupService.Instance.ShowInfo("Invalid Date !", _errStr);
                    }
                }

                if (okToContinue && CompSettings.EnableAuthorisation)
                {
                    string jsonStr = "";
                    string errStr = "";
                    // A true result means pending approval data was found. Answering Yes leaves
                    // okToContinue false and ends this attempt. Answering No lets the upload go
                    // ahead.
                    if (GetCloudSyncApprovalJSON(_uid.ToString(), _serviceUrl, out jsonStr, out errStr))
                    {
                        okToContinue = false;
                        if (!PopupService.Instance.AskYesNo(
                                "Approval/Rejection Data is pending for Synchronization. Do you want to sync data ?",
                                "Approval/Rejection Data Found !"))
                        {
                            okToContinue = true;
                        }

                    }
                    else
                    {
                        okToContinue = true;
                    }
                }

                bool bulkUploadFlagChnageFlag = false;
                if (okToContinue)
                {
                    okToContinue = PopupService.Instance.AskYesNo(
                            "Do you wish to start Bulk Data upload to Mobile App Server ?",
                            "Start Bulk Upload ?");
                    // Records only the user's Yes. The later status check can still cancel the
                    // upload while this flag stays true.
                    bulkUploadFlagChnageFlag = okToContinue;
                }
                if (okToContinue)
                {

                    int bulkUploadStatus = 0;
                    DateTime lastBulkUploadedTime = DateTime.MinValue;
                    DateTime lastDataUploadedTime = DateTime.MinValue;
                    string errStr = "", computerNameStr = "", localIPStr = "", localExtIP = ""; int busyInitialized = 0; bool stillInProgress = false;
                    // When the call returns false, the reported status decides. ToBeUploaded with
                    // stillInProgress asks whether to restart. ToBeUploaded without it shows an
                    // error naming the other computer. ErrorBulkUpload asks again, showing the
                    // stored error. Any other status proceeds. When the call returns true, only
                    // status 4 blocks the upload.
                    if (!_csLoginService.CheckBulkUploadStatusFromCSLoginServer(_uid, ref bulkUploadStatus, ref errStr, ref computerNameStr, ref localIPStr, ref busyInitialized, ref stillInProgress, ref localExtIP, ref lastBulkUploadedTime, ref lastDataUploadedTime))
                    {
                        okToContinue = false;
                        if (bulkUploadStatus == (int)CloudSyncService.BulkUploadStatus.ToBeUploaded)
                        {
                            if (stillInProgress)
                            {
                                okToContinue = PopupService.Instance.AskYesNo("It seems Bulk Upload was started before, but currently not responding. Do you wish to start Bulk Upload again ?", "Start Bulk Upload ?");
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Bulk Upload Not Started !", "Bulk Upload to Mobile App Server is already In-Progress at '" + @computerNameStr + "' computer.");
                            }
                        }
                        else if (bulkUploadStatus == (int)CloudSyncService.BulkUploadStatus.ErrorBulkUpload)
                        {
                            okToContinue = PopupService.Instance.AskYesNo("Last Bulk Upload was not completed due to - '" + errStr + "'. Do you wish to start the upload again ?", "Start Bulk Upload ?");
                        }
                        else
                        {
                            okToContinue = true;
                        }
                    }
                    else
                    {
                        if (bulkUploadStatus == 4)
                        {
                            PopupService.Instance.ShowInfo("Data Sync !", "Data upload is already in progress. Please wait for the current upload to finish before initiating a new one. Thank you for your patience.");
                            okToContinue = false;
                        }
                    }
                }
                // This runs whenever the user said yes to the start prompt, even if a later status
                // check cancelled the upload. The Access-only error rewrite below is decided from
                // the provider read before this change.
                int actualProvider = _csProvider;
                if (bulkUploadFlagChnageFlag)
                {
                    _csProvider = 4;
                }

                if (okToContinue)
                {
                    // A service URL containing "localhost", in any case, chooses the direct-upload
                    // wording. Any other host gets "submitted for processing" messages. A null URL
                    // counts as not local.
                    bool isLocalhost = _serviceUrl != null && _serviceUrl.IndexOf("localhost", StringComparison.OrdinalIgnoreCase) >= 0;
                    string uploadErrMsg = "";

                    // The ref argument writes into the captured local uploadErrMsg, which the
                    // dispatcher callback reads afterwards. ConfigureAwait(false) lets the
                    // continuation run on a pool thread, which is why UI work below goes through
                    // the Dispatcher.
                    System.Boolean uploadSuccess = await Task.Run(() =>
                        _cloudSyncService.PerformBulkUpload(_uid, _serviceUrl, _bucketName, _awsAccessKey, _awsSecretKey, _region, ref uploadErrMsg)).ConfigureAwait(false);

                    await Application.Current.Dispatcher.InvokeAsync(() => {
                        if (uploadSuccess)
                        {
                            if (!isLocalhost)
                            {
                                PopupService.Instance.ShowSuccess("Data Sync !",
                                "Data submitted for upload. Please allow some time for it to be processed and synced.");
                                // For a remote server, success only means the data was handed
                                // over, so the plain "uploaded" message is not shown.
                                return;
                            }
                            PopupService.Instance.ShowSuccess("Bulk Data Uploaded !!",
                            "All the data has been uploaded successfully to Mobile App Server.");
                        }
                        else
                        {
                            if (actualProvider == (int)GlobalVars.CloudSyncProvider.Access)
                            {
                                // The 2 GB message replaces the raw error only in debug mode and
                                // only for the Access provider read before the upload.
                                if (GlobalVars.DEBUG_MODE && uploadErrMsg != null && uploadErrMsg.Contains("Cannot open database"))
                                {
                                    uploadErrMsg = "Size of the data you are trying to upload may exceed the 2GB limit imposed by the Access database.";
                                }
                            }

                            // Turns uploadErrMsg into the user-facing superMsg. This path passes 1
                            // where ExecuteOldBulkUpload passes 0.
                            string superMsg = ""; CloudSyncService.RaiseCloudSyncError(ref uploadErrMsg, ref superMsg, 1);

                            string errTitle = !isLocalhost ? "Data Syncing Failed!" : "Data Not Uploaded !";
                            PopupService.Instance.ShowError(errTitle, superMsg);
                        }
                    });
                   
                }
            }
            finally
            {
                // Runs through the Dispatcher because, after ConfigureAwait(false), this block may
                // be on a pool thread while these properties and the cursor belong to the UI. It
                // runs after every attempt, even ones cancelled by a check, so the window is
                // always asked to close.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _processing = false;
                    InfoText1 = "";
                    InfoText2 = "";
                    IsUploadEnabled = true;
                    Mouse.OverrideCursor = null;
                    RequestClose?.Invoke(this, EventArgs.Empty);
                });
            }


        }

        /// <summary>
        /// Same checks and prompts as ExecuteUpload. The difference is the upload itself: it calls
        /// CloudSyncBulkUpload on a new COM object with an explicit mode, may reindex the database
        /// afterwards, and always uses the "Data Not Uploaded" wording whatever the host.
        /// </summary>
        private async void ExecuteOldBulkUpload()
        {
            if (_processing) return;

            Mouse.OverrideCursor = Cursors.Wait;
            InfoText1 = "Please wait while preparing Upload to Mobile App Server ...";
            InfoText2 = "";
            _processing = true;
            IsUploadEnabled = false;

            bool okToContinue = true;

            try
            {
                string _errStr = "";
                DateTime _currSrv = DateTime.MinValue;

                bool blsExpired = false;
                try
                {
                    blsExpired = (bool)BusyObj.comp.BLSExpired;
                }
                catch { }

                if (blsExpired)
                {
                    okToContinue = false;
                    PopupService.Instance.ShowInfo("BLS Expired !", "Please Renew BLS to Upload Data to Mobile App Server.");
                }

                if (okToContinue && CompSettings.Country == 1)
                {
                    okToContinue = _csLoginService.GetCSLoginServerDate(ref _errStr, ref _currSrv);
                    if (!okToContinue)
                    {
                        PopupService.Instance.ShowInfo("Invalid Date !", _errStr);
                    }
                }

                if (okToContinue && CompSettings.EnableAuthorisation)
                {
                    string jsonStr = "";
                    string errStr = "";
                    if (GetCloudSyncApprovalJSON(_uid.ToString(), _serviceUrl, out jsonStr, out errStr))
                    {
                        okToContinue = false;
                        if (!PopupService.Instance.AskYesNo(
                                "Approval/Rejection Data is pending for Synchronization. Do you want to sync data ?",
                                "Approval/Rejection Data Found !"))
                        {
                            okToContinue = true;
                        }

                    }
                    else
                    {
                        okToContinue = true;
                    }
                }

                bool bulkUploadFlagChnageFlag = false;
                if (okToContinue)
                {
                    okToContinue = PopupService.Instance.AskYesNo(
                            "Do you wish to start Bulk Data upload to Mobile App Server ?",
                            "Start Bulk Upload ?");
                    bulkUploadFlagChnageFlag = okToContinue;
                }
                if (okToContinue)
                {

                    int bulkUploadStatus = 0;
                    DateTime lastBulkUploadedTime = DateTime.MinValue;
                    DateTime lastDataUploadedTime = DateTime.MinValue;
                    string errStr = "", computerNameStr = "", localIPStr = "", localExtIP = ""; int busyInitialized = 0; bool stillInProgress = false;
                    if (!_csLoginService.CheckBulkUploadStatusFromCSLoginServer(_uid, ref bulkUploadStatus, ref errStr, ref computerNameStr, ref localIPStr, ref busyInitialized, ref stillInProgress, ref localExtIP, ref lastBulkUploadedTime, ref lastDataUploadedTime))
                    {
                        okToContinue = false;
                        if (bulkUploadStatus == (int)CloudSyncService.BulkUploadStatus.ToBeUploaded)
                        {
                            if (stillInProgress)
                            {
                                okToContinue = PopupService.Instance.AskYesNo("It seems Bulk Upload was started before, but currently not responding. Do you wish to start Bulk Upload again ?", "Start Bulk Upload ?");
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Bulk Upload Not Started !", "Bulk Upload to Mobile App Server is already In-Progress at '" + @computerNameStr + "' computer.");
                            }
                        }
                        else if (bulkUploadStatus == (int)CloudSyncService.BulkUploadStatus.ErrorBulkUpload)
                        {
                            okToContinue = PopupService.Instance.AskYesNo("Last Bulk Upload was not completed due to - '" + errStr + "'. Do you wish to start the upload again ?", "Start Bulk Upload ?");
                        }
                        else
                        {
                            okToContinue = true;
                        }
                    }
                    else
                    {
                        if (bulkUploadStatus == 4)
                        {
                            PopupService.Instance.ShowInfo("Data Sync !", "Data upload is already in progress. Please wait for the current upload to finish before initiating a new one. Thank you for your patience.");
                            okToContinue = false;
                        }
                    }
                }
                // This runs whenever the user said yes to the start prompt, even if a later status
                // check cancelled the upload. The upload mode below is picked from the provider
                // read before this change.
                int actualProvider = _csProvider;
                if (bulkUploadFlagChnageFlag)
                {
                    _csProvider = 4;
                }

                if (okToContinue)
                {
                    int capturedBulkUploadMode;
                    string uploadErrMsg = "";
                    // The mode comes from the provider read before it was overwritten with 4.
                    // Access uses BulkUploadModeStr2Type, and every other provider uses
                    // FullDataDump.
                    if (actualProvider == (int)GlobalVars.CloudSyncProvider.Access)
                    {
                        capturedBulkUploadMode = BulkUploadModeStr2Type();
                    }
                    else
                    {
                        capturedBulkUploadMode = (int)GlobalVars.CloudSyncDBUploadMode.FullDataDump;
                    }

                    System.Boolean uploadSuccess = await Task.Run(() =>
                    {
                        try
                        {
                            // A separate COM instance created inside the worker delegate,
                            // independent of _cProcess.
                            dynamic dynComp = BusyObj.createObject("BMExt.CProcessesWithEvents");

                            bool isSuccess = dynComp.CloudSyncBulkUpload(_uid, _serviceUrl, capturedBulkUploadMode, ref uploadErrMsg, "", _bucketName, _awsAccessKey, _awsSecretKey, _region);

                            // Reindexing runs only after a successful upload and only when
                            // CloudSyncService says it is needed. Each Dispatcher.Invoke blocks
                            // the worker until the UI text has been updated.
                            if (isSuccess && _cloudSyncService.ShouldReindexDb())
                            {
                                // Update Message on UI Thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    InfoText1 = "ReIndexing Database...";
                                });

                                dynComp.ReIndexingDB();

                                // Reset Message on UI Thread
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    InfoText1 = "";
                                });
                            }
                            return isSuccess;
                        }
                        catch (Exception ex)
                        {
                            // Any exception, from creating the object, uploading or reindexing,
                            // becomes a false result with its message as the error text.
                            uploadErrMsg = ex.Message;
                            return false;
                        }
                    }).ConfigureAwait(false);

                    await Application.Current.Dispatcher.InvokeAsync(() => {
                        if (uploadSuccess)
                        {
                            PopupService.Instance.ShowSuccess("Bulk Data Uploaded !!",
                            "All the data has been uploaded successfully to Mobile App Server.");
                        }
                        else
                        {
                            if (actualProvider == (int)GlobalVars.CloudSyncProvider.Access)
                            {
                                // Checks CrossCutting.Constants.DevEnv.DEBUG_MODE, while
                                // ExecuteUpload checks GlobalVars.DEBUG_MODE.
                                if (CrossCutting.Constants.DevEnv.DEBUG_MODE && uploadErrMsg != null && uploadErrMsg.Contains("Cannot open database"))
                                {
                                    uploadErrMsg = "Size of the data you are trying to upload may exceed the 2GB limit imposed by the Access database.";
                                }
                            }

                            string superMsg = ""; CloudSyncService.RaiseCloudSyncError(ref uploadErrMsg, ref superMsg,0);

                            PopupService.Instance.ShowError("Data Not Uploaded !", superMsg);
                        }
                    });

                }
            }
            finally
            {
                // As in ExecuteUpload, this always restores the UI on the dispatcher and asks the
                // window to close.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _processing = false;
                    InfoText1 = "";
                    InfoText2 = "";
                    IsUploadEnabled = true;
                    Mouse.OverrideCursor = null;
                    RequestClose?.Invoke(this, EventArgs.Empty);
                });
            }


        }

        /// <summary>
        /// Does nothing while an upload or setup is in progress, so the back command cannot close
        /// the window during an upload.
        /// </summary>
        public void QuitRec()
        {
            if (!_processing)
            {
                EntryDone = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Codes 0 and 1 both read "Pending". Code 4, "Under process", is also the status the
        /// upload methods treat as an upload already running. Unknown codes give an empty string.
        /// </summary>
        private string GetBulkUploadStatusStr(int bulkStatus)
        {
            switch (bulkStatus)
            {
                case 0:
                    return "Pending";
                case 1:
                    return "Pending"; // "Data to be uploaded"
                case 2:
                    return "Live";
                case 3:
                    return "Error";
                case 4:
                    return "Under process";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Finds the first "csdata" in any case and returns the first run of digits after it.
        /// Non-digits before the digits start are skipped. For example, "x/CSData07/y" gives "07",
        /// "x/csdata/a5b" gives "5", and a URL without digits after it gives "". The URL must not
        /// be null, because IndexOf is called on it directly.
        /// </summary>
        private string GetServerNumberFromCSDATAURL(string url)
        {
            // If URL Does NOT Have CSData or Just Csdata/, then Return Empty 
            int i = url.IndexOf("csdata", StringComparison.OrdinalIgnoreCase);
            if (i >= 0)
            {
                // Extract digits after "CSData"
                string numberText = "";
                bool foundDigits = false;

                for (int j = i + "csdata".Length; j < url.Length; j++)
                {
                    if (char.IsDigit(url[j]))
                    {
                        numberText += url[j];
                        foundDigits = true;
                    }
                    else if (foundDigits)
                    {
                        // Stop at first non-digit after digits begin (like '/')
                        return numberText;
                    }
                }

                // Return the extracted number if found
                if (foundDigits)
                    return numberText;
            }

            return "";
        }
        /// <summary>
        /// Sends a GET to the service URL with the SC and UID headers. It returns true, with the
        /// body in jsonStr, only for status 200 with a body that is not blank, not "F" and has no
        /// "status":"error" pair. Every other outcome returns false, so the caller treats a network
        /// failure the same as "no pending data". errStr holds the failure text, but neither caller
        /// reads it.
        /// </summary>
        private bool GetCloudSyncApprovalJSON(string uid, string serviceUrl, out string jsonStr, out string errStr)
        {
            jsonStr = "";
            errStr = "";

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceUrl);
                request.Method = "GET";
                request.Headers.Add("SC", "4004");
                request.Headers.Add("UID", uid);

                // HttpWebRequest throws WebException for error status codes, so only success codes
                // other than 200 reach the check below.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        errStr = "HTTP status: " + (int)response.StatusCode;
                        return false;
                    }

                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = reader.ReadToEnd();

                        // A blank body or a lone "F", with spaces trimmed, means nothing is
                        // pending.
                        if (string.IsNullOrWhiteSpace(result) || result.Trim() == "F")
                            return false;

                        // A case-insensitive regex allows spaces around the colon, so both
                        // {"status":"error"} and { "Status" : "ERROR" } count as no data.
                        try
                        {
                            // Check for the "status":"error" pattern in JSON
                            if (System.Text.RegularExpressions.Regex.IsMatch(result, "\"status\"\\s*:\\s*\"error\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                                return false;
                        }
                        catch
                        {
                            return false;
                        }

                        jsonStr = result;
                        return true;
                    }
                }
            }
            catch (WebException webEx)
            {
                // For HTTP error responses the server's body becomes errStr. When there is no
                // response or it cannot be read, the exception message is used.
                var resp = webEx.Response as HttpWebResponse;
                if (resp != null)
                {
                    try
                    {
                        using (var reader = new StreamReader(resp.GetResponseStream()))
                        {
                            errStr = reader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        errStr = webEx.Message;
                    }
                }
                else
                {
                    errStr = webEx.Message;
                }
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }

            return false;
        }
        /// <summary>
        /// Resets the info texts and cursor that ValidateBDEPID sets at its start.
        /// </summary>
        private void ClearAnimation()
        {
            InfoText1 = "";
            InfoText2 = "";
            Mouse.OverrideCursor = null;
        }


        #endregion

        #region Top Bar Related Methods

        private void ExecuteBackCommand(object obj)
        {
            QuitRec();
        }

        #endregion
        /// <summary>
        /// Lets outside code block both commands and QuitRec. No change notification is raised, so
        /// bound views are not told about the change.
        /// </summary>
        public void SetProcessingState(bool processing)
        {
            _processing = processing;
        }
        /// <summary>
        /// Releases only _cProcess. Exceptions from the release are swallowed, and setting the
        /// field to null makes a second call do nothing.
        /// </summary>
        public void Cleanup()
        {
            if (_cProcess != null)
            {
                try
                {
                    Marshal.ReleaseComObject(_cProcess);
                }
                catch { }
                _cProcess = null;
            }
        }

    }
}
