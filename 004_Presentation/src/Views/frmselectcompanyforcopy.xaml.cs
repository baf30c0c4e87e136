/*
 * Shows the popup page for choosing a company from a searchable grid. Keyboard handling moves
 * focus between the search box, the grid and the select button. Enter or a double-click runs
 * SelectCommand, while Escape on the hosting window or the close button runs QuitCommand. When the
 * view model raises RequestClose with its bool result, the window Escape handler is detached first
 * and then the result is passed on through this page's RequestClose.
 */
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
    public partial class FrmSelectCompanyForCopy : Page
    {
        private readonly FrmSelectCompanyForCopyViewModel viewModel;
        private KeyEventHandler _windowEscHandler;

        /// <summary>
        /// The bool comes unchanged from the view model's RequestClose.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        public FrmSelectCompanyForCopyViewModel ViewModel => viewModel;

        public FrmSelectCompanyForCopy(FrmSelectCompanyForCopyViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = vm;
            this.DataContext = viewModel;
            viewModel.RequestClose += (s, ok) => { detachWindowEscapeHandler(); RequestClose?.Invoke(this, ok); };

            this.PreviewKeyDown += onKeyNavigation;
            this.Loaded += onLoaded;
        }

        private void onKeyNavigation(object sender, KeyEventArgs e)
        {
            // Keys are routed based on the element that has keyboard focus; if nothing is focused,
            // no key is handled here.
            var focused = Keyboard.FocusedElement as DependencyObject;
            if (focused == null) return;

            // Enter with no modifiers selects from anywhere in the page except inside the close
            // button. It is marked handled even when SelectCommand cannot execute.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Don't steal from the close button — let its click fire.
                if (isWithin(focused, BtnClosePopup)) return;
                selectCurrentCompany();
                e.Handled = true;
                return;
            }

            // Down from the search box moves into the grid, but only when the grid has rows.
            if (e.Key == Key.Down && isWithin(focused, TxtSearchCompany) && GrdCompanies.Items.Count > 0)
            {
                focusGrid();
                e.Handled = true;
                return;
            }

            // From here on, only Tab is handled. Tab moves not matched below fall through to
            // normal WPF focus navigation.
            if (e.Key != Key.Tab) return;

            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            // Tab inside the grid is left to the grid
            if (isWithin(focused, GrdCompanies)) return;

            // Tab from the search box jumps into the grid, but only when it has rows; with an
            // empty grid, WPF moves focus as usual.
            if (!shift && isWithin(focused, TxtSearchCompany) && GrdCompanies.Items.Count > 0)
            {
                focusGrid();
                e.Handled = true;
                return;
            }

            // Shift+Tab from the select button goes back to the grid
            if (shift && isWithin(focused, BtnSelect) && GrdCompanies.Items.Count > 0)
            {
                focusGrid();
                e.Handled = true;
            }
        }

        private void selectCurrentCompany()
        {
            // With no row selected, the first row is selected so the command has a target. If the
            // grid is empty, nothing is selected and SelectCommand decides what happens.
            if (GrdCompanies.SelectedIndex < 0 && GrdCompanies.Items.Count > 0)
                GrdCompanies.SelectedIndex = 0;
            if (viewModel.SelectCommand?.CanExecute(null) ?? false)
                viewModel.SelectCommand.Execute(null);
        }

        private void focusGrid()
        {
            // Both a row and a column are needed to build the current cell, so an empty grid or a
            // grid with no columns is left alone.
            if (GrdCompanies.Items.Count == 0 || GrdCompanies.Columns.Count == 0) return;
            // The existing selection is kept; otherwise row 0 is used. For example, SelectedIndex
            // -1 with 5 items gives row 0.
            int row = GrdCompanies.SelectedIndex >= 0 ? GrdCompanies.SelectedIndex : 0;
            GrdCompanies.SelectedIndex = row;
            // The current cell is set to column 0 of the chosen row so that keyboard navigation
            // inside the grid starts on a real cell. Layout is updated before Focus.
            GrdCompanies.CurrentCell = new DataGridCellInfo(GrdCompanies.Items[row], GrdCompanies.Columns[0]);
            GrdCompanies.UpdateLayout();
            GrdCompanies.Focus();
        }

        /// <summary>
        /// Walks upward from node and returns true if node is the ancestor or lies under it. Visual
        /// parents are found through VisualTreeHelper, and other nodes, such as content elements,
        /// through LogicalTreeHelper. The walk returns false when it runs out of parents.
        /// </summary>
        private static bool isWithin(DependencyObject node, DependencyObject ancestor)
        {
            while (node != null)
            {
                if (ReferenceEquals(node, ancestor)) return true;
                node = node is Visual ? VisualTreeHelper.GetParent(node) : LogicalTreeHelper.GetParent(node);
            }
            return false;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            attachWindowEscapeHandler();
            // Focus is deferred to Input priority so that it runs after loading has finished. Both
            // the logical focus and the keyboard focus are set on the search box.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtSearchCompany.Focus();
                Keyboard.Focus(TxtSearchCompany);
            }), DispatcherPriority.Input);
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            viewModel.QuitCommand?.Execute(null);
        }

        private void GrdCompanies_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same guarded SelectCommand as Enter, but without first
            // selecting row 0.
            if (viewModel.SelectCommand?.CanExecute(null) ?? false)
                viewModel.SelectCommand.Execute(null);
        }

        private void attachWindowEscapeHandler()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            _windowEscHandler = (s, e) =>
            {
                // Only a bare Escape, caught on the window's preview event, runs QuitCommand and
                // is marked handled.
                if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
                {
                    viewModel.QuitCommand?.Execute(null);
                    e.Handled = true;
                }
            };
            window.PreviewKeyDown += _windowEscHandler;
        }

        private void detachWindowEscapeHandler()
        {
            // Calling this again after the handler is detached does nothing. The field is cleared
            // even if no window is found.
            if (_windowEscHandler == null) return;
            var window = Window.GetWindow(this);
            if (window != null) window.PreviewKeyDown -= _windowEscHandler;
            _windowEscHandler = null;
        }
    }
}
