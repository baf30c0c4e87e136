/*
 * Presents a grid for entering an opening balance per branch. A fixed-size array of DTOs is kept
 * in step with the grid row by row, and its signed sum goes to the view model as the running
 * total. The constructor creates the view model, hooks its save and close events, and builds the
 * columns and rows; on Loaded it copies the view model's existing branch collection into the grid.
 * Grid events update the array (debit stored negative, credit positive) and recompute the total,
 * and before a save the array is validated bottom-up and its non-blank rows are written back to
 * the view model. setupGrid must allocate the array before any handler or restore does work, so
 * each of them returns early while it is null.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Branch-wise Opening Balance for an account.
    /// Used both as a popup and as a standalone page.
    /// </summary>
    public partial class frmBranchwiseOpBal : Page
    {
        // ── MultiCurrency flag ───────────────────────────────────────────────
        private bool m_MultiCurrency = false;

        // ── UDT array (one slot per visible grid row) ────────────────────────
        private AccOpBalMultiCurrDTO[] m_udtAccOpBal;

        // Grid column names
        private const string COL_SN         = "#";
        private const string COL_BRANCH     = "Branch";
        private const string COL_ALT_OPBAL  = "AltOpBal";   // multi-currency only
        private const string COL_DC         = "DC";
        private const string COL_BASE_OPBAL = "BaseOpBal";

        // Maximum rows from DB config
        private int _gridRowCount = 0;
        /// <summary>
        /// Every loop, bound check and the array length use this value, so grid rows and array
        /// slots stay one-to-one. It is replaced only by a positive value from the repository in
        /// setupGrid.
        /// </summary>
        private int MAX_ROW_INGRID = 128; // default; overridden from DB settings

        // Map from logical column name → Grid column index (built at setup time)
        private readonly Dictionary<string, int> _colIndex = new Dictionary<string, int>();

        /// <summary>
        /// Resolved on each access and null whenever DataContext is not this view model type, which
        /// is why callers use null-conditional access.
        /// </summary>
        private frmBranchwiseOpBalViewModel vm => DataContext as frmBranchwiseOpBalViewModel;

        // ── Constructor ──────────────────────────────────────────────────────
        public frmBranchwiseOpBal() : this(false) { }

        /// <summary>
        /// When asPopup is true the page is marked as popup mode in the view model, gets a
        /// transparent background, and does not navigate back when a close is requested.
        /// </summary>
        public frmBranchwiseOpBal(bool asPopup)
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            DataContext = new frmBranchwiseOpBalViewModel();

            if (vm != null)
            {
                vm.IsPopupMode = asPopup;
                vm.CloseRequested += onCloseRequested;
                // Grid → UDT flush on save
                vm.BeforeSave += (s, e) =>
                {
                    // A false return from gridUDT2Col (a blank gap or an invalid row) cancels the
                    // save and leaves BranchwiseCurCol unassigned.
                    if (!gridUDT2Col()) { e.Cancel = true; return; }
                };
            }

            if (asPopup)
                Background = Brushes.Transparent;

            // Handlers are attached before setupGrid, and each of them ignores events while the
            // row array is still null.
            setupGridEventHandlers();

            setupGrid();

            // Restore previously entered branches and focus grid after page renders
            Loaded += (s, e) =>
            {
                // Runs after setupGrid has allocated the array. A null collection leaves the grid
                // as built.
                col2GridUDT(vm?.BranchwiseCurCol);
                Dispatcher.BeginInvoke(new Action(() => GrdOpBal.Focus()),
                    DispatcherPriority.Loaded);
            };
        }

        // ── Grid events ──────────────────────────────────────────────────────
        private void setupGridEventHandlers()
        {
            GrdOpBal.MyGridTextChanged   += GrdOpBal_MyGridTextChanged;
            GrdOpBal.MyColEntryDone      += GrdOpBal_MyColEntryDone;
            GrdOpBal.ValidateCol         += GrdOpBal_ValidateCol;
            GrdOpBal.ValidateRow         += GrdOpBal_ValidateRow;
            GrdOpBal.MyRowDeleted        += GrdOpBal_MyRowDeleted;
            GrdOpBal.MyCanEditCol        += GrdOpBal_MyCanEditCol;
        }

        // ── Grid setup ───────────────────────────────────────────────────────
        private void setupGrid()
        {
            // Load MAX_ROW_INGRID from DB settings (falls back to 128 if unavailable)
            try
            {
                // Any exception, a null result or a non-positive MaxItem keeps the 128 default.
                var maxElmt = ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>().getMaxElmtInGrid();
                if (maxElmt != null && maxElmt.MaxItem > 0)
                    MAX_ROW_INGRID = maxElmt.MaxItem;
            }
            catch { } // keep default on any error

            // Column 0 (S.N.) is the single fixed column. LoadColumns and the editor list cover
            // only the columns after it.
            GrdOpBal.FixedCols   = 1;
            GrdOpBal.GridHeight  = 300;

            // Used only in the base column header, falling back to "Rs." when no symbol is
            // configured.
            string curSymbol = string.IsNullOrEmpty(CompSettings.CurSymbol) ? "Rs." : CompSettings.CurSymbol;

            _colIndex.Clear();
            // ci advances once per added column, so _colIndex matches grid positions. Without
            // multi-currency, Branch=1, DC=2 and BaseOpBal=3; with it, AltOpBal takes 2 and the
            // other two shift to 3 and 4.
            int ci = 0;
            var cols = new List<GridColDef>();
            // One editor per non-S.N. column, in the same order as cols. This matches the editor
            // index that ValidateCol computes as column minus FixedCols.
            var textBoxes = new List<QuaraNex>();

            // ── Col 0: S.N. ──────────────────────────────────────────────────
            cols.Add(new GridColDef
            {
                Name = COL_SN, Width = 60, IsReadOnly = true,
                Alignment = TextAlignment.Center
            });
            _colIndex[COL_SN] = ci++;

            // ── Col 1: Branch (master picker) ─────────────────────────────────
            cols.Add(new GridColDef
            {
                Name = COL_BRANCH, Width = 240,
                BoxType        = 5,
                HasList        = true,
                MasterType     = MasterConstants.BRANCH_MAST,
                RecType        = 59,
                MaxChar        = 20,
                MaxElmt        = 5,
                ShowAllMasters = false,
                ShowListAtStartup = true,
                Alignment      = TextAlignment.Left,
                Hint           = "Enter Branch Name"
            });
            textBoxes.Add(new QuaraNex { Hint = "Enter Branch Name" });
            _colIndex[COL_BRANCH] = ci++;

            // ── Alternate Currency column (multi-currency only) ───────────────
            if (m_MultiCurrency)
            {
                // Added only when m_MultiCurrency is set. Otherwise COL_ALT_OPBAL gets no entry in
                // _colIndex, and getColIdx returns -1 for it.
                cols.Add(new GridColDef
                {
                    Name = "Op. Bal", Width = 130,
                    BoxType = 1,
                    Hint = "0.00",
                    MaxChar = 16, MaxDecimal = CompSettings.CurDecimal,
                    AllowNegative = false,
                    Alignment = TextAlignment.Right
                });
                textBoxes.Add(new QuaraNex { Hint = "0.00" });
                _colIndex[COL_ALT_OPBAL] = ci++;
            }

            // ── D/C direction ─────────────────────────────────────────────────
            cols.Add(new GridColDef { Name = "D/C", Width = 70, BoxType = 7, MaxChar = 1, Alignment = TextAlignment.Center });
            textBoxes.Add(new QuaraNex());
            _colIndex[COL_DC] = ci++;

            // ── Base currency OpBal column ────────────────────────────────────
            cols.Add(new GridColDef
            {
                Name = $"Op Bal. ({curSymbol})", Width = 150,
                BoxType = 1,
                Hint = "0.00",
                MaxChar = 16, MaxDecimal = CompSettings.CurDecimal,
                AllowNegative = false,
                Alignment = TextAlignment.Right
            });
            textBoxes.Add(new QuaraNex { Hint = "0.00" });
            _colIndex[COL_BASE_OPBAL] = ci++;

            // ── Apply to BusyGrid ─────────────────────────────────────────────
            int totalRows = MAX_ROW_INGRID;
            GrdOpBal.AddRows(totalRows);
            _gridRowCount = totalRows;
            // Each slot starts with its 1-based serial and an empty branch and D/C, so blankEntry
            // treats untouched rows as blank.
            m_udtAccOpBal = new AccOpBalMultiCurrDTO[MAX_ROW_INGRID];
            for (int i = 0; i < MAX_ROW_INGRID; i++)
                m_udtAccOpBal[i] = new AccOpBalMultiCurrDTO { SrNo = i + 1, BranchName = "", DCType = "" };

            // Compute total grid width including S.N. column
            double totalWidth = 0;
            foreach (var c in cols) totalWidth += c.Width;
            // Without multi-currency the widths sum to 60+240+70+150 = 520, which gives 540 with
            // the scrollbar padding.
            GrdOpBal.GridWidth = (int)totalWidth + 20; // extra padding for vertical scrollbar

            // Load columns (skipping S.N. col at index 0)
            GrdOpBal.LoadColumns(cols.GetRange(1, cols.Count - 1));
            // S.N. is not passed to LoadColumns, so its header and width are set directly on
            // column 0.
            GrdOpBal.SetColumnHeader(0, COL_SN);
            GrdOpBal.SetColumnWidth(0, 60);

            // Fill S.N. for all rows
            for (int r = 0; r < totalRows; r++)
                GrdOpBal.SetGridText(r, 0, (r + 1).ToString());

            GrdOpBal.AssignEditors(textBoxes);
        }

        // ── Column index helper ───────────────────────────────────────────────
        /// <summary>
        /// Returns the zero-based Grid column index for the given logical column name,
        /// or -1 if the column was not created (e.g. AltOpBal when multi-currency is off).
        /// </summary>
        private int getColIdx(string colName)
        {
            return _colIndex.TryGetValue(colName, out int idx) ? idx : -1;
        }

        // ── Grid event handlers ───────────────────────────────────────────────

        /// <summary>Keep m_udtAccOpBal in sync as the user types.</summary>
        private void GrdOpBal_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Rows outside the array are ignored; the same bound guards every row handler.
            if (m_udtAccOpBal == null || e.p_Row < 0 || e.p_Row >= MAX_ROW_INGRID) return;
            var udt = m_udtAccOpBal[e.p_Row];

            // Each test compares against the index built in setupGrid, so a column absent from
            // _colIndex (-1) cannot match a real column.
            if (e.p_Col == getColIdx(COL_SN))
            {
                if (int.TryParse(e.p_Contents, out int sn)) udt.SrNo = sn;
            }
            else if (e.p_Col == getColIdx(COL_BRANCH))
            {
                // Choosing a branch stamps the currency name (the view model name, else the
                // company symbol) and clears any alternate-currency amount.
                udt.BranchName = e.p_Contents ?? "";
                udt.Name       = vm?.m_CurName ?? CompSettings.CurSymbol;
                udt.AltCurOpBal = 0;
            }
            else if (e.p_Col == getColIdx(COL_DC))
            {
                var nextDC = (e.p_Contents ?? "").Trim().ToUpperInvariant();
                udt.DCType = nextDC;
                // Re-signs existing amounts to follow the new direction: "D" makes them negative
                // and anything else makes them positive. A zero base balance is left alone. For
                // example, 500 entered under C becomes -500 when D/C changes to D.
                if (nextDC == "D")
                {
                    udt.AltCurOpBal = -Math.Abs(udt.AltCurOpBal);
                    if (!CommonFnc.IfZero(udt.BaseCurOpBal))
                        udt.BaseCurOpBal = -Math.Abs(udt.BaseCurOpBal);
                }
                else
                {
                    udt.AltCurOpBal = Math.Abs(udt.AltCurOpBal);
                    if (!CommonFnc.IfZero(udt.BaseCurOpBal))
                        udt.BaseCurOpBal = Math.Abs(udt.BaseCurOpBal);
                }
                updateTotal();
            }
            else if (e.p_Col == getColIdx(COL_BASE_OPBAL))
            {
                // The cell holds an unsigned amount, and the sign comes from the row's D/C. For
                // example, "250.00" with DCType "D" stores -250.
                udt.BaseCurOpBal = Math.Abs(CommonFnc.text2Dbl(e.p_Contents));
                if (udt.DCType == "D") udt.BaseCurOpBal = -udt.BaseCurOpBal;
                updateTotal();
            }
        }

        /// <summary>Auto-set D/C from ViewModel.DefaultDCType when Branch column is completed.</summary>
        private void GrdOpBal_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (m_udtAccOpBal == null || e.p_Row < 0 || e.p_Row >= MAX_ROW_INGRID) return;

            // Completing the branch fills D/C only if the row has none yet, so a direction the
            // user already chose is kept.
            if (e.p_Col == getColIdx(COL_BRANCH))
            {
                if (string.IsNullOrEmpty(m_udtAccOpBal[e.p_Row].DCType))
                {
                    // Prefer the default D/C type; fall back to the OpBal sign, else debit.
                    string dcDef = vm?.m_DefaultDCType ?? "";
                    // Fallback order is the view model default, then the sign of the current total
                    // OpBal via dcStr, then "D". For example, OpBal -700 with no default gives
                    // "D".
                    if (string.IsNullOrEmpty(dcDef))
                        dcDef = (vm != null && !CommonFnc.IfZero(vm.OpBal)) ? dcStr(vm.OpBal) : "D";
                    GrdOpBal.SetGridText(e.p_Row, getColIdx(COL_DC), dcDef);
                }
            }
            else if (e.p_Col == getColIdx(COL_DC) || e.p_Col == getColIdx(COL_BASE_OPBAL))
            {
                // Recomputes the total when editing of an amount or direction finishes, in
                // addition to the updates made while typing.
                updateTotal();
            }
        }

        /// <summary>Cancel Branch cell when BranchName is not found in master.</summary>
        private void GrdOpBal_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (m_udtAccOpBal == null || e.p_RowNo < 0 || e.p_RowNo >= MAX_ROW_INGRID) return;

            // Determine contents — may require flushing the Busy custom editor first
            string txt = null;
            // While this cell is being edited, its text is read from the active editor first. The
            // stored grid text is used only when the editor returns null or another cell is
            // active.
            if (GrdOpBal.CurrentEditRow == e.p_RowNo && GrdOpBal.CurrentEditCol == e.p_ColNo)
                txt = GrdOpBal.GetActiveEditorText();
            if (txt == null)
                txt = GrdOpBal.GetGridText(e.p_RowNo, e.p_ColNo) ?? "";

            if (e.p_ColNo == getColIdx(COL_BRANCH))
            {
                // The trimmed text must match an existing branch master name; otherwise the cell
                // edit is cancelled.
                if (!MasterHelper.MasterNameExist(txt.Trim(), MasterConstants.BRANCH_MAST, false))
                    e.Cancel = true;
            }
            else if (e.p_ColNo == getColIdx(COL_BASE_OPBAL))
            {
                if (GrdOpBal.CurrentEditRow == e.p_RowNo && GrdOpBal.CurrentEditCol == e.p_ColNo)
                {
                    // The editor list excludes fixed columns, so the base column's editor sits at
                    // its column index minus FixedCols (3 - 1 = 2 without multi-currency).
                    // UpdateTextBoxVals is called before the text is read again.
                    var ed = GrdOpBal.GetEditor(e.p_ColNo - GrdOpBal.FixedCols);
                    if (ed != null) { ed.UpdateTextBoxVals(); txt = GrdOpBal.GetActiveEditorText() ?? txt; }
                }
                // An amount that converts to zero, such as "0.00", cancels the cell and shows a
                // message.
                if (CommonFnc.IfZero(CommonFnc.text2Dbl(txt)))
                {
                    e.Cancel       = true;
                    e.ErrorMessage = "Opening Balance Can't be zero.";
                }
            }
        }

        /// <summary>Validate the entire row before moving away.</summary>
        private void GrdOpBal_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            if (vm == null || m_udtAccOpBal == null || e.p_RowNo < 0 || e.p_RowNo >= MAX_ROW_INGRID) return;
            var udt = m_udtAccOpBal[e.p_RowNo];
            // Untouched rows skip validation, so the user can move through empty rows.
            if (blankEntry(udt)) return;

            string errMsg = "";
            // Row rules are delegated to the view model's validOpBal, which supplies the message
            // shown in the popup.
            if (!vm.validOpBal(udt, ref errMsg))
            {
                e.Cancel = true;
                Services.PopupService.Instance.FieldInvalidMsg(errMsg, "Invalid Data !!");
            }
        }

        /// <summary>Shift array down on row delete.</summary>
        private void GrdOpBal_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (m_udtAccOpBal == null || e.RowNo < 0 || e.RowNo >= MAX_ROW_INGRID) return;
            // Slots after the deleted row move up one and are renumbered, and a fresh blank slot
            // fills the last position. For example, deleting row 2 moves slot 3 to index 1 with
            // SrNo 2.
            for (int r = e.RowNo; r < MAX_ROW_INGRID - 1; r++)
            {
                m_udtAccOpBal[r] = m_udtAccOpBal[r + 1];
                m_udtAccOpBal[r].SrNo = r + 1;
            }
            m_udtAccOpBal[MAX_ROW_INGRID - 1] = new AccOpBalMultiCurrDTO
            { SrNo = MAX_ROW_INGRID, BranchName = "", DCType = "" };
            // The total is recomputed because the removed row's amount no longer counts.
            updateTotal();
        }

        /// <summary>
        /// Blocks editing of column 0, the serial-number column, in every row.
        /// </summary>
        private void GrdOpBal_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // S.N. column (index 0) is read-only
            if (e.ColNo == 0) e.Cancel = true;
        }

        // ── Helpers ───────────────────────────────────────────────────────────
        private static string dcStr(double p_Num)
        {
            // Uses the same sign convention as the array: positive is credit, negative is debit,
            // and zero gives a single space.
            if (p_Num > 0) return "C";
            if (p_Num < 0) return "D";
            return " ";
        }

        // A blank entry is one with no branch, no alt-currency op bal, and no base op bal.
        // Serial number being non-zero is irrelevant — the grid fills S.N.
        // for every row automatically, so SrNo is always > 0.
        private static bool blankEntry(AccOpBalMultiCurrDTO p_udt)
            => string.IsNullOrEmpty((p_udt.BranchName ?? "").Trim())
               && p_udt.AltCurOpBal == 0
               && p_udt.BaseCurOpBal == 0;

        // ── UDT ↔ Grid conversions ────────────────────────────────────────────
        /// <summary>
        /// Copies the UDT collection (ViewModel.BranchwiseCurCol) into the grid,
        /// filling it from the first row onward with branch, D/C and absolute amount.
        /// </summary>
        private void col2GridUDT(List<AccOpBalMultiCurrDTO> p_Col)
        {
            if (p_Col == null || m_udtAccOpBal == null) return;
            // Copies at most MAX_ROW_INGRID items into rows from 0 onward; rows beyond the
            // collection keep their current contents.
            for (int i = 0; i < p_Col.Count && i < MAX_ROW_INGRID; i++)
            {
                // New DTOs are built, so grid edits do not touch the collection's objects until
                // save assigns a fresh list. DCType derives from the base sign: negative gives D,
                // and zero or positive gives C.
                var udt = new AccOpBalMultiCurrDTO
                {
                    SrNo           = p_Col[i].SrNo,
                    Name           = p_Col[i].Name,
                    BranchName     = p_Col[i].BranchName,
                    AltCurOpBal    = p_Col[i].AltCurOpBal,
                    BaseCurOpBal   = p_Col[i].BaseCurOpBal,
                    tmpCurCode     = p_Col[i].tmpCurCode,
                    tmpBranchCode  = p_Col[i].tmpBranchCode,
                    DCType         = p_Col[i].BaseCurOpBal < 0 ? "D" : "C"
                };
                // Store in UDT array
                m_udtAccOpBal[i] = udt;
                // Backfill grid cells
                GrdOpBal.SetGridText(i, getColIdx(COL_BRANCH),    udt.BranchName);
                GrdOpBal.SetGridText(i, getColIdx(COL_DC),        udt.DCType);
                // The cell shows the absolute amount; its sign lives only in the D/C cell and the
                // array.
                GrdOpBal.SetGridText(i, getColIdx(COL_BASE_OPBAL), CommonFnc.formatNum(Math.Abs(udt.BaseCurOpBal), 16, CompSettings.CurDecimal, true, false));
            }
            updateTotal();
        }

        /// <summary>
        /// Validates the grid inputs, builds the UDT list
        /// and writes it back to ViewModel.BranchwiseCurCol.
        /// Returns false if any row has invalid data.
        /// </summary>
        private bool gridUDT2Col()
        {
            if (vm == null || m_udtAccOpBal == null) return false;

            var list = new List<AccOpBalMultiCurrDTO>();
            bool foundNonBlank = false;
            string errMsg = "";

            // Walks from the last row upward, so the first non-blank row seen marks the end of the
            // data and any blank row above it is a gap. For example, with rows 1 and 3 filled and
            // row 2 empty, rows 128 to 4 are skipped, row 3 sets foundNonBlank, and row 2 then
            // fails with "Row No. - 2 is blank."
            for (int r = MAX_ROW_INGRID - 1; r >= 0; r--)
            {
                var udt = m_udtAccOpBal[r];
                // Serials are rewritten from position, replacing any value copied from the
                // collection.
                udt.SrNo = r + 1;
                if (blankEntry(udt))
                {
                    if (foundNonBlank)
                    {
                        Services.PopupService.Instance.FieldInvalidMsg(
                            $"Row No. - {r + 1} is blank.", "Invalid Data !!");
                        return false;
                    }
                    continue;
                }
                if (!foundNonBlank) foundNonBlank = true;

                if (foundNonBlank)
                {
                    // Before validation, each kept row gets the current currency name and a zero
                    // alternate amount, as when a branch is typed.
                    udt.Name        = vm.m_CurName ?? CompSettings.CurSymbol;
                    udt.AltCurOpBal = 0;
                    if (!vm.validOpBal(udt, ref errMsg))
                    {
                        Services.PopupService.Instance.FieldInvalidMsg(errMsg, "Invalid Data !!");
                        return false;
                    }
                    // Inserting at the front restores top-to-bottom order despite the reverse
                    // walk.
                    list.Insert(0, udt);
                }
            }
            // Reached only when every non-blank row passed. An all-blank grid assigns an empty
            // list and still returns true.
            vm.BranchwiseCurCol = list;
            return true;
        }

        // ── Total update ──────────────────────────────────────────────────────
        private void updateTotal()
        {
            if (m_udtAccOpBal == null) return;
            double total = 0;
            // Sums the signed base amounts across all slots, with blank slots adding zero. For
            // example, a D 1000 row and a C 300 row give -700.
            for (int i = 0; i < MAX_ROW_INGRID; i++) total += m_udtAccOpBal[i].BaseCurOpBal;
            if (vm != null)
            {
                vm.OpBal          = total;
                // The same signed total is stored as OpBal and passed to formatAmountWithDC for
                // the display text.
                vm.TotalOpBalText = CommonFnc.formatAmountWithDC(total, 16, CompSettings.CurDecimal, false, true, false);
            }
        }

        // ── Navigation ────────────────────────────────────────────────────────
        private void onCloseRequested(object sender, EventArgs e)
        {
            // In popup mode this handler does nothing; only the standalone page navigates back.
            if (vm != null && vm.IsPopupMode) return;
            Services.NavigationService.Instance.GoBack();
        }

        // ── Keyboard ──────────────────────────────────────────────────────────
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && vm?.SaveCommand?.CanExecute(null) == true)
            {
                // Commits the value still in the active editor before the save command runs its
                // BeforeSave check.
                GrdOpBal.ForceCommitCurrentEditor();
                vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && vm?.QuitCommand?.CanExecute(null) == true)
            {
                // Escape runs quit only when the command can execute, and the key is marked
                // handled only in that case.
                vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
