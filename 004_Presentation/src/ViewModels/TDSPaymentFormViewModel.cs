/*
 * Lets the user choose which TDS references a payment voucher settles, and writes the chosen ones
 * back into the voucher's input DTO. The host builds the view model, calls SetData, and reads
 * GetData after the form closes. SetData fills the header fields from the first TDS row, then
 * loadLV lists the voucher's own rows of the chosen category as ticked and the category's other
 * pending references as unticked. Changing the quarter, the payee filter or the current-month flag
 * re-ticks rows in bulk, and each change keeps NettAmt equal to the selected tax totals plus
 * interest and penalty. OK validates the selection and copies the ticked rows into TDSDets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Input DTO received by the TDS Payment form: voucher type/code/date, the voucher's
    /// accounting entries and the TDS rows shown in the grid.
    /// </summary>
    public class TDSPaymentInputDTO
    {
        public short VchType { get; set; }
        public long TmpVchCode { get; set; }
        public DateTime VchDate { get; set; }
        public bool TDSApplicable { get; set; }
        public List<TDSNewRefAccEntry> AccEntries { get; set; } = new List<TDSNewRefAccEntry>();
        public List<TDSInfoDTO> TDSDets { get; set; } = new List<TDSInfoDTO>();
    }

    /// <summary>
    /// View model of the TDS Payment form.
    /// </summary>
    public class frmTDSPaymentViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Index-aligned with PaymentRows: loadLV clears and refills both together, so row i always
        /// shows _mTDSCol[i]. Every loop that pairs them stops at the smaller of the two counts.
        /// </summary>
        private readonly List<TDSInfoDTO> _mTDSCol = new List<TDSInfoDTO>();
        /// <summary>
        /// Null when the parameterless constructor cannot resolve a repository. Every use checks
        /// for null, so the form still opens, but with no categories and no pending references.
        /// </summary>
        private readonly ITDSRepository _tdsRepo;

        /// <summary>
        /// Set by SetData; most methods return early while it is null. GetData hands back this same
        /// instance.
        /// </summary>
        private TDSPaymentInputDTO _input;
        private short _inputMode;
        private string _interest = "0.00";
        private string _penalty = "0.00";
        /// <summary>
        /// Absolute amount of the last accounting entry whose account has TaxType 1. On save it is
        /// compared with _mNetAmt.
        /// </summary>
        private double _mTDSVchAmt;
        /// <summary>
        /// Sum of the selected rows' tax totals only. Unlike NettAmt, it leaves out interest and
        /// penalty.
        /// </summary>
        private double _mNetAmt;
        /// <summary>
        /// True during bulk re-ticking, so paymentRow_PropertyChanged skips its per-row recompute.
        /// saveRec also ignores OK while it is set.
        /// </summary>
        private bool _mWorking;

        private string _tdsCategory;
        /// <summary>
        /// Category in effect at the last loadLV. onTDSCategoryValidated compares against it to
        /// decide whether a reload is needed.
        /// </summary>
        private string _lastCategoryLoaded;
        private string _paymentForQuarterEnded;
        private string _refsToBeSelected;
        private bool _excludeCurrentMonthEntries;
        private bool _isDetailsEnabled;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// RequestClose and CloseRequested are always raised together, in this order.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler CloseRequested;
        /// <summary>Asks the view to focus a field after a validation message.</summary>
        public event EventHandler<string> RequestFocusField;

        /// <summary>
        /// Becomes true only after copyRecInUtd has built and validated the ticked rows.
        /// </summary>
        public bool Done { get; private set; }
        public bool IsPopupMode { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> TDSCategoryList { get; set; }
        public ObservableCollection<string> QuarterEndedList { get; set; }
        public ObservableCollection<string> RefsToBeSelectedList { get; set; }
        public ObservableCollection<string> BankList { get; set; }
        public ObservableCollection<TDSPaymentRow> PaymentRows { get; set; }
        public bool IsSHECessEnabled => CompSettings.TDSEnableSHECess;

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        public string TDSCategory
        {
            get { return _tdsCategory; }
            // Setting the category does not reload the grid; the view calls onTDSCategoryValidated
            // for that.
            set { if (_tdsCategory == value) return; _tdsCategory = value; onPropertyChanged(nameof(TDSCategory)); }
        }

        /// <summary>Reloads the rows when the selected TDS Category has changed.</summary>
        public void onTDSCategoryValidated()
        {
            // The comparison ignores case and treats null as empty, so "Sec 194C" to "SEC 194C"
            // keeps the grid and its ticks, while a different name rebuilds it.
            if (!string.Equals(_tdsCategory ?? string.Empty, _lastCategoryLoaded ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                loadLV();
        }

        public string PaymentForQuarterEnded
        {
            get { return _paymentForQuarterEnded; }
            // Each change re-ticks rows by quarter. During SetData this runs before loadLV
            // rebuilds the rows, so the ticks loadLV sets are the ones that stand.
            set { if (_paymentForQuarterEnded == value) return; _paymentForQuarterEnded = value; onPropertyChanged(nameof(PaymentForQuarterEnded)); onQuarterChanged(); }
        }

        public string RefsToBeSelected
        {
            get { return _refsToBeSelected; }
            // Reselecting the same entry does nothing; a new entry re-runs the payee filter.
            set { if (_refsToBeSelected == value) return; _refsToBeSelected = value; onPropertyChanged(nameof(RefsToBeSelected)); filterLVForCompanyOrNonCompany(); }
        }

        public bool ExcludeCurrentMonthEntries
        {
            get { return _excludeCurrentMonthEntries; }
            // No equality check here, so assigning the same value still re-runs the filter and
            // resets the ticks.
            set { _excludeCurrentMonthEntries = value; onPropertyChanged(nameof(ExcludeCurrentMonthEntries)); filterLVForCompanyOrNonCompany(); }
        }

        public bool IsDetailsEnabled
        {
            get { return _isDetailsEnabled; }
            // Written only by updateNettAmt; it is true while at least one row is ticked.
            private set { _isDetailsEnabled = value; onPropertyChanged(nameof(IsDetailsEnabled)); }
        }

        /// <summary>Interest input — recomputes the nett amount when typed.</summary>
        public string Interest
        {
            get { return _interest; }
            // Accepts any text. updateNettAmt counts text it cannot parse as 0.
            set { _interest = value; onPropertyChanged(nameof(Interest)); updateNettAmt(); }
        }

        /// <summary>Penalty input (stored as TDSInfo.Others).</summary>
        public string Penalty
        {
            get { return _penalty; }
            set { _penalty = value; onPropertyChanged(nameof(Penalty)); updateNettAmt(); }
        }

        private string _dateOfTaxDeposited;
        public string DateOfTaxDeposited { get { return _dateOfTaxDeposited; } set { _dateOfTaxDeposited = value; onPropertyChanged(nameof(DateOfTaxDeposited)); } }

        private string _challanNo;
        public string ChallanNo { get { return _challanNo; } set { _challanNo = value; onPropertyChanged(nameof(ChallanNo)); } }

        private string _chequeNo;
        public string ChequeNo { get { return _chequeNo; } set { _chequeNo = value; onPropertyChanged(nameof(ChequeNo)); } }

        private string _dated;
        public string Dated { get { return _dated; } set { _dated = value; onPropertyChanged(nameof(Dated)); } }

        private string _bankWhereTaxDeposited;
        public string BankWhereTaxDeposited { get { return _bankWhereTaxDeposited; } set { _bankWhereTaxDeposited = value; onPropertyChanged(nameof(BankWhereTaxDeposited)); } }

        private string _bsrCode;
        public string BSRCode { get { return _bsrCode; } set { _bsrCode = value; onPropertyChanged(nameof(BSRCode)); } }

        private double _nettAmt;
        /// <summary>
        /// Written only by updateNettAmt; it is the ticked totals plus parsed Interest and Penalty.
        /// </summary>
        public double NettAmt { get { return _nettAmt; } private set { _nettAmt = value; onPropertyChanged(nameof(NettAmt)); } }

        /// <summary>
        /// Gets the repository from ServiceRegistry; resolveTdsRepo returns null if that fails.
        /// </summary>
        public frmTDSPaymentViewModel() : this(resolveTdsRepo()) { }

        public frmTDSPaymentViewModel(ITDSRepository tdsRepo)
        {
            _tdsRepo = tdsRepo;

            // The configured caption is used in the title and in every validation message.
            string caption = CompSettings.TDSCaption;
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText       = "Adjust " + caption + " References",
                    UsedForListing  = false,
                    StarSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand     = new RelayCommand(_ => quitRec())
                }
            };

            TDSCategoryList = new ObservableCollection<string>();
            // Must come after _tdsRepo is assigned, because the list is read from the repository.
            loadTDSCategoryList();

            // Names for quarters 1 to 4. QuarterName2No maps a selected name back to its number.
            QuarterEndedList = new ObservableCollection<string>
            {
                CommonFnc.QuarterNo2Name(1), CommonFnc.QuarterNo2Name(2), CommonFnc.QuarterNo2Name(3), CommonFnc.QuarterNo2Name(4)
            };
            // These three strings are matched literally in filterLVForCompanyOrNonCompany, so a
            // change here must also be made there.
            RefsToBeSelectedList = new ObservableCollection<string>
            {
                "<<--ALL-->>", "Domestic Company", "Other than Domestic Company"
            };
            BankList     = new ObservableCollection<string>();
            PaymentRows  = new ObservableCollection<TDSPaymentRow>();

            OkCommand   = new RelayCommand(_ => saveRec());
            QuitCommand = new RelayCommand(_ => quitRec());

            // Assigned to the fields rather than the properties, so no change notification or
            // filter pass runs during construction.
            _refsToBeSelected = "<<--ALL-->>";
            _excludeCurrentMonthEntries = false;
        }

        private static ITDSRepository resolveTdsRepo()
        {
            // Any exception from resolution is treated as having no repository.
            try { return ServiceRegistry.Resolve<ITDSRepository>(); } catch { return null; }
        }

        private void loadTDSCategoryList()
        {
            TDSCategoryList.Clear();
            // With no repository the category list stays empty.
            if (_tdsRepo == null) return;
            // Exceptions from the repository are swallowed, which can leave the list empty or only
            // partly filled.
            try
            {
                foreach (string s in _tdsRepo.getTDSMasterList())
                    TDSCategoryList.Add(s);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called by the host after constructing this VM. Takes the voucher's TDS amount from
        /// the accounting entries, fills the header fields from the first TDS row, then loads
        /// the grid and computes the nett amount.
        /// </summary>
        public void SetData(TDSPaymentInputDTO data, short inputMode)
        {
            // A null argument is ignored, and the earlier state is kept.
            if (data == null) return;
            _input = data;
            _inputMode = inputMode;
            // Resets the per-load state so that a repeated SetData starts clean.
            _mTDSCol.Clear();
            Done = false;
            _mTDSVchAmt = 0;

            // The voucher's TDS amount is the amount of the entry on a tax-bearing account.
            foreach (TDSNewRefAccEntry ae in data.AccEntries)
            {
                AccountDTO accRow = ae.TmpAccMast;
                if (accRow != null && accRow.TaxType == 1)
                    _mTDSVchAmt = Math.Abs(ae.AmtMainCur);
            }

            // loadOtherDet must run first: it sets TDSCategory, which loadLV filters on.
            loadOtherDet();
            loadLV();
        }

        /// <summary>Host pulls the final DTO back out (with TDSDets replaced by the ticked rows).</summary>
        public TDSPaymentInputDTO GetData() => _input;

        private void loadOtherDet()
        {
            // The header is taken from the first TDS row; with no rows, a blank DTO supplies the
            // defaults.
            TDSInfoDTO first = (_input != null && _input.TDSDets != null && _input.TDSDets.Count > 0)
                ? _input.TDSDets[0] : new TDSInfoDTO();
            DateTime vchDate = _input?.VchDate ?? DateTime.Today;

            TDSCategory           = first.TDSCategory ?? string.Empty;
            PaymentForQuarterEnded = CommonFnc.QuarterNo2Name(first.Quarter);
            Interest              = formatAmt(first.Interest);
            Penalty               = formatAmt(first.Others);

            // Zero dates (MinValue or a year before 1901) fall back to the voucher date, or to
            // today when there is no input.
            DateTime dtPayment = isZeroDate(first.EntryDate) ? vchDate : first.EntryDate;
            DateTime dtChq      = isZeroDate(first.ChequeDate) ? vchDate : first.ChequeDate;
            DateOfTaxDeposited = formatDate(dtPayment);
            Dated              = formatDate(dtChq);
            ChallanNo          = first.ChallanNo ?? string.Empty;
            BankWhereTaxDeposited = first.AccName ?? string.Empty;
            ChequeNo           = first.ChequeNo ?? string.Empty;
            BSRCode            = first.BSRCode ?? string.Empty;

            // The BSR code is derived from the bank's alias only when none was stored.
            if (CommonFnc.BlankStr(BSRCode) && !CommonFnc.BlankStr(BankWhereTaxDeposited))
                BSRCode = MasterHelper.MasterName2Alias(BankWhereTaxDeposited, (short)Tags.Bank);
        }

        private void loadLV()
        {
            if (_input == null) return;
            // Recorded before the rebuild, so onTDSCategoryValidated can detect a later change.
            _lastCategoryLoaded = TDSCategory;
            // Adding ticked rows must not recompute the total row by row; updateNettAmt runs once
            // at the end.
            _mWorking = true;

            PaymentRows.Clear();
            _mTDSCol.Clear();

            // First pass: the voucher's own rows with Method 2 in the chosen category (compared
            // ignoring case) are added ticked.
            foreach (TDSInfoDTO udt in _input.TDSDets)
            {
                if (udt.Method == 2)
                {
                    if (string.Equals(udt.TDSCategory ?? string.Empty, TDSCategory ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                    {
                        _mTDSCol.Add(udt);
                        loadDatainLV(udt, true);
                    }
                }
            }

            long categoryCode = MasterHelper.MasterName2CodeIfExist((TDSCategory ?? string.Empty).Trim(), (short)Tags.TDSCategory);
            // A null repository yields an empty list, so only the voucher's own rows appear.
            List<TDSInfoDTO> pending = _tdsRepo?.getTDSPendingRef(categoryCode, 0L, _input.VchDate)
                                     ?? new List<TDSInfoDTO>();

            // drop the rows of the current voucher
            pending.RemoveAll(r => r.VchCode == _input.TmpVchCode);

            // drop any rows already shown as ticked above
            pending.RemoveAll(r => _mTDSCol.Any(c => c.TmpRefCode == r.TmpRefCode));

            // Second pass: the remaining pending references are added unticked, skipping any the
            // repository reports as having a zero balance.
            foreach (TDSInfoDTO udt in pending)
            {
                if (_tdsRepo != null && _tdsRepo.ifNewTDSRefHasZeroBalance(udt.TmpRefCode, false)) continue;
                _mTDSCol.Add(udt);
                loadDatainLV(udt, false);
            }

            _mWorking = false;
            updateNettAmt();
        }

        private void loadDatainLV(TDSInfoDTO dto, bool isChecked)
        {
            // Same formula as updateNettAmt. With SHE cess on, 100 + 10 + 3 + 1 gives 114; with it
            // off, 100 + 10 gives 110.
            double totalAmt = CompSettings.TDSEnableSHECess
                ? dto.TdsAmt + dto.SurchargeAmt + dto.CessAmt + dto.SHECessAmt
                : dto.TdsAmt + dto.SurchargeAmt;

            var row = new TDSPaymentRow
            {
                IsSelected   = isChecked,
                RefNo        = (dto.RefNo ?? string.Empty).Trim(),
                AmtCredited  = dto.VchAmt,
                CreditOn     = formatDate(dto.DateOfCredit),
                TDSAmt       = dto.TdsAmt,
                SurAmt       = dto.SurchargeAmt,
                CessAmt      = dto.CessAmt,
                SHECessAmt   = dto.SHECessAmt,
                TotalAmt     = totalAmt
            };
            // Ticking a row in the grid recomputes the nett amount through this handler.
            row.PropertyChanged += paymentRow_PropertyChanged;
            PaymentRows.Add(row);
        }

        private void paymentRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes matter, and only outside bulk updates.
            if (e.PropertyName == nameof(TDSPaymentRow.IsSelected) && !_mWorking)
                updateNettAmt();
        }

        private void filterLVForCompanyOrNonCompany()
        {
            if (_input == null) return;
            _mWorking = true;

            // Unticks everything first, so only rows that pass the filter below end up ticked.
            foreach (TDSPaymentRow row in PaymentRows)
                row.IsSelected = false;

            string bench     = RefsToBeSelected ?? string.Empty;
            // A MinValue voucher date gives month 0, which no credit date matches, so the
            // current-month exclusion then removes nothing.
            int    voucMonth = _input.VchDate == DateTime.MinValue ? 0 : _input.VchDate.Month;
            int    rows      = Math.Min(_mTDSCol.Count, PaymentRows.Count);

            // Any filter text other than the three known entries leaves every row unticked.
            for (int i = 0; i < rows; i++)
            {
                TDSInfoDTO udt = _mTDSCol[i];
                bool passes = false;

                // "<<--ALL-->>" ticks every row, unless the exclusion below applies.
                if (string.Equals(bench, "<<--ALL-->>", StringComparison.OrdinalIgnoreCase))
                {
                    passes = true;
                }
                else if (string.Equals(bench, "Domestic Company", StringComparison.OrdinalIgnoreCase))
                {
                    if (getPayeeCategory(udt.TmpRefCode) == (int)TDSPayeeCategory.DomesticCompany)
                        passes = true;
                }
                else if (string.Equals(bench, "Other than Domestic Company", StringComparison.OrdinalIgnoreCase))
                {
                    if (getPayeeCategory(udt.TmpRefCode) != (int)TDSPayeeCategory.DomesticCompany)
                        passes = true;
                }

                // The exclusion compares months only, not years. With a voucher on 15-Apr, a
                // credit on 10-Apr of another year is also unticked.
                if (!string.Equals(bench, "<<--ALL-->>", StringComparison.OrdinalIgnoreCase))
                {
                    if (passes && ExcludeCurrentMonthEntries)
                        passes = (udt.DateOfCredit.Month != voucMonth);
                }
                else if (ExcludeCurrentMonthEntries)
                {
                    passes = (udt.DateOfCredit.Month != voucMonth);
                }

                if (passes)
                    PaymentRows[i].IsSelected = true;
            }

            _mWorking = false;
            updateNettAmt();
        }

        private int getPayeeCategory(long refCode)
        {
            // With no repository every reference reports category 0.
            if (_tdsRepo == null) return 0;
            long expCode = _tdsRepo.getExpCodeFromRefCodeOfTDS(refCode);
            return _tdsRepo.getTDSPayeeCategory(expCode);
        }

        private void onQuarterChanged()
        {
            if (_input == null) return;
            _mWorking = true;

            int quarterNo = CommonFnc.QuarterName2No(PaymentForQuarterEnded ?? string.Empty);
            int rows = Math.Min(_mTDSCol.Count, PaymentRows.Count);
            for (int i = 0; i < rows; i++)
            {
                // A row is ticked only when its credit date falls in the selected quarter. Dates
                // outside the current financial year give 0 and match none of quarters 1 to 4.
                PaymentRows[i].IsSelected = (getQuarterNo(_mTDSCol[i].DateOfCredit) == quarterNo);
            }

            _mWorking = false;
            updateNettAmt();
        }

        private int getQuarterNo(DateTime date)
        {
            // Checks quarters 1 to 4 of CompSettings.CurFY in turn and returns the first whose
            // start–end range holds the date.
            for (int iQtr = 1; iQtr <= 4; iQtr++)
            {
                DateTime qStart, qEnd;
                CommonFnc.GetQuarterStartDateEndDate(iQtr, CompSettings.CurFY, out qStart, out qEnd);
                if (date >= qStart && date <= qEnd)
                    return iQtr;
            }
            return 0;
        }

        private void updateNettAmt()
        {
            double sum = 0;
            bool anySelected = false;
            // Sums only the ticked rows, using the same cess rule as loadDatainLV.
            int rows = Math.Min(PaymentRows.Count, _mTDSCol.Count);
            for (int r = 0; r < rows; r++)
            {
                if (!PaymentRows[r].IsSelected) continue;
                TDSInfoDTO udt = _mTDSCol[r];
                if (CompSettings.TDSEnableSHECess)
                    sum += udt.TdsAmt + udt.SurchargeAmt + udt.CessAmt + udt.SHECessAmt;
                else
                    sum += udt.TdsAmt + udt.SurchargeAmt;
                anySelected = true;
            }
            _mNetAmt = sum;

            // Example: ticked totals 1000, Interest "25.50" and Penalty "abc" give 1000 + 25.5 + 0
            // = 1025.5.
            NettAmt = sum + parseAmt(Interest) + parseAmt(Penalty);
            IsDetailsEnabled = anySelected;
        }

        // Derives the BSR code from the bank's alias.
        public void onBankValidated()
        {
            // Overwrites any BSR code already present with the bank's alias; loadOtherDet fills it
            // only when blank.
            if (!CommonFnc.BlankStr(BankWhereTaxDeposited))
                BSRCode = MasterHelper.MasterName2Alias(BankWhereTaxDeposited, (short)Tags.Bank);
        }

        // Tells whether the bank master may be modified from the BSR code.
        public bool canModifyBankMasterFromBSR()
        {
            // Returns false for a blank bank and true when the BSR code equals the bank's alias
            // (ordinal comparison). Otherwise MasterHelper decides, based on whether several
            // aliases exist for that bank account.
            if (CommonFnc.BlankStr(BankWhereTaxDeposited)) return false;
            string alias = MasterHelper.MasterName2Alias(BankWhereTaxDeposited, (short)Tags.Bank);
            if (string.Equals(BSRCode ?? string.Empty, alias ?? string.Empty, StringComparison.Ordinal))
                return true;
            return MasterHelper.CheckIfMultipleAliasExistsForGivenAcc(
                MasterHelper.MasterName2CodeIfExist(BankWhereTaxDeposited, (short)Tags.Bank), BSRCode ?? string.Empty);
        }

        private void saveRec()
        {
            // OK is ignored while a bulk re-tick is running.
            if (_mWorking) return;

            // With nothing ticked, only the category check can show a message, nothing is saved
            // and the form stays open.
            bool requireToSaveRec = PaymentRows.Any(r => r.IsSelected);

            string caption = CompSettings.TDSCaption;
            // The category is always checked; the quarter and bank checks run only while the save
            // is still wanted.
            if (!MasterHelper.MasterNameExist(TDSCategory ?? string.Empty, (short)Tags.TDSCategory, false))
            {
                PopupService.Instance.ShowWarning("Validation", "Please Select a Valid " + caption + " Category",
                    () => RequestFocusField?.Invoke(this, nameof(TDSCategory)));
                requireToSaveRec = false;
            }
            if (requireToSaveRec && CommonFnc.BlankStr(PaymentForQuarterEnded))
            {
                PopupService.Instance.ShowWarning("Validation", "Please Select Quarter for which Payment is made",
                    () => RequestFocusField?.Invoke(this, nameof(PaymentForQuarterEnded)));
                requireToSaveRec = false;
            }
            if (requireToSaveRec)
            {
                if (!MasterHelper.MasterNameExist(BankWhereTaxDeposited ?? string.Empty, (short)Tags.Bank, false))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please Select Bank in which Tax is to be Deposited",
                        () => RequestFocusField?.Invoke(this, nameof(BankWhereTaxDeposited)));
                    requireToSaveRec = false;
                }
            }

            // A mismatch between the ticked total (without interest and penalty) and the voucher's
            // TDS amount only warns: answering Yes continues the save.
            if (requireToSaveRec && !CommonFnc.EqualNums(_mNetAmt, _mTDSVchAmt))
            {
                string warnmsg = caption + " Amount to be deposited in Bank is Rs. " + formatAmt(_mNetAmt)
                               + " Whereas Amount Debited in Voucher is Rs. " + formatAmt(_mTDSVchAmt) + " Do you want to continue ?";
                requireToSaveRec = PopupService.Instance.AskYesNo(warnmsg, "Difference in Amounts");
            }

            // The form closes only when the copy and its validation succeed.
            if (requireToSaveRec && copyRecInUtd())
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        // Copies the ticked rows into the DTO's TDSDets, stamping the common header values on each line.
        private bool copyRecInUtd()
        {
            if (_input == null) return false;

            List<TDSInfoDTO> list = new List<TDSInfoDTO>();
            int recCount = 0;
            // Ticked rows are numbered from 1 in grid order, and that number becomes SrNo.
            int rows = Math.Min(PaymentRows.Count, _mTDSCol.Count);
            for (int r = 0; r < rows; r++)
            {
                if (!PaymentRows[r].IsSelected) continue;
                recCount++;

                // Works on a copy, so a failed save leaves the grid's data as it was.
                TDSInfoDTO udt = cloneTDSInfo(_mTDSCol[r]);
                udt.SrNo = (short)recCount;
                // Every saved line gets the same header values. Because of this, duplicate
                // detection reduces to equal Ref. Nos.
                udt.VchType = _input.VchType.ToString();
                udt.Method = (short)TDSRefType.Adjustment;
                udt.TDSCategory = TDSCategory;
                udt.Quarter = (short)CommonFnc.QuarterName2No(PaymentForQuarterEnded ?? string.Empty);
                udt.Interest = parseAmt(Interest);
                udt.Others = parseAmt(Penalty);
                // Unparseable dates become MinValue. validEntry rejects that for EntryDate, but
                // ChequeDate is not checked.
                udt.EntryDate = parseDate(DateOfTaxDeposited);
                udt.ChallanNo = ChallanNo;
                udt.AccName = BankWhereTaxDeposited;
                udt.ChequeNo = ChequeNo;
                udt.ChequeDate = parseDate(Dated);
                udt.BSRCode = BSRCode;
                list.Add(udt);
            }

            _input.TDSDets = list;
            // An empty selection clears TDSDets and marks TDS as not applicable, and skips
            // validation.
            _input.TDSApplicable = list.Count > 0;

            if (_input.TDSApplicable && !validateTDSDets(list, out string errMsg))
            {
                PopupService.Instance.ShowWarning("Validation", errMsg, null);
                Done = false;
                return false;
            }

            Done = true;
            return true;
        }

        private void quitRec()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // Validates each row, then checks the rows for duplicates.
        private bool validateTDSDets(List<TDSInfoDTO> rows, out string errMsg)
        {
            // A null list counts as valid. The first failing row stops the check and its message
            // is returned.
            errMsg = string.Empty;
            if (rows == null) return true;

            foreach (TDSInfoDTO udt in rows)
                if (!validEntry(udt, out string rowErr)) { errMsg = rowErr; return false; }

            if (!canBeSavedCollection(rows, out string dupErr)) { errMsg = dupErr; return false; }
            return true;
        }

        private bool validEntry(TDSInfoDTO udt, out string errMsg)
        {
            errMsg = string.Empty;
            bool isValid = true;

            // New-reference receipt rows look up TmpAccCode among payment/receipt masters; other rows among banks.
            if (udt.Rectype == 1 && udt.Method == (int)TDSRefType.GenerateNewRef)
                udt.TmpAccCode = MasterHelper.MasterName2CodeIfExist(udt.AccName, (short)Tags.PaymentOrReceipt);
            else
                udt.TmpAccCode = MasterHelper.MasterName2CodeIfExist(udt.AccName, (short)Tags.Bank);

            udt.TmpCategoryCode = MasterHelper.MasterName2CodeIfExist(udt.TDSCategory, (short)Tags.TDSCategory);

            // Only the three known reference types are accepted; each later check runs only while
            // the row is still valid.
            if (udt.Method != (int)TDSRefType.GenerateNewRef
                && udt.Method != (int)TDSRefType.Adjustment
                && udt.Method != (int)TDSRefType.CancelAdjustment) { isValid = false; errMsg = "Invalid Reference Type."; }

            // A category code of 0 means the category name did not resolve to a master.
            if (isValid && udt.TmpCategoryCode == 0) { isValid = false; errMsg = "Invalid TDS Category Code."; }
            if (isValid && udt.Method == (int)TDSRefType.GenerateNewRef && string.IsNullOrWhiteSpace(udt.RefNo)) { isValid = false; errMsg = "Invalid Ref. No."; }

            string msg = string.Empty;
            if (isValid && udt.Method == (int)TDSRefType.GenerateNewRef)
            {
                // New references are checked against the repository by Ref. No., and adjustments
                // by reference code and input mode. Either check is skipped without a repository.
                if (_tdsRepo != null && !_tdsRepo.isValidNewTDSRef(udt.RefNo, udt.TmpCategoryCode, _input?.TmpVchCode ?? 0L, out msg))
                { isValid = false; errMsg = msg; }
            }
            else if (isValid && udt.Method == (int)TDSRefType.Adjustment)
            {
                if (_tdsRepo != null && !_tdsRepo.validateTDSAdjRef(udt.TmpRefCode, udt.TmpCategoryCode, _inputMode, _input?.TmpVchCode ?? 0L, out msg))
                { isValid = false; errMsg = msg; }
            }

            if (isValid)
            {
                // The deduction date must be set; it must also fall in the current financial year,
                // but only for new references. The expense date is checked in both ways for every
                // row.
                if (udt.EntryDate == DateTime.MinValue) { isValid = false; errMsg = "Invalid Deduction Date "; }
                if (isValid && udt.Method == (int)TDSRefType.GenerateNewRef && !CommonFunctions.ValidDateInCurFY(udt.EntryDate, "Deduction Date", out msg))
                { isValid = false; errMsg = msg; }

                if (isValid && udt.DateOfCredit == DateTime.MinValue) { isValid = false; errMsg = "Invalid Date of Expense."; }
                if (isValid && !CommonFunctions.ValidDateInCurFY(udt.DateOfCredit, "Expense Date", out msg))
                { isValid = false; errMsg = msg; }
            }

            // Example: a missing deduction date on the third saved line reads "Invalid Deduction
            // Date  (S.N. - 3)".
            if (!isValid)
                errMsg = errMsg + " (S.N. - " + udt.SrNo + ")";

            return isValid;
        }

        private bool canBeSavedCollection(List<TDSInfoDTO> rows, out string errMsg)
        {
            errMsg = string.Empty;
            // Fewer than two rows cannot contain duplicates.
            if (rows == null || rows.Count < 2) return true;

            // Compares every ordered pair and reports the first match. Rows 2 and 5 matching give
            // "S.N. 2 & 5".
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < rows.Count; j++)
                {
                    if (i == j) continue;
                    if (compareUdt(rows[i], rows[j]))
                    {
                        errMsg = string.Format("Duplicate Ref. No. - ( S.N. {0} & {1} )", rows[i].SrNo, rows[j].SrNo);
                        return false;
                    }
                }
            return true;
        }

        private static bool compareUdt(TDSInfoDTO a, TDSInfoDTO b)
        {
            // Rows are duplicates when AccName, TDSCategory and RefNo match ignoring case and
            // Method is equal.
            return string.Equals(a.AccName ?? string.Empty, b.AccName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.TDSCategory ?? string.Empty, b.TDSCategory ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.RefNo ?? string.Empty, b.RefNo ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && a.Method == b.Method;
        }

        private static TDSInfoDTO cloneTDSInfo(TDSInfoDTO s)
        {
            // Copies each listed property by name; a property added to TDSInfoDTO is not carried
            // over unless it is listed here.
            return new TDSInfoDTO
            {
                SrNo = s.SrNo, Method = s.Method, RefNo = s.RefNo, VchType = s.VchType, VchCode = s.VchCode, VchAmt = s.VchAmt,
                AccName = s.AccName, Quarter = s.Quarter, TDSCategory = s.TDSCategory, CertificateNo = s.CertificateNo,
                TmpRefCode = s.TmpRefCode, TmpCategoryCode = s.TmpCategoryCode, TmpAccCode = s.TmpAccCode,
                LowerRateApplicable = s.LowerRateApplicable, ReasonForLowerRate = s.ReasonForLowerRate,
                DateOfCredit = s.DateOfCredit, EntryDate = s.EntryDate, ChequeDate = s.ChequeDate,
                TDSRate = s.TDSRate, SurchargeRate = s.SurchargeRate, CessRate = s.CessRate, SHECessRate = s.SHECessRate,
                TdsAmt = s.TdsAmt, SurchargeAmt = s.SurchargeAmt, CessAmt = s.CessAmt, SHECessAmt = s.SHECessAmt,
                Interest = s.Interest, Others = s.Others, ChequeNo = s.ChequeNo, ChallanNo = s.ChallanNo,
                Rectype = s.Rectype, BSRCode = s.BSRCode, Feeus234E = s.Feeus234E, BankName = s.BankName
            };
        }

        /// <summary>
        /// Groups thousands and uses CurDecimal places: with 2 places, 1234.5 becomes "1,234.50".
        /// parseAmt's NumberStyles.Any reads this form back.
        /// </summary>
        private static string formatAmt(double v) => v.ToString("N" + CompSettings.CurDecimal, System.Globalization.CultureInfo.InvariantCulture);

        private static double parseAmt(string s)
        {
            // Text that cannot be parsed, including null, counts as 0.
            return double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double result) ? result : 0;
        }

        /// <summary>
        /// MinValue, and any year before 1901, count as having no date.
        /// </summary>
        private static bool isZeroDate(DateTime d) => d == DateTime.MinValue || d.Year < 1901;

        private static string formatDate(DateTime d)
        {
            // A zero date is shown as blank.
            return isZeroDate(d) ? string.Empty : d.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static DateTime parseDate(string s)
        {
            // Formats are tried in this order, so day-first wins when both readings fit:
            // "03/04/2024" is 3 April, while "04/25/2024" falls through to MM/dd/yyyy.
            string[] formats = { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "MM/dd/yyyy", "M/d/yyyy" };
            if (DateTime.TryParseExact(s, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
                return result;
            if (DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                return result;
            // Text that matches no format and fails general parsing becomes MinValue, which the
            // zero-date checks treat as no date.
            return DateTime.MinValue;
        }

        /// <summary>
        /// No per-field errors are reported here; all validation happens in saveRec.
        /// </summary>
        public string Error => null;
        public string this[string columnName]
        {
            get { return null; }
        }

        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// One grid line. Only IsSelected raises change notifications; the other values are set
        /// once when the row is created.
        /// </summary>
        public class TDSPaymentRow : INotifyPropertyChanged
        {
            private bool _isSelected;
            public event PropertyChangedEventHandler PropertyChanged;

            public bool IsSelected
            {
                get { return _isSelected; }
                // Raises the notification even when the value is unchanged, so the parent
                // recomputes on every assignment made outside bulk updates.
                set { _isSelected = value; onPropertyChanged(); }
            }

            public string RefNo { get; set; }
            public double AmtCredited { get; set; }
            public string CreditOn { get; set; }
            public double TDSAmt { get; set; }
            public double SurAmt { get; set; }
            public double CessAmt { get; set; }
            public double SHECessAmt { get; set; }
            public double TotalAmt { get; set; }

            protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
