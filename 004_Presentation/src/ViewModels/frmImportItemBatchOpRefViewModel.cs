/*
 * Imports opening batch references for items from an Excel workbook or a Google Sheet into the
 * item masters, and backs the WPF screen that sets up that import. The import command first
 * validates the screen and saves its settings. It then reads the chosen row range into memory on a
 * background STA thread and walks it row by row, collecting consecutive rows that share an item
 * name into one group. Each group is split by warehouse and merged into the item's opening stock
 * details, and the item is then created or modified, with problems written to an error log. The
 * warehouse name travels inside each batch narration, behind a one-character separator, until
 * grouping strips it off again. The constructor builds the option lists and restores saved
 * settings while a loading flag keeps the source-switch side effects from running.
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Every settable property raises PropertyChanged through onPropertyChanged, so bound controls
    /// refresh after each assignment, including assignments made from the worker thread during an
    /// import.
    /// </summary>
    public class frmImportItemBatchOpRefViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName lets setters call this without arguments; the compiler supplies the
        /// calling property's name, so the null! default is only used when a caller passes nothing
        /// explicitly and is not a member.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null!) =>
            PropertyChanged?.Invoke(this, new(prop));

        /// <summary>
        /// Both services are created once in the constructor and reused for every item lookup,
        /// create and modify, and for every warehouse lookup and save during an import.
        /// </summary>
        private readonly ItemService _itemService;
        private readonly MCMastService _mcMastService;

        // Separator used to carry the warehouse name inside a batch narration until batches are grouped.
        private const string McSeparator = "\u001F";

        // ── Toolbar ───────────────────────────────────────────────────────────────

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // ── Progress ──────────────────────────────────────────────────────────────

        private bool _isProcessing;
        private string _statusText = "";
        private double _progressValue;
        /// <summary>
        /// Created fresh for each import run and disposed and nulled in import's finally block.
        /// processDataRows polls it only at the top of each row, so a cancel takes effect at the
        /// next row boundary, not in the middle of a row.
        /// </summary>
        private CancellationTokenSource? _abortCts;
        public bool IsProcessing
        {
            get => _isProcessing;
            set { _isProcessing = value; onPropertyChanged(); }
        }
        public string StatusText
        {
            get => _statusText;
            set { _statusText = value; onPropertyChanged(); }
        }
        public double ProgressValue
        {
            get => _progressValue;
            set { _progressValue = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Returns false when no import is running, or when cancellation was already requested.
        /// Otherwise it asks the user to confirm and returns true once the prompt has been shown,
        /// whatever the answer.
        /// </summary>
        public bool RequestAbort()
        {
            if (!IsProcessing) return false;
            if (_abortCts == null || _abortCts.IsCancellationRequested) return false;

            if (Presentation.Services.PopupService.Instance.AskYesNo(
                    "Do you want to abort the operation?", "Abort confirmation !"))
            {
                // Cancel only sets the token. The worker loop notices it before the next row,
                // stops without flushing the item group it was collecting, and still ends with the
                // log and a "Data Import Terminated" popup.
                _abortCts.Cancel();
                StatusText = "Data Import Terminated";
            }
            return true;
        }

        // Dual-cache of the "Excel FilePath" / "Google Sheet URL" textbox value, keyed by source mode.
        private string? _excelFilePathCache;
        /// <summary>
        /// Together with _excelFilePathCache, this keeps a separate textbox value per source mode.
        /// ExcelFilePath itself always shows the value of the current mode.
        /// </summary>
        private string? _googleSheetLinkCache;

        // Guards the Google-Sheet popup from being queued twice.
        private bool _googleSheetPopupQueued;

        // ── Import-From radio ─────────────────────────────────────────────────────

        private string _importFrom; // "Excel" or "Google Sheet"
        /// <summary>
        /// Setting the mode updates the radio buttons and the visibility of sheet-specific
        /// controls. Outside construction it also swaps the textbox contents between the two caches
        /// and queues the Google Sheet help popup.
        /// </summary>
        public string  ImportFrom
        {
            get => _importFrom;
            set
            {
                // Captured before the overwrite so that the cache step below knows which mode the
                // current textbox value belonged to.
                string prev = _importFrom;
                _importFrom = value;
                onPropertyChanged();
                // The two derived radio properties are notified explicitly because they have no
                // backing fields of their own.
                onPropertyChanged(nameof(IsExcelSelected));
                onPropertyChanged(nameof(IsGoogleSheetSelected));
                updateVisibilityBasedOnImportFrom();

                // The setter also runs during loadSavedConfig's initialisation, before the user can change
                // anything. Skip the cache/restore dance then  -  _loading is still true at that point and only
                // flips to false once the constructor finishes wiring things up.
                if (_loading) return;

                // (1) Stash the textbox value we just had under the (old) mode's cache so it isn't lost.
                if (!string.Equals(prev, _importFrom, StringComparison.OrdinalIgnoreCase))
                {
                    // Example: switching from Excel to Google Sheet while the box holds
                    // C:\data\op.xls stores that path in _excelFilePathCache and loads the cached
                    // URL, which is empty on the first visit. Switching back restores
                    // C:\data\op.xls. Setting the same mode again, in any letter case, skips the
                    // swap.
                    if (prev == "Google Sheet")
                        _googleSheetLinkCache = ExcelFilePath ?? "";
                    else if (prev == "Excel")
                        _excelFilePathCache = ExcelFilePath ?? "";

                    // (2) Restore from the new mode's cache.  Empties (on first visit) stay empty.
                    if (_importFrom == "Google Sheet")
                        ExcelFilePath = _googleSheetLinkCache ?? "";
                    else
                        ExcelFilePath = _excelFilePathCache ?? "";
                }

                // Queue the info popup for a later dispatcher pass instead of showing it synchronously,
                // so the window can finish loading before the popup opens. Guarded by a flag so that
                // only one popup is queued at a time.
                if (_importFrom == "Google Sheet" && !_googleSheetPopupQueued)
                {
                    // The flag is set before BeginInvoke and cleared inside the callback. A later
                    // switch to Google Sheet can queue another popup only after the queued one has
                    // run.
                    _googleSheetPopupQueued = true;
                    // ContextIdle priority runs the callback after pending input, layout and
                    // render work, so the window is already drawn when the info popup opens.
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            _googleSheetPopupQueued = false;
                            Presentation.Services.PopupService.Instance.ShowInfo("Import Google Sheet!!",
                                "To Import from Google Sheet. Please refer to the following steps :-" +
                                "\n\n1. Go to your Google Drive and open 'Busy Images and Documents' folder." +
                                "\n2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'." +
                                "\n3. Access sheet named 'Import Sheet' available in respective company folder." +
                                "\n4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy." +
                                "\n5. Specify Start and End rows and Press Import Button.");
                        }),
                        System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
        }
        /// <summary>
        /// True for any mode other than "Google Sheet", including null or empty. The setter acts
        /// only on true, so a radio button being unchecked never changes the mode.
        /// </summary>
        public bool IsExcelSelected
        {
            get => !string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);
            set { if (value && !string.Equals(ImportFrom, "Excel", StringComparison.OrdinalIgnoreCase)) ImportFrom = "Excel"; onPropertyChanged(); onPropertyChanged(nameof(IsGoogleSheetSelected)); }
        }
        /// <summary>
        /// Mirror of IsExcelSelected. The comparison ignores case here, while most other checks in
        /// this class compare ImportFrom to "Google Sheet" exactly.
        /// </summary>
        public bool IsGoogleSheetSelected
        {
            get => string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);
            set { if (value && !string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase)) ImportFrom = "Google Sheet"; onPropertyChanged(); onPropertyChanged(nameof(IsExcelSelected)); }
        }

        // ── ComboBoxes ────────────────────────────────────────────────────────────

        private string _excelField;
        public string  ExcelField
        {
            get => _excelField;
            set { _excelField = value; onPropertyChanged(); }
        }

        private string _selectedFieldInBusy;
        public string  SelectedFieldInBusy
        {
            get => _selectedFieldInBusy;
            set { _selectedFieldInBusy = value; onPropertyChanged(); }
        }

        private string _parentGroup;
        /// <summary>
        /// Held as a master name. saveConfig and validateInputs resolve it to an item-group code,
        /// and buildNewItemDto copies the trimmed name into new items.
        /// </summary>
        public string  ParentGroup
        {
            get => _parentGroup;
            set { _parentGroup = value; onPropertyChanged(); }
        }

        private string _unit;
        public string  Unit
        {
            get => _unit;
            set { _unit = value; onPropertyChanged(); }
        }

        private string _altUnit;
        /// <summary>
        /// processItemBatches compares this with Unit. When it is blank or equal to Unit, ignoring
        /// case, the zero-conversion-factor check does not apply.
        /// </summary>
        public string  AltUnit
        {
            get => _altUnit;
            set { _altUnit = value; onPropertyChanged(); }
        }

        private string _conType;
        /// <summary>
        /// Only the prefix matters. A value starting with "Main" selects conversion type 2 in
        /// saveConfig, buildNewItemDto and processItemBatches, and any other non-empty value
        /// selects type 1.
        /// </summary>
        public string  ConType
        {
            get => _conType;
            set { _conType = value; onPropertyChanged(); }
        }

        private string _warehouse;
        /// <summary>
        /// The default warehouse. In multi-godown mode it is used for rows that get no warehouse
        /// from the sheet, and validateInputs requires it only while its control is visible.
        /// </summary>
        public string  Warehouse
        {
            get => _warehouse;
            set { _warehouse = value; onPropertyChanged(); }
        }

        // ── Checkboxes ────────────────────────────────────────────────────────────

        private bool   _loading = true;
        /// <summary>
        /// When true, an existing warehouse entry's amount is replaced by the imported total, but
        /// only if that total is nonzero. New warehouse entries always take the imported amount.
        /// </summary>
        private bool _overwriteStockValue = true;
        public bool OverwriteStockValue
        {
            get => _overwriteStockValue;
            set { _overwriteStockValue = value; onPropertyChanged(); }
        }

        public void refreshOverwriteStockValueGate()
        {
        }
        private bool _deleteBatchOpRefForOtherWarehouses;

        /// <summary>
        /// When true, an existing item's warehouse entries that receive no batch from the current
        /// item group are removed before the imported batches are merged in.
        /// </summary>
        public bool DeleteBatchOpRefForOtherWarehouses
        {
            get => _deleteBatchOpRefForOtherWarehouses;
            set { _deleteBatchOpRefForOtherWarehouses = value; onPropertyChanged(); }
        }

        // ── Text boxes ────────────────────────────────────────────────────────────

        private string _excelFilePath;
        /// <summary>
        /// Holds either a workbook path or a sheet URL, depending on ImportFrom. The ImportFrom
        /// setter swaps its contents through the two caches.
        /// </summary>
        public string  ExcelFilePath
        {
            get => _excelFilePath;
            set { _excelFilePath = value; onPropertyChanged(); }
        }

        private string _excelSheetNo = "1";
        /// <summary>
        /// A 1-based sheet number kept as text. It is parsed at import time, and only the Excel
        /// source validates it.
        /// </summary>
        public string  ExcelSheetNo
        {
            get => _excelSheetNo;
            set { _excelSheetNo = value; onPropertyChanged(); }
        }
        private string _startRow = "1";
        public string  StartRow
        {
            get => _startRow;
            set { _startRow = value; onPropertyChanged(); }
        }
        private string _endRow = "0";
        /// <summary>
        /// "0" means the last row is found automatically. The Excel path calls DetectEndRow, and
        /// the Google path lets the fetch helper set it by reference.
        /// </summary>
        public string  EndRow
        {
            get => _endRow;
            set { _endRow = value; onPropertyChanged(); }
        }

        // ── Visibility flags ──────────────────────────────────────────────────────

        private bool _isAltUnitVisible   = true;
        /// <summary>
        /// Starting values only. The constructor overwrites them from company settings and from the
        /// picked fields.
        /// </summary>
        private bool _isConTypeVisible   = true;
        private bool _isWarehouseVisible = true;

        private bool _isExcelSheetNoVisible = true;
        private bool _isBrowseButtonVisible = true;
        /// <summary>
        /// Bound as the caption of the path textbox. updateVisibilityBasedOnImportFrom switches it
        /// between the file and URL wording.
        /// </summary>
        private string _excelFilePathLabel = "Excel FilePath";

        /// <summary>
        /// Besides showing or hiding the control, this flag decides whether validateInputs requires
        /// a resolvable alternate unit.
        /// </summary>
        public bool IsAltUnitVisible
        {
            get => _isAltUnitVisible;
            set { _isAltUnitVisible = value; onPropertyChanged(); }
        }
        public bool IsConTypeVisible
        {
            get => _isConTypeVisible;
            set { _isConTypeVisible = value; onPropertyChanged(); }
        }
        /// <summary>
        /// False while MC_NAME is among the picked fields, because the sheet then supplies the
        /// warehouse. validateInputs requires the default warehouse only while this is true.
        /// </summary>
        public bool IsWarehouseVisible
        {
            get => _isWarehouseVisible;
            set { _isWarehouseVisible = value; onPropertyChanged(); }
        }
        public bool IsExcelSheetNoVisible
        {
            get => _isExcelSheetNoVisible;
            set { _isExcelSheetNoVisible = value; onPropertyChanged(); }
        }
        public bool IsBrowseButtonVisible
        {
            get => _isBrowseButtonVisible;
            set { _isBrowseButtonVisible = value; onPropertyChanged(); }
        }
        public string ExcelFilePathLabel
        {
            get => _excelFilePathLabel;
            set { _excelFilePathLabel = value; onPropertyChanged(); }
        }

        // ── Option lists ──────────────────────────────────────────────────────────

        public ObservableCollection<string> ImportFromOptions { get; set; }
        public ObservableCollection<string> ExcelFieldOptions { get; set; }
        /// <summary>
        /// loadSavedConfig removes already-picked field names from this list and picked column
        /// letters from ExcelFieldOptions, so a restored mapping cannot offer the same field or
        /// column again.
        /// </summary>
        public ObservableCollection<string> FieldsInBusyOptions { get; set; }
        public ObservableCollection<string> ParentGroupOptions { get; set; }
        public ObservableCollection<string> UnitOptions { get; set; }
        public ObservableCollection<string> AltUnitOptions { get; set; }
        public ObservableCollection<string> ConTypeOptions { get; set; }
        public ObservableCollection<string> WarehouseOptions { get; set; }
        /// <summary>
        /// Maps each target field to a column letter string. getColumnIndexForField reads it for
        /// every import, and saveConfig serialises it into the saved settings.
        /// </summary>
        public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

        // ── Commands ──────────────────────────────────────────────────────────────

        public ICommand ImportCommand { get; }

        // ── Construction ──────────────────────────────────────────────────────────

        public frmImportItemBatchOpRefViewModel()
        {
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Import Opening Batch Details From Excel/Google Sheet",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCommandExecute)
            };

            // The services are created before the master lookups and the saved-config restore
            // below.
            _itemService = new ItemService();
            _mcMastService = new MCMastService();

            // The order matters. The collections come first because updateWarehouseVisibility
            // walks PickedFields and loadSavedConfig removes entries from the option lists.
            // applyGoogleSheetRestrictions runs after the restore so that a saved Google mode
            // falls back to Excel when Drive documents are disabled.
            initializeCollections();
            updateWarehouseVisibility();
            applyCompanyConfigVisibility();
            loadSavedConfig();
            applyGoogleSheetRestrictions();

            ImportCommand = new RelayCommand(import);
            // Cleared last, so every ImportFrom assignment made during construction skips both the
            // cache swap and the help popup.
            _loading = false;
        }

        private void applyGoogleSheetRestrictions()
        {
            // Returns at once when Drive documents are enabled for the company. Otherwise it drops
            // the Google option and forces Excel mode.
            if (CompSettings.EnableDocsInGoogleDrive) return;

            ImportFromOptions?.Remove("Google Sheet");
            // This runs while _loading is still true, so the forced switch to Excel leaves the
            // path caches and the textbox untouched.
            if (ImportFrom == "Google Sheet")
                ImportFrom = "Excel";
        }

        private void backCommandExecute(object obj)
        {
        }

        private void initializeCollections()
        {
            ImportFromOptions = new ObservableCollection<string> { "Excel", "Google Sheet" };
            // 256 letter columns, A through IV, produced lazily by generateExcelColumns.
            ExcelFieldOptions = new ObservableCollection<string>(generateExcelColumns(256));
            FieldsInBusyOptions = new ObservableCollection<string>
            {
                "ITEM_NAME/ITEM_ALIAS",
                "MC_NAME",
                "BATCH_NO",
                "EXPIRY_DATE",
                "MFG_DATE",
                "BATCH_MRP",
                "BATCH_SALES_PRICE",
                "BATCH_AMOUNT",
                "BATCH_QTY",
                "BATCH_ALTQTY",
                "BATCH_NARRATION"
            };
            ParentGroupOptions = new ObservableCollection<string>(loadItemGroupNames());
            UnitOptions = new ObservableCollection<string>(loadUnitNames());
            // Unit names are loaded twice, one query per list, so the two combo boxes get separate
            // collections.
            AltUnitOptions = new ObservableCollection<string>(loadUnitNames());
            ConTypeOptions = new ObservableCollection<string> { "Alt./Main", "Main/Alt." };
            WarehouseOptions = new ObservableCollection<string>(loadWarehouseNames());
            PickedFields = new ObservableCollection<PickedFieldItem>();
        }

        private static IEnumerable<string> generateExcelColumns(int count)
        {
            for (int i = 1; i <= count; i++)
                yield return indexToExcelColumn(i);
        }

        /// <summary>
        /// Converts a 1-based index to column letters in bijective base 26. The decrement before
        /// each digit makes up for there being no zero letter. Example: 28 becomes 27, which gives
        /// 27 % 26 = 1 ('B'), then 27 / 26 = 1 becomes 0 ('A'), so the result is "AB". 26 gives
        /// "Z".
        /// </summary>
        private static string indexToExcelColumn(int n)
        {
            string column = "";
            while (n > 0)
            {
                n--;
                column = (char)('A' + n % 26) + column;
                n /= 26;
            }
            return column;
        }

        /// <summary>
        /// Alternate unit and conversion type are shown only when the company uses alternate units.
        /// Because validateInputs checks these flags, hiding the controls also stops those fields
        /// from being required.
        /// </summary>
        private void applyCompanyConfigVisibility()
        {
            IsAltUnitVisible = CompSettings.AlternateUnit;
            IsConTypeVisible = CompSettings.AlternateUnit;
            updateWarehouseVisibility();
        }

        // ── Master lookups ────────────────────────────────────────────────────────

        private List<string> loadItemGroupNames()
        {
            // Takes the first page of up to 5000 item-group rows ordered by Name, uses C1 as the
            // display name, drops blanks and sorts the rest. Any exception yields an empty list,
            // so construction continues with an empty combo.
            try
            {
                return new MastListingService()
                    .getMastListPaged(MasterConstants.IGRP_MAST, 0, 5000, null, null, null, null, "Name", true, null)
                    .Item1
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

        private List<string> loadUnitNames()
        {
            try
            {
                // The same query and fallback as loadItemGroupNames, run against the unit master.
                return new MastListingService()
                    .getMastListPaged(MasterConstants.UNIT_MAST, 0, 5000, null, null, null, null, "Name", true, null)
                    .Item1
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

        private List<string> loadWarehouseNames()
        {
            try
            {
                // The same query and fallback, run against the warehouse master. It feeds only the
                // default-warehouse combo, not the per-row warehouse names.
                return new MastListingService()
                    .getMastListPaged(MasterConstants.MC_MAST, 0, 5000, null, null, null, null, "Name", true, null)
                    .Item1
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

        // ── Saved configuration ───────────────────────────────────────────────────

        private void loadSavedConfig()
        {
            // The whole restore sits in a catch-all. A failure part way through keeps whatever had
            // already been applied and leaves the rest at their defaults.
            try
            {
                IImportExcelConfigRepository repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repo == null) return;

                // Reads with the same master type and key number that saveConfig writes with. A
                // null result leaves every field at its default.
                ImportExcelConfigDTO config = repo.Read(MasterConstants.ITEM_MAST, 83);
                if (config == null) return;

                // StartingRow is stored as a number and truncated here. Only a positive value
                // replaces the default "1", while EndingRow is always copied, so a saved 0 keeps
                // automatic end-row detection.
                if (config.StartingRow > 0d)
                    StartRow = ((int)config.StartingRow).ToString();
                EndRow = ((int)config.EndingRow).ToString();

                if (config.ExcelSheetNo > 0)
                    ExcelSheetNo = config.ExcelSheetNo.ToString();

                if (!string.IsNullOrEmpty(config.ExcelFilePath))
                    ExcelFilePath = config.ExcelFilePath;

                // This runs while _loading is true, so the ExcelFilePath just restored stays in
                // the textbox whichever mode is chosen, and neither cache is filled yet.
                ImportFrom = config.ImportType == 1 ? "Google Sheet" : "Excel";

                // Codes are stored and names are shown. A code that no longer maps to a master
                // name leaves the combo empty rather than showing a stale value.
                if (config.ParentGroup > 0)
                {
                    string name = MasterHelper.masterCode2NameIfExist(config.ParentGroup);
                    if (!string.IsNullOrEmpty(name)) ParentGroup = name;
                }
                if (config.Unit > 0)
                {
                    string name = MasterHelper.masterCode2NameIfExist(config.Unit);
                    if (!string.IsNullOrEmpty(name)) Unit = name;
                }
                if (config.AltUnit > 0)
                {
                    string name = MasterHelper.masterCode2NameIfExist(config.AltUnit);
                    if (!string.IsNullOrEmpty(name)) AltUnit = name;
                }
                if (config.MCCode > 0)
                {
                    string name = MasterHelper.masterCode2NameIfExist(config.MCCode);
                    if (!string.IsNullOrEmpty(name)) Warehouse = name;
                }

                // These are the reverse of saveConfig's mapping. 0 or any other value leaves
                // ConType unset.
                if (config.CFMode == 1)
                    ConType = "Alt./Main";
                else if (config.CFMode == 2)
                    ConType = "Main/Alt.";

                // Each saved line holds comma-separated parts, each built by saveConfig as the
                // field name padded to 28 characters followed by the column left-padded to 2. For
                // example, BATCH_NO padded to 28 followed by " C" gives field "BATCH_NO" and
                // column "C". Parts with no space, or with a leading space, are skipped.
                if (config.ConnectedStrings != null && config.ConnectedStrings.Count > 0 && PickedFields != null)
                {
                    PickedFields.Clear();
                    foreach (string line in config.ConnectedStrings)
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;

                        foreach (string part in line.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(part)) continue;

                            int spaceIndex = part.IndexOf(' ');
                            if (spaceIndex <= 0) continue;

                            string field = part.Substring(0, spaceIndex).Trim();
                            string col = part.Length >= 2 ? part.Substring(part.Length - 2).Trim() : "";
                            if (string.IsNullOrEmpty(field) || string.IsNullOrEmpty(col)) continue;

                            PickedFields.Add(new PickedFieldItem { PickedField = field, Col = col });
                            // Picked entries leave the option lists so they are not offered twice.
                            // Remove ignores names that are not present.
                            FieldsInBusyOptions?.Remove(field);
                            ExcelFieldOptions?.Remove(col);
                        }
                    }
                }

                // Recomputed because the restored mapping may contain MC_NAME, which hides the
                // default-warehouse control.
                updateWarehouseVisibility();
            }
            catch
            {
            }
        }

        private void saveConfig()
        {
            // Failures are swallowed, so a settings save problem never stops the import that calls
            // this just before reading data.
            try
            {
                IImportExcelConfigRepository repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (repo == null) return;

                // Each line holds up to 8 "FIELD(28) COL(2)" pairs separated by commas.
                var connectedStrings = new List<string>();
                // Packs at most eight pairs per line. With ten picked fields, the first line holds
                // eight pairs and the second holds two.
                if (PickedFields != null && PickedFields.Count > 0)
                {
                    var sb = new StringBuilder();
                    int pairsInLine = 0;
                    foreach (PickedFieldItem picked in PickedFields)
                    {
                        // The fixed widths match loadSavedConfig, which takes the last two
                        // characters as the column. Columns from the 256-entry list are at most
                        // two letters (IV), so they always fit the slot.
                        string field = (picked.PickedField ?? "").PadRight(28);
                        string col = (picked.Col ?? "").PadLeft(2);
                        if (sb.Length > 0) sb.Append(',');
                        sb.Append(field).Append(col);
                        pairsInLine++;
                        if (pairsInLine == 8)
                        {
                            connectedStrings.Add(sb.ToString());
                            sb.Clear();
                            pairsInLine = 0;
                        }
                    }
                    if (sb.Length > 0)
                        connectedStrings.Add(sb.ToString());
                }

                // Blank names are stored as 0, which loadSavedConfig treats as nothing saved.
                // Names that do not resolve are stored as whatever masterName2CodeIfExist returns
                // for them.
                int parentGroupCode = !string.IsNullOrWhiteSpace(ParentGroup) ? MasterHelper.masterName2CodeIfExist(ParentGroup.Trim(), MasterConstants.IGRP_MAST) : 0;
                int unitCode = !string.IsNullOrWhiteSpace(Unit) ? MasterHelper.masterName2CodeIfExist(Unit.Trim(), MasterConstants.UNIT_MAST) : 0;
                int altUnitCode = !string.IsNullOrWhiteSpace(AltUnit) ? MasterHelper.masterName2CodeIfExist(AltUnit.Trim(), MasterConstants.UNIT_MAST) : 0;
                int mcCode = !string.IsNullOrWhiteSpace(Warehouse) ? MasterHelper.masterName2CodeIfExist(Warehouse.Trim(), MasterConstants.MC_MAST) : 0;

                // 0 means none, 2 means the value starts with "Main", and 1 covers anything else.
                // This is the same prefix rule processItemBatches uses.
                short cfMode = 0;
                if (!string.IsNullOrWhiteSpace(ConType))
                    cfMode = ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase) ? (short)2 : (short)1;

                // Failed parses leave 0. On the next load a 0 start row is ignored, while a 0 end
                // row restores automatic detection.
                int.TryParse(StartRow, out int startRow);
                int.TryParse(EndRow, out int endRow);
                short.TryParse(ExcelSheetNo, out short sheetNo);
                short importType = (short)(ImportFrom == "Google Sheet" ? 1 : 0);

                var config = new ImportExcelConfigDTO
                {
                    MasterType = MasterConstants.ITEM_MAST,
                    StartingRow = startRow,
                    EndingRow = endRow,
                    ExcelSheetNo = sheetNo,
                    ExcelFilePath = ExcelFilePath ?? "",
                    ImportType = importType,
                    ParentGroup = parentGroupCode,
                    Unit = unitCode,
                    AltUnit = altUnitCode,
                    MCCode = mcCode,
                    CFMode = cfMode,
                    DocName = "STANDARD",
                    ConnectedStrings = connectedStrings
                };

                // Uses the same key number that loadSavedConfig reads with, so the next opening of
                // this screen restores these values.
                repo.Write(config, 83);
            }
            catch
            {
            }
        }

        // ── Visibility helpers ────────────────────────────────────────────────────

        private void updateVisibilityBasedOnImportFrom()
        {
            // Skips the update while the mode is still unset. The visibility flags then keep their
            // starting values.
            if (string.IsNullOrEmpty(ImportFrom)) return;

            bool isGoogleSheet = ImportFrom == "Google Sheet";
            IsExcelSheetNoVisible = !isGoogleSheet;
            IsBrowseButtonVisible = !isGoogleSheet;
            ExcelFilePathLabel = isGoogleSheet ? "Google Sheet URL" : "Excel FilePath";
        }

        private void updateWarehouseVisibility()
        {
            // The default-warehouse control is hidden whenever the sheet supplies warehouse names
            // through MC_NAME.
            IsWarehouseVisible = !isMcNameFieldSelected();
        }

        /// <summary>
        /// Uses an exact, case-sensitive match on "MC_NAME", unlike getColumnIndexForField, which
        /// ignores case. It expects PickedFields to be non-null, which the constructor ensures
        /// before the first call.
        /// </summary>
        public bool isMcNameFieldSelected()
        {
            foreach (PickedFieldItem picked in PickedFields)
            {
                if (picked.PickedField == "MC_NAME")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The public entry point that recomputes warehouse visibility after the picked-field list
        /// changes.
        /// </summary>
        public void refreshWarehouseVisibility()
        {
            updateWarehouseVisibility();
        }

        // ── Validation ────────────────────────────────────────────────────────────

        private static bool masterNameResolves(string name, int masterType)
        {
            // Resolves the name to a code and the code back to a name, and both steps must
            // succeed. A code of zero or less means the name was not found.
            long code = MasterHelper.masterName2CodeIfExist(name.Trim(), masterType);
            if (code <= 0L) return false;
            return !string.IsNullOrEmpty(MasterHelper.masterCode2NameIfExist(code));
        }

        private bool validateInputs()
        {
            // The checks run in a fixed order and stop at the first failure, so the user sees one
            // warning at a time: path, source-specific checks, row range, picked fields, then
            // masters.
            bool isGoogleSheet = ImportFrom == "Google Sheet";

            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation",
                    isGoogleSheet ? "Please provide the url for google sheet !" : "Please specify the Excel file path.");
                return false;
            }

            if (!isGoogleSheet)
            {
                // Only the Excel source needs an existing file and a positive sheet number. The
                // Google source instead needs a URL from which a spreadsheet id can be extracted.
                if (!File.Exists(ExcelFilePath))
                {
                    Presentation.Services.PopupService.Instance.ShowWarning("Validation", "File specified does not exist.");
                    return false;
                }
                if (!int.TryParse(ExcelSheetNo, out int sheetNo) || sheetNo <= 0)
                {
                    Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Excel Sheet No. must be a valid number greater than zero.");
                    return false;
                }
            }
            else if (string.IsNullOrEmpty(GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath)))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Please provide a valid Google Sheet URL.");
                return false;
            }

            // Example: StartRow 10 with EndRow 5 fails. EndRow 0 or unparsable text passes and
            // later reads as 0, which triggers end-row detection.
            if (!int.TryParse(StartRow, out int startRow) || startRow <= 0)
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Starting Row cannot be zero.");
                return false;
            }
            if (int.TryParse(EndRow, out int endRow) && endRow > 0 && endRow < startRow)
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "End Row should be greater than Starting Row.");
                return false;
            }

            if (PickedFields == null || PickedFields.Count == 0)
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "No Field To Be Imported.");
                return false;
            }
            // The item-name column is required because it drives row grouping in processDataRows,
            // and every group is saved under that name.
            if (!PickedFields.Any(f => string.Equals(f.PickedField, "ITEM_NAME/ITEM_ALIAS", StringComparison.OrdinalIgnoreCase)))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Select Item Name Field.");
                return false;
            }

            // Parent group and unit are always required and must resolve to masters. Alternate
            // unit, conversion type and default warehouse are required only while their controls
            // are visible.
            if (string.IsNullOrWhiteSpace(ParentGroup) || !masterNameResolves(ParentGroup, MasterConstants.IGRP_MAST))
            {
                Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
                return false;
            }
            if (string.IsNullOrWhiteSpace(Unit) || !masterNameResolves(Unit, MasterConstants.UNIT_MAST))
            {
                Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
                return false;
            }
            if (IsAltUnitVisible && (string.IsNullOrWhiteSpace(AltUnit) || !masterNameResolves(AltUnit, MasterConstants.UNIT_MAST)))
            {
                Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
                return false;
            }
            if (IsConTypeVisible && string.IsNullOrWhiteSpace(ConType))
            {
                Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Conversion Factor Type.", "Invalid Data !!");
                return false;
            }
            if (IsWarehouseVisible && string.IsNullOrWhiteSpace(Warehouse))
            {
                Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Default Warehouse.", "Invalid Data !!");
                return false;
            }

            return true;
        }

        private bool confirmLargeFileImport()
        {
            // Anything below 50 MiB, a missing file, or any exception returns true without asking.
            // Example: a file of 78,643,200 bytes is 75.0 MB and triggers the prompt.
            try
            {
                if (string.IsNullOrWhiteSpace(ExcelFilePath) || !File.Exists(ExcelFilePath))
                    return true;

                long length = new FileInfo(ExcelFilePath).Length;
                if (length < 50L * 1024 * 1024)
                    return true;

                double sizeMb = length / (1024d * 1024d);
                return Presentation.Services.PopupService.Instance.AskYesNo(
                    string.Format("The selected file is {0:F1} MB. Importing a very large workbook can use a lot of memory and may take several minutes. Continue?", sizeMb),
                    "Large File Warning");
            }
            catch
            {
                return true;
            }
        }

        private void applyValidPath()
        {
            // Appends ".xls" when an Excel path has no extension, so C:\data\stock becomes
            // C:\data\stock.xls. import calls this before validation, so File.Exists checks the
            // extended path.
            if (string.IsNullOrWhiteSpace(ExcelFilePath)) return;
            if (ImportFrom == "Google Sheet") return;

            if (!Path.HasExtension(ExcelFilePath))
                ExcelFilePath += ".xls";
        }

        // ── Threading helpers ─────────────────────────────────────────────────────

        private static void RunOnUI(Action action)
        {
            // From a worker thread this marshals synchronously with Invoke and waits for the
            // action to finish. On the UI thread, or when no dispatcher exists, it runs the action
            // inline.
            if (action == null) return;

            Dispatcher? dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(action);
                return;
            }
            action();
        }

        private static Task RunOnStaThreadAsync(Action work)
        {
            // RunContinuationsAsynchronously keeps the awaiting continuation in import from
            // running inline on this worker thread. An exception from the work ends up in the task
            // and is rethrown at the await.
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
            // The reading runs on its own STA thread, the apartment model COM automation such as
            // ExcelComReader works with. IsBackground keeps the thread from holding the process
            // open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        // ── Import ────────────────────────────────────────────────────────────────

        private async void import(object obj)
        {
            // Any exception escaping the steps below, including one rethrown from the worker
            // thread, ends in the "Could not read/open input file" error popup.
            try
            {
                applyValidPath();

                // Confirmation comes before validation, so the user is asked first even when the
                // inputs will then be rejected.
                if (!Presentation.Services.PopupService.Instance.AskYesNo("Start Data Import?", "Confirm Import"))
                    return;
                if (!validateInputs())
                    return;
                // The size warning applies only to workbook files, since a sheet URL has no local
                // size.
                if (ImportFrom != "Google Sheet" && !confirmLargeFileImport())
                    return;

                IsProcessing = true;
                StatusText = "Please Wait ..... Opening Files For Import";
                ProgressValue = 0d;
                // Disposes any token left from an earlier run before creating the one RequestAbort
                // and processDataRows will use.
                _abortCts?.Dispose();
                _abortCts = new CancellationTokenSource();

                // Let the UI render the progress state before the heavy work starts.
                await Application.Current.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.ContextIdle);

                try
                {
                    // Settings are saved before reading, so they persist even when the import then
                    // fails.
                    saveConfig();
                    // The mode is captured on the UI thread so the worker does not read the
                    // property later.
                    bool isGoogleSheet = ImportFrom == "Google Sheet";

                    // Registered on the UI thread for the whole worker run and revoked in the
                    // finally block, even when the worker throws.
                    ComMessageFilter.Register();
                    try
                    {
                        // Both import paths call popups only through RunOnUI, because they run on
                        // the STA worker thread and not on the dispatcher thread.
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
                    }

                    // The user-log call runs only when the worker finished without throwing,
                    // aborted runs included. Its own failures are swallowed.
                    try
                    {
                        ((dynamic)BusyObj.os).SaveDataImportExportUserLog("M10-11-02-04", "", 1, "Batch References - Imported via " + ImportFrom);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Progress state is reset and the token dropped, so RequestAbort returns false
                    // until the next run starts.
                    IsProcessing = false;
                    StatusText = "";
                    _abortCts?.Dispose();
                    _abortCts = null;
                }
            }
            catch (Exception ex)
            {
                // When the exception came from the inner block, its finally block has already
                // reset this state. These lines cover failures before that block, such as in
                // validation or the prompts.
                IsProcessing = false;
                StatusText = "";
                Presentation.Services.PopupService.Instance.ShowError("Could Not Import !",
                    "Could not read/open input file (" + ex.Message + ").");
            }
        }

        /// <summary>
        /// Works out the widest picked column, copies rows startRow to endRow of that width into
        /// memory through COM, closes the workbook, then hands cell reads to processDataRows.
        /// </summary>
        private void importFromExcel()
        {
            int.TryParse(ExcelSheetNo, out int sheetNo);
            int.TryParse(StartRow, out int startRow);
            int.TryParse(EndRow, out int endRow);
            // The sheet number falls back to 1 when it is missing, although validateInputs has
            // already required a positive number.
            if (sheetNo <= 0) sheetNo = 1;

            // Example: picked columns A, C and AB give maxCol 28, so only 28 columns per row are
            // copied.
            int maxCol = 1;
            foreach (PickedFieldItem picked in PickedFields)
            {
                int colIndex = excelColumnToIndex(picked.Col);
                if (colIndex > maxCol) maxCol = colIndex;
            }

            MemoryExcelReader mem;
            using (var reader = new ExcelComReader())
            {
                reader.Open(ExcelFilePath, sheetNo);
                // The sheet count is known only after Open, so an out-of-range sheet is caught
                // here and the import stops with a warning.
                if (sheetNo > reader.SheetCount)
                {
                    RunOnUI(() => Presentation.Services.PopupService.Instance.ShowWarning("Import", "Invalid Sheet Number."));
                    return;
                }

                // An end row of 0 triggers detection from startRow across maxCol columns. A
                // detected end before startRow means there is nothing to import.
                if (endRow == 0)
                {
                    endRow = reader.DetectEndRow(startRow, maxCol);
                    if (endRow < startRow)
                    {
                        RunOnUI(() => Presentation.Services.PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row."));
                        return;
                    }
                }

                // The copy is made inside the using block so the COM reader is disposed before row
                // processing, which only touches memory.
                mem = reader.ReadAllToMemory(startRow, endRow, maxCol);
            }

            using (mem)
            {
                processDataRows((r, c) => mem.GetCell(r, c), startRow, endRow, "Excel");
            }
        }

        /// <summary>
        /// Fetches the sheet into an in-memory reader, checks the row range and hands cell reads to
        /// processDataRows, disposing the reader afterwards.
        /// </summary>
        private void importFromGoogleSheet()
        {
            StatusText = "Please Wait ..... Accessing Google Sheet For Import";
            int.TryParse(StartRow, out int startRow);
            int.TryParse(EndRow, out int endRow);

            // Lets the fetch helper ask the user a question from this worker thread. RunOnUI
            // blocks until the popup returns, so the result is set before it is read.
            Func<string, string, bool> askYesNo = (msg, title) =>
            {
                bool result = false;
                RunOnUI(() => { result = Presentation.Services.PopupService.Instance.AskYesNo(msg, title); });
                return result;
            };

            string fetchError = null;
            // endRow is passed by reference and may be changed by the helper, for example from 0
            // to the last fetched row. fetchError receives any message the helper reports.
            MemoryExcelReader memReader = GoogleSheetHelpers.FetchAsMemoryReader(ExcelFilePath, startRow, ref endRow, ref fetchError, askYesNo);
            try
            {
                // A null reader means the fetch failed. The helper's message is shown if it gave
                // one, otherwise a generic one.
                if (memReader == null)
                {
                    RunOnUI(() => Presentation.Services.PopupService.Instance.ShowError("Google Sheet Import",
                        string.IsNullOrEmpty(fetchError) ? "Unable to read data from the specified Google Sheet URL." : fetchError));
                    return;
                }

                if (endRow < startRow)
                {
                    RunOnUI(() => Presentation.Services.PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row."));
                    return;
                }

                processDataRows((r, c) => memReader.GetCell(r, c), startRow, endRow, "Google Sheet");
            }
            finally
            {
                // The explicit IDisposable cast is needed only for the call itself; the reader is
                // disposed on every path after a successful fetch.
                if (memReader != null)
                    ((IDisposable)memReader).Dispose();
            }
        }

        private void processDataRows(Func<int, int, string> readCellFn, int startRow, int endRow, string sourceLabel)
        {
            // Unpicked fields resolve to column 0. Reads of the warehouse and narration columns
            // are skipped for 0, while the numeric and date reads pass 0 to readCellFn as they
            // are.
            int itemCol = getColumnIndexForField("ITEM_NAME/ITEM_ALIAS");
            int batchNoCol = getColumnIndexForField("BATCH_NO");
            int qtyCol = getColumnIndexForField("BATCH_QTY");
            int altQtyCol = getColumnIndexForField("BATCH_ALTQTY");
            int amountCol = getColumnIndexForField("BATCH_AMOUNT");
            int mrpCol = getColumnIndexForField("BATCH_MRP");
            int salesPriceCol = getColumnIndexForField("BATCH_SALES_PRICE");
            int mfgDateCol = getColumnIndexForField("MFG_DATE");
            int expiryDateCol = getColumnIndexForField("EXPIRY_DATE");
            int mcCol = getColumnIndexForField("MC_NAME");
            int narrationCol = getColumnIndexForField("BATCH_NARRATION");

            using (var log = new ImportErrorLogger())
            {
                // Begin and End(false) bracket the log. End reports whether any lines were
                // written, which decides whether the error file is offered.
                log.Begin();

                int createdCount = 0;
                int updatedCount = 0;
                // currentItem is the item whose rows are being collected. A row with a blank item
                // cell inherits it. Example: rows 5 to 7 read "Pen", "", "" and row 8 reads "Ink",
                // so rows 5 to 7 are saved as Pen when row 8 is reached.
                string currentItem = null;
                var batches = new List<BatchReference>();
                string lastMcName = null;
                // Example for rows 1 to 1000: totalRows is 1000 and progressStep is 10, so the
                // status updates at rows 1, 11, 21 and so on, and at row 1000.
                int totalRows = Math.Max(1, endRow - startRow + 1);
                int progressStep = Math.Max(1, totalRows / 100);
                bool aborted = false;

                // One extra pass past endRow flushes the batches of the last item.
                for (int row = startRow; row <= endRow + 1; row++)
                {
                    // The abort check runs before anything else in the row. Groups already flushed
                    // stay saved, while batches collected for the current item are discarded.
                    if (_abortCts != null && _abortCts.IsCancellationRequested)
                    {
                        aborted = true;
                        break;
                    }

                    string itemName = null;
                    // The item cell is read only for real rows. On the extra pass itemName stays
                    // null, which forces the final flush below.
                    if (row <= endRow)
                    {
                        itemName = readCellFn(row, itemCol)?.Trim();
                        if (string.IsNullOrEmpty(itemName))
                            itemName = currentItem;
                    }

                    // A group ends when the name changes, ignoring case, or when the rows run out.
                    // Grouping depends only on adjacent rows, so an item that reappears after
                    // another item is processed a second time as a new group.
                    if (!string.IsNullOrEmpty(currentItem) &&
                        (row > endRow || !string.Equals(itemName, currentItem, StringComparison.OrdinalIgnoreCase)))
                    {
                        // The group's last row, used only in log messages written for this item.
                        int boundaryRow = row > endRow ? endRow : row - 1;
                        processItemBatches(currentItem, batches, log, ref createdCount, ref updatedCount, boundaryRow, sourceLabel);
                        batches = new List<BatchReference>();
                    }

                    if (row > endRow)
                        break;

                    // The first row, every progressStep-th row and the last row update the status,
                    // which limits property-change traffic on large sheets.
                    if (row == startRow || (row - startRow) % progressStep == 0 || row == endRow)
                    {
                        StatusText = string.Format("Importing Row Number : {0}", row);
                        ProgressValue = (double)(row - startRow + 1) / totalRows * 100d;
                    }

                    if (!string.IsNullOrEmpty(itemName))
                        currentItem = itemName;

                    // Rows before the first non-blank item name have no item to belong to and are
                    // skipped without a log line.
                    if (string.IsNullOrEmpty(currentItem))
                        continue;

                    // A row without a batch number is logged and skipped, but it still keeps the
                    // current item group going.
                    string batchNo = readCellFn(row, batchNoCol)?.Trim();
                    if (string.IsNullOrEmpty(batchNo))
                    {
                        log.WriteLine(string.Format("Item -Couldn't import Batch No Ref at( Row No.-{0} Of {1}) as invalid Batch No Value", row, sourceLabel));
                        continue;
                    }

                    // Blank cells read as 0 silently. Text that cannot be parsed also becomes 0,
                    // but with a warning naming the field and row.
                    double qty = parseNumericLogged(readCellFn(row, qtyCol), row, "BATCH_QTY", sourceLabel, log);
                    double altQty = parseNumericLogged(readCellFn(row, altQtyCol), row, "BATCH_ALTQTY", sourceLabel, log);
                    double amount = parseNumericLogged(readCellFn(row, amountCol), row, "BATCH_AMOUNT", sourceLabel, log);
                    double mrp = parseNumericLogged(readCellFn(row, mrpCol), row, "BATCH_MRP", sourceLabel, log);
                    double salesPrice = parseNumericLogged(readCellFn(row, salesPriceCol), row, "BATCH_SALES_PRICE", sourceLabel, log);
                    // Example: qty 12 with a blank alternate quantity gives altQty 12, which keeps
                    // the later conversion factor from being zero for such rows.
                    if (altQty == 0d)
                        altQty = qty;

                    string mcName;
                    // When multi-godown is off, any warehouse named in the sheet is only created
                    // if missing. The batch itself is always assigned to the master whose code is
                    // 201.
                    if (!CompSettings.MultiGodown)
                    {
                        if (mcCol > 0)
                        {
                            string mcCell = readCellFn(row, mcCol)?.Trim();
                            if (!string.IsNullOrEmpty(mcCell))
                            {
                                string mcErr = "";
                                ensureMcExists(mcCell, ref mcErr);
                            }
                        }
                        mcName = MasterHelper.masterCode2NameIfExist(201);
                    }
                    else if (mcCol > 0)
                    {
                        // In multi-godown mode a blank warehouse cell reuses the last non-blank
                        // one seen in any earlier row, across item groups, and falls back to the
                        // default Warehouse only when none has been seen.
                        string mcCell = readCellFn(row, mcCol)?.Trim();
                        if (!string.IsNullOrEmpty(mcCell))
                        {
                            mcName = mcCell;
                            lastMcName = mcCell;
                        }
                        else
                        {
                            mcName = lastMcName;
                            if (string.IsNullOrEmpty(mcName))
                                mcName = Warehouse;
                        }
                    }
                    else
                    {
                        mcName = Warehouse;
                    }

                    // Blank or unparsable dates come back as DateTime.MinValue and are replaced
                    // with the financial-year start, which is also always used as the batch date.
                    DateTime mfgDate = parseDateOrDefault(readCellFn(row, mfgDateCol));
                    DateTime expiryDate = parseDateOrDefault(readCellFn(row, expiryDateCol));
                    string narration = narrationCol > 0 ? (readCellFn(row, narrationCol) ?? "").Trim() : "";
                    if (mfgDate == DateTime.MinValue)
                        mfgDate = CommonFnc.getFinancialYearStartDate();
                    if (expiryDate == DateTime.MinValue)
                        expiryDate = CommonFnc.getFinancialYearStartDate();

                    // Example: amount 600, qty 12 and alt qty 24 give a main-unit price of 50 and
                    // an alternate-unit price of 25, and a zero quantity gives a price of 0. The
                    // narration is prefixed with the warehouse name and McSeparator, and
                    // processItemBatches later splits it apart.
                    batches.Add(new BatchReference
                    {
                        SrNo = batches.Count + 1,
                        BatchNo = batchNo,
                        Date = CommonFnc.getFinancialYearStartDate(),
                        MfgDate = mfgDate,
                        ExpiryDate = expiryDate,
                        Qty = qty,
                        QtyAltUnit = altQty,
                        ItemMRP = mrp,
                        SalesPrice = salesPrice,
                        VchType = VoucherConstants.OP_BAL,
                        MainUnitPrice = qty != 0d ? amount / qty : 0d,
                        AltUnitPrice = altQty != 0d ? amount / altQty : 0d,
                        TotalAmt = amount,
                        BatchNarration = encodeMcInNarration(mcName, narration)
                    });
                }

                // The created and updated counters are not shown to the user. Only success or
                // termination is reported, plus the optional error file.
                bool hasErrors = log.End(false);
                string errorFilePath = log.FilePath;
                string successMsg = aborted ? "Data Import Terminated" : "Item Batch No. Opening References Imported Successfully";

                // The popup is shown synchronously on the UI thread. The error-file question
                // appears only from the success popup's callback, after the user closes it.
                RunOnUI(() =>
                {
                    Presentation.Services.PopupService.Instance.ShowSuccess("Data Import", successMsg, () =>
                    {
                        if (hasErrors && !string.IsNullOrEmpty(errorFilePath) && File.Exists(errorFilePath) &&
                            Presentation.Services.PopupService.Instance.AskYesNo(
                                "Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?",
                                "Show Errors !"))
                        {
                            try
                            {
                                // A failure to open the error file is ignored, because the import
                                // itself has already finished.
                                Process.Start(errorFilePath);
                            }
                            catch
                            {
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Saves one item group. It ensures every warehouse named by the batches exists, loads or
        /// builds the item, merges the batches per warehouse, recomputes totals and the conversion
        /// factor, then creates or modifies the item after a permission check. Failures are logged
        /// and never thrown.
        /// </summary>
        private void processItemBatches(string itemName, List<BatchReference> rawBatches, ImportErrorLogger log,
            ref int createdCount, ref int updatedCount, int boundaryRow, string sourceLabel)
        {
            string errStr = "";

            // Distinct warehouse names are taken from the encoded narrations, ignoring case. Each
            // is created if missing before the item is saved, and failures only add a warning
            // while the item is still processed.
            List<string> mcNames = rawBatches
                .Select(b => decodeMcFromNarration(b.BatchNarration).Item1)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            foreach (string mc in mcNames)
            {
                try
                {
                    ensureMcExists(mc, ref errStr);
                    if (!string.IsNullOrEmpty(errStr))
                    {
                        log.WriteLine("Warning - MC '" + mc + "': " + errStr);
                        // errStr is cleared because the same variable later receives the
                        // createItem or modifyItem error text.
                        errStr = "";
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLine("Warning - Could not create Warehouse '" + mc + "': " + ex.Message);
                }
            }

            ItemDTO existing = null;
            try
            {
                // A lookup exception is treated as not found, so the item goes down the creation
                // path.
                existing = _itemService.getItemByName(itemName);
            }
            catch (Exception)
            {
                existing = null;
            }

            bool isNew = existing == null || string.IsNullOrWhiteSpace(existing.Name);
            // An existing item whose group produced no batches, for example because every row
            // lacked a batch number, is left untouched. A new item in that case is still created
            // with empty stock.
            if (rawBatches.Count == 0 && !isNew)
                return;

            ItemDTO item = isNew ? buildNewItemDto(itemName) : existing;
            // Batch tracking is switched on for existing items too, since their stock is about to
            // be expressed as batch references.
            item.BatchByBatch = true;
            item.BatchByBatchDetails = true;
            if (item.OPStockDetails == null)
                item.OPStockDetails = new List<OPMCStockDetail>();

            // Merging same-named warehouse entries first ensures the name lookup further down
            // finds exactly one entry per warehouse.
            collapseDuplicateMcEntries(item);

            // Batches whose warehouse came out empty, for example when no default warehouse was
            // set, group under the empty key.
            Dictionary<string, List<BatchReference>> batchesByMc = rawBatches
                .GroupBy(b => decodeMcFromNarration(b.BatchNarration).Item1, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);

            // ContainsKey uses the dictionary's case-insensitive comparer, so entries that differ
            // only in letter case from an imported warehouse are kept.
            if (DeleteBatchOpRefForOtherWarehouses)
                item.OPStockDetails.RemoveAll(d => !batchesByMc.ContainsKey(d.MCName));

            // New warehouse entries are numbered after the existing ones.
            int nextSrNo = item.OPStockDetails.Count + 1;
            foreach (KeyValuePair<string, List<BatchReference>> entry in batchesByMc)
            {
                string mcName = entry.Key;
                double qtyMain = 0d;
                double qtyAlt = 0d;
                double amount = 0d;
                var pendingBatches = new List<BatchReference>();
                // Batch serial numbers restart at 1 for each warehouse. The copied batches carry
                // the narration without the warehouse prefix, while their quantities and amounts
                // are summed for the warehouse entry.
                int srNo = 1;

                foreach (BatchReference raw in entry.Value)
                {
                    (string, string) decoded = decodeMcFromNarration(raw.BatchNarration);
                    pendingBatches.Add(new BatchReference
                    {
                        SrNo = srNo++,
                        BatchNo = raw.BatchNo,
                        Date = raw.Date,
                        MfgDate = raw.MfgDate,
                        ExpiryDate = raw.ExpiryDate,
                        Qty = raw.Qty,
                        QtyAltUnit = raw.QtyAltUnit,
                        ItemMRP = raw.ItemMRP,
                        SalesPrice = raw.SalesPrice,
                        MainUnitPrice = raw.MainUnitPrice,
                        AltUnitPrice = raw.AltUnitPrice,
                        VchType = raw.VchType,
                        BatchNarration = decoded.Item2
                    });
                    qtyMain += raw.Qty;
                    qtyAlt += raw.QtyAltUnit;
                    amount += raw.TotalAmt;
                }

                OPMCStockDetail detail = item.OPStockDetails
                    .FirstOrDefault(d => string.Equals(d.MCName, mcName, StringComparison.OrdinalIgnoreCase));
                // An existing entry has its batches and quantities replaced outright. Example:
                // existing amount 500 with an imported total of 0 keeps 500, while an imported
                // total of 620 replaces it only when OverwriteStockValue is on.
                if (detail != null)
                {
                    detail.PendingBatches = pendingBatches;
                    detail.OPStockMainUnit = qtyMain;
                    detail.OPStockAltUnit = qtyAlt;
                    if (OverwriteStockValue && amount != 0d)
                        detail.Amount = amount;
                }
                else
                {
                    item.OPStockDetails.Add(new OPMCStockDetail
                    {
                        SrNo = nextSrNo++,
                        MCName = mcName,
                        OPStockMainUnit = qtyMain,
                        OPStockAltUnit = qtyAlt,
                        Amount = amount,
                        PendingBatches = pendingBatches
                    });
                }
            }

            // The totals cover every entry, including warehouses this import did not touch.
            // Quantities are stored as "G"-formatted text, so 12.5 becomes "12.5".
            double totalMain = item.OPStockDetails.Sum(d => d.OPStockMainUnit);
            double totalAlt = item.OPStockDetails.Sum(d => d.OPStockAltUnit);
            double totalAmount = item.OPStockDetails.Sum(d => d.Amount);
            item.OPStockInMainUnit = totalMain.ToString("G");
            item.OPStockInAltUnit = totalAlt.ToString("G");
            item.OPAmount = totalAmount;

            // The factor is derived only when both totals are nonzero. Otherwise the item keeps
            // its previous factor, which buildNewItemDto never sets for a new item. The conversion
            // type follows the same "Main" prefix rule as elsewhere.
            if (totalMain != 0d && totalAlt != 0d)
            {
                int conFactorType = 1;
                if (!string.IsNullOrWhiteSpace(ConType) && ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
                    conFactorType = 2;

                if (conFactorType == 2)
                {
                    double ratio = totalMain / totalAlt;
                    item.ConFactor = ratio != 0d ? 1d / ratio : 0d;
                }
                else
                {
                    item.ConFactor = totalAlt / totalMain;
                }
            }

            bool hasDistinctAltUnit = !string.IsNullOrWhiteSpace(AltUnit) &&
                                      !string.Equals(AltUnit, Unit, StringComparison.OrdinalIgnoreCase);
            // Example: a new item whose quantity cells were all blank has both totals 0. Its
            // factor stays unset, so with alternate units enabled and a distinct alternate unit
            // this branch logs the problem and saves the item with no stock at all.
            bool zeroConFactor = CompSettings.AlternateUnit && hasDistinctAltUnit && Math.Abs(item.ConFactor) < 1e-07;
            if (zeroConFactor)
            {
                log.WriteLine(string.Format("Item -Conversion factor is zero.( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
                item.AltUnitName = "";
                item.ConFactor = 0d;
                item.OPStockDetails = new List<OPMCStockDetail>();
                item.OPStockInMainUnit = "0";
                item.OPStockInAltUnit = "0";
                item.OPAmount = 0d;
            }

            if (isNew)
            {
                // The policy returns a delegate that is invoked right away. A denial is logged
                // with the group's last row and the item is skipped.
                if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST)())
                {
                    log.WriteLine(string.Format("Item -You are not allowed to create Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
                    return;
                }
                bool created;
                try
                {
                    created = _itemService.createItem(item, ref errStr);
                }
                catch (Exception ex)
                {
                    log.WriteLine("Item -createItem failed for '" + itemName + "': " + ex.Message);
                    return;
                }
                if (!created)
                {
                    // The zero-factor case has already written a log line for this item, so the
                    // service's error is not logged a second time.
                    if (!zeroConFactor)
                        log.WriteLine(string.Format("Item -{0}( Row No.-{1} Of {2})", errStr, boundaryRow, sourceLabel));
                    return;
                }
                createdCount++;
                return;
            }

            if (!MasterPolicy.canModify(MasterConstants.ITEM_MAST)())
            {
                log.WriteLine(string.Format("Item -You are not allowed to modify Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
                return;
            }
            bool modified;
            try
            {
                // The item is modified by the name read from the sheet, which is also the name it
                // was looked up by.
                modified = _itemService.modifyItem(itemName, item, ref errStr);
            }
            catch (Exception ex)
            {
                log.WriteLine("Item -modifyItem failed for '" + itemName + "': " + ex.Message);
                return;
            }
            if (!modified)
            {
                if (!zeroConFactor)
                    log.WriteLine(string.Format("Item -{0}( Row No.-{1} Of {2})", errStr, boundaryRow, sourceLabel));
                return;
            }
            updatedCount++;
        }

        /// <summary>
        /// Merges warehouse entries that share a name, ignoring case and treating null as empty.
        /// The first entry keeps its own fields and takes the others' batches, duplicate batch
        /// numbers are removed keeping the last occurrence, and quantities are recomputed from the
        /// remaining batches while the amount stays unchanged.
        /// </summary>
        private static void collapseDuplicateMcEntries(ItemDTO item)
        {
            if (item?.OPStockDetails == null || item.OPStockDetails.Count <= 1)
                return;

            List<IGrouping<string, OPMCStockDetail>> groups = item.OPStockDetails
                .GroupBy(d => d?.MCName ?? "", StringComparer.OrdinalIgnoreCase)
                .ToList();
            // When no name repeats, the list is returned untouched, quantities included.
            if (groups.All(g => g.Count() == 1))
                return;

            var collapsed = new List<OPMCStockDetail>();
            foreach (IGrouping<string, OPMCStockDetail> group in groups)
            {
                List<OPMCStockDetail> entries = group.ToList();
                OPMCStockDetail first = entries[0];
                if (first.PendingBatches == null)
                    first.PendingBatches = new List<BatchReference>();

                for (int i = 1; i < entries.Count; i++)
                {
                    OPMCStockDetail other = entries[i];
                    if (other.PendingBatches != null && other.PendingBatches.Count > 0)
                        first.PendingBatches.AddRange(other.PendingBatches);
                }

                // Example: batches [B1, B2, b1] scanned from the end keep b1 and B2 and skip B1 as
                // already seen. Reversing gives [B2, b1], renumbered 1 and 2.
                if (first.PendingBatches.Count > 1)
                {
                    // Keep the last occurrence of each batch number, preserving order.
                    var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    var unique = new List<BatchReference>();
                    for (int i = first.PendingBatches.Count - 1; i >= 0; i--)
                    {
                        string batchNo = first.PendingBatches[i].BatchNo ?? "";
                        if (seen.Add(batchNo))
                            unique.Add(first.PendingBatches[i]);
                    }
                    unique.Reverse();
                    for (int i = 0; i < unique.Count; i++)
                        unique[i].SrNo = i + 1;
                    first.PendingBatches = unique;
                }

                // Quantities are recomputed for every merged entry, even one left with a single
                // batch.
                first.OPStockMainUnit = first.PendingBatches.Sum(b => b.Qty);
                first.OPStockAltUnit = first.PendingBatches.Sum(b => b.QtyAltUnit);
                collapsed.Add(first);
            }
            item.OPStockDetails = collapsed;
        }

        /// <summary>
        /// Builds a new item from the screen's defaults. The trimmed group and unit names go into
        /// both the code and name fields, an alternate unit is marked required whenever its text is
        /// non-blank, and the conversion type follows the "Main" prefix rule.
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
                BatchByBatch = true,
                BatchByBatchDetails = true,
                OPStockDetails = new List<OPMCStockDetail>()
            };
        }

        /// <summary>
        /// A lookup exception counts as not found. An existing warehouse returns at once and leaves
        /// errStr untouched, while a failed create leaves the service's message or the exception
        /// text in errStr for the caller to log.
        /// </summary>
        private void ensureMcExists(string mcName, ref string errStr)
        {
            if (string.IsNullOrWhiteSpace(mcName))
                return;

            MCMastDTO existing = null;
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

            var mc = new MCMastDTO
            {
                MasterType = MasterConstants.MC_MAST,
                Name = mcName,
                PrintName = mcName,
                StockBelongsToYou = true
            };
            try
            {
                _mcMastService.saveMCMaster(mc, ref errStr);
            }
            catch (Exception ex)
            {
                errStr = "saveMCMaster threw: " + ex.Message;
            }
        }

        // ── Parsing helpers ───────────────────────────────────────────────────────

        private int getColumnIndexForField(string fieldName)
        {
            // The first matching picked entry wins, ignoring case. A field that is not picked, or
            // has an invalid column, gives 0.
            foreach (PickedFieldItem picked in PickedFields)
            {
                if (string.Equals(picked.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
                    return excelColumnToIndex(picked.Col);
            }
            return 0;
        }

        /// <summary>
        /// The inverse of indexToExcelColumn. Example: "ab" is upper-cased to "AB" and gives 1 * 26
        /// + 2 = 28. Any character outside A to Z makes the whole result 0.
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

        /// <summary>
        /// Blank text counts as a successful 0. Otherwise it tries the invariant culture, then the
        /// current culture, then strips everything except digits, '.', '-', 'e', 'E' and '+'.
        /// Example: "12 pcs" fails both cultures and cleans to "12", giving 12, while "n/a" cleans
        /// to nothing and reports failure.
        /// </summary>
        private static double parseNumericInternal(string s, out bool parsed)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                parsed = true;
                return 0d;
            }

            s = s.Trim();
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                parsed = true;
                return value;
            }
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
            {
                parsed = true;
                return value;
            }

            string cleaned = Regex.Replace(s, @"[^\d.\-eE+]", "");
            if (cleaned.Length > 0 && double.TryParse(cleaned, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                parsed = true;
                return value;
            }

            parsed = false;
            return 0d;
        }

        /// <summary>
        /// Unparsable text is logged as a warning with its field, row and source and still returns
        /// 0, so the row is imported with that value.
        /// </summary>
        private static double parseNumericLogged(string raw, int row, string fieldName, string sourceLabel, ImportErrorLogger log)
        {
            double value = parseNumericInternal(raw, out bool parsed);
            if (!parsed && log != null)
            {
                log.WriteLine("Warning - Could not parse " + fieldName + " value '" + raw + "' at Row " + row +
                              " of " + sourceLabel + ". Treated as 0; please correct the cell and re-import this row.");
            }
            return value;
        }

        private static bool tryParseDateTolerant(string text, out DateTime dt)
        {
            dt = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            text = text.Trim();
            // TryParseExact tries these formats in order, so day-first wins when both readings
            // fit. Example: "03/04/2024" reads as 3 April, while "04/25/2024" fails every
            // day-first format and reads as 25 April through MM/dd/yyyy.
            string[] formats =
            {
                "dd-MM-yyyy", "dd/MM/yyyy", "d-M-yyyy", "d/M/yyyy", "dd-MM-yy", "dd/MM/yy",
                "MM-dd-yyyy", "MM/dd/yyyy", "M-d-yyyy", "M/d/yyyy"
            };
            if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                return true;
            // When no exact format fits, the current culture and then the invariant culture get a
            // free-form attempt.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                return true;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                return true;

            dt = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// MinValue is the "no date" sentinel, which processDataRows replaces with the
        /// financial-year start.
        /// </summary>
        private static DateTime parseDateOrDefault(string text)
        {
            return tryParseDateTolerant(text, out DateTime dt) ? dt : DateTime.MinValue;
        }

        /// <summary>
        /// String concatenation treats a null warehouse name as empty. Example: "Main Store" and
        /// "lot A" give "Main Store", the separator, then "lot A".
        /// </summary>
        private static string encodeMcInNarration(string mcName, string narration)
        {
            return mcName + McSeparator + narration;
        }

        private static (string, string) decodeMcFromNarration(string encoded)
        {
            if (string.IsNullOrEmpty(encoded))
                return ("", "");

            // Splits at the first separator, and index + 1 works because the separator is one
            // character long. Text without a separator decodes to an empty warehouse and the whole
            // text as narration.
            int index = encoded.IndexOf(McSeparator, StringComparison.Ordinal);
            if (index < 0)
                return ("", encoded);

            return (encoded.Substring(0, index), encoded.Substring(index + 1));
        }
    }
}
