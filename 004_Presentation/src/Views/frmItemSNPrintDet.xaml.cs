// This is the screen's plainest working form. It hosts
// frmItemSNPrintDetViewModel, which loads and saves the printing configuration of the mode it is given
// (the menus pass one PrintConfigMode per document/report configuration; without one it opens the item
// serial number configuration for documents, the enum's first value).
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Enum;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmItemSNPrintDet : Page
    {
        private readonly frmItemSNPrintDetViewModel vm;

        public frmItemSNPrintDet() : this(PrintConfigMode.ItemSrNoDocuments)
        {
        }

        public frmItemSNPrintDet(PrintConfigMode mode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmItemSNPrintDetViewModel(mode);
            DataContext = vm;
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }
    }
}
