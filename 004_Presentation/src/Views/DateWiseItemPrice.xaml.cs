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
    /// DateWiseItemPriceViewModel (date-wise prices of an item, opened by ItemMast): the grid edits the rows the
    /// view model builds in SetItemDTO / SetData1; before the view model saves, the rows go back to it.
    /// </summary>
    public partial class DateWiseItemPrice : Page
    {
        private readonly DateWiseItemPriceViewModel vm;
        private readonly ObservableCollection<BranchWisePriceInfo> rows = new ObservableCollection<BranchWisePriceInfo>();

        public DateWiseItemPrice()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new DateWiseItemPriceViewModel();
            DataContext = vm;
            GrdPrice.ItemsSource = rows;

            vm.AfterSetItemDTO += (s, e) =>
            {
                rows.Clear();
                foreach (var r in vm.BranchWisePriceInfoList ?? Enumerable.Empty<BranchWisePriceInfo>())
                    rows.Add(r);
                setUnitHeaders();
            };
            vm.BeforeSave += (s, e) =>
            {
                GrdPrice.CommitEdit(DataGridEditingUnit.Row, true);
                vm.SetBranchWisePriceInfo(rows.ToList());
            };
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
            };
        }

        private void setUnitHeaders()
        {
            string main = string.IsNullOrEmpty(vm.MainUnitName) ? "" : " (" + vm.MainUnitName + ")";
            ColSalePrice.Header = "Sale Price" + main;
            ColPurcPrice.Header = "Purc. Price" + main;
            bool alt = !string.IsNullOrEmpty(vm.AltUnitName);
            ColSalePriceDU.Header = "Sale Price (" + vm.AltUnitName + ")";
            ColPurcPriceDU.Header = "Purc. Price (" + vm.AltUnitName + ")";
            ColMinSalePriceDU.Header = "Min. Sale Price (" + vm.AltUnitName + ")";
            foreach (var c in new[] { ColSalePriceDU, ColPurcPriceDU, ColMinSalePriceDU })
                c.Visibility = alt ? Visibility.Visible : Visibility.Collapsed;
            bool pkg = !string.IsNullOrEmpty(vm.PackagingUnitName);
            ColSalePricePU.Header = "Sale Price (" + vm.PackagingUnitName + ")";
            ColPurcPricePU.Header = "Purc. Price (" + vm.PackagingUnitName + ")";
            foreach (var c in new[] { ColSalePricePU, ColPurcPricePU })
                c.Visibility = pkg ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
