/*
 * Edits the per-row settings of a series (field type, caption and width) in a BusyGrid and hands
 * them to a view model for saving. The constructor creates the view model from the series code,
 * sets up the grid columns and editors, and builds a map from grid rows to the visible view-model
 * rows; that map is then used to fill the grid and to route each cell edit back to the right
 * view-model row. F2, from either the page or its host window, commits any open cell editor and
 * runs the view model's save command, and the view model's save event is raised again as this
 * page's OnSave. The host-window key handler is attached on Loaded and detached on Unloaded.
 */
using Controller.Constants;
using Heimdall;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class GridConfigPopup : Page
    {
        private readonly GridConfigPopupViewModel _viewModel;
        private List<string> _fieldTypeOptions;
        /// <summary>
        /// Built once in SetupBusyGrid, and every grid-to-view-model lookup goes through it because
        /// hidden rows get no grid row; for example visible flags [true, false, true] give [0, 2],
        /// so grid row 1 edits view-model row 2.
        /// </summary>
        private List<int> _gridToVmIndex; // maps grid row index -> VM row index

        /// <summary>
        /// Raised whenever the view model raises its own OnSave, so the host only has to subscribe
        /// here.
        /// </summary>
        public event Action OnSave;

        public GridConfigPopup(long seriesCode)
        {
            InitializeComponent();
            ThemeManager.Attach(this); 

            initializeControls();

            // The view model has to exist before SetupBusyGrid and LoadGridFromViewModel run,
            // because both read its GridRows.
            _viewModel = new GridConfigPopupViewModel(seriesCode);
            DataContext = _viewModel;

            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // Here Handled is set only when the command can run, so when it cannot, the
                    // key keeps routing.
                    if (_viewModel?.SaveCommand?.CanExecute(null) == true)
                    {
                        _viewModel.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };

            // Subscribe to save event
            _viewModel.OnSave += () => OnSave?.Invoke();

            // Commits the cell that is still being edited, so text typed but not yet committed is
            // not left out of the save.
            _viewModel.BeforeSave += (s, e) =>
            {
                // commit whatever is currently open in the grid editor BEFORE reading VM/DB
                grdConfig.ForceCommitCurrentEditor();
            };

            // Initialize field type options
            InitializeFieldTypeOptions();

            // Runs after InitializeFieldTypeOptions because the Field Type column takes
            // _fieldTypeOptions as its fixed list, and before LoadGridFromViewModel, which needs
            // the rows and the index map created here.
            SetupBusyGrid();
            LoadGridFromViewModel();

            Loaded += (s, e) =>
            {
                var win = Window.GetWindow(this);
                if (win != null)
                {
                    // Removing the handler before adding it keeps a single subscription if Loaded
                    // fires more than once.
                    win.PreviewKeyDown -= Host_PreviewKeyDown;
                    win.PreviewKeyDown += Host_PreviewKeyDown;
                }

                // Deferred to Loaded priority so that focus is set after layout, and handed to the
                // DataGrid found inside grdConfig so that keys reach the grid at once.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    grdConfig.Focus();

                    var dg = FindVisualChild<System.Windows.Controls.DataGrid>(grdConfig);
                    if (dg != null)
                    {
                        dg.Focus();
                        Keyboard.Focus(dg);
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            };

            Unloaded += (s, e) =>
            {
                // Detaches from the window so it stops forwarding keys once the page is gone.
                var win = Window.GetWindow(this);
                if (win != null)
                    win.PreviewKeyDown -= Host_PreviewKeyDown;
            };

            this.PreviewKeyDown += Page_PreviewKeyDown;

        }

        /// <summary>
        /// Window-level keys: nothing happens while the page is hidden, F9 is swallowed, and F2
        /// commits the editor and then saves. Handled is set for F2 even when the command cannot
        /// execute.
        /// </summary>
        private void Host_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!this.IsVisible) return;

            if (e.Key == Key.F9)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                grdConfig.ForceCommitCurrentEditor();

                if (_viewModel?.SaveCommand?.CanExecute(null) == true)
                    _viewModel.SaveCommand.Execute(null);

                e.Handled = true;
            }
        }

        /// <summary>
        /// The same key rules at page level, without the visibility check.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F9)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                grdConfig.ForceCommitCurrentEditor();

                if (_viewModel?.SaveCommand?.CanExecute(null) == true)
                    _viewModel.SaveCommand.Execute(null);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets up the quantity box so that its decimals follow the company quantity setting, and
        /// attaches lstUnit to the unit box as its pick list.
        /// </summary>
        private void initializeControls()
        {
            txtQty.BoxType = 1;
            txtQty.MaxDecimal = CompSettings.QtyDecimal;

            txtUnit.BoxType = 4;
            txtUnit.ShowListAtStartup = true;
            txtUnit.UpdateListBox(lstUnit);
        }

        private void InitializeFieldTypeOptions()
        {
            // The list order (Fixed, Variable, Semi-Variable) is the order shown in the Field Type
            // drop-down.
            _fieldTypeOptions = new List<string>
            {
                FieldType2Text(3), // Fixed
                FieldType2Text(0), // Variable
                FieldType2Text(2), // Semi-Variable
            };
        }

        private void SetupBusyGrid()
        {
            // Configure BusyGrid
            grdConfig.FixedCols = 1;
            grdConfig.GridWidth = 650;
            grdConfig.GridHeight = 350;

            // Define columns to display in BusyGrid
            var columnDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef { Name = "Field", Width = 150, EditorType = "QuaraNex", BoxType=0, HasList=false },
                new GridColDef { Name = "Field Type", Width = 100, EditorType = "QuaraNex", HasList=true, BoxType=4, ShowListAtStartup=true, FixedListItems=_fieldTypeOptions },
                new GridColDef { Name = "Caption", Width = 150, EditorType = "QuaraNex", BoxType=0, HasList=false },
                new GridColDef { Name = "Width (Inch)", Width = 100, EditorType = "QuaraNex", BoxType=1, HasList=false }
            };

            // Build mapping of visible rows only
            _gridToVmIndex = new List<int>();
            // Only visible view-model rows get a grid row.
            for (int i = 0; i < _viewModel.GridRows.Count; i++)
            {
                if (_viewModel.GridRows[i].IsVisible)
                    _gridToVmIndex.Add(i);
            }

            // Add data rows, then load the columns
            grdConfig.AddRows(_gridToVmIndex.Count);
            // LoadColumns receives only the Field to Width definitions, and column 0 is set up by
            // hand below, so the grid columns 1 to 4 match the case numbers used in the edit
            // handlers.
            grdConfig.LoadColumns(columnDefs.GetRange(1, columnDefs.Count - 1)); // Skip "#" column

            // Set the index column header and width
            grdConfig.SetColumnHeader(0, "#");
            grdConfig.SetColumnWidth(0, 50);

            // Assign editors for text columns
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Field Name" },
                new QuaraNex { Hint = "Field Type" },
                new QuaraNex { Hint = "Caption" },
                new QuaraNex { Hint = "Width" }
            };
            // Four editors, one for each loaded column from Field to Width.
            grdConfig.AssignEditors(editors);

            // Subscribe to events
            grdConfig.MyGridTextChanged += GrdConfig_MyGridTextChanged;
            grdConfig.MyCanEditCol += GrdConfig_MyCanEditCol;
        }

        private void LoadGridFromViewModel()
        {
            // Populate rows with visible data only
            for (int i = 0; i < _gridToVmIndex.Count; i++)
            {
                var vmRow = _viewModel.GridRows[_gridToVmIndex[i]];
                // The "#" column shows the 1-based position among the visible rows, not the
                // view-model index.
                grdConfig.SetGridText(i, 0, (i + 1).ToString());         // "#" (index)
                grdConfig.SetGridText(i, 1, vmRow.Field);                // "Field" (name)
                grdConfig.SetGridText(i, 2, vmRow.FieldType);            // "Field Type"
                grdConfig.SetGridText(i, 3, vmRow.Caption);              // "Caption"
                // Width is shown with two decimals, for example 1.5 becomes "1.50".
                grdConfig.SetGridText(i, 4, vmRow.Width.ToString("F2")); // "Width (Inch)"
            }
        }

        /// <summary>
        /// Setting Cancel blocks the edit, and strError carries the message. A row outside the map
        /// falls back to its raw grid index.
        /// </summary>
        private void GrdConfig_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Map grid row to VM row
            int vmRow = e.RowNo >= 0 && e.RowNo < _gridToVmIndex.Count
                       ? _gridToVmIndex[e.RowNo]
                       : e.RowNo;

            if (e.ColNo == 1)
            {
                // Field column - always read-only
                e.Cancel = true;
                e.strError = "Field name cannot be changed";
            }
            else if (e.ColNo == 2 && vmRow == 0)
            {
                // Field type of the first row
                e.Cancel = true;
                // vmRow is a view-model index, so this locks the first view-model row, not simply
                // the first grid row.
                e.strError = "Field type for Item Name cannot be changed";
            }
            else if (e.ColNo == 4)
            {
                // Width column
                double currentTotal = 0;
                // Sums the widths of every view-model row except this one, hidden rows included.
                for (int i = 0; i < _viewModel.GridRows.Count; i++)
                {
                    if (i != vmRow)
                        currentTotal += _viewModel.GridRows[i].Width;
                }

                // Blocks editing when the other rows already add up to 15 or more. For example 10
                // + 5 = 15 blocks the edit, while 10 + 4.5 = 14.5 allows it. The new value is not
                // checked against the limit.
                if (currentTotal >= 15)
                {
                    e.Cancel = true;
                    e.strError = "Total width already mentioned in upper rows.";
                }
            }
        }

        private void GrdConfig_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int gridRow = e.p_Row;
            int col = e.p_Col;
            string value = e.p_Contents;

            // Rows outside the map, such as the header or a stale index, are ignored.
            if (gridRow < 0 || gridRow >= _gridToVmIndex.Count)
                return;

            int vmRow = _gridToVmIndex[gridRow];

            // Columns 0 and 1 are never written back, which matches the Field column being
            // read-only.
            switch (col)
            {
                case 2: // Field Type
                    _viewModel.GridRows[vmRow].FieldType = value;
                    break;
                case 3: // Caption
                    _viewModel.GridRows[vmRow].Caption = value;
                    break;
                case 4: // Width
                    // Text that does not parse, such as "abc", leaves the previous width
                    // unchanged.
                    if (double.TryParse(value, out double width))
                        _viewModel.GridRows[vmRow].Width = width;
                    break;
            }
        }

        #region "Helper Methods"

        /// <summary>
        /// Any other code, for example 1, also gives "Variable".
        /// </summary>
        private string FieldType2Text(int fieldType)
        {
            // 0: Variable
            // 2: Semi-Variable
            // 3: Fixed

            if (fieldType == 0)
            {
                return "Variable";
            }
            else if (fieldType == 2)
            {
                return "Semi-Variable";
            }
            else if (fieldType == 3)
            {
                return "Fixed";
            }
            else
            {
                return "Variable";
            }
        }
        #endregion

        #region "ListView Event Handlers"
        private void txtUnit_GotFocus(object sender, RoutedEventArgs e)
        {
            PopUnit.IsOpen = true;
        }
        private void txtUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the list open while the pointer is over it, so a click on an item is not lost
            // when the box loses focus first.
            if (!PopUnit.IsMouseOver)
            {
                PopUnit.IsOpen = false;
            }
        }
        private void txtMainUnit_GotFocus(object sender, RoutedEventArgs e)
        {
            PopMainUnit.IsOpen = true;
        }
        private void txtMainUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!PopMainUnit.IsMouseOver)
            {
                PopMainUnit.IsOpen = false;
            }
        }

        #endregion


        #region "Commons"

        /// <summary>
        /// Depth-first search that returns the first descendant of type T in visual-tree order, or
        /// null when there is none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;

                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }

            return null!;
        }

        #endregion

    }
}
