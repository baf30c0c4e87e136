/*
 * Backs the single-item barcode print screen, and the constructor builds the top bar, the option
 * lists, the defaults and the OK command in that order. The user picks what the code identifies
 * (BCN, serial number or batch), types the code, and picks a saved format and a label count. OK
 * checks these one at a time and stops at the first failure with a warning box. On success the
 * code is looked up through the barcode service, and the label count is written onto the returned
 * row. Navigation then moves to the report-options view with a print request holding the format
 * name and that single row.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmBCPrintSingleViewModel : INotifyPropertyChanged
    {
        private string _generateBarcodeFor;
        private string _enterBCN;
        private string _formatForPrinting;
        private string _noOfLabels;
        private string _curStockInfo;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name only when none is passed. The setters below
        /// pass their names explicitly, so renaming a property means updating its string too.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Top Menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Main Properties
        public string GenerateBarcodeFor
        {
            get { return _generateBarcodeFor; }
            set
            {
                _generateBarcodeFor = value;
                OnPropertyChanged("GenerateBarcodeFor");
            }
        }

        public string EnterBCN
        {
            get { return _enterBCN; }
            set
            {
                _enterBCN = value;
                OnPropertyChanged("EnterBCN");
            }
        }

        public string FormatForPrinting
        {
            get { return _formatForPrinting; }
            set
            {
                _formatForPrinting = value;
                OnPropertyChanged("FormatForPrinting");
            }
        }

        public string NoOfLabels
        {
            get { return _noOfLabels; }
            set
            {
                _noOfLabels = value;
                OnPropertyChanged("NoOfLabels");
            }
        }

        public string CurStockInfo
        {
            get { return _curStockInfo; }
            set
            {
                _curStockInfo = value;
                OnPropertyChanged("CurStockInfo");
            }
        }

        // Dropdown Lists
        public ObservableCollection<string> GenerateBarcodeForList { get; set; }
        public ObservableCollection<string> FormatForPrintingList { get; set; }

        // Commands
        public ICommand OkCommand { get; set; }

        // Constructor
        public frmBCPrintSingleViewModel()
        {
            // The defaults are set after the lists exist. Their setters raise PropertyChanged, but
            // no handler can be attached yet during construction.
            InitializeTopMenu();
            InitializeLists();
            InitializeDefaults();
            InitializeCommands();
        }

        // Initialize Top Menu
        private void InitializeTopMenu()
        {
            // There is a single top bar entry. The star is hidden, and only the back command is
            // wired, to BackCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
                {
                    new TopBarMenuMasterViewModel
                    {
                        TitleText = "Print Barcode from BCN/Serial No./Batch",
                        ShowStarButton = false,
                        UsedForListing = false,
                        StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                        BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                        SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                        BackCommand = new RelayCommand(BackCommandExecute, null)
                    }
                };
        }

        // Initialize Dropdown Lists
        private void InitializeLists()
        {
            // Generate Barcode For List
            GenerateBarcodeForList = new ObservableCollection<string>
            {
                "BCN",
                "Serial No.",
                "Batch"
            };

            // Format For Printing List: the saved barcode formats
            FormatForPrintingList = new ObservableCollection<string>(new Controller.Printing.Barcode_Printing.Services.BarCodeService().getAllFormatNames() ?? new List<string>());
        }

        // Initialize Default Values
        private void InitializeDefaults()
        {
            // Labels start at "0", which the OK check rejects, so the user must enter a count of
            // at least 1 before printing.
            NoOfLabels = "0";
            // This is fixed text, and nothing in this class changes it afterwards.
            CurStockInfo = "Cur Stock: Item( 1.00 Unit)";
        }

        // Initialize Commands
        private void InitializeCommands()
        {
            // No can-execute predicate is passed.
            OkCommand = new RelayCommand(OkCommandExecute, null);
        }

        // OK Button Command Execute
        private void OkCommandExecute(object obj)
        {
            // Validation
            if (string.IsNullOrWhiteSpace(GenerateBarcodeFor))
            {
                // Each check returns early, so only the first problem is reported, in field order.
                MessageBox.Show("Please select barcode option!", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(EnterBCN))
            {
                MessageBox.Show("Please enter BCN!", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(FormatForPrinting))
            {
                MessageBox.Show("Please select format for printing!", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Validate numeric field
            if (!int.TryParse(NoOfLabels, out int labels) || labels <= 0)
            {
                // TryParse rejects blanks, non-digits and values beyond int range, and zero or
                // negatives are rejected next. For example, "3" passes with labels = 3, while "0"
                // or "-2" shows this warning.
                MessageBox.Show("Please enter valid number of labels!", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Process barcode printing
            ProcessBarcodePrint(labels);
        }

        // Back Button Command Execute
        private void BackCommandExecute(object obj)
        {
            // Does nothing when there is no page to go back to.
            if (Services.NavigationService.Instance.CanGoBack) Services.NavigationService.Instance.GoBack();
        }

        // Process Barcode Print: the label of the item the BCN / serial no. / batch names, the given number of
        // times, goes to the print options of the barcode printing (printer, copies) on the chosen format.
        private void ProcessBarcodePrint(int labels)
        {
            // Maps the chosen text to a type constant. "Batch" and "Serial No." must match
            // exactly, and anything else, including "BCN", falls to the BCN type, so changing the
            // list texts in InitializeLists breaks this mapping.
            int type = GenerateBarcodeFor == "Batch" ? Domain.Constants.BCConstants.BC_TYPE_BATCH
                : GenerateBarcodeFor == "Serial No." ? Domain.Constants.BCConstants.BC_TYPE_SR_NO : Domain.Constants.BCConstants.BC_TYPE_BCN;
            // EnterBCN is passed as typed; only the not-found message trims it.
            var row = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getBCDataForCode(type, EnterBCN);
            if (row == null)
            {
                MessageBox.Show($"{GenerateBarcodeFor} '{EnterBCN.Trim()}' not found!", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The label count travels on the found row as its barcode quantity; for example, 5
            // labels gives barcodeQty = 5.
            row.barcodeQty = labels;
            // The request always carries exactly one row, so each OK prints labels for one item
            // only.
            Services.NavigationService.Instance.NavigateTo(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO
            {
                FormatName = FormatForPrinting,
                BCDataDtoList = new List<Controller.Printing.DTOs.BCDataDTO> { row }
            }));
        }
    }
}
