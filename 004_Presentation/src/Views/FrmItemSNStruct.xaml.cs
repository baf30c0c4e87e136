using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.ViewModels;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Data;
using Presentation.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// FrmItemSNStruct.xaml の相互作用ロジック
    /// </summary>
    public partial class FrmItemSNStruct : Page
    {
        // ===== ViewModel =====
        
        private ItemSNStructViewModel vm;
        
        // ===== Flags =====
        private bool _isResettingSelection = false;  // Flag to prevent selection changed re-entry
        private bool _pickByEnter;                   // Set while Enter in the box picks the row it took
        /// <summary>
        /// While true, grdStructure_MyGridTextChanged returns at once, so cells written by
        /// fillGridFromStructureItems are not copied back into the ViewModel.
        /// </summary>
        private bool _isFillingGrid = false;         // Prevent re-entrant grid updates when DB rows are loaded/filled

        public FrmItemSNStruct()
        {
            InitializeComponent();
            // The popup card and its list are attached separately because Popup content is outside
            // the page's visual tree.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupNumberingStructureCard);
            ThemeManager.Attach(LstNumberingStructure);
            
            // Initialize ViewModel
            vm = new ItemSNStructViewModel();
            
            // Setup dialog coordination callbacks
            vm.OpenAddStructureDialog = () => openAddStructureDialog();
            vm.OpenModifyStructureDialog = () => openModifyStructureDialog();
            vm.RefreshStructureDropdown = () => refreshStructureDropdown();
            // Subscribed once here; SetData and the list selection handler remove and restore this
            // handler around their own fills.
            vm.StructureDataLoaded += onStructureDataLoaded;
            
            // Set after the callbacks are wired, so the SaveCommand binding and the IsPopupOpen
            // overlay trigger resolve against a fully wired ViewModel.
            DataContext = vm;
            
            // Initialize UI controls
            initializeControls();
            
            // Setup BusyGrid
            setupStructureGrid();

            PreviewKeyDown += (s, ev) =>
            {
                // Keys are handled only with no modifiers. While an embedded popup is open, F2 and
                // F8 are left unhandled so HandleF2 can route them to the popup.
                if (ev.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (!vm.IsPopupOpen)
                    {
                        // A null command makes the comparison false, so nothing runs.
                        if (vm.SaveCommand?.CanExecute(null) == true)
                            vm.SaveCommand.Execute(null);
                        // Marked handled even when the command cannot run, so F2 does not reach
                        // other handlers on this page.
                        ev.Handled = true;
                    }
                }
                else if (ev.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (!vm.IsPopupOpen)
                    {
                        if (vm.DeleteStructureCommand?.CanExecute(null) == true)
                            vm.DeleteStructureCommand.Execute(null);
                        ev.Handled = true;
                    }
                }
            };
        }

        public ItemSNStructViewModel ViewModel => vm;

        // ===== Public API for WindowPage to set data and refresh UI =====
        
        /// <summary>
        /// WindowPage から渡されたデータで ViewModel 状態を更新し、UI を更新する
        /// </summary>
        public void SetData(int numFrequency, string structName, long itemCode, bool usedForBatch)
        {
            // Temporarily unsubscribe to prevent SelectedNumberingStructure setter from triggering
            // StructureDataLoaded → fillGridFromStructureItems → grid MyGridTextChanged → duplicate entries
            vm.StructureDataLoaded -= onStructureDataLoaded;
            // The finally block always restores the single subscription made in the constructor,
            // even if vm.SetData throws; removing and adding once keeps exactly one handler
            // attached.
            try
            {
                vm.SetData(numFrequency, structName, itemCode, usedForBatch);
                
                Title = usedForBatch ? "Item - Batch Number Structure" : "Item - Serial Number Structure";
                
                // Runs after vm.SetData because the row count (12 for batch, 9 for serial) and the
                // component list both depend on the UsedForBatchAutoNum value that SetData may
                // change; filling comes last so the values land in the rebuilt rows.
                refreshGridComponentOptions();
                refreshStructureDropdown();
                
                // Fill grid cells from the structure loaded by vm.SetData()
                fillGridFromStructureItems();
            }
            finally
            {
                vm.StructureDataLoaded += onStructureDataLoaded;
            }
        }
        
        /// <summary>
        /// 構造定義リストを POPUP LISTBOX に反映する
        /// </summary>
        private void refreshStructureDropdown()
        {
            if (TxtNumberingStructure != null && LstNumberingStructure != null)
            {
                // ItemsSource is cleared first because WPF does not allow Items to be changed
                // while an ItemsSource is set.
                LstNumberingStructure.ItemsSource = null;
                LstNumberingStructure.Items.Clear();
                foreach (string item in vm.NumberingStructureOptions)
                {
                    LstNumberingStructure.Items.Add(item);
                }
                TxtNumberingStructure.UpdateListBox(LstNumberingStructure);
                TxtNumberingStructure.ResetFilterCache();
                
                // The text is replaced only when a structure is selected; an empty selection
                // leaves whatever the box already shows.
                if (!string.IsNullOrWhiteSpace(vm.SelectedNumberingStructure))
                {
                    TxtNumberingStructure.Text = vm.SelectedNumberingStructure;
                }
            }
        }
        
        /// <summary>
        /// WindowPage から呼ばれるポップアップモード設定
        /// </summary>
        public void SetPopupMode(bool isPopup)
        {
            vm.IsPopupMode = isPopup;
        }
        
        /// <summary>
        /// WindowPage が F2 で呼び出す — 埋め込みポップアップを優先処理
        /// </summary>
        /// <returns>埋め込みポップアップ処理済みなら true</returns>
        public bool HandleF2()
        {
            // Returns true only when the open popup is a FrmUserSerialNo; otherwise the caller
            // keeps its own F2 handling.
            if (vm.IsPopupOpen)
            {
                if (PopupFrame.Content is FrmUserSerialNo popup)
                {
                    popup.InvokeOk(); // triggers OnOkClicked callback
                    return true;
                }
            }
            return false;
        }
        
        public bool HandleNestedEscape()
        {
            // Mirrors HandleF2 for Escape; returning false lets the caller handle Escape itself.
            if (vm.IsPopupOpen)
            {
                if (PopupFrame.Content is FrmUserSerialNo popup)
                {
                    popup.InvokeCancel(); // triggers OnCancelled callback
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// ViewModel の IsConfirmed 状態を返す（SN/Batch 番号フレームへの変更転送判定用）
        /// </summary>
        public bool IsConfirmed => vm.IsConfirmed;
        
        /// <summary>
        /// 現在選択中の構造定義名を返す
        /// </summary>
        public string GetSelectedStructureName() => vm.GetSelectedStructureName();
        
        /// <summary>
        /// 現在の構造頻度値を返す
        /// </summary>
        public int GetNumFrequency() => vm.GetNumFrequency();
        
        // ===== UI Initialization =====
        
        /// <summary>
        /// Refresh Component dropdown options based on UsedForBatchAutoNum flag
        /// </summary>
        private void refreshGridComponentOptions()
        {
            // 12 rows in batch mode and 9 in serial mode; the same counts appear in
            // setupStructureGrid, clearGridData, fillGridFromStructureItems and
            // grdStructure_MyRowDeleted, and all of them must agree.
            int maxElmt = vm.UsedForBatchAutoNum ? 12 : 9;
            
            // Update main grid columns
            GrdStructure.FixedCols = 1; // Fix row number column (#)
            
            // This column list mirrors setupStructureGrid. Handlers address cells by index, so the
            // order Component, Width, PadChar, Alignment must be kept.
            List<GridColDef> columns = new List<GridColDef>
            {
                new GridColDef
                {
                    Name = "Component",
                    Width = 150,
                    EditorType = "QuaraNex",
                    Hint = "Select component",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar = 30,
                    MaxElmt = vm.UsedForBatchAutoNum ? 12 : 9,  // Set MaxElmt to match number of items
                    ShowListAtStartup = true,
                    FixedListItems = new List<string>(vm.ComponentOptions)
                },
                new GridColDef
                {
                    Name = "Width",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter width",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer,
                    MaxChar = 5,
                    MaxDecimal = 0
                },
                new GridColDef
                {
                    Name = "PadChar",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter pad char",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypes.Str,
                    MaxChar = 1
                },
                new GridColDef
                {
                    Name = "Alignment",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Select alignment",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar = 10,
                    MaxElmt = 3,  // LEFT, RIGHT
                    ShowListAtStartup = true,
                    FixedListItems = new List<string> { "LEFT", "RIGHT" }
                }
                
            };
            
            GrdStructure.LoadColumns(columns);
            // Rows are added after columns exist and before row numbers are written into them.
            GrdStructure.AddRows(maxElmt);
            
            // Update Row Number Header
            GrdStructure.SetColumnHeader(0, "#");
            GrdStructure.SetColumnWidth(0, 50);
            
            // Initialize row numbers (1, 2, 3, ...) using Body cells
            initializeRowNumbers(maxElmt);
            
            // Update Autocomplete Sources
            var textEditors = new List<QuaraNex> {
                new QuaraNex() { Hint = "Select component", BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List, MaxChar = 30, MaxElmt = vm.UsedForBatchAutoNum ? 12 : 9, ShowListAtStartup = true },
                new QuaraNex() { Hint = "Enter width", BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer, MaxChar = 5 },
                new QuaraNex() { Hint = "Enter pad char", BoxType = Presentation.Controls.QuaraNex.BoxTypes.Str, MaxChar = 1 },
                new QuaraNex() { Hint = "Select alignment", BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List, MaxChar = 10, MaxElmt = 3, ShowListAtStartup = true }
            };
            
            // The editor list follows the column order, one editor for each data column.
            GrdStructure.AssignEditors(textEditors);
        }
        
        /// <summary>
        /// Initialize static controls
        /// </summary>
        private void initializeControls()
        {
            LstNumberingStructure.Visibility = Visibility.Visible;
            
            // Configure QuaraNex for structure name dropdown
            TxtNumberingStructure.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List;
            TxtNumberingStructure.MaxChar = 30;
            TxtNumberingStructure.MaxElmt = 10;
            TxtNumberingStructure.ShowListAtStartup = true;
            // Enter in the box takes the row its list highlights; that structure is then picked as a row clicked in the list is.
            TxtNumberingStructure.EntryDone += (s, e) =>
            {
                if (TxtNumberingStructure.Text == vm.SelectedNumberingStructure) return;
                _pickByEnter = true;
                LstNumberingStructure.SelectedItem = null;
                LstNumberingStructure.SelectedItem = TxtNumberingStructure.Text;
                _pickByEnter = false;
            };
        }
        
        /// <summary>
        /// Setup BusyGrid with component autocomplete
        /// </summary>
        private void setupStructureGrid()
        {
            // Configure grid properties
            GrdStructure.FixedCols = 1; // Fix row number column (#)
            GrdStructure.GridHeight = 250;
            
            int maxElmt = vm.UsedForBatchAutoNum ? 12 : 9;
            
            // Define grid columns using ComponentOptions from ViewModel based on UsedForBatchAutoNum
            
            List<GridColDef> columns = new List<GridColDef>
            {
                new GridColDef
                {
                    Name = "Component",
                    Width = 150,
                    EditorType = "QuaraNex",
                    Hint = "Select component",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar = 30,
                    MaxElmt = vm.UsedForBatchAutoNum ? 12 : 9,  // Set MaxElmt to match number of items
                    ShowListAtStartup = true,
                    FixedListItems = new List<string>(vm.ComponentOptions)
                },
                new GridColDef
                {
                    Name = "Width",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter width",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer,
                    MaxChar = 5,
                    MaxDecimal = 0
                },
                new GridColDef
                {
                    Name = "PadChar",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter pad char",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypes.Str,
                    MaxChar = 1
                },
                new GridColDef
                {
                    Name = "Alignment",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Select alignment",
                    HasList = true,
                    BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List,
                    MaxChar = 10,
                    MaxElmt = 3,  // LEFT, RIGHT
                    ShowListAtStartup = true,
                    FixedListItems = new List<string> { "LEFT", "RIGHT" }
                }
                
            };
            
            // Calculate total width
            double totalWidth = 70; // Row number width
            // With the widths below, the grid width is 70 + 150 + 120 + 120 + 120 + 20 = 600.
            foreach (var col in columns)
            {
                totalWidth += col.Width;
            }
            GrdStructure.GridWidth = (int)(totalWidth + 20); // Add padding
            
            // Load columns into grid
            GrdStructure.LoadColumns(columns);
            
            // Add rows based on max elements
            GrdStructure.AddRows(maxElmt);      
             
            // Update Row Number Header
            GrdStructure.SetColumnHeader(0, "#");
            // Matches the 70 counted in totalWidth above.
            GrdStructure.SetColumnWidth(0, 70);
            
            // Initialize row numbers (1, 2, 3, ...) using Body cells
            initializeRowNumbers(maxElmt);
            
            // Create and assign text editors for all cells
            var textEditors = new List<QuaraNex> {
                new QuaraNex() { Hint = "Select component", BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List, MaxChar = 30, MaxElmt = vm.UsedForBatchAutoNum ? 12 : 9, ShowListAtStartup = true },
                new QuaraNex() { Hint = "Enter width", BoxType = Presentation.Controls.QuaraNex.BoxTypes.Integer, MaxChar = 5 },
                new QuaraNex() { Hint = "Enter pad char", BoxType = Presentation.Controls.QuaraNex.BoxTypes.Str, MaxChar = 1 },
                new QuaraNex() { Hint = "Select alignment", BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.List, MaxChar = 10, MaxElmt = 3, ShowListAtStartup = true }
            };
            
            GrdStructure.AssignEditors(textEditors);
            
            // Subscribe to grid events for validation
            GrdStructure.MyGridTextChanged += grdStructure_MyGridTextChanged;
            GrdStructure.MyColEntryDone += grdStructure_MyColEntryDone;
            GrdStructure.ValidateRow += grdStructure_ValidateRow;
            GrdStructure.ValidateCol += grdStructure_ValidateCol;
            GrdStructure.MyCanEditCol += grdStructure_MyCanEditCol;
            GrdStructure.MyRowDeleted += grdStructure_MyRowDeleted;
        }
        
        /// <summary>
        /// Initialize row numbers in Body cells (1, 2, 3, ...)
        /// </summary>
        private void initializeRowNumbers(int rowCount)
        {
            // Row numbers are 1-based text in column 0, for example row index 0 shows "1".
            for (int i = 0; i < rowCount; i++)
            {
                GrdStructure.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        // ===== Grid Event Handlers =====
        
        /// <summary>
        /// Handle grid text changes - update ViewModel
        /// Automatically handles component date setup when component changes
        /// </summary>
        private void grdStructure_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Column 0 holds row numbers; 1 is Component, 2 Width, 3 PadChar and 4 Alignment.
            int row = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;
            
            // Guard against events raised before the ViewModel is assigned.
            if (vm == null) return;
            
            // Skip event processing during bulk fill from DB
            if (_isFillingGrid) return;
            
            // Update ViewModel
            vm.updateStructureFromGrid(row, col, contents);
            
            // Column 2 is Width, so the total is updated as each width changes.
            if (col == 2)
            {
                UpdateTotalWidth();
            }
            
            // Auto-populate date components based on selection
            if (col == 1 && !string.IsNullOrWhiteSpace(contents))
            {
                // The same text maps to different codes in batch and serial mode, so the mode
                // decides which converter is used.
                int componentCode = vm.UsedForBatchAutoNum ? ItemSNStructViewModel.ComponentStr2NumForBatch(contents) : ItemSNStructViewModel.ComponentStr2Num(contents);
                
                // Skip width auto-fill for SCAN_DAY
                if (!vm.UsedForBatchAutoNum && componentCode == 7)
                {
                    // SCAN_DAY: just reset PadChar and Alignment to defaults, user provides Width
                    GrdStructure.SetGridText(row, 3, "0");
                    GrdStructure.SetGridText(row, 4, "RIGHT");
                    
                    vm.updateStructureFromGrid(row, 3, "0");
                    vm.updateStructureFromGrid(row, 4, "RIGHT");
                }
                else if (contents == "DAY")
                {
                    // DAY, MONTH and YEAR all start at width 2, padded with "0" and right aligned;
                    // YEAR can later be widened to 4 by validation rules.
                    GrdStructure.SetGridText(row, 2, "2");
                    GrdStructure.SetGridText(row, 3, "0");
                    GrdStructure.SetGridText(row, 4, "RIGHT");
                    
                    vm.updateStructureFromGrid(row, 2, "2");
                    vm.updateStructureFromGrid(row, 3, "0");
                    vm.updateStructureFromGrid(row, 4, "RIGHT");
                    // Recomputed here because the width was set in code rather than typed into
                    // column 2.
                    UpdateTotalWidth();
                }
                else if (contents == "MONTH")
                {
                    GrdStructure.SetGridText(row, 2, "2");
                    GrdStructure.SetGridText(row, 3, "0");
                    GrdStructure.SetGridText(row, 4, "RIGHT");
                    
                    vm.updateStructureFromGrid(row, 2, "2");
                    vm.updateStructureFromGrid(row, 3, "0");
                    vm.updateStructureFromGrid(row, 4, "RIGHT");
                    UpdateTotalWidth();
                }
                else if (contents == "YEAR")
                {
                    GrdStructure.SetGridText(row, 2, "2");
                    GrdStructure.SetGridText(row, 3, "0");
                    GrdStructure.SetGridText(row, 4, "RIGHT");
                    
                    vm.updateStructureFromGrid(row, 2, "2");
                    vm.updateStructureFromGrid(row, 3, "0");
                    vm.updateStructureFromGrid(row, 4, "RIGHT");
                    UpdateTotalWidth();
                }
                else if (contents == "CUSTOM")
                {
                    // The custom string is stored only on OK; cancelling leaves the row's
                    // component as CUSTOM without calling setCustomString.
                    openCustomComponentDialog(row);
                }
            }
        }
        
        private void grdStructure_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (e.p_Col == 2)
            {
                UpdateTotalWidth();
            }
        }
        
        private void grdStructure_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            int rowIndex = e.p_RowNo;
            
            // Check if width is provided
            string component = GrdStructure.GetGridText(rowIndex, 1);
            string width = GrdStructure.GetGridText(rowIndex, 2);
            
            // Validate width requirement
            if (!string.IsNullOrWhiteSpace(component) && string.IsNullOrWhiteSpace(width))
            {
                e.Cancel = true;
                PopupService.Instance.ShowWarning("Validation", "Width is required when a component is selected.");
                return;
            }

            if (!string.IsNullOrWhiteSpace(component))
            {
                // Only earlier rows are compared, so the later of two equal rows is rejected and
                // the message names the first earlier match. The comparison is ordinal, so "Day"
                // and "DAY" count as different.
                for (int i = 0; i < rowIndex; i++)
                {
                    if (string.Equals(GrdStructure.GetGridText(i, 1), component, StringComparison.Ordinal))
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", $"Duplicate Component entry is not allowed.(Row No.{i + 1} - {rowIndex + 1})");
                        return;
                    }
                }
            }
        }
        
        private void grdStructure_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            int row = e.p_RowNo;
            int col = e.p_ColNo;
            // The editor text wins because the cell may not yet hold the value being typed; an
            // empty editor falls back to the stored cell value, so clearing the editor validates
            // the old value.
            string val = GrdStructure.GetActiveEditorText();
            if (string.IsNullOrEmpty(val))
            {
                val = GrdStructure.GetGridText(row, col);
            }
            
            // Validate width range based on component date type
            if (col == 2)
            {
                string component = GrdStructure.GetGridText(row, 1);
                // A blank or non-numeric width passes this check unchanged; only parsed integers
                // are range-checked.
                if (!string.IsNullOrWhiteSpace(val) && int.TryParse(val, out int width))
                {
                    // Negative widths are rejected here as well as zero, although the message
                    // mentions only zero.
                    if (width <= 0)
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", "Component width cannot be zero.");
                        return;
                    }

                    // Limits by component text: DAY and MONTH up to 2, YEAR up to 4, AUTO_NUM up
                    // to 9; other components have no upper bound here.
                    if (component == "DAY" && width > 2)
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", "Width for DAY cannot exceed 2.");
                        return;
                    }

                    if (component == "MONTH" && width > 2)
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", "Width for MONTH cannot exceed 2.");
                        return;
                    }

                    if (component == "YEAR" && width > 4)
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", "Width for YEAR cannot exceed 4.");
                        return;
                    }

                    if (component == "AUTO_NUM" && width > 9)
                    {
                        e.Cancel = true;
                        PopupService.Instance.ShowWarning("Validation", "Auto Number Width cannot be more than 9 digits.");
                        return;
                    }
                }
            }
            else if (col == 4)
            {
                string component = GrdStructure.GetGridText(row, 1);
                // AUTO_NUM must stay right aligned; the check only runs when the Alignment cell
                // itself is validated.
                if (component == "AUTO_NUM" && val == "LEFT")
                {
                    e.Cancel = true;
                    PopupService.Instance.ShowWarning("Validation", "Auto Number cannot be left aligned.");
                    return;
                }
            }
        }

        /// <summary>
        /// MyCanEditCol event handler - control which columns can be edited
        /// Uses component ID instead of component text for locking logic
        /// </summary>
        private void grdStructure_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            int row = e.RowNo;
            int col = e.ColNo;
            
            // Get component ID from the row
            string componentText = GrdStructure.GetGridText(row, 1);
            
            // If no component selected, allow all editing
            if (string.IsNullOrWhiteSpace(componentText))
                return;
            
            int componentId = vm.UsedForBatchAutoNum ? ItemSNStructViewModel.ComponentStr2NumForBatch(componentText) : ItemSNStructViewModel.ComponentStr2Num(componentText);
            
            // Determine if component uses date logic based on mode
            // When UsedForBatchAutoNum = true: date types are Date=4, DateTime=5, Time=6
            // When UsedForBatchAutoNum = false: date types are Scan_Date=4, Scan_DateTime=5, Query_DateTime=6
            bool isDateComponent = false;
            
            // Ids 4, 5 and 6 count as date components in both modes; the two branches differ only
            // in what those ids name.
            if (vm.UsedForBatchAutoNum)
            {
                // BATCH_AUTO_NUM mode: Date=4, DateTime=5, Time=6
                isDateComponent = (componentId == 4 || 
                                   componentId == 5 || 
                                   componentId == 6);
            }
            else
            {
                // SN_AUTO_NUM mode: Scan_Date=4, Scan_DateTime=5, Query_DateTime=6
                isDateComponent = (componentId == 4 || 
                                   componentId == 5 || 
                                   componentId == 6);
            }
            
            // SCAN_DAY (component 7) is special: Width editable, PadChar and Alignment locked
            bool isScanDay = !vm.UsedForBatchAutoNum && (componentId == 7);
            
            // Lock Width for date components; lock PadChar and Alignment for date components and SCAN_DAY
            switch (col)
            {
                case 2: // Width column
                    if (isDateComponent)
                    {
                        e.Cancel = true;
                        e.strError = "Component Width cannot be changed.";
                    }
                    break;
                    
                case 3: // PadChar column
                    if (isDateComponent || isScanDay)
                    {
                        e.Cancel = true;
                        e.strError = "Component Padding Character cannot be changed.";
                    }
                    break;
                    
                case 4: // Alignment column
                    if (isDateComponent || isScanDay)
                    {
                        e.Cancel = true;
                        e.strError = "Component Alignment cannot be changed.";
                    }
                    break;
            }
        }

        /// <summary>
        /// Handle row deletion and reindexing
        /// </summary>
        private void grdStructure_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            int deletedRow = e.RowNo;
            // Must match the row count used in fillGridFromStructureItems and clearGridData, or
            // the cleared last row will not be the grid's last row.
            int totalRows = vm.UsedForBatchAutoNum ? 12 : 9;
            
            // Shift rows up to fill the gap
            for (int row = deletedRow; row < totalRows - 1; row++)
            {
                if (row < vm.StructureItems.Count && row + 1 < vm.StructureItems.Count)
                {
                    vm.StructureItems[row].Component = vm.StructureItems[row + 1].Component;
                    vm.StructureItems[row].Width = vm.StructureItems[row + 1].Width;
                    vm.StructureItems[row].PadChar = vm.StructureItems[row + 1].PadChar;
                    vm.StructureItems[row].Alignment = vm.StructureItems[row + 1].Alignment;
                    vm.StructureItems[row].CustomString = vm.StructureItems[row + 1].CustomString;
                }
            }
            
            // Clear the last row
            if (totalRows - 1 < vm.StructureItems.Count)
            {
                var lastItem = vm.StructureItems[totalRows - 1];
                lastItem.Component = "";
                lastItem.Width = "";
                lastItem.PadChar = "";
                lastItem.Alignment = "";
                lastItem.CustomString = "";
            }
            
            UpdateTotalWidth();
        }
        
        /// <summary>
        /// Update total width display
        /// </summary>
        private void UpdateTotalWidth()
        {
            int totalWidth = vm.CalculateTotalWidth();
            LblTotalWidth.Text = totalWidth.ToString();
            // Deferred to Loaded priority so column ActualWidth values are measured after layout;
            // reading them at once could return 0 or stale widths.
            Dispatcher.BeginInvoke(new Action(AlignTotalWidthLabel), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void AlignTotalWidthLabel()
        {
            var inner = FindVisualChild<DataGrid>(GrdStructure);
            // Before the inner DataGrid exists or has three columns, the label keeps its current
            // width.
            if (inner == null || inner.Columns.Count < 3)
                return;

            // The label spans the "#", Component and Width columns, so its right-aligned text ends
            // under the Width column; with the setup widths that is 70 + 150 + 120 = 340.
            double totalMatchWidth = inner.Columns[0].ActualWidth 
                                   + inner.Columns[1].ActualWidth 
                                   + inner.Columns[2].ActualWidth;
            // A sum of 0 means layout has not run yet, so the width is left alone rather than
            // collapsing the label.
            if (totalMatchWidth > 0)
                LblTotalWidth.Width = totalMatchWidth;
        }

        /// <summary>
        /// Depth-first search that returns the first match in child order, or null when none exists
        /// or parent is null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T that) return that;
                var descendant = FindVisualChild<T>(child);
                if (descendant != null) return descendant;
            }
            return null;
        }
        
        // ===== POPUP LISTBOX Events =====
        
        /// <summary>
        /// Open POPUP on focus - embedded Popup control shows LISTBOX below TextBox
        /// </summary>
        private void TxtNumberingStructure_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupNumberingStructure.IsOpen = true;
        }
        
        /// <summary>
        /// Close POPUP on lost focus - but only if focus didn't move to LISTBOX
        /// </summary>
        private void TxtNumberingStructure_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstNumberingStructure.IsKeyboardFocusWithin)
                {
                    PopupNumberingStructure.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        
        /// <summary>
        /// Handle key down events in POPUP LISTBOX textbox
        /// </summary>
        private void TxtNumberingStructure_KeyDown(object sender, KeyEventArgs e)
        {
            Key actualKey = e.Key == Key.System ? e.SystemKey : e.Key;

            // ALT+CTRL+M: Modify Structure from textbox
            if (actualKey == Key.M && Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control))
            {
                if (!vm.IsPopupOpen)
                {
                    if (vm.ModifyStructureCommand?.CanExecute(null) == true)
                        vm.ModifyStructureCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }
        
        /// <summary>
        /// Handle LISTBOX selection - update textbox and close popup
        /// </summary>
        private void LstNumberingStructure_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Prevent re-entry when resetting selection
            if (_isResettingSelection)
                return;
            // The rows the box highlights itself (its list opening, filtering as a name is typed, the arrow keys) are no
            // pick yet: a click in the list picks one, Enter in the box the one it took.
            if (!_pickByEnter && !(LstNumberingStructure.IsMouseOver && Mouse.LeftButton == MouseButtonState.Pressed))
                return;

            if (LstNumberingStructure.SelectedItem != null)
            {
                string selectedItem = LstNumberingStructure.SelectedItem.ToString();
                TxtNumberingStructure.Text = selectedItem;
                PopupNumberingStructure.IsOpen = false; // Close embedded LISTBOX
                
                // Temporarily unsubscribe to prevent re-entry from StructureDataLoaded
                vm.StructureDataLoaded -= onStructureDataLoaded;
                try
                {
                    vm.SelectedNumberingStructure = selectedItem;
                    vm.loadDataFromObject();
                    fillGridFromStructureItems();
                }
                finally
                {
                    vm.StructureDataLoaded += onStructureDataLoaded;
                }
                
                // Reset selection to null so same item can be selected again
                _isResettingSelection = true;
                LstNumberingStructure.SelectedItem = null;
                _isResettingSelection = false;
            }
        }

        /// <summary>
        /// Handle structure data loaded event - refresh grid from ViewModel
        /// Separated from selection changed to avoid conflict with dialog coordination
        /// </summary>
        private void onStructureDataLoaded(object sender, EventArgs e)
        {
            fillGridFromStructureItems();
        }

        /// <summary>
        /// Fill BusyGrid cells from ViewModel's StructureItems data
        /// Called when structure is selected or modified to update grid display
        /// </summary>
        private void fillGridFromStructureItems()
        {
            if (vm == null || vm.StructureItems == null)
                return;

            // Suppress grid events to prevent re-entrant grid updates (MyGridTextChanged → updateStructureFromGrid → ...)
            _isFillingGrid = true;
            try
            {
                // Clear existing grid data (columns 1-4, skip row number column 0)
                clearGridData();
                
                int maxRows = vm.UsedForBatchAutoNum ? 12 : 9;
                // Items beyond the row limit are not shown; for example, 12 items in serial mode
                // fill only rows 0 to 8.
                int rowsToFill = Math.Min(vm.StructureItems.Count, maxRows);

                // Fill grid with structure data - skip row number column (0)
                for (int rowIndex = 0; rowIndex < rowsToFill; rowIndex++)
                {
                    var item = vm.StructureItems[rowIndex];

                    // Column 1: Component
                    GrdStructure.SetGridText(rowIndex, 1, item.Component ?? "");

                    // Column 2: Width
                    GrdStructure.SetGridText(rowIndex, 2, item.Width ?? "");

                    // Column 3: PadChar
                    GrdStructure.SetGridText(rowIndex, 3, item.PadChar ?? "");

                    // Column 4: Alignment
                    GrdStructure.SetGridText(rowIndex, 4, item.Alignment ?? "");
                }
            }
            finally
            {
                // Reset in finally so a failing SetGridText cannot leave the flag set, which would
                // make every later edit skip the ViewModel.
                _isFillingGrid = false;
            }

            // Runs after the flag is cleared and reads the total from the ViewModel, not from the
            // grid cells.
            UpdateTotalWidth();
        }

        /// <summary>
        /// Clear all grid cell data (columns 1-4, preserve row number column 0)
        /// </summary>
        private void clearGridData()
        {
            int rowCount = vm.UsedForBatchAutoNum ? 12 : 9;
            
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                GrdStructure.SetGridText(rowIndex, 1, "");
                GrdStructure.SetGridText(rowIndex, 2, "");
                GrdStructure.SetGridText(rowIndex, 3, "");
                GrdStructure.SetGridText(rowIndex, 4, "");
            }
        }
        
        /// <summary>
        /// Close button handler for the embedded popup (BtnClosePopup in card header)
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            closeEmbeddedPopup();
        }
        
        /// <summary>
        /// Close the embedded sliding popup panel
        /// </summary>
        private void closeEmbeddedPopup()
        {
            // Content is cleared before ClosePopup, so HandleF2 and HandleNestedEscape no longer
            // find a popup to forward keys to.
            PopupFrame.Content = null;
            vm.ClosePopup();
            
            // Refocus main textbox
            TxtNumberingStructure.Focus();
            Keyboard.Focus(TxtNumberingStructure);
        }
        
        // ===== Dialog Coordination Methods =====
        
        private void openAddStructureDialog()
        {
            FrmUserSerialNo popup = new FrmUserSerialNo();
            popup.configure("Add Structure", "Structure Name", "Enter name");
            popup.OnOkClicked += (structureName) =>
            {
                // When addStructureName returns false the popup stays open so the name can be
                // corrected.
                if (vm.addStructureName(structureName))
                {
                    // The dropdown is reloaded before the text is set so that the new name is
                    // already in the list.
                    refreshStructureDropdown();
                    TxtNumberingStructure.Text = vm.SelectedNumberingStructure;
                    fillGridFromStructureItems();
                    closeEmbeddedPopup();
                    PopupService.Instance.ShowSuccess("Structure Created!", "Structure has been created successfully.");
                }
            };
            popup.OnCancelled += () => closeEmbeddedPopup();
            
            PopupTitleText.Text = "Add Structure";
            PopupFrame.Content = popup;
            // Setting IsPopupOpen shows the overlay and makes the page's F2 and F8 handling step
            // aside.
            vm.IsPopupOpen = true;
        }
        
        private void openModifyStructureDialog()
        {
            // A structure must be selected first; otherwise only a warning is shown and no popup
            // opens.
            if (string.IsNullOrWhiteSpace(vm.SelectedNumberingStructure))
            {
                PopupService.Instance.ShowWarning("Modify Structure", "Please select a structure to modify.");
                return;
            }
            
            FrmUserSerialNo popup = new FrmUserSerialNo();
            popup.configure("Modify Structure", "Structure Name", "Enter name");
            popup.setInitialValue(vm.SelectedNumberingStructure);
            popup.OnOkClicked += (structureName) =>
            {
                // When modifyStructureName returns false the popup stays open with the entered
                // name.
                if (vm.modifyStructureName(structureName))
                {
                    refreshStructureDropdown();
                    TxtNumberingStructure.Text = vm.SelectedNumberingStructure;
                    fillGridFromStructureItems();
                    closeEmbeddedPopup();
                    PopupService.Instance.ShowSuccess("Structure Modified!", "Structure has been modified successfully.");
                }
            };
            popup.OnCancelled += () => closeEmbeddedPopup();
            
            PopupTitleText.Text = "Modify Structure!";
            PopupFrame.Content = popup;
            vm.IsPopupOpen = true;
        }

        private void openCustomComponentDialog(int row)
        {
            FrmUserSerialNo popup = new FrmUserSerialNo();
            popup.configure("Custom Component", "Custom String", "Enter String");
            popup.OnOkClicked += (structureName) =>
            {
                // The lambda captures the row the component was chosen on; the parameter carries
                // the custom string despite its name.
                vm.setCustomString(row, structureName);
                closeEmbeddedPopup();
            };
            popup.OnCancelled += () => closeEmbeddedPopup();
            
            PopupTitleText.Text = "Custom Component";
            PopupFrame.Content = popup;
            vm.IsPopupOpen = true;
        }
    }
}
