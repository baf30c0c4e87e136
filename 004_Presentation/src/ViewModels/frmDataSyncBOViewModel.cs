using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmDataSyncBO — the Branch Office data-sync window.
    ///
    /// The window's code-behind opens this VM. The data panel is loaded on window load by
    /// LoadData(); Refresh re-runs it. The command buttons check the connection, open the
    /// pending-work reports and run the send / receive transfers.
    /// </summary>
    public class frmDataSyncBOViewModel : INotifyPropertyChanged
    {
        // Special row “type” codes for the accounting-report counts (match the .vb's -1..-4).
        private const int SP_BANK_RECO   = -1;
        private const int SP_CANCEL_ORDER = -2;
        private const int SP_CANCEL_QTN   = -3;
        private const int SP_CANCEL_INDENT = -4;

        private CentralServerConfigDTO _cfg;
        private DataSyncBOScreenResult _last;
        private bool _isBusy;
        private string _connErr;     // connection-failure detail shown alongside the warning bar
        private string _syncErr;     // detail of the last sync-transfer failure (phase + server message)
        private bool _abortRequested;            // Esc was pressed during a transfer
        private bool _abortPromptOpen;           // re-entrancy guard for the abort prompt
        private KeyEventHandler _escapeWatcher;  // window-level Esc handler attached during a transfer

        // The text currently shown on the busy overlay (caption + latest status line),
        // captured at the start of a transfer so the abort dialog — shown on a message
        // loop outside any async context — can put it back once the dialog closes.
        private string _busyCaption;
        private string _busyStatus;

        // Event-log file for the current sync ("MastSyncCCC(x-y).txt" / "VchSyncCCC(x-y).txt"),
        // path captured when the run starts. null ⇒ no log file this run.
        private string _syncLogPath;
        // UI-side running copy of the event log, saved to the user log after the run.
        private System.Text.StringBuilder _eventLog;

        private DataSyncDefaultAction _defaultAction = DataSyncDefaultAction.None;

        #region Busy indicator (BusyIndLoading analog)
        private bool _isSyncing; // true only while a sync transfer is running (progress bar shows)
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(ShowBusyPanel));
                raiseCommandStates();
            }
        }

        // Progress bar shows only during a sync transfer (refresh uses a plain spinner).
        public bool ShowBusyPanel => IsBusy && !_isSyncing;
        /// <summary>
        /// ShowBusyPanel depends on both flags, so changing the syncing flag alone must raise it
        /// too.
        /// </summary>
        private void setSyncing(bool value) { _isSyncing = value; OnPropertyChanged(nameof(ShowBusyPanel)); }
        #endregion

        private readonly DataSyncBOScreenService _screenService = new DataSyncBOScreenService();

        public frmDataSyncBOViewModel()
        {
            MastersToSend = new ObservableCollection<SyncCountItem>();
            VouchersToSend = new ObservableCollection<SyncCountItem>();
            MastersToReceive = new ObservableCollection<SyncCountItem>();
            VouchersToReceive = new ObservableCollection<SyncCountItem>();
            populateCollections();

            CheckConnectionCommand       = new RelayCommand(async _ => await checkConnection(), _ => !IsBusy);
            // These report commands are gated only by the snapshot's counts, not by IsBusy, so
            // they stay usable during a load.
            UnTaggedVoucherSeriesCommand = new RelayCommand(unTaggedVoucherSeries, _ => (_last?.UnTagged.Count ?? 0) > 0);
            UnNumberedVouchersCommand    = new RelayCommand(unNumberedVouchers, _ => (_last?.UnNumbered.Count ?? 0) > 0);
            UnApprovedVouchersCommand    = new RelayCommand(unApprovedVouchers, _ => (_last?.UnApproved.Count ?? 0) > 0);
            // Always disabled, so this button never runs from the UI.
            MastersVoucherInvalidMCCommand = new RelayCommand(mastersVoucherInvalidMC, _ => false);
            SendDataToHOCommand          = new RelayCommand(async _ => await sendDataToHO(), _ => !IsBusy && hasDataToSend);
            ReceiveDataFromHOCommand     = new RelayCommand(async _ => await receiveDataFromHO(), _ => !IsBusy && hasDataToReceive);
            SendReceiveDataCommand       = new RelayCommand(async _ => await sendReceiveData(), _ => !IsBusy && hasDataToSend && hasDataToReceive);
            RefreshCommand               = new RelayCommand(async _ => await refresh(), _ => !IsBusy);
            QuitCommand                  = new RelayCommand(quit);

            // Burger-menu header (like Books Entry: TopBarMenuMasterViewModel + top icon-bar
            // icons) — new presentation; the fixed legacy items are the same in that window.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Branch Office Data Sync",
                    UsedForListing = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(quit),  // top-bar back arrow (left) → closes
                }
            };
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Set by the code-behind before the window opens when data sync runs enforced at
        // startup (Branch Office + AskForSyncHOData == Always) — runs the sync non-interactively
        // and closes the window afterwards.
        public bool Enforced { get; set; }
        public event EventHandler RequestClose;

        #region Bound collections

        public ObservableCollection<SyncCountItem> MastersToSend { get; set; }
        public ObservableCollection<SyncCountItem> VouchersToSend { get; set; }
        public ObservableCollection<SyncCountItem> MastersToReceive { get; set; }
        public ObservableCollection<SyncCountItem> VouchersToReceive { get; set; }
        #endregion

        #region Commands

        public ICommand CheckConnectionCommand { get; }
        public ICommand UnTaggedVoucherSeriesCommand { get; }
        public ICommand UnNumberedVouchersCommand { get; }
        public ICommand UnApprovedVouchersCommand { get; }
        public ICommand MastersVoucherInvalidMCCommand { get; }
        public ICommand SendDataToHOCommand { get; }
        public ICommand ReceiveDataFromHOCommand { get; }
        public ICommand SendReceiveDataCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand QuitCommand { get; }
        #endregion

        // Command gating (mirrors DataSyncBOScreenDTO.HasDataToSend/HasDataToReceive).
        private bool hasDataToSend => _last?.HasDataToSend ?? false;
        private bool hasDataToReceive => _last?.HasDataToReceive ?? false;

        /// <summary>Initial / forced HO-sync & BO-posting pass (VB Sync.Sync entry). Populates
        /// the collections, the default action (⌂) and the command states.</summary>
        public Task LoadData() => runLoad(showErrors: false);
        private async Task runLoad(bool showErrors)
        {
            // A load requested while another load or transfer is running is dropped, not queued.
            if (IsBusy) return;
            IsBusy = true;
            try { await loadHOBOData(showErrors); }
            finally { IsBusy = false; }
        }

        #region Command implementations

        /// <summary>"Check Connection to Head Office" — ping the configured server (non-destructive,
        /// no transfer).</summary>
        private async Task checkConnection()
        {
            if (IsBusy) return;
            var cfg = ensureConfig();
            bool ok = false;
            IsBusy = true;
            try
            {
                // _connErr is written by the out parameter on the worker thread and read only
                // after the await.
                await Task.Run(() => ok = new DataSyncBOEngine().CheckSyncServerConnection(cfg, out _connErr));
            }
            finally { IsBusy = false; }

            if (ok)
                PopupService.Instance.ShowSuccess("Connection Succeeded !",
                    "No error found during setup connection to the Head Office.");
            else
                PopupService.Instance.ShowWarning("Connection Error !",
                    string.IsNullOrWhiteSpace(_connErr) ? "Could not connect to the Head Office." : _connErr);
        }

        // Pending-work report launchers — the .vb's MastersVoucherUnTaggedVchSeriesAction /
        // ...UnNumberedVouchersAction / ...UnApprovedVouchersAction / ...InvalidMCAction.
        private void unTaggedVoucherSeries(object parameter)
        {
            if ((_last?.UnTagged.Count ?? 0) > 0)
                DataSyncBOReportLauncher.ShowUnTagged(_last.UnTagged);
        }

        private void unNumberedVouchers(object parameter)
        {
            if ((_last?.UnNumbered.Count ?? 0) > 0)
                DataSyncBOReportLauncher.ShowUnNumbered(_last.UnNumbered);
        }

        private void unApprovedVouchers(object parameter)
        {
            if ((_last?.UnApproved.Count ?? 0) > 0)
                DataSyncBOReportLauncher.ShowUnApproved(_last.UnApproved);
        }

        private void mastersVoucherInvalidMC(object parameter) => DataSyncBOReportLauncher.ShowInvalidMC();

        /// <summary>Send To Head Office (VB Sync.SendToHO) — partial-send BO→HO:
        /// gates → confirm → confirm UnNumbered if any → transfer (Send).</summary>
        private async Task sendDataToHO()
        {
            // Gates run in order: config match, demo range, data present, first confirm, then the
            // unnumbered confirm. Any No or failure stops before the overlay appears.
            if (!DataSyncConfigGate.EnsureConfigMatched(ensureConfig())) return;                    // VB MessageBox "Invalid Data !" gate
            if (!_screenService.IsTransactionInsideDemoRange(out var demoErr))                      // VB TrnDateRangeCheck("SYNC",True)
            { PopupService.Instance.ShowWarning("Invalid Copy !", demoErr); return; }
            if (!(_last?.HasDataToSend ?? false))                                                   // VB GetTotalToSend()>0
            { PopupService.Instance.ShowWarning("Data Sync", "No master and vouchers are available for synchronization."); return; }
            if (!PopupService.Instance.AskYesNo(                                                    // VB modal MessageBox YesNo, default No
                    "Do you want to start the process of Data Synchronization on server ?", "Sync. On Server !")) return;
            if (!validateUnNumbered()) return;                                                      // VB UnNumbered gate (after first confirm)
            // Checked again after the dialogs because another operation can start while a modal
            // prompt is open.
            if (IsBusy) return;

            var cfg = ensureConfig();
            await runTransfer("Sending data to Head Office. Please wait...", sendTotal(),           // VB BusyObj.Single("Sending data to Head Office. Please wait...")
                log => newTransfer().SendToHO(cfg, _last, ref _syncErr, log),                       // VB TransClient.TransConnect(Send) — no MessageBox
                SyncDirection.Send, mastersOnly: !sendHasVouchers());
        }

        /// <summary>Receive From Head Office (VB Sync.ReceiveFromHO) — gates → confirm →
        /// transfer (Receive).</summary>
        private async Task receiveDataFromHO()
        {
            if (!DataSyncConfigGate.EnsureConfigMatched(ensureConfig())) return;     // VB "Invalid Data !" gate
            if (!(_last?.HasDataToReceive ?? false))
            { PopupService.Instance.ShowWarning("Data Sync", "No master and vouchers of Head Office are available for synchronization."); return; }
            if (!PopupService.Instance.AskYesNo(                                    // VB MessageBox "Sync On Server !", default No
                    "Do you want to start the process of Data Synchronization on Branch Office ?",
                    "Sync On Server !")) return;
            if (IsBusy) return;

            var cfg = ensureConfig();
            await runTransfer("Receiving data from Head Office. Please wait...", receiveTotal(),
                log => newTransfer().ReceiveFromHO(cfg, ref _syncErr, log), SyncDirection.Receive, mastersOnly: !receiveHasVouchers());
        }

        /// <summary>Send And Receive (VB Sync.SendRecv) — gates → confirm → transfer (Both);
        /// the demo-range check and UnNumbered confirm run inside the transfer.</summary>
        private async Task sendReceiveData()
        {
            if (!DataSyncConfigGate.EnsureConfigMatched(ensureConfig())) return;     // VB "Invalid Data !" gate
            if (!(_last?.HasDataToSend ?? false) && !(_last?.HasDataToReceive ?? false))
            { PopupService.Instance.ShowWarning("Data Sync", "No master and vouchers are available for synchronization."); return; }
            if (!PopupService.Instance.AskYesNo(                                    // VB MessageBox "Sync On Client/Server !", default No
                    "Do you want to start the process of Data Synchronization from Branch Office to Head Office and Head Office to Branch Office ?",
                    "Sync On Client/Server !")) return;
            if (IsBusy) return;

            var cfg = ensureConfig();
            await runTransfer("Synchronizing data with Head Office. Please wait...",    // VB BusyObj.Single("Sync. data with Ho. Please wait...")
                sendTotal() + receiveTotal(),
                log => newTransfer().SendReceive(cfg, _last, ref _syncErr, log,
                    beforeTransfer: () =>
                    {
                        // The callback runs mid-transfer with the overlay up. The overlay is
                        // hidden so these dialogs can be answered, and the finally puts it back
                        // whatever they return. False cancels the transfer.
                        PopupService.Instance.HideBusyOverlay();   // VB Delay(-1): release the busy lock
                        try
                        {
                            if (!_screenService.IsTransactionInsideDemoRange(out var demoErr))   // VB TrnDateRangeCheck("SYNC",True)
                            { PopupService.Instance.ShowWarning("Invalid Copy !", demoErr); return false; }
                            return validateUnNumbered();                       // VB UnNumbered confirm
                        }
                        finally { resumeBusyOverlay(); } // VB Delay(-2): lock again mid-transfer
                    }), SyncDirection.Both, mastersOnly: !sendHasVouchers() && !receiveHasVouchers());
        }
        #endregion

        #region Sync-transfer support (mirrors VB TrnDateRangeCheck / UnNumbered confirm / BusyObj.Single)

        // Esc-during-sync capture (VB BusyObj.PreviewKeyDownEvent): while a transfer runs,
        // Escape clears the busy lock (so a dialog can be shown) and asks "Do you want to
        // abort the operation ?" — Yes ⇒ abort the transfer after the current unit.
        private void attachEscapeWatcher()
        {
            var win = System.Windows.Application.Current?.MainWindow;
            if (win == null) return;
            _escapeWatcher = (s, e) =>
            {
                // SystemKey is checked as well because Esc pressed with Alt arrives as Key.System
                // with the real key in SystemKey.
                if (e.Key == Key.Escape || e.SystemKey == Key.Escape) onEscapeDuringTransfer();
            };
            // handledEventsToo lets the watcher still see an Esc that a focused control has
            // already marked handled.
            win.AddHandler(UIElement.PreviewKeyDownEvent, _escapeWatcher, handledEventsToo: true);
        }

        private void detachEscapeWatcher()
        {
            var win = System.Windows.Application.Current?.MainWindow;
            if (win != null && _escapeWatcher != null) win.RemoveHandler(UIElement.PreviewKeyDownEvent, _escapeWatcher);
            _escapeWatcher = null;
        }

        private void onEscapeDuringTransfer()
        {
            // Esc auto-repeat, or a second press while the modal prompt is open, would otherwise
            // stack another abort dialog on top of the first.
            if (_abortPromptOpen) return;
            _abortPromptOpen = true;
            try
            {
                PopupService.Instance.HideBusyOverlay();   // VB BusyObjLock(True)
                // The exclusive flag is lowered only while the prompt is up, so the dialog can be
                // used. The inner finally raises it again even if the prompt throws, so the rest
                // of the transfer still runs exclusively.
                GlobalVars.exclusiveOperationInProgress = false;
                try
                {
                    // Modal prompt, default No like the VB.
                    _abortRequested = PopupService.Instance.AskYesNoDefaultNo("Do you want to abort the operation ?", "Abort !");
                }
                finally
                {
                    GlobalVars.exclusiveOperationInProgress = true;
                    resumeBusyOverlay();                   // VB BusyObjLock(False)
                }
            }
            finally { _abortPromptOpen = false; }
        }

        /// <summary>
        /// ToQuit reads the field on every call rather than copying it, so a Yes given while the
        /// transfer is already running is seen at the next unit.
        /// </summary>
        private DataSyncBOTransferService newTransfer() =>
            new DataSyncBOTransferService { ToQuit = () => _abortRequested };

        /// <summary>VB UnNumbered confirm: when unnumbered non-synced vouchers exist on the BO, ask
        /// "Some unnumbered vouchers are present, do you want to start the process of Data
        /// Synchronization on server ?". false ⇒ cancel.</summary>
        private bool validateUnNumbered()
        {
            if ((_last?.UnNumbered.Count ?? 0) == 0) return true;
            return PopupService.Instance.AskYesNo(
                "Some unnumbered vouchers are present, do you want to start the process of Data Synchronization on server ?",
                "Sync On Server !");
        }

        /// <summary>Runs a (blocking) sync transfer. The busy overlay shows the caption and
        /// the latest status line (with "n of total" once a total is known). Each status line
        /// is appended to <see cref="_syncLogPath"/> ("MastSyncCCC(x-y).txt" masters-only /
        /// "VchSyncCCC(x-y).txt" otherwise) in the export folder, when that folder is configured.
        /// Escape raises the "Do you want to abort the operation ?" prompt (Yes ⇒ abort
        /// after the current unit); afterwards reload and show the "Masters/Vouchers
        /// Synchronization !" success message.</summary>
        private async Task runTransfer(string caption, int total, Func<Action<string>, bool> transfer,
            SyncDirection direction, bool allowAbort = true, bool mastersOnly = false)
        {
            // IsBusy disables the command buttons; setSyncing swaps the plain spinner for the
            // progress overlay.
            IsBusy = true;        // VB BusyObjLock(True) during the transfer
            setSyncing(true);     // overlay shows the progress bar
            try
            {
                bool ok;
                var log = busySyncLog(caption, total, mastersOnly);
                // Reset on every run, so a Yes left over from an earlier run cannot abort this one
                // at its first unit.
                _abortRequested = false;                       // VB Abort = False per run
                GlobalVars.exclusiveOperationInProgress = true; // match occupied setter (late reports wait)
                if (allowAbort) attachEscapeWatcher();            // Esc ⇒ abort prompt (a forced sync passes allowAbort=false)
                // The transfer runs synchronously on the UI thread. Only the DoEvents calls in the
                // log sink let the overlay repaint and the Esc handler fire while it runs.
                try { ok = transfer(log); }
                finally
                {
                    // The watcher is detached before the overlay is hidden. hideBusyOverlay nulls
                    // _busyCaption, so any later resumeBusyOverlay call does nothing and the
                    // overlay cannot reappear.
                    detachEscapeWatcher();
                    GlobalVars.exclusiveOperationInProgress = false;
                    hideBusyOverlay();                     // VB BusyObjLock(False)
                    setSyncing(false);
                }
                // IsBusy stays true through afterSync, so the reload and the dialogs it shows
                // cannot race a second command.
                await afterSync(ok, direction);
            }
            finally { IsBusy = false; }
        }

        /// <summary>The transfer log that drives the busy overlay (VB BusyObj.Single status
        /// line + log file sink): every line updates the overlay's quaranex, is kept in
        /// memory and is appended to the per-direction log file when the export folder is
        /// configured.</summary>
        private Action<string> busySyncLog(string caption, int total, bool mastersOnly)
        {
            var write = syncLog(mastersOnly);              // sets _syncLogPath/_eventLog; writes the header line
            int done = 0;
            _busyCaption = caption;
            _busyStatus = "";
            // The overlay shows the caption with an empty status before the first line arrives.
            // DoEvents paints it before the blocking transfer starts.
            PopupService.Instance.ShowBusyOverlay(caption, "", showProgressBar: false); // seed the global overlay
            ComEventSink.DoEvents();

            return line =>
            {
                write(line); // log file + in-mem copy
                done++;
                // Each log line counts as one unit, and Math.Min stops the counter from passing
                // the total when more lines come than units. With total 40, the 3rd line shows
                // "line   (3 of 40)" and the 45th shows "(40 of 40)". A total of 0 shows the bare
                // line.
                _busyStatus = total > 0 ? $"{line}   ({Math.Min(done, total)} of {total})" : line;
                PopupService.Instance.ShowBusyOverlay(caption, _busyStatus, showProgressBar: false);
                ComEventSink.DoEvents(); // let the pinned busy view repaint mid-transfer
            };
        }

        /// <summary>Puts the busy overlay back (caption + latest status) after a dialog
        /// shown mid-transfer; nothing when no transfer is running.</summary>
        private void resumeBusyOverlay()
        {
            if (_busyCaption == null) return;
            PopupService.Instance.ShowBusyOverlay(_busyCaption, _busyStatus ?? "", showProgressBar: false);
            ComEventSink.DoEvents();
        }

        private void hideBusyOverlay()
        {
            _busyCaption = null;
            _busyStatus = null;
            PopupService.Instance.HideBusyOverlay();
        }

        // Units to send: master codes + voucher rows + deleted vouchers.
        private int sendTotal() =>
            (_last?.SendMasterCodesByType.Sum(kv => kv.Value.Count) ?? 0)
            + (_last?.SendVoucherRowsByType.Sum(kv => kv.Value.Count) ?? 0)
            + (_last?.SendDeletedVouchers.Count ?? 0);

        // Units to receive: masters + vouchers (including deletions).
        private int receiveTotal() =>
            (_last?.MasterReceive.Values.Sum() ?? 0)
            + (_last?.VoucherReceive.Values.Sum(v => v.Count + v.DeletionCount) ?? 0);

        /// <summary>The per-operation EVENT LOG (VB WriteLog): decides the file —
        /// "MastSyncCCC(x-y).txt" masters-only / "VchSyncCCC(x-y).txt" otherwise — writes the
        /// "*** Data Synchronization on … ***" header line now, then returns the per-line sink:
        /// every line is written to the running in-mem copy and — when the export folder is
        /// configured — appended to the file.</summary>
        private Action<string> syncLog(bool mastersOnly)
        {
            // A fresh builder per run means the user log saved afterwards holds only this run's
            // lines.
            _eventLog = new System.Text.StringBuilder();
            _syncLogPath = null;

            try
            {
                string exportFolder = GSTFunc.GetAppPathForExport(out _);
                if (!string.IsNullOrWhiteSpace(exportFolder)) // no export folder ⇒ no log file
                {
                    _syncLogPath = Path.Combine(exportFolder, syncLogFileName(mastersOnly));
                    FileIOHelper.AppendStringToFile(_syncLogPath,
                        "*** Data Synchronization on " + System.DateTime.Now.ToString() + " ***",
                        singleByte: false, wait: false);
                }
            }
            catch
            {
                // Without a usable path, lines still go to the in-memory copy.
                _syncLogPath = null; // a log-folder failure must never break the sync run
            }

            return line =>
            {
                _eventLog.AppendLine(line);
                if (!string.IsNullOrEmpty(_syncLogPath))
                {
                    try { FileIOHelper.AppendStringToFile(_syncLogPath, line, singleByte: false, wait: false); } // VB WriteToFile(newLogStr, False)
                    catch { /* logging failure must never break the sync run */ }
                }
            };
        }

        /// <summary>VB WriteLog file name: "MastSync" (masters-only) / "VchSync" + company code
        /// + "(curFYStart-curFYEnd).txt" (CompSettings.CurFY years).</summary>
        private string syncLogFileName(bool mastersOnly)
        {
            string years = Controller.Constants.CompSettings.CurFY.Year + "-" +
                           Controller.Constants.CompSettings.CurFY.AddYears(1).Year;
            // A null config gives no company code, so the name becomes "VchSync(N-N+1).txt". CurFY
            // in year N gives years "N-(N+1)".
            return (mastersOnly ? "MastSync" : "VchSync") + (_cfg?.CompanyCode ?? "") + "(" + years + ").txt"; // MastSync/VchSync + CompanyCode + "(x-y).txt"
        }

        // Masters-only when the direction's voucher counts are empty — send-side counts the
        // voucher rows and deletions to upload; receive-side counts the vouchers (and
        // deletions) the HO has for this branch.
        private bool sendHasVouchers() =>
            (_last?.SendVoucherRowsByType.Sum(kv => kv.Value.Count) ?? 0) > 0
            || (_last?.SendDeletedVouchers.Count ?? 0) > 0;

        private bool receiveHasVouchers() =>
            (_last?.VoucherReceive.Values.Sum(v => v.Count + v.DeletionCount) ?? 0) > 0;

        /// <summary>Post-sync: user log, report, reload, then the success message (VB sync routines).</summary>
        private async Task afterSync(bool ok, SyncDirection direction)
        {
            // Capture the run's events BEFORE the reload and save them to the user log
            // (even with no export folder ⇒ in-mem copy only).
            string eventLog = _eventLog != null && _eventLog.Length > 0 ? _eventLog.ToString() : "Data Synchronization";
            // The user log is saved whether or not the transfer succeeded, and a failure to save
            // it is swallowed. With no lines, the fixed text "Data Synchronization" is stored.
            try { BusyObj.os.SaveConfigUserLog("M02-05-06", "", 1, 5, eventLog); } catch { }
            if (!ok)
            {
                PopupService.Instance.ShowWarning("Data Sync",
                    string.IsNullOrWhiteSpace(_syncErr) ? "Data synchronization could not be completed." : _syncErr);
                return;
            }

            // The reload comes before the success message, so the grids and command states already
            // show the post-sync counts when the message appears.
            await loadHOBOData(showErrors: false);        // VB: reload match counts after the transfer
            string loadErr = null;
            // Company caches are reloaded because the sync changes their stored values. Failures
            // are ignored so the success path still completes.
            try { BusyObj.comp.load(out loadErr); new CompanyService().loadCompSettings(false); } catch { } // reload caches (LastAlteredOn changed during sync) after the sync run
            if (!Enforced)  // VB NoForcedSyncIfBoot gate: a startup-enforced sync doesn't show the success message
            {
                PopupService.Instance.ShowSuccess("Masters/Vouchers Synchronization !", successMessage(direction),
                    onClose: () => promptOpenSyncLog(direction)); // after this dialog ⇒ choice to open the per-direction event log file
            }
        }

        private static string successMessage(SyncDirection direction)
        {
            switch (direction)
            {
                case SyncDirection.Both:
                    return "Vouchers and Masters of Branch/Head Office to Head/Branch Office have been synchronized successfully.";
                default:
                    return "Masters/Vouchers have been synchronized successfully.";
            }
        }

        /// <summary>VB WriteLog: after the success message, asks to open the event-log file
        /// (title "Data Synchronization Log !"): Yes ⇒ open it in the default app.</summary>
        private void promptOpenSyncLog(SyncDirection direction)
        {
            // Returns silently when there is no export folder or nothing was written, so the user
            // is asked only about a file that exists.
            if (string.IsNullOrEmpty(_syncLogPath) || !File.Exists(_syncLogPath)) return; // no log folder / nothing written
            string mode = direction == SyncDirection.Both ? "to/from Server" : "to Server"; // lblBoth : lblModeSend
            string message = "Data Synchronization " + mode + " log has been written in '" + Path.GetFileName(_syncLogPath) + "'. Do you want to open this file ?";
            if (PopupService.Instance.AskYesNo(message, "Data Synchronization Log !"))
            {
                try { System.Diagnostics.Process.Start(_syncLogPath); } catch { }
            }
        }
        #endregion

        /// <summary>
        /// Auto-sync at startup (VB SyncData.DataSyncBOEnforced) — Branch Office + AskForSyncHOData
        /// == Always. When there is data on either side, runs the matching transfer silently
        /// (no confirmations, no Esc abort), then closes the window.
        /// </summary>
        public async void DataSyncEnforced()
        {
            if (!Enforced) return;
            // Relies on LoadData having filled _last first. A null or unvalidated snapshot makes
            // the forced sync a no-op, though the window still closes below.
            if (!(_last?.Validated ?? false)) return;                                       // db / sync-support not OK (VB CheckConfig=1 exclusions)
            if (CompSettings.EnableDataSyncToBO || !CompSettings.EnableDataSyncToHO) return; // not the forced Branch Office + ToHO
            var cfg = ensureConfig();
            if (cfg.AskForSyncHOData != AskForSyncMode.Always) return;                      // AskForSyncHOData == Always only

            bool anyRecv = _last.HasDataToReceive;
            // Any master type with a positive count, or any voucher type with rows or deletions,
            // counts as data to send.
            bool anySend = _last.MasterSend.Values.Any(c => c > 0)
                           || _last.VoucherSend.Values.Any(v => v.Count > 0 || v.DeletionCount > 0);
            // The branch is chosen by which sides have data. Every branch passes allowAbort false,
            // so Esc is not watched.
            if (anySend || anyRecv)
            {
                var svc = newTransfer();
                if (anySend && anyRecv)
                    await runTransfer("Synchronizing data with Head Office. Please wait...", sendTotal() + receiveTotal(),
                        log => svc.SendReceive(cfg, _last, ref _syncErr, log), SyncDirection.Both, allowAbort: false, mastersOnly: !sendHasVouchers() && !receiveHasVouchers()); // no Esc in a forced sync
                else if (anyRecv)
                    await runTransfer("Receiving data from Head Office. Please wait...", receiveTotal(),
                        log => svc.ReceiveFromHO(cfg, ref _syncErr, log), SyncDirection.Receive, allowAbort: false, mastersOnly: !receiveHasVouchers());
                else
                    await runTransfer("Sending data to Head Office. Please wait...", sendTotal(),
                        log => svc.SendToHO(cfg, _last, ref _syncErr, log), SyncDirection.Send, allowAbort: false, mastersOnly: !sendHasVouchers());
            }
            // Closes in every case — the success message is suppressed while Enforced.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private async Task refresh() => await runLoad(showErrors: true);

        private void quit(object parameter) => RequestClose?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Loads the HO/BO data panel and refreshes the collections + command states: builds
        /// the snapshot, reports its error, checks the configuration and handles rejected entries.
        /// </summary>
        private async Task loadHOBOData(bool showErrors)
        {
            var cfg = ensureConfig();
            // The caller's flag state is saved and restored rather than cleared, so a load nested
            // in a transfer does not release the exclusive lock early.
            bool wasBlocked = GlobalVars.exclusiveOperationInProgress; // match VB devEnvLock around DB ops
            GlobalVars.exclusiveOperationInProgress = true;
            try
            {
                _last = await Task.Run(() => _screenService.BuildScreenData(cfg));
            }
            finally
            {
                GlobalVars.exclusiveOperationInProgress = wasBlocked;
            }

            // The message is shown even when Validated is false, since that is where the reason
            // for a failed load arrives.
            if (!string.IsNullOrWhiteSpace(_last.ErrMsg)) // VB MessageBox "Data Sync" with fError/Msg
                PopupService.Instance.ShowWarning("Data Sync", _last.ErrMsg);

            if (_last.Validated)
            {
                // Only warns on a mismatch; the load goes on, and each transfer checks the gate
                // again.
                DataSyncConfigGate.EnsureConfigMatched(cfg); // VB IsConfigMatch(False): mismatch → MessageBox "Invalid Data !"

                // Rejected entries are handled only on a validated snapshot, and before the grids
                // are filled, so a re-read snapshot is the one shown.
                await handleRejectedEntries(cfg);
            }

            populateCollections();
            raiseCommandStates();
            refreshDefaultAction();
        }

        #region Default action (⌂) — DataSync.xaml.vb DefaultActionAssign + lblHome_MouseDown

        /// <summary>Which action the ⌂ home button (top right) / headline double-click triggers
        /// (DataSync.xaml.vb lblDefault) — assigned after each refresh.</summary>
        public DataSyncDefaultAction DefaultAction
        {
            get => _defaultAction;
            private set
            {
                // Assigning an equal value raises no change notification.
                if (_defaultAction == value) return;
                _defaultAction = value;
                OnPropertyChanged(nameof(DefaultAction));
            }
        }

        /// <summary>VB DefaultActionAssign. Runs at the end of every load: Send and Receive
        /// when data waits on both sides, else Send, else Receive, else None.</summary>
        private void refreshDefaultAction()
        {
            bool send = _last?.HasDataToSend ?? false;
            bool recv = _last?.HasDataToReceive ?? false;
            // Both sides take priority, then send, then receive. With nothing pending the action
            // is None.
            DefaultAction = send && recv ? DataSyncDefaultAction.SendAndReceive
                          : send         ? DataSyncDefaultAction.SendToHO
                          : recv         ? DataSyncDefaultAction.ReceiveFromHO
                          : DataSyncDefaultAction.None;
        }
        #endregion

        #region Rejected entries (VB HORejectedEntriesList + lblModeReceive_MouseDown)

        /// <summary>
        /// VB RejectedEntriesList: when the BO still holds HO-returned rejections —   <br/>
        /// 1. ask "Total 'N'  vouchers/masters have been rejected by head office, do you want
        ///    to see the details ?" — Yes ⇒ write the detail file &lt;Comp&gt;SyncError.txt in
        ///    the export folder and open it, then
        /// 2. ask "Do you want to resend rejected vouchers/masters entries ?" — Yes ⇒ re-arm
        ///    every such row on the BO; then
        /// 3. delete the rejection records.
        /// Not run during an enforced sync.
        /// </summary>
        private async Task handleRejectedEntries(CentralServerConfigDTO cfg)
        {
            var rejected = _last.Rejected;
            if (rejected == null || rejected.Count == 0) return;
            // Checked after the count so an enforced startup sync never blocks on these prompts.
            if (Enforced) return;

            // A No here skips both the resend question and the deletion, so the rejection records
            // stay and the prompt returns on the next load.
            if (!PopupService.Instance.AskYesNo(
                    "Total '" + rejected.Count + "'  vouchers/masters have been rejected by head office, do you want to see the details ? ",
                    "Error Log !")) return;

            showRejectionDetails(rejected);                    // VB: detail file + open

            bool reArmed = false;
            if (PopupService.Instance.AskYesNo(
                    "Do you want to resend rejected vouchers/masters entries ?", "Rejected Entries !"))
            {
                await Task.Run(() => _screenService.ReArmRejected(rejected));
                reArmed = true;
            }

            // VB: ForcedInvoke(OnRejectedEntriesExecute) — remove the rejection records.
            await Task.Run(() => new DataSyncBOEngine().DeleteRejectedOnHO(cfg, rejected.Select(r => r.Uid).ToList(), out _));

            // Re-read the snapshot only after a re-arm.
            if (reArmed)
            {
                // Only the snapshot and command states are refreshed here. loadHOBOData fills the
                // grids and default action right after this returns.
                _last = await Task.Run(() => _screenService.BuildScreenData(cfg));
                raiseCommandStates();
            }
        }

        /// <summary>VB RejectedEntriesList detail lines → sync-error file in the export folder,
        /// opened in the default app.</summary>
        private void showRejectionDetails(System.Collections.Generic.List<RejectedRowDTO> rejected)
        {
            try
            {
                var masterCfg = new MastConfigService();
                var lines = new System.Text.StringBuilder();
                bool mastersHeader = false;
                bool vouchersHeader = false;
                foreach (var r in rejected)
                {
                    // Type 1 is treated as a master row; every other value is listed as a voucher.
                    if (r.Type == 1)
                    {
                        // Each section header is written once, on the first row of its kind, so
                        // masters and vouchers each get one heading even when the rows are mixed.
                        if (!mastersHeader) { lines.AppendLine("***************************************************").AppendLine("Masters Details").AppendLine("***************************************************").AppendLine(); mastersHeader = true; }
                        lines.AppendLine(masterCfg.MasterType2Name(r.VMType) + "     :'" + r.MasterName + "     ': '" + r.StrError + "'").AppendLine();
                    }
                    else
                    {
                        if (!vouchersHeader) { lines.AppendLine("***************************************************").AppendLine("Vouchers Details").AppendLine("***************************************************").AppendLine(); vouchersHeader = true; }
                        lines.AppendLine(Controller.Helpers.CommonFnc.vchType2FullName(r.VMType) + "     : Series: '" + r.VchSrName + "' : Vch. No.      :'" + r.VchNo + "': Vch. Date      :'" + (r.Date.HasValue ? Controller.Helpers.CommonFnc.formatDate(r.Date.Value, true) : "") + "': Error      :'" + r.StrError + "'").AppendLine();
                    }
                }
                string exportFolder = GSTFunc.GetAppPathForExport(out _);
                // Without an export folder the built text is dropped and nothing is opened.
                if (string.IsNullOrWhiteSpace(exportFolder)) return; // only when the export folder is valid
                // A missing config or company code gives the bare name "SyncError.txt". Appending
                // keeps earlier runs' details in the same file.
                string path = Path.Combine(exportFolder, _cfg?.CompanyCode + "SyncError.txt");
                FileIOHelper.AppendStringToFile(path, lines.ToString(), singleByte: false, wait: true);
                try { System.Diagnostics.Process.Start(path); } catch { }
            }
            catch { /* detail-file failure must never break the load */ }
        }
        #endregion

        /// <summary>
        /// The configuration is loaded once on first use and kept for the window's lifetime, so
        /// changes made elsewhere afterwards are not seen here.
        /// </summary>
        private CentralServerConfigDTO ensureConfig() => _cfg ?? (_cfg = DataSyncBOConfigService.LoadCentralServerConfig());

        private void raiseCommandStates()
        {
            (UnTaggedVoucherSeriesCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (UnNumberedVouchersCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (UnApprovedVouchersCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (MastersVoucherInvalidMCCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (SendDataToHOCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (ReceiveDataFromHOCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (SendReceiveDataCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>Fills the 4 grids: left and right rows interleaved, in the same order as the screenshot.</summary>
        private void populateCollections()
        {
            fill(MastersToSend,    MasterLeft, MasterRight, send: true,  master: true);
            fill(VouchersToSend,   VoucherLeft, VoucherRight, send: true,  master: false);
            fill(MastersToReceive, MasterLeft, MasterRight, send: false, master: true);
            fill(VouchersToReceive, VoucherLeft, VoucherRight, send: false, master: false);
        }

        private void fill(ObservableCollection<SyncCountItem> target,
                          (string name, int code)[] left, (string name, int code)[] right,
                          bool send, bool master)
        {
            target.Clear();
            // Rows interleave left and right. For example, 7 left and 8 right entries give 15
            // items: L0, R0, … L6, R6, then R7 alone.
            int rows = Math.Max(left.Length, right.Length);
            for (int i = 0; i < rows; i++)
            {
                if (i < left.Length) target.Add(makeItem(left[i], send, master));
                if (i < right.Length) target.Add(makeItem(right[i], send, master));
            }
        }

        private SyncCountItem makeItem((string name, int code) row, bool send, bool master)
        {
            var (count, deletion) = lookup(row.code, send, master);
            return new SyncCountItem { Name = row.name, TypeCode = row.code, Count = count, DeletionCount = deletion };
        }

        private (int count, int deletion) lookup(int code, bool send, bool master)
        {
            // Before the first load every row shows zero, so the grids are populated by the
            // constructor.
            if (_last == null) return (0, 0);

            if (master)
                return ((send ? _last.MasterSend : _last.MasterReceive).TryGetValue(code, out var c) ? c : 0, 0);

            // Negative codes are not looked up in the voucher maps. They are read from the
            // snapshot's separate counters by specialCount.
            if (code < 0) return (specialCount(code, send), 0);

            return (send ? _last.VoucherSend : _last.VoucherReceive).TryGetValue(code, out var v)
                ? (v.Count, v.DeletionCount)
                : (0, 0);
        }

        private int specialCount(int code, bool send)
        {
            switch (code)
            {
                case SP_BANK_RECO:    return send ? _last.SendBankReco : _last.RecvBankReco;
                case SP_CANCEL_ORDER: return send ? _last.SendClearedOrders : _last.RecvClearedOrders;
                case SP_CANCEL_QTN:   return send ? _last.SendClearedQtns : _last.RecvClearedQtns;
                case SP_CANCEL_INDENT: return send ? _last.SendClearedIndts : _last.RecvClearedIndts;
                default:              return 0;
            }
        }
        #region Rows (caption + master/voucher type code)

        private static readonly (string name, int code)[] MasterLeft =
        {
            ("Unit", 8),
            ("TDS Category", 22),
            ("Acc. Group", 1),
            ("Salesman", 19),
            ("Account", 2),
            ("Item Group", 5),
            ("Item Mast", 6),
        };

        private static readonly (string name, int code)[] MasterRight =
        {
            ("Sale Type", 13),
            ("Purc. Type", 14),
            ("Bill Sundries", 9),
            ("Bill Ref Group", 52),
            ("Discount Structure", 30),
            ("MarkUp Structure", 31),
            ("Scheme", 32),
            ("Tax Category", 25),
        };

        private static readonly (string name, int code)[] VoucherLeft =
        {
            ("Purchase Order", 13),
            ("Sale Order", 12),
            ("Material Receipt", 4),
            ("Material Issue", 11),
            ("Purchase", 2),
            ("Sale", 9),
            ("Purc. Return", 10),
            ("Sale Return", 3),
            ("Stock Transfer", 5),
            ("Stock Journal", 8),
            ("Journal", 16),
        };

        private static readonly (string name, int code)[] VoucherRight =
        {
            ("Payment", 19),
            ("Receipt", 14),
            ("Contra", 15),
            ("DebitNote", 17),
            ("Credit Note", 18),
            ("Sale Quotation", 26),
            ("Purc. Quotation", 27),
            ("Bank Reco. Entries", SP_BANK_RECO),
        };
        #endregion

        private enum SyncDirection
        {
            Send = 0,
            Receive = 1,
            Both = 2,
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
