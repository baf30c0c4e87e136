/*
 * Backs a global search screen. The constructor builds a one-entry top bar with a title, icons and
 * a back command, then the basis choices, then a result grid pre-filled with 1000 blank rows
 * numbered from 1. Basis and SearchString are checked through IDataErrorInfo: a binding with
 * validation enabled asks the indexer by property name and shows any message it returns. The
 * placeholder "Select Basis" counts as no choice. Back pops the navigation history when there is
 * any and otherwise closes the host window.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class SearchMenuViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The default "" applies only if this is called without caller information; the setters
        /// pass nameof.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #endregion

        #region Properties

        private string _basis;
        private string _searchString;
        private ObservableCollection<SearchResultItem> _searchResults;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> BasisList { get; set; }

        public string Basis
        {
            get => _basis;
            set { _basis = value; onPropertyChanged(nameof(Basis)); }
        }

        public string SearchString
        {
            get => _searchString;
            set { _searchString = value; onPropertyChanged(nameof(SearchString)); }
        }

        public ObservableCollection<SearchResultItem> SearchResults
        {
            get => _searchResults;
            set { _searchResults = value; onPropertyChanged(nameof(SearchResults)); }
        }

        #endregion

        #region Validation

        /// <summary>
        /// A null Error means there is no object-level error, so only the per-property messages
        /// from the indexer are shown.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns null when the value is valid or when columnName is not one of the two checked
        /// properties, and returns a message otherwise.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(Basis):
                        // "Select Basis" is the first BasisList entry, so leaving the combo on it
                        // fails just like a null Basis, which is its state right after
                        // construction.
                        if (string.IsNullOrWhiteSpace(Basis) || Basis == "Select Basis")
                            result = "Please select a basis.";
                        break;

                    case nameof(SearchString):
                        // Whitespace-only input such as "   " counts as empty.
                        if (string.IsNullOrWhiteSpace(SearchString))
                            result = "Search string is required.";
                        break;
                }

                return result;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each initializer assigns a property outright, so the order only decides which members
        /// exist first; all three are set before any view can bind.
        /// </summary>
        public SearchMenuViewModel()
        {
            initializeTopMenu();
            initializeLists();
            initializeData();
        }

        #endregion

        #region Initializers

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Global Search",
                    UsedForListing=false,                    
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void initializeLists()
        {
            // The first entry is the placeholder that the indexer rejects by its exact text, so
            // renaming it here must be matched there.
            BasisList = new ObservableCollection<string>
            {
                "Select Basis",
                "Menu Name",
                "Address",
                "All"
            };
        }

        private void initializeData()
        {
            // Assigning through the property raises PropertyChanged, although nothing is
            // subscribed yet during construction.
            SearchResults = new ObservableCollection<SearchResultItem>();

            // Initialize empty list with 1000 rows (S.No, Menu, Address)
            for (int i = 0; i < 1000; i++)
            {
                // SNo is i + 1, so the rows are numbered 1 to 1000 with Menu and Address empty.
                SearchResults.Add(new SearchResultItem
                {
                    SNo = i + 1,
                    Menu = "",
                    Address = ""
                });
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Does nothing unless the command parameter is a DependencyObject, typically the element
        /// that invoked it.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (obj is System.Windows.DependencyObject d)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                // GoBack is used only when a navigation host exists and has history; the early
                // return keeps the window open in that case.
                if (navService != null && navService.CanGoBack) { navService.GoBack(); return; }

                var win = System.Windows.Window.GetWindow(d);
                // GetWindow can return null for an element not hosted in a Window, and ?. skips
                // the close in that case.
                win?.Close();
            }
        }

        #endregion
    }
}
