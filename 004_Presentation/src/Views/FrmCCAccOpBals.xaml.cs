/*
 * Lets the user enter signed opening balances per account for the CC named in SetData, keeping a
 * grid and the array m_udtCCOpBal parallel by row index. SetData hands the rows to the view-model,
 * grows the grid to MaxRowInGrid, then copies the rows into the array and the cells. Each cell
 * edit updates its array entry, rebuilds the view-model's Rows from the whole array and recomputes
 * the total. Before a save the view-model calls HarvestRows, which commits the open editor and
 * rebuilds Rows with validation, vetoing the save on a gap or an unresolved account. Amounts are
 * stored negative for D and positive for C, and the grid shows the absolute value beside the D/C
 * letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmCCAccOpBals : Page
    {
        private readonly FrmCCAccOpBalsViewModel _vm;
        /// <summary>
        /// One entry per grid row, null until a row is loaded or edited; allocated only in
        /// loadRowsIntoGrid, so every grid handler does nothing before SetData has run.
        /// </summary>
        private CCOpBalDTO[] m_udtCCOpBal;

        private const double GRID_HEIGHT = 238;
        /// <summary>
        /// Column indexes count the fixed "#" column 0, so an editor index is the column minus
        /// FixedCols (COL_ACCNAME 1 gives editor 0).
        /// </summary>
        private const int COL_ACCNAME = 1;
        private const int COL_DC = 2;
        private const int COL_OPBAL = 3;

        /// <summary>
        /// True while loadRowsIntoGrid writes cells, so its SetGridText calls are not treated as
        /// user edits.
        /// </summary>
        private bool _suppressGridEvents;
        /// <summary>
        /// Set by a validating harvest that found a bad row and read by the HarvestRows delegate;
        /// harvests that return early on a null array leave it unchanged.
        /// </summary>
        private bool _harvestFailed;

        public FrmCCAccOpBals()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            _vm = new FrmCCAccOpBalsViewModel();
            // The grid lives in the page, not in the view-model, so the page supplies
            // the harvest; returning false vetoes the save.
            _vm.HarvestRows = () =>
            {
                // The order matters: clear a stale list pick for a blank name, commit the editor
                // so the grid and array hold the pending keystrokes, then harvest with validation.
                dropStaleAccListValue();
                grdCCOpBal.ForceCommitCurrentEditor();
                harvestGridIntoRows(true);
                return !_harvestFailed;
            };
            DataContext = _vm;

            initializeGrid();
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred to Loaded priority so the grid has its layout before it takes focus and the
            // cursor.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                grdCCOpBal.Focus();
                grdCCOpBal.PositionCursorOnCell(0, COL_ACCNAME);
            }), DispatcherPriority.Loaded);
        }

        public FrmCCAccOpBalsViewModel ViewModel => _vm;

        public bool EntryDone => _vm.EntryDone;

        public void SetData(string ccName, IEnumerable<CCOpBalDTO> existingRows)
        {
            _vm.SetData(ccName, existingRows);
            // The grid only ever grows here; the new rows get their serial numbers in column 0.
            if (_vm.MaxRowInGrid > grdCCOpBal.RowCount)
            {
                int start = grdCCOpBal.RowCount;
                grdCCOpBal.AppendRows(_vm.MaxRowInGrid - start);
                for (int i = start; i < _vm.MaxRowInGrid; i++)
                    grdCCOpBal.SetGridText(i, 0, (i + 1).ToString());
            }
            // Editors are frozen before loading, so the loaded values show but cannot be changed
            // when the view-model forbids it.
            applyOpBalFreeze();
            loadRowsIntoGrid();
        }

        public List<CCOpBalDTO> GetData() => _vm.GetData();

        private void initializeGrid()
        {
            var colDef = new List<GridColDef>
            {
                new GridColDef { Name = "#",            Width = 50 },
                new GridColDef { Name = "Account Name",  Width = 300, EditorType = "QuaraNex",   Hint = "Select Account",  HasList = true, BoxType = 5, MaxChar = 40, MasterType = MasterConstants.ACC_MAST, RecType = 1, MaxElmt = 10, ShowAllMasters = false, ShowListAtStartup = true },
                new GridColDef { Name = "D/C",           Width = 70,  Hint = "D/C",                MaxChar = 1,  BoxType = 7 },
                new GridColDef { Name = "Op Bal.",       Width = 150, Hint = "0.00",               BoxType = 1 },
            };

            grdCCOpBal.GridHeight = (int)GRID_HEIGHT;
            // The starting row count comes from the view-model's resolveMaxRows(0); SetData may
            // add rows later.
            int initRows = _vm.resolveMaxRows(0);
            grdCCOpBal.AddRows(initRows);
            // The "#" definition is skipped, so LoadColumns gets only the three data columns and
            // column 0 is set up by hand below.
            grdCCOpBal.LoadColumns(colDef.GetRange(1, colDef.Count - 1));
            grdCCOpBal.SetColumnHeader(0, "#");
            grdCCOpBal.SetColumnWidth(0, 50);
            for (int i = 0; i < initRows; i++)
                grdCCOpBal.SetGridText(i, 0, (i + 1).ToString());
            grdCCOpBal.FixedCols = 1;
            grdCCOpBal.RefreshGridWidth(40);
            GridScroller.MaxWidth = grdCCOpBal.GridWidth;

            // Editor order matches columns 1 to 3: account, D/C, balance.
            grdCCOpBal.AssignEditors(new List<QuaraNex>
            {
                new QuaraNex { BoxType = 5, Hint = "Select Account", MaxChar = 40, MasterType = MasterConstants.ACC_MAST },
                new QuaraNex { BoxType = 7, Hint = "D/C",           MaxChar = 1 },
                new QuaraNex { BoxType = 1, Hint = "0.00" },
            });

            // Unsubscribing first keeps exactly one subscription per handler.
            grdCCOpBal.MyGridTextChanged -= grdCCOpBal_MyGridTextChanged;
            grdCCOpBal.MyGridTextChanged += grdCCOpBal_MyGridTextChanged;
            grdCCOpBal.MyColEntryDone -= grdCCOpBal_MyColEntryDone;
            grdCCOpBal.MyColEntryDone += grdCCOpBal_MyColEntryDone;
            grdCCOpBal.ValidateCol -= grdCCOpBal_ValidateCol;
            grdCCOpBal.ValidateCol += grdCCOpBal_ValidateCol;
            grdCCOpBal.MyRowDeleted -= grdCCOpBal_MyRowDeleted;
            grdCCOpBal.MyRowDeleted += grdCCOpBal_MyRowDeleted;
        }

        private void grdCCOpBal_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Ignores deletes before SetData and row numbers outside the array.
            if (m_udtCCOpBal == null) return;
            if (e.RowNo < 0 || e.RowNo >= m_udtCCOpBal.Length) return;
            // Grid rows and m_udtCCOpBal stay parallel by index; a delete must shift
            // the array too, and renumber, or every later row's SrNo is wrong.
            for (int i = e.RowNo; i < m_udtCCOpBal.Length - 1; i++)
            {
                // Example: with 5 entries, deleting row 1 moves entries 2 to 4 down to 1 to 3,
                // renumbers them "2" to "4" and nulls the last slot.
                m_udtCCOpBal[i] = m_udtCCOpBal[i + 1];
                if (m_udtCCOpBal[i] != null) m_udtCCOpBal[i].SrNo = (i + 1).ToString();
            }
            m_udtCCOpBal[m_udtCCOpBal.Length - 1] = null;

            // Rows and the total are rebuilt from the shifted array without validation.
            harvestGridIntoRows();
            _vm.UpdateTotal();
        }

        private void grdCCOpBal_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (m_udtCCOpBal == null) return;
            if (e.p_RowNo < 0 || e.p_RowNo >= m_udtCCOpBal.Length) return;

            // Only the account and balance columns are validated; D/C is not.
            if (e.p_ColNo == COL_ACCNAME)
            {
                validateAccName(e);
                return;
            }
            if (e.p_ColNo != COL_OPBAL) return;
            // A row with no account name skips the zero check, so an empty row can be left.
            if (string.IsNullOrWhiteSpace(grdCCOpBal.GetGridText(e.p_RowNo, COL_ACCNAME))) return;

            // The cell being edited is read from its editor; the grid text is stale until commit.
            string balTxt = null;
            if (grdCCOpBal.CurrentEditRow == e.p_RowNo && grdCCOpBal.CurrentEditCol == e.p_ColNo)
            {
                var editor = grdCCOpBal.GetEditor(COL_OPBAL - grdCCOpBal.FixedCols);
                if (editor != null)
                {
                    editor.UpdateTextBoxVals();
                    balTxt = grdCCOpBal.GetActiveEditorText() ?? editor.Text;
                }
            }
            if (balTxt == null) balTxt = grdCCOpBal.GetGridText(e.p_RowNo, COL_OPBAL) ?? "";

            // A zero balance cancels the move out of the cell, and the warning's callback puts the
            // cursor back on it.
            if (CommonFnc.IfZero(CommonFnc.text2Dbl(balTxt)))
            {
                e.Cancel = true;
                PopupService.Instance.ShowWarning("Validation Error", "Opening Balance Can't be zero.",
                    () => grdCCOpBal.PositionCursorOnCell(e.p_RowNo, COL_OPBAL));
            }
        }

        /// <summary>
        /// Account name: cancel when it does not resolve to a master. When the name is
        /// blank the account list's stale selection is dropped first.
        /// </summary>
        private void validateAccName(BusyGrid.ValidateColEventArgs e)
        {
            string txt = null;
            if (grdCCOpBal.CurrentEditRow == e.p_RowNo && grdCCOpBal.CurrentEditCol == e.p_ColNo)
                txt = grdCCOpBal.GetActiveEditorText();
            if (txt == null)
                txt = grdCCOpBal.GetGridText(e.p_RowNo, COL_ACCNAME) ?? "";
            if (string.IsNullOrWhiteSpace(txt)) dropStaleAccListValue();
            // The name is trimmed before the master lookup, and the move out of the cell is
            // cancelled when the lookup fails.
            if (!MasterHelper.MasterNameExist(txt.Trim(), MasterConstants.ACC_MAST)) e.Cancel = true;
        }

        /// <summary>
        /// Reset the account list's value and selection when the Account Name editor is blank.
        /// </summary>
        private void dropStaleAccListValue()
        {
            var editor = grdCCOpBal.GetEditor(COL_ACCNAME - grdCCOpBal.FixedCols);
            if (editor == null) return;
            // Acts only on a blank editor; clearing ListValue and the selection stops an earlier
            // pick from outliving the erased name.
            if (!string.IsNullOrWhiteSpace(editor.Text)) return;
            editor.ListValue = "";
            var lb = editor.GetListBox();
            if (lb != null) lb.SelectedIndex = -1;
        }

        private void grdCCOpBal_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (e.p_Col != COL_ACCNAME || m_udtCCOpBal == null) return;
            if (e.p_Row < 0 || e.p_Row >= m_udtCCOpBal.Length) return;
            if (string.IsNullOrWhiteSpace(grdCCOpBal.GetGridText(e.p_Row, COL_ACCNAME))) return;

            // The entry is created on first use, since untouched rows stay null.
            var row = m_udtCCOpBal[e.p_Row] ?? (m_udtCCOpBal[e.p_Row] = new CCOpBalDTO());
            // A row without a D/C takes it from the balance's sign; a zero balance defaults to D.
            string val;
            // Example: DCType empty and CCOpBal -250 gives "D"; CCOpBal 0.003 counts as zero and
            // also gives "D".
            if (!string.IsNullOrWhiteSpace(row.DCType)) val = row.DCType;
            else if (Math.Abs(row.CCOpBal) >= 0.005) val = row.CCOpBal < 0 ? "D" : "C";
            else val = "D";
            // Writing the cell raises the text-changed handler, which stores DCType and re-signs
            // the balance.
            grdCCOpBal.SetGridText(e.p_Row, COL_DC, val);
        }

        /// <summary>
        /// When the view-model forbids changing opening balances, every editor is
        /// marked unchangeable and carries the view-model's message.
        /// </summary>
        private void applyOpBalFreeze()
        {
            if (_vm.CanChangeOpBal) return;

            // Indexes 0 to 2 are the editors of the three data columns.
            for (int i = 0; i < 3; i++)
            {
                var ed = grdCCOpBal.GetEditor(i);
                if (ed != null) { ed.CanBeChanged = false; ed.CantChangeMsg = _vm.CantChangeMsg; }
            }
        }

        private void grdCCOpBal_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (_suppressGridEvents) return;
            if (m_udtCCOpBal == null) return;
            if (e.p_Row < 0 || e.p_Row >= m_udtCCOpBal.Length) return;

            var row = m_udtCCOpBal[e.p_Row] ?? (m_udtCCOpBal[e.p_Row] = new CCOpBalDTO());
            string txt = e.p_Contents ?? "";

            switch (e.p_Col)
            {
                case COL_ACCNAME:
                    row.AccName = txt;
                    // tmpAccCode comes from a name lookup; harvestGridIntoRows treats a code of
                    // zero or less as no account.
                    row.tmpAccCode = MasterHelper.masterName2CodeIfExist(txt, MasterConstants.ACC_MAST);
                    break;
                case COL_DC:
                    // The balance's sign is encoded by D/C, so re-sign the stored amount.
                    row.DCType = txt.Trim().ToUpper();
                    // Any text other than "D", blank included, makes the amount positive.
                    row.CCOpBal = row.DCType == "D"
                        ? -Math.Abs(row.CCOpBal) : Math.Abs(row.CCOpBal);
                    _vm.UpdateTotal();
                    break;
                case COL_OPBAL:
                    // Unparsable text leaves balVal at 0. Example: DCType "D" and text "150" store
                    // -150.
                    double.TryParse(txt.Trim(), out double balVal);
                    row.CCOpBal = (row.DCType ?? "").ToUpper() == "D"
                        ? -Math.Abs(balVal) : Math.Abs(balVal);
                    _vm.UpdateTotal();
                    break;
            }

            // Every edit rebuilds the whole Rows list from the array, without validation.
            harvestGridIntoRows();
            _vm.UpdateTotal();
        }

        private void loadRowsIntoGrid()
        {
            var dtoList = new List<CCOpBalDTO>(_vm.Rows);
            // Rows beyond MaxRowInGrid are not loaded into the array or the grid.
            m_udtCCOpBal = new CCOpBalDTO[_vm.MaxRowInGrid];

            _suppressGridEvents = true;
            try
            {
                for (int i = 0; i < _vm.MaxRowInGrid; i++)
                {
                    if (i < dtoList.Count && dtoList[i] != null)
                    {
                        var dto = dtoList[i];
                        // A fresh copy, so grid edits don't touch the view-model's instances.
                        m_udtCCOpBal[i] = new CCOpBalDTO
                        {
                            SrNo = (i + 1).ToString(),
                            AccName = dto.AccName,
                            tmpAccCode = dto.tmpAccCode,
                            DCType = dto.DCType,
                            CCOpBal = dto.CCOpBal,
                            tmpCCCode = dto.tmpCCCode,
                        };
                        grdCCOpBal.SetGridText(i, COL_ACCNAME, dto.AccName ?? "");
                        // D/C is shown from the balance's sign.
                        grdCCOpBal.SetGridText(i, COL_DC, dto.CCOpBal < 0 ? "D" : "C");
                        grdCCOpBal.SetGridText(i, COL_OPBAL, Math.Abs(dto.CCOpBal).ToString("0.00"));
                    }
                    else
                    {
                        grdCCOpBal.SetGridText(i, COL_ACCNAME, "");
                        grdCCOpBal.SetGridText(i, COL_DC, "");
                        grdCCOpBal.SetGridText(i, COL_OPBAL, "");
                    }
                }
            }
            finally { _suppressGridEvents = false; }

            _vm.UpdateTotal();
        }

        /// <summary>
        /// Walks bottom-up so empty trailing rows are skipped while an empty row above data counts
        /// as a gap. Example: rows 1 and 3 filled, row 2 empty: row 3 sets anyDataFound and row 2
        /// then fails with "Row No. - 2 is blank."
        /// </summary>
        private void harvestGridIntoRows(bool validateRows = false)
        {
            _vm.Rows.Clear();
            if (m_udtCCOpBal == null) return;

            // The CC code is looked up once from CCName and stamped on every harvested row.
            long tmpCCCode = MasterHelper.masterName2CodeIfExist(_vm.CCName, MasterConstants.CC_MAST);
            bool anyDataFound = false;

            for (int i = Math.Min(_vm.MaxRowInGrid, m_udtCCOpBal.Length) - 1; i >= 0; i--)
            {
                var row = m_udtCCOpBal[i];
                // A row counts as empty when it has no resolved account and its balance is under
                // 0.005 in size.
                if (row == null || (row.tmpAccCode <= 0 && Math.Abs(row.CCOpBal) < 0.005))
                {
                    if (anyDataFound && validateRows)
                    {
                        PopupService.Instance.ShowWarning("Invalid Entry",
                            $"Row No. - {i + 1} is blank.");
                        // On failure Rows is left empty, not partly filled.
                        _vm.Rows.Clear();
                        _harvestFailed = true;
                        return;
                    }
                    continue;
                }

                if (validateRows && row.tmpAccCode <= 0)
                {
                    PopupService.Instance.ShowWarning("Invalid Entry",
                        $"Invalid Account Name at '{row.AccName}' ( S.No. - {i + 1} )");
                    _vm.Rows.Clear();
                    _harvestFailed = true;
                    return;
                }

                anyDataFound = true;
                // Inserting at the front keeps Rows in top-to-bottom order during the bottom-up
                // walk.
                _vm.Rows.Insert(0, new CCOpBalDTO
                {
                    SrNo = (i + 1).ToString(),
                    AccName = row.AccName,
                    tmpAccCode = row.tmpAccCode,
                    DCType = row.DCType,
                    CCOpBal = row.CCOpBal,
                    tmpCCCode = tmpCCCode,
                });
            }

            // Cleared only after a full walk without errors.
            _harvestFailed = false;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 without modifiers is consumed even when OkCommand is missing or cannot run.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm.OkCommand != null && _vm.OkCommand.CanExecute(null)) _vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
