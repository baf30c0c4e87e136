/*
 * Page code-behind that creates its view model once and sets it as the data context for bindings.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmBCMain : Page
    {
        private readonly FrmBCMainViewModel vm;

        public FrmBCMain()
        {
            InitializeComponent();

            vm = new FrmBCMainViewModel();
            this.DataContext = vm;
        }
    }
}
