/*
 * Holds the balance-sheet print options bound to a form. Print, preview, export and e-mail each
 * open the Balance Sheet report grid with the entered dates and then pass the loaded grid to an
 * output action. showBalanceSheet reads only StartingDate and EndingDate of the option properties.
 * The rest are only stored and notified, apart from ScaleFactor, which also drives
 * CurStringVisibility. The constructor builds the top bar, the lists, the commands and the
 * defaults in that order. SMS and BusyBNS only show message boxes, and the back button raises
 * RequestClose.
 */
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.ReportRegistry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Presentation.Views;
using Presentation.Views.Reports;
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmBalSheetOptsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts collapsed to match the default ScaleFactor of "1", because the defaults are
        /// written straight to the fields and never run UpdateCurStringVisibility.
        /// </summary>
        private Visibility _curStringVisibility = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when it is left out; the setters in this class pass
        /// it explicitly anyway.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler RequestClose;

        // Collections for dropdowns
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> VchSeriesGroupList { get; set; }
        public ObservableCollection<string> FormatReportHeaderList { get; set; }
        public ObservableCollection<string> PrinterDriverList { get; set; }
        public ObservableCollection<string> PrintStyleList { get; set; }
        public ObservableCollection<string> DOSEmulationList { get; set; }
        public ObservableCollection<string> PageRangeList { get; set; }

        // Properties
        private string _vchSeriesGroup;
        public string VchSeriesGroup
        {
            get { return _vchSeriesGroup; }
            // These setters raise PropertyChanged on every assignment, even when the value is the
            // same.
            set { _vchSeriesGroup = value; OnPropertyChanged("VchSeriesGroup"); }
        }

        private string _startingDate;
        public string StartingDate
        {
            get { return _startingDate; }
            set { _startingDate = value; OnPropertyChanged("StartingDate"); }
        }

        private string _endingDate;
        public string EndingDate
        {
            get { return _endingDate; }
            set { _endingDate = value; OnPropertyChanged("EndingDate"); }
        }

        private bool _updateBalSheetStock;
        public bool UpdateBalSheetStock
        {
            get { return _updateBalSheetStock; }
            set { _updateBalSheetStock = value; OnPropertyChanged("UpdateBalSheetStock"); }
        }

        private bool _printSchedules;
        public bool PrintSchedules
        {
            get { return _printSchedules; }
            set { _printSchedules = value; OnPropertyChanged("PrintSchedules"); }
        }

        private bool _printTradingPLSeparate;
        public bool PrintTradingPLSeparate
        {
            get { return _printTradingPLSeparate; }
            set { _printTradingPLSeparate = value; OnPropertyChanged("PrintTradingPLSeparate"); }
        }

        private string _scaleFactor;
        public string ScaleFactor
        {
            get { return _scaleFactor; }
            // Each change to ScaleFactor recalculates the currency-string visibility.
            set { _scaleFactor = value; OnPropertyChanged("ScaleFactor"); UpdateCurStringVisibility(); }
        }

        private string _curString;
        public string CurString
        {
            get { return _curString; }
            set { _curString = value; OnPropertyChanged("CurString"); }
        }

        public Visibility CurStringVisibility
        {
            get { return _curStringVisibility; }
            set { _curStringVisibility = value; OnPropertyChanged("CurStringVisibility"); }
        }

        /// <summary>
        /// Shows the currency string only when the scale parses to a number other than 1. For
        /// example, "1000" shows it, while "1", "1.0", "" or "abc" hide it. double.TryParse here
        /// uses the current culture, unlike the invariant date parsing used elsewhere.
        /// </summary>
        private void UpdateCurStringVisibility()
        {
            if (double.TryParse(_scaleFactor, out double scale))
            {
                CurStringVisibility = (scale != 1) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                CurStringVisibility = Visibility.Collapsed;
            }
        }

        private string _formatReportHeader;
        public string FormatReportHeader
        {
            get { return _formatReportHeader; }
            set { _formatReportHeader = value; OnPropertyChanged("FormatReportHeader"); }
        }

        private string _printerDriver;
        public string PrinterDriver
        {
            get { return _printerDriver; }
            set { _printerDriver = value; OnPropertyChanged("PrinterDriver"); }
        }

        private string _printStyle;
        public string PrintStyle
        {
            get { return _printStyle; }
            set { _printStyle = value; OnPropertyChanged("PrintStyle"); }
        }

        private string _dosEmulation;
        public string DOSEmulation
        {
            get { return _dosEmulation; }
            set { _dosEmulation = value; OnPropertyChanged("DOSEmulation"); }
        }

        private string _spoolFileName;
        public string SpoolFileName
        {
            get { return _spoolFileName; }
            set { _spoolFileName = value; OnPropertyChanged("SpoolFileName"); }
        }

        private string _pageRange;
        public string PageRange
        {
            get { return _pageRange; }
            set { _pageRange = value; OnPropertyChanged("PageRange"); }
        }

        private bool _printPageNo;
        public bool PrintPageNo
        {
            get { return _printPageNo; }
            set { _printPageNo = value; OnPropertyChanged("PrintPageNo"); }
        }

        private string _startingPageNo;
        public string StartingPageNo
        {
            get { return _startingPageNo; }
            set { _startingPageNo = value; OnPropertyChanged("StartingPageNo"); }
        }

        private string _endingPageNo;
        public string EndingPageNo
        {
            get { return _endingPageNo; }
            set { _endingPageNo = value; OnPropertyChanged("EndingPageNo"); }
        }

        private string _pageNumberingStartsFrom;
        public string PageNumberingStartsFrom
        {
            get { return _pageNumberingStartsFrom; }
            set { _pageNumberingStartsFrom = value; OnPropertyChanged("PageNumberingStartsFrom"); }
        }

        private bool _printDateTimeUser;
        public bool PrintDateTimeUser
        {
            get { return _printDateTimeUser; }
            set { _printDateTimeUser = value; OnPropertyChanged("PrintDateTimeUser"); }
        }

        public ICommand PrintCommand { get; set; }
        public ICommand PreviewCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand EmailCommand { get; set; }
        public ICommand SMSCommand { get; set; }
        public ICommand BusyBNSCommand { get; set; }
        public ICommand ConfigCommand { get; set; }

        public frmBalSheetOptsViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Balance Sheet",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
            // Lists and commands exist before the defaults are set; the defaults fill backing
            // fields and raise no notifications.
            InitializeLists();
            InitializeCommands();
            InitializeDefaults();
        }

        private void InitializeLists()
        {
            // Fixed option lists; the first entry of each is a prompt item, while the matching
            // defaults are empty strings.
            VchSeriesGroupList = new ObservableCollection<string> { "Select Group", "Main", "Branch 1", "Branch 2" };
            FormatReportHeaderList = new ObservableCollection<string> { "Select Format", "Format 1", "Format 2", "Format 3" };
            PrinterDriverList = new ObservableCollection<string> { "Select Driver", "Default Printer", "PDF Printer", "Network Printer" };
            PrintStyleList = new ObservableCollection<string> { "Select Style", "Standard", "Compact", "Detailed" };
            DOSEmulationList = new ObservableCollection<string> { "Select", "None", "Epson", "HP" };
            PageRangeList = new ObservableCollection<string> { "Select Range", "All", "Current Page", "Custom" };
        }

        private void InitializeCommands()
        {
            PrintCommand = new RelayCommand(PrintExecute);
            PreviewCommand = new RelayCommand(PreviewExecute);
            ExportCommand = new RelayCommand(ExportExecute);
            EmailCommand = new RelayCommand(EmailExecute);
            SMSCommand = new RelayCommand(SMSExecute);
            BusyBNSCommand = new RelayCommand(BusyBNSExecute);
            ConfigCommand = new RelayCommand(ConfigExecute);
        }

        private void InitializeDefaults()
        {

            // Writing to fields rather than properties skips PropertyChanged and
            // UpdateCurStringVisibility during construction.
            _vchSeriesGroup = "";
            _startingDate = "";
            _endingDate = "";
            _updateBalSheetStock = true;
            _printSchedules = true;
            _printTradingPLSeparate = true;
            _scaleFactor = "1";
            _curString = "Rs.";
            _formatReportHeader = "";
            _printerDriver = "";
            _printStyle = "";
            _dosEmulation = "";
            _spoolFileName = "";
            _pageRange = "";
            _printPageNo = true;
            _startingPageNo = "1";
            _endingPageNo = "0";
            _pageNumberingStartsFrom = "1";
            _printDateTimeUser = true;
        }

        private void PrintExecute(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }
            // Printing runs only after the grid has loaded its data without error.
            showBalanceSheet(grid => grid.PrintReport());
        }

        private void PreviewExecute(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }
            // A null output means the grid is only shown, with no further action.
            showBalanceSheet(null);
        }

        private void ExportExecute(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }
            // Exporting to PDF and e-mailing below follow the same path, differing only in the
            // action given to the loaded grid.
            showBalanceSheet(grid => grid.ExportToPdf());
        }

        private void EmailExecute(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }
            showBalanceSheet(grid => grid.ExportAndEmail());
        }

        private void SMSExecute(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }
            // After validation, SMS shows only an information box; it opens no report.
            MessageBox.Show("SMS executed!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void BusyBNSExecute(object obj)
        {
            // Unlike the other output commands, this one skips ValidateInputs.
            MessageBox.Show("BusyBNS executed!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>The report header, which the balance sheet's printed and exported pages carry.</summary>
        private void ConfigExecute(object obj)
        {
            // Opens the report printing configuration page.
            NavigationService.Instance.NavigateTo(new frmConfigPrintReports());
        }

        /// <summary>
        /// Opens the balance sheet of the dates entered straight into its report grid, as the report's menu does
        /// after its options (the grid's top bar prints, exports and e-mails it), and once its rows are in hands the
        /// grid to output.
        /// </summary>
        private async void showBalanceSheet(Action<IExportable> output)
        {
            RepOptionsDTO repOpt = ReportLauncher.BuildOptions(ReportRegistry.GetByMenuCode("M09-01-01")); // Balance Sheet
            // Each date may be typed as dd-MM-yyyy or dd/MM/yyyy. A blank or unparseable date
            // leaves whatever BuildOptions set.
            string[] formats = { "dd-MM-yyyy", "dd/MM/yyyy" };
            if (DateTime.TryParseExact(StartingDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime from)) repOpt.StartDate = from;
            if (DateTime.TryParseExact(EndingDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime to)) repOpt.EndDate = to;
            var options = new RepOptionsViewModel();
            // The options view model processes repOpt first; the grid is then built from its
            // RepOpt, RepID and Options and keeps a reference back to it.
            options.showFormScrRep(repOpt.RepOptions, repOpt, repOpt.RepID);
            var grid = new ReportGridViewModel(options.RepOpt, options.RepID, options.Options) { RepOptionsVM = options };
            var page = new ReportGridView(grid);
            // The page is shown before loading starts, so it is visible while rows arrive.
            NavigationService.Instance.NavigateTo(page);
            bool failed = false;
            // The error callback sets failed and shows a popup, so a failed load never reaches the
            // output step.
            await grid.LoadDataAsync(options, onError: ex => { failed = true; PopupService.Instance.ShowError("Balance Sheet", ex.Message); });
            // The null-conditional call lets preview pass a null action.
            if (!failed) output?.Invoke(page);
        }

        private bool ValidateInputs()
        {
            // Returns true in every case, so each guarded command goes ahead.
            return true;
        }

        private void BackCommandExecute(object obj)
        {
            // The hosting view handles RequestClose.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
