/*
 * Drives a WPF form that imports opening serial-number references for items from an Excel workbook
 * or a Google Sheet URL, mapping chosen sheet columns to fixed field names. The constructor fills
 * the option lists and restores the last saved form state through IImportExcelConfigRepository. It
 * then applies company settings while a loading flag mutes the side effects of the radio-button
 * setters. The Import command validates the form, saves its state and runs the read on a dedicated
 * STA thread, where both sources feed a cell-reader delegate into one shared row loop. That loop
 * groups consecutive rows by item name and hands each group to a per-item step, which creates
 * missing warehouses, merges the serial numbers into the item's opening stock per warehouse, and
 * creates or modifies the item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class frmImportItemSerialNoOpRefViewModel : INotifyPropertyChanged
    {
        #region Popup Properties
        /// <summary>
        /// True only inside the constructor. While it is set, the radio setters skip reloading
        /// saved toggle values and skip queuing the Google Sheet help popup, so restoring the saved
        /// mode triggers neither.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Keeps at most one Google Sheet help popup waiting on the dispatcher; the queued action
        /// clears it when it runs.
        /// </summary>
        private bool _googleSheetPopupQueued;
        #endregion

        #region Event & Properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument; derived properties such as ImportFrom and IsNotProcessing must be raised by
        /// name.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        // Top menu
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // Radio buttons
        private bool _isExcelSelected = true;
        public bool IsExcelSelected
        {
            get => _isExcelSelected;
            set
            {
                // The pair must keep one choice, so clearing Excel while Google Sheet is also off
                // is refused. The field stays true, but PropertyChanged is still raised so the
                // bound radio button re-reads true and shows itself checked again.
                if (!value && !_isGoogleSheetSelected)
                {
                    onPropertyChanged();
                    return;
                }

                _isExcelSelected = value;
                onPropertyChanged();
                // ImportFrom is computed from IsGoogleSheetSelected, so it has to be announced
                // whenever either radio changes.
                onPropertyChanged(nameof(ImportFrom));
                if (value && _isGoogleSheetSelected)
                    IsGoogleSheetSelected = false; // the peer radio rebroadcasts both

                // Runs on both select and deselect, so sheet-number visibility, browse-button
                // visibility and the path label follow the current mode.
                updateVisibilityBasedOnImportFrom();
                // Only a user choice, not constructor loading, reloads path and row values, and
                // only on the side that became selected.
                if (!_loading && value)
                {
                    _googleSheetPopupQueued = false;
                    applyExcelToggleValues();
                }
            }
        }

        private bool _isGoogleSheetSelected;
        public bool IsGoogleSheetSelected
        {
            get => _isGoogleSheetSelected;
            set
            {
                if (!value && !_isExcelSelected)
                {
                    onPropertyChanged();
                    return;
                }

                _isGoogleSheetSelected = value;
                onPropertyChanged();
                onPropertyChanged(nameof(ImportFrom));
                // The nested call passes false while Google Sheet is already true, so it gets past
                // the one-choice guard, clears Excel and reloads no toggle values.
                if (value && _isExcelSelected)
                    IsExcelSelected = false;

                updateVisibilityBasedOnImportFrom();
                if (!_loading && value)
                    applyGoogleSheetToggleValues();

                // Queued with ContextIdle priority so the popup opens only after the
                // radio button's own Checked handling has finished.
                if (!_loading && value && !_googleSheetPopupQueued)
                {
                    _googleSheetPopupQueued = true;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Reset inside the queued action so a later switch back to Google Sheet
                        // can queue the popup again.
                        _googleSheetPopupQueued = false;
                        PopupService.Instance.ShowInfo(
                            "Import Google Sheet!!",
                            "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                            "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                            "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                            "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                            "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                            "5. Specify Start and End rows and Press Import Button.");
                    }), DispatcherPriority.ContextIdle);
                }
            }
        }

        private bool _isGoogleSheetEnabled = true;
        public bool IsGoogleSheetEnabled
        {
            get => _isGoogleSheetEnabled;
            // Bound to the Google Sheet radio's enabled state. applyGoogleSheetRestrictions sets
            // it from CompSettings.EnableDocsInGoogleDrive.
            set { _isGoogleSheetEnabled = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Never empty: any state without Google Sheet selected reads as Excel File. Validation and
        /// the import branch compare against the literal Google Sheet text, so these strings must
        /// stay in step.
        /// </summary>
        public string ImportFrom => IsGoogleSheetSelected ? "Google Sheet" : "Excel File";

        /// <summary>
        /// Restores the saved path and row range only when the saved configuration was an Excel
        /// import (_configImportType 0). Otherwise it resets to a blank path, sheet 1, start row 1
        /// and end row 0, where 0 means detect the last row. If the last save was a Google Sheet
        /// run, switching to Excel clears the URL instead of showing it as a file path.
        /// </summary>
        private void applyExcelToggleValues()
        {
            if (_configImportType == 0)
            {
                ExcelFilePath = _configExcelFilePath ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
            }
            else
            {
                ExcelFilePath = "";
                ExcelSheetNo = "1";
                StartRow = "1";
                EndRow = "0";
            }
        }

        /// <summary>
        /// Mirror of applyExcelToggleValues for import type 1, except that ExcelSheetNo is left as
        /// it is, because the sheet number is hidden and unused in Google Sheet mode.
        /// </summary>
        private void applyGoogleSheetToggleValues()
        {
            if (_configImportType == 1)
            {
                ExcelFilePath = _configGoogleSheetLink ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
            }
            else
            {
                ExcelFilePath = "";
                StartRow = "1";
                EndRow = "0";
            }
        }

        // Excel column selection (dropdown + text box)
        private string _excelField;
        public string ExcelField
        {
            get => _excelField;
            set
            {
                _excelField = value;
                onPropertyChanged();
            }
        }

        // Field in Busy Dropdown (dropdown + text box)
        private string _selectedFieldInBusy;
        public string SelectedFieldInBusy
        {
            get => _selectedFieldInBusy;
            set
            {
                _selectedFieldInBusy = value;
                onPropertyChanged();
                // Warehouse visibility is recomputed from PickedFields, not from the value just
                // set.
                updateWarehouseVisibility();
            }
        }

        // Default Parent Group (dropdown + text box)
        private string _parentGroup;
        public string ParentGroup
        {
            get => _parentGroup;
            set
            {
                _parentGroup = value;
                onPropertyChanged();
            }
        }

        // Default Unit (dropdown + text box)
        private string _unit;
        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                onPropertyChanged();
            }
        }

        // Default Alternate Unit (dropdown + text box)
        private string _altUnit;
        public string AltUnit
        {
            get => _altUnit;
            set
            {
                _altUnit = value;
                onPropertyChanged();
            }
        }

        // Conversion Type (dropdown)
        private string _conType;
        public string ConType
        {
            get => _conType;
            set
            {
                _conType = value;
                onPropertyChanged();
            }
        }

        // Default Warehouse (dropdown + text box)
        private string _warehouse;
        public string Warehouse
        {
            get => _warehouse;
            set
            {
                _warehouse = value;
                onPropertyChanged();
            }
        }

        // Overwrite Stock Value (checkbox)
        private bool _overwriteStockValue = true;
        /// <summary>
        /// Read by processItemSerialNos. When true, a non-zero summed amount replaces an existing
        /// warehouse row's Amount, and after a full warehouse replace it decides whether new rows
        /// keep their amount.
        /// </summary>
        public bool OverwriteStockValue
        {
            get => _overwriteStockValue;
            set
            {
                _overwriteStockValue = value;
                onPropertyChanged();
            }
        }

        // Delete SrNo Ops Stock For Other Warehouses (checkbox)
        private bool _deleteSrNoOpRefForOtherWarehouses;
        /// <summary>
        /// Combined with IsWarehouseVisible in processItemSerialNos. With the warehouse box shown
        /// it clears all of an item's existing warehouse rows; with the box hidden it drops only
        /// the rows for warehouses absent from the batch.
        /// </summary>
        public bool DeleteSrNoOpRefForOtherWarehouses
        {
            get => _deleteSrNoOpRefForOtherWarehouses;
            set
            {
                _deleteSrNoOpRefForOtherWarehouses = value;
                onPropertyChanged();
            }
        }

        // Excel file path (textbox + browse button)
        private string _excelFilePath;
        /// <summary>
        /// Holds the local file path in Excel mode and the sheet URL in Google Sheet mode, and is
        /// saved into the config's ExcelFilePath either way.
        /// </summary>
        public string ExcelFilePath
        {
            get => _excelFilePath;
            set
            {
                _excelFilePath = value;
                onPropertyChanged();
            }
        }

        // Excel Sheet No textbox
        private string _excelSheetNo = "1";
        /// <summary>
        /// Kept as text for binding. validateForm requires a positive integer, and importFromExcel
        /// falls back to sheet 1 if parsing fails.
        /// </summary>
        public string ExcelSheetNo
        {
            get => _excelSheetNo;
            set
            {
                _excelSheetNo = value;
                onPropertyChanged();
            }
        }

        // Starting row
        private string _startRow = "1";
        /// <summary>
        /// validateForm rejects non-numeric or non-positive text; both import methods then parse it
        /// with int.Parse and rely on that check.
        /// </summary>
        public string StartRow
        {
            get => _startRow;
            set
            {
                _startRow = value;
                onPropertyChanged();
            }
        }

        // Ending row (0 = detect)
        private string _endRow = "0";
        /// <summary>
        /// Blank, non-numeric or negative text is treated as 0 in validation and in both import
        /// methods.
        /// </summary>
        public string EndRow
        {
            get => _endRow;
            set
            {
                _endRow = value;
                onPropertyChanged();
            }
        }

        // Processing flag
        private bool _isProcessing;
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                // Worker threads set this flag too, so the setter re-enters itself on the UI
                // thread with a blocking Invoke. The caller continues only after bindings and the
                // command state have been updated on the dispatcher thread.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(new System.Func<bool>(() => IsProcessing = value));
                    return;
                }
                _isProcessing = value;
                onPropertyChanged();
                // IsNotProcessing is derived, so it is raised alongside. The Import command's
                // CanExecute reads IsProcessing, so the next line re-queries it to disable the
                // button during a run.
                onPropertyChanged(nameof(IsNotProcessing));
                (ImportCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
        public bool IsNotProcessing => !_isProcessing;

        // Set by abortImport so processDataRows reports "Data Import Terminated"
        // instead of the success message; reset when an import starts.
        private volatile bool _wasAborted;

        // Status text
        private string _statusText = "";
        public string StatusText
        {
            get => _statusText;
            set
            {
                var dispatcher = System.Windows.Application.Current?.Dispatcher;
                // Unlike IsProcessing, worker updates are queued with BeginInvoke and not waited
                // for, so the row loop is not held up by the UI; queued texts apply in the order
                // they were sent.
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke(new System.Action(() => StatusText = value));
                    return;
                }
                _statusText = value;
                onPropertyChanged();
            }
        }

        #endregion

        #region Visibility Properties
        /// <summary>
        /// IsAltUnitVisible and IsConTypeVisible both follow CompSettings.AlternateUnit. When they
        /// are hidden, validation skips the alternate unit and saveConfigToDb stores 0 for it and
        /// for the conversion mode.
        /// </summary>
        private bool _isAltUnitVisible = true;
        public bool IsAltUnitVisible
        {
            get => _isAltUnitVisible;
            set
            {
                _isAltUnitVisible = value;
                onPropertyChanged();
            }
        }

        private bool _isConTypeVisible = true;
        public bool IsConTypeVisible
        {
            get => _isConTypeVisible;
            set
            {
                _isConTypeVisible = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Set by loadConfigFromDb from whether a non-zero parent group code was saved. When false,
        /// validation skips the parent group and saving stores 0 for it.
        /// </summary>
        private bool _isParentGroupVisible = true;
        public bool IsParentGroupVisible
        {
            get => _isParentGroupVisible;
            set
            {
                _isParentGroupVisible = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Follows the saved unit code in the same way as IsParentGroupVisible, with the same
        /// effect on validation and saving.
        /// </summary>
        private bool _isUnitVisible = true;
        public bool IsUnitVisible
        {
            get => _isUnitVisible;
            set
            {
                _isUnitVisible = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Hidden when MC_NAME is among PickedFields, because each row then names its own
        /// warehouse. It also chooses the deletion mode in processItemSerialNos and decides whether
        /// validateForm demands a default warehouse.
        /// </summary>
        private bool _isWarehouseVisible = true;
        public bool IsWarehouseVisible
        {
            get => _isWarehouseVisible;
            set
            {
                _isWarehouseVisible = value;
                onPropertyChanged();
            }
        }

        private bool _isExcelSheetNoVisible = true;
        public bool IsExcelSheetNoVisible
        {
            get => _isExcelSheetNoVisible;
            set
            {
                _isExcelSheetNoVisible = value;
                onPropertyChanged();
            }
        }

        private bool _isBrowseButtonVisible = true;
        public bool IsBrowseButtonVisible
        {
            get => _isBrowseButtonVisible;
            set
            {
                _isBrowseButtonVisible = value;
                onPropertyChanged();
            }
        }

        private string _excelFilePathLabel = "Excel FilePath";
        public string ExcelFilePathLabel
        {
            get => _excelFilePathLabel;
            set
            {
                _excelFilePathLabel = value;
                onPropertyChanged();
            }
        }
        #endregion

        #region Option Collections
        /// <summary>
        /// Filled by initializeCollections. FieldsInBusyOptions loses an entry when a field is
        /// picked and regains it when the pick is undone, so it lists the fields still available.
        /// </summary>
        public ObservableCollection<string> ExcelFieldOptions { get; set; }
        public ObservableCollection<string> FieldsInBusyOptions { get; set; }
        public ObservableCollection<string> ParentGroupOptions { get; set; }
        public ObservableCollection<string> UnitOptions { get; set; }
        public ObservableCollection<string> AltUnitOptions { get; set; }
        public ObservableCollection<string> ConTypeOptions { get; set; }
        public ObservableCollection<string> WarehouseOptions { get; set; }
        #endregion

        /// <summary>
        /// Ordered field-to-column pairs. Column lookups take the first entry for a field name, and
        /// this order is the order written into the saved config strings.
        /// </summary>
        public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

        #region Services
        private readonly ItemService _itemService;
        private readonly MCMastService _mcMastService;
        private readonly MasterService _masterService;
        #endregion

        #region Config storage
        /// <summary>
        /// The _config* fields remember the last loaded or saved configuration, so switching radio
        /// buttons can restore that mode's path and rows. 0 means Excel and 1 means Google Sheet,
        /// matching ImportType in the DTO.
        /// </summary>
        private int _configImportType;
        private string _configExcelFilePath = "";
        private string _configGoogleSheetLink = "";
        private string _configStartRow = "1";
        private string _configEndRow = "0";
        /// <summary>
        /// Kept so that a Google Sheet save does not overwrite the last Excel sheet number with the
        /// hidden field's value.
        /// </summary>
        private short _configExcelSheetNo = 1;
        #endregion

        public ICommand ImportCommand { get; }

        #region Constructor
        public frmImportItemSerialNoOpRefViewModel()
        {
            // Set before anything else so the setters invoked while restoring config and applying
            // company restrictions skip toggle reloading and the help popup.
            _loading = true;
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Import Opening Serial No. Details From Excel/Google sheet",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCommandExecute)
            };

            _itemService = new ItemService();
            _mcMastService = new MCMastService();
            _masterService = new MasterService();

            // Initialize collections before loading config from DB
            initializeCollections();
            // Must follow initializeCollections, because restoring picked fields removes their
            // entries from option lists that must already exist and be full.
            loadConfigFromDb();
            applyAlternateUnitVisibility();
            // Runs after the saved state is restored, so a Google Sheet mode restored from config
            // is switched back to Excel when the company setting forbids it.
            applyGoogleSheetRestrictions();

            // CanExecute reads IsProcessing, and the IsProcessing setter calls
            // RaiseCanExecuteChanged, so the button's enabled state tracks each run.
            ImportCommand = new RelayCommand(import, _ => !IsProcessing);
            _loading = false;
        }

        private void backCommandExecute(object obj) => quitRec();
        #endregion

        #region Initialize Collections

        private void initializeCollections()
        {
            // Excel file Dropdown Options
            ExcelFieldOptions = new ObservableCollection<string>();
            const int maxExcelColumns = 256;
            for (int i = 1; i <= maxExcelColumns; i++)
            {
                int columnNumber = i;
                string columnName = string.Empty;
                // Builds column letters by repeated base-26 division with no zero digit. For 28,
                // modulo (27 % 26) = 1 gives B, then (28 - 1) / 26 = 1 gives A, producing AB.
                // Column 256 comes out as IV, so every generated name has at most two letters,
                // which fits the two-character column slot in the saved config.
                while (columnNumber > 0)
                {
                    int modulo = (columnNumber - 1) % 26;
                    columnName = Convert.ToChar('A' + modulo) + columnName;
                    columnNumber = (columnNumber - modulo) / 26;
                }
                ExcelFieldOptions.Add(columnName);
            }

            // Fields in Busy Dropdown Options
            FieldsInBusyOptions = new ObservableCollection<string>
            {
                "ITEM_NAME/ITEM_ALIAS",
                "ITEM_SRNO",
                "MC_NAME",
                "SRNO_MRP",
                "SRNO_SALES_PRICE",
                "SRNO_AMOUNT",
                "SRNO_ALT_QTY",
                "SRNO_DESC1",
                "SRNO_DESC2",
                "SRNO_DESC3",
                "SRNO_DESC4",
                "SRNO_DESC5",
                "SRNO_DESC6",
                "SRNO_DESC7",
                "SRNO_DESC8",
                "SRNO_DESC9",
                "SRNO_DESC10"
            };

            // Parent Group Options
            var parentGroupNames = loadItemGroupNames();
            ParentGroupOptions = new ObservableCollection<string>(parentGroupNames);

            // Unit Options
            var unitNames = loadUnitNames();
            UnitOptions = new ObservableCollection<string>(unitNames);

            // Alt Unit Options
            var altUnitNames = loadUnitNames();
            AltUnitOptions = new ObservableCollection<string>(altUnitNames);

            // Con Type Options
            ConTypeOptions = new ObservableCollection<string>
            {
                "Alt./Main",
                "Main/Alt."
            };

            // Warehouse Options
            var warehouseNames = loadWarehouseNames();
            WarehouseOptions = new ObservableCollection<string>(warehouseNames);

            // Picked Fields Datagrid
            PickedFields = new ObservableCollection<PickedFieldItem>();
        }

        /// <summary>
        /// Reads up to 5000 group masters in one page ordered by name and takes column C1. It drops
        /// blank names and sorts the rest again. Any exception yields an empty list, so the form
        /// still opens with an empty dropdown.
        /// </summary>
        private List<string> loadItemGroupNames()
        {
            try
            {
                var svc = new MastListingService();

                // 5 = MasterType.Group
                const int masterTypeGroup = MasterConstants.IGRP_MAST;
                var rows = svc.getMastListPaged(masterTypeGroup, 0, 5000, null, null, null, null, "Name", true, null);

                return rows.Item1
                    .Select(row => row.C1)
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .OrderBy(n => n)
                    .ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Same paged read as loadItemGroupNames, for unit masters; the constructor calls it twice,
        /// once for each unit dropdown.
        /// </summary>
        private List<string> loadUnitNames()
        {
            try
            {
                var svc = new MastListingService();

                // 8 = MasterType.Unit
                const int masterTypeUnit = MasterConstants.UNIT_MAST;
                var rows = svc.getMastListPaged(masterTypeUnit, 0, 5000, null, null, null, null, "Name", true, null);

                return rows.Item1
                    .Select(row => row.C1)
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .OrderBy(n => n)
                    .ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Same paged read for warehouse masters; only the first 5000 returned are offered in the
        /// dropdown.
        /// </summary>
        private List<string> loadWarehouseNames()
        {
            try
            {
                var svc = new MastListingService();

                // 11 = MasterType.Godown
                const int masterTypeGodown = MasterConstants.MC_MAST;
                var rows = svc.getMastListPaged(masterTypeGodown, 0, 5000, null, null, null, null, "Name", true, null);

                return rows.Item1
                    .Select(row => row.C1)
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .OrderBy(n => n)
                    .ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
        #endregion

        #region Move Field Methods

        // Moves a field together with its paired Excel column letter into PickedFields.
        public void moveFieldToRight(string fieldName, string excelField)
        {
            // Both values must be non-empty. The field leaves FieldsInBusyOptions and ExcelField
            // is cleared for the next pick. This method does not remove the column letter from
            // ExcelFieldOptions.
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(excelField)) return;
            if (FieldsInBusyOptions.Contains(fieldName)) FieldsInBusyOptions.Remove(fieldName);
            // This method does not recompute warehouse visibility; refreshWarehouseVisibility
            // exists for that after a pick of MC_NAME.
            PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = excelField });
            ExcelField = string.Empty;
        }

        // Removes the LAST PickedFields entry and returns its field to the options.
        public void moveFieldToLeft()
        {
            if (PickedFields.Count > 0)
            {
                var last = PickedFields[PickedFields.Count - 1];
                // The field is appended at the end of the options list, not returned to its
                // original position.
                FieldsInBusyOptions.Add(last.PickedField);
                if (ExcelFieldOptions != null && !string.IsNullOrEmpty(last.Col) && !ExcelFieldOptions.Contains(last.Col))
                {
                    // Reinserts the column letter at its sorted position, because TakeWhile counts
                    // the leading options with a smaller index. With options A, B, D and column C
                    // (index 3), two options come first, so C goes in at position 2.
                    int colIdx = excelColumnToIndex(last.Col);
                    int pos = ExcelFieldOptions.TakeWhile(o => excelColumnToIndex(o) < colIdx).Count();
                    ExcelFieldOptions.Insert(pos, last.Col);
                }
                PickedFields.RemoveAt(PickedFields.Count - 1);
            }
        }
        #endregion

        #region Combobox Text Resolvers
        // Both Field-in-Busy and Excel-column textboxes are editable, so the typed text must be
        // matched case-insensitively against the dropdown's full option list. Returns the canonical
        // spelling on a match, or empty string when nothing matches.
        public string resolveFieldInBusyCanonical(string typed) => resolveCanonical(typed, FieldsInBusyOptions);
        public string resolveExcelFieldCanonical(string typed) => resolveCanonical(typed, ExcelFieldOptions);

        private static string resolveCanonical(string typed, IEnumerable<string> options)
        {
            // Blank input or a missing option list gives empty text, the same as no match. For
            // example, typed ab returns AB, and typed item_srno returns ITEM_SRNO.
            if (string.IsNullOrWhiteSpace(typed) || options == null) return string.Empty;
            foreach (var opt in options)
            {
                if (string.Equals(opt, typed, StringComparison.OrdinalIgnoreCase))
                    return opt;
            }
            return string.Empty;
        }
        #endregion

        #region Update Visibility Methods
        private void updateVisibilityBasedOnImportFrom()
        {
            if (string.IsNullOrEmpty(ImportFrom))
                return;

            bool isGoogleSheet = ImportFrom == "Google Sheet";

            // Sheet number only applies to Excel files
            IsExcelSheetNoVisible = !isGoogleSheet;

            // Local file browser has no meaning for a remote URL source
            IsBrowseButtonVisible = !isGoogleSheet && !GlobalVars.BusyOnline;

            ExcelFilePathLabel = isGoogleSheet ? "Google Sheet URL" : "Excel FilePath";
        }

        private void applyAlternateUnitVisibility()
        {
            // Both alternate-unit controls follow the company's alternate-unit setting; this runs
            // only in the constructor.
            bool isAltUnitUsed = CompSettings.AlternateUnit;
            IsAltUnitVisible = isAltUnitUsed;
            IsConTypeVisible = isAltUnitUsed;
        }

        private void applyGoogleSheetRestrictions()
        {
            // Runs during construction while _loading is true, so forcing Excel back on restores
            // no toggle values and queues no popup.
            bool isGoogleSheetAllowed = CompSettings.EnableDocsInGoogleDrive;
            IsGoogleSheetEnabled = isGoogleSheetAllowed;
            if (!isGoogleSheetAllowed)
            {
                // When Google Sheet is the only selection, its setter refuses to clear it. The
                // IsExcelSelected = true that follows then selects Excel and clears Google Sheet
                // through the peer update.
                if (IsGoogleSheetSelected)
                    IsGoogleSheetSelected = false;
                if (!IsExcelSelected)
                    IsExcelSelected = true;
            }
        }

        private void updateWarehouseVisibility()
        {
            bool mcNameSelected = isMcNameFieldSelected();
            IsWarehouseVisible = !mcNameSelected;
        }

        /// <summary>
        /// Exact, case-sensitive match on MC_NAME, whereas getColumnIndexForField ignores case.
        /// </summary>
        public bool isMcNameFieldSelected()
        {
            foreach (var item in PickedFields)
            {
                if (item.PickedField == "MC_NAME")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Public hook for the view, because moveFieldToRight and moveFieldToLeft change
        /// PickedFields without recomputing warehouse visibility.
        /// </summary>
        public void refreshWarehouseVisibility()
        {
            updateWarehouseVisibility();
        }
        #endregion

        #region Validation
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows one popup and
        /// returns false. Validation also edits state: an Excel path with no extension gets .xls
        /// appended before the existence check.
        /// </summary>
        private bool validateForm()
        {
            var popups = PopupService.Instance;

            if (string.IsNullOrWhiteSpace(ImportFrom))
            {
                popups.FieldInvalidMsg("Please select import mode.", "Invalid Data !!");
                return false;
            }

            bool isGoogleSheet = ImportFrom == "Google Sheet";

            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                popups.FieldInvalidMsg($"Please specify {(isGoogleSheet ? "Google Sheet URL" : "Excel file path")}.", "Invalid Data !!");
                return false;
            }

            if (!isGoogleSheet)
            {
                // Changes the bound path, so the appended extension is what gets saved and opened;
                // for example, stock becomes stock.xls.
                if (!Path.HasExtension(ExcelFilePath))
                    ExcelFilePath += ".xls";

                if (!File.Exists(ExcelFilePath))
                {
                    popups.ShowWarning("Invalid File Path", "File Specified Does Not Exist");
                    return false;
                }
            }
            else
            {
                // Google Sheet mode only checks that a spreadsheet id can be pulled out of the
                // link; nothing is fetched here.
                if (string.IsNullOrEmpty(GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath)))
                {
                    popups.ShowWarning("Invalid Data !", "Please provide the url for google sheet !");
                    return false;
                }
            }

            // Checked in both modes even though the field is hidden for Google Sheets; its default
            // of 1 passes.
            if (!int.TryParse(ExcelSheetNo, out int sheetNo) || sheetNo <= 0)
            {
                popups.FieldInvalidMsg("Invalid Sheet Number.", "Invalid Data !!");
                return false;
            }

            if (!int.TryParse(StartRow, out int startRow) || startRow <= 0)
            {
                popups.FieldInvalidMsg("Starting Row Can Not Be Zero.", "Invalid Data !!");
                return false;
            }

            // Blank, non-numeric or negative end rows become 0, meaning detect, so they never
            // fail; only a positive end row below the start row does. Start 5 with end 3 fails,
            // while start 5 with end 0 passes.
            if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                endRow = 0;

            if (endRow > 0 && endRow < startRow)
            {
                popups.FieldInvalidMsg("EndRow Should Be Greater Than Starting Row.", "Invalid Data !!");
                return false;
            }

            if (PickedFields == null || PickedFields.Count == 0)
            {
                popups.FieldInvalidMsg("No Field To Be Imported.", "Invalid Data !!");
                return false;
            }

            // The item-name column is mandatory because processDataRows groups rows into items by
            // it.
            bool hasItemName = PickedFields.Any(f =>
                string.Equals(f.PickedField, "ITEM_NAME/ITEM_ALIAS", StringComparison.OrdinalIgnoreCase));

            if (!hasItemName)
            {
                popups.FieldInvalidMsg("Select Item Name Field.", "Invalid Data !!");
                return false;
            }

            // Parent group, unit and alternate unit must name an existing master, resolved by name
            // or alias. A typed name with no match gives code 0 and fails with the same message as
            // a blank one.
            if (IsParentGroupVisible)
            {
                if (string.IsNullOrWhiteSpace(ParentGroup))
                {
                    popups.FieldInvalidMsg(" Specify Parent Group.", "Invalid Data !!");
                    return false;
                }
                else if (resolveMasterCode(ParentGroup, MasterConstants.IGRP_MAST) == 0)
                {
                    popups.FieldInvalidMsg(" Specify Parent Group.", "Invalid Data !!");
                    return false;
                }
            }

            if (IsUnitVisible)
            {
                if (string.IsNullOrWhiteSpace(Unit))
                {
                    popups.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
                    return false;
                }
                else if (resolveMasterCode(Unit, MasterConstants.UNIT_MAST) == 0)
                {
                    popups.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
                    return false;
                }
            }

            if (IsAltUnitVisible)
            {
                if (string.IsNullOrWhiteSpace(AltUnit))
                {
                    popups.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
                    return false;
                }
                else if (resolveMasterCode(AltUnit, MasterConstants.UNIT_MAST) == 0)
                {
                    popups.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
                    return false;
                }
            }

            // Only checked for being non-blank. The warehouse is not resolved here, and a
            // warehouse that does not exist at import time is created by ensureMcExists.
            if (IsWarehouseVisible)
            {
                if (string.IsNullOrWhiteSpace(Warehouse))
                {
                    popups.FieldInvalidMsg("Specify Default Warehouse", " Invalid Data");
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region DB Config Persistence
        /// <summary>
        /// Restores the last saved form state for this import. A missing repository, a missing
        /// record or a record with no picked fields leaves every default untouched, and any
        /// exception is swallowed.
        /// </summary>
        private void loadConfigFromDb()
        {
            try
            {
                var repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repo == null) return;

                var cfg = repo.Read(MasterConstants.ITEM_MAST, 82); // MasterType=6 (Item), CFormType=82(Item SrNo Ops)

                if (cfg == null) return;
                if (cfg.ConnectedStrings == null || cfg.ConnectedStrings.Count == 0) return; // no saved form state yet

                // A non-positive saved start row or sheet number falls back to 1; the end row is
                // taken as saved, with 0 meaning detect.
                StartRow = cfg.StartingRow > 0 ? ((int)cfg.StartingRow).ToString() : "1";
                EndRow = ((int)cfg.EndingRow).ToString();
                ExcelSheetNo = cfg.ExcelSheetNo > 0 ? cfg.ExcelSheetNo.ToString() : "1";

                if (!string.IsNullOrEmpty(cfg.ExcelFilePath))
                    ExcelFilePath = cfg.ExcelFilePath;

                // Runs while _loading is still true, so the radio setters only swap the selection
                // and visibility. Setting the chosen side first lets the other side be cleared
                // without the one-choice guard refusing it.
                if (cfg.ImportType == 1)
                {
                    IsGoogleSheetSelected = true;
                    IsExcelSelected = false;
                }
                else
                {
                    IsExcelSelected = true;
                    IsGoogleSheetSelected = false;
                }

                // The saved path goes into the slot for its own mode, so the other mode's slot
                // keeps its empty default.
                _configImportType = cfg.ImportType;
                if (cfg.ImportType == 0)
                    _configExcelFilePath = cfg.ExcelFilePath ?? "";
                else
                    _configGoogleSheetLink = cfg.ExcelFilePath ?? "";
                _configStartRow = StartRow;
                _configEndRow = EndRow;
                if (cfg.ExcelSheetNo > 0) _configExcelSheetNo = cfg.ExcelSheetNo;

                // Resolve master ints back into their Name columns
                if (cfg.ParentGroup > 0)
                {
                    IsParentGroupVisible = true;
                    try
                    {
                        var name = _masterService?.MasterCode2Name(cfg.ParentGroup);
                        if (!string.IsNullOrEmpty(name)) ParentGroup = name;
                    }
                    catch { }
                }
                else
                {
                    IsParentGroupVisible = false;
                }

                if (cfg.Unit > 0)
                {
                    IsUnitVisible = true;
                    try
                    {
                        var name = _masterService?.MasterCode2Name(cfg.Unit);
                        if (!string.IsNullOrEmpty(name)) Unit = name;
                    }
                    catch { }
                }
                else
                {
                    IsUnitVisible = false;
                }

                // Only the name is restored for the alternate unit; its visibility comes from the
                // company setting, not from the saved code.
                if (cfg.AltUnit > 0)
                {
                    try
                    {
                        var name = _masterService?.MasterCode2Name(cfg.AltUnit);
                        if (!string.IsNullOrEmpty(name)) AltUnit = name;
                    }
                    catch { }
                }

                // Decodes the conversion mode the way saveConfigToDb encodes it; 0 leaves ConType
                // unset.
                if (cfg.CFMode == 2) ConType = "Main/Alt.";
                else if (cfg.CFMode == 1) ConType = "Alt./Main";

                if (cfg.ConnectedStrings != null && cfg.ConnectedStrings.Count > 0 && PickedFields != null)
                {
                    PickedFields.Clear();

                    foreach (var cs in cfg.ConnectedStrings)
                    {
                        if (string.IsNullOrWhiteSpace(cs)) continue;
                        // Each saved string holds comma-separated pairs: a field name padded to 28
                        // characters, then a column padded to 2. The field is read up to the first
                        // space, and the column is the last two characters, trimmed. For example,
                        // ITEM_SRNO padded to 28 followed by a space and B yields field ITEM_SRNO
                        // and column B.
                        foreach (var pair in cs.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(pair)) continue;
                            int spaceIdx = pair.IndexOf(' ');
                            // A pair with no space, or starting with one, is skipped. Every listed
                            // field name is shorter than 28 characters, so the padding always
                            // leaves a space after it.
                            if (spaceIdx <= 0) continue;

                            string fieldPart = pair.Substring(0, spaceIdx).Trim();
                            string colPart = pair.Length >= 2 ? pair.Substring(pair.Length - 2).Trim() : "";
                            if (string.IsNullOrEmpty(fieldPart) || string.IsNullOrEmpty(colPart)) continue;

                            // Restored fields and columns are removed from both option lists so
                            // neither is offered again.
                            PickedFields.Add(new PickedFieldItem { PickedField = fieldPart, Col = colPart });
                            if (FieldsInBusyOptions != null)
                                FieldsInBusyOptions.Remove(fieldPart);
                            if (ExcelFieldOptions != null)
                                ExcelFieldOptions.Remove(colPart);
                        }
                    }

                    // Recomputed here because the restored pairs may include MC_NAME.
                    updateWarehouseVisibility();
                }
            }
            catch
            {
                // Missing/corrupt saved configuration must never block the form from opening
            }
        }

        /// <summary>
        /// Stores the current form state before each import. A failure shows an error popup but is
        /// not rethrown, so the import still goes ahead.
        /// </summary>
        private void saveConfigToDb()
        {
            try
            {
                var repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repo == null) return;

                var connectedStrings = new List<string>();
                if (PickedFields != null && PickedFields.Count > 0)
                {
                    var sb = new System.Text.StringBuilder();
                    int segIndex = 0;
                    foreach (var item in PickedFields)
                    {
                        // Fixed-width packing that loadConfigFromDb parses back: a 28-character
                        // field, a right-aligned 2-character column, commas between pairs, and a
                        // new string every 8 pairs. Ten picked fields give two strings of 8 and 2
                        // pairs.
                        string fieldName = (item.PickedField ?? "").PadRight(28);
                        string col = (item.Col ?? "").PadLeft(2);
                        if (sb.Length > 0)
                            sb.Append(',');
                        sb.Append(fieldName).Append(col);
                        segIndex++;
                        if (segIndex == 8)
                        {
                            connectedStrings.Add(sb.ToString());
                            sb.Clear();
                            segIndex = 0;
                        }
                    }
                    if (sb.Length > 0)
                        connectedStrings.Add(sb.ToString());
                }

                // Hidden inputs and names that don't resolve both store 0. For parent group and
                // unit, a stored 0 makes loadConfigFromDb hide that input next time.
                int parentGroupCode = IsParentGroupVisible ? resolveMasterCode(ParentGroup, MasterConstants.IGRP_MAST) : 0;
                int unitCode = IsUnitVisible ? resolveMasterCode(Unit, MasterConstants.UNIT_MAST) : 0;
                int altUnitCode = IsAltUnitVisible ? resolveMasterCode(AltUnit, MasterConstants.UNIT_MAST) : 0;
                short cfMode = 0;
                // A ConType starting with Main (Main/Alt.) saves as 2 and the other caption as 1;
                // a hidden or empty control saves 0.
                if (IsConTypeVisible && !string.IsNullOrWhiteSpace(ConType))
                    cfMode = ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase) ? (short)2 : (short)1;

                // TryParse leaves 0 when the text does not parse, so bad end-row text is saved as
                // 0, meaning detect.
                int.TryParse(StartRow, out int startRow);
                int.TryParse(EndRow, out int endRow);
                short.TryParse(ExcelSheetNo, out short sheetNo);

                bool isGoogleSheet = ImportFrom == "Google Sheet";

                // Fall back to the last saved start row instead of persisting 0.
                int effectiveStartRow = startRow;
                if (startRow == 0)
                    int.TryParse(_configStartRow, out effectiveStartRow);

                // Google Sheet mode keeps the last saved Excel sheet number.
                short effectiveExcelSheetNo = isGoogleSheet ? _configExcelSheetNo : sheetNo;

                var dto = new ImportExcelConfigDTO
                {
                    MasterType = MasterConstants.ITEM_MAST,
                    StartingRow = effectiveStartRow,
                    EndingRow = endRow,
                    ParentGroup = parentGroupCode,
                    Unit = unitCode,
                    AltUnit = altUnitCode,
                    CFMode = cfMode,
                    ExcelSheetNo = effectiveExcelSheetNo,
                    ExcelFilePath = ExcelFilePath ?? "",
                    ImportType = (short)(isGoogleSheet ? 1 : 0),
                    DocName = VchHelper.GenStdDocName(),
                    ConnectedStrings = connectedStrings
                };

                repo.Write(dto, 82); // CFormType=82 (Item SrNo Ops)

                // After a successful write the in-memory copies are refreshed, so switching radio
                // buttons restores what was just saved. The Excel sheet number changes only in
                // Excel mode.
                _configImportType = dto.ImportType;
                if (!isGoogleSheet)
                    _configExcelFilePath = dto.ExcelFilePath;
                else
                    _configGoogleSheetLink = dto.ExcelFilePath;
                _configStartRow = StartRow;
                _configEndRow = EndRow;
                if (!isGoogleSheet) _configExcelSheetNo = sheetNo;
            }
            catch (System.Exception ex)
            {
                PopupService.Instance.ShowError(
                    "Save Configuration Failed",
                    "Form configuration could not be saved: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns 0 for a blank name and on any exception, so callers read 0 as not found. The
        /// name is trimmed before the name-or-alias lookup.
        /// </summary>
        private int resolveMasterCode(string name, int masterType)
        {
            if (string.IsNullOrWhiteSpace(name)) return 0;
            try
            {
                return _masterService.getMasterCodeByNameOrAlias(name.Trim(), masterType);
            }
            catch { return 0; }
        }
        #endregion

        #region Import

        // Marshals an action to the UI thread when called from another thread
        private static void RunOnUI(Action action)
        {
            // Uses a blocking Invoke, so the worker waits for the action; confirmYesNo relies on
            // this to read the popup's answer once the call returns.
            if (action == null) return;
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.Invoke(action);
            else
                action();
        }

        // Runs the import work on a dedicated STA background thread, since the Excel
        // reader uses COM automation; the returned task completes or faults with it.
        private static Task RunOnStaThreadAsync(Action work)
        {
            // RunContinuationsAsynchronously stops TrySetResult or TrySetException from running
            // the awaiting code inline on the worker thread. The await in import resumes on the UI
            // thread's context instead.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var thread = new Thread(() =>
            {
                try
                {
                    work();
                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            // The apartment state has to be set before Start. IsBackground lets the process exit
            // even if a run is still going.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// async void because it is the command handler, so nothing awaits it and every exception
        /// has to be caught here. The order is rights check, validation, confirmation, config save,
        /// then the background run, so the saved config matches what is about to be imported.
        /// </summary>
        private async void import(object obj)
        {
            try
            {
                // MasterType 6 = Item: the import creates or modifies Item master records.
                if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST).Invoke() && !MasterPolicy.canModify(MasterConstants.ITEM_MAST).Invoke())
                {
                    // Reached only when the user has neither right. With one of them the import
                    // starts, and processItemSerialNos checks the specific right again for each
                    // item.
                    PopupService.Instance.ShowWarning("Data Import !", "You are not allowed to import Serial No. references (no create or modify rights on Item master).");
                    return;
                }

                if (!validateForm())
                    return;

                if (!PopupService.Instance.AskYesNo("Start Data Import ?", "Data Import !"))
                    return;

                saveConfigToDb();

                bool isGoogleSheet = ImportFrom == "Google Sheet";

                // Cleared before the run so an earlier abort cannot mark this run as terminated.
                _wasAborted = false;

                // Flip the view into "importing" mode.
                StatusText = isGoogleSheet
                    ? "Please Wait ..... Accessing Google Sheet For Import"
                    : "Please Wait ..... Opening Files For Import";
                IsProcessing = true;

                // Register before processing; Revoke in finally covers every exit path
                // (success, exception, user abort).
                ComMessageFilter.Register();
                try
                {
                    // Exceptions on the worker fault the awaited task. They reach the outer catch
                    // after the finally below has reset the processing flag and the status text.
                    await RunOnStaThreadAsync(() =>
                    {
                        if (isGoogleSheet)
                            importFromGoogleSheet();
                        else
                            importFromExcel();
                    });
                }
                finally
                {
                    // IsProcessing and StatusText are reset on the UI thread after the worker
                    // finishes, whatever the outcome.
                    ComMessageFilter.Revoke();
                    IsProcessing = false;
                    StatusText = "";
                }
            }
            catch (System.Exception ex)
            {
                IsProcessing = false;
                StatusText = "";
                // Any exception that escapes the run, including one from processing rows, is
                // reported with this open or read message.
                PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.Message + ").");
            }
        }

        /// <summary>
        /// Runs on the STA worker thread. Its property writes reach the UI through the marshaling
        /// setters, and its popups go through RunOnUI.
        /// </summary>
        private void importFromExcel()
        {
            IsProcessing = true;
            _wasAborted = false;
            StatusText = "Please Wait ..... Opening Files For Import";

            try
            {
                int sheetNo = 1;
                if (int.TryParse(ExcelSheetNo, out int parsedSheet) && parsedSheet > 0)
                    sheetNo = parsedSheet;
                // int.Parse relies on validateForm having accepted StartRow; the end row is
                // sanitised to 0 in the same way as in validation.
                int startRow = int.Parse(StartRow);
                if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                    endRow = 0;

                // The widest mapped column bounds how many columns are scanned and loaded. With
                // fields mapped to B and AB, totalColumns is 28, so columns 1 to 28 are read for
                // each row.
                int totalColumns = 1;
                foreach (var field in PickedFields)
                {
                    int c = excelColumnToIndex(field.Col);
                    if (c > totalColumns) totalColumns = c;
                }
                if (totalColumns < 1) totalColumns = 10;

                using (var reader = new ExcelComReader())
                {
                    reader.Open(ExcelFilePath, sheetNo);

                    // Checked after Open because the sheet count is only known once the workbook
                    // is open; the using block still disposes the reader on this early return.
                    if (sheetNo > reader.SheetCount)
                    {
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.FieldInvalidMsg("Invalid Sheet Number.", "Invalid Data !!");
                        });
                        return;
                    }

                    // End row 0 means detect. A detected end before the start row means there is
                    // nothing to import, which is reported as information rather than an error.
                    if (endRow == 0)
                    {
                        endRow = reader.DetectEndRow(startRow, totalColumns);
                        if (endRow < startRow)
                        {
                            RunOnUI(() =>
                            {
                                IsProcessing = false;
                                PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row.");
                            });
                            return;
                        }
                    }

                    // Loads every cell from startRow to endRow across totalColumns into memory
                    // first, so the row loop reads the in-memory copy through the readCell
                    // delegate.
                    using (var mem = reader.ReadAllToMemory(startRow, endRow, totalColumns))
                    {
                        // Excel and Google Sheets diverge ONLY at the cell-read layer below --
                        // parsing, item match/create and save are a shared pipeline.
                        processDataRows((r, c) => mem.GetCell(r, c), startRow, endRow, "Excel");
                    }
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }

        private void importFromGoogleSheet()
        {
            IsProcessing = true;
            _wasAborted = false;
            StatusText = "Please Wait ..... Accessing Google Sheet For Import";

            try
            {
                // As in importFromExcel, StartRow is parsed without a check because validation
                // already required a positive number.
                int startRow = int.Parse(StartRow);
                if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                    endRow = 0;
                // ExcelSheetNo is not used for Google Sheets.
                Func<string, string, bool> confirmYesNo = (msg, title) =>
                {
                    bool result = false;
                    // Must marshal to UI thread.
                    RunOnUI(() => result = PopupService.Instance.AskYesNo(msg, title));
                    // result is assigned inside the UI-thread action, and because RunOnUI blocks,
                    // it is set by the time it is returned here.
                    return result;
                };

                string fetchErr = null;
                // endRow and fetchErr are passed by ref, so the helper can replace the end row and
                // hand back an error text. The checks below use whatever values it leaves, and
                // confirmYesNo lets it ask the user questions from this worker thread.
                using (var memReader = GoogleSheetHelpers.FetchAsMemoryReader(ExcelFilePath, startRow, ref endRow, ref fetchErr, confirmYesNo))
                {
                    // A null reader means the fetch failed; the helper's own message is shown when
                    // it supplied one.
                    if (memReader == null)
                    {
                        string finalErr = string.IsNullOrEmpty(fetchErr)
                            ? "Unable to read data from the specified Google Sheet URL."
                            : fetchErr;
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.ShowError("Could Not Import !", finalErr);
                        });
                        return;
                    }

                    if (endRow < startRow)
                    {
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row.");
                        });
                        return;
                    }

                    processDataRows((r, c) => memReader.GetCell(r, c), startRow, endRow, "Google Sheet");
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// readCell takes a row number and a 1-based column from getColumnIndexForField, and an
        /// unmapped field gives column 0. Each logged error goes to the log file and to
        /// eventLogEntries, whose count decides whether the final prompt offers the log.
        /// </summary>
        private void processDataRows(Func<int, int, string> readCell, int startRow, int endRow, string sourceLabel)
        {
            var eventLogEntries = new List<string>();
            // The logger is disposed on every exit, including the rethrow in the catch at the end.
            using (var log = new ImportErrorLogger())
            {
            log.Begin();
            Action<string> logError = msg =>
            {
                log.WriteLine(msg);
                eventLogEntries.Add(msg);
            };
            // Resolve column indices from Fields in Busy mapping
            int colItemName = getColumnIndexForField("ITEM_NAME/ITEM_ALIAS");
            int colItemSrNo = getColumnIndexForField("ITEM_SRNO");
            int colMRP = getColumnIndexForField("SRNO_MRP");
            int colSalesPrice = getColumnIndexForField("SRNO_SALES_PRICE");
            int colAmount = getColumnIndexForField("SRNO_AMOUNT");
            int colAltQty = getColumnIndexForField("SRNO_ALT_QTY");
            int colMcName = getColumnIndexForField("MC_NAME");
            int colDesc1 = getColumnIndexForField("SRNO_DESC1");
            int colDesc2 = getColumnIndexForField("SRNO_DESC2");
            int colDesc3 = getColumnIndexForField("SRNO_DESC3");
            int colDesc4 = getColumnIndexForField("SRNO_DESC4");
            int colDesc5 = getColumnIndexForField("SRNO_DESC5");
            int colDesc6 = getColumnIndexForField("SRNO_DESC6");
            int colDesc7 = getColumnIndexForField("SRNO_DESC7");
            int colDesc8 = getColumnIndexForField("SRNO_DESC8");
            int colDesc9 = getColumnIndexForField("SRNO_DESC9");
            int colDesc10 = getColumnIndexForField("SRNO_DESC10");

            string presetWarehouse = null;
            // Without multi-godown, every row gets the single warehouse named by this master code,
            // which overrides any MC_NAME column and the Warehouse textbox. A failed lookup leaves
            // null, and the per-row rules below apply instead.
            if (!CompSettings.MultiGodown)
            {
                try
                {
                    presetWarehouse = _masterService?.MasterCode2Name(201);
                }
                catch
                {
                    presetWarehouse = null;
                }
            }

            int createdCount = 0;
            int updatedCount = 0;
            // GridSN numbering runs across the whole import, not per item. These counters are
            // passed by ref into processItemSerialNos.
            int globalGridSN = 1;
            string currentItemName = null;

            // Each Excel row becomes its own ItemSerialNoDetail record, grouped by
            // item name below. Accumulated serial-no bundles for the current item:
            var pendingSerialNos = new List<ItemSerialNoDetail>();

            // last non-empty warehouse seen under Multi-Godown, carried forward to serial
            // rows with a blank warehouse cell
            string lastMcName = null;
            int currentExcelRow = startRow; // for the error-line diagnostic below
            try
            {
                StatusText = "Starting Import";

                // Runs one row past endRow so the last item is flushed on that extra pass without
                // a cell being read. With rows 2 to 4 holding item names A, blank and B: row 3
                // inherits A, row 4 flushes A with boundary row 3, and row 5 flushes B with
                // boundary row 4 and then breaks.
                for (int row = startRow; row <= endRow + 1; row++)
                {
                    currentExcelRow = row;
                    // Status is refreshed on the first row and every tenth row after it; with
                    // start row 5 that is rows 5, 15, 25 and so on.
                    if (row <= endRow && (row - startRow) % 10 == 0)
                        StatusText = $"Importing Row Number : {row}";
                    // This is the only point where an abort takes effect. abortImport marks the
                    // run as aborted, and the loop stops at its next row. Items flushed before the
                    // abort stay saved, while the current item's pending rows are discarded, not
                    // flushed.
                    if (!IsProcessing || _wasAborted) break;
                    string row_itemName = null;
                    if (row <= endRow)
                    {
                        row_itemName = readCell(row, colItemName)?.Trim();
                        // A blank item-name cell continues the current item, so an item's serial
                        // numbers can sit under one name cell followed by blank ones.
                        if (string.IsNullOrEmpty(row_itemName)) row_itemName = currentItemName;
                    }

                    // Flush the previous item's serial numbers at an item-name boundary
                    // or after the last row.
                    if ((row > endRow || (!string.IsNullOrEmpty(currentItemName) && !string.Equals(row_itemName, currentItemName, StringComparison.OrdinalIgnoreCase)))
                        && !string.IsNullOrEmpty(currentItemName) && pendingSerialNos.Count > 0)
                    {
                        // A flush needs a current item with at least one accepted row, so an item
                        // whose rows were all rejected is never saved. Names compare
                        // case-insensitively, so pen followed by PEN stays one item.
                        int boundaryRow = Math.Min(row - 1, endRow);
                        processItemSerialNos(currentItemName, pendingSerialNos, log, logError, boundaryRow, sourceLabel, ref createdCount, ref updatedCount, ref globalGridSN);
                        // A new list is started instead of clearing the old one, because the
                        // flushed detail objects are now referenced from the item's stock rows.
                        pendingSerialNos = new List<ItemSerialNoDetail>();
                    }

                    if (row > endRow) break;

                    if (!string.IsNullOrEmpty(row_itemName))
                        currentItemName = row_itemName;

                    // Rows before the first item name are skipped without logging.
                    if (string.IsNullOrEmpty(currentItemName)) continue;

                    string srNoValue = readCell(row, colItemSrNo)?.Trim();
                    // A row with no serial number is logged and skipped, but it still belongs to
                    // its item, since currentItemName has already been updated.
                    if (string.IsNullOrEmpty(srNoValue))
                    {
                        logError($"Item -Couldn't import Serial No Ref at( Row No.-{row} Of {sourceLabel}) as invalid Serial No Value");
                        continue;
                    }

                    // Each Excel row -> one serial-no bundle. Values parsed here, assigned to
                    // ItemSerialNoDetail below.
                    double.TryParse(readCell(row, colMRP), out double mrp);
                    double.TryParse(readCell(row, colSalesPrice), out double salesPrice);
                    double.TryParse(readCell(row, colAmount), out double bundleAmount);
                    // Empty or non-numeric cells parse to 0. An AltQty of 0 is later replaced by
                    // the main quantity of 1.
                    double.TryParse(readCell(row, colAltQty), out double altQty);

                    // Resolve this row's warehouse: the preset single warehouse without
                    // Multi-Godown, else the per-row column value (blank cells carry the
                    // last one forward), else the Warehouse textbox value.
                    string rowMcName = null;
                    if (presetWarehouse != null)
                    {
                        // Non-multi-godown mode: preset single warehouse applies to every serial
                        rowMcName = presetWarehouse;
                    }
                    else if (colMcName > 0)
                    {
                        // Multi-Godown mode: explicit MC column overrides everything.
                        string cellMc = readCell(row, colMcName)?.Trim();
                        if (!string.IsNullOrEmpty(cellMc))
                        {
                            rowMcName = cellMc;

                            // Normalise variant MC spelling through masterService.
                            try
                            {
                                // The typed warehouse is mapped to its master code and back to the
                                // stored name, so spelling or alias variants group under one
                                // warehouse. When no code matches, the text is kept as typed and
                                // the warehouse is created later.
                                int mcCode = _masterService.getMasterCodeByNameOrAlias(cellMc, MasterConstants.MC_MAST); // MasterType.Godown
                                if (mcCode > 0)
                                {
                                    string canonicalName = _masterService.MasterCode2Name(mcCode);
                                    if (!string.IsNullOrEmpty(canonicalName))
                                        rowMcName = canonicalName;
                                }
                            }
                            catch { }

                            // Track last-seen MC name for the blank-cell fallback
                            lastMcName = rowMcName;
                        }
                        else
                        {
                            // Blank cell under Multi-Godown: carry the last-seen warehouse forward.
                            rowMcName = lastMcName;
                        }
                    }
                    else
                    {
                        // No MC column in import and no preset warehouse: fall back to the
                        // global Warehouse textbox.
                        rowMcName = Warehouse;
                    }

                    // Reached when a blank warehouse cell has no earlier warehouse to carry
                    // forward, or when the fallback textbox is empty.
                    if (string.IsNullOrEmpty(rowMcName))
                    {
                        logError($"Item -Couldn't import Serial No Ref at( Row No.-{row} Of {sourceLabel}) as no Warehouse name found");
                        continue;
                    }

                    var descs = new Descriptions
                    {
                        Desc1 = readCell(row, colDesc1) ?? "",
                        Desc2 = readCell(row, colDesc2) ?? "",
                        Desc3 = readCell(row, colDesc3) ?? "",
                        Desc4 = readCell(row, colDesc4) ?? "",
                        Desc5 = readCell(row, colDesc5) ?? "",
                        Desc6 = readCell(row, colDesc6) ?? "",
                        Desc7 = readCell(row, colDesc7) ?? "",
                        Desc8 = readCell(row, colDesc8) ?? "",
                        Desc9 = readCell(row, colDesc9) ?? "",
                        Desc10 = readCell(row, colDesc10) ?? ""
                    };

                    // Each row is one serial number with a main quantity of 1, dated
                    // CompSettings.CurFY and typed as an opening balance. The warehouse travels in
                    // Remark until processItemSerialNos groups by it and restores the empty
                    // narration.
                    var serialNoDetail = new ItemSerialNoDetail
                    {
                        SerialNo = srNoValue,
                        AutoSrNo = 0,
                        Date = CompSettings.CurFY,
                        VchType = VoucherConstants.OP_BAL,
                        MainQty = 1,
                        AltQty = altQty,
                        MRP = mrp,
                        SalesPrice = salesPrice,
                        MainUnitPrice = bundleAmount,
                        Remark = encodeMcInNarration(rowMcName, ""),
                        Descriptions = descs
                    };

                    pendingSerialNos.Add(serialNoDetail);
                }

                // Write the import summary to the user log, entries separated by \x02.
                try
                {
                    // With two errors the summary is the header, each error, the completion
                    // timestamp, then the Created and Updated counts, each block prefixed by the
                    // separator. With no errors the error part is empty.
                    string eventLogBlock = eventLogEntries.Count == 0
                        ? ""
                        : "\x02" + string.Join("\x02", eventLogEntries);
                    string timestampBlock = "\x02" + $" Data Import Completed {DateTime.Now}";
                    string countsBlock = "\x02" + $"Created:{createdCount} Updated:{updatedCount}";
                    string summary = "Serial No. References - List Of Errors Encountered During Data Import"
                        + eventLogBlock + timestampBlock + countsBlock;
                    BusyObj.os.SaveDataImportExportUserLog("M10-11-02-02", "", 1, summary);
                }
                catch { /* never let summary write break the import */ }

                log.End(false);
                var logFilePath = log.FilePath;

                // Capture the results before marshaling the final dialogs to the UI thread.
                var finalCreated = createdCount;
                var finalUpdated = updatedCount;
                var wasAborted = _wasAborted;
                int finalErrorCount = eventLogEntries.Count;
                // Invoke blocks the worker until the user closes these dialogs, so the finally in
                // the import method that clears IsProcessing runs only after them.
                System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                {
                    IsProcessing = false;
                    if (wasAborted)
                    {
                        PopupService.Instance.ShowSuccess("Data Import", "Data Import Terminated");
                    }
                    else
                    {
                        PopupService.Instance.ShowSuccess("Data Import",
                            "Item Serial No. Opening References Imported Successfully\n" +
                            $"New items created: {finalCreated}\n" +
                            $"Existing items updated: {finalUpdated}");
                    }

                    // The error file is offered only when rows were logged and the file exists; a
                    // failure to open it is ignored.
                    if (finalErrorCount > 0 && !string.IsNullOrEmpty(logFilePath) && File.Exists(logFilePath))
                    {
                        if (PopupService.Instance.AskYesNo(
                            "Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?",
                            "Show Errors !"))
                        {
                            try { System.Diagnostics.Process.Start(logFilePath); } catch { }
                        }
                    }
                });
            }
            catch
            {
                // The failing row is logged before the rethrow. The exception then faults the
                // worker task, and import shows it.
                try { logError($"Error In Line No {currentExcelRow} Of {sourceLabel} Sheet"); } catch { }
                throw; // Re-raise for higher-level exception handlers
            }
            } // end of using (var log)
        }

        // Groups one item's Excel rows into a single OPMCStockDetail per warehouse and
        // upserts the item. If the named Item already exists in the DB, its existing
        // OPStockDetails are merged into; otherwise a new Item DTO skeleton is built.
        private void processItemSerialNos(
            string itemName,
            List<ItemSerialNoDetail> rawSerialNos,
            ImportErrorLogger log,
            Action<string> logError,
            int boundaryRow,
            string sourceLabel,
            ref int createdCount,
            ref int updatedCount,
            ref int globalGridSN)
        {
            // errStr is shared by the warehouse checks and the create or modify call. It is
            // cleared after each warehouse warning so a leftover message cannot be reported as an
            // item error.
            string errStr = "";

            // Make sure every warehouse in this batch exists.
            foreach (var distinctMc in rawSerialNos.Select(b => decodeMcFromNarration(b.Remark).Item1)
                                                   .Where(n => !string.IsNullOrWhiteSpace(n))
                                                   .Distinct(StringComparer.OrdinalIgnoreCase)
                                                   .ToList())
            {
                // Each distinct warehouse in the batch, compared case-insensitively, is checked
                // once. Failures are logged as warnings, and the item save still goes ahead.
                try
                {
                    ensureMcExists(distinctMc, ref errStr);
                    if (!string.IsNullOrEmpty(errStr))
                    {
                        logError($"Warning - Warehouse '{distinctMc}': {errStr}");
                        errStr = ""; // Don't let it taint createItem/modifyItem errStr
                    }
                }
                catch (Exception ex)
                {
                    logError($"Warning - Could not create Warehouse '{distinctMc}': {ex.Message}");
                }
            }

            // Within-batch duplicate detection.
            var seenSerials = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A serial number repeated within one item's batch, ignoring case, rejects the whole
            // item: nothing is saved, and the log cites the item's last row rather than the
            // duplicate's row.
            foreach (var bundle in rawSerialNos)
            {
                if (!seenSerials.Add(bundle.SerialNo))
                {
                    logError($"Item -Duplicate Serial No.( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }
            }

            // Try to load the existing item first.
            ItemDTO existingDto = null;
            try
            {
                // A failed lookup is treated as not found, so the item is then built as new.
                existingDto = _itemService.getItemByName(itemName);
            }
            catch
            {
            }
            // An existing record with a blank name is also treated as new.
            bool isNewItem = existingDto == null || string.IsNullOrWhiteSpace(existingDto.Name);

            // Build the candidate DTO.
            ItemDTO dto = isNewItem ? buildNewItemDto(itemName) : existingDto;

            // Set on existing items too, so every saved item ends up with serial tracking enabled.
            dto.MaintainItemSrNoTracking = true;

            if (dto.OPStockDetails == null)
                dto.OPStockDetails = new List<OPMCStockDetail>();

            // Group serial-no bundles by warehouse name (one OPMCStockDetail per MC).
            var serialNosByMc = rawSerialNos
                .GroupBy(b => decodeMcFromNarration(b.Remark).Item1, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);

            // Delete-for-other-warehouses checkbox:
            // with the warehouse box shown, replace all existing warehouse rows;
            // otherwise drop only the warehouse rows this batch doesn't cover.
            bool isWarehouseVisible = IsWarehouseVisible;
            // Worked cases with existing rows Main and Shop and a batch for Shop. Box shown and
            // checkbox on clears both rows and adds Shop back from the batch; box hidden and
            // checkbox on drops Main and updates Shop. With the checkbox off, both rows are kept
            // and Shop is updated.
            bool deleteOtherWh = DeleteSrNoOpRefForOtherWarehouses;
            bool replaceAllGodowns = isWarehouseVisible && deleteOtherWh;
            bool deleteImportedWarehouseRowsOnly = !isWarehouseVisible && deleteOtherWh;
            if (replaceAllGodowns)
                dto.OPStockDetails.Clear();
            else if (deleteImportedWarehouseRowsOnly)
                dto.OPStockDetails.RemoveAll(d => !serialNosByMc.ContainsKey(d.MCName));

            // Continue numbering after the existing rows.
            int nextSortOrder = dto.OPStockDetails.Count + 1;

            // Each warehouse group either replaces a matching stock row or adds a new one.
            foreach (var mcGroup in serialNosByMc)
            {
                string mcName = mcGroup.Key;
                var serialNos = mcGroup.Value;

                // Resolve the MC master code once per group; stamped on the bundles and
                // on the OPMCStockDetail.
                int mcCode = 0;
                // Resolved after ensureMcExists, so a warehouse created for this batch can be
                // found; 0 is used if the lookup throws.
                try { mcCode = _masterService.getMasterCodeByNameOrAlias(mcName, MasterConstants.MC_MAST); }
                catch { mcCode = 0; }

                // Aggregate stock fields from serial bundles
                double totalMainQty = 0;
                double totalAltQty = 0;
                double totalAmount = 0; // sum of per-bundle MainUnitPrice -> OPMCStockDetail.Amount

                var bundlesForMc = new List<ItemSerialNoDetail>();
                foreach (var bundle in serialNos)
                {
                    // Decoding strips the warehouse prefix and leaves the original empty narration
                    // in Remark.
                    bundle.Remark = decodeMcFromNarration(bundle.Remark).Item2;
                    bundle.GridSN = globalGridSN++;
                    bundle.MCCode = mcCode; // per-bundle warehouse attribution
                    bundle.tmpMCCode = mcCode;

                    // Three serials with alternate cells 2, blank and 0 give totalAltQty 2 + 1 + 1
                    // = 4 and totalMainQty 3.
                    if (bundle.AltQty == 0) bundle.AltQty = bundle.MainQty;

                    totalMainQty += 1;
                    totalAltQty += bundle.AltQty;
                    totalAmount += bundle.MainUnitPrice;
                    bundlesForMc.Add(bundle);
                }


                var existingMcDetail = dto.OPStockDetails
                    .FirstOrDefault(d => string.Equals(d.MCName, mcName, StringComparison.OrdinalIgnoreCase));

                // A matching row (by name, ignoring case) has its serial list and quantities
                // replaced, not added to. Its Amount changes only when Overwrite Stock Value is on
                // and the sum is non-zero.
                if (existingMcDetail != null)
                {
                    // Existing warehouse row: its serial numbers and quantities are replaced
                    // by this batch.
                    existingMcDetail.tmpMCCode = mcCode;
                    existingMcDetail.ItemSerialNoEntries = bundlesForMc;
                    existingMcDetail.OPStockMainUnit = totalMainQty;
                    existingMcDetail.OPStockAltUnit = totalAltQty;
                    if (OverwriteStockValue && totalAmount != 0)
                        existingMcDetail.Amount = totalAmount;
                }
                else
                {
                    // New warehouse row: after a full replace, the amount is kept only when
                    // Overwrite Stock Value is on and the amount is non-zero.
                    double newMcAmount = totalAmount;
                    // Without a full replace, a new row keeps its summed amount whatever Overwrite
                    // Stock Value says.
                    if (replaceAllGodowns)
                    {
                        if (!OverwriteStockValue || totalAmount == 0)
                            newMcAmount = 0;
                    }

                    dto.OPStockDetails.Add(new OPMCStockDetail
                    {
                        SrNo = nextSortOrder++,
                        MCName = mcName,
                        tmpMCCode = mcCode,
                        OPStockMainUnit = totalMainQty,
                        OPStockAltUnit = totalAltQty,
                        Amount = newMcAmount,
                        ItemSerialNoEntries = bundlesForMc
                    });
                }
            }

            // Recompute item-level totals from MC details.
            double grandTotalMainQty = dto.OPStockDetails.Sum(d => d.OPStockMainUnit);
            // The totals include warehouse rows this batch left untouched, so the item's opening
            // stock covers all of its warehouses.
            double grandTotalAltQty = dto.OPStockDetails.Sum(d => d.OPStockAltUnit);
            double grandTotalAmount = dto.OPStockDetails.Sum(d => d.Amount);

            // Quantities are stored as text in general (G) format; a total of 3 becomes the text
            // 3.
            dto.OPStockInMainUnit = grandTotalMainQty.ToString("G");
            dto.OPStockInAltUnit = grandTotalAltQty.ToString("G");
            dto.OPAmount = grandTotalAmount;

            // Derive conversion factor from total qtys if both > 0.
            if (grandTotalMainQty != 0 && grandTotalAltQty != 0)
            {
                // Uses the same Main-prefix rule as saveConfigToDb and buildNewItemDto. Mode 2
                // derives the factor through the inverse of main over alternate, mode 1 from
                // alternate over main, both via CommonFnc.DivideNum.
                int conType = !string.IsNullOrWhiteSpace(ConType) &&
                              ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
                double conFactor;
                if (conType == 2)
                {
                    double inverted = CommonFnc.DivideNum(grandTotalMainQty, grandTotalAltQty, -1);
                    conFactor = CommonFnc.DivideNum(1, inverted, -1);
                }
                else
                {
                    conFactor = CommonFnc.DivideNum(grandTotalAltQty, grandTotalMainQty, -1);
                }
                dto.ConversionFactor = conFactor;
                dto.ConFactor = conFactor;
            }

            // Create or modify.
            if (isNewItem)
            {
                // Checked per item because import only required one of the two rights; an item
                // that needs the missing right is logged and skipped.
                if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST).Invoke())
                {
                    logError($"Item -You are not allowed to create Item master( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }
                bool created;
                try
                {
                    // createItem reports its reason through errStr. When it returns false, that
                    // reason is logged with the item's last row.
                    created = _itemService.createItem(dto, ref errStr);
                }
                catch (Exception ex)
                {
                    logError($"Item -createItem failed - {ex.Message}( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }

                if (!created)
                {
                    logError($"Item -{errStr}( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }
                createdCount++;
            }
            else
            {
                if (!MasterPolicy.canModify(MasterConstants.ITEM_MAST).Invoke())
                {
                    logError($"Item -You are not allowed to modify Item master( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }
                bool modified;
                try
                {
                    // The existing name is passed with the DTO. updatedCount grows only on
                    // success.
                    modified = _itemService.modifyItem(itemName, dto, ref errStr);
                }
                catch (Exception ex)
                {
                    logError($"Item -modifyItem failed - {ex.Message}( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }

                if (!modified)
                {
                    logError($"Item -{errStr}( Row No.-{boundaryRow} Of {sourceLabel})");
                    return;
                }
                updatedCount++;
            }
        }

        /// <summary>
        /// New items take their group, units and conversion mode from the form's default fields,
        /// trimmed. The code-style and name-style properties get the same text, and AltUnitReq is
        /// on only when an alternate unit was given.
        /// </summary>
        private ItemDTO buildNewItemDto(string itemName)
        {
            int conType = 1; // CFMode.AltByMain default
            if (!string.IsNullOrWhiteSpace(ConType) &&
                ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
            {
                conType = 2; // CFMode.MainByAlt
            }

            return new ItemDTO
            {
                MasterType = MasterConstants.ITEM_MAST,
                Name = itemName,
                PrintName = itemName,
                ParentGroup = ParentGroup?.Trim() ?? "",
                ParentGrpName = ParentGroup?.Trim() ?? "",
                MainUnit = Unit?.Trim() ?? "",
                MainUnitName = Unit?.Trim() ?? "",
                AltUnit = AltUnit?.Trim() ?? "",
                AltUnitName = AltUnit?.Trim() ?? "",
                AltUnitReq = !string.IsNullOrWhiteSpace(AltUnit),
                ConFactorType = (short)conType,
                Source = 2,
                MaintainItemSrNoTracking = true,
                SrNoManualGeneration = true,
                OPStockDetails = new List<OPMCStockDetail>()
            };
        }

        /// <summary>
        /// Looks the warehouse up by name and creates it only when no record with a non-blank name
        /// comes back. A lookup exception counts as not found, and a save exception is turned into
        /// errStr text.
        /// </summary>
        private void ensureMcExists(string mcName, ref string errStr)
        {
            if (string.IsNullOrWhiteSpace(mcName)) return;

            MCMastDTO existingMc = null;
            try
            {
                existingMc = _mcMastService.getMCMasterByName(MasterConstants.MC_MAST, mcName);
            }
            catch (Exception)
            {
                existingMc = null;
            }

            if (existingMc != null && !string.IsNullOrWhiteSpace(existingMc.Name))
                return; // already exists

            // Create new warehouse; save errors come back in errStr.
            var newMc = new MCMastDTO
            {
                MasterType = MasterConstants.MC_MAST,
                Name = mcName,
                PrintName = mcName,
                StockBelongsToYou = true
            };
            try { _mcMastService.saveMCMaster(newMc, ref errStr); }
            catch (Exception ex) { errStr = "saveMCMaster threw: " + ex.Message; }
        }

        /// <summary>
        /// Returns the 1-based column of the first PickedFields entry for the field, ignoring case,
        /// or 0 when the field is unmapped; processDataRows tests colMcName &gt; 0 for that reason.
        /// </summary>
        private int getColumnIndexForField(string fieldName)
        {
            foreach (var item in PickedFields)
            {
                if (string.Equals(item.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return excelColumnToIndex(item.Col);
                }
            }
            return 0;
        }

        // Simple Excel-column-name → 1-based numeric index (A→1, Z→26, AA→27 etc.)
        private static int excelColumnToIndex(string col)
        {
            // Any character outside A to Z makes the whole result 0. For example, ab becomes AB,
            // then 1 * 26 + 2 = 28.
            if (string.IsNullOrWhiteSpace(col)) return 0;
            col = col.Trim().ToUpperInvariant();
            int result = 0;
            foreach (char c in col)
            {
                if (c < 'A' || c > 'Z') return 0;
                result = result * 26 + (c - 'A' + 1);
            }
            return result;
        }

        // The warehouse name travels in Remark ahead of the narration until the rows
        // are grouped by warehouse.
        private const string McSeparator = "\u001F";

        /// <summary>
        /// A warehouse named Shop with an empty narration encodes as Shop followed by the
        /// separator. Decoding splits at the first separator and gives back Shop and an empty
        /// narration.
        /// </summary>
        private static string encodeMcInNarration(string mcName, string narration) => mcName + McSeparator + narration;

        /// <summary>Returns the warehouse name embedded by encodeMcInNarration, defaulting to "" if untagged.</summary>
        private static (string mcName, string narration) decodeMcFromNarration(string encoded)
        {
            // Text without the separator gives an empty warehouse name and the whole text as
            // narration, so such a row would group under the empty name.
            if (string.IsNullOrEmpty(encoded)) return ("", "");
            int separatorIdx = encoded.IndexOf(McSeparator, StringComparison.Ordinal);
            if (separatorIdx < 0) return ("", encoded);
            return (encoded.Substring(0, separatorIdx), encoded.Substring(separatorIdx + 1));
        }

        // Esc-key abort semantics. Only effective while IsProcessing;
        // otherwise no-op. After user confirms, the run is marked aborted — the
        // processing loop sees this at its next iteration and stops; items already
        // saved are kept and the end dialog reports the termination.
        public void abortImport()
        {
            if (!IsProcessing) return;
            if (PopupService.Instance.AskYesNo("Do you want to abort the operation", "Abort confirmation !"))
            {
                // IsProcessing stays set until the worker ends, so neither a new import nor back
                // navigation can start while it runs. The flag also chooses between the
                // "Terminated" message and the success message.
                _wasAborted = true;
            }
        }

        // Back navigation: aborts a running import, otherwise goes back.
        public void quitRec()
        {
            // While a run is active, the back command only offers to abort and does not navigate;
            // going back needs another press after the run ends.
            if (IsProcessing)
            {
                abortImport();
                return;
            }
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }
        #endregion
    }
}
