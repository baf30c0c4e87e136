/*
 * Code-behind for a WPF page that shows the view model's received vouchers in a grid and lets the
 * user choose a series from a popup list. The constructor creates the view model, makes it the
 * DataContext and redraws the grid whenever ReceivedVouchers changes. On Loaded, the grid columns
 * and series controls are set up before the view model loads vouchers. A small converter turns a
 * true boolean into an asterisk.
 */
using Controller;
using Domain;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;

namespace Presentation.Views
{
    using Heimdall;

    public partial class frmImportVchFromBDEP : Page
    {
        public frmImportVchFromBDEPViewModel ViewModel { get; set; }
        public frmImportVchFromBDEP()
        {
            InitializeComponent();
            ViewModel = new frmImportVchFromBDEPViewModel();
            this.DataContext = ViewModel;
            this.Loaded += frmImportVchFromBDEP_Loaded;
            // Any change to the collection rebuilds every row from the whole list rather than
            // updating only the changed item.
            ViewModel.ReceivedVouchers.CollectionChanged += (s, args) => fillGrid();
        }

        private void frmImportVchFromBDEP_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeGrid();
            InitializeControls();
            // Runs after InitializeGrid, so the data columns are already loaded when the resulting
            // collection changes call fillGrid.
            ViewModel.LoadReceivedVouchers();
        }

        /// <summary>One row per received voucher (at least the 6 blank rows the grid starts with).</summary>
        private void fillGrid()
        {
            var list = ViewModel.ReceivedVouchers;
            // The grid never shows fewer than six rows. With 3 vouchers it shows 6 rows, and rows
            // 4 to 6 get only their number. With 10 vouchers it shows 10 rows.
            int count = Math.Max(6, list.Count);
            GrdVouchers.AddRows(count);
            for (int r = 0; r < count; r++)
            {
                GrdVouchers.SetGridText(r, 0, (r + 1).ToString());
                // Padding rows beyond the list keep only their row number.
                if (r >= list.Count) continue;
                var v = list[r];
                // Cell c is written to grid column c + 1 because column 0 holds the row number, so
                // this order must match ColDefs entries 1 to 8. A Status of 0 shows Pending and
                // any other value shows Downloaded.
                string[] cells = { v.SenderBDEPID, v.CompName, Controller.Helpers.CommonFnc.vchType2FullName(v.VchType), v.VchNo, v.Date.ToString("dd-MM-yyyy"),
                    v.Amount.ToString("0.00"), v.SaveDate.ToString("dd-MM-yyyy"), v.Status == 0 ? "Pending" : "Downloaded" };
                for (int c = 0; c < cells.Length; c++) GrdVouchers.SetGridText(r, c + 1, cells[c]);
            }
            GrdVouchers.RefreshView();
        }

        private void InitializeControls()
        {
            TxtVoucherToBeSavedAs.BoxType = 0;
            // Loaded runs again after navigating back, when the list is still bound, and Items
            // cannot be cleared while ItemsSource is set, so the old source is detached first.
            // WPF also throws if ItemsSource is set while Items still holds entries, so the list
            // is emptied before the new source is set.
            LstSelectSeries.ItemsSource = null;
            LstSelectSeries.Items.Clear();
            TxtSelectSeries.BoxType = 4;
            TxtSelectSeries.MaxElmt = 10;
            LstSelectSeries.ItemsSource = ViewModel.SeriesList;
            TxtSelectSeries.UpdateListBox(LstSelectSeries);
            TxtSelectSeries.ShowListAtStartup = true;
        }

        private void TxtSelectSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the text box hides the series popup.
            PopupSelectSeries.IsOpen = false;
        }

        private void LstSelectSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null, for example when the list's source is reset in
            // InitializeControls. The guard keeps that case from reaching ToString.
            if (LstSelectSeries.SelectedItem != null)
            {
                ViewModel.SelectedSeries = LstSelectSeries.SelectedItem.ToString();
                PopupSelectSeries.IsOpen = false;
            }
        }

        private void InitializeGrid()
        {
            GrdVouchers.FixedCols = 1;
            GrdVouchers.GridWidth = 1200;
            GrdVouchers.GridHeight = 300;

            List<GridColDef> ColDefs = new List<GridColDef>
            {
                new GridColDef{ Name="#", Width=50},
                new GridColDef{ Name="Source BDEP", Width=120, EditorType="QuaraNex", Hint="", HasList=false, BoxType=0},
                new GridColDef{ Name="Company", Width=150, EditorType="QuaraNex", Hint="", HasList=false, BoxType=0},
                new GridColDef{ Name="Type", Width=100, EditorType="QuaraNex", Hint="", HasList=false, BoxType=0},
                new GridColDef{ Name="Vch No.", Width=100, EditorType="QuaraNex", Hint="", HasList=false, BoxType=0},
                new GridColDef{ Name="Vch Date", Width=100, EditorType="QuaraNex", Hint="DD-MM-YYYY", HasList=false, BoxType=2},
                new GridColDef{ Name="Amount", Width=120, EditorType="QuaraNex", Hint="0.00", HasList=false, BoxType=1},
                new GridColDef{ Name="Save Date", Width=100, EditorType="QuaraNex", Hint="DD-MM-YYYY", HasList=false, BoxType=2},
                new GridColDef{ Name="Status", Width=100, EditorType="QuaraNex", Hint="", HasList=false, BoxType=0  }


            };



            List<QuaraNex> txtlist;


            GrdVouchers.AddRows(6);
            // GetRange(1, Count - 1) skips the "#" definition, so only the 8 data columns are
            // loaded here. The row-number column 0 gets its header and width from the next two
            // calls instead.
            GrdVouchers.LoadColumns(ColDefs.GetRange(1, ColDefs.Count - 1));
            GrdVouchers.SetColumnHeader(0, "#");
            GrdVouchers.SetColumnWidth(0, 50);
            // Numbers the six starting rows. fillGrid renumbers them once vouchers arrive.
            for (int r = 0; r < 6; r++)
                GrdVouchers.SetGridText(r, 0, (r + 1).ToString());

            // Supplies one editor per loaded data column, in the same order and with the same
            // hints as ColDefs entries 1 to 8. The row-number column gets no editor.
            txtlist = new List<QuaraNex>
            {
                // Source BDEP
                new QuaraNex { Hint="" },
                // Company
                new QuaraNex { Hint = "" },
                // Type
                new QuaraNex { Hint = "" },
                // Vch No.
                new QuaraNex { Hint = "" },
                // Vch Date
                new QuaraNex { Hint= "DD-MM-YYYY" },
                // Amount
                new QuaraNex { Hint= "0.00" },
                // Save Date
                new QuaraNex { Hint= "DD-MM-YYYY" },
                // Status
                new QuaraNex { Hint = "" },

            };
            GrdVouchers.AssignEditors(txtlist);

        }
    }

    public class BoolToAsteriskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives "*". A false, null or non-bool value gives an empty string.
            return (value is bool b && b) ? "*" : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works one way only. A binding that writes back through it throws here.
            throw new NotSupportedException();
        }
    }
}
