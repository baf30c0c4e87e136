/*
 * Drives a WPF window that shows cloud-sync status and starts an incremental upload of data to a
 * mobile app server. A caller either passes in already validated account data through
 * SetPreValidatedData, or calls Initialize, which validates the BDEP ID through CSLoginService
 * before GetData reads the bulk-upload status from the CloudSyncStatus table and the record counts
 * from the repository. The Upload command runs IncrementalSyncService on a background thread,
 * sends its progress to the bound properties through the dispatcher, and raises RequestClose when
 * the window should shut. The fields _uid, _serviceUrl and _extProvider carry state from
 * validation to upload, and _processing holds off Back and Upload while work is running.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Heimdall;
using Controller;
using Controller.Constants;
using Controller.BusyObjects;
using Controller.Helpers;
using Controller.Registry;
using System.Threading;

namespace Presentation.ViewModels
{
    public class FrmUploadMobileDataIncrSummaryViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fields
        /// <summary>
        /// Source of the master and voucher counts shown by GetData; it is resolved once in the
        /// constructor from ServiceRegistry.
        /// </summary>
        private readonly ICloudSyncRepository _repository;
        private readonly IncrementalSyncService _incrementalSyncService;
        /// <summary>
        /// Exists only while an upload runs: ExecuteUploadCommand creates it, and its finally block
        /// disposes it and sets it back to null, so RequestAbort does nothing outside an upload.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// A value of zero makes Initialize run ValidateBDEPID; a non-zero value set earlier by
        /// SetUIDAndServiceURL skips that step.
        /// </summary>
        private long _uid;
        private string _serviceUrl;
        private string _lastIncrUploadDate;
        /// <summary>
        /// Filled by reference by both CSLoginService calls in ValidateBDEPID, or set directly by
        /// the two setter methods.
        /// </summary>
        private int _extProvider;
        /// <summary>
        /// Plain flag with no change notification, read by CanExecuteUpload and ExecuteBackCommand;
        /// IsProcessing is the bound copy the view sees.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Set only by SetPreValidatedData; when true, Initialize skips validation and loading, and
        /// the upload runs without asking for confirmation.
        /// </summary>
        private bool _dataPreValidated; // Flag to track if data was pre-validated
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region Properties

        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _bDEPID;
        public string BDEPID
        {
            get => _bDEPID;
            set { _bDEPID = value; OnPropertyChanged(nameof(BDEPID)); }
        }

        private string _uIDText;
        public string UIDText
        {
            get => _uIDText;
            set { _uIDText = value; OnPropertyChanged(nameof(UIDText)); }
        }

        private string _bulkUploadStatus;
        public string BulkUploadStatus
        {
            get => _bulkUploadStatus;
            set { _bulkUploadStatus = value; OnPropertyChanged(nameof(BulkUploadStatus)); }
        }

        private string _lastIncremental;
        public string LastIncremental
        {
            get => _lastIncremental;
            set { _lastIncremental = value; OnPropertyChanged(nameof(LastIncremental)); }
        }

        private string _subscriptionMessage;
        public string SubscriptionMessage
        {
            get => _subscriptionMessage;
            set { _subscriptionMessage = value; OnPropertyChanged(nameof(SubscriptionMessage)); }
        }

        private string _masterCount;
        public string MasterCount
        {
            get => _masterCount;
            set { _masterCount = value; OnPropertyChanged(nameof(MasterCount)); }
        }

        private string _transactionCount;
        public string TransactionCount
        {
            get => _transactionCount;
            set { _transactionCount = value; OnPropertyChanged(nameof(TransactionCount)); }
        }

        private string _progressMessage;
        public string ProgressMessage
        {
            get => _progressMessage;
            set { _progressMessage = value; OnPropertyChanged(nameof(ProgressMessage)); }
        }

        private double _progressPercentage;
        public double ProgressPercentage
        {
            get => _progressPercentage;
            set { _progressPercentage = value; OnPropertyChanged(nameof(ProgressPercentage)); }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get => _isProcessing;
            set { _isProcessing = value; OnPropertyChanged(nameof(IsProcessing)); }
        }

        private bool _isUploadEnabled;
        public bool IsUploadEnabled
        {
            get => _isUploadEnabled;
            set { _isUploadEnabled = value; OnPropertyChanged(nameof(IsUploadEnabled)); }
        }

        private bool _showDetailedButtonVisible;
        public bool ShowDetailedButtonVisible
        {
            get => _showDetailedButtonVisible;
            set { _showDetailedButtonVisible = value; OnPropertyChanged(nameof(ShowDetailedButtonVisible)); }
        }

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        private System.Windows.Controls.Page _currentPopupPage;
        public System.Windows.Controls.Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// The page is assigned before the popup opens, so the view has content to show as soon as
        /// IsPopupOpen turns true.
        /// </summary>
        public void OpenPopup(System.Windows.Controls.Page page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            // The popup is closed before the page is cleared, so an open popup never shows an
            // empty page.
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        #endregion

        #region Commands

        public ICommand UploadCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand ShowDetailedCommand { get; }

        #endregion

        #region Events

        public event EventHandler RequestClose;

        #endregion

        #region Constructor

        public FrmUploadMobileDataIncrSummaryViewModel()
        {
            _repository = ServiceRegistry.Resolve<ICloudSyncRepository>();
            _incrementalSyncService = new IncrementalSyncService();

            // The detailed-view button is visible only when GlobalVars.DEBUG_MODE is set.
            ShowDetailedButtonVisible = GlobalVars.DEBUG_MODE;

            UploadCommand = new RelayCommand(ExecuteUploadCommand, CanExecuteUpload);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            ShowDetailedCommand = new RelayCommand(ExecuteShowDetailedCommand);
            // The top bar's back arrow is bound to the same BackCommand instance, so it follows
            // the same _processing guard as the window's own Back button.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Sync Data",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = BackCommand
                }
            };
            BDEPID = "BDEP ID : " + CompSettings.BdepID;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false after showing an error popup in each failure case, so callers only need to
        /// stop on false. On success it stores the UID and service URL for the upload and fills
        /// UIDText, SubscriptionMessage and, when the date counts as non-zero, LastIncremental.
        /// </summary>
        public bool ValidateBDEPID()
        {
            var service = CSLoginService.Instance;

            // BDEP must be enabled and have a non-blank ID before any server call is made.
            if (!CompSettings.EnableBDEP || string.IsNullOrWhiteSpace(CompSettings.BdepID))
            {
                PopupService.Instance.ShowError("BDEP Not Enabled", "Please enable BDEP Configuration in the company.");
                return false;
            }

            try
            {
                var retMsg = "";
                long uid = 0;
                var url = "";
                var bls_check = false;
                var csp = "";
                var tx_id = 0;
                var activation_dt = DateTime.MinValue;
                var expiry_dt = DateTime.MinValue;

                // Besides the UID and URL, this call writes straight into the _extProvider field
                // through its ref argument, and that value is then passed on to CheckUID.
                if (!service.ValidateBDEPIDForCloudSync(ref uid,ref url,  ref retMsg, ref bls_check,ref csp,ref tx_id,
                    ref activation_dt,ref expiry_dt ,ref _extProvider,""))
                {
                    PopupService.Instance.ShowError("BDEP Validation Failed", retMsg);
                    return false;
                }

                bool retStatus1 = false;
                // A false return and a false retStatus1 both lead to the same popup, so the user
                // sees one message whichever check failed.
                if(!service.CheckUID(ref uid, ref url, ref retMsg, ref retStatus1, ref tx_id, ref _extProvider))
                {
                   
                    PopupService.Instance.ShowError("Error in Configuring", "Some error occurs while configuring this BDEP ID on mobile server.");
                    return false;
                }
                if(retStatus1 == false)
                {
                

                    PopupService.Instance.ShowError("Error in Configuring", "Some error occurs while configuring this BDEP ID on mobile server.");
                    return false;
                }

                _uid = uid; _serviceUrl = url;

                // The "last incremental" text comes from expiry_dt as returned by the validation
                // call. If that value stays DateTime.MinValue, FormatDate gives "01-Jan-0001",
                // which parses to year 1, so IsZeroDate returns true and LastIncremental is not
                // set.
                _lastIncrUploadDate = FormatDate(expiry_dt);
                UIDText = $"UID : {_uid}"; // Update UID display immediately
                SubscriptionMessage = $"( {CommonFnc.GetSubscriptionMsgStr()} )";
                if (!IsZeroDate(_lastIncrUploadDate))
                {
                    try
                    {
                        if (GlobalVars.DEBUG_MODE)
                        {
                            LastIncremental = $"Last Incremental : {_lastIncrUploadDate}";
                        }
                        else
                        {
                            // For example, a URL ending in "csdata1557" gives "Last Incremental :
                            // <date>, Server : S1557". A URL without "csdata" gives an empty
                            // number, leaving just "S". A null URL makes IndexOf throw, and the
                            // catch below falls back to the date alone.
                            string serverNumber = GetServerNumberFromCSDATAURL(_serviceUrl);
                            LastIncremental = $"Last Incremental : {_lastIncrUploadDate}, Server : S{serverNumber}";
                        }
                    }
                    catch
                    {
                        LastIncremental = $"Last Incremental : {_lastIncrUploadDate}";
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error validating BDEP", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the connection details without any validation. A non-zero uid here makes Initialize
        /// skip ValidateBDEPID and go straight to GetData.
        /// </summary>
        public void SetUIDAndServiceURL(long uid, string serviceUrl, int extProvider = 0)
        {
            _uid = uid;
            _serviceUrl = serviceUrl;
            _extProvider = extProvider;
            UIDText = $"UID : {_uid}"; // Update UID display immediately
        }

        /// <summary>
        /// Fills everything that Initialize would otherwise load, and marks the data as
        /// pre-validated so Initialize returns at once and the upload skips its confirmation
        /// prompt.
        /// </summary>
        public void SetPreValidatedData(long uid, string serviceUrl, int extProvider, int bulkStatus, DateTime bulkDateTime, int masterCount, int voucherCount)
        {
            _uid = uid;
            _serviceUrl = serviceUrl;
            _extProvider = extProvider;
            _dataPreValidated = true; // Mark that data has been pre-validated
            UIDText = $"UID : {_uid}";

            // Apply bulk status info immediately
            if (bulkStatus == 3) // failed
            {
                // Only status 2 (completed) enables upload. Codes other than 0 to 3 leave
                // BulkUploadStatus and IsUploadEnabled as they were.
                BulkUploadStatus = "Bulk Upload Status : Failed";
                IsUploadEnabled = false;
            }
            else if (bulkStatus == 0) // not uploaded
            {
                BulkUploadStatus = "Bulk Upload Status : Pending";
                IsUploadEnabled = false;
            }
            else if (bulkStatus == 2) // completed
            {
                BulkUploadStatus = "Bulk Upload Status : Completed";
                IsUploadEnabled = true;
            }
            else if (bulkStatus == 1) // started
            {
                BulkUploadStatus = "Bulk Upload Status : Started";
                IsUploadEnabled = false;
            }

            // DateTime.MinValue stands for "no date" here, so no date suffix is added for it.
            if (bulkDateTime != DateTime.MinValue)
            {
                BulkUploadStatus += ", Date : " + FormatDate(bulkDateTime);
            }

            MasterCount = masterCount.ToString();
            TransactionCount = voucherCount.ToString();
        }

        public void Initialize()
        {
            // _processing is set for the duration so Back and Upload stay blocked while validation
            // and loading run on the calling thread.
            _processing = true;

            // Skip validation if data was pre-validated
            if (_dataPreValidated)
            {
                // Data already set via SetPreValidatedData, just initialize
                _processing = false;
                return;
            }

            // Validation runs only when no UID has been supplied yet. When it fails, the counts
            // and status stay unloaded.
            if (_uid == 0)
                if (!ValidateBDEPID())
                {
                    _processing = false;
                    return; // Validation failed
                }
            GetData(); // Populates Bulk Status, Counts, etc.

            _processing = false;
        }

        /// <summary>
        /// Maps the CloudSyncStatus row to the status text and the upload-enabled flag, then loads
        /// the counts. Any exception, including one from the repository counts, replaces all of
        /// these with an error text, "0" counts and upload disabled.
        /// </summary>
        public void GetData()
        {
            _processing = true;
            try
            {
                // Fetch Cloud Sync Status
                string sql = "Select * from CloudSyncStatus";
                // An empty table or a null recordset gives "Not Uploaded", which differs from the
                // "Pending" shown for a stored status of 0.
                dynamic rst = BusyObj.os.GetRecordset(sql);
                if (rst != null && rst.RecordCount > 0)
                {
                    // GetFieldValue returns 0 when the field is missing or cannot be converted, so
                    // an unreadable status shows as "Pending".
                    int bulkStatus = GetFieldValue(rst, "BulkStatus");
                    DateTime? bulkDate = GetFieldValueDate(rst, "BulkDateTime");

                    if (bulkStatus == 3) // failed
                    {
                        BulkUploadStatus = "Bulk Upload Status : Failed";
                        IsUploadEnabled = false;
                    }
                    else if (bulkStatus == 0) // not uploaded
                    {
                        BulkUploadStatus = "Bulk Upload Status : Pending";
                        IsUploadEnabled = false;
                    }
                    else if (bulkStatus == 2) // completed
                    {
                        BulkUploadStatus = "Bulk Upload Status : Completed";
                        IsUploadEnabled = true;
                    }
                    else if (bulkStatus == 1) // started
                    {
                        BulkUploadStatus = "Bulk Upload Status : Started";
                        IsUploadEnabled = false;
                    }

                    if (bulkDate != null)
                    {
                        BulkUploadStatus += ", Date : " + FormatDate((DateTime)bulkDate);
                    }
                }
                else
                {
                    BulkUploadStatus = "Bulk Upload Status : Not Uploaded";
                    IsUploadEnabled = false;
                }

                // Fetch Counts
                int masterCount = _repository.CountMasterRecords();
                MasterCount = masterCount.ToString();

                int voucherCount = _repository.CountVoucherRecords();
                TransactionCount = voucherCount.ToString();
            }
            catch (Exception)
            {
                BulkUploadStatus = "Error loading status";
                MasterCount = "0";
                TransactionCount = "0";
                IsUploadEnabled = false;
            }
            _processing = false;
        }

        #endregion

        #region Command Implementations

        /// <summary>
        /// Async void command handler. Every exit path, including the early returns for an expired
        /// BLS and a declined confirmation, passes through the finally block, which clears the busy
        /// flags, re-enables upload and disposes the cancellation source.
        /// </summary>
        private async void ExecuteUploadCommand(object obj)
        {
            _processing = true;
            IsProcessing = true;
            IsUploadEnabled = false;

            try
            {
                // Check if BLS is expired
                bool blsExpired = false;
                // If reading BLSExpired fails, the upload goes ahead as if the BLS were not
                // expired.
                try
                {
                    blsExpired = (bool)BusyObj.comp.BLSExpired;
                }
                catch { blsExpired = false; /* Ignore if value missing */ }

                if (blsExpired)
                {
                    PopupService.Instance.ShowError("BLS Expired !",
                        "Please Renew BLS to Upload Data to Mobile App Server.");

                    _processing = false;
                    IsProcessing = false;
                    IsUploadEnabled = true;
                    return;
                }

                // Confirm with user (only if not pre-validated - auto-upload doesn't need confirmation)
                if (!_dataPreValidated &&
                    !PopupService.Instance.AskYesNo(
                        "Do you wish to start the process of uploading data to Mobile App Server ?",
                        "Start Data Upload ?"))
                {
                    // Pre-validated runs short-circuit the && and never reach the question; only a
                    // user's "No" leads here.
                    _processing = false;
                    IsProcessing = false;
                    IsUploadEnabled = true;
                    return;
                }

                ProgressMessage = "Uploading Started...";
                ProgressPercentage = 0;

                _cancellationTokenSource = new CancellationTokenSource();
                // The service is given a yes/no prompt it can use to confirm stopping. The
                // progress handler is attached only for this run and detached after the background
                // work returns.
                _incrementalSyncService.OnAbortRequested = () => PopupService.Instance.AskYesNo("Do you want to stop syncing process ?", "Stop Syncing !");
                _incrementalSyncService.UpdateCloudSyncProgress += OnUploadProgress;

                bool result = false;
                string errMsg = "";
                bool msgToBeShown = true;

                // Run upload in background thread
                await Task.Run(() =>
                {
                    // errMsg, msgToBeShown and result are captured locals, so their values set on
                    // the background thread can be read once the await completes.
                    result = _incrementalSyncService.UploadMobileDataIncr(
                        _uid, _serviceUrl, ref errMsg, ref msgToBeShown, _cancellationTokenSource.Token);
                }).ConfigureAwait(false);

                // ConfigureAwait(false) means the code from here on may run on a thread-pool
                // thread, which is why the UI updates below go through Dispatcher.Invoke.
                _incrementalSyncService.UpdateCloudSyncProgress -= OnUploadProgress;

                // Update UI on main thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // On success, a pre-validated run closes the window at once, while a
                    // user-started run waits for the success popup's OK before raising
                    // RequestClose.
                    if (result)
                    {
                        ProgressMessage = "Uploading Completed...";
                        
                        // If pre-validated (auto-upload), close window directly
                        if (_dataPreValidated)
                        {
                            // Close the upload summary window directly
                            RequestClose?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            // Show success popup with close callback
                            PopupService.Instance.ShowSuccess("Data Uploaded !!",
                                "All the data has been uploaded successfully to Mobile App Server.",
                                () =>
                                {
                                    // Close the upload summary window after user clicks OK
                                    RequestClose?.Invoke(this, EventArgs.Empty);
                                });
                        }
                    }
                    else
                    {
                        // The error popup appears only when the service both allows it and
                        // supplies a message. Either way, the status and counts are reloaded so
                        // the screen reflects what the server recorded.
                        if (msgToBeShown && !string.IsNullOrEmpty(errMsg))
                        {
                            PopupService.Instance.ShowError("Data Not Uploaded !!", errMsg,
                                () =>
                                {
                                    // Close window after user clicks OK
                                    ExecuteBackCommand(null);
                                });
                        }
                        ProgressMessage = "Uploading Failed...";
                        GetData(); // Re-fetch status
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions from the checks or from the background upload arrive here. The
                // popup's OK goes through ExecuteBackCommand, so the close happens only if
                // _processing has been cleared by then.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgressMessage = "Upload Error";
                    PopupService.Instance.ShowError("Upload Error", ex.Message,
                        () => { ExecuteBackCommand(null); }); // Close window after user clicks OK
                    GetData(); // Re-fetch
                });
            }
            finally
            {
                // Runs after the dispatcher work above has finished, so these values are the final
                // state whichever branch ran, and IsUploadEnabled ends true even after GetData has
                // set it false.
                _processing = false;
                IsProcessing = false;
                IsUploadEnabled = true; // Re-enable for retry
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Called from the sync service, possibly off the UI thread, so the update is marshalled
        /// through the dispatcher. ProgressPercentage is a fraction: current 25 of total 100 gives
        /// 0.25, and a total of 0 gives 0 instead of dividing by zero.
        /// </summary>
        private void OnUploadProgress(int current, int total, string message)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                string msg = message != "" ? message : "";
                // For message "Masters", current 3 and total 10, the text is "Masters 3/10".
                ProgressMessage = msg + " " + current.ToString() + "/" + total.ToString();
                ProgressPercentage = total > 0 ? ((double)current / total) : 0;
            });
        }

        /// <summary>
        /// Request abort of the current upload operation.
        /// </summary>
        public void RequestAbort()
        {
            // Cancelling sets only the token passed into UploadMobileDataIncr; how soon the upload
            // stops depends on how the service checks that token.
            if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
        }

        private bool CanExecuteUpload(object obj)
        {
            // Requires both that no work is running and that the last status load or upload left
            // upload enabled.
            return !_processing && IsUploadEnabled;
        }

        private void ExecuteBackCommand(object obj)
        {
            // Back is ignored while validation, loading or an upload is running, so RequestClose
            // cannot be raised mid-operation.
            if (!_processing)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ExecuteShowDetailedCommand(object obj)
        {
            PopupService.Instance.ShowError("Not Implemented", "Detailed view not yet implemented.");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Treats a date string as missing when it is empty, holds an all-zero day-month-year
        /// pattern, does not parse, or parses to year 1900 or earlier. For example, "01-Jan-0001"
        /// counts as zero and "15-Mar-2024" does not, assuming it parses under the current culture.
        /// </summary>
        private bool IsZeroDate(string dateStr)
        {
            if (string.IsNullOrEmpty(dateStr)) return true;
            if (dateStr.Contains("00-00-0000") || dateStr.Contains("00/00/0000")) return true;

            // An unparsable or very old date counts as zero
            if (DateTime.TryParse(dateStr, out DateTime dt))
            {
                if (dt == DateTime.MinValue || dt.Year <= 1900) return true;
                return false;
            }
            return true;
        }

        private string FormatDate(DateTime dt)
        {
            // Gives day, abbreviated month and four-digit year, e.g. "05-Jan-2024"; the month name
            // follows the current culture.
            return dt.ToString("dd-MMM-yyyy");
        }

        /// <summary>
        /// Any failure, such as a missing field, a null value or a value that cannot be converted,
        /// comes back as 0.
        /// </summary>
        private int GetFieldValue(dynamic rst, string fieldName)
        {
            try
            {
                var val = BusyObj.os.GetFldVal(rst.Fields[fieldName].Value);
                if (val == null) return 0;
                return Convert.ToInt32(val);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Accepts either a DateTime value or text that DateTime.TryParse understands; null,
        /// unparsable text and any exception all return null, so GetData adds no date suffix.
        /// </summary>
        private DateTime? GetFieldValueDate(dynamic rst, string fieldName)
        {
            try
            {
                var val = BusyObj.os.GetFldVal(rst.Fields[fieldName].Value);
                if (val == null) return null;
                if (val is DateTime) return (DateTime)val;
                if (DateTime.TryParse(val.ToString(), out DateTime d)) return d;
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Extracts server number from URL containing "csdata" prefix.
        /// Example: ".../csdata1557" -> "1557"
        /// </summary>
        private string GetServerNumberFromCSDATAURL(string url)
        {
            // The match ignores case. Digits are collected from just after "csdata", skipping any
            // non-digits before the first digit and stopping at the first non-digit after one. For
            // example, ".../CSDATA-12x3" gives "12", and a URL with no digits after the marker
            // gives "".
            int idx = url.IndexOf("csdata", StringComparison.OrdinalIgnoreCase);
            if (idx >= 0)
            {
                string val = "";
                bool digitFound = false;
                for (int i = idx + "csdata".Length; i < url.Length; i++)
                {
                    if (char.IsDigit(url[i]))
                    {
                        val += url[i];
                        digitFound = true;
                    }
                    else if (digitFound)
                    {
                        break; // Stop at first non-digit after we found digits
                    }
                }
                if (digitFound)
                {
                    return val;
                }
            }
            return "";
        }

        #endregion

        #region IDataErrorInfo Implementation
        /// <summary>
        /// Returning null from both members reports no validation error for the object or for any
        /// property.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;
        #endregion
    }
}
