/*
 * Hosts a page where the user lists aliases for an item in a grid whose columns depend on the
 * chosen select option: the alias alone, the alias with MRP and SP, or the alias with quantity,
 * unit, sale price and purchase price. The view model holds the AliasItems list and the chosen
 * option. Whenever data is set or the option changes, updateColumnVisibility rebuilds the columns,
 * sizes the grid and copies AliasItems into it through loadDataToGrid. Edits flow back in two
 * ways: each cell change is written into its item as it happens, and on the view model's
 * BeforeSave event collectGridDataToViewModel rereads every row. Row inserts and deletes are
 * passed to the view model and the serial column renumbered, a changed Unit is checked by
 * vm.validUnit, and callers exchange data through SetData, GetData and IsConfirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmItemAddAlias : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every handler below reads the
        /// same AliasItems list and SelectOptions value.
        /// </summary>
        private FrmItemAddAliasViewModel vm;
        /// <summary>
        /// Set when the view model's data arrives before the page is loaded. Page_Loaded rebuilds
        /// the columns anyway, which covers that data, and then clears the flag.
        /// </summary>
        private bool _pendingDataLoad;
        /// <summary>
        /// The grid always gets exactly this many rows, and the loops that copy between grid and
        /// AliasItems stop at this count even if the list is longer.
        /// </summary>
        private const int MAX_ROW_INGRID = 100;
        private bool _unitTextModified;

        // Column widths
        private const int COL_SN_WIDTH = 50;
        /// <summary>
        /// These widths also drive the grid's total width. For example, the "Different MRP" layout
        /// sums to 50+220+140+120 = 530, and the grid is then set to 550.
        /// </summary>
        private const int COL_ALIAS_WIDTH = 220;
        private const int COL_MRP_WIDTH = 140;
        private const int COL_SP_WIDTH = 120;
        private const int COL_QTY_WIDTH = 100;
        private const int COL_UNIT_WIDTH = 110;
        private const int COL_SALE_PRICE_WIDTH = 110;
        private const int COL_PURC_PRICE_WIDTH = 110;

        /// <summary>
        /// The view model is created before initializeControls because that method binds the option
        /// list to vm.SelectOptionsList.
        /// </summary>
        public FrmItemAddAlias()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupSelectOptionsCard);
            ThemeManager.Attach(LstSelectOptions);

            vm = new FrmItemAddAliasViewModel();
            DataContext = vm;
            // AfterSetData and SelectOptionsChanged both lead to a column rebuild. BeforeSave
            // pulls the grid contents back into the items.
            vm.AfterSetData += vm_AfterSetData;
            vm.BeforeSave += vm_BeforeSave;
            vm.SelectOptionsChanged += vm_SelectOptionsChanged;

            initializeControls();

            Loaded += Page_Loaded;

            // Page-level key handling
            PreviewKeyDown += page_PreviewKeyDown;

            // Every grid event is wired here, but several handlers are empty. The ones with
            // effects are text changes, column entry done, column validation, row insert and
            // delete, and edit permission.
            GrdItemAlias.MyGridTextChanged += grdItemAlias_MyGridTextChanged;
            GrdItemAlias.MyColEntryDone += grdItemAlias_MyColEntryDone;
            GrdItemAlias.KeyPress += grdItemAlias_KeyPress;
            GrdItemAlias.KeyDown += grdItemAlias_KeyDown;
            GrdItemAlias.ValidateRow += grdItemAlias_ValidateRow;
            GrdItemAlias.ValidateCol += grdItemAlias_ValidateCol;
            GrdItemAlias.MyGotFocus += grdItemAlias_MyGotFocus;
            GrdItemAlias.MyLostFocus += grdItemAlias_MyLostFocus;
            GrdItemAlias.MyRowDeleted += grdItemAlias_MyRowDeleted;
            GrdItemAlias.MyRowChanged += grdItemAlias_MyRowChanged;
            GrdItemAlias.RowColChange += grdItemAlias_RowColChange;
            GrdItemAlias.MyCanDeleteRow += grdItemAlias_MyCanDeleteRow;
            GrdItemAlias.MyCanInsertRow += grdItemAlias_MyCanInsertRow;
            GrdItemAlias.MyCanEditCol += grdItemAlias_MyCanEditCol;
        }

        /// <summary>
        /// Runs as a preview event on the page, so F2 and Esc are caught here before the focused
        /// grid editor sees them. Keys pressed with any modifier pass through untouched.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = OK
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Commits the cell being typed into before OK runs, so the last keystrokes are in
                // the grid when BeforeSave rereads it.
                GrdItemAlias?.ForceCommitCurrentEditor();
                if (vm?.OkCommand?.CanExecute(null) == true) vm.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Esc = Quit
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.QuitCommand?.CanExecute(null) == true) vm.QuitCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The order matters: the 100 rows must exist before updateColumnVisibility loads columns
        /// and fills the cells.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            setupAliasGrid();
            updateColumnVisibility();
            _pendingDataLoad = false;

            // Automatically focus on grid so Enter can be pressed immediately
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GrdItemAlias.Focus();
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// SetData can be called before the page is shown. In that case the rebuild waits for
        /// Page_Loaded, because the grid rows are only created there.
        /// </summary>
        private void vm_AfterSetData(object sender, EventArgs e)
        {
            if (IsLoaded)
                updateColumnVisibility();
            else
                _pendingDataLoad = true;
        }

        /// <summary>
        /// The view model reloads its items for the new option first, so the rebuilt columns are
        /// filled with data that matches them.
        /// </summary>
        private void vm_SelectOptionsChanged(object sender, EventArgs e)
        {
            vm.ReloadFromSource();
            updateColumnVisibility();
        }

        private void vm_BeforeSave(object sender, EventArgs e)
        {
            collectGridDataToViewModel();
        }

        /// <summary>
        /// Rereads the grid rather than trusting the live sync in grdItemAlias_MyGridTextChanged,
        /// so a cell whose text never parsed still ends up as 0 here.
        /// </summary>
        private void collectGridDataToViewModel()
        {
            if (vm?.AliasItems == null) return;

            // Any option other than the two named ones, including the "None" fallback, copies only
            // the alias column.
            string selectOptions = vm?.SelectOptions ?? "None";

            // Like loadDataToGrid, this loop walks at most MAX_ROW_INGRID rows and never more rows
            // than AliasItems holds.
            int count = Math.Min(MAX_ROW_INGRID, vm.AliasItems.Count);
            for (int row = 0; row < count; row++)
            {
                var item = vm.AliasItems[row];

                // Alias (col 1)
                item.ItemAlias = GrdItemAlias.GetGridText(row, 1) ?? "";

                switch (selectOptions)
                {
                    case "Different MRP":
                        // Grid column 2 is the MRP column and column 3 is the SP column, matching
                        // the order in which updateColumnVisibility adds them.
                        item.MrpUnitName = ParseDouble(GrdItemAlias.GetGridText(row, 2));
                        item.SpUnitName = ParseDouble(GrdItemAlias.GetGridText(row, 3));
                        break;

                    case "Different Qty., Unit, Price":
                        item.Qty = ParseDouble(GrdItemAlias.GetGridText(row, 2));
                        item.Unit = GrdItemAlias.GetGridText(row, 3) ?? "";
                        item.SalePrice = ParseDouble(GrdItemAlias.GetGridText(row, 4));
                        item.PurcPrice = ParseDouble(GrdItemAlias.GetGridText(row, 5));
                        break;
                }
            }
        }

        /// <summary>
        /// Items.Clear must come before ItemsSource is set, because WPF does not allow ItemsSource
        /// to be set while the Items collection holds entries.
        /// </summary>
        private void initializeControls()
        {
            LstSelectOptions.Visibility = Visibility.Visible;
            LstSelectOptions.Items.Clear();
            TxtSelectOptions.BoxType = 4;
            TxtSelectOptions.MaxChar = 50;
            TxtSelectOptions.MaxElmt = 10;
            LstSelectOptions.ItemsSource = vm.SelectOptionsList;
            TxtSelectOptions.UpdateListBox(LstSelectOptions);
            TxtSelectOptions.ShowListAtStartup = true;
        }

        /// <summary>
        /// FixedCols = 1 keeps the serial-number column 0 fixed. The row count is set once here and
        /// does not change with the size of AliasItems.
        /// </summary>
        private void setupAliasGrid()
        {
            GrdItemAlias.FixedCols = 1;
            GrdItemAlias.GridHeight = 350;
            GrdItemAlias.AddRows(MAX_ROW_INGRID);
        }

        /// <summary>
        /// Rebuilds the whole column set for the current option, then refills the cells. The first
        /// two columns, serial number and alias, are always present.
        /// </summary>
        private void updateColumnVisibility()
        {
            string option = vm?.SelectOptions ?? "None";
            string mainUnit = vm?.MainUnitName ?? "";

            var cols = new List<GridColDef>();

            cols.Add(new GridColDef { Name = "#", Width = COL_SN_WIDTH });
            cols.Add(new GridColDef
            {
                Name = "Item Alias",
                Width = COL_ALIAS_WIDTH,
                EditorType = "QuaraNex",
                Hint = "Enter Alias",
                HasList = false,
                BoxType = 0,
                MaxChar = 40
            });

            // Column order here defines the grid column numbers used everywhere else. For
            // "Different MRP": 2 = MRP, 3 = SP. For "Different Qty., Unit, Price": 2 = Qty., 3 =
            // Unit, 4 = Sale Price, 5 = Purc Price.
            switch (option)
            {
                case "Different MRP":
                    cols.Add(new GridColDef
                    {
                        Name = !string.IsNullOrEmpty(mainUnit) ? $"MRP ({mainUnit})" : "MRP",
                        Width = COL_MRP_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = false,
                        BoxType = 1,
                        MaxChar = 16
                    });
                    cols.Add(new GridColDef
                    {
                        Name = !string.IsNullOrEmpty(mainUnit) ? $"SP ({mainUnit})" : "SP",
                        Width = COL_SP_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = false,
                        BoxType = 1,
                        MaxChar = 16
                    });
                    break;

                case "Different Qty., Unit, Price":
                    cols.Add(new GridColDef
                    {
                        Name = "Qty.",
                        Width = COL_QTY_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = false,
                        BoxType = 1,
                        MaxChar = 16
                    });
                    // Unlike the other columns, Unit offers a list of unit masters and opens it at
                    // startup. Its entries are validated separately in txtUnit_ValidateEntry.
                    cols.Add(new GridColDef
                    {
                        Name = "Unit",
                        Width = COL_UNIT_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = true,
                        BoxType = 5,
                        MaxChar = 10,
                        MasterType = MasterConstants.UNIT_MAST,
                        RecType = 7,
                        MaxElmt = 10,
                        ShowAllMasters = false,
                        ShowListAtStartup = true
                    });
                    cols.Add(new GridColDef
                    {
                        Name = "Sale Price",
                        Width = COL_SALE_PRICE_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = false,
                        BoxType = 1,
                        MaxChar = 16
                    });
                    cols.Add(new GridColDef
                    {
                        Name = "Purc Price",
                        Width = COL_PURC_PRICE_WIDTH,
                        EditorType = "QuaraNex",
                        Hint = "",
                        HasList = false,
                        BoxType = 1,
                        MaxChar = 16
                    });
                    break;
            }

            // The grid width is the sum of the column widths plus 20. For example, the
            // Qty/Unit/Price layout gives 50+220+100+110+110+110 = 700, so the width is 720, and
            // the alias-only layout gives 290.
            double totalWidth = 0;
            foreach (var c in cols) totalWidth += c.Width;
            GrdItemAlias.GridWidth = (int)(totalWidth + 20);

            // The "#" entry is left out of LoadColumns and set up directly as column 0, so only
            // the data columns receive editors.
            GrdItemAlias.LoadColumns(cols.GetRange(1, cols.Count - 1));
            GrdItemAlias.SetColumnHeader(0, "#");
            GrdItemAlias.SetColumnWidth(0, COL_SN_WIDTH);

            var editors = new List<QuaraNex>();
            // One editor per data column, in the same order as cols from index 1, so editor index
            // 0 is the alias editor.
            for (int c = 1; c < cols.Count; c++)
            {
                editors.Add(new QuaraNex { Hint = cols[c].Hint ?? "" });
            }
            GrdItemAlias.AssignEditors(editors);

            if (option == "Different Qty., Unit, Price")
            {
                // Since editors start at the alias column, editor index 2 is the third data
                // column, which in this layout is Unit.
                var unitEditor = GrdItemAlias.GetEditor(2);
                if (unitEditor != null)
                {
                    // Unsubscribe first so handlers don't stack when editors are reassigned
                    unitEditor.ValidateEntry -= txtUnit_ValidateEntry;
                    unitEditor.ValidateEntry += txtUnit_ValidateEntry;
                    unitEditor.MyGotFocus -= txtUnit_GotFocus;
                    unitEditor.MyGotFocus += txtUnit_GotFocus;
                }
            }

            loadDataToGrid();
        }

        /// <summary>
        /// Writes the serial number into column 0, then the alias, then the option-specific values.
        /// Zero values show as blank cells through FormatDouble.
        /// </summary>
        private void loadDataToGrid()
        {
            // With an empty list nothing is written, so cells from an earlier layout are not
            // cleared here.
            if (vm?.AliasItems == null || vm.AliasItems.Count == 0) return;

            string selectOptions = vm?.SelectOptions ?? "None";
            int count = Math.Min(MAX_ROW_INGRID, vm.AliasItems.Count);

            for (int row = 0; row < count; row++)
            {
                var item = vm.AliasItems[row];
                GrdItemAlias.SetGridText(row, 0, (row + 1).ToString());
                GrdItemAlias.SetGridText(row, 1, item.ItemAlias ?? "");

                switch (selectOptions)
                {
                    case "Different MRP":
                        GrdItemAlias.SetGridText(row, 2, FormatDouble(item.MrpUnitName));
                        GrdItemAlias.SetGridText(row, 3, FormatDouble(item.SpUnitName));
                        break;

                    case "Different Qty., Unit, Price":
                        GrdItemAlias.SetGridText(row, 2, FormatDouble(item.Qty));
                        GrdItemAlias.SetGridText(row, 3, item.Unit ?? "");
                        GrdItemAlias.SetGridText(row, 4, FormatDouble(item.SalePrice));
                        GrdItemAlias.SetGridText(row, 5, FormatDouble(item.PurcPrice));
                        break;
                }
            }
        }

        private void LstSelectOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the matching AliasItems entry in step with each edit. Rows beyond the list are
        /// ignored, and any exception during the update is swallowed.
        /// </summary>
        private void grdItemAlias_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string text = e.p_Contents;

            if (vm == null || row >= vm.AliasItems.Count) return;

            var item = vm.AliasItems[row];
            string selectOptions = vm?.SelectOptions ?? "None";

            try
            {
                if (col == 1)
                {
                    item.ItemAlias = text;
                    return;
                }

                // For numeric columns, text that does not parse leaves the item's previous value
                // in place. For example, typing "12a" into Qty. keeps the last valid quantity.
                switch (selectOptions)
                {
                    case "Different MRP":
                        if (col == 2 && double.TryParse(text, out double mrp))
                        {
                            item.MrpUnitName = mrp;
                            break;
                        }
                        if (col == 3 && double.TryParse(text, out double sp))
                        {
                            item.SpUnitName = sp;
                            break;
                        }
                        break;

                    case "Different Qty., Unit, Price":
                        if (col == 2 && double.TryParse(text, out double qty))
                        {
                            item.Qty = qty;
                            break;
                        }
                        if (col == 3)
                        {
                            item.Unit = text;
                            break;
                        }
                        if (col == 4 && double.TryParse(text, out double salePrice))
                        {
                            item.SalePrice = salePrice;
                            break;
                        }
                        if (col == 5 && double.TryParse(text, out double purcPrice))
                        {
                            item.PurcPrice = purcPrice;
                            break;
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only the Unit column in the Qty/Unit/Price layout is checked here. It rejects an empty
        /// unit when the row is the first row or the row above has a unit.
        /// </summary>
        private void grdItemAlias_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            int row = e.p_RowNo;
            int col = e.p_ColNo;

            string selectOption = vm?.SelectOptions ?? "None";
            if (selectOption != "Different Qty., Unit, Price" || col != 3) return;

            // While a cell is still being edited, its grid text can be empty, so the live editor's
            // text is used instead.
            string currentVal = GrdItemAlias.GetGridText(row, col)?.Trim();
            if (string.IsNullOrEmpty(currentVal) && GrdItemAlias.CurrentEditRow == row && GrdItemAlias.CurrentEditCol == col)
            {
                currentVal = GrdItemAlias.GetActiveEditorText()?.Trim();
            }

            if (!string.IsNullOrEmpty(currentVal)) return;

            bool isFirstRow = (row == 0);
            bool prevRowNotEmpty = !isFirstRow && !string.IsNullOrEmpty(GrdItemAlias.GetGridText(row - 1, col)?.Trim());

            // Example: an empty unit in row 0 is cancelled. An empty unit in row 3 is cancelled if
            // row 2 holds "Kg", but allowed if row 2 is also empty, so trailing blank rows pass.
            if (isFirstRow || prevRowNotEmpty)
            {
                e.Cancel = true;
                e.ErrorMessage = "";
            }
        }

        /// <summary>
        /// Moves focus to OK only when the entry finishes at or past the last item's row and the
        /// last data column of the current layout.
        /// </summary>
        private void grdItemAlias_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            int itemCount = vm?.AliasItems?.Count ?? 13;
            int lastRow = itemCount - 1;
            int lastEditableCol = getLastEditableColumn();

            // At last row + last column, move to OK button to confirm
            if (row >= lastRow && col >= lastEditableCol)
            {
                // Queued on the dispatcher so the focus change runs after the grid's handling of
                // this entry returns.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BtnOk.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Returns the grid column number of the last data column added by updateColumnVisibility
        /// for each option.
        /// </summary>
        private int getLastEditableColumn()
        {
            string selectOption = vm?.SelectOptions ?? "None";
            switch (selectOption)
            {
                case "Different MRP":
                    return 3;
                case "Different Qty., Unit, Price":
                    return 5;
                default:
                    return 1;
            }
        }

        private void grdItemAlias_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void grdItemAlias_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void grdItemAlias_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        /// <summary>
        /// Validates only when the text differs from what the editor held when it got focus, so
        /// leaving an unchanged unit never raises the message.
        /// </summary>
        private void txtUnit_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            var txt = sender as QuaraNex;
            if (txt == null) return;

            bool unitModified = CommonFunctions.CompareStr(_unitTextOnEnter, txt.Text, false) != 0;

            // Reset for next row entry
            _unitTextModified = false;

            if (!unitModified) return;

            // A blank unit fails without asking the view model. A non-blank one must pass
            // vm.validUnit, otherwise the entry is rejected and a message is shown.
            bool isValid = !CommonFunctions.BlankStr(txt.Text);
            if (isValid)
                isValid = vm.validUnit(txt.Text);

            if (!isValid)
            {
                e.IsValid = false;
                PopupService.Instance.FieldInvalidMsg("Invalid Unit.", "Invalid Data !!");
            }
        }

        /// <summary>
        /// Filled by txtUnit_GotFocus and compared in txtUnit_ValidateEntry to decide whether the
        /// unit was edited.
        /// </summary>
        private string _unitTextOnEnter = "";

        private void txtUnit_GotFocus(object sender, EventArgs e)
        {
            var txt = sender as QuaraNex;
            if (txt != null)
            {
                _unitTextOnEnter = txt.Text ?? "";
                _unitTextModified = false;
            }
        }

        private void grdItemAlias_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void grdItemAlias_MyLostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After the view model drops the item, column 0 is renumbered 1..n for the items that
        /// remain.
        /// </summary>
        private void grdItemAlias_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            vm.DeleteRow(e.RowNo);

            for (int i = 0; i < vm.AliasItems.Count; i++)
            {
                GrdItemAlias.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        private void grdItemAlias_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void grdItemAlias_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void grdItemAlias_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
            e.Cancel = false;
        }

        /// <summary>
        /// The view model inserts the item first, then the serial numbers are rewritten so they
        /// stay sequential. The insert itself is never refused.
        /// </summary>
        private void grdItemAlias_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
            vm.InsertRow(e.RowNo);

            for (int i = 0; i < vm.AliasItems.Count; i++)
            {
                GrdItemAlias.SetGridText(i, 0, (i + 1).ToString());
            }

            e.Cancel = false;
        }

        /// <summary>
        /// Column 0 holds the generated serial number, so it is the one column the user cannot
        /// edit.
        /// </summary>
        private void grdItemAlias_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (e.ColNo == 0)
            {
                e.Cancel = true;
                return;
            }

            e.Cancel = false;
        }

        /// <summary>
        /// Zero is shown as an empty cell, which ParseDouble turns back into 0, so blank and zero
        /// round-trip the same way.
        /// </summary>
        private string FormatDouble(double value)
        {
            return value == 0 ? "" : value.ToString();
        }

        /// <summary>
        /// Blank or unparsable text yields 0 rather than an error, so a bad entry is saved as 0 by
        /// collectGridDataToViewModel.
        /// </summary>
        private double ParseDouble(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            if (double.TryParse(text, out double result))
                return result;
            return 0;
        }

        /// <summary>
        /// Goes through the view model, whose AfterSetData event then triggers the grid refresh, or
        /// defers it until the page is loaded.
        /// </summary>
        public void SetData(ItemAddAliasInput inputData)
        {
            vm.SetData(inputData);
        }

        public ItemAddAliasInput GetData()
        {
            return vm.GetData();
        }

        public bool IsConfirmed => vm.IsConfirmed;
    }
}
