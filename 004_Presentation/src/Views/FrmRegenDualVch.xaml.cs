// Hosts FrmRegenDualVchViewModel, loads the
// feature flags and the series lists the view model leaves to its view (public loadFeatureFlags /
// populateSeriesList, with the voucher types its own processing maps), and answers close and Escape.
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmRegenDualVch : Page
    {
        private readonly FrmRegenDualVchViewModel vm;

        public FrmRegenDualVch()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmRegenDualVchViewModel();
            DataContext = vm;

            vm.loadFeatureFlags();
            vm.populateSeriesList(9, vm.SaleSeriesList);
            vm.populateSeriesList(3, vm.SaleReturnSeriesList);
            vm.populateSeriesList(2, vm.PurchaseSeriesList);
            vm.populateSeriesList(10, vm.PurchaseReturnSeriesList);
            vm.populateSeriesList(11, vm.MatIssuedSeriesList);
            vm.populateSeriesList(4, vm.MatReceivedSeriesList);
            vm.populateSeriesList(5, vm.StockTransferSeriesList);
            if (Controller.Constants.CompSettings.EnablePayroll)
                vm.populateSeriesList(28, vm.SalaryCalcSeriesList);

            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            PreviewKeyDown += (s, e) =>
            {
                // Escape leaves only while no regeneration is running.
                if (e.Key == Key.Escape && !vm.IsProcessing)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            };
        }
    }
}
