using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class GSTAdvanceRefAdjust : Page
    {
        private GSTAdvanceRefAdjustViewModel? _viewModel;
        
        public GSTAdvanceRefAdjustViewModel? ViewModel => _viewModel;
        /// <summary>
        /// This is false when no ViewModel exists.
        /// </summary>
        public bool EntryDone => _viewModel?.EntryDone ?? false;
        
        public GSTAdvanceRefAdjust() : this(true)
        {
        }
        
        public GSTAdvanceRefAdjust(bool isPopupMode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            
            _viewModel = new GSTAdvanceRefAdjustViewModel(isPopupMode);
            DataContext = _viewModel;
            
            SetupAdvanceRefGrid();
            wireEvents();
            wireVmActions();
            
            Loaded += Page_Loaded;
        }
        
        /// <summary>
        /// Only this constructor fills the grid and the pending list. The parameterless and
        /// popup-mode constructors build an empty grid.
        /// </summary>
        public GSTAdvanceRefAdjust(
            GSTAdvanceRefAdjustData data,
            Controller.Services.GSTAdvanceService? gstAdvanceService = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            
            _viewModel = new GSTAdvanceRefAdjustViewModel(
                isPopup: true,
                gstAdvanceService: gstAdvanceService);
            DataContext = _viewModel;
            
            // With null data, the ViewModel keeps its defaults and the grid is still built and
            // loaded from them.
            if (data != null)
            {
                // SetData must run before SetupAdvanceRefGrid, because grid setup reads RecType,
                // ShowCess, ShowAddCess and the AdvanceRefItems count from the ViewModel. Setting
                // data afterwards would build the columns and rows for the default state.
                _viewModel.SetData(data);
            }
            
            SetupAdvanceRefGrid();
            wireEvents();
            wireVmActions();
            LoadDataToGrid();
            PopulateInitialPendingRefsList();
            
            Loaded += Page_Loaded;
        }
        
        private void Page_Loaded(object? sender, RoutedEventArgs e)
        {
            // Use Dispatcher to set focus after grid is fully loaded
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var dataGrid = FindChild<DataGrid>(grdAdvanceRef);
                if (dataGrid != null)
                {
                    dataGrid.Focus();
                    if (dataGrid.Items.Count > 0 && dataGrid.Columns.Count > 1)
                    {
                        // Column 1 is Adv Ref #, so the cursor starts on the first row's reference
                        // cell rather than the row number.
                        dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[0], dataGrid.Columns[1]);
                        dataGrid.SelectedCells.Clear();
                        dataGrid.SelectedCells.Add(dataGrid.CurrentCell);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
        
        /// <summary>
        /// This is a depth-first search: each child's subtree is searched before the next sibling.
        /// It returns the first match, or null when there is none.
        /// </summary>
        private static T? FindChild<T>(DependencyObject? parent) where T : DependencyObject
        {
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;
                
                var found = FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
        
        private void PopulateInitialPendingRefsList()
        {
            if (_viewModel == null) return;
            // RecType 56 and 67 take free-form references with no pending list. Only other types
            // load the list here. Startup passes 0, while row-driven refreshes pass the 1-based
            // row number (row index 2 passes 3).
            if (_viewModel.RecType != 56 && _viewModel.RecType != 67) // 56=BckCrAdjust, 67=BckPaAdjust
            {
                _viewModel.refreshAvailablePendingRefs(0);
                UpdatePendingRefsDropdown();
            }
        }
        
        private void UpdatePendingRefsDropdown()
        {
            var displayItems = new List<string>();
            if (_viewModel?.AvailablePendingRefs != null)
            {
                foreach (var item in _viewModel.AvailablePendingRefs)
                {
                    displayItems.Add(item.DisplayText);
                }
            }
            // An empty list is still passed when the ViewModel has no pending refs, so the column
            // always receives a list.
            grdAdvanceRef.UpdateColumnList(0, displayItems);
        }
        
        private void SetupAdvanceRefGrid()
        {
            grdAdvanceRef.FixedCols = 1;
            grdAdvanceRef.GridWidth = 950d;
            grdAdvanceRef.GridHeight = 360d;
            
            // _viewModel is assigned in every constructor before this call, so it is not null
            // here.
            bool isSimpleEditMode = _viewModel.RecType == 56 || _viewModel.RecType == 67;
            int advRefEditorType = isSimpleEditMode ? 0 : 4;
            // For RecType 56 and 67, the reference column has no list and does not open one at
            // startup.
            bool showListAtStartup = !isSimpleEditMode;  // For RecType 56/67, don't auto-show list
            
            var gridColDefines = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 80d },
                new GridColDef { Name = "Adv Ref #", Width = 370d, EditorType = "QuaraNex", Hint = "Enter Adv Ref No.", HasList = showListAtStartup, BoxType = advRefEditorType, MaxChar = 50, MaxElmt = 8, ShowListAtStartup = showListAtStartup },
                new GridColDef { Name = "Advance Amount", Width = 240d, EditorType = "QuaraNex", Hint = "Enter Amount", HasList = false, BoxType = 1 },
                new GridColDef { Name = "GST Rate (%)", Width = 170d, EditorType = "QuaraNex", Hint = "Enter GST Rate", HasList = false, BoxType = 1 }
            };
            
            if (_viewModel.ShowCess)
            {
                var cessColName = !string.IsNullOrWhiteSpace(Controller.Constants.CompSettings.SurchargeCaption)
                    ? $"{Controller.Constants.CompSettings.SurchargeCaption} Rate (%)"
                    : "Cess Rate (%)";
                gridColDefines.Add(new GridColDef { Name = cessColName, Width = 140d, EditorType = "QuaraNex", Hint = $"Enter {Controller.Constants.CompSettings.SurchargeCaption ?? "Cess"} Rate", HasList = false, BoxType = 1 });
            }
            
            if (_viewModel.ShowAddCess)
            {
                var addCessColName = !string.IsNullOrWhiteSpace(Controller.Constants.CompSettings.SurchargeAddCessCaption)
                    ? $"{Controller.Constants.CompSettings.SurchargeAddCessCaption} Rate (%)"
                    : "Add Cess Rate (%)";
                gridColDefines.Add(new GridColDef { Name = addCessColName, Width = 100d, EditorType = "QuaraNex", Hint = $"Enter {Controller.Constants.CompSettings.SurchargeAddCessCaption ?? "Add Cess"} Rate", HasList = false, BoxType = 1 });
            }
            
            // A null item list is treated as 100 rows.
            var rowCount = _viewModel.AdvanceRefItems?.Count ?? 100;
            // The grid always has at least 100 rows. For example, 3 items give 100 rows and 150
            // items give 150 rows. Grid rows beyond AdvanceRefItems.Count have no backing item,
            // which is why handlers bound-check the row index.
            grdAdvanceRef.AddRows(rowCount < 100 ? 100 : rowCount);
            
            // The "#" definition is left out of LoadColumns, so its width of 80 has no effect.
            // Column 0's header and width are set directly below, and loaded columns start at grid
            // index 1 (Adv Ref #).
            grdAdvanceRef.LoadColumns(gridColDefines.GetRange(1, gridColDefines.Count - 1));
            grdAdvanceRef.SetColumnHeader(0, "#");
            grdAdvanceRef.SetColumnWidth(0, 50d);
            // This must use the same padded count as AddRows so every row gets its 1-based number,
            // e.g. row index 0 shows "1".
            for (int i = 0; i < (rowCount < 100 ? 100 : rowCount); i++)
            {
                grdAdvanceRef.SetGridText(i, 0, (i + 1).ToString());
            }
            
            // Create editors with proper configuration
            var editorCtrs = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Adv Ref No.", BoxType = advRefEditorType, MaxChar = 50, MaxElmt = 8, ShowListAtStartup = showListAtStartup },
                new QuaraNex { Hint = "Enter Amount", BoxType = 1 },
                new QuaraNex { Hint = "Enter GST Rate", BoxType = 1 }
            };
            if (_viewModel.ShowCess)
            {
                var cessHint = $"Enter {Controller.Constants.CompSettings.SurchargeCaption ?? "Cess"} Rate";
                editorCtrs.Add(new QuaraNex { Hint = cessHint, BoxType = 1 });
            }
            if (_viewModel.ShowAddCess)
            {
                var addCessHint = $"Enter {Controller.Constants.CompSettings.SurchargeAddCessCaption ?? "Add Cess"} Rate";
                editorCtrs.Add(new QuaraNex { Hint = addCessHint, BoxType = 1 });
            }
            
            // Editors must stay in the same order as the loaded columns: Adv Ref, Amount, GST
            // Rate, then Cess and Add Cess only when shown. GetEditor(0) elsewhere relies on the
            // Adv Ref editor being first.
            grdAdvanceRef.AssignEditors(editorCtrs);
        }
        
        /// <summary>
        /// Wires ViewModel's action delegates to View's methods.
        /// This follows MVVM pattern - ViewModel doesn't reference View directly.
        /// </summary>
        private void wireVmActions()
        {
            if (_viewModel == null) return;
            
            // Wire CommitEditorAction to View's force commit method
            _viewModel.CommitEditorAction = forceCommitEditorForSave;
            
            // Wire FocusRefCellAction to View's focus method
            _viewModel.FocusRefCellAction = focusAndReopenRefList;
        }
        
        /// <summary>
        /// Forcefully commit the active editor's content before save.
        /// This ensures any pending text in editor is captured even if focus hasn't left the cell.
        /// </summary>
        private void forceCommitEditorForSave()
        {
            if (grdAdvanceRef is null) return;
            
            // Capture current edit cell coordinates and text BEFORE force commit
            // (these get reset after commit)
            var editRow = grdAdvanceRef.CurrentEditRow;
            var editCol = grdAdvanceRef.CurrentEditCol;
            string? editText = null;
            
            if (editRow >= 0 && editCol >= 0)
            {
                // Get text BEFORE force commit (to preserve user-typed value)
                editText = grdAdvanceRef.GetActiveEditorText();
            }
            
            // Force commit the active editor
            grdAdvanceRef.ForceCommitCurrentEditor();
            
            // After force commit, check if the edited cell is in column 1 (Adv Ref #)
            // and the text is a valid RefNo that should be stored
            if (editRow >= 0 && editCol == 1)
            {
                // Use the TEXT CAPTURED BEFORE commit (user's original input)
                if (string.IsNullOrWhiteSpace(editText))
                    return;
                    
                // The edited row can be a padding row past the end of AdvanceRefItems. Such a row
                // has no item to store into.
                if (editRow >= _viewModel!.AdvanceRefItems.Count)
                    return;
                
                var item = _viewModel.AdvanceRefItems[editRow];
                
                // If ViewModel doesn't have a value but user typed one,
                // use the captured text to ensure it gets stored
                if (string.IsNullOrWhiteSpace(item.AdvRefNo))
                {
                    // Parse out RefNo from "RefNo | VchType | Date | Amount" format
                    var refNoPart = editText.Trim();
                    if (refNoPart.Contains("|"))
                    {
                        refNoPart = refNoPart.Split('|')[0].Trim();
                    }
                    
                    if (!string.IsNullOrWhiteSpace(refNoPart))
                    {
                        item.AdvRefNo = refNoPart;
                        grdAdvanceRef.SetGridText(editRow, 1, refNoPart);
                    }
                }
            }
        }
        
        /// <summary>
        /// Focuses on the specified row's Ref cell, triggers row change for dropdown refresh,
        /// and opens the dropdown list.
        /// </summary>
        private void focusAndReopenRefList(int rowIndex)
        {
            if (grdAdvanceRef is null)
                return;

            if (rowIndex < 0)
                return;

            // The pending list is refreshed inside the deferred call, before the row and column
            // checks. It is therefore updated even when the target row is not in the DataGrid.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // This refresh runs for every RecType, unlike RowColChange and
                // PopulateInitialPendingRefsList, which skip 56 and 67.
                _viewModel?.refreshAvailablePendingRefs(rowIndex + 1);
                UpdatePendingRefsDropdown();
                var dataGrid = FindChild<DataGrid>(grdAdvanceRef);
                if (dataGrid is null)
                    return;
                
                // Ensure the row exists in DataGrid
                if (rowIndex >= dataGrid.Items.Count)
                    return;

                // Ensure column 1 exists (Adv Ref #)
                if (dataGrid.Columns.Count <= 1)
                    return;

                // Focus DataGrid first to ensure it receives focus
                dataGrid.Focus();
                
                // Set current cell to row, column 1 (Adv Ref #)
                dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[rowIndex], dataGrid.Columns[1]);
                
                // Select the cell
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(dataGrid.CurrentCell);
                
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        
        private void wireEvents()
        {
            PreviewKeyDown += page_PreviewKeyDown;
            
            grdAdvanceRef.MyGridTextChanged += grdAdvanceRef_MyGridTextChanged;
            grdAdvanceRef.MyColEntryDone += grdAdvanceRef_MyColEntryDone;
            grdAdvanceRef.KeyPress += grdAdvanceRef_KeyPress;
            grdAdvanceRef.KeyDown += grdAdvanceRef_KeyDown;
            grdAdvanceRef.ValidateRow += grdAdvanceRef_ValidateRow;
            grdAdvanceRef.ValidateCol += grdAdvanceRef_ValidateCol;
            grdAdvanceRef.MyGotFocus += grdAdvanceRef_MyGotFocus;
            grdAdvanceRef.MyLostFocus += grdAdvanceRef_MyLostFocus;
            grdAdvanceRef.MyRowDeleted += grdAdvanceRef_MyRowDeleted;
            grdAdvanceRef.MyRowChanged += grdAdvanceRef_MyRowChanged;
            grdAdvanceRef.RowColChange += grdAdvanceRef_RowColChange;
            grdAdvanceRef.MyCanDeleteRow += grdAdvanceRef_MyCanDeleteRow;
            grdAdvanceRef.MyCanInsertRow += grdAdvanceRef_MyCanInsertRow;
            grdAdvanceRef.MyCanEditCol += grdAdvanceRef_MyCanEditCol;
        }
        
        private void LoadDataToGrid()
        {
            if (_viewModel?.AdvanceRefItems == null) return;
            
            for (int i = 0; i < _viewModel.AdvanceRefItems.Count; i++)
            {
                var item = _viewModel.AdvanceRefItems[i];
                // A row with no RefNo and a null or zero amount is left blank. Item i always maps
                // to grid row i, so skipped rows keep their position.
                if (string.IsNullOrEmpty(item.AdvRefNo) && (item.AdvanceAmount == null || item.AdvanceAmount == 0))
                    continue;
                
                grdAdvanceRef.SetGridText(i, 1, item.AdvRefNo ?? string.Empty);
                // "F2" gives two decimals in the current culture, e.g. 1234.5 is shown as
                // "1234.50".
                grdAdvanceRef.SetGridText(i, 2, item.AdvanceAmount?.ToString("F2") ?? string.Empty);
                grdAdvanceRef.SetGridText(i, 3, item.GSTRate?.ToString("F2") ?? string.Empty);
                
                // Handle dynamic columns: Cess, Add Cess (based on visibility)
                int gridColIndex = 4; // Base columns: 0=#, 1=Adv Ref#, 2=Amount, 3=GST Rate
                if (_viewModel.ShowCess)
                {
                    grdAdvanceRef.SetGridText(i, gridColIndex, item.CessRate?.ToString("F2") ?? string.Empty);
                    gridColIndex++;
                }
                if (_viewModel.ShowAddCess)
                {
                    grdAdvanceRef.SetGridText(i, gridColIndex, item.AddCessRate?.ToString("F2") ?? string.Empty);
                }
            }
        }
        
        private void grdAdvanceRef_MyGridTextChanged(object? sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            var rowIndex = e.p_Row;
            var colIndex = e.p_Col;
            var newText = e.p_Contents;
            
            // Update ViewModel with current grid value
            if (_viewModel == null) return;
            if (rowIndex < 0 || rowIndex >= _viewModel.AdvanceRefItems.Count) return;
            
            var item = _viewModel.AdvanceRefItems[rowIndex];
            
            // Calculate dynamic column indices based on visibility
            var cessColIndex = _viewModel.ShowCess ? 4 : -1;
            // Add Cess sits at column 5 when Cess is shown and at 4 otherwise. -1 marks a hidden
            // column and never equals a real column index.
            var addCessColIndex = _viewModel.ShowAddCess ? (_viewModel.ShowCess ? 5 : 4) : -1;
            
            switch (colIndex)
            {
                case 1: // Adv Ref #
                    // When using dropdown, the text might be in format "RefNo | VchType | Date | Amount"
                    // Extract only the RefNo part
                    var refNo = newText;
                    if (!string.IsNullOrEmpty(newText) && newText.Contains("|"))
                    {
                        // Only the text before the first '|' is kept, e.g. "R1 | Sales | ..."
                        // becomes "R1". The rewritten cell has no '|', so a repeated change event
                        // stores it unchanged.
                        refNo = newText.Split('|')[0].Trim();
                        // Update grid to show only RefNo (not the full display text)
                        grdAdvanceRef.SetGridText(rowIndex, colIndex, refNo);
                    }
                    item.AdvRefNo = refNo;
                    break;
                case 2: // Amount
                    // Parsing uses the current culture. Non-blank text that fails to parse leaves
                    // the previous amount in place, while blank text clears it to null.
                    if (decimal.TryParse(newText, out var amount))
                        item.AdvanceAmount = amount;
                    else if (string.IsNullOrWhiteSpace(newText))
                        item.AdvanceAmount = null;
                    break;
                case 3: // GST Rate
                    if (decimal.TryParse(newText, out var gstRate))
                        item.GSTRate = gstRate;
                    else if (string.IsNullOrWhiteSpace(newText))
                        item.GSTRate = null;
                    break;
                default:
                    // Handle dynamic Cess and Add Cess columns
                    if (colIndex == cessColIndex)
                    {
                        if (decimal.TryParse(newText, out var cessRate))
                            item.CessRate = cessRate;
                        else if (string.IsNullOrWhiteSpace(newText))
                            item.CessRate = null;
                    }
                    else if (colIndex == addCessColIndex)
                    {
                        if (decimal.TryParse(newText, out var addCessRate))
                            item.AddCessRate = addCessRate;
                        else if (string.IsNullOrWhiteSpace(newText))
                            item.AddCessRate = null;
                    }
                    break;
            }
        }
        
        private void grdAdvanceRef_MyColEntryDone(object? sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            // Only Adv Ref # entries trigger matching. Other columns finish with no extra work.
            if (e.p_Col == 1 && _viewModel != null)  // Column 1 = First actual column (Adv Ref #)
            {
                var rowIndex = e.p_Row;
                if (rowIndex < 0 || rowIndex >= _viewModel.AdvanceRefItems.Count) return;
                
                var item = _viewModel.AdvanceRefItems[rowIndex];
                
                // If RefNo is empty, skip
                if (string.IsNullOrWhiteSpace(item.AdvRefNo)) return;
                
                // Skip for RecType 56/67
                if (_viewModel.RecType == 56 || _viewModel.RecType == 67)
                    return;
                
                // Allow manual entry - only check if it's a valid RefNo, don't auto-fill
                // If user selects from dropdown, it will have proper format
                // If user enters manually, accept it as valid
                var enteredValue = item.AdvRefNo.Trim();
                
                // Check if it contains display text format "RefNo | VchType | ..." - extract RefNo part
                if (enteredValue.Contains("|"))
                {
                    enteredValue = enteredValue.Split('|')[0].Trim();
                    item.AdvRefNo = enteredValue;
                    grdAdvanceRef.SetGridText(rowIndex, 1, enteredValue);
                }
                
                // Check if it's a valid RefNo (exists in PendingRefs)
                var matchingRef = _viewModel.PendingRefs?.FirstOrDefault(r => 
                    string.Equals(r.OrgVchNo?.Trim(), enteredValue, StringComparison.OrdinalIgnoreCase));
                
                // If not found exactly, check if entered value starts with any RefNo (for auto-detection)
                if (matchingRef == null)
                {
                    // The prefix pass takes the first pending ref, in PendingRefs order, whose
                    // number begins the entered text. For example, "AB12 X" matches "AB12", and
                    // the cell is rewritten to "AB12".
                    matchingRef = _viewModel.PendingRefs?.FirstOrDefault(r => 
                        !string.IsNullOrWhiteSpace(r.OrgVchNo) &&
                        enteredValue.StartsWith(r.OrgVchNo.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (matchingRef != null)
                    {
                        // Auto-correct to exact RefNo match
                        item.AdvRefNo = matchingRef.OrgVchNo?.Trim();
                        grdAdvanceRef.SetGridText(rowIndex, 1, item.AdvRefNo);
                    }
                }
                
                // If valid match found, fill editable tax fields with original values
                // User can then edit these values if needed
                if (matchingRef != null)
                {
                    // Update column 2 (Amount) - editable
                    if (item.AdvanceAmount.HasValue)
                        grdAdvanceRef.SetGridText(rowIndex, 2, item.AdvanceAmount.Value.ToString("F2"));
                    
                    // Update column 3 (GST Rate) - editable
                    if (item.GSTRate.HasValue)
                        grdAdvanceRef.SetGridText(rowIndex, 3, item.GSTRate.Value.ToString("F2"));
                    
                    // Update dynamic columns: Cess and Add Cess (if visible) - editable
                    int gridColIndex = 4; // Base columns: 0=#, 1=Adv Ref#, 2=Amount, 3=GST Rate
                    if (_viewModel.ShowCess)
                    {
                        if (item.CessRate.HasValue)
                            grdAdvanceRef.SetGridText(rowIndex, gridColIndex, item.CessRate.Value.ToString("F2"));
                        gridColIndex++;
                    }
                    if (_viewModel.ShowAddCess)
                    {
                        if (item.AddCessRate.HasValue)
                            grdAdvanceRef.SetGridText(rowIndex, gridColIndex, item.AddCessRate.Value.ToString("F2"));
                    }
                }
                // If no match and user manually entered - allow it (no auto-fill)
                // If user left it blank, nothing happens (no auto-fill)
            }
        }
        
        private void grdAdvanceRef_KeyPress(object? sender, BusyGrid.KeyPressEventArgs e)
        {
        }
        
        private void grdAdvanceRef_KeyDown(object? sender, BusyGrid.KeyDownEventArgs e)
        {
        }
        
        private void grdAdvanceRef_ValidateRow(object? sender, BusyGrid.ValidateRowEventArgs e)
        {
            // Validation disabled - allow saving without validation
            // Row should always be valid to allow saving
        }
        
        private void grdAdvanceRef_ValidateCol(object? sender, BusyGrid.ValidateColEventArgs e)
        {
            if (_viewModel == null) return;
            
            // Only validate column 1 (Adv Ref #)
            if (e.p_ColNo != 1) return;
            
            // For RecType 56/67, allow freeform entry - no validation
            if (_viewModel.RecType == 56 || _viewModel.RecType == 67)
                return;
            
            // Get current editor text (what user is trying to validate)
            string editorText = grdAdvanceRef.GetActiveEditorText();
            // Get grid's persisted value (what was last validated/accepted)
            string gridText = grdAdvanceRef.GetGridText(e.p_RowNo, e.p_ColNo);
            
            // Special case: If both editor text and grid text are empty/whitespace,
            // this means the dropdown didn't populate any matches OR the cell lost focus while dropdown was open.
            // In this case, we must cancel to prevent the DataGrid from staying in edit mode.
            if (string.IsNullOrWhiteSpace(editorText) && string.IsNullOrWhiteSpace(gridText))
            {
                // Refresh the dropdown to show current available refs
                UpdatePendingRefsDropdown();
                
                // Cancel the edit to exit edit mode and allow navigation
                e.Cancel = true;
                return;
            }
            
            // Normal validation: Only validate if there's text to validate
            if (string.IsNullOrWhiteSpace(editorText))
                return;
            
            string errorMessage;
            bool isValid = _viewModel.tryValidateRefNoForEntry(e.p_RowNo, editorText, out errorMessage);
            
            if (!isValid)
            {
                // The warning callback runs after the cancel, so the invalid text is cleared only
                // once the user dismisses the popup.
                e.Cancel = true; // Prevent DataGrid from committing the edit
                
                PopupService.Instance.ShowWarning("Invalid RefNo!", errorMessage, () =>
                {
                    // Clear the invalid entry
                    grdAdvanceRef.SetActiveEditorText(string.Empty);
                    UpdatePendingRefsDropdown();
                    
                    // Editor 0 is the Adv Ref editor, per the order given to AssignEditors. If no
                    // editor exists, the list is not reopened.
                    var activeEditor = grdAdvanceRef.GetEditor(0);
                    if (activeEditor is null)
                        return;
                    
                    // Reset the editor's filter cache so next keystroke will populate the list
                    activeEditor.ResetFilterCache();
                    
                    // Delay to let dropdown close events settle, then reopen the list
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        activeEditor.ShowList(false);
                        activeEditor.SetListVisibility(true);
                        activeEditor.GetListBox();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                });
            }
        }
        
        private void grdAdvanceRef_MyGotFocus(object? sender, EventArgs e)
        {
        }
        
        private void grdAdvanceRef_MyLostFocus(object? sender, EventArgs e)
        {
        }
        
        private void grdAdvanceRef_MyRowDeleted(object? sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            _viewModel?.onRowDeleted(e.RowNo);
        }
        
        private void grdAdvanceRef_MyRowChanged(object? sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }
        
        private void grdAdvanceRef_RowColChange(object? sender, BusyGrid.RowColChangeEventArgs e)
        {
            // Refresh dropdown when moving to Ref column (column 1)
            if (e.NewCol == 1 && _viewModel != null)
            {
                if (_viewModel.RecType == 56 || _viewModel.RecType == 67)
                    return; // Skip for RecType 56/67
                
                var rowIndex = e.NewRow;
                // The grid row is 0-based and the ViewModel receives it 1-based, e.g. row index 4
                // becomes 5.
                _viewModel.refreshAvailablePendingRefs(rowIndex + 1);
                UpdatePendingRefsDropdown();
            }
        }
        
        private void grdAdvanceRef_MyCanDeleteRow(object? sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }
        
        private void grdAdvanceRef_MyCanInsertRow(object? sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }
        
        private void grdAdvanceRef_MyCanEditCol(object? sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Tax percentage columns (GST Rate, Cess, Add Cess) should not be editable
            // GST Rate = Column 3 (0=#, 1=Adv Ref#, 2=Amount, 3=GST Rate)
            // Cess and Add Cess columns are dynamic - determine their column indices
            // In grid: 0=#, 1=Adv Ref#, 2=Amount, 3=GST Rate, then Cess (if visible), then Add Cess (if visible)
            if (_viewModel == null) return;
            
            // For RecType 56/67, allow all columns to be editable
            if (_viewModel.RecType == 56 || _viewModel.RecType == 67)
                return;
            
            // Calculate dynamic column indices based on visibility
            // Columns: 0=#, 1=Adv Ref#, 2=Amount, 3=GST Rate, then Cess (if visible), then Add Cess (if visible)
            var cessColIndex = _viewModel.ShowCess ? 4 : -1;
            // Same index rule as in MyGridTextChanged. Both must change together if the column
            // order changes.
            var addCessColIndex = _viewModel.ShowAddCess ? (_viewModel.ShowCess ? 5 : 4) : -1;
            
            // Block column 3 (GST Rate)
            if (e.ColNo == 3)
            {
                e.Cancel = true;
                e.strError = "Tax Percentage can't be changed.";
                return;
            }
            
            // Block Cess column (dynamic index, only if visible)
            if (cessColIndex > 0 && e.ColNo == cessColIndex)
            {
                e.Cancel = true;
                var cessCaption = Controller.Constants.CompSettings.SurchargeCaption ?? "Cess";
                e.strError = $"{cessCaption} Percentage can't be changed.";
                return;
            }
            
            // Block Add Cess column (dynamic index, only if visible)
            if (addCessColIndex > 0 && e.ColNo == addCessColIndex)
            {
                e.Cancel = true;
                var addCessCaption = Controller.Constants.CompSettings.SurchargeAddCessCaption ?? "Add Cess";
                e.strError = $"{addCessCaption} Percentage can't be changed.";
            }
        }
        
        private void page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F2)
            {
                // F2 passes the page as the command parameter, while Escape passes null.
                if (_viewModel?.OkCommand != null && _viewModel.OkCommand.CanExecute(this))
                {
                    _viewModel.OkCommand.Execute(this);
                }
                // The key is marked handled even when the command cannot run, so F2 and Escape
                // never reach the grid editor.
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (_viewModel?.CancelCommand != null && _viewModel.CancelCommand.CanExecute(null))
                {
                    _viewModel.CancelCommand.Execute(null);
                }
                e.Handled = true;
            }
        }
    }
}
