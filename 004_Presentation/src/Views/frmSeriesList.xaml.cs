using Presentation.ViewModels;
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmSeriesList.xaml
    /// </summary>
    public partial class frmSeriesList : Page
    {
        private frmSeriesListViewModel vm;

        public frmSeriesListViewModel ViewModel => vm;

        /// <summary>
        /// Without an argument the page opens in popup mode.
        /// </summary>
        public frmSeriesList() : this(true)
        {
        }

        public frmSeriesList(bool isPopupMode)
        {
            InitializeComponent();

            // Attach ThemeManager to page and components
            ThemeManager.Attach(this);

            // Initialize ViewModel
            vm = new frmSeriesListViewModel(isPopupMode);
            this.DataContext = vm;

            // Setup keyboard handling
            this.PreviewKeyDown += frmSeriesList_PreviewKeyDown;
        }

        /// <summary>
        /// Keyboard-only: Esc exits (via TopMenu back), F2 click OK/Set.
        /// </summary>
        private void frmSeriesList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm.TopMenu?.BackCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                vm.OkCommand?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
