/*
 * Backs the printer configuration screen by holding every setting as a bindable string. The
 * constructor fills the dropdown lists and blank defaults, then reads the stored hardware config
 * from PrintingService and lets loadDataFromDTO reassign every field, substituting fallbacks for
 * zero or empty values. populateDTO is the reverse conversion, so the two must stay symmetric:
 * shrink percentages are shown as whole numbers and stored as fractions (95 on screen, divided by
 * 100 when saved). Saving validates first, then queues the write on the dispatcher between two
 * progress events, and navigates back on success. The IKeyHandler members send keyboard save and
 * quit down the same paths.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Printing.Services;
using Domain.DTOs;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Numbers stay as text until validateFields and populateDTO parse them, so a text box can hold
    /// any input without a binding conversion error.
    /// </summary>
    public class HardwareConfigurationViewModel : INotifyPropertyChanged, IKeyHandler
    {
        #region Collections
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Filled from the installed printers by loadPrinterDrivers, with a single fallback entry
        /// if enumeration throws.
        /// </summary>
        public ObservableCollection<string> PrinterDriverList { get; set; }
        /// <summary>
        /// Holds only Windows, which is also the value loadDataFromDTO always puts into
        /// PrintingStyle.
        /// </summary>
        public ObservableCollection<string> PrintingStyleList { get; set; }
        public ObservableCollection<string> DosEmulationList { get; set; }
        /// <summary>
        /// The selected text is turned into a number by CommonFnc.spoolFileStr2Num on save, and on
        /// load the selection comes from CommonFnc.spoolFileInt2Str.
        /// </summary>
        public ObservableCollection<string> FileNamePickedFromList { get; set; }
        #endregion

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters pass no argument.
        /// Derived properties such as IsDosMode have no setter and must be raised by name from the
        /// properties they depend on.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Set to true just before the save is queued and reset in its finally block, so bindings
        /// can reflect a save in progress.
        /// </summary>
        private bool _isSaving;
        public bool IsSaving
        {
            get { return _isSaving; }
            set { _isSaving = value; onPropertyChanged(); }
        }

        /// <summary>
        /// StartProgressRequested is raised with a 10-second span when a save is queued.
        /// CompleteProgressRequested is raised in the finally block, whether the save succeeded,
        /// failed or threw.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;
        public event EventHandler RequestClose;

        private string _defaultPrinterDriver;
        public string DefaultPrinterDriver
        {
            get { return _defaultPrinterDriver; }
            set { _defaultPrinterDriver = value; onPropertyChanged(); }
        }

        private string _pageLength;
        public string PageLength
        {
            get { return _pageLength; }
            set { _pageLength = value; onPropertyChanged(); }
        }

        private string _linePerPageNormal;
        public string LinePerPageNormal
        {
            get { return _linePerPageNormal; }
            set { _linePerPageNormal = value; onPropertyChanged(); }
        }

        private string _linePerPageLandscape;
        public string LinePerPageLandscape
        {
            get { return _linePerPageLandscape; }
            set { _linePerPageLandscape = value; onPropertyChanged(); }
        }

        private string _printingStyle;
        public string PrintingStyle
        {
            get { return _printingStyle; }
            set
            {
                // The extra notifications are needed because IsDosMode and IsSpoolFileEnabled are
                // computed from this value and cannot raise changes themselves.
                _printingStyle = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsDosMode));
                onPropertyChanged(nameof(IsSpoolFileEnabled));
            }
        }

        public bool IsDosMode
        {
            // Case-insensitive, so dos and DOS both count. A null PrintingStyle gives false
            // through the null-conditional.
            get { return PrintingStyle?.ToUpper() == "DOS"; }
        }

        private string _paperTopMargin;
        public string PaperTopMargin
        {
            get { return _paperTopMargin; }
            set { _paperTopMargin = value; onPropertyChanged(); }
        }

        private string _paperLeftMargin;
        public string PaperLeftMargin
        {
            get { return _paperLeftMargin; }
            set { _paperLeftMargin = value; onPropertyChanged(); }
        }

        private string _shrinkPrintingNormal;
        public string ShrinkPrintingNormal
        {
            get { return _shrinkPrintingNormal; }
            set { _shrinkPrintingNormal = value; onPropertyChanged(); }
        }

        private string _shrinkPrintingLandscape;
        public string ShrinkPrintingLandscape
        {
            get { return _shrinkPrintingLandscape; }
            set { _shrinkPrintingLandscape = value; onPropertyChanged(); }
        }

        private string _dosEmulation;
        public string DosEmulation
        {
            get { return _dosEmulation; }
            set { _dosEmulation = value; onPropertyChanged(); }
        }

        private string _alwaysCreateSpoolFile;
        public string AlwaysCreateSpoolFile
        {
            get { return _alwaysCreateSpoolFile; }
            set
            {
                // Kept as Y or N text. Y in any case counts as true, both for IsSpoolFileEnabled
                // and in populateDTO.
                _alwaysCreateSpoolFile = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsSpoolFileEnabled));
            }
        }

        public bool IsSpoolFileEnabled
        {
            // Both conditions must hold. For example, style Windows with Y still gives false, and
            // after loading PrintingStyle is Windows, so this reads false.
            get { return IsDosMode && AlwaysCreateSpoolFile?.ToUpper() == "Y"; }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; onPropertyChanged(); }
        }

        private string _fileNamePickedFrom;
        public string FileNamePickedFrom
        {
            get { return _fileNamePickedFrom; }
            set { _fileNamePickedFrom = value; onPropertyChanged(); }
        }
        #endregion

        public ICommand SaveCommand { get; set; }
        public ICommand ConfigurePrinterCommandsCommand { get; set; }

        /// <summary>
        /// Used only by the constructor to read the stored config. save creates its own
        /// PrintingService.
        /// </summary>
        PrintingService printingService = new PrintingService();

        /// <summary>
        /// Order matters: lists and defaults first, then the stored config, whose loadDataFromDTO
        /// reassigns every bound property. Commands are created last.
        /// </summary>
        public HardwareConfigurationViewModel()
        {
            // One top-bar entry. Its back arrow uses the same guarded backCmdExecute that quitRec
            // and a successful save use.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Printer Configuration",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            initializeLists();
            initializeDefaults();

            // loadDataFromDTO reads members of the result without a null check.
            PrinterConfigDTO configDTO = printingService.getHardwareConfig();
            loadDataFromDTO(configDTO);

            SaveCommand = new RelayCommand(save);
            ConfigurePrinterCommandsCommand = new RelayCommand(configurePrinterCommands);
        }

        private void initializeLists()
        {
            loadPrinterDrivers();

            PrintingStyleList = new ObservableCollection<string>
            {
                "Windows"
            };

            DosEmulationList = new ObservableCollection<string>
            {
                "Epson", "IBM", "HP LaserJet", "Generic"
            };

            FileNamePickedFromList = new ObservableCollection<string>
            {
                "Document Name", "Date & Time", "User Defined", "Sequential"
            };
        }

        private void initializeDefaults()
        {
            // Every bound property gets a blank or zero string, and spool-file creation starts as
            // N.
            DefaultPrinterDriver = "";
            PageLength = "0";
            LinePerPageNormal = "0";
            LinePerPageLandscape = "0";
            PrintingStyle = "";
            PaperTopMargin = "0";
            PaperLeftMargin = "0";
            ShrinkPrintingNormal = "0";
            ShrinkPrintingLandscape = "0";
            DosEmulation = "";
            AlwaysCreateSpoolFile = "N";
            FilePath = "";
            FileNamePickedFrom = "";
        }

        /// <summary>
        /// Validation runs synchronously, so an invalid field is reported before IsSaving or the
        /// progress events change. The write itself is queued at Background priority on the UI
        /// dispatcher, which lets the UI render the saving state before the blocking service call
        /// runs.
        /// </summary>
        private void save(object obj)
        {
            if (!validateFields()) return;
            
            IsSaving = true;

            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // The DTO is built inside the queued work, so it uses the field values as they
                    // are when that work runs, not when Save was pressed.
                    PrinterConfigDTO printerConfig = populateDTO();
                    PrintingService printingService = new PrintingService();

                    if (printingService.saveHardwareConfig(printerConfig))
                    {
                        // Navigation back happens in the popup's callback, not straight after the
                        // save returns.
                        PopupService.Instance.ShowSuccess("Success", "Printer Configuration saved successfully!", () =>
                        {
                            backCmdExecute();
                        });
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Error", "Failed to save Printer Configuration.");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from building the DTO or saving are shown in a standard message
                    // box rather than through PopupService.
                    MessageBox.Show("Error saving configuration: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Reached on success, failure and exception alike, so the progress indicator
                    // is completed and IsSaving is reset each time.
                    IsSaving = false;
                    CompleteProgressRequested?.Invoke();
                }
            }));
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one popup. Margins must parse
        /// and lie strictly inside their ranges: a top margin of 0.25 passes, while 0 or 10 fails,
        /// and a left margin of 8 fails. Shrink ranges are only checked when the text parses as a
        /// number.
        /// </summary>
        private bool validateFields()
        {
            // PaperTopMargin > 0 && PaperTopMargin < 10
            if (!double.TryParse(PaperTopMargin, out double ptm) || ptm <= 0 || ptm >= 10)
            {
                PopupService.Instance.ShowError("Validation Error", "Paper Top Margin should be greater than 0 and less than 10.");
                return false;
            }

            // PaperLeftMargin > 0 && PaperLeftMargin < 8
            if (!double.TryParse(PaperLeftMargin, out double plm) || plm <= 0 || plm >= 8)
            {
                PopupService.Instance.ShowError("Validation Error", "Paper Left Margin should be greater than 0 and less than 8.");
                return false;
            }

            // ShrinkPrintingNormal >= 90 && ShrinkPrintingNormal <= 100
            if (double.TryParse(ShrinkPrintingNormal, out double spn))
            {
                // Inclusive bounds: 90 and 100 pass, 89.5 and 100.5 fail.
                if (spn < 90 || spn > 100)
                {
                    PopupService.Instance.ShowError("Validation Error", "Shrink Printing (Normal) should be between 90 and 100.");
                    return false;
                }
            }

            if (double.TryParse(ShrinkPrintingLandscape, out double spl))
            {
                // Unlike the normal setting, landscape also accepts 0, so 0 or any value from 90
                // to 100 passes. A stored 0 is shown as 100 the next time the screen loads.
                if (spl != 0 && (spl < 90 || spl > 100))
                {
                    PopupService.Instance.ShowError("Validation Error", "Shrink Printing (Landscape) should be between 90 and 100.");
                    return false;
                }
            }

            return true;
        }

        private void backCmdExecute()
        {
            // With no back history, this does nothing instead of throwing or navigating elsewhere.
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }

        private void configurePrinterCommands(object obj)
        {
            // Moves straight to the printer-commands view. Edits on this screen are not saved
            // first.
            NavigationService.Instance.NavigateTo(new Views.PrinterCommands());
        }
        /// <summary>
        /// Turns the bound strings into typed DTO values, and any field that fails to parse becomes
        /// 0. The shrink percentages are divided by 100 through CommonFnc.DivideNum, which undoes
        /// the multiply-by-100 in loadDataFromDTO.
        /// </summary>
        private PrinterConfigDTO populateDTO()
        {
            double spl = double.TryParse(ShrinkPrintingLandscape, out double vSpl) ? vSpl : 0;
            spl = CommonFnc.DivideNum(spl, 100, 2);

            double spn = double.TryParse(ShrinkPrintingNormal, out double vSpn) ? vSpn : 0;
            spn = CommonFnc.DivideNum(spn, 100, 2);

            return new PrinterConfigDTO
            {
                winDrvName = DefaultPrinterDriver,
                pageLen = int.TryParse(PageLength, out int vLen) ? vLen : 0,
                linesPerPage = int.TryParse(LinePerPageNormal, out int vLines) ? vLines : 0,
                linesPerPageLandscape = int.TryParse(LinePerPageLandscape, out int vLinesL) ? vLinesL : 0,
                printType = CommonFnc.printTypeStr2Num(PrintingStyle),
                topMargin = double.TryParse(PaperTopMargin, out double vTop) ? vTop : 0.0,
                leftMargin = double.TryParse(PaperLeftMargin, out double vLeft) ? vLeft : 0.0,
                multiplierNormal = spn,
                multiplierLandscape = spl,
                dosDrvName = DosEmulation,
                alwaysCreateSpoolFile = AlwaysCreateSpoolFile?.ToUpper() == "Y",
                filePath = FilePath,
                fileNameBasis = CommonFnc.spoolFileStr2Num(FileNamePickedFrom),
            };
        }
        /// <summary>
        /// Formats the stored values for display and substitutes defaults where a value is 0 or
        /// empty: shrink 0 becomes 100, lines per page 0 becomes 60, and a margin of 0 becomes
        /// 0.25. For example, multiplierNormal 0.95 is shown as 95.
        /// </summary>
        private void loadDataFromDTO(PrinterConfigDTO configDTO)
        {
            // Rounding to 2 places removes floating-point residue from the multiply, so a stored
            // fraction shows as a short percentage.
            ShrinkPrintingLandscape = (configDTO.multiplierLandscape == 0) ? "100" : Math.Round(configDTO.multiplierLandscape * 100, 2).ToString();
            ShrinkPrintingNormal = (configDTO.multiplierNormal == 0) ? "100" : Math.Round(configDTO.multiplierNormal * 100, 2).ToString();

            if (!string.IsNullOrEmpty(configDTO.winDrvName))
            {
                DefaultPrinterDriver = configDTO.winDrvName;
            }
            else
            {
                // With no stored driver, the system default printer is used, since a new
                // PrinterSettings starts out on the default printer.
                PrinterSettings ps = new PrinterSettings();
                DefaultPrinterDriver = ps.PrinterName;
            }

            // Unlike the lines-per-page fields, a page length of 0 is shown as 0 with no
            // substitute.
            PageLength = configDTO.pageLen.ToString();
            LinePerPageNormal = (configDTO.linesPerPage == 0) ? "60" : configDTO.linesPerPage.ToString();
            LinePerPageLandscape = (configDTO.linesPerPageLandscape == 0) ? "60" : configDTO.linesPerPageLandscape.ToString();

            // Set regardless of the stored printType, which keeps the selection inside
            // PrintingStyleList.
            PrintingStyle = "Windows";
            PaperTopMargin = (configDTO.topMargin == 0.0) ? "0.25" : configDTO.topMargin.ToString();
            PaperLeftMargin = (configDTO.leftMargin == 0.0) ? "0.25" : configDTO.leftMargin.ToString();

            DosEmulation = configDTO.dosDrvName;
            AlwaysCreateSpoolFile = configDTO.alwaysCreateSpoolFile ? "Y" : "N";
            FilePath = configDTO.filePath;
            // An empty stored path falls back to a named subfolder of
            // CommonFnc.getWinUserDocFolder() if that subfolder exists, and otherwise to the
            // folder itself.
            if (string.IsNullOrEmpty(configDTO.filePath))
            {
                if (CommonFnc.doesDirectoryExists(CommonFnc.getWinUserDocFolder() + "\\Aloof RDP Prints"))
                {
                    FilePath = CommonFnc.getWinUserDocFolder() + "\\Aloof RDP Prints";
                }
                else
                {
                    FilePath = CommonFnc.getWinUserDocFolder();
                }
            }

            FileNamePickedFrom = CommonFnc.spoolFileInt2Str(configDTO.fileNameBasis);
        }

        private void loadPrinterDrivers()
        {
            // A new collection is created on each call. If enumeration throws partway, the
            // printers already added stay in the list and the fallback entry is added after them.
            PrinterDriverList = new ObservableCollection<string>();
            try
            {
                foreach (string printer in PrinterSettings.InstalledPrinters)
                {
                    PrinterDriverList.Add(printer);
                }
            }
            catch (Exception)
            {
                PrinterDriverList.Add("Default Printer");
            }
        }

        #region IKeyHandler Implementation
        /// <summary>
        /// The fixed values describe a single-record form: no copy, previous, next or print
        /// navigation, and no popup reported as open.
        /// </summary>
        public string FormTag => "HardwareConfiguration";
        public int FormState => 0;
        public int InputMode => 0; // Instant save
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;
                
        /// <summary>
        /// Keyboard save goes through the same validation and queued write as SaveCommand, and quit
        /// uses the same guarded back navigation.
        /// </summary>
        public void saveRec() => save(null);
        public void deleteRec() { } // Not applicable
        public void quitRec() => backCmdExecute();
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        #endregion
    }
}
