/*
 * Lets the user build, reorder and save the list of body columns for one print format of a
 * register, identified by the repid, format name and config type passed to the constructor. The
 * constructor runs in a fixed order: it loads the field catalogue, fills the type picker, filters
 * the picker list and then reads the saved format, so that saved codes can be matched against the
 * catalogue while parsing. Picker types 1, 4 and 9 to 12 list rows fetched from a master store
 * instead of the catalogue, using a per-type cache and a one-entry memo for capped results. The
 * Add, Remove, Move and Default commands edit Columns and keep SrNo as a 1-based position. Save
 * validates every row, packs the rows into fixed-width 44-character slots, four per line, and
 * writes them together with the four bifurcation widths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmAccRegCols — configures the body (detail) columns of an
    /// Accounting Register print format.
    /// </summary>
    public class FrmAccRegColsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Register id. It selects the field catalogue, the default column set, which registers
        /// skip the default prompt, and which registers get the extra validation checks. The format
        /// name and config type are only passed through to the read and save calls.
        /// </summary>
        private int _repid;
        private string _formatName;
        private int _configType;
        /// <summary>
        /// True only while save() is writing, so a second Save arriving during the write returns at
        /// once.
        /// </summary>
        private bool _processing;

        private readonly IPrintRepository _printRepository;

        /// <summary>
        /// Main quantity, price and amount widths start at 10 and the alternate quantity width
        /// starts at 0. A saved format overrides these in loadExistingColumns.
        /// </summary>
        private int _mainQtyWidth = 10;
        private int _altQtyWidth;
        private int _priceWidth = 10;
        private int _amountWidth = 10;

        /// <summary>
        /// Full catalogue for the register after the filtering and renaming done in
        /// initializeAvailableFields. Picker filtering, saved-column matching, name resolution and
        /// default columns all read from this list.
        /// </summary>
        private List<AvailableField> _allAvailableFields;
        private AccRegColItem _selectedColumn;
        private AvailableField _selectedAvailableField;
        private string _selectedFieldType;
        private string _titleText;

        // ── Master-backed picker types (Account / Item / Component masters) ──
        // These show a searchable master catalogue instead of the static list.
        private const int MASTER_MAX_ROWS = 500;          // server-side cap from query functions
        private readonly IMasterServiceRepository _masterRepo;
        /// <summary>
        /// _masterMemoFilter, _masterMemoRows and _masterMemoArft together hold one server result
        /// for one type and one filter. A different type or filter replaces that result.
        /// </summary>
        private string _masterMemoFilter;                  // memoised filter for >=500 result sets
        private List<AvailableField> _masterMemoRows;

        private const int MAX_ROW_INGRID = 32;
        /// <summary>
        /// One packed field is 6 type + 12 code + 6 size + 20 caption = 44 characters. The
        /// 74-character layout appends a 30-character name after the first 44, so 44 + 30 = 74.
        /// </summary>
        private const int PACKED_FIELD_LEN_VB6 = 44;
        private const int PACKED_FIELD_LEN_V2 = 74;
        private const int PACKED_NAME_LEN = 30;
        /// <summary>
        /// MAX_CONFIGURED_ROWS caps the rows in Columns. MAX_EFFECTIVE_COLUMNS caps the columns
        /// counted after each Item row is expanded into one column per nonzero bifurcation width.
        /// </summary>
        private const int MAX_CONFIGURED_ROWS = 32;
        private const int MAX_EFFECTIVE_COLUMNS = 64;

        /// <summary>Main quantity bifurcation width.</summary>
        public int MainQtyWidth
        {
            get { return _mainQtyWidth; }
            // Each width setter also raises ItemMasterTotalWidth, so bindings on the total refresh
            // whenever any part of it changes.
            set { _mainQtyWidth = value; onPropertyChanged(); onPropertyChanged(nameof(ItemMasterTotalWidth)); }
        }

        /// <summary>Alternate quantity bifurcation width.</summary>
        public int AltQtyWidth
        {
            get { return _altQtyWidth; }
            set { _altQtyWidth = value; onPropertyChanged(); onPropertyChanged(nameof(ItemMasterTotalWidth)); }
        }

        /// <summary>Price bifurcation width.</summary>
        public int PriceWidth
        {
            get { return _priceWidth; }
            set { _priceWidth = value; onPropertyChanged(); onPropertyChanged(nameof(ItemMasterTotalWidth)); }
        }

        /// <summary>Amount bifurcation width.</summary>
        public int AmountWidth
        {
            get { return _amountWidth; }
            set { _amountWidth = value; onPropertyChanged(); onPropertyChanged(nameof(ItemMasterTotalWidth)); }
        }

        /// <summary>Whether alternate unit is enabled in company settings.</summary>
        public bool AlternateUnitAvailable => CompSettings.AlternateUnit;

        /// <summary>Computed total width for all item-master bifurcation columns.</summary>
        public int ItemMasterTotalWidth
        {
            get
            {
                // With the defaults and the alternate unit off, the total is 10 + 10 + 10 = 30.
                // With the alternate unit on and AltQtyWidth = 8, it is 38.
                int total = MainQtyWidth;
                // The alternate width counts only when company settings enable it, matching the 0
                // that save() writes for it otherwise.
                if (AlternateUnitAvailable) total += AltQtyWidth;
                total += PriceWidth;
                total += AmountWidth;
                return total;
            }
        }

        /// <summary>
        /// Whether the Item Master Bifurcation frame should be visible.
        /// True when at least one column of type FldTypeCode == 4 (Item Master) exists.
        /// </summary>
        public bool IsItemMasterFrameVisible
        {
            get
            {
                // The constructor re-raises this property on every change to Columns, so it is
                // recomputed whenever a row is added, removed, moved or cleared.
                if (Columns == null) return false;
                foreach (var col in Columns)
                    if (col.FldTypeCode == 4) return true;
                return false;
            }
        }

        /// <summary>
        /// Position in this collection is the print order. SrNo mirrors that position and is
        /// rewritten by renumberColumns after every remove or move.
        /// </summary>
        public ObservableCollection<AccRegColItem> Columns { get; set; }
        public ObservableCollection<AvailableField> FilteredAvailableFields { get; set; }
        /// <summary>
        /// Holds FieldCategoryGroup objects for catalogue types but plain AvailableField rows for
        /// master types, which is why the element type is object.
        /// </summary>
        public ObservableCollection<object> CategorizedFields { get; set; }

        public AccRegColItem SelectedColumn
        {
            get { return _selectedColumn; }
            // Remove, Move Up and Move Down decide whether they are enabled from the selected row
            // and its index, so each selection change re-evaluates them.
            set { _selectedColumn = value; onPropertyChanged(); RemoveFieldCommand?.RaiseCanExecuteChanged(); MoveUpCommand?.RaiseCanExecuteChanged(); MoveDownCommand?.RaiseCanExecuteChanged(); }
        }

        public AvailableField SelectedAvailableField
        {
            get { return _selectedAvailableField; }
            set { _selectedAvailableField = value; onPropertyChanged(); AddFieldCommand?.RaiseCanExecuteChanged(); }
        }

        public string SelectedFieldType
        {
            get { return _selectedFieldType; }
            set
            {
                // The search text is kept across a type change, so applyFilter runs the same text
                // against the new type's fields.
                _selectedFieldType = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsMasterTypeSelected));
                onPropertyChanged(nameof(AreFieldTabsVisible));
                applyFilter();
            }
        }

        private string _searchText = "";
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Null is treated as an empty search, which clears the name filter.
                string v = value ?? "";

                // Only run a non-empty search when at least one field in the current
                // context actually matches. A failed search snaps the search box back
                // rather than leave every field filtered out behind it.
                if (v.Length > 0 && !anyFieldMatchesSearch(v))
                {
                    onPropertyChanged();   // notify so the view snaps back
                    return;
                }

                _searchText = v;
                onPropertyChanged();
                onPropertyChanged(nameof(IsCategorizedTreeExpanded));
                // For master types this pass through masterFieldsFor reuses either the base cache
                // or the memo just filled by anyFieldMatchesSearch. As a result, a capped master
                // list is queried once per keystroke rather than twice.
                applyFilter();
            }
        }

        /// <summary>Binds the categorized tree's auto-expand directly to the live search text.</summary>
        public bool IsCategorizedTreeExpanded =>
            !string.IsNullOrWhiteSpace(_searchText);

        /// <summary>
        /// True when the chosen field type draws from a searchable master store
        /// instead of the static Available Fields catalogue.
        /// </summary>
        public bool IsMasterTypeSelected => isMasterPickerType(arftForSelectedType());

        /// <summary>The field tabs are shown only for catalogue-backed field types.</summary>
        public bool AreFieldTabsVisible => !IsMasterTypeSelected;

        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; onPropertyChanged(); }
        }

        public ObservableCollection<string> AvailableFieldTypes { get; } = new ObservableCollection<string>();
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        // Commands
        public RelayCommand BackCommand { get; }
        public RelayCommand AddFieldCommand { get; }
        public RelayCommand RemoveFieldCommand { get; }
        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand SaveCommand { get; }
        public RelayCommand LoadDefaultCommand { get; }

        /// <summary>Fires after the columns have been written to the print-register store.</summary>
        public event Action SaveSucceeded;

        /// <summary>
        /// Fires after a user-initiated Remove — the view scrolls the grid to the affected row.
        /// </summary>
        public event Action RemoveCompleted;

        // Field type → searchable master store kind; -1 for types served by the static catalogue.
        private static int arftToMasterKind(int arft)
        {
            // The returned value is passed as the kind to listMastersByType. Types 9 to 12 share
            // one kind, but each is cached separately because _masterBaseByArft is keyed on the
            // field type.
            switch (arft)
            {
                case 4: return 6;    // Item master
                case 1: return 2;    // Account master
                case 9:              // types 9..12 all draw from the same master kind
                case 10:
                case 11:
                case 12: return 29;
                default: return -1;  // not store-backed — static catalogue
            }
        }

        private int arftForSelectedType()
        {
            // Maps the selected label back to a code by taking the first catalogue entry whose
            // label matches, and returns -1 when nothing is selected or nothing matches. A master
            // type is therefore reachable only if the catalogue itself holds at least one field of
            // that type.
            if (string.IsNullOrEmpty(_selectedFieldType)) return -1;
            return _allAvailableFields.FirstOrDefault(
                f => string.Equals(fldTypeToString(f.FldTypeCode), _selectedFieldType,
                                   StringComparison.OrdinalIgnoreCase))?.FldTypeCode ?? -1;
        }

        private bool anyFieldMatchesSearch(string text)
        {
            // Applies the same type, allowed-category and name-substring tests that applyFilter
            // uses. This lets the SearchText setter know in advance whether the filtered list
            // would come out empty.
            int arft = arftForSelectedType();
            if (isMasterPickerType(arft))
                return masterFieldsFor(arft, text).Count > 0;

            return _allAvailableFields.Any(f =>
                (string.IsNullOrEmpty(_selectedFieldType) ||
                 string.Equals(fldTypeToString(f.FldTypeCode), _selectedFieldType, StringComparison.OrdinalIgnoreCase)) &&
                ColumnarFieldCatalog.IsCategoryAllowedForArft(f.Category, f.FldTypeCode) &&
                f.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // ── Base catalogue per picker type ──
        private readonly Dictionary<int, List<AvailableField>> _masterBaseByArft = new Dictionary<int, List<AvailableField>>();

        /// <summary>
        /// Server catalogue with a two-tier policy: an under-cap base is filtered
        /// locally per keystroke; a full cap (more rows exist) fires one query per
        /// keystroke with only the latest filter held in memory (memo).
        /// </summary>
        private List<AvailableField> masterFieldsFor(int arft, string filter)
        {
            // The first call for a type fetches the unfiltered list, capped at 500 rows, and keeps
            // it for the life of the view model. For example, with a 120-row base, typing "st"
            // filters those 120 rows locally. With a full 500-row base, more rows may exist, so
            // "st" is sent to the server and the result becomes the memo.
            filter = filter ?? "";

            List<AvailableField> baseRows;
            if (!_masterBaseByArft.TryGetValue(arft, out baseRows))
            {
                baseRows = queryMasterFields(arft, "");     // base = unfiltered catalogue
                _masterBaseByArft[arft] = baseRows;
            }

            if (filter.Length == 0) return baseRows;
            if (baseRows.Count < MASTER_MAX_ROWS)           // all rows already loaded
                return baseRows.Where(f => f.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();

            // cap reached → server filter, memoised
            if (_masterMemoRows != null && _masterMemoArft == arft &&
                string.Equals(_masterMemoFilter, filter, StringComparison.OrdinalIgnoreCase))
                return _masterMemoRows;

            // The server result is also capped at MASTER_MAX_ROWS, so a filtered list can itself
            // be incomplete.
            var serverRows = queryMasterFields(arft, filter);
            _masterMemoArft = arft;
            _masterMemoFilter = filter;
            _masterMemoRows = serverRows;
            return serverRows;
        }

        /// <summary>
        /// -1 means no memo has been taken yet. -1 is never a master type, so it cannot match a
        /// real request.
        /// </summary>
        private int _masterMemoArft = -1;

        private List<AvailableField> queryMasterFields(int arft, string filter)
        {
            // Returns an empty list for types without a master kind. Otherwise it builds one
            // AvailableField per master row, using Item1 as the code and Item2 as both name and
            // caption, all under the single category "Masters".
            var rows = new List<AvailableField>();
            int kind = arftToMasterKind(arft);
            if (kind < 0) return rows;

            // Item rows carry the live bifurcation total as their size; other masters default to 15.
            int itemMasterTotal = arft == 4 ? ItemMasterTotalWidth : 15;

            // For example, with main, price and amount widths of 10 and the alternate unit off,
            // each Item row gets DefaultSize 30. A column added from it then already satisfies the
            // size-equals-total check on Save.
            try
            {
                foreach (var m in _masterRepo.listMastersByType(kind, filter, MASTER_MAX_ROWS))
                    rows.Add(new AvailableField
                    {
                        FldTypeCode = arft,     // saved body rows keep the picker's field type
                        FldCode = m.Item1,      // same code space as catalogue FldCode — no saved-format change
                        Name = m.Item2,
                        Caption = m.Item2,
                        Category = "Masters",
                        DefaultSize = itemMasterTotal
                    });
            }
            catch { /* store query failed — leave the picker empty rather than crash */ }
            return rows;
        }

        public FrmAccRegColsViewModel(int repid, string formatName, int configType)
        {
            _repid = repid;
            _formatName = formatName;
            _configType = configType;
            // Both repositories are resolved once here. Every later read, save and master query
            // goes through these instances.
            _printRepository = ServiceRegistry.Resolve<IPrintRepository>();
            _masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();

            Columns = new ObservableCollection<AccRegColItem>();
            // Any add, remove, move or clear of Columns raises IsItemMasterFrameVisible, so its
            // bindings follow whether an Item row exists.
            Columns.CollectionChanged += (_, __) => onPropertyChanged(nameof(IsItemMasterFrameVisible));
            FilteredAvailableFields = new ObservableCollection<AvailableField>();
            CategorizedFields = new ObservableCollection<object>();
            _allAvailableFields = new List<AvailableField>();

            // Falls back to a generic title when the register id has no name.
            string prName = Controller.Helpers.CommonFnc.prid2Name(repid);
            TitleText = string.IsNullOrEmpty(prName)
                ? "Configure Register Body"
                : $"Configure {prName} Body";

            // Commands
            AddFieldCommand = new RelayCommand(_ => addField(), _ => _selectedAvailableField != null);
            RemoveFieldCommand = new RelayCommand(_ => removeField(), _ => _selectedColumn != null);
            MoveUpCommand = new RelayCommand(_ => moveUp(), _ => _selectedColumn != null && Columns.IndexOf(_selectedColumn) > 0);
            MoveDownCommand = new RelayCommand(_ => moveDown(), _ => _selectedColumn != null && Columns.IndexOf(_selectedColumn) < Columns.Count - 1);
            SaveCommand = new RelayCommand(_ => save());
            LoadDefaultCommand = new RelayCommand(_ => loadDefaults());
            BackCommand = new RelayCommand(backCmdExecute);
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The title string is copied into the top-bar item once. A later change to
                    // TitleText does not update this item.
                    TitleText = TitleText,
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // Drop any cached catalogue entries for this register, then load fields.
            ColumnarFieldCatalog.InvalidateCache(_repid);
            // The order matters: the catalogue must be filled before applyFilter builds the picker
            // lists and before loadExistingColumns matches saved codes and names against it.
            initializeAvailableFields();
            applyFilter();
            loadExistingColumns();
        }

        private void backCmdExecute(object obj)
        {
            // Navigation is queued at Background priority, so it runs after pending
            // higher-priority dispatcher work instead of inside the command call.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                NavigationService.Instance.GoBack();
            }, DispatcherPriority.Background);
        }

        private void initializeAvailableFields()
        {
            _allAvailableFields.Clear();
            AvailableFieldTypes.Clear();

            // For these five registers, type-1 catalogue fields are dropped. This means the type-1
            // label never appears in the type picker for them.
            bool isVchColsRegister = _repid == 230
                                    || _repid == 231
                                    || _repid == 401
                                    || _repid == 402
                                    || _repid == 234;

            int loaded = 0;
            foreach (PRFieldInfoDTO field in ColumnarFieldCatalog.GetAvailableFields(_repid))
            {
                bool alreadyFiltered =
                    (isVchColsRegister && field.FldTypeCode == 1);

                if (!alreadyFiltered)
                {
                    // Name falls back to Caption when empty and has MC_ replaced by WH_, so
                    // MC_NAME becomes WH_NAME. A category spelt MATERIAL CENTRE or MATERIAL CENTER
                    // becomes WAREHOUSE, putting both spellings into one group.
                    _allAvailableFields.Add(new AvailableField
                    {
                        FldTypeCode = field.FldTypeCode,
                        FldCode = field.FldCode,
                        Name = (string.IsNullOrEmpty(field.Name) ? field.Caption : field.Name)?.Replace("MC_", "WH_"),
                        Caption = (field.Caption ?? string.Empty).Trim(),
                        Category = string.Equals(field.Category, "MATERIAL CENTRE", StringComparison.OrdinalIgnoreCase)
                                   || string.Equals(field.Category, "MATERIAL CENTER", StringComparison.OrdinalIgnoreCase)
                                   ? "WAREHOUSE" : field.Category,
                        DefaultSize = field.MaxChar
                    });
                    // Only fields with a nonzero code count toward loaded. A catalogue made up
                    // only of code-0 entries still triggers the warning below.
                    if (field.FldCode != 0) loaded++;
                }
            }

            if (loaded == 0)
            {
                // Surface the catalogue's last recorded error, if any — it names the actual fix path for the user.
                string diag = ColumnarFieldCatalog.LastAccVchError;
                string msg;
                if (!string.IsNullOrEmpty(diag))
                {
                    msg =
                        "The columnar register field catalog could not be loaded from BM2L.\n\n" +
                        "Diagnostic from CPRScripts COM:\n" +
                        "  " + diag + "\n\n" +
                        "Detailed step-by-step trace is appended to AccVchCatalog.log " +
                        "in the application directory.";
                }
                else
                {
                    msg =
                        "The columnar register field catalog could not be loaded from BM2L. Possible causes:\n\n" +
                        "  • BM2L.dll was rebuilt but Magic was not restarted (stale COM).\n" +
                        $"  • BM2L.dll is not registered on this machine.\n" +
                        "  • The new GetPRFieldsForImport / GetPRFieldNamesForImport wrapper functions are missing.\n\n" +
                        "Try closing Magic completely and reopening this dialog. If the problem persists, " +
                        "capture diagnostic output with DebugView.exe (Trace lines tagged [ColumnarFieldCatalog]).";
                }

                // The popup is synchronous and runs inside the constructor, so construction waits
                // until the user dismisses it.
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning,
                    "Field Catalog Unavailable",
                    msg,
                    "OK", "", false);
            }

            // Type labels are added in ascending code order, and the lowest code becomes the
            // initial selection.
            foreach (int ft in _allAvailableFields.Select(f => f.FldTypeCode).Distinct().OrderBy(code => code).ToList())
                AvailableFieldTypes.Add(fldTypeToString(ft));
            if (AvailableFieldTypes.Count > 0)
            {
                // The backing field is set directly rather than through the setter, so applyFilter
                // does not run here. The constructor calls applyFilter immediately after this
                // method.
                _selectedFieldType = AvailableFieldTypes[0];
                onPropertyChanged(nameof(SelectedFieldType));
            }
        }

        private void applyFilter()
        {
            // Both picker lists are rebuilt from scratch on every type change, search change and
            // construction.
            FilteredAvailableFields.Clear();
            CategorizedFields.Clear();

            int arft = arftForSelectedType();
            bool masterBased = isMasterPickerType(arft);

            // A master source has already been filtered by the search text inside masterFieldsFor.
            // For that reason the type, category and search steps below apply only to catalogue
            // types.
            IEnumerable<AvailableField> source = masterBased
                ? masterFieldsFor(arft, _searchText)
                : _allAvailableFields;

            if (!masterBased && !string.IsNullOrEmpty(_selectedFieldType))
            {
                source = source.Where(f => string.Equals(fldTypeToString(f.FldTypeCode), _selectedFieldType, StringComparison.OrdinalIgnoreCase));
            }

            // Keep only the categories allowed for each field type.
            if (!masterBased)
                source = source.Where(f => ColumnarFieldCatalog.IsCategoryAllowedForArft(f.Category, f.FldTypeCode));

            // Search-box filtering on field names.
            if (!masterBased && !string.IsNullOrWhiteSpace(_searchText))
                source = source.Where(f => f.Name.IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0);

            // The result is materialised once, so the flat list and the grouped list are built
            // from the same rows.
            List<AvailableField> filtered = source.ToList();
            foreach (var f in filtered.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
                FilteredAvailableFields.Add(f);

            if (masterBased)
            {
                // Master-backed types are shown as a flat alphabetical list (no categories).
                foreach (var f in filtered.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
                    CategorizedFields.Add(f);
            }
            else
            {
                // Categories are ordered by first appearance in the unsorted filtered list. For
                // example, fields in the order B (X), A (Y), C (X) give group X and then group Y.
                // Blank categories are grouped as "Other".
                var firstSeen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                int seq = 0;
                foreach (var f in filtered)
                {
                    string key = string.IsNullOrEmpty(f.Category) ? "Other" : f.Category;
                    if (!firstSeen.ContainsKey(key)) firstSeen[key] = seq++;
                }
                // GroupBy keeps the source order inside each group, so fields within a category
                // stay in catalogue order, while FilteredAvailableFields is alphabetical.
                foreach (var grp in filtered.GroupBy(f => string.IsNullOrEmpty(f.Category) ? "Other" : f.Category)
                                            .OrderBy(g => firstSeen[g.Key]))
                {
                    var categoryGroup = new FieldCategoryGroup { CategoryName = grp.Key };
                    foreach (var item in grp) categoryGroup.Fields.Add(item);
                    CategorizedFields.Add(categoryGroup);
                }
            }
        }

        private void loadExistingColumns()
        {
            try
            {
                // A null or empty result means this format has never been saved for the register.
                var savedLines = _printRepository.readPrFormat(_repid, 3, _formatName, false);

                if (savedLines == null || savedLines.Count == 0)
                {
                    // Registers without a default column set skip the prompt.
                    bool hasDefaults = !(_repid == 601
                                       || _repid == 604
                                       || _repid == 605
                                       || _repid == 606);
                    if (hasDefaults &&
                        PopupService.Instance.ShowMessageWithResultSync(
                            MessageBoxType.Information,
                            "Default Columns !",
                            "Show default body columns for this register?",
                            "Yes", "No", false) == 1)
                    {
                        // After loading defaults the method returns, so no saved widths are read
                        // and no missing-width warning is shown.
                        loadDefaults();
                    }
                    return;
                }

                // Only the first saved line carries the bifurcation widths. Negative values
                // are ignored, so the field defaults (10 for main quantity, price and
                // amount) stay in place.
                PrinterRepsEntity headerEntity = savedLines[0];
                bool foundBifurcationWidths = false;

                if (headerEntity.I1.HasValue && headerEntity.I1.Value >= 0)
                {
                    MainQtyWidth = headerEntity.I1.Value;
                    foundBifurcationWidths = true;
                }
                // The alternate width is taken only when above 0. A saved 0 leaves the current
                // value in place and does not count as a found width.
                if (headerEntity.I2.HasValue && headerEntity.I2.Value > 0)
                {
                    AltQtyWidth = headerEntity.I2.Value;
                    foundBifurcationWidths = true;
                }
                if (headerEntity.I3.HasValue && headerEntity.I3.Value >= 0)
                {
                    PriceWidth = headerEntity.I3.Value;
                    foundBifurcationWidths = true;
                }
                if (headerEntity.I4.HasValue && headerEntity.I4.Value >= 0)
                {
                    AmountWidth = headerEntity.I4.Value;
                    foundBifurcationWidths = true;
                }

                // srNo advances only for rows actually added, so skipped slots leave no gaps in
                // the numbering.
                int srNo = 1;
                foreach (var row in savedLines)
                {
                    // Blank lines are skipped without stopping the parse of later lines.
                    if (string.IsNullOrEmpty(row.ScriptLine)) continue;

                    string columnsData = row.ScriptLine;

                    // Fields are packed at 44 bytes each; the 74-byte layout
                    // additionally carries a 30-char stored field name.
                    int fldLen = columnsData.Length > 0 && columnsData.Length % PACKED_FIELD_LEN_V2 == 0
                        ? PACKED_FIELD_LEN_V2 : PACKED_FIELD_LEN_VB6;
                    // Lines written by save() hold 1 to 4 slots of 44 characters: 44, 88, 132 or
                    // 176. None of these is a multiple of 74, so they always parse with the 44
                    // width. Trailing characters shorter than a full slot are ignored.
                    for (int startPos = 0; startPos + fldLen <= columnsData.Length; startPos += fldLen)
                    {
                        string fld = columnsData.Substring(startPos, fldLen);
                        // Slot offsets are type at 0–5, code at 6–17, size at 18–23 and caption at
                        // 24–43. Each part is right-aligned with spaces, as written by padLeft.
                        int fldType = parseIntFromPadded(fld, 0, 6);
                        int fldCode = parseIntFromPadded(fld, 6, 12);
                        int fldSize = parseIntFromPadded(fld, 18, 6);
                        // Stored sizes are clamped to 60, so a saved size of 75 loads as 60. An Item
                        // row keeps its size, which must equal its bifurcation total.
                        if (fldSize > 60 && fldType != 4) fldSize = 60;
                        string caption = fld.Substring(24, 20).Trim();

                        // For example, a saved caption "Mc Qty" loads as "WH Qty". Master rows
                        // keep their caption unchanged.
                        if (!isMasterPickerType(fldType))
                            caption = caption?.Replace("Mc ", "WH ");

                        // The stored name occupies characters 44–73 of a 74-character slot. Names
                        // in the 44-character layout are left empty and are resolved from the code
                        // below.
                        string storedName = fldLen == PACKED_FIELD_LEN_V2
                            ? fld.Substring(PACKED_FIELD_LEN_VB6, PACKED_NAME_LEN).Trim()
                            : string.Empty;

                        // A slot whose type parses to 0, such as an all-blank slot, is skipped. It
                        // adds no row and uses no SrNo.
                        if (fldType == 0) continue;

                        AvailableField match = null;
                        // Catalogue fields match by stored name first; master
                        // catalogues key on FldCode so can't use this.
                        if (!string.IsNullOrEmpty(storedName) && !isMasterPickerType(fldType))
                            match = _allAvailableFields.FirstOrDefault(f =>
                                string.Equals(f.Name, storedName, StringComparison.OrdinalIgnoreCase));
                        if (match == null)
                            match = matchField(fldType, fldCode);
                        // A catalogue match can change both type and code. A saved row whose
                        // stored name matches an entry of another type takes that entry's type and
                        // code. Master rows keep their saved code, which points into the master
                        // store.
                        int effectiveType = match != null ? match.FldTypeCode : fldType;
                        int effectiveCode = (match != null && !isMasterPickerType(effectiveType)) ? match.FldCode : fldCode;
                        Columns.Add(new AccRegColItem
                        {
                            SrNo = srNo++,
                            FieldType = fldTypeToString(effectiveType),
                            FieldName = (string.IsNullOrEmpty(storedName)
                                            ? resolveFieldName(effectiveType, effectiveCode)
                                            : storedName)?.Replace("MC_", "WH_"),
                            FieldSize = fldSize,
                            Caption = caption,
                            FldTypeCode = effectiveType,
                            FldCode = effectiveCode
                        });
                    }
                }

                // Warn when Item Master columns were loaded without saved bifurcation widths.
                bool hasItemMasterRow = false;
                // This runs after all rows are parsed, because widths and rows come from different
                // parts of the saved lines.
                foreach (var col in Columns)
                {
                    if (col.FldTypeCode == 4) { hasItemMasterRow = true; break; }
                }
                if (hasItemMasterRow && !foundBifurcationWidths)
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning,
                        "Missing Bifurcation Widths",
                        "This format contains Item Master columns but has no saved bifurcation widths. " +
                        $"Defaults have been applied (Main Qty = {MainQtyWidth}, Price = {PriceWidth}, Amount = {AmountWidth}). " +
                        "Please review the Item Master Bifurcation panel and adjust before saving.",
                        "OK", "", false);
                }
            }
            catch (Exception)
            {
                // A format that cannot be read leaves the column list as loaded so far.
            }
        }

        /// <summary>
        /// Example: "    12" gives 12. Blank or non-numeric text gives 0, which for the type means
        /// the slot is skipped by the caller.
        /// </summary>
        private int parseIntFromPadded(string source, int start, int length)
        {
            string part = source.Substring(start, length).Trim();
            return int.TryParse(part, out int value) ? value : 0;
        }

        /// <summary>
        /// Codes 1 to 13 have their own labels, and every other code shows as "Field". The same
        /// labels are compared in arftForSelectedType to map the picker selection back to a code.
        /// </summary>
        private string fldTypeToString(int fldType)
        {
            switch (fldType)
            {
                case 1: return "Account";
                case 2: return "Vch. Field";
                case 3: return "Item Field";
                case 4: return "Item";
                case 5: return "Tax Detail";
                case 6: return "Header Field";
                case 7: return "Body Field";
                case 8: return "Salary Field";
                case 9: return "Earning";
                case 10: return "Deduction";
                case 11: return "Contribution";
                case 12: return "Adjustment";
                case 13: return "Emp. Field";
                default: return "Field";
            }
        }

        /// <summary>Field types whose fldCode points into a master store (Account / Item / Component) — those codes don't appear in the static Available Fields catalogue, so the catalog match must be skipped or a coincidental numeric code collides with the wrong entry.</summary>
        private static bool isMasterPickerType(int fldType)
        { switch (fldType) { case 1: case 4: case 9: case 10: case 11: case 12: return true; default: return false; } }

        /// <summary>Resolves a saved (fldType, fldCode) to its display name. Master-backed types are looked up in the entity master by code (never in the static catalogue); others go through the catalogue.</summary>
        private string resolveFieldName(int fldType, int fldCode)
        {
            // Master codes are looked up by code alone. For example, a missing code 123 shows as
            // "Master 123" instead of failing.
            if (isMasterPickerType(fldType))
            {
                string mName = MasterHelper.masterCode2NameIfExist(fldCode);
                return !string.IsNullOrEmpty(mName) ? mName : "Master " + fldCode;
            }
            var match = _allAvailableFields.FirstOrDefault(f => f.FldTypeCode == fldType && f.FldCode == fldCode);
            if (match != null) return match.Name;
            // Falling back to a code-only match lets a code saved under one type take the name of
            // an entry of another type. "Field " plus the code is the last resort.
            var codeOnly = _allAvailableFields.FirstOrDefault(f => f.FldCode == fldCode);
            if (codeOnly != null) return codeOnly.Name;
            return "Field " + fldCode;
        }

        private AvailableField matchField(int fldType, int fldCode)
        {
            // Returns null for master types so the caller keeps the saved type and code. Otherwise
            // it tries an exact type-and-code match, then a code-only match, in the same order as
            // resolveFieldName.
            if (isMasterPickerType(fldType)) return null;       // master codes are not in the static catalogue
            return _allAvailableFields.FirstOrDefault(f => f.FldTypeCode == fldType && f.FldCode == fldCode)
                ?? _allAvailableFields.FirstOrDefault(f => f.FldCode == fldCode);
        }

        // ═══ COMMANDS ════════════════════════════════════════════════════════

        private void addField()
        {
            // Guarding here as well as in CanExecute keeps a direct call with no pick from adding
            // an empty row.
            if (_selectedAvailableField == null) return;

            // Block adding past the row cap so the user doesn't only discover it on Save.
            if (Columns.Count >= MAX_CONFIGURED_ROWS)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention,
                    "Column Limit Reached",
                    $"Maximum {MAX_CONFIGURED_ROWS} columns can be configured.",
                    "OK", "", false);
                return;
            }

            AvailableField af = _selectedAvailableField;
            string defCaption = string.IsNullOrEmpty(af.Caption) ? af.Name : af.Caption;
            // The caption is lower-cased and then title-cased, so "MC NAME" becomes "Mc Name" and
            // then "WH Name" through the replacement below.
            defCaption = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(defCaption.ToLower());
            // Master fields keep their own name — only catalogue fields take the Mc→WH wording swap.
            if (!isMasterPickerType(af.FldTypeCode))
                defCaption = defCaption?.Replace("Mc ", "WH ");

            // The caption is cut to 20 characters because the saved caption slot is 20 wide and
            // save() would truncate it anyway.
            if (defCaption.Length > 20) defCaption = defCaption.Substring(0, 20);

            // The new row takes the next SrNo at the end of the list. FieldSize comes from
            // DefaultSize, which for Item rows is the bifurcation total at the time the master
            // rows were fetched.
            var newCol = new AccRegColItem
            {
                SrNo = Columns.Count + 1,
                FieldType = fldTypeToString(af.FldTypeCode),
                FieldName = af.Name,
                FieldSize = af.DefaultSize,
                Caption = defCaption,
                FldTypeCode = af.FldTypeCode,
                FldCode = af.FldCode
            };
            Columns.Add(newCol);
        }

        private void removeField()
        {
            if (_selectedColumn == null) return;

            // The old index is taken before removal so the selection can stay near the same place.
            int oldIndex = Columns.IndexOf(_selectedColumn);
            Columns.Remove(_selectedColumn);
            renumberColumns();

            // For example, removing index 4 from 5 rows leaves 4 rows, and Math.Min(4, 3) selects
            // index 3, the new last row. Nothing is selected when the list becomes empty.
            if (Columns.Count > 0)
                SelectedColumn = Columns[Math.Min(oldIndex, Columns.Count - 1)];

            // Raised after renumbering and reselection, including when the list is now empty.
            RemoveCompleted?.Invoke();
        }

        private void moveUp()
        {
            if (_selectedColumn == null) return;
            int idx = Columns.IndexOf(_selectedColumn);
            if (idx <= 0) return;
            // Move shifts the row in place, so the selected object stays the same. Only SrNo needs
            // rewriting afterwards.
            Columns.Move(idx, idx - 1);
            renumberColumns();
        }

        private void moveDown()
        {
            if (_selectedColumn == null) return;
            int idx = Columns.IndexOf(_selectedColumn);
            if (idx >= Columns.Count - 1) return;
            Columns.Move(idx, idx + 1);
            renumberColumns();
        }

        private void renumberColumns()
        {
            // Rewrites every SrNo to its 1-based position, so numbering has no gaps or repeats
            // after a remove or move.
            for (int i = 0; i < Columns.Count; i++)
                Columns[i].SrNo = i + 1;
        }

        private void loadDefaults()
        {
            // Existing rows are cleared without asking, and the bifurcation widths are left
            // unchanged. The loop adds one row per default pair.
            Columns.Clear();

            // Each register group has its own default column set.
            foreach (var (fldType, fldCode) in selectDefaultEntries())
                addDefaultByCode(fldType, fldCode);
        }

        /// <summary>Returns the (fldType, fldCode) list populated by default for the current repid.</summary>
        private IReadOnlyList<(int fldType, int fldCode)> selectDefaultEntries()
        {
            // Pairs are (fldType, fldCode) looked up in the catalogue by addDefaultByCode. A pair
            // missing from this register's catalogue adds nothing.
            if (_repid == 235
                || _repid == 236
                || _repid == 253
                || _repid == 254
                || _repid == 255
                || _repid == 256)
            {
                return new (int, int)[]
                {
                    (6, 2),
                    (6, 3),
                    (7, 1),
                    (7, 6),
                    (7, 5)
                };
            }

            if (_repid == 234)
            {
                return new (int, int)[]
                {
                    (2, 37),
                    (2, 77),
                    (2, 224),
                    (2, 59)
                };
            }

            if (_repid == 403)
            {
                return new (int, int)[]
                {
                    (2, 37),
                    (2, 36),
                    (2, 79),
                    (2, 59)
                };
            }

            if (_repid == 601
                || _repid == 604
                || _repid == 605
                || _repid == 606)
            {
                // An empty set for these four registers leaves Columns empty after loadDefaults.
                return Array.Empty<(int, int)>();
            }

            // This set applies to every register not listed above.
            return new (int, int)[]
            {
                (2, 37),
                (2, 8),
                (2, 36),
                (2, 55)
            };
        }

        private void addDefaultByCode(int fldType, int fldCode)
        {
            // A default pair that is not in the catalogue is skipped silently, so a register can
            // end up with fewer defaults than listed.
            var af = _allAvailableFields.FirstOrDefault(f =>
                f.FldTypeCode == fldType && f.FldCode == fldCode);
            if (af == null) return;

            // Unlike addField, the default caption is not title-cased. It still takes the Mc-to-WH
            // swap and the 20-character cut.
            string caption = string.IsNullOrEmpty(af.Caption) ? af.Name : af.Caption;
            // Only catalogue fields take the Mc→WH wording swap.
            if (!isMasterPickerType(fldType))
                caption = caption?.Replace("Mc ", "WH ");
            if (caption.Length > 20) caption = caption.Substring(0, 20);

            Columns.Add(new AccRegColItem
            {
                SrNo = Columns.Count + 1,
                FieldType = fldTypeToString(fldType),
                FieldName = af.Name,
                FieldSize = af.DefaultSize,
                Caption = caption,
                FldTypeCode = fldType,
                FldCode = fldCode
            });
        }

        /// <summary>Effective columns in the format — each Item Master row contributes one column per selected Qty(s)/Price/Amount width.</summary>
        private int computeEffectiveColumnCount(out int itemMasterCols)
        {
            // eff is the number of columns one Item row expands into. For example, widths 10, 0,
            // 10, 10 give 3. Five rows including two Item rows then count 3 + 2 × 3 = 9 columns, 6
            // of them from Item rows.
            int eff = 0;
            if (MainQtyWidth > 0) eff++;
            if (AlternateUnitAvailable && AltQtyWidth > 0) eff++;
            if (PriceWidth > 0) eff++;
            if (AmountWidth > 0) eff++;

            int tlCount = 0, imCount = 0;
            foreach (var col in Columns)
            {
                if (col.FldTypeCode == 4)
                {
                    tlCount += eff;
                    imCount += eff;
                }
                else
                {
                    tlCount++;
                }
            }
            itemMasterCols = imCount;
            return tlCount;
        }

        /// <summary>Fixed-column count for registers with non-user body chrome
        /// (payment / receipt and the monthly statutory forms); other registers get 0.</summary>
        private int getFixedColumnOverhead()
        {
            // Registers outside this list get 0. For the listed ones, the result depends only on
            // which field types appear in Columns.
            if (!(_repid == 236
                || _repid == 235
                || _repid == 254
                || _repid == 253
                || _repid == 255
                || _repid == 256
                || _repid == 601
                || _repid == 604
                || _repid == 605
                || _repid == 606))
                return 0;

            bool hasOverheadTrigger = false;
            foreach (var c in Columns)
            {
                if (c.FldTypeCode == 6 || c.FldTypeCode == 7 || c.FldTypeCode == 9 ||
                    c.FldTypeCode == 10 || c.FldTypeCode == 11 || c.FldTypeCode == 12 ||
                    c.FldTypeCode == 8 || c.FldTypeCode == 13)
                {
                    hasOverheadTrigger = true;
                    break;
                }
            }
            // Any column of type 6 to 13 raises the result from 33 to 35. A list without such a
            // column gives 33, even when empty.
            if (!hasOverheadTrigger) return 33;
            return 35;
        }

        private bool validateConfiguration(out string error)
        {
            error = null;

            // This checks the row cap again because loadExistingColumns does not limit the rows it
            // loads, unlike addField.
            if (Columns.Count > MAX_CONFIGURED_ROWS)
            {
                error = $"Maximum {MAX_CONFIGURED_ROWS} rows can be configured. " +
                        $"Currently configured: {Columns.Count}.";
                return false;
            }

            // Checks run in a fixed order and the first failure returns its message, so the user
            // sees one error at a time.
            int actualColsCount = computeEffectiveColumnCount(out int itemMasterCols);
            if (actualColsCount > MAX_EFFECTIVE_COLUMNS)
            {
                error = $"Maximum {MAX_EFFECTIVE_COLUMNS} columns can be configured in a Format and " +
                        $"the total no. of columns you have configured is {actualColsCount} " +
                        $"(The columns configured for Item Master is {itemMasterCols}, " +
                        $"so the total no. of columns becomes {actualColsCount}).";
                return false;
            }

            // The PDC-field rule below is skipped for registers 235 and 236.
            bool skipHeaderRule = _repid == 235
                                  || _repid == 236;
            int itemMasterTotalWidth = ItemMasterTotalWidth;

            bool hasItemMasterRow = false;
            for (int i = 0; i < Columns.Count; i++)
            {
                var col = Columns[i];
                int rowNo = i + 1;

                // Code 0 marks a row with no field chosen.
                if (col.FldCode == 0)
                {
                    error = $"Row {rowNo}: Field not selected.";
                    return false;
                }

                if (col.FldTypeCode == 4)
                {
                    hasItemMasterRow = true;
                    // For example, widths 10, 10, 10 with the alternate unit off give a total of
                    // 30, so every Item row must have size 30.
                    if (col.FieldSize != itemMasterTotalWidth)
                    {
                        error = $"Row {rowNo} (Item Master): Size must equal the bifurcation total " +
                                $"({itemMasterTotalWidth}). Current size is {col.FieldSize}.";
                        return false;
                    }
                }

                // PDC header fields are only allowed in Payment / Receipt registers.
                if (!skipHeaderRule && col.FldTypeCode == 6)
                {
                    // The name is compared in upper case, so any casing of TYPE_PDC/REGULAR or
                    // PDC_DATE is caught.
                    string nameUpper = (col.FieldName ?? string.Empty).ToUpperInvariant();
                    if (nameUpper == "TYPE_PDC/REGULAR" || nameUpper == "PDC_DATE")
                    {
                        error = $"Row {rowNo}: 'TYPE_PDC/REGULAR' and 'PDC Date' fields are only valid " +
                                $"in Payment / Receipt registers.";
                        return false;
                    }
                }

                if (string.IsNullOrWhiteSpace(col.Caption))
                {
                    error = $"Row {rowNo}: Caption is required.";
                    return false;
                }
                if (col.FieldSize <= 0)
                {
                    error = $"Row {rowNo}: Size must be greater than zero.";
                    return false;
                }
            }

            // The key joins type and code, such as "2|37", so the same code under two types is
            // allowed. Item rows are skipped, so one item may appear in several rows.
            var seen = new HashSet<string>();
            for (int i = 0; i < Columns.Count; i++)
            {
                var col = Columns[i];
                if (col.FldTypeCode == 4) continue;
                string key = $"{col.FldTypeCode}|{col.FldCode}";
                if (!seen.Add(key))
                {
                    error = $"Row {i + 1}: Duplicate field (same type and code appears in an earlier row).";
                    return false;
                }
            }

            if (hasItemMasterRow && itemMasterTotalWidth <= 0)
            {
                error = "Item Master columns are configured — please enter the Qty / Price / Amount widths.";
                return false;
            }

            // A missing master must never save as a dangling code.
            for (int i = 0; i < Columns.Count; i++)
            {
                var col = Columns[i];
                // Account, Item and types 9 to 12 store a master code, and each such code must
                // still resolve to a name before it is written.
                if (col.FldTypeCode == 9 || col.FldTypeCode == 10 ||
                    col.FldTypeCode == 11 || col.FldTypeCode == 12 ||
                    col.FldTypeCode == 1 ||
                    col.FldTypeCode == 4)
                {
                    // The lookup uses the code alone, the same way resolveFieldName does for these
                    // types.
                    string linkedMasterName = MasterHelper.masterCode2NameIfExist(col.FldCode);
                    if (string.IsNullOrEmpty(linkedMasterName))
                    {
                        string kind = col.FldTypeCode == 1 ? "Account"
                            : col.FldTypeCode == 4 ? "Item"
                            : "Component";
                        error = $"Row {i + 1}: {kind} master no longer exists (code {col.FldCode}).";
                        return false;
                    }
                }
            }

            // Only these six registers get the debit/credit pairing rules.
            if (_repid == 236
                || _repid == 235
                || _repid == 254
                || _repid == 253
                || _repid == 255
                || _repid == 256)
            {
                string accMsg;
                if (!checkForSingleRowAccVch(out accMsg))
                {
                    error = accMsg;
                    return false;
                }
            }

            return true;
        }

        private bool checkForSingleRowAccVch(out string errorMsg)
        {
            errorMsg = null;

            // Type-7 codes are mapped to upper-case names from a fresh catalogue call, so the
            // rules below match on names rather than on fixed codes.
            var fldKindToName = ColumnarFieldCatalog.GetAvailableFields(_repid)
                .Where(f => f.FldTypeCode == 7)
                .ToDictionary(
                    f => f.FldCode,
                    f => (f.Name ?? string.Empty).ToUpperInvariant());

            bool hasNameDr = false, hasAliasDr = false, hasNameCr = false, hasAliasCr = false;
            bool hasName = false, hasAlias = false, hasGroup = false, hasShortNarration = false, hasAmountType = false;

            foreach (var col in Columns)
            {
                if (col.FldTypeCode != 7 || col.FldCode == 0) continue;
                // Body columns whose code has no catalogue name are ignored by these rules.
                if (!fldKindToName.TryGetValue(col.FldCode, out string name)) continue;

                switch (name)
                {
                    case "ACC_NAME_DR": hasNameDr = true; break;
                    case "ACC_ALIAS_DR": hasAliasDr = true; break;
                    case "ACC_NAME_CR": hasNameCr = true; break;
                    case "ACC_ALIAS_CR": hasAliasCr = true; break;
                    case "ACC_NAME": hasName = true; break;
                    case "ACC_ALIAS": hasAlias = true; break;
                    case "ACC_GROUP": hasGroup = true; break;
                    case "SHORT_NARRATION": hasShortNarration = true; break;
                    case "AMOUNT_TYPE": hasAmountType = true; break;
                }
            }

            bool drSeen = hasNameDr || hasAliasDr;
            bool crSeen = hasNameCr || hasAliasCr;

            // For example, ACC_NAME_DR together with ACC_ALIAS_DR fails, while ACC_NAME_DR with
            // ACC_ALIAS_CR passes this rule.
            if ((hasNameDr && hasAliasDr) || (hasNameCr && hasAliasCr))
            {
                errorMsg = "Master Name and Alias both could not be configured at one time.";
                return false;
            }

            // A debit column without a credit column, or the reverse, fails. For example,
            // ACC_NAME_DR alone is rejected.
            if ((drSeen || crSeen) && !(drSeen && crSeen))
            {
                errorMsg = "If 'ACC_NAME_DR'/'ACC_ALIAS_DR' field is used then it is mandatory " +
                           "to use 'ACC_NAME_CR'/'ACC_ALIAS_CR' and vice-versa.";
                return false;
            }

            // Once any debit/credit field is present, none of the plain single-account fields may
            // appear alongside it.
            if ((drSeen || crSeen) && (hasName || hasAlias || hasGroup || hasShortNarration || hasAmountType))
            {
                errorMsg = "You cannot use 'ACC_NAME'/'ACC_ALIAS'/'ACC_GROUP'/'SHORT_NARRATION'/" +
                           "'PAYMENT/RECEIPT_MODE' fields while using " +
                           "'ACC_NAME_DR'/'ACC_ALIAS_DR'/'ACC_NAME_CR'/'ACC_ALIAS_CR' fields.";
                return false;
            }

            return true;
        }

        private void save()
        {
            // Stops a second Save that arrives while a write is still running.
            if (_processing) return;

            // An empty list is rejected before validation, so an empty format is never written.
            if (Columns.Count == 0)
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Cannot Save",
                    "No columns configured. Add at least one column.", "OK", "", false);
                return;
            }

            if (!validateConfiguration(out string validationError))
            {
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, "Invalid Configuration",
                    validationError, "OK", "", false);
                return;
            }

            // The flag is set only after validation passes, and the finally block resets it on
            // success or failure.
            _processing = true;
            try
            {
                List<string> prFormatLines = new List<string>();
                string currentLine = "";
                int fldCount = 0;
                // Validation has already limited Columns to 32 rows, so every row is written.
                int totalRows = Math.Min(Columns.Count, MAX_CONFIGURED_ROWS);
                for (int i = 0; i < totalRows; i++)
                {
                    AccRegColItem col = Columns[i];
                    // For example, type 2, code 37, size 10 and caption "Amount" give "     2",
                    // then 10 spaces and "37", then "    10", then 14 spaces and "Amount", which
                    // is 44 characters in total.
                    currentLine += padLeft(col.FldTypeCode.ToString(), 6) +
                                   padLeft(col.FldCode.ToString(), 12) +
                                   padLeft(col.FieldSize.ToString(), 6) +
                                   padLeft(col.Caption, 20);
                    fldCount++;
                    // Four slots make one 176-character line. Six columns therefore give two lines
                    // of 176 and 88 characters.
                    if (fldCount >= 4)
                    {
                        prFormatLines.Add(currentLine);
                        currentLine = "";
                        fldCount = 0;
                    }
                }
                // The partial last line is kept, and no padding slots are added to fill it.
                if (!string.IsNullOrEmpty(currentLine)) prFormatLines.Add(currentLine);

                // Width-blob layout: MainQty, AltQty, Price, Amount. Alt is
                // forced 0 when the company hides the alternate quantity.
                List<int> prFormatWidths = new List<int> { MainQtyWidth, AlternateUnitAvailable ? AltQtyWidth : 0, PriceWidth, AmountWidth };

                // The lines and widths are written in one call, and the loader reads the widths
                // back from the first line it returns.
                _printRepository.savePrFormat(_configType, _repid, _formatName, prFormatLines, prFormatWidths, false);
                // Logging runs only after the write returns without throwing.
                logConfigChange("Change Body Flds");

                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Saved",
                    "Register columns saved successfully.", "OK", "", false);

                // Raised only after a successful write and after the user closes the success
                // popup.
                SaveSucceeded?.Invoke();
            }
            catch (Exception ex)
            {
                // A failed write shows the exception message and leaves Columns as it was, so the
                // user can retry.
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, "Error",
                    "Error saving: " + ex.Message, "OK", "", false);
            }
            finally
            {
                _processing = false;
            }
        }

        /// <summary>Writes a configuration-change line to the Trace channel.</summary>
        private void logConfigChange(string action)
        {
            try
            {
                // A missing user name is logged as "?", so the line always has the same fields.
                string user = string.IsNullOrEmpty(GlobalVars.currUser) ? "?" : GlobalVars.currUser;
                System.Diagnostics.Trace.WriteLine(
                    $"[PRConfigUserLog] user={user} prid={_repid} configType={_configType} " +
                    $"format='{_formatName}' action='{action}' columns={Columns.Count} " +
                    $"at={DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            }
            catch { /* logging must never affect the save */ }
        }

        private string padRight(string value, int totalWidth)
        {
            if (string.IsNullOrEmpty(value)) return new string(' ', totalWidth);
            return value.Length >= totalWidth
                ? value.Substring(0, totalWidth)
                : value + new string(' ', totalWidth - value.Length);
        }

        /// <summary>
        /// Null becomes an empty string. Longer text keeps its first totalWidth characters, and
        /// shorter text is right-aligned with spaces. For example, "Amount" padded to 20 has 14
        /// leading spaces, which the loader removes with Trim.
        /// </summary>
        private string padLeft(string value, int totalWidth)
        {
            if (string.IsNullOrEmpty(value)) value = "";
            if (value.Length > totalWidth) value = value.Substring(0, totalWidth);
            return value.PadLeft(totalWidth);
        }

        // ── INotifyPropertyChanged ──

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument and only pass a name when raising a dependent property.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
