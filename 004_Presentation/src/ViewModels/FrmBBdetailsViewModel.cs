/*
 * Drives a bill-by-bill screen that splits one account line's amount into reference rows.
 * SetData(RefInputDTO) stores the input in _inputData and copies its rows into References. It then
 * calls LoadReferenceDropdowns, which fills PendingReferences (bills that can be adjusted) and
 * AddReferences (bills that can be appended to), keeping trimmed copies in _originalPendingRefs
 * and _originalAddRefs. The Refresh methods later rebuild both display lists from those copies,
 * leaving out bills already used by grid rows. OK runs BeforeValidate, the duplicate-number
 * prompt, ValidateReferences and processReferencesPreSave in that order, then raises the close
 * events. The caller reads the finished rows back through GetData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Registry;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo only nominally: both members return null, so every error reaches
    /// the user through ValidationError and popups instead of binding errors.
    /// </summary>
    public class FrmBBdetailsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Values stored in ReferenceDTO.Method. A row whose Method is still 0 counts as blank if
        /// its other fields are empty too, and ValidReferenceForSave rejects it once it is filled
        /// in.
        /// </summary>
        private const int MethodNone = 0;
        private const int MethodAddNew = 1;
        private const int MethodAdjust = 2;
        private const int MethodAppend = 3;
        /// <summary>
        /// Compared with RefInputDTO.InputMode. In this mode, bills created by the voucher being
        /// edited (same tmpVchCode) are left out of the lists and the existence checks.
        /// </summary>
        private const int InputModeAlter = 2;

        /// <summary>
        /// Set once by the constructor. It decides ShowTopBar, whether OK raises SaveRequested, and
        /// whether the back arrow raises CloseRequested.
        /// </summary>
        private readonly bool isPopupMode;
        /// <summary>
        /// Stays null until SetData(RefInputDTO) runs, and every loader returns early while it is
        /// null. The object is changed in place: ResolveAccountCode caches tmpMasterCode1 into it
        /// and GetData replaces its References.
        /// </summary>
        private RefInputDTO _inputData;
        
        public bool ShowTopBar => !isPopupMode;

        // Events
        public event EventHandler<BBDetailsConfigData> SaveRequested;
        /// <summary>
        /// Raised by OK after validation succeeds, and by back (in popup mode) and cancel, so the
        /// hosting window can close.
        /// </summary>
        public event EventHandler CloseRequested;
        public event EventHandler GridRefreshRequested;
        /// <summary>
        /// Raised first by OK, back and cancel, before any row is read, so a handler can run before
        /// validation or closing.
        /// </summary>
        public event EventHandler BeforeValidate;
        public event PropertyChangedEventHandler PropertyChanged;

        // Properties
        private bool _entryDone;
        /// <summary>
        /// Set true only after OK passes every check; back and cancel set it false.
        /// </summary>
        public bool EntryDone
        {
            get => _entryDone;
            set { _entryDone = value; OnPropertyChanged(nameof(EntryDone)); }
        }

        /// <summary>
        /// Grid rows. On a successful OK, ValidateReferences replaces the contents with the
        /// validated rows in grid order, without trailing blank rows.
        /// </summary>
        public ObservableCollection<ReferenceDTO> References { get; set; }
        /// <summary>
        /// Each item pairs a bill with its formatted list line. Each rebuild draws from
        /// _originalPendingRefs, so after a refresh the items hold the copies rather than the
        /// service's objects.
        /// </summary>
        public ObservableCollection<(ReferenceDTO reference, string displayText)> PendingReferences { get; set; }
        /// <summary>
        /// Bills that a row may append to, filtered by the transaction's sign in
        /// RefreshAddReferencesDisplay.
        /// </summary>
        public ObservableCollection<(ReferenceDTO reference, string displayText)> AddReferences { get; set; }
        /// <summary>The pending bills as the list beside the grid shows them, in PendingReferences' order.</summary>
        public List<string> PendingReferenceTexts => PendingReferences.Select(p => p.displayText).ToList();
        /// <summary>The methods a row may take (the grid's Method column).</summary>
        public static List<KeyValuePair<int, string>> MethodNames { get; } = new List<KeyValuePair<int, string>>
        {
            new KeyValuePair<int, string>(MethodAddNew, "New Ref."), new KeyValuePair<int, string>(MethodAdjust, "Agst. Ref."), new KeyValuePair<int, string>(MethodAppend, "Append")
        };
        /// <summary>
        /// Trimmed copies made by AddPendingRef. The balance corrections in
        /// ApplyCurrentVchAdjustmentsToBalances and ApplyPrevRefArrToBalances change tmpBalance1
        /// and tmpBalance2 on these copies, and the refresh methods display from them.
        /// </summary>
        private List<ReferenceDTO> _originalPendingRefs = new List<ReferenceDTO>();
        /// <summary>
        /// Trimmed copies of the appendable bills made by UpdateAddRefs, used as the source for
        /// RefreshAddReferencesDisplay.
        /// </summary>
        private List<ReferenceDTO> _originalAddRefs = new List<ReferenceDTO>();
        
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Data Properties
        private string _accountName;
        public string AccountName
        {
            get => _accountName;
            set { _accountName = value; OnPropertyChanged(nameof(AccountName)); }
        }

        private decimal _totalAmount;
        /// <summary>
        /// Setting the amount also raises TotalAmountFormatted, because that property is computed
        /// and cannot notify for itself.
        /// </summary>
        public decimal TotalAmount
        {
            get => _totalAmount;
            set
            {
                _totalAmount = value;
                OnPropertyChanged(nameof(TotalAmount));
                OnPropertyChanged(nameof(TotalAmountFormatted));
            }
        }

        /// <summary>
        /// Fixed-point text with CompSettings.CurDecimal decimals; with CurDecimal 2, 1500.5 shows
        /// as "1500.50".
        /// </summary>
        public string TotalAmountFormatted => TotalAmount.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");

        /// <summary>
        /// SetData(RefInputDTO) sets "D" when the input's Value1 is negative and "C" otherwise.
        /// </summary>
        private string _amountType = "D"; // D or C
        public string AmountType
        {
            get => _amountType;
            set { _amountType = value; OnPropertyChanged(nameof(AmountType)); }
        }

        private bool _pickFullRefAmount;
        public bool PickFullRefAmount
        {
            get => _pickFullRefAmount;
            set { _pickFullRefAmount = value; OnPropertyChanged(nameof(PickFullRefAmount)); }
        }

        private bool _splitRef;
        public bool SplitRef
        {
            get => _splitRef;
            set { _splitRef = value; OnPropertyChanged(nameof(SplitRef)); }
        }

        private int _noOfRefs;
        public int NoOfRefs
        {
            get => _noOfRefs;
            set { _noOfRefs = value; OnPropertyChanged(nameof(NoOfRefs)); }
        }

        private string _basis;
        public string Basis
        {
            get => _basis;
            set { _basis = value; OnPropertyChanged(nameof(Basis)); }
        }

        private int _gapDays;
        public int GapDays
        {
            get => _gapDays;
            set { _gapDays = value; OnPropertyChanged(nameof(GapDays)); }
        }

        private bool _roundOff;
        public bool RoundOff
        {
            get => _roundOff;
            set { _roundOff = value; OnPropertyChanged(nameof(RoundOff)); }
        }

        private double _referenceTotal;
        /// <summary>
        /// The setter raises notifications for every computed property that reads ReferenceTotal,
        /// since none of them has a setter of its own.
        /// </summary>
        public double ReferenceTotal
        {
            get => _referenceTotal;
            set 
            { 
                _referenceTotal = value; 
                OnPropertyChanged(nameof(ReferenceTotal));
                OnPropertyChanged(nameof(ReferenceTotalDisplay));
                OnPropertyChanged(nameof(ReferenceTotalType));
                OnPropertyChanged(nameof(PendingAmount));
                OnPropertyChanged(nameof(OnAccountDisplay));
                OnPropertyChanged(nameof(HasOnAccount));
            }
        }

        /// <summary>
        /// Shows the magnitude with group separators ("N" format), for example 12345.6 as
        /// "12,345.60" with CurDecimal 2; the sign is shown separately by ReferenceTotalType.
        /// </summary>
        public string ReferenceTotalDisplay => Math.Abs(ReferenceTotal).ToString($"N{Controller.Constants.CompSettings.CurDecimal}");
        /// <summary>
        /// A negative total reads as "D" and a zero or positive total as "C", the same sign rule
        /// SetData uses for AmountType.
        /// </summary>
        public string ReferenceTotalType => ReferenceTotal < 0 ? "D" : "C";
        /// <summary>
        /// Unallocated amount: TotalAmount minus the size of ReferenceTotal; for example 1000 and
        /// -600 give 400.
        /// </summary>
        public decimal PendingAmount => TotalAmount - (decimal)Math.Abs(ReferenceTotal);
        /// <summary>
        /// Builds the on-account note from the unallocated part; for example TotalAmount 1000 and
        /// ReferenceTotal -600 give "( On Account - 400.00 Cr )" with CurDecimal 2, and rows larger
        /// than the total turn the difference negative and the label "Dr".
        /// </summary>
        public string OnAccountDisplay
        {
            get
            {
                if (!HasOnAccount) return "";
                double totalAmtDec = (double)TotalAmount;
                double allocatedAmtDec = Math.Abs(ReferenceTotal);
                double onAccAmt = totalAmtDec - allocatedAmtDec;
                string onAccType = onAccAmt < 0 ? "Dr" : "Cr";
                return $"( On Account - {Math.Abs(onAccAmt).ToString($"N{Controller.Constants.CompSettings.CurDecimal}")} {onAccType} )";
            }
        }
        /// <summary>
        /// True only when allocation and total differ by more than 1e-9 and the total itself is
        /// positive, so a zero TotalAmount never shows an on-account note.
        /// </summary>
        public bool HasOnAccount
        {
            get
            {
                double totalAmtDec = (double)TotalAmount;
                double allocatedAmtDec = Math.Abs(ReferenceTotal);
                return Math.Abs(totalAmtDec - allocatedAmtDec) > 0.000000001 && totalAmtDec > 0.000000001;
            }
        }

        /// <summary>
        /// Adds up signed Value1 over the rows that have a ref number or a non-negligible value, so
        /// the total's sign follows the row signs; assigning ReferenceTotal then refreshes every
        /// dependent display.
        /// </summary>
        public void UpdateReferenceTotal()
        {
            double total = 0;
            foreach (var ref_ in References)
            {
                if (!string.IsNullOrWhiteSpace(ref_.No) || Math.Abs(ref_.Value1) > 0.000000001)
                {
                    total += ref_.Value1;
                }
            }
            ReferenceTotal = total;
        }

        private string _validationError;
        public string ValidationError
        {
            get => _validationError;
            set { _validationError = value; OnPropertyChanged(nameof(ValidationError)); }
        }

        public ObservableCollection<string> BasisList { get; set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Commands
        public ICommand SplitCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CreateDefaultRefCommand { get; }
        public ICommand GenerateRefsCommand { get; }

        /// <summary>
        /// Parameterless form opens the view model in non-popup mode.
        /// </summary>
        public FrmBBdetailsViewModel() : this(false)
        {
        }

        public FrmBBdetailsViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            
            // Initialize basis list
            BasisList = new ObservableCollection<string> { "Select" };

            // Initialize collections
            References = new ObservableCollection<ReferenceDTO>();
            PendingReferences = new ObservableCollection<(ReferenceDTO, string)>();
            // PendingReferenceTexts is computed from PendingReferences, so this handler raises its
            // notification on every add, remove or clear; without it, the list beside the grid
            // would not update.
            PendingReferences.CollectionChanged += (s, e) => OnPropertyChanged(nameof(PendingReferenceTexts));
            AddReferences = new ObservableCollection<(ReferenceDTO, string)>();

            // Initialize commands
            SplitCommand = new RelayCommand(ExecuteSplit);
            OkCommand = new RelayCommand(ExecuteOk);

            // Initialize defaults
            TotalAmount = 0.00m;
            AmountType = "D";
            NoOfRefs = 0;
            GapDays = 0;
            EntryDone = false;

            // Must run in the constructor so TopMenu exists before the view binds to it.
            InitializeTopMenu();
        }

        /// <summary>
        /// Copies only the split settings; a null argument is ignored, a null AmountType becomes
        /// "D" and a null Basis becomes "". References and _inputData are not touched.
        /// </summary>
        public void SetData(BBDetailsConfigData data)
        {
            if (data == null) return;

            TotalAmount = data.TotalAmount;
            AmountType = data.AmountType ?? "D";
            PickFullRefAmount = data.PickFullRefAmount;
            SplitRef = data.SplitRef;
            NoOfRefs = data.NoOfRefs;
            Basis = data.Basis ?? "";
            GapDays = data.GapDays;
            RoundOff = data.RoundOff;
        }

        /// <summary>
        /// Loads a new account line. A null argument is ignored; otherwise the grid is cleared and
        /// refilled from the input's rows, which are added as the same objects, not copies.
        /// </summary>
        public void SetData(RefInputDTO inputData)
        {
            if (inputData == null) return;

            _inputData = inputData;

            // Builds the header label; for example MasterName1 "ABC" with ItemSrNo 3 gives "ABC
            // (Row No. : 3)", and an ItemSrNo of 0 or less adds nothing.
            var formatted = inputData.MasterName1 ?? "";
            if (inputData.ItemSrNo > 0)
            {
                formatted += $" (Row No. : {inputData.ItemSrNo})";
            }
            AccountName = formatted;
            // Amount is shown unsigned, and the sign moves into AmountType on the next line.
            TotalAmount = (decimal)Math.Abs(inputData.Value1);

            AmountType = inputData.Value1 < 0 ? "D" : "C";
            References.Clear();
            if (inputData.References != null)
            {
                foreach (var r in inputData.References)
                {
                    // When ref groups are enabled, a row whose group name does not resolve to a
                    // code has its group name and code cleared, which changes the caller's row
                    // object.
                    if (Controller.Constants.CompSettings.BillByBillRefGroup && !string.IsNullOrWhiteSpace(r.RefGrpName))
                    {
                        long code = GetRefGrpCodeFromName(r.RefGrpName);
                        if (code == 0)
                        {
                            r.RefGrpName = "";
                            r.tmpRefGrpCode = 0;
                        }
                    }
                    References.Add(r);
                }
            }

            // Loads the dropdowns before the default-row check, because that check needs to know
            // whether any pending bills exist.
            LoadReferenceDropdowns();

            // A default row is created only when there are no pending bills and no rows, the
            // voucher is not being altered, a voucher number is present, and NextYearPDCDate is
            // off.
            if (PendingReferences.Count == 0 && References.Count == 0 
                && inputData.InputMode != InputModeAlter 
                && !string.IsNullOrWhiteSpace(inputData.VchNo) 
                && !inputData.NextYearPDCDate)
            {
                // Uses the voucher date, or the current time when the voucher date is unset.
                DateTime autoVchDate = inputData.VchDate != default ? inputData.VchDate : DateTime.Now;

                // With ref-group buckets, each bucket with a non-zero amount becomes its own New
                // row; otherwise a single row carries the whole Value1.
                var bucketList = inputData.BillRefGrpBuckets;
                if (bucketList != null && bucketList.Count > 0)
                {
                    // One reference per ref-group bucket
                    foreach (var bucket in bucketList)
                    {
                        if (Math.Abs(bucket.Amount) < 0.000000001) continue;

                        // The number joins the voucher number and group name; for example "S-101"
                        // and "North" give "S-101/North". A blank group name leaves just the
                        // voucher number.
                        string bucketRefNo = !string.IsNullOrWhiteSpace(bucket.RefGrpName)
                            ? inputData.VchNo + "/" + bucket.RefGrpName
                            : inputData.VchNo ?? "";
                        // Keeps the reference number to at most 25 characters, the same width the
                        // list lines give to the number.
                        if (bucketRefNo.Length > 25) bucketRefNo = bucketRefNo.Substring(0, 25);

                        // A bucket's own credit days win when positive; otherwise the input's
                        // credit days set the due date.
                        int daysForBucket = bucket.CreditDays > 0 ? bucket.CreditDays : inputData.CreditDays;

                        // The bucket amount takes the item's sign; for example with Value1 -900 a
                        // bucket of 300 becomes -300, so the rows add up with the same sign as the
                        // item.
                        References.Add(new ReferenceDTO
                        {
                            Method = MethodAddNew,
                            Date = autoVchDate,
                            DueDate = autoVchDate.AddDays(daysForBucket),
                            No = bucketRefNo,
                            RefGrpName = bucket.RefGrpName ?? "",
                            tmpRefGrpCode = bucket.RefGrpCode,
                            Value1 = inputData.Value1 < 0 ? -bucket.Amount : bucket.Amount
                        });
                    }
                }
                else
                {
                    // One reference for the whole item
                    References.Add(new ReferenceDTO
                    {
                        Method = MethodAddNew,
                        Date = autoVchDate,
                        DueDate = autoVchDate.AddDays(inputData.CreditDays),
                        No = inputData.VchNo,
                        Value1 = inputData.Value1
                    });
                }
            }
        }

        /// <summary>
        /// Returns the account code, looking it up in the account master by MasterName1 when
        /// tmpMasterCode1 is 0. A code found this way is stored back into _inputData so later calls
        /// skip the lookup. Lookup errors are swallowed and give 0, which makes every caller skip
        /// loading.
        /// </summary>
        private long ResolveAccountCode()
        {
            long code = _inputData.tmpMasterCode1;
            // Fallback: derive code from account name if tmpMasterCode1 was not populated
            if (code == 0 && !string.IsNullOrEmpty(_inputData.MasterName1))
            {
                try
                {
                    var masterSvc = Controller.Registry.ServiceRegistry.Resolve<Controller.Services.MasterService>();
                    code = masterSvc.getMasterCode(_inputData.MasterName1, MasterConstants.ACC_MAST); // 2 = Account master
                    if (code > 0) _inputData.tmpMasterCode1 = code;
                }
                catch (Exception) { }
            }
            return code;
        }

        /// <summary>
        /// Pending bills are loaded before appendable bills; both return early without input or
        /// without a resolvable account.
        /// </summary>
        public void LoadReferenceDropdowns()
        {
            if (_inputData == null) return;
            UpdatePendingRefs();
            UpdateAddRefs();
        }

        /// <summary>
        /// Fetches the pending bills for the account and fills the pending list. When no account
        /// code resolves, the method returns before clearing, so the previous lists stay on screen.
        /// </summary>
        public void UpdatePendingRefs()
        {
            if (_inputData == null) return;

            long accountCode = ResolveAccountCode();
            if (accountCode == 0) return;

            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                var refService = new Controller.Services.BillReferenceService(invoiceRepo);

                PendingReferences.Clear();
                _originalPendingRefs.Clear();

                // With ShowPendRefsTillDate set, the voucher date is passed as the cut-off;
                // otherwise no date is passed.
                DateTime? maxRefDate = Controller.Constants.CompSettings.ShowPendRefsTillDate ? (DateTime?)_inputData.VchDate : null;
                long refGrpCode = _inputData.tmpMasterCode2;
                long branchCode = _inputData.tmpBranchCode;
                // Branch filtering is treated as multi-branch whenever a branch code is set.
                bool isMultiBranch = _inputData.tmpBranchCode != 0;

                // Picks the bill side from the sign of the amount in use: Value2 when an alternate
                // currency is required, otherwise Value1. When both values are zero, AmtType 1
                // counts as negative. For example, Value1 -500 without an alternate currency makes
                // dispMode true and balanceMode -1.
                bool value1Zero = Math.Abs(_inputData.Value1) <= 0.000000001 && Math.Abs(_inputData.Value2) <= 0.000000001;
                bool dispMode = (_inputData.AltCurUnitReq
                    ? _inputData.Value2 < -0.000000001
                    : _inputData.Value1 < -0.000000001) || (value1Zero && _inputData.AmtType == 1);
                double balanceMode = dispMode ? -1 : 1;

                List<(ReferenceDTO reference, string displayText)> pendingRefs = refService.GetPendingReferencesForDisplay(accountCode, balanceMode, maxRefDate, refGrpCode, 0, branchCode, isMultiBranch);

                // Bills on the opposite side are fetched with the negated mode, and only when the
                // first call returned at least one bill.
                var advanceRefs = new List<(ReferenceDTO reference, string displayText)>();
                if (pendingRefs.Count > 0)
                {
                    advanceRefs = refService.GetPendingReferencesForDisplay(accountCode, -balanceMode, maxRefDate, refGrpCode, 0, branchCode, isMultiBranch);
                }

                bool isAlteringVch = _inputData.InputMode == InputModeAlter;
                long currentVchCode = _inputData.tmpVchCode;
                // Numbers are compared trimmed and case-insensitively, and the first one seen
                // wins. Same-side bills are added first, so they take precedence over
                // opposite-side bills with the same number, and only the first blank-numbered bill
                // is kept.
                var seenRefNos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var pendingPair in pendingRefs)
                {
                    // When altering, bills created by this same voucher are skipped so it is not
                    // offered its own references.
                    if (isAlteringVch && pendingPair.reference.tmpVchCode == currentVchCode)
                        continue;

                    string refNo = pendingPair.reference.No?.Trim() ?? "";
                    if (!seenRefNos.Add(refNo))
                        continue;
                        
                    AddPendingRef(pendingPair);
                }

                foreach (var advPair in advanceRefs)
                {
                    if (isAlteringVch && advPair.reference.tmpVchCode == currentVchCode)
                        continue;

                    string refNo = advPair.reference.No?.Trim() ?? "";
                    if (!seenRefNos.Add(refNo))
                        continue;

                    AddPendingRef(advPair);
                }

                // Subtract this voucher's own existing adjustment references from pending balances.
                ApplyCurrentVchAdjustmentsToBalances();

                // Apply carried adjustments stored in tmpPrevRefArr
                ApplyPrevRefArrToBalances();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the carried amounts in tmpPrevRefArr to the matching pending copies and rebuilds
        /// the list. Amounts for the same number, compared trimmed and case-insensitively, are
        /// summed first. For example, entries "B1" 100 and "b1 " 50 add 150 to B1, turning a
        /// balance of -400 into -250.
        /// </summary>
        private void ApplyPrevRefArrToBalances()
        {
            if (_inputData?.tmpPrevRefArr == null || _inputData.tmpPrevRefArr.Count == 0)
                return;

            // Build a lookup of the carried balances
            var prevBalances = new Dictionary<string, (double b1, double b2)>(StringComparer.OrdinalIgnoreCase);
            foreach (var prevRef in _inputData.tmpPrevRefArr)
            {
                string refNo = prevRef.No?.Trim() ?? "";
                // Entries without a number cannot match a bill and are ignored.
                if (refNo.Length == 0) continue;
                if (prevBalances.TryGetValue(refNo, out var existing))
                {
                    prevBalances[refNo] = (existing.b1 + prevRef.Value1, existing.b2 + prevRef.Value2);
                }
                else
                {
                    prevBalances[refNo] = (prevRef.Value1, prevRef.Value2);
                }
            }

            // Apply carried adjustments to matching pending references
            for (int i = 0; i < _originalPendingRefs.Count; i++)
            {
                var pendingRef = _originalPendingRefs[i];
                string refNo = pendingRef.No?.Trim() ?? "";
                if (refNo.Length == 0) continue;

                if (prevBalances.TryGetValue(refNo, out var adjustment))
                {
                    pendingRef.tmpBalance1 += adjustment.b1;
                    pendingRef.tmpBalance2 += adjustment.b2;
                }
            }

            // Refresh the display collection to reflect adjusted balances
            PendingReferences.Clear();
            foreach (var pendingRef in _originalPendingRefs)
            {
                // Bills brought to zero (within 1e-9) by the carried amounts drop out of the list.
                if (Math.Abs(pendingRef.tmpBalance1) < 0.000000001) continue;
                string refAmount = FormatAmountWithDC(pendingRef.tmpBalance1);
                // The line pads or cuts the number to 25 characters, right-aligns the amount in
                // 15, and appends the due date. For example, B1 at -250 with CurDecimal 2 gives
                // "B1", 23 spaces, 7 spaces, "250.00 Dr, Due on 05-03-2024".
                string displayText = PadRight(pendingRef.No, 25) + " " + PadLeft(refAmount, 15) + ", Due on " + FormatDate(pendingRef.DueDate);
                PendingReferences.Add((pendingRef, displayText));
            }
        }

        /// <summary>
        /// When altering an existing voucher, subtracts the voucher's own adjustment references
        /// from the balances of the matching pending references and refreshes the display.
        /// </summary>
        private void ApplyCurrentVchAdjustmentsToBalances()
        {
            // Runs only when an existing voucher is being altered and its code is known.
            if (_inputData == null || _inputData.InputMode != InputModeAlter) 
                return;

            long currentVchCode = _inputData.tmpVchCode;
            if (currentVchCode == 0) 
                return;

            long accountCode = ResolveAccountCode();
            if (accountCode == 0) return;

            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();

                // Reads this voucher's stored rows for the account and ref group; only rows whose
                // Method is Adjust change any balance.
                var currentVchRefs = invoiceRepo.getVoucherAccRefs(currentVchCode, accountCode, _inputData.tmpMasterCode2);
                if (currentVchRefs == null || currentVchRefs.Count == 0)
                    return;

                bool anyAdjusted = false;
                foreach (var adjRef in currentVchRefs)
                {
                    if (adjRef.Method != MethodAdjust) continue;

                    string adjNo = adjRef.No?.Trim() ?? "";
                    if (adjNo.Length == 0) continue;

                    // Every pending copy whose trimmed number matches case-insensitively is
                    // reduced; for example a balance of 300 and an adjustment Value1 of 100 leave
                    // 200.
                    foreach (var pendingRef in _originalPendingRefs)
                    {
                        if (string.Equals(pendingRef.No?.Trim(), adjNo, StringComparison.OrdinalIgnoreCase))
                        {
                            pendingRef.tmpBalance1 -= adjRef.Value1;
                            pendingRef.tmpBalance2 -= adjRef.Value2;
                            anyAdjusted = true;
                        }
                    }
                }

                // When nothing matched, the list built by UpdatePendingRefs is left as it is.
                if (!anyAdjusted) return;

                PendingReferences.Clear();
                foreach (var pendingRef in _originalPendingRefs)
                {
                    if (Math.Abs(pendingRef.tmpBalance1) < 0.000000001) continue;
                    string refAmount = FormatAmountWithDC(pendingRef.tmpBalance1);
                    string displayText = PadRight(pendingRef.No, 25) + " " + PadLeft(refAmount, 15) + ", Due on " + FormatDate(pendingRef.DueDate);
                    PendingReferences.Add((pendingRef, displayText));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The display list gets the service's own item, while the copy keeps only the number,
        /// codes, balances and dates, so later balance changes touch only the copy.
        /// </summary>
        private void AddPendingRef((ReferenceDTO reference, string displayText) item)
        {
            _originalPendingRefs.Add(new ReferenceDTO
            {
                No = item.reference.No,
                tmpRefCode = item.reference.tmpRefCode,
                tmpVchCode = item.reference.tmpVchCode,
                tmpBalance1 = item.reference.tmpBalance1,
                tmpBalance2 = item.reference.tmpBalance2,
                DueDate = item.reference.DueDate,
                Date = item.reference.Date
            });
            PendingReferences.Add(item);
        }

        /// <summary>
        /// Loads the bills that can be appended to. The signed Value1 is passed to the service, and
        /// the voucher's own bills are skipped when altering. Unlike the pending list, numbers are
        /// not de-duplicated. Errors end loading silently.
        /// </summary>
        public void UpdateAddRefs()
        {
            if (_inputData == null) return;

            long accountCode = ResolveAccountCode();
            if (accountCode == 0) return;

            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                var refService = new Controller.Services.BillReferenceService(invoiceRepo);

                AddReferences.Clear();
                _originalAddRefs.Clear();

                List<(ReferenceDTO reference, string displayText)> addRefs = refService.GetAddReferencesForDisplay(accountCode, _inputData.Value1, _inputData.tmpMasterCode2, _inputData.tmpBranchCode, _inputData.tmpBranchCode != 0);

                bool isAlteringVch = _inputData.InputMode == InputModeAlter;
                long currentVchCode = _inputData.tmpVchCode;

                foreach (var addRefPair in addRefs)
                {
                    if (isAlteringVch && addRefPair.reference.tmpVchCode == currentVchCode)
                        continue;

                    _originalAddRefs.Add(new ReferenceDTO
                    {
                        No = addRefPair.reference.No,
                        tmpRefCode = addRefPair.reference.tmpRefCode,
                        tmpVchCode = addRefPair.reference.tmpVchCode,
                        tmpBalance1 = addRefPair.reference.tmpBalance1,
                        tmpBalance2 = addRefPair.reference.tmpBalance2,
                        DueDate = addRefPair.reference.DueDate,
                        Date = addRefPair.reference.Date
                    });
                    AddReferences.Add(addRefPair);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds both PendingReferences and AddReferences dropdowns from the original lists,
        /// leaving out references already used in the rows before the current row.
        /// </summary>
        public void RefreshPendingReferencesDisplay(int currentRowIndex = -1)
        {
            PendingReferences.Clear();

            // The row count caps the index. An index of -1 checks all rows; an index of 2 checks
            // rows 0 and 1 only, so the row being edited still sees the bill it already holds.
            int maxIndex = currentRowIndex < 0 ? References.Count : Math.Min(currentRowIndex, References.Count);

            foreach (var pendingRef in _originalPendingRefs)
            {
                bool skipRef = false;
                for (int i = 0; i < maxIndex; i++)
                {
                    var row = References[i];
                    // Only Adjust rows remove a pending bill, matched by trimmed, case-insensitive
                    // number.
                    if (row.Method == MethodAdjust && string.Equals(row.No?.Trim(), pendingRef.No?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        skipRef = true;
                        break;
                    }
                }

                // Bills with a zero balance are never offered.
                if (!skipRef && Math.Abs(pendingRef.tmpBalance1) >= 0.000000001)
                {
                    string refAmount = FormatAmountWithDC(pendingRef.tmpBalance1);
                    string displayText = PadRight(pendingRef.No, 25) + " " + PadLeft(refAmount, 15) + ", Due on " + FormatDate(pendingRef.DueDate);
                    PendingReferences.Add((pendingRef, displayText));
                }
            }

            // The appendable list is rebuilt with the same row limit so both dropdowns match the
            // same rows.
            RefreshAddReferencesDisplay(currentRowIndex);
        }

        /// <summary>
        /// Rebuilds the appendable list from _originalAddRefs. It leaves out bills already taken by
        /// Append rows before the row index, bills with zero balance, and bills whose balance sign
        /// does not suit the transaction.
        /// </summary>
        private void RefreshAddReferencesDisplay(int currentRowIndex = -1)
        {
            AddReferences.Clear();
            double transValue = _inputData?.Value1 ?? 0;
            int maxIndex = currentRowIndex < 0 ? References.Count : Math.Min(currentRowIndex, References.Count);

            foreach (var addRef in _originalAddRefs)
            {
                bool skipRef = false;
                for (int i = 0; i < maxIndex; i++)
                {
                    var row = References[i];
                    if (row.Method == MethodAppend && string.Equals(row.No?.Trim(), addRef.No?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        skipRef = true;
                        break;
                    }
                }

                if (!skipRef)
                {
                    if (Math.Abs(addRef.tmpBalance1) < 0.000000001)
                    {
                        skipRef = true;
                    }
                    else
                    {
                        // A transaction below -1e-9 offers only bills with a zero or negative
                        // balance; any other transaction, zero included, offers only bills with a
                        // positive balance. For example, with Value1 -500 a bill at 200 is hidden
                        // and one at -200 is shown.
                        bool transValDR = transValue < -0.000000001;
                        bool refDR = addRef.tmpBalance1 > 0.000000001;
                        if (transValDR)
                        {
                            if (refDR) skipRef = true;
                        }
                        else
                        {
                            if (!refDR && Math.Abs(addRef.tmpBalance1) > 0.000000001) skipRef = true;
                        }
                    }
                }

                if (!skipRef)
                {
                    string refAmount = FormatAmountWithDC(addRef.tmpBalance1);
                    string displayText = PadRight(addRef.No, 25) + " " + PadLeft(refAmount, 15) + ", Due on " + FormatDate(addRef.DueDate);
                    AddReferences.Add((addRef, displayText));
                }
            }
        }

        /// <summary>
        /// Adds a row adjusting the pending bill listed at the index (BillReferenceService.adjustmentAgainst), then
        /// shows the total and the bills still offered.
        /// </summary>
        public void adjustAgainstPending(int index)
        {
            // Indexes outside the list are ignored.
            if (index < 0 || index >= PendingReferences.Count) return;
            var refService = new Controller.Services.BillReferenceService(Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>());
            var row = refService.adjustmentAgainst(PendingReferences[index].reference, _inputData?.Value1 ?? 0, References);
            // A row the service returns with a zero value is not added.
            if (Math.Abs(row.Value1) < 0.000000001) return;
            References.Add(row);
            UpdateReferenceTotal();
            // Called without a row index, so all rows, including the one just added, count, and
            // the bill just used drops out of the list.
            RefreshPendingReferencesDisplay();
        }

        /// <summary>
        /// Positive amounts read "Cr" and zero or negative ones "Dr"; for example -250.5 with
        /// CurDecimal 2 gives "250.50 Dr".
        /// </summary>
        private string FormatAmountWithDC(double amount)
        {
            string dcType = amount > 0 ? "Cr" : "Dr";
            return Math.Abs(amount).ToString($"F{Controller.Constants.CompSettings.CurDecimal}") + " " + dcType;
        }

        /// <summary>
        /// Null or empty text becomes all spaces and longer text is cut, so the column is always
        /// exactly the given width; for example "AB" with 5 gives "AB" plus three spaces.
        /// </summary>
        private string PadRight(string str, int length)
        {
            if (string.IsNullOrEmpty(str)) return new string(' ', length);
            if (str.Length >= length) return str.Substring(0, length);
            return str + new string(' ', length - str.Length);
        }

        /// <summary>
        /// Longer text is returned whole, not cut, so a very long amount widens its column.
        /// </summary>
        private string PadLeft(string str, int length)
        {
            if (string.IsNullOrEmpty(str)) return new string(' ', length);
            if (str.Length >= length) return str;
            return new string(' ', length - str.Length) + str;
        }

        /// <summary>
        /// An unset date yields an empty string, so the line then ends with "Due on " and nothing
        /// after it.
        /// </summary>
        private string FormatDate(DateTime date)
        {
            if (date == default(DateTime)) return "";
            return date.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Returns the input with its References replaced by a new list holding the current rows;
        /// the row objects are shared with the grid. Without any input, an empty DTO is created and
        /// returned.
        /// </summary>
        public RefInputDTO GetData()
        {
            if (_inputData == null)
                _inputData = new RefInputDTO();

            _inputData.References = new List<ReferenceDTO>(References);
            return _inputData;
        }

        /// <summary>
        /// The back arrow is wired to backCmdExecute; the other menu entries only get icons here.
        /// </summary>
        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bill-by-Bill Adjustment of Amount",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => backCmdExecute())
                }
            };
        }

        private void ExecuteSplit(object parameter)
        {
        }

        /// <summary>
        /// Order matters. The duplicate check can switch New rows to Adjust or Append, so it runs
        /// before validation applies the per-method rules. Validation then rewrites References,
        /// which processReferencesPreSave works on.
        /// </summary>
        private void ExecuteOk(object parameter)
        {
            BeforeValidate?.Invoke(this, EventArgs.Empty);

            // Check for duplicate new references
            if (!HandleDuplicateNewRefsOnSave())
            {
                return;
            }

            // ---- Validate before closing ----
            if (!ValidateReferences())
            {
                // Shows the message ValidateReferences left in ValidationError and keeps the
                // screen open.
                Presentation.Services.PopupService.Instance.ShowWarning("Invalid Data !", ValidationError, null);
                return;
            }

            processReferencesPreSave();

            EntryDone = true;
            if (isPopupMode)
            {
                // SaveRequested carries only the split settings; the rows are read back through
                // GetData.
                SaveRequested?.Invoke(this, new BBDetailsConfigData
                {
                    TotalAmount = this.TotalAmount,
                    AmountType = this.AmountType,
                    PickFullRefAmount = this.PickFullRefAmount,
                    SplitRef = this.SplitRef,
                    NoOfRefs = this.NoOfRefs,
                    Basis = this.Basis,
                    GapDays = this.GapDays,
                    RoundOff = this.RoundOff
                });
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Outside popup mode the back arrow clears EntryDone but raises no close event.
        /// </summary>
        private void backCmdExecute()
        {
            BeforeValidate?.Invoke(this, EventArgs.Empty);
            EntryDone = false;
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike the back arrow, this closes in either mode.
        /// </summary>
        public void CancelAndClose()
        {
            BeforeValidate?.Invoke(this, EventArgs.Empty);
            EntryDone = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // VALIDATION
        // ---------------------------------------------------------------

        /// <summary>
        /// Validates all references in the grid before allowing Save/OK.
        /// Returns true if valid, false if validation fails (ValidationError is set).
        /// </summary>
        private bool ValidateReferences()
        {
            ValidationError = "";
            bool isFirstFilledEntry = false;
            
            // Rows are checked from last to first and inserted at index 0 to keep their order.
            List<ReferenceDTO> validatedList = new List<ReferenceDTO>();

            for (int rowIndex = References.Count - 1; rowIndex >= 0; rowIndex--)
            {
                var reference = References[rowIndex];

                // Rows without a serial number take their 1-based grid position.
                if (reference.SrNo == 0)
                {
                    reference.SrNo = rowIndex + 1;
                }
                
                // Every row takes the voucher date, or the current time when the voucher date is
                // unset or there is no input; the row's own date is overwritten.
                reference.Date = _inputData?.VchDate == default(DateTime) ? DateTime.Now : (_inputData?.VchDate ?? DateTime.Now);
                reference.tmpMasterName1 = _inputData?.MasterName1 ?? "";

                bool isBlankEntry = BlankEntry(reference);

                if (isBlankEntry)
                {
                    if (isFirstFilledEntry)
                    {
                        ValidationError = $"Row No. - {rowIndex + 1} is blank.";
                        return false;
                    }
                }
                else
                {
                    isFirstFilledEntry = true;
                }

                if (isFirstFilledEntry && !isBlankEntry)
                {
                    // With an alternate currency, Value1 is recomputed before the checks; for
                    // example Value2 10 with ConFactor 80 gives 800.
                    if (_inputData != null && _inputData.AltCurUnitReq)
                    {
                        reference.Value1 = reference.Value2 * _inputData.ConFactor;
                    }

                    if (!ValidReferenceForSave(reference, rowIndex, out string validationErrorMsg))
                    {
                        ValidationError = validationErrorMsg;
                        return false;
                    }

                    // With ref groups on, every New row needs a group name that resolves to a
                    // code; the resolved code is stored on the row.
                    if (Controller.Constants.CompSettings.BillByBillRefGroup && reference.Method == MethodAddNew)
                    {
                        long refGrpCode = GetRefGrpCodeFromName(reference.RefGrpName);
                        if (refGrpCode == 0 && !string.IsNullOrWhiteSpace(reference.RefGrpName))
                        {
                            ValidationError = $"Invalid Reference Group name. (Row No. - {rowIndex + 1})";
                            return false;
                        }
                        else if (string.IsNullOrWhiteSpace(reference.RefGrpName))
                        {
                            ValidationError = $"Reference Group name cannot be blank. (Row No. - {rowIndex + 1})";
                            return false;
                        }
                        reference.tmpRefGrpCode = refGrpCode;
                    }

                    // In next-year PDC mode, only Adjust rows are accepted.
                    if (_inputData != null && _inputData.NextYearPDCDate && (reference.Method == MethodAddNew || reference.Method == MethodAppend))
                    {
                        ValidationError = "Creation of new references and Append to existing references are not allowed in Next Year PDC.";
                        return false;
                    }

                    // Insert references into validatedList at index 0 (to reverse sequence)
                    validatedList.Insert(0, reference);
                }
            }

            // Duplicate Reference Number Check
            if (_inputData == null || !_inputData.ManageDupRef)
            {
                var seenRefNos = new Dictionary<string, ReferenceDTO>(StringComparer.OrdinalIgnoreCase);
                foreach (var ref_ in validatedList)
                {
                    string normalizedRefNo = ref_.No?.Trim() ?? "";
                    if (!string.IsNullOrWhiteSpace(normalizedRefNo))
                    {
                        if (seenRefNos.TryGetValue(normalizedRefNo, out var existingRef))
                        {
                            bool methodsNotNew = existingRef.Method != MethodAddNew && ref_.Method != MethodAddNew;
                            bool differentSrNo = existingRef.ItemSrNo != ref_.ItemSrNo;
                            
                            if (methodsNotNew && differentSrNo)
                            {
                                continue;
                            }

                            ValidationError = $"Duplicate Reference ({normalizedRefNo}); at Account S.No. {existingRef.ItemSrNo} and {ref_.ItemSrNo}.";
                            return false;
                        }
                        seenRefNos[normalizedRefNo] = ref_;
                    }
                }
            }

            // With EnableFullAdj on and a non-zero transaction, the rows must add up to Value1
            // within 1e-9. For example, Value1 -1000 with rows totalling -600 fails, reporting
            // 1000.00 Cr against 600.00 Cr with CurDecimal 2.
            double totalRefValue = validatedList.Sum(r => r.Value1);
            double reqRefValue = _inputData?.Value1 ?? 0;

            if (Controller.Constants.CompSettings.EnableFullAdj && Math.Abs(totalRefValue - reqRefValue) > 0.000000001 && Math.Abs(reqRefValue) > 0.000000001)
            {
                string reqDrCr = reqRefValue < 0 ? "Cr" : "Dr";
                string totalDrCr = totalRefValue < 0 ? "Cr" : "Dr";
                ValidationError = $"Transaction amount not fully allocated. Account: {_inputData?.MasterName1}; Transaction Amt.: {Math.Abs(reqRefValue).ToString($"F{Controller.Constants.CompSettings.CurDecimal}")} {reqDrCr} and Allocated Amt.: {Math.Abs(totalRefValue).ToString($"F{Controller.Constants.CompSettings.CurDecimal}")} {totalDrCr}";
                return false;
            }

            // Sync references collection with validated list
            References.Clear();
            foreach (var r in validatedList)
            {
                References.Add(r);
            }

            return true;
        }

        /// <summary>
        /// Re-processes references BEFORE they are returned to the parent UI, resolving reference codes
        /// and reference group codes and setting the signs of the values.
        /// </summary>
        private void processReferencesPreSave()
        {
            // Works only on input that exists, and skips blank rows.
            if (_inputData == null) return;

            int recType = _inputData.RecType;
            long accountCode = _inputData.tmpMasterCode1;
            long refGrpCode = _inputData.tmpMasterCode2;

            for (int rowIndex = 0; rowIndex < References.Count; rowIndex++)
            {
                var reference = References[rowIndex];
                if (BlankEntry(reference)) continue;

                if (reference.SrNo == 0)
                {
                    reference.SrNo = rowIndex + 1;
                }

                // With SetDefaultValues on, Adjust and Append rows look up their reference code by
                // number, and take that reference's due date when a code is found.
                if (_inputData.SetDefaultValues)
                {
                    if (reference.Method == MethodAdjust || reference.Method == MethodAppend)
                    {
                        try
                        {
                            var refService = new Controller.Services.BillReferenceService(
                                Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>());
                            reference.tmpRefCode = refService.GetNewRefCodeFromRefNo(recType, accountCode, refGrpCode, reference.No);
                            if (reference.tmpRefCode > 0)
                            {
                                reference.DueDate = refService.GetNewRefDueDate(reference.tmpRefCode);
                            }
                        }
                        catch { }
                    }

                    // A group name without a code is looked up. If it is still unknown, a new
                    // ref-group master is created under that name and looked up again; creation
                    // errors leave the code at 0.
                    if (!string.IsNullOrWhiteSpace(reference.RefGrpName) && reference.tmpRefGrpCode == 0)
                    {
                        reference.tmpRefGrpCode = GetRefGrpCodeFromName(reference.RefGrpName);
                        if (reference.tmpRefGrpCode == 0)
                        {
                            try
                            {
                                var shortSvc = new Controller.Services.ShortMasterService();
                                string newCode = "";
                                var newMaster = new Controller.DTOs.ShortMasterDTO
                                {
                                    Name = reference.RefGrpName,
                                    MasterType = MasterConstants.BILL_REFGRP_MAST
                                };
                                if (shortSvc.createShortMaster(newMaster, ref newCode))
                                {
                                    reference.tmpRefGrpCode = GetRefGrpCodeFromName(reference.RefGrpName);
                                }
                            }
                            catch { }
                        }
                    }
                }

                // For RecType 5 every row loses its due date, and Adjust rows get their sign from
                // the voucher type: negative for sale orders, positive for purchase orders,
                // unchanged for other types.
                if (recType == 5)
                {
                    reference.DueDate = default;
                }

                if (recType == 5 && reference.Method == MethodAdjust)
                {
                    if (reference.VchType == VoucherConstants.SALE_ORDER)
                    {
                        reference.Value1 = -Math.Abs(reference.Value1);
                        reference.Value2 = -Math.Abs(reference.Value2);
                    }
                    else if (reference.VchType == VoucherConstants.PURCHASE_ORDER)
                    {
                        reference.Value1 = Math.Abs(reference.Value1);
                        reference.Value2 = Math.Abs(reference.Value2);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if a reference row is blank (no method, no ref No, no due date, no amount).
        /// </summary>
        private bool BlankEntry(ReferenceDTO reference)
        {
            // The amount tested is Value2 when an alternate currency is required, otherwise
            // Value1. All four conditions must hold for a row to count as blank.
            double amt = (_inputData != null && _inputData.AltCurUnitReq) ? reference.Value2 : reference.Value1;
            return reference.Method == MethodNone
                && string.IsNullOrWhiteSpace(reference.No)
                && reference.DueDate == default(DateTime)
                && Math.Abs(amt) < 0.000000001;
        }

        /// <summary>
        /// Validates a non-blank reference row before adding to collection.
        /// </summary>
        private bool ValidReferenceForSave(ReferenceDTO reference, int rowIndex, out string errorMessage)
        {
            // Checks run in a fixed order and the first failure sets the message. The message
            // names the 1-based row.
            errorMessage = "";
            string rowInfo = $"( S.No. : {rowIndex + 1} )";

            if (rowIndex < 0)
            {
                errorMessage = $"Invalid SrNo {rowInfo}";
                return false;
            }
            if (reference.Method == MethodNone)
            {
                errorMessage = $"Invalid Method {rowInfo}";
                return false;
            }
            if (reference.Method == MethodAddNew)
            {
                if (string.IsNullOrWhiteSpace(reference.No))
                {
                    errorMessage = $"Blank Ref No. {rowInfo}";
                    return false;
                }
            }
            else if (reference.Method == MethodAdjust)
            {
                if (string.IsNullOrWhiteSpace(reference.No))
                {
                    errorMessage = $"Adjustment against blank Ref No. {rowInfo}";
                    return false;
                }
            }
            else if (reference.Method == MethodAppend)
            {
                if (string.IsNullOrWhiteSpace(reference.No))
                {
                    errorMessage = $"Addition into blank Ref No. {rowInfo}";
                    return false;
                }
            }
            // Because ValidateReferences sets Date on every row just before this call, the date
            // check there only rejects an unset voucher date.
            if (reference.Date == default(DateTime))
            {
                errorMessage = $"Invalid Date {rowInfo}";
                return false;
            }
            // The test reads Value1 even with an alternate currency, which ValidateReferences has
            // just recomputed from Value2.
            if (Math.Abs(reference.Value1) < 0.000000001)
            {
                errorMessage = $"Invalid Value {rowInfo}";
                return false;
            }
            // New rows need a due date no earlier than the row date, compared by calendar day so
            // the same day passes; RecType 5, and RecType 2 with BatchExpDateFormat 2, are exempt.
            if (reference.Method == MethodAddNew)
            {
                int recType = _inputData?.RecType ?? 0;
                if (!(recType == 5 || (recType == 2 && Controller.Constants.CompSettings.BatchExpDateFormat == 2)))
                {
                    if (reference.DueDate == default(DateTime))
                    {
                        errorMessage = $"Invalid DueDate {rowInfo}";
                        return false;
                    }
                    if (reference.Date.Date > reference.DueDate.Date)
                    {
                        errorMessage = $"Due Date should be greater than Date {rowInfo}";
                        return false;
                    }
                }
            }
            // Without SetDefaultValues, an Adjust row with a known reference code and RecType 3 to
            // 6 may not exceed the reference's balance by more than 1e-9; for example a balance of
            // 500 and a row of 600 are rejected.
            if (_inputData != null && !_inputData.SetDefaultValues && reference.Method == MethodAdjust)
            {
                int recType = _inputData.RecType;
                if (recType == 4 || recType == 3 || 
                    recType == 5 || recType == 6)
                {
                    if (reference.tmpRefCode > 0)
                    {
                        try
                        {
                            var invRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                            double refBal1 = 0, refBal2 = 0, nullAdjAmt = 0;
                            invRepo.getRefBalances(reference.tmpRefCode, recType, 
                                _inputData.tmpMasterCode1, _inputData.tmpMasterCode2, 
                                ref refBal1, ref refBal2, ref nullAdjAmt);
                            
                            if (Math.Abs(reference.Value1) - Math.Abs(refBal1) > 0.000000001)
                            {
                                errorMessage = $"Value Adjusted is more than the balance value in Ref. No. - '{reference.No}' {rowInfo}";
                                return false;
                            }
                        }
                        catch { /* Skip balance verification on error */ }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 0 for a blank name or when the lookup throws; callers treat 0 as an unknown
        /// group.
        /// </summary>
        private long GetRefGrpCodeFromName(string refGrpName)
        {
            if (string.IsNullOrWhiteSpace(refGrpName)) return 0;
            try
            {
                var masterSvc = Controller.Registry.ServiceRegistry.Resolve<Controller.Services.MasterService>();
                return masterSvc.getMasterCode(refGrpName, MasterConstants.BILL_REFGRP_MAST);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Returning null for every column means bindings never report a field error here.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;

        /// <summary>
        /// Checks whether the entered ref number already exists and determines whether it should be
        /// adjusted or appended to, returning the existing reference's details.
        /// </summary>
        public (bool Processed, string Action, ReferenceDTO TargetReference, int VchType, string VchNo, DateTime VchDate) CheckRefExist2Append(string refNo, int rowIndex, ReferenceDTO reference)
        {
            // Every path that finds nothing to offer returns the same result: not processed,
            // action "None", no reference.
            if (string.IsNullOrWhiteSpace(refNo) || _inputData == null)
                return (false, "None", null, 0, "", DateTime.MinValue);

            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                if (invoiceRepo == null) return (false, "None", null, 0, "", DateTime.MinValue);

                var refService = new Controller.Services.BillReferenceService(invoiceRepo);

                // Check if ref exists in existing references
                long tmpVchCode;
                int tmpVchType;
                DateTime tmpVchDate;
                string tmpVchNo;

                // Falls back to the account master lookup by name, but unlike ResolveAccountCode
                // it does not store the code in _inputData.
                long accountCode = _inputData.tmpMasterCode1;
                if (accountCode == 0 && !string.IsNullOrWhiteSpace(_inputData.MasterName1))
                {
                    accountCode = Controller.Registry.ServiceRegistry.Resolve<Controller.Services.MasterService>().getMasterCode(_inputData.MasterName1, MasterConstants.ACC_MAST);
                }

                bool isExist = refService.NewRefExist(1, accountCode, _inputData.tmpMasterCode2, refNo, out tmpVchCode, out tmpVchType, out tmpVchDate, out tmpVchNo);

                // A number that does not exist for this account and group gives no action.
                if (!isExist) return (false, "None", null, 0, "", DateTime.MinValue);

                // If it's the current voucher editing its own ref, skip
                if (_inputData.InputMode == InputModeAlter && tmpVchCode == _inputData.tmpVchCode)
                {
                    return (false, "None", null, 0, "", DateTime.MinValue);
                }

                long refGrpCode = _inputData.tmpMasterCode2;
                long tmpRefCode = refService.GetNewRefCodeFromRefNo(1, accountCode, refGrpCode, refNo);
                refService.GetNewRefValuesFromRefcode(tmpRefCode, out double srcValue1, out double srcValue2);

                // Compares in the alternate currency when one is required, otherwise in the base
                // amount.
                double chkRefVal1 = _inputData.AltCurUnitReq ? srcValue2 : srcValue1;
                double reqValue = _inputData.AltCurUnitReq ? _inputData.Value2 : _inputData.Value1;

                // The current dropdown lists are passed as snapshots. Any returned action other
                // than "No Action" is handed back as processed, and only "Append" and "Adjust" get
                // a balance carried over below.
                string action = refService.DetermineRefAction(1, accountCode, refGrpCode, refNo, reqValue, PendingReferences.ToList(), AddReferences.ToList(), chkRefVal1);

                if (action == "No Action") return (false, "None", null, 0, "", DateTime.MinValue);

                // Load target stats into a template Reference DTO
                DateTime refDueDate = refService.GetNewRefDueDate(tmpRefCode);
                // Reads the reference's group code and narration; the group name is fetched only
                // when the code is positive.
                refService.GetRefGrpNarrationFromRefcode(tmpRefCode, out long srcRefGrp, out string refNarr);
                string refGrpNameStr = "";
                if (srcRefGrp > 0)
                    refGrpNameStr = invoiceRepo.getMasterNameByCode(srcRefGrp);

                var targetRef = new ReferenceDTO
                {
                    No = refNo,
                    tmpRefCode = tmpRefCode,
                    Value1 = srcValue1,
                    Value2 = srcValue2,
                    DueDate = refDueDate,
                    tmpRefGrpCode = srcRefGrp,
                    RefGrpName = refGrpNameStr,
                    RefNarration = refNarr
                };

                if(action == "Append")
                {
                    // Matches on the untrimmed number, ignoring case, against the list as
                    // currently displayed; when nothing matches, tmpBalance1 stays 0.
                    var matchedAdd = AddReferences.FirstOrDefault(r => string.Equals(r.reference.No, refNo, StringComparison.OrdinalIgnoreCase));
                    if (matchedAdd.reference != null)
                    {
                        // Carry over the current balance of the matching reference
                        targetRef.tmpBalance1 = matchedAdd.reference.tmpBalance1;
                    }
                }
                else if (action == "Adjust")
                {
                    var matchedPend = PendingReferences.FirstOrDefault(r => string.Equals(r.reference.No, refNo, StringComparison.OrdinalIgnoreCase));
                    if (matchedPend.reference != null)
                    {
                        targetRef.tmpBalance1 = matchedPend.reference.tmpBalance1;
                    }
                }

                return (true, action, targetRef, tmpVchType, tmpVchNo, tmpVchDate);
            }
            catch (Exception)
            {
                return (false, "None", null, 0, "", DateTime.MinValue);
            }
        }

        /// <summary>
        /// When a new reference number already exists, asks the user to switch to Adjust or Append.
        /// Returns false if the user chose to cancel the save.
        /// </summary>
        private bool HandleDuplicateNewRefsOnSave()
        {
            // Runs only for RecType 1, and only when the input neither manages duplicates itself
            // nor uses default values.
            if (_inputData == null) return true;
            if (_inputData.ManageDupRef || _inputData.SetDefaultValues) return true;
            if (_inputData.RecType != 1) return true;

            // Goes through the non-blank New rows that have a number. It stops at the first
            // refusal or unconvertible row; rows converted before that stay converted.
            for (int rowIndex = 0; rowIndex < References.Count; rowIndex++)
            {
                var reference = References[rowIndex];
                if (BlankEntry(reference)) continue;
                if (reference.Method != MethodAddNew) continue;
                if (string.IsNullOrWhiteSpace(reference.No)) continue;

                if (!NewRefExistsCrossVoucher(reference.No, out int crossVchType, out string crossVchNo, out DateTime crossVchDate)) continue;

                // A voucher type of 0 means the number exists only as an opening reference.
                string msg = crossVchType > 0
                    ? $"This Ref. No. already exists in {Controller.Helpers.VchHelper.getVchNameFromVchType(crossVchType)} Voucher, Vch No.- {crossVchNo}, Date- {crossVchDate:dd-MM-yyyy}"
                    : "This Ref. No. already exists in opening reference.";

                // Each prompt costs a second existence lookup inside CheckRefExist2Append, which
                // also decides between Adjust and Append.
                var (applyChange, newMethod, targetRef, vchType, vchNo, vchDate) = CheckRefExist2Append(reference.No, rowIndex, reference);
                if (applyChange && targetRef != null && newMethod != "None" && newMethod != "No Action")
                {
                    var result = Presentation.Services.PopupService.Instance.AskYesNo($"{msg} Would you like to '{newMethod}' to the existing Reference?", "Invalid Data !");
                    if (!result)
                    {
                        return false;
                    }

                    // Any offered action other than "Adjust" turns the row into Append. The row
                    // takes the target's code, due date and group; group name and narration are
                    // copied only when non-blank.
                    reference.Method = newMethod == "Adjust" ? MethodAdjust : MethodAppend;
                    reference.tmpRefCode = targetRef.tmpRefCode;
                    reference.DueDate = targetRef.DueDate;
                    reference.tmpRefGrpCode = targetRef.tmpRefGrpCode;
                    if (!string.IsNullOrWhiteSpace(targetRef.RefGrpName)) reference.RefGrpName = targetRef.RefGrpName;
                    if (!string.IsNullOrWhiteSpace(targetRef.RefNarration)) reference.RefNarration = targetRef.RefNarration;
                    // An Append row with no amount against a zero-balance reference takes the
                    // unallocated remainder. For example, an input of 1000 with other rows at 600
                    // gives 400, since this row adds 0 to the sum.
                    if (newMethod == "Append" && Math.Abs(targetRef.tmpBalance1) < 0.000000001 && Math.Abs(reference.Value1) < 0.000000001)
                    {
                        double refTotal = References.Sum(r => r.Value1);
                        reference.Value1 = _inputData.Value1 - refTotal;
                    }
                }
                else
                {
                    // A number that exists but cannot be adjusted or appended to blocks the save.
                    Presentation.Services.PopupService.Instance.ShowWarning("Invalid Data !", msg, null);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Performs the same existence lookup as CheckRefExist2Append, but reports only the owning
        /// voucher's type, number and date. The edited voucher's own reference does not count. Any
        /// error returns false, so the save goes ahead.
        /// </summary>
        private bool NewRefExistsCrossVoucher(string refNo, out int vchType, out string vchNo, out DateTime vchDate)
        {
            vchType = 0;
            vchNo = "";
            vchDate = DateTime.MinValue;

            if (string.IsNullOrWhiteSpace(refNo) || _inputData == null) return false;

            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                if (invoiceRepo == null) return false;

                var refService = new Controller.Services.BillReferenceService(invoiceRepo);

                long accountCode = _inputData.tmpMasterCode1;
                if (accountCode == 0 && !string.IsNullOrWhiteSpace(_inputData.MasterName1))
                {
                    accountCode = Controller.Registry.ServiceRegistry.Resolve<Controller.Services.MasterService>().getMasterCode(_inputData.MasterName1, MasterConstants.ACC_MAST);
                }

                bool isExist = refService.NewRefExist(
                    1,
                    accountCode,
                    _inputData.tmpMasterCode2,
                    refNo,
                    out long tmpVchCode,
                    out vchType,
                    out vchDate,
                    out vchNo);

                if (!isExist) return false;

                // Skip entries whose voucher is the one being edited
                if (_inputData.InputMode == InputModeAlter && tmpVchCode == _inputData.tmpVchCode)
                    return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves the master code to its name string.
        /// </summary>
        public string GetMasterName(long masterCode)
        {
            // Returns an empty string when the repository is missing, the name is null, or the
            // lookup throws.
            try
            {
                var invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                return invoiceRepo?.getMasterNameByCode(masterCode) ?? "";
            }
            catch { return ""; }
        }
    }
}
