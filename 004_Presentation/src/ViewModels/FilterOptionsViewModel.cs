/*
 * Backs an amount filter screen. It offers a fixed list of comparison operators and holds the
 * chosen operator, two value fields and two amount-type fields, along with an OK command and a
 * one-entry top menu. Each setter stores its value and raises PropertyChanged under the property's
 * own name, so bound controls refresh on every assignment, even one that leaves the value
 * unchanged. The constructor sets all defaults before any view can subscribe, so those first
 * notifications reach no one. Back navigation depends on the command parameter: the hosting frame
 * steps back if it can, otherwise the hosting window closes.
 */
using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.ViewModels;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FilterOptionsViewModel : INotifyPropertyChanged
    {
        #region Properties
        // Top Menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Filter Operators
        private ObservableCollection<string> _filterOperators;
        public ObservableCollection<string> FilterOperators
        {
            get => _filterOperators;
            set
            {
                _filterOperators = value;
                onPropertyChanged(nameof(FilterOperators));
            }
        }

        // Selected Filter Operator
        private string _selectedFilterOperator;
        /// <summary>
        /// Holds the operator as plain text; the setter does not check that the value is one of the
        /// FilterOperators strings.
        /// </summary>
        public string SelectedFilterOperator
        {
            get => _selectedFilterOperator;
            set
            {
                _selectedFilterOperator = value;
                onPropertyChanged(nameof(SelectedFilterOperator));
            }
        }

        // Filter Value 1
        private string _filterValue1;
        /// <summary>
        /// Kept as text, not a number: the default is the string "0.00" and the setter takes any
        /// string without parsing, so code converting it must cope with non-numeric input.
        /// </summary>
        public string FilterValue1
        {
            get => _filterValue1;
            set
            {
                _filterValue1 = value;
                onPropertyChanged(nameof(FilterValue1));
            }
        }

        // Filter Value 2
        private string _filterValue2;
        /// <summary>
        /// Stored and defaulted exactly like FilterValue1; nothing in this class ties it to a
        /// particular operator.
        /// </summary>
        public string FilterValue2
        {
            get => _filterValue2;
            set
            {
                _filterValue2 = value;
                onPropertyChanged(nameof(FilterValue2));
            }
        }

        // Amount Type 1
        private string _amtType1;
        public string AmtType1
        {
            get => _amtType1;
            set
            {
                _amtType1 = value;
                onPropertyChanged(nameof(AmtType1));
            }
        }

        // Amount Type 2
        private string _amtType2;
        public string AmtType2
        {
            get => _amtType2;
            set
            {
                _amtType2 = value;
                onPropertyChanged(nameof(AmtType2));
            }
        }

        // Command
        public ICommand OkCommand { get; }
        #endregion

        #region Constructor
        public FilterOptionsViewModel()
        {
            // Initialize Filter Operators
            FilterOperators = new ObservableCollection<string>()
            {
                "Select",
                "Equal To",
                "Not Equal To",
                "Greater Than",
                "Less Than",
                "Greater Than or Equal",
                "Less Than or Equal",
                "Between",
                "Not Between"
            };

            // Set default selected operator
            SelectedFilterOperator = "Select";

            // Initialize filter values
            FilterValue1 = "0.00";
            FilterValue2 = "0.00";

            // Amount types start as empty strings rather than null, so bindings and string calls
            // see a non-null value.
            AmtType1 = "";
            AmtType2 = "";

            // Initialize Top Menu
            initializeTopMenu();

            // Initialize the command
            OkCommand = new RelayCommand(executeOk);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize the top menu
        /// </summary>
        private void initializeTopMenu()
        {
            // TopMenu raises no PropertyChanged, so assigning a new collection after a view has
            // bound to it would not reach that view.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Filter on Amount",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Execute back command
        /// </summary>
        private void executeBackCommand(object obj)
        {
            // Check if navigation service is available
            if (obj is DependencyObject element)
            {
                // Reached only when the command parameter is a DependencyObject; any other
                // parameter, null included, skips the block and the back button does nothing.
                // GetNavigationService finds the frame or navigation window that hosts the
                // element.
                var navigationService = NavigationService.GetNavigationService(element);
                // GoBack throws when there is no back entry, so CanGoBack is checked first; the
                // early return keeps the window open after a successful step back.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                // If navigation service is not available, try to close the parent window
                var window = Window.GetWindow(element);
                // GetWindow gives null for an element not hosted in a window, and then nothing is
                // closed.
                window?.Close();
            }
        }

        /// <summary>
        /// Execute OK command
        /// </summary>
        private void executeOk(object parameter)
        {
            MessageBox.Show("Ok clicked");
        }
        #endregion

        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only fills in a call made
        /// without an argument; with no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
