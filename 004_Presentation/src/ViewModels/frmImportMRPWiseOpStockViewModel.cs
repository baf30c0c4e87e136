/*
 * Drives a WPF form that imports MRP-wise opening stock for items from an Excel file or a Google
 * Sheet, creating or updating item masters and warehouse masters as it goes. The constructor fills
 * the option lists, restores the last saved field mapping and settings from the import-config
 * repository, and applies company settings that hide or disable parts of the form. The import
 * command checks rights, validates the form, saves the settings back, and then reads the chosen
 * sheet on a separate STA thread into an in-memory grid. processDataRows walks that grid row by
 * row, buffers consecutive rows of one item, and hands each finished item to
 * processMRPWiseOpStock, which merges the rows into the item's per-warehouse stock lines and saves
 * it. IsProcessing and the volatile abort flag are shared between the UI thread and the worker,
 * and several property setters marshal their updates back to the UI dispatcher.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public class frmImportMRPWiseOpStockViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True only while the constructor runs; the toggle setters check it so that restoring
        /// saved settings neither overwrites the restored path and rows nor queues the Google Sheet
        /// instructions popup.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Set while an instructions popup is queued on the dispatcher and not yet shown, so
        /// repeated Google Sheet selections in the meantime queue it only once.
        /// </summary>
        private bool _googleSheetPopupQueued;
        /// <summary>
        /// Excel starts selected; through the two toggle setters exactly one of these flags stays
        /// true.
        /// </summary>
        private bool _isExcelSelected = true;
        private bool _isGoogleSheetSelected;
        private bool _isGoogleSheetEnabled = true;
        private string _excelField;
        private string _selectedFieldInBusy;
        private string _parentGroup;
        private string _unit;
        private string _altUnit;
        private string _conType;
        private string _warehouse;
        /// <summary>
        /// Both options are read per item in processMRPWiseOpStock, when the stock lines of an item
        /// are merged.
        /// </summary>
        private bool _overwriteStockValue = true;
        private bool _deleteOpStockForOtherWarehouses;
        private string _excelFilePath;
        /// <summary>
        /// Kept as strings because they bind to text boxes; validateForm and the import methods
        /// parse them. An end row of 0 leaves the last data row to be found by the reader.
        /// </summary>
        private string _excelSheetNo = "1";
        private string _startRow = "1";
        private string _endRow = "0";
        private bool _isProcessing;
        /// <summary>
        /// Written by abortImport on the UI thread and read by the worker thread on every row;
        /// volatile makes each read see the latest write.
        /// </summary>
        private volatile bool _wasAborted;
        private string _statusText = "";
        private bool _isAltUnitVisible = true;
        private bool _isConTypeVisible = true;
        private bool _isParentGroupVisible = true;
        private bool _isUnitVisible = true;
        private bool _isWarehouseVisible = true;
        private bool _isExcelSheetNoVisible = true;
        private bool _isBrowseButtonVisible = true;
        private string _excelFilePathLabel = "Excel File Path";

        /// <summary>
        /// Created once in the constructor; _masterService in particular is used both from the UI
        /// thread during validation and from the import worker thread.
        /// </summary>
        private readonly ItemService _itemService;
        private readonly MCMastService _mcMastService;
        private readonly MasterService _masterService;

        /// <summary>
        /// Cache of the last configuration loaded or saved. The two toggle helpers restore from it,
        /// and only the link matching _configImportType (0 for Excel, 1 for Google Sheet, as
        /// saveConfigToDb writes it) is filled.
        /// </summary>
        private int _configImportType;
        private string _configExcelFilePath = "";
        private string _configGoogleSheetLink = "";
        private string _configStartRow = "1";
        private string _configEndRow = "0";
        /// <summary>
        /// saveConfigToDb stores this as the sheet number for a Google Sheet import, where the
        /// sheet box is hidden and its text is not used.
        /// </summary>
        private short _configExcelSheetNo = 1;

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raised with the caller's property name by default; setters pass other names explicitly
        /// for derived properties such as ImportFrom and IsNotProcessing.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null!)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        //  ── Top bar ───────────────────────────────────────────────────────
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // ── Import-from toggle buttons ────────────────────────────────────
        public bool IsExcelSelected
        {
            get => _isExcelSelected;
            set
            {
                // allow only one toggle on at a time
                if (!value && !_isGoogleSheetSelected) { onPropertyChanged(); return; }
                // The field is assigned before Google Sheet is switched off below; otherwise that
                // setter's own guard would see neither toggle on and refuse.
                _isExcelSelected = value;
                onPropertyChanged();
                onPropertyChanged(nameof(ImportFrom));
                // Keep mutual exclusion at source.
                if (value && _isGoogleSheetSelected)
                    IsGoogleSheetSelected = false;
                // Runs after the other toggle has been switched off, so the label and visibility
                // follow the final state.
                updateVisibilityBasedOnImportFrom();
                // Only a user switch to Excel restores Excel values; during construction the
                // values already loaded from the configuration stay as they are. Clearing the
                // popup flag lets a later Google Sheet selection queue the instructions again.
                if (!_loading && value)
                {
                    _googleSheetPopupQueued = false;
                    applyExcelToggleValues();
                }
            }
        }

        public bool IsGoogleSheetSelected
        {
            get => _isGoogleSheetSelected;
            set
            {
                // allow only one toggle on at a time
                if (!value && !_isExcelSelected) { onPropertyChanged(); return; }
                // Assigned before Excel is switched off below, for the same reason as in the Excel
                // setter: the Excel guard refuses unless this flag is already true.
                _isGoogleSheetSelected = value;
                onPropertyChanged();
                onPropertyChanged(nameof(ImportFrom));
                // Keep mutual exclusion at source.
                if (value && _isExcelSelected)
                    IsExcelSelected = false;
                updateVisibilityBasedOnImportFrom();
                // Only a user switch restores the saved Google Sheet link and rows; while loading
                // they are left untouched.
                if (!_loading && value)
                {
                    applyGoogleSheetToggleValues();
                }
                // Show the "how to import" instructions once the toggle has settled.
                if (!_loading && value && !_googleSheetPopupQueued)
                {
                    // The flag is set before queuing and cleared inside the callback. ContextIdle
                    // sits below render and data-binding priority in the dispatcher queue, so the
                    // popup appears only after the toggle and dependent fields have been updated
                    // on screen.
                    _googleSheetPopupQueued = true;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _googleSheetPopupQueued = false;
                        PopupService.Instance.ShowInfo("Import Google Sheet!!",
                            "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                            "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                            "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                            "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                            "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                            "5. Specify Start and End rows and Press Import Button.", null);
                    }), DispatcherPriority.ContextIdle);
                }
            }
        }

        /// <summary>
        /// In this class only applyGoogleSheetRestrictions changes it, from the company's Google
        /// Drive setting.
        /// </summary>
        public bool IsGoogleSheetEnabled
        {
            get => _isGoogleSheetEnabled;
            set
            {
                _isGoogleSheetEnabled = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Derived from the Google Sheet flag alone; other code compares it against the literal
        /// "Google Sheet" to pick the source.
        /// </summary>
        public string ImportFrom
            => IsGoogleSheetSelected ? "Google Sheet" : "Excel File";

        /// <summary>
        /// Restores the saved Excel path and rows when the saved configuration was
        /// for Excel; otherwise resets the source fields to their defaults.
        /// </summary>
        private void applyExcelToggleValues()
        {
            // 0 is the Excel import type saveConfigToDb writes; restoring keeps ExcelSheetNo as it
            // is.
            if (_configImportType == 0)
            {
                ExcelFilePath = _configExcelFilePath ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
                return;
            }
            // The saved settings belong to a Google Sheet import, so the Excel fields start blank
            // with sheet 1, start row 1 and end row 0.
            ExcelFilePath = "";
            ExcelSheetNo = "1";
            StartRow = "1";
            EndRow = "0";
        }

        /// <summary>
        /// Google Sheet counterpart of applyExcelToggleValues.
        /// </summary>
        private void applyGoogleSheetToggleValues()
        {
            // 1 is the Google Sheet import type; the link is stored in the same ExcelFilePath
            // column as an Excel path.
            if (_configImportType == 1)
            {
                ExcelFilePath = _configGoogleSheetLink ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
                return;
            }
            // With a stored Excel configuration the link starts blank with rows 1 and 0;
            // ExcelSheetNo keeps its value since the sheet box is hidden for Google Sheet.
            ExcelFilePath = "";
            StartRow = "1";
            EndRow = "0";
        }

        public string ExcelField
        {
            get => _excelField;
            set
            {
                _excelField = value;
                onPropertyChanged();
            }
        }

        public string SelectedFieldInBusy
        {
            get => _selectedFieldInBusy;
            set
            {
                _selectedFieldInBusy = value;
                onPropertyChanged();
                // Recomputes warehouse visibility from PickedFields, not from this value, so it
                // refreshes whenever the selection changes.
                updateWarehouseVisibility();
            }
        }

        public string ParentGroup
        {
            get => _parentGroup;
            set
            {
                _parentGroup = value;
                onPropertyChanged();
            }
        }

        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                onPropertyChanged();
            }
        }

        public string AltUnit
        {
            get => _altUnit;
            set
            {
                _altUnit = value;
                onPropertyChanged();
            }
        }

        public string ConType
        {
            get => _conType;
            set
            {
                _conType = value;
                onPropertyChanged();
            }
        }

        public string Warehouse
        {
            get => _warehouse;
            set
            {
                _warehouse = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// When on, a non-zero imported amount replaces the amount of an existing warehouse line; a
        /// zero total never overwrites.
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

        /// <summary>
        /// When on, existing stock lines for warehouses absent from the imported rows are removed
        /// before merging; if the Warehouse field is also visible, every existing line is removed.
        /// </summary>
        public bool DeleteOpStockForOtherWarehouses
        {
            get => _deleteOpStockForOtherWarehouses;
            set
            {
                _deleteOpStockForOtherWarehouses = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Holds either a local file path or a Google Sheet URL, depending on the selected source;
        /// validateForm may append .xls to it.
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

        /// <summary>
        /// Only shown for Excel, yet validateForm checks it for both sources.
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

        public string StartRow
        {
            get => _startRow;
            set
            {
                _startRow = value;
                onPropertyChanged();
            }
        }

        public string EndRow
        {
            get => _endRow;
            set
            {
                _endRow = value;
                onPropertyChanged();
            }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                // Setting from the import worker thread is forwarded synchronously with Invoke, so
                // the worker continues only after the UI holds the new value.
                Dispatcher dispatcher = Application.Current?.Dispatcher;
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(() => IsProcessing = value);
                    return;
                }
                _isProcessing = value;
                onPropertyChanged();
                // IsNotProcessing is computed from the field, so it needs its own notice; the
                // command is re-queried right after so the Import button enables or disables with
                // the same value.
                onPropertyChanged(nameof(IsNotProcessing));
                (ImportCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        public bool IsNotProcessing => !_isProcessing;

        public string StatusText
        {
            get => _statusText;
            set
            {
                // Status updates from the worker are posted with BeginInvoke and do not block it;
                // posts at the same priority run in order, so the last status written is the one
                // shown.
                Dispatcher dispatcher = Application.Current?.Dispatcher;
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke(new Action(() => StatusText = value));
                    return;
                }
                _statusText = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Follows CompSettings.AlternateUnit; when false the alternate unit is neither validated
        /// nor saved.
        /// </summary>
        public bool IsAltUnitVisible
        {
            get => _isAltUnitVisible;
            set
            {
                _isAltUnitVisible = value;
                onPropertyChanged();
            }
        }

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
        /// In this class it is changed only by loadConfigFromDb, according to whether the saved
        /// configuration held a parent group. When false, validateForm skips the group and
        /// saveConfigToDb stores 0 for it.
        /// </summary>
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
        /// Like the parent group, set only by loadConfigFromDb in this class; when false the unit
        /// is neither required nor saved.
        /// </summary>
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
        /// False when MC_NAME is among the picked fields, because each row then names its own
        /// warehouse; when true, a default warehouse is required and rows take it if multiple
        /// godowns are on.
        /// </summary>
        public bool IsWarehouseVisible
        {
            get => _isWarehouseVisible;
            set
            {
                _isWarehouseVisible = value;
                onPropertyChanged();
            }
        }

        public bool IsExcelSheetNoVisible
        {
            get => _isExcelSheetNoVisible;
            set
            {
                _isExcelSheetNoVisible = value;
                onPropertyChanged();
            }
        }

        public bool IsBrowseButtonVisible
        {
            get => _isBrowseButtonVisible;
            set
            {
                _isBrowseButtonVisible = value;
                onPropertyChanged();
            }
        }

        public string ExcelFilePathLabel
        {
            get => _excelFilePathLabel;
            set
            {
                _excelFilePathLabel = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Option lists bound to the form's pickers, filled once in initializeCollections. The
        /// field list loses each field as it is picked and regains it when unpicked.
        /// </summary>
        public ObservableCollection<string> ExcelFieldOptions { get; set; }
        public ObservableCollection<string> FieldsInBusyOptions { get; set; }
        public ObservableCollection<string> ParentGroupOptions { get; set; }
        public ObservableCollection<string> UnitOptions { get; set; }
        public ObservableCollection<string> AltUnitOptions { get; set; }
        public ObservableCollection<string> ConTypeOptions { get; set; }
        public ObservableCollection<string> WarehouseOptions { get; set; }
        /// <summary>
        /// Ordered field-to-column mapping; processDataRows looks up each known field here, and
        /// this order is the order saved to the configuration.
        /// </summary>
        public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

        public ICommand ImportCommand { get; }

        public frmImportMRPWiseOpStockViewModel()
        {
            // Held for the whole constructor so the toggle setters triggered by loadConfigFromDb
            // and applyGoogleSheetRestrictions skip their user-only side effects.
            _loading = true;
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Import MRP-wise Stock Details From Excel/Google Sheet",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCommandExecute, null)
            };
            _itemService = new ItemService();
            _mcMastService = new MCMastService();
            _masterService = new MasterService();
            // Order matters: the lists must exist before loadConfigFromDb removes restored picks
            // from them, and applyGoogleSheetRestrictions runs after the configuration so it can
            // turn a restored Google Sheet selection back to Excel when Drive documents are
            // disabled.
            initializeCollections();
            loadConfigFromDb();
            applyAlternateUnitVisibility();
            applyGoogleSheetRestrictions();
            ImportCommand = new RelayCommand(import, _ => !IsProcessing);
            _loading = false;
        }

        /// <summary>
        /// Back behaves like quitRec: during an import it asks to abort instead of leaving.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            quitRec();
        }

        private void initializeCollections()
        {
            // Column letters A .. IV
            ExcelFieldOptions = new ObservableCollection<string>();
            // Builds spreadsheet column names for columns 1 to 256 in bijective base 26: each pass
            // takes the last letter from (n-1) mod 26, then drops it. For 28: offset 1 gives B,
            // remaining (28-1)/26 = 1; offset 0 gives A, so "AB". For 256: offset 21 gives V,
            // remaining 235/26 = 9, then I, so "IV". excelColumnToIndex reverses this.
            for (int column = 1; column <= 256; column++)
            {
                int remaining = column;
                string letters = string.Empty;
                while (remaining > 0)
                {
                    int offset = (remaining - 1) % 26;
                    letters = Convert.ToChar(65 + offset) + letters;
                    remaining = (remaining - offset) / 26;
                }
                ExcelFieldOptions.Add(letters);
            }

            // The fixed field names processDataRows looks for; picking a field removes it from
            // this list.
            FieldsInBusyOptions = new ObservableCollection<string>
            {
                "ITEM_NAME/ITEM_ALIAS", "MC_NAME", "MRP", "SALE_PRICE", "SALE_PRICE_CAT_A",
                "OPSTOCK_MAINQTY", "OPSTOCK_ALTQTY", "AMOUNT"
            };
            // Unit and alternate unit lists come from the same unit query but are separate
            // collections, so each picker holds its own items.
            ParentGroupOptions = new ObservableCollection<string>(loadItemGroupNames());
            UnitOptions = new ObservableCollection<string>(loadUnitNames());
            AltUnitOptions = new ObservableCollection<string>(loadUnitNames());
            ConTypeOptions = new ObservableCollection<string> { "Alt./Main", "Main/Alt." };
            WarehouseOptions = new ObservableCollection<string>(loadWarehouseNames());
            PickedFields = new ObservableCollection<PickedFieldItem>();
        }

        /// <summary>
        /// Reads the first 5000 entries of the item group master ordered by name, keeps each row's
        /// non-blank C1 value and sorts them; any failure yields an empty list so the form still
        /// opens.
        /// </summary>
        private List<string> loadItemGroupNames()
        {
            try
            {
                return new MastListingService()
                    .getMastListPaged(MasterConstants.IGRP_MAST, 0, 5000, null, null, null, null, "Name", true, null).Item1
                    .Select(d => d.C1)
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
        /// Same query against the unit master, feeding both unit pickers.
        /// </summary>
        private List<string> loadUnitNames()
        {
            try
            {
                return new MastListingService()
                    .getMastListPaged(MasterConstants.UNIT_MAST, 0, 5000, null, null, null, null, "Name", true, null).Item1
                    .Select(d => d.C1)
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
        /// Same query against MC_MAST, giving the Warehouse choices.
        /// </summary>
        private List<string> loadWarehouseNames()
        {
            try
            {
                return new MastListingService()
                    .getMastListPaged(MasterConstants.MC_MAST, 0, 5000, null, null, null, null, "Name", true, null).Item1
                    .Select(d => d.C1)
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
        /// Adds a pick only when both a field and a column are given. The field leaves the
        /// available list, but the column stays selectable, so two fields can share one column.
        /// Warehouse visibility is not recomputed here; refreshWarehouseVisibility or the
        /// SelectedFieldInBusy setter recompute it.
        /// </summary>
        public void moveFieldToRight(string fieldName, string excelField)
        {
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(excelField))
                return;

            if (FieldsInBusyOptions.Contains(fieldName))
                FieldsInBusyOptions.Remove(fieldName);
            PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = excelField });
            ExcelField = string.Empty;
        }

        /// <summary>
        /// Undoes only the most recent pick, last in first out. The field returns to the end of the
        /// available list, not to its earlier position; with no picks nothing happens.
        /// </summary>
        public void moveFieldToLeft()
        {
            if (PickedFields.Count > 0)
            {
                PickedFieldItem last = PickedFields[PickedFields.Count - 1];
                FieldsInBusyOptions.Add(last.PickedField);
                PickedFields.RemoveAt(PickedFields.Count - 1);
            }
        }

        public string resolveFieldInBusyCanonical(string typed)
        {
            return resolveCanonical(typed, FieldsInBusyOptions);
        }

        public string resolveExcelFieldCanonical(string typed)
        {
            return resolveCanonical(typed, ExcelFieldOptions);
        }

        /// <summary>
        /// Case-insensitive exact match returning the option's own spelling, so a typed "ab"
        /// becomes "AB"; blank input, a null list or no match gives an empty string. Partial
        /// matches never count.
        /// </summary>
        private static string resolveCanonical(string typed, IEnumerable<string> options)
        {
            if (string.IsNullOrWhiteSpace(typed) || options == null)
                return string.Empty;

            foreach (string option in options)
            {
                if (string.Equals(option, typed, StringComparison.OrdinalIgnoreCase))
                    return option;
            }
            return string.Empty;
        }

        private void updateVisibilityBasedOnImportFrom()
        {
            if (string.IsNullOrEmpty(ImportFrom))
                return;

            // The Browse button is also hidden when the online flag in GlobalVars is set, leaving
            // only a typed path.
            bool isGoogleSheet = ImportFrom == "Google Sheet";
            IsExcelSheetNoVisible = !isGoogleSheet;
            IsBrowseButtonVisible = !isGoogleSheet && !GlobalVars.BusyOnline;
            ExcelFilePathLabel = isGoogleSheet ? "Google Sheet URL" : "Excel File Path";
        }

        private void applyAlternateUnitVisibility()
        {
            // Alternate unit and conversion type are shown together; when hidden, validateForm
            // skips them and saveConfigToDb stores 0 for both.
            bool alternateUnit = CompSettings.AlternateUnit;
            IsAltUnitVisible = alternateUnit;
            IsConTypeVisible = alternateUnit;
        }

        private void applyGoogleSheetRestrictions()
        {
            // With Drive documents disabled the Google Sheet toggle is disabled and the selection
            // moved to Excel. If Google Sheet is on, switching it off directly is refused by its
            // guard while Excel is off; setting Excel on then turns Google Sheet off through the
            // mutual exclusion.
            if (CompSettings.EnableDocsInGoogleDrive)
            {
                IsGoogleSheetEnabled = true;
                return;
            }
            IsGoogleSheetEnabled = false;
            if (IsGoogleSheetSelected)
                IsGoogleSheetSelected = false;
            if (!IsExcelSelected)
                IsExcelSelected = true;
        }

        private void updateWarehouseVisibility()
        {
            // Hides the default warehouse as soon as any picked field is MC_NAME.
            bool mcNamePicked = isMcNameFieldSelected();
            IsWarehouseVisible = !mcNamePicked;
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison, whereas getColumnIndexForField ignores case.
        /// </summary>
        public bool isMcNameFieldSelected()
        {
            foreach (PickedFieldItem item in PickedFields)
            {
                if (item.PickedField == "MC_NAME")
                    return true;
            }
            return false;
        }

        public void refreshWarehouseVisibility()
        {
            updateWarehouseVisibility();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which gets its own popup;
        /// true means every check passed.
        /// </summary>
        private bool validateForm()
        {
            PopupService popup = PopupService.Instance;

            if (string.IsNullOrWhiteSpace(ImportFrom))
            {
                popup.FieldInvalidMsg("Please select import mode.", "Invalid Data !!");
                return false;
            }

            bool isGoogleSheet = ImportFrom == "Google Sheet";
            // One path box serves both sources, so the empty-path message names the active one.
            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                if (isGoogleSheet)
                    popup.ShowWarning("Invalid Data !", "Please provide the url for google sheet !", null);
                else
                    popup.FieldInvalidMsg("Please specify Excel file path.", "Invalid Data !!");
                return false;
            }

            if (!isGoogleSheet)
            {
                // A path without an extension gets .xls appended, and the changed path stays in
                // the form and is saved with the configuration; "stock" becomes "stock.xls" before
                // the existence check.
                if (!Path.HasExtension(ExcelFilePath))
                    ExcelFilePath += ".xls";
                if (!File.Exists(ExcelFilePath))
                {
                    popup.ShowWarning("Invalid File Path", "File Specified Does Not Exist", null);
                    return false;
                }
            }
            else if (string.IsNullOrEmpty(GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath)))
            {
                popup.ShowWarning("Invalid Data !", "Please provide the url for google sheet !", null);
                return false;
            }

            // Applies to both sources even though the sheet box is hidden for Google Sheet.
            if (!int.TryParse(ExcelSheetNo, out int sheetNo) || sheetNo <= 0)
            {
                popup.FieldInvalidMsg("Invalid Sheet Number.", "Invalid Data !!");
                return false;
            }

            if (!int.TryParse(StartRow, out int startRow) || startRow <= 0)
            {
                popup.FieldInvalidMsg("Starting Row Can Not Be Zero.", "Invalid Data !!");
                return false;
            }

            // A blank, non-numeric or negative end row becomes 0, meaning no upper row is given;
            // only a positive end row is compared. Start 5 with end 3 fails, start 5 with end 5
            // reads one row.
            if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                endRow = 0;
            if (endRow > 0 && endRow < startRow)
            {
                popup.FieldInvalidMsg("EndRow Should Be Greater Than Starting Row.", "Invalid Data !!");
                return false;
            }

            if (PickedFields == null || PickedFields.Count == 0)
            {
                popup.FieldInvalidMsg("No Field To Be Imported.", "Invalid Data !!");
                return false;
            }

            // At least one mapping must be the item name field, since processDataRows groups rows
            // by that column.
            if (!PickedFields.Any(f => string.Equals(f.PickedField, "ITEM_NAME/ITEM_ALIAS", StringComparison.OrdinalIgnoreCase)))
            {
                popup.FieldInvalidMsg("Select Item Name Field.", "Invalid Data !!");
                return false;
            }

            // Parent group and unit are only required when visible, and must name an existing
            // master by name or alias; resolveMasterCode returns 0 for unknown names or lookup
            // errors.
            if (IsParentGroupVisible)
            {
                if (string.IsNullOrWhiteSpace(ParentGroup) || resolveMasterCode(ParentGroup, MasterConstants.IGRP_MAST) == 0)
                {
                    popup.FieldInvalidMsg(" Specify Parent Group.", "Invalid Data !!");
                    return false;
                }
            }

            if (IsUnitVisible)
            {
                if (string.IsNullOrWhiteSpace(Unit) || resolveMasterCode(Unit, MasterConstants.UNIT_MAST) == 0)
                {
                    popup.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
                    return false;
                }
            }

            if (IsAltUnitVisible)
            {
                if (string.IsNullOrWhiteSpace(AltUnit) || resolveMasterCode(AltUnit, MasterConstants.UNIT_MAST) == 0)
                {
                    popup.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
                    return false;
                }
            }

            if (IsConTypeVisible && string.IsNullOrWhiteSpace(ConType))
            {
                popup.FieldInvalidMsg("Specify Conversion Factor Type.", "Invalid Data !!");
                return false;
            }

            // An unknown warehouse name passes, since missing warehouses are created during the
            // import; a known one must be allowed for the logged-in branch.
            if (IsWarehouseVisible)
            {
                if (string.IsNullOrWhiteSpace(Warehouse))
                {
                    popup.FieldInvalidMsg("Specify Default Warehouse", " Invalid Data");
                    return false;
                }
                int mcCode = resolveMasterCode(Warehouse, MasterConstants.MC_MAST);
                if (mcCode > 0 && !isValidMcForLoggedInBranch(mcCode, out string errorMsg))
                {
                    popup.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Restores the form from the configuration read with MasterConstants.ITEM_MAST and 110.
        /// Nothing is applied when the repository, the record or its field mapping is missing, and
        /// an exception part way leaves the form partly restored with defaults elsewhere.
        /// </summary>
        private void loadConfigFromDb()
        {
            try
            {
                IImportExcelConfigRepository repository = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repository == null)
                    return;

                ImportExcelConfigDTO config = repository.Read(MasterConstants.ITEM_MAST, 110);
                if (config == null)
                    return;
                if (config.ConnectedStrings == null || config.ConnectedStrings.Count == 0)
                    return;

                // The stored rows are cast to int; a stored start of 0 or below falls back to 1,
                // and the sheet number does the same.
                StartRow = config.StartingRow > 0d ? ((int)config.StartingRow).ToString() : "1";
                EndRow = ((int)config.EndingRow).ToString();
                ExcelSheetNo = config.ExcelSheetNo > 0 ? config.ExcelSheetNo.ToString() : "1";
                if (!string.IsNullOrEmpty(config.ExcelFilePath))
                    ExcelFilePath = config.ExcelFilePath;

                // Google Sheet is switched on before Excel is switched off; in the other order the
                // Excel setter's guard would refuse while Google Sheet is still off.
                if (config.ImportType == 1)
                {
                    IsGoogleSheetSelected = true;
                    IsExcelSelected = false;
                }
                else
                {
                    IsExcelSelected = true;
                    IsGoogleSheetSelected = false;
                }

                // The cache keeps only the link for the stored source; the other link stays empty
                // until that source is saved.
                _configImportType = config.ImportType;
                if (config.ImportType == 0)
                    _configExcelFilePath = config.ExcelFilePath ?? "";
                else
                    _configGoogleSheetLink = config.ExcelFilePath ?? "";
                _configStartRow = StartRow;
                _configEndRow = EndRow;
                if (config.ExcelSheetNo > 0)
                    _configExcelSheetNo = config.ExcelSheetNo;

                // A stored code of 0 hides the field, so it is neither required nor saved next
                // time. A code whose name cannot be found keeps the field visible but empty.
                if (config.ParentGroup > 0)
                {
                    IsParentGroupVisible = true;
                    try
                    {
                        string name = _masterService?.MasterCode2Name(config.ParentGroup);
                        if (!string.IsNullOrEmpty(name))
                            ParentGroup = name;
                    }
                    catch { }
                }
                else
                {
                    IsParentGroupVisible = false;
                }

                if (config.Unit > 0)
                {
                    IsUnitVisible = true;
                    try
                    {
                        string name = _masterService?.MasterCode2Name(config.Unit);
                        if (!string.IsNullOrEmpty(name))
                            Unit = name;
                    }
                    catch { }
                }
                else
                {
                    IsUnitVisible = false;
                }

                // Alternate unit visibility is decided by the company setting, not by the stored
                // code.
                if (config.AltUnit > 0)
                {
                    try
                    {
                        string name = _masterService?.MasterCode2Name(config.AltUnit);
                        if (!string.IsNullOrEmpty(name))
                            AltUnit = name;
                    }
                    catch { }
                }

                // 2 and 1 match the cfMode values saveConfigToDb writes; any other value leaves
                // ConType unset.
                if (config.CFMode == 2)
                    ConType = "Main/Alt.";
                else if (config.CFMode == 1)
                    ConType = "Alt./Main";

                if (config.ConnectedStrings != null && config.ConnectedStrings.Count > 0 && PickedFields != null)
                {
                    PickedFields.Clear();
                    foreach (string connected in config.ConnectedStrings)
                    {
                        if (string.IsNullOrWhiteSpace(connected))
                            continue;

                        foreach (string entry in connected.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(entry))
                                continue;

                            // Each entry is a field name padded with spaces to 28 characters
                            // followed by a right-aligned two-character column, as saveConfigToDb
                            // writes it. The field ends at the first space and the column is the
                            // last two characters trimmed: "MRP" plus 25 spaces plus " C" gives
                            // field MRP and column C; an entry ending in "AB" gives AB. Entries
                            // with no space after a non-empty start are skipped.
                            int spaceIndex = entry.IndexOf(' ');
                            if (spaceIndex <= 0)
                                continue;

                            string fieldName = entry.Substring(0, spaceIndex).Trim();
                            string col = entry.Length >= 2 ? entry.Substring(entry.Length - 2).Trim() : "";
                            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(col))
                                continue;

                            PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = col });
                            // Restored fields leave the available field list and their columns
                            // leave the column list.
                            FieldsInBusyOptions?.Remove(fieldName);
                            ExcelFieldOptions?.Remove(col);
                        }
                    }
                    // Recomputed once after all picks are restored, since adding them to
                    // PickedFields does not trigger it.
                    updateWarehouseVisibility();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the current form into the configuration store. A failure is shown as an error
        /// popup but not rethrown, so import goes on regardless.
        /// </summary>
        private void saveConfigToDb()
        {
            try
            {
                IImportExcelConfigRepository repository = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repository == null)
                    return;

                // Each stored string holds up to 8 "FIELD(28) COL(2)" entries.
                var connectedStrings = new List<string>();
                if (PickedFields != null && PickedFields.Count > 0)
                {
                    // Ten picked fields give two strings: the first with eight comma-separated
                    // entries, the second with two.
                    var builder = new StringBuilder();
                    int countInLine = 0;
                    foreach (PickedFieldItem item in PickedFields)
                    {
                        string fieldPart = (item.PickedField ?? "").PadRight(28);
                        string colPart = (item.Col ?? "").PadLeft(2);
                        if (builder.Length > 0)
                            builder.Append(',');
                        builder.Append(fieldPart).Append(colPart);
                        countInLine++;
                        if (countInLine == 8)
                        {
                            connectedStrings.Add(builder.ToString());
                            builder.Clear();
                            countInLine = 0;
                        }
                    }
                    if (builder.Length > 0)
                        connectedStrings.Add(builder.ToString());
                }

                // Hidden fields are stored as code 0; for parent group and unit that 0 makes
                // loadConfigFromDb hide them again next time.
                int parentGroupCode = IsParentGroupVisible ? resolveMasterCode(ParentGroup, MasterConstants.IGRP_MAST) : 0;
                int unitCode = IsUnitVisible ? resolveMasterCode(Unit, MasterConstants.UNIT_MAST) : 0;
                int altUnitCode = IsAltUnitVisible ? resolveMasterCode(AltUnit, MasterConstants.UNIT_MAST) : 0;
                // cfMode is 2 for a type starting with Main, 1 for any other non-blank type, and 0
                // when hidden or blank; loadConfigFromDb maps 2 and 1 back to the two ConType
                // options.
                short cfMode = 0;
                if (IsConTypeVisible && !string.IsNullOrWhiteSpace(ConType))
                    cfMode = ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase) ? (short)2 : (short)1;

                // Parse failures leave 0. A start row of 0 falls back to the cached start row; an
                // end row of 0 is stored as it is.
                int.TryParse(StartRow, out int startRow);
                int.TryParse(EndRow, out int endRow);
                short.TryParse(ExcelSheetNo, out short sheetNo);
                bool isGoogleSheet = ImportFrom == "Google Sheet";

                int startingRow = startRow;
                if (startRow == 0)
                    int.TryParse(_configStartRow, out startingRow);

                var config = new ImportExcelConfigDTO
                {
                    MasterType = MasterConstants.ITEM_MAST,
                    StartingRow = startingRow,
                    EndingRow = endRow,
                    ParentGroup = parentGroupCode,
                    Unit = unitCode,
                    AltUnit = altUnitCode,
                    CFMode = cfMode,
                    ExcelSheetNo = isGoogleSheet ? _configExcelSheetNo : sheetNo,
                    ExcelFilePath = ExcelFilePath ?? "",
                    ImportType = (short)(isGoogleSheet ? 1 : 0),
                    DocName = VchHelper.GenStdDocName(),
                    ConnectedStrings = connectedStrings
                };
                repository.Write(config, 110);

                // After a successful write the cache mirrors what was saved, so switching toggles
                // restores these values.
                _configImportType = config.ImportType;
                if (!isGoogleSheet)
                    _configExcelFilePath = config.ExcelFilePath;
                else
                    _configGoogleSheetLink = config.ExcelFilePath;
                _configStartRow = StartRow;
                _configEndRow = EndRow;
                if (!isGoogleSheet)
                    _configExcelSheetNo = sheetNo;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Save Configuration Failed", "Form configuration could not be saved: " + ex.Message, null);
            }
        }

        /// <summary>
        /// Returns 0 for blank names and for any lookup exception; the trimmed name is matched by
        /// name or alias.
        /// </summary>
        private int resolveMasterCode(string name, int masterType)
        {
            if (string.IsNullOrWhiteSpace(name))
                return 0;
            try
            {
                return _masterService.getMasterCodeByNameOrAlias(name.Trim(), masterType);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread: directly when already there or when no application
        /// dispatcher exists, otherwise through Invoke, which blocks the caller until the action
        /// finishes.
        /// </summary>
        private static void RunOnUI(Action action)
        {
            if (action == null)
                return;
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(action);
                return;
            }
            action();
        }

        /// <summary>
        /// Runs work on a new background STA thread and returns a task that completes when it ends.
        /// An exception from work faults the task, so it is rethrown at the await.
        /// RunContinuationsAsynchronously keeps the awaiting code from running inline on the worker
        /// thread when the result is set; IsBackground lets the process exit even if the thread is
        /// still running.
        /// </summary>
        private static Task RunOnStaThreadAsync(Action work)
        {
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
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// async void command handler: exceptions from validation or from the worker land in the
        /// outer catch and are shown as a read/open error rather than escaping.
        /// </summary>
        private async void import(object obj)
        {
            try
            {
                // Importing needs create or modify rights on the item master, and either one is
                // enough to start; a new item then needs the create right, an existing one the
                // modify right.
                if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST)() && !MasterPolicy.canModify(MasterConstants.ITEM_MAST)())
                {
                    PopupService.Instance.ShowWarning("Data Import !", "You are not allowed to import MRP-wise Stock (no create or modify rights on Item master).", null);
                    return;
                }
                // Order: rights, confirmation, validation, then saving; a refused confirmation or
                // failed validation saves nothing.
                if (!PopupService.Instance.AskYesNo("Start Data Import ?", "Data Import !"))
                    return;
                if (!validateForm())
                    return;

                // Saved before reading, so the settings persist even if the import fails.
                saveConfigToDb();
                // The source is fixed here and captured by the worker lambda, so the worker keeps
                // this source for the whole run.
                bool isGoogleSheet = ImportFrom == "Google Sheet";
                _wasAborted = false;
                StatusText = isGoogleSheet
                    ? "Please Wait ..... Accessing Google Sheet For Import"
                    : "Please Wait ..... Opening Files For Import";
                IsProcessing = true;
                // Registered on the UI thread before the worker starts and revoked in the finally
                // once it ends, whether it completed or threw.
                ComMessageFilter.Register();
                try
                {
                    // The await frees the UI dispatcher while the worker runs; the worker's Invoke
                    // calls for IsProcessing, prompts and popups can only run because the UI
                    // thread is not blocked here.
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
                    ComMessageFilter.Revoke();
                    IsProcessing = false;
                    StatusText = "";
                }
            }
            catch (Exception ex)
            {
                // Clears the busy state for errors raised before or after the worker; when the
                // worker itself failed, the finally above has already cleared it.
                IsProcessing = false;
                StatusText = "";
                PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.Message + ").", null);
            }
        }

        /// <summary>
        /// Runs on the worker thread. int.Parse relies on validateForm having accepted StartRow; a
        /// parse failure throws through the task to import's catch.
        /// </summary>
        private void importFromExcel()
        {
            // The setters of IsProcessing and StatusText marshal these values to the UI thread.
            IsProcessing = true;
            _wasAborted = false;
            StatusText = "Please Wait ..... Opening Files For Import";
            try
            {
                int sheetNo = 1;
                if (int.TryParse(ExcelSheetNo, out int parsedSheetNo) && parsedSheetNo > 0)
                    sheetNo = parsedSheetNo;

                int startRow = int.Parse(StartRow);
                if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                    endRow = 0;

                // The widest picked column bounds every read: picks A, C and AB give maxColumn 28,
                // and an invalid column counts as 0 and leaves the minimum of 1.
                int maxColumn = 1;
                foreach (PickedFieldItem item in PickedFields)
                {
                    int columnIndex = excelColumnToIndex(item.Col);
                    if (columnIndex > maxColumn)
                        maxColumn = columnIndex;
                }

                // The reader is disposed on every exit from the block, including the early
                // returns.
                using (var reader = new ExcelComReader())
                {
                    reader.Open(ExcelFilePath, sheetNo);
                    // The sheet number can only be checked against the workbook after opening it.
                    if (sheetNo > reader.SheetCount)
                    {
                        // IsProcessing is cleared before the popup so the form is usable while the
                        // message is up; the finally below clears it again.
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.FieldInvalidMsg("Invalid Sheet Number.", "Invalid Data !!");
                        });
                        return;
                    }

                    // With end row 0 the reader finds the last row from startRow across the picked
                    // columns; if none is found the import ends with a notice and no item is
                    // touched.
                    if (endRow == 0)
                    {
                        endRow = reader.DetectEndRow(startRow, maxColumn);
                        if (endRow < startRow)
                        {
                            RunOnUI(() =>
                            {
                                IsProcessing = false;
                                PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row.", null);
                            });
                            return;
                        }
                    }

                    // The whole range is copied into memory first, so processDataRows reads every
                    // cell from MemoryExcelReader.
                    using (MemoryExcelReader mem = reader.ReadAllToMemory(startRow, endRow, maxColumn))
                    {
                        processDataRows((r, c) => mem.GetCell(r, c), startRow, endRow, "Excel");
                    }
                }
            }
            finally
            {
                // Cleared again on every exit, including the early returns and exceptions.
                IsProcessing = false;
            }
        }

        private void importFromGoogleSheet()
        {
            IsProcessing = true;
            _wasAborted = false;
            StatusText = "Please Wait ..... Accessing Google Sheet For Import";
            // errorMessage and endRow are passed by reference, so after the fetch they carry the
            // helper's message and the end row it settled on.
            string errorMessage = null;
            try
            {
                int startRow = int.Parse(StartRow);
                if (!int.TryParse(EndRow, out int endRow) || endRow < 0)
                    endRow = 0;
                // Lets the helper ask the user a question from this worker thread; RunOnUI blocks
                // until the answer is set, so result is read only after the popup closes.
                Func<string, string, bool> askYesNo = (msg, title) =>
                {
                    bool result = false;
                    RunOnUI(() => result = PopupService.Instance.AskYesNo(msg, title));
                    return result;
                };

                using (MemoryExcelReader memReader = GoogleSheetHelpers.FetchAsMemoryReader(ExcelFilePath, startRow, ref endRow, ref errorMessage, askYesNo))
                {
                    // A null reader means the fetch failed; the helper's message is shown, or a
                    // default one if it gave none.
                    if (memReader == null)
                    {
                        string err = string.IsNullOrEmpty(errorMessage)
                            ? "Unable to read data from the specified Google Sheet URL."
                            : errorMessage;
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.ShowError("Could Not Import !", err, null);
                        });
                        return;
                    }

                    // Tested after the fetch, so it uses the end row the helper returned rather
                    // than the one typed.
                    if (endRow < startRow)
                    {
                        RunOnUI(() =>
                        {
                            IsProcessing = false;
                            PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row.", null);
                        });
                        return;
                    }

                    // Uses the same row walk as Excel; only the cell source and the label in
                    // messages differ.
                    processDataRows((r, c) => memReader.GetCell(r, c), startRow, endRow, "Google Sheet");
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Walks rows startRow to endRow, reads cells through readCell by row and 1-based column,
        /// and saves one item each time the item name changes. Its results are the created and
        /// updated counts, an error log file, a user log entry and a final popup on the UI thread.
        /// </summary>
        private void processDataRows(Func<int, int, string> readCell, int startRow, int endRow, string sourceLabel)
        {
            // A field that is not picked gets column 0.
            int itemCol = getColumnIndexForField("ITEM_NAME/ITEM_ALIAS");
            int mcCol = getColumnIndexForField("MC_NAME");
            int mrpCol = getColumnIndexForField("MRP");
            int salePriceCol = getColumnIndexForField("SALE_PRICE");
            int salePriceCatACol = getColumnIndexForField("SALE_PRICE_CAT_A");
            int mainQtyCol = getColumnIndexForField("OPSTOCK_MAINQTY");
            int altQtyCol = getColumnIndexForField("OPSTOCK_ALTQTY");
            int amountCol = getColumnIndexForField("AMOUNT");

            // Without multiple godowns every row goes to the main warehouse.
            string singleWarehouseName = null;
            if (!CompSettings.MultiGodown)
            {
                try
                {
                    // A lookup failure leaves the name null, so rows fall through to the MC_NAME
                    // column or the form's Warehouse.
                    singleWarehouseName = _masterService?.MasterCode2Name(201);
                }
                catch
                {
                    singleWarehouseName = null;
                }
            }

            // srNo numbers the buffered rows of the current item; lastMcName remembers the last
            // warehouse read from the MC_NAME column for rows that leave it blank.
            int createdCount = 0;
            int updatedCount = 0;
            string currentItem = null;
            var mrpDetails = new List<MRPDetails>();
            int srNo = 1;
            string lastMcName = null;

            using (var log = new ImportErrorLogger())
            {
                log.Begin();
                var eventLogEntries = new List<string>();
                // Each error goes both to the log file and to the list later written to the user
                // log; the list count decides whether the error file is offered.
                Action<string> logError = msg =>
                {
                    log.WriteLine(msg);
                    eventLogEntries.Add(msg);
                };

                int currentRow = startRow;
                try
                {
                    StatusText = "Starting Import";
                    // One extra pass past endRow flushes the last item.
                    for (int row = startRow; row <= endRow + 1; row++)
                    {
                        currentRow = row;
                        // Status is updated every tenth row counted from the start: start 5
                        // updates at rows 5, 15, 25 and so on.
                        if (row <= endRow && (row - startRow) % 10 == 0)
                            StatusText = string.Format("Importing Row Number : {0}", row);
                        // abortImport marks the run as aborted from the UI thread, and this check
                        // is the only point where the loop notices it. An abort therefore takes
                        // effect between rows, and the item being buffered at that moment is not
                        // saved.
                        if (!IsProcessing || _wasAborted)
                            break;

                        string itemName = null;
                        if (row <= endRow)
                        {
                            // A blank item cell continues the current item, so an item's rows need
                            // name it only once.
                            itemName = readCell(row, itemCol)?.Trim();
                            if (string.IsNullOrEmpty(itemName))
                                itemName = currentItem;
                        }

                        // Example with start 2, end 4 and item cells Pen, blank, Pencil: row 3
                        // continues Pen; row 4 differs, ignoring case, and flushes Pen's two rows
                        // with boundary row 3; row 5, past the end, flushes Pencil with boundary
                        // row 4. A name that returns after another item starts a new group and is
                        // saved again.
                        bool itemEnded = row > endRow
                            || (!string.IsNullOrEmpty(currentItem) && !string.Equals(itemName, currentItem, StringComparison.OrdinalIgnoreCase));
                        // An item whose rows were all skipped has no details and is not saved.
                        if (itemEnded && !string.IsNullOrEmpty(currentItem) && mrpDetails.Count > 0)
                        {
                            int boundaryRow = Math.Min(row - 1, endRow);
                            processMRPWiseOpStock(currentItem, mrpDetails, log, logError, boundaryRow, sourceLabel, ref createdCount, ref updatedCount);
                            mrpDetails = new List<MRPDetails>();
                            srNo = 1;
                        }

                        if (row > endRow)
                            break;

                        if (!string.IsNullOrEmpty(itemName))
                            currentItem = itemName;
                        // Rows before the first named item are skipped.
                        if (string.IsNullOrEmpty(currentItem))
                            continue;

                        // Cells that are blank or don't parse as numbers in the current culture
                        // become 0.
                        double.TryParse(readCell(row, mrpCol), out double mrp);
                        double.TryParse(readCell(row, salePriceCol), out double salePrice);
                        double.TryParse(readCell(row, salePriceCatACol), out double salePriceCatA);
                        double.TryParse(readCell(row, mainQtyCol), out double mainQty);
                        double.TryParse(readCell(row, altQtyCol), out double altQty);
                        double.TryParse(readCell(row, amountCol), out double amount);
                        // A row needs a non-blank main quantity cell in a picked column; a blank
                        // or zero alternate quantity takes the main one, so main 12 with no
                        // alternate gives 12 for both.
                        bool hasMainQty = mainQtyCol > 0 && !string.IsNullOrWhiteSpace(readCell(row, mainQtyCol));
                        if (altQty == 0d)
                            altQty = mainQty;

                        string mcName;
                        // Warehouse name, in order: the single warehouse when multiple godowns are
                        // off and its name was found; the row's MC_NAME cell mapped to the
                        // master's own spelling; the last MC_NAME read when the cell is blank; the
                        // form's Warehouse when MC_NAME is not picked.
                        if (singleWarehouseName != null)
                        {
                            mcName = singleWarehouseName;
                        }
                        else if (mcCol > 0)
                        {
                            string cellMcName = readCell(row, mcCol)?.Trim();
                            if (!string.IsNullOrEmpty(cellMcName))
                            {
                                mcName = cellMcName;
                                try
                                {
                                    int code = _masterService.getMasterCodeByNameOrAlias(cellMcName, MasterConstants.MC_MAST);
                                    if (code > 0)
                                    {
                                        string canonicalName = _masterService.MasterCode2Name(code);
                                        if (!string.IsNullOrEmpty(canonicalName))
                                            mcName = canonicalName;
                                    }
                                }
                                catch { }
                                // A warehouse change restarts the row numbering, so SrNo counts
                                // rows within a run of one warehouse: Main, Main, Shop are
                                // numbered 1, 2, 1.
                                if (!string.Equals(mcName, lastMcName, StringComparison.OrdinalIgnoreCase))
                                    srNo = 1;
                                lastMcName = mcName;
                            }
                            else
                            {
                                mcName = lastMcName;
                            }
                        }
                        else
                        {
                            mcName = Warehouse;
                        }

                        if (!hasMainQty)
                        {
                            logError(string.Format("Item -Couldn't import MRP-wise Opening Ref at( Row No.-{0} Of {1}) as invalid MRP Name.", row, sourceLabel));
                            continue;
                        }
                        if (string.IsNullOrEmpty(mcName))
                        {
                            logError(string.Format("Item -Couldn't import MRP-wise Opening Ref at( Row No.-{0} Of {1}) as no Warehouse name found", row, sourceLabel));
                            continue;
                        }

                        int mcCode;
                        try
                        {
                            mcCode = _masterService.getMasterCodeByNameOrAlias(mcName, MasterConstants.MC_MAST);
                        }
                        catch
                        {
                            mcCode = 0;
                        }
                        // An unknown warehouse is created on the spot and looked up again; a
                        // creation problem is logged as a warning, and the row still goes on with
                        // whatever code results, 0 included.
                        if (mcCode == 0 && !string.IsNullOrEmpty(mcName))
                        {
                            string mcError = "";
                            try
                            {
                                ensureMcExists(mcName, ref mcError);
                                mcCode = _masterService.getMasterCodeByNameOrAlias(mcName, MasterConstants.MC_MAST);
                            }
                            catch
                            {
                                mcCode = 0;
                            }
                            if (!string.IsNullOrEmpty(mcError))
                                logError("Warning - Warehouse '" + mcName + "': " + mcError);
                        }

                        // Known warehouses must be allowed for the logged-in branch; other rows
                        // are logged and skipped.
                        if (mcCode > 0 && !isValidMcForLoggedInBranch(mcCode, out string branchError))
                        {
                            logError(string.Format("Item -Couldn't import MRP-wise Opening Ref at( Row No.-{0} Of {1}) as {2}", row, sourceLabel, branchError));
                            continue;
                        }

                        // Stored by warehouse name; processMRPWiseOpStock groups these by
                        // warehouse and resolves the codes again.
                        mrpDetails.Add(new MRPDetails
                        {
                            SrNo = srNo,
                            ItemMRP = mrp,
                            SalesPrice = salePrice,
                            SalesPriceCatA = salePriceCatA,
                            QtyInMainUnit = mainQty,
                            QtyInAltUnit = altQty,
                            Amount = amount,
                            MCName = mcName
                        });
                        srNo++;
                    }

                    try
                    {
                        // Errors, the completion time and the counts are joined into one user log
                        // text, each part preceded by the same separator character; a failure
                        // writing it is ignored.
                        string errorsText = eventLogEntries.Count == 0 ? "" : "\u0002" + string.Join("\u0002", eventLogEntries);
                        string completedText = "\u0002" + string.Format(" Data Import Completed {0}", DateTime.Now);
                        string countsText = "\u0002" + string.Format("Created:{0} Updated:{1}", createdCount, updatedCount);
                        string userLogText = "MRP References - List Of Errors Encountered During Data Import" + errorsText + completedText + countsText;
                        ((dynamic)BusyObj.os).SaveDataImportExportUserLog("M10-11-02-06", "", 1, userLogText);
                    }
                    catch
                    {
                    }

                    // Locals are copied before the dispatcher call so the popup sees the counts
                    // and abort state fixed at this point.
                    log.End(false);
                    string logFilePath = log.FilePath;
                    int finalCreated = createdCount;
                    int finalUpdated = updatedCount;
                    bool wasAborted = _wasAborted;
                    int finalErrorCount = eventLogEntries.Count;

                    // Invoke blocks the worker until the popups are done, so the error-file
                    // question is answered before the worker, and then import's finally, resume.
                    Application.Current?.Dispatcher.Invoke(new Action(() =>
                    {
                        IsProcessing = false;
                        if (wasAborted)
                        {
                            PopupService.Instance.ShowSuccess("Data Import", "Data Import Terminated", null);
                        }
                        else
                        {
                            PopupService.Instance.ShowSuccess("Data Import",
                                "MRP-wise Item Opening References Imported Successfully\n" +
                                string.Format("New items created: {0}\nExisting items updated: {1}", finalCreated, finalUpdated), null);
                        }

                        // The error file is offered only when errors were logged and the log file
                        // exists; it is opened with Process.Start on its path, and a failure to
                        // open is ignored.
                        if (finalErrorCount > 0
                            && !string.IsNullOrEmpty(logFilePath)
                            && File.Exists(logFilePath)
                            && PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?", "Show Errors !"))
                        {
                            try
                            {
                                Process.Start(logFilePath);
                            }
                            catch
                            {
                            }
                        }
                    }));
                }
                catch
                {
                    // Any exception in the loop or in reporting adds the current row to the log
                    // and is rethrown, reaching import's catch through the worker task.
                    try
                    {
                        logError(string.Format("Error In Line No {0} Of {1} Sheet", currentRow, sourceLabel));
                    }
                    catch
                    {
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Merges one item's buffered rows into its opening stock by warehouse and then creates or
        /// modifies the item. boundaryRow, the last row of the group, is used only in log messages,
        /// and save failures are logged rather than thrown.
        /// </summary>
        private void processMRPWiseOpStock(string itemName, List<MRPDetails> rawMrpDetails, ImportErrorLogger log, Action<string> logError,
            int boundaryRow, string sourceLabel, ref int createdCount, ref int updatedCount)
        {
            string errorText = "";

            // Every distinct warehouse named in the rows is created first if missing; problems
            // become warnings, and errorText is cleared after each so the next message starts
            // empty.
            List<string> mcNames = rawMrpDetails
                .Select(d => d.MCName)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            foreach (string mcName in mcNames)
            {
                try
                {
                    ensureMcExists(mcName, ref errorText);
                    if (!string.IsNullOrEmpty(errorText))
                    {
                        logError("Warning - Warehouse '" + mcName + "': " + errorText);
                        errorText = "";
                    }
                }
                catch (Exception ex)
                {
                    logError("Warning - Could not create Warehouse '" + mcName + "': " + ex.Message);
                }
            }

            ItemDTO existing = null;
            try
            {
                // A lookup failure is treated as no existing item, so the item is then created.
                existing = _itemService.getItemByName(itemName);
            }
            catch (Exception)
            {
            }

            // An existing record with a blank name also counts as new.
            bool isNew = existing == null || string.IsNullOrWhiteSpace(existing.Name);
            ItemDTO item = isNew ? buildNewItemDto(itemName) : existing;
            item.EnableMRPWiseStock = true;
            if (item.OPStockDetails == null)
                item.OPStockDetails = new List<OPMCStockDetail>();

            // Rows are grouped by warehouse ignoring case, a null name becoming ""; each key is
            // the spelling of the group's first row, so rows Main, main, Shop give groups Main
            // with two rows and Shop with one.
            Dictionary<string, List<MRPDetails>> mrpDetailsByMc = rawMrpDetails
                .GroupBy(d => d.MCName ?? "", StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);

            bool deleteOtherWarehouses = DeleteOpStockForOtherWarehouses;
            bool clearAll = IsWarehouseVisible && deleteOtherWarehouses;
            // Existing amounts per warehouse are remembered before any lines are removed, so a
            // recreated line can keep its old amount.
            var previousAmounts = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            if (deleteOtherWarehouses)
            {
                foreach (OPMCStockDetail detail in item.OPStockDetails)
                    previousAmounts[detail.MCName] = detail.Amount;
            }

            // clearAll drops every existing line; otherwise the delete option drops only lines
            // whose warehouse has no rows in this group. With neither, lines for other warehouses
            // stay and count in the totals below.
            if (clearAll)
                item.OPStockDetails.Clear();
            else if (deleteOtherWarehouses)
                item.OPStockDetails.RemoveAll(d => !mrpDetailsByMc.ContainsKey(d.MCName));

            // New lines are numbered after the ones that remain.
            int srNo = item.OPStockDetails.Count + 1;
            foreach (KeyValuePair<string, List<MRPDetails>> pair in mrpDetailsByMc)
            {
                string mcName = pair.Key;
                int mcCode;
                try
                {
                    mcCode = _masterService.getMasterCodeByNameOrAlias(mcName, MasterConstants.MC_MAST);
                }
                catch
                {
                    mcCode = 0;
                }

                double mainQty = 0d;
                double altQty = 0d;
                double amount = 0d;
                var details = new List<MRPDetails>();
                // Quantities and amount are summed over the warehouse's rows, and each row gets
                // the resolved code.
                foreach (MRPDetails detail in pair.Value)
                {
                    detail.tmpMCCode = mcCode;
                    mainQty += detail.QtyInMainUnit;
                    altQty += detail.QtyInAltUnit;
                    amount += detail.Amount;
                    details.Add(detail);
                }

                OPMCStockDetail stock = item.OPStockDetails.FirstOrDefault(d => string.Equals(d.MCName, mcName, StringComparison.OrdinalIgnoreCase));
                // An existing line for the warehouse has its quantities and MRP rows replaced, not
                // added to; its amount is replaced only when overwrite is on and the imported
                // total is non-zero.
                if (stock != null)
                {
                    stock.tmpMCCode = mcCode;
                    stock.MRPOpStockDet = details;
                    stock.OPStockMainUnit = mainQty;
                    stock.OPStockAltUnit = altQty;
                    if (OverwriteStockValue && amount != 0d)
                        stock.Amount = amount;
                }
                else
                {
                    double stockAmount = amount;
                    // With delete and clearAll on and overwrite off, a warehouse that had amount
                    // 500 and imports 800 comes back with 500, and one with no earlier line gets
                    // 0. With overwrite on and a non-zero total, the imported total is used.
                    if (deleteOtherWarehouses && (!OverwriteStockValue || amount == 0d))
                    {
                        if (previousAmounts.TryGetValue(mcName, out double previousAmount))
                            stockAmount = previousAmount;
                        else if (clearAll)
                            stockAmount = 0d;
                    }

                    item.OPStockDetails.Add(new OPMCStockDetail
                    {
                        SrNo = srNo++,
                        MCName = mcName,
                        tmpMCCode = mcCode,
                        OPStockMainUnit = mainQty,
                        OPStockAltUnit = altQty,
                        Amount = stockAmount,
                        MRPOpStockDet = details
                    });
                }
            }

            // Totals cover all lines left on the item, not only this import's warehouses; the
            // quantities are stored as general-format strings.
            double totalMain = item.OPStockDetails.Sum(d => d.OPStockMainUnit);
            double totalAlt = item.OPStockDetails.Sum(d => d.OPStockAltUnit);
            double totalAmount = item.OPStockDetails.Sum(d => d.Amount);
            item.OPStockInMainUnit = totalMain.ToString("G");
            item.OPStockInAltUnit = totalAlt.ToString("G");
            item.OPAmount = totalAmount;

            // The conversion factor is set only when both totals are non-zero, computed from the
            // two totals with CommonFnc.DivideNum in an order chosen by ConType; otherwise the
            // item keeps the factor it had.
            if (totalMain != 0d && totalAlt != 0d)
            {
                double conFactor;
                if (!string.IsNullOrWhiteSpace(ConType) && ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
                {
                    double mainPerAlt = CommonFnc.DivideNum(totalMain, totalAlt, -1);
                    conFactor = CommonFnc.DivideNum(1d, mainPerAlt, -1);
                }
                else
                {
                    conFactor = CommonFnc.DivideNum(totalAlt, totalMain, -1);
                }
                item.ConversionFactor = conFactor;
                item.ConFactor = conFactor;
            }

            // Rights are checked per item: a new item needs create rights, an existing one modify
            // rights, and a refused item is logged against its last row and counted nowhere.
            if (isNew)
            {
                if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST)())
                {
                    logError(string.Format("Item -You are not allowed to create Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
                    return;
                }
                bool created;
                try
                {
                    // errorText collects the service's message; a false result is logged with it.
                    created = _itemService.createItem(item, ref errorText);
                }
                catch (Exception ex)
                {
                    logError(string.Format("Item -createItem failed - {0}( Row No.-{1} Of {2})", ex.Message, boundaryRow, sourceLabel));
                    return;
                }
                if (!created)
                {
                    logError(string.Format("Item -{0}( Row No.-{1} Of {2})", errorText, boundaryRow, sourceLabel));
                    return;
                }
                createdCount++;
                return;
            }

            if (!MasterPolicy.canModify(MasterConstants.ITEM_MAST)())
            {
                logError(string.Format("Item -You are not allowed to modify Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
                return;
            }
            bool modified;
            try
            {
                // The item is modified under the name read from the sheet.
                modified = _itemService.modifyItem(itemName, item, ref errorText);
            }
            catch (Exception ex)
            {
                logError(string.Format("Item -modifyItem failed - {0}( Row No.-{1} Of {2})", ex.Message, boundaryRow, sourceLabel));
                return;
            }
            if (!modified)
            {
                logError(string.Format("Item -{0}( Row No.-{1} Of {2})", errorText, boundaryRow, sourceLabel));
                return;
            }
            updatedCount++;
        }

        /// <summary>
        /// Builds a new item from the form's group, unit and alternate unit names, trimmed;
        /// conversion type is 2 for a type starting with Main, otherwise 1. The alternate unit is
        /// marked required whenever a name is present.
        /// </summary>
        private ItemDTO buildNewItemDto(string itemName)
        {
            short conFactorType = 1;
            if (!string.IsNullOrWhiteSpace(ConType) && ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
                conFactorType = 2;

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
                ConFactorType = conFactorType,
                Source = 2,
                EnableMRPWiseStock = true,
                OPStockDetails = new List<OPMCStockDetail>()
            };
        }

        /// <summary>
        /// Creates a warehouse master with the given name as name and print name when a lookup by
        /// name finds none; a lookup exception counts as not found. Save problems come back through
        /// errStr rather than as exceptions, and errStr is written only when saving, so callers
        /// clear it between uses.
        /// </summary>
        private void ensureMcExists(string mcName, ref string errStr)
        {
            if (string.IsNullOrWhiteSpace(mcName))
                return;

            MCMastDTO existing;
            try
            {
                existing = _mcMastService.getMCMasterByName(11, mcName);
            }
            catch (Exception)
            {
                existing = null;
            }
            if (existing != null && !string.IsNullOrWhiteSpace(existing.Name))
                return;

            var mcMaster = new MCMastDTO
            {
                MasterType = MasterConstants.MC_MAST,
                Name = mcName,
                PrintName = mcName,
                StockBelongsToYou = true
            };
            try
            {
                _mcMastService.saveMCMaster(mcMaster, ref errStr);
            }
            catch (Exception ex)
            {
                errStr = "saveMCMaster threw: " + ex.Message;
            }
        }

        /// <summary>
        /// Codes 0 or below pass without a branch check; others are checked by OtherServices, whose
        /// message is returned through errorMsg.
        /// </summary>
        private bool isValidMcForLoggedInBranch(int mcCode, out string errorMsg)
        {
            errorMsg = "";
            if (mcCode <= 0)
                return true;
            return new OtherServices().ifValidMCForLoggedInBranch(mcCode, out errorMsg);
        }

        /// <summary>
        /// Returns the column of the first picked entry for the field, ignoring case; 0 when it is
        /// not picked or its column is not letters only.
        /// </summary>
        private int getColumnIndexForField(string fieldName)
        {
            foreach (PickedFieldItem item in PickedFields)
            {
                if (string.Equals(item.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
                    return excelColumnToIndex(item.Col);
            }
            return 0;
        }

        /// <summary>
        /// Reads letters as bijective base 26: A = 1, Z = 26, AB = 1*26+2 = 28, IV = 9*26+22 = 256.
        /// Input is trimmed and upper-cased; blank input or any non-letter gives 0.
        /// </summary>
        private static int excelColumnToIndex(string col)
        {
            if (string.IsNullOrWhiteSpace(col))
                return 0;

            col = col.Trim().ToUpperInvariant();
            int index = 0;
            foreach (char ch in col)
            {
                if (ch < 'A' || ch > 'Z')
                    return 0;
                index = index * 26 + (ch - 'A' + 1);
            }
            return index;
        }

        public void abortImport()
        {
            // With no import running there is nothing to abort and no question is asked.
            if (!IsProcessing)
                return;
            // Aborting only marks the run. The worker stops at its next row, and the final popup
            // reports termination.
            if (PopupService.Instance.AskYesNo("Do you want to abort the operation", "Abort confirmation !"))
            {
                _wasAborted = true;
            }
        }

        /// <summary>
        /// While an import runs, leaving is replaced by the abort question and the form stays open
        /// even if abort is chosen; otherwise it navigates back when there is a page to return to.
        /// </summary>
        public void quitRec()
        {
            if (IsProcessing)
            {
                abortImport();
                return;
            }
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }
    }
}
