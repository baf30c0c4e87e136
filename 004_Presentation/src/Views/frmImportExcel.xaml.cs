// Plain view over frmImportExcelViewModel (import masters
// from Excel / Google Sheet, menus M10-11-01-01/02 and the import menu).
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmImportExcel : Page
    {
        private readonly frmImportExcelViewModel vm;

        public frmImportExcel() : this((short)6)
        {
        }

        public frmImportExcel(int masterType) : this((short)masterType)
        {
        }

        public frmImportExcel(short masterType)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new frmImportExcelViewModel(masterType);
            DataContext = vm;
            PreviewKeyDown += page_PreviewKeyDown;
            // The view model holds an engine object that only cleanup releases.
            Unloaded += (s, e) => vm.cleanup();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (vm.ImportCommand.CanExecute(null)) vm.ImportCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (vm.IsProcessing)
                    vm.abortImport();
                else if (Presentation.Services.NavigationService.Instance.CanGoBack)
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
