/*
 * Page bound to its own new FrmQuestion3ViewModel; the view model's CloseRequested event sends
 * navigation back to the previous page.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmQuestion3 : Page
    {
        private FrmQuestion3ViewModel vm;

        public FrmQuestion3()
        {
            InitializeComponent();
            vm = new FrmQuestion3ViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
