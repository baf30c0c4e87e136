/*
 * Code-behind for a page that creates its view model and makes it the binding source, goes back
 * through the shared navigation service when the view model raises CloseRequested, and focuses the
 * header text box once the page has loaded.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for Config_PRRep1.xaml
    /// </summary>
    public partial class Config_PRRep1 : Page
    {
        Config_PRRep1ViewModel vm;
        public Config_PRRep1()
        {
            InitializeComponent();

            // ⭐ Initialize ViewModel
            vm = new Config_PRRep1ViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            this.Loaded += Config_PRRep1_Loaded;
        }

        private void Config_PRRep1_Loaded(object sender, RoutedEventArgs e)
        {
            TxtHeaderInfo.Focus();
        }
    }
}
