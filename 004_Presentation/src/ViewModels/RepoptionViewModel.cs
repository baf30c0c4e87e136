/*
 * Runs a print-options form for vouchers (one or several), report output and barcode labels,
 * building a PrintingSectionViewModel whose action commands call back into this class.
 * Constructors record the report id, voucher code and series config, then build the top menu, the
 * section and any email/SMS layout in that order. Each voucher action validates, checks
 * permission, saves a STANDARD config if missing, and makes a PDF from the report delegate, a bulk
 * merge or the single-voucher pipeline before opening the matching view. Bulk mode swaps _vchCode
 * per voucher and restores it; the barcode path multiplies shared label quantities in place and
 * restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Printing.DTOs;
using Controller.Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.DTOs;
using Domain.Enums;
using Domain.Users.Policies;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Presentation.Views.Barcode_Printing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Presentation.ViewModels.Barcode_Printing;
using Window = System.Windows.Window;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Presentation.ViewModels
{
    public partial class RepoptionViewModel : ViewModelBase
    {
        // Report ids (PRID) this form branches on.
        private const int RepSale = 1;
        private const int RepPurchase = 2;
        private const int RepReceipt = 3;
        private const int RepDebitNote = 4;
        private const int RepCreditNote = 5;
        private const int RepPayment = 12;
        private const int RepTaxInvoice = 13;
        /// <summary>
        /// Inventory vouchers keep this id through the constructor, read their own single-field
        /// print options from the series config instead of the per-format arrays, and skip the
        /// STANDARD-config save before every action.
        /// </summary>
        private const int RepInventoryVoucher = 50;

        // Barcode type "Item Only".
        private const int BarcodeTypeItemOnly = 1;

        private readonly RepoptionMode mode;
        private readonly RepoptionSection section;
        /// <summary>
        /// Starts as the caller's report id, but for a voucher the constructor may replace it with
        /// the id derived from the voucher type; being readonly, it is fixed once construction
        /// ends, and every later branch (titles, configs, permissions, copy titles) reads this
        /// final value.
        /// </summary>
        private readonly int _repId;
        /// <summary>
        /// Voucher type read from the voucher header in the constructor; it stays 0 when no voucher
        /// code is passed. It decides whether Excel export is offered (accounting types get none)
        /// and supplies the heading text in saveStdConfig for FA vouchers.
        /// </summary>
        private int _vchtype;
        /// <summary>
        /// Not readonly because getBulkMergedPdfPath points it at each bulk voucher in turn and
        /// puts the first one back afterwards; every PDF and Excel request, the invoice subject
        /// lookup and the printed flag all read the voucher code from here.
        /// </summary>
        private long _vchCode;

        /// <summary>
        /// Read-only view of the named-format slot, already clamped by the voucher constructor to 1
        /// or more.
        /// </summary>
        public int DocFormatSlot
        {
            get { return _docFormatSlot; }
        }

        private int _customActionType;  // 0=none, 64=Print, 11=Preview, 62=Email, 63=SMS

        /// <summary>
        /// Passed as the account code argument to the email view opened by doActualEmail.
        /// </summary>
        public int _singleAccCode;
        /// <summary>
        /// A non-null delegate marks report mode: actions then take their PDF from it, check report
        /// permissions, skip the STANDARD-config save, and repeat the PDF's pages for extra copies
        /// instead of relying on voucher copy generation.
        /// </summary>
        private Func<string> _reportPdfGenerator;
        private Action<string> _reportExcelGenerator;
        private Action<string> _reportCsvGenerator;
        /// <summary>
        /// May be null; handed as is to the export view by executeReportExport together with the
        /// Excel and CSV callbacks.
        /// </summary>
        private Action<string, int, int> _reportGoogleSheetGenerator;
        private string _reportName;
        private string titleText;
        private bool _isGenerating;
        /// <summary>
        /// Set by the barcode constructor; when true, Print, Preview and Export skip
        /// validateSection and the permission checks and run the label pipeline instead.
        /// </summary>
        private bool _isBarcodePrinting;

        /// <summary>Sets IsGenerating and broadcasts the change so that the loading
        /// overlay follows the generation state.</summary>
        public bool IsGenerating
        {
            get { return _isGenerating; }
            set { SetProperty(ref _isGenerating, value); }
        }
        /// <summary>
        /// Barcode print request shared by every barcode action on this form; prepareBcPrintRequest
        /// overwrites its item lists, output path, printer, DPI, copies, skip count, price category
        /// and format on each run.
        /// </summary>
        private BCPrintRequestDTO _bcPrintRequest;
        /// <summary>
        /// Item master loaded the first time the Config button is used and reused for later grids
        /// until clearBarcodeMasterCaches drops it.
        /// </summary>
        private List<BCItemDetDTO> _cachedFullItemList;
        /// <summary>
        /// Raised before generation with an expected duration (20 seconds for voucher and barcode
        /// print, 8 for preview, export, email and SMS) so the view can run a progress bar;
        /// CompleteProgressRequested ends it on success, on failure and on the zero-item exit.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// Fires when the user clicks Print but the selected printer driver is not
        /// ready. The view subscribes and moves focus to the printer driver dropdown.
        /// </summary>
        public event Action<PrintingSectionViewModel> FocusPrinterDriverRequested;
        /// <summary>
        /// Created on first read of CalibratePrinterCommand and reused, so every binding sees the
        /// same command instance.
        /// </summary>
        private ICommand _calibratePrinterCommand;
        private List<long> _bulkVchCodes;  // null/empty for single; ≥2 for bulk mode

        // VchConfigDTO of the voucher's series. Loaded in the main ctor when vchCode != 0.
        // Null when there is no vchCode (report mode), no config row, or when the
        // config cannot be loaded.
        private VchConfigDTO _vchConfigDTO;
        /// <summary>
        /// Exposes the cached series config; it is null in report and barcode modes (they pass
        /// voucher code 0) and whenever no series number was found or loading failed.
        /// </summary>
        public VchConfigDTO VchConfigDto { get { return _vchConfigDTO; } }

        /// <summary>
        /// Year all data operations on this voucher must run against. 0 (default) for the current FY.
        /// For prev-FY vouchers this is the prev FY year; PDF / Excel generation wraps its work in
        /// DbContextLifecycle.openFinancialYearScope(_prevFyYear) + BusyObj.runInFinancialYear(_prevFyYear, ...).
        /// </summary>
        private int _prevFyYear = 0;

        public bool PrintDSC { get; set; }

        /// <summary>
        /// Caller's FA flag, also handed to vchType2PRID when the constructor re-derives the report
        /// id from the voucher type.
        /// </summary>
        public bool FaVch { get; private set; }
        public bool IsInventory { get; private set; }
        private int _docFormatSlot = 1; // 1-based named-format slot; 0 reserved
        /// <summary>
        /// Shared service used for the STANDARD-format existence check, copy titles, PDF generation
        /// and the hardware printer in loadPrinterDrivers; several other methods create their own
        /// PrintingService instead.
        /// </summary>
        private PrintingService printingService = new PrintingService();
        /// <summary>
        /// Snapshot of the barcode request's original rows, filled by the barcode constructor;
        /// getBarcodePdfOutputPath puts this list back into the request before each run and
        /// restores its quantities afterwards, so repeated clicks start from the same values.
        /// </summary>
        private List<BCDataDTO> orgList = new List<BCDataDTO>();
        public string TitleText
        {
            get => titleText;
            // Also mirrors the title into the first top-menu entry; the null and count guard
            // matters because TopMenu does not exist until initializeTopMenu runs.
            set
            {
                titleText = value;
                OnPropertyChanged(nameof(TitleText));
                // Update TopMenu title as well
                if (TopMenu != null && TopMenu.Count > 0)
                {
                    TopMenu[0].TitleText = value;
                }
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Each section initializer adds exactly one section, which is why the barcode helpers,
        /// ShouldSkipPrintOptionsForm and the layout helpers read Sections[0] as the form's only
        /// section.
        /// </summary>
        public ObservableCollection<PrintingSectionViewModel> Sections { get; set; }

        public int RepId
        {
            get => _repId;
        }

        public long VchCode
        {
            get => _vchCode;
        }

        public int CustomActionType
        {
            get => _customActionType;
        }

        // Voucher / section constructor
        public RepoptionViewModel(RepoptionSection repoptionSection, int repId = 0, long vchCode = 0, int customActionType = 0, bool faVch = false, bool isInventory = false, int docFormatSlot = 1, int prevFyYear = 0)
        {
            // Fields are assigned before initializeTopMenu and initializeSections run because the
            // title, format lists and copy defaults read _repId, _vchCode, _customActionType and
            // _vchConfigDTO.
            section = repoptionSection;
            _repId = repId;
            _prevFyYear = prevFyYear;
            // A slot of 0 or below becomes 1, since slot 0 is the STANDARD entry of the
            // named-format arrays; for example docFormatSlot 0 gives 1 and docFormatSlot 3 stays
            // 3.
            _docFormatSlot = docFormatSlot > 0 ? docFormatSlot : 1;
            _vchCode = vchCode;
            // With no voucher code (the report and barcode constructors pass 0) the header lookup
            // is skipped, so _vchtype stays 0 and _vchConfigDTO stays null, which makes every
            // config-driven default fall back.
            if (vchCode != 0)
            {
                IPrintRepository _repo = ServiceRegistry.Resolve<IPrintRepository>();

                // Wrap the voucher-header lookup in a scope so prev-FY vouchers resolve
                // against their own financial year.
                int resolvedVchType, faVchSeriesNumber;
                using (DbContextLifecycle.openFinancialYearScope(_prevFyYear))
                {
                    // The long voucher code is narrowed to int for the repository call; the out
                    // values give the voucher type and the series number whose config is loaded
                    // below.
                    _repo.getVchTypeAndSeriesFromVchCode((int)vchCode, out resolvedVchType, out faVchSeriesNumber);
                }
                _vchtype = resolvedVchType;

                // Payment, receipt, debit note, credit note and inventory voucher ids are kept as
                // passed; any other id, including 0, is replaced by the id vchType2PRID derives
                // from the voucher type and the FA flag.
                if (_repId != RepPayment && _repId != RepReceipt && _repId != RepDebitNote && _repId != RepCreditNote && _repId != RepInventoryVoucher)
                {
                    _repId = CommonFnc.vchType2PRID(_vchtype, faVch);
                }

                // Load the series's VchConfigDTO once; the helpers read the cached
                // _vchConfigDTO for the rest of the form's lifetime. In bulk mode all
                // vouchers share the series of vchCodes[0].
                if (faVchSeriesNumber > 0)
                {
                    // Only a positive series number has a config to load; a failed load leaves the
                    // config null so getActivePrintConfig returns its defaults and
                    // ShouldSkipPrintOptionsForm keeps the form visible.
                    try
                    {
                        VchSeriesConfigService _svc = new VchSeriesConfigService();
                        _vchConfigDTO = _svc.loadConfig(faVchSeriesNumber);
                    }
                    catch
                    {
                        _vchConfigDTO = null;
                    }
                }
            }
            _customActionType = customActionType;
            FaVch = faVch;
            IsInventory = isInventory;
            mode = repoptionSection == RepoptionSection.Accounting ? RepoptionMode.Bulk : RepoptionMode.Single;
            // Sections must exist before initializeSections adds to it and before
            // applyCustomActionMode loops over it.
            Sections = new ObservableCollection<PrintingSectionViewModel>();
            // Order matters: the top menu must exist before applyCustomActionMode retitles
            // TopMenu[0], and the section must exist before that method changes its buttons and
            // labels.
            initializeTopMenu();
            initializeSections();
            applyCustomActionMode();
            // Ensures a PDF output folder is stored before any email or SMS action needs one.
            updatefolderPath();
        }

        // Bulk mode constructor - visits each vchCode in turn using the existing single-voucher pipeline
        public RepoptionViewModel(RepoptionSection repoptionSection, int repId, List<long> vchCodes, int customActionType = 0, bool faVch = false, bool isInventory = false)
            : this(repoptionSection, repId, (vchCodes != null && vchCodes.Count > 0) ? vchCodes[0] : 0, customActionType, faVch, isInventory)
        {
            // Runs after the chained constructor, so the series config, report id, title and
            // section all come from the first voucher; a null list becomes empty, and IsBulkMode
            // needs at least two codes before the merge path is used.
            _bulkVchCodes = vchCodes ?? new List<long>();
        }
        // Report mode constructor
        public RepoptionViewModel(Func<string> reportPdfGenerator, Action<string> reportExcelGenerator, Action<string> reportCsvGenerator, string reportName = "Report", Action<string, int, int> reportGoogleSheetGenerator = null, int repId = 0)
            : this(RepoptionSection.Report, repId, 0, 0, false, false, 1, 0)
        {
            // The chained constructor has already built the Report section while
            // _reportPdfGenerator was still null; these assignments switch the existing command
            // handlers into report mode for later clicks, since each handler tests the fields at
            // click time.
            this._reportPdfGenerator = reportPdfGenerator;
            this._reportExcelGenerator = reportExcelGenerator;
            this._reportCsvGenerator = reportCsvGenerator;
            this._reportGoogleSheetGenerator = reportGoogleSheetGenerator;
            this._reportName = reportName;
            updatefolderPath();
        }

        /// <summary>
        /// Listing constructor: no Excel, CSV or Google Sheets callbacks are stored, so the export
        /// view opened from this form receives null for all three.
        /// </summary>
        public RepoptionViewModel(Func<string> reportPdfGenerator, string reportName, bool isListingMode)
            : this(RepoptionSection.Report, 0, 0, 0, false, false, 1, 0)
        {
            updatefolderPath();
            this._reportPdfGenerator = reportPdfGenerator;
            this._reportName = reportName;

            // For listing pages (like Stock Statement), override some defaults
            if (isListingMode)
            {
                // Setting TitleText here also retitles the top menu built by the chained
                // constructor.
                TitleText = "Printing Options";

                // Configure the section for listing page
                foreach (var section in Sections)
                {
                    section.ShowPrintButton = true;
                    section.ShowPreviewButton = true;
                    section.ShowExportButton = true;
                    section.ShowEmailButton = true;  // Enable email button
                    section.ShowSMSButton = false;
                    section.ShowPrintingOptionsCaption = false;
                }
            }
        }

        /// <summary>
        /// The chained call builds the barcode section and loads drivers and formats before master
        /// mode or the request are known, so the layout helpers below adjust that section
        /// afterwards.
        /// </summary>
        public RepoptionViewModel(BCPrintRequestDTO bcPrintRequest, bool masterMode = false)
            : this(RepoptionSection.Barcode, 0, 0, 0, false, false, 1, 0)
        {
            _isBarcodePrinting = true;
            orgList = new List<BCDataDTO>();
            _masterModeForBCPrinting = masterMode;
            // A null request is replaced with an empty one so the later barcode steps can read and
            // write its properties without null checks.
            _bcPrintRequest = bcPrintRequest ?? new BCPrintRequestDTO();
            // Copies the request's rows into orgList so getBarcodePdfOutputPath can reset the
            // request to them and restore the per-row quantities that prepareBcPrintRequest
            // multiplies.
            if (_bcPrintRequest.BCDataDtoList != null)
            {
                foreach (BCDataDTO bcDataDto in _bcPrintRequest.BCDataDtoList)
                {
                    orgList.Add(bcDataDto);
                }
            }
            // Apply per-mode visibility (which controls are visible) and, for voucher
            // printing, the voucher's format.
            if (_masterModeForBCPrinting)
            {
                applyMasterModeBarcodeLayout();
            }
            else
            {
                applyVoucherModeBarcodeLayout();
            }
            updatefolderPath();
        }

        private void applyVoucherModeBarcodeLayout()
        {
            try
            {
                var section = Sections != null && Sections.Count > 0 ? Sections[0] : null;
                if (section == null) return;

                // Show Price Category follows the price-list feature flag.
                section.ShowPriceCategoryInLegacy = CompSettings.MultiplePriceList;

                // The format dropdown is hidden and the format is prefilled from the
                // voucher's print request when present.
                section.ShowBarcodeFormatField = false;
                // Assigning BarcodeFormat raises PropertyChanged, so the handler from
                // initializeBarcodeSection also preselects that format's printer driver; a blank
                // voucher format leaves the section's format and driver unchanged.
                string voucherFormat = _bcPrintRequest?.FormatName;
                if (!string.IsNullOrWhiteSpace(voucherFormat))
                {
                    section.BarcodeFormat = voucherFormat;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.applyVoucherModeBarcodeLayout", $"error : {ex.Message}", ex);
            }
        }

        private void applyMasterModeBarcodeLayout()
        {
            try
            {
                var section = Sections != null && Sections.Count > 0 ? Sections[0] : null;
                if (section == null) return;

                // Master mode: hide fields that only make sense for voucher printing.
                section.ShowBarcodeFields = false;
                section.ShowDriversAndCopies = false;
                section.ShowBarcodeFormatField = false;
                section.ShowMasterModeBarcodeLayout = true;

                // Configure the inline ItemRange options + Config button.
                configureMasterModeSection(section);

                // Default the format to the first available one.
                if (string.IsNullOrWhiteSpace(section.BarcodeFormat) && section.BarcodeFormatList != null && section.BarcodeFormatList.Count > 0)
                {
                    // Picking the first format also fires the driver preselection for it; with an
                    // empty list the format stays blank and validateBarcodeFormatForPrint will
                    // refuse to print until one is chosen.
                    section.BarcodeFormat = section.BarcodeFormatList[0];
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.applyMasterModeBarcodeLayout", $"error : {ex.Message}", ex);
            }
        }

        // Flags the master-mode flow so the barcode pipeline builds ItemList from the
        // configured selection instead of BCDataDtoList.
        private bool _masterModeForBCPrinting;

        /// <summary>
        /// True only after the barcode constructor was called with masterMode;
        /// prepareBcPrintRequest then builds the item list from ItemRange, and validation demands
        /// an Item Only format.
        /// </summary>
        public bool MasterModeForBCPrinting
        {
            get { return _masterModeForBCPrinting; }
        }

        /// <summary>
        /// Returns true when the Report Options form should be skipped and the action
        /// executed directly from the calling control: a vchCode was passed, a
        /// VchConfigDTO exists for the voucher's series, and the Print Options
        /// checkbox of the current format is off.
        /// </summary>
        public bool ShouldSkipPrintOptionsForm
        {
            // The checks run in order, so report and barcode instances (no config) and any form
            // without sections keep the dialog; only a voucher with a loaded series config can
            // skip it.
            get
            {
                if (_vchConfigDTO == null) return false;     // no config → always show form
                if (_vchCode == 0) return false;             // report mode → always show form
                if (Sections == null || Sections.Count == 0) return false;

                // The decision follows the format currently selected in the first section; for
                // email and SMS actions getActivePrintConfig reads those actions' own per-format
                // arrays, and for FA and inventory vouchers the name is ignored.
                string currentFormat = Sections[0].FormatForInvoicePrinting;
                return !getActivePrintConfig(currentFormat).ShowPrintOptions;
            }
        }

        private void initializeTopMenu()
        {
            // The title depends on _repId and section, which the constructor sets beforehand;
            // applyCustomActionMode may overwrite it later for email and SMS.
            string title = getSectionTitle();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private string getSectionTitle()
        {
            // Checked first so inventory vouchers keep a fixed title; otherwise a non-report
            // section uses the report's display name, so a name X gives "X Printing", and the
            // section switch below runs only for reports or when prid2Name returns empty.
            if (_repId == RepInventoryVoucher) return "Inventory Voucher Printing Options";
            if (section != RepoptionSection.Report)
            {
                var repname = CommonFnc.prid2Name(_repId);
                if (!string.IsNullOrEmpty(repname)) return $"{repname} Printing";
            }
            switch (section)
            {
                case RepoptionSection.Sale:
                    return "Sales Printing Options";
                case RepoptionSection.Quotation:
                    return "Quotation, Order, Returns Printing Options";
                case RepoptionSection.Payment:
                    return "Payment & Receipt Printing Options";
                case RepoptionSection.DebitCredit:
                    return "Debit & Credit Note Printing Options";
                case RepoptionSection.Accounting:
                    return "Accounting Printing Options";
                case RepoptionSection.Report:
                    return "Report Printing Options";
                case RepoptionSection.Barcode:
                    return "Barcode Printing Options";
                default:
                    return "Printing Options";
            }
        }

        /// <summary>
        /// Only the email and SMS actions change the layout; print and preview custom actions keep
        /// what the section initializers built. Both branches hide the drivers and copies area,
        /// which also turns off the copy checks in validateSection.
        /// </summary>
        private void applyCustomActionMode()
        {
            // CustomActionType: 0=none, 64=Print, 11=Preview, 62=Email, 63=SMS
            if (_customActionType == (int)RecordSection.EmailSetting)
            {
                TopMenu[0].TitleText = "Send Email";
                foreach (var section in Sections)
                {
                    section.FormatLabel = "Select Format for sending Email";
                    section.ShowDriversAndCopies = false;
                    section.ShowPrintButton = false;
                    section.ShowPreviewButton = false;
                    section.ShowExportButton = false;
                    section.ShowEmailButton = true;
                    section.ShowSMSButton = false;
                    section.ShowDrivers = false;
                }
            }
            else if (_customActionType == (int)RecordSection.SmsSetting)
            {
                TopMenu[0].TitleText = "Send SMS";
                foreach (var section in Sections)
                {
                    section.FormatLabel = "Select Format for sending SMS";
                    section.ShowDriversAndCopies = false;
                    section.ShowPrintButton = false;
                    section.ShowPreviewButton = false;
                    section.ShowExportButton = false;
                    section.ShowEmailButton = false;
                    section.ShowSMSButton = true;
                    section.ShowDrivers = false;
                }
            }
        }

        private void initializeSections()
        {
            // Each case adds exactly one section; a section value with no case leaves Sections
            // empty, which the Sections[0] readers guard against.
            switch (section)
            {
                case RepoptionSection.Sale:
                    initializeSalesSection();
                    break;
                case RepoptionSection.Quotation:
                    initializeQuotationSection();
                    break;
                case RepoptionSection.Payment:
                    initializePaymentSection();
                    break;
                case RepoptionSection.DebitCredit:
                    initializeDebitCreditSection();
                    break;
                case RepoptionSection.Accounting:
                    initializeAccountingSection();
                    break;
                case RepoptionSection.Report:
                    initializeReportSection();
                    break;
                case RepoptionSection.Barcode:
                    initializeBarcodeSection();
                    break;
            }
        }

        private void initializeSalesSection()
        {
            // The copy-title combo is shown, and the DSC option appears only when a certificate
            // name is configured and the digital-signature permission is granted.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "1",
                SectionTitle = "Sales",
                ShowFormatForInvoicePrinting = true,
                ShowPrintPaymentAdviceFor = false,
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = true,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                NoOfCopies = 1,
                PrintTitleForCopyNo = 0
            };

            // Each command lambda captures this section, so every handler works on the section
            // that raised it.
            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));
            sectionVm.SMSCommand = new RelayCommand(_ => executeSMSForSection(sectionVm));

            // Order matters: formats first, then the freeze step (which may replace the list and
            // the selected format), then the copies config (which reads the selected format), then
            // the drivers.
            loadInvoiceFormats(sectionVm);
            applyFreezePrintFormat(sectionVm);
            applyNoOfCopiesConfig(sectionVm);
            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        private void initializeQuotationSection()
        {
            // Same layout and setup order as the sales section; loadInvoiceFormats adds the A5 and
            // slip formats only when the report id is the sales id.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "2",
                SectionTitle = "Quotation , Order, Returns, Mat Issue & Mat Receive, Stock Transfer, Stock Journal",
                ShowFormatForInvoicePrinting = true,
                ShowPrintPaymentAdviceFor = false,
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = true,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                NoOfCopies = 1,
                PrintTitleForCopyNo = 0
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));
            sectionVm.SMSCommand = new RelayCommand(_ => executeSMSForSection(sectionVm));

            loadInvoiceFormats(sectionVm);
            applyFreezePrintFormat(sectionVm);
            applyNoOfCopiesConfig(sectionVm);
            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        private static string getPrintPaymentAdviceForLabel(int repId)
        {
            // Payment and any unlisted id share the default payment-advice label; for example
            // report id 3 gives "Show Receipt For".
            switch (repId)
            {
                case RepReceipt:
                    return "Show Receipt For";
                case RepDebitNote:
                    return "Show Debit Note For";
                case RepCreditNote:
                    return "Show Credit Note For";
                case RepPayment:
                default:
                    return "Print Payment Advice For";
            }
        }

        private void initializePaymentSection()
        {
            // No format combo here, so applyFreezePrintFormat is not called and the copies config
            // is looked up with no format name, which resolveFormatIndex maps to slot 1 whenever
            // the per-document arrays are used.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "3",
                SectionTitle = "Payment & Receipt",
                ShowFormatForInvoicePrinting = false,
                ShowPrintPaymentAdviceFor = true,
                PrintPaymentAdviceForLabel = getPrintPaymentAdviceForLabel(_repId),
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = false,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                NoOfCopies = 1
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));
            sectionVm.SMSCommand = new RelayCommand(_ => executeSMSForSection(sectionVm));

            // The advice list is filled here because validateSection rejects an empty or "Select
            // Option" choice, and the chosen text later becomes the amount type for PDF, email and
            // SMS.
            loadPaymentAdviceOptions(sectionVm);
            applyNoOfCopiesConfig(sectionVm);
            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        private void initializeDebitCreditSection()
        {
            // With no format, sort or advice field shown, validateSection checks only the report
            // id and the copies count for this section.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "4",
                SectionTitle = "Debit & Credit Note",
                ShowFormatForInvoicePrinting = false,
                ShowPrintPaymentAdviceFor = false,
                PrintPaymentAdviceForLabel = getPrintPaymentAdviceForLabel(_repId),
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = false,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                NoOfCopies = 1
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));
            sectionVm.SMSCommand = new RelayCommand(_ => executeSMSForSection(sectionVm));

            applyNoOfCopiesConfig(sectionVm);
            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        private void initializeAccountingSection()
        {
            // Only this section shows the account sort-order combo; validateSection rejects an
            // empty choice or the "Select Sort Order" placeholder before generation.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "1",
                SectionTitle = "",
                ShowFormatForInvoicePrinting = false,
                ShowPrintPaymentAdviceFor = false,
                ShowSortAccounts = true,
                ShowPrintTitleForCopyNo = false,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                NoOfCopies = 1
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));
            sectionVm.SMSCommand = new RelayCommand(_ => executeSMSForSection(sectionVm));

            // These labels are matched by substring in getSortOrderForAcc: "Debit First" gives 1,
            // "Credit First" gives 2 and "None" gives 0.
            sectionVm.SortAccountsList.Add("None");
            sectionVm.SortAccountsList.Add("Debit First");
            sectionVm.SortAccountsList.Add("Credit First");

            applyNoOfCopiesConfig(sectionVm);
            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        private void initializeReportSection()
        {
            // Export goes to executeReportExport, which hands the report's own Excel, CSV and
            // Sheets callbacks to the export view; no SMS command is wired and the SMS button is
            // hidden.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "1",
                SectionTitle = "Report",
                ShowFormatForInvoicePrinting = false,
                ShowPrintPaymentAdviceFor = false,
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = false,
                ShowDSCPrinting = !string.IsNullOrEmpty(CompSettings.DSCName) && GeneralPermissionPolicy.allowDigitalSignature()(),
                ShowSMSButton = false,
                NoOfCopies = 1
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeReportExport(sectionVm));
            sectionVm.EmailCommand = new RelayCommand(_ => executeEmailForSection(sectionVm));

            loadPrinterDrivers(sectionVm);

            Sections.Add(sectionVm);
        }

        /// <summary>
        /// Clears the barcode master-mode caches: the cached full item list and each
        /// section's configured item selection, so the next "Select Items" starts
        /// from fresh master data. Called from Back and from the close path.
        /// </summary>
        public void clearBarcodeMasterCaches()
        {
            _cachedFullItemList = null;
            if (Sections != null)
            {
                foreach (var section in Sections)
                {
                    if (section != null) section.ConfiguredSelectedItems = null;
                }
            }
        }

        public bool IsBarcodePrinting
        {
            get { return _isBarcodePrinting; }
        }

        public ICommand CalibratePrinterCommand
        {
            get
            {
                if (_calibratePrinterCommand == null)
                {
                    // CanExecute loads the barcode format from storage each time WPF re-queries
                    // it, through canExecuteCalibratePrinter.
                    _calibratePrinterCommand = new RelayCommand(_ =>
                    {
                        executeCalibratePrinter();
                    }, _ => canExecuteCalibratePrinter());
                }
                return _calibratePrinterCommand;
            }
        }

        public bool IsBulkMode
        {
            // A list with one code counts as single, so a one-item bulk call uses the plain
            // single-voucher pipeline and keeps Excel export available.
            get { return _bulkVchCodes != null && _bulkVchCodes.Count > 1; }
        }

        // ---------------------------------------------------------------------
        // Barcode sections
        // ---------------------------------------------------------------------

        private void initializeBarcodeSection()
        {
            // Only Print, Preview and Export are wired for labels; email and SMS stay hidden. The
            // skip count is held as text and parsed in prepareBcPrintRequest.
            var sectionVm = new PrintingSectionViewModel
            {
                SectionNumber = "1",
                SectionTitle = "Barcode Label Printing",
                ShowFormatForInvoicePrinting = false,
                ShowPrintPaymentAdviceFor = false,
                ShowSortAccounts = false,
                ShowPrintTitleForCopyNo = false,
                ShowDSCPrinting = false,
                ShowBarcodeFields = true,
                ShowDriversAndCopies = true,
                ShowMasterModeBarcodeLayout = false,
                ShowEmailButton = false,
                ShowSMSButton = false,
                // NoOfLabelsToSkip = label positions to skip on the sheet before printing;
                // NoOfCopies = how many times each item's label is repeated.
                NoOfLabelsToSkip = "0",
                PriceCategory = "",
                NoOfCopies = 1
            };

            sectionVm.PrintCommand = new RelayCommand(_ => executePrintForSection(sectionVm));
            sectionVm.PreviewCommand = new RelayCommand(_ => executePreviewForSection(sectionVm));
            sectionVm.ExportCommand = new RelayCommand(_ => executeExportForSection(sectionVm));

            // When the user picks a barcode format, pre-select the printer driver
            // configured for that format. The user can still override it afterwards.
            sectionVm.PropertyChanged += (s, e) =>
            {
                // Driver preselection runs on every format change, including the ones the layout
                // helpers make right after construction, so it can replace the driver
                // loadPrinterDrivers picked.
                if (e.PropertyName == nameof(PrintingSectionViewModel.BarcodeFormat))
                {
                    applyFormatPrinterDriver(sectionVm);
                }
            };

            // Only the list of formats is filled here; no format is selected until a layout helper
            // or the user picks one, which then triggers the driver preselection above.
            loadPrinterDrivers(sectionVm);
            loadBarcodeFormats(sectionVm);

            Sections.Add(sectionVm);
        }

        /// <summary>
        /// Pre-selects the printer driver in section.PrinterDriver based on the chosen barcode
        /// format's PaperConfig.PrinterDriver. Falls back to the hardware config's winDrvName /
        /// Windows default printer when the format didn't pin a specific driver.
        /// </summary>
        private void applyFormatPrinterDriver(PrintingSectionViewModel section)
        {
            try
            {
                // Does nothing without a section or a format name, so clearing the format keeps
                // the current driver.
                if (section == null) return;
                string formatName = section.BarcodeFormat;
                if (string.IsNullOrWhiteSpace(formatName)) return;

                BarCodeService svc = new BarCodeService();
                // A missing format or a format without paper config yields null here and falls
                // through to the default-printer branch.
                BCPaperConfigDTO paperConfig = svc.loadFormat(formatName)?.PaperConfig;
                string formatDriver = paperConfig?.PrinterDriver;

                // The format's own driver wins only when the format enables its printer setting
                // and names a driver; the name is used as stored, without checking the installed
                // list.
                if (paperConfig != null && paperConfig.SetPrinterConfig && !string.IsNullOrWhiteSpace(formatDriver))
                {
                    section.PrinterDriver = formatDriver;
                    return;
                }

                // Otherwise the hardware-config driver or the Windows default is used, which may
                // be an empty string when neither is known.
                section.PrinterDriver = getDefaultPrinterName();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.applyFormatPrinterDriver", $"error : {ex.Message}", ex);
            }
        }

        private string getDefaultPrinterName()
        {
            // The hardware config's driver name comes first; when it is blank, a fresh
            // PrinterSettings gives the Windows default printer. Any exception is logged and
            // yields an empty name rather than reaching the caller.
            try
            {
                PrintingService pSvc = new PrintingService();
                string fromConfig = pSvc.getHardwareConfig()?.winDrvName;
                if (!string.IsNullOrWhiteSpace(fromConfig)) return fromConfig;
                return new System.Drawing.Printing.PrinterSettings().PrinterName ?? string.Empty;
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.getDefaultPrinterName", $"error : {ex.Message}", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Master-mode barcode printing configuration. Populates the inline ItemRange options
        /// (All Items / Group of Items / One Item / Selected Items) and wires the Config button
        /// to open FrmBCGrid against a cached full item list.
        /// </summary>
        private void configureMasterModeSection(PrintingSectionViewModel sectionVm)
        {
            try
            {
                // Clearing first keeps the four range options from repeating if the section is
                // configured again.
                sectionVm.ItemRangeList.Clear();
                sectionVm.ItemRangeList.Add("All Items");
                sectionVm.ItemRangeList.Add("Group of Items");
                sectionVm.ItemRangeList.Add("One Item");
                sectionVm.ItemRangeList.Add("Selected Items");
                // "All Items" is the starting range, so master mode prints the whole item master
                // until the user picks another range.
                sectionVm.ItemRange = "All Items";
                sectionVm.ShowPriceCategoryInMaster = CompSettings.MultiplePriceList;

                // Config button: build (or reuse) the full item list and open FrmBCGrid;
                // the picked items are stored on the section when the grid closes.
                sectionVm.ConfigureCommand = new RelayCommand(_ =>
                {
                    try
                    {
                        // The item master is fetched once per form and reused; a null service
                        // result is stored as an empty list, so later clicks do not fetch it
                        // again.
                        if (_cachedFullItemList == null)
                        {
                            BarCodeService cachingSvc = new BarCodeService();
                            _cachedFullItemList = cachingSvc.getItemList() ?? new List<BCItemDetDTO>();
                        }
                        List<BCItemDetDTO> liveItemList = _cachedFullItemList;
                        // With no items the grid is not opened and the user is told why.
                        if (liveItemList.Count == 0)
                        {
                            PopupService.Instance.ShowError("No Items", "There are no items in the Item Master to select from.");
                            return;
                        }
                        // Pass the section's current picks as the pre-selection seed.
                        FrmBCGrid grid = new FrmBCGrid(liveItemList, 1, sectionVm.ConfiguredSelectedItems);
                        var vmRef = grid.ViewModel;
                        System.EventHandler closeHandler = null;
                        // The handler removes itself on the first close, so each grid updates the
                        // section once and reopening the grid does not stack handlers.
                        closeHandler = (s, e) =>
                        {
                            vmRef.CloseRequested -= closeHandler;
                            // Only a confirmed entry with a result replaces the selection;
                            // cancelling keeps the previous picks. Copying into a new list keeps
                            // the section's picks separate from the grid's own list.
                            if (vmRef.EntryDone && vmRef.ModifiedItemDet != null)
                            {
                                // Keep a snapshot of the picked selection on the section.
                                sectionVm.ConfiguredSelectedItems = new List<BCItemDetDTO>(vmRef.ModifiedItemDet);
                            }
                        };
                        vmRef.CloseRequested += closeHandler;
                        NavigationService.Instance.NavigateTo(grid);
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("RepoptionViewModel.ConfigureCommand", $"error : {ex.Message}", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.configureMasterModeSection", $"error : {ex.Message}", ex);
            }
        }

        private void loadBarcodeFormats(PrintingSectionViewModel sectionVm)
        {
            // The list is cleared before filling; a null result leaves it empty and any exception
            // is logged, so the form still opens with no formats.
            try
            {
                var svc = new Controller.Printing.Barcode_Printing.Services.BarCodeService();
                var names = svc.getAllFormatNames();
                sectionVm.BarcodeFormatList.Clear();
                if (names != null)
                {
                    foreach (var n in names) sectionVm.BarcodeFormatList.Add(n);
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.loadBarcodeFormats", $"error : {ex.Message}", ex);
            }
        }

        private void loadInvoiceFormats(PrintingSectionViewModel section)
        {
            // Always populate the STANDARD baseline so the Format combo is never empty.
            // Sales additionally offers the A5 and slip variants.
            section.FormatForInvoicePrintingList.Add("STANDARD");
            // STANDARD is both the first entry and the initial choice; applyFreezePrintFormat may
            // replace the choice, and when frozen, the whole list.
            section.FormatForInvoicePrinting = "STANDARD";
            // Only the sales report id gets the extra layouts; the slip names contain "3 inch" or
            // "4 inch", which the print and preview steps test to choose narrow-column output.
            if (_repId == RepSale)
            {
                section.FormatForInvoicePrintingList.Add("A5 (Half Page)");
                section.FormatForInvoicePrintingList.Add("Slip 3 inch (GST)");
                section.FormatForInvoicePrintingList.Add("Slip 4 inch (GST)");
            }
        }

        /// <summary>
        /// Local DTO holding the per-feature printing config fields read from a VchConfigDTO
        /// (ShowPrintOptions checkbox + SpecifyNoOfCopies + NoOfCopies +
        /// CanChangeNoOfCopies + frozen format name and flag).
        /// </summary>
        private struct ActivePrintConfig
        {
            public bool ShowPrintOptions;
            public bool SpecifyNoOfCopies;
            public int NoOfCopies;
            public bool CanChangeNoOfCopies;
            public string FrozenFormatName;
            public bool IsFormatFrozen;
        }

        /// <summary>
        /// Resolves the slot index (0=STANDARD, 1+=named formats) for a given format
        /// display name against the array. Returns 1 (the first custom slot) when the
        /// name doesn't match any entry.
        /// </summary>
        private static int resolveFormatIndex(string[] names, string formatName)
        {
            // A null names array or a blank format both fall back to slot 1, never slot 0.
            if (names == null) return 1;
            if (string.IsNullOrWhiteSpace(formatName)) return 1;
            // The search starts at 1 so slot 0 (STANDARD) is never matched and comparison ignores
            // case. Example: names [STANDARD, A, B] with "b" gives 2; "STANDARD" or "C" gives 1.
            for (int i = 1; i < names.Length; i++)
            {
                if (string.Equals(names[i], formatName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return 1;
        }

        /// <summary>Safe indexed read for a bool named-slot array.</summary>
        private static bool readDocBool(bool[] arr, int idx, bool fallback)
        {
            // A null array or an out-of-range index returns the fallback instead of throwing; for
            // example index 4 on a three-element array returns the fallback. The int and string
            // readers below follow the same rule.
            return (arr != null && idx >= 0 && idx < arr.Length) ? arr[idx] : fallback;
        }

        /// <summary>Safe indexed read for an int named-slot array.</summary>
        private static int readDocInt(int[] arr, int idx, int fallback)
        {
            return (arr != null && idx >= 0 && idx < arr.Length) ? arr[idx] : fallback;
        }

        /// <summary>Safe indexed read for a string named-slot array (index 0 = STANDARD).</summary>
        private static string readDocStr(string[] arr, int idx, string fallback)
        {
            return (arr != null && idx >= 0 && idx < arr.Length) ? arr[idx] : fallback;
        }

        /// <summary>
        /// Single source of truth for resolving per-voucher print-dialog state.
        ///  - Email / SMS custom actions read their own per-format arrays and freeze flag.
        ///  - FA vouchers and inventory vouchers read their form-specific scalars.
        ///  - All other vouchers read the per-named-format document arrays, resolving
        ///    formatName against the names array (no match falls back to slot 1).
        /// </summary>
        private ActivePrintConfig getActivePrintConfig(string formatName)
        {
            // These defaults are what every caller sees with no series config: show the dialog,
            // one copy, copies editable, nothing frozen.
            var result = new ActivePrintConfig
            {
                ShowPrintOptions      = true,
                SpecifyNoOfCopies     = false,
                NoOfCopies            = 1,
                CanChangeNoOfCopies   = true,
                FrozenFormatName      = null,
                IsFormatFrozen        = false
            };
            if (_vchConfigDTO == null) return result;

            // Email / SMS paths use their own freeze + name + showPrintOptions tuple.
            if (_customActionType == (int)RecordSection.EmailSetting)
            {
                // Email and SMS branches return early, so their copy fields stay at the defaults
                // and only ShowPrintOptions, the freeze flag and the slot name come from config.
                int idxE = resolveFormatIndex(_vchConfigDTO.EmailFormatName, formatName);
                result.ShowPrintOptions = readDocBool(_vchConfigDTO.ShowPrintOptionsForEmail, idxE, true);
                result.IsFormatFrozen = _vchConfigDTO.FreezeEmailFormat;
                result.FrozenFormatName = readDocStr(_vchConfigDTO.EmailFormatName, idxE, null);
                return result;
            }
            if (_customActionType == (int)RecordSection.SmsSetting)
            {
                int idxS = resolveFormatIndex(_vchConfigDTO.SmsFormatName, formatName);
                result.ShowPrintOptions = readDocBool(_vchConfigDTO.ShowPrintOptionsForSms, idxS, true);
                result.IsFormatFrozen = _vchConfigDTO.FreezeSmsFormat;
                result.FrozenFormatName = readDocStr(_vchConfigDTO.SmsFormatName, idxS, null);
                return result;
            }

            // FA and inventory vouchers use single form-wide fields, so the format name passed in
            // is ignored on these two branches.
            if (CommonFnc.checkFaVchByRepId(_repId))
            {
                result.ShowPrintOptions = _vchConfigDTO.ShowPrintOptionsForFaVch;
                result.SpecifyNoOfCopies = _vchConfigDTO.SpecifyNoOfCopyForFaVch;
                result.NoOfCopies = _vchConfigDTO.NoOfCopyForFaVch;
                // Editability comes from config only when copies are specified; for example
                // SpecifyNoOfCopyForFaVch false gives CanChangeNoOfCopies true whatever the stored
                // flag says.
                result.CanChangeNoOfCopies = result.SpecifyNoOfCopies ? _vchConfigDTO.CanChangeNoOfCopyForFaVch : true;
                result.IsFormatFrozen = _vchConfigDTO.FreezePrintFormat;
                result.FrozenFormatName = _vchConfigDTO.FaVchFormatName;
            }
            else if (_repId == RepInventoryVoucher)
            {
                result.ShowPrintOptions = _vchConfigDTO.ShowPrintOptionsForInvVch;
                result.SpecifyNoOfCopies = _vchConfigDTO.SpecifyNoOfCopyForInvVch;
                result.NoOfCopies = _vchConfigDTO.NoOfCopyForInvVch;
                result.CanChangeNoOfCopies = result.SpecifyNoOfCopies ? _vchConfigDTO.CanChangeNoOfCopyForInvVch : true;
                result.IsFormatFrozen = _vchConfigDTO.FreezePrintFormat;
                result.FrozenFormatName = _vchConfigDTO.InvVchFormatName;
            }
            else
            {
                // Document vouchers read every per-format array at the same slot; for example
                // format "B" at slot 2 reads element 2 of each array, and the fallbacks cover
                // arrays shorter than that.
                int idx = resolveFormatIndex(_vchConfigDTO.DocFormatNames, formatName);
                result.ShowPrintOptions = readDocBool(_vchConfigDTO.ShowPrintOptionsForDoc, idx, true);
                result.SpecifyNoOfCopies = readDocBool(_vchConfigDTO.SpecifyNoOfCopyDoc, idx, false);
                result.NoOfCopies        = readDocInt(_vchConfigDTO.NoOfCopyDoc, idx, 1);
                result.CanChangeNoOfCopies = result.SpecifyNoOfCopies ? readDocBool(_vchConfigDTO.CanChangeNoOfCopyDoc, idx, true) : true;
                result.IsFormatFrozen = _vchConfigDTO.FreezePrintFormat;
                result.FrozenFormatName = readDocStr(_vchConfigDTO.DocFormatNames, idx, null);
            }
            return result;
        }

        /// <summary>
        /// Seeds the section's NoOfCopies + IsNoOfCopiesEditable from the series
        /// config for the section's current format.
        /// </summary>
        private void applyNoOfCopiesConfig(PrintingSectionViewModel section)
        {
            if (section == null) return;

            if (_vchConfigDTO == null)
            {
                return; // no series config — factory defaults handle it
            }

            // The copies come from whichever format the section holds now, so for invoice sections
            // this must run after applyFreezePrintFormat has seeded that format.
            var cfg = getActivePrintConfig(section.FormatForInvoicePrinting);
            // A specified count of 0 or less is ignored and the section keeps its default; for
            // example a specified 3 gives 3 copies, a specified 0 keeps 1.
            if (cfg.SpecifyNoOfCopies && cfg.NoOfCopies > 0)
                section.NoOfCopies = cfg.NoOfCopies;
            // Written even when copies are not specified, in which case it is always true.
            section.IsNoOfCopiesEditable = cfg.CanChangeNoOfCopies;
        }

        /// <summary>
        /// Seeds the section's format from the series config and, when the format is
        /// frozen, restricts the format list to that single format.
        ///   - Email / SMS custom actions use their own freeze flag and slot 1 name.
        ///   - FA vouchers and inventory vouchers use their form-specific format name.
        ///   - All other vouchers read the document format name at _docFormatSlot.
        /// </summary>
        private void applyFreezePrintFormat(PrintingSectionViewModel section)
        {
            if (section == null) return;
            if (!section.ShowFormatForInvoicePrinting) return;   // sections without format combo

            if (_vchConfigDTO == null) return;                   // no config row

            bool freeze;
            string frozenName;
            // Email and SMS read the name at slot 1 regardless of _docFormatSlot, and each uses
            // its own freeze flag.
            if (_customActionType == (int)RecordSection.EmailSetting)
            {
                freeze = _vchConfigDTO.FreezeEmailFormat;
                frozenName = readDocStr(_vchConfigDTO.EmailFormatName, 1, null);
            }
            else if (_customActionType == (int)RecordSection.SmsSetting)
            {
                freeze = _vchConfigDTO.FreezeSmsFormat;
                frozenName = readDocStr(_vchConfigDTO.SmsFormatName, 1, null);
            }
            else
            {
                // The ordinary print freeze flag covers FA, inventory and document vouchers alike;
                // only the source of the format name differs.
                freeze = _vchConfigDTO.FreezePrintFormat;
                if (CommonFnc.checkFaVchByRepId(_repId))
                {
                    frozenName = _vchConfigDTO.FaVchFormatName;
                }
                else if (_repId == RepInventoryVoucher)
                {
                    frozenName = _vchConfigDTO.InvVchFormatName;
                }
                else
                {
                    // _docFormatSlot is the 1-based named-slot index passed by the caller.
                    frozenName = readDocStr(_vchConfigDTO.DocFormatNames, _docFormatSlot, null);
                }
            }
            // Seed FormatForInvoicePrinting even when the format is not frozen.
            if (!string.IsNullOrWhiteSpace(frozenName)) section.FormatForInvoicePrinting = frozenName;
            // Without the freeze the full list stays, so the seeded name is only a default the
            // user can change.
            if (!freeze) return;

            if (string.IsNullOrWhiteSpace(frozenName)) return;   // freeze on but no name → leave combo alone

            section.FormatForInvoicePrintingList.Clear();         // user can't switch off the frozen format
            section.FormatForInvoicePrintingList.Add(frozenName);
            section.FormatForInvoicePrinting = frozenName;
        }

        private void loadPaymentAdviceOptions(PrintingSectionViewModel section)
        {
            // These strings must match the cases in getAmountTypeForAdvices exactly; any other
            // text maps to amount type 0.
            section.PrintPaymentAdviceForList.Add("With Account Amount");
            section.PrintPaymentAdviceForList.Add("With Voucher Amount");
            section.PrintPaymentAdviceForList.Add("With Cash/Bank Amount");
            section.PrintPaymentAdviceForList.Add("for Individual Account");
        }

        private void loadPrinterDrivers(PrintingSectionViewModel section)
        {
            // Installed printers fill the list and the Windows default is selected only if it
            // appears there; if enumeration throws, a single "Default Printer" entry is added
            // instead.
            try
            {
                // Get installed printers from the system
                foreach (string printerName in PrinterSettings.InstalledPrinters)
                {
                    section.PrinterDriverList.Add(printerName);
                }

                // Set default printer if available
                PrinterSettings printerSettings = new PrinterSettings();
                string defaultPrinter = printerSettings.PrinterName;
                if (!string.IsNullOrEmpty(defaultPrinter) && section.PrinterDriverList.Contains(defaultPrinter))
                {
                    section.PrinterDriver = defaultPrinter;
                }
            }
            catch (Exception)
            {
                // If unable to load printers, add default option
                section.PrinterDriverList.Add("Default Printer");
            }

            // If the hardware config names an installed printer, prefer it over the system default.
            try
            {
                // Runs after the system default so the hardware config's driver overrides it, but
                // only when that driver is in the list; any error leaves the earlier choice.
                Domain.DTOs.PrinterConfigDTO hwCfg = printingService.getHardwareConfig();
                if (hwCfg != null && !string.IsNullOrWhiteSpace(hwCfg.winDrvName)
                    && section.PrinterDriverList.Contains(hwCfg.winDrvName))
                {
                    section.PrinterDriver = hwCfg.winDrvName;
                }
            }
            catch { /* ignore - keep default-printer selection above */ }
        }

        /// <summary>
        /// Print entry point; the voucher path runs validation, permission, STANDARD-config save
        /// and printer readiness in that order, and each failure ends the click with the form still
        /// open.
        /// </summary>
        internal void executePrintForSection(PrintingSectionViewModel section)
        {
            // Barcode flow has its own pipeline — bypass the regular section
            // validation and run doActualBarCodePrint directly.
            if (_isBarcodePrinting)
            {
                // Barcode printing checks printer readiness first and asks the view to focus the
                // driver field on failure; format and item checks happen inside
                // doActualBarCodePrint.
                if (!PrinterAvailability.ensurePrinterReady(section?.PrinterDriver, showPopupOnFailure: true))
                {
                    FocusPrinterDriverRequested?.Invoke(section);
                    return;
                }
                doActualBarCodePrint(section);
                return;
            }

            section.ShowDriversAndCopies = true;  // Ensure drivers section is visible for actual printing
            if (section == null) return;

            // Validate section
            if (!validateSection(section))
                return;

            // Check permission: invoice/voucher printing uses AllowPrintingOfVch,
            // report printing uses the per-report permission.
            if (_reportPdfGenerator == null)
            {
                if (!GeneralPermissionPolicy.allowPrintingOfVch()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to print documents.");
                    return;
                }
            }
            else
            {
                if (!ReportPolicy.canPrint(_repId)())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to print documents.");
                    return;
                }
            }

            // Skip saveStdConfig in report mode, for inventory vouchers, and when the
            // STANDARD config is already saved for this repId.
            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                // Creates the default STANDARD layout settings once per report id so the generator
                // has a config to read; the existence check stops later prints from resetting
                // options the user changed afterwards.
                saveStdConfig();
            }

            // A blank section driver falls back to the hardware config's driver for the readiness
            // check; if reading the config fails the error is logged and the name stays blank.
            string printerName = section.PrinterDriver;
            if (string.IsNullOrEmpty(printerName)) {
                try {
                    Controller.Printing.Services.PrintingService ps = new Controller.Printing.Services.PrintingService();
                    printerName = ps.getHardwareConfig()?.winDrvName;
                }
                catch (Exception ex) {
                    CommonFnc.logErrorToFile("RepoptionViewModel.executePrintForSection", "hardware-config resolve : " + ex.Message, ex);
                }
            }
            // On a failed check the form stays open and the view moves focus to the driver
            // dropdown so the user can pick another printer.
            if (!PrinterAvailability.ensurePrinterReady(printerName, showPopupOnFailure: true))
            {
                FocusPrinterDriverRequested?.Invoke(section);
                return;
            }

            // Perform actual print operations - don't call the method that opens this popup
            doActualPrint(section);
        }


        private async void doActualPrint(PrintingSectionViewModel section)
        {
            // Centralized busy state + overlay must be shown BEFORE PDF generation
            IsGenerating = true;

            // Print gets a longer expected duration than the other actions; the overlay flag is
            // raised before the delay so the view can draw it before generation blocks.
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 20));
            try
            {
                await Task.Delay(100); // allow UI to show overlay
                string outputFilePath;
                // Report mode takes the delegate's file; bulk mode merges every voucher; otherwise
                // one voucher is generated with usedForPrinting set, so a sales voucher is flagged
                // as printed after this run.
                if (_reportPdfGenerator != null)
                    outputFilePath = _reportPdfGenerator();
                else if (IsBulkMode)
                    outputFilePath = getBulkMergedPdfPath(section, updateFileName: false, generateTempPdf: true);
                else
                        outputFilePath = getPdfOutputPath(section, updateFileName: false, generateTempPdf: true, usedForPrinting: true);
                // The overlay is cleared here on the success path; the catch block clears it when
                // generation throws.
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                // Also covers a null path, which getPdfOutputPath returns on failure, since
                // File.Exists(null) is false.
                if (!File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating document");
                    return;
                }

                // A fresh hardware config is the base; its driver is replaced by the section's
                // driver when one is set, and an empty result stops with a popup.
                PrinterConfigDTO printerConfig = new PrintingService().getHardwareConfig();
                // Prefer the section's driver; fall back to the company-level default.
                printerConfig.winDrvName = string.IsNullOrEmpty(section.PrinterDriver) ? printerConfig.winDrvName : section.PrinterDriver;
                if (string.IsNullOrEmpty(printerConfig.winDrvName))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a printer in Printer Drivers to print the document");
                    return;
                }
                // Voucher PDFs already contain their copies. Report PDFs are duplicated
                // here so a single spool job prints all copies.
                if (_reportPdfGenerator != null)
                    printerConfig.noOfCopies = section.NoOfCopies > 0 ? section.NoOfCopies : 1;
                else
                    printerConfig.noOfCopies = 1;
                // Example: 3 copies of a 2-page report become one 6-page file printed once;
                // vouchers keep a copy count of 1 because their copies are already pages in the
                // generated PDF.
                if (printerConfig.noOfCopies > 1 && _reportPdfGenerator != null)
                {
                    duplicatePdfPages(outputFilePath, printerConfig.noOfCopies);
                    printerConfig.noOfCopies = 1;
                }
                printerConfig.paperFormat = PaperFormat.A4;
                string inputFileFormat = section.ShowFormatForInvoicePrinting ? section.FormatForInvoicePrinting : "";
                // Slip formats print in a narrow column: "Slip 3 inch (GST)" or "Slip 4 inch
                // (GST)" gives true, while "A5 (Half Page)" or a section without a format combo
                // gives false.
                bool readFromThreeInchColumn = !string.IsNullOrEmpty(inputFileFormat) && ((inputFileFormat.IndexOf("3 inch", StringComparison.OrdinalIgnoreCase) >= 0) || (inputFileFormat.IndexOf("4 inch", StringComparison.OrdinalIgnoreCase) >= 0));
                // Print silently to the selected driver; without a driver open the OS print dialog.
                if (!string.IsNullOrWhiteSpace(printerConfig.winDrvName))
                {
                    PrintPreviewPage.openSilentPrintWithPdf(outputFilePath,
                                                            printerConfig,
                                                            readFromThreeInchColumn);
                }
                else
                {
                    PrintPreviewPage.openPrintDialogWithPdf(outputFilePath);
                }
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating PDF: " + ex.Message);
            }
        }

        private void executePreviewForSection(PrintingSectionViewModel section)
        {
            // Barcode preview lands here directly.
            if (_isBarcodePrinting)
            {
                // Barcode preview goes straight to the label pipeline and, unlike barcode print,
                // does not check printer readiness first.
                doActualBarCodePreview(section);
                return;
            }
            if (section == null) return;

            // Validate section
            if (!validateSection(section))
                return;

            // Check permission: invoice/voucher printing uses AllowPrintingOfVch,
            // report printing uses the per-report permission.
            if (_reportPdfGenerator == null)
            {
                if (!GeneralPermissionPolicy.allowPrintingOfVch()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to preview documents.");
                    return;
                }
            }
            else
            {
                if (!ReportPolicy.canPrint(_repId)())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to print documents.");
                    return;
                }
            }

            // Same saveStdConfig guard as executePrintForSection.
            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                saveStdConfig();
            }

            // Perform actual preview operations
            doActualPreview(section);
        }

        private async void doActualPreview(PrintingSectionViewModel section)
        {
            // Centralized busy state + overlay must be shown BEFORE PDF generation
            IsGenerating = true;

            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100); // allow UI to show overlay
                string outputFilePath;
                // Same source choice as printing but without usedForPrinting, so previewing never
                // sets the printed flag of a sales voucher.
                if (_reportPdfGenerator != null)
                    outputFilePath = _reportPdfGenerator();
                else if (IsBulkMode)
                    outputFilePath = getBulkMergedPdfPath(section, updateFileName: false, generateTempPdf: true);
                else
                        outputFilePath = getPdfOutputPath(section, updateFileName: false, generateTempPdf: true);
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (!File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating document");
                    return;
                }

                PrinterConfigDTO printerConfig = new PrintingService().getHardwareConfig();
                printerConfig.winDrvName = string.IsNullOrEmpty(section.PrinterDriver) ? printerConfig.winDrvName : section.PrinterDriver;
                if (string.IsNullOrEmpty(printerConfig.winDrvName))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a printer in Printer Drivers to print/preview the document");
                    return;
                }
                // Voucher PDFs already contain their copies; only report PDFs are
                // duplicated for the requested number of copies.
                int _previewNoOfCopies = (section != null && section.NoOfCopies > 1) ? section.NoOfCopies : 1;
                // Voucher previews always use one copy because the generated PDF already holds all
                // copies.
                if (_reportPdfGenerator == null) _previewNoOfCopies = 1;
                // Report copies are added as repeated pages; for example 2 copies of a 3-page
                // report give a 6-page file.
                if (_previewNoOfCopies > 1 && _reportPdfGenerator != null)
                {
                    duplicatePdfPages(outputFilePath, _previewNoOfCopies);
                }
                printerConfig.noOfCopies = _previewNoOfCopies;
                printerConfig.paperFormat = PaperFormat.A4;
                string inputFileFormat = section.ShowFormatForInvoicePrinting ? section.FormatForInvoicePrinting : "";
                bool readFromThreeInchColumn = !string.IsNullOrEmpty(inputFileFormat) && ((inputFileFormat.IndexOf("3 inch", StringComparison.OrdinalIgnoreCase) >= 0) || (inputFileFormat.IndexOf("4 inch", StringComparison.OrdinalIgnoreCase) >= 0));
                PrintPreviewPage.openPreviewWithPdf(outputFilePath,
                                                    printerConfig,
                                                    readFromThreeInchColumn,
                                                    false);
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                // Preview reports failures through a message box rather than PopupService.
                MessageBox.Show("Error generating PDF: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Bulk mode merged-PDF path — generates per-vch PDFs through the single-voucher
        /// pipeline and merges them via PdfSharp into one file. Vouchers that fail are
        /// skipped; if none succeeds an exception lists the failures.
        /// </summary>
        private string getBulkMergedPdfPath(PrintingSectionViewModel section, bool updateFileName = false, bool generateTempPdf = true)
        {
            // A fresh folder per call keeps each voucher's file safe, because every
            // getPdfOutputPath call empties the shared temp generation folder before it writes.
            string bulkTempDir = Path.Combine(Path.GetTempPath(), "BusyBulkPrint_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bulkTempDir);

            var pdfPaths = new List<string>();
            var skippedVchCodes = new List<string>();
            // The first voucher's code is saved so the finally block can put it back even when a
            // generation throws.
            long origVchCode = _vchCode;

            try
            {
                int idx = 0;
                foreach (long vchCode in _bulkVchCodes)
                {
                    try
                    {
                        // getPdfOutputPath reads _vchCode, so pointing it at each voucher reuses
                        // the whole single-voucher pipeline, including copy titles, copies and
                        // financial-year handling, with the first voucher's series config.
                        _vchCode = vchCode;
                        string tmp = getPdfOutputPath(section, updateFileName: updateFileName, generateTempPdf: generateTempPdf);
                        if (!string.IsNullOrEmpty(tmp) && File.Exists(tmp))
                        {
                            // The zero-padded index keeps merge order equal to input order; for
                            // example the eighth success gets the prefix "0007_". Only successes
                            // advance the index.
                            string dest = Path.Combine(bulkTempDir, idx.ToString("D4") + "_" + Path.GetFileName(tmp));
                            File.Copy(tmp, dest, true);
                            pdfPaths.Add(dest);
                            idx++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A voucher that throws is recorded and skipped so the rest still print; a
                        // voucher whose generation returns null or no file is skipped without a
                        // record.
                        skippedVchCodes.Add($"VchCode {vchCode}: {ex.Message}");
                    }
                }
            }
            finally
            {
                _vchCode = origVchCode;
            }

            // When nothing succeeded the temp folder is removed and the recorded failures go into
            // the exception message, which the calling action's catch shows in its error popup.
            if (pdfPaths.Count == 0)
            {
                try { Directory.Delete(bulkTempDir, true); } catch { /* ignore */ }
                throw new Exception("Could not generate PDF for any selected voucher." + (skippedVchCodes.Count > 0 ? "\n" + string.Join("\n", skippedVchCodes) : ""));
            }

            // The merged file goes into the shared temp generation folder under a new GUID name,
            // so it never collides with an earlier merge.
            string mergedPath = Path.Combine(CommonFnc.getTempPdfGenerationPath(),
                                             $"BulkInvoice_{Guid.NewGuid():N}.pdf");

            // A single success is copied rather than merged.
            if (pdfPaths.Count == 1)
            {
                File.Copy(pdfPaths[0], mergedPath, true);
            }
            else
            {
                using (var merged = new PdfDocument())
                {
                    foreach (string p in pdfPaths)
                    {
                        // Import mode is needed for PdfSharp to copy pages into another document;
                        // each source is disposed once its pages are added.
                        using (var src = PdfReader.Open(p, PdfDocumentOpenMode.Import))
                            for (int i = 0; i < src.PageCount; i++)
                                merged.AddPage(src.Pages[i]);
                    }
                    merged.Save(mergedPath);
                }
            }

            try { Directory.Delete(bulkTempDir, true); } catch { /* ignore */ }
            return mergedPath;
        }

        /// <summary>
        /// Repeats all pages of an existing PDF the given number of times, in place,
        /// so that printing the file once yields that many copies.
        /// </summary>
        private void duplicatePdfPages(string filePath, int copies)
        {
            try
            {
                // The source is opened in Import mode so its pages can be added to a new document,
                // which is then saved over the same path.
                var inputDoc = PdfReader.Open(filePath, PdfDocumentOpenMode.Import);
                var outputDoc = new PdfDocument();
                // Pages repeat as whole sets: 2 copies of pages A, B give A, B, A, B, so each copy
                // stays collated.
                for (int c = 0; c < copies; c++)
                {
                    for (int p = 0; p < inputDoc.PageCount; p++)
                    {
                        outputDoc.AddPage(inputDoc.Pages[p]);
                    }
                }
                outputDoc.Save(filePath);
            }
            catch
            {
                // best-effort; on failure the single-copy PDF is used as is.
            }
        }

        private void executeExportForSection(PrintingSectionViewModel section)
        {
            // Barcode export lands here directly.
            if (_isBarcodePrinting)
            {
                doActualBarCodeExport(section);
                return;
            }
            if (section == null) return;

            // Validate section
            if (!validateSection(section))
                return;

            // Check permission: report mode uses AllowExport,
            // invoice/voucher mode uses AllowPrintingOfVch.
            if (_reportPdfGenerator != null)
            {
                // Report export needs the export permission; voucher export uses the voucher
                // printing permission below.
                if (!GeneralPermissionPolicy.allowExport()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You don't have permission to export documents.");
                    return;
                }
                if (!GeneralPermissionPolicy.allowExport()() && !ReportPolicy.canPrint(_repId)())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You don't have permission to export documents.");
                    return;
                }
            }
            else
            {
                if (!GeneralPermissionPolicy.allowPrintingOfVch()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to export documents.");
                    return;
                }
            }

            // Same saveStdConfig guard as executePrintForSection.
            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                saveStdConfig();
            }

            // Perform actual export operations
            doActualExport(section);
        }


        private async void doActualExport(PrintingSectionViewModel section)
        {
            // Centralized busy state + overlay must be shown BEFORE PDF generation
            IsGenerating = true;

            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100); // allow UI to show overlay

                string outputFilePath;
                if (_reportPdfGenerator != null)
                    outputFilePath = _reportPdfGenerator();
                else if (IsBulkMode)
                    outputFilePath = getBulkMergedPdfPath(section, updateFileName: false, generateTempPdf: true);
                else
                        outputFilePath = getPdfOutputPath(section, updateFileName: false, generateTempPdf: true);
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (!File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating document");
                    return;
                }

                // Excel export is offered only for single, non-accounting vouchers.
                Action<string> excelExport = null;
                if (_reportPdfGenerator == null && !IsBulkMode && !CommonFnc.isAccountingVchType(_vchtype))
                    excelExport = path => generateExcelFile(section, path);
                // The export view gets the PDF path and, when allowed, the Excel callback; in bulk
                // mode VchCode is the first voucher's code, restored after the merge.
                var vm = new Presentation.Views.frmExportRep(ExportFileType.PDF,
                    (int)this.VchCode,
                    outputFilePath,
                    excelExport,
                    null,
                    null,
                    null,
                    null,
                    true);
                NavigationService.Instance.NavigateTo(vm);
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating PDF: " + ex.Message);
            }
        }

        // ─── Barcode flow ─────────────────────────────────────────────────────
        // Resolves the printer's physical DPI via PrinterResolutions, delegates to
        // BarCodeService for layout + PDF generation, then hands the PDF to the
        // print / preview / export pipeline.

        // Fallback DPI when the printer's resolution cannot be read.
        private const int DefaultBarcodePrinterDpi = 300;

        private int resolvePrinterDpi(string printerName)
        {
            // Blank names, invalid printers, an empty or unreadable resolution list and any error
            // all fall back to the default DPI.
            if (string.IsNullOrWhiteSpace(printerName)) return DefaultBarcodePrinterDpi;
            try
            {
                // Use PrinterResolutions (the device's DPI list).
                System.Drawing.Printing.PrinterSettings ps = new System.Drawing.Printing.PrinterSettings
                {
                    PrinterName = printerName
                };
                if (!ps.IsValid) return DefaultBarcodePrinterDpi;

                // The highest horizontal resolution wins; for example a printer listing 203 and
                // 300 gives 300, while a list with only non-positive values gives the fallback.
                int maxDpi = 0;
                foreach (System.Drawing.Printing.PrinterResolution res in ps.PrinterResolutions)
                {
                    // Thermal label printers are square-pixel so X == Y. Take X.
                    if (res.X > maxDpi) maxDpi = res.X;
                }
                return maxDpi > 0 ? maxDpi : DefaultBarcodePrinterDpi;
            }
            catch
            {
                return DefaultBarcodePrinterDpi;
            }
        }

        /// <summary>
        /// Returns true when the selected printer (or the hardware config's printer when
        /// none is selected) is a thermal label printer, as decided by PrinterClassifier.
        /// </summary>
        private bool isThermalTarget(string sectionPrinterName)
        {
            // With no section driver the hardware config's driver is classified instead; a blank
            // name or any error counts as not thermal.
            try
            {
                string pn = sectionPrinterName;
                if (string.IsNullOrEmpty(pn))
                {
                    pn = new Controller.Printing.Services.PrintingService().getHardwareConfig()?.winDrvName;
                }
                if (string.IsNullOrWhiteSpace(pn)) return false;
                return Controller.Printing.Barcode_Printing.Services.PrinterClassifier.isThermalLabelPrinter(pn);
            }
            catch
            {
                return false;
            }
        }

        // Diagnostic hook for the barcode print pipeline; currently writes nothing.
        private static void bcPrintDbg(string message)
        {
        }

        /// <summary>
        /// Shared up-front gate for the barcode print pipeline (used by Print / Preview /
        /// Export). Validates that:
        ///   1. The section's BarcodeFormat is non-empty.
        ///   2. NoOfCopies >= 1.
        ///   3. The format resolves in storage and is configured.
        ///   4. In master mode, the format's barcode type is "Item Only".
        /// On any failure, shows the matching popup and returns false.
        /// </summary>
        private bool validateBarcodeFormatForPrint(PrintingSectionViewModel section)
        {
            // Checks stop at the first failure, so each click shows at most one popup, and an
            // unexpected error is logged and also refuses printing.
            string formatName = section?.BarcodeFormat;
            try
            {
                bcPrintDbg("validateBarcodeFormatForPrint: enter formatName='" + formatName + "'");
                if (string.IsNullOrWhiteSpace(formatName))
                {
                    bcPrintDbg("validateBarcodeFormatForPrint: empty FormatName — popup + return false.");
                    PopupService.Instance.ShowError(
                        "Barcode Format Required",
                        "Please select a Barcode Format before printing.");
                    return false;
                }

                // No-of-copies must be a positive number.
                if ((section?.NoOfCopies ?? 0) < 1)
                {
                    bcPrintDbg($"validateBarcodeFormatForPrint: invalid NoOfCopies='{section?.NoOfCopies}' — popup + return false.");
                    PopupService.Instance.ShowError(
                        "Invalid No. of Copies",
                        "Please enter a value of 1 or more in No. of Copies before printing.");
                    return false;
                }

                // The format is reloaded from storage on each action rather than cached on the
                // form.
                BarCodeService svc = new BarCodeService();
                BCPrintFormatDTO loaded = svc.loadFormat(formatName);
                if (loaded == null)
                {
                    bcPrintDbg("validateBarcodeFormatForPrint: loadFormat returned null for '" + formatName + "'.");
                    PopupService.Instance.ShowError(
                        "Barcode Format Not Found",
                        $"The selected Barcode Format '{formatName}' could not be found. Please pick another format or create one first.");
                    return false;
                }

                // When the format is not configured the user may open FrmBCSheet for it, but the
                // current action is cancelled either way.
                if (loaded.FormatNotConfigured)
                {
                    bcPrintDbg("validateBarcodeFormatForPrint: FormatNotConfigured=true for '" + formatName + "'.");
                    if (PopupService.Instance.AskYesNo(
                        $"The labels have not been configured in this format. Would you like to configure it now?",
                        "Format Not Configured"))
                    {
                        bcPrintDbg($"validateBarcodeFormatForPrint: user chose to configure '{formatName}'.");
                        NavigationService.Instance.NavigateTo(new Presentation.Views.FrmBCSheet(formatName));
                    }
                    return false;
                }

                if (_masterModeForBCPrinting)
                {
                    // A format without paper config counts as type 0 and is therefore rejected in
                    // master mode.
                    int barcodeType = (loaded.PaperConfig != null) ? loaded.PaperConfig.BarcodeType : 0;
                    if (barcodeType != BarcodeTypeItemOnly)
                    {
                        bcPrintDbg($"validateBarcodeFormatForPrint: master-mode but barcodeType={barcodeType} (need BC_TYPE_ITEM).");
                        PopupService.Instance.ShowError(
                            "Invalid Data !",
                            "Bar-Code will be printed from those format having Bar-Code Type-'Item Only'.");
                        return false;
                    }
                }

                bcPrintDbg("validateBarcodeFormatForPrint: ok — '" + formatName + "' is valid.");
                return true;
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.validateBarcodeFormatForPrint", $"error : {ex.Message}", ex);
                PopupService.Instance.ShowError("Error",
                    "Could not validate the selected Barcode Format. Please try again.");
                return false;
            }
        }

        /// <summary>
        /// Builds the item rows of the barcode print request (multiplied by No. of Copies)
        /// and patches the request's FilePath / PrinterName / PrinterDpi and other
        /// section values.
        /// </summary>
        private void prepareBcPrintRequest(PrintingSectionViewModel section)
        {
            // No-of-copies multiplier, applied to both master and voucher mode.
            int copiesMult = (section?.NoOfCopies ?? 0) > 0 ? section.NoOfCopies : 1;
            // Example for 2 copies: "Selected Items" with a picked qty of 3 gives 6 labels for
            // that item, while "All Items" gives 2 labels per item, replacing any stored qty.
            if (_masterModeForBCPrinting)
            {
                string configRange = section?.ItemRange ?? "All Items";
                bool isSelectedItems = string.Equals(configRange, "Selected Items", StringComparison.OrdinalIgnoreCase);

                List<BCItemDetDTO> resolvedMaster = buildMasterModeItemList(section);
                if (resolvedMaster == null || resolvedMaster.Count == 0)
                {
                    // A null ItemList tells getBarcodePdfOutputPath to stop before generation; the
                    // request keeps no items from a previous run.
                    _bcPrintRequest.ItemList = null;
                    PopupService.Instance.ShowError("No Items", "You do not have any items to print.");
                    return;
                }

                // Selected items keep their per-item qty times No. of Copies; every
                // other range prints No. of Copies labels per item.
                for (int i = 0; i < resolvedMaster.Count; i++)
                {
                    // Items are changed in place; for "Selected Items" these are the section's own
                    // objects, which getBarcodePdfOutputPath restores after generation.
                    BCItemDetDTO it = resolvedMaster[i];
                    if (it != null)
                        it.barcodeQty = isSelectedItems ? it.barcodeQty * copiesMult : copiesMult;
                }

                _bcPrintRequest.ItemList = resolvedMaster;
            }
            else
            {
                // Voucher-style print: rows arrive pre-populated via BCDataDtoList.
                // Multiply each BCDataDTO.barcodeQty by the user-chosen NoOfCopies.
                IList dtoList = _bcPrintRequest.BCDataDtoList;
                // A list of another type is copied into a typed list, keeping only entries that
                // are BCDataDTO; a null list gives an empty typed list.
                List<BCDataDTO> typedList = dtoList as List<BCDataDTO>;
                if (typedList == null)
                {
                    typedList = new List<BCDataDTO>();
                    if (dtoList != null)
                    {
                        foreach (var d in dtoList)
                        {
                            BCDataDTO cd = d as BCDataDTO;
                            if (cd != null) typedList.Add(cd);
                        }
                    }
                }
                for (int i = 0; i < typedList.Count; i++)
                {
                    BCDataDTO d = typedList[i];
                    // Multiplied in place on the orgList objects; for example qty 4 with 3 copies
                    // becomes 12, and getBarcodePdfOutputPath puts 4 back afterwards.
                    if (d != null) d.barcodeQty = d.barcodeQty * copiesMult;
                }
                _bcPrintRequest.BCDataDtoList = typedList;
            }

            // Output PDF path under the temp PDF generation folder.
            string outputPdf = Path.Combine(
                CommonFnc.getTempPdfGenerationPath(),
                "bc" + CommonFnc.generateRandom4DigitNumber().ToString() + ".pdf");

            // The label PDF goes into the temp generation folder under a random four-digit name.
            _bcPrintRequest.FilePath = outputPdf;
            _bcPrintRequest.PrinterName = section?.PrinterDriver ?? "";
            // A blank driver gets the default DPI here, while the thermal test falls back to the
            // hardware config's driver.
            _bcPrintRequest.PrinterDpi = resolvePrinterDpi(_bcPrintRequest.PrinterName);
            // Tell the label pipeline whether the target printer is a thermal label printer.
            _bcPrintRequest.IsThermalPrinter = isThermalTarget(_bcPrintRequest.PrinterName);
            _bcPrintRequest.NoOfCopies = (section?.NoOfCopies ?? 0) > 0 ? section.NoOfCopies : 1;
            int vSkip;
            // Example: "3" skips three label positions; blank, non-numeric, zero or negative text
            // gives 0.
            _bcPrintRequest.LabelsToSkip = (int.TryParse(section?.NoOfLabelsToSkip, out vSkip) && vSkip > 0) ? vSkip : 0;
            _bcPrintRequest.PriceCategory = section?.PriceCategory ?? "";
            _bcPrintRequest.FormatName = section?.BarcodeFormat ?? "";
        }

        /// <summary>
        /// Generates the label PDF for the current selection and returns its path, or
        /// null with zeroItem=true when master mode has no items to print. The original
        /// voucher quantities are restored afterwards.
        /// </summary>
        private string getBarcodePdfOutputPath(PrintingSectionViewModel section, ref bool zeroItem)
        {
            zeroItem = false;
            // Putting orgList back undoes any list replacement from a previous run, so every run
            // starts from the same original rows.
            _bcPrintRequest.BCDataDtoList = orgList;
            // Quantities are saved before prepareBcPrintRequest multiplies them, so repeated
            // clicks do not compound; for example qty 2 with 3 copies prints 6 and returns to 2.
            int[] originalQty = new int[orgList.Count];

            for (int i = 0; i < orgList.Count; i++) // Save original quantities
                originalQty[i] = orgList[i]?.barcodeQty ?? 0;
            // In master mode the section's picks are snapshotted as well, because the "Selected
            // Items" range multiplies their quantities in place.
            List<BCItemDetDTO> selItems = _masterModeForBCPrinting ? section?.ConfiguredSelectedItems : null;
            var selQty = selItems?.Select(x => x?.barcodeQty).ToList();

            prepareBcPrintRequest(section);
            // Both a null and an empty list abort with zeroItem set, so the calling action only
            // closes its overlay and shows no second error.
            if (_masterModeForBCPrinting && _bcPrintRequest.ItemList == null)
            {
                zeroItem = true;
                PopupService.Instance.FieldInvalidMsg(
                    "Kindly select an item to proceed further for barcode printing",
                    "Invalid Data");
                return null;
            }
            else if (_masterModeForBCPrinting && _bcPrintRequest.ItemList.Count == 0)
            {
                zeroItem = true;
                PopupService.Instance.FieldInvalidMsg(
                    "Kindly select an item to proceed further for barcode printing",
                     "Invalid Data");
                return null;
            }

            bcPrintDbg("getBarcodePdfOutputPath: outputPath='" + _bcPrintRequest.FilePath + "', " +
                $"PrinterName='{_bcPrintRequest.PrinterName}', PrinterDpi={_bcPrintRequest.PrinterDpi}, " +
                $"ItemList={_bcPrintRequest.ItemList?.Count ?? 0}, NoOfCopies={_bcPrintRequest.NoOfCopies}, " +
                $"LabelsToSkip={_bcPrintRequest.LabelsToSkip}");

            // Generation runs before the restore below, while the multiplied quantities are still
            // in the request.
            String generatedPdfPath = new BarCodeService().generateLabelPdf(_bcPrintRequest, !_masterModeForBCPrinting);

            bcPrintDbg("getBarcodePdfOutputPath: generateLabelPdf returned '" + generatedPdfPath + "', " +
                $"File.Exists={!string.IsNullOrEmpty(generatedPdfPath) && System.IO.File.Exists(generatedPdfPath)}");

            // Restore orig qtys.
            for (int i = 0; i < orgList.Count; i++)
                if (orgList[i] != null) orgList[i].barcodeQty = originalQty[i];
            // Picked items get back their saved quantities, so the next click multiplies from the
            // user's values again.
            if (selItems != null)
                for (int i = 0; i < selItems.Count; i++)
                    if (selItems[i] != null) selItems[i].barcodeQty = selQty[i].Value;

            return generatedPdfPath;

        }

        /// <summary>
        /// Resolves the master-mode item list for the section's ItemRange:
        ///   "All Items"        → full item master.
        ///   "Group of Items"   → items under the picked item group.
        ///   "One Item"         → single item by name.
        ///   "Selected Items"   → section's ConfiguredSelectedItems.
        /// </summary>
        private List<BCItemDetDTO> buildMasterModeItemList(PrintingSectionViewModel section)
        {
            try
            {
                // Default "All Items" when section.ItemRange is not set.
                string configRange = section?.ItemRange ?? "All Items";
                // Comparisons ignore case; any range other than the four known ones falls through
                // to an empty list, which prepareBcPrintRequest reports as no items.
                if (string.Equals(configRange, "Selected Items", StringComparison.OrdinalIgnoreCase))
                {
                    // Returns the section's own list, not a copy, which is why
                    // getBarcodePdfOutputPath restores the quantities prepareBcPrintRequest
                    // changes on it.
                    return section?.ConfiguredSelectedItems ?? new List<BCItemDetDTO>();
                }

                if (string.Equals(configRange, "All Items", StringComparison.OrdinalIgnoreCase))
                {
                    // The full item list is fetched again here rather than taken from the
                    // Config-button cache.
                    return new Controller.Printing.Barcode_Printing.Services.BarCodeService().getItemList()
                        ?? new List<BCItemDetDTO>();
                }

                // "One Item": the item name resolves to its code via MasterHelper.
                if (string.Equals(configRange, "One Item", StringComparison.OrdinalIgnoreCase))
                {
                    string oneItemName = section?.ItemName ?? "";
                    if (string.IsNullOrWhiteSpace(oneItemName)) return new List<BCItemDetDTO>();
                    // A code of 0 means the name was not found, giving an empty list; the single
                    // item's qty is the copies count, which prepareBcPrintRequest later sets to
                    // the same value.
                    int oneItemCode = MasterHelper.MasterName2CodeIfExist(oneItemName, MasterConstants.ITEM_MAST);
                    if (oneItemCode == 0) return new List<BCItemDetDTO>();
                    return new List<BCItemDetDTO>
                    {
                        new BCItemDetDTO { itemCode = oneItemCode, itemName = oneItemName,
                                           barcodeQty = (section.NoOfCopies > 0) ? section.NoOfCopies : 1 }
                    };
                }

                if (string.Equals(configRange, "Group of Items", StringComparison.OrdinalIgnoreCase))
                {
                    string groupName = section?.GroupName ?? "";
                    if (string.IsNullOrWhiteSpace(groupName)) return new List<BCItemDetDTO>();
                    // An unknown group name also gives code 0 and an empty list.
                    int groupCode = MasterHelper.MasterName2CodeIfExist(groupName, MasterConstants.IGRP_MAST);
                    if (groupCode == 0) return new List<BCItemDetDTO>();
                    // Collect every item code under the picked group and filter the
                    // item list by that set.
                    var dashRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IDashboardRepository>();
                    if (dashRepo == null) return new List<BCItemDetDTO>();
                    List<int> subHeadList;
                    // The repository returns the item codes under the group; a null or empty
                    // result ends with an empty list.
                    dashRepo.getMasterCodesUnderGroupFast(groupCode, (short)6, MasterConstants.IGRP_MAST, out var groupMatchingCodes, out subHeadList, false);
                    if (groupMatchingCodes == null || groupMatchingCodes.Count == 0) return new List<BCItemDetDTO>();

                    List<BCItemDetDTO> all = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getItemList();
                    if (all == null) all = new List<BCItemDetDTO>();

                    // A set keeps each membership test fast while the loop keeps the item list's
                    // order.
                    HashSet<int> groupSet = new HashSet<int>(groupMatchingCodes);
                    List<BCItemDetDTO> filtered = new List<BCItemDetDTO>();
                    foreach (BCItemDetDTO it in all)
                    {
                        if (it == null) continue;
                        if (groupSet.Contains(it.itemCode)) filtered.Add(it);
                    }
                    return filtered;
                }

                return new List<BCItemDetDTO>();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.buildMasterModeItemList", $"error : {ex.Message}", ex);
                return new List<BCItemDetDTO>();
            }
        }

        /// <summary>
        /// Returns the single barcode section, or null when there is none.
        /// </summary>
        private PrintingSectionViewModel getBarcodeSection()
        {
            if (Sections == null || Sections.Count == 0) return null;
            return Sections[0];
        }

        /// <summary>
        /// Calibrate Printer is available only for barcode printing with a selected
        /// printer driver and a format whose paper type is continuous paper.
        /// </summary>
        private bool canExecuteCalibratePrinter()
        {
            try
            {
                // Each failed condition returns false, and any exception also disables the command
                // instead of reaching the view.
                if (!_isBarcodePrinting) return false;
                PrintingSectionViewModel section = getBarcodeSection();
                if (section == null) return false;
                if (string.IsNullOrWhiteSpace(section.PrinterDriver)) return false;
                if (string.IsNullOrWhiteSpace(section.BarcodeFormat)) return false;
                BCPrintFormatDTO formatLoaded = new BarCodeService().loadFormat(section.BarcodeFormat);
                if (formatLoaded?.PaperConfig == null) return false;
                // Only continuous-paper formats enable the command; other paper types keep it
                // disabled.
                return formatLoaded.PaperConfig.PaperType == BCPaperType.CONTINUOUSPAPER;
            }
            catch { return false; }
        }

        /// <summary>
        /// Sends a gap-sensor calibration command in the printer's label language
        /// (TSPL GAPDETECT / ZPL ~JC / EPL xa) directly to the selected driver.
        /// DPL and unknown languages are a silent no-op.
        /// </summary>
        private void executeCalibratePrinter()
        {
            try
            {
                if (!_isBarcodePrinting) return;
                PrintingSectionViewModel section = getBarcodeSection();
                if (section == null) return;
                string driverWinApi = section.PrinterDriver;
                if (string.IsNullOrWhiteSpace(driverWinApi)) return;

                // Re-check the loaded format; only continuous paper is calibrated.
                BCPrintFormatDTO formatLoaded = new BarCodeService().loadFormat(section.BarcodeFormat);
                // The format is rechecked because the command can run without a fresh CanExecute
                // query; any other paper type exits without a message.
                if (formatLoaded == null || formatLoaded.PaperConfig == null
                    || formatLoaded.PaperConfig.PaperType != BCPaperType.CONTINUOUSPAPER)
                {
                    return;
                }

                // The classifier's suggested label language chooses the command; with no
                // suggestion nothing is sent and no popup appears.
                PrinterClassifier.ClassificationResult resolution = Controller.Printing.Barcode_Printing.Services.PrinterClassifier.classify(driverWinApi);

                PrinterClassifier.LabelLanguage? lang = resolution.SuggestedLanguage;
                if (!lang.HasValue)
                {
                    bcPrintDbg($"executeCalibratePrinter: LanguageHint={resolution.SuggestedLanguage} → no calibration, silent no-op");
                    return;
                }
                PrinterClassifier.LabelLanguage lang2 = lang.Value;
                string cmd;
                string langTag;
                // Each supported language maps to one fixed command ending in CR LF; DPL and
                // unknown languages return without sending or showing anything.
                switch (lang2)
                {
                    case PrinterClassifier.LabelLanguage.TSPL: cmd = "GAPDETECT\r\n";  langTag = "TSPL"; break;
                    case PrinterClassifier.LabelLanguage.ZPL:  cmd = "~JC\r\n";         langTag = "ZPL";  break;
                    case PrinterClassifier.LabelLanguage.EPL:  cmd = "xa\r\n";          langTag = "EPL";  break;
                    case PrinterClassifier.LabelLanguage.DPL:
                        // No host-side calibration command for DPL.
                        bcPrintDbg($"executeCalibratePrinter: DPL printer → no host-side calibration command available, silent no-op");
                        return;
                    default:
                        bcPrintDbg($"executeCalibratePrinter: LanguageHint={resolution.SuggestedLanguage} → no calibration, silent no-op");
                        return;
                }

                bcPrintDbg($"executeCalibratePrinter: sending {langTag} calibration '{cmd.TrimEnd()}' to '{driverWinApi}'");
                // The command bytes go straight to the driver as ASCII, outside the PDF pipeline;
                // WriteRaw's result picks the success or failure popup.
                if (DirectProtocolPrinter.WriteRaw(driverWinApi, System.Text.Encoding.ASCII.GetBytes(cmd), langTag + " manual calibration"))
                {
                    PopupService.Instance.ShowSuccess(
                        "Printer Calibration",
                        $"Calibration command sent to '{driverWinApi}'.\n\nThe printer is now feeding 1-2 labels to recalibrate against the loaded media. Wait for it to finish, then resume printing.");
                }
                else
                {
                    PopupService.Instance.ShowError(
                        "Printer Calibration",
                        $"Could not send the calibration command to '{driverWinApi}'.\n\nPlease check that the printer is connected and powered on.");
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("RepoptionViewModel.executeCalibratePrinter", $"error : {ex.Message}", ex);
                PopupService.Instance.ShowError("Printer Calibration", $"Calibration failed: {ex.Message}");
            }
        }

        private async void doActualBarCodePrint(PrintingSectionViewModel section)
        {
            bcPrintDbg("=== doActualBarCodePrint start ===");
            // Without a section nothing runs and no overlay is shown.
            if (section == null)
            {
                bcPrintDbg("section is null — aborting.");
                return;
            }


            // validateBarcodeFormatForPrint has already shown the error popup;
            // the dialog stays open so the user can pick another format.
            if (!validateBarcodeFormatForPrint(section))
            {
                return;
            }

            // The overlay starts only after validation passes, so a rejected format leaves no
            // progress bar running.
            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 20));
            try
            {
                await Task.Delay(100);

                bool zeroItem = false; string outputFilePath = getBarcodePdfOutputPath(section, ref zeroItem);
                // With no items the popup already came from getBarcodePdfOutputPath, so only the
                // overlay is closed here.
                if (zeroItem)
                {
                    CompleteProgressRequested?.Invoke();
                    IsGenerating = false;
                    return;
                }

                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (string.IsNullOrEmpty(outputFilePath) || !File.Exists(outputFilePath))
                {
                    bcPrintDbg("PDF missing — outputFilePath='" + outputFilePath + "'. Aborting print.");
                    PopupService.Instance.ShowError("Error", "Error in generating barcode labels");
                    return;
                }

                // Section VM's PrinterDriver wins; falls back to hardware config's winDrvName.
                PrinterConfigDTO printerConfig = new PrintingService().getHardwareConfig();
                bcPrintDbg("getHardwareConfig: winDrvName='" + printerConfig?.winDrvName + "'");
                printerConfig.winDrvName = string.IsNullOrEmpty(section.PrinterDriver) ? printerConfig.winDrvName : section.PrinterDriver;
                bcPrintDbg("section.PrinterDriver='" + section.PrinterDriver + "', final winDrvName='" + printerConfig.winDrvName + "'");
                if (string.IsNullOrEmpty(printerConfig.winDrvName))
                {
                    bcPrintDbg("no printer driver selected — aborting print.");
                    PopupService.Instance.ShowError("Error", "Kindly select a printer in Printer Drivers to print the labels");
                    return;
                }
                // One printer copy, because prepareBcPrintRequest already multiplied the label
                // quantities by No. of Copies.
                printerConfig.noOfCopies = 1;
                printerConfig.paperFormat = PaperFormat.A4;

                bcPrintDbg("calling BarcodePrintDispatcher.dispatchPrint(path='" + outputFilePath + "', winDrvName='" + printerConfig.winDrvName + "')");
                Presentation.Services.BarcodePrintDispatcher.dispatchPrint(outputFilePath, printerConfig);
                bcPrintDbg("BarcodePrintDispatcher.dispatchPrint returned without throwing.");
            }
            catch (Exception ex)
            {
                bcPrintDbg("EXCEPTION: " + ex.GetType().Name + ": " + ex.Message + (ex.InnerException != null ? " | inner: " + ex.InnerException.Message : ""));
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error printing barcode labels: " + ex.Message);
            }
            bcPrintDbg("=== doActualBarCodePrint end ===");
        }

        private async void doActualBarCodePreview(PrintingSectionViewModel section)
        {
            bcPrintDbg("=== do[ActualBarCodePreview start ===");
            if (section == null)
            {
                bcPrintDbg("section is null — aborting.");
                return;
            }


            // Same up-front format gate as doActualBarCodePrint.
            if (!validateBarcodeFormatForPrint(section))
            {
                return;
            }

            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100);

                bool zeroItem = false; string outputFilePath = getBarcodePdfOutputPath(section, ref zeroItem);
                if (zeroItem)
                {
                    CompleteProgressRequested?.Invoke();
                    IsGenerating = false;
                    return;
                }

                bcPrintDbg("doActualBarCodePreview: getBarcodePdfOutputPath returned '" + outputFilePath + "', " +
                    $"File.Exists={!string.IsNullOrEmpty(outputFilePath) && System.IO.File.Exists(outputFilePath)}");

                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (string.IsNullOrEmpty(outputFilePath) || !File.Exists(outputFilePath))
                {
                    bcPrintDbg("doActualBarCodePreview: PDF missing — showing error popup.");
                    PopupService.Instance.ShowError("Error", "Error in generating barcode labels");
                    return;
                }

                // Preview does not require a driver; a blank section driver keeps the hardware
                // config's value, which may be empty.
                PrinterConfigDTO printerConfig = new PrintingService().getHardwareConfig();
                printerConfig.winDrvName = string.IsNullOrEmpty(section.PrinterDriver) ? printerConfig.winDrvName : section.PrinterDriver;
                printerConfig.noOfCopies = 1;
                printerConfig.paperFormat = PaperFormat.A4;

                bcPrintDbg("doActualBarCodePreview: printerConfig.winDrvName='" + printerConfig.winDrvName + "', " +
                    $"noOfCopies={printerConfig.noOfCopies}, paperFormat={printerConfig.paperFormat}");
                bcPrintDbg("doActualBarCodePreview: calling PrintPreviewPage.openPreviewWithPdf …");

                PrintPreviewPage.openPreviewWithPdf(outputFilePath, printerConfig, false, true);
                bcPrintDbg("doActualBarCodePreview: openPreviewWithPdf returned.");
            }
            catch (Exception ex)
            {
                bcPrintDbg("doActualBarCodePreview THREW " + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating barcode labels: " + ex.Message);
            }
        }

        private async void doActualBarCodeExport(PrintingSectionViewModel section)
        {
            bcPrintDbg("=== doActualBarCodeExport start ===");
            if (section == null)
            {
                bcPrintDbg("section is null — aborting.");
                return;
            }


            // Up-front format validation — same gate as Print.
            if (!validateBarcodeFormatForPrint(section))
            {
                return;
            }

            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100);

                bool zeroItem = false; string outputFilePath = getBarcodePdfOutputPath(section, ref zeroItem);
                if (zeroItem)
                {
                    CompleteProgressRequested?.Invoke();
                    IsGenerating = false;
                    return;
                }

                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (string.IsNullOrEmpty(outputFilePath) || !File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating barcode labels");
                    return;
                }

                // Labels are exported with voucher code 0 and no Excel or report callbacks, so the
                // export view receives only the PDF path.
                var vm = new Presentation.Views.frmExportRep(ExportFileType.PDF, 0, outputFilePath, null, null, null, null, null, false);
                NavigationService.Instance.NavigateTo(vm);
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error exporting barcode labels: " + ex.Message);
            }
        }

        /// <summary>
        /// Email entry point: validation, permission, email-config presence, STANDARD save, then
        /// generation; each failure ends the click with the form still open.
        /// </summary>
        internal void executeEmailForSection(PrintingSectionViewModel section)
        {
            if (section == null) return;

            // Validate section
            if (!validateSection(section))
                return;

            // Check permission: report mode uses AllowEmail;
            // invoice mode uses AllowPrintingOfVch
            if (_reportPdfGenerator != null)
            {
                if (!GeneralPermissionPolicy.allowEmail()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You don't have permission to send emails.");
                    return;
                }
                if (!GeneralPermissionPolicy.allowEmail()() && !ReportPolicy.canPrint(_repId)())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You don't have permission to send emails.");
                    return;
                }
            }
            else
            {
                if (!GeneralPermissionPolicy.allowPrintingOfVch()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to email the documents.");
                    return;
                }
            }

            // Check if email config exists
            string dbFilePath;
            MailService mailService = new MailService();
            EmailDTO emlCfgDTO = mailService.getEmailConfig(out dbFilePath);

            // Without an email config the user may open the email settings, and
            // doEmailAfterSettingEmailConfig retries when that view returns; this click itself
            // ends here, so nothing is generated until a config exists.
            if (emlCfgDTO == null)
            {
                if (PopupService.Instance.AskYesNo("Email configuration is not set up. Do you like to set it up now?", "Confirm"))
                {
                    NavigationService.Instance.NavigateToAndOnReturn(new Presentation.Views.Config_Email(), () =>
                    {
                        doEmailAfterSettingEmailConfig(section);
                    });
                }
                return;
            }

            // Same saveStdConfig guard as executePrintForSection.
            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                saveStdConfig();
            }

            // Perform actual email operations
            doActualEmail(section);
        }

        private void doEmailAfterSettingEmailConfig(PrintingSectionViewModel section)
        {
            // Runs on return from the email settings view; validation and permission already
            // passed on the original click, so only the config check, the STANDARD save and
            // generation remain, and a still-missing config stops silently.
            string dbFilePath;
            MailService mailService = new MailService();
            EmailDTO emlCfgDTO = mailService.getEmailConfig(out dbFilePath);

            if (emlCfgDTO == null)
                return;

            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                saveStdConfig();
            }

            doActualEmail(section);
        }
        private async void executeReportExport(PrintingSectionViewModel section)
        {
            // Permission is checked before the null section check, and a report generator that
            // throws stops before the export view opens.
            if (!GeneralPermissionPolicy.allowExport()())
            {
                PopupService.Instance.ShowError("Permission Denied", "You don't have permission to export documents.");
                return;
            }
            if (!GeneralPermissionPolicy.allowExport()() && !ReportPolicy.canPrint(_repId)())
            {
                PopupService.Instance.ShowError("Permission Denied", "You don't have permission to export documents.");
                return;
            }

            if (section == null) return;
            string outputFilePath = "";
            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100);
                // Without a report delegate the path stays empty and the export view still opens
                // with it.
                outputFilePath = _reportPdfGenerator != null ? _reportPdfGenerator() : "";
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating PDF: " + ex.Message);
                return;
            }
            // Unlike the PDF-only export, this passes every report callback and the report name to
            // the export view.
            NavigationService.Instance.NavigateTo(new Presentation.Views.frmExportRep(ExportFileType.PDF, 0, outputFilePath, _reportExcelGenerator, _reportCsvGenerator, _reportPdfGenerator, _reportName, _reportGoogleSheetGenerator, false));
        }
        private async void doActualEmail(PrintingSectionViewModel section)
        {
            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100);
                string outputFilePath;
                // For a single voucher the PDF is written to the stored folder under a
                // voucher-based name instead of the temp folder; bulk output still ends in the
                // temp folder as a merged file.
                if (_reportPdfGenerator != null)
                    outputFilePath = _reportPdfGenerator();
                else if (IsBulkMode)
                    outputFilePath = getBulkMergedPdfPath(section, updateFileName: true, generateTempPdf: false);
                else
                        outputFilePath = getPdfOutputPath(section, updateFileName: true, generateTempPdf: false);
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (!File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating document");
                    return;
                }

                // The advice option becomes an amount type only on sections that show it; other
                // sections send 0.
                int enumMode = section.ShowPrintPaymentAdviceFor
                    ? getAmountTypeForAdvices(section.PrintPaymentAdviceFor)
                    : 0;
                NavigationService.Instance.NavigateTo(new Presentation.Views.frmEmail(_vchCode, outputFilePath, _repId, enumMode, false, _singleAccCode));
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating PDF: " + ex.Message);
            }
        }

        internal void executeSMSForSection(PrintingSectionViewModel section)
        {
            if (section == null) return;

            // Validate section
            if (!validateSection(section))
                return;

            // Check permission: invoice/voucher printing uses AllowPrintingOfVch.
            if (_reportPdfGenerator == null)
            {
                if (!GeneralPermissionPolicy.allowPrintingOfVch()())
                {
                    PopupService.Instance.ShowError("Permission Denied", "You do not have permission to sms documents.");
                    return;
                }
            }

            // Same saveStdConfig guard as executePrintForSection.
            if (_reportPdfGenerator == null && _repId != RepInventoryVoucher
                && !printingService.checkIfStdFormatExisits(_repId))
            {
                saveStdConfig();
            }

            // Perform actual SMS operations
            doActualSMS(section);
        }

        private async void doActualSMS(PrintingSectionViewModel section)
        {
            IsGenerating = true;
            StartProgressRequested?.Invoke(new TimeSpan(0, 0, 0, 8));
            try
            {
                await Task.Delay(100);
                string outputFilePath;
                if (_reportPdfGenerator != null)
                    outputFilePath = _reportPdfGenerator();
                else if (IsBulkMode)
                    outputFilePath = getBulkMergedPdfPath(section, updateFileName: true, generateTempPdf: false);
                else
                        outputFilePath = getPdfOutputPath(section, updateFileName: true, generateTempPdf: false);
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;

                if (!File.Exists(outputFilePath))
                {
                    PopupService.Instance.ShowError("Error", "Error in generating document");
                    return;
                }

                int enumMode = section.ShowPrintPaymentAdviceFor
                    ? getAmountTypeForAdvices(section.PrintPaymentAdviceFor)
                    : 0;
                // The SMS view gets the same PDF and amount type as email, but no account code.
                NavigationService.Instance.NavigateTo(new Presentation.Views.SendSMS(outputFilePath, _vchCode, _repId, enumMode));
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                IsGenerating = false;
                PopupService.Instance.ShowError("Error", "Error generating PDF: " + ex.Message);
            }
        }

        private bool validateSection(PrintingSectionViewModel section)
        {
            // A voucher without a resolvable report id cannot be printed.
            if (_repId == 0 && _vchCode != 0)
            {
                PopupService.Instance.ShowError("Invalid request", "This format is not available for printing");
                return false;
            }

            // Validate format
            bool showFormatForInvoice = section.ShowFormatForInvoicePrinting;
            // Each visible field is checked in turn and the first problem shows a popup and stops;
            // hidden fields are not checked.
            if (showFormatForInvoice)
            {
                if (string.IsNullOrEmpty(section.FormatForInvoicePrinting))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a format for printing of the voucher");
                    return false;
                }
                // Placeholder text counts as no choice and is compared without case.
                if (section.FormatForInvoicePrinting.Equals("Select Format", StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a format for printing of the voucher");
                    return false;
                }
            }

            // Validate sort accounts
            if (section.ShowSortAccounts)
            {
                if (string.IsNullOrEmpty(section.SortAccounts))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a sorting order for accounts");
                    return false;
                }
                if (section.SortAccounts.Equals("Select Sort Order", StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a sorting order for accounts");
                    return false;
                }
            }

            // Validate payment advice
            if (section.ShowPrintPaymentAdviceFor)
            {
                if (string.IsNullOrEmpty(section.PrintPaymentAdviceFor))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a valid payment/receipt advice ");
                    return false;
                }
                if (section.PrintPaymentAdviceFor.Equals("Select Option", StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Error", "Kindly select a valid payment/receipt advice ");
                    return false;
                }
            }

            // Validate no. of copies
            if (section.ShowDriversAndCopies)
            {
                // Copies are checked only while the drivers area is visible; the email and SMS
                // layouts hide it, so their copy count is not checked here.
                if (section.NoOfCopies < 1)
                {
                    PopupService.Instance.ShowError("Validation Error", "No. of Copies must be greater than 0");
                    return false;
                }
            }

            // Validate print title for copy no.
            if (section.ShowPrintTitleForCopyNo && section.ShowDriversAndCopies)
            {
                // Negative copy-title numbers are rejected; 0 means each copy gets its own title
                // in getPdfOutputPathCore.
                if (section.PrintTitleForCopyNo < 0)
                {
                    PopupService.Instance.ShowError("Validation Error", "Print Title for Copy No. must be a number");
                    return false;
                }
            }

            return true;
        }

        private bool isShowingMessage = false;

        private void showMessage(string message, string title)
        {
            if (!isShowingMessage)
            {
                isShowingMessage = true;
                System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                isShowingMessage = false;
            }
        }

        private void backCommandExecute(object obj)
        {
            // Drop the barcode master-mode caches before leaving the form.
            clearBarcodeMasterCaches();
            // Navigation back happens only when there is history; the caches are cleared either
            // way.
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }

        // Maps the payment advice option to the amount type used by the PDF generator.
        private int getAmountTypeForAdvices(string advice)
        {
            // Exact, case-sensitive match on the labels from loadPaymentAdviceOptions; for example
            // "With Cash/Bank Amount" gives 4, and null or any other text gives 0.
            switch (advice)
            {
                case "With Account Amount": return 0;
                case "With Voucher Amount": return 1;
                case "With Cash/Bank Amount": return 4;
                case "for Individual Account": return 2;
                default: return 0;
            }
        }

        private int getSortOrderForAcc(string sortingOrder)
        {
            // Substring test on lower-cased text, with "debit" tested first: "Debit First" gives
            // 1, "Credit First" gives 2. Callers pass SortAccounts only when the sort combo shows,
            // after validateSection has rejected an empty value.
            if (sortingOrder.ToLower().Contains("debit"))
                return 1;       // Debit first
            if (sortingOrder.ToLower().Contains("credit"))
                return 2;       // Credit first
            return 0;           // None
        }

        /// <summary>
        /// Writes the voucher as an Excel file to the given path. Prev-FY vouchers are
        /// exported inside a scope for their financial year.
        /// </summary>
        private void generateExcelFile(PrintingSectionViewModel section, string path)
        {
            // Prev-FY handling applies only when the year is set and differs from the current FY;
            // a year equal to the current FY takes the plain path.
            if (_prevFyYear > 0 && _prevFyYear != CompSettings.CurFY.Year)
            {
                // When that year's data is missing the user is told and no file is written; the
                // message shows the year and the last two digits of the following year.
                if (!Controller.Registry.DbContextLifecycle.financialYearAvailable(_prevFyYear))
                {
                    PopupService.Instance.ShowError("Can't Export",
                        $"Data for financial year {_prevFyYear}-{(_prevFyYear + 1) % 100:00} is not available, so this voucher cannot be exported.");
                    return;
                }
                // Both the database scope and runInFinancialYear wrap the work, and the using
                // disposes the scope once generation ends.
                using (Controller.Registry.DbContextLifecycle.openFinancialYearScope(_prevFyYear))
                {
                    BusyObj.runInFinancialYear(_prevFyYear, () => generateExcelFileCore(section, path));
                }
                return;
            }
            generateExcelFileCore(section, path);
        }

        private void generateExcelFileCore(PrintingSectionViewModel section, string path)
        {
            try
            {
                bool _formatNotFoundForEloctronic = false;
                string temp = null;
                IPrintRepository repRepository = ServiceRegistry.Resolve<IPrintRepository>();

                var vchRequest = new VchRequestDTO
                {
                    vchCode = (int)_vchCode,
                    sortOrderForAccEntries = section.ShowSortAccounts ? getSortOrderForAcc(section.SortAccounts) : 0
                };

                // Excel export always uses one copy with a fixed "Original Copy" title and an
                // empty DSC request, whatever the section holds.
                var _ttp = new PrintingRequestDTO
                {
                    repId = (short)_repId,
                    vchRequest = vchRequest,
                    formatName = section.ShowFormatForInvoicePrinting ? section.FormatForInvoicePrinting : "STANDARD",
                    entity = EntityType.BILL,
                    accPrintStyle = section.ShowPrintPaymentAdviceFor ? getAmountTypeForAdvices(section.PrintPaymentAdviceFor) : 0,
                    printerConfig = repRepository.getHardwareConfig(),
                    noOfCopies = 1,
                    printTitle = "Original Copy",
                    outputFilePath = path,
                    dscRequestDTO = new DSCRequestDTO()
                };

                printingService.generatePdf(ref _ttp, PrintOutputType.Excel, ref _formatNotFoundForEloctronic, ref temp);
            }
            catch (Exception e)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("INVOICE EXCEL EXPORT", "Excel export failed: " + e.Message, e, "RepoptionViewModel");
                // Logged, then rethrown to whoever invoked the Excel callback.
                throw;
            }
        }

        // Prev-FY vouchers are generated inside a scope for their financial year so the
        // voucher data is read from that year's database.
        private string getPdfOutputPath(PrintingSectionViewModel section, bool updateFileName = false, bool generateTempPdf = true, bool usedForPrinting = false)
        {
            if (_prevFyYear > 0 && _prevFyYear != CompSettings.CurFY.Year)
            {
                if (!Controller.Registry.DbContextLifecycle.financialYearAvailable(_prevFyYear))
                {
                    PopupService.Instance.ShowError("Can't Print",
                        $"Data for financial year {_prevFyYear}-{(_prevFyYear + 1) % 100:00} is not available, so this voucher cannot be printed.");
                    // Returns null after its own popup; single-voucher callers then find no file
                    // and show their generation error, and bulk mode skips the voucher.
                    return null;
                }
                using (Controller.Registry.DbContextLifecycle.openFinancialYearScope(_prevFyYear))
                {
                    // Returning inside the using still disposes the scope after the PDF is
                    // generated.
                    return BusyObj.runInFinancialYear(_prevFyYear, () => getPdfOutputPathCore(section, updateFileName, generateTempPdf, usedForPrinting));
                }
            }

            return getPdfOutputPathCore(section, updateFileName, generateTempPdf, usedForPrinting);
        }

        private string getPdfOutputPathCore(PrintingSectionViewModel section, bool updateFileName, bool generateTempPdf, bool usedForPrinting)
        {
            try
            {
                string folderPath = "";
                string temp = null;

                // Empties the shared temp generation folder before every generation; the
                // copy-combining step below merges every file in that folder, so leftovers would
                // end up in the output.
                CommonFnc.deleteAllFilesInFolder(CommonFnc.getTempPdfGenerationPath());
                bool _formatNotFoundForEloctronic = false;
                IPrintRepository repRepository = ServiceRegistry.Resolve<IPrintRepository>();

                var vchRequest = new VchRequestDTO
                {
                    vchCode = (int)_vchCode,
                    sortOrderForAccEntries = section.ShowSortAccounts ? getSortOrderForAcc(section.SortAccounts) : 0
                };

                // The copies count is at least 1, so the multi-copy branch below always has one or
                // more titles to build.
                var _ttp = new PrintingRequestDTO
                {
                    repId = (short)_repId,
                    vchRequest = vchRequest,
                    formatName = section.ShowFormatForInvoicePrinting ? section.FormatForInvoicePrinting : "STANDARD",
                    entity = EntityType.BILL,
                    accPrintStyle = section.ShowPrintPaymentAdviceFor ? getAmountTypeForAdvices(section.PrintPaymentAdviceFor) : 0,
                    updateFileName = updateFileName,
                    printerConfig = repRepository.getHardwareConfig(),
                    noOfCopies = section.NoOfCopies > 0 ? section.NoOfCopies : 1,
                    titleForNoOfCopies = section.ShowPrintTitleForCopyNo ? section.PrintTitleForCopyNo : 0,
                };

                // Digital signature request when the section carries a DSC choice.
                if (section.DSCPrintingText != null)
                {
                    // DSC fields come from company settings; printDSC is true only when the
                    // section's text is "yes" in any case. The vendor id is passed as given.
                    _ttp.dscRequestDTO = new DSCRequestDTO
                    {
                        dscVendorId = 3,
                        dscCertName = CompSettings.DSCName,
                        dscPin = CompSettings.DSCPwd,
                        printDSC = section.DSCPrintingText.Equals("yes", StringComparison.OrdinalIgnoreCase),
                        strToReplaceForDSC = CompSettings.DSCSearchText
                    };
                }

                // Print, preview, export and bulk write into the temp folder under a random name;
                // email and SMS write a named file into the stored PDF folder.
                if (generateTempPdf)
                {
                    _ttp.outputFilePath = Path.Combine(CommonFnc.getTempPdfGenerationPath(), "inv" + CommonFnc.generateRandom4DigitNumber().ToString() + ".pdf");
                }
                else
                {
                    folderPath = new MailService().getPdfFolderPathFromHelp2();
                    // An empty or missing stored folder is replaced by the company data folder or
                    // the detected install path, depending on the provider.
                    if (folderPath.Equals("") || !Directory.Exists(folderPath))
                    {
                        if (GlobalVars.provider == (int)ProviderSelected.BusyPath)
                        {
                            folderPath = Path.Combine(GlobalVars.dataPath, GlobalVars.compCode);
                            _ttp.outputFilePath = Path.Combine(GlobalVars.dataPath, GlobalVars.compCode, "inv" + CommonFnc.generateRandom4DigitNumber().ToString() + ".pdf");
                        }
                        else
                        {
                            folderPath = Path.Combine(new string[] { CommonFnc.detectBusyPath() });
                            _ttp.outputFilePath = Path.Combine(CommonFnc.detectBusyPath(), "inv" + CommonFnc.generateRandom4DigitNumber().ToString() + ".pdf");
                        }
                    }
                    // Name the user-visible file after the voucher's name and number.
                    InvoiceSubjectDTO voucherSubject = CommonFnc.getInvoiceSubject((int)VchCode);
                    // Example: name "Sales" and number "A/12" give "Sales - A-12.pdf"; without a
                    // number only the name is used. Slashes and backslashes are replaced so the
                    // number cannot create subfolders.
                    string rawPdfBaseName = string.IsNullOrEmpty(voucherSubject.vchNo) ? voucherSubject.vchName : voucherSubject.vchName + " - " + voucherSubject.vchNo;
                    string pdfBaseName = rawPdfBaseName.Replace("\\", "-").Replace("/", "-");
                    _ttp.outputFilePath = Path.Combine(folderPath, pdfBaseName + ".pdf");
                }
                // Keeps the final target because the copy generator and the scratch step change
                // outputFilePath.
                string _fileName = _ttp.outputFilePath;
                // Copy titles configured for this report id, used by both the per-copy and the
                // single-document branch.
                var copyTitleDTO = printingService.loadCopyTitleConfiguration((short)_repId);

                // Sales vouchers that were printed before may be titled as duplicate copies.
                bool originalAsDuplicateCheck = (_repId == RepSale) && repRepository.getDocPrintFlag((int)_vchCode);

                // Non-FA vouchers other than payment, receipt and the two notes take the per-copy
                // branch, where titles are built here; the rest pass the title config to the
                // generator.
                if (
                    _ttp.noOfCopies > 0 &&
                    !CommonFnc.checkFaVchByRepId(_repId) &&
                    _repId != RepPayment &&
                    _repId != RepReceipt &&
                    _repId != RepCreditNote &&
                    _repId != RepDebitNote)
                {
                    // Assemble one copy title per copy and generate the copies into one document.
                    var perCopyTitles = new System.Collections.Generic.List<string>();
                    for (int i = 1; i <= _ttp.noOfCopies; i++)
                    {
                        string temparyTitle = "";
                        // Example with no fixed title, 3 copies and no custom titles: "Original
                        // Copy", "Duplicate Copy", "Triplicate Copy"; a sixth copy uses title5 or
                        // "Extra Copy". An already printed sales voucher with the duplicate
                        // setting on gets "Duplicate Copy" on every copy.
                        if (_ttp.titleForNoOfCopies == 0)
                        {
                            // No fixed title: copy i gets the i-th configured title.
                            if (Controller.Constants.CompSettings.ShowOriginalAsDuplicateCopy && originalAsDuplicateCheck &&
                                _repId == RepSale)
                                temparyTitle = "Duplicate Copy";
                            else
                            {
                                if (i == 1) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title1) ? "Original Copy" : copyTitleDTO.title1;
                                if (i == 2) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title2) ? "Duplicate Copy" : copyTitleDTO.title2;
                                if (i == 3) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title3) ? "Triplicate Copy" : copyTitleDTO.title3;
                                if (i == 4) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title4) ? "Quadruplicate Copy" : copyTitleDTO.title4;
                                if (i >= 5) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title5) ? "Extra Copy" : copyTitleDTO.title5;
                            }
                        }
                        else
                        {
                            // A fixed title applies uniformly to every copy.
                            if (Controller.Constants.CompSettings.ShowOriginalAsDuplicateCopy && originalAsDuplicateCheck &&
                                _repId == RepSale)
                                temparyTitle = "Duplicate Copy";
                            else
                            {
                                // A fixed title number repeats that title on every copy; for
                                // example title 2 with 3 copies prints title2, or "Duplicate Copy"
                                // when unset, three times.
                                if (_ttp.titleForNoOfCopies == 1) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title1) ? "Original Copy" : copyTitleDTO.title1;
                                if (_ttp.titleForNoOfCopies == 2) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title2) ? "Duplicate Copy" : copyTitleDTO.title2;
                                if (_ttp.titleForNoOfCopies == 3) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title3) ? "Triplicate Copy" : copyTitleDTO.title3;
                                if (_ttp.titleForNoOfCopies == 4) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title4) ? "Quadruplicate Copy" : copyTitleDTO.title4;
                                if (_ttp.titleForNoOfCopies >= 5) temparyTitle = string.IsNullOrEmpty(copyTitleDTO.title5) ? "Extra Copy" : copyTitleDTO.title5;
                            }
                        }
                        perCopyTitles.Add(temparyTitle);
                    }

                    if (generateTempPdf)
                    {
                        // Copy files are written into the temp folder; combinePdf then merges
                        // every file there into the target name and the other files are deleted,
                        // which relies on the folder having been emptied at the start.
                        printingService.generatePdfForCopies(ref _ttp, 0, ref _formatNotFoundForEloctronic, ref temp, perCopyTitles);

                        _ttp.outputFilePath = _fileName;
                        PrintingService.combinePdf(Path.GetDirectoryName(_ttp.outputFilePath), Path.GetFileName(_ttp.outputFilePath));
                        CommonFnc.deleteAllFilesExceptTheProvidedOne(Path.GetDirectoryName(_ttp.outputFilePath),_ttp.outputFilePath);
                        PrintingService.SignPdfIfRequested(_ttp.outputFilePath, _ttp.dscRequestDTO);
                    }
                    else
                    {
                        // Generate the copies in a scratch folder, combine them and move
                        // the result to the user-visible file name.
                        string scratch = Path.Combine(folderPath, "_pdfgen_" + CommonFnc.generateRandom4DigitNumber().ToString());
                        // A scratch folder under the target folder keeps the copy files apart from
                        // other PDFs there, since combinePdf merges a whole folder.
                        Directory.CreateDirectory(scratch);
                        try
                        {
                            _ttp.outputFilePath = Path.Combine(scratch, "inv" + CommonFnc.generateRandom4DigitNumber().ToString() + ".pdf");

                            printingService.generatePdfForCopies(ref _ttp, 0, ref _formatNotFoundForEloctronic, ref temp, perCopyTitles);

                            PrintingService.combinePdf(scratch, "combined.pdf");
                            string combinedTmpPath = Path.Combine(scratch, "combined.pdf");
                            // An existing file of the same name is deleted first because File.Move
                            // fails when the destination exists.
                            if (File.Exists(_fileName)) File.Delete(_fileName);
                            File.Move(combinedTmpPath, _fileName);

                            _ttp.outputFilePath = _fileName;
                            PrintingService.SignPdfIfRequested(_ttp.outputFilePath, _ttp.dscRequestDTO);
                        }
                        finally
                        {
                            // The scratch folder is removed even if generation fails; a cleanup
                            // error is only logged.
                            try { if (Directory.Exists(scratch)) Directory.Delete(scratch,true); }
                            catch (Exception cleanupEx)
                            {
                                CommonFnc.logErrorToFile("RepoptionViewModel.getPdfOutputPath", $"scratch dir cleanup failed: {cleanupEx.Message}", cleanupEx);
                            }
                        }
                    }
                }
                else
                {
                    // Single-document branch: the copy titles are handed to the generator.
                    InvoiceDataConverter.titleForCopy = "";
                    // The copy titles travel to the generator on the request, together with the
                    // copies count and the fixed title number.
                    _ttp.copyTitleDTO = copyTitleDTO;
                    _ttp.copyTitleDTO.noOfCopies = _ttp.noOfCopies;
                    _ttp.copyTitleDTO.titleForNoOfCopies = _ttp.titleForNoOfCopies;
                    printingService.generatePdf(ref _ttp, 0, ref _formatNotFoundForEloctronic, ref temp);
                    // Signs the output if configured.
                    PrintingService.SignPdfIfRequested(_ttp.outputFilePath, _ttp.dscRequestDTO);
                }

                // The folder used, possibly a fallback, is stored for later email and SMS; below,
                // a sales voucher printed for the first time gets its printed flag, so later
                // prints can show "Duplicate Copy".
                if (!generateTempPdf)
                {
                    new MailService().savePdfFolderPathToHelp2(folderPath);
                }

                // Remember that a sales voucher has been printed once.
                if (!originalAsDuplicateCheck && usedForPrinting && _repId == RepSale)
                    repRepository.saveDocPrintFlag((int)_vchCode);

                return _ttp.outputFilePath;
            }
            catch (Exception e)
            {

                Controller.Helpers.CommonFnc.logErrorToFile("PDF GENERATION ERROR", "Error in generating document: " + e.Message, e, "Printing Services or RepoptionViewModel");
                // Any failure is logged and returns null; callers treat the missing file as the
                // error.
                return null;
            }
        }

        private void saveStdConfig()
        {
            // Loads the stored or default STANDARD config for this report id, overwrites a fixed
            // set of options and saves it back; which options depends on whether the id is an FA
            // voucher and on its kind.
            PrintingService ps = new PrintingService();
            bool _formatFlagNotFoundForThisRepId = false;
            StdConfigDTO stdConfigDTO;

            if (CommonFnc.checkFaVchByRepId(_repId))
            {
                _formatFlagNotFoundForThisRepId = false;

                stdConfigDTO = ps.loadStdConfigDTO(_repId, ref _formatFlagNotFoundForThisRepId, true);
                // The header is the voucher type's full name plus " VOUCHER", so each FA voucher
                // type gets its own heading.
                stdConfigDTO.Header = CommonFnc.vchType2FullName(_vchtype) + " VOUCHER";
                stdConfigDTO.Sign1 = "Prepared By  Verified By  Authorised By";
                stdConfigDTO.PrintCancelledImage = false;
                stdConfigDTO.PrintLogo = false;
                stdConfigDTO.Eject = true;
                stdConfigDTO.PrintLandScapeMode = false;
                stdConfigDTO.PrintOF = false;
                stdConfigDTO.PrintSubLedger = false;
                ps.saveStdConfigDTO(stdConfigDTO, _repId, true);            //  uspSaveStdConfigPrintOptions
            }
            else
            {
                switch (_repId)
                {
                    // Payment, receipt and the two notes use the config variant with false as the
                    // last argument and get fewer overrides.
                    case RepReceipt:
                    case RepDebitNote:
                    case RepCreditNote:
                    case RepPayment:
                        _formatFlagNotFoundForThisRepId = false;

                        stdConfigDTO = ps.loadStdConfigDTO(_repId, ref _formatFlagNotFoundForThisRepId, false);
                        stdConfigDTO.PrintCancelledImage = false;
                        stdConfigDTO.PrintLogo = false;
                        stdConfigDTO.Eject = true;
                        stdConfigDTO.PrintLandScapeMode = false;
                        stdConfigDTO.PrintOF = false;
                        ps.saveStdConfigDTO(stdConfigDTO, _repId, false);
                        break;

                    default:
                        _formatFlagNotFoundForThisRepId = false;

                        stdConfigDTO = ps.loadStdConfigDTO(_repId, ref _formatFlagNotFoundForThisRepId, true);
                        // Sales and purchase print the heading automatically ("Y"); other ids get
                        // "N", and the tax invoice also takes its document name from prid2Name.
                        if (_repId == RepSale || _repId == RepPurchase)
                        {
                            stdConfigDTO.AutoPrintHeading = "Y";
                        }
                        else
                        {
                            stdConfigDTO.AutoPrintHeading = "N";
                            if (_repId == RepTaxInvoice)
                            {
                                stdConfigDTO.DocumentName = CommonFnc.prid2Name(_repId);
                            }
                        }

                        stdConfigDTO.PrintCancelledImage = false;
                        stdConfigDTO.PrintLogo = false;
                        stdConfigDTO.Eject = true;
                        stdConfigDTO.PrintLandScapeMode = false;
                        stdConfigDTO.PrintOF = false;
                        stdConfigDTO.MultiTaxRI = true;
                        stdConfigDTO.PrintItemsValue = true;
                        stdConfigDTO.PrintChallanNoCont = false;
                        stdConfigDTO.PrintOrderNoCont = false;
                        stdConfigDTO.PrintQuotationNoCont = false;
                        stdConfigDTO.PrintZeroBS = false;
                        stdConfigDTO.PrintNonImpactBS = false;
                        stdConfigDTO.SkipBSSubTotals = false;
                        stdConfigDTO.PrintPartyPANNO = false;
                        stdConfigDTO.PrintPartyEMailID = false;
                        stdConfigDTO.PrintPartyMobileNo = false;
                        stdConfigDTO.PrintPartyAadhaarNo = false;
                        stdConfigDTO.PrintPartyStateSep = false;

                        ps.saveStdConfigDTO(stdConfigDTO, _repId, true);
                        break;
                }
            }
        }

        private void openStdConfigForm(Action onConfigSaved)
        {
            if (CommonFnc.checkFaVchByRepId(_repId))
            {
                frmConfigStdDoc2 _doc2Config = new frmConfigStdDoc2(_repId, _vchtype);
                NavigationService.Instance.NavigateToAndOnReturn(_doc2Config, onConfigSaved);
            }
            else
            {
                switch (_repId)
                {
                    case RepReceipt:
                    case RepDebitNote:
                    case RepCreditNote:
                    case RepPayment:
                        frmConfigStdDoc1 _doc1Config = new frmConfigStdDoc1(_repId);
                        NavigationService.Instance.NavigateToAndOnReturn(_doc1Config, onConfigSaved);
                        break;
                    default:
                        FrmConfigStdDoc var_StandardConfig = new FrmConfigStdDoc(_repId);
                        NavigationService.Instance.NavigateToAndOnReturn(var_StandardConfig, onConfigSaved);
                        break;
                }
            }
        }

        private void updatefolderPath()
        {
            // Stores a fallback PDF folder only when none is saved; a saved folder that no longer
            // exists is left for getPdfOutputPathCore to replace at generation time.
            MailService mailService = new MailService();
            string folderPath = mailService.getPdfFolderPathFromHelp2();

            if (folderPath.Equals(""))
            {
                if (GlobalVars.provider == (int)ProviderSelected.BusyPath)
                {
                    folderPath = Path.Combine(GlobalVars.dataPath, GlobalVars.compCode);
                }
                else
                {
                    folderPath = Path.Combine(new string[] { CommonFnc.detectBusyPath() });
                }
                mailService.savePdfFolderPathToHelp2(folderPath);
            }
        }
    }
}
