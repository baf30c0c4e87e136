/*
 * Backs the editor for an item numbering structure: an ordered list of component rows (component,
 * width, pad character, alignment, custom text) that MasterService stores under a structure name.
 * One flag, UsedForBatchAutoNum, switches the class between serial and batch structures. It
 * selects the number-to-name mapping for components, the row count (9 or 12), the service calls,
 * the validation rules and the title. SetData is the entry point: it sets the mode, fills the name
 * list and loads the selected structure into the rows, and loadDataFromObject also snapshots the
 * loaded component codes, which save compares against to decide whether to raise the renumber
 * prompt. Add, rename and delete go through MasterService and PopupService, whose result callbacks
 * drive the delete and post-save steps.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Item Serial Number Structure configuration
    /// </summary>
    public class ItemSNStructViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Set from outside to mark the editor as hosted in a popup; save then closes it through
        /// RequestClose, but only after any change dialog has been answered.
        /// </summary>
        private bool _isPopupMode;
        /// <summary>
        /// Set true after a successful save and never reset in this class, so a caller can read it
        /// once the editor closes to learn that a save happened.
        /// </summary>
        private bool _isConfirmed;
        /// <summary>
        /// Backs IsPopupOpen, which ClosePopup sets to false.
        /// </summary>
        private bool _isPopupOpen;

        /// <summary>
        /// Stored old structure config to compare with new config
        /// </summary>
        private List<CompDetails> _oldStructureConfig;

        // Store the structure name for loading
        private string m_StructName = "";

        // Whether to use for batch auto-num (with different component mapping)
        private bool _usedForBatchAutoNum;

        /// <summary>
        /// Events
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when it is omitted; every caller here passes nameof
        /// explicitly, so the raised name is always the property's own.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Raised only by closeAndShowSaved, after a successful save in popup mode, for the host to
        /// close the editor.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised at the end of every loadDataFromObject call, including when no structure is
        /// selected or the load threw, so the view can redraw the grid from StructureItems.
        /// </summary>
        public event EventHandler StructureDataLoaded;

        #region Properties

        /// <summary>
        /// Each setter in this class raises PropertyChanged only when the value actually differs,
        /// so assigning the same value twice notifies once.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                if (_isPopupMode != value)
                {
                    _isPopupMode = value;
                    onPropertyChanged(nameof(IsPopupMode));
                }
            }
        }

        public bool IsConfirmed
        {
            get => _isConfirmed;
            set
            {
                if (_isConfirmed != value)
                {
                    _isConfirmed = value;
                    onPropertyChanged(nameof(IsConfirmed));
                }
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                if (_isPopupOpen != value)
                {
                    _isPopupOpen = value;
                    onPropertyChanged(nameof(IsPopupOpen));
                }
            }
        }
        /// <summary>
        /// Only clears the flag; closing anything is left to whatever is bound to IsPopupOpen.
        /// </summary>
        public void ClosePopup() => IsPopupOpen = false;
        /// <summary>
        /// Holds one entry, whose TitleText updateTitleForMode swaps between the serial and batch
        /// titles.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Action to open Add Structure dialog (set by window)
        /// </summary>
        public Action OpenAddStructureDialog { get; set; }

        /// <summary>
        /// Action to open Modify Structure dialog (set by window)
        /// </summary>
        public Action OpenModifyStructureDialog { get; set; }

        /// <summary>
        /// Action to refresh structure dropdown from window
        /// </summary>
        public Action RefreshStructureDropdown { get; set; }

        /// <summary>
        /// Whether this structure is for batch auto-num (uses different component mapping)
        /// </summary>
        public bool UsedForBatchAutoNum
        {
            get => _usedForBatchAutoNum;
            set
            {
                // Changing the mode through this setter refreshes the title and the component
                // option list, but the rows and loaded data stay as they were; SetData is the path
                // that also rebuilds the rows and reloads the structure.
                if (_usedForBatchAutoNum != value)
                {
                    _usedForBatchAutoNum = value;
                    onPropertyChanged(nameof(UsedForBatchAutoNum));
                    // Update title when mode changes
                    updateTitleForMode();
                    // Update component options when mode changes
                    initializeComponentOptions();
                }
            }
        }

        /// <summary>
        /// Dropdown to select numbering structure
        /// </summary>
        private string _selectedNumberingStructure;
        /// <summary>
        /// Only stores the name and loads nothing, so the methods that change it call
        /// loadDataFromObject afterwards. A blank value disables ModifyStructureCommand and
        /// DeleteStructureCommand through their can-execute checks.
        /// </summary>
        public string SelectedNumberingStructure
        {
            get => _selectedNumberingStructure;
            set
            {
                if (_selectedNumberingStructure != value)
                {
                    _selectedNumberingStructure = value;
                    onPropertyChanged(nameof(SelectedNumberingStructure));
                }
            }
        }

        /// <summary>
        /// Numbering restart frequency: 0 = None (continue forever), 1 = Daily, 2 = Monthly, 3 = Yearly
        /// </summary>
        private int _numFrequency;
        /// <summary>
        /// Read only by addStructureName, where 1 adds DAY and MONTH defaults, 2 adds MONTH, and
        /// any other value adds neither before YEAR.
        /// </summary>
        public int NumFrequency
        {
            get => _numFrequency;
            set
            {
                if (_numFrequency != value)
                {
                    _numFrequency = value;
                    onPropertyChanged(nameof(NumFrequency));
                }
            }
        }

        /// <summary>
        /// Item code for batch auto-num (to link batch structures to specific items)
        /// </summary>
        private long _itemCode;
        public long ItemCode
        {
            get => _itemCode;
            set
            {
                if (_itemCode != value)
                {
                    _itemCode = value;
                    onPropertyChanged(nameof(ItemCode));
                }
            }
        }

        /// <summary>
        /// Numbering structure options list
        /// </summary>
        public ObservableCollection<string> NumberingStructureOptions { get; set; }

        /// <summary>
        /// Structure components (9 rows)
        /// </summary>
        public ObservableCollection<StructureItemViewModel> StructureItems { get; set; }

        /// <summary>
        /// Component options for dropdown
        /// </summary>
        public ObservableCollection<string> ComponentOptions { get; set; }

        /// <summary>
        /// Converts component string to number
        /// </summary>
        public static int ComponentStr2Num(string componentStr)
        {
            // Serial mapping, matched case-sensitively; any other name, including null or a blank
            // grid cell, gives 0, which no option maps back to. Codes 4 to 6 are the date parts
            // and 7 is the component that validateComponents requires last, e.g. "AUTO_NUM" gives
            // 7.
            switch (componentStr)
            {
                case "ITEM_ALIAS": return 1;
                case "MC_ALIAS": return 2;
                case "PARTY_ALIAS": return 3;
                case "AUTO_NUM": return 7;
                case "CUSTOM": return 8;
                case "DAY": return 4;
                case "MONTH": return 5;
                case "YEAR": return 6;
                case "IGRP_ALIAS": return 9;
                default: return 0;
            }
        }

        /// <summary>
        /// Converts component number to string
        /// </summary>
        public static string ComponentNum2Str(int componentNum)
        {
            // Inverse of ComponentStr2Num for 1 to 9; any other code gives an empty string, so
            // loadDataFromObject shows an unknown stored code as a blank component cell.
            switch (componentNum)
            {
                case 1: return "ITEM_ALIAS";
                case 2: return "MC_ALIAS";
                case 3: return "PARTY_ALIAS";
                case 7: return "AUTO_NUM";
                case 8: return "CUSTOM";
                case 4: return "DAY";
                case 5: return "MONTH";
                case 6: return "YEAR";
                case 9: return "IGRP_ALIAS";
                default: return "";
            }
        }

        /// <summary>
        /// Converts component string to number for batch auto-num structures
        /// </summary>
        public static int ComponentStr2NumForBatch(string componentStr)
        {
            // The batch mapping differs from the serial one from 7 upward: CUSTOM is 7 rather than
            // 8, IGRP_ALIAS is 8 rather than 9, there is no AUTO_NUM, and 10 is unassigned. The
            // same name therefore saves under a different code in each mode, e.g. "CUSTOM" gives 8
            // for serial and 7 for batch.
            switch (componentStr)
            {
                case "ITEM_ALIAS": return 1;
                case "MC_ALIAS": return 2;
                case "PARTY_ALIAS": return 3;
                case "CUSTOM": return 7;
                case "DAY": return 4;
                case "MONTH": return 5;
                case "YEAR": return 6;
                case "IGRP_ALIAS": return 8;
                case "PGRP_ALIAS": return 9;
                case "QTY_MAIN_UNIT": return 11;
                case "VCH_NUM": return 12;
                default: return 0;
            }
        }

        /// <summary>
        /// Converts component number to string for batch auto-num structures
        /// </summary>
        public static string ComponentNum2StrForBatch(int componentNum)
        {
            // Inverse of ComponentStr2NumForBatch; code 10 and anything outside 1 to 12 give an
            // empty string, which is why initializeComponentOptions skips 10.
            switch (componentNum)
            {
                case 1: return "ITEM_ALIAS";
                case 2: return "MC_ALIAS";
                case 3: return "PARTY_ALIAS";
                case 7: return "CUSTOM";
                case 4: return "DAY";
                case 5: return "MONTH";
                case 6: return "YEAR";
                case 8: return "IGRP_ALIAS";
                case 9: return "PGRP_ALIAS";
                case 11: return "QTY_MAIN_UNIT";
                case 12: return "VCH_NUM";
                default: return "";
            }
        }

        /// <summary>
        /// Converts alignment string to number
        /// </summary>
        public static int AlignmentStr2Num(string alignStr)
        {
            // Only "RIGHT", in any letter case, gives 1; "LEFT", blank, null or any other text
            // gives 2. An unset alignment is therefore saved and validated as left, e.g. "right"
            // gives 1 and "" gives 2.
            return string.Equals(alignStr, "RIGHT", StringComparison.OrdinalIgnoreCase) ? 1 : 2;
        }

        /// <summary>
        /// Converts alignment number to string
        /// </summary>
        public static string AlignmentNum2Str(int alignNum)
        {
            // Any number other than 1, including 0 from an entry whose alignment was never set,
            // reads back as LEFT.
            return alignNum == 1 ? "RIGHT" : "LEFT";
        }

        #endregion

        #region Commands

        /// <summary>
        /// Built once in initializeCommands; each command pairs an action method below with its
        /// can-execute check.
        /// </summary>
        public ICommand SaveCommand { get; set; }
        public ICommand AddStructureCommand { get; set; }
        public ICommand ModifyStructureCommand { get; set; }
        public ICommand DeleteStructureCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs with the batch flag still false, so it builds the serial layout: 9 component
        /// options, 9 empty rows and the serial title. SetData later rebuilds these for the chosen
        /// mode. initializeDefaults runs last and turns the null selection into an empty string,
        /// which raises one change notification.
        /// </summary>
        public ItemSNStructViewModel()
        {
            initializeTopMenu();
            initializeNumberingStructureOptions();
            initializeComponentOptions();
            initializeStructureItems();
            initializeCommands();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            // One entry only; its TitleText starts as the serial title and updateTitleForMode
            // changes it in place.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Item - Serial Number Structure",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
        }

        private void initializeNumberingStructureOptions()
        {
            NumberingStructureOptions = new ObservableCollection<string>();
        }

        private void initializeComponentOptions()
        {
            // Reuses the existing collection when there is one, so bindings to ComponentOptions
            // keep working after a mode change; only the contents are replaced.
            if (ComponentOptions == null)
                ComponentOptions = new ObservableCollection<string>();
            else
                ComponentOptions.Clear();

            // Use different component names based on whether used for batch auto-num
            if (UsedForBatchAutoNum)
            {
                // Batch auto-num components (1-12, excluding 10)
                for (int i = 1; i <= 12; i++)
                {
                    // Code 10 has no batch name, so it is skipped; the batch list ends with 11
                    // names in code order, finishing IGRP_ALIAS, PGRP_ALIAS, QTY_MAIN_UNIT,
                    // VCH_NUM.
                    if (i != 10)
                    {
                        ComponentOptions.Add(ComponentNum2StrForBatch(i));
                    }
                }
            }
            else
            {
                // Regular auto-num components (1-9)
                for (int i = 1; i <= 9; i++)
                {
                    // Yields 9 names in code order 1 to 9, so DAY, MONTH and YEAR come before
                    // AUTO_NUM, CUSTOM and IGRP_ALIAS in the dropdown.
                    ComponentOptions.Add(ComponentNum2Str(i));
                }
            }
        }

        /// <summary>
        /// Updates the title based on UsedForBatchAutoNum mode
        /// </summary>
        private void updateTitleForMode()
        {
            // Guards against a missing or empty TopMenu; only the first entry is touched.
            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = UsedForBatchAutoNum
                    ? "Item - Batch Number Structure"
                    : "Item - Serial Number Structure";
            }
        }

        private void initializeStructureItems()
        {
            // Batch auto-num has 12 rows, regular auto-num has 9 rows
            int rowCount = UsedForBatchAutoNum ? 12 : 9;
            // Creates a new collection on each call and raises no change notification for
            // StructureItems, so a view must read the property again after SetData to get the rows
            // for the new mode.
            StructureItems = new ObservableCollection<StructureItemViewModel>();
            for (int i = 0; i < rowCount; i++)
            {
                StructureItems.Add(new StructureItemViewModel());
            }
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(save, canSave);
            AddStructureCommand = new RelayCommand(addStructure, canAddStructure);
            ModifyStructureCommand = new RelayCommand(modifyStructure, canModifyStructure);
            DeleteStructureCommand = new RelayCommand(deleteStructure, canDeleteStructure);
        }

        private void initializeDefaults()
        {
            // The field starts as null, so this assignment counts as a change and notifies.
            SelectedNumberingStructure = "";
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Sets currentlyEditing structure data
        /// </summary>
        public void SetData(int numFrequency, string structName, long itemCode, bool usedForBatch)
        {
            // Order matters here. The mode must be set before the option, title and row rebuilds
            // and before loadStructuresInList and loadDataFromObject, because all of them branch
            // on it. m_StructName is kept because loadStructuresInList uses it to re-select the
            // name after refilling the list.
            NumFrequency = numFrequency;
            m_StructName = structName ?? "";
            SelectedNumberingStructure = m_StructName;
            ItemCode = itemCode;
            // Assigned to the field rather than the property, so no PropertyChanged is raised for
            // UsedForBatchAutoNum and the setter's rebuild does not run on top of the explicit
            // calls below.
            _usedForBatchAutoNum = usedForBatch;
            // Initialize component options based on mode
            initializeComponentOptions();
            // Update title based on mode
            updateTitleForMode();
            // Re-initialize structure items with correct row count for mode
            initializeStructureItems();
            // Load available structure in list
            loadStructuresInList();
            // Load currently editing structure
            if (!string.IsNullOrWhiteSpace(SelectedNumberingStructure))
            {
                // Runs whenever a name is still selected. loadStructuresInList may have replaced
                // an unknown or blank name with the first listed one, and that structure is then
                // loaded instead. If the list is empty as well, the rows stay as the fresh empty
                // rows.
                loadDataFromObject();
            }
        }

        /// <summary>
        /// Loads available structures in list
        /// </summary>
        private void loadStructuresInList()
        {
            // Clears first, so a refresh after add, rename or delete shows only what the service
            // returns now. Any exception is swallowed, leaving the list empty or partly filled and
            // the selection unchanged.
            NumberingStructureOptions.Clear();
            bool structureFound = false;
            try
            {
                MasterService masterService = new MasterService();
                List<string> structList;

                if (UsedForBatchAutoNum)
                {
                    // Use batch auto-num structure loading
                    structList = masterService.getAllItemBatchAutoNumFormats();
                }
                else
                {
                    // Load all item SR auto num structure names from database
                    structList = masterService.getAllItemSrAutoNumFormats();
                }

                foreach (string structName in structList)
                {
                    // The match ignores case, e.g. a stored "ABC" matches a listed "abc". The
                    // selection is then set to m_StructName's own spelling, not the listed one.
                    if (string.Equals(structName, m_StructName, StringComparison.OrdinalIgnoreCase))
                    {
                        structureFound = true;
                    }
                    NumberingStructureOptions.Add(structName);
                }
                // If selected structure was not found in list, default to first structure
                if (!structureFound && NumberingStructureOptions.Count > 0)
                {
                    // An unknown or blank stored name falls back to the first listed structure;
                    // with an empty list the selection is left as it was.
                    SelectedNumberingStructure = NumberingStructureOptions[0];
                }
                else if (structureFound)
                {
                    // Re-set selected value to ensure dropdown picks up new item after refresh
                    SelectedNumberingStructure = m_StructName;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads numbering structure data from database into grid
        /// </summary>
        public void loadDataFromObject()
        {
            // The snapshot is dropped first. If the selection is blank or the load fails,
            // hasStructureConfigChanged will treat any filled row as a change.
            _oldStructureConfig = null;
            // Rows are blanked in place rather than replaced, so the grid keeps its row objects
            // and the row count of the current mode.
            clearStructureItems();

            if (string.IsNullOrWhiteSpace(SelectedNumberingStructure))
            {
                // The event still fires on this early exit so the view redraws the now-empty rows.
                StructureDataLoaded?.Invoke(this, EventArgs.Empty);
                return;
            }

            try
            {
                MasterService masterService = new MasterService();
                ItemSrAutoNumStructDTO structDto;

                if (UsedForBatchAutoNum)
                {
                    // Load batch auto num configuration
                    structDto = masterService.loadItemBatchAutoNumConfig(SelectedNumberingStructure);
                }
                else
                {
                    // Load regular auto num configuration from database
                    structDto = masterService.loadItemSrAutoNumConfig(SelectedNumberingStructure);
                }

                // A null DTO or null entry list leaves the rows blank and the snapshot null, the
                // same as a blank selection.
                if (structDto != null && structDto.ComponentEntries != null)
                {
                    // Store old structure config for comparison
                    _oldStructureConfig = new List<CompDetails>();
                    foreach (var comp in structDto.ComponentEntries)
                    {
                        // The snapshot copies every stored entry, even ones beyond the grid's row
                        // count, while the loop below fills at most StructureItems.Count rows;
                        // only the Component values are compared later.
                        _oldStructureConfig.Add(new CompDetails
                        {
                            Component = comp.Component,
                            Width = comp.Width,
                            PadChar = comp.PadChar,
                            PadAling = comp.PadAling,
                            CustomVal = comp.CustomVal
                        });
                    }

                    // Entries fill rows in stored order, so row position is component order. Codes
                    // go through the mode's own table, e.g. code 7 shows as AUTO_NUM in serial
                    // mode and CUSTOM in batch mode. The integer width becomes text for the grid,
                    // and alignment 1 shows as RIGHT, anything else as LEFT.
                    for (int i = 0; i < structDto.ComponentEntries.Count && i < StructureItems.Count; i++)
                    {
                        var comp = structDto.ComponentEntries[i];
                        // Convert component number to string based on mode
                        string compStr = UsedForBatchAutoNum
                            ? ComponentNum2StrForBatch(comp.Component)
                            : ComponentNum2Str(comp.Component);
                        StructureItems[i].Component = compStr;
                        // Convert width from int
                        StructureItems[i].Width = comp.Width.ToString();
                        // A null pad character or custom text becomes an empty string, so these
                        // cells never hold null after a load.
                        StructureItems[i].PadChar = comp.PadChar ?? "";
                        StructureItems[i].Alignment = AlignmentNum2Str(comp.PadAling);
                        StructureItems[i].CustomString = comp.CustomVal ?? "";
                    }
                }
            }
            catch (Exception)
            {
            }
            // Raise event to notify view that data has been loaded
            StructureDataLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears all structure items in grid
        /// </summary>
        private void clearStructureItems()
        {
            // Sets every field to an empty string rather than null; save and validateComponents
            // treat such rows as blank because their Component is blank.
            foreach (var item in StructureItems)
            {
                item.Component = "";
                item.Width = "";
                item.PadChar = "";
                item.Alignment = "";
                item.CustomString = "";
            }
        }

        /// <summary>
        /// Gets the structure name
        /// </summary>
        public string GetSelectedStructureName()
        {
            // Returns an empty string instead of null if the selection has been set to null.
            return SelectedNumberingStructure ?? "";
        }

        /// <summary>
        /// Gets the number frequency/restart
        /// </summary>
        public int GetNumFrequency()
        {
            return NumFrequency;
        }

        #endregion

        #region Grid Update Methods

        /// <summary>
        /// Updates structure item from grid change
        /// </summary>
        public StructureItemViewModel updateStructureFromGrid(int row, int col, string value)
        {
            // Column numbers are the grid's: 1 component, 2 width, 3 pad character, 4 alignment.
            // Any other column changes nothing but still returns the row, and an out-of-range row
            // returns null. Values are stored as given and are only checked when save runs
            // validateComponents.
            if (row < 0 || row >= StructureItems.Count)
                return null;

            var item = StructureItems[row];
            switch (col)
            {
                case 1: // Component
                    item.Component = value;
                    break;
                case 2: // Width
                    item.Width = value;
                    break;
                case 3: // Pad Char
                    item.PadChar = value;
                    break;
                case 4: // Padding
                    item.Alignment = value;
                    break;
            }
            return item;
        }
        /// <summary>
        /// Sets custom string value for a row
        /// </summary>
        public void setCustomString(int row, string customString)
        {
            // Custom text is set through this separate method; an out-of-range row is ignored
            // without a message.
            if (row < 0 || row >= StructureItems.Count)
                return;
            StructureItems[row].CustomString = customString;
        }
        #endregion

        #region Command Methods

        private void save(object obj)
        {
            // A validation failure has already shown its own warning, so save just stops and
            // nothing is written.
            if (!validateForm())
                return;

            try
            {
                // Prepare structure DTO
                ItemSrAutoNumStructDTO structDto = new ItemSrAutoNumStructDTO
                {
                    StructureName = SelectedNumberingStructure,
                    ComponentEntries = new List<CompDetails>()
                };

                // Add all components
                foreach (var item in StructureItems)
                {
                    // Rows with a blank component are skipped. validateComponents has already
                    // rejected a blank row followed by a filled one within the mode's row count.
                    if (!string.IsNullOrWhiteSpace(item.Component))
                    {
                        // Convert component name to number based on mode
                        int compNum = UsedForBatchAutoNum
                            ? ComponentStr2NumForBatch(item.Component)
                            : ComponentStr2Num(item.Component);
                        int width = 0;
                        // TryParse leaves width at 0 for unparsable text; validation has already
                        // required a positive integer for every filled row.
                        int.TryParse(item.Width, out width);
                        // A blank alignment becomes 2 (LEFT). In serial mode validation rejects
                        // that for AUTO_NUM, but other components are saved left aligned when left
                        // blank.
                        int alignNum = AlignmentStr2Num(item.Alignment);

                        structDto.ComponentEntries.Add(new CompDetails
                        {
                            Component = compNum,
                            Width = width,
                            PadChar = item.PadChar ?? "",
                            PadAling = alignNum,
                            CustomVal = item.CustomString ?? ""
                        });
                    }
                }
                // Save to database
                MasterService masterService = new MasterService();
                string errStr = "";
                bool success;
                // The service reports failure through errStr, which is shown to the user; a thrown
                // exception lands in the catch below and shows its message instead.
                if (UsedForBatchAutoNum)
                {
                    success = masterService.saveItemBatchAutoNumConfig(structDto, ref errStr);
                }
                else
                {
                    success = masterService.saveItemSrAutoNumConfig(structDto, ref errStr);
                }
                if (!success)
                {
                    PopupService.Instance.ShowError("Error", $"Error saving structure: {errStr}");
                }
                else
                {
                    // Set before the change check, so it stays true even if the user declines
                    // renumbering or the renumber fails.
                    IsConfirmed = true;

                    // Check if structure config changed
                    if (IsPopupMode)
                    {
                        // In popup mode closeAndShowSaved is passed as the continuation, so the
                        // editor closes and the success message appears only after any change
                        // dialog is dismissed; if nothing changed it runs at once.
                        if (UsedForBatchAutoNum)
                        {
                            checkStructureConfigForBatch(onComplete: closeAndShowSaved);
                        }
                        else
                        {
                            checkStructureConfig(onComplete: closeAndShowSaved);
                        }
                    }
                    else
                    {
                        // Outside popup mode the success message is shown straight after the check
                        // call, without waiting for the user's answer to any renumber question
                        // that call opened.
                        if (UsedForBatchAutoNum)
                        {
                            checkStructureConfigForBatch();
                        }
                        else
                        {
                            checkStructureConfig();
                        }
                        PopupService.Instance.ShowSuccess("Saved!", UsedForBatchAutoNum ? "Batch Number Structure saved successfully!" : "Auto Numbering Structure Saved Successfully.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from building the DTO, from the save call and from the change
                // checks; IsConfirmed may already be true if the save itself succeeded.
                PopupService.Instance.ShowError("Error", $"Error saving structure: {ex.Message}");
            }
        }

        private bool canSave(object obj)
        {
            // Always true, so Save is never disabled; all checks happen inside save.
            return true;
        }

        /// <summary>
        /// Checks if structure config changed and asks user to renumber
        /// </summary>
        private void checkStructureConfig(Action onComplete = null)
        {
            // Serial mode only. When the component codes differ from the snapshot, the user is
            // asked whether to renumber, and result 1 is the primary Yes button. onComplete runs
            // after the answer whichever button is chosen, and runs immediately when nothing
            // changed.
            if (hasStructureConfigChanged())
            {
                // Ask user if they want to renumber
                PopupService.Instance.ShowMessageWithResult(
                    MessageBoxType.Information,
                    "Renumber All Item - Serial Numbers",
                    "Automatic Numbering Structure configuration has been changed. Do you want to renumber all the Items Serial Numbers?",
                    primaryButtonText: "Yes",
                    secondaryButtonText: "No",
                    onResult: (result) =>
                    {
                        if (result == 1) // Yes
                        {
                            // Execute renumber
                            executeRenumberSerialNumbers();
                        }

                        // Runs after any renumber attempt has returned, because
                        // executeRenumberSerialNumbers calls the service directly and shows its
                        // own result popup.
                        onComplete?.Invoke();
                    });
            }
            else
            {
                onComplete?.Invoke();

            }
        }
        /// <summary>
        /// Checks if structure config changed and informs user that old batches are not renumbered
        /// </summary>
        private void checkStructureConfigForBatch(Action onComplete = null)
        {
            // Batch mode only informs the user that old batch numbers stay as they are; there is
            // no renumber call, and onComplete runs from the info popup's close callback.
            if (hasStructureConfigChanged())
            {
                // Inform user
                PopupService.Instance.ShowInfo(
                    "Renumber All Item - Batch Numbers",
                    "Automatic Numbering Structure configuration has been changed. But renumbering will not be done for old batches.",
                    onClose: () =>
                    {
                        onComplete?.Invoke();
                    });
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Checks if structure config changed by comparing component lists
        /// </summary>
        private bool hasStructureConfigChanged()
        {
            // Build current config
            List<CompDetails> newConfig = new List<CompDetails>();
            // Only component codes are collected, in row order. Width, pad character, alignment
            // and custom text are not compared, so changing e.g. a YEAR width from 2 to 4 does not
            // count as a change.
            foreach (var item in StructureItems)
            {
                if (!string.IsNullOrWhiteSpace(item.Component))
                {
                    // Convert component name to number based on mode
                    int compNum = UsedForBatchAutoNum
                        ? ComponentStr2NumForBatch(item.Component)
                        : ComponentStr2Num(item.Component);
                    newConfig.Add(new CompDetails { Component = compNum });
                }
            }

            // Compare with old config
            if (_oldStructureConfig == null)
            {
                // With no snapshot, as after a blank selection or failed load, any filled row
                // counts as a change; an all-blank grid does not.
                return newConfig.Count > 0;
            }

            // A reorder with the same count is caught by the position check below, e.g. old
            // [4,5,6,7] and new [5,4,6,7] differ at index 0.
            if (_oldStructureConfig.Count != newConfig.Count)
            {
                return true;
            }

            // Compare each component
            for (int i = 0; i < _oldStructureConfig.Count; i++)
            {
                if (_oldStructureConfig[i].Component != newConfig[i].Component)
                {
                    return true;
                }
            }

            // Reached only when the counts match and every position holds the same code. The
            // snapshot is replaced only by loadDataFromObject, so a second save in the same
            // session compares against the structure as it was last loaded.
            return false;
        }

        /// <summary>
        /// Executes renumber serial numbers for all items with this structure
        /// </summary>
        private void executeRenumberSerialNumbers()
        {
            try
            {
                MasterService masterService = new MasterService();
                string errStr = "";
                // Passes the selected structure name and 0 to the service; success and failure
                // each get their own popup, and a thrown exception gets a third.
                if (masterService.renumberAllItemSerialNumbers(SelectedNumberingStructure, 0, ref errStr))
                {
                    PopupService.Instance.ShowSuccess("Renumber Complete", "Serial numbers have been renumbered successfully.");
                }
                else
                {
                    PopupService.Instance.ShowError("Renumber Failed", $"Failed to renumber serial numbers: {errStr}");
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error renumbering serial numbers: {ex.Message}");
            }
        }

        /// <summary>
        /// Does nothing when OpenAddStructureDialog has not been assigned.
        /// </summary>
        private void addStructure(object obj)
        {
            // Invoke action to open Add Structure dialog in window
            OpenAddStructureDialog?.Invoke();
        }

        private bool canAddStructure(object obj)
        {
            return true;
        }

        /// <summary>
        /// Does nothing when OpenModifyStructureDialog has not been assigned.
        /// </summary>
        private void modifyStructure(object obj)
        {
            // Invoke action to open Modify Structure dialog in window
            OpenModifyStructureDialog?.Invoke();
        }

        private bool canModifyStructure(object obj)
        {
            // Disabled while no structure is selected, the same rule modifyStructureName enforces
            // with a warning.
            return !string.IsNullOrWhiteSpace(SelectedNumberingStructure);
        }

        /// <summary>
        /// Saves a new structure name with default components and refreshes view
        /// </summary>
        public bool addStructureName(string structureName)
        {
            // Returns false without a message for a blank name, whereas the existence check below
            // shows a warning.
            if (string.IsNullOrWhiteSpace(structureName))
                return false;

            // Check if structure already exists
            MasterService masterService = new MasterService();
            bool exists;
            if (UsedForBatchAutoNum)
            {
                exists = masterService.isItemBatchAutoNumStructureExists(structureName);
            }
            else
            {
                exists = masterService.isItemSrAutoNumStructureExists(structureName);
            }
            if (exists)
            {
                PopupService.Instance.ShowWarning("Can't Create!", "Structure already exists.");
                return false;
            }

            // Create new structure with default components based on numbering frequency
            ItemSrAutoNumStructDTO structDto = new ItemSrAutoNumStructDTO
            {
                StructureName = structureName,
                ComponentEntries = new List<CompDetails>()
            };

            // Based on NumFrequency, add appropriate default components
            if (UsedForBatchAutoNum)
            {
                // Batch auto-num structure
                if (NumFrequency == 1)
                {
                    // Daily - add day + month
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 4,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                    // Batch defaults use the same codes as serial for the date parts (4 DAY, 5
                    // MONTH, 6 YEAR), each with width 2, pad "0" and alignment 1 (RIGHT).
                    // Frequency 1 gives DAY, MONTH, YEAR; frequency 2 gives MONTH, YEAR; any other
                    // value gives YEAR alone, for total widths of 6, 4 and 2.
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 5,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                }
                else if (NumFrequency == 2)
                {
                    // Monthly - add month only
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 5,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                }
                // Add year for all frequencies (yearly component)
                structDto.ComponentEntries.Add(new CompDetails
                {
                    Component = 6,
                    Width = 2,
                    PadChar = "0",
                    PadAling = 1
                });

                // Save new structure
                string errStr = "";
                // After saving, the list is reloaded and then the new name is selected explicitly,
                // because m_StructName still holds the previous name and loadStructuresInList may
                // have selected another entry. loadDataFromObject then fills the rows and makes
                // these defaults the snapshot.
                if (masterService.saveItemBatchAutoNumConfig(structDto, ref errStr))
                {
                    // Refresh structure dropdown
                    loadStructuresInList();

                    // Select the newly created structure
                    SelectedNumberingStructure = structureName;

                    // Load the new structure's data
                    loadDataFromObject();


                    return true;
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Error creating structure: {errStr}");
                    return false;
                }
            }
            else
            {
                // Serial defaults add the same date components as the batch branch, then AUTO_NUM
                // (7) with width 9, which passes validateComponents' rules that it is last and at
                // most 9 wide. For example, frequency 1 gives DAY, MONTH, YEAR, AUTO_NUM with a
                // total width of 2+2+2+9 = 15, under the 40 limit.
                if (NumFrequency == 1)
                {
                    // Daily - add day + month
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 4,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 5,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                }
                else if (NumFrequency == 2)
                {
                    // Monthly - add month only
                    structDto.ComponentEntries.Add(new CompDetails
                    {
                        Component = 5,
                        Width = 2,
                        PadChar = "0",
                        PadAling = 1
                    });
                }
                // Add year for all frequencies (yearly component)
                structDto.ComponentEntries.Add(new CompDetails
                {
                    Component = 6,
                    Width = 2,
                    PadChar = "0",
                    PadAling = 1
                });
                // Add auto number (mandatory - must be last component)
                structDto.ComponentEntries.Add(new CompDetails
                {
                    Component = 7,
                    Width = 9,
                    PadChar = "0",
                    PadAling = 1
                });

                // Save new structure
                string errStr = "";
                // Same refresh sequence as the batch branch: reload the list, select the new name,
                // load its rows.
                if (masterService.saveItemSrAutoNumConfig(structDto, ref errStr))
                {
                    // Refresh structure dropdown
                    loadStructuresInList();

                    // Select the newly created structure
                    SelectedNumberingStructure = structureName;

                    // Load the new structure's data
                    loadDataFromObject();


                    return true;
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Error creating structure: {errStr}");
                    return false;
                }
            }

        }

        /// <summary>
        /// Modifies structure name with validation and refreshes view
        /// </summary>
        public bool modifyStructureName(string newStructureName)
        {
            // A blank new name returns false silently, while a missing selection or a missing old
            // structure each show a warning.
            if (string.IsNullOrWhiteSpace(newStructureName))
                return false;
            string oldStructName = SelectedNumberingStructure;
            if (string.IsNullOrWhiteSpace(oldStructName))
            {
                PopupService.Instance.ShowWarning("Modify Structure", "No structure selected to modify.");
                return false;
            }

            // Check if old structure exists
            MasterService masterService = new MasterService();
            bool oldExists;
            if (UsedForBatchAutoNum)
            {
                oldExists = masterService.isItemBatchAutoNumStructureExists(oldStructName);
            }
            else
            {
                oldExists = masterService.isItemSrAutoNumStructureExists(oldStructName);
            }
            if (!oldExists)
            {
                PopupService.Instance.ShowWarning("Can't Modify!", "Structure does not exist.");
                return false;
            }

            // Check if new structure already exists (if different name)
            if (!string.Equals(oldStructName, newStructureName, StringComparison.OrdinalIgnoreCase))
            {
                // Only a different name, ignoring letter case, goes through these checks and the
                // rename. Renaming "abc" to "ABC" skips all of it and returns true without
                // updating anything.
                bool newExists;
                if (UsedForBatchAutoNum)
                {
                    newExists = masterService.isItemBatchAutoNumStructureExists(newStructureName);
                }
                else
                {
                    newExists = masterService.isItemSrAutoNumStructureExists(newStructureName);
                }
                if (newExists)
                {
                    PopupService.Instance.ShowWarning("Can't Modify!", "Structure already exists.");
                    return false;
                }

                // Check if structure is used in Item Master
                bool usedInItemMaster;
                // Renaming is refused while the service reports the old name as used in the item
                // master.
                if (UsedForBatchAutoNum)
                {
                    usedInItemMaster = masterService.isStructureExistInItemMasterForBatch(oldStructName);
                }
                else
                {
                    usedInItemMaster = masterService.isStructureExistInItemMaster(oldStructName);
                }
                if (usedInItemMaster)
                {
                    PopupService.Instance.ShowWarning("Can't Modify!", "Structure name cannot be modified. It is being used in Item Master.");
                    return false;
                }

                // The service result picks the branch. On success the list is reloaded and the new
                // name is selected and loaded, the same sequence as addStructureName.
                if (UsedForBatchAutoNum
                        ? masterService.updateItemBatchAutoNumStructure(oldStructName, newStructureName)
                        : masterService.updateItemSrAutoNumStructure(oldStructName, newStructureName))
                {
                    // Refresh structure dropdown
                    loadStructuresInList();

                    // Select the modified structure
                    SelectedNumberingStructure = newStructureName;

                    // Load the modified structure's data
                    loadDataFromObject();


                    return true;
                }
                else
                {
                    PopupService.Instance.ShowError("Error", "Failed to modify structure.");
                    return false;
                }
            }

            // Reached only when the new name equals the old one apart from letter case.
            return true;
        }

        private void deleteStructure(object obj)
        {
            // Repeats the can-execute rule, this time with a visible warning.
            if (string.IsNullOrWhiteSpace(SelectedNumberingStructure))
            {
                PopupService.Instance.ShowWarning("Delete Structure", "Please select a structure to delete.");
                return;
            }

            MasterService masterService = new MasterService();

            // Check if structure is used in Item Master
            bool usedInItemMaster;
            if (UsedForBatchAutoNum)
            {
                usedInItemMaster = masterService.isStructureExistInItemMasterForBatch(SelectedNumberingStructure);
            }
            else
            {
                usedInItemMaster = masterService.isStructureExistInItemMaster(SelectedNumberingStructure);

            }
            // A structure in use by items cannot be deleted; this runs before the confirmation, so
            // the user is never asked about a deletion that would be refused.
            if (usedInItemMaster)
            {
                PopupService.Instance.ShowWarning("Delete Structure", "Cannot delete structure. It is used by one or more items.");
                return;
            }

            // Confirm deletion
            string structToDelete = SelectedNumberingStructure;
            // The name is captured before the dialog, so the deletion targets the structure named
            // in the message even if the selection changes while the dialog is open. The callback
            // reuses the same MasterService instance.
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Warning,
                "Confirm Delete",
                $"Are you sure you want to delete structure '{structToDelete}'?",
                primaryButtonText: "Yes",
                secondaryButtonText: "No",
                onResult: (result) =>
                {
                    // Any result other than 1 (Yes), including No, cancels without a message.
                    if (result != 1) return; // 1 = Yes
                    executeDeleteStructure(masterService, structToDelete);

                });
        }

        private void executeDeleteStructure(MasterService masterService, string structToDelete)
        {
            try
            {
                bool deleted;
                if (UsedForBatchAutoNum)
                {
                    deleted = masterService.deleteItemBatchAutoNumConfig(structToDelete);
                }
                else
                {
                    deleted = masterService.deleteItemSrAutoNumConfig(structToDelete);
                }
                // A false return shows a generic failure message; only a thrown exception carries
                // details.
                if (deleted)
                {
                    // Clear the selected structure
                    m_StructName = "";
                    // Both the stored and the selected names are cleared, so loadStructuresInList
                    // finds no match and selects the first remaining structure, if any.
                    // loadDataFromObject then loads that structure, or blanks the rows when none
                    // is left.
                    SelectedNumberingStructure = "";

                    // Refresh structure dropdown
                    loadStructuresInList();

                    // Clear structure items
                    loadDataFromObject();

                    // Notify window to refresh
                    RefreshStructureDropdown?.Invoke();

                    PopupService.Instance.ShowSuccess("Delete Structure",
                        $"Structure '{structToDelete}' deleted successfully.");
                }
                else
                {
                    PopupService.Instance.ShowError("Delete Structure", "Failed to delete structure.");
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error deleting structure: {ex.Message}");
            }
        }

        private bool canDeleteStructure(object obj)
        {
            return !string.IsNullOrWhiteSpace(SelectedNumberingStructure);
        }

        #endregion

        #region Validation Methods

        private bool validateForm()
        {
            // Shows only the first broken rule, because validateComponents returns at the first
            // failure.
            string errStr = "";
            if (!validateComponents(ref errStr))
            {
                PopupService.Instance.ShowWarning("Validation Error", errStr);
                return false;
            }
            return true;
        }

        private bool validateComponents(ref string errStr)
        {
            // Rules are checked row by row and the first failure wins. Filled rows must be
            // contiguous from the top, every filled width must be a positive integer, codes must
            // not repeat, and custom rows need text. Serial mode also needs a right-aligned
            // AUTO_NUM, at most 9 wide, as the last row. Total width is capped at 25 for batch and
            // 40 for serial.
            if (string.IsNullOrWhiteSpace(SelectedNumberingStructure))
            {
                errStr = "Structure Name cannot be blank.";
                return false;
            }

            // Validate components
            HashSet<int> usedComponents = new HashSet<int>();
            int totalWidth = 0;
            bool autoNumFound = false;
            int autoNumRow = -1;
            // Ends as the index of the last non-blank row, which the serial rule compares with
            // autoNumRow.
            int lastFilledRow = -1;
            int firstEmptyRow = -1;

            // Batch auto-num has 12 rows, regular auto-num has 9 rows
            int maxRows = UsedForBatchAutoNum ? 12 : 9;
            // Rows past the mode's count are not validated, even if StructureItems holds more rows
            // than the mode expects.
            for (int i = 0; i < StructureItems.Count && i < maxRows; i++)
            {
                var item = StructureItems[i];

                if (string.IsNullOrWhiteSpace(item.Component))
                {
                    if (firstEmptyRow == -1)
                        firstEmptyRow = i;
                    continue;
                }

                // Check if blank row appears before filled row
                if (firstEmptyRow != -1 && firstEmptyRow < i)
                {
                    // Only the first blank row is remembered, and any later filled row fails. For
                    // example, rows 1 and 2 filled, row 3 blank and row 4 filled gives "Row No. -
                    // 3 is blank." (rows numbered from 1).
                    errStr = $"Row No. - {firstEmptyRow + 1} is blank.";
                    return false;
                }

                lastFilledRow = i;

                // Convert component name to number based on mode
                int compNum = UsedForBatchAutoNum
                    ? ComponentStr2NumForBatch(item.Component)
                    : ComponentStr2Num(item.Component);
                int alignNum = AlignmentStr2Num(item.Alignment);

                // Check width
                int width;
                // Blank, non-numeric, zero and negative widths are all rejected here, so
                // validateComponentWidth never sees a blank width from this path.
                if (!int.TryParse(item.Width, out width) || width <= 0)
                {
                    errStr = $"Component width cannot be zero or invalid. (Row No. {i + 1})";
                    return false;
                }
                // totalWidth sums the widths of the rows checked so far; the limit test happens
                // after the loop.
                totalWidth += width;

                // Check auto number availability (only for regular auto-num, not batch)
                if (!UsedForBatchAutoNum && compNum == 7)
                {
                    // AUTO_NUM is recognised as code 7 only in serial mode; in batch mode 7 is
                    // CUSTOM and falls under the custom-text rule below.
                    autoNumFound = true;
                    autoNumRow = i;

                    // Auto No cannot be Left Aligned
                    if (alignNum == 2) // LEFT
                    {
                        // A blank alignment converts to 2, so AUTO_NUM must be set to RIGHT
                        // explicitly.
                        errStr = "Auto Number cannot be left aligned.";
                        return false;
                    }

                    // Max width is 9 for auto number
                    int autoWidth;
                    // The same 9-digit limit is checked again by name in validateComponentWidth.
                    if (int.TryParse(item.Width, out autoWidth) && autoWidth > 9)
                    {
                        errStr = "Auto Number Width cannot be more than 9 digits.";
                        return false;
                    }
                }

                // Check custom component
                int customCompNum = UsedForBatchAutoNum ? 7 : 8;
                // The custom code differs by mode (8 serial, 7 batch), following the two mapping
                // tables.
                if (compNum == customCompNum && string.IsNullOrWhiteSpace(item.CustomString))
                {
                    errStr = $"Custom Component value cannot be blank. (Row No. {i + 1})";
                    return false;
                }

                // Check duplicate
                if (usedComponents.Contains(compNum))
                {
                    // Duplicates are found by code, so two component names that both map to 0,
                    // such as unrecognised text, also count as duplicates of each other.
                    errStr = $"Duplicate Component entry is not allowed. (Component: {item.Component})";
                    return false;
                }
                usedComponents.Add(compNum);

                // Validate component-specific width limits
                if (!validateComponentWidth(item, ref errStr))
                    return false;
            }

            // Check if auto number is the last component (only for regular auto-num, not batch)
            if (!UsedForBatchAutoNum && !autoNumFound)
            {
                // Checked after the loop, since AUTO_NUM may appear in any row.
                errStr = "Invalid Structure. Missing Auto Number component.";
                return false;
            }

            if (!UsedForBatchAutoNum && autoNumRow != lastFilledRow)
            {
                // With contiguous rows this puts AUTO_NUM in the last filled row. For example,
                // DAY, AUTO_NUM, YEAR fails because autoNumRow is 1 and lastFilledRow is 2.
                errStr = "Auto No. component must be last component of structure.";
                return false;
            }

            // Check total width
            if (UsedForBatchAutoNum)
            {
                // A total equal to the limit passes, e.g. a batch total of exactly 25 or a serial
                // total of exactly 40 is accepted.
                if (totalWidth > 25)
                {
                    errStr = "Structure width cannot be more than 25 characters.";
                    return false;
                }
            }
            else if (totalWidth > 40)
            {
                errStr = "Structure width cannot be more than 40 characters.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Per-component maximums by name: DAY and MONTH 2, YEAR 4, AUTO_NUM 9; other components
        /// have only the caller's positive-width rule. When called from validateComponents, the
        /// blank and unparsable checks here repeat earlier ones.
        /// </summary>
        private bool validateComponentWidth(StructureItemViewModel item, ref string errStr)
        {
            // Component-specific width validation
            if (string.IsNullOrWhiteSpace(item.Width))
                return true;

            int width;
            if (!int.TryParse(item.Width, out width))
            {
                errStr = $"Invalid width value for component '{item.Component}'.";
                return false;
            }

            // Matched by component name, not code, so the limits apply in both modes. Batch
            // options have no AUTO_NUM, so that case fires only in serial mode.
            switch (item.Component)
            {
                case "DAY":
                    if (width > 2)
                    {
                        errStr = "Width for DAY cannot exceed 2.";
                        return false;
                    }
                    break;
                case "MONTH":
                    if (width > 2)
                    {
                        errStr = "Width for MONTH cannot exceed 2.";
                        return false;
                    }
                    break;
                case "YEAR":
                    if (width > 4)
                    {
                        errStr = "Width for YEAR cannot exceed 4.";
                        return false;
                    }
                    break;
                case "AUTO_NUM":
                    if (width > 9)
                    {
                        errStr = "Auto Number Width cannot be more than 9 digits.";
                        return false;
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Calculates total width from all components
        /// </summary>
        public int CalculateTotalWidth()
        {
            // Sums every parsable width, including rows whose component is blank and rows beyond
            // the mode's row count, so it can differ from the total validateComponents checks. For
            // example, widths "2", "2", "x", "9" give 13.
            int total = 0;
            foreach (var item in StructureItems)
            {
                int width;
                if (!string.IsNullOrWhiteSpace(item.Width) && int.TryParse(item.Width, out width))
                {
                    total += width;
                }
            }
            return total;
        }

        #endregion

        #region Validation - Data Annotation

        /// <summary>
        /// No per-property errors are reported, and the indexer below returns null for every
        /// column; all validation happens when save runs validateComponents.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }
        #endregion
        private void closeAndShowSaved()
        {
            // Raises RequestClose first, then shows the same success text that save shows outside
            // popup mode.
            RequestClose?.Invoke(this, EventArgs.Empty);
            PopupService.Instance.ShowSuccess("Saved!", UsedForBatchAutoNum ? "Batch Number Structure saved successfully!" : "Auto Numbering Structure Saved Successfully.");
        }
    }
}
