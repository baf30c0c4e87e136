using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class BankFeedMappingViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Property Changed Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, but the setters below pass it
        /// explicitly, so these names must be changed together with the property names.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the top menu collection for the bank feed mapping interface
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Gets or sets the format selector collection containing bank formats
        /// </summary>
        public ObservableCollection<string> FormatOptions { get; set; }

        /// <summary>
        /// Gets or sets the selected format from the combo box
        /// </summary>
        private string _selectedFormat;
        public string SelectedFormat
        {
            get
            {
                return _selectedFormat;
            }
            set
            {
                _selectedFormat = value;
                // Raised on every assignment, even when the value has not changed, which also
                // makes the bound validation run again.
                onPropertyChanged("SelectedFormat");
            }
        }

        /// <summary>
        /// Gets or sets the starting row number in the DataGrid
        /// </summary>
        private string _startingRow;
        public string StartingRow
        {
            get
            {
                return _startingRow;
            }
            set
            {
                _startingRow = value;
                onPropertyChanged("StartingRow");
            }
        }

        /// <summary>
        /// Gets or sets the mapping items collection containing SN, Caption, Excel Column, and Component fields
        /// </summary>
        public ObservableCollection<MappingItem> MappingItems { get; set; }

        /// <summary>
        /// Gets or sets the AddFormat command
        /// </summary>
        public ICommand AddFormatCommand { get; set; }

        /// <summary>
        /// Gets or sets the Save command
        /// </summary>
        public ICommand SaveCommand { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the BankFeedMappingViewModel
        /// </summary>
        public BankFeedMappingViewModel()
        {
            initializeTopMenu();
            initializeFormatOptions();
            initializeMappingItems();
            initializeCommands();
            // Runs last so the blank format and the "0" row go through the setters and raise
            // PropertyChanged; the collections and commands it relies on are already built by the
            // calls above.
            initializeDefaults();
        }

        /// <summary>
        /// Initializes the top bar menu with back and settings buttons
        /// </summary>
        private void initializeTopMenu()
        {
            this.TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    // The back arrow is wired to BackCommand; the command parameter supplied by
                    // the top bar decides whether closeForm can find a page or window.
                    TitleText = "Configuration for Importing Bank Statement",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Executes the back command to navigate away and close the form
        /// </summary>
        /// <param name="obj">The command parameter</param>
        private void executeBackCommand(object obj)
        {
            closeForm(obj);
        }

        /// <summary>
        /// Closes the current form by navigating back or closing the window
        /// </summary>
        /// <param name="obj">The object containing navigation context</param>
        private void closeForm(object obj)
        {
            // Only a DependencyObject parameter can lead back to a page or window; any other
            // value, including null, makes the back button do nothing.
            if (obj is DependencyObject dependencyObj)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObj);
                // Going back in the navigation journal takes priority; the window is closed only
                // when there is no navigation service or no earlier page, so a hosted page never
                // closes its whole window.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(dependencyObj);
                // GetWindow returns null when the element is not inside a window, and then nothing
                // is closed.
                window?.Close();
            }
        }
        #endregion

        #region Common Formats Initialization
        /// <summary>
        /// Initializes the format options with preset bank formats
        /// </summary>
        private void initializeFormatOptions()
        {
            // A fixed list; the "nothing chosen" empty value used by the defaults is not one of
            // these entries.
            this.FormatOptions = new ObservableCollection<string>
            {
                "HDFC Bank",
                "ICICI Bank",
                "SBI",
                "Axis Bank",
                "Kotak Mahindra",
                "Yes Bank",
                "PNB",
                "Bank of Baroda"
            };
        }
        #endregion

        #region Mapping Items Initialization
        /// <summary>
        /// Initializes the mapping items collection with 128 empty rows for the DataGrid
        /// </summary>
        private void initializeMappingItems()
        {
            MappingItems = new ObservableCollection<MappingItem>();
            
            // Create 128 empty mapping items with SN from 1 to 128
            for (int i = 1; i <= 128; i++)
            {
                MappingItems.Add(new MappingItem
                {
                    SN = i,
                    Caption = "",
                    ExcelColumn = "",
                    Component = ""
                });
            }
        }
        #endregion

        #region Commands Initialization
        /// <summary>
        /// Initializes all commands for the view model
        /// </summary>
        private void initializeCommands()
        {
            AddFormatCommand = new RelayCommand(executeAddFormat);
            SaveCommand = new RelayCommand(executeSave);
        }
        #endregion

        #region Defaults Initialization
        /// <summary>
        /// Initializes default values for properties
        /// </summary>
        private void initializeDefaults()
        {
            // An empty string, not null, is the "nothing chosen" state; both the Save check and
            // the IDataErrorInfo indexer treat it the same as null or whitespace, so the combo box
            // shows its error from the start.
            SelectedFormat = "";
            // The starting row is kept as text, so nothing here limits it to digits or to a range;
            // "0" is only the initial value shown in the grid.
            StartingRow = "0";
        }
        #endregion

        #region Command Execution
        /// <summary>
        /// Executes the AddFormat command to add a new format
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void executeAddFormat(object obj)
        {
            // Only shows a message; no format is added to FormatOptions.
            MessageBox.Show("Add Format clicked", "Add Format", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Executes the Save command to save the mapping configuration
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private void executeSave(object obj)
        {
            // Saving stops as soon as validation fails; validateMapping has already shown its own
            // warning, so no second message is needed here.
            if (!validateMapping())
            {
                return;
            }

            // The mapped rows (caption, Excel column and component all filled) and the starting row are kept as the
            // bank statement format of that name (made first when it is not there yet), as FrmConfigBankFeed keeps them.
            var service = new Controller.Services.OtherServicesExt();
            short formatType = (short)Controller.Constants.RepIDs.PRID_IMPORT_BANK_STATEMENT_FROM_EXCEL;
            service.SaveImportBankFeedStatementFromExcelFormatName(SelectedFormat, formatType, out _); // refused when it exists
            var fields = new System.Collections.Generic.List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField>();
            foreach (var m in MappingItems)
                if (!string.IsNullOrWhiteSpace(m.Caption) && !string.IsNullOrWhiteSpace(m.ExcelColumn) && !string.IsNullOrWhiteSpace(m.Component))
                    fields.Add(new Controller.Services.OtherServicesExt.ImportBankStatementFormatField
                        { SrNo = m.SN, FldType = 2, FldName = m.Component.Trim(), ExcelColValue = m.ExcelColumn.Trim(), FldCaption = m.Caption.Trim() });
            if (!service.SaveImportBankStatementFromExcelFormatConfig(SelectedFormat, formatType, fields,
                    int.TryParse(StartingRow, out int row) && row > 0 ? row : 1, out string error))
            {
                MessageBox.Show(error, "Save", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBox.Show("Configuration saved successfully!", "Save", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validates the current mapping configuration
        /// </summary>
        /// <returns>True if validation passes, false otherwise</returns>
        private bool validateMapping()
        {
            // Only the format choice is checked; the starting row and the 128 mapping rows are not
            // validated before saving.
            if (string.IsNullOrWhiteSpace(SelectedFormat))
            {
                MessageBox.Show("Please select a format.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the error message for IDataErrorInfo
        /// </summary>
        public string Error
        {
            // Returning null means there is no object-level error; errors are only reported per
            // property through the indexer.
            get { return null; }
        }

        /// <summary>
        /// Gets the validation error for the specified column name
        /// </summary>
        /// <param name="columnName">The name of the column being validated</param>
        /// <returns>Error message if validation fails, null otherwise</returns>
        public string this[string columnName]
        {
            get
            {
                // Matches the property name passed by the binding, so the text must stay equal to
                // "SelectedFormat"; the rule is the same as the one in validateMapping, so the
                // inline error and the Save warning agree.
                if (columnName == "SelectedFormat" && string.IsNullOrWhiteSpace(SelectedFormat))
                    return "Please select a format.";
                
                return null;
            }
        }
        #endregion

        #region Nested Classes

        /// <summary>
        /// Represents a single mapping item row in the DataGrid
        /// </summary>
        public class MappingItem : INotifyPropertyChanged
        {
            #region Property Changed Implementation
            public event PropertyChangedEventHandler PropertyChanged;

            private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
            #endregion

            /// <summary>
            /// Serial number of the mapping item
            /// </summary>
            private int _sn;
            /// <summary>
            /// Serial number displayed in the grid; set once when the 128 rows are created.
            /// </summary>
            public int SN
            {
                get
                {
                    return this._sn;
                }
                set
                {
                    this._sn = value;
                    onPropertyChanged("SN");
                }
            }

            /// <summary>
            /// Caption or column name from the bank statement
            /// </summary>
            private string _caption;
            public string Caption
            {
                get
                {
                    return this._caption;
                }
                set
                {
                    this._caption = value;
                    onPropertyChanged("Caption");
                }
            }

            /// <summary>
            /// Excel column mapping (e.g., A, B, C, etc.)
            /// </summary>
            private string _excelColumn;
            public string ExcelColumn
            {
                get
                {
                    return this._excelColumn;
                }
                set
                {
                    this._excelColumn = value;
                    onPropertyChanged("ExcelColumn");
                }
            }

            /// <summary>
            /// System component for mapping
            /// </summary>
            private string _component;
            public string Component
            {
                get
                {
                    return this._component;
                }
                set
                {
                    this._component = value;
                    onPropertyChanged("Component");
                }
            }
        }

        #endregion
    }
}
