// This is the screen's plainest working form. It hosts
// FrmInputSettlementAndBillingDetViewModel in the form type the menu asks for (voucher-wise or date-wise),
// with the updation type when given, picks the voucher series when the type changes, and goes back when
// the view model asks to close.
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmInputSettlementAndBillingDet : Page
    {
        private readonly FrmInputSettlementAndBillingDetViewModel vm;

        public FrmInputSettlementAndBillingDet(SettlementBillingFormType formType)
            : this(new FrmInputSettlementAndBillingDetViewModel(formType))
        {
        }

        public FrmInputSettlementAndBillingDet(int updationType, SettlementBillingFormType formType)
            : this(new FrmInputSettlementAndBillingDetViewModel(updationType, formType))
        {
        }

        private FrmInputSettlementAndBillingDet(FrmInputSettlementAndBillingDetViewModel viewModel)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = viewModel;
            DataContext = vm;
            CmbVchType.SelectionChanged += (s, e) =>
            {
                if (CmbVchType.SelectedItem is string name) vm.OnVchTypeSelected(name);
            };
            vm.RequestFocusVchNo += (s, e) => TxtVchNo.Focus();
            // Update & Print: the print options page for the updated invoice (its first format slot).
            vm.PrintInvoiceRequested += (vchCode, vchType, seriesCode) => VoucherOutputPages.openPrintOptions(vchType, vchCode, 0, false, 1, 0, null);
            vm.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack();
            };
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.ShowDateWiseSave && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }
    }
}
