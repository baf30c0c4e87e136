/*
 * Backs a dialog that collects one GST payment or GST adjustment record. It holds tax amounts for
 * CGST, SGST, IGST, Cess and additional Cess, the matching interest, penalty and late-fee amounts,
 * and challan and bank details, all as strings for binding. A caller first fills it through
 * SetData, SetDataFromAccEntries, SetDataFromAmounts or LoadFromDTO; the voucher-based loaders
 * also sum the voucher's tax-account amounts into private _acc fields, derive a month-end period
 * from the voucher date and pick the type shown in the dropdown. RecType chooses the mode: 1 lists
 * payment types, and 2 lists adjustment types plus a sub-detail list that follows the selected
 * adjustment. On save the form is validated; a popup then hands its strings back through
 * SaveRequested, otherwise MapToDTO decides per type which signs, amount sources and side fields
 * are kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmGSTInfo - GST Payment/Adjustment Data Entry Dialog
    /// </summary>
    public class FrmGSTInfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor; it decides whether Back raises CloseRequested or
        /// RequestClose, and whether Save hands the data back through SaveRequested or goes on to
        /// the local mapping path.
        /// </summary>
        private readonly bool isPopupMode;
        /// <summary>
        /// The CompSettings.TypeOfDealer value for which ValidateGSTIndiaData runs the per-tax
        /// comparison against the account totals; any other dealer type skips those questions
        /// entirely.
        /// </summary>
        private const int COMP_TYPE_OF_DEALER_REGULAR = 0;
        /// <summary>
        /// Tolerance for every zero and equality test here: isZero, isNonZero and areEqual treat a
        /// gap below 0.0001 as no gap, so 100.00005 and 100 count as equal. The account extraction
        /// also uses it to pick the sign branch, which is why a tiny positive like 0.00005 is
        /// treated as negative there.
        /// </summary>
        private const decimal ZERO_VAL = 0.0001m;

        // GST amounts extracted from the voucher's tax accounts
        private decimal _accCGSTAmount;
        /// <summary>
        /// These account totals keep their sign, while the loaders write only absolute values into
        /// the TaxAmount strings. They are written by SetDataFromAccEntries, SetDataFromAmounts and
        /// extractGSTAmountsFromAccounts, read by MapToDTO's fallback adjustment branch and by
        /// ValidateGSTIndiaData, and stay at their last value, zero by default, when only
        /// SetData(GSTInfoData) or LoadFromDTO has run.
        /// </summary>
        private decimal _accSGSTAmount;
        private decimal _accIGSTAmount;
        private decimal _accCessAmount;
        private decimal _accAddlCessAmount;

        #region GST Entry Enums

        /// <summary>GST Payment Types enumeration</summary>
        public enum GSTPaymentTypes
        {
            /// <summary>
            /// Stored in Type when RecType is 1; GSTPaymentTypeToString and StringToGSTPaymentType
            /// translate these codes to and from the dropdown text.
            /// </summary>
            RegularPayment = 0,
            RCMPayment = 1,
            TDSGSTPayment = 2
        }

        /// <summary>GST Adjustment Types enumeration</summary>
        public enum GSTAdjustmentTypes
        {
            /// <summary>
            /// Stored in Type when RecType is 2; MapToDTO branches on these values to choose amount
            /// signs, whether typed or account amounts are saved, the sub-detail code written to
            /// I1, and whether interest, penalty and late fee are kept.
            /// </summary>
            CrossAdjustmentIGSTCGST_SGST = 0,
            InputOutputAdjustmentSameTax = 1,
            RCMToRegularAdjustment = 2,
            ITCReversalIneligibleITC = 3,
            OutputTaxReversal = 4,
            ITCReclaim = 5,
            TDSToOutputAdjustment = 7,
            TCSToOutputAdjustment = 8,
            TransitionCreditThroughTran1 = 9,
            TransitionCreditThroughTran2 = 10,
            InputToBeClaimedInNextPeriod = 11,
            InputClaimedForPreviousPeriod = 12
        }

        /// <summary>GST Adjustment Sub-Detail Types</summary>
        public enum GSTAdjustmentSubDetailTypes
        {
            /// <summary>
            /// Written to I1 for adjustment types 3 and 4; getAdjustmentSubDetailType maps the
            /// selected text to these codes and getAdjustmentSubDetailString maps them back on
            /// load.
            /// </summary>
            Rule37_2 = 1,
            Rule42_1_m = 2,
            Rule42_2_a = 3,
            Rule42_2_b = 4,
            Rule43_1_h = 5,
            ReversalOfITC = 6,
            AnyOther = 7,
            Rule17_5 = 8,
            Rule38 = 51
        }

        /// <summary>GST Reclaim Sub-Detail Types</summary>
        public enum GSTReclaimSubDetailTypes
        {
            /// <summary>
            /// Written to I1 for adjustment type 5; these codes start at 101, apart from the
            /// adjustment sub-detail codes above, so a stored I1 value shows which of the two lists
            /// it came from.
            /// </summary>
            AnyOther_Recl = 101,
            ITCReceivedFromISD = 102
        }

        #endregion

        #region Properties - INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Back raises exactly one of the two close events: CloseRequested in popup mode,
        /// RequestClose otherwise; with no subscriber attached, pressing Back has no effect.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised only in popup mode and only after validateForm passes, carrying a newly built
        /// GSTInfoData that copies the current string fields.
        /// </summary>
        public event EventHandler<GSTInfoData> SaveRequested;
        public event EventHandler CloseRequested;
        /// <summary>
        /// Raised on every change of GSTPaymentType whatever RecType is, after the sub-detail list
        /// has been rebuilt for adjustments.
        /// </summary>
        public event EventHandler AdjustmentTypeChanged;

        /// <summary>
        /// Every setter in this class passes its own name explicitly. Computed properties such as
        /// GSTPaymentTypeOptions and the Total values have no setter, so code that changes what
        /// they return has to raise their names itself.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region TopBar Menu

        /// <summary>
        /// Holds a single entry built in initializeTopMenu; its BackCommand runs executeBack, which
        /// is the only command wired into the menu.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region GSTPaymentTypeList

        /// <summary>
        /// Starts with three entries from the constructor, including the TDS payment type. The
        /// loaders replace it with GetPaymentTypeList, which adds TDS only for a tax deductor.
        /// Assigning a new collection raises nothing, so each loader notifies the view itself.
        /// </summary>
        public ObservableCollection<string> GSTPaymentTypeList { get; set; }

        #endregion

        #region GSTAdjustmentTypeList

        /// <summary>
        /// Stays null until a loader for an adjustment record fills it from GetAdjustmentTypeList.
        /// </summary>
        public ObservableCollection<string> GSTAdjustmentTypeList { get; set; }

        #endregion

        #region SubDetailTypeList

        /// <summary>
        /// Written only by updateSubDetailList, which creates a new collection on each call; it is
        /// null until the first call.
        /// </summary>
        public ObservableCollection<string> SubDetailTypeList { get; set; }

        #endregion

        #region GSTPaymentTypeOptions - Dynamic based on RecType

        /// <summary>
        /// Returns appropriate list based on RecType:
        /// RecType=1 (GST Payment) → GSTPaymentTypeList
        /// RecType=2 (GST Adjustment) → GSTAdjustmentTypeList
        /// </summary>
        public ObservableCollection<string> GSTPaymentTypeOptions
        {
            get
            {
                // RecType is read on every get, but setting RecType notifies only RecType, so a
                // bound view sees the other list only after a caller raises GSTPaymentTypeOptions,
                // as the loaders do.
                if (RecType == 1) return GSTPaymentTypeList;
                if (RecType == 2) return GSTAdjustmentTypeList;
                // Any RecType other than 2, including the 0 set by initializeDefaults, falls back
                // to the payment list.
                return GSTPaymentTypeList;
            }
        }

        #endregion

        #region GST Payment Header Data

        private long _srNo;
        /// <summary>
        /// Nothing here assigns it except the default 0 and LoadFromDTO; MapToDTO copies it through
        /// unchanged.
        /// </summary>
        public long SrNo
        {
            get { return _srNo; }
            set { _srNo = value; onPropertyChanged("SrNo"); }
        }

        private short _recType;
        /// <summary>
        /// 1 means a payment and 2 an adjustment. Set it before GSTPaymentType, because the
        /// GSTPaymentType setter reads it to decide whether to rebuild the sub-detail list; every
        /// loader here follows that order.
        /// </summary>
        public short RecType
        {
            get { return _recType; }
            set { _recType = value; onPropertyChanged("RecType"); }
        }

        private short _type;
        /// <summary>
        /// Holds the stored payment or adjustment code as loaded; MapToDTO does not read it but
        /// recomputes the code from the GSTPaymentType text, so only changing the selection changes
        /// what is saved.
        /// </summary>
        public short Type
        {
            get { return _type; }
            set { _type = value; onPropertyChanged("Type"); }
        }

        private DateTime _vchDate;
        /// <summary>
        /// Fallback date in MapToDTO when the PeriodEnding, challan date or cheque date text cannot
        /// be parsed, and the date the voucher-based loaders derive the period from.
        /// </summary>
        public DateTime VchDate
        {
            get { return _vchDate; }
            set { _vchDate = value; onPropertyChanged("VchDate"); }
        }

        private string _amount;
        /// <summary>
        /// Display total that the loaders set to the sum of absolute tax amounts; MapToDTO does not
        /// read it and computes its own signed total from the chosen amounts.
        /// </summary>
        public string Amount
        {
            get { return _amount; }
            set { _amount = value; onPropertyChanged("Amount"); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; onPropertyChanged("Description"); }
        }

        private string _gstPaymentType;
        /// <summary>
        /// Bound to the selection in whichever list GSTPaymentTypeOptions returns; the text itself,
        /// not a list index, is what MapToDTO converts into the stored type code.
        /// </summary>
        public string GSTPaymentType
        {
            get { return _gstPaymentType; }
            set
            {
                // Assigning the same text again does nothing here, not even a notification, which
                // is why the loaders raise GSTPaymentType themselves after replacing the lists.
                if (_gstPaymentType != value)
                {
                    _gstPaymentType = value;
                    onPropertyChanged("GSTPaymentType");

                    // If this is GST Adjustment (RecType=2), update SubDetailTypeList
                    if (RecType == 2)
                    {
                        // A null selection becomes an empty string, which
                        // StringToGSTAdjustmentType maps to 0, so clearing the selection leaves an
                        // empty sub-detail list.
                        short adjustmentType = (short)StringToGSTAdjustmentType(value ?? "");
                        // updateSubDetailList does not clear SelectedSubDetailType, so an earlier
                        // sub-detail text stays selected until the view or a loader changes it.
                        updateSubDetailList(adjustmentType);
                    }

                    // Notify view that adjustment type has changed so it can toggle IGST/CGST/SGST columns
                    AdjustmentTypeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private string _periodEnding;
        /// <summary>
        /// Kept as dd/MM/yyyy text. MapToDTO parses it into the DTO's VchDate, and LoadFromDTO
        /// writes the DTO's VchDate back into it, so the period is what round-trips as the record
        /// date.
        /// </summary>
        public string PeriodEnding
        {
            get { return _periodEnding; }
            set { _periodEnding = value; onPropertyChanged("PeriodEnding"); }
        }

        #endregion

        #region GST Tax Amounts

        private string _taxAmountCGST;
        /// <summary>
        /// The five TaxAmount strings are what the user edits. MapToDTO saves them for payments and
        /// for adjustment types 3, 5, 9, 10, 11 and 12; every other adjustment type saves the
        /// signed _acc account totals instead, whatever is typed here.
        /// </summary>
        public string TaxAmountCGST
        {
            get { return _taxAmountCGST; }
            set { _taxAmountCGST = value; onPropertyChanged("TaxAmountCGST"); }
        }

        private string _taxAmountSGST;
        public string TaxAmountSGST
        {
            get { return _taxAmountSGST; }
            set { _taxAmountSGST = value; onPropertyChanged("TaxAmountSGST"); }
        }

        private string _taxAmountIGST;
        public string TaxAmountIGST
        {
            get { return _taxAmountIGST; }
            set { _taxAmountIGST = value; onPropertyChanged("TaxAmountIGST"); }
        }

        private string _taxAmountCess;
        public string TaxAmountCess
        {
            get { return _taxAmountCess; }
            set { _taxAmountCess = value; onPropertyChanged("TaxAmountCess"); }
        }

        private string _taxAmountAddlCess;
        public string TaxAmountAddlCess
        {
            get { return _taxAmountAddlCess; }
            set { _taxAmountAddlCess = value; onPropertyChanged("TaxAmountAddlCess"); }
        }

        #endregion

        #region GST Tax Rates

        private string _cgstRate;
        /// <summary>
        /// The rate strings are defaulted, parsed into the DTO's percent fields and reloaded; no
        /// calculation in this class uses them.
        /// </summary>
        public string CGSTRate
        {
            get { return _cgstRate; }
            set { _cgstRate = value; onPropertyChanged("CGSTRate"); }
        }

        private string _sgstRate;
        public string SGSTRate
        {
            get { return _sgstRate; }
            set { _sgstRate = value; onPropertyChanged("SGSTRate"); }
        }

        private string _igstRate;
        public string IGSTRate
        {
            get { return _igstRate; }
            set { _igstRate = value; onPropertyChanged("IGSTRate"); }
        }

        private string _cessRate;
        public string CessRate
        {
            get { return _cessRate; }
            set { _cessRate = value; onPropertyChanged("CessRate"); }
        }

        private string _addlCessRate;
        public string AddlCessRate
        {
            get { return _addlCessRate; }
            set { _addlCessRate = value; onPropertyChanged("AddlCessRate"); }
        }

        #endregion

        #region Interest

        private string _interestCGST;
        /// <summary>
        /// CGST, SGST and IGST interest, penalty and late fee are saved whenever MapToDTO keeps
        /// charges for the record type; the Cess and additional Cess ones also need the company
        /// surcharge settings to be switched on.
        /// </summary>
        public string InterestCGST
        {
            get { return _interestCGST; }
            set { _interestCGST = value; onPropertyChanged("InterestCGST"); }
        }

        private string _interestSGST;
        public string InterestSGST
        {
            get { return _interestSGST; }
            set { _interestSGST = value; onPropertyChanged("InterestSGST"); }
        }

        private string _interestIGST;
        public string InterestIGST
        {
            get { return _interestIGST; }
            set { _interestIGST = value; onPropertyChanged("InterestIGST"); }
        }

        private string _interestCess;
        public string InterestCess
        {
            get { return _interestCess; }
            set { _interestCess = value; onPropertyChanged("InterestCess"); }
        }

        private string _interestAddlCess;
        public string InterestAddlCess
        {
            get { return _interestAddlCess; }
            set { _interestAddlCess = value; onPropertyChanged("InterestAddlCess"); }
        }

        #endregion

        #region Penalty

        /// <summary>
        /// LoadFromDTO fills these from the per-tax values, or places a lone Penalty total into
        /// PenaltyIGST when every per-tax penalty is zero.
        /// </summary>
        private string _penaltyCGST;
        public string PenaltyCGST
        {
            get { return _penaltyCGST; }
            set { _penaltyCGST = value; onPropertyChanged("PenaltyCGST"); }
        }

        private string _penaltySGST;
        public string PenaltySGST
        {
            get { return _penaltySGST; }
            set { _penaltySGST = value; onPropertyChanged("PenaltySGST"); }
        }

        private string _penaltyIGST;
        public string PenaltyIGST
        {
            get { return _penaltyIGST; }
            set { _penaltyIGST = value; onPropertyChanged("PenaltyIGST"); }
        }

        private string _penaltyCess;
        public string PenaltyCess
        {
            get { return _penaltyCess; }
            set { _penaltyCess = value; onPropertyChanged("PenaltyCess"); }
        }

        private string _penaltyAddlCess;
        public string PenaltyAddlCess
        {
            get { return _penaltyAddlCess; }
            set { _penaltyAddlCess = value; onPropertyChanged("PenaltyAddlCess"); }
        }

        #endregion

        #region Late Fee

        /// <summary>
        /// Unlike interest and penalty, LoadFromDTO has no total fallback for late fees, so a
        /// record holding only a LateFee total loads with every late-fee field at 0.00.
        /// </summary>
        private string _lateFeeCGST;
        public string LateFeeCGST
        {
            get { return _lateFeeCGST; }
            set { _lateFeeCGST = value; onPropertyChanged("LateFeeCGST"); }
        }

        private string _lateFeeSGST;
        public string LateFeeSGST
        {
            get { return _lateFeeSGST; }
            set { _lateFeeSGST = value; onPropertyChanged("LateFeeSGST"); }
        }

        private string _lateFeeIGST;
        public string LateFeeIGST
        {
            get { return _lateFeeIGST; }
            set { _lateFeeIGST = value; onPropertyChanged("LateFeeIGST"); }
        }

        private string _lateFeeCess;
        public string LateFeeCess
        {
            get { return _lateFeeCess; }
            set { _lateFeeCess = value; onPropertyChanged("LateFeeCess"); }
        }

        private string _lateFeeAddlCess;
        public string LateFeeAddlCess
        {
            get { return _lateFeeAddlCess; }
            set { _lateFeeAddlCess = value; onPropertyChanged("LateFeeAddlCess"); }
        }

        #endregion

        #region Challan/Payment Info

        private string _challanNo;
        /// <summary>
        /// Challan number, cheque number, bank name and bank code are kept only when RecType is not
        /// 2; for adjustments MapToDTO blanks them and stores VchDate for both dates.
        /// </summary>
        public string ChallanNo
        {
            get { return _challanNo; }
            set { _challanNo = value; onPropertyChanged("ChallanNo"); }
        }

        private string _challanDate;
        /// <summary>
        /// Held as dd/MM/yyyy text; the voucher-based loaders default it to the voucher date, and
        /// LoadFromDTO leaves it empty when the stored date is the default DateTime.
        /// </summary>
        public string ChallanDate
        {
            get { return _challanDate; }
            set { _challanDate = value; onPropertyChanged("ChallanDate"); }
        }

        private string _chequeDDNo;
        public string ChequeDDNo
        {
            get { return _chequeDDNo; }
            set { _chequeDDNo = value; onPropertyChanged("ChequeDDNo"); }
        }

        private string _chequeDDDate;
        public string ChequeDDDate
        {
            get { return _chequeDDDate; }
            set { _chequeDDDate = value; onPropertyChanged("ChequeDDDate"); }
        }

        private string _bankName;
        public string BankName
        {
            get { return _bankName; }
            set { _bankName = value; onPropertyChanged("BankName"); }
        }

        private string _bankCode;
        public string BankCode
        {
            get { return _bankCode; }
            set { _bankCode = value; onPropertyChanged("BankCode"); }
        }

        private string _bankAcType;
        /// <summary>
        /// Unlike the other bank fields, account type and number are saved for every RecType;
        /// neither SetData(GSTInfoData) nor SaveRequested carries them.
        /// </summary>
        public string BankAcType
        {
            get { return _bankAcType; }
            set { _bankAcType = value; onPropertyChanged("BankAcType"); }
        }

        private string _bankAcNo;
        public string BankAcNo
        {
            get { return _bankAcNo; }
            set { _bankAcNo = value; onPropertyChanged("BankAcNo"); }
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// Calculated total interest from all interest fields
        /// </summary>
        public decimal TotalInterest
        {
            get
            {
                // TryParse leaves 0 on failure, so blank or malformed text counts as zero; e.g.
                // "10", "", "abc", "2.5" and "0.00" total 12.5. Cess and additional Cess are
                // always included here, unlike MapToDTO, and no setter raises a change
                // notification for this total.
                decimal.TryParse(InterestCGST, out var icgst);
                decimal.TryParse(InterestSGST, out var isgst);
                decimal.TryParse(InterestIGST, out var iigst);
                decimal.TryParse(InterestCess, out var icess);
                decimal.TryParse(InterestAddlCess, out var iacess);
                return icgst + isgst + iigst + icess + iacess;
            }
        }

        /// <summary>
        /// Calculated total penalty from all penalty fields
        /// </summary>
        public decimal TotalPenalty
        {
            get
            {
                // Same rule as TotalInterest: every field that fails to parse in the current
                // culture contributes 0 to the sum.
                decimal.TryParse(PenaltyCGST, out var pcgst);
                decimal.TryParse(PenaltySGST, out var psgst);
                decimal.TryParse(PenaltyIGST, out var pigst);
                decimal.TryParse(PenaltyCess, out var pcess);
                decimal.TryParse(PenaltyAddlCess, out var pacess);
                return pcgst + psgst + pigst + pcess + pacess;
            }
        }

        /// <summary>
        /// Calculated total late fee from all late fee fields
        /// </summary>
        public decimal TotalLateFee
        {
            get
            {
                // Same summing rule as the two totals above, including Cess and additional Cess
                // regardless of the surcharge settings.
                decimal.TryParse(LateFeeCGST, out var lcgst);
                decimal.TryParse(LateFeeSGST, out var lsgst);
                decimal.TryParse(LateFeeIGST, out var ligst);
                decimal.TryParse(LateFeeCess, out var lcess);
                decimal.TryParse(LateFeeAddlCess, out var lacess);
                return lcgst + lsgst + ligst + lcess + lacess;
            }
        }

        #endregion

        #region Additional Properties

        private string _selectedSubDetailType;
        /// <summary>
        /// Text chosen from SubDetailTypeList. MapToDTO turns it into I1 only for adjustment types
        /// 3, 4 and 5, and writes 0 for every other type and for text that matches no case.
        /// </summary>
        public string SelectedSubDetailType
        {
            get { return _selectedSubDetailType; }
            set { _selectedSubDetailType = value; onPropertyChanged("SelectedSubDetailType"); }
        }

        private long _tmpVchCode;
        /// <summary>
        /// Passed through MapToDTO and LoadFromDTO unchanged; nothing else here reads or writes it
        /// besides the default 0.
        /// </summary>
        public long TmpVchCode
        {
            get { return _tmpVchCode; }
            set { _tmpVchCode = value; onPropertyChanged("TmpVchCode"); }
        }

        private short _i1;
        /// <summary>
        /// Holds the I1 code read by LoadFromDTO; MapToDTO does not read this property but rebuilds
        /// I1 from SelectedSubDetailType.
        /// </summary>
        public short I1
        {
            get { return _i1; }
            set { _i1 = value; onPropertyChanged("I1"); }
        }

        private short _tmpZeroTaxType;
        /// <summary>
        /// Passed through MapToDTO and LoadFromDTO unchanged, with 0 as the default.
        /// </summary>
        public short TmpZeroTaxType
        {
            get { return _tmpZeroTaxType; }
            set { _tmpZeroTaxType = value; onPropertyChanged("TmpZeroTaxType"); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Built in the constructor around executeSave; the command parameter is ignored.
        /// </summary>
        public ICommand SaveCommand { get; set; }
        #endregion


        #region Constructor

        /// <summary>
        /// Parameterless construction means non-popup mode, so Back raises RequestClose and Save
        /// takes the local path.
        /// </summary>
        public FrmGSTInfoViewModel() : this(false)
        {
        }

        /// <summary>
        /// Builds the menu, the three-entry payment list and the defaults, then the command.
        /// GSTPaymentType is not set here, so it stays null until a loader or the user picks one,
        /// and validateForm rejects a save before that.
        /// </summary>
        public FrmGSTInfoViewModel(bool isPopup)
        {
            this.isPopupMode = isPopup;

            // Initialize TopMenu
            initializeTopMenu();

            // Initialize GSTPaymentTypeList
            initializeGSTPaymentTypeList();

            // Initialize Default Values
            initializeDefaults();

            // Initialize Commands
            SaveCommand = new RelayCommand(executeSave);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Populates this ViewModel from GSTInfoData (used in popup mode from Account entry)
        /// </summary>
        public void SetData(GSTInfoData data)
        {
            // A null argument leaves every field as it was, with no notification.
            if (data == null) return;

            // RecType is not changed here, so the setter rebuilds sub-details only if an earlier
            // call already set RecType to 2; the dropdown lists are also left as previously
            // loaded.
            GSTPaymentType = data.GSTPaymentType ?? "";
            // A missing period falls back to today's date in dd/MM/yyyy, which, unlike the
            // voucher-based loaders, is not moved to a month end.
            PeriodEnding = data.PeriodEnding ?? DateTime.Now.ToString("dd/MM/yyyy");
            // Missing amounts become "0.00" and missing challan or bank text an empty string,
            // matching initializeDefaults; the _acc account totals, rates, BankAcType and BankAcNo
            // are not touched.
            TaxAmountCGST = data.TaxAmountCGST ?? "0.00";
            TaxAmountSGST = data.TaxAmountSGST ?? "0.00";
            TaxAmountIGST = data.TaxAmountIGST ?? "0.00";
            TaxAmountCess = data.TaxAmountCess ?? "0.00";
            TaxAmountAddlCess = data.TaxAmountAddlCess ?? "0.00";

            InterestCGST = data.InterestCGST ?? "0.00";
            InterestSGST = data.InterestSGST ?? "0.00";
            InterestIGST = data.InterestIGST ?? "0.00";
            InterestCess = data.InterestCess ?? "0.00";
            InterestAddlCess = data.InterestAddlCess ?? "0.00";

            PenaltyCGST = data.PenaltyCGST ?? "0.00";
            PenaltySGST = data.PenaltySGST ?? "0.00";
            PenaltyIGST = data.PenaltyIGST ?? "0.00";
            PenaltyCess = data.PenaltyCess ?? "0.00";
            PenaltyAddlCess = data.PenaltyAddlCess ?? "0.00";

            LateFeeCGST = data.LateFeeCGST ?? "0.00";
            LateFeeSGST = data.LateFeeSGST ?? "0.00";
            LateFeeIGST = data.LateFeeIGST ?? "0.00";
            LateFeeCess = data.LateFeeCess ?? "0.00";
            LateFeeAddlCess = data.LateFeeAddlCess ?? "0.00";

            ChallanNo = data.ChallanNo ?? "";
            ChallanDate = data.ChallanDate ?? "";
            ChequeDDNo = data.ChequeDDNo ?? "";
            ChequeDDDate = data.ChequeDDDate ?? "";
            BankName = data.BankName ?? "";
            BankCode = data.BankCode ?? "";
        }

        /// <summary>
        /// Populates this ViewModel from the AccDetail list (used in popup mode from Account entry)
        /// Extracts GST amounts by account tax type and sets VoucherDate, RecType
        /// </summary>
        public void SetDataFromAccEntries(List<Controller.DTOs.AccDetail> accEntries, DateTime vchDate, int inputMode, int recType)
        {
            // Each total is paired with a has flag so a tax kind with no matching account leaves
            // its TaxAmount string as it was instead of overwriting it with 0.00.
            decimal cgstTotal = 0m;
            decimal igstTotal = 0m;
            decimal sgstTotal = 0m;
            decimal cessTotal = 0m;
            decimal addlCessTotal = 0m;

            bool hasCGST = false;
            bool hasIGST = false;
            bool hasSGST = false;
            bool hasCess = false;
            bool hasAddlCess = false;

            // Set before anything below assigns GSTPaymentType, so the setter already sees the new
            // mode when the default type is chosen.
            RecType = (short)recType;

            if (accEntries != null)
            {
                foreach (var detail in accEntries)
                {
                    // Entries without an account master carry no tax type and are skipped
                    // entirely.
                    if (detail.tmpAccMast == null) continue;

                    int taxType = detail.tmpAccMast.TaxType;
                    decimal amt = (decimal)detail.AmtMainCur;

                    // Force negative for debit entries
                    if (detail.AmountType == 1) // AmountType 1 (Debit) implies negative
                        amt = -Math.Abs(amt);

                    // Tax type 72, 82, 92 → CGST
                    if (taxType == 72 || taxType == 82 || taxType == 92)
                    {
                        // The code treats AmountType 1 as debit and makes it negative first. Here
                        // a value already negative stays, a value of 0.0001 or more stays
                        // positive, and only a tiny positive below 0.0001 flips; e.g. a debit of
                        // 500 adds -500, a positive entry of 500 adds 500, and 0.00005 adds
                        // -0.00005.
                        if (amt < ZERO_VAL)
                            amt = forceNegative(amt);
                        else
                            amt = Math.Abs(amt);
                        // The code lists of the five blocks are disjoint, so each entry feeds at
                        // most one total even though every block is tested.
                        cgstTotal += amt;
                        hasCGST = true;
                    }

                    // Tax type 73, 83, 91 → IGST
                    if (taxType == 73 || taxType == 83 || taxType == 91)
                    {
                        if (amt < ZERO_VAL)
                            amt = forceNegative(amt);
                        else
                            amt = Math.Abs(amt);
                        // Same sign rule as the CGST block; IGST codes 73, 83 and 91 accumulate
                        // here.
                        igstTotal += amt;
                        hasIGST = true;
                    }

                    // Tax type 71, 81, 93 → SGST
                    if (taxType == 71 || taxType == 81 || taxType == 93)
                    {
                        if (amt < ZERO_VAL)
                            amt = forceNegative(amt);
                        else
                            amt = Math.Abs(amt);
                        // Same sign rule; SGST codes 71, 81 and 93 accumulate here.
                        sgstTotal += amt;
                        hasSGST = true;
                    }

                    // Tax type 74, 84 → Cess
                    if (taxType == 74 || taxType == 84)
                    {
                        if (amt < ZERO_VAL)
                            amt = forceNegative(amt);
                        else
                            amt = Math.Abs(amt);
                        // Same sign rule; Cess codes 74 and 84 accumulate here.
                        cessTotal += amt;
                        hasCess = true;
                    }

                    // Tax type 75 → AddlCess
                    if (taxType == 75)
                    {
                        if (amt < ZERO_VAL)
                            amt = forceNegative(amt);
                        else
                            amt = Math.Abs(amt);
                        // Same sign rule; only code 75 accumulates into additional Cess.
                        addlCessTotal += amt;
                        hasAddlCess = true;
                    }
                }
            }

            // Store raw extracted amounts in private fields
            _accCGSTAmount = cgstTotal;
            // Signed totals are kept for MapToDTO and validation; e.g. CGST entries of -300 and
            // 100 leave -200 here.
            _accIGSTAmount = igstTotal;
            _accSGSTAmount = sgstTotal;
            _accCessAmount = cessTotal;
            _accAddlCessAmount = addlCessTotal;

            // Set TaxAmount properties only when corresponding taxType exists
            if (hasCGST) TaxAmountCGST = Math.Abs(cgstTotal).ToString("0.00");
            // The displayed amounts drop the sign, so the -200 above shows as 200.00.
            if (hasIGST) TaxAmountIGST = Math.Abs(igstTotal).ToString("0.00");
            if (hasSGST) TaxAmountSGST = Math.Abs(sgstTotal).ToString("0.00");
            if (hasCess) TaxAmountCess = Math.Abs(cessTotal).ToString("0.00");
            if (hasAddlCess) TaxAmountAddlCess = Math.Abs(addlCessTotal).ToString("0.00");

            // Calculate total amount as sum of absolutes (no sign adjustment)
            decimal totalAmount = Math.Abs(cgstTotal) + Math.Abs(igstTotal) + Math.Abs(sgstTotal) + Math.Abs(cessTotal) + Math.Abs(addlCessTotal);
            // Amount adds absolute totals, so opposite signs across taxes do not cancel: CGST -200
            // and SGST 200 give 400.00.
            Amount = totalAmount.ToString("0.00");

            // Set voucher date
            VchDate = vchDate;

            // Calculate PeriodEnding based on month logic
            DateTime begDate = Controller.Constants.CompSettings.BegFY;
            // The financial year's start month comes from company settings here, whereas the
            // list-based SetData overload takes it as a parameter.
            DateTime peDate = calculatePeriodEndingDate(vchDate, begDate.Month);
            PeriodEnding = peDate.ToString("dd/MM/yyyy");

            // Set Challan/Cheque dates to same as vchDate
            ChallanDate = vchDate.ToString("dd/MM/yyyy");
            // Both dates default to the voucher date; for RecType 2 MapToDTO later replaces them
            // with VchDate anyway.
            ChequeDDDate = vchDate.ToString("dd/MM/yyyy");

            // Populate GSTPaymentTypeList and set default PaymentType based on RecType
            if (recType == 1) // GST Payment
            {
                // GetPaymentTypeList is called without the deductor flag, so the list holds only
                // Regular and RCM Payment and the default becomes Regular Payment.
                GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList());
                if (GSTPaymentTypeList.Count > 0)
                {
                    GSTPaymentType = GSTPaymentTypeList[0];
                }
            }
            else if (recType == 2) // GST Adjustment
            {
                // The first adjustment entry is Cross Adjustment, so it becomes the default; with
                // RecType already 2 the setter also rebuilds SubDetailTypeList, which is empty for
                // that type.
                GSTAdjustmentTypeList = new ObservableCollection<string>(GetAdjustmentTypeList());
                if (GSTAdjustmentTypeList.Count > 0)
                {
                    GSTPaymentType = GSTAdjustmentTypeList[0];
                }
            }
            else
            {
                // Default fallback
                if (GSTPaymentTypeList == null || GSTPaymentTypeList.Count == 0)
                {
                    // For any other RecType an existing list and selection are kept; only a
                    // missing or empty list and an empty selection are filled.
                    GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList());
                }
                if (GSTPaymentTypeList.Count > 0 && string.IsNullOrEmpty(GSTPaymentType))
                {
                    GSTPaymentType = GSTPaymentTypeList[0];
                }
            }

            // Replacing collections raises nothing, and the GSTPaymentType setter skips unchanged
            // text, so all four names are raised here to make the view reread both lists, the
            // active options and the selection.
            onPropertyChanged("GSTPaymentTypeList");
            onPropertyChanged("GSTAdjustmentTypeList");
            onPropertyChanged("GSTPaymentTypeOptions");
            onPropertyChanged("GSTPaymentType");
        }

        /// <summary>
        /// Populates this ViewModel from extracted amounts (used in popup mode from Account entry)
        /// </summary>
        public void SetDataFromAmounts(double salePurcAmt, double cgstAmt, double sgstAmt, double igstAmt, double cessAmt, double addCessAmt, DateTime vchDate, int inputMode, int recType)
        {
            // Store RecType
            RecType = (short)recType;

            // Store raw extracted amounts directly in private fields
            _accCGSTAmount = (decimal)cgstAmt;
            // Casting double to decimal throws OverflowException for NaN, infinities or values
            // beyond decimal's range, before any display field is touched. Amounts are stored with
            // their given signs, without the debit rule or tolerance flip used for account
            // entries.
            _accIGSTAmount = (decimal)igstAmt;
            _accSGSTAmount = (decimal)sgstAmt;
            _accCessAmount = (decimal)cessAmt;
            _accAddlCessAmount = (decimal)addCessAmt;

            // Set TaxAmount properties only when corresponding amount is non-zero
            if (!CommonFnc.ifZero(cgstAmt))
                TaxAmountCGST = Math.Abs(cgstAmt).ToString("0.00");
            // Zero is judged by CommonFnc.ifZero on the double value rather than by a has flag; an
            // amount it reports as zero keeps the TaxAmount string it already had.
            if (!CommonFnc.ifZero(igstAmt))
                TaxAmountIGST = Math.Abs(igstAmt).ToString("0.00");
            if (!CommonFnc.ifZero(sgstAmt))
                TaxAmountSGST = Math.Abs(sgstAmt).ToString("0.00");
            if (!CommonFnc.ifZero(cessAmt))
                TaxAmountCess = Math.Abs(cessAmt).ToString("0.00");
            if (!CommonFnc.ifZero(addCessAmt))
                TaxAmountAddlCess = Math.Abs(addCessAmt).ToString("0.00");

            // Calculate total amount as sum of absolutes (no sign adjustment)
            decimal totalAmount = Math.Abs((decimal)cgstAmt) + Math.Abs((decimal)igstAmt) + Math.Abs((decimal)sgstAmt) + Math.Abs((decimal)cessAmt) + Math.Abs((decimal)addCessAmt);
            // Same absolute-sum total as the account-based loader; e.g. CGST 90 and SGST -90 give
            // 180.00.
            Amount = totalAmount.ToString("0.00");

            // Set voucher date and period ending
            VchDate = vchDate;

            // Calculate PeriodEnding based on month logic
            DateTime begDate = Controller.Constants.CompSettings.BegFY;
            // Same period rule as SetDataFromAccEntries, using the company's financial-year start
            // month.
            DateTime peDate = calculatePeriodEndingDate(vchDate, begDate.Month);
            PeriodEnding = peDate.ToString("dd/MM/yyyy");

            // Set Challan/Cheque dates to same as vchDate
            ChallanDate = vchDate.ToString("dd/MM/yyyy");
            ChequeDDDate = vchDate.ToString("dd/MM/yyyy");

            // Populate GSTPaymentTypeList and set default PaymentType based on RecType
            if (recType == 1) // GST Payment
            {
                // Dropdown setup and notifications repeat the account-based loader: Regular
                // Payment for RecType 1, Cross Adjustment for RecType 2, otherwise only fill what
                // is empty.
                GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList());
                if (GSTPaymentTypeList.Count > 0)
                {
                    GSTPaymentType = GSTPaymentTypeList[0];
                }
            }
            else if (recType == 2) // GST Adjustment
            {
                GSTAdjustmentTypeList = new ObservableCollection<string>(GetAdjustmentTypeList());
                if (GSTAdjustmentTypeList.Count > 0)
                {
                    GSTPaymentType = GSTAdjustmentTypeList[0];
                }
            }
            else
            {
                // Default fallback
                if (GSTPaymentTypeList == null || GSTPaymentTypeList.Count == 0)
                {
                    GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList());
                }
                if (GSTPaymentTypeList.Count > 0 && string.IsNullOrEmpty(GSTPaymentType))
                {
                    GSTPaymentType = GSTPaymentTypeList[0];
                }
            }

            onPropertyChanged("GSTPaymentTypeList");
            onPropertyChanged("GSTAdjustmentTypeList");
            onPropertyChanged("GSTPaymentTypeOptions");
            onPropertyChanged("GSTPaymentType");
        }

        #endregion

        #region Private Methods - Initialization

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "GST Payment Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        private void executeBack(object obj)
        {
            // In popup mode the owner is told through CloseRequested and RequestClose is not
            // raised.
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void initializeGSTPaymentTypeList()
        {
            // Includes TDS (GST) Payment, which GetPaymentTypeList adds only for a tax deductor;
            // this list is shown until a loader replaces it.
            GSTPaymentTypeList = new ObservableCollection<string>
            {
                "Regular Payment",
                "RCM Payment",
                "TDS (GST) Payment"
            };
        }

        private void initializeDefaults()
        {
            // RecType 0 makes GSTPaymentTypeOptions return the payment list. Challan and cheque
            // numbers and dates, bank name and code and both selections stay null, which MapToDTO
            // turns into empty strings or VchDate.
            SrNo = 0;
            RecType = 0;
            Type = 0;
            // Both VchDate and PeriodEnding use the local clock; PeriodEnding here is today, not a
            // month end.
            VchDate = DateTime.Now;
            Amount = "0.00";
            Description = string.Empty;
            PeriodEnding = DateTime.Now.ToString("dd/MM/yyyy");

            TaxAmountCGST = "0.00";
            TaxAmountSGST = "0.00";
            TaxAmountIGST = "0.00";
            TaxAmountCess = "0.00";
            TaxAmountAddlCess = "0.00";

            CGSTRate = "0.00";
            SGSTRate = "0.00";
            IGSTRate = "0.00";
            CessRate = "0.00";
            AddlCessRate = "0.00";

            InterestCGST = "0.00";
            InterestSGST = "0.00";
            InterestIGST = "0.00";
            InterestCess = "0.00";
            InterestAddlCess = "0.00";

            PenaltyCGST = "0.00";
            PenaltySGST = "0.00";
            PenaltyIGST = "0.00";
            PenaltyCess = "0.00";
            PenaltyAddlCess = "0.00";

            LateFeeCGST = "0.00";
            LateFeeSGST = "0.00";
            LateFeeIGST = "0.00";
            LateFeeCess = "0.00";
            LateFeeAddlCess = "0.00";

            BankAcType = string.Empty;
            BankAcNo = string.Empty;

            TmpVchCode = 0;
            I1 = 0;
            TmpZeroTaxType = 0;
        }
        #endregion

        #region Private Methods - Save

        private void executeSave(object obj)
        {
            // Validate form before saving
            if (!validateForm())
            {
                return; // Validation failed, stay open for correction
            }

            // A popup sends a snapshot of the string fields to the SaveRequested subscriber and
            // returns, without mapping anything; rates, Description, BankAcType, BankAcNo and the
            // sub-detail are not in that snapshot.
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, new GSTInfoData
                {
                    GSTPaymentType = GSTPaymentType,
                    PeriodEnding = PeriodEnding,
                    TaxAmountCGST = TaxAmountCGST,
                    TaxAmountSGST = TaxAmountSGST,
                    TaxAmountIGST = TaxAmountIGST,
                    TaxAmountCess = TaxAmountCess,
                    TaxAmountAddlCess = TaxAmountAddlCess,
                    InterestCGST = InterestCGST,
                    InterestSGST = InterestSGST,
                    InterestIGST = InterestIGST,
                    InterestCess = InterestCess,
                    InterestAddlCess = InterestAddlCess,
                    PenaltyCGST = PenaltyCGST,
                    PenaltySGST = PenaltySGST,
                    PenaltyIGST = PenaltyIGST,
                    PenaltyCess = PenaltyCess,
                    PenaltyAddlCess = PenaltyAddlCess,
                    LateFeeCGST = LateFeeCGST,
                    LateFeeSGST = LateFeeSGST,
                    LateFeeIGST = LateFeeIGST,
                    LateFeeCess = LateFeeCess,
                    LateFeeAddlCess = LateFeeAddlCess,
                    ChallanNo = ChallanNo,
                    ChallanDate = ChallanDate,
                    ChequeDDNo = ChequeDDNo,
                    ChequeDDDate = ChequeDDDate,
                    BankName = BankName,
                    BankCode = BankCode
                });
                return;
            }

            // Outside popup mode any exception from saveGSTPaymentDetails is caught and shown as
            // an error popup with its message, so it does not escape the command; the success
            // popup appears only when no exception was thrown.
            try
            {
                // Save logic for GST payment details
                saveGSTPaymentDetails();

                // Show success message
                PopupService.Instance.ShowSuccess("Success", "GST Payment Details saved successfully!");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error saving GST Payment Details: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks stop at the first failure: a type must be chosen, period text must exist, and
        /// only for payments (RecType 1) do the tax rules in ValidateGSTIndiaData run with the
        /// company dealer type. Adjustments skip that last step entirely.
        /// </summary>
        private bool validateForm()
        {
            // Validate GST Payment Type is selected
            if (string.IsNullOrWhiteSpace(GSTPaymentType))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please select GST Payment Type.");
                return false;
            }

            // Validate Period Ending is entered
            if (string.IsNullOrWhiteSpace(PeriodEnding))
            {
                // Only presence is checked; text that cannot be parsed as a date still passes, and
                // MapToDTO then uses VchDate for the record date.
                PopupService.Instance.ShowWarning("Validation Error", "Please enter Period Ending date.");
                return false;
            }

            // Validate GST-India tax amount rules
            if (RecType == 1 && !ValidateGSTIndiaData(Controller.Constants.CompSettings.TypeOfDealer))
            {
                return false; // Validation failed, user chose to stay for correction
            }

            return true;
        }

        private bool isTaxAmountBlank()
        {
            return (string.IsNullOrWhiteSpace(TaxAmountCGST) || TaxAmountCGST == "0.00") &&
                   (string.IsNullOrWhiteSpace(TaxAmountSGST) || TaxAmountSGST == "0.00") &&
                   (string.IsNullOrWhiteSpace(TaxAmountIGST) || TaxAmountIGST == "0.00") &&
                   (string.IsNullOrWhiteSpace(TaxAmountCess) || TaxAmountCess == "0.00") &&
                   (string.IsNullOrWhiteSpace(TaxAmountAddlCess) || TaxAmountAddlCess == "0.00");
        }

        private bool validateCGSTAdjustment()
        {
            // CGST Adjustment amount should match account amounts
            decimal.TryParse(TaxAmountCGST, out var adjustmentAmt);
            decimal accountAmt = Math.Abs(_accCGSTAmount);

            if (adjustmentAmt > decimal.Zero && !areEqual(adjustmentAmt, accountAmt) && accountAmt > decimal.Zero)
            {
                string msg = string.Format("'CGST' Adjustment Amount Rs. {0:N2} is not equal to Amount of 'CGST' Account(s) Rs. {1:N2}. Do you want to continue?", adjustmentAmt, accountAmt);
                if (!PopupService.Instance.AskYesNo(msg, "Warning"))
                    return false;
            }

            return true;
        }

        private void saveGSTPaymentDetails()
        {
            // Map ViewModel to DTO
            var dto = MapToDTO();
        }

        /// <summary>
        /// Maps ViewModel properties to GstJvDTO for database save
        /// </summary>
        public GstJvDTO MapToDTO()
        {
            // Parse enum types
            short typeFlag = (RecType == 1) 
                ? (short)StringToGSTPaymentType(GSTPaymentType ?? "")
                : (short)StringToGSTAdjustmentType(GSTPaymentType ?? "");

            // Parse VchDate from PeriodEnding
            DateTime vchDate = parseNullableDate(PeriodEnding) ?? VchDate;

            // Map SubDetailType (I1)
            short i1 = 0;
            // Above, the same text is read as a payment type when RecType is 1 and as an
            // adjustment type otherwise, with unknown text giving 0 either way. The DTO date comes
            // from the PeriodEnding text, falling back to the VchDate property only when that text
            // fails to parse.
            if (RecType == 2)
            {
                int adjType = StringToGSTAdjustmentType(GSTPaymentType ?? "");
                // For types 3 and 4 I1 takes the adjustment sub-detail code and for 5 the reclaim
                // code, so the shared text "Any Other" saves as 7 or 101 depending on the type;
                // all other records keep I1 at 0.
                if (adjType == (int)GSTAdjustmentTypes.ITCReversalIneligibleITC || 
                    adjType == (int)GSTAdjustmentTypes.OutputTaxReversal)
                {
                    i1 = (short)getAdjustmentSubDetailType(SelectedSubDetailType ?? "");
                }
                else if (adjType == (int)GSTAdjustmentTypes.ITCReclaim)
                {
                    i1 = (short)getReclaimSubDetailCode(SelectedSubDetailType ?? "");
                }
            }

            // Parse amounts
            decimal cgstAmt, sgstAmt, igstAmt, cessAmt, acessAmt, totalAmt;
            // Any RecType other than 1 takes the adjustment path for amounts, although only
            // RecType 2 clears the challan details and charges further down.
            if (RecType == 1)
            {
                // GST Payment (RecType=1): Use user-entered amounts
                cgstAmt = parseDecimal(TaxAmountCGST);
                sgstAmt = parseDecimal(TaxAmountSGST);
                igstAmt = parseDecimal(TaxAmountIGST);
                cessAmt = parseDecimal(TaxAmountCess);
                acessAmt = parseDecimal(TaxAmountAddlCess);
                // Payment totals are plain sums of the parsed strings; e.g. CGST 90, SGST 90 and
                // blanks elsewhere save 90, 90 and a total of 180.
                totalAmt = cgstAmt + sgstAmt + igstAmt + cessAmt + acessAmt;
            }
            else
            {
                int adjType = StringToGSTAdjustmentType(GSTPaymentType ?? "");
                // Reclaim (5) and previous-period input (12) save the typed amounts with their
                // signs as typed.
                if (adjType == (int)GSTAdjustmentTypes.ITCReclaim || adjType == (int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod)
                {
                    // GST Adjustment: ITC Reclaim / Input Claimed for Previous Period: Use user-entered amounts
                    cgstAmt = parseDecimal(TaxAmountCGST);
                    sgstAmt = parseDecimal(TaxAmountSGST);
                    igstAmt = parseDecimal(TaxAmountIGST);
                    cessAmt = parseDecimal(TaxAmountCess);
                    acessAmt = parseDecimal(TaxAmountAddlCess);
                    totalAmt = cgstAmt + sgstAmt + igstAmt + cessAmt + acessAmt;
                }
                else if (adjType == (int)GSTAdjustmentTypes.ITCReversalIneligibleITC ||
                         adjType == (int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod)
                {
                    // GST Adjustment: ITC Reversal / Input to be Claimed in Next Period: Use user-entered forced negative amounts
                    cgstAmt = forceNegative(parseDecimal(TaxAmountCGST));
                    // ITC reversal (3) and next-period input (11) store each amount as negative;
                    // e.g. typed CGST 90 and SGST 90 save as -90 and -90 with total -180, and
                    // LoadFromDTO shows them back as positive 90.00.
                    sgstAmt = forceNegative(parseDecimal(TaxAmountSGST));
                    igstAmt = forceNegative(parseDecimal(TaxAmountIGST));
                    cessAmt = forceNegative(parseDecimal(TaxAmountCess));
                    acessAmt = forceNegative(parseDecimal(TaxAmountAddlCess));
                    totalAmt = forceNegative(parseDecimal(TaxAmountCGST) + parseDecimal(TaxAmountSGST) + parseDecimal(TaxAmountIGST)
                        + parseDecimal(TaxAmountCess) + parseDecimal(TaxAmountAddlCess));
                }
                else if (adjType == (int)GSTAdjustmentTypes.TransitionCreditThroughTran1 ||
                         adjType == (int)GSTAdjustmentTypes.TransitionCreditThroughTran2)
                {
                    // GST Adjustment: Transition Credit Tran-I / Tran-II: Use User-entered amounts
                    cgstAmt = parseDecimal(TaxAmountCGST);
                    // Transition credit through Tran-I and Tran-II (9 and 10) save the typed
                    // amounts as they stand.
                    sgstAmt = parseDecimal(TaxAmountSGST);
                    igstAmt = parseDecimal(TaxAmountIGST);
                    cessAmt = parseDecimal(TaxAmountCess);
                    acessAmt = parseDecimal(TaxAmountAddlCess);
                    totalAmt = cgstAmt + sgstAmt + igstAmt + cessAmt + acessAmt;
                }
                else
                {
                    // Default GST Adjustment: Use auto-extracted account amounts
                    cgstAmt = _accCGSTAmount;
                    // All other adjustment types, such as cross adjustment and output tax
                    // reversal, ignore the typed amounts and save the signed account totals, which
                    // hold whatever the last voucher-based loader stored and are 0 by default.
                    sgstAmt = _accSGSTAmount;
                    igstAmt = _accIGSTAmount;
                    cessAmt = _accCessAmount;
                    acessAmt = _accAddlCessAmount;
                    totalAmt = cgstAmt + sgstAmt + igstAmt + cessAmt + acessAmt;
                }
            }

            // Decide which challan/bank and interest/penalty/late fee fields are kept
            bool isInsert = true;
            // isInsert keeps challan number, cheque number, bank name and bank code; isAdjustment
            // keeps interest, penalty and late fee. Both start true, so payments and any RecType
            // other than 2 keep everything.
            bool isAdjustment = true;
            if (RecType == 2)
            {
                // Challan and bank details are not kept for adjustments
                isInsert = false;
                int adjType = StringToGSTAdjustmentType(GSTPaymentType ?? "");

                // Interest, penalty and late fee are kept only for adjustment types 3, 4, 5, 9 and 10
                if (!(adjType == (int)GSTAdjustmentTypes.ITCReclaim ||
                      adjType == (int)GSTAdjustmentTypes.OutputTaxReversal ||
                      adjType == (int)GSTAdjustmentTypes.ITCReversalIneligibleITC ||
                      adjType == (int)GSTAdjustmentTypes.TransitionCreditThroughTran1 ||
                      adjType == (int)GSTAdjustmentTypes.TransitionCreditThroughTran2 ||
                      adjType == (int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod ||
                      adjType == (int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod))
                {
                    isAdjustment = false;
                }

                // Types 11 and 12 pass the check above but are excluded here, so a type 11 record
                // saves zero charges even when interest was typed.
                if (adjType == (int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod ||
                    adjType == (int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod)
                {
                    isAdjustment = false;
                }
            }

            // Cess charges need STSurcharge, and additional Cess charges need STSurcharge and
            // SurchargeEnableAddCess. The same flags gate both the per-tax fields and their share
            // in the Interest, Penalty and LateFee totals, so each saved total equals the sum of
            // its saved parts.
            bool hasSurChargeCess = Controller.Constants.CompSettings.STSurcharge;
            bool hasSurChargeAddCess = Controller.Constants.CompSettings.STSurcharge && Controller.Constants.CompSettings.SurchargeEnableAddCess;
            
            // Tax amounts and total keep the signs chosen above, while rates are plain parsed
            // values. A blank or unparseable challan or cheque date becomes the VchDate property,
            // and BankAcType and BankAcNo go through for every type.
            var dto = new GstJvDTO
            {
                SrNo = SrNo,
                RecType = RecType,
                Type = typeFlag,
                VchDate = vchDate,
                Description = Description ?? string.Empty,
                Amount = totalAmt,
                CGSTAmt = cgstAmt,
                SGSTAmt = sgstAmt,
                IGSTAmt = igstAmt,
                CessAmt = cessAmt,
                ACessAmt = acessAmt,
                CGSTPrcnt = parseDecimal(CGSTRate),
                SGSTPrcnt = parseDecimal(SGSTRate),
                IGSTPrcnt = parseDecimal(IGSTRate),
                CessPrcnt = parseDecimal(CessRate),
                ACessPrcnt = parseDecimal(AddlCessRate),
                ChallanNo = isInsert ? (ChallanNo ?? string.Empty) : string.Empty,
                ChallanDate = isInsert ? (parseNullableDate(ChallanDate) ?? VchDate) : VchDate,
                ChequeNo = isInsert ? (ChequeDDNo ?? string.Empty) : string.Empty,
                ChequeDate = isInsert ? (parseNullableDate(ChequeDDDate) ?? VchDate) : VchDate,
                BankName = isInsert ? (BankName ?? string.Empty) : string.Empty,
                BankCode = isInsert ? (BankCode ?? string.Empty) : string.Empty,
                BankAcType = BankAcType ?? string.Empty,
                BankAcNo = BankAcNo ?? string.Empty,
                InterestCGST = isAdjustment ? parseDecimal(InterestCGST) : 0m,
                InterestSGST = isAdjustment ? parseDecimal(InterestSGST) : 0m,
                InterestIGST = isAdjustment ? parseDecimal(InterestIGST) : 0m,
                InterestCess = (isAdjustment && hasSurChargeCess) ? parseDecimal(InterestCess) : 0m,
                InterestAcess = (isAdjustment && hasSurChargeAddCess) ? parseDecimal(InterestAddlCess) : 0m,
                Interest = isAdjustment 
                    ? parseDecimal(InterestCGST) + parseDecimal(InterestSGST) + parseDecimal(InterestIGST) 
                      + (hasSurChargeCess ? parseDecimal(InterestCess) : 0m) 
                      + (hasSurChargeAddCess ? parseDecimal(InterestAddlCess) : 0m)
                    : 0m,
                PenaltyCGST = isAdjustment ? parseDecimal(PenaltyCGST) : 0m,
                PenaltySGST = isAdjustment ? parseDecimal(PenaltySGST) : 0m,
                PenaltyIGST = isAdjustment ? parseDecimal(PenaltyIGST) : 0m,
                PenaltyCess = (isAdjustment && hasSurChargeCess) ? parseDecimal(PenaltyCess) : 0m,
                PenaltyAcess = (isAdjustment && hasSurChargeAddCess) ? parseDecimal(PenaltyAddlCess) : 0m,
                Penalty = isAdjustment 
                    ? parseDecimal(PenaltyCGST) + parseDecimal(PenaltySGST) + parseDecimal(PenaltyIGST) 
                      + (hasSurChargeCess ? parseDecimal(PenaltyCess) : 0m) 
                      + (hasSurChargeAddCess ? parseDecimal(PenaltyAddlCess) : 0m)
                    : 0m,
                LateFeeCGST = isAdjustment ? parseDecimal(LateFeeCGST) : 0m,
                LateFeeSGST = isAdjustment ? parseDecimal(LateFeeSGST) : 0m,
                LateFeeIGST = isAdjustment ? parseDecimal(LateFeeIGST) : 0m,
                LateFeeCess = (isAdjustment && hasSurChargeCess) ? parseDecimal(LateFeeCess) : 0m,
                LateFeeAcess = (isAdjustment && hasSurChargeAddCess) ? parseDecimal(LateFeeAddlCess) : 0m,
                LateFee = isAdjustment 
                    ? parseDecimal(LateFeeCGST) + parseDecimal(LateFeeSGST) + parseDecimal(LateFeeIGST) 
                      + (hasSurChargeCess ? parseDecimal(LateFeeCess) : 0m) 
                      + (hasSurChargeAddCess ? parseDecimal(LateFeeAddlCess) : 0m)
                    : 0m,
                tmpVchCode = TmpVchCode,
                I1 = i1,
                tmpZeroTaxType = TmpZeroTaxType
            };

            return dto;
        }

        /// <summary>
        /// Loads ViewModel state from an existing GstJvDTO
        /// </summary>
        public void LoadFromDTO(GstJvDTO dto)
        {
            // A null DTO leaves every field unchanged.
            if (dto == null) return;

            SrNo = dto.SrNo;
            RecType = dto.RecType;
            Type = dto.Type;
            VchDate = dto.VchDate;
            Amount = dto.Amount.ToString("0.00");
            Description = dto.Description;

            // PeriodEnding & GST Payment Type mapping
            if (dto.VchDate != default(DateTime))
            {
                // The stored VchDate becomes the period text, mirroring MapToDTO, which writes the
                // parsed period into VchDate; a default date leaves the previous period text in
                // place.
                PeriodEnding = dto.VchDate.ToString("dd/MM/yyyy");
            }

            // Any RecType other than 1 loads the adjustment list; RecType was already set above,
            // before the selection is assigned.
            if (dto.RecType == 1)
            {
                GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList());
                onPropertyChanged(nameof(GSTPaymentTypeList));
                onPropertyChanged(nameof(GSTPaymentTypeOptions));
                // An unknown code converts to an empty string, so nothing in the list is selected.
                GSTPaymentType = GSTPaymentTypeToString(dto.Type);
            }
            else
            {
                GSTAdjustmentTypeList = new ObservableCollection<string>(GetAdjustmentTypeList());
                onPropertyChanged(nameof(GSTAdjustmentTypeList));
                onPropertyChanged(nameof(GSTPaymentTypeOptions));
                // The setter may already rebuild the sub-detail list, but it skips unchanged text;
                // the explicit call makes the list match dto.Type in both cases.
                GSTPaymentType = GSTAdjustmentTypeToString(dto.Type);
                updateSubDetailList(dto.Type);
                
                // Set SelectedSubDetailType if exists
                if (dto.Type == 4 || dto.Type == 3) // Output Tax Reversal or ITC Reversal
                {
                    // The sub-detail selection is restored only for the types that have a list; an
                    // I1 code that matches no member gives an empty selection.
                    SelectedSubDetailType = getAdjustmentSubDetailString(dto.I1);
                }
                else if (dto.Type == 5) // ITC Reclaim
                {
                    SelectedSubDetailType = getReclaimSubDetailString(dto.I1);
                }
            }

            // Tax Amounts
            TaxAmountCGST = Math.Abs(dto.CGSTAmt).ToString("0.00");
            // Amounts load as absolute values, so negatives saved for types 3 and 11 show as
            // positive, and MapToDTO negates them again on the next save.
            TaxAmountSGST = Math.Abs(dto.SGSTAmt).ToString("0.00");
            TaxAmountIGST = Math.Abs(dto.IGSTAmt).ToString("0.00");
            TaxAmountCess = Math.Abs(dto.CessAmt).ToString("0.00");
            TaxAmountAddlCess = Math.Abs(dto.ACessAmt).ToString("0.00");

            CGSTRate = dto.CGSTPrcnt.ToString("0.00");
            SGSTRate = dto.SGSTPrcnt.ToString("0.00");
            IGSTRate = dto.IGSTPrcnt.ToString("0.00");
            CessRate = dto.CessPrcnt.ToString("0.00");
            AddlCessRate = dto.ACessPrcnt.ToString("0.00");

            // Challan & Bank info
            ChallanNo = dto.ChallanNo;
            // A default DateTime shows as empty text, which MapToDTO later turns back into
            // VchDate.
            ChallanDate = dto.ChallanDate != default(DateTime) ? dto.ChallanDate.ToString("dd/MM/yyyy") : string.Empty;
            ChequeDDNo = dto.ChequeNo;
            ChequeDDDate = dto.ChequeDate != default(DateTime) ? dto.ChequeDate.ToString("dd/MM/yyyy") : string.Empty;
            BankName = dto.BankName;
            BankCode = dto.BankCode;
            BankAcType = dto.BankAcType;
            BankAcNo = dto.BankAcNo;

            // Interest mapping
            if (dto.InterestCGST == decimal.Zero && 
                dto.InterestSGST == decimal.Zero && 
                dto.InterestIGST == decimal.Zero && 
                dto.InterestCess == decimal.Zero && 
                dto.InterestAcess == decimal.Zero && 
                dto.Interest != decimal.Zero)
            {
                // When only the Interest total is non-zero, it is shown in IGST so the amount is
                // not lost; e.g. Interest 500 with every per-tax value 0 gives InterestIGST
                // 500.00, and a later save with charges kept stores 500 in both InterestIGST and
                // Interest.
                InterestCGST = "0.00";
                InterestSGST = "0.00";
                InterestIGST = Math.Abs(dto.Interest).ToString("0.00");
                InterestCess = "0.00";
                InterestAddlCess = "0.00";
            }
            else
            {
                InterestCGST = Math.Abs(dto.InterestCGST).ToString("0.00");
                InterestSGST = Math.Abs(dto.InterestSGST).ToString("0.00");
                InterestIGST = Math.Abs(dto.InterestIGST).ToString("0.00");
                InterestCess = Math.Abs(dto.InterestCess).ToString("0.00");
                InterestAddlCess = Math.Abs(dto.InterestAcess).ToString("0.00");
            }

            // Penalty mapping
            if (dto.PenaltyCGST == decimal.Zero && 
                dto.PenaltySGST == decimal.Zero && 
                dto.PenaltyIGST == decimal.Zero && 
                dto.PenaltyCess == decimal.Zero && 
                dto.PenaltyAcess == decimal.Zero && 
                dto.Penalty != decimal.Zero)
            {
                // Same fallback as interest: a lone Penalty total is shown as PenaltyIGST, with
                // every other penalty field at 0.00.
                PenaltyCGST = "0.00";
                PenaltySGST = "0.00";
                PenaltyIGST = Math.Abs(dto.Penalty).ToString("0.00");
                PenaltyCess = "0.00";
                PenaltyAddlCess = "0.00";
            }
            else
            {
                PenaltyCGST = Math.Abs(dto.PenaltyCGST).ToString("0.00");
                PenaltySGST = Math.Abs(dto.PenaltySGST).ToString("0.00");
                PenaltyIGST = Math.Abs(dto.PenaltyIGST).ToString("0.00");
                PenaltyCess = Math.Abs(dto.PenaltyCess).ToString("0.00");
                PenaltyAddlCess = Math.Abs(dto.PenaltyAcess).ToString("0.00");
            }

            // Late Fee mapping
            LateFeeCGST = Math.Abs(dto.LateFeeCGST).ToString("0.00");
            // Late fees are always loaded per tax as absolute values, with no total fallback.
            LateFeeSGST = Math.Abs(dto.LateFeeSGST).ToString("0.00");
            LateFeeIGST = Math.Abs(dto.LateFeeIGST).ToString("0.00");
            LateFeeCess = Math.Abs(dto.LateFeeCess).ToString("0.00");
            LateFeeAddlCess = Math.Abs(dto.LateFeeAcess).ToString("0.00");

            // Metadata
            TmpVchCode = dto.tmpVchCode;
            // Passed back unchanged; MapToDTO writes TmpVchCode and TmpZeroTaxType from these
            // properties but rebuilds I1 from the sub-detail text.
            I1 = dto.I1;
            TmpZeroTaxType = dto.tmpZeroTaxType;
        }

        /// <summary>Parses decimal string safely</summary>
        private decimal parseDecimal(string value)
        {
            // Parses in the current culture; null, blank or unparseable text yields 0 rather than
            // an error, so a bad entry saves silently as zero.
            decimal.TryParse(value, out decimal result);
            return result;
        }

        /// <summary>Parses nullable date from dd/MM/yyyy format</summary>
        private DateTime? parseNullableDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            
            // The exact dd/MM/yyyy pattern is tried first, with the current culture's date
            // separator, then a general parse in the current culture; text neither accepts returns
            // null, and callers fall back to VchDate.
            if (DateTime.TryParseExact(value, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime result))
                return result;
                
            if (DateTime.TryParse(value, out result))
                return result;
                
            return null;
        }

        #endregion

        #region Private Methods - Helper/Math Functions

        private decimal forceNegative(decimal value)
        {
            // Positive values are negated while zero and negatives pass through; e.g. 25 gives
            // -25, -25 stays -25 and 0 stays 0.
            return value > decimal.Zero ? -value : value;
        }

        private bool isZero(decimal value)
        {
            // E.g. 0.00005 and -0.00009 count as zero, while 0.0001 does not.
            return Math.Abs(value) < ZERO_VAL;
        }

        private bool isNonZero(decimal value)
        {
            // Exact complement of isZero, so a value is always one or the other.
            return Math.Abs(value) >= ZERO_VAL;
        }

        private bool areEqual(decimal value1, decimal value2)
        {
            // Symmetric in its arguments; e.g. 100.00 and 99.99 differ by 0.01 and are unequal,
            // while 100 and 100.00005 are equal.
            return Math.Abs(value1 - value2) < ZERO_VAL;
        }

        private bool isZeroDate(DateTime? date)
        {
            return date == null || date == DateTime.MinValue || date == default(DateTime);
        }

        private DateTime getMonthLastDate(DateTime date)
        {
            // Keeps only the date part; e.g. any day of month 2 in a leap year gives day 29 of
            // that month.
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        private int actualToFinMonth(int actualMonth, int begMonth)
        {
            // Numbers calendar months from the start month as 1; with begMonth 4, month 4 gives 1,
            // month 12 gives 9 and month 2 gives (12-4)+2+1 = 11. Values outside 1 to 12 are not
            // checked.
            if (actualMonth >= begMonth)
                return (actualMonth - begMonth) + 1;
            else
                return (12 - begMonth) + actualMonth + 1;
        }

        // Converts GST PaymentType enum value to display text
        public string GSTPaymentTypeToString(int paymentType)
        {
            // These texts must match StringToGSTPaymentType's cases exactly, because the dropdown
            // text is what gets converted back; unknown codes give an empty string.
            switch (paymentType)
            {
                case (int)GSTPaymentTypes.RegularPayment:
                    return "Regular Payment";
                case (int)GSTPaymentTypes.RCMPayment:
                    return "RCM Payment";
                case (int)GSTPaymentTypes.TDSGSTPayment:
                    return "TDS (GST) Payment";
                default:
                    return string.Empty;
            }
        }

        // Converts display text back to GST PaymentType enum value
        public int StringToGSTPaymentType(string paymentTypeStr)
        {
            // Blank or unrecognised text, after trimming, maps to Regular Payment; matching is
            // exact and case-sensitive.
            if (string.IsNullOrWhiteSpace(paymentTypeStr))
                return (int)GSTPaymentTypes.RegularPayment;

            switch (paymentTypeStr.Trim())
            {
                case "Regular Payment":
                    return (int)GSTPaymentTypes.RegularPayment;
                case "RCM Payment":
                    return (int)GSTPaymentTypes.RCMPayment;
                case "TDS (GST) Payment":
                    return (int)GSTPaymentTypes.TDSGSTPayment;
                default:
                    return (int)GSTPaymentTypes.RegularPayment; // Default fallback
            }
        }

        // Converts GST AdjustmentType enum value to display text
        public string GSTAdjustmentTypeToString(int adjustmentType)
        {
            // Codes without a member give an empty string; the texts must match
            // StringToGSTAdjustmentType's cases for a selection to round-trip.
            switch (adjustmentType)
            {
                case (int)GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST:
                    return "Cross Adjustment (IGST<->CGST/SGST)";
                case (int)GSTAdjustmentTypes.InputOutputAdjustmentSameTax:
                    return "Input/Output Adjustment (Same Tax)";
                case (int)GSTAdjustmentTypes.RCMToRegularAdjustment:
                    return "RCM to Regular Adjustment";
                case (int)GSTAdjustmentTypes.ITCReversalIneligibleITC:
                    return "ITC Reversal/Ineligible ITC";
                case (int)GSTAdjustmentTypes.OutputTaxReversal:
                    return "Output Tax Reversal";
                case (int)GSTAdjustmentTypes.ITCReclaim:
                    return "ITC Reclaim";
                case (int)GSTAdjustmentTypes.TDSToOutputAdjustment:
                    return "TDS to Output Adjustment";
                case (int)GSTAdjustmentTypes.TCSToOutputAdjustment:
                    return "TCS to Output Adjustment";
                case (int)GSTAdjustmentTypes.TransitionCreditThroughTran1:
                    return "Transition Credit Through Tran-I";
                case (int)GSTAdjustmentTypes.TransitionCreditThroughTran2:
                    return "Transition Credit Through Tran-II";
                case (int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod:
                    return "Input to be Claimed in Next period";
                case (int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod:
                    return "Input Claimed for Previous Period";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts display string to GST Adjustment Type integer value
        /// </summary>
        public int StringToGSTAdjustmentType(string adjustmentTypeStr)
        {
            // Blank or unknown text falls back to Cross Adjustment, the same code as a real
            // cross-adjustment selection, so the two cannot be told apart once converted.
            if (string.IsNullOrWhiteSpace(adjustmentTypeStr))
                return (int)GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST; // Default fallback

            switch (adjustmentTypeStr.Trim())
            {
                case "Cross Adjustment (IGST<->CGST/SGST)":
                    return (int)GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST;
                case "Input/Output Adjustment (Same Tax)":
                    return (int)GSTAdjustmentTypes.InputOutputAdjustmentSameTax;
                case "RCM to Regular Adjustment":
                    return (int)GSTAdjustmentTypes.RCMToRegularAdjustment;
                case "ITC Reversal/Ineligible ITC":
                    return (int)GSTAdjustmentTypes.ITCReversalIneligibleITC;
                case "Output Tax Reversal":
                    return (int)GSTAdjustmentTypes.OutputTaxReversal;
                case "ITC Reclaim":
                    return (int)GSTAdjustmentTypes.ITCReclaim;
                case "TDS to Output Adjustment":
                    return (int)GSTAdjustmentTypes.TDSToOutputAdjustment;
                case "TCS to Output Adjustment":
                    return (int)GSTAdjustmentTypes.TCSToOutputAdjustment;
                case "Transition Credit Through Tran-I":
                    return (int)GSTAdjustmentTypes.TransitionCreditThroughTran1;
                case "Transition Credit Through Tran-II":
                    return (int)GSTAdjustmentTypes.TransitionCreditThroughTran2;
                case "Input to be Claimed in Next period":
                    return (int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod;
                case "Input Claimed for Previous Period":
                    return (int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod;
                default:
                    return (int)GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST;
            }
        }

        /// <summary>
        /// Converts string to GSTAdjustmentSubDetailTypes integer value
        /// </summary>
        private int getAdjustmentSubDetailType(string subDetailStr)
        {
            // Blank or unmatched text gives 0, a value no sub-detail member uses, so an I1 of 0
            // means nothing was selected.
            if (string.IsNullOrWhiteSpace(subDetailStr))
                return 0;

            switch (subDetailStr.Trim())
            {
                case "Rule 37(2)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule37_2;
                case "Rule 38":
                    return (int)GSTAdjustmentSubDetailTypes.Rule38;
                case "Rule 42(1)(m)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule42_1_m;
                case "Rule 42(2)(a)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule42_2_a;
                case "Rule 42(2)(b)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule42_2_b;
                case "Rule 43(1)(h)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule43_1_h;
                case "Reversal of ITC":
                    return (int)GSTAdjustmentSubDetailTypes.ReversalOfITC;
                case "Rule 17(5)":
                    return (int)GSTAdjustmentSubDetailTypes.Rule17_5;
                case "Any Other":
                    return (int)GSTAdjustmentSubDetailTypes.AnyOther;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts GSTAdjustmentSubDetailTypes integer value to display string
        /// </summary>
        private string getAdjustmentSubDetailString(int subDetailType)
        {
            // Converts all nine sub-detail codes, including Reversal of ITC, which
            // GetAdjustmentSubDetailList does not offer; unknown codes give an empty string.
            switch (subDetailType)
            {
                case (int)GSTAdjustmentSubDetailTypes.Rule37_2:
                    return "Rule 37(2)";
                case (int)GSTAdjustmentSubDetailTypes.Rule42_1_m:
                    return "Rule 42(1)(m)";
                case (int)GSTAdjustmentSubDetailTypes.Rule42_2_a:
                    return "Rule 42(2)(a)";
                case (int)GSTAdjustmentSubDetailTypes.Rule42_2_b:
                    return "Rule 42(2)(b)";
                case (int)GSTAdjustmentSubDetailTypes.Rule43_1_h:
                    return "Rule 43(1)(h)";
                case (int)GSTAdjustmentSubDetailTypes.ReversalOfITC:
                    return "Reversal of ITC";
                case (int)GSTAdjustmentSubDetailTypes.AnyOther:
                    return "Any Other";
                case (int)GSTAdjustmentSubDetailTypes.Rule17_5:
                    return "Rule 17(5)";
                case (int)GSTAdjustmentSubDetailTypes.Rule38:
                    return "Rule 38";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts string to GSTReclaimSubDetailTypes integer value
        /// </summary>
        private int getReclaimSubDetailCode(string subDetailStr)
        {
            // Blank or unmatched text gives 0; "Any Other" maps to 101 here, while the adjustment
            // converter maps the same text to 7.
            if (string.IsNullOrWhiteSpace(subDetailStr))
                return 0;

            switch (subDetailStr.Trim())
            {
                case "ITC Received from ISD":
                    return (int)GSTReclaimSubDetailTypes.ITCReceivedFromISD;
                case "Any Other":
                    return (int)GSTReclaimSubDetailTypes.AnyOther_Recl;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts GSTReclaimSubDetailTypes integer value to display string
        /// </summary>
        private string getReclaimSubDetailString(int subDetailType)
        {
            // Unknown codes give an empty string, which leaves no reclaim sub-detail selected.
            switch (subDetailType)
            {
                case (int)GSTReclaimSubDetailTypes.ITCReceivedFromISD:
                    return "ITC Received from ISD";
                case (int)GSTReclaimSubDetailTypes.AnyOther_Recl:
                    return "Any Other";
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Public Getter Methods

        /// <summary>
        /// Returns list of GST Payment Types
        /// </summary>
        public List<string> GetPaymentTypeList(bool isUserTaxDeductor = false)
        {
            // Built through GSTPaymentTypeToString so the texts match the converters; TDS (GST)
            // Payment is appended only for a tax deductor.
            var result = new List<string>
            {
                GSTPaymentTypeToString((int)GSTPaymentTypes.RegularPayment),
                GSTPaymentTypeToString((int)GSTPaymentTypes.RCMPayment)
            };

            if (isUserTaxDeductor)
            {
                result.Add(GSTPaymentTypeToString((int)GSTPaymentTypes.TDSGSTPayment));
            }

            return result;
        }

        /// <summary>
        /// Returns list of GST Adjustment Types
        /// </summary>
        public List<string> GetAdjustmentTypeList()
        {
            // Nine entries in display order, not code order; the first, Cross Adjustment, is what
            // SetDataFromAccEntries and SetDataFromAmounts pick by default. Codes 4, 7 and 8 have
            // texts in the converters but are not offered here.
            return new List<string>
            {
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.CrossAdjustmentIGSTCGST_SGST),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.InputOutputAdjustmentSameTax),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.RCMToRegularAdjustment),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.InputToBeClaimedInNextPeriod),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.InputClaimedForPreviousPeriod),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.ITCReversalIneligibleITC),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.ITCReclaim),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.TransitionCreditThroughTran1),
                GSTAdjustmentTypeToString((int)GSTAdjustmentTypes.TransitionCreditThroughTran2)
            };
        }

        /// <summary>
        /// Returns list of GST Adjustment SubDetail Types
        /// </summary>
        public List<string> GetAdjustmentSubDetailList()
        {
            // Order here is display order; each text must match a case in
            // getAdjustmentSubDetailType for a non-zero I1 to be saved.
            return new List<string>
            {
                "Rule 37(2)",
                "Rule 38",
                "Rule 42(1)(m)",
                "Rule 42(2)(a)",
                "Rule 42(2)(b)",
                "Rule 43(1)(h)",
                "Rule 17(5)",
                "Any Other"
            };
        }

        /// <summary>
        /// Returns list of GST Reclaim SubDetail Types
        /// </summary>
        public List<string> GetReclaimSubDetailList()
        {
            // "Any Other" from this list converts through getReclaimSubDetailCode to 101, not to
            // 7.
            return new List<string>
            {
                "ITC Received from ISD",
                "Any Other"
            };
        }

        #endregion

        #region Account Extraction Methods

        /// <summary>
        /// Extracts GST amounts from account entries by account tax type.
        /// </summary>
        internal void extractGSTAmountsFromAccounts(List<Controller.DTOs.AccDetail> accEntries)
        {
            // Reset accumulators
            _accCGSTAmount = 0m;
            // Totals are reset first, so each call replaces rather than adds to an earlier
            // extraction; a null or empty list leaves all five at 0.
            _accSGSTAmount = 0m;
            _accIGSTAmount = 0m;
            _accCessAmount = 0m;
            _accAddlCessAmount = 0m;

            if (accEntries == null || !accEntries.Any())
                return;

            foreach (var detail in accEntries)
            {
                if (detail.tmpAccMast == null)
                    continue;

                int taxType = detail.tmpAccMast.TaxType;
                // AmountType is not consulted here, so the sign comes only from AmtMainCur, with
                // the same tiny-positive flip as elsewhere: 0.00005 becomes -0.00005, 120 stays
                // 120 and -40 stays -40.
                decimal amt = (decimal)detail.AmtMainCur;

                // Keep negative amounts negative, positive amounts positive
                if (amt < ZERO_VAL) 
                    amt = forceNegative(amt);
                else 
                    amt = Math.Abs(amt);

                // Tax types outside these lists are ignored; the case groups match the ones
                // SetDataFromAccEntries uses.
                switch (taxType)
                {
                    case 72: // CGST
                    case 82: // CGST reverse
                    case 92: // CGST adjustment
                        _accCGSTAmount += amt;
                        break;
                    case 73: // IGST
                    case 83: // IGST reverse
                    case 91: // IGST adjustment
                        _accIGSTAmount += amt;
                        break;
                    case 71: // SGST
                    case 81: // SGST reverse
                    case 93: // SGST adjustment
                        _accSGSTAmount += amt;
                        break;
                    case 74: // Cess
                    case 84: // Cess reverse
                        _accCessAmount += amt;
                        break;
                    case 75: // Additional Cess
                        _accAddlCessAmount += amt;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets up the form from the account entries for the Account entry popup consumer.
        /// </summary>
        public void SetData(List<AccDetail> accEntries, short recType, short subRecType, DateTime voucherDate, int begMonth, bool isUserTaxDeductor = false)
        {
            // Extraction runs first, and the TaxAmount strings below are set unconditionally, so a
            // tax kind with no account shows 0.00 here rather than keeping its old text.
            extractGSTAmountsFromAccounts(accEntries);

            // Set header and type values
            RecType = recType;
            // Type takes subRecType directly, and the same code picks the dropdown text below.
            Type = subRecType;

            // Bind absolute extracted amounts to tax groups
            TaxAmountCGST = Math.Abs(_accCGSTAmount).ToString("0.00");
            TaxAmountSGST = Math.Abs(_accSGSTAmount).ToString("0.00");
            TaxAmountIGST = Math.Abs(_accIGSTAmount).ToString("0.00");
            TaxAmountCess = Math.Abs(_accCessAmount).ToString("0.00");
            TaxAmountAddlCess = Math.Abs(_accAddlCessAmount).ToString("0.00");

            // Calculate total amount as sum of absolutes
            decimal totalAmount = Math.Abs(_accCGSTAmount) + Math.Abs(_accSGSTAmount) + Math.Abs(_accIGSTAmount) + Math.Abs(_accCessAmount) + Math.Abs(_accAddlCessAmount);
            // Same absolute-sum rule as the other loaders, so signed totals of opposite sign add
            // up rather than cancel.
            Amount = totalAmount.ToString("0.00");

            // Set voucher date and period ending
            VchDate = voucherDate;
            // begMonth comes from the caller rather than from company settings.
            PeriodEnding = calculatePeriodEndingDate(voucherDate, begMonth).ToString("dd/MM/yyyy");

            // Set Challan/Cheque dates to same as vchDate
            ChallanDate = voucherDate.ToString("dd/MM/yyyy");
            ChequeDDDate = voucherDate.ToString("dd/MM/yyyy");

            // Load dropdowns based on RecType
            if (recType == 1) // GST Payment
            {
                // An unknown subRecType gives an empty selection; TDS appears in the list only
                // when isUserTaxDeductor is true.
                GSTPaymentTypeList = new ObservableCollection<string>(GetPaymentTypeList(isUserTaxDeductor));
                GSTPaymentType = GSTPaymentTypeToString(subRecType);
            }
            else // GST Adjustment
            {
                // Any recType other than 1 is treated as an adjustment. RecType is already set, so
                // the setter may rebuild the sub-detail list; the explicit call covers the case
                // where the text did not change.
                GSTAdjustmentTypeList = new ObservableCollection<string>(GetAdjustmentTypeList());
                GSTPaymentType = GSTAdjustmentTypeToString(subRecType);
                updateSubDetailList(subRecType);
            }

            // GSTPaymentTypeOptions is re-notified here, so a view bound to it reads the current
            // list.
            onPropertyChanged(nameof(GSTPaymentTypeList));
            // GSTPaymentType itself is not raised again here, so an unchanged selection sends no
            // notice to the view.
            onPropertyChanged(nameof(GSTAdjustmentTypeList));
            onPropertyChanged(nameof(GSTPaymentTypeOptions));
        }

        /// <summary>
        /// Updates the sub-detail list dropdown (SubDetailTypeList) when adjustment type changes
        /// </summary>
        private void updateSubDetailList(short subRecType)
        {
            // GST subtotal bindings for sub-detail lists
            if (subRecType == (int)GSTAdjustmentTypes.ITCReversalIneligibleITC || 
                subRecType == (int)GSTAdjustmentTypes.OutputTaxReversal)
            {
                // Types 3 and 4 share the adjustment sub-detail list, type 5 gets the reclaim list
                // and every other code gets an empty list; SelectedSubDetailType is left as it
                // was.
                SubDetailTypeList = new ObservableCollection<string>(GetAdjustmentSubDetailList());
            }
            else if (subRecType == (int)GSTAdjustmentTypes.ITCReclaim)
            {
                SubDetailTypeList = new ObservableCollection<string>(GetReclaimSubDetailList());
            }
            else
            {
                // Default fallback
                SubDetailTypeList = new ObservableCollection<string>();
            }

            onPropertyChanged(nameof(SubDetailTypeList));
        }

        /// <summary>
        /// Calculate the period ending date (last day of the financial month) based on voucher date and month parity
        /// </summary>
        private DateTime calculatePeriodEndingDate(DateTime voucherDate, int begMonth)
        {
            int actualMonth = voucherDate.Month;
            // With begMonth 4: a mid-month voucher in month 5 gives finMonth 2 and the last day of
            // month 4; a mid-month voucher in month 4 gives finMonth 1 and the last day of month
            // 4; a voucher on the last day of any month returns that day.
            int finMonth = actualToFinMonth(actualMonth, begMonth);

            DateTime lastDayOfActualMonth = getMonthLastDate(voucherDate);
            // The month-end test comes first, so a voucher on the last day reports its own month
            // in every financial month.
            if (voucherDate.Date == lastDayOfActualMonth.Date)
            {
                return lastDayOfActualMonth;
            }

            // Only the first financial month uses its own month end; stepping back one month from
            // there would leave the current financial year.
            if (finMonth == 1)
                return getMonthLastDate(voucherDate);
            else
                return getMonthLastDate(voucherDate.AddMonths(-1));
        }

        #endregion

        #region GST-India Data Validation

        /// <summary>
        /// Validates GST tax amounts
        /// - For Regular dealers (TypeOfDealer=0), checks CGST/SGST/IGST/Cess equality with account amounts
        /// - Shows warning messages with Yes/No confirmation
        /// - Returns true if validation passes or user confirms Yes
        /// </summary>
        public bool ValidateGSTIndiaData(int typeOfDealer)
        {
            // Works on the typed strings, parsed with parseDecimal, and compares them with the
            // absolute values of the signed account totals.
            decimal cgstAmt = parseDecimal(TaxAmountCGST);
            decimal sgstAmt = parseDecimal(TaxAmountSGST);
            decimal igstAmt = parseDecimal(TaxAmountIGST);
            decimal cessAmt = parseDecimal(TaxAmountCess);
            decimal acessAmt = parseDecimal(TaxAmountAddlCess);

            // 1. Check if tax amounts are all zero but interest/penalty/late fee exists (Quarterly filers)
            bool isTaxZero = isZero(cgstAmt) && isZero(igstAmt) && isZero(sgstAmt);
            // Step 1 looks only at CGST, IGST and SGST: if all three are zero and any of their
            // interest, penalty or late-fee fields is non-zero, validation passes at once and
            // skips the dealer comparison; Cess figures play no part.
            bool hasInterestPenaltyOrFee = 
                isNonZero(parseDecimal(InterestCGST)) || isNonZero(parseDecimal(InterestSGST)) || isNonZero(parseDecimal(InterestIGST)) ||
                isNonZero(parseDecimal(PenaltyCGST)) || isNonZero(parseDecimal(PenaltySGST)) || isNonZero(parseDecimal(PenaltyIGST)) ||
                isNonZero(parseDecimal(LateFeeCGST)) || isNonZero(parseDecimal(LateFeeSGST)) || isNonZero(parseDecimal(LateFeeIGST));

            if (isTaxZero && hasInterestPenaltyOrFee)
                return true;

            // 2. Check if all tax amounts are zero, prompt Yes/No
            if (isZero(cgstAmt) && isZero(sgstAmt) && isZero(igstAmt) && isZero(cessAmt) && isZero(acessAmt))
            {
                // Answering Yes goes on to the dealer check, where a regular dealer whose account
                // totals are non-zero is still asked about each difference.
                if (!PopupService.Instance.AskYesNo("No Tax account found. Do you want to Continue?", "No Tax Applied !"))
                    return false;
            }

            // 3. For Regular dealers (COMP_TYPE_OF_DEALER_REGULAR = 0)
            if (typeOfDealer == COMP_TYPE_OF_DEALER_REGULAR)
            {
                // Each tax is asked about separately, and a No to any question stops at once;
                // additional Cess is not compared. E.g. typed CGST 100.00 against an account total
                // of -100 passes silently, while 99.99 prompts because the gap of 0.01 exceeds the
                // tolerance.
                if (!areEqual(cgstAmt, Math.Abs(_accCGSTAmount)) && !PopupService.Instance.AskYesNo(
                    string.Format("'CGST' Adjustment Amount Rs. {0:N2} is not equal to Amount of 'CGST' Account(s) Rs. {1:N2}. Do you want to continue?", cgstAmt, Math.Abs(_accCGSTAmount)), 
                    "Difference in Amounts !"))
                {
                    return false;
                }

                if (!areEqual(igstAmt, Math.Abs(_accIGSTAmount)) && !PopupService.Instance.AskYesNo(
                    string.Format("'IGST' Adjustment Amount Rs. {0:N2} is not equal to Amount of 'IGST' Account(s) Rs. {1:N2}. Do you want to continue?", igstAmt, Math.Abs(_accIGSTAmount)), 
                    "Difference in Amounts !"))
                {
                    return false;
                }

                // The SGST caption comes from company settings, so the message names the state tax
                // as configured.
                string sgstCaption = Controller.Constants.CompSettings.GetStateSGSTCaption();
                if (!areEqual(sgstAmt, Math.Abs(_accSGSTAmount)) && !PopupService.Instance.AskYesNo(
                    $"'{sgstCaption}' Adjustment Amount Rs. {sgstAmt:N2} is not equal to Amount of '{sgstCaption}' Account(s) Rs. {Math.Abs(_accSGSTAmount):N2}. Do you want to continue?", 
                    "Difference in Amounts !"))
                {
                    return false;
                }

                if (!areEqual(cessAmt, Math.Abs(_accCessAmount)) && !PopupService.Instance.AskYesNo(
                    string.Format("'Cess' Adjustment Amount Rs. {0:N2} is not equal to Amount of 'Cess' Account(s) Rs. {1:N2}. Do you want to continue?", cessAmt, Math.Abs(_accCessAmount)), 
                    "Difference in Amounts !"))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates period ending date within financial year
        /// </summary>
        public bool ValidatePeriodEndingDate(DateTime periodEndingDate, DateTime begDate, DateTime endDate, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Both bounds are inclusive; on success errorMessage is empty, and on failure it names
            // the range in dd/MM/yyyy.
            if (periodEndingDate < begDate || periodEndingDate > endDate)
            {
                errorMessage = string.Format("Period Ending Date must be within the current financial year ({0:dd/MM/yyyy} to {1:dd/MM/yyyy}).", begDate, endDate);
                return false;
            }
            return true;
        }

        #endregion
    }
}
