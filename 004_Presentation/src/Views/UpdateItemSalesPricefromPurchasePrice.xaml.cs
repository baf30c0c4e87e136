/*
 * Shows a grid of items with their MRP, list and effective purchase prices and lets the user set
 * the sales prices derived from them. The constructor makes a view model the DataContext, binds
 * the option lists for basis, mode and round-off and the group browse field, builds a ten-column
 * grid with one editor per column, and routes grid, focus and key events to view-model handlers.
 * The grid is not data-bound: when the view model raises GridRefreshRequested, loadGrdData copies
 * every row into cell text, formatted with the company decimal setting. The blank-header suffix
 * cell of a row is painted with the theme's danger brush while that row's new sale price is
 * non-zero, rechecked on load, on row generation and after price edits.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class UpdateItemSalesPricefromPurchasePrice : Page
    {
        /// <summary>
        /// Supplies the option lists, the row data and every edit rule; the page only mirrors its
        /// rows into the grid and forwards events.
        /// </summary>
        private readonly UpdateItemSalesPriceFromPurchasePriceViewModel _viewModel;

        // Column numbers (1-based)
        private const int COL_ITEM_NAME = 1;
        private const int COL_ITEM_GROUP = 2;
        private const int COL_MRP = 3;
        private const int COL_UNIT = 4;
        private const int COL_LIST_PRICE = 5;
        private const int COL_PURC_PRICE = 6;
        private const int COL_VALUE = 7;
        /// <summary>
        /// Untitled column beside "Increase By" that shows each row's ValueSuffix text and carries
        /// the danger colour.
        /// </summary>
        private const int COL_VALUE_SUFFIX = 8;
        private const int COL_NEW_SALE_PRICE = 9;
        private const int COL_CUR_SALE_PRICE = 10;

        public UpdateItemSalesPricefromPurchasePrice()
        {
            // Named controls such as GridItem and the Txt/Lst fields exist only after
            // InitializeComponent, so every setup step must follow it.
            InitializeComponent();

            _viewModel = new UpdateItemSalesPriceFromPurchasePriceViewModel();
            DataContext = _viewModel;

            ThemeManager.Attach(this);
            initializeControls();
            initializeGrid();

            // The page never fills the grid itself; rows reach the grid only when the view model
            // raises this event.
            _viewModel.GridRefreshRequested += loadGrdData;
            // PreviewKeyDown tunnels from the page down, so Escape and F2 are seen here before the
            // focused child control handles them.
            PreviewKeyDown += page_PreviewKeyDown;
        }

        // ── Initialisation ─────────────────────────────────────────────

        private void initializeControls()
        {
            // PP Basis
            LstPPBasis.ItemsSource = _viewModel.ppBasisOptions;
            TxtPPBasis.MaxElmt = _viewModel.ppBasisOptions.Count;
            // Links the text box to its list box and popup; the same four steps repeat for the
            // SP-from-PP and round-off pickers below.
            TxtPPBasis.UpdateListBox(LstPPBasis, PopupPPBasis);
            TxtPPBasis.ShowListAtStartup = true;

            // SP From PP Mode
            LstSPFromPPMode.ItemsSource = _viewModel.spFromPPModeOptions;
            TxtSPFromPPMode.MaxElmt = _viewModel.spFromPPModeOptions.Count;
            TxtSPFromPPMode.UpdateListBox(LstSPFromPPMode, PopupSPFromPPMode);
            TxtSPFromPPMode.ShowListAtStartup = true;

            // Round Off Mode
            LstRoundOffMode.ItemsSource = _viewModel.roundOffOptions;
            TxtRoundOffMode.MaxElmt = _viewModel.roundOffOptions.Count;
            TxtRoundOffMode.UpdateListBox(LstRoundOffMode, PopupRoundOffMode);
            TxtRoundOffMode.ShowListAtStartup = true;

            // Increase By value field
            TxtValue.BoxType = QuaraNex.BoxTypes.PositiveNumber;
            // Same 16-character, company-decimal limits as the numeric grid editors, so typed
            // values and grid values agree in precision.
            TxtValue.MaxChar = 16;
            TxtValue.MaxDecimal = CompSettings.CurDecimal;

            // Round Off Nearest Val
            TxtRoundOffNearestVal.BoxType = QuaraNex.BoxTypes.PositiveNumber;
            // No decimals and at most three characters, so the nearest-value field accepts whole
            // numbers from 0 to 999.
            TxtRoundOffNearestVal.MaxDecimal = 0;
            TxtRoundOffNearestVal.MaxChar = 3;
            TxtRoundOffNearestVal.LostFocus += (s, e) => _viewModel.txtRoundOffNearestVal_LostFocus();

            // Item Group
            CBrHelp1 grpBrowse = new() { MaxElmt = 5, ShowAllMasters = false, RecType = BusyCockpit.RecordTypes.ItemGroup };
            TxtGrpName.BoxType = QuaraNex.BoxTypes.Browse;
            TxtGrpName.MaxChar = 40;
            TxtGrpName.RecType = BusyCockpit.RecordTypes.ItemGroup;
            TxtGrpName.MasterType = BusyCockpit.Masters.ItemGroup;
            TxtGrpName.UpdateBrowse(grpBrowse, false);
            TxtGrpName.UpdateListBox(LstGrpName, PopupGrpName);
            TxtGrpName.ShowListAtStartup = true;
        }

        private void initializeGrid()
        {
            // The order of these ten definitions fixes the column numbers used by the COL_
            // constants, so adding or moving a column means updating both.
            List<GridColDef> columns = new()
            {
                new GridColDef{ Name = "Item Name",               Width = 220,   Alignment = TextAlignment.Left                                                                                                                           },
                new GridColDef{ Name = "Item Group",              Width = 150,   Alignment = TextAlignment.Left                                                                                                                           },
                new GridColDef{Name = "Item MRP",                 Width = 100, Alignment = TextAlignment.Right, BoxType = QuaraNex.BoxTypes.PositiveNumber, MaxChar = 16, MaxDecimal = CompSettings.CurDecimal },
                new GridColDef{ Name = "Item Unit",               Width = 80, Alignment = TextAlignment.Left                                                         },
                new GridColDef{ Name = "Purchase List Price",     Width = 130, Alignment = TextAlignment.Right                                                                         },
                new GridColDef{ Name = "Effective Purc. Price",   Width = 130, Alignment = TextAlignment.Right, BoxType = QuaraNex.BoxTypes.PositiveNumber, MaxChar = 16, MaxDecimal = CompSettings.CurDecimal  },
                new GridColDef{
                    Name      = "Increase By",  Width = 90, Alignment = TextAlignment.Center, EditorType = "QuaraNex",
                    Hint = "Value", HasList = false, BoxType = QuaraNex.BoxTypes.PositiveNumber, MaxChar = 16, MaxDecimal = CompSettings.CurDecimal
                },
                new GridColDef{ Name = "",                        Width = 70,  Alignment = TextAlignment.Right },
                new GridColDef{
                    Name = "Sales Price to be Updated", Width = 120, Alignment = TextAlignment.Right, EditorType = "QuaraNex",
                    Hint = "Sale Price", HasList = false, BoxType = QuaraNex.BoxTypes.PositiveNumber, MaxChar = 16, MaxDecimal = CompSettings.CurDecimal
                },
                new GridColDef{  Name = "Current Sales Price", Width = 130, Alignment = TextAlignment.Right },
            };

            // Columns must be loaded before editors are assigned, since the editor list below is
            // matched to them by position.
            GridItem.LoadColumns(columns);
            GridItem.FillColumns();

            // Assign editors
            List<QuaraNex> editors = new();
            for (int col = 0; col < columns.Count; col++)
            {
                // Shifts the 0-based loop index to the 1-based numbering of the COL_ constants;
                // e.g. col 6 is COL_VALUE (7).
                int colNo = col + 1;
                QuaraNex editor = new()
                {
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(2)
                };

                // MRP and purchase price get numeric editors too, although MyCanEditCol refuses
                // edits to them, so only their input format is set here.
                if (colNo == COL_MRP)
                {
                    editor.BoxType = QuaraNex.BoxTypes.PositiveNumber;
                    editor.MaxChar = 16;
                    editor.MaxDecimal = CompSettings.CurDecimal;
                }
                else if (colNo == COL_PURC_PRICE ||
                         colNo == COL_VALUE ||
                         colNo == COL_NEW_SALE_PRICE)
                {
                    editor.BoxType = QuaraNex.BoxTypes.PositiveNumber;
                    editor.MaxChar = 16;
                    editor.MaxDecimal = CompSettings.CurDecimal;
                    if (colNo == COL_VALUE) editor.Hint = "Value";
                    else if (colNo == COL_NEW_SALE_PRICE) editor.Hint = "Sale Price";
                }
                else
                {
                    // Every remaining column, such as name, group, unit and current sale price,
                    // uses a plain text editor.
                    editor.BoxType = QuaraNex.BoxTypes.Simple;
                }

                editors.Add(editor);
            }
            GridItem.AssignEditors(editors);

            // Wire grid events
            GridItem.MyCanEditCol += gridItem_MyCanEditCol;
            GridItem.MyGridTextChanged += gridItem_MyGridTextChanged;
            GridItem.MyColEntryDone += (s, e) =>
                _viewModel.grdItem_MyColEntryDone(e.p_Row, e.p_Col);
            GridItem.ValidateRow += (s, e) =>
            {
                // This handler passes the row number plus one, while the other handlers forward
                // grid rows unchanged; a false result sets Cancel on the row validation.
                if (!_viewModel.grdItem_ValidateRow(e.p_RowNo + 1))
                    e.Cancel = true;
            };
            GridItem.RowColChange += (s, e) =>
                _viewModel.grdItem_RowColChange(e.NewRow);
            // Entering the grid counts as a row change to the row being edited, so the view model
            // tracks the current row on focus too.
            GridItem.MyGotFocus += (s, e) =>
                _viewModel.grdItem_RowColChange(GridItem.CurrentEditRow);
            GridItem.MyLostFocus += (s, e) =>
                _viewModel.grdItem_MyLostFocus();
            GridItem.MyRowDeleted += (s, e) =>
                _viewModel.grdItem_MyRowDeleted(e.RowNo);

            // Sort from header click
            GridItem.AddHandler(
                System.Windows.UIElement.PreviewMouseLeftButtonDownEvent,
                new System.Windows.Input.MouseButtonEventHandler(gridItem_HeaderClick),
                handledEventsToo: true);

            //  Apply suffix colors after each row is generated
            GridItem.dg.LoadingRow += dg_LoadingRow;
        }

        // ── Grid data load ─────────────────────────────────────────────

        private void loadGrdData()
        {
            int rowcnt = _viewModel.rows.Count;
            // Rows are added first; cells are then set by 0-based row index and 1-based column
            // number.
            GridItem.AddRows(rowcnt);

            for (int i = 0; i < rowcnt; i++)
            {
                UpdateItemSalesPriceFromPurchasePriceViewModel.SPFromPPRow row = _viewModel.rows[i];
                GridItem.SetGridText(i, COL_ITEM_NAME,
                    row.ItemName ?? "");
                GridItem.SetGridText(i, COL_ITEM_GROUP,
                    row.ItemGroup ?? "");
                // Amounts are formatted to width 15 with the company decimal count; text fields
                // turn null into an empty string.
                GridItem.SetGridText(i, COL_MRP,
                    CommonFnc.FormatNum(row.MRP, 15, CompSettings.CurDecimal, true, false));
                GridItem.SetGridText(i, COL_UNIT,
                    row.UnitName ?? "");
                GridItem.SetGridText(i, COL_LIST_PRICE,
                    CommonFnc.FormatNum(row.ListPrice, 15, CompSettings.CurDecimal, true, false));
                GridItem.SetGridText(i, COL_PURC_PRICE,
                    CommonFnc.FormatNum(row.PurchasePrice, 15, CompSettings.CurDecimal, true, false));
                GridItem.SetGridText(i, COL_VALUE,
                    CommonFnc.FormatNum(row.Value, 15, CompSettings.CurDecimal, true, false));
                GridItem.SetGridText(i, COL_VALUE_SUFFIX,
                    row.ValueSuffix ?? "");
                GridItem.SetGridText(i, COL_NEW_SALE_PRICE,
                    CommonFnc.FormatNum(row.NewSalePrice, 15, CompSettings.CurDecimal, true, false));
                GridItem.SetGridText(i, COL_CUR_SALE_PRICE,
                    CommonFnc.FormatNum(row.CurrentSalePrice, 15, CompSettings.CurDecimal, true, false));
            }

            // Apply suffix colours after all rows are set
            refreshSuffixColors();
        }

        // ── Suffix colour ──────────────────────────────────────────────

        private void refreshSuffixColors()
        {
            DataGrid dg = GridItem.dg;
            if (dg == null) return;

            // ContainerFromIndex yields null for rows not yet generated; those are coloured later
            // through dg_LoadingRow.
            for (int i = 0; i < _viewModel.rows.Count; i++)
            {
                DataGridRow row = dg.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                if (row != null)
                    applySuffixColor(row, i);
            }
        }

        private void applySuffixColor(DataGridRow row, int rowIndex)
        {
            // Guards against a row index outside the current data, e.g. when a generated row
            // outlives a reload with fewer rows.
            if (rowIndex < 0 || rowIndex >= _viewModel.rows.Count) return;
            DataGridCell cell = findCell(row, COL_VALUE_SUFFIX);
            if (cell == null) return;

            UpdateItemSalesPriceFromPurchasePriceViewModel.SPFromPPRow rowData = _viewModel.rows[rowIndex];

            // if the new sale price is non-zero, show the suffix color
            if (CommonFnc.IfNotZero(rowData.NewSalePrice))
                cell.Foreground = TryFindResource("ThmDanger") as Brush;
            else
                cell.ClearValue(Control.ForegroundProperty);   // back to default
        }

        private void dg_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            DataGridRow row = e.Row;
            // The index is read once, when the row is generated, and used for both coloring
            // attempts below.
            int index = row.GetIndex();

            // Declared before assignment so the lambda can refer to itself and remove its own
            // subscription.
            RoutedEventHandler onLoaded = null!;
            onLoaded = (s, args) =>
            {
                row.Loaded -= onLoaded;      // one-shot: unsubscribe after first fire
                applySuffixColor(row, index);
            };
            row.Loaded += onLoaded;
            applySuffixColor(row, index);   // also try synchronously in case it's already loaded
        }

        private static DataGridCell findCell(DataGridRow row, int columnIndex)
        {
            // The cells live inside the row's DataGridCellsPresenter, found by searching the row's
            // visual tree; before the template is applied there is none and null is returned.
            System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = findVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
            if (presenter == null) return null;
            // The cell is taken by index from the presenter's own generated containers.
            return presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type T, checking each child
        /// before its subtree; a null parent or no match gives null.
        /// </summary>
        private static T findVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                T result = findVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        // ── Grid event handlers ────────────────────────────────────────

        private void gridItem_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // MasterPolicy.canModify returns a function that is invoked at once, so the
            // item-modify permission is rechecked on every edit attempt.
            bool canModify = MasterPolicy.canModify(BusyCockpit.Masters.Item)();

            // All columns are read-only except:
            //   COL_VALUE (7)      – only when modification allowed
            //   COL_NEW_SALE_PRICE (9) – only when modification allowed
            switch (e.ColNo)
            {
                // Setting strError is what refuses the edit; columns left without an error stay
                // editable.
                case COL_ITEM_NAME: e.strError = "Item Name cannot be changed."; break;
                case COL_ITEM_GROUP: e.strError = "Item Group cannot be changed."; break;
                case COL_MRP: e.strError = "MRP cannot be changed."; break;
                case COL_UNIT: e.strError = "Item Unit cannot be changed."; break;
                case COL_LIST_PRICE: e.strError = "Price cannot be changed."; break;
                case COL_PURC_PRICE: e.strError = "Effective Purchase Price cannot be changed."; break;
                // "Increase By" and the new sale price are the only columns editable, and only
                // with permission.
                case COL_VALUE: if (!canModify) e.strError = "'Increase By' cannot be changed."; break;
                case COL_VALUE_SUFFIX: e.strError = "'Increase By' Mode cannot be changed."; break;
                case COL_NEW_SALE_PRICE: if (!canModify) e.strError = "'Sales Price to be Updated' Mode cannot be changed."; break;
                case COL_CUR_SALE_PRICE: e.strError = "Current Sales Price cannot be changed."; break;
            }
        }

        private void gridItem_HeaderClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            // Climbs from the clicked element to its column header; a click on a body cell reaches
            // the root, leaves null and returns without sorting.
            while (source != null && !(source is System.Windows.Controls.Primitives.DataGridColumnHeader))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            System.Windows.Controls.Primitives.DataGridColumnHeader header =
                source as System.Windows.Controls.Primitives.DataGridColumnHeader;
            if (header?.Column == null) return;
            // DisplayIndex is the column's current 0-based visual position and is what the view
            // model receives for sorting.
            _viewModel.grdItem_click(header.Column.DisplayIndex);
        }

        private void gridItem_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // The edit is forwarded before the colour refresh so the row data already holds the
            // new sale price when it is tested.
            _viewModel.grdItem_MyGridTextChanged(e.p_Row, e.p_Col, e.p_Contents);

            // Refresh suffix colour after a new sale price edit
            if (e.p_Col == COL_NEW_SALE_PRICE)
            {
                // The grid row number is used directly as the 0-based container index; an
                // ungenerated row is skipped until it loads.
                DataGridRow row = GridItem.dg.ItemContainerGenerator.ContainerFromIndex(e.p_Row) as DataGridRow;
                if (row != null) applySuffixColor(row, e.p_Row);
            }
        }

        // ── Public contract ──

        public void setData(List<ItemDetail> p_ItemCol, InvoiceDTO p_VchData)
        {
            // Hands the item list and invoice data to the view model, which prepares the rows it
            // later asks this page to show.
            _viewModel.setData(p_ItemCol, p_VchData);
        }

        public List<ItemDetail> getData()
        {
            // Returns the item list as the view model holds it after editing.
            return _viewModel.getData();
        }

        /// <summary>
        /// Read by the host to learn whether the entry was completed, as reported by the view
        /// model.
        /// </summary>
        public bool entryDone => _viewModel.EntryDone;

        public UpdateItemSalesPriceFromPurchasePriceViewModel viewModel => _viewModel;

        // ── Keyboard ───────────────────────────────────────────────────

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any held modifier key, like Ctrl or Shift, makes the page ignore the key, so only
            // bare Escape and F2 are handled.
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            if (e.Key == Key.Escape)
            {
                _viewModel.form_KeyPress();
                // Marked handled so the focused control does not also act on Escape.
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                _viewModel.form_KeyDown_F2();
                // Marked handled so F2 does not reach the focused control after the view model has
                // acted on it.
                e.Handled = true;
            }
        }
    }
}
