using Controller.Constants;
using Controller.DTOs;
using Domain.Enums;
using Controller.Helpers;
using Controller.Services;
using Microsoft.VisualBasic;
using Presentation.Commands;
using Presentation.Views;
using Presentation.Services;
using Presentation.Helpers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Animation;

namespace Presentation.ViewModels
{
    public partial class FrmTransportViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Most setters pass nameof explicitly; the CallerMemberName default lets the
        /// IsDispatchToggleVisible setter call this with no argument and still name its own
        /// property.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            // اطلاع‌رسانی تغییر در ویژگی‌های ViewModel برای Sync شدن با UI
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Raised only by completeSave, right after IsSaved becomes true, so a handler that reads
        /// IsSaved sees true; the back command leaves the dialog without raising it.
        /// </summary>
        public event EventHandler? RequestClose;
        /// <summary>
        /// Starts false and is written only by completeSave; nothing here sets it back, so after
        /// one completed save it stays true for the life of the instance.
        /// </summary>
        public bool IsSaved { get; private set; } = false;
        /// <summary>
        /// Built once by initializeTopMenu during construction and holds a single entry whose title
        /// depends on FormMode.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// FormMode holds one of these three values: full form is the only mode in which the E-Way
        /// Bill toggle, E-Way fields, transaction type and dispatch parts can show; basic transport
        /// shows the transport fields with no toggle row; E-Invoice only hides the transport
        /// section and presets IsEInvoice. The value comes from the constructor's forceFormMode or
        /// from determineFormMode.
        /// </summary>
        public const int MODE_FULL_FORM = 0;
        public const int MODE_BASIC_TRANSPORT = 1;
        public const int MODE_EINVOICE_ONLY = 2;

        /// <summary>
        /// The DTO last passed to setData; saveData writes into this same object, so DTO members
        /// the form does not map keep their loaded values. It stays null until setData succeeds, in
        /// which case saveData starts from a new VchOtherInfoDTO and checkDistanceWithoutDispatch
        /// finds warehouse code 0.
        /// </summary>
        private VchOtherInfoDTO _originalDto;

        /// <summary>
        /// Holds 0, which equals MODE_FULL_FORM, until the constructor assigns the real mode.
        /// </summary>
        private int _formMode = 0;
        public int FormMode
        {
            get { return _formMode; }
            // Private, so only determineFormMode writes through here; the forceFormMode path in
            // the constructor sets the field directly, skipping these notifications while no
            // listener can yet be attached.
            private set
            {
                // An unchanged mode returns early, so raiseAllVisibilityChanged runs only on a
                // real change.
                if (_formMode == value) return;
                _formMode = value;
                onPropertyChanged(nameof(FormMode));
                raiseAllVisibilityChanged();
            }
        }

        /// <summary>
        /// Written once at construction through the field; it decides the form mode, the sub-type
        /// list and the E-Invoice and E-Way field visibility. VchType, a separate public property,
        /// is what setData and the distance checks read instead.
        /// </summary>
        private int _voucherType;
        public int VoucherType
        {
            get { return _voucherType; }
            private set { _voucherType = value; onPropertyChanged(nameof(VoucherType)); }
        }

        /// <summary>
        /// BillAmount gates IsBillAmountLabelVisible; the three amount strings are taken from the
        /// constructor as given.
        /// </summary>
        private string? _billAmount;
        public string? BillAmount { get => _billAmount; set { _billAmount = value; onPropertyChanged(nameof(BillAmount)); } }

        private string? _taxableAmount;
        public string? TaxableAmount { get => _taxableAmount; set { _taxableAmount = value; onPropertyChanged(nameof(TaxableAmount)); } }

        private string? _taxAmount;
        public string? TaxAmount { get => _taxAmount; set { _taxAmount = value; onPropertyChanged(nameof(TaxAmount)); } }

        // --- MODE VISIBILITY PROPERTIES ---

        public bool IsTransportSectionVisible => FormMode != MODE_EINVOICE_ONLY;

        /// <summary>
        /// Example: E-Invoice only mode always shows the row; full form shows it when either toggle
        /// may appear, so EWayBillReqd false, EInvoiceReq true and voucher eSales gives true; basic
        /// transport never shows it.
        /// </summary>
        public bool IsToggleRowVisible
        {
            get
            {
                if (FormMode == MODE_EINVOICE_ONLY) return true;
                if (FormMode == MODE_FULL_FORM)
                    return IsEWayBillToggleVisible || IsEInvoiceToggleVisible;
                return false;
            }
        }

        /// <summary>
        /// Only full form offers the E-Way Bill toggle, and only when the company requires E-Way
        /// Bills.
        /// </summary>
        public bool IsEWayBillToggleVisible => FormMode == MODE_FULL_FORM && CompSettings.EWayBillReqd;

        /// <summary>
        /// Does not look at FormMode, so it can be true in basic transport mode; IsToggleRowVisible
        /// adds the mode check when deciding whether the row appears.
        /// </summary>
        public bool IsEInvoiceToggleVisible => CompSettings.EInvoiceReq && (
            VoucherType == (int)VoucherTypeEnums.eSales ||
            VoucherType == (int)VoucherTypeEnums.eSalesReturn ||
            VoucherType == (int)VoucherTypeEnums.eSalesService ||
            VoucherType == (int)VoucherTypeEnums.ePurchaseService);

        public bool IsEInvoiceOnlyToggleVisible => FormMode == MODE_EINVOICE_ONLY;

        /// <summary>
        /// Computed with no setter, so the IsEInvoice and IsEWayBill setters both raise its change.
        /// </summary>
        public bool IsUpdatePortVisible => FormMode == MODE_FULL_FORM && (IsEWayBill || IsEInvoice);

        /// <summary>
        /// Example: BillAmount "1,000.00" in full form with only EInvoiceReq on gives true; the
        /// same amount in basic transport mode gives false, as does a blank amount in any mode.
        /// </summary>
        public bool IsBillAmountLabelVisible =>
            !string.IsNullOrWhiteSpace(BillAmount) &&
            (FormMode == MODE_EINVOICE_ONLY || (FormMode == MODE_FULL_FORM && (CompSettings.EWayBillReqd || CompSettings.EInvoiceReq)));

        /// <summary>
        /// True only where the toggle row shows and at least one of the two company settings is on,
        /// which are exactly the settings for which initializeEWBInfoNote produces non-empty text.
        /// </summary>
        public bool ShowEWBInfoNote =>
            IsToggleRowVisible && (CompSettings.EWayBillReqd || CompSettings.EInvoiceReq);


        /// <summary>
        /// Filled once by the constructor through initializeEWBInfoNote, from company settings
        /// alone.
        /// </summary>
        private string? _ewbInfoNote;
        public string? EWBInfoNote
        {
            get => _ewbInfoNote;
            set { _ewbInfoNote = value; onPropertyChanged(nameof(EWBInfoNote)); }
        }

        // ------------------ Transport Section --------------------------------

        public ObservableCollection<string> TransportList { get; set; }

        /// <summary>
        /// Kept as an empty string rather than null whenever no transporter matches or the name is
        /// blank.
        /// </summary>
        private string _transporterGSTIN = "";
        public string TransporterGSTIN { get => _transporterGSTIN; set { _transporterGSTIN = value; onPropertyChanged(nameof(TransporterGSTIN)); } }
        private string? _transport;
        /// <summary>
        /// There is no equality check, so every assignment, even of the same name, calls
        /// RefreshTransporterGSTIN and reloads the transporter list; setData assigns Transport, so
        /// loading a DTO also performs this lookup.
        /// </summary>
        public string? Transport
        {
            get { return _transport; }
            set
            {
                _transport = value;
                onPropertyChanged(nameof(Transport));
                RefreshTransporterGSTIN();
            }
        }

        /// <summary>
        /// Loads the Transporter GSTIN of the selected transporter.
        /// GSTIN is stored in GeneralDTO.S11 per transporter.
        /// </summary>
        public void RefreshTransporterGSTIN()
        {
            // A blank transporter name clears the GSTIN without calling the service.
            if (string.IsNullOrWhiteSpace(Transport))
            {
                TransporterGSTIN = "";
                return;
            }
            try
            {
                // A new service is created and the whole transporter list loaded on each call;
                // List.Find returns the first entry whose trimmed S10 equals the trimmed Transport
                // ignoring case, so " abc " matches "ABC".
                TransporterService transporterService = new();
                List<GeneralDTO> transporters = transporterService.LoadTransporters();
                GeneralDTO? matched = transporters.Find(t =>
                    string.Equals(t.S10?.Trim(), Transport?.Trim(), StringComparison.OrdinalIgnoreCase));
                // No match, or a match whose S11 is null, leaves the GSTIN empty.
                TransporterGSTIN = matched?.S11 ?? "";
            }
            catch
            {
                // Any failure while loading or matching is swallowed and shows as an empty GSTIN
                // rather than an error message.
                TransporterGSTIN = "";
            }
        }
        private string? _vehicleNo;
        public string? VehicleNo { get => _vehicleNo; set { _vehicleNo = value; onPropertyChanged(nameof(VehicleNo)); } }

        private string? _grNo;
        public string? GrNo { get => _grNo; set { _grNo = value; onPropertyChanged(nameof(GrNo)); } }

        private DateTime? _grDate;
        /// <summary>
        /// setData substitutes the voucher date (tmpVchDate) when the stored GR date is a zero
        /// date, and saveData stores DateTime.MinValue for null.
        /// </summary>
        public DateTime? GrDate { get => _grDate; set { _grDate = value; onPropertyChanged(nameof(GrDate)); } }

        private string? _station;
        public string? Station { get => _station; set { _station = value; onPropertyChanged(nameof(Station)); } }

        private string? _pinCode;
        public string? PinCode { get => _pinCode; set { _pinCode = value; onPropertyChanged(nameof(PinCode)); } }

        // ------------------ E-Invoice & E-Way Bill Toggles -------------------

        private bool _isEInvoice;
        /// <summary>
        /// Switching this flag changes five computed visibilities and the dispatch toggle;
        /// switching it off also clears the acknowledgement number, date and IRN.
        /// </summary>
        public bool IsEInvoice
        {
            get { return _isEInvoice; }
            set
            {
                // Returning on an unchanged value keeps repeated assignments, such as those from
                // setData, from clearing fields or re-running the dispatch check.
                if (_isEInvoice == value)
                    return;

                // B2C transactions cannot have E-Invoice
                if (value && _eInvB2CTran)
                {
                    // When the transaction is flagged B2C, switching on is refused: the field
                    // stays false and a warning is shown.
                    PopupService.Instance.ShowWarning("E-Invoice", "E-Invoice can not be generated for B2C Transaction.");
                    // Raising the change without changing the field makes a bound check box read
                    // the still-false value back and uncheck itself.
                    onPropertyChanged(nameof(IsEInvoice));
                    return;
                }

                _isEInvoice = value;
                onPropertyChanged(nameof(IsEInvoice));
                // These properties are computed with no setters, so each must be raised here for
                // bindings to re-read it.
                onPropertyChanged(nameof(IsEInvoiceFieldsVisible));
                onPropertyChanged(nameof(IsTransactionTypeVisible));
                onPropertyChanged(nameof(IsEWayWithInvoiceVisible));
                onPropertyChanged(nameof(IsUpdatePortVisible));
                onPropertyChanged(nameof(ShowEWBInfoNote));

                // Clear E-Invoice fields when unchecked
                if (!_isEInvoice)
                {
                    // Setting EInvoiceAckNo to null does not trigger its auto-fill of today's
                    // date, which needs a non-blank number, so the date stays cleared.
                    EInvoiceAckNo = null;
                    EInvoiceAckDate = null;
                    EInvoiceIrn = null;
                }

                // Dispatch-toggle visibility depends on IsTransactionTypeVisible,
                // which may change here; recompute it.
                reevaluateDispatchToggleVisibility();
            }
        }

        /// <summary>
        /// Only blocks switching E-Invoice on; setting this true does not switch off an E-Invoice
        /// flag that is already on.
        /// </summary>
        private bool _eInvB2CTran;
        public bool EInvB2CTran
        {
            get { return _eInvB2CTran; }
            set
            {
                _eInvB2CTran = value;
                onPropertyChanged(nameof(EInvB2CTran));
                onPropertyChanged(nameof(IsEInvoiceEnabled));
            }
        }

        /// <summary>
        /// Inverse of the B2C flag; the EInvB2CTran setter raises its change.
        /// </summary>
        public bool IsEInvoiceEnabled => !_eInvB2CTran;


        private bool _isEWayBill;
        /// <summary>
        /// Same pattern as IsEInvoice, except that switching off clears the distance, mode,
        /// sub-type and E-Way Bill number and date.
        /// </summary>
        public bool IsEWayBill
        {
            get { return _isEWayBill; }
            set
            {
                if (_isEWayBill == value)
                    return;
                _isEWayBill = value;
                onPropertyChanged(nameof(IsEWayBill));
                onPropertyChanged(nameof(IsEWayFieldsVisible));
                onPropertyChanged(nameof(IsTransactionTypeVisible));
                onPropertyChanged(nameof(IsEWayWithInvoiceVisible));
                onPropertyChanged(nameof(IsUpdatePortVisible));
                onPropertyChanged(nameof(ShowEWBInfoNote));

                // Clear E-Way Bill fields when unchecked
                if (!_isEWayBill)
                {
                    // After off and then on again, Mode and SubType are null rather than the
                    // constructor defaults; saveData then stores TransportModeCode 0 (IndexOf
                    // gives -1) and EWayBillSubType 0 (unknown text maps to 0).
                    Distance = 0;
                    Mode = null;
                    SubType = null;
                    EWayBillNo = null;
                    EWayBillDate = null;
                }

                // Mirror of IsEInvoice setter: dispatch-toggle depends on
                // IsTransactionTypeVisible which may change here.
                reevaluateDispatchToggleVisibility();
            }
        }

        private bool _isEWayWithInvoice;
        /// <summary>
        /// Cleared by neither toggle; it round-trips as CombinedEwayBillEInvoice and shows only
        /// through IsEWayWithInvoiceVisible.
        /// </summary>
        public bool IsEWayWithInvoice
        {
            get { return _isEWayWithInvoice; }
            set { _isEWayWithInvoice = value; onPropertyChanged(nameof(IsEWayWithInvoice)); }
        }

        private double _distance;
        /// <summary>
        /// The indexer reports exactly 0 as missing while E-Way Bill is on in full form, and
        /// reports any negative value in every mode but basic transport; the distance commands
        /// overwrite it with a looked-up whole number of kilometres.
        /// </summary>
        public double Distance { get => _distance; set { _distance = value; onPropertyChanged(nameof(Distance)); } }

        private string? _mode;
        /// <summary>
        /// Expected to hold one of ModeList's entries; saveData stores its position as
        /// TransportModeCode, so text outside the list is saved as 0.
        /// </summary>
        public string? Mode { get => _mode; set { _mode = value; onPropertyChanged(nameof(Mode)); } }

        // ------------------ Dispatch / Consignee Section ---------------------

        private string? _gstin;
        /// <summary>
        /// Raises only on a real change; GstinInfo is not refreshed from here, since only the GSTIN
        /// validation flow calls updateGSTLabelInfo.
        /// </summary>
        public string? Gstin
        {
            get { return _gstin; }
            set
            {
                if (_gstin != value)
                {
                    _gstin = value;
                    onPropertyChanged(nameof(Gstin));
                }
            }
        }

        private string? _name;
        public string? Name { get => _name; set { _name = value; onPropertyChanged(nameof(Name)); } }

        private string? _address;
        /// <summary>
        /// Multi-line text: setData joins DispatchAddr1 to DispatchAddr4 with newlines and saveData
        /// splits on newlines back into those four fields.
        /// </summary>
        public string? Address { get => _address; set { _address = value; onPropertyChanged(nameof(Address)); } }

        private string? _toPinCode;
        public string? ToPinCode { get => _toPinCode; set { _toPinCode = value; onPropertyChanged(nameof(ToPinCode)); } }

        private string? _place;
        public string? Place { get => _place; set { _place = value; onPropertyChanged(nameof(Place)); } }

        private string? _state;
        public string? State { get => _state; set { _state = value; onPropertyChanged(nameof(State)); } }

        private string? _gstinInfo;
        /// <summary>
        /// Status text built by updateGSTLabelInfo; set to empty when the status check is
        /// unavailable or fails.
        /// </summary>
        public string? GstinInfo { get => _gstinInfo; set { _gstinInfo = value; onPropertyChanged(nameof(GstinInfo)); } }

        private string? _fromPlace;
        public string? FromPlace { get => _fromPlace; set { _fromPlace = value; onPropertyChanged(nameof(FromPlace)); } }

        private string? _fromState;
        public string? FromState { get => _fromState; set { _fromState = value; onPropertyChanged(nameof(FromState)); } }


        private int _reasonCode;
        /// <summary>
        /// The reason fields, like FromPlace and FromState, are copied between the DTO and this
        /// view model unchanged.
        /// </summary>
        public int ReasonCode { get => _reasonCode; set { _reasonCode = value; onPropertyChanged(nameof(ReasonCode)); } }

        private string? _reasonRem;
        public string? ReasonRem { get => _reasonRem; set { _reasonRem = value; onPropertyChanged(nameof(ReasonRem)); } }

        private DateTime? _eWayBillValidDate;
        /// <summary>
        /// setData maps DateTime.MinValue to null and saveData maps null back to DateTime.MinValue.
        /// </summary>
        public DateTime? EWayBillValidDate { get => _eWayBillValidDate; set { _eWayBillValidDate = value; onPropertyChanged(nameof(EWayBillValidDate)); } }
        private bool _isSEZUnit;
        /// <summary>
        /// Round-trips as IsPartyInSEZUnitForEWB with no other use here.
        /// </summary>
        public bool IsSEZUnit { get => _isSEZUnit; set { _isSEZUnit = value; onPropertyChanged(nameof(IsSEZUnit)); } }

        private bool _isDispatchRequired;
        /// <summary>
        /// Switched off either by the user or, in full form, by reevaluateDispatchToggleVisibility
        /// when the dispatch toggle hides; both ways go through this setter and clear the six
        /// dispatch fields.
        /// </summary>
        public bool IsDispatchRequired
        {
            get { return _isDispatchRequired; }
            set
            {
                if (_isDispatchRequired == value)
                    return;
                _isDispatchRequired = value;
                onPropertyChanged(nameof(IsDispatchRequired));
                onPropertyChanged(nameof(IsDispatchFieldsVisible));
                if (!_isDispatchRequired)
                {
                    Gstin = null;
                    Name = null;
                    Address = null;
                    ToPinCode = null;
                    Place = null;
                    State = null;
                }
            }
        }

        private string? _subType;
        /// <summary>
        /// Held as display text; saveData converts it with subTypeStr2Int and also stores the text
        /// itself in EWayBillSubTypeDesc.
        /// </summary>
        public string? SubType { get => _subType; set { _subType = value; onPropertyChanged(nameof(SubType)); } }

        private string? _subTypeDesc;
        public string? SubTypeDesc { get => _subTypeDesc; set { _subTypeDesc = value; onPropertyChanged(nameof(SubTypeDesc)); } }

        private string? _transType;
        /// <summary>
        /// Only "Bill From - Dispatch From" and "Combination of 2 &amp; 3" allow the dispatch
        /// toggle, so every real change re-evaluates it, which may switch dispatch off.
        /// </summary>
        public string? TransType
        {
            get { return _transType; }
            set
            {
                if (_transType == value)
                    return;
                _transType = value;
                onPropertyChanged(nameof(TransType));
                reevaluateDispatchToggleVisibility();
            }
        }

        private string? _eWayBillNo;
        /// <summary>
        /// Example: with no date set, typing the first character sets the date to today; later
        /// edits leave that date alone because it is no longer empty, and clearing the number hides
        /// the date without clearing it.
        /// </summary>
        public string? EWayBillNo
        {
            get { return _eWayBillNo; }
            set
            {
                _eWayBillNo = value;
                onPropertyChanged(nameof(EWayBillNo));
                onPropertyChanged(nameof(IsEWayBillDateVisible));

                // Auto-populate E-Way Bill Date to Today IF user is typing and the date is currently empty
                if (!string.IsNullOrWhiteSpace(value) && (EWayBillDate == null || EWayBillDate == DateTime.MinValue))
                {
                    EWayBillDate = DateTime.Today;
                }
            }
        }

        /// <summary>
        /// Follows the number only; the EWayBillNo setter raises it on every assignment.
        /// </summary>
        public bool IsEWayBillDateVisible => !string.IsNullOrWhiteSpace(_eWayBillNo);

        private DateTime? _eWayBillDate;
        public DateTime? EWayBillDate { get => _eWayBillDate; set { _eWayBillDate = value; onPropertyChanged(nameof(EWayBillDate)); } }

        private string? _eInvoiceAckNo;
        /// <summary>
        /// Same auto-dating rule as EWayBillNo, applied to the acknowledgement date.
        /// </summary>
        public string? EInvoiceAckNo
        {
            get { return _eInvoiceAckNo; }
            set
            {
                _eInvoiceAckNo = value;
                onPropertyChanged(nameof(EInvoiceAckNo));
                onPropertyChanged(nameof(IsEInvoiceAckDateVisible));

                if (!string.IsNullOrWhiteSpace(value) && (EInvoiceAckDate == null || EInvoiceAckDate == DateTime.MinValue))
                {
                    EInvoiceAckDate = DateTime.Today;
                }
            }
        }

        public bool IsEInvoiceAckDateVisible => !string.IsNullOrWhiteSpace(_eInvoiceAckNo);

        private DateTime? _eInvoiceAckDate;
        public DateTime? EInvoiceAckDate { get => _eInvoiceAckDate; set { _eInvoiceAckDate = value; onPropertyChanged(nameof(EInvoiceAckDate)); } }

        private string? _eInvoiceIrn;
        public string? EInvoiceIrn { get => _eInvoiceIrn; set { _eInvoiceIrn = value; onPropertyChanged(nameof(EInvoiceIrn)); } }


        private int _vchType;
        /// <summary>
        /// Read by setData for IsEWBInfoVisible and by the distance checks for direction; nothing
        /// in this class assigns it, so it holds 0 unless set from outside.
        /// </summary>
        public int VchType { get => _vchType; set { _vchType = value; onPropertyChanged(nameof(VchType)); } }

        private string _amtInfo = string.Empty;
        /// <summary>
        /// Built only in setData, and only when an amount list of at least three values is passed.
        /// </summary>
        public string AmtInfo { get => _amtInfo; set { _amtInfo = value; onPropertyChanged(nameof(AmtInfo)); } }

        private bool _isEWBInfoVisible;
        /// <summary>
        /// Set only in setData, from company settings and VchType.
        /// </summary>
        public bool IsEWBInfoVisible { get => _isEWBInfoVisible; set { _isEWBInfoVisible = value; onPropertyChanged(nameof(IsEWBInfoVisible)); } }

        private bool _isTransportPopupOpen;
        public bool IsTransportPopupOpen { get => _isTransportPopupOpen; set { _isTransportPopupOpen = value; onPropertyChanged(nameof(IsTransportPopupOpen)); } }

        private bool _isModePopupOpen;
        public bool IsModePopupOpen { get => _isModePopupOpen; set { _isModePopupOpen = value; onPropertyChanged(nameof(IsModePopupOpen)); } }

        private bool _isSubTypePopupOpen;
        public bool IsSubTypePopupOpen { get => _isSubTypePopupOpen; set { _isSubTypePopupOpen = value; onPropertyChanged(nameof(IsSubTypePopupOpen)); } }

        private bool _isTransTypePopupOpen;
        public bool IsTransTypePopupOpen { get => _isTransTypePopupOpen; set { _isTransTypePopupOpen = value; onPropertyChanged(nameof(IsTransTypePopupOpen)); } }

        private bool _isStatePopupOpen;
        public bool IsStatePopupOpen { get => _isStatePopupOpen; set { _isStatePopupOpen = value; onPropertyChanged(nameof(IsStatePopupOpen)); } }

        // ------------------ Backing fields ---------------------

        private bool _isDispatchToggleVisible;
        // Stored value, recomputed by reevaluateDispatchToggleVisibility()
        // from the transaction flags (EWB/EInv + TransType). When it turns
        // false, IsDispatchRequired is reset.
        public bool IsDispatchToggleVisible
        {
            get => _isDispatchToggleVisible;
            // With no argument, the CallerMemberName default names IsDispatchToggleVisible; an
            // unchanged value raises nothing.
            private set
            {
                if (_isDispatchToggleVisible == value) return;
                _isDispatchToggleVisible = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// In E-Invoice only mode, where IsEInvoice is preset true, these fields show whenever the
        /// company requires E-Invoice and the voucher is one of the four E-Invoice voucher types.
        /// </summary>
        public bool IsEInvoiceFieldsVisible => IsEInvoice && IsEInvoiceToggleVisible;
        /// <summary>
        /// Service vouchers never show E-Way Bill fields, even in full form with the toggle on.
        /// </summary>
        public bool IsEWayFieldsVisible => FormMode == MODE_FULL_FORM && IsEWayBill && VoucherType != (int)VoucherTypeEnums.eSalesService && VoucherType != (int)VoucherTypeEnums.ePurchaseService;
        /// <summary>
        /// Transaction type appears in full form once either toggle is on;
        /// reevaluateDispatchToggleVisibility reads this value.
        /// </summary>
        public bool IsTransactionTypeVisible => FormMode == MODE_FULL_FORM && (IsEInvoice || IsEWayBill);
        /// <summary>
        /// Combined generation is offered only for eSales in full form with both toggles on and
        /// both company settings enabled.
        /// </summary>
        public bool IsEWayWithInvoiceVisible => FormMode == MODE_FULL_FORM && IsEWayBill && IsEInvoice
            && VoucherType == (int)VoucherTypeEnums.eSales
            && CompSettings.EWayBillReqd && CompSettings.EInvoiceReq;
        /// <summary>
        /// Dispatch fields appear only in full form with dispatch required.
        /// </summary>
        public bool IsDispatchFieldsVisible => FormMode == MODE_FULL_FORM && IsDispatchRequired;


        // ------------------ Master List ---------------------
        public ObservableCollection<string> ModeList { get; set; }
        /// <summary>
        /// Contents depend on VoucherType and are filled once by initializeSubTypeList;
        /// TransportList and StateList are created empty and filled nowhere in this class.
        /// </summary>
        public ObservableCollection<string> SubTypeList { get; set; }
        public ObservableCollection<string> TransTypeList { get; set; }
        public ObservableCollection<string> StateList { get; set; }



        // ------------------ Commands ---------------------

        public ICommand CheckDistanceCommand { get; set; }
        /// <summary>
        /// These commands are assigned once in initializeCommands, whereas ExtendValidityCommand is
        /// created on its first read.
        /// </summary>
        public ICommand ValidateGstinCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public ICommand UpdatePortCommand { get; set; }

        // ------------------ Constructor ---------------------
        public FrmTransportViewModel() : this((int)VoucherTypeEnums.eSales, null, null, null)
        {
        }

        /// <summary>
        /// Order matters: VoucherType must be stored before determineFormMode and
        /// initializeCollections read it, the mode must be known before initializeTopMenu picks the
        /// title, and the lists must exist before the combo defaults are taken from them. Fields
        /// are written directly, so no change events fire for them.
        /// </summary>
        public FrmTransportViewModel(int voucherType, string? billAmt = null, string? taxableAmt = null, string? taxAmt = null, int? forceFormMode = null)
        {
            _voucherType = voucherType;
            _billAmount = billAmt;
            _taxableAmount = taxableAmt;
            _taxAmount = taxAmt;

            // A forced mode is taken as given and determineFormMode does not run.
            if (forceFormMode.HasValue)
                _formMode = forceFormMode.Value;
            else
                determineFormMode();

            initializeTopMenu();
            initializeCollections();
            initializeCommands();

            // E-Invoice only mode has no toggle to switch E-Invoice on, so the flag is preset; the
            // direct field write skips the B2C check in the setter, and a later setData can still
            // switch it off from dto.EInvoiceReq.
            if (FormMode == MODE_EINVOICE_ONLY)
                _isEInvoice = true;

            // Set default values for combo-boxes
            _mode = ModeList[0];
            // The defaults are the first entries, "Road" and "<<--Select Automatically-->>",
            // because initializeSubTypeList always adds sub-type 0 first.
            _subType = SubTypeList[0];

            // The note depends only on company settings, so it is set once here.
            initializeEWBInfoNote();
        }

        private void initializeEWBInfoNote()
        {
            // Three setting combinations give three wordings; with neither setting on, the note is
            // empty.
            if (CompSettings.EWayBillReqd && CompSettings.EInvoiceReq)
                EWBInfoNote = "Note:- In Case of Export/Import/SEZ Transactions, Address for E-Way Bill / E-Invoice will be picked from 'Update Port Address Utility'";
            else if (CompSettings.EWayBillReqd && !CompSettings.EInvoiceReq)
                EWBInfoNote = "Note:- In Case of Export/Import/SEZ Transactions, Address for E-Way Bill will be picked from 'Update Port Address Utility'";
            else if (!CompSettings.EWayBillReqd && CompSettings.EInvoiceReq)
                EWBInfoNote = "Note:- In Case of Export/SEZ Transactions, Address for E-Invoice will be picked from 'Update Port Address Utility'";
            else
                EWBInfoNote = "";
        }

        /// <summary>
        /// Example traces: eSalesService with EInvoiceReq gives E-Invoice only before any other
        /// test; eSales in a company passing the Country and SalesTaxReports test with EWayBillReqd
        /// gives full form; ePurchase with only EInvoiceReq gives basic transport, being neither
        /// E-Way-capable nor covered by EWayBillReqd; eCreditNote always gives basic transport.
        /// </summary>
        private void determineFormMode()
        {
            // Indian company with sales tax reports enabled
            bool isIndiaVATCompany = CompSettings.Country == 1 && CompSettings.SalesTaxReports;

            // Service voucher (17/18): E-Invoice only when E-Invoice is enabled
            if (VoucherType == (int)VoucherTypeEnums.eSalesService ||
                VoucherType == (int)VoucherTypeEnums.ePurchaseService)
            {
                // A service voucher without EInvoiceReq is not settled here and continues to the
                // checks below, where it counts as E-Way-capable.
                if (CompSettings.EInvoiceReq)
                {
                    FormMode = MODE_EINVOICE_ONLY;
                    return;
                }
            }

            // EWB-capable vouchers
            bool isEwbCapableVoucher =
                VoucherType == (int)VoucherTypeEnums.eSales ||
                VoucherType == (int)VoucherTypeEnums.eSalesReturn ||
                VoucherType == (int)VoucherTypeEnums.eSalesService ||
                VoucherType == (int)VoucherTypeEnums.ePurchaseService;

            // Force Basic Transport for Credit/Debit Notes and MRP vouchers
            bool forceTransport =
                VoucherType == (int)VoucherTypeEnums.eCreditNote ||
                VoucherType == (int)VoucherTypeEnums.eDebitNote ||
                VoucherType == (int)VoucherTypeEnums.eMRPSale ||
                VoucherType == (int)VoucherTypeEnums.eMRPPurchase;

            // Basic Transport: only transportation fields, no toggles
            // Used for companies outside that setup, companies without EWB/EInv,
            // other vouchers without EWB, Credit/Debit Notes and MRP vouchers
            if (!isIndiaVATCompany ||
                (!CompSettings.EWayBillReqd && !CompSettings.EInvoiceReq) ||
                (!isEwbCapableVoucher && !CompSettings.EWayBillReqd) ||
                forceTransport)
            {
                // Each exit writes through the FormMode setter, so raiseAllVisibilityChanged runs,
                // though during construction no listener is attached yet.
                FormMode = MODE_BASIC_TRANSPORT;
                return;
            }

            // Reached only in a company passing the country and tax-report test, with at least one
            // of the two settings on, for a voucher that is E-Way-capable or covered by
            // EWayBillReqd, and not a credit note, debit note or MRP voucher.
            FormMode = MODE_FULL_FORM;
        }

        /// <summary>
        /// Called only from the FormMode setter. IsDispatchToggleVisible is a stored value, so
        /// raising it here only makes bindings re-read it; reevaluateDispatchToggleVisibility is
        /// what recomputes it.
        /// </summary>
        private void raiseAllVisibilityChanged()
        {
            onPropertyChanged(nameof(IsTransportSectionVisible));
            onPropertyChanged(nameof(IsToggleRowVisible));
            onPropertyChanged(nameof(IsEWayBillToggleVisible));
            onPropertyChanged(nameof(IsEInvoiceToggleVisible));
            onPropertyChanged(nameof(IsEInvoiceOnlyToggleVisible));
            onPropertyChanged(nameof(IsUpdatePortVisible));
            onPropertyChanged(nameof(IsBillAmountLabelVisible));
            onPropertyChanged(nameof(IsEInvoiceFieldsVisible));
            onPropertyChanged(nameof(IsEWayFieldsVisible));
            onPropertyChanged(nameof(IsTransactionTypeVisible));
            onPropertyChanged(nameof(IsEWayWithInvoiceVisible));
            onPropertyChanged(nameof(IsDispatchToggleVisible));
            onPropertyChanged(nameof(IsDispatchFieldsVisible));
            onPropertyChanged(nameof(ShowEWBInfoNote));
        }

        // ------------------ Initialization ---------------------

        private void initializeTopMenu()
        {
            // The title depends on FormMode, which is why the constructor settles the mode before
            // building the menu.
            string titleStr = FormMode == MODE_EINVOICE_ONLY
                ? "E-Invoice Details"
                : "Transport Details";

            // A single menu entry whose BackCommand leaves the dialog without saving.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = titleStr,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void executeBackCommand(object? obj)
        {
            // The command parameter must be an element of the view; any other parameter does
            // nothing.
            if (obj is System.Windows.DependencyObject depObj)
            {
                System.Windows.Navigation.NavigationService? navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                // Inside a navigation frame with history the dialog navigates back; otherwise its
                // hosting window closes. Neither path sets IsSaved or raises RequestClose, so
                // IsSaved keeps its value.
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    // Fallback to window close if not in navigation frame
                    Window? window = Window.GetWindow(depObj);
                    if (window != null)
                        window.Close();
                }
            }
        }

        private void initializeCollections()
        {
            // Created empty and filled nowhere in this class.
            TransportList = new ObservableCollection<string>();
            // Positions are the stored TransportModeCode, Road 0, Air 1, Rail 2 and Ship 3, since
            // saveData uses IndexOf and setData indexes back into this list.
            ModeList = new ObservableCollection<string> { "Road", "Air", "Rail", "Ship" };
            SubTypeList = new ObservableCollection<string>();
            // Must run after VoucherType is stored, since the sub-types offered depend on it.
            initializeSubTypeList();
            // Positions are the stored EWayBillTranType; position 0 is also the fallback for
            // unknown or out-of-range values in both setData and saveData.
            TransTypeList = new ObservableCollection<string>
            {
                "<<--Select Automatically-->>",
                "Regular",
                "Bill To - Ship To",
                "Bill From - Dispatch From",
                "Combination of 2 & 3"
            };
            StateList = new ObservableCollection<string>();
        }

        /// <summary>
        /// None of these four handlers reads the command parameter.
        /// </summary>
        private void initializeCommands()
        {
            CheckDistanceCommand = new RelayCommand(checkDistanceExecute);
            ValidateGstinCommand = new RelayCommand(validateGstinExecute);
            SaveCommand = new RelayCommand(saveExecute);
            UpdatePortCommand = new RelayCommand(updatePortExecute);
        }


        // ------------------ Command Implementations -------------------------
        // ---- Command Delegators ----

        private async void checkDistanceExecute(object? obj)
        {
            // The handler is async void, so the distance check is awaited inside a call the
            // command does not wait for.
            await checkDistanceAsync();
        }

        /// <summary>
        /// Three gates run in order, each stopping with its own message: a blank GSTIN, demo mode
        /// refusing validation, and the expiry check from CommonFnc; only then does the trimmed
        /// GSTIN go to showGSTINStatus.
        /// </summary>
        private void validateGstinExecute(object? obj)
        {
            // 0) Empty GSTIN check
            if (string.IsNullOrWhiteSpace(Gstin))
            {
                PopupService.Instance.FieldInvalidMsg("No GSTIN has been specified to validate.", "Invalid Data !!");
                return;
            }

            // 1) Demo-mode check
            string demoMsg = "";
            // A false result means demo mode blocks validation, and demoMsg carries the text to
            // show.
            if (!new GSTINValidationService().ChkToValidateGSTIN_HSNInDemoMode(ref demoMsg))
            {
                PopupService.Instance.FieldInvalidMsg(demoMsg, "Can't Validate !");
                return;
            }

            // 2) Expiry check
            string blsMsg = "";
            // Here true means blocked, the opposite sense of the demo check above.
            if (Controller.Helpers.CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref blsMsg))
            {
                PopupService.Instance.ShowError("Can't Proceed !", blsMsg);
                return;
            }

            showGSTINStatus(Gstin.Trim());
        }

        private void showGSTINStatus(string gstin)
        {
            try
            {
                GSTINValidationService gSTINValidationService = new();
                MasterService masterService = new();
                BWSService bWSService = new();
                GWSService gWSService = new();

                // Step 1: Check cache in Business DB first
                udtGeneral localGstInfo = new();
                // A status cached in the business database is used as is, and no online check is
                // made.
                bool foundInBusinessDB = masterService.checkGSTINStatusDetInBusyDB(gstin, ref localGstInfo);

                // Step 2: Build and configure the GSTIN details view
                frmGSTINDet view = new()
                {
                    m_GSTIN = gstin,
                    UpdateDetInAcc = true,
                    UsedForUtility = false,
                    GetDataOnQuit = true
                };
                view.ViewModel.IsPopupMode = true;
                // ✅ لود داده‌های صفحه خودش
                if (foundInBusinessDB)
                {
                    view.UpdateFromDb = true;
                    // Cached data goes straight into the view, with UpdateFromDb marking it as
                    // coming from the database.
                    view.SetData(localGstInfo, null);
                }
                else
                {
                    string errMsg = "";
                    Collection col = new();
                    // On success the service fills col, a VisualBasic Collection whose indexes
                    // start at 1, so items 1 to 6 feed the view settings below.
                    bool validStatus = gSTINValidationService.CheckGSTIN(gstin, ref errMsg, 0, col);

                    if (validStatus)
                    {
                        // An empty collection leaves those view settings at their defaults.
                        if (col.Count > 0)
                        {
                            view.RepAPIVersion = Convert.ToInt32(col[1]);
                            view.m_GSPSelected = Convert.ToInt32(col[2]);
                            view.DetailStr = col[3]?.ToString() ?? "";
                            view.m_FilingMode = Convert.ToInt32(col[4]);
                            view.m_LastValidatedDate = (DateTime)col[5]!;
                            view.UpdatedInBWS = Convert.ToBoolean(col[6]);
                        }
                        // A message alongside a valid status still stops here, before any dialog
                        // opens.
                        if (!string.IsNullOrWhiteSpace(errMsg))
                        {
                            PopupService.Instance.ShowError("GSTIN Validate !!", errMsg);
                            return;
                        }
                        view.UpdateFromDb = false;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(errMsg))
                        {
                            PopupService.Instance.ShowError("GSTIN Validate !!", errMsg);
                        }
                        // An invalid GSTIN with no message ends without any popup.
                        return;
                    }
                }

                var m_Application = System.Windows.Application.Current;
                var m_MainWindow = m_Application.MainWindow;

                // 🔥 سایز قبلی PopupHostView
                double maxH = System.Windows.SystemParameters.WorkArea.Height;
                double popupWidth = 1100;
                // Example: a work area 800 high gives Math.Min(750, 680) = 680.
                double popupHeight = Math.Min(750, maxH * 0.85);

                // 🔥 بسیار مهم: number row width
                const double NUMBER_ROW_WIDTH = 230;   // عرض واقعی نوار شماره‌ها + padding
                const double MARGIN = 20;               // فاصله از DataGrid

                // موقعیت پنجره اصلی (Screen Coordinate)
                double mainLeft = m_MainWindow.Left;
                // Example: a main window at Left 0 and 1600 wide gives dataGridWidth 1370 and
                // dialogLeft 0 + 230 + (1370 - 1100) / 2 + 20 = 385.
                double dataGridWidth = m_MainWindow.ActualWidth - NUMBER_ROW_WIDTH;

                // 🔥 مرکز‌چینش در ناحیه درست (بدون number row)
                double dialogLeft =
                    mainLeft +                         // شروع پنجره اصلی
                    NUMBER_ROW_WIDTH +                 // رد کردن number row
                    (dataGridWidth - popupWidth) / 2 + // مرکز‌چینش در ناحیه استفاده‌شده
                    MARGIN;                            // فاصله ظریف

                double dialogTop = System.Windows.SystemParameters.WorkArea.Top + 90;

                // 🔥 مطمئن‌سازی که popup از صفحه بیرون نمی‌رود
                double screenWidth = System.Windows.SystemParameters.WorkArea.Width;
                double screenLeft = System.Windows.SystemParameters.WorkArea.Left;

                // Right-edge clamp. Example: a work area 1366 wide starting at 0 turns 385 + 1100
                // = 1485 into a left of 1366 - 1100 - 10 = 256.
                if (dialogLeft + popupWidth > screenLeft + screenWidth)
                    dialogLeft = screenLeft + screenWidth - popupWidth - 10;

                // Applied after the right-edge clamp, so the left limit wins when both apply: the
                // 256 above stays, but anything below 0 + 230 + 20 = 250 is raised to 250.
                if (dialogLeft < screenLeft + NUMBER_ROW_WIDTH + MARGIN)
                    dialogLeft = screenLeft + NUMBER_ROW_WIDTH + MARGIN;

                // Step 3: Show popup
                Window dialogWindow = new()
                {
                    Content = view,
                    Title = "GSTIN Details",

                    // ابعاد قبلی
                    Width = popupWidth,
                    Height = popupHeight,

                    // موقعیت دقیق همان پنل
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Left = dialogLeft,
                    Top = dialogTop,

                    // ✅ پنجره واقعی است، نه بخش داخلی پنجره
                    Owner = m_MainWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.SingleBorderWindow
                };
                Presentation.Services.ThemeManager.Attach(dialogWindow);
                view.ViewModel.RequestClose += (s, e) => dialogWindow.Close();
                // ShowDialog blocks until the window closes, either by its own close button or
                // when the view's view model raises RequestClose.
                dialogWindow.ShowDialog();

                // Step 4: Apply results
                Collection? gstinData = view.GetDataCol();
                // gstinData[1] is the first item of a 1-based Collection; a null or empty result
                // leaves the dispatch fields as they were.
                if (gstinData != null && gstinData.Count > 0)
                {
                    // The party name fills Name only when it is empty, while address, state, place
                    // and PIN overwrite existing values whenever the fetched value is non-blank.
                    udtGeneral fetchedInfo = (udtGeneral)gstinData[1]!;

                    // GSTIN itself is already set from the text box
                    // Apply party name if not specified
                    if (string.IsNullOrWhiteSpace(Name))
                        Name = fetchedInfo.S1;

                    // Apply address info
                    if (!string.IsNullOrWhiteSpace(fetchedInfo.S2))
                    {
                        // Lines are joined with newlines so that saveData can split them back into
                        // DispatchAddr1 to DispatchAddr4.
                        string fullAddress = fetchedInfo.S2;
                        if (!string.IsNullOrWhiteSpace(fetchedInfo.S3)) fullAddress += "\n" + fetchedInfo.S3;
                        if (!string.IsNullOrWhiteSpace(fetchedInfo.S4)) fullAddress += "\n" + fetchedInfo.S4;
                        if (!string.IsNullOrWhiteSpace(fetchedInfo.S5)) fullAddress += "\n" + fetchedInfo.S5;
                        Address = fullAddress;
                    }
                    if (!string.IsNullOrWhiteSpace(fetchedInfo.S6)) State = fetchedInfo.S6;
                    if (!string.IsNullOrWhiteSpace(fetchedInfo.S7)) Place = fetchedInfo.S7;
                    if (!string.IsNullOrWhiteSpace(fetchedInfo.S8)) ToPinCode = fetchedInfo.S8;
                }

                // Runs whether or not the dialog returned data, refreshing the status line for the
                // current Gstin.
                updateGSTLabelInfo();
            }
            catch (Exception ex)
            {
                // Any exception in the lookup, the dialog or the copying ends in one error popup,
                // and fields assigned before it keep their new values.
                PopupService.Instance.ShowError("GSTIN Validation Error", ex.Message);
            }
        }

        /// <summary>
        /// Only full form with E-Way Bill on goes through checks: Mode must be chosen, then
        /// processAtSavingStep1 starts the prompt chain. Every other case saves at once, and the
        /// messages from the IDataErrorInfo indexer are not consulted here.
        /// </summary>
        private void saveExecute(object? obj)
        {
            // Basic Transport or EInvoice Only — simple save, no validation chain
            if (FormMode == MODE_BASIC_TRANSPORT || FormMode == MODE_EINVOICE_ONLY)
            {
                completeSave();
                return;
            }

            // Full Form
            if (IsEWayBill)
            {
                if (string.IsNullOrWhiteSpace(Mode))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please select Mode.");
                    return;
                }
                // Saving goes on only if the chain reaches completeSave; a refused prompt or a PIN
                // error ends it without raising RequestClose and with IsSaved unchanged.
                processAtSavingStep1();
            }
            else
            {
                completeSave();
            }
        }

        private void completeSave()
        {
            // Signal save intent and close
            IsSaved = true;
            // No DTO is built here; getData or saveData must be called afterwards to collect the
            // values.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ------------------ Load / Save API ---------------------
        public void loadData(VchOtherInfoDTO dto)
        {
            // Amounts and stptMast are not passed, so AmtInfo keeps its value, and the result of
            // setData is dropped.
            setData(dto, null, null);
        }

        /// <summary>
        /// Load data from VchOtherInfoDTO into the ViewModel.
        /// </summary>
        public bool setData(VchOtherInfoDTO dto, System.Collections.Generic.List<double>? amtCol = null, STPTMastDTO? stptMast = null)
        {
            // A null DTO changes nothing, including _originalDto.
            if (dto == null) return false;

            // Kept so that saveData writes back into the same object.
            _originalDto = dto;

            // 1. Initial Visibility & Labels
            if ((CompSettings.EWayBillReqd || CompSettings.EInvoiceReq) && VchType != (int)VoucherTypeEnums.eSalesService && VchType != (int)VoucherTypeEnums.ePurchaseService)
                IsEWBInfoVisible = true;
            else
                IsEWBInfoVisible = false;

            // The Transport setter also runs the transporter GSTIN lookup.
            Transport = dto.Transport;
            GrNo = dto.GRNo;
            // A zero GR date falls back to the voucher date.
            GrDate = Controller.Helpers.CommonFnc.ifZeroDate(dto.GrDate) ? dto.tmpVchDate : dto.GrDate;
            Station = dto.Station;
            PinCode = dto.PINCode;
            VehicleNo = dto.VehicleNo;

            // The toggles are set before their fields because switching a toggle off clears its
            // fields, which would wipe values loaded earlier. If EInvB2CTran is already true and
            // the DTO has E-Invoice on, the IsEInvoice setter shows its B2C warning and leaves the
            // flag off.
            IsEWayBill = dto.EWayBillReqd;
            IsEInvoice = dto.EInvoiceReq;
            IsEWayWithInvoice = dto.CombinedEwayBillEInvoice;

            IsSEZUnit = dto.IsPartyInSEZUnitForEWB;

            // Mode keeps its current value when TransportModeCode is outside ModeList, e.g. 4 with
            // four modes; a non-negative EWayBillSubType wins over the description, and a code
            // above 12 gives empty text, which saves back as 0.
            if (IsEWayBill)
            {
                EWayBillNo = dto.Form31No;
                Distance = dto.Distance;
                // Set Mode
                if (dto.TransportModeCode >= 0 && dto.TransportModeCode < ModeList.Count)
                    Mode = ModeList[dto.TransportModeCode];

                // Set Sub Type
                if (dto.EWayBillSubType >= 0)
                    SubType = subTypeInt2Str(dto.EWayBillSubType);
                else if (!string.IsNullOrEmpty(dto.EWayBillSubTypeDesc))
                    SubType = dto.EWayBillSubTypeDesc;
            }

            if (IsEInvoice)
            {
                EInvoiceIrn = dto.EInvoiceIrn;
                EInvoiceAckNo = dto.EInvoiceAckNo;
                // A missing acknowledgement date falls back to the voucher date here, but the
                // unconditional assignments at the end of setData replace it with the DTO's stored
                // date.
                EInvoiceAckDate = dto.EInvoiceAckDate == DateTime.MinValue ? dto.tmpVchDate : dto.EInvoiceAckDate;
            }

            // amtCol is read as taxable at index 0, bill at index 1 and tax at index 2, shown as
            // absolute values with two decimals: {-850, -1003, -153} reads "Bill Amt. : 1,003.00 ;
            // Taxable Amt. : 850.00 ; Tax Amt. : 153.00" under a culture with comma grouping.
            if (amtCol != null && amtCol.Count >= 3)
                AmtInfo = string.Format("Bill Amt. : {0:N2} ; Taxable Amt. : {1:N2} ; Tax Amt. : {2:N2}",
                    Math.Abs(amtCol[1]),
                    Math.Abs(amtCol[0]), Math.Abs(amtCol[2]));

            // Dispatch fields are loaded whether or not dispatch is required; setting the flag to
            // false may clear them, and the lines below fill them again anyway.
            IsDispatchRequired = dto.DispatchDetReq;
            Gstin = dto.DispatchGSTIN;
            Name = dto.DispatchPartyName;
            Address = dto.DispatchAddr1 + (string.IsNullOrEmpty(dto.DispatchAddr2) ? "" : "\n" + dto.DispatchAddr2)
                + (string.IsNullOrEmpty(dto.DispatchAddr3) ? "" : "\n" + dto.DispatchAddr3)
                + (string.IsNullOrEmpty(dto.DispatchAddr4) ? "" : "\n" + dto.DispatchAddr4);
            Place = dto.DispatchPlace;
            ToPinCode = dto.DispatchPIN;

            // A positive state code is turned into a name through the master lookup; otherwise the
            // DTO's tmpStateName is shown.
            if (dto.DispatchStateCode > 0)
                State = Controller.Helpers.MasterHelper.masterCode2NameIfExist(dto.DispatchStateCode);
            else
                State = dto.tmpStateName;

            FromPlace = dto.FromPlace;
            FromState = dto.FromState;
            ReasonCode = dto.ReasonCode;
            ReasonRem = dto.ReasonRem;
            EWayBillValidDate = dto.EWayBillValidDate == DateTime.MinValue ? null : dto.EWayBillValidDate;

            // When the value changes, the TransType setter re-evaluates the dispatch toggle; in
            // full form, unless a toggle is on and the type is one of the two dispatch types,
            // IsDispatchRequired then goes false and the dispatch fields loaded just above are
            // cleared. An out-of-range EWayBillTranType shows as the first entry.
            if (dto.EWayBillTranType >= 0 && dto.EWayBillTranType < TransTypeList.Count)
                TransType = TransTypeList[dto.EWayBillTranType];
            else
                TransType = TransTypeList[0];

            // These run after the toggle blocks and regardless of the toggles, so their values are
            // final: E-Way Bill number and date and the E-Invoice fields are loaded even with the
            // toggles off.
            EWayBillNo = dto.Form31No;
            // A zero E-Way Bill date falls back to the voucher date.
            EWayBillDate = Controller.Helpers.CommonFnc.ifZeroDate(dto.EWayBillDate) ? dto.tmpVchDate : dto.EWayBillDate;
            EInvoiceAckNo = dto.EInvoiceAckNo;
            // The stored acknowledgement date is taken as is, so a DateTime.MinValue here replaces
            // the voucher-date fallback from the E-Invoice block.
            EInvoiceAckDate = dto.EInvoiceAckDate;
            EInvoiceIrn = dto.EInvoiceIrn;
            return true;
        }

        public VchOtherInfoDTO getData()
        {
            // getData and saveData are the same operation.
            return saveData();
        }

        public VchOtherInfoDTO saveData()
        {
            // Writing into the loaded DTO means saveData changes the object given to setData, and
            // repeated calls return that same instance.
            VchOtherInfoDTO dto = _originalDto ?? new VchOtherInfoDTO();

            // Transport Details
            dto.Transport = Transport;
            dto.VehicleNo = VehicleNo;
            dto.GRNo = GrNo;
            // A null GR date is stored as DateTime.MinValue.
            dto.GrDate = GrDate ?? DateTime.MinValue;
            dto.Station = Station;
            dto.PINCode = PinCode;

            // Toggles
            dto.EInvoiceReq = IsEInvoice;
            dto.EWayBillReqd = IsEWayBill;
            dto.CombinedEwayBillEInvoice = IsEWayWithInvoice;

            // E-Way Bill Details
            dto.Distance = Distance;
            dto.DispatchGSTIN = Gstin;
            dto.DispatchPartyName = Name;
            // Example: "A\nB\nC" gives Addr1 "A", Addr2 "B", Addr3 "C", Addr4 ""; lines past the
            // fourth are dropped; a null Address gives Addr1 null and the rest "" because a null
            // length fails each comparison.
            dto.DispatchAddr1 = Address?.Split('\n')[0];
            dto.DispatchAddr2 = Address?.Split('\n').Length > 1 ? Address.Split('\n')[1] : "";
            dto.DispatchAddr3 = Address?.Split('\n').Length > 2 ? Address.Split('\n')[2] : "";
            dto.DispatchAddr4 = Address?.Split('\n').Length > 3 ? Address.Split('\n')[3] : "";
            dto.DispatchPIN = ToPinCode;
            dto.DispatchPlace = Place;
            // The state name is always kept in tmpStateName, while the code is looked up by name
            // and the ref flag the lookup fills is never read.
            dto.tmpStateName = State;
            if (!string.IsNullOrWhiteSpace(State))
            {
                var isPartyFromPricelevel = false;
                dto.DispatchStateCode = MasterHelper.masterName2CodeIfExist(State, Controller.Constants.MasterConstants.STATE_MAST, ref isPartyFromPricelevel);
            }
            else
                dto.DispatchStateCode = 0;
            dto.DispatchDetReq = IsDispatchRequired;

            // E-Way Bill Fields
            dto.EWayBillSubType = subTypeStr2Int(SubType);
            // Unknown or null sub-type text stores code 0, while the raw text still goes to
            // EWayBillSubTypeDesc.
            dto.EWayBillSubTypeDesc = SubType;
            dto.EWayBillNo = EWayBillNo;
            // The number goes to both EWayBillNo and Form31No; setData reads it back from
            // Form31No.
            dto.Form31No = EWayBillNo;
            // A date is kept only together with a number; otherwise the zero date from
            // ConvertHelper is stored, unlike the DateTime.MinValue used for the other empty
            // dates.
            dto.EWayBillDate = !string.IsNullOrWhiteSpace(EWayBillNo) ? (EWayBillDate ?? Controller.Helpers.ConvertHelper.GetZeroDate()) : Controller.Helpers.ConvertHelper.GetZeroDate();
            dto.EInvoiceAckNo = EInvoiceAckNo;
            // Not tied to the acknowledgement number, so a date without a number is still saved.
            dto.EInvoiceAckDate = EInvoiceAckDate ?? DateTime.MinValue;
            dto.EInvoiceIrn = EInvoiceIrn;
            dto.IsPartyInSEZUnitForEWB = IsSEZUnit;

            // Extra fields
            dto.FromPlace = FromPlace;
            dto.FromState = FromState;
            dto.ReasonCode = ReasonCode;
            dto.ReasonRem = ReasonRem;
            dto.EWayBillValidDate = EWayBillValidDate ?? DateTime.MinValue;

            // Combo indexes
            int modeInd = ModeList.IndexOf(Mode);
            // An unknown or null Mode stores 0, the position of "Road"; a TransType outside the
            // list likewise stores 0.
            dto.TransportModeCode = modeInd >= 0 ? modeInd : 0;

            int transInd = TransTypeList.IndexOf(TransType);
            dto.EWayBillTranType = transInd >= 0 ? transInd : 0; // 0 = <<--Select Automatically-->>

            return dto;
        }


        /// <summary>
        /// Opens the port address editor, FrmTransporterID in port mode, inside this view model's
        /// nested popup; its RequestClose closes the popup only when its DataContext is a
        /// FrmTransporterIDViewModel.
        /// </summary>
        private void updatePortExecute(object? obj)
        {
            FrmTransporterID transporterID = new(MasterFormType.Port, true);
            if (transporterID.DataContext is FrmTransporterIDViewModel vm)
            {
                vm.RequestClose += (s, args) => CloseNestedPopup();
            }
            OpenNestedPopup(transporterID, "Update Port Address Details");
        }

        private ICommand? _extendValidityCommand;
        /// <summary>
        /// Created on first read; assigning a new command replaces it and raises the change.
        /// </summary>
        public ICommand ExtendValidityCommand { get => _extendValidityCommand ?? (_extendValidityCommand = new RelayCommand(extendValidityExecute)); set { _extendValidityCommand = value; onPropertyChanged(nameof(ExtendValidityCommand)); } }

        private void extendValidityExecute(object? obj)
        {
            PopupService.Instance.ShowInfo("Extend Validity", "E-Way Bill Validity Extension logic to be implemented.");
        }

        /// <summary>
        /// Returns true when Gstin is blank. Otherwise the state name, if any, becomes a code (0
        /// without a state) passed with the trimmed GSTIN to MasterHelper.GSTINValidation; a
        /// failure with a message asks the user, Yes returning true and No false, while a failure
        /// with no message returns true.
        /// </summary>
        public bool ValidateDispatchGSTINEntry()
        {
            string errmsg = "";
            if (!string.IsNullOrWhiteSpace(Gstin))
            {
                long stateCode = 0;
                if (!string.IsNullOrWhiteSpace(State))
                {
                    stateCode = MasterHelper.masterName2CodeIfExist(State, Controller.Constants.MasterConstants.STATE_MAST);
                }

                if (!MasterHelper.GSTINValidation(Gstin.Trim(), stateCode, out errmsg, false, 0) && !string.IsNullOrWhiteSpace(errmsg))
                {
                    if (!PopupService.Instance.AskYesNo(errmsg, "GSTIN Validation"))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Outcomes: demo or expired, or a blank Gstin, gives empty text; reportedBy equal to 1
        /// gives status, type and formatted validation date; any other reporter gives the status
        /// alone when a date exists; any exception also gives empty text.
        /// </summary>
        private void updateGSTLabelInfo()
        {
            try
            {
                string demoMsg = "";
                if (!Controller.Helpers.CommonFnc.DemoOrBLSExpired(ref demoMsg))
                {
                    if (!string.IsNullOrWhiteSpace(Gstin))
                    {
                        GSTINValidationService gstValidationService = new();
                        string gstinStatus = "";
                        int reportedBy = 0;
                        string gstinType = "";
                        // The call returns the validation date and fills status, reporter and type
                        // through ref parameters; DateTime.MinValue counts as no date.
                        var validationDate = gstValidationService.GetGSTInValidatedDate(Gstin.Trim(), ref gstinStatus, ref reportedBy, ref gstinType);
                        if (reportedBy == 1)
                        {
                            string dateStr = Controller.Helpers.CommonFnc.formatDate(validationDate, true);
                            GstinInfo = $"(Status : {gstinStatus}; Type : {gstinType}; Validated on : {dateStr})";
                        }
                        else
                        {
                            if (validationDate != DateTime.MinValue)
                                GstinInfo = $"(Status : {gstinStatus})";
                            else
                                GstinInfo = "";
                        }
                    }
                    else
                    {
                        GstinInfo = "";
                    }
                }
                else
                {
                    GstinInfo = "";
                }
            }
            catch { GstinInfo = ""; }
        }


        /// <summary>
        /// Codes 0 to 12 map to fixed labels and any other code to an empty string; subTypeStr2Int
        /// is the exact inverse for these labels.
        /// </summary>
        private string subTypeInt2Str(int p_Int)
        {
            switch (p_Int)
            {
                case 0: return "<<--Select Automatically-->>";
                case 1: return "Supply";
                case 2: return "Export";
                case 3: return "Job Work";
                case 4: return "SKD/CKD/Lots";
                case 5: return "Recipient Not Known";
                case 6: return "For Own Use";
                case 7: return "Exhibition or Fairs";
                case 8: return "Lines Sales";
                case 9: return "Others";
                case 10: return "Import";
                case 11: return "Job work Returns";
                case 12: return "Sales Return";
                default: return "";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "job work" or an empty string map to 0, the
        /// same code as "&lt;&lt;--Select Automatically--&gt;&gt;".
        /// </summary>
        private int subTypeStr2Int(string? p_Str)
        {
            switch (p_Str)
            {
                case "<<--Select Automatically-->>": return 0;
                case "Supply": return 1;
                case "Export": return 2;
                case "Job Work": return 3;
                case "SKD/CKD/Lots": return 4;
                case "Recipient Not Known": return 5;
                case "For Own Use": return 6;
                case "Exhibition or Fairs": return 7;
                case "Lines Sales": return 8;
                case "Others": return 9;
                case "Import": return 10;
                case "Job work Returns": return 11;
                case "Sales Return": return 12;
                default: return 0;
            }
        }


        /// <summary>
        /// List order is not code order, e.g. ePurchase lists codes 0, 1, 10, 4, 11, 12, 7, 6, 9,
        /// so codes are always converted through the label text and never through the list
        /// position.
        /// </summary>
        private void initializeSubTypeList()
        {
            SubTypeList.Clear();
            SubTypeList.Add(subTypeInt2Str(0));
            SubTypeList.Add(subTypeInt2Str(1));
            // ePurchase, eSalesReturn and ePurchaseLocal get Import, Job work Returns and Sales
            // Return among their options; every other voucher gets codes 2 to 9 in order,
            // including Export and Lines Sales.
            if (VoucherType == (int)VoucherTypeEnums.ePurchase || VoucherType == (int)VoucherTypeEnums.eSalesReturn || VoucherType == (int)VoucherTypeEnums.ePurchaseLocal)
            {
                SubTypeList.Add(subTypeInt2Str(10));
                SubTypeList.Add(subTypeInt2Str(4));
                SubTypeList.Add(subTypeInt2Str(11));
                SubTypeList.Add(subTypeInt2Str(12));
                SubTypeList.Add(subTypeInt2Str(7));
                SubTypeList.Add(subTypeInt2Str(6));
                SubTypeList.Add(subTypeInt2Str(9));
            }
            else
            {
                SubTypeList.Add(subTypeInt2Str(2));
                SubTypeList.Add(subTypeInt2Str(3));
                SubTypeList.Add(subTypeInt2Str(4));
                SubTypeList.Add(subTypeInt2Str(5));
                SubTypeList.Add(subTypeInt2Str(6));
                SubTypeList.Add(subTypeInt2Str(7));
                SubTypeList.Add(subTypeInt2Str(8));
                SubTypeList.Add(subTypeInt2Str(9));
            }
        }

        /// <summary>
        /// Called from the IsEInvoice, IsEWayBill and TransType setters. Example: full form, E-Way
        /// Bill on, TransType "Regular" gives false; " combination of 2 &amp; 3 " gives true
        /// because the text is trimmed and compared ignoring case.
        /// </summary>
        private void reevaluateDispatchToggleVisibility()
        {
            // Outside full form the toggle is hidden and the method returns before the reset
            // below, so IsDispatchRequired keeps its value.
            if (FormMode != MODE_FULL_FORM)
            {
                IsDispatchToggleVisible = false;
                return;
            }

            bool transTypeVisible = IsTransactionTypeVisible;
            bool isDispatchTransType = false;
            if (!string.IsNullOrWhiteSpace(TransType))
            {
                string trimmedTransType = TransType.Trim();
                if (string.Equals(trimmedTransType, "Bill From - Dispatch From", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(trimmedTransType, "Combination of 2 & 3", StringComparison.OrdinalIgnoreCase))
                {
                    isDispatchTransType = true;
                }
            }

            // Both conditions must hold: a toggle on in full form and one of the two dispatch
            // transaction types; a reset below goes through the IsDispatchRequired setter, which
            // clears the six dispatch fields.
            IsDispatchToggleVisible = transTypeVisible && isDispatchTransType;

            // Toggle hidden → dispatch details no longer apply
            if (!IsDispatchToggleVisible && IsDispatchRequired)
                IsDispatchRequired = false;
        }

        // ------------------ IDataErrorInfo Implementation ---------------------
        public string? Error => null;

        /// <summary>
        /// Returns the first matching message for the asked property, or null. Basic transport
        /// returns null for every property, including the GSTIN, PIN and vehicle checks further
        /// down. Example: E-Way Bill on in full form with Distance -5 passes the zero check and
        /// gets the non-negative message.
        /// </summary>
        public string? this[string columnName]
        {
            get
            {
                // Basic Transport mode — no validation needed for toggle or mode fields (they're hidden)
                if (FormMode == MODE_BASIC_TRANSPORT)
                    return null;

                // E-Invoice encapsulated validations
                if (IsEInvoice && FormMode != MODE_BASIC_TRANSPORT)
                {
                    // In E-Invoice only mode this check does not apply, since it also needs full
                    // form.
                    if (columnName == nameof(TransType) && FormMode == MODE_FULL_FORM && string.IsNullOrWhiteSpace(TransType))
                        return "Transaction Type is required when E-Invoice is enabled.";
                }

                // E-Way Bill encapsulated validations
                if (IsEWayBill && FormMode == MODE_FULL_FORM)
                {
                    // Exactly 0.0 counts as missing; a small positive value such as 0.5 passes.
                    if (columnName == nameof(Distance) && Distance == 0.0)
                        return "Distance is required when E-Way Bill is enabled.";

                    if (columnName == nameof(Mode) && string.IsNullOrWhiteSpace(Mode))
                        return "Mode is required when E-Way Bill is enabled.";

                    if (columnName == nameof(SubType) && string.IsNullOrWhiteSpace(SubType))
                        return "Sub Type is required when E-Way Bill is enabled.";

                    if (columnName == nameof(TransType) && string.IsNullOrWhiteSpace(TransType))
                        return "Transaction Type is required when E-Way Bill is enabled.";
                }

                // Dispatch encapsulated validations
                if (IsDispatchRequired && FormMode == MODE_FULL_FORM)
                {
                    if (columnName == nameof(Name) && string.IsNullOrWhiteSpace(Name))
                        return "Name is required for Dispatch Details.";

                    if (columnName == nameof(Address) && string.IsNullOrWhiteSpace(Address))
                        return "Address is required for Dispatch Details.";

                    if (columnName == nameof(ToPinCode))
                    {
                        if (string.IsNullOrWhiteSpace(ToPinCode)) return "Pin Code is required for Dispatch Details.";
                        // Only the length is checked here; digits are checked by
                        // validatePinCodeAsync in the save chain.
                        if (ToPinCode.Length != 6) return "Pin Code must be 6 digits.";
                    }

                    if (columnName == nameof(State) && string.IsNullOrWhiteSpace(State))
                        return "State is required for Dispatch Details.";
                }

                // GSTIN general format checks (always active if GSTIN has data)
                if (columnName == nameof(Gstin) && !string.IsNullOrWhiteSpace(Gstin))
                {
                    // Only the length is checked; 14 or 16 characters both fail.
                    if (Gstin.Length != 15)
                        return "GSTIN must be 15 characters.";
                }

                // General main PIN Code (always active)
                if (columnName == nameof(PinCode) && !string.IsNullOrWhiteSpace(PinCode))
                {
                    if (PinCode.Length != 6)
                        return "Pin Code must be 6 digits.";
                }

                // Vehicle Number general limits
                if (columnName == nameof(VehicleNo) && !string.IsNullOrWhiteSpace(VehicleNo))
                {
                    // Up to 20 characters pass; 21 fail.
                    if (VehicleNo.Length > 20)
                        return "Vehicle No cannot exceed 20 characters.";
                }

                // Ensure Distance is never negative (always active)
                if (columnName == nameof(Distance) && Distance < 0)
                    return "Distance must be a non-negative number.";

                return null;
            }
        }

        private bool isValidDateFormat(string dateStr)
        {
            if (string.IsNullOrWhiteSpace(dateStr)) return true; // Empty dates are allowed; format is validated if present
            return DateTime.TryParse(dateStr, out _);
        }

        // ------------------ Validation Process ---------------------

        private void validatePlaceInputAsync(string? place, string fieldName, Action onValid)
        {
            // Nothing here is awaited: the flow continues only through onValid. A blank value, or
            // one under three characters after trimming, asks Yes or No; Yes runs onValid and No
            // runs nothing further, ending the save chain. Example: "Ab" prompts, "Abc" continues
            // at once.
            if (string.IsNullOrWhiteSpace(place))
            {
                PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation", $"The {fieldName} is not specified. Would you like to Continue?", "Yes", "No",
                    () => onValid?.Invoke(),
                    () => { });
            }
            else if (place.Trim().Length < 3)
            {
                PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation", $"The {fieldName} name must be at least 3 characters. Would you like to Continue?", "Yes", "No",
                    () => onValid?.Invoke(),
                    () => { });
            }
            else
            {
                onValid?.Invoke();
            }
        }

        /// <summary>
        /// A blank PIN may be accepted by the user, but a value that does not parse as a number or
        /// whose trimmed length is not 6 is a hard error that ends the chain with no option to go
        /// on. Example: "11000a" fails to parse and "12345" is too short.
        /// </summary>
        private void validatePinCodeAsync(string? pin, string fieldName, Action onValid)
        {
            if (string.IsNullOrWhiteSpace(pin))
            {
                PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation", $"{fieldName} is not specified. Would you like to Continue?", "Yes", "No",
                    () => onValid?.Invoke(),
                    () => { });
            }
            else if (!long.TryParse(pin, out _) || pin.Trim().Length != 6)
            {
                PopupService.Instance.ShowError("Can't proceed !", $"The entered {fieldName}: {pin} must be a 6-digit and numeric value only.");
            }
            else
            {
                onValid?.Invoke();
            }
        }

        /// <summary>
        /// Each step passes the next as its continuation: station (E-Invoice), dispatch place
        /// (E-Invoice with dispatch), main PIN (either toggle), dispatch PIN (dispatch), then
        /// completeSave. A step whose condition does not hold calls the next step directly.
        /// </summary>
        private void processAtSavingStep1()
        {
            if (IsEInvoice)
            {
                // Validate Station
                validatePlaceInputAsync(Station, "Station/Place", new Action(processAtSavingStep2));
            }
            else
            {
                processAtSavingStep2();
            }
        }

        private void processAtSavingStep2()
        {
            // The dispatch place is checked only together with E-Invoice, while the dispatch PIN
            // in step 4 is checked whenever dispatch is required.
            if (IsEInvoice && IsDispatchRequired)
            {
                // Validate Dispatch Place
                validatePlaceInputAsync(Place, "Station/Place", new Action(processAtSavingStep3));
            }
            else
            {
                processAtSavingStep3();
            }
        }

        private void processAtSavingStep3()
        {
            // The main PIN is checked when either toggle is on.
            if (IsEInvoice || IsEWayBill)
            {
                // Validate Main Station PIN
                validatePinCodeAsync(PinCode, "PIN Code", new Action(processAtSavingStep4));
            }
            else
            {
                completeSave();
            }
        }

        private void processAtSavingStep4()
        {
            if (IsDispatchRequired)
            {
                // Validate Dispatch PIN
                validatePinCodeAsync(ToPinCode, "To PIN Code", new Action(completeSave));
            }
            else
            {
                completeSave();
            }
        }

        private void chk4CombinedEwbEinvGen()
        {
            if (IsEWayBill && IsEInvoice && !string.IsNullOrEmpty(EInvoiceAckNo) && string.IsNullOrEmpty(EWayBillNo))
            {
            }
        }

       
//================================================================
// Distance check for E-Way Bill
//================================================================

private async Task checkDistanceAsync()
{
    new GSTFunc();
    // Both services serve the whole check; each step below returns early with a message on
    // failure.
    GWSService gwsService = new GWSService();
    BWSService bwsService = new BWSService();

    // Step 1: Check GST service authorization
    (bool isAuthorized, string? authorizationError) = gwsService.AuthorizeToUseGSTService();
    // Authorisation is checked before the internet connection and the GST number; the first
    // failure ends the command.
    if (!isAuthorized)
    {
        PopupService.Instance.ShowError("Can't proceed !!", authorizationError ?? "Not authorized to use GST service.");
        return;
    }

    // Step 2: Check internet connection
    bool isInternetConnected = await bwsService.isInternetAvailable();
    if (!isInternetConnected)
    {
        PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
        return;
    }

    // Step 3: Validate GST No is configured
    if (string.IsNullOrWhiteSpace(CompSettings.GSTNo))
    {
        // The command ends whatever the answer; Yes only navigates to the GST configuration page.
        if (PopupService.Instance.AskYesNo("'GST No.' is not specified in GST configuration. Do you want to configure now ?", "Invalid GST No. !!"))
        {
            NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
        }
        return;
    }

    // Step 4: Check distance (with or without dispatch pincode)
    if (IsDispatchRequired && !string.IsNullOrWhiteSpace(ToPinCode))
    {
        // Dispatch required with a filled dispatch PIN measures between the main PIN and the
        // dispatch PIN; otherwise the warehouse or company base PIN is the other end.
        await checkDistanceWithDispatch(gwsService);
    }
    else
    {
        await checkDistanceWithoutDispatch(gwsService);
    }
}

private async Task checkDistanceWithDispatch(GWSService gwsService)
{
    // Party + dispatch pincodes, direction depends on voucher type.

    string dispatchPin = ToPinCode!;
    // Place and Station may be null; the null-forgiving marks only silence warnings, and the
    // message below substitutes empty text for a null place.
    string dispatchPlace = Place!;

    string fromPincode, toPincode, fromPlace, toPlace;
    // Direction uses VchType, not VoucherType: ePurchase, eSalesReturn and ePurchaseLocal measure
    // from the main PIN to the dispatch PIN, every other type the reverse.
    if (VchType == (int)VoucherTypeEnums.ePurchase || VchType == (int)VoucherTypeEnums.eSalesReturn || VchType == (int)VoucherTypeEnums.ePurchaseLocal)
    {
        fromPincode = PinCode!; fromPlace = Station!;
        toPincode = dispatchPin; toPlace = dispatchPlace;
    }
    else
    {
        fromPincode = dispatchPin; fromPlace = dispatchPlace;
        toPincode = PinCode!; toPlace = Station!;
    }

    (bool success, int distance, string? error, bool isPlacesNotFound) =
        await gwsService.GetDistanceForEwayBill(fromPincode, toPincode);

    if (success)
    {
        string msg = $"Approximate Distance\nfrom {fromPlace ?? ""} ({fromPincode}) to {toPlace ?? ""} ({toPincode})\nis {distance} Kms.";
        // Result 1 is the first button, "Update Distance"; any other result leaves Distance
        // unchanged.
        var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Check and Update Distance!", msg, "Update Distance", "Cancel");
        if (result == 1) Distance = distance; // Update Distance
    }
    else if (!isPlacesNotFound && !string.IsNullOrWhiteSpace(error))
    {
        // Failures flagged as places not found, or with a blank message, end without a popup.
        PopupService.Instance.ShowError("Check Distance!", error);
    }
}

private async Task checkDistanceWithoutDispatch(GWSService gwsService)
{
    // OtherMC warehouse + company base pincode.

    string mcPlaceStr = "";
    string mcPinCodeStr = "";
    // The warehouse code comes from the loaded DTO; without setData it is 0 and the warehouse PIN
    // and place stay empty.
    int mcCode = _originalDto?.tmpOtherMCCode ?? 0;

    if (mcCode > 0)
    {
        // Code to name, then the OtherMC master record by name; a missing name, record or address
        // leaves both strings empty.
        string mcName = MasterHelper.masterCode2NameIfExist((long)mcCode);
        if (!string.IsNullOrWhiteSpace(mcName))
        {
            MCMastService mCMastService = new();
            MCMastDTO dtTempMc = mCMastService.getMCMasterByName((short)GTGroupReferenceEnum.OtherMC, mcName);
            if (dtTempMc?.Address != null)
            {
                mcPlaceStr = dtTempMc.Address.Place ?? "";
                mcPinCodeStr = dtTempMc.Address.PINCode ?? "";
            }
        }
    }

    // The main PIN and Station are always the far end in this path.
    string? finalToPinCode = PinCode;
    string? finalToPlace = Station;

    // Two sources are offered only when the company E-Way Bill PIN and the warehouse PIN both
    // exist and differ ignoring case; both being "123456" takes the single-source path.
    if (!string.IsNullOrWhiteSpace(CompSettings.EWayBillPinCode) && !string.IsNullOrWhiteSpace(mcPinCodeStr) && !string.Equals(mcPinCodeStr, CompSettings.EWayBillPinCode, StringComparison.OrdinalIgnoreCase))
    {
        await checkDistanceWithMCAndCompany(gwsService, mcPlaceStr, mcPinCodeStr, finalToPinCode, finalToPlace);
    }
    else
    {
        await checkDistanceWithSingleSource(gwsService, mcPlaceStr, mcPinCodeStr, finalToPinCode, finalToPlace);
    }
}

private async Task checkDistanceWithMCAndCompany(GWSService gwsService, string mcPlaceStr, string mcPinCodeStr, string? toPinCode, string? toPlace)
{
    // Dual-distance variant — MC pincode + company pincode, 3-button prompt.

    int dis1 = 0, dis2 = 0;
    string errStr = "";

    // Both lookups run one after the other even when the first fails.
    var mcResult = await gwsService.GetDistanceForEwayBill(mcPinCodeStr, toPinCode);
    if (mcResult.success) dis1 = mcResult.distance;

    var compResult = await gwsService.GetDistanceForEwayBill(CompSettings.EWayBillPinCode, toPinCode);
    // Only the company lookup's error is kept; when set, it is shown and no choice is offered.
    if (compResult.success) dis2 = compResult.distance;
    else errStr = compResult.error;

    if (!string.IsNullOrWhiteSpace(errStr))
    {
        PopupService.Instance.ShowError("Check Distance!", errStr);
    }
    else
    {
        string mcText, compText;
        // Same VchType direction rule as the dispatch path: purchase-side types measure towards
        // the warehouse or company, others away from it.
        if (VchType == (int)VoucherTypeEnums.ePurchase || VchType == (int)VoucherTypeEnums.eSalesReturn || VchType == (int)VoucherTypeEnums.ePurchaseLocal)
        {
            mcText = $"Distance from {toPlace}({toPinCode}) to {mcPlaceStr}({mcPinCodeStr}) is {dis1} Kms as per Warehouse.";
            compText = $"Distance from {toPlace}({toPinCode}) to {CompSettings.EWayBillFromPlace}({CompSettings.EWayBillPinCode}) is {dis2} Kms as per Company Configuration.";
        }
        else
        {
            mcText = $"Distance from {mcPlaceStr}({mcPinCodeStr}) to {toPlace}({toPinCode}) is {dis1} Kms as per Warehouse.";
            compText = $"Distance from {CompSettings.EWayBillFromPlace}({CompSettings.EWayBillPinCode}) to {toPlace}({toPinCode}) is {dis2} Kms as per Company Configuration.";
        }

        // Result 1 takes the warehouse distance, 2 the company distance, and anything else, Cancel
        // included, leaves Distance unchanged.
        int result = PopupService.Instance.ShowMessage3WithResultSync(MessageBoxType.Information, "Check and Update Distance!", $"{mcText}\n{compText}", "Update as per Warehouse", "Update as per Company Configuration", "Cancel");
        if (result == 1) Distance = dis1;
        else if (result == 2) Distance = dis2;
    }
}

private async Task checkDistanceWithSingleSource(GWSService gwsService, string mcPlaceStr, string mcPinCodeStr, string? toPinCode, string? toPlace)
{
    // Single-source variant — uses company base pincode OR OtherMC pincode.

    string pin, plcStr;
    // The company PIN wins whenever set; otherwise the warehouse PIN is used, which may be empty.
    if (!string.IsNullOrWhiteSpace(CompSettings.EWayBillPinCode))
    {
        pin = CompSettings.EWayBillPinCode;
        plcStr = CompSettings.EWayBillFromPlace;
    }
    else
    {
        pin = mcPinCodeStr;
        plcStr = mcPlaceStr;
    }

    string finalFromPincode, finalToPincode, finalFromPlace, finalToPlace;
    // Purchase-side types measure from the main PIN to the chosen source, all others from the
    // source to the main PIN.
    if (VchType == (int)VoucherTypeEnums.ePurchase || VchType == (int)VoucherTypeEnums.eSalesReturn || VchType == (int)VoucherTypeEnums.ePurchaseLocal)
    {
        finalFromPincode = toPinCode!; finalFromPlace = toPlace!;
        finalToPincode = pin; finalToPlace = plcStr;
    }
    else
    {
        finalFromPincode = pin; finalFromPlace = plcStr;
        finalToPincode = toPinCode!; finalToPlace = toPlace!;
    }

    (bool success, int distance, string? error, bool isPlacesNotFound) =
        await gwsService.GetDistanceForEwayBill(finalFromPincode, finalToPincode);

    if (success)
    {
        string msg = $"Approximate Distance\nfrom {finalFromPlace ?? ""} ({finalFromPincode}) to {finalToPlace ?? ""} ({finalToPincode})\nis {distance} Kms.";
        // Result 1 is "Update Distance"; any other result leaves Distance unchanged.
        var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Check and Update Distance!", msg, "Update Distance", "Cancel");
        if (result == 1) Distance = distance; // Update Distance
    }
    else if (!isPlacesNotFound && !string.IsNullOrWhiteSpace(error))
    {
        PopupService.Instance.ShowError("Check Distance!", error);
    }
}

/// <summary>
/// Together with CurrentPopupPage and PopupTitle, drives a popup hosted inside this dialog; within
/// this class only updatePortExecute opens it.
/// </summary>
private bool _isNestedPopupOpen;
public bool IsNestedPopupOpen
{
    get => _isNestedPopupOpen;
    set { _isNestedPopupOpen = value; onPropertyChanged(nameof(IsNestedPopupOpen)); }
}

private object? _currentPopupPage;
public object? CurrentPopupPage
{
    get => _currentPopupPage;
    set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
}

private string _popupTitle = "";
public string PopupTitle
{
    get => _popupTitle;
    set { _popupTitle = value; onPropertyChanged(nameof(PopupTitle)); }
}

/// <summary>
/// Title and page are set before the open flag, so the page is already in place when the flag
/// raises its change.
/// </summary>
public void OpenNestedPopup(object page, string title = "")
{
    PopupTitle = title;
    CurrentPopupPage = page;
    IsNestedPopupOpen = true;
}

/// <summary>
/// The flag is cleared first, then the page and title are dropped.
/// </summary>
public void CloseNestedPopup()
{
    IsNestedPopupOpen = false;
    CurrentPopupPage = null;
    PopupTitle = "";
}
    }
}
