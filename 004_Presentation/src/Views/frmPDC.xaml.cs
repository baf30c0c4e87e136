// This is the screen's plainest working form. It hosts frmPDCViewModel
// (post-dated cheque regularization): the list loads on opening from the view model's report options,
// and the Filter button reloads it for the dates chosen on the page.
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmPDC : Page
    {
        private readonly frmPDCViewModel vm;

        public frmPDC()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmPDCViewModel();
            DataContext = vm;
            vm.FilterRequested += () => vm.applyDateFilter(vm.FilterFromDate, vm.FilterToDate);
            vm.PropertyChanged += (s, e) => refreshColumns();
            Loaded += (s, e) =>
            {
                vm.loadData();
                refreshColumns();
            };
        }

        private void refreshColumns()
        {
            ColBank.Visibility = vm.ShowBankNameColumn ? Visibility.Visible : Visibility.Collapsed;
            ColInstType.Visibility = ColInstNo.Visibility = vm.ShowInstrumentColumns ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
