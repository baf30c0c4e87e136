/*
 * Holds the state and actions of a screen that lists vouchers of one type, series and date range
 * and counts the rows picked for copying to a target type and series. The constructor runs four
 * setup steps in a fixed order: the top bar, the lists, the commands, then the default values.
 * Setting Range rewrites StartDate and EndDate. Show checks the source fields and refills
 * VoucherItems. Proceed checks the target fields and reports how many rows have IsSelected set.
 * The IDataErrorInfo indexer gives required-field messages, and VoucherItemViewModel is one grid
 * row with change notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    // ================= 2. COPY VOUCHERS =================

    public class CopyVouchersViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so setters call this with no
        /// argument; derived values such as TotalVouchersToCopyText must be named explicitly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> VchTypeList { get; set; }
        public ObservableCollection<string> VchSeriesList { get; set; }
        public ObservableCollection<string> RangeList { get; set; }

        private string _sourceVchType;
        /// <summary>
        /// The change is raised first and the series list is rebuilt after it, so every setter
        /// call, even one with an unchanged value, clears and refills VchSeriesList.
        /// </summary>
        public string SourceVchType { get => _sourceVchType; set { _sourceVchType = value; onPropertyChanged(); loadSourceVchSeries(); } }

        private string _sourceVchSeries;
        public string SourceVchSeries { get => _sourceVchSeries; set { _sourceVchSeries = value; onPropertyChanged(); } }

        private string _sourceTranType = "Direct";
        public string SourceTranType { get => _sourceTranType; set { _sourceTranType = value; onPropertyChanged(); } }

        // Filter Section
        private bool _filterOnSaleType;
        public bool FilterOnSaleType { get => _filterOnSaleType; set { _filterOnSaleType = value; onPropertyChanged(); } }

        private string _filterSaleTypeValue;
        public string FilterSaleTypeValue { get => _filterSaleTypeValue; set { _filterSaleTypeValue = value; onPropertyChanged(); } }

        private bool _filterOnParty;
        public bool FilterOnParty { get => _filterOnParty; set { _filterOnParty = value; onPropertyChanged(); } }

        private string _filterPartyValue;
        public string FilterPartyValue { get => _filterPartyValue; set { _filterPartyValue = value; onPropertyChanged(); } }

        private bool _filterOnWH;
        public bool FilterOnWH { get => _filterOnWH; set { _filterOnWH = value; onPropertyChanged(); } }

        private string _filterWHValue;
        public string FilterWHValue { get => _filterWHValue; set { _filterWHValue = value; onPropertyChanged(); } }

        // Date Range
        private string _range;
        /// <summary>
        /// Any value other than Custom or an unlisted string overwrites StartDate and EndDate
        /// through updateDateRange, so dates typed by hand are lost when the range is changed.
        /// </summary>
        public string Range { get => _range; set { _range = value; onPropertyChanged(); updateDateRange(); } }

        private string _startDate;
        public string StartDate { get => _startDate; set { _startDate = value; onPropertyChanged(); } }

        private string _endDate;
        public string EndDate { get => _endDate; set { _endDate = value; onPropertyChanged(); } }

        // Target
        private bool _sourceTargetSame = true;
        public bool SourceTargetSame { get => _sourceTargetSame; set { _sourceTargetSame = value; onPropertyChanged(); } }

        private string _targetVchType;
        /// <summary>
        /// Source and target series pickers share the single VchSeriesList, so this setter only
        /// re-raises that list instead of loading a separate one.
        /// </summary>
        public string TargetVchType { get => _targetVchType; set { _targetVchType = value; onPropertyChanged(); loadTargetVchSeries(); } }

        private string _targetVchSeries;
        public string TargetVchSeries { get => _targetVchSeries; set { _targetVchSeries = value; onPropertyChanged(); } }

        private string _targetTranType = "Direct";
        public string TargetTranType { get => _targetTranType; set { _targetTranType = value; onPropertyChanged(); } }

        private string _targetParty;
        public string TargetParty { get => _targetParty; set { _targetParty = value; onPropertyChanged(); } }

        private string _targetPurcType;
        public string TargetPurcType { get => _targetPurcType; set { _targetPurcType = value; onPropertyChanged(); } }

        private string _targetWarehouse;
        public string TargetWarehouse { get => _targetWarehouse; set { _targetWarehouse = value; onPropertyChanged(); } }

        private int _totalVouchersToCopy = 1;
        /// <summary>
        /// TotalVouchersToCopyText is computed and has no setter, so it is raised here too; for
        /// example, a value of 3 shows "Total No. of voucher to copy: 3".
        /// </summary>
        public int TotalVouchersToCopy { get => _totalVouchersToCopy; set { _totalVouchersToCopy = value; onPropertyChanged(); onPropertyChanged(nameof(TotalVouchersToCopyText)); } }

        public string TotalVouchersToCopyText => $"Total No. of voucher to copy: {TotalVouchersToCopy}";

        // Grid
        public ObservableCollection<VoucherItemViewModel> VoucherItems { get; set; }

        // Commands
        public ICommand ShowCommand { get; set; }
        public ICommand ProceedCommand { get; set; }
        public ICommand UploadCommand { get; set; }

        /// <summary>
        /// initializeLists must run before anything sets SourceVchType, because that setter clears
        /// and refills VchSeriesList and would throw on a null list; initializeDefaults comes last
        /// so its setters find the lists and commands in place.
        /// </summary>
        public CopyVouchersViewModel()
        {
            initializeTopMenu();
            initializeLists();
            initializeCommands();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            // Holds a single bar entry whose back button raises RequestClose through executeBack.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Copy Voucher",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        private void executeBack(object obj)
        {
            // Closing is left to whoever subscribes; with no subscriber the back button does
            // nothing.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RequestClose;

        private void initializeLists()
        {
            VchTypeList = new ObservableCollection<string>
            {
                "Sale", "Purchase", "Sale Return", "Purchase Return",
                "Sale Order", "Purchase Order", "Sale Quotation", "Purchase Quotation",
                "Material Issue", "Material Receipt", "Stock Transfer"
            };
            // loadSourceVchSeries later rebuilds the same three entries, whatever source type is
            // chosen.
            VchSeriesList = new ObservableCollection<string> { "Main", "Series 1", "Series 2" };
            RangeList = new ObservableCollection<string> { "Today", "This Week", "This Month", "This Quarter", "This Year", "Custom" };
            VoucherItems = new ObservableCollection<VoucherItemViewModel>();
        }

        private void initializeCommands()
        {
            // Show needs only a source type to be enabled; the series and date checks run inside
            // executeShow and report through message boxes.
            ShowCommand = new RelayCommand(executeShow, canExecuteShow);
            ProceedCommand = new RelayCommand(executeProceed, canExecuteProceed);
            UploadCommand = new RelayCommand(executeUpload);
        }

        private void initializeDefaults()
        {
            SourceTranType = "Direct";
            TargetTranType = "Direct";
            FilterOnSaleType = true;
            FilterOnParty = true;
            FilterOnWH = true;
            SourceTargetSame = true;
            // The '/' in a custom .NET format is replaced by the current culture's date separator,
            // so these strings can hold '.' or '-' instead of a slash.
            StartDate = System.DateTime.Today.ToString("dd/MM/yyyy");
            EndDate = System.DateTime.Today.ToString("dd/MM/yyyy");
            // Setting Range runs updateDateRange and fills StartDate and EndDate, so it comes
            // last and the screen opens with the dates of the range it shows.
            Range = "This Month";
        }

        private bool canExecuteShow(object parameter)
        {
            // Series and dates are not part of this test; validateSourceDetails checks them when
            // the command runs.
            return !string.IsNullOrWhiteSpace(SourceVchType);
        }

        private void executeShow(object parameter)
        {
            // Validation stops at the first blank field and shows one warning, so the grid is left
            // as it was when a check fails.
            if (!validateSourceDetails())
                return;

            // Load vouchers based on filters
            loadVouchers();
        }

        private bool canExecuteProceed(object parameter)
        {
            // updateTotalVouchersToCopy never sets the count below 1, so unless the property is
            // set directly this reduces to having a target type; a selection of zero rows is
            // reported later by copyVouchers.
            return TotalVouchersToCopy > 0 && !string.IsNullOrWhiteSpace(TargetVchType);
        }

        private void executeProceed(object parameter)
        {
            if (!validateTargetDetails())
                return;

            // Copy selected vouchers
            copyVouchers();
        }

        private void executeUpload(object parameter)
        {
            MessageBox.Show("Upload functionality to be implemented.", "Upload", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Fields are checked in the order type, series, dates; the dates are only tested for being
        /// non-blank, not parsed.
        /// </summary>
        private bool validateSourceDetails()
        {
            if (string.IsNullOrWhiteSpace(SourceVchType))
            {
                MessageBox.Show("Please select Source Voucher Type.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(SourceVchSeries))
            {
                MessageBox.Show("Please select Source Voucher Series.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(StartDate) || string.IsNullOrWhiteSpace(EndDate))
            {
                MessageBox.Show("Please enter valid date range.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private bool validateTargetDetails()
        {
            if (string.IsNullOrWhiteSpace(TargetVchType))
            {
                MessageBox.Show("Please select Target Voucher Type.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(TargetVchSeries))
            {
                MessageBox.Show("Please select Target Voucher Series.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // The recount keeps the value at 1 or more, so this branch is reached only when
            // TotalVouchersToCopy has been set to 0 directly.
            if (TotalVouchersToCopy == 0)
            {
                MessageBox.Show("Please select at least one voucher to copy.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private void loadSourceVchSeries()
        {
            // Clear and Add already raise CollectionChanged on the list; the property notice after
            // them tells bindings that read the VchSeriesList property itself.
            VchSeriesList.Clear();
            VchSeriesList.Add("Main");
            VchSeriesList.Add("Series 1");
            VchSeriesList.Add("Series 2");
            onPropertyChanged(nameof(VchSeriesList));
        }

        private void loadTargetVchSeries()
        {
            // The list is not changed here; raising the property makes the target picker read the
            // shared list again.
            onPropertyChanged(nameof(VchSeriesList));
        }

        private void updateDateRange()
        {
            var today = System.DateTime.Today;
            // Every listed range except Custom ends on today; Custom and any unlisted value leave
            // both dates untouched so they can be entered by hand.
            switch (Range)
            {
                case "Today":
                    StartDate = today.ToString("dd/MM/yyyy");
                    EndDate = today.ToString("dd/MM/yyyy");
                    break;
                case "This Week":
                    // Gives the days back to Monday, so weeks run Monday to Sunday: Wednesday (3)
                    // gives (3 - 1 + 7) % 7 = 2, and Sunday (0) gives (0 - 1 + 7) % 7 = 6, which
                    // goes back to the Monday before.
                    int daysToSubtract = ((int)today.DayOfWeek - (int)System.DayOfWeek.Monday + 7) % 7;
                    var weekStart = today.AddDays(-daysToSubtract);
                    StartDate = weekStart.ToString("dd/MM/yyyy");
                    EndDate = today.ToString("dd/MM/yyyy");
                    break;
                case "This Month":
                    StartDate = new System.DateTime(today.Year, today.Month, 1).ToString("dd/MM/yyyy");
                    EndDate = today.ToString("dd/MM/yyyy");
                    break;
                case "This Quarter":
                    // Integer division gives a quarter index from 0 to 3 on calendar quarters;
                    // month 8 gives (8 - 1) / 3 = 2, so the start month is 2 * 3 + 1 = 7.
                    int quarter = (today.Month - 1) / 3;
                    var quarterStart = new System.DateTime(today.Year, quarter * 3 + 1, 1);
                    StartDate = quarterStart.ToString("dd/MM/yyyy");
                    EndDate = today.ToString("dd/MM/yyyy");
                    break;
                case "This Year":
                    // The year here starts on the first day of month 4: a day in month 2 of year Y
                    // starts from month 4 of year Y - 1, and a day in month 5 of year Y starts
                    // from month 4 of year Y.
                    int yearStart = today.Month >= 4 ? today.Year : today.Year - 1;
                    StartDate = new System.DateTime(yearStart, 4, 1).ToString("dd/MM/yyyy");
                    EndDate = today.ToString("dd/MM/yyyy");
                    break;
                case "Custom":
                    break;
            }
        }

        private void loadVouchers()
        {
            // Stub - load vouchers based on filters
            VoucherItems.Clear();
            // The row takes its date from StartDate and its series from SourceVchSeries; null
            // filter values become empty strings, and the row starts unselected.
            VoucherItems.Add(new VoucherItemViewModel { IsSelected = false, VchSeries = SourceVchSeries, VchDate = StartDate, VchNo = "001", SaleType = FilterSaleTypeValue ?? "", Party = FilterPartyValue ?? "", VchAmt = 0 });
            // Because the new row is unselected, the recount resets TotalVouchersToCopy to 1.
            updateTotalVouchersToCopy();
            MessageBox.Show($"Loaded vouchers for {SourceVchType} - {SourceVchSeries}", "Show", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void copyVouchers()
        {
            try
            {
                int copiedCount = 0;
                // The count comes from the rows' IsSelected flags, not from TotalVouchersToCopy,
                // so with nothing ticked the "No vouchers selected" message appears even though
                // the total shows 1.
                foreach (var item in VoucherItems)
                {
                    if (item.IsSelected)
                    {
                        copiedCount++;
                    }
                }

                if (copiedCount > 0)
                {
                    MessageBox.Show($"Successfully copied {copiedCount} voucher(s).", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("No vouchers selected for copying.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception during the count is shown in an error box instead of escaping the
                // command.
                MessageBox.Show($"Error copying vouchers: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Called from outside after a grid edit; rows out of range are ignored, col and value are
        /// not read, and the recount reads IsSelected from the rows, so the row must already hold
        /// its new state when this runs.
        /// </summary>
        public void updateVoucherSelection(int row, int col, string value)
        {
            if (row < 0 || row >= VoucherItems.Count)
                return;

            updateTotalVouchersToCopy();
        }

        private void updateTotalVouchersToCopy()
        {
            int selectedCount = 0;
            foreach (var item in VoucherItems)
            {
                if (item.IsSelected)
                    selectedCount++;
            }
            // Zero selected rows give 1 and three give 3, so the count > 0 condition in
            // canExecuteProceed stays true after every recount.
            TotalVouchersToCopy = selectedCount > 0 ? selectedCount : 1;
        }

        // IDataErrorInfo
        public string Error => null;

        /// <summary>
        /// Bindings with data-error validation call this once per property name; a blank required
        /// field returns its message, a filled one or any other name returns null, and Error is
        /// always null, so there is no object-level error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(SourceVchType):
                        if (string.IsNullOrWhiteSpace(SourceVchType))
                            result = "Source Voucher Type is required.";
                        break;
                    case nameof(SourceVchSeries):
                        if (string.IsNullOrWhiteSpace(SourceVchSeries))
                            result = "Source Voucher Series is required.";
                        break;
                    case nameof(TargetVchType):
                        if (string.IsNullOrWhiteSpace(TargetVchType))
                            result = "Target Voucher Type is required.";
                        break;
                    case nameof(TargetVchSeries):
                        if (string.IsNullOrWhiteSpace(TargetVchSeries))
                            result = "Target Voucher Series is required.";
                        break;
                    case nameof(StartDate):
                        if (string.IsNullOrWhiteSpace(StartDate))
                            result = "Start Date is required.";
                        break;
                    case nameof(EndDate):
                        if (string.IsNullOrWhiteSpace(EndDate))
                            result = "End Date is required.";
                        break;
                }
                return result;
            }
        }
    }

    // VoucherItemViewModel for grid
    public class VoucherItemViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }

        private bool _isSelected;
        /// <summary>
        /// The parent screen does not listen to this notice; its total changes only when
        /// updateVoucherSelection or loadVouchers runs a recount.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { _isSelected = value; onPropertyChanged(); } }

        private string _vchSeries;
        public string VchSeries { get => _vchSeries; set { _vchSeries = value; onPropertyChanged(); } }

        private string _vchDate;
        public string VchDate { get => _vchDate; set { _vchDate = value; onPropertyChanged(); } }

        private string _vchNo;
        public string VchNo { get => _vchNo; set { _vchNo = value; onPropertyChanged(); } }

        private string _saleType;
        public string SaleType { get => _saleType; set { _saleType = value; onPropertyChanged(); } }

        private string _party;
        public string Party { get => _party; set { _party = value; onPropertyChanged(); } }

        private double _vchAmt;
        public double VchAmt { get => _vchAmt; set { _vchAmt = value; onPropertyChanged(); } }
    }
}
