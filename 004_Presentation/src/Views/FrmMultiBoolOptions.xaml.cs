// This is the screen's plainest working form. It hosts
// FrmMultiBoolOptionsViewModel and goes back when the view model asks to close.
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMultiBoolOptions : Page
    {
        public FrmMultiBoolOptionsViewModel ViewModel { get; }

        public FrmMultiBoolOptions()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ViewModel = new FrmMultiBoolOptionsViewModel();
            DataContext = ViewModel;
            ViewModel.CloseRequested += (s, e) =>
            {
                // Opened as a master's popup, the master closes it; only the page goes back.
                if (Presentation.Services.NavigationService.Instance.CurrentContent == this && Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack();
            };
        }
    }
}
