/*
 * Backs a WPF form for importing a voucher, holding a sample voucher grid, a list of series, four
 * "Y"-flagged options with their text inputs, and three commands. Each flag setter also raises a
 * notification for its derived Is…Enabled property, so bound controls switch on and off with the
 * flag. OK runs validateInputs, which checks the inputs tied to each "Y" flag in a fixed order and
 * stops at the first gap with a warning. Only when every check passes does it show the success
 * message. Back either navigates back or closes the hosting window.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using Presentation.Commands;
using Domain.Common;
using Presentation.Helpers;
using Presentation.ViewModels;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Windows.Navigation;
using Image = System.Windows.Controls.Image;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The window's data context: its list, option flags and command handlers all live here.
    /// </summary>
    public class FrmImportVchFromBDEPDetViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given, but every caller
        /// here passes nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<ImportVoucherItemViewModel> VoucherList { get; set; }
        public ObservableCollection<string> SeriesList { get; set; }
        
        private ImportVoucherItemViewModel _selectedVoucher;
        public ImportVoucherItemViewModel SelectedVoucher
        {
            get => _selectedVoucher;
            set
            {
                _selectedVoucher = value;
                OnPropertyChanged(nameof(SelectedVoucher));
            }
        }

        /// <summary>
        /// Defaults to "Y" like the other flags. Unlike them, it has no derived enabled property
        /// and validateInputs never reads it.
        /// </summary>
        private string _overwriteSelectedVoucher ="Y";

        public string OverwriteSelectedVoucher
        {
            get => _overwriteSelectedVoucher;
            set
            {
                _overwriteSelectedVoucher = value;
                
                OnPropertyChanged(nameof(OverwriteSelectedVoucher));
            }
        }

        private string _saveAsNewVoucher = "Y";
        public string SaveAsNewVoucher
        {
            get  => _saveAsNewVoucher;
            set 
            {
                _saveAsNewVoucher = value;
                OnPropertyChanged(nameof(SaveAsNewVoucher));
                // IsSaveAsNewVoucherEnabled is computed and has no setter of its own, so without
                // this second notification its bound controls would keep the old enabled state.
                OnPropertyChanged(nameof(IsSaveAsNewVoucherEnabled));
            }
        }

        /// <summary>
        /// Only the exact string "Y" enables the inputs; "y", "N" or null all give false.
        /// </summary>
        public bool IsSaveAsNewVoucherEnabled => SaveAsNewVoucher == "Y";

        private string _voucherToBeSavedAs;
        public string VoucherToBeSavedAs
        {
            get => _voucherToBeSavedAs;
            set
            {
                _voucherToBeSavedAs = value;
                OnPropertyChanged(nameof(VoucherToBeSavedAs));
            }
        }

        private string _selectTheSeries;
        public string SelectTheSeries
        {
            get => _selectTheSeries;
            set
            {
                _selectTheSeries = value;
                OnPropertyChanged(nameof(SelectTheSeries));
            }
        }

        private string _downloadInvoicePDF = "Y";
        public string DownloadInvoicePDF
        {
            get  => _downloadInvoicePDF; 
            set
            {
                _downloadInvoicePDF = value;
                OnPropertyChanged(nameof(DownloadInvoicePDF));
                // Keeps the path controls' enabled state in step with the flag, as
                // SaveAsNewVoucher does for its inputs.
                OnPropertyChanged(nameof(IsDownloadPDFEnabled));
            } 
        }

        public bool IsDownloadPDFEnabled => DownloadInvoicePDF == "Y";

        private string _specifyPath;
        public string SpecifyPath
        {
            get => _specifyPath;
            set
            {
                _specifyPath = value;
                OnPropertyChanged(nameof(SpecifyPath));
            }
        }

        private string _rejectBDEPVoucher = "Y";
        public string RejectBDEPVoucher
        {
            get => _rejectBDEPVoucher; 
            set
            {
                _rejectBDEPVoucher = value;
                OnPropertyChanged(nameof(RejectBDEPVoucher));
                // Same pairing: the rejection-reason input follows this flag through
                // IsRejectBDEPEnabled.
                OnPropertyChanged(nameof(IsRejectBDEPEnabled));
            }
        }

        public bool IsRejectBDEPEnabled => RejectBDEPVoucher == "Y";

        private string _specifyReasonForRejection;
        public string SpecifyReasonForRejection
        {
            get => _specifyReasonForRejection;
            set
            {
                _specifyReasonForRejection = value;
                OnPropertyChanged(nameof(SpecifyReasonForRejection));
            }
        }

        
        public ICommand OKCommand { get; set; }
        public ICommand PreviewPDFCommand { get; set; }
        public ICommand BrowsePathCommand { get; set; }

        public FrmImportVchFromBDEPDetViewModel()
        {
            // These collections and commands are assigned without change notification, so they
            // must be filled here in the constructor, before any binding reads them.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Import Vch From BDEP Det",
                    UsedForListing=false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                }

            };

            initializeLists();
            initializeCommands();
        }

        private void initializeLists()
        {
            // Seeds the grid with one fixed sample row; nothing here loads or refreshes it.
            VoucherList = new ObservableCollection<ImportVoucherItemViewModel>
            {
                new ImportVoucherItemViewModel { VchType = "Sale", VchSeries = "Main", VchNo = "2/2025-26", VchDate = "19-12-2025", Party = "Cash", BillAmt = 1000.00m }

            };

            SeriesList = new ObservableCollection<string>
            {
                "Main", "Branch 1", "Branch 2"
            };
        }

        private void initializeCommands()
        {
            OKCommand = new RelayCommand(okExecute);
            PreviewPDFCommand = new RelayCommand(previewPDFExecute);
            BrowsePathCommand = new RelayCommand(browsePathExecute);
        }

        private void okExecute(object obj)
        {
            // validateInputs shows its own warning on failure, so the handler just returns without
            // a second message.
            if (!validateInputs())
                return;

            MessageBox.Show("Voucher processed successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void previewPDFExecute(object obj)
        {
            MessageBox.Show("PDF Preview will open here.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void browsePathExecute(object obj)
        {
            // A WinForms folder dialog used from WPF. SpecifyPath changes only when the user
            // confirms with OK, so cancelling keeps the earlier path.
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = "Select folder to save PDF";

            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SpecifyPath = folderDialog.SelectedPath;
            }
        }

        private bool validateInputs()
        {
            // Checks run in this order and the first failure ends validation. For example, with
            // SaveAsNewVoucher "Y", a blank VoucherToBeSavedAs and a blank SpecifyPath, only the
            // voucher-name warning appears.
            if (SaveAsNewVoucher == "Y")
            {
                if (string.IsNullOrWhiteSpace(VoucherToBeSavedAs))
                {
                    MessageBox.Show("Voucher to be saved as is required.", "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // SelectTheSeries is checked for blank text only; it is not compared against
                // SeriesList.
                if (string.IsNullOrWhiteSpace(SelectTheSeries))
                {
                    MessageBox.Show("Please select the series.", "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // Uses the same raw "Y" test as IsDownloadPDFEnabled, so the path is required exactly
            // when its input is enabled.
            if (DownloadInvoicePDF == "Y" && string.IsNullOrWhiteSpace(SpecifyPath))
            {
                MessageBox.Show("Please specify a path to download PDF.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Whitespace-only reasons count as missing, the same as null or empty.
            if (RejectBDEPVoucher == "Y" && string.IsNullOrWhiteSpace(SpecifyReasonForRejection))
            {
                MessageBox.Show("Please specify reason for rejection.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private void backCommandExecute(object? obj)
        {
            // Expects the invoking element as the command parameter. A null or
            // non-DependencyObject argument makes the command do nothing.
            if (obj is DependencyObject dependencyObject)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                // A page hosted in a Frame with history goes back. With no navigation service or
                // no history, for example an element in a plain Window, the window is closed
                // instead.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }

        
    }

    /// <summary>
    /// One row of the voucher grid. Every setter raises a notification, so edits to a row show up
    /// in bound cells.
    /// </summary>
    public class ImportVoucherItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _vchType;
        public string VchType
        {
            get => _vchType;
            set { _vchType = value; OnPropertyChanged(nameof(VchType)); }
        }

        private string _vchSeries;
        public string VchSeries
        {
            get => _vchSeries;
            set { _vchSeries = value; OnPropertyChanged(nameof(VchSeries)); }
        }

        private string _vchNo;
        public string VchNo
        {
            get => _vchNo;
            set { _vchNo = value; OnPropertyChanged(nameof(VchNo)); }
        }

        /// <summary>
        /// The date is held as text, for example "19-12-2025", so it is neither parsed nor checked.
        /// </summary>
        private string _vchDate;
        public string VchDate
        {
            get => _vchDate;
            set { _vchDate = value; OnPropertyChanged(nameof(VchDate)); }
        }

        private string _party;
        public string Party
        {
            get => _party;
            set { _party = value; OnPropertyChanged(nameof(Party)); }
        }

        /// <summary>
        /// Decimal keeps amounts such as 1000.00 exact instead of approximating them as binary
        /// floating point.
        /// </summary>
        private decimal _billAmt;
        public decimal BillAmt
        {
            get => _billAmt;
            set { _billAmt = value; OnPropertyChanged(nameof(BillAmt)); }
        }
    }
}
