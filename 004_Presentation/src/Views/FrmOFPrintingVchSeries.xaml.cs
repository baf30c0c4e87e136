/*
 * Hosts a page for editing optional print fields for a voucher series. Callers pass the voucher
 * type, series code and standard-document flag through LoadVars, which forwards them to the view
 * model created in the constructor. After SaveCompleted or on Escape, the page goes back through
 * its own frame's NavigationService, and only when that frame has history. F2 runs SaveCommand
 * only when it can execute.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Services = Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmOFPrintingVchSeries : Page
    {
        private FrmOFPrintingVchSeriesViewModel viewModel;

        public FrmOFPrintingVchSeries()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            viewModel = new FrmOFPrintingVchSeriesViewModel();
            // Subscribed before the view model becomes the DataContext, so a completed save always
            // leads back to the previous page.
            viewModel.SaveCompleted += viewModel_SaveCompleted;
            DataContext = viewModel;

            // Enable keyboard handling
            Focusable = true;
            Loaded += frmOFPrintingVchSeries_Loaded;
            PreviewKeyDown += frmOFPrintingVchSeries_PreviewKeyDown;
        }

        private void frmOFPrintingVchSeries_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Set focus after the UI has fully loaded
            this.Focus();

            // Focus the grid once pending input has been processed
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                DataGridOptionalFields.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        public void LoadVars(int vchType, long p_VsCode, bool usedForStdDocPrinting)
        {
            // viewModel is set in the constructor, so the null check only matters if it is later
            // cleared.
            viewModel?.LoadVars(vchType, p_VsCode, usedForStdDocPrinting);
        }

        private void viewModel_SaveCompleted(object sender, System.EventArgs e)
        {
            // NavigationService is null when the page is not hosted in a navigating frame; then a
            // completed save leaves the page in place.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        private void frmOFPrintingVchSeries_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape - go back
            if (e.Key == Key.Escape)
            {
                if (this.NavigationService != null && this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
                // Escape is marked handled even with no history to go back to, so it never reaches
                // child controls such as the grid.
                e.Handled = true;
                return;
            }

            // F2 - Save
            if (e.Key == Key.F2)
            {
                if (viewModel?.SaveCommand?.CanExecute(null) == true)
                {
                    viewModel.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
        }
    }
}
