using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Cost Centre Distribution entry page.  Enter keeps navigating grid
    /// cells through BusyGrid's built-in behaviour, and F2 is handled at the
    /// Page level as the explicit Save shortcut.
    /// </summary>
    public partial class FrmCCDetails : Page
    {
        private readonly FrmCCDetailsViewModel _vm;

        // ---------------------------------------------------------
        // m_udtCCDet is parallel to the grid's rows (indexed by row no, the
        // whole MaxRowInGrid) and is the source the per-row event handlers
        // see.  harvestGridIntoRows() snapshots it into _vm.Rows (the
        // CCDataDTO list GetData() returns).
        // ---------------------------------------------------------
        private const double GRID_HEIGHT = 238;
        private CCDataDTO[] m_udtCCDet;
        private QuaraNex m_CCNameEditor;              // editor of the Cost Centre column

        // Grid column indexes — col 0 = # is read-only; the data columns follow.
        private const int COL_CCNAME = 1;
        private const int COL_AMOUNT = 2;
        private const int COL_DC = 3;
        private const int COL_SHORTNAR = 4;
        private const int VK_RETURN = 0x0D;

        private bool _suppressGridEvents;   // true while loading rows
        private bool _harvestFailed;        // true when the last harvestGridIntoRows(true) detected bad data

        public FrmCCDetails()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            _vm = new FrmCCDetailsViewModel();
            _vm.HarvestRows = () =>
            {
                // Commit the open editor first so text typed but not yet committed reaches the
                // grid and m_udtCCDet before strict validation reads them.
                grdCC.ForceCommitCurrentEditor();
                harvestGridIntoRows(true); // user-triggered Ok/F2 Save — strict validation
                // False means strict validation rejected the rows and the warning has already been
                // shown.
                return !_harvestFailed;
            };
            this.DataContext = _vm;

            initializeGrid();

            // F2 = Save shortcut (Enter stays grid nav).
            this.PreviewKeyDown += page_PreviewKeyDown;

            Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued at Loaded priority so focus and cursor placement happen after the grid is
            // laid out.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                grdCC.Focus();
                // Cost Centre column is the first writable cell.
                grdCC.PositionCursorOnCell(0, 1);
            }), System.Windows.Threading.DispatcherPriority.Loaded);

            // Build the total row once the grid layout is measured, and
            // whenever the user drags a column divider.
            Dispatcher.BeginInvoke(new Action(BuildTotalsRow), System.Windows.Threading.DispatcherPriority.Loaded);
            // The final true also delivers drag completions the grid has already marked handled,
            // so resizing a column rebuilds the totals.
            grdCC.dg?.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent,
                new System.Windows.Controls.Primitives.DragCompletedEventHandler((s, args) =>
                {
                    Dispatcher.BeginInvoke(new Action(BuildTotalsRow), System.Windows.Threading.DispatcherPriority.Loaded);
                }), true);
        }

        /// <summary>
        /// Builds a single total row below the datagrid whose columns match
        /// the DataGrid's actual column widths.
        /// </summary>
        private void BuildTotalsRow()
        {
            // Cleared first so a rebuild after a column drag doesn't append a second set of cells.
            TotalsPanel.Children.Clear();

            var dg = FindChild<System.Windows.Controls.DataGrid>(grdCC);
            if (dg == null) return;

            for (int i = 0; i < dg.Columns.Count; i++)
            {
                // ActualWidth is 0 until the column is measured. The declared width is used until
                // then.
                double w = dg.Columns[i].ActualWidth > 0
                    ? dg.Columns[i].ActualWidth
                    : dg.Columns[i].Width.Value;

                // Only Amount and D/C show totals. Other columns get spacers so the totals line up
                // under their grid columns.
                if (i == COL_AMOUNT || i == COL_DC)
                {
                    var tb = new TextBlock
                    {
                        Width = w,
                        FontWeight = FontWeights.SemiBold,
                        TextAlignment = i == COL_AMOUNT ? TextAlignment.Right : TextAlignment.Left,
                        Padding = new Thickness(16, 0, 16, 0)
                    };
                    tb.SetResourceReference(TextBlock.ForegroundProperty, "ThmTextPrimary");
                    tb.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(
                        i == COL_AMOUNT ? "TotalText" : "TotalTypeText"));
                    TotalsPanel.Children.Add(tb);
                }
                else
                {
                    // Pad column — transparent spacer at grid column width.
                    TotalsPanel.Children.Add(new Border { Width = w });
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first match at any depth.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed) return typed;
                var found = FindChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        // ============================================================
        // Public surface — host calls SetData / GetData.
        // ============================================================

        public FrmCCDetailsViewModel ViewModel => _vm;

        public bool EntryDone => _vm.EntryDone;

        public void SetData(string accountName,
                            double amount,
                            IEnumerable<CCDataDTO> existingRows,
                            int vchType = 0,
                            bool invVch = false,
                            double amount2 = 0,
                            int vchSeriesCode = 0,
                            ControlMastersInVchDTO controlMasters = null)
        {
            _vm.SetData(accountName, amount, existingRows, vchType, invVch, amount2, vchSeriesCode, controlMasters);
            // The grid's row count isn't known until SetData has resolved
            // MaxRowInGrid — grow it here before the rows are painted.
            if (_vm.MaxRowInGrid > grdCC.RowCount)
            {
                int oldCount = grdCC.RowCount;
                grdCC.AppendRows(_vm.MaxRowInGrid - oldCount);
                // The # column numbers the new rows from 1, continuing after the existing ones.
                for (int rr = oldCount; rr < _vm.MaxRowInGrid; rr++)
                    grdCC.SetGridText(rr, 0, (rr + 1).ToString());
            }
            loadRowsIntoGrid();
        }

        public List<CCDataDTO> GetData() => _vm.GetData();

        // ============================================================
        // Grid setup — LoadColumns + AssignEditors + event wiring.
        // ============================================================

        private void initializeGrid()
        {
            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#",             Width = 50 },
                new GridColDef { Name = "Cost Centre",   Width = 240, EditorType = "QuaraNex", Hint = "Select Cost Centre",
                                 HasList = true, BoxType = 5, MaxChar = 40, MasterType = MasterConstants.CC_MAST, RecType = 5,
                                 MaxElmt = 10, ShowAllMasters = false, ShowListAtStartup = true },
                new GridColDef { Name = "Amount ( Rs. )", Width = 130, Hint = "0.00",        BoxType = 1 },
                new GridColDef { Name = "D/C",            Width = 70,  Hint = "D/C", MaxChar = 1, BoxType = 7 },
                new GridColDef { Name = "Short Narration", Width = 200, Hint = "Enter Narration", BoxType = 0 }
            };

            // Fix the grid height and seed all rows up-front so the
            // blank padding rows are visible.
            grdCC.GridHeight = GRID_HEIGHT;
            // Rows are seeded before SetData knows the real maximum; SetData appends more if
            // needed.
            int rows = _vm.resolveMaxRows(0);
            grdCC.AddRows(rows);

            // Column 0 (#) is configured separately; LoadColumns configures
            // columns 1-4 here.
            grdCC.LoadColumns(columns.GetRange(1, columns.Count - 1));
            grdCC.SetColumnHeader(0, "#");
            grdCC.SetColumnWidth(0, 50);
            for (int rr = 0; rr < rows; rr++) grdCC.SetGridText(rr, 0, (rr + 1).ToString());
            grdCC.FixedCols = 1;               // # frozen on the left
            grdCC.RefreshGridWidth(40);

            // Own instance of the Cost Centre editor so we can read/configure it.
            m_CCNameEditor = new QuaraNex
            {
                BoxType = 5,                      // CCName
                Hint = "Select Cost Centre",
                MaxChar = 40,
                MasterType = MasterConstants.CC_MAST
            };
            // Unsubscribe before subscribing so running this setup again never attaches a handler
            // twice.
            m_CCNameEditor.PreviewKeyDown -= ccNameEditor_PreviewKeyDown;
            m_CCNameEditor.PreviewKeyDown += ccNameEditor_PreviewKeyDown;

            grdCC.AssignEditors(new List<QuaraNex>
            {
                m_CCNameEditor,
                new QuaraNex { BoxType = 1, Hint = "0.00" },                       // Amount
                new QuaraNex { BoxType = 7, Hint = "D/C", MaxChar = 1 },           // D/C
                new QuaraNex { BoxType = 0, Hint = "Enter Narration" }             // Short Narration
            });

            grdCC.MyGridTextChanged -= grdCC_MyGridTextChanged;
            grdCC.MyGridTextChanged += grdCC_MyGridTextChanged;

            grdCC.MyColEntryDone -= grdCC_MyColEntryDone;
            grdCC.MyColEntryDone += grdCC_MyColEntryDone;

            grdCC.MyRowDeleted -= grdCC_MyRowDeleted;
            grdCC.MyRowDeleted += grdCC_MyRowDeleted;

            grdCC.ValidateCol -= grdCC_ValidateCol;
            grdCC.ValidateCol += grdCC_ValidateCol;

            // An empty Cost Centre cell must not be skipped as a non-editable column.
            grdCC.AutoSkipNonEditableOnEntry = false;

            grdCC.MyCanEditCol -= grdCC_MyCanEditCol;
            grdCC.MyCanEditCol += grdCC_MyCanEditCol;

            grdCC.KeyDown -= grdCC_KeyDown;
            grdCC.KeyDown += grdCC_KeyDown;
        }

        private void grdCC_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
            if (e.KeyCode != VK_RETURN || e.Shift != 0) return;
            // While the Cost Centre editor has focus, its own PreviewKeyDown decides what Enter
            // does.
            if (m_CCNameEditor != null && m_CCNameEditor.IsKeyboardFocusWithin) return; // own-editor handler owns it
            var dg = grdCC.dg;
            if (dg?.CurrentCell.Column == null) return;
            int colNo = dg.Columns.IndexOf(dg.CurrentCell.Column);
            if (colNo != COL_CCNAME) return;
            // Enter on the Cost Centre cell starts editing by feeding a space into the grid.
            e.Handled = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The space goes through text input so the grid opens the cell's editor as if the
                // user had typed.
                System.Windows.Input.TextCompositionManager.StartComposition(
                    new System.Windows.Input.TextComposition(
                        System.Windows.Input.InputManager.Current, dg, " "));
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        // Own-editor PreviewKeyDown: Enter with the list hidden and no text opens the list;
        // otherwise Enter is left to the list or the grid.
        private void ccNameEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Return) return;
            if (Keyboard.Modifiers != ModifierKeys.None) return;
            if (m_CCNameEditor == null) return;
            var list = m_CCNameEditor.GetListBox();
            if (list != null && list.IsVisible) return;           // list already shown → leave Enter to it
            // With text present, Enter passes on so the grid can move to the next cell.
            if (!string.IsNullOrWhiteSpace(m_CCNameEditor.GetInnerText())) return; // text → grid handler navigates
            m_CCNameEditor.ShowList(false);                          // no text → show the list
            e.Handled = true;
        }

        // Cancel a jump into a row when the PREVIOUS row isn't complete — every
        // cost-centre entry needs a CC name AND an amount.
        private void grdCC_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Before SetData there is no model to check, so every move is allowed.
            if (m_udtCCDet == null) return;
            // Row 0 has no previous row, so the first row is always enterable.
            int prevRow = e.RowNo - 1;                 // the row we're leaving
            if (prevRow < 0 || prevRow >= m_udtCCDet.Length) return;
            CCDataDTO prev = m_udtCCDet[prevRow];
            int srNo = prevRow + 1;
            // A missing name is looked up as an empty string, and a code of 0 or less counts as
            // not found.
            if ((MasterHelper.masterName2CodeIfExist(
                    (prev?.CCName ?? "").Trim(), (int)MasterType.CostCentre) <= 0L))
            {
                e.Cancel = true;
                e.strError = "Invalid Cost Centre Name (S.No. - " + srNo + ")";
            }
            else if (CommonFnc.IfZero(prev.AmtMainCur))
            {
                e.Cancel = true;
                e.strError = "Invalid Amount ( S.No. - " + srNo + " )";
            }
            if (!e.Cancel) return;
            // Reposition after the grid has finished cancelling the move; an immediate call would
            // be undone by it.
            Dispatcher.BeginInvoke(new Action(() => // posn cursor back on the flagged row
            {
                grdCC.PositionCursorOnCell(prevRow, 1);
                return;
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        // Validation on leaving the Cost Centre or Amount column.
        private void grdCC_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (m_udtCCDet == null) return;
            if (e.p_RowNo < 0 || e.p_RowNo >= m_udtCCDet.Length) return;
            CCDataDTO prevCost = m_udtCCDet[e.p_RowNo];

            if (e.p_ColNo == COL_CCNAME)
            {
                string liveCCNameText = liveCellText(e.p_RowNo, e.p_ColNo);
                if (string.IsNullOrWhiteSpace(liveCCNameText))
                {
                    // A row with both name and amount empty may be left. A blank name with an
                    // amount is still rejected.
                    if (prevCost == null || Math.Abs(prevCost.AmtMainCur) < 0.005)
                        return;   // blank-AND-zero-amount → allow move
                }
                if (MasterHelper.masterName2CodeIfExist((liveCCNameText ?? "").Trim(),
                        (int)MasterType.CostCentre) <= 0L)
                {
                    e.Cancel = true;
                    return;
                }

                // The same Cost Centre can't repeat — the message shows before leaving the cell.
                string dupCCErr;
                // Duplicate check gets the 1-based row number.
                if (!_vm.CheckCCMasterControl(liveCCNameText.Trim(), e.p_RowNo + 1, out dupCCErr))
                {
                    e.Cancel = true;
                    PopupService.Instance.ShowWarning("Invalid Entry", dupCCErr,
                        () => grdCC.PositionCursorOnCell(e.p_RowNo, COL_CCNAME));
                }
                return;
            }

            // Amount column: amount required when a name exists.
            if (e.p_ColNo != COL_AMOUNT) return;
            // This reads the stored Cost Centre text, not the live editor, because the name column
            // is no longer being edited.
            string nameThisRow = grdCC.GetGridText(e.p_RowNo, COL_CCNAME);
            if (string.IsNullOrWhiteSpace(nameThisRow)) return;       // no cost centre → nothing to validate
            if (CommonFnc.IfZero(CommonFnc.text2Dbl(liveCellText(e.p_RowNo, e.p_ColNo))))
            {
                e.Cancel = true;
                PopupService.Instance.ShowWarning("Invalid Entry", "Invalid Amount",
                    () => grdCC.PositionCursorOnCell(e.p_RowNo, COL_AMOUNT));
            }
        }

        /// <summary>
        /// Return the in-progress text for a cell, preferring the live editor
        /// text when that cell is actively being edited (after refreshing the
        /// editor's values).  Falls back to the stored grid cell value.
        /// </summary>
        private string liveCellText(int rowNo, int colNo)
        {
            if (grdCC.CurrentEditRow == rowNo && grdCC.CurrentEditCol == colNo)
            {
                // Editors are indexed from the first non-fixed column. With FixedCols = 1, grid
                // column 2 (Amount) maps to editor 1.
                var liveEditor = grdCC.GetEditor(colNo - grdCC.FixedCols);
                if (liveEditor != null)
                {
                    liveEditor.UpdateTextBoxVals();
                    // Prefer the grid's active editor text and fall back to the editor's Text.
                    string liveText = grdCC.GetActiveEditorText() ?? liveEditor.Text;
                    if (liveText != null) return liveText;
                }
            }
            return grdCC.GetGridText(rowNo, colNo) ?? "";
        }

        // Shift the model array + reharvest when a row is deleted.
        private void grdCC_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (m_udtCCDet == null) return;
            if (e.RowNo < 0 || e.RowNo >= m_udtCCDet.Length) return;

            // Close the gap left by the deleted row and renumber. Deleting index 1 of four moves
            // indexes 2 and 3 to 1 and 2 (SrNo 2 and 3), and the last slot becomes empty.
            for (int i = e.RowNo; i < m_udtCCDet.Length - 1; i++)
            {
                m_udtCCDet[i] = m_udtCCDet[i + 1];
                if (m_udtCCDet[i] != null) m_udtCCDet[i].SrNo = i + 1;
            }
            m_udtCCDet[m_udtCCDet.Length - 1] = null;

            harvestGridIntoRows();
            _vm.UpdateTotal();
        }

        // When the cost centre is entered on a row whose amount is blank (or
        // zero), auto-fill the amount with the remaining unadjusted balance.
        private void grdCC_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (e.p_Col != COL_CCNAME)
                return;
            if (string.IsNullOrWhiteSpace((grdCC.GetGridText(e.p_Row, COL_CCNAME) ?? "").Trim()))
                return;
            double amtThisRow;
            double.TryParse((grdCC.GetGridText(e.p_Row, COL_AMOUNT) ?? "").Trim(), out amtThisRow);
            // Auto-fill runs only when the row has no amount yet. An unparsable Amount cell leaves
            // TryParse at 0, so it counts as blank and gets overwritten.
            if (Math.Abs(amtThisRow) > 0.004)
                return;
            // Harvest first so UnadjustedAmount works from the rows as they stand now. Harvest
            // again after the fill so totals include the new amount.
            harvestGridIntoRows();
            double unadjBal = _vm.UnadjustedAmount();
            if (Math.Abs(unadjBal) < 0.005)
                return;
            // The unadjusted balance splits into a size and a side. -250 fills 250.00 / "D"; +100
            // fills 100.00 / "C".
            grdCC.SetGridText(e.p_Row, COL_AMOUNT, Math.Abs(unadjBal).ToString("0.00"));
            grdCC.SetGridText(e.p_Row, COL_DC, unadjBal < 0 ? "D" : "C");                // D for debit
            harvestGridIntoRows();
            _vm.UpdateTotal();
        }

        // Populate the grid's cells from _vm.Rows on load; the remaining
        // MaxRowInGrid slots are blanked.
        private void loadRowsIntoGrid()
        {
            var source = new List<CCDataDTO>(_vm.Rows);
            // A fresh array drops all previous per-row state. Its length sets the index range
            // every handler checks against.
            m_udtCCDet = new CCDataDTO[_vm.MaxRowInGrid];
            // SetGridText fires MyGridTextChanged. Without this flag every cell written would
            // trigger a harvest of a half-filled model.
            _suppressGridEvents = true;
            try
            {
                for (int ii = 0; ii < _vm.MaxRowInGrid; ii++)
                {
                    if (ii < source.Count && source[ii] != null)
                    {
                        CCDataDTO rec = source[ii];
                        m_udtCCDet[ii] = new CCDataDTO
                        {
                            SrNo = ii + 1,
                            CCName = rec.CCName,
                            AccName = rec.AccName,
                            AmtMainCur = rec.AmtMainCur,
                            ShortNar = rec.ShortNar,
                            VchType = rec.VchType
                        };
                        grdCC.SetGridText(ii, COL_CCNAME, rec.CCName ?? "");
                        // The display is unsigned and the sign goes to D/C. -75.5 shows 75.50 /
                        // "D"; zero shows 0.00 / "C".
                        grdCC.SetGridText(ii, COL_AMOUNT, Math.Abs(rec.AmtMainCur).ToString("0.00"));
                        grdCC.SetGridText(ii, COL_DC, rec.AmtMainCur < 0 ? "D" : "C");
                        grdCC.SetGridText(ii, COL_SHORTNAR, rec.ShortNar ?? "");
                    }
                    else
                    {
                        grdCC.SetGridText(ii, 1, "");
                        grdCC.SetGridText(ii, 2, "");
                        grdCC.SetGridText(ii, 3, "");
                        grdCC.SetGridText(ii, 4, "");
                    }
                }
            }
            finally
            {
                _suppressGridEvents = false;
            }
            _vm.UpdateTotal();
        }

        private void harvestGridIntoRows(bool validateRows = false)
        {
            _vm.Rows.Clear();
            if (m_udtCCDet == null) return;
            // Walk m_udtCCDet from the last row up.  A blank row is one that is
            // null OR whose cost-centre name is empty while its amount is zero.
            // Trailing blank rows are skipped; a blank row between data rows is
            // an error under strict validation.
            int iLastConstructed = Math.Min(_vm.MaxRowInGrid, m_udtCCDet.Length);
            bool sawHarvestRow = false;
            // The walk runs bottom-up, so trailing blank rows are passed over before any data row
            // is seen. A blank row found after a data row therefore lies between data rows.
            for (int ii = iLastConstructed - 1; ii >= 0; ii--)
            {
                var src = m_udtCCDet[ii];
                if (src == null
                    || (string.IsNullOrWhiteSpace(src.CCName) && Math.Abs(src.AmtMainCur) < 0.005))
                {
                    if (sawHarvestRow && validateRows)
                    {
                        PopupService.Instance.ShowWarning("Invalid Entry",
                            $"Row No. - {ii + 1} is blank.", null);
                        // Nothing is kept from a rejected harvest, so callers never get a partial
                        // list.
                        _vm.Rows.Clear(); // discard the harvest
                        _harvestFailed = true;
                        return;
                    }

                    continue;
                }
                sawHarvestRow = true;
                string err;
                if (validateRows && !validCCData(src, ii + 1, out err))
                {
                    PopupService.Instance.ShowWarning("Invalid Entry", err, null);
                    _vm.Rows.Clear();
                    _harvestFailed = true;
                    return;
                }
                // Insert at the front to restore top-down order after the bottom-up walk. SrNo
                // keeps the grid position, so it can have gaps when blank rows are not rejected.
                _vm.Rows.Insert(0, new CCDataDTO
                {
                    SrNo = ii + 1,
                    CCName = src.CCName,
                    AccName = _vm.AccountName,
                    AmtMainCur = src.AmtMainCur,
                    ShortNar = src.ShortNar,
                    VchType = _vm.VchType
                });
            }
            // The flag is cleared only when a harvest runs to the end. The early return on a null
            // model leaves its previous value.
            _harvestFailed = false;
        }

        // Strict per-row validation: the row's cost-centre name must be a real
        // master and its amount non-zero.
        private static bool validCCData(CCDataDTO row, int srNo, out string error)
        {
            error = "";
            // A null row returns true with an empty error.
            if (row == null) return true; // harvest loop only passes non-null; defensive for callers
            if (MasterHelper.masterName2CodeIfExist((row.CCName ?? "").Trim(), (int)MasterType.CostCentre) <= 0L)
            {
                error = $"Invalid Cost Centre Name (S.No. - {srNo})";
                return false;
            }
            // Amounts below 0.005 round to 0.00 at two decimals, so they count as zero.
            if (Math.Abs(row.AmtMainCur) < 0.005)
            {
                error = $"Invalid Amount ( S.No. - {srNo} )";
                return false;
            }
            return true;
        }

        // ============================================================
        // Grid event handlers
        // ============================================================

        private void grdCC_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_suppressGridEvents) return;
            if (m_udtCCDet == null) return;
            if (e.p_Row < 0 || e.p_Row >= m_udtCCDet.Length) return;

            // A row typed into for the first time gets its DTO created here.
            var src = m_udtCCDet[e.p_Row] ?? (m_udtCCDet[e.p_Row] = new CCDataDTO());
            string value = e.p_Contents ?? "";

            switch (e.p_Col)
            {
                case 1: src.CCName = value; break;
                case 2:
                    double d; double.TryParse(value.Trim(), out d);
                    // The amount is stored signed: the Amount cell holds the size and D/C gives
                    // the sign. Typing 150 with D/C "D" stores -150; with "C" or a blank D/C it
                    // stores +150.
                    src.AmtMainCur = Math.Abs(d);
                    // Negative when D/C = "D".
                    if ((grdCC.GetGridText(e.p_Row, 3) ?? "").Trim().ToUpper() == "D")
                        src.AmtMainCur = -src.AmtMainCur;
                    _vm.UpdateTotal();
                    break;
                case 3:
                    // Changing D/C re-signs the amount already stored rather than reading the
                    // Amount cell again. Switching a row holding -150 to "C" gives +150.
                    src.AmtMainCur = Math.Abs(src.AmtMainCur);
                    if (value.Trim().ToUpper() == "D") src.AmtMainCur = -src.AmtMainCur;
                    _vm.UpdateTotal();
                    break;
                case 4: src.ShortNar = value; break;
            }

            // Re-harvest on name, amount or side changes so _vm.Rows and the totals follow every
            // edit. Narration changes skip this.
            if (e.p_Col == COL_AMOUNT || e.p_Col == COL_DC || e.p_Col == COL_CCNAME)
            {
                harvestGridIntoRows();
                _vm.UpdateTotal();
            }
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = Save.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is consumed even when the command can't run, so it never reaches the grid.
                if (_vm.OkCommand != null && _vm.OkCommand.CanExecute(null))
                    _vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
