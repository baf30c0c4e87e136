/*
 * Page that binds to a new FrmPrintFromGridOptionsViewModel and, when that view model raises
 * CloseRequested, returns to the previous page through the shared NavigationService.
 */
using System.Windows.Controls;
using Domain.Users.Policies;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmPrintFromGridOptions : Page
    {
        private FrmPrintFromGridOptionsViewModel vm;

        public FrmPrintFromGridOptions()
        {
            InitializeComponent();
            vm = new FrmPrintFromGridOptionsViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
