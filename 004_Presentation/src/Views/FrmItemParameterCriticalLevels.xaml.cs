/*
 * Displays item parameter critical levels in an editable grid and offers three lookup text boxes
 * whose lists open in popups. The constructor creates the view model, binds it as DataContext and
 * configures the controls. It then follows grid size changes and the view model's RowsLoaded
 * event. When rows load, showRows copies each row into the grid. In the other direction,
 * MyGridTextChanged writes cell edits back into the row object at the same index. Both directions
 * share one column layout: column 0 is the row number, columns 1 to 5 are the parameters, and
 * columns 6 to 8 are the minimum, reorder and maximum quantities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CrossCutting;
using Heimdall;
using Presentation;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Views;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmItemParameterCriticalLevels.xaml
    /// View of item parameter critical levels window
    /// </summary>
    public partial class FrmItemParameterCriticalLevels : Page
    {
        private FrmItemParameterCriticalLevelsViewModel vm;

        public FrmItemParameterCriticalLevels()
        {
            InitializeComponent();
            // The view model must exist before initializeControls runs, because the warehouse list
            // takes its ItemsSource from vm.WarehouseTypeList.
            vm = new FrmItemParameterCriticalLevelsViewModel();
            this.DataContext = vm;
            initializeControls();
            GridBorder.SizeChanged += GridBorder_SizeChanged;
            // Each RowsLoaded raise rewrites the grid from the view model's current rows.
            vm.RowsLoaded += (s, e) => showRows();
        }

        /// <summary>Writes the view model's rows (the kept levels Show Parameters loaded) into the grid.</summary>
        private void showRows()
        {
            // The grid is only ever grown here, never shrunk; for example, 25 loaded rows against
            // the initial 20 grid rows adds 5 rows.
            if (vm.CriticalLevelRows.Count > GrdCriticalLevels.RowCount) GrdCriticalLevels.AddRows(vm.CriticalLevelRows.Count - GrdCriticalLevels.RowCount);
            for (int i = 0; i < vm.CriticalLevelRows.Count; i++)
            {
                var r = vm.CriticalLevelRows[i];
                // Cell order follows the grid's data columns, so cells[0] goes to Param 1 and
                // cells[7] goes to Maximum Level.
                string[] cells = { r.Param1, r.Param2, r.Param3, r.Param4, r.Param5, qty(r.MinimumLevelQty), qty(r.ReorderLevelQty), qty(r.MaximumLevelQty) };
                // The c + 1 offset skips column 0, which holds the row number, and a null
                // parameter is written as an empty cell.
                for (int c = 0; c < cells.Length; c++) GrdCriticalLevels.SetGridText(i, c + 1, cells[c] ?? "");
            }
        }

        /// <summary>
        /// A zero quantity is shown as a blank cell, so 0 gives "" and 12.5 gives "12.5", formatted
        /// by the current culture.
        /// </summary>
        private static string qty(double v) => v == 0 ? "" : v.ToString();

        private void GridBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The border's width is subtracted so the grid fits inside it; a 1102 by 402 border
            // gives a 1100 by 400 grid, with fractions truncated by the int cast.
            double borderWidth = 2.0;
            GrdCriticalLevels.GridWidth = (int)(e.NewSize.Width - borderWidth);
            GrdCriticalLevels.GridHeight = (int)(e.NewSize.Height - borderWidth);
        }

        /// <summary>
        /// Initialize item parameter critical levels screen controls
        /// </summary>
        private void initializeControls()
        {
            CBrHelp1 brSpecifyItemH1 = new CBrHelp1();

            TxtSpecifyItem.BoxType = 5;
            TxtSpecifyItem.MaxChar = 40;
            TxtSpecifyItem.MasterType = MasterConstants.ITEM_MAST;

            brSpecifyItemH1.MaxElmt = 10;
            brSpecifyItemH1.RecType = 3;

            LstSpecifyItem.Visibility = Visibility.Visible;
            // The browse helper and the list box are attached to the text box only after its
            // BoxType, MaxChar and MasterType have been set above.
            TxtSpecifyItem.UpdateBrowse(brSpecifyItemH1, false);
            TxtSpecifyItem.UpdateListBox(LstSpecifyItem);
            TxtSpecifyItem.ShowListAtStartup = true;

            LstWarehouse.Visibility = Visibility.Visible;
            // In WPF, setting ItemsSource throws while Items still holds entries, so the list is
            // cleared first.
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 4;
            TxtWarehouse.MaxChar = 20;
            TxtWarehouse.MaxElmt = 2;
            // The list shows the view model's collection directly, which is why vm must be
            // assigned before this method runs.
            LstWarehouse.ItemsSource = vm.WarehouseTypeList;
            TxtWarehouse.UpdateListBox(LstWarehouse);
            TxtWarehouse.ShowListAtStartup = true;

            // Initialize Select Warehouse textbox for the search window

            TxtSelectWarehouse.BoxType = 5;
            TxtSelectWarehouse.MaxChar = 20;
            TxtSelectWarehouse.MasterType = MasterConstants.MC_MAST;

            CBrHelp1 brWarehouseH1 = new CBrHelp1();
            brWarehouseH1.MaxElmt = 10;
            brWarehouseH1.RecType = 10;

            LstSelectWarehouse.Visibility = Visibility.Visible;
            // This text box uses its own browse helper with different settings from the item one,
            // so the two lookups do not share state.
            TxtSelectWarehouse.UpdateBrowse(brWarehouseH1, false);
            TxtSelectWarehouse.UpdateListBox(LstSelectWarehouse);
            TxtSelectWarehouse.ShowListAtStartup = true;

            brSpecifyItemH1 = null;
            brWarehouseH1 = null;

            // Setup critical levels grid
            setupCriticalLevelsGrid();
        }

        /// <summary>
        /// Initialize critical levels grid with columns
        /// </summary>
        private void setupCriticalLevelsGrid()
        {
            // Only the row-number column stays fixed while the data columns scroll.
            GrdCriticalLevels.FixedCols = 1;

            // Set grid dimensions to prevent infinite expansion
            GrdCriticalLevels.GridWidth = 1100;
            GrdCriticalLevels.GridHeight = 400;

            // The "#" definition is listed but never loaded: GetRange below skips it, and column 0
            // is set up by hand instead, keeping the data columns at indices 1 to 8.
            List<GridColDef> columnDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef { Name = "Param 1", Width = 100, EditorType = "QuaraNex", Hint = "Param 1", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Param 2", Width = 100, EditorType = "QuaraNex", Hint = "Param 2", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Param 3", Width = 100, EditorType = "QuaraNex", Hint = "Param 3", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Param 4", Width = 100, EditorType = "QuaraNex", Hint = "Param 4", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Param 5", Width = 100, EditorType = "QuaraNex", Hint = "Param 5", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Minimum Level(Qty.)", Width = 130, EditorType = "QuaraNex", Hint = "Enter Qty", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Reorder Level(Qty.)", Width = 130, EditorType = "QuaraNex", Hint = "Enter Qty", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Maximum Level(Qty.)", Width = 140, EditorType = "QuaraNex", Hint = "Enter Qty", HasList = false, BoxType = 1 }
            };
            // The grid starts with 20 numbered rows whether or not any data has loaded.
            int rowCount = 20;

            GrdCriticalLevels.AddRows(rowCount);
            // GetRange(1, Count - 1) passes the 8 data column definitions out of the 9 listed,
            // dropping "#".
            GrdCriticalLevels.LoadColumns(columnDefs.GetRange(1, columnDefs.Count - 1));
            GrdCriticalLevels.SetColumnHeader(0, "#");
            // Column 0 gets width 40, not the 60 in the unloaded "#" definition.
            GrdCriticalLevels.SetColumnWidth(0, 40);

            for (int i = 0; i < rowCount; i++)
            {
                // Row numbers are 1-based, so grid row 0 shows "1".
                GrdCriticalLevels.SetGridText(i, 0, (i + 1).ToString());
            }

            // The grid expects one editor per data column in the same order as the loaded columns,
            // so the eight hints match the eight column definitions.
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Param 1" },
                new QuaraNex { Hint = "Param 2" },
                new QuaraNex { Hint = "Param 3" },
                new QuaraNex { Hint = "Param 4" },
                new QuaraNex { Hint = "Param 5" },
                new QuaraNex { Hint = "Enter Qty" },
                new QuaraNex { Hint = "Enter Qty" },
                new QuaraNex { Hint = "Enter Qty" }
            };

            GrdCriticalLevels.AssignEditors(editors);

            // Subscribe to grid events
            GrdCriticalLevels.MyGridTextChanged += GrdCriticalLevels_MyGridTextChanged;
            GrdCriticalLevels.MyColEntryDone += GrdCriticalLevels_MyColEntryDone;
            GrdCriticalLevels.KeyPress += GrdCriticalLevels_KeyPress;
            GrdCriticalLevels.KeyDown += GrdCriticalLevels_KeyDown;
            GrdCriticalLevels.ValidateRow += GrdCriticalLevels_ValidateRow;
            GrdCriticalLevels.ValidateCol += GrdCriticalLevels_ValidateCol;
            GrdCriticalLevels.MyGotFocus += GrdCriticalLevels_MyGotFocus;
            GrdCriticalLevels.MyLostFocus += GrdCriticalLevels_MyLostFocus;
            GrdCriticalLevels.MyRowDeleted += GrdCriticalLevels_MyRowDeleted;
            GrdCriticalLevels.MyRowChanged += GrdCriticalLevels_MyRowChanged;
            GrdCriticalLevels.RowColChange += GrdCriticalLevels_RowColChange;
            GrdCriticalLevels.MyCanDeleteRow += GrdCriticalLevels_MyCanDeleteRow;
            GrdCriticalLevels.MyCanInsertRow += GrdCriticalLevels_MyCanInsertRow;
            GrdCriticalLevels.MyCanEditCol += GrdCriticalLevels_MyCanEditCol;
        }

        // Critical levels grid event handlers
        private void GrdCriticalLevels_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int nRow = e.p_Row;
            int nCol = e.p_Col;
            string sValue = e.p_Contents;

            // Edits to grid rows that have no matching view-model row are not stored anywhere;
            // with 3 rows loaded, an edit on grid row 10 is dropped.
            if (vm != null && nRow < vm.CriticalLevelRows.Count)
            {
                var clr = vm.CriticalLevelRows[nRow];

                // Column numbers follow the grid layout; column 0, the row number, falls through
                // the switch with no effect.
                switch (nCol)
                {
                    case 1:
                        clr.Param1 = sValue;
                        break;
                    case 2:
                        clr.Param2 = sValue;
                        break;
                    case 3:
                        clr.Param3 = sValue;
                        break;
                    case 4:
                        clr.Param4 = sValue;
                        break;
                    case 5:
                        clr.Param5 = sValue;
                        break;
                    case 6:
                        // A value that fails to parse, including an emptied cell, leaves the
                        // previous quantity in place, so clearing a cell does not reset the
                        // quantity to 0.
                        if (double.TryParse(sValue, out double minLevel))
                            clr.MinimumLevelQty = minLevel;
                        break;
                    case 7:
                        if (double.TryParse(sValue, out double reorderLevel))
                            clr.ReorderLevelQty = reorderLevel;
                        break;
                    case 8:
                        if (double.TryParse(sValue, out double maxLevel))
                            clr.MaximumLevelQty = maxLevel;
                        break;
                }
            }
        }

        private void GrdCriticalLevels_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdCriticalLevels_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdCriticalLevels_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdCriticalLevels_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void GrdCriticalLevels_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void GrdCriticalLevels_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void GrdCriticalLevels_MyLostFocus(object sender, EventArgs e)
        {
        }

        private void GrdCriticalLevels_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
        }

        private void GrdCriticalLevels_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdCriticalLevels_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void GrdCriticalLevels_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }

        private void GrdCriticalLevels_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }

        private void GrdCriticalLevels_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
        }

        /// <summary>
        /// Opens the list popup for Specify Item textbox
        /// </summary>
        private void TxtSpecifyItem_GotFocus(object sender, RoutedEventArgs e)
        {
            // The list opens as soon as the text box takes focus, which fits ShowListAtStartup
            // being set on the box.
            PopupSpecifyItem.IsOpen = true;
        }

        private void TxtSpecifyItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // The close check runs later, at Background priority, so that focus moving into the
            // list has settled first; checking at once would close the popup before a click in the
            // list could select anything.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSpecifyItem.IsKeyboardFocusWithin)
                {
                    PopupSpecifyItem.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSpecifyItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, such as when the list is cleared, leaves the text and the popup
            // unchanged.
            if (LstSpecifyItem.SelectedItem != null)
            {
                // The box receives the item's ToString text, so items must render as the value the
                // user expects to see.
                TxtSpecifyItem.Text = LstSpecifyItem.SelectedItem.ToString();
                PopupSpecifyItem.IsOpen = false;
            }
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupWarehouse.IsOpen = true;
        }

        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // The deferred check keeps the warehouse popup open while the keyboard focus sits in
            // its list.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin)
                {
                    PopupWarehouse.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstWarehouse.SelectedItem != null)
            {
                // Choosing an entry fills the box and closes the popup in one step.
                TxtWarehouse.Text = LstWarehouse.SelectedItem.ToString();
                PopupWarehouse.IsOpen = false;
            }
        }

        // Search window popup handlers
        private void TxtSelectWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectWarehouse.IsOpen = true;
        }

        private void TxtSelectWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // The same deferral is used here, so a click into the search list does not close its
            // popup before the selection registers.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectWarehouse.IsKeyboardFocusWithin)
                {
                    PopupSelectWarehouse.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSelectWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectWarehouse.SelectedItem != null)
            {
                // The search box shows the chosen entry's ToString text, and the popup then
                // closes.
                TxtSelectWarehouse.Text = LstSelectWarehouse.SelectedItem.ToString();
                PopupSelectWarehouse.IsOpen = false;
            }
        }
    }
}
