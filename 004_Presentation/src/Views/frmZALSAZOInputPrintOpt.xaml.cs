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

            InitializeDropdowns();
        }

        private void InitializeDropdowns()
        {
            // Only format and Excel column get a box type; the other fields keep the control's
            // default.
            TxtFormat.BoxType = 5;

            TxtExcelColumn.BoxType = 5;
        }
    }
}
