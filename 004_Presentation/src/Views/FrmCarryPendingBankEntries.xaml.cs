/*
 * Code-behind for the page that carries pending bank entries. It binds a new view model and gives
 * it closeForm as CloseAction. Escape navigates back and a bare F2 runs ProceedCommand, both
 * through a tunnelling key handler that runs before child controls.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmCarryPendingBankEntries : Page
    {
        private FrmCarryPendingBankEntriesViewModel viewModel;

        public FrmCarryPendingBankEntries()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new FrmCarryPendingBankEntriesViewModel();
            viewModel.CloseAction = closeForm;
            this.DataContext = viewModel;

            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                closeForm();
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (viewModel.ProceedCommand != null && viewModel.ProceedCommand.CanExecute(null))
                    viewModel.ProceedCommand.Execute(null);
                // Handled is set whether or not the command ran, so F2 is always consumed here.
                e.Handled = true;
            }
        }

        private void closeForm()
        {
            var nav = Presentation.Services.NavigationService.Instance;
            // Without back history the call is skipped and the page remains shown.
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
        }
    }
}
