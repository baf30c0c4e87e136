/*
 * Code-behind for the physical stock entry page: it builds an eight-column grid of row number,
 * item name, and physical, book and difference quantities in main and alternate units, keeps that
 * grid in step with the view model's rows, and wires four text-box dropdowns that each open a
 * popup list. The view model is created in the constructor and set as the DataContext. Grid and
 * dropdown setup wait for the first Loaded event. A RequestClose from the view model navigates
 * back.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class CreatePhysicalStock : Page
    {
        public CreatePhysicalStockViewModel ViewModel { get; set; }
        /// <summary>
        /// Loaded can fire again when the page is shown anew, and this flag stops the columns, 30
        /// rows and dropdown setup from being applied twice.
        /// </summary>
        private bool _isInitialized;
        public CreatePhysicalStock()
        {
            InitializeComponent();
            ViewModel = new (  );

            this.DataContext = ViewModel;

            ViewModel.RequestClose += ViewModel_RequestClose;
            // A typed cell goes to the view model, which gives the row's book stock and difference back; the
            // rows it changes itself (moved, loaded, merged, saved) are written again, the cursor on the current one.
            GrdPhysicalStock.MyGridTextChanged += (s, e) => { ViewModel.setCell(e.p_Row, e.p_Col, e.p_Contents); writeRow(e.p_Row); };
            // Keeps the view model's CurrentRow in step with the grid, so the RowsChanged handler
            // can put the cursor back on that row.
            GrdPhysicalStock.MyRowChanged += (s, e) => ViewModel.CurrentRow = e.NewRowNo;
            ViewModel.RowsChanged += (s, e) =>
            {
                // The grid only grows: with 35 model rows and 30 grid rows, 5 are appended, while
                // grid rows past the model's count are blanked by writeRow. Every row is then
                // rewritten and the cursor goes to column 1, the item name.
                if (GrdPhysicalStock.RowCount < ViewModel.Rows.Count) GrdPhysicalStock.AppendRows(ViewModel.Rows.Count - GrdPhysicalStock.RowCount);
                for (int r = 0; r < GrdPhysicalStock.RowCount; r++) writeRow(r);
                GrdPhysicalStock.PositionCursorOnCell(ViewModel.CurrentRow, 1);
            };
            this.Loaded += CreatePhysicalStock_Loaded;
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // With no navigation history, or when the page is hosted without a NavigationService,
            // the close request does nothing.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        private void CreatePhysicalStock_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isInitialized) { return; }
            _isInitialized = true;
            this.InitializeGrid();

            this.InitializeDropdowns();

        }

        private void InitializeGrid()
        {
            // Column 0 holds the row numbers and stays fixed while the other columns scroll.
            GrdPhysicalStock.FixedCols = 1;
            GrdPhysicalStock.GridWidth = 1200;
            GrdPhysicalStock.GridHeight = 600;

            // The "#" entry is dropped when loading (GetRange from index 1 leaves 7 definitions),
            // and column 0's header and width are set directly afterwards.
            var columns = new List<GridColDef>
            {
                new (){ Name = "#" , Width = 60 },
                new () { Name = "Item Name"  				, Width = 350, EditorType = "QuaraNex", Hint = "Enter Item Name" 	, HasList = true, BoxType = 5, MaxChar = 40 , MasterType = MasterConstants.ITEM_MAST, RecType = 3, MaxElmt = 10, ShowAllMasters = false , ShowListAtStartup = true	},
                new () { Name = "Physical Stock Main"		, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 },
                new () { Name = "Physical Stock Alt." 		, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 	},
                new () { Name = "Book Stock Main"			, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 	},
                new () { Name = "Book Stock Alt."			, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 	},
                new() { Name = "Difference Main"			, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 	},
                new() { Name = "Difference Alt."			, Width = 120 , Hint = "Enter Value"		, HasList = false, BoxType = 1 	},
            };

            // Add blank rows
            GrdPhysicalStock.AddRows(30); // Adding 30 blank rows

            // load columns in the grid and Add Row No.
            GrdPhysicalStock.LoadColumns(columns.GetRange(1, columns.Count - 1));
            GrdPhysicalStock.SetColumnHeader(0, "#");
            GrdPhysicalStock.SetColumnWidth(0, 60);

            // Numbers the 30 starting rows 1 to 30; writeRow writes the same numbers again for
            // each row it redraws.
            for (int r = 0; r < 30; r++) { GrdPhysicalStock.SetGridText(r, 0, (r + 1).ToString()); }

            // Seven editors, one for each loaded definition: the item name first, then the six
            // quantity columns.
            var editors = new List<QuaraNex>
            {
                new () { Hint = "Enter Item Name"  },
                new () { Hint = "Enter Value"  },
                new () { Hint = "Enter Value"  },
                new () { Hint = "Enter Value"  },
                new () { Hint = "Enter Value" },
                new () { Hint = "Enter Value"  },
                new () { Hint = "Enter Value"  },
            };

            GrdPhysicalStock.AssignEditors(editors);

        }

        /// <summary>
        /// Redraws grid row r from ViewModel.Rows[r], or blanks it when the model has no such row.
        /// Quantities stay blank while the item name is empty, so unused rows show no zeros. Once
        /// an item is set, 1.23456 shows as "1.235" and 0 shows as "0".
        /// </summary>
        private void writeRow(int r)
        {
            var row = r < ViewModel.Rows.Count ? ViewModel.Rows[r] : null;
            string qty(double v) => row == null || string.IsNullOrEmpty(row.ItemName) ? "" : v.ToString("0.###");
            GrdPhysicalStock.SetGridText(r, 0, (r + 1).ToString());
            GrdPhysicalStock.SetGridText(r, 1, row?.ItemName ?? "");
            // The value order matches grid columns 2 to 7: physical, book, then difference, each
            // with main before alt.
            double[] values = row == null ? new double[6] : new[] { row.PhysicalMain, row.PhysicalAlt, row.BookMain, row.BookAlt, row.DiffMain, row.DiffAlt };
            for (int c = 0; c < 6; c++) GrdPhysicalStock.SetGridText(r, c + 2, qty(values[c]));
        }

        private void TxtSub_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSub.IsOpen = true;
        }

        private void TxtSub_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check runs at Background priority so that focus has already moved. If it moved
            // into the list, for example on a click on an item, the popup stays open.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (!LstSub.IsKeyboardFocusWithin) { PopupSub.IsOpen = false; }
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// A double-click with nothing selected does nothing. Otherwise the chosen text is copied
        /// into the box.
        /// </summary>
        private void LstSub_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstSub.SelectedItem != null)
            {
                TxtSub.Text = LstSub.SelectedItem.ToString();
                // The text box makes the list visible again the next time it shows it.
                LstSub.Visibility = Visibility.Collapsed;
            }
        }

        private void TxtSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSeries.IsOpen = true;
        }

        private void TxtSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close as the sub dropdown, keeping the popup open while the series
            // list holds focus.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (!LstSeries.IsKeyboardFocusWithin) { PopupSeries.IsOpen = false; }
            }, DispatcherPriority.Background);
        }

        private void LstSeries_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstSeries.SelectedItem != null)
            {
                TxtSeries.Text = LstSeries.SelectedItem.ToString();
                LstSeries.Visibility = Visibility.Collapsed;
            }
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupWarehouse.IsOpen = true;
        }

        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close, keeping the popup open while the warehouse list holds focus.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin) { PopupWarehouse.IsOpen = false; }
            }, DispatcherPriority.Background);
        }

        private void LstWarehouse_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstWarehouse.SelectedItem != null)
            {
                TxtWarehouse.Text = LstWarehouse.SelectedItem.ToString();
                LstWarehouse.Visibility = Visibility.Collapsed;
            }
        }

        private void TxtBasis_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupBasis.IsOpen = true;
        }

        private void TxtBasis_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close, keeping the popup open while the basis list holds focus.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (!LstBasis.IsKeyboardFocusWithin) { PopupBasis.IsOpen = false; }
            }, DispatcherPriority.Background);
        }

        private void LstBasis_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstBasis.SelectedItem != null)
            {
                TxtBasis.Text = LstBasis.SelectedItem.ToString();
                LstBasis.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets up each dropdown in the same order: show its list again, since a double-click may
        /// have collapsed it, then clear Items before setting ItemsSource. WPF throws if
        /// ItemsSource is set while Items still holds entries.
        /// </summary>
        private void InitializeDropdowns()
        {
            LstSub.Visibility = Visibility.Visible;
            LstSub.Items.Clear();
            TxtSub.BoxType = 4;
            TxtSub.MaxChar = 40;
            // The sub and series choices come from the view model's fetched data, while warehouse
            // and basis use its fixed two-value lists.
            LstSub.ItemsSource = this.ViewModel.SubList;
            // Called after ItemsSource is set, so the text box receives the list with its items
            // already in place.
            TxtSub.UpdateListBox(LstSub);
            TxtSub.ShowListAtStartup = true;

            LstSeries.Visibility = Visibility.Visible;
            LstSeries.Items.Clear();
            TxtSeries.BoxType = 4;
            TxtSeries.MaxChar = 40;
            LstSeries.ItemsSource = this.ViewModel.SeriesList;
            TxtSeries.UpdateListBox(LstSeries);
            TxtSeries.ShowListAtStartup = true;

            LstWarehouse.Visibility = Visibility.Visible;
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 4;
            TxtWarehouse.MaxChar = 40;
            LstWarehouse.ItemsSource = this.ViewModel.WarehouseList;
            TxtWarehouse.UpdateListBox(LstWarehouse);
            TxtWarehouse.ShowListAtStartup = true;

            LstBasis.Visibility = Visibility.Visible;
            LstBasis.Items.Clear();
            TxtBasis.BoxType = 4;
            TxtBasis.MaxChar = 40;
            LstBasis.ItemsSource = this.ViewModel.BasisList;
            TxtBasis.UpdateListBox(LstBasis);
            TxtBasis.ShowListAtStartup = true;
        }
    }
}
