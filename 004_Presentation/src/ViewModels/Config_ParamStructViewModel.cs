/*
 * Drives the grid screen that defines a BCN structure: an ordered list of components, each with a
 * width, padding character and alignment, whose widths may total at most 20 characters. The grid
 * itself lives in the view, and this class reaches it only through the delegate properties. It
 * reads rows with GetGridDataAction and writes them with PopulateGridAction or ClearGridAction, so
 * those must be assigned before loading or saving. SetData picks only from names that
 * LoadStructureList has placed in StructureList, and LoadStructureData fills the grid for a name.
 * onSave reads the grid back, runs validateAll, converts names to numeric codes and stores the
 * result through BCNAutoStructService. Every way of closing raises RequestClose, and EntryDone
 * tells the parent whether a save succeeded.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Config_ParamStruct (BCN Structure Configuration).
    /// Inherits from ViewModelBase and implements MVVM pattern.
    /// Supports popup mode for use within User Setting window.
    /// </summary>
    public class Config_ParamStructViewModel : ViewModelBase
    {
        // ===================================================================
        // CONSTANTS
        // ===================================================================
        private const string PLACEHOLDER_SELECT = "Select Structure Name";
        private const int MAX_ROW_IN_GRID = 11;
        /// <summary>
        /// Inclusive upper bound on the summed component widths. validateTotalWidth checks against
        /// it, and CreateAndSaveStructure uses it to size the default parameter widths.
        /// </summary>
        private const int MAX_TOTAL_WIDTH = 20;

        // ===================================================================
        // SERVICE REFERENCE
        // ===================================================================
        private readonly BCNAutoStructService _service;

        // ===================================================================
        // POPUP MODE PROPERTIES
        // ===================================================================
        private bool _isPopupMode = false;
        /// <summary>
        /// True when opened as popup window (within User Setting).
        /// Affects TopBar appearance and navigation behavior.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        /// <summary>
        /// Event raised when window should close (for popup mode).
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// True when save was successful. Parent window checks this.
        /// </summary>
        public bool EntryDone { get; set; }

        // ===================================================================
        // POPUP WINDOW PROPERTIES
        // ===================================================================
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        /// <summary>
        /// Built in the constructor. In popup mode configureForPopupMode then overwrites its icons
        /// and commands, so any change to the menu made before that call may be replaced.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // ===================================================================
        // BCN STRUCTURE PROPERTIES
        // ===================================================================
        private string _bcnStructure;
        public string BCNStructure
        {
            get => _bcnStructure;
            set => SetProperty(ref _bcnStructure, value);
        }

        private string _totalWidthDisplay;
        public string TotalWidthDisplay
        {
            get => _totalWidthDisplay;
            set => SetProperty(ref _totalWidthDisplay, value);
        }

        private int _totalWidth;
        public int TotalWidth
        {
            get => _totalWidth;
            set
            {
                // The display text is rebuilt only when SetProperty reports a change. For example,
                // going from 15 to 20 sets 'Total Width: 20'.
                if (SetProperty(ref _totalWidth, value))
                {
                    TotalWidthDisplay = "Total Width: " + value;
                }
            }
        }

        // ===================================================================
        // STRUCTURE LIST (Format names)
        // ===================================================================
        private ObservableCollection<string> _structureList;
        public ObservableCollection<string> StructureList
        {
            get => _structureList;
            set => SetProperty(ref _structureList, value);
        }

        // ===================================================================
        // PARAM COUNT (passed from caller)
        // ===================================================================
        private int _noOfParam = 0;
        /// <summary>
        /// Caps how many default PARAM components CreateAndSaveStructure adds, at most five.
        /// SetData and the constructor write the backing field directly, bypassing SetProperty.
        /// </summary>
        public int NoOfParam
        {
            get => _noOfParam;
            set => SetProperty(ref _noOfParam, value);
        }

        // ===================================================================
        // GRID ROWS (ObservableCollection for data binding)
        // ===================================================================
        private ObservableCollection<BCNStructureRow> _gridRows;
        /// <summary>
        /// Created empty in the constructor. Saving and width totals read rows through
        /// GetGridDataAction rather than from this collection.
        /// </summary>
        public ObservableCollection<BCNStructureRow> GridRows
        {
            get => _gridRows;
            set => SetProperty(ref _gridRows, value);
        }

        // ===================================================================
        // VIEW CALLBACKS
        // ===================================================================

        /// <summary>
        /// Callback for page to load data from business object.
        /// </summary>
        public Action LoadDataFromObjectAction { get; set; }

        /// <summary>
        /// Callback to show structure input dialog.
        /// </summary>
        public Action<string> ShowStructureInputDialogAction { get; set; }

        /// <summary>
        /// Callback to read grid data from View.
        /// </summary>
        public Func<List<BCNStructureRow>> GetGridDataAction { get; set; }

        /// <summary>
        /// Callback to clear grid.
        /// </summary>
        public Action ClearGridAction { get; set; }

        /// <summary>
        /// Callback to populate grid with data.
        /// </summary>
        public Action<List<BCNStructureRow>> PopulateGridAction { get; set; }

        // ===================================================================
        // COMMANDS
        // ===================================================================
        public ICommand AddStructureCommand { get; }
        /// <summary>
        /// Enabled only while canSave holds, which means a real structure name is chosen.
        /// validateAll still rechecks the name when the command executes.
        /// </summary>
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        // ===================================================================
        // COMPONENT OPTIONS (ComboBox dropdown values)
        // ===================================================================
        public List<string> ComponentOptions { get; } = new List<string>
        {
            "MONTH",
            "YEAR",
            "PARAM1", "PARAM2", "PARAM3", "PARAM4", "PARAM5",
            "PARAM1_ALIAS", "PARAM2_ALIAS", "PARAM3_ALIAS", "PARAM4_ALIAS", "PARAM5_ALIAS",
            "ITEM_NAME", "ITEM_ALIAS", "ITEM_GRP_NAME", "ITEM_GRP_ALIAS",
            "ITEM_CONV_FACT", "PARAM_CONV_FACT"
        };

        /// <summary>
        /// Only RIGHT maps to code 1 in AlignmentStr2Num; LEFT and any other text become 2.
        /// </summary>
        public List<string> AlignmentOptions { get; } = new List<string> { "LEFT", "RIGHT" };

        // ===================================================================
        // CONSTRUCTOR
        // ===================================================================
        public Config_ParamStructViewModel(bool isPopupMode = false, string structureName = "", int noOfParam = 0)
        {
            // Backing fields are written directly, bypassing SetProperty, so the popup flag is in
            // place before configureForPopupMode runs below.
            _isPopupMode = isPopupMode;
            _noOfParam = noOfParam;

            // Initialize service
            _service = new BCNAutoStructService();

            // Initialize TopMenu
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "BCN Structure Configuration",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCommandExecute)
            };

            // This must come after TopMenu is built, since it overwrites icons and commands just
            // assigned there.
            if (isPopupMode == true)
            {
                configureForPopupMode();
            }

            // Initialize defaults
            BCNStructure = string.IsNullOrEmpty(structureName) ? "" : structureName;
            TotalWidth = 0;
            EntryDone = false;
            // StructureList must exist before LoadStructureList or SetData run, because both use
            // it without a null check.
            GridRows = new ObservableCollection<BCNStructureRow>();
            StructureList = new ObservableCollection<string>();

            // Initialize commands
            AddStructureCommand = new RelayCommand(_ => onAddStructure());
            SaveCommand = new RelayCommand(_ => onSave(), _ => canSave());
            QuitCommand = new RelayCommand(_ => onQuit());
        }

        // ===================================================================
        // CONFIGURE FOR POPUP MODE
        // ===================================================================
        private void configureForPopupMode()
        {
            // Clear navigation row buttons
            TopMenu.BackCommandSource = null;
            // With the back arrow and star icons cleared, the settings slot is the only icon left
            // in the bar, and it is reused below as a close button.
            TopMenu.StarSource = null;

            // Set close (X) button
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            // The X raises RequestClose and leaves EntryDone as it is.
            TopMenu.ToggleSettingsCommand = new RelayCommand(_ => { RequestClose?.Invoke(this, System.EventArgs.Empty); });
        }

        // ===================================================================
        // SKIP FLAGS (prevents unwanted LostFocus reloads)
        // ===================================================================
        private bool _skipLoadOnStructureChange = false;
        /// <summary>
        /// One-shot flag that lets a caller suppress exactly one reload. The next
        /// OnBCNStructureLostFocus consumes it instead of loading.
        /// </summary>
        public bool SkipLoadOnStructureChange
        {
            get => _skipLoadOnStructureChange;
            set => _skipLoadOnStructureChange = value;
        }

        public void OnBCNStructureLostFocus()
        {
            // The flag is cleared before returning so that only one lost-focus event is skipped;
            // the following one loads as usual.
            if (_skipLoadOnStructureChange == true)
            {
                _skipLoadOnStructureChange = false;
                return;
            }

            // Loading is left to the view's callback. When none is assigned, losing focus has no
            // effect.
            LoadDataFromObjectAction?.Invoke();
        }

        // ===================================================================
        // VALIDATIONS (private ValidateX() methods)
        // ===================================================================
        private bool validateBCNStructure(out string errorMessage)
        {
            errorMessage = string.Empty;
            // The combo placeholder text counts as no selection, the same test that canSave
            // applies.
            if (string.IsNullOrWhiteSpace(BCNStructure) || BCNStructure == PLACEHOLDER_SELECT)
            {
                errorMessage = "Structure Name can not be blank.";
                return false;
            }
            return true;
        }

        private bool validateHasParamComponent(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            HashSet<string> paramComponents = new HashSet<string>
            {
                "PARAM1", "PARAM2", "PARAM3", "PARAM4", "PARAM5",
                "PARAM1_ALIAS", "PARAM2_ALIAS", "PARAM3_ALIAS", "PARAM4_ALIAS", "PARAM5_ALIAS"
            };

            // Only the ten PARAM and PARAM_ALIAS names qualify, compared case-sensitively. A
            // structure made of MONTH, YEAR and PARAM_CONV_FACT therefore fails.
            bool hasParam = rows.Any(r => !string.IsNullOrWhiteSpace(r.Component) && paramComponents.Contains(r.Component));
            if (hasParam == false)
            {
                errorMessage = "Please specify atleast one Parameter Component.";
                return false;
            }
            return true;
        }

        private bool validateNoDuplicateComponents(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Only rows with a component take part, so several blank rows never count as
            // duplicates of each other.
            List<BCNStructureRow> filled = rows.Where(r => !string.IsNullOrWhiteSpace(r.Component)).ToList();

            // The pairwise check reports the first clash in grid order. For example, YEAR on rows
            // 2 and 4 gives '(Row No.2 - 4)'. The comparison is exact and case-sensitive.
            for (int i = 0; i < filled.Count; i++)
            {
                for (int j = i + 1; j < filled.Count; j++)
                {
                    if (filled[i].Component == filled[j].Component)
                    {
                        errorMessage = $"Duplicate Component entry is not allowed.(Row No.{filled[i].SN} - {filled[j].SN})";
                        return false;
                    }
                }
            }
            return true;
        }

        private bool validateTotalWidth(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            int total = 0;

            // Rows without a component add nothing to the total, and neither does a width that
            // parses as neither number.
            foreach (BCNStructureRow row in rows)
            {
                // Decimal widths are truncated here, as in UpdateTotalWidth, so a width like "5.0"
                // counts as 5 toward the 20-character limit.
                if (!string.IsNullOrWhiteSpace(row.Component) && int.TryParse(row.Width, out int w))
                {
                    total += w;
                }
                else if (!string.IsNullOrWhiteSpace(row.Component) && double.TryParse(row.Width, out double dw))
                {
                    total += (int)dw;
                }
            }

            // For example, widths 5, 5, 5 and 6 sum to 21 and fail, while a sum of exactly 20
            // passes.
            if (total > MAX_TOTAL_WIDTH)
            {
                errorMessage = "Structure width can not be more than 20 characters.";
                return false;
            }
            return true;
        }

        private bool validatePadChar(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            foreach (BCNStructureRow row in rows)
            {
                // Whitespace counts as blank, so a single space cannot serve as the padding
                // character.
                if (!string.IsNullOrWhiteSpace(row.Component) && string.IsNullOrWhiteSpace(row.PadChar))
                {
                    errorMessage = "Component padding character can not be blank.";
                    return false;
                }
            }
            return true;
        }

        private bool validateComponentWidth(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            foreach (BCNStructureRow row in rows)
            {
                if (!string.IsNullOrWhiteSpace(row.Component))
                {
                    int width = 0;
                    // A failed int parse leaves width at 0, and a decimal is truncated. So '0.9'
                    // becomes 0 and is rejected, as are negatives and non-numeric text, all under
                    // the same 'zero' message.
                    if (!int.TryParse(row.Width, out width))
                    {
                        if (double.TryParse(row.Width, out double dwidth))
                        {
                            width = (int)dwidth;
                        }
                    }
                    if (width <= 0)
                    {
                        errorMessage = "Component width can not be zero.";
                        return false;
                    }
                }
            }
            return true;
        }

        private bool validateComponentSpecified(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            foreach (BCNStructureRow row in rows)
            {
                // A row holding any of width, padding character or alignment must also name its
                // component.
                bool hasData = !string.IsNullOrWhiteSpace(row.Width) ||
                               !string.IsNullOrWhiteSpace(row.PadChar) ||
                               !string.IsNullOrWhiteSpace(row.Alignment);

                if (hasData == true && string.IsNullOrWhiteSpace(row.Component))
                {
                    errorMessage = $"Component is not specified.(Row No. {row.SN})";
                    return false;
                }
            }
            return true;
        }

        private bool validateNoBlankRowsInBetween(List<BCNStructureRow> rows, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool foundFillable = false;

            // Scans bottom-up, so trailing blank rows are allowed, but once a filled row has been
            // seen, any blank row above it fails. For example, rows 1 MONTH, 2 blank, 3 blank and
            // 4 YEAR report row 3, the gap nearest the bottom.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                bool isBlank = string.IsNullOrWhiteSpace(rows[i].Component);
                if (!isBlank)
                {
                    foundFillable = true;
                }
                else if (foundFillable && isBlank)
                {
                    errorMessage = $"Row No. - {rows[i].SN} is blank.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the checks in a fixed order and shows only the first failure as a warning, so a
        /// later rule is reached only when all earlier ones pass. The parameter-component rule
        /// applies only when isFinalSave is true, which is what onSave passes.
        /// </summary>
        private bool validateAll(List<BCNStructureRow> rows, bool isFinalSave)
        {
            string err;

            // Check structure name and component
            if (validateBCNStructure(out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            List<BCNStructureRow> filled = rows.Where(r => !string.IsNullOrWhiteSpace(r.Component)).ToList();
            // An all-blank grid stops here with a general message before the row-level checks run.
            if (filled.Count == 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please specify atleast one Component.");
                return false;
            }

            if (validateNoBlankRowsInBetween(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (validateComponentSpecified(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (validateComponentWidth(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (validatePadChar(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (validateNoDuplicateComponents(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (validateTotalWidth(rows, out err) == false)
            {
                PopupService.Instance.ShowWarning("Validation Error", err);
                return false;
            }

            if (isFinalSave == true)
            {
                if (validateHasParamComponent(rows, out err) == false)
                {
                    PopupService.Instance.ShowWarning("Validation Error", err);
                    return false;
                }
            }

            return true;
        }

        // ===================================================================
        // COMMAND HANDLERS
        // ===================================================================
        private void backCommandExecute(object obj)
        {
            // EntryDone stays false, so a parent checking it treats the window as left without
            // saving.
            EntryDone = false;
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        private void onAddStructure()
        {
            // The view's dialog receives the mode text 'Add'. No dialog opens when the callback is
            // unset.
            ShowStructureInputDialogAction?.Invoke("Add");
        }

        private bool canSave()
        {
            return !string.IsNullOrWhiteSpace(BCNStructure) && BCNStructure != PLACEHOLDER_SELECT;
        }

        private void onSave()
        {
            // Read grid data from View via callback
            List<BCNStructureRow> rows = GetGridDataAction?.Invoke() ?? new List<BCNStructureRow>();

            // Validate
            if (validateAll(rows, true) == false)
            {
                return;
            }

            // Build DTO
            BCNAutoStructDTO dto = new BCNAutoStructDTO();
            dto.StructureName = BCNStructure;
            dto.ComponentEntries = new List<BCNStructComponentDTO>();

            // Blank rows are dropped. Validation has already ruled out gaps, so the entries keep
            // grid order.
            foreach (BCNStructureRow row in rows)
            {
                if (!string.IsNullOrWhiteSpace(row.Component))
                {
                    int w = 0;
                    // Width is parsed exactly as during validation, so the stored value matches
                    // what was checked; for example, '4.7' is saved as 4.
                    if (int.TryParse(row.Width, out w) == false)
                    {
                        if (double.TryParse(row.Width, out double dw))
                        {
                            w = (int)dw;
                        }
                    }

                    BCNStructComponentDTO cDTO = new BCNStructComponentDTO();
                    // Names are stored as numeric codes, and any alignment other than RIGHT is
                    // stored as 2 (left).
                    cDTO.Component = ComponentStr2Num(row.Component);
                    cDTO.Width = w;
                    cDTO.PadChar = row.PadChar ?? "";
                    cDTO.PadAlign = AlignmentStr2Num(row.Alignment);

                    dto.ComponentEntries.Add(cDTO);
                }
            }

            // Save via service
            string errorMsg = "";
            // The service may fill errorMsg. On success the window is told to close with EntryDone
            // set; on failure it stays open, and the service text is appended to the error popup.
            if (_service.saveBCNAutoStructConfig(dto, ref errorMsg) == true)
            {
                PopupService.Instance.ShowSuccess("Saved!", "BCN Structure saved successfully.");
                EntryDone = true;
                RequestClose?.Invoke(this, System.EventArgs.Empty);
            }
            else
            {
                PopupService.Instance.ShowError("Error", "Failed to save BCN Structure. " + errorMsg);
            }
        }

        private void onQuit()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        // ===================================================================
        // PUBLIC HELPERS
        // ===================================================================
        public void UpdateTotalWidth()
        {
            // Like validateTotalWidth, this count also includes decimal widths, truncated.
            List<BCNStructureRow> rows = GetGridDataAction?.Invoke() ?? new List<BCNStructureRow>();
            int total = 0;
            foreach (BCNStructureRow row in rows)
            {
                if (!string.IsNullOrWhiteSpace(row.Component))
                {
                    if (int.TryParse(row.Width, out int w))
                    {
                        total += w;
                    }
                    else if (double.TryParse(row.Width, out double dw))
                    {
                        total += (int)dw;
                    }
                }
            }
            // Assigning through TotalWidth refreshes TotalWidthDisplay whenever the sum changes.
            TotalWidth = total;
        }

        public void SetData(string structName, int noOfParam)
        {
            _noOfParam = noOfParam;
            // The name is accepted only if StructureList already holds it; otherwise the first
            // listed structure is chosen. With an empty list, BCNStructure keeps its current
            // value.
            if (!string.IsNullOrWhiteSpace(structName) && StructureList.Contains(structName))
            {
                BCNStructure = structName;
            }
            else if (StructureList.Count > 0)
            {
                BCNStructure = StructureList[0];
            }
        }

        public string GetStructureName()
        {
            return BCNStructure;
        }

        // ===================================================================
        // COMPONENT STRING/NUMBER MAPPING HELPERS
        // ===================================================================
        /// <summary>
        /// Converts from string to num value.
        /// </summary>
        public static int ComponentStr2Num(string componentStr)
        {
            // Matching ignores case through ToUpper, so 'param4' gives 15, while null and any
            // unlisted name give 0. The codes do not follow option order (PARAM4 is 15, MONTH is
            // 12), so this table and ComponentNum2Str must be changed together.
            switch (componentStr?.ToUpper())
            {
                case "PARAM1": return 1;
                case "PARAM2": return 2;
                case "PARAM3": return 3;
                case "PARAM4": return 15;
                case "PARAM5": return 16;
                case "PARAM1_ALIAS": return 4;
                case "PARAM2_ALIAS": return 5;
                case "PARAM3_ALIAS": return 6;
                case "PARAM4_ALIAS": return 17;
                case "PARAM5_ALIAS": return 18;
                case "ITEM_NAME": return 7;
                case "ITEM_ALIAS": return 8;
                case "ITEM_GRP_NAME": return 9;
                case "ITEM_GRP_ALIAS": return 10;
                case "ITEM_CONV_FACT": return 11;
                case "PARAM_CONV_FACT": return 14;
                case "MONTH": return 12;
                case "YEAR": return 13;
                default: return 0;
            }
        }

        /// <summary>
        /// Converts from num to string value.
        /// </summary>
        public static string ComponentNum2Str(int componentNum)
        {
            // Inverse of ComponentStr2Num, so a stored code 15 loads back as 'PARAM4'. A code of
            // 0, or any other code not listed, yields an empty string and so a blank component in
            // the loaded row.
            switch (componentNum)
            {
                case 1: return "PARAM1";
                case 2: return "PARAM2";
                case 3: return "PARAM3";
                case 15: return "PARAM4";
                case 16: return "PARAM5";
                case 4: return "PARAM1_ALIAS";
                case 5: return "PARAM2_ALIAS";
                case 6: return "PARAM3_ALIAS";
                case 17: return "PARAM4_ALIAS";
                case 18: return "PARAM5_ALIAS";
                case 7: return "ITEM_NAME";
                case 8: return "ITEM_ALIAS";
                case 9: return "ITEM_GRP_NAME";
                case 10: return "ITEM_GRP_ALIAS";
                case 11: return "ITEM_CONV_FACT";
                case 14: return "PARAM_CONV_FACT";
                case 12: return "MONTH";
                case 13: return "YEAR";
                default: return "";
            }
        }

        /// <summary>
        /// Converts from alignment string to num value (1 = Right, 2 = Left).
        /// </summary>
        public static int AlignmentStr2Num(string alignStr)
        {
            // The comparison ignores case, and null or any other text falls through to left.
            if (string.Equals(alignStr, "RIGHT", System.StringComparison.OrdinalIgnoreCase)) return 1;
            return 2; // Default to Left (2)
        }

        /// <summary>
        /// Converts from alignment num value to string.
        /// </summary>
        public static string AlignmentNum2Str(int alignNum)
        {
            // Every code other than 1 reads back as LEFT, matching the default in
            // AlignmentStr2Num, so a left-aligned row round-trips from 2 to 'LEFT'.
            if (alignNum == 1) return "RIGHT";
            return "LEFT";
        }

        // ===================================================================
        // LOAD STRUCTURE LIST
        // ===================================================================
        public void LoadStructureList()
        {
            // The existing collection is cleared and refilled rather than replaced, so bindings to
            // StructureList see the new names without a property change.
            StructureList.Clear();
            List<string> list = _service.getAllBCNAutoStructureFormats();
            foreach (string name in list)
            {
                StructureList.Add(name);
            }
        }

        // ===================================================================
        // LOAD STRUCTURE DATA (grid)
        // ===================================================================
        public void LoadStructureData(string structureName)
        {
            // Clear grid if no structure selected
            if (string.IsNullOrWhiteSpace(structureName))
            {
                // A blank name resets both the grid and the total width, so no rows remain from
                // the previously shown structure.
                ClearGridAction?.Invoke();
                TotalWidth = 0;
                return;
            }

            BCNAutoStructDTO dto = _service.loadBCNAutoStructConfig(structureName);

            // A missing structure, or one saved without components, is shown the same way as no
            // selection.
            if (dto == null || dto.ComponentEntries == null || dto.ComponentEntries.Count == 0)
            {
                ClearGridAction?.Invoke();
                TotalWidth = 0;
                return;
            }

            // Build rows from DTO
            List<BCNStructureRow> rows = new List<BCNStructureRow>();
            // Serial numbers restart at 1 in stored order, which is the grid order that onSave
            // wrote.
            for (int i = 0; i < dto.ComponentEntries.Count; i++)
            {
                BCNStructComponentDTO item = dto.ComponentEntries[i];
                rows.Add(new BCNStructureRow
                {
                    SN = i + 1,
                    Component = ComponentNum2Str(item.Component),
                    Width = item.Width.ToString(),
                    PadChar = item.PadChar,
                    Alignment = AlignmentNum2Str(item.PadAlign)
                });
            }

            // Populate grid
            PopulateGridAction?.Invoke(rows);

            // Recalculate total width
            UpdateTotalWidth();
        }

        public bool IsStructureExists(string structureName)
        {
            return _service.isBCNAutoStructureExists(structureName);
        }

        public bool CreateAndSaveStructure(string structureName, out string error)
        {
            error = "";
            BCNAutoStructDTO dto = new BCNAutoStructDTO();
            dto.StructureName = structureName;
            dto.ComponentEntries = new List<BCNStructComponentDTO>();

            // Default: Item Alias first
            BCNStructComponentDTO cdto1 = new BCNStructComponentDTO();
            // Every new structure starts with a five-wide ITEM_ALIAS, padded with '0' and
            // left-aligned (code 2).
            cdto1.Component = ComponentStr2Num("ITEM_ALIAS");
            cdto1.Width = 5;
            cdto1.PadChar = "0";
            cdto1.PadAlign = AlignmentStr2Num("LEFT");
            dto.ComponentEntries.Add(cdto1);

            // Add default params up to NoOfParam (max 5), each 5 wide or, with 4 or 5 params, an
            // even share of what the 20-character limit leaves after the alias (3 each)
            int limit = NoOfParam;
            if (limit > 5) limit = 5;
            // With NoOfParam at zero or below, the loop never runs, so the division below never
            // sees a zero divisor and only the alias is saved.
            for (int i = 1; i <= limit; i++)
            {
                BCNStructComponentDTO cdto = new BCNStructComponentDTO();
                cdto.Component = ComponentStr2Num("PARAM" + i);
                // For example, one parameter gives min(5, 15 / 1) = 5, three give 5 each for a
                // total of 20, and four give 15 / 4 = 3 each for a total of 17.
                cdto.Width = Math.Min(5, (MAX_TOTAL_WIDTH - cdto1.Width) / limit);
                cdto.PadChar = "0";
                cdto.PadAlign = AlignmentStr2Num("LEFT");
                dto.ComponentEntries.Add(cdto);
            }

            // Returns the service result, and error carries whatever message the service sets.
            return _service.saveBCNAutoStructConfig(dto, ref error);
        }
    }

    // ===================================================================
    // BCN STRUCTURE ROW (for grid data binding)
    // ===================================================================
    public class BCNStructureRow : ViewModelBase
    {
        private int _sn;
        public int SN
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }

        private string _component;
        public string Component
        {
            get => _component;
            set => SetProperty(ref _component, value);
        }

        /// <summary>
        /// Kept as text so the grid can hold whatever was typed. Every reader in this document
        /// parses it first as an int and then as a truncated double.
        /// </summary>
        private string _width;
        public string Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        private string _padChar;
        public string PadChar
        {
            get => _padChar;
            set => SetProperty(ref _padChar, value);
        }

        private string _alignment = "LEFT";
        public string Alignment
        {
            get => _alignment;
            set => SetProperty(ref _alignment, value);
        }
    }
}
