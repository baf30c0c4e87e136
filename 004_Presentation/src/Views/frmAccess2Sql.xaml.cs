/*
 * Drives the Access-to-SQL transfer page. The constructor binds a new view model and maps its
 * close and focus-request events either to navigating back or to deferred focus on a named
 * control. Box limits are set once. On Loaded, the first focus target follows the view model's
 * mode flags. The company grid runs the select command on double-click or Return, and focusGrid
 * puts focus on an actual cell.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmAccess2Sql : Page
    {
        private frmAccess2SqlViewModel vm;

        public frmAccess2Sql(bool accessSource = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new frmAccess2SqlViewModel(accessSource);
            DataContext = vm;

            vm.RequestClose += (s, e) => { Services.NavigationService.Instance.GoBack(); };
            vm.FocusUserNameRequested += (s, e) =>
            {
                // Input priority defers the focus call until queued layout and render work has
                // run, so the target control is ready when it gets focus. The other focus requests
                // use the same pattern.
                Dispatcher.BeginInvoke(new Action(() => { TxtImportUserName.Focus(); }), DispatcherPriority.Input);
            };
            vm.FocusImportRequested += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() => { BtnImport.Focus(); }), DispatcherPriority.Input);
            };
            vm.FocusCompanyListRequested += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(focusGrid), DispatcherPriority.Input);
            };

            initializeControls();
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            setInitialFocus();
        }

        private void setInitialFocus()
        {
            // This is deferred at Input priority like the focus requests. IsAccessMode is checked
            // first, so it wins when DestIsAccess is also true.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (vm.IsAccessMode)
                {
                    BtnBrowseDataPath.Focus();
                }
                else if (vm.DestIsAccess)
                {
                    TxtServerName.Focus();
                }
                else
                {
                    ChkDifferentServer.Focus();
                }
            }), DispatcherPriority.Input);
        }

        private void ChkDifferentServer_Checked(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => { TxtServerName.Focus(); }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Sets each box's allowed-character setting and maximum length once, and masks the two
        /// password boxes.
        /// </summary>
        private void initializeControls()
        {
            TxtBusyDataPath.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtBusyDataPath.MaxChar = 200;

            TxtDatabase.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtDatabase.MaxChar = 20;

            TxtServerName.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtServerName.MaxChar = 100;

            TxtUserId.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtUserId.MaxChar = 50;

            TxtServerPassword.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtServerPassword.MaxChar = 50;
            TxtServerPassword.IsPassword = true;

            TxtImportUserName.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtImportUserName.MaxChar = 50;

            TxtImportPassword.BoxType = Controls.QuaraNex.AllowedCharacter.Alphabets;
            TxtImportPassword.MaxChar = 50;
            TxtImportPassword.IsPassword = true;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape navigates back directly without going through the view model. It is marked
            // handled so child controls never see it.
            if (e.Key == Key.Escape) { Services.NavigationService.Instance.GoBack(); e.Handled = true; }
        }

        private void grdCompanies_MouseDoubleClick(object sender, MouseButtonEventArgs e) { commitCompanySelection(); }
        private void grdCompanies_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return) { commitCompanySelection(); e.Handled = true; }
        }
        private void commitCompanySelection()
        {
            // Nothing happens without a selected row, and the command runs only when it reports it
            // can execute.
            if (vm?.SelectedCompanyRow == null) return;
            if (vm.SelectCommand != null && vm.SelectCommand.CanExecute(null))
                vm.SelectCommand.Execute(null);
        }

        private void focusGrid()
        {
            // An empty grid, or one with no columns, has no cell to focus, so focus stays where it
            // is.
            if (grdCompanies.Items.Count == 0 || grdCompanies.Columns.Count == 0) return;
            // Keeps the current selection or falls back to the first row. For example, with 5
            // items and SelectedIndex -1, row 0 is selected and scrolled into view.
            int row = grdCompanies.SelectedIndex >= 0 ? grdCompanies.SelectedIndex : 0;
            grdCompanies.SelectedIndex = row;
            grdCompanies.ScrollIntoView(grdCompanies.Items[row]);
            // Forces layout after scrolling so the row container exists. Under row virtualization,
            // ContainerFromIndex can otherwise return null.
            grdCompanies.UpdateLayout();
            grdCompanies.CurrentCell = new DataGridCellInfo(grdCompanies.Items[row], grdCompanies.Columns[0]);
            DataGridRow rowContainer = grdCompanies.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            DataGridCellsPresenter presenter = rowContainer != null ? FindVisualChild<DataGridCellsPresenter>(rowContainer) : null;
            DataGridCell cell = presenter != null ? presenter.ItemContainerGenerator.ContainerFromIndex(0) as DataGridCell : null;
            // Focusing the cell starts keyboard navigation from that cell. If the row or cell
            // container was not found, the grid itself gets focus instead.
            if (cell != null) cell.Focus();
            else grdCompanies.Focus();
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order, checking
        /// each child before its subtree. It returns null if nothing matches or if parent is null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result) return result;
                T nested = FindVisualChild<T>(child);
                if (nested != null) return nested;
            }
            return null;
        }
    }
}
