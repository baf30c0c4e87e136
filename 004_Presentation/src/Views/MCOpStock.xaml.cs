using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// MCOpStockViewModel (warehouse-wise split of an item's opening stock): the grid edits the warehouse rows of
    /// the item given with SetItemDTO; before the view model saves, the rows go back to it with their totals.
    /// </summary>
    public partial class MCOpStock : Page
    {
        private readonly MCOpStockViewModel vm;
        private readonly ObservableCollection<OPMCStockDetail> rows = new ObservableCollection<OPMCStockDetail>();

        public MCOpStock()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MCOpStockViewModel();
            DataContext = vm;
            GrdStock.ItemsSource = rows;

            vm.AfterSetItemDTO += (s, e) =>
            {
                rows.Clear();
                foreach (var d in vm.GetStockDetails() ?? Enumerable.Empty<OPMCStockDetail>())
                    rows.Add(d);
                ColAltQty.Visibility = vm.AltUnitReq ? Visibility.Visible : Visibility.Collapsed;
                updateTotals();
            };
            vm.BeforeSave += (s, e) =>
            {
                GrdStock.CommitEdit(DataGridEditingUnit.Row, true);
                var list = rows.Where(r => !string.IsNullOrWhiteSpace(r.MCName)).ToList();
                vm.SetStockDetails(list);
                updateTotals();
            };
            GrdStock.CellEditEnding += (s, e) => Dispatcher.BeginInvoke(new System.Action(updateTotals));
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(BtnSave)) { vm.SaveCommand.Execute(BtnSave); e.Handled = true; }
            };
        }

        private void updateTotals()
        {
            vm.UpdateTotals(rows.Sum(r => r.OPStockMainUnit), rows.Sum(r => r.OPStockAltUnit), rows.Sum(r => r.Amount));
        }
    }
}
