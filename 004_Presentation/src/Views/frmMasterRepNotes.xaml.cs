/*
 * Code-behind for a report notes page that shows up to ten notes in a fixed ten-row grid and
 * forwards keys, clicks and focus changes to its view model. The constructor builds the grid,
 * wires the view model events and loads the notes kept with no report; SetPopupMode later reloads
 * them for one report and turns the page into an overlay. On NotesChanged the grid is blanked and
 * refilled and the saved row is reselected. The view model's focus zone decides whether F2 saves
 * or quits and whether F3 and F8 act, and while a confirm popup is visible the keyboard can only
 * confirm or dismiss it.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmMasterRepNotes : Page
    {
        /// <summary>
        /// Created in the constructor before any handler is attached and not replaced afterwards.
        /// </summary>
        private frmMasterRepNotesViewModel _vm;
        private bool _isPopupMode = false;

        /// <summary>
        /// When a host subscribes, closing raises this event instead of navigating, so the host can
        /// remove the page itself; with no subscriber, closing falls back to going back.
        /// </summary>
        public event EventHandler RequestClose;

        public frmMasterRepNotes()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            _vm = new frmMasterRepNotesViewModel();
            this.DataContext = _vm;

            // Setup grid structure first
            SetupReportNotesGrid();

            // Wire up notes changed event
            _vm.NotesChanged += (s, e) =>
            {
                // RefreshGrid blanks all ten rows before refilling, so after a delete the shorter
                // list leaves no stale text behind.
                RefreshGrid();
                // Re-select the saved row
                if (_vm.SelectedRowIndex >= 0)
                    selectGridRow(_vm.SelectedRowIndex);
            };

            // Wire up RequestClose for popup mode
            _vm.RequestClose += (s, e) =>
            {
                // A subscriber takes precedence; otherwise the page's own frame goes back, but
                // only if it has history.
                if (RequestClose != null)
                    RequestClose?.Invoke(this, EventArgs.Empty);
                else if (NavigationService != null && NavigationService.CanGoBack)
                    NavigationService.GoBack();
            };

            // Focus notes textbox when requested by ViewModel (e.g. New)
            _vm.RequestFocusNotes += (s, e) =>
            {
                // Queued at Input priority so it runs after pending binding and render work, once
                // the view model's state change has reached the UI.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                    new Action(() => TxtNotesContent.Focus()));
            };

            // Focus grid when requested by ViewModel (e.g. Quit in edit mode)
            _vm.RequestFocusGrid += (s, e) =>
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                    new Action(() => GrdReportNotes.Focus()));
            };

            // Focus the correct confirm button when any popup becomes visible
            _vm.PropertyChanged += (s, e) =>
            {
                // Only the change to visible moves focus; hiding a popup raises the same
                // notification but is ignored here.
                if (e.PropertyName == nameof(_vm.IsDeleteConfirmVisible) && _vm.IsDeleteConfirmVisible)
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                        new Action(() => BtnConfirmYes.Focus()));

                if (e.PropertyName == nameof(_vm.IsUnsavedConfirmVisible) && _vm.IsUnsavedConfirmVisible)
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                        new Action(() => BtnDiscardYes.Focus()));
            };

            // Track focus zone — notes textbox
            TxtNotesContent.GotFocus += (s, e) =>
            {
                // ActiveFocus is what Page_PreviewKeyDown checks before allowing Save, New or
                // Delete.
                _vm.ActiveFocus = FocusZone.NotesText;
            };

            // Track focus zone — grid
            GrdReportNotes.GotFocus += (s, e) =>
            {
                _vm.ActiveFocus = FocusZone.Grid;
            };

            Loaded += FrmMasterRepNotes_Loaded;
            // PreviewKeyDown tunnels, so the page sees each key before the grid or textbox can
            // handle it.
            PreviewKeyDown += Page_PreviewKeyDown;

            // Opened from the menu the page holds the notes kept with no report; SetPopupMode reloads them for its report.
            _vm.LoadNotes(0, 0, 0, 0, DateTime.Today);
        }

        /// <summary>
        /// Call after construction to show the page as an overlay for one report. The notes the
        /// constructor loaded are replaced with those for the given IDs and date, and the grid is
        /// refreshed explicitly here. View-only access comes from the session's general report
        /// notes setting, matched case-insensitively against "view only".
        /// </summary>
        public void SetPopupMode(int noteRepID, int repID, int subRepID, long masterCode, DateTime reportDate)
        {
            _isPopupMode = true;

            // Hide top tab bar and title bar in popup
            TopBarContainer.Visibility = Visibility.Collapsed;
            BrdPopupHeader.Visibility = Visibility.Visible;

            // Center the popup container in the overlay
            RootGrid.VerticalAlignment = VerticalAlignment.Center;
            // Removes any height cap so the centred container sizes to its content.
            GrdPopupContainer.MaxHeight = double.PositiveInfinity;

            _vm.LoadNotes(noteRepID, repID, subRepID, masterCode, reportDate);
            RefreshGrid();

            // Check report notes security — view only: disable editing but keep scroll/navigate
            if (Domain.Users.Core.UserSession.isInitialized)
            {
                // Null-conditional access yields null when the context or its general section is
                // missing, and a null or empty value leaves editing enabled.
                string notesAccess = Domain.Users.Core.UserSession.userContext?.general?.reportNotes;
                if (!string.IsNullOrEmpty(notesAccess) &&
                    notesAccess.Equals("view only", StringComparison.OrdinalIgnoreCase))
                {
                    _vm.IsViewOnly = true;
                }
            }
        }

        /// <summary>
        /// Works in three tiers: the delete confirm popup first, then the unsaved-changes popup,
        /// then the F-key shortcuts. Shortcuts fire only with no modifier keys. Every key this
        /// method acts on is marked Handled even when its command cannot execute, so it never
        /// reaches the focused control.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Guard: if ANY popup is open, absorb all key input except Enter/Escape.
            // This prevents grid navigation, F-keys, etc. from firing behind the overlay.
            if (_vm != null && _vm.IsDeleteConfirmVisible)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    if (_vm.ConfirmDeleteCommand.CanExecute(null))
                        _vm.ConfirmDeleteCommand.Execute(null);
                }
                else if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    // Escape only hides the popup; no command runs, so nothing is deleted.
                    _vm.IsDeleteConfirmVisible = false;
                }
                else
                {
                    // Absorb all other keys so they don't reach the grid or textbox
                    e.Handled = true;
                }
                return;
            }

            if (_vm != null && _vm.IsUnsavedConfirmVisible)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    if (_vm.ConfirmDiscardCommand.CanExecute(null))
                        _vm.ConfirmDiscardCommand.Execute(null);
                }
                else if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    // Dismissing this popup leaves the unsaved edits in place, since no discard
                    // command runs.
                    _vm.IsUnsavedConfirmVisible = false;
                }
                else
                {
                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                if (_vm is frmMasterRepNotesViewModel vm && vm.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                    vm.QuitCommand.Execute(null);
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                if (_vm is frmMasterRepNotesViewModel vmF2)
                {
                    // F2 saves only from the textbox zone and only if saving is allowed;
                    // otherwise, including in the textbox when Save cannot execute, it falls back
                    // to Quit.
                    if (vmF2.ActiveFocus == FocusZone.NotesText && vmF2.SaveCommand.CanExecute(null))
                        vmF2.SaveCommand.Execute(null);
                    else if (vmF2.QuitCommand != null && vmF2.QuitCommand.CanExecute(null))
                        vmF2.QuitCommand.Execute(null);
                }
            }
            else if (e.Key == Key.F3 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                // New and Delete act only from the grid zone, so F3 or F8 pressed in the textbox
                // is swallowed with no effect.
                if (_vm is frmMasterRepNotesViewModel vmF3 &&
                    vmF3.ActiveFocus == FocusZone.Grid && vmF3.NewCommand.CanExecute(null))
                    vmF3.NewCommand.Execute(null);
            }
            else if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                if (_vm is frmMasterRepNotesViewModel vmF8 &&
                    vmF8.ActiveFocus == FocusZone.Grid && vmF8.DeleteCommand.CanExecute(null))
                    vmF8.DeleteCommand.Execute(null);
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Without a subscriber this uses the application's navigation service singleton,
            // whereas the view model's close path uses the page's own NavigationService.
            if (RequestClose != null)
                RequestClose?.Invoke(this, EventArgs.Empty);
            else
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void FrmMasterRepNotes_Loaded(object sender, RoutedEventArgs e)
        {
            TxtNotesContent.Focus();
            // The zone is set directly as well, so it reads NotesText from the start even if the
            // Focus call does not move focus.
            _vm.ActiveFocus = FocusZone.NotesText;
        }

        // Report notes grid setup — 10 rows
        private void SetupReportNotesGrid()
        {
            // Column 0 is the fixed row-number column; with one fixed column, selectGridRow puts
            // the cursor on column 1.
            GrdReportNotes.FixedCols = 1;
            GrdReportNotes.GridWidth = 680;
            GrdReportNotes.GridHeight = 180;

            var columns = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "#",              Width = 50  },
                new GridColDef { Name = "Feeded Date",    Width = 120 },
                new GridColDef { Name = "Feeded F.Y",     Width = 100 },
                new GridColDef { Name = "UserName",       Width = 150 },
                new GridColDef { Name = "Description",    Width = 250 }
            };

            GrdReportNotes.AddRows(10);
            // The '#' definition is skipped here, and column 0 gets its header and width from the
            // calls below; PopulateGrid writes the four loaded columns as indices 1 to 4.
            GrdReportNotes.LoadColumns(columns.GetRange(1, columns.Count - 1));

            GrdReportNotes.SetColumnHeader(0, "#");
            GrdReportNotes.SetColumnWidth(0, 50);

            for (int i = 0; i < 10; i++)
            {
                // Row numbers 1 to 10 are written once and stay, since RefreshGrid blanks only
                // columns 1 to 4.
                GrdReportNotes.SetGridText(i, 0, (i + 1).ToString());
            }

            GrdReportNotes.RowColChange += GrdReportNotes_RowColChange;

            GrdReportNotes.PreviewMouseLeftButtonUp += GrdReportNotes_PreviewMouseLeftButtonUp;
        }

        private void GrdReportNotes_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            if (_vm == null)
                return;

            selectNoteRow(e.NewRow);
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to its DataGridRow and takes that
        /// row's index in the inner DataGrid's Items. A click outside any row, such as on a header
        /// or on empty space, finds no row and is ignored.
        /// </summary>
        private void GrdReportNotes_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_vm == null)
                return;

            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is DataGridRow))
                source = VisualTreeHelper.GetParent(source);

            if (source is DataGridRow row)
            {
                var dgInner = findDataGrid(GrdReportNotes);
                if (dgInner != null)
                {
                    // IndexOf gives -1 when the item is absent, and that value is passed on to
                    // OnNoteRowSelected unchanged.
                    int idx = dgInner.Items.IndexOf(row.Item);
                    selectNoteRow(idx);
                }
            }
        }

        private void selectNoteRow(int row)
        {
            if (_vm == null)
                return;

            _vm.OnNoteRowSelected(row);
        }

        private void selectGridRow(int rowIndex)
        {
            // Negative indices, a missing inner DataGrid, an index past the last item or a grid
            // with no columns all return without selecting anything.
            if (rowIndex < 0) return;

            var dg = findDataGrid(GrdReportNotes);
            if (dg == null || rowIndex >= dg.Items.Count || dg.Columns.Count == 0) return;

            // Focus on first non-fixed column instead of the # column
            int focusCol = GrdReportNotes.FixedCols < dg.Columns.Count ? GrdReportNotes.FixedCols : 0;

            // Queued at Input priority so the selection is applied after the refill from
            // RefreshGrid has been processed; any exception while selecting is swallowed.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                new Action(() =>
                {
                    try
                    {
                        dg.ScrollIntoView(dg.Items[rowIndex]);
                        dg.CurrentCell = new System.Windows.Controls.DataGridCellInfo(
                            dg.Items[rowIndex],
                            dg.Columns[focusCol]);
                        dg.SelectedCells.Clear();
                        dg.SelectedCells.Add(dg.CurrentCell);
                    }
                    catch { }
                }));
        }

        /// <summary>
        /// Depth-first search that returns the first DataGrid found in the visual tree, or null if
        /// there is none. Visual children exist only once templates are applied, so before the
        /// control is loaded this can return null.
        /// </summary>
        private System.Windows.Controls.DataGrid findDataGrid(System.Windows.DependencyObject parent)
        {
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is System.Windows.Controls.DataGrid dg) return dg;

                var found = findDataGrid(child);
                if (found != null) return found;
            }
            return null;
        }

        private void PopulateGrid()
        {
            var notes = _vm.ReportNotes;
            // Stops at ten notes even if the list holds more, because the grid has exactly ten
            // rows.
            for (int i = 0; i < notes.Count && i < 10; i++)
            {
                // Two-digit day and month, then a four-digit year, separated by dashes.
                GrdReportNotes.SetGridText(i, 1, notes[i].FeededDate.ToString("dd-MM-yyyy"));
                GrdReportNotes.SetGridText(i, 2, notes[i].FeededFY);
                GrdReportNotes.SetGridText(i, 3, notes[i].UserName);
                GrdReportNotes.SetGridText(i, 4, notes[i].Description);
            }
        }

        /// <summary>
        /// Public so a caller can repaint after changing notes outside the NotesChanged path. It
        /// blanks the four data columns of all ten rows and then writes the current notes, so with
        /// three notes, rows 4 to 10 end up empty.
        /// </summary>
        public void RefreshGrid()
        {
            for (int i = 0; i < 10; i++)
            {
                GrdReportNotes.SetGridText(i, 1, "");
                GrdReportNotes.SetGridText(i, 2, "");
                GrdReportNotes.SetGridText(i, 3, "");
                GrdReportNotes.SetGridText(i, 4, "");
            }

            PopulateGrid();
        }
    }
}
