using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View-model for the print-barcode-from-voucher screen; option lists are fixed values and the
    /// voucher grid starts with empty rows.
    /// </summary>
    public class FrmBCPrintFromVchDirectViewModel : INotifyPropertyChanged
    {
        private TopBarMenuMasterViewModel _topMenu;
        private string _voucherType;
        private string _voucherSeries = "ALL";
        /// <summary>
        /// The format placeholder is stored as the actual value, so code reading these dates must
        /// treat it as not yet entered.
        /// </summary>
        private string _startDateText = "DD-MM-YYYY";
        private string _endDateText = "DD-MM-YYYY";
        private string _unit;
        private string _format;
        private string _selectItemRange;
        private string _selectItem;
        private bool _dontClubItemWiseQty = true;

        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set => setProperty(ref _topMenu, value);
        }

        public string VoucherType
        {
            get => _voucherType;
            set => setProperty(ref _voucherType, value);
        }

        public string VoucherSeries
        {
            get => _voucherSeries;
            set => setProperty(ref _voucherSeries, value);
        }

        public string StartDateText
        {
            get => _startDateText;
            set => setProperty(ref _startDateText, value);
        }

        public string EndDateText
        {
            get => _endDateText;
            set => setProperty(ref _endDateText, value);
        }

        public string Unit
        {
            get => _unit;
            set => setProperty(ref _unit, value);
        }

        public string Format
        {
            get => _format;
            set => setProperty(ref _format, value);
        }

        public string SelectItemRange
        {
            get => _selectItemRange;
            set => setProperty(ref _selectItemRange, value);
        }

        public string SelectItem
        {
            get => _selectItem;
            set => setProperty(ref _selectItem, value);
        }

        public bool DontClubItemWiseQty
        {
            get => _dontClubItemWiseQty;
            set => setProperty(ref _dontClubItemWiseQty, value);
        }

        public ObservableCollection<VoucherDetailViewModel> VoucherList { get; set; }

        public ObservableCollection<string> VoucherTypeOptions { get; } = new ObservableCollection<string>
        {
            "Sale", "Purchase", "Sale Return", "Purchase Return"
        };

        public ObservableCollection<string> VoucherSeriesOptions { get; } = new ObservableCollection<string>
        {
            "ALL", "Main", "Branch"
        };

        public ObservableCollection<string> UnitOptions { get; } = new ObservableCollection<string>
        {
            "PCS", "KG", "MTR", "LTR"
        };

        public ObservableCollection<string> FormatOptions { get; } = new ObservableCollection<string>
        {
            "Format 1", "Format 2", "Format 3"
        };

        public ObservableCollection<string> ItemRangeOptions { get; } = new ObservableCollection<string>
        {
            "All Items", "Selected Items", "Item Group"
        };

        public ObservableCollection<string> ItemOptions { get; } = new ObservableCollection<string>
        {
            "All", "Item 1", "Item 2"
        };

        public ICommand ProceedCommand { get; }

        public event EventHandler RequestClose;

        public FrmBCPrintFromVchDirectViewModel()
        {
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Print Barcode from Voucher",
                ShowStarButton = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                UsedForListing = false
            };
            _topMenu.BackCommand = new RelayCommand(backCmdExecute);

            ProceedCommand = new RelayCommand(proceedExecute);

            initializeVoucherList();
        }

        /// <summary>
        /// Fills six empty rows so the grid shows lines before any voucher data is loaded.
        /// </summary>
        private void initializeVoucherList()
        {
            VoucherList = new ObservableCollection<VoucherDetailViewModel>();
            for (int i = 0; i < 6; i++)
            {
                VoucherList.Add(new VoucherDetailViewModel());
            }
        }

        /// <summary>
        /// Goes back in the navigation host when possible; otherwise closes the owning window.
        /// RequestClose is raised in every case except successful back-navigation.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            // The command parameter must be an element in the visual tree; any other parameter
            // skips both navigation and window closing.
            if (obj is DependencyObject d)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }
                var window = Window.GetWindow(d);
                window?.Close();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void proceedExecute(object obj)
        {
            MessageBox.Show("Proceed clicked", "Print Barcode from Voucher", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Sets the field and raises the change only when the value differs; returns whether it
        /// changed.
        /// </summary>
        protected bool setProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // object.Equals handles null on either side and compares value types by value after
            // boxing.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// One grid row of a voucher for barcode printing; every field is a display string.
    /// </summary>
    public class VoucherDetailViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _voucherNo;
        private string _date;
        private string _partyName;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    onPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string VoucherNo
        {
            get => _voucherNo;
            set
            {
                if (_voucherNo != value)
                {
                    _voucherNo = value;
                    onPropertyChanged(nameof(VoucherNo));
                }
            }
        }

        public string Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    onPropertyChanged(nameof(Date));
                }
            }
        }

        public string PartyName
        {
            get => _partyName;
            set
            {
                if (_partyName != value)
                {
                    _partyName = value;
                    onPropertyChanged(nameof(PartyName));
                }
            }
        }
        public VoucherDetailViewModel() { }
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
