/*
 * Lets the user pick a warehouse, an item and a format from pop-up lists, and fill a grid of item
 * names and quantities held in BCPrintFromStockStatusViewModel.itemList. The constructor builds
 * the grid once and then keeps the grid and the rows in step both ways. A change to itemList
 * redraws every line through showRows, and each row's own property changes redraw its line through
 * showRow. Text typed into the grid is written back to the row at that index. The three text boxes
 * share one pattern: focus opens the popup, leaving closes it unless focus moved into its list,
 * and a pick copies the text back.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.Models;
using Presentation.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Controller.Constants;


namespace Presentation.Views
{
    public partial class BCPrintFromStockStatus : Page
    {
        public BCPrintFromStockStatus()
        {
            InitializeComponent();

            // Set DataContext
            DataContext = new BCPrintFromStockStatusViewModel();

            // Setup grid
            SetupItemGrid();

            // The grid shows the view model's rows (item, labels to print); what is typed in it goes back to them.
            var vm = (BCPrintFromStockStatusViewModel)DataContext;
            // Only a change notification for itemList redraws the whole grid; other view-model
            // property changes are ignored here.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.itemList)) showRows(); };
            grdItem.MyGridTextChanged += (s, e) =>
            {
                var row = vm.rowAt(e.p_Row);
                // Removing before adding means repeated edits of the same row do not stack extra
                // showRow calls from this path, since removing a handler that is not attached does
                // nothing.
                row.PropertyChanged -= showRow;
                row.PropertyChanged += showRow;
                // Column 0 holds row numbers and is never written back. A quantity that is not a
                // positive integer is stored as 0, so "12" gives 12, while "-3", "0" or "abc" give
                // 0.
                if (e.p_Col == 1) row.name = e.p_Contents;
                else if (e.p_Col == 2) row.qty = int.TryParse(e.p_Contents, out int qty) && qty > 0 ? qty : 0;
            };
            // Draws any rows the view model already holds, once both handlers are in place.
            showRows();
        }

        private void showRows()
        {
            var rows = ((BCPrintFromStockStatusViewModel)DataContext).itemList;
            // Keeps at least the 30 rows that setup created, and more when itemList is longer: 45
            // rows give 45, and 5 rows give 30.
            grdItem.AddRows(System.Math.Max(30, rows.Count));
            // Renumbers every grid line, because the row count may have grown past the 30 numbered
            // in SetupItemGrid.
            for (int i = 0; i < grdItem.RowCount; i++) grdItem.SetGridText(i, 0, (i + 1).ToString());
            foreach (var row in rows)
            {
                // Subscribes each row so that later changes to it redraw its line.
                row.PropertyChanged += showRow;
                showRow(row, null);
            }
        }

        private void showRow(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var row = (ItemModel)sender;
            // The line is found by the row's current position in itemList, so a row no longer in
            // the list (IndexOf gives -1) is skipped rather than written to line -1.
            int i = ((BCPrintFromStockStatusViewModel)DataContext).itemList.IndexOf(row);
            if (i < 0) return;
            grdItem.SetGridText(i, 1, row.name);
            grdItem.SetGridText(i, 2, row.qty.ToString());
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupWarehouse.IsOpen = true;
        }

        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred to Background priority so it runs after focus has settled; if
            // the user moved into the list to click an entry, the popup stays open for that pick.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin)
                    PopupWarehouse.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstWarehouse.SelectedItem != null)
            {
                // Copies the entry's ToString text into the box, closes the popup and puts focus
                // back on the box.
                TxtWarehouse.Text = LstWarehouse.SelectedItem.ToString();
                PopupWarehouse.IsOpen = false;
                TxtWarehouse.Focus();
            }
        }

        private void TxtItem_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItem.IsOpen = true;
        }

        private void TxtItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the warehouse box, so a click in the item list is not lost.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstItem.IsKeyboardFocusWithin)
                    PopupItem.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstItem.SelectedItem != null)
            {
                TxtItem.Text = LstItem.SelectedItem.ToString();
                PopupItem.IsOpen = false;
                TxtItem.Focus();
            }
        }

        private void TxtFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFormat.IsOpen = true;
        }

        private void TxtFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the warehouse box, applied to the format list.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstFormat.IsKeyboardFocusWithin)
                    PopupFormat.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFormat.SelectedItem != null)
            {
                TxtFormat.Text = LstFormat.SelectedItem.ToString();
                PopupFormat.IsOpen = false;
                TxtFormat.Focus();
            }
        }

        private void SetupItemGrid()
        {
            // The first column, which holds the row numbers, is the one fixed column.
            grdItem.FixedCols = 1;
            grdItem.GridWidth = 2700;
            grdItem.GridHeight = 600;

            // Define grid columns
            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef
                {
                    Name = "Item Name",
                    Width = 350,
                    EditorType = "QuaraNex",
                    Hint = "Enter Item Name",
                    HasList = true,
                    BoxType = 5,
                    MaxChar = 40,
                    MasterType = MasterConstants.ITEM_MAST,
                    RecType = 3,
                    MaxElmt = 10,
                    ShowAllMasters = false,
                    ShowListAtStartup = true
                },
                new GridColDef
                {
                    Name = "Qty",
                    Width = 100,
                    Hint = "Enter Qty",
                    HasList = false,
                    BoxType = 1
                }
            };

            // Add 30 empty rows
            grdItem.AddRows(30);

            // Load columns into grid
            grdItem.LoadColumns(columns.GetRange(1, columns.Count - 1));

            // Set header for first column "#"
            grdItem.SetColumnHeader(0, "#");
            // LoadColumns received only the Item Name and Qty definitions, so the "#" column 0
            // gets its header and its 60 width here, matching the first definition.
            grdItem.SetColumnWidth(0, 60);

            // Set row numbers in first column
            for (int i = 0; i < 30; i++)
            {
                // Numbers the initial 30 lines from 1 to 30; showRows renumbers them when more are
                // added.
                grdItem.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors for all cells
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Item Name" },
                new QuaraNex { Hint = "Enter Qty" },
                new QuaraNex { Hint = "Enter Unit" },
                new QuaraNex { Hint = "Enter Price" },
                new QuaraNex { Hint = "Enter Amount" },
                new QuaraNex { Hint = "Enter Tax%" },
                new QuaraNex { Hint = "Enter Final Amount" }
            };

            grdItem.AssignEditors(editors);

        }
    }
}
