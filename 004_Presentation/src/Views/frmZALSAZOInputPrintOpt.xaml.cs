using Microsoft.Win32;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmZALSAZOInputPrintOpt : Page
    {
        private frmZALSAZOInputPrintOptViewModel _vm;

        public frmZALSAZOInputPrintOpt()
        {
            InitializeComponent();

            _vm = new frmZALSAZOInputPrintOptViewModel();
            this.DataContext = _vm;
            _vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            InitializeDropdowns();
        }

        private void InitializeDropdowns()
        {
            // Only format and Excel column get a box type; the other fields keep the control's
            // default. Their entries are the saved label formats and the sheet's columns (the view
            // model's lists, bound in the XAML), not masters of the help tables a browse source reads,
            // so each box is a list box joined to its ListBox as BCPrintOpt joins its format box.
            TxtFormat.BoxType = 4;
            TxtFormat.MaxChar = 40;
            TxtFormat.UpdateListBox(LstFormat);
            TxtFormat.ShowListAtStartup = true;

            TxtExcelColumn.BoxType = 4;
            TxtExcelColumn.UpdateListBox(LstExcelColumn);
            TxtExcelColumn.ShowListAtStartup = true;
        }
    }
}
