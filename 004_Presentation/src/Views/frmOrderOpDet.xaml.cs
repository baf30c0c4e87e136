// This is the screen's plainest working form. It hosts frmOrderOpDetViewModel
// (opening pending orders / party opening stock): the header selects the party (and item), the grid's
// edits go to the view model's updateGridData, which works out amounts, then the totals are refreshed.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmOrderOpDet : Page
    {
        private readonly frmOrderOpDetViewModel vm;

        public frmOrderOpDet(int vchType, string customHeading = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmOrderOpDetViewModel(vchType, customHeading);
            DataContext = vm;

            // Party opening stock has no date, warehouse, alternate quantity, price or due date.
            if (vm.IsPartyOpStockMode)
            {
                ColDated.Visibility = ColWarehouse.Visibility = ColQty2.Visibility = ColPrice.Visibility = ColDueDate.Visibility = Visibility.Collapsed;
            }
            else
            {
                ColWarehouse.Visibility = vm.ShowMCColumn ? Visibility.Visible : Visibility.Collapsed;
                ColQty2.Visibility = vm.ShowAltQtyCol ? Visibility.Visible : Visibility.Collapsed;
            }

            // The rows of the party / item chosen are in: the alternate quantity column follows the
            // item's units, and the entry goes on in the grid.
            vm.GridDataLoaded += () =>
            {
                if (!vm.IsPartyOpStockMode) ColQty2.Visibility = vm.ShowAltQtyCol ? Visibility.Visible : Visibility.Collapsed;
                if (GrdRefs.Items.Count > 0) { GrdRefs.SelectedIndex = 0; GrdRefs.Focus(); }
            };
            GrdRefs.CellEditEnding += GrdRefs_CellEditEnding;
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }

        private void GrdRefs_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit) return;
            string path = ((e.Column as DataGridTextColumn)?.Binding as Binding)?.Path?.Path;
            int col = columnIndex(path);
            if (col < 0) return;
            int row = GrdRefs.Items.IndexOf(e.Row.Item);
            string text = (e.EditingElement as TextBox)?.Text ?? "";
            vm.updateGridData(row, col, text);
            vm.calculateTotals();
        }

        // The view model's column numbers: party opening stock has S.N., item, stock and amount only.
        private int columnIndex(string path)
        {
            if (vm.IsPartyOpStockMode)
            {
                switch (path)
                {
                    case "SN": return 0;
                    case "RefNo": return 1;
                    case "Qty1": return 2;
                    case "Amount": return 3;
                    default: return -1;
                }
            }
            switch (path)
            {
                case "SN": return 0;
                case "RefNo": return 1;
                case "Dated": return 2;
                case "Warehouse": return 3;
                case "Qty1": return 4;
                case "Qty2": return 5;
                case "Price": return 6;
                case "Amount": return 7;
                case "DueDate": return 8;
                default: return -1;
            }
        }
    }
}
