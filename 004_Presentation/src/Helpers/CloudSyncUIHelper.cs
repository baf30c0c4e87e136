/*
 * Runs the cloud sync screens that open around company close and voucher review.
 * InitializeCloudSyncDelegates must run first so that CompanyService calls
 * PerformCloudSyncBeforeClose. That method may open the cloud voucher import form and then the
 * incremental upload summary, feeding each the uid and service URL filled in by its validation
 * calls. The same-series reconcile check reads CompSettings and the repository's voucher reconcile
 * flag, and BlockIfReconcileInProgress uses that check to stop voucher edits.
 * ShowSameSeriesReconcileForm picks its popups by a numeric source code and reports completion
 * through an optional onClose callback.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Services;
using Controller.Registry;
using Presentation.Services;
using Presentation.Views;
using Presentation.ViewModels;

namespace Presentation.Helpers
{
    public static class CloudSyncUIHelper
    {
        // ?? Show download voucher form ??
        public static void ShowCSDownloadTranForm(long uid, string serviceURL, string jsonStr, string errMsg, bool msgToBeShown)
        {
            // Any exception while building or navigating is swallowed, so the caller carries on,
            // for example from the download step to the upload step in
            // PerformCloudSyncBeforeClose.
            try
            {
                var vm = new frmImportVchFromCloudSync();
                // The form takes the uid as text, so 42 is passed as "42".
                vm.SetUIDAndServiceURL(uid.ToString(), serviceURL);
                vm.SetVchJSONStr(jsonStr);
                NavigationService.Instance.NavigateTo(vm);
            }
            catch (Exception)
            {
            }
        }

        // ?? Show incremental upload form ??
        public static void ShowUploadMobileDataIncr(long uid, string serviceURL)
        {
            // Copies are taken because ValidateBDEPService receives them by ref and may replace
            // them; the values it leaves here are the ones later handed to the summary view model.
            long uidLong = uid;
            string serviceURLStr = serviceURL;
            DateTime voucherTimeStamp = DateTime.MinValue;
            int licenseCode = 0;

            try
            {
                // Running the async check inside Task.Run and then blocking on GetResult keeps the
                // awaited continuation off the calling thread, so a blocked UI thread is not
                // needed to finish it.
                bool isOnline = Task.Run(async () => await Controller.Services.BWSService.Instance.isInternetAvailable()).ConfigureAwait(false).GetAwaiter().GetResult();
                if (!isOnline) return;

                string errMsg = null, requestStatus = null, requestUserMsg = null, requestDevMsg = null;
                bool isValidService = CSLoginService.Instance.ValidateBDEPService(ref uidLong, ref serviceURLStr, ref voucherTimeStamp, ref licenseCode, Controller.Constants.CompanyConfig.curFY, ref errMsg, ref requestStatus, ref requestUserMsg, ref requestDevMsg);
                if (!isValidService) return;

                var sync = new CloudSyncService();

                int bulkUploadCloudStatus = 0;
                if (!sync.CheckBulkUploadStatus(ref bulkUploadCloudStatus)) return;

                int uploadStatus = 0, dataCount = 0;
                string fkUID = null, description = null, mamValidation = null;
                bool isActive = false;
                string licAppName = null;
                DateTime loginTime = DateTime.MinValue, masterCreatedOn = DateTime.MinValue;

                // Fills uploadStatus and masterCreatedOn from the login server for this uid; a
                // false return ends the flow with no message.
                if (!CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(uidLong, ref uploadStatus, ref fkUID, ref description, ref mamValidation, ref dataCount, ref isActive, ref licAppName, ref masterCreatedOn, ref loginTime)) return;

                // Only upload status 2 continues; any other value, and a result with no
                // incremental data, return silently.
                if (uploadStatus != 2) return;
                if (!sync.CheckIncrementalDataFound()) return;

                var answer = PopupService.Instance.AskYesNo("Do you wish to start the process of uploading data to Mobile App Server ?", "Start Data Upload ?");
                if (!answer) return;

                var repo = ServiceRegistry.Resolve<ICloudSyncRepository>();
                // The master and voucher counts are shown by the summary form alongside the
                // validated values.
                int masterCount = repo.CountMasterRecords();
                int voucherCount = repo.CountVoucherRecords();

                var window = new FrmUploadMobileDataIncrSummary();
                var vm = window.DataContext as ViewModels.FrmUploadMobileDataIncrSummaryViewModel;
                if (vm != null)
                {
                    vm.SetPreValidatedData(uidLong, serviceURLStr, licenseCode, uploadStatus, masterCreatedOn, masterCount, voucherCount);
                    // PushFrame runs a nested message loop, so this method does not return until
                    // the view model raises RequestClose, while the UI stays responsive; the
                    // close-time caller therefore waits for the summary to be dismissed.
                    var frame = new System.Windows.Threading.DispatcherFrame();
                    EventHandler onRequestClose = null;
                    // The handler unsubscribes itself before closing the popup, so a second
                    // RequestClose cannot close another popup, and setting Continue to false ends
                    // the nested frame.
                    onRequestClose = (s, e) => { vm.RequestClose -= onRequestClose; PopupService.Instance.Close(); frame.Continue = false; };
                    vm.RequestClose += onRequestClose;
                    PopupService.Instance.Show(window);
                    System.Windows.Threading.Dispatcher.PushFrame(frame);
                }
                else
                {
                    // Without the expected view model the popup is shown without pre-validated
                    // data, and this method returns at once instead of waiting.
                    PopupService.Instance.Show(window);
                }
            }
            catch (Exception)
            {
            }
        }

        // ?? Called by CompanyService before a company is closed ???????????????????

        /// <summary>
        /// Performs cloud sync tasks before a company is closed:
        ///   1. Cloud voucher import Ś when Ask4DownloadCSVch is 2 or 3 and the service is valid
        ///   2. Incremental mobile data upload Ś when CloudSync is enabled and the service is valid
        /// Called by CompanyService via the BeforeCloseCompanyAction delegate.
        /// </summary>
        public static void PerformCloudSyncBeforeClose(CompanyService companyService)
        {
            // These ref locals are filled by ValidateBDEPService_I and the bulk status call, and
            // uid and serviceURLStr are reused by the upload step below.
            long uid = 0;
            string serviceURLStr = "";
            string cloudVchDataStr = "";
            string jsonStatus = "";
            int bulkUploadStatus = 0;

            if (CompSettings.EnableCloudSync && (CompSettings.Ask4DownloadCSVch == 2 || CompSettings.Ask4DownloadCSVch == 3))
            {
                bool online = Task.Run(async () => await Controller.Services.BWSService.Instance.isInternetAvailable()).ConfigureAwait(false).GetAwaiter().GetResult();
                if (online)
                {
                    bool serviceValid = OtherServicesExt.ValidateBDEPService_I(ref uid, ref serviceURLStr);
                    bool statusOk = OtherServicesExt.CheckBulkUploadStatus_I(ref bulkUploadStatus);
                    // The download runs only when the service validates, the status call succeeds
                    // and the bulk status is anything other than 4.
                    if (serviceValid && statusOk && bulkUploadStatus != 4)
                    {
                        bool vchValid = OtherServicesExt.GetClodSyncVchJSON(uid.ToString(), serviceURLStr, ref cloudVchDataStr, ref jsonStatus);
                        // The master call writes into its own strings, so the form receives the
                        // voucher data and status.
                        string cloudMasterDataStr = "", masterJsonStatus = "";
                        bool masterValid = OtherServicesExt.GetClodSyncmasterJSON(uid.ToString(), serviceURLStr, ref cloudMasterDataStr, ref masterJsonStatus);
                        // Both fetches must succeed and voucher data must be non-empty; the master
                        // data is fetched but is not passed to the form.
                        if (vchValid && masterValid && cloudVchDataStr != "")
                        {
                            // jsonStatus fills the form's error message argument, and the message
                            // flag is false.
                            ShowCSDownloadTranForm(uid, serviceURLStr, cloudVchDataStr, jsonStatus, false);
                        }
                    }
                }
            }

            // Mobile App Online data upload
            if (CompSettings.EnableCloudSync && OtherServicesExt.ValidateBDEPService_I(ref uid, ref serviceURLStr))
            {
                // This step runs whatever the download step did, because its guard re-validates
                // the service and refreshes uid and serviceURLStr before the upload check.
                ShowUploadMobileDataIncr(uid, serviceURLStr);
            }
        }

        /// <summary>
        /// Assigning the delegate replaces any earlier handler, so calling this more than once
        /// still leaves a single close hook.
        /// </summary>
        public static void InitializeCloudSyncDelegates()
        {
            CompanyService.BeforeCloseCompanyAction = PerformCloudSyncBeforeClose;
        }

        /// <summary>
        /// Returns true when same-series sync is active AND the voucher reconcile flag is set.
        /// </summary>
        public static bool IsSameSeriesReconcileInProgress()
        {
            try
            {
                // Sync must be enabled and SeriesType must be 1; otherwise, or if resolving or
                // reading the flag throws, the answer is false and voucher editing is not blocked.
                if (!CompSettings.EnableCloudSync) return false;
                if (CompSettings.SeriesType != 1) return false;
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                return repo != null && repo.getVchReconcileFlag();
            }
            catch { return false; }
        }

        /// <summary>Shows a warning popup and returns true while a same-series review is in progress.</summary>
        public static bool BlockIfReconcileInProgress()
        {
            // Callers are expected to abort their voucher create or edit when this returns true,
            // after the warning has been shown.
            if (!IsSameSeriesReconcileInProgress())
                return false;
            PopupService.Instance.ShowWarning("Voucher Review In Progress!",
                "Voucher review is currently in progress. Please wait until it completes before creating or modifying vouchers.");
            return true;
        }

        /// <summary>
        /// Source 0 shows every warning, source 1 warns and returns without calling onClose when
        /// offline, source 2 asks before opening, and sources 1 and 4 open through an info popup.
        /// </summary>
        public static void ShowSameSeriesReconcileForm(int source = 0, Action onClose = null)
        {
            // Wraps onClose so a null callback is a no-op and an exception thrown by the callback
            // cannot escape this method.
            void SignalClose()
            {
                if (onClose == null) return;
                try { onClose(); } catch (Exception) { }
            }

            try
            {
                // Blocks on a new BWSService's internet check; an exception here is caught below
                // and only signals close.
                bool isOnline = System.Threading.Tasks.Task.Run(() =>
                    new Controller.Services.BWSService().isInternetAvailable()).GetAwaiter().GetResult();

                if (isOnline)
                {
                    long uid;
                    if (!OtherServicesExt.IsXmppUserOnline(out uid))
                    {
                        // Source 1 gets the temporary-number warning and returns without calling
                        // onClose, unlike every other source.
                        if (source == 1)
                        {
                            PopupService.Instance.ShowWarning("Internet Not Connected !",
                                "A temporary voucher number will be assigned. Application server is not connected to internet.");
                            return;
                        }
                        // Sources other than 0 skip the warning but still receive the close
                        // signal.
                        if (source == 0)
                            PopupService.Instance.ShowWarning("Internet Connection Error !",
                                "Internet Connection is not available on application server. Please connect to the internet.");
                        SignalClose();
                        return;
                    }

                    var helper = new OtherServicesExt();
                    // Nothing pending ends the flow; only source 0 is told why.
                    if (!helper.IsAnyVchToReconcile(source))
                    {
                        if (source == 0)
                            PopupService.Instance.ShowWarning("Nothing to Review", "No vouchers to review.");
                        SignalClose();
                        return;
                    }

                    // Check if a review is already in progress (e.g. from another system/device)
                    // before navigating, so we never open the form in a stale read-only state.
                    bool vchReconcileFlag = false;
                    try
                    {
                        // Reads the reconcile flag directly, without the EnableCloudSync and
                        // SeriesType checks; a failure leaves the flag false and the form opens.
                        var mstrRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                        vchReconcileFlag = mstrRepo != null && mstrRepo.getVchReconcileFlag();
                    }
                    catch { }

                    if (vchReconcileFlag)
                    {
                        // Sources 0 and 2 see the message; all sources then get the close signal.
                        if (source == 0 || source == 2)
                            PopupService.Instance.ShowInfo("Review in Process!",
                                "Voucher review is currently in progress from another system. Please try again once it completes.");
                        SignalClose();
                        return;
                    }

                    void navigateAndHook()
                    {
                        // Reuse the existing page instance if it's already in the cache,
                        // so onClose is wired only once and there's no InvalidOperationException.
                        var existing = NavigationService.Instance.FindPage(typeof(frmXMPPVchReview));
                        var form = existing as frmXMPPVchReview ?? new frmXMPPVchReview();
                        var vm = form.DataContext as frmXMPPVchReviewViewModel;
                        // The SignalClose wrapper is passed rather than onClose itself, so errors
                        // in the callback stay contained; a null onClose passes null to the view
                        // model.
                        vm?.SetOnClose(onClose == null ? (Action)null : SignalClose);
                        if (existing != null)
                        {
                            // Already cached (e.g. user navigated away earlier).
                            // Bring it back to foreground and refresh its data.
                            NavigationService.Instance.BringToFront(existing);
                            vm?.ReloadVouchers();
                        }
                        else
                        {
                            NavigationService.Instance.NavigateTo(form);
                        }
                    }

                    void navigateOnIdle()
                    {
                        var app = System.Windows.Application.Current?.Dispatcher;
                        // ApplicationIdle defers navigation until the dispatcher has handled
                        // higher-priority work such as a just-closed popup; without an application
                        // dispatcher navigation happens at once.
                        if (app != null) app.BeginInvoke((Action)navigateAndHook, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        else navigateAndHook();
                    }

                    if (source == 2)
                    {
                        var proceed = PopupService.Instance.AskYesNo(
                            "Some temporary vouchers are pending for review on desktop.\nWould you like to review them now?",
                            "Temporary Voucher Review Pending");
                        // Declining the prompt still fires onClose, so the caller learns the
                        // review was skipped.
                        if (!proceed) { SignalClose(); return; }
                        navigateOnIdle();
                    }
                    else if (source == 1 || source == 4)
                    {
                        // navigateOnIdle is handed to the info popup as its third argument instead
                        // of being called here.
                        PopupService.Instance.ShowInfo("Voucher Review!",
                            "Some temporary voucher numbers are pending for review.",
                            navigateOnIdle);
                    }
                    else
                    {
                        // Source 0 and any unlisted value navigate without a prompt.
                        navigateOnIdle();
                    }
                }
                else
                {
                    // The offline branch keeps the same per-source rules as the server-offline
                    // branch above: source 1 returns without signalling, source 0 warns, and all
                    // others only signal.
                    if (source == 1)
                    {
                        PopupService.Instance.ShowWarning("Internet Not Connected !",
                            "A temporary voucher number will be assigned.");
                        return;
                    }
                    if (source == 0)
                        PopupService.Instance.ShowWarning("Internet Connection Error !",
                            "Internet Connection is not available. Please connect your machine to the internet.");
                    SignalClose();
                }
            }
            catch (Exception)
            {
                // Any exception in the flow still fires onClose so the caller is not left waiting.
                SignalClose();
            }
        }

        /// <summary>
        /// Opens a new review form as a popup that closes itself when the view model raises
        /// CloseRequested; only source 3 defers this to idle time.
        /// </summary>
        private static void showReviewPopup(int source)
        {
            Action show = () =>
            {
                var vm = new frmXMPPVchReview();
                var form = vm.DataContext as frmXMPPVchReviewViewModel;
                if (form != null)
                {
                    EventHandler onClose = null;
                    // The handler removes itself before closing the popup, so the subscription
                    // does not outlive the form.
                    onClose = (s, e) => { form.CloseRequested -= onClose; PopupService.Instance.Close(); };
                    form.CloseRequested += onClose;
                }
                PopupService.Instance.Show(vm);
            };

            var app = System.Windows.Application.Current?.Dispatcher;
            // Any source other than 3, or a missing application dispatcher, shows the popup
            // immediately on the current thread.
            if (app != null && source == 3)
                app.BeginInvoke(show, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            else
                show();
        }
    }
}
