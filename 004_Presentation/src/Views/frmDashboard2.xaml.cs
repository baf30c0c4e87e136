/*
 * Hosts a dashboard page whose FrmDashboard2ViewModel receives the date range chosen in DateFilter
 * and is told when the view loads and unloads. On load it asks DashboardService whether this
 * dashboard should be shown and, if not, replaces itself with frmDashBoard. The filter starts at
 * this month only when vm.IsNonCurrentFy is false.
 */
using Controller.Services;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmDashboard2.xaml
    /// </summary>
    public partial class FrmDashboard2 : Page, IHomeDashboard
    {
        FrmDashboard2ViewModel vm;
        public FrmDashboard2()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            DataContext = new FrmDashboard2ViewModel();
            // The cast view model is cached so the handlers below call it without re-reading
            // DataContext.
            vm = (FrmDashboard2ViewModel)DataContext;
            DateFilter.DateRangeApplied += DateFilter_DateRangeApplied;
            Unloaded += FrmDashboard2_Unloaded;
            Loaded += FrmDashboard2_Loaded;
            // When IsNonCurrentFy is true, the page applies no initial filter.
            if (!vm.IsNonCurrentFy)
            {
                DateFilter.SetInitialFilter(DateFilterKey.ThisMonth);
            }
        }

        private void FrmDashboard2_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from the view model are swallowed so unloading never fails on them.
                vm?.onViewUnloaded();
            }
            catch { }
        }

        private void FrmDashboard2_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors here are ignored separately so the dashboard-type check below still runs.
                vm?.onViewLoaded();
            }
            catch { }

            try
            {
                DashboardService service = new DashboardService();
                if (!service.showDataDashboard())
                {
                    NavigationService nav = Presentation.Services.NavigationService.Instance;
                    // Queued at Background priority so the swap happens after the Loaded handling
                    // finishes; this page is closed before the replacement is navigated to.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        nav.ClosePage(typeof(FrmDashboard2));
                        nav.NavigateTo(new frmDashBoard());
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch { }
        }

        private void DateFilter_DateRangeApplied(DateTime from, DateTime to, DateFilterKey filterKey)
        {
            // Passes the range and the filter key that produced it to the view model.
            vm.onDateRangeApplied(from, to, filterKey);
        }



        private bool isNavigationBypass()
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DependencyObject current = Mouse.DirectlyOver as DependencyObject;
                while (current != null)
                {
                    if (current is TopBarMenuMaster ||
                        current is TopBar ||
                        current is SideBar ||
                        current is WindowControlButtons)
                    {
                        return true;
                    }
                    current = VisualTreeHelper.GetParent(current);
                }
            }
            return false;
        }
    }
}
