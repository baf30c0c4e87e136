/*
 * Drives the bulk voucher sync window: the user ticks voucher types, optionally narrows each to
 * chosen series, sets a date range and presses OK, and the matching records are queued for
 * exchange. Company settings pick the direction: Head Office pushes to the ticked branches through
 * DataSyncBulkVoucherWriter, while a Branch Office re-queues to Head Office through
 * BulkUpdationToHOService. The Bank Reco. row shares the grid but is split off on both paths and
 * sent by DataSyncBulkBankRecoWriter. Row changes keep the Select All boxes in step through a
 * shared suppress flag. The series picker is hosted through CurrentPopupPage and IsPopupOpen, and
 * RequestClose asks the view to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class frmDataSyncBulkVouchersViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Voucher-type code of the "Bank Reco. Entries" row; both send paths remove rows with this
        /// code from the voucher selection and push them through the bank-reco writer instead.
        /// </summary>
        private const int BankRecoEntries = 201;

        // ── Header / mode ─────────────────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public event EventHandler RequestClose;

        /// <summary>
        /// When both sync flags are set the company counts as Head Office, because ok tests
        /// IsHeadOffice first.
        /// </summary>
        public bool IsHeadOffice => CompSettings.EnableDataSyncToBO;
        public bool IsBranchOffice => CompSettings.EnableDataSyncToHO;
        public bool IsSyncConfigured => IsHeadOffice || IsBranchOffice; // this company is set up for sync

        /// <summary>
        /// The branch-selection grid is only editable at Head Office (it pushes TO the branches it lists).
        /// At a Branch Office the grid is hidden/disabled because the destination is the head office itself.
        /// </summary>
        public bool IsBranchPanelEnabled => IsHeadOffice;

        /// <summary>
        /// Read once by the constructor for the top bar title and never raises a change
        /// notification, so it reflects the settings at construction time.
        /// </summary>
        public string Heading
        {
            get
            {
                if (IsHeadOffice) return "Send Bulk Transactions To Branch Offices";
                if (IsBranchOffice) return "Send Bulk Transactions To Head Office";
                return "Send Bulk Transactions";
            }
        }

        // ── Date range ────────────────────────────────────────────────────────────
        string _startDate;
        /// <summary>
        /// Dates stay as dd-MM-yyyy strings for binding; they are parsed only by validateData and
        /// the send paths.
        /// </summary>
        public string StartDate { get => _startDate; set { _startDate = value; OnPropertyChanged(nameof(StartDate)); } }

        string _endDate;
        public string EndDate { get => _endDate; set { _endDate = value; OnPropertyChanged(nameof(EndDate)); } }

        /// <summary>
        /// The format is exact, so a single-digit day or month without its leading zero fails to
        /// parse.
        /// </summary>
        static bool tryParseDate(string s, out DateTime dt) =>
            DateTime.TryParseExact(s, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

        // ── Voucher-type rows (two parallel lists) ────────────────────────────────
        public ObservableCollection<VoucherSyncItem> VoucherLeft { get; set; }
        public ObservableCollection<VoucherSyncItem> VoucherRight { get; set; }

        /// <summary>
        /// Re-enumerates both lists on every use, left list first; a lookup such as vchTypeName
        /// therefore finds a left-list row before a right-list one.
        /// </summary>
        private IEnumerable<VoucherSyncItem> allItems => VoucherLeft.Concat(VoucherRight);

        bool _selectAllVouchers;
        /// <summary>The "Select All" box; checking it checks every row below (both lists).</summary>
        public bool SelectAllVouchers
        {
            get => _selectAllVouchers;
            set
            {
                _selectAllVouchers = value;
                OnPropertyChanged(nameof(SelectAllVouchers));
                // Raising the flag before the loop makes syncSelectAllVouchers return at once for
                // each row change, so the rows are not re-evaluated one by one while being set.
                suppressSelectAllSync = true;
                try
                {
                    foreach (var v in allItems) v.IsChecked = value;
                }
                finally { suppressSelectAllSync = false; }
            }
        }

        /// <summary>
        /// Shared by both Select All setters and both sync methods; it only needs to be true while
        /// one setter's loop runs.
        /// </summary>
        private bool suppressSelectAllSync;

        private void syncSelectAllVouchers()
        {
            if (suppressSelectAllSync) return;
            // With every row ticked the box turns on; unticking any single row turns it off.
            bool all = allItems.All(v => v.IsChecked);
            if (_selectAllVouchers == all) return;   // also stops the SelectAllVouchers setter from re-looping
            // Writes the backing field rather than the property, so the rows themselves are not
            // rewritten.
            _selectAllVouchers = all;
            OnPropertyChanged(nameof(SelectAllVouchers));
        }

        // ── Branch selection (used at Head Office only) ───────────────────────────
        public ObservableCollection<SyncCheckItem> Branches { get; }

        bool _selectAllBranches;
        public bool SelectAllBranches
        {
            get => _selectAllBranches;
            set
            {
                // Unlike the voucher box, setting the same value again is ignored and does not
                // re-tick the branches.
                if (_selectAllBranches == value) return;
                _selectAllBranches = value;
                OnPropertyChanged(nameof(SelectAllBranches));
                suppressSelectAllSync = true;
                try
                {
                    foreach (var b in Branches) b.IsChecked = value;
                }
                finally { suppressSelectAllSync = false; }
            }
        }

        private void syncSelectAllBranches()
        {
            if (suppressSelectAllSync) return;
            // The Count check keeps the box unticked when no branches were loaded, since All on an
            // empty list is true.
            bool all = Branches.Count > 0 && Branches.All(b => b.IsChecked);
            if (_selectAllBranches == all) return;
            _selectAllBranches = all;
            OnPropertyChanged(nameof(SelectAllBranches));
        }

        /// <summary>Load the branch list for the selection grid.</summary>
        private void loadBranches()
        {
            // At a Branch Office the list stays empty, so SelectAllBranches stays false.
            if (!IsHeadOffice) return;
            try
            {
                foreach (var m in new BranchService().getBranchList())
                {
                    if (m == null) continue;
                    // Rows whose B5 is null or false are skipped; GetValueOrDefault turns null
                    // into false.
                    if (m.B5.GetValueOrDefault() == false) continue;
                    string name = m.Name;
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    var item = new SyncCheckItem { Name = name };
                    // Each row reports tick changes back so the branch Select All box follows.
                    item.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(SyncCheckItem.IsChecked)) syncSelectAllBranches(); };
                    Branches.Add(item);
                }
            }
            catch (Exception) { }
        }
        public frmDataSyncBulkVouchersViewModel()
        {
            VoucherSyncItem mk(string name, int vchType) => new VoucherSyncItem { Name = name, VchType = vchType };

            // The number after each name is the voucher-type code handed to the writers and series
            // lookups; 9 rows go left and 10 right.
            VoucherLeft = new ObservableCollection<VoucherSyncItem>(new[]
            {
                mk("Sale Orders", 12), mk("Purchase Orders", 13), mk("Sales", 9), mk("Purchase", 2),
                mk("Sales Return", 3), mk("Purchase Return", 10), mk("Stock Transfer", 5), mk("Stock Journal", 8),
                mk("Material Iss.", 11),
            });
            VoucherRight = new ObservableCollection<VoucherSyncItem>(new[]
            {
                mk("Material Recd.", 4), mk("Payment", 19), mk("Receipt", 14), mk("Journal", 16),
                mk("Contra", 15), mk("Debit Note", 17), mk("Credit Note", 18), mk("Sale Qtn.", 26),
                mk("Purchase Qtn.", 27), mk("Bank Reco. Entries", BankRecoEntries)
            });
            // Subscribed only after both lists exist, because syncSelectAllVouchers reads
            // allItems.
            foreach (var v in allItems) v.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(VoucherSyncItem.IsChecked)) syncSelectAllVouchers(); };

            // Must be created before loadBranches fills it.
            Branches = new ObservableCollection<SyncCheckItem>();

            // default range = start of the financial year to the last voucher date
            StartDate = CompSettings.BegDate.ToString("dd-MM-yyyy");
            // If the last voucher date falls outside the financial year, validateData rejects it
            // when OK is pressed.
            EndDate = CommonFnc.getLastVchDate().ToString("dd-MM-yyyy");
            loadBranches();

            //COMMANDS
            OkCommand = new RelayCommand(ok);

            //TopMenu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The heading is copied here once, so a later change of mode does not update
                    // the title.
                    TitleText = Heading,
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = null,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit)
                }
            };
        }

        // ── Commands ──────────────────────────────────────────────────────────────

        public ICommand OkCommand { get; }

        private void ok(object parameter)
        {
            // With neither flag set nothing is validated or queued.
            if (!IsSyncConfigured) { PopupService.Instance.ShowWarning("Can't Proceed !", "Data synchronization is not enabled for this company."); return; }
            if (IsHeadOffice) okHeadOffice();
            else okBranchOffice();
        }

        /// <summary>
        /// Head Office -> branches. Confirm, queue the selected vouchers for every ticked
        /// branch, write the event log and report the result.</summary>
        private void okHeadOffice()
        {
            // Dates and at least one ticked type are checked before branches are considered.
            if (!validateData()) return;

            // Bank Reco. Entries are no voucher type — they are pushed separately.
            bool pushBankReco = allItems.Any(v => v.IsChecked && v.VchType == BankRecoEntries);
            var items = allItems.Where(v => v.IsChecked && v.VchType != BankRecoEntries).ToList();
            // Ticked branch names are mapped back to codes; names that map to 0 are dropped
            // silently, so ticking only unresolved names ends in the "select at least one branch"
            // warning.
            var branches = Branches.Where(b => b.IsChecked)
                                   .Select(b => new SyncBranchRef { Code = MasterHelper.MasterName2CodeIfExist(b.Name, MasterConstants.BRANCH_MAST), Name = b.Name })
                                   .Where(b => b.Code != 0).ToList();
            var branchCodes = branches.Select(b => b.Code).ToList();
            if (branchCodes.Count < 1)
            {
                PopupService.Instance.ShowWarning("Can't Proceed !", "Please select at least one branch for synchronization."); return;
            }

            // Declining here returns before any rights check or write.
            if (!PopupService.Instance.AskYesNo("Bulk Synchronization process is going to start. Do you wish to continue ?", "Start Data Sync ?")) return;

            // The parse results are not checked because validateData already accepted these
            // strings.
            tryParseDate(StartDate, out var fromDate);
            tryParseDate(EndDate, out var toDate);

            // A fresh list is taken so later edits to the row do not alter the selection; a null
            // list tells the writer to use every series.
            var selections = items.Select(v => new BulkVoucherSelection
            {
                VchType = v.VchType,
                Name = v.Name,
                SeriesCodes = v.SelectedSeriesCodes.Count > 0 ? v.SelectedSeriesCodes.ToList() : null,   // null = every series
            }).ToList();

            // ask about series a chosen branch has no right to receive
            var writer = new DataSyncBulkVoucherWriter();
            // Skipped when only Bank Reco. is ticked; a false result, whether the user cancelled
            // or no branch/series pair was examined, ends the process with no further message.
            if (selections.Count > 0 && !confirmRightsGaps(writer, selections, branches)) return;

            BulkBankRecoResult reco = null;
            BulkVoucherWriteResult result;
            // The progress callbacks re-show this overlay with each message; finally hides it
            // whether the writes succeed or throw.
            PopupService.Instance.ShowBusyOverlay("Synchronizing vouchers. Please wait...");
            try
            {
                // With no voucher types ticked the writer is not called and an empty result object
                // is used.
                result = selections.Count > 0
                    ? writer.WriteVouchersToBranches(selections, branchCodes, fromDate, toDate, busyProgress(), CancellationToken.None)
                    : new BulkVoucherWriteResult();
                if (pushBankReco)
                    reco = new DataSyncBulkBankRecoWriter().PushToBranches(
                        branchCodes, fromDate, toDate, busyProgress("Synchronizing Bank Reco. Entries. Please wait..."));
            }
            catch (Exception ex) { PopupService.Instance.HideBusyOverlay(); PopupService.Instance.ShowError("Could not Sync Data !", "Bulk voucher synchronization failed: " + ex.Message); return; }
            finally { PopupService.Instance.HideBusyOverlay(); }

            // Aborted is tested before Success, so an aborted run shows a warning with the
            // writer's message rather than the failure error.
            if (result.Aborted) { PopupService.Instance.ShowWarning("Can't Send Data !", result.ErrMsg); return; }
            if (!result.Success) { PopupService.Instance.ShowError("Could not Sync Data !", "Bulk voucher synchronization failed: " + result.ErrMsg); return; }

            // The event log is written before deciding which message to show, including when
            // nothing was queued.
            writeEventLog(result.SyncedByType);
            // Counts as nothing queued only when both the vouchers and the bank-reco entries
            // queued zero, or bank reco was not run.
            if (result.VouchersQueued == 0 && (reco == null || reco.EntriesQueued == 0))
            {
                // nothing queued
                string noRight = result.SkippedNoRight > 0
                    ? $"\n\n{result.SkippedNoRight} voucher(s) were skipped because the selected branch office(s) have no right to receive them, or their series is not tagged to the branch."
                    : "";
                PopupService.Instance.ShowWarning("Bulk Voucher Sync !",
                    "No vouchers are available for synchronization." + noRight + bankRecoSummary(reco, toBranches: true));
                // The window stays open on this path whatever askOpenLog returns.
                frmDataSyncBulkMastersViewModel.askOpenLog(result.LogFilePath, "Bulk Voucher synchronization");
                return;
            }

            string msg = $"{result.VouchersQueued} vouchers have been queued successfully.";
            // A positive bank-reco count gets its own line; otherwise bankRecoSummary explains why
            // nothing was sent, or adds nothing when bank reco was not run.
            if (reco != null && reco.EntriesQueued > 0)
                msg += $"\n{reco.EntriesQueued} bank reconciliation entries have been queued successfully.";
            else msg += bankRecoSummary(reco, toBranches: true);
            msg += "\n\nNext Step:\n\nUsers at the respective Branch Offices must run Exchange Data with Head Office to receive these updates.";
            PopupService.Instance.ShowSuccess("Bulk Voucher Sync !", msg, () =>
            {
                // Runs when the success popup is dismissed; the window closes only when askOpenLog
                // returns false.
                if (!frmDataSyncBulkMastersViewModel.askOpenLog(result.LogFilePath, "Bulk Voucher synchronization"))
                    RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Report progress into the busy overlay; the pump also repaints it.</summary>
        private static IProgress<BulkSyncProgress> busyProgress(string heading = "Synchronizing vouchers. Please wait...") =>
            new SimpleProgress(p =>
            {
                // Each report re-shows the overlay with the new message and pumps pending window
                // messages so it repaints while the writer runs synchronously on this thread.
                PopupService.Instance.ShowBusyOverlay(heading, p.Message ?? "");
                Helpers.ComEventSink.DoEvents();
            });

        /// <summary>Bank Reco. line for the final message; empty when nothing was pushed.</summary>
        private static string bankRecoSummary(BulkBankRecoResult reco, bool toBranches)
        {
            // Checks run in order: not run, failed, nothing queued, then the count line; e.g. 3
            // entries queued with no skips gives "3 bank reconciliation entry(s) queued." after a
            // blank line.
            if (reco == null) return "";
            if (!reco.Success) return "\n\nBank Reco. Entries could not be synchronized: " + reco.ErrMsg;
            if (reco.EntriesQueued == 0)
                return reco.SkippedNoRight > 0
                    ? "\n\nBank Reco. Entries were not sent — " + (toBranches
                        ? "the selected branch office(s) have 'Update Bank Reco. in BO' turned off."
                        : "the Head Office has 'Update Bank Reco. in HO' turned off.")
                    : "\n\nNo reconciled entries were found in this date range.";
            string s = $"\n\n{reco.EntriesQueued} bank reconciliation entry(s) queued";
            if (reco.SkippedNotInGroup > 0) s += $"\n{reco.SkippedNotInGroup} skipped — outside the branch's voucher-series group.";
            if (reco.SkippedNoRight > 0) s += $"\n{reco.SkippedNoRight} branch(es) skipped — 'Update Bank Reco. in BO' is off.";
            return s + ".";
        }

        /// <summary>Branch -> Head Office. Confirm, check for unnumbered vouchers and the
        /// Head Office's rights, re-queue the vouchers of the selected types, write the user log.</summary>
        private void okBranchOffice()
        {
            if (!validateData()) return;

            var svc = new BulkUpdationToHOService();
            bool pushBankReco = allItems.Any(v => v.IsChecked && v.VchType == BankRecoEntries);
            var items = allItems.Where(v => v.IsChecked && v.VchType != BankRecoEntries).ToList();

            // The confirmation comes before the unnumbered and rights checks, so cancelling here
            // changes nothing.
            if (!PopupService.Instance.AskYesNo("Bulk Synchronization process is going to start. Do you wish to continue ?", "Start Data Sync ?")) return;

            // the series each type would send: those chosen, or (none chosen) all loaded
            var toCheck = new List<(int vchType, IList<long> seriesCodes)>();
            foreach (var item in items)
            {
                // With no explicit choice every loaded series of the type is checked; a type with
                // no series at all is left out of toCheck.
                IList<long> codes = item.SelectedSeriesCodes.Count > 0
                    ? item.SelectedSeriesCodes
                    : new MasterService().loadAllVchSeries(true, item.VchType).Select(s => (long)s.TmpCode).ToList();
                if (codes.Count != 0) toCheck.Add((item.VchType, codes));
            }

            PopupService.Instance.ShowBusyOverlay("Checking vouchers. Please wait...");
            (int, long)? firstUnNumbered;
            try
            {
                // Returns the type and series code of the first unnumbered voucher found, or null;
                // the overlay is hidden even if this throws, and the exception then leaves ok.
                firstUnNumbered = svc.FirstUnnumbered(toCheck);
            }
            finally { PopupService.Instance.HideBusyOverlay(); }
            // One unnumbered voucher in any checked series blocks the whole send.
            if (firstUnNumbered.HasValue)
            {
                PopupService.Instance.ShowError("Can't Send Data !", unNumberedMsg(firstUnNumbered.Value.Item1, firstUnNumbered.Value.Item2));
                return;
            }

            if (!validateAllSeriesForHO(items, svc)) return;   // narrows each item to its allowed series

            // Rebuilt from allItems rather than items because the rights check may have unticked
            // rows or replaced their series lists; when LoadHORights returned null the lists stay
            // as picked and may be empty.
            var pending = allItems.Where(v => v.IsChecked && v.VchType != BankRecoEntries)
                                  .Select(v => (vchType: v.VchType, seriesCodes: (IList<long>)v.SelectedSeriesCodes)).ToList();
            // If the rights check unticked every type and Bank Reco. is not ticked, the method
            // returns without a message.
            if (pending.Count == 0 && !pushBankReco) return;

            tryParseDate(StartDate, out var fromDate);
            tryParseDate(EndDate, out var toDate);
            BulkBankRecoResult reco = null;
            PopupService.Instance.ShowBusyOverlay("Marking vouchers for synchronization. Please wait...");
            // Pumps messages once so the overlay is drawn before the synchronous re-queue starts.
            Helpers.ComEventSink.DoEvents();
            try
            {
                if (pending.Count > 0) svc.ReQueueVouchers(pending, fromDate, toDate);
                if (pushBankReco)
                    reco = new DataSyncBulkBankRecoWriter().ReQueueToHeadOffice(
                        fromDate, toDate, busyProgress("Synchronizing Bank Reco. Entries. Please wait..."));
            }
            catch { PopupService.Instance.HideBusyOverlay(); PopupService.Instance.ShowError("Could not Sync Data !", "Data Sync could not be completed due to an error."); return; }
            finally { PopupService.Instance.HideBusyOverlay(); }

            // Logs the number of types, with Bank Reco. counted as one; Sales and Payment plus
            // Bank Reco. give 3.
            writeUserLog(pending.Count + (pushBankReco ? 1 : 0));
            PopupService.Instance.ShowSuccess("Data Sync !!",
                "Vouchers as selected above are now ready to be synchronized. Please Go to Data Export/Import -> Exchange Data with Head Office and run the utility to complete the process."
                + bankRecoSummary(reco, toBranches: false));
            // Unlike the Head Office path, the close request follows the success popup call
            // directly rather than from its callback.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ── Validation & messages ─────────────────────────────────────────────────

        /// <summary>
        /// Date range sits inside the current financial year, at least one type ticked.
        /// </summary>
        private bool validateData()
        {
            var begDate = CompSettings.BegDate;
            // The allowed window runs from BegDate to the day before BegDate's next anniversary,
            // both ends inclusive.
            var endDate = CompSettings.BegDate.AddYears(1).AddDays(-1);

            // An unparseable string is reported with the same out-of-range message as a date
            // outside the year.
            if (!tryParseDate(StartDate, out var fromDate) || fromDate < begDate || fromDate > endDate)
            { PopupService.Instance.ShowError("Invalid Date", "Start Date is out of range in current financial year."); return false; }
            if (!tryParseDate(EndDate, out var toDate) || toDate < begDate || toDate > endDate)
            { PopupService.Instance.ShowError("Invalid Date", "End Date is out of range in current financial year."); return false; }
            if (toDate < fromDate) { PopupService.Instance.ShowError("Invalid Date", "End Date can not be less than the Start Date."); return false; }

            // A ticked Bank Reco. row alone satisfies this check.
            if (!allItems.Any(v => v.IsChecked)) { PopupService.Instance.ShowError("Can't Proceed !", "Please select at least one voucher type to synchronize data."); return false; }
            return true;
        }

        /// <summary>
        /// Checks each series to be sent against the Head Office's rights. For each refused
        /// series the user may skip it, skip all further warnings, or cancel. An item keeps
        /// only its allowed series and is unticked when none remain.
        /// </summary>
        private bool validateAllSeriesForHO(List<VoucherSyncItem> items, BulkUpdationToHOService svc)
        {
            var ho = svc.LoadHORights();
            // With no Head Office rights loaded every series is allowed and no row is changed.
            if (ho == null) return true;
            // Declared outside the row loop, so Skip All also silences refusals on every later
            // row.
            bool skipAll = false;
            foreach (var item in items)
            {
                // Used for display names and as the default series set; ToDictionary throws
                // ArgumentException if two series share a TmpCode.
                var nameByCode = new MasterService().loadAllVchSeries(true, item.VchType).ToDictionary(s => (long)s.TmpCode, s => s.SeriesName);
                // the series the export would select: those chosen, or (none chosen) all loaded
                var codes = (item.SelectedSeriesCodes.Count > 0 ? item.SelectedSeriesCodes : nameByCode.Keys.ToList()).ToList();
                var allowed = new List<long>();
                foreach (var code in codes)
                {
                    if (svc.CanSendVoucher(ho, item.VchType, code)) { allowed.Add(code); continue; }
                    if (skipAll) continue;
                    // Falls back to the numeric code when the series is not among those loaded.
                    string nm = nameByCode.TryGetValue(code, out var n) ? n : code.ToString();
                    int opt = PopupService.Instance.GetOption3(
                        $"You do not have right to send {item.Name} vouchers with series : " + nm + " in Head Office ", "Skip", "Skip All", "Cancel", "Can't send vouchers", 1, false);
                    // Option 1 is Skip, 2 is Skip All, and any other return counts as Cancel.
                    if (opt == 2) skipAll = true;
                    else if (opt != 1) return false;   // Cancel
                }
                // E.g. Sales with series A and B where only A is allowed keeps just A; with none
                // allowed the row is unticked, which also updates Select All.
                if (allowed.Count == 0) item.IsChecked = false;
                else item.SelectedSeriesCodes = allowed;
            }
            return true;
        }

        /// <summary>
        /// Asks about every series a chosen branch has no right to receive —
        /// <see cref="DataSyncBulkVoucherWriter.FindRightsGaps"/>. Returns false when the user
        /// cancels or when no branch/series pair was checked.
        /// </summary>
        private bool confirmRightsGaps(DataSyncBulkVoucherWriter writer, List<BulkVoucherSelection> selections, List<SyncBranchRef> branches)
        {
            // Besides the gaps, reports how many branch/series pairs were examined.
            var gaps = writer.FindRightsGaps(selections, branches, out int pairsChecked);
            foreach (var g in gaps)
            {
                int opt2 = PopupService.Instance.GetOption2(
                    $"You do not have right to send {vchTypeName(g.VchType)} vouchers with series : {g.SeriesName} in Branch '{g.BranchName}' !", "Skip", "Cancel", "Can't send vouchers", false);
                // Option 1 is Skip; anything else cancels the whole send.
                if (opt2 != 1) return false;   // Cancel
            }
            // Even with no gaps, zero examined pairs returns false, which stops okHeadOffice
            // without a message.
            return pairsChecked > 0;
        }

        /// <summary>Label for a voucher-type code from the ViewModel's own voucher grid.</summary>
        private string vchTypeName(int vchType) => allItems.FirstOrDefault(v => v.VchType == vchType)?.Name ?? vchType.ToString();

        /// <summary>
        /// Message for unnumbered vouchers, naming the series when a series code is given.
        /// </summary>
        private string unNumberedMsg(int vchType, long seriesCode)
        {
            string msg = "You have some unnumbered vouchers in ";
            // A series code of 0 leaves the series out, e.g. type 9 gives "... unnumbered vouchers
            // in Vchtype - Sales".
            if (seriesCode != 0)
            {
                var entry = new MasterService().loadAllVchSeries(true, vchType)
                    .FirstOrDefault(x => x.TmpCode == seriesCode);
                // Uses the stored series name when found, otherwise the numeric code.
                msg += (entry?.SeriesName ?? seriesCode.ToString()) + " series of ";
            }
            return msg + "Vchtype - " + vchTypeName(vchType);
        }

        /// <summary>The user log entry for bulk vouchers re-queued to Head Office.</summary>
        private static void writeUserLog(int count)
        {
            try
            {
                // Any failure here is swallowed, so a successful re-queue is still reported as
                // success.
                BusyObj.os.SaveDataImportExportUserLog("M10-11-06-02", "", 1, "Bulk Vouchers to HO - " + count + " type(s) re-queued");
            }
            catch { /* user-log write failure is non-fatal */ }
        }

        /// <summary>One event log line per synced type — "Vchtype - {0} Vouchers synchronized -{1}", separated by char 2.</summary>
        private void writeEventLog(Dictionary<string, int> syncedByType)
        {
            try
            {
                // Placed between the header and each entry, and before the first entry.
                char recordSeparator = (char)2;
                var msg = new StringBuilder();
                msg.Append("***************************  Bulk Voucher Synchronization **********************");
                // A null dictionary writes the header alone; {"Sales": 4} adds "Vchtype - Sales
                // Vouchers synchronized -4".
                foreach (var kvp in syncedByType ?? new Dictionary<string, int>())
                    msg.Append(recordSeparator).Append($"Vchtype - {kvp.Key} Vouchers synchronized -{kvp.Value}");
                // Failures are swallowed, so logging never changes the outcome shown to the user.
                BusyObj.os.SaveConfigUserLog("M02-05-08-02", "", 1, 5, msg.ToString());
            }
            catch { /* eventlog write failure is non-fatal */ }
        }

        /// <summary>
        /// Bound to the top bar back button through TopMenu.
        /// </summary>
        private void quit(object parameter) => RequestClose?.Invoke(this, EventArgs.Empty);

        bool _isPopupOpen;
        /// <summary>
        /// Together with CurrentPopupPage this hosts the series picker in the view; ClosePopup
        /// resets both.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(IsPopupOpen));
            }
        }

        object _currentPopupPage;
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        /// <summary>
        /// Called by the picker's close and selection handlers.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public void OpenSeriesPicker(VoucherSyncItem item)
        {
            // Bank Reco. entries have no series, so only the mode text is reset and no picker
            // opens.
            if (item.VchType == BankRecoEntries)   // no series — sent whole
            {
                item.SeriesMode = "All Series";
                return;
            }
            // Starts from every series of the type; at Head Office this is narrowed to what the
            // ticked branches may receive.
            var all = new MasterService().loadAllVchSeries(true, item.VchType).ToList();
            if (IsHeadOffice)
            {
                //HO only lists series its targeted branch(es) can actually receive
                var selectedBranches = Branches.Where(b => b.IsChecked).Select(b => (long)MasterHelper.MasterName2CodeIfExist(b.Name, MasterConstants.BRANCH_MAST)).Where(c => c != 0).ToList();
                if (selectedBranches.Count == 0)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!", "Please select valid Branch name.");
                    // SeriesMode set to "All Series" marks the row as having no explicit series
                    // choice.
                    item.SeriesMode = "All Series";   // back to "no explicit selection"
                    return;
                }
                var allowed = new HashSet<long>();
                // Takes the union across ticked branches, so a series any one of them may receive
                // is listed.
                foreach (var ent in BranchVoucherEntitlement.LoadFor(selectedBranches).Values)
                    foreach (long c in ent.AllowedSeries(item.VchType)) allowed.Add(c);
                all = all.Where(s => allowed.Contains(s.TmpCode)).ToList();
                if (all.Count == 0)
                {
                    PopupService.Instance.ShowWarning("Can't Select Series !", $"The selected branch office(s) cannot receive any {item.Name} series.\nTag a voucher series group to the branch and grant it the series in Head Office configuration.");
                    item.SeriesMode = "All Series";
                    return;
                }
            }
            // GroupBy removes repeated codes or names so ToDictionary cannot fail on a duplicate;
            // the first entry's name or code wins.
            var nameByCode = all.GroupBy(s => (long)s.TmpCode).Select(g => g.Key).ToDictionary(c => c, c => all.First(s => s.TmpCode == c).SeriesName);
            var codeByName = all.GroupBy(s => s.SeriesName).Select(g => g.Key).ToDictionary(n => n, n => (long)all.First(s => s.SeriesName == n).TmpCode);
            // Previously chosen codes no longer in the filtered list are not pre-selected.
            var preSelected = item.SelectedSeriesCodes.Where(nameByCode.ContainsKey).Select(c => nameByCode[c]).ToList();

            var popup = new frmSeriesList(true);   // multi-select
            popup.Title = "Select Series(s)";
            popup.ViewModel.SetData(item.Name, all.Select(s => s.SeriesName), preSelected);
            popup.ViewModel.RequestClose += (s, e) => ClosePopup();
            popup.ViewModel.SeriesSelected += (s, chosenNames) =>
            {
                // Names not in the lookup are ignored; choosing nothing returns the row to "All
                // Series".
                var chosenCodes = chosenNames.Where(n => codeByName.ContainsKey(n)).Select(n => codeByName[n]).ToList();
                if (chosenCodes.Count == 0)
                    item.SeriesMode = "All Series";
                else
                    item.SelectedSeriesCodes = chosenCodes;
                ClosePopup();
            };
            // The page is set before the popup opens so the view has content to show.
            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Wraps an Action into the IProgress{T} the writers report through.
        /// </summary>
        private sealed class SimpleProgress : IProgress<BulkSyncProgress>
        {
            private readonly Action<BulkSyncProgress> _report;
            public SimpleProgress(Action<BulkSyncProgress> report) { _report = report; }
            /// <summary>
            /// Calls the action synchronously on the reporting thread, with no posting to a
            /// captured context as Progress&lt;T&gt; does.
            /// </summary>
            public void Report(BulkSyncProgress value) => _report(value);
        }
    }
}
