/*
 * Backs the WPF screen that sets which reference-detail fields (serial numbers, bills, batches,
 * parameters, cost centres and others) are printed, and how wide each one is. A single
 * PrintConfigMode given at construction drives everything. The constructor builds the title bar
 * and calls initializeDefaults to fill the option list and default values. It then calls
 * loadConfig, which overwrites them from the printing service for the nine persisted Documents
 * modes. Checkbox and width setters raise notifications for the derived visibility flags and feed
 * validateProperty. SaveCommand confirms, copies the fields back into the loaded DTO through a
 * per-mode mapper, saves it, logs the change and navigates back.
 */
using Controller;
using Constants = Controller.Constants;
using Controller.BusyObjects;
using Controller.Enum;
using Controller.Registry;
using Domain.DTOs;
using Presentation;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for one printing-configuration screen. The mode passed to the constructor never
    /// changes, so every Is*Mode flag, the header, the option list and the DTO mapper that runs are
    /// all settled at construction. It implements IDataErrorInfo on top of the base class's error
    /// store, so width text boxes can show the first validation message for their property.
    /// </summary>
    public class frmItemSNPrintDetViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Set only in the constructor; all mode flags, defaults, the persisted check and the save
        /// path read it. Each enum value belongs to one family and to either the Reports side or
        /// the Documents side.
        /// </summary>
        private readonly PrintConfigMode _mode;
        /// <summary>
        /// Resolved once in the constructor. While it is null, initializeDefaults applies
        /// hard-coded values even for persisted modes, loadConfig does nothing, and saveConfig
        /// returns false, so the user sees the "cannot be saved yet" warning.
        /// </summary>
        private Controller.Printing.Services.PrintingService? _printingService;
        /// <summary>
        /// The DTO returned by the last load. saveConfig writes into this same instance, so any DTO
        /// field that the mode's save mapper does not touch goes back with its loaded value. A new
        /// DTO is built only when this is still null at save time.
        /// </summary>
        private ItemSerialNoPrintDetDTO? _loadedConfig;

        // ── Saving guard ───────────────────────────────────────────────
        private bool _savingData;
        /// <summary>
        /// Read-only view of the guard that executeSave sets around a save. It raises no property
        /// change of its own, so a binding sees a new value only when something else makes it
        /// re-read.
        /// </summary>
        public bool IsSaving => _savingData;

        /// <summary>
        /// Holds a single title-bar entry built in the constructor, carrying the mode's page title
        /// and a back command that runs executeBackCommand.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// True when the screen is for the Reports section (modes *_R1).
        /// </summary>
        public bool IsReportsMode =>
            _mode == PrintConfigMode.ItemSrNoReports ||
            _mode == PrintConfigMode.BillReferenceReports ||
            _mode == PrintConfigMode.BatchDetailsReports ||
            _mode == PrintConfigMode.QuotationDetailsReports ||
            _mode == PrintConfigMode.OrderDetailsReports ||
            _mode == PrintConfigMode.ChallanDetailsReports ||
            _mode == PrintConfigMode.ParamStockDetailsReports ||
            _mode == PrintConfigMode.JobWorkDetailsReports ||
            _mode == PrintConfigMode.ItemGroupSummaryDetailsReports;

        /// <summary>
        /// Counterpart of IsReportsMode for the eleven Documents modes. Cost Centre and Sub Ledger
        /// appear only here, because they have no Reports value in these checks. No mode is in both
        /// lists.
        /// </summary>
        public bool IsDocumentsMode =>
            _mode == PrintConfigMode.ItemSrNoDocuments ||
            _mode == PrintConfigMode.BillReferenceDocuments ||
            _mode == PrintConfigMode.BatchDetailsDocuments ||
            _mode == PrintConfigMode.QuotationDetailsDocuments ||
            _mode == PrintConfigMode.OrderDetailsDocuments ||
            _mode == PrintConfigMode.ChallanDetailsDocuments ||
            _mode == PrintConfigMode.ParamStockDetailsDocuments ||
            _mode == PrintConfigMode.CostCentreDetailsDocuments ||
            _mode == PrintConfigMode.SubLedgerDetailsDocuments ||
            _mode == PrintConfigMode.JobWorkDetailsDocuments ||
            _mode == PrintConfigMode.ItemGroupSummaryDetailsDocuments;


        // Document mode flags are kept separate so each screen can show its own fields.
        public bool IsItemSNMode => _mode == PrintConfigMode.ItemSrNoDocuments || _mode == PrintConfigMode.ItemSrNoReports;
        /// <summary>
        /// Each family flag is true for both its Documents and its Reports value, so layout code
        /// can share one field set between the two. Whether the screen is for reports is asked
        /// separately through IsReportsMode.
        /// </summary>
        public bool IsBillReferenceMode => _mode == PrintConfigMode.BillReferenceDocuments || _mode == PrintConfigMode.BillReferenceReports;
        public bool IsBatchDetailsMode => _mode == PrintConfigMode.BatchDetailsDocuments || _mode == PrintConfigMode.BatchDetailsReports;
        public bool IsQuotationDetailsMode => _mode == PrintConfigMode.QuotationDetailsDocuments || _mode == PrintConfigMode.QuotationDetailsReports;
        public bool IsOrderDetailsMode => _mode == PrintConfigMode.OrderDetailsDocuments || _mode == PrintConfigMode.OrderDetailsReports;
        public bool IsChallanDetailsMode => _mode == PrintConfigMode.ChallanDetailsDocuments || _mode == PrintConfigMode.ChallanDetailsReports;
        public bool IsParamStockDetailsMode =>
            _mode == PrintConfigMode.ParamStockDetailsDocuments ||
            _mode == PrintConfigMode.ParamStockDetailsReports;
        /// <summary>
        /// Cost Centre and Sub Ledger match only a Documents value, so their flags equal that
        /// single mode.
        /// </summary>
        public bool IsCostCentreDetailsMode =>
            _mode == PrintConfigMode.CostCentreDetailsDocuments;
        public bool IsSubLedgerDetailsMode =>
            _mode == PrintConfigMode.SubLedgerDetailsDocuments;
        public bool IsJobWorkDetailsMode =>
            _mode == PrintConfigMode.JobWorkDetailsReports || _mode == PrintConfigMode.JobWorkDetailsDocuments;
        public bool IsItemGroupSummaryDetailsMode =>
            _mode == PrintConfigMode.ItemGroupSummaryDetailsReports || _mode == PrintConfigMode.ItemGroupSummaryDetailsDocuments;

        /// <summary>
        /// Checked in order, and the first match wins. Item - Serial No. modes are not tested here,
        /// so they fall through to the final caption along with any mode outside the listed
        /// families.
        /// </summary>
        public string HeaderText =>
            IsBillReferenceMode ? "Bill Details" :
            IsBatchDetailsMode ? "Batch Details" :
            IsQuotationDetailsMode ? "Quotation Details" :
            IsOrderDetailsMode ? "Order Details" :
            IsChallanDetailsMode ? "Challan Details" :
            IsParamStockDetailsMode ? "Param. Stock Details" :
            IsCostCentreDetailsMode ? "Cost Centre Details" :
            IsSubLedgerDetailsMode ? "Sub Ledger Details" :
            IsJobWorkDetailsMode ? "Job Work Details" :
            IsItemGroupSummaryDetailsMode ? "Item Group Details" :
            "Item - Serial No. Details";


        // List of printing options for the dropdown
        private List<string>? _printingOptionsList;
        /// <summary>
        /// Source of the dropdown items. The constructor sets a two-entry serial-number list, and
        /// initializeDefaults replaces it for the Bill, Cost Centre, Sub Ledger, Param. Stock,
        /// Batch and Item - Serial No. families. Quotation, Order, Challan, Job Work and Item Group
        /// keep the constructor's list.
        /// </summary>
        public List<string>? PrintingOptionsList
        {
            get => _printingOptionsList;
            set { _printingOptionsList = value; OnPropertyChanged(nameof(PrintingOptionsList)); }
        }

        private string? _selectedPrintingOption;
        /// <summary>
        /// The caption chosen in the dropdown. IsWidthColumnVisible compares it as literal text,
        /// while isConcatenateOption checks only its prefix. selectedOptionType turns it into the
        /// stored OptionType: 2 for a Concatenate caption, 1 for anything else.
        /// </summary>
        public string? SelectedPrintingOption
        {
            get => _selectedPrintingOption;
            set
            {
                _selectedPrintingOption = value;
                OnPropertyChanged(nameof(SelectedPrintingOption));
                // The width-visibility getters are computed from this caption and raise nothing
                // themselves, so this setter announces each of them. A new width-visible property
                // added without a matching call here would not refresh on screen when the option
                // changes.
                OnPropertyChanged(nameof(IsWidthColumnVisible));
                OnPropertyChanged(nameof(IsBillRefWidthHeaderVisible));
                // Notify width visibility changes when option changes
                OnPropertyChanged(nameof(IsItemSerialNumberWidthVisible));
                OnPropertyChanged(nameof(IsAltQuantityWidthVisible));
                OnPropertyChanged(nameof(IsMRPWidthVisible));
                OnPropertyChanged(nameof(IsSalesPriceWidthVisible));
                OnPropertyChanged(nameof(IsDescriptionWidthVisible));
                OnPropertyChanged(nameof(IsWarrantyMonthWidthVisible));
                OnPropertyChanged(nameof(IsWarrantyDateWidthVisible));
                OnPropertyChanged(nameof(IsBillRefNoWidthVisible));
                OnPropertyChanged(nameof(IsBillRefDateWidthVisible));
                OnPropertyChanged(nameof(IsRefAmountWidthVisible));
                OnPropertyChanged(nameof(IsRefGroupWidthVisible));
                OnPropertyChanged(nameof(IsDueDateWidthVisible));
                OnPropertyChanged(nameof(IsRefNarrationWidthVisible));
                OnPropertyChanged(nameof(IsBatchRefNoWidthVisible));
                OnPropertyChanged(nameof(IsBatchMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsBatchAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsBatchMRPWidthVisible));
                OnPropertyChanged(nameof(IsBatchSalesPriceWidthVisible));
                OnPropertyChanged(nameof(IsBatchMfgDateWidthVisible));
                OnPropertyChanged(nameof(IsBatchExpiryDateWidthVisible));
                OnPropertyChanged(nameof(IsBatchRefNarrationWidthVisible));
                OnPropertyChanged(nameof(IsQuotRefNoWidthVisible));
                OnPropertyChanged(nameof(IsQuotMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsQuotAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsQuotDueDateWidthVisible));
                OnPropertyChanged(nameof(IsOrderRefNoWidthVisible));
                OnPropertyChanged(nameof(IsOrderMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsOrderAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsOrderDueDateWidthVisible));
                OnPropertyChanged(nameof(IsChallanRefNoWidthVisible));
                OnPropertyChanged(nameof(IsChallanMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsChallanAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsChallanDueDateWidthVisible));
                OnPropertyChanged(nameof(IsChallanDueDate2WidthVisible));
                OnPropertyChanged(nameof(IsParamValue1WidthVisible));
                OnPropertyChanged(nameof(IsParamAlias1WidthVisible));
                OnPropertyChanged(nameof(IsParamValue2WidthVisible));
                OnPropertyChanged(nameof(IsParamAlias2WidthVisible));
                OnPropertyChanged(nameof(IsParamValue3WidthVisible));
                OnPropertyChanged(nameof(IsParamAlias3WidthVisible));
                OnPropertyChanged(nameof(IsParamValue4WidthVisible));
                OnPropertyChanged(nameof(IsParamAlias4WidthVisible));
                OnPropertyChanged(nameof(IsParamValue5WidthVisible));
                OnPropertyChanged(nameof(IsParamAlias5WidthVisible));
                OnPropertyChanged(nameof(IsParamBarcodeNoWidthVisible));
                OnPropertyChanged(nameof(IsParamMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsParamAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsParamSalesPriceWidthVisible));
                OnPropertyChanged(nameof(IsParamTranPriceWidthVisible));
                OnPropertyChanged(nameof(IsParamAmountWidthVisible));
                OnPropertyChanged(nameof(IsConcatParamNameWidthVisible));
                OnPropertyChanged(nameof(IsConcatParamNameVisible));
                OnPropertyChanged(nameof(IsCostCentreNameWidthVisible));
                OnPropertyChanged(nameof(IsCostCentreAmountWidthVisible));
                OnPropertyChanged(nameof(IsCostCentreShortNarrationWidthVisible));
                OnPropertyChanged(nameof(IsSubLedgerNameWidthVisible));
                OnPropertyChanged(nameof(IsSubLedgerAmountWidthVisible));
                OnPropertyChanged(nameof(IsSubLedgerShortNarrationWidthVisible));
                OnPropertyChanged(nameof(IsJobIdWidthVisible));
                OnPropertyChanged(nameof(IsJobItemNameWidthVisible));
                OnPropertyChanged(nameof(IsJobMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsJobAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsJobWastageMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsJobWastageAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsJobAmountWidthVisible));
                OnPropertyChanged(nameof(IsJobWastageAmountWidthVisible));
                OnPropertyChanged(nameof(IsJobRemarksWidthVisible));
                OnPropertyChanged(nameof(IsItemGroupNameWidthVisible));
                OnPropertyChanged(nameof(IsItemGroupMainQtyWidthVisible));
                OnPropertyChanged(nameof(IsItemGroupAltQtyWidthVisible));
                OnPropertyChanged(nameof(IsItemGroupAvgPriceWidthVisible));
                OnPropertyChanged(nameof(IsItemGroupAmountWidthVisible));
                // SelectedPrintingOption matches no case in validateProperty, so this call only
                // clears any error stored under that name.
                validateProperty(nameof(SelectedPrintingOption));
            }
        }

        // Visibility of the printing option section
        public bool IsPrintingOptionsVisible => IsReportsMode || IsBillReferenceMode || IsItemSNMode || IsBatchDetailsMode ||
            IsParamStockDetailsMode || IsSubLedgerDetailsMode || IsCostCentreDetailsMode;

        // Width column visibility depends on the selected concatenate option (opposite relationship)
        // When "Concatenate all Serial Nos." selected, width columns should be hidden
        // When "Use separate line for each Sr. No." selected, width columns should be visible
        public bool IsWidthColumnVisible => SelectedPrintingOption != "Concatenate all Serial Nos." && SelectedPrintingOption != "Concatenate all Bill Nos." && SelectedPrintingOption != "Concatenate all Batch Nos." && SelectedPrintingOption != "Concatenate all Param. entries" && SelectedPrintingOption != "Concatenate all Sub Ledgers." && SelectedPrintingOption != "Concatenate all Cost Centres.";

        // Individual width visibility - show only when both IsWidthColumnVisible and specific field checkbox are checked
        public bool IsItemSerialNumberWidthVisible => IsWidthColumnVisible && ItemSerialNumberRequired;
        /// <summary>
        /// An Item - Serial No. width box needs three things at once: a separate-line option, the
        /// field's checkbox, and the company setting that enables the field. Example: with MRP
        /// checked but MaintainMRPwithSrNo off, IsMRPEnabled is false and the MRP width stays
        /// hidden. The serial number itself has no setting gate.
        /// </summary>
        public bool IsAltQuantityWidthVisible => IsWidthColumnVisible && AltQuantityRequired && IsAltQuantityEnabled;
        public bool IsMRPWidthVisible => IsWidthColumnVisible && MRPRequired && IsMRPEnabled;
        public bool IsSalesPriceWidthVisible => IsWidthColumnVisible && SalesPriceRequired && IsSalesPriceEnabled;
        public bool IsDescriptionWidthVisible => IsWidthColumnVisible && DescriptionRequired && IsDescriptionEnabled;
        public bool IsWarrantyMonthWidthVisible => IsWidthColumnVisible && WarrantyMonthRequired && IsWarrantyEnabled;
        /// <summary>
        /// Warranty month and warranty date both depend on the same setting, so turning
        /// MaintainItemSNWarrantyAlso off hides both width boxes together.
        /// </summary>
        public bool IsWarrantyDateWidthVisible => IsWidthColumnVisible && WarrantyDateRequired && IsWarrantyEnabled;

        // Per-field "visible" flags derived from Constants.CompSettings. Hidden fields are forced
        // to false in the ViewModel so the server receives clean values.
        public bool IsAltQuantityEnabled => Constants.CompSettings.AlternateUnit && Constants.CompSettings.MaintainItemSNAltUnitAlso;
        /// <summary>
        /// These read Constants.CompSettings on every get and raise no change notification. A
        /// setting changed while the screen is open shows only after something else re-reads the
        /// property. The load and save mappers use the same flags to keep gated fields unchecked.
        /// </summary>
        public bool IsMRPEnabled => Constants.CompSettings.MaintainMRPwithSrNo;
        public bool IsSalesPriceEnabled => Constants.CompSettings.MaintainSalesPricewithSrNo;
        public bool IsDescriptionEnabled => Constants.CompSettings.MaintainItemSerialNoDescAlso;
        public bool IsWarrantyEnabled => Constants.CompSettings.MaintainItemSNWarrantyAlso;

        // Bill Reference specific properties
        public bool IsBillRefNoWidthVisible => IsWidthColumnVisible && BillRefNoRequired;
        /// <summary>
        /// Bill number, date, amount and due date have no company-setting gate; only group and
        /// narration below do.
        /// </summary>
        public bool IsBillRefDateWidthVisible => IsWidthColumnVisible && BillRefDateRequired;
        public bool IsRefAmountWidthVisible => IsWidthColumnVisible && RefAmountRequired;
        // RefGroup and RefNarration are gated by Constants.CompSettings.BillByBillRefGroup / BillByBillRefNarration.
        public bool IsRefGroupWidthVisible => IsWidthColumnVisible && RefGroupRequired && IsRefGroupEnabled;
        public bool IsDueDateWidthVisible => IsWidthColumnVisible && DueDateRequired;
        public bool IsRefNarrationWidthVisible => IsWidthColumnVisible && RefNarrationRequired && IsRefNarrationEnabled;
        /// <summary>
        /// Also used by loadBillRefConfig, where a disabled group or narration loads unchecked
        /// whatever the DTO holds.
        /// </summary>
        public bool IsRefGroupEnabled => Constants.CompSettings.BillByBillRefGroup;
        public bool IsRefNarrationEnabled => Constants.CompSettings.BillByBillRefNarration;

        // Modes laid out in two columns.
        public bool IsTwoColumnLayout => IsBillReferenceMode || IsItemSNMode || IsBatchDetailsMode || IsParamStockDetailsMode;

        /// <summary>
        /// Shows the width column heading only for the two-column families and only while widths
        /// are visible, so a concatenate option hides the heading as well as the boxes.
        /// </summary>
        public bool IsBillRefWidthHeaderVisible => IsTwoColumnLayout && IsWidthColumnVisible;

        // Batch Details specific properties
        public bool IsBatchRefNoWidthVisible => IsWidthColumnVisible && BatchRefNoRequired;
        /// <summary>
        /// Batch number and main quantity have no setting gate; the other six batch fields are each
        /// tied to a company setting listed below.
        /// </summary>
        public bool IsBatchMainQtyWidthVisible => IsWidthColumnVisible && BatchMainQtyRequired;
        public bool IsBatchAltQtyWidthVisible => IsWidthColumnVisible && BatchAltQtyRequired && IsBatchAltQtyEnabled;
        public bool IsBatchMRPWidthVisible => IsWidthColumnVisible && BatchMRPRequired && IsBatchMRPEnabled;
        public bool IsBatchSalesPriceWidthVisible => IsWidthColumnVisible && BatchSalesPriceRequired && IsBatchSalesPriceEnabled;
        public bool IsBatchMfgDateWidthVisible => IsWidthColumnVisible && BatchMfgDateRequired && IsBatchMfgDateEnabled;
        public bool IsBatchExpiryDateWidthVisible => IsWidthColumnVisible && BatchExpiryDateRequired && IsBatchExpiryDateEnabled;
        public bool IsBatchRefNarrationWidthVisible => IsWidthColumnVisible && BatchRefNarrationRequired && IsBatchRefNarrationEnabled;

        /// <summary>
        /// Batch alternate quantity needs only AlternateUnit, unlike the serial-number version,
        /// which also needs MaintainItemSNAltUnitAlso.
        /// </summary>
        public bool IsBatchAltQtyEnabled => Constants.CompSettings.AlternateUnit;
        public bool IsBatchMRPEnabled => Constants.CompSettings.MaintainMRPwithBatch;
        public bool IsBatchSalesPriceEnabled => Constants.CompSettings.MaintainSalesPricewithBatch;
        /// <summary>
        /// Any date-format value other than 2 enables the column. With BatchMfgDateFormat equal to
        /// 2, the manufacturing-date width stays hidden and the load mapper forces its checkbox
        /// off.
        /// </summary>
        public bool IsBatchMfgDateEnabled => Constants.CompSettings.BatchMfgDateFormat != 2;
        public bool IsBatchExpiryDateEnabled => Constants.CompSettings.BatchExpDateFormat != 2;
        public bool IsBatchRefNarrationEnabled => Constants.CompSettings.MaintainNarrationWithBatch;

        //Orders
        // Quotation Reference specific properties
        public bool IsQuotRefNoWidthVisible => IsWidthColumnVisible && QuotRefNoRequired;
        /// <summary>
        /// Quotation, Order and Challan widths depend only on the option and their checkbox; no
        /// company setting gates them.
        /// </summary>
        public bool IsQuotMainQtyWidthVisible => IsWidthColumnVisible && QuotMainQtyRequired;
        public bool IsQuotAltQtyWidthVisible => IsWidthColumnVisible && QuotAltQtyRequired;
        public bool IsQuotDueDateWidthVisible => IsWidthColumnVisible && QuotDueDateRequired;

        // Order Reference specific properties
        public bool IsOrderRefNoWidthVisible => IsWidthColumnVisible && OrderRefNoRequired;
        public bool IsOrderMainQtyWidthVisible => IsWidthColumnVisible && OrderMainQtyRequired;
        public bool IsOrderAltQtyWidthVisible => IsWidthColumnVisible && OrderAltQtyRequired;
        public bool IsOrderDueDateWidthVisible => IsWidthColumnVisible && OrderDueDateRequired;

        // Challan Reference specific properties
        public bool IsChallanRefNoWidthVisible => IsWidthColumnVisible && ChallanRefNoRequired;
        /// <summary>
        /// Challan has a fifth field, a second due date, with its own checkbox and width.
        /// </summary>
        public bool IsChallanMainQtyWidthVisible => IsWidthColumnVisible && ChallanMainQtyRequired;
        public bool IsChallanAltQtyWidthVisible => IsWidthColumnVisible && ChallanAltQtyRequired;
        public bool IsChallanDueDateWidthVisible => IsWidthColumnVisible && ChallanDueDateRequired;
        public bool IsChallanDueDate2WidthVisible => IsWidthColumnVisible && ChallanDueDate2Required;

        // Parameterized Stock Details specific properties
        public bool IsParamValue1WidthVisible => IsWidthColumnVisible && ParamValue1Required && IsParamValue1Enabled;
        /// <summary>
        /// Each alias is gated by its value's enable flag, so alias N shows only when
        /// NoOfStockParam is at least N. Example: NoOfStockParam 2 leaves alias 3 hidden even when
        /// it is checked.
        /// </summary>
        public bool IsParamAlias1WidthVisible => IsWidthColumnVisible && ParamAlias1Required && IsParamValue1Enabled;
        public bool IsParamValue2WidthVisible => IsWidthColumnVisible && ParamValue2Required && IsParamValue2Enabled;
        public bool IsParamAlias2WidthVisible => IsWidthColumnVisible && ParamAlias2Required && IsParamValue2Enabled;
        public bool IsParamValue3WidthVisible => IsWidthColumnVisible && ParamValue3Required && IsParamValue3Enabled;
        public bool IsParamAlias3WidthVisible => IsWidthColumnVisible && ParamAlias3Required && IsParamValue3Enabled;
        public bool IsParamValue4WidthVisible => IsWidthColumnVisible && ParamValue4Required && IsParamValue4Enabled;
        public bool IsParamAlias4WidthVisible => IsWidthColumnVisible && ParamAlias4Required && IsParamValue4Enabled;
        public bool IsParamValue5WidthVisible => IsWidthColumnVisible && ParamValue5Required && IsParamValue5Enabled;
        public bool IsParamAlias5WidthVisible => IsWidthColumnVisible && ParamAlias5Required && IsParamValue5Enabled;
        public bool IsParamBarcodeNoWidthVisible => IsWidthColumnVisible && ParamBarcodeNoRequired && IsParamBarcodeNoEnabled;
        public bool IsParamMainQtyWidthVisible => IsWidthColumnVisible && ParamMainQtyRequired;
        public bool IsParamAltQtyWidthVisible => IsWidthColumnVisible && ParamAltQtyRequired && IsParamAltQtyEnabled;
        public bool IsParamSalesPriceWidthVisible => IsWidthColumnVisible && ParamSalesPriceRequired && IsParamSalesPriceEnabled;
        public bool IsParamTranPriceWidthVisible => IsWidthColumnVisible && ParamTranPriceRequired && IsParamTranPriceEnabled;
        /// <summary>
        /// Price and amount share one setting, InputPriceValueForParam, so both widths appear or
        /// hide together when it changes.
        /// </summary>
        public bool IsParamPriceWidthVisible => IsWidthColumnVisible && ParamPriceRequired && IsParamPriceEnabled;
        public bool IsParamAmountWidthVisible => IsWidthColumnVisible && ParamAmountRequired && IsParamAmountEnabled;
        public bool IsConcatParamNameWidthVisible => IsWidthColumnVisible && ConcatParamNameRequired;

        // Per-Param-Value gating: param N is visible only when N <= NoOfStockParam.
        public bool IsParamValue1Enabled => Constants.CompSettings.NoOfStockParam >= 1;
        /// <summary>
        /// Example: NoOfStockParam 3 enables values 1, 2 and 3 and disables 4 and 5. A value of 0
        /// or less disables all five.
        /// </summary>
        public bool IsParamValue2Enabled => Constants.CompSettings.NoOfStockParam >= 2;
        public bool IsParamValue3Enabled => Constants.CompSettings.NoOfStockParam >= 3;
        public bool IsParamValue4Enabled => Constants.CompSettings.NoOfStockParam >= 4;
        public bool IsParamValue5Enabled => Constants.CompSettings.NoOfStockParam >= 5;
        public bool IsParamBarcodeNoEnabled => Constants.CompSettings.EnableParamBCNGeneration;
        public bool IsParamAltQtyEnabled => Constants.CompSettings.AlternateUnit;
        /// <summary>
        /// Sales price is enabled by the MRP-with-param setting, and transaction price by the
        /// sales-price-with-param setting. The mappers pair them with the DTO's SNMRP and SNSP
        /// slots in the same way.
        /// </summary>
        public bool IsParamSalesPriceEnabled => Constants.CompSettings.MaintainMRPwithParam;
        public bool IsParamTranPriceEnabled => Constants.CompSettings.MaintainSalesPricewithParam;
        public bool IsParamPriceEnabled => Constants.CompSettings.InputPriceValueForParam;
        public bool IsParamAmountEnabled => Constants.CompSettings.InputPriceValueForParam;

        // When no Param Stock numeric column of a row is enabled the row collapses.
        public bool IsParamAltQtyOrSalesPriceRowVisible => IsParamAltQtyEnabled || IsParamSalesPriceEnabled;
        /// <summary>
        /// Example: with AlternateUnit and MaintainMRPwithParam both off, the alt-qty/sales-price
        /// row is hidden; turning either one on brings the row back.
        /// </summary>
        public bool IsParamTranPriceOrAmountRowVisible => IsParamTranPriceEnabled || IsParamPriceEnabled;

        // When width-visible, Concatenate moves down to its own full-width row (hidden here).
        // When width-hidden, Concatenate stays inside the Param. Alias row's right column.
        public bool IsConcatParamNameVisible => !IsWidthColumnVisible;

        // Cost Centre Reference specific properties
        public bool IsCostCentreNameWidthVisible => IsWidthColumnVisible && CostCentreNameRequired;
        /// <summary>
        /// Cost Centre widths depend only on the option and their checkbox; the three fields have
        /// no company setting.
        /// </summary>
        public bool IsCostCentreAmountWidthVisible => IsWidthColumnVisible && CostCentreAmountRequired;
        public bool IsCostCentreShortNarrationWidthVisible => IsWidthColumnVisible && CostCentreShortNarrationRequired;

        // Sub Ledger Reference specific properties
        public bool IsSubLedgerNameWidthVisible => IsWidthColumnVisible && SubLedgerNameRequired;
        /// <summary>
        /// Sub Ledger works like Cost Centre: three fields and no setting gate.
        /// </summary>
        public bool IsSubLedgerAmountWidthVisible => IsWidthColumnVisible && SubLedgerAmountRequired;
        public bool IsSubLedgerShortNarrationWidthVisible => IsWidthColumnVisible && SubLedgerShortNarrationRequired;

        // Item Group Summary Details specific properties
        public bool IsItemGroupNameWidthVisible => IsWidthColumnVisible && ItemGroupNameRequired;
        /// <summary>
        /// Item Group Summary widths likewise depend only on the option and their checkbox.
        /// </summary>
        public bool IsItemGroupMainQtyWidthVisible => IsWidthColumnVisible && ItemGroupMainQtyRequired;
        public bool IsItemGroupAltQtyWidthVisible => IsWidthColumnVisible && ItemGroupAltQtyRequired;
        public bool IsItemGroupAvgPriceWidthVisible => IsWidthColumnVisible && ItemGroupAvgPriceRequired;
        public bool IsItemGroupAmountWidthVisible => IsWidthColumnVisible && ItemGroupAmountRequired;

        // Job Work Details specific properties
        public bool IsJobIdWidthVisible => IsWidthColumnVisible && JobIdRequired;
        /// <summary>
        /// Job Work widths depend only on the option and their checkbox. Job Work's caption is
        /// "Select Options" from initializeDefaults, which is not a concatenate caption, so these
        /// widths show whenever their checkbox is on.
        /// </summary>
        public bool IsJobItemNameWidthVisible => IsWidthColumnVisible && JobItemNameRequired;
        public bool IsJobMainQtyWidthVisible => IsWidthColumnVisible && JobMainQtyRequired;
        public bool IsJobAltQtyWidthVisible => IsWidthColumnVisible && JobAltQtyRequired;
        public bool IsJobWastageMainQtyWidthVisible => IsWidthColumnVisible && JobWastageMainQtyRequired;
        public bool IsJobWastageAltQtyWidthVisible => IsWidthColumnVisible && JobWastageAltQtyRequired;
        public bool IsJobAmountWidthVisible => IsWidthColumnVisible && JobAmountRequired;
        public bool IsJobWastageAmountWidthVisible => IsWidthColumnVisible && JobWastageAmountRequired;
        public bool IsJobRemarksWidthVisible => IsWidthColumnVisible && JobRemarksRequired;

        private bool _itemSerialNumberRequired;
        /// <summary>
        /// Each Required property follows one pattern: store the value, notify itself, then notify
        /// its matching width-visible property so the width box appears or hides with the checkbox.
        /// The setter does not compare with the old value, so assigning the same value still raises
        /// both notifications.
        /// </summary>
        public bool ItemSerialNumberRequired
        {
            get => _itemSerialNumberRequired;
            set
            {
                _itemSerialNumberRequired = value;
                OnPropertyChanged(nameof(ItemSerialNumberRequired));
                OnPropertyChanged(nameof(IsItemSerialNumberWidthVisible));
            }
        }

        private string? _itemSerialNumberWidth;
        /// <summary>
        /// Each Width property stores the raw text, notifies, then calls validateProperty, so a bad
        /// entry is flagged at once and canExecuteSave sees it. The text is kept as typed;
        /// width(string) turns it into a number only at save time, and text that is not a number
        /// becomes 0.
        /// </summary>
        public string? ItemSerialNumberWidth
        {
            get => _itemSerialNumberWidth;
            set { _itemSerialNumberWidth = value; OnPropertyChanged(nameof(ItemSerialNumberWidth)); validateProperty(nameof(ItemSerialNumberWidth)); }
        }

        private bool _altQuantityRequired;
        public bool AltQuantityRequired
        {
            get => _altQuantityRequired;
            set
            {
                _altQuantityRequired = value;
                OnPropertyChanged(nameof(AltQuantityRequired));
                OnPropertyChanged(nameof(IsAltQuantityWidthVisible));
            }
        }

        private string? _altQuantityWidth;
        public string? AltQuantityWidth
        {
            get => _altQuantityWidth;
            set { _altQuantityWidth = value; OnPropertyChanged(nameof(AltQuantityWidth)); validateProperty(nameof(AltQuantityWidth)); }
        }

        private bool _mrpRequired;
        public bool MRPRequired
        {
            get => _mrpRequired;
            set { _mrpRequired = value; OnPropertyChanged(nameof(MRPRequired)); OnPropertyChanged(nameof(IsMRPWidthVisible)); }
        }

        private string? _mrpWidth;
        public string? MRPWidth
        {
            get => _mrpWidth;
            set { _mrpWidth = value; OnPropertyChanged(nameof(MRPWidth)); validateProperty(nameof(MRPWidth)); }
        }

        private bool _salesPriceRequired;
        public bool SalesPriceRequired
        {
            get => _salesPriceRequired;
            set { _salesPriceRequired = value; OnPropertyChanged(nameof(SalesPriceRequired)); OnPropertyChanged(nameof(IsSalesPriceWidthVisible)); }
        }

        private string? _salesPriceWidth;
        public string? SalesPriceWidth
        {
            get => _salesPriceWidth;
            set { _salesPriceWidth = value; OnPropertyChanged(nameof(SalesPriceWidth)); validateProperty(nameof(SalesPriceWidth)); }
        }

        private bool _descriptionRequired;
        public bool DescriptionRequired
        {
            get => _descriptionRequired;
            set { _descriptionRequired = value; OnPropertyChanged(nameof(DescriptionRequired)); OnPropertyChanged(nameof(IsDescriptionWidthVisible)); }
        }

        private string? _descriptionWidth;
        public string? DescriptionWidth
        {
            get => _descriptionWidth;
            set { _descriptionWidth = value; OnPropertyChanged(nameof(DescriptionWidth)); validateProperty(nameof(DescriptionWidth)); }
        }

        private bool _warrantyMonthRequired;
        public bool WarrantyMonthRequired
        {
            get => _warrantyMonthRequired;
            set { _warrantyMonthRequired = value; OnPropertyChanged(nameof(WarrantyMonthRequired)); OnPropertyChanged(nameof(IsWarrantyMonthWidthVisible)); }
        }

        private string? _warrantyMonthWidth;
        public string? WarrantyMonthWidth
        {
            get => _warrantyMonthWidth;
            set { _warrantyMonthWidth = value; OnPropertyChanged(nameof(WarrantyMonthWidth)); validateProperty(nameof(WarrantyMonthWidth)); }
        }

        private bool _warrantyDateRequired;
        public bool WarrantyDateRequired
        {
            get => _warrantyDateRequired;
            set { _warrantyDateRequired = value; OnPropertyChanged(nameof(WarrantyDateRequired)); OnPropertyChanged(nameof(IsWarrantyDateWidthVisible)); }
        }

        /// <summary>
        /// No mapper reads or writes this value, because the DTO holds only a required flag for
        /// warranty date. It is still validated when edited.
        /// </summary>
        private string? _warrantyDateWidth;
        public string? WarrantyDateWidth
        {
            get => _warrantyDateWidth;
            set { _warrantyDateWidth = value; OnPropertyChanged(nameof(WarrantyDateWidth)); validateProperty(nameof(WarrantyDateWidth)); }
        }

        private bool _billRefNoRequired;
        /// <summary>
        /// Bill Reference fields reuse serial-number slots in the DTO, as mapped in
        /// loadBillRefConfig. The bill number loads with width 15 when the stored width is 0 or
        /// less.
        /// </summary>
        public bool BillRefNoRequired
        {
            get => _billRefNoRequired;
            set { _billRefNoRequired = value; OnPropertyChanged(nameof(BillRefNoRequired)); OnPropertyChanged(nameof(IsBillRefNoWidthVisible)); }
        }

        private string? _billRefNoWidth;
        public string? BillRefNoWidth
        {
            get => _billRefNoWidth;
            set { _billRefNoWidth = value; OnPropertyChanged(nameof(BillRefNoWidth)); validateProperty(nameof(BillRefNoWidth)); }
        }

        private bool _billRefDateRequired;
        public bool BillRefDateRequired
        {
            get => _billRefDateRequired;
            set { _billRefDateRequired = value; OnPropertyChanged(nameof(BillRefDateRequired)); OnPropertyChanged(nameof(IsBillRefDateWidthVisible)); }
        }

        private string? _billRefDateWidth;
        public string? BillRefDateWidth
        {
            get => _billRefDateWidth;
            set { _billRefDateWidth = value; OnPropertyChanged(nameof(BillRefDateWidth)); validateProperty(nameof(BillRefDateWidth)); }
        }

        private bool _refAmountRequired;
        public bool RefAmountRequired
        {
            get => _refAmountRequired;
            set { _refAmountRequired = value; OnPropertyChanged(nameof(RefAmountRequired)); OnPropertyChanged(nameof(IsRefAmountWidthVisible)); }
        }

        private string? _refAmountWidth;
        public string? RefAmountWidth
        {
            get => _refAmountWidth;
            set { _refAmountWidth = value; OnPropertyChanged(nameof(RefAmountWidth)); validateProperty(nameof(RefAmountWidth)); }
        }

        private bool _refGroupRequired;
        /// <summary>
        /// Loaded as checked only when IsRefGroupEnabled, so with BillByBillRefGroup off this box
        /// starts unchecked. On save, the value is written without that check.
        /// </summary>
        public bool RefGroupRequired
        {
            get => _refGroupRequired;
            set { _refGroupRequired = value; OnPropertyChanged(nameof(RefGroupRequired)); OnPropertyChanged(nameof(IsRefGroupWidthVisible)); }
        }

        private string? _refGroupWidth;
        public string? RefGroupWidth
        {
            get => _refGroupWidth;
            set { _refGroupWidth = value; OnPropertyChanged(nameof(RefGroupWidth)); validateProperty(nameof(RefGroupWidth)); }
        }

        private bool _dueDateRequired;
        public bool DueDateRequired
        {
            get => _dueDateRequired;
            set { _dueDateRequired = value; OnPropertyChanged(nameof(DueDateRequired)); OnPropertyChanged(nameof(IsDueDateWidthVisible)); }
        }

        private string? _dueDateWidth;
        public string? DueDateWidth
        {
            get => _dueDateWidth;
            set { _dueDateWidth = value; OnPropertyChanged(nameof(DueDateWidth)); validateProperty(nameof(DueDateWidth)); }
        }

        private bool _refNarrationRequired;
        public bool RefNarrationRequired
        {
            get => _refNarrationRequired;
            set { _refNarrationRequired = value; OnPropertyChanged(nameof(RefNarrationRequired)); OnPropertyChanged(nameof(IsRefNarrationWidthVisible)); }
        }

        private string? _refNarrationWidth;
        public string? RefNarrationWidth
        {
            get => _refNarrationWidth;
            set { _refNarrationWidth = value; OnPropertyChanged(nameof(RefNarrationWidth)); validateProperty(nameof(RefNarrationWidth)); }
        }

        // ==================== Batch Details Properties ====================

        private bool _batchRefNoRequired;
        /// <summary>
        /// Batch fields share the serial-number DTO slots listed in loadBatchConfig. On load, a
        /// batch number with a stored width of 0 or less gets width 15, while the other fields get
        /// 0.
        /// </summary>
        public bool BatchRefNoRequired
        {
            get => _batchRefNoRequired;
            set { _batchRefNoRequired = value; OnPropertyChanged(nameof(BatchRefNoRequired)); OnPropertyChanged(nameof(IsBatchRefNoWidthVisible)); }
        }

        private string? _batchRefNoWidth;
        public string? BatchRefNoWidth
        {
            get => _batchRefNoWidth;
            set { _batchRefNoWidth = value; OnPropertyChanged(nameof(BatchRefNoWidth)); validateProperty(nameof(BatchRefNoWidth)); }
        }

        private bool _batchMainQtyRequired;
        public bool BatchMainQtyRequired
        {
            get => _batchMainQtyRequired;
            set { _batchMainQtyRequired = value; OnPropertyChanged(nameof(BatchMainQtyRequired)); OnPropertyChanged(nameof(IsBatchMainQtyWidthVisible)); }
        }

        private string? _batchMainQtyWidth;
        public string? BatchMainQtyWidth
        {
            get => _batchMainQtyWidth;
            set { _batchMainQtyWidth = value; OnPropertyChanged(nameof(BatchMainQtyWidth)); validateProperty(nameof(BatchMainQtyWidth)); }
        }

        private bool _batchAltQtyRequired;
        public bool BatchAltQtyRequired
        {
            get => _batchAltQtyRequired;
            set { _batchAltQtyRequired = value; OnPropertyChanged(nameof(BatchAltQtyRequired)); OnPropertyChanged(nameof(IsBatchAltQtyWidthVisible)); }
        }

        private string? _batchAltQtyWidth;
        public string? BatchAltQtyWidth
        {
            get => _batchAltQtyWidth;
            set { _batchAltQtyWidth = value; OnPropertyChanged(nameof(BatchAltQtyWidth)); validateProperty(nameof(BatchAltQtyWidth)); }
        }

        private bool _batchMRPRequired;
        public bool BatchMRPRequired
        {
            get => _batchMRPRequired;
            set { _batchMRPRequired = value; OnPropertyChanged(nameof(BatchMRPRequired)); OnPropertyChanged(nameof(IsBatchMRPWidthVisible)); }
        }

        private string? _batchMRPWidth;
        public string? BatchMRPWidth
        {
            get => _batchMRPWidth;
            set { _batchMRPWidth = value; OnPropertyChanged(nameof(BatchMRPWidth)); validateProperty(nameof(BatchMRPWidth)); }
        }

        private bool _batchSalesPriceRequired;
        public bool BatchSalesPriceRequired
        {
            get => _batchSalesPriceRequired;
            set { _batchSalesPriceRequired = value; OnPropertyChanged(nameof(BatchSalesPriceRequired)); OnPropertyChanged(nameof(IsBatchSalesPriceWidthVisible)); }
        }

        private string? _batchSalesPriceWidth;
        public string? BatchSalesPriceWidth
        {
            get => _batchSalesPriceWidth;
            set { _batchSalesPriceWidth = value; OnPropertyChanged(nameof(BatchSalesPriceWidth)); validateProperty(nameof(BatchSalesPriceWidth)); }
        }

        private bool _batchMfgDateRequired;
        public bool BatchMfgDateRequired
        {
            get => _batchMfgDateRequired;
            set { _batchMfgDateRequired = value; OnPropertyChanged(nameof(BatchMfgDateRequired)); OnPropertyChanged(nameof(IsBatchMfgDateWidthVisible)); }
        }

        private string? _batchMfgDateWidth;
        public string? BatchMfgDateWidth
        {
            get => _batchMfgDateWidth;
            set { _batchMfgDateWidth = value; OnPropertyChanged(nameof(BatchMfgDateWidth)); validateProperty(nameof(BatchMfgDateWidth)); }
        }

        private bool _batchExpiryDateRequired;
        public bool BatchExpiryDateRequired
        {
            get => _batchExpiryDateRequired;
            set { _batchExpiryDateRequired = value; OnPropertyChanged(nameof(BatchExpiryDateRequired)); OnPropertyChanged(nameof(IsBatchExpiryDateWidthVisible)); }
        }

        private string? _batchExpiryDateWidth;
        public string? BatchExpiryDateWidth
        {
            get => _batchExpiryDateWidth;
            set { _batchExpiryDateWidth = value; OnPropertyChanged(nameof(BatchExpiryDateWidth)); validateProperty(nameof(BatchExpiryDateWidth)); }
        }

        private bool _batchRefNarrationRequired;
        /// <summary>
        /// Narration is stored in the DTO's description slot and is gated by
        /// MaintainNarrationWithBatch on both load and save.
        /// </summary>
        public bool BatchRefNarrationRequired
        {
            get => _batchRefNarrationRequired;
            set { _batchRefNarrationRequired = value; OnPropertyChanged(nameof(BatchRefNarrationRequired)); OnPropertyChanged(nameof(IsBatchRefNarrationWidthVisible)); }
        }

        private string? _batchRefNarrationWidth;
        public string? BatchRefNarrationWidth
        {
            get => _batchRefNarrationWidth;
            set { _batchRefNarrationWidth = value; OnPropertyChanged(nameof(BatchRefNarrationWidth)); validateProperty(nameof(BatchRefNarrationWidth)); }
        }

        //Orders
        // ==================== Quotation Reference Properties ====================

        private bool _quotRefNoRequired;
        /// <summary>
        /// No mapper handles the Quotation fields. In Quotation Documents mode with a service
        /// present, initializeDefaults returns before setting them, and saving changes only
        /// OptionType in the DTO.
        /// </summary>
        public bool QuotRefNoRequired
        {
            get => _quotRefNoRequired;
            set { _quotRefNoRequired = value; OnPropertyChanged(nameof(QuotRefNoRequired)); OnPropertyChanged(nameof(IsQuotRefNoWidthVisible)); }
        }

        private string? _quotRefNoWidth;
        public string? QuotRefNoWidth
        {
            get => _quotRefNoWidth;
            set { _quotRefNoWidth = value; OnPropertyChanged(nameof(QuotRefNoWidth)); validateProperty(nameof(QuotRefNoWidth)); }
        }

        private bool _quotMainQtyRequired;
        public bool QuotMainQtyRequired
        {
            get => _quotMainQtyRequired;
            set { _quotMainQtyRequired = value; OnPropertyChanged(nameof(QuotMainQtyRequired)); OnPropertyChanged(nameof(IsQuotMainQtyWidthVisible)); }
        }

        private string? _quotMainQtyWidth;
        public string? QuotMainQtyWidth
        {
            get => _quotMainQtyWidth;
            set { _quotMainQtyWidth = value; OnPropertyChanged(nameof(QuotMainQtyWidth)); validateProperty(nameof(QuotMainQtyWidth)); }
        }

        private bool _quotAltQtyRequired;
        public bool QuotAltQtyRequired
        {
            get => _quotAltQtyRequired;
            set { _quotAltQtyRequired = value; OnPropertyChanged(nameof(QuotAltQtyRequired)); OnPropertyChanged(nameof(IsQuotAltQtyWidthVisible)); }
        }

        private string? _quotAltQtyWidth;
        public string? QuotAltQtyWidth
        {
            get => _quotAltQtyWidth;
            set { _quotAltQtyWidth = value; OnPropertyChanged(nameof(QuotAltQtyWidth)); validateProperty(nameof(QuotAltQtyWidth)); }
        }

        private bool _quotDueDateRequired;
        public bool QuotDueDateRequired
        {
            get => _quotDueDateRequired;
            set { _quotDueDateRequired = value; OnPropertyChanged(nameof(QuotDueDateRequired)); OnPropertyChanged(nameof(IsQuotDueDateWidthVisible)); }
        }

        private string? _quotDueDateWidth;
        public string? QuotDueDateWidth
        {
            get => _quotDueDateWidth;
            set { _quotDueDateWidth = value; OnPropertyChanged(nameof(QuotDueDateWidth)); validateProperty(nameof(QuotDueDateWidth)); }
        }

        // ==================== Order Reference Properties ====================

        private bool _orderRefNoRequired;
        /// <summary>
        /// Order fields follow the Quotation pattern: initializeDefaults sets them only when no
        /// saved configuration applies, and no mapper copies them to or from the DTO.
        /// </summary>
        public bool OrderRefNoRequired
        {
            get => _orderRefNoRequired;
            set { _orderRefNoRequired = value; OnPropertyChanged(nameof(OrderRefNoRequired)); OnPropertyChanged(nameof(IsOrderRefNoWidthVisible)); }
        }

        private string? _orderRefNoWidth;
        public string? OrderRefNoWidth
        {
            get => _orderRefNoWidth;
            set { _orderRefNoWidth = value; OnPropertyChanged(nameof(OrderRefNoWidth)); validateProperty(nameof(OrderRefNoWidth)); }
        }

        private bool _orderMainQtyRequired;
        public bool OrderMainQtyRequired
        {
            get => _orderMainQtyRequired;
            set { _orderMainQtyRequired = value; OnPropertyChanged(nameof(OrderMainQtyRequired)); OnPropertyChanged(nameof(IsOrderMainQtyWidthVisible)); }
        }

        private string? _orderMainQtyWidth;
        public string? OrderMainQtyWidth
        {
            get => _orderMainQtyWidth;
            set { _orderMainQtyWidth = value; OnPropertyChanged(nameof(OrderMainQtyWidth)); validateProperty(nameof(OrderMainQtyWidth)); }
        }

        private bool _orderAltQtyRequired;
        public bool OrderAltQtyRequired
        {
            get => _orderAltQtyRequired;
            set { _orderAltQtyRequired = value; OnPropertyChanged(nameof(OrderAltQtyRequired)); OnPropertyChanged(nameof(IsOrderAltQtyWidthVisible)); }
        }

        private string? _orderAltQtyWidth;
        public string? OrderAltQtyWidth
        {
            get => _orderAltQtyWidth;
            set { _orderAltQtyWidth = value; OnPropertyChanged(nameof(OrderAltQtyWidth)); validateProperty(nameof(OrderAltQtyWidth)); }
        }

        private bool _orderDueDateRequired;
        public bool OrderDueDateRequired
        {
            get => _orderDueDateRequired;
            set { _orderDueDateRequired = value; OnPropertyChanged(nameof(OrderDueDateRequired)); OnPropertyChanged(nameof(IsOrderDueDateWidthVisible)); }
        }

        private string? _orderDueDateWidth;
        public string? OrderDueDateWidth
        {
            get => _orderDueDateWidth;
            set { _orderDueDateWidth = value; OnPropertyChanged(nameof(OrderDueDateWidth)); validateProperty(nameof(OrderDueDateWidth)); }
        }

        // ==================== Challan Reference Properties ====================

        private bool _challanRefNoRequired;
        /// <summary>
        /// Challan fields follow the same pattern as Order, with a fifth field for a second due
        /// date.
        /// </summary>
        public bool ChallanRefNoRequired
        {
            get => _challanRefNoRequired;
            set { _challanRefNoRequired = value; OnPropertyChanged(nameof(ChallanRefNoRequired)); OnPropertyChanged(nameof(IsChallanRefNoWidthVisible)); }
        }

        private string? _challanRefNoWidth;
        public string? ChallanRefNoWidth
        {
            get => _challanRefNoWidth;
            set { _challanRefNoWidth = value; OnPropertyChanged(nameof(ChallanRefNoWidth)); validateProperty(nameof(ChallanRefNoWidth)); }
        }

        private bool _challanMainQtyRequired;
        public bool ChallanMainQtyRequired
        {
            get => _challanMainQtyRequired;
            set { _challanMainQtyRequired = value; OnPropertyChanged(nameof(ChallanMainQtyRequired)); OnPropertyChanged(nameof(IsChallanMainQtyWidthVisible)); }
        }

        private string? _challanMainQtyWidth;
        public string? ChallanMainQtyWidth
        {
            get => _challanMainQtyWidth;
            set { _challanMainQtyWidth = value; OnPropertyChanged(nameof(ChallanMainQtyWidth)); validateProperty(nameof(ChallanMainQtyWidth)); }
        }

        private bool _challanAltQtyRequired;
        public bool ChallanAltQtyRequired
        {
            get => _challanAltQtyRequired;
            set { _challanAltQtyRequired = value; OnPropertyChanged(nameof(ChallanAltQtyRequired)); OnPropertyChanged(nameof(IsChallanAltQtyWidthVisible)); }
        }

        private string? _challanAltQtyWidth;
        public string? ChallanAltQtyWidth
        {
            get => _challanAltQtyWidth;
            set { _challanAltQtyWidth = value; OnPropertyChanged(nameof(ChallanAltQtyWidth)); validateProperty(nameof(ChallanAltQtyWidth)); }
        }

        private bool _challanDueDateRequired;
        public bool ChallanDueDateRequired
        {
            get => _challanDueDateRequired;
            set { _challanDueDateRequired = value; OnPropertyChanged(nameof(ChallanDueDateRequired)); OnPropertyChanged(nameof(IsChallanDueDateWidthVisible)); }
        }

        private string? _challanDueDateWidth;
        public string? ChallanDueDateWidth
        {
            get => _challanDueDateWidth;
            set { _challanDueDateWidth = value; OnPropertyChanged(nameof(ChallanDueDateWidth)); validateProperty(nameof(ChallanDueDateWidth)); }
        }

        private bool _challanDueDate2Required;
        public bool ChallanDueDate2Required
        {
            get => _challanDueDate2Required;
            set { _challanDueDate2Required = value; OnPropertyChanged(nameof(ChallanDueDate2Required)); OnPropertyChanged(nameof(IsChallanDueDate2WidthVisible)); }
        }

        private string? _challanDueDate2Width;
        public string? ChallanDueDate2Width
        {
            get => _challanDueDate2Width;
            set { _challanDueDate2Width = value; OnPropertyChanged(nameof(ChallanDueDate2Width)); validateProperty(nameof(ChallanDueDate2Width)); }
        }

        // ==================== Parameterized Stock Details Properties ====================

        private bool _paramValue1Required;
        /// <summary>
        /// Param. Stock has the widest DTO mapping. Values and aliases have their own slots, while
        /// quantities and prices reuse the serial-number slots listed in loadParamStockConfig.
        /// </summary>
        public bool ParamValue1Required
        {
            get => _paramValue1Required;
            set { _paramValue1Required = value; OnPropertyChanged(nameof(ParamValue1Required)); OnPropertyChanged(nameof(IsParamValue1WidthVisible)); }
        }

        private string? _paramValue1Width;
        public string? ParamValue1Width
        {
            get => _paramValue1Width;
            set { _paramValue1Width = value; OnPropertyChanged(nameof(ParamValue1Width)); validateProperty(nameof(ParamValue1Width)); }
        }

        private bool _paramAlias1Required;
        public bool ParamAlias1Required
        {
            get => _paramAlias1Required;
            set { _paramAlias1Required = value; OnPropertyChanged(nameof(ParamAlias1Required)); OnPropertyChanged(nameof(IsParamAlias1WidthVisible)); }
        }

        private string? _paramAlias1Width;
        public string? ParamAlias1Width
        {
            get => _paramAlias1Width;
            set { _paramAlias1Width = value; OnPropertyChanged(nameof(ParamAlias1Width)); validateProperty(nameof(ParamAlias1Width)); }
        }

        /// <summary>
        /// Main quantity has no company-setting gate and is mapped without any setting check on
        /// both load and save.
        /// </summary>
        private bool _paramMainQtyRequired;
        public bool ParamMainQtyRequired
        {
            get => _paramMainQtyRequired;
            set { _paramMainQtyRequired = value; OnPropertyChanged(nameof(ParamMainQtyRequired)); OnPropertyChanged(nameof(IsParamMainQtyWidthVisible)); }
        }

        private string? _paramMainQtyWidth;
        public string? ParamMainQtyWidth
        {
            get => _paramMainQtyWidth;
            set { _paramMainQtyWidth = value; OnPropertyChanged(nameof(ParamMainQtyWidth)); validateProperty(nameof(ParamMainQtyWidth)); }
        }

        private bool _paramValue2Required;
        public bool ParamValue2Required
        {
            get => _paramValue2Required;
            set { _paramValue2Required = value; OnPropertyChanged(nameof(ParamValue2Required)); OnPropertyChanged(nameof(IsParamValue2WidthVisible)); }
        }

        private string? _paramValue2Width;
        public string? ParamValue2Width
        {
            get => _paramValue2Width;
            set { _paramValue2Width = value; OnPropertyChanged(nameof(ParamValue2Width)); validateProperty(nameof(ParamValue2Width)); }
        }

        private bool _paramAlias2Required;
        public bool ParamAlias2Required
        {
            get => _paramAlias2Required;
            set { _paramAlias2Required = value; OnPropertyChanged(nameof(ParamAlias2Required)); OnPropertyChanged(nameof(IsParamAlias2WidthVisible)); }
        }

        private string? _paramAlias2Width;
        public string? ParamAlias2Width
        {
            get => _paramAlias2Width;
            set { _paramAlias2Width = value; OnPropertyChanged(nameof(ParamAlias2Width)); validateProperty(nameof(ParamAlias2Width)); }
        }


        private bool _paramValue3Required;
        public bool ParamValue3Required
        {
            get => _paramValue3Required;
            set { _paramValue3Required = value; OnPropertyChanged(nameof(ParamValue3Required)); OnPropertyChanged(nameof(IsParamValue3WidthVisible)); }
        }

        private string? _paramValue3Width;
        public string? ParamValue3Width
        {
            get => _paramValue3Width;
            set { _paramValue3Width = value; OnPropertyChanged(nameof(ParamValue3Width)); validateProperty(nameof(ParamValue3Width)); }
        }

        private bool _paramAlias3Required;
        public bool ParamAlias3Required
        {
            get => _paramAlias3Required;
            set { _paramAlias3Required = value; OnPropertyChanged(nameof(ParamAlias3Required)); OnPropertyChanged(nameof(IsParamAlias3WidthVisible)); }
        }

        private string? _paramAlias3Width;
        public string? ParamAlias3Width
        {
            get => _paramAlias3Width;
            set { _paramAlias3Width = value; OnPropertyChanged(nameof(ParamAlias3Width)); validateProperty(nameof(ParamAlias3Width)); }
        }

        private bool _paramValue4Required;
        public bool ParamValue4Required
        {
            get => _paramValue4Required;
            set { _paramValue4Required = value; OnPropertyChanged(nameof(ParamValue4Required)); OnPropertyChanged(nameof(IsParamValue4WidthVisible)); }
        }

        private string? _paramValue4Width;
        public string? ParamValue4Width
        {
            get => _paramValue4Width;
            set { _paramValue4Width = value; OnPropertyChanged(nameof(ParamValue4Width)); validateProperty(nameof(ParamValue4Width)); }
        }

        private bool _paramAlias4Required;
        public bool ParamAlias4Required
        {
            get => _paramAlias4Required;
            set { _paramAlias4Required = value; OnPropertyChanged(nameof(ParamAlias4Required)); OnPropertyChanged(nameof(IsParamAlias4WidthVisible)); }
        }

        private string? _paramAlias4Width;
        public string? ParamAlias4Width
        {
            get => _paramAlias4Width;
            set { _paramAlias4Width = value; OnPropertyChanged(nameof(ParamAlias4Width)); validateProperty(nameof(ParamAlias4Width)); }
        }

        private bool _paramValue5Required;
        public bool ParamValue5Required
        {
            get => _paramValue5Required;
            set { _paramValue5Required = value; OnPropertyChanged(nameof(ParamValue5Required)); OnPropertyChanged(nameof(IsParamValue5WidthVisible)); }
        }

        private string? _paramValue5Width;
        public string? ParamValue5Width
        {
            get => _paramValue5Width;
            set { _paramValue5Width = value; OnPropertyChanged(nameof(ParamValue5Width)); validateProperty(nameof(ParamValue5Width)); }
        }

        private bool _paramAlias5Required;
        public bool ParamAlias5Required
        {
            get => _paramAlias5Required;
            set { _paramAlias5Required = value; OnPropertyChanged(nameof(ParamAlias5Required)); OnPropertyChanged(nameof(IsParamAlias5WidthVisible)); }
        }

        private string? _paramAlias5Width;
        public string? ParamAlias5Width
        {
            get => _paramAlias5Width;
            set { _paramAlias5Width = value; OnPropertyChanged(nameof(ParamAlias5Width)); validateProperty(nameof(ParamAlias5Width)); }
        }

        /// <summary>
        /// Barcode number is gated by EnableParamBCNGeneration and stored in the DTO's BCN slot.
        /// </summary>
        private bool _paramBarcodeNoRequired;
        public bool ParamBarcodeNoRequired
        {
            get => _paramBarcodeNoRequired;
            set { _paramBarcodeNoRequired = value; OnPropertyChanged(nameof(ParamBarcodeNoRequired)); OnPropertyChanged(nameof(IsParamBarcodeNoWidthVisible)); }
        }

        private string? _paramBarcodeNoWidth;
        public string? ParamBarcodeNoWidth
        {
            get => _paramBarcodeNoWidth;
            set { _paramBarcodeNoWidth = value; OnPropertyChanged(nameof(ParamBarcodeNoWidth)); validateProperty(nameof(ParamBarcodeNoWidth)); }
        }

        private bool _paramAltQtyRequired;
        public bool ParamAltQtyRequired
        {
            get => _paramAltQtyRequired;
            set { _paramAltQtyRequired = value; OnPropertyChanged(nameof(ParamAltQtyRequired)); OnPropertyChanged(nameof(IsParamAltQtyWidthVisible)); }
        }

        private string? _paramAltQtyWidth;
        public string? ParamAltQtyWidth
        {
            get => _paramAltQtyWidth;
            set { _paramAltQtyWidth = value; OnPropertyChanged(nameof(ParamAltQtyWidth)); validateProperty(nameof(ParamAltQtyWidth)); }
        }

        private bool _paramSalesPriceRequired;
        public bool ParamSalesPriceRequired
        {
            get => _paramSalesPriceRequired;
            set { _paramSalesPriceRequired = value; OnPropertyChanged(nameof(ParamSalesPriceRequired)); OnPropertyChanged(nameof(IsParamSalesPriceWidthVisible)); }
        }

        private string? _paramSalesPriceWidth;
        public string? ParamSalesPriceWidth
        {
            get => _paramSalesPriceWidth;
            set { _paramSalesPriceWidth = value; OnPropertyChanged(nameof(ParamSalesPriceWidth)); validateProperty(nameof(ParamSalesPriceWidth)); }
        }

        private bool _paramTranPriceRequired;
        public bool ParamTranPriceRequired
        {
            get => _paramTranPriceRequired;
            set { _paramTranPriceRequired = value; OnPropertyChanged(nameof(ParamTranPriceRequired)); OnPropertyChanged(nameof(IsParamTranPriceWidthVisible)); }
        }

        private string? _paramTranPriceWidth;
        public string? ParamTranPriceWidth
        {
            get => _paramTranPriceWidth;
            set { _paramTranPriceWidth = value; OnPropertyChanged(nameof(ParamTranPriceWidth)); validateProperty(nameof(ParamTranPriceWidth)); }
        }

        private bool _paramPriceRequired;
        /// <summary>
        /// Price and amount share the InputPriceValueForParam gate and map to the DTO's
        /// PriceReq/PriceChar and AmountReq/AmountChar.
        /// </summary>
        public bool ParamPriceRequired
        {
            get => _paramPriceRequired;
            set { _paramPriceRequired = value; OnPropertyChanged(nameof(ParamPriceRequired)); OnPropertyChanged(nameof(IsParamPriceWidthVisible)); }
        }

        private string? _paramPriceWidth;
        public string? ParamPriceWidth
        {
            get => _paramPriceWidth;
            set { _paramPriceWidth = value; OnPropertyChanged(nameof(ParamPriceWidth)); validateProperty(nameof(ParamPriceWidth)); }
        }

        private bool _paramAmountRequired;
        public bool ParamAmountRequired
        {
            get => _paramAmountRequired;
            set { _paramAmountRequired = value; OnPropertyChanged(nameof(ParamAmountRequired)); OnPropertyChanged(nameof(IsParamAmountWidthVisible)); }
        }

        private string? _paramAmountWidth;
        public string? ParamAmountWidth
        {
            get => _paramAmountWidth;
            set { _paramAmountWidth = value; OnPropertyChanged(nameof(ParamAmountWidth)); validateProperty(nameof(ParamAmountWidth)); }
        }

        /// <summary>
        /// The concatenate-names flag is saved as DTO.ConcatenateParamNameAlso. Its width is
        /// validated, but no mapper stores it.
        /// </summary>
        private bool _concatParamNameRequired;
        public bool ConcatParamNameRequired
        {
            get => _concatParamNameRequired;
            set { _concatParamNameRequired = value; OnPropertyChanged(nameof(ConcatParamNameRequired)); OnPropertyChanged(nameof(IsConcatParamNameWidthVisible)); }
        }

        private string? _concatParamNameWidth;
        public string? ConcatParamNameWidth
        {
            get => _concatParamNameWidth;
            set { _concatParamNameWidth = value; OnPropertyChanged(nameof(ConcatParamNameWidth)); validateProperty(nameof(ConcatParamNameWidth)); }
        }

        // ==================== Cost Centre Details Properties ====================

        private bool _costCentreNameRequired;
        /// <summary>
        /// Cost Centre name, amount and short narration map to the DTO's ItemSN, MainQty and
        /// SNAltQty slots.
        /// </summary>
        public bool CostCentreNameRequired
        {
            get => _costCentreNameRequired;
            set { _costCentreNameRequired = value; OnPropertyChanged(nameof(CostCentreNameRequired)); OnPropertyChanged(nameof(IsCostCentreNameWidthVisible)); }
        }

        private string? _costCentreNameWidth;
        public string? CostCentreNameWidth
        {
            get => _costCentreNameWidth;
            set { _costCentreNameWidth = value; OnPropertyChanged(nameof(CostCentreNameWidth)); validateProperty(nameof(CostCentreNameWidth)); }
        }

        private bool _costCentreAmountRequired;
        public bool CostCentreAmountRequired
        {
            get => _costCentreAmountRequired;
            set { _costCentreAmountRequired = value; OnPropertyChanged(nameof(CostCentreAmountRequired)); OnPropertyChanged(nameof(IsCostCentreAmountWidthVisible)); }
        }

        private string? _costCentreAmountWidth;
        public string? CostCentreAmountWidth
        {
            get => _costCentreAmountWidth;
            set { _costCentreAmountWidth = value; OnPropertyChanged(nameof(CostCentreAmountWidth)); validateProperty(nameof(CostCentreAmountWidth)); }
        }

        private bool _costCentreShortNarrationRequired;
        public bool CostCentreShortNarrationRequired
        {
            get => _costCentreShortNarrationRequired;
            set { _costCentreShortNarrationRequired = value; OnPropertyChanged(nameof(CostCentreShortNarrationRequired)); OnPropertyChanged(nameof(IsCostCentreShortNarrationWidthVisible)); }
        }

        private string? _costCentreShortNarrationWidth;
        public string? CostCentreShortNarrationWidth
        {
            get => _costCentreShortNarrationWidth;
            set { _costCentreShortNarrationWidth = value; OnPropertyChanged(nameof(CostCentreShortNarrationWidth)); validateProperty(nameof(CostCentreShortNarrationWidth)); }
        }

        // ==================== Sub Ledger Reference Properties ====================

        private bool _subLedgerNameRequired;
        /// <summary>
        /// Sub Ledger uses the same three DTO slots as Cost Centre: the name goes to ItemSN, the
        /// amount to MainQty and the short narration to SNAltQty.
        /// </summary>
        public bool SubLedgerNameRequired
        {
            get => _subLedgerNameRequired;
            set { _subLedgerNameRequired = value; OnPropertyChanged(nameof(SubLedgerNameRequired)); OnPropertyChanged(nameof(IsSubLedgerNameWidthVisible)); }
        }

        private string? _subLedgerNameWidth;
        public string? SubLedgerNameWidth
        {
            get => _subLedgerNameWidth;
            set { _subLedgerNameWidth = value; OnPropertyChanged(nameof(SubLedgerNameWidth)); validateProperty(nameof(SubLedgerNameWidth)); }
        }

        private bool _subLedgerAmountRequired;
        public bool SubLedgerAmountRequired
        {
            get => _subLedgerAmountRequired;
            set { _subLedgerAmountRequired = value; OnPropertyChanged(nameof(SubLedgerAmountRequired)); OnPropertyChanged(nameof(IsSubLedgerAmountWidthVisible)); }
        }

        private string? _subLedgerAmountWidth;
        public string? SubLedgerAmountWidth
        {
            get => _subLedgerAmountWidth;
            set { _subLedgerAmountWidth = value; OnPropertyChanged(nameof(SubLedgerAmountWidth)); validateProperty(nameof(SubLedgerAmountWidth)); }
        }

        private bool _subLedgerShortNarrationRequired;
        public bool SubLedgerShortNarrationRequired
        {
            get => _subLedgerShortNarrationRequired;
            set { _subLedgerShortNarrationRequired = value; OnPropertyChanged(nameof(SubLedgerShortNarrationRequired)); OnPropertyChanged(nameof(IsSubLedgerShortNarrationWidthVisible)); }
        }

        private string? _subLedgerShortNarrationWidth;
        public string? SubLedgerShortNarrationWidth
        {
            get => _subLedgerShortNarrationWidth;
            set { _subLedgerShortNarrationWidth = value; OnPropertyChanged(nameof(SubLedgerShortNarrationWidth)); validateProperty(nameof(SubLedgerShortNarrationWidth)); }
        }

        // ==================== Job Work Details Properties ====================

        private bool _jobIdRequired;
        /// <summary>
        /// Job Work fields take their values from initializeDefaults only. Job Work modes are not
        /// persisted, so nothing loads or saves them.
        /// </summary>
        public bool JobIdRequired
        {
            get => _jobIdRequired;
            set { _jobIdRequired = value; OnPropertyChanged(nameof(JobIdRequired)); OnPropertyChanged(nameof(IsJobIdWidthVisible)); }
        }

        private string? _jobIdWidth;
        public string? JobIdWidth
        {
            get => _jobIdWidth;
            set { _jobIdWidth = value; OnPropertyChanged(nameof(JobIdWidth)); validateProperty(nameof(JobIdWidth)); }
        }

        private bool _jobItemNameRequired;
        public bool JobItemNameRequired
        {
            get => _jobItemNameRequired;
            set { _jobItemNameRequired = value; OnPropertyChanged(nameof(JobItemNameRequired)); OnPropertyChanged(nameof(IsJobItemNameWidthVisible)); }
        }

        private string? _jobItemNameWidth;
        public string? JobItemNameWidth
        {
            get => _jobItemNameWidth;
            set { _jobItemNameWidth = value; OnPropertyChanged(nameof(JobItemNameWidth)); validateProperty(nameof(JobItemNameWidth)); }
        }

        private bool _jobMainQtyRequired;
        public bool JobMainQtyRequired
        {
            get => _jobMainQtyRequired;
            set { _jobMainQtyRequired = value; OnPropertyChanged(nameof(JobMainQtyRequired)); OnPropertyChanged(nameof(IsJobMainQtyWidthVisible)); }
        }

        private string? _jobMainQtyWidth;
        public string? JobMainQtyWidth
        {
            get => _jobMainQtyWidth;
            set { _jobMainQtyWidth = value; OnPropertyChanged(nameof(JobMainQtyWidth)); validateProperty(nameof(JobMainQtyWidth)); }
        }

        private bool _jobAltQtyRequired;
        public bool JobAltQtyRequired
        {
            get => _jobAltQtyRequired;
            set { _jobAltQtyRequired = value; OnPropertyChanged(nameof(JobAltQtyRequired)); OnPropertyChanged(nameof(IsJobAltQtyWidthVisible)); }
        }

        private string? _jobAltQtyWidth;
        public string? JobAltQtyWidth
        {
            get => _jobAltQtyWidth;
            set { _jobAltQtyWidth = value; OnPropertyChanged(nameof(JobAltQtyWidth)); validateProperty(nameof(JobAltQtyWidth)); }
        }

        private bool _jobWastageMainQtyRequired;
        public bool JobWastageMainQtyRequired
        {
            get => _jobWastageMainQtyRequired;
            set { _jobWastageMainQtyRequired = value; OnPropertyChanged(nameof(JobWastageMainQtyRequired)); OnPropertyChanged(nameof(IsJobWastageMainQtyWidthVisible)); }
        }

        private string? _jobWastageMainQtyWidth;
        public string? JobWastageMainQtyWidth
        {
            get => _jobWastageMainQtyWidth;
            set { _jobWastageMainQtyWidth = value; OnPropertyChanged(nameof(JobWastageMainQtyWidth)); validateProperty(nameof(JobWastageMainQtyWidth)); }
        }

        private bool _jobWastageAltQtyRequired;
        public bool JobWastageAltQtyRequired
        {
            get => _jobWastageAltQtyRequired;
            set { _jobWastageAltQtyRequired = value; OnPropertyChanged(nameof(JobWastageAltQtyRequired)); OnPropertyChanged(nameof(IsJobWastageAltQtyWidthVisible)); }
        }

        private string? _jobWastageAltQtyWidth;
        public string? JobWastageAltQtyWidth
        {
            get => _jobWastageAltQtyWidth;
            set { _jobWastageAltQtyWidth = value; OnPropertyChanged(nameof(JobWastageAltQtyWidth)); validateProperty(nameof(JobWastageAltQtyWidth)); }
        }

        private bool _jobAmountRequired;
        public bool JobAmountRequired
        {
            get => _jobAmountRequired;
            set { _jobAmountRequired = value; OnPropertyChanged(nameof(JobAmountRequired)); OnPropertyChanged(nameof(IsJobAmountWidthVisible)); }
        }

        private string? _jobAmountWidth;
        public string? JobAmountWidth
        {
            get => _jobAmountWidth;
            set { _jobAmountWidth = value; OnPropertyChanged(nameof(JobAmountWidth)); validateProperty(nameof(JobAmountWidth)); }
        }

        private bool _jobWastageAmountRequired;
        public bool JobWastageAmountRequired
        {
            get => _jobWastageAmountRequired;
            set { _jobWastageAmountRequired = value; OnPropertyChanged(nameof(JobWastageAmountRequired)); OnPropertyChanged(nameof(IsJobWastageAmountWidthVisible)); }
        }

        private string? _jobWastageAmountWidth;
        public string? JobWastageAmountWidth
        {
            get => _jobWastageAmountWidth;
            set { _jobWastageAmountWidth = value; OnPropertyChanged(nameof(JobWastageAmountWidth)); validateProperty(nameof(JobWastageAmountWidth)); }
        }

        private bool _jobRemarksRequired;
        public bool JobRemarksRequired
        {
            get => _jobRemarksRequired;
            set { _jobRemarksRequired = value; OnPropertyChanged(nameof(JobRemarksRequired)); OnPropertyChanged(nameof(IsJobRemarksWidthVisible)); }
        }

        private string? _jobRemarksWidth;
        public string? JobRemarksWidth
        {
            get => _jobRemarksWidth;
            set { _jobRemarksWidth = value; OnPropertyChanged(nameof(JobRemarksWidth)); validateProperty(nameof(JobRemarksWidth)); }
        }

        // ==================== Item Group Summary Details Properties ====================

        private bool _itemGroupNameRequired;
        /// <summary>
        /// Item Group Summary fields also come only from initializeDefaults, since their modes are
        /// not persisted.
        /// </summary>
        public bool ItemGroupNameRequired
        {
            get => _itemGroupNameRequired;
            set { _itemGroupNameRequired = value; OnPropertyChanged(nameof(ItemGroupNameRequired)); OnPropertyChanged(nameof(IsItemGroupNameWidthVisible)); }
        }

        private string? _itemGroupNameWidth;
        public string? ItemGroupNameWidth
        {
            get => _itemGroupNameWidth;
            set { _itemGroupNameWidth = value; OnPropertyChanged(nameof(ItemGroupNameWidth)); validateProperty(nameof(ItemGroupNameWidth)); }
        }

        private bool _itemGroupMainQtyRequired;
        public bool ItemGroupMainQtyRequired
        {
            get => _itemGroupMainQtyRequired;
            set { _itemGroupMainQtyRequired = value; OnPropertyChanged(nameof(ItemGroupMainQtyRequired)); OnPropertyChanged(nameof(IsItemGroupMainQtyWidthVisible)); }
        }

        private string? _itemGroupMainQtyWidth;
        public string? ItemGroupMainQtyWidth
        {
            get => _itemGroupMainQtyWidth;
            set { _itemGroupMainQtyWidth = value; OnPropertyChanged(nameof(ItemGroupMainQtyWidth)); validateProperty(nameof(ItemGroupMainQtyWidth)); }
        }

        private bool _itemGroupAltQtyRequired;
        public bool ItemGroupAltQtyRequired
        {
            get => _itemGroupAltQtyRequired;
            set { _itemGroupAltQtyRequired = value; OnPropertyChanged(nameof(ItemGroupAltQtyRequired)); OnPropertyChanged(nameof(IsItemGroupAltQtyWidthVisible)); }
        }

        private string? _itemGroupAltQtyWidth;
        public string? ItemGroupAltQtyWidth
        {
            get => _itemGroupAltQtyWidth;
            set { _itemGroupAltQtyWidth = value; OnPropertyChanged(nameof(ItemGroupAltQtyWidth)); validateProperty(nameof(ItemGroupAltQtyWidth)); }
        }

        private bool _itemGroupAvgPriceRequired;
        public bool ItemGroupAvgPriceRequired
        {
            get => _itemGroupAvgPriceRequired;
            set { _itemGroupAvgPriceRequired = value; OnPropertyChanged(nameof(ItemGroupAvgPriceRequired)); OnPropertyChanged(nameof(IsItemGroupAvgPriceWidthVisible)); }
        }

        private string? _itemGroupAvgPriceWidth;
        public string? ItemGroupAvgPriceWidth
        {
            get => _itemGroupAvgPriceWidth;
            set { _itemGroupAvgPriceWidth = value; OnPropertyChanged(nameof(ItemGroupAvgPriceWidth)); validateProperty(nameof(ItemGroupAvgPriceWidth)); }
        }

        private bool _itemGroupAmountRequired;
        public bool ItemGroupAmountRequired
        {
            get => _itemGroupAmountRequired;
            set { _itemGroupAmountRequired = value; OnPropertyChanged(nameof(ItemGroupAmountRequired)); OnPropertyChanged(nameof(IsItemGroupAmountWidthVisible)); }
        }

        private string? _itemGroupAmountWidth;
        public string? ItemGroupAmountWidth
        {
            get => _itemGroupAmountWidth;
            set { _itemGroupAmountWidth = value; OnPropertyChanged(nameof(ItemGroupAmountWidth)); validateProperty(nameof(ItemGroupAmountWidth)); }
        }

        /// <summary>
        /// Assigned at the end of the constructor, after defaults and any saved configuration are
        /// in place. It is bound to executeSave, with canExecuteSave as its guard.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Order matters here. The service must be resolved before initializeDefaults, which checks
        /// it to decide whether hard-coded values apply. initializeDefaults must run before
        /// loadConfig, so the mode's option list exists when applyPrintingOption picks an entry.
        /// </summary>
        public frmItemSNPrintDetViewModel(PrintConfigMode mode)
        {
            // Stored first, because every Is*Mode flag read below depends on it.
            _mode = mode;

            // Each listed mode has its own title, with " (For Reports)" added for Reports values;
            // any mode without an arm gets the generic title.
            string pageTitle = mode switch
            {
                PrintConfigMode.ItemSrNoReports => "Item Serial No. Details Printing Configuration (For Reports)",
                PrintConfigMode.ItemSrNoDocuments => "Item Serial No. Details Printing Configuration",
                PrintConfigMode.BillReferenceReports => "Bill Details Printing Configuration (For Reports)",
                PrintConfigMode.BillReferenceDocuments => "Bill Details Printing Configuration",
                PrintConfigMode.BatchDetailsReports => "Batch Details Printing Configuration (For Reports)",
                PrintConfigMode.BatchDetailsDocuments => "Batch Details Printing Configuration",
                PrintConfigMode.QuotationDetailsReports => "Quotation Details Printing Configuration (For Reports)",
                PrintConfigMode.QuotationDetailsDocuments => "Quotation Details Printing Configuration",
                PrintConfigMode.OrderDetailsReports => "Order Details Printing Configuration (For Reports)",
                PrintConfigMode.OrderDetailsDocuments => "Order Details Printing Configuration",
                PrintConfigMode.ChallanDetailsReports => "Challan Details Printing Configuration (For Reports)",
                PrintConfigMode.ChallanDetailsDocuments => "Challan Details Printing Configuration",
                PrintConfigMode.ParamStockDetailsReports => "Parameterized Stock Details Printing Configuration (For Reports)",
                PrintConfigMode.ParamStockDetailsDocuments => "Parameterized Stock Details Printing Configuration",
                PrintConfigMode.CostCentreDetailsDocuments => "Cost Centre Printing Configuration",
                PrintConfigMode.SubLedgerDetailsDocuments => "Sub Ledger Printing Configuration",
                PrintConfigMode.JobWorkDetailsReports => "Job Work Details Printing Configuration (For Reports)",
                PrintConfigMode.JobWorkDetailsDocuments => "Job Work Details Printing Configuration",
                PrintConfigMode.ItemGroupSummaryDetailsReports => "Item Group Summary Details Printing Configuration (For Reports)",
                PrintConfigMode.ItemGroupSummaryDetailsDocuments => "Item Group Summary Details Printing Configuration",
                _ => "Printing Configuration"
            };

            // The title bar is built before defaults load, so it shows the mode's title from the
            // start; the star button is turned off.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = pageTitle,
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage
                        ("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage
                        ("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage
                        ("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // Initialize the printing options list for the dropdown
            PrintingOptionsList = new List<string>
            {
                "Use separate line for each Sr. No.",
                "Concatenate all Serial No."
            };

            // If this yields null, the screen still opens, but it falls back to defaults and
            // cannot save.
            _printingService = ServiceRegistry.Resolve<Controller.Printing.Services.PrintingService>();
            initializeDefaults();
            // Runs after defaults, so loaded values overwrite them. It does nothing for
            // unpersisted modes or when there is no service.
            loadConfig();

            // Created only after loadConfig, so no command exists while loaded values are being
            // assigned through the setters.
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
        }

        /// <summary>
        /// Sets the printing option list for the mode and, for modes whose values are not
        /// loaded from a saved configuration, the default required flags and widths.
        /// Called once from the constructor before loading any persisted config.
        /// </summary>
        private void initializeDefaults()
        {
            // ─── Printing Option dropdown ────────────────────────────────────
            // Reports modes get a mode-specific list and default.
            // Documents mode uses single-option list for modes without choice.

            if (IsBillReferenceMode)
            {
                // Bill, Cost Centre and Sub Ledger offer both choices for either mode value and
                // default to the separate-line option.
                PrintingOptionsList = new List<string>
                {
                    "Use separate line for each Bill No.",
                    "Concatenate all Bill Nos."
                };
                SelectedPrintingOption = "Use separate line for each Bill No.";
            }
            else if (IsCostCentreDetailsMode)
            {
                PrintingOptionsList = new List<string>
                {
                    "Use separate line for each Cost Centre.",
                    "Concatenate all Cost Centres."
                };
                SelectedPrintingOption = "Use separate line for each Cost Centre.";
            }
            else if (IsSubLedgerDetailsMode)
            {
                PrintingOptionsList = new List<string>
                {
                    "Use separate line for each Sub Ledger.",
                    "Concatenate all Sub Ledgers."
                };
                SelectedPrintingOption = "Use separate line for each Sub Ledger.";
            }
            else if (IsParamStockDetailsMode)
            {
                // Param. Stock, Batch and Item - Serial No. give Reports both choices but leave
                // Documents a single concatenate entry. In Documents mode, loading can only pick
                // that entry, so the width boxes stay hidden.
                if (IsReportsMode)
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Use separate line for each Param. entry",
                        "Concatenate all Param. entries"
                    };
                    SelectedPrintingOption = "Use separate line for each Param. entry";
                }
                else
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Concatenate all Param. entries"
                    };
                    // The sole entry is one of the exact captions IsWidthColumnVisible treats as
                    // concatenate, so every Param. Stock width box is hidden in this mode.
                    SelectedPrintingOption = "Concatenate all Param. entries";
                }
            }
            else if (IsBatchDetailsMode)
            {
                if (IsReportsMode)
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Use separate line for each Batch No.",
                        "Concatenate all Batch Nos."
                    };
                    SelectedPrintingOption = "Use separate line for each Batch No.";
                }
                else
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Concatenate all Batch Nos."
                    };
                    SelectedPrintingOption = "Concatenate all Batch Nos.";
                }
            }
            else if (IsItemSNMode)
            {
                if (IsReportsMode)
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Use separate line for each Sr. No.",
                        "Concatenate all Serial Nos."
                    };
                    SelectedPrintingOption = "Use separate line for each Sr. No.";
                }
                else
                {
                    PrintingOptionsList = new List<string>
                    {
                        "Concatenate all Serial Nos."
                    };
                    SelectedPrintingOption = "Concatenate all Serial Nos.";
                }
            }
            else
            {
                // Other modes: no printing option choice
                SelectedPrintingOption = "Select Options";
            }

            // Persisted modes take their values from loadConfig; the numeric
            // defaults below apply only when nothing will be loaded.
            if (isPersisted(_mode) && _printingService != null) return;

            // Item - Serial No. modes: only the serial number is pre-checked.
            if (IsItemSNMode)
            {
                // Reached for Item - Serial No. Reports, or for Documents without a service.
                // Unchecked fields still get width 15, which the box shows when the field is
                // checked later.
                ItemSerialNumberRequired = true;
                ItemSerialNumberWidth = "15";
                AltQuantityRequired = false; AltQuantityWidth = "15";
                MRPRequired = false; MRPWidth = "15";
                SalesPriceRequired = false; SalesPriceWidth = "15";
                DescriptionRequired = false; DescriptionWidth = "15";
                WarrantyMonthRequired = false; WarrantyMonthWidth = "15";
                WarrantyDateRequired = false; WarrantyDateWidth = "15";
                return;
            }

            // Bill Reference modes: only the bill number is pre-checked.
            if (IsBillReferenceMode)
            {
                // Unlike the other families, unchecked bill fields get width "0", which passes
                // validation and which width(string) reads as 0.
                BillRefNoRequired = true; BillRefNoWidth = "15";
                BillRefDateRequired = false; BillRefDateWidth = "0";
                RefAmountRequired = false; RefAmountWidth = "0";
                RefGroupRequired = false; RefGroupWidth = "0";
                DueDateRequired = false; DueDateWidth = "0";
                RefNarrationRequired = false; RefNarrationWidth = "0";
                return;
            }

            // Batch Details modes: 2 cols; all width zones active.
            if (IsBatchDetailsMode)
            {
                BatchRefNoRequired = true; BatchRefNoWidth = "15";
                BatchMainQtyRequired = false; BatchMainQtyWidth = "8";
                BatchAltQtyRequired = false; BatchAltQtyWidth = "15";
                BatchMRPRequired = false; BatchMRPWidth = "15";
                BatchSalesPriceRequired = false; BatchSalesPriceWidth = "15";
                BatchMfgDateRequired = false; BatchMfgDateWidth = "10";
                BatchExpiryDateRequired = false; BatchExpiryDateWidth = "10";
                BatchRefNarrationRequired = false; BatchRefNarrationWidth = "30";
                return;
            }

            // Quotation Reference modes: 2 cols; width zones: QuotNo=0, others active.
            if (IsQuotationDetailsMode)
            {
                // The quotation number starts checked but with width 0, while the unchecked fields
                // get 15; a width of 0 passes validation.
                QuotRefNoRequired = true; QuotRefNoWidth = "0";
                QuotMainQtyRequired = false; QuotMainQtyWidth = "15";
                QuotAltQtyRequired = false; QuotAltQtyWidth = "15";
                QuotDueDateRequired = false; QuotDueDateWidth = "15";
                return;
            }

            // Order Reference modes: 2 cols; width zones: OrderNo=15, MainQty=8, DueDate=10 active.
            if (IsOrderDetailsMode)
            {
                // Order and Challan check the number, main quantity and due date by default, with
                // widths 15, 8 and 10.
                OrderRefNoRequired = true; OrderRefNoWidth = "15";
                OrderMainQtyRequired = true; OrderMainQtyWidth = "8";
                OrderAltQtyRequired = false; OrderAltQtyWidth = "15";
                OrderDueDateRequired = true; OrderDueDateWidth = "10";
                return;
            }

            // Challan Reference modes: 2 cols; width zones: ChallanNo=15, MainQty=8, DueDate=10 active.
            if (IsChallanDetailsMode)
            {
                ChallanRefNoRequired = true; ChallanRefNoWidth = "15";
                ChallanMainQtyRequired = true; ChallanMainQtyWidth = "8";
                ChallanAltQtyRequired = false; ChallanAltQtyWidth = "15";
                ChallanDueDateRequired = true; ChallanDueDateWidth = "10";
                ChallanDueDate2Required = false; ChallanDueDate2Width = "15";
                return;
            }

            // Param. Stock Details modes: 2 cols; width zones: alias=5, value=5, barcode=6, numerics=15.
            // All param values enabled by default; their visibility is gated via NoOfStockParam.
            if (IsParamStockDetailsMode)
            {
                // All five values start checked whatever NoOfStockParam is. Values above that
                // count stay hidden, because their width visibility also needs the enable flag.
                ParamValue1Required = true; ParamValue1Width = "5";
                ParamAlias1Required = false; ParamAlias1Width = "5";
                ParamValue2Required = true; ParamValue2Width = "5";
                ParamAlias2Required = false; ParamAlias2Width = "5";
                ParamValue3Required = true; ParamValue3Width = "5";
                ParamAlias3Required = false; ParamAlias3Width = "5";
                ParamValue4Required = true; ParamValue4Width = "5";
                ParamAlias4Required = false; ParamAlias4Width = "5";
                ParamValue5Required = true; ParamValue5Width = "5";
                ParamAlias5Required = false; ParamAlias5Width = "5";
                ParamBarcodeNoRequired = true; ParamBarcodeNoWidth = "6";
                ParamMainQtyRequired = true; ParamMainQtyWidth = "5";
                ParamAltQtyRequired = false; ParamAltQtyWidth = "15";
                ParamSalesPriceRequired = false; ParamSalesPriceWidth = "15";
                ParamTranPriceRequired = false; ParamTranPriceWidth = "15";
                ParamPriceRequired = false; ParamPriceWidth = "15";
                ParamAmountRequired = false; ParamAmountWidth = "15";
                ConcatParamNameRequired = false; ConcatParamNameWidth = "15";
                return;
            }

            // Cost Centre Details mode: 2 cols; all three widths active.
            if (IsCostCentreDetailsMode)
            {
                // Cost Centre and Sub Ledger check all three fields; the widths total 80 in both
                // sets (37+13+30 and 40+13+27).
                CostCentreNameRequired = true; CostCentreNameWidth = "37";
                CostCentreAmountRequired = true; CostCentreAmountWidth = "13";
                CostCentreShortNarrationRequired = true; CostCentreShortNarrationWidth = "30";
                return;
            }

            // Sub Ledger Details mode: 2 cols; all three widths active.
            if (IsSubLedgerDetailsMode)
            {
                SubLedgerNameRequired = true; SubLedgerNameWidth = "40";
                SubLedgerAmountRequired = true; SubLedgerAmountWidth = "13";
                SubLedgerShortNarrationRequired = true; SubLedgerShortNarrationWidth = "27";
                return;
            }

            // Job Work Details modes: 2 cols; all widths active.
            if (IsJobWorkDetailsMode)
            {
                // Job Work starts with all nine fields unchecked and every width at 15.
                JobIdRequired = false; JobIdWidth = "15";
                JobItemNameRequired = false; JobItemNameWidth = "15";
                JobMainQtyRequired = false; JobMainQtyWidth = "15";
                JobAltQtyRequired = false; JobAltQtyWidth = "15";
                JobWastageMainQtyRequired = false; JobWastageMainQtyWidth = "15";
                JobWastageAltQtyRequired = false; JobWastageAltQtyWidth = "15";
                JobAmountRequired = false; JobAmountWidth = "15";
                JobWastageAmountRequired = false; JobWastageAmountWidth = "15";
                JobRemarksRequired = false; JobRemarksWidth = "15";
                return;
            }

            // Item Group Summary Details modes: 2 cols; all widths active.
            if (IsItemGroupSummaryDetailsMode)
            {
                // Item Group checks name, main quantity and amount; alternate quantity and average
                // price start unchecked.
                ItemGroupNameRequired = true; ItemGroupNameWidth = "15";
                ItemGroupMainQtyRequired = true; ItemGroupMainQtyWidth = "15";
                ItemGroupAltQtyRequired = false; ItemGroupAltQtyWidth = "15";
                ItemGroupAvgPriceRequired = false; ItemGroupAvgPriceWidth = "15";
                ItemGroupAmountRequired = true; ItemGroupAmountWidth = "15";
                return;
            }
        }

        // ==================== Width Helper ====================

        private static string width(int value) => value > 0 ? value.ToString() : "0";
        /// <summary>
        /// The int overload turns stored widths of 0 or less into "0" for the text box: -3 gives
        /// "0" and 12 gives "12". This string overload parses typed text back, returning 0 for
        /// null, blank or non-numeric input such as "ab". A typed "-5" parses to -5, since only
        /// validation rejects negatives.
        /// </summary>
        private static int width(string? value) => int.TryParse(value, out var v) ? v : 0;
        
        /// <summary>
        /// Fills the screen from the stored configuration for persisted modes. The mode's mapper
        /// copies DTO flags and widths into the properties through the normal setters, so
        /// visibility notifications and width validation run as if the values were typed.
        /// </summary>
        private void loadConfig()
        {
            if (_printingService == null) return;
            if (!isPersisted(_mode)) return;

            // The returned DTO is kept as _loadedConfig so saveConfig writes back into the same
            // object.
            var dto = _printingService.loadPrintDetConfig(_mode);
            _loadedConfig = dto;

            // Quotation, Order and Challan Documents are persisted but match none of these
            // branches, so for them only the printing option is applied from the DTO.
            if (IsBillReferenceMode)
                loadBillRefConfig(dto);
            else if (IsItemSNMode)
                loadItemSNConfig(dto);
            else if (IsBatchDetailsMode)
                loadBatchConfig(dto);
            else if (IsParamStockDetailsMode)
                loadParamStockConfig(dto);
            else if (IsCostCentreDetailsMode)
                loadCostCentreConfig(dto);
            else if (IsSubLedgerDetailsMode)
                loadSubLedgerConfig(dto);

            // Runs after the mapper and picks from the list initializeDefaults set for this mode,
            // so that list must already be in place.
            applyPrintingOption(dto.OptionType);
        }

        /// <summary>
        /// Returns false without touching the store when there is no service or the mode is not
        /// persisted; executeSave reports that as not saved. Otherwise it fills the DTO, saves it,
        /// logs the change and returns true.
        /// </summary>
        private bool saveConfig()
        {
            if (_printingService == null) return false;
            if (!isPersisted(_mode)) return false;

            // Reusing the loaded DTO keeps the values of fields the mode's mapper does not write;
            // a new DTO is made only if nothing was loaded.
            var dto = _loadedConfig ?? new ItemSerialNoPrintDetDTO();
            // Set before the mapper runs; none of the mappers write OptionType.
            dto.OptionType = selectedOptionType();

            if (IsBillReferenceMode)
                saveBillRefConfig(dto);
            else if (IsItemSNMode)
                saveItemSNConfig(dto);
            else if (IsBatchDetailsMode)
                saveBatchConfig(dto);
            else if (IsParamStockDetailsMode)
                saveParamStockConfig(dto);
            else if (IsCostCentreDetailsMode)
                saveCostCentreConfig(dto);
            else if (IsSubLedgerDetailsMode)
                saveSubLedgerConfig(dto);

            // An exception here is not caught in this method. It skips the user log below and
            // reaches executeSave, whose finally block still clears the saving flag.
            _printingService.savePrintDetConfig(dto, _mode);
            saveConfigUserLog();
            return true;
        }
        /// <summary>
        /// Records the save in the configuration user log, with the mode's menu code, screen name
        /// and menu path.
        /// </summary>
        private void saveConfigUserLog()
        {
            string? nodeCode = menuNodeCode(_mode);
            // menuNodeCode returns a code for the same nine modes isPersisted accepts, so any mode
            // that passed saveConfig's checks has one here.
            if (nodeCode == null) return;
            try
            {
                // Any exception from the log call is caught and dropped, so a logging failure does
                // not turn a completed save into an error.
                Controller.BusyObjects.BusyObj.os.SaveConfigUserLog(
                    nodeCode, screenName(_mode), 3, 1, menuPath(_mode));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps each of the nine persisted Documents modes to its menu code for the user log; any
        /// other mode gives null.
        /// </summary>
        private static string? menuNodeCode(PrintConfigMode mode) => mode switch
        {
            PrintConfigMode.BillReferenceDocuments => "M11-10-10-01",
            PrintConfigMode.ItemSrNoDocuments => "M11-10-10-02",
            PrintConfigMode.BatchDetailsDocuments => "M11-10-10-03",
            PrintConfigMode.ParamStockDetailsDocuments => "M11-10-10-04",
            PrintConfigMode.CostCentreDetailsDocuments => "M11-10-10-05",
            PrintConfigMode.SubLedgerDetailsDocuments => "M11-10-10-06",
            PrintConfigMode.QuotationDetailsDocuments => "M11-10-10-07",
            PrintConfigMode.OrderDetailsDocuments => "M11-10-10-08",
            PrintConfigMode.ChallanDetailsDocuments => "M11-10-10-09",
            _ => null
        };

        /// <summary>
        /// Example: BatchDetailsDocuments gives "Settings --&gt; Document Design Configuration
        /// --&gt; Reference Detail Printing --&gt; Batch".
        /// </summary>
        private static string menuPath(PrintConfigMode mode) =>
            $"Settings --> Document Design Configuration --> Reference Detail Printing --> {screenName(mode)}";

        /// <summary>
        /// Short screen names for the user log and the menu path; modes outside the nine persisted
        /// ones give an empty string.
        /// </summary>
        private static string screenName(PrintConfigMode mode) => mode switch
        {
            PrintConfigMode.BillReferenceDocuments => "Bill Reference",
            PrintConfigMode.ItemSrNoDocuments => "Serial No.",
            PrintConfigMode.BatchDetailsDocuments => "Batch",
            PrintConfigMode.ParamStockDetailsDocuments => "Parameter",
            PrintConfigMode.CostCentreDetailsDocuments => "Cost Centre",
            PrintConfigMode.SubLedgerDetailsDocuments => "Sub Ledger",
            PrintConfigMode.QuotationDetailsDocuments => "Quotation",
            PrintConfigMode.OrderDetailsDocuments => "Order",
            PrintConfigMode.ChallanDetailsDocuments => "Challan",
            _ => ""
        };

        /// <summary>
        /// The nine Documents modes that load and save through the printing service. All Reports
        /// modes, and the Job Work and Item Group Documents modes, are outside this set, so they
        /// show only defaults and their save reports "cannot be saved yet".
        /// </summary>
        private static bool isPersisted(PrintConfigMode mode) =>
            mode == PrintConfigMode.BillReferenceDocuments
            || mode == PrintConfigMode.ItemSrNoDocuments
            || mode == PrintConfigMode.BatchDetailsDocuments
            || mode == PrintConfigMode.ParamStockDetailsDocuments
            || mode == PrintConfigMode.CostCentreDetailsDocuments
            || mode == PrintConfigMode.SubLedgerDetailsDocuments
            || mode == PrintConfigMode.QuotationDetailsDocuments
            || mode == PrintConfigMode.OrderDetailsDocuments
            || mode == PrintConfigMode.ChallanDetailsDocuments;

        /// <summary>
        /// Classifies a caption by its prefix rather than its exact text, ignoring case and leading
        /// spaces. Example: "  concatenate all Sub Ledgers." gives true, while "Select Options" and
        /// null give false.
        /// </summary>
        private static bool isConcatenateOption(string? caption) =>
            caption != null && caption.TrimStart().StartsWith("Concatenate", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Selects the first list entry whose kind, concatenate or separate line, matches the
        /// stored OptionType.
        /// </summary>
        private void applyPrintingOption(int optionType)
        {
            // A missing or empty list leaves the current selection untouched.
            if (PrintingOptionsList == null || PrintingOptionsList.Count == 0)
                return;
            // Only 1 asks for a separate-line entry; 2, or any other value, asks for a concatenate
            // entry.
            bool wantConcat = optionType != 1;
            foreach (var opt in PrintingOptionsList)
            {
                if (isConcatenateOption(opt) != wantConcat)
                    continue;
                SelectedPrintingOption = opt;
                return;
            }
            // Fallback when no entry has the wanted kind. Example: Batch Documents lists only
            // "Concatenate all Batch Nos.", so a stored OptionType of 1 finds no separate-line
            // entry and that concatenate entry is selected anyway.
            SelectedPrintingOption = PrintingOptionsList[0];
        }

        /// <summary>
        /// Inverse of applyPrintingOption: returns 2 for a concatenate caption and 1 for everything
        /// else, including a null selection and "Select Options". Example: "Concatenate all Cost
        /// Centres." gives 2.
        /// </summary>
        private int selectedOptionType()
        {
            if (SelectedPrintingOption == null || PrintingOptionsList == null)
                return 1;
            return isConcatenateOption(SelectedPrintingOption) ? 2 : 1;
        }

        // ==================== Mode-specific field mappers ====================

        private void loadBillRefConfig(ItemSerialNoPrintDetDTO dto)
        {
            // Bill Reference DTO field assignments:
            //   Bill No.   → DTO.ItemSN
            //   Amount     → DTO.MainQty
            //   Group      → DTO.SNAltQty
            //   Narration  → DTO.DueDate
            //   Due Date   → DTO.MfgDate
            //   Date       → DTO.SNSP

            BillRefNoRequired = dto.ItemSNReq;
            // A stored bill-number width of 0 or less loads as "15"; the other bill widths load as
            // "0" in that case.
            BillRefNoWidth = dto.ItemSNChar > 0 ? dto.ItemSNChar.ToString() : "15";

            RefAmountRequired = dto.MainQtyReq;
            RefAmountWidth = dto.MainQtyChar > 0 ? dto.MainQtyChar.ToString() : "0";
            
            // With BillByBillRefGroup off, the group loads unchecked even if the DTO marks it
            // required.
            RefGroupRequired = IsRefGroupEnabled && dto.SNAltQtyReq;
            RefGroupWidth = dto.SNAltQtyChar > 0 ? dto.SNAltQtyChar.ToString() : "0";
            
            RefNarrationRequired = IsRefNarrationEnabled && dto.DueDateReq;
            RefNarrationWidth = dto.DueDateChar > 0 ? dto.DueDateChar.ToString() : "0";
            
            DueDateRequired = dto.MfgDateReq;
            DueDateWidth = dto.MfgDateChar > 0 ? dto.MfgDateChar.ToString() : "0";

            BillRefDateRequired = dto.SNSPReq;
            // Bill date is the only bill field loaded through width(int); the inline conditionals
            // above give the same "0" for widths of 0 or less.
            BillRefDateWidth = width(dto.SNSalesPriceChar);
        }

        /// <summary>
        /// Writes the bill fields back to the same DTO slots loadBillRefConfig reads, parsing each
        /// width with width(string). Group and narration are written as they stand, without their
        /// company-setting checks.
        /// </summary>
        private void saveBillRefConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.ItemSNReq  = BillRefNoRequired;
            dto.ItemSNChar = width(BillRefNoWidth);

            dto.MainQtyReq  = RefAmountRequired;
            dto.MainQtyChar = width(RefAmountWidth);

            dto.SNAltQtyReq  = RefGroupRequired;
            dto.SNAltQtyChar = width(RefGroupWidth);

            dto.DueDateReq  = RefNarrationRequired;
            dto.DueDateChar = width(RefNarrationWidth);

            dto.MfgDateReq  = DueDateRequired;
            dto.MfgDateChar = width(DueDateWidth);

            dto.SNSPReq  = BillRefDateRequired;
            dto.SNSalesPriceChar = width(BillRefDateWidth);
        }

        // Per-field gating on Item-Serial-No: AltQty, MRP, Price, Description and Warranty
        // are shown only when the matching company settings are on.
        // When gated off the field's Req and Char are saved as false / width 0.
        private void loadItemSNConfig(ItemSerialNoPrintDetDTO dto)
        {
            ItemSerialNumberRequired = dto.ItemSNReq;
            // A stored serial-number width of 0 or less loads as "15"; the gated fields below load
            // "0" in that case.
            ItemSerialNumberWidth    = dto.ItemSNChar > 0 ? dto.ItemSNChar.ToString() : "15";

            // Each gated field is checked only when both its setting and the DTO flag are true,
            // but its width is loaded either way.
            AltQuantityRequired = IsAltQuantityEnabled && dto.SNAltQtyReq;
            AltQuantityWidth    = width(dto.SNAltQtyChar);

            MRPRequired = IsMRPEnabled && dto.SNMRPReq;
            MRPWidth    = width(dto.SNMRPChar);

            SalesPriceRequired = IsSalesPriceEnabled && dto.SNSPReq;
            SalesPriceWidth    = width(dto.SNSalesPriceChar);

            DescriptionRequired = IsDescriptionEnabled && dto.SNDescReq;
            DescriptionWidth    = width(dto.SNDescChar);

            WarrantyMonthRequired = IsWarrantyEnabled && dto.SNWarrMonReq;
            WarrantyMonthWidth    = width(dto.SNWarrMonChar);

            // Warranty Date has no Char column — Req only.
            WarrantyDateRequired  = IsWarrantyEnabled && dto.SNWarrDateReq;
        }

        /// <summary>
        /// Writes the serial-number fields back. For alternate quantity, MRP, sales price and
        /// description, a disabled setting forces the flag to false and the width to 0. For
        /// example, with MaintainMRPwithSrNo off, SNMRPReq is false and SNMRPChar is 0 whatever the
        /// screen shows.
        /// </summary>
        private void saveItemSNConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.ItemSNReq  = ItemSerialNumberRequired;
            dto.ItemSNChar = width(ItemSerialNumberWidth);

            dto.SNAltQtyReq  = IsAltQuantityEnabled && AltQuantityRequired;
            dto.SNAltQtyChar = IsAltQuantityEnabled ? width(AltQuantityWidth) : 0;

            dto.SNMRPReq  = IsMRPEnabled && MRPRequired;
            dto.SNMRPChar = IsMRPEnabled ? width(MRPWidth) : 0;

            dto.SNSPReq  = IsSalesPriceEnabled && SalesPriceRequired;
            dto.SNSalesPriceChar = IsSalesPriceEnabled ? width(SalesPriceWidth) : 0;

            dto.SNDescReq  = IsDescriptionEnabled && DescriptionRequired;
            dto.SNDescChar = IsDescriptionEnabled ? width(DescriptionWidth) : 0;

            // Warranty values are written only while warranty is enabled; otherwise the DTO's
            // warranty fields keep what they already held. Warranty date has only a flag to write.
            if (IsWarrantyEnabled)
            {
                dto.SNWarrMonReq  = WarrantyMonthRequired;
                dto.SNWarrMonChar = width(WarrantyMonthWidth);
                dto.SNWarrDateReq = WarrantyDateRequired;
            }
            // OptionType is set by the caller before invoking the mode mappers.
        }

        // Fields disabled by company settings load as unchecked.
        private void loadBatchConfig(ItemSerialNoPrintDetDTO dto)
        {
            // Batch DTO field assignments:
            //   Batch No.    → DTO.ItemSN
            //   Main Qty     → DTO.MainQty
            //   Alt Qty      → DTO.SNAltQty
            //   MRP          → DTO.SNMRP
            //   Sales Price  → DTO.SNSP
            //   Mfg. Date    → DTO.MfgDate
            //   Exp. Date    → DTO.DueDate
            //   Narration    → DTO.SNDesc

            BatchRefNoRequired = dto.ItemSNReq;
            // A stored batch-number width of 0 or less loads as "15"; other batch widths load as
            // "0".
            BatchRefNoWidth = dto.ItemSNChar > 0 ? dto.ItemSNChar.ToString() : "15";

            BatchMainQtyRequired = dto.MainQtyReq;
            BatchMainQtyWidth = width(dto.MainQtyChar);

            BatchAltQtyRequired = IsBatchAltQtyEnabled && dto.SNAltQtyReq;
            BatchAltQtyWidth = width(dto.SNAltQtyChar);

            BatchMRPRequired = IsBatchMRPEnabled && dto.SNMRPReq;
            BatchMRPWidth = width(dto.SNMRPChar);

            BatchSalesPriceRequired = IsBatchSalesPriceEnabled && dto.SNSPReq;
            BatchSalesPriceWidth = width(dto.SNSalesPriceChar);

            // Mfg. and expiry dates are checked only when their date-format setting is not 2 and
            // the DTO flag is set.
            BatchMfgDateRequired = IsBatchMfgDateEnabled && dto.MfgDateReq;
            BatchMfgDateWidth = width(dto.MfgDateChar);

            BatchExpiryDateRequired = IsBatchExpiryDateEnabled && dto.DueDateReq;
            BatchExpiryDateWidth = width(dto.DueDateChar);

            BatchRefNarrationRequired = IsBatchRefNarrationEnabled && dto.SNDescReq;
            BatchRefNarrationWidth = width(dto.SNDescChar);
        }

        /// <summary>
        /// Writes batch fields back. Alternate quantity, MRP, sales price and narration are written
        /// as false and 0 when their setting is off.
        /// </summary>
        private void saveBatchConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.ItemSNReq = BatchRefNoRequired;
            dto.ItemSNChar = width(BatchRefNoWidth);

            dto.MainQtyReq = BatchMainQtyRequired;
            dto.MainQtyChar = width(BatchMainQtyWidth);

            dto.SNAltQtyReq = IsBatchAltQtyEnabled && BatchAltQtyRequired;
            dto.SNAltQtyChar = IsBatchAltQtyEnabled ? width(BatchAltQtyWidth) : 0;

            dto.SNMRPReq = IsBatchMRPEnabled && BatchMRPRequired;
            dto.SNMRPChar = IsBatchMRPEnabled ? width(BatchMRPWidth) : 0;

            dto.SNSPReq = IsBatchSalesPriceEnabled && BatchSalesPriceRequired;
            dto.SNSalesPriceChar = IsBatchSalesPriceEnabled ? width(BatchSalesPriceWidth) : 0;

            // Mfg. and expiry dates are written from the properties without a setting check.
            // loadBatchConfig already loaded them unchecked when the format setting disables them.
            dto.MfgDateReq = BatchMfgDateRequired;
            dto.MfgDateChar = width(BatchMfgDateWidth);

            dto.DueDateReq = BatchExpiryDateRequired;
            dto.DueDateChar = width(BatchExpiryDateWidth);

            dto.SNDescReq = IsBatchRefNarrationEnabled && BatchRefNarrationRequired;
            dto.SNDescChar = IsBatchRefNarrationEnabled ? width(BatchRefNarrationWidth) : 0;

            // OptionType is set by the caller before invoking the mode mappers.
        }

        /// <summary>
        /// Copies the three Cost Centre fields from the DTO. The name falls back to width "15" when
        /// the stored width is 0 or less, and the others fall back to "0".
        /// </summary>
        private void loadCostCentreConfig(ItemSerialNoPrintDetDTO dto)
        {
            // Cost Centre DTO field assignments:
            //   ItemSN        = Cost Centre Name         → DTO.ItemSN
            //   MainQty       = Amount                   → DTO.MainQty
            //   SNAltQty      = Short Narration          → DTO.SNAltQty

            CostCentreNameRequired = dto.ItemSNReq;
            CostCentreNameWidth = dto.ItemSNChar > 0 ? dto.ItemSNChar.ToString() : "15";

            CostCentreAmountRequired = dto.MainQtyReq;
            CostCentreAmountWidth = width(dto.MainQtyChar);

            CostCentreShortNarrationRequired = dto.SNAltQtyReq;
            CostCentreShortNarrationWidth = width(dto.SNAltQtyChar);
        }

        /// <summary>
        /// Writes the three Cost Centre fields back, with no company-setting gate.
        /// </summary>
        private void saveCostCentreConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.ItemSNReq = CostCentreNameRequired;
            dto.ItemSNChar = width(CostCentreNameWidth);

            dto.MainQtyReq = CostCentreAmountRequired;
            dto.MainQtyChar = width(CostCentreAmountWidth);

            dto.SNAltQtyReq = CostCentreShortNarrationRequired;
            dto.SNAltQtyChar = width(CostCentreShortNarrationWidth);
        }

        /// <summary>
        /// Uses the same slots and width fallbacks as loadCostCentreConfig: ItemSN for the name,
        /// MainQty for the amount and SNAltQty for the short narration.
        /// </summary>
        private void loadSubLedgerConfig(ItemSerialNoPrintDetDTO dto)
        {
            SubLedgerNameRequired = dto.ItemSNReq;
            SubLedgerNameWidth = dto.ItemSNChar > 0 ? dto.ItemSNChar.ToString() : "15";

            SubLedgerAmountRequired = dto.MainQtyReq;
            SubLedgerAmountWidth = width(dto.MainQtyChar);

            SubLedgerShortNarrationRequired = dto.SNAltQtyReq;
            SubLedgerShortNarrationWidth = width(dto.SNAltQtyChar);
        }

        /// <summary>
        /// Writes the three Sub Ledger fields back to the same slots, with no setting gate.
        /// </summary>
        private void saveSubLedgerConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.ItemSNReq = SubLedgerNameRequired;
            dto.ItemSNChar = width(SubLedgerNameWidth);

            dto.MainQtyReq = SubLedgerAmountRequired;
            dto.MainQtyChar = width(SubLedgerAmountWidth);

            dto.SNAltQtyReq = SubLedgerShortNarrationRequired;
            dto.SNAltQtyChar = width(SubLedgerShortNarrationWidth);
        }

        /// <summary>
        /// Loads parameter values and aliases straight from the DTO without checking
        /// NoOfStockParam, so a checked parameter above the configured count stays checked but
        /// hidden.
        /// </summary>
        private void loadParamStockConfig(ItemSerialNoPrintDetDTO dto)
        {
            // Parameterized Stock DTO field assignments:
            //   Param1Req/Char           = Param 1 Value           → DTO.Param1Req/Char
            //   Param2Req/Char           = Param 2 Value           → DTO.Param2Req/Char
            //   Param3Req/Char           = Param 3 Value           → DTO.Param3Req/Char
            //   Param4Req/Char           = Param 4 Value           → DTO.Param4Req/Char
            //   Param5Req/Char           = Param 5 Value           → DTO.Param5Req/Char
            //   ParamAlias1Req/Char      = Param 1 Alias           → DTO.ParamAlias1Req/Char
            //   ParamAlias2Req/Char      = Param 2 Alias           → DTO.ParamAlias2Req/Char
            //   ParamAlias3Req/Char      = Param 3 Alias           → DTO.ParamAlias3Req/Char
            //   ParamAlias4Req/Char      = Param 4 Alias           → DTO.ParamAlias4Req/Char
            //   ParamAlias5Req/Char      = Param 5 Alias           → DTO.ParamAlias5Req/Char
            //   MainQtyReq/Char          = Main Qty                → DTO.MainQtyReq/Char
            //   SNAltQtyReq/Char         = Alt. Qty                → DTO.SNAltQtyReq/Char
            //   SNMRPReq/Char            = Sales Price             → DTO.SNMRPReq/Char
            //   SNSPReq/Char             = Transaction Price       → DTO.SNSPReq/Char
            //   PriceReq/Char            = Price                   → DTO.PriceReq/Char
            //   AmountReq/Char           = Amount                  → DTO.AmountReq/Char
            //   BCNReq/BCNWidth          = Barcode No.             → DTO.BCNReq/BCNWidth
            //   ConcatenateParamNameAlso = Concatenate Names       → DTO.ConcatenateParamNameAlso

            ParamValue1Required = dto.Param1Req;
            // Unlike the other mappers, no param width has a non-zero fallback; each stored width
            // of 0 or less loads as "0".
            ParamValue1Width = width(dto.Param1Char);
            ParamValue2Required = dto.Param2Req;
            ParamValue2Width = width(dto.Param2Char);
            ParamValue3Required = dto.Param3Req;
            ParamValue3Width = width(dto.Param3Char);
            ParamValue4Required = dto.Param4Req;
            ParamValue4Width = width(dto.Param4Char);
            ParamValue5Required = dto.Param5Req;
            ParamValue5Width = width(dto.Param5Char);

            ParamAlias1Required = dto.ParamAlias1Req;
            ParamAlias1Width = width(dto.ParamAlias1Char);
            ParamAlias2Required = dto.ParamAlias2Req;
            ParamAlias2Width = width(dto.ParamAlias2Char);
            ParamAlias3Required = dto.ParamAlias3Req;
            ParamAlias3Width = width(dto.ParamAlias3Char);
            ParamAlias4Required = dto.ParamAlias4Req;
            ParamAlias4Width = width(dto.ParamAlias4Char);
            ParamAlias5Required = dto.ParamAlias5Req;
            ParamAlias5Width = width(dto.ParamAlias5Char);

            ParamMainQtyRequired = dto.MainQtyReq;
            ParamMainQtyWidth = width(dto.MainQtyChar);
            // Alternate quantity, sales price, transaction price, price and amount are checked
            // only when both their setting and the DTO flag are set.
            ParamAltQtyRequired = IsParamAltQtyEnabled && dto.SNAltQtyReq;
            ParamAltQtyWidth = width(dto.SNAltQtyChar);
            ParamSalesPriceRequired = IsParamSalesPriceEnabled && dto.SNMRPReq;
            ParamSalesPriceWidth = width(dto.SNMRPChar);
            ParamTranPriceRequired = IsParamTranPriceEnabled && dto.SNSPReq;
            ParamTranPriceWidth = width(dto.SNSalesPriceChar);
            ParamPriceRequired = IsParamPriceEnabled && dto.PriceReq;
            ParamPriceWidth = width(dto.PriceChar);
            ParamAmountRequired = IsParamAmountEnabled && dto.AmountReq;
            ParamAmountWidth = width(dto.AmountChar);

            // Barcode uses the DTO's BCN slot and the same kind of gating.
            ParamBarcodeNoRequired = IsParamBarcodeNoEnabled && dto.BCNReq;
            ParamBarcodeNoWidth = width(dto.BCNWidth);
            // The concatenate-names flag is copied as is; its width has no DTO slot.
            ConcatParamNameRequired = dto.ConcatenateParamNameAlso;
        }

        /// <summary>
        /// Writes the param fields back. Values, aliases and main quantity are always written. Each
        /// gated field is written only while its setting is on, so a disabled field keeps the DTO's
        /// loaded value.
        /// </summary>
        private void saveParamStockConfig(ItemSerialNoPrintDetDTO dto)
        {
            dto.Param1Req = ParamValue1Required;
            dto.Param1Char = width(ParamValue1Width);
            dto.Param2Req = ParamValue2Required;
            dto.Param2Char = width(ParamValue2Width);
            dto.Param3Req = ParamValue3Required;
            dto.Param3Char = width(ParamValue3Width);
            dto.Param4Req = ParamValue4Required;
            dto.Param4Char = width(ParamValue4Width);
            dto.Param5Req = ParamValue5Required;
            dto.Param5Char = width(ParamValue5Width);

            dto.ParamAlias1Req = ParamAlias1Required;
            dto.ParamAlias1Char = width(ParamAlias1Width);
            dto.ParamAlias2Req = ParamAlias2Required;
            dto.ParamAlias2Char = width(ParamAlias2Width);
            dto.ParamAlias3Req = ParamAlias3Required;
            dto.ParamAlias3Char = width(ParamAlias3Width);
            dto.ParamAlias4Req = ParamAlias4Required;
            dto.ParamAlias4Char = width(ParamAlias4Width);
            dto.ParamAlias5Req = ParamAlias5Required;
            dto.ParamAlias5Char = width(ParamAlias5Width);

            dto.MainQtyReq = ParamMainQtyRequired;
            dto.MainQtyChar = width(ParamMainQtyWidth);
            // Gated fields are skipped rather than cleared when disabled, unlike the serial-number
            // and batch mappers, which write false and 0.
            if (IsParamAltQtyEnabled)
            {
                dto.SNAltQtyReq = ParamAltQtyRequired;
                dto.SNAltQtyChar = width(ParamAltQtyWidth);
            }
            if (IsParamSalesPriceEnabled)
            {
                dto.SNMRPReq = ParamSalesPriceRequired;
                dto.SNMRPChar = width(ParamSalesPriceWidth);
            }
            if (IsParamTranPriceEnabled)
            {
                dto.SNSPReq = ParamTranPriceRequired;
                dto.SNSalesPriceChar = width(ParamTranPriceWidth);
            }
            if (IsParamPriceEnabled)
            {
                dto.PriceReq = ParamPriceRequired;
                dto.PriceChar = width(ParamPriceWidth);
            }
            if (IsParamAmountEnabled)
            {
                dto.AmountReq = ParamAmountRequired;
                dto.AmountChar = width(ParamAmountWidth);
            }
            if (IsParamBarcodeNoEnabled)
            {
                dto.BCNReq = ParamBarcodeNoRequired;
                dto.BCNWidth = width(ParamBarcodeNoWidth);
            }

            // Written whatever the width option is; the concatenate-names width itself is not
            // stored.
            dto.ConcatenateParamNameAlso = ConcatParamNameRequired;
        }

        // ==================== Back Navigation ====================

        private void executeBackCommand()
        {
            // The config page is mounted inside MainWindow.MainFrame, so go back
            // in that frame when it has history; otherwise fall back to the
            // application's NavigationService.
            var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            // The ?. chain yields null when the main window is not a MainWindow, and null == true
            // is false, so that case also falls through to the NavigationService.
            if (mainWindow?.MainFrame.NavigationService.CanGoBack == true)
            {
                mainWindow.MainFrame.NavigationService.GoBack();
                return;
            }
            // Reached when the frame has no back entry or the main window is of another type.
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        // ==================== Save / Validation ====================

        private bool canExecuteSave()
        {
            // Block the Save button when the inline validator flagged a width,
            // or while a save is already in progress (double-click guard).
            return !HasErrors && !_savingData;
        }

        /// <summary>
        /// Saves on the calling thread: it re-checks errors, asks for confirmation, saves, then
        /// reports the result. After a successful save, the screen navigates back through
        /// executeBackCommand once the success popup closes.
        /// </summary>
        private void executeSave()
        {
            // Checked again here, so a call that bypasses canExecuteSave still shows a warning
            // instead of saving invalid widths.
            if (HasErrors)
            {
                Presentation.Services.PopupService.Instance.ShowWarning(
                    "Validation Error",
                    "Please correct the validation errors before saving.");
                return;
            }

            // Declining saves nothing and leaves every value as edited.
            if (!Presentation.Services.PopupService.Instance.AskYesNo("Do you want to save the configuration ?", "Save ?"))
                return;

            // Set before saveConfig and cleared in finally, so canExecuteSave blocks a second save
            // for the whole call, including the popups that follow.
            _savingData = true;
            try
            {
                // Only persisted modes can be saved.
                if (!saveConfig())
                {
                    // Shown for unpersisted modes and when no printing service was resolved.
                    // Example: ItemSrNoReports shows "Item - Serial Number details printing
                    // configuration for Reports cannot be saved yet."
                    Presentation.Services.PopupService.Instance.ShowWarning(
                        "Not Saved",
                        $"{getSavedConfigDescription()} cannot be saved yet.");
                    return;
                }

                // The onClose callback navigates back only after the user dismisses the popup.
                Presentation.Services.PopupService.Instance.ShowSuccess(
                    "Saved !",
                    $"{getSavedConfigDescription()} has been saved successfully.",
                    onClose: () => executeBackCommand());
            }
            finally
            {
                // Runs on every exit path, including both early returns and an exception from
                // saveConfig.
                _savingData = false;
            }
        }

        /// <summary>
        /// Builds the subject text of the save popups. Reports modes get " for Reports" appended,
        /// except Item Group Summary, whose text has no label. Cost Centre and Sub Ledger have only
        /// Documents values, so they never get it.
        /// </summary>
        private string getSavedConfigDescription()
        {
            // Empty for Documents modes, so their messages carry no suffix.
            string reportLabel = IsReportsMode ? " for Reports" : "";
            // Paired mode values share one arm. A mode with no arm gets the generic text, still
            // with the label.
            return _mode switch
            {
                PrintConfigMode.ItemSrNoDocuments or PrintConfigMode.ItemSrNoReports =>
                    $"Item - Serial Number details printing configuration{reportLabel}",
                PrintConfigMode.BillReferenceDocuments or PrintConfigMode.BillReferenceReports =>
                    $"Bill details printing configuration{reportLabel}",
                PrintConfigMode.BatchDetailsDocuments or PrintConfigMode.BatchDetailsReports =>
                    $"Batch details printing configuration{reportLabel}",
                PrintConfigMode.QuotationDetailsDocuments or PrintConfigMode.QuotationDetailsReports =>
                    $"Quotation details printing configuration{reportLabel}",
                PrintConfigMode.OrderDetailsDocuments or PrintConfigMode.OrderDetailsReports =>
                    $"Order details printing configuration{reportLabel}",
                PrintConfigMode.ChallanDetailsDocuments or PrintConfigMode.ChallanDetailsReports =>
                    $"Challan details printing configuration{reportLabel}",
                PrintConfigMode.ParamStockDetailsDocuments or PrintConfigMode.ParamStockDetailsReports =>
                    $"Parameterized Stock details printing configuration{reportLabel}",
                PrintConfigMode.CostCentreDetailsDocuments =>
                    "Cost Centre details printing configuration",
                PrintConfigMode.SubLedgerDetailsDocuments =>
                    "Sub Ledger details printing configuration",
                PrintConfigMode.JobWorkDetailsDocuments or PrintConfigMode.JobWorkDetailsReports =>
                    $"Job Work details printing configuration{reportLabel}",
                PrintConfigMode.ItemGroupSummaryDetailsDocuments or PrintConfigMode.ItemGroupSummaryDetailsReports =>
                    "Item Groupwise details printing configuration",
                _ => $"Printing configuration{reportLabel}"
            };
        }

        /// <summary>
        /// Recomputes the errors for one property: it clears them first, then runs the width check
        /// for the named field, so a corrected value loses its old message. A name without a case,
        /// such as SelectedPrintingOption, ends with no errors.
        /// </summary>
        private void validateProperty(string propertyName)
        {
            // Clearing first means each call replaces the property's previous messages instead of
            // adding to them.
            ClearErrors(propertyName);

            // Cases match by nameof, so renaming a width property keeps its case in step. A new
            // width property needs its own case to be checked.
            switch (propertyName)
            {
                case nameof(ItemSerialNumberWidth):
                    validateWidthField(propertyName, ItemSerialNumberWidth);
                    break;
                case nameof(AltQuantityWidth):
                    validateWidthField(propertyName, AltQuantityWidth);
                    break;
                case nameof(MRPWidth):
                    validateWidthField(propertyName, MRPWidth);
                    break;
                case nameof(SalesPriceWidth):
                    validateWidthField(propertyName, SalesPriceWidth);
                    break;
                case nameof(DescriptionWidth):
                    validateWidthField(propertyName, DescriptionWidth);
                    break;
                case nameof(WarrantyMonthWidth):
                    validateWidthField(propertyName, WarrantyMonthWidth);
                    break;
                case nameof(WarrantyDateWidth):
                    validateWidthField(propertyName, WarrantyDateWidth);
                    break;
                case nameof(BillRefNoWidth):
                    validateWidthField(propertyName, BillRefNoWidth);
                    break;
                case nameof(BillRefDateWidth):
                    validateWidthField(propertyName, BillRefDateWidth);
                    break;
                case nameof(RefAmountWidth):
                    validateWidthField(propertyName, RefAmountWidth);
                    break;
                case nameof(RefGroupWidth):
                    validateWidthField(propertyName, RefGroupWidth);
                    break;
                case nameof(DueDateWidth):
                    validateWidthField(propertyName, DueDateWidth);
                    break;
                case nameof(RefNarrationWidth):
                    validateWidthField(propertyName, RefNarrationWidth);
                    break;
                // Batch Details modes
                case nameof(BatchRefNoWidth):
                    validateWidthField(propertyName, BatchRefNoWidth);
                    break;
                case nameof(BatchMainQtyWidth):
                    validateWidthField(propertyName, BatchMainQtyWidth);
                    break;
                case nameof(BatchAltQtyWidth):
                    validateWidthField(propertyName, BatchAltQtyWidth);
                    break;
                case nameof(BatchMRPWidth):
                    validateWidthField(propertyName, BatchMRPWidth);
                    break;
                case nameof(BatchSalesPriceWidth):
                    validateWidthField(propertyName, BatchSalesPriceWidth);
                    break;
                case nameof(BatchMfgDateWidth):
                    validateWidthField(propertyName, BatchMfgDateWidth);
                    break;
                case nameof(BatchExpiryDateWidth):
                    validateWidthField(propertyName, BatchExpiryDateWidth);
                    break;
                // Quotation Reference modes
                case nameof(QuotRefNoWidth):
                    validateWidthField(propertyName, QuotRefNoWidth);
                    break;
                case nameof(QuotMainQtyWidth):
                    validateWidthField(propertyName, QuotMainQtyWidth);
                    break;
                case nameof(QuotAltQtyWidth):
                    validateWidthField(propertyName, QuotAltQtyWidth);
                    break;
                case nameof(QuotDueDateWidth):
                    validateWidthField(propertyName, QuotDueDateWidth);
                    break;
                // Order Reference modes
                case nameof(OrderRefNoWidth):
                    validateWidthField(propertyName, OrderRefNoWidth);
                    break;
                case nameof(OrderMainQtyWidth):
                    validateWidthField(propertyName, OrderMainQtyWidth);
                    break;
                case nameof(OrderAltQtyWidth):
                    validateWidthField(propertyName, OrderAltQtyWidth);
                    break;
                case nameof(OrderDueDateWidth):
                    validateWidthField(propertyName, OrderDueDateWidth);
                    break;
                // Challan Reference modes
                case nameof(ChallanRefNoWidth):
                    validateWidthField(propertyName, ChallanRefNoWidth);
                    break;
                case nameof(ChallanMainQtyWidth):
                    validateWidthField(propertyName, ChallanMainQtyWidth);
                    break;
                case nameof(ChallanAltQtyWidth):
                    validateWidthField(propertyName, ChallanAltQtyWidth);
                    break;
                case nameof(ChallanDueDateWidth):
                    validateWidthField(propertyName, ChallanDueDateWidth);
                    break;
                case nameof(ChallanDueDate2Width):
                    validateWidthField(propertyName, ChallanDueDate2Width);
                    break;
                // Parameterized Stock modes
                case nameof(ParamValue1Width):
                    validateWidthField(propertyName, ParamValue1Width);
                    break;
                case nameof(ParamAlias1Width):
                    validateWidthField(propertyName, ParamAlias1Width);
                    break;
                case nameof(ParamMainQtyWidth):
                    validateWidthField(propertyName, ParamMainQtyWidth);
                    break;
                case nameof(ConcatParamNameWidth):
                    validateWidthField(propertyName, ConcatParamNameWidth);
                    break;
                // Cost Centre mode
                case nameof(CostCentreNameWidth):
                    validateWidthField(propertyName, CostCentreNameWidth);
                    break;
                case nameof(CostCentreAmountWidth):
                    validateWidthField(propertyName, CostCentreAmountWidth);
                    break;
                case nameof(CostCentreShortNarrationWidth):
                    validateWidthField(propertyName, CostCentreShortNarrationWidth);
                    break;
                // Job Work Details modes
                case nameof(JobIdWidth):
                    validateWidthField(propertyName, JobIdWidth);
                    break;
                case nameof(JobItemNameWidth):
                    validateWidthField(propertyName, JobItemNameWidth);
                    break;
                case nameof(JobMainQtyWidth):
                    validateWidthField(propertyName, JobMainQtyWidth);
                    break;
                case nameof(JobAltQtyWidth):
                    validateWidthField(propertyName, JobAltQtyWidth);
                    break;
                case nameof(JobWastageMainQtyWidth):
                    validateWidthField(propertyName, JobWastageMainQtyWidth);
                    break;
                case nameof(JobWastageAltQtyWidth):
                    validateWidthField(propertyName, JobWastageAltQtyWidth);
                    break;
                case nameof(JobAmountWidth):
                    validateWidthField(propertyName, JobAmountWidth);
                    break;
                case nameof(JobWastageAmountWidth):
                    validateWidthField(propertyName, JobWastageAmountWidth);
                    break;
                case nameof(JobRemarksWidth):
                    validateWidthField(propertyName, JobRemarksWidth);
                    break;
                // Item Group Summary Details modes
                case nameof(ItemGroupNameWidth):
                    validateWidthField(propertyName, ItemGroupNameWidth);
                    break;
                case nameof(ItemGroupMainQtyWidth):
                    validateWidthField(propertyName, ItemGroupMainQtyWidth);
                    break;
                case nameof(ItemGroupAltQtyWidth):
                    validateWidthField(propertyName, ItemGroupAltQtyWidth);
                    break;
                case nameof(ItemGroupAvgPriceWidth):
                    validateWidthField(propertyName, ItemGroupAvgPriceWidth);
                    break;
                case nameof(ItemGroupAmountWidth):
                    validateWidthField(propertyName, ItemGroupAmountWidth);
                    break;
                // Any property with no case above, whether a Required flag or a width, is left
                // with its errors cleared.
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds at most one error per call. In a checked mode, "" or null passes, "ab" gets the
        /// number message, "100" and "-1" get the range message, and "0" and "99" pass.
        /// </summary>
        private void validateWidthField(string propertyName, string? value)
        {
            // Width checks run in the Reports modes and the persisted Documents modes. In the other
            // Documents modes any text is accepted here and is later turned to 0 by width(string)
            // if it is not a number.
            if (!IsReportsMode && !isPersisted(_mode))
                return;
            // Blank input is accepted; width(string) later stores it as 0.
            if (string.IsNullOrWhiteSpace(value))
                return;
            // int.TryParse accepts surrounding spaces and a leading sign, so " 12 " reads as 12
            // and "-1" goes on to the range check.
            if (!int.TryParse(value, out var numeric))
            {
                AddError(propertyName, "Width must be a valid number.");
                return;
            }
            // Both bounds are inclusive: 0 and 99 pass, while -1 and 100 fail.
            if (numeric < 0 || numeric > 99)
                AddError(propertyName, "Width must be between 0 and 99.");
        }

        /// <summary>
        /// No object-level error; only per-property messages are reported.
        /// </summary>
        public string? Error => null;
        /// <summary>
        /// IDataErrorInfo indexer: it runs validation for the requested property and returns its
        /// first message, or null when there is none.
        /// </summary>
        public string? this[string columnName]
        {
            get
            {
                validateProperty(columnName);
                // The base store's result is cast to List<string>; if it is null or of another
                // type, the cast yields null and no message is returned.
                var errors = GetErrors(columnName) as List<string>;
                return errors?.Count > 0 ? errors[0] : null;
            }
        }
    }
}
