/*
 * Builds the home dashboard page with its theme and view model, then decides on load which
 * dashboard to show. If DashboardService reports the data dashboard should be shown, this page is
 * swapped for frmDashboardGraph. Otherwise the view model refreshes its button text.
 */
using Controller.Services;
using CrossCutting;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmDashBoard : Page, IHomeDashboard
    {
        private DashBoardViewModel? viewModel;

        public frmDashBoard()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new DashBoardViewModel();
            this.DataContext = viewModel;

            this.Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (new DashboardService().showDataDashboard())
                {
                    Presentation.Services.NavigationService nav = Presentation.Services.NavigationService.Instance;
                    // Queued at Background priority so the swap runs only after page_Loaded has
                    // returned, not while this page is still loading.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        nav.ClosePage(typeof(frmDashBoard));
                        nav.NavigateTo(new frmDashboardGraph());
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    return;
                }
            }
            catch { }
            // Reached when the service returns false or throws, because the empty catch swallows
            // any exception.
            viewModel?.RefreshButtonText();
        }
    }
}
