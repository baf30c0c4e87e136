/*
 * Hosts the commission details page: it binds a new FrmCommissionDetailsViewModel as the data
 * context and goes back through the shared NavigationService when that view model raises
 * CloseRequested.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmCommissionDetails.xaml
    /// </summary>
    public partial class FrmCommissionDetails : Page
    {
        FrmCommissionDetailsViewModel vm;

        public FrmCommissionDetails()
        {
            InitializeComponent();
            vm = new FrmCommissionDetailsViewModel();
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void TxtCommission_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
