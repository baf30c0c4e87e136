/*
 * Sets up a page that only creates its view model and sets it as DataContext for the XAML
 * bindings.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmSystemInfo : Page
    {
        private FrmSystemInfoViewModel vm;

        public FrmSystemInfo()
        {
            InitializeComponent();
            vm = new FrmSystemInfoViewModel();
            DataContext = vm;
        }
    }
}
