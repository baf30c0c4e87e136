// Plain view over FrmImportInvVchViewModel (import of
// vouchers from Excel, opened from the import menu).
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmImportInvVch : Page
    {
        private readonly FrmImportInvVchViewModel vm;

        public FrmImportInvVch()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmImportInvVchViewModel();
            DataContext = vm;
            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (vm.ImportCommand?.CanExecute(null) == true) vm.ImportCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (vm.BackCommand?.CanExecute(null) == true) vm.BackCommand.Execute(null);
                else if (Presentation.Services.NavigationService.Instance.CanGoBack) Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
