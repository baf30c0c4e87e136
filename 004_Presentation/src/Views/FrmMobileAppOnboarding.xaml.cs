/*
 * Drives a WPF page for mobile-app onboarding, wiring its view model's requests to navigation, to
 * a bulk-upload popup and to a cloud voucher-download flow. On first load it checks internet
 * access and license expiry, then starts a 30-second timer that refreshes bulk-upload status while
 * no work is running. Keyboard shortcuts are caught through both the page and its parent window,
 * and are ignored while the page is hidden or a window-level overlay is shown. The view model's
 * Processing flag is the shared gate: the timer, Esc navigation and the checks all read or set it.
 * The download flow runs validation steps in order, each guarded by okToProceed, before navigating
 * to the download form.
 */
using Controller.Constants;
using Controller.Services;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmMobileAppOnboarding : Page
    {
        /// <summary>
        /// The page's only view model, created once in the constructor and also used as
        /// DataContext, so bindings and these handlers share the same state.
        /// </summary>
        private FrmMobileAppOnboardingViewModel vm;

        /// <summary>
        /// Subscribes to the view model's request events before the page is shown, and registers
        /// several Loaded/Unloaded pairs so that handlers on the navigation service and the parent
        /// window are removed when the page leaves the visual tree.
        /// </summary>
        public FrmMobileAppOnboarding()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmMobileAppOnboardingViewModel();
            DataContext = vm;
            vm.RequestOpenConfigure += Vm_RequestOpenConfigure;
            vm.RequestOpenManageUsers += Vm_RequestOpenManageUsers;
            vm.RequestOpenViewDownload += Vm_RequestOpenViewDownload;
            vm.CloseRequested += Vm_CloseRequested;
            Loaded += (s, e) =>
            {
                // The navigation service is only reachable once the page is hosted, which is why
                // this lookup happens in Loaded rather than in the constructor.
                var ns = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (ns != null) ns.Navigating += Page_Navigating;
            };
            Unloaded += (s, e) =>
            {
                var ns = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (ns != null) ns.Navigating -= Page_Navigating;
            };
            Loaded += FrmMobileAppOnboarding_Loaded;
            Unloaded += FrmMobileAppOnboarding_Unloaded;

            this.PreviewKeyDown += this.FrmMobileAppOnboarding_PreviewKeyDown;

            // Attach to the parent Window once the page is loaded so the keys are
            // seen before the window-level key bindings handle them.
            Loaded += (s, e) =>
            {
                var parentWindow = System.Windows.Window.GetWindow(this);
                if (parentWindow != null)
                {
                    // Removing before adding keeps a single window-level subscription even if
                    // Loaded fires again after the page is reloaded.
                    parentWindow.PreviewKeyDown -= FrmMobileAppOnboarding_PreviewKeyDown;
                    parentWindow.PreviewKeyDown += FrmMobileAppOnboarding_PreviewKeyDown;
                }
            };
            Unloaded += (s, e) =>
            {
                var parentWindow = System.Windows.Window.GetWindow(this);
                if (parentWindow != null)
                {
                    parentWindow.PreviewKeyDown -= FrmMobileAppOnboarding_PreviewKeyDown;
                }
            };

            // Clicking on the page without keyboard focus puts focus back on Configure.
            PreviewMouseDown += (s, e) =>
            {
                // Deferring the focus call to Input priority lets the mouse event finish first, so
                // the click does not immediately move focus elsewhere.
                if (!IsKeyboardFocusWithin) Dispatcher.BeginInvoke(new Action(() => BtnConfigure?.Focus()), DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// One-shot guards: the internet/license check and the auto-navigation to configuration
        /// each run only on the first Loaded, even when the page is revisited.
        /// </summary>
        private bool _checkInternetDone = false;
        private bool _hasActivated = false;
        private void FrmMobileAppOnboarding_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the Sync Data button when the view model asks to restore focus.
            vm.RequestRestoreFocus += (s, args) => Dispatcher.BeginInvoke(new Action(() => BtnSyncData?.Focus()), DispatcherPriority.Input);

            // Refreshes control enabled states on every load, before the one-time checks below.
            vm.EnableDisableControls();
            if (!_checkInternetDone)
            {
                _checkInternetDone = true;   // set BEFORE any try — so a thrown bind can't cause infinite retry
                // Processing stays true for the whole check, so a timer tick or Esc arriving
                // during it is ignored.
                vm.Processing = true;
                bool internetAvailable = false;
                try
                {
                    // The async internet check runs on the thread pool and the UI thread waits for
                    // it; any exception, including one wrapped by Wait, is treated as no
                    // connection.
                    Task<bool> taskInternet = Task.Run(async () => await BWSService.Instance.isInternetAvailable());
                    taskInternet.Wait();
                    internetAvailable = taskInternet.Result;
                }
                catch
                {
                    internetAvailable = false;
                }

                if (!internetAvailable)
                {
                    PopupService.Instance.ShowError("Internet Connection Error !", "Internet connection is not available.");
                }
                else
                {
                    bool blsValidTillOk = false;
                    try
                    {
                        // Reads BLSExpired through dynamic; if the member is missing or not a
                        // bool, the exception is swallowed and the flag stays false, so no expiry
                        // message appears.
                        blsValidTillOk = (bool)((dynamic)Controller.BusyObjects.BusyObj.comp).BLSExpired;
                    }
                    catch
                    {
                        // property not available yet — treat as valid
                    }

                    if (blsValidTillOk)
                    {
                        string blsValidTill = "";
                        // With no license info the date falls back to MinValue, and the message is
                        // shown with an empty date, for example "has expired on ." instead of "on
                        // 05-Mar-2024".
                        DateTime validUpto = GlobalVars.LicenseInfo?.ValidUpto ?? DateTime.MinValue;
                        if (validUpto != DateTime.MinValue)
                            blsValidTill = validUpto.ToString("dd-MMM-yyyy");
                        PopupService.Instance.ShowError("Can't Proceed !", "This feature can not be used as your BLS has expired on " + blsValidTill + ".  Kindly renew your BLS to use this feature.");
                    }
                }
                vm.Processing = false;
            }
            // Auto-opens the configuration page once per page instance when the view model asks
            // for it on load.
            if (vm.TriggerConfigOnLoad && !_hasActivated)
            {
                _hasActivated = true;
                Presentation.Services.NavigationService.Instance.NavigateTo(new FrmConfigMobileApp());
            }
            // The timer is created only when none exists; StopStatusPollingTimer clears it on
            // unload, so a later Loaded starts a fresh one.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = TimeSpan.FromSeconds(30);
                _timer.Tick += Timer1_Tick;
                _timer.Start();
            }

            // Initial focus on Configure.
            Dispatcher.BeginInvoke(new Action(() => BtnConfigure?.Focus()), DispatcherPriority.Input);
        }

        private void FrmMobileAppOnboarding_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops polling so an unloaded page does not keep refreshing status in the background.
            StopStatusPollingTimer();
        }

        //--- Start Record Syncing Status Polling ---
        private System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Each 30-second tick refreshes bulk-upload status unless an operation has set Processing,
        /// which avoids overlapping a refresh with an upload or check.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            if (vm.Processing == false)
            {
                vm.ShowBulkUploadStatus();
            }
        }
        //-------------------------------------------

        private void FrmMobileAppOnboarding_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Defensive: only let our handler run if THIS page is the one the
            // user is currently looking at. The window-level PreviewKeyDown
            // fires for every keypress app-wide and `e.Handled = true` silently
            // swallows the event — so a page that's no longer on top can eat
            // shortcuts intended for the page underneath.
            if (!this.IsVisible) return;
            // Also bail if a popup modal is open on top of this page — its
            // own keyboard listeners should win, our ESC/Ctrl+B should not
            // fire BELOW the modal backdrop.
            var parentWindow = System.Windows.Window.GetWindow(this);
            // The overlay is found by name on the parent window; if no element named PopupOverlay
            // exists, the check is skipped and shortcuts stay active.
            if (parentWindow != null)
            {
                var popupOverlay = parentWindow.FindName("PopupOverlay") as System.Windows.UIElement;
                if (popupOverlay != null && popupOverlay.Visibility == System.Windows.Visibility.Visible) return;
            }

            // While this page's own popup is open, Esc only closes the popup.
            if (vm != null && vm.IsPopupOpen)
            {
                // Only an unmodified Esc is consumed while the page's popup is open; every other
                // key is left unhandled, and the shortcuts below are not reached.
                if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
                {
                    // A two-option popup is closed through its own close command so its view model
                    // runs its closing logic; any other popup is closed directly.
                    if (vm.CurrentPopupPage?.DataContext is Frm2OptionViewModel optionVm)
                        optionVm.CloseCommand?.Execute(null);
                    else
                        vm.ClosePopup();
                    e.Handled = true;
                }
                // Returning here keeps Ctrl+B and Esc-back from firing while the popup is open.
                return;
            }

            // --- Keyboard shortcuts --------------------------------------
            //   ▸ Ctrl+B — opens the bulk upload popup.
            //   ▸ Esc    — navigates back.
            // -----------------------------------------------------------

            try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MobileAppOnboarding_KeyDown.txt"), $"[{DateTime.Now:HH:mm:ss.fff}] PreviewKeyDown sender={sender?.GetType().Name} key={e.Key} sysKey={e.SystemKey} mods={Keyboard.Modifiers} handled={e.Handled} processing={vm?.Processing}{Environment.NewLine}"); } catch { }

            // Each diagnostic step is appended to a text file in the temp folder; write failures
            // are swallowed so logging can never break the key handling.
            if (e.Key == Key.B && Keyboard.Modifiers == ModifierKeys.Control)
            {
                Action<string> __trace = (string msg) =>
                {
                    try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MobileAppOnboarding_KeyDown.txt"), $"[{DateTime.Now:HH:mm:ss.fff}]   Ctrl+B: {msg}{Environment.NewLine}"); } catch { }
                };
                __trace("branch entered");

                // Guard with a visible error and the key marked handled, so Ctrl+B never falls
                // through to other handlers.
                if (vm == null)
                {
                    __trace("vm is NULL → bailing");
                    PopupService.Instance.ShowError("Bulk Upload", "Internal error: page ViewModel is null.");
                    e.Handled = true;
                    return;
                }

                try
                {
                    // Set before building the popup so the polling timer stays quiet while the
                    // upload page is being opened.
                    vm.Processing = true;
                    __trace($"set Processing=true; IsPopupOpen before={vm.IsPopupOpen} CurrentPopupPage={vm.CurrentPopupPage?.GetType().Name ?? "null"}");

                    var uploadPage = new FrmUploadMobileData();
                    __trace($"constructed FrmUploadMobileData; DataContext={uploadPage.DataContext?.GetType().FullName ?? "null"}");

                    // Subscribe to RequestClose so the popup closes itself when
                    // the user clicks Cancel / Close / after upload completes.
                    var uploadVm = uploadPage.DataContext as Presentation.ViewModels.FrmUploadMobileDataViewModel;
                    // The close wiring below depends on the upload page's DataContext being this
                    // view model type; otherwise the popup is not opened and Processing is reset.
                    if (uploadVm == null)
                    {
                        __trace("DataContext cast FAILED");
                        PopupService.Instance.ShowError("Bulk Upload", "FrmUploadMobileData was constructed but its DataContext is not FrmUploadMobileDataViewModel (got " + (uploadPage.DataContext?.GetType().FullName ?? "null") + ").");
                        vm.Processing = false;
                        e.Handled = true;
                        return;
                    }

                    // When the upload view model asks to close, the popup is closed and the frame
                    // journal cleared so old upload pages do not remain as back entries.
                    uploadVm.RequestClose += (s, args) =>
                    {
                        __trace("uploadVm.RequestClose fired");
                        vm.ClosePopup();
                        ClearPopupFrameJournal();
                    };

                    __trace("calling OpenPopupModal…");
                    vm.OpenPopupModal<bool>(uploadPage, () => true);
                    __trace($"OpenPopupModal RETURNED. IsPopupOpen after={vm.IsPopupOpen} CurrentPopupPage={vm.CurrentPopupPage?.GetType().Name ?? "null"}");
                    // After OpenPopupModal returns, Processing is reset and the status is
                    // refreshed at once instead of waiting for the next timer tick.
                    vm.Processing = false;
                    vm.ShowBulkUploadStatus();
                    __trace("ShowBulkUploadStatus called — handler done");
                }
                catch (Exception ex)
                {
                    __trace($"EXCEPTION: {ex}");
                    // Any failure is shown to the user with type, message and stack trace, and
                    // Processing is cleared so polling and Esc work again.
                    PopupService.Instance.ShowError("Bulk Upload — error",
                        ex.GetType().Name + ": " + ex.Message + "\n\nStack:\n" + ex.StackTrace);
                    if (vm != null) vm.Processing = false;
                }
                e.Handled = true;
            }

            // Esc goes back only when nothing is processing, but the key is marked handled either
            // way so window-level bindings do not act on it.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (!vm.Processing)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                }
                e.Handled = true;
            }
        }

        private void Page_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }



        //********************* COMMON CODE ************************

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Discard any partial upload state before closing.
            if (vm.CurrentPopupPage is Presentation.Views.FrmUploadMobileData uploadPage)
                uploadPage.CloseAndCleanup();
            // Closing the popup first and then clearing the journal leaves the popup frame with no
            // back history for the next popup.
            vm.ClosePopup();
            ClearPopupFrameJournal();
        }

        private void ClearPopupFrameJournal()
        {
            // Removes every back entry from the popup frame; errors during removal are ignored.
            if (PopupFrame == null) return;
            try
            {
                while (PopupFrame.CanGoBack) PopupFrame.RemoveBackEntry();
            }
            catch { }
        }

        /// <summary>
        /// Configure and Manage Users each navigate to a new page instance, while View/Download
        /// goes through the validation flow.
        /// </summary>
        private void Vm_RequestOpenConfigure(object sender, EventArgs e)
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new FrmConfigMobileApp());
        }

        private void Vm_RequestOpenManageUsers(object sender, EventArgs e)
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new FrmMobileUserListing());
        }

        private void Vm_RequestOpenViewDownload(object sender, EventArgs e)
        {
            ShowCSDownloadForm();
        }

        /// <summary>
        /// Runs a sequence of gated checks, each inside if (okToProceed), and navigates to the
        /// download form only if all pass; the pre* arguments seed uid, service URL and voucher
        /// JSON, and skipValidations bypasses every check except the internet test.
        /// </summary>
        private void ShowCSDownloadForm(bool skipValidations = false,
                                        string  preUID         = "",
                                        string  preServiceURL  = "",
                                        string  preVchJSON     = "")
        {
            string    errMsg = "";
            var       frmCSDownload = new frmImportVchFromCloudSync();
            bool      okToProceed  = true;
            string    uid           = "";
            string    serviceURL    = "";
            string    vchJSONStr    = "";
            int       blsRenewtype      = 0;
            int       csStatusOnCSServer = 0;
            string    csStatusOnCSServerStr   = "";
            long      sc              = 0;
            int       errOrigin       = 0;
            string    errCode         = "";
            int       bulkUploadStatusOnBusy = 0;

            uid        = preUID;
            serviceURL = preServiceURL;
            vchJSONStr = preVchJSON;
            okToProceed     = true;

            // Blocks on the internet check; if it returns false, only the connection error is
            // shown and nothing else runs.
            Task<bool> taskx = Task.Run(async () => await Controller.Services.BWSService.Instance.isInternetAvailable());
            taskx.Wait();
            if (taskx.Result)
            {
                if (!skipValidations)
                {
                    //------Validate BDEP----------
                    if (okToProceed)
                    {
                        long      companyUIDFromSS = 0;
                        DateTime  blsValidTill     = DateTime.MinValue;

                        // The validation fills the company UID and service URL by ref; the UID is
                        // kept as a string, for example 12345 becomes "12345", and parsed back
                        // with long.Parse in the later steps.
                        okToProceed = Controller.Services.CSLoginService.Instance.ValidateBDEPService(
                            ref companyUIDFromSS,
                            ref serviceURL,
                            ref blsValidTill,
                            ref blsRenewtype);
                        uid = companyUIDFromSS.ToString();
                    }
                    //--------Check for Bulk Upload Status--------
                    if (okToProceed)
                    {
                        var cloudSyncService = new Controller.Services.CloudSyncService();
                        // The local bulk-upload status must be read successfully before the server
                        // is asked; if it cannot be read, the download is refused as pending.
                        if (cloudSyncService.CheckBulkUploadStatus(ref bulkUploadStatusOnBusy))
                        {
                            DateTime csLastBulkUploadTime     = DateTime.MinValue;
                            DateTime csLastBulkUploadTimeUTC  = DateTime.MinValue;
                            string   compName       = "";
                            string   version      = "";
                            int      ssBulkSyncStatus = 0;
                            bool     isWAApp         = false;

                            if (!Controller.Services.CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(
                                long.Parse(uid),
                                ref    csStatusOnCSServer,
                                ref    csStatusOnCSServerStr,
                                ref    compName,
                                ref    version,
                                ref ssBulkSyncStatus,
                                ref    isWAApp,
                                ref    errMsg,
                                ref    csLastBulkUploadTime,
                                ref csLastBulkUploadTimeUTC))
                            {
                                okToProceed = false;
                                PopupService.Instance.ShowError("Bulk Upload Pending !", "You can not Download Transactions as Bulk Upload is not completed.");
                                // When the server query fails, the local record is still
                                // overwritten with whatever status and text the call returned.
                                cloudSyncService.UpdateBulkUploadStatusInBusy(csStatusOnCSServer, csStatusOnCSServerStr);
                            }
                            else
                            {
                                // The local status is synced from the server only when it is 4 and
                                // the server reports a different value; for example local 4 and
                                // server 2 makes the local record 2.
                                if (bulkUploadStatusOnBusy == 4 && bulkUploadStatusOnBusy != csStatusOnCSServer)
                                    cloudSyncService.UpdateBulkUploadStatusInBusy(csStatusOnCSServer, csStatusOnCSServerStr);
                                // A server status of 4 leads to the upload-in-progress message and
                                // stops the flow.
                                if (csStatusOnCSServer == 4)
                                {
                                    okToProceed = false;
                                    PopupService.Instance.ShowError("Data Sync !", "Data upload is currently in progress. Please wait for the ongoing upload to complete before attempting to download transactions. Thank you for your patience.");
                                }
                            }
                        }
                        else
                        {
                            okToProceed = false;
                            PopupService.Instance.ShowError("Bulk Upload Pending !", "You can not Download Transactions as Bulk Upload is not completed.");
                        }
                    }
                    //------Check for Handshake from CS Login Server-----
                    if (okToProceed)
                    {
                        // The handshake can ask the user a question, so this step may end the flow
                        // through the user's answer rather than an error.
                        okToProceed = HandShakeForDownload(long.Parse(uid));
                    }
                    //------Download data from the mobile app + data-availability check-----
                    if (okToProceed)
                    {
                        var otherServicesExt = new Controller.Services.OtherServicesExt();
                        // A failed download is reported to the server as status 3, but that alone
                        // does not clear okToProceed; whether to continue then rests on the
                        // data-existence check.
                        if (!otherServicesExt.DownloadDataFromMobileApp(long.Parse(uid), serviceURL, ref errMsg, ref sc, ref errOrigin, ref errCode))
                        {
                            Task.Run(async () =>
                                await otherServicesExt.UpdateDownloadStatusToCSLoginServer(
                                    long.Parse(uid), 3, errMsg,
                                    blsValidTillDate: "", blsRenewSKU: "", isTestVch: 0,
                                    scNumber: sc, errOrigin: errOrigin, errCode: errCode)).Wait();
                        }
                        if (okToProceed && !otherServicesExt.CheckIfDataExistForDownload())
                        {
                            okToProceed = false;
                            PopupService.Instance.ShowError("Cannot Proceed !", "No Masters/Transactions Found.");
                        }
                    }
                }

                // With skipValidations true this is reached straight after the internet check, so
                // uid and serviceURL come only from the pre* arguments.
                if (okToProceed)
                {
                    frmCSDownload.SetUIDAndServiceURL(uid, serviceURL);
                    frmCSDownload.SetVchJSONStr(vchJSONStr);
                    var otherServicesExt = new Controller.Services.OtherServicesExt();
                    // Reports status 1 to the server before opening the form, which is the value
                    // the handshake treats as a download already in progress.
                    Task.Run(async () =>
                        await otherServicesExt.UpdateDownloadStatusToCSLoginServer(
                            long.Parse(uid),
                            1,
                            " ",
                            blsValidTillDate: "",
                            blsRenewSKU: "",
                            isTestVch: 0,
                            scNumber: 0,
                            errOrigin: 0,
                            errCode: ""))
                        .Wait();

                    // The close callback reports status 0 for the captured uid when the download
                    // form closes, replacing the status 1 set above.
                    string capturedUid = uid;
                    frmCSDownload.OnFormClosed = () =>
                    {
                        var pendingOtherServices = new Controller.Services.OtherServicesExt();
                        Task.Run(async () => await pendingOtherServices.UpdateDownloadStatusToCSLoginServer(
                                long.Parse(capturedUid), 0, " ", blsValidTillDate: "", blsRenewSKU: "", isTestVch: 0,
                                scNumber: 0, errOrigin: 0, errCode: "")).Wait();
                    };
                    // Navigation happens only after the status update has finished, because the
                    // update is waited on synchronously.
                    Presentation.Services.NavigationService.Instance.NavigateTo(frmCSDownload);
                }
            }
            else
            {
                PopupService.Instance.ShowError("Internet Connection Error !", "Internet connection is not available. Can't download vouchers.");
            }
            frmCSDownload = null;
        }

        /// <summary>
        /// The timer is stopped before the page is closed so no tick runs against a page that is
        /// going away.
        /// </summary>
        private void Vm_CloseRequested(object sender, EventArgs e)
        {
            StopStatusPollingTimer();
            Presentation.Services.NavigationService.Instance.ClosePage(typeof(FrmMobileAppOnboarding));
        }

        /// <summary>
        /// Safe to call repeatedly; nulling the field is what lets the Loaded handler create a new
        /// timer later.
        /// </summary>
        private void StopStatusPollingTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Tick -= Timer1_Tick;
                _timer = null;
            }
        }

        //Function to complete handshake from CS Login Server (downloading status handshake)
        private bool HandShakeForDownload(long uid)
        {
            // Maps the server handshake into a yes/no decision, showing an error or asking the
            // user depending on the last download status.
            bool okToProceed = false;
            int  lastDownloadStatus     = 0;
            string lastDownloadErrMsg          = "";

            var otherServicesExt = new Controller.Services.OtherServicesExt();
            // Waits synchronously for the handshake; only the status and error message from the
            // returned tuple are used.
            Task<(bool okToProceed, int lastDownloadStatus, string lastDownloadStatusStr, string lastSyncErrMsg, DateTime lastDownloadStatusTime, string lastDownloadErrMsg)> taskx = Task.Run(async () => await otherServicesExt.HandshakeFromCSLoginServerForDownload(uid));
            taskx.Wait();
            var result = taskx.Result;

            lastDownloadStatus            = result.lastDownloadStatus;
            lastDownloadErrMsg            = result.lastDownloadErrMsg;

            // A failed handshake still lets the flow continue unless the status is 1 or the user
            // declines the restart offered for status 3; for example status 3 with a No answer
            // returns false, and status 2 returns true.
            if (!result.okToProceed)
            {   // Server says FAIL with a specific lastDownloadStatus
                okToProceed = false;
                if (lastDownloadStatus == 1)
                {   // IN PROGRESS — refuse to start a second download
                    PopupService.Instance.ShowError("Download Not Started !", lastDownloadErrMsg);
                    okToProceed = false;
                }
                else if (lastDownloadStatus == 3)
                {   // PREVIOUS ATTEMPT FAILED — offer restart
                    bool blDownloadAgainConfirm = PopupService.Instance.AskYesNo("Start Download ?", "Last Download was not completed due to - '" + lastDownloadErrMsg + "'. Do you wish to start the Download again ?");
                    if (blDownloadAgainConfirm) okToProceed = true;
                    else okToProceed = false;
                }
                else
                {   // Any other status — let the user try
                    okToProceed = true;
                }
            }
            else
            {
                // A successful handshake always allows the download without asking the user.
                okToProceed = true;
            }
            return okToProceed;
        }


    }
}
