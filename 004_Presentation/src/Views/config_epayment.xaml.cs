/*
 * Code-behind for the e-payment settings page: it binds a new Config_EPaymentViewModel, goes back
 * through the navigation service when the view model raises CloseRequested, and focuses the client
 * code box once loaded.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class Config_EPayment : Page
    {
        private Config_EPaymentViewModel vm;

        public Config_EPayment()
        {
            InitializeComponent();
            vm = new Config_EPaymentViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            this.Loaded += config_EPayment_Loaded;
        }

        private void config_EPayment_Loaded(object sender, RoutedEventArgs e)
        {
            TxtClientCode.Focus();
        }
    }
}
