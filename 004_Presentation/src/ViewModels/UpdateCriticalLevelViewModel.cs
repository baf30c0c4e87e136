/*
 * Holds the state of a WPF form for updating minimum, re-order and maximum levels, with choice
 * lists, transaction-type toggles and a date range, and exposes it through change notification and
 * per-field validation. The constructor builds the top bar entry, fills the option lists, sets
 * defaults and wires SaveCommand. On save, validateForm first checks ticked level values and both
 * dates for emptiness, then re-runs the indexer's format checks, and only then does save show its
 * success message. The indexer has two callers: bindings use it to highlight fields, and
 * validateForm uses it to block the save.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class UpdateCriticalLevelViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Numeric and date inputs are kept as strings so that whatever the user types can be held
        /// and then reported by the indexer, rather than rejected by the binding.
        /// </summary>
        private string _selectItemForUpdation1;
        private string _selectItemForUpdation2;
        private string _checkConsumption1;
        private string _checkConsumption2;
        private string _updateLevelAt;
        private string _noOfDaysToBePicked;

        /// <summary>
        /// Each bool decides whether the matching value string is checked before saving; the value
        /// strings are stored whether or not their box is ticked.
        /// </summary>
        private bool _updateMinimumLevel;
        private string _updateMinimumLevelValue;
        private bool _updateReOrderLevel;
        private string _updateReOrderLevelValue;
        private bool _updateMaximumLevel;
        private string _updateMaximumLevelValue;

        private string _checkConsumptionPatternFor;
        private bool _sales;
        private bool _purchasesReturn;
        private bool _materialIssue;
        private bool _stockTransfer;
        private bool _stockJournal;
        private string _startDate;
        private string _endDate;
        private bool _isMoreExpanded;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter below passes its name explicitly, so the CallerMemberName default is not
        /// what supplies the name here.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> SelectItemForUpdationList { get; set; }
        public ObservableCollection<string> SelectItemForUpdationList2 { get; set; }
        public ObservableCollection<string> CheckConsumptionList { get; set; }
        public ObservableCollection<string> CheckConsumptionList2 { get; set; }
        public ObservableCollection<string> UpdateLevelAtList { get; set; }
        public ObservableCollection<string> CheckConsumptionPatternForList { get; set; }

        /// <summary>
        /// The string passed to onPropertyChanged must equal the property name, and for validated
        /// fields it must also equal an indexer case, or the view will not refresh or highlight
        /// that field.
        /// </summary>
        public string SelectItemForUpdation1 { get => _selectItemForUpdation1; set { _selectItemForUpdation1 = value; onPropertyChanged("SelectItemForUpdation1"); } }
        public string SelectItemForUpdation2 { get => _selectItemForUpdation2; set { _selectItemForUpdation2 = value; onPropertyChanged("SelectItemForUpdation2"); } }
        public string CheckConsumption1 { get => _checkConsumption1; set { _checkConsumption1 = value; onPropertyChanged("CheckConsumption1"); } }
        public string CheckConsumption2 { get => _checkConsumption2; set { _checkConsumption2 = value; onPropertyChanged("CheckConsumption2"); } }
        public string UpdateLevelAt { get => _updateLevelAt; set { _updateLevelAt = value; onPropertyChanged("UpdateLevelAt"); } }
        public string NoOfDaysToBePicked { get => _noOfDaysToBePicked; set { _noOfDaysToBePicked = value; onPropertyChanged("NoOfDaysToBePicked"); } }

        public bool UpdateMinimumLevel { get => _updateMinimumLevel; set { _updateMinimumLevel = value; onPropertyChanged("UpdateMinimumLevel"); } }
        public string UpdateMinimumLevelValue { get => _updateMinimumLevelValue; set { _updateMinimumLevelValue = value; onPropertyChanged("UpdateMinimumLevelValue"); } }
        public bool UpdateReOrderLevel { get => _updateReOrderLevel; set { _updateReOrderLevel = value; onPropertyChanged("UpdateReOrderLevel"); } }
        public string UpdateReOrderLevelValue { get => _updateReOrderLevelValue; set { _updateReOrderLevelValue = value; onPropertyChanged("UpdateReOrderLevelValue"); } }
        public bool UpdateMaximumLevel { get => _updateMaximumLevel; set { _updateMaximumLevel = value; onPropertyChanged("UpdateMaximumLevel"); } }
        public string UpdateMaximumLevelValue { get => _updateMaximumLevelValue; set { _updateMaximumLevelValue = value; onPropertyChanged("UpdateMaximumLevelValue"); } }

        public string CheckConsumptionPatternFor { get => _checkConsumptionPatternFor; set { _checkConsumptionPatternFor = value; onPropertyChanged("CheckConsumptionPatternFor"); } }
        public bool Sales { get => _sales; set { _sales = value; onPropertyChanged("Sales"); } }
        public bool PurchasesReturn { get => _purchasesReturn; set { _purchasesReturn = value; onPropertyChanged("PurchasesReturn"); } }
        public bool MaterialIssue { get => _materialIssue; set { _materialIssue = value; onPropertyChanged("MaterialIssue"); } }
        public bool StockTransfer { get => _stockTransfer; set { _stockTransfer = value; onPropertyChanged("StockTransfer"); } }
        public bool StockJournal { get => _stockJournal; set { _stockJournal = value; onPropertyChanged("StockJournal"); } }
        public string StartDate { get => _startDate; set { _startDate = value; onPropertyChanged("StartDate"); } }
        public string EndDate { get => _endDate; set { _endDate = value; onPropertyChanged("EndDate"); } }
        public bool IsMoreExpanded { get => _isMoreExpanded; set { _isMoreExpanded = value; onPropertyChanged("IsMoreExpanded"); } }

        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Returning null means there is never a whole-object error; all errors are per field
        /// through the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Bindings that validate on data errors call this with the bound property name; names
        /// without a case, and null, fall through the switch and give null, which means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case "UpdateMinimumLevelValue":
                        // An empty value is accepted here and left to validateForm. For example
                        // "12.5" parses and gives no error, while "12a" fails double.TryParse and
                        // gives the message; parsing follows the current culture.
                        if (!string.IsNullOrEmpty(UpdateMinimumLevelValue) && !double.TryParse(UpdateMinimumLevelValue, out _))
                            error = "Must be a valid number";
                        break;
                    case "UpdateReOrderLevelValue":
                        if (!string.IsNullOrEmpty(UpdateReOrderLevelValue) && !double.TryParse(UpdateReOrderLevelValue, out _))
                            error = "Must be a valid number";
                        break;
                    case "UpdateMaximumLevelValue":
                        if (!string.IsNullOrEmpty(UpdateMaximumLevelValue) && !double.TryParse(UpdateMaximumLevelValue, out _))
                            error = "Must be a valid number";
                        break;
                    case "StartDate":
                        // Dates stay strings; this only checks that DateTime.TryParse can read
                        // them, and nothing compares StartDate with EndDate.
                        if (!string.IsNullOrEmpty(StartDate) && !DateTime.TryParse(StartDate, out _))
                            error = "Invalid date format";
                        break;
                    case "EndDate":
                        if (!string.IsNullOrEmpty(EndDate) && !DateTime.TryParse(EndDate, out _))
                            error = "Invalid date format";
                        break;
                }
                return error;
            }
        }

        public UpdateCriticalLevelViewModel()
        {
            // Defaults are set after the lists exist, and SaveCommand is created last, so the
            // first bound read sees filled lists and set values.
            initializeTopMenu();
            initializeLists();
            initializeDefaults();
            // canSave returns true, so the command is always enabled and all checking happens
            // inside save.
            SaveCommand = new RelayCommand(save, canSave);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Update Item Critical Level",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute, null)
                }
            };
        }

        private void backCommandExecute(object obj) { }

        /// <summary>
        /// These lists only feed the choices; the selected strings are stored in the plain string
        /// properties, and nothing here ties a selection back to its list.
        /// </summary>
        private void initializeLists()
        {
            SelectItemForUpdationList = new ObservableCollection<string> { "All Items", "Item Group", "Item Category", "Item" };
            SelectItemForUpdationList2 = new ObservableCollection<string> { "All", "Specific" };
            CheckConsumptionList = new ObservableCollection<string> { "Monthly", "Weekly", "Daily", "Custom" };
            CheckConsumptionList2 = new ObservableCollection<string> { "Average", "Maximum", "Minimum" };
            UpdateLevelAtList = new ObservableCollection<string> { "Item Level", "Godown Level", "Both" };
            CheckConsumptionPatternForList = new ObservableCollection<string> { "Last 30 Days", "Last 60 Days", "Last 90 Days", "Custom Period" };
        }

        private void initializeDefaults()
        {
            // Setting through the properties, not the fields, raises PropertyChanged so an
            // already-bound view picks up the defaults.
            UpdateMinimumLevel = true;
            UpdateReOrderLevel = true;
            UpdateMaximumLevel = true;
            Sales = true;
            PurchasesReturn = true;
            MaterialIssue = true;
            StockTransfer = true;
            StockJournal = true;
            // "0" is neither blank nor unparsable, so with all three levels ticked the level
            // checks pass untouched.
            UpdateMinimumLevelValue = "0";
            UpdateReOrderLevelValue = "0";
            UpdateMaximumLevelValue = "0";
            // Empty dates pass the indexer but fail validateForm, so a save with defaults stops at
            // the Start Date message until both dates are filled.
            StartDate = ""; EndDate = "";
        }

        private bool canSave(object obj) => true;

        private void save(object obj)
        {
            // A failed check has already shown its own message, so save just returns without
            // showing anything more.
            if (!validateForm()) return;
            try
            {
                // Only reached once every check in validateForm has passed; any exception raised
                // inside the try is shown as an error box instead.
                System.Windows.MessageBox.Show("Critical Level updated successfully!", "Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error saving: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks run in screen order and stop at the first failure, so the user sees one message
        /// at a time. Format errors are reported through the indexer and also stop the save here,
        /// for the ticked levels and the dates.
        /// </summary>
        private bool validateForm()
        {
            // Whitespace-only input is treated as missing here, so "  " gets the "please enter"
            // message rather than the number format one.
            if (UpdateMinimumLevel && string.IsNullOrWhiteSpace(UpdateMinimumLevelValue)) { System.Windows.MessageBox.Show("Please enter Minimum Level value.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            if (UpdateReOrderLevel && string.IsNullOrWhiteSpace(UpdateReOrderLevelValue)) { System.Windows.MessageBox.Show("Please enter Re-Order Level value.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            if (UpdateMaximumLevel && string.IsNullOrWhiteSpace(UpdateMaximumLevelValue)) { System.Windows.MessageBox.Show("Please enter Maximum Level value.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            // Both dates are required whatever the other settings are.
            if (string.IsNullOrWhiteSpace(StartDate)) { System.Windows.MessageBox.Show("Please enter Start Date.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            if (string.IsNullOrWhiteSpace(EndDate)) { System.Windows.MessageBox.Show("Please enter End Date.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            // An unticked level puts null in the array, and this[null] matches no case and returns
            // null, so that field is skipped. For example, with Minimum unticked and "abc" in its
            // box, the binding still highlights it but the save goes on.
            foreach (string name in new[] { UpdateMinimumLevel ? "UpdateMinimumLevelValue" : null, UpdateReOrderLevel ? "UpdateReOrderLevelValue" : null, UpdateMaximumLevel ? "UpdateMaximumLevelValue" : null, "StartDate", "EndDate" })
                if (this[name] != null) { System.Windows.MessageBox.Show("Please correct the highlighted fields: " + this[name], "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning); return false; }
            // True means every ticked level value and both dates are non-blank and parse.
            return true;
        }

    }
}
