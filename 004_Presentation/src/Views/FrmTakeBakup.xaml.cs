/*
 * Hosts the backup page: builds its view model as the binding context and navigates back when the
 * view model raises CloseRequested, provided there is back history.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmTakeBakup : Page
    {
        private FrmTakeBakupViewModel vm;

        public FrmTakeBakup()
        {
            InitializeComponent();
            vm = new FrmTakeBakupViewModel();
            DataContext = vm;
            vm.CloseRequested += (s, e) => { if (NavigationService != null && NavigationService.CanGoBack) NavigationService.GoBack(); };
        }
    }
}
