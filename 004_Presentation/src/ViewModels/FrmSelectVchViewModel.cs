using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the voucher-picking screen: a series choice, a date range as text, and a grid
    /// of rows the user ticks before proceeding.
    /// </summary>
    public class FrmSelectVchViewModel : INotifyPropertyChanged
    {
        private string _selectedVoucherSeries;
        private string _startingDate;
        private string _endingDate;
        private bool _isAllVouchersSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(); }
        }
        private string _titleText = "Select Voucher";

        public string SelectedVoucherSeries
        {
            get => _selectedVoucherSeries;
            set { _selectedVoucherSeries = value; onPropertyChanged(); }
        }

        public string StartingDate
        {
            get => _startingDate;
            set { _startingDate = value; onPropertyChanged(); }
        }

        public string EndingDate
        {
            get => _endingDate;
            set { _endingDate = value; onPropertyChanged(); }
        }

        public bool IsAllVouchersSelected
        {
            get => _isAllVouchersSelected;
            // Ticking or clearing the header box overwrites every row's IsSelected. Individual
            // ticks never flow back into this flag. VouchersList must already exist when this
            // runs, so the flag should not be set before initializeCollections.
            set { _isAllVouchersSelected = value; onPropertyChanged(); selectAllVouchers(value); }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> VoucherSeriesList { get; set; }
        public ObservableCollection<SelectVchItem> VouchersList { get; set; }

        public ICommand ShowListCommand { get; set; }
        public ICommand ProceedCommand { get; set; }

        public FrmSelectVchViewModel()
        {
            // The order matters only in that the collections exist before any binding or
            // select-all touches VouchersList.
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // This copies the title string once, at construction. Changing TitleText later
                    // does not update the top bar.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute, null)
                }
            };
        }

        private void initializeCollections()
        {
            // "Select Series" is the first entry and acts as a prompt, so binding to index 0 shows
            // it as the initial choice.
            VoucherSeriesList = new ObservableCollection<string>
            {
                "Select Series",
                "Sales",
                "Purchase",
                "Receipt",
                "Payment"
            };

            VouchersList = new ObservableCollection<SelectVchItem>();
            // Fourteen blank rows fill the grid so it shows a full page before any list is loaded.
            // Proceed ignores them unless they are ticked.
            for (int i = 0; i < 14; i++)
            {
                VouchersList.Add(new SelectVchItem
                {
                    IsSelected = false,
                    Date = "",
                    VoucherSeries = "",
                    VoucherNo = "",
                    PartyName = ""
                });
            }
        }

        private void initializeCommands()
        {
            ShowListCommand = new RelayCommand(showListExecute);
            ProceedCommand = new RelayCommand(proceedExecute);
        }

        private void showListExecute(object obj)
        {
            // The dates are shown exactly as typed, as strings. Nothing here parses or orders
            // them.
            MessageBox.Show($"Loading vouchers...\nSeries: {SelectedVoucherSeries}\nFrom: {StartingDate}\nTo: {EndingDate}", 
                "Show List", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void proceedExecute(object obj)
        {
            // Only ticked rows count. Blank placeholder rows count too if ticked, because their
            // content is not checked.
            var selectedCount = VouchersList.Where(v => v.IsSelected).ToList();
            
            // With nothing ticked, a warning is shown and nothing proceeds.
            if (selectedCount.Count == 0)
            {
                MessageBox.Show("Please select at least one voucher.", "Validation", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBox.Show($"Proceeding with {selectedCount.Count} selected voucher(s).", 
                "Proceed", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void selectAllVouchers(bool isSelected)
        {
            foreach (var item in VouchersList)
            {
                item.IsSelected = isSelected;
            }
        }

        private void backCommandExecute(object obj)
        {
        }
    }

    /// <summary>
    /// One row of the voucher grid. Each setter raises change notification so that ticks made from
    /// code, such as select-all, show in the view.
    /// </summary>
    public class SelectVchItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _date;
        private string _voucherSeries;
        private string _voucherNo;
        private string _partyName;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; onPropertyChanged(); }
        }

        public string Date
        {
            get => _date;
            set { _date = value; onPropertyChanged(); }
        }

        public string VoucherSeries
        {
            get => _voucherSeries;
            set { _voucherSeries = value; onPropertyChanged(); }
        }

        public string VoucherNo
        {
            get => _voucherNo;
            set { _voucherNo = value; onPropertyChanged(); }
        }

        public string PartyName
        {
            get => _partyName;
            set { _partyName = value; onPropertyChanged(); }
        }
    }
}
