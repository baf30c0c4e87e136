/*
 * Code-behind for the page that carries ITC entries to be tagged. It creates the view model, binds
 * it as DataContext and hands it closeForm as CloseAction, so the view model and the keyboard
 * leave the page the same way. Escape navigates back, and a bare F2 runs ProceedCommand.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmCarryITCEntriesToBeTagged : Page
    {
        private FrmCarryITCEntriesToBeTaggedViewModel viewModel;

        public FrmCarryITCEntriesToBeTagged()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new FrmCarryITCEntriesToBeTaggedViewModel();
            viewModel.CloseAction = closeForm;
            this.DataContext = viewModel;

            // PreviewKeyDown tunnels, so the page sees these keys before the focused child control
            // can act on them.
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
                // F2 is marked handled even when the command is missing or cannot run, so the key
                // never reaches the focused control.
                if (viewModel.ProceedCommand != null && viewModel.ProceedCommand.CanExecute(null))
                    viewModel.ProceedCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void closeForm()
        {
            var nav = Presentation.Services.NavigationService.Instance;
            // Going back needs existing history; with none, closing does nothing and the page
            // stays.
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
        }
    }
}
