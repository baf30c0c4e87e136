/*
 * Sets up the Rate of Depreciation page and binds it to a new view model. A close request from the
 * view model is sent to the shared NavigationService.Instance, which goes back. Once the page has
 * loaded, its four input boxes are configured and the annual rate box gets the focus.
 */
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.ViewModels;
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Rate of Depreciation screen code-behind.
    /// </summary>
    public partial class FrmRateOfDepreciation : Page
    {
        private FrmRateOfDepreciationViewModel _vm;

        public FrmRateOfDepreciation()
        {
            InitializeComponent();
            _vm = new FrmRateOfDepreciationViewModel();
            DataContext = _vm;
            // This goes back through the singleton navigation service, not through the page's own
            // NavigationService property.
            _vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            Loaded += FrmRateOfDepreciation_Loaded;
        }

        private void FrmRateOfDepreciation_Loaded(object sender, RoutedEventArgs e)
        {
            // The controls are configured before the focus call, so TxtAnnualRate already has its
            // BoxType and MaxChar when it receives focus.
            InitializeControls();

            TxtAnnualRate.Focus();
        }

        private void InitializeControls()
        {
            // All four boxes share BoxType 2. The opening balance box gets a MaxChar of 15, and
            // each rate box gets 6.
            TxtAnnualRate.BoxType = 2;
            TxtAnnualRate.MaxChar = 6;

            TxtHalfYearlyRate.BoxType = 2;
            TxtHalfYearlyRate.MaxChar = 6;

            TxtOpeningBalance.BoxType = 2;
            TxtOpeningBalance.MaxChar = 15;

            TxtCompaniesActRate.BoxType = 2;
            TxtCompaniesActRate.MaxChar = 6;
        }
    }
}
