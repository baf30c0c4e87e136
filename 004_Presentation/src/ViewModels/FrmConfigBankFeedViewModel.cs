/*
 * Backs a WPF screen for configuring how columns of an Excel bank statement map onto named import
 * components, with each mapping saved under a named format. On construction it fills four lists:
 * the saved format names and the spreadsheet column letters, both from the shared
 * `OtherServicesExt` service, the allowed component names from a fixed set plus a COM object, and
 * a fixed grid of empty rows. Add and rename share one overlay; its OK command reads
 * `_addFormatMode` to decide which path to run. Save checks the grid, writes the rows through the
 * service and then raises `RequestClose`. Results go out to the view through `FormatAdded`,
 * `FormatReset` and property notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmConfigBankFeedViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields
        /// <summary>
        /// One service instance serves every format lookup, create, rename, delete, load and save.
        /// It must exist before `initializeBankFormatList` runs in the constructor.
        /// </summary>
        private readonly OtherServicesExt _otherServicesExt;
        /// <summary>
        /// Backing field for `ShowAddFormatOverlay`. The add, rename and cancel commands and the OK
        /// handler all set it.
        /// </summary>
        private bool _showAddFormatOverlay;
        #endregion Fields

        #region Constructor
        public FrmConfigBankFeedViewModel()
        {
            // Created first because `initializeBankFormatList` calls into it on the next lines.
            _otherServicesExt = new Controller.Services.OtherServicesExt();

            initializeTopMenu();
            initializeBankFormatList();
            initializeExcelColumnList();
            initializeComponentNameList();
            initializeRows();

            SaveCommand = new RelayCommand(save, canSave);
            AddCommand = new RelayCommand(add, canAdd);
            // Delete and rename are enabled only while a format name is selected. Their execute
            // methods still trim the name and return early if it is blank.
            DeleteCommand = new RelayCommand(_ => deleteFormat(), _ => !string.IsNullOrWhiteSpace(SelectFormat));
            RenameCommand = new RelayCommand(_ => renameFormat(), _ => !string.IsNullOrWhiteSpace(SelectFormat));
            AddFormatOkCommand = new RelayCommand(addFormatOkExecute);
            // Cancel only hides the overlay. `_addFormatMode` and `NewFormatName` keep their
            // values until the next add or rename resets them.
            AddFormatCancelCommand = new RelayCommand(_ => ShowAddFormatOverlay = false);
        }

        #endregion Constructor

        #region Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<BankFeedRowViewModel> Rows { get; set; }
        /// <summary>
        /// `initializeBankFormatList` replaces this collection rather than editing it, and the
        /// auto-property does not notify. Callers that need the view to refresh must raise the
        /// change themselves, as delete and rename do.
        /// </summary>
        public ObservableCollection<string> BankFormatList { get; set; }
        /// <summary>
        /// Holds 256 column letters, "A" through "IV", built once in `initializeExcelColumnList`.
        /// </summary>
        public ObservableCollection<string> ExcelColumnList { get; set; }
        public ObservableCollection<string> ComponentNameList { get; set; }
        /// <summary>
        /// Holds whatever message the last format-name load returned, whether it succeeded or
        /// failed.
        /// </summary>
        public string BankFormatLoadError { get; private set; }
        /// <summary>
        /// Receives the format name and a flag. On create the flag is the user's answer to the
        /// default-components prompt; on rename it is always false.
        /// </summary>
        public event Action<string, bool>? FormatAdded;

        public ICommand SaveCommand { get; }
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand RenameCommand { get; }
        public ICommand AddFormatOkCommand { get; }
        public ICommand AddFormatCancelCommand { get; }

        private string _newFormatName = "";
        /// <summary>
        /// Shown only until `add` or `renameFormat` first sets a title; each of those sets its own
        /// text.
        /// </summary>
        private string _addFormatTitle = "Add Format !";
        /// <summary>
        /// Either "add" or "modify". `addFormatOkExecute` compares it case-insensitively to choose
        /// between create and rename.
        /// </summary>
        private string _addFormatMode = "add";
        /// <summary>
        /// Holds the name being renamed, captured when the rename overlay opens, so the OK handler
        /// still has it if `SelectFormat` changes meanwhile.
        /// </summary>
        private string _renameOldFormatName = "";

        public bool ShowAddFormatOverlay
        {
            get{ return _showAddFormatOverlay; } 
            set{ _showAddFormatOverlay = value;  onPropertyChanged();}
        }
        public string NewFormatName
        {
            get { return _newFormatName; } 
            set { _newFormatName = value; onPropertyChanged(); }
        }
        public string AddFormatTitle
        {
            get { return _addFormatTitle; } 
            set { _addFormatTitle = value; onPropertyChanged(); }
        }
        public event Action? RequestClose;
        public event Action? FormatReset;
        #endregion Properties

        #region Methods
        /// <summary>
        /// Handles the top bar's back button. Given the clicked element, it goes back through the
        /// WPF navigation service when a back entry exists; otherwise it closes the window that
        /// hosts the element. A parameter that is not a `DependencyObject` does nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject dependencyObject)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);

                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    // Return here so that a page which navigated back does not also close its host
                    // window.
                    return;
                }
                var window = Window.GetWindow(dependencyObject);
                if (window != null)
                {
                    window.Close();
                }
            }
        }
        /// <summary>
        /// Builds the single top-bar entry with its title, icons and the back command.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Configure Bank Feed",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        /// <summary>
        /// Reloads the saved format names. If the service call fails, the list is left empty rather
        /// than null, so bindings always have a collection.
        /// </summary>
        private void initializeBankFormatList()
        {
            List<string> formatNameList;
            string errorMessage;
            if (_otherServicesExt.GetImportBankStatementFromExcelFormatNamesList(out formatNameList, out errorMessage))
                BankFormatList = new ObservableCollection<string>(formatNameList);
            else
                BankFormatList = new ObservableCollection<string>();
            BankFormatLoadError = errorMessage;
        }
        /// <summary>
        /// Reads a saved format into grid rows plus a starting row. It returns false with a message
        /// if the name is blank or the service cannot load the format. When the service fails
        /// without a message, it builds one that names the format.
        /// </summary>
        public bool TryLoadFormatConfiguration(string formatName, out int startingRow, out List<BankFeedRowViewModel> formatRows, out string errorMessage)
        {
            startingRow = 1;
            formatRows = new List<BankFeedRowViewModel>();
            errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(formatName))
            {
                errorMessage = "Format can not be blank.";
                return false;
            }

            List<OtherServicesExt.ImportBankStatementFormatField> fields;
            int startingRowVal;
            string loadError;
            // Trims the name before the lookup and passes 259, the same constant used by every
            // other service call here.
            if (!_otherServicesExt.LoadImportBankStatementFromExcelFormatConfig(formatName.Trim(), 259, out fields, out startingRowVal, out loadError))
            {
                errorMessage = string.IsNullOrWhiteSpace(loadError) ? $"Unable to load format '{formatName}'." : loadError;
                return false;
            }

            // Values of zero or less fall back to 1. For example, a stored 0 becomes row 1.
            startingRow = startingRowVal > 0 ? startingRowVal : 1;
            foreach (var field in fields)
            {
                var caption = field.FldCaption?.Trim() ?? string.Empty;
                var excelCol = field.ExcelColValue?.Trim() ?? string.Empty;
                var componentName = field.FldName?.Trim() ?? string.Empty;
                // Only rows where all three values are blank are dropped. A row with just a
                // caption is kept and shows up in the grid.
                if (string.IsNullOrWhiteSpace(caption) && string.IsNullOrWhiteSpace(excelCol) && string.IsNullOrWhiteSpace(componentName))
                    continue;

                formatRows.Add(new BankFeedRowViewModel
                {
                    SN = formatRows.Count + 1,
                    Caption = caption,
                    ExcelCol = excelCol,
                    ComponentName = componentName
                });
            }

            return true;
        }

        /// <summary>
        /// Converts each index 0..255 into a base-26 letter name, where every digit after the first
        /// is shifted by one.
        /// </summary>
        private void initializeExcelColumnList()
        {
            ExcelColumnList = new ObservableCollection<string>();
            for (int i = 0; i < 256; i++)
            {
                int dividend = i;
                string columnName = string.Empty;
                do
                {
                    columnName = ((char)('A' + dividend % 26)) + columnName;
                    // Subtracting 1 after dividing is what makes "AA" follow "Z". Trace for 26:
                    // 26%26=0 gives "A" and the dividend becomes 0; then 0 gives "A" again, making
                    // "AA", and the dividend becomes -1, which ends the loop. Index 255 gives "V"
                    // and then "I", so the result is "IV".
                    dividend = (dividend / 26) - 1;
                }
                while (dividend >= 0);
                ExcelColumnList.Add(columnName);
            }
        }
        /// <summary>
        /// Builds the component names that the grid may use. A case-insensitive set starts with a
        /// fixed list, and names from the COM object are merged in. Duplicates differing only in
        /// case collapse to the first spelling added.
        /// </summary>
        private void initializeComponentNameList()
        {
            var componentNameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var commonComponents = new[]
            {
                "VCH_DATE",
                "VCH_NO",
                "SHORT_NARRATION",
                "CLEAR_DATE",
                "WITHDRAWAL",
                "DEPOSIT",
                "ACC_INST_TYPE",
                "ACC_INST_NO",
                "AMOUNT",
                "AMOUNT_TYPE",
                "AMOUNT_CR",
                "AMOUNT_DR",
                "PARTICULARS"
            };
            foreach (var component in commonComponents)
                componentNameSet.Add(component);

            // Starts as null so that `releaseCom` in `finally` gets a known value even if
            // `initCom` throws.
            object importBankStatementObj = null;
            try
            {
                if (Controller.BusyObjects.BusyObj.initCom(ref importBankStatementObj, "BM2L.CPRScripts"))
                {
                    int companyId = 259;

                    try
                    {
                        // First tries a method that returns a single semicolon-separated string.
                        // Empty entries and whitespace around each name are dropped.
                        string hdrPRFldNames = (string)((dynamic)importBankStatementObj).GetPRFieldNamesForImport(companyId, 2);
                        if (!string.IsNullOrEmpty(hdrPRFldNames))
                        {
                            foreach (var item in hdrPRFldNames.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                var componentName = item.Trim();
                                if (!string.IsNullOrEmpty(componentName))
                                    componentNameSet.Add(componentName);
                            }
                        }
                    }
                    catch
                    {
                        try
                        {
                            object hdrPRFieldsObj = ((dynamic)importBankStatementObj).GenPRFieldsArr(companyId, 2);
                            int hdrPRFldCount = 1;
                            // The collection is read with 1-based indexes, from 1 up to and
                            // including `Count`.
                            while (hdrPRFldCount <= (int)((dynamic)hdrPRFieldsObj).Count)
                            {
                                object hdrPRFieldsInRecObj = ((dynamic)hdrPRFieldsObj).Item(hdrPRFldCount);
                                string componentName = (string)((dynamic)hdrPRFieldsInRecObj).Name;
                                bool usedForImport = true;

                                // If a field has no readable `UsedForImport`, it is treated as
                                // usable (the flag stays true), so it is still added when it has a
                                // name.
                                try
                                {
                                    usedForImport = (bool)((dynamic)hdrPRFieldsInRecObj).UsedForImport;
                                }
                                catch
                                {
                                }

                                if (usedForImport && !string.IsNullOrEmpty(componentName))
                                    componentNameSet.Add(componentName);

                                hdrPRFldCount++;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not creation or the calls succeeded, so the COM reference is
                // released once the names have been read.
                Controller.BusyObjects.BusyObj.releaseCom(ref importBankStatementObj);
            }

            // The order follows the set's enumeration, not alphabetical order.
            ComponentNameList = new ObservableCollection<string>(componentNameSet);
        }

        /// <summary>
        /// Creates exactly `MAX_ROW_INGRID` empty rows, numbered 1 to 30, and listens to each one
        /// for edits.
        /// </summary>
        private void initializeRows()
        {
            Rows = new ObservableCollection<BankFeedRowViewModel>();
            for (int i = 1; i <= MAX_ROW_INGRID; i++)
            {
                var row = new BankFeedRowViewModel
                {
                    SN = i,
                    Caption = string.Empty,
                    ExcelCol = string.Empty,
                    ComponentName = string.Empty
                };
                row.PropertyChanged += onRowPropertyChanged;
                Rows.Add(row);
            }
        }
        /// <summary>
        /// Any edit in any row is reported as a change to `Rows`. This makes bindings on the whole
        /// grid re-evaluate, although the collection itself did not change.
        /// </summary>
        private void onRowPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            onPropertyChanged(nameof(Rows));
        }

        private bool canAdd(object? parameter) => true;
        /// <summary>
        /// Switches the shared overlay into create mode and pre-fills it with the current
        /// selection, or with an empty string when nothing is selected.
        /// </summary>
        private void add(object? parameter)
        {
            _addFormatMode = "add";
            _renameOldFormatName = "";
            AddFormatTitle = "Add Format";
            NewFormatName = SelectFormat ?? string.Empty;
            ShowAddFormatOverlay = true;
        }

        /// <summary>
        /// Creates a new format after the overlay is confirmed. It stops with a warning if the
        /// existence check fails or the name is taken. Otherwise it saves the name, reloads the
        /// list, selects the new format and asks whether to show default components; the answer is
        /// passed on through `FormatAdded`.
        /// </summary>
        private void addFormatExecuteConfirmed(string formatName)
        {
            // A false return means the check itself failed. `exists` is only consulted after the
            // check succeeds.
            if (!_otherServicesExt.IsImportBankStatementFromExcelFormatExists(formatName, out bool exists, out string message))
            {
                PopupService.Instance.ShowWarning("Can't Create !", $"Unable to create format. {message}");
                return;
            }
            if (exists)
            {
                PopupService.Instance.ShowWarning("Can't Create !", $"Format already exist.");
                return;
            }

            if (!_otherServicesExt.SaveImportBankFeedStatementFromExcelFormatName(formatName, 259, out message))
            {
                PopupService.Instance.ShowWarning("Can't Create !", $"Unable to create format. {message}");
                return;
            }

            initializeBankFormatList();
            SelectFormat = formatName;
            PopupService.Instance.ShowSuccess("Format Created !", $"Format has been created sucessfully.");

            bool askForLoadDefaultComponent = PopupService.Instance.AskYesNo($"Show default components for this Format  ?", "Default Components !");

            FormatAdded?.Invoke(formatName, askForLoadDefaultComponent);
        }

        private void addFormatOkExecute(object? parameter)
        {
            // Null becomes an empty string and is trimmed, so a name of only spaces is rejected
            // below.
            var requestedFormat = (NewFormatName ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(requestedFormat))
            {
                PopupService.Instance.ShowWarning("Validation", "Format name can not be blank.");
                return;
            }

            // The overlay closes before any service work, so it stays closed even when create or
            // rename fails with a warning.
            ShowAddFormatOverlay = false;
            if (string.Equals(_addFormatMode, "modify", StringComparison.OrdinalIgnoreCase))
            {
                renameFormatConfirmed(_renameOldFormatName, requestedFormat);
                return;
            }

            addFormatExecuteConfirmed(requestedFormat);
        }

        private bool canSave(object? parameter) => true;
        /// <summary>
        /// Saves in three steps, each stopping the save: the two required components must be
        /// present, every row must be valid, and then the service must save. Errors from
        /// `saveConfiguration` are caught and shown, and the window is asked to close only after a
        /// successful save.
        /// </summary>
        private void save(object? parameter)
        {
            if (!checkMandatoryFieldExist())
            {
                PopupService.Instance.ShowWarning("Cant' Save !", $"Format will not save without the field of \"VCH_DATE\" and \"SHORT_NARRATION\".");
                return;
            }

            if (!validateAllRows())
                return;

            try
            {
                saveConfiguration();
                RequestClose?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Failed to save configuration: {ex.Message}");
            }
        }
        /// <summary>
        /// Looks at the component name of every grid row, captioned or not, and returns true as
        /// soon as both required names have been seen. The match ignores case and surrounding
        /// spaces.
        /// </summary>
        private bool checkMandatoryFieldExist()
        {
            bool hasVchDate = false;
            bool hasShortNarration = false;

            for (int i = 0; i < Rows.Count; i++)
            {
                var componentName = (Rows[i].ComponentName ?? string.Empty).Trim();
                if (string.Equals(componentName, "VCH_DATE", StringComparison.OrdinalIgnoreCase))
                    hasVchDate = true;

                if (string.Equals(componentName, "SHORT_NARRATION", StringComparison.OrdinalIgnoreCase))
                    hasShortNarration = true;

                if (hasVchDate && hasShortNarration)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Stops at the first invalid row and shows a message naming its SN. A row with a caption
        /// needs an Excel column and a component name; that name must be in `ComponentNameList`
        /// (when the list has any entries) and must not repeat. A row without a caption must be
        /// fully blank.
        /// </summary>
        private bool validateAllRows()
        {
            var componentNameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Falls back to an empty array when the list is null. In that case the membership
            // check below is skipped because the set has no entries.
            var componentNameArray = new HashSet<string>((IEnumerable<string>)ComponentNameList ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            bool amountFldExist = false;
            bool amountTypeExist = false;

            for (int i = 0; i < Rows.Count; i++)
            {
                var row = Rows[i];
                int excelRowNo = row.SN;
                var caption = (row.Caption ?? string.Empty).Trim();
                var excelFld = (row.ExcelCol ?? string.Empty).Trim();
                var componentName = (row.ComponentName ?? string.Empty).Trim();

                if (caption.Length > 0)
                {
                    if (string.IsNullOrEmpty(excelFld))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Excel column value at row no.-'{excelRowNo}' can not be blank.", "Invalid Data !!");
                        return false;
                    }

                    if (componentName.Length == 0)
                    {
                        PopupService.Instance.FieldInvalidMsg($"Component name at row no.-'{excelRowNo}' can not be blank.", "Invalid Data !!");
                        return false;
                    }

                    if (componentNameArray.Count > 0 && !componentNameArray.Contains(componentName))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Invalid component name at row no.-'{excelRowNo}'.", "Invalid Data !!");
                        return false;
                    }

                    // Duplicates are compared case-insensitively and only among captioned rows.
                    // For example, "Amount" on row 5 after "AMOUNT" on row 2 fails at row 5.
                    if (componentNameSet.Contains(componentName))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Duplicate entries at row no.-'{excelRowNo}'.", "Invalid Data !!");
                        return false;
                    }
                    componentNameSet.Add(componentName);


                    if (string.Equals(componentName, "AMOUNT", StringComparison.OrdinalIgnoreCase))
                        amountFldExist = true;
                    if (string.Equals(componentName, "AMOUNT_TYPE", StringComparison.OrdinalIgnoreCase))
                        amountTypeExist = true;

                    // Runs only when an AMOUNT row appears before any AMOUNT_TYPE row. It then
                    // searches every row, including later ones and rows without captions, so
                    // AMOUNT on row 2 with AMOUNT_TYPE on row 7 still passes.
                    if (amountFldExist && !amountTypeExist && string.Equals(componentName, "AMOUNT", StringComparison.OrdinalIgnoreCase))
                    {
                        bool hasAmountType = Rows.Any(r => string.Equals((r.ComponentName ?? string.Empty).Trim(), "AMOUNT_TYPE", StringComparison.OrdinalIgnoreCase));
                        if (!hasAmountType)
                        {
                            PopupService.Instance.FieldInvalidMsg($"Amount Type field is mandatory with Amount field.", "Invalid Data !!");
                            return false;
                        }
                    }
                }
                else if (excelFld.Length > 0 || componentName.Length > 0)
                {
                    PopupService.Instance.FieldInvalidMsg($"Caption at row no.-'{excelRowNo}' can not be blank.", "Invalid Data !!");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the selected format after a yes/no prompt, then resets the screen. It reloads
        /// the names, clears the selection, sets the starting row back to "1" and raises
        /// `FormatReset` so the view can clear its grid.
        /// </summary>
        private void deleteFormat()
        {
            string format = (SelectFormat ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(format))
                return;

            if (!PopupService.Instance.AskYesNo("Do you want to delete the format ?", "Delete Format !"))
                return;

            if (!_otherServicesExt.DeleteImportBankStatementFromExcelFormat(format, 259, out string errorMessage))
            {
                PopupService.Instance.ShowWarning("Can't Delete !", $"Unable to delete format. {errorMessage}");
                return;
            }

            PopupService.Instance.ShowSuccess("Deleted Format !", "Format has been deleted successfully.");

            initializeBankFormatList();
            // Needed because `initializeBankFormatList` swaps in a new collection without
            // notifying.
            onPropertyChanged(nameof(BankFormatList));
            SelectFormat = string.Empty;
            StartingRow = "1";
            FormatReset?.Invoke();
        }

        /// <summary>
        /// Puts the shared overlay into modify mode. It remembers the current name as the old name
        /// and pre-fills it as the new one.
        /// </summary>
        private void renameFormat()
        {
            string currentFormat = (SelectFormat ?? string.Empty).Trim();

            if (string.IsNullOrEmpty(currentFormat))
                return;

            _addFormatMode = "modify";
            _renameOldFormatName = currentFormat;
            AddFormatTitle = "Modify Format !";
            NewFormatName = currentFormat;
            ShowAddFormatOverlay = true;
        }

        /// <summary>
        /// Renames a format through the service. Blank names return silently, and so do names equal
        /// to the old one ignoring case, so a change in letter case alone is not saved. The new
        /// name must not already exist.
        /// </summary>
        private void renameFormatConfirmed(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(oldName)) return;
            if (string.IsNullOrEmpty(newName)) return;

            if(string.Equals(newName, oldName, StringComparison.OrdinalIgnoreCase))
                  return;

            if (!_otherServicesExt.IsImportBankStatementFromExcelFormatExists(newName, out bool exists, out string message))
            {
                PopupService.Instance.ShowWarning("Can't Modify !", $"Unable to modify format. {message}");
                return;
            }
            if (exists)
            {
                PopupService.Instance.ShowWarning("Can't Modify !", $"Format already exist.");
                return;
            }

            if (!_otherServicesExt.UpdateImportBankStatementFromExcelFormat(newName, oldName, 259, out message))
            {
                PopupService.Instance.ShowWarning("Can't Modify !", $"Unable to modify format. {message}");
                return;
            }

            PopupService.Instance.ShowSuccess("Format Modified !", $"Format has been modified successfully.");
            initializeBankFormatList();
            onPropertyChanged(nameof(BankFormatList));
            SelectFormat = newName;

            // Reuses `FormatAdded` with false, so the listener reloads the renamed format without
            // the default-components prompt.
            FormatAdded?.Invoke(newName, false);
        }

        /// <summary>
        /// Writes the grid and the starting row to the service under the selected format. Failures
        /// are thrown as `InvalidOperationException` for `save` to show.
        /// </summary>
        private void saveConfiguration()
        {
            string format = (SelectFormat ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(format))
                throw new InvalidOperationException("Format can not be blank.");

            int startingRow = 1;
            // A blank, non-numeric or non-positive starting row is saved as 1. For example, "abc"
            // or "0" becomes 1, and " 3 " becomes 3.
            if (!string.IsNullOrWhiteSpace(StartingRow) && int.TryParse(StartingRow.Trim(), out var parsedRow) && parsedRow > 0)
                startingRow = parsedRow;

            var fields = new List<OtherServicesExt.ImportBankStatementFormatField>();
            for (int i = 0; i < Rows.Count; i++)
            {
                var caption = Rows[i].Caption?.Trim() ?? string.Empty;
                var excelCol = Rows[i].ExcelCol?.Trim() ?? string.Empty;
                var componentName = Rows[i].ComponentName?.Trim() ?? string.Empty;
                // Unlike loading, this skips any row with a blank field. Rows that pass
                // `validateAllRows` are either complete or entirely blank, so only blank rows are
                // skipped here.
                if (string.IsNullOrWhiteSpace(caption) || string.IsNullOrWhiteSpace(excelCol) || string.IsNullOrWhiteSpace(componentName))
                    continue;

                fields.Add(new OtherServicesExt.ImportBankStatementFormatField
                {
                    SrNo = i + 1,
                    FldType = 2,
                    FldName = componentName,
                    ExcelColValue = excelCol,
                    FldCaption = caption
                });
            }

            if (!_otherServicesExt.SaveImportBankStatementFromExcelFormatConfig(format, 259, fields, startingRow, out string msg))
                throw new InvalidOperationException(string.IsNullOrWhiteSpace(msg) ? "Unable to save format configuration." : msg);

            initializeBankFormatList();
            SelectFormat = format;
        }

        /// <summary>
        /// `IDataErrorInfo` is implemented to report no errors. All validation is done at save time
        /// through popups.
        /// </summary>
        public string Error => string.Empty;
        public string this[string columnName] => string.Empty;
        #endregion Methods


        #region Property_Notifier
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// `CallerMemberName` fills in the name of the calling property. Methods that change a
        /// property without its setter pass the name explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion Property_Notifier


        #region Feilds
        /// <summary>
        /// Sets the fixed number of rows created in the grid. It is public so other code can read
        /// it.
        /// </summary>
        public const int MAX_ROW_INGRID = 30;
        private const int PRSUBID_HEADER = 2;

        public string SelectFormat
        {
            get { return _selectFormat; }
            set
            {
                _selectFormat = value;
                onPropertyChanged();
            }
        }
        public string StartingRow
        {
            get { return _startingRow; }
            set
            {
                _startingRow = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Null until the view or a command assigns it, which is why readers coalesce it with an
        /// empty string.
        /// </summary>
        private string _selectFormat;
        /// <summary>
        /// Also starts as null. `saveConfiguration` treats null like blank and saves 1.
        /// </summary>
        private string _startingRow;
        #endregion Feilds

    }
}
