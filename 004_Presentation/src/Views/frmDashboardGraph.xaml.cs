/*
 * Shows a graph dashboard that reloads its view model for whichever date period is applied. That
 * period comes from DateFilter, or on first load from the view model's own FilterFrom and
 * FilterTo. applyPeriod records the last period, so a theme change can replace the view model and
 * reload the same period. The theme subscription is removed on unload.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmDashboardGraph : Page, IHomeDashboard
    {
        private readonly EventHandler themeChangedHandler;
        /// <summary>
        /// Starts as ThisMonth so the initial fetch has a key before any filter has been applied.
        /// </summary>
        private DateFilterKey _lastKey = DateFilterKey.ThisMonth;
        private DateTime? _lastFrom;
        private DateTime? _lastTo;

        /// <summary>
        /// Read from DataContext on each use because onThemeChanged replaces the view model.
        /// </summary>
        frmDashboardGraphViewModel vm => DataContext as frmDashboardGraphViewModel;

        public frmDashboardGraph()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            DataContext = new frmDashboardGraphViewModel();
            DateFilter.DateRangeApplied += onDateRangeApplied;
            Loaded += onPageLoaded;
            themeChangedHandler = onThemeChanged;
            ThemeManager.ThemeChanged += themeChangedHandler;
            Unloaded += (s, e) => { ThemeManager.ThemeChanged -= themeChangedHandler; };
        }

        private void onPageLoaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(triggerInitialFetch), DispatcherPriority.Background);
        }

        private void triggerInitialFetch()
        {
            DateTime today = DateTime.Today;
            // Without a view model range, the period runs from the first of the current month to
            // today; for example, on the 17th it covers days 1 through 17.
            DateTime from = vm?.FilterFrom ?? new DateTime(today.Year, today.Month, 1);
            DateTime to = vm?.FilterTo ?? today;
            applyPeriod(from, to, _lastKey);
        }

        private void onDateRangeApplied(DateTime from, DateTime to, DateFilterKey key)
        {
            applyPeriod(from, to, key);
        }

        private void applyPeriod(DateTime from, DateTime to, DateFilterKey key)
        {
            _lastFrom = from;
            _lastTo = to;
            _lastKey = key;
            vm?.ReloadForPeriod(from, to, key);
        }

        private void onThemeChanged(object sender, EventArgs e)
        {
            DataContext = new frmDashboardGraphViewModel();
            // Reloads only once a period has been applied; before the first fetch both values are
            // null and no reload is requested.
            if (_lastFrom.HasValue && _lastTo.HasValue)
            {
                vm?.ReloadForPeriod(_lastFrom.Value, _lastTo.Value, _lastKey);
            }
        }
    }
}
