/*
 * Backs an export screen that writes a report as PDF, Microsoft Excel or CSV, or sends it to a
 * Google Sheet, using generator delegates the caller supplies. The constructor builds a default
 * file path in the folder returned by getPdfFolderPathFromHelp2 and limits the format list to the
 * generators provided. It then picks the starting format, either forcing PDF-only mode or
 * restoring the stored choice. Setting DataFormat re-runs updateVisibilityBasedOnDataFormat, which
 * toggles option visibility and rewrites FileName's extension. ExportCommand stores the chosen
 * format, then dispatches to exportPdf, exportWithGenerator or exportToGoogleSheet. The file-based
 * paths ask before overwriting, save the target folder and offer to open the result.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Domain.Enums;
using Domain.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Printing.Services;



namespace Presentation.ViewModels
{
    public class frmExportRepViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These delegates come from the caller, and a null one keeps its format out of
        /// DataFormatOptions. The Excel and CSV delegates write to the path they are given, the PDF
        /// delegate returns a path it produced, and the Google Sheet delegate takes a sheet name
        /// and two option codes.
        /// </summary>
        private Action<string> _excelGenerator;
        private Action<string> _csvGenerator;
        private Func<string> _pdfGenerator;
        private Action<string, int, int> _googleSheetGenerator;
        /// <summary>
        /// When true, the zero-display, password and blank-column options stay hidden while
        /// Microsoft Excel is selected.
        /// </summary>
        private readonly bool _hideExtraExcelOptions;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        private string _dataFormat;
        /// <summary>
        /// Setting this always re-runs the visibility pass, even for an unchanged value. That is
        /// why the constructor's assignment also corrects the default path's .pdf extension to
        /// match the starting format.
        /// </summary>
        public string DataFormat
        {
            get { return _dataFormat; }
            set
            {
                _dataFormat = value;
                onPropertyChanged("DataFormat");
                updateVisibilityBasedOnDataFormat();
            }
        }

        private bool _isBrowseButtonVisible = true;
        private bool _isDelimiterVisible;
        private bool _isSetColumnsWidthVisible;
        private bool _isRemoveDoubleQuotesVisible;
        private bool _isShowZeroNumericFieldVisible;
        private bool _isPasswordToOpenFileVisible;
        private bool _isForBlankColumnVisible;
        private bool _isAttachLinkVisible;
        /// <summary>
        /// Holds the PDF the caller prepared. exportPdf moves or locks it when no PDF generator is
        /// given, and the back command deletes it if it still exists.
        /// </summary>
        private string _tempFilePath = "";
        /// <summary>
        /// Set from getPdfFolderPathFromHelp2 in the constructor. It serves as the base folder
        /// whenever FileName has lost its directory, for example after a Google Sheet selection.
        /// </summary>
        private string _localExportFolder = "";
        public bool IsDelimiterVisible
        {
            get { return _isDelimiterVisible; }
            set
            {
                _isDelimiterVisible = value;
                onPropertyChanged("IsDelimiterVisible");
            }
        }

        public bool IsSetColumnsWidthVisible
        {
            get { return _isSetColumnsWidthVisible; }
            set
            {
                _isSetColumnsWidthVisible = value;
                onPropertyChanged("IsSetColumnsWidthVisible");
            }
        }

        public bool IsRemoveDoubleQuotesVisible
        {
            get { return _isRemoveDoubleQuotesVisible; }
            set
            {
                _isRemoveDoubleQuotesVisible = value;
                onPropertyChanged("IsRemoveDoubleQuotesVisible");
            }
        }

        public bool IsShowZeroNumericFieldVisible
        {
            get { return _isShowZeroNumericFieldVisible; }
            set
            {
                _isShowZeroNumericFieldVisible = value;
                onPropertyChanged("IsShowZeroNumericFieldVisible");
            }
        }

        public bool IsPasswordToOpenFileVisible
        {
            get { return _isPasswordToOpenFileVisible; }
            set
            {
                _isPasswordToOpenFileVisible = value;
                onPropertyChanged("IsPasswordToOpenFileVisible");
            }
        }

        public bool IsForBlankColumnVisible
        {
            get { return _isForBlankColumnVisible; }
            set
            {
                _isForBlankColumnVisible = value;
                onPropertyChanged("IsForBlankColumnVisible");
            }
        }

        public bool IsAttachLinkVisible
        {
            get { return _isAttachLinkVisible; }
            set
            {
                _isAttachLinkVisible = value;
                onPropertyChanged("IsAttachLinkVisible");
            }
        }

        public bool IsBrowseButtonVisible
        {
            get { return _isBrowseButtonVisible; }
            set
            {
                _isBrowseButtonVisible = value;
                onPropertyChanged("IsBrowseButtonVisible");
            }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                onPropertyChanged("FileName");
            }
        }

        private string _delimiter = ",";
        public string Delimiter
        {
            get { return _delimiter; }
            set
            {
                _delimiter = value;
                onPropertyChanged("Delimiter");
            }
        }

        private bool _removeDoubleQuotes = true;
        public bool RemoveDoubleQuotes
        {
            get { return _removeDoubleQuotes; }
            set
            {
                _removeDoubleQuotes = value;
                onPropertyChanged("RemoveDoubleQuotes");
            }
        }

        private string _showZeroNumericFieldAs;
        public string ShowZeroNumericFieldAs
        {
            get { return _showZeroNumericFieldAs; }
            set
            {
                _showZeroNumericFieldAs = value;
                onPropertyChanged("ShowZeroNumericFieldAs");
            }
        }

        private string _passwordToOpenFile;
        /// <summary>
        /// A non-blank value routes PDF exports through PrintingService.lockPdf and makes .xlsx
        /// exports be encrypted after generation. Whitespace alone counts as no password.
        /// </summary>
        public string PasswordToOpenFile
        {
            get { return _passwordToOpenFile; }
            set
            {
                _passwordToOpenFile = value;
                onPropertyChanged("PasswordToOpenFile");
            }
        }

        private string _forBlankColumn;
        public string ForBlankColumn
        {
            get { return _forBlankColumn; }
            set
            {
                _forBlankColumn = value;
                onPropertyChanged("ForBlankColumn");
            }
        }

        private string _attachLink;
        public string AttachLink
        {
            get { return _attachLink; }
            set
            {
                _attachLink = value;
                onPropertyChanged("AttachLink");
            }
        }

        public ObservableCollection<string> DataFormatOptions { get; set; }

        public ObservableCollection<string> ShowZeroNumericFieldOptions { get; set; }

        public ObservableCollection<string> ForBlankColumnOptions { get; set; }

        public ObservableCollection<string> AttachLinkOptions { get; set; }

        public ICommand ExportCommand { get; }

        public ICommand SetColumnsWidthCommand { get; }

        public ICommand BrowseCommand { get; }

        // Request browse from view
        public event Action BrowseRequested;

        // When true, only PDF export allowed and Data Format is locked
        private bool _isPdfOnlyMode;
        /// <summary>
        /// The constructor sets this before assigning DataFormat, so the visibility pass triggered
        /// by that assignment already hides Attach Link.
        /// </summary>
        public bool IsPdfOnlyMode
        {
            get { return _isPdfOnlyMode; }
            set { _isPdfOnlyMode = value; onPropertyChanged("IsPdfOnlyMode"); }
        }

        // Stored export type values
        private const short EXPORT_EXCEL = 1;
        private const short EXPORT_TEXT_D1 = 3;   // Text File - Delimited
        private const short EXPORT_HTML = 4;
        private const short EXPORT_TEXT_F1 = 5;   // Text File - Fixed
        private const short EXPORT_PDF = 6;
        private const short EXPORT_CSV = 9;
        private const short EXPORT_GOOGLE_SHEET = 10;

        /// <summary>
        /// Every parameter is optional. reportName takes priority over the voucher lookup for the
        /// default name. fileType only chooses the starting format, while the supplied generators
        /// decide which formats are offered.
        /// </summary>
        public frmExportRepViewModel(ExportFileType fileType = ExportFileType.Excel, int vchCode = 0, string tmpFilePath = "", Action<string> excelGenerator = null, Action<string> csvGenerator = null, Func<string> pdfGenerator = null, string reportName = null, Action<string, int, int> googleSheetGenerator = null, bool hideExtraExcelOptions = false)
        {
            _tempFilePath = tmpFilePath;
            _hideExtraExcelOptions = hideExtraExcelOptions;

            _excelGenerator = excelGenerator;
            _csvGenerator = csvGenerator;
            _pdfGenerator = pdfGenerator;
            _googleSheetGenerator = googleSheetGenerator;

            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Export Data",
                UsedForListing = false,
                ShowStarButton = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                BackCommand = new RelayCommand(backCommandExecute),
            };

            string defaultFileName;
            if (!string.IsNullOrEmpty(reportName))
            {
                defaultFileName = reportName + ".pdf";
            }
            else
            {
                // For example, vchName "Sales" with vchNo "A/12" gives "Sales - A-12.pdf". A
                // backslash becomes " -" and a slash becomes "-", so the number cannot add folder
                // levels to the path.
                var subject = CommonFnc.getInvoiceSubject(vchCode);
                defaultFileName = string.IsNullOrEmpty(subject.vchNo)
                    ? subject.vchName + ".pdf"
                    : subject.vchName + " - " + subject.vchNo + ".pdf";

                defaultFileName = defaultFileName.Replace("\\", " -");
                defaultFileName = defaultFileName.Replace("/", "-");

                // If nothing but the extension remains, such as ".pdf" from an empty vchName and
                // vchNo, the temp file's own name is used instead, or "Report.pdf" when there is
                // no temp path.
                if (string.IsNullOrWhiteSpace(Path.GetFileNameWithoutExtension(defaultFileName)))
                {
                    defaultFileName = !string.IsNullOrEmpty(tmpFilePath) ? Path.GetFileName(tmpFilePath) : "Report.pdf";
                }
            }

            var svc = new Controller.Services.MailService();
            _localExportFolder = svc.getPdfFolderPathFromHelp2();
            // The name still ends in .pdf at this point. The DataFormat assignment further down
            // changes the extension to suit the chosen format.
            FileName = Path.Combine(_localExportFolder, defaultFileName);

            // Fills DataFormatOptions with every format. It is replaced below by the formats this
            // screen can produce: PDF, and those whose generator was supplied.
            initializeCollections();

            // Microsoft Excel is left out in a demo copy even when a generator exists. PDF is
            // always offered, and the list order here (Excel, Google Sheet, PDF, CSV) is the order
            // shown.
            bool isDemoCopy = GlobalVars.DEMO_COPY;
            {
                DataFormatOptions = new ObservableCollection<string>();
                if (_excelGenerator != null && !isDemoCopy) DataFormatOptions.Add("Microsoft Excel");
                if (_googleSheetGenerator != null) DataFormatOptions.Add("Google Sheet");
                DataFormatOptions.Add("PDF");
                if (_csvGenerator != null) DataFormatOptions.Add("CSV");
            }

            ExportCommand = new RelayCommand(export);
            SetColumnsWidthCommand = new RelayCommand(setColumnsWidth);
            // This command only raises BrowseRequested, so the view must subscribe and set
            // FileName itself. With no subscriber, the button does nothing.
            BrowseCommand = new RelayCommand(_ => BrowseRequested?.Invoke());

            // PDF-only mode: Excel requested but no generators → force PDF
            if (fileType == ExportFileType.Excel && _excelGenerator == null && _csvGenerator == null)
            {
                // The early return skips the stored-format lookup, so the format list holds only
                // PDF. The stored choice is neither read nor applied while the screen is in this
                // mode.
                IsPdfOnlyMode = true;
                DataFormatOptions.Clear();
                DataFormatOptions.Add("PDF");
                DataFormat = "PDF";
                return;
            }

            // For Pdf, Excel is preferred whenever it was offered. PDF is therefore chosen only
            // when no Excel generator was supplied or in a demo copy.
            if (fileType == ExportFileType.Excel)
                DataFormat = loadSavedExportFormat();
            else if (fileType == ExportFileType.Pdf)
                DataFormat = DataFormatOptions.Contains("Microsoft Excel") ? "Microsoft Excel" : "PDF";
            else if (fileType == ExportFileType.Csv)
                DataFormat = "CSV";
            else if (fileType == ExportFileType.Html)
                DataFormat = "HTML";
        }

        // ── Enum ↔ Display-string ─────────────────────────────════

        private static string exportTypeNum2Str(short num)
        {
            // These numbers are the values read by getSilentConfigExportType and written by
            // updateSilentConfigExportType. This switch and exportTypeStr2Num must stay in step
            // with each other. An unknown number yields "", which loadSavedExportFormat treats as
            // having no stored choice.
            switch (num)
            {
                case EXPORT_EXCEL: return "Microsoft Excel";
                case EXPORT_TEXT_D1: return "Text File - Delimited";
                case EXPORT_HTML: return "HTML";
                case EXPORT_TEXT_F1: return "Text File - Fixed Width";
                case EXPORT_PDF: return "PDF";
                case EXPORT_CSV: return "CSV";
                case EXPORT_GOOGLE_SHEET: return "Google Sheet";
                default: return "";
            }
        }

        private static short exportTypeStr2Num(string str)
        {
            // Unknown text, including an empty DataFormat, maps to 0. saveSilentConfigExportType
            // skips that value, so nothing gets stored.
            switch (str)
            {
                case "Microsoft Excel": return EXPORT_EXCEL;
                case "Text File - Delimited": return EXPORT_TEXT_D1;
                case "HTML": return EXPORT_HTML;
                case "Text File - Fixed Width": return EXPORT_TEXT_F1;
                case "PDF": return EXPORT_PDF;
                case "CSV": return EXPORT_CSV;
                case "Google Sheet": return EXPORT_GOOGLE_SHEET;
                default: return 0;
            }
        }

        // ── Load saved export format ──────────────────────────════

        private string loadSavedExportFormat()
        {
            try
            {
                // For example, a stored 9 maps to "CSV". If no CSV generator was given, "CSV" is
                // not in DataFormatOptions, so the fallback picks Microsoft Excel if offered, else
                // PDF. The catch repeats the same fallback, so a failing repository call still
                // leaves a format selected.
                var ctrl = ServiceRegistry.Resolve<IMasterServiceRepository>();
                short exportType = ctrl.getSilentConfigExportType();
                string savedFormat = exportTypeNum2Str(exportType);

                // If the saved format is available in this form, use it
                if (!string.IsNullOrEmpty(savedFormat) && DataFormatOptions.Contains(savedFormat))
                    return savedFormat;

                // Fallback: Excel if available, then PDF, then first option
                if (DataFormatOptions.Contains("Microsoft Excel")) return "Microsoft Excel";
                if (DataFormatOptions.Contains("PDF")) return "PDF";
                return DataFormatOptions.Count > 0 ? DataFormatOptions[0] : "";
            }
            catch
            {
                if (DataFormatOptions.Contains("Microsoft Excel")) return "Microsoft Excel";
                if (DataFormatOptions.Contains("PDF")) return "PDF";
                return DataFormatOptions.Count > 0 ? DataFormatOptions[0] : "";
            }
        }

        // ── Save current DataFormat selection ─────────────────════

        private void saveSilentConfigExportType()
        {
            // This runs before the export itself, so the choice is stored even if the user later
            // declines to overwrite or the export throws. Errors from the repository are
            // swallowed.
            try
            {
                short exportType = exportTypeStr2Num(DataFormat);
                if (exportType > 0)
                {
                    var ctrl = ServiceRegistry.Resolve<IMasterServiceRepository>();
                    ctrl.updateSilentConfigExportType(exportType);
                }
            }
            catch (Exception)
            {
                // Silently ignore - don't block export if save fails
            }
        }

        // ── Back command ────────────────────────────────────────════

        private void backCommandExecute()
        {
            // File.Exists returns false for an empty or null path, so a screen opened without a
            // temp file skips the delete and only navigates back.
            if (System.IO.File.Exists(_tempFilePath))
                System.IO.File.Delete(_tempFilePath);

            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// The three option lists built here are used as they stand. Their strings, such as "Nill"
        /// and "From Last Row (Any)", must match the comparisons in exportToGoogleSheet, or the
        /// codes sent fall back to 0.
        /// </summary>
        private void initializeCollections()
        {
            DataFormatOptions = new ObservableCollection<string>
            {
                "Microsoft Excel"
                ,"Google Sheet"
                , "PDF"
                , "HTML"
                , "CSV"
                , "Text File - Delimited"
                , "Text File - Fixed Width"
            };

            ShowZeroNumericFieldOptions = new ObservableCollection<string>
            {
                "Zero"
                , "Blank"
                , "-"
                , "Nill"
            };

            ForBlankColumnOptions = new ObservableCollection<string>
            {
                "Not Reqd."
                , "From Last Primary Row"
                , "From Last Row (Any)"
            };

            AttachLinkOptions = new ObservableCollection<string>
            {
                "Yes"
                , "No"
            };
        }

        private void updateVisibilityBasedOnDataFormat()
        {
            if (string.IsNullOrEmpty(DataFormat))
            {
                IsDelimiterVisible = false;
                IsSetColumnsWidthVisible = false;
                IsRemoveDoubleQuotesVisible = false;
                IsShowZeroNumericFieldVisible = false;
                IsPasswordToOpenFileVisible = false;
                IsForBlankColumnVisible = false;
                IsAttachLinkVisible = false;
                IsBrowseButtonVisible = true;
                return;
            }

            // Each option is shown only for its formats. Microsoft Excel shows zero-display,
            // password and blank-column options, Google Sheet shows zero-display and blank-column,
            // and PDF shows password plus, outside PDF-only mode, Attach Link.
            IsDelimiterVisible = DataFormat == "Text File - Delimited";
            IsSetColumnsWidthVisible = DataFormat == "Text File - Fixed Width";
            IsRemoveDoubleQuotesVisible = DataFormat == "Text File - Delimited";
            IsShowZeroNumericFieldVisible = (DataFormat == "Microsoft Excel" || DataFormat == "Google Sheet");
            IsPasswordToOpenFileVisible = (DataFormat == "Microsoft Excel" || DataFormat == "PDF");
            IsForBlankColumnVisible = (DataFormat == "Microsoft Excel" || DataFormat == "Google Sheet");

            // When hideExtraExcelOptions is set, suppress advanced options for Excel format
            if (_hideExtraExcelOptions && DataFormat == "Microsoft Excel")
            {
                IsShowZeroNumericFieldVisible = false;
                IsPasswordToOpenFileVisible = false;
                IsForBlankColumnVisible = false;
            }

            // Attach Link only for PDF outside PDF-only mode
            IsAttachLinkVisible = DataFormat == "PDF" && !_isPdfOnlyMode;

            // Google Sheet writes no local file, so Browse is hidden.
            IsBrowseButtonVisible = DataFormat != "Google Sheet";

            if (!string.IsNullOrEmpty(FileName))
            {
                string filenameOnly = Path.GetFileNameWithoutExtension(FileName);

                // FileName is reduced to the bare name without folder or extension, and
                // exportToGoogleSheet later uses it as the sheet name.
                if (DataFormat == "Google Sheet")
                {
                    FileName = filenameOnly;
                }
                else
                {
                    // For example, "D:\Exports\Sales - 12.pdf" switched to Microsoft Excel becomes
                    // "D:\Exports\Sales - 12.xlsx". After a Google Sheet selection FileName is
                    // only "Sales - 12", with no folder, so it is rebuilt under _localExportFolder
                    // rather than left as a bare name.
                    string newExt = ".pdf";
                    if (DataFormat == "Microsoft Excel") newExt = ".xlsx";
                    else if (DataFormat == "CSV" || DataFormat == "Text File - Delimited") newExt = ".csv";
                    else if (DataFormat == "HTML") newExt = ".html";
                    else if (DataFormat == "Text File - Fixed Width") newExt = ".txt";

                    if (string.IsNullOrEmpty(Path.GetDirectoryName(FileName)) && !string.IsNullOrEmpty(_localExportFolder))
                        FileName = Path.Combine(_localExportFolder, filenameOnly + newExt);
                    else
                        FileName = Path.ChangeExtension(FileName, newExt);
                }
            }
        }

        private void setColumnsWidth(object obj)
        {
            try
            {
                MessageBox.Show(
                    "Set Columns Width functionality will be implemented here.",
                    "Set Columns Width", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Validation runs first, then the format is stored and the export dispatched. Microsoft
        /// Excel or CSV without a generator, and any other format name, match no branch, so nothing
        /// is written. Exceptions from any branch end in the error popup below.
        /// </summary>
        private void export(object obj)
        {
            try
            {
                if (string.IsNullOrEmpty(DataFormat))
                {
                    PopupService.Instance.ShowError("Validation Error", "Please select a data format.");
                    return;
                }

                if (string.IsNullOrEmpty(FileName))
                {
                    PopupService.Instance.ShowError("Validation Error", "Please specify a file name.");
                    return;
                }

                // Save current DataFormat for silent pre-selection next time
                saveSilentConfigExportType();

                if (DataFormat == "PDF")
                {
                    exportPdf();
                }
                else if (DataFormat == "Microsoft Excel" && _excelGenerator != null)
                {
                    exportWithGenerator(_excelGenerator, ".xlsx");
                }
                else if (DataFormat == "CSV" && _csvGenerator != null)
                {
                    exportWithGenerator(_csvGenerator, ".csv");
                }
                else if (DataFormat == "Google Sheet")
                {
                    exportToGoogleSheet();
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error during export: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes one of two paths. With a PDF generator, its output is copied or password-locked
        /// into place. Otherwise the caller's _tempFilePath is moved or locked. Both paths ask
        /// before overwriting, create the target folder if needed and save it with
        /// savePdfFolderPathToHelp2, so the next default path starts there.
        /// </summary>
        private void exportPdf()
        {
            if (_pdfGenerator != null)
            {
                try
                {
                    string tmpFile = _pdfGenerator();

                    string targetDir = System.IO.Path.GetDirectoryName(FileName);
                    if (!System.IO.Directory.Exists(targetDir)) System.IO.Directory.CreateDirectory(targetDir);

                    // ChangeExtension makes sure the written file ends in .pdf, whatever extension
                    // FileName currently holds.
                    string finalFileName = System.IO.Path.ChangeExtension(FileName, ".pdf");
                    if (System.IO.File.Exists(finalFileName))
                    {
                        bool ok = PopupService.Instance.AskYesNo(
                            "File already exists at the provided location, would you like to overwrite it?",
                            "Confirmation!");
                        // Declining returns before anything is written, so the existing file is
                        // kept.
                        if (!ok) return;
                        System.IO.File.Delete(finalFileName);
                    }

                    if (!string.IsNullOrWhiteSpace(PasswordToOpenFile))
                    {
                        PrintingService.lockPdf(tmpFile, finalFileName, PasswordToOpenFile);
                    }
                    else
                    {
                        // File.Copy is called without an overwrite flag, so it depends on the
                        // delete above having removed any existing file.
                        System.IO.File.Copy(tmpFile, finalFileName);
                    }

                    var svcP = new Controller.Services.MailService();
                    svcP.savePdfFolderPathToHelp2(targetDir);

                    PopupService.Instance.ShowSuccess("Success", "PDF exported successfully.");

                    bool shouldOpenP = PopupService.Instance.AskYesNo(
                        "Do you want to open the exported PDF file?",
                        "Open File");

                    if (shouldOpenP)
                    {
                        CommonFnc.OpenPdfInBrowser(finalFileName);
                    }
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Error", "Error exporting PDF: " + ex.Message);
                }
                return;
            }

            // Without a generator, the caller's temp file is the source. A blank or missing path
            // stops here with an error, before any folder is created.
            if (string.IsNullOrWhiteSpace(_tempFilePath) || !File.Exists(_tempFilePath))
            {
                PopupService.Instance.ShowError("Error", "Source PDF file not found.");
                return;
            }

            string targetDirectory = Path.GetDirectoryName(FileName);
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            if (File.Exists(FileName))
            {
                bool overwrite = PopupService.Instance.AskYesNo(
                    "File already exists at the provided location, would you like to overwrite it?",
                    "Confirmation!");

                if (!overwrite)
                {
                    return;
                }

                File.Delete(FileName);
            }

            if (string.IsNullOrWhiteSpace(PasswordToOpenFile))
            {
                // If FileName still does not exist afterwards, the file named like the temp file
                // in the target folder is renamed to FileName.
                CommonFnc.movePdf(Path.GetDirectoryName(_tempFilePath), targetDirectory, Path.GetFileName(_tempFilePath));
                if (!File.Exists(FileName))
                {
                    File.Move(Path.Combine(targetDirectory, Path.GetFileName(_tempFilePath)), FileName);
                }
            }
            else
            {
                // lockPdf reads _tempFilePath and writes the locked copy to FileName. This code
                // does not move the temp file, so the back command can still delete it.
                PrintingService.lockPdf(_tempFilePath, FileName, PasswordToOpenFile);
            }

            var svc = new Controller.Services.MailService();
            svc.savePdfFolderPathToHelp2(Path.GetDirectoryName(FileName));

            PopupService.Instance.ShowSuccess("Success", "PDF exported successfully.");

            bool shouldOpen = PopupService.Instance.AskYesNo(
                "Do you want to open the exported PDF file?",
                "Open File");

            if (shouldOpen)
            {
                try
                {
                    CommonFnc.OpenPdfInBrowser(FileName);
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Error", "Could not open the file: " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Reached only when DataFormat is Google Sheet. FileName then holds the bare name set by
        /// the visibility pass.
        /// </summary>
        private void exportToGoogleSheet()
        {
            if (_googleSheetGenerator == null)
            {
                PopupService.Instance.ShowError("Error", "Google Sheet export is not available for this view.");
                return;
            }

            try
            {
                string sheetName = System.IO.Path.GetFileNameWithoutExtension(FileName);
                if (string.IsNullOrWhiteSpace(sheetName))
                    sheetName = "Report";

                // Option strings become codes in list order. For zero display, Zero or an unset
                // value gives 0, Blank gives 1, "-" gives 2 and Nill gives 3. For blank columns,
                // Not Reqd. or an unset value gives 0, From Last Primary Row gives 1 and From Last
                // Row (Any) gives 2.
                int showZero = 0;
                if (ShowZeroNumericFieldAs == "Blank") showZero = 1;
                else if (ShowZeroNumericFieldAs == "-") showZero = 2;
                else if (ShowZeroNumericFieldAs == "Nill") showZero = 3;

                int blankCol = 0;
                if (ForBlankColumn == "From Last Primary Row") blankCol = 1;
                else if (ForBlankColumn == "From Last Row (Any)") blankCol = 2;

                _googleSheetGenerator(sheetName, showZero, blankCol);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error during Google Sheet export: " + ex.Message);
            }
        }

        /// <summary>
        /// Shared by Excel and CSV exports. requiredExt replaces FileName's extension, so the
        /// generator always receives a path ending in .xlsx or .csv.
        /// </summary>
        private void exportWithGenerator(Action<string> generator, string requiredExt)
        {
            try
            {
                string actualPath = System.IO.Path.ChangeExtension(FileName, requiredExt);
                string targetDirectory = System.IO.Path.GetDirectoryName(actualPath);

                if (!System.IO.Directory.Exists(targetDirectory))
                {
                    System.IO.Directory.CreateDirectory(targetDirectory);
                }

                if (System.IO.File.Exists(actualPath))
                {
                    bool overwrite = PopupService.Instance.AskYesNo(
                        "File already exists at the provided location, would you like to overwrite it?",
                        "Confirmation!");

                    if (!overwrite)
                    {
                        return;
                    }

                    System.IO.File.Delete(actualPath);
                }

                // The wait cursor is cleared in finally, so it does not stay on if the generator
                // or the encryption step throws. The exception then reaches the outer catch.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    generator(actualPath);
                    
                    // Password protection applies to .xlsx only, and CSV output ignores
                    // PasswordToOpenFile. The written workbook is read back and passed, together
                    // with an ExcelEncryption holding the password, to EPPlus's
                    // EncryptedPackageHandler through reflection that allows non-public members.
                    // The file is then overwritten with the encrypted bytes.
                    if (!string.IsNullOrWhiteSpace(PasswordToOpenFile) && requiredExt == ".xlsx")
                    {
                        var fileBytes = System.IO.File.ReadAllBytes(actualPath);
                        System.Type handlerType = typeof(OfficeOpenXml.ExcelPackage).Assembly.GetType("OfficeOpenXml.Encryption.EncryptedPackageHandler");
                        object handler = System.Activator.CreateInstance(handlerType, true);
                        
                        System.Type encryptionType = typeof(OfficeOpenXml.ExcelEncryption);
                        object encryption = System.Activator.CreateInstance(encryptionType, true);
                        encryptionType.GetProperty("Password").SetValue(encryption, PasswordToOpenFile);
                        
                        using (var ms = (System.IO.MemoryStream)handlerType.GetMethod("EncryptPackage", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(handler, new object[] { fileBytes, encryption }))
                        {
                            System.IO.File.WriteAllBytes(actualPath, ms.ToArray());
                        }
                    }
                }
                finally
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }

                // Excel and CSV exports also save their folder under the PDF-folder setting, so
                // every format shares one last-used location.
                var svcEx = new Controller.Services.MailService();
                svcEx.savePdfFolderPathToHelp2(targetDirectory);
                
                PopupService.Instance.ShowSuccess("Success", "File exported successfully.");

                bool shouldOpen = PopupService.Instance.AskYesNo(
                    "Do you want to open the exported file?",
                    "Open File");

                if (shouldOpen)
                {
                    // UseShellExecute makes the operating system open the file with its associated
                    // application. It defaults to false on .NET Core, so a document path needs it
                    // set explicitly.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(actualPath) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error during export: " + ex.Message);
            }
        }

    }
}
