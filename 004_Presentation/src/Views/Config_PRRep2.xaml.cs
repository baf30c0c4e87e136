/*
 * Code-behind for a page that creates its view model, makes it the DataContext, and goes back one
 * navigation step whenever the view model raises CloseRequested.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for Config_PRRep2.xaml
    /// </summary>
    public partial class Config_PRRep2 : Page
    {
        Config_PRRep2ViewModel vm;
        public Config_PRRep2()
        {
            InitializeComponent();

            // ⭐ Initialize ViewModel
            vm = new Config_PRRep2ViewModel();
            this.DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }

    }
}
