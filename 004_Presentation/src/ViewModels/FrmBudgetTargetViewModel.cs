/*
 * Holds the budget allocation form: a Y/N choice, an annual amount and twelve monthly amounts
 * running April to March, all kept as text so bindings show exactly what was typed. SetData fills
 * the fields from a BudgetTargetData. Each property setter raises PropertyChanged, and the indexer
 * reports per-field parse errors as the user edits. OkCommand checks the annual amount, then
 * either raises SaveRequested with a snapshot of every field in popup mode, or shows a message box
 * and runs the back logic in page mode. The back logic raises CloseRequested in popup mode, or on
 * the dispatcher navigates back or closes the host window.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Budget Allocation form.
    /// </summary>
    public class FrmBudgetTargetViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ---------------------------------------------------------------------
        // FIELDS
        // ---------------------------------------------------------------------
        private bool isShowingMessage = false;
        private readonly int mode;
        private readonly string oldName;
        /// <summary>
        /// Fixed at construction, this flag picks between two paths in both executeOk and
        /// executeBack. Popup mode hands events to the caller, while page mode uses a message box
        /// and navigation.
        /// </summary>
        private readonly bool isPopupMode;

        /// <summary>
        /// Single-entry collection describing the top bar. Its BackCommand runs the same
        /// executeBack that a successful page-mode save calls.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Raised only in popup mode after validation passes. The argument is a new
        /// BudgetTargetData built from the current property values, so later edits to this view
        /// model do not alter it.
        /// </summary>
        public event EventHandler<BudgetTargetData> SaveRequested;
        /// <summary>
        /// Raised only by executeBack in popup mode; the subscriber decides how the popup is
        /// closed.
        /// </summary>
        public event EventHandler CloseRequested;

        // ---------------------------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------------------------
        public FrmBudgetTargetViewModel() : this(0, "", true) { }

        // Radio button properties
        private string wantToDefineBudgets = "N";

        // Budget amount properties
        private string annualBudget = "0.00";
        /// <summary>
        /// Each month field starts as the text "0.00", which is also the default SetData uses when
        /// the incoming month is null.
        /// </summary>
        private string april = "0.00";
        private string may = "0.00";
        private string june = "0.00";
        private string july = "0.00";
        private string august = "0.00";
        private string september = "0.00";
        private string october = "0.00";
        private string november = "0.00";
        private string december = "0.00";
        private string january = "0.00";
        private string february = "0.00";
        private string march = "0.00";

        /// <summary>
        /// Only wires the OK command and the top bar; field values keep their declared defaults
        /// until SetData or bindings change them. The parameterless overload passes mode 0, an
        /// empty name and popup mode true.
        /// </summary>
        public FrmBudgetTargetViewModel(int mode, string name = "", bool isPopup = false)
        {
            this.mode = mode;
            this.oldName = name;
            this.isPopupMode = isPopup;
            OkCommand = new RelayCommand(executeOk);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Budget Allocation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        /// <summary>
        /// Copies every field through the public setters, so each one raises PropertyChanged and
        /// bound controls refresh. A null data object leaves every field as it was. A null member
        /// falls back to its default: for example, data.May null sets May to "0.00" while the other
        /// months take their supplied text.
        /// </summary>
        public void SetData(BudgetTargetData data)
        {
            if (data == null) return;

            // The "N" default makes validateInputs skip the annual amount check.
            WantToDefineBudgets = data.WantToDefineBudgets ?? "N";
            AnnualBudget = data.AnnualBudget ?? "0.00";
            April = data.April ?? "0.00";
            May = data.May ?? "0.00";
            June = data.June ?? "0.00";
            July = data.July ?? "0.00";
            August = data.August ?? "0.00";
            September = data.September ?? "0.00";
            October = data.October ?? "0.00";
            November = data.November ?? "0.00";
            December = data.December ?? "0.00";
            January = data.January ?? "0.00";
            February = data.February ?? "0.00";
            March = data.March ?? "0.00";
        }

        /// <summary>
        /// Only the exact text "Y" turns on the annual budget check in validateInputs; any other
        /// value, including "y" or null, counts as not defining budgets.
        /// </summary>
        public string WantToDefineBudgets
        {
            get => wantToDefineBudgets;
            set
            {
                wantToDefineBudgets = value;
                OnPropertyChanged(nameof(WantToDefineBudgets));
            }
        }

        /// <summary>
        /// Stored as raw text with no parsing in the setter. Numeric checks happen in the indexer
        /// while editing and in validateInputs on OK.
        /// </summary>
        public string AnnualBudget
        {
            get => annualBudget;
            set
            {
                annualBudget = value;
                OnPropertyChanged(nameof(AnnualBudget));
            }
        }

        /// <summary>
        /// Every month property has this same shape: store the text unchanged and raise
        /// PropertyChanged for itself. That notification lets a binding that validates on data
        /// errors query the indexer again for that month.
        /// </summary>
        public string April
        {
            get => april;
            set
            {
                april = value;
                OnPropertyChanged(nameof(April));
            }
        }

        public string May
        {
            get => may;
            set
            {
                may = value;
                OnPropertyChanged(nameof(May));
            }
        }

        public string June
        {
            get => june;
            set
            {
                june = value;
                OnPropertyChanged(nameof(June));
            }
        }

        public string July
        {
            get => july;
            set
            {
                july = value;
                OnPropertyChanged(nameof(July));
            }
        }

        public string August
        {
            get => august;
            set
            {
                august = value;
                OnPropertyChanged(nameof(August));
            }
        }

        public string September
        {
            get => september;
            set
            {
                september = value;
                OnPropertyChanged(nameof(September));
            }
        }

        public string October
        {
            get => october;
            set
            {
                october = value;
                OnPropertyChanged(nameof(October));
            }
        }

        public string November
        {
            get => november;
            set
            {
                november = value;
                OnPropertyChanged(nameof(November));
            }
        }

        public string December
        {
            get => december;
            set
            {
                december = value;
                OnPropertyChanged(nameof(December));
            }
        }

        public string January
        {
            get => january;
            set
            {
                january = value;
                OnPropertyChanged(nameof(January));
            }
        }

        public string February
        {
            get => february;
            set
            {
                february = value;
                OnPropertyChanged(nameof(February));
            }
        }

        public string March
        {
            get => march;
            set
            {
                march = value;
                OnPropertyChanged(nameof(March));
            }
        }

        /// <summary>
        /// Created once in the constructor and routed to executeOk.
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// Validation runs first, and a failure stops here with no event and no navigation. The
        /// command parameter obj is handed to executeBack, which in page mode needs it to be a
        /// DependencyObject to find a navigation service or window.
        /// </summary>
        private void executeOk(object obj)
        {
            if (!validateInputs()) return;

            if (isPopupMode)
            {
                // Popup mode - raise event and return data
                SaveRequested?.Invoke(this, new BudgetTargetData
                {
                    WantToDefineBudgets = WantToDefineBudgets,
                    AnnualBudget = AnnualBudget,
                    April = April,
                    May = May,
                    June = June,
                    July = July,
                    August = August,
                    September = September,
                    October = October,
                    November = November,
                    December = December,
                    January = January,
                    February = February,
                    March = March
                });
            }
            else
            {
                // Full page mode - show message and close
                if (!isShowingMessage)
                {
                    // The flag is raised around the modal box, so a re-entrant call made while it
                    // is open skips both the message and the back navigation. It is cleared before
                    // executeBack so the next save can show its message again.
                    isShowingMessage = true;
                    MessageBox.Show("Budget Allocation saved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    isShowingMessage = false;
                    executeBack(obj);
                }
            }
        }

        /// <summary>
        /// Only the annual amount is checked, and only when WantToDefineBudgets is exactly "Y";
        /// month amounts are not checked here. Zero passes because the test is value &lt; 0: "0.00"
        /// passes, while "-5" and "abc" fail. decimal.TryParse uses the current culture, so the
        /// accepted separators follow the user's settings.
        /// </summary>
        private bool validateInputs()
        {
            // Validate budget amounts when budgets are defined
            if (wantToDefineBudgets == "Y")
            {
                if (!decimal.TryParse(annualBudget, out decimal annualValue) || annualValue < 0)
                {
                    showValidationMessage("Annual Budget must be a valid positive number.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shares isShowingMessage with the success path, so a warning is skipped while another
        /// message from this view model is still on screen.
        /// </summary>
        private void showValidationMessage(string validationError)
        {
            if (!isShowingMessage)
            {
                isShowingMessage = true;
                MessageBox.Show(validationError, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                isShowingMessage = false;
            }
        }

        /// <summary>
        /// Page mode defers its work with Dispatcher.InvokeAsync at Background priority, so it runs
        /// after the current input and rendering work rather than inside the command call.
        /// </summary>
        private void executeBack(object obj)
        {
            if (isPopupMode)
            {
                // Popup mode - close popup without navigation
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Full page mode - navigate back
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // When obj is null or not a DependencyObject, nothing happens in page mode.
                    if (obj is DependencyObject dependencyObject)
                    {
                        var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                        // Going back is preferred when the element sits in a navigation host with
                        // history. Otherwise the containing window is closed, and if no window is
                        // found the call does nothing.
                        if (navigationService != null && navigationService.CanGoBack)
                        {
                            navigationService.GoBack();
                        }
                        else
                        {
                            var parentWindow = Window.GetWindow(dependencyObject);
                            parentWindow?.Close();
                        }
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        // ---------------------------------------------------------------------
        // INotifyPropertyChanged Implementation
        // ---------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass nameof(...) because this parameter has no CallerMemberName default.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ---------------------------------------------------------------------
        // IDataErrorInfo Implementation
        // ---------------------------------------------------------------------
        public string Error => null;

        /// <summary>
        /// IDataErrorInfo lookup used by bindings: it returns an error text for the named property,
        /// or null when the value is acceptable. Blank or whitespace text counts as valid, so ""
        /// gives null, "12.5" gives null and "12.5x" gives the message. Negative numbers also pass
        /// here, since the sign is only checked for AnnualBudget in validateInputs. Unknown names
        /// fall through the switch and return null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(AnnualBudget):
                        if (!string.IsNullOrWhiteSpace(annualBudget) && !decimal.TryParse(annualBudget, out decimal annualVal))
                            result = "Annual Budget must be a valid number.";
                        break;
                    case nameof(April):
                        if (!string.IsNullOrWhiteSpace(april) && !decimal.TryParse(april, out decimal aprilVal))
                            result = "April budget must be a valid number.";
                        break;
                    case nameof(May):
                        if (!string.IsNullOrWhiteSpace(may) && !decimal.TryParse(may, out decimal mayVal))
                            result = "May budget must be a valid number.";
                        break;
                    case nameof(June):
                        if (!string.IsNullOrWhiteSpace(june) && !decimal.TryParse(june, out decimal juneVal))
                            result = "June budget must be a valid number.";
                        break;
                    case nameof(July):
                        if (!string.IsNullOrWhiteSpace(july) && !decimal.TryParse(july, out decimal julyVal))
                            result = "July budget must be a valid number.";
                        break;
                    case nameof(August):
                        if (!string.IsNullOrWhiteSpace(august) && !decimal.TryParse(august, out decimal augVal))
                            result = "August budget must be a valid number.";
                        break;
                    case nameof(September):
                        if (!string.IsNullOrWhiteSpace(september) && !decimal.TryParse(september, out decimal sepVal))
                            result = "September budget must be a valid number.";
                        break;
                    case nameof(October):
                        if (!string.IsNullOrWhiteSpace(october) && !decimal.TryParse(october, out decimal octVal))
                            result = "October budget must be a valid number.";
                        break;
                    case nameof(November):
                        if (!string.IsNullOrWhiteSpace(november) && !decimal.TryParse(november, out decimal novVal))
                            result = "November budget must be a valid number.";
                        break;
                    case nameof(December):
                        if (!string.IsNullOrWhiteSpace(december) && !decimal.TryParse(december, out decimal decVal))
                            result = "December budget must be a valid number.";
                        break;
                    case nameof(January):
                        if (!string.IsNullOrWhiteSpace(january) && !decimal.TryParse(january, out decimal janVal))
                            result = "January budget must be a valid number.";
                        break;
                    case nameof(February):
                        if (!string.IsNullOrWhiteSpace(february) && !decimal.TryParse(february, out decimal febVal))
                            result = "February budget must be a valid number.";
                        break;
                    case nameof(March):
                        if (!string.IsNullOrWhiteSpace(march) && !decimal.TryParse(march, out decimal marVal))
                            result = "March budget must be a valid number.";
                        break;
                }

                return result;
            }
        }
    }
}
