/*
 * Backs a grid dialog where the user reverses TDS against earlier pending references. SetData
 * loads a voucher's account lines and existing TDS details, works out the voucher and tax totals,
 * fills the 32-row grid and builds the pending-reference list. The view then calls
 * gridTextChanged, gridColEntryDone, canEditCol and the validate methods as cells are edited, and
 * these share row state, the `_pendingRefs` list and a few edit flags. On OK, saveRec turns the
 * grid into TDSInfoDTO rows, checks them against the references and the voucher's tax total,
 * writes them into the input DTO and raises the close events.
 */
#nullable disable warnings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Controller;
using Controller.Helpers;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class frmTDSReversalViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose; 
        public event EventHandler CloseRequested;
        public event EventHandler PendingRefsChanged;
        /// <summary>
        /// Fixed grid size: the grid always holds this many rows, blank or filled, and rows are
        /// never added or removed, only cleared and shifted.
        /// </summary>
        public const int MAX_ROW_INGRID = 32;

        /// <summary>
        /// Either dependency may be null when the parameterless constructor cannot resolve it;
        /// every use in this class checks for null first, so lookups and repository checks are then
        /// skipped.
        /// </summary>
        private readonly ITDSRepository _tdsRepo;
        private readonly ITDSService _tdsSvc;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ObservableCollection<string> TDSCategoryList { get; set; }
        public ObservableCollection<ReversalRow> ReversalRows { get; set; }

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        public bool Done { get; private set; }

        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; onPropertyChanged(nameof(IsPopupMode)); onPropertyChanged(nameof(ShowTopBar)); }
        }

        public bool ShowTopBar => !IsPopupMode;

        private TDSReversalInputDTO _input;
        private short _inputMode;

        /// <summary>
        /// Gross party amount from the voucher, or the 194Q amount when one is given; used to
        /// default the reversed expense amount.
        /// </summary>
        private double _vchAmt;
        /// <summary>
        /// Sum of the absolute TDS, surcharge, E. cess and SHE cess liability lines in the voucher;
        /// the reversal total must match it when saving.
        /// </summary>
        private double _tdsNettAmt;
        private double _tdsNettAmtDeducted;
        private double _nettExpAmt;
        /// <summary>
        /// Signed amount of the TDS-applicable expense line; when non-zero it replaces `_vchAmt` as
        /// the default reversed amount.
        /// </summary>
        private double _expAcAmt;

        /// <summary>
        /// Set while rows are rebuilt or loaded so the TDSCategory setter does not reset the grid
        /// and updateTotals skips half-filled rows.
        /// </summary>
        private bool _cleaningGrid;
        private bool _doCalculation;
        /// <summary>
        /// Set by gridTextChanged when column 2 gets a different value, so gridColEntryDone knows
        /// to recompute the row's taxes.
        /// </summary>
        private bool _expAmtChanged;
        private bool _taxAmtManuallyEdited;
        /// <summary>
        /// Scratch results of updateTotalAmts for one row, copied into the row by gridColEntryDone.
        /// </summary>
        private double _mTDSAmt;
        private double _mSurAmt;
        private double _mCessAmt;
        private double _mSHECessAmt;
        private bool _isReversalEnabled;
        private string _tdsCategory;
        private string _accName = string.Empty;
        private string _expAcTDSCatName = string.Empty;
        private string _tdsCatInTDSAcc = string.Empty;
        private double _totalExpAmtReversed;
        private double _totalTDSAmt;
        private double _totalSurAmt;
        private double _totalCessAmt;
        private double _totalSHECessAmt;
        private double _totalTotalTax;
        /// <summary>
        /// References the user may pick from: this voucher's own references plus open ones from the
        /// database for the same category and party.
        /// </summary>
        private readonly List<TDSInfoDTO> _pendingRefs = new List<TDSInfoDTO>();
        /// <summary>
        /// Grid indexes of rows whose reference is already adjusted elsewhere; these rows are
        /// locked in mode 2 and skip row validation.
        /// </summary>
        private readonly List<int> _adjRefRows = new List<int>();

        public string HeaderCaption { get; private set; } = string.Empty;
        public string LblReversalText { get; private set; }
        public string LblCategoryText { get; private set; }
        public string LblWarningText { get; private set; }
        /// <summary>
        /// Resolves both dependencies from the service registry, and any resolution failure yields
        /// null rather than an exception.
        /// </summary>
        public frmTDSReversalViewModel()
            : this(resolveTdsRepo(), resolveTdsService()) { }

        public frmTDSReversalViewModel(ITDSRepository tdsRepo, ITDSService tdsSvc)
        {
            _tdsRepo = tdsRepo;
            _tdsSvc = tdsSvc;

            string tdsCaption = CompSettings.TDSCaption;

            // The back arrow in the top bar runs the same quit path as the Quit button, so it
            // closes with Done false.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText          = tdsCaption + " Reversal",
                    UsedForListing     = false,
                    StarSource         = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand( _ => quitRec() ),
                }
            };

            TDSCategoryList = new ObservableCollection<string>();
            ReversalRows = new ObservableCollection<ReversalRow>();

            // Fills the grid with blank numbered rows before any data arrives, so the bound grid
            // always shows the full row count.
            initgrdTDS();

            OkCommand = new RelayCommand(_ => saveRec());
            QuitCommand = new RelayCommand(_ => quitRec());
            IsReversalEnabled = false;
            Done = false;

            LblReversalText = tdsCaption + " Reversal";
            LblCategoryText = tdsCaption + " Category";
            LblWarningText = "(All Values must be Rounded off as required in " + tdsCaption + " return.)";
        }

        private static ITDSRepository resolveTdsRepo()
        {
            try { return ServiceRegistry.Resolve<ITDSRepository>(); } catch { return null; }
        }

        private static ITDSService resolveTdsService()
        {
            try { return ServiceRegistry.Resolve<ITDSService>(); } catch { return null; }
        }

        /// <summary>
        /// Rebuilds all rows as blank with serial numbers 1 to 32; totals are refreshed only after
        /// the flag is cleared, since updateTotals returns early while it is set.
        /// </summary>
        private void initgrdTDS()
        {
            _cleaningGrid = true;
            ReversalRows.Clear();
            for (int i = 0; i < MAX_ROW_INGRID; i++)
            {
                ReversalRows.Add(new ReversalRow { SrNo = (short)(i + 1) });
            }
            _cleaningGrid = false;
            updateTotals();
        }

        /// <summary>
        /// Order matters here: the account scan sets the category candidates and `_accName`,
        /// col2GridUDT then sets TDSCategory, and updatePendingRefs needs both of those, since it
        /// returns early with no category and filters by party name. A null input leaves the
        /// previous state untouched.
        /// </summary>
        public void SetData(TDSReversalInputDTO data, short inputMode)
        {
            if (data == null) return;

            _input = data;
            _inputMode = inputMode;

            // calculate variables from accEntries 
            _vchAmt = 0;
            _tdsNettAmt = 0;
            _tdsNettAmtDeducted = 0;
            _nettExpAmt = 0;
            _expAcAmt = 0;
            _expAcTDSCatName = string.Empty;
            _tdsCatInTDSAcc = string.Empty;
            _accName = string.Empty;
            _doCalculation = false;
            _expAmtChanged = false;
            _pendingRefs.Clear();
            _adjRefRows.Clear();
            Done = false;

            bool partyfound = false;

            // Only the first TDS-applicable party or loan account supplies the party name and
            // voucher amount; later matches are ignored. For the expense account, the last
            // matching line wins.
            foreach (var acc in data.AccEntries)
            {
                AccountDTO tmpAcc = acc.TmpAccMast;
                if (tmpAcc is null) continue;

                if (!partyfound
                    && MasterHelper.ifPartyLoan(tmpAcc.tmpParentGrpCode)
                    && tmpAcc.TDSApplicable)
                {
                    _accName = acc.AccountName;
                    _vchAmt = Math.Abs(acc.AmtMainCur);
                    partyfound = true;
                }

                // The four tax account types all add to one net tax figure; for example liability
                // 1000 plus surcharge 100 gives 1100. Only the TDS liability line supplies a
                // category.
                if (tmpAcc.TaxType == (short)TDSTaxType.ttTDSLiability)
                {
                    _tdsNettAmt += Math.Abs(acc.AmtMainCur);
                    _tdsCatInTDSAcc = tmpAcc.TDSCatName ?? string.Empty;
                }
                if (tmpAcc.TaxType == (short)TDSTaxType.nttDeductSurcharge)
                {
                    _tdsNettAmt += Math.Abs(acc.AmtMainCur);
                }
                if (tmpAcc.TaxType == (short)TDSTaxType.nttDeductECess)
                {
                    _tdsNettAmt += Math.Abs(acc.AmtMainCur);
                }
                if (tmpAcc.TaxType == (short)TDSTaxType.nttDeductSHECess)
                {
                    _tdsNettAmt += Math.Abs(acc.AmtMainCur);
                }

                if (MasterHelper.ifExpense(tmpAcc.tmpCode) && tmpAcc.TDSApplicable)
                {
                    _expAcAmt = acc.AmtMainCur;
                    _expAcTDSCatName = tmpAcc.TDSCatName ?? string.Empty;
                }

            }

            // A category on the TDS liability account takes priority over the expense account's
            // category, and either one locks the category selector.
            if (!CommonFnc.BlankStr(_tdsCatInTDSAcc))
                _expAcTDSCatName = _tdsCatInTDSAcc;

            // A non-zero 194Q amount becomes the voucher amount and zeroes the expense amount, so
            // row defaults come from `_vchAmt` instead.
            if (!CommonFnc.ifZero(data.M194QAmt))
            {
                _vchAmt = data.M194QAmt;
                _expAcAmt = 0;
            }

            string caption = CompSettings.TDSCaption;
            HeaderCaption = caption + " Reversal";
            onPropertyChanged(nameof(HeaderCaption));

            _pendingRefs.Clear();
            col2GridUDT(data.TDSDets);

            updatePendingRefs();
            updateTotals();

        }

        public TDSReversalInputDTO GetData()
        {
            return _input;
        }

        /// <summary>
        /// Besides raising its own change, it re-raises TDSCategory so the category's validation
        /// message is re-evaluated, and asks WPF to requery command states.
        /// </summary>
        public bool IsReversalEnabled
        {
            get => _isReversalEnabled;
            set
            {
                _isReversalEnabled = value;
                onPropertyChanged(nameof(IsReversalEnabled));
                onPropertyChanged(nameof(TDSCategory));
                CommandManager.InvalidateRequerySuggested();

            }
        }

        /// <summary>
        /// A real category change outside loading clears the grid and rebuilds the pending list,
        /// because rows and references chosen for the old category no longer apply. The comparison
        /// ignores case, so "abc" to "ABC" keeps the rows.
        /// </summary>
        public string TDSCategory
        {
            get => _tdsCategory;
            set
            {
                string old = _tdsCategory;
                _tdsCategory = value;
                onPropertyChanged(nameof(TDSCategory));
                CommandManager.InvalidateRequerySuggested();


                if (!_cleaningGrid && !string.Equals(old, value, StringComparison.OrdinalIgnoreCase))
                {
                    _doCalculation = true;
                    initgrdTDS();
                    updatePendingRefs();
                    updateTotals();
                }
            }
        }

        /// <summary>
        /// True when the voucher's expense or TDS liability account already gave a category, in
        /// which case the view can lock the selector.
        /// </summary>
        public bool IsCategoryLocked => !CommonFnc.BlankStr(_expAcTDSCatName);


        public bool IsSHECessEnabled => CompSettings.TDSEnableSHECess;

        public double TotalExpAmtReversed
        {
            get => _totalExpAmtReversed;
            set { _totalExpAmtReversed = value; onPropertyChanged(nameof(TotalExpAmtReversed)); }
        }
        public double TotalTDSAmt
        {
            get => _totalTDSAmt;
            set { _totalTDSAmt = value; onPropertyChanged(nameof(TotalTDSAmt)); }
        }
        public double TotalSurAmt
        {
            get => _totalSurAmt;
            set { _totalSurAmt = value; onPropertyChanged(nameof(TotalSurAmt)); }
        }
        public double TotalCessAmt
        {
            get => _totalCessAmt;
            set { _totalCessAmt = value; onPropertyChanged(nameof(TotalCessAmt)); }
        }
        public double TotalSHECessAmt
        {
            get => _totalSHECessAmt;
            set { _totalSHECessAmt = value; onPropertyChanged(nameof(TotalSHECessAmt)); }
        }
        public double TotalTotalTax
        {
            get => _totalTotalTax;
            set { _totalTotalTax = value; onPropertyChanged(nameof(TotalTotalTax)); }
        }
        // Build helpers
        public void updateTotals()
        {
            if (_cleaningGrid) return;

            double totalExp = 0, totalTds = 0, totalSur = 0, totalCess = 0, totalShe = 0, totalTax = 0;
            bool enableShe = CompSettings.TDSEnableSHECess;

            foreach (var row in ReversalRows)
            {
                if (!row.IsBlank())
                {
                    totalExp += Math.Abs(row.ExpAmtReversed);
                    totalTds += Math.Abs(row.TDSAmt);
                    totalSur += Math.Abs(row.SurAmt);
                    if (enableShe)
                    {
                        totalCess += Math.Abs(row.CessAmt);
                        totalShe += Math.Abs(row.SHECessAmt);
                        totalTax += Math.Abs(row.TDSAmt) + Math.Abs(row.SurAmt) + Math.Abs(row.CessAmt) + Math.Abs(row.SHECessAmt);
                    }
                    else
                    {
                        totalTax += Math.Abs(row.TDSAmt) + Math.Abs(row.SurAmt);
                    }
                }
            }

            // Keeps the totals in fields as well as in the bound properties.
            _tdsNettAmtDeducted = totalTax;
            _nettExpAmt = totalExp;

            TotalExpAmtReversed = totalExp;
            TotalTDSAmt = totalTds;
            TotalSurAmt = totalSur;
            TotalCessAmt = totalCess;
            TotalSHECessAmt = totalShe;
            TotalTotalTax = totalTax;

        }

        public void recomputeTotals()
        {
            updateTotals();
        }

        /// <summary>
        /// Rebuilds the pick list from scratch. For each of this voucher's New references in the
        /// current category, the stored balance is increased by this voucher's own amounts, so a
        /// reference this voucher already used shows what it can take again. For example, a balance
        /// of 400 plus 600 already used here gives 1000. Old references are added as they stand.
        /// </summary>
        private void updatePendingRefs()
        {
            _pendingRefs.Clear();

            if (_input == null || CommonFnc.BlankStr(TDSCategory)) return;

            foreach (TDSInfoDTO item in _input.TDSDets)
            {
                if ((item.Method == (short)TDSRefMethod.tdsNew ||
                     item.Method == (short)TDSRefMethod.tdsOld) &&
                    string.Equals(item.TDSCategory ?? "", TDSCategory ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    if (item.Method == (short)TDSRefMethod.tdsNew && _tdsRepo != null)
                    {
                        var balance = _tdsRepo.getTDSRefBalanceAmount(item.TmpRefCode);
                        _pendingRefs.Add(new TDSInfoDTO
                        {
                            RefNo = item.RefNo,
                            TmpRefCode = item.TmpRefCode,
                            TDSCategory = item.TDSCategory,
                            DateOfCredit = item.DateOfCredit,
                            EntryDate = item.EntryDate,
                            AccName = item.AccName,
                            TDSRate = item.TDSRate,
                            SurchargeRate = item.SurchargeRate,
                            CessRate = item.CessRate,
                            SHECessRate = item.SHECessRate,
                            Method = item.Method,

                            VchAmt = balance.VchAmt + item.VchAmt,
                            TdsAmt = balance.TdsAmt + Math.Abs(item.TdsAmt),
                            SurchargeAmt = balance.SurchargeAmt + Math.Abs(item.SurchargeAmt),
                            CessAmt = balance.CessAmt + Math.Abs(item.CessAmt),
                            SHECessAmt = balance.SHECessAmt + Math.Abs(item.SHECessAmt)
                        });
                    }
                    else
                    {
                        _pendingRefs.Add(item);
                    }
                }
            }

            // Names that do not match a master are passed on as the returned code, which the
            // repository then uses to find open references for this category and party.
            long tmpCatCode = MasterHelper.masterName2CodeIfExist((TDSCategory ?? "").Trim(), (short)Tables.tmpTDS);
            long tmpAccCode = MasterHelper.masterName2CodeIfExist((_accName ?? "").Trim(), (short)Tables.tmpAC);

            var fromDB = _tdsRepo
                ?.getTDSPendingRef(tmpCatCode, tmpAccCode)
                ?? new List<TDSInfoDTO>();

            // Drops database references from this same voucher and any reference already listed
            // from the voucher's own details, so nothing appears twice.
            fromDB.RemoveAll(r => r.VchCode == _input.TmpVchCode);
            fromDB.RemoveAll(r => _pendingRefs.Any(p => p.TmpRefCode == r.TmpRefCode));

            foreach (TDSInfoDTO r in fromDB)
            {
                // References whose remaining balance is zero are left out; without a repository
                // every database row would be kept, but then the list is empty anyway.
                if (_tdsRepo == null || !_tdsRepo.ifNewTDSRefHasZeroBalance(r.TmpRefCode, true))
                    _pendingRefs.Add(r);
            }

            PendingRefsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds fixed-width display lines for the reference drop-down of one row: ref no padded
        /// to 25, then voucher amount (17), credit date (16), TDS, surcharge and total tax (14
        /// each). A reference already picked as New in any earlier row is left out, so a ref used
        /// in row 1 is not offered again from row 2 onward. Later rows are not checked.
        /// </summary>
        public List<string> getPopulatedRefList(int currentRow)
        {
            List<string> output = new List<string>();

            int decimalPoint = CompSettings.CurDecimal;
            bool enableShe = CompSettings.TDSEnableSHECess;

            foreach (TDSInfoDTO r in _pendingRefs)
            {
                // Skip refs already selected in an earlier row
                bool alreadyUsed = false;
                for (int i = 0; i < currentRow && i < ReversalRows.Count; i++)
                {
                    if (ReversalRows[i].Method == (short)TDSRefMethod.tdsNew &&
                        string.Equals(ReversalRows[i].RefNo?.Trim(),
                                      r.RefNo?.Trim(),
                                      StringComparison.OrdinalIgnoreCase))
                    {
                        alreadyUsed = true;
                        break;
                    }
                }

                if (alreadyUsed) continue;

                if (_tdsRepo != null && _tdsRepo.ifNewTDSRefAdjudted(r.TmpRefCode)) continue;

                double tdsAmtAbs = Math.Abs(r.TdsAmt);
                double surAmtAbs = Math.Abs(r.SurchargeAmt);
                double eCessAmtAbs = enableShe ? Math.Abs(r.CessAmt) : 0;
                double sheAmtAbs = enableShe ? Math.Abs(r.SHECessAmt) : 0;
                // The total adds the cess amounts only when SHE cess is enabled, while the line
                // shows TDS and surcharge on their own columns and never cess.
                double totalAmtAbs = tdsAmtAbs + surAmtAbs + eCessAmtAbs + sheAmtAbs;

                string display = CommonFnc.PadRight((r.RefNo ?? "").Trim(), 25);
                display += CommonFnc.formatNum(r.VchAmt, 17, decimalPoint, true, true);
                display += CommonFnc.formatDate(r.DateOfCredit, true).PadLeft(16);
                display += CommonFnc.formatNum(tdsAmtAbs, 14, decimalPoint, true, true);
                display += CommonFnc.formatNum(surAmtAbs, 14, decimalPoint, true, true);
                display += CommonFnc.formatNum(totalAmtAbs, 14, decimalPoint, true, true);

                output.Add(display);
            }

            return output;
        }

        /// <summary>
        /// Called on each cell edit to store raw text in the row. Column numbers run from 1 for Ref
        /// No to 7 for SHE cess; lookups and tax recalculation wait for gridColEntryDone.
        /// Out-of-range rows are ignored.
        /// </summary>
        public void gridTextChanged(int rowIdx, int col, string contents)
        {
            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return;

            ReversalRow row = ReversalRows[rowIdx];
            bool enableShe = Controller.Constants.CompSettings.TDSEnableSHECess;

            switch (col)
            {
                case 1: // Ref No
                    // Any typing in the Ref No cell marks the row as a New reference, even when
                    // the text is cleared.
                    row.Method = (short)TDSRefMethod.tdsNew;
                    string refNo = contents ?? "";
                    // Text is cut to 25 characters and then trimmed, the same limit validateCol
                    // applies.
                    if (refNo.Length > 25) refNo = refNo.Substring(0, 25);
                    row.RefNo = refNo.Trim();
                    break;

                case 2: // Exp Amt
                    double newVal = CommonFnc.text2Dbl(contents);
                    // Only a real change raises the flag, so leaving the cell with the same amount
                    // keeps taxes the user has typed.
                    if (newVal != row.ExpAmtReversed)
                        _expAmtChanged = true;
                    row.ExpAmtReversed = newVal;
                    break;

                case 3: // Date of Expense
                    // Text that does not parse leaves the existing date in place.
                    if (DateTime.TryParse(contents, out var dt))
                        row.DateOfCredit = dt;
                    break;

                case 4: // TDS Amt
                    row.TDSAmt = CommonFnc.text2Dbl(contents);
                    // Marks that the user has typed a tax amount for this row.
                    _taxAmtManuallyEdited = true;
                    break;

                case 5: // Surcharge Amt
                    row.SurAmt = CommonFnc.text2Dbl(contents);
                    _taxAmtManuallyEdited = true;
                    break;

                case 6: // E. Cess Amt
                    // Cess columns are ignored when SHE cess is disabled, leaving the row's stored
                    // value unchanged.
                    if (enableShe)
                        row.CessAmt = CommonFnc.text2Dbl(contents);
                    break;

                case 7: // SHE Cess Amt
                    if (enableShe)
                        row.SHECessAmt = CommonFnc.text2Dbl(contents);
                    break;
            }
        }

        /// <summary>
        /// Runs when the user leaves a cell and fills in values that depend on it. Column 1 copies
        /// the matched reference's code, dates, party and rates into the row; column 2 recalculates
        /// the taxes. Edits to columns 2 and 4 to 7 then refresh the totals.
        /// </summary>
        public void gridColEntryDone(int rowIdx, int col)
        {
            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return;

            ReversalRow row = ReversalRows[rowIdx];

            switch (col)
            {
                case 1: // Ref No
                    if (row.Method == (short)TDSRefMethod.tdsNew)
                    {
                        int found = findItemInPendingRefs(row.RefNo);
                        if (found >= 0)
                        {
                            TDSInfoDTO pRef = _pendingRefs[found];
                            row.TmpRefCode = pRef.TmpRefCode;

                            // The reversed amount is defaulted only when empty, and it is capped
                            // at the reference's voucher amount: an expense line of -5000 against
                            // a 3000 reference gives 3000.
                            if (row.ExpAmtReversed == 0)
                            {
                                // When the voucher carries tax but no gross amount, the first row
                                // backs the gross amount out of the tax and the reference rate,
                                // for example 1000 of tax at a rate of 10 gives 10000.
                                if (rowIdx == 0 && CommonFnc.ifZero(_vchAmt) && !CommonFnc.ifZero(_tdsNettAmt))
                                    _vchAmt = CommonFnc.DivideNum(_tdsNettAmt * 100, pRef.TDSRate);

                                if (!CommonFnc.ifZero(_expAcAmt))
                                    row.ExpAmtReversed = Math.Abs(_expAcAmt) > pRef.VchAmt
                                        ? pRef.VchAmt : Math.Abs(_expAcAmt);
                                else
                                    row.ExpAmtReversed = _vchAmt > pRef.VchAmt
                                        ? pRef.VchAmt : _vchAmt;
                            }

                            row.DateOfCredit = pRef.DateOfCredit;
                            row.EntryDate = pRef.EntryDate;
                            row.AccName = pRef.AccName ?? string.Empty;
                            row.TDSRate = pRef.TDSRate;
                            row.SurchargeRate = pRef.SurchargeRate;
                            row.CessRate = pRef.CessRate;
                            row.SHECessRate = pRef.SHECessRate;

                            updateTotals();
                        }
                        else
                        {
                            // An unknown reference clears the row's amounts, code and date but
                            // keeps the typed ref no and New method, so the row stays non-blank
                            // and fails the date check in validateRow.
                            row.TmpRefCode = 0;
                            row.ExpAmtReversed = 0;
                            row.DateOfCredit = DateTime.MinValue;
                            row.TDSAmt = 0;
                            row.SurAmt = 0;
                            row.CessAmt = 0;
                            row.SHECessAmt = 0;
                        }
                    }
                    break;

                case 2: // Exp Amt
                    // Taxes are recalculated from rates when the amount changed or no TDS has been
                    // entered yet. Otherwise amounts the user typed are kept and only the
                    // manual-edit flag is cleared.
                    if (_expAmtChanged || row.TDSAmt == 0)
                    {
                        _expAmtChanged = false;
                        _taxAmtManuallyEdited = false;

                        updateTotalAmts(rowIdx);

                        row.TDSAmt = _mTDSAmt;
                        row.SurAmt = _mSurAmt;
                        row.CessAmt = _mCessAmt;
                        row.SHECessAmt = _mSHECessAmt;
                    }
                    else if (_taxAmtManuallyEdited)
                    {
                        _taxAmtManuallyEdited = false;
                    }
                    break;
            }

            // Exp, TDS, Sur, Cess, SHE Cess edited adjusts totals
            if (col == 2 || col == 4 || col == 5 || col == 6 || col == 7)
                updateTotals();
        }

        /// <summary>
        /// Reports whether a cell may be edited and why not. In mode 2, rows whose reference is
        /// already adjusted are fully read-only. The date column is never editable, and the
        /// total-tax column sits at 8 with SHE cess columns or 6 without them.
        /// </summary>
        public bool canEditCol(int rowIdx, int colNo, out string error)
        {
            error = null;

            if (_inputMode == 2 && _adjRefRows.Contains(rowIdx))
            {
                error = "Reference has been adjusted.";
                return false;
            }

            if (colNo == 3)
            {
                error = "Date cannot be changed.";
                return false;
            }

            int totalTaxColNo = CompSettings.TDSEnableSHECess ? 8 : 6;
            if (colNo == totalTaxColNo)
            {
                error = "Total Tax cannot be changed.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a typed reference in column 1: blank text fails with no message, and a name not
        /// found in the pending list is rejected. The repository then checks it against the
        /// category, input mode and voucher. When there are no pending references at all, any text
        /// passes. Other columns always pass.
        /// </summary>
        public bool validateCol(int rowIdx, int colNo, string text, out string error)
        {
            error = null;

            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return true;

            if (colNo == 1) // Ref No
            {
                string refNo = (text ?? "").Trim();
                if (refNo.Length > 25) refNo = refNo.Substring(0, 25).Trim();

                if (CommonFnc.BlankStr(refNo))
                    return false;

                // validate when user types a ref - check it exists in pending list
                if (_pendingRefs.Count == 0) return true;

                int found = findItemInPendingRefs(refNo);
                if (found < 0)
                {
                    error = "Reference not found in pending list.";
                    return false;
                }

                TDSInfoDTO pRef = _pendingRefs[found];
                long tmpCatCode = MasterHelper.masterName2CodeIfExist((TDSCategory ?? "").Trim(),
                                      (short)Tables.tmpTDS);

                if (_tdsRepo != null)
                {
                    if (!_tdsRepo.validateTDSAddRef(pRef.TmpRefCode, tmpCatCode,
                                                    _inputMode, _input?.TmpVchCode ?? 0,
                                                    out string refError))
                    {
                        error = refError;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Row-level checks run when the user leaves a row. Blank rows and adjusted rows pass
        /// without checks, and the S.N. in each message is the grid row number, starting at 1.
        /// </summary>
        public bool validateRow(int rowIdx, out string error)
        {
            error = null;

            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return true;
            if (_adjRefRows.Contains(rowIdx)) return true;

            ReversalRow row = ReversalRows[rowIdx];

            if (row.IsBlank()) return true;

            if (row.Method != (short)TDSRefMethod.tdsNew &&
                row.Method != (short)TDSRefMethod.tdsOld &&
                row.Method != (short)TDSRefMethod.tdsNone)
            {
                error = "Invalid Reference Type. (S.N. - " + (rowIdx + 1) + ")";
                return false;
            }

            long tmpCatCode = MasterHelper.masterName2CodeIfExist((TDSCategory ?? "").Trim(),
                                  (short)Tables.tmpTDS);
            // A code of zero means the category name matched no master.
            if (tmpCatCode == 0)
            {
                error = "Invalid TDS Category Code. (S.N. - " + (rowIdx + 1) + ")";
                return false;
            }

            // A date that was never set counts as missing; since the date cell cannot be edited,
            // it is set only by picking a known reference or by loaded data.
            if (row.DateOfCredit == DateTime.MinValue)
            {
                error = "Invalid Date of Expense. (S.N. - " + (rowIdx + 1) + ")";
                return false;
            }

            if (row.Method == (short)TDSRefMethod.tdsNew && _tdsRepo != null)
            {
                if (!_tdsRepo.validateTDSAddRef(row.TmpRefCode, tmpCatCode,
                                                _inputMode, _input?.TmpVchCode ?? 0,
                                                out string refError))
                {
                    error = refError + " (S.N. - " + (rowIdx + 1) + ")";
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Moves each row after the deleted one up by one and renumbers it, then puts a new blank
        /// row at the end so the count stays the same. Adjusted-row indexes move with their rows:
        /// with {1, 4}, deleting row 1 leaves {3}.
        /// </summary>
        public void gridRowDeleted(int rowIdx)
        {
            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return;

            // Shift rows up to fill the gap
            for (int i = rowIdx; i < ReversalRows.Count - 1; i++)
            {
                ReversalRows[i] = ReversalRows[i + 1];
                ReversalRows[i].SrNo = (short)(i + 1);
            }

            // Clear the last row
            ReversalRows[ReversalRows.Count - 1] = new ReversalRow { SrNo = (short)ReversalRows.Count };

            // Adjusted-row indices follow their rows up.
            _adjRefRows.Remove(rowIdx);
            for (int i = 0; i < _adjRefRows.Count; i++)
                if (_adjRefRows[i] > rowIdx) _adjRefRows[i]--;

            updateTotals();
        }

        /// <summary>
        /// Works out one row's taxes into the scratch fields. TDS is amount times rate, surcharge
        /// is charged on TDS, and both cesses are charged on TDS plus surcharge. For example, 10000
        /// at 10% gives 1000 TDS, 10% surcharge gives 100, and 2% cess gives 22, each rounded to
        /// the currency decimals before the service's own rounding.
        /// </summary>
        private void updateTotalAmts(int rowIdx)
        {
            if (rowIdx < 0 || rowIdx >= ReversalRows.Count) return;

            ReversalRow row = ReversalRows[rowIdx];

            double amt = Math.Abs(row.ExpAmtReversed);
            int decimalPoint = CompSettings.CurDecimal;

            _mTDSAmt = Math.Round(amt * row.TDSRate / 100.0, decimalPoint);
            _mSurAmt = Math.Round(_mTDSAmt * row.SurchargeRate / 100.0, decimalPoint);

            // With SHE cess disabled, both cess amounts are forced to zero whatever the row's
            // rates are.
            if (CompSettings.TDSEnableSHECess)
            {
                _mCessAmt = Math.Round((_mTDSAmt + _mSurAmt) * row.CessRate / 100.0, decimalPoint);
                _mSHECessAmt = Math.Round((_mTDSAmt + _mSurAmt) * row.SHECessRate / 100.0, decimalPoint);

                if (_tdsSvc != null)
                {
                    _mCessAmt = _tdsSvc.getTDSAmtRoundedOff(_mCessAmt, (short)TDSAmountType.tdsateCessAmt);
                    _mSHECessAmt = _tdsSvc.getTDSAmtRoundedOff(_mSHECessAmt, (short)TDSAmountType.tdsateSHECessAmt);
                }
            }
            else
            {
                _mCessAmt = 0;
                _mSHECessAmt = 0;
            }

            // Round TDS and Surcharge last
            if (_tdsSvc != null)
            {
                _mTDSAmt = _tdsSvc.getTDSAmtRoundedOff(_mTDSAmt, (short)TDSAmountType.tdsateTDSAmt);
                _mSurAmt = _tdsSvc.getTDSAmtRoundedOff(_mSurAmt, (short)TDSAmountType.tdsateSurchargeAmt);
            }
        }
        // Converts TDS-Dets list to flat-grid format.
        private void col2GridUDT(List<TDSInfoDTO> tdsDets)
        {
            // The loading flag stops the TDSCategory setter below from clearing the grid while
            // this method fills it.
            _adjRefRows.Clear();
            _cleaningGrid = true;

            // Enable reversal if TDS is applicable for this voucher
            if (_input != null)
                IsReversalEnabled = _input.TDSApplicable;

            // Set TDS category from expense account if available
            if (!CommonFnc.BlankStr(_expAcTDSCatName))
                TDSCategory = _expAcTDSCatName;
            else if (tdsDets != null && tdsDets.Count > 0)
                TDSCategory = tdsDets[0].TDSCategory;

            int rowIdx = 0;
            if (tdsDets != null)
            {
                foreach (TDSInfoDTO dtl in tdsDets)
                {
                    // Only New references are loaded, and they fill rows from the top; details
                    // beyond the grid size are dropped. Rows past the last loaded detail keep
                    // whatever they held before.
                    if (dtl.Method == (short)TDSRefMethod.tdsNew)
                    {
                        if (rowIdx >= ReversalRows.Count) break;

                        ReversalRow row = ReversalRows[rowIdx];
                        row.RefNo = dtl.RefNo ?? string.Empty;
                        row.ExpAmtReversed = dtl.VchAmt;
                        row.TDSAmt = Math.Abs(dtl.TdsAmt);
                        row.SurAmt = Math.Abs(dtl.SurchargeAmt);
                        row.CessAmt = Math.Abs(dtl.CessAmt);
                        row.SHECessAmt = Math.Abs(dtl.SHECessAmt);
                        row.Method = (short)dtl.Method;
                        row.TmpRefCode = dtl.TmpRefCode;
                        row.DateOfCredit = dtl.DateOfCredit;
                        row.EntryDate = dtl.EntryDate;
                        row.AccName = dtl.AccName ?? string.Empty;
                        row.TDSRate = dtl.TDSRate;
                        row.SurchargeRate = dtl.SurchargeRate;
                        row.CessRate = dtl.CessRate;
                        row.SHECessRate = dtl.SHECessRate;
                        // The stored serial number replaces the grid's own numbering for this row.
                        row.SrNo = dtl.SrNo;

                        // Track rows whose reference has already been adjusted
                        if (_inputMode != 1 && _tdsRepo != null &&
                            _tdsRepo.ifNewTDSRefAdjudted(dtl.TmpRefCode))
                        {
                            _adjRefRows.Add(rowIdx);
                        }

                        rowIdx++;
                    }
                }
            }

            _cleaningGrid = false;
        }

        // Converts flat-grid rows to UDT list for validation and saving.
        // Collects rows from last to first; if a blank is found after a non-blank,
        // returns an error. Returns false and sets error if validation fails.
        private bool gridUDT2Col(out List<TDSInfoDTO> col, out string error)
        {
            col = new List<TDSInfoDTO>();
            error = null;
            bool nonBlankFound = false;

            long tmpCatCode = MasterHelper.masterName2CodeIfExist(
                                  (TDSCategory ?? "").Trim(), (short)Tables.tmpTDS);
            long tmpAccCode = MasterHelper.masterName2CodeIfExist(
                                  (_accName ?? "").Trim(), (short)Tables.tmpAC);

            // The backward scan lets trailing blank rows pass but rejects a gap. With rows 1 and 3
            // filled and row 2 blank, row 3 is seen first, so row 2 fails with "Row No. - 2 is
            // blank." Inserting at the front keeps the results in grid order.
            for (int i = ReversalRows.Count - 1; i >= 0; i--)
            {
                ReversalRow row = ReversalRows[i];

                if (row.IsBlank())
                {
                    if (nonBlankFound)
                    {
                        error = "Row No. - " + (i + 1) + " is blank.";
                        return false;
                    }
                    continue;
                }

                nonBlankFound = true;

                if (_tdsRepo != null)
                {
                    if (!_tdsRepo.validateTDSAddRef(row.TmpRefCode, tmpCatCode,
                                                    _inputMode, _input?.TmpVchCode ?? 0,
                                                    out string rowErr))
                    {
                        error = rowErr + " (Row No. - " + (i + 1) + ")";
                        return false;
                    }
                }

                // Every saved row is stamped as a New reference with the current category, party
                // and voucher code, and its tax amounts go through ForceNegative.
                col.Insert(0, new TDSInfoDTO
                {
                    SrNo = (short)(i + 1),
                    Method = (short)TDSRefMethod.tdsNew,
                    RefNo = row.RefNo,
                    VchType = (_input?.VchType ?? 0).ToString(),
                    VchCode = (int)(_input?.TmpVchCode ?? 0),
                    VchAmt = row.ExpAmtReversed,
                    TDSCategory = TDSCategory,
                    TmpRefCode = row.TmpRefCode,
                    TmpCategoryCode = tmpCatCode,
                    TmpAccCode = tmpAccCode,
                    DateOfCredit = row.DateOfCredit,
                    EntryDate = row.EntryDate,
                    AccName = _accName,
                    TDSRate = row.TDSRate,
                    TdsAmt = CommonFnc.ForceNegative(row.TDSAmt),
                    SurchargeRate = row.SurchargeRate,
                    SurchargeAmt = CommonFnc.ForceNegative(row.SurAmt),
                    CessRate = row.CessRate,
                    CessAmt = CommonFnc.ForceNegative(row.CessAmt),
                    SHECessRate = row.SHECessRate,
                    SHECessAmt = CommonFnc.ForceNegative(row.SHECessAmt),
                    LowerRateApplicable = false,
                    ReasonForLowerRate = string.Empty
                });
            }

            // Duplicate ref check within collection
            if (!CanBeSavedCollection(col, out string dupErr))
            {
                error = dupErr;
                col.Clear();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares every pair in both directions and stops at the first match, reporting both
        /// serial numbers. Empty or single-row lists always pass.
        /// </summary>
        private bool CanBeSavedCollection(List<TDSInfoDTO> rows, out string errMsg)
        {
            errMsg = string.Empty;

            if (rows == null || rows.Count < 2) return true;

            for (int i = 0; i < rows.Count; i++)
            {
                TDSInfoDTO ri = rows[i];

                for (int j = 0; j < rows.Count; j++)
                {
                    if (i == j) continue;

                    if (compareUdt(ri, rows[j]))
                    {
                        errMsg = string.Format("Duplicate Ref. No. - ( S.N. {0} & {1} )",
                                                ri.SrNo, rows[j].SrNo);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Two rows count as duplicates when party, category and ref no match ignoring case and the
        /// method is the same.
        /// </summary>
        private static bool compareUdt(TDSInfoDTO a, TDSInfoDTO b)
        {
            return string.Equals(a.AccName ?? string.Empty, b.AccName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.TDSCategory ?? string.Empty, b.TDSCategory ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.RefNo ?? string.Empty, b.RefNo ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && a.Method == b.Method;
        }

        // Validates the reversal amounts against the pending references and the
        // tax amount in the voucher, just before the data is sent back.
        private bool processAtVchSaving(List<TDSInfoDTO> col)
        {
            string tdsCaption = CompSettings.TDSCaption;
            int decimalPoint = CompSettings.CurDecimal;
            double reversalsTdsTotal = 0;
            bool enableShe = CompSettings.TDSEnableSHECess;

            foreach (TDSInfoDTO r in col)
            {
                int found = findItemInPendingRefs(r.RefNo);
                if (found >= 0)
                {
                    TDSInfoDTO pRef = _pendingRefs[found];

                    if (Math.Abs(r.TdsAmt) > Math.Abs(pRef.TdsAmt))
                    {
                        PopupService.Instance.ShowWarning(
                            "Validation",
                            tdsCaption + " Amount exceeds reference amount.");
                        return false;
                    }

                    if (Math.Abs(r.SurchargeAmt) > Math.Abs(pRef.SurchargeAmt))
                    {
                        PopupService.Instance.ShowWarning(
                            "Validation",
                            "Surcharge Amount exceeds reference amount.");
                        return false;
                    }

                    if (enableShe)
                    {
                        if (Math.Abs(r.CessAmt) > Math.Abs(pRef.CessAmt))
                        {
                            PopupService.Instance.ShowWarning(
                                "Validation",
                                "E. Cess Amount exceeds reference amount.");
                            return false;
                        }

                        if (Math.Abs(r.SHECessAmt) > Math.Abs(pRef.SHECessAmt))
                        {
                            PopupService.Instance.ShowWarning(
                                "Validation",
                                "SHE Cess Amount exceeds reference amount.");
                            return false;
                        }

                        reversalsTdsTotal += r.TdsAmt + r.SurchargeAmt + r.CessAmt + r.SHECessAmt;
                    }
                    else
                    {
                        reversalsTdsTotal += r.TdsAmt + r.SurchargeAmt;
                    }
                }
                else
                {
                    if (enableShe)
                    {
                        reversalsTdsTotal += r.TdsAmt + r.SurchargeAmt
                                           + r.CessAmt + r.SHECessAmt;
                    }
                    else
                    {
                        reversalsTdsTotal += r.TdsAmt + r.SurchargeAmt;
                    }
                }
            }
            // The reversal total is compared with the voucher's net tax by absolute value. On a
            // mismatch the user can still continue, and the Yes or No answer becomes the result.
            if (!CommonFnc.equalNums(Math.Abs(reversalsTdsTotal), Math.Abs(_tdsNettAmt), -1))
            {
                string msg = "Total Amount for " + tdsCaption + " reversal Rs. "
                           + CommonFnc.formatNum(Math.Abs(reversalsTdsTotal), 16, decimalPoint, false, false)
                           + " does not match the amount debited in voucher Rs. "
                           + CommonFnc.formatNum(Math.Abs(_tdsNettAmt), 16, decimalPoint, false, false)
                           + ". Do you want to continue ?";
                return PopupService.Instance.AskYesNo(msg, "Difference in Amounts !");
            }

            return true;
        }
        /// <summary>
        /// Index of the first pending reference whose ref no matches after trimming, ignoring case;
        /// returns -1 when none matches, including when the list is empty.
        /// </summary>
        private int findItemInPendingRefs(string refNo)
        {
            for (int i = 0; i < _pendingRefs.Count; i++)
            {
                if (string.Equals(_pendingRefs[i].RefNo?.Trim(), refNo?.Trim(),
                                  StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
        public string Error => null;

        /// <summary>
        /// The only validated property is TDSCategory, and it is an error only while reversal is on
        /// and the category is blank or whitespace.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(TDSCategory))
                {
                    if (IsReversalEnabled && string.IsNullOrWhiteSpace(TDSCategory))
                    {
                        string tdsCaption = CompSettings.TDSCaption;
                        return "Invalid " + tdsCaption + " Category.";
                    }
                }
                return null;
            }
        }

        private bool isValid()
        {
            return string.IsNullOrEmpty(this[nameof(TDSCategory)]);
        }


        /// <summary>
        /// With reversal on, the steps run in order: category check, grid-to-list conversion with
        /// gap and duplicate checks, a non-empty check, then amount checks. Only then are the
        /// details written back and the dialog closed with Done true. TDSApplicable is set to true
        /// before these checks and stays true even if a later check returns early.
        /// </summary>
        private void saveRec()
        {
            string tdsCaption = CompSettings.TDSCaption;
            if (IsReversalEnabled)
            {
                if (!isValid())
                {
                    PopupService.Instance.ShowWarning("Validation", "Invalid " + tdsCaption + " Category.");
                    return;
                }

                // Set TDS Applicable to true
                if (_input != null)
                    _input.TDSApplicable = true;

                if (!gridUDT2Col(out List<TDSInfoDTO> col, out string error))
                {
                    PopupService.Instance.ShowWarning("Validation", error);
                    return;
                }

                if (col.Count == 0)
                {
                    PopupService.Instance.ShowWarning("Validation", "No Reversal is done.");
                    return;
                }

                if (!processAtVchSaving(col))
                    return;

                if (_input != null)
                    _input.TDSDets = col;

                Done = true;
                fireClose();
            }
            else
            {
                // Set TDS Applicable to false; the voucher then keeps no TDS lines
                if (_input != null)
                {
                    _input.TDSApplicable = false;
                    _input.TDSDets = new List<TDSInfoDTO>();
                }

                Done = true;
                fireClose();
            }
        }

        /// <summary>
        /// Leaves the input DTO as it is and closes with Done false.
        /// </summary>
        private void quitRec()
        {
            Done = false;  
            fireClose();
        }

        /// <summary>
        /// Both close events fire one after the other, so a listener on either one sees the close.
        /// </summary>
        private void fireClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        protected void onPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// One grid line. Method holds a TDSRefMethod value, and TmpRefCode links the line to the
        /// chosen reference.
        /// </summary>
        public class ReversalRow
        {
            public string RefNo { get; set; } = string.Empty;
            public string AccName { get; set; } = string.Empty;
            public double ExpAmtReversed { get; set; }
            public double TDSAmt { get; set; }
            public double SurAmt { get; set; }
            public double CessAmt { get; set; }
            public double SHECessAmt { get; set; }
            public short Method { get; set; } // TDSRefMethod
           
            public long TmpRefCode { get; set; }
            public DateTime DateOfCredit { get; set; }
            public DateTime EntryDate { get; set; }

            public double TDSRate { get; set; }
            public double SurchargeRate { get; set; }
            public double CessRate { get; set; }
            public double SHECessRate { get; set; }

            public short SrNo { get; set; }
            /// <summary>
            /// A row counts as blank only when the ref no is blank and the dates, TDS and surcharge
            /// rates and amounts, cess rate and amount, and reversed amount are all zero or unset.
            /// Method, SHE cess values, party name and serial number are not checked, so a row
            /// holding only an SHE cess amount still counts as blank.
            /// </summary>
            public bool IsBlank()
            {
                return CommonFnc.BlankStr(RefNo) &&
                       EntryDate == DateTime.MinValue &&
                       DateOfCredit == DateTime.MinValue &&
                       TDSRate == 0 && TDSAmt == 0 &&
                       SurchargeRate == 0 && SurAmt == 0 &&
                       CessRate == 0 && CessAmt == 0 &&
                       ExpAmtReversed == 0;
            }
        }
    }
}
