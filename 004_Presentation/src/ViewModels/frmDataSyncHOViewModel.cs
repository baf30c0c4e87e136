/*
 * Drives the head-office pass that saves masters and vouchers received from branch offices, run
 * either once for a given branch or for every branch code waiting on the server. The constructor
 * wires the collaborators, may purge bank-reconciliation entries, fills the counts when a branch
 * is given and, in Automate mode, arms a timer that fires StartSavingCommand. startSaving runs the
 * whole pass inside the command call: a series-configuration check, handling of entries rejected
 * by the branch office, then load and save through the engine. Every step reads the shared
 * _branchCode, _stopSync and _cts. Quit and view closing set _stopSync and cancel the token, and
 * the progress sink pumps the dispatcher so the status texts can repaint mid-run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the head-office data-sync window that saves the masters
    /// and vouchers received from branch offices, either automatically or
    /// manually branch by branch.
    /// </summary>
    public class frmDataSyncHOViewModel : INotifyPropertyChanged
    {
        // ---------- Collaborators ----------
        private readonly IDataSyncEngine _engine;
        /// <summary>
        /// Supplies the pending counts, the branch codes to process and the records rejected by the
        /// branch office.
        /// </summary>
        private readonly IDataSyncQueueRepository _queue;
        private readonly IReceiveDataFromBoServices _services;
        private readonly DataSyncReportWriter _report = new DataSyncReportWriter();
        /// <summary>
        /// Created fresh by each startSaving, so every engine call below that reads _cts.Token must
        /// run inside a start; quit and OnViewClosing cancel it.
        /// </summary>
        private CancellationTokenSource _cts;

        // ---------- Window-scoped state ----------
        private bool _stopSync;
        /// <summary>
        /// Set only by requestClose, so OnViewClosing can tell a close started here from one
        /// started by the view.
        /// </summary>
        private bool _closeRequested;
        /// <summary>
        /// Exists only in Automate mode and is nulled after its single useful tick.
        /// </summary>
        private DispatcherTimer _automateTimer;
        /// <summary>
        /// Makes the timer start the run at most once, even if another tick is already queued.
        /// </summary>
        private bool _startSync;
        /// <summary>
        /// Read only in runManual, where true skips the completion popup and closes directly.
        /// </summary>
        private bool _demoFound;
        /// <summary>
        /// The branch every helper reads; runManual overwrites it on each pass of its loop.
        /// </summary>
        private long _branchCode;

        // ---------- Messages ----------
        public const string StatusLoading = "Loading Master and Vouchers for Synchronization ! ";
        public const string AskAbort = "Do you want to abort the operation ?";
        public const string TitleAbort = "Abort !";
        public const string DoneOk = "Process completed successfully.";
        public const string DoneWithRejections = "Process completed successfully with some rejection.";
        public const string TitleDataSync = "Data Sync !";
        public const string AskResend = "Do you want to resend rejected vouchers/masters entries ?";
        public const string TitleRejected = "Rejected Entries !";
        public const string TitleErrorLog = "Error Log !";
        public const string TitleInvalidData = "Invalid Data !";
        /// <summary>
        /// Shown by checkVchSeriesConfig just before the file listing the offending series is
        /// opened.
        /// </summary>
        public const string SeriesConfigAbortMsg = "Some series are available in this company having voucher numbering is 'Not Required' in which Sync is enable. You can not proceed.";

        // ---------- Public entry points ----------
        /// <summary>
        /// Manual mode with no initial branch.
        /// </summary>
        public frmDataSyncHOViewModel()
            : this(
                  ServiceRegistry.Resolve<IDataSyncEngine>(),
                  ServiceRegistry.Resolve<IDataSyncQueueRepository>(),
                  ServiceRegistry.Resolve<IReceiveDataFromBoServices>(),
                  false,
                  0L)
        {
        }

        /// <summary>
        /// Commands are created before anything sets IsProcessing, because its setter raises
        /// CanExecuteChanged on StartSavingCommand.
        /// </summary>
        public frmDataSyncHOViewModel(IDataSyncEngine engine,
                                      IDataSyncQueueRepository queue,
                                      IReceiveDataFromBoServices services,
                                      bool automate,
                                      long branchCode)
        {
            _engine = engine;
            _queue = queue;
            _services = services;
            Automate = automate;
            _branchCode = branchCode;

            // Start is disabled while a run is active; the IsProcessing setter re-queries this
            // predicate.
            StartSavingCommand = new RelayCommand(startSaving, delegate { return !IsProcessing; });
            QuitCommand = new RelayCommand(quit);

            // Runs on every construction, before any counts are read.
            if (!_services.EnableBankReco)
            {
                _queue.DeleteBankRecoEntriesFromDataSync(SyncRecordType.XmlFromBoDeleted);
            }

            // Initial counts are only available when a branch was supplied.
            if (_branchCode != 0L)
            {
                // With branch code 0, as from the parameterless constructor, the texts stay empty
                // until runManual fills them for each branch.
                loadInitialCounts();
            }

            // Does nothing unless Automate was passed as true.
            startAutomateTimer();

            // The back arrow is bound to quit, so it shows the same abort prompt as the Quit
            // button during a run.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Data Sync",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit)
                }
            };
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ---------- Bindable properties ----------
        private string _headerText = "";
        /// <summary>
        /// These text properties are set only inside this class, and each set raises
        /// PropertyChanged for the binding.
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            private set { _headerText = value; OnPropertyChanged(); }
        }

        private string _noteText = "";
        public string NoteText
        {
            get { return _noteText; }
            private set { _noteText = value; OnPropertyChanged(); }
        }

        private string _delNoteText = "";
        public string DelNoteText
        {
            get { return _delNoteText; }
            private set { _delNoteText = value; OnPropertyChanged(); }
        }

        private string _statusText = "";
        public string StatusText
        {
            get { return _statusText; }
            private set { _statusText = value; OnPropertyChanged(); }
        }

        private bool _isProcessing;
        /// <summary>
        /// The setter is public and re-raises CanExecuteChanged, so the start button enables and
        /// disables with the run.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                OnPropertyChanged();
                (StartSavingCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Mode-keyed label — "Stop Saving" while Automate, "Quit" otherwise.
        /// </summary>
        public string QuitCaption
        {
            // Automate is set only in the constructor, so this caption never needs a change
            // notification.
            get { return Automate ? "Stop Saving" : "Quit"; }
        }

        public bool ShowOkButton
        {
            // False in Automate mode, where the timer starts the run.
            get { return !Automate; }
        }

        public bool Automate { get; private set; }

        public ICommand StartSavingCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Reads the counts for the current branch and fills the header and
        /// note texts.
        /// </summary>
        private void loadInitialCounts()
        {
            long delCount;
            // One call returns the to-save count and passes the to-delete count back through the
            // out parameter.
            long saveCount = _queue.GetXmlCountFromHo(_branchCode, out delCount);
            long rejByBoCount = _queue.GetXmlCountInHoRejectedByBo(_branchCode);

            HeaderText = BuildHeader(_services.MasterCode2NameIfExist(_branchCode));
            NoteText = BuildNoteTotal(saveCount);
            // Unlike runManual, this note also shows the count of entries rejected by the branch
            // office.
            DelNoteText = BuildDelNoteWithRejectedByBo(delCount, rejByBoCount);
        }

        /// <summary>
        /// In Automate mode, starts saving once after a two-second delay.
        /// </summary>
        private void startAutomateTimer()
        {
            if (!Automate) return;
            // The first tick comes about two seconds after construction, which lets the window
            // show first.
            _automateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
            _automateTimer.Tick += delegate
            {
                // A tick that arrives after the run has started does nothing.
                if (_startSync) return; // second tick after Stop in-flight
                _startSync = true;
                // Stopping and dropping the timer makes this a one-shot delay.
                _automateTimer.Stop();
                _automateTimer = null;
                // Goes through CanExecute, so nothing starts if a run is already in progress.
                if (StartSavingCommand.CanExecute(null)) StartSavingCommand.Execute(null);
            };
            _automateTimer.Start();
        }

        // ---------- Start / Run orchestration ----------

        private void startSaving(object parameter)
        {
            // Guards re-entry, since dispatcher pumping during a run can deliver another command
            // call.
            if (IsProcessing) return;
            IsProcessing = true;
            // Per-run state is reset here, so a stop from an earlier run does not carry over.
            _stopSync = false;
            _cts = new CancellationTokenSource();
            try
            {
                if (Automate) runAutomate();
                else runManual();
            }
            finally
            {
                // The finally block clears IsProcessing even when an exception escapes, which
                // re-enables the start button.
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Progress sink that updates the status texts and then lets the
        /// dispatcher process pending work so the refresh is shown.
        /// </summary>
        private IProgress<SyncProgressDTO> pumpProgress()
        {
            // Each call returns a new sink, and the engine invokes Report synchronously on the
            // calling thread.
            return new DispatcherPumpProgress(p =>
            {
                onProgress(p);
                // Invoking an empty delegate at Background priority blocks until queued work of
                // higher priority, such as layout, rendering and input, has run, so the new texts
                // are painted.
                Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// Manual mode: runs one full check + save cycle for every branch code
        /// waiting on the server.
        /// </summary>
        private void runManual()
        {
            // checkVchSeriesConfig clears this text at the start of each branch.
            StatusText = StatusLoading;
            // Becomes true once any branch passes the series check; with no branch codes at all,
            // the window closes with no popup.
            bool vWasAnyCompleted = false;
            foreach (long branchCode in _queue.GetBranchCodeColFromServer())
            {
                _branchCode = branchCode;
                // A false result, which also covers a stop requested during the check, skips to
                // the next branch code.
                if (!checkVchSeriesConfig()) continue;

                vWasAnyCompleted = true;
                // Rejected entries are handled before the counts for this branch are read.
                showListOfRejectedEntriesByBo();
                long delCount;
                long saveCount = _queue.GetXmlCountFromHo(_branchCode, out delCount);
                HeaderText = BuildHeader(_services.MasterCode2NameIfExist(_branchCode));
                NoteText = BuildNoteTotal(saveCount);
                DelNoteText = BuildDelNoteTotal(delCount);

                runOneBranch();
                // A stop requested during the save ends the loop, so later branches are not
                // processed.
                if (_stopSync) break;
            }

            // After a stop neither the popup nor requestClose runs, and the window stays open
            // until Quit is pressed again.
            if (!_stopSync)
            {
                if (!_demoFound && vWasAnyCompleted)
                {
                    // The popup closes the window from its callback, and the message reflects
                    // whether the engine recorded rejections.
                    PopupService.Instance.ShowSuccess(TitleDataSync,
                        _engine.RejFound ? DoneWithRejections : DoneOk,
                        () => requestClose());
                }
                else
                {
                    requestClose();
                }
            }
        }

        /// <summary>
        /// Automate mode: one pass for the current branch, then close.
        /// </summary>
        private void runAutomate()
        {
            // Uses the branch passed to the constructor and closes the window whether the check
            // passes or fails.
            if (!checkVchSeriesConfig()) { requestClose(); return; }
            StatusText = StatusLoading;
            runOneBranch();
            // Closes even when the user stopped the run.
            requestClose();
        }

        /// <summary>
        /// Loads and saves the pending batch of the current branch.
        /// </summary>
        private void runOneBranch()
        {
            // A false result skips the branch without saving anything.
            if (!_engine.LoadCurrentBranchMaster(_branchCode)) return;

            // The error callback asks the user whether to continue; on No it sets _stopSync and
            // returns true, and on Yes it returns false.
            var masterToSave = _engine.LoadSyncBatch(_branchCode,
                err =>
                {
                    bool goOn = PopupService.Instance.AskYesNo(BuildAskContinueAfterError(err), TitleInvalidData);
                    if (!goOn) _stopSync = true;
                    return !goOn;
                });

            StatusText = "";
            // A stop chosen in that prompt ends the branch before anything is saved.
            if (_stopSync) return;

            _engine.SyncXmlInHo(masterToSave, pumpProgress(), _cts.Token);
            // Lines the engine collected during the save are written to a report only when there
            // is at least one.
            if (_engine.ErrorFileLines.Count > 0)
                _report.WriteDuplicateVoucherLines(_engine.ErrorFileLines);
            StatusText = "";
        }

        /// <summary>
        /// Aborts when sync is enabled for series whose voucher numbering is
        /// "Not Required", showing the offending series in a file.
        /// </summary>
        private bool checkVchSeriesConfig()
        {
            if (!_engine.LoadCurrentBranchMaster(_branchCode)) return false;

            // The engine reports through the same pumping progress sink and returns the error
            // lines through allErrors.
            bool configOk = _engine.CheckVchSeriesConfigOfBo(out IReadOnlyList<string> allErrors, pumpProgress(), _cts.Token);

            StatusText = "";
            // A stop is tested before the result, so a stopped check returns false even when the
            // configuration is fine.
            if (_stopSync) return false;

            if (configOk) return true;

            PopupService.Instance.ShowWarning(TitleAbort, SeriesConfigAbortMsg, null);
            // openDoc ignores a null or empty path, so the warning can appear without a file.
            openDoc(_report.ShowErrorInFile(allErrors));
            return false;
        }

        /// <summary>
        /// Offers to show the entries rejected by the branch office, then
        /// either marks them for resending or deletes them.
        /// </summary>
        private void showListOfRejectedEntriesByBo()
        {
            long rejCount = _queue.GetXmlCountInHoRejectedByBo(_branchCode);
            // With no rejected entries, there is no prompt at all.
            if (rejCount <= 0) return;

            string branchName = _services.MasterCode2NameIfExist(_branchCode);
            // Declining to view the details leaves the rejected entries untouched, neither resent
            // nor deleted.
            if (!PopupService.Instance.AskYesNo(BuildAskShowRejected(rejCount, branchName), TitleErrorLog))
                return;

            IReadOnlyList<SyncRecordDTO> rejected = _queue.GetRejectedDataSyncColByBo(SyncRecordType.RecdFromBm, _branchCode);
            foreach (var r in rejected)
            {
                // Vouchers without a series name get one by mapping the code to a master name and
                // then to its series.
                if (r.Kind == SyncEntityKind.Voucher && string.IsNullOrWhiteSpace(r.VchSrName))
                    r.VchSrName = _services.MasterName2Series(_services.MasterCode2NameIfExist(r.VchSrCode));
            }

            // The details file is opened only while no stop has been requested.
            if (!_stopSync)
                openDoc(_report.ShowDetailsOfRejectDataSync(rejected,
                    vmType => _services.MasterType2Name(vmType),
                    vmType => _services.VchType2FullName(vmType)));

            // Yes marks the entries for resending, unless a stop was requested; No deletes them
            // through the engine.
            if (PopupService.Instance.AskYesNo(AskResend, TitleRejected))
            {
                if (!_stopSync)
                    _queue.UpdateRecTypeInHoOfRejectedEntries(SyncRecordType.RecdFromBm, _branchCode);
            }
            else
            {
                _engine.DeleteRejectedDataByBo(rejected, pumpProgress(), _cts.Token);
                StatusText = "";
            }
        }

        /// <summary>
        /// These pure formatters return the status, note and prompt texts. For example,
        /// BuildNoteProgress(120, 100, 3) gives "Total Entries To Be Saved :   '120'    ;
        /// Entries Saved :   '100'    ;    Entries Rejected :   '3'".
        /// </summary>
        public static string BuildHeader(string branchName) =>
            $"Saving Master And Vouchers Received from Branch : '{branchName}'";

        public static string BuildNoteTotal(long total) =>
            $"Total Entries To Be Saved :   '{total}'";

        public static string BuildNoteProgress(long total, long saved, long rejected) =>
            $"Total Entries To Be Saved :   '{total}'    ;    Entries Saved :   '{saved}'    ;    Entries Rejected :   '{rejected}'";

        public static string BuildDelNoteWithRejectedByBo(long deletedCount, long rejectedByBo) =>
            $"Total Entries To Be Deleted :  '{deletedCount}'     Total Entries Rejected by BO : '{rejectedByBo}";

        public static string BuildDelNoteTotal(long deletedCount) =>
            $"Total Entries To Be Deleted :  '{deletedCount}'";

        public static string BuildDelNoteDeletedProgress(long total, long deleted, long rejected) =>
            $"Total Entries To Be Deleted :   '{total}'    ;    Entries Deleted :   '{deleted}'    ;    Entries Rejected :   '{rejected}'";

        /// <summary>
        /// The flag picks the wording: true gives "Saved ", false gives "Saving ".
        /// </summary>
        public static string BuildMasterStatus(bool saved, string typeName, string masterName) =>
            $"{(saved ? "Saved " : "Saving ")}{typeName} :'{masterName}' ";

        public static string BuildVoucherStatus(bool saved, string typeName, string series, string date, string vchNo) =>
            $"{(saved ? "Saved " : "Saving ")}{typeName} :  Series-'{series}', Date-'{date}', and Voucher No.-'{vchNo}' ";

        public static string BuildBankRecoStatus(bool saved, string typeName, string series, string date, string vchNo) =>
            $"{(saved ? "Saved Bank Reconciliation Entries " : "Saving bank Reconciliation Entries ")}{typeName} :  Series-'{series}', Date-'{date}', and Voucher No.-'{vchNo}' ";

        public static string BuildCancelStatus(bool saved, string kind, string typeName, string date, string vchNo) =>
            $"{(saved ? "Saved " : "Saving ")}{kind} Cancellation Entries {typeName} , Date-'{date}', and Voucher No.-'{vchNo}' ";

        public static string BuildDeleteStatus(bool deleted, string typeName, string series, string date, string vchNo) =>
            $"{(deleted ? "Deleted " : "Deleting ")}{typeName} :  Series-'{series}', Date-'{date}', and Voucher No.-'{vchNo}' ";

        public static string BuildAskShowRejected(long total, string branchName) =>
            $"Total '{total}'  vouchers/masters had rejected by branch office ( {branchName} ),do you want to see the details ? ";

        public static string BuildAskContinueAfterError(string msg) =>
            $"Error found during synchronization ( '{msg}' ). Do you want to continue ?  ";

        /// <summary>
        /// index and count are shown as a fraction, such as 3 / 10.
        /// </summary>
        public static string BuildSeriesCheckStatus(bool checkedDone, string vchName, string seriesName, long index, long count) =>
            $"{(checkedDone ? "Checked" : "Checking")} Voucher Type- '{vchName}' and Series-'{seriesName} for voucher numbering 'Not Required'  {index} / {count}";

        public static string BuildDeleteRejectedMasterStatus(string typeName, string masterName, long index, long count) =>
            $"Deleting rejected record by branch office from server : {typeName}-{masterName} : {index}/{count}";

        public static string BuildDeleteRejectedVoucherStatus(string typeName, string series, string date, string vchNo, long index, long count) =>
            $"Deleting rejected record by branch office from server : Vch. Type-'{typeName}', Series-'{series}', Date-'{date}', and Vch. No.-'{vchNo}' : {index}/{count}";

        private void onProgress(SyncProgressDTO p)
        {
            // Reports without a record are ignored.
            if (p == null || p.Record == null) return;
            SyncRecordDTO r = p.Record;
            // The date is formatted once here and used by the voucher cases.
            string date = CommonFnc.formatDate(r.Date, false);

            switch (p.Phase)
            {
                case SyncPhase.SaveXmlProgress:
                    StatusText = r.Kind == SyncEntityKind.Master
                        ? BuildMasterStatus(p.Saved, _services.MasterType2Name(r.VmType), r.MasterName)
                        : BuildVoucherStatus(p.Saved, _services.VchType2FullName(r.VmType), r.VchSrName, date, r.VchNo);
                    // The counts come from the engine on each report, so the note tracks progress
                    // live.
                    NoteText = BuildNoteProgress(p.Total, p.SaveCount, p.RejCount);
                    break;
                // Bank reconciliation and cancellation progress goes to DelNoteText, but uses the
                // save-note format.
                case SyncPhase.BankReconciliation:
                    StatusText = BuildBankRecoStatus(p.Saved, _services.VchType2FullName(r.VmType), r.VchSrName, date, r.VchNo);
                    DelNoteText = BuildNoteProgress(p.Total, p.SaveCount, p.RejCount);
                    break;
                case SyncPhase.OrderCancellation:
                case SyncPhase.QuotationCancellation:
                case SyncPhase.IndentCancellation:
                    // Maps the three cancellation phases to the word shown in the status.
                    string kind = p.Phase == SyncPhase.OrderCancellation ? "Order" : p.Phase == SyncPhase.QuotationCancellation ? "Quotation" : "Indent";
                    StatusText = BuildCancelStatus(p.Saved, kind, _services.VchType2FullName(r.VmType), date, r.VchNo);
                    DelNoteText = BuildNoteProgress(p.Total, p.SaveCount, p.RejCount);
                    break;
                case SyncPhase.Deletion:
                    StatusText = BuildDeleteStatus(p.Saved, _services.VchType2FullName(r.VmType), r.VchSrName, date, r.VchNo);
                    DelNoteText = BuildDelNoteDeletedProgress(p.Total, p.SaveCount, p.RejCount);
                    break;
                // This phase uses Done rather than Saved, and uses SaveCount as the running index.
                case SyncPhase.SeriesConfigCheck:
                    StatusText = BuildSeriesCheckStatus(p.Done, _services.VchType2FullName(r.VmType), r.VchSrName, p.SaveCount, p.Total);
                    break;
                // Phases without a case here leave the texts unchanged.
                case SyncPhase.DeleteRejectedByBo:
                    StatusText = r.Kind == SyncEntityKind.Master
                        ? BuildDeleteRejectedMasterStatus(_services.MasterType2Name(r.VmType), r.MasterName, p.SaveCount, p.Total)
                        : BuildDeleteRejectedVoucherStatus(_services.VchType2FullName(r.VmType), r.VchSrName, date, r.VchNo, p.SaveCount, p.Total);
                    break;
            }
        }

        // ---------- Quit / cancel ----------
        private void quit(object parameter)
        {
            // While a sync is running, ask before aborting it; otherwise close.
            if (IsProcessing && !_stopSync)
            {
                // Answering No lets the run continue.
                if (!PopupService.Instance.AskYesNo(AskAbort, TitleAbort))
                    return;
                // Quit does not close the window here; the running method checks _stopSync and
                // decides whether to close.
                _stopSync = true;
                if (_cts != null) _cts.Cancel();
                return;
            }
            // Closes directly when no run is active or a stop is already pending.
            requestClose();
        }

        /// <summary>
        /// Called when the view is closing by any path. If a sync is still
        /// running and the close was not requested by this ViewModel, the run
        /// is stopped; the Closed event is always raised.
        /// </summary>
        public void OnViewClosing()
        {
            // A close started by the view during a run stops the run, the same way Quit does.
            if (!_closeRequested && IsProcessing && !_stopSync)
            {
                _stopSync = true;
                if (_cts != null) _cts.Cancel();
            }
            // Closed is raised on every call, whatever the state of the run.
            Closed?.Invoke(this, EventArgs.Empty);
        }

        // ---------- ViewModel-to-view communication ----------
        public event EventHandler RequestClose;
        public event EventHandler Closed;

        private void requestClose()
        {
            // The flag is set before the event so that an OnViewClosing triggered by this close
            // sees it.
            _closeRequested = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private static void openDoc(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            // The path is opened through the shell, and any failure to launch is ignored.
            try { System.Diagnostics.Process.Start(path); }
            catch (Exception) { }
        }

        // ---------- INotifyPropertyChanged ----------
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Unlike Progress&lt;T&gt;, which posts to the captured context, this calls the handler
        /// directly and synchronously, so the pumping runs inside the engine's Report call.
        /// </summary>
        private sealed class DispatcherPumpProgress : IProgress<SyncProgressDTO>
        {
            private readonly Action<SyncProgressDTO> _report;
            public DispatcherPumpProgress(Action<SyncProgressDTO> report) => _report = report;
            public void Report(SyncProgressDTO value) => _report(value);
        }
    }
}
