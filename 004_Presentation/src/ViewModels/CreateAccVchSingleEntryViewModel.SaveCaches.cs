/*
 * Holds the save-time helpers of the single-entry accounting voucher view model, plus the nested
 * row, caption and event-argument types it uses. The Cached methods memoize master lookups in
 * per-save dictionaries, with keys built from a prefix plus codes. SavePerfStart and endSaveScopes
 * (reached through SavePerfEnd) reset those dictionaries and the matching scopes in
 * WarningAlarmService and MasterHelper. So a save should call SavePerfStart first, SavePerfMark at
 * each phase and SavePerfEnd last. The cancel-related helpers prompt the user and return whether
 * to go on, and triggerSameSeriesReconcileAfterClear may open the same-series reconcile form
 * before numbering is applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        private static readonly Dictionary<short, string> _lastUsedSeries = new Dictionary<short, string>();

        /// <summary>
        /// Acts only when cloud sync is on, SeriesType is 1, input mode is not 2, the voucher type
        /// is one of the eight listed and a positive series code is set. It also stops when the
        /// loaded reconcile flag is true. When the service reports user tagging for the series, it
        /// opens the reconcile form and hands it a callback that applies voucher numbering.
        /// </summary>
        private void triggerSameSeriesReconcileAfterClear()
        {
            if (!CompSettings.EnableCloudSync || CompSettings.SeriesType != 1) return;
            if (_inputMode == 2) return;

            if ((_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.PURCHASE_RETURN ||
                 _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION || _vchType == VoucherConstants.RECEIPT || _vchType == VoucherConstants.PAYMENT) && VchSeriesCode > 0)
            {
                if (OtherServicesExt.LoadVchReconcileFlag()) return;

                SameSeriesReconcileService _ssService = new SameSeriesReconcileService();
                if (_ssService.CheckCSUserTagging4SameSeries(VchSeriesCode))
                {
                    // The form mode is 4 only when the numbering type is 3. Otherwise it is 1,
                    // which also covers a null _vchNumbering, because the null-conditional gives
                    // null and null is not equal to 3.
                    CloudSyncUIHelper.ShowSameSeriesReconcileForm(_vchNumbering?.NumberingType == 3 ? 4 : 1, () =>
                    {
                        var sessionDateInfo = new OtherServicesExt();
                        // When review was skipped, applyVchNumberingLogic is not called. The user
                        // is told a temporary number will be assigned instead.
                        if (sessionDateInfo.IsVchReviewSkipped())
                        {
                            if (_inputMode != 2)
                            {
                                PopupService.Instance.ShowInfo("Vouchers Review Pending !",
                                    "A temporary voucher number will be assigned.");
                            }
                            return;
                        }
                        applyVchNumberingLogic();
                    });
                }
            }
        }

        /// <summary>
        /// The key holds the voucher date as yyyyMMdd plus the input mode, so each date and mode
        /// pair is looked up once per save. A null Date falls back to the current time for both the
        /// key and the service call.
        /// </summary>
        private bool ifVoucherBelongToGstCached()
        {
            var key = "GstVch_" + (Date ?? DateTime.Now).ToString("yyyyMMdd") + "_" + _inputMode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val))
            {
                val = _gstAdvanceService.ifVoucherBelongToGST(Date ?? DateTime.Now, _inputMode);
                _saveScopeBoolCache[key] = val;
            }
            return val;
        }

        /// <summary>
        /// Each lookup kind uses its own key prefix, so all of them can share one dictionary. For
        /// example, party 101 gives "ifCash_101" and "ifCashBank_101" as separate entries. False
        /// results are stored too, so each key reaches MasterHelper at most once until the cache is
        /// cleared.
        /// </summary>
        private bool ifCashCached(long partyCode)
        {
            var key = "ifCash_" + partyCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifCash(partyCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifCashBankCached(long partyCode)
        {
            var key = "ifCashBank_" + partyCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifCashBank(partyCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        /// <summary>
        /// Keyed directly by party code. A null DTO returned by MasterHelper is stored as well, so
        /// TryGetValue then succeeds and the lookup is not repeated within the save.
        /// </summary>
        private Controller.DTOs.AccountDTO getAccountDTOCached(long partyCode)
        {
            if (!_saveScopeAcctCache.TryGetValue(partyCode, out var dto))
            { dto = MasterHelper.getAccountDTO(partyCode); _saveScopeAcctCache[partyCode] = dto; }
            return dto;
        }
        private bool ifChildCached(long pCode, long pParent)
        {
            // The underscore between the two codes keeps pairs apart. For example, (1, 23) gives
            // "ifChild_1_23" and (12, 3) gives "ifChild_12_3".
            var key = "ifChild_" + pCode + "_" + pParent;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifChild(pCode, pParent); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifPartyLoanCached(long pCode)
        {
            var key = "ifPartyLoan_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifPartyLoan(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifPartyCached(long pCode)
        {
            var key = "ifParty_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifParty(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifExpenseCached(long pCode)
        {
            var key = "ifExpense_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifExpense(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifFixedAssetCached(long pCode)
        {
            var key = "ifFixedAsset_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifFixedAsset(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifSaleIncomeCached(long pCode)
        {
            var key = "ifSaleIncome_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifSaleIncome(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        private bool ifPurchaseExpenseCached(long pCode)
        {
            var key = "ifPurchaseExpense_" + pCode;
            if (!_saveScopeBoolCache.TryGetValue(key, out var val)) { val = MasterHelper.ifPurchaseExpense(pCode); _saveScopeBoolCache[key] = val; }
            return val;
        }
        /// <summary>
        /// A separate fetched flag is needed because null is a legitimate cached result. A thrown
        /// exception is swallowed and stored as null, and without the flag every call would retry
        /// the service. The series code read on the first call is the one used for the rest of the
        /// scope.
        /// </summary>
        private ControlMastersInVchDTO getControlMastersInVchCached()
        {
            if (!_saveScopeControlMastersFetched)
            {
                try { var svc = new VchSeriesConfigService(); _saveScopeControlMasters = svc.getControlMastersInVch(_vchSeriesCode); }
                catch { _saveScopeControlMasters = null; }
                _saveScopeControlMastersFetched = true;
            }
            return _saveScopeControlMasters;
        }

        /// <summary>
        /// Replaces all rows with 30 blank rows. Each new row is subscribed to
        /// Entry_PropertyChanged so later edits reach the owner. The method then empties the GST
        /// detail and recomputes totals on the blank grid.
        /// </summary>
        private void flushForCancelled()
        {
            Entries.Clear();
            for (int i = 0; i < 30; i++)
            {
                var line = new AccEntryViewModel();
                line.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(line);
            }
            if (_vchGstSumAcc != null)
            {
                _vchGstSumAcc.ItemGstDet?.Clear();
            }
            calculateTotals();
            OnPropertyChanged(nameof(Entries));
        }

        /// <summary>
        /// Prefills the dialog with the current narration. A non-empty result sets proceed to true
        /// and is returned. An empty result sets proceed to the dialog's EntryDone; the empty value
        /// is returned if EntryDone is true, otherwise the original narration. If the dialog has no
        /// view model or anything throws, proceed becomes true and the original narration is
        /// returned.
        /// </summary>
        private string getCancelledNarration(ref bool proceed)
        {
            string returnStr = Narration ?? "";
            try
            {
                var ps = new frmGetText(GetTextFormType.CancellationNarration, true);
                var getTextVM = ps.ViewModel;
                if (getTextVM != null)
                {
                    getTextVM.cancellationNarration = returnStr;
                    getTextVM.RequestClose += (s, success) => ClosePopup();
                    string res = OpenPopupModal(ps, () => getTextVM.GetResultValue());
                    if (!string.IsNullOrEmpty(res))
                    {
                        proceed = true;
                        return res;
                    }
                    else
                    {
                        proceed = getTextVM.EntryDone;
                        return getTextVM.EntryDone ? res : returnStr;
                    }
                }
            }
            catch (Exception) { }
            proceed = true;
            return returnStr;
        }

        /// <summary>
        /// A non-zero clearing status for the voucher means it is bank-reconciled, and the user's
        /// yes or no answer is returned. Any other status returns true without a prompt.
        /// </summary>
        private bool askForBankRecoWarning()
        {
            if (_invoiceService.getVchClearingStatus(_vchCode) != 0)
            {
                string vchNoText = "(VchNo: " + InvoiceNumber + ")";
                return PopupService.Instance.AskYesNo("Bank Reconciled Entries!!",
                    "Bank entry " + vchNoText + " has been reconciled. Would you like to continue?");
            }
            return true;
        }

        /// <summary>
        /// Returns true at once when ITC tagging is not required. Otherwise it treats the voucher
        /// as tagged if its own status is non-zero or any GST detail row has a non-zero status. The
        /// scan stops at the first such row.
        /// </summary>
        private bool askForITCStatusWarning()
        {
            if (!CompSettings.ITCTaggingReq) return true;

            bool isTagged = false;
            if (_vchGstSumAcc != null && _vchGstSumAcc.ItemGstDet != null)
            {
                foreach (ItemGstDetDTO dto in _vchGstSumAcc.ItemGstDet)
                {
                    if (dto.ITCClaimedStatus != 0)
                    {
                        isTagged = true;
                        break;
                    }
                }
            }

            if (_itcClaimedStatus != 0 || isTagged)
            {
                string msg = $"(VchNo: {InvoiceNumber})";
                return PopupService.Instance.AskYesNo("ITC Status Tagged!!",
                    $"It is advised not to Cancel this voucher {msg} as 'ITC Status' has already been tagged and any changes may disturb Input Claimed data. Do you want to continue?");
            }
            return true;
        }

        // ==================== Save perf timing + logging ====================
        // SavePerfStart/Mark/End time each phase of save() (machine vs user/dialog),
        // write a per-step summary to the deep log and a log file, and cache repeated
        // master lookups for the duration of the save. The cache is cleared in
        // SavePerfEnd(), so no stale data leaks across saves.
        private static readonly object _accLogGate = new object();

        /// <summary>
        /// The lock object is static, so appends from every instance are serialized onto the one
        /// file. CreateDirectory does nothing when the folder exists. Any I/O exception is
        /// swallowed, so logging cannot fail a save.
        /// </summary>
        private static void AccLogWriteRaw(string block)
        {
            try
            {
                Directory.CreateDirectory(ACC_LOG_DIR);
                lock (_accLogGate)
                {
                    File.AppendAllText(ACC_LOG_PATH, block + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Restarts the stopwatch, drops earlier rows and empties every per-save cache, then opens
        /// the save scopes of the two helper services. Marks made before this call would be
        /// measured from an earlier save's clock.
        /// </summary>
        private void SavePerfStart()
        {
            _savePerfSw.Restart();
            _savePerfLastMs = 0;
            _savePerfRows.Clear();
            _saveScopeBoolCache.Clear();
            _saveScopeAcctCache.Clear();
            _saveScopeControlMasters = null;
            _saveScopeControlMastersFetched = false;
            WarningAlarmService.beginSaveScope();
            MasterHelper.beginSaveScope();
            DeepLog.Write("[ACC-SAVE] ===================== Acc-Single-Entry save() start =====================");
        }

        /// <summary>
        /// The delta is the time since the previous mark. For example, marks at 120 ms and 450 ms
        /// record 120 and 330. A true userWait tags the row as dialog time, which the summary
        /// leaves out of machine cost.
        /// </summary>
        private void SavePerfMark(string label, bool userWait = false)
        {
            long now = _savePerfSw.ElapsedMilliseconds;
            long delta = now - _savePerfLastMs;
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = delta, User = userWait });
            DeepLog.Write($"[ACC-SAVE] {(label ?? "").PadRight(42)} +{delta.ToString().PadLeft(5)} ms   (total {now} ms)");
            _savePerfLastMs = now;
        }

        /// <summary>
        /// Records the given duration instead of a stopwatch difference, but still moves the
        /// last-mark time to now. This makes the next SavePerfMark measure only from this point, so
        /// the same span is not counted twice.
        /// </summary>
        private void SavePerfMarkExplicit(string label, long explicitDeltaMs, bool userWait = false)
        {
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = explicitDeltaMs, User = userWait });
            _savePerfLastMs = _savePerfSw.ElapsedMilliseconds;
            DeepLog.Write($"[ACC-SAVE] {(label ?? "").PadRight(42)} +{explicitDeltaMs.ToString().PadLeft(5)} ms   (explicit)");
        }

        /// <summary>
        /// Returns without logging when no marks were recorded.
        /// </summary>
        private void SavePerfEnd(bool success = true)
        {
            if (_savePerfRows.Count == 0) return;
            long total = 0, userTotal = 0;
            // The machine share is the total minus user rows. For example, rows of 200 (machine),
            // 3000 (user) and 150 (machine) give a total of 3350, user 3000 and machine 350.
            foreach (var r in _savePerfRows) { total += r.Delta; if (r.User) userTotal += r.Delta; }
            long machineTotal = total - userTotal;

            string compName = "";
            // Both lookups sit in try blocks so that building the summary cannot throw. Failures
            // leave an empty string.
            try { compName = GlobalVars.compName ?? ""; } catch { }
            string vchNo = string.IsNullOrWhiteSpace(InvoiceNumber) ? "<unassigned>" : InvoiceNumber;
            string vchName = "";
            try { vchName = VchHelper.getVchNameFromVchType(_vchType) ?? ""; } catch { }

            var sb = new StringBuilder();
            sb.AppendLine("[ACC-SAVE] --------------------- clean summary: each functionality ---------------------");
            sb.AppendLine($"[ACC-SAVE]   Form: Acc-Single-Entry   Company: {compName}   VchType: {vchName}   VchNo: {vchNo}");
            sb.AppendLine($"[ACC-SAVE]   Result: {(success ? "SAVED" : "FAILED")}");
            foreach (var r in _savePerfRows)
            {
                // Guards against a zero total. For example, 200 ms of 3350 ms prints as 6.0%.
                double pct = total > 0 ? (r.Delta * 100.0 / total) : 0;
                var who = r.User ? "USER  (think-time, not save cost)" : "machine";
                sb.AppendLine($"[ACC-SAVE]   {r.Label.Trim().PadRight(46)} {r.Delta.ToString().PadLeft(7)} ms  {pct,5:N1}%  {who}");
            }
            sb.AppendLine("[ACC-SAVE] -----------------------------------------------------------------------------");
            sb.AppendLine($"[ACC-SAVE]   {"MACHINE work (real save cost)".PadRight(46)} {machineTotal.ToString().PadLeft(7)} ms");
            sb.AppendLine($"[ACC-SAVE]   {"USER / dialog wait (excluded from save cost)".PadRight(46)} {userTotal.ToString().PadLeft(7)} ms");
            sb.AppendLine($"[ACC-SAVE]   {"TOTAL".PadRight(46)} {total.ToString().PadLeft(7)} ms");
            sb.AppendLine("[ACC-SAVE] =============================================================================");

            string block = sb.ToString();
            DeepLog.Write(block);
            AccLogWriteRaw(block);  // dedicated log file the user can open directly
            _savePerfRows.Clear();
            _savePerfSw.Stop();
            // Clearing the scopes here means cached master data does not carry into the next save.
            endSaveScopes();

        }

        /// <summary>
        /// Undoes what SavePerfStart set up, including the service-side caches. Exceptions are
        /// swallowed so that ending a save never throws.
        /// </summary>
        private void endSaveScopes()
        {
            try
            {
                _saveScopeBoolCache.Clear();
                _saveScopeAcctCache.Clear();
                _saveScopeControlMasters = null;
                _saveScopeControlMastersFetched = false;
                WarningAlarmService.clearSaveScopeCache();
                MasterHelper.clearSaveScope();
            }
            catch { }
        }

        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(); }
        }

        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The approval caption is built only when the input mode is not 1. The label is shown
        /// exactly when that caption is non-empty.
        /// </summary>
        private void updateUserDetailsLabel(InvoiceDTO dto)
        {
            string str = (_inputMode != 1) ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true) : "";
            UserDetailsText = str;
            IsUserDetailsVisible = !string.IsNullOrEmpty(str);
        }

        private static readonly string[] _ocrAllowedExtensions = { ".pdf", ".jpg", ".jpeg", ".png" };

        private static readonly string[] _scanCaptions =
        {
            "Uploading your voucher…",
            "Reading the document with AI…",
            "Extracting party & payment details…",
            "Detecting amounts & references…",
            "Almost done…",
        };

        /// <summary>
        /// These three handlers do the same thing for three event signatures. Because they are
        /// named methods, they can be detached with -=, which the lambda attached in
        /// getCancelledNarration cannot.
        /// </summary>
        private void ClosePopupOnRequestClose(object s, bool success)
        {
            ClosePopup();
        }

        private void ClosePopupOnEvent(object s, EventArgs args)
        {
            ClosePopup();
        }

        private void ClosePopupOnClose(object s, EventArgs e)
        {
            ClosePopup();
        }

        /// <summary>
        /// One voucher grid row. Every setter raises PropertyChanged, and the owning view model
        /// listens to it for recalculation.
        /// </summary>
        public class AccEntryViewModel : INotifyPropertyChanged
        {
            private string _accountName;
            private double _amount;
            private string _shortNarration;
            private string _instType;
            private string _instNo;
            private DateTime? _instDate;
            private bool _brokerInvolved;
            private string _broker;
            private string _brokerageMode;
            private double _brokerage;
            private double _brokerageAmt;
            private int _amountType;
            private ObservableCollection<SubLedgerItem> _subLedgerCol;
            private List<Controller.DTOs.ReferenceDTO> _billRefs;

            /// <summary>
            /// These two are plain auto-properties with no change notification, so bindings do not
            /// see updates to them.
            /// </summary>
            public Controller.DTOs.AccountDTO tmpAccMast { get; set; }
            public bool tmpIfCashBank { get; set; }

            public string AccountName
            {
                get => _accountName;
                set { _accountName = value; OnPropertyChanged(); }
            }

            public double Amount
            {
                get => _amount;
                set
                {
                    // Unlike the other setters, this one raises only on a real change. Assigning
                    // the same amount again does not wake listeners such as Entry_PropertyChanged.
                    if (_amount != value)
                    {
                        _amount = value;
                        OnPropertyChanged();
                    }
                }
            }

            public string ShortNarration
            {
                get => _shortNarration;
                set { _shortNarration = value; OnPropertyChanged(); }
            }

            public string InstType
            {
                get => _instType;
                set { _instType = value; OnPropertyChanged(); }
            }

            public string InstNo
            {
                get => _instNo;
                set { _instNo = value; OnPropertyChanged(); }
            }

            public DateTime? InstDate
            {
                get => _instDate;
                set { _instDate = value; OnPropertyChanged(); }
            }

            public bool BrokerInvolved
            {
                get => _brokerInvolved;
                set { _brokerInvolved = value; OnPropertyChanged(); }
            }

            public string Broker
            {
                get => _broker;
                set { _broker = value; OnPropertyChanged(); }
            }

            public string BrokerageMode
            {
                get => _brokerageMode;
                set { _brokerageMode = value; OnPropertyChanged(); }
            }

            public double Brokerage
            {
                get => _brokerage;
                set { _brokerage = value; OnPropertyChanged(); }
            }

            public double BrokerageAmt
            {
                get => _brokerageAmt;
                set { _brokerageAmt = value; OnPropertyChanged(); }
            }

            public int AmountType
            {
                get => _amountType;
                set { _amountType = value; OnPropertyChanged(); }
            }

            public ObservableCollection<SubLedgerItem> SubLedgerCol
            {
                get => _subLedgerCol;
                set { _subLedgerCol = value; OnPropertyChanged(); }
            }

            /// <summary>
            /// Keeps the existing collection and clears it, so anything already holding the
            /// reference sees it emptied. It creates a new one only when none exists. Since the
            /// field is set directly rather than through the setter, the notification is raised
            /// explicitly.
            /// </summary>
            public void FlushSubLedgerCol()
            {
                if (_subLedgerCol != null)
                    _subLedgerCol.Clear();
                else
                    _subLedgerCol = new ObservableCollection<SubLedgerItem>();
                OnPropertyChanged(nameof(SubLedgerCol));
            }

            public List<Controller.DTOs.ReferenceDTO> BillRefs
            {
                get => _billRefs;
                set { _billRefs = value; OnPropertyChanged(); }
            }

            /// <summary>
            /// Same pattern as FlushSubLedgerCol: clears an existing list in place, or creates one
            /// when null, then notifies.
            /// </summary>
            public void FlushBillRefs()
            {
                if (_billRefs != null)
                    _billRefs.Clear();
                else
                    _billRefs = new List<Controller.DTOs.ReferenceDTO>();
                OnPropertyChanged(nameof(BillRefs));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Caption texts for the voucher form, each starting with a default. Every setter notifies,
        /// so relabelling a field updates the bound UI right away.
        /// </summary>
        public class AccVchLabels : INotifyPropertyChanged
        {
            private string _pageTitle = "Accounting Voucher";
            private string _series = "Series";
            private string _vchNo = "Voucher No.";
            private string _date = "Date";
            private string _type = "Type";
            private string _gstNature = "GST Nature";
            private string _pdcDate = "PDC Date";
            private string _narration = "Narration";
            private string _paymentModeCaption = "Payment Mode:";

            public string PageTitle
            {
                get => _pageTitle;
                set { _pageTitle = value; OnPropertyChanged(); }
            }

            public string Series
            {
                get => _series;
                set { _series = value; OnPropertyChanged(); }
            }

            public string VchNo
            {
                get => _vchNo;
                set { _vchNo = value; OnPropertyChanged(); }
            }

            public string Date
            {
                get => _date;
                set { _date = value; OnPropertyChanged(); }
            }

            public string Type
            {
                get => _type;
                set { _type = value; OnPropertyChanged(); }
            }

            public string GSTNature
            {
                get => _gstNature;
                set { _gstNature = value; OnPropertyChanged(); }
            }

            public string PDCDate
            {
                get => _pdcDate;
                set { _pdcDate = value; OnPropertyChanged(); }
            }

            public string Narration
            {
                get => _narration;
                set { _narration = value; OnPropertyChanged(); }
            }

            public string PaymentModeCaption
            {
                get => _paymentModeCaption;
                set { _paymentModeCaption = value; OnPropertyChanged(); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Identifies a grid cell by row and column and carries the amount already formatted as
        /// text.
        /// </summary>
        public class GridAmountUpdateEventArgs : EventArgs
        {
            public int Row { get; set; }
            public int Col { get; set; }
            public string FormattedAmount { get; set; }
        }
    }
}
