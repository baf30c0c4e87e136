/*
 * Builds a page for copying vouchers from a source to a target. The page creates a
 * CopyVouchersViewModel, makes it the DataContext and goes back in navigation when the view model
 * raises RequestClose. The constructor sets up the list-backed input boxes for the source, filter
 * and target panels, then a six-column voucher grid whose cell edits are passed to the view model.
 * Each list-backed box follows the same popup pattern: the popup opens on focus, closes when an
 * item is picked (copying the item's text into the box), and closes on focus loss unless focus has
 * moved into its list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Domain;
using Controller;
using Presentation.Data;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmCopyVouchers : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set once in the constructor and shared by every handler below; the panel setup reads its
        /// lists and the grid handler passes edits to it.
        /// </summary>
        private CopyVouchersViewModel vm;

        public FrmCopyVouchers()
        {
            // Must run first: the named controls used by initializeControls and setupVoucherGrid
            // are only created here.
            InitializeComponent();
            // The view model has to exist before initializeControls, which reads vm.VchTypeList,
            // vm.VchSeriesList and vm.RangeList as list sources.
            vm = new CopyVouchersViewModel();
            DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;
            initializeControls();
            setupVoucherGrid();
        }

        /// <summary>
        /// Goes back only when the page is hosted by a NavigationService with history behind it;
        /// otherwise the request is ignored and the page stays shown.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// For each list-backed box the list is made visible, the box's limits are set,
        /// ShowListAtStartup is turned on, the list's ItemsSource is bound to a view-model
        /// collection, and then UpdateListBox links the box to that list. Plain boxes only get
        /// BoxType and MaxChar.
        /// </summary>
        private void initializeControls()
        {
            // ---- SOURCE PANEL ----

            // Source Vch Type ListBox
            LstSourceVchType.Visibility = Visibility.Visible;
            TxtSourceVchType.BoxType = 4;
            TxtSourceVchType.MaxChar = 10;
            TxtSourceVchType.MaxElmt = 10;
            TxtSourceVchType.ShowListAtStartup = true;
            // ItemsSource is assigned before UpdateListBox so the box is linked to a list that
            // already has its items.
            LstSourceVchType.ItemsSource = vm.VchTypeList;
            TxtSourceVchType.UpdateListBox(LstSourceVchType);

            // Source Vch Series ListBox
            LstSourceVchSeries.Visibility = Visibility.Visible;
            TxtSourceVchSeries.BoxType = 4;
            TxtSourceVchSeries.MaxChar = 10;
            TxtSourceVchSeries.MaxElmt = 10;
            TxtSourceVchSeries.ShowListAtStartup = true;
            LstSourceVchSeries.ItemsSource = vm.VchSeriesList;
            TxtSourceVchSeries.UpdateListBox(LstSourceVchSeries);

            // Source Tran Type
            TxtSourceTranType.BoxType = 0;
            TxtSourceTranType.MaxChar = 20;

            // ---- FILTER PANEL ----

            // Range ListBox
            LstRange.Visibility = Visibility.Visible;
            // Same setup as the voucher boxes except for a MaxChar of 20 and a MaxElmt of 5.
            TxtRange.BoxType = 4;
            TxtRange.MaxChar = 20;
            TxtRange.MaxElmt = 5;
            TxtRange.ShowListAtStartup = true;
            // The range choices come from vm.RangeList; a picked range is copied into TxtRange by
            // LstRange_SelectionChanged.
            LstRange.ItemsSource = vm.RangeList;
            TxtRange.UpdateListBox(LstRange);

            // Start/End Dates
            TxtStartDate.BoxType = 2;
            TxtStartDate.MaxChar = 10;
            TxtEndDate.BoxType = 2;
            TxtEndDate.MaxChar = 10;

            // ---- TARGET PANEL ----

            // Target Vch Type
            LstTargetVchType.Visibility = Visibility.Visible;
            TxtTargetVchType.BoxType = 4;
            TxtTargetVchType.MaxChar = 10;
            TxtTargetVchType.MaxElmt = 10;
            TxtTargetVchType.ShowListAtStartup = true;
            // Bound to the same vm.VchTypeList instance as the source list, so both lists show the
            // same entries.
            LstTargetVchType.ItemsSource = vm.VchTypeList;
            TxtTargetVchType.UpdateListBox(LstTargetVchType);

            // Target Vch Series
            LstTargetVchSeries.Visibility = Visibility.Visible;
            TxtTargetVchSeries.BoxType = 4;
            TxtTargetVchSeries.MaxChar = 10;
            TxtTargetVchSeries.MaxElmt = 10;
            TxtTargetVchSeries.ShowListAtStartup = true;
            // Also shares vm.VchSeriesList with the source series list.
            LstTargetVchSeries.ItemsSource = vm.VchSeriesList;
            TxtTargetVchSeries.UpdateListBox(LstTargetVchSeries);

            // Target Tran Type
            TxtTargetTranType.BoxType = 0;
            TxtTargetTranType.MaxChar = 20;
        }

        /// <summary>
        /// Sets the grid size, defines six columns, adds six rows, loads the columns, assigns one
        /// QuaraNex editor per column and subscribes to the grid's text and row events.
        /// </summary>
        private void setupVoucherGrid()
        {
            GrdVouchers.FixedCols = 0;
            GrdVouchers.GridWidth = 1100;
            GrdVouchers.GridHeight = 200;

            // Each column uses a QuaraNex editor without a list; the widths add up to
            // 140+100+100+120+400+140 = 1000, which fits in the 1100 grid width.
            List<GridColDef> cols = new List<GridColDef>()
            {
                new GridColDef { Name = "Vch Series", Width = 140, EditorType = "QuaraNex", BoxType = 0, HasList = false },
                new GridColDef { Name = "Vch Date",   Width = 100, EditorType = "QuaraNex", BoxType = 2, HasList = false },
                new GridColDef { Name = "Vch No.",    Width = 100, EditorType = "QuaraNex", BoxType = 0, HasList = false },
                new GridColDef { Name = "Sale Type",  Width = 120, EditorType = "QuaraNex", BoxType = 0, HasList = false },
                new GridColDef { Name = "Party",      Width = 400, EditorType = "QuaraNex", BoxType = 0, HasList = false },
                new GridColDef { Name = "Vch Amt",    Width = 140, EditorType = "QuaraNex", BoxType = 1, HasList = false },
            };

            GrdVouchers.AddRows(6);
            GrdVouchers.LoadColumns(cols);

            // Six editors with empty hints, one for each of the six column definitions above, in
            // the same order.
            List<QuaraNex> editors = new List<QuaraNex>()
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
            };

            GrdVouchers.AssignEditors(editors);
            // The handlers are attached last, after the rows, columns and editors are in place.
            GrdVouchers.MyGridTextChanged += grdVouchers_MyGridTextChanged;
            GrdVouchers.MyRowChanged += grdVouchers_MyRowChanged;
        }

        /// <summary>
        /// Passes the row, column and new contents of an edited cell to vm.updateVoucherSelection;
        /// the view model decides what the edit means.
        /// </summary>
        private void grdVouchers_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Guards against a null view model, so a grid event raised before vm is assigned is
            // ignored.
            if (vm == null) return;
            vm.updateVoucherSelection(e.p_Row, e.p_Col, e.p_Contents);
        }

        private void grdVouchers_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        #region ListBox/Popup Wiring

        // Source VchType
        private void TxtSourceVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening on GotFocus lets the user see the choices as soon as the box is entered.
            PopupSourceVchType.IsOpen = true;
        }

        private void TxtSourceVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check runs later, at Background priority, so focus has already moved when it
            // runs. If the user clicked into the list, the list now holds keyboard focus and the
            // popup stays open for the pick; closing at once would hide the list before the click
            // lands.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSourceVchType.IsKeyboardFocusWithin)
                    PopupSourceVchType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// SelectionChanged can fire with a null SelectedItem (for example when the selection is
        /// cleared), so only a real item is copied.
        /// </summary>
        private void LstSourceVchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSourceVchType.SelectedItem != null)
            {
                // The item's ToString() text becomes the box text, then the popup is closed
                // because the pick is done.
                TxtSourceVchType.Text = LstSourceVchType.SelectedItem.ToString();
                PopupSourceVchType.IsOpen = false;
            }
        }

        // Source VchSeries
        private void TxtSourceVchSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSourceVchSeries.IsOpen = true;
        }

        private void TxtSourceVchSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Same deferred check as the other boxes: the series popup closes only if its list
                // did not take focus.
                if (!LstSourceVchSeries.IsKeyboardFocusWithin)
                    PopupSourceVchSeries.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSourceVchSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSourceVchSeries.SelectedItem != null)
            {
                TxtSourceVchSeries.Text = LstSourceVchSeries.SelectedItem.ToString();
                PopupSourceVchSeries.IsOpen = false;
            }
        }

        // Filter SaleType
        private void TxtFilterSaleType_GotFocus(object sender, RoutedEventArgs e)
        {
            // The filter boxes open their popups the same way as the source boxes.
            PopupFilterSaleType.IsOpen = true;
        }

        private void TxtFilterSaleType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Keeps the sale type popup open while its list holds keyboard focus; closes it
                // otherwise.
                if (!LstFilterSaleType.IsKeyboardFocusWithin)
                    PopupFilterSaleType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFilterSaleType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFilterSaleType.SelectedItem != null)
            {
                TxtFilterSaleType.Text = LstFilterSaleType.SelectedItem.ToString();
                PopupFilterSaleType.IsOpen = false;
            }
        }

        // Filter Party
        private void TxtFilterParty_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFilterParty.IsOpen = true;
        }

        private void TxtFilterParty_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFilterParty.IsKeyboardFocusWithin)
                    PopupFilterParty.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFilterParty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFilterParty.SelectedItem != null)
            {
                // Copies the picked party's text into the filter box and closes the popup.
                TxtFilterParty.Text = LstFilterParty.SelectedItem.ToString();
                PopupFilterParty.IsOpen = false;
            }
        }

        // Filter WH
        private void TxtFilterWH_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFilterWH.IsOpen = true;
        }

        private void TxtFilterWH_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Deferred so that clicking a warehouse entry is not lost to an early close.
                if (!LstFilterWH.IsKeyboardFocusWithin)
                    PopupFilterWH.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFilterWH_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFilterWH.SelectedItem != null)
            {
                TxtFilterWH.Text = LstFilterWH.SelectedItem.ToString();
                PopupFilterWH.IsOpen = false;
            }
        }

        // Range
        private void TxtRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupRange.IsOpen = true;
        }

        private void TxtRange_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstRange.IsKeyboardFocusWithin)
                    PopupRange.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstRange.SelectedItem != null)
            {
                // The chosen range text goes into TxtRange; the list itself is filled from
                // vm.RangeList.
                TxtRange.Text = LstRange.SelectedItem.ToString();
                PopupRange.IsOpen = false;
            }
        }

        // Target VchType
        private void TxtTargetVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTargetVchType.IsOpen = true;
        }

        private void TxtTargetVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTargetVchType.IsKeyboardFocusWithin)
                    PopupTargetVchType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTargetVchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTargetVchType.SelectedItem != null)
            {
                // The target type list shares its items with the source list, but its selection
                // and text box are separate.
                TxtTargetVchType.Text = LstTargetVchType.SelectedItem.ToString();
                PopupTargetVchType.IsOpen = false;
            }
        }

        // Target VchSeries
        private void TxtTargetVchSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTargetVchSeries.IsOpen = true;
        }

        private void TxtTargetVchSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTargetVchSeries.IsKeyboardFocusWithin)
                    PopupTargetVchSeries.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTargetVchSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTargetVchSeries.SelectedItem != null)
            {
                // Writes the picked series into the target box and closes that popup; the source
                // series box is not changed.
                TxtTargetVchSeries.Text = LstTargetVchSeries.SelectedItem.ToString();
                PopupTargetVchSeries.IsOpen = false;
            }
        }

        // Target Party
        private void TxtTargetParty_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTargetParty.IsOpen = true;
        }

        private void TxtTargetParty_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Closes the target party popup only if focus did not move into its list.
                if (!LstTargetParty.IsKeyboardFocusWithin)
                    PopupTargetParty.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTargetParty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTargetParty.SelectedItem != null)
            {
                TxtTargetParty.Text = LstTargetParty.SelectedItem.ToString();
                PopupTargetParty.IsOpen = false;
            }
        }

        // Target Purc Type
        private void TxtTargetPurcType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTargetPurcType.IsOpen = true;
        }

        private void TxtTargetPurcType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Deferred like the others so that a click on a purchase type entry can finish
                // first.
                if (!LstTargetPurcType.IsKeyboardFocusWithin)
                    PopupTargetPurcType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTargetPurcType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTargetPurcType.SelectedItem != null)
            {
                TxtTargetPurcType.Text = LstTargetPurcType.SelectedItem.ToString();
                PopupTargetPurcType.IsOpen = false;
            }
        }

        // Target Warehouse
        private void TxtTargetWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTargetWarehouse.IsOpen = true;
        }

        private void TxtTargetWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTargetWarehouse.IsKeyboardFocusWithin)
                    PopupTargetWarehouse.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTargetWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTargetWarehouse.SelectedItem != null)
            {
                // Puts the selected warehouse's text into the target box and closes the popup.
                TxtTargetWarehouse.Text = LstTargetWarehouse.SelectedItem.ToString();
                PopupTargetWarehouse.IsOpen = false;
            }
        }

        #endregion
    }
}
