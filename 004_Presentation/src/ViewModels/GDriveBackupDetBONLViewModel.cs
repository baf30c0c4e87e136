/*
 * Holds the inputs of a backup screen: a company name, a backup path and a financial year chosen
 * from a list, plus a Proceed command and a one-entry top menu. Setters store the value and raise
 * PropertyChanged. The IDataErrorInfo indexer reports an error when the backup path or the
 * financial year is empty, so a view that validates on data errors flags those fields. Since the
 * constructor sets both to empty strings, both errors are present as soon as the screen shows.
 * Back navigation steps back in the hosting frame when possible and otherwise closes the window.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class GDriveBackupDetBONLViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Properties

        // Screen-specific properties
        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set
            {
                _companyName = value;
                onPropertyChanged(nameof(CompanyName));
            }
        }

        private string _backupPath;
        public string BackupPath
        {
            get => _backupPath;
            set
            {
                _backupPath = value;
                onPropertyChanged(nameof(BackupPath));
            }
        }

        private string _selectedFinYear;
        public string SelectedFinYear
        {
            get => _selectedFinYear;
            set
            {
                _selectedFinYear = value;
                onPropertyChanged(nameof(SelectedFinYear));
            }
        }

        /// <summary>
        /// Starts empty. Items added later are announced by the ObservableCollection itself, but
        /// the property raises no notification, so replacing the instance would not reach an
        /// existing binding.
        /// </summary>
        public ObservableCollection<string> FinYearsList { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand ProceedCommand { get; }

        #endregion

        #region Constructor
        public GDriveBackupDetBONLViewModel()
        {
            // Default values
            CompanyName = "";
            BackupPath = "";
            SelectedFinYear = "";
            FinYearsList = new ObservableCollection<string>();

            initializeTopMenu();

            // Commands
            ProceedCommand = new RelayCommand(executeProceed);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize top menu
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Backup Data",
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
            // Only a DependencyObject parameter is handled; null or any other value leaves the
            // screen as it is.
            if (obj is DependencyObject element)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                // GoBack throws when there is no back entry, hence the CanGoBack check; with no
                // frame or no back entry, the hosting window is closed instead, if there is one.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(element);
                window?.Close();
            }
        }

        /// <summary>
        /// Execute Proceed button click
        /// </summary>
        private void executeProceed(object parameter)
        {
            MessageBox.Show("Proceed clicked");
        }

        #endregion

        #region IDataErrorInfo Implementation
        /// <summary>
        /// Error is always null, so there is never an object-level error and all validation is per
        /// property.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // Input validation rules
                string error = null;

                // Only BackupPath and SelectedFinYear are checked; CompanyName and every other
                // name fall through and return null. IsNullOrWhiteSpace treats null, "" and "   "
                // as missing, while any other text passes with no check on format or existence.
                switch (columnName)
                {
                    case nameof(BackupPath):
                        if (string.IsNullOrWhiteSpace(BackupPath))
                            error = "Backup path is required";
                        break;

                    case nameof(SelectedFinYear):
                        if (string.IsNullOrWhiteSpace(SelectedFinYear))
                            error = "Please select a financial year";
                        break;
                }

                return error;
            }
        }
        #endregion

        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged event
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The setters pass nameof explicitly, and with no subscribers the null-conditional
            // call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
