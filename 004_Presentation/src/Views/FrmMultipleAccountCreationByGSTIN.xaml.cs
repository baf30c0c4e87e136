/*
 * Drives a page for creating many account masters at once, one row per GSTIN, in an editable grid
 * whose cells the view model reads and writes through delegates set up in the constructor. Grid
 * setup, the Parent Group selector and the key handling live here, while validation and saving run
 * in the view model, which raises events back to this page for navigation, row add/delete and
 * clear-all. A small overlay popup asks for a row count, and _rowInputMode tells the shared OK
 * path whether to append or trim rows. Horizontal wheel scrolling is done by hooking the host
 * window's message loop while the page is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmMultipleAccountCreationByGSTIN : Page
    {
        private FrmMultipleAccountCreationByGSTINViewModel vm;

        // Horizontal mouse wheel window message.
        private const int WM_MOUSEHWHEEL = 0x020E;

        /// <summary>
        /// Set only between Loaded and Unloaded, and only when the page sits in a window backed by
        /// an HwndSource; null otherwise.
        /// </summary>
        private System.Windows.Interop.HwndSource _hwndSource;
        // Simple Row Input Popup mode: "add" or "del"
        private string _rowInputMode;

        /// <summary>
        /// The delegates are assigned before initializeGrid so the view model can reach grid cells
        /// as soon as the grid exists; the events below turn view model requests into page actions.
        /// </summary>
        public FrmMultipleAccountCreationByGSTIN()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupParentGroupCard);

            // Setup ViewModel
            vm = new FrmMultipleAccountCreationByGSTINViewModel();
            DataContext = vm;

            // Provide grid access to ViewModel
            vm.GetGridText = (row, col) => GrdAccountItems.GetGridText(row, col);
            vm.SetGridText = (row, col, val) => GrdAccountItems.SetGridText(row, col, val);
            vm.GetGridRowCount = () => GrdAccountItems.RowCount;

            // Initialize grid
            initializeGrid();

            // Initialize input controls
            initializeInputControls();

            // Subscribe to ViewModel events
            vm.CloseRequested += (s, e) => Services.NavigationService.Instance.GoBack();
            vm.ValidateGSTINRequested += (s, e) => vm.validateGSTINProcess();
            vm.CreateRequested += (s, e) => vm.processAtSaving();

            // The wait cursor follows IsProcessing, and setting OverrideCursor back to null
            // restores normal cursor handling once processing ends.
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(vm.IsProcessing))
                    Mouse.OverrideCursor = vm.IsProcessing ? Cursors.Wait : null;
            };
            vm.SaveCompleted += (s, e) => Services.NavigationService.Instance.GoBack();
            vm.AddRowsRequested += (s, e) => cmdAddRows_Click();
            vm.DeleteRowsRequested += (s, e) => cmdDelRows_Click();
            vm.ClearAllRequested += (s, e) => cmdClearAll_Click();
            vm.RowInputOkRequested += (s, e) => rowInputOk();
            vm.RowInputCancelRequested += (s, e) => rowInputCancel();

            // Key handler
            PreviewKeyDown += Page_PreviewKeyDown;

            // Horizontal-scroll support: the horizontal wheel message is picked
            // up from the window's message pump (see hookHorizontalScroll/WndProc).
            Loaded += (s, ev) => hookHorizontalScroll();
            // Removing the hook on Unloaded stops the host window from calling WndProc on a page
            // that has left it; a later Loaded hooks it again.
            Unloaded += (s, ev) => unhookHorizontalScroll();
        }

        /// <summary>
        /// Scrolls the grid's own inner ScrollViewer by the wheel delta, so one notch of +120 moves
        /// the content up 120 units; if no inner ScrollViewer is found yet, the event is left
        /// unhandled.
        /// </summary>
        private void SvGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var sv = findInternalScrollViewer(GrdAccountItems);
            if (sv != null)
            {
                sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer it meets, or
        /// null if the subtree has none, for example before the template has been applied.
        /// </summary>
        private static ScrollViewer findInternalScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollViewer sv) return sv;
                var found = findInternalScrollViewer(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// The hook goes on the whole window, so every message for that window passes through
        /// WndProc while the page is loaded.
        /// </summary>
        private void hookHorizontalScroll()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            _hwndSource?.AddHook(WndProc);
        }

        private void unhookHorizontalScroll()
        {
            _hwndSource?.RemoveHook(WndProc);
            _hwndSource = null;
        }

        /// <summary>
        /// Only horizontal wheel messages that arrive while the mouse is over SvGrid are consumed;
        /// every other message keeps handled false and flows on to normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr hParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL && SvGrid != null)
            {
                // High word of wParam = horizontal wheel delta (multiples of 120).
                int delta = (short)((long)wParam >> 16 & 0xFFFF);
                if (SvGrid.IsMouseOver)
                {
                    // The cast to short makes a high word of 0x8000 or above negative, so a delta
                    // of -120 lowers the horizontal offset by 120 and +120 raises it.
                    SvGrid.ScrollToHorizontalOffset(SvGrid.HorizontalOffset + delta);
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        // ================================================================
        // 1st Col Simple Row Input Pop ups for Adding / Deleting Rows
        // ================================================================
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Row Input Popup open — Esc/Enter handled here
            if (RowInputPopupOverlay.Visibility == Visibility.Visible)
            {
                // While the popup is open, keys other than Esc, Enter and F2 are left unhandled so
                // they reach the count text box, and F2 confirms the popup rather than saving.
                if (e.Key == Key.Escape) { rowInputCancel(); e.Handled = true; return; }
                if (e.Key == Key.F2 || e.Key == Key.Enter || e.Key == Key.Return)
                { rowInputOk(); e.Handled = true; return; }
                return;
            }

            // F2 → validate & create
            if (e.Key == Key.F2)
            {
                // F2 is caught at page level through PreviewKeyDown, so it saves whichever control
                // has focus.
                vm.processAtSaving();
                e.Handled = true;
                return;
            }

            // Esc → abort or quit
            if (e.Key == Key.Escape)
            {
                // Esc asks to abort while vm.Processing is set and to leave the page otherwise;
                // the key is marked handled whichever answer is given.
                if (vm.Processing)
                {
                    if (PopupService.Instance.AskYesNo("Do you want to abort the operation", "Abort confirmation !"))
                        vm.Processing = false;
                }
                else
                {
                    if (PopupService.Instance.AskYesNo("Do you want to Quit ?", "Quit"))
                        Services.NavigationService.Instance.GoBack();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Add rows: open Simple Row Input with mode="add", prompt N rows to add
        /// </summary>
        private void cmdAddRows_Click()
        {
            // The mode must be set before the popup opens because rowInputOk reads it to choose
            // between append and trim; the count box always starts at 10.
            _rowInputMode = "add";
            LblRowInputTitle.Text = "Add Rows";
            LblRowInputPrompt.Text = "Enter No. of Rows to Add";
            TxtRowInputValue.Text = "10";
            RowInputPopupOverlay.Visibility = Visibility.Visible;
            TxtRowInputValue.Focus();
        }

        /// <summary>
        /// Delete rows: open Simple Row Input with mode="del", prompt N rows to delete
        /// </summary>
        private void cmdDelRows_Click()
        {
            _rowInputMode = "del";
            LblRowInputTitle.Text = "Delete Rows";
            LblRowInputPrompt.Text = "Enter No. of Rows to Delete";
            TxtRowInputValue.Text = "10";
            RowInputPopupOverlay.Visibility = Visibility.Visible;
            TxtRowInputValue.Focus();
        }

        private void BtnRowInputClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing through the button hides the popup without reading the count box, the same
            // as Esc.
            RowInputPopupOverlay.Visibility = Visibility.Hidden;
        }

        private void rowInputCancel()
        {
            RowInputPopupOverlay.Visibility = Visibility.Hidden;
        }

        private void rowInputOk()
        {
            // The popup is hidden before any check so that empty, non-numeric, zero or negative
            // input such as "abc" or "-3" still closes it and is ignored without a message.
            string sVal = TxtRowInputValue.Text;

            // Always hide popup first
            RowInputPopupOverlay.Visibility = Visibility.Hidden;

            if (string.IsNullOrWhiteSpace(sVal)) return;

            if (!int.TryParse(sVal, out int iVal)) return;
            if (iVal <= 0) return;

            // Any mode other than "add" or "del" does nothing, so the count is dropped if the
            // popup was opened without one of these commands.
            if (_rowInputMode == "add")
            {
                // Add iVal new blank rows
                applyAddRows(iVal);
            }
            else if (_rowInputMode == "del")
            {
                // Delete iVal rows from bottom
                applyDeleteRows(iVal);
            }
        }

        /// <summary>
        /// Append iNewRows empty rows at the end of the grid
        /// </summary>
        private void applyAddRows(int iNewRows)
        {
            // The total is capped at 30001 and only the rows actually gained are appended; with
            // 29995 rows and 10 requested the total becomes 30001 and 6 rows are added, numbered
            // 29996 to 30001.
            int iOldMax = vm.MaxRowInGrid;
            vm.MaxRowInGrid += iNewRows;
            if (vm.MaxRowInGrid >= 30001) vm.MaxRowInGrid = 30001;

            int iActualNew = vm.MaxRowInGrid - iOldMax;
            if (iActualNew > 0)
            {
                // Append rows (preserving existing data)
                GrdAccountItems.AppendRows(iActualNew);

                // Fill S.No for new rows
                for (int i = iOldMax; i < vm.MaxRowInGrid; i++)
                    GrdAccountItems.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        /// <summary>
        /// Delete iRows rows from the bottom of the grid (preserves remaining data)
        /// </summary>
        private void applyDeleteRows(int iRows)
        {
            // At least two rows must remain; with 128 rows a count of 127 is rejected and 126
            // leaves 2 rows.
            if (iRows < 0 || iRows >= vm.MaxRowInGrid - 1)
            {
                PopupService.Instance.ShowWarning("Invalid", "Invalid Row No.", null);
                return;
            }

            const int MaxCol = 9;
            // Rows are removed from the bottom: with 128 rows and 10 deleted, rows 0 to 117 are
            // copied out, the grid is rebuilt at 118 rows and refilled.
            int iNewRows = vm.MaxRowInGrid - iRows;

            // 1. Temporarily store remaining data
            var tempData = new string[iNewRows, MaxCol];
            for (int r = 0; r < iNewRows; r++)
            {
                for (int c = 1; c < MaxCol; c++)
                {
                    // Only data columns 1 to 8 are saved, since column 0 holds the serial number,
                    // which is written again below.
                    tempData[r, c] = GrdAccountItems.GetGridText(r, c);
                }
            }

            // 2. Clear grid and add new size of rows
            GrdAccountItems.AddRows(iNewRows);

            // 3. Re-populate data
            for (int r = 0; r < iNewRows; r++)
            {
                GrdAccountItems.SetGridText(r, 0, (r + 1).ToString());
                for (int c = 1; c < MaxCol; c++)
                {
                    GrdAccountItems.SetGridText(r, c, tempData[r, c]);
                }
            }
            GrdAccountItems.RefreshView(); // Ensure UI updates

            vm.MaxRowInGrid = iNewRows;
        }

        private void cmdClearAll_Click()
        {
            // Clear-all resets the count to 128 to match the rows initializeGrid creates, empties
            // the view model's GSTIN detail collection and the parent group, then rebuilds the
            // grid.
            vm.MaxRowInGrid = 128;
            while (vm.GSTINDetCol.Count > 0)
            {
                vm.GSTINDetCol.Remove(1);
            }
            vm.ParentGroupForNewMaster = "";
            TxtParentGroup.Text = "";
            initializeGrid();
        }

        /// <summary>
        /// Attaches TxtParentGroup behavior.
        /// </summary>
        private void initializeInputControls()
        {
            // The browse settings are handed to TxtParentGroup through UpdateBrowse, and the box
            // fills LstParentGroup inside PopupParentGroup from the AGRP_MAST master list.
            var objBrowse = new CBrHelp1();
            objBrowse.RecType = 2;
            objBrowse.MaxElmt = 5;

            LstParentGroup.Items.Clear();
            TxtParentGroup.BoxType = 5;
            TxtParentGroup.MaxChar = 40;
            TxtParentGroup.ShowListAtStartup = true;
            TxtParentGroup.UpdateBrowse(objBrowse, false);
            TxtParentGroup.UpdateListBox(LstParentGroup, PopupParentGroup);
            TxtParentGroup.MasterType = MasterConstants.AGRP_MAST;

            // The group is pushed to the grid both after a valid ValidateEntry and on EntryDone;
            // running it twice does no harm because it writes the same value each time.
            TxtParentGroup.ValidateEntry += txtGroup_ValidateEntry;
            // Once the user has actually confirmed a selection, propagate it to
            // the Parent Group column of every filled grid row.
            TxtParentGroup.EntryDone += (s, args) => updateGridParentGroup();
        }

        private void txtGroup_ValidateEntry(object sender, EventArgs e)
        {
            // Deferred so that the entry has been resolved before it is checked.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // If the entry is not valid by the time this runs, the grid is left as it is.
                if (!TxtParentGroup.ValidEntry) return;
                updateGridParentGroup();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Propagates the Parent Group entered in the selection box into the
        /// Parent Group column of every grid row that already has a GSTIN.
        /// Empty rows are skipped so this never creates junk blank-row data.
        /// </summary>
        private void updateGridParentGroup()
        {
            // An empty group never clears the grid, and a non-empty one overwrites any Parent
            // Group already typed in a filled row.
            string sGroup = (TxtParentGroup.Text ?? "").Trim();
            if (string.IsNullOrWhiteSpace(sGroup)) return;

            int iEnd = vm.getEndRowNo();
            // Rows from 0 through the view model's end row, inclusive, are checked, and only rows
            // with text in column 1 (GSTIN) get the group in column 3.
            for (int r = 0; r <= iEnd; r++)
            {
                if (string.IsNullOrWhiteSpace((GrdAccountItems.GetGridText(r, 1) ?? "").Trim())) continue;
                GrdAccountItems.SetGridText(r, 3, sGroup);
            }
        }

        private void initializeGrid()
        {
            // Widths set first, before any row is added.
            GrdAccountItems.FixedCols = 1;
            // FixedCols and GridWidth are set first, before any row is added.
            GrdAccountItems.GridWidth = 1870;

            List<string> dealerTypes = new List<string> {
                CommonFnc.getDealerStr(1),
                CommonFnc.getDealerStr(0),
                CommonFnc.getDealerStr(2),
                CommonFnc.getDealerStr(5),
                CommonFnc.getDealerStr(3)
            };

            // Columns are indexed from 0, so 1 is GSTIN, 3 Parent Group and 4 Type of Dealer, the
            // indexes the handlers below rely on; the S.No entry is not loaded and column 0 is
            // configured directly.
            var dataCols = new List<GridColDef>
            {
                new GridColDef { Name = "S.No", Width = 50, IsReadOnly = true },
                new GridColDef { Name = "GSTIN", Width = 160, BoxType = 0, MaxChar = 15 },
                new GridColDef { Name = "Party Name", Width = 300, BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = "Parent Group", Width = 200, BoxType = 5, HasList = true, MaxChar = 40, MasterType = MasterConstants.AGRP_MAST, RecType = 2, MaxElmt = 10, ShowListAtStartup = true },
                new GridColDef { Name = "Type of Dealer", Width = 120, BoxType = 4, HasList = true, MaxChar = 40, ShowListAtStartup = true, FixedListItems = dealerTypes },
                new GridColDef { Name = "Address1", Width = 260, BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = "Address2", Width = 260, BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = "Address3", Width = 260, BoxType = 0, MaxChar = 40 },
                new GridColDef { Name = "Address4", Width = 260, BoxType = 0, MaxChar = 40 },
            };

            // Create 128 rows before LoadColumns for initial population
            GrdAccountItems.AddRows(128);

            // GetRange(1, Count - 1) passes the eight data columns, GSTIN through Address4,
            // leaving out the S.No definition.
            GrdAccountItems.LoadColumns(dataCols.GetRange(1, dataCols.Count - 1));

            // Column 0 header and width
            GrdAccountItems.SetColumnHeader(0, "#");
            GrdAccountItems.SetColumnWidth(0, 50);

            // Pre-populate empty rows with S.No
            for (int i = 0; i < 128; i++)
            {
                // These serial numbers match the 128 rows just added; applyAddRows and
                // applyDeleteRows keep the numbering going as the row count changes.
                GrdAccountItems.SetGridText(i, 0, (i + 1).ToString());
            }

            // Inline cell editors (one QuaraNex per editable column).
            var gstinEditor = new QuaraNex { Hint = "Enter GSTIN" };
            gstinEditor.MakeTextAllCaps = true;
            CommonFunctions.AttachGSTINInputFilter(gstinEditor);

            // The editors are listed in data-column order, GSTIN first and Address4 last, one per
            // column passed to LoadColumns.
            List<QuaraNex> colEditors = new List<QuaraNex>
            {
                gstinEditor,
                new QuaraNex { Hint = "Enter Party Name" },
                new QuaraNex { Hint = "Select Parent Group" },
                new QuaraNex { Hint = "Select Dealer Type" },
                new QuaraNex { Hint = "Enter Address1" },
                new QuaraNex { Hint = "Enter Address2" },
                new QuaraNex { Hint = "Enter Address3" },
                new QuaraNex { Hint = "Enter Address4" }
            };
            GrdAccountItems.AssignEditors(colEditors);

            // Copy-paste follow-up is switched on so pasted GSTINs pass through
            // gridData_ActionAfterCopyPaste.
            GrdAccountItems.ActionAfterCopyPasteEnabled = true;
            GrdAccountItems.ActionAfterCopyPaste += new EventHandler<BusyGrid.AfterCopyPasteEventArgs>(gridData_ActionAfterCopyPaste);
            GrdAccountItems.ValidateCol += new EventHandler<BusyGrid.ValidateColEventArgs>(grdAccountItems_ValidateCol);
        }

        private void grdAccountItems_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Only Parent Group (3) and Type of Dealer (4) are checked, and a cell counts as empty
            // only when both the stored text and the text in the open editor are blank; e.Cancel
            // is then set.
            if (e.p_ColNo != 3 && e.p_ColNo != 4) return;

            string sCurVal = GrdAccountItems.GetGridText(e.p_RowNo, e.p_ColNo);
            string sActiveTxtVal = GrdAccountItems.GetActiveEditorText();
            if (string.IsNullOrWhiteSpace(sCurVal) && string.IsNullOrWhiteSpace(sActiveTxtVal))
                e.Cancel = true;
        }

        private void gridData_ActionAfterCopyPaste(object sender, BusyGrid.AfterCopyPasteEventArgs e)
        {
            // Continue is set for every pasted cell; only GSTIN cells in column 1 are changed,
            // trimmed and upper-cased to match the editor's all-caps input.
            e.Continue = true;
            if (e.ColNo == 1)
            {
                string sGSTIN = (GrdAccountItems.GetGridText(e.RowNo, e.ColNo) ?? "").Trim();
                if (!string.IsNullOrWhiteSpace(sGSTIN))
                    GrdAccountItems.SetGridText(e.RowNo, e.ColNo, sGSTIN.ToUpper());
            }
        }
    }
}
