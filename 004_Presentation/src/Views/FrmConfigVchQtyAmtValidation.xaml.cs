using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for Voucher Qty/Amt "0 Validation" popup page.
    /// Follows MVVM: view logic delegated to FrmConfigVchQtyAmtValidationViewModel.
    /// </summary>
    public partial class FrmConfigVchQtyAmtValidation : Page
    {
        private FrmConfigVchQtyAmtValidationViewModel? _viewModel;

        public FrmConfigVchQtyAmtValidation()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            _viewModel = new FrmConfigVchQtyAmtValidationViewModel();
            DataContext = _viewModel;

            // F2 = Save shortcut
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // F2 saves only when OkCommand can run. Otherwise the key stays unhandled and
                    // keeps routing. Modifiers are not checked here, so Ctrl+F2 or Shift+F2 also
                    // saves.
                    if (_viewModel?.OkCommand?.CanExecute(null) == true)
                    {
                        _viewModel.OkCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            // Set focus to the first toggle when the Page is actually loaded and ready
            Loaded += (s, e) =>
            {
                // Focus is queued at Input priority rather than set directly in Loaded, so it runs
                // after the work already pending when Loaded fires.
                Dispatcher.BeginInvoke(() =>
                {
                    TglDisallowZeroItemMainQty.Focus();
                }, System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        /// <summary>Expose ViewModel for caller configuration.</summary>
        public FrmConfigVchQtyAmtValidationViewModel ViewModel => _viewModel!;

        /// <summary>Pre-populate with known config values.</summary>
        public void SetData(Controller.DTOs.DisAllowZeroQtyAmtConfigDTO config, short vchType = 0, long seriesCode = 0)
        {
            // _viewModel is assigned in the constructor, so it is never null once the page exists.
            _viewModel!.SetData(config, vchType, seriesCode);
        }

        /// <summary>Get the current toggle state as a DTO.</summary>
        public Controller.DTOs.DisAllowZeroQtyAmtConfigDTO GetData()
        {
            return _viewModel!.GetData();
        }
    }
}
