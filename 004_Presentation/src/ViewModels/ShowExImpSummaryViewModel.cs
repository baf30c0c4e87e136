/*
 * Backs an XML import screen. SetData takes the file path and two code-to-count maps. For each
 * voucher code present it ticks and enables that voucher's checkbox, and it fills the master
 * record counts. It then loads the saved import options through IMasterServiceRepository and
 * finally locks some options based on company state and user rights. ImportCommand runs
 * executeImport, which validates the selection, creates a late-bound import object, loops through
 * configuration checks that may open FrmCheckConfig for repair, and after a yes/no prompt calls
 * runImport. runImport sends the selections as comma-joined code strings, routes progress and
 * prompts back through ImportUiCallback into UiProgress, UiOption3 and UiOptions, and on success
 * logs the action and saves the options; fileName and mastTypes are only set by SetData, so it has
 * to run before ImportCommand.
 */
using Controller.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Option changes stay in this instance until runImport passes them to the import object;
    /// writeConfigData saves them only after a successful import.
    /// </summary>
    public class ShowExImpSummaryViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Raised by onPropertyChanged from every setter here; only SeriesVchNo and SeriesDateVchNo
        /// skip the notification when the value is unchanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Built once in the constructor with a single entry whose back command calls
        /// closeOrGoBack.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Voucher selection booleans ───────────────────────────────────

        private bool saleOrders;
        /// <summary>
        /// Each voucher selection flag is set by applyVoucherSelection from whether its code is a
        /// key of the voucher summary. The view can then change it, and selectedVchTypes and
        /// writeData2Object read it back under the same code.
        /// </summary>
        public bool SaleOrders { get => saleOrders; set { saleOrders = value; onPropertyChanged(nameof(SaleOrders)); } }

        private bool purchaseOrders;
        public bool PurchaseOrders { get => purchaseOrders; set { purchaseOrders = value; onPropertyChanged(nameof(PurchaseOrders)); } }

        private bool sales;
        public bool Sales { get => sales; set { sales = value; onPropertyChanged(nameof(Sales)); } }

        private bool purchase;
        public bool Purchase { get => purchase; set { purchase = value; onPropertyChanged(nameof(Purchase)); } }

        private bool salesReturn;
        public bool SalesReturn { get => salesReturn; set { salesReturn = value; onPropertyChanged(nameof(SalesReturn)); } }

        private bool purchaseReturn;
        public bool PurchaseReturn { get => purchaseReturn; set { purchaseReturn = value; onPropertyChanged(nameof(PurchaseReturn)); } }

        private bool stockTransfer;
        public bool StockTransfer { get => stockTransfer; set { stockTransfer = value; onPropertyChanged(nameof(StockTransfer)); } }

        private bool production;
        public bool Production { get => production; set { production = value; onPropertyChanged(nameof(Production)); } }

        private bool unassemble;
        public bool Unassemble { get => unassemble; set { unassemble = value; onPropertyChanged(nameof(Unassemble)); } }

        private bool stockJournal;
        public bool StockJournal { get => stockJournal; set { stockJournal = value; onPropertyChanged(nameof(StockJournal)); } }

        private bool materialIss;
        public bool MaterialIss { get => materialIss; set { materialIss = value; onPropertyChanged(nameof(MaterialIss)); } }

        private bool purcIndent;
        public bool PurcIndent { get => purcIndent; set { purcIndent = value; onPropertyChanged(nameof(PurcIndent)); } }

        private bool callAllocation;
        public bool CallAllocation { get => callAllocation; set { callAllocation = value; onPropertyChanged(nameof(CallAllocation)); } }

        private bool materialRecd;
        public bool MaterialRecd { get => materialRecd; set { materialRecd = value; onPropertyChanged(nameof(MaterialRecd)); } }

        private bool formIss;
        public bool FormIss { get => formIss; set { formIss = value; onPropertyChanged(nameof(FormIss)); } }

        private bool formsRecd;
        public bool FormsRecd { get => formsRecd; set { formsRecd = value; onPropertyChanged(nameof(FormsRecd)); } }

        private bool payment;
        public bool Payment { get => payment; set { payment = value; onPropertyChanged(nameof(Payment)); } }

        private bool receipt;
        public bool Receipt { get => receipt; set { receipt = value; onPropertyChanged(nameof(Receipt)); } }

        private bool journal;
        public bool Journal { get => journal; set { journal = value; onPropertyChanged(nameof(Journal)); } }

        private bool contra;
        public bool Contra { get => contra; set { contra = value; onPropertyChanged(nameof(Contra)); } }

        private bool debitNote;
        public bool DebitNote { get => debitNote; set { debitNote = value; onPropertyChanged(nameof(DebitNote)); } }

        private bool creditNote;
        public bool CreditNote { get => creditNote; set { creditNote = value; onPropertyChanged(nameof(CreditNote)); } }

        private bool saleQuotation;
        public bool SaleQuotation { get => saleQuotation; set { saleQuotation = value; onPropertyChanged(nameof(SaleQuotation)); } }

        private bool purcQuotation;
        public bool PurcQuotation { get => purcQuotation; set { purcQuotation = value; onPropertyChanged(nameof(PurcQuotation)); } }

        private bool callReceipt;
        public bool CallReceipt { get => callReceipt; set { callReceipt = value; onPropertyChanged(nameof(CallReceipt)); } }

        private bool callReport;
        public bool CallReport { get => callReport; set { callReport = value; onPropertyChanged(nameof(CallReport)); } }

        // ── Voucher configuration booleans ───────────────────────────────

        private bool saleOrdersEnabled;
        /// <summary>
        /// Each enabled flag is set in applyVoucherSelection from the same presence test as its
        /// selection, so a type absent from the file starts both unchecked and disabled.
        /// </summary>
        public bool SaleOrdersEnabled { get => saleOrdersEnabled; set { saleOrdersEnabled = value; onPropertyChanged(nameof(SaleOrdersEnabled)); } }

        private bool purchaseOrdersEnabled;
        public bool PurchaseOrdersEnabled { get => purchaseOrdersEnabled; set { purchaseOrdersEnabled = value; onPropertyChanged(nameof(PurchaseOrdersEnabled)); } }

        private bool salesEnabled;
        public bool SalesEnabled { get => salesEnabled; set { salesEnabled = value; onPropertyChanged(nameof(SalesEnabled)); } }

        private bool purchaseEnabled;
        public bool PurchaseEnabled { get => purchaseEnabled; set { purchaseEnabled = value; onPropertyChanged(nameof(PurchaseEnabled)); } }

        private bool salesReturnEnabled;
        public bool SalesReturnEnabled { get => salesReturnEnabled; set { salesReturnEnabled = value; onPropertyChanged(nameof(SalesReturnEnabled)); } }

        private bool purchaseReturnEnabled;
        public bool PurchaseReturnEnabled { get => purchaseReturnEnabled; set { purchaseReturnEnabled = value; onPropertyChanged(nameof(PurchaseReturnEnabled)); } }

        private bool stockTransferEnabled;
        public bool StockTransferEnabled { get => stockTransferEnabled; set { stockTransferEnabled = value; onPropertyChanged(nameof(StockTransferEnabled)); } }

        private bool stockJournalEnabled;
        public bool StockJournalEnabled { get => stockJournalEnabled; set { stockJournalEnabled = value; onPropertyChanged(nameof(StockJournalEnabled)); } }

        private bool materialIssEnabled;
        public bool MaterialIssEnabled { get => materialIssEnabled; set { materialIssEnabled = value; onPropertyChanged(nameof(MaterialIssEnabled)); } }

        private bool materialRecdEnabled;
        public bool MaterialRecdEnabled { get => materialRecdEnabled; set { materialRecdEnabled = value; onPropertyChanged(nameof(MaterialRecdEnabled)); } }

        private bool paymentEnabled;
        public bool PaymentEnabled { get => paymentEnabled; set { paymentEnabled = value; onPropertyChanged(nameof(PaymentEnabled)); } }

        private bool receiptEnabled;
        public bool ReceiptEnabled { get => receiptEnabled; set { receiptEnabled = value; onPropertyChanged(nameof(ReceiptEnabled)); } }

        private bool journalEnabled;
        public bool JournalEnabled { get => journalEnabled; set { journalEnabled = value; onPropertyChanged(nameof(JournalEnabled)); } }

        private bool contraEnabled;
        public bool ContraEnabled { get => contraEnabled; set { contraEnabled = value; onPropertyChanged(nameof(ContraEnabled)); } }

        private bool debitNoteEnabled;
        public bool DebitNoteEnabled { get => debitNoteEnabled; set { debitNoteEnabled = value; onPropertyChanged(nameof(DebitNoteEnabled)); } }

        private bool creditNoteEnabled;
        public bool CreditNoteEnabled { get => creditNoteEnabled; set { creditNoteEnabled = value; onPropertyChanged(nameof(CreditNoteEnabled)); } }

        private bool saleQuotationEnabled;
        public bool SaleQuotationEnabled { get => saleQuotationEnabled; set { saleQuotationEnabled = value; onPropertyChanged(nameof(SaleQuotationEnabled)); } }

        private bool purcQuotationEnabled;
        public bool PurcQuotationEnabled { get => purcQuotationEnabled; set { purcQuotationEnabled = value; onPropertyChanged(nameof(PurcQuotationEnabled)); } }

        // ── Record counts (populated from XML summary) ───────────────────

        private int accountCount;
        /// <summary>
        /// Each count is the value for its master code in the master summary, or 0 when the code is
        /// missing; the counts are display-only and the import does not read them back.
        /// </summary>
        public int AccountCount { get => accountCount; set { accountCount = value; onPropertyChanged(nameof(AccountCount)); } }

        private int costCentreCount;
        public int CostCentreCount { get => costCentreCount; set { costCentreCount = value; onPropertyChanged(nameof(CostCentreCount)); } }

        private int itemCount;
        public int ItemCount { get => itemCount; set { itemCount = value; onPropertyChanged(nameof(ItemCount)); } }

        private int materialCentreCount;
        public int MaterialCentreCount { get => materialCentreCount; set { materialCentreCount = value; onPropertyChanged(nameof(MaterialCentreCount)); } }

        private int accountGroupCount;
        public int AccountGroupCount { get => accountGroupCount; set { accountGroupCount = value; onPropertyChanged(nameof(AccountGroupCount)); } }

        private int costCentreGroupCount;
        public int CostCentreGroupCount { get => costCentreGroupCount; set { costCentreGroupCount = value; onPropertyChanged(nameof(CostCentreGroupCount)); } }

        private int itemGroupCount;
        public int ItemGroupCount { get => itemGroupCount; set { itemGroupCount = value; onPropertyChanged(nameof(ItemGroupCount)); } }

        private int materialCentreGroupCount;
        public int MaterialCentreGroupCount { get => materialCentreGroupCount; set { materialCentreGroupCount = value; onPropertyChanged(nameof(MaterialCentreGroupCount)); } }

        private int salesmanCount;
        public int SalesmanCount { get => salesmanCount; set { salesmanCount = value; onPropertyChanged(nameof(SalesmanCount)); } }

        private int authorCount;
        public int AuthorCount { get => authorCount; set { authorCount = value; onPropertyChanged(nameof(AuthorCount)); } }

        private int taxCategoryCount;
        public int TaxCategoryCount { get => taxCategoryCount; set { taxCategoryCount = value; onPropertyChanged(nameof(TaxCategoryCount)); } }

        private int markupStructureCount;
        public int MarkupStructureCount { get => markupStructureCount; set { markupStructureCount = value; onPropertyChanged(nameof(MarkupStructureCount)); } }

        private int employeeGroupCount;
        public int EmployeeGroupCount { get => employeeGroupCount; set { employeeGroupCount = value; onPropertyChanged(nameof(EmployeeGroupCount)); } }

        private int contactCount;
        public int ContactCount { get => contactCount; set { contactCount = value; onPropertyChanged(nameof(ContactCount)); } }

        private int unitCount;
        public int UnitCount { get => unitCount; set { unitCount = value; onPropertyChanged(nameof(UnitCount)); } }

        private int unitConversionCount;
        public int UnitConversionCount { get => unitConversionCount; set { unitConversionCount = value; onPropertyChanged(nameof(UnitConversionCount)); } }

        private int billOfMaterialCount;
        public int BillOfMaterialCount { get => billOfMaterialCount; set { billOfMaterialCount = value; onPropertyChanged(nameof(BillOfMaterialCount)); } }

        private int stFormCount;
        public int STFormCount { get => stFormCount; set { stFormCount = value; onPropertyChanged(nameof(STFormCount)); } }

        private int saleTypeCount;
        public int SaleTypeCount { get => saleTypeCount; set { saleTypeCount = value; onPropertyChanged(nameof(SaleTypeCount)); } }

        private int purchaseTypeCount;
        public int PurchaseTypeCount { get => purchaseTypeCount; set { purchaseTypeCount = value; onPropertyChanged(nameof(PurchaseTypeCount)); } }

        private int stdNarrationCount;
        public int StdNarrationCount { get => stdNarrationCount; set { stdNarrationCount = value; onPropertyChanged(nameof(StdNarrationCount)); } }

        private int billSundryCount;
        public int BillSundryCount { get => billSundryCount; set { billSundryCount = value; onPropertyChanged(nameof(BillSundryCount)); } }

        private int tdsCategoryCount;
        public int TDSCategoryCount { get => tdsCategoryCount; set { tdsCategoryCount = value; onPropertyChanged(nameof(TDSCategoryCount)); } }

        private int currencyCount;
        public int CurrencyCount { get => currencyCount; set { currencyCount = value; onPropertyChanged(nameof(CurrencyCount)); } }

        private int discountStructureCount;
        public int DiscountStructureCount { get => discountStructureCount; set { discountStructureCount = value; onPropertyChanged(nameof(DiscountStructureCount)); } }

        private int employeeCount;
        public int EmployeeCount { get => employeeCount; set { employeeCount = value; onPropertyChanged(nameof(EmployeeCount)); } }

        private int salaryComponentCount;
        public int SalaryComponentCount { get => salaryComponentCount; set { salaryComponentCount = value; onPropertyChanged(nameof(SalaryComponentCount)); } }

        private int executiveCount;
        public int ExecutiveCount { get => executiveCount; set { executiveCount = value; onPropertyChanged(nameof(ExecutiveCount)); } }

        // ── Import-option state ───────────────────────────────────────────

        private bool addNewVoucher;
        /// <summary>
        /// SetData first sets this to whether the file has any vouchers. loadImportConfigData then
        /// replaces it with the saved option only when vouchers exist, so a file without vouchers
        /// leaves it false after SetData.
        /// </summary>
        public bool AddNewVoucher
        {
            get => addNewVoucher;
            set { addNewVoucher = value; onPropertyChanged(nameof(AddNewVoucher)); }
        }

        private bool modifyExistingVoucher;
        /// <summary>
        /// Also notifies IsModifyOptionsEnabled, because that property is computed from this one.
        /// </summary>
        public bool ModifyExistingVoucher
        {
            get => modifyExistingVoucher;
            set
            {
                modifyExistingVoucher = value;
                onPropertyChanged(nameof(ModifyExistingVoucher));
                onPropertyChanged(nameof(IsModifyOptionsEnabled));
                // Turning modify on selects the series-and-date choice, and that setter clears
                // SeriesVchNo. loadImportConfigData sets this flag before the saved series choice,
                // so the saved choice wins.
                if (value) SeriesDateVchNo = true;
            }
        }

        private bool seriesVchNo;
        /// <summary>
        /// SeriesVchNo and SeriesDateVchNo act as a radio pair: setting one true clears the other's
        /// field and notifies it. Setting one false does not set the other, so both can be false;
        /// runImport and writeConfigData test only SeriesVchNo and then use option 4.
        /// </summary>
        public bool SeriesVchNo
        {
            get => seriesVchNo;
            set
            {
                // Returning on an unchanged value avoids redundant notifications; the other field
                // is written directly rather than through its property, so the two setters never
                // call each other.
                if (seriesVchNo == value) return;
                seriesVchNo = value;
                onPropertyChanged(nameof(SeriesVchNo));
                if (value) { seriesDateVchNo = false; onPropertyChanged(nameof(SeriesDateVchNo)); }
            }
        }

        private bool seriesDateVchNo;
        public bool SeriesDateVchNo
        {
            get => seriesDateVchNo;
            set
            {
                if (seriesDateVchNo == value) return;
                seriesDateVchNo = value;
                onPropertyChanged(nameof(SeriesDateVchNo));
                if (value) { seriesVchNo = false; onPropertyChanged(nameof(SeriesVchNo)); }
            }
        }

        private bool updateOpeningBalancesNew;
        /// <summary>
        /// Defaults to true in initializeDefaults, but loadImportConfigData overwrites it with the
        /// saved value during SetData.
        /// </summary>
        public bool UpdateOpeningBalancesNew
        {
            get => updateOpeningBalancesNew;
            set { updateOpeningBalancesNew = value; onPropertyChanged(nameof(UpdateOpeningBalancesNew)); }
        }

        private bool updateOpeningBalancesExisting;
        /// <summary>
        /// loadImportConfigData sets the saved value first; applyGates then forces it false outside
        /// the beginning financial year, so the gate takes priority.
        /// </summary>
        public bool UpdateOpeningBalancesExisting
        {
            get => updateOpeningBalancesExisting;
            set { updateOpeningBalancesExisting = value; onPropertyChanged(nameof(UpdateOpeningBalancesExisting)); }
        }

        private bool updateOtherInformation;
        /// <summary>
        /// Set from the saved config during SetData, passed to ImportXMLDataEx and saved again by
        /// writeConfigData after a successful import.
        /// </summary>
        public bool UpdateOtherInformation
        {
            get => updateOtherInformation;
            set { updateOtherInformation = value; onPropertyChanged(nameof(UpdateOtherInformation)); }
        }

        /// <summary>
        /// A RelayCommand over executeImport whose can-execute check always returns true; the
        /// selection is instead guarded by writeData2Object when the command runs.
        /// </summary>
        public ICommand ImportCommand { get; }
        /// <summary>
        /// Raised by closeOrGoBack when something has subscribed; with no subscriber the screen
        /// navigates back instead.
        /// </summary>
        public event EventHandler RequestClose;

        // ── Import-progress UI state ──────────────────────────────────────

        private bool isImporting;
        /// <summary>
        /// True while the configuration checks run in executeImport. runImport sets it false before
        /// showing the busy overlay, and executeImport's finally block clears it again.
        /// </summary>
        public bool IsImporting
        {
            get => isImporting;
            set { isImporting = value; onPropertyChanged(nameof(IsImporting)); }
        }

        private string importStatusText;
        /// <summary>
        /// Set once when executeImport starts and cleared both in runImport and in executeImport's
        /// finally block.
        /// </summary>
        public string ImportStatusText
        {
            get => importStatusText;
            set { importStatusText = value; onPropertyChanged(nameof(ImportStatusText)); }
        }

        private bool isPureTransaction;
        /// <summary>
        /// True only when the file has vouchers and no masters. It disables both master option
        /// groups in applyGates, makes an empty voucher selection invalid in writeData2Object, and
        /// is passed to ImportXMLDataEx.
        /// </summary>
        public bool IsPureTransaction
        {
            get => isPureTransaction;
            set { isPureTransaction = value; onPropertyChanged(nameof(IsPureTransaction)); }
        }

        private bool isNewMastConfigEnabled = true;
        /// <summary>
        /// Starts true and is only ever turned off here, for pure transaction files; a second
        /// SetData call on the same instance keeps an earlier false.
        /// </summary>
        public bool IsNewMastConfigEnabled
        {
            get => isNewMastConfigEnabled;
            set { isNewMastConfigEnabled = value; onPropertyChanged(nameof(IsNewMastConfigEnabled)); }
        }

        private bool isExistingMastConfigEnabled = true;
        /// <summary>
        /// Cleared by applyGates for pure transaction files. It is also cleared, separately, for a
        /// non-super user in a company that keeps multi-branch details when specifyBranch reports
        /// true.
        /// </summary>
        public bool IsExistingMastConfigEnabled
        {
            get => isExistingMastConfigEnabled;
            set { isExistingMastConfigEnabled = value; onPropertyChanged(nameof(IsExistingMastConfigEnabled)); }
        }

        private bool isOpBalExistingEnabled = true;
        /// <summary>
        /// Cleared together with UpdateOpeningBalancesExisting when the current financial year
        /// differs from the beginning year.
        /// </summary>
        public bool IsOpBalExistingEnabled
        {
            get => isOpBalExistingEnabled;
            set { isOpBalExistingEnabled = value; onPropertyChanged(nameof(IsOpBalExistingEnabled)); }
        }

        private bool isBegFyNoteVisible;
        /// <summary>
        /// Made visible under the same condition that turns IsOpBalExistingEnabled off.
        /// </summary>
        public bool IsBegFyNoteVisible
        {
            get => isBegFyNoteVisible;
            set { isBegFyNoteVisible = value; onPropertyChanged(nameof(IsBegFyNoteVisible)); }
        }

        private bool isVchConfigEnabled;
        /// <summary>
        /// SetData sets this to whether the file has vouchers; it also notifies
        /// IsModifyOptionsEnabled, which is derived from it.
        /// </summary>
        public bool IsVchConfigEnabled
        {
            get => isVchConfigEnabled;
            set
            {
                isVchConfigEnabled = value;
                onPropertyChanged(nameof(IsVchConfigEnabled));
                onPropertyChanged(nameof(IsModifyOptionsEnabled));
            }
        }

        /// <summary>
        /// The series options are enabled only when the file has vouchers and modify is chosen; for
        /// example, vouchers present with modify off gives false.
        /// </summary>
        public bool IsModifyOptionsEnabled => ModifyExistingVoucher && IsVchConfigEnabled;

        // Master types found in the file, captured at SetData time
        private List<short> mastTypes = new List<short>();

        /// <summary>
        /// Holds the last non-blank progress text from UiProgress. runImport shows it as the
        /// overlay's first status, and it is shown again each time a prompt from UiOption3 or
        /// UiOptions closes; it is not reset between imports.
        /// </summary>
        private string _lastImportStatus = "Please wait while Data is being Imported.";
        /// <summary>
        /// Overlay heading used each time runImport or a prompt wrapper shows the busy overlay.
        /// </summary>
        private const string IMPORT_OVERLAY_MSG = "Please Wait While Data is Being Imported !!!";

        /// <summary>
        /// Builds the top menu, then the defaults, then the command; the file summary arrives later
        /// through SetData.
        /// </summary>
        public ShowExImpSummaryViewModel()
        {
            initializeTopMenu();
            initializeDefaults();
            ImportCommand = new RelayCommand(executeImport, canExecuteImport);
        }

        private void initializeTopMenu()
        {
            // The three icons are loaded through ImageLoader once, when the menu is built.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Import from XML",
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// The only default set here is overwritten by loadImportConfigData, so it shows only
        /// before SetData runs.
        /// </summary>
        private void initializeDefaults()
        {
            // Default: update opening balances of newly created masters
            UpdateOpeningBalancesNew = true;
        }

        // ── SetData ───────────────────────────────────────────────────────

        /// <summary>
        /// Applies the XML summary and the data-driven gate enables.
        /// Null dictionaries are treated as empty.
        /// </summary>
        public void SetData(string fileName,
                            Dictionary<int, long> vchCounts,
                            Dictionary<int, long> mastCounts)
        {
            // Kept for ImportXMLDataEx, CheckImportConfigEx, FixImportConfigEx and
            // saveXMLImportConfig; the first three receive an empty string when it is null.
            this.fileName = fileName;

            // Replacing the parameters means every later Count check and key lookup works without
            // null checks.
            vchCounts  = vchCounts  ?? new Dictionary<int, long>();
            mastCounts = mastCounts ?? new Dictionary<int, long>();

            // A fresh list is built on each call, so codes from an earlier file are not kept.
            // Every master key is added even when its count is 0, cast to short and kept in
            // dictionary enumeration order; for example, keys 2 and 6 become "2,6" in runImport.
            mastTypes = new List<short>();
            foreach (var kv in mastCounts) mastTypes.Add((short)kv.Key);

            applyVoucherSelection(vchCounts);
            applyMasterCounts(mastCounts);

            // Only keys are counted, not values. For example, three voucher codes and no master
            // codes gives true, while any master code, or no voucher code, gives false.
            IsPureTransaction  = (mastCounts.Count == 0) && (vchCounts.Count > 0);
            IsVchConfigEnabled = vchCounts.Count > 0;
            // This is the default when vouchers exist; loadImportConfigData may replace it with
            // the saved choice next.
            AddNewVoucher      = vchCounts.Count > 0;

            // Saved options are applied before applyGates so the gates can override them, for
            // example clearing a saved UpdateOpeningBalancesExisting outside the beginning year.
            loadImportConfigData(vchCounts.Count > 0);

            applyGates();
        }

        // Source file path
        private string fileName;

        // ── Gate codes ────────────────────────────────────────────────────
        private const int GATE_SENSITIVE        = 1;
        /// <summary>
        /// Gate codes come from the first tab field of CheckImportConfigEx's result;
        /// promptAndFixGate picks its labels by them, and FixImportConfigEx receives the same code
        /// back.
        /// </summary>
        private const int GATE_NONSENSITIVE     = 2;
        private const int GATE_SERIES_MISSING   = 3;
        private const int GATE_SERIES_NUMBERING = 4;
        /// <summary>
        /// Not tested by name anywhere; promptAndFixGate shows it through its default branch with
        /// the sensitive-configuration labels.
        /// </summary>
        private const int GATE_VCHCONFIG        = 5;

        // ── Apply saved config from company DB ────────────────────────────

        private void loadImportConfigData(bool hasVouchers)
        {
            // All six saved options come back as out parameters from the resolved
            // IMasterServiceRepository.
            short  vchOpts;
            bool   addVch, modVch, opBalsExisting, otherInfo, opBalsNew;

            Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>()
                .getXMLImportConfig(out vchOpts, out addVch, out modVch,
                                    out opBalsExisting, out otherInfo, out opBalsNew);

            // Voucher options: only applied when XML contains vouchers
            if (hasVouchers) AddNewVoucher = addVch;

            // A saved modify flag can only turn modify on; false leaves the current state. It is
            // applied even without vouchers, but IsModifyOptionsEnabled stays false then. Saved
            // option 3 selects SeriesVchNo and any other value selects SeriesDateVchNo.
            if (modVch)
            {
                ModifyExistingVoucher = true;
                if (vchOpts == 3) SeriesVchNo     = true;
                else              SeriesDateVchNo = true;
            }

            // These three flags are applied regardless of vouchers; applyGates runs afterwards and
            // may still clear the existing-balances flag.
            UpdateOpeningBalancesNew      = opBalsNew;
            UpdateOpeningBalancesExisting = opBalsExisting;
            UpdateOtherInformation        = otherInfo;
        }

        // ── Apply voucher selection ───────────────────────────────────────

        /// <summary>
        /// Enables/disables voucher checkboxes and sets their checked state based on
        /// presence of their record type in the XML voucher summary.
        /// </summary>
        private void applyVoucherSelection(Dictionary<int, long> c)
        {
            // Voucher type codes
            bool has(int t) => c.ContainsKey(t);

            // A selection starts checked when its code is a key of the summary, whatever its
            // count. For example, a summary of {9: 40, 19: 0} checks Sales and Payment and clears
            // every other selection.
            SaleOrders     = has(12);
            PurchaseOrders = has(13);
            Sales          = has(9);
            SalesReturn    = has(3);
            Purchase       = has(2);
            PurchaseReturn = has(10);
            StockTransfer  = has(5);
            Production     = has(6);
            Unassemble     = has(7);
            StockJournal   = has(8);
            MaterialIss    = has(11);
            MaterialRecd   = has(4);
            FormIss        = has(22);
            FormsRecd      = has(21);
            Payment        = has(19);
            Receipt        = has(14);
            Journal        = has(16);
            Contra         = has(15);
            DebitNote      = has(17);
            CreditNote     = has(18);
            SaleQuotation  = has(26);
            PurcQuotation  = has(27);
            PurcIndent     = has(31);
            CallReceipt    = has(29);
            CallAllocation = has(30);
            CallReport     = has(32);

            // Enabled = type is present in the XML file
            SaleOrdersEnabled   = has(12);
            // These enabled flags repeat the presence tests above, so a type that is missing from
            // the file cannot be checked in the view.
            PurchaseOrdersEnabled = has(13);
            SalesEnabled        = has(9);
            PurchaseEnabled     = has(2);
            SalesReturnEnabled  = has(3);
            PurchaseReturnEnabled = has(10);
            StockTransferEnabled = has(5);
            StockJournalEnabled = has(8);
            MaterialIssEnabled  = has(11);
            MaterialRecdEnabled = has(4);
            PaymentEnabled      = has(19);
            ReceiptEnabled      = has(14);
            JournalEnabled      = has(16);
            ContraEnabled       = has(15);
            DebitNoteEnabled    = has(17);
            CreditNoteEnabled   = has(18);
            SaleQuotationEnabled  = has(26);
            PurcQuotationEnabled  = has(27);

            // Form issue/receipt only apply for country 1
            if (Controller.Constants.CompSettings.Country != 1)
            {
                // This runs after the presence tests, so the company country overrides the file
                // for these two types, and selectedVchTypes then leaves out their codes unless
                // they are checked again.
                FormIss   = false;
                FormsRecd = false;
            }
        }

        // ── Apply master counts ───────────────────────────────────────────

        /// <summary>
        /// Populates record count labels from the master summary.
        /// </summary>
        private void applyMasterCounts(Dictionary<int, long> c)
        {
            // Returns the count for a master code, or 0 when the code is absent; the short
            // argument widens to the int key. The long count is cast to int, which wraps values
            // above int.MaxValue in an unchecked context.
            int n(short t) => c.TryGetValue(t, out var v) ? (int)v : 0;

            // Each label reads its own code. Master codes in the file that have no label here are
            // still sent to the import through mastTypes.
            AccountCount          = n(2);
            CostCentreCount       = n(4);
            ItemCount             = n(6);
            MaterialCentreCount   = n(11);
            AccountGroupCount     = n(1);
            CostCentreGroupCount  = n(3);
            ItemGroupCount        = n(5);
            MaterialCentreGroupCount = n(10);
            SalesmanCount         = n(19);
            AuthorCount           = n(20);
            TaxCategoryCount      = n(25);
            MarkupStructureCount  = n(31);
            EmployeeGroupCount    = n(28);
            ContactCount          = n(36);
            UnitCount             = n(8);
            UnitConversionCount   = n(16);
            BillOfMaterialCount   = n(15);
            STFormCount           = n(12);
            SaleTypeCount         = n(13);
            PurchaseTypeCount     = n(14);
            StdNarrationCount     = n(18);
            BillSundryCount       = n(9);
            TDSCategoryCount      = n(22);
            CurrencyCount         = n(7);
            DiscountStructureCount = n(30);
            EmployeeCount         = n(27);
            SalaryComponentCount  = n(29);
            ExecutiveCount        = n(33);
        }

        // ── Apply data-driven gates ───────────────────────────────────────

        private static bool isBegFinYr()
        {
            // Compares only the date parts of the current and beginning financial year read from
            // the late-bound company object, so the same day with different times still counts as
            // the beginning year.
            try
            {
                DateTime curFY = Convert.ToDateTime(Controller.BusyObjects.BusyObj.comp.CurFY);
                DateTime begFY = Convert.ToDateTime(Controller.BusyObjects.BusyObj.comp.BegFY);
                return curFY.Date == begFY.Date;
            }
            catch (Exception ex) when (
                ex is InvalidCastException ||
                ex is FormatException      ||
                ex is NullReferenceException ||
                ex is System.Runtime.InteropServices.COMException ||
                ex is Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // When those values cannot be read or converted, compares the CompSettings copies
                // with == instead; exception types not listed here still propagate.
                return Controller.Constants.CompSettings.CurFY == Controller.Constants.CompSettings.BegFY;
            }
        }

        private void applyGates()
        {
            // A pure transaction file has no masters, so both master option groups are disabled.
            if (IsPureTransaction)
            {
                IsNewMastConfigEnabled      = false;
                IsExistingMastConfigEnabled = false;
            }

            // Outside the beginning year the existing-balances option is forced off and locked,
            // and a note is shown, overriding the value loadImportConfigData just set.
            if (!isBegFinYr())
            {
                UpdateOpeningBalancesExisting = false;
                IsOpBalExistingEnabled        = false;
                IsBegFyNoteVisible            = true;
            }

            // MaintainMultiBranchDet + specifyBranch + !IsSuperUser →
            // merging into existing masters is not allowed.
            bool isSuper = false;
            // A failure reading either policy is swallowed and leaves its value false. A failed
            // super-user check therefore restricts the user, while a failed specifyBranch check
            // keeps the rule below from applying.
            try { isSuper = Domain.Users.Policies.UserPolicy.isSuperUser()(); } catch { }
            bool specifyBranch = false;
            try { specifyBranch = Domain.Users.Policies.GeneralPermissionPolicy.specifyBranch()(); } catch { }

            // For example, a non-super user with multi-branch details on and specifyBranch true
            // loses the existing-masters option; if any one of those conditions is missing, the
            // option is left unchanged.
            if (!isSuper && Controller.Constants.CompSettings.MaintainMultiBranchDet && specifyBranch)
                IsExistingMastConfigEnabled = false;
        }

        // ── Import execution ──────────────────────────────────────────────

        /// <summary>
        /// Validates the selection, creates the import object, runs the
        /// configuration checks and then the import itself.
        /// </summary>
        private void executeImport(object parameter)
        {
            // Validation runs before the import object is created, so an invalid selection only
            // shows a message and keeps the screen open.
            if (!writeData2Object(out string invalMsg))
            {
                PopupService.Instance.FieldInvalidMsg(invalMsg, "Can't Import Data !!!");
                return;
            }

            // Voucher codes are gathered once and reused for the checks, the fixes and the import,
            // so the selection is fixed from this point.
            var vchTypes = selectedVchTypes();

            // The import object is late-bound; it is released in the finally block.
            dynamic cImport = Controller.BusyObjects.BusyObj.createObject("BM2L.CDataExchangeXML");

            // Show busy state
            IsImporting = true;
            // This text lasts only through the configuration checks; runImport clears IsImporting
            // and switches to the overlay.
            ImportStatusText = "Please wait while Import Information is being generated.";
            setBusyCursor(true);

            // Process any pending WPF messages
            pumpUi();

            // Everything after the object is created sits inside try, so the finally block
            // releases it and resets the UI on every exit, including the early returns and
            // exceptions from the checks.
            try
            {
                // Phase 1: Check configuration gates
                if (!runConfigGates(cImport, vchTypes))
                {
                    // Configuration not resolved · leave the screen.
                    closeOrGoBack();
                    return;
                }
                
                // Proceed with import
                setBusyCursor(false);
                // The cursor is reset before the question; answering no leaves the screen without
                // importing.
                if (!PopupService.Instance.AskYesNo(
                        "Import process is going to start. Do you wish to continue?",
                        "Start Import ?"))
                {
                    closeOrGoBack();
                    return;
                }
                
                // Phase 2: Perform actual import
                setBusyCursor(true);
                // runImport shows its own result popups and resets the overlay itself; the finally
                // block below repeats those resets.
                runImport(cImport, vchTypes);
            }
            finally
            {
                // Always release COM object
                Controller.BusyObjects.BusyObj.releaseCom(ref cImport);
                IsImporting = false;
                ImportStatusText = null;
                PopupService.Instance.HideBusyOverlay();
                // Cleared here as well, so the flag ends false however executeImport exits,
                // whatever runImport or the prompt wrappers did with it.
                GlobalVars.exclusiveOperationInProgress = false;
                setBusyCursor(false);
            }
        }

        /// <summary>
        /// Sets or removes the application-wide wait cursor through Mouse.OverrideCursor; null
        /// restores each element's own cursor.
        /// </summary>
        private static void setBusyCursor(bool on) =>
            System.Windows.Input.Mouse.OverrideCursor = on ? System.Windows.Input.Cursors.Wait : null;

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Background-priority callback runs.
        /// Higher-priority work such as binding updates and rendering is processed first, so the
        /// busy display appears before the blocking call that follows. It must be called on the UI
        /// thread.
        /// </summary>
        private static void pumpUi()
        {
            // Drains the WPF dispatcher queue once
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => { frame.Continue = false; }));
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        private void runImport(dynamic cImport, List<short> vchTypes)
        {
            // Selections go out as comma-joined code lists: for example, codes 9 and 19 checked
            // give "9,19", and nothing checked gives an empty string.
            string vchSelStr  = string.Join(",", vchTypes);
            string mastSelStr = string.Join(",", mastTypes);

            // Gives 3 when modifying by series only and 4 when modifying by series and date or
            // when neither is set; otherwise 0. writeConfigData computes the same value for
            // saving, and loadImportConfigData maps a saved 3 back to SeriesVchNo.
            short vchConfigOpts = ModifyExistingVoucher
                ? (SeriesVchNo ? (short)3 : (short)4)
                : (short)0;

            // Switch UI to status mode
            var uiDisp = new Helpers.UiThreadBridge();
            // The import object calls back through this object, which holds the view model and the
            // bridge, to reach UiProgress, UiOption3 and UiOptions; the bridge is disposed in the
            // finally block below once the call returns.
            var ui     = new ImportUiCallback(this, uiDisp);
            IsImporting      = false;   // Hide inline progress bar
            
            // Show modal busy overlay with last status
            PopupService.Instance.ShowBusyOverlay(IMPORT_OVERLAY_MSG, _lastImportStatus, false, true);
            
            // Lets the overlay render before ImportXMLDataEx runs synchronously on this thread.
            pumpUi();

            // Capture option state before the call
            var fileNameS      = fileName ?? string.Empty;
            var uiAddVch       = AddNewVoucher;
            var uiModifyVch    = ModifyExistingVoucher;
            var uiUpdateOpBals = UpdateOpeningBalancesNew;
            var uiUpdateOpExst = UpdateOpeningBalancesExisting;
            var uiUpdateOther  = UpdateOtherInformation;
            var uiPureTrans    = IsPureTransaction;

            // Set just before the call and cleared in the finally block; UiOption3 and UiOptions
            // lower it while their prompts are open and then restore it.
            GlobalVars.exclusiveOperationInProgress = true;
            string r;
            try
            {
                // The result is a string whose start decides success; the callback object goes as
                // the last argument.
                r = (string)cImport.ImportXMLDataEx(fileNameS, vchSelStr, mastSelStr,
                    uiAddVch, uiModifyVch, vchConfigOpts,
                    uiUpdateOpBals, uiUpdateOpExst, uiUpdateOther, uiPureTrans,
                    ui);
            }
            catch (Exception ex)
            {
                // An exception becomes the same failure format as a returned error: 0, a tab, then
                // the exception message, which is then shown as the error text.
                r = "0\t" + ex.Message;
            }
            finally
            {
                GlobalVars.exclusiveOperationInProgress = false;
                uiDisp.Dispose();
            }

            // Parse result ("1" = success, else tab-separated error message)
            bool success = r != null && r.StartsWith("1");
            string errMsg = string.Empty;
            if (!success)
            {
                var parts = (r ?? string.Empty).Split('\t');
                if (parts.Length > 1) errMsg = parts[1];
            }

            // UI state is reset before the result popups so the overlay does not cover them;
            // executeImport's finally block resets the same state again.
            IsImporting = false;
            ImportStatusText = null;
            PopupService.Instance.HideBusyOverlay();
            setBusyCursor(false);

            if (!success)
            {
                // On failure the popup's callback closes the screen; no log entry is written and
                // no options are saved.
                PopupService.Instance.ShowError("Can't Import !!",
                    "Could not import data : " + errMsg,
                    () => closeOrGoBack());
                return;
            }

            // Audit log
            try
            {
                // A failure to write the log is ignored, so it cannot turn a completed import into
                // an error.
                Controller.BusyObjects.BusyObj.os.SaveDataImportExportUserLog(
                    "M10-11-03-02", "", 3);
            }
            catch { /* non-fatal */ }

            // Persist the chosen import options
            writeConfigData();

            // Shown only after the options have been saved; its callback leaves the screen.
            PopupService.Instance.ShowSuccess("Data Imported !", "Data has been imported Successfully.",
                () => closeOrGoBack());
        }

        // ── Config-gate phase ─────────────────────────────────────────────

        /// <summary>
        /// For each failing gate prompt the user and fix, re-checking on each iteration.
        /// Returns true when all gates pass; false when the import must stop.
        /// </summary>
        private bool runConfigGates(dynamic cImport, List<short> vchTypes)
        {
            // At most three rounds of check and fix
            for (int i = 0; i < 3; i++)
            {
                // Each round runs the full check again, so a fix from the previous round is
                // confirmed and the next failing gate, if any, is reported.
                string res = checkConfigGates(cImport, vchTypes);
                var (retC, retErrMsg, retErrs) = parseGateResult(res);

                // A null result and "0" both parse to code 0 and pass; an unparsable first field
                // also gives 0, because TryParse leaves rc at 0.
                if (retC == 0)      // no issues → proceed
                    return true;

                if (retC < 0)       // unexpected error → abort
                {
                    PopupService.Instance.ShowError("Can't Import Data", "Can not import data : " + retErrMsg, null);
                    return false;
                }

                // retC > 0 = retC is the gate code; may be empty error list → abort
                if (retErrs.Count == 0)
                {
                    // A positive code with no rows has nothing to list in FrmCheckConfig, so the
                    // message field is shown and the import stops.
                    PopupService.Instance.ShowError("Can't Import Data", "Can not import data : " + retErrMsg, null);
                    return false;
                }

                // Prompt user + open FrmCheckConfig via modal helper
                if (!promptAndFixGate(cImport, retC, vchTypes, retErrs))
                    return false;   // user did not complete the gate
            }

            // Gates still failing after all rounds
            PopupService.Instance.ShowError("Can't Import Data",
                "Configurations could not be corrected. Please check the target company settings.", null);
            // Reached when the third round's dialog completes; no check runs after it, so one
            // import shows at most three gate dialogs.
            return false;
        }

        /// <summary>
        /// Shared by runConfigGates and the re-check callback in promptAndFixGate, so both pass the
        /// same file, voucher codes and add-voucher flag.
        /// </summary>
        private string checkConfigGates(dynamic cImport, List<short> vchTypes)
        {
            var vchSelStr = string.Join(",", vchTypes);
            return (string)cImport.CheckImportConfigEx(
                fileName ?? string.Empty, vchSelStr, AddNewVoucher);
        }

        /// <summary>
        /// Splits a tab-separated gate result into its code, message and
        /// newline-separated rows.
        /// </summary>
        private static (int rc, string errMsg, List<string> rows) parseGateResult(string res)
        {
            // A null result counts as "0", meaning no issues. For example, "4\tmsg\tA\nB" gives
            // code 4, message msg and rows A and B, while "3\tmsg\t" gives no rows.
            var parts = (res ?? "0").Split('\t');
            int rc = 0;
            if (parts.Length > 0) int.TryParse(parts[0], out rc);
            string errMsg = parts.Length > 1 ? parts[1] : string.Empty;
            var rows = new List<string>();
            // An empty third field yields no rows rather than one empty row; runConfigGates relies
            // on that count to stop the import.
            if (parts.Length > 2 && parts[2].Length > 0)
                rows.AddRange(parts[2].Split('\n'));
            return (rc, errMsg, rows);
        }

        /// <summary>
        /// Open FrmCheckConfig modally; returns false if the user did not complete it (abort import).
        /// </summary>
        private bool promptAndFixGate(dynamic cImport,
                                      int gate,
                                      List<short> vchTypes,
                                      List<string> errs)
        {
            // Gate-specific labels
            string label, text1, text2, title, stLbl;
            // Only the texts vary by gate; the fix and re-check callbacks are built the same way
            // for every gate.
            switch (gate)
            {
                case GATE_SERIES_MISSING:
                    label = "Checking Vch. Series existence";
                    text1 = "Following voucher series does not exist in this company. So please create the voucher series first, otherwise data won't be imported.";
                    text2 = "Create Voucher Series";
                    title = "Voucher Configuration";
                    stLbl = "ALL REQUIRED VOUCHER SERIES ARE CREATED.";
                    break;
                case GATE_SERIES_NUMBERING:
                    label = "Checking Vch. Series Configuration";
                    text1 = "The voucher numbering for following voucher series is not manual. So please set voucher numbering as manual. Otherwise data won't be imported.";
                    text2 = "Set Voucher Numbering To Manual";
                    title = "Voucher Configuration";
                    stLbl = "VOUCHER NUMBERING FOR ALL REQUIRED SERIES IS MANUAL.";
                    break;
                case GATE_NONSENSITIVE:
                    label = "Checking Non Sensitive Configuration for Source And Target companies.";
                    text1 = "Following configurations do not match with the source company.";
                    text2 = "Update Configurations";
                    title = "Company Configuration";
                    stLbl = "ALL CONFIGURATIONS MATCHED.";
                    break;
                default: // GATE_SENSITIVE and GATE_VCHCONFIG
                    label = "Checking Sensitive Configuration for Source And Target companies.";
                    text1 = "Following configurations do not match with the source company.";
                    text2 = "Update Configurations";
                    title = "Company Configuration";
                    stLbl = "ALL CONFIGURATIONS MATCHED.";
                    break;
            }

            // Pass gate data and the fix / re-check callbacks to FrmCheckConfig.
            var vm = new CheckConfigViewModel();
            // The dialog calls fix and gets an empty string on success or a message. re keeps rows
            // only while the check still reports this gate; for example, if gate 3 is fixed and
            // gate 4 now fails, the dialog sees no rows and the next round of runConfigGates
            // handles gate 4.
            Func<string> fix     = () => fixGate(cImport, gate, vchTypes);
            Func<List<string>> re = () =>
            {
                // Re-check used by the view; only rows of this gate are returned.
                string res = checkConfigGates(cImport, vchTypes);
                var (rc, _, rows) = parseGateResult(res);
                return rc == gate ? rows : new List<string>();
            };
            // The dialog gets its first rows from the check that opened it, so it does not run a
            // check of its own on opening.
            vm.SetData(label, text1, text2, title, stLbl, errs, fix, re);

            // Show FrmCheckConfig as a modal, waiting until it closes.
            Presentation.Views.FrmCheckConfig.SharedViewModel = vm;
            // SharedViewModel is set on the line above, before the window is constructed, and is
            // not cleared afterwards.
            var win = new Presentation.Views.FrmCheckConfig();
            // A nested dispatcher frame makes this method wait while the UI keeps processing
            // messages; the frame ends when the view model raises RequestClose.
            var frame = new System.Windows.Threading.DispatcherFrame();
            EventHandler onClose = null;
            // The handler is declared null first so the lambda can refer to itself. It
            // unsubscribes, closes the popup and ends the frame.
            onClose = (s, e) =>
            {
                vm.RequestClose -= onClose;
                PopupService.Instance.Close();
                frame.Continue = false;
            };
            vm.RequestClose += onClose;

            // The normal cursor is shown while the dialog is up; the wait cursor returns once the
            // frame ends and the checks resume.
            setBusyCursor(false);
            PopupService.Instance.Show(win);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            setBusyCursor(true);

            return vm.EntryDone;  // false = not completed → abort import
        }

        /// <summary>Calls FixImportConfigEx on the COM object; returns empty on success or an error string.</summary>
        private string fixGate(dynamic cImport, int gate, List<short> vchTypes)
        {
            // For example, a result of 1 returns empty; "0\tSeries missing" returns "Series
            // missing"; a bare 0 or a null result returns the generic message. Unlike runImport,
            // success here needs a first field of exactly 1.
            var vchSelStr = string.Join(",", vchTypes);
            var res = ((string)cImport.FixImportConfigEx(gate, fileName ?? string.Empty, vchSelStr)) ?? "0";
            var parts = res.Split('\t');
            if (parts.Length > 0 && parts[0] == "1")
                return string.Empty;
            return (parts.Length > 1 && parts[1].Length > 0)
                ? parts[1]
                : "These configurations cannot be corrected automatically.";
        }

        // ── Config write-back ─────────────────────────────────────────────

        private void writeConfigData()
        {
            // Uses the same option encoding as runImport: 3, 4 or 0.
            short vchOpts = ModifyExistingVoucher ? (SeriesVchNo ? (short)3 : (short)4) : (short)0;

            string errMsg;
            // The repository reports failure through its return value and errMsg; no exception is
            // caught here.
            bool ok = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>()
                .saveXMLImportConfig(fileName, vchOpts,
                                     /*addVch*/ AddNewVoucher, /*modVch*/ ModifyExistingVoucher,
                                     /*opBalsE*/ UpdateOpeningBalancesExisting,
                                     /*other*/   UpdateOtherInformation,
                                     /*opBalsN*/ UpdateOpeningBalancesNew,
                                     out errMsg);
            if (!ok)
            {
                // Every failure is logged with the voucher options, but a popup follows only when
                // the repository returned message text.
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "ShowExImpSummary.writeConfigData",
                    "Import screen settings not saved (AddVoucher=" + AddNewVoucher.ToString() +
                    ", ModifyVoucher=" + ModifyExistingVoucher.ToString() +
                    ", ModifyOptions=" + vchOpts.ToString() + "). " + errMsg);
                if (!string.IsNullOrWhiteSpace(errMsg))
                    PopupService.Instance.ShowError("Can't Save Config !!", errMsg, null);
            }
        }

        // ── Selected voucher types ────────────────────────────────────────

        private List<short> selectedVchTypes()
        {
            // Collects the code of each checked voucher type in a fixed order, using the codes
            // applyVoucherSelection tests; for example, only Sales and Payment checked gives [9,
            // 19].
            var l = new List<short>();
            void add(bool on, int t) { if (on) l.Add((short)t); }

            add(SaleOrders, 12);
            add(PurchaseOrders, 13);
            add(Sales, 9);
            add(SalesReturn, 3);
            add(Purchase, 2);
            add(PurchaseReturn, 10);
            add(StockTransfer, 5);
            add(StockJournal, 8);
            add(MaterialIss, 11);
            add(MaterialRecd, 4);
            add(Payment, 19);
            add(Receipt, 14);
            add(Journal, 16);
            add(Contra, 15);
            add(DebitNote, 17);
            add(CreditNote, 18);
            add(SaleQuotation, 26);
            add(PurcQuotation, 27);
            add(Production, 6);
            add(Unassemble, 7);
            // These two codes are added only if the boxes are checked after applyVoucherSelection,
            // which clears both outside country 1.
            add(FormIss, 22);
            add(FormsRecd, 21);
            add(PurcIndent, 31);
            add(CallReceipt, 29);
            add(CallAllocation, 30);
            add(CallReport, 32);
            return l;
        }

        // ── UI-side wrappers ──────────────────────────────────────────────
        // Called by ImportUiCallback during the import.

        internal int UiOption3(string msg, string opt1, string opt2, string opt3, string title)
        {
            // Shows a three-choice prompt during an import. The wait cursor and overlay are
            // removed and the exclusive flag is lowered while it is open, then restored in finally
            // even if the popup throws. The int from GetOption3 is returned unchanged.
            setBusyCursor(false);
            // While this is set, UiProgress drops incoming messages, so they are neither shown nor
            // stored in _lastImportStatus.
            _promptOpen = true;
            // The previous value is saved rather than assumed true, so whatever was set before the
            // prompt is restored afterwards.
            bool savedExclusive = GlobalVars.exclusiveOperationInProgress;
            GlobalVars.exclusiveOperationInProgress = false;
            try
            {
                PopupService.Instance.HideBusyOverlay();
                return PopupService.Instance.GetOption3(msg, opt1, opt2, opt3, title);
            }
            finally
            {
                GlobalVars.exclusiveOperationInProgress = savedExclusive;
                _promptOpen = false;
                // The overlay returns with the last stored status, so it again shows what progress
                // last reported.
                PopupService.Instance.ShowBusyOverlay(IMPORT_OVERLAY_MSG, _lastImportStatus, false, true);
                setBusyCursor(true);
            }
        }

        internal int UiOptions(string msg, string optsTab, string title)
        {
            // The options arrive as one tab-separated string: for example, "A\tB\tC" gives three
            // options, and null gives one empty option. The prompt is then handled the same way as
            // in UiOption3.
            var opts = (optsTab ?? string.Empty).Split('\t').ToList();
            setBusyCursor(false);
            _promptOpen = true;
            bool savedExclusive = GlobalVars.exclusiveOperationInProgress;
            GlobalVars.exclusiveOperationInProgress = false;
            try
            {
                PopupService.Instance.HideBusyOverlay();
                return PopupService.Instance.GetOptions(msg, opts, title);
            }
            finally
            {
                GlobalVars.exclusiveOperationInProgress = savedExclusive;
                _promptOpen = false;
                PopupService.Instance.ShowBusyOverlay(IMPORT_OVERLAY_MSG, _lastImportStatus, false, true);
                setBusyCursor(true);
            }
        }

        /// <summary>
        /// True only while UiOption3 or UiOptions has a prompt open.
        /// </summary>
        private bool _promptOpen;

        /// <summary>Updates the busy overlay's status line.</summary>
        internal void UiProgress(string msg)
        {
            // Blank messages are ignored, so the last real status stays on the overlay and in
            // _lastImportStatus.
            if (_promptOpen) return;
            if (!string.IsNullOrWhiteSpace(msg))
            {
                _lastImportStatus = msg;
                PopupService.Instance.UpdateBusyOverlayStatus(msg);
            }
        }

        // ── Validation ────────────────────────────────────────────────────

        private bool writeData2Object(out string invalMsg)
        {
            // Only checks the selection and returns the message of the first rule that fails.
            invalMsg = string.Empty;

            // Covers every selection property, including those that have no enabled flag.
            bool anyVchSelected = SaleOrders || PurchaseOrders || Sales || SalesReturn ||
                                  Purchase || PurchaseReturn || StockTransfer || Production ||
                                  Unassemble || StockJournal || MaterialIss || MaterialRecd ||
                                  FormIss || FormsRecd || Payment || Receipt || Journal ||
                                  Contra || DebitNote || CreditNote || SaleQuotation ||
                                  PurcQuotation || PurcIndent || CallReceipt ||
                                  CallAllocation || CallReport;

            // An empty selection is refused only for pure transaction files; a file with masters
            // and vouchers and nothing checked still passes.
            if (!anyVchSelected && IsPureTransaction)
            {
                invalMsg = "Please select at least one voucher type to import.";
                return false;
            }

            // When vouchers are selected, add, modify or both must be on.
            if (anyVchSelected && !AddNewVoucher && !ModifyExistingVoucher)
            {
                invalMsg = "Please select 'Add New Voucher' or 'Modify Existing Voucher'.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always true, so the command never disables the import button.
        /// </summary>
        private bool canExecuteImport(object parameter) => true;

        private void executeBackCommand(object parameter) => closeOrGoBack();

        /// <summary>
        /// Uses the host's RequestClose handler when there is one, otherwise
        /// NavigationService.GoBack. Called by the back button and at each end of an import, but
        /// not after a validation failure, which keeps the screen open.
        /// </summary>
        private void closeOrGoBack()
        {
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
            else
                NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// CallerMemberName would fill the name when it is omitted, but every caller here passes
        /// nameof explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Both IDataErrorInfo members return null, so the view never sees a validation error
        /// through them.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;
    }
}
