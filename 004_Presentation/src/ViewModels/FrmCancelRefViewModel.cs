/*
 * Supports a dialog that clears a pending order, quotation, indent or challan reference, either as
 * a new clearing or by editing a stored one. The constructor copies the caller's values and
 * decides between the parameter-level path and the plain reference path. It loads the matching
 * data from the invoice repository, then sets the captions and fills the editable fields. That
 * order matters because the captions and field values read what the load step stored. On OK,
 * validateSaving re-reads the balance and checks the date, and saveRec signs the entered
 * quantities into the shared DTOs, saves them and may queue a cloud-sync record. RequestClose then
 * tells the view whether the dialog ended with a save or a quit.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{

    /// <summary>
    /// ViewModel for FrmCancelRef — Clear Pending Orders / Quotations screen.
    /// Modes: Add (new clearing) | Modify (edit existing clearing)
    /// </summary>
    public class FrmCancelRefViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved once in the constructor from ServiceRegistry; every balance lookup,
        /// existing-clearing lookup and save in this class goes through it.
        /// </summary>
        private readonly IInvoiceRepository _repo;

        // ── Passed-in parameters ──────────────────────────────────────────────
        private readonly int _repID;
        private readonly long _srVchCode;
        private readonly long _srItemCode;
        private readonly long _srPartyCode;
        private readonly long _srRefCode;
        private readonly long _srVchSeriesCode;
        private readonly int _srVchType;
        private readonly int _srApprovalStatus;
        /// <summary>
        /// Together with _srVchCode and the five parameter strings, this identifies the
        /// parameter-level row in every parameter repository call.
        /// </summary>
        private readonly int _srVchItemGridSN;
        private readonly DateTime _srRefDate;
        /// <summary>
        /// Only tested for being non-empty: when set, Add mode dates the clearing from the
        /// repository's last date for the reference instead of _srRefDate.
        /// </summary>
        private readonly string _srStr1;
        private readonly string _srRefNo;
        private readonly string _srStr3;        // Param1
        private readonly string _srStr4;        // Param2
        private readonly string _srStr5;        // Param3
        private readonly string _srStr6;        // Param4
        private readonly string _srStr7;        // Param5
        /// <summary>
        /// One of the four conditions the constructor requires before taking the parameter path.
        /// </summary>
        private readonly bool _srBool1;
        /// <summary>
        /// Passed to every parameter lookup, shown in ParamInfo when non-zero, and copied to the
        /// parameter DTO on save when MaintainMRPwithParam is on.
        /// </summary>
        private readonly double _srD1;          // MRP

        // ── Working variables ─────────────────────────────────────────────────
        private ReferenceDTO _refData;
        /// <summary>
        /// Set only on the parameter path; in Add it becomes a freshly built clearing row, in
        /// Modify it is the stored clearing row as returned.
        /// </summary>
        private MultiParamStockDataDTO _paramRefData;
        /// <summary>
        /// Chosen once in the constructor, then steers loading, display, validation and saving
        /// between the parameter and plain paths.
        /// </summary>
        private bool _isParamOrder;
        /// <summary>
        /// Set only by loadParamRefDetails; true makes the IfParam helpers subtract the previously
        /// stored parameter quantities.
        /// </summary>
        private bool _cancelRefExist;
        private RefModeEnum _refMode;   // 0=Add 1=Modify
        /// <summary>
        /// Holds 1 or 2, taken from the sign of the balance in Add or of the stored clearing in
        /// Modify; saveRec uses it to choose the sign written to Value1 and Value2.
        /// </summary>
        private int _amtType;
        /// <summary>
        /// True only for the seven repIDs listed in the constructor; when false, saveRec strips any
        /// sign from the entered quantities.
        /// </summary>
        private bool _allowNegative;
        /// <summary>
        /// This flag and _allowNeg4Purc are only ever set to true, by loadRefDetails and only while
        /// _allowNegative holds; they flip the displayed and the saved sign.
        /// </summary>
        private bool _allowNeg4Sale;
        private bool _allowNeg4Purc;
        /// <summary>
        /// True when the parameter row belongs to a purchase order; saveRec then stores the
        /// parameter quantities negated.
        /// </summary>
        private bool _negativeParam;
        /// <summary>
        /// Stored parameter quantities captured in Modify, so a re-save can replace this row's
        /// share in the IfParam sums rather than add to it.
        /// </summary>
        private double _prevParamMainQty;
        private double _prevParamAltQty;

        // ── Popup mode ────────────────────────────────────────────────────────
        private bool _isPopupMode = false;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; OnPropertyChanged(); }
        }

        // ── Events ────────────────────────────────────────────────────────────
        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler<bool>? RequestClose; // true=OK, false=Quit

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters can call this without
        /// an argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // ── Display Properties ────────────────────────────────────────────────
        private string _headingText = "Clear References";
        public string HeadingText
        {
            get => _headingText;
            private set { _headingText = value; OnPropertyChanged(); }
        }

        // Ref No label row + reference number row text
        private string _refNoDisplay = "";
        public string RefNoDisplay
        {
            get => _refNoDisplay;
            // Also raises IsRefNoVisible, because that computed property has no setter of its own
            // to notify the view.
            private set { _refNoDisplay = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsRefNoVisible)); }
        }
        public bool IsRefNoVisible => !string.IsNullOrEmpty(RefNoDisplay);

        // Parametrised info row: "Param - val1, val2, val3, MRP - XXX"
        private string _paramInfo = "";
        public string ParamInfo
        {
            get => _paramInfo;
            // Raises IsParamInfoVisible for the same reason; the row hides whenever setCaptions
            // sets an empty string.
            private set { _paramInfo = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsParamInfoVisible)); }
        }
        public bool IsParamInfoVisible => !string.IsNullOrEmpty(ParamInfo);

        // Alt unit button + label visibility
        public bool IsAltUnitVisible => CompSettings.AlternateUnit;

        // Qty main unit label: "Qty. (Main Unit)" when alt unit on, else "Quantity"
        public string QtyMainUnitLabel =>
            CompSettings.AlternateUnit ? "Qty. (Main Unit)" : "Quantity";

        // Unit names bound to text-box labels
        private string _mainUnitName = "";
        public string MainUnitName
        {
            get => _mainUnitName;
            set { _mainUnitName = value; OnPropertyChanged(); }
        }

        private string _altUnitName = "";
        public string AltUnitName
        {
            get => _altUnitName;
            set { _altUnitName = value; OnPropertyChanged(); }
        }

        // Clearing date text box
        private string _clearingDate;
        /// <summary>
        /// Holds text in dd-MM-yyyy; validateSaving and saveRec parse it with exactly that format
        /// under the invariant culture, so any other layout is rejected.
        /// </summary>
        public string ClearingDate
        {
            get => _clearingDate;
            set { _clearingDate = value; OnPropertyChanged(); }
        }

        // Main qty text box
        private string _qtyMainUnit;
        /// <summary>
        /// Holds the displayed and possibly signed quantity; validation compares only its absolute
        /// value.
        /// </summary>
        public string QtyMainUnit
        {
            get => _qtyMainUnit;
            set { _qtyMainUnit = value; OnPropertyChanged(); }
        }

        // Alt qty text box
        private string _qtyAltUnit;
        /// <summary>
        /// When the alternate unit is off, both loaders copy the main quantity here, so saveRec
        /// still has a value for Value2.
        /// </summary>
        public string QtyAltUnit
        {
            get => _qtyAltUnit;
            set { _qtyAltUnit = value; OnPropertyChanged(); }
        }

        // Remarks text box
        private string _remarks;
        public string Remarks
        {
            get => _remarks;
            set { _remarks = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Exposes the repID-based negative flag to the view.
        /// </summary>
        public bool AllowNegativeMain => _allowNegative;

        // ── Commands ──────────────────────────────────────────────────────────
        public ICommand OkCommand { get; set; }
        /// <summary>
        /// Raises RequestClose with false and leaves the data untouched.
        /// </summary>
        public ICommand QuitCommand { get; }

        // =====================================================================
        // Constructor
        // =====================================================================
        public FrmCancelRefViewModel(
            int repID,
            long vchCode,
            long itemCode,
            long partyCode,
            long refCode,
            int vchType,
            int approvalStatus,
            DateTime refDate,
            string str1,
            string refNo,
            int vchItemGridSN,
            string str3, string str4, string str5, string str6, string str7,
            bool bool1,
            double d1,
            long vchSeriesCode)
        {
            _repo = ServiceRegistry.Resolve<IInvoiceRepository>();

            _repID = repID;
            _srVchCode = vchCode;
            _srItemCode = itemCode;
            _srPartyCode = partyCode;
            _srRefCode = refCode;
            _srVchType = vchType;
            _srApprovalStatus = approvalStatus;
            _srVchItemGridSN = vchItemGridSN;
            _srRefDate = refDate;
            // Null strings become empty, so the later Trim and IsNullOrWhiteSpace calls never
            // receive null.
            _srStr1 = str1 ?? "";
            _srRefNo = refNo ?? "";
            _srStr3 = str3 ?? "";
            _srStr4 = str4 ?? "";
            _srStr5 = str5 ?? "";
            _srStr6 = str6 ?? "";
            _srStr7 = str7 ?? "";
            _srBool1 = bool1;
            _srD1 = d1;
            _srVchSeriesCode = vchSeriesCode;

            OkCommand = new RelayCommand(_ => Ok());
            QuitCommand = new RelayCommand(_ => Quit());

            // ---- Preparing the clearing order ----
            _refData = new ReferenceDTO();

            // Negative entry is allowed for exactly seven repIDs; for every other caller,
            // quantities are saved unsigned.
            _allowNegative = _repID == 1601 || _repID == 1613 || _repID == 1618 ||
                             _repID == 1609 || _repID == 1612 || _repID == 1620 ||
                             _repID == 1603;

            // The parameter path needs all four conditions: repID 1601 or 1603, the caller's flag,
            // the company's multi-parameter stock setting, and a first parameter value. For
            // example, repID 1609 always takes the plain path, even when parameters are supplied.
            _isParamOrder = (_repID == 1601 || _repID == 1603) &&
                             _srBool1 && CompSettings.EnableMultiParamStock &&
                             !string.IsNullOrWhiteSpace(_srStr3);

            // Load unit names
            loadItemMaster();

            // Parameter loading itself calls loadRefDetails, so both branches end with _refData,
            // _refMode and the sign flags filled.
            if (_isParamOrder)
                loadParamRefDetails();
            else
                loadRefDetails();

            // This must follow the load step, because the captions read _refData.VchType,
            // tmpVchCode and Date.
            setCaptions();

            // The text boxes are filled last, after the flags that decide their sign have been
            // set.
            if (_isParamOrder)
                loadVarsAccToParam();
            else
                loadVar();
        }

        // =====================================================================
        // Item master — fetch Unit + AltUnit names
        // =====================================================================
        private void loadItemMaster()
        {
            // Any failure, including a failure to resolve the service, leaves both unit names
            // empty instead of stopping the dialog.
            try
            {
                var masterSvc = ServiceRegistry.Resolve<IMasterServiceRepository>();
                (string unit, string altUnit) = masterSvc.getItemUnitNames(_srItemCode);
                MainUnitName = unit ?? "";
                AltUnitName  = altUnit ?? "";
            }
            catch
            {
                MainUnitName = "";
                AltUnitName  = "";
            }
        }

        // =====================================================================
        // refCode-based clearing (non-parametrised)
        // =====================================================================
        private void loadRefDetails()
        {
            // The repository reports through the ref arguments the stored quantities of any
            // existing clearing row for this reference; its boolean result picks Add or Modify.
            double existCancelRefQty = 0, existCancelRefAltQty = 0;
            bool doCancelRefExist = _repo.ifCancelRefExist(_srRefCode,
                                                           ref existCancelRefQty,
                                                           ref existCancelRefAltQty);

            dbgLog($"[loadRefDetails] RefCode={_srRefCode} VchType={_srVchType} repID={_repID} allowNeg={_allowNegative}");
            dbgLog($"[loadRefDetails] DB: cancelRefExists={doCancelRefExist} existQty={existCancelRefQty} existAltQty={existCancelRefAltQty}");

            if (!doCancelRefExist)
            {
                // ADD mode — get pending balance
                _refMode = RefModeEnum.Add;

                // tmp receives a third balance figure that this path does not use.
                double balQty = 0, balAltQty = 0, tmp = 0;
                _repo.getRefBalancesByRefCode(_srRefCode, ref balQty, ref balAltQty, ref tmp, 0);

                dbgLog($"[loadRefDetails][ADD] DB balance: balQty={balQty} balAltQty={balAltQty}");

                // Defaults to the reference's own date; a non-empty _srStr1 swaps in the
                // repository's last date, but only when that date is above MinValue.
                DateTime refEditDate = _srRefDate;
                if (!string.IsNullOrEmpty(_srStr1))
                {
                    DateTime lastDate = _repo.getRefLastDate(_srRefCode);
                    if (lastDate > DateTime.MinValue)
                        refEditDate = lastDate;
                }

                _refData.Date         = refEditDate;
                _refData.tmpRefCode   = _srRefCode;
                _refData.VchType      = _srVchType;
                _refData.Value1       = balQty;
                _refData.Value2       = balAltQty;
                _refData.tmpMasterCode1 = _srItemCode;
                _refData.tmpMasterCode2 = _srPartyCode;
                // The source voucher code is kept, so tmpVchCode lacks the -1300 marker and
                // setCaptions uses VchType. Below, the sign of the alternate balance decides
                // amtType first and the main balance only when the alternate is zero. For example,
                // Value2 0 with Value1 5 gives 1, and all zero gives 2.
                _refData.tmpVchCode   = _srVchCode;

                // amtType is derived from the sign of the balance
                if (_refData.Value2 > 0) _amtType = 1;
                else if (_refData.Value2 < 0) _amtType = 2;
                else if (_refData.Value1 > 0) _amtType = 1;
                else _amtType = 2;

                // Determine negative-sale / purchase flags from vchtype
                if (_allowNegative)
                {
                    // Sale-side voucher types turn on the sale flag and purchase-side types turn
                    // on the purchase flag; any other type leaves both false. For example, repID
                    // 1601 with a purchase order sets only _allowNeg4Purc.
                    if (_srVchType == VoucherConstants.SALE_ORDER || _srVchType == VoucherConstants.SALE_QUOTATION) _allowNeg4Sale = true;
                    if (_srVchType == VoucherConstants.PURCHASE_ORDER || _srVchType == VoucherConstants.PURCHASE_QUOTATION || _srVchType == VoucherConstants.PURCHASE_INDENT) _allowNeg4Purc = true;
                }

                dbgLog($"[loadRefDetails][ADD] amtType={_amtType} allowNeg4Sale={_allowNeg4Sale} allowNeg4Purc={_allowNeg4Purc}");
                dbgLog($"[loadRefDetails][ADD] refData.Value1={_refData.Value1} Value2={_refData.Value2}");
            }
            else
            {
                // MODIFY mode — load existing clear-ref row
                _refMode = RefModeEnum.Modify;
                // Modify shows the quantities already stored on the clearing row, not the pending
                // balance. Because of that, amtType below is inverted relative to Add: a stored
                // Value1 of 4 gives 2, -4 gives 1, and all zero gives 1.
                _refData.Value1 = existCancelRefQty;
                _refData.Value2 = existCancelRefAltQty;
                _refData.tmpRefCode     = _srRefCode;
                _refData.tmpMasterCode1 = _srItemCode;
                _refData.tmpMasterCode2 = _srPartyCode;
                // The code treats -1300 as the marker of an existing clearing row. setCaptions
                // then falls back to repID, and saveRec keeps the tmpRecType set further down.
                _refData.tmpVchCode     = -1300;
                _refData.VchType        = VoucherConstants.CANCEL_REF;

                // When no stored date and narration come back, the reference date is used and
                // RefNarration stays as it was on the new DTO.
                if (_repo.getCancelRefDateNarration(_srRefCode, out DateTime rDate, out string rNarr))
                {
                    _refData.Date         = rDate;
                    _refData.RefNarration = rNarr;
                }
                else
                {
                    _refData.Date = _srRefDate;
                }

                // Determine amtType from existing Value1 sign
                if (_refData.Value1 > 0)       _amtType = 2;
                else if (_refData.Value1 < 0)  _amtType = 1;
                else if (_refData.Value2 > 0)  _amtType = 2;
                else if (_refData.Value2 < 0)  _amtType = 1;
                else _amtType = 1;

                // Fetch orig vch type from the clearing row
                int origVchType = _repo.getVchTypeFromRefCode(_srRefCode);
                // The voucher type stored for the clearing wins; when the repository returns 0,
                // the caller's type is used instead.
                int vchTypeForFlags = origVchType != 0 ? origVchType : _srVchType;

                // Unlike Add, both flags switch on together, and only when the stored sign matches
                // the side: a positive Value1 on a sale type or a negative one on a purchase type.
                // For example, a sale order stored with Value1 -3 leaves both flags false.
                if (_allowNegative && vchTypeForFlags != 0)
                {
                    bool isSale     = (vchTypeForFlags == VoucherConstants.SALE_ORDER || vchTypeForFlags == VoucherConstants.SALE_QUOTATION);
                    bool isPurchase = (vchTypeForFlags == VoucherConstants.PURCHASE_ORDER || vchTypeForFlags == VoucherConstants.PURCHASE_QUOTATION || vchTypeForFlags == VoucherConstants.PURCHASE_INDENT);
                    if ((isSale && _refData.Value1 > 0) || (isPurchase && _refData.Value1 < 0))
                    {
                        _allowNeg4Sale = true;
                        _allowNeg4Purc = true;
                    }
                }

                // Set here because saveRec skips the recType mapping for rows that carry the -1300
                // marker.
                _refData.tmpRecType = vchType2RecType(vchTypeForFlags);

                dbgLog($"[loadRefDetails][MODIFY] DB existQty={existCancelRefQty} existAltQty={existCancelRefAltQty}");
                dbgLog($"[loadRefDetails][MODIFY] origVchType={origVchType} amtType={_amtType}");
                dbgLog($"[loadRefDetails][MODIFY] allowNeg4Sale={_allowNeg4Sale} allowNeg4Purc={_allowNeg4Purc}");
                dbgLog($"[loadRefDetails][MODIFY] refData.Value1={_refData.Value1} Value2={_refData.Value2}");
            }
        }

        // =====================================================================
        // Param-based clearing
        // =====================================================================
        private void loadParamRefDetails()
        {
            // Reset first, so the IfParam helpers see false unless the stored-row branch below
            // runs.
            _cancelRefExist = false;

            // Looks for a stored parameter clearing row; a tmpVchCode of -1300 on the result means
            // one exists, and any other value means a new clearing is needed.
            _paramRefData = _repo.getCanceledParamRefDetails(
                _srVchCode, _srVchItemGridSN,
                _srStr3, _srStr4, _srStr5, _srStr6, _srStr7,
                _srD1);

            if (_paramRefData.tmpVchCode != -1300)
            {
                _refMode = RefModeEnum.Add;

                // Replaces the lookup result with the source parameter row, which the lines below
                // rewrite into a new clearing row.
                _paramRefData = _repo.getParamRefDets(
                    _srVchCode, _srVchItemGridSN,
                    _srStr3, _srStr4, _srStr5, _srStr6, _srStr7,
                    2, _srD1);

                double altParamQty = 0;
                // Returns the main balance and fills altParamQty through ref. Both are negated
                // below, so a balance of 7 becomes -7, which loadVarsAccToParam shows as 7.
                double balQty = _repo.getParamRefBalances(
                    _srRefCode, _srItemCode,
                    _srStr3, _srStr4, _srStr5, _srStr6, _srStr7,
                    ref altParamQty, _srD1);

                _paramRefData.MainQty = balQty * -1;
                _paramRefData.AltQty  = altParamQty * -1;

                // The source date is kept in OrgDate before Date is replaced with the caller's
                // reference date.
                DateTime origDate = _paramRefData.Date;
                _paramRefData.OrgDate   = origDate;
                _paramRefData.Date      = _srRefDate;
                _paramRefData.VchNo     = "Ref. Cleared";
                _paramRefData.VchType   = VoucherConstants.CANCEL_REF;
                _paramRefData.Param1    = _srStr3;
                _paramRefData.Param2    = _srStr4;
                _paramRefData.Param3    = _srStr5;
                _paramRefData.Param4    = _srStr6;
                _paramRefData.Param5    = _srStr7;
                // Marks the new row with the clearing marker, while OrgVchCode keeps the source
                // voucher.
                _paramRefData.tmpVchCode = -1300;
                _paramRefData.OrgVchCode = _srVchCode;

                // In Add the sign rule uses the caller's voucher type; in Modify it comes from the
                // repository's lookup of the stored parameter row.
                _negativeParam = (_srVchType == VoucherConstants.PURCHASE_ORDER);

                // The plain reference row is rebuilt and loaded as well, because saveRec also
                // saves _refData for the whole reference.
                _refData = new ReferenceDTO();
                loadRefDetails();
                // Forced back to Add, because loadRefDetails sets Modify whenever the reference
                // already has a plain clearing row.
                _refMode = RefModeEnum.Add;
            }
            else
            {
                // The stored quantities are kept so that re-saving replaces this row's share of
                // the total.
                _cancelRefExist = true;
                _refMode = RefModeEnum.Modify;
                _prevParamMainQty = _paramRefData.MainQty;
                _prevParamAltQty  = _paramRefData.AltQty;

                int paramVchType = _repo.getParamVchTypeFromVchCode(
                    _srVchCode, _srVchItemGridSN,
                    _srStr3, _srStr4, _srStr5, _srStr6, _srStr7);

                _negativeParam = (paramVchType == VoucherConstants.PURCHASE_ORDER);

                _refData = new ReferenceDTO();
                // loadRefDetails sets _refMode again from the plain clearing row, so the Modify
                // chosen above stands only when that row also exists.
                loadRefDetails();
            }
        }

        // =====================================================================
        // setCaptions — heading and reference labels
        // =====================================================================
        private void setCaptions()
        {
            string captionHeading;
            string captionOrderNo;

            // An existing voucher type takes precedence over repID.
            int effectiveVchType = _refData.tmpVchCode != -1300L ? _refData.VchType : 0;
            // Rows carrying the -1300 marker, and rows whose VchType is 0, use the repID switch.
            // Plain Add rows keep their source voucher code, so their type decides the caption.
            if (_refData.tmpVchCode != -1300L && effectiveVchType != 0)
            {
                switch (effectiveVchType)
                {
                    case VoucherConstants.SALE_ORDER: case VoucherConstants.PURCHASE_ORDER:
                        captionHeading = "Clear Pending Order";
                        captionOrderNo = "Order No.";
                        break;
                    case VoucherConstants.SALE_QUOTATION: case VoucherConstants.PURCHASE_QUOTATION:
                        captionHeading = "Clear Pending Quotation";
                        captionOrderNo = "Quotation No.";
                        break;
                    case VoucherConstants.PURCHASE_INDENT:
                        captionHeading = "Clear Pending Indent";
                        captionOrderNo = "Indent No.";
                        break;
                    // Any voucher type not listed is captioned as a challan.
                    default:
                        captionHeading = "Clear Pending Challan";
                        captionOrderNo = "Challan No.";
                        break;
                }
            }
            else
            {
                // Derive from repID
                switch (_repID)
                {
                    // The repIDs fall into four caption groups; any unlisted id gets the same
                    // challan text as the explicit challan group.
                    case 1601:
                    case 1603:
                    case 1609:
                    case 1622:
                        captionHeading = "Clear Pending Order";
                        captionOrderNo = "Order No.";
                        break;
                    case 1612:
                    case 1613:
                    case 1615:
                        captionHeading = "Clear Pending Quotation";
                        captionOrderNo = "Quotation No.";
                        break;
                    case 1618:
                    case 1620:
                    case 1621:
                        captionHeading = "Clear Pending Indent";
                        captionOrderNo = "Indent No.";
                        break;
                    case 1606:
                    case 1608:
                    case 1610:
                        captionHeading = "Clear Pending Challan";
                        captionOrderNo = "Challan No.";
                        break;
                    default:
                        captionHeading = "Clear Pending Challan";
                        captionOrderNo = "Challan No.";
                        break;
                }
            }

            HeadingText = captionHeading;
            // Uses the loaded row's date, or the caller's reference date when the row has none.
            string dateStr = _refData.Date != DateTime.MinValue
                ? _refData.Date.ToString("dd-MM-yyyy")
                : _srRefDate.ToString("dd-MM-yyyy");
            // Builds text such as "Order No. - 15  :  Dated - " followed by the formatted date,
            // with the reference number trimmed.
            RefNoDisplay = captionOrderNo + " - " + _srRefNo.Trim() + "  :  Dated - " + dateStr;

            // Only the first three parameters and a non-zero MRP are shown. For example, A, B, an
            // empty value and 250 give "Param - A, B, MRP - 250"; Param4 and Param5 never appear.
            if (_isParamOrder && !string.IsNullOrWhiteSpace(_srStr3))
            {
                string param1Str = "Param - " + _srStr3.Trim();
                if (!string.IsNullOrWhiteSpace(_srStr4)) param1Str += ", " + _srStr4.Trim();
                if (!string.IsNullOrWhiteSpace(_srStr5)) param1Str += ", " + _srStr5.Trim();
                if (_srD1 != 0) param1Str += ", MRP - " + _srD1.ToString();
                ParamInfo = param1Str;
            }
            else
            {
                ParamInfo = "";
            }
        }

        // =====================================================================
        // loadVar — non-param branch
        // Shows the stored quantity with a display sign that depends on the
        // negative-allowed flags.
        // =====================================================================
        private void loadVar()
        {
            // A missing row date shows today's date, so the box always receives text.
            ClearingDate = _refData.Date != DateTime.MinValue
                ? _refData.Date.ToString("dd-MM-yyyy")
                : DateTime.Now.ToString("dd-MM-yyyy");

            // ---- Main qty ----
            double val1 = _refData.Value1;
            // Turns the stored value into a display sign. A positive value is shown negated only
            // with the purchase flag. A zero or negative value keeps its sign with the sale flag
            // and is negated otherwise. For example, stored 5 with the purchase flag shows -5, and
            // stored -5 without the sale flag shows 5.
            if (val1 > 0)
            {
                if (_allowNegative && _allowNeg4Purc) QtyMainUnit = (val1 * -1).ToString();
                else                                  QtyMainUnit = val1.ToString();
            }
            else if (_allowNegative && _allowNeg4Sale)
            {
                QtyMainUnit = val1.ToString(); // keep stored sign as-is
            }
            else
            {
                QtyMainUnit = (val1 * -1).ToString();
            }

            // ---- Alt qty ----
            if (CompSettings.AlternateUnit)
            {
                double val2 = _refData.Value2;
                // Applies the same sign rule to the alternate quantity.
                if (val2 > 0)
                {
                    if (_allowNegative && _allowNeg4Purc) QtyAltUnit = (val2 * -1).ToString();
                    else                                  QtyAltUnit = val2.ToString();
                }
                else if (_allowNegative && _allowNeg4Sale)
                {
                    QtyAltUnit = val2.ToString();
                }
                else
                {
                    QtyAltUnit = (val2 * -1).ToString();
                }
            }
            else
            {
                // Without the alternate unit, the alternate box mirrors the main one, so saveRec
                // writes the same figure to Value2.
                QtyAltUnit = QtyMainUnit;
            }

            // A null narration shows as an empty remark.
            Remarks = _refData.RefNarration ?? "";

            dbgLog($"[loadVar] mode={_refMode} refData.Value1={_refData.Value1} → QtyMainUnit=\"{QtyMainUnit}\" QtyAltUnit=\"{QtyAltUnit}\"");
        }

        // ==========
        // loadVarsAccToParam — param branch
        // ==========
        private void loadVarsAccToParam()
        {
            ClearingDate = _paramRefData.Date != DateTime.MinValue
                ? _paramRefData.Date.ToString("dd-MM-yyyy")
                : DateTime.Now.ToString("dd-MM-yyyy");

            // Parameter quantities are always shown unsigned; saveRec reapplies the sign from
            // _negativeParam.
            QtyMainUnit = Math.Abs(_paramRefData.MainQty).ToString();

            if (CompSettings.AlternateUnit)
                QtyAltUnit = Math.Abs(_paramRefData.AltQty).ToString();
            else
                QtyAltUnit = QtyMainUnit;
        }

        // =====================================================================
        // validateSaving — dual-unit validation
        // =====================================================================
        private bool validateSaving()
        {
            // Clearing date valid
            if (!DateTime.TryParseExact(ClearingDate, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime clearDate))
            {
                // Each check stops at its first failure, showing one message and returning false
                // so Ok does not save.
                PopupService.Instance.FieldInvalidMsg("Clearing Date is not a valid date.", "Invalid Date !");
                return false;
            }

            // Current balance
            DateTime minDate = DateTime.MinValue;
            double balQty = 0, balAltQty = 0, balTmp = 0;

            // Re-reads the balance at save time instead of reusing the figure loaded in the
            // constructor.
            if (_isParamOrder)
            {
                double tmpAlt = 0;
                balQty = _repo.getParamRefBalances(
                    _srRefCode, _srItemCode,
                    _srStr3, _srStr4, _srStr5, _srStr6, _srStr7,
                    ref tmpAlt, _srD1);
                balAltQty = tmpAlt;
            }
            else
            {
                _repo.getRefBalancesByRefCode(_srRefCode, ref balQty, ref balAltQty, ref balTmp, 0);
            }

            dbgLog($"[validateSaving] DB balance before add-back: val1={balQty} val2={balAltQty}");

            // In Modify, the quantity already cleared is added back because re-saving replaces it.
            // For example, a balance of 3 with 2 already cleared gives 5 available, so 5 passes
            // and 6 is rejected.
            if (_refMode == RefModeEnum.Modify)
            {
                if (_isParamOrder)
                {
                    // Uses the stored parameter row's quantities as captured at load time.
                    balQty    = Math.Abs(balQty)    + Math.Abs(_paramRefData.MainQty);
                    balAltQty = Math.Abs(balAltQty) + Math.Abs(_paramRefData.AltQty);
                }
                else
                {
                    double existCRefQty = 0, existCRefAltQty = 0;
                    _repo.ifCancelRefExist(_srRefCode, ref existCRefQty, ref existCRefAltQty);

                    dbgLog($"[validateSaving][MODIFY] DB existQty={existCRefQty} existAltQty={existCRefAltQty}");

                    balQty    = Math.Abs(balQty)    + Math.Abs(existCRefQty);
                    balAltQty = Math.Abs(balAltQty) + Math.Abs(existCRefAltQty);
                }

                dbgLog($"[validateSaving][MODIFY] available after add-back: val1={balQty} val2={balAltQty}");

                // Modify takes its earliest allowed date from the repository and discards the
                // first out value.
                _repo.getNewRefNoDate(_srRefCode, out _, out minDate);
            }
            else
            {
                // In Add, the clearing cannot be dated before the reference itself.
                minDate = _srRefDate;
            }

            // A MinValue bound imposes no limit.
            if (clearDate < minDate && minDate > DateTime.MinValue)
            {
                PopupService.Instance.FieldInvalidMsg(
                    $"Date Can not be Earlier than {minDate:dd-MM-yyyy}", "Invalid Date !");
                return false;
            }

            // The date must also pass FreezingService.ValidDateInCurFY, whose message is shown
            // unchanged.
            if (!Controller.Services.FreezingService.ValidDateInCurFY(clearDate, "Clearing Date", out string valDateMsg))
            {
                PopupService.Instance.FieldInvalidMsg(valDateMsg, "Invalid Date !");
                return false;
            }

            // The sign is ignored, so a displayed -5 is checked as 5; text that does not parse
            // counts as 0.
            double mainQ = 0;
            double.TryParse(QtyMainUnit, out mainQ);
            mainQ = Math.Abs(mainQ);
            int dp = CompSettings.QtyDecimal;

            // The balance is rounded to the company's quantity decimals before the comparison. For
            // example, with 2 decimals a balance of 4.996 becomes 5.00, so an entry of 5 is
            // accepted.
            if (mainQ > Math.Round(Math.Abs(balQty), dp))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Cleared Quantity is more than Balance Quantity", "Invalid Data !");
                return false;
            }

            // The alternate check runs only when the company uses an alternate unit.
            if (CompSettings.AlternateUnit)
            {
                double altQ = 0;
                double.TryParse(QtyAltUnit, out altQ);
                altQ = Math.Abs(altQ);

                if (altQ > Math.Round(Math.Abs(balAltQty), dp))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Cleared Quantity is more than Balance Alt. Quantity", "Invalid Data !");
                    return false;
                }
            }

            return true;
        }

        // =====================================================================
        // saveRec — dual-unit amtType branch
        // =====================================================================
        private bool saveRec()
        {
            // Any exception while building or saving returns false, which keeps the dialog open.
            try
            {
                // Sync clearing date back into DTO
                DateTime.TryParseExact(ClearingDate, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime dParsed);

                double mainQ = 0, altQ = 0;
                double.TryParse(QtyMainUnit, out mainQ);
                double.TryParse(QtyAltUnit,  out altQ);
                // A typed sign survives only for callers that allow negatives; all others store
                // the magnitude.
                if (!_allowNegative) { mainQ = Math.Abs(mainQ); altQ = Math.Abs(altQ); }

                dbgLog($"[saveRec] mode={_refMode} QtyMainUnit=\"{QtyMainUnit}\" QtyAltUnit=\"{QtyAltUnit}\"");
                dbgLog($"[saveRec] parsed: mainQty={mainQ} altQty={altQ} amtType={_amtType} allowNeg4Sale={_allowNeg4Sale} allowNeg4Purc={_allowNeg4Purc}");

                // Ok runs validateSaving first, so the date reaching this line has already parsed
                // once under the same format.
                _refData.Date         = dParsed;
                _refData.RefNarration = Remarks ?? "";

                if (_isParamOrder)
                {
                    _paramRefData.Date = dParsed;
                    // Purchase-order parameter rows are stored negated; all others are stored as
                    // entered.
                    if (_negativeParam) { _paramRefData.MainQty = mainQ * -1; _paramRefData.AltQty = altQ * -1; }
                    else               { _paramRefData.MainQty = mainQ;       _paramRefData.AltQty = altQ; }

                    if (CompSettings.MaintainMRPwithParam)
                        _paramRefData.MRP = _srD1;

                    // The parameter row is saved before the reference's cancel total is read back,
                    // and that total then feeds the IfParam helpers.
                    _repo.saveCanceledParamRefCom(_paramRefData);

                    double cancelQty = 0, cancelAltQty = 0;
                    cancelQty = _repo.getCancelRefQtyForRefCode(_srRefCode, ref cancelAltQty);

                    // amtType 1 stores a negative value unless the purchase flag is on, and
                    // amtType 2 stores a positive value unless the sale flag is on. For example,
                    // Add with a balance of 5 gives amtType 1, so entering 5 without the purchase
                    // flag stores -5.
                    if (_amtType == 1)
                    {
                        if (_allowNegative && _allowNeg4Purc) pushPosValIfParam(mainQ, altQ, cancelQty, cancelAltQty);
                        else pushNegValIfParam(mainQ, altQ, cancelQty, cancelAltQty);
                    }
                    else
                    {
                        if (_allowNegative && _allowNeg4Sale) pushNegValIfParam(mainQ, altQ, cancelQty, cancelAltQty);
                        else pushPosValIfParam(mainQ, altQ, cancelQty, cancelAltQty);
                    }
                }
                else
                {
                    // The plain path applies the same sign table directly to the entered
                    // quantities.
                    if (_amtType == 1)
                    {
                        if (_allowNegative && _allowNeg4Purc) pushPosVal(mainQ, altQ);
                        else pushNegVal(mainQ, altQ);
                    }
                    else
                    {
                        if (_allowNegative && _allowNeg4Sale) pushNegVal(mainQ, altQ);
                        else pushPosVal(mainQ, altQ);
                    }
                }

                // Rows carrying the -1300 marker keep the tmpRecType set during loading.
                if (_refData.tmpVchCode != -1300)
                    _refData.tmpRecType = vchType2RecType(_refData.VchType);

                dbgLog($"[saveRec] BEFORE SAVE → refData.Value1={_refData.Value1} Value2={_refData.Value2} tmpVchCode={_refData.tmpVchCode} tmpRecType={_refData.tmpRecType}");

                // The reference row is saved on both paths, and this result alone decides the
                // return value.
                bool ok = _repo.saveCanceledRefCom(_refData);

                dbgLog($"[saveRec] saveCanceledRefCom returned={ok}");

                // Cloud sync
                if (ok && CompSettings.EnableCloudSync)
                {
                    try
                    {
                        string refJson = buildClearOrAutoAdjRefJson(_refData);
                        string newTempInvCode = "";
                        string refName = "";
                        try
                        {
                            // A late-bound call through dynamic; a missing member or a non-string
                            // result throws and is caught below.
                            refName = (string)((dynamic)Controller.BusyObjects.BusyObj.os).VchType2FullName(_refData.VchType);
                        }
                        catch
                        {
                            refName = "Cancel Reference";
                        }
                        // The numeric arguments pass through unchanged; newTempInvCode is filled
                        // by reference and not read afterwards.
                        Controller.Helpers.CommonFnc.SaveVchMastDataForCloudSync(
                            12, _refData.tmpRecType, 0, 2, false,
                            refJson, ref newTempInvCode, 2, refName, true);
                    }
                    catch { /* Cloud sync failure must not affect local save */ }
                }

                return ok;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Stores the quantities as entered.</summary>
        private void pushPosVal(double mainQty, double altQty)
        {
            dbgLog($"[pushPosVal] mainQty={mainQty} altQty={altQty} → Value1=+{mainQty} Value2=+{altQty}");
            _refData.Value1 = mainQty;
            _refData.Value2 = altQty;
        }

        /// <summary>Stores the quantities negated.</summary>
        private void pushNegVal(double mainQty, double altQty)
        {
            dbgLog($"[pushNegVal] mainQty={mainQty} altQty={altQty} → Value1={mainQty*-1} Value2={altQty*-1}");
            _refData.Value1 = mainQty * -1;
            _refData.Value2 = altQty * -1;
        }

        /// <summary>
        /// Writes the reference total as an unsigned sum: the entered quantity plus the
        /// repository's cancel total, less the previous parameter quantity when a stored parameter
        /// row is re-saved. For example, entry 4, total 10 and previous 3 give Value1 11.
        /// </summary>
        private void pushPosValIfParam(double mainQty, double altQty,
                                       double existCancelQty, double existCancelAltQty)
        {
            if (_cancelRefExist)
            {
                _refData.Value1 = Math.Abs(mainQty) + Math.Abs(existCancelQty) - Math.Abs(_prevParamMainQty);
                _refData.Value2 = Math.Abs(altQty)  + Math.Abs(existCancelAltQty) - Math.Abs(_prevParamAltQty);
            }
            else
            {
                _refData.Value1 = Math.Abs(mainQty) + Math.Abs(existCancelQty);
                _refData.Value2 = Math.Abs(altQty)  + Math.Abs(existCancelAltQty);
            }
        }

        /// <summary>
        /// Computes the same sum as pushPosValIfParam and negates it. For example, entry 4, total
        /// 10 and no stored row give Value1 -14.
        /// </summary>
        private void pushNegValIfParam(double mainQty, double altQty,
                                       double existCancelQty, double existCancelAltQty)
        {
            if (_cancelRefExist)
            {
                _refData.Value1 = (Math.Abs(mainQty) + Math.Abs(existCancelQty) - Math.Abs(_prevParamMainQty)) * -1;
                _refData.Value2 = (Math.Abs(altQty)  + Math.Abs(existCancelAltQty) - Math.Abs(_prevParamAltQty)) * -1;
            }
            else
            {
                _refData.Value1 = (Math.Abs(mainQty) + Math.Abs(existCancelQty)) * -1;
                _refData.Value2 = (Math.Abs(altQty)  + Math.Abs(existCancelAltQty)) * -1;
            }
        }

        /// <summary>
        /// Serialise a reference DTO to the JSON used for cloud sync of cleared references.
        /// </summary>
        private static string buildClearOrAutoAdjRefJson(Controller.DTOs.ReferenceDTO d)
        {
            // Vchcode is always written as -1300 whatever the DTO holds, and an empty No becomes
            // "Ref. Cleared". Dates go through formatVB6Date and doubles through numToken.
            var json = new Newtonsoft.Json.Linq.JObject
            {
                ["tmpRefCode"]      = d.tmpRefCode,
                ["Vchcode"]         = -1300,
                ["tmpMasterCode1"]  = d.tmpMasterCode1,
                ["tmpMasterCode2"]  = d.tmpMasterCode2,
                ["tmpMCCode"]       = d.tmpMCCode,
                ["tmpExeCode"]      = d.tmpExeCode,
                ["tmpRecType"]      = d.tmpRecType,
                ["Method"]          = d.Method,
                ["No"]              = string.IsNullOrWhiteSpace(d.No) ? "Ref. Cleared" : d.No,
                ["SrNo"]            = d.SrNo,
                ["RefDate"]         = formatVB6Date(d.Date),
                ["DueDate"]         = formatVB6Date(d.DueDate),
                ["Value1"]          = numToken(d.Value1),
                ["Value2"]          = numToken(d.Value2),
                ["Value3"]          = numToken(d.MainTranPrice),
                ["Vchtype"]         = d.VchType,
                ["Brokercode"]      = d.BrokerCode,
                ["ItemSrNo"]        = d.ItemSrNo,
                ["MfgDate"]         = formatVB6Date(d.MfgDate),
                ["AltTranPrice"]    = numToken(d.AltTranPrice),
                ["SalePrice"]       = numToken(d.SalePrice),
                ["ItemMRP"]         = numToken(d.MRP),
                ["TranType"]        = d.TranType,
                ["NewRefAmount"]    = numToken(d.NewRefAmount),
                ["NewRefVchType"]   = d.NewRefVchType,
                ["tmpRefGrpCode"]   = d.tmpRefGrpCode,
                ["ApprovalStatus"]  = d.ApprovalStatus,
                ["RefNarration"]    = d.RefNarration ?? "",
                ["tmpBranchCode"]   = d.tmpBranchCode,
            };
            // Formatting.None writes the object on a single line without indentation.
            return Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// MinValue is replaced by VB6_DATE_ZERO before formatting, and the output is
        /// month/day/year under the invariant culture regardless of the machine's locale.
        /// </summary>
        private static string formatVB6Date(DateTime d)
        {
            DateTime v = d == DateTime.MinValue ? VB6_DATE_ZERO : d;
            return v.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static Newtonsoft.Json.Linq.JToken numToken(double v)
        {
            // Whole, finite numbers within long's range become integer tokens, so 5.0 is written
            // as 5, while 2.5, NaN and infinity stay doubles.
            if (!double.IsNaN(v) && !double.IsInfinity(v) &&
                v == Math.Floor(v) && v >= long.MinValue && v <= long.MaxValue)
                return (long)v;
            return v;
        }

        /// <summary>Map VchType to tmpRecType for reference records</summary>
        private static int vchType2RecType(int vchType)
        {
            // For example, 12 or 13 gives 4, 31 gives 6, and any unlisted type, including 0, gives
            // 3.
            return vchType switch
            {
                12 or 13 => 4,
                26 or 27 => 5,
                31       => 6,
                _        => 3,
            };
        }

        // ── Commands ──────────────────────────────────────────────────────────
        private void Ok()
        {
            // Validation runs before saving; a failed save leaves the dialog open with no message
            // from this method.
            if (!validateSaving()) return;
            if (saveRec())
                RequestClose?.Invoke(this, true);
        }

        private void Quit()
        {
            RequestClose?.Invoke(this, false);
        }

        /// <summary>
        /// Used only by formatVB6Date, as the replacement for DateTime.MinValue.
        /// </summary>
        private static readonly DateTime VB6_DATE_ZERO = new DateTime(1899, 12, 30);

        // File logger for the clearing save/display flow.
        private static readonly string _dbgPath = System.IO.Path.Combine(
            System.AppDomain.CurrentDomain.BaseDirectory, "cancelref_debug.txt");
        /// <summary>
        /// Appends one time-stamped line per call to a text file in the application's base
        /// directory. Any I/O error is swallowed, so logging never interrupts loading or saving.
        /// </summary>
        private static void dbgLog(string msg)
        {
            try
            {
                string line = $"{DateTime.Now:HH:mm:ss.fff} {msg}";
                System.IO.File.AppendAllText(_dbgPath, line + System.Environment.NewLine);
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// The explicit values match the 0 and 1 noted on _refMode.
        /// </summary>
        private enum RefModeEnum { Add = 0, Modify = 1 }
    }
}
