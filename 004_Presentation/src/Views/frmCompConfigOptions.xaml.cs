/*
 * Code-behind for a page that builds its own view model, tells it whether the page runs as a
 * popup, and navigates back when the view model raises CloseRequested, unless in popup mode. F2
 * and Escape run the view model's OK and quit commands when they can execute.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views {
    public partial class frmCompConfigOptions : Page {

        // ── Accessor helpers ──────────────────────────────────────────

        private frmCompConfigOptionsViewModel? vm => DataContext as frmCompConfigOptionsViewModel;
        public  frmCompConfigOptionsViewModel? ViewModel => vm;

        // ── Construction ──────────────────────────────────────────────

        public frmCompConfigOptions() : this(false) { }

        public frmCompConfigOptions(bool asPopup) {
            InitializeComponent();
            ThemeManager.Attach(this);

            // This must come before the vm checks below, because vm is read from DataContext and
            // would be null until it is set.
            DataContext = new frmCompConfigOptionsViewModel();

            if (vm != null) {
                vm.IsPopupMode    = asPopup;
                vm.CloseRequested += onCloseRequested;
            }

            if (asPopup) {
                Background = Brushes.Transparent;
            }
        }

        // ── Close / quit ──────────────────────────────────────────────

        private void onCloseRequested(object? sender, EventArgs e) {
            if (vm?.IsPopupMode == true) return;
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Execute is reached only when CanExecute returned true, which needs both vm and
            // OkCommand to be non-null.
            if (e.Key == Key.F2 && (vm?.OkCommand?.CanExecute(null) ?? false)) {
                vm.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape && (vm?.QuitCommand?.CanExecute(null) ?? false)) {
                vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
