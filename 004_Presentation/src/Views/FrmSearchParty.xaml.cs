/*
 * Code-behind for a party search page with two read-only grids, one for matching parties and one
 * for a party's transactions. The view model raises ResultsChanged and TransactionResultsChanged,
 * and the page copies its string-array rows into the grids. Grid row and column changes go back to
 * the view model, and Enter or double-click opens the current row. An automatic search runs once
 * each time the page is shown, guarded by a flag that is reset when the page is hidden or
 * unloaded. While loaded, a window message hook turns horizontal wheel input into sideways
 * scrolling of the visible scroller.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmSearchParty : System.Windows.Controls.Page
    {
        readonly frmSearchPartyViewModel vm;
        /// <summary>
        /// Loaded and IsVisibleChanged can both fire when the page appears, and this flag makes
        /// sure vm.autoSearchOnShown runs only once per showing.
        /// </summary>
        bool _autoSearchDone = false;
        /// <summary>
        /// Last row selected in the transactions grid, used by Enter and double-click to open that
        /// transaction.
        /// </summary>
        int _currentTranRow;
        /// <summary>
        /// Last data column of the results grid. Column 0 is the hidden serial column, so it is
        /// never stored here.
        /// </summary>
        int _currentResultCol = 1;
        /// <summary>
        /// Column captured when a row is opened, so that when the view model asks to select a row
        /// again the cursor returns to the same column.
        /// </summary>
        int _drillDownCol = 1;
        /// <summary>
        /// Window message number for horizontal mouse wheel input.
        /// </summary>
        const int wmMouseHWheel = 0x020E;
        /// <summary>
        /// Not null only while the hook is attached, which stops it from being added twice.
        /// </summary>
        HwndSource hwndSource;

        /// <summary>
        /// Both grids always show at least this many rows, with blank rows as padding.
        /// </summary>
        const int minGridRows = 15;
        const int transactionColumnCount = 5;

        /// <summary>
        /// Data item c of a row is written to grid column c + 1, and column 0 stays hidden.
        /// </summary>
        const int snColumnIndex = 0;
        const int firstDataColumnIndex = 1;        
        const int dataColumnCount = 6;

        public frmSearchParty()
        {
            InitializeComponent();
            vm = new frmSearchPartyViewModel();
            DataContext = vm;
            Presentation.Services.ThemeManager.Attach(this);

            vm.ResultsChanged += (s, e) => fillResultsGrid();
            vm.TransactionResultsChanged += (s, e) => fillTransactionsGrid();
            // Uses _drillDownCol so the reselected row keeps the column the user opened it from.
            vm.SelectRowRequested += (s, row) => BusyGridResults.PositionCursorOnCell(row, _drillDownCol);

            // Horizontal mouse scrolling
            this.Loaded += frmSearchParty_HookHorizontalWheel;
            this.Unloaded += frmSearchParty_UnhookHorizontalWheel;

            Loaded += (s, e) => tryAutoSearch();
            Unloaded += (s, e) => _autoSearchDone = false;
            IsVisibleChanged += frmSearchParty_IsVisibleChanged;

            initializeResultsGrid();
            initializeTransactionsGrid();

            // Every row change updates vm.SelectedRow, but only data columns update
            // _currentResultCol.
            BusyGridResults.RowColChange += (s, e) =>
            {
                vm.SelectedRow = e.NewRow;
                if (e.NewCol >= firstDataColumnIndex )
                    _currentResultCol = e.NewCol;
            };
            BusyGridResults.PreviewMouseDoubleClick += (s, e) => openRowFromGrid();
            BusyGridResults.PreviewKeyDown += busyGridResults_PreviewKeyDown;
            BusyGridTransactions.RowColChange += (s, e) => _currentTranRow = e.NewRow;
            BusyGridTransactions.PreviewMouseDoubleClick += (s, e) => vm.openTranRow(_currentTranRow);
            BusyGridTransactions.PreviewKeyDown += busyGridTransactions_PreviewKeyDown;

            PreviewKeyDown += frmSearchParty_PreviewKeyDown;
        }
        /// <summary>
        /// The flag is set before the call so that a second event arriving during the search does
        /// not start another one.
        /// </summary>
        void tryAutoSearch()
        {
            if (_autoSearchDone) return;
            _autoSearchDone = true;
            vm.autoSearchOnShown();
        }

        /// <summary>
        /// F2 starts a search with any modifiers held and is consumed even when the command cannot
        /// run.
        /// </summary>
        void frmSearchParty_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = Search
            if (e.Key == Key.F2)
            {
                if (vm.SearchCommand != null && vm.SearchCommand.CanExecute(null))
                    vm.SearchCommand.Execute(null);
                e.Handled = true;
            }
        }

        void busyGridResults_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                openRowFromGrid();
                e.Handled = true;
            }
            else if (e.Key == Key.F9)
            {
                swallowF9(e);
            }
        }

        void openRowFromGrid()
        {
            _drillDownCol = _currentResultCol;
            vm.openSelectedRow();
        }

        /// <summary>
        /// Marking F9 handled in the preview phase stops either grid from acting on it.
        /// </summary>
        static void swallowF9(KeyEventArgs e)
        {
            e.Handled = true;
        }

        void busyGridTransactions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                vm.openTranRow(_currentTranRow);
                e.Handled = true;
            }
            else if (e.Key == Key.F9)
            {
                swallowF9(e);
            }
        }

        void SvResults_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            scrollWithWheel(SvResults, e);
        }

        void SvTransactions_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            scrollWithWheel(SvTransactions, e);
        }

        /// <summary>
        /// Shift+wheel scrolls sideways by the full delta, otherwise vertically by a third of it.
        /// For example, wheel up with delta 120 moves the view 40 units toward the top. The event
        /// is handled so the inner grid does not scroll too.
        /// </summary>
        static void scrollWithWheel(System.Windows.Controls.ScrollViewer scroller, MouseWheelEventArgs e)
        {
            if (scroller == null) return;

            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
            {
                scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset - e.Delta);
            }
            else
            {
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - (e.Delta / 3.0));
            }

            e.Handled = true;
        }

        /// <summary>
        /// The results scroller wins when both are visible, and null means horizontal wheel input
        /// is ignored.
        /// </summary>
        System.Windows.Controls.ScrollViewer activeResultsScroller()
        {
            if (SvResults != null && SvResults.IsVisible) return SvResults;
            if (SvTransactions != null && SvTransactions.IsVisible) return SvTransactions;
            return null;
        }

        /// <summary>
        /// Does nothing if the page is not yet inside a window. The hook is placed on the window's
        /// HwndSource because horizontal wheel input has no routed WPF event here.
        /// </summary>
        void frmSearchParty_HookHorizontalWheel(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window == null) return;

            if (hwndSource == null)
            {
                hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                hwndSource?.AddHook(horizontalWheelProc);
            }
        }

        /// <summary>
        /// Detaches on unload so the window does not keep calling into a page that has left it.
        /// </summary>
        void frmSearchParty_UnhookHorizontalWheel(object sender, RoutedEventArgs e)
        {
            if (hwndSource == null) return;
            hwndSource.RemoveHook(horizontalWheelProc);
            hwndSource = null;
        }

        /// <summary>
        /// Acts only when the pointer lies inside the active scroller's bounds. Any other message,
        /// position or zero delta is left unhandled for other hooks.
        /// </summary>
        IntPtr horizontalWheelProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != wmMouseHWheel) return IntPtr.Zero;

            var scroller = activeResultsScroller();
            if (scroller == null) return IntPtr.Zero;

            var pos = Mouse.GetPosition(scroller);
            if (pos.X < 0 || pos.Y < 0 || pos.X > scroller.ActualWidth || pos.Y > scroller.ActualHeight)
                return IntPtr.Zero;

            // The high word of wParam is the signed wheel delta, and the cast to short keeps its
            // sign.
            short wheelDelta = (short)((wParam.ToInt64() >> 16) & 0xFFFF);
            if (wheelDelta == 0) return IntPtr.Zero;

            // One notch of 120 scrolls 48 units right, and a delta of -240 scrolls 96 units left.
            double offset = ((double)wheelDelta / 120d) * 48d;
            scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset + offset);
            handled = true;
            return IntPtr.Zero;
        }

        void initializeResultsGrid()
        {
            var cols = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "Found In",   Width = 130, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true },
                new GridColDef { Name = "Party",      Width = 260, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true },
                new GridColDef { Name = "Mobile No.", Width = 110, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true },
                new GridColDef { Name = "Address",    Width = 245, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true },
                new GridColDef { Name = "Taxation Info",    Width = 205, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true },
                new GridColDef { Name = "Aadhaar No.",    Width = 140, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true }
            };

            // Pre-sizes the grid to the minimum rows before loading the six read-only columns,
            // then hides the serial column.
            BusyGridResults.AddRows(minGridRows);
            BusyGridResults.LoadColumns(cols);
            BusyGridResults.AssignEditors(new System.Collections.Generic.List<QuaraNex>());
            BusyGridResults.SetColumnVisibility(snColumnIndex, false);
        }

        void initializeTransactionsGrid()
        {
            var cols = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "Date",            Width = 95,  EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true, Alignment = TextAlignment.Center },
                new GridColDef { Name = "Type",            Width = 100,  EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true, Alignment = TextAlignment.Center },
                new GridColDef { Name = "Bill No.",            Width = 205, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true, Alignment = TextAlignment.Center },
                new GridColDef { Name = "Sale / Pur Amt.", Width = 250, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true, Alignment = TextAlignment.Right },
                new GridColDef { Name = "Sale / Pur Bill Amt.",    Width = 250, EditorType = "QuaraNex", BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text, IsReadOnly = true, Alignment = TextAlignment.Right }
            };

            // Same setup as the results grid, but with five transaction columns to match
            // transactionColumnCount.
            BusyGridTransactions.AddRows(minGridRows);
            BusyGridTransactions.LoadColumns(cols);
            BusyGridTransactions.AssignEditors(new System.Collections.Generic.List<QuaraNex>());
            BusyGridTransactions.SetColumnVisibility(snColumnIndex, false);
        }

        void fillResultsGrid()
        {
            // With 3 results, 15 rows are filled and rows 3 to 14 are blanked. With 20 results,
            // all 20 are shown. Null or short rows and null cells become empty text, so old values
            // are cleared.
            int rowCount = Math.Max(minGridRows, vm.SearchResults.Count);
            BusyGridResults.AddRows(rowCount);

            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < dataColumnCount; c++)
                {
                    string val = "";
                    if (r < vm.SearchResults.Count)
                    {
                        var cols = vm.SearchResults[r];
                        if (cols != null && c < cols.Length)
                            val = cols[c] ?? "";
                    }

                    BusyGridResults.SetGridText(r, firstDataColumnIndex + c, val);
                }
            }

            BusyGridResults.RefreshView();
        }

        void fillTransactionsGrid()
        {
            // Same padding and blanking rules as fillResultsGrid, over transactionColumnCount
            // columns.
            int rowCount = Math.Max(minGridRows, vm.TransactionResults.Count);
            BusyGridTransactions.AddRows(rowCount);

            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < transactionColumnCount; c++)
                {
                    string val = "";
                    if (r < vm.TransactionResults.Count)
                    {
                        var cols = vm.TransactionResults[r];
                        if (cols != null && c < cols.Length)
                            val = cols[c] ?? "";
                    }

                    BusyGridTransactions.SetGridText(r, firstDataColumnIndex + c, val);
                }
            }

            BusyGridTransactions.RefreshView();
        }

        private void frmSearchParty_IsVisibleChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            // Showing triggers the one-time search, and hiding resets the flag so the next showing
            // searches again.
            if ((bool)e.NewValue)
                tryAutoSearch();
            else
                _autoSearchDone = false;
        }
    }
}
