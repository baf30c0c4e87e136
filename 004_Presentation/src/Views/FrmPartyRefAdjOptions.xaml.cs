using Controller.Constants;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmPartyRefAdjOptions.xaml
    /// </summary>
    public partial class FrmPartyRefAdjOptions : Page
    {
        /// <summary>The XAML's ButtonClick handler of its buttons: the clicked button
        /// takes the keyboard focus, so its focus stroke shows.</summary>
        private void BtnFocusStroke(object sender, RoutedEventArgs e) => (sender as UIElement)?.Focus();

        private FrmPartyRefAdjOptionsViewModel vm;

        public FrmPartyRefAdjOptions()
        {
            InitializeComponent();

            // The page has no code of its own beyond binding to this view model.
            vm = new FrmPartyRefAdjOptionsViewModel();
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }
    }
}
