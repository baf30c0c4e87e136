/*
 * Backs the "Action for On-Account Entry" dialog, where the user picks an action, optionally a
 * reference to adjust, and fills in reference number, due date and amount. Validation runs in two
 * places: the IDataErrorInfo indexer gives bindings a message for each field, while validate runs
 * on OK, stops at the first failing rule and shows it in a message box. The two sets of rules
 * match, except that only the indexer also requires Amount to parse as a number. OK itself only
 * shows a success message. Create New Reference resets the fields, and Back navigates or closes
 * the window.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class SelectRefNoViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly int _mode;
        private readonly string _name;
        private string _wouldYouLikeTo;
        private string _selectRefNoToAdjust;
        private string _referenceNo;
        private string _dueDate;
        private string _amount;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This takes the name explicitly and has no CallerMemberName, so each setter has to pass
        /// nameof(...).
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // --- Top Menu ---
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // --- ComboBox Collections ---
        public ObservableCollection<string> WouldYouLikeToList { get; set; }
        /// <summary>
        /// After initializeLists this holds only the placeholder "Select Action", which validation
        /// treats as no choice.
        /// </summary>
        public ObservableCollection<string> SelectRefNoToAdjustList { get; set; }

        // --- Properties ---
        public string WouldYouLikeTo
        {
            get => _wouldYouLikeTo;
            set
            {
                _wouldYouLikeTo = value;
                onPropertyChanged(nameof(WouldYouLikeTo));
            }
        }

        public string SelectRefNoToAdjust
        {
            get => _selectRefNoToAdjust;
            set
            {
                _selectRefNoToAdjust = value;
                onPropertyChanged(nameof(SelectRefNoToAdjust));
            }
        }

        public string ReferenceNo
        {
            get => _referenceNo;
            set
            {
                _referenceNo = value;
                onPropertyChanged(nameof(ReferenceNo));
            }
        }

        public string DueDate
        {
            get => _dueDate;
            set
            {
                _dueDate = value;
                onPropertyChanged(nameof(DueDate));
            }
        }

        public string Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                onPropertyChanged(nameof(Amount));
            }
        }
        // --- Commands ---
        public ICommand OkCommand { get; }
        public ICommand CreateNewReferenceCommand { get; }

        // --- Constructor ---
        public SelectRefNoViewModel(int mode, string name = "")
        {
            _mode = mode;
            _name = name;

            // Both collections must exist before initializeLists, which calls Clear and Add on
            // them and would throw a NullReferenceException on a null list.
            WouldYouLikeToList = new ObservableCollection<string>();
            SelectRefNoToAdjustList = new ObservableCollection<string>();
            initializeLists();

            // Commands
            OkCommand = new RelayCommand(executeOk);
            CreateNewReferenceCommand = new RelayCommand(executeCreateNewReference);

            // Top Menu Setup
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Action for On-Account Entry",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBackCommand)
            };

            // "0.00" is non-blank and parses as a double, so Amount passes both validate and the
            // indexer from the start.
            Amount = "0.00";
        }

        // --- Initialize ComboBox Lists ---
        private void initializeLists()
        {
            // Clearing first means calling this again rebuilds each list instead of appending
            // duplicate entries.
            WouldYouLikeToList.Clear();
            // The placeholder sits at index 0 and is compared by exact text in validate and the
            // indexer, so any change here must be made there too.
            WouldYouLikeToList.Add("Select Action");
            WouldYouLikeToList.Add("Create New Reference");
            WouldYouLikeToList.Add("Adjust Existing Reference");

            SelectRefNoToAdjustList.Clear();
            SelectRefNoToAdjustList.Add("Select Action");
        }

        // --- Command Handlers ---
        private void executeOk(object parameter)
        {
            // Only the first failing rule is reported. For example, with an action chosen but
            // ReferenceNo blank, the user sees "Reference No. is required." and the method
            // returns.
            if (!validate(out string error))
            {
                MessageBox.Show(error, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // On success the method only shows this message; nothing is stored, and the dialog is
            // not closed here.
            MessageBox.Show("Reference saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// After this runs, OK fails at ReferenceNo until it is filled. SelectRefNoToAdjust is left
        /// as it is, which does not matter because it is checked only for the adjust action.
        /// </summary>
        private void executeCreateNewReference(object parameter)
        {
            // Clear reference fields
            WouldYouLikeTo = "Create New Reference"; ;
            ReferenceNo = string.Empty;
            DueDate = string.Empty;
            Amount = "0.00";
        }

        /// <summary>
        /// Does nothing unless the parameter is a DependencyObject. With navigation history it goes
        /// back; otherwise it closes the containing window, if there is one.
        /// </summary>
        private void executeBackCommand(object parameter)
        {
            if (parameter is DependencyObject d)
            {
                var navService = NavigationService.GetNavigationService(d);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    return;
                }

                var win = Window.GetWindow(d);
                win?.Close();
            }
        }

        // --- Validation ---
        private bool validate(out string errorMessage)
        {
            // An out parameter must be assigned on every path, and on success it stays empty.
            errorMessage = string.Empty;

            // The order of these checks decides which single message the user sees when several
            // fields are invalid.
            if (string.IsNullOrWhiteSpace(WouldYouLikeTo) || WouldYouLikeTo == "Select Action")
            {
                errorMessage = "Please select an action.";
                return false;
            }

            // A reference to adjust is required only when the action is "Adjust Existing
            // Reference"; a placeholder or blank selection then fails.
            if (WouldYouLikeTo == "Adjust Existing Reference" &&
                (string.IsNullOrWhiteSpace(SelectRefNoToAdjust) || SelectRefNoToAdjust == "Select Action"))
            {
                errorMessage = "Please select a reference number to adjust.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(ReferenceNo))
            {
                errorMessage = "Reference No. is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(DueDate))
            {
                errorMessage = "Due Date is required.";
                return false;
            }

            // Here Amount only has to be non-blank, so text such as "abc" passes this method,
            // while the indexer flags it.
            if (string.IsNullOrWhiteSpace(Amount))
            {
                errorMessage = "Amount is required.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null Error means there is no object-level error; bindings rely on the per-column
        /// messages.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns null for valid values and for names not listed here. Otherwise it returns the
        /// same text that validate would show for that field.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(WouldYouLikeTo):
                        if (string.IsNullOrWhiteSpace(WouldYouLikeTo) || WouldYouLikeTo== "Select Action")
                            result = "Please select an action.";
                        break;

                    case nameof(SelectRefNoToAdjust):
                        // The result depends on WouldYouLikeTo, so the same empty selection is
                        // valid under "Create New Reference" and invalid under "Adjust Existing
                        // Reference".
                        if (WouldYouLikeTo == "Adjust Existing Reference" &&
                            (string.IsNullOrWhiteSpace(SelectRefNoToAdjust) || SelectRefNoToAdjust == "Select Action"))
                            result = "Please select a reference number to adjust.";
                        break;

                    case nameof(ReferenceNo):
                        if (string.IsNullOrWhiteSpace(ReferenceNo))
                            result = "Reference No. is required.";
                        break;

                    case nameof(DueDate):
                        if (string.IsNullOrWhiteSpace(DueDate))
                            result = "Due Date is required.";
                        break;

                    // double.TryParse follows the current culture, so "0.00" parses where '.' is
                    // the decimal separator, and group separators such as "1,000" are accepted
                    // under that culture's rules.
                    case nameof(Amount):
                        if (string.IsNullOrWhiteSpace(Amount))
                            result = "Amount is required.";
                        else if (!double.TryParse(Amount, out _))
                            result = "Amount must be a valid number.";
                        break;
                }

                return result;
            }
        }
    }
}
