using System;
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
    /// MrpWiseStockViewModel (MRP-wise split of a warehouse's opening stock of an item): the grid edits the MRP
    /// rows given with SetData; on Save the rows go back to the view model, the main quantity must add up to the
    /// opening stock (the same rule as the warehouse split), and the view model confirms and closes.
    /// </summary>
    public partial class MrpWiseStockPage : Page
    {
        private readonly MrpWiseStockViewModel vm;
        private readonly ObservableCollection<MRPDetails> rows = new ObservableCollection<MRPDetails>();

        public MrpWiseStockPage()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MrpWiseStockViewModel();
            DataContext = vm;
            GrdMrp.ItemsSource = rows;

            vm.AfterSetData += (s, e) =>
            {
                rows.Clear();
                foreach (var d in vm.GetData()) rows.Add(d);
                ColAltQty.Visibility = vm.AltUnitReq ? Visibility.Visible : Visibility.Collapsed;
                ColSalePrice.Visibility = vm.ShowSalePriceColumn ? Visibility.Visible : Visibility.Collapsed;
                ColAmount.Visibility = vm.ShowAmountColumn ? Visibility.Visible : Visibility.Collapsed;
                updateTotals();
            };
            vm.BeforeSave += (s, e) =>
            {
                GrdMrp.CommitEdit(DataGridEditingUnit.Row, true);
                vm.SetMRPStockArr(rows.ToList());
                updateTotals();
                if (Math.Abs(rows.Sum(r => r.QtyInMainUnit) - vm.OpQtyInMainUnit) > 0.01)
                {
                    PopupService.Instance.FieldInvalidMsg("Total main quantity is not equal to the quantity adjusted.", "Invalid Data !!");
                    return;
                }
                vm.ConfirmSave();
            };
            vm.RequestClose += (s, e) =>
            {
                if (!vm.IsPopupMode) Presentation.Services.NavigationService.Instance.GoBack();
            };
            GrdMrp.CellEditEnding += (s, e) => Dispatcher.BeginInvoke(new Action(updateTotals));
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
                else if (e.Key == Key.Escape && vm.BackCommand.CanExecute(null)) { vm.BackCommand.Execute(null); e.Handled = true; }
            };
        }

        private void updateTotals()
        {
            vm.UpdateTotals(rows.Sum(r => r.QtyInMainUnit), rows.Sum(r => r.QtyInAltUnit), rows.Sum(r => r.Amount));
        }
    }
}
