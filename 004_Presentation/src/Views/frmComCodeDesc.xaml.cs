using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.Data;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// HSN/SAC Code Description Master.
    /// </summary>
    public partial class frmComCodeDesc : Page
    {
        private ComCodeDescViewModel vm;
        private const int MAX_ROWS = 999;
        private bool _isPopulatingGrid;

        public frmComCodeDesc()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // Create and bind ViewModel
            vm = new ComCodeDescViewModel();
            this.DataContext = vm;
            
            // Wire BusyGrid
            setupHsnSacGrid();
            // Subscribed only after setupHsnSacGrid, so the row-number writes made there never
            // reach the view model.
            grdHsnSac.MyGridTextChanged += grdHsnSac_MyGridTextChanged;
            grdHsnSac.MyColEntryDone += grdHsnSac_MyColEntryDone;
            grdHsnSac.ValidateRow += grdHsnSac_ValidateRow;
            grdHsnSac.ValidateCol += grdHsnSac_ValidateCol;
            grdHsnSac.MyRowChanged += grdHsnSac_MyRowChanged;
            grdHsnSac.RowColChange += grdHsnSac_RowColChange;

            // Wire ViewModel events
            vm.RequestFocusField = setFocusToField;
            vm.DataLoaded += viewModel_DataLoaded;
            vm.StartProgressRequested += onStartProgress;
            vm.CompleteProgressRequested += onCompleteProgress;
            vm.CloseRequested += (s, e) =>
            {
                // Nothing happens when there is no page to go back to.
                if (NavigationService != null && NavigationService.CanGoBack)
                    NavigationService.GoBack();
            };

            // Hook page-level keyboard handling (F-keys, ESC)
            this.PreviewKeyDown += page_PreviewKeyDown;

            // Click-away auto-commit.
            // Registered in Preview phase so we intercept before events reach inner controls.
            // Skips QuaraNex-hosted ListBox items (popup dropdown) to avoid premature commit.
            this.PreviewMouseLeftButtonDown += page_PreviewMouseLeftButtonDown;

            // Load data on startup
            this.Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            vm.loadDataFromObject();
            grdHsnSac.Focus();
        }

        // =====================================================================
        // ViewModel Event Handlers
        // =====================================================================

        private void viewModel_DataLoaded(object sender, EventArgs e)
        {
            populateGridFromViewModel();
        }

        /// <summary>Pushes all 999 committed rows from vm.udtData into the grid.</summary>
        private void populateGridFromViewModel()
        {
            // Set while the grid is filled from vm.udtData so those writes are not echoed back as
            // edits. The finally resets it even if a write throws; otherwise every later edit
            // would be ignored.
            _isPopulatingGrid = true;
            try
            {
                // Expects vm.udtData to hold at least MAX_ROWS records, read at indexes 0 to 998.
                for (int i = 0; i < MAX_ROWS; i++)
                {
                    var rec = vm.udtData[i];
                    // Column 0 shows the 1-based row number, so index 0 shows "1" and index 998
                    // shows "999".
                    grdHsnSac.SetGridText(i, 0, (i + 1).ToString());
                    // Grid column order differs from field order: column 1 is S1, column 2 is S3,
                    // column 3 is S2. Null fields show as empty text.
                    grdHsnSac.SetGridText(i, 1, rec.S1 ?? "");  // HSN code
                    grdHsnSac.SetGridText(i, 2, rec.S3 ?? "");  // Unit
                    grdHsnSac.SetGridText(i, 3, rec.S2 ?? "");  // Description
                }
            }
            finally
            {
                _isPopulatingGrid = false;
            }
        }

        private void setupHsnSacGrid()
        {
            grdHsnSac.FixedCols = 1;
            grdHsnSac.GridWidth = 800;
            grdHsnSac.GridHeight = 400;

            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50, IsReadOnly = true },
                new GridColDef { Name = "HSN/SAC Code", Width = 150, EditorType = "QuaraNex", Hint = "Enter HSN/SAC Code", BoxType = 0, MaxChar = 10 },
                new GridColDef { Name = "Unit Name", Width = 150, EditorType = "QuaraNex", Hint = "Enter Unit Name", HasList = true, BoxType = 5, MaxChar = 10, MasterType = MasterConstants.UNIT_MAST, RecType = 7, MaxElmt = 10, ShowAllMasters = false, ShowListAtStartup = true },
                new GridColDef { Name = "Description", Width = 450, EditorType = "QuaraNex", Hint = "Enter Description", BoxType = 0, MaxChar = 30 },
            };

            grdHsnSac.AddRows(MAX_ROWS);
            // The "#" definition is skipped: GetRange(1, 3) passes only the three editable
            // columns. Column 0 gets its header and width set directly.
            grdHsnSac.LoadColumns(columns.GetRange(1, columns.Count - 1));
            grdHsnSac.SetColumnHeader(0, "#");
            grdHsnSac.SetColumnWidth(0, 50);

            for (int r = 0; r < MAX_ROWS; r++)
            {
                grdHsnSac.SetGridText(r, 0, (r + 1).ToString());
            }

            // One editor per editable column, in the same order as the loaded columns.
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter HSN/SAC Code" },
                new QuaraNex { Hint = "Enter Unit Name" },
                new QuaraNex { Hint = "Enter Description" },
            };
            grdHsnSac.AssignEditors(editors);
        }

        // =====================================================================
        // Focus Management
        // =====================================================================

        private void setFocusToField(string fieldName)
        {
            if (fieldName == nameof(grdHsnSac))
            {
                grdHsnSac.Focus();
            }
        }

        // =====================================================================
        // Keyboard — Page-level PreviewKeyDown
        // Global keys (F2/ESC) are intercepted here at the Page level so they
        // fire regardless of keyboard focus.
        // =====================================================================

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the Preview phase so F2 and Escape reach the view model before the
            // focused grid editor. Modifiers are not checked, so Ctrl+F2 also saves.
            if (e.Key == Key.F2)
            {
                vm.saveRec();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                vm.quitRec();
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Click-away auto-commit: fires in Preview phase before the click reaches any inner control.
        /// Items inside a ListBox (QuaraNex dropdown) are skipped to prevent premature commit.
        /// </summary>
        private void page_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walk up visual tree from the actual click source.
            // If a ListBox is in the path (QuaraNex dropdown item), skip commit.
            DependencyObject source = e.OriginalSource as DependencyObject;
            // Walks up from the click target. Meeting a ListBox first means a dropdown item was
            // picked, so nothing is committed. Reaching the BusyGrid or the top of the tree both
            // fall through to the commit, so clicks anywhere else on the page also commit.
            while (source != null)
            {
                if (source is ListBox) return;   // item select must NOT trigger commit
                if (source is BusyGrid) break;   // reached grid — proceed to commit
                source = VisualTreeHelper.GetParent(source);
            }

            grdHsnSac.ForceCommitCurrentEditor();
        }

        // =====================================================================
        // BusyGrid Event Handlers
        // =====================================================================

        private void grdHsnSac_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Ignore changes raised while the grid is being filled from the view model.
            if (_isPopulatingGrid)
                return;
            vm.onGridTextChanged(e.p_Row, e.p_Col, e.p_Contents);
        }

        private void grdHsnSac_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Pass the active editor's text to the view model before validating the column.
            var text = grdHsnSac.GetActiveEditorText();
            if (text != null)
                vm.onGridTextChanged(e.p_RowNo, e.p_ColNo, text);

            if (!vm.onValidateCol(e.p_RowNo, e.p_ColNo))
                e.Cancel = true;
        }

        private void grdHsnSac_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void grdHsnSac_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void grdHsnSac_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void grdHsnSac_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void onStartProgress(TimeSpan duration)
        {
            BusyPG.Visibility = Visibility.Visible;
            BusyPG.Start(duration, false);
        }

        private void onCompleteProgress()
        {
            BusyPG.Complete();
            BusyPG.Visibility = Visibility.Collapsed;
        }
    }
}
