// This is the screen's plainest working form. It hosts
// MultiStockParamInputViewModel (the caller fills it through SetData / SetDataFromInput before the page
// loads): on loading, the grid gets the view model's column definitions and one row per parameter row;
// typed cells go to updateGridCell and OnColEntryDone, and the view model's requests to write a cell, a
// whole row or move the focus are applied to the grid (columns are the view model's CONTROL_* numbers).
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMultiStockParamInput : Page
    {
        private readonly MultiStockParamInputViewModel vm;
        private bool filling;

        public FrmMultiStockParamInput()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MultiStockParamInputViewModel();
            DataContext = vm;

            vm.OnSetGridTextRequested += (row, col, text) => setText(row, col, text);
            vm.OnInitGridRowRequested += row => fillRow(row);
            vm.OnUpdateRowInGridRequested += row => fillRow(row);
            vm.OnSetGridFocusRequested += (row, col) => GrdParams.Focus();
            // A discount or mark-up entered in a row gives the row's price and amount.
            vm.OnUpdateDiscountGridRequested += (row, col, disc, price, amount) => showWorkedOut(row, MultiStockParamInputViewModel.CONTROL_DISC, disc, price, amount);
            vm.OnUpdateMarkupGridRequested += (row, col, markup, price, amount) => showWorkedOut(row, MultiStockParamInputViewModel.CONTROL_MARKUP, markup, price, amount);
            // A row split per unit gets its own barcode (generated as the company's settings say) in the barcode column.
            vm.OnUpdateBCNInGridRequested += (row, col) => { vm.GenerateBCNForRow(row); setText(row, col, vm.GetRowBCN(row)); };
            // The barcode (1) and parameter (2-6) columns pick from the lists the view model keeps for them.
            vm.OnDropdownModeChanged += (kind, on, unused, items) =>
            {
                int col = kind == 1 ? MultiStockParamInputViewModel.CONTROL_BCN_SALE : MultiStockParamInputViewModel.CONTROL_PARAM1 + kind - 2;
                var def = GrdParams.GetColumnDef(col);
                if (def != null) def.HasList = on;
                GrdParams.UpdateColumnList(col, on ? items : null);
            };
            // A barcode kept at more than one MRP: the user picks the one meant.
            vm.RequestBCNMRPPicker += (s, e) =>
            {
                var options = e.BCNMRPOptions.ConvertAll(o => "MRP " + o.MRP.ToString(CultureInfo.CurrentCulture) + ", Sale Price " + o.SalesPrice.ToString(CultureInfo.CurrentCulture));
                int choice = Presentation.Services.PopupService.Instance.GetOptions("Barcode " + e.BCN + " of " + e.ItemName + " is kept at more than one MRP.", options, "Select MRP");
                e.EntryDone = choice > 0 && choice <= e.BCNMRPOptions.Count;
                if (e.EntryDone) e.SelectedParamData = e.BCNMRPOptions[choice - 1];
            };
            // OK reads the rows: a cell still being edited is committed first. Data set after loading refills the grid.
            vm.BeforeSave += (s, e) => GrdParams.ForceCommitCurrentEditor();
            vm.AfterSetData += (s, e) => { if (IsLoaded) setupGrid(); };

            GrdParams.MyGridTextChanged += (s, e) =>
            {
                if (!filling) vm.updateGridCell(e.p_Row, e.p_Col, e.p_Contents);
            };
            GrdParams.MyColEntryDone += (s, e) => vm.OnColEntryDone(e.p_Row, e.p_Col);

            Loaded += (s, e) => setupGrid();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.OkCommand != null && vm.OkCommand.CanExecute(null))
                {
                    vm.OkCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }

        private void setupGrid()
        {
            var defs = vm.GetGridColumnDefinitions(out _, out _, out _, out _);
            int rows = vm.ParamRows != null && vm.ParamRows.Count > 0 ? vm.ParamRows.Count : 1;
            GrdParams.AddRows(rows);
            GrdParams.LoadColumns(defs);
            for (int r = 0; r < rows; r++) fillRow(r);
            vm.UpdateTotals();
        }

        private void setText(int row, int col, string text)
        {
            filling = true;
            try { GrdParams.SetGridText(row, col, text ?? ""); }
            finally { filling = false; }
        }

        // Writes one parameter row of the view model into the grid.
        private void fillRow(int row)
        {
            if (vm.ParamRows == null || row < 0 || row >= vm.ParamRows.Count) return;
            var p = vm.ParamRows[row];
            setText(row, MultiStockParamInputViewModel.CONTROL_SR_NO, p.SN.ToString(CultureInfo.CurrentCulture));
            setText(row, MultiStockParamInputViewModel.CONTROL_BCN_SALE, p.BCN);
            setText(row, MultiStockParamInputViewModel.CONTROL_PARAM1, p.Param1);
            setText(row, MultiStockParamInputViewModel.CONTROL_PARAM2, p.Param2);
            setText(row, MultiStockParamInputViewModel.CONTROL_PARAM3, p.Param3);
            setText(row, MultiStockParamInputViewModel.CONTROL_PARAM4, p.Param4);
            setText(row, MultiStockParamInputViewModel.CONTROL_PARAM5, p.Param5);
            setText(row, MultiStockParamInputViewModel.CONTROL_MRP, num(p.MRP));
            setText(row, MultiStockParamInputViewModel.CONTROL_SALE_PRICE, num(p.SalesPrice));
            setText(row, MultiStockParamInputViewModel.CONTROL_MAIN_QTY, num(p.Qty));
            setText(row, MultiStockParamInputViewModel.CONTROL_ALT_QTY, num(p.AltQty));
            setText(row, MultiStockParamInputViewModel.CONTROL_LIST_PRICE, num(p.ListPrice));
            setText(row, MultiStockParamInputViewModel.CONTROL_DISC, p.DiscountStr);
            setText(row, MultiStockParamInputViewModel.CONTROL_MARKUP, p.MarkupStr);
            setText(row, MultiStockParamInputViewModel.CONTROL_PRICE, num(p.Price));
            setText(row, MultiStockParamInputViewModel.CONTROL_AMOUNT, num(p.Amount));
            setText(row, MultiStockParamInputViewModel.CONTROL_BCN_PURC, p.BCN);
        }

        private void showWorkedOut(int row, int col, string entered, string price, string amount)
        {
            setText(row, col, entered);
            setText(row, MultiStockParamInputViewModel.CONTROL_PRICE, price);
            setText(row, MultiStockParamInputViewModel.CONTROL_AMOUNT, amount);
            vm.UpdateTotals();
        }

        // Zero shows as an empty cell.
        private static string num(decimal v) => v == 0 ? "" : v.ToString(CultureInfo.CurrentCulture);
    }
}
