/*
 * Backs a parameter-wise pricing screen. An item name and effective date load a grid of
 * ParamPriceGridItem rows, and a mapping panel pairs target field names with Excel column letters
 * for import. Buttons reach the view model through RelayCommand properties, and cell edits arrive
 * through UpdateGridData, which adds rows as needed. Bound string inputs are checked through
 * IDataErrorInfo: each validated setter stores, notifies and then reruns its rule, and Save reruns
 * every rule before going on. The field lists and the mapped lists trade entries, so each name and
 * column sits on one side at a time.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Presentation.Commands;
using Presentation.Helpers;
using System.IO;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements change notification and IDataErrorInfo side by side, so the string indexer below
    /// is the single source of validation messages.
    /// </summary>
    public class FrmItemParamPriceViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _itemName;
        private string _wefDate;
        private bool _excelImportEnabled;
        private string _selectedFieldInBusy;
        private string _selectedExcelField;
        private string _selectedMappedFieldInBusy;
        private string _selectedMappedExcelField;
        private string _date;
        private string _excelFilePath;
        /// <summary>
        /// Sheet and row bounds are kept as text, so any typed value reaches the indexer and is
        /// rejected there instead of failing a numeric conversion.
        /// </summary>
        private string _sheetNo;
        private string _startingRow;
        private string _endRow;
        /// <summary>
        /// Holds the message from whichever property was validated most recently; Error returns it.
        /// </summary>
        private string _error;

        #region collection
        /// <summary>
        /// Holds one header entry: the screen title, the star, back and settings icons, and the
        /// back command.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Constructor
        /// <summary>
        /// Commands are created before initializeCollections runs. That method assigns SheetNo,
        /// StartingRow and EndRow through their setters, so construction already raises
        /// PropertyChanged and runs validation for them.
        /// </summary>
        public FrmItemParamPriceViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Parameter-Wise Pricing",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            ShowDetailsCommand = new RelayCommand(executeShowDetailsCommand);
            AddRowsCommand = new RelayCommand(executeAddRowsCommand);
            ListCommand = new RelayCommand(executeListCommand);
            ClearGridCommand = new RelayCommand(executeClearGridCommand);
            SaveCommand = new RelayCommand(executeSaveCommand);
            MoveRightCommand = new RelayCommand(executeMoveRightCommand);
            MoveLeftCommand = new RelayCommand(executeMoveLeftCommand);
            BrowseExcelCommand = new RelayCommand(executeBrowseExcelCommand);
            ImportCommand = new RelayCommand(executeImportCommand);

            initializeCollections();
        }
        #endregion

        #region Initialize Collections
        private void initializeCollections()
        {

            ItemNameList = new ObservableCollection<string>();
            ParamPriceGridItems = new ObservableCollection<ParamPriceGridItem>();

            // Seven target field names. Entries move to MappedFieldInBusyList when mapped and come
            // back when unmapped.
            FieldInBusyList = new ObservableCollection<string>
            {
                "ITEM_NAME",
                "PARAM1_NAME",
                "PARAM2_NAME",
                "PARAM3_NAME",
                "PARAM4_NAME",
                "PARAM5_NAME",
                "PARAM_PURCHASE_PRICE_MAIN"
            };

            // Column letters A to G, one per candidate source column.
            ExcelFieldList = new ObservableCollection<string>
            {
                "A", "B", "C", "D", "E", "F", "G"
            };

            // These two lists are parallel: entry i of each forms one mapping, so they are always
            // added to and removed from together.
            MappedFieldInBusyList = new ObservableCollection<string>();
            MappedExcelFieldList = new ObservableCollection<string>();

            // The defaults pass their rules: sheet 1 meets the minimum of 1, and rows 0 meet the
            // minimum of 0, so _error ends construction as null.
            SheetNo = "1";
            StartingRow = "0";
            EndRow = "0";
        }
        #endregion


        #region Properties
        public ObservableCollection<string> ItemNameList { get; set; }
        public ObservableCollection<ParamPriceGridItem> ParamPriceGridItems { get; set; }
        public ObservableCollection<string> FieldInBusyList { get; set; }
        public ObservableCollection<string> ExcelFieldList { get; set; }
        public ObservableCollection<string> MappedFieldInBusyList { get; set; }
        public ObservableCollection<string> MappedExcelFieldList { get; set; }

        /// <summary>
        /// Each validated setter stores the value, notifies, then validates, so _error always
        /// reflects the new value rather than the old one.
        /// </summary>
        public string ItemName
        {
            get => _itemName;
            set { _itemName = value; onPropertyChanged(); validateProperty(nameof(ItemName)); }
        }

        public string WefDate
        {
            get => _wefDate;
            set { _wefDate = value; onPropertyChanged(); validateProperty(nameof(WefDate)); }
        }

        /// <summary>
        /// Read by the ExcelFilePath rule; the path is judged against this flag whenever the path
        /// is set or validateAll runs.
        /// </summary>
        public bool ExcelImportEnabled
        {
            get => _excelImportEnabled;
            set { _excelImportEnabled = value; onPropertyChanged(); }
        }

        public string SelectedFieldInBusy
        {
            get => _selectedFieldInBusy;
            set { _selectedFieldInBusy = value; onPropertyChanged(); }
        }

        public string SelectedExcelField
        {
            get => _selectedExcelField;
            set { _selectedExcelField = value; onPropertyChanged(); }
        }

        public string SelectedMappedFieldInBusy
        {
            get => _selectedMappedFieldInBusy;
            set { _selectedMappedFieldInBusy = value; onPropertyChanged(); }
        }

        public string SelectedMappedExcelField
        {
            get => _selectedMappedExcelField;
            set { _selectedMappedExcelField = value; onPropertyChanged(); }
        }

        public string Date
        {
            get => _date;
            set { _date = value; onPropertyChanged(); validateProperty(nameof(Date)); }
        }

        public string ExcelFilePath
        {
            get => _excelFilePath;
            set { _excelFilePath = value; onPropertyChanged(); validateProperty(nameof(ExcelFilePath)); }
        }

        public string SheetNo
        {
            get => _sheetNo;
            set { _sheetNo = value; onPropertyChanged(); validateProperty(nameof(SheetNo)); }
        }

        public string StartingRow
        {
            get => _startingRow;
            set { _startingRow = value; onPropertyChanged(); validateProperty(nameof(StartingRow)); }
        }

        public string EndRow
        {
            get => _endRow;
            set { _endRow = value; onPropertyChanged(); validateProperty(nameof(EndRow)); }
        }
        #endregion

        #region Commands
        public ICommand ShowDetailsCommand { get; }
        public ICommand AddRowsCommand { get; }
        public ICommand ListCommand { get; }
        public ICommand ClearGridCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand MoveRightCommand { get; }
        public ICommand MoveLeftCommand { get; }
        public ICommand BrowseExcelCommand { get; }
        public ICommand ImportCommand { get; }
        #endregion

        #region Command Implementations
        private void executeBackCommand(object obj)
        {
            
        }

        /// <summary>
        /// Stops with a warning when validateShowDetails fails; otherwise reloads the grid.
        /// </summary>
        private void executeShowDetailsCommand(object obj)
        {
            if (!validateShowDetails())
            {
                MessageBox.Show("Please select an Item Name and W.e.f Date.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            loadParamPriceDetails();
        }

        /// <summary>
        /// Appends five blank rows. SN is read from Count before each Add, so numbering continues:
        /// a grid of 8 rows gains rows numbered 9 to 13.
        /// </summary>
        private void executeAddRowsCommand(object obj)
        {
            for (int i = 0; i < 5; i++)
            {
                ParamPriceGridItems.Add(new ParamPriceGridItem { SN = ParamPriceGridItems.Count + 1 });
            }
        }

        private void executeListCommand(object obj)
        {
        }

        /// <summary>
        /// Clearing first and then adding the default rows restarts numbering at 1 and leaves
        /// exactly eight rows.
        /// </summary>
        private void executeClearGridCommand(object obj)
        {
            ParamPriceGridItems.Clear();
            initializeDefaultRows();
        }

        /// <summary>
        /// Runs every rule through validateAll, not just the last one recorded in _error, before
        /// saving.
        /// </summary>
        private void executeSaveCommand(object obj)
        {
            if (!validateAll())
            {
                MessageBox.Show("Please correct the validation errors.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            saveParamPriceDetails();
        }

        /// <summary>
        /// Needs a selection on both sides. The pair is appended to the mapped lists at the same
        /// index, and both values leave their source lists so neither can be mapped twice. Clearing
        /// the selections afterwards means another click does nothing until new choices are made.
        /// </summary>
        private void executeMoveRightCommand(object obj)
        {
            if (!string.IsNullOrEmpty(SelectedFieldInBusy) && !string.IsNullOrEmpty(SelectedExcelField))
            {
                MappedFieldInBusyList.Add(SelectedFieldInBusy);
                MappedExcelFieldList.Add(SelectedExcelField);
                FieldInBusyList.Remove(SelectedFieldInBusy);
                ExcelFieldList.Remove(SelectedExcelField);
                SelectedFieldInBusy = null;
                SelectedExcelField = null;
            }
        }

        /// <summary>
        /// The position comes from the selected field name. The Excel column returned is the one
        /// stored at that index; SelectedMappedExcelField only has to be non-empty. Example: mapped
        /// fields ITEM_NAME, PARAM1_NAME with columns C, A; selecting PARAM1_NAME finds index 1 and
        /// sends A back. Returned entries go to the end of the source lists, not their earlier
        /// positions.
        /// </summary>
        private void executeMoveLeftCommand(object obj)
        {
            if (!string.IsNullOrEmpty(SelectedMappedFieldInBusy) && !string.IsNullOrEmpty(SelectedMappedExcelField))
            {
                int index = MappedFieldInBusyList.IndexOf(SelectedMappedFieldInBusy);
                // An index of -1 means the name is no longer in the mapped list; the upper check
                // keeps the read of MappedExcelFieldList in range.
                if (index >= 0 && index < MappedExcelFieldList.Count)
                {
                    FieldInBusyList.Add(SelectedMappedFieldInBusy);
                    ExcelFieldList.Add(MappedExcelFieldList[index]);
                    MappedFieldInBusyList.RemoveAt(index);
                    MappedExcelFieldList.RemoveAt(index);
                    SelectedMappedFieldInBusy = null;
                    SelectedMappedExcelField = null;
                }
            }
        }

        /// <summary>
        /// Uses the Win32 open-file dialog, filtered to .xls and .xlsx with an all-files fallback.
        /// </summary>
        private void executeBrowseExcelCommand(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx|All Files (*.*)|*.*",
                Title = "Select Excel File"
            };

            // ShowDialog returns a nullable bool, so only an explicit OK updates the path;
            // cancelling keeps the previous one. Assigning through the property also triggers its
            // validation.
            if (dialog.ShowDialog() == true)
            {
                ExcelFilePath = dialog.FileName;
            }
        }

        /// <summary>
        /// Checks the path and the mappings directly rather than through the indexer, so these
        /// checks apply whether or not ExcelImportEnabled is set.
        /// </summary>
        private void executeImportCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                MessageBox.Show("Please select an Excel file.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // At least one mapped pair is required; the parallel lists share a count, so checking
            // one is enough.
            if (MappedFieldInBusyList.Count == 0)
            {
                MessageBox.Show("Please map at least one field.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            importFromExcel();
        }
        #endregion

        #region Business Methods
        private void loadParamPriceDetails()
        {
            // Resets the grid to eight blank numbered rows before the message is shown.
            ParamPriceGridItems.Clear();
            initializeDefaultRows();
            MessageBox.Show("Details loaded successfully!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// row is zero-based and col runs 1 to 14. Rows are added first, so the target always
        /// exists for row 0 or more. Example: an empty grid with row 2 gets three rows numbered 1
        /// to 3, then column 6 of the third row is set. A negative row adds nothing and the indexer
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateGridData(int row, int col, string value)
        {
            // SN is Count + 1 at each step, matching the numbering used by the add and default-row
            // paths.
            while (ParamPriceGridItems.Count <= row)
            {
                ParamPriceGridItems.Add(new ParamPriceGridItem { SN = ParamPriceGridItems.Count + 1 });
            }

            var item = ParamPriceGridItems[row];

            // Columns 1 to 5 are text parameters and 6 to 14 are decimal prices, discounts and
            // markups. Any other column leaves the row unchanged, though rows may already have
            // been added.
            switch (col)
            {
                case 1: item.Parameter1 = value; break;
                case 2: item.Parameter2 = value; break;
                case 3: item.Parameter3 = value; break;
                case 4: item.Parameter4 = value; break;
                case 5: item.Parameter5 = value; break;
                case 6:
                    // decimal.TryParse uses the current culture. Text that does not parse, such as
                    // "abc", leaves the previous value in place without any message.
                    if (decimal.TryParse(value, out decimal p1)) item.PurchasePriceMainUnit = p1;
                    break;
                case 7:
                    if (decimal.TryParse(value, out decimal s1)) item.SalePriceMainUnit = s1;
                    break;
                case 8:
                    if (decimal.TryParse(value, out decimal p2)) item.PurchasePriceAltUnit = p2;
                    break;
                case 9:
                    if (decimal.TryParse(value, out decimal s2)) item.SalePriceAltUnit = s2;
                    break;
                case 10:
                    if (decimal.TryParse(value, out decimal mrp)) item.MRP = mrp;
                    break;
                case 11:
                    if (decimal.TryParse(value, out decimal pd)) item.PurchaseDiscount = pd;
                    break;
                case 12:
                    if (decimal.TryParse(value, out decimal sd)) item.SaleDiscount = sd;
                    break;
                case 13:
                    if (decimal.TryParse(value, out decimal pm)) item.PurchaseMarkup = pm;
                    break;
                case 14:
                    if (decimal.TryParse(value, out decimal sm)) item.SaleMarkup = sm;
                    break;
            }
        }

        /// <summary>
        /// Appends rows numbered 1 to 8 without clearing, so callers clear the collection first to
        /// avoid duplicate numbers.
        /// </summary>
        private void initializeDefaultRows()
        {
            for (int i = 1; i <= 8; i++)
            {
                ParamPriceGridItems.Add(new ParamPriceGridItem { SN = i });
            }
        }

        private void saveParamPriceDetails()
        {
            MessageBox.Show("Parameter price details saved successfully!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void importFromExcel()
        {
            MessageBox.Show("Data imported successfully!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Passes when ItemName contains non-whitespace text.
        /// </summary>
        private bool validateShowDetails()
        {
            return !string.IsNullOrWhiteSpace(ItemName);
        }
        #endregion

        #region Validation (IDataErrorInfo)
        public string Error => _error;

        /// <summary>
        /// Returns null when the value is valid and for any property name with no rule, which
        /// IDataErrorInfo treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(ItemName):
                        if (string.IsNullOrWhiteSpace(ItemName))
                            result = "Item Name is required.";
                        break;

                    // A blank date is allowed; only non-empty text must match the day-month-year
                    // format.
                    case nameof(WefDate):
                        if (!string.IsNullOrWhiteSpace(WefDate) && !isValidDate(WefDate))
                            result = "W.e.f Date must be in DD-MM-YYYY format.";
                        break;

                    case nameof(Date):
                        if (!string.IsNullOrWhiteSpace(Date) && !isValidDate(Date))
                            result = "Date must be in DD-MM-YYYY format.";
                        break;

                    // The path is required only while ExcelImportEnabled is true.
                    case nameof(ExcelFilePath):
                        if (ExcelImportEnabled && string.IsNullOrWhiteSpace(ExcelFilePath))
                            result = "Excel File Path is required when Excel Import is enabled.";
                        break;

                    // Blank passes, "0", negative numbers and non-numeric text fail; a value such
                    // as "3" passes.
                    case nameof(SheetNo):
                        if (!string.IsNullOrWhiteSpace(SheetNo) && (!int.TryParse(SheetNo, out int sheet) || sheet < 1))
                            result = "Sheet No. must be a positive number.";
                        break;

                    // Zero is accepted for both row bounds, so the default "0" is valid.
                    case nameof(StartingRow):
                        if (!string.IsNullOrWhiteSpace(StartingRow) && (!int.TryParse(StartingRow, out int startRow) || startRow < 0))
                            result = "Starting Row must be a non-negative number.";
                        break;

                    case nameof(EndRow):
                        if (!string.IsNullOrWhiteSpace(EndRow) && (!int.TryParse(EndRow, out int endRow) || endRow < 0))
                            result = "End Row must be a non-negative number.";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Stores the current property's message in _error, replacing any earlier one, so Error
        /// describes one property at a time.
        /// </summary>
        private void validateProperty(string propertyName)
        {
            var error = this[propertyName];
            _error = error;
        }

        /// <summary>
        /// Checks all seven rules with no early exit and reads each fresh from the indexer, so the
        /// result does not depend on which property was set last.
        /// </summary>
        private bool validateAll()
        {
            bool isValid = true;

            if (!string.IsNullOrEmpty(this[nameof(ItemName)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(WefDate)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(Date)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(ExcelFilePath)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(SheetNo)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(StartingRow)]))
                isValid = false;

            if (!string.IsNullOrEmpty(this[nameof(EndRow)]))
                isValid = false;

            return isValid;
        }

        /// <summary>
        /// Blank input counts as valid here as well. Otherwise it requires an exact day-month-year
        /// match with hyphens under the invariant culture, so the user's regional settings do not
        /// change what is accepted.
        /// </summary>
        private bool isValidDate(string dateStr)
        {
            if (string.IsNullOrWhiteSpace(dateStr))
                return true;

            return DateTime.TryParseExact(dateStr, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out _);
        }
        #endregion
    }

    #region Helper Class
    /// <summary>
    /// One grid row. Each setter raises PropertyChanged, even when the value has not changed, so
    /// edits made through UpdateGridData reach the bound grid. Decimal fields start at 0.
    /// </summary>
    public class ParamPriceGridItem : INotifyPropertyChanged
    {
        private int _sn;
        private string _parameter1;
        private string _parameter2;
        private string _parameter3;
        private string _parameter4;
        private string _parameter5;
        private decimal _purchasePriceMainUnit;
        private decimal _salePriceMainUnit;
        private decimal _purchasePriceAltUnit;
        private decimal _salePriceAltUnit;
        private decimal _mrp;
        private decimal _purchaseDiscount;
        private decimal _saleDiscount;
        private decimal _purchaseMarkup;
        private decimal _saleMarkup;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Row number shown in the grid, assigned by the view model when the row is created.
        /// </summary>
        public int SN { get => _sn; set { _sn = value; onPropertyChanged(); } }
        public string Parameter1 { get => _parameter1; set { _parameter1 = value; onPropertyChanged(); } }
        public string Parameter2 { get => _parameter2; set { _parameter2 = value; onPropertyChanged(); } }
        public string Parameter3 { get => _parameter3; set { _parameter3 = value; onPropertyChanged(); } }
        public string Parameter4 { get => _parameter4; set { _parameter4 = value; onPropertyChanged(); } }
        public string Parameter5 { get => _parameter5; set { _parameter5 = value; onPropertyChanged(); } }
        public decimal PurchasePriceMainUnit { get => _purchasePriceMainUnit; set { _purchasePriceMainUnit = value; onPropertyChanged(); } }
        public decimal SalePriceMainUnit { get => _salePriceMainUnit; set { _salePriceMainUnit = value; onPropertyChanged(); } }
        public decimal PurchasePriceAltUnit { get => _purchasePriceAltUnit; set { _purchasePriceAltUnit = value; onPropertyChanged(); } }
        public decimal SalePriceAltUnit { get => _salePriceAltUnit; set { _salePriceAltUnit = value; onPropertyChanged(); } }
        public decimal MRP { get => _mrp; set { _mrp = value; onPropertyChanged(); } }
        public decimal PurchaseDiscount { get => _purchaseDiscount; set { _purchaseDiscount = value; onPropertyChanged(); } }
        public decimal SaleDiscount { get => _saleDiscount; set { _saleDiscount = value; onPropertyChanged(); } }
        public decimal PurchaseMarkup { get => _purchaseMarkup; set { _purchaseMarkup = value; onPropertyChanged(); } }
        public decimal SaleMarkup { get => _saleMarkup; set { _saleMarkup = value; onPropertyChanged(); } }
    }
    #endregion
}
