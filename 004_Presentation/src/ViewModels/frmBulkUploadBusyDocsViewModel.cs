/*
 * Drives the screen that lists vouchers in a date range and uploads their printed PDFs to Google
 * Drive. The user picks dates, a status and a voucher type, and the type's setter fills SeriesList
 * from the invoice repository. Every filter change clears Documents, so the grid never shows rows
 * for old filters. LoadCommand runs loadLV, which queries the repository and builds one
 * BulkUploadDocItem per voucher. UploadCommand runs saveRec, which renders each selected voucher
 * to a PDF, uploads it and stores the returned link and name through the repository, pumping the
 * dispatcher between items so requestAbort can set _abortRequested mid-run.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Controller.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Domain.Enums;

namespace Presentation.ViewModels
{
    public class frmBulkUploadBusyDocsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Numeric voucher type chosen through VchType; 0 means no type filter (empty, "--ALL--" or
        /// an unrecognised name) and also turns off series lookup and validation.
        /// </summary>
        private int m_VchType;

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(nameof(TitleText)); }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                onPropertyChanged(nameof(StartDate));
                // Loaded rows were fetched for the previous filter values, so any filter change
                // drops them. HasDocuments is raised afterwards because it is computed and has no
                // setter of its own.
                if (Documents.Count > 0)
                {
                    Documents.Clear();
                }

                onPropertyChanged(nameof(HasDocuments));
            }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                onPropertyChanged(nameof(EndDate));
                if (Documents.Count > 0)
                {
                    Documents.Clear();
                }

                onPropertyChanged(nameof(HasDocuments));
            }
        }

        private string _status;
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                onPropertyChanged(nameof(Status));
                if (Documents.Count > 0)
                {
                    Documents.Clear();
                }

                onPropertyChanged(nameof(HasDocuments));
            }
        }

        private string _vchType;
        public string VchType
        {
            get => _vchType;
            set
            {
                _vchType = value;
                onPropertyChanged(nameof(VchType));
                // Empty or "--ALL--" means every type, so the code resets the type to 0 and hides
                // and empties the series choice.
                if (string.IsNullOrEmpty(_vchType) || _vchType == "--ALL--")
                {
                    m_VchType = 0;
                    IsSeriesVisible = false;
                    Series = "";
                    SeriesList.Clear();
                }
                else
                {
                    // For example "Sale Order" maps through shortName2VchType to the SaleOrder
                    // code, and setVchTypeListBox then reloads SeriesList for that code.
                    m_VchType = shortName2VchType(_vchType);
                    IsSeriesVisible = true;
                    setVchTypeListBox(m_VchType);
                    // The first series is chosen automatically. The flag keeps
                    // validateSeriesDocEnabled from showing an error for a choice the user did not
                    // make, and it is reset right after the assignment.
                    _suppressSeriesValidation = true;
                    Series = SeriesList.Count > 0 ? SeriesList[0] : "";
                    _suppressSeriesValidation = false;
                }

                if (Documents.Count > 0)
                {
                    Documents.Clear();
                }

                onPropertyChanged(nameof(HasDocuments));
            }
        }

        private string _series;
        public string Series
        {
            get => _series;
            set
            {
                _series = value;
                onPropertyChanged(nameof(Series));

                // Validate only in response to an explicit user selection change
                if (!_initializing && !string.IsNullOrEmpty(_series) && _series != "--All--" && m_VchType != 0)
                {
                    // This may reset _series to empty without going through this setter again.
                    validateSeriesDocEnabled();
                }

                if (Documents.Count > 0)
                {
                    Documents.Clear();
                }

                onPropertyChanged(nameof(HasDocuments));
            }
        }

        private bool _isSeriesVisible;
        public bool IsSeriesVisible
        {
            get => _isSeriesVisible;
            set { _isSeriesVisible = value; onPropertyChanged(nameof(IsSeriesVisible)); }
        }

        private bool _selectAll;
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                onPropertyChanged(nameof(SelectAll));
                // Pushing the value to every row means unchecking SelectAll also clears selections
                // made by hand on individual rows.
                SelectAllDocuments(_selectAll);
            }
        }

        /// <summary>
        /// Set by requestAbort, cleared at the start of each upload, and checked once per document
        /// before that document is processed.
        /// </summary>
        private bool _abortRequested;
        internal bool _initializing;           // true while Show() is running initialization
        internal bool _suppressSeriesValidation; // true only for internal Series assignment from VchType change

        /// <summary>
        /// Computed, so every place that changes Documents must raise HasDocuments itself; changes
        /// to the ObservableCollection alone do not notify this property.
        /// </summary>
        public bool HasDocuments => Documents != null && Documents.Count > 0;

        public ObservableCollection<string> StatusList { get; set; }
        public ObservableCollection<string> VchTypeList { get; set; }
        public ObservableCollection<string> SeriesList { get; set; }
        public ObservableCollection<BulkUploadDocItem> Documents { get; set; }

        public ICommand LoadCommand { get; }
        public ICommand UploadCommand { get; }

        private bool _isUploading;
        public bool IsUploading
        {
            get => _isUploading;
            set { _isUploading = value; onPropertyChanged(nameof(IsUploading)); }
        }

        private string _progressText;
        public string ProgressText
        {
            get => _progressText;
            set { _progressText = value; onPropertyChanged(nameof(ProgressText)); }
        }

        public frmBulkUploadBusyDocsViewModel()
        {
            TitleText = "Upload BUSY Invoices/Documents on Google Drive";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Upload BUSY Invoices/Documents on Google Drive",
                    UsedForListing = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand = new RelayCommand(_ => NavigationService.Instance.GoBack())
                }
            };

            // The collections must exist before the first setter below runs, because the
            // StartDate, EndDate, Status, VchType and Series setters all read Documents.Count and
            // VchType touches SeriesList.
            StatusList = new ObservableCollection<string> { "All", "Pending", "Uploaded" };
            VchTypeList = new ObservableCollection<string>();
            SeriesList = new ObservableCollection<string>();
            Documents = new ObservableCollection<BulkUploadDocItem>();

            // Set initial values (before _initializing = true)
            StartDate = CompSettings.BegDate;
            EndDate = CommonFnc.getLastVchDate();
            Status = "All";
            VchType = "";
            Series = "";
            IsSeriesVisible = false;
            IsUploading = false;
            ProgressText = "";
            // If this adds no types, VchType stays empty and no series list is shown.
            getVchTypeCol();

            // Suppress series validation popup during initialization
            _initializing = true;
            if (VchTypeList.Count > 0)
            {
                VchType = VchTypeList[0]; // triggers VchType setter which loads series
            }

            // Commands are created last; their can-execute checks read IsUploading, the dates and
            // Documents, which are all set by this point.
            LoadCommand = new RelayCommand(_ => loadLV(), _ => canLoad());
            UploadCommand = new RelayCommand(_ => saveRec(), _ => canUpload());
        }

        #region IDataErrorInfo
        public string Error => null;

        /// <summary>
        /// Only the two dates are checked, with DateTime.MinValue standing for an unset date; every
        /// other column reports no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(StartDate):
                        if (StartDate == DateTime.MinValue)
                            return "Start Date is required";
                        break;

                    case nameof(EndDate):
                        if (EndDate == DateTime.MinValue)
                            return "End Date is required";
                        break;
                }
                return null;
            }
        }
        #endregion

        #region methods
        public void SelectAllDocuments(bool isSelected)
        {
            foreach (var doc in Documents)
                doc.IsSelected = isSelected;
        }

        public void requestAbort()
        {
            // Asks only while an upload is running and no abort is pending, and answering No
            // leaves the upload going. The flag takes effect before the next document, not during
            // the current one.
            if (IsUploading && !_abortRequested)
            {
                bool ans = PopupService.Instance.AskYesNo("Do you want to Abort ?", "Abort !!");
                if (ans)
                    _abortRequested = true;
            }
        }

        private void getVchTypeCol()
        {
            // With Drive documents disabled the type list stays empty.
            if (!CompSettings.EnableDocsInGoogleDrive) { return; }

            VchTypeList.Add("Invoice");
            VchTypeList.Add("Bill");
            VchTypeList.Add("Cr. Note");
            VchTypeList.Add("Dr. Note");
            VchTypeList.Add("Sale Order");
            VchTypeList.Add("Purchase Order");
            VchTypeList.Add("Sale Quotation");
            VchTypeList.Add("Purchase Quotation");
            VchTypeList.Add("Stock Transfer");
            VchTypeList.Add("Delivery Challan");
            VchTypeList.Add("GRN");
            VchTypeList.Add("Payment Voucher");
            VchTypeList.Add("Receipt Voucher");
            VchTypeList.Add("Journal Voucher");
            VchTypeList.Add("Contra Voucher");
            VchTypeList.Add("Debit Note");
            VchTypeList.Add("Credit Note");
        }

        private int shortName2VchType(string name)
        {
            // Trimmed and upper-cased, so " invoice " and "Invoice" both match. "Cr. Note" and
            // "Credit Note" are separate entries that map to different enum members. Any unknown
            // name gives 0, which the rest of the class treats as all types.
            switch (name?.Trim().ToUpper())
            {
                case "INVOICE": return (int)Domain.Enums.VchType.Invoice;
                case "BILL": return (int)Domain.Enums.VchType.Bill;
                case "CR. NOTE": return (int)Domain.Enums.VchType.CreditNote;
                case "DR. NOTE": return (int)Domain.Enums.VchType.DebitNote;
                case "SALE ORDER": return (int)Domain.Enums.VchType.SaleOrder;
                case "PURCHASE ORDER": return (int)Domain.Enums.VchType.PurchaseOrder;
                case "SALE QUOTATION": return (int)Domain.Enums.VchType.SaleQuotation;
                case "PURCHASE QUOTATION": return (int)Domain.Enums.VchType.PurchaseQuotation;
                case "STOCK TRANSFER": return (int)Domain.Enums.VchType.StockTransfer;
                case "DELIVERY CHALLAN": return (int)Domain.Enums.VchType.DeliveryChallan;
                case "GRN": return (int)Domain.Enums.VchType.GRN;
                case "PAYMENT VOUCHER": return (int)Domain.Enums.VchType.PaymentVch;
                case "RECEIPT VOUCHER": return (int)Domain.Enums.VchType.ReceiptVch;
                case "JOURNAL VOUCHER": return (int)Domain.Enums.VchType.JournalVch;
                case "CONTRA VOUCHER": return (int)Domain.Enums.VchType.ContraVch;
                case "DEBIT NOTE": return (int)Domain.Enums.VchType.CFormDebit;
                case "CREDIT NOTE": return (int)Domain.Enums.VchType.CFormCredit;
                default: return 0;
            }
        }

        private void setVchTypeListBox(int vchTypeCode)
        {
            // Cleared first so that type 0 or a failed load leaves no series from the previous
            // type. Blank names are skipped, and an exception leaves the list as far as it was
            // filled.
            SeriesList.Clear();
            if (vchTypeCode == 0) { return; }
            try
            {
                List<string> seriesList = ServiceRegistry.Resolve<IInvoiceRepository>().loadVchSeries(vchTypeCode);
                if (seriesList != null)
                {
                    foreach (string series in seriesList)
                    {
                        if (!string.IsNullOrWhiteSpace(series))
                            SeriesList.Add(series);
                    }
                }
            }
            catch (Exception) { }
        }

        private long getSeriesCode()
        {
            // 0 means no series filter. Otherwise the type and series name are combined into a
            // master name, which is looked up among series masters.
            if (string.IsNullOrEmpty(Series) || Series == "--All--" || m_VchType == 0)
                return 0;
            return MasterHelper.masterName2CodeIfExist(MasterHelper.series2MasterName(m_VchType, Series), MasterConstants.SERIES_MAST);
        }

        private bool canLoad()
        {
            // Only checks that both dates are set; the financial-year range check runs inside
            // loadLV when the command executes.
            return !IsUploading && StartDate != DateTime.MinValue && EndDate != DateTime.MinValue;
        }

        private bool validateStartDate()
        {
            if (StartDate == DateTime.MinValue)
            {
                PopupService.Instance.ShowError("Invalid Date !", "Invalid Start Date !!!");
                return false;
            }

            // Beyond being set, the date must fall within the current financial year, or a fixed
            // error message is shown.
            bool valid = CommonFunctions.ValidDateInCurFY(StartDate, "", out string errMsg);
            if (!valid) { PopupService.Instance.ShowError("Invalid Date !", "Start Date is out of range of current F.Y."); return false; }

            return true;
        }

        private bool validateEndDate()
        {
            if (EndDate == DateTime.MinValue)
            {
                PopupService.Instance.ShowError("Invalid Date !", "Invalid End Date !!!");
                return false;
            }

            bool valid = CommonFunctions.ValidDateInCurFY(EndDate, "", out string errMsg);
            if (!valid) { PopupService.Instance.ShowError("Invalid Date !", "End Date is out of range of current F.Y."); return false; }

            return true;
        }

        private void loadLV()
        {
            // Accounting vouchers (payment, receipt, journal, contra and the two CForm types) get
            // their party from repo.getParty by voucher code. All other types take the party name
            // from master code L3.
            bool isAccVchType(int vt) =>
                vt == (int)Domain.Enums.VchType.PaymentVch ||
                vt == (int)Domain.Enums.VchType.ReceiptVch ||
                vt == (int)Domain.Enums.VchType.JournalVch ||
                vt == (int)Domain.Enums.VchType.ContraVch ||
                vt == (int)Domain.Enums.VchType.CFormDebit ||
                vt == (int)Domain.Enums.VchType.CFormCredit;

            // Resetting SelectAll first unchecks the current rows before they are cleared, so the
            // header box does not stay checked over a fresh list.
            SelectAll = false;
            Documents.Clear();

            // Either failing date shows its own error and leaves the list empty; the end date is
            // not checked if the start date fails.
            if (!validateStartDate() || !validateEndDate())
            {
                onPropertyChanged(nameof(HasDocuments));
                return;
            }

            try
            {
                IInvoiceRepository repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                long vchSeriesCode = getSeriesCode();
                // Status is passed as the selected text ("All", "Pending" or "Uploaded"); a series
                // code of 0 and m_VchType of 0 mean no filter on those fields.
                var docs = repo.loadLV(StartDate, EndDate, m_VchType, vchSeriesCode, Status);

                if (docs == null || docs.Count == 0)
                {
                    PopupService.Instance.ShowInfo("Data Not Available !", "No vouchers found for the selected filters.");
                    onPropertyChanged(nameof(HasDocuments));
                    return;
                }

                foreach (var doc in docs)
                {
                    var vchType = doc.I1;
                    string partyName;
                    if (isAccVchType(vchType))
                    {
                        partyName = repo.getParty(doc.L1);
                    }
                    else
                    {
                        partyName = MasterHelper.masterCode2NameIfExist(doc.L3);
                    }

                    string seriesName = "";
                    // A series code of 0 or below means the voucher has no series, which is shown
                    // as empty text.
                    if (doc.L2 > 0)
                    {
                        seriesName = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(doc.L2));
                    }

                    // A voucher counts as uploaded when S2 holds any text; for example, an empty
                    // S2 gives Pending.
                    string docStatus = string.IsNullOrEmpty(doc.S2) ? "Pending" : "Uploaded";

                    var item = new BulkUploadDocItem
                    {
                        IsSelected = false,
                        Date = CommonFnc.formatDate(doc.Date1, true),
                        VchType = MasterHelper.VchType2ShortName(vchType),
                        VchNo = doc.S1?.Trim() ?? "",
                        Series = seriesName,
                        Party = partyName,
                        Status = docStatus,
                        VchCode = doc.L1,
                        VchSeriesCode = doc.L2,
                        VchTypeCode = vchType,
                        MasterCode1 = doc.L3
                    };

                    Documents.Add(item);
                }
            }
            catch (Exception ex)
            {
                // A failure part way through keeps the rows already added.
                PopupService.Instance.ShowError("Error", "Error loading vouchers:\n" + ex.Message);
            }

            onPropertyChanged(nameof(HasDocuments));
        }

        private void validateSeriesDocEnabled()
        {
            // Checking the flag here as well makes calls during the automatic series choice do
            // nothing.
            if (_suppressSeriesValidation) return;
            long vchSeriesCode = getSeriesCode();
            // A code of 0 covers empty, "--All--" and unmatched series, so nothing is looked up
            // for them.
            if (vchSeriesCode == 0) return;
            IInvoiceRepository repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            bool docEnabled = repo.docEnabled(vchSeriesCode);
            if (!docEnabled)
            {
                // _series is written directly, not through Series, so the setter does not run
                // again; the calling setter clears Documents after this returns.
                _series = "";
                onPropertyChanged(nameof(Series));
                PopupService.Instance.ShowError("Can't Upload !",
                    "Upload Invoices/Documents feature is not enabled for this series. Kindly enable the option in voucher series configuration before starting bulk upload process.");
            }
        }

        private bool canUpload()
        {
            // Needs at least one checked row and no upload in progress, so a second upload cannot
            // start while one runs.
            return !IsUploading && Documents.Any(d => d.IsSelected);
        }

        private void saveRec()
        {
            // The selection is copied to a list so the loop works on a fixed set of rows.
            var selected = Documents.Where(d => d.IsSelected).ToList();
            if (selected.Count == 0)
            {
                PopupService.Instance.ShowInfo("Invalid Selection !", "No Voucher is Selected");
                return;
            }

            // Warn when voucher numbering is not set for the selected series
            if (m_VchType != 0 && !string.IsNullOrEmpty(Series) && Series != "--All--")
            {
                long vchSeriesCode = getSeriesCode();
                if (vchSeriesCode > 0)
                {
                    VoucherNumberingDTO vchNumInfo = null;
                    try { vchNumInfo = VchHelper.getVchNumInfoData((int)vchSeriesCode); } catch (Exception) { }
                    // The warning does not stop the upload, and a failed numbering lookup is
                    // ignored and gives no warning.
                    if (vchNumInfo != null && vchNumInfo.NumberingType == (int)enuNumType.NotRequired)
                    {
                        PopupService.Instance.ShowInfo("Warning !",
                            "Voucher Numbering is essential to maintain uniqueness of Invoice/ Document. Please enable Voucher Numbering in Voucher Series.");
                    }
                }
            }

            bool ans = PopupService.Instance.AskYesNo("The upload process will take some time. Do you want to upload the selected Invoices/Documents on Google Drive ?", "Upload Invoices/Documents !!");
            if (!ans) return;

            // IsUploading disables both commands through their can-execute checks and lets
            // requestAbort ask; the finally block resets it.
            IsUploading = true;
            _abortRequested = false;
            ProgressText = "";
            PopupService.Instance.ShowBusyOverlay("Uploading Invoices/Documents to Google Drive. Please wait...");

            try
            {
                IInvoiceRepository repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                int totalCount = selected.Count;
                int successCount = 0;

                for (int i = 0; i < selected.Count; i++)
                {
                    var item = selected[i];
                    // Lets the dispatcher run queued input, including an abort request, before
                    // each document.
                    doEvents();

                    // On abort the remaining documents are not processed but still count in
                    // totalCount. For example, with 5 selected and 2 uploaded before the abort,
                    // the summary reports 2 of 5 uploaded and 3 failed.
                    if (_abortRequested) { break; }

                    try
                    {
                        string docName;
                        // The name is the full voucher type name, plus "-" and the trimmed number
                        // when a number exists; GSTFunc then handles special characters in it.
                        if (CommonFnc.BlankStr(item.VchNo))
                            docName = CommonFnc.vchType2FullName(item.VchTypeCode);
                        else
                            docName = CommonFnc.vchType2FullName(item.VchTypeCode) + "-" + item.VchNo.Trim();

                        docName = GSTFunc.CheckSpecialCharacters(docName).Trim();

                        string tempDir = CommonFnc.getTempPdfGenerationPath();
                        string outputPath;
                        // Except under BUSY_PREMIUM, the file is prefixed with the company code;
                        // for example, docName "A-1" becomes compCode_A-1 in the temp folder.
                        if (GlobalVars.provider == (int)Provider.BUSY_PREMIUM)
                            outputPath = System.IO.Path.Combine(tempDir, docName);
                        else
                            outputPath = System.IO.Path.Combine(tempDir, GlobalVars.compCode + "_" + docName);

                        // Resolve printing format
                        string formatName = repo.formatName(item.VchSeriesCode);
                        if (CommonFnc.BlankStr(formatName)) formatName = "STANDARD";

                        int reportID;
                        bool journalCN = (item.VchTypeCode == (int)Domain.Enums.VchType.ContraVch || item.VchTypeCode == (int)Domain.Enums.VchType.JournalVch);
                        reportID = CommonFnc.vchType2PRID(item.VchTypeCode, journalCN);
                        // Types without a report ID are counted as successes without any file
                        // being created or uploaded.
                        if (reportID == 0) { successCount++; continue; }

                        PrintingService printingService = new PrintingService();
                        var vch = new VchRequestDTO { vchCode = (int)item.VchCode, vchSeriesCode = (int)item.VchSeriesCode };
                        var request = new PrintingRequestDTO
                        {
                            repId = (short)reportID,
                            vchRequest = vch,
                            formatName = formatName,
                            entity = EntityType.Voucher,
                            outputFilePath = outputPath + ".pdf",
                            updateFileName = false,
                            printerConfig = printingService.getHardwareConfig()
                        };

                        bool isOpen = false;
                        string curFilePath = "";
                        // The PDF is written to outputPath plus ".pdf", and the extension is
                        // appended to outputPath afterwards so the upload reads that same file.
                        printingService.generatePdf(ref request, PrintOutputType.PdfFile, ref isOpen, ref curFilePath);

                        outputPath += ".pdf";
                        string driveFileName = docName + ".pdf";
                        // Item1 reports success and Item3 holds the link stored for the voucher;
                        // the Drive name is docName plus ".pdf", without the company prefix.
                        var result = GoogleDriveService.Instance.uploadDocumentToDrive(outputPath, driveFileName, null);

                        if (result.Item1)
                        {
                            repo.updateGoogleDriveDocLink(item.VchCode, result.Item3);
                            repo.updateGoogleDriveDocName(item.VchCode, driveFileName);
                            successCount++;
                        }
                        else
                        {
                            // A failure only marks this row, and the loop moves on to the next
                            // document.
                            item.Status = "Failed";
                        }
                    }
                    catch (Exception)
                    {
                        item.Status = "Failed";
                    }
                }

                // The overlay is hidden before the summary popup. The finally block hides it
                // again, which also covers an exception thrown outside the per-document try.
                PopupService.Instance.HideBusyOverlay();

                int failedCount = totalCount - successCount;
                if (failedCount > 0)
                    PopupService.Instance.ShowInfo("Upload Complete", $"{successCount} of {totalCount} documents uploaded. {failedCount} failed.");
                else
                    PopupService.Instance.ShowSuccess("Invoices/Documents Uploaded !", "Invoices/Documents uploaded successfully on Google Drive.");

                // Reloading rebuilds Documents from the repository with the same filters, so rows
                // show stored status and in-memory "Failed" marks are replaced.
                loadLV();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Upload failed: " + ex.Message);
            }
            finally
            {
                PopupService.Instance.HideBusyOverlay();
                IsUploading = false;
                ProgressText = "";
            }
        }

        private void doEvents()
        {
            // Invoke is synchronous, so the empty action at Background priority returns only after
            // work queued at higher priorities, such as input and rendering, has run.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
        #endregion
    }
}
