// This is the screen's plainest working form. It hosts
// frmImportItemParamOpRefViewModel, which reads the sheet and creates or updates the items' parameterized
// opening stock; the page offers the field and column lists for the mapping grid and a file picker.
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmImportItemParamOpRef : Page
    {
        private readonly frmImportItemParamOpRefViewModel vm;

        public frmImportItemParamOpRef()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmImportItemParamOpRefViewModel();
            DataContext = vm;
            ColField.ItemsSource = vm.FieldsInBusyOptions;
            ColExcelCol.ItemsSource = vm.ExcelFieldOptions;
            vm.FocusRequested += (s, name) => (FindName(name) as FrameworkElement)?.Focus();
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "Excel files (*.xlsx;*.xls)|*.xlsx;*.xls|All files (*.*)|*.*" };
            if (dlg.ShowDialog() == true) vm.ExcelFilePath = dlg.FileName;
        }
    }
}
