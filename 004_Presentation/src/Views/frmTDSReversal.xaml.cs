/*
 * Hosts a grid-based page for entering TDS reversal rows against reference numbers, plus a TDS
 * category lookup box, and relays every grid event to the view model. Data lives in
 * vm.ReversalRows; the page only paints it: the grid is built once on first Loaded, then filled by
 * loadDataToGrid, and single rows are redrawn by repaintRow after an entry finishes. The Ref. No.
 * dropdown is rebuilt from vm.getPopulatedRefList whenever the current row changes or that column
 * is edited or validated, so choices made on other rows can be excluded. Closing is requested by
 * the view model and turns into back-navigation unless the page is hosted as a popup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmTDSReversal : Page
    {
        private const int COL_SRNO = 0;
        private const int COL_REFNO = 1;
        private const int COL_EXPAMT = 2;
        private const int COL_DEDON = 3;
        private const int COL_TDSAMT = 4;
        private const int COL_SURAMT = 5;
        private const int COL_CESSAMT = 6;
        private const int COL_SHECESSAMT = 7;
        private const int COL_TOTAL_WITH_SHECESS = 8;
        /// <summary>
        /// The total column shifts left by two when the cess columns are hidden, so it takes index
        /// 6, the same index COL_CESSAMT uses when they are shown.
        /// </summary>
        private const int COL_TOTAL_WITHOUT_SHECESS = 6;
        private const int MAX_ROWS = 32;

        /// <summary>
        /// Set on the first close request and never cleared, so later RequestClose events do
        /// nothing.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Guards initializeGrid so that a page loaded more than once does not add rows or columns
        /// again.
        /// </summary>
        private bool _gridInitialized;

        public frmTDSReversalViewModel vm { get; set; }

        public frmTDSReversal() : this(null)
        {
        }

        /// <summary>
        /// Uses the supplied view model when given, otherwise creates one; the parameterless
        /// constructor passes null to reach this path.
        /// </summary>
        public frmTDSReversal(frmTDSReversalViewModel injected)
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupTDSCategoryCard);
            Services.ThemeManager.Attach(LstTDSCategory);

            vm = injected ?? new frmTDSReversalViewModel();
            DataContext = vm;

            // These subscriptions are removed on Unloaded and put back in page_Loaded, so the pair
            // survives navigating away and back.
            vm.RequestClose += vm_RequestClose;
            vm.PendingRefsChanged += vm_PendingRefsChanged;

            Loaded += page_Loaded;
            Unloaded += page_Unloaded;
            PreviewKeyDown += page_PreviewKeyDown;

            GrdTDS.MyGridTextChanged += GrdTDS_MyGridTextChanged;
            GrdTDS.MyColEntryDone    += GrdTDS_MyColEntryDone;
            GrdTDS.MyCanEditCol      += GrdTDS_MyCanEditCol;
            GrdTDS.MyRowDeleted      += GrdTDS_MyRowDeleted;
            GrdTDS.ValidateCol       += GrdTDS_ValidateCol;
            GrdTDS.ValidateRow       += GrdTDS_ValidateRow;
            GrdTDS.MyRowChanged      += GrdTDS_MyRowChanged;

            initializeControls();
        }

        // ---------- Setup ----------

        public bool IsHostedAsPopup
        {
            // Pass-through to the view model, which also decides in vm_RequestClose whether
            // closing navigates back.
            get { return vm.IsPopupMode; }
            set { vm.IsPopupMode = value; }
        }

        private void initializeControls()
        {
            LstTDSCategory.Visibility = Visibility.Visible;
            LstTDSCategory.Items.Clear();

            TxtTDSCategory.BoxType = 5;
            TxtTDSCategory.MaxChar = 40;
            TxtTDSCategory.MasterType = MasterConstants.TDS_MAST;

            // The browse helper and the list box are wired before ShowListAtStartup is turned off,
            // so the category list stays hidden until the user interacts with the box.
            var hp = new CBrHelp1();
            hp.MaxElmt = 8;
            hp.RecType = 19;
            TxtTDSCategory.UpdateBrowse(hp, false);
            TxtTDSCategory.UpdateListBox(LstTDSCategory);
            TxtTDSCategory.ShowListAtStartup = false;
        }

        private void initializeGrid()
        {
            if (_gridInitialized) { return; }
            _gridInitialized = true;

            // SHE cess adds two amount columns, so the grid is widened from 1050 to 1400 to fit
            // them.
            var showShe = CompSettings.TDSEnableSHECess;

            GrdTDS.FixedCols = 1;
            GrdTDS.GridWidth = showShe ? 1400 : 1050;
            GrdTDS.GridHeight = 260;

            int amtDec = CompSettings.CurDecimal;
            var caption = CompSettings.TDSCaption;

            var cols = new List<GridColDef>
            {
                new GridColDef { Name = "#",                   Width = 50 },
                new GridColDef { Name = "Ref. No.",            Width = 130, BoxType = 4, MaxChar = 25, HasList = true, ShowListAtStartup = true },
                new GridColDef { Name = "Exp. Amt. Reversed",  Width = 140, BoxType = 1, MaxDecimal = amtDec },
                new GridColDef { Name = caption + " Ded. On",  Width = 130, BoxType = 2 },
                new GridColDef { Name = caption + " Amt.",     Width = 130, BoxType = 1, MaxDecimal = amtDec },
                new GridColDef { Name = "Sur. Amt.",           Width = 130, BoxType = 1, MaxDecimal = amtDec },
            };
            if (showShe)
            {
                cols.Add(new GridColDef { Name = "E. Cess Amt.",  Width = 120, BoxType = 1, MaxDecimal = amtDec });
                cols.Add(new GridColDef { Name = "S. Cess Amt.",  Width = 120, BoxType = 1, MaxDecimal = amtDec });
            }
            cols.Add(new GridColDef { Name = "Total Tax",  Width = 130, BoxType = 1, MaxDecimal = amtDec });

            GrdTDS.AddRows(MAX_ROWS);
            // The "#" definition is skipped here and its header and width are set directly, so in
            // the loaded column list position 0 is Ref. No.
            GrdTDS.LoadColumns(cols.GetRange(1, cols.Count - 1));
            GrdTDS.SetColumnHeader(0, "#");
            GrdTDS.SetColumnWidth(0, 50);

            for (int r = 0; r < MAX_ROWS; r++)
            {
                // Serial numbers are 1-based: grid row 0 shows "1" and row 31 shows "32".
                GrdTDS.SetGridText(r, COL_SRNO, (r + 1).ToString());
            }

            var editors = new List<QuaraNex>();
            // Editors start at definition index 1, so editor 0 belongs to Ref. No., matching the
            // index used in refreshRefList.
            for (int i = 1; i < cols.Count; i++)
            {
                editors.Add(new QuaraNex
                {
                    BoxType = cols[i].BoxType,
                    MaxChar = cols[i].MaxChar,
                    MaxDecimal = cols[i].MaxDecimal,
                });
            }
            GrdTDS.AssignEditors(editors);
        }

        /// <summary>
        /// Writes every row in vm.ReversalRows from index 0 up, but never touches grid rows past
        /// that count. A blank row shows only its ref number and date, and every amount is empty.
        /// </summary>
        private void loadDataToGrid()
        {
            if (vm == null) { return; }

            var showShe = CompSettings.TDSEnableSHECess;
            // Chooses column 8 with cess shown, or 6 without, so the total lands in the last
            // column either way.
            int totalCol = showShe ? COL_TOTAL_WITH_SHECESS : COL_TOTAL_WITHOUT_SHECESS;
            int amtDec = CompSettings.CurDecimal;

            for (int r = 0; r < vm.ReversalRows.Count; r++)
            {
                var row = vm.ReversalRows[r];
                var blank = row.IsBlank();

                GrdTDS.SetGridText(r, COL_REFNO,     row.RefNo ?? "");
                GrdTDS.SetGridText(r, COL_EXPAMT,    blank ? "" : formatAmt(row.ExpAmtReversed, amtDec));
                GrdTDS.SetGridText(r, COL_DEDON,     formatDate(row.DateOfCredit)); // blank date renders empty inside formatDate
                GrdTDS.SetGridText(r, COL_TDSAMT,    blank ? "" : formatAmt(row.TDSAmt, amtDec));
                GrdTDS.SetGridText(r, COL_SURAMT,    blank ? "" : formatAmt(row.SurAmt, amtDec));
                if (showShe)
                {
                    GrdTDS.SetGridText(r, COL_CESSAMT,    blank ? "" : formatAmt(row.CessAmt, amtDec));
                    GrdTDS.SetGridText(r, COL_SHECESSAMT, blank ? "" : formatAmt(row.SHECessAmt, amtDec));
                }
                GrdTDS.SetGridText(r, totalCol, blank ? "" : formatAmt(rowTotal(row), amtDec));
            }
        }

        /// <summary>
        /// Unlike loadDataToGrid, this hides the tax, cess and total cells of a non-blank row
        /// whenever TDS and surcharge are both zero, while expense amount, ref and date still show.
        /// Indices outside vm.ReversalRows are ignored.
        /// </summary>
        private void repaintRow(int rowIdx)
        {
            if (rowIdx < 0 || rowIdx >= vm.ReversalRows.Count) { return; }

            var showShe = CompSettings.TDSEnableSHECess;
            int totalCol = showShe ? COL_TOTAL_WITH_SHECESS : COL_TOTAL_WITHOUT_SHECESS;
            int amtDec = CompSettings.CurDecimal;

            var row = vm.ReversalRows[rowIdx];
            var blank = row.IsBlank();

            GrdTDS.SetGridText(rowIdx, COL_REFNO,    row.RefNo ?? "");
            GrdTDS.SetGridText(rowIdx, COL_EXPAMT,   blank ? "" : formatAmt(row.ExpAmtReversed, amtDec));
            GrdTDS.SetGridText(rowIdx, COL_DEDON,    formatDate(row.DateOfCredit));

            // Tax cols are blank when TDS & sur are both 0; otherwise they all show row state.
            var derivedShown = !blank && (row.TDSAmt != 0 || row.SurAmt != 0);

            GrdTDS.SetGridText(rowIdx, COL_TDSAMT, derivedShown ? formatAmt(row.TDSAmt, amtDec) : "");
            GrdTDS.SetGridText(rowIdx, COL_SURAMT, derivedShown ? formatAmt(row.SurAmt, amtDec) : "");
            if (showShe)
            {
                GrdTDS.SetGridText(rowIdx, COL_CESSAMT,    derivedShown ? formatAmt(row.CessAmt,    amtDec) : "");
                GrdTDS.SetGridText(rowIdx, COL_SHECESSAMT, derivedShown ? formatAmt(row.SHECessAmt, amtDec) : "");
            }
            GrdTDS.SetGridText(rowIdx, totalCol, derivedShown ? formatAmt(rowTotal(row), amtDec) : "");
        }

        // ---------- Grid event handlers ----------

        private void GrdTDS_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (vm == null) { return; }
            // The view model takes the raw cell text first, so the totals recomputed next already
            // see this keystroke.
            vm.gridTextChanged(e.p_Row, e.p_Col, e.p_Contents);
            // Cascade may have rewritten this row; refresh totals too.
            vm.updateTotals();
        }

        private void GrdTDS_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (vm == null) { return; }
            vm.gridColEntryDone(e.p_Row, e.p_Col);
            // Only the edited row is redrawn, which reflects any values the view model derived for
            // it when the column was completed.
            repaintRow(e.p_Row);
        }

        private void GrdTDS_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (vm == null) { return; }
            string err;
            // On refusal the grid receives both the cancel flag and the view model's message, so
            // the cell stays read-only and the user sees why.
            if (!vm.canEditCol(e.RowNo, e.ColNo, out err))
            {
                e.Cancel = true;
                e.strError = err;
                return;
            }

            // Ref No col — refresh the visible list to reflect cross-row exclusions.
            if (e.ColNo == COL_REFNO) { refreshRefList(e.RowNo); }
        }

        private void GrdTDS_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (vm == null) { return; }

            // The ref list is rebuilt before validation so the check and the dropdown use the same
            // exclusions for this row.
            if (e.p_ColNo == COL_REFNO) { refreshRefList(e.p_RowNo); }

            // Validation reads the live editor text rather than the stored cell; a null result
            // becomes an empty string.
            var activeText = GrdTDS.GetActiveEditorText() ?? string.Empty;
            string err;
            if (!vm.validateCol(e.p_RowNo, e.p_ColNo, activeText, out err))
            {
                e.Cancel = true;
                e.ErrorMessage = err;
            }
        }

        private void GrdTDS_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            if (vm == null) { return; }
            string err;
            if (!vm.validateRow(e.p_RowNo, out err))
            {
                e.Cancel = true;
                e.ErrorMessage = err;
            }
        }

        private void GrdTDS_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // After removal every remaining row is redrawn, since the following rows' data may
            // have moved up by one index.
            vm?.gridRowDeleted(e.RowNo);
            loadDataToGrid();
        }

        private void GrdTDS_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
            if (vm == null) { return; }
            // Rebuilding for the new row lets its dropdown leave out refs that other rows hold.
            refreshRefList(e.NewRowNo);
        }

        private void refreshRefList(int currentRow)
        {
            var newList = vm.getPopulatedRefList(currentRow);
            // Index 0 is the Ref. No. column and editor, because the "#" column is left out of
            // both lists in initializeGrid.
            GrdTDS.UpdateColumnList(0, newList);
            // Evict the editor's filter cache so the new exclusion set applies.
            GrdTDS.GetEditor(0)?.ResetFilterCache();
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                // Removing before adding keeps exactly one subscription, whether the constructor's
                // handlers are still attached or Unloaded removed them.
                vm.RequestClose -= vm_RequestClose;
                vm.RequestClose += vm_RequestClose;
                vm.PendingRefsChanged -= vm_PendingRefsChanged;
                vm.PendingRefsChanged += vm_PendingRefsChanged;
            }
            // Order matters: columns and rows must exist before data is written and before the ref
            // list is set on column 0.
            initializeGrid();
            loadDataToGrid();
            refreshRefList(0);

            // Focus is posted at Input priority so it runs after the pending load and layout work
            // rather than inside the Loaded handler.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtTDSCategory.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.RequestClose -= vm_RequestClose;
                vm.PendingRefsChanged -= vm_PendingRefsChanged;
            }
        }

        private void vm_PendingRefsChanged(object sender, EventArgs e)
        {
            // Rows changed after the grid was initialized. Reload ref-col draw + dropdown source.
            if (vm == null) { return; }
            // Before the first Loaded the grid has no rows or columns; page_Loaded fills it from
            // the current rows anyway.
            if (!_gridInitialized) { return; }
            loadDataToGrid();
            refreshRefList(0);
        }

        // ---------- vm callbacks ----------

        private void vm_RequestClose(object sender, EventArgs e)
        {
            if (_isClosing) { return; }
            _isClosing = true;
            // In popup mode no navigation happens here; only page hosting goes back.
            if (vm == null || !vm.IsPopupMode)
            {
                Services.NavigationService.Instance.GoBack();
            }
        }

        // ---------- TDS category ping / validation ----------

        private void TxtTDSCategory_GotFocus(object sender, RoutedEventArgs e)
        {
            // The lock is applied each time the box gets focus, based on the view model's current
            // state, and LostFocus clears it again.
            if (vm != null && vm.IsCategoryLocked)
            {
                var caption = CompSettings.TDSCaption;
                TxtTDSCategory.CanBeChanged = false;
                TxtTDSCategory.CantChangeMsg = caption + " Category can not be changed";
            }
        }

        private void TxtTDSCategory_LostFocus(object sender, RoutedEventArgs e)
        {
            TxtTDSCategory.CanBeChanged = true;
        }

        private void page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes an open category popup first and returns focus to the box without
                // quitting. Otherwise it runs Quit when allowed, and the key is consumed in both
                // cases.
                if (PopupTDSCategory != null && PopupTDSCategory.IsOpen)
                {
                    PopupTDSCategory.IsOpen = false;
                    TxtTDSCategory.Focus();
                    e.Handled = true;
                    return;
                }
                if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                {
                    vm.QuitCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                // F2 runs the OK command only when it can execute, but the key is marked handled
                // even when it cannot.
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                {
                    vm.OkCommand.Execute(null);
                }
                e.Handled = true;
            }
        }

        // ---------- helpers ----------

        private static string formatAmt(double v, int dec)
        {
            return Controller.Helpers.CommonFnc.formatNum(v, 16, dec, false, false);
        }

        private static string formatDate(DateTime d)
        {
            // DateTime.MinValue stands for "no date", so blank rows show an empty date cell.
            if (d == DateTime.MinValue) { return ""; }
            return Controller.Helpers.CommonFnc.formatDate(d, true);
        }

        private static double rowTotal(frmTDSReversalViewModel.ReversalRow r)
        {
            // For example, TDS 100, surcharge 10, cess 3 and SHE cess 1.5 give 114.5 with SHE cess
            // enabled, but 110 without, since cess amounts are then left out.
            var t = r.TDSAmt + r.SurAmt;
            if (Controller.Constants.CompSettings.TDSEnableSHECess)
            {
                t += r.CessAmt + r.SHECessAmt;
            }
            return t;
        }
    }
}
