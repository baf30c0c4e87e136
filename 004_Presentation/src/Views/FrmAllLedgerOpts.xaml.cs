/*
 * Code-behind for a ledger options page that binds its view model and returns to the previous page
 * when the view model asks to close.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;


namespace Presentation.Views
{
    public partial class FrmAllLedgerOpts : Page
    {
        private FrmAllLedgerOptsViewModel vm;

        public FrmAllLedgerOpts()
        {
            InitializeComponent();
            vm = new FrmAllLedgerOptsViewModel();
            DataContext = vm;
            // The shared navigation service's back stack decides where the close goes.
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }

}
