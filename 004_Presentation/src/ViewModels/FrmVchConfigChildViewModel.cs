/*
 * Backs the voucher series configuration screen. It loads a series' main settings and its POS
 * settings through VchSeriesConfigService, turns them into "Yes"/"No" toggle texts and combo texts
 * for binding, and writes them back on save. The constructor runs in a fixed order: build the
 * lists and commands, run setOptions for the voucher type (row visibility and labels from company
 * settings), call loadData when code is above zero, then build the header label. Save validates
 * with processAtSaving and then queues doSave on the dispatcher. doSave maps the UI into
 * vchConfigDTO, checks and saves it, then maps and saves posVchConfigDTO. The sub-configuration
 * popups edit vchConfigDTO directly, and their results are persisted by the next save.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmVchConfigChild - Voucher Configuration child form.
    /// This ViewModel manages voucher configuration settings including:
    /// - Voucher type and name settings
    /// - Print/share options (SMS, Email, eInvoice, eWaybill, etc.)
    /// - Advanced billing configuration (Party, Sales Type, Transaction Type, Warehouse)
    /// - Optional field and grid configuration buttons
    /// </summary>
    public class FrmVchConfigChildViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // Voucher type and code fields
        private short _vchType;
        /// <summary>
        /// Series code of the record being configured. The constructor loads saved settings only
        /// when it is above zero. Several service and helper calls receive it cast to int, while
        /// the POS load and save calls take it as long.
        /// </summary>
        private long code;

        // Configuration data and services
        private VchConfigDTO vchConfigDTO;
        /// <summary>
        /// POS-side settings for the same series. It stays null when nothing is loaded.
        /// populatePOSDTO or SetPriorityCol create it on demand, so scanning priorities chosen
        /// before the first save are still kept.
        /// </summary>
        private POSVchConfigDTO posVchConfigDTO;
        /// <summary>
        /// Both services are created by the constructor rather than passed in, so each instance of
        /// this view model uses its own service objects.
        /// </summary>
        private readonly MasterService _masterService;
        private readonly VchSeriesConfigService _vchSeriesConfigService;
        
        // Progress indicator for save operation
        private bool _isSaving;
        /// <summary>
        /// Holds exactly one header item, built by initializeTopMenu; the view binds the title, the
        /// icons and the back command from it.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// save sets this to true just before it queues doSave, and doSave's finally block sets it
        /// back to false. It therefore spans the service check, the optional-field reduction prompt
        /// and both writes.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }
        
        // Progress indicator events
        public event System.Action<TimeSpan> StartProgressRequested;
        /// <summary>
        /// Raised from doSave's finally block on every exit path, including the early returns, so a
        /// listener can always close the progress that save opened through StartProgressRequested
        /// with a ten-second span.
        /// </summary>
        public event System.Action CompleteProgressRequested;

        // Voucher type - controls which fields are visible
        public short VchType
        {
            get => _vchType;
            // Setting VchType only notifies the view. Row visibility, labels and the tran type
            // list were built from _vchType during construction and are not rebuilt here.
            set
            {
                _vchType = value;
                OnPropertyChanged(nameof(VchType));
            }
        }

        /// <summary>
        /// Header text that setVoucherTypeInfo builds from the voucher type name and the series
        /// name.
        /// </summary>
        private string _voucherTypeInfo;
        public string VoucherTypeInfo
        {
            get => _voucherTypeInfo;
            set
            {
                _voucherTypeInfo = value;
                OnPropertyChanged(nameof(VoucherTypeInfo));
            }
        }

        /// <summary>
        /// Read-only outside the class; the series code is fixed at construction.
        /// </summary>
        public long Code => code;

        // Narration settings
        private string _narrationReqd = "No";
        
        // Skip Short Narration settings (for AccountingVoucher)
        private string _skipShortNarration = "No";

        // Billing & Shipping Details
        private string _billingShippingDetails = "N";
        /// <summary>
        /// These initial texts match the first entries that initializeLists puts in
        /// ApplicableForList, SpecifyKeyFieldList and GSTReportBasisList, so each combo starts on a
        /// listed item. populateFromDTO replaces them only when the loaded series keeps separate
        /// billing details.
        /// </summary>
        private string _applicableFor = "All Parties";
        private string _specifyKeyField = "Party Name";
        private string _gstReportBasis = "Ask in Voucher";

        // Document & Print Settings
        private string _additionalField = "N";
        /// <summary>
        /// Toggle fields hold text, and boolVal treats "Y" and "Yes", in any case, as on. The
        /// defaults use "Y"/"N" while populateFromDTO writes "Yes"/"No", so every check must accept
        /// both spellings. Item-wise discount starts on, unlike most toggles here.
        /// </summary>
        private string _itemWiseDiscount = "Y";
        private string _itemWiseDiscountValue = "Simple Discount % of Amount";
        private string _itemWiseAF = "N";
        private string _maintainInstrumentDetails = "N";
        private string _printDocument = "N";
        private string _printDepositSlip = "N"; // Deposit Slip
        private string _sendNotification = "N";
        private string _maintainReportingTimeInCallRptVch = "N"; // Reporting Time
        /// <summary>
        /// On save this goes through CommonFnc.consignmentTypeStr2Mode; on load it comes from
        /// consignmentTypeMode2Str. The text must therefore be one that the converter recognises.
        /// </summary>
        private string _consignmentInSeries = "No"; // Consignment In Series
        private string _maintainItemsInCallRcptVch = "N"; // Items In Call Receipt
        private string _inputMRP = "N";
        private string _showTaxSummary = "N";
        private string _skipItemQtyUnitPrice = "N";
        private string _specifyVchTypeName = "N";
        private string _itemWiseMarkup = "N";
        private string _itemWiseMarkupValue = "Simple markup % of Price";
        private string _itemDescription = "N";
        private string _roundOffFinalAmt = "N";
        private string _settlementDetails = "N";
        private string _transportDetails = "N";
        
        // Additional toggle fields
        private string _createEInvoice = "N";
        /// <summary>
        /// The e-invoice and e-way bill toggles also feed the print-row visibility properties. Each
        /// print row needs its matching create toggle on before it shows.
        /// </summary>
        private string _createEWaybill = "N";
        private string _packagingDetails = "N";
        private string _accountsVch = "N";
        private string _inventoryVch = "N";
        private string _salesInvoice = "N";
        private string _barcode = "N";
        private string _sendSMS = "N";
        private string _sendEmail = "N";
        private string _printEWayBill = "N";
        private string _printEInvoice = "N";
        private string _sendOnBNS = "N";
        private string _saveOnGoogleDrive = "N";
        
        // Document Format combo (shown only when SaveOnGoogleDrive = "Y")
        private ObservableCollection<string> _docFormatOptions = new ObservableCollection<string>();
        /// <summary>
        /// Saved as SaveToBdepAfterSaving 1 or 0. When it is off, populateDTO also clears the PDF
        /// upload flag and the PDF format name.
        /// </summary>
        private string _uploadOnBDEP = "No";
        private string _uploadPDFToBdep = "N";

        // Advanced Billing
        private string _dateFieldType = "Variable";
        private string _dateDefaultValue = "Last Vch.Date";
        private string _salesTypeFieldType = "Variable";
        private string _partyLabel = "Party";
        private string _warehouseLabel = "Warehouse";
        private string _partyFieldType = "Variable";
        private string _warehouseFieldType = "Variable";
        private string _tranTypeFieldType = "Variable";
        private string _tranTypeDefaultValue = "Direct";
        private string _narrationFieldType = "Variable";
        /// <summary>
        /// "None" is offered only for the salesman field. populatePOSDTO stores it as -1 with
        /// BrokerNameReqd false, and populateFromPOSConfig turns any negative stored value back
        /// into "None".
        /// </summary>
        private string _salesmanFieldType = "None";
        private string _pickItemNameFromBarcode = "N";
        /// <summary>
        /// Default values are held as master names. On save they are resolved to codes with
        /// MasterHelper.masterName2CodeIfExist. The *Code fields below are filled only from the
        /// loaded POS settings and are not read when saving.
        /// </summary>
        private string _salesTypeDefaultValue;
        private string _partyDefaultValue;
        private string _warehouseDefaultValue;
        private string _narrationDefaultValue;
        private string _salesmanDefaultValue;
        private long _partyDefaultCode;
        private long _salesTypeDefaultCode;
        private long _warehouseDefaultCode;
        private long _salesmanDefaultCode;

        // Item Sorting, Validation & Filters
        private string _zeroValidationValue = "N";
        private string _itemSortingBasis;
        private string _filterOnParty = "N";
        private string _filterOnPartyValue;
        private string _filterOnItem = "N";
        private string _filterOnItemValue;
        private string _copyVoucher = "N";
        private string _copyVoucherValue;
        private string _series = "N";
        private string _seriesValue;
        private string _imageSaving = "N";
        private string _imageFolder;
        private string _considerScheme = "N";
        private string _considerSchemeValue;
        private string _pdfFormatName;
        private string _vchTypeLongName;
        private string _vchTypeShortName;
        private string _packingWeightUnit;
        private string _afName; // Additional Field Alias name
        
        // Database fields for save flow
        private bool _consolidateItems = false;
        private string _docFormatName;
        
        // Expander States (UI State)
        private bool _isAdvanceBillingExpanded = true;
        private bool _isAdvanceBillingRightHeaderEnabled = true;
        private string _priority1 = "Item";
        private string _priority2 = "BCN";
        private string _priority3 = "Batch No.";
        private string _priority4 = "Serial No.";
        private string _priority5 = "Composite";
        
        // Dynamic document name and labels
        private string _documentName = "";
        /// <summary>
        /// Default labels. resetVisibilityDefaults and the setOptionsFor* methods overwrite them
        /// during construction to suit the voucher type.
        /// </summary>
        private string _printDocLabel = "Sales Invoice";
        private string _printFaVchLabel = "Print Accounts Voucher After Saving";
        private string _printInvVchLabel = "Print Inventory Voucher After Saving";
        private string _saveOnGoogleDriveLabel = "Save on Google Drive";

        // ==================== ROW VISIBILITY PROPERTIES ====================
        // Document & Print row visibility
        private bool _isItemWiseDiscountRowVisible = true;
        private bool _isItemWiseDiscountRowEnabled = true;
        private bool _isItemWiseMarkupRowVisible = true;
        private bool _isItemWiseMarkupRowEnabled = true;
        private bool _isItemDescriptionRowVisible = true;
        private bool _isAdditionalFieldRowVisible = true;
        private bool _isBillingShippingRowVisible = true;
        private bool _isBillingShippingRowEnabled = true;
        private bool _isSpecifyKeyFieldRowEnabled = true;
        private bool _isTransportDetailsRowVisible = true;
        private bool _isSettlementDetailsRowVisible = true;
        private bool _isRoundOffRowVisible = true;
        private bool _isInputMRPRowVisible = true;
        private bool _isItemSortingRowVisible = true;
        private bool _isZeroValidationRowVisible = true;
        private bool _isPackagingDetailsRowVisible = true;
        private bool _isPackingWeightUnitRowVisible = true;
        private bool _isEInvoiceRowVisible = true;
        private bool _isEWaybillRowVisible = true;
        private bool _isAccountsVchRowVisible = true;
        private bool _isInventoryVchRowVisible = true;
        private bool _isSalesInvoiceRowVisible = true;
        private bool _isBarcodeRowVisible = true;
        private bool _isSendSMSRowVisible = true;
        private bool _isSendEmailRowVisible = true;
        private bool _isSendOnBNSRowVisible = true;
        private bool _isSaveOnGoogleDriveRowVisible = true;
        private bool _isSaveOnGoogleDriveEnabled = true;
        private bool _isUploadOnBDEPRowVisible;
        private bool _isMaintainInstrumentDetailsRowVisible = true;
        private bool _isPrintDepositSlipRowVisible;
        private bool _isTranTypeRowVisible = true;
        private bool _isSalesTypeRowVisible = true;
        private bool _isSalesmanRowVisible = true;
        private bool _isPartyRowVisible = true;
        private bool _isWarehouseRowVisible = true;
        private bool _isScanningPriorityRowVisible = true;
        private bool _isFilterOnPartyRowVisible = true;
        private bool _isFilterOnItemRowVisible = true;
        private bool _isCopyVoucherRowVisible;
        private bool _isSeriesRowVisible;
        private bool _isConsiderSchemeRowVisible = true;
        private bool _isImageSavingRowVisible = true;
        /// <summary>
        /// Selects which pair of company image settings IsPromptImageSavingToggleVisible consults.
        /// resetVisibilityDefaults resets it to false, and only the accounting voucher layout sets
        /// it to true.
        /// </summary>
        private bool _isAccVchImageFamily;
        private bool _isGridConfigButtonVisible = true;
        private bool _isAdvanceBillingSectionVisible = true;
        private bool _isShowMoreSectionVisible = true;
        private bool _isSpecifyKeyFieldRowVisible = true;
        private bool _isGSTReportBasisRowVisible = true;
        private bool _isNoOfOptionalFieldsRowVisible = true;
        private bool _isSkipShortNarrationRowVisible = true;
        private bool _isPrintPaymentAdviceRowVisible = true;

        /// <summary>
        /// Constructor for standard voucher config.
        /// </summary>
        public FrmVchConfigChildViewModel(short vchType = 0, long code = 0)
        {
            // The construction order matters. _vchType must be set before initializeLists because
            // loadTranTypeDefaultValueList reads it. The lists and commands must exist before
            // setOptions and loadData assign bound properties.
            _vchType = vchType;
            this.code = code;
            // Starts with an empty configuration, so a new series (code 0) still has a DTO for the
            // popups and for populateDTO to fill.
            vchConfigDTO = new VchConfigDTO();
            _masterService = new MasterService();
            _vchSeriesConfigService = new VchSeriesConfigService();
            initializeTopMenu();
            initializeLists();
            initializeCommands();
            // Visibility is set from the voucher type passed in, before anything is loaded.
            // populateFromDTO later overwrites _vchType with the stored type but does not run
            // setOptions again.
            setOptions(_vchType);
            // A code of 0 or below skips loading and leaves the field defaults in place for a new
            // series.
            if (code > 0)
            {
                loadData();
            }
            // Runs last, so the label reflects _vchType after populateFromDTO may have replaced it
            // with the stored type.
            setVoucherTypeInfo();
        }

        /// <summary>
        /// Seeds the VoucherTypeInfo label from the current VchType and Code.
        /// </summary>
        private void setVoucherTypeInfo()
        {
            // Full voucher type name for the header, taken from the current _vchType.
            string masterName = CommonFnc.vchType2FullName(_vchType);
            // The series name is derived from the code in two steps: code to master name, then
            // master name to series name. The code is narrowed to int for the first call.
            string seriesName = CommonFnc.masterName2Series(CommonFnc.masterCode2Name((int)code));
            
            // Produces text such as "Voucher Type - <type name>  :  Series - <series name>", with
            // two spaces on each side of the colon.
            this.VoucherTypeInfo = $"Voucher Type - {masterName}  :  Series - {seriesName}";
        }

        /// <summary>
        /// Builds a single header entry that is not a listing and has no star button; its back
        /// button runs executeBackCommand.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Voucher Series Configuration",
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        // Back navigation event
        public event EventHandler BackRequested;

        /// <summary>
        /// Only raises BackRequested. Nothing is saved or discarded here, and the subscriber
        /// decides how to navigate. doSave raises the same event after a successful save.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Initialize observable collections for ComboBox lists
        /// </summary>
        private void initializeLists()
        {
            // Each list is created before it is filled, because setOptions and loadData later
            // assign selected values that the bound combos must be able to hold.
            ApplicableForList = new ObservableCollection<string>();
            SpecifyKeyFieldList = new ObservableCollection<string>();
            GSTReportBasisList = new ObservableCollection<string>();
            ItemWiseDiscountValueList = new ObservableCollection<string>();
            ItemWiseMarkupValueList = new ObservableCollection<string>();
            FieldTypeList = new ObservableCollection<string>();
            DefaultValueList = new ObservableCollection<string>();
            ItemSortingBasisList = new ObservableCollection<string>();
            CopyVoucherValueList = new ObservableCollection<string>();
            SeriesValueList = new ObservableCollection<string>();
            ConsiderSchemeValueList = new ObservableCollection<string>();
            
            // These texts are what ApplicableFor holds and what CommonFnc.billingDetForStr2No
            // receives on save, so renaming an entry changes the value the converter is given.
            ApplicableForList.Add("All Parties");
            ApplicableForList.Add("Only Cash/Bank");
            
            // Key field texts go to CommonFnc.keyFieldStr2Type on save and come back from
            // keyFieldType2Str on load.
            SpecifyKeyFieldList.Add("Party Name");
            SpecifyKeyFieldList.Add("Mobile No.");
            SpecifyKeyFieldList.Add("Email ID");
            
            // GST basis texts go to gSTConfigRepBasisStr2Type on save. The first entry matches the
            // field default.
            GSTReportBasisList.Add("Ask in Voucher");
            GSTReportBasisList.Add("As per party master");
            GSTReportBasisList.Add("Billing/Shipping Details");
            
            // One entry each, matching the field defaults. processAtSaving checks the chosen name
            // against the discount or markup structure masters.
            ItemWiseDiscountValueList.Add("Simple Discount % of Amount");
            
            ItemWiseMarkupValueList.Add("Simple markup % of Price");
            
            // Exactly the three texts that text2FieldType recognises; any other text would be
            // saved as the variable type.
            FieldTypeList.Add("Fixed");
            FieldTypeList.Add("Variable");
            FieldTypeList.Add("Semi-Variable");
            
            // The same texts as the initial _dateDefaultValue. On save, the value is converted by
            // dateStr2Type for the series and by posDateStr2Type for the POS settings.
            DefaultValueList.Add("Last Vch.Date");
            DefaultValueList.Add("System Date");

            // ==================== NARRATION LISTS ====================
            NarrationFieldTypeList = new ObservableCollection<string>();
            NarrationFieldTypeList.Add("Variable");
            NarrationFieldTypeList.Add("Semi-Variable");
            
            NarrationDefaultValueList = new ObservableCollection<string>();
            NarrationDefaultValueList.Add("Variable");
            NarrationDefaultValueList.Add("Semi-Variable");
            
            // ==================== ADVANCED BILLING LISTS ====================
            // Salesman Field Type List
            SalesmanFieldTypeList = new ObservableCollection<string>();
            // "None" comes first to match the field default. It is the only entry that is not a
            // field type, and it is saved as -1.
            SalesmanFieldTypeList.Add("None");
            SalesmanFieldTypeList.Add("Variable");
            SalesmanFieldTypeList.Add("Fixed");
            SalesmanFieldTypeList.Add("Semi-Variable");
            
            // TranType Default Value List
            TranTypeDefaultValueList = new ObservableCollection<string>();
            // Depends on _vchType and on company settings, so it must run after the constructor
            // has stored the voucher type.
            loadTranTypeDefaultValueList();
            
            // ItemAlias List
            ItemAliasList = new ObservableCollection<string>();
            loadItemAliasList();
            
            // ValUnit List
            ValUnitList = new ObservableCollection<string>();
            loadValUnitList();
            
            // DateDefault Value List
            DateDefaultValueList = new ObservableCollection<string>();
            loadDateDefaultValueList();
            
            // DateFieldType List
            DateFieldTypeList = new ObservableCollection<string>();
            loadDateFieldTypeList();
            
            // PartyFieldType List
            PartyFieldTypeList = new ObservableCollection<string>();
            loadPartyFieldTypeList();
            
            // PartyDefaultValue List
            PartyDefaultValueList = new ObservableCollection<string>();
            loadPartyDefaultValueList();
            
            // TranTypeFieldType List
            TranTypeFieldTypeList = new ObservableCollection<string>();
            loadTranTypeFieldTypeList();
            
            // SalesmanDefaultValue List
            SalesmanDefaultValueList = new ObservableCollection<string>();
            loadSalesmanDefaultValueList();
            
            // SalesTypeFieldType List
            SalesTypeFieldTypeList = new ObservableCollection<string>();
            loadSalesTypeFieldTypeList();
            
            // SalesTypeDefaultValue List
            SalesTypeDefaultValueList = new ObservableCollection<string>();
            loadSalesTypeDefaultValueList();
            
            // WarehouseFieldType List
            WarehouseFieldTypeList = new ObservableCollection<string>();
            loadWarehouseFieldTypeList();
            
            // WarehouseDefaultValue List
            WarehouseDefaultValueList = new ObservableCollection<string>();
            loadWarehouseDefaultValueList();
            
            // Item Sorting Basis List
            refreshItemSortingBasisList();
            
            // Copy Voucher Value List
            CopyVoucherValueList.Add("Same Series");
            CopyVoucherValueList.Add("All Series");
            
            SeriesValueList.Add("Default");
            SeriesValueList.Add("Custom");
            
            // Consider Scheme Value List
            ConsiderSchemeValueList.Add("Row Level");
            ConsiderSchemeValueList.Add("Consolidate");
        }
        
        /// <summary>
        /// Initialize commands
        /// </summary>
        private void initializeCommands()
        {
            // canSave returns true unconditionally, so the button is always enabled and every
            // check happens inside save.
            SaveCommand = new RelayCommand(_ => save(), _ => canSave());
            // Grid configuration is left to the view through OnGridConfigRequested rather than
            // going through the shared popup overlay.
            GridConfigCommand = new RelayCommand(_ => openGridConfig());
            // There are two scanning priority commands. This one opens ScanningPriorityPopup in
            // the overlay, while ScanningPriorityConfigCommand asks the view to open its own form
            // through an event.
            ScanningPriorityCommand = new RelayCommand(_ => openScanningPriority());
            OptionalFieldsConfigCommand = new RelayCommand(_ => openOptionalFieldsConfig());
            ItemDescriptionConfigCommand = new RelayCommand(_ => openItemDescriptionConfig());
            RoundOffConfigCommand = new RelayCommand(_ => openRoundOffConfig());
            SettlementDetailsConfigCommand = new RelayCommand(_ => openSettlementDetailsConfig());
            PackagingDetailsConfigCommand = new RelayCommand(_ => openPackagingDetailsConfig());
            AccountsVchConfigCommand = new RelayCommand(_ => openAccountsVchConfig());
            InventoryVchConfigCommand = new RelayCommand(_ => openInventoryVchConfig());
            SalesInvoiceConfigCommand = new RelayCommand(_ => openSalesInvoiceConfig());
            BarcodeConfigCommand = new RelayCommand(_ => openBarcodeConfig());
            SendSMSConfigCommand = new RelayCommand(_ => openSendSMSConfig());
            SendEmailConfigCommand = new RelayCommand(_ => openSendEmailConfig());
            UploadOnBDEPConfigCommand = new RelayCommand(_ => openUploadOnBDEPConfig());
            ScanningPriorityConfigCommand = new RelayCommand(_ => openScanningPriorityConfig());
            ZeroValidationConfigCommand = new RelayCommand(_ => openZeroValidationConfig());
            SendOnBNSConfigCommand = new RelayCommand(_ => openSendOnBNSConfig());
            // The folder picker fills ImageFolder, which processAtSaving checks only when image
            // saving is on.
            BrowseImageFolderCommand = new RelayCommand(_ => browseImageFolder());
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog from this WPF view model. Any failure while
        /// creating or showing it is reported as an error popup rather than thrown to the command.
        /// </summary>
        private void browseImageFolder()
        {
            try
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Select Voucher Image Folder";
                dialog.ShowNewFolderButton = true;
                // Pre-selects the current folder when one is set, so the dialog opens there.
                if (!string.IsNullOrWhiteSpace(ImageFolder))
                {
                    // Any exception from assigning SelectedPath is swallowed, so the dialog still
                    // opens at its default location.
                    try { dialog.SelectedPath = ImageFolder; } catch { }
                }
                // Cancel leaves ImageFolder unchanged; only OK copies the chosen path.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImageFolder = dialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Could not open folder picker: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Load voucher configuration data.
        /// </summary>
        private void loadData()
        {
            // Both loads share one try block. An exception while loading the series settings also
            // skips the POS load, which leaves those fields on their defaults.
            try
            {
                // 1. Load series configuration
                var configDTO = _vchSeriesConfigService.loadConfig((int)code);
                // A null result keeps the empty DTO created in the constructor, so later popups
                // and saves still have an object to fill.
                if (configDTO != null)
                {
                    this.vchConfigDTO = configDTO;
                    populateFromDTO(configDTO);
                }
                
                // 2. Load POS configuration
                posVchConfigDTO = _vchSeriesConfigService.loadPOSVchConfig(code);
                // The POS load runs after populateFromDTO. When POS settings exist, they overwrite
                // the DateFieldType, DateDefaultValue and TranTypeDefaultValue that the series
                // mapping set.
                if (posVchConfigDTO != null)
                {
                    populateFromPOSConfig(posVchConfigDTO);
                }
            }
            catch (Exception ex)
            {
                // Load failures are shown but not rethrown, so construction still completes and
                // the header label is still built.
                PopupService.Instance.ShowError("Load Error", $"Failed to load configuration: {ex.Message}");
            }
        }

        /// <summary>
        /// Turns stored booleans into "Yes"/"No" toggle texts and stored codes into combo texts
        /// through CommonFnc converters. It runs after setOptions, so lists such as
        /// DocFormatOptions are already filled when setters that read them fire.
        /// </summary>
        private void populateFromDTO(VchConfigDTO dto)
        {
            if (dto == null) return;

            // Map VchSeriesConfig fields
            NoOfOptionalFields = dto.NoOfFld.ToString();
            // Remembers the stored optional field count, so doSave can detect a reduction and ask
            // before discarding data.
            _loadedNoOfFld = dto.NoOfFld;
            // AdditionalField and ItemWiseAF both come from ItemWiseAf, and AdditionalFieldValue
            // and AFName both come from AfName; save reads AdditionalField and
            // AdditionalFieldValue. Setting AdditionalField rebuilds the sort list here, before
            // ItemSortingBasis is assigned further down, so an "Item Add. Field-wise" choice is
            // already in the list when it is selected.
            AdditionalField = dto.ItemWiseAf ? "Yes" : "No";  // UI expects "Yes"/"No"
            AdditionalFieldValue = dto.AfName;
            ItemWiseAF = dto.ItemWiseAf ? "Yes" : "No";
            AFName = dto.AfName;
            
            ItemWiseDiscount = dto.ItemwiseDiscount ? "Yes" : "No";
            ItemWiseDiscountValue = dto.DiscStructName;
            ItemWiseMarkup = dto.ItemwiseMarkup ? "Yes" : "No";
            ItemWiseMarkupValue = dto.MarkupStructName;

            BillingShippingDetails = dto.SeperateBillingDetails ? "Yes" : "No";
            // The sub-values are converted only when separate billing details are on. Otherwise
            // the field defaults stay, and the Display properties show them as blank.
            if (dto.SeperateBillingDetails)
            {
                ApplicableFor = CommonFnc.billingDetForNo2Str(dto.BillingDetailApplicable);
                SpecifyKeyField = CommonFnc.keyFieldType2Str(dto.BillingDetailKeyField);
                GSTReportBasis = CommonFnc.gSTConfigRepBasisType2Str(dto.BillingDetailRepBasis);
            }

            // PrintDocument and SalesInvoice are both set from dto.PrintDocument, but on save
            // dto.PrintDocument is taken from SalesInvoice.
            PrintDocument = dto.PrintDocument ? "Yes" : "No";
            PrintDepositSlip = dto.PrintDepositSlip ? "Yes" : "No";
            // SendNotification and SendOnBNS both copy dto.SendNotification; populateDTO writes
            // the flag back from SendOnBNS.
            SendNotification = dto.SendNotification ? "Yes" : "No";
            
            // Populate print options
            AccountsVch = dto.PrintFaVch ? "Yes" : "No";
            InventoryVch = dto.PrintInvVch ? "Yes" : "No";
            SalesInvoice = dto.PrintDocument ? "Yes" : "No";
            
            Barcode = dto.PrintBarCode ? "Yes" : "No";
            SendSMS = dto.PrintSms ? "Yes" : "No";
            SendEmail = dto.PrintEmail ? "Yes" : "No";
            SendOnBNS = dto.SendNotification ? "Yes" : "No";
            
            // GoogleDrive upload
            SaveOnGoogleDrive = (CompSettings.EnableDocsInGoogleDrive && dto.SaveInvOnGd) ? "Yes" : "No";
            // The SaveOnGoogleDrive setter just above has already changed DocFormatName: the first
            // option when on, blank when off. This assignment restores the stored name whenever
            // the series saves on Google Drive. For example, SaveInvOnGd true with
            // EnableDocsInGoogleDrive false gives the toggle "No" but keeps the stored format
            // name.
            DocFormatName = dto.SaveInvOnGd ? dto.DocFormatName : "";
            
            // BDEP & File Upload
            UploadOnBDEP = dto.SaveToBdepAfterSaving > 0 ? "Yes" : "No";
            // The line above counts any stored value above zero as Yes for BDEP upload. The PDF
            // flag is shown as stored, but populateDTO keeps it only while BDEP upload is on.
            UploadPDFToBdep = dto.UploadPdfToBdep ? "Yes" : "No";
            
            // Print Doc specific settings (PDF Format Name)
            PDFFormatName = dto.PdfFormatName;
            
            // The instrument, reporting time and call receipt flags are copied directly from
            // boolean to toggle text.
            MaintainInstrumentDetails = dto.MaintainInstrumentDetails ? "Yes" : "No";
            MaintainReportingTimeInCallRptVch = dto.MaintainReportingTimeInCallRptVch ? "Yes" : "No";
            MaintainItemsInCallRcptVch = dto.MaintainItemsInCallRcptVch ? "Yes" : "No";
            // Stored consignment mode converted to its display text.
            ConsignmentInSeries = CommonFnc.consignmentTypeMode2Str(dto.ConsignmentType);
            
            // Advanced Billing - Default values
            DateFieldType = "Semi-Variable";
            // DateFieldType was just set to "Semi-Variable" whatever the stored data holds. A
            // loaded POS configuration replaces both that type and this default.
            DateDefaultValue = CommonFnc.dateType2Str(dto.DefaultDateType);
            
            // TranType - use different method based on voucher type
            if (dto.VchType == (int)ModMain.vchType.MaterialIssue || dto.VchType == (int)ModMain.vchType.MaterialReceipt)
            {
                // Material Issue and Material Receipt use a converter that also takes the voucher
                // type. Other vouchers use the sales/purchase converter, and the save paths use
                // the matching reverse converters.
                TranTypeDefaultValue = CommonFnc.mimrTranType2Str(dto.DefaultTranType, dto.VchType);
            }
            else
            {
                TranTypeDefaultValue = CommonFnc.spsrprTranType2Str(dto.DefaultTranType);
            }
            
            // AccountingVoucher uses SkipShortNarration, others use SkipItemQtyUnitPrice
            if (dto.VchType == (int)ModMain.vchType.Payment || dto.VchType == (int)ModMain.vchType.Receipt ||
                dto.VchType == (int)ModMain.vchType.CashWithdrawal || dto.VchType == (int)ModMain.vchType.CashDeposit ||
                dto.VchType == (int)ModMain.vchType.Contra || dto.VchType == (int)ModMain.vchType.Journal)
            {
                // For the six accounting voucher types, only SkipShortNarration is taken from
                // storage.
                SkipShortNarration = dto.SkipShortNarration ? "Yes" : "No";
                SkipItemQtyUnitPrice = "Yes"; // Always set to Yes for accounting (hidden field)
            }
            else
            {
                // Other vouchers: Yes/No toggle is inverted
                SkipShortNarration = "No";
                // The stored flag and the toggle are opposites: SkipItemQtyUnitPrice true shows
                // "No", and false shows "Yes". populateDTO stores the negation of the toggle, so a
                // load followed by a save keeps the stored value.
                SkipItemQtyUnitPrice = dto.SkipItemQtyUnitPrice ? "No" : "Yes";
            }
            
            // Filter strings default to "" when none are stored, so the blank checks in
            // processAtSaving never see null from this path.
            FilterOnParty = dto.SpecifyPartyFilter ? "Yes" : "No";
            FilterOnPartyValue = dto.PartyFilterStr ?? "";
            FilterOnItem = dto.SpecifyItemFilter ? "Yes" : "No";
            FilterOnItemValue = dto.ItemFilterStr ?? "";
            // Converts the numeric sort type to combo text. Values without a case, such as 7 or 8,
            // give "", and "" is saved back as 0.
            ItemSortingBasis = sortType2Str(dto.SortedType);
            ZeroValidationValue = dto.DisAllowZeroQtyAmt ? "Yes" : "No";
            
            // ImageFolder may be null. Its existence is checked only when image saving is on.
            ImageSaving = dto.MaintainVchImageForSeries ? "Yes" : "No";
            ImageFolder = dto.VchImageFolderPath;
            
            // Kept in the private field because no bound property shows it; see
            // validateSchemeConsolidate.
            _consolidateItems = dto.ConsolidateItems;
            // Stored scheme consideration mode converted to combo text with smConsiderType2Str.
            ConsiderSchemeValue = CommonFnc.smConsiderType2Str(dto.SchemeConsideredAt);
            
            // CopyVoucher maps to AskToCopyVchAfterSaving in both directions.
            CopyVoucher = dto.AskToCopyVchAfterSaving ? "Yes" : "No";
            
            // Populate vch type name fields
            SpecifyVchTypeName = dto.SpecifyVchTypeName ? "Yes" : "No";
            // The long and short names are shown even when SpecifyVchTypeName is off. populateDTO
            // clears them on save in that case.
            VchTypeLongName = dto.VchTypeLongName;
            VchTypeShortName = dto.VchTypeShortName;
            InputMRP = dto.InputMrp ? "Yes" : "No";
            RoundOffFinalAmt = dto.AutoRoundOff ? "Yes" : "No";
            ShowTaxSummary = dto.ShowTaxSummary ? "Yes" : "No";
            TransportDetails = dto.TransportDetails ? "Yes" : "No";
            // The e-way bill and e-invoice setters also refresh their print rows' visibility.
            CreateEWaybill = dto.GenerateEWayBill ? "Yes" : "No";
            CreateEInvoice = dto.GenerateEInv ? "Yes" : "No";
            PrintEWayBill = dto.PrintEWayBill ? "Yes" : "No";
            PrintEInvoice = dto.PrintEInv ? "Yes" : "No";
            PackagingDetails = dto.EnablePackingDetails ? "Yes" : "No";
            PackingWeightUnit = dto.PackageWeightUnit;
            SettlementDetails = dto.AllowSettlementDet ? "Yes" : "No";
            ItemDescription = dto.ItemWiseDesc ? "Yes" : "No";
            
            // Assigned to the field directly, so no VchType change notification is raised. Later
            // type checks in the POS mapping and in save use this stored type rather than the
            // constructor argument.
            _vchType = (short)dto.VchType;
        }

        /// <summary>
        /// Populate UI properties from POSVchConfigDTO.
        /// </summary>
        private void populateFromPOSConfig(POSVchConfigDTO posDto)
        {
            // Mirrors populatePOSDTO. Field types go through fieldType2Text, default names come
            // from the DTO's tmp* fields, and codes come from the Val* fields.
            if (posDto == null) return;

            // fieldType2Text gives "" for a number that is none of the three field types, which
            // leaves the combo blank; on save text2FieldType reads "" as the variable type.
            DateFieldType = fieldType2Text(posDto.FTDate);
            DateDefaultValue = CommonFnc.posDateType2Str(posDto.ValDate);
            
            PartyFieldType = fieldType2Text(posDto.FTParty != 0 ? posDto.FTParty : 0);
            PartyDefaultValue = posDto.tmpPartyName ?? "";
            // The code is kept for display only; save resolves the name again instead of reading
            // this code.
            PartyDefaultCode = posDto.ValParty;

            // Sales type, warehouse and salesman follow the same name-and-code pattern as the
            // party.
            SalesTypeFieldType = fieldType2Text(posDto.FTSaleType);
            SalesTypeDefaultValue = posDto.tmpStPtName ?? "";
            SalesTypeDefaultCode = posDto.ValSaleType;

            WarehouseFieldType = fieldType2Text(posDto.FTMC);
            WarehouseDefaultValue = posDto.tmpMCName ?? "";
            WarehouseDefaultCode = posDto.ValMC;

            TranTypeFieldType = fieldType2Text(posDto.FTTranType);
            // The tran type text depends on the voucher type, which populateFromDTO may just have
            // replaced with the stored type.
            if (_vchType == (int)ModMain.vchType.MaterialIssue || _vchType == (int)ModMain.vchType.MaterialReceipt)
                TranTypeDefaultValue = CommonFnc.mimrTranType2Str(posDto.ValTranType, (int)_vchType);
            else
                TranTypeDefaultValue = CommonFnc.spsrprTranType2Str(posDto.ValTranType);

            // The narration settings come only from the POS configuration.
            NarrationFieldType = fieldType2Text(posDto.FTNarration);
            NarrationReqd = posDto.NarrationReqd ? "Yes" : "No";
            NarrationDefaultValue = posDto.ValNarration ?? "";

            // A negative value means there is no salesman field, the reverse of the -1 that
            // populatePOSDTO writes for "None".
            if (posDto.FTBrokerName < 0)
                SalesmanFieldType = "None";
            else
                SalesmanFieldType = fieldType2Text(posDto.FTBrokerName);
            SalesmanDefaultValue = posDto.tmpBrokerName ?? "";
            SalesmanDefaultCode = posDto.ValBroker;

            // The setter also updates IsScanningPriorityVisible.
            PickItemNameFromBarcode = posDto.BarCodeReading ? "Yes" : "No";
        }

        /// <summary>
        /// Populate POSVchConfigDTO from UI properties.
        /// </summary>
        private void populatePOSDTO()
        {
            // Reuses the DTO loaded at startup, so fields not mapped here, such as PriorityCol,
            // are kept. If none was loaded, it tries to load again and then falls back to a new
            // object.
            if (posVchConfigDTO == null)
            {
                posVchConfigDTO = _vchSeriesConfigService.loadPOSVchConfig(code);
                if (posVchConfigDTO == null)
                    posVchConfigDTO = new POSVchConfigDTO();
            }
            // Ties a newly created POS DTO to this series before it is saved.
            posVchConfigDTO.VSCode = code;

            posVchConfigDTO.FTDate = text2FieldType(DateFieldType);
            // The date default uses the POS converter here, while populateDTO converts the same
            // text with dateStr2Type for the series record.
            posVchConfigDTO.ValDate = CommonFnc.posDateStr2Type(DateDefaultValue);

            posVchConfigDTO.FTSaleType = text2FieldType(SalesTypeFieldType);
            // A blank default is stored as code 0. Otherwise the name is looked up in the sales
            // type or purchase type master, depending on the voucher type.
            if (!string.IsNullOrWhiteSpace(SalesTypeDefaultValue))
            {
                // Starts from the sales type master, so voucher types outside both lists below
                // also look the name up there.
                int salesTypeIC = (int)ModMain.masterType.SalesType_IC;
                // Material Issue counts as sales-side, and Material Receipt as purchase-side, only
                // when challans are enabled.
                if (_vchType == (int)ModMain.vchType.SalesOrder ||
                    _vchType == (int)ModMain.vchType.Sales ||
                    _vchType == (int)ModMain.vchType.SalesReturn ||
                    _vchType == (int)ModMain.vchType.SalesQuotation ||
                    (_vchType == (int)ModMain.vchType.MaterialIssue && CompSettings.EnableChallan))
                {
                    salesTypeIC = (int)ModMain.masterType.SalesType_IC;
                }
                else if (_vchType == (int)ModMain.vchType.PurchaseOrder ||
                         _vchType == (int)ModMain.vchType.Purchase ||
                         _vchType == (int)ModMain.vchType.PurchaseReturn ||
                         _vchType == (int)ModMain.vchType.PurchaseQuotation ||
                         (_vchType == (int)ModMain.vchType.MaterialReceipt && CompSettings.EnableChallan))
                {
                    // For example, a Purchase series with the default "Local" looks "Local" up
                    // among purchase types rather than sales types.
                    salesTypeIC = (int)ModMain.masterType.PurchType_IC;
                }
                posVchConfigDTO.ValSaleType = MasterHelper.masterName2CodeIfExist(SalesTypeDefaultValue, salesTypeIC);
            }
            else
            {
                posVchConfigDTO.ValSaleType = 0;
            }

            posVchConfigDTO.FTTranType = text2FieldType(TranTypeFieldType);
            // getTranTypeForVch picks the code from the voucher type and the challan setting.
            posVchConfigDTO.ValTranType = getTranTypeForVch();

            posVchConfigDTO.FTMC = text2FieldType(WarehouseFieldType);
            // Warehouse names are looked up in the Godown master; a blank name gives 0.
            if (!string.IsNullOrWhiteSpace(WarehouseDefaultValue))
            {
                posVchConfigDTO.ValMC = MasterHelper.masterName2CodeIfExist(
                    WarehouseDefaultValue,
                    (int)ModMain.masterType.Godown);
            }
            else
            {
                posVchConfigDTO.ValMC = 0;
            }

            posVchConfigDTO.FTParty = text2FieldType(PartyFieldType);
            if (!string.IsNullOrWhiteSpace(PartyDefaultValue))
            {
                // For Stock Transfer the party row is relabelled "From Warehouse", so its name is
                // looked up in the Godown master instead of the Sundries master.
                int partyIC = _vchType == (int)ModMain.vchType.StockTransfer
                    ? (int)ModMain.masterType.Godown
                    : (int)ModMain.masterType.Sundries;
                posVchConfigDTO.ValParty = MasterHelper.masterName2CodeIfExist(PartyDefaultValue, partyIC);
            }
            else
            {
                posVchConfigDTO.ValParty = 0;
            }

            // "None" becomes -1 and marks the salesman as not required; any other text goes
            // through text2FieldType.
            posVchConfigDTO.FTBrokerName = SalesmanFieldType == "None" ? -1 : text2FieldType(SalesmanFieldType);
            posVchConfigDTO.BrokerNameReqd = SalesmanFieldType != "None";
            // The salesman default is resolved only when a salesman field type is chosen.
            // Otherwise the stored code is reset to 0, even if a name is still shown in the UI.
            if (SalesmanFieldType != "None" && !string.IsNullOrWhiteSpace(SalesmanDefaultValue))
            {
                posVchConfigDTO.ValBroker = MasterHelper.masterName2CodeIfExist(
                    SalesmanDefaultValue,
                    (int)ModMain.masterType.Broker);
            }
            else
            {
                posVchConfigDTO.ValBroker = 0;
            }

            posVchConfigDTO.FTNarration = text2FieldType(NarrationFieldType);
            // Toggle texts become booleans through boolVal, so "Y", "Yes" and their other casings
            // count as true.
            posVchConfigDTO.NarrationReqd = boolVal(NarrationReqd);
            posVchConfigDTO.ValNarration = NarrationDefaultValue ?? "";

            // Stored as BarCodeReading, which on reload also controls whether the scanning
            // priority button shows.
            posVchConfigDTO.BarCodeReading = boolVal(PickItemNameFromBarcode);
        }
        
        /// <summary>
        /// Get TranType value based on voucher type.
        /// </summary>
        private int getTranTypeForVch()
        {
            // Returns 0 for every voucher type outside the two groups below, whatever
            // TranTypeDefaultValue holds.
            int tranTypeCode = 0;
            if (_vchType == (int)ModMain.vchType.MaterialIssue || _vchType == (int)ModMain.vchType.MaterialReceipt)
            {
                // Material Issue and Material Receipt convert the chosen text with the MI/MR
                // converter.
                tranTypeCode = CommonFnc.mimrTranStr2Type(TranTypeDefaultValue);
            }
            else if (_vchType == (int)ModMain.vchType.Sales || _vchType == (int)ModMain.vchType.Purchase ||
                     _vchType == (int)ModMain.vchType.SalesReturn || _vchType == (int)ModMain.vchType.PurchaseReturn)
            {
                // Sales, Purchase and their returns keep a chosen tran type only when challans are
                // enabled, matching the tran type row that setOptionsForSalePurchaseVoucher shows
                // only then. populateDTO fills DefaultTranType for the series record without this
                // challan test.
                if (CompSettings.EnableChallan)
                {
                    tranTypeCode = CommonFnc.spsrprTranStr2Type(TranTypeDefaultValue);
                }
                else
                {
                    tranTypeCode = 0;  // Hardcode to Direct when challan mode is disabled
                }
            }
            return tranTypeCode;
        }

        // Narration Settings
        public string NarrationReqd
        {
            get => _narrationReqd;
            set
            {
                _narrationReqd = value;
                OnPropertyChanged(nameof(NarrationReqd));
            }
        }
        
        // Skip Short Narration (for AccountingVoucher)
        public string SkipShortNarration
        {
            get => _skipShortNarration;
            set
            {
                _skipShortNarration = value;
                OnPropertyChanged(nameof(SkipShortNarration));
            }
        }

        // Commands
        public ICommand SaveCommand { get; private set; }
        public ICommand GridConfigCommand { get; private set; }
        public ICommand BrowseImageFolderCommand { get; private set; }
        public ICommand ScanningPriorityCommand { get; private set; }
        public ICommand OptionalFieldsConfigCommand { get; private set; }
        public ICommand ItemDescriptionConfigCommand { get; private set; }
        public ICommand RoundOffConfigCommand { get; private set; }
        public ICommand SettlementDetailsConfigCommand { get; private set; }
        public ICommand PackagingDetailsConfigCommand { get; private set; }
        public ICommand AccountsVchConfigCommand { get; private set; }
        public ICommand InventoryVchConfigCommand { get; private set; }
        public ICommand SalesInvoiceConfigCommand { get; private set; }
        public ICommand BarcodeConfigCommand { get; private set; }
        public ICommand SendSMSConfigCommand { get; private set; }
        public ICommand SendEmailConfigCommand { get; private set; }
        public ICommand UploadOnBDEPConfigCommand { get; private set; }
        public ICommand ScanningPriorityConfigCommand { get; private set; }
        public ICommand ZeroValidationConfigCommand { get; private set; }
        public ICommand SendOnBNSConfigCommand { get; private set; }

        /// <summary>
        /// Always true. Validation is done by processAtSaving inside save, so a failure can show
        /// its message instead of just disabling the button.
        /// </summary>
        private bool canSave()
        {
            return true;
        }

        private void save()
        {
            // Validate all fields before saving
            string errorMessage;
            // Validation runs before any progress is shown. On failure, only the first problem
            // found is reported and nothing is queued.
            if (!processAtSaving(out errorMessage))
            {
                PopupService.Instance.FieldInvalidMsg(errorMessage, "Cannot Save");
                return;
            }
            
            // Set saving flag to true to show progress indicator
            IsSaving = true;
            // StartProgressRequested receives a ten-second span. The work is then queued on the
            // application dispatcher at Background priority, so save returns at once and the
            // indicator can render before doSave occupies the UI thread. doSave itself clears
            // IsSaving and raises CompleteProgressRequested.
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            
            // Execute the actual save logic on the next dispatcher cycle
            // so the progress indicator can render first
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Action(() => doSave()));
        }

        /// <summary>
        /// Runs the same checks as save without showing a message; the error text is whatever
        /// processAtSaving produces.
        /// </summary>
        private bool validate(out string error)
        {
            error = string.Empty;
            
            return processAtSaving(out error);
        }
        
        // ==================== COUNT FIELD VALIDATION ====================
        public bool validateNoOfOptionalFields()
        {
            // A blank count is accepted. Only non-numeric text or a number outside 0 to 20 fails,
            // after a popup is shown. For example, "21" and "x" fail, while "" and "0" pass. The
            // IDataErrorInfo indexer and openOptionalFieldsConfig apply the same range.
            if (string.IsNullOrWhiteSpace(NoOfOptionalFields)) return true;
            int val;
            if (!int.TryParse(NoOfOptionalFields, out val) || val < 0 || val > 20)
            {
                PopupService.Instance.FieldInvalidMsg("No. of Optional Fields must be between 0 and 20.", "Invalid Data");
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The checks run in a fixed order, and each is guarded by isValid, so the first failure
        /// sets errorMessage and later checks are skipped. The scheme check shows its own popup and
        /// does not change the result.
        /// </summary>
        private bool processAtSaving(out string errorMessage)
        {
            errorMessage = string.Empty;
            bool isValid = true;

            // Rounding needs at least one bill sundry code, upper or lower, in vchConfigDTO. These
            // codes come from the loaded series or from openRoundOffConfig. For example, turning
            // rounding on for a new series without configuring it fails here.
            if (isValid && boolVal(RoundOffFinalAmt))
            {
                if (vchConfigDTO.RoundOffBsCodeLower == 0 && vchConfigDTO.RoundOffBsCodeUpper == 0)
                {
                    errorMessage = "Rounding Off Bill Sundry Not Specified";
                    isValid = false;
                }
            }

            // A blank folder passes. Only a non-blank path whose trimmed form is not an existing
            // directory fails.
            if (isValid && boolVal(ImageSaving))
            {
                if (!string.IsNullOrWhiteSpace(ImageFolder) && !System.IO.Directory.Exists(ImageFolder.Trim()))
                {
                    errorMessage = "Folder specified does not exist.";
                    isValid = false;
                }
            }

            // The structure name must exist as a master of the DS_MAST kind. A blank name skips
            // the check, and populateDTO then saves an empty name.
            if (isValid && boolVal(ItemWiseDiscount) && !string.IsNullOrWhiteSpace(ItemWiseDiscountValue))
            {
                if (!_masterService.masterNameExists(ItemWiseDiscountValue, MasterConstants.DS_MAST))
                {
                    errorMessage = "Invalid Discount Structure name.";
                    isValid = false;
                }
            }

            // The same rule for markup structures, using the MS_MAST kind.
            if (isValid && boolVal(ItemWiseMarkup) && !string.IsNullOrWhiteSpace(ItemWiseMarkupValue))
            {
                if (!_masterService.masterNameExists(ItemWiseMarkupValue, MasterConstants.MS_MAST))
                {
                    errorMessage = "Invalid Markup Structure name.";
                    isValid = false;
                }
            }
            
            // Long and short names are required only when the toggle is on and the company allows
            // captions for voucher types. The long name is checked first, so a missing short name
            // is reported only once the long name is present.
            if (isValid && boolVal(SpecifyVchTypeName) && CompSettings.SpecifyCaptionForVchType)
            {
                if (string.IsNullOrWhiteSpace(VchTypeLongName))
                {
                    errorMessage = "Specify Long Name.";
                    isValid = false;
                }
                else if (string.IsNullOrWhiteSpace(VchTypeShortName))
                {
                    errorMessage = "Specify Short Name.";
                    isValid = false;
                }
            }
            
            // An enabled party filter must have text; whitespace alone counts as blank.
            if (isValid && boolVal(FilterOnParty) && string.IsNullOrWhiteSpace(FilterOnPartyValue))
            {
                errorMessage = "Party filter value can not be blank.";
                isValid = false;
            }

            if (isValid && boolVal(FilterOnItem) && string.IsNullOrWhiteSpace(FilterOnItemValue))
            {
                errorMessage = "Item filter value can not be blank.";
                isValid = false;
            }
            
            // validateSchemeConsolidate may show a warning and change _consolidateItems, but it
            // returns nothing, so it cannot stop the save.
            if (isValid && CompSettings.EnableScheme)
            {
                validateSchemeConsolidate();
            }
            
            // Check if Optional Fields configuration is required but missing
            if (isValid && intVal(NoOfOptionalFields) > 0)
            {
                // The optional field details must cover the requested count. For example,
                // NoOfOptionalFields "3" with two entries in OfDet fails. A non-numeric count
                // reads as 0 and skips the check.
                if (vchConfigDTO?.OfDet == null || vchConfigDTO.OfDet.Count < intVal(NoOfOptionalFields))
                {
                    errorMessage = "Please configure the Optional Fields before saving.";
                    isValid = false;
                }
            }
            
            // Validate DocFormatName is required when SaveOnGoogleDrive is enabled
            if (isValid && boolVal(SaveOnGoogleDrive))
            {
                // With Google Drive saving on, a format name is required. The SaveOnGoogleDrive
                // setter normally picks the first DocFormatOptions entry, so this fails mainly
                // when that list is empty or the name was cleared.
                if (string.IsNullOrWhiteSpace(DocFormatName))
                {
                    errorMessage = "Please Specify Format to upload Document.";
                    isValid = false;
                }
            }

            // ==================== ADVANCED BILLING VALIDATION ====================
            // Only validate when the Advanced Billing section is visible
            if (isValid && IsAdvanceBillingSectionVisible)
            {
                // 1. Party validation
                int partyFieldType = text2FieldType(PartyFieldType);
                // Fixed and Semi-Variable need a default party; Variable does not, and neither
                // does any unrecognised text, which is read as variable. Unlike the later checks,
                // this one does not depend on the party row being visible. The whole block runs
                // only when the Advanced Billing section is visible, which accounting vouchers
                // turn off.
                if (partyFieldType == (int)ModMain.fieldType.fixedType || partyFieldType == (int)ModMain.fieldType.semiVariableType)
                {
                    if (string.IsNullOrWhiteSpace(PartyDefaultValue))
                    {
                        errorMessage = "Please specify default value for Party (" + PartyFieldType + ").";
                        isValid = false;
                    }
                }
                
                // 2. Sales Type validation
                if (isValid)
                {
                    // The same rule for the sales type, which is also not tied to its row's
                    // visibility.
                    int salesTypeFieldType = text2FieldType(SalesTypeFieldType);
                    if (salesTypeFieldType == (int)ModMain.fieldType.fixedType || salesTypeFieldType == (int)ModMain.fieldType.semiVariableType)
                    {
                        if (string.IsNullOrWhiteSpace(SalesTypeDefaultValue))
                        {
                            errorMessage = "Please specify default value for Sale Type (" + SalesTypeFieldType + ").";
                            isValid = false;
                        }
                    }
                }
                
                // 3. Warehouse validation
                if (isValid && IsWarehouseRowVisible)
                {
                    // Warehouse defaults are checked only when the warehouse row is visible,
                    // because company settings can hide that row.
                    int warehouseFieldType = text2FieldType(WarehouseFieldType);
                    if (warehouseFieldType == (int)ModMain.fieldType.fixedType || warehouseFieldType == (int)ModMain.fieldType.semiVariableType)
                    {
                        if (string.IsNullOrWhiteSpace(WarehouseDefaultValue))
                        {
                            errorMessage = "Please specify default value for Warehouse (" + WarehouseFieldType + ").";
                            isValid = false;
                        }
                    }
                }
                
                // 4. Salesman validation
                if (isValid && IsSalesmanRowVisible)
                {
                    // "None" maps to -1, which matches neither Fixed nor Semi-Variable, so no
                    // default salesman is required.
                    int salesmanFieldType = SalesmanFieldType == "None" ? -1 : text2FieldType(SalesmanFieldType);
                    if (salesmanFieldType == (int)ModMain.fieldType.fixedType || salesmanFieldType == (int)ModMain.fieldType.semiVariableType)
                    {
                        if (string.IsNullOrWhiteSpace(SalesmanDefaultValue))
                        {
                            errorMessage = "Please specify default value for Salesman (" + SalesmanFieldType + ").";
                            isValid = false;
                        }
                    }
                }
                
                // 5. TranType validation
                if (isValid && IsTranTypeRowVisible)
                {
                    // Tran type defaults are checked only when the row is shown. For Sales,
                    // Purchase and their returns, the row is shown only when challans are enabled.
                    int tranTypeFieldType = text2FieldType(TranTypeFieldType);
                    if (tranTypeFieldType == (int)ModMain.fieldType.fixedType || tranTypeFieldType == (int)ModMain.fieldType.semiVariableType)
                    {
                        if (string.IsNullOrWhiteSpace(TranTypeDefaultValue))
                        {
                            errorMessage = "Please specify default value for Tran Type (" + TranTypeFieldType + ").";
                            isValid = false;
                        }
                    }
                }
                
                // 6. Source/Target Warehouse validation (for Stock Transfer)
                if (isValid && _vchType == (int)ModMain.vchType.StockTransfer && IsWarehouseRowVisible)
                {
                    // For Stock Transfer the party row holds the source warehouse and the
                    // warehouse row holds the target. When both are filled and CompareStr reports
                    // them equal, the save is refused.
                    if (!Presentation.Helpers.CommonFunctions.BlankStr(PartyDefaultValue) && !Presentation.Helpers.CommonFunctions.BlankStr(WarehouseDefaultValue))
                    {
                        if (Presentation.Helpers.CommonFunctions.CompareStr(PartyDefaultValue, WarehouseDefaultValue, false) == 0)
                        {
                            errorMessage = "Source and Target Warehouse should be different.";
                            isValid = false;
                        }
                    }
                }
            }
            
            // errorMessage is empty whenever true is returned.
            return isValid;
        }

        // ==================== POPULATE DTO METHOD ====================
        // Maps all UI properties to VchSeriesConfig fields
        private void populateDTO()
        {
            // Writes onto the existing DTO rather than a new one. Everything the sub-configuration
            // popups stored (print formats, optional field details, round-off codes, settlement
            // and packing settings) is kept and saved together with the fields mapped here.
            if (vchConfigDTO == null)
                vchConfigDTO = new VchConfigDTO();

            // The key fields come from the constructor's code and from the current _vchType, which
            // may be the stored type set by populateFromDTO.
            vchConfigDTO.VsCode = code;
            vchConfigDTO.VchType = _vchType;
            
            // Page 1: Basic Settings
            vchConfigDTO.NoOfFld = intVal(NoOfOptionalFields);
            
            // NoOfOptionalFields was just converted through intVal, so blank or non-numeric text
            // saves as 0. The additional field name is saved only while the toggle is on, and text
            // turns null into "".
            vchConfigDTO.ItemWiseAf = boolVal(AdditionalField);
            vchConfigDTO.AfName = boolVal(AdditionalField) ? text(AdditionalFieldValue) : "";
            vchConfigDTO.ItemWiseDesc = boolVal(ItemDescription);
            vchConfigDTO.MaintainInstrumentDetails = boolVal(MaintainInstrumentDetails);
            
            // Discount and Markup
            vchConfigDTO.ItemwiseDiscount = boolVal(ItemWiseDiscount);
            // Structure names are cleared when their toggle is off, so a disabled discount leaves
            // no name behind.
            vchConfigDTO.DiscStructName = vchConfigDTO.ItemwiseDiscount ? text(ItemWiseDiscountValue) : "";
            // The temporary code is resolved from the name in the discount structure master. It is
            // 0 when the toggle is off or the name is blank.
            vchConfigDTO.TmpDsCode = (vchConfigDTO.ItemwiseDiscount && !string.IsNullOrWhiteSpace(ItemWiseDiscountValue))
                    ? MasterHelper.masterName2CodeIfExist(ItemWiseDiscountValue, (int)ModMain.masterType.DiscountStructure)
                    : 0;
            vchConfigDTO.ItemwiseMarkup = boolVal(ItemWiseMarkup);
            vchConfigDTO.MarkupStructName = vchConfigDTO.ItemwiseMarkup ? text(ItemWiseMarkupValue) : "";
            vchConfigDTO.TmpMsCode = (vchConfigDTO.ItemwiseMarkup && !string.IsNullOrWhiteSpace(ItemWiseMarkupValue))
                    ? MasterHelper.masterName2CodeIfExist(ItemWiseMarkupValue, (int)ModMain.masterType.MarkupStructure)
                    : 0;
            
            // Billing/Shipping
            vchConfigDTO.SeperateBillingDetails = boolVal(BillingShippingDetails);
            // The sub-settings are converted only when separate billing is on. Otherwise all three
            // are stored as 0, even though the UI keeps its last choices.
            if (vchConfigDTO.SeperateBillingDetails)
            {
                vchConfigDTO.BillingDetailApplicable = CommonFnc.billingDetForStr2No(ApplicableFor);
                vchConfigDTO.BillingDetailKeyField = CommonFnc.keyFieldStr2Type(SpecifyKeyField);
                vchConfigDTO.BillingDetailRepBasis = CommonFnc.gSTConfigRepBasisStr2Type(GSTReportBasis);
            }
            else
            {
                vchConfigDTO.BillingDetailApplicable = 0;
                vchConfigDTO.BillingDetailKeyField = 0;
                vchConfigDTO.BillingDetailRepBasis = 0;
            }
            
            // Print Options
            vchConfigDTO.PrintDocument = boolVal(SalesInvoice);
            // The document print flag just above comes from the SalesInvoice toggle, not from
            // PrintDocument. The remaining print and share flags map one to one.
            vchConfigDTO.PrintFaVch = boolVal(AccountsVch);
            vchConfigDTO.PrintInvVch = boolVal(InventoryVch);
            vchConfigDTO.PrintDepositSlip = boolVal(PrintDepositSlip);
            vchConfigDTO.PrintEmail = boolVal(SendEmail);
            vchConfigDTO.PrintSms = boolVal(SendSMS);
            // The notification flag comes from SendOnBNS.
            vchConfigDTO.SendNotification = boolVal(SendOnBNS);
            
            // Other Checkboxes
            vchConfigDTO.TransportDetails = boolVal(TransportDetails);
            // Stores only whether the zero quantity/amount rule is on; its detailed settings stay
            // in DisAllowZeroQtyAmtConfig.
            vchConfigDTO.DisAllowZeroQtyAmt = boolVal(ZeroValidationValue);
            
            // Call Reports
            vchConfigDTO.MaintainReportingTimeInCallRptVch = boolVal(MaintainReportingTimeInCallRptVch);
            // The consignment text is converted back to its stored mode.
            vchConfigDTO.ConsignmentType = CommonFnc.consignmentTypeStr2Mode(ConsignmentInSeries);
            vchConfigDTO.MaintainItemsInCallRcptVch = boolVal(MaintainItemsInCallRcptVch);
            
            // BDEP & PDF Upload
            vchConfigDTO.SaveToBdepAfterSaving = boolVal(UploadOnBDEP) ? 1 : 0;
            // PDF upload depends on BDEP upload. With BDEP off, both the PDF flag and the PDF
            // format name are cleared. With it on, the format name is kept only if the PDF flag is
            // on. For example, BDEP "Yes" with PDF "No" saves the flag as false and an empty name.
            if (vchConfigDTO.SaveToBdepAfterSaving == 0)
            {
                vchConfigDTO.UploadPdfToBdep = false;
                vchConfigDTO.PdfFormatName = "";
            }
            else
            {
                vchConfigDTO.UploadPdfToBdep = boolVal(UploadPDFToBdep);
                vchConfigDTO.PdfFormatName = vchConfigDTO.UploadPdfToBdep ? text(PDFFormatName) : "";
            }
            
            // Page 2: Print & Share
            vchConfigDTO.InputMrp = boolVal(InputMRP);
            // Only the round-off on/off flag is stored here; the limit and bill sundry codes come
            // from the round-off popup.
            vchConfigDTO.AutoRoundOff = boolVal(RoundOffFinalAmt);
            vchConfigDTO.ShowTaxSummary = boolVal(ShowTaxSummary);
            vchConfigDTO.GenerateEWayBill = boolVal(CreateEWaybill);
            // Generating e-way bills forces TransportDetails on, overriding the toggle value
            // written earlier in this method.
            if (vchConfigDTO.GenerateEWayBill)
            {
                vchConfigDTO.TransportDetails = true; 
            }
            vchConfigDTO.GenerateEInv = boolVal(CreateEInvoice);
            vchConfigDTO.PrintEWayBill = boolVal(PrintEWayBill);
            vchConfigDTO.PrintEInv = boolVal(PrintEInvoice);
            // Skip Item Qty Unit Price (inverted logic for most vouchers)
            // Skip Short Narration (for AccountingVoucher)
            if (_vchType == (int)ModMain.vchType.Payment || _vchType == (int)ModMain.vchType.Receipt ||
                _vchType == (int)ModMain.vchType.CashWithdrawal || _vchType == (int)ModMain.vchType.CashDeposit ||
                _vchType == (int)ModMain.vchType.Contra || _vchType == (int)ModMain.vchType.Journal)
            {
                // Accounting vouchers store only SkipShortNarration; SkipItemQtyUnitPrice keeps
                // whatever value the DTO already held.
                vchConfigDTO.SkipShortNarration = boolVal(SkipShortNarration);
            }
            else
            {
                // Other vouchers store the negation of the toggle. For example, toggle "Yes" saves
                // false and toggle "No" saves true, matching the inversion in populateFromDTO.
                vchConfigDTO.SkipItemQtyUnitPrice = !boolVal(SkipItemQtyUnitPrice);
            }

            // Unknown sort texts save as 0, the same as "---None---".
            vchConfigDTO.SortedType = sortType2Num(ItemSortingBasis);
            vchConfigDTO.MaintainVchImageForSeries = boolVal(ImageSaving);
            // A null folder is saved as "".
            vchConfigDTO.VchImageFolderPath = text(ImageFolder);
            
            // Page 3: Advanced Billing
            // Default Tran Type - use different method based on voucher type
            if (_vchType == (int)ModMain.vchType.MaterialIssue || _vchType == (int)ModMain.vchType.MaterialReceipt)
                vchConfigDTO.DefaultTranType = CommonFnc.mimrTranStr2Type(TranTypeDefaultValue);
            else
                vchConfigDTO.DefaultTranType = CommonFnc.spsrprTranStr2Type(TranTypeDefaultValue);
            
            // Tran Type Mode in Voucher
            vchConfigDTO.TranTypeModeInVch = CommonFnc.tranTypeStr2Mode(TranTypeFieldType);
            // DefaultTranType, set just above, uses the MI/MR or the sales/purchase converter by
            // voucher type, without the challan test in getTranTypeForVch. TranTypeModeInVch is
            // derived from the tran type field type text. The date default is converted here with
            // the series converter.
            vchConfigDTO.DefaultDateType = CommonFnc.dateStr2Type(DateDefaultValue);
            
            vchConfigDTO.AllowSettlementDet = boolVal(SettlementDetails);
            
            vchConfigDTO.EnablePackingDetails = boolVal(PackagingDetails);
            // The weight unit is cleared when packing details are off.
            vchConfigDTO.PackageWeightUnit = vchConfigDTO.EnablePackingDetails ? text(PackingWeightUnit) : "";
            
            // Stores only the barcode printing flag; the barcode formats are edited through
            // openBarcodeConfig.
            vchConfigDTO.PrintBarCode = boolVal(Barcode);
            
            vchConfigDTO.SpecifyVchTypeName = boolVal(SpecifyVchTypeName);
            // The long and short names are stored only while the toggle is on and are cleared
            // otherwise.
            if (vchConfigDTO.SpecifyVchTypeName)
            {
                vchConfigDTO.VchTypeLongName = text(VchTypeLongName);
                vchConfigDTO.VchTypeShortName = text(VchTypeShortName);
            }
            else
            {
                vchConfigDTO.VchTypeLongName = "";
                vchConfigDTO.VchTypeShortName = "";
            }
            
            // Google Drive
            vchConfigDTO.SaveInvOnGd = CompSettings.EnableDocsInGoogleDrive && boolVal(SaveOnGoogleDrive);
            // Saving on Google Drive needs both the company setting and the toggle; the format
            // name is cleared when either is off.
            vchConfigDTO.DocFormatName = vchConfigDTO.SaveInvOnGd ? text(DocFormatName) : "";
            
            // Filters
            vchConfigDTO.SpecifyPartyFilter = boolVal(FilterOnParty);
            // Filter strings are trimmed, and they are cleared when their toggle is off.
            vchConfigDTO.PartyFilterStr = vchConfigDTO.SpecifyPartyFilter ? text(FilterOnPartyValue).Trim() : "";
            vchConfigDTO.SpecifyItemFilter = boolVal(FilterOnItem);
            vchConfigDTO.ItemFilterStr = vchConfigDTO.SpecifyItemFilter ? text(FilterOnItemValue).Trim() : "";
            
            // Consider Scheme
            vchConfigDTO.SchemeConsideredAt = CommonFnc.smConsiderStr2Type(ConsiderSchemeValue);
            // By this point, validateSchemeConsolidate may have changed the flag while
            // processAtSaving ran.
            vchConfigDTO.ConsolidateItems = _consolidateItems;
            
            // Copy Voucher
            vchConfigDTO.AskToCopyVchAfterSaving = boolVal(CopyVoucher);
        }

        // Helper conversion methods
        private bool boolVal(string val)
        {
            // Case-insensitive "Y" or "Yes" is true. Null, "", "No" and anything else, including
            // "TRUE", are false, unlike isBillingShippingEnabled, which also accepts "TRUE".
            return string.Equals(val, "Y", StringComparison.OrdinalIgnoreCase) || 
                   string.Equals(val, "Yes", StringComparison.OrdinalIgnoreCase);
        }

        private int intVal(string val)
        {
            // Unparseable or null text reads as 0, so a blank count saves as zero optional fields.
            if (int.TryParse(val, out int result)) return result;
            return 0;
        }

        private string text(string val)
        {
            // Turns null into "", so DTO strings filled through this helper are not null.
            return val ?? string.Empty;
        }

        /// <summary>
        /// Raised after the Item Sorting Basis combo-box list has been rebuilt.
        /// </summary>
        public event System.Action ItemSortingBasisListRefreshed;

        /// <summary>
        /// Rebuilds the sort choices from company settings and the additional field toggle. It is
        /// called during construction and whenever AdditionalField changes.
        /// </summary>
        private void refreshItemSortingBasisList()
        {
            // Captured before Clear so the previous selection can be checked against the new list.
            string currentSelection = ItemSortingBasis;

            ItemSortingBasisList.Clear();
            ItemSortingBasisList.Add("---None---");
            ItemSortingBasisList.Add("Item-wise");
            ItemSortingBasisList.Add("Item Group-wise");
            // The warehouse entry appears only when warehouses are kept at item level.
            if (CompSettings.MCAtItemLevel)
                ItemSortingBasisList.Add("WH-wise");

            // Both "Y" and "Yes" count as on, matching the two spellings a toggle can hold.
            if (_additionalField == "Y" || _additionalField == "Yes")
                ItemSortingBasisList.Add("Item Add. Field-wise");

            ItemSortingBasisList.Add("Item Opt. Field 1-wise");
            ItemSortingBasisList.Add("Item Opt. Field 2-wise");

            ItemSortingBasisList.Add("Item Alias-Wise");
            if (CompSettings.EnableScheme)
                ItemSortingBasisList.Add("Scheme-wise");
            ItemSortingBasisList.Add("Quantity Type-wise(+/-)");

            // Reset selection if it is no longer valid
            if (!string.IsNullOrEmpty(currentSelection) && !ItemSortingBasisList.Contains(currentSelection))
                ItemSortingBasis = "---None---";

            // Lets the view resynchronise its combo after the list was replaced. For example,
            // switching AdditionalField off while "Item Add. Field-wise" is selected drops that
            // entry and resets the selection to "---None---" before this event fires.
            ItemSortingBasisListRefreshed?.Invoke();
        }

        private int sortType2Num(string p_SortType)
        {
            // Null or empty text means no sorting, which is 0.
            if (string.IsNullOrEmpty(p_SortType)) return 0;
            // The text is trimmed before matching. "None" and "MC-wise" are accepted as
            // alternative spellings, and no text produces 7 or 8.
            switch (p_SortType.Trim())
            {
                case "---None---":
                case "None": return 0;
                case "Item-wise": return 1;
                case "Item Group-wise": return 2;
                case "MC-wise":
                case "WH-wise": return 3;
                case "Item Add. Field-wise": return 4;
                case "Item Opt. Field 1-wise": return 5;
                case "Item Opt. Field 2-wise": return 6;
                case "Item Alias-Wise": return 9;
                case "Scheme-wise": return 10;
                case "Quantity Type-wise(+/-)": return 11;
                default: return 0;
            }
        }

        private string sortType2Str(int p_SortType)
        {
            switch (p_SortType)
            {
                case 0: return "---None---";
                case 1: return "Item-wise";
                case 2: return "Item Group-wise";
                // 3 always maps back to "WH-wise", so a stored "MC-wise" choice reappears under
                // that name.
                case 3: return "WH-wise";
                case 4: return "Item Add. Field-wise";
                case 5: return "Item Opt. Field 1-wise";
                case 6: return "Item Opt. Field 2-wise";
                case 9: return "Item Alias-Wise";
                case 10: return "Scheme-wise";
                case 11: return "Quantity Type-wise(+/-)";
                // Unknown numbers give "", which is not a list entry and saves back as 0.
                default: return "";
            }
        }
        // ObservableCollections for all ComboBox ItemsSources
        public ObservableCollection<string> ApplicableForList { get; set; }
        public ObservableCollection<string> SpecifyKeyFieldList { get; set; }
        public ObservableCollection<string> GSTReportBasisList { get; set; }
        public ObservableCollection<string> ItemWiseDiscountValueList { get; set; }
        public ObservableCollection<string> ItemWiseMarkupValueList { get; set; }
        public ObservableCollection<string> FieldTypeList { get; set; }
        public ObservableCollection<string> DefaultValueList { get; set; }
        public ObservableCollection<string> ItemSortingBasisList { get; set; }
        public ObservableCollection<string> CopyVoucherValueList { get; set; }
        public ObservableCollection<string> SeriesValueList { get; set; }
        public ObservableCollection<string> ConsiderSchemeValueList { get; set; }
        public ObservableCollection<string> NarrationFieldTypeList { get; set; }
        public ObservableCollection<string> NarrationDefaultValueList { get; set; }
        public ObservableCollection<string> SalesmanFieldTypeList { get; set; }
        public ObservableCollection<string> TranTypeDefaultValueList { get; set; }
        public ObservableCollection<string> ItemAliasList { get; set; }
        public ObservableCollection<string> ValUnitList { get; set; }
        public ObservableCollection<string> DateDefaultValueList { get; set; }
        public ObservableCollection<string> DateFieldTypeList { get; set; }
        public ObservableCollection<string> PartyFieldTypeList { get; set; }
        public ObservableCollection<string> PartyDefaultValueList { get; set; }
        public ObservableCollection<string> TranTypeFieldTypeList { get; set; }
        public ObservableCollection<string> SalesmanDefaultValueList { get; set; }
        public ObservableCollection<string> SalesTypeFieldTypeList { get; set; }
        public ObservableCollection<string> SalesTypeDefaultValueList { get; set; }
        public ObservableCollection<string> WarehouseFieldTypeList { get; set; }
        public ObservableCollection<string> WarehouseDefaultValueList { get; set; }
        
        // ==================== POPUP OVERLAY PROPERTIES ====================
        private bool _isPopupOpen;
        /// <summary>
        /// Overlay flag bound by the view. OpenPopup and ClosePopup always change it together with
        /// CurrentPopupPage.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(IsPopupOpen));
            }
        }

        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        /// <summary>
        /// Hides the overlay before dropping the page. Each popup callback in this class ends here.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Only one popup page is held at a time, so opening another replaces the current one. The
        /// page is set before the flag, so the overlay appears with its content already in place.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        // Property Implementations
        public string BillingShippingDetails
        {
            // Besides announcing its own change, the toggle refreshes the three enabled flags and
            // the three Display texts, which are blank while it is off.
            get => _billingShippingDetails;
            set 
            { 
                _billingShippingDetails = value; 
                OnPropertyChanged(nameof(BillingShippingDetails));
                OnPropertyChanged(nameof(IsApplicableForEnabled));
                OnPropertyChanged(nameof(IsSpecifyKeyFieldEnabled));
                OnPropertyChanged(nameof(IsGSTReportBasisEnabled));
                // Notify display properties for toggle OFF clearing
                OnPropertyChanged(nameof(ApplicableForDisplay));
                OnPropertyChanged(nameof(SpecifyKeyFieldDisplay));
                OnPropertyChanged(nameof(GSTReportBasisDisplay));
            }
        }
        
        /// <summary>
        /// Case-insensitive "Y", "YES" or "TRUE" counts as on; null or empty is off.
        /// </summary>
        private bool isBillingShippingEnabled()
        {
            if (string.IsNullOrEmpty(_billingShippingDetails)) return false;
            string v = _billingShippingDetails.ToUpper();
            return v == "Y" || v == "YES" || v == "TRUE";
        }
        
        /// <summary>
        /// Three names for the same test, so each combo can bind its own enabled state.
        /// </summary>
        public bool IsApplicableForEnabled => isBillingShippingEnabled();
        public bool IsSpecifyKeyFieldEnabled => isBillingShippingEnabled();
        public bool IsGSTReportBasisEnabled => isBillingShippingEnabled();
        
        // Value properties for toggle controls
        public string BillingShippingDetailsValue
        {
            get => _billingShippingDetailsValue;
            set
            {
                _billingShippingDetailsValue = value;
                OnPropertyChanged(nameof(BillingShippingDetailsValue));
            }
        }
        private string _billingShippingDetailsValue;
        
        /// <summary>
        /// ApplicableFor and ApplicableForDisplay share _applicableFor, and each setter notifies
        /// both.
        /// </summary>
        public string ApplicableFor
        {
            get => _applicableFor;
            set 
            { 
                _applicableFor = value; 
                OnPropertyChanged(nameof(ApplicableFor));
                OnPropertyChanged(nameof(ApplicableForDisplay));
            }
        }
        
        /// <summary>
        /// Display value for ApplicableFor combo — returns empty when toggle is OFF.
        /// </summary>
        public string ApplicableForDisplay
        {
            // Blank unless both the billing row is enabled and the toggle is on. The stored choice
            // is not cleared, so turning the toggle back on shows it again. For example, "Only
            // Cash/Bank" shows as "" while the toggle is off and returns when it is on.
            get => (IsBillingShippingRowEnabled && isBillingShippingEnabled()) ? _applicableFor : "";
            // Writes through to the same field, so a choice made in the display combo is what
            // populateDTO saves.
            set { _applicableFor = value; OnPropertyChanged(nameof(ApplicableForDisplay)); OnPropertyChanged(nameof(ApplicableFor)); }
        }
        
        public string SpecifyKeyField
        {
            get => _specifyKeyField;
            set 
            { 
                _specifyKeyField = value; 
                OnPropertyChanged(nameof(SpecifyKeyField));
                OnPropertyChanged(nameof(SpecifyKeyFieldDisplay));
            }
        }
        
        /// <summary>
        /// Display value for SpecifyKeyField combo — returns empty when toggle is OFF.
        /// </summary>
        public string SpecifyKeyFieldDisplay
        {
            // The same pattern, gated by IsSpecifyKeyFieldRowEnabled.
            get => (IsSpecifyKeyFieldRowEnabled && isBillingShippingEnabled()) ? _specifyKeyField : "";
            set { _specifyKeyField = value; OnPropertyChanged(nameof(SpecifyKeyFieldDisplay)); OnPropertyChanged(nameof(SpecifyKeyField)); }
        }
        
        public string GSTReportBasis
        {
            get => _gstReportBasis;
            set 
            { 
                _gstReportBasis = value; 
                OnPropertyChanged(nameof(GSTReportBasis));
                OnPropertyChanged(nameof(GSTReportBasisDisplay));
            }
        }
        
        /// <summary>
        /// Display value for GSTReportBasis combo — returns empty when toggle is OFF.
        /// </summary>
        public string GSTReportBasisDisplay
        {
            // Gated by the GST report basis row's visibility rather than by an enabled flag.
            get => (IsGSTReportBasisRowVisible && isBillingShippingEnabled()) ? _gstReportBasis : "";
            set { _gstReportBasis = value; OnPropertyChanged(nameof(GSTReportBasisDisplay)); OnPropertyChanged(nameof(GSTReportBasis)); }
        }

        /// <summary>
        /// Bound as text. intVal and the validators parse it, and the setter also refreshes
        /// IsOptionalFieldsConfigVisible.
        /// </summary>
        public string NoOfOptionalFields
        {
            get => _noOfOptionalFields;
            set 
            { 
                _noOfOptionalFields = value; 
                OnPropertyChanged(nameof(NoOfOptionalFields));
                OnPropertyChanged(nameof(IsOptionalFieldsConfigVisible));
            }
        }
        private string _noOfOptionalFields;
        /// <summary>
        /// The stored count at load time. doSave compares the new count with it and updates it
        /// after a confirmed reduction. A new series leaves it at 0, so no reduction prompt
        /// appears.
        /// </summary>
        private int _loadedNoOfFld;
        
        /// <summary>
        /// Visible only when NoOfOptionalFields &gt; 0.
        /// </summary>
        public bool IsOptionalFieldsConfigVisible
        {
            get
            {
                int val;
                // Non-numeric text, zero or a negative number hides the configure button.
                return int.TryParse(_noOfOptionalFields, out val) && val > 0;
            }
        }

        public string AdditionalField
        {
            get => _additionalField;
            set 
            { 
                // Skipping an unchanged value avoids rebuilding the sort list. "Y" and "Yes" are
                // different strings, so switching between them still rebuilds it.
                if (_additionalField == value) return;
                _additionalField = value; 
                OnPropertyChanged(nameof(AdditionalField));
                OnPropertyChanged(nameof(AdditionalFieldValue));
                OnPropertyChanged(nameof(IsAdditionalFieldValueVisible));
                // The sort list offers "Item Add. Field-wise" only while this toggle is on.
                refreshItemSortingBasisList();
            }
        }
        
        public string AdditionalFieldValue
        {
            get => _additionalFieldValue;
            set
            {
                _additionalFieldValue = value;
                OnPropertyChanged(nameof(AdditionalFieldValue));
            }
        }
        private string _additionalFieldValue;
        
        /// <summary>
        /// Null-safe, case-insensitive test for "Y" or "YES".
        /// </summary>
        public bool IsAdditionalFieldValueVisible => (_additionalField?.ToUpper() == "Y" || _additionalField?.ToUpper() == "YES");

        public string ItemWiseDiscount
        {
            get => _itemWiseDiscount;
            set 
            { 
                _itemWiseDiscount = value; 
                OnPropertyChanged(nameof(ItemWiseDiscount));
                OnPropertyChanged(nameof(IsItemWiseDiscountValueEnabled));
                OnPropertyChanged(nameof(IsItemWiseDiscountValueVisible));
            }
        }
        
        /// <summary>
        /// Controls enable/disable of Item Wise Discount Value dropdown based on toggle state
        /// Disabled (greyed out) when toggle is OFF, Enabled when toggle is ON
        /// </summary>
        public bool IsItemWiseDiscountValueEnabled =>
            (_itemWiseDiscount?.ToUpper() == "Y" || _itemWiseDiscount?.ToUpper() == "YES");
        
        /// <summary>
        /// Controls visibility of Item Wise Discount Value dropdown based on toggle state
        /// Hidden (collapsed) when toggle is OFF, Visible when toggle is ON
        /// </summary>
        public bool IsItemWiseDiscountValueVisible =>
            (_itemWiseDiscount?.ToUpper() == "Y" || _itemWiseDiscount?.ToUpper() == "YES");

        public string ItemWiseDiscountValue
        {
            get => _itemWiseDiscountValue;
            set
            {
                _itemWiseDiscountValue = value;
                OnPropertyChanged(nameof(ItemWiseDiscountValue));
            }
        }

        public string ItemWiseAF
        {
            get => _itemWiseAF;
            set 
            { 
                _itemWiseAF = value; 
                OnPropertyChanged(nameof(ItemWiseAF));
                OnPropertyChanged(nameof(AFNameEnabled));
            }
        }
        
        public bool AFNameEnabled => _itemWiseAF == "Y";
        
        public string AFName
        {
            get => _afName;
            set { _afName = value; OnPropertyChanged(nameof(AFName)); }
        }

        public string MaintainInstrumentDetails
        {
            get => _maintainInstrumentDetails;
            set { _maintainInstrumentDetails = value; OnPropertyChanged(nameof(MaintainInstrumentDetails)); }
        }

        public string PrintDocument
        {
            get => _printDocument;
            set { _printDocument = value; OnPropertyChanged(nameof(PrintDocument)); }
        }

        public string PrintDepositSlip
        {
            get => _printDepositSlip;
            set { _printDepositSlip = value; OnPropertyChanged(nameof(PrintDepositSlip)); }
        }

        public string SendNotification
        {
            get => _sendNotification;
            set { _sendNotification = value; OnPropertyChanged(nameof(SendNotification)); }
        }
        
        public string MaintainReportingTimeInCallRptVch
        {
            get => _maintainReportingTimeInCallRptVch;
            set { _maintainReportingTimeInCallRptVch = value; OnPropertyChanged(nameof(MaintainReportingTimeInCallRptVch)); }
        }
        
        public string ConsignmentInSeries
        {
            get => _consignmentInSeries;
            set { _consignmentInSeries = value; OnPropertyChanged(nameof(ConsignmentInSeries)); }
        }
        
        public string MaintainItemsInCallRcptVch
        {
            get => _maintainItemsInCallRcptVch;
            set { _maintainItemsInCallRcptVch = value; OnPropertyChanged(nameof(MaintainItemsInCallRcptVch)); }
        }

        public string PDFFormatName
        {
            get => _pdfFormatName;
            set { _pdfFormatName = value; OnPropertyChanged(nameof(PDFFormatName)); }
        }

        public string InputMRP
        {
            get => _inputMRP;
            set { _inputMRP = value; OnPropertyChanged(nameof(InputMRP)); }
        }

        public string ShowTaxSummary
        {
            get => _showTaxSummary;
            set { _showTaxSummary = value; OnPropertyChanged(nameof(ShowTaxSummary)); }
        }

        public string SkipItemQtyUnitPrice
        {
            get => _skipItemQtyUnitPrice;
            set { _skipItemQtyUnitPrice = value; OnPropertyChanged(nameof(SkipItemQtyUnitPrice)); }
        }
        
        public string SpecifyVchTypeName
        {
            get => _specifyVchTypeName;
            set { _specifyVchTypeName = value; OnPropertyChanged(nameof(SpecifyVchTypeName)); }
        }
        
        public string VchTypeLongName
        {
            get => _vchTypeLongName;
            set { _vchTypeLongName = value; OnPropertyChanged(nameof(VchTypeLongName)); }
        }
        
        public string VchTypeShortName
        {
            get => _vchTypeShortName;
            set { _vchTypeShortName = value; OnPropertyChanged(nameof(VchTypeShortName)); }
        }

        public string ItemWiseMarkup
        {
            get => _itemWiseMarkup;
            set 
            { 
                _itemWiseMarkup = value; 
                OnPropertyChanged(nameof(ItemWiseMarkup));
                OnPropertyChanged(nameof(IsItemWiseMarkupValueEnabled));
                OnPropertyChanged(nameof(IsItemWiseMarkupValueVisible));
            }
        }
        
        /// <summary>
        /// Indicates whether the Item Wise Markup toggle can be turned on.
        /// Grayed out (disabled) when CompSettings.ItemWiseMarkupType == 3 (Off).
        /// </summary>
        public bool IsItemWiseMarkupToggleEnabled
        {
            get => CompSettings.ItemWiseMarkupType != 3; // 3 = Off, cannot be turned on
        }
        
        /// <summary>
        /// Controls enable/disable of Item Wise Markup Value dropdown based on toggle state
        /// Disabled (greyed out) when toggle is OFF, Enabled when toggle is ON
        /// </summary>
        public bool IsItemWiseMarkupValueEnabled =>
            (_itemWiseMarkup?.ToUpper() == "Y" || _itemWiseMarkup?.ToUpper() == "YES");
        
        /// <summary>
        /// Controls visibility of Item Wise Markup Value dropdown based on toggle state
        /// Hidden (collapsed) when toggle is OFF, Visible when toggle is ON
        /// </summary>
        public bool IsItemWiseMarkupValueVisible =>
            (_itemWiseMarkup?.ToUpper() == "Y" || _itemWiseMarkup?.ToUpper() == "YES");

        public string ItemWiseMarkupValue
        {
            get => _itemWiseMarkupValue;
            set { _itemWiseMarkupValue = value; OnPropertyChanged(nameof(ItemWiseMarkupValue)); }
        }

        public string ItemDescription
        {
            get => _itemDescription;
            set 
            { 
                _itemDescription = value; 
                OnPropertyChanged(nameof(ItemDescription));
                OnPropertyChanged(nameof(IsItemDescriptionConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Item Description Configure button based on toggle state
        /// Visible (displayed) when toggle is ON, Hidden (collapsed) when toggle is OFF
        /// </summary>
        public bool IsItemDescriptionConfigVisible =>
            (_itemDescription?.ToUpper() == "Y" || _itemDescription?.ToUpper() == "YES");

        public string RoundOffFinalAmt
        {
            get => _roundOffFinalAmt;
            set 
            { 
                _roundOffFinalAmt = value; 
                OnPropertyChanged(nameof(RoundOffFinalAmt));
                OnPropertyChanged(nameof(IsRoundOffConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Round Off Configure button based on toggle state
        /// Visible (displayed) when toggle is ON, Hidden (collapsed) when toggle is OFF
        /// </summary>
        public bool IsRoundOffConfigVisible =>
            (_roundOffFinalAmt?.ToUpper() == "Y" || _roundOffFinalAmt?.ToUpper() == "YES");

        public string SettlementDetails
        {
            get => _settlementDetails;
            set
            {
                _settlementDetails = value;
                OnPropertyChanged(nameof(SettlementDetails));
                OnPropertyChanged(nameof(IsSettlementDetailsConfigVisible));
            }
        }

        /// <summary>
        /// Controls visibility of Settlement Details Configure button based on toggle state.
        /// Visible when toggle is ON, hidden when OFF.
        /// </summary>
        public bool IsSettlementDetailsConfigVisible =>
            (_settlementDetails?.ToUpper() == "Y" || _settlementDetails?.ToUpper() == "YES");

        public string TransportDetails
        {
            get => _transportDetails;
            set { _transportDetails = value; OnPropertyChanged(nameof(TransportDetails)); }
        }

        public string CreateEInvoice
        {
            get => _createEInvoice;
            set 
            { 
                _createEInvoice = value; 
                OnPropertyChanged(nameof(CreateEInvoice));
                // The print e-invoice row depends on this toggle, so the setter refreshes that
                // row's visibility.
                OnPropertyChanged(nameof(IsPrintEInvoiceRowActuallyVisible));
            }
        }

        public string CreateEWaybill
        {
            get => _createEWaybill;
            set 
            { 
                _createEWaybill = value; 
                OnPropertyChanged(nameof(CreateEWaybill));
                // Likewise for the print e-way bill row.
                OnPropertyChanged(nameof(IsPrintEWayBillRowActuallyVisible));
            }
        }

        public string PackagingDetails
        {
            get => _packagingDetails;
            set 
            { 
                _packagingDetails = value; 
                OnPropertyChanged(nameof(PackagingDetails));
                OnPropertyChanged(nameof(IsPackagingDetailsConfigVisible));
                // The weight unit field is enabled only while packaging details are on, and
                // populateDTO clears the unit when they are off.
                OnPropertyChanged(nameof(IsPackingWeightUnitEnabled));
            }
        }
        
        /// <summary>
        /// Controls visibility of Package Details Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsPackagingDetailsConfigVisible =>
            (_packagingDetails?.ToUpper() == "Y" || _packagingDetails?.ToUpper() == "YES");
        
        /// <summary>
        /// Controls enable state of Package Weight Unit field (disabled when toggle is OFF).
        /// </summary>
        public bool IsPackingWeightUnitEnabled =>
            (_packagingDetails?.ToUpper() == "Y" || _packagingDetails?.ToUpper() == "YES");

        public string PackingWeightUnit
        {
            get => _packingWeightUnit;
            set { _packingWeightUnit = value; OnPropertyChanged(nameof(PackingWeightUnit)); }
        }

        public string AccountsVch
        {
            get => _accountsVch;
            set 
            { 
                _accountsVch = value; 
                OnPropertyChanged(nameof(AccountsVch));
                OnPropertyChanged(nameof(IsAccountsVchConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Accounts Vch Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsAccountsVchConfigVisible =>
            (_accountsVch?.ToUpper() == "Y" || _accountsVch?.ToUpper() == "YES");

        public string InventoryVch
        {
            get => _inventoryVch;
            set 
            { 
                _inventoryVch = value; 
                OnPropertyChanged(nameof(InventoryVch));
                OnPropertyChanged(nameof(IsInventoryVchConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Inventory Vch Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsInventoryVchConfigVisible =>
            (_inventoryVch?.ToUpper() == "Y" || _inventoryVch?.ToUpper() == "YES");

        public string SalesInvoice
        {
            get => _salesInvoice;
            set 
            { 
                _salesInvoice = value; 
                OnPropertyChanged(nameof(SalesInvoice));
                OnPropertyChanged(nameof(IsSalesInvoiceConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Sales Invoice Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsSalesInvoiceConfigVisible =>
            (_salesInvoice?.ToUpper() == "Y" || _salesInvoice?.ToUpper() == "YES");

        public string Barcode
        {
            get => _barcode;
            set 
            { 
                _barcode = value; 
                OnPropertyChanged(nameof(Barcode));
                OnPropertyChanged(nameof(IsBarcodeConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Barcode Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsBarcodeConfigVisible =>
            (_barcode?.ToUpper() == "Y" || _barcode?.ToUpper() == "YES");

        public string SendSMS
        {
            get => _sendSMS;
            set 
            { 
                _sendSMS = value; 
                OnPropertyChanged(nameof(SendSMS));
                OnPropertyChanged(nameof(IsSendSMSConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of SendSMS Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsSendSMSConfigVisible =>
            (_sendSMS?.ToUpper() == "Y" || _sendSMS?.ToUpper() == "YES");

        public string SendEmail
        {
            get => _sendEmail;
            set 
            { 
                _sendEmail = value; 
                OnPropertyChanged(nameof(SendEmail));
                OnPropertyChanged(nameof(IsSendEmailConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of SendEmail Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsSendEmailConfigVisible =>
            (_sendEmail?.ToUpper() == "Y" || _sendEmail?.ToUpper() == "YES");

        public string PrintEWayBill
        {
            get => _printEWayBill;
            set { _printEWayBill = value; OnPropertyChanged(nameof(PrintEWayBill)); }
        }

        public string PrintEInvoice
        {
            get => _printEInvoice;
            set { _printEInvoice = value; OnPropertyChanged(nameof(PrintEInvoice)); }
        }

        public string SendOnBNS
        {
            get => _sendOnBNS;
            set 
            { 
                _sendOnBNS = value; 
                OnPropertyChanged(nameof(SendOnBNS));
                OnPropertyChanged(nameof(IsSendOnBNSConfigVisible));
            }
        }

        /// <summary>
        /// Controls visibility of SendOnBNS Configure button (visible only when toggle is ON)
        /// </summary>
        public bool IsSendOnBNSConfigVisible =>
            (_sendOnBNS?.ToUpper() == "Y" || _sendOnBNS?.ToUpper() == "YES");

        public string SaveOnGoogleDrive
        {
            get => _saveOnGoogleDrive;
            set 
            { 
                _saveOnGoogleDrive = value; 
                OnPropertyChanged(nameof(SaveOnGoogleDrive));
                OnPropertyChanged(nameof(IsDocFormatVisible));
                
                // Initialize the doc format name if enabled and not yet set
                if (boolVal(_saveOnGoogleDrive))
                {
                    // Switching on picks the first format unless a name is already set; that first
                    // entry is the standard document name, which loadDocFormatOptions always adds
                    // first. Switching off clears the name. For example, turning it on for a new
                    // series sets DocFormatName to DocFormatOptions[0].
                    if (string.IsNullOrWhiteSpace(DocFormatName) && DocFormatOptions.Count > 0)
                    {
                        DocFormatName = DocFormatOptions[0];
                    }
                }
                else
                {
                    DocFormatName = "";
                }
            }
        }
        
        /// <summary>
        /// Controls visibility of DocFormatName ComboBox (visible only when SaveOnGoogleDrive is Yes)
        /// </summary>
        public bool IsDocFormatVisible => boolVal(_saveOnGoogleDrive);
        
        /// <summary>
        /// Document Format options for the combobox
        /// </summary>
        public ObservableCollection<string> DocFormatOptions
        {
            // loadDocFormatOptions clears and refills this same collection rather than replacing
            // it through the setter.
            get => _docFormatOptions;
            set
            {
                _docFormatOptions = value;
                OnPropertyChanged(nameof(DocFormatOptions));
            }
        }
        
        public string DocFormatName
        {
            get => _docFormatName;
            set 
            { 
                _docFormatName = value; 
                OnPropertyChanged(nameof(DocFormatName));
            }
        }

        public string UploadOnBDEP
        {
            get => _uploadOnBDEP;
            set { _uploadOnBDEP = value; OnPropertyChanged(nameof(UploadOnBDEP)); }
        }

        public string UploadPDFToBdep
        {
            get => _uploadPDFToBdep;
            set { _uploadPDFToBdep = value; OnPropertyChanged(nameof(UploadPDFToBdep)); }
        }

        public string DateFieldType
        {
            get => _dateFieldType;
            set { _dateFieldType = value; OnPropertyChanged(nameof(DateFieldType)); }
        }

        public string DateDefaultValue
        {
            get => _dateDefaultValue;
            set { _dateDefaultValue = value; OnPropertyChanged(nameof(DateDefaultValue)); }
        }

        public string SalesTypeFieldType
        {
            get => _salesTypeFieldType;
            set { _salesTypeFieldType = value; OnPropertyChanged(nameof(SalesTypeFieldType)); }
        }

        public string SalesTypeDefaultValue
        {
            get => _salesTypeDefaultValue;
            set { _salesTypeDefaultValue = value; OnPropertyChanged(nameof(SalesTypeDefaultValue)); }
        }

        public string PartyLabel
        {
            get => _partyLabel;
            set { _partyLabel = value; OnPropertyChanged(nameof(PartyLabel)); }
        }

        public string WarehouseLabel
        {
            get => _warehouseLabel;
            set { _warehouseLabel = value; OnPropertyChanged(nameof(WarehouseLabel)); }
        }

        public string PartyFieldType
        {
            get => _partyFieldType;
            set { _partyFieldType = value; OnPropertyChanged(nameof(PartyFieldType)); }
        }

        public string PartyDefaultValue
        {
            get => _partyDefaultValue;
            set { _partyDefaultValue = value; OnPropertyChanged(nameof(PartyDefaultValue)); }
        }

        public string WarehouseFieldType
        {
            get => _warehouseFieldType;
            set { _warehouseFieldType = value; OnPropertyChanged(nameof(WarehouseFieldType)); }
        }

        public string WarehouseDefaultValue
        {
            get => _warehouseDefaultValue;
            set { _warehouseDefaultValue = value; OnPropertyChanged(nameof(WarehouseDefaultValue)); }
        }

        public string TranTypeFieldType
        {
            get => _tranTypeFieldType;
            set { _tranTypeFieldType = value; OnPropertyChanged(nameof(TranTypeFieldType)); }
        }

        public string TranTypeDefaultValue
        {
            get => _tranTypeDefaultValue;
            set { _tranTypeDefaultValue = value; OnPropertyChanged(nameof(TranTypeDefaultValue)); }
        }

        public string NarrationFieldType
        {
            get => _narrationFieldType;
            set { _narrationFieldType = value; OnPropertyChanged(nameof(NarrationFieldType)); }
        }

        public string NarrationDefaultValue
        {
            get => _narrationDefaultValue;
            set { _narrationDefaultValue = value; OnPropertyChanged(nameof(NarrationDefaultValue)); }
        }

        /// <summary>
        /// "None" hides the default salesman combo through IsSalesmanDefaultValueVisible.
        /// </summary>
        public string SalesmanFieldType
        {
            get => _salesmanFieldType;
            set 
            { 
                _salesmanFieldType = value; 
                OnPropertyChanged(nameof(SalesmanFieldType));
                OnPropertyChanged(nameof(IsSalesmanDefaultValueVisible));
            }
        }
        
        /// <summary>
        /// Visible when SalesmanFieldType is not "None"
        /// </summary>
        public bool IsSalesmanDefaultValueVisible =>
            !string.IsNullOrEmpty(_salesmanFieldType) && _salesmanFieldType != "None";

        public string SalesmanDefaultValue
        {
            get => _salesmanDefaultValue;
            set { _salesmanDefaultValue = value; OnPropertyChanged(nameof(SalesmanDefaultValue)); }
        }

        /// <summary>
        /// Filled from the POS settings when they are loaded. Save resolves names again rather than
        /// reading these codes.
        /// </summary>
        public long PartyDefaultCode
        {
            get => _partyDefaultCode;
            set { _partyDefaultCode = value; OnPropertyChanged(nameof(PartyDefaultCode)); }
        }

        public long SalesTypeDefaultCode
        {
            get => _salesTypeDefaultCode;
            set { _salesTypeDefaultCode = value; OnPropertyChanged(nameof(SalesTypeDefaultCode)); }
        }

        public long WarehouseDefaultCode
        {
            get => _warehouseDefaultCode;
            set { _warehouseDefaultCode = value; OnPropertyChanged(nameof(WarehouseDefaultCode)); }
        }

        public long SalesmanDefaultCode
        {
            get => _salesmanDefaultCode;
            set { _salesmanDefaultCode = value; OnPropertyChanged(nameof(SalesmanDefaultCode)); }
        }

        public string PickItemNameFromBarcode
        {
            get => _pickItemNameFromBarcode;
            set 
            { 
                _pickItemNameFromBarcode = value; 
                OnPropertyChanged(nameof(PickItemNameFromBarcode));
                OnPropertyChanged(nameof(IsScanningPriorityVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Scanning Priority Configure button based on toggle state
        /// Visible when toggle is ON, Hidden when toggle is OFF
        /// </summary>
        public bool IsScanningPriorityVisible =>
            (_pickItemNameFromBarcode?.ToUpper() == "Y" || _pickItemNameFromBarcode?.ToUpper() == "YES");

        public string ZeroValidationValue
        {
            get => _zeroValidationValue;
            set 
            { 
                _zeroValidationValue = value; 
                OnPropertyChanged(nameof(ZeroValidationValue));
                OnPropertyChanged(nameof(IsZeroValidationConfigVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of Zero Validation Configure button based on toggle state
        /// Visible (displayed) when toggle is ON, Hidden (collapsed) when toggle is OFF
        /// </summary>
        public bool IsZeroValidationConfigVisible =>
            (_zeroValidationValue?.ToUpper() == "Y" || _zeroValidationValue?.ToUpper() == "YES");

        /// <summary>
        /// Must hold one of the ItemSortingBasisList texts for sortType2Num to return a non-zero
        /// code.
        /// </summary>
        public string ItemSortingBasis
        {
            get => _itemSortingBasis;
            set { _itemSortingBasis = value; OnPropertyChanged(nameof(ItemSortingBasis)); }
        }

        public string FilterOnParty
        {
            get => _filterOnParty;
            // Also refreshes the visibility of the filter value field.
            set { _filterOnParty = value; OnPropertyChanged(nameof(FilterOnParty)); OnPropertyChanged(nameof(IsFilterOnPartyValueVisible)); }
        }
        
        /// <summary>
        /// Toggle-driven: shows the filter value field only when FilterOnParty is Yes.
        /// </summary>
        public bool IsFilterOnPartyValueVisible => (_filterOnParty?.ToUpper() == "Y" || _filterOnParty?.ToUpper() == "YES");

        public string FilterOnPartyValue
        {
            get => _filterOnPartyValue;
            set { _filterOnPartyValue = value; OnPropertyChanged(nameof(FilterOnPartyValue)); }
        }

        public string FilterOnItem
        {
            get => _filterOnItem;
            set { _filterOnItem = value; OnPropertyChanged(nameof(FilterOnItem)); OnPropertyChanged(nameof(IsFilterOnItemValueVisible)); }
        }
        
        /// <summary>
        /// Toggle-driven: shows the filter value field only when FilterOnItem is Yes.
        /// </summary>
        public bool IsFilterOnItemValueVisible => (_filterOnItem?.ToUpper() == "Y" || _filterOnItem?.ToUpper() == "YES");

        public string FilterOnItemValue
        {
            get => _filterOnItemValue;
            set { _filterOnItemValue = value; OnPropertyChanged(nameof(FilterOnItemValue)); }
        }

        public string CopyVoucher
        {
            get => _copyVoucher;
            set { _copyVoucher = value; OnPropertyChanged(nameof(CopyVoucher)); OnPropertyChanged(nameof(IsCopyVoucherValueVisible)); }
        }
        
        /// <summary>
        /// Toggle-driven: shows the copy voucher value field only when CopyVoucher is Yes.
        /// </summary>
        public bool IsCopyVoucherValueVisible => (_copyVoucher?.ToUpper() == "Y" || _copyVoucher?.ToUpper() == "YES");

        public string CopyVoucherValue
        {
            get => _copyVoucherValue;
            set { _copyVoucherValue = value; OnPropertyChanged(nameof(CopyVoucherValue)); }
        }

        public string Series
        {
            get => _series;
            set { _series = value; OnPropertyChanged(nameof(Series)); OnPropertyChanged(nameof(IsSeriesValueVisible)); }
        }
        
        /// <summary>
        /// Toggle-driven: shows the series value field only when Series is Yes.
        /// </summary>
        public bool IsSeriesValueVisible => (_series?.ToUpper() == "Y" || _series?.ToUpper() == "YES");

        public string SeriesValue
        {
            get => _seriesValue;
            set { _seriesValue = value; OnPropertyChanged(nameof(SeriesValue)); }
        }

        /// <summary>
        /// With ImageSaving on, processAtSaving checks ImageFolder.
        /// </summary>
        public string ImageSaving
        {
            get => _imageSaving;
            set { _imageSaving = value; OnPropertyChanged(nameof(ImageSaving)); }
        }

        public string ImageFolder
        {
            get => _imageFolder;
            set { _imageFolder = value; OnPropertyChanged(nameof(ImageFolder)); }
        }

        public string ConsiderScheme
        {
            get => _considerScheme;
            set 
            { 
                _considerScheme = value; 
                OnPropertyChanged(nameof(ConsiderScheme));
                OnPropertyChanged(nameof(IsConsiderSchemeValueVisible));
            }
        }
        
        /// <summary>
        /// Controls visibility of ConsiderScheme value dropdown based on toggle state
        /// </summary>
        public bool IsConsiderSchemeValueVisible =>
            (_considerScheme?.ToUpper() == "Y" || _considerScheme?.ToUpper() == "YES");

        public string ConsiderSchemeValue
        {
            get => _considerSchemeValue;
            set { _considerSchemeValue = value; OnPropertyChanged(nameof(ConsiderSchemeValue)); }
        }

        /// <summary>
        /// Validates scheme consolidation settings.
        /// </summary>
        public void validateSchemeConsolidate()
        {
            // Get selected consider scheme option
            int considerType = CommonFnc.smConsiderStr2Type(_considerSchemeValue);
            
            // If scheme should be considered as "Consolidate" but 
            // ConsolidateItems is not true, show warning
            if (considerType == 1 && !_consolidateItems)
            {
                // "Consolidate" needs consolidated items. The warning is shown and the flag is
                // switched on, so the save goes ahead with ConsolidateItems true.
                PopupService.Instance.ShowWarning("Configuration",
                    "Scheme can be considered as 'Consolidate' only when 'Consolidate Item' in Voucher configuration is enabled.");
                _consolidateItems = true;
            }
            // If scheme should be considered as "Row Level" but
            // ConsolidateItems is true, show warning
            else if (considerType == 0 && _consolidateItems && IsConsiderSchemeRowVisible)
            {
                // "Row Level" with consolidated items switches the flag off, but only while the
                // scheme row is visible for this voucher type.
                PopupService.Instance.ShowWarning("Configuration",
                    "Scheme can be considered as 'Row Level' only when 'Consolidate Item' in Voucher configuration is disabled.");
                _consolidateItems = false;
            }
        }

        // Expander State Properties - default expanded
        public bool IsShowMoreExpanded
        {
            // Notifies each Show More row's combined visibility, since each of them depends on
            // this flag.
            get => _isShowMoreExpanded;
            set 
            { 
                _isShowMoreExpanded = value; 
                OnPropertyChanged(nameof(IsShowMoreExpanded));
                // Notify all rows that their actual visibility may have changed
                OnPropertyChanged(nameof(IsZeroValidationRowActuallyVisible));
                OnPropertyChanged(nameof(IsImageSavingRowActuallyVisible));
                OnPropertyChanged(nameof(IsPromptImageSavingToggleVisible));
                OnPropertyChanged(nameof(IsItemSortingRowActuallyVisible));
                OnPropertyChanged(nameof(IsFilterOnPartyRowActuallyVisible));
                OnPropertyChanged(nameof(IsFilterOnItemRowActuallyVisible));
                OnPropertyChanged(nameof(IsCopyVoucherRowActuallyVisible));
                OnPropertyChanged(nameof(IsSeriesRowActuallyVisible));
                OnPropertyChanged(nameof(IsConsiderSchemeRowActuallyVisible));
            }
        }
        private bool _isShowMoreExpanded = true;
        
        public bool IsPrintShareExpanded
        {
            // Likewise for the Print & Share rows.
            get => _isPrintShareExpanded;
            set 
            { 
                _isPrintShareExpanded = value; 
                OnPropertyChanged(nameof(IsPrintShareExpanded));
                // Notify all Print & Share rows that their actual visibility may have changed
                OnPropertyChanged(nameof(IsSendSMSRowActuallyVisible));
                OnPropertyChanged(nameof(IsSendEmailRowActuallyVisible));
                OnPropertyChanged(nameof(IsPrintEWayBillRowActuallyVisible));
                OnPropertyChanged(nameof(IsPrintEInvoiceRowActuallyVisible));
                OnPropertyChanged(nameof(IsPrintPaymentAdviceRowActuallyVisible));
                OnPropertyChanged(nameof(IsBarcodeRowActuallyVisible));
                OnPropertyChanged(nameof(IsPrintDepositSlipRowActuallyVisible));
                OnPropertyChanged(nameof(IsSendOnBNSRowActuallyVisible));
                OnPropertyChanged(nameof(IsUploadOnBDEPRowActuallyVisible));
                OnPropertyChanged(nameof(IsMaintainInstrumentDetailsRowActuallyVisible));
                OnPropertyChanged(nameof(IsSaveOnGoogleDriveRowActuallyVisible));
                OnPropertyChanged(nameof(IsAccountsVchRowActuallyVisible));
            }
        }
        private bool _isPrintShareExpanded = true;
        
        // Print & Share - IsPrintShareExpanded-aware visibility properties
        public bool IsSendSMSRowActuallyVisible => IsPrintShareExpanded && IsSendSMSRowVisible;
        public bool IsSendEmailRowActuallyVisible => IsPrintShareExpanded && IsSendEmailRowVisible;
        /// <summary>
        /// The print e-way bill row needs the section expanded, the e-way bill row allowed and
        /// CreateEWaybill on.
        /// </summary>
        public bool IsPrintEWayBillRowActuallyVisible => IsPrintShareExpanded && IsEWaybillRowVisible && boolVal(CreateEWaybill);
        public bool IsPrintEInvoiceRowActuallyVisible => IsPrintShareExpanded && IsEInvoiceRowVisible && boolVal(CreateEInvoice);
        public bool IsPrintPaymentAdviceRowActuallyVisible => IsPrintShareExpanded && IsPrintPaymentAdviceRowVisible;
        public bool IsBarcodeRowActuallyVisible => IsPrintShareExpanded && IsBarcodeRowVisible;
        public bool IsPrintDepositSlipRowActuallyVisible => IsPrintShareExpanded && IsPrintDepositSlipRowVisible;
        public bool IsSendOnBNSRowActuallyVisible => IsPrintShareExpanded && IsSendOnBNSRowVisible;
        public bool IsUploadOnBDEPRowActuallyVisible => IsPrintShareExpanded && IsUploadOnBDEPRowVisible;
        public bool IsMaintainInstrumentDetailsRowActuallyVisible => IsPrintShareExpanded && IsMaintainInstrumentDetailsRowVisible;
        public bool IsSaveOnGoogleDriveRowActuallyVisible => IsPrintShareExpanded && IsSaveOnGoogleDriveRowVisible;
        public bool IsAccountsVchRowActuallyVisible => IsPrintShareExpanded && IsAccountsVchRowVisible;
        
        // Show More - IsShowMoreExpanded-aware visibility properties
        public bool IsZeroValidationRowActuallyVisible => IsShowMoreExpanded && IsZeroValidationRowVisible;
        public bool IsImageSavingRowActuallyVisible => IsShowMoreExpanded && IsImageSavingRowVisible;
        
        /// <summary>
        /// Controls visibility of the Prompt for Image Saving toggle row,
        /// based on the data provider and the image saving settings of the voucher family.
        /// </summary>
        public bool IsPromptImageSavingToggleVisible
        {
            get
            {
                // Hidden whenever the image saving row itself is hidden.
                if (!IsImageSavingRowActuallyVisible) return false;
                
                // A provider value of 1 is what this code treats as local.
                bool isLocal = (Controller.Constants.GlobalVars.provider == 1);
                
                // Accounting vouchers use the accounting image settings, and other vouchers use
                // the item voucher settings. When local, only the Google Drive setting counts;
                // otherwise either database image saving or Google Drive turns the prompt on.
                if (_isAccVchImageFamily)
                {
                    // Acc vouchers
                    if (isLocal)
                        return Controller.Constants.CompSettings.EnableAccVchImgInGoogleDrive;
                    else
                        return Controller.Constants.CompSettings.EnableAccVchImageSaving
                            || Controller.Constants.CompSettings.EnableAccVchImgInGoogleDrive;
                }
                else
                {
                    // Sales/Purchase
                    if (isLocal)
                        return Controller.Constants.CompSettings.EnableItemVchImgInGoogleDrive;
                    else
                        return Controller.Constants.CompSettings.EnableInvVchImageSaving
                            || Controller.Constants.CompSettings.EnableItemVchImgInGoogleDrive;
                }
            }
        }
        
        /// <summary>
        /// Dynamic label for Prompt for Image Saving toggle.
        /// Shows "Prompt for Image Saving" when Google Drive documents are enabled,
        /// "Prompt for Image Saving in Database" otherwise.
        /// </summary>
        public string PromptImageSavingLabel
        {
            // The label follows the company Google Drive document setting each time it is read.
            get => Controller.Constants.CompSettings.EnableDocsInGoogleDrive
                ? "Prompt for Image Saving"
                : "Prompt for Image Saving in Database";
        }
        
        public bool IsItemSortingRowActuallyVisible => IsShowMoreExpanded && IsItemSortingRowVisible;
        public bool IsFilterOnPartyRowActuallyVisible => IsShowMoreExpanded && IsFilterOnPartyRowVisible;
        public bool IsFilterOnItemRowActuallyVisible => IsShowMoreExpanded && IsFilterOnItemRowVisible;
        public bool IsCopyVoucherRowActuallyVisible => IsShowMoreExpanded && IsCopyVoucherRowVisible;
        public bool IsSeriesRowActuallyVisible => IsShowMoreExpanded && IsSeriesRowVisible;
        public bool IsConsiderSchemeRowActuallyVisible => IsShowMoreExpanded && IsConsiderSchemeRowVisible;

        public bool IsAdvanceBillingExpanded
        {
            // Expanding or collapsing refreshes each Advanced Billing row's combined visibility
            // and the right header.
            get => _isAdvanceBillingExpanded;
            set 
            { 
                _isAdvanceBillingExpanded = value; 
                OnPropertyChanged(nameof(IsAdvanceBillingExpanded));
                
                // Notify all Advanced Billing rows that their actual visibility may have changed
                OnPropertyChanged(nameof(IsAdvanceBillingRowsVisible));
                OnPropertyChanged(nameof(IsPickItemFromBarcodeRowVisible));
                OnPropertyChanged(nameof(IsTranTypeRowActuallyVisible));
                OnPropertyChanged(nameof(IsSalesTypeRowActuallyVisible));
                OnPropertyChanged(nameof(IsSalesmanRowActuallyVisible));
                OnPropertyChanged(nameof(IsPartyRowActuallyVisible));
                OnPropertyChanged(nameof(IsWarehouseRowActuallyVisible));
                OnPropertyChanged(nameof(IsAdvanceBillingRightHeaderVisible));
            }
        }
        
        /// <summary>
        /// Combined visibility: AdvanceBilling expander must be expanded AND parent section visible
        /// </summary>
        public bool IsAdvanceBillingRowsVisible => IsAdvanceBillingSectionVisible && IsAdvanceBillingExpanded;
        
        /// <summary>
        /// PickItemFromBarcode row visibility respects the expander state and its feature gate.
        /// </summary>
        public bool IsPickItemFromBarcodeRowVisible => IsAdvanceBillingRowsVisible && Controller.Constants.FeatureGate.IsEnabled("BMG_POS_SCREEN_FAST_BILLING");
        
        public bool IsAdvanceBillingRightHeaderEnabled
        {
            get => _isAdvanceBillingRightHeaderEnabled;
            set
            {
                _isAdvanceBillingRightHeaderEnabled = value;
                OnPropertyChanged(nameof(IsAdvanceBillingRightHeaderEnabled));
                OnPropertyChanged(nameof(IsAdvanceBillingRightHeaderVisible));
            }
        }

        /// <summary>
        /// The right header needs the rows visible and its own enabled flag set; the Stock Journal
        /// layout clears that flag.
        /// </summary>
        public bool IsAdvanceBillingRightHeaderVisible => IsAdvanceBillingRowsVisible && IsAdvanceBillingRightHeaderEnabled;
        
        public string Priority1
        {
            get => _priority1;
            set { _priority1 = value; OnPropertyChanged(nameof(Priority1)); }
        }
        
        public string Priority2
        {
            get => _priority2;
            set { _priority2 = value; OnPropertyChanged(nameof(Priority2)); }
        }
        
        public string Priority3
        {
            get => _priority3;
            set { _priority3 = value; OnPropertyChanged(nameof(Priority3)); }
        }
        
        public string Priority4
        {
            get => _priority4;
            set { _priority4 = value; OnPropertyChanged(nameof(Priority4)); }
        }
        
        public string Priority5
        {
            get => _priority5;
            set { _priority5 = value; OnPropertyChanged(nameof(Priority5)); }
        }
        
        /// <summary>
        /// Gets the PriorityCol list from POSVchConfigDTO for the scanning priority grid.
        /// </summary>
        public List<int> GetPriorityCol()
        {
            // Returns a new empty list when no POS settings exist. That list is not stored, so
            // changes to it are lost unless passed back through SetPriorityCol.
            return posVchConfigDTO?.PriorityCol ?? new List<int>();
        }
        
        /// <summary>
        /// Sets the PriorityCol list in POSVchConfigDTO for saving.
        /// </summary>
        public void SetPriorityCol(List<int> priorityCol)
        {
            // Creating the DTO here keeps priorities for a series that has no POS settings yet;
            // populatePOSDTO later reuses it and sets its series code.
            if (posVchConfigDTO == null)
                posVchConfigDTO = new POSVchConfigDTO();
            // Stores the given list reference. The priorities reach storage only through the next
            // savePOSVchConfig call in doSave.
            posVchConfigDTO.PriorityCol = priorityCol;
        }
        
        // ==================== EVENT FOR GRID CONFIG ====================
        // Event to notify View when Grid Config button is clicked
        public event System.Action OnGridConfigRequested;
        
        // Event to notify View when Scanning Priority Configure button is clicked
        public event System.Action OnScanningPriorityConfigRequested;
        
        /// <summary>
        /// The view subscribes to OnGridConfigRequested; with no subscriber, the click does
        /// nothing.
        /// </summary>
        private void openGridConfig()
        {
            // Invoke the event to notify the View
            OnGridConfigRequested?.Invoke();
        }

        // ==================== COMMAND IMPLEMENTATIONS ====================
        private void openScanningPriority()
        {
            // The popup starts from the current priorities, or from an empty list.
            var page = new Presentation.Views.ScanningPriorityPopup(GetPriorityCol());
            page.OnSave += priorityCol =>
            {
                // Saved priorities go into the POS DTO at once but are persisted only by the next
                // full save.
                SetPriorityCol(priorityCol);
                ClosePopup();
            };
            OpenPopup(page);
        }

        /// <summary>
        /// Opens the optional field editor with the count currently typed, not the stored count,
        /// and copies its results into vchConfigDTO. Field type changes made in the popup are
        /// applied to data tables as soon as it saves.
        /// </summary>
        private void openOptionalFieldsConfig()
        {
            // Show Optional Fields popup inline with datagrid
            var popupPage = new Presentation.Views.FrmConfigVchOF();
                
            // Get current number of fields from form
            int noOfFields = 0;
            // An invalid count returns without opening anything. The user sees the range message
            // from validateNoOfOptionalFields or the indexer instead.
            if (!int.TryParse(NoOfOptionalFields, out noOfFields) || noOfFields < 0 || noOfFields > 20)
                return; // Silent return on invalid count
                
            // Create DTO with current input values (not yet saved)
            var dto = new Controller.DTOs.VchConfigDTO
            {
                VsCode = code,
                VchType = (int)_vchType,
                NoOfFld = noOfFields,
                // Preserve OFDet so saved field names can be shown
                OfDet = vchConfigDTO?.OfDet
            };
            
            // Set data and subscribe to save completion
            popupPage.SetData(dto);
            // Without the expected view model the popup still opens, but its results are not
            // copied back.
            var vm = popupPage.DataContext as FrmConfigVchOFViewModel;
            if (vm != null)
            {
                // Runs when the popup saves. The count and a fresh list of field detail objects
                // replace those in vchConfigDTO, and NoOfOptionalFields is updated so that the
                // count check in processAtSaving matches the copied details.
                vm.OnSaveCompleted += () =>
                {
                    // Get saved data and update parent DTO directly
                    var savedData = vm.GetData();
                    // A null result still leads to the changed-field initialisation and the close
                    // below.
                    if (savedData != null)
                    {
                        // Update parent's vchConfigDTO
                        vchConfigDTO.NoOfFld = savedData.NoOfFld;
                        if (savedData.OfDet != null)
                        {
                            // Each detail is copied into a new object, so later edits to the
                            // popup's data do not change this DTO. VchSubDetails is assigned as
                            // the same reference.
                            vchConfigDTO.OfDet = new System.Collections.Generic.List<Controller.DTOs.VchOFDetDTO>();
                            foreach (var item in savedData.OfDet)
                            {
                                vchConfigDTO.OfDet.Add(new Controller.DTOs.VchOFDetDTO
                                {
                                    SrNo = item.SrNo,
                                    FieldName = item.FieldName,
                                    OFType = item.OFType,
                                    VchSubDetails = item.VchSubDetails
                                });
                            }
                        }
                        // Update UI to show entered count
                        NoOfOptionalFields = savedData.NoOfFld.ToString();
                    }
                    
                    // Initialize sub-tables for fields that changed type
                    if (vm.ChangedFieldIndices != null && vm.ChangedFieldIndices.Count > 0)
                    {
                        // For each field index whose type changed, its columns are reset in every
                        // table that uses optional fields. This happens right away, whether or not
                        // the series is saved later.
                        foreach (int fieldIndex in vm.ChangedFieldIndices)
                        {
                            _vchSeriesConfigService.initAllTablesContainingOFMast(fieldIndex, _vchType, (int)code);
                        }
                    }

                    ClosePopup();
                };
            }
            
            // Shown in the shared overlay; the save callback ends with ClosePopup.
            OpenPopup(popupPage);
        }
        
        private void openItemDescriptionConfig()
        {
            // Create the view and use its ViewModel
            var view = new Presentation.Views.Config_ItemDesc(2, false); // 2 = Voucher Entry, not configCompulsory
            
            // Load data if available
            if (vchConfigDTO != null)
            {
                // Without a DTO the editor starts empty.
                view.SetData(vchConfigDTO);
            }
            
            // The callbacks are attached only when the view exposes its view model.
            var viewModel = view.ViewModel;
            if (viewModel != null)
            {
                // Subscribe to save completion event
                viewModel.OnSaveCompleted += (updatedDto) =>
                {
                    // Update child ViewModel's DTO with changes from popup
                    if (updatedDto?.ItemDescConfig != null)
                    {
                        if (vchConfigDTO == null)
                            vchConfigDTO = new Controller.DTOs.VchConfigDTO();
                        // Only the item description block is taken from the returned DTO. A null
                        // result leaves the current settings untouched but still closes the popup.
                        vchConfigDTO.ItemDescConfig = updatedDto.ItemDescConfig;
                    }
                    ClosePopup();
                };
                
                // Subscribe to close event
                viewModel.OnCloseRequested += () =>
                {
                    ClosePopup();
                };
            }
            
            // Show popup with the view
            OpenPopup(view);
        }
        
        private void openRoundOffConfig()
        {
            // Create the view - pass company currency symbol from CompSettings
            var view = new Presentation.Views.FrmConfigAutoRoundOff();
            
            if (vchConfigDTO != null)
            {
                // The round-off view receives the DTO, the series code and the company currency
                // symbol; without a DTO it opens with no data.
                view.SetData(vchConfigDTO, code, Controller.Constants.CompSettings.CurSymbol);
            }
            
            // Subscribe to save completion event
            if (view.DataContext is FrmConfigAutoRoundOffViewModel viewModel)
            {
                // Copies back the limit, both bill sundry codes, the ask flag and the nearest
                // value. processAtSaving checks the two codes when round-off is on.
                viewModel.OnSaveCompleted += () =>
                {
                    // Get the configured data and update our DTO
                    var updatedDto = viewModel.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // Update our DTO with the new values
                        vchConfigDTO.RoundOffLimit = updatedDto.RoundOffLimit;
                        vchConfigDTO.RoundOffBsCodeUpper = updatedDto.RoundOffBsCodeUpper;
                        vchConfigDTO.RoundOffBsCodeLower = updatedDto.RoundOffBsCodeLower;
                        vchConfigDTO.AskForRoundOff = updatedDto.AskForRoundOff;
                        vchConfigDTO.RoundOffNearestVal = updatedDto.RoundOffNearestVal;
                    }
                    ClosePopup();
                };
            }
            
            // Show popup with the view
            OpenPopup(view);
        }
        
        private void openSettlementDetailsConfig()
        {
            var page = new Presentation.Views.FrmSettlementConfig();
            // Passes the DTO, voucher type and series code. The returned settlement settings
            // replace SettlementConfig when both objects are present.
            page.SetData(vchConfigDTO);
            page.SetVchType(_vchType);
            page.SetSeriesCode(code);
            page.OnSaveCompleted += () =>
            {
                var updatedDto = page.GetData();
                if (updatedDto != null && vchConfigDTO != null)
                {
                    vchConfigDTO.SettlementConfig = updatedDto;
                }
                ClosePopup();
            };
            OpenPopup(page);
        }
        
        /// <summary>
        /// The series' packing details flags (what the packing details show) on the yes/no options page; its values
        /// are copied back into the configuration when it closes.
        /// </summary>
        private void openPackagingDetailsConfig()
        {
            var cfg = vchConfigDTO?.PackingDetailsConfig ?? new PackingDetailsConfigDTO();
            // Captions and values are matched by position, and the callback reads v[0] to v[8] in
            // the same order, so all three must change together. A series with no packing settings
            // starts from a new PackingDetailsConfigDTO.
            var captions = new List<string> { "Show Rate", "Show MRP", "Show Qty.", "Show NN", "Show Stock", "Show Taxable Value",
                "Show VAT Amount", "Show Sales Rate", "Show Line No." };
            var values = new List<object> { cfg.ShowRate, cfg.ShowMRP, cfg.ShowQty, cfg.ShowNN, cfg.ShowStock, cfg.ShowTaxableValue,
                cfg.ShowVatAmt, cfg.ShowSalesRate, cfg.ShowLineNo };
            Presentation.Views.AccountMasterPopups.ShowOptions(captions, values, "Packaging Details", v =>
            {
                // The options page hands back a list of objects, and each entry is read back with
                // a bool cast.
                if (vchConfigDTO == null)
                    vchConfigDTO = new Controller.DTOs.VchConfigDTO();
                // A new packing settings object replaces the old one instead of updating it.
                vchConfigDTO.PackingDetailsConfig = new PackingDetailsConfigDTO
                {
                    ShowRate = (bool)v[0], ShowMRP = (bool)v[1], ShowQty = (bool)v[2], ShowNN = (bool)v[3], ShowStock = (bool)v[4],
                    ShowTaxableValue = (bool)v[5], ShowVatAmt = (bool)v[6], ShowSalesRate = (bool)v[7], ShowLineNo = (bool)v[8]
                };
            }, OpenPopup, ClosePopup);
        }
        
        private void openAccountsVchConfig()
        {
            // Six commands share FrmVoucherConfigPrintVch: accounts voucher, inventory voucher,
            // document, SMS, email and notification. They differ only in the print record ID
            // passed in and the fields copied back.
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.AccVch);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            // SetData is skipped when there is no DTO, so the page shows its own defaults.
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The accounts voucher page returns its format name, prompt and print
                        // options, and its copy count rules.
                        vchConfigDTO.FaVchFormatName = updatedDto.FaVchFormatName;
                        vchConfigDTO.PromptToPrintFaVch = updatedDto.PromptToPrintFaVch;
                        vchConfigDTO.ShowPrintOptionsForFaVch = updatedDto.ShowPrintOptionsForFaVch;
                        vchConfigDTO.SpecifyNoOfCopyForFaVch = updatedDto.SpecifyNoOfCopyForFaVch;
                        vchConfigDTO.NoOfCopyForFaVch = updatedDto.NoOfCopyForFaVch;
                        vchConfigDTO.CanChangeNoOfCopyForFaVch = updatedDto.CanChangeNoOfCopyForFaVch;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }

        private void openInventoryVchConfig()
        {
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.InvVch);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The inventory voucher page returns its prompt, options and copy count
                        // rules; no format name is taken from it.
                        vchConfigDTO.PromptToPrintInvVch = updatedDto.PromptToPrintInvVch;
                        vchConfigDTO.ShowPrintOptionsForInvVch = updatedDto.ShowPrintOptionsForInvVch;
                        vchConfigDTO.SpecifyNoOfCopyForInvVch = updatedDto.SpecifyNoOfCopyForInvVch;
                        vchConfigDTO.NoOfCopyForInvVch = updatedDto.NoOfCopyForInvVch;
                        vchConfigDTO.CanChangeNoOfCopyForInvVch = updatedDto.CanChangeNoOfCopyForInvVch;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }
        
        private void openSalesInvoiceConfig()
        {
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.SalesVch);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The document print settings include the number of formats, their names
                        // and the freeze-format flag.
                        vchConfigDTO.NoOfFormats = updatedDto.NoOfFormats;
                        vchConfigDTO.DocFormatNames = updatedDto.DocFormatNames;
                        vchConfigDTO.PromptToPrintDoc = updatedDto.PromptToPrintDoc;
                        vchConfigDTO.ShowPrintOptionsForDoc = updatedDto.ShowPrintOptionsForDoc;
                        vchConfigDTO.NoOfCopyDoc = updatedDto.NoOfCopyDoc;
                        vchConfigDTO.SpecifyNoOfCopyDoc = updatedDto.SpecifyNoOfCopyDoc;
                        vchConfigDTO.CanChangeNoOfCopyDoc = updatedDto.CanChangeNoOfCopyDoc;
                        vchConfigDTO.FreezePrintFormat = updatedDto.FreezePrintFormat;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }
        
        /// <summary>
        /// The barcode formats, which the barcode printing after saving offers (the company's, so nothing is copied
        /// back). The format page goes back when it closes, so it is opened as a page, not in the popup.
        /// </summary>
        private void openBarcodeConfig()
        {
            // Navigates to a separate page instead of using the overlay.
            NavigationService.Instance.NavigateTo(new Presentation.Views.FrmZALSAZOFormat());
        }
        
        private void openSendSMSConfig()
        {
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.SendSms);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The SMS settings copied back include the recipients (party, self and
                        // broker) and the self number.
                        vchConfigDTO.NoOfSmsFormats = updatedDto.NoOfSmsFormats;
                        vchConfigDTO.SmsFormatName = updatedDto.SmsFormatName;
                        vchConfigDTO.PromptToPrintSms = updatedDto.PromptToPrintSms;
                        vchConfigDTO.ShowPrintOptionsForSms = updatedDto.ShowPrintOptionsForSms;
                        vchConfigDTO.SendSmsToParty = updatedDto.SendSmsToParty;
                        vchConfigDTO.SendSmsToSelf = updatedDto.SendSmsToSelf;
                        vchConfigDTO.SendSmsToBroker = updatedDto.SendSmsToBroker;
                        vchConfigDTO.SelfSmsNo = updatedDto.SelfSmsNo;
                        vchConfigDTO.FreezeSmsFormat = updatedDto.FreezeSmsFormat;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }
        
        private void openSendEmailConfig()
        {
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.Email);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The email settings follow the SMS pattern, with the self email address
                        // instead of a number.
                        vchConfigDTO.NoOfEmailFormats = updatedDto.NoOfEmailFormats;
                        vchConfigDTO.EmailFormatName = updatedDto.EmailFormatName;
                        vchConfigDTO.PromptToPrintEmail = updatedDto.PromptToPrintEmail;
                        vchConfigDTO.ShowPrintOptionsForEmail = updatedDto.ShowPrintOptionsForEmail;
                        vchConfigDTO.SendMailToParty = updatedDto.SendMailToParty;
                        vchConfigDTO.SendEmailToSelf = updatedDto.SendEmailToSelf;
                        vchConfigDTO.SendEmailToBroker = updatedDto.SendEmailToBroker;
                        vchConfigDTO.SelfEmailId = updatedDto.SelfEmailId;
                        vchConfigDTO.FreezeEmailFormat = updatedDto.FreezeEmailFormat;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }
        
        /// <summary>
        /// The company's BDEP ID, the sender of the upload after saving (nothing of the series to copy back).
        /// </summary>
        private void openUploadOnBDEPConfig()
        {
            var page = new Presentation.Views.Config_BdepPage(isPopupMode: true);
            // The BDEP page closes the overlay through RequestClose. Nothing from it is written
            // into vchConfigDTO.
            if (page.DataContext is BdepConfigViewModel vm)
                vm.RequestClose += (s, e) => ClosePopup();
            OpenPopup(page);
        }
        
        private void openZeroValidationConfig()
        {
            // Show the quantity/amount validation popup inline
            var view = new Presentation.Views.FrmConfigVchQtyAmtValidation();
            
            // Pass existing config if available
            if (vchConfigDTO != null)
            {
                // Passes only the zero quantity/amount sub-configuration, together with the
                // voucher type and series code.
                view.SetData(vchConfigDTO.DisAllowZeroQtyAmtConfig, _vchType, code);
            }
            
            // Subscribe to save completion through the view's ViewModel
            var viewModel = view.ViewModel;
            if (viewModel != null)
            {
                // A returned configuration replaces DisAllowZeroQtyAmtConfig, creating the DTO
                // first if needed. Closing without saving leaves the settings unchanged.
                viewModel.OnSaveCompleted += (updatedConfig) =>
                {
                    if (updatedConfig != null)
                    {
                        if (vchConfigDTO == null)
                            vchConfigDTO = new Controller.DTOs.VchConfigDTO();
                        vchConfigDTO.DisAllowZeroQtyAmtConfig = updatedConfig;
                    }
                    ClosePopup();
                };
                
                // Handle cancel
                viewModel.OnCloseRequested += () =>
                {
                    ClosePopup();
                };
            }
            
            // Open popup
            OpenPopup(view);
        }
        
        private void openSendOnBNSConfig()
        {
            var page = new Presentation.Views.FrmVoucherConfigPrintVch(
                (int)Controller.Constants.ModMain.printRecID.Notification);
            var vm = page.DataContext as FrmVoucherConfigPrintVchViewModel;
            if (vm != null && vchConfigDTO != null)
            {
                vm.SetData(vchConfigDTO, _vchType, code);
            }
            if (vm != null)
            {
                vm.OnSaveCompleted += () =>
                {
                    var updatedDto = vm.GetData();
                    if (updatedDto != null && vchConfigDTO != null)
                    {
                        // The notification settings follow the same pattern as SMS and email.
                        vchConfigDTO.NoOfNotificationFormat = updatedDto.NoOfNotificationFormat;
                        vchConfigDTO.NotificationFormatName = updatedDto.NotificationFormatName;
                        vchConfigDTO.PromptToSendNotification = updatedDto.PromptToSendNotification;
                        vchConfigDTO.ShowOptionToSendNotification = updatedDto.ShowOptionToSendNotification;
                        vchConfigDTO.SendNotificationToParty = updatedDto.SendNotificationToParty;
                        vchConfigDTO.SendNotificationToSelf = updatedDto.SendNotificationToSelf;
                        vchConfigDTO.SendNotificationToBroker = updatedDto.SendNotificationToBroker;
                        vchConfigDTO.SelfNotificationNo = updatedDto.SelfNotificationNo;
                        vchConfigDTO.FreezeNotificationFormat = updatedDto.FreezeNotificationFormat;
                    }
                    ClosePopup();
                };
            }
            OpenPopup(page);
        }
        
        private void openScanningPriorityConfig()
        {
            // The View handles the actual form opening through the event
            if (OnScanningPriorityConfigRequested != null)
            {
                // The view opens its own form in response to this event, and nothing more happens
                // here.
                OnScanningPriorityConfigRequested.Invoke();
                return;
            }
            // With no handler attached, a warning popup is shown instead of a form.
            PopupService.Instance.ShowWarning("Debug", "Event handler not subscribed!");
        }

        #region IDataErrorInfo Implementation

        /// <summary>
        /// There is no object-level error; validation is per property only.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Property names without a rule, including the empty cases below, return null,
                // which the binding treats as valid.
                switch (columnName)
                {
                    case nameof(NoOfOptionalFields):
                        if (!string.IsNullOrWhiteSpace(NoOfOptionalFields))
                        {
                            // Blank is valid; otherwise the text must parse to a number from 0 to
                            // 20. For example, "20" passes, while "21" and "-1" fail.
                            if (!int.TryParse(NoOfOptionalFields, out int val) || val < 0 || val > 20)
                                result = "No. of Optional Fields must be between 0 and 20.";
                        }
                        break;

                    case nameof(AdditionalFieldValue):
                        if (AdditionalField == "Y" && string.IsNullOrWhiteSpace(AdditionalFieldValue))
                            result = "Additional Field Name is required when Add Field is ON.";
                        else if (!string.IsNullOrWhiteSpace(AdditionalFieldValue))
                        {
                            // Up to 20 letters, digits or whitespace. For example, "Lot No" passes
                            // and "Lot-No" fails.
                            if (AdditionalFieldValue.Length > 20)
                                result = "Additional Field Name cannot exceed 20 characters.";
                            else if (!System.Text.RegularExpressions.Regex.IsMatch(AdditionalFieldValue, @"^[a-zA-Z0-9\s]*$"))
                                result = "Additional Field Name must be alphanumeric.";
                        }
                        break;

                    case nameof(PackingWeightUnit):
                        if (!string.IsNullOrWhiteSpace(PackingWeightUnit))
                        {
                            // Up to five letters or digits, with no spaces. For example, "KGS"
                            // passes, while "KG S" and "KILOS1" fail.
                            if (PackingWeightUnit.Length > 5)
                                result = "Packaging Weight Unit cannot exceed 5 characters.";
                            else if (!System.Text.RegularExpressions.Regex.IsMatch(PackingWeightUnit, @"^[a-zA-Z0-9]*$"))
                                result = "Packaging Weight Unit must be alphanumeric.";
                        }
                        break;

                    case nameof(SaveOnGoogleDrive):
                        break;

                    case nameof(PartyDefaultValue):
                        break;

                    case nameof(TranTypeFieldType):
                        break;

                    case nameof(SalesmanFieldType):
                        break;

                    case nameof(FilterOnItemValue):
                        break;

                    case nameof(AccountsVch):
                        break;

                    case nameof(CopyVoucher):
                        break;

                    case nameof(SeriesValue):
                        break;

                    case nameof(ImageSaving):
                        break;

                    case nameof(ImageFolder):
                        break;

                    case nameof(InventoryVch):
                        break;

                    case nameof(SalesInvoice):
                        break;

                    case nameof(UploadOnBDEP):
                        break;

                    case nameof(FilterOnItem):
                        break;

                    case nameof(Barcode):
                        break;

                    case nameof(SendSMS):
                        break;

                    case nameof(SendEmail):
                        break;

                    case nameof(SendOnBNS):
                        break;

                    case nameof(Series):
                        break;
                }
                // Null means there is no error for this property.
                return result;
            }
        }
        #endregion

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Each call in this class passes an explicit name, which lets setters also announce
            // the computed properties that depend on them.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Helper Methods for Voucher Configuration

        /// <summary>
        /// Get field type display text from FieldType enum value.
        /// </summary>
        private string fieldType2Text(int fieldType)
        {
            // The inverse of text2FieldType. A number that matches none of the three field types
            // gives "", and saving "" stores the variable type.
            if (fieldType == (int)ModMain.fieldType.fixedType) return "Fixed";
            if (fieldType == (int)ModMain.fieldType.semiVariableType) return "Semi-Variable";
            if (fieldType == (int)ModMain.fieldType.variableType) return "Variable";
            return "";
        }

        /// <summary>
        /// Get field type enum value from display text.
        /// </summary>
        private int text2FieldType(string fieldTypeText)
        {
            if (fieldTypeText == "Fixed") return (int)ModMain.fieldType.fixedType;
            if (fieldTypeText == "Semi-Variable") return (int)ModMain.fieldType.semiVariableType;
            if (fieldTypeText == "Variable") return (int)ModMain.fieldType.variableType;
            // Any other text, including "" and null, is treated as the variable type.
            return (int)ModMain.fieldType.variableType;
        }

        // ==================== LIST LOADING METHODS ====================
        // Methods to load (populate) each ComboBox list with appropriate values
        
        /// <summary>
        /// Load items for TranTypeDefaultValue list.
        /// </summary>
        private void loadTranTypeDefaultValueList()
        {
            // Built once from the constructor's voucher type. For voucher types in neither branch,
            // the list stays empty.
            TranTypeDefaultValueList.Clear();
            
            if (_vchType == (int)ModMain.vchType.MaterialIssue || _vchType == (int)ModMain.vchType.MaterialReceipt)
            {
                // Display texts come from the CommonFnc converter for each code. Material Issue
                // and Material Receipt always get two entries, plus more when challans or job work
                // are enabled.
                TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(0, (int)_vchType));
                TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(2, (int)_vchType));
                
                if (CompSettings.EnableChallan)
                {
                    TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(3, (int)_vchType));
                    TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(4, (int)_vchType));
                    TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(5, (int)_vchType));
                }
                
                // Job work entries need job work enabled plus the in-house or outside setting,
                // respectively.
                if (CompSettings.EnableJobWork)
                {
                    if (CompSettings.EnableJobWorkInHouse)
                        TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(7, (int)_vchType));
                    
                    if (CompSettings.EnableJobWorkFromOutside)
                        TranTypeDefaultValueList.Add(CommonFnc.mimrTranType2Str(8, (int)_vchType));
                }
            }
            else if (_vchType == (int)ModMain.vchType.Sales ||
                     _vchType == (int)ModMain.vchType.Purchase ||
                     _vchType == (int)ModMain.vchType.SalesReturn ||
                     _vchType == (int)ModMain.vchType.PurchaseReturn)
            {
                // Sales, Purchase and their returns offer choices only when challans are enabled,
                // matching getTranTypeForVch, which stores 0 otherwise.
                if (CompSettings.EnableChallan)
                {
                    TranTypeDefaultValueList.Add(CommonFnc.spsrprTranType2Str(0));
                    TranTypeDefaultValueList.Add(CommonFnc.spsrprTranType2Str(6));
                }
            }
        }
        
        /// <summary>
        /// Load items for ItemAlias list.
        /// </summary>
        private void loadItemAliasList()
        {
            ItemAliasList.Clear();
            ItemAliasList.Add(CommonFnc.itemAliasVal2Str(0));
            ItemAliasList.Add(CommonFnc.itemAliasVal2Str(1));
            
            // A third alias entry is added only when sales tax reports are enabled.
            if (CompSettings.SalesTaxReports)
            {
                ItemAliasList.Add(CommonFnc.itemAliasVal2Str(2));
            }
        }
        
        /// <summary>
        /// Load items for ValUnit list.
        /// </summary>
        private void loadValUnitList()
        {
            ValUnitList.Clear();
            ValUnitList.Add(CommonFnc.iutNo2Str(0));
            
            // The alternate and packaging unit entries depend on company settings.
            if (CompSettings.AlternateUnit)
                ValUnitList.Add(CommonFnc.iutNo2Str(1));
            
            if (CompSettings.PackagingUnit)
                ValUnitList.Add(CommonFnc.iutNo2Str(5));
        }
        
        /// <summary>
        /// Load items for DateDefaultValue list.
        /// </summary>
        private void loadDateDefaultValueList()
        {
            DateDefaultValueList.Clear();
            DateDefaultValueList.Add(CommonFnc.posDateType2Str(0));
            DateDefaultValueList.Add(CommonFnc.posDateType2Str(1));
        }
        
        /// <summary>
        /// Load items for DateFieldType list.
        /// </summary>
        private void loadDateFieldTypeList()
        {
            // Entries come from fieldType2Text, so they match the texts that text2FieldType reads
            // back. The date list gets two entries, while the party, tran type, sales type and
            // warehouse lists each get three.
            DateFieldTypeList.Clear();
            DateFieldTypeList.Add(fieldType2Text(0));
            DateFieldTypeList.Add(fieldType2Text(2));
        }
        
        /// <summary>
        /// Load items for PartyFieldType list.
        /// </summary>
        private void loadPartyFieldTypeList()
        {
            PartyFieldTypeList.Clear();
            PartyFieldTypeList.Add(fieldType2Text(0));
            PartyFieldTypeList.Add(fieldType2Text(3));
            PartyFieldTypeList.Add(fieldType2Text(2));
        }
        
        /// <summary>
        /// Load items for PartyDefaultValue list.
        /// Party default values are not preloaded.
        /// </summary>
        private void loadPartyDefaultValueList()
        {
            // Left empty; the party default combo has no preset items.
            PartyDefaultValueList.Clear();
        }
        
        /// <summary>
        /// Load items for TranTypeFieldType list.
        /// </summary>
        private void loadTranTypeFieldTypeList()
        {
            TranTypeFieldTypeList.Clear();
            TranTypeFieldTypeList.Add(fieldType2Text(0));
            TranTypeFieldTypeList.Add(fieldType2Text(3));
            TranTypeFieldTypeList.Add(fieldType2Text(2));
        }
        
        /// <summary>
        /// Load items for SalesmanDefaultValue list.
        /// Salesman default values are not preloaded.
        /// </summary>
        private void loadSalesmanDefaultValueList()
        {
            SalesmanDefaultValueList.Clear();
        }
        
        /// <summary>
        /// Load items for SalesTypeFieldType list.
        /// </summary>
        private void loadSalesTypeFieldTypeList()
        {
            SalesTypeFieldTypeList.Clear();
            SalesTypeFieldTypeList.Add(fieldType2Text(0));
            SalesTypeFieldTypeList.Add(fieldType2Text(3));
            SalesTypeFieldTypeList.Add(fieldType2Text(2));
        }
        
        /// <summary>
        /// Load items for SalesTypeDefaultValue list.
        /// </summary>
        private void loadSalesTypeDefaultValueList()
        {
            // Fixed names. On save, populatePOSDTO looks the chosen name up in the sales type or
            // purchase type master.
            SalesTypeDefaultValueList.Clear();
            SalesTypeDefaultValueList.Add("None");
            SalesTypeDefaultValueList.Add("Local");
            SalesTypeDefaultValueList.Add("Central");
        }
        
        /// <summary>
        /// Load items for WarehouseFieldType list.
        /// </summary>
        private void loadWarehouseFieldTypeList()
        {
            WarehouseFieldTypeList.Clear();
            WarehouseFieldTypeList.Add(fieldType2Text(0));
            WarehouseFieldTypeList.Add(fieldType2Text(3));
            WarehouseFieldTypeList.Add(fieldType2Text(2));
        }
        
        /// <summary>
        /// Load items for WarehouseDefaultValue list.
        /// </summary>
        private void loadWarehouseDefaultValueList()
        {
            // "None" is the only preset entry.
            WarehouseDefaultValueList.Clear();
            WarehouseDefaultValueList.Add("None");
        }
        #endregion

        // ==================== DYNAMIC DOCUMENT NAME PROPERTIES ====================
        public string DocumentName
        {
            // setOptions sets this from the print record name.
            get => _documentName;
            set
            {
                _documentName = value;
                OnPropertyChanged(nameof(DocumentName));
            }
        }
        
        public string PrintDocLabel
        {
            get => _printDocLabel;
            set
            {
                _printDocLabel = value;
                OnPropertyChanged(nameof(PrintDocLabel));
            }
        }
        
        public string PrintFaVchLabel
        {
            get => _printFaVchLabel;
            set
            {
                _printFaVchLabel = value;
                OnPropertyChanged(nameof(PrintFaVchLabel));
            }
        }
        
        public string PrintInvVchLabel
        {
            get => _printInvVchLabel;
            set
            {
                _printInvVchLabel = value;
                OnPropertyChanged(nameof(PrintInvVchLabel));
            }
        }
        
        public string SaveOnGoogleDriveLabel
        {
            get => _saveOnGoogleDriveLabel;
            set
            {
                _saveOnGoogleDriveLabel = value;
                OnPropertyChanged(nameof(SaveOnGoogleDriveLabel));
            }
        }

        // ==================== ROW VISIBILITY PROPERTIES ====================
        // Document & Print row visibility
        public bool IsItemWiseDiscountRowVisible
        {
            get => _isItemWiseDiscountRowVisible;
            set
            {
                _isItemWiseDiscountRowVisible = value;
                OnPropertyChanged(nameof(IsItemWiseDiscountRowVisible));
            }
        }
        
        public bool IsItemWiseDiscountRowEnabled
        {
            get => _isItemWiseDiscountRowEnabled;
            set
            {
                _isItemWiseDiscountRowEnabled = value;
                OnPropertyChanged(nameof(IsItemWiseDiscountRowEnabled));
            }
        }
        
        public bool IsItemWiseMarkupRowVisible
        {
            get => _isItemWiseMarkupRowVisible;
            set
            {
                _isItemWiseMarkupRowVisible = value;
                OnPropertyChanged(nameof(IsItemWiseMarkupRowVisible));
            }
        }
        
        public bool IsItemWiseMarkupRowEnabled
        {
            get => _isItemWiseMarkupRowEnabled;
            set
            {
                _isItemWiseMarkupRowEnabled = value;
                OnPropertyChanged(nameof(IsItemWiseMarkupRowEnabled));
            }
        }
        
        public bool IsItemDescriptionRowVisible
        {
            get => _isItemDescriptionRowVisible;
            set
            {
                _isItemDescriptionRowVisible = value;
                OnPropertyChanged(nameof(IsItemDescriptionRowVisible));
            }
        }
        
        public bool IsAdditionalFieldRowVisible
        {
            get => _isAdditionalFieldRowVisible;
            set
            {
                _isAdditionalFieldRowVisible = value;
                OnPropertyChanged(nameof(IsAdditionalFieldRowVisible));
            }
        }
        
        public bool IsBillingShippingRowVisible
        {
            get => _isBillingShippingRowVisible;
            set
            {
                _isBillingShippingRowVisible = value;
                OnPropertyChanged(nameof(IsBillingShippingRowVisible));
            }
        }
        
        /// <summary>
        /// Also refreshes ApplicableForDisplay, which is blank while the row is disabled.
        /// </summary>
        public bool IsBillingShippingRowEnabled
        {
            get => _isBillingShippingRowEnabled;
            set
            {
                _isBillingShippingRowEnabled = value;
                OnPropertyChanged(nameof(IsBillingShippingRowEnabled));
                OnPropertyChanged(nameof(ApplicableForDisplay));
            }
        }
        
        /// <summary>
        /// Also refreshes SpecifyKeyFieldDisplay, which is blank while the row is disabled.
        /// </summary>
        public bool IsSpecifyKeyFieldRowEnabled
        {
            get => _isSpecifyKeyFieldRowEnabled;
            set
            {
                _isSpecifyKeyFieldRowEnabled = value;
                OnPropertyChanged(nameof(IsSpecifyKeyFieldRowEnabled));
                OnPropertyChanged(nameof(SpecifyKeyFieldDisplay));
            }
        }
        
        public bool IsTransportDetailsRowVisible
        {
            get => _isTransportDetailsRowVisible;
            set
            {
                _isTransportDetailsRowVisible = value;
                OnPropertyChanged(nameof(IsTransportDetailsRowVisible));
            }
        }
        
        public bool IsSettlementDetailsRowVisible
        {
            // The settlement row also needs its feature gate on, checked on every read. Setting
            // the flag to true does not show the row while the gate is off.
            get => _isSettlementDetailsRowVisible && Controller.Constants.FeatureGate.IsEnabled("BMG_PAYMENT_SETTLEMENT_MODES");
            set
            {
                _isSettlementDetailsRowVisible = value;
                OnPropertyChanged(nameof(IsSettlementDetailsRowVisible));
            }
        }
        
        public bool IsRoundOffRowVisible
        {
            get => _isRoundOffRowVisible;
            set
            {
                _isRoundOffRowVisible = value;
                OnPropertyChanged(nameof(IsRoundOffRowVisible));
            }
        }
        
        public bool IsInputMRPRowVisible
        {
            get => _isInputMRPRowVisible;
            set
            {
                _isInputMRPRowVisible = value;
                OnPropertyChanged(nameof(IsInputMRPRowVisible));
            }
        }
        
        /// <summary>
        /// Row flags that have a combined "actually visible" partner notify both, so the view
        /// updates whichever one it binds.
        /// </summary>
        public bool IsItemSortingRowVisible
        {
            get => _isItemSortingRowVisible;
            set
            {
                _isItemSortingRowVisible = value;
                OnPropertyChanged(nameof(IsItemSortingRowVisible));
                OnPropertyChanged(nameof(IsItemSortingRowActuallyVisible));
            }
        }
        
        public bool IsZeroValidationRowVisible
        {
            get => _isZeroValidationRowVisible;
            set
            {
                _isZeroValidationRowVisible = value;
                OnPropertyChanged(nameof(IsZeroValidationRowVisible));
                OnPropertyChanged(nameof(IsZeroValidationRowActuallyVisible));
            }
        }
        
        public bool IsPackagingDetailsRowVisible
        {
            get => _isPackagingDetailsRowVisible;
            set
            {
                _isPackagingDetailsRowVisible = value;
                OnPropertyChanged(nameof(IsPackagingDetailsRowVisible));
            }
        }
        
        public bool IsPackingWeightUnitRowVisible
        {
            get => _isPackingWeightUnitRowVisible;
            set
            {
                _isPackingWeightUnitRowVisible = value;
                OnPropertyChanged(nameof(IsPackingWeightUnitRowVisible));
            }
        }
        
        /// <summary>
        /// E-invoice row visibility also refreshes the print e-invoice row.
        /// </summary>
        public bool IsEInvoiceRowVisible
        {
            get => _isEInvoiceRowVisible;
            set
            {
                _isEInvoiceRowVisible = value;
                OnPropertyChanged(nameof(IsEInvoiceRowVisible));
                OnPropertyChanged(nameof(IsPrintEInvoiceRowActuallyVisible));
            }
        }
        
        public bool IsEWaybillRowVisible
        {
            get => _isEWaybillRowVisible;
            set
            {
                _isEWaybillRowVisible = value;
                OnPropertyChanged(nameof(IsEWaybillRowVisible));
                OnPropertyChanged(nameof(IsPrintEWayBillRowActuallyVisible));
            }
        }
        
        public bool IsAccountsVchRowVisible
        {
            get => _isAccountsVchRowVisible;
            set
            {
                _isAccountsVchRowVisible = value;
                OnPropertyChanged(nameof(IsAccountsVchRowVisible));
                OnPropertyChanged(nameof(IsAccountsVchRowActuallyVisible));
            }
        }
        
        public bool IsInventoryVchRowVisible
        {
            get => _isInventoryVchRowVisible;
            set
            {
                _isInventoryVchRowVisible = value;
                OnPropertyChanged(nameof(IsInventoryVchRowVisible));
            }
        }
        
        public bool IsSalesInvoiceRowVisible
        {
            get => _isSalesInvoiceRowVisible;
            set
            {
                _isSalesInvoiceRowVisible = value;
                OnPropertyChanged(nameof(IsSalesInvoiceRowVisible));
            }
        }
        
        public bool IsBarcodeRowVisible
        {
            get => _isBarcodeRowVisible;
            set
            {
                _isBarcodeRowVisible = value;
                OnPropertyChanged(nameof(IsBarcodeRowVisible));
                OnPropertyChanged(nameof(IsBarcodeRowActuallyVisible));
            }
        }
        
        public bool IsSendSMSRowVisible
        {
            get => _isSendSMSRowVisible;
            set
            {
                _isSendSMSRowVisible = value;
                OnPropertyChanged(nameof(IsSendSMSRowVisible));
                OnPropertyChanged(nameof(IsSendSMSRowActuallyVisible));
            }
        }
        
        public bool IsSendEmailRowVisible
        {
            get => _isSendEmailRowVisible;
            set
            {
                _isSendEmailRowVisible = value;
                OnPropertyChanged(nameof(IsSendEmailRowVisible));
                OnPropertyChanged(nameof(IsSendEmailRowActuallyVisible));
            }
        }
        
        public bool IsSendOnBNSRowVisible
        {
            get => _isSendOnBNSRowVisible;
            set
            {
                _isSendOnBNSRowVisible = value;
                OnPropertyChanged(nameof(IsSendOnBNSRowVisible));
                OnPropertyChanged(nameof(IsSendOnBNSRowActuallyVisible));
            }
        }
        
        public bool IsSaveOnGoogleDriveRowVisible
        {
            get => _isSaveOnGoogleDriveRowVisible;
            set
            {
                _isSaveOnGoogleDriveRowVisible = value;
                OnPropertyChanged(nameof(IsSaveOnGoogleDriveRowVisible));
                OnPropertyChanged(nameof(IsSaveOnGoogleDriveRowActuallyVisible));
            }
        }
        
        /// <summary>
        /// Only enables or disables the toggle; visibility is controlled by
        /// IsSaveOnGoogleDriveRowVisible. setOptions clears this flag for salary calculation
        /// vouchers.
        /// </summary>
        public bool IsSaveOnGoogleDriveEnabled
        {
            get => _isSaveOnGoogleDriveEnabled;
            set
            {
                _isSaveOnGoogleDriveEnabled = value;
                OnPropertyChanged(nameof(IsSaveOnGoogleDriveEnabled));
            }
        }
        
        /// <summary>
        /// Starts hidden, and each layout in setOptions also sets it to false.
        /// </summary>
        public bool IsUploadOnBDEPRowVisible
        {
            get => _isUploadOnBDEPRowVisible;
            set
            {
                _isUploadOnBDEPRowVisible = value;
                OnPropertyChanged(nameof(IsUploadOnBDEPRowVisible));
                OnPropertyChanged(nameof(IsUploadOnBDEPRowActuallyVisible));
            }
        }
        
        public bool IsMaintainInstrumentDetailsRowVisible
        {
            get => _isMaintainInstrumentDetailsRowVisible;
            set
            {
                _isMaintainInstrumentDetailsRowVisible = value;
                OnPropertyChanged(nameof(IsMaintainInstrumentDetailsRowVisible));
                OnPropertyChanged(nameof(IsMaintainInstrumentDetailsRowActuallyVisible));
            }
        }
        
        public bool IsPrintDepositSlipRowVisible
        {
            get => _isPrintDepositSlipRowVisible;
            set
            {
                _isPrintDepositSlipRowVisible = value;
                OnPropertyChanged(nameof(IsPrintDepositSlipRowVisible));
                OnPropertyChanged(nameof(IsPrintDepositSlipRowActuallyVisible));
            }
        }
        
        // Advanced Billing row visibility
        public bool IsTranTypeRowVisible
        {
            get => _isTranTypeRowVisible;
            set
            {
                _isTranTypeRowVisible = value;
                OnPropertyChanged(nameof(IsTranTypeRowVisible));
                OnPropertyChanged(nameof(IsTranTypeRowActuallyVisible));
            }
        }
        
        /// <summary>
        /// Advanced billing rows need the section visible, the expander open and their own flag
        /// set.
        /// </summary>
        public bool IsTranTypeRowActuallyVisible => IsAdvanceBillingRowsVisible && IsTranTypeRowVisible;
        
        public bool IsSalesTypeRowVisible
        {
            get => _isSalesTypeRowVisible;
            set
            {
                _isSalesTypeRowVisible = value;
                OnPropertyChanged(nameof(IsSalesTypeRowVisible));
                OnPropertyChanged(nameof(IsSalesTypeRowActuallyVisible));
            }
        }
        
        public bool IsSalesTypeRowActuallyVisible => IsAdvanceBillingRowsVisible && IsSalesTypeRowVisible;
        
        public bool IsSalesmanRowVisible
        {
            get => _isSalesmanRowVisible;
            set
            {
                _isSalesmanRowVisible = value;
                OnPropertyChanged(nameof(IsSalesmanRowVisible));
                OnPropertyChanged(nameof(IsSalesmanRowActuallyVisible));
            }
        }
        
        public bool IsSalesmanRowActuallyVisible => IsAdvanceBillingRowsVisible && IsSalesmanRowVisible;
        
        public bool IsPartyRowVisible
        {
            get => _isPartyRowVisible;
            set
            {
                _isPartyRowVisible = value;
                OnPropertyChanged(nameof(IsPartyRowVisible));
                OnPropertyChanged(nameof(IsPartyRowActuallyVisible));
            }
        }
        
        public bool IsPartyRowActuallyVisible => IsAdvanceBillingRowsVisible && IsPartyRowVisible;
        
        public bool IsWarehouseRowVisible
        {
            get => _isWarehouseRowVisible;
            set
            {
                _isWarehouseRowVisible = value;
                OnPropertyChanged(nameof(IsWarehouseRowVisible));
                OnPropertyChanged(nameof(IsWarehouseRowActuallyVisible));
            }
        }
        
        public bool IsWarehouseRowActuallyVisible => IsAdvanceBillingRowsVisible && IsWarehouseRowVisible;
        
        /// <summary>
        /// The accounting voucher layout sets this to false.
        /// </summary>
        public bool IsScanningPriorityRowVisible
        {
            get => _isScanningPriorityRowVisible;
            set
            {
                _isScanningPriorityRowVisible = value;
                OnPropertyChanged(nameof(IsScanningPriorityRowVisible));
            }
        }
        
        // Show More row visibility
        public bool IsFilterOnPartyRowVisible
        {
            get => _isFilterOnPartyRowVisible;
            set
            {
                _isFilterOnPartyRowVisible = value;
                OnPropertyChanged(nameof(IsFilterOnPartyRowVisible));
                OnPropertyChanged(nameof(IsFilterOnPartyRowActuallyVisible));
            }
        }
        
        public bool IsFilterOnItemRowVisible
        {
            get => _isFilterOnItemRowVisible;
            set
            {
                _isFilterOnItemRowVisible = value;
                OnPropertyChanged(nameof(IsFilterOnItemRowVisible));
                OnPropertyChanged(nameof(IsFilterOnItemRowActuallyVisible));
            }
        }
        
        public bool IsCopyVoucherRowVisible
        {
            get => _isCopyVoucherRowVisible;
            set
            {
                _isCopyVoucherRowVisible = value;
                OnPropertyChanged(nameof(IsCopyVoucherRowVisible));
                OnPropertyChanged(nameof(IsCopyVoucherRowActuallyVisible));
            }
        }
        
        public bool IsSeriesRowVisible
        {
            get => _isSeriesRowVisible;
            set
            {
                _isSeriesRowVisible = value;
                OnPropertyChanged(nameof(IsSeriesRowVisible));
                OnPropertyChanged(nameof(IsSeriesRowActuallyVisible));
            }
        }
        
        public bool IsConsiderSchemeRowVisible
        {
            get => _isConsiderSchemeRowVisible;
            set
            {
                _isConsiderSchemeRowVisible = value;
                OnPropertyChanged(nameof(IsConsiderSchemeRowVisible));
                OnPropertyChanged(nameof(IsConsiderSchemeRowActuallyVisible));
            }
        }
        
        /// <summary>
        /// Also refreshes the prompt toggle, which depends on this row.
        /// </summary>
        public bool IsImageSavingRowVisible
        {
            get => _isImageSavingRowVisible;
            set
            {
                _isImageSavingRowVisible = value;
                OnPropertyChanged(nameof(IsImageSavingRowVisible));
                OnPropertyChanged(nameof(IsImageSavingRowActuallyVisible));
                OnPropertyChanged(nameof(IsPromptImageSavingToggleVisible));
            }
        }
        
        // Configure buttons visibility
        public bool IsGridConfigButtonVisible
        {
            // The accounting voucher and Stock Journal layouts hide this button.
            get => _isGridConfigButtonVisible;
            set
            {
                _isGridConfigButtonVisible = value;
                OnPropertyChanged(nameof(IsGridConfigButtonVisible));
            }
        }
        
        // Expander visibility
        public bool IsAdvanceBillingSectionVisible
        {
            // Also decides whether processAtSaving runs the advanced billing checks.
            get => _isAdvanceBillingSectionVisible;
            set
            {
                _isAdvanceBillingSectionVisible = value;
                OnPropertyChanged(nameof(IsAdvanceBillingSectionVisible));
                OnPropertyChanged(nameof(IsAdvanceBillingRowsVisible));
                OnPropertyChanged(nameof(IsPickItemFromBarcodeRowVisible));
                OnPropertyChanged(nameof(IsTranTypeRowActuallyVisible));
                OnPropertyChanged(nameof(IsSalesTypeRowActuallyVisible));
                OnPropertyChanged(nameof(IsSalesmanRowActuallyVisible));
                OnPropertyChanged(nameof(IsPartyRowActuallyVisible));
                OnPropertyChanged(nameof(IsWarehouseRowActuallyVisible));
                OnPropertyChanged(nameof(IsAdvanceBillingRightHeaderVisible));
            }
        }
        
        public bool IsShowMoreSectionVisible
        {
            get => _isShowMoreSectionVisible;
            set
            {
                _isShowMoreSectionVisible = value;
                OnPropertyChanged(nameof(IsShowMoreSectionVisible));
            }
        }
        
        // Billing & Shipping sub-row visibility
        public bool IsSpecifyKeyFieldRowVisible
        {
            get => _isSpecifyKeyFieldRowVisible;
            set
            {
                _isSpecifyKeyFieldRowVisible = value;
                OnPropertyChanged(nameof(IsSpecifyKeyFieldRowVisible));
            }
        }
        
        public bool IsGSTReportBasisRowVisible
        {
            get => _isGSTReportBasisRowVisible;
            set
            {
                _isGSTReportBasisRowVisible = value;
                OnPropertyChanged(nameof(IsGSTReportBasisRowVisible));
            }
        }
        
        public bool IsNoOfOptionalFieldsRowVisible
        {
            get => _isNoOfOptionalFieldsRowVisible;
            set
            {
                _isNoOfOptionalFieldsRowVisible = value;
                OnPropertyChanged(nameof(IsNoOfOptionalFieldsRowVisible));
            }
        }
        
        public bool IsSkipShortNarrationRowVisible
        {
            get => _isSkipShortNarrationRowVisible;
            set
            {
                _isSkipShortNarrationRowVisible = value;
                OnPropertyChanged(nameof(IsSkipShortNarrationRowVisible));
            }
        }

        public bool IsPrintPaymentAdviceRowVisible
        {
            get => _isPrintPaymentAdviceRowVisible;
            set
            {
                _isPrintPaymentAdviceRowVisible = value;
                OnPropertyChanged(nameof(IsPrintPaymentAdviceRowVisible));
                OnPropertyChanged(nameof(IsPrintPaymentAdviceRowActuallyVisible));
            }
        }

        // ==================== SET OPTIONS METHOD ====================
        // Called during load to configure visibility based on VchType
        private void setOptions(int vchType)
        {
            // The print record ID for the voucher type drives the document label and the format
            // options. For accounting vouchers, an ID of 0 also hides the document print row.
            int prid = CommonFnc.vchType2PRID(vchType, false);
            string docName = CommonFnc.prid2Name(prid);
            
            // Set document name for commands and labels
            DocumentName = docName;
            string nameForSaveOnGoogleDrive;
            // Journal and Contra use fixed names in the Google Drive label; other types use the
            // document name. For example, a Journal series shows "Save Journal on Google Drive".
            if (vchType == (int)ModMain.vchType.Journal)
                nameForSaveOnGoogleDrive = "Journal";
            else if (vchType == (int)ModMain.vchType.Contra)
                nameForSaveOnGoogleDrive = "Contra";
            else
                nameForSaveOnGoogleDrive = docName;
            
            SaveOnGoogleDriveLabel = "Save " + nameForSaveOnGoogleDrive + " on Google Drive";
            
            // Load document format options from master
            loadDocFormatOptions(prid);
            
            // Set default visibility based on company settings
            resetVisibilityDefaults();
            
            // Apply voucher-specific visibility rules
            switch (vchType)
            {
                // All six accounting types share one layout.
                case (int)ModMain.vchType.Contra:
                case (int)ModMain.vchType.Journal:
                case (int)ModMain.vchType.Payment:
                case (int)ModMain.vchType.Receipt:
                case (int)ModMain.vchType.CashDeposit:
                case (int)ModMain.vchType.CashWithdrawal:
                    setOptionsForAccountingVoucher(vchType, prid, docName);
                    break;
                    
                case (int)ModMain.vchType.Sales:
                case (int)ModMain.vchType.Purchase:
                case (int)ModMain.vchType.SalesReturn:
                case (int)ModMain.vchType.PurchaseReturn:
                    setOptionsForSalePurchaseVoucher(vchType, prid, docName);
                    break;
                    
                case (int)ModMain.vchType.SalesOrder:
                case (int)ModMain.vchType.PurchaseOrder:
                case (int)ModMain.vchType.SalesQuotation:
                case (int)ModMain.vchType.PurchaseQuotation:
                    setOptionsForOrderQuotationVoucher(vchType, prid, docName);
                    break;
                    
                case (int)ModMain.vchType.PurchaseIndent:
                    setOptionsForPurchaseIndent(vchType, prid, docName);
                    break;
                    
                case (int)ModMain.vchType.MaterialReceipt:
                case (int)ModMain.vchType.MaterialIssue:
                case (int)ModMain.vchType.StockTransfer:
                case (int)ModMain.vchType.StockJournal:
                case (int)ModMain.vchType.Manufacturing:
                // Any voucher type not listed here falls through to the other-vouchers layout.
                default:
                    setOptionsForOtherVouchers(vchType, prid, docName);
                    break;
            }
            // Lock Save on Google Drive toggle for voucher type 28
            if (vchType == VoucherConstants.SALARY_CALCULATION)
            {
                // Runs after the type-specific layout, so it overrides the enable flag set from
                // the company setting.
                IsSaveOnGoogleDriveEnabled = false;
            }
        }
        
        // ==================== DOCUMENT FORMAT ====================
        
        /// <summary>
        /// Loads available doc format names for the given voucher type from masters.
        /// Always adds the standard document name as the first option.
        /// </summary>
        private void loadDocFormatOptions(int prid)
        {
            // Clearing first lets the list be rebuilt if setOptions runs again.
            DocFormatOptions.Clear();
            // The standard document name always comes first, and it is what the Google Drive
            // toggle selects by default.
            DocFormatOptions.Add(Controller.Helpers.VchHelper.GenStdDocName());
            try
            {
                // A failed format lookup is swallowed, leaving only the standard entry.
                var formatNames = _masterService.GetAllPRFormats(prid);
                if (formatNames != null)
                {
                    foreach (var fmt in formatNames)
                        DocFormatOptions.Add(fmt);
                }
            }
            catch (Exception) { /* silently fail - use only Standard Document */ }
        }

        /// <summary>
        /// Reset all visibility properties to defaults based on company settings (CompSettings)
        /// </summary>
        private void resetVisibilityDefaults()
        {
            // Document & Print - Default visibility based on CompSettings
            IsItemWiseDiscountRowVisible = (CompSettings.ItemWiseDiscountType != 3); // 3 = Off
            // Each type-specific layout starts from this state, so any flag a layout does not
            // touch keeps the value set here.
            IsItemWiseDiscountRowEnabled = true;
            IsItemWiseMarkupRowVisible = (CompSettings.ItemWiseMarkupType != 3); // 3 = Off
            IsItemWiseMarkupRowEnabled = true;
            IsItemDescriptionRowVisible = true;
            IsAdditionalFieldRowVisible = true;
            IsBillingShippingRowVisible = true;
            IsBillingShippingRowEnabled = true;
            IsSpecifyKeyFieldRowEnabled = true;
            IsTransportDetailsRowVisible = true;
            IsSettlementDetailsRowVisible = true;
            IsRoundOffRowVisible = true;
            IsInputMRPRowVisible = true;
            IsItemSortingRowVisible = true;
            IsZeroValidationRowVisible = true;
            IsPackagingDetailsRowVisible = true;
            IsPackingWeightUnitRowVisible = true;
            IsEInvoiceRowVisible = true;
            IsEWaybillRowVisible = true;
            IsAccountsVchRowVisible = true;
            IsInventoryVchRowVisible = true;
            IsSalesInvoiceRowVisible = true;
            IsBarcodeRowVisible = true;
            IsSendSMSRowVisible = true;
            IsSendEmailRowVisible = true;
            IsSendOnBNSRowVisible = true;
            // The Google Drive row's visibility and its toggle's enabled state both follow the
            // company setting.
            IsSaveOnGoogleDriveRowVisible = CompSettings.EnableDocsInGoogleDrive;
            IsSaveOnGoogleDriveEnabled = CompSettings.EnableDocsInGoogleDrive;
            // The BDEP, instrument details and deposit slip rows start hidden. Only the accounting
            // layout can show the instrument details and deposit slip rows.
            IsUploadOnBDEPRowVisible = false;
            IsMaintainInstrumentDetailsRowVisible = false;
            IsPrintDepositSlipRowVisible = false;
            
            // Advanced Billing - default visibility
            IsTranTypeRowVisible = true;
            IsSalesTypeRowVisible = true;
            IsSalesmanRowVisible = true;
            IsPartyRowVisible = true;
            IsWarehouseRowVisible = true;
            IsAdvanceBillingRightHeaderEnabled = true;
            IsScanningPriorityRowVisible = true;
            
            // Show More - default visibility
            IsFilterOnPartyRowVisible = true;
            IsFilterOnItemRowVisible = true;
            // The copy voucher and series rows start hidden; only Material Issue and Material
            // Receipt show them.
            IsCopyVoucherRowVisible = false;
            IsSeriesRowVisible = false;
            IsConsiderSchemeRowVisible = true;
            IsImageSavingRowVisible = false;
            _isAccVchImageFamily = false; // Reset — setOptionsForAccountingVoucher will set true if applicable
            
            // Grid Config default visible
            IsGridConfigButtonVisible = true;
            
            // Expander sections default visible
            IsAdvanceBillingSectionVisible = true;
            IsShowMoreSectionVisible = true;
            
            // Billing & Shipping sub-rows default
            IsSpecifyKeyFieldRowVisible = true;
            IsGSTReportBasisRowVisible = true;
            
            // NoOfOptionalFields default visible
            IsNoOfOptionalFieldsRowVisible = true;
            
            // Skip Short Narration default visible
            IsSkipShortNarrationRowVisible = true;
            
            // Print Payment Advice default visible
            IsPrintPaymentAdviceRowVisible = true;
            
            // Default labels
            PrintFaVchLabel = "Print Accounts Voucher After Saving";
            // The labels are reset here so text from an earlier layout does not carry over.
            PrintInvVchLabel = "Print Inventory Voucher After Saving";
            PartyLabel = "Party";
            WarehouseLabel = "Warehouse";
        }
        
        /// <summary>
        /// Accounting Vouchers: Payment, Receipt, Journal, Contra and the two other accounting types
        /// </summary>
        private void setOptionsForAccountingVoucher(int vchType, int prid, string docName)
        {
            // Accounting vouchers hide every item, billing and advanced billing row, so
            // processAtSaving skips the advanced billing checks for them.
            IsGSTReportBasisRowVisible = false;
            IsSettlementDetailsRowVisible = false;
            
            // Item-related, billing/shipping and advanced billing rows are hidden
            IsItemDescriptionRowVisible = false;
            IsAdditionalFieldRowVisible = false;
            IsTransportDetailsRowVisible = false;
            IsItemWiseDiscountRowVisible = false;
            IsItemWiseMarkupRowVisible = false;
            IsBillingShippingRowVisible = false;
            IsSpecifyKeyFieldRowVisible = false;
            IsRoundOffRowVisible = false;
            IsItemSortingRowVisible = false;
            IsPackagingDetailsRowVisible = false;
            IsPackingWeightUnitRowVisible = false;
            IsInputMRPRowVisible = false;
            IsInventoryVchRowVisible = false;
            IsBarcodeRowVisible = false;
            IsGridConfigButtonVisible = false;
            // Hiding the section also hides all of its rows through IsAdvanceBillingRowsVisible.
            IsAdvanceBillingSectionVisible = false;
            IsTranTypeRowVisible = false;
            IsSalesmanRowVisible = false;
            IsWarehouseRowVisible = false;
            IsScanningPriorityRowVisible = false;
            IsFilterOnPartyRowVisible = false;
            IsFilterOnItemRowVisible = false;
            IsCopyVoucherRowVisible = false;
            IsSeriesRowVisible = false;
            IsConsiderSchemeRowVisible = false;
            IsEWaybillRowVisible = false;
            IsNoOfOptionalFieldsRowVisible = true;
            IsSkipShortNarrationRowVisible = true;
            
            // Labels
            IsAccountsVchRowVisible = true;
            // The accounts voucher print row stays visible and is relabelled "Print Voucher".
            PrintFaVchLabel = "Print Voucher";
            
            IsSaveOnGoogleDriveRowVisible = CompSettings.EnableDocsInGoogleDrive;
            IsSaveOnGoogleDriveEnabled = CompSettings.EnableDocsInGoogleDrive;
            
            IsShowMoreSectionVisible = true;
            IsZeroValidationRowVisible = true;
            
            // Image saving visibility based on EnableImagesInAccVch; prompt toggle uses accounting settings
            IsImageSavingRowVisible = CompSettings.EnableImagesInAccVch;
            // Switches the prompt toggle to the accounting image settings. The explicit
            // notification is needed because this field has no setter.
            _isAccVchImageFamily = true;
            OnPropertyChanged(nameof(IsPromptImageSavingToggleVisible));
            
            // Instrument details (Cheque details)
            if (vchType == (int)ModMain.vchType.CashDeposit || vchType == (int)ModMain.vchType.CashWithdrawal)
                IsMaintainInstrumentDetailsRowVisible = false;
            else
                IsMaintainInstrumentDetailsRowVisible = CompSettings.MaintainBankInstrumentDet;
            
            // eInvoice
            if (vchType == (int)ModMain.vchType.CashWithdrawal || vchType == (int)ModMain.vchType.CashDeposit)
                IsEInvoiceRowVisible = CompSettings.EInvoiceReq;
            else
                IsEInvoiceRowVisible = false;
            
            // Print Payment Advice (not for Journal and Contra)
            if (vchType == (int)ModMain.vchType.Journal || vchType == (int)ModMain.vchType.Contra)
                IsPrintPaymentAdviceRowVisible = false;
            else
                IsPrintPaymentAdviceRowVisible = true;
            
            // Deposit Slip (only for Receipt and Contra)
            if (vchType == (int)ModMain.vchType.Receipt || vchType == (int)ModMain.vchType.Contra)
                IsPrintDepositSlipRowVisible = true;
            else
                IsPrintDepositSlipRowVisible = false;
            
            // SMS
            if (vchType == (int)ModMain.vchType.Journal || vchType == (int)ModMain.vchType.Contra)
                IsSendSMSRowVisible = false;
            else
                IsSendSMSRowVisible = true;
                
            // Email
            if (vchType == (int)ModMain.vchType.Journal || vchType == (int)ModMain.vchType.Contra)
                IsSendEmailRowVisible = false;
            else
                IsSendEmailRowVisible = true;
                
            // Notification
            if (vchType == (int)ModMain.vchType.Journal || vchType == (int)ModMain.vchType.Contra)
                IsSendOnBNSRowVisible = false;
            else
                IsSendOnBNSRowVisible = true;
            
            IsUploadOnBDEPRowVisible = false;

            // Print Doc
            if (prid != 0)
            {
                // A print record ID of 0 means this voucher type has no document print row.
                PrintDocLabel = docName;
                IsSalesInvoiceRowVisible = true;
            }
            else
            {
                IsSalesInvoiceRowVisible = false;
            }
        }

        /// <summary>
        /// Sales/Purchase Vouchers: Sales, Purchase, SalesReturn, PurchaseReturn
        /// </summary>
        private void setOptionsForSalePurchaseVoucher(int vchType, int prid, string docName)
        {
            // Labels
            PrintFaVchLabel = "Print Accounts Voucher After Saving";
            PrintInvVchLabel = "Print Inventory Voucher After Saving";
            
            PrintDocLabel = docName;
            
            // Sales/Purchase specific features
            IsItemSortingRowVisible = true;
            
            // GST Report Basis only visible if ApplicableGSTIndia is enabled
            IsGSTReportBasisRowVisible = CompSettings.ApplicableGSTIndia;
            
            // Settlement Details visibility logic for Sales/Purchase
            if (vchType == (int)ModMain.vchType.SalesReturn || vchType == (int)ModMain.vchType.PurchaseReturn)
            {
                // Sales and purchase returns show settlement details only when the company posts
                // accounts for those returns.
                IsSettlementDetailsRowVisible = CompSettings.PostAccSRPR;
            }
            else
            {
                IsSettlementDetailsRowVisible = true; // Sales, Purchase always show it
            }
            
            // Copy voucher and Series not visible for Sales/Purchase
            IsCopyVoucherRowVisible = false;
            IsSeriesRowVisible = false;

            IsFilterOnPartyRowVisible = true;
            IsFilterOnItemRowVisible = true;
            
            // Advanced Billing settings
            IsTranTypeRowVisible = CompSettings.EnableChallan;
            // The salesman row needs brokers enabled, a brokerage level other than 1, and the
            // helper allowing a salesman for this voucher type.
            IsSalesmanRowVisible = CompSettings.Brokers && CompSettings.BrokerageLevel != 1 && Presentation.Helpers.CommonFunctions.IsSalesmanEnabledForVchType(vchType, 0);
            // The voucher-level warehouse row shows only with multiple godowns and warehouses not
            // kept at item level.
            IsWarehouseRowVisible = CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;
            
            // eInvoice only for sales / sales return
            if (vchType == (int)ModMain.vchType.Sales || vchType == (int)ModMain.vchType.SalesReturn)
            {
                // E-invoice applies only to Sales and Sales Return, while the e-way bill row
                // follows the company requirement for all four types.
                IsEInvoiceRowVisible = CompSettings.EInvoiceReq;
                IsEWaybillRowVisible = CompSettings.EWayBillReqd;
            }
            else
            {
                IsEInvoiceRowVisible = false;
                IsEWaybillRowVisible = CompSettings.EWayBillReqd;
            }
                
            // Scheme
            IsConsiderSchemeRowVisible = CompSettings.EnableScheme;
            
            // Hide Cheque details, skip narration, BDEP
            IsMaintainInstrumentDetailsRowVisible = false;
            IsSkipShortNarrationRowVisible = false;
            IsUploadOnBDEPRowVisible = false;
            
            // Image saving
            IsImageSavingRowVisible = CompSettings.EnableImagesInInvVch;
        }

        /// <summary>
        /// Order & Quotation: Sales order, Purchase order, SQ, PQ
        /// </summary>
        private void setOptionsForOrderQuotationVoucher(int vchType, int prid, string docName)
        {
            // Orders and quotations hide the accounts voucher row and print the inventory voucher
            // under the label "Print Voucher".
            IsAccountsVchRowVisible = false; // No accounting interface
            IsGSTReportBasisRowVisible = false;
            IsSettlementDetailsRowVisible = false;
            PrintInvVchLabel = "Print Voucher";
            PrintDocLabel = docName;
            
            IsItemSortingRowVisible = true;
            // The tran type row is hidden, so its validation is skipped.
            IsTranTypeRowVisible = false; // No Challan
            IsSalesmanRowVisible = CompSettings.Brokers && CompSettings.BrokerageLevel != 1 && Presentation.Helpers.CommonFunctions.IsSalesmanEnabledForVchType(vchType, 0);
            IsWarehouseRowVisible = CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;
            
            IsCopyVoucherRowVisible = false;
            IsSeriesRowVisible = false;

            // No eInvoice
            IsEInvoiceRowVisible = false;
            IsEWaybillRowVisible = false;
            
            IsConsiderSchemeRowVisible = CompSettings.EnableScheme;
            IsMaintainInstrumentDetailsRowVisible = false;
            IsSkipShortNarrationRowVisible = false;
            
            IsImageSavingRowVisible = CompSettings.EnableImagesInInvVch;
        }

        /// <summary>
        /// Purchase Indent: Indent module
        /// </summary>
        private void setOptionsForPurchaseIndent(int vchType, int prid, string docName)
        {
            IsItemWiseDiscountRowVisible = false;
            IsItemWiseMarkupRowVisible = false;
            // Purchase Indent keeps MRP input while hiding the discount, markup, billing,
            // transport, packing and voucher print rows.
            IsInputMRPRowVisible = true;
            IsSettlementDetailsRowVisible = false;
            IsBillingShippingRowVisible = false;
            IsSpecifyKeyFieldRowVisible = false;
            IsGSTReportBasisRowVisible = false;
            IsTransportDetailsRowVisible = false;
            IsPackagingDetailsRowVisible = false;
            IsPackingWeightUnitRowVisible = false;
            IsRoundOffRowVisible = false;
            IsZeroValidationRowVisible = false;
            IsAccountsVchRowVisible = false;
            IsInventoryVchRowVisible = false;
            IsBarcodeRowVisible = false;
            
            PrintDocLabel = docName;
            
            IsTranTypeRowVisible = false;
            IsWarehouseRowVisible = CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;
            
            // The party filter is hidden and the item filter is kept.
            IsFilterOnPartyRowVisible = false;
            IsFilterOnItemRowVisible = true;
            IsCopyVoucherRowVisible = false;
            IsSeriesRowVisible = false;
            
            IsEInvoiceRowVisible = false;
            IsEWaybillRowVisible = false;
            IsUploadOnBDEPRowVisible = false;
            IsConsiderSchemeRowVisible = false;
            IsMaintainInstrumentDetailsRowVisible = false;
            IsSkipShortNarrationRowVisible = false;
            
            IsImageSavingRowVisible = CompSettings.EnableImagesInInvVch;
        }

        /// <summary>
        /// Other Vouchers: MatReceipt, MatIssue, StockTransfer, StockJournal, Manufacturing
        /// </summary>
        private void setOptionsForOtherVouchers(int vchType, int prid, string docName)
        {
            // Document name
            PrintDocLabel = docName;
            
            // Stock Transfer, Material Receipt, Material Issue specific
            if (vchType == (int)ModMain.vchType.StockTransfer ||
                vchType == (int)ModMain.vchType.MaterialIssue ||
                vchType == (int)ModMain.vchType.MaterialReceipt)
            {
                // Stock Transfer, Material Issue and Material Receipt keep the transport details
                // and MRP input rows.
                IsTransportDetailsRowVisible = true;
                IsInputMRPRowVisible = true;
                
                if (vchType == (int)ModMain.vchType.MaterialIssue || vchType == (int)ModMain.vchType.MaterialReceipt)
                {
                    // Material Issue/Receipt config
                    IsBillingShippingRowVisible = true;
                    IsUploadOnBDEPRowVisible = false;
                    IsGSTReportBasisRowVisible = false;
                    IsSettlementDetailsRowVisible = false;
                    
                    // Only Material Issue and Material Receipt show the copy voucher and series
                    // rows.
                    IsCopyVoucherRowVisible = true;
                    IsSeriesRowVisible = true;
                    
                    // Allow Salesman and Warehouse
                    IsSalesmanRowVisible = CompSettings.Brokers && CompSettings.BrokerageLevel != 1; // Not at item level
                    // The salesman row here does not consult IsSalesmanEnabledForVchType, unlike
                    // the sales and purchase layouts.
                    IsWarehouseRowVisible = CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;
                }
                else
                {
                    // Stock Transfer specific
                    IsBillingShippingRowVisible = false;
                    IsSpecifyKeyFieldRowVisible = false;
                    IsGSTReportBasisRowVisible = false;
                    IsSettlementDetailsRowVisible = false;
                    IsFilterOnPartyRowVisible = false;
                    IsCopyVoucherRowVisible = false;
                    IsSeriesRowVisible = false;
                    IsUploadOnBDEPRowVisible = false;
                    
                    // Labels for transfer
                    PartyLabel = "From Warehouse";
                    // With these labels, the party row selects the source warehouse.
                    // populatePOSDTO looks it up in the Godown master, and processAtSaving
                    // compares it with the target.
                    WarehouseLabel = "To Warehouse";
                    
                    IsTranTypeRowVisible = false;
                    IsSalesTypeRowVisible = false;

                    // Stock Transfer keeps the discount row visible but disables it when company
                    // item-wise discount is off.
                    IsItemWiseDiscountRowEnabled = CompSettings.ItemWiseDiscountType != 3;

                    IsSalesmanRowVisible = false; // No Broker
                }
                
                // Accounting tracking toggle
                bool isAccountingTracked = false;
                if (vchType == (int)ModMain.vchType.StockTransfer)
                    isAccountingTracked = CompSettings.AccountingInStkTransfer;
                else if (vchType == (int)ModMain.vchType.MaterialIssue)
                    isAccountingTracked = CompSettings.AccountingInMatIssue;
                else if (vchType == (int)ModMain.vchType.MaterialReceipt)
                    isAccountingTracked = CompSettings.AccountingInMatRcpt;

                // Without accounting for this voucher type, the accounts voucher row is hidden and
                // the inventory print row is relabelled "Print Voucher".
                if (!isAccountingTracked)
                {
                    IsAccountsVchRowVisible = false;
                    PrintInvVchLabel = "Print Voucher";
                }
                else
                {
                    PrintFaVchLabel = "Print Accounts Voucher After Saving";
                    PrintInvVchLabel = "Print Inventory Voucher After Saving";
                }
            }
            
            // Stock journal and production-type vouchers (types 6, 7 and 8)
            if (vchType == VoucherConstants.PRODUCTION || vchType == VoucherConstants.UNASSEMBLE || vchType == VoucherConstants.STOCK_JOURNAL)
            {
                // The production, unassemble and stock journal layouts hide the rounding, sorting,
                // messaging, packing and accounts rows.
                IsRoundOffRowVisible = false;
                IsItemSortingRowVisible = false;
                
                IsTranTypeRowVisible = false;
                IsSendSMSRowVisible = false;
                IsSendEmailRowVisible = false;
                IsSendOnBNSRowVisible = false;
                IsUploadOnBDEPRowVisible = false;
                
                IsPackagingDetailsRowVisible = false;
                IsPackingWeightUnitRowVisible = false;
                IsAccountsVchRowVisible = false;
                
                PrintInvVchLabel = "Print Voucher";

                // Hide Config Grid button only for type 8
                if (vchType == VoucherConstants.STOCK_JOURNAL)
                {
                    IsGridConfigButtonVisible = false;
                }
                
                IsTransportDetailsRowVisible = false;
                
                // Advanced Billing
                IsBillingShippingRowVisible = false;
                IsSpecifyKeyFieldRowVisible = false;
                IsItemWiseDiscountRowVisible = false;
                IsItemWiseMarkupRowVisible = false;
                IsSettlementDetailsRowVisible = false;
                IsGSTReportBasisRowVisible = false;
                IsSalesTypeRowVisible = false;
                // These vouchers do have Salesman and Warehouse
                IsSalesmanRowVisible = CompSettings.Brokers && CompSettings.BrokerageLevel != 1; 
                IsWarehouseRowVisible = CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;
                
                // Stock Journal also hides the party and salesman rows and disables the advanced
                // billing right header.
                if (vchType == VoucherConstants.STOCK_JOURNAL)
                {
                    IsPartyRowVisible = false;
                    IsSalesmanRowVisible = false;
                    IsAdvanceBillingRightHeaderEnabled = false;
                }
            }
            
            // eInvoice never here; eWaybill for Material Issue/Receipt and Stock Transfer
            switch (vchType)
            {
                // E-way bill rows show for Material Issue, Material Receipt and Stock Transfer
                // when the company requires e-way bills. No type in this layout shows the
                // e-invoice row.
                case (int)Controller.Constants.ModMain.vchType.MaterialIssue:
                {
                    IsEInvoiceRowVisible = false;
                    IsEWaybillRowVisible = CompSettings.EWayBillReqd;
                    break;
                }
                case (int)Controller.Constants.ModMain.vchType.MaterialReceipt:
                {
                    IsEInvoiceRowVisible = false;
                    IsEWaybillRowVisible = CompSettings.EWayBillReqd;
                    break;
                }
                case (int)Controller.Constants.ModMain.vchType.StockTransfer:
                    IsEInvoiceRowVisible = false;
                    IsEWaybillRowVisible = CompSettings.EWayBillReqd;
                    break;
                default:
                    IsEInvoiceRowVisible = false;
                    IsEWaybillRowVisible = false;
                    break;
            }
            
            // Consider Scheme only for Material Receipt, Material Issue, and Stock Transfer
            if (vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT || vchType == VoucherConstants.STOCK_TRANSFER)
            {
                // The scheme row shows only for those three types, and only when schemes are
                // enabled.
                IsConsiderSchemeRowVisible = CompSettings.EnableScheme;
            }
            else
            {
                IsConsiderSchemeRowVisible = false;
            }
            
            IsMaintainInstrumentDetailsRowVisible = false;
            IsSkipShortNarrationRowVisible = false;
            
            // Image saving for these vouchers follows the inventory voucher image setting.
            IsImageSavingRowVisible = CompSettings.EnableImagesInInvVch;
        }

        // ==================== SAVE METHOD ====================
        
        /// <summary>
        /// Perform the actual save operation.
        /// </summary>
        private void doSave()
        {
            // Runs on the dispatcher after save's validation. The finally block resets progress on
            // every exit, including the returns for failures and for a declined prompt.
            try
            {
                // First populate the DTO from UI values
                populateDTO();
                
                // Check if can be saved
                string err = "";
                // The service may reject the mapped DTO with its own message; in that case nothing
                // is written.
                if (!_vchSeriesConfigService.canBeSaved(vchConfigDTO, ref err))
                {
                    PopupService.Instance.FieldInvalidMsg(err, "Cannot Save");
                    return;
                }
                
                // Handle optional fields reduction
                int newNoOfFld = vchConfigDTO.NoOfFld;
                // For example, a stored count of 5 with a new count of 3 asks for confirmation. On
                // Yes, fields 4 and 5 are reset in every table that uses optional fields, and the
                // stored count becomes 3, so a later save does not ask again.
                if (newNoOfFld < _loadedNoOfFld)
                {
                    bool confirm = PopupService.Instance.AskYesNo(
                        "Reducing the number of Optional Fields will result in loss of data already entered in the removed fields. Do you want to continue?",
                        "Warning");
                    // Declining stops the save with nothing written, although the DTO has already
                    // been refilled from the UI.
                    if (!confirm) return;
                    // Initialize the removed optional field columns in sub-tables
                    for (int i = newNoOfFld + 1; i <= _loadedNoOfFld; i++)
                    {
                        // Field indices are 1-based here: the loop runs from newNoOfFld + 1 up to
                        // the old count, inclusive.
                        _vchSeriesConfigService.initAllTablesContainingOFMast(i, _vchType, (int)code);
                    }
                    _loadedNoOfFld = newNoOfFld;
                }
                
                // Save VchSeriesConfig
                string saveError = "";
                // A failure here stops before the POS settings are touched.
                if (!_vchSeriesConfigService.saveVoucherConfiguration(vchConfigDTO, ref saveError))
                {
                    PopupService.Instance.FieldInvalidMsg("Could not save: " + saveError, "Save Error");
                    return;
                }
                
                // Populate and save POS config
                try
                {
                    // POS settings are mapped and saved only after the series settings succeed. A
                    // failure here leaves the series settings already saved.
                    populatePOSDTO();
                    _vchSeriesConfigService.savePOSVchConfig(code, posVchConfigDTO);
                }
                catch (Exception ex)
                {
                    PopupService.Instance.FieldInvalidMsg("Could not save POS configuration: " + ex.Message, "Save Error");
                    return;
                }

                // Cloud Sync Push
                if (CompSettings.EnableCloudSync)
                {
                    try
                    {
                        // Cloud sync sends a data line built from the saved series DTO. Any
                        // exception is ignored, so the success message still appears.
                        string dataLine = CommonFnc.GetVchConfigJSON(vchConfigDTO);
                        string msg = "";
                        CommonFnc.SaveVchMastDataForCloudSync(5, vchConfigDTO.VchType, vchConfigDTO.VsCode, 2, false, dataLine, ref msg, 2, "", true);
                    }
                    catch (Exception)
                    {
                        // Continue navigation on sync failure
                    }
                }

                // The OK action of the success popup raises BackRequested, which hands navigation
                // back to the subscriber.
                PopupService.Instance.ShowMessage(MessageBoxType.Success, "Success", "Configuration saved successfully.",
                    "OK", "", () => BackRequested?.Invoke(this, EventArgs.Empty));
            }
            finally
            {
                // Always reset progress flags
                IsSaving = false;
                // Pairs with the StartProgressRequested that save raised.
                CompleteProgressRequested?.Invoke();
            }
        }
    }
}
