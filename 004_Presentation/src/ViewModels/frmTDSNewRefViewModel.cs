/*
 * Backs a WPF dialog for entering TDS deduction details against a voucher. SetData or SetData1
 * scans the voucher's account entries to find the payee, expense and TDS accounts, their amounts
 * and a default category, and col2GridUDT then copies stored details into a fixed-size grid of
 * TDSDeductionRow objects. Cell text is stored by grdTDS_MyGridTextChanged, and
 * grdTDS_MyColEntryDone runs the recalTDS, surcharge, cess and SHE cess chain and then
 * updateTotals; the _doCalculation flag connects the two steps. _cleaningGrid suppresses totals
 * and setter side effects during bulk fills, and _adjRefRows keeps already-adjusted rows locked
 * and aligned. On Ok, saveRec validates the grid, writes the rows back into the input DTO and
 * builds NarrStr before raising the close events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller;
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
    /// Implements IDataErrorInfo only for the three header fields checked in the indexer near the
    /// end; grid cells are validated through grdTDS_ValidateCol, grdTDS_MyCanEditCol and, on Ok,
    /// gridUDT2Col.
    /// </summary>
    public class frmTDSNewRefViewModel
        : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raised together with CloseRequested by fireClose after both Ok and Quit; Done tells the
        /// two outcomes apart.
        /// </summary>
        public event EventHandler? RequestClose;
        /// <summary>Backwards-compat alias for <see cref="RequestClose"/>.</summary>
        public event EventHandler? CloseRequested;


        /// <summary>
        /// Holds a single top-bar entry whose back command runs the same quitRec path as
        /// QuitCommand, so going back leaves Done false.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Filled in the constructor from the repository's master list; it stays empty when no
        /// repository could be resolved.
        /// </summary>
        public ObservableCollection<string> TDSCategoryList { get; set; }

        /// <summary>
        /// Fixed-size grid: insert and delete shift contents between existing rows instead of
        /// changing the count. Apart from initgrdTDS rebuilding it, the collection only grows,
        /// through ensureGridCapacity.
        /// </summary>
        public ObservableCollection<TDSDeductionRow> DeductionRows { get; set; }

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        // ---------------------------------------------------------------
        // Display / popup mode control
        // ---------------------------------------------------------------
        private bool _isPopupMode;
        /// <summary>
        /// Also reports ShowTopBar as changed, because that property is derived from this one and
        /// has no setter of its own.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                onPropertyChanged(nameof(IsPopupMode));
                onPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !IsPopupMode;

        private string _headerCaption = string.Empty;
        public string HeaderCaption
        {
            get => _headerCaption;
            set { _headerCaption = value; onPropertyChanged(); }
        }

        /// <summary>
        /// This default is only seen until the constructor's applyTDSCaptionToTitle rebuilds the
        /// title from the configured caption.
        /// </summary>
        private string _title = "TDS Deduction Details";
        public string Title
        {
            get => _title;
            set { _title = value; onPropertyChanged(); }
        }


        private bool _tdsApplicable = true;
        /// <summary>
        /// Starts true; col2GridUDT overwrites it from the input DTO and saveRec writes it back.
        /// The setter re-reports both derived flags and, outside bulk grid fills, asks WPF to
        /// re-query the CanExecute state of commands.
        /// </summary>
        public bool TDSApplicable
        {
            get => _tdsApplicable;
            set
            {
                _tdsApplicable = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsLowerRateActive));
                onPropertyChanged(nameof(IsGridActive));
                if (!_cleaningGrid)
                    CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool _lowerRateApplicable;
        /// <summary>
        /// Toggling it outside a bulk fill resets the rates and amounts of every row that is not an
        /// adjusted reference through initgrdTDSAsPerAdjRef, but only once an expense account
        /// category is known. col2GridUDT sets it with _cleaningGrid on, so loading stored details
        /// keeps their amounts.
        /// </summary>
        public bool LowerRateApplicable
        {
            get => _lowerRateApplicable;
            set
            {
                _lowerRateApplicable = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsLowerRateActive));
                if (!_cleaningGrid && !CommonFnc.BlankStr(_expAcTDSCatName))
                    initgrdTDSAsPerAdjRef();
            }
        }


        /// <summary>
        /// True only when both flags are set; for example, TDSApplicable false with
        /// LowerRateApplicable true still gives false, so the lower-rate fields follow the main
        /// switch.
        /// </summary>
        public bool IsLowerRateActive => TDSApplicable && LowerRateApplicable;


        public bool IsGridActive => TDSApplicable;


        /// <summary>
        /// Read from company settings on every access; this class raises no change notification for
        /// it.
        /// </summary>
        public bool IsSHECessEnabled => CompSettings.TDSEnableSHECess;

        private string _reasonForLowerNonDeduction = string.Empty;
        public string ReasonForLowerNonDeduction
        {
            get => _reasonForLowerNonDeduction;
            set { _reasonForLowerNonDeduction = value; onPropertyChanged(); }
        }

        private string _certificateNo = string.Empty;
        public string CertificateNo
        {
            get => _certificateNo;
            set { _certificateNo = value; onPropertyChanged(); }
        }

        private string _tdsCategory = string.Empty;
        /// <summary>
        /// Every change, including those made during bulk fills, asks WPF to re-query command
        /// states. The name is looked up as a master code only later, in refNoCommit, the
        /// validation methods and gridUDT2Col.
        /// </summary>
        public string TDSCategory
        {
            get => _tdsCategory;
            set
            {
                _tdsCategory = value;
                onPropertyChanged();
                CommandManager.InvalidateRequerySuggested();
            }
        }

 
        private double _totalExpAmt;
        /// <summary>
        /// Each total setter also reports its formatted *Str twin as changed, because those
        /// read-only strings are computed from the numbers on demand.
        /// </summary>
        public double TotalExpAmt
        {
            get => _totalExpAmt;
            set { _totalExpAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalExpAmtStr)); }
        }

        private double _totalTDSAmt;
        public double TotalTDSAmt
        {
            get => _totalTDSAmt;
            set { _totalTDSAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTDSAmtStr)); }
        }

        private double _totalSurcAmt;
        public double TotalSurcAmt
        {
            get => _totalSurcAmt;
            set { _totalSurcAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalSurcAmtStr)); }
        }

        private double _totalCessAmt;
        public double TotalCessAmt
        {
            get => _totalCessAmt;
            set { _totalCessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalCessAmtStr)); }
        }

        private double _totalSHECessAmt;
        public double TotalSHECessAmt
        {
            get => _totalSHECessAmt;
            set { _totalSHECessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalSHECessAmtStr)); }
        }

        private double _totalTax;
        public double TotalTax
        {
            get => _totalTax;
            set { _totalTax = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTaxStr)); }
        }

        /// <summary>
        /// Formatted with the company's currency decimal count through formatAmt; they hold no
        /// state of their own.
        /// </summary>
        public string TotalExpAmtStr => formatAmt(TotalExpAmt);
        public string TotalTDSAmtStr => formatAmt(TotalTDSAmt);
        public string TotalSurcAmtStr => formatAmt(TotalSurcAmt);
        public string TotalCessAmtStr => formatAmt(TotalCessAmt);
        public string TotalSHECessAmtStr => formatAmt(TotalSHECessAmt);
        public string TotalTaxStr => formatAmt(TotalTax);

        

        /// <summary>
        /// Both branches of saveRec set this to true. quitRec, SetData and SetData1 set it to
        /// false, so after the close events it shows whether Ok completed.
        /// </summary>
        public bool Done { get; private set; }

        /// <summary>
        /// This is the same object that GetData returns: the DTO passed to SetData or SetData1. On
        /// Ok, saveRec overwrites its TDSApplicable and TDSDets in place.
        /// </summary>
        public TDSNewRefInputDTO? ResultData => _input;

        /// <summary>
        /// Resolves both dependencies from ServiceRegistry. Either one can end up null when
        /// resolution throws, and each repository and service use in this class checks for null
        /// first.
        /// </summary>
        public frmTDSNewRefViewModel()
            : this(resolveTdsRepo(), resolveTdsService()) { }

        /// <summary>
        /// Starts at DEFAULT_MAX_ROW_INGRID (32) and is only ever raised, by col2GridUDT and
        /// validateTDSCategory, to one more than the number of rows they must place. Each raise is
        /// followed by ensureGridCapacity and GridCapacityChanged.
        /// </summary>
        public int MaxRowInGrid { get; private set; } = DEFAULT_MAX_ROW_INGRID;
        public const int DEFAULT_MAX_ROW_INGRID = 32;

        /// <summary>
        /// Narration built by saveRec on a successful Ok; SetData and SetData1 clear it.
        /// </summary>
        public string NarrStr { get; private set; } = string.Empty;

        /* Private fields */
        private TDSNewRefInputDTO? _input;
        /// <summary>
        /// Mode passed to SetData or SetData1. A value of 2 together with a positive voucher code
        /// loads saved details from the repository, and any value other than 1 makes col2GridUDT
        /// ask which references are already adjusted.
        /// </summary>
        private short _inputMode;
        /// <summary>
        /// _accAmt is the payee's amount, _vchAmt the voucher amount shown in NarrStr, and
        /// _expAcAmt the expense amount. refNoCommit takes one of _expAcAmt or _accAmt as the
        /// default amount of the first row.
        /// </summary>
        private double _accAmt;
        private double _vchAmt;
        private double _expAcAmt;
        /// <summary>
        /// Set when the voucher has a TDS-applicable expense entry. Without SHE cess, it decides
        /// whether the first row defaults to the expense amount or the payee amount.
        /// </summary>
        private bool _expAccFound;
        private string _accName = string.Empty;

        /// <summary>
        /// Categories taken from the expense account and the TDS account, plus the TDS account's
        /// name. SetData and setTDSCat choose between the two categories according to _showDefault.
        /// </summary>
        private string _expAcTDSCatName = string.Empty;
        private string _tdsAcName = string.Empty;
        private string _tdsAcTDSCatName = string.Empty;

        /// <summary>
        /// _tdsNettAmt is the amount posted to the TDS account. _tdsNettAmtDeducted and _nettExpAmt
        /// are side results of getTotalAmt, so they are current only after updateTotals has run.
        /// saveRec and shouldAutoTabToOk compare the first two.
        /// </summary>
        private double _tdsNettAmt;
        private double _tdsNettAmtDeducted;
        private double _nettExpAmt;

        /// <summary>
        /// _doCalculation gates every recal* method. Edits and refNoCommit turn it on, and
        /// grdTDS_MyColEntryDone and validateTDSCategory turn it off, so each recalculation needs a
        /// fresh change. _txtExpChanged marks an edited expense amount until recalTDS runs, and
        /// _cleaningGrid marks bulk fills.
        /// </summary>
        private bool _doCalculation;
        private bool _txtExpChanged;
        private bool _cleaningGrid;

        /// <summary>
        /// Earlier TDS vouchers supplied by the caller; validateTDSCategory copies each one into a
        /// grid row, starting at the second row.
        /// </summary>
        private List<GeneralDTO>? _prevTDSVchsCol;
        /// <summary>
        /// _showDefault prefers the TDS account's category over the expense account's. _zeroAmtRefs
        /// forces TDS amounts to zero and locks that column. _advanceTDS skips the
        /// amount-difference prompt in saveRec.
        /// </summary>
        private bool _showDefault;
        private bool _zeroAmtRefs;
        private bool _advanceTDS;

        /// <summary>
        /// Rate and assessed amount from the first BS entry linked to the TDS account, found only
        /// by SetData1. When the rate is positive, refNoCommit uses it in place of the payee's
        /// rate.
        /// </summary>
        private double _preCalculatedTDSRate;
        private double _preCalculatedTDSAssessmentAmt;

        /// <summary>
        /// Category name from the last successful category validation.
        /// </summary>
        private string _lastValidatedTDSCategory = string.Empty;

        /// <summary>
        /// Indexes of grid rows whose stored reference the repository reports as already adjusted.
        /// These rows cannot be edited and keep their values in initgrdTDSAsPerAdjRef. Row insert
        /// and delete shift these indexes to follow the moved rows.
        /// </summary>
        private readonly List<int> _adjRefRows = new List<int>();

        /* ---------------------------------------------------------------
         * Construction
         * --------------------------------------------------------------- */

        public frmTDSNewRefViewModel(
            ITDSRepository? tdsRepo,
            ITDSService? tdsSvc)
        {
            // The null-forgiving operator only silences the compiler: a null argument is still
            // stored as null, which the null checks in this class allow for.
            _tdsRepo = tdsRepo!;
            _tdsSvc = tdsSvc!;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Read before applyTDSCaptionToTitle runs, so it holds the field default until
                    // the end of the constructor replaces it.
                    TitleText = Title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => quitRec())
                }
            };
            TDSCategoryList = new ObservableCollection<string>();
            DeductionRows = new ObservableCollection<TDSDeductionRow>();

            // Ok and Quit both end in fireClose; Ok can instead stop early on a warning or a
            // declined confirmation.
            OkCommand = new RelayCommand(_ => saveRec());
            QuitCommand = new RelayCommand(_ => quitRec());

            // Runs while MaxRowInGrid still has its default, so the grid starts with 32 blank rows
            // that SetData and SetData1 later overwrite.
            initgrdTDS();
            loadTDSCategoryList();
            applyTDSCaptionToTitle();
        }

        private readonly ITDSRepository? _tdsRepo;
        private readonly ITDSService? _tdsSvc;

        /// <summary>
        /// Any exception from the registry is swallowed and turned into null, so the view model
        /// still builds without a repository; the service resolver below does the same.
        /// </summary>
        private static ITDSRepository? resolveTdsRepo()
        {
            try { return ServiceRegistry.Resolve<ITDSRepository>(); }
            catch { return null; }
        }

        private static ITDSService? resolveTdsService()
        {
            try { return ServiceRegistry.Resolve<ITDSService>(); }
            catch { return null; }
        }

        /// <summary>
        /// Builds the title from the configured caption; for example, a caption of "TDS" gives "TDS
        /// Deduction Details". The title is then copied into the top-bar entry, which was created
        /// with the old value.
        /// </summary>
        private void applyTDSCaptionToTitle()
        {
            var captionType = CompSettings.TDSCaption;
            Title = $"{captionType} Deduction Details";
            if (TopMenu != null && TopMenu.Count > 0)
                TopMenu[0].TitleText = Title;
        }

        /// <summary>
        /// Clears the list first so repeated calls do not duplicate names. An exception from the
        /// repository is swallowed, so the list keeps whatever names were added before it.
        /// </summary>
        private void loadTDSCategoryList()
        {
            TDSCategoryList.Clear();
            if (_tdsRepo == null) return;
            try
            {
                foreach (var name in _tdsRepo.getTDSMasterList())
                    TDSCategoryList.Add(name);
            }
            catch (Exception)
            {

            }
        }

        /* ---------------------------------------------------------------
         * SetData – main setup call
         * --------------------------------------------------------------- */

        public void SetData(TDSNewRefInputDTO data, short inputMode)
        {
            // A null DTO leaves all state untouched. Otherwise every derived field is reset before
            // the account entries are scanned, so a second call on the same instance starts from
            // zero; the grid rows are not cleared here.
            if (data == null) return;
            _input = data;
            _inputMode = inputMode;
            _expAccFound = false;

            _accName = string.Empty;
            _accAmt = 0;
            _vchAmt = 0;
            _expAcAmt = 0;
            _expAcTDSCatName = string.Empty;
            _tdsAcName = string.Empty;
            _tdsAcTDSCatName = string.Empty;
            _tdsNettAmt = 0;
            _tdsNettAmtDeducted = 0;
            _nettExpAmt = 0;

            _prevTDSVchsCol = data.PrevTDSVchsCol;
            _showDefault = data.ShowDefault;
            _zeroAmtRefs = data.ZeroAmtRefs;
            _advanceTDS = data.AdvanceTDS;

            _adjRefRows.Clear();
            _doCalculation = false;
            _txtExpChanged = false;
            Done = false;
            NarrStr = string.Empty;

            /* Build account entries & populate amounts */
            bool partyLoanFound = false;
            // Used as a flag, so only the first TDS-applicable expense entry supplies the expense
            // amount and category.
            int expenseFound = 0;
            string itpan = string.Empty;
            // Only entries whose AmountType equals 1 add to _vchAmt, and their absolute values are
            // summed; for example, entries of 10000 and -2000 of that type give 12000.
            short accEntryAmountType = 1;

            foreach (var entry in data.AccEntries)
            {
                var m = entry.TmpAccMast;
                if (m == null) continue;

                // The first party-loan account marked TDS-applicable supplies the payee name, its
                // signed amount and the PAN shown in HeaderCaption; later matches are ignored.
                if (!partyLoanFound
                    && MasterHelper.ifPartyLoan(m.tmpParentGrpCode)
                    && m.TDSApplicable)
                {
                    _accName = entry.AccountName;
                    _accAmt = entry.AmtMainCur;
                    itpan = _tdsRepo?.getITPANForMastercode(m.tmpCode) ?? string.Empty;
                    buildHeaderCaption(_accName, itpan);
                    partyLoanFound = true;
                }

                if (entry.AmountType == accEntryAmountType)
                    _vchAmt += Math.Abs(entry.AmtMainCur);

                // Entries with TaxType 1 are treated as the TDS account. No flag stops the loop
                // here, so when there are several, the last one's amount, name and category
                // remain.
                if (m.TaxType == 1)
                {
                    _tdsNettAmt = entry.AmtMainCur;
                    _tdsAcName = MasterHelper.masterCode2NameIfExist(m.tmpCode);
                    _tdsAcTDSCatName = m.TDSCatName ?? string.Empty;
                }

                // _expAcAmt keeps the entry's sign in this method; refNoCommit takes its absolute
                // value when it uses it.
                if (MasterHelper.ifExpense(m.tmpCode) && m.TDSApplicable && expenseFound == 0)
                {
                    _expAccFound = true;
                    _expAcAmt = entry.AmtMainCur;
                    _expAcTDSCatName = m.TDSCatName ?? string.Empty;
                    expenseFound = 1;
                }
            }

            // With _showDefault and a TDS account that has a category, that category is used and
            // the grid is later filled from the voucher. Otherwise the expense category is used if
            // there is one; when neither exists, TDSCategory is left unchanged.
            bool setTDSFromVoucher = false;
            if (!CommonFnc.BlankStr(_tdsAcName) && _showDefault
                && !CommonFnc.BlankStr(_tdsAcTDSCatName))
            {
                TDSCategory = _tdsAcTDSCatName;
                setTDSFromVoucher = true;
            }
            else if (!CommonFnc.BlankStr(_expAcTDSCatName))
            {
                TDSCategory = _expAcTDSCatName;
            }

            /* Load or init grid */
            if (_inputMode == 2 && data.TmpVchCode > 0)
            {
                // In mode 2 for an existing voucher, non-empty saved details from the repository
                // replace the DTO's own TDSDets, so the caller's DTO changes as well.
                var saved = _tdsRepo?.loadTDSDetForVoucher(data.TmpVchCode);
                if (saved != null && saved.Count > 0)
                    data.TDSDets = saved;
            }

            // Runs after TDSCategory is set, because col2GridUDT uses a stored record's category
            // only when setTDSCat sets nothing and TDSCategory is still blank.
            col2GridUDT(data.TDSDets);

            if (setTDSFromVoucher)
            {
                // Validates the voucher-supplied category. Because fillGrid defaults to true, this
                // also puts the voucher number into a blank first row, commits it and loads the
                // previous TDS vouchers into the rows that follow.
                validateTDSCategory(out _);
                if (DeductionRows.Count > 0
                    && CommonFnc.BlankStr(DeductionRows[0].RefNo)
                    && !CommonFnc.BlankStr(_input?.VchNo))
                {
                    DeductionRows[0].RefNo = _input.VchNo;
                }
                // Commits the first row again. Outside the lower-rate branch, refNoCommit fills
                // only an amount, dates or rates that are still zero or unset, so values placed by
                // the first commit stay.
                if (DeductionRows.Count > 0 && !CommonFnc.BlankStr(DeductionRows[0].RefNo))
                    refNoCommit(0, DeductionRows[0]);
            }

            // Totals are refreshed once at the end, because parts of the fill above ran with
            // _cleaningGrid on, and updateTotals does nothing while it is set.
            updateTotals();
        }

        /* ---------------------------------------------------------------
         * SetData1 — variant that takes the amounts from the BSEntries
         * linked to the TDS account.
         * --------------------------------------------------------------- */

        public void SetData1(TDSNewRefInputDTO data, short inputMode)
        {
            // Follows the same reset and flow as SetData, with three differences. Amounts can come
            // from the BS entries linked to the TDS account. _vchAmt follows the expense amount
            // instead of summing entries. TDSCategory is set here only from the TDS account,
            // though col2GridUDT's setTDSCat can still apply the expense category.
            if (data == null) return;
            _input = data;
            _inputMode = inputMode;
            _expAccFound = false;

            _accName = string.Empty;
            _accAmt = 0;
            _vchAmt = 0;
            _expAcAmt = 0;
            _expAcTDSCatName = string.Empty;
            _tdsAcName = string.Empty;
            _tdsAcTDSCatName = string.Empty;
            _tdsNettAmt = 0;
            _tdsNettAmtDeducted = 0;
            _nettExpAmt = 0;

            _prevTDSVchsCol = data.PrevTDSVchsCol;
            _showDefault = data.ShowDefault;
            _zeroAmtRefs = data.ZeroAmtRefs;
            _advanceTDS = data.AdvanceTDS;

            _adjRefRows.Clear();
            _doCalculation = false;
            _txtExpChanged = false;
            // Reset so that the first linked BS entry found in this call supplies the
            // pre-calculated rate.
            _preCalculatedTDSRate = 0;
            _preCalculatedTDSAssessmentAmt = 0;
            Done = false;
            NarrStr = string.Empty;

            bool partyLoanFound = false;
            int expenseFound = 0;
            string itpan = string.Empty;

            foreach (var entry in data.AccEntries)
            {
                var m = entry.TmpAccMast;
                if (m == null) continue;

                if (!partyLoanFound
                    && MasterHelper.ifPartyLoan(m.tmpParentGrpCode)
                    && m.TDSApplicable)
                {
                    _accName = entry.AccountName;
                    _accAmt = entry.AmtMainCur;
                    itpan = _tdsRepo?.getITPANForMastercode(m.tmpCode) ?? string.Empty;
                    buildHeaderCaption(_accName, itpan);
                    partyLoanFound = true;
                }

                // For the TDS account, every BS entry whose first account name or purchase account
                // name equals the TDS account name is examined; names are trimmed and compared
                // ignoring case.
                if (m.TaxType == 1)
                {
                    if (data.BsEntries != null)
                    {
                        string tdsAcName = entry.AccountName ?? string.Empty;
                        foreach (var bs in data.BsEntries)
                        {
                            if (bs == null) continue;

                            bool matchesAcc1 = string.Equals(
                                (bs.AccName1 ?? string.Empty).Trim(),
                                tdsAcName.Trim(),
                                StringComparison.OrdinalIgnoreCase);
                            bool matchesAcc2 = string.Equals(
                                (bs.tmpBSMast?.PurcAccName ?? string.Empty).Trim(),
                                tdsAcName.Trim(),
                                StringComparison.OrdinalIgnoreCase);
                            if (!matchesAcc1 && !matchesAcc2) continue;

                            // Only the first match with a non-zero rate is kept; a match whose
                            // rate is 0 leaves the slot open for a later one.
                            if (_preCalculatedTDSRate == 0)
                            {
                                _preCalculatedTDSRate = bs.PercentVal;
                                _preCalculatedTDSAssessmentAmt = bs.PercentOperatedOn;
                            }

                            // A match that names a second account replaces the payee taken from
                            // the party-loan entry. AccName2 takes precedence over the master's
                            // party purchase account name, the amount becomes the BS entry's
                            // operated-on amount, and the header caption is rebuilt. Later matches
                            // overwrite earlier ones.
                            if (!CommonFnc.BlankStr(bs.AccName2) || !CommonFnc.BlankStr(bs.tmpBSMast?.PartyPurcAccName))
                            {
                                _accName = CommonFnc.BlankStr(bs.AccName2)
                                    ? (bs.tmpBSMast?.PartyPurcAccName ?? string.Empty)
                                    : bs.AccName2;
                                _accAmt = bs.PercentOperatedOn;
                                string itpan2 = _tdsRepo?.getITPANForMastercode(MasterHelper.masterName2CodeIfExist(_accName, MasterConstants.ACC_MAST)) ?? string.Empty;
                                buildHeaderCaption(_accName, itpan2);
                            }
                        }
                    }
                    // Unlike in SetData, the TDS and expense amounts are stored here as absolute
                    // values.
                    _tdsNettAmt = Math.Abs(entry.AmtMainCur);
                    _tdsAcName = MasterHelper.masterCode2NameIfExist(m.tmpCode);
                    _tdsAcTDSCatName = m.TDSCatName ?? string.Empty;
                }

                if (MasterHelper.ifExpense(m.tmpCode) && m.TDSApplicable && expenseFound == 0)
                {
                    _expAccFound = true;
                    _expAcAmt = Math.Abs(entry.AmtMainCur);
                    _expAcTDSCatName = m.TDSCatName ?? string.Empty;
                    // _vchAmt mirrors the expense amount instead of summing entries by amount
                    // type.
                    _vchAmt = Math.Abs(_expAcAmt);
                    expenseFound = 1;
                }
            }

            // Second pass: collects every TDS account name, then takes the operated-on amount of
            // the first linked BS entry whose amount is positive. When one is found, it replaces
            // both the expense amount and _vchAmt; for example, an expense entry of 11800 and a
            // linked BS entry operating on 10000 leave both at 10000.
            double expAmtFromBSEntries = 0;
            if (data.BsEntries != null && data.AccEntries != null)
            {
                var tdsAccNames = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                foreach (var entry in data.AccEntries)
                {
                    if (entry?.TmpAccMast != null && entry.TmpAccMast.TaxType == 1 && !CommonFnc.BlankStr(entry.AccountName))
                        tdsAccNames.Add(entry.AccountName.Trim());
                }

                if (tdsAccNames.Count > 0)
                {
                    foreach (var bs in data.BsEntries)
                    {
                        if (bs == null) continue;
                        bool matchesTds = false;
                        if (!CommonFnc.BlankStr(bs.AccName1))
                            matchesTds = tdsAccNames.Contains(bs.AccName1.Trim());
                        if (!matchesTds && bs.tmpBSMast != null && !CommonFnc.BlankStr(bs.tmpBSMast.PurcAccName))
                            matchesTds = tdsAccNames.Contains(bs.tmpBSMast.PurcAccName.Trim());
                        if (matchesTds && ((double)bs.PercentOperatedOn > 0))
                        {
                            expAmtFromBSEntries = (double)bs.PercentOperatedOn;
                            break;
                        }
                    }
                }
            }

            if (expAmtFromBSEntries > 0)
            {
                _expAcAmt = expAmtFromBSEntries;
                _vchAmt = expAmtFromBSEntries;
            }

            // Only the TDS account's category is applied here; setTDSCat inside col2GridUDT can
            // still set the expense account's category afterwards.
            bool setTDSFromVoucher = false;
            if (!CommonFnc.BlankStr(_tdsAcName) && _showDefault && !CommonFnc.BlankStr(_tdsAcTDSCatName))
            {
                TDSCategory = _tdsAcTDSCatName;
                setTDSFromVoucher = true;
            }

            if (_inputMode == 2 && data.TmpVchCode > 0)
            {
                var saved = _tdsRepo?.loadTDSDetForVoucher(data.TmpVchCode);
                if (saved != null && saved.Count > 0)
                    data.TDSDets = saved;
            }

            col2GridUDT(data.TDSDets);

            if (setTDSFromVoucher)
            {
                validateTDSCategory(out _);
                if (DeductionRows.Count > 0
                    && CommonFnc.BlankStr(DeductionRows[0].RefNo)
                    && !CommonFnc.BlankStr(_input?.VchNo))
                {
                    DeductionRows[0].RefNo = _input.VchNo;
                }
                if (DeductionRows.Count > 0 && !CommonFnc.BlankStr(DeductionRows[0].RefNo))
                    refNoCommit(0, DeductionRows[0]);
            }

            updateTotals();
        }


        /// <summary>
        /// A Country setting of 2 switches the tax-number label from PAN to NTN. The account name
        /// is trimmed, and a null PAN shows as empty.
        /// </summary>
        private void buildHeaderCaption(string accName, string itPan)
        {
            var captionType = CompSettings.TDSCaption;
            var itPanCaption = CompSettings.Country == 2 ? "NTN" : "PAN";
            HeaderCaption =
                $"{captionType} Deduction Details for the Account : {(accName ?? string.Empty).Trim()} ( {itPanCaption} - {itPan ?? string.Empty} )";
        }

        /* ---------------------------------------------------------------
         * GetData – retrieve results after Ok
         * --------------------------------------------------------------- */

        public TDSNewRefInputDTO? GetData() => _input;

        /* ---------------------------------------------------------------
         * Row recalculation
         * --------------------------------------------------------------- */

  
        public void recalTDS(int rowIdx)
        {
            // First link of the chain: the TDS amount is the expense amount times the rate divided
            // by 100, rounded as amount type 1, and surcharge follows, then cess when SHE cess is
            // enabled. For example, 50000 at 2% gives 1000. With _zeroAmtRefs the amount is 0
            // whatever the rate. Does nothing when calculation is off or the index is out of
            // range.
            if (!_doCalculation) return;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            var row = DeductionRows[rowIdx];
            double amt = row.VchAmt * row.TDSRate / 100.0;
            row.TDSAmt = _zeroAmtRefs ? 0.0 : roundTDS(amt, 1);
            recalSurcharge(rowIdx);
            if (CompSettings.TDSEnableSHECess) recalCess(rowIdx);
            // Cleared so that a later commit of the expense amount, with no new edit, does not
            // force another recalculation.
            _txtExpChanged = false;
        }

        /// <summary>
        /// Computed on the row's current TDS amount; for example, 1000 at 10% gives 100, rounded as
        /// amount type 2. Without SHE cess the chain stops here.
        /// </summary>
        public void recalSurcharge(int rowIdx)
        {
            if (!_doCalculation) return;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            var row = DeductionRows[rowIdx];
            double amt = row.TDSAmt * row.SurchargeRate / 100.0;
            row.SurchargeAmt = roundTDS(amt, 2);
            if (CompSettings.TDSEnableSHECess) recalCess(rowIdx);
        }

        /// <summary>
        /// Charged on TDS plus surcharge; for example, (1000 + 100) at 4% gives 44, rounded as
        /// amount type 3. The chain then continues to SHE cess, or to the total when SHE cess is
        /// disabled.
        /// </summary>
        public void recalCess(int rowIdx)
        {
            if (!_doCalculation) return;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            var row = DeductionRows[rowIdx];
            double amt = (row.TDSAmt + row.SurchargeAmt) * row.CessRate / 100.0;
            row.CessAmt = roundTDS(amt, 3);
            if (CompSettings.TDSEnableSHECess) recalSHECess(rowIdx);
            else recalTotal(rowIdx);
        }

        /// <summary>
        /// Uses the same base as cess, TDS plus surcharge, not the cess amount; for example, (1000
        /// + 100) at 2% gives 22, rounded as amount type 4.
        /// </summary>
        public void recalSHECess(int rowIdx)
        {
            if (!_doCalculation) return;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            var row = DeductionRows[rowIdx];
            double amt = (row.TDSAmt + row.SurchargeAmt) * row.SHECessRate / 100.0;
            row.SHECessAmt = roundTDS(amt, 4);
            recalTotal(rowIdx);
        }

        /// <summary>
        /// End of the chain, reached from recalCess, recalSHECess and the column handlers. It adds
        /// TDS and surcharge, plus both cess amounts only when SHE cess is enabled, under the same
        /// guards as the other steps.
        /// </summary>
        public void recalTotal(int rowIdx)
        {
            if (!_doCalculation) return;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            var row = DeductionRows[rowIdx];
            double total = row.TDSAmt + row.SurchargeAmt;
            if (CompSettings.TDSEnableSHECess) total += row.CessAmt + row.SHECessAmt;
            // Total is stored in a computed property — binding updates automatically.
        }

        /// <summary>
        /// Public static pass-through to frmTDSHelpViewModel's method of the same name, with the
        /// arguments unchanged. refNoCommit uses its result as the rate when the payee has a PAN
        /// and there is no pre-calculated rate.
        /// </summary>
        public static double manipulateTDSRateIfReturnNotFiled(
            string itpan, bool ifReturnNotFiled, double normalRate, double withoutPANRate)
        {
            return frmTDSHelpViewModel.manipulateTDSRateIfReturnNotFiled(
                itpan, ifReturnNotFiled, normalRate, withoutPANRate);
        }

        /// <summary>
        /// amtType tells the service which amount is being rounded: 1 for TDS, 2 for surcharge, 3
        /// for cess and 4 for SHE cess, as passed by the recal* methods. Without a service, the
        /// amount is rounded to two decimals with halves away from zero; for example, 0.125 becomes
        /// 0.13.
        /// </summary>
        private double roundTDS(double amt, short amtType)
        {
            if (_tdsSvc != null) return _tdsSvc.getTDSAmtRoundedOff(amt, amtType);
            return Math.Round(amt, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Skipped while _cleaningGrid is set, so bulk fills call it once afterwards. Each total
        /// sums absolute row values; for example, TDS amounts of 1000 and -200 total 1200. Without
        /// SHE cess, the cess totals are zero and TotalTax is TDS plus surcharge only.
        /// </summary>
        public void updateTotals()
        {
            if (_cleaningGrid) return;
            TotalExpAmt = Math.Abs(getTotalAmt((int)GridColEnum.vchAmt));
            TotalTDSAmt = Math.Abs(getTotalAmt((int)GridColEnum.tdsAmt));
            TotalSurcAmt = Math.Abs(getTotalAmt((int)GridColEnum.surchargeAmt));
            if (CompSettings.TDSEnableSHECess)
            {
                TotalCessAmt = Math.Abs(getTotalAmt((int)GridColEnum.CessAmt));
                TotalSHECessAmt = Math.Abs(getTotalAmt((int)GridColEnum.SHECessAmt));
                TotalTax = Math.Abs(getTotalAmt((int)GridColEnum.totalTax));
            }
            else
            {
                TotalCessAmt = 0;
                TotalSHECessAmt = 0;
                TotalTax = Math.Abs(getTotalAmt((int)GridColEnum.totalTaxExCS));
            }
        }

        /// <summary>
        /// Sums the absolute values of one column over all rows, with blank rows adding zero. col
        /// takes GridColEnum values, and any other value gives 0.
        /// </summary>
        private double getTotalAmt(int col)
        {
            double txt = 0;
            foreach (var row in DeductionRows)
            {
                switch (col)
                {
                    case (int)GridColEnum.vchAmt:
                        txt += Math.Abs(row.VchAmt);
                        break;
                    case (int)GridColEnum.tdsAmt:
                        txt += Math.Abs(row.TDSAmt);
                        break;
                    case (int)GridColEnum.surchargeAmt:
                        txt += Math.Abs(row.SurchargeAmt);
                        break;
                    case (int)GridColEnum.CessAmt:
                        txt += Math.Abs(row.CessAmt);
                        break;
                    case (int)GridColEnum.SHECessAmt:
                        txt += Math.Abs(row.SHECessAmt);
                        break;
                    case (int)GridColEnum.totalTaxExCS:
                        txt += Math.Abs(row.TDSAmt) + Math.Abs(row.SurchargeAmt);
                        break;
                    case (int)GridColEnum.totalTax:
                        txt += Math.Abs(row.TDSAmt) + Math.Abs(row.SurchargeAmt)
                               + Math.Abs(row.CessAmt) + Math.Abs(row.SHECessAmt);
                        break;
                }
            }
            // Summing the expense column also stores the result in _nettExpAmt. Summing either
            // total-tax column stores it in _tdsNettAmtDeducted, which saveRec and
            // shouldAutoTabToOk compare with the TDS account amount.
            if (col == (int)GridColEnum.vchAmt) _nettExpAmt = txt;
            if (col == (int)GridColEnum.totalTaxExCS || col == (int)GridColEnum.totalTax)
                _tdsNettAmtDeducted = txt;
            return txt;
        }

        /* ---------------------------------------------------------------
         * Grid <-> DTO  (Col2GridUDT / GridUDT2Col)
         * --------------------------------------------------------------- */

        public void col2GridUDT(List<TDSInfoDTO>? col)
        {
            // Runs with _cleaningGrid set, so the TDSApplicable and LowerRateApplicable setters
            // neither re-query commands nor reset the grid, and updateTotals does nothing; the
            // finally block clears the flag even on early return. Rows are overwritten in place
            // from index 0 and are not cleared first.
            _cleaningGrid = true;
            try
            {
                _adjRefRows.Clear();

                // The applicable flag comes from the input DTO, not from the stored records.
                if (_input != null)
                    TDSApplicable = _input.TDSApplicable;

                // With no stored records, only the default category is applied and the grid keeps
                // its current rows.
                if (col == null || col.Count == 0)
                {
                    setTDSCat();
                    return;
                }

                // When there are more records than rows, the grid grows to one more than the
                // record count; for example, 40 records make 41 rows, so a blank row remains after
                // the last one.
                if (MaxRowInGrid < col.Count)
                {
                    MaxRowInGrid = col.Count + 1;
                    ensureGridCapacity();
                    GridCapacityChanged?.Invoke(this, MaxRowInGrid);
                }

                int srNo = 0;
                bool lowerApplSet = false;

                for (int i = 0; i < col.Count; i++)
                {
                    var u = col[i];

                    // The lower-rate flag, reason and certificate come from the first record only;
                    // the reason and certificate stay unchanged when that record is not at a lower
                    // rate.
                    if (!lowerApplSet)
                    {
                        LowerRateApplicable = u.LowerRateApplicable;
                        if (u.LowerRateApplicable)
                        {
                            ReasonForLowerNonDeduction = u.ReasonForLowerRate ?? string.Empty;
                            CertificateNo = u.CertificateNo ?? string.Empty;
                        }
                        lowerApplSet = true;
                    }

                    // setTDSCat runs for every record and takes precedence when an expense
                    // category is known. Only when it sets nothing, and TDSCategory is still
                    // blank, is the record's own category used.
                    bool tdsCatSet = setTDSCat();
                    if (!tdsCatSet && CommonFnc.BlankStr(TDSCategory))
                        TDSCategory = u.TDSCategory ?? string.Empty;

                    // Only Method 1 records are placed. Other records are skipped without taking a
                    // row, so srNo counts placed rows, not records.
                    if (u.Method == 1)
                    {
                        if (srNo >= DeductionRows.Count) break;
                        var g = DeductionRows[srNo];
                        g.RefNo = u.RefNo ?? string.Empty;
                        g.Method = 1;
                        g.VchAmt = u.VchAmt;
                        g.EntryDate = u.EntryDate;
                        g.DateOfCredit = u.DateOfCredit;
                        g.TDSRate = u.TDSRate;
                        g.TDSAmt = u.TdsAmt;
                        g.SurchargeRate = u.SurchargeRate;
                        g.SurchargeAmt = u.SurchargeAmt;
                        g.CessRate = u.CessRate;
                        g.CessAmt = u.CessAmt;
                        g.SHECessRate = u.SHECessRate;
                        g.SHECessAmt = u.SHECessAmt;
                        g.TmpRefCode = u.TmpRefCode;

                        // Outside mode 1, rows whose reference the repository reports as adjusted
                        // are recorded by row index in _adjRefRows.
                        if (_inputMode != 1 && _tdsRepo != null
                            && _tdsRepo.ifNewTDSRefAdjudted(u.TmpRefCode))
                        {
                            _adjRefRows.Add(srNo);
                        }

                        srNo++;
                    }
                }
            }
            finally
            {
                _cleaningGrid = false;
            }
        }

        /// <summary>
        /// Raised with the new row count after MaxRowInGrid grows and the extra rows have been
        /// appended.
        /// </summary>
        public event EventHandler<int>? GridCapacityChanged;

        /// <summary>
        /// Walks the rows from the bottom. Trailing blank rows are skipped, and once a non-blank
        /// row has been seen, a blank row above it fails; for example, rows 1 and 3 filled with row
        /// 2 blank gives "Row No. - 2 is blank.". Each kept DTO is inserted at the front, so col
        /// ends up in grid order. On any failure col is emptied and errMsg is set.
        /// </summary>
        public bool gridUDT2Col(out List<TDSInfoDTO> col, out string errMsg)
        {
            col = new List<TDSInfoDTO>();
            errMsg = string.Empty;

            // Category and payee codes are resolved once and stamped on every DTO; validEntry
            // later rejects a category code of 0.
            long categoryCode = MasterHelper.MasterName2CodeIfExist(
                (TDSCategory ?? string.Empty).Trim(), Controller.Constants.MasterConstants.TDS_MAST);
            long accCode = MasterHelper.MasterName2CodeIfExist(
                (_accName ?? string.Empty).Trim(), Controller.Constants.MasterConstants.ACC_MAST);

            bool contentsStarted = false;
            for (int i = DeductionRows.Count - 1; i >= 0; i--)
            {
                var row = DeductionRows[i];

                // Every DTO gets Method 1 and the same payee, lower-rate fields and category, so
                // entries differ only in the row's own values; SrNo is the 1-based grid row.
                var udt = new TDSInfoDTO
                {
                    SrNo = (short)(i + 1),
                    Method = 1,
                    AccName = _accName,
                    LowerRateApplicable = LowerRateApplicable,
                    ReasonForLowerRate = ReasonForLowerNonDeduction ?? string.Empty,
                    CertificateNo = CertificateNo ?? string.Empty,
                    TDSCategory = TDSCategory ?? string.Empty,
                    VchType = (_input?.VchType ?? 0).ToString(),
                    VchCode = (int)(_input?.TmpVchCode ?? 0),
                    RefNo = row.RefNo ?? string.Empty,
                    VchAmt = row.VchAmt,
                    EntryDate = row.EntryDate,
                    DateOfCredit = row.DateOfCredit,
                    TDSRate = row.TDSRate,
                    TdsAmt = row.TDSAmt,
                    SurchargeRate = row.SurchargeRate,
                    SurchargeAmt = row.SurchargeAmt,
                    CessRate = row.CessRate,
                    CessAmt = row.CessAmt,
                    SHECessRate = row.SHECessRate,
                    SHECessAmt = row.SHECessAmt,
                    TmpRefCode = row.TmpRefCode,
                    TmpCategoryCode = categoryCode,
                    TmpAccCode = accCode
                };

                if (blankEntry(row))
                {
                    if (contentsStarted)
                    {
                        errMsg = string.Format("Row No. - {0} is blank.", i + 1);
                        col.Clear();
                        return false;
                    }
                    /* otherwise skip */
                }
                else
                {
                    if (!contentsStarted) contentsStarted = true;
                }

                if (contentsStarted)
                {
                    /* Validate & insert at front (reverse-iteration preserves order) */
                    long catCode = MasterHelper.MasterName2CodeIfExist(
                        TDSCategory, Controller.Constants.MasterConstants.TDS_MAST);
                    long vchCode = _input?.TmpVchCode ?? 0;
                    string vErr = string.Empty;

                    // The repository check runs here and again for each entry in validEntry; the
                    // first failure stops the conversion.
                    if (_tdsRepo != null && !_tdsRepo.isValidNewTDSRef(udt.RefNo, catCode, vchCode, out vErr))
                    {
                        errMsg = vErr;
                        col.Clear();
                        return false;
                    }
                    col.Insert(0, udt);
                }
            }

            /* Validate each entry */
            foreach (var item in col)
            {
                // Runs over the rows in grid order, so the message returned is the one for the
                // first invalid row.
                if (!validEntry(item, out string eErr))
                {
                    errMsg = eErr;
                    col.Clear();
                    return false;
                }
            }

            // The duplicate check runs last, after every row has passed validEntry.
            if (!canBeSavedCollection(col, out string dupErr))
            {
                errMsg = dupErr;
                col.Clear();
                return false;
            }

            return true;
        }

        /* ---------------------------------------------------------------
         * Validation helpers
         * --------------------------------------------------------------- */

        private bool validEntry(TDSInfoDTO udt, out string errMsg)
        {
            // Checks run in sequence while ok stays true, up to the reference checks. Inside the
            // date block each check runs regardless of the others, so when several fail, the last
            // failing message is kept. Any message gets the row number appended, for example
            // "Invalid Ref. No. (S.N. - 3)".
            errMsg = string.Empty;
            bool ok = true;

            // Methods 1 to 3 are accepted here, although gridUDT2Col only produces Method 1.
            if (udt.Method != 1 && udt.Method != 2 && udt.Method != 3)
            {
                ok = false; errMsg = "Invalid Reference Type.";
            }

            if (ok && udt.TmpCategoryCode == 0)
            {
                ok = false; errMsg = "Invalid TDS Category Code.";
            }

            if (ok && udt.Method == 1 && string.IsNullOrWhiteSpace(udt.RefNo))
            {
                ok = false; errMsg = "Invalid Ref. No.";
            }

            if (ok && udt.Method == 1)
            {
                long vchCode = _input?.TmpVchCode ?? 0;
                string refErr = string.Empty;
                if (_tdsRepo != null && !_tdsRepo.isValidNewTDSRef(
                        udt.RefNo, udt.TmpCategoryCode, vchCode, out refErr))
                {
                    ok = false; errMsg = refErr;
                }
            }

            if (ok)
            {
                if (udt.EntryDate == DateTime.MinValue)
                {
                    ok = false; errMsg = "Invalid Deduction Date ";
                }

                if (udt.Method == 1 && !validateDateInCurFY(
                        udt.EntryDate, "Deduction Date", out string depDateErr))
                {
                    ok = false; errMsg = depDateErr;
                }

                if (udt.DateOfCredit == DateTime.MinValue)
                {
                    ok = false; errMsg = "Invalid Date of Expense.";
                }

                // The expense date goes through validateDateInCurFY for every method, the
                // deduction date only for Method 1.
                if (!validateDateInCurFY(
                        udt.DateOfCredit, "Expense Date", out string creditDateErr))
                {
                    ok = false; errMsg = creditDateErr;
                }
            }

            if (!ok)
                errMsg = errMsg + " (S.N. - " + udt.SrNo + ")";

            return ok;
        }

        /// <summary>
        /// Compares every ordered pair, so the first duplicate found reports the lower S.N. first;
        /// for example, rows 2 and 5 sharing a reference give "Duplicate Ref. No. - ( S.N. 2 &amp;
        /// 5 )". A null list or one with fewer than two rows always passes.
        /// </summary>
        private bool canBeSavedCollection(List<TDSInfoDTO> rows, out string errMsg)
        {
            errMsg = string.Empty;
            if (rows == null || rows.Count < 2) return true;

            for (int i = 0; i < rows.Count; i++)
            {
                for (int j = 0; j < rows.Count; j++)
                {
                    if (i == j) continue;
                    if (compareUdt(rows[i], rows[j]))
                    {
                        errMsg = $"Duplicate Ref. No. - ( S.N. {rows[i].SrNo} & {rows[j].SrNo} )";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two entries match when payee, category and reference agree ignoring case and their
        /// Method is equal. Because gridUDT2Col gives all rows the same payee, category and method,
        /// this amounts to a case-insensitive duplicate reference, for example "R1" and "r1".
        /// </summary>
        private static bool compareUdt(TDSInfoDTO a, TDSInfoDTO b)
        {
            if (string.Equals(a.AccName ?? string.Empty, b.AccName ?? string.Empty,
                    StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.TDSCategory ?? string.Empty, b.TDSCategory ?? string.Empty,
                    StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.RefNo ?? string.Empty, b.RefNo ?? string.Empty,
                    StringComparison.OrdinalIgnoreCase)
                && a.Method == b.Method)
                return true;
            return false;
        }

        /// <summary>
        /// A row counts as blank only when the reference, both dates, the expense amount and the
        /// TDS, surcharge and cess rates and amounts are all empty or zero. SHE cess values, Method
        /// and TmpRefCode are not checked.
        /// </summary>
        private bool blankEntry(TDSDeductionRow r)
        {
            return CommonFnc.BlankStr(r.RefNo)
                && r.EntryDate == DateTime.MinValue
                && r.DateOfCredit == DateTime.MinValue
                && CommonFnc.ifZero(r.TDSRate)
                && CommonFnc.ifZero(r.TDSAmt)
                && CommonFnc.ifZero(r.SurchargeRate)
                && CommonFnc.ifZero(r.SurchargeAmt)
                && CommonFnc.ifZero(r.CessRate)
                && CommonFnc.ifZero(r.CessAmt)
                && CommonFnc.ifZero(r.VchAmt);
        }

        /// <summary>
        /// True when the row is the grid's last or the next row is blank; for example, with rows 1
        /// and 2 filled and row 3 blank, index 1 is the last entry.
        /// </summary>
        public bool lastEntry(int rowIdx)
        {
            return rowIdx + 1 >= DeductionRows.Count
                   || blankEntry(DeductionRows[rowIdx + 1]);
        }

        /// <summary>
        /// The lookup is by index, so it stays correct only because the insert and delete handlers
        /// shift _adjRefRows with the rows.
        /// </summary>
        public bool checkRowForAdjRef(int rowIdx)
        {
            return _adjRefRows.Contains(rowIdx);
        }

        /// <summary>
        /// Returns a row to the state blankEntry treats as empty, with Method 0; SrNo is left for
        /// the caller to renumber.
        /// </summary>
        private void initUdtTDSData(TDSDeductionRow r)
        {
            r.Method = 0;
            r.RefNo = string.Empty;
            r.EntryDate = DateTime.MinValue;
            r.DateOfCredit = DateTime.MinValue;
            r.TDSRate = 0;
            r.TDSAmt = 0;
            r.SurchargeRate = 0;
            r.SurchargeAmt = 0;
            r.CessRate = 0;
            r.CessAmt = 0;
            r.SHECessRate = 0;
            r.SHECessAmt = 0;
            r.VchAmt = 0;
            r.TmpRefCode = 0;
        }

        /// <summary>
        /// Applies a default category only when the expense account has one: the TDS account's
        /// category when _showDefault is set and a TDS account exists, otherwise the expense
        /// category. Returns false when nothing was set, so col2GridUDT can fall back to a stored
        /// category.
        /// </summary>
        public bool setTDSCat()
        {
            if (!CommonFnc.BlankStr(_expAcTDSCatName))
            {
                if (!CommonFnc.BlankStr(_tdsAcName) && _showDefault)
                    TDSCategory = _tdsAcTDSCatName;
                else
                    TDSCategory = _expAcTDSCatName;
                return true;
            }
            return false;
        }

        /* ---------------------------------------------------------------
         * Grid maintenance
         * --------------------------------------------------------------- */

        public void initgrdTDS()
        {
            // Rebuilds the grid from scratch with MaxRowInGrid blank rows numbered from 1,
            // discarding the previous rows. _cleaningGrid holds back the totals until the single
            // updateTotals at the end.
            _cleaningGrid = true;
            DeductionRows.Clear();
            for (int i = 0; i < MaxRowInGrid; i++)
            {
                var row = new TDSDeductionRow { SrNo = (short)(i + 1) };
                DeductionRows.Add(row);
            }
            _cleaningGrid = false;
            updateTotals();
        }

        /// <summary>
        /// Raised once for each row index that initgrdTDSAsPerAdjRef clears.
        /// </summary>
        public event EventHandler<int>? RowDisplayBlankRequested;

        /// <summary>
        /// Keeps adjusted-reference rows as they are and clears the rates and tax amounts of every
        /// other row. The reference, expense amount and dates of those rows are left unchanged.
        /// </summary>
        public void initgrdTDSAsPerAdjRef()
        {
            _cleaningGrid = true;
            for (int i = 0; i < DeductionRows.Count; i++)
            {
                if (!checkRowForAdjRef(i))
                {
                    var r = DeductionRows[i];
                    r.TDSRate = 0;
                    r.TDSAmt = 0;
                    r.SurchargeRate = 0;
                    r.SurchargeAmt = 0;
                    r.CessRate = 0;
                    r.CessAmt = 0;
                    r.SHECessRate = 0;
                    r.SHECessAmt = 0;
                    RowDisplayBlankRequested?.Invoke(this, i);
                }
            }
            _cleaningGrid = false;
            updateTotals();
        }

        /// <summary>
        /// Shifts every row below the deleted one up by one and blanks the last row, so the count
        /// stays the same. _adjRefRows drops the deleted index and moves later indexes up; for
        /// example, deleting index 2 with adjusted rows {1, 4} leaves {1, 3}.
        /// </summary>
        public void grdTDS_MyRowDeleted(int rowIdx)
        {
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;

            /* Shift rows up */
            for (int i = rowIdx; i < DeductionRows.Count - 1; i++)
            {
                copyRow(DeductionRows[i + 1], DeductionRows[i]);
                DeductionRows[i].SrNo = (short)(i + 1);
            }
            /* Blank the last row */
            initUdtTDSData(DeductionRows[DeductionRows.Count - 1]);
            _adjRefRows.Remove(rowIdx);
            for (int i = 0; i < _adjRefRows.Count; i++)
                if (_adjRefRows[i] > rowIdx) _adjRefRows[i]--;
            DeductionRows[DeductionRows.Count - 1].SrNo = (short)DeductionRows.Count;

            updateTotals();
        }

        /// <summary>
        /// Shifts rows from the insert point down by one and blanks the inserted row. Because the
        /// count is fixed, the last row's content is overwritten. Adjusted indexes at or after the
        /// insert point move down, and one pushed past the end is dropped; for example, inserting
        /// at 5 in 32 rows turns {3, 31} into {3}.
        /// </summary>
        public void grdTDS_MyRowInserted(int rowIdx)
        {
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;
            for (int i = DeductionRows.Count - 1; i > rowIdx; i--)
            {
                copyRow(DeductionRows[i - 1], DeductionRows[i]);
                DeductionRows[i].SrNo = (short)(i + 1);
            }
            initUdtTDSData(DeductionRows[rowIdx]);
            DeductionRows[rowIdx].SrNo = (short)(rowIdx + 1);
            for (int i = _adjRefRows.Count - 1; i >= 0; i--)
            {
                if (_adjRefRows[i] < rowIdx) continue;
                if (_adjRefRows[i] + 1 >= DeductionRows.Count) _adjRefRows.RemoveAt(i);
                else _adjRefRows[i]++;
            }
            updateTotals();
        }

        /// <summary>
        /// Copies every editable field but not SrNo, which the shifting callers set themselves.
        /// </summary>
        private void copyRow(TDSDeductionRow src, TDSDeductionRow dst)
        {
            dst.Method = src.Method;
            dst.RefNo = src.RefNo;
            dst.VchAmt = src.VchAmt;
            dst.EntryDate = src.EntryDate;
            dst.DateOfCredit = src.DateOfCredit;
            dst.TDSRate = src.TDSRate;
            dst.TDSAmt = src.TDSAmt;
            dst.SurchargeRate = src.SurchargeRate;
            dst.SurchargeAmt = src.SurchargeAmt;
            dst.CessRate = src.CessRate;
            dst.CessAmt = src.CessAmt;
            dst.SHECessRate = src.SHECessRate;
            dst.SHECessAmt = src.SHECessAmt;
            dst.TmpRefCode = src.TmpRefCode;
        }

        /// <summary>
        /// Appends blank rows, numbered after the existing ones, until the count reaches
        /// MaxRowInGrid; it never removes rows.
        /// </summary>
        private void ensureGridCapacity()
        {
            while (DeductionRows.Count < MaxRowInGrid)
                DeductionRows.Add(new TDSDeductionRow { SrNo = (short)(DeductionRows.Count + 1) });
        }

        /// <summary>
        /// Handles a committed cell: dispatches on the cess setting, then always turns
        /// _doCalculation off, so the next commit recalculates only after a new edit or a
        /// refNoCommit turns it back on.
        /// </summary>
        public void grdTDS_MyColEntryDone(int rowIdx, int col)
        {
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;
            var row = DeductionRows[rowIdx];

            if (CompSettings.TDSEnableSHECess)
                colEntryDoneWithSHECess(rowIdx, col, row);
            else
                colEntryDoneWithoutSHECess(rowIdx, col, row);

            _doCalculation = false;
        }

        /// <summary>
        /// Each column starts the chain at the step that depends on it, so a typed amount is kept
        /// while the later steps are recomputed: a typed TDS amount recomputes surcharge onward,
        /// and a typed cess amount only the total.
        /// </summary>
        private void colEntryDoneWithSHECess(int rowIdx, int col, TDSDeductionRow row)
        {
            switch (col)
            {
                case (int)GridColEnum.refNo:
                    refNoCommit(rowIdx, row);
                    break;
                case (int)GridColEnum.vchAmt:
                    // Existing tax amounts switch calculation off, so they are kept, unless the
                    // expense amount itself was edited, in which case _txtExpChanged switches it
                    // back on. For example, with TDS of 1000 at 2%, retyping the amount from 50000
                    // to 60000 recalculates 1200.
                    if (!CommonFnc.ifZero(row.TDSAmt) || !CommonFnc.ifZero(row.SurchargeAmt)
                        || !CommonFnc.ifZero(row.CessAmt))
                        _doCalculation = false;
                    if (_txtExpChanged) _doCalculation = true;
                    recalTDS(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.tdsRate:
                    recalTDS(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.tdsAmt:
                case (int)GridColEnum.surchargeRate:
                    recalSurcharge(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.surchargeAmt:
                case (int)GridColEnum.CessRate:
                    recalCess(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.CessAmt:
                    recalTotal(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.SHECessRate:
                    recalSHECess(rowIdx);
                    updateTotals();
                    break;
                case (int)GridColEnum.SHECessAmt:
                    recalTotal(rowIdx);
                    updateTotals();
                    break;
            }
        }

        /// <summary>
        /// Cess columns are not handled here. Totals are refreshed before recalTotal, unlike in the
        /// SHE cess variant.
        /// </summary>
        private void colEntryDoneWithoutSHECess(int rowIdx, int col, TDSDeductionRow row)
        {
            switch (col)
            {
                case (int)GridColEnum.refNo:
                    refNoCommit(rowIdx, row);
                    break;
                case (int)GridColEnum.vchAmt:
                    if (!CommonFnc.ifZero(row.TDSAmt) || !CommonFnc.ifZero(row.SurchargeAmt))
                        _doCalculation = false;
                    if (_txtExpChanged) _doCalculation = true;
                    recalTDS(rowIdx);
                    updateTotals();
                    recalTotal(rowIdx);
                    break;
                case (int)GridColEnum.tdsRate:
                    recalTDS(rowIdx);
                    updateTotals();
                    recalTotal(rowIdx);
                    break;
                case (int)GridColEnum.tdsAmt:
                case (int)GridColEnum.surchargeRate:
                    recalSurcharge(rowIdx);
                    updateTotals();
                    recalTotal(rowIdx);
                    break;
                case (int)GridColEnum.surchargeAmt:
                case (int)GridColEnum.totalTaxExCS:
                    recalTotal(rowIdx);
                    updateTotals();
                    break;
            }
        }

        /// <summary>
        /// Fills defaults for a row whose reference has just been committed: amount, dates, and
        /// either the payee's rates from the repository or zero rates under the lower-rate option.
        /// Outside the lower-rate branch, each default is applied only to values still zero or
        /// unset, so committing the same row twice does not overwrite entries.
        /// </summary>
        private void refNoCommit(int rowIdx, TDSDeductionRow row)
        {
            if (rowIdx == 0)
            {
                // The first row defaults to the expense amount when SHE cess is enabled. Otherwise
                // it takes the expense amount if an expense entry was found, else the payee
                // amount, always as a positive value; for example, a payee amount of -11800 gives
                // 11800.
                if (CommonFnc.ifZero(row.VchAmt))
                {
                    double amt = CompSettings.TDSEnableSHECess
                        ? Math.Abs(_expAcAmt)
                        : (_expAccFound ? Math.Abs(_expAcAmt) : Math.Abs(_accAmt));
                    row.VchAmt = amt;
                    _doCalculation = true;
                }
            }
            else
            {
                // Other rows get no default amount; the zero stays, and calculation is switched on
                // so that rates fetched below produce amounts once an amount is entered.
                if (CommonFnc.ifZero(row.VchAmt))
                {
                    row.VchAmt = 0;
                    _doCalculation = true;
                }
            }

            // Missing dates default to the voucher date from the input DTO.
            if (row.EntryDate == DateTime.MinValue && _input != null)
                row.EntryDate = _input.VchDate;
            if (row.DateOfCredit == DateTime.MinValue && _input != null)
                row.DateOfCredit = _input.VchDate;

            if (!LowerRateApplicable)
            {
                // Rates are fetched only for a row with no rate or amount yet, and only when a
                // repository is present and both payee and category resolve to positive codes.
                if (CommonFnc.ifZero(row.TDSRate)
                    && CommonFnc.ifZero(row.TDSAmt)
                    && CommonFnc.ifZero(row.SurchargeRate)
                    && CommonFnc.ifZero(row.SurchargeAmt))
                {
                    /* Fetch TDS details for this payee + category */
                    long accCode = MasterHelper.MasterName2CodeIfExist(_accName, Controller.Constants.MasterConstants.ACC_MAST);
                    long catCode = MasterHelper.MasterName2CodeIfExist(TDSCategory, Controller.Constants.MasterConstants.TDS_MAST);

                    if (_tdsRepo != null && accCode > 0 && catCode > 0)
                    {
                        var detail = _tdsRepo.getPayeeTDSCategroyDetails(accCode, catCode, _input?.VchDate);
                        if (detail != null)
                        {
                            var itpan = _tdsRepo.getITPANForMastercode(accCode) ?? string.Empty;
                            bool ifNotFiled = _tdsRepo.checkIfITReturnNotFiled(accCode);
                            double rate = manipulateTDSRateIfReturnNotFiled(
                                itpan, ifNotFiled,
                                detail.TDSNormalRate, detail.TDSNormalRateWithoutPAN);

                            // Rate precedence: first a pre-calculated rate from SetData1;
                            // otherwise, with no PAN, the without-PAN rate; otherwise the rate
                            // returned for the PAN and the return-filing status.
                            if (_preCalculatedTDSRate > 0)
                                row.TDSRate = _preCalculatedTDSRate;
                            else
                                row.TDSRate = CommonFnc.BlankStr(itpan)
                                    ? detail.TDSNormalRateWithoutPAN
                                    : rate;

                            row.SurchargeRate = detail.TDSRateofSurcharg;
                            // Cess rates are copied only when SHE cess is enabled, so otherwise
                            // they stay zero.
                            if (CompSettings.TDSEnableSHECess)
                            {
                                row.CessRate = detail.TDSRateofCess;
                                row.SHECessRate = detail.TDSRateofSHECess;
                            }

                            _doCalculation = true;
                            recalTDS(rowIdx);
                            updateTotals();
                        }
                    }
                }
            }
            else
            {
                // Under the lower-rate option, rows that are not adjusted and have calculation on
                // get zero rates, and recalTDS then brings their amounts to zero; for example,
                // 50000 at 0% gives 0.
                if (!checkRowForAdjRef(rowIdx) && _doCalculation)
                {
                    row.TDSRate = 0;
                    row.SurchargeRate = 0;
                    if (CompSettings.TDSEnableSHECess)
                    {
                        row.CessRate = 0;
                        row.SHECessRate = 0;
                    }
                    recalTDS(rowIdx);
                    updateTotals();
                }
            }
        }

        /// <summary>
        /// Stores parsed cell text without recalculating. A value is written only when it differs,
        /// with numbers compared through equalNums, and any change switches _doCalculation on for
        /// the following commit. Cess columns are ignored when SHE cess is disabled.
        /// </summary>
        public void grdTDS_MyGridTextChanged(int rowIdx, int col, string contents)
        {
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return;
            var row = DeductionRows[rowIdx];
            bool dirty = false;

            switch (col)
            {
                case (int)GridColEnum.SrNo:
                    if (short.TryParse(contents, out short sno)) row.SrNo = sno;
                    break;
                case (int)GridColEnum.refNo:
                    {
                        var newRef = contents ?? string.Empty;
                        // An edited reference marks the row as Method 1, the only method
                        // gridUDT2Col produces.
                        if (!string.Equals(row.RefNo ?? string.Empty, newRef, StringComparison.Ordinal))
                        {
                            row.RefNo = newRef;
                            row.Method = 1;
                            dirty = true;
                        }
                        break;
                    }
                case (int)GridColEnum.vchAmt:
                    double vAmt = CommonFnc.text2Dbl(contents);
                    if (!CommonFnc.equalNums(row.VchAmt, vAmt))
                    {
                        row.VchAmt = vAmt;
                        // Recorded so that committing this column recalculates even when tax
                        // amounts already exist.
                        _txtExpChanged = true;
                        dirty = true;
                    }
                    break;
                case (int)GridColEnum.entryDate:
                    // Blank or unparseable text stores DateTime.MinValue, which the rest of the
                    // class treats as "no date".
                    var entDate = parseDate(contents);
                    if (row.EntryDate != entDate) { row.EntryDate = entDate; dirty = true; }
                    break;
                case (int)GridColEnum.dateOfCredit:
                    var credDate = parseDate(contents);
                    if (row.DateOfCredit != credDate) { row.DateOfCredit = credDate; dirty = true; }
                    break;
                case (int)GridColEnum.tdsRate:
                    double tRate = CommonFnc.text2Dbl(contents);
                    if (!CommonFnc.equalNums(row.TDSRate, tRate)) { row.TDSRate = tRate; dirty = true; }
                    break;
                case (int)GridColEnum.tdsAmt:
                    double tAmt = CommonFnc.text2Dbl(contents);
                    if (!CommonFnc.equalNums(row.TDSAmt, tAmt)) { row.TDSAmt = tAmt; dirty = true; }
                    break;
                case (int)GridColEnum.surchargeRate:
                    double sRate = CommonFnc.text2Dbl(contents);
                    if (!CommonFnc.equalNums(row.SurchargeRate, sRate)) { row.SurchargeRate = sRate; dirty = true; }
                    break;
                case (int)GridColEnum.surchargeAmt:
                    double sAmt = CommonFnc.text2Dbl(contents);
                    if (!CommonFnc.equalNums(row.SurchargeAmt, sAmt)) { row.SurchargeAmt = sAmt; dirty = true; }
                    break;
                case (int)GridColEnum.CessRate:
                    if (CompSettings.TDSEnableSHECess)
                    {
                        double cRate = CommonFnc.text2Dbl(contents);
                        if (!CommonFnc.equalNums(row.CessRate, cRate)) { row.CessRate = cRate; dirty = true; }
                    }
                    break;
                case (int)GridColEnum.CessAmt:
                    if (CompSettings.TDSEnableSHECess)
                    {
                        double cAmt = CommonFnc.text2Dbl(contents);
                        if (!CommonFnc.equalNums(row.CessAmt, cAmt)) { row.CessAmt = cAmt; dirty = true; }
                    }
                    break;
                case (int)GridColEnum.SHECessRate:
                    if (CompSettings.TDSEnableSHECess)
                    {
                        double sheRate = CommonFnc.text2Dbl(contents);
                        if (!CommonFnc.equalNums(row.SHECessRate, sheRate)) { row.SHECessRate = sheRate; dirty = true; }
                    }
                    break;
                case (int)GridColEnum.SHECessAmt:
                    if (CompSettings.TDSEnableSHECess)
                    {
                        double sheAmt = CommonFnc.text2Dbl(contents);
                        if (!CommonFnc.equalNums(row.SHECessAmt, sheAmt)) { row.SHECessAmt = sheAmt; dirty = true; }
                    }
                    break;
            }

            if (dirty) _doCalculation = true;
        }

        /// <summary>
        /// Adjusted-reference rows are locked in every column. With zero-amount references the TDS
        /// amount column is locked, and the total tax column is never editable.
        /// </summary>
        public bool grdTDS_MyCanEditCol(int rowIdx, int col, out string errMsg)
        {
            errMsg = string.Empty;
            if (checkRowForAdjRef(rowIdx))
            {
                errMsg = "Reference has already been adjusted";
                return false;
            }
            if (col == (int)GridColEnum.tdsAmt && _zeroAmtRefs)
            {
                errMsg = "You cannot change the TDS amount as you chose to create 'Zero' amount reference.";
                return false;
            }
            if (col == (int)GridColEnum.totalTax)
            {
                errMsg = "Total Tax cannot be changed.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when the caller should programmatically Ok the dialog after a cell
        /// exit — the deducted tax equals the amount against the tax account AND the focused
        /// column is one of the last amount columns of the last filled row.
        /// </summary>
        public bool shouldAutoTabToOk(int rowIdx, int col)
        {
            // _tdsNettAmtDeducted reflects the last updateTotals. The comparison is signed:
            // SetData keeps the TDS entry's sign in _tdsNettAmt, while SetData1 stores its
            // absolute value.
            if (!CommonFnc.equalNums(_tdsNettAmtDeducted, _tdsNettAmt)) return false;
            if (!lastEntry(rowIdx)) return false;
            if (CompSettings.TDSEnableSHECess)
                return col == (int)GridColEnum.totalTax
                    || col == (int)GridColEnum.SHECessAmt;
            else
                return col == (int)GridColEnum.surchargeAmt
                    || col == (int)GridColEnum.CessAmt
                    || col == (int)GridColEnum.totalTaxExCS;
        }

        /// <summary>
        /// Checks only the reference and the two date columns. Blank text passes, and so does text
        /// that does not parse as a date, leaving validEntry to reject the stored MinValue on Ok.
        /// Without a repository, any reference passes.
        /// </summary>
        public bool grdTDS_ValidateCol(int rowIdx, int col, string? currentText, out string errMsg)
        {
            errMsg = string.Empty;
            if (col == (int)GridColEnum.refNo)
            {
                if (CommonFnc.BlankStr(currentText)) return true;
                long catCode = MasterHelper.MasterName2CodeIfExist(TDSCategory, Controller.Constants.MasterConstants.TDS_MAST);
                long vchCode = _input?.TmpVchCode ?? 0;
                if (_tdsRepo != null)
                    return _tdsRepo.isValidNewTDSRef(currentText!, catCode, vchCode, out errMsg);
            }
            else if (col == (int)GridColEnum.entryDate || col == (int)GridColEnum.dateOfCredit)
            {
                if (CommonFnc.BlankStr(currentText)) return true;
                var d = parseDate(currentText);
                if (d == DateTime.MinValue) return true;
                string dateType = col == (int)GridColEnum.entryDate ? "Deduction Date" : "Date of Credit";
                return validateDateInCurFY(d, dateType, out errMsg);
            }
            return true;
        }

        /// <summary>
        /// Resolves the category to a master code and fails when the code is 0, naming the TDS
        /// account in the message. With fillGrid false it stops after that check, having already
        /// switched calculation off. Otherwise it commits a default first row and loads the
        /// previous TDS vouchers.
        /// </summary>
        public bool validateTDSCategory(out string errMsg, bool fillGrid = true)
        {
            errMsg = string.Empty;
            _doCalculation = false;
            var captionType = CompSettings.TDSCaption;

            long catCode = MasterHelper.MasterName2CodeIfExist(TDSCategory, Controller.Constants.MasterConstants.TDS_MAST);

            if (catCode == 0)
            {
                errMsg = "Invalid " + captionType + " Category for Account - " + _tdsAcName;
                return false;
            }

            if (!fillGrid) return true;

            if (DeductionRows.Count > 0)
            {
                var r0 = DeductionRows[0];
                if (CommonFnc.BlankStr(r0.RefNo))
                {
                    // A blank first row takes the voucher number as its reference and is
                    // committed, which fills its amount, dates and rates.
                    r0.RefNo = _input?.VchNo ?? string.Empty;
                    r0.Method = 1;
                    refNoCommit(0, r0);
                }
            }

            // Previous vouchers go into rows 2 onward, and the grid grows to one more than their
            // count when needed; for example, 40 vouchers make 41 rows. Each row gets the absolute
            // amount, the date and the trimmed reference and is committed with calculation on.
            // Totals are refreshed once after the loop.
            if (_prevTDSVchsCol != null && _prevTDSVchsCol.Count > 0)
            {
                if (_prevTDSVchsCol.Count + 1 > MaxRowInGrid)
                {
                    MaxRowInGrid = _prevTDSVchsCol.Count + 1;
                    ensureGridCapacity();
                    GridCapacityChanged?.Invoke(this, MaxRowInGrid);
                }

                _cleaningGrid = true;
                try
                {
                    for (int i = 0; i < _prevTDSVchsCol.Count; i++)
                    {
                        var r = _prevTDSVchsCol[i];
                        int idx = i + 1;
                        if (idx >= DeductionRows.Count) break;
                        var row = DeductionRows[idx];
                        row.VchAmt = Math.Abs(r.D1);
                        row.DateOfCredit = r.Date1;
                        row.RefNo = (r.S1 ?? string.Empty).Trim();
                        row.Method = 1;
                        _doCalculation = true;
                        refNoCommit(idx, row);
                    }
                }
                finally
                {
                    _cleaningGrid = false;
                }
                updateTotals();
            }

            /* Calculation stays on only when the category differs from the last validated one. */
            _doCalculation = !string.Equals(TDSCategory ?? string.Empty,
                                            _lastValidatedTDSCategory ?? string.Empty,
                                            StringComparison.OrdinalIgnoreCase);
            // Stored so that validating the same category again, compared ignoring case (for
            // example "Contract" and then "CONTRACT"), leaves calculation off.
            _lastValidatedTDSCategory = TDSCategory ?? string.Empty;

            return true;
        }

        /// <summary>
        /// Delegates to CommonFunctions.ValidDateInCurFY; callers in this class pass "Deduction
        /// Date", "Expense Date" or "Date of Credit" as dateTypeStr.
        /// </summary>
        public bool validateDateInCurFY(DateTime date, string dateTypeStr, out string errMsg)
        {
            return CommonFunctions.ValidDateInCurFY(date, dateTypeStr, out errMsg);
        }

        /// <summary>
        /// Checks one row's reference against the current category and voucher code; an index out
        /// of range or a missing repository counts as valid.
        /// </summary>
        public bool validateRefNo(int rowIdx, out string errMsg)
        {
            errMsg = string.Empty;
            if (rowIdx < 0 || rowIdx >= DeductionRows.Count) return true;

            long catCode = MasterHelper.MasterName2CodeIfExist(TDSCategory, Controller.Constants.MasterConstants.TDS_MAST);
            long vchCode = _input?.TmpVchCode ?? 0;
            return _tdsRepo == null || _tdsRepo.isValidNewTDSRef(
                DeductionRows[rowIdx].RefNo, catCode, vchCode, out errMsg);
        }

        /* ---------------------------------------------------------------
         * Commands (saveRec / quitRec)
         * --------------------------------------------------------------- */
        private void saveRec()
        {
			// With TDS applicable, these checks run in order and stop at the first one that fails
			// or that the user declines. They are: a non-blank category, a known category code,
			// grid conversion, a confirmation when no rows exist, and, unless advance TDS is set,
			// a confirmation when the deducted total differs from the TDS account amount. Only
			// after all of them are the details written.
			if (TDSApplicable)
        {
            if (CommonFnc.BlankStr(TDSCategory))
            {
                PopupService.Instance.ShowWarning("Validation", "Invalid " + CompSettings.TDSCaption + " Category.");
                return;
            }

            if (!validateTDSCategory(out string catErr, fillGrid: false))
            {
                PopupService.Instance.ShowWarning("Validation", catErr);
                return;
            }
            // Written before the grid is converted, so a later validation failure still leaves
            // this flag updated in the DTO.
            if (_input != null)
                _input.TDSApplicable = TDSApplicable;

            if (!gridUDT2Col(out List<TDSInfoDTO> col, out string gridErr))
            {
                PopupService.Instance.ShowWarning("Validation", gridErr);
                return;
            }

            if (col.Count == 0)
            {
                if (!PopupService.Instance.AskYesNo("No New Reference is created. Would you like to continue ?", "No Reference created"))
                    return;
            }

            if (!_advanceTDS)
            {
                // Compares absolute values, using _tdsNettAmtDeducted from the last updateTotals;
                // for example, 1200 deducted against a TDS account amount of -1000 asks the user.
                if (col.Count != 0 && !CommonFnc.equalNums(Math.Abs(_tdsNettAmtDeducted), Math.Abs(_tdsNettAmt)))
                {
                    string msg =
                        "Total Tax Amount is Rs." + CommonFnc.formatNum(_tdsNettAmtDeducted, 16, 2, true, false) +
                        " whereas Amt. against '" + _tdsAcName + "' is Rs." +
                        CommonFnc.formatNum(_tdsNettAmt, 16, 2, true, false) + ". Would you like to continue ?";
                    if (!PopupService.Instance.AskYesNo(msg, "Difference in Amounts"))
                        return;
                }
            }

            if (_input != null)
                _input.TDSDets = col;

            string captionType = CompSettings.TDSCaption;
            int decimal_ = CompSettings.CurDecimal;
            // Narration of the total, the total minus the deducted tax, and the deducted tax; for
            // example, 50000 with 1000 deducted gives 50000, 49000 and 1000, formatted with the
            // company's currency decimals.
            NarrStr =
                "Total Amt. - " + CommonFnc.formatNum(_vchAmt, 16, decimal_, false, false) +
                " ; Amt. Credited - " + CommonFnc.formatNum(_vchAmt - _tdsNettAmtDeducted, 16, decimal_, false, false) +
                "  ; " + captionType + " Deducted - " + CommonFnc.formatNum(_tdsNettAmtDeducted, 16, decimal_, false, false);

            Done = true;
            fireClose();
        }
        else
        {
            // When TDS is not applicable, Ok needs no checks and stores an empty details list, so
            // any grid content is not saved.
            if (_input != null)
            {
                _input.TDSApplicable = TDSApplicable;
                _input.TDSDets = new List<TDSInfoDTO>();
            }
            Done = true;
            fireClose();
        }
        }

        /// <summary>
        /// Closes without writing anything to the input DTO.
        /// </summary>
        private void quitRec()
        {
            Done = false;
            fireClose();
        }

        /// <summary>
        /// Raises both events with empty arguments, RequestClose first.
        /// </summary>
        private void fireClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }


        /* ---------------------------------------------------------------
         * Static helpers
         * --------------------------------------------------------------- */

        private static string formatAmt(double value)
            => CommonFnc.formatNum(value, 16, CompSettings.CurDecimal, false, false);


        /// <summary>
        /// DateTime.TryParse here uses the current culture. Blank or unparseable text gives
        /// DateTime.MinValue, which this class uses to mean "no date".
        /// </summary>
        private static DateTime parseDate(string? s)
        {
            if (CommonFnc.BlankStr(s)) return DateTime.MinValue;
            if (DateTime.TryParse(s, out DateTime dt)) return dt;
            return DateTime.MinValue;
        }

        /* ---------------------------------------------------------------
         * IDataErrorInfo
         * --------------------------------------------------------------- */
  
        public string Error => null;

        /// <summary>
        /// Validates only three header properties: a blank category while TDS applies, a reason
        /// longer than 20 characters and a certificate number longer than 10. A null result means
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(TDSCategory):
                        if (TDSApplicable && CommonFnc.BlankStr(TDSCategory))
                            return "Please select TDS Category";
                        break;
                    case nameof(ReasonForLowerNonDeduction):
                        if (!CommonFnc.BlankStr(ReasonForLowerNonDeduction) && ReasonForLowerNonDeduction.Length > 20)
                            return "Maximum 20 characters allowed";
                        break;
                    case nameof(CertificateNo):
                        if (!CommonFnc.BlankStr(CertificateNo) && CertificateNo.Length > 10)
                            return "Maximum 10 characters allowed";
                        break;
                }
                return null;
            }
        }

        /* ---------------------------------------------------------------
         * INotifyPropertyChanged helper
         * --------------------------------------------------------------- */

        protected void onPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


        /// <summary>
        /// One grid row. The four amount setters also report TotalTax as changed because it is
        /// computed from them; the rate setters raise only their own change, and TmpRefCode raises
        /// none.
        /// </summary>
        public class TDSDeductionRow : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler? PropertyChanged;

            private short _srNo;
            public short SrNo
            {
                get => _srNo;
                set { _srNo = value; onPropertyChanged(); }
            }

            private short _method;
            public short Method
            {
                get => _method;
                set { _method = value; onPropertyChanged(); }
            }

            private string _refNo = string.Empty;
            public string RefNo
            {
                get => _refNo;
                set { _refNo = value; onPropertyChanged(); }
            }

            private double _vchAmt;
            public double VchAmt
            {
                get => _vchAmt;
                set { _vchAmt = value; onPropertyChanged(); }
            }

            private DateTime _entryDate;
            public DateTime EntryDate
            {
                get => _entryDate;
                set { _entryDate = value; onPropertyChanged(); }
            }

            private DateTime _dateOfCredit;
            public DateTime DateOfCredit
            {
                get => _dateOfCredit;
                set { _dateOfCredit = value; onPropertyChanged(); }
            }

            private double _tdsRate;
            public double TDSRate
            {
                get => _tdsRate;
                set { _tdsRate = value; onPropertyChanged(); }
            }

            private double _tdsAmt;
            public double TDSAmt
            {
                get => _tdsAmt;
                set { _tdsAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTax)); }
            }

            private double _surchargeRate;
            public double SurchargeRate
            {
                get => _surchargeRate;
                set { _surchargeRate = value; onPropertyChanged(); }
            }

            private double _surchargeAmt;
            public double SurchargeAmt
            {
                get => _surchargeAmt;
                set { _surchargeAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTax)); }
            }

            private double _cessRate;
            public double CessRate
            {
                get => _cessRate;
                set { _cessRate = value; onPropertyChanged(); }
            }

            private double _cessAmt;
            public double CessAmt
            {
                get => _cessAmt;
                set { _cessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTax)); }
            }

            private double _sheCessRate;
            public double SHECessRate
            {
                get => _sheCessRate;
                set { _sheCessRate = value; onPropertyChanged(); }
            }

            private double _sheCessAmt;
            public double SHECessAmt
            {
                get => _sheCessAmt;
                set { _sheCessAmt = value; onPropertyChanged(); onPropertyChanged(nameof(TotalTax)); }
            }

            public long TmpRefCode { get; set; }

            /// <summary>
            /// Computed on each read from the stored amounts, including cess only when the company
            /// setting enables SHE cess. For example, TDS 1000, surcharge 100, cess 44 and SHE cess
            /// 22 give 1166 with SHE cess enabled and 1100 without.
            /// </summary>
            public double TotalTax
            {
                get
                {
                    double total = _tdsAmt + _surchargeAmt;
                    if (CompSettings.TDSEnableSHECess) total += _cessAmt + _sheCessAmt;
                    return total;
                }
            }

            protected void onPropertyChanged([CallerMemberName] string? name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
