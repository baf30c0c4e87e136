using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// FrmOrderDet — Order Reference Details entry page.
    ///
    ///   - Grid pattern: 1 line per row — SrNo | Ref No. | Qty | [AltQty] | [Due Date].
    ///   - Ref No. cell is a list editor filled with the pending refs (unless newRefOnly).
    ///   - Qty and optional DueDate are entered per-row in the grid.
    ///   - Once the quantities are adjusted after the last data column, focus moves to OK.
    /// </summary>
    public partial class FrmOrderDet : Page
    {
        internal FrmOrderDetViewModel _vm;
        /// <summary>
        /// True while code writes cells, so MyGridTextChanged ignores those writes.
        /// </summary>
        private bool _isPopulatingGrid = false;

        // ── Block re-opening editors after LastEntry() ────────────────────────────
        // Once LastEntry() succeeds we flip this flag so MyCanEditCol cancels editor open
        // until BtnOk has received focus.
        private bool _blockNextRowEdit = false;

        // ── Ref No commit-guard ──────────────────────────────────────────────────
        // Last Ref No committed into the grid; a repeated text change carrying the same
        // ref is ignored.
        private string _lastCommittedRefNo;

        // After a committed ref, the next validateCol on the Ref No column is suppressed
        // once via _refNoJustCommitted.
        private bool _refNoJustCommitted = false;

        // ── Column name constants ─────────────────────────────────────────────────
        private const string COL_SRNO = "SrNo";
        private const string COL_TXTREFNO = "txtRefNo";
        private const string COL_TXTDATED = "txtDated";
        private const string COL_TXTQTY = "txtQty";
        private const string COL_TXTPRICE = "txtPrice";
        private const string COL_TXTAMOUNT = "txtAmount";
        private const string COL_TXTALTQTY = "txtAltQty";
        private const string COL_TXTDUEDATE = "txtDueDate";

        /// <summary>
        /// Maps a grid column index to the ViewModel's fixed column numbers, which have gaps (2, 4
        /// and 5 are not produced here). Grid positions shift with the optional columns: with
        /// AltQty absent and DueDate present, DueDate is grid col 3 but still VM col 7.
        /// </summary>
        private int gridColToVmCol(int gridCol)
        {
            // col 0 = SrNo → VM col 0
            // Ref No → VM col 1, Qty → VM col 3, AltQty → VM col 6, DueDate → VM col 7
            if (gridCol == 0) return 0;                       // cmSrNo
            if (gridCol == _colRefNo) return 1;               // cmIpRef
            if (gridCol == _colQty) return 3;                 // cmIpQty
            if (_colAltQty >= 0 && gridCol == _colAltQty) return 6; // cmIpAltQty
            if (_colDueDate >= 0 && gridCol == _colDueDate) return 7; // cmIpDueDate
            return gridCol;
        }

        // ── Dynamic column indices — set in setupgrdPB, used throughout ──────────
        private int _colRefNo = -1;
        private int _colQty = -1;
        private int _colAltQty = -1;
        private int _colDueDate = -1;

        // ── Constructors ──────────────────────────────────────────────────────────

        /// <summary>Legacy design-time constructor.</summary>
        public FrmOrderDet()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _vm = new FrmOrderDetViewModel();
            _vm.RequestClose += OnRequestClose;
            _vm.BeforeOk += OnBeforeOk;
            DataContext = _vm;
            KeyDown += page_KeyDown;
            Loaded += Page_Loaded;
            // This constructor never calls populateGridFromViewModel, so the grid starts with
            // serial numbers only.
            setupgrdPB();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Set focus via the Dispatcher so it happens after the initial layout pass.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The focusable DataGrid sits inside BusyGrid, so the first one found depth-first
                // takes focus; if none is found, the BusyGrid itself gets it.
                var innerGrid = findChild<DataGrid>(grdPB);
                if (innerGrid != null) innerGrid.Focus();
                else grdPB.Focus();
            }), DispatcherPriority.Input);
        }

        private static T findChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first search that returns the first match, or null when the subtree has
                // none.
                if (child is T match) return match;
                var result = findChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>Constructor for an item line with its existing references.</summary>
        public FrmOrderDet(string itemName, string qty, string altQty, List<Controller.DTOs.ReferenceDTO> references)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _vm = new FrmOrderDetViewModel(itemName, qty, altQty, references);
            _vm.RequestClose += OnRequestClose;
            _vm.BeforeOk += OnBeforeOk;
            DataContext = _vm;
            KeyDown += page_KeyDown;
            Loaded += Page_Loaded;
            setupgrdPB();
            // Runs after setupgrdPB, because writeItemToGrid relies on the column indices set
            // there.
            populateGridFromViewModel();
        }

        /// <summary>
        /// Manual ref-entry constructor. The page title is taken from the ViewModel.
        /// </summary>
        public FrmOrderDet(RefInputData inputData, int vchType, bool newRefOnly)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _vm = new FrmOrderDetViewModel(inputData, vchType, newRefOnly);
            _vm.RequestClose += OnRequestClose;
            _vm.BeforeOk += OnBeforeOk;
            DataContext = _vm;
            KeyDown += page_KeyDown;
            Loaded += Page_Loaded;
            // The title is read from the ViewModel once, at construction.
            this.Title = _vm.FormTitle;
            setupgrdPB();
            populateGridFromViewModel();
        }

        /// <summary>True when the user completed reference entry via OK command.</summary>
        public bool EntryDone => _vm?.EntryDone ?? false;

        /// <summary>Returns the collected reference data from the grid.</summary>
        public List<Controller.DTOs.ReferenceDTO> GetReferences()
        {
            // With no ViewModel an empty list is returned, never null.
            return _vm?.getReferences() ?? new List<Controller.DTOs.ReferenceDTO>();
        }

        // ── setupgrdPB ────────────────────────────────────────────────────────────

        private void setupgrdPB()
        {
            grdPB.FixedCols = 1;
            grdPB.GridHeight = 250;

            // In newRefOnly mode Ref No is read-only — only Qty/AltQty/DueDate are entered.
            bool isRefEditable = !_vm.NewRefOnly;
            // The grid gets a copy of the pending refs taken now; later row changes push new lists
            // through UpdateColumnList.
            var fixedRefList = new List<string>(_vm.PendingRefsList);

            bool altRequired = _vm.AltUnitRequired;
            // RecType 5 gets no Due Date column, which also makes AltQty or Qty the last data
            // column.
            bool hasDue = _vm.RecType != 5;

            // Build column definitions dynamically
            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = COL_SRNO,      Width = 80 },
                new GridColDef { Name = COL_TXTREFNO,  Width = 270,  BoxType = isRefEditable ? Presentation.Controls.QuaraNex.InputBoxType.ListBox : Presentation.Controls.QuaraNex.InputBoxType.Text,
                                 HasList = isRefEditable,
                                 ShowListAtStartup = isRefEditable,
                                 FixedListItems = isRefEditable ? fixedRefList : null },
                new GridColDef { Name = COL_TXTQTY,   Width = 160, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric },
            };
            if (altRequired) colDefs.Add(new GridColDef { Name = COL_TXTALTQTY, Width = 160, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric });
            if (hasDue) colDefs.Add(new GridColDef { Name = COL_TXTDUEDATE, Width = 198, BoxType = Presentation.Controls.QuaraNex.InputBoxType.Date });

            // The width includes the 80 set for SrNo, although column 0 is then set to 50. With
            // both optional columns: 80+270+160+160+198 = 868.
            grdPB.GridWidth = (int)colDefs.Sum(c => c.Width);
            // SrNo is passed as the fixed column (FixedCols = 1), so only the data columns are
            // loaded. A colDefs index therefore equals its grid column index.
            grdPB.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            grdPB.SetColumnHeader(0, "#");
            grdPB.SetColumnWidth(0, 50);

            // Capture column indices by name so rest of file can reference them by purpose
            for (int i = 1; i < colDefs.Count; i++)       // index 0 is always SrNo
            {
                string n = colDefs[i].Name;

                string mainUnitName = _vm.MainUnitName?.Trim() ?? "";
                string altUnitName = _vm.AltUnitName?.Trim() ?? "";

                string header = n switch
                {
                    COL_TXTREFNO => "Ref. No.",
                    COL_TXTQTY => string.IsNullOrEmpty(mainUnitName) ? "Qty." : $"Qty. ({mainUnitName})",
                    COL_TXTALTQTY => string.IsNullOrEmpty(altUnitName) ? "Qty. (Alt)" : $"Qty. ({altUnitName})",
                    COL_TXTDUEDATE => "Due Date",
                    _ => n
                };

                grdPB.SetColumnHeader(i, header);

                if (n == COL_TXTREFNO) _colRefNo = i;
                else if (n == COL_TXTQTY) _colQty = i;
                else if (n == COL_TXTALTQTY) _colAltQty = i;
                else if (n == COL_TXTDUEDATE) _colDueDate = i;
            }

            // Assign editors — only for data columns (not SrNo)
            var editors = new List<QuaraNex>();
            for (int i = 1; i < colDefs.Count; i++)
            {
                string n = colDefs[i].Name;
                if (n == COL_TXTREFNO) editors.Add(new QuaraNex { Hint = "Enter Ref. No." });
                else if (n == COL_TXTQTY || n == COL_TXTALTQTY) editors.Add(new QuaraNex { Hint = "0.00" });
                else if (n == COL_TXTDUEDATE) editors.Add(new QuaraNex { Hint = "dd-MM-yyyy" });
            }
            grdPB.AssignEditors(editors);

            // The grid has a fixed number of rows, MaxRowInGrid; rows are numbered 1-based in
            // column 0.
            grdPB.AddRows(_vm.MaxRowInGrid);
            for (var i = 0; i < _vm.MaxRowInGrid; i++)
            {
                grdPB.SetGridText(i, 0, (i + 1).ToString());
            }

            // Wire per-cell events.
            grdPB.MyColEntryDone += grdPB_MyColEntryDone;
            grdPB.MyGridTextChanged += grdPB_MyGridTextChanged;
            grdPB.MyRowDeleted += grdPB_MyRowDeleted;
            grdPB.MyCanEditCol += grdPB_MyCanEditCol;   // blocks editor open after LastEntry()
            grdPB.ValidateRow += grdPB_ValidateRow;
            grdPB.ValidateCol += grdPB_ValidateCol;
            grdPB.MyRowChanged += grdPB_MyRowChanged;   // live-filter pending-ref list per row
        }

        /// <summary>
        /// Rejects leaving the Ref No column while it is blank (no active editor text and
        /// no stored grid text). Only events for the Ref No column are handled.
        /// </summary>
        private void grdPB_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // In newRefOnly mode Ref No is a label, so there is no blank check.
            if (_vm == null || _vm.NewRefOnly) return;

            // Only act when the Ref No column itself is being validated.
            if (_colRefNo < 0 || e.p_ColNo != _colRefNo) return;

            // Suppress exactly ONE validation immediately following a commit.
            if (_refNoJustCommitted)
            {
                _refNoJustCommitted = false;
                return;
            }

            // A non-null editor text means an editor is open whose text may not be stored yet, so
            // the cell is not treated as blank.
            bool hasOwnEditor = grdPB.GetActiveEditorText() != null;
            string stored = grdPB.GetGridText(e.p_RowNo, e.p_ColNo)?.Trim() ?? string.Empty;
            bool isGenuinelyBlank = !hasOwnEditor && string.IsNullOrEmpty(stored);

            if (!isGenuinelyBlank)
            {
                return;
            }

            // Ref No is blank → block the move.
            e.Cancel = true;
            // The move is cancelled with an empty error message.
            e.ErrorMessage = string.Empty;
        }

        private void grdPB_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            var rowIdx = e.p_Row;
            var colIdx = e.p_Col;

            // 1. Translate col IDs to VM concepts
            var vmCol = gridColToVmCol(colIdx);

            // 2. Process the entry
            _vm.onColEntryDone(rowIdx, vmCol);

            // 3. Update UI
            if (rowIdx >= 0 && rowIdx < _vm.OrderReferences.Count)
            {
                // Set while writing back so the cell writes are not handled as user edits.
                _isPopulatingGrid = true;
                writeItemToGrid(rowIdx, _vm.OrderReferences[rowIdx]);
                _isPopulatingGrid = false;
            }

            // 4. After the last data column, when the total qty is adjusted and the last
            //    entry is accepted, focus BtnOk.
            bool isRefChange = false;
            // The last data column depends on which optional columns exist; the order is Ref No,
            // Qty, AltQty, DueDate.
            if (_colDueDate >= 0 && colIdx == _colDueDate)
            {
                isRefChange = true;
            }
            else if (_colDueDate < 0 && _colAltQty >= 0 && colIdx == _colAltQty)
            {
                isRefChange = true; // No due date col; AltQty is the last data col
            }
            else if (_colDueDate < 0 && _colAltQty < 0 && colIdx == _colQty)
            {
                isRefChange = true; // Only Qty col
            }

            // lastEntry runs only when the total quantity is already adjusted, because && stops at
            // the first false.
            if (isRefChange && _vm.checkForTotalQtyAdjusted() && _vm.lastEntry(rowIdx))
            {
                // Prevent the grid from opening an editor and taking the focus back.
                _blockNextRowEdit = true;

                // Defer to ApplicationIdle so the current focus dispatch finishes first.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        // The block is lifted just before OK takes focus, so editors are held
                        // closed only until the application is idle.
                        _blockNextRowEdit = false;
                        BtnOk.Focus();
                    }),
                    DispatcherPriority.ApplicationIdle);
            }
        }

        private void grdPB_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (_blockNextRowEdit)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Row guard — cancels the row move when the ViewModel rejects the reference.
        /// </summary>
        private void grdPB_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            if (!_vm.validReference(e.p_RowNo, out string err))
            {
                e.Cancel = true;
                e.ErrorMessage = err;
            }
        }

        /// <summary>
        /// When the user moves to another row, rebuild the pending-refs list for that row
        /// and push it to the Ref No column.
        /// </summary>
        private void grdPB_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
            // Rows outside MaxRowInGrid are ignored, and newRefOnly mode has no Ref No list to
            // refresh.
            if (e.NewRowNo >= 0 && e.NewRowNo < _vm.MaxRowInGrid && !_vm.NewRefOnly)
            {
                _vm.populatePendingRefList(e.NewRowNo);
                if (_colRefNo >= 0)
                {
                    // UpdateColumnList indexes editable columns only, so the fixed SrNo column is
                    // subtracted: Ref No at grid col 1 becomes list index 0.
                    int refIceIdx = _colRefNo - grdPB.FixedCols;
                    grdPB.UpdateColumnList(refIceIdx, new List<string>(_vm.PendingRefsList));
                }
            }
        }

        /// <summary>Forwards cell text changes to the ViewModel; a Ref No change is committed immediately.</summary>
        private void grdPB_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_isPopulatingGrid) return;

            int rowIndex = e.p_Row;
            int gridCol = e.p_Col;
            string newText = e.p_Contents;

            // The grid can report edits on rows past the end of OrderReferences, so blank items
            // are appended until rowIndex is valid. With Count 2 and rowIndex 4, items with SrNo
            // 3, 4 and 5 are added.
            while (_vm.OrderReferences.Count <= rowIndex)
            {
                var newItem = _vm.initNewRow(_vm.OrderReferences.Count + 1);
                _vm.OrderReferences.Add(newItem);
            }

            int vmCol = gridColToVmCol(gridCol);

            // Ignore a repeated text change carrying the ref that was just committed.
            if (vmCol == 1 && _lastCommittedRefNo != null)
            {
                // The changed text may be a list entry, so only its extracted ref is compared,
                // ignoring case.
                string suspectRef = _vm.extractRefNoFromListItem(newText);
                if (string.IsNullOrEmpty(suspectRef))
                {
                    _lastCommittedRefNo = null;
                }
                else if (string.Equals(suspectRef, _lastCommittedRefNo,
                                       StringComparison.OrdinalIgnoreCase))
                {
                    // Repeat of the ref just committed: the ViewModel is not told again, and the
                    // following Ref No validation is let through once.
                    _refNoJustCommitted = true;   // mark so validateCol doesn't also block
                    return;
                }
                else
                {
                    _lastCommittedRefNo = null;
                }
            }

            _vm.onGridTextChanged(rowIndex, vmCol, newText);

            // When a Ref-No is entered, run the column entry-done logic right away and
            // write the filled row back into the grid.
            if (vmCol == 1 && !string.IsNullOrEmpty(newText))
            {
                // A Ref No commits at once, without waiting for the column exit, so the ViewModel
                // can fill the rest of the row before it is written back.
                _vm.onColEntryDone(rowIndex, vmCol);
                if (rowIndex < _vm.OrderReferences.Count)
                {
                    var cur = _vm.OrderReferences[rowIndex];
                    // Mark this specific Ref-No committed so the guarded handler above
                    // can ignore repeated events.
                    _lastCommittedRefNo = cur.RefNo;
                    // Suppress the next Ref No column validation once.
                    _refNoJustCommitted = true;
                    // Writing cells raises MyGridTextChanged again; the flag makes this handler
                    // return early so it does not recurse.
                    _isPopulatingGrid = true;
                    try
                    {
                        if (_colRefNo >= 0)
                            grdPB.SetGridText(rowIndex, _colRefNo, cur.RefNo ?? string.Empty);
                        if (_colQty >= 0)
                            grdPB.SetGridText(rowIndex, _colQty, cur.Qty.ToString("N2"));
                        if (_colAltQty >= 0)
                            grdPB.SetGridText(rowIndex, _colAltQty, cur.AltQty.ToString("N2"));
                        if (_colDueDate >= 0)
                            grdPB.SetGridText(rowIndex, _colDueDate,
                                cur.DueDate != DateTime.MinValue
                                    ? cur.DueDate.ToString("dd-MM-yyyy")
                                    : string.Empty);
                    }
                    finally
                    {
                        _isPopulatingGrid = false;
                    }
                }
            }
            else if (vmCol == 1 && string.IsNullOrEmpty(newText))
            {
                // A cleared Ref No resets both guards, so the next commit and the blank check both
                // apply again.
                _lastCommittedRefNo = null;
                _refNoJustCommitted = false;
            }
        }

        /// <summary>
        /// Populates grid rows from the ViewModel's OrderReferences collection.
        /// </summary>
        private void populateGridFromViewModel()
        {
            _isPopulatingGrid = true;
            try
            {
                int totalRows = _vm.MaxRowInGrid;
                int populatedRows = 0;

                // Write any pre-populated data into the grid
                if (_vm.OrderReferences != null && _vm.OrderReferences.Count > 0)
                {
                    // If OrderReferences is longer than the grid, the extra items are not shown
                    // and the SrNo fill loop below does nothing.
                    populatedRows = _vm.OrderReferences.Count;
                    int rowCount = 0;
                    foreach (var item in _vm.OrderReferences)
                    {
                        if (rowCount >= totalRows) break;
                        writeItemToGrid(rowCount, item);
                        rowCount++;
                    }
                }

                // Fill remaining empty rows with SrNo
                for (int i = populatedRows; i < totalRows; i++)
                {
                    grdPB.SetGridText(i, 0, (i + 1).ToString());
                }
            }
            finally
            {
                _isPopulatingGrid = false;
            }
        }

        /// <summary>Writes a single OrderReferenceItem into the BusyGrid using dynamic columns.</summary>
        private void writeItemToGrid(int rowIndex, OrderReferenceItem item)
        {
            // SrNo comes from the item rather than the row index, so it relies on the renumbering
            // done on delete.
            grdPB.SetGridText(rowIndex, 0, item.SrNo.ToString());
            if (_colRefNo >= 0) grdPB.SetGridText(rowIndex, _colRefNo, item.RefNo ?? string.Empty);
            if (_colQty >= 0) grdPB.SetGridText(rowIndex, _colQty, item.Qty.ToString("N2"));
            if (_colAltQty >= 0) grdPB.SetGridText(rowIndex, _colAltQty, item.AltQty.ToString("N2"));
            // DateTime.MinValue stands for no due date and is shown as an empty cell.
            if (_colDueDate >= 0) grdPB.SetGridText(rowIndex, _colDueDate, item.DueDate != System.DateTime.MinValue ? item.DueDate.ToString("dd-MM-yyyy") : string.Empty);
        }

        // ── Row-deletion sync ─────────────────────────────────────────────────────

        private void grdPB_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            int row = e.RowNo;
            // A deleted grid row with no ViewModel item behind it changes nothing.
            if (row >= 0 && row < _vm.OrderReferences.Count)
            {
                _vm.OrderReferences.RemoveAt(row);

                // Re-assign serial numbers so they stay contiguous: 1, 2, 3…
                for (int i = row; i < _vm.OrderReferences.Count; i++)
                    _vm.OrderReferences[i].SrNo = i + 1;

                // The total is recomputed because the removed quantity no longer counts.
                _vm.UpdateTotal();
            }
        }

        /// <summary>Commits the current cell editor before OK.</summary>
        private void OnBeforeOk(object sender, EventArgs e)
        {
            // The open editor is committed so its typed text reaches the ViewModel before OK
            // validates the rows.
            grdPB.ForceCommitCurrentEditor();
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
        }

        private void page_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 counts only without modifiers, while Escape counts with any. Both keys are marked
            // handled even when the command cannot run.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.OkCommand?.CanExecute(null) == true)
                    _vm.OkCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (_vm?.CancelCommand?.CanExecute(null) == true)
                    _vm.CancelCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
