/*
 * Backs the WPF dialog that imports inventory and accounting vouchers from an Excel file or a
 * Google Sheet URL, exposing bindable lists, values and enable/visibility flags. Choosing a
 * voucher type resets the dependent fields and rebuilds the series, transaction-type, sale-type
 * and format lists. Choosing a format loads which header and body fields it maps, recomputes which
 * key fields the user must still supply, which master-creation defaults apply and which item
 * options stay editable, and then restores the defaults saved with that format. Import runs
 * validateData, a rights check, a confirmation and a numbering guard, saves the form's defaults
 * back onto the format, builds an ImportVchContextDTO and runs ImportVchEngine on a worker task;
 * status text and the duplicate and error prompts are marshalled to the UI thread through the
 * dispatcher. Series switched to manual numbering for the import are recorded in m_SeriesBuf and
 * restored when the import ends or the dialog quits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using CrossCutting.Configuration;
using Domain.DTOs;
using Domain.Enums;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Import Vouchers from Excel dialog.
    /// Full import engine loads via <see cref="Controller.Services.ImportVchEngine"/>
    /// </summary>
    public class FrmImportInvVchViewModel : INotifyPropertyChanged
    {
        // -----------------------------------------------------------------
        // INotifyPropertyChanged
        // -----------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>is used to notify the UI that a property has changed, causing the UI to update or re-evaluate property. </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        // -----------------------------------------------------------------
        // Top menu
        // -----------------------------------------------------------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // -----------------------------------------------------------------
        // Collections
        // -----------------------------------------------------------------
        public ObservableCollection<string> VoucherTypeList { get; set; }
        /// <summary>
        /// Filled by buildFormatList with the saved format names for the current voucher type.
        /// validateData refuses a SelectFormat that is not in this list, so a format must be picked
        /// from it rather than typed.
        /// </summary>
        public ObservableCollection<string> FormatList { get; set; }
        /// <summary>
        /// mapModifyVchModeToInt and mapModifyVchIntToText match these four captions text for text,
        /// including the missing space in "Vch. No.+ Date". The stored codes follow those switches,
        /// not this list order, so "Vch. No. + Series" is code 3 although it is second here.
        /// </summary>
        public ObservableCollection<string> ModifyVouchersList { get; set; }

        
        /// <summary>
        /// SeriesNameList, TranTypeList and SaleTypeList are cleared by resetVchTypeDependents and
        /// refilled by applyVchTypeContext on every voucher-type change, so their contents always
        /// belong to the selected type.
        /// </summary>
        public ObservableCollection<string> SeriesNameList { get; set; }
        public ObservableCollection<string> DateList { get; set; }
        public ObservableCollection<string> TranTypeList { get; set; }
        public ObservableCollection<string> SaleTypeList { get; set; }
        public ObservableCollection<string> SaleAccList { get; set; }
        public ObservableCollection<string> TargetWarehouseList { get; set; }
        public ObservableCollection<string> PaymtRecptModeList { get; set; }
        public ObservableCollection<string> PartyNameList { get; set; }
        public ObservableCollection<string> WarehouseList { get; set; }
        public ObservableCollection<string> ParentGrpForAccList { get; set; }
        public ObservableCollection<string> ParentGrpForItemList { get; set; }
        public ObservableCollection<string> ParentGrpForWAList { get; set; }
        public ObservableCollection<string> UnitList { get; set; }
        public ObservableCollection<string> TaxCategoryList { get; set; }
        /// <summary>
        /// Two fixed choices. The picked text goes to the engine unchanged as
        /// ImportVchContextDTO.GSTReportBasis, and validateData requires one only while
        /// IsGSTReportBasisEnabled is true.
        /// </summary>
        public ObservableCollection<string> GSTReportBasisList { get; set; }
        /// <summary>
        /// Starts with both sources; applyGoogleSheetRestrictions removes the Google Sheet entry
        /// when Google Drive documents are off for the company.
        /// </summary>
        public ObservableCollection<string> ImportFromList { get; set; }

        // Rows bor the Bill-sundry grids:
        // "Bill Sundry Name", "Calculation (+/- Amount/ % age)" (+/-) "Amt Or %" and "Column for Amt. Value"
        public ObservableCollection<BillSundryRow> BillSundriesRows { get; set; }

        /// <summary>
        /// Holds the same BillSundryRow objects as BillSundriesRows: rows 1–5 here and rows 6
        /// onward in Column2Rows. An edit in either grid therefore lands in the row object that
        /// validation and the import read.
        /// </summary>
        public ObservableCollection<BillSundryRow> Column1Rows { get; set; }
        public ObservableCollection<BillSundryRow> Column2Rows { get; set; }

        /// <summary>
        /// Set by updateBillSundriesRows and readBSConfigStr, and true only when there are more
        /// than five bill-sundry rows: 6 rows shows the second grid, 5 rows hides it.
        /// </summary>
        private bool _isColumn2Visible;
        public bool IsColumn2Visible
        {
            get => _isColumn2Visible;
            private set { _isColumn2Visible = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Column letters offered for a bill sundry's amount column: A–Z then AA–AZ, 52 entries,
        /// filled once in initializeLists.
        /// </summary>
        public ObservableCollection<string> ExcelColumnList { get; set; }

        // -----------------------------------------------------------------
        // Import Voucher Type (decides which sub-fields are visible)
        // -----------------------------------------------------------------
        private string _selectVoucherType;
        /// <summary>
        /// Changing the type runs resetVchTypeDependents and then applyVchTypeContext, which
        /// together rebuild every list and flag that depends on the voucher type.
        /// </summary>
        public string SelectVoucherType
        {
            get => _selectVoucherType;
            set
            {
                // Without this guard, re-binding the same caption would wipe every dependent field
                // the user had already filled.
                if (_selectVoucherType == value) return;
                _selectVoucherType = value;
                onPropertyChanged();
                // Runs while _currentVchType still holds the previous type; applyVchTypeContext
                // below recomputes every flag once the new type is stored.
                resetVchTypeDependents();
                // fullName2VchType gives 0 for a caption it does not know. Both that and a blank
                // value leave the dialog with no voucher type, so the per-type lists stay empty.
                int newVchType = string.IsNullOrEmpty(value)
                    ? 0
                    : CommonFnc.fullName2VchType(value);
                if (newVchType > 0)
                    applyVchTypeContext(newVchType);
                else
                    _currentVchType = 0;
            }
        }

        /// <summary>
        /// The numeric voucher type the dialog works on, compared against VoucherConstants
        /// throughout. 0 means none is selected, which rebuildRequiredKeyFields,
        /// loadFormatMappedFields and RefreshFormatList treat as nothing to do.
        /// </summary>
        private int _currentVchType = 0;

        // Set when the dialog is used for bulk inventory vouchers; hides the
        // accounting-only voucher types.
        private bool _usedForBulkInvVch;

        // -----------------------------------------------------------------
        // Visibility flags (sub-fields)
        // -----------------------------------------------------------------

        /// <summary>
        /// True when the selected voucher type is an inventory voucher (with a
        /// Sale/Purc. Type dropdown); false for accounting vouchers, which use
        /// Payment/Receipt Mode instead.
        /// </summary>
        private bool _isInvVch;
        /// <summary>
        /// Set by applyVchTypeContext from CommonFnc.invVch. The setter also raises IsAccVch and
        /// IsBSVisible, because both are computed properties with no setter of their own to notify
        /// the view.
        /// </summary>
        public bool IsInvVch
        {
            get => _isInvVch;
            private set
            {
                _isInvVch = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsAccVch));
                onPropertyChanged(nameof(IsBSVisible));
            }
        }

        /// <summary>
        /// Always the opposite of IsInvVch, whatever the current type.
        /// </summary>
        public bool IsAccVch => !_isInvVch;

        /// <summary>
        /// BS section is shown for every voucher type except those that don't carry
        /// a Bill Sundry concept (vch types 14, 15, 16, 17, 18, 19 and 31).
        /// </summary>
        public bool IsBSVisible => _currentVchType != VoucherConstants.DR_NOTE
                                && _currentVchType != VoucherConstants.CR_NOTE
                                && _currentVchType != VoucherConstants.PAYMENT
                                && _currentVchType != VoucherConstants.RECEIPT
                                && _currentVchType != VoucherConstants.JOURNAL
                                && _currentVchType != VoucherConstants.CONTRA
                                && _currentVchType != VoucherConstants.PURCHASE_INDENT;

        // -----------------------------------------------------------------
        // Layout warning: shown when Auto "Create Party Reference" is on for
        // sales or purchase vouchers.
        // -----------------------------------------------------------------
        public bool IsBillRefWarningVisible => CompSettings.AutoCreatePartyRefInSalesVch
                                             || CompSettings.AutoCreatePartyRefInPurcVch;

        /// <summary>
        /// Same text as the two ReferencesForList entries. applyVchTypeContext picks one for
        /// accounting vouchers, and the value reaches the engine as
        /// ImportVchContextDTO.ReferencesFor.
        /// </summary>
        public const string REFERENCES_FOR_DEBIT = "Debit Account";
        public const string REFERENCES_FOR_CREDIT = "Credit Account";

        private string _referencesFor;
        /// <summary>
        /// Left as string.Empty for inventory vouchers, which is what the import context then
        /// carries for them.
        /// </summary>
        public string ReferencesFor
        {
            get => _referencesFor;
            set { _referencesFor = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Vch-type dependent caption of the Sale-Type combo ("Sale Type" for sales side,
        /// "Purc. Type" for purchase side, "Type of Cheque" for PDC vouchers).
        /// </summary>
        private string _saleTypeLabel = "Sale Type";
        /// <summary>
        /// Also used to build the "… is blank." message in firstMissingKeyField, so the message
        /// follows the caption the user sees.
        /// </summary>
        public string SaleTypeLabel
        {
            get => _saleTypeLabel;
            private set { _saleTypeLabel = value; onPropertyChanged(); }
        }

        // Vch-type dependent caption of the Sale-Acc combo ("Sales Acc.", "Purc. Acc.",
        // "Acc. Name" for PDC vouchers).
        private string _saleAccLabel = "Sale Acc.";
        /// <summary>
        /// validateKeyField builds its blank-field message from this caption, e.g. "Purc. Acc. is
        /// blank." for a purchase voucher.
        /// </summary>
        public string SaleAccLabel
        {
            get => _saleAccLabel;
            private set { _saleAccLabel = value; onPropertyChanged(); }
        }

        // Party/Executive label, dependent on voucher type:
        // "Executive" for vch type 31, "Party Name" otherwise.
        private string _partyLabel = "Party Name";
        /// <summary>
        /// Set by applyVchTypeContext. For a purchase indent the same Party Name field holds an
        /// executive name, which is stored in slot L4 instead of L2.
        /// </summary>
        public string PartyLabel
        {
            get => _partyLabel;
            private set { _partyLabel = value; onPropertyChanged(); }
        }

        /// <summary>
        /// GST Report Basis (radio row) is shown only when GST (India) applies
        /// to the company.
        /// </summary>
        public bool IsGSTReportBasisVisible => CompSettings.ApplicableGSTIndia;

        /// <summary>
        /// recomputeKeyFieldFlags sets this; while it is true, validateData refuses to import
        /// without a GSTReportBasis choice.
        /// </summary>
        private bool _isGSTReportBasisEnabled;
        public bool IsGSTReportBasisEnabled
        {
            get => _isGSTReportBasisEnabled;
            private set { _isGSTReportBasisEnabled = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Recomputed on every key-field pass as the inverse of CommonFnc.invVch for the current
        /// type, independent of the selected format.
        /// </summary>
        private bool _isReferencesForEnabled;
        public bool IsReferencesForEnabled
        {
            get => _isReferencesForEnabled;
            private set { _isReferencesForEnabled = value; onPropertyChanged(); }
        }

        private bool _isPriceEnabled;
        /// <summary>
        /// Each Is…Enabled setter from here to IsCessAmountEnabled follows one rule: disabling the
        /// option also clears its checkbox, so a disabled option is never saved into the item or
        /// amount config strings as ticked.
        /// </summary>
        public bool IsPriceEnabled
        {
            get => _isPriceEnabled;
            private set
            {
                _isPriceEnabled = value;
                // Example: Price was ticked and the format maps PRICE. recomputeItemFieldFlags
                // sets this to false, _price drops to false and Price is re-announced so the
                // checkbox unticks.
                if (!value && _price) { _price = false; onPropertyChanged(nameof(Price)); }
                onPropertyChanged();
            }
        }
        private bool _isTaxRateEnabled;
        // Disabled when the tax-rate column is mapped in the format.
        // Also forces the bound checkbox back to false.
        public bool IsTaxRateEnabled
        {
            get => _isTaxRateEnabled;
            private set
            {
                _isTaxRateEnabled = value;
                // Same clearing rule: a disabled tax-rate option is forced off, so
                // buildItemFieldConfigStr writes 0 for it.
                if (!value && _taxRate) { _taxRate = false; onPropertyChanged(nameof(TaxRate)); }
                onPropertyChanged();
            }
        }
        private bool _isCessRateEnabled;
        public bool IsCessRateEnabled
        {
            get => _isCessRateEnabled;
            private set
            {
                _isCessRateEnabled = value;
                // Cess rate is also cleared when disabled; recomputeItemFieldFlags disables it
                // whenever the sales-tax surcharge setting is off.
                if (!value && _cessRate) { _cessRate = false; onPropertyChanged(nameof(CessRate)); }
                onPropertyChanged();
            }
        }
        private bool _isMRPEnabled;
        public bool IsMRPEnabled
        {
            get => _isMRPEnabled;
            private set
            {
                _isMRPEnabled = value;
                // MRP is cleared when disabled. No format mapping disables it; only a
                // non-inventory type or a purchase indent does.
                if (!value && _mrp) { _mrp = false; onPropertyChanged(nameof(MRP)); }
                onPropertyChanged();
            }
        }
        private bool _isItemAmtEnabled;
        public bool IsItemAmtEnabled
        {
            get => _isItemAmtEnabled;
            private set
            {
                _isItemAmtEnabled = value;
                // Disabled when AMOUNT is the first mapped item value column. ItemAmt is the first
                // value written by buildAmtConfigStr.
                if (!value && _itemAmt) { _itemAmt = false; onPropertyChanged(nameof(ItemAmt)); }
                onPropertyChanged();
            }
        }
        private bool _isTaxAmtEnabled;
        public bool IsTaxAmtEnabled
        {
            get => _isTaxAmtEnabled;
            private set
            {
                _isTaxAmtEnabled = value;
                // Disabled when SALE_TAX_AMOUNT is the first mapped item value column, or when
                // sales-tax reports are off.
                if (!value && _taxAmt) { _taxAmt = false; onPropertyChanged(nameof(TaxAmt)); }
                onPropertyChanged();
            }
        }
        private bool _isCessAmountEnabled;
        public bool IsCessAmountEnabled
        {
            get => _isCessAmountEnabled;
            private set
            {
                _isCessAmountEnabled = value;
                // Follows the same settings as the cess rate, since both come from stAmtView in
                // recomputeItemFieldFlags.
                if (!value && _cessAmount) { _cessAmount = false; onPropertyChanged(nameof(CessAmount)); }
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Cess Rate / Cess Amount captions adapt to the company's surcharge caption
        /// (e.g. "VAT Surcharge") when one is configured, otherwise default to "Cess".
        /// </summary>
        public string CessRateLabel
            => (string.IsNullOrWhiteSpace(CompSettings.SurchargeCaption) ? "Cess" : CompSettings.SurchargeCaption) + " Rate";
        /// <summary>
        /// When SurchargeCaption is blank or whitespace this reads "Cess Amount". Otherwise the
        /// caption is used as given, followed by " Amount".
        /// </summary>
        public string CessAmountLabel
            => (string.IsNullOrWhiteSpace(CompSettings.SurchargeCaption) ? "Cess" : CompSettings.SurchargeCaption) + " Amount";


        /// <summary>
        /// Starts true so the option is usable before any type is chosen.
        /// enableDisableSkipItemsWithZeroQty locks it for the order, quotation, stock-transfer,
        /// material and indent types.
        /// </summary>
        private bool _isSkip0QtyItemEnabled = true;
        public bool IsSkip0QtyItemEnabled
        {
            get => _isSkip0QtyItemEnabled;
            private set { _isSkip0QtyItemEnabled = value; onPropertyChanged(); }
        }

        // -----------------------------------------------------------------
        // Key-field mapping flags (recomputed when format or vch type change).
        // A field that is required and not mapped by the format has to be
        // supplied on the form, so the corresponding UI control is enabled.
        // -----------------------------------------------------------------
        private readonly System.Collections.Generic.HashSet<string> _requiredKeyFields
            = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names of the header fields (FldType 2) the selected format maps, compared without regard
        /// to case. loadFormatMappedFields fills it and the isHeaderRequired… helpers read it.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> _formatMappedHeaderFields
            = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names of the body fields (FldType 3 or 10) of the selected format.
        /// recomputeItemFieldFlags, the item-level warehouse checks and cmdImport_Click read it.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> _formatMappedBodyFields
            = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Every field of the selected format that has a non-blank name, in load order.
        /// recomputeMasterCreationFlags, getMaxCol and the column mappings in setKeyFieldData walk
        /// it.
        /// </summary>
        private readonly List<Controller.Services.OtherServicesExt.ImportVchFormatField> _formatFields
            = new List<Controller.Services.OtherServicesExt.ImportVchFormatField>();

        /// <summary>
        /// Holds the key-field defaults loaded with the format; setKeyFieldData rewrites it before
        /// saving. Slots that setKeyFieldData does not assign keep whatever was last loaded.
        /// </summary>
        private Controller.DTOs.GeneralDTO m_udtGen = new Controller.DTOs.GeneralDTO();
        /// <summary>
        /// Reset to true on each format load and set false when a bill-reference field clashes with
        /// automatic party references. A false value stops actionOnImportFromExcel after the
        /// defaults have been saved.
        /// </summary>
        private bool m_IfValidBillRef = true;

        // Series code -> original numbering type, for series temporarily switched to manual numbering.
        private readonly Dictionary<int, int> m_SeriesBuf = new Dictionary<int, int>();

        /// <summary>
        /// The nine key-field Is…Enabled flags below start false and stay so until a format is
        /// selected. recomputeKeyFieldFlags sets them, and validateKeyField only checks fields that
        /// are enabled.
        /// </summary>
        private bool _isSeriesNameEnabled = false;
        public bool IsSeriesNameEnabled
        {
            get => _isSeriesNameEnabled;
            private set { _isSeriesNameEnabled = value; onPropertyChanged(); }
        }
        private bool _isDateEnabled = false;
        public bool IsDateEnabled
        {
            get => _isDateEnabled;
            private set { _isDateEnabled = value; onPropertyChanged(); }
        }
        private bool _isTranTypeEnabled = false;
        public bool IsTranTypeEnabled
        {
            get => _isTranTypeEnabled;
            private set { _isTranTypeEnabled = value; onPropertyChanged(); }
        }
        private bool _isSaleTypeEnabled = false;
        public bool IsSaleTypeEnabled
        {
            get => _isSaleTypeEnabled;
            private set { _isSaleTypeEnabled = value; onPropertyChanged(); }
        }
        private bool _isSaleAccEnabled = false;
        public bool IsSaleAccEnabled
        {
            get => _isSaleAccEnabled;
            private set { _isSaleAccEnabled = value; onPropertyChanged(); }
        }
        private bool _isPartyNameEnabled = false;
        public bool IsPartyNameEnabled
        {
            get => _isPartyNameEnabled;
            private set { _isPartyNameEnabled = value; onPropertyChanged(); }
        }
        private bool _isWarehouseEnabled = false;
        public bool IsWarehouseEnabled
        {
            get => _isWarehouseEnabled;
            private set { _isWarehouseEnabled = value; onPropertyChanged(); }
        }
        private bool _isTargetWarehouseEnabled = false;
        public bool IsTargetWarehouseEnabled
        {
            get => _isTargetWarehouseEnabled;
            private set { _isTargetWarehouseEnabled = value; onPropertyChanged(); }
        }
        private bool _isPaymtRecptModeEnabled = false;
        public bool IsPaymtRecptModeEnabled
        {
            get => _isPaymtRecptModeEnabled;
            private set { _isPaymtRecptModeEnabled = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Visibility flags start true, so nothing is hidden before a format is chosen.
        /// recomputeKeyFieldFlags hides a control only when its field is both required and mapped
        /// by the format.
        /// </summary>
        private bool _isSeriesNameVisible = true;
        private bool _isDateVisible = true;
        private bool _isSaleTypeVisible = true;
        private bool _isPartyNameVisible = true;
        private bool _isWarehouseVisible = true;
        private bool _isTargetWarehouseVisible = true;
        private bool _isPaymtRecptModeVisible = true;

        public bool IsSeriesNameVisible
        {
            get => _isSeriesNameVisible;
            private set { _isSeriesNameVisible = value; onPropertyChanged(); }
        }
        public bool IsDateVisible
        {
            get => _isDateVisible;
            private set { _isDateVisible = value; onPropertyChanged(); }
        }
        public bool IsSaleTypeVisible
        {
            get => _isSaleTypeVisible;
            private set { _isSaleTypeVisible = value; onPropertyChanged(); }
        }
        public bool IsPartyNameVisible
        {
            get => _isPartyNameVisible;
            private set { _isPartyNameVisible = value; onPropertyChanged(); }
        }
        public bool IsWarehouseVisible
        {
            get => _isWarehouseVisible;
            private set { _isWarehouseVisible = value; onPropertyChanged(); }
        }
        public bool IsTargetWarehouseVisible
        {
            get => _isTargetWarehouseVisible;
            private set { _isTargetWarehouseVisible = value; onPropertyChanged(); }
        }
        public bool IsPaymtRecptModeVisible
        {
            get => _isPaymtRecptModeVisible;
            private set { _isPaymtRecptModeVisible = value; onPropertyChanged(); }
        }

        // Tracks which bill-reference header fields are mapped in the format
        // while automatic party reference creation is on.
        private bool m_BillRefNoExists = false;
        /// <summary>
        /// Set together with m_BillRefNoExists by loadFormatMappedFields.
        /// surfaceBillRefConflictMessage names only the first set flag, in the order number,
        /// amount, due date, group.
        /// </summary>
        private bool m_BillRefAmtExists = false;
        private bool m_BillRefDueDateExists = false;
        private bool m_BillRefGrpExists = false;

        // `BILLED_PARTY_*` fields (any of them) as a header mapping marks the
        // import as "billed party" oriented
        private bool m_BilledPartyDetFound = false;

        // `GST_REPORT_BASIS` header field present in the format.
        private bool m_ReportBasisFldFound = false;
        // Set while an import is running.
        private bool m_Processing = false;
        /// <summary>
        /// Set true when actionOnImportFromExcel finds no configured column (getMaxCol returns 0),
        /// and reset to false once columns are found.
        /// </summary>
        private bool m_ConfigNotFound = false;
        /// <summary>
        /// Report id of the format whose defaults were last loaded or saved, as returned by
        /// vchTypeToImportPrid.
        /// </summary>
        private int m_repid;
        // Master creation valid only when the voucher-type mapping has
        // an Account / Item / MC / Unit / TaxCategory concept that the
        // caller is willing to import from the column mapping.
        private bool _showAGRP = false;
        /// <summary>
        /// Raw flags from recomputeMasterCreationFlags saying which default parents the format
        /// needs. The public Is…Enabled flags AND them with CreateNewMasters, so they only surface
        /// while master creation is on.
        /// </summary>
        private bool _showIGRP = false;
        private bool _showMCGRP = false;
        private bool _showUnit = false;
        private bool _showTaxCat = false;
        private bool _showHSNCode = false;

        /// <summary>
        /// Values in the master-default fields at the moment CreateNewMasters was turned off; null
        /// means nothing was put aside. setKeyFieldData and populateMasterCodesIntoUdtGen fall back
        /// to them when the visible field is blank, and resetVchTypeDependents clears them.
        /// </summary>
        private string _backupParentGrpForAcc = null;
        private string _backupParentGrpForItem = null;
        private string _backupParentGrpForWA = null;
        private string _backupUnit = null;
        private string _backupTaxCategory = null;
        private string _backupHSNCode = null;

        /// <summary>
        /// True only while CreateNewMasters is on and at least one of the six master defaults
        /// applies to the format.
        /// </summary>
        private bool _isCreateMastersFrameEnabled;
        public bool IsCreateMastersFrameEnabled
        {
            get => _isCreateMastersFrameEnabled;
            private set { _isCreateMastersFrameEnabled = value; onPropertyChanged(); }
        }
        private bool _isParentGrpForAccEnabled;
        public bool IsParentGrpForAccEnabled
        {
            get => _isParentGrpForAccEnabled;
            private set { _isParentGrpForAccEnabled = value; onPropertyChanged(); }
        }
        private bool _isParentGrpForItemEnabled;
        public bool IsParentGrpForItemEnabled
        {
            get => _isParentGrpForItemEnabled;
            private set { _isParentGrpForItemEnabled = value; onPropertyChanged(); }
        }
        private bool _isParentGrpForWAEnabled;
        public bool IsParentGrpForWAEnabled
        {
            get => _isParentGrpForWAEnabled;
            private set { _isParentGrpForWAEnabled = value; onPropertyChanged(); }
        }
        private bool _isUnitEnabled;
        public bool IsUnitEnabled
        {
            get => _isUnitEnabled;
            private set { _isUnitEnabled = value; onPropertyChanged(); }
        }
        private bool _isTaxCategoryEnabled;
        public bool IsTaxCategoryEnabled
        {
            get => _isTaxCategoryEnabled;
            private set { _isTaxCategoryEnabled = value; onPropertyChanged(); }
        }
        private bool _isHSNCodeEnabled;
        public bool IsHSNCodeEnabled
        {
            get => _isHSNCodeEnabled;
            private set { _isHSNCodeEnabled = value; onPropertyChanged(); }
        }


        /// <summary>
        /// Backing fields for the bindable form values below. The setters with side effects are
        /// SelectFormat, ModifyVouchersToggle, CreateNewMasters, SaleType and NoOfBillSundries.
        /// </summary>
        private string _selectFormat;
        private bool _addNewVouchers;
        private bool _modifyVouchersToggle;
        private string _modifyVouchers;
        private bool _skip0QtyItem;
        private bool _createNewMasters;

        private string _seriesName;
        private string _date;
        private string _tranType;
        private string _saleType;
        private string _saleAcc;
        private string _targetWarehouse;
        private string _paymtRecptMode;
        private string _partyName;
        private string _warehouse;
        private string _parentGrpForAcc;
        private string _parentGrpForItem;
        private string _parentGrpForWA;
        private string _unit;
        private string _taxCategory;
        private string _hsnCode;
        private string _gstReportBasis;
        private bool _price;
        private bool _taxRate;
        private bool _cessRate;
        private bool _mrp;
        private bool _itemAmt;
        private bool _taxAmt;
        private bool _cessAmount;

        // Maximum number of bill sundries that can be configured for an import.
        public const int MAX_BILL_SUNDRIES = 10;
        /// <summary>
        /// Kept as text because the combo binds a string; updateBillSundriesRows and
        /// setKeyFieldData parse it with parseIntOrZero.
        /// </summary>
        private string _noOfBillSundries;
        /// <summary>
        /// Picking a format reloads its field mapping, recomputes every flag from it and restores
        /// the defaults saved with it.
        /// </summary>
        public string SelectFormat
        {
            get => _selectFormat;
            set
            {
                // Guard so that re-binding the same name does not reload the saved defaults over
                // the user's edits.
                if (_selectFormat == value) return;
                _selectFormat = value;
                onPropertyChanged();
                // Must run before the recompute calls, which read the mapped-field sets and
                // _formatFields that this call fills.
                loadFormatMappedFields();
                recomputeKeyFieldFlags();
                recomputeMasterCreationFlags();
                recomputeItemFieldFlags();

                // Runs last because it assigns properties such as SaleType, CreateNewMasters and
                // Skip0QtyItem on top of the flags just computed. Skip0QtyItem, for one, is only
                // restored while its option is enabled.
                loadImportVchFromExcelKeyField();
            }
        }
        /// <summary>
        /// Add and modify may both be on. actionOnImportFromExcel refuses to start when both are
        /// off.
        /// </summary>
        public bool AddNewVouchers   { get => _addNewVouchers;   set { _addNewVouchers = value;   onPropertyChanged(); } }

        /// <summary>
        /// Turning modify on with no match mode chosen defaults the mode to "Vch. No. + Series +
        /// Date", which mapModifyVchModeToInt stores as 4. Turning it off leaves the chosen mode in
        /// place.
        /// </summary>
        public bool ModifyVouchersToggle
        {
            get => _modifyVouchersToggle;
            set
            {
                if (_modifyVouchersToggle == value) return;
                _modifyVouchersToggle = value;
                onPropertyChanged();
                if (value && string.IsNullOrWhiteSpace(ModifyVouchers))
                    ModifyVouchers = "Vch. No. + Series + Date";
            }
        }

        /// <summary>
        /// Match-mode text. mapModifyVchModeToInt converts it to the ModifiedVchOptions code used
        /// by the engine and by promptForOverwrite; unrecognised text becomes 0.
        /// </summary>
        public string ModifyVouchers
        {
            get => _modifyVouchers;
            set { _modifyVouchers = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Passed to the engine as SkipItemsWithZeroQty. For types that forbid zero-quantity items,
        /// enableDisableSkipItemsWithZeroQty pins it to true.
        /// </summary>
        public bool Skip0QtyItem     { get => _skip0QtyItem;     set { _skip0QtyItem = value;     onPropertyChanged(); } }
        /// <summary>
        /// Turning master creation off stashes and blanks the six master-default fields. Turning it
        /// back on restores them, so the user's entries survive the toggle.
        /// </summary>
        public bool CreateNewMasters
        {
            get => _createNewMasters;
            set
            {
                // Without this guard, setting false twice in a row would overwrite the stashed
                // values with the blanks written the first time.
                if (_createNewMasters == value) return;
                _createNewMasters = value;
                onPropertyChanged();
                if (!value)
                {
                    // Example: ParentGrpForAcc is "Sundry Debtors". Turning the option off stores
                    // that text in _backupParentGrpForAcc and shows an empty field; turning it on
                    // shows the text again.
                    _backupParentGrpForAcc  = ParentGrpForAcc;
                    _backupParentGrpForItem  = ParentGrpForItem;
                    _backupParentGrpForWA   = ParentGrpForWA;
                    _backupUnit             = Unit;
                    _backupTaxCategory      = TaxCategory;
                    _backupHSNCode          = HSNCode;

                    ParentGrpForAcc  = string.Empty;
                    ParentGrpForItem = string.Empty;
                    ParentGrpForWA   = string.Empty;
                    Unit             = string.Empty;
                    TaxCategory      = string.Empty;
                    HSNCode          = string.Empty;
                }
                else
                {
                    // A null stash, meaning nothing was put aside since the last voucher-type
                    // change, restores as an empty field.
                    ParentGrpForAcc  = _backupParentGrpForAcc  ?? string.Empty;
                    ParentGrpForItem = _backupParentGrpForItem ?? string.Empty;
                    ParentGrpForWA   = _backupParentGrpForWA   ?? string.Empty;
                    Unit             = _backupUnit             ?? string.Empty;
                    TaxCategory      = _backupTaxCategory      ?? string.Empty;
                    HSNCode          = _backupHSNCode           ?? string.Empty;
                }
                // Re-derives the Is…Enabled master flags, each of which requires CreateNewMasters.
                recomputeMasterCreationFlags();
            }
        }

        public string SeriesName     { get => _seriesName;     set { _seriesName = value;     onPropertyChanged(); } }
        /// <summary>
        /// Default voucher date as text. ImportVchDateParser.Parse reads it during validation and
        /// when setKeyFieldData sets DefaultDate; text it cannot parse becomes today in the
        /// context.
        /// </summary>
        public string Date           { get => _date;           set { _date = value;           onPropertyChanged(); } }
        public string TranType       { get => _tranType;       set { _tranType = value;       onPropertyChanged(); } }

        /// <summary>
        /// Changing the sale/purchase type re-checks whether its master asks for an explicit
        /// account, which enables or disables SaleAcc.
        /// </summary>
        public string SaleType
        {
            get => _saleType;
            set
            {
                if (_saleType == value) return;
                _saleType = value;
                onPropertyChanged();
                refreshSaleAccEnableFromSaleTypeMaster();
            }
        }

        /// <summary>
        /// Refreshes <see cref="IsSaleAccEnabled"/> from the master row for
        /// <see cref="SaleType"/>. The <c>SpecifySalePurcAccType == 2</c> flag
        /// indicates the user must pick an explicit Sale / Purchase account.
        /// </summary>
        private void refreshSaleAccEnableFromSaleTypeMaster()
        {
            // Accounting types and a blank type never need the account, so the field is disabled
            // without a master lookup.
            if (!CommonFnc.invVch(_currentVchType) || string.IsNullOrWhiteSpace(_saleType))
            {
                IsSaleAccEnabled = false;
                return;
            }
            // Chooses which master list to search: 14 for the purchase-side types, with Material
            // Receipt counted only when challans are enabled, and 13 for every other inventory
            // type. A Sales Order, for example, searches 13.
            short stptType = (short)((_currentVchType == VoucherConstants.PURCHASE || _currentVchType == VoucherConstants.PURCHASE_RETURN || _currentVchType == VoucherConstants.PURCHASE_ORDER
                                       || _currentVchType == VoucherConstants.PURCHASE_QUOTATION || (_currentVchType == VoucherConstants.MATERIAL_RECEIPT && CompSettings.EnableChallan))
                                        ? 14 /* Purchase */ : 13 /* Sales */);
            try
            {
                var stptService = new Controller.Services.STPTMastService();
                // Looked up by trimmed name, so trailing spaces typed in the combo do not miss the
                // master.
                var p = stptService.getStPtMasterByName(stptType, _saleType.Trim());
                // A failed lookup, a missing master or any SpecifySalePurcAccType other than 2
                // leaves the account field disabled.
                IsSaleAccEnabled = (p != null && p.SpecifySalePurcAccType == 2);
            }
            catch (Exception) { IsSaleAccEnabled = false; }
        }
        /// <summary>
        /// Sale/purchase account name; saved as slot L9 and passed to the engine as
        /// DefaultSPAccName.
        /// </summary>
        public string SaleAcc        { get => _saleAcc;        set { _saleAcc = value;        onPropertyChanged(); } }
        /// <summary>
        /// Target warehouse name, used for Stock Transfer, where it is saved in slot L4.
        /// </summary>
        public string TargetWarehouse   { get => _targetWarehouse;   set { _targetWarehouse = value;   onPropertyChanged(); } }
        /// <summary>
        /// Payment/receipt mode account name for accounting types; saved in slot L6.
        /// </summary>
        public string PaymtRecptMode   { get => _paymtRecptMode;   set { _paymtRecptMode = value;   onPropertyChanged(); } }
        /// <summary>
        /// Party name, or executive name for a purchase indent; saved in L2 or L4 accordingly.
        /// </summary>
        public string PartyName      { get => _partyName;      set { _partyName = value;      onPropertyChanged(); } }
        /// <summary>
        /// Warehouse name. For Stock Transfer it is the source warehouse and goes in slot L2; for
        /// other inventory types it goes in slot L4.
        /// </summary>
        public string Warehouse         { get => _warehouse;         set { _warehouse = value;         onPropertyChanged(); } }
        /// <summary>
        /// The five master-default names from here to TaxCategory, plus HSNCode, are blanked and
        /// restored by CreateNewMasters.
        /// </summary>
        public string ParentGrpForAcc   { get => _parentGrpForAcc;   set { _parentGrpForAcc = value;   onPropertyChanged(); } }
        public string ParentGrpForItem  { get => _parentGrpForItem;  set { _parentGrpForItem = value;  onPropertyChanged(); } }
        public string ParentGrpForWA    { get => _parentGrpForWA;    set { _parentGrpForWA = value;    onPropertyChanged(); } }
        public string Unit             { get => _unit;             set { _unit = value;             onPropertyChanged(); } }
        public string TaxCategory       { get => _taxCategory;       set { _taxCategory = value;       onPropertyChanged(); } }
        public string HSNCode          { get => _hsnCode;          set { _hsnCode = value;          onPropertyChanged(); } }
        /// <summary>
        /// Free text from GSTReportBasisList, passed on unchanged.
        /// </summary>
        public string GSTReportBasis       { get => _gstReportBasis;       set { _gstReportBasis = value;       onPropertyChanged(); } }
        /// <summary>
        /// The four pick-from-item toggles (Price, TaxRate, CessRate, MRP) are persisted by
        /// position in that order, so buildItemFieldConfigStr and readItemDataStr must keep that
        /// order.
        /// </summary>
        public bool Price            { get => _price;            set { _price = value;            onPropertyChanged(); } }
        public bool TaxRate          { get => _taxRate;          set { _taxRate = value;          onPropertyChanged(); } }
        public bool CessRate         { get => _cessRate;         set { _cessRate = value;         onPropertyChanged(); } }
        public bool MRP             { get => _mrp;             set { _mrp = value;             onPropertyChanged(); } }
        /// <summary>
        /// The three auto-calculate toggles (ItemAmt, TaxAmt, CessAmount) are persisted by position
        /// in that order, through buildAmtConfigStr and readItemDataStr.
        /// </summary>
        public bool ItemAmt          { get => _itemAmt;          set { _itemAmt = value;          onPropertyChanged(); } }
        public bool TaxAmt           { get => _taxAmt;           set { _taxAmt = value;           onPropertyChanged(); } }
        public bool CessAmount        { get => _cessAmount;        set { _cessAmount = value;        onPropertyChanged(); } }

        /// <summary>Combo items: 0..10 (string half).</summary>
        public string NoOfBillSundries
        {
            get => _noOfBillSundries;
            set
            {
                // Only numbers above MAX_BILL_SUNDRIES are refused: "11" shows the popup and
                // stores "10". Values such as "-3" or "abc" are stored as typed, and
                // updateBillSundriesRows then builds no rows.
                if (int.TryParse(value, out int n) && n > MAX_BILL_SUNDRIES)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "You can not configure more than 10 Bill Sundries.", "Invalid Data !!");
                    // Storing the capped value instead of the typed one keeps the combo text and
                    // the grid row count in step.
                    _noOfBillSundries = MAX_BILL_SUNDRIES.ToString();
                    onPropertyChanged();
                    updateBillSundriesRows();
                    return;
                }
                // Every accepted value rebuilds the rows from scratch, so names typed into
                // existing rows are lost when the count changes.
                _noOfBillSundries = value;
                onPropertyChanged();
                updateBillSundriesRows();
            }
        }

        /// <summary>
        /// Both constants are the ImportFromList entries; IsExcelMode and IsGoogleSheetMode compare
        /// against them without regard to case.
        /// </summary>
        public const string IMPORT_FROM_EXCEL = "Excel";
        public const string IMPORT_FROM_GOOGLE_SHEET = "Google Sheet";

        private string _importFrom;
        private string _excelFilePath;
        private string _sheetNo;
        private string _startRow;
        private string _endRow;
        private bool _importWoErrorMsg;

        /// <summary>
        /// Source selector — "Excel" (default) or "Google Sheet". XAML binds to this on
        /// <c>rdbImportExcelMode</c> / <c>rdbImportGoogleSheetMode</c>.
        /// </summary>
        public string ImportFrom
        {
            // The label and the two mode flags are re-announced because all three are computed
            // from _importFrom.
            get => _importFrom;
            set
            {
                if (_importFrom == value) return;
                _importFrom = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsExcelMode));
                onPropertyChanged(nameof(IsGoogleSheetMode));
                onPropertyChanged(nameof(ExcelFilePathLabel));
                // Clearing the field on every source switch keeps a file path from being validated
                // as a sheet URL, and the reverse.
                ExcelFilePath = string.Empty;
                // The instructions appear on every switch into Google Sheet mode, including when
                // loadImportVchFromExcelKeyField restores a format saved in that mode.
                if (IsGoogleSheetMode)
                    showGoogleSheetInstructions();
            }
        }

        /// <summary>
        /// Static info popup listing the steps for finding the sheet and pasting its URL.
        /// </summary>
        private static void showGoogleSheetInstructions()
        {
            PopupService.Instance.ShowInfo(
                "Import Google Sheet!!",
                "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                "5. Specify Start and End rows and Press Import Button.");
        }

        /// <summary>
        /// A null _importFrom matches neither constant, so both modes read false and validateData
        /// skips the mode-specific checks.
        /// </summary>
        public bool IsExcelMode       => string.Equals(_importFrom, IMPORT_FROM_EXCEL,        StringComparison.OrdinalIgnoreCase);
        public bool IsGoogleSheetMode => string.Equals(_importFrom, IMPORT_FROM_GOOGLE_SHEET, StringComparison.OrdinalIgnoreCase);

        /// <summary>Excel File Path (XLS) or Google Sheet URL - used for the path-row label in XAML</summary>
        public string ExcelFilePathLabel => IsGoogleSheetMode ? "Google Sheet URL" : "Excel File Path";
        /// <summary>
        /// Holds a local file path in Excel mode or a sheet URL in Google Sheet mode, and is
        /// persisted as the first part of slot S1.
        /// </summary>
        public string ExcelFilePath
        {
            get => _excelFilePath;
            set { _excelFilePath = value; onPropertyChanged(); }
        }
        /// <summary>
        /// Sheet number as text. In Excel mode validateData rejects 0, which also covers blank or
        /// non-numeric text.
        /// </summary>
        public string SheetNo
        {
            get => _sheetNo;
            set { _sheetNo = value; onPropertyChanged(); }
        }
        /// <summary>
        /// First data row; in Excel mode 0, blank or non-numeric text is rejected.
        /// </summary>
        public string StartRow
        {
            get => _startRow;
            set { _startRow = value; onPropertyChanged(); }
        }
        /// <summary>
        /// Last data row. 0 skips the end-before-start check, and initializeDefaults starts it at
        /// "0".
        /// </summary>
        public string EndRow
        {
            get => _endRow;
            set { _endRow = value; onPropertyChanged(); }
        }
        /// <summary>
        /// Passed to the engine as SilentImport and saved in slot B1.
        /// </summary>
        public bool ImportWoErrorMsg
        {
            get => _importWoErrorMsg;
            set { _importWoErrorMsg = value; onPropertyChanged(); }
        }



        /// <summary>
        /// Raised by ConfigureCommand; the view decides what opens in response.
        /// </summary>
        public event Action RequestOpenConfigure;

        /// <summary>
        /// Raised after SelectedVchType changes and the per-vch-type sub-fields
        /// (SeriesNameList, SaleTypeList, TranTypeList) have been re-built. The View
        /// uses this to snap the PartyName AutoCompleteBox to empty and any other
        /// field that needs a one-shot refresh when voucher context shifts.
        /// </summary>
        public event Action<int> VchTypeContextChanged;

        /// <summary>
        /// Raised by recomputeSaleAccEnabled when the Sale/Purchase Account field changes from
        /// disabled to enabled.
        /// </summary>
        public event Action SaleAccFocusRequested;

        // -----------------------------------------------------------------
        // Commands
        // -----------------------------------------------------------------
        public ICommand ConfigureCommand     { get; set; }
        /// <summary>
        /// All six commands are built in initializeCommands and refuse to run while
        /// ImportInProgress is true.
        /// </summary>
        public ICommand DownloadSampleCommand       { get; set; }
        public ICommand ImportCommand  { get; set; }
        public ICommand BrowseExcelCommand    { get; set; }
        public ICommand SaveCommand     { get; set; }
        public ICommand BackCommand     { get; set; }

        /// <summary>
        /// True from just before the engine is dispatched until either the pre-dispatch finally
        /// block or the engine task's continuation clears it.
        /// </summary>
        private bool _importInProgress;
        public bool ImportInProgress
        {
            get => _importInProgress;
            private set
            {
                // Guard so that repeated sets do not re-query the commands or toggle the sidebar
                // again.
                if (_importInProgress == value) return;
                _importInProgress = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsFormEnabled));
                // Raises CommandManager.RequerySuggested so command sources re-evaluate their
                // can-execute state, which here depends on this flag.
                CommandManager.InvalidateRequerySuggested();
                var side = MainWindowViewModel.Instance?.sideBarViewModel;
                // The main window's sidebar is disabled for the whole import, so the user cannot
                // navigate away mid-run.
                if (side != null) side.IsSidebarEnabled = !value;
            }
        }

        /// <summary>
        /// Inverse of ImportInProgress; the setter re-announces it.
        /// </summary>
        public bool IsFormEnabled => !ImportInProgress;

        private string _importStatus = string.Empty;
        /// <summary>
        /// Progress text. The engine's status callback sets it through Dispatcher.BeginInvoke, so
        /// it is written on the UI thread.
        /// </summary>
        public  string ImportStatus
        {
            get => _importStatus;
            private set { _importStatus = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Same text as the two REFERENCES_FOR constants.
        /// </summary>
        public ObservableCollection<string> ReferencesForList { get; } =
            new ObservableCollection<string>
        {
            "Debit Account",
            "Credit Account"
        };


        // =================================================================
        // Ctor
        // =================================================================
        public FrmImportInvVchViewModel()
        {
            // Order matters. initializeLists creates the collections that the NoOfBillSundries
            // setter in initializeDefaults clears and fills, and it builds the voucher-type list
            // from company settings.
            initializeLists();
            initializeCommands();
            initializeDefaults();
            initializeTopMenu();
        }

        private void initializeTopMenu()
        {
            // Single top-bar entry whose back button calls goBack directly. It is built without a
            // can-execute predicate, so goBack makes its own in-progress check.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Import Vouchers from Excel/Google Sheet",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(goBack)
                }
            };
        }

        /// <summary>
        /// Navigates the main window's frame back one page when it can. Does nothing when the main
        /// window is not a MainWindow or there is no history.
        /// </summary>
        private void goBack(object obj)
        {
            // Refuses to leave while an import runs; ImportInProgress is only cleared when the
            // worker task's continuation completes.
            if (ImportInProgress)
            {
                PopupService.Instance.ShowInfo("Can not Quit !", "Please wait while data is being Imported.");
                return;
            }
            // Main window and frame are both null-checked, and the frame goes back only when
            // CanGoBack is true.
            var main = Application.Current.MainWindow as MainWindow;
            if (main != null)
            {
                if (main.MainFrame?.NavigationService != null
                    && main.MainFrame.NavigationService.CanGoBack)
                    main.MainFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Creates every bindable collection, fills the fixed lists and the voucher types, and
        /// applies the Google Sheet restriction.
        /// </summary>
        private void initializeLists()
        {
            // Vch-type list is dynamic — composed from company options via
            // buildVoucherTypeList() at construction.
            VoucherTypeList  = new ObservableCollection<string>();
            SeriesNameList = new ObservableCollection<string>();
            TranTypeList = new ObservableCollection<string>();
            SaleTypeList = new ObservableCollection<string>();
            // Captions must match the mapModify… switches text for text.
            ModifyVouchersList = new ObservableCollection<string>
            {
                "Vch. No. Only",
                "Vch. No. + Series",
                "Vch. No.+ Date",
                "Vch. No. + Series + Date"
            };
            GSTReportBasisList = new ObservableCollection<string>
            {
                "As Per Party Master",
                "Billing/Shipping Details"
            };
            // The Google Sheet entry may be removed right below by applyGoogleSheetRestrictions.
            ImportFromList = new ObservableCollection<string>
            {
                IMPORT_FROM_EXCEL,
                IMPORT_FROM_GOOGLE_SHEET
            };

            // Google Sheet support gated by company setting EnableDocsInGoogleDrive.
            applyGoogleSheetRestrictions();
            // Created after applyGoogleSheetRestrictions, which only touches ImportFromList and
            // the source properties.
            FormatList = new ObservableCollection<string>();
            DateList = new ObservableCollection<string>();
            SaleAccList = new ObservableCollection<string>();
            TargetWarehouseList = new ObservableCollection<string>();
            PaymtRecptModeList = new ObservableCollection<string>();
            PartyNameList = new ObservableCollection<string>();
            WarehouseList = new ObservableCollection<string>();
            ParentGrpForAccList = new ObservableCollection<string>();
            ParentGrpForItemList = new ObservableCollection<string>();
            ParentGrpForWAList = new ObservableCollection<string>();
            UnitList = new ObservableCollection<string>();
            TaxCategoryList = new ObservableCollection<string>();

            BillSundriesRows = new ObservableCollection<BillSundryRow>();
            Column1Rows = new ObservableCollection<BillSundryRow>();
            Column2Rows = new ObservableCollection<BillSundryRow>();
            ExcelColumnList = new ObservableCollection<string>();
            // Single letters A to Z.
            for (char c = 'A'; c <= 'Z'; c++) ExcelColumnList.Add(c.ToString());
            // Two-letter columns AA to AZ. Typed columns past AZ are still accepted by
            // isValidExcelColumn.
            for (char c = 'A'; c <= 'Z'; c++) ExcelColumnList.Add("A" + c.ToString());

            // Reads the company settings and _usedForBulkInvVch once, here; nothing later in this
            // class rebuilds the list.
            buildVoucherTypeList();

            // Written to the backing field directly, so no notification, no path clearing and no
            // Google Sheet popup fire during construction.
            _importFrom = IMPORT_FROM_EXCEL;

        }

        /// <summary> Build the voucher-type combo based on
        /// the active CompSettings.
        /// </summary>
        private void buildVoucherTypeList()
        {
            // Types are added as display captions from vchType2FullName; SelectVoucherType turns
            // the picked caption back into a number with fullName2VchType.
            VoucherTypeList.Clear();

            // Quotation and order types appear only when their company options are on.
            if (CompSettings.EnableSaleQuotation)
                VoucherTypeList.Add(CommonFnc.vchType2FullName(26, 0));

            if (CompSettings.EnablePurchaseQuotation)
                VoucherTypeList.Add(CommonFnc.vchType2FullName(27, 0));

            if (CompSettings.OrderProcessing)
            {
                VoucherTypeList.Add(CommonFnc.vchType2FullName(12, 0));
                VoucherTypeList.Add(CommonFnc.vchType2FullName(13, 0));
            }

            // Always-shown items.
            VoucherTypeList.Add(CommonFnc.vchType2FullName(9, 0));  // Sales
            // These inventory types are always offered, plus the one guarded by MultiGodown below.
            VoucherTypeList.Add(CommonFnc.vchType2FullName(2, 0));  // Purchase
            VoucherTypeList.Add(CommonFnc.vchType2FullName(3, 0));  // Sales Return
            VoucherTypeList.Add(CommonFnc.vchType2FullName(10, 0));
            // Added only when MultiGodown is on.
            if (CompSettings.MultiGodown)
                VoucherTypeList.Add(CommonFnc.vchType2FullName(5, 0)); // StockJournal
            VoucherTypeList.Add(CommonFnc.vchType2FullName(11, 0));
            VoucherTypeList.Add(CommonFnc.vchType2FullName(4, 0));

            // Not offered when the dialog is used for bulk inventory vouchers.
            if (!_usedForBulkInvVch)
            {
                // The six accounting types, left out in bulk inventory use.
                VoucherTypeList.Add(CommonFnc.vchType2FullName(19, 0)); // Payment
                VoucherTypeList.Add(CommonFnc.vchType2FullName(14, 0)); // Receipt
                VoucherTypeList.Add(CommonFnc.vchType2FullName(16, 0));
                VoucherTypeList.Add(CommonFnc.vchType2FullName(15, 0));
                VoucherTypeList.Add(CommonFnc.vchType2FullName(17, 0));
                VoucherTypeList.Add(CommonFnc.vchType2FullName(18, 0));
            }

        }

        /// <summary>
        /// Wipes vch-type-dependent fields whenever the selected voucher type
        /// changes, so no leftover data leaks across the old and new voucher types.
        /// </summary>
        private void resetVchTypeDependents()
        {
            // Input.Text = String.Empty on series/date/tran/salepurc/
            // partyname/parentGrp* / MC / SAcc / unit / taxCat / HSN.
            SeriesName = string.Empty;
            // Keeps a date the user already typed across voucher-type changes; only a blank date
            // is reset to today.
            Date = string.IsNullOrWhiteSpace(Date) ? CommonFnc.formatDate(DateTime.Today, true) : Date;
            TranType = string.Empty;
            // Assigned through the property so that the SaleType setter also disables the
            // Sale/Purchase Account field.
            SaleType = string.Empty;
            SaleAcc = string.Empty;
            TargetWarehouse = string.Empty;
            PaymtRecptMode = string.Empty;
            PartyName = string.Empty;
            Warehouse = string.Empty;
            ParentGrpForAcc = string.Empty;
            ParentGrpForItem = string.Empty;
            ParentGrpForWA = string.Empty;
            Unit = string.Empty;
            TaxCategory = string.Empty;
            HSNCode = string.Empty;
            // Clearing the stash means that turning CreateNewMasters back on after a type change
            // restores empty fields, not the previous type's group names.
            _backupParentGrpForAcc = null;
            _backupParentGrpForItem = null;
            _backupParentGrpForWA = null;
            _backupUnit = null;
            _backupTaxCategory = null;
            _backupHSNCode = null;

            // Clear the per-vch-type combo contents.
            SeriesNameList.Clear();
            // Refilled by buildTranTypeList and buildSaleTypeList in applyVchTypeContext.
            TranTypeList.Clear();
            SaleTypeList.Clear();

            // Reset to "nothing required" until the next applyVchTypeContext
            // re-populates.
            _requiredKeyFields.Clear();

            // Clear old format's mapped fields immediately so the per-field visibility/enable
            // flags do not leak the prior vch type's mapping. The user then re-picks
            // SelectFormat, which reloads mapped fields via loadFormatMappedFields().
            _formatFields.Clear();
            // SelectFormat keeps its value. With these sets empty, the recompute calls below treat
            // every field as unmapped until the format is loaded again.
            _formatMappedHeaderFields.Clear();
            _formatMappedBodyFields.Clear();

            // With _requiredKeyFields and the mapped sets cleared, every key field comes out
            // disabled and visible, and no master default or item option is taken from the old
            // format.
            recomputeKeyFieldFlags();
            recomputeMasterCreationFlags();
            recomputeItemFieldFlags();
        }

        /// <summary>
        /// Populates series / sale-type / tran-type / format lists for the selected voucher
        /// type and recomputes the dependent flags.
        /// </summary>
        private void applyVchTypeContext(int vchType)
        {
            // Stored first because every build and recompute call below reads _currentVchType.
            _currentVchType = vchType;
            buildSeriesList(vchType);
            buildTranTypeList(vchType);
            buildSaleTypeList(vchType);
            // Rebuilds the format names for the new type. SelectFormat is not cleared, so
            // loadFormatMappedFields below looks the previous name up under the new type's report
            // id.
            buildFormatList(vchType);

            // Party / Executive label switch.
            PartyLabel = vchType == VoucherConstants.PURCHASE_INDENT ? "Executive" : "Party Name";

            // Setting IsInvVch also refreshes IsAccVch and IsBSVisible, now that _currentVchType
            // holds the new type.
            IsInvVch    = CommonFnc.invVch(vchType);
            if (!IsInvVch)
            {
                // Vch types 14 / 18 reference the credit account;
                // every other accounting vch the debit account.
                bool isIsInVCh = vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.CR_NOTE;
                // Example: a Receipt voucher gets "Credit Account" and a Payment voucher "Debit
                // Account"; inventory types get an empty value.
                ReferencesFor = isIsInVCh ? REFERENCES_FOR_CREDIT : REFERENCES_FOR_DEBIT;
            }
            else ReferencesFor = string.Empty;

            // Required fields must be rebuilt before the recompute calls, which test each field
            // against this set.
            rebuildRequiredKeyFields();
            loadFormatMappedFields();
            recomputeKeyFieldFlags();
            recomputeMasterCreationFlags();
            recomputeItemFieldFlags();
            // Locks or unlocks the zero-quantity option for the new type.
            enableDisableSkipItemsWithZeroQty();

            // Fire AFTER all sub-fields (SeriesNameList / SaleTypeList / TranTypeList /
            // FormatList / flags) are in their post-vch-type state, so the View's
            // cascading reset doesn't fight a later reset.
            VchTypeContextChanged?.Invoke(vchType);
        }

        /// <summary>Skip Items with ZERO qty is forced on and locked for the
        /// vch types that don't allow zero-qty items to be imported.</summary>
        private void enableDisableSkipItemsWithZeroQty()
        {
            // For these eight types, items with zero quantity are always skipped.
            if (_currentVchType == VoucherConstants.SALE_ORDER || _currentVchType == VoucherConstants.PURCHASE_ORDER || _currentVchType == VoucherConstants.STOCK_TRANSFER || _currentVchType == VoucherConstants.SALE_QUOTATION
                || _currentVchType == VoucherConstants.PURCHASE_QUOTATION || _currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT || _currentVchType == VoucherConstants.PURCHASE_INDENT)
            {
                // Set before the lock. loadImportVchFromExcelKeyField only restores a saved value
                // while the option is enabled, so this forced true survives loading a format.
                Skip0QtyItem       = true;
                IsSkip0QtyItemEnabled = false;
            }
            else
            {
                // Other types unlock the option but keep whatever value it already has.
                IsSkip0QtyItemEnabled = true;
            }
        }

        // =================================================================
        // Key-field mapping logic
        // =================================================================
        private static readonly string[] _billRefConflictFields = new[]
        {
            "BILL_REF_NO", "BILL_REF_DUE_DATE", "BILL_REF_AMOUNT", "BILL_REF_GROUP"
        };

        /// <summary>
        /// Order in which recomputeItemFieldFlags looks for a mapped item value column; only the
        /// first one found counts.
        /// </summary>
        private static readonly string[] _itemKeyFieldOrder = new[]
        {
            "AMOUNT", "PRICE", "SALE_TAX_AMOUNT", "SALE_TAX_PERCENT", "SURCHARGE_AMOUNT", "SURCHARGE_PERCENT", "ITEM_MRP"
        };

        /// <summary>
        /// Rebuilds the set of control fields that are mandatory for the active voucher type.
        /// </summary>
        private void rebuildRequiredKeyFields()
        {
            // Clearing first means that a type of 0 leaves nothing required, so no key field is
            // enabled.
            _requiredKeyFields.Clear();
            if (_currentVchType == 0) return;

            // Mandatory fields.
            _requiredKeyFields.Add("VCH_SERIES");
            // Series, date and number are required for every type. The date may also be satisfied
            // by mapping the Nepali date field, as recomputeKeyFieldFlags tests both names.
            _requiredKeyFields.Add("VCH/BILL_DATE");
            _requiredKeyFields.Add("VCH/BILL_NO");

            if (CommonFnc.invVch(_currentVchType))
            {
                // Party fields are required for inventory types other than Stock Transfer and
                // Purchase Indent; mapping either PARTY_NAME or PARTY_ALIAS satisfies them.
                if (_currentVchType != VoucherConstants.STOCK_TRANSFER && _currentVchType != VoucherConstants.PURCHASE_INDENT)
                {
                    _requiredKeyFields.Add("PARTY_NAME");
                    _requiredKeyFields.Add("PARTY_ALIAS");
                }
                // A purchase indent requires an executive instead, and only when executives are
                // enabled for indents.
                if (_currentVchType == VoucherConstants.PURCHASE_INDENT && CompSettings.EnableExecutiveInIndent)
                {
                    _requiredKeyFields.Add("EXECUTIVE_NAME");
                }
                if (CompSettings.MultiGodown)
                {
                    // Example with MultiGodown on and warehouses kept at item level: a Sales
                    // voucher requires the body field ITEM_MC_NAME. A Stock Transfer still
                    // requires the header MC_NAME, plus TARGET_MC_NAME below.
                    if (!CompSettings.MCAtItemLevel || _currentVchType == VoucherConstants.STOCK_TRANSFER)
                    {
                        _requiredKeyFields.Add("MC_NAME");
                    }
                    else
                    {
                        _requiredKeyFields.Add("ITEM_MC_NAME");
                    }
                }
                if (_currentVchType == VoucherConstants.STOCK_TRANSFER && CompSettings.MultiGodown)
                {
                    _requiredKeyFields.Add("TARGET_MC_NAME");
                }
                // Material issue and material receipt require a transaction type.
                if (_currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT)   // TranType needed
                {
                    _requiredKeyFields.Add("TRAN_TYPE");
                }
                // Example: with sales-tax reports on, a Material Issue needs a sale/purchase type
                // only when challans are enabled, while a Sales voucher always needs one.
                if (_currentVchType != VoucherConstants.STOCK_TRANSFER && _currentVchType != VoucherConstants.PURCHASE_INDENT && (CompSettings.EnableChallan || (_currentVchType != VoucherConstants.MATERIAL_ISSUE && _currentVchType != VoucherConstants.MATERIAL_RECEIPT))
                    && CompSettings.SalesTaxReports)
                {
                    _requiredKeyFields.Add("SALE/PURC_TYPE");
                }
            }
            else if (_currentVchType == VoucherConstants.PAYMENT || _currentVchType == VoucherConstants.RECEIPT)
            {
                // Payment / Receipt
                if (CompSettings.EnablePDC)
                {
                    // With post-dated cheques enabled, payments and receipts also need the cheque
                    // type, which the Sale Type combo supplies as "PDC" or "Regular".
                    _requiredKeyFields.Add("TYPE_PDC/REGULAR");
                }
                // Payment and Receipt always require a mode. Other accounting types stop at
                // series, date and number.
                _requiredKeyFields.Add("PAYMENT/RECEIPT_MODE");
            }
        }

        /// <summary>
        /// Loads the fields of the currently selected format and records which header / body
        /// fields it maps. Also detects billed-party detail fields, the GST Report Basis field
        /// and bill-reference fields that conflict with automatic party reference creation.
        /// </summary>
        private void loadFormatMappedFields()
        {
            // Everything is reset first, so any early return below leaves no field mapped and no
            // bill-reference conflict recorded.
            _formatMappedHeaderFields.Clear();
            _formatMappedBodyFields.Clear();
            _formatFields.Clear();
            m_IfValidBillRef = true;
             m_BillRefNoExists =false;
             m_BillRefAmtExists =false;
             m_BillRefDueDateExists =false;
             m_BillRefGrpExists =false;
             m_BilledPartyDetFound = false;
             m_ReportBasisFldFound = false;

            // With no format or no type the sets stay empty, which the recompute calls read as
            // nothing mapped.
            if (string.IsNullOrWhiteSpace(_selectFormat) || _currentVchType == 0) return;
            // Formats are stored per report id; a type that vchTypeToImportPrid does not list has
            // no formats.
            int repId = vchTypeToImportPrid(_currentVchType);
            if (repId <= 0) return;

            // The eight sales/purchase-side types on which a mapped bill-reference field conflicts
            // with automatic party references.
            bool isSalesOrPurchOrCredNote = _currentVchType == VoucherConstants.SALE || _currentVchType == VoucherConstants.PURCHASE || _currentVchType == VoucherConstants.SALE_RETURN || _currentVchType == VoucherConstants.PURCHASE_RETURN
                                            || _currentVchType == VoucherConstants.SALE_ORDER || _currentVchType == VoucherConstants.PURCHASE_ORDER || _currentVchType == VoucherConstants.SALE_QUOTATION || _currentVchType == VoucherConstants.PURCHASE_QUOTATION;

            // Auto-create party-ref-in-sales/purchase gate. When ANY of the four
            // bill-reference fields is mapped on this format, the import is refused.
            bool auto_Create_Party_Refe = CompSettings.AutoCreatePartyRefInSalesVch || CompSettings.AutoCreatePartyRefInPurcVch;
            // Either company setting switches the check on for all eight types;
            // warnBillRefConflictIfAny uses a narrower rule for its popup.
            bool applyAutoCreateConflictCheck = isSalesOrPurchOrCredNote && auto_Create_Party_Refe;


            try
            {
                var service = new Controller.Services.OtherServicesExt();
                // A null result returns before warnBillRefConflictIfAny is reached, so no popup is
                // shown.
                var fields  = service.LoadImportVchFromExcelFormatConfig(_selectFormat, repId);
                if (fields == null) return;

                // An exception part-way through the loop is swallowed below, leaving the fields
                // read so far in the sets.
                foreach (var f in fields)
                {
                    // Fields without a name are dropped here, so they never reach _formatFields or
                    // the import context.
                    if (f == null || string.IsNullOrWhiteSpace(f.FldName)) continue;

                    _formatFields.Add(f);

                    string fld = f.FldName;
                    // FldType 2 is a header field and 3 or 10 a body field; fields of other types
                    // are only kept in _formatFields.
                    if (f.FldType == 2)   // Header
                    {
                        _formatMappedHeaderFields.Add(fld);

                        // Detect billed-party-detail oriented format.
                        if (isBilledPartyDetailField(fld))
                            m_BilledPartyDetFound = true;

                        // GST Report Basis header field detection.
                        if (string.Equals(fld, "GST_REPORT_BASIS", StringComparison.OrdinalIgnoreCase))
                            m_ReportBasisFldFound = true;

                        if (applyAutoCreateConflictCheck)
                        {
                            // Each of the four bill-reference header fields sets its own flag and
                            // marks the format invalid for import.
                            if (string.Equals(fld, "BILL_REF_NO", StringComparison.OrdinalIgnoreCase)) { m_BillRefNoExists = true; m_IfValidBillRef = false; }
                            else if (string.Equals(fld, "BILL_REF_AMOUNT", StringComparison.OrdinalIgnoreCase)) { m_BillRefAmtExists = true; m_IfValidBillRef = false; }
                            else if (string.Equals(fld, "BILL_REF_DUE_DATE", StringComparison.OrdinalIgnoreCase)) { m_BillRefDueDateExists = true; m_IfValidBillRef = false; }
                            else if (string.Equals(fld, "BILL_REF_GROUP", StringComparison.OrdinalIgnoreCase)) { m_BillRefGrpExists = true; m_IfValidBillRef = false; }
                        }
                    }
                    else if (f.FldType == 3 || f.FldType == 10)   // Body
                    {
                        // Body field names, including ITEM_MC_NAME and the item value columns
                        // checked by recomputeItemFieldFlags.
                        _formatMappedBodyFields.Add(fld);
                    }
                }
            }
            catch (Exception) { }

            // Warning popup for each auto-create-conflicting field mapped on a
            // sales/purchase format.
            warnBillRefConflictIfAny();
        }

        /// <summary>
        /// Set when at least one conflict popup was shown by the last check.
        /// </summary>
        private bool _billRefConflictWarned;

        private void warnBillRefConflictIfAny()
        {
            // Cleared on every call, so the flag reflects only the current format.
            _billRefConflictWarned = false;

            // Auto-create gate - only Sales (9) / Purchase (2) vouchers care.
            if (_currentVchType == 0 || string.IsNullOrWhiteSpace(_selectFormat)) return;
            // Only Sales with AutoCreatePartyRefInSalesVch on, or Purchase with
            // AutoCreatePartyRefInPurcVch on, get the popup.
            bool isInvCandidate = (_currentVchType == VoucherConstants.SALE && CompSettings.AutoCreatePartyRefInSalesVch)
                                 || (_currentVchType == VoucherConstants.PURCHASE && CompSettings.AutoCreatePartyRefInPurcVch);
            if (!isInvCandidate) return;

            // One popup per mapped field, in the order of _billRefConflictFields; a format mapping
            // both BILL_REF_NO and BILL_REF_GROUP shows two.
            for (int i = 0; i < _billRefConflictFields.Length; i++)
            {
                if (_formatMappedHeaderFields.Contains(_billRefConflictFields[i]))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "'Automatic Bill Reference' is enabled in configuration. You cannot import the same through field '" + _billRefConflictFields[i] + "'" ,
                        "Import Voucher From Excel");
                    _billRefConflictWarned = true;
                }
            }
        }
        /// <summary>
        /// Orchestrates the format load and the 3 recompute routines
        /// </summary>
        private void checkKeyFieldsNotExist()
        {
            // Same sequence as the SelectFormat setter, but without restoring the saved defaults.
            loadFormatMappedFields();
            recomputeKeyFieldFlags();
            recomputeMasterCreationFlags();
            recomputeItemFieldFlags();
        }

        /// <summary>header field is a billed-party detail file</summary>
        private static bool isBilledPartyDetailField(string name)
        {
            // Case-insensitive match against the billed-party field names; a single match is
            // enough to set m_BilledPartyDetFound.
            return string.Equals(name, "BILLED_PARTY_NAME",          StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(4_LINE)_LINE1",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(4_LINE)_LINE2",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(4_LINE)_LINE3",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(4_LINE)_LINE4",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(2_LINE)_LINE1",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_ADD(2_LINE)_LINE2",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_DLNO",          StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_DLNO2",         StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_STNO",          StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_CST_NO",        StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_MOBILE_NO",     StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_EMAIL",         StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_IT_PAN",        StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_STATE",         StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_STATE_CODE",    StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_GST_NO",        StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "BILLED_PARTY_TYPE_OF_DEALER_GST", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Key-field enable/disable truth table. A field is enabled when its header
        /// field is required and not mapped by the format, combined with the
        /// voucher-type and company-setting gates of each field. Required fields that
        /// the format maps are hidden.
        /// </summary>
        private void recomputeKeyFieldFlags()
        {
            // Set before the no-format check, so the References For control follows the voucher
            // type even when no format is selected.
            IsReferencesForEnabled   = !CommonFnc.invVch(_currentVchType);
            // With no format nothing can be derived, so every key field is disabled and its value
            // cleared. Date and the master defaults keep their values.
            if (string.IsNullOrWhiteSpace(_selectFormat))
            {
                IsSeriesNameEnabled   = false;
                IsDateEnabled        = false;
                IsTranTypeEnabled  = false;
                IsSaleTypeEnabled   = false;
                IsSaleAccEnabled     = false;
                IsPartyNameEnabled   = false;
                IsWarehouseEnabled       = false;
                IsTargetWarehouseEnabled = false;
                IsPaymtRecptModeEnabled    = false;
                IsGSTReportBasisEnabled= false;
                SeriesName       = string.Empty;
                TranType       = string.Empty;
                SaleType        = string.Empty;
                SaleAcc          = string.Empty;
                PartyName        = string.Empty;
                Warehouse            = string.Empty;
                TargetWarehouse      = string.Empty;
                PaymtRecptMode         = string.Empty;
                return;
            }

            // --- Series (header required AND not mapped) ---
            IsSeriesNameEnabled = isHeaderRequiredAndUnmapped("VCH_SERIES");

            // --- Date (header required AND not mapped; VCH/BILL_DATE or VCH/BILL_DATE(NEPALI)) ---
            IsDateEnabled = isHeaderRequiredAndUnmapped("VCH/BILL_DATE", "VCH/BILL_DATE(NEPALI)");

            // --- TranType (vch types 11 / 4 only) ---
            IsTranTypeEnabled = isHeaderRequiredAndUnmapped("TRAN_TYPE")
                                  && (_currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT);

            // --- SaleType ---
            bool isSalePurcApplicable = (_currentVchType != VoucherConstants.STOCK_TRANSFER && _currentVchType != VoucherConstants.PURCHASE_INDENT
                                          && (CompSettings.EnableChallan || (_currentVchType != VoucherConstants.MATERIAL_ISSUE && _currentVchType != VoucherConstants.MATERIAL_RECEIPT)));
            // Needs all three: the field required and unmapped, a type to which sale/purchase
            // types apply, and sales-tax reports on.
            bool stForSalePurch = isHeaderRequiredAndUnmapped("SALE/PURC_TYPE") && isSalePurcApplicable
                                  && CompSettings.SalesTaxReports;
            // The cheque type is only ever required for payments and receipts with PDC on, so no
            // type test is needed here.
            bool stForPdc       = isHeaderRequiredAndUnmapped("TYPE_PDC/REGULAR");
            // One combo serves both uses; SaleTypeLabel tells the user which one applies.
            IsSaleTypeEnabled = stForSalePurch || stForPdc;

            // Recompute Sale/Purc Account enable from the master's
            // specifySalePurcAccType property.
            refreshSaleAccEnableFromSaleTypeMaster();

            // --- PartyName ---
            bool accReq = isHeaderRequiredAndUnmapped("PARTY_NAME", "PARTY_ALIAS")
                          || isHeaderRequiredAndUnmapped("ACC_NAME", "ACC_ALIAS")
                          || isHeaderRequiredAndUnmapped("EXECUTIVE_NAME");
            // Stock Transfer never takes a party.
            bool notStockTransfer = _currentVchType != VoucherConstants.STOCK_TRANSFER;
            // A purchase indent uses the field only for an executive, and only when executives are
            // enabled for indents.
            bool notIsUnOrParCondition = _currentVchType != VoucherConstants.PURCHASE_INDENT || CompSettings.EnableExecutiveInIndent;
            // Example: a Purchase Indent with EnableExecutiveInIndent on and EXECUTIVE_NAME not
            // mapped enables the field; with that setting off the field stays disabled.
            IsPartyNameEnabled = accReq && notStockTransfer && notIsUnOrParCondition;

            // --- Warehouse ---
            bool mcReq = isHeaderRequiredAndUnmapped("MC_NAME") && CompSettings.MultiGodown;
            // Item-level warehouses are body fields, so this reads the body set directly instead
            // of calling isHeaderRequiredAndUnmapped.
            bool itemMcReq = _requiredKeyFields.Contains("ITEM_MC_NAME") &&
                   !_formatMappedBodyFields.Contains("ITEM_MC_NAME") &&
                   CompSettings.MultiGodown &&
                   CompSettings.MCAtItemLevel && !(_currentVchType == VoucherConstants.STOCK_TRANSFER);
            // The Warehouse combo serves either as the header warehouse or as the default
            // item-level warehouse.
            IsWarehouseEnabled = mcReq || itemMcReq;

            // --- TargetWarehouse (StockJournal only) ---
            IsTargetWarehouseEnabled = isHeaderRequiredAndUnmapped("TARGET_MC_NAME")
                                          && _currentVchType == VoucherConstants.STOCK_TRANSFER && CompSettings.MultiGodown;

            // --- PaymtRecptMode ---
            IsPaymtRecptModeEnabled = isHeaderRequiredAndUnmapped("PAYMENT/RECEIPT_MODE") &&
                !CompSettings.DoubleEntry;

            // --- GSTReportBasis ---
            // Enabled only when GST (India) applies and the format maps billed-party
            // details but not the GST_REPORT_BASIS field itself.
            bool anyBilledPartyMapped = isAnyBilledPartyDetailMapped();
            // Example: with GST India on, a format that maps BILLED_PARTY_GST_NO but not
            // GST_REPORT_BASIS enables the choice. Mapping GST_REPORT_BASIS as well disables it.
            IsGSTReportBasisEnabled = CompSettings.ApplicableGSTIndia
                                      && anyBilledPartyMapped
                                      && !_formatMappedHeaderFields.Contains("GST_REPORT_BASIS");
            // --- Visibility (every required key field mapped by the format is hidden) ---
            IsSeriesNameVisible       = !isHeaderRequiredAndMapped("VCH_SERIES");
            // Mapping either date field hides the control, as long as one of the two names is
            // required.
            IsDateVisible             = !isHeaderRequiredAndMapped("VCH/BILL_DATE", "VCH/BILL_DATE(NEPALI)");
            // Hidden when the format supplies whichever type field is required.
            IsSaleTypeVisible         = !isHeaderRequiredAndMapped("SALE/PURC_TYPE") && !isHeaderRequiredAndMapped("TYPE_PDC/REGULAR");
            // Hidden when the format supplies the required party, account or executive field.
            IsPartyNameVisible        = !isHeaderRequiredAndMapped("PARTY_NAME", "PARTY_ALIAS")
                                       && !isHeaderRequiredAndMapped("ACC_NAME", "ACC_ALIAS")
                                       && !isHeaderRequiredAndMapped("EXECUTIVE_NAME");
            // Same conditions as itemMcReq, except that ITEM_MC_NAME is mapped, which hides the
            // warehouse control.
            bool whTeamIUC = _requiredKeyFields.Contains("ITEM_MC_NAME") &&
                 _formatMappedBodyFields.Contains("ITEM_MC_NAME") &&
                 CompSettings.MultiGodown &&
                 CompSettings.MCAtItemLevel && !(_currentVchType == VoucherConstants.STOCK_TRANSFER);
            // Shown unless the format supplies the header warehouse or the item-level one.
            IsWarehouseVisible        = !(isHeaderRequiredAndMapped("MC_NAME") || whTeamIUC);
            IsTargetWarehouseVisible  = !isHeaderRequiredAndMapped("TARGET_MC_NAME");
            IsPaymtRecptModeVisible      = !isHeaderRequiredAndMapped("PAYMENT/RECEIPT_MODE");
        }

        /// <summary>
        /// Item-level field flags. A field is disabled when the sales-tax gate is off for
        /// the selected voucher type, or when its column is mapped on the format.
        /// </summary>
        private void recomputeItemFieldFlags()
        {
            // Options start from the voucher type and company settings; the first mapped item
            // value column then switches one of them off.
            bool invVch = CommonFnc.invVch(_currentVchType);
            // Purchase indents and accounting types are treated alike here: every item option ends
            // up disabled for them.
            bool isNormalTrader = invVch && _currentVchType != VoucherConstants.PURCHASE_INDENT;

            // The tax rate and tax amount options need sales-tax reports.
            bool stRateMcatView = isNormalTrader && CompSettings.SalesTaxReports;
            // The cess options additionally need the sales-tax surcharge setting.
            bool stAmtView      = stRateMcatView && CompSettings.STSurcharge;

            // Defaults before the format-mapping check.
            bool priceApp   = isNormalTrader;
            bool taxRateApp = stRateMcatView;
            bool cessRateApp= stAmtView;
            bool mrpApp    = isNormalTrader;
            bool itemAmtApp = isNormalTrader;
            bool taxAmtApp  = stRateMcatView;
            bool cessAmtApp = stAmtView;

            // Example: a format mapping both SALE_TAX_AMOUNT and PRICE disables only Price,
            // because PRICE comes earlier in _itemKeyFieldOrder and the loop stops there.
            if (isNormalTrader)
            {
                // The first mapped item key field (in _itemKeyFieldOrder order) is
                // disabled so the user can't set it manually and conflict.
                foreach (var keyField in _itemKeyFieldOrder)
                {
                    if (!_formatMappedBodyFields.Contains(keyField)) continue;
                    if (string.Equals(keyField, "AMOUNT", StringComparison.OrdinalIgnoreCase))
                    { itemAmtApp = false; break; }
                    if (string.Equals(keyField, "PRICE", StringComparison.OrdinalIgnoreCase))
                    { priceApp = false; break; }
                    if (string.Equals(keyField, "SALE_TAX_AMOUNT", StringComparison.OrdinalIgnoreCase))
                    { taxAmtApp = false; break; }
                    if (string.Equals(keyField, "SALE_TAX_PERCENT", StringComparison.OrdinalIgnoreCase))
                    { taxRateApp = false; break; }
                    // A mapped surcharge or MRP column is the first match only when none of the
                    // four earlier columns is mapped; in that case no option is switched off.
                    break;
                }
            }

            // Assigning through the setters also unticks any option that has just become disabled.
            IsPriceEnabled   = priceApp;
            IsTaxRateEnabled   = taxRateApp;
            IsCessRateEnabled    = cessRateApp;
            IsMRPEnabled        = mrpApp;
            IsItemAmtEnabled  = itemAmtApp;
            IsTaxAmtEnabled    = taxAmtApp;
            IsCessAmountEnabled = cessAmtApp;
        }

        /// <summary>
        /// Reads the flag set during the last loadFormatMappedFields.
        /// </summary>
        private bool isAnyBilledPartyDetailMapped()
        {
            return m_BilledPartyDetFound;
        }

        /// <summary>
        /// Re-reads the Sale/Purchase type master for <see cref="SaleType"/> and enables the
        /// Sale/Purchase account when the master asks for an explicit account.
        /// </summary>
        private void recomputeSaleAccEnabled()
        {
            // Same rule as refreshSaleAccEnableFromSaleTypeMaster, but the master type comes from
            // stptMasterTypeForVchType and a focus request fires when the field becomes enabled.
            if (string.IsNullOrWhiteSpace(_saleType))
            { IsSaleAccEnabled = false; return; }

            // STPTType (master cache key) is different from MasterType_new.
            short stptType = stptMasterTypeForVchType(_currentVchType);
            // Types outside stptMasterTypeForVchType's list have no sale/purchase master, so the
            // account stays disabled.
            if (stptType == 0)
            { IsSaleAccEnabled = false; return; }

            // Capture previous state BEFORE refresh so we can detect the
            // false to true transition and shift focus on it.
            bool wasEnabled = IsSaleAccEnabled;

            // A failed lookup leaves this false, which disables the account.
            bool enable = false;
            try
            {
                var mstSvc = new Controller.Services.STPTMastService();
                var p      = mstSvc.getStPtMasterByName(stptType, _saleType);
                enable      = (p != null && p.SpecifySalePurcAccType == 2);
            }
            catch (Exception) { }

            // wasEnabled was read before this assignment, so the edge test below sees the old
            // state.
            IsSaleAccEnabled = enable;

            // Shift focus to Sale/Purchase Account combo
            // only on the false to true edge.
            if (enable && !wasEnabled)
                SaleAccFocusRequested?.Invoke();
        }
        /// <summary>
        /// Removes the Google Sheet source and forces Excel mode when Google Drive
        /// integration is off for the company.
        /// </summary>
        private void applyGoogleSheetRestrictions()
        {
            // EnableDocsInGoogleDrive is the master toggle for Google Drive integration.
            if (CompSettings.EnableDocsInGoogleDrive)
                return;

            // The ImportFrom setter then clears the path and re-announces the mode flags and
            // label.
            ImportFromList?.Remove(IMPORT_FROM_GOOGLE_SHEET);
            ImportFrom = IMPORT_FROM_EXCEL;
        }

        /// <summary>
        /// Pushes Skip-0-qty toggle enable state from the selected vch type.
        /// </summary>
        private void recomputeSkip0QtyItemEnabled()
        {
            // Same list of types, and the same effect, as enableDisableSkipItemsWithZeroQty.
            if (_currentVchType == VoucherConstants.SALE_ORDER || _currentVchType == VoucherConstants.PURCHASE_ORDER || _currentVchType == VoucherConstants.STOCK_TRANSFER || _currentVchType == VoucherConstants.SALE_QUOTATION
                || _currentVchType == VoucherConstants.PURCHASE_QUOTATION || _currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT || _currentVchType == VoucherConstants.PURCHASE_INDENT)
            {
                Skip0QtyItem          = true;
                IsSkip0QtyItemEnabled = false;
            }
            else
                IsSkip0QtyItemEnabled = true;
        }

        /// <summary>
        /// Maps the selected vch type to the corresponding STPT master type: returns
        /// 13 for Sales-side, 14 for Purchase-side, 0 otherwise.
        /// </summary>
        private static short stptMasterTypeForVchType(int vchType)
        {
            // Returns 13 for Sales, Sales Return and Material Issue, 14 for Purchase, Purchase
            // Return and Material Receipt, and 0 for every other type, orders and quotations
            // included.
            if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.MATERIAL_ISSUE)                              // Sales side
                return 13;
            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN
                || (vchType == VoucherConstants.MATERIAL_RECEIPT))                                                            // Purchase side
                return 14;
            return 0;
        }

        /// <summary>
        /// True when ANY of the named field-id(s) is "required but not mapped in format".
        /// Per-field-id mapped, it returns false (the column-mapping already overrides).
        /// </summary>
        private bool isHeaderRequiredAndUnmapped(params string[] fieldNames)
        {
            // Example for ("PARTY_NAME", "PARTY_ALIAS") with both required: neither mapped gives
            // true; PARTY_ALIAS mapped gives false at once, since one mapped name satisfies the
            // group.
            bool anyRequired = false;
            foreach (var fld in fieldNames)
            {
                if (_requiredKeyFields.Contains(fld)) anyRequired = true;
                // Returning here ignores the remaining names, so any mapped name in the group
                // outweighs any required one.
                if (_formatMappedHeaderFields.Contains(fld)) return false;  // mapped -> not needed
            }
            return anyRequired;
        }

        /// <summary>
        /// True when ANY of the named field-id(s) is "required AND mapped" - used
        /// for hide-layouts: hide a required key field if the format already supplies it.
        /// </summary>
        private bool isHeaderRequiredAndMapped(params string[] fieldNames)
        {
            // Example for ("VCH/BILL_DATE", "VCH/BILL_DATE(NEPALI)"): the first is required and
            // only the second is mapped, so the result is true and the date control is hidden.
            bool anyRequired = false, anyMapped = false;
            foreach (var fld in fieldNames)
            {
                if (_requiredKeyFields.Contains(fld)) anyRequired = true;
                if (_formatMappedHeaderFields.Contains(fld)) anyMapped = true;
            }
            return anyRequired && anyMapped;
        }

        /// <summary>
        /// Master-creation flags, auto-detected from the fields present in the
        /// selected format.
        /// </summary>
        private void recomputeMasterCreationFlags()
        {
            // Only the four format-driven flags are reset; tax category and HSN code are set from
            // settings further down.
            _showAGRP = false;
            _showIGRP = false;
            _showMCGRP = false;
            _showUnit = false;

            // Header fields only count for inventory types.
            bool invVch       = CommonFnc.invVch(_currentVchType);
            bool isStockJounr = _currentVchType == VoucherConstants.STOCK_TRANSFER;
            bool mcAtIgrp     = CompSettings.MCAtItemLevel;

            // Each …Found flag records that the format supplies the group itself, which stops any
            // later field from turning the matching default back on.
            bool itemGroupFound = false, unitFound = false, mcGroupFound = false, accGrpFound=false;

            foreach (var f in _formatFields)
            {
                if (f == null || string.IsNullOrWhiteSpace(f.FldName)) continue;
                string fld = f.FldName;
                int row = f.FldType;
                // Each group field both clears its flag and blocks it, so the result does not
                // depend on field order: PARTY_NAME with PARTY_GROUP gives no account-group
                // default whichever comes first.
                if (row == 2)   // Header
                {
                    if (invVch)
                    {
                        // A mapped party name asks for a default account group, and a mapped
                        // warehouse asks for a default warehouse group, unless the format maps
                        // that group too.
                        if (string.Equals(fld, "PARTY_NAME", StringComparison.OrdinalIgnoreCase))
                        { if (!accGrpFound) _showAGRP = true; }
                        else if (string.Equals(fld, "PARTY_GROUP", StringComparison.OrdinalIgnoreCase))
                        { _showAGRP = false; accGrpFound = true; }
                        else if (string.Equals(fld, "MC_NAME", StringComparison.OrdinalIgnoreCase)
                              || string.Equals(fld, "TARGET_MC_NAME", StringComparison.OrdinalIgnoreCase))
                        { if (!mcGroupFound) _showMCGRP = true; }
                        else if (string.Equals(fld, "MC_GROUP", StringComparison.OrdinalIgnoreCase))
                        { _showMCGRP = false; mcGroupFound = true; }
                    }
                }
                else if (row == 3)  // body
                {
                    // Any item identifier asks for a default item group and unit. ITEM_GROUP
                    // clears both; UNIT clears only the unit.
                    if (string.Equals(fld, "ITEM_NAME", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(fld, "PARTY_ITEM_CODE", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(fld, "MULTIPLE_ALIAS", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!itemGroupFound)
                        {
                            _showIGRP = true;
                            if (!unitFound) _showUnit = true;
                        }
                    }
                    else if (string.Equals(fld, "ITEM_GROUP", StringComparison.OrdinalIgnoreCase))
                    { _showIGRP = false; _showUnit = false; itemGroupFound = true; }
                    else if (string.Equals(fld, "UNIT", StringComparison.OrdinalIgnoreCase))
                    { _showUnit = false; unitFound = true; }
                    else if (string.Equals(fld, "ITEM_MC_NAME", StringComparison.OrdinalIgnoreCase))
                    { if (mcAtIgrp && !isStockJounr && !mcGroupFound) _showMCGRP = true; }
                }
                else if (row == 10)
                {
                    // FldType 10 account fields ask for a default account group unless ACC_GROUP
                    // is mapped; row 3 body fields never do.
                    if (string.Equals(fld, "ACC_NAME", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(fld, "ACC_NAME_DR", StringComparison.OrdinalIgnoreCase)
                     || string.Equals(fld, "ACC_NAME_CR", StringComparison.OrdinalIgnoreCase))
                    { if (!accGrpFound) _showAGRP = true; }
                    else if (string.Equals(fld, "ACC_GROUP", StringComparison.OrdinalIgnoreCase))
                    { _showAGRP = false; accGrpFound = true; }
                }
            }

            // Tax category / HSN code are gated by SalesTaxReports
            _showTaxCat = _createNewMasters && CompSettings.SalesTaxReports;
            // Tax category and HSN code depend only on master creation and sales-tax reports, not
            // on the format.
            _showHSNCode = _createNewMasters && CompSettings.SalesTaxReports;

            // Drive both the per-group enable flags AND the parent frame enable.
            IsParentGrpForAccEnabled  = _showAGRP && _createNewMasters;
            // Each flag needs its default to apply and master creation on;
            // firstMissingMasterDefault checks only the first four of them.
            IsParentGrpForItemEnabled  = _showIGRP && _createNewMasters;
            IsParentGrpForWAEnabled    = _showMCGRP && _createNewMasters;
            IsUnitEnabled              = _showUnit && _createNewMasters;
            IsTaxCategoryEnabled       = _showTaxCat;
            IsHSNCodeEnabled           = _showHSNCode;
            // The frame follows the same rule: an item-only format with CreateNewMasters on
            // enables the frame through the item group.
            IsCreateMastersFrameEnabled = (_showAGRP || _showIGRP || _showMCGRP || _showUnit || _showTaxCat || _showHSNCode)
                                          && _createNewMasters;
            
        }

        /// <summary>Populate FormatList with the saved import formats for the active vch.</summary>
        private void buildFormatList(int vchType)
        {
            // Cleared first, so an unknown type or a failed load leaves an empty list.
            FormatList.Clear();
            // Same report id that loadFormatMappedFields and setKeyFieldData use, so formats saved
            // under one type are not listed under another.
            int repId = vchTypeToImportPrid(vchType);
            if (repId <= 0) return;
            try
            {
                // Blank names returned by the service are skipped below.
                var formats = new Controller.Services.OtherServicesExt().GetAllImportVchFromExcelFormats(repId);
                if (formats == null) return;
                foreach (var name in formats)
                {
                    if (!string.IsNullOrWhiteSpace(name)) FormatList.Add(name);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps a voucher type to the report id under which its import formats and saved defaults
        /// are stored. Any type not listed gives 0, which every caller treats as having no formats.
        /// </summary>
        private static int vchTypeToImportPrid(int vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.PURCHASE_INDENT: return 19;
                case VoucherConstants.SALE_QUOTATION: return 14;
                case VoucherConstants.PURCHASE_QUOTATION: return 15;
                case VoucherConstants.SALE_ORDER: return 257;
                case VoucherConstants.PURCHASE_ORDER: return 258;
                case VoucherConstants.SALE:  return 240;    // Sales
                case VoucherConstants.PURCHASE:  return 241;    // Purchase
                case VoucherConstants.SALE_RETURN:  return 242;    // Sales Return
                case VoucherConstants.PURCHASE_RETURN: return 243;
                case VoucherConstants.STOCK_TRANSFER:  return 244;    // Stock Transfer
                case VoucherConstants.MATERIAL_ISSUE: return 245;
                case VoucherConstants.MATERIAL_RECEIPT:  return 246;
                case VoucherConstants.PAYMENT:  return 247;    // Payment
                case VoucherConstants.RECEIPT:  return 248;   // Receipt
                case VoucherConstants.JOURNAL: return 249;
                case VoucherConstants.CONTRA: return 250;
                case VoucherConstants.DR_NOTE: return 251;
                case VoucherConstants.CR_NOTE: return 252;
                default: return 0;
            }
        }

        /// <summary>Populate SeriesNameList from the voucher series of the active vch.</summary>
        private void buildSeriesList(int vchType)
        {
            // An exception from the service is swallowed, leaving the list empty or partly filled.
            SeriesNameList.Clear();
            try
            {
                // Lists the series for the type; checkVoucherTypeAndSeriesForManualNumbering calls
                // the same service with false as the first argument.
                var rows = new Controller.Services.MasterService().loadAllVchSeries(true, vchType);
                if (rows == null) return;
                foreach (var r in rows)
                {
                    // Series with empty names are left out.
                    if (!string.IsNullOrEmpty(r.SeriesName)) SeriesNameList.Add(r.SeriesName);
                }
            }
            catch (Exception) { }
        }

        /// <summary>Populate TranTypeList from transaction-type names for the active vch.</summary>
        private void buildTranTypeList(int vchType)
        {
            TranTypeList.Clear();
            // Material issue and receipt always list tran types 0 and 2, types 3 to 5 only with
            // challans, and 7 and 8 only with the matching job-work settings.
            if (vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT) // MIMR tran types
            {
                if (CompSettings.EnableChallan)
                {
                    TranTypeList.Add(CommonFnc.mimrTranType2Str(3, vchType));
                    TranTypeList.Add(CommonFnc.mimrTranType2Str(4, vchType));
                    TranTypeList.Add(CommonFnc.mimrTranType2Str(5, vchType));
                }
                TranTypeList.Add(CommonFnc.mimrTranType2Str(0, vchType));
                TranTypeList.Add(CommonFnc.mimrTranType2Str(2, vchType));
                if (CompSettings.EnableJobWork)
                {
                    if (CompSettings.EnableJobWorkInHouse)  TranTypeList.Add(CommonFnc.mimrTranType2Str(7, vchType));
                    if (CompSettings.EnableJobWorkFromOutside) TranTypeList.Add(CommonFnc.mimrTranType2Str(8, vchType));
                }
            }
            else if (vchType == VoucherConstants.SALE || vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PURCHASE_RETURN) // SPSRPR
            {
                // Sales, purchase and their returns get tran types 0 and 6, and only with
                // challans; every other type keeps an empty list.
                if (CompSettings.EnableChallan)
                {
                    TranTypeList.Add(CommonFnc.spsrprTranType2Str(0));
                    TranTypeList.Add(CommonFnc.spsrprTranType2Str(6));
                }
            }
        }

        /// <summary>Populate SaleTypeList for the active vch and update the
        /// SaleTypeLabel/SaleAccLabel captions.</summary>
        private void buildSaleTypeList(int vchType)
        {
            SaleTypeList.Clear();

            // Accounting types use the combo only for the cheque type, and only payments and
            // receipts with PDC on fill it.
            if (!CommonFnc.invVch(vchType))
            {
                if ((vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT) && CompSettings.EnablePDC)
                {
                    // "PDC" and "Regular" are the only values that pdcStr2Type and pdcType2Str
                    // convert, as 1 and 0.
                    SaleTypeList.Add("PDC");
                    SaleTypeList.Add("Regular");
                    SaleTypeLabel = "Type of Cheque";
                    SaleAccLabel = "Acc. Name";
                }
                else
                {
                    SaleTypeLabel = "Sale Type";  // Payment / Receipt (not PDC)
                    // Other accounting types leave the list empty. The captions are still reset,
                    // so a previous inventory type's captions do not remain.
                    SaleAccLabel = "Sales Acc.";
                }
                return;
            }

            // Purchase-side vouchers get the purchase captions.
            switch (vchType)
            {
                // Purchase-side types show the purchase captions.
                case VoucherConstants.PURCHASE:  case VoucherConstants.PURCHASE_RETURN: case VoucherConstants.PURCHASE_ORDER: case VoucherConstants.PURCHASE_QUOTATION:
                // Type 4 uses the purchase captions only when challans are enabled; without them
                // it falls to the sales captions.
                case 4  when CompSettings.EnableChallan:
                    SaleTypeLabel = "Purc. Type";
                    SaleAccLabel = "Purc. Acc.";
                    break;
                default:
                    SaleTypeLabel = "Sale Type";
                    SaleAccLabel = "Sales Acc.";
                    break;
            }
        }

        // =================================================================
        // Commands
        // =================================================================
        private void initializeCommands()
        {
            // One predicate shared by every command, reading ImportInProgress each time it is
            // asked.
            Predicate<object> canUseWhenIdle = _ => !ImportInProgress;
            ConfigureCommand    = new RelayCommand(cmdConfigure_Click, canUseWhenIdle);
            DownloadSampleCommand      = new RelayCommand(cmdSample_Click, canUseWhenIdle);
            ImportCommand = new RelayCommand(cmdImport_Click, canUseWhenIdle);
            BrowseExcelCommand   = new RelayCommand(cmdBrowse_Click, canUseWhenIdle);
            SaveCommand    = new RelayCommand(save, canUseWhenIdle);
            // The top-bar back button uses a separate RelayCommand with no predicate.
            BackCommand    = new RelayCommand(goBack, canUseWhenIdle);
        }

        // =================================================================
        // Defaults
        // =================================================================
        private void initializeDefaults()
        {
            // Assigned through the setters, so NoOfBillSundries builds its (empty) rows and every
            // value is announced to the view.
            AddNewVouchers       = true;
            Skip0QtyItem   = true;
            Price           = true;
            TaxRate         = true;
            CessRate          = true;
            MRP            = true;
            ItemAmt         = true;
            TaxAmt           = true;
            CessAmount         = true;
            ImportWoErrorMsg   = true;
            // "0" clears the bill-sundry collections, which is why initializeLists must have run
            // first.
            NoOfBillSundries       = "0";
            SheetNo         = "1";
            StartRow          = "1";
            // "0" means no end row for the check in validateData.
            EndRow           = "0";

            // Date defaults to today.
            Date = CommonFnc.formatDate(DateTime.Today, true);
        }

        // =================================================================
        // Bill-sundry count rows
        // =================================================================
        private void updateBillSundriesRows()
        {
            // Blank or non-numeric text becomes 0 and negative numbers stay negative; both give no
            // rows.
            int count = parseIntOrZero(NoOfBillSundries);
            // Capped again here, so any caller gets at most MAX_BILL_SUNDRIES rows.
            if (count > MAX_BILL_SUNDRIES) count = MAX_BILL_SUNDRIES;

            // All three collections are cleared together, so the two grids never hold rows that
            // BillSundriesRows lacks.
            BillSundriesRows.Clear();
            Column1Rows.Clear();
            Column2Rows.Clear();

            for (int i = 0; i < count; i++)
            {
                // Rows are numbered from 1; Index is the number shown in validation messages such
                // as "Invalid Bill Sundry Name (3)".
                var row = new BillSundryRow { Index = i + 1 };
                BillSundriesRows.Add(row);
                // Example: a count of 7 puts rows 1–5 in Column1Rows and rows 6–7 in Column2Rows.
                if (i < 5) Column1Rows.Add(row);   // SplitBillSundryValues
                else  Column2Rows.Add(row);
            }

            IsColumn2Visible = count > 5;
        }

        // =================================================================
        // Commands - configure popup, sample, import, browse, etc.
        // =================================================================
        private void cmdConfigure_Click(object obj)
        {
            // Only raises the event; reloading the formats afterwards goes through the public
            // RefreshFormatList.
            RequestOpenConfigure?.Invoke();
        }

        /// <summary>
        /// Re-fires buildFormatList() and, when the selected format is still in
        /// the dropdown, reloads header / body mapping plus the dependent
        /// flags.
        /// </summary>
        public void RefreshFormatList()
        {
            // With no type there is no report id, so nothing is rebuilt.
            if (_currentVchType == 0) return;
            buildFormatList(_currentVchType);

            // A deleted or renamed format drops out of FormatList but stays in SelectFormat; its
            // mapping is then left as last loaded until the user picks another.
            if (!string.IsNullOrWhiteSpace(_selectFormat) && FormatList.Contains(_selectFormat))
            {
                loadFormatMappedFields();
                recomputeKeyFieldFlags();
                recomputeMasterCreationFlags();
                recomputeItemFieldFlags();
                // Also restores the saved defaults, replacing any unsaved changes on the form.
                loadImportVchFromExcelKeyField();
            }
        }


        private void cmdSample_Click(object obj)
        {
            // Samples come from the export service's base URL. The mode suffix follows the
            // company's double-entry setting.
            string cPath = ApiConfig.getUrl(ApiServiceType.ExportExcel) + "downexcelfile/";
            string cMode = CompSettings.DoubleEntry ? "Double_Entry" : "Single_Entry";

            string cFileName;
            // Payment and Receipt have their own sample for each entry mode; every other type, and
            // no type at all, gets the sales sample.
            if (_currentVchType == VoucherConstants.PAYMENT /*Payment*/)       cFileName = cPath + "Payment_"  + cMode + ".xlsx";
            else if (_currentVchType == VoucherConstants.RECEIPT /*Receipt*/)  cFileName = cPath + "Receipt_"  + cMode + ".xlsx";
            else                                      cFileName = ApiConfig.getUrl(ApiServiceType.ExportExcel) + "DownExcelFile/Sample_SaleVch.xlsx";

            // Checked before asking, so the user is not asked to confirm a download that cannot
            // start.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                PopupService.Instance.ShowWarning("No Internet", "No internet connection. Please check your connection and try again.");
                return;
            }

            // With no type chosen the message says "Sales", matching the sample that is opened.
            string vchName = _currentVchType > 0 ? CommonFnc.vchType2FullName(_currentVchType, 0) : "Sales";
            string sampleMsg = $"Sample for {vchName} Voucher. Would you like to Download?";
            if (!PopupService.Instance.AskYesNo(sampleMsg, "Download Sample!!")) return;

            try
            {
                // UseShellExecute hands the URL to the system's default handler instead of
                // starting it as a program.
                Process.Start(new ProcessStartInfo(cFileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Download Failed",
                    "Could not open the download link in your browser.\n\n" + ex.Message);
            }
        }

        // =================================================================
        // Data validation (5-segment cross-field validation)
        // =================================================================
        private bool validateVchType()
        {
            // A blank caption and an unknown caption each get their own message; fullName2VchType
            // returning 0 marks an unknown one.
            string vchTypeStr = (SelectVoucherType ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(vchTypeStr))
            {
                PopupService.Instance.ShowError("Invalid Data !", "Voucher type is blank.");
                return false;
            }
            if (CommonFnc.fullName2VchType(vchTypeStr) == 0)
            {
                PopupService.Instance.ShowError("Invalid Data !", "Invalid voucher type.");
                return false;
            }
            return true;
        }

        private bool validateVchSeriesType()
        {
            // Checks the series by resolving its master code; "-- ALL --" is accepted as is.
            string s = (SeriesName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(s))
            {
                PopupService.Instance.ShowError("Invalid Data !", "Voucher series is blank.");
                return false;
            }
            if (string.Equals(s, "-- ALL --", StringComparison.OrdinalIgnoreCase))
                return true;
            // series2MasterName builds the master name from the type and the series name; a code
            // of 0 or less means there is no such series.
            int code = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(_currentVchType, s), MasterConstants.SERIES_MAST);
            if (code <= 0)
            {
                PopupService.Instance.ShowError("Invalid Data !", "Invalid voucher series.");
                return false;
            }
            return true;
        }

        /// <summary>Range check of a date against the current F.Y. bounds;
        /// no check when the F.Y. end date is not set.</summary>
        private static bool validDateInCurFY(DateTime d)
        {
            // Valid range runs from the company's beginning date to the current F.Y. end date.
            DateTime begD = CompSettings.BegDate;
            DateTime endD = CompanyConfig.curFYEndDate;
            // A default end date means no end is configured, and every date passes.
            if (endD == default(DateTime)) return true;   // No effective cap.
            // Compared by date only and inclusively, so a date equal to either bound passes even
            // if it carries a time of day.
            return d.Date >= begD.Date && d.Date <= endD.Date;
        }

        /// <summary>
        /// Validates the full form. Shows error popups on the first failure and
        /// returns false. Blank bill-sundry column behaviour: each BS must have a
        /// named row + a valid column letter.
        /// </summary>
        private bool validateData()
        {
            // Checks run in a fixed order, and the first failure stops with its own popup: type,
            // format, bill sundries, file or URL, GST basis, rows and sheet, key fields, master
            // defaults.
            if (!validateVchType())
                return false;
            if (_currentVchType == 0)
                return false;
            if (string.IsNullOrWhiteSpace(SelectFormat))
            { PopupService.Instance.ShowError("Invalid Format !", "The format name can not be blank."); return false; }
            // A typed name that is not in FormatList is refused, so only saved formats can be
            // imported.
            if (FormatList == null || !FormatList.Contains(SelectFormat))
            { PopupService.Instance.ShowError("Invalid Format !", "The format does not exist."); return false; }

            // Rows are checked only for types that show bill sundries; for the other types they
            // are ignored.
            if (IsBSVisible && BillSundriesRows != null)
            {
                foreach (var r in BillSundriesRows)
                {
                    if (string.IsNullOrWhiteSpace(r.BSName))
                    { PopupService.Instance.FieldInvalidMsg($"Invalid Bill Sundry Name ({r.Index})", "Invalid Data !"); return false; }

                    // Lower-case letters are accepted because the column is upper-cased before
                    // isValidExcelColumn.
                    string col = (r.Col ?? "").Trim().ToUpperInvariant();
                    if (string.IsNullOrEmpty(col) || !isValidExcelColumn(col))
                    { PopupService.Instance.FieldInvalidMsg($"Invalid Bill Sundry Col. ({r.Index})", "Invalid Data !"); return false; }
                }
            }

            // Excel mode refuses an empty path here.
            if (IsExcelMode && string.IsNullOrWhiteSpace(ExcelFilePath))
            { PopupService.Instance.FieldInvalidMsg("File name is blank.", "Blank File !"); return false; }

            if (!string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                string trimmedPath = ExcelFilePath.Trim();
                if (IsExcelMode)
                {
                    // Path.GetExtension reads the last extension, so "book.xlsx" passes and
                    // "book.csv" does not.
                    string ext = Path.GetExtension(trimmedPath);
                    if (!(string.Equals(ext, ".xls", StringComparison.OrdinalIgnoreCase) || string.Equals(ext, ".xlsx", StringComparison.OrdinalIgnoreCase)))
                    { PopupService.Instance.FieldInvalidMsg("Selected file is not an Excel file. Please choose a .xls or .xlsx file.", "Invalid File !"); return false; }
                }
                else if (IsGoogleSheetMode)
                {
                    bool looksLikeSheetUrl = (trimmedPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                                              || trimmedPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                                             && trimmedPath.IndexOf("docs.google.com/spreadsheets", StringComparison.OrdinalIgnoreCase) >= 0;
                    if (!looksLikeSheetUrl)
                    { PopupService.Instance.FieldInvalidMsg("Please enter a valid Google Sheet URL (e.g. https://docs.google.com/spreadsheets/…).", "Invalid URL !"); return false; }
                }
            }

            // A basis is demanded only while the GST report basis control is enabled.
            if (IsGSTReportBasisEnabled && string.IsNullOrWhiteSpace(GSTReportBasis))
            { PopupService.Instance.FieldInvalidMsg("Select GST Report Basis.", "Invalid Data !"); return false; }

            // Existence is checked after the extension test, so a missing .txt file is reported as
            // the wrong kind of file.
            if (IsExcelMode && !File.Exists(ExcelFilePath))
            { PopupService.Instance.FieldInvalidMsg("Excel file does not exist.", "Invalid Data !"); return false; }

            // Blank or non-numeric text counts as 0 in the checks below.
            int start = parseIntOrZero(StartRow);
            int end   = parseIntOrZero(EndRow);
            int sheet = parseIntOrZero(SheetNo);

            // Example: start 5 with end 3 is refused; start 5 with end 0 passes, because 0 means
            // no end.
            if (IsExcelMode && end != 0 && end < start)
            { PopupService.Instance.FieldInvalidMsg("Ending row can not be less than Starting row.", "Invalid Data !"); return false; }
            // Google Sheet mode skips all three row and sheet checks.
            if (IsExcelMode && start == 0)
            { PopupService.Instance.FieldInvalidMsg("Starting row can not be zero.", "Invalid Data !"); return false; }
            if (IsExcelMode && sheet == 0)
            { PopupService.Instance.FieldInvalidMsg("Sheet no. can not be zero.", "Invalid Data !"); return false; }

            // Each enabled key field must be filled, and the series and date must also be valid.
            string keyErr = validateKeyField();
            if (keyErr != null)
            { PopupService.Instance.FieldInvalidMsg(keyErr, "Invalid Data !"); return false; }

            // Master defaults are only required while new masters may be created.
            if (CreateNewMasters)
            {
                string missingMaster = firstMissingMasterDefault();
                if (missingMaster != null)
                {
                    PopupService.Instance.FieldInvalidMsg(missingMaster, "Invalid Data !");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates the enabled key fields; the series is checked by querying the
        /// master by name and checking the returned code is non-zero.
        /// Return null on valid, error string otherwise.
        /// </summary>
        private string validateKeyField()
        {
            // Returns the first problem found, checking series, date, tran type, sale type,
            // account, party, warehouse, target warehouse and mode in that order; returns null
            // when all pass.
            if (IsSeriesNameEnabled)
            {
                if (string.IsNullOrWhiteSpace(SeriesName)) return "Voucher series is blank.";
                string srname = SeriesName.Trim();
                // "-- ALL --" skips the master lookup, as in validateVchSeriesType.
                if (!string.Equals(srname, "-- ALL --", StringComparison.OrdinalIgnoreCase))
                {
                    int code = MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(_currentVchType, srname), MasterConstants.SERIES_MAST);
                    if (code <= 0) return "Invalid voucher series.";
                }
            }

            if (IsDateEnabled)
            {
                if (string.IsNullOrWhiteSpace(Date))       return "Date can not be blank.";
                DateTime? p = ImportVchDateParser.Parse(Date);
                if (p == null)                            return "Date can not be blank.";
                // The parsed date must fall inside the current financial year, as validDateInCurFY
                // defines it.
                if (!validDateInCurFY(p.Value))      return "Date is going out of current F.Y.";
            }

            if (IsTranTypeEnabled && string.IsNullOrWhiteSpace(TranType)) return "Transaction type can not be blank.";
            if (IsSaleTypeEnabled && string.IsNullOrWhiteSpace(SaleType))  return "Sale/Purchase Type name can not be blank.";
            // The message uses SaleAccLabel, so for PDC payments it reads "Acc. Name is blank."
            if (IsSaleAccEnabled && string.IsNullOrWhiteSpace(SaleAcc))
            {
                return SaleAccLabel + " is blank.";
            }
            if (IsPartyNameEnabled && string.IsNullOrWhiteSpace(PartyName))
            {
                // Purchase indents use this field for an executive, hence the other message.
                return _currentVchType != VoucherConstants.PURCHASE_INDENT ? "Party name can not be blank." : "Executive name cannot be blank.";
            }
            if (IsWarehouseEnabled && string.IsNullOrWhiteSpace(Warehouse))
            {
                // For Stock Transfer the Warehouse field is the source warehouse.
                return _currentVchType != VoucherConstants.STOCK_TRANSFER ? "WH Name can not be blank."
                        : "Source WH Name can not be blank.";
            }
            if (IsTargetWarehouseEnabled)
            {
                if(string.IsNullOrWhiteSpace(TargetWarehouse))
                    return "Target WH Name can not be blank.";
                // Source and target are compared trimmed and case-insensitively, so "Main " and
                // "main" count as the same warehouse.
                if (_currentVchType == VoucherConstants.STOCK_TRANSFER
                    && !string.IsNullOrWhiteSpace(Warehouse)
                    && string.Equals(Warehouse.Trim(), TargetWarehouse.Trim(), StringComparison.OrdinalIgnoreCase))
                    return "Source and target warehouses should be different.";

            }
            if (IsPaymtRecptModeEnabled && string.IsNullOrWhiteSpace(PaymtRecptMode)) return "Paymt./Recpt. Mode is blank.";

            return null;
        }

        /// <summary>
        /// First blank enabled key field, one message per attempt.
        /// </summary>
        private string firstMissingKeyField()
        {
            // Same idea as validateKeyField, without the series and date lookups, and with
            // messages built from the current captions.
            if (IsSeriesNameEnabled  && string.IsNullOrWhiteSpace(SeriesName))  return "Voucher series is blank.";
            if (IsTranTypeEnabled && string.IsNullOrWhiteSpace(TranType))return "Tran Type is blank.";
            if (IsSaleTypeEnabled  && string.IsNullOrWhiteSpace(SaleType))   return SaleTypeLabel + " is blank.";
            if (IsSaleAccEnabled && string.IsNullOrWhiteSpace(SaleAcc))    return SaleAccLabel + " is blank.";
            if (IsPartyNameEnabled && string.IsNullOrWhiteSpace(PartyName))   return PartyLabel + " is blank.";
            if (IsWarehouseEnabled && string.IsNullOrWhiteSpace(Warehouse)) return "Warehouse Name is blank.";
            if (IsTargetWarehouseEnabled && string.IsNullOrWhiteSpace(TargetWarehouse))  return "Target Warehouse is blank.";
            if (IsPaymtRecptModeEnabled && string.IsNullOrWhiteSpace(PaymtRecptMode)) return "Paymt./Recpt. Mode is blank.";
            return null;
        }

        /// <summary>
        /// Master Default checks
        /// which (if any) of the four master-creation Default Parent fields are blank.
        /// </summary>
        private string firstMissingMasterDefault()
        {
            // Checks the four parent defaults in order; tax category and HSN code are never
            // demanded here.
            if (IsParentGrpForAccEnabled  &&  string.IsNullOrWhiteSpace(ParentGrpForAcc))  return "Account Group name can not be blank.";
            if (IsParentGrpForItemEnabled  && string.IsNullOrWhiteSpace(ParentGrpForItem))  return "Item Group name can not be blank.";
            if (IsParentGrpForWAEnabled  && string.IsNullOrWhiteSpace(ParentGrpForWA))    return "Warehouse Group name can not be blank.";
            if (IsUnitEnabled && string.IsNullOrWhiteSpace(Unit))         return "Unit name can not be blank.";
            return null;
        }

        /// <summary>Validates Date + range check on user exit</summary>
        public bool ValidateDateOnCommit()
        {
            // For the view to call when the date field is committed; shows the message and returns
            // false on a bad date.
            string err = validateDate();
            if (err == null) return true;
            PopupService.Instance.FieldInvalidMsg(err, "Invalid Date !");
            return false;
        }

        /// <summary>Validates Warehouse vs TargetWarehouse for Stock Journal voucher type</summary>
        public bool ValidateSourceTargetMCOnCommit()
        {
            // For the view to call when a warehouse field is committed; shows the message and
            // returns false when source and target match.
            string err = validateSourceTargetMCDiffer();
            if (err == null) return true;
            PopupService.Instance.FieldInvalidMsg(err, "Invalid Data !");
            return false;
        }

        // ----- Single-field validators -----
        private string validateDate()
        {
            // A disabled date field is never checked, whatever text it holds.
            if (!IsDateEnabled) return null;        // hidden - nothing to check
            if (string.IsNullOrWhiteSpace(Date)) return "Date can not be blank.";
            DateTime? p = ImportVchDateParser.Parse(Date);
            if (p == null || !validDateInCurFY(p.Value)) return "Date is going out of current F.Y.";
            return null;
        }

        private string validateSourceTargetMCDiffer()
        {
            // Only Stock Transfer has a target warehouse.
            if (_currentVchType != VoucherConstants.STOCK_TRANSFER /*StockJournal*/) return null;
            string src = (Warehouse  ?? string.Empty).Trim();
            string tgt = (TargetWarehouse  ?? string.Empty).Trim();
            // A blank side is left to validateKeyField's blank checks.
            if (src.Length == 0 || tgt.Length == 0) return null;
            if (string.Equals(src, tgt, StringComparison.OrdinalIgnoreCase))
                return "Source and target warehouses should be different.";
            return null;
        }

        /// <summary>
        /// Example: " 12 " gives 12, "" and "abc" give 0, and "-3" gives -3.
        /// </summary>
        private static int parseIntOrZero(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return 0;
            return int.TryParse(s.Trim(), out int v) ? v : 0;
        }

        private static bool isValidExcelColumn(string col)
        {
            // Accepts one or two upper-case letters, A to ZZ; callers upper-case the text first.
            if (string.IsNullOrEmpty(col) || col.Length < 1 || col.Length > 2)
                return false;
            string s = col;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch < 'A' || ch > 'Z')
                    return false;
            }
            return true;
        }

        private int getMaxCol()
        {
            // Highest column index any format field is mapped to. 0 means no field has a column,
            // and actionOnImportFromExcel then refuses to import.
            int maxCol = 0;
            foreach (var f in _formatFields)
            {
                if (f == null || string.IsNullOrWhiteSpace(f.ExcelColValue)) continue;
                // Invalid letters and columns past 256 count as 0 and do not raise the maximum.
                int n = excelColLetterToIndex(f.ExcelColValue);
                if (n > maxCol) maxCol = n;
            }
            return maxCol;
        }

        /// <summary>
        /// Base-26 conversion with A=1: "C" gives 3, "AB" gives 1×26+2 = 28, and "IV" gives 256.
        /// "IW" reaches 257 and returns 0, as does any non-letter.
        /// </summary>
        private static int excelColLetterToIndex(string letters)
        {
            if (string.IsNullOrWhiteSpace(letters)) return 0;
            string s = letters.Trim().ToUpperInvariant();
            int n = 0;
            foreach (char c in s)
            {
                if (c < 'A' || c > 'Z') return 0;
                n = n * 26 + (c - 'A' + 1);
                if (n > 256) return 0;
            }
            return n;
        }
        // -----------------------------------------------------------------
        // Import-format key field loading
        // -----------------------------------------------------------------
        private void loadImportVchFromExcelKeyField()
        {
            // Needs a format and a type with a report id; otherwise the form keeps its current
            // values.
            if (string.IsNullOrWhiteSpace(_selectFormat)) return;

            int pRID = vchTypeToImportPrid(_currentVchType);
            if (pRID <= 0) return;

            GeneralDTO dto;
            // A failed or empty load leaves the form as it was and m_udtGen unchanged.
            try { dto = new Controller.Services.OtherServicesExt().LoadImportVchFromExcelKeyField(_selectFormat, pRID); }
            catch (Exception) { return; }
            if (dto == null) return;

            // Keeps the loaded DTO, so setKeyFieldData later writes over the same object.
            m_udtGen = dto;
            m_repid = pRID;

            AddNewVouchers       = dto.I1 != 0;
            ModifyVouchersToggle     = dto.I2 != 0;
            ModifyVouchers   = mapModifyVchIntToText(dto.I3);
            CreateNewMasters     = dto.I5 != 0;
            // Must come before the S1 split, because changing ImportFrom clears ExcelFilePath.
            ImportFrom    = dto.I8 != 0 ? IMPORT_FROM_GOOGLE_SHEET : IMPORT_FROM_EXCEL;
            // The setter builds blank rows; readBSConfigStr below replaces them with the stored
            // ones.
            NoOfBillSundries        = dto.I6.ToString();

            if (!string.IsNullOrEmpty(dto.S1))
            {
                // S1 holds the path, start row, end row and sheet joined by DT_SEP; missing parts
                // fall back to "1", "0" and "1".
                var f = dto.S1.Split(DT_SEP.ToCharArray());
                ExcelFilePath    = f.Length > 0 ? f[0] : string.Empty;
                StartRow = f.Length > 1 ? f[1] : "1";
                EndRow   = f.Length > 2 ? f[2] : "0";
                SheetNo  = f.Length > 3 ? f[3] : "1";
            }

            // S2 is the bill-sundry config, S3 the pick-from-item toggles and S4 the
            // auto-calculate toggles.
            readBSConfigStr(dto.S2 ?? string.Empty);
            readItemDataStr(dto.S3 ?? string.Empty, true);
            readItemDataStr(dto.S4 ?? string.Empty, false);

            bool invVch = CommonFnc.invVch(_currentVchType);
            // L1 holds the voucher series code, converted back to a name.
            SeriesName = MasterHelper.masterCode2NameIfExist(dto.L1);
            // Stored names may carry a prefix that the series combo does not show.
            stripSeriesPrefixIfPresent();
            if (invVch)
            {
                // L3 holds the sale/purchase type and L9 the account; assigning SaleType re-checks
                // whether the account field is enabled.
                SaleType  = MasterHelper.masterCode2NameIfExist(dto.L3);
                SaleAcc   = MasterHelper.masterCode2NameIfExist(dto.L9);
                // A purchase indent stores its executive in L4, the slot that other inventory
                // vouchers use for the warehouse.
                if (_currentVchType == VoucherConstants.PURCHASE_INDENT)
                    PartyName = MasterHelper.masterCode2NameIfExist(dto.L4); // executive code is stored in L4
                else if (_currentVchType == VoucherConstants.STOCK_TRANSFER)
                {
                    // Stock Transfer stores the source warehouse in L2 and the target in L4.
                    Warehouse  = MasterHelper.masterCode2NameIfExist(dto.L2);
                    TargetWarehouse = MasterHelper.masterCode2NameIfExist(dto.L4);
                }
                else
                {
                    PartyName  = MasterHelper.masterCode2NameIfExist(dto.L2);
                    Warehouse  = MasterHelper.masterCode2NameIfExist(dto.L4);
                }
                // I7 holds a tran type number, turned back into combo text for this type.
                TranType  = getTranTypeStrForVch(dto.I7);
            }
            else
            {
                // Accounting types keep the cheque type in I4 and the payment/receipt mode account
                // in L6.
                bool isPDC = (_currentVchType == VoucherConstants.PAYMENT || _currentVchType == VoucherConstants.RECEIPT) && CompSettings.EnablePDC;
                SaleType   = isPDC ? pdcType2Str(dto.I4) : string.Empty;
                PaymtRecptMode = MasterHelper.masterCode2NameIfExist(dto.L6);
            }

            // L5 holds the account group, L6 the item group (inventory only, since accounting uses
            // L6 for the mode), L7 the warehouse group, L8 the unit, L10 the tax category and S5
            // the HSN code.
            ParentGrpForAcc  = MasterHelper.masterCode2NameIfExist(dto.L5);
            if (invVch) ParentGrpForItem = MasterHelper.masterCode2NameIfExist(dto.L6);
            ParentGrpForWA = MasterHelper.masterCode2NameIfExist(dto.L7);
            Unit        = MasterHelper.masterCode2NameIfExist(dto.L8);
            TaxCategory = MasterHelper.masterCode2NameIfExist(dto.L10);
            HSNCode     = dto.S5 ?? string.Empty;

            ImportWoErrorMsg    = dto.B1;
            // B1 is silent import and B4 the zero-quantity option, which is restored only while it
            // is enabled.
            if (IsSkip0QtyItemEnabled) Skip0QtyItem = dto.B4;
        }

        private void stripSeriesPrefixIfPresent()
        {
            // Example: "01|Main" becomes "Main". A name that starts with two digits but has no
            // pipe goes through MasterName2Series; anything else is left alone.
            if (string.IsNullOrEmpty(SeriesName)) return;
            int pipe = SeriesName.IndexOf('|');
            // A pipe that is neither first nor last means there is text on both sides; "|Main" and
            // "Main|" fall through to the digit test.
            if (pipe > 0 && pipe < SeriesName.Length - 1)
                SeriesName = SeriesName.Substring(pipe + 1);
            else if (SeriesName.Length > 2 && char.IsDigit(SeriesName[0]) && char.IsDigit(SeriesName[1]))
                SeriesName = MasterHelper.MasterName2Series(SeriesName);
        }

        /// <summary>
        /// Inverse of mapModifyVchModeToInt; 0 and unknown codes give an empty mode.
        /// </summary>
        private static string mapModifyVchIntToText(int mode)
        {
            switch (mode)
            {
                case 1: return "Vch. No. Only";
                case 2: return "Vch. No.+ Date";
                case 3: return "Vch. No. + Series";
                case 4: return "Vch. No. + Series + Date";
                default: return string.Empty;
            }
        }

        // -----------------------------------------------------------------
        // Build DTO + persist via OtherServicesExt. Returns the import context
        // so the caller can dispatch to the appropriate reader (Excel file vs
        // Google Sheet) without needing to re-marshal validated form state.
        // -----------------------------------------------------------------
        private Controller.DTOs.ImportVchContextDTO setKeyFieldData()
        {
            // Builds and saves the defaults from the form, then returns the context the engine
            // runs on.
            int rid = vchTypeToImportPrid(_currentVchType);
            m_repid = rid;

            int start = parseIntOrZero(StartRow);
            int end   = parseIntOrZero(EndRow);
            int sheet = parseIntOrZero(SheetNo);

            // Example: "Vch. No. + Series" gives 3. The same number is passed to the engine and
            // later picks the duplicate description in promptForOverwrite.
            int modifiedVchOptions = mapModifyVchModeToInt(ModifyVouchers);

            // These slots mirror loadImportVchFromExcelKeyField, so a format reopened later
            // restores what is saved here.
            m_udtGen.I1 = (short)(AddNewVouchers ? 1 : 0);
            m_udtGen.I2 = (short)(ModifyVouchersToggle  ? 1 : 0);
            m_udtGen.I3 = (short)modifiedVchOptions;
            // I4 holds the cheque type; populateMasterCodesIntoUdtGen sets it again for accounting
            // types.
            m_udtGen.I4 = (short)pdcStr2Type(SaleType);
            m_udtGen.I5 = (short)(CreateNewMasters  ? 1 : 0);
            m_udtGen.I6 = (short)parseIntOrZero(NoOfBillSundries);
            m_udtGen.I7 = (short)getTranTypeForVch();
            m_udtGen.I8 = (short)(IsGoogleSheetMode ? 1 : 0);

            // Example: path "C:\v.xlsx", start 2, end 0, sheet 1 gives "C:\v.xlsx", DT_SEP, "2",
            // DT_SEP, "0", DT_SEP, "1". The numbers are written after parsing, so invalid text is
            // saved as 0.
            m_udtGen.S1 = string.Format("{0}{1}{2}{1}{3}{1}{4}",
                                       ExcelFilePath ?? string.Empty, DT_SEP,
                                       start, end, sheet);
            m_udtGen.S2 = buildBSConfigStr();
            m_udtGen.S3 = buildItemFieldConfigStr();
            m_udtGen.S4 = buildAmtConfigStr();
            // A blank HSN code falls back to the stashed one, so it is still saved while
            // CreateNewMasters is off.
            m_udtGen.S5 = string.IsNullOrWhiteSpace(HSNCode) ? (_backupHSNCode ?? string.Empty) : HSNCode;

            // Must run before the save, since it overwrites every L slot with codes resolved from
            // the current names.
            populateMasterCodesIntoUdtGen();

            m_udtGen.B1 = ImportWoErrorMsg;
            m_udtGen.B4 = Skip0QtyItem;

            // Cleared before each save, so save() reports only this attempt's outcome.
            m_keyFieldSaveError = null;
            try
            {
                // A failed save does not stop the import, which continues with the context built
                // below; Save reports it.
                if (!new Controller.Services.OtherServicesExt().SaveImportVchFromExcelKeyField(SelectFormat, rid, m_udtGen, out string saveError))
                    m_keyFieldSaveError = saveError;
            }
            catch (Exception ex) { m_keyFieldSaveError = ex.Message; }

            // --- Construct ImportVchContextDTO; the ImportVchEngine reads straight off this DTO ---
            var ctx = new Controller.DTOs.ImportVchContextDTO
            {
                // Scalar options
                AddVouchers               = AddNewVouchers,
                ModifyVouchers            = ModifyVouchersToggle,
                ModifiedVchOptions        = modifiedVchOptions,
                SilentImport              = ImportWoErrorMsg,
                SkipItemsWithZeroQty      = Skip0QtyItem,
                CreateNewMasters          = CreateNewMasters,

                // Excel / Google Sheet
                FilePath                  = ExcelFilePath ?? string.Empty,
                StartRow                  = start,
                EndRow                    = end,
                SheetNo                   = sheet,
                IsGoogleSheet             = IsGoogleSheetMode,

                // Preset dropdowns
                VchType                   = _currentVchType,
                RepID                     = rid,
                VchSeriesName           = (SeriesName ?? string.Empty).Trim(),
                DefaultAccGroupCode       = 0,
                DefaultItemGroupCode      = 0,
                DefaultMCGroupCode        = 0,
                DefaultUnitCode           = 0,
                DefaultTaxCategoryCode    = 0,
                DefaultPaymtRcptModeAccCode = 0,
                HSNCode                   = HSNCode ?? string.Empty,

                // FID_* configs
                BSConfig                  = buildBSConfigStr(),
                ItemConfig                = buildItemFieldConfigStr(),
                AmtConfig                 = buildAmtConfigStr(),
                BSCount                   = parseIntOrZero(NoOfBillSundries),

                // Tran type is passed by name through DefaultTranTypeStr.
                TranType                  = 0,

                // Master codes are left at zero; the engine resolves the default
                // names below.
                SeriesCode                = 0,
                PartyCode                 = 0,
                SaleOrPurcTypeCode        = 0,
                PdcType                   = 0,
                MCCode                    = 0,
                SPAccCode                 = 0,

                // GST + drcr
                GSTReportBasis            = GSTReportBasis ?? string.Empty,
                ReferencesFor             = ReferencesFor ?? string.Empty,

                // Default name strings the engine resolves via MasterHelper.MasterName2CodeIfExist
                DefaultPartyName          = PartyName ?? string.Empty,
                DefaultMCName             = !string.IsNullOrWhiteSpace(Warehouse) ? Warehouse : (TargetWarehouse ?? string.Empty),
                DefaultSaleOrPurcTypeName = SaleType ?? string.Empty,
                DefaultSPAccName          = SaleAcc ?? string.Empty,
                DefaultTranTypeStr        = TranType ?? string.Empty,
                DefaultPaymtRcptModeName  = PaymtRecptMode ?? string.Empty,
                CompanyDoubleEntry        = CompSettings.DoubleEntry,

                // Master-creation group default (backup-restore of typed value)
                DefaultAccGroupName       = !CommonFnc.BlankStr(ParentGrpForAcc) ? ParentGrpForAcc : (_backupParentGrpForAcc ?? string.Empty),
                DefaultItemGroupName      = !CommonFnc.BlankStr(ParentGrpForItem) ? ParentGrpForItem : (_backupParentGrpForItem ?? string.Empty),
                DefaultMCGroupName        = !CommonFnc.BlankStr(ParentGrpForWA) ? ParentGrpForWA : (_backupParentGrpForWA ?? string.Empty),
                DefaultUnitName           = !CommonFnc.BlankStr(Unit) ? Unit : (_backupUnit ?? string.Empty),
                DefaultTaxCategoryName    = !CommonFnc.BlankStr(TaxCategory) ? TaxCategory : (_backupTaxCategory ?? string.Empty),

                // Item-pick + auto-calc configuration
                PickPriceFromItem         = Price,
                PickTaxRateFromItem       = TaxRate,
                PickCessRateFromItem      = CessRate,
                PickMRPFromItem           = MRP,
                AutoCalcItemAmount        = ItemAmt,
                AutoCalcTaxAmount         = TaxAmt,
                AutoCalcCessAmount        = CessAmount,
            };

            // Text that does not parse, or that parses to DateTime.MinValue, becomes today.
            DateTime? defaultDate = ImportVchDateParser.Parse(Date);
            ctx.DefaultDate = (defaultDate.HasValue && defaultDate.Value > DateTime.MinValue)
                              ? defaultDate.Value : DateTime.Today;

            // Column mapping for Field/BS lookups.
            // ExcelColValue may be empty for unmapped columns so the engine can skip them.
            foreach (var f in _formatFields)
            {
                if (f == null || string.IsNullOrWhiteSpace(f.FldName)) continue;
                var mapping = new Controller.DTOs.FormatFieldMapping
                {
                    FieldName     = f.FldName,
                    ExcelColLetter= f.ExcelColValue ?? string.Empty,
                    FldType       = f.FldType,
                    SrNo          = f.SrNo
                };
                // Routing uses the same FldType codes as loadFormatMappedFields, plus 5 for
                // bill-sundry fields; fields of other types are not passed to the engine.
                if (f.FldType == 2)              ctx.HeaderFields.Add(mapping);   // Header
                else if (f.FldType == 3 ||
                         f.FldType == 10)         ctx.BodyFields.Add(mapping);    // Body
                else if (f.FldType == 5)          ctx.BSFields.Add(mapping);     // Bill Sundry mapped field
            }

            // When the format maps no bill-sundry fields, supply the bill sundries
            // typed on the form.
            if (ctx.BSFields.Count == 0 && BillSundriesRows != null && BillSundriesRows.Count > 0)
            {
                // i counts every row, including skipped ones, so it stays equal to each row's
                // Index.
                int i = 0;
                foreach (var r in BillSundriesRows)
                {
                    i++;
                    // Rows with blank names are not sent, although their number is still used up.
                    if (r == null || CommonFnc.BlankStr(r.BSName)) continue;
                    ctx.PredefinedBSList.Add(new Controller.DTOs.PredefinedBSEntry
                    {
                        BSName    = r.BSName.Trim(),
                        Basis     = r.Basis ?? string.Empty,
                        AmtColLetter= (r.Col ?? string.Empty).Trim()
                    });
                    // Also contribute a BS_N_AMOUNT header column so the engine can set-column-map the BS amount field.
                    if (!CommonFnc.BlankStr(r.Col))
                    {
                        // Example: row 3 named "Freight" with column "F" adds header field
                        // "BS3_AMOUNT" on column F with SrNo 9003.
                        ctx.HeaderFields.Add(new Controller.DTOs.FormatFieldMapping
                        {
                            FieldName      = "BS" + i + "_AMOUNT",
                            ExcelColLetter = r.Col.Trim(),
                            FldType        = 2,   // Header
                            SrNo           = 9000 + i
                        });
                    }
                }
            }

            // actionOnImportFromExcel keeps this context in _pendingImportContext for the engine
            // run; save() calls this method only to store the defaults.
            return ctx;
        }

        // -----------------------------------------------------------------
        // p_IE string builders / readers
        // -----------------------------------------------------------------

        /// <summary>
        /// "PDC" → 1, anything else → 0.
        /// </summary>
        private static int pdcStr2Type(string s)
            => string.IsNullOrWhiteSpace(s) ? 0
                : (string.Equals(s.Trim(), "PDC", StringComparison.OrdinalIgnoreCase) ? 1 : 0);

        /// <summary>
        /// Any value other than 1 reads back as "Regular", including 0.
        /// </summary>
        private static string pdcType2Str(int t)
            => t == 1 ? "PDC" : "Regular";

        /// <summary>
        /// Combo string → TranType int via the CommonFnc reverse-lookup functions.
        /// </summary>
        private int getTranTypeForVch()
        {
            // Converts the combo text back to a tran type number with the converter for the type's
            // family; other types store 0.
            string s = (TranType ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(s)) return 0;
            if (_currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT)
                return CommonFnc.mimrTranStr2Type(s);
            if (_currentVchType == VoucherConstants.SALE || _currentVchType == VoucherConstants.PURCHASE || _currentVchType == VoucherConstants.SALE_RETURN || _currentVchType == VoucherConstants.PURCHASE_RETURN)
                return CommonFnc.spsrprTranStr2Type(s);
            // Remaining voucher types have no tran type.
            return 0;
        }

        /// <summary>Reverse of getTranTypeForVch — int → combo string for the dialog UI restore path.</summary>
        private string getTranTypeStrForVch(int t)
        {
            // 0 means no tran type was saved, giving an empty combo.
            if (t == 0) return string.Empty;
            if (_currentVchType == VoucherConstants.MATERIAL_ISSUE || _currentVchType == VoucherConstants.MATERIAL_RECEIPT)
                return CommonFnc.mimrTranType2Str(t, _currentVchType);
            if (_currentVchType == VoucherConstants.SALE || _currentVchType == VoucherConstants.PURCHASE || _currentVchType == VoucherConstants.SALE_RETURN || _currentVchType == VoucherConstants.PURCHASE_RETURN)
                return CommonFnc.spsrprTranType2Str(t);
            return string.Empty;   // Types that don't use the TranType combo
        }

        /// <summary>
        /// Keep m_udtGen.L1..L10 synchronized with the user's text-typed master name
        /// selections, converting each name to its master code.
        /// </summary>
        private void populateMasterCodesIntoUdtGen()
        {
            // Zero out all master-fld ints so a re-save with empty combos doesn't
            // persist a stale code from the prior session.
            m_udtGen.L1 = m_udtGen.L2 = m_udtGen.L3 = m_udtGen.L4 = m_udtGen.L5
                            = m_udtGen.L6 = m_udtGen.L7 = m_udtGen.L8 = m_udtGen.L9 = m_udtGen.L10 = 0;

            // Series
            if (!string.IsNullOrWhiteSpace(SeriesName))
            {
                // Series names are converted to their master name before the lookup, with master
                // type 21.
                string mname = MasterHelper.series2MasterName(_currentVchType, SeriesName.Trim());
                m_udtGen.L1 = MasterHelper.MasterName2CodeIfExist(mname, 21 /* Voucher series */);
            }

            bool invVch = CommonFnc.invVch(_currentVchType);

            if (invVch)
            {
                if (!string.IsNullOrWhiteSpace(SaleType))
                {
                    // Same sales/purchase choice as refreshSaleAccEnableFromSaleTypeMaster.
                    int mstType  = (_currentVchType == VoucherConstants.PURCHASE || _currentVchType == VoucherConstants.PURCHASE_RETURN || _currentVchType == VoucherConstants.PURCHASE_ORDER
                                    || _currentVchType == VoucherConstants.PURCHASE_QUOTATION || (_currentVchType == VoucherConstants.MATERIAL_RECEIPT && CompSettings.EnableChallan))
                                     ? 14 /* Purchase */ : 13 /* Sales */;
                    m_udtGen.L3 = MasterHelper.MasterName2CodeIfExist(SaleType.Trim(), mstType);
                }
                if (!string.IsNullOrWhiteSpace(SaleAcc))
                {
                    // The account and the party use the ledger master type 2; the executive uses
                    // 33 and the warehouses 11.
                    m_udtGen.L9 = MasterHelper.MasterName2CodeIfExist(SaleAcc.Trim(), 2 /* "Ledger" */);
                }
                if (_currentVchType == VoucherConstants.PURCHASE_INDENT)
                {
                    // Executive picker: L4 = executive code.
                    if (!string.IsNullOrWhiteSpace(PartyName))
                        m_udtGen.L4 = MasterHelper.MasterName2CodeIfExist(PartyName.Trim(), 33 /* Executive */);
                }
                else if (_currentVchType == VoucherConstants.STOCK_TRANSFER)
                {
                    if (!string.IsNullOrWhiteSpace(Warehouse))
                        m_udtGen.L2 = MasterHelper.MasterName2CodeIfExist(Warehouse.Trim(), 11 /* WH */);
                    if (!string.IsNullOrWhiteSpace(TargetWarehouse))
                        m_udtGen.L4 = MasterHelper.MasterName2CodeIfExist(TargetWarehouse.Trim(), 11 /* WH */);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(PartyName))
                        m_udtGen.L2 = MasterHelper.MasterName2CodeIfExist(PartyName.Trim(), 2 /* "Ledger" */);
                    if (!string.IsNullOrWhiteSpace(Warehouse))
                        m_udtGen.L4 = MasterHelper.MasterName2CodeIfExist(Warehouse.Trim(), 11 /* WH */);
                }
            }
            else
            {
                // Payment / Receipt - SaleType combo is routed to the .I4 slot; no L3 here.
                m_udtGen.I4 = (short)pdcStr2Type(SaleType);
                // Accounting types store the mode account in L6; their party and warehouse fields
                // are not saved.
                if (!string.IsNullOrWhiteSpace(PaymtRecptMode))
                    m_udtGen.L6 = MasterHelper.MasterName2CodeIfExist(PaymtRecptMode.Trim(), 2 /* "Ledger" */);
            }

            // Group / WH Group / Unit / TaxCat
            string accGrpStr  = !string.IsNullOrWhiteSpace(ParentGrpForAcc)  ? ParentGrpForAcc  : _backupParentGrpForAcc;
            // Each default falls back to its stash when the visible field is blank, so the
            // defaults are saved even while CreateNewMasters is off.
            string itemGrpStr = !string.IsNullOrWhiteSpace(ParentGrpForItem) ? ParentGrpForItem : _backupParentGrpForItem;
            string whGrpStr   = !string.IsNullOrWhiteSpace(ParentGrpForWA)   ? ParentGrpForWA   : _backupParentGrpForWA;
            string unitStr    = !string.IsNullOrWhiteSpace(Unit)             ? Unit             : _backupUnit;
            string tcStr      = !string.IsNullOrWhiteSpace(TaxCategory)      ? TaxCategory      : _backupTaxCategory;

            // Names are only resolved to codes here; nothing is created.
            if (!string.IsNullOrWhiteSpace(accGrpStr))  m_udtGen.L5  = MasterHelper.MasterName2CodeIfExist(accGrpStr.Trim(),  1 /* Account Group */);
            // Item group is saved only for inventory types, since accounting types use L6 for the
            // mode.
            if (invVch && !string.IsNullOrWhiteSpace(itemGrpStr)) m_udtGen.L6 = MasterHelper.MasterName2CodeIfExist(itemGrpStr.Trim(), 5 /* Item Group */);
            if (!string.IsNullOrWhiteSpace(whGrpStr))   m_udtGen.L7  = MasterHelper.MasterName2CodeIfExist(whGrpStr.Trim(),   10 /* Warehouse Group */);
            if (!string.IsNullOrWhiteSpace(unitStr))    m_udtGen.L8  = MasterHelper.MasterName2CodeIfExist(unitStr.Trim(),    8 /* Item Unit */);
            if (!string.IsNullOrWhiteSpace(tcStr))      m_udtGen.L10 = MasterHelper.MasterName2CodeIfExist(tcStr.Trim(),      25 /* Tax Category */);
        }

        private string buildBSConfigStr()
        {
            // Each row becomes one record of three fields: FID_BS_CODE with the bill-sundry master
            // code, FID_BS_PERCENTAGE with the basis text and FID_BS_AMT_COL with the column
            // letter.
            if (BillSundriesRows == null || BillSundriesRows.Count == 0) return string.Empty;
            var sb = new System.Text.StringBuilder();
            foreach (var r in BillSundriesRows)
            {
                if (r == null) continue;
                // A blank name is saved as code 0, which readBSConfigStr reads back as an empty
                // name.
                int code = string.IsNullOrWhiteSpace(r.BSName)
                           ? 0
                           : MasterHelper.MasterName2CodeIfExist(r.BSName.Trim(), 9 /* Bill Sundrys master */);
                // Each field is written as id, VAL_SEP, value and ended by FLD_SEP; the last field
                // ends with REC_SEP instead, closing the record.
                sb.Append(FID_BS_CODE).Append(VAL_SEP).Append(code).Append(FLD_SEP);
                sb.Append(FID_BS_PERCENTAGE).Append(VAL_SEP).Append(r.Basis ?? string.Empty).Append(FLD_SEP);
                sb.Append(FID_BS_AMT_COL).Append(VAL_SEP).Append(r.Col ?? string.Empty).Append(REC_SEP);
            }
            return sb.ToString();
        }

        private void readBSConfigStr(string payload)
        {
            // All three collections are cleared even for an empty payload, so a format with no
            // stored bill sundries shows none.
            BillSundriesRows.Clear();
            Column1Rows.Clear();
            Column2Rows.Clear();
            if (string.IsNullOrEmpty(payload)) return;

            // Records are split on REC_SEP; the empty piece after the last separator is skipped.
            string[] recs = payload.Split(REC_SEP);
            int idx = 0;
            foreach (var rec in recs)
            {
                if (string.IsNullOrEmpty(rec)) continue;
                // At most MAX_BILL_SUNDRIES records are read, counting empty ones.
                if (idx >= MAX_BILL_SUNDRIES) break;

                string bsName = string.Empty, basis = string.Empty, col = string.Empty;
                foreach (var kv in rec.Split(FLD_SEP))
                {
                    if (string.IsNullOrEmpty(kv)) continue;
                    var p = kv.Split(VAL_SEP);
                    if (p.Length < 2) continue;
                    // Unknown field ids are ignored.
                    switch (p[0])
                    {
                        case FID_BS_CODE:
                            int code = 0;
                            int.TryParse(p[1].Trim(), out code);
                            // A code of 0, a negative code or unparseable text gives an empty
                            // name.
                            bsName = code <= 0 ? string.Empty : MasterHelper.masterCode2NameIfExist(code);
                            break;
                        case FID_BS_PERCENTAGE:     basis = p[1]; break;
                        case FID_BS_AMT_COL:     col   = p[1]; break;
                    }
                }
                // A record with nothing in it still uses up one of the ten slots but adds no row.
                if (string.IsNullOrWhiteSpace(bsName) && string.IsNullOrWhiteSpace(basis) && string.IsNullOrWhiteSpace(col))
                {
                    idx++;
                    continue;
                }
                // Rows are renumbered from 1 in load order.
                var row = new BillSundryRow(BillSundriesRows.Count + 1, bsName, basis, col);
                BillSundriesRows.Add(row);
                // Same split as updateBillSundriesRows: the first five rows in column 1, the rest
                // in column 2.
                if (BillSundriesRows.Count <= 5) Column1Rows.Add(row); else Column2Rows.Add(row);
                idx++;
            }
            IsColumn2Visible = BillSundriesRows.Count > 5;
        }

        private string buildItemFieldConfigStr()
        {
            // Order must match readItemDataStr's positions 0–3.
            bool[] vals = { Price, TaxRate, CessRate, MRP };
            string[] caps = { "Price", "Tax Rate", "Cess Rate", "MRP" };
            return buildToggleConfig(FID_PICK_ITEM_DATA, FID_PICK_ITEM_DATA_V, caps, vals);
        }

        private string buildAmtConfigStr()
        {
            // Order must match readItemDataStr's positions 0–2.
            bool[] vals = { ItemAmt, TaxAmt, CessAmount };
            string[] caps = { "Item Amount", "Tax Amount", "Cess Amount" };
            return buildToggleConfig(FID_AUTO_CALC, FID_AUTO_CALC_V, caps, vals);
        }

        /// <summary>
        /// Example record for Price on: "004", VAL_SEP, "Price", FLD_SEP, "005", VAL_SEP, "1",
        /// REC_SEP. readItemDataStr ignores the caption field.
        /// </summary>
        private string buildToggleConfig(string fidCap, string fidVal, string[] caps, bool[] vals)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < vals.Length; i++)
            {
                sb.Append(fidCap).Append(VAL_SEP).Append(caps[i]).Append(FLD_SEP);
                sb.Append(fidVal).Append(VAL_SEP).Append(vals[i] ? 1 : 0).Append(REC_SEP);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Values are restored by position, not by caption; p_PickFromItem says which set of
        /// toggles the positions refer to.
        /// </summary>
        private void readItemDataStr(string payload, bool p_PickFromItem)
        {
            if (string.IsNullOrEmpty(payload)) return;
            string[] recs = payload.Split(REC_SEP);
            int idx = 0;
            foreach (var rec in recs)
            {
                if (string.IsNullOrEmpty(rec)) continue;
                bool? val = null;
                foreach (var kv in rec.Split(FLD_SEP))
                {
                    if (string.IsNullOrEmpty(kv)) continue;
                    var p = kv.Split(VAL_SEP);
                    if (p.Length < 2) continue;
                    // Either value id is accepted for both toggle sets, and only "1" means on.
                    if (p[0] == FID_PICK_ITEM_DATA_V || p[0] == FID_AUTO_CALC_V)
                        val = p[1].Trim() == "1";
                }
                // A record with no value still advances the position, so later values keep their
                // places.
                if (val == null) { idx++; continue; }
                if (p_PickFromItem)
                {
                    // Positions past the known toggles are ignored.
                    switch (idx)
                    {
                        case 0: Price = val.Value; break;
                        case 1: TaxRate = val.Value; break;
                        case 2: CessRate = val.Value; break;
                        case 3: MRP = val.Value; break;
                    }
                }
                else
                {
                    switch (idx)
                    {
                        case 0: ItemAmt = val.Value; break;
                        case 1: TaxAmt = val.Value; break;
                        case 2: CessAmount = val.Value; break;
                    }
                }
                idx++;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match after trimming; unknown text gives 0.
        /// </summary>
        private static int mapModifyVchModeToInt(string mode)
        {
            if (string.IsNullOrWhiteSpace(mode)) return 0;
            switch (mode.Trim())
            {
                case "Vch. No. Only":            return 1;
                case "Vch. No.+ Date":           return 2;
                case "Vch. No. + Series":        return 3;
                case "Vch. No. + Series + Date": return 4;
                default:                         return 0;
            }
        }

        // -----------------------------------------------------------------
        // Voucher Numbering guard initialisation
        // -----------------------------------------------------------------
        /// <summary>
        /// Returns true when the import may proceed: either no affected series uses
        /// Automatic / Not Required numbering, or the user agreed to switch those
        /// series to Manual numbering for the import.
        /// </summary>
        private bool checkVoucherTypeAndSeriesForManualNumbering(bool seriesAsKey)
        {
            // Gate to VCH/BILL_NO mapping presence.
            if (!_formatMappedHeaderFields.Contains("VCH/BILL_NO")) return true;

            // Only Automatic (1) and Not Required (3) numbering are switched;
            // setVchNumberingAsManual sets Manual as 2.
            const int NUMBERING_AUTOMATIC = 1;
            const int NUMBERING_NOT_REQUIRED = 3;
            // Each entry keeps the series name, its master code and its current numbering type;
            // the code and the type are passed to setVchNumberingAsManual.
            var offending = new List<(string Name, int Code, int OrigType)>();
            // Without a registered repository the check is skipped and the import proceeds.
            IVoucherNumberingRepository repo = ServiceRegistry.Resolve<IVoucherNumberingRepository>();
            if (repo == null) return true;

            // seriesAsKey is true when the series comes from the form (required and not mapped),
            // and then only that series is checked.
            if (seriesAsKey)
            {
                string srName = (SeriesName ?? string.Empty).Trim();
                if (string.IsNullOrWhiteSpace(srName)) return true;
                int code = MasterHelper.MasterName2CodeIfExist(
                    MasterHelper.series2MasterName(_currentVchType, srName),
                    21 /* SourceMaster.VchSeriesMast */);
                // An unknown series lets the import proceed; validateData has already checked it.
                if (code <= 0) return true;
                int origType;
                try { origType = repo.GetVchNumberingType(code); } catch { origType = 0; }
                // A numbering type that cannot be read counts as 0 and is not flagged.
                if (origType == NUMBERING_AUTOMATIC || origType == NUMBERING_NOT_REQUIRED)
                    offending.Add((srName, code, origType));
            }
            else
            {
                // No series on the form, fall back to all series for the vch type.
                var allSeries = new System.Collections.Generic.List<Controller.DTOs.VchSeriesIDDTO>();
                // When the series comes from the sheet, every series of the voucher type is
                // checked.
                try { allSeries = new Controller.Services.MasterService().loadAllVchSeries(false, _currentVchType); }
                catch { }
                foreach (var vs in allSeries)
                {
                    string srName = vs?.SeriesName;
                    if (string.IsNullOrWhiteSpace(srName)) continue;
                    int code = MasterHelper.MasterName2CodeIfExist(
                        MasterHelper.series2MasterName(_currentVchType, srName),
                        MasterConstants.SERIES_MAST);
                    if (code <= 0) continue;
                    int origType;
                    try { origType = repo.GetVchNumberingType(code); } catch { origType = 0; }
                    if (origType == NUMBERING_AUTOMATIC || origType == NUMBERING_NOT_REQUIRED)
                        offending.Add((srName, code, origType));
                }
            }

            // Nothing needs switching, so the import proceeds.
            if (offending.Count == 0) return true;

            // Declining stops the import; accepting switches each flagged series to manual
            // numbering.
            bool proceed = PopupService.Instance.AskYesNo(
                "Vouchers can not be imported if voucher numbering is Automatic or Not Required. Set voucher numbering to Manual.",
                "Invalid Data !");
            if (!proceed) return false;

            // Each switched series is recorded in m_SeriesBuf with its original type.
            foreach (var item in offending)
                setVchNumberingAsManual(item.Code, item.OrigType);
            return true;
        }

        private void setVchNumberingAsManual(int seriesCode, int origType)
        {
            // Switches one series to manual numbering through VoucherNumberingService and
            // remembers its original type; failures are swallowed.
            if (seriesCode <= 0) return;
            // NumberingType 2 = Manual
            const int MANUAL = 2;
            IVoucherNumberingRepository repo = ServiceRegistry.Resolve<IVoucherNumberingRepository>();
            if (repo == null) return;
            try
            {
                var dto = repo.load(seriesCode);
                if (dto == null) return;
                // Only the first original type is kept, so switching the same series twice still
                // restores the policy it had before the first switch.
                if (!m_SeriesBuf.ContainsKey(seriesCode))
                    m_SeriesBuf[seriesCode] = origType;
                dto.NumberingType = MANUAL;
                string msg = string.Empty;
                // msg receives any message from modify; it is not read here.
                new Controller.Services.VoucherNumberingService().modify(dto, ref msg);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Restores every voucher numbering row earlier mutated by
        /// setVchNumberingAsManual() back to the value captured
        /// in m_SeriesBuf. Called from quitRec / enableControl
        /// so the series' original numbering policy is re-applied.
        /// </summary>
        private void restoreNumberingTypes()
        {
            // Nothing was switched, so there is nothing to restore.
            if (m_SeriesBuf.Count == 0) return;
            IVoucherNumberingRepository repo = ServiceRegistry.Resolve<IVoucherNumberingRepository>();
            if (repo == null) return;

            var svc = new Controller.Services.VoucherNumberingService();
            // Each row is reloaded and given back its original type; a failure on one row does not
            // stop the others.
            foreach (var kvp in m_SeriesBuf)
            {
                try
                {
                    var dto = repo.load(kvp.Key);
                    if (dto == null) continue;
                    dto.NumberingType = kvp.Value;
                    string msg = string.Empty;
                    svc.modify(dto, ref msg);
                }
                catch (Exception) { }
            }
            // Cleared even when some restores failed, so a later call does not retry them.
            m_SeriesBuf.Clear();
        }

        // -----------------------------------------------------------------
        // User rights enforcement before import: deny import if the import path
        // would create a master the current user lacks rights for.
        // -----------------------------------------------------------------
        /// <summary>
        /// Only a super user may create or modify masters during import.
        /// </summary>
        private bool checkMasterCreationOrModificationRights(int masterType, string context, bool create, bool modify)
        {
            try
            {
                // A profile marked SuperUser passes; a missing profile or any other user gets the
                // rights message and is refused.
                var profile = ServiceRegistry.Resolve<BusyUserProfileDTO>();
                if (profile != null && profile.SuperUser) return true;
            }
            catch { return true; }

            PopupService.Instance.FieldInvalidMsg(
                "You do not have rights to create or modify masters for " + context + ".",
                "Insufficient Rights !");
            return false;
        }

        /// <summary>
        /// Import button: when new masters may be created, checks the user's rights for
        /// accounts, warehouses and items before starting the import.
        /// </summary>
        private void cmdImport_Click(object obj)
        {
            // Rights are only checked when masters may be created.
            if (CreateNewMasters)
            {
                // Account rights are checked when the format maps header PARTY_NAME or body
                // ACC_NAME.
                if ((_formatMappedHeaderFields.Contains("PARTY_NAME") || _formatMappedBodyFields.Contains("ACC_NAME"))
                    && !checkMasterCreationOrModificationRights(MasterConstants.ACC_MAST, "import vouchers", true, false))
                    return;
                // Warehouse rights are checked when the format maps header MC_NAME.
                if (_formatMappedHeaderFields.Contains("MC_NAME")
                    && !checkMasterCreationOrModificationRights(MasterConstants.MC_MAST, "import vouchers", true, false))
                    return;
                // Every inventory type checks item rights, whatever the format maps.
                if (CommonFnc.invVch(_currentVchType)
                    && !checkMasterCreationOrModificationRights(MasterConstants.ITEM_MAST, "import vouchers", true, false))
                    return;
            }
            // Reached when master creation is off or every rights check passed.
            actionOnImportFromExcel();
        }

        /// <summary>
        /// Validates the form, asks for confirmation, guards voucher numbering and
        /// starts the import from Excel or Google Sheet.
        /// </summary>
        private void actionOnImportFromExcel()
        {
            // The status text is cleared on each early exit below.
            ImportStatus = "Validating…";

            // UI-level data gate BEFORE the busy lock.
            if (!validateData())
            { ImportStatus = string.Empty; return; }

            // A format with no column letters mapped cannot be read, so the import stops before
            // asking the user.
            if (getMaxCol() <= 0)
            {
                m_ConfigNotFound = true;
                PopupService.Instance.FieldInvalidMsg(
                    "Vouchers could not be imported because no columns have been configured.",
                    "No Columns Defined !");
                ImportStatus = string.Empty;
                return;
            }
            m_ConfigNotFound = false;

            ImportStatus = "Awaiting confirmation…";
            if (!PopupService.Instance.AskYesNo("Import process is going to start. Do you wish to continue ?",
                                                "Start Data Import !"))
            { ImportStatus = string.Empty; return; }

            // Checked only after the confirmation.
            if (!AddNewVouchers && !ModifyVouchersToggle)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Please select at least one Mode 'Add New Vouchers' or 'Modify Existing Vouchers'",
                    "Invalid Data !");
                ImportStatus = string.Empty;
                return;
            }

            // True when the series comes from the form rather than the sheet, which narrows the
            // numbering check to that one series.
            bool magGetPartNameOrAliasBy_SrNo = _requiredKeyFields.Contains("VCH_SERIES")
                                             && !_formatMappedHeaderFields.Contains("VCH_SERIES");
            if (!checkVoucherTypeAndSeriesForManualNumbering(magGetPartNameOrAliasBy_SrNo))
            { ImportStatus = string.Empty; return; }

            // Sets m_Processing, so quitRec refuses to close until enableControl clears it.
            disableControl(excludeFormatField: true);
            // From here on, the busy state must be undone either by the finally block below or by
            // runEngineAsync's continuation.
            ImportInProgress = true;
            bool importStarted = false;
            try
            {
                // Also saves the defaults onto the format, even if the bill-reference check below
                // then stops the import.
                _pendingImportContext = setKeyFieldData();

                // One-time per-rep field-meta catalog of the import repository so
                // the per-row read avoids a fresh DB round-trip each row.
                ImportVchFieldCatalog.PrewarmFieldMeta(_pendingImportContext?.RepID ?? 0);

                // Tested after saving, so the conflict is reported only once the defaults are
                // stored.
                if (!m_IfValidBillRef)
                {
                    surfaceBillRefConflictMessage();
                    ImportStatus = string.Empty;
                    return;
                }

                ImportStatus = "Importing vouchers…";
                // Exactly one dispatch branch runs. If neither mode matches, importStarted stays
                // false and the finally block restores the form.
                if (IsExcelMode)
                {
                    importVchFromExcel();
                    importStarted = true;       // dispatched the busy Task; finally block skipped
                    return;
                }
                if (IsGoogleSheetMode)
                {
                    importVchFromGoogleSheet();
                    importStarted = true;
                }
            }
            finally
            {
                // The finally block runs even after the return above; importStarted tells it
                // whether runEngineAsync's continuation now owns the cleanup.
                if (!importStarted)
                {
                    // Covers configuration-validation failures + any pre-runEngineAsync exception.
                    // The async stack resets the flag in its own finally once the Task completes.
                    ImportInProgress = false;
                    enableControl();
                }
            }
        }

        private void importVchFromExcel()
        {
            // Both sources run the same engine call; the context's IsGoogleSheet and FilePath tell
            // the engine what to read.
            runEngineAsync(eng => eng.Run(_pendingImportContext));
        }

        private void importVchFromGoogleSheet()
        {
            // Same call as importVchFromExcel.
            runEngineAsync(eng => eng.Run(_pendingImportContext));
        }

        /// <summary>
        /// Shared async dispatcher for Excel / Google Sheet imports.
        /// ImportVchEngine.Run is a synchronous blocking call;
        /// offload it to Task.Run so the UI stays responsive, then marshal status
        /// text and the result handling back to the UI thread via Dispatcher.
        /// </summary>
        private void runEngineAsync(Func<Controller.Services.ImportVchEngine, Controller.DTOs.ImportVchResultDTO> engineCall)
        {
            // Captured on the UI thread, so callbacks from the worker can reach the view model's
            // properties and popups.
            var dispatcher = Application.Current.Dispatcher;
            // Status updates go through BeginInvoke and do not wait. The overwrite and error
            // prompts use Invoke, which blocks the worker until the user answers.
            var engine = new Controller.Services.ImportVchEngine(
                msg => dispatcher.BeginInvoke(new Action(() => ImportStatus = msg)),
                null,   // default source reader
                p => dispatcher.Invoke(new Func<Controller.Services.OverwriteChoice>(() => promptForOverwrite(p))),
                p => dispatcher.Invoke(new Func<Controller.Services.ErrorChoice>(() => promptForRowError(p)))
            );
            // Taken while still on the UI thread, so the continuation below runs there too.
            var uiScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
            System.Threading.Tasks.Task.Run(() => engineCall(engine))
                .ContinueWith(t =>
                {
                    try
                    {
                        // An exception thrown by the engine shows its innermost message; otherwise
                        // the result is reported.
                        if (t.IsFaulted)
                        {
                            var ex = t.Exception?.GetBaseException();
                            PopupService.Instance.ShowError("Import Failed",
                                ex?.Message ?? "An unexpected error occurred during import.");
                        }
                        else handleImportResult(t.Result);
                    }
                    finally
                    {
                        // Runs after either outcome, clearing the busy state and restoring any
                        // numbering switched for this import.
                        ImportInProgress = false;
                        enableControl();
                    }
                }, uiScheduler); // <-- handleImportResult always lands on the UI thread; the finally restores form state.
        }

        public bool quitRec()
        {
            // Refuses to close while an import is running.
            if (m_Processing)
            {
                PopupService.Instance.ShowError("Can not Quit !", "Please wait while data is being Imported.");
                return false;
            }
            // Puts back any numbering types still switched to manual before the dialog goes away.
            restoreNumberingTypes();
            return true;
        }

        /// <summary>
        /// Flags the dialog busy while an import runs.
        /// </summary>
        private void disableControl(bool excludeFormatField)
        {
            // Only the busy flag is set; the controls follow IsFormEnabled and the command
            // predicates.
            m_Processing = true;    // Flag the dialog busy in import
        }

        /// <summary>Clears the busy flag after an import.</summary>
        private void enableControl()
        {
            // Restoring numbering here means each import puts switched series back as soon as it
            // finishes.
            m_Processing = false;
            // Restore the voucher numbering rows that were switched to manual
            // numbering for the import.
            restoreNumberingTypes();
        }

        /// <summary>
        /// Set by actionOnImportFromExcel just before dispatch and read by the engine call on the
        /// worker thread.
        /// </summary>
        private Controller.DTOs.ImportVchContextDTO _pendingImportContext;

        // -----------------------------------------------------------------
        // Bill Reference auto-create-conflict message.
        // Surfaces the conflict detected by loadFormatMappedFields when any of
        // the four conflicting header fields were mapped while
        // AutoCreatePartyRefInSalesVch / AutoCreatePartyRefInPurcVch is on.
        // -----------------------------------------------------------------
        private void surfaceBillRefConflictMessage()
        {
            string field;
            // Only the first set flag is reported, in the order number, amount, due date, group.
            if (m_BillRefNoExists)       field = "BILL_REF_NO";
            else if (m_BillRefAmtExists)  field = "BILL_REF_AMOUNT";
            else if (m_BillRefDueDateExists)   field = "BILL_REF_DUE_DATE";
            else if (m_BillRefGrpExists)       field = "BILL_REF_GROUP";
            else return;

            PopupService.Instance.ShowError("Import Voucher From Excel",
                "'Automatic Bill Reference' is enabled in configuration. You cannot import the same through field '" + field + "'.");
        }

        /// <summary>
        /// Builds the status string, the success popup and the conditional
        /// error-log prompt from the import result.
        /// </summary>
        private void handleImportResult(Controller.DTOs.ImportVchResultDTO result)
        {
            // The import-aborted status replaces any progress text, and no success or log prompt
            // follows.
            if (!string.IsNullOrEmpty(result.FatalError))
            {
                ImportStatus = "Import aborted: " + result.FatalError;
                PopupService.Instance.ShowError("Import Failed",
                    "The import could not start.\n\n" + result.FatalError);
                return;
            }

            // IsClean chooses between a rows-read summary and a rows-failed summary.
            ImportStatus = result.IsClean
                ? string.Format("Imported {0} voucher(s) from {1} row(s).",
                                result.VouchersAdded, result.RowsRead)
                : string.Format("Imported {0} voucher(s); {1} row(s) failed.",
                                result.VouchersAdded, result.RowsFailed);

            // The success message branches on which "mode" the user had selected:
            // - Modify-only: "N Voucher(s) modified successfully."
            // - Add-only: "N Voucher(s) imported successfully."
            // - Both: "... imported successfully and ... modified successfully."
            bool modifyOnly = ModifyVouchersToggle && !AddNewVouchers;
            string successMsg = null;
            // Example: modify-only with 3 overwritten gives "'3' Vouchers modified successfully.";
            // 2 added and none overwritten gives "'2' Vouchers imported successfully."; 2 added
            // and 1 overwritten joins both parts with "and".
            if (modifyOnly && result.VouchersOverwritten != 0)
            {
                successMsg = string.Format("'{0}' Voucher", result.VouchersOverwritten) + (result.VouchersOverwritten > 1 ? "s" : "") + " modified successfully.";
            }
            else if (result.VouchersOverwritten == 0 && result.VouchersAdded != 0)
            {
                successMsg = string.Format("'{0}' Voucher", result.VouchersAdded) + (result.VouchersAdded > 1 ? "s" : "") + " imported successfully.";
            }
            else if (result.VouchersAdded == 0 && result.VouchersOverwritten != 0)
            {
                successMsg = string.Format("'{0}' Voucher", result.VouchersOverwritten) + (result.VouchersOverwritten > 1 ? "s" : "") + " modified successfully.";
            }
            else if (result.VouchersAdded != 0 && result.VouchersOverwritten != 0)
            {
                successMsg = string.Format("'{0}' voucher", result.VouchersAdded) + (result.VouchersAdded > 1 ? "s" : "") + " imported successfully"
                           + " and '" + string.Format("{0}' voucher", result.VouchersOverwritten) + (result.VouchersOverwritten > 1 ? "s" : "") + " modified successfully.";
            }

            // After the success info dialog dismisses, prompt to view the error
            // file. Open it in Notepad only on YES.
            Action errorLogAction = () =>
            {
                // Offered only when some rows failed and an error log path exists.
                if (result.RowsFailed > 0 && !string.IsNullOrEmpty(result.ErrorLogPath)
                    && PopupService.Instance.AskYesNo(
                           "Some errors have been encountered during import process. Would you like to view the error file ?",
                           "Show Errors !"))
                {
                    // Opens the log with notepad.exe; if that fails, the error is shown together
                    // with the path.
                    try { Process.Start("notepad.exe", result.ErrorLogPath); }
                    catch (Exception ex)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                            "Could not open the error log file:\n" + result.ErrorLogPath + "\n\n" + ex.Message,
                            "Show Errors !");
                    }
                }
            };

            // Nothing imported and no failed rows: name the likely cause instead of
            // a misleading "Imported 0 voucher(s)" line.
            if (successMsg == null && result.RowsFailed == 0)
            {
                // Example: 0 rows read points at the sheet number, start row and mapping; 12 rows
                // read reports that no voucher could be built from them.
                string diag = result.RowsRead == 0
                    ? "No rows were read from the sheet. Check the Sheet No., Start Row and the column mapping in the selected format."
                    : string.Format("{0} row(s) were read but no voucher could be built from them.", result.RowsRead);
                ImportStatus = "No vouchers were imported.";
                PopupService.Instance.FieldInvalidMsg(
                    "No vouchers were imported." + "\n\n" + diag,
                    "Nothing Imported !");
                return;
            }

            // With a success message, the log prompt waits until the info dialog closes; otherwise
            // it is offered at once.
            if (!string.IsNullOrEmpty(successMsg))
                PopupService.Instance.ShowInfo("Vouchers Import!", successMsg, errorLogAction);
            else
                errorLogAction();   // No success message, prompt straight away.
        }

        /// <summary>
        /// Blocking sub-dialog shown on each duplicate voucher.
        /// </summary>
        private Controller.Services.OverwriteChoice promptForOverwrite(Controller.Services.OverwritePromptContext p)
        {
            string description;
            // Mirrors the ModifiedVchOptions codes: 1 shows the number only, 2 adds the date, 3
            // adds the series, and any other value shows all three.
            switch (p.ModifiedVchOptions)
            {
                case 1:  description = "Vch No: " + p.VchNo; break;
                case 2:  description = string.Format("Vch No: {0} ; Dated {1:dd-MM-yyyy}", p.VchNo, p.VchDate); break;
                case 3:  description = "Vch No: " + p.VchNo + "; VchSeriesName: " + p.VchSeriesName; break;
                default: description = string.Format("Vch No: {0} ; Dated {1:dd-MM-yyyy} ; VchSeriesName: {2}", p.VchNo, p.VchDate, p.VchSeriesName); break;
            }
            // The row number comes from the engine's prompt context, so the user can find the
            // duplicate in the sheet.
            string question = string.Format("Vchtype : {0} ; {1} already exist at Row No. '{2}'. ",
                                            p.VchTypeName, description, p.RowNo)
                              + "What would you like to do?";

            // Three-button inline popup: Overwrite / Skip / Skip All Remaining.
            int sel = PopupService.Instance.GetOption3(question,
                "Overwrite", "Skip", "Skip All Remaining",
                "Confirm Vch. Replace !!", 1, /*isDeleteOperation*/ false);

            // 1 is Overwrite, followed by a question whether to apply it to all remaining
            // duplicates; 3 skips all remaining; 2 or any other answer skips only this one.
            switch (sel)
            {
                case 1:
                    // Overwrite: optionally apply to all remaining duplicates.
                    if (!PopupService.Instance.AskYesNo(
                            "Apply this overwrite to all remaining duplicates without prompting?",
                            "Confirm Vch. Replace !!"))
                        return Controller.Services.OverwriteChoice.Overwrite;
                    return Controller.Services.OverwriteChoice.OverwriteAll;
                case 3:
                    // Skip All Remaining.
                    return Controller.Services.OverwriteChoice.SkipAllRemaining;
                case 2:
                default:
                    // Skip this duplicate only.
                    return Controller.Services.OverwriteChoice.Skip;
            }
        }

        /// <summary>
        /// Blocking sub-dialog when a row has validation errors.
        /// </summary>
        private Controller.Services.ErrorChoice promptForRowError(Controller.Services.ErrorPromptContext p)
        {
            // DateTime.MinValue means the row had no date, so it is shown as blank.
            string vchDateStr = p.VchDate == DateTime.MinValue
                                ? string.Empty
                                : Controller.Helpers.CommonFnc.formatDate(p.VchDate, true);

            string errorDetail = p.ErrorMessage;
            string question =
                    "Could not Import " + p.VchTypeName
                    + " VchDate-" + vchDateStr
                    + " ; VchNo-" + p.VchNo
                    + " ; VchSeries-" + p.VchSeriesName + "  "
                    + string.Format("( {0} at Row No.-'{1}' ).", errorDetail, p.RowNo);

            // Three-button inline error row
            // (Skip / Skip All / Abort Import).
            int sel = PopupService.Instance.GetOption3(question,
                "Skip", "Skip All", "Abort Import",
                "Could Not Import !!!", 1, false);
            // 1 skips this row, 2 skips all later errors and 3 aborts; any other answer skips this
            // row.
            switch (sel)
            {
                case 2:  return Controller.Services.ErrorChoice.SkipAll;
                case 3:  return Controller.Services.ErrorChoice.AbortImport;
                case 1:
                default: return Controller.Services.ErrorChoice.Skip;
            }
        }

        /// <summary>
        /// Native file-picker flow for the Excel file to import.
        /// </summary>
        private void cmdBrowse_Click(object obj)
        {
            // Only .xls and .xlsx files are offered.
            var dlg = new OpenFileDialog
            {
                Filter   = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx",
                Title    = "Select File To Be Imported"
            };
            if (dlg.ShowDialog() == true)
            {
                // Cancelling leaves the previous path in place.
                ExcelFilePath = dlg.FileName;
            }
        }

        /// <summary>Why the last save of the key-field defaults failed; null when it was saved.</summary>
        private string m_keyFieldSaveError;

        /// <summary>Saves the form's defaults on the selected format, as an import does before it starts.</summary>
        private void save(object obj)
        {
            // Saving needs the same validation as an import; it builds the context but never
            // imports.
            if (!validateData()) return;
            setKeyFieldData();
            if (m_keyFieldSaveError == null)
                PopupService.Instance.ShowSuccess("Saved", "The import settings are saved with the format " + SelectFormat.Trim() + ".");
            else
                PopupService.Instance.ShowError("Not Saved", m_keyFieldSaveError);
        }

        /// <summary>Field ids of the bill-sundry and item-toggle payload strings.</summary>
        private const string FID_BS_CODE      = "001"; // BS master code; A lookup (MasterHelper)
        /// <summary>
        /// Field ids at the start of each key/value pair in the config strings; the readers switch
        /// on them exactly.
        /// </summary>
        private const string FID_BS_PERCENTAGE       = "002"; // ByAmount/ByPercentage string
        private const string FID_BS_AMT_COL       = "003"; // Excel column letter
        private const string FID_PICK_ITEM_DATA   = "004"; // Price/TaxRate/Cess Rate/Item MRP caption
        private const string FID_PICK_ITEM_DATA_V = "005"; // boolean value
        private const string FID_AUTO_CALC      = "006"; // Amount/Tax Amt/Cess Amt caption
        private const string FID_AUTO_CALC_V      = "007"; // boolean value
        /// <summary>
        /// Separates the path and the three numbers inside slot S1.
        /// </summary>
        private const string DT_SEP = "\u00FF"; // separator of the file path / row / sheet values
        /// <summary>
        /// FLD_SEP ends each key/value field, REC_SEP ends each record and VAL_SEP splits a key
        /// from its value, in both the bill-sundry and the toggle strings.
        /// </summary>
        private static readonly char FLD_SEP = (char)0xFA;
        private static readonly char REC_SEP = (char)0xFB;
        private static readonly char VAL_SEP = (char)0xFC;
    }
}
