/*
 * Loads a voucher's extra details, its tax-form master record and its invoice data into bindable
 * properties, then decides which fields, labels and captions the view shows, based on company
 * country and sales-tax settings, the voucher type and a few tax flags. ShowForm must be called
 * before anything else: it stores the inputs and then runs, in order, label setup, data loading,
 * visibility rules and top-menu building. Pressing OK starts a chain of four validation steps,
 * some of which pause on a Yes/No popup and resume from its callback. Only the last step writes
 * the edited values back into the same DTO objects, marks the form done and raises RequestClose.
 * After that the caller reads GetData, GetVchData and IsDone.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, but only Purpose can produce an error message, and only while
    /// ShowPurpose is true; Error holds the result of the most recent single-property check.
    /// </summary>
    public class FrmPurchaseDetailsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region ── Private fields ──────────────────────────────────────────────
        /// <summary>
        /// Compared against VoucherConstants values throughout to choose labels, visible fields and
        /// which validation steps run.
        /// </summary>
        private int _vchType;
        private DateTime _vchDate;
        /// <summary>
        /// Both read and written: loadFormData copies values out of it, and saveFormData writes the
        /// edited values back into the same instance.
        /// </summary>
        private VchOtherInfoDTO _vchOtherInfo;
        /// <summary>
        /// Its IssueForm, ReceiveForm, ExportSalePurchase and SEZUnit flags drive form-amount
        /// labels, visibility and which amounts are saved.
        /// </summary>
        private STPTMastDTO _stptMast;
        private InvoiceDTO _vchData;
        /// <summary>
        /// Compared with 1 when choosing the initial bill number, and passed to the duplicate
        /// bill-number check.
        /// </summary>
        private int _inputMode;

        /// <summary>
        /// Only 3 and 4 matter here; together with the export or SEZ flags they make bill details
        /// visible for material issue and receipt vouchers.
        /// </summary>
        private int _tranType;
        private bool _usedForEntryTax;
        private bool _canBeChanged;
        private string _cantChangeMsg;
        /// <summary>
        /// Becomes true only after all validation steps pass and saveFormData runs; the back
        /// command and each ShowForm call reset it to false.
        /// </summary>
        private bool _done;

        private readonly InvoiceService _invoiceService;
        private BillDetailsMode _billDetailsMode;

        private string _billNo;
        private DateTime? _billDate;
        private string _portCode;
        private string _itemDescription;
        private string _totalQty;
        private string _form31No;
        private string _purpose;
        private double _entryTaxAmount;
        private double _formIssAmount;
        private double _formRecAmount;
        private double _entryTaxAmountUp;

        private bool _showBillDetails;
        private bool _showPortCode;
        private bool _showDescription;
        private bool _showTotalQty;
        private bool _showForm31;
        private bool _showPurpose;
        private bool _showEntryTax;
        private bool _showFormIssRec;
        private bool _showFormIss;
        private bool _showFormRec;
        private bool _showEntryTaxUp;
        private bool _showCrNoteDateInfo;
        private bool _showUpdatePortAddressButton;

        private string _formCaption;
        private string _sectionHeader;
        private string _billNoLabel;
        private string _billDateLabel;
        private string _form31Label;
        private string _infoLabel;
        private string _info2Label;
        private bool _showInfo2Label;
        private string _entryTaxLabel;
        private string _formIssLabel;
        private string _formRecLabel;
        private string _crNoteDateInfoText;

        /// <summary>
        /// Holds the message from the last validateProperty call only, so it is overwritten
        /// whenever any validated property is set.
        /// </summary>
        private string _error;
        #endregion

        #region ── Events & Props ─────────────────────────────────────────────
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised both on a successful OK and on back; the owner tells the two apart through
        /// IsDone.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler<bool> RequestSave;

        /// <summary>
        /// Delegates to the mode constructor so both construction paths create the same
        /// collections, commands and service.
        /// </summary>
        public FrmPurchaseDetailsViewModel()
            : this(BillDetailsMode.PurchaseBill)
        { }
        /// <summary>
        /// Starts as true so the date is editable until setFormVisibility or the note-voucher rule
        /// turns it off.
        /// </summary>
        bool _billDateEditable = true;
        public FrmPurchaseDetailsViewModel(BillDetailsMode mode)
        {
            // Both collections are created once here and cleared, never replaced, by later
            // ShowForm calls, so bindings to them stay valid.
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>();
            PurposeList = new System.Collections.ObjectModel.ObservableCollection<string>();

            OkCommand = new Commands.RelayCommand(executeOkCommand);
            UpdatePortAddressCommand = new Commands.RelayCommand(executeUpdatePortAddressCommand);
            _invoiceService = new InvoiceService();
            _billDetailsMode = mode;
        }

        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion
        #region ── Form fields ──
        public string BillNo
        {
            get => _billNo;
            // Every setter in this region raises PropertyChanged with its own name through
            // CallerMemberName; the validated ones also refresh _error.
            set { _billNo = value; onPropertyChanged(); validateProperty(nameof(BillNo)); }
        }

        /// <summary>
        /// BillDate is the real storage; BillDateString is a text view of the same field.
        /// </summary>
        public DateTime? BillDate
        {
            get => _billDate;
            set
            { _billDate = value; onPropertyChanged(); onPropertyChanged(nameof(BillDateString)); validateProperty(nameof(BillDate)); }
        }
        // Compatibility property expected by the view (string representation of BillDate)
        public string BillDateString
        {
            // A null date shows as an empty string instead of a formatted value.
            get => _billDate?.ToString("dd-MM-yyyy") ?? string.Empty;
            // The checks run in this order: exact day-month-year with the current culture, then a
            // general current-culture parse, then blank input clears the date. Any other text that
            // cannot be parsed leaves BillDate unchanged and raises no notification.
            set
            {
                // Try parse common formats; if parse fails, try invariant parse
                if (DateTime.TryParseExact(value, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out var parsed))
                {
                    BillDate = parsed;
                }
                else if (DateTime.TryParse(value, out parsed))
                {
                    BillDate = parsed;
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    BillDate = null;
                }
            }
        }

        public string PortCode
        {
            get => _portCode;
            // Trimmed on every set, so padded input from the view or the DTO is stored without
            // surrounding spaces; null stays null.
            set { _portCode = value?.Trim(); onPropertyChanged(); validateProperty(nameof(PortCode)); }
        }

        public string ItemDescription
        {
            get => _itemDescription;
            set { _itemDescription = value; onPropertyChanged(); }
        }

        public string TotalQty
        {
            get => _totalQty;
            set { _totalQty = value; onPropertyChanged(); }
        }

        public string Form31No
        {
            get => _form31No;
            set { _form31No = value; onPropertyChanged(); }
        }

        public string Purpose
        {
            get => _purpose;
            // Held as text; getPurposeCode turns it into the integer that is saved, with blank or
            // non-numeric text becoming 0.
            set { _purpose = value; onPropertyChanged(); validateProperty(nameof(Purpose)); }
        }

        public double EntryTaxAmount
        {
            get => _entryTaxAmount;
            set { _entryTaxAmount = value; onPropertyChanged(); }
        }

        public double FormIssAmount
        {
            get => _formIssAmount;
            set { _formIssAmount = value; onPropertyChanged(); }
        }

        public double FormRecAmount
        {
            get => _formRecAmount;
            set { _formRecAmount = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Loaded from and saved to the invoice's EntryTaxAmount, which is separate from
        /// EntryTaxAmount above, whose value comes from the other-info DTO.
        /// </summary>
        public double EntryTaxAmountUp
        {
            get => _entryTaxAmountUp;
            set { _entryTaxAmountUp = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Bound to the view's purpose choices; loadPurposeList clears it on every ShowForm.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> PurposeList { get; set; }
        #endregion

        #region ── Visibility / labels ────────────────────────────────────────
        public bool ShowBillDetails { get => _showBillDetails; set { _showBillDetails = value; onPropertyChanged(); } }
        public bool ShowPortCode { get => _showPortCode; set { _showPortCode = value; onPropertyChanged(); } }
        public bool ShowDescription { get => _showDescription; set { _showDescription = value; onPropertyChanged(); } }
        public bool ShowTotalQty { get => _showTotalQty; set { _showTotalQty = value; onPropertyChanged(); } }
        public bool ShowForm31 { get => _showForm31; set { _showForm31 = value; onPropertyChanged(); } }
        public bool ShowPurpose { get => _showPurpose; set { _showPurpose = value; onPropertyChanged(); } }
        public bool ShowEntryTax { get => _showEntryTax; set { _showEntryTax = value; onPropertyChanged(); } }
        public bool ShowFormIssRec { get => _showFormIssRec; set { _showFormIssRec = value; onPropertyChanged(); } }
        public bool ShowFormIss { get => _showFormIss; set { _showFormIss = value; onPropertyChanged(); } }
        public bool ShowFormRec { get => _showFormRec; set { _showFormRec = value; onPropertyChanged(); } }
        public bool ShowEntryTaxUp { get => _showEntryTaxUp; set { _showEntryTaxUp = value; onPropertyChanged(); } }
        public bool ShowCrNoteDateInfo { get => _showCrNoteDateInfo; set { _showCrNoteDateInfo = value; onPropertyChanged(); } }
        public bool BillDateEditable
        {
            get => _billDateEditable;
            set { _billDateEditable = value; onPropertyChanged(); }
        }
        public bool ShowUpdatePortAddressButton { get => _showUpdatePortAddressButton; set { _showUpdatePortAddressButton = value; onPropertyChanged(); } }
        #endregion

        #region ── Captions ──
        public string FormCaption { get => _formCaption; set { _formCaption = value; onPropertyChanged(); } }
        public string SectionHeader { get => _sectionHeader; set { _sectionHeader = value; onPropertyChanged(); } }
        public string BillNoLabel { get => _billNoLabel; set { _billNoLabel = value; onPropertyChanged(); } }
        public string BillDateLabel { get => _billDateLabel; set { _billDateLabel = value; onPropertyChanged(); } }
        public string Form31Label { get => _form31Label; set { _form31Label = value; onPropertyChanged(); } }
        public string InfoLabel { get => _infoLabel; set { _infoLabel = value; onPropertyChanged(); } }
        public string Info2Label { get => _info2Label; set { _info2Label = value; onPropertyChanged(); } }
        public bool ShowInfo2Label { get => _showInfo2Label; set { _showInfo2Label = value; onPropertyChanged(); } }
        public string EntryTaxLabel { get => _entryTaxLabel; set { _entryTaxLabel = value; onPropertyChanged(); } }
        public string FormIssLabel { get => _formIssLabel; set { _formIssLabel = value; onPropertyChanged(); } }
        public string FormRecLabel { get => _formRecLabel; set { _formRecLabel = value; onPropertyChanged(); } }
        public string CrNoteDateInfoText { get => _crNoteDateInfoText; set { _crNoteDateInfoText = value; onPropertyChanged(); } }
        #endregion

        #region ── Commands ──
        public ICommand OkCommand { get; }
        public ICommand UpdatePortAddressCommand { get; }
        #endregion

        #region ── Public API ───────────────────────────────────────────────
        /// <summary>
        /// Resets all per-voucher state and rebuilds the form, so the same instance can be shown
        /// again for another voucher. Null DTOs are replaced with new empty ones, so later code can
        /// dereference them. The four setup calls run in a fixed order: labels first, then data,
        /// then visibility, then the top menu, because the menu title reads FormCaption, which the
        /// visibility rules may still overwrite. It always returns true.
        /// </summary>
        public bool ShowForm(
            VchOtherInfoDTO vchOtherInfo,
            STPTMastDTO stptMast,
            int vchType,
            DateTime vchDate,
            InvoiceDTO vchData,
            int inputMode,
            int tranType = 0,
            bool usedForEntryTax = false,
            bool canBeChanged = false,
            string cantChangeMsg = "")
        {
            // When a new object is created here because the argument was null, GetData returns
            // that new object rather than anything the caller holds.
            _vchOtherInfo = vchOtherInfo ?? new VchOtherInfoDTO();
            _stptMast = stptMast ?? new STPTMastDTO();
            _vchType = vchType;
            _vchDate = vchDate;
            _vchData = vchData ?? new InvoiceDTO();
            _inputMode = inputMode;
            _tranType = tranType;
            _usedForEntryTax = usedForEntryTax;
            _canBeChanged = canBeChanged;
            _cantChangeMsg = cantChangeMsg;
            // Cleared so a previous successful OK does not make this showing look done.
            _done = false;

            setInputControls();
            loadFormData();
            setFormVisibility();
            setupTopMenu();
            return true;
        }

        public VchOtherInfoDTO GetData() => _vchOtherInfo;
        public InvoiceDTO GetVchData() => _vchData;
        public bool IsDone => _done;
        #endregion

        #region ── Core logic ─────────────────────────────────────────────────
        private void setInputControls()
        {
            // Purchase wording is the default; updateBillLabels and configureForNepal can replace
            // these labels later, during setFormVisibility.
            BillNoLabel = "Purchase Bill No.";
            BillDateLabel = "Purchase Bill Date";
            SectionHeader = "Purchase Bill Details";
            EntryTaxLabel = "Entry Tax Amount";
            FormCaption = getFormCaption();
            InfoLabel = getInfoLabel();
            Form31Label = getForm31Label();

            // Overrides the entry-tax label only for this country code; the label keeps its
            // default text for every other country.
            if (Controller.Constants.CompSettings.Country == 14) // 14 = Vietnam
                EntryTaxLabel = "Assessable Value";

            CrNoteDateInfoText = "(Supplier's Cr.Nt. date will be same as Voucher date. To Change supplier's Cr.Nt. date, Kindly change the Voucher date)";
            // Runs before the FormIss/FormRec labels are set; it only empties PurposeList.
            loadPurposeList();
            // Labels are set only when the matching flag is true; otherwise they keep whatever
            // text they had before, which is null on the first showing.
            if (_stptMast != null)
            {
                if (_stptMast.IssueForm)
                    FormIssLabel = "Issuable Amt. (Form " + _stptMast.Name + ")";
                if (_stptMast.ReceiveForm)
                    FormRecLabel = "Receivable Amt. (Form " + _stptMast.Name + ")";
            }
        }

        private void loadFormData()
        {
            ItemDescription = _vchOtherInfo.ItemDesc;
            BillNo = getInitialBillNo();
            // A stored date string is parsed; if it is blank or cannot be parsed, the voucher date
            // is used instead.
            BillDate = getPurchaseBillDate(_vchOtherInfo.PurchaseBillDate, _vchDate);
            Form31No = _vchOtherInfo.Form31No;
            TotalQty = _vchOtherInfo.TotalQty;
            // A stored purpose code of 0 shows as an empty field; any other code shows as its
            // digits.
            Purpose = getPurposeString(_vchOtherInfo.Purpose);
            // These amounts are always loaded even if their fields stay hidden, so saveFormData
            // writes them back unchanged when they are not edited.
            EntryTaxAmount = _vchOtherInfo.tmpEntryTaxAmount;
            FormIssAmount = _vchData.FormIssAmount;
            FormRecAmount = _vchData.FormRecAmount;
            EntryTaxAmountUp = _vchData.EntryTaxAmount;
            // Loaded last, after the other fields; the PortCode setter trims the value and runs
            // validation.
            PortCode = _vchOtherInfo.PortCode;
        }

        private void setFormVisibility()
        {
            // All flags are reset to their defaults first, so nothing shown for a previous voucher
            // carries over into the branch chosen below.
            ShowBillDetails = false;
            ShowPortCode = false;
            ShowDescription = true;
            ShowTotalQty = false;
            ShowForm31 = false;
            ShowPurpose = false;
            ShowEntryTax = false;
            ShowFormIssRec = false;
            ShowFormIss = false;
            ShowFormRec = false;
            ShowEntryTaxUp = false;
            ShowCrNoteDateInfo = false;
            ShowUpdatePortAddressButton = false;
            ShowInfo2Label = false;
            BillDateEditable = true;


            // Exactly one branch runs: the GST India check first, then country code 3, then
            // everything else.
            if (isApplicableGSTIndia())
            {
                configureForGSTIndia();
            }
            else if (Controller.Constants.CompSettings.Country == 3) // Nepal
            {
                configureForNepal();
            }
            else // Non-GST countries 
            {
                configureForNonGST();
            }

        }

        /// <summary>
        /// Rebuilt on each ShowForm, so the menu title matches FormCaption as left by
        /// setFormVisibility.
        /// </summary>
        private void setupTopMenu()
        {
            TopMenu.Clear();

            TopMenu.Add(new TopBarMenuMasterViewModel()
            {
                TitleText = FormCaption,
                UsedForListing = false,

                StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                BackCommand = new Commands.RelayCommand(executeBackCommand)
            });
        }

        /// <summary>
        /// Only called when isApplicableGSTIndia is true. It hides the VAT-style fields, shows bill
        /// details and the port code by voucher type, then changes labels and date editing for
        /// note-type vouchers.
        /// </summary>
        private void configureForGSTIndia()
        {
            ShowDescription = false;
            ShowTotalQty = false;
            ShowForm31 = false;
            ShowPurpose = false;
            ShowEntryTax = false;
            ShowFormIssRec = false;
            ShowEntryTaxUp = false;

            // Because && binds tighter than ||, PURCHASE alone is enough. The other voucher types,
            // including material issue and receipt with transaction type 3 or 4 plus an export or
            // SEZ flag, also need the trailing GST check, which is always true inside this method.
            ShowBillDetails = (_vchType == VoucherConstants.PURCHASE) ||
                              (
                                 (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE_RETURN || _vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.DR_NOTE || _vchType == VoucherConstants.CR_NOTE) ||
                                 ((_vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.MATERIAL_RECEIPT) && (_tranType == 4 || _tranType == 3) && (
                                    (_stptMast?.ExportSalePurchase == true || _stptMast?.SEZUnit == true))
                                 )
                              ) &&
                              isApplicableGSTIndia();

            // SALE shows the port code with no flag check. PURCHASE and the material vouchers need
            // the master's export or SEZ flag. The Update Port Address button appears together
            // with the field, and validateStep3_PortCode only runs its check while that button is
            // visible.
            if ((_vchType == VoucherConstants.SALE) 
                || (
                    (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.MATERIAL_ISSUE || _vchType == VoucherConstants.MATERIAL_RECEIPT) && 
                    isApplicableGSTIndia() &&
                    (_stptMast?.ExportSalePurchase == true || _stptMast?.SEZUnit == true)
                   )
               )
            {
                ShowPortCode = true;
                ShowUpdatePortAddressButton = true;
            }

            // Called after visibility is set and before the note-voucher rule, so BillNoLabel and
            // BillDateLabel reflect the voucher type and supplier type.
            updateBillLabels();

            if ((_vchType == VoucherConstants.PURCHASE_RETURN) || (_vchType == VoucherConstants.JOURNAL) || (_vchType == VoucherConstants.DR_NOTE) || (_vchType == VoucherConstants.CR_NOTE))
            {
                // For these voucher types the bill date is locked and the info text explains why;
                // validateStep2_CrNoteDate enforces the same rule if the date still differs.
                ShowCrNoteDateInfo = true;
                BillDateEditable = false;
            }
        }

        private void configureForNepal()
        {
            // For SALE and SALE_RETURN this replaces the purchase labels and caption with
            // export-document wording and hides the description; other voucher types only hide
            // bill details.
            if (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_RETURN)
            {
                ShowBillDetails = true;
                ShowPortCode = false;
                ShowDescription = false;
                BillNoLabel = "Export Document No.";
                BillDateLabel = "Export Document Date";
                FormCaption = "Export Shipping Bill Details";
                SectionHeader = "Export Shipping Bill Details";
            }
            else
            {
                ShowBillDetails = false;
            }
        }

        private void configureForNonGST()
        {
            // Outside the GST India and country code 3 branches, bill details appear only for
            // purchase vouchers.
            ShowBillDetails = (_vchType == VoucherConstants.PURCHASE);

            ShowDescription = true;

            ShowFormIssRec = (Controller.Constants.CompSettings.SalesTaxReports) &&
                         (((_vchData?.AutoGeneratedType ?? 0) == 0) &&
                         (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE)) &&
                         ((_stptMast?.IssueForm == true) || (_stptMast?.ReceiveForm == true));

            // The individual issue and receive fields are only set when the group is shown;
            // otherwise both keep false from the reset in setFormVisibility.
            if (ShowFormIssRec)
            {
                ShowFormIss = (_stptMast?.IssueForm == true);
                ShowFormRec = (_stptMast?.ReceiveForm == true);
            }

            ShowEntryTaxUp = _usedForEntryTax;

        }

        private void updateBillLabels()
        {
            // SALE takes priority, then PURCHASE_RETURN. Only other voucher types fall through to
            // the supplier-type check, and any other supplier type keeps the purchase labels set
            // in setInputControls.
            if (_vchType == VoucherConstants.SALE)
            {
                BillNoLabel = "Shipping Bill No.";
                BillDateLabel = "Shipping Bill Date";
                SectionHeader = "Shipping Bill Details";
            }
            else if (_vchType == VoucherConstants.PURCHASE_RETURN)
            {
                BillNoLabel = "Supplier's Cr.Nt. No.";
                BillDateLabel = "Cr.Nt. Date";
            }
            else if (_vchData != null)
            {
                if (_vchData.SupplierType == (int)Controller.Constants.Enumerations.ESUPTYPE.DNSUP)
                {
                    BillNoLabel = "Supplier's Dr.Nt. No.";
                    BillDateLabel = "Dr.Nt. Date";
                }
                else if (_vchData.SupplierType == (int)Controller.Constants.Enumerations.ESUPTYPE.CNSUP)
                {
                    BillNoLabel = "Supplier's Cr.Nt. No.";
                    BillDateLabel = "Cr.Nt. Date";
                }
            }
        }
        #endregion

        #region ── Helper methods ─────────────────────────────────────────────
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call it with no
        /// argument; BillDate passes BillDateString explicitly.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// True only when country code is 1 and sales-tax type is 1; every visibility and
        /// validation rule for that setup depends on this check.
        /// </summary>
        private bool isApplicableGSTIndia()
        {
            return Controller.Constants.CompSettings.Country == 1 &&
                   Controller.Constants.CompSettings.SalesTaxType == 1;
        }

        private string getFormCaption()
        {
            // With sales-tax reports off, the caption is the same for every country and voucher
            // type.
            if (!(Controller.Constants.CompSettings.SalesTaxReports))
                return "Purchase Details";

            if (isApplicableGSTIndia())
            {
                if (_vchType == VoucherConstants.SALE)
                    return "Export Shipping Bill Details";

                return "GST Reporting Details";
            }

            else
                return "VAT Reporting Details";
        }
        private string getInfoLabel()
        {
            if (!Controller.Constants.CompSettings.SalesTaxReports)
                return string.Empty;

            // Tax types 0 and 2 share the VAT note, 1 gets the GST note, and any other type gets
            // no note.
            if (Controller.Constants.CompSettings.SalesTaxType == 2 || Controller.Constants.CompSettings.SalesTaxType == 0)
                return "(Information given below is meant for VAT Registers only)";

            if (Controller.Constants.CompSettings.SalesTaxType == 1)
                return "(Information given below is meant for GST Registers only)";

            return string.Empty;
        }

        private string getForm31Label()
        {
            var country = Controller.Constants.CompSettings.Country;

            // Ethiopia chooses by voucher type; SAUDI, EGYPT and VIETNAM share one label; every
            // other country gets the default.
            if (country == (int)Controller.Constants.Enumerations.ECountry.ETHIOPIA)
            {
                if (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_RETURN)
                    return "Custom Entry Number";
                else
                    return "ETR Serial Number";
            }

            if (country == (int)Controller.Constants.Enumerations.ECountry.SAUDI ||
                country == (int)Controller.Constants.Enumerations.ECountry.EGYPT || 
                country == (int)Controller.Constants.Enumerations.ECountry.VIETNAM
                )
                return "Bayan No.";

            return "Form 31 No.";  // default/India / other countries
        }

        private string getInitialBillNo()
        {
            // Purchase voucher with auto bill no
            if (_vchType == VoucherConstants.PURCHASE)
            {
                // The lifted comparison is false when _vchData is null, so only an invoice with
                // AutoVchNo above 0 in input mode 1 starts with an empty bill number.
                if ((_vchData?.AutoVchNo > 0) && (_inputMode == 1))
                    return string.Empty;
            }

            // Nepal rule
            if (Controller.Constants.CompSettings.Country == 3) // 3 = Nepal
            {
                // In input mode 1, sale and sale-return vouchers for country code 3 also start
                // with an empty number.
                if (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_RETURN)
                {
                    if (_inputMode == 1)
                        return string.Empty;
                }
            }

            // Default: existing bill no or fallback to VchNo
            if (string.IsNullOrWhiteSpace(_vchOtherInfo?.PurchaseBillNo))
                return _vchData?.VchNo;

            // When neither rule above applies, a stored bill number wins; if it is blank the
            // voucher number is used, which may be null when the invoice has none.
            return _vchOtherInfo.PurchaseBillNo;
        }

        private DateTime? getPurchaseBillDate(
            string purchaseBillDate,
            DateTime vchDate)
        {
            // A blank stored date and an unparseable one both fall back to the voucher date, so
            // this method never returns null.
            if (string.IsNullOrWhiteSpace(purchaseBillDate))
                return vchDate;

            // If string contains date in dd-MM-yyyy format, parse properly
            if (DateTime.TryParseExact(purchaseBillDate, "dd-MM-yyyy",
                                       System.Globalization.CultureInfo.InvariantCulture,
                                       System.Globalization.DateTimeStyles.None,
                                       out DateTime dt))
            {
                return dt;
            }

            // Fallback: try any standard parse
            if (DateTime.TryParse(purchaseBillDate, out dt))
                return dt;

            // Fallback to VchDate
            return vchDate;
        }

        private string getPurposeString(int purposeCode)
        {
            // Reverse of getPurposeCode: code 0 becomes an empty field, and a code such as 12
            // becomes the text "12".
            if (purposeCode == 0)
                return string.Empty;

            return purposeCode.ToString();
        }

        private int getPurposeCode(string purposeStr)
        {
            if (string.IsNullOrWhiteSpace(purposeStr))
                return 0;

            // A non-numeric entry such as "abc" gives 0, the same as blank, so it is saved as no
            // purpose; the indexer reports it only while ShowPurpose is true.
            if (int.TryParse(purposeStr, out int code))
                return code;

            return 0;
        }

        private void loadPurposeList()
        {
            // Cleared on every ShowForm so entries from an earlier showing do not remain.
            PurposeList.Clear();
        }
        #endregion

        #region ── Command handlers ───────────────────────────────────────────
        /// <summary>
        /// OK starts the chain; each step either stops and shows a message or hands off to the next
        /// step, directly or from a popup's Yes callback.
        /// </summary>
        private void executeOkCommand(object obj) => validateStep1_PurchaseBillNo();

        private void validateStep1_PurchaseBillNo()
        {
            // The duplicate check applies only to purchase vouchers with a non-blank bill number;
            // all other cases go straight to step 2.
            if (_vchType == VoucherConstants.PURCHASE) // Purchase voucher
            {
                if (!string.IsNullOrWhiteSpace(BillNo))
                {
                    // Numbering and code values from the invoice default to 0 when missing, and a
                    // cleared bill date is checked against the voucher date instead.
                    var result = _invoiceService.checkForBlankDuplicatePurcBillNo(
                        _vchData?.tmpVchNumData?.NumberingType ?? 0,
                        _vchData?.tmpVchNumData?.DuplicateBillNo ?? 0,
                        _vchData?.tmpVchSeriesCode ?? 0,
                        _vchData?.tmpVchCode ?? 0,
                        BillNo,
                        BillDate ?? _vchDate,
                        _inputMode,
                        _vchData?.tmpPartyCode ?? 0);

                    bool valid = result.IsValid;

                    // A hard failure shows the service's message and ends the chain; the user must
                    // correct the number and press OK again.
                    if (!valid)
                    {
                        Presentation.Services.PopupService.Instance.ShowWarning(
                            "Validation Error",
                            result.ErrorMessage,
                            null);

                        return;
                    }

                    // A soft warning lets the user choose: Yes continues to step 2 from the
                    // callback, while No leaves the form open and unsaved.
                    if (result.ShowWarning)
                    {
                        Presentation.Services.PopupService.Instance.ShowMessage(
                          MessageBoxType.Warning,
                          "Warning",
                          result.ErrorMessage,
                          primaryButtonText: "Yes",
                          secondaryButtonText: "No",
                          onPrimary: () =>
                          {
                              validateStep2_CrNoteDate();
                          },
                          onSecondary: () =>
                          {
                              // keep user on screen
                          });
                        // Returns right after showing the popup, because the chain continues only
                        // from the Yes callback; falling through would run step 2 twice.
                        return;
                    }

                }
            }

            validateStep2_CrNoteDate();
        }

        private void validateStep2_CrNoteDate()
        {
            if (isApplicableGSTIndia())
            {
                // VchType 10, 16, 17, 18 are Credit/Debit Notes
                if (_vchType == VoucherConstants.PURCHASE_RETURN || _vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.DR_NOTE || _vchType == VoucherConstants.CR_NOTE)
                {
                    if (BillDate.HasValue)
                    {
                        // Compares calendar dates only, so different times on the same day still
                        // pass.
                        if (BillDate.Value.Date != _vchDate.Date)
                        {
                            Presentation.Services.PopupService.Instance.ShowWarning(
                                "Validation Error",
                                "Supplier's Credit Note date and Voucher date must be same.", null);
                            // The date is reset and the chain stops; the user must press OK again,
                            // and then this check passes.
                            BillDate = _vchDate; // reset to voucher date
                            return;
                        }
                    }
                }
            }

            validateStep3_PortCode();
        }

        private void validateStep3_PortCode()
        {
            // Only when Update Port Address button is visible
            if (ShowUpdatePortAddressButton &&
                !string.IsNullOrWhiteSpace(PortCode))
            {
                // Call service: does blank port address exist?
                if (_invoiceService.ifBlankPortAddressExist(PortCode))
                {
                    Presentation.Services.PopupService.Instance.ShowMessage(
                          MessageBoxType.Warning,
                          "Warning",
                          "Port Address details are blank. Do you want to continue?",
                          primaryButtonText: "Yes",
                          secondaryButtonText: "No",
                          onPrimary: () =>
                          {
                              validateStep4_FinalValidation();
                          },
                          onSecondary: () =>
                          {
                              // keep user on screen
                          });
                    // As in step 1, the chain continues only from the Yes callback.
                    return;
                }
            }

            validateStep4_FinalValidation();
        }

        private void validateStep4_FinalValidation()
        {
            // The final check re-runs the property rules. It shows one generic message because the
            // per-field text is only available through the indexer.
            if (!validateAll())
            {
                Presentation.Services.PopupService.Instance.ShowWarning(
                    "Validation Error",
                    "Please correct the validation errors.", null);
                return;
            }

            // The values are saved before _done is set and RequestClose is raised, so a handler
            // that reads GetData or IsDone sees the saved state.
            saveFormData();
            _done = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeBackCommand(object obj)
        {
            _done = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeUpdatePortAddressCommand(object obj)
        {
            // Opens the port master screen; this form's PortCode stays as it is, and step 3 checks
            // it again the next time OK is pressed.
            Presentation.Services.NavigationService.Instance.NavigateTo(
                new Presentation.Views.FrmTransporterID(MasterFormType.Port, false));
        }

        private void saveFormData()
        {
            _vchOtherInfo.ItemDesc = ItemDescription;

            // A cleared date is stored as an empty string, which getPurchaseBillDate turns back
            // into the voucher date the next time the form is loaded.
            if (BillDate.HasValue)
                _vchOtherInfo.PurchaseBillDate = BillDate.Value.ToString("dd-MM-yyyy");
            else
                _vchOtherInfo.PurchaseBillDate = string.Empty;

            _vchOtherInfo.PurchaseBillNo = BillNo;
            _vchOtherInfo.Form31No = Form31No;
            // A hidden quantity field keeps the value loaded into it.
            _vchOtherInfo.TotalQty = TotalQty;
            _vchOtherInfo.Purpose = getPurposeCode(Purpose);
            _vchOtherInfo.tmpEntryTaxAmount = EntryTaxAmount;
            // Values from hidden fields are written too; they still hold what loadFormData put in
            // them unless they were edited.
            _vchOtherInfo.PortCode = PortCode?.Trim();

            // Each invoice amount is written back only when its flag allows it, so the stored
            // invoice amount is left as it was otherwise.
            if (_stptMast?.IssueForm == true)
                _vchData.FormIssAmount = FormIssAmount;

            if (_stptMast?.ReceiveForm == true)
                _vchData.FormRecAmount = FormRecAmount;

            if (_usedForEntryTax)
                _vchData.EntryTaxAmount = EntryTaxAmountUp;
        }
        #endregion

        public string Error => _error;

        public string this[string columnName]
        {
            get
            {
                string result = null;

                // BillNo, BillDate and PortCode have no rule here and always return null. Purpose
                // is the only property that can return a message.
                switch (columnName)
                {
                    case nameof(BillNo):
                        break;

                    case nameof(BillDate):
                        break;

                    case nameof(PortCode):
                        break;

                    case nameof(Purpose):
                        // The rule needs the field to be shown, non-blank and to map to code 0.
                        // For example "abc" and "0" are both rejected, while "5" passes.
                        if (ShowPurpose &&
                            !string.IsNullOrWhiteSpace(Purpose) &&
                            getPurposeCode(Purpose) == 0)
                        {
                            result = "Invalid Purpose of Purchases.";
                        }
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Called from the setters of the validated properties; it keeps only the latest result, so
        /// setting a valid field clears an error left by another field.
        /// </summary>
        private void validateProperty(string propertyName)
        {
            _error = this[propertyName];
        }

        /// <summary>
        /// Runs every rule through the indexer and returns false if any rule gives a non-empty
        /// message; Purpose counts only while its field is shown.
        /// </summary>
        private bool validateAll()
        {
            bool valid = true;

            if (!string.IsNullOrEmpty(this[nameof(BillNo)]))
                valid = false;
            if (!string.IsNullOrEmpty(this[nameof(BillDate)]))
                valid = false;
            if (!string.IsNullOrEmpty(this[nameof(PortCode)]))
                valid = false;
            if (ShowPurpose && !string.IsNullOrEmpty(this[nameof(Purpose)]))
                valid = false;

            return valid;
        }

    }
}
