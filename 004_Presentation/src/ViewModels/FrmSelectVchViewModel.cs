/*
 * Backs a voucher-selection screen. The user picks a voucher series and a start and end date, and
 * ShowListCommand replaces the rows of VouchersList with the matching vouchers fetched through
 * ServiceRegistry. ProceedCommand reports how many rows are ticked. IsAllVouchersSelected ticks or
 * unticks every row currently in VouchersList through selectAllVouchers. Until the first
 * successful listing, the grid holds fourteen blank rows. SelectVchItem is one grid row, and it
 * raises a change notification for each field so bound cells and check boxes follow changes made
 * from code.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmSelectVchViewModel : INotifyPropertyChanged
    {
        private string _selectedVoucherSeries;
        private string _startingDate;
        private string _endingDate;
        private bool _isAllVouchersSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling property's name, so the setters call this
        /// with no argument.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(); }
        }
        /// <summary>
        /// This initializer runs before the constructor body, so initializeTopMenu already sees
        /// this text when it builds the top bar.
        /// </summary>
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
            // Raises the change first, then applies the value to the rows currently in
            // VouchersList. Rows added by a later listing start unticked, whatever this flag
            // shows.
            set { _isAllVouchersSelected = value; onPropertyChanged(); selectAllVouchers(value); }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> VoucherSeriesList { get; set; }
        public ObservableCollection<SelectVchItem> VouchersList { get; set; }

        public ICommand ShowListCommand { get; set; }
        public ICommand ProceedCommand { get; set; }

        /// <summary>
        /// The call order matters only for TitleText: initializeTopMenu reads it, and it already
        /// holds its initializer value at that point.
        /// </summary>
        public FrmSelectVchViewModel()
        {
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
                    // Copies the current string once, so a later change to this view model's
                    // TitleText does not reach the top bar entry.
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
            VoucherSeriesList = new ObservableCollection<string>
            {
                "Select Series",
                "Sales",
                "Purchase",
                "Receipt",
                "Payment"
            };

            // Fourteen blank placeholder rows fill the grid until the first ShowList that passes
            // validation, which clears them.
            VouchersList = new ObservableCollection<SelectVchItem>();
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

        /// <summary>
        /// Lists the vouchers of the chosen series (the list names voucher types) dated between the
        /// starting and ending dates, from the voucher listing repository.
        /// </summary>
        private void showListExecute(object obj)
        {
            // A vchType of 0 is treated below as no series chosen, and it is reported before any
            // date problem.
            int vchType = Controller.Helpers.CommonFnc.fullName2VchType(SelectedVoucherSeries);
            // A str2Date result equal to DateTime.MinValue is treated below as an unparseable
            // date.
            System.DateTime from = Controller.Helpers.CommonFnc.str2Date(StartingDate);
            System.DateTime to = Controller.Helpers.CommonFnc.str2Date(EndingDate);
            // The checks run in order: series, then dates. Equal start and end dates pass, but an
            // end before the start fails.
            string error = vchType == 0 ? "Please select a series."
                : from == System.DateTime.MinValue || to == System.DateTime.MinValue || to < from ? "Please enter a valid starting and ending date." : null;
            // The repository is resolved before the error check, but its absence is reported only
            // when the series and dates are already valid.
            var listing = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IVchListingRepository>();
            if (error == null && listing == null) error = "The voucher list is not available.";
            if (error != null)
            {
                MessageBox.Show(error, "Show List", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Without a master service the map is empty, so every row's series column is left
            // blank.
            var seriesNames = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>()?.getVchSeriesNameByCodeMap()
                ?? new System.Collections.Generic.Dictionary<int, string>();
            // Clears the placeholder or previous rows only after validation passes, so a rejected
            // attempt keeps the old list.
            VouchersList.Clear();
            // A null result from the repository is treated as an empty list.
            foreach (var t in listing.getVchList4VchWise(vchType, from, to) ?? new System.Collections.Generic.List<Domain.Entities.Tran1Entity>())
            {
                // Dates are formatted as two-digit day, two-digit month and four-digit year. A
                // null VchSeriesCode looks up key 0, and getMastNames is called once for each
                // voucher to fill the party column.
                VouchersList.Add(new SelectVchItem
                {
                    Date = t.Date?.ToString("dd-MM-yyyy") ?? "",
                    VoucherSeries = seriesNames.TryGetValue(t.VchSeriesCode ?? 0, out string sn) ? sn : "",
                    VoucherNo = t.VchNo?.Trim() ?? "",
                    PartyName = listing.getMastNames(t.VchCode).partyName ?? ""
                });
            }
            // After an empty result the grid stays empty instead of returning to the blank rows.
            if (VouchersList.Count == 0)
                MessageBox.Show("No vouchers of " + SelectedVoucherSeries + " between these dates.", "Show List", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void proceedExecute(object obj)
        {
            // Counts ticked rows, including blank placeholder rows if select-all was used before
            // any listing.
            var selectedCount = VouchersList.Where(v => v.IsSelected).ToList();
            
            if (selectedCount.Count == 0)
            {
                MessageBox.Show("Please select at least one voucher.", "Validation", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Only reports the count; no further action is taken here.
            MessageBox.Show($"Proceeding with {selectedCount.Count} selected voucher(s).", 
                "Proceed", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void selectAllVouchers(bool isSelected)
        {
            foreach (var item in VouchersList)
            {
                // Each setter raises its own change, so bound check boxes update without the
                // collection being reset.
                item.IsSelected = isSelected;
            }
        }

        private void backCommandExecute(object obj)
        {
        }
    }

    /// <summary>
    /// One grid row. All fields are display strings, and Date arrives already formatted by
    /// showListExecute.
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
