/*
 * Edits a fixed-length list of named series entries in a two-column grid of row numbers and names.
 * The category type chooses the hint, the master type and the record type for the name column.
 * Validation and error text follow the same choice. The grid and the view model's SeriesItems are
 * kept in step both ways: edits and row deletes flow from grid to view model, and
 * reloadGridFromViewModel repaints the grid. The view model can also pull the grid's text through
 * SyncGridAction. Each time the page becomes visible again, names are re-read from the grid, codes
 * are resolved, and the grid is redrawn.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;

namespace Presentation.Views
{
    public partial class FrmTagMasterSeries : Page
    {
        private FrmTagMasterSeriesViewModel viewModel;
        /// <summary>
        /// Chooses the column setup and messages: 1 and 2 pick the first two branches, and any
        /// other value falls to the master series group branch.
        /// </summary>
        private int categoryType;
        /// <summary>
        /// Set only after the first load fills the grid. Syncing before that would overwrite the
        /// view model's names with the grid's still-empty cells.
        /// </summary>
        private bool gridFilledFromViewModel;

        public FrmTagMasterSeries() : this(1) { }

        public FrmTagMasterSeries(int categoryType)
        {
            this.categoryType = categoryType;
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            viewModel = new FrmTagMasterSeriesViewModel(categoryType);
            this.DataContext = viewModel;
            initializeGrid();
            Loaded += pageLoaded;
            IsVisibleChanged += (s, ev) =>
            {
                if ((bool)ev.NewValue && gridFilledFromViewModel)
                {
                    refreshNamesFromCodes();
                }
            };
            // F2 with no modifiers runs OkCommand when it can execute. The key is marked handled
            // even when the command is disabled, so it goes no further.
            this.PreviewKeyDown += (s, ev) =>
            {
                if (ev.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (viewModel.OkCommand?.CanExecute(null) == true)
                        viewModel.OkCommand.Execute(null);
                    ev.Handled = true;
                }
            };
        }

        private void pageLoaded(object sender, RoutedEventArgs e)
        {
            reloadGridFromViewModel();
            gridFilledFromViewModel = true;
            // The inner DataGrid is searched for at Loaded priority, once the control's template
            // has produced its visual children, and then given keyboard focus.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BusyGridTagSeries.Focus();
                var innerGrid = FindVisualChild<DataGrid>(BusyGridTagSeries);
                if (innerGrid != null)
                {
                    innerGrid.Focus();
                    Keyboard.Focus(innerGrid);
                }
            }), DispatcherPriority.Loaded);
        }

        private void initializeGrid()
        {
            // One grid row per series item, so the grid length is fixed by the view model's list
            // at construction time.
            int maxRows = viewModel.SeriesItems.Count;

            BusyGridTagSeries.FixedCols = 1;
            BusyGridTagSeries.GridWidth = 500;
            BusyGridTagSeries.GridHeight = 300;
            BusyGridTagSeries.ExitOnLastRow = true;

            // With categoryType 2 the name column gets the hint "Select Item Category", MasterType
            // 69 and RecType 74. The default constructor passes 1, which selects the account
            // category values.
            var gridWidths = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60 },
                new GridColDef
                {
                    Name = "Name",
                    Width = 400,
                    EditorType = "QuaraNex",
                    Hint = categoryType == 1 ? "Select Account Category" : (categoryType == 2 ? "Select Item Category" : "Select Master Series Group"),
                    HasList = true,
                    BoxType = 5,
                    MaxChar = 40,
                    MasterType = categoryType == 1 ? 70 : (categoryType == 2 ? 69 : 26),
                    RecType = categoryType == 1 ? 75 : (categoryType == 2 ? 74 : 58),
                    MaxElmt = maxRows,
                    ShowAllMasters = false
                }
            };
            BusyGridTagSeries.AddRows(maxRows);
            // GetRange skips the "#" entry, so only the name column goes through LoadColumns.
            // Column 0 is given its header and width directly below.
            BusyGridTagSeries.LoadColumns(gridWidths.GetRange(1, gridWidths.Count - 1));

            BusyGridTagSeries.SetColumnHeader(0, "#");
            BusyGridTagSeries.SetColumnWidth(0, 60);

            for (int i = 0; i < maxRows; i++)
            {
                BusyGridTagSeries.SetGridText(i, 0, (i + 1).ToString());
            }

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = categoryType == 1 ? "Select Account Category" : (categoryType == 2 ? "Select Item Category" : "Select Master Series Group") }
            };
            BusyGridTagSeries.AssignEditors(editors);

            BusyGridTagSeries.MyGridTextChanged += onGridTextChanged;
            BusyGridTagSeries.MyRowDeleted += onRowDeleted;
            BusyGridTagSeries.ValidateCol += onValidateCol;
            BusyGridTagSeries.ExitFromLastRow += onExitFromLastRow;
            // Lets the view model pull the grid's current text into SeriesItems whenever it
            // invokes this action.
            viewModel.SyncGridAction = syncGridDataToViewModel;
        }

        private void onValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (e.p_ColNo == 1)
            {
                var editorText = BusyGridTagSeries.GetActiveEditorText()?.Trim() ?? "";
                // Prefers the text still in the active editor and falls back to the committed cell
                // text. A blank name cancels with no message.
                var name = string.IsNullOrWhiteSpace(editorText) ? (BusyGridTagSeries.GetGridText(e.p_RowNo, 1)?.Trim() ?? "") : editorText;
                if (string.IsNullOrWhiteSpace(name))
                {
                    e.Cancel = true;
                    return;
                }
                // Must match the MasterType chosen for the name column in initializeGrid. A
                // returned code of 0 is treated as a name with no matching master.
                int masterType = categoryType == 1 ? 70 : (categoryType == 2 ? 69 : 26);
                long code = MasterHelper.masterName2CodeIfExist(name, masterType);
                if (code == 0)
                {
                    e.Cancel = true;
                    e.ErrorMessage = categoryType == 1 ? "Invalid Account Category" : (categoryType == 2 ? "Invalid Item Category" : "Invalid Master Series Group Name");
                }
            }
        }

        /// <summary>
        /// Deferred so the OK button takes focus after the grid has finished handling the key that
        /// left its last row.
        /// </summary>
        private void onExitFromLastRow(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                BtnOk.Focus();
            }), DispatcherPriority.Input);
        }

        private void onGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;
            if (viewModel == null) return;

            // Only name-column edits reach the view model. Grid column 1 is passed to
            // updateSeriesItem as field index 0.
            if (col == 1)
            {
                viewModel.updateSeriesItem(row, 0, contents);
            }
        }

        private void onRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (viewModel == null) return;

            int deletedRow = e.RowNo;
            // Shifts the entries below the deleted row up by one and blanks the last one, keeping
            // the list length. For example, with names A, B, C, D and row 1 deleted, the list
            // becomes A, C, D and an empty entry with code 0.
            if (deletedRow >= 0 && deletedRow < viewModel.SeriesItems.Count)
            {
                for (int r = deletedRow; r < viewModel.SeriesItems.Count - 1; r++)
                {
                    viewModel.SeriesItems[r].Name = viewModel.SeriesItems[r + 1].Name;
                    viewModel.SeriesItems[r].Code = viewModel.SeriesItems[r + 1].Code;
                }
                viewModel.SeriesItems[viewModel.SeriesItems.Count - 1].Name = "";
                viewModel.SeriesItems[viewModel.SeriesItems.Count - 1].Code = 0;
            }
            reloadGridFromViewModel();
        }

        private void syncGridDataToViewModel()
        {
            if (viewModel == null) return;
            for (int i = 0; i < viewModel.SeriesItems.Count; i++)
            {
                var gridText = BusyGridTagSeries.GetGridText(i, 1) ?? "";
                viewModel.SeriesItems[i].Name = gridText.Trim();
                // Every code is reset to 0 because only names are read from the grid. Codes stay
                // unresolved until resolveCodesFromNames runs, as refreshNamesFromCodes does next.
                viewModel.SeriesItems[i].Code = 0;
            }
        }

        /// <summary>
        /// Rewrites both columns of every row, so cleared entries show as empty cells and the row
        /// numbers stay 1 to n.
        /// </summary>
        public void reloadGridFromViewModel()
        {
            if (viewModel == null || viewModel.SeriesItems == null) return;

            for (int i = 0; i < viewModel.SeriesItems.Count; i++)
            {
                BusyGridTagSeries.SetGridText(i, 0, (i + 1).ToString());
                BusyGridTagSeries.SetGridText(i, 1, viewModel.SeriesItems[i].Name ?? "");
            }
        }

        private void refreshNamesFromCodes()
        {
            if (viewModel == null || viewModel.SeriesItems == null) return;
            syncGridDataToViewModel();
            viewModel.resolveCodesFromNames();
            reloadGridFromViewModel();
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in child order, or null
        /// when there is none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result) return result;
                var found = FindVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
