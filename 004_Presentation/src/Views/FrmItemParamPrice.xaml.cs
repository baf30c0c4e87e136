/*
 * A WPF page for entering prices per item parameter combination and for pairing those price fields
 * with spreadsheet columns. The constructor makes a view model the DataContext and then configures
 * the input boxes, an item-name browse list, a 14-column price grid and a small mapping grid. Each
 * cell edit in the price grid is passed to the view model's UpdateGridData. Three text boxes each
 * pair with a popup list: focus opens it, a selection copies the text and closes it, and losing
 * focus closes it unless focus moved into the list. The move buttons add or blank rows in the
 * mapping grid, sharing the selected row through _currentPickedFieldsRow.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmItemParamPrice : Page
    {
        /// <summary>
        /// Typed reference to the same object assigned as DataContext, so handlers can call the
        /// view model without casting each time.
        /// </summary>
        private FrmItemParamPriceViewModel vm;
        /// <summary>
        /// Row count of the mapping grid, the bound of the scans in BtnMoveRight_Click, and the
        /// MaxElmt value given to the item browse helper.
        /// </summary>
        private const int PICKED_FIELDS_ROW_COUNT = 10;
        /// <summary>
        /// Mapping-grid row last reported by its RowColChange event; -1 means no row is selected,
        /// both at startup and right after a removal.
        /// </summary>
        private int _currentPickedFieldsRow = -1;

        public FrmItemParamPrice()
        {
            // InitializeComponent must create the XAML controls before initializeControls touches
            // them, and vm is read back from DataContext so both refer to one view model instance.
            InitializeComponent();
            this.DataContext = new FrmItemParamPriceViewModel();
            vm = (FrmItemParamPriceViewModel)DataContext;
            initializeControls();
        }

        /// <summary>
        /// Sets box types and length limits, builds both grids, and subscribes the price-grid
        /// events last, so handlers attach only after columns, rows and editors exist.
        /// </summary>
        private void initializeControls()
        {
            // Initialize input fields
            TxtItemName.BoxType = (int)Controls.QuaraNex.Types.Alphanum;
            TxtItemName.MaxChar = 40;
            TxtItemName.MasterType = MasterConstants.ITEM_MAST;
            TxtWefDate.BoxType = (int)Controls.QuaraNex.Types.Date;
            TxtWefDate.MaxChar = 10;
            TxtDate.BoxType = (int)Controls.QuaraNex.Types.Date;
            TxtDate.MaxChar = 10;
            TxtExcelFilePath.BoxType = (int)Controls.QuaraNex.Types.Text;
            TxtExcelFilePath.MaxChar = 255;
            // Sheet number is limited to 3 digits and the row bounds to 6 digits, so no row above
            // 999999 can be typed.
            TxtSheetNo.BoxType = (int)Controls.QuaraNex.Types.Numeric;
            TxtSheetNo.MaxChar = 3;
            TxtStartingRow.BoxType = (int)Controls.QuaraNex.Types.Numeric;
            TxtStartingRow.MaxChar = 6;
            TxtEndRow.BoxType = (int)Controls.QuaraNex.Types.Numeric;
            TxtEndRow.MaxChar = 6;
            
            // Initialize autocomplete functionality
            LstItemName.Visibility = Visibility.Visible;
            LstItemName.Items.Clear();
            var objBrwStockItem = new CBrHelp1();
            // The browse helper is configured and handed to TxtItemName through UpdateBrowse
            // before the list box is attached with UpdateListBox.
            objBrwStockItem.MaxElmt = PICKED_FIELDS_ROW_COUNT;
            objBrwStockItem.RecType = 3;
            objBrwStockItem.ShowAllMasters = false;
            TxtItemName.UpdateBrowse(objBrwStockItem, false);
            TxtItemName.UpdateListBox(LstItemName);
            TxtItemName.ShowListAtStartup = true;
            objBrwStockItem = null;

            // Setup param price grid
            setupParamPriceGrid();
            
            // Setup field mapping controls
            setupFieldMappingControls();
            // The field lists are filled before the mapping grid is built; that grid's own events
            // are wired inside setupPickedFieldsGrid.
            setupPickedFieldsGrid();

            // Wire up grid events
            GrdParamPrice.MyGridTextChanged += GrdParamPrice_MyGridTextChanged;
            GrdParamPrice.MyColEntryDone += GrdParamPrice_MyColEntryDone;
            GrdParamPrice.KeyPress += GrdParamPrice_KeyPress;
            GrdParamPrice.KeyDown += GrdParamPrice_KeyDown;
            GrdParamPrice.ValidateRow += GrdParamPrice_ValidateRow;
            GrdParamPrice.ValidateCol += GrdParamPrice_ValidateCol;
            GrdParamPrice.MyGotFocus += GrdParamPrice_MyGotFocus;
            GrdParamPrice.MyLostFocus += GrdParamPrice_MyLostFocus;
            GrdParamPrice.MyRowDeleted += GrdParamPrice_MyRowDeleted;
            GrdParamPrice.MyRowChanged += GrdParamPrice_MyRowChanged;
            GrdParamPrice.RowColChange += GrdParamPrice_RowColChange;
            GrdParamPrice.MyCanDeleteRow += GrdParamPrice_MyCanDeleteRow;
            GrdParamPrice.MyCanInsertRow += GrdParamPrice_MyCanInsertRow;
            GrdParamPrice.MyCanEditCol += GrdParamPrice_MyCanEditCol;
        }

        private void setupParamPriceGrid()
        {
            // Column 0 is the one fixed column and carries row serial numbers rather than data.
            GrdParamPrice.FixedCols = 1;
            GrdParamPrice.GridWidth = 1300;
            GrdParamPrice.GridHeight = 250;

            // Create column definitions
            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 40 },
                // Parameter columns (text)
                new GridColDef { Name = "Parameter 1", Width = 90, EditorType = "QuaraNex", Hint = "Param 1", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                new GridColDef { Name = "Parameter 2", Width = 90, EditorType = "QuaraNex", Hint = "Param 2", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                new GridColDef { Name = "Parameter 3", Width = 90, EditorType = "QuaraNex", Hint = "Param 3", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                new GridColDef { Name = "Parameter 4", Width = 90, EditorType = "QuaraNex", Hint = "Param 4", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                new GridColDef { Name = "Parameter 5", Width = 90, EditorType = "QuaraNex", Hint = "Param 5", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                // Price columns (numeric)
                new GridColDef { Name = "Purc. Price (Main Unit)", Width = 85, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "Sale Price (Main Unit)", Width = 85, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "Purc.Price (Alt Unit)", Width = 80, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "Sale Price (Alt Unit)", Width = 80, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "MRP", Width = 70, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                // Discount columns
                new GridColDef { Name = "Purc.Disc.", Width = 75, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "Sale Disc.", Width = 75, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                // Markup columns
                new GridColDef { Name = "Purc. Markup", Width = 70, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
                new GridColDef { Name = "Sale Markup", Width = 70, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Numeric },
            };

            // Eight rows are created before columns are loaded; the serial-number loop below uses
            // the same count of 8.
            GrdParamPrice.AddRows(8);

            // Load columns into grid
            GrdParamPrice.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            // The fixed column is not among the loaded definitions, so its header and width are
            // set here directly.
            GrdParamPrice.SetColumnHeader(0, "#");
            GrdParamPrice.SetColumnWidth(0, 40);

            // Initialize serial numbers
            for (int r = 0; r < 8; r++)
            {
                // Row r shows r + 1, so row 0 reads "1" and row 7 reads "8".
                GrdParamPrice.SetGridText(r, 0, (r + 1).ToString());
            }

            // Assign editors to columns
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Param 1" },
                new QuaraNex { Hint = "Param 2" },
                new QuaraNex { Hint = "Param 3" },
                new QuaraNex { Hint = "Param 4" },
                new QuaraNex { Hint = "Param 5" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" }
            };
            GrdParamPrice.AssignEditors(editors);
        }

        #region Item Name Management
        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening the popup on focus shows the item list at once, in line with
            // ShowListAtStartup set during initialization.
            PopupItemName.IsOpen = true;
        }

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The close is deferred at Background priority so WPF finishes moving focus first. If
            // the user clicked into the list, keyboard focus is then inside it and the popup stays
            // open until the selection registers; closing at once would hide the list before the
            // click landed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemName.IsKeyboardFocusWithin)
                {
                    PopupItemName.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstItemName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection becomes empty; this check skips that
            // case rather than writing an empty value.
            if (LstItemName.SelectedItem != null)
            {
                TxtItemName.Text = LstItemName.SelectedItem.ToString();
                PopupItemName.IsOpen = false;
            }
        }
        #endregion

        #region Param Price Grid Event Handlers
        private void GrdParamPrice_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Row and column arrive as grid indexes: column 0 is the serial column, 1 to 5 are
            // parameters, and 6 to 14 are prices, discounts and markups.
            int r = e.p_Row;
            int c = e.p_Col;
            string txt = e.p_Contents;

            // Call view model to handle data updates
            if (vm == null)
            {
                return;
            }

            vm.UpdateGridData(r, c, txt);
        }

        private void GrdParamPrice_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdParamPrice_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdParamPrice_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdParamPrice_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void GrdParamPrice_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void GrdParamPrice_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void GrdParamPrice_MyLostFocus(object sender, EventArgs e)
        {
        }

        private void GrdParamPrice_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
        }

        private void GrdParamPrice_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdParamPrice_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void GrdParamPrice_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }

        private void GrdParamPrice_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }

        private void GrdParamPrice_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
        }
        #endregion
        #region Field Mapping Controls
        private void setupFieldMappingControls()
        {
            // Initialize Fields in Busy controls
            TxtFieldsInBusy.BoxType = (int)Controls.QuaraNex.Types.Text;
            // The field box allows 50 characters; the Excel column box allows 10, more than the
            // single letters offered in its list.
            TxtFieldsInBusy.MaxChar = 50;
            TxtExcelField.BoxType = (int)Controls.QuaraNex.Types.Text;
            TxtExcelField.MaxChar = 10;
            
            // Initialize Fields in Busy autocomplete
            LstFieldsInBusy.Visibility = Visibility.Visible;
            LstFieldsInBusy.Items.Clear();
            // Add predefined field options
            LstFieldsInBusy.Items.Add("Parameter 1");
            LstFieldsInBusy.Items.Add("Parameter 2");
            LstFieldsInBusy.Items.Add("Parameter 3");
            LstFieldsInBusy.Items.Add("Parameter 4");
            LstFieldsInBusy.Items.Add("Parameter 5");
            // Price Fields
            LstFieldsInBusy.Items.Add("Purc. Price (Main Unit)");
            LstFieldsInBusy.Items.Add("Sale Price (Main Unit)");
            LstFieldsInBusy.Items.Add("Purc.Price (Alt Unit)");
            LstFieldsInBusy.Items.Add("Sale Price (Alt Unit)");
            LstFieldsInBusy.Items.Add("MRP");
            
            // Discount Fields
            LstFieldsInBusy.Items.Add("Purc.Disc.");
            LstFieldsInBusy.Items.Add("Sale Disc.");
            
            // Markup Fields
            LstFieldsInBusy.Items.Add("Purc. Markup");
            LstFieldsInBusy.Items.Add("Sale Markup");
            
            // Initialize Excel Field autocomplete
            LstExcelField.Visibility = Visibility.Visible;
            LstExcelField.Items.Clear();
            // Add Excel column options (A-Z)
            for (char excelCol = 'A'; excelCol <= 'Z'; excelCol++)
            {
                LstExcelField.Items.Add(excelCol.ToString());
            }
        }

        private void setupPickedFieldsGrid()
        {
            // Same layout as the price grid: one fixed serial column plus two text columns, the
            // first for the field name and the second for the spreadsheet column.
            GrdPickedFields.FixedCols = 1;
            GrdPickedFields.GridWidth = 450;
            GrdPickedFields.GridHeight = 150;

            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 40 },
                new GridColDef { Name = "Fields in Busy", Width = 250, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text },
                new GridColDef { Name = "Excel Field", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = (int)Controls.QuaraNex.Types.Text }
            };

            // The row count comes from PICKED_FIELDS_ROW_COUNT, so the number of mappings that fit
            // equals the bound used by BtnMoveRight_Click.
            GrdPickedFields.AddRows(PICKED_FIELDS_ROW_COUNT);

            // As with the price grid, the "#" definition is skipped. The field name therefore
            // lands at grid column 1 and the Excel field at column 2, the indexes the move buttons
            // read and write.
            GrdPickedFields.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GrdPickedFields.SetColumnHeader(0, "#");
            GrdPickedFields.SetColumnWidth(0, 40);

            for (int r = 0; r < PICKED_FIELDS_ROW_COUNT; r++)
            {
                GrdPickedFields.SetGridText(r, 0, (r + 1).ToString());
            }

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };
            GrdPickedFields.AssignEditors(editors);

            // RowColChange is what records the selected row that BtnMoveLeft_Click later blanks.
            GrdPickedFields.MyGridTextChanged += GrdPickedFields_MyGridTextChanged;
            GrdPickedFields.RowColChange += GrdPickedFields_RowColChange;
        }

        private void TxtFieldsInBusy_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFieldsInBusy.IsOpen = true;
        }

        private void TxtFieldsInBusy_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close as for the item list: the popup stays open when focus has moved
            // into LstFieldsInBusy.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFieldsInBusy.IsKeyboardFocusWithin)
                {
                    PopupFieldsInBusy.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstFieldsInBusy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFieldsInBusy.SelectedItem != null)
            {
                // The picked name goes into the box, where BtnMoveRight_Click reads it.
                TxtFieldsInBusy.Text = LstFieldsInBusy.SelectedItem.ToString();
                PopupFieldsInBusy.IsOpen = false;
            }
        }

        private void TxtExcelField_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupExcelField.IsOpen = true;
        }

        private void TxtExcelField_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close again, so a click into LstExcelField is not lost when the box gives
            // up focus.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstExcelField.IsKeyboardFocusWithin)
                {
                    PopupExcelField.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstExcelField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstExcelField.SelectedItem != null)
            {
                // The chosen letter is copied into TxtExcelField, ready to be paired with the
                // field name.
                TxtExcelField.Text = LstExcelField.SelectedItem.ToString();
                PopupExcelField.IsOpen = false;
            }
        }

        /// <summary>
        /// Adds one field and column pair to the mapping grid. Both boxes must be non-blank, the
        /// pair goes into the first row whose field cell is blank, and the boxes are emptied only
        /// after a successful write.
        /// </summary>
        private void BtnMoveRight_Click(object sender, RoutedEventArgs e)
        {
            // Validate selection
            string busyField = TxtFieldsInBusy.Text;
            string excelField = TxtExcelField.Text;
            
            if (string.IsNullOrWhiteSpace(busyField) || string.IsNullOrWhiteSpace(excelField))
            {
                MessageBox.Show("Please select both a Field in Busy and an Excel Field.", "Selection Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            // Find first empty row in picked fields grid
            int emptyRow = -1;
            // Only column 1 is checked, so a row counts as free when its field name is blank. For
            // example, if rows 0 and 1 are filled and row 2 was cleared by BtnMoveLeft_Click,
            // emptyRow is 2 even when rows 3 onward are used, so gaps fill before later rows.
            for (int r = 0; r < PICKED_FIELDS_ROW_COUNT; r++)
            {
                string busyFieldCheck = GrdPickedFields.GetGridText(r, 1);
                if (string.IsNullOrWhiteSpace(busyFieldCheck))
                {
                    emptyRow = r;
                    break;
                }
            }
            
            // All 10 rows hold a field name, so nothing is written and both boxes keep their text.
            if (emptyRow == -1)
            {
                MessageBox.Show("No empty rows available. Please remove some mappings first.", "Grid Full", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            // Move field pair to picked fields grid
            GrdPickedFields.SetGridText(emptyRow, 1, busyField);
            GrdPickedFields.SetGridText(emptyRow, 2, excelField);
            
            // Clear top fields
            TxtFieldsInBusy.Text = "";
            TxtExcelField.Text = "";
        }

        /// <summary>
        /// Blanks both mapping cells of the selected row but keeps the row and its serial number.
        /// That leaves a gap, which BtnMoveRight_Click fills next.
        /// </summary>
        private void BtnMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            // Check if a row is selected
            if (_currentPickedFieldsRow < 0)
            {
                MessageBox.Show("Please select a row in the picked fields grid to remove.", "Selection Required", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            
            GrdPickedFields.SetGridText(_currentPickedFieldsRow, 1, "");
            GrdPickedFields.SetGridText(_currentPickedFieldsRow, 2, "");
            // The selection is reset, so a second click warns instead of clearing again until the
            // grid reports a new row.
            _currentPickedFieldsRow = -1;
        }
        
        private void GrdPickedFields_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
        }

        private void GrdPickedFields_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            // The grid reports the newly selected row, and it is stored as given, including row 0.
            _currentPickedFieldsRow = e.NewRow;
        }
        #endregion
    }
}
