// This is the screen's plainest working form. It hosts FrmMobileUserViewModel
// for adding (input mode 1) or modifying (2) a mobile app user, as FrmMobileUserListing opens it, and goes
// back when the view model asks to close.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMobileUser : Page
    {
        public FrmMobileUserViewModel ViewModel { get; }

        public FrmMobileUser(int inputMode, bool enableCloudSync, string userName)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ViewModel = new FrmMobileUserViewModel
            {
                InputMode = inputMode,
                EnableCloudSync = enableCloudSync,
                RecordUserName = userName ?? ""
            };
            DataContext = ViewModel;
            ViewModel.Initialize();
            ViewModel.RequestClose += (s, e) =>
            {
                if (Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack();
            };
            ViewModel.FocusRequested += (s, name) => (FindName(name) as FrameworkElement)?.Focus();
            // The masters' selection opens over the page: no dropdown stays open above it.
            ViewModel.RequestCloseDropdowns += (s, e) =>
            {
                foreach (var box in new[] { CmbAccounts, CmbSelectAccount, CmbItems, CmbSelectItem, CmbSalesman, CmbSelectSalesman })
                    box.IsDropDownOpen = false;
            };
            Loaded += (s, e) => TxtUserName.Focus();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && ViewModel.SaveCommand.CanExecute(null)) { ViewModel.SaveCommand.Execute(null); e.Handled = true; }
            };
        }
    }
}
