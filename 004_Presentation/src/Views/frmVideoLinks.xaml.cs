/*
 * Code-behind for a WPF page that only sets a new frmVideoLinksViewModel as its data context.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmVideoLinks : Page
    {
        public frmVideoLinks()
        {
            InitializeComponent();
            this.DataContext = new frmVideoLinksViewModel();
        }
    }
}
