// Plain view over frmGetItemPriceBranchWiseViewModel
// (branch-wise item prices, opened from the item master as a popup and from the menu).
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmGetItemPriceBranchWise : Page
    {
        private readonly frmGetItemPriceBranchWiseViewModel vm;

        public frmGetItemPriceBranchWise() : this(false)
        {
        }

        public frmGetItemPriceBranchWise(bool isPopup)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmGetItemPriceBranchWiseViewModel();
            vm.IsPopupMode = isPopup;
            DataContext = vm;
            // The list is replaced when the item is set; show the current one.
            vm.AfterSetItemDTO += (s, e) => GrdPrices.ItemsSource = vm.BranchWisePriceInfoList;
            vm.BeforeSave += (s, e) => GrdPrices.CommitEdit(DataGridEditingUnit.Row, true);
            // Opened from the menu it is the main page: closing goes back.
            vm.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
                    Presentation.Services.NavigationService.Instance.GoBack();
            };
            GrdPrices.ItemsSource = vm.BranchWisePriceInfoList;
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
