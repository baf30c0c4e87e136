// This is the screen's plainest working form. It hosts frmPIRConfigViewModel
// (party-wise item prices, discounts and mark-ups) and gives it the grid hooks it calls: the rows to show
// (InsertItemIntoGrid), the typed cell texts it saves (GridCellText / GridRowCount / CurrentGridRow), focus
// moves, and the selected-items picker. Grid column 0 is the serial number; columns 1.. follow setgrdItem.
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmPIRConfig : Page
    {
        private readonly frmPIRConfigViewModel vm;
        private List<PirColumn> cols = new List<PirColumn>();
        private int currentRow;

        public frmPIRConfig(int vchType = VoucherConstants.SALE)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmPIRConfigViewModel(vchType);
            DataContext = vm;

            vm.InsertItemIntoGrid = fillGrid;
            vm.GridCellText = (row, col) => GrdItem.GetGridText(row, col);
            vm.GridRowCount = () => GrdItem.RowCount;
            vm.CurrentGridRow = () => currentRow;
            vm.DescendIntoGrid = () => GrdItem.Focus();
            vm.ResetToSelectionPane = () => GrdItem.AddRows(0);
            vm.FocusParty = () => TxtParty.Focus();
            vm.FocusGroup = _ => TxtGroup.Focus();
            vm.FocusBranch = () => CmbBranch.Focus();
            vm.FocusStartRow = () => TxtStartRow.Focus();
            vm.FocusEndRow = () => TxtEndRow.Focus();
            vm.FocusSheet = () => TxtSheetNo.Focus();
            vm.FocusPath = () => TxtExcelPath.Focus();
            vm.PickSelectedItems = done =>
            {
                var codes = new List<long>();
                if (CommonFunctions.GetSelectedMasters(MasterConstants.ITEM_MAST, 0, codes)) done(codes);
            };
            vm.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack();
            };
            vm.InsertDefaultValueIntoGrid = putDefaults;
            vm.FocusImportExpDate = () => TxtWEF.Focus();
            // Import / Export: the structure goes out to or comes in from an XML (DAT) file.
            vm.ShowImportExportMenu = () =>
            {
                int option = Presentation.Services.PopupService.Instance.GetOption2("Price / Discount Structure", "Export to XML", "Import from XML", "Import / Export");
                if (option == 1) vm.mnuExpXML_click();
                else if (option == 2) vm.mnuImpXML_Click();
            };
            vm.ShowPIRExportImportXML = (type, recType, export, date, branchCode, dataSync) =>
                Presentation.Services.NavigationService.Instance.NavigateTo(new frmPIRXML(type, recType, export, date, branchCode, dataSync));
            GrdItem.RowColChange += (s, e) => currentRow = e.NewRow;

            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
            };
            Loaded += (s, e) => vm.InitializeForm();
        }

        private void fillGrid(List<PIRData> rows)
        {
            cols = vm.setgrdItem();
            var defs = new List<GridColDef> { new GridColDef("S.N.", 50) { IsReadOnly = true } };
            foreach (var c in cols)
                defs.Add(new GridColDef(c.Header, c.Width, c.BoxType) { MaxChar = c.MaxChar, MaxDecimal = c.MaxDecimal, IsReadOnly = c.ReadOnly });
            GrdItem.AddRows(rows.Count);
            GrdItem.LoadColumns(defs);
            for (int r = 0; r < rows.Count; r++)
            {
                var d = rows[r];
                GrdItem.SetGridText(r, 0, (r + 1).ToString(CultureInfo.CurrentCulture));
                for (int c = 0; c < cols.Count; c++)
                    GrdItem.SetGridText(r, c + 1, cellText(d, cols[c]));
            }
            currentRow = 0;
        }

        // Load Default Price/Disc: each grid row whose item has a default takes the default's
        // values in its price, discount and mark-up cells.
        private void putDefaults(List<PIRData> defaults)
        {
            if (cols.Count == 0) cols = vm.setgrdItem();
            foreach (var (row, values) in vm.defaultRowsInGrid(defaults))
                for (int c = 0; c < cols.Count; c++)
                    if (cols[c].Kind != PirColKind.Item) GrdItem.SetGridText(row, c + 1, cellText(values, cols[c]));
            vm.Changed = true;
        }

        // Zero amounts show as empty cells (the view model reads an empty cell as 0 and, for prices,
        // as "take the item master's default").
        private static string cellText(PIRData d, PirColumn c)
        {
            switch (c.Kind)
            {
                case PirColKind.Item: return MasterHelper.masterCode2NameIfExist(d.MasterCode);
                case PirColKind.MRP: return num(d.MRP, c.MaxDecimal);
                case PirColKind.Price: return num(d.Price, c.MaxDecimal);
                case PirColKind.PriceDU: return num(d.PriceDU, c.MaxDecimal);
                case PirColKind.PricePU: return num(d.PricePU, c.MaxDecimal);
                case PirColKind.Disc: return num(d.DiscPerc, c.MaxDecimal);
                case PirColKind.CompoundDisc: return d.CompoundDiscount ?? "";
                case PirColKind.MarkUp: return num(d.MarkUpPerc, c.MaxDecimal);
                case PirColKind.CompoundMarkUp: return d.CompoundMarkup ?? "";
            }
            return "";
        }

        private static string num(double v, int decimals) => v == 0 ? "" : v.ToString("F" + decimals, CultureInfo.CurrentCulture);
    }
}
