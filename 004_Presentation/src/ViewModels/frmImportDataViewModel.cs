/*
 * Drives an import screen that checks a chosen .DAT or .ZIP file and reads its header and record
 * counts before the user goes on to select data. Browse or typing a path sets FilePath, which
 * turns Ok on and Proceed off. Ok validates the file, extracts a zip next to itself, and then
 * calls showSummary. showSummary asks a COM engine for the financial year, closing date and counts
 * per record type, parses the XML itself when the engine gives no counts, and writes "label :
 * count" into the bound properties. Proceed hands the resolved path and count dictionaries to the
 * summary screen, and returning from it deletes any extracted file and turns Proceed off again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Controller.BusyObjects;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class frmImportDataViewModel : INotifyPropertyChanged
    {
        private string _filePath;
        private bool _isSummaryEnabled;
        /// <summary>
        /// Starts true, so Ok is clickable as soon as the screen opens.
        /// </summary>
        private bool _isOkEnabled = true;

        // Resolved .DAT path (extracted first when the source was .ZIP)
        private string _resolvedFilePath;
        /// <summary>
        /// True only when _resolvedFilePath was extracted from a zip; cleanupExtractedFile deletes
        /// the file only in that case.
        /// </summary>
        private bool _fileConverted;

        // Record counts read from the import file
        private Dictionary<int, long> _vchCounts = new Dictionary<int, long>();
        /// <summary>
        /// Both dictionaries are keyed by the integer type code from the file and replaced
        /// wholesale on each showSummary run; the same instances are passed on to the summary
        /// screen.
        /// </summary>
        private Dictionary<int, long> _mastCounts = new Dictionary<int, long>();

        // ----------------------------------------------------------------
        // Events
        // ----------------------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers in this class pass the property name explicitly, so the CallerMemberName default
        /// is not relied on here.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // ----------------------------------------------------------------
        // TopMenu
        // ----------------------------------------------------------------

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ----------------------------------------------------------------
        // Properties
        // ----------------------------------------------------------------

        public string FilePath
        {
            get { return _filePath; }
            // Any new path, whether typed, browsed or pre-filled, invalidates the previous
            // summary. Ok is re-enabled and Proceed is disabled until Ok reads the file again.
            set
            {
                _filePath = value;
                onPropertyChanged("FilePath");
                IsOkEnabled = true;
                IsSummaryEnabled = false;
            }
        }

        /// <summary>
        /// Bound to Proceed; setControls is the only place in this class that changes it besides
        /// the FilePath setter.
        /// </summary>
        public bool IsSummaryEnabled
        {
            get { return _isSummaryEnabled; }
            set
            {
                _isSummaryEnabled = value;
                onPropertyChanged("IsSummaryEnabled");
                (ProceedCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The field is set before CanExecuteChanged is raised, so the command's predicate reads
        /// the new value when the button re-queries.
        /// </summary>
        public bool IsOkEnabled
        {
            get { return _isOkEnabled; }
            set
            {
                _isOkEnabled = value;
                onPropertyChanged("IsOkEnabled");
                (OkCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        // Financial year / closing-date header read from the import file
        private string _financialYear;
        public string FinancialYear
        {
            get { return _financialYear; }
            set { _financialYear = value; onPropertyChanged("FinancialYear"); }
        }

        // ── Voucher record types ────────────────────────────────────────
        // Labels initialised in initializeDefaults(); counts appended in showSummary().

        private string _saleOrder;
        /// <summary>
        /// Each label property below holds plain text until showSummary runs, then "name : count",
        /// e.g. a type with 3 records becomes "Sale Order : 3".
        /// </summary>
        public string SaleOrder { get { return _saleOrder; } set { _saleOrder = value; onPropertyChanged("SaleOrder"); } }

        private string _purcOrder;
        public string PurcOrder { get { return _purcOrder; } set { _purcOrder = value; onPropertyChanged("PurcOrder"); } }

        private string _sale;
        public string Sale { get { return _sale; } set { _sale = value; onPropertyChanged("Sale"); } }

        private string _saleReturn;
        public string SaleReturn { get { return _saleReturn; } set { _saleReturn = value; onPropertyChanged("SaleReturn"); } }

        private string _purchase;
        public string Purchase { get { return _purchase; } set { _purchase = value; onPropertyChanged("Purchase"); } }

        private string _purchaseReturn;
        public string PurchaseReturn { get { return _purchaseReturn; } set { _purchaseReturn = value; onPropertyChanged("PurchaseReturn"); } }

        private string _stockTransfer;
        public string StockTransfer { get { return _stockTransfer; } set { _stockTransfer = value; onPropertyChanged("StockTransfer"); } }

        private string _production;
        public string Production { get { return _production; } set { _production = value; onPropertyChanged("Production"); } }

        private string _unassemble;
        public string Unassemble { get { return _unassemble; } set { _unassemble = value; onPropertyChanged("Unassemble"); } }

        private string _stockJournal;
        public string StockJournal { get { return _stockJournal; } set { _stockJournal = value; onPropertyChanged("StockJournal"); } }

        private string _materialIssue;
        public string MaterialIssue { get { return _materialIssue; } set { _materialIssue = value; onPropertyChanged("MaterialIssue"); } }

        private string _purchaseIndent;
        public string PurchaseIndent { get { return _purchaseIndent; } set { _purchaseIndent = value; onPropertyChanged("PurchaseIndent"); } }

        private string _callAllocation;
        public string CallAllocation { get { return _callAllocation; } set { _callAllocation = value; onPropertyChanged("CallAllocation"); } }

        private string _materialReceipt;
        public string MaterialReceipt { get { return _materialReceipt; } set { _materialReceipt = value; onPropertyChanged("MaterialReceipt"); } }

        private string _formsIssued;
        public string FormsIssued { get { return _formsIssued; } set { _formsIssued = value; onPropertyChanged("FormsIssued"); } }

        private string _formsReceived;
        public string FormsReceived { get { return _formsReceived; } set { _formsReceived = value; onPropertyChanged("FormsReceived"); } }

        private string _payment;
        public string Payment { get { return _payment; } set { _payment = value; onPropertyChanged("Payment"); } }

        private string _receipt;
        public string Receipt { get { return _receipt; } set { _receipt = value; onPropertyChanged("Receipt"); } }

        private string _journal;
        public string Journal { get { return _journal; } set { _journal = value; onPropertyChanged("Journal"); } }

        private string _contra;
        public string Contra { get { return _contra; } set { _contra = value; onPropertyChanged("Contra"); } }

        private string _debitNote;
        public string DebitNote { get { return _debitNote; } set { _debitNote = value; onPropertyChanged("DebitNote"); } }

        private string _creditNote;
        public string CreditNote { get { return _creditNote; } set { _creditNote = value; onPropertyChanged("CreditNote"); } }

        private string _salesQuotation;
        public string SalesQuotation { get { return _salesQuotation; } set { _salesQuotation = value; onPropertyChanged("SalesQuotation"); } }

        private string _purchaseQuotation;
        public string PurchaseQuotation { get { return _purchaseQuotation; } set { _purchaseQuotation = value; onPropertyChanged("PurchaseQuotation"); } }

        private string _callReceipt;
        public string CallReceipt { get { return _callReceipt; } set { _callReceipt = value; onPropertyChanged("CallReceipt"); } }

        private string _callReport;
        public string CallReport { get { return _callReport; } set { _callReport = value; onPropertyChanged("CallReport"); } }

        // ── Master record types ─────────────────────────────────────────

        private string _account;
        public string Account { get { return _account; } set { _account = value; onPropertyChanged("Account"); } }

        private string _costCenter;
        public string CostCenter { get { return _costCenter; } set { _costCenter = value; onPropertyChanged("CostCenter"); } }

        private string _item;
        public string Item { get { return _item; } set { _item = value; onPropertyChanged("Item"); } }

        private string _materialCenter;
        public string MaterialCenter { get { return _materialCenter; } set { _materialCenter = value; onPropertyChanged("MaterialCenter"); } }

        private string _accGrp;
        public string AccGrp { get { return _accGrp; } set { _accGrp = value; onPropertyChanged("AccGrp"); } }

        private string _ccGrp;
        public string CCGrp { get { return _ccGrp; } set { _ccGrp = value; onPropertyChanged("CCGrp"); } }

        private string _itemGrp;
        public string ItemGrp { get { return _itemGrp; } set { _itemGrp = value; onPropertyChanged("ItemGrp"); } }

        private string _mcGrp;
        public string MCGrp { get { return _mcGrp; } set { _mcGrp = value; onPropertyChanged("MCGrp"); } }

        private string _salesman;
        public string Salesman { get { return _salesman; } set { _salesman = value; onPropertyChanged("Salesman"); } }

        private string _author;
        public string Author { get { return _author; } set { _author = value; onPropertyChanged("Author"); } }

        private string _taxCategory;
        public string TaxCategory { get { return _taxCategory; } set { _taxCategory = value; onPropertyChanged("TaxCategory"); } }

        private string _markUpStructure;
        public string MarkUpStructure { get { return _markUpStructure; } set { _markUpStructure = value; onPropertyChanged("MarkUpStructure"); } }

        private string _employeeGroup;
        public string EmployeeGroup { get { return _employeeGroup; } set { _employeeGroup = value; onPropertyChanged("EmployeeGroup"); } }

        private string _contact;
        public string Contact { get { return _contact; } set { _contact = value; onPropertyChanged("Contact"); } }

        private string _unit;
        public string Unit { get { return _unit; } set { _unit = value; onPropertyChanged("Unit"); } }

        private string _unitConv;
        public string UnitConv { get { return _unitConv; } set { _unitConv = value; onPropertyChanged("UnitConv"); } }

        private string _bom;
        public string BOM { get { return _bom; } set { _bom = value; onPropertyChanged("BOM"); } }

        private string _stForm;
        public string STForm { get { return _stForm; } set { _stForm = value; onPropertyChanged("STForm"); } }

        private string _saleType;
        public string SaleType { get { return _saleType; } set { _saleType = value; onPropertyChanged("SaleType"); } }

        private string _purcType;
        public string PurcType { get { return _purcType; } set { _purcType = value; onPropertyChanged("PurcType"); } }

        private string _stdNarr;
        public string StdNarr { get { return _stdNarr; } set { _stdNarr = value; onPropertyChanged("StdNarr"); } }

        private string _billSundry;
        public string BillSundry { get { return _billSundry; } set { _billSundry = value; onPropertyChanged("BillSundry"); } }

        private string _tdsCategory;
        public string TDSCategory { get { return _tdsCategory; } set { _tdsCategory = value; onPropertyChanged("TDSCategory"); } }

        private string _currency;
        public string Currency { get { return _currency; } set { _currency = value; onPropertyChanged("Currency"); } }

        private string _discStructure;
        public string DiscStructure { get { return _discStructure; } set { _discStructure = value; onPropertyChanged("DiscStructure"); } }

        private string _employee;
        public string Employee { get { return _employee; } set { _employee = value; onPropertyChanged("Employee"); } }

        private string _salaryComponent;
        public string SalaryComponent { get { return _salaryComponent; } set { _salaryComponent = value; onPropertyChanged("SalaryComponent"); } }

        private string _contactGroup;
        public string ContactGroup { get { return _contactGroup; } set { _contactGroup = value; onPropertyChanged("ContactGroup"); } }

        // ----------------------------------------------------------------
        // Commands
        // ----------------------------------------------------------------

        public ICommand BrowseCommand { get; }
        /// <summary>
        /// Ok can run only while IsOkEnabled is true, and Proceed only while IsSummaryEnabled is
        /// true; Browse has no predicate.
        /// </summary>
        public ICommand OkCommand { get; }
        public ICommand ProceedCommand { get; }

        // ----------------------------------------------------------------
        // Constructor
        // ----------------------------------------------------------------

        public frmImportDataViewModel()
        {
            // One menu entry whose back arrow is wired to executeBack.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText         = "Import Data",
                    UsedForListing    = false,
                    StarSource        = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand       = new RelayCommand(executeBack)
                }
            };

            // The commands are created before initializeDefaults runs. The FilePath and flag
            // setters raise CanExecuteChanged through them, and the null-conditional call would
            // otherwise skip that raise.
            BrowseCommand = new RelayCommand(executeBrowse);
            OkCommand = new RelayCommand(executeOk, () => IsOkEnabled);
            ProceedCommand = new RelayCommand(executeProceed, () => IsSummaryEnabled);
            // Defaults run first so the hard-coded path is in place, then loadLastImportPath may
            // overwrite it with the stored path.
            initializeDefaults();
            loadLastImportPath();
        }

        /// <summary>Pre-fills the File Path box with the last used import folder.</summary>
        private void loadLastImportPath()
        {
            // Any failure to resolve the repository or read the path is swallowed, leaving the
            // default path from initializeDefaults.
            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                string lastPath = repo.getXMLImportFilePath();
                // A blank stored path is ignored rather than clearing the box.
                if (!string.IsNullOrWhiteSpace(lastPath))
                    FilePath = lastPath;
            }
            catch { }
        }

        // ----------------------------------------------------------------
        // Methods
        // ----------------------------------------------------------------

        private void initializeDefaults()
        {
            // Going through the FilePath setter here also sets IsOkEnabled true and
            // IsSummaryEnabled false.
            FilePath = @"C:\Valrador\Vh000001.DAT";
            FinancialYear = string.Empty;

            // Voucher record types
            SaleOrder = "Sale Order";
            PurcOrder = "Purc. Order";
            Sale = "Sale";
            SaleReturn = "Sale Return";
            Purchase = "Purchase";
            PurchaseReturn = "Purchase Return";
            StockTransfer = "Stock Transfer";
            Production = "Production";
            Unassemble = "Unassemble";
            StockJournal = "Stock Journal";
            MaterialIssue = "Material Issue";
            PurchaseIndent = "Purchase Indent";
            CallAllocation = "Call Allocation";
            MaterialReceipt = "Material Receipt";
            FormsIssued = "Forms Issued";
            FormsReceived = "Forms Received";
            Payment = "Payment";
            Receipt = "Receipt";
            Journal = "Journal";
            Contra = "Contra";
            DebitNote = "Debit Note";
            CreditNote = "Credit Note";
            SalesQuotation = "Sales Quotation";
            PurchaseQuotation = "Purchase Quotation";
            CallReceipt = "Call Receipt";
            CallReport = "Call Report";

            // Master record types
            Account = "Account";
            CostCenter = "Cost Center";
            Item = "Item";
            MaterialCenter = "Warehouse";
            AccGrp = "Account Group";
            CCGrp = "CC Grp.";
            ItemGrp = "Item Group";
            MCGrp = "Warehouse Group";
            Salesman = "Salesman";
            Author = "Author";
            TaxCategory = "Tax Category";
            MarkUpStructure = "Mark Up Structure";
            EmployeeGroup = "Employee Group";
            Contact = "Contact";
            Unit = "Unit";
            UnitConv = "Unit Conv.";
            BOM = "BOM";
            STForm = "ST Form";
            SaleType = "Sale Type";
            PurcType = "Purc. Type";
            StdNarr = "Std. Narr.";
            BillSundry = "Bill Sundry";
            TDSCategory = "TDS Category";
            Currency = "Currency";
            DiscStructure = "Disc. Structure";
            Employee = "Employee";
            SalaryComponent = "Salary Component";
            ContactGroup = "Contact Group";

        }

        /// <summary>
        /// Does nothing when the main window is not a MainWindow or its frame has no back entry.
        /// </summary>
        private void executeBack()
        {
            var mw = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mw != null && mw.MainFrame.NavigationService.CanGoBack)
            {
                mw.MainFrame.NavigationService.GoBack();
            }
        }

        private void executeBrowse()
        {
            // Proceed is turned off before the dialog opens, so a summary read for an earlier file
            // cannot be used with the new one.
            setControls(false);
            browseFile();
            // Validate the selected file immediately
            string errMsg;
            // Validation runs even when the dialog was cancelled, so an unchanged but missing path
            // still shows the error popup.
            if (!validateFile(out errMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Can't Import Data !!!");
                setControls(false);
                return;
            }
            // File selected but user must click Ok before Proceed is enabled
            setControls(false);
            // Proceed stays off; the user must press Ok to read the summary before it becomes
            // available.
            IsOkEnabled = true;
        }

        private void browseFile()
        {
            // The filter accepts both extensions in one entry; executeOk later decides by
            // extension how the file is handled.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "DATA File(*.dat,*.zip)|*.dat;*.zip",
                Title = "Select DAT/Zip file to import Transaction Data"
            };

            // Start in the currently selected file's folder (or the last-used import path),
            // so the dialog reflects the path shown in the File Path box.
            string startDir = resolveBrowseStartDir();
            // A start folder that does not exist is skipped, and the dialog then picks its own
            // default folder.
            if (!string.IsNullOrWhiteSpace(startDir) && Directory.Exists(startDir))
            {
                openFileDialog.InitialDirectory = startDir;
            }

            bool? result = openFileDialog.ShowDialog();

            // Only a confirmed, non-blank choice replaces FilePath, so cancelling keeps the
            // current path and state.
            if (result == true && !string.IsNullOrWhiteSpace(openFileDialog.FileName))
            {
                FilePath = openFileDialog.FileName;
            }
        }

        /// <summary>Resolves the directory the import Browse dialog should open in.</summary>
        private string resolveBrowseStartDir()
        {
            // Null is treated as empty, and surrounding spaces are removed before the extension
            // test.
            var path = (FilePath ?? string.Empty).Trim();

            if (path.Length > 0)
            {
                // A path whose last dot is followed by a three-character extension
                // (e.g. .dat, .zip) is treated as a file; its folder is used.
                int idx = path.LastIndexOf('.');
                // Example: "C:\data\Vh000001.DAT" has 3 characters after its last dot, so it is
                // treated as a file and "C:\data" is returned; "C:\data\archive" has no dot and is
                // returned whole as a folder.
                if (idx >= 0 && (path.Length - 1 - idx) == 3)
                {
                    int sep = path.LastIndexOf('\\');
                    // When there is no backslash, or it is the first character, an empty string is
                    // returned and the dialog gets no start folder.
                    return sep > 0 ? path.Substring(0, sep) : string.Empty;
                }
                // A path with a longer or shorter extension also lands here and is returned whole;
                // browseFile then skips it when it is not an existing folder.
                return path; // bare folder path — use it as the start folder
            }

            // Empty → fall back to the application's export path
            string lastPath;
            // The out value is discarded; only the returned folder is used.
            return GSTFunc.GetAppPathForExport(out lastPath);
        }

        /// <summary>
        /// Checks only presence and existence; the .DAT or .ZIP extension is checked later in
        /// executeOk.
        /// </summary>
        private bool validateFile(out string errMsg)
        {
            errMsg = string.Empty;
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                errMsg = "Please specify the source file to import data.";
                return false;
            }

            // The path is trimmed before File.Exists, matching the trimming done in executeOk.
            string fullPath = FilePath.Trim();
            if (!File.Exists(fullPath))
            {
                errMsg = "The source file to import data does not exists.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// mode drives only IsSummaryEnabled, and through it the Proceed command; Ok is not
        /// affected.
        /// </summary>
        private void setControls(bool mode)
        {
            // Only Proceed toggles here.
            IsSummaryEnabled = mode;
        }

        /// <summary>
        /// Ok runs validation, resolves the data file path, and shows the summary only when both
        /// succeed.
        /// </summary>
        private void executeOk()
        {
            string errMsg;
            if (!validateFile(out errMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Can't Import Data !!!");
                setControls(false);
                return;
            }

            bool fileValid = false;
            // The extension comparison is case-insensitive, so ".zip", ".Zip" and ".ZIP" all take
            // the zip branch.
            string selectedPath = FilePath.Trim();
            string ext = Path.GetExtension(selectedPath);

            if (string.Equals(ext, ".ZIP", StringComparison.OrdinalIgnoreCase))
            {
                // Zip auto-extract to the same folder as the source zip
                fileValid = expandFiles(selectedPath);
                // The resolved path is the zip's folder plus its base name with ".DAT", e.g.
                // "C:\d\Vh000001.zip" resolves to "C:\d\Vh000001.DAT". It and the converted flag
                // are set whether or not extraction succeeded.
                _resolvedFilePath = Path.Combine(
                    Path.GetDirectoryName(selectedPath) ?? string.Empty,
                    Path.GetFileNameWithoutExtension(selectedPath) + ".DAT");
                _fileConverted = true;
            }
            else if (string.Equals(ext, ".DAT", StringComparison.OrdinalIgnoreCase))
            {
                // A .DAT file is used in place, so _fileConverted is false and cleanup will not
                // delete it.
                fileValid = true;
                _resolvedFilePath = selectedPath;
                _fileConverted = false;
            }

            // Any other extension leaves fileValid false and ends in the "valid DAT/ZIP" popup;
            // _resolvedFilePath is left unchanged in that case.
            if (fileValid)
            {
                showSummary();
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid DAT/ZIP file.", "Invalid Data !!");
                setControls(false);
            }
        }

        /// <summary>
        /// Returns true only when extraction finished and an entry named after the zip with a
        /// ".DAT" extension was found.
        /// </summary>
        private bool expandFiles(string zipPath)
        {
            try
            {
                // Extract to the same folder that holds the selected zip
                string destDir = Path.GetDirectoryName(zipPath) ?? string.Empty;
                // Example: for "Vh000001.zip" the expected entry name is "Vh000001.DAT", compared
                // without regard to case.
                string expectedName = Path.GetFileNameWithoutExtension(zipPath) + ".DAT";
                bool found = false;
                // The using block closes the archive before the method returns or throws.
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Folder entries have an empty Name and are skipped.
                        if (string.IsNullOrEmpty(entry.Name)) continue;
                        string destPath = Path.Combine(destDir, entry.Name);
                        // Only the entry's file name is used, so files in sub-folders of the zip
                        // land directly in destDir. Existing files of the same name are
                        // overwritten, and two entries sharing a name leave the last one on disk.
                        entry.ExtractToFile(destPath, overwrite: true);
                        if (string.Equals(entry.Name, expectedName, StringComparison.OrdinalIgnoreCase))
                            found = true;
                    }
                }
                // The zip counts as valid only when it holds the data file named after it.
                return found;
            }
            catch
            {
                // Any I/O or archive error reports the zip as invalid. Files already extracted
                // before the error stay on disk.
                return false;
            }
        }

        /// <summary>
        /// All outcomes end in the finally block, which releases the COM object and restores the
        /// cursor, including the early returns.
        /// </summary>
        private void showSummary()
        {
            object cImport = null;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The labels are reset to zero counts and the year is blanked first, so a failed
                // read does not leave numbers from a previous file on screen.
                initCounterLabels();

                // initCom fills cImport by reference; when it fails, the error is shown and
                // Proceed stays off.
                if (!BusyObj.initCom(ref cImport, "BM2L.CDataExchangeXML"))
                {
                    PopupService.Instance.ShowError("Can't Import Data !!!",
                        "Import engine (BM2L.CDataExchangeXML) could not be initialised.");
                    setControls(false);
                    return;
                }

                // The engine is called late-bound, so a wrong method name or argument type
                // surfaces only at run time and is caught below.
                dynamic engine = cImport;
                // The same errMsg variable is passed by reference to both the validation call and
                // the year read.
                string errMsg = string.Empty;

                // ---- validate the file ----
                bool isValid = (bool)engine.ValidFileForImport(_resolvedFilePath, ref errMsg);

                // The message shown is the one the engine wrote into errMsg.
                if (!isValid)
                {
                    PopupService.Instance.ShowError("Can't Import Data !!!", errMsg);
                    setControls(false);
                    return;
                }

                // ---- financial year + closing date from the file ----
                string fySummerized = (string)engine.ReadFYFromFile(_resolvedFilePath, ref errMsg);

                // The closing date can be empty; FinancialYear then shows only the year text.
                string clsDate = (string)engine.ReadClosingDateFromFile(_resolvedFilePath);

                // With a closing date, the year text is followed by two spaces and a bracketed
                // note naming that date.
                FinancialYear = string.IsNullOrWhiteSpace(clsDate)
                    ? fySummerized
                    : fySummerized + "  (Import Masters Closing Balances upto : " + clsDate + ")";

                // ---- record counts — prefer engine API, fall back to XML parsing ----
                _vchCounts = readCountsFromEngine(engine, isVoucher: true);
                _mastCounts = readCountsFromEngine(engine, isVoucher: false);

                // A null result means the engine call failed or returned nothing. Only the missing
                // side is parsed from XML; an engine result that is present but empty is kept as
                // is.
                if (_vchCounts == null || _mastCounts == null)
                {
                    var doc = new XmlDocument();
                    // A null resolver stops the XML loader from fetching external DTDs or entities
                    // referenced by the file.
                    doc.XmlResolver = null;
                    doc.Load(_resolvedFilePath);
                    // The file is loaded once and shared by both fallback parses.
                    if (_vchCounts == null)
                        _vchCounts = readCounts(doc, "//VchsSummary/VchDet", "VchType", "NoOfVch");
                    if (_mastCounts == null)
                        _mastCounts = readCounts(doc, "//MastersSummary/MastersDet", "MasterType", "NoOfMasters");
                }

                // Counts are applied only after both dictionaries are non-null, so a single run
                // never mixes fresh voucher counts with stale master counts.
                applyVoucherCounts(_vchCounts);
                applyMasterCounts(_mastCounts);

                // Enable Proceed
                setControls(true);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Can't Import Data !!!",
                    $"Could not read the import file ({ex.Message}).");
                // Any exception from the engine or the XML load shows its message and keeps
                // Proceed off.
                setControls(false);
            }
            finally
            {
                // The release is by reference, so it also runs when initCom failed and cImport may
                // still be null.
                BusyObj.releaseCom(ref cImport);
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>Parses voucher/master summary counts from the export XML fallback.</summary>
        private Dictionary<int, long> readCounts(XmlDocument doc, string xpath,
            string typeTag, string ctrTag)
        {
            // Always returns a dictionary, never null, so callers can use it directly.
            var dict = new Dictionary<int, long>();

            XmlNodeList nodes = doc.SelectNodes(xpath);
            if (nodes == null)
                return dict;

            foreach (XmlNode node in nodes)
            {
                // The indexer returns the first child element with that tag; nodes without a type
                // element are skipped.
                XmlNode typeNode = node[typeTag];
                if (typeNode == null) continue;

                // Example: a node whose type element holds "5" and whose count element holds "42"
                // gives dict[5] = 42.
                if (int.TryParse(typeNode.InnerText.Trim(), out int typeCode))
                {
                    // A missing or non-numeric count leaves cnt at 0, so the type is still
                    // recorded with a zero count.
                    long.TryParse(node[ctrTag]?.InnerText.Trim(), out long cnt);
                    // Indexer assignment means a repeated type code keeps the count from the last
                    // node.
                    dict[typeCode] = cnt;
                }
            }
            return dict;
        }

        /// <summary>
        /// Calls BM2L.CDataExchangeXML ReadMastersCtrFromFileEx / ReadVchsCtrFromFileEx
        /// and parses the tab-delimited result. Returns null if the API fails or yields
        /// no data.
        /// </summary>
        private Dictionary<int, long> readCountsFromEngine(dynamic cImport, bool isVoucher)
        {
            // Any exception from the late-bound call or parsing yields null, which triggers the
            // XML fallback in showSummary.
            try
            {
                string errMsg = string.Empty;
                string raw = isVoucher
                    ? (string)cImport.ReadVchsCtrFromFileEx(_resolvedFilePath, ref errMsg)
                    : (string)cImport.ReadMastersCtrFromFileEx(_resolvedFilePath, ref errMsg);

                // An empty or null string is also treated as "no data" and sends the caller to the
                // XML fallback.
                if (string.IsNullOrEmpty(raw))
                    return null;

                var dict = new Dictionary<int, long>();
                // Example: "2\t15\r\n6\t40" splits into two lines and gives {2: 15, 6: 40}; the
                // trailing "\r" is removed by Trim on the count field.
                foreach (string line in raw.Split('\n'))
                {
                    // Blank lines are skipped, and lines with fewer than two tab-separated fields
                    // are skipped below.
                    if (line.Length == 0) continue;
                    string[] parts = line.Split('\t');
                    if (parts.Length < 2) continue;
                    if (!int.TryParse(parts[0].Trim(), out int typeCode)) continue;
                    // An unparsable count becomes 0 but still records the type; a repeated type
                    // keeps the last value.
                    long.TryParse(parts[1].Trim(), out long cnt);
                    dict[typeCode] = cnt;
                }
                // A non-empty reply with no usable lines returns an empty dictionary, not null, so
                // no XML fallback happens and all counts show 0.
                return dict;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Applying empty dictionaries sets every label to its name followed by " : 0".
        /// </summary>
        private void initCounterLabels()
        {
            var empty = new Dictionary<int, long>();
            applyVoucherCounts(empty);
            applyMasterCounts(empty);
            FinancialYear = string.Empty;
        }

        // ---- label/count helpers ---------------------------------------

        /// <summary>Engine short name (or fallback) for a voucher type.</summary>
        private static string vchLabel(int vchType, string fallback)
        {
            try
            {
                // The name comes from a late-bound call on BusyObj.os; a blank result or any
                // exception falls back to the given text.
                string name = (string)((dynamic)BusyObj.os).VchType2ShortName(vchType, Type.Missing, false);
                // The engine name is trimmed, so padded names display without extra spaces.
                return string.IsNullOrWhiteSpace(name) ? fallback : name.Trim();
            }
            catch { return fallback; }
        }

        /// <summary>
        /// The MCGRP_MAST type gets a fixed label before any engine call; every other type goes to
        /// the engine.
        /// </summary>
        private static string mastLabel(short mastType, string fallback)
        {
            // Master type 10 always shows "MC Grp.", others come from the engine
            if (mastType == MasterConstants.MCGRP_MAST) return "MC Grp.";
            try
            {
                // Blank names or failed calls fall back to the caller's text, as in vchLabel.
                string name = (string)((dynamic)BusyObj.os).MasterType2Name(mastType);
                return string.IsNullOrWhiteSpace(name) ? fallback : name.Trim();
            }
            catch { return fallback; }
        }

        /// <summary>
        /// A type missing from counts leaves c at 0, e.g. an empty dictionary gives "Sale : 0" when
        /// the engine returns no name.
        /// </summary>
        private static string fmtVch(string fallback, Dictionary<int, long> counts, int type)
        {
            counts.TryGetValue(type, out long c);
            // The engine is queried once per label on each apply, so a summary refresh makes one
            // engine call per type.
            return vchLabel(type, fallback) + " : " + c;
        }

        /// <summary>
        /// The short type converts to int for the dictionary lookup, so master counts keyed by int
        /// are found.
        /// </summary>
        private static string fmtMast(string fallback, Dictionary<int, long> counts, short type)
        {
            counts.TryGetValue(type, out long c);
            return mastLabel(type, fallback) + " : " + c;
        }

        // ---- apply counts to VMs ---------------------------------------

        private void applyVoucherCounts(Dictionary<int, long> c)
        {
            // Each property pairs a fallback label with its type code; the engine's name replaces
            // the fallback when available, so displayed labels can differ from those set in
            // initializeDefaults.
            SaleOrder = fmtVch("Sale Order", c, 12);
            PurcOrder = fmtVch("Purc. Order", c, 13);
            Sale = fmtVch("Sale", c, 9);
            SaleReturn = fmtVch("Sale Return", c, 3);
            Purchase = fmtVch("Purchase", c, 2);
            PurchaseReturn = fmtVch("Purchase Return", c, 10);
            StockTransfer = fmtVch("Stock Transfer", c, 5);
            Production = fmtVch("Production", c, 6);
            Unassemble = fmtVch("Unassemble", c, 7);
            StockJournal = fmtVch("Stock Journal", c, 8);
            MaterialIssue = fmtVch("Material Issue", c, 11);
            MaterialReceipt = fmtVch("Material Receipt", c, 4);
            FormsIssued = fmtVch("Forms Issued", c, 22);
            FormsReceived = fmtVch("Forms Received", c, 21);
            Payment = fmtVch("Payment", c, 19);
            Receipt = fmtVch("Receipt", c, 14);
            Journal = fmtVch("Journal", c, 16);
            Contra = fmtVch("Contra", c, 15);
            DebitNote = fmtVch("Debit Note", c, 17);
            CreditNote = fmtVch("Credit Note", c, 18);
            SalesQuotation = fmtVch("Sales Quotation", c, 26);
            PurchaseQuotation = fmtVch("Purchase Quotation", c, 27);
            PurchaseIndent = fmtVch("Purchase Indent", c, 31);
            CallReceipt = fmtVch("Call Receipt", c, 29);
            CallAllocation = fmtVch("Call Allocation", c, 30);
            CallReport = fmtVch("Call Report", c, 32);
        }

        private void applyMasterCounts(Dictionary<int, long> c)
        {
            // Same pattern as applyVoucherCounts, using master type codes and mastLabel.
            Account = fmtMast("Account", c, 2);
            CostCenter = fmtMast("Cost Center", c, 4);
            Item = fmtMast("Item", c, 6);
            MaterialCenter = fmtMast("Warehouse", c, 11);
            AccGrp = fmtMast("Account Group", c, 1);
            CCGrp = fmtMast("CC Grp.", c, 3);
            ItemGrp = fmtMast("Item Group", c, 5);
            MCGrp = fmtMast("Warehouse Group", c, 10);
            Salesman = fmtMast("Salesman", c, 19);
            Author = fmtMast("Author", c, 20);
            TaxCategory = fmtMast("Tax Category", c, 25);
            MarkUpStructure = fmtMast("Mark Up Structure", c, 31);
            EmployeeGroup = fmtMast("Employee Group", c, 28);
            Contact = fmtMast("Contact", c, 36);
            Unit = fmtMast("Unit", c, 8);
            UnitConv = fmtMast("Unit Conv.", c, 16);
            BOM = fmtMast("BOM", c, 15);
            STForm = fmtMast("ST Form", c, 12);
            SaleType = fmtMast("Sale Type", c, 13);
            PurcType = fmtMast("Purc. Type", c, 14);
            StdNarr = fmtMast("Std. Narr.", c, 18);
            BillSundry = fmtMast("Bill Sundry", c, 9);
            TDSCategory = fmtMast("TDS Category", c, 22);
            Currency = fmtMast("Currency", c, 7);
            DiscStructure = fmtMast("Disc. Structure", c, 30);
            Employee = fmtMast("Employee", c, 27);
            SalaryComponent = fmtMast("Salary Component", c, 29);
            ContactGroup = fmtMast("Contact Group", c, 34);
        }

        /// <summary>
        /// Repeats the command's CanExecute check, so a direct call without a read summary does
        /// nothing.
        /// </summary>
        private void executeProceed()
        {
            if (!IsSummaryEnabled) return;
            showSelectDataScreen();
        }

        /// <summary>
        /// The summary screen receives the resolved path and the same count dictionaries read by
        /// showSummary.
        /// </summary>
        private void showSelectDataScreen()
        {
            // Navigate to the summary screen; returning calls onSummaryReturn()
            var summaryVm = new ShowExImpSummaryViewModel();
            summaryVm.SetData(_resolvedFilePath, _vchCounts, _mastCounts);
            // The shared view model is assigned before the view is constructed and navigated to.
            FrmShowExImpSummary.SharedViewModel = summaryVm;

            var summaryView = new FrmShowExImpSummary();
            NavigationService.Instance.NavigateToAndOnReturn(
                summaryView, onSummaryReturn);
        }

        /// <summary>
        /// Runs when navigation comes back from the summary screen.
        /// </summary>
        private void onSummaryReturn()
        {
            // Cleanup runs first, so the extracted file is removed even if the log call below
            // fails.
            cleanupExtractedFile();

            // The log call is late-bound on BusyObj.os and any failure is ignored, so the return
            // flow always completes.
            try
            {
                ((dynamic)BusyObj.os).SaveDataImportExportUserLog(
                    "M10-11-03-02", "", 1, "Import Data (XML)");
            }
            catch { }

            // Proceed is disabled, so another import needs Ok to read the file again.
            setControls(false);
        }

        /// <summary>
        /// Deletes only the .DAT that was extracted from a zip; any other entries extracted from
        /// the same archive stay on disk.
        /// </summary>
        private void cleanupExtractedFile()
        {
            // For a .DAT chosen directly the flag is false, so the user's own file is never
            // deleted here.
            if (!_fileConverted) return;
            if (string.IsNullOrWhiteSpace(_resolvedFilePath)) return;
            try
            {
                // Deletion errors are swallowed; the flag is still reset afterwards.
                if (File.Exists(_resolvedFilePath))
                    File.Delete(_resolvedFilePath);
            }
            catch { }

            // Resetting the flag makes a second call do nothing until a zip is extracted again.
            _fileConverted = false;
        }
    }
}
