/*
 * Hosts the BLS details page, binding a new view model as its data context and closing the hosting
 * window when that view model requests it.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    // BLS Details screen code-behind.

    public partial class frmBLSDet : Page
    {
        private frmBLSDetViewModel vm;

        public frmBLSDet()
        {
            InitializeComponent();
            vm = new frmBLSDetViewModel();
            vm.closeRequested += onCloseRequested;
            DataContext = vm;
        }

        private void onCloseRequested()
        {
            // Find the parent Window and close it.
            Window win = Window.GetWindow(this);
            // GetWindow gives null when the page has no hosting window, so the close is then
            // skipped.
            win?.Close();
        }
    }
}
