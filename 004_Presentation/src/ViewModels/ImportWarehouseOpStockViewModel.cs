/*
 * A WPF view model for a form that imports warehouse-wise (MC-wise) opening stock for items,
 * either from an Excel workbook or from a Google Sheet. The constructor fills the pick lists and
 * then loads the saved import parameters while `_loading` is set, so the source toggles don't swap
 * caches at that point. Import checks rights and the input, saves the parameters, and then runs
 * the reader and RunImport on a dedicated STA thread. RunImport groups consecutive rows by item
 * name and hands each group to ProcessWarehouseOpStock, which creates any missing warehouses,
 * creates or loads the item, merges the stock rows and saves it. `_abortCts` and
 * `_knownExistingMcs` are state that lasts for one run and is shared between the UI and the
 * worker.
 */
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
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
namespace Presentation.ViewModels {
/// <summary>
/// Exposes bindable properties for the parameter form and the ImportCommand. The import itself runs
/// off the UI thread and reports back through StatusText, ProgressValue and popups.
/// </summary>
public class ImportWarehouseOpStockViewModel : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills `prop` only when it is omitted. Every setter here passes nameof
    /// explicitly, so it never depends on that.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string prop = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }

    /// <summary>
    /// Raised by BackCommandExecute, and only when RequestAbort did not take over the back action.
    /// </summary>
    public event EventHandler RequestClose;
    /// <summary>
    /// Carries the name of the field that failed a master check: "ParentGroup", "Unit", "AltUnit"
    /// or "Warehouse".
    /// </summary>
    public event EventHandler<string> FocusRequested;

    /// <summary>
    /// Built in the constructor. Its BackCommand routes to BackCommandExecute.
    /// </summary>
    public TopBarMenuMasterViewModel TopMenu { get; set; }

    /// <summary>
    /// Starts true, so Excel is the active source until LoadConfigFromDb applies a saved type.
    /// </summary>
    private bool _isExcelSelected = true;
    // Two-way radio pair: selecting one clears the other, and the last active option
    // cannot be unchecked. Outside of loading, a user toggle stashes the outgoing path
    // into its cache, restores the incoming one and applies the row values remembered
    // for that type.
    public bool IsExcelSelected {
        get => _isExcelSelected;
        set {
            if (_isExcelSelected == value) return;
            // Unchecking the only selected option leaves the field unchanged but still raises the
            // notification. A radio button that has already unchecked itself then re-reads true
            // and snaps back.
            if (!value && !_isGoogleSheetSelected) { OnPropertyChanged(nameof(IsExcelSelected)); return; }
            _isExcelSelected = value;
            OnPropertyChanged(nameof(IsExcelSelected));
            OnPropertyChanged(nameof(ImportFrom));
            // Goes through the other property's setter so that its notifications fire. In that
            // nested call value is false and `_isExcelSelected` is already true, so it clears
            // Google Sheet without swapping paths or bouncing back.
            if (value && _isGoogleSheetSelected) IsGoogleSheetSelected = false;
            UpdateVisibilityBasedOnImportFrom();
            if (!_loading && value) {
                // The text now in the path box belongs to the source being left, so it is saved as
                // the Google Sheet link before the Excel path is restored.
                _googleSheetLinkCache = ExcelFilePath ?? "";
                ExcelFilePath         = _excelFilePathCache ?? "";
                ApplyExcelToggleValues();
            }
        }
    }

    /// <summary>
    /// Mirrors IsExcelSelected. The difference is that a user switch to Google Sheet also queues
    /// the setup help popup.
    /// </summary>
    public bool IsGoogleSheetSelected {
        get => _isGoogleSheetSelected;
        set {
            if (_isGoogleSheetSelected == value) return;
            if (!value && !_isExcelSelected) { OnPropertyChanged(nameof(IsGoogleSheetSelected)); return; }
            _isGoogleSheetSelected = value;
            OnPropertyChanged(nameof(IsGoogleSheetSelected));
            OnPropertyChanged(nameof(ImportFrom));
            if (value && _isExcelSelected) IsExcelSelected = false;
            UpdateVisibilityBasedOnImportFrom();
            if (!_loading && value) {
                _excelFilePathCache = ExcelFilePath ?? "";
                ExcelFilePath       = _googleSheetLinkCache ?? "";
                ApplyGoogleSheetToggleValues();
                // Queued rather than shown at once, so the toggle's own bindings and visibility
                // updates finish first.
                ShowGoogleSheetHelpPopup();
            }
        }
    }

    /// <summary>
    /// Starts false. Along with `_isExcelSelected = true`, exactly one source is selected from the
    /// start.
    /// </summary>
    bool _isGoogleSheetSelected;

    // Import source derived from the two radio buttons; there is no setter.
    public string ImportFrom => IsGoogleSheetSelected ? "Google Sheet" : "Excel";

    // Coalesces the popup into a single dispatcher beat.
    bool _googleSheetPopupQueued;
    /// <summary>
    /// BeginInvoke at ContextIdle shows the popup after the dispatcher has handled pending layout
    /// and input. The flag keeps rapid repeated toggles from stacking several copies before that
    /// beat arrives.
    /// </summary>
    void ShowGoogleSheetHelpPopup() {
        if (_googleSheetPopupQueued) return;
        _googleSheetPopupQueued = true;
        Application.Current?.Dispatcher.BeginInvoke(new Action(() => {
            // Cleared before the popup is shown, so a later toggle can queue it again.
            _googleSheetPopupQueued = false;
            PopupService.Instance.ShowInfo(
                "Import Google Sheet!!",
                "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                "5. Specify Start and End rows and Press Import Button.");
        }), System.Windows.Threading.DispatcherPriority.ContextIdle);
    }

    /// <summary>
    /// True only while the constructor runs LoadConfigFromDb. It stops the toggle setters from
    /// swapping path caches, applying row values or queuing the help popup.
    /// </summary>
    bool _loading;

    // Per-type path cache: each import source remembers its own path, swapped into the
    // path box when the user toggles the source.
    string _excelFilePathCache;
    /// <summary>
    /// Both caches are filled by LoadConfigFromDb. Only the cache of the saved type gets the saved
    /// path; the other starts empty.
    /// </summary>
    string _googleSheetLinkCache;

    /// <summary>
    /// Replaced with a new case-insensitive set at the start of each RunImport. EnsureMcExists
    /// reads and fills it on the worker thread.
    /// </summary>
    HashSet<string> _knownExistingMcs;

    /// <summary>
    /// There is no equality check, so every assignment raises both notifications. It also
    /// re-queries ImportCommand, so the button disables while an import runs.
    /// </summary>
    public bool IsProcessing {
        get => _isProcessing;
        set {
            _isProcessing = value;
            OnPropertyChanged(nameof(IsProcessing));
            OnPropertyChanged(nameof(IsNotProcessing));
            (ImportCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Derived from the same field, so the IsProcessing setter raises its change as well.
    /// </summary>
    public bool IsNotProcessing => !_isProcessing;

    public string StatusText {
        get => _statusText;
        set { _statusText = value; OnPropertyChanged(nameof(StatusText)); }
    }

    /// <summary>
    /// A percentage from 0 to 100, written by RunImport from the worker thread and reset to 0 by
    /// Import when it finishes.
    /// </summary>
    public double ProgressValue {
        get => _progressValue;
        set { _progressValue = value; OnPropertyChanged(nameof(ProgressValue)); }
    }

    // Path-row state driven by the selected import source.
    bool _isExcelMode = true;
    /// <summary>
    /// IsExcelMode and IsGoogleSheetMode are written only by UpdateVisibilityBasedOnImportFrom.
    /// SaveConfigToDb reads them to decide which saved path to refresh.
    /// </summary>
    public bool IsExcelMode {
        get => _isExcelMode;
        set { _isExcelMode = value; OnPropertyChanged(nameof(IsExcelMode)); }
    }

    bool _isGoogleSheetMode;
    public bool IsGoogleSheetMode {
        get => _isGoogleSheetMode;
        set { _isGoogleSheetMode = value; OnPropertyChanged(nameof(IsGoogleSheetMode)); }
    }

    string _filePathLabel = "Path";
    public string FilePathLabel {
        get => _filePathLabel;
        set { _filePathLabel = value; OnPropertyChanged(nameof(FilePathLabel)); }
    }

    string _filePathHint = "Select Excel file path";
    public string FilePathHint {
        get => _filePathHint;
        set { _filePathHint = value; OnPropertyChanged(nameof(FilePathHint)); }
    }

    bool _isBrowseButtonVisible = true;
    /// <summary>
    /// Derived in UpdateVisibilityBasedOnImportFrom from the Excel mode and GlobalVars.BusyOnline.
    /// It is not tied to any saved value.
    /// </summary>
    public bool IsBrowseButtonVisible {
        get => _isBrowseButtonVisible;
        set { _isBrowseButtonVisible = value; OnPropertyChanged(nameof(IsBrowseButtonVisible)); }
    }

    bool _isSheetNoVisible = true;
    public bool IsSheetNoVisible {
        get => _isSheetNoVisible;
        set { _isSheetNoVisible = value; OnPropertyChanged(nameof(IsSheetNoVisible)); }
    }

    bool _isDefaultWarehouseVisible = true;
    /// <summary>
    /// Becomes false once MC_NAME is mapped to a column. ValidMC then skips the Default Warehouse
    /// check, because each row carries its own warehouse.
    /// </summary>
    public bool IsDefaultWarehouseVisible {
        get => _isDefaultWarehouseVisible;
        set { _isDefaultWarehouseVisible = value; OnPropertyChanged(nameof(IsDefaultWarehouseVisible)); }
    }

    bool _isAltUnitVisible = true;
    /// <summary>
    /// Set from CompSettings.AlternateUnit in the constructor. When it is false, ValidAltUnit
    /// accepts an empty alternate unit.
    /// </summary>
    public bool IsAltUnitVisible {
        get => _isAltUnitVisible;
        set { _isAltUnitVisible = value; OnPropertyChanged(nameof(IsAltUnitVisible)); }
    }

    string _fieldName;
    /// <summary>
    /// Bound selections for the mapping pickers. TryAddPickedField takes its values as arguments
    /// and does not read these properties.
    /// </summary>
    public string FieldName {
        get => _fieldName;
        set { _fieldName = value; OnPropertyChanged(nameof(FieldName)); }
    }

    string _excelCol;
    public string ExcelCol {
        get => _excelCol;
        set { _excelCol = value; OnPropertyChanged(nameof(ExcelCol)); }
    }

    string _parentGroup;
    public string ParentGroup {
        get => _parentGroup;
        set { _parentGroup = value; OnPropertyChanged(nameof(ParentGroup)); }
    }

    string _unit;
    public string Unit {
        get => _unit;
        set { _unit = value; OnPropertyChanged(nameof(Unit)); }
    }

    string _altUnit;
    public string AltUnit {
        get => _altUnit;
        set { _altUnit = value; OnPropertyChanged(nameof(AltUnit)); }
    }

    string _conType;
    /// <summary>
    /// Holds "Alt./Main" or "Main/Alt.". It is stored as CFMode 1 or 2, and BuildNewItemDto maps it
    /// to ConFactorType in the same way.
    /// </summary>
    public string ConType {
        get => _conType;
        set { _conType = value; OnPropertyChanged(nameof(ConType)); }
    }

    string _warehouse;
    // 'Default Warehouse' combobox in the parameter form. Pre-filled with the main store in
    // single-godown mode, otherwise with the first warehouse. Used for rows when MC_NAME
    // is not mapped to a column.
    public string Warehouse {
        get => _warehouse;
        set { _warehouse = value; OnPropertyChanged(nameof(Warehouse)); }
    }

    // "Remove Stock In Other Warehouses" check box — wipes every MC reference not present
    // in this import and writes the MC-wise reference rows as the item's only MC set.
    bool _removeStockInOtherWarehouses;
    public bool RemoveStockInOtherWarehouses {
        get => _removeStockInOtherWarehouses;
        set { _removeStockInOtherWarehouses = value; OnPropertyChanged(nameof(RemoveStockInOtherWarehouses)); }
    }

    string _excelFilePath;
    /// <summary>
    /// Holds a file path in Excel mode and a sheet URL in Google Sheet mode. The toggles swap its
    /// content with the per-type caches.
    /// </summary>
    public string ExcelFilePath {
        get => _excelFilePath;
        set { _excelFilePath = value; OnPropertyChanged(nameof(ExcelFilePath)); }
    }

    string _sheetNo = "1";
    /// <summary>
    /// SheetNo, StartRow and EndRow stay strings for binding. They are parsed with int.TryParse
    /// during validation and import, and a failed parse gives 0.
    /// </summary>
    public string SheetNo {
        get => _sheetNo;
        set { _sheetNo = value; OnPropertyChanged(nameof(SheetNo)); }
    }

    string _startRow = "1";
    public string StartRow {
        get => _startRow;
        set { _startRow = value; OnPropertyChanged(nameof(StartRow)); }
    }

    string _endRow = "0";
    /// <summary>
    /// "0" asks for automatic end detection. Excel uses DetectEndRow, and the Google Sheet fetch
    /// sets the end row by ref.
    /// </summary>
    public string EndRow {
        get => _endRow;
        set { _endRow = value; OnPropertyChanged(nameof(EndRow)); }
    }

    /// <summary>
    /// The option lists are created in InitializeCollections. FieldNameOptions and ExcelColOptions
    /// shrink as entries are mapped.
    /// </summary>
    public ObservableCollection<string> ImportFromOptions  { get; set; }
    public ObservableCollection<string> FieldNameOptions   { get; set; }
    public ObservableCollection<string> ExcelColOptions    { get; set; }
    public ObservableCollection<string> ParentGroupOptions { get; set; }
    public ObservableCollection<string> UnitOptions        { get; set; }
    public ObservableCollection<string> AltUnitOptions     { get; set; }
    public ObservableCollection<string> ConTypeOptions     { get; set; }
    public ObservableCollection<string> WarehouseOptions   { get; set; }
    /// <summary>
    /// Each field name and each column should appear at most once. TryAddPickedField enforces this
    /// for user picks, but LoadConfigFromDb adds saved entries directly.
    /// </summary>
    public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

    // Hard cap on how many fields can be picked.
    public const int MaxPickedFields = 10;

    // Validation order: empty → capacity → duplicate-field → duplicate-column.
    public string TryAddPickedField(string fieldName, string excelCol) {
        // Returns null on success, otherwise the message to show. For example, picking MC_NAME for
        // column B when B already holds ITEM_NAME/ITEM_ALIAS returns "Column 'B' is already mapped
        // to 'ITEM_NAME/ITEM_ALIAS'.".
        fieldName = fieldName?.Trim();
        excelCol  = excelCol?.Trim();
        if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(excelCol))
            return "Please select both Field Name and Excel Col.";
        if (PickedFields.Count >= MaxPickedFields)
            return $"Maximum {MaxPickedFields} fields can be picked.";
        foreach (var p in PickedFields) {
            if (CommonFnc.CompareStr(p.PickedField, fieldName, false) == 0)
                return $"'{fieldName}' is already mapped.";
            if (CommonFnc.CompareStr(p.Col, excelCol, false) == 0)
                return $"Column '{excelCol}' is already mapped to '{p.PickedField}'.";
        }
        PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = excelCol });
        // Collection.Remove uses exact string equality, so only an option spelled exactly like the
        // trimmed input is taken off the pickers.
        FieldNameOptions?.Remove(fieldName);
        ExcelColOptions?.Remove(excelCol);
        return null;
    }

    public ICommand ImportCommand { get; }

    bool _isProcessing;
    string _statusText = "";
    double _progressValue;
    /// <summary>
    /// Created per run in Import and disposed and nulled in its finally. RequestAbort cancels it,
    /// and RunImport polls it once per row.
    /// </summary>
    CancellationTokenSource _abortCts;

    // DB-loaded defaults. The form captures these so the Import flow can save them back,
    // and shows the user what was last used.
    string _configExcelFilePath  = "";
    string _configGoogleSheetLink = "";
    string _configStartRow        = "1";
    string _configEndRow          = "0";
    /// <summary>
    /// 0 means Excel and 1 means Google Sheet. The toggle value methods compare against it to
    /// decide whether the saved rows apply to the newly selected type.
    /// </summary>
    short  _configImportType      = 0;

    /// <summary>
    /// Created once in the constructor and used by the load, save and import paths for the life of
    /// the view model.
    /// </summary>
    readonly ItemService    _itemService;
    readonly MCMastService  _mcMastService;
    readonly CommonServices _commonServices;
    readonly MasterService  _masterService;

    /// <summary>
    /// The order matters here. InitializeCollections must run before LoadConfigFromDb, because
    /// loading clears PickedFields and removes entries from the option lists. The visibility
    /// updates run last, so they see the loaded values.
    /// </summary>
    public ImportWarehouseOpStockViewModel() {
        TopMenu = new TopBarMenuMasterViewModel {
            TitleText          = "Import Warehouse Op. Stock",
            UsedForListing     = false,
            StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
            BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
            SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
            BackCommand        = new RelayCommand(BackCommandExecute)
        };

        _itemService    = new ItemService();
        _mcMastService  = new MCMastService();
        _commonServices = new CommonServices();
        _masterService  = new MasterService();

        InitializeCollections();

        // CanExecute is false while IsProcessing is set, which blocks a second import until the
        // first one's finally runs.
        ImportCommand = new RelayCommand(Import, _ => !IsProcessing);
        IsAltUnitVisible = CompSettings.AlternateUnit;

        // Keeps the Default Warehouse row in step with the mapping, including the Clear and Add
        // calls made while loading the saved config.
        if (PickedFields != null)
            PickedFields.CollectionChanged += (_, __) => UpdateDefaultWarehouseVisibility();

        // Load BEFORE ApplyGoogleSheetRestrictions / UpdateVisibilityBasedOnImportFrom so any
        // DB-saved ImportType / values are picked up in the very first paint.
        _loading = true;
        // The finally makes sure `_loading` is reset, so later toggles behave as user actions even
        // if loading fails.
        try { LoadConfigFromDb(); }
        finally { _loading = false; }

        // Runs after loading, with `_loading` false. If a saved Google Sheet type meets a company
        // without Drive docs, the switch to Excel is a real toggle: the link moves into the Google
        // cache, the empty Excel cache fills the path box, and the rows reset to 1/0.
        ApplyGoogleSheetRestrictions();
        UpdateVisibilityBasedOnImportFrom();
        UpdateDefaultWarehouseVisibility();
    }

    /// <summary>
    /// Removing the option alone would leave a selected Google Sheet in place, so the selection is
    /// also forced back to Excel.
    /// </summary>
    void ApplyGoogleSheetRestrictions() {
        if (CompSettings.EnableDocsInGoogleDrive) return;
        ImportFromOptions?.Remove("Google Sheet");
        if (IsGoogleSheetSelected) IsExcelSelected = true;
    }

    // Updates the path row for the selected source: caption, hint, Sheet No row and the
    // Browse button (only in Excel mode outside of online sessions).
    void UpdateVisibilityBasedOnImportFrom() {
        // IsBrowseButtonVisible reads IsExcelMode, so IsExcelMode has to be assigned before it.
        bool google = IsGoogleSheetSelected;
        IsExcelMode          = !google;
        IsGoogleSheetMode    = google;
        IsSheetNoVisible     = !google;          // Sheet No only meaningful for Excel imports
        FilePathLabel        = google ? "Google Sheet URL" : "Path";
        FilePathHint         = google ? "Paste Google Sheet URL" : "Select Excel file path";
        IsBrowseButtonVisible= IsExcelMode && !GlobalVars.BusyOnline;
    }

    // Row values applied on a user toggle: the saved Start/End rows when the saved config
    // belongs to the selected type, otherwise defaults. Sheet No is reset only for Excel.
    void ApplyExcelToggleValues() {
        // Example: the saved config was a Google Sheet using rows 5 to 20. Switching to Excel then
        // sets SheetNo "1", StartRow "1" and EndRow "0" instead of the Google rows.
        if (_configImportType == 0) {
            StartRow = _configStartRow;
            EndRow   = _configEndRow;
        } else {
            SheetNo = "1";
            StartRow = "1";
            EndRow   = "0";
        }
    }

    /// <summary>
    /// Same rule for Google Sheet. SheetNo is left alone because that row is hidden and unused in
    /// this mode.
    /// </summary>
    void ApplyGoogleSheetToggleValues() {
        if (_configImportType == 1) {
            StartRow = _configStartRow;
            EndRow   = _configEndRow;
        } else {
            StartRow = "1"; EndRow = "0";
        }
    }

    /// <summary>
    /// Called on every PickedFields change and once from the constructor.
    /// </summary>
    void UpdateDefaultWarehouseVisibility() {
        bool mcColMapped = PickedFields != null && PickedFields.Any(f => CommonFnc.CompareStr(f.PickedField, "MC_NAME") == 0);
        IsDefaultWarehouseVisible = !mcColMapped;
    }

    /// <summary>
    /// While an import is running, RequestAbort takes over, and the form stays open whether or not
    /// the user confirms the abort.
    /// </summary>
    void BackCommandExecute(object obj) {
        if (RequestAbort()) return;
        RequestClose?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns true when it handled the request, whether or not the user agreed to abort. Returns
    /// false when nothing is running, no token exists or the abort was already requested, so the
    /// caller may go on, for example to close.
    /// </summary>
    public bool RequestAbort() {
        if (!IsProcessing || _abortCts == null || _abortCts.IsCancellationRequested) return false;
        if (PopupService.Instance.AskYesNo("Do you want to abort the operation?", "Abort confirmation !")) {
            _abortCts.Cancel();
            // Only a brief message. Import's finally clears StatusText once the worker stops.
            StatusText = "Data Import Terminated";
        }
        return true;
    }

    void InitializeCollections() {
        ImportFromOptions = new ObservableCollection<string> { "Excel", "Google Sheet" };

        // These five names are the ones GetColumnIndexForField looks up in RunImport. Any other
        // field would be ignored by the import.
        FieldNameOptions = new ObservableCollection<string> {
            "ITEM_NAME/ITEM_ALIAS",
            "MC_NAME",
            "MC_OPSTOCK_MAINQTY",
            "MC_OPSTOCK_ALTQTY",
            "MC_AMOUNT"
        };

        // Columns 1 to 256 give "A" to "IV", so every offered column is at most two letters, which
        // is what the saved mapping format assumes.
        ExcelColOptions = new ObservableCollection<string>(generateExcelColumns(256));

        // Each loader returns an empty list on failure, so the form still opens with empty
        // pickers.
        ParentGroupOptions = new ObservableCollection<string>(LoadItemGroupNames());
        var unitNames = LoadUnitNames();
        UnitOptions    = new ObservableCollection<string>(unitNames);
        // Main and alternate units share one loaded list, but each gets its own collection so the
        // lists can change separately.
        AltUnitOptions = new ObservableCollection<string>(unitNames);
        ConTypeOptions = new ObservableCollection<string> { "Alt./Main", "Main/Alt." };

        var warehouseNames = LoadWarehouseNames();
        WarehouseOptions = new ObservableCollection<string>(warehouseNames);

        // Single-godown mode: pre-fill Warehouse from the main store.
        if (!CompSettings.MultiGodown) {
            try {
                string mainStoreName = _commonServices.getBusyObjFI().MasterCode2Name(201, (short)11);
                if (!string.IsNullOrEmpty(mainStoreName)) {
                    // FirstOrDefault yields null when the main store name is missing from the
                    // loaded list, and the fallback below then applies.
                    Warehouse = warehouseNames.FirstOrDefault(w => CommonFnc.CompareStr(w, mainStoreName) == 0);
                }
            } catch (Exception) { }
        }
        // Also covers multi-godown mode, or a failed lookup, by taking the first warehouse in
        // sorted order. An empty list leaves Warehouse null.
        if (string.IsNullOrEmpty(Warehouse)) Warehouse = warehouseNames.FirstOrDefault();

        // Created last. The constructor attaches its CollectionChanged handler only after this
        // assignment.
        PickedFields = new ObservableCollection<PickedFieldItem>();
    }

    /// <summary>
    /// Synchronous. Called from the worker thread, it blocks until the dispatcher has run the
    /// action. On the UI thread, or when no Application exists, it runs inline. This is why callers
    /// can read values the action sets.
    /// </summary>
    static void RunOnUI(Action action) {
        if (action == null) return;
        var d = Application.Current?.Dispatcher;
        if (d != null && !d.CheckAccess()) d.Invoke(action);
        else                               action();
    }

    /// <summary>
    /// Runs the work on a new STA background thread, as the COM-based Excel reader expects, and
    /// exposes completion as a Task. An exception from the work becomes a faulted task and is
    /// rethrown at the await.
    /// </summary>
    static Task RunOnStaThreadAsync(Action work) {
        // RunContinuationsAsynchronously keeps the awaiting code from running inline on the worker
        // thread when the result is set.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var thread = new Thread(() => {
            try { work(); tcs.TrySetResult(true); }
            catch (Exception ex) { tcs.TrySetException(ex); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        // As a background thread it does not keep the process alive if the application shuts down
        // during an import.
        thread.IsBackground = true;
        thread.Start();
        return tcs.Task;
    }

    /// <summary>
    /// Yields lazily. Each name comes from indexToExcelColumn, starting at 1.
    /// </summary>
    static IEnumerable<string> generateExcelColumns(int count) {
        for (int i = 1; i <= count; i++) yield return indexToExcelColumn(i);
    }

    /// <summary>
    /// Converts a 1-based index to bijective base-26, with no zero digit, which is why n is
    /// decremented before each letter. For 28: 27 gives 'B', then 27/26 = 1 becomes 0 and gives
    /// 'A', so the result is "AB". For 256 the result is "IV".
    /// </summary>
    static string indexToExcelColumn(int n) {
        var sb = new StringBuilder();
        for (; n > 0; n /= 26) {
            n--;
            sb.Insert(0, (char)('A' + n % 26));
        }
        return sb.ToString();
    }

    List<string> LoadItemGroupNames() {
        try {
            // Reads up to 5000 item-group rows sorted by name and keeps the name column C1. Blank
            // names are dropped and the rest are sorted again. Any failure yields an empty list.
            var (items, _) = new MastListingService().getMastListPaged(MasterConstants.IGRP_MAST, 0, 5000, null, null, null, null, nameof(ItemGrpLedBrowseDTO.Name), true);
            return items.Select(d => d.C1).Where(n => !string.IsNullOrWhiteSpace(n)).OrderBy(n => n).ToList();
        } catch { return new(); }
    }

    List<string> LoadUnitNames() {
        try {
            // Same query and filtering for the unit master. The result feeds both unit pickers.
            var (items, _) = new MastListingService().getMastListPaged(MasterConstants.UNIT_MAST, 0, 5000, null, null, null, null, nameof(ItemGrpLedBrowseDTO.Name), true);
            return items.Select(d => d.C1).Where(n => !string.IsNullOrWhiteSpace(n)).OrderBy(n => n).ToList();
        } catch { return new(); }
    }

    List<string> LoadWarehouseNames() {
        try {
            // Same query and filtering for the warehouse (MC) master. The result feeds the Default
            // Warehouse combobox and the main-store lookup.
            var (items, _) = new MastListingService().getMastListPaged(MasterConstants.MC_MAST, 0, 5000, null, null, null, null, nameof(ItemGrpLedBrowseDTO.Name), true);
            return items.Select(d => d.C1).Where(n => !string.IsNullOrWhiteSpace(n)).OrderBy(n => n).ToList();
        } catch { return new(); }
    }

    /// <summary>
    /// Reads the saved parameters for the item master under document type 80, the same key
    /// SaveConfigToDb writes, and pushes them through the property setters. Every failure is
    /// swallowed, so defaults stay in place.
    /// </summary>
    void LoadConfigFromDb() {
        try {
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImportExcelConfigRepository>();
            var config = repo?.Read(MasterConstants.ITEM_MAST, 80);
            if (config == null) return;

            // A non-positive saved start row keeps the default "1". The end row is always copied,
            // because 0 is a valid "detect automatically" value.
            if (config.StartingRow > 0) StartRow = ((int)config.StartingRow).ToString();
            EndRow = ((int)config.EndingRow).ToString();
            if (config.ExcelSheetNo > 0) SheetNo = config.ExcelSheetNo.ToString();
            // The single saved path field holds a file path or a link depending on the saved type.
            // It is shown as-is in the path box.
            if (!string.IsNullOrEmpty(config.ExcelFilePath)) ExcelFilePath = config.ExcelFilePath;

            _configImportType = config.ImportType;
            // The saved path belongs to the saved type; the other type's cache stays empty.
            if (config.ImportType == 0)
                 _configExcelFilePath  = config.ExcelFilePath ?? "";
            else _configGoogleSheetLink= config.ExcelFilePath ?? "";

            _excelFilePathCache  = _configExcelFilePath;
            _googleSheetLinkCache= _configGoogleSheetLink;
            // Taken after the adjustments above, so the remembered rows match what the form shows.
            _configStartRow = StartRow;
            _configEndRow   = EndRow;

            // Excel is set first. For type 1 the attempt to clear Excel is refused, since nothing
            // else is selected yet, and setting Google Sheet then clears it. For any other type
            // the form stays on Excel.
            IsExcelSelected     = (config.ImportType == 0);
            IsGoogleSheetSelected= (config.ImportType == 1);

            // Parent Group / Unit / Alt Unit / Default Warehouse — DB stores master codes;
            // resolve to names before display.
            if (config.ParentGroup > 0) {
                // Each code is resolved in its own try, so one unknown code does not stop the
                // others. A null name keeps the current value.
                try { ParentGroup = _masterService?.MasterCode2Name(config.ParentGroup) ?? ParentGroup; }
                catch (Exception) { }
            }
            if (config.Unit > 0) {
                try { Unit = _masterService?.MasterCode2Name(config.Unit) ?? Unit; }
                catch (Exception) { }
            }
            if (config.AltUnit > 0) {
                try { AltUnit = _masterService?.MasterCode2Name(config.AltUnit) ?? AltUnit; }
                catch (Exception) { }
            }
            if (config.MCCode > 0) {
                try { Warehouse = _masterService?.MasterCode2Name(config.MCCode) ?? Warehouse; }
                catch (Exception) { }
            }

            // Matches SaveConfigToDb: 2 is Main/Alt. and 1 is Alt./Main. Any other value leaves
            // ConType unset.
            if (config.CFMode == 2) ConType = "Main/Alt.";
            else if (config.CFMode == 1) ConType = "Alt./Main";

            // Each segment is a field name padded to 28 characters followed by a column padded to
            // 2. The field is read up to the first space and the column from the last two
            // characters. Example: "MC_NAME" plus padding plus " B" gives MC_NAME mapped to B.
            if (config.ConnectedStrings != null && config.ConnectedStrings.Count > 0 && PickedFields != null) {
                PickedFields.Clear();
                foreach (var chunkLine in config.ConnectedStrings) {
                    if (string.IsNullOrWhiteSpace(chunkLine)) continue;
                    foreach (var seg in chunkLine.Split(',')) {
                        if (string.IsNullOrWhiteSpace(seg)) continue;
                        int sp = seg.IndexOf(' ');
                        if (sp <= 0) continue;
                        string fieldName = seg.Substring(0, sp).Trim();
                        string col = seg.Length >= 2 ? seg.Substring(seg.Length - 2).Trim() : "";
                        if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(col)) continue;
                        PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = col });
                        // Saved entries skip TryAddPickedField's checks, but the option lists are
                        // still trimmed so the pickers match the loaded mapping.
                        FieldNameOptions?.Remove(fieldName);
                        ExcelColOptions?.Remove(col);
                    }
                }
            }
        } catch (Exception) { }
    }

    // Saves the user's last (DocName="STANDARD", DocType=80, MasterType=6) Import Parameters.
    void SaveConfigToDb() {
        // Any exception is swallowed, so a failed save never blocks the import that called it.
        try {
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImportExcelConfigRepository>();
            if (repo == null) return;

            // Pack PickedFields into chunks of up to 8 comma-separated segments, each the
            // field name padded to 28 chars followed by the column padded to 2 chars.
            var chunks = new List<string>();
            // Example: 10 mapped fields give one chunk of 8 segments and a second chunk of 2. Each
            // segment is 30 characters, and segments are joined by commas.
            if (PickedFields != null && PickedFields.Count > 0) {
                var current = new StringBuilder();
                int inChunk = 0;
                foreach (var p in PickedFields) {
                    string field = (p.PickedField ?? "").PadRight(28);
                    // PadLeft places a one-letter column such as "B" as " B", which keeps it in
                    // the last two characters that LoadConfigFromDb reads back.
                    string col   = (p.Col ?? "").PadLeft(2);
                    if (current.Length > 0) current.Append(',');
                    current.Append(field).Append(col);
                    inChunk++;
                    if (inChunk == 8) { chunks.Add(current.ToString()); current.Clear(); inChunk = 0; }
                }
                if (current.Length > 0) chunks.Add(current.ToString());
            }

            // Resolve master NAMES the user picked into integer codes for storage.
            int parentGroupCode = ResolveMasterCode(ParentGroup, 5);
            int unitCode        = ResolveMasterCode(Unit,        8);
            int altUnitCode     = ResolveMasterCode(AltUnit,     8);
            int warehouseCode   = ResolveMasterCode(Warehouse,   11);

            // The TryParse results are discarded. Non-numeric text is stored as 0, and loading
            // turns a 0 start row back into "1".
            _ = int.TryParse(StartRow, out int sRow);
            _ = int.TryParse(EndRow,   out int eRow);
            _ = short.TryParse(SheetNo, out short sheetNo);

            // Blank ConType stores 0, text starting with "Main" stores 2, and anything else stores
            // 1.
            short cfMode = 0;
            if (!string.IsNullOrWhiteSpace(ConType)) {
                if (ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase)) cfMode = 2;
                else cfMode = 1;
            }

            var dto = new ImportExcelConfigDTO {
                MasterType  = MasterConstants.ITEM_MAST,
                StartingRow = sRow,
                EndingRow   = eRow,
                ParentGroup = parentGroupCode,
                Unit        = unitCode,
                AltUnit     = altUnitCode,
                MCCode      = warehouseCode,
                CFMode      = cfMode,
                ExcelSheetNo= sheetNo,
                ExcelFilePath = ExcelFilePath ?? "",            // path on Excel; link on GoogleSheet
                ImportType  = string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase) ? (short)1 : (short)0,
                DocName     = "STANDARD",
                ConnectedStrings = chunks
            };
            // Written with the same document type 80 that LoadConfigFromDb reads.
            repo.Write(dto, 80);

            // Keep the UI cache in lock-step with what we just persisted, so a subsequent
            // toggle doesn't restore a stale value.
            _configImportType = dto.ImportType;
            // Only the cache of the mode now shown is refreshed, so the other type's remembered
            // path is kept.
            if      (IsExcelMode)       _configExcelFilePath  = dto.ExcelFilePath ?? "";
            else if (IsGoogleSheetMode) _configGoogleSheetLink= dto.ExcelFilePath ?? "";
            _configStartRow = StartRow;
            _configEndRow   = EndRow;
        } catch (Exception) { }
    }

    int ResolveMasterCode(string name, int masterType) {
        // Returns 0 for a blank name, a missing service or a failing lookup, so a bad name never
        // stops the save.
        if (string.IsNullOrWhiteSpace(name) || _masterService == null) return 0;
        try { return _masterService.getMasterCodeByNameOrAlias(name.Trim(), masterType); }
        catch (Exception) { return 0; }
    }

    static bool masterNameResolves(string name, int masterType) {
        // A name counts as valid only when it maps to a positive code and that code maps back to a
        // non-empty name. Callers check for blank names first, because Trim would throw on null.
        long code = MasterHelper.masterName2CodeIfExist(name.Trim(), masterType);
        if (code <= 0) return false;
        var resolvedName = MasterHelper.masterCode2NameIfExist(code);
        return !string.IsNullOrEmpty(resolvedName);
    }

    bool ValidParentGroup() {
        // On failure it shows the message, asks the view to focus the field and returns false,
        // which stops Import before any work is done.
        if (string.IsNullOrWhiteSpace(ParentGroup) || !masterNameResolves(ParentGroup, MasterConstants.IGRP_MAST)) {
            PopupService.Instance.FieldInvalidMsg(" Specify Parent Group.", "Invalid Data !!");
            FocusRequested?.Invoke(this, "ParentGroup");
            return false;
        }
        return true;
    }

    bool ValidUnit() {
        if (string.IsNullOrWhiteSpace(Unit) || !masterNameResolves(Unit, MasterConstants.UNIT_MAST)) {
            PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
            FocusRequested?.Invoke(this, "Unit");
            return false;
        }
        return true;
    }

    bool ValidAltUnit() {
        // When the alternate unit is disabled for the company, the field may stay empty.
        if (!IsAltUnitVisible) return true;
        if (string.IsNullOrWhiteSpace(AltUnit) || !masterNameResolves(AltUnit, MasterConstants.UNIT_MAST)) {
            PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
            FocusRequested?.Invoke(this, "AltUnit");
            return false;
        }
        return true;
    }

    bool ValidMC() {
        // Only checks that a name is present, not that the master exists. Missing warehouses are
        // created later by EnsureMcExists.
        if (!IsDefaultWarehouseVisible) return true;   // MC_NAME is mapped to a column → per-row value used
        if (string.IsNullOrWhiteSpace(Warehouse)) {
            PopupService.Instance.FieldInvalidMsg("Specify Default Warehouse", " Invalid Data");
            FocusRequested?.Invoke(this, "Warehouse");
            return false;
        }
        return true;
    }

    bool ValidateForm() {
        // Checks run in order and stop at the first failure, each with its own warning.
        // Source-specific checks come first, then rows, then the mapping.
        bool isGoogle = string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);

        if (string.IsNullOrWhiteSpace(ExcelFilePath)) {
            PopupService.Instance.ShowWarning("Validation",
                isGoogle ? "Please provide the URL for the Google Sheet."
                         : "Please specify the Excel file path.");
            return false;
        }

        if (isGoogle) {
            // The URL is accepted only if a spreadsheet id can be extracted from it.
            if (string.IsNullOrEmpty(GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath))) {
                PopupService.Instance.ShowWarning("Validation", "Please provide a valid Google Sheet URL.");
                return false;
            }
        } else {
            // Runs after applyValidPath, so a path typed without an extension has already been
            // completed when possible.
            if (!File.Exists(ExcelFilePath)) {
                PopupService.Instance.ShowWarning("Validation", "File specified does not exist.");
                return false;
            }
            if (!int.TryParse(SheetNo, out var sheetNum) || sheetNum <= 0) {
                PopupService.Instance.ShowWarning("Validation", "Excel Sheet No. must be a valid number greater than zero.");
                return false;
            }
        }

        if (!int.TryParse(StartRow, out var startNum) || startNum <= 0) {
            PopupService.Instance.ShowWarning("Validation", "Starting Row Cannot Be Zero.");
            return false;
        }
        // Example: start 5 with end 3 fails. End "0", or end text that does not parse, passes and
        // later means "detect the last row".
        if (int.TryParse(EndRow, out var endNum) && endNum > 0 && endNum < startNum) {
            PopupService.Instance.ShowWarning("Validation", "End Row should be greater than Starting Row.");
            return false;
        }

        if (PickedFields == null || PickedFields.Count == 0) {
            PopupService.Instance.ShowWarning("Validation", "No Field To Be Imported.");
            return false;
        }
        // Without the item column no row could be attached to an item, so the mapping must include
        // ITEM_NAME/ITEM_ALIAS.
        if (!PickedFields.Any(f => CommonFnc.CompareStr(f.PickedField, "ITEM_NAME/ITEM_ALIAS") == 0)) {
            PopupService.Instance.ShowWarning("Validation", "Please select the ITEM_NAME/ITEM_ALIAS field in the field mapping.");
            return false;
        }
        // Repeats the ValidMC rule for the case where the warehouse row is hidden or shown.
        bool mcColMapped = PickedFields.Any(f => CommonFnc.CompareStr(f.PickedField, "MC_NAME") == 0);
        if (!mcColMapped && string.IsNullOrWhiteSpace(Warehouse)) {
            PopupService.Instance.ShowWarning("Validation", "Please specify a default Warehouse.");
            return false;
        }

        return true;
    }

    // Silently normalize a user-typed path before validation. Handles the case where the
    // user types "...FileName" without ".xls" / ".xlsx"; pick whichever extension actually
    // EXISTS on disk, falling back to ".xls" so the existing "File does not exist" message
    // still fires for genuinely missing files.
    void applyValidPath() {
        // Example: typing "stock" when only "stock.xlsx" exists changes the box to "stock.xlsx".
        // When neither file exists it becomes "stock.xls", which then fails the existence check.
        if (string.IsNullOrWhiteSpace(ExcelFilePath)) return;
        // An exact comparison against the ImportFrom text, which is always "Excel" or "Google
        // Sheet".
        if (ImportFrom == "Google Sheet") return;
        if (Path.HasExtension(ExcelFilePath)) return;
        string withXls  = ExcelFilePath + ".xls";
        string withXlsx = ExcelFilePath + ".xlsx";
        if (File.Exists(withXls))  { ExcelFilePath = withXls;  return; }
        if (File.Exists(withXlsx)) { ExcelFilePath = withXlsx; return; }
        ExcelFilePath = withXls;
    }

    // Files of 50 MB or more can take a lot of memory and time. Ask before going further.
    bool confirmLargeFileImport() {
        // Returns true, meaning continue, when the path is blank, missing or unreadable, leaving
        // those cases to other checks. Example: a file of 78,643,200 bytes is over the
        // 52,428,800-byte threshold and is reported as "75.0 MB".
        try {
            if (string.IsNullOrWhiteSpace(ExcelFilePath)) return true;
            if (!File.Exists(ExcelFilePath)) return true;
            long size = new FileInfo(ExcelFilePath).Length;
            const long threshold = 50L * 1024 * 1024;
            if (size < threshold) return true;

            double mb = size / (1024.0 * 1024.0);
            return PopupService.Instance.AskYesNo(
                $"The selected file is {mb:F1} MB. Importing a very large workbook can use a lot of memory and may take several minutes. Continue?",
                "Large File Warning");
        } catch { return true; }
    }

    /// <summary>
    /// async void command handler. It completes the path, checks rights, asks for confirmation,
    /// validates, and then runs the import on the STA thread. Any exception escaping the inner
    /// steps lands in the outer catch and is reported as a read/open failure.
    /// </summary>
    async void Import(object obj) {
        try {
            applyValidPath();

            // The policy calls return delegates that are invoked at once. An import both creates
            // and modifies items, so it needs both rights.
            bool canCreate = MasterPolicy.canCreate(MasterConstants.ITEM_MAST)();
            bool canModify = MasterPolicy.canModify(MasterConstants.ITEM_MAST)();
            if (!canCreate || !canModify) {
                string msg = !canCreate && !canModify
                    ? "You cannot import as you don't have rights to create/modify Item Master."
                    : !canModify
                        ? "You cannot import as you don't have rights to modify Item Master."
                        : "You cannot import as you don't have rights to create Item Master.";
                PopupService.Instance.ShowWarning("Can't proceed !", msg);
                return;
            }

            // Confirmation is asked before validation, so a user who says yes can still be stopped
            // by a validation message.
            if (!PopupService.Instance.AskYesNo("Start Data Import?", "Confirm Import")) return;

            if (!ValidParentGroup()) return;
            if (!ValidUnit()) return;
            if (!ValidAltUnit()) return;
            if (!ValidMC()) return;
            if (!ValidateForm()) return;

            if (!string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase)
                && !confirmLargeFileImport()) return;

            IsProcessing = true;
            StatusText = "Please Wait ..... Opening Files For Import";
            ProgressValue = 0;
            // Disposes any leftover source before creating the one for this run. The source is
            // checked by RequestAbort and RunImport.
            _abortCts?.Dispose();
            _abortCts = new CancellationTokenSource();

            // Handed to the worker, which updates StatusText from the STA thread through it.
            var setStatus = new Action<string>(msg => { StatusText = msg ?? ""; });

            // Awaits an empty operation at ContextIdle so the dispatcher renders the busy state
            // (status text, disabled button) before the long import begins.
            await Application.Current.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle);

            (int created, int updated, bool hasErrors, string errorFile, bool cancelled) result = (0, 0, false, "", false);
            // The result tuple is captured by the worker lambda, assigned on the STA thread and
            // read only after the await has completed.
            try {
                // Saved before reading the source, so the parameters persist even when the import
                // itself fails.
                SaveConfigToDb();

                bool isGoogleSheet = string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);

                // Register and Revoke bracket the STA work, and the finally revokes even when the
                // worker throws.
                ComMessageFilter.Register();
                try {
                    await RunOnStaThreadAsync(() => {
                        result = isGoogleSheet
                            ? ImportFromGoogleSheet(setStatus)
                            : ImportFromExcel(setStatus);
                    });
                } finally {
                    ComMessageFilter.Revoke();
                }

                // The early exits in ImportFromExcel and ImportFromGoogleSheet return cancelled =
                // true, so those runs write no user-log entry.
                if (!result.cancelled) {
                    try {
                        string logData = $"MC References - Processed:{result.created + result.updated} " +
                                         $"Created:{result.created} Updated:{result.updated}";
                        // Processed is created plus updated. Any failure while logging is ignored.
                        BusyObj.os.SaveDataImportExportUserLog("M02-05-10-06", "", 1, logData);
                    } catch { }
                }
            } finally {
                // Always runs, resetting the busy state and dropping the token, so the button
                // re-enables and RequestAbort returns false again.
                IsProcessing = false;
                StatusText = "";
                ProgressValue = 0;
                _abortCts?.Dispose();
                _abortCts = null;
            }
        } catch (Exception ex) {
            // The inner finally has already run by now. These lines reset the state again for
            // failures thrown before the inner try.
            IsProcessing = false;
            StatusText = "";
            ProgressValue = 0;
            PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.Message + ").");
        }
    }

    /// <summary>
    /// One accepted spreadsheet row, buffered until the item it belongs to changes.
    /// </summary>
    sealed class WarehouseStockRow {
        public string  MCName  { get; set; }
        public double  MainQty { get; set; }
        public double  AltQty  { get; set; }
        public double  Amount  { get; set; }
    }

    (int created, int updated, bool hasErrors, string errorFile, bool cancelled) ImportFromExcel(Action<string> setStatus) {
        // Runs on the STA worker. It opens the workbook, checks the sheet number, settles the end
        // row, copies the block into memory and passes a cell reader to RunImport.
        _ = int.TryParse(SheetNo, out int sheetNum);
        _ = int.TryParse(StartRow, out int startRow);
        _ = int.TryParse(EndRow,   out int endRow);

        // A sheet number that is unparseable or not positive falls back to the first sheet.
        if (sheetNum <= 0) sheetNum = 1;

        setStatus("Please Wait ..... Opening Files For Import");

        // Read only up to the last mapped column.
        int lastCol = 1;
        // Example: columns A, C and F mapped give lastCol 6, so only columns A to F are scanned
        // and copied.
        foreach (var p in PickedFields) {
            int idx = ExcelColumnToIndex(p.Col);
            if (idx > lastCol) lastCol = idx;
        }
        if (lastCol < 1) lastCol = MaxPickedFields;

        Controller.Helpers.MemoryExcelReader memReader;
        // The sheet is read into memory in one go, then the workbook is closed.
        using (var comReader = new Controller.Helpers.ExcelComReader()) {
            comReader.Open(ExcelFilePath, sheetNum);

            // The sheet count is known only after Open. An out-of-range number ends the run
            // without reading anything.
            if (sheetNum > comReader.SheetCount) {
                RunOnUI(() => {
                    PopupService.Instance.ShowWarning("Import",
                        "Invalid Sheet Number.");
                });
                return (0, 0, false, "", true);
            }

            // An explicit end row is used as given. Otherwise the end is detected from startRow
            // across the mapped columns.
            int detectedEnd = endRow > 0 ? endRow : comReader.DetectEndRow(startRow, lastCol);
            if (detectedEnd < startRow) {
                RunOnUI(() =>
                    PopupService.Instance.ShowInfo("Import",
                        "No data rows found starting from the specified Start Row."));
                return (0, 0, false, "", true);
            }
            // Copies the rows into memory. Leaving the using block then disposes the COM reader
            // before any item is processed.
            memReader = comReader.ReadAllToMemory(startRow, detectedEnd, lastCol);
            endRow = detectedEnd;
        }

        using (memReader) {
            // The in-memory reader stays alive until RunImport returns, because the readCell
            // lambda calls into it.
            return RunImport((r, c) => memReader.GetCell(r, c), startRow, endRow, setStatus, "Excel");
        }
    }

    (int created, int updated, bool hasErrors, string errorFile, bool cancelled) ImportFromGoogleSheet(Action<string> setStatus) {
        // Runs on the STA worker. It fetches the sheet into memory and passes a cell reader to
        // RunImport. Unlike Excel, there is no sheet number.
        _ = int.TryParse(StartRow, out int startRow);
        _ = int.TryParse(EndRow,   out int endRow);

        setStatus("Please Wait ..... Accessing Google Sheet For Import");

        // Lets the fetch helper ask the user a yes/no question. RunOnUI is synchronous, so `r`
        // holds the answer when it returns.
        Func<string, string, bool> msgBoxYesNo = (msg, title) => {
            bool r = false;
            RunOnUI(() => r = PopupService.Instance.AskYesNo(msg, title));
            return r;
        };

        // Materialise the whole sheet in memory.
        string fetchError = null;
        // endRow and fetchError come back by ref. The check below uses the possibly replaced
        // endRow, which matters when 0 asked for detection.
        var memReader = GoogleSheetHelpers.FetchAsMemoryReader(
            ExcelFilePath,
            startRow,
            ref endRow,
            ref fetchError,
            msgBoxYesNo);
        // A using block accepts null and skips Dispose, so the null check inside is reached
        // safely.
        using (memReader) {
            if (memReader == null) {
                RunOnUI(() => PopupService.Instance.ShowError("Google Sheet Import",
                    string.IsNullOrEmpty(fetchError) ? "Unable to read data from the specified Google Sheet URL." : fetchError));
                return (0, 0, false, "", true);
            }
            if (endRow < startRow) {
                RunOnUI(() => PopupService.Instance.ShowInfo("Import",
                    "No data rows found starting from the specified Start Row."));
                return (0, 0, false, "", true);
            }

            return RunImport((r, c) => memReader.GetCell(r, c), startRow, endRow, setStatus, "Google Sheet");
        }
    }

    // Shared import loop. readCell(row,col) hides whether the cell comes from an Excel
    // workbook or a Google Sheet. Starting/EndingRow are 1-based inclusive.
    (int created, int updated, bool hasErrors, string errorFile, bool cancelled) RunImport(
        Func<int, int, string> readCell,
        int startRow,
        int endRow,
        Action<string> setStatus,
        string sourceLabel) {

        // Cache of MCs known to exist, filled by EnsureMcExists so each MC is looked up
        // or created only once per import run.
        _knownExistingMcs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Each index is 1-based. A field that is not mapped gives 0.
        int idxItemName = GetColumnIndexForField("ITEM_NAME/ITEM_ALIAS");
        int idxMcName   = GetColumnIndexForField("MC_NAME");
        int idxMain     = GetColumnIndexForField("MC_OPSTOCK_MAINQTY");
        int idxAlt      = GetColumnIndexForField("MC_OPSTOCK_ALTQTY");
        int idxAmount   = GetColumnIndexForField("MC_AMOUNT");
        // When MC_NAME is mapped, each row supplies its warehouse; otherwise the combobox or main
        // store applies.
        bool mcColMapped = idxMcName > 0;

        // In single-godown mode every row goes to the main store.
        string singleGodownMode = null;
        // Outside multi-godown mode this looks up the main store name. It stays null if the lookup
        // fails, and rows then fall through to the other rules.
        if (!CompSettings.MultiGodown) {
            try {
                singleGodownMode = _commonServices.getBusyObjFI().MasterCode2Name(201, (short)11);
            } catch (Exception) { }
        }

        int created = 0, updated = 0;
        // Example: rows 2 to 501 are 500 rows, so tick is 5 and the status updates every fifth
        // row. Fewer than 100 rows give tick 1.
        int tick = Math.Max(1, (endRow - startRow + 1) / 100);
        bool hasErrors = false;
        string errorFilePath = "";

        using (var log = new ImportErrorLogger()) {
            // The log file path is captured right after Begin and is what the method returns as
            // the error file.
            log.Begin();
            errorFilePath = log.FilePath;

            string prevItemName = null;
            // Tracks the last row added to the buffer. Error messages for a whole item quote this
            // row.
            int    boundaryRow  = startRow;

            // Rows buffered for the current item, flushed at each item boundary.
            List<WarehouseStockRow> stockBuffer = new List<WarehouseStockRow>();

            // Most-recent MC Name seen, so rows with a blank MC_NAME inherit it.
            string lastSeenMcName = "";
            // Set only by the abort check. It changes the closing popup text.
            bool cancelled = false;

            // Runs one pass past endRow. That extra pass reads no cell and only flushes the last
            // item.
            for (int row = startRow; row <= endRow + 1; row++) {
                // Checked once per row. On abort the loop breaks at once, and the item still in
                // the buffer is not saved.
                if (_abortCts != null && _abortCts.IsCancellationRequested) { cancelled = true; break; }
                if (row <= endRow && (row - startRow) % tick == 0) {
                    setStatus($"Importing Row Number : {row}");
                    int total = endRow - startRow + 1;
                    // Example: rows 2 to 501 at row 251 give 250 / 500 × 100 = 50.
                    ProgressValue = total > 0 ? (double)(row - startRow + 1) / total * 100.0 : 0;
                }

                // The extra pass at endRow+1 flushes the LAST item too.
                string rowItemName = null;
                // Example: item cells "A", "", "A", "B". The blank row inherits A, so rows 1 to 3
                // form one group, which is flushed when B appears.
                if (row <= endRow) {
                    rowItemName = readCell(row, idxItemName)?.Trim();
                    // A blank item cell continues the previous item.
                    if (string.IsNullOrEmpty(rowItemName)) rowItemName = prevItemName;
                }

                // Item switch (real or end of data).
                if ((row > endRow || (!string.IsNullOrEmpty(prevItemName)
                    && CommonFnc.CompareStr(rowItemName, prevItemName) != 0))
                    && !string.IsNullOrEmpty(prevItemName)) {
                    // Fires when the item name changes or on the extra pass, and only after some
                    // item has been seen. The buffered rows are then saved against the previous
                    // item.
                    ProcessWarehouseOpStock(prevItemName, stockBuffer, mcColMapped, boundaryRow, log,
                        ref created, ref updated, sourceLabel);
                    // A new list is started instead of clearing, so the list just handed over is
                    // not touched afterwards.
                    stockBuffer = new List<WarehouseStockRow>();
                }

                if (row > endRow) break;

                // A blank row has already inherited prevItemName, so this assignment never clears
                // it.
                if (!string.IsNullOrEmpty(rowItemName)) prevItemName = rowItemName;

                // Inherit last-seen MC if blank, but DON'T update it from a blank row.
                string mcName = null;
                // Updated before the item checks and never reset between items. The first row of a
                // new item with a blank warehouse therefore carries over the previous item's
                // warehouse.
                if (idxMcName > 0) {
                    mcName = readCell(row, idxMcName)?.Trim();
                    if (!string.IsNullOrEmpty(mcName)) lastSeenMcName = mcName;
                }

                if (string.IsNullOrEmpty(prevItemName)) {
                    // Stranded stock-qty data with no item to attach to.
                    if (idxMain > 0) {
                        // Rows before the first item name are dropped. A log line is written only
                        // when they carry a main quantity.
                        string mainVal = readCell(row, idxMain);
                        if (!string.IsNullOrWhiteSpace(mainVal))
                            log.WriteLine($"Item -Master does not exist.( Row No.-{row} Of {sourceLabel})");
                    }
                    continue;
                }

                // A missing main quantity, including an unmapped main column, logs the row and
                // skips it. A zero quantity has to be written explicitly.
                string mainQtyStr = idxMain > 0 ? readCell(row, idxMain) : null;
                if (string.IsNullOrWhiteSpace(mainQtyStr)) {
                    log.WriteLine($"Item -Couldn't import MC-wise Opening Ref at( Row No.-{row} Of {sourceLabel}) as invalid MC Name.");
                    continue;
                }

                // Blank cells parse as 0, so unmapped alternate-quantity or amount columns
                // contribute nothing.
                double mainQty = parseNumeric(mainQtyStr);
                double altQty  = parseNumeric(readCell(row, idxAlt));
                double amount  = parseNumeric(readCell(row, idxAmount));

                // Resolution order:
                //   1. !CompSettings.MultiGodown + main store    → main store
                //   2. mcColMapped                               → per-row value
                //   3. otherwise                                 → user's Default Warehouse combobox
                // canonicalizeMcName then applies the master-table spelling.
                string mcNameForRow;
                // The single-godown main store wins even when MC_NAME is mapped.
                if (!CompSettings.MultiGodown && !string.IsNullOrEmpty(singleGodownMode))
                    mcNameForRow = singleGodownMode;
                else if (mcColMapped)
                    mcNameForRow = lastSeenMcName;
                else
                    mcNameForRow = Warehouse;
                // Names that match an existing warehouse take its stored spelling, so the grouping
                // and lookups downstream see one form.
                mcNameForRow = canonicalizeMcName(mcNameForRow);

                stockBuffer.Add(new WarehouseStockRow {
                    MCName  = mcNameForRow,
                    MainQty = mainQty,
                    AltQty  = altQty,
                    Amount  = amount
                });
                // Advanced only for buffered rows, so skipped rows never become the row quoted for
                // an item.
                boundaryRow = row;
            }

            // End's result is taken as whether any error lines were written.
            hasErrors = log.End(false);
            string errorFile = log.FilePath;
            // Locals are captured for the popup callback, which runs later on the UI thread.
            bool hasErrorsLocal = hasErrors;
            string successMsg = cancelled ? "Data Import Terminated"
                                          : "Item WH-Wise Opening References Imported Successfully";
            // The success popup is shown even when rows were logged as errors. Its callback then
            // offers to open the error file, and a failure to open it is ignored.
            RunOnUI(() => PopupService.Instance.ShowSuccess("Data Import", successMsg, () => {
                if (hasErrorsLocal && !string.IsNullOrEmpty(errorFile) && File.Exists(errorFile)
                    && PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?", "Show Errors !")) {
                    try { System.Diagnostics.Process.Start(errorFile); } catch (Exception) { }
                }
            }));
        }

        // The counts reach Import for the user-log entry, and hasErrors reports whether the error
        // file has content.
        return (created, updated, hasErrors, errorFilePath, false);
    }

    // MARK: - Persist + boundary handler

    void ProcessWarehouseOpStock(string itemName,
                                 List<WarehouseStockRow> rows,
                                 bool mcColMapped,
                                 int boundaryRow,
                                 ImportErrorLogger log,
                                 ref int createdCount,
                                 ref int updatedCount,
                                 string sourceLabel) {
        // Called once per item group. It ensures the warehouses exist, finds or creates the item,
        // merges the buffered rows into its opening stock, recomputes the totals and saves. Each
        // failure writes one log line quoting boundaryRow and leaves the item as it was at that
        // point.
        string errStr = "";

        // Register every MC referenced by this item's rows that doesn't exist yet.
        var distinctMcs = rows.Select(r => r.MCName).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        var failedMcs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Each distinct warehouse is checked once per group, and repeats across groups hit the
        // per-run cache. EnsureMcExists reports failure through errStr.
        foreach (var mcName in distinctMcs) {
            try {
                EnsureMcExists(mcName, ref errStr);
                if (!string.IsNullOrEmpty(errStr)) {
                    failedMcs.Add(mcName);
                    // errStr is reset so the next warehouse's result is not mistaken for a
                    // failure.
                    errStr = "";
                }
            } catch { failedMcs.Add(mcName); }
        }
        // Drop buffered rows whose MC failed to create.
        if (failedMcs.Count > 0) {
            // Rows with a blank warehouse are kept. Only rows naming a warehouse that could not be
            // created are dropped.
            rows = rows.Where(r => string.IsNullOrWhiteSpace(r.MCName) || !failedMcs.Contains(r.MCName)).ToList();
        }

        ItemDTO existing = null;
        // A failing lookup is treated as "not found", which leads to an attempt to create the
        // item.
        try { existing = _itemService.getItemByName(itemName); } catch { existing = null; }

        bool found = existing != null && !string.IsNullOrWhiteSpace(existing.Name);
        if (!found) {
            var newItem = BuildNewItemDto(itemName);
            // Creation needs a parent group and a main unit, plus an alternate unit when one is
            // required. Without them the item is logged as missing.
            if (string.IsNullOrWhiteSpace(newItem.ParentGrpName) ||
                string.IsNullOrWhiteSpace(newItem.MainUnitName)  ||
                (newItem.AltUnitReq && string.IsNullOrWhiteSpace(newItem.AltUnitName))) {
                log.WriteLine($"Item -Master does not exist.( Row No.-{boundaryRow} Of {sourceLabel})");
                return;
            }

            bool save;
            try { save = _itemService.createItem(newItem, ref errStr); }
            catch (Exception ex) {
                log.WriteLine($"Item -{ex.Message}( Row No.-{boundaryRow} Of {sourceLabel})");
                return;
            }
            if (!save) {
                log.WriteLine($"Item -{errStr}( Row No.-{boundaryRow} Of {sourceLabel})");
                return;
            }
            // Counted as soon as the create succeeds, even if the stock update below later fails.
            createdCount++;

            // Names over 40 chars were truncated on create, so a read-back by the full name
            // would not find the item.
            if (itemName.Length > 40) {
                // BuildNewItemDto stored at most 40 characters, so a longer name would not be
                // found and the stock is not applied.
                log.WriteLine($"Item -Master does not exist.( Row No.-{boundaryRow} Of {sourceLabel})");
                return;
            }
            // Read back to get the stored item, which the merge and modify steps then work on.
            try { existing = _itemService.getItemByName(itemName); } catch { existing = null; }
            if (existing == null || string.IsNullOrWhiteSpace(existing.Name)) {
                log.WriteLine($"Item -Master does not exist.( Row No.-{boundaryRow} Of {sourceLabel})");
                return;
            }
            // Warehouse rows of a new item come from this import only.
            existing.OPStockDetails?.Clear();
        }

        // Guards against a null details list from the loaded item before merging.
        if (existing.OPStockDetails == null) existing.OPStockDetails = new List<OPMCStockDetail>();

        MergeOpStockDetails(existing, rows, mcColMapped, RemoveStockInOtherWarehouses);

        // Totals cover every warehouse row left on the item, not just the imported ones. Example:
        // 10 kept plus 15 imported gives "25".
        double sumMainQty = existing.OPStockDetails.Sum(d => d.OPStockMainUnit);
        double sumAltQty  = existing.OPStockDetails.Sum(d => d.OPStockAltUnit);
        double sumAmt     = existing.OPStockDetails.Sum(d => d.Amount);
        existing.OPStockInMainUnit = sumMainQty.ToString("G");
        existing.OPStockInAltUnit  = sumAltQty.ToString("G");
        existing.OPAmount          = sumAmt;

        // For a new item the conversion factor is derived from the imported quantities.
        if (!found && sumMainQty != 0 && sumAltQty != 0) {
            // Example: totals of 25 main and 100 alternate give a factor of 4. BuildNewItemDto
            // always sets type 1 or 2, so this applies to every new item with both totals
            // non-zero.
            if (existing.ConFactorType == 2 || existing.ConFactorType == 1)
                existing.ConversionFactor = sumAltQty / sumMainQty;
        }

        // A new item that needs an alternate unit but still has a zero factor, such as zero
        // alternate totals, is logged and not modified. The created item keeps no stock.
        if (!found && existing.AltUnitReq && existing.ConversionFactor == 0) {
            log.WriteLine($"Item -Conversion factor is zero.( Row No.-{boundaryRow} Of {sourceLabel})");
            return;
        }

        bool ok;
        // Saved under the name from the sheet. For new items that name is at most 40 characters,
        // as checked above.
        try { ok = _itemService.modifyItem(itemName, existing, ref errStr); }
        catch (Exception ex) {
            log.WriteLine($"Item -{ex.Message}( Row No.-{boundaryRow} Of {sourceLabel})");
            return;
        }
        if (!ok) {
            log.WriteLine($"Item -{errStr}( Row No.-{boundaryRow} Of {sourceLabel})");
            return;
        }
        // New items were already counted as created, so only existing items count as updated.
        if (found) updatedCount++;
    }

    // ---------------- helpers ----------------

    ItemDTO BuildNewItemDto(string itemName) {
        // Uses the same "starts with Main" test as SaveConfigToDb, so Main/Alt. gives 2 and
        // anything else gives 1.
        var factType = 1;
        if (!string.IsNullOrWhiteSpace(ConType) && ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
            factType = 2;

        itemName = (itemName ?? "").Trim();
        // Truncated to 40 characters. ProcessWarehouseOpStock relies on this length when deciding
        // whether the item can be read back.
        if (itemName.Length > 40) itemName = itemName.Substring(0, 40);

        // ParentGroup and the units are set as names in both the code fields and the name fields.
        // AltUnitReq follows only whether AltUnit is filled, regardless of IsAltUnitVisible.
        return new ItemDTO {
            MasterType  = MasterConstants.ITEM_MAST,
            Name        = itemName,
            Alias       = "",
            PrintName   = itemName,
            ParentGroup = ParentGroup?.Trim() ?? "",
            ParentGrpName = ParentGroup?.Trim() ?? "",
            MainUnit    = Unit?.Trim() ?? "",
            MainUnitName = Unit?.Trim() ?? "",
            AltUnit     = AltUnit?.Trim() ?? "",
            AltUnitName = AltUnit?.Trim() ?? "",
            AltUnitReq  = !string.IsNullOrWhiteSpace(AltUnit),
            ConFactorType = (short)factType,
            OPStockDetails = new List<OPMCStockDetail>()
        };
    }

    /// <summary>
    /// Writes the buffered rows into the item's opening-stock rows. Imported totals replace the
    /// quantities of matching warehouses instead of adding to them. It then removes duplicate names
    /// and renumbers SrNo from 1.
    /// </summary>
    void MergeOpStockDetails(ItemDTO item,
                             List<WarehouseStockRow> rows,
                             bool mcColMapped,
                             bool removeOthers) {
        if (item.OPStockDetails == null) item.OPStockDetails = new List<OPMCStockDetail>();

        // Without a mapped warehouse column, every row carries the same target (main store or
        // combobox value), so they are summed into a single warehouse row.
        if (!mcColMapped) {
            // Single-warehouse target — collapse every row into the first row's warehouse.
            string defaultMc = rows.FirstOrDefault()?.MCName ?? Warehouse ?? "";
            double totalMain = rows.Sum(r => r.MainQty);
            double totalAlt  = rows.Sum(r => r.AltQty);
            double totalAmt  = rows.Sum(r => r.Amount);

            if (removeOthers) {
                item.OPStockDetails.Clear();
                item.OPStockDetails.Add(new OPMCStockDetail {
                    MCName = defaultMc, OPStockMainUnit = totalMain, OPStockAltUnit = totalAlt, Amount = totalAmt
                });
            } else {
                // Only the matching row is overwritten. Other warehouses keep their stock unless
                // removeOthers is set.
                var targetRow = item.OPStockDetails.FirstOrDefault(d => CommonFnc.CompareStr(d.MCName, defaultMc) == 0);
                if (targetRow != null) {
                    targetRow.OPStockMainUnit = totalMain;
                    targetRow.OPStockAltUnit  = totalAlt;
                    targetRow.Amount          = totalAmt;
                } else {
                    item.OPStockDetails.Add(new OPMCStockDetail {
                        MCName = defaultMc, OPStockMainUnit = totalMain, OPStockAltUnit = totalAlt, Amount = totalAmt
                    });
                }
            }
        } else {
            // MC_NAME mapped — one slot per distinct MC, keyed by trimmed+upper.
            var rowsByMc = rows
                .Where(r => !string.IsNullOrWhiteSpace(r.MCName))
                .GroupBy(r => r.MCName.Trim().ToUpperInvariant())
                .ToDictionary(
                    g => g.Key,
                    g => (DisplayName: g.First().MCName, Rows: g.ToList()));

            // Rows are grouped by trimmed, upper-cased name, and the first row's spelling becomes
            // the displayed name. With removeOthers, warehouses absent from this item's rows are
            // dropped first.
            if (removeOthers)
                item.OPStockDetails.RemoveAll(d => !rowsByMc.ContainsKey((d.MCName ?? "").Trim().ToUpperInvariant()));

            foreach (var kvp in rowsByMc) {
                var subset = kvp.Value.Rows;
                double totalMain = subset.Sum(r => r.MainQty);
                double totalAlt  = subset.Sum(r => r.AltQty);
                double totalAmt  = subset.Sum(r => r.Amount);

                // Matches existing rows by CompareStr on the display name, while grouping used
                // trim and upper-case. Both meet here because names were canonicalized earlier.
                var targetRow = item.OPStockDetails.FirstOrDefault(d => CommonFnc.CompareStr(d.MCName, kvp.Value.DisplayName) == 0);
                if (targetRow != null) {
                    targetRow.OPStockMainUnit = totalMain;
                    targetRow.OPStockAltUnit  = totalAlt;
                    targetRow.Amount          = totalAmt;
                } else {
                    item.OPStockDetails.Add(new OPMCStockDetail {
                        MCName = kvp.Value.DisplayName,
                        OPStockMainUnit = totalMain,
                        OPStockAltUnit  = totalAlt,
                        Amount          = totalAmt
                    });
                }
            }
        }

        // Keep one row per warehouse name (trimmed, case-insensitive; the last one wins).
        if (item.OPStockDetails.Count > 1) {
            // Keeps the last row for each trimmed, upper-cased name. A null name is keyed as
            // empty. The list is replaced only when duplicates were actually found.
            var byMcName = new Dictionary<string, OPMCStockDetail>(StringComparer.Ordinal);
            foreach (var d in item.OPStockDetails)
                byMcName[(d.MCName ?? "").Trim().ToUpperInvariant()] = d;
            if (byMcName.Count != item.OPStockDetails.Count)
                item.OPStockDetails = byMcName.Values.ToList();
        }

        // SrNo runs from 1 to the row count in list order after every change above.
        int sno = 1;
        foreach (var d in item.OPStockDetails) d.SrNo = sno++;
    }

    void EnsureMcExists(string mcName, ref string errStr) {
        // Blank names are left alone and errStr stays empty, so the caller treats them as success.
        if (string.IsNullOrWhiteSpace(mcName)) return;
        string trimmed = mcName.Trim();

        // Cache hit — MC was already resolved or created earlier in this import run.
        if (_knownExistingMcs != null && _knownExistingMcs.Contains(trimmed)) return;

        // Cache miss — look the MC up once and remember it.
        int mcCode = 0;
        // A lookup exception leaves the code at 0, which leads to an attempt to create the
        // warehouse.
        try { mcCode = MasterHelper.MasterName2CodeIfExist(trimmed, MasterConstants.MC_MAST); }
        catch (Exception) { }
        // Caches on the trimmed name, case-insensitively, so later groups skip the lookup.
        if (mcCode > 0) { _knownExistingMcs?.Add(trimmed); return; }

        // MC not in the DB — create it and cache on success.
        var newMc = new MCMastDTO {
            MasterType = MasterConstants.MC_MAST,
            Name = trimmed,
            PrintName = trimmed,
            StockBelongsToYou = true
        };
        // Cached only when the save leaves errStr empty. An exception is turned into an errStr
        // message, so the caller sees a single failure signal.
        try {
            _mcMastService.saveMCMaster(newMc, ref errStr);
            if (string.IsNullOrEmpty(errStr)) _knownExistingMcs?.Add(trimmed);
        } catch (Exception ex) {
            errStr = "saveMCMaster threw: " + ex.Message;
        }
    }

    int GetColumnIndexForField(string fieldName) {
        // Returns the column of the first mapping with this field name, or 0 when the field is not
        // mapped.
        foreach (var p in PickedFields) {
            if (CommonFnc.CompareStr(p.PickedField, fieldName) == 0)
                return ExcelColumnToIndex(p.Col);
        }
        return 0;
    }

    static int ExcelColumnToIndex(string col) {
        // Returns 0 for blank input or any character outside A to Z. For example "A1" gives 0,
        // while "ab" gives 28 after upper-casing.
        if (string.IsNullOrWhiteSpace(col)) return 0;
        col = col.Trim().ToUpperInvariant();
        int idx = 0;
        foreach (char c in col) {
            if (c < 'A' || c > 'Z') return 0;
            idx = idx * 26 + (c - 'A' + 1);
        }
        return idx;
    }

    static double parseNumericInternal(string s, out bool parsed) {
        // Blank text counts as a successful 0. The invariant culture is tried first, then the
        // current culture, and finally the text is stripped to digits, '.', '-', 'e', 'E' and '+'.
        if (string.IsNullOrWhiteSpace(s)) { parsed = true; return 0d; }
        s = s.Trim();
        double v;
        // NumberStyles.Any allows thousands separators and currency symbols, so "1,234.50" parses
        // as 1234.5 here.
        if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out v)) { parsed = true; return v; }
        if (double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out v))   { parsed = true; return v; }
        string cleaned = System.Text.RegularExpressions.Regex.Replace(s, @"[^\d.\-eE+]", "");
        // Example: "qty 250" fails both culture parses and becomes "250" after stripping.
        if (cleaned.Length > 0 && double.TryParse(cleaned, NumberStyles.Any, CultureInfo.InvariantCulture, out v)) { parsed = true; return v; }
        parsed = false;
        return 0d;
    }

    static string canonicalizeMcName(string mcName) {
        if (string.IsNullOrWhiteSpace(mcName)) return mcName;
        // Use the master-table spelling when the MC exists, otherwise the trimmed input.
        string trimmed = mcName.Trim();
        // Returns the master's stored spelling when the name maps to a code and back. Otherwise,
        // or on any exception, it returns the trimmed input.
        try {
            long code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(trimmed, MasterConstants.MC_MAST);
            if (code <= 0) return trimmed;
            string canonical = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code);
            return string.IsNullOrEmpty(canonical) ? trimmed : canonical;
        } catch { return trimmed; }
    }

    /// <summary>
    /// Discards the parsed flag, so text that still cannot be read becomes 0 without any log line.
    /// </summary>
    static double parseNumeric(string s) { bool ok; return parseNumericInternal(s, out ok); }
}
} // namespace Presentation.ViewModels
