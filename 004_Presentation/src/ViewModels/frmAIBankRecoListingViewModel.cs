using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class frmAIBankRecoListingViewModel : INotifyPropertyChanged
    {
        private readonly List<ReconRow> allRows;
        private bool areAllSelected;
        private Dictionary<int, Controller.BankReco.ReconciledLine> lineMemory;
        private bool lineMemoryLoaded;
        private Controller.BankReco.TxnListResult lastTxns;
        private List<UnreconciledEntryDTO> exportedVouchers;
        private List<UnreconciledEntryDTO> clearedVouchers;
        private Dictionary<string, int> fieldToVchId;
        private Dictionary<string, int> clearedFieldToVchId;
        private Dictionary<string, int> clearedRefToVchId;
        private HashSet<int> exportedCodeSet;
        private HashSet<int> clearedCodeSet;
        public event EventHandler CloseRequested;
        private string allCount = "0";
        private string inReviewCount = "0";
        private string clearedCount = "0";

        // Rows the user matched by hand — every other matched row counts as auto-matched.
        private readonly HashSet<long> _userMatchedTxnIds = new HashSet<long>();

        public frmAIBankRecoListingViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bank Reco List",
                    UsedForListing = true,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => Close()),
                    Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                    Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png"),
                    Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png"),
                }
            };
            
            TotalDeposit = fmtAmt(0);
            TotalWithdrawal = fmtAmt(0);

            allRows = new List<ReconRow>();

            AllCount = allRows.Count.ToString();
            InReviewCount = allRows.Count(r => !r.IsMatched).ToString();
            ClearedCount = allRows.Count(r => r.IsMatched).ToString();

            DisplayRows = new ObservableCollection<ReconRow>();

            // Wire tab selection commands
            SelectAllCommand    = new RelayCommand(_ => setActiveTab("All"));
            SelectInReviewCommand = new RelayCommand(_ => setActiveTab("InReview"));
            SelectClearedCommand        = new RelayCommand(_ => setActiveTab("Cleared"));
            SaveCommand         = new RelayCommand(_ => onSave());
            DetachCommand       = new RelayCommand(_ => DetachRequested?.Invoke(this, EventArgs.Empty));

            setActiveTab("All");
        }
        
        // -----------------------------
        // TopMenu
        // -----------------------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // -----------------------------
        // Summary counts (AI header)
        // -----------------------------
        public string AllCount
        {
            get => allCount;
            set
            {
                allCount = value;
                onPropertyChanged(nameof(AllCount));
            }
        }

        public string InReviewCount
        {
            get => inReviewCount;
            set
            {
                inReviewCount = value;
                onPropertyChanged(nameof(InReviewCount));
            }
        }

        public string ClearedCount
        {
            get => clearedCount;
            set
            {
                clearedCount = value;
                onPropertyChanged(nameof(ClearedCount));
            }
        }


        /// <summary>
        /// One plain-English line telling the user what to do next.
        /// Blank when the statement has no transactions.
        /// </summary>
        public string FlowHintText
        {
            get
            {
                // A partial statement is a bigger problem than any matching
                // advice — say that first, and say what to do about it.
                if (LoadWasPartial)
                {
                    // A partial load is reported before anything else, even when no rows were
                    // built.
                    return "⚠ This statement did not load in full — some transactions are missing and the totals below cover the whole statement. Go back and open it again. Saving is disabled until it loads completely.";
                }
                if (allRows.Count == 0) return "";

                int ready   = ClearableRows().Count();
                int review  = allRows.Count(r => r.State == ReconRowState.NeedsReview);
                int already = allRows.Count(r => r.State == ReconRowState.AlreadyReconciled);
                int notYet  = allRows.Count(r => !r.IsMatched);

                // With nothing matched in any state, the hint only counts the rows that are
                // waiting for a voucher.
                if (ready == 0 && review == 0 && already == 0)
                {
                    return notYet == 0 ? ""
                        : notYet + (notYet == 1 ? " transaction needs" : " transactions need") + " a voucher — open one from In Review to match it.";
                }

                var parts = new List<string>();
                if (ready   > 0) parts.Add(ready   + " ready to save");
                if (review  > 0) parts.Add(review  + " needing review");
                if (already > 0) parts.Add(already + " already reconciled");

                var bits = new List<string> { "Matched: " + string.Join(", ", parts) + "." };

                var changed = allRows.Count(r => r.VoucherChanged);
                // Rows ready or under review that were not changed are taken as no longer cleared
                // in the books. Example: 3 ready, 2 review, 1 changed gives 4.
                var leftReconciled = (ready + review) - changed;
                if (OpenedAsReconciled && leftReconciled > 0)
                {
                    bits.Add("This statement is listed as reconciled, but " + leftReconciled
                        + (leftReconciled == 1 ? " transaction is" : " transactions are")
                        + " no longer cleared in your books — Save again to restore them.");
                }
                if (changed > 0)
                {
                    bits.Add(changed + (changed == 1 ? " matched voucher was" : " matched vouchers were")
                        + " changed after matching — detach " + (changed == 1 ? "it" : "them") + " and match again.");
                }
                if (notYet > 0) bits.Add(notYet + (notYet == 1 ? " transaction still needs" : " transactions still need") + " a voucher.");
                if (ready  > 0) bits.Add("Nothing reaches your books until you press Save.");
                bits.Add("Tick rows only to Detach.");
                return string.Join("  ·  ", bits);
            }
        }

        /// <summary>The hint line hides while it has nothing to say.</summary>
        public bool HasFlowHint => !string.IsNullOrEmpty(FlowHintText);

        /// <summary>
        /// The hint text depends on row state that changes without this view
        /// model hearing about it, so it is raised whenever the rows are rebuilt.
        /// </summary>
        private void raiseFlowHint()
        {
            onPropertyChanged(nameof(FlowHintText));
            onPropertyChanged(nameof(HasFlowHint));
        }

        /// <summary>Statement id of the listing.</summary>
        public string StatementId { get; set; }

        /// <summary>
        /// This statement is marked reconciled in the register; the hint then
        /// says when transactions are no longer cleared in the books.
        /// </summary>
        public bool OpenedAsReconciled { get; set; }

        /// <summary>
        /// Note that the user — not the service — put this match on the row,
        /// so Save can count it as a manual match and the service's as an
        /// auto-match.
        /// </summary>
        public void NoteUserMatched(long txnId)
        {
            // Ids of 0 or below are ignored, so rows without a transaction id always count as
            // automatic.
            if (txnId > 0) _userMatchedTxnIds.Add(txnId);
        }

        // -----------------------------
        // Tab / filter
        // -----------------------------
        private string activeTab = "All";          // All | InReview | Cleared
        private string searchTerm = "";
        private string totalDeposit = "0.00";
        private string totalWithdrawal = "0.00";
        private string reconciledInBusy = "0.00";

        /// <summary>Vouchers whose remembered line was not placed on a row of this listing.</summary>
        private readonly HashSet<int> rememberedElsewhere = new HashSet<int>();

        /// <summary>
        /// Transactions whose service pairing was given up in favour of a remembered line.
        /// Rebuilt on every load.
        /// </summary>
        private readonly List<long> txnIdsToRelease = new List<long>();

        public string ActiveTab
        {
            get => activeTab;
            private set
            {
                activeTab = value;
                onPropertyChanged(nameof(ActiveTab)); onPropertyChanged(nameof(IsAllActive)); onPropertyChanged(nameof(IsInReviewActive)); onPropertyChanged(nameof(IsClearedActive));
            }
        }

        public bool IsAllActive => ActiveTab == "All";
        public bool IsInReviewActive => ActiveTab == "InReview";
        public bool IsClearedActive => ActiveTab == "Cleared";

        private void setActiveTab(string tab)
        {
            ActiveTab = tab;
            applyFilter();
        }

        private void applyFilter()
        {
            IEnumerable<ReconRow> q = allRows;
            switch (ActiveTab)
            {
                case "InReview": q = q.Where(r => !r.IsMatched); break;
                case "Cleared": q = q.Where(r => r.IsMatched); break;
            }

            // A null term acts as no search. Leading and trailing spaces are ignored.
            string term = (SearchTerm ?? "").Trim();
            if (term.Length > 0)
                q = q.Where(r => rowMatches(r, term));

            // Computed once and used for both the membership test and the adds,
            // so no per-row passes over the full list.
            var shown = q.ToList();
            // The set gives a constant-time membership test while every row is visited.
            var shownSet = new HashSet<ReconRow>(shown);

            // A row that has been filtered out of view must not stay hidden-but-
            // selected.
            foreach (var r in allRows)
                if (r.IsSelected && !shownSet.Contains(r))
                    r.IsSelected = false;

            DisplayRows.Clear();
            foreach (var r in shown) DisplayRows.Add(r);

            refreshSelectAllState();
        }

        private static bool rowMatches(ReconRow r, string term) =>
            fieldContains(r.Narration, term)
            || fieldContains(r.RefNo, term)
            || fieldContains(r.Date, term)
            || fieldContains(r.PartyName, term)
            || fieldContains(r.Deposit, term)
            || fieldContains(r.Withdrawal, term);

        private static bool fieldContains(string value, string term)
            => !string.IsNullOrEmpty(value)
               && value.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;

        public string SearchTerm
        {
            get => searchTerm;
            set { searchTerm = value; onPropertyChanged(nameof(SearchTerm)); applyFilter(); }
        }

        public ObservableCollection<ReconRow> DisplayRows { get; }


        /// <summary>
        /// The "Select all" checkbox in the table header. Setting it ticks or
        /// unticks every *displayed* row. It does not tick hidden rows.
        /// </summary>
        public bool AreAllSelected
        {
            get => areAllSelected;
            set
            {
                if (areAllSelected == value) return;
                areAllSelected = value;
                onPropertyChanged(nameof(AreAllSelected));
                // Only the displayed rows are changed. The guard above stops a repeated value from
                // ticking them again.
                foreach (var row in DisplayRows) row.IsSelected = value;
            }
        }

        /// <summary>
        /// Select-all is only meaningful when something is shown.
        /// </summary>
        public bool IsSelectAllEnabled => DisplayRows != null && DisplayRows.Count > 0;

        /// <summary>
        /// Whether the display is all-checked, computed *without* going through
        /// the setter. Used when rows are built or filtered, so the header does
        /// not bounce back and begin a bulk tick.
        /// </summary>
        private void refreshSelectAllState()
        {
            // An empty view is never "all selected", so the header unticks when the last row is
            // filtered out.
            bool all = DisplayRows.Count > 0 && DisplayRows.All(r => r.IsSelected);
            if (areAllSelected != all)
            {
                areAllSelected = all;
                onPropertyChanged(nameof(AreAllSelected));
            }
            onPropertyChanged(nameof(IsSelectAllEnabled));
        }


        public string TotalDeposit
        {
            get => totalDeposit;
            set { totalDeposit = value; onPropertyChanged(nameof(TotalDeposit)); }
        }

        public string TotalWithdrawal
        {
            get => totalWithdrawal;
            set { totalWithdrawal = value; onPropertyChanged(nameof(TotalWithdrawal)); }
        }

        // Total of the lines reconciled in the books (formatted).
        public string ReconciledInBusy
        {
            get => reconciledInBusy;
            set { reconciledInBusy = value; onPropertyChanged(nameof(ReconciledInBusy)); }
        }

        private bool hasReconciledTotal;
        /// <summary>True when the reconciled total is above zero.</summary>
        public bool HasReconciledTotal
        {
            get => hasReconciledTotal;
            set { hasReconciledTotal = value; onPropertyChanged(nameof(HasReconciledTotal)); }
        }

        // -----------------------------
        // Apply data from service (called by view before ShowDialog)
        // -----------------------------

        /// <summary>
        /// Apply the reconcile call's counts. The reconciled total is summed
        /// from the txn rows in ApplyTxns.
        /// </summary>
        public void ApplyReconcile(Controller.BankReco.ReconcileResult r, string statementId)
        {
            if (!string.IsNullOrWhiteSpace(statementId)) StatementId = statementId;
            if (r == null) { logBr("ApplyReconcile", "SKIPPED — null result (reconcile failed or did not parse)"); return; }

            logBr("ApplyReconcile", "statement_id=" + (StatementId ?? "(null)")
                + " | total=" + r.total + " | cleared=" + r.cleared
                + " | uncleared=" + r.uncleared + " | uncleared_with_recom=" + r.uncleared_with_recom);

            // These counts are provisional. ApplyTxns replaces them with counts taken from the
            // built rows.
            AllCount = r.total.ToString();
            ClearedCount = r.cleared.ToString();
            InReviewCount = r.uncleared.ToString();
            // ReconciledInBusy / HasReconciledTotal are set by ApplyTxns (summed from rows).
        }

        /// <summary>
        /// Apply the bank-txn list (totals + populated rows).
        /// </summary>
        public void ApplyTxns(Controller.BankReco.TxnListResult data)
        {
            if (data == null) return;
            lastTxns = data;
            // A blank id from the list keeps the id already set by ApplyReconcile or the caller.
            if (!string.IsNullOrWhiteSpace(data.statement_id)) StatementId = data.statement_id;
            LoadWasPartial = data.partial_load;

            // Handlers are detached from the old rows before the list is cleared, so the rows
            // dropped on a reload stop raising ShowSaveButton.
            foreach (var old in allRows) old.PropertyChanged -= onRowPropertyChanged;
            allRows.Clear();
            if (data.txns != null)
            {
                foreach (var t in data.txns)
                {
                    // Null entries are skipped, so rowsBuilt can be lower than rowsIn in the log.
                    if (t == null) continue;

                    bool isCleared = string.Equals(t.status, "cleared", StringComparison.OrdinalIgnoreCase);
                    // A row the service reports as cleared is matched; otherwise a
                    // voucher it names is only a suggestion to review.
                    var mv = t.matched_voucher;
                    bool isMatched = isCleared;

                    // Only an unmatched row whose voucher has a positive key shows a suggestion.
                    bool hasSuggestion = !isCleared && mv != null
                        && mv.vch_primary_key.HasValue && mv.vch_primary_key.Value > 0;

                    allRows.Add(new ReconRow
                    {
                        Date = t.transaction_date ?? "",
                        Narration = t.narration ?? "",
                        RefNo = t.chq_ref_no ?? "",
                        Deposit = fmtAmt(t.deposit),
                        Withdrawal = fmtAmt(t.withdrawl),
                        DepositRaw = t.deposit ?? 0,
                        WithdrawalRaw = t.withdrawl ?? 0,
                        IsMatched = isMatched,
                        HasSuggestion = hasSuggestion,
                        VoucherActionText = isMatched ? "" : (hasSuggestion ? "Review Match" : "Match Voucher"),
                        MatchedDate = mv?.vch_date ?? "",
                        PartyName = mv?.party_name ?? "",
                        MatchedAmount = fmtAmt(mv?.amount),
                        VchCode = mv?.vch_primary_key ?? 0,
                        MatchedRefNo = mv?.reference_no ?? "",
                        MatchedVchId = parseVchId(mv?.vch_id),
                        RawStatus = t.status ?? "",
                        MatchedDateRaw = parseTxnDate(mv?.vch_date),
                        MatchedAmountRaw = Math.Abs(mv?.amount ?? 0),
                        TxnId = t.txn_id,
                        ClearDate = parseTxnDate(t.transaction_date),
                    });
                }

                // Each row's line: what it clears on and for how much.
                foreach (var r in allRows)
                    if (r.ClearDate.HasValue)
                        r.LineKey = Controller.BankReco.BankRecoLineMemory.LineKey(
                            r.ClearDate.Value, r.IsDeposit, r.DepositRaw + r.WithdrawalRaw, r.Narration, r.RefNo);
            }

            // Classify every row against the vouchers that were loaded.
            foreach (var r in allRows)
            {
                // This uses the voucher lists as they are now, so ExportedVouchers and
                // ClearedVouchers must be set before ApplyTxns for rows to classify.
                r.State = ResolveState(r, out int resolved);
                r.ResolvedVchCode = resolved;
                // Only rows the service itself settled are tagged "service". Later steps rely on
                // this tag to tell service pairings apart from lines, books and changes.
                r.ResolvedBy = r.State == ReconRowState.Clearable || r.State == ReconRowState.AlreadyReconciled ? "service" : null;
            }

            // Lines remembered from an earlier sitting put their vouchers back on
            // the rows they cleared.
            applyRememberedLines();

            // Rows the service left unmatched that the loaded books show as
            // cleared on the same day, for the same money and direction.
            applyBooksReconciledState();

            // Reconciled rows whose voucher no longer exists go back to review.
            applyDeletedVoucherState();

            // Rows whose voucher was changed after the match go back to review.
            applyChangedVoucherState();

            // Remember the line of every reconciled row not yet on file.
            rememberShownLines();

            decimal reconciledTotal = 0m;
            foreach (var r in allRows)
            {
                // A match counts as automatic unless NoteUserMatched recorded its transaction.
                // This runs after every later step, so matches made from memory or the books count
                // as automatic too.
                r.WasAutoMatched = r.IsMatched && !_userMatchedTxnIds.Contains(r.TxnId);
                switch (r.State)
                {
                    case ReconRowState.Clearable:
                        r.VoucherStateText = "MATCHED";
                        break;
                    case ReconRowState.AlreadyReconciled:
                        r.VoucherStateText = "RECONCILED";
                        // The reconciled total adds the matched voucher amount, not the statement
                        // amount.
                        reconciledTotal += r.MatchedAmountRaw;
                        break;
                    case ReconRowState.NeedsReview:
                        r.VoucherStateText = "NEEDS REVIEW";
                        break;
                    default:
                        r.VoucherStateText = "";
                        break;
                }
            }
            HasReconciledTotal = reconciledTotal > 0m;
            ReconciledInBusy = fmtAmt(reconciledTotal);

            traceListing();

            TotalDeposit = fmtAmt(data.total_deposit);
            TotalWithdrawal = fmtAmt(data.total_withdrawal);

            AllCount = allRows.Count.ToString();
            ClearedCount = allRows.Count(r => r.IsMatched).ToString();
            InReviewCount = allRows.Count(r => !r.IsMatched).ToString();

            // Handlers are attached only after every row is built and classified, so the setup
            // itself never raises ShowSaveButton for each row.
            foreach (var r in allRows) r.PropertyChanged += onRowPropertyChanged;
            onPropertyChanged(nameof(ShowSaveButton));
            raiseFlowHint();

            applyFilter();

            logBr("ApplyTxns", "rowsIn=" + (data.txns == null ? 0 : data.txns.Count)
                + " | rowsBuilt=" + allRows.Count + " | rowsShown=" + DisplayRows.Count
                + " | activeTab=" + ActiveTab + " | search=" + (string.IsNullOrWhiteSpace(SearchTerm) ? "(none)" : SearchTerm));
        }

        /// <summary>
        /// Writes a step of listing preparation to the error log.
        /// </summary>
        private static void logBr(string step, string detail)
        {
            try
            {
                // The third argument is passed as null; see CommonFnc for its meaning.
                Controller.Helpers.CommonFnc.logErrorToFile("[BANKRECO] listing " + step, detail ?? "", null);
            }
            catch { /* tracing never breaks the listing */ }
        }

        /// <summary>Formats an amount with the company's currency decimals.</summary>
        private static string fmtAmt(decimal? v) =>
            Controller.Helpers.CommonFnc.FormatNum((double)(v ?? 0), 16, Controller.Constants.CompSettings.CurDecimal, true);

        // -----------------------------
        // UI COMMANDS
        // -----------------------------
        public ICommand SelectAllCommand { get; }
        public ICommand SelectInReviewCommand { get; }
        public ICommand SelectClearedCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand DetachCommand { get; }

        // -----------------------------
        // Save / close events
        // -----------------------------
        public event EventHandler SaveRequested;
        public event EventHandler DetachRequested;

        // -----------------------------
        // Result accessors (read by the view after Save / Detach)
        // -----------------------------

        public int BankCode { get; set; }
        public Dictionary<string, int> RefNoToVchId { get; set; }

        /// <summary>
        /// Txn ids of the ticked rows that carry a match.
        /// </summary>
        public List<long> GetSelectedTxnIds()
        {
            return allRows
                .Where(r => r.IsSelected && r.IsMatched && r.TxnId > 0)
                .Select(r => r.TxnId)
                .ToList();
        }

        /// <summary>
        /// The voucher for this row — the one already resolved when the row is
        /// clearable or reconciled, otherwise resolved afresh; 0 when unknown.
        /// </summary>
        public int ResolveVchCode(ReconRow row)
        {
            // The stored code is reused only for the two states that carry a settled voucher. Any
            // other row is resolved again against the current voucher lists.
            if (row != null && row.ResolvedVchCode != 0
                && (row.State == ReconRowState.AlreadyReconciled || row.State == ReconRowState.Clearable))
                return row.ResolvedVchCode;
            ResolveState(row, out int vchCode);
            return vchCode;
        }


        /// <summary>
        /// Decide what a row is, and which voucher it points at.
        /// </summary>
        public ReconRowState ResolveState(ReconRow row, out int vchCode)
        {
            vchCode = 0;
            if (row == null || !row.IsMatched) return ReconRowState.Unmatched;

            // The service named the voucher by id: cleared in the books, waiting to
            // be cleared, or not among the loaded vouchers at all.
            if (row.MatchedVchId != 0)
            {
                vchCode = row.MatchedVchId;
                // The cleared set is checked before the exported set, so a voucher found in both
                // lists counts as already reconciled.
                if (clearedCodes().Contains(vchCode)) return ReconRowState.AlreadyReconciled;
                if (exportedCodes().Contains(vchCode)) return ReconRowState.Clearable;
                // An id the service names that is in neither loaded list is not trusted as
                // clearable.
                return ReconRowState.NeedsReview;
            }

            // No id: resolve by reference, then by date + amount + party.
            int resolved = resolveAgainst(row, RefNoToVchId, fieldMap());
            if (resolved != 0)
            {
                vchCode = resolved;
                return ReconRowState.Clearable;
            }
            resolved = resolveAgainst(row, clearedRefMap(), clearedFieldMap());
            if (resolved != 0)
            {
                vchCode = resolved;
                return ReconRowState.AlreadyReconciled;
            }
            return ReconRowState.NeedsReview;
        }

        // -----------------------------
        // Clearing-date memory
        // -----------------------------

        /// <summary>
        /// Where the remembered lines are kept. Optional: a screen that never sets
        /// it gets no remembering, and nothing else changes.
        /// </summary>
        public Controller.BankReco.IReconciledLineStore LineStore { get; set; }

        /// <summary>
        /// Transactions whose service pairing was given up because a remembered
        /// line placed the voucher on another row.
        /// </summary>
        public IReadOnlyList<long> TxnIdsToRelease => txnIdsToRelease;

        /// <summary>The memory for this load, built the first time it is asked for.</summary>
        private Dictionary<int, Controller.BankReco.ReconciledLine> rememberedLines()
        {
            // The memory is read once per view model. A failed or absent load stays null for later
            // loads too, and is not retried.
            if (lineMemoryLoaded) return lineMemory;
            lineMemoryLoaded = true;
            if (LineStore == null) return null;
            try { lineMemory = LineStore.Load(); }
            catch (Exception ex)
            {
                // Reading the memory must never stop the listing opening.
                logBr("lines", "load failed: " + ex.Message);
                lineMemory = null;
            }
            return lineMemory;
        }

        /// <summary>
        /// Whether the voucher still carries the line we remembered for it: still
        /// cleared on the same date, for the same amount.
        /// </summary>
        private static bool stillHolds(Controller.BankReco.ReconciledLine line, UnreconciledEntryDTO v)
        {
            if (line == null || v == null || Controller.Helpers.CommonFnc.ifZeroDate(v.ClearingDate)) return false;
            if (v.ClearingDate.Date != line.ClearDate.Date) return false;
            // Amounts are compared as absolute values rounded to 2 places, so the sign and
            // sub-cent noise are ignored.
            return Math.Round(Math.Abs((decimal)v.Amount), 2) == Math.Round(Math.Abs(line.Amount), 2);
        }

        /// <summary>
        /// Put each remembered voucher back on the statement line it clears, and
        /// flag lines whose voucher was changed after it was remembered.
        /// </summary>
        private void applyRememberedLines()
        {
            // Both lists are cleared first, so a reload never carries releases or misplaced
            // vouchers over from the previous load.
            txnIdsToRelease.Clear();
            rememberedElsewhere.Clear();
            var memory = rememberedLines();
            // Memory is used only when there are cleared vouchers to check it against. Without
            // them no remembered line is applied, and the release list stays empty.
            if (memory == null || memory.Count == 0 || ClearedVouchers == null || ClearedVouchers.Count == 0) return;

            // Which voucher is cleared on which remembered line, and which
            // remembered lines now hold a changed voucher.
            var vouchersByLine = new Dictionary<string, List<UnreconciledEntryDTO>>(StringComparer.Ordinal);
            // Only the first changed voucher per line is kept. A second changed voucher on the
            // same line is not reported.
            var residuals = new Dictionary<string, (UnreconciledEntryDTO, decimal)>(StringComparer.Ordinal);
            var onScreen = new Dictionary<int, UnreconciledEntryDTO>();
            foreach (var v in ClearedVouchers)
            {
                if (v == null || v.VchId == 0 || onScreen.ContainsKey(v.VchId)) continue;
                onScreen[v.VchId] = v;
                if (!memory.TryGetValue(v.VchId, out var line)) continue;

                // A voucher that no longer holds its line is never placed from memory. It can only
                // be flagged as changed, and only when it is still cleared on the remembered day.
                if (!stillHolds(line, v))
                {
                    // Still cleared on the remembered day, but no longer for the
                    // remembered amount: the voucher was changed afterwards.
                    if (Controller.Helpers.CommonFnc.ifZeroDate(v.ClearingDate)) continue;
                    var day = v.ClearingDate.Date;
                    if (day != line.ClearDate.Date) continue;
                    if (!residuals.ContainsKey(line.LineKey)) residuals[line.LineKey] = (v, line.Amount);
                    continue;
                }
                if (!vouchersByLine.TryGetValue(line.LineKey, out var held))
                    vouchersByLine[line.LineKey] = held = new List<UnreconciledEntryDTO>();
                held.Add(v);
            }

            // A line whose voucher changed goes to review on its first unmatched row.
            foreach (var kv in residuals)
            {
                // The changed voucher is shown on the first unmatched row of its line. If every
                // row of that line is already matched, nothing is flagged.
                var row = allRows.FirstOrDefault(r => r != null && !r.IsMatched && r.LineKey == kv.Key);
                if (row == null) continue;
                var v = kv.Value.Item1;
                markReconciledFromBooks(row, v);
                row.State = ReconRowState.NeedsReview;
                row.ResolvedBy = "changed";
                row.VoucherChanged = true;
                row.ChangedVoucherCleared = true;
                row.StateReason = "The voucher reconciled on this line was changed afterwards (amount "
                    + fmtAmt(kv.Value.Item2) + " → " + fmtAmt(Math.Abs((decimal)v.Amount)) + "). Detach the row and match it again.";
            }
            if (vouchersByLine.Count == 0) return;

            // Rows of one line, oldest first within it.
            var rowsByLine = allRows
                .Where(r => r != null && r.LineKey != null && r.ResolvedBy != "changed")
                .GroupBy(r => r.LineKey, StringComparer.Ordinal)
                .ToDictionary(g => g.Key, g => g.OrderBy(r => r.TxnId).ToList(), StringComparer.Ordinal);

            // Vouchers the service already resolved to some row.
            var serviceLeft = new HashSet<int>(allRows
                .Where(r => r != null && r.ResolvedBy == "service" && r.ResolvedVchCode != 0)
                .Select(r => r.ResolvedVchCode));

            // First pass: place each voucher on a row of its remembered line.
            var placed = new Dictionary<int, ReconRow>();
            foreach (var kv in vouchersByLine)
            {
                // Vouchers remembered on Save are placed before those only seen on screen, then
                // the oldest voucher first, then the lowest id, so a saved pairing wins a
                // contested row.
                var here = kv.Value.OrderBy(v => savedLine(memory, v.VchId) ? 0 : 1).ThenBy(v => v.VchDate).ThenBy(v => v.VchId).ToList();
                if (!rowsByLine.TryGetValue(kv.Key, out var lineRows)) continue;
                // Unmatched rows come first, so a voucher that is only seen fills an empty row
                // before it displaces any matched row. Within each group the order is by
                // transaction id.
                var rows = lineRows.OrderBy(r => r.IsMatched ? 1 : 0).ThenBy(r => r.TxnId).ToList();
                foreach (var v in here)
                {
                    // The service resolved this voucher against a row of this very line.
                    var ownService = rows.FirstOrDefault(r => r.ResolvedBy == "service" && r.ResolvedVchCode == v.VchId);
                    if (ownService != null) { placed[v.VchId] = ownService; rows.Remove(ownService); continue; }

                    bool remembered = savedLine(memory, v.VchId);
                    // A voucher that is only seen, and that the service already put on some other
                    // row, stays with the service. Only a saved line overrides the service.
                    if (!remembered && serviceLeft.Contains(v.VchId)) continue;   // the service owns it
                    // A saved voucher goes on its remembered line even over the
                    // service's own reading of that row.
                    var row = remembered
                        ? rows.FirstOrDefault()
                        : rows.FirstOrDefault(r => !r.IsMatched);
                    if (row == null) continue;
                    placed[v.VchId] = row;
                    rows.Remove(row);
                }
            }

            // Remembered vouchers that found no row here.
            foreach (var kv in vouchersByLine)
                foreach (var v in kv.Value)
                    if (!placed.ContainsKey(v.VchId) && !serviceLeft.Contains(v.VchId))
                        rememberedElsewhere.Add(v.VchId);

            // Second pass: settle each placement.
            foreach (var kv in placed)
            {
                var row = kv.Value;
                var v = onScreen[kv.Key];
                // The service already put this very voucher on this row, so there is nothing to
                // change or release.
                if (row.ResolvedBy == "service" && row.ResolvedVchCode == v.VchId) continue;

                if (row.IsMatched)
                {
                    // && binds tighter than ||. This reads as (service-resolved and Clearable) or
                    // (NeedsReview and details no longer fit the voucher). A row in either case
                    // gives up its pairing.
                    if (row.ResolvedBy == "service" && row.State == ReconRowState.Clearable
                        || row.State == ReconRowState.NeedsReview && !serviceDetailsFit(row, v))
                    {
                        // The row's own pairing is given up.
                        txnIdsToRelease.Add(row.TxnId);
                    }
                }
                markReconciledFromBooks(row, v);
                row.ResolvedBy = "line";
            }
            // A service suggestion whose voucher was placed on another row.
            foreach (var row in allRows)
            {
                if (row == null || row.ResolvedBy != "service" || row.ResolvedVchCode == 0) continue;
                if (placed.TryGetValue(row.ResolvedVchCode, out var claimed) && !ReferenceEquals(claimed, row))
                {
                    row.State = ReconRowState.NeedsReview;
                    row.ResolvedVchCode = 0;
                    row.ResolvedBy = "released";
                    txnIdsToRelease.Add(row.TxnId);
                }
            }
            if (placed.Count > 0 || txnIdsToRelease.Count > 0)
                logBr("lines", "placed on remembered lines=" + placed.Count + " | remembered elsewhere=" + rememberedElsewhere.Count + " | service pairings to release=" + txnIdsToRelease.Count);
        }

        /// <summary>
        /// A line that was remembered on Save, not one merely seen on screen.
        /// </summary>
        private static bool savedLine(Dictionary<int, Controller.BankReco.ReconciledLine> memory, int vchCode)
        {
            // Only lines stored with source "save" (any case) count as saved. Lines that were only
            // seen do not.
            return memory != null
                && memory.TryGetValue(vchCode, out var line)
                && string.Equals(line.Source, "save", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the row as the service read it describes the voucher `v` now:
        /// same date, same amount, same party.
        /// </summary>
        private static bool serviceDetailsFit(ReconRow row, UnreconciledEntryDTO v)
        {
            return row.MatchedDateRaw.HasValue
                && row.MatchedDateRaw.Value.Date == v.VchDate.Date
                && Math.Round(Math.Abs(row.MatchedAmountRaw), 2) == Math.Round(Math.Abs((decimal)v.Amount), 2)
                && string.Equals((row.PartyName ?? "").Trim(), (v.PartyName ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Put on record the line of every reconciled row whose voucher is cleared
        /// on that row's date and is not already remembered there.
        /// </summary>
        private void rememberShownLines()
        {
            var memory = rememberedLines();
            if (memory == null || LineStore == null || ClearedVouchers == null) return;

            var byCode = new Dictionary<int, UnreconciledEntryDTO>();
            foreach (var v in ClearedVouchers)
                if (v != null && v.VchId != 0 && !byCode.ContainsKey(v.VchId)) byCode[v.VchId] = v;

            var fresh = new List<Controller.BankReco.ReconciledLine>();
            var queued = new HashSet<int>();
            foreach (var row in allRows)
            {
                if (row == null || row.State != ReconRowState.AlreadyReconciled) continue;
                if (row.ResolvedVchCode == 0 || row.LineKey == null) continue;
                if (!row.ClearDate.HasValue || !byCode.TryGetValue(row.ResolvedVchCode, out var v)) continue;
                // Only a voucher cleared on this row's own date is remembered against the row, so
                // a row cannot be recorded on a line it does not clear on.
                if (v.ClearingDate.Date != row.ClearDate.Value.Date) continue;   // not cleared on this row's date
                // A remembered line that still holds is rewritten only when it came from a
                // sighting, this row was resolved by the service, and the service now puts the
                // voucher on a different line key.
                if (memory.TryGetValue(v.VchId, out var remembered) && stillHolds(remembered, v))
                {
                    // A saved line stands; a merely-seen one is recorded again only
                    // when the service puts the voucher on a different line.
                    if (string.Equals(remembered.Source, "save", StringComparison.OrdinalIgnoreCase)
                        || row.ResolvedBy != "service"
                        || string.Equals(remembered.LineKey, row.LineKey, StringComparison.Ordinal))
                        continue;
                }
                // One voucher gives one line, even if several reconciled rows resolve to it. The
                // first row in list order wins.
                if (!queued.Add(v.VchId)) continue;
                fresh.Add(new Controller.BankReco.ReconciledLine
                {
                    VchCode = v.VchId,
                    ClearDate = v.ClearingDate.Date,
                    Amount = Math.Round(Math.Abs((decimal)v.Amount), 2),
                    LineKey = row.LineKey,
                    StatementId = StatementId,
                    TxnId = row.TxnId,
                    Source = "seen"
                });
            }
            if (fresh.Count == 0) return;

            // The in-memory copy is updated before the store is written, so later steps in this
            // sitting see these lines even if writing to the store fails.
            foreach (var l in fresh) memory[l.VchCode] = l;   // later in this sitting, they are known
            try { LineStore.Remember(fresh); }
            catch (Exception ex) { logBr("lines", "remember as shown failed: " + ex.Message); return; }
            logBr("lines", "remembered as shown=" + fresh.Count);
        }

        /// <summary>
        /// Remember the lines that were just saved, against the rows that were
        /// saved.
        /// </summary>
        public void RememberSavedLines(IEnumerable<long> vchCodes)
        {
            if (LineStore == null || vchCodes == null) return;
            var wanted = new HashSet<long>(vchCodes);
            if (wanted.Count == 0) return;

            var fresh = new List<Controller.BankReco.ReconciledLine>();
            var placed = new HashSet<int>();
            foreach (var row in allRows)
            {
                if (row == null || row.State != ReconRowState.AlreadyReconciled) continue;
                if (row.ResolvedVchCode == 0 || !wanted.Contains(row.ResolvedVchCode)) continue;
                if (row.LineKey == null || !row.ClearDate.HasValue) continue;
                // Only the first reconciled row found for a voucher is recorded as its line.
                if (!placed.Add(row.ResolvedVchCode)) continue;   // one voucher, one line

                var v = ClearedVouchers?.FirstOrDefault(x => x != null && x.VchId == row.ResolvedVchCode);
                fresh.Add(new Controller.BankReco.ReconciledLine
                {
                    VchCode = row.ResolvedVchCode,
                    ClearDate = row.ClearDate.Value.Date,
                    Amount = Math.Round(Math.Abs(v != null ? (decimal)v.Amount : row.MatchedAmountRaw), 2),
                    LineKey = row.LineKey,
                    StatementId = StatementId,
                    TxnId = row.TxnId,
                    Source = "save"
                });
            }
            if (fresh.Count == 0) return;

            // The store is written even when the memory could not be loaded. Only the in-memory
            // copy is skipped then.
            var memory = rememberedLines();
            if (memory != null)
                foreach (var l in fresh) memory[l.VchCode] = l;   // later in this sitting, they are known

            try { LineStore.Remember(fresh); }
            catch (Exception ex) { logBr("lines", "remember on save failed: " + ex.Message); return; }
            logBr("lines", "remembered on save=" + fresh.Count);
        }

        /// <summary>
        /// Forget the lines of detached vouchers, so the next statement does not
        /// inherit a pairing the user withdrew.
        /// </summary>
        public void ForgetLines(IEnumerable<long> vchCodes)
        {
            if (vchCodes == null) return;
            // Codes outside the int range or equal to 0 are dropped before the narrowing cast, so
            // the cast never wraps to a different voucher.
            var codes = vchCodes.Where(c => c != 0 && c >= int.MinValue && c <= int.MaxValue)
                .Select(c => (int)c).Distinct().ToList();
            if (codes.Count == 0) return;
            // Only memory that is already loaded is pruned. If it has not been loaded yet, the
            // store alone is asked to forget.
            if (lineMemory != null)
                foreach (var c in codes) lineMemory.Remove(c);
            try { LineStore?.Forget(codes); }
            catch (Exception ex) { logBr("lines", "forget on detach failed: " + ex.Message); return; }
            logBr("lines", "forgotten on detach=" + codes.Count);
        }

        /// <summary>
        /// Key of a clearing: day, amount and direction.
        /// </summary>
        private static string clearKey(DateTime clearDate, decimal amount, string direction)
            => clearDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
               + "|" + Math.Round(Math.Abs(amount), 2).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)
               + "|" + direction;

        /// <summary>
        /// Mark unmatched statement rows as reconciled when the loaded books hold a
        /// voucher cleared on the same day, for the same money and direction, that
        /// no other row has taken.
        /// </summary>
        private void applyBooksReconciledState()
        {
            if (ClearedVouchers == null || ClearedVouchers.Count == 0) return;

            // Vouchers already placed on a matched row.
            var taken = new HashSet<int>();
            foreach (var r in allRows)
                if (r != null && r.IsMatched && r.ResolvedVchCode != 0) taken.Add(r.ResolvedVchCode);

            // Matched rows on each clearing key that still have no voucher.
            var booksPending = new Dictionary<string, int>();
            foreach (var r in allRows)
            {
                if (r == null || !r.IsMatched || r.ResolvedVchCode != 0 || !r.ClearDate.HasValue) continue;
                // A row whose service pairing was given up must not hold back a voucher for itself
                // on this key.
                if (r.ResolvedBy == "released") continue;
                string key = rowKey(r);
                booksPending[key] = booksPending.TryGetValue(key, out var seen) ? seen + 1 : 1;
            }

            // Cleared vouchers by clearing key; those remembered on another line are
            // kept apart and used only after the rest.
            var onceFolder = new Dictionary<string, List<UnreconciledEntryDTO>>();
            var onceElsewhere = new Dictionary<string, List<UnreconciledEntryDTO>>();
            foreach (var v in ClearedVouchers)
            {
                if (v == null || v.VchId == 0 || Controller.Helpers.CommonFnc.ifZeroDate(v.ClearingDate)) continue;
                if (taken.Contains(v.VchId)) continue;
                // A voucher that is neither a receipt nor a payment gets direction "?", which no
                // row key carries, so it is never matched by this pass.
                string key = clearKey(v.ClearingDate, (decimal)v.Amount, voucherDirection(v));
                var bucket = rememberedElsewhere.Contains(v.VchId) ? onceElsewhere : onceFolder;
                if (!bucket.TryGetValue(key, out var list)) bucket[key] = list = new List<UnreconciledEntryDTO>();
                list.Add(v);
            }

            var pending = allRows
                .Where(r => r != null && !r.IsMatched && r.ClearDate.HasValue)
                .GroupBy(rowKey)
                .ToList();

            // Empty list standing in for a missing bucket.
            var orderedVouchers = new List<UnreconciledEntryDTO>();
            foreach (var group in pending)
            {
                // The shared empty list stands in for a missing bucket. It is only read, never
                // added to.
                List<UnreconciledEntryDTO> fromFolder = onceFolder.TryGetValue(group.Key, out var of) ? of : orderedVouchers;
                List<UnreconciledEntryDTO> fromElsewhere = onceElsewhere.TryGetValue(group.Key, out var oe) ? oe : orderedVouchers;
                if (fromFolder.Count == 0 && fromElsewhere.Count == 0) continue;

                booksPending.TryGetValue(group.Key, out int alreadyAccounted);
                // Matched rows on this key that have no voucher yet are assumed to own that many
                // of the folder vouchers, so only the surplus may go to unmatched rows. Example: 3
                // folder vouchers and 1 such row leaves 2 to take.
                int takeFrolder  = Math.Max(0, fromFolder.Count  - alreadyAccounted);
                // The vouchers in this key are shared between the matched rows that still lack a
                // voucher and the unmatched rows here. The folder vouchers are counted against the
                // matched rows first, and only what is left over eats into the vouchers remembered
                // elsewhere. Example: folder 2, elsewhere 1, already accounted 3 gives 0 from the
                // folder (2 − 3, floored at 0) and 0 from elsewhere (1 − (3 − 2)). Folder 1,
                // elsewhere 2, accounted 0 gives 1 and 2.
                int takeFelsewhere = Math.Max(0, fromElsewhere.Count - Math.Max(0, alreadyAccounted - fromFolder.Count));
                if (takeFrolder == 0 && takeFelsewhere == 0) continue;

                var rows = group.OrderBy(r => r.TxnId).ToList();
                var sample = rows[0];
                var day = sample.ClearDate.Value.Date;
                // Every row in the group has the same clearing key, so the first row's date,
                // amount and direction hold for all of them.
                decimal amount = Math.Round(Math.Abs(sample.DepositRaw + sample.WithdrawalRaw), 2);
                string direction = sample.IsDeposit ? "D" : "W";

                // These are exported vouchers with the same voucher date, amount and direction.
                // They only help pairUp decide whether there is one voucher per row; they are
                // never placed themselves.
                var orderedVouchersBydateAndRef = (ExportedVouchers ?? orderedVouchers)
                    .Where(v => v != null && v.VchId != 0
                        && v.VchDate.Date == day
                        && Math.Round(Math.Abs((decimal)v.Amount), 2) == amount
                        && voucherDirection(v) == direction)
                    .ToList();

                var placed = new HashSet<ReconRow>();
                foreach (var pair in pairUp(rows, fromFolder, Math.Min(takeFrolder, rows.Count), orderedVouchersBydateAndRef))
                {
                    markReconciledFromBooks(pair.row, pair.voucher);
                    pair.row.ResolvedBy = "books";
                    placed.Add(pair.row);
                }
                // The rows the folder vouchers did not take are then offered to the vouchers
                // remembered elsewhere.
                var remaining = rows.Where(r => !placed.Contains(r)).ToList();
                if (remaining.Count == 0 || takeFelsewhere == 0) continue;
                foreach (var pair in pairUp(remaining, fromElsewhere, Math.Min(takeFelsewhere, remaining.Count)))
                {
                    markReconciledFromBooks(pair.row, pair.voucher);
                    pair.row.ResolvedBy = "books";
                }
            }
        }

        /// <summary>A voucher's direction: receipt is a deposit, payment a withdrawal.</summary>
        private static string voucherDirection(UnreconciledEntryDTO v)
        {
            // A null voucher also yields "?".
            return string.Equals(v?.VchType, "receipt", StringComparison.OrdinalIgnoreCase) ? "D"
                 : string.Equals(v?.VchType, "payment", StringComparison.OrdinalIgnoreCase) ? "W" : "?";
        }

        /// <summary>
        /// Pair up to `count` rows with vouchers of the same clearing key. Pairs that
        /// share the most words of evidence go first; ties go to the pair that sits
        /// at the same position in date order.
        /// </summary>
        private static List<(ReconRow row, UnreconciledEntryDTO voucher)> pairUp(
            List<ReconRow> rows, List<UnreconciledEntryDTO> vouchers, int count, List<UnreconciledEntryDTO> siblings = null)
        {
            var pairs = new List<(ReconRow row, UnreconciledEntryDTO voucher)>();
            // A count of 0 or less returns no pairs, even when there are rows and vouchers.
            if (count <= 0) return pairs;

            var ordered = vouchers.OrderBy(v => v.VchDate).ThenBy(v => v.VchId).ToList();
            var rowWords = rows.Select(r => evidenceWords(r.Narration, r.RefNo)).ToList();
            var vchWords = ordered.Select(v => evidenceWords(v.PartyName, v.Narration, v.ReferenceNo)).ToList();

            // With exactly one voucher per row (counting the siblings), a voucher's
            // position in date order names its row; otherwise its own index does.
            var everyone = ordered.Concat(siblings ?? new List<UnreconciledEntryDTO>())
                .GroupBy(v => v.VchId)
                .Select(grp => grp.First())
                .OrderBy(v => v.VchDate).ThenBy(v => v.VchId)
                .ToList();
            // When the vouchers here plus their siblings number exactly one per row, the k-th
            // voucher in date order is taken to belong to the k-th row. Example: 2 rows, 1 voucher
            // in the bucket and 1 distinct sibling gives 2 = 2, so the bucket voucher's slot is
            // its index in the merged date order (0 or 1), not 0.
            bool oneEach = everyone.Count == rows.Count;
            var slot = new int[ordered.Count];
            for (int j = 0; j < ordered.Count; j++)
            {
                int id = ordered[j].VchId;
                // FindIndex never returns -1 here, because every voucher in `ordered` is also in
                // `everyone`. Duplicate ids are reduced to their first entry, so two entries with
                // one id share a slot.
                slot[j] = oneEach ? everyone.FindIndex(v => v.VchId == id) : j;
            }

            // All row × voucher pairs are scored. With r rows and v vouchers this builds r·v
            // candidates, which is fine for the few rows that share one clearing key.
            var candidates = new List<(int score, int inOrder, int rowIndex, int vchIndex)>();
            for (int m = 0; m < rows.Count; m++)
                for (int n = 0; n < ordered.Count; n++)
                    candidates.Add((sharedEvidence(rowWords[m], vchWords[n]), slot[n] == m ? 1 : 0, m, n));

            var usedRows = new HashSet<int>();
            var usedVouchers = new HashSet<int>();
            // This is a greedy assignment. The highest shared evidence wins, then the pair that
            // sits at the same date position, then the lowest row index and voucher index, so the
            // result is deterministic for the same input.
            foreach (var c in candidates
                .OrderByDescending(x => x.score)
                .ThenByDescending(x => x.inOrder)
                .ThenBy(x => x.rowIndex)
                .ThenBy(x => x.vchIndex))
            {
                // `count` caps the pairs, so a group may leave rows or vouchers unpaired even
                // while candidates remain.
                if (pairs.Count >= count) break;
                // Each row and each voucher is used at most once. A lower-scored pair that reuses
                // either one is skipped, not swapped in.
                if (usedRows.Contains(c.rowIndex) || usedVouchers.Contains(c.vchIndex)) continue;
                usedRows.Add(c.rowIndex);
                usedVouchers.Add(c.vchIndex);
                pairs.Add((rows[c.rowIndex], ordered[c.vchIndex]));
            }
            return pairs;
        }

        /// <summary>
        /// The words of four or more letters or digits in the given texts,
        /// upper-cased.
        /// </summary>
        private static HashSet<string> evidenceWords(params string[] texts)
        {
            var words = new HashSet<string>(StringComparer.Ordinal);
            var build = new System.Text.StringBuilder();
            void closeWord()
            {
                // Words shorter than four characters are dropped, so short tokens such as "NEFT"
                // survive while "TO" or "DR" do not.
                if (build.Length >= 4) words.Add(build.ToString());   // any 4 characters, letters as well as digits
                build.Clear();
            }
            foreach (var text in texts)
            {
                if (string.IsNullOrEmpty(text)) continue;
                // The loop runs one step past the end and reads a space there. This closes the
                // last word of each text, so a trailing word is kept and words never run together
                // across two texts.
                for (int i = 0; i < text.Length + 1; i++)
                {
                    char c = i < text.Length ? text[i] : ' ';
                    // Letters count as well as digits, so a masked account keeps
                    // its identity in the letter.
                    if (char.IsLetterOrDigit(c)) build.Append(char.ToUpperInvariant(c));
                    else closeWord();
                }
            }
            return words;
        }

        /// <summary>
        /// A row carries a clearing date when it is reconciled, or when its changed
        /// voucher is still cleared.
        /// </summary>
        private static bool carriesClearingDate(ReconRow r) =>
            r.State == ReconRowState.AlreadyReconciled
            || (r.VoucherChanged && r.ChangedVoucherCleared);

        /// <summary>Score of the words two sides share: 3 for a word with six or
        /// more digits, 1 for any other.</summary>
        private static int sharedEvidence(HashSet<string> bankWords, HashSet<string> bookWords)
        {
            int shared = 0;
            foreach (var w in bankWords)
                if (bookWords.Contains(w))
                    shared += w.Count(char.IsDigit) >= 6 ? 3 : 1;
            return shared;
        }

        /// <summary>
        /// The withdrawal and deposit are added on the assumption that only one of them is set on a
        /// row. The absolute value keeps withdrawals positive for the key.
        /// </summary>
        private static string rowKey(ReconRow r)
            => clearKey(r.ClearDate.Value, Math.Abs(r.DepositRaw + r.WithdrawalRaw), r.IsDeposit ? "D" : "W");

        /// <summary>Turn a row into a reconciled one against the given voucher.</summary>
        private void markReconciledFromBooks(ReconRow row, UnreconciledEntryDTO vch)
        {
            row.IsMatched = true;
            row.State = ReconRowState.AlreadyReconciled;
            row.ResolvedVchCode = vch.VchId;
            row.MatchedDate = vch.VchDate.ToString("dd-MMM-yy", System.Globalization.CultureInfo.InvariantCulture);
            row.MatchedDateRaw = vch.VchDate;
            row.PartyName = vch.PartyName ?? "";
            row.MatchedAmountRaw = Math.Abs((decimal)vch.Amount);
            row.MatchedAmount = fmtAmt(row.MatchedAmountRaw);
            row.HasSuggestion = false;
            row.VoucherActionText = "";
        }

        /// <summary>
        /// One trace line per transaction, so the listing can be laid beside the
        /// service's own trace.
        /// </summary>
        private void traceListing()
        {
            if (!Controller.BankReco.BankRecoTrace.Enabled) return;
            // The trace is written only when it is enabled, so this pass costs nothing otherwise.
            Controller.BankReco.BankRecoTrace.Begin("listing loaded: statement=" + StatementId + " rows=" + allRows.Count);
            var rows = new List<string>(allRows.Count);
            foreach (var r in allRows)
                if (r != null)
                    rows.Add(Controller.BankReco.BankRecoTrace.Kv("txn", r.TxnId)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("status", r.RawStatus)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("mv_pk", r.VchCode)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("mv_vch_id", r.MatchedVchId)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("mv_date", r.MatchedDate)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("mv_amt", r.MatchedAmountRaw)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("mv_ref", r.MatchedRefNo)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("txn_date", r.Date)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("dep", r.DepositRaw)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("wdr", r.WithdrawalRaw)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("ui", r.VoucherActionText)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("resolved_state", r.State)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("resolved_vch", r.ResolvedVchCode)
                        + " " + Controller.BankReco.BankRecoTrace.Kv("by", r.ResolvedBy));
            Controller.BankReco.BankRecoTrace.WriteMany("LISTING", rows);
        }

        /// <summary>Resolve a row's voucher by reference, then by date + amount + party.</summary>
        private static int resolveAgainst(ReconRow row, Dictionary<string, int> refMap, Dictionary<string, int> fields)
        {
            string reference = (row.MatchedRefNo ?? "").Trim();
            // The reference wins over date, amount and party. A reference that maps to 0 falls
            // through to the field lookup.
            if (reference.Length > 0 && refMap != null && refMap.TryGetValue(reference, out int byRef) && byRef != 0)
                return byRef;

            if (!row.MatchedDateRaw.HasValue || fields == null) return 0;
            // There is no field match without the voucher date. The amount is taken as an absolute
            // value and the party is trimmed inside fieldKey.
            return fields.TryGetValue(fieldKey(row.MatchedDateRaw.Value, row.MatchedAmountRaw, row.PartyName), out int byField)
                ? byField : 0;
        }

        /// <summary>The rows Save may reconcile — every one traces to a resolved voucher.</summary>
        public List<(long VchCode, DateTime ClearDate)> GetClearEntries()
        {
            var entries = new List<(long, DateTime)>();
            foreach (var r in ClearableRows())
                entries.Add((r.ResolvedVchCode, r.ClearDate.Value));
            // The clearing date is the statement row's date, not the voucher's date.
            return entries;
        }

        /// <summary>Clearable rows whose amount differs from the voucher's.</summary>
        public List<ReconRow> AmountMismatchRows()
            => ClearableRows().Where(r => Math.Round(Math.Abs(r.DepositRaw + r.WithdrawalRaw), 2)
                                       != Math.Round(Math.Abs(r.MatchedAmountRaw), 2)).ToList();

        /// <summary>
        /// Warnings for vouchers matched from two or more rows on *different* dates.
        /// The same rows reconciled against one date are not a problem and produce nothing.
        /// </summary>
        public List<string> DuplicateVoucherWarnings()
        {
            var warnings = new List<string>();
            var clearable = ClearableRows().ToList();
            // Only Clearable rows are grouped. Rows already reconciled against the same voucher do
            // not count here.
            foreach (var group in clearable.GroupBy(r => r.ResolvedVchCode).Where(g => g.Count() > 1))
            {
                // Warnings are raised only for groups that span more than one date. ClearableRows
                // guarantees that ClearDate has a value.
                var dates = group.Select(r => r.ClearDate.Value.Date).Distinct().OrderBy(d => d).ToList();
                if (dates.Count > 1)
                    warnings.Add($"{group.Count()} statement rows are matched to the same voucher, on different dates ("
                        + string.Join(", ", dates.Select(d => d.ToString("dd-MM-yyyy"))) + "). Only one can be its clearing date — unmatch the others first.");
            }
            return warnings;
        }

        /// <summary>Total matched amount of the rows Save will clear.</summary>
        public decimal ClearableValue() => ClearableRows().Sum(r => r.MatchedAmountRaw);

        /// <summary>How many of the clearable rows were matched automatically.</summary>
        public int AutoMatchedCount() => ClearableRows().Count(r => r.WasAutoMatched);

        /// <summary>The rows that need review.</summary>
        public List<ReconRow> NeedsReviewRows()
            => allRows.Where(r => r.State == ReconRowState.NeedsReview).ToList();


        /// <summary>
        /// Look up which of a set of voucher codes still exist in the books.
        /// Left unset, no voucher is treated as gone.
        /// </summary>
        public Func<List<long>, HashSet<long>> LookupExistingVchCodes { get; set; }

        /// <summary>
        /// A clearable or reconciled row whose voucher can no longer be found goes
        /// back to needing review.
        /// </summary>
        private void applyDeletedVoucherState()
        {
            // When no lookup is set, nothing is demoted.
            if (LookupExistingVchCodes == null) return;

            var candidates = allRows
                .Where(r => r.State == ReconRowState.Clearable || r.State == ReconRowState.AlreadyReconciled)
                .Where(r => r.ResolvedVchCode != 0)
                .Select(r => (long)r.ResolvedVchCode)
                .Distinct()
                .ToList();
            // With no candidate codes the lookup is never called.
            if (candidates.Count == 0) return;

            HashSet<long> existingBooksVchIds;
            try
            {
                existingBooksVchIds = LookupExistingVchCodes(candidates);
            }
            catch (Exception ex)
            {
                logBr("applyDeletedVoucherState", "SKIPPED — lookup threw: " + ex.Message);
                return;
            }
            // A null answer from the lookup means no check was made. It does not mean every
            // voucher is gone.
            if (existingBooksVchIds == null) return;

            int demoted = 0;
            foreach (var r in allRows)
            {
                if (r.State != ReconRowState.Clearable && r.State != ReconRowState.AlreadyReconciled) continue;
                if (r.ResolvedVchCode == 0) continue;
                if (existingBooksVchIds.Contains(r.ResolvedVchCode)) continue;

                // Voucher gone — not reconciled anymore.
                r.State = ReconRowState.NeedsReview;
                // The code is cleared, so later steps and Save cannot reach a voucher that no
                // longer exists.
                r.ResolvedVchCode = 0;
                demoted++;
            }

            if (demoted > 0)
                logBr("applyDeletedVoucherState", "rows demoted (voucher gone from the books)=" + demoted);
        }


        /// <summary>
        /// Look up the terms each voucher carries now.
        /// </summary>
        public Func<List<long>, Dictionary<long, UnreconciledEntryDTO>> LookupCurrentVouchers { get; set; }

        /// <summary>
        /// A row the service matched to a voucher whose amount, date or party was
        /// changed afterwards goes back to needing review.
        /// </summary>
        private void applyChangedVoucherState()
        {
            // When no lookup is set, no change check is made.
            if (LookupCurrentVouchers == null) return;

            var candidates = allRows
                .Where(r => r != null && r.ResolvedBy == "service" && r.ResolvedVchCode > 0
                    && (r.State == ReconRowState.Clearable || r.State == ReconRowState.AlreadyReconciled))
                .ToList();
            if (candidates.Count == 0) return;

            Dictionary<long, UnreconciledEntryDTO> current;
            try
            {
                // Each voucher is asked for once, even when several rows share it.
                current = LookupCurrentVouchers(candidates.Select(r => (long)r.ResolvedVchCode).Distinct().ToList());
            }
            catch (Exception ex)
            {
                logBr("applyChangedVoucherState", "SKIPPED — lookup threw: " + ex.Message);
                return;
            }
            if (current == null) return;

            int reviewed = 0;
            foreach (var r in candidates)
            {
                // A voucher the lookup did not return is left as it is, not marked changed.
                if (!current.TryGetValue((long)r.ResolvedVchCode, out var v) || v == null) continue;
                string change = whatChanged(r, v);
                if (change == null) continue;

                r.State = ReconRowState.NeedsReview;
                r.VoucherChanged = true;
                // This remembers whether the changed voucher is still cleared. carriesClearingDate
                // then lets Detach reach it.
                r.ChangedVoucherCleared = !Controller.Helpers.CommonFnc.ifZeroDate(v.ClearingDate);
                r.ResolvedBy = "changed";
                r.StateReason = "This voucher was changed after it was matched (" + change + "). Detach the row and match it again.";
                reviewed++;
            }
            if (reviewed > 0)
                logBr("applyChangedVoucherState", "rows whose voucher changed since the match=" + reviewed);
        }

        private static string whatChanged(ReconRow r, UnreconciledEntryDTO now)
        {
            var parts = new List<string>();
            decimal mine = Math.Round(Math.Abs(r.MatchedAmountRaw), 2);
            decimal theirs = Math.Round(Math.Abs((decimal)now.Amount), 2);
            // A matched amount of 0 is treated as unknown and never reported as a change.
            if (mine != 0 && mine != theirs) parts.Add("amount " + fmtAmt(mine) + " → " + fmtAmt(theirs));

            if (r.MatchedDateRaw.HasValue && !Controller.Helpers.CommonFnc.ifZeroDate(now.VchDate)
                && r.MatchedDateRaw.Value.Date != now.VchDate.Date)
                parts.Add("date " + r.MatchedDateRaw.Value.ToString("dd-MMM-yy", System.Globalization.CultureInfo.InvariantCulture)
                    + " → " + now.VchDate.ToString("dd-MMM-yy", System.Globalization.CultureInfo.InvariantCulture));

            string party = (r.PartyName ?? "").Trim();
            string nit = (now.PartyName ?? "").Trim();
            // The party is compared only when both sides have one. A blank party on either side is
            // not a change.
            if (party.Length > 0 && nit.Length > 0 && !string.Equals(party, nit, StringComparison.OrdinalIgnoreCase))
                parts.Add("party " + party + " → " + nit);

            // Nothing that can be compared has changed.
            return parts.Count == 0 ? null : string.Join(", ", parts);
        }

        /// <summary>Rows whose voucher changed since the match.</summary>
        public List<ReconRow> ChangedVoucherRows() => allRows.Where(r => r != null && r.VoucherChanged).ToList();

        /// <summary>
        /// Voucher codes of the changed rows among the given transactions — or of
        /// every changed row when no transactions are given.
        /// </summary>
        public List<long> ChangedVchCodesFor(IEnumerable<long> txnIds)
        {
            var ids = txnIds == null ? new HashSet<long>() : new HashSet<long>(txnIds);
            // An empty or null id list means every changed row.
            return allRows.Where(r => r != null && r.VoucherChanged && r.ResolvedVchCode > 0 && (ids.Count == 0 || ids.Contains(r.TxnId)))
                          .Select(r => (long)r.ResolvedVchCode)
                          .Distinct()
                          .ToList();
        }

        // -----------------------------------------------------------------
        // Access needed by Save / the view after Save returns.
        // -----------------------------------------------------------------

        /// <summary>
        /// Does the listing have any voucher source at all?
        /// </summary>
        public bool HasVoucherSource =>
            (ExportedVouchers != null && ExportedVouchers.Count > 0)
            || (ClearedVouchers != null && ClearedVouchers.Count > 0)
            || (RefNoToVchId != null && RefNoToVchId.Count > 0);

        /// <summary>
        /// Rebuild the listing from the last txn list, keeping the rows the user
        /// had ticked (re-found by transaction id). Row objects captured before
        /// this call are stale afterwards.
        /// </summary>
        public void Revalidate()
        {
            if (lastTxns == null) return;
            // Ticks are kept by transaction id because ApplyTxns builds new row objects.
            var keep = new HashSet<long>(allRows.Where(r => r != null && r.IsSelected).Select(r => r.TxnId));
            ApplyTxns(lastTxns);
            if (keep.Count == 0) return;
            // Only displayed rows are ticked again. A kept row that the current filter hides stays
            // unticked, in line with applyFilter.
            foreach (var r in DisplayRows)
                if (keep.Contains(r.TxnId)) r.IsSelected = true;
            refreshSelectAllState();
        }

        /// <summary>
        /// The voucher a candidate points at — its own id first, then a lookup by
        /// reference, then by date + amount + account.
        /// </summary>
        public int ResolveCandidateVchCode(MatchCandidateRow c)
        {
            if (c == null) return 0;
            var code = parseVchId(c.VchIdRaw);
            // An explicit id is used as it stands, even when it is in neither loaded list.
            if (code != 0) return code;
            string reference = (c.RefNo ?? "").Trim();
            if (reference.Length > 0)
            {
                if (RefNoToVchId != null && RefNoToVchId.TryGetValue(reference, out var r) && r != 0) return r;
                var cleared = clearedRefMap();
                // For the reference, the exported lookup is tried first and the cleared one
                // second. The field lookups below keep the same order.
                if (cleared != null && cleared.TryGetValue(reference, out var cr) && cr != 0) return cr;
            }
            if (!c.DateRaw.HasValue) return 0;

            var key = fieldKey(c.DateRaw.Value, Math.Abs(c.AmountRaw ?? 0), c.AccountName);
            var fields = fieldMap();
            if (fields != null && fields.TryGetValue(key, out int f) && f != 0) return f;
            var clearedFields = clearedFieldMap();
            return clearedFields != null && clearedFields.TryGetValue(key, out int fc) ? fc : 0;
        }

        /// <summary>
        /// The voucher type name of the candidate's voucher, from the loaded
        /// vouchers. Null when the candidate does not point at a loaded voucher.
        /// </summary>
        public string CandidateVoucherTypeName(MatchCandidateRow c)
        {
            var code = ResolveCandidateVchCode(c);
            if (code == 0) return null;
            // The exported list is searched first. The first voucher with the code is used.
            var e = (exportedVouchers?.FirstOrDefault(v => v != null && v.VchId == code))
                    ?? clearedVouchers?.FirstOrDefault(v => v != null && v.VchId == code);
            return string.IsNullOrWhiteSpace(e?.VchTypeName) ? null : e.VchTypeName.Trim();
        }

        /// <summary>
        /// Voucher codes of the rows that carry a clearing date.
        /// </summary>
        public List<long> GetReconciledVchCodes()
        {
            return allRows
                .Where(r => carriesClearingDate(r) && r.ResolvedVchCode != 0)
                .Select(r => (long)r.ResolvedVchCode)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Voucher codes of the ticked rows that carry a clearing date.
        /// </summary>
        public List<long> GetSelectedReconciledVchCodes()
        {
            return allRows
                .Where(r => r.IsSelected
                    && carriesClearingDate(r)
                    && r.ResolvedVchCode != 0)
                .Select(r => (long)r.ResolvedVchCode)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Every matched transaction in the statement.
        /// </summary>
        public List<long> GetAllMatchedTxnIds()
        {
            return allRows
                .Where(r => r.IsMatched && r.TxnId > 0)
                .Select(r => r.TxnId)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Whether the underlying txn load came back incomplete.
        /// </summary>
        public bool LoadWasPartial { get; private set; }

        /// <summary>
        /// Whether the voucher is among the loaded cleared vouchers.
        /// </summary>
        public bool IsVoucherCleared(int vchCode)
        {
            return vchCode != 0 && clearedCodes().Contains(vchCode);
        }

        /// <summary>
        /// The rows carrying a clearing date whose voucher is among the given codes.
        /// </summary>
        public List<ReconRow> ReconciledRowsFor(IEnumerable<long> vchCodes)
        {
            if (vchCodes == null) return new List<ReconRow>();
            var codes = new HashSet<long>(vchCodes);
            if (codes.Count == 0) return new List<ReconRow>();
            return allRows
                .Where(r => carriesClearingDate(r)
                    && r.ResolvedVchCode != 0
                    && codes.Contains(r.ResolvedVchCode))
                .ToList();
        }

        /// <summary>
        /// A row without a parsed statement date is never clearable, because Save needs a clearing
        /// date.
        /// </summary>
        private IEnumerable<ReconRow> ClearableRows() => allRows.Where(r => r.State == ReconRowState.Clearable && r.ClearDate.HasValue);

        /// <summary>
        /// Vouchers exported for the displayed statement — the ones a row can be
        /// cleared against.
        /// </summary>
        public List<UnreconciledEntryDTO> ExportedVouchers
        {
            get => exportedVouchers;
            set
            {
                exportedVouchers = value;
                // Replacing the list drops its derived indexes. Changing the list in place does
                // not, which is why callers build a new list and assign it.
                fieldToVchId = null;   // rebuilt from the new list on next use
                exportedCodeSet = null;
            }
        }

        /// <summary>
        /// Add a voucher just created to the exported vouchers, and its reference
        /// to the reference lookup, so the grid can use it without a fresh export.
        /// </summary>
        public void RegisterCreatedVoucher(UnreconciledEntryDTO entry)
        {
            if (entry == null || entry.VchId == 0) return;
            // A copy is built and assigned, so the setter runs and the derived maps are rebuilt.
            var list = exportedVouchers != null
                ? new List<UnreconciledEntryDTO>(exportedVouchers)
                : new List<UnreconciledEntryDTO>();
            list.Add(entry);
            ExportedVouchers = list;   // setter drops the derived maps
            var reference = (entry.ReferenceNo ?? "").Trim();
            if (reference.Length == 0) return;
            if (RefNoToVchId == null) RefNoToVchId = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // An existing reference is not overwritten, so the first voucher with that reference
            // keeps it.
            if (!RefNoToVchId.ContainsKey(reference)) RefNoToVchId[reference] = entry.VchId;
        }

        /// <summary>
        /// Vouchers that carry a clearing date — the already-reconciled source.
        /// </summary>
        public List<UnreconciledEntryDTO> ClearedVouchers
        {
            get => clearedVouchers;
            set
            {
                clearedVouchers = value;
                clearedFieldToVchId = null;
                clearedRefToVchId = null;
                clearedCodeSet = null;
            }
        }

        // Derived indexes are built lazily from the raw voucher lists and
        // dropped whenever those lists are replaced.
        private Dictionary<string, int> fieldMap() => fieldToVchId ?? (fieldToVchId = buildFieldMap(ExportedVouchers));
        private Dictionary<string, int> clearedFieldMap() => clearedFieldToVchId ?? (clearedFieldToVchId = buildFieldMap(ClearedVouchers));
        private Dictionary<string, int> clearedRefMap() => clearedRefToVchId ?? (clearedRefToVchId = buildRefMap(ClearedVouchers));
        private HashSet<int> exportedCodes() => exportedCodeSet ?? (exportedCodeSet = buildCodeSet(ExportedVouchers));
        private HashSet<int> clearedCodes() => clearedCodeSet ?? (clearedCodeSet = buildCodeSet(ClearedVouchers));

        /// <summary>
        /// (date, amount, party) → voucher over a source list.
        /// </summary>
        private static Dictionary<string, int> buildFieldMap(List<UnreconciledEntryDTO> src)
        {
            var d = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (src == null) return d;
            foreach (var v in src)
            {
                if (v == null || v.VchId == 0) continue;
                var key = fieldKey(v.VchDate, (decimal)v.Amount, v.PartyName);
                // A key seen twice is set to 0 and stays 0 on any further hit. Lookups treat 0 as
                // "no match", so two vouchers with the same date, amount and party never resolve
                // to either one.
                d[key] = d.ContainsKey(key) ? 0 : v.VchId; // 0 = ambiguous, never guess between two
            }
            return d;
        }

        private static Dictionary<string, int> buildRefMap(List<UnreconciledEntryDTO> src)
        {
            var d = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (src == null) return d;
            foreach (var v in src)
            {
                if (v == null || v.VchId == 0) continue;
                var reference = (v.ReferenceNo ?? "").Trim();
                if (reference.Length == 0) continue;
                // The first voucher with a reference keeps it. Later vouchers with the same
                // reference are ignored, unlike the field map, which blanks duplicates.
                if (!d.ContainsKey(reference)) d[reference] = v.VchId;
            }
            return d;
        }

        /// <summary>
        /// Voucher codes in the source list.
        /// </summary>
        private static HashSet<int> buildCodeSet(List<UnreconciledEntryDTO> src)
        {
            var s = new HashSet<int>();
            if (src == null) return s;
            foreach (var v in src)
                if (v != null && v.VchId != 0) s.Add(v.VchId);
            return s;
        }

        // Culture is pinned so the system date/number format can never split
        // the grouping: statement dates and voucher dates must tag identically.
        private static string fieldKey(DateTime date, decimal amount, string party)
            => date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "|"
               + Math.Round(Math.Abs(amount), 2).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "|"
               + (party ?? "").Trim();

        private static int parseVchId(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return 0;
            // Non-numeric, overflowing and zero ids all become 0.
            return int.TryParse(raw.Trim(), System.Globalization.NumberStyles.Integer,
                       System.Globalization.CultureInfo.InvariantCulture, out var code)
                && code != 0 ? code : 0;   // 0 stays the single unresolved sentinel
        }

        /// <summary>
        /// Save is hidden whenever any row is ticked, including rows hidden by the filter.
        /// </summary>
        public bool ShowSaveButton => !allRows.Any(r => r.IsSelected); // hide Save when rows are ticked (bucket/detach mode)

        /// <summary>Whether any listing row is matched.</summary>
        public bool HasMatchedRows => allRows.Any(r => r.IsMatched);

        public bool HasSelectedRows => allRows.Any(r => r.IsSelected);

        private void onRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a tick change affects the Save button. Other row changes are ignored here.
            if (e.PropertyName == "IsSelected")
                onPropertyChanged(nameof(ShowSaveButton));
        }

        /// <summary>
        /// Host calls this after it has marked the rows reconciled in the books —
        /// flips those rows to reconciled so the checkboxes and Save button reset.
        /// </summary>
        public int MarkSavedRowsReconciled(List<long> clearedVchCodes)
        {
            if (clearedVchCodes == null || clearedVchCodes.Count == 0) return 0;
            var codes = new HashSet<long>(clearedVchCodes);
            // Only rows that are still Clearable flip. A code that matches no such row is ignored,
            // and the count returned covers only the rows that flipped.
            var cleared = ClearableRows().Where(r => codes.Contains(r.ResolvedVchCode)).ToList();
            if (cleared.Count == 0) return 0;
            foreach (var r in cleared)
            {
                r.State = ReconRowState.AlreadyReconciled;
                r.VoucherStateText = "RECONCILED";
                r.HasSuggestion = false;           // resolved — hide suggestion
                r.VoucherActionText = "";          // matched row has no action label
                // After the move the voucher resolves as cleared, so a Revalidate treats the row
                // as already reconciled.
                moveVoucherToCleared(r.ResolvedVchCode, r.ClearDate);
            }
            recomputeReconciledTotal();
            onPropertyChanged(nameof(ShowSaveButton));
            raiseFlowHint();   // the breakdown names what is still ready — the three counts moved
            applyFilter();
            return cleared.Count;
        }

        /// <summary>
        /// Move a voucher from the exported list into the cleared list, carrying
        /// the clearing date it was just given.
        /// </summary>
        private void moveVoucherToCleared(int vchCode, DateTime? clearDate)
        {
            if (vchCode == 0) return;
            var moved = exportedVouchers?.FirstOrDefault(v => v != null && v.VchId == vchCode);
            if (moved == null) return;
            var exported = new List<UnreconciledEntryDTO>(exportedVouchers);
            exported.Remove(moved);
            ExportedVouchers = exported;         // drops the derived maps
            // A null clearing date keeps whatever date the voucher had.
            moved.ClearingDate = clearDate ?? moved.ClearingDate;
            var cleared = clearedVouchers != null
                ? new List<UnreconciledEntryDTO>(clearedVouchers)
                : new List<UnreconciledEntryDTO>();
            cleared.Add(moved);
            ClearedVouchers = cleared;
        }

        /// <summary>
        /// Move detached vouchers from the cleared list back into the exported list,
        /// without a clearing date. A voucher already in the exported list is not
        /// added a second time.
        /// </summary>
        public int MarkDetachedVouchersUncleared(List<long> vchCodes)
        {
            if (vchCodes == null || vchCodes.Count == 0 || clearedVouchers == null) return 0;
            var codes = new HashSet<long>(vchCodes);
            var detached = clearedVouchers.Where(v => v != null && codes.Contains(v.VchId)).ToList();
            if (detached.Count == 0) return 0;

            var cleared = new List<UnreconciledEntryDTO>(clearedVouchers);
            var exported = exportedVouchers != null
                ? new List<UnreconciledEntryDTO>(exportedVouchers)
                : new List<UnreconciledEntryDTO>();
            foreach (var v in detached)
            {
                cleared.Remove(v);
                // The clearing date is reset, so the voucher no longer holds any remembered line
                // (stillHolds compares dates).
                v.ClearingDate = default;
                // A voucher already present in the exported list is not added again, so the code
                // set and maps see it once.
                if (!exported.Any(e => e != null && e.VchId == v.VchId))
                    exported.Add(v);
            }
            ClearedVouchers = cleared;    // setter drops the derived maps
            ExportedVouchers = exported;
            return detached.Count;
        }

        /// <summary>Recompute the reconciled total from rows now AlreadyReconciled.</summary>
        private void recomputeReconciledTotal()
        {
            decimal total = allRows.Where(r => r.State == ReconRowState.AlreadyReconciled).Sum(r => r.MatchedAmountRaw);
            HasReconciledTotal = total > 0m;
            ReconciledInBusy = fmtAmt(total);
        }

        /// <summary>
        /// Removes every clearable row from the display, so the statement shrinks
        /// as each one is finished. Returns how many were removed.
        /// </summary>
        public int RemoveSavedRows() => RemoveSavedRows(null);

        /// <summary>
        /// The same, scoped to the given voucher codes. Passing null removes every
        /// clearable row.
        /// </summary>
        public int RemoveSavedRows(List<long> clearedVchCodes)
        {
            var codes = clearedVchCodes == null ? null : new HashSet<long>(clearedVchCodes);
            // Null codes remove every clearable row, while an empty list removes none.
            var saved = ClearableRows().Where(r => codes == null || codes.Contains(r.ResolvedVchCode)).ToList();
            foreach (var r in saved)
            {
                // Handlers are detached so the rows that were removed stop driving ShowSaveButton.
                r.PropertyChanged -= onRowPropertyChanged;
                allRows.Remove(r);
            }
            AllCount = allRows.Count.ToString();
            ClearedCount = allRows.Count(r => r.IsMatched).ToString();
            InReviewCount = allRows.Count(r => !r.IsMatched).ToString();
            onPropertyChanged(nameof(ShowSaveButton));
            raiseFlowHint();
            applyFilter();
            return saved.Count;
        }


        // Service returns DD-MMM-YY (e.g. "01-Apr-26"); other rows may carry
        // an ISO date or a plain date.
        private static DateTime? parseTxnDate(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            string[] formats = { "dd-MMM-yy", "dd-MMM-yyyy", "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-dd" };
            // The exact formats are tried first. AssumeUniversal together with AdjustToUniversal
            // keeps an ISO "Z" time from moving the day into local time.
            if (DateTime.TryParseExact(raw.Trim(), formats, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var parsed))
                return parsed.Date;
            // As a fallback, any invariant-culture date is accepted. A string that matches no
            // format leaves the row without a clearing date.
            if (DateTime.TryParse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
                return parsed.Date;
            return null;
        }

        /// <summary>Fired when the user clicks Save.</summary>
        private void onSave()
        {
            SaveRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Asks the host to close the listing.</summary>
        public void Close() => CloseRequested?.Invoke(this, EventArgs.Empty);
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
