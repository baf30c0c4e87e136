/*
 * Hosts the split-company view model and goes back through the shared NavigationService.Instance
 * when the view model raises CloseRequested. Keyboard handling swallows every key while IsBusy is
 * set. Otherwise F2 runs the split command and Escape goes back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmSplitCompany : Page
    {
        private FrmSplitCompanyViewModel vm;

        public FrmSplitCompany()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmSplitCompanyViewModel();
            DataContext = vm;

            vm.CloseRequested += (s, e) =>
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            };

            PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are blocked at the preview stage, so neither F2 nor Escape can start a second
            // split or leave during one.
            if (vm.IsBusy)
            {
                e.Handled = true;
                return;
            }

            // F2 counts only with no modifier keys, so Shift+F2 falls through to the controls.
            // Plain F2 is marked handled even when the command cannot execute.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm.SplitCommand != null && vm.SplitCommand.CanExecute(null))
                    vm.SplitCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape calls GoBack directly rather than going through vm.CloseRequested, and it
                // does not check modifiers.
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
