/*
 * Builds the frmDashboardPOC page from its markup and binds it to a new frmDashboardPOCViewModel
 * as its data context.
 */
using System.Windows.Controls;


namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmDashboardPOC.xaml
    /// </summary>
    public partial class frmDashboardPOC : Page
    {
        public frmDashboardPOC()
        {
            InitializeComponent();
            DataContext = new Presentation.ViewModels.frmDashboardPOCViewModel();
        }
    }
}
