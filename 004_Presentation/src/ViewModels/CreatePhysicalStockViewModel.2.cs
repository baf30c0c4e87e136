using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the header of a new physical stock count. It holds only in-memory choices; no
    /// save or load is done here.
    /// </summary>
    public class CreatePhysicalStockViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _titleText;
        private string _vchNo;
        private string _vchDate;
        private bool _inputSubDetails;
        private string _selectedSub;
        private bool _postStockJV;
        private string _selectedSeries;
        private string _selectedWarehouse;
        private string _narration;
        private bool _scanEnabled;
        private string _selectedBasis;
        private bool _multiCopyPaste;
        private int _mode;

        /// <summary>
        /// Raised by the top bar's back arrow, so the host decides how to close the screen.
        /// </summary>
        public event EventHandler RequestClose;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> SubList { get; set; }
        public ObservableCollection<string> SeriesList { get; set; }
        public ObservableCollection<string> WarehouseList { get; set; }
        public ObservableCollection<string> BasisList { get; set; }

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        public string VchNo
        {
            get => _vchNo;
            set { _vchNo = value; OnPropertyChanged(nameof(VchNo)); }
        }

        public string VchDate
        {
            get => _vchDate;
            set { _vchDate = value; OnPropertyChanged(nameof(VchDate)); }
        }

        public bool InputSubDetails
        {
            get => _inputSubDetails;
            set { _inputSubDetails = value; OnPropertyChanged(nameof(InputSubDetails)); }
        }

        public string SelectedSub
        {
            get => _selectedSub;
            set { _selectedSub = value; OnPropertyChanged(nameof(SelectedSub)); }
        }

        public bool PostStockJV
        {
            get => _postStockJV;
            set { _postStockJV = value; OnPropertyChanged(nameof(PostStockJV)); }
        }

        public string SelectedSeries
        {
            get => _selectedSeries;
            set { _selectedSeries = value; OnPropertyChanged(nameof(SelectedSeries)); }
        }

        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            set { _selectedWarehouse = value; OnPropertyChanged(nameof(SelectedWarehouse)); }
        }

        public string Narration
        {
            get => _narration;
            set { _narration = value; OnPropertyChanged(nameof(Narration)); }
        }

        public bool ScanEnabled
        {
            get => _scanEnabled;
            set { _scanEnabled = value; OnPropertyChanged(nameof(ScanEnabled)); }
        }

        public string SelectedBasis
        {
            get => _selectedBasis;
            set { _selectedBasis = value; OnPropertyChanged(nameof(SelectedBasis)); }
        }

        public bool MultiCopyPaste
        {
            get => _multiCopyPaste;
            set { _multiCopyPaste = value; OnPropertyChanged(nameof(MultiCopyPaste)); }
        }

        /// <summary>
        /// These commands are never assigned, so they stay null and any button bound to them does
        /// nothing.
        /// </summary>
        public ICommand MoveDownCommand { get; }
        public ICommand MoveUpCommand { get; }
        public ICommand LoadItemCommand { get; }
        public ICommand MergeCommand { get; }
        public ICommand SaveCommand { get; }

        public CreatePhysicalStockViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Create Physical Stock",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // The four options start switched on; the text fields and selections start null.
            PostStockJV = true;
            InputSubDetails = true;
            ScanEnabled = true;
            MultiCopyPaste = true;

            // Fixed sample lists; no item is preselected, so each Selected property stays null
            // until the user picks one.
            SubList = new ObservableCollection<string> {"Sub 1", "Sub 2", "Sub 3"};
            SeriesList = new ObservableCollection<string> {"A", "B", "C"};
            WarehouseList = new ObservableCollection<string> {"Main Warehouse", "Secondary Warehouse"};
            BasisList = new ObservableCollection<string> {"FIFO", "LIFO", "Average"};
        }

        /// <summary>
        /// Back closes through the host via RequestClose, not through the navigation service used
        /// by other screens.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
