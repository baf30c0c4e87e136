/*
 * Shows and edits, for one item, a grid of up to 26 rows labelled A to Z, each row holding prices,
 * MRP, percent discount and markup, and compound discount and markup text for the date in
 * txtWEFDate. When the view model raises AfterSetData, SetupDynamicGrid picks the columns from the
 * item's settings and company settings and records each column's position in the COL_ fields,
 * where -1 means the column is not shown. LoadDataToGrid then copies the view model's
 * CurrentPriceData into the cells, waiting for the Loaded event if the page is not loaded yet.
 * Edits are written back into CurrentPriceData as they are typed. Before a save, OnBeforeSave
 * builds a fresh price object from the cell text and hands it to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Data;
using Controller.DTOs;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Item Prices form - Code-behind
    /// </summary>
    public partial class FrmItemPrices : Page
    {
        /// <summary>
        /// Created in the constructor and used as DataContext; every handler reads
        /// CurrentPriceData, InputData and WEFDate from it.
        /// </summary>
        private FrmItemPricesViewModel viewModel;
        /// <summary>
        /// Row count for the grid and for every loop over the price arrays, so each array in
        /// MultiPriceDateWiseUI must hold at least this many entries; the category labels 'A' + i
        /// stay letters only while this is at most 26.
        /// </summary>
        private const int MAX_ROW_INGRID = 26;
        /// <summary>
        /// Set by OnAfterSetData when data arrives before the page is loaded; Page_Loaded then
        /// loads the grid and clears it.
        /// </summary>
        private bool _pendingDataLoad = false;

        // Column indices (set dynamically)
        private int COL_CATEGORY = 0;
        /// <summary>
        /// Grid position of each data column, or -1 when the column is not shown; every use checks
        /// for &gt;= 0 so a -1 never matches a real column.
        /// </summary>
        private int COL_PRICE = -1;
        private int COL_PRICE_DU = -1;
        private int COL_PRICE_PU = -1;
        private int COL_MRP = -1;
        private int COL_DISCOUNT = -1;
        private int COL_COMPOUND_DISC = -1;
        private int COL_MARKUP = -1;
        private int COL_COMPOUND_MARKUP = -1;

        // Freeze flags
        private bool _freezePrice = false;
        /// <summary>
        /// Each flag pairs with the COL_ field of the same name: when true, MyCanEditCol refuses
        /// edits to that column and ApplyFrozenColumnStyles grays it. SetupDynamicGrid resets all
        /// of them to false on every rebuild.
        /// </summary>
        private bool _freezePriceDU = false;
        private bool _freezePricePU = false;
        private bool _freezeMRP = false;
        private bool _freezeDiscount = false;
        private bool _freezeCompoundDisc = false;
        private bool _freezeMarkup = false;
        private bool _freezeCompoundMarkup = false;

        // Settings
        private int _pricingMode = 0;
        /// <summary>
        /// Copied from CompSettings in SetupDynamicGrid; a value of 3 hides the percent column and
        /// 1 also adds the compound text column.
        /// </summary>
        private int _itemWiseDiscountType = 0;
        private int _itemWiseMarkupType = 0;

        // Suppress grid update when loading programmatically (avoids TextChanged overwriting with empty)
        private bool _suppressDateChange = false;

        /// <summary>
        /// Only grid events are wired here; the data columns themselves are not built until the
        /// view model raises AfterSetData.
        /// </summary>
        public FrmItemPrices()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            viewModel = new FrmItemPricesViewModel();
            this.DataContext = viewModel;

            // subscribing to ViewModel events
            viewModel.AfterSetData += OnAfterSetData;
            // BeforeSave lets the page push the grid contents into the view model before the save
            // runs.
            viewModel.BeforeSave += OnBeforeSave;

            // Subscribing to page loaded event for deferred data loading
            this.Loaded += Page_Loaded;

            // setuping grid columns
            SetupInitialGrid();

            // Handling function keys
            this.PreviewKeyDown += Page_PreviewKeyDown;
            
            // Subscribe to WEFDate entry done event
            txtWEFDate.EntryDone += TxtWEFDate_EntryDone;
        }

        // Handle function key presses
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 - Save
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Commit any pending cell edit before we read grid
                BusyGridItemPrices?.ForceCommitCurrentEditor();
                // The open cell editor was committed just above, so the last typed value is in the
                // grid text that OnBeforeSave reads. CanExecute keeps a disabled command from
                // running, and the key is marked handled either way so F2 does not reach the
                // focused control.
                if (viewModel?.OkCommand?.CanExecute(null) == true)
                    viewModel.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Escape - Back/Cancel
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Escape runs the back command only with no modifier keys held and is always
                // marked handled.
                if (viewModel?.BackCommand?.CanExecute(null) == true)
                    viewModel.BackCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        // Handle date change - update grid data when user manually changes WEFDate
        private void TxtWEFDate_EntryDone(object sender, EventArgs e)
        {
            // Skips the work while the flag is set around the reload below, so if writing
            // txtWEFDate.DateVal inside LoadDataToGrid raises this event again, the handler
            // returns at once. Dates are matched on the date part only, so a stored 10:30 time
            // still matches the same day. With no stored entry for the date, a new empty
            // MultiPriceDateWiseUI carrying that date is shown, which is not added to
            // MultiPricesDateWiseCol here. Its zero values display as blank cells through
            // FormatDouble.
            if (_suppressDateChange || viewModel?.InputData == null) return;

            // Get the newly entered date
            var newDate = txtWEFDate.DateVal;
            
            // Find existing data for this date in the list
            MultiPriceDateWiseUI dataForNewDate = viewModel.InputData.MultiPricesDateWiseCol?
                .FirstOrDefault(p => p.WEFDate.Date == newDate.Date);
            
            // Update ViewModel's CurrentPriceData to the data for new date
            viewModel.CurrentPriceData = dataForNewDate ?? new MultiPriceDateWiseUI { WEFDate = newDate };
            
            // Update the WEFDate
            viewModel.WEFDate = newDate;
            
            // Reload grid with data for the new date
            _suppressDateChange = true;
            // The try block makes sure the flag is cleared even if LoadDataToGrid throws.
            try {
                LoadDataToGrid();
            } finally {
                _suppressDateChange = false;
            }
        }

        // Shift rows up to remove deleted row
        private void BusyGridItemPrices_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Keeps the price arrays in step with a grid row delete by moving every row below the
            // deleted one up by one. The category labels are not moved, so the values take the
            // next letter's label.
            var data = viewModel?.CurrentPriceData;
            if (data == null) return;

            // Shift arrays up -> (i = rowNo; i < arraySize-1; i++)
            for (int i = e.RowNo; i < MAX_ROW_INGRID - 1; i++)
            {
                // Example: deleting row 2 (C) copies D into C, E into D and so on up to Z into Y.
                // All eight arrays move together so a row's values stay aligned.
                data.Prices[i] = data.Prices[i + 1];
                data.PricesDU[i] = data.PricesDU[i + 1];
                data.PricesPU[i] = data.PricesPU[i + 1];
                data.MRP[i] = data.MRP[i + 1];
                data.Discounts[i] = data.Discounts[i + 1];
                data.CompoundDiscounts[i] = data.CompoundDiscounts[i + 1];
                data.Markups[i] = data.Markups[i + 1];
                data.CompoundMarkups[i] = data.CompoundMarkups[i + 1];
            }

            // Clear last row
            int lastIdx = MAX_ROW_INGRID - 1;
            // The last row is emptied after the shift: numbers to 0, compound texts to "" rather
            // than null.
            data.Prices[lastIdx] = 0;
            data.PricesDU[lastIdx] = 0;
            data.PricesPU[lastIdx] = 0;
            data.MRP[lastIdx] = 0;
            data.Discounts[lastIdx] = 0;
            data.CompoundDiscounts[lastIdx] = "";
            data.Markups[lastIdx] = 0;
            data.CompoundMarkups[lastIdx] = "";
        }

        // Page loaded event - perform deferred data loading
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the load that OnAfterSetData put off because the page was not yet in the visual
            // tree.
            if (_pendingDataLoad)
            {
                LoadDataToGrid();
                _pendingDataLoad = false;
            }
            
            // Ensure frozen column styles are applied after page is fully loaded
            ApplyFrozenColumnStyles();
        }


        //   Setup Initial Grid

        private void SetupInitialGrid()
        {
            // Setting FixedCols = 1
            BusyGridItemPrices.FixedCols = 1;
            // Only the fixed category column and the height are set here; the data columns are
            // built later by SetupDynamicGrid.
            BusyGridItemPrices.GridHeight = 600;

            // Subscribing to BusyGrid events
            BusyGridItemPrices.MyGridTextChanged += BusyGridItemPrices_MyGridTextChanged;
            // Subscribed once, while columns can be rebuilt many times; each handler reads the
            // COL_ fields when it runs, so it follows the latest layout.
            BusyGridItemPrices.MyColEntryDone += BusyGridItemPrices_MyColEntryDone;
            BusyGridItemPrices.MyCanEditCol += BusyGridItemPrices_MyCanEditCol;
            BusyGridItemPrices.RowColChange += BusyGridItemPrices_RowColChange;
            BusyGridItemPrices.MyRowDeleted += BusyGridItemPrices_MyRowDeleted;
            BusyGridItemPrices.ValidateCol += BusyGridItemPrices_ValidateCol;


        }

        /// <summary>
        /// Setup dynamic grid columns based on settings
        /// </summary>
        private void SetupDynamicGrid()
        {
            // Without InputData nothing is rebuilt and the previous columns and indices stay.
            var input = viewModel.InputData;
            if (input == null) return;

            // Getting settings
            _pricingMode = input.PricingModeApplicableTo;
            // SaleOrPurc of 2 takes the purchase setting; any other value takes the sales setting.
            int pricingAppliedOn = input.SaleOrPurc == 2 ? viewModel.PricingAppliedOnPurc : viewModel.PricingAppliedOnSales;
            string mainUnit = input.MainUnitName ?? "";
            string dualUnit = input.DualUnitName ?? "";
            string packingUnit = input.PackingUnitName ?? "";

            _itemWiseDiscountType = CompSettings.ItemWiseDiscountType;
            _itemWiseMarkupType = CompSettings.ItemWiseMarkupType;

            // The packing-unit price column appears only when the setting is on and the packing
            // unit is named and differs from the main unit ignoring case, so main "Box" with
            // packing "box" shows no column.
            bool showPricingUnit = CompSettings.PackagingUnit &&
                                   !string.IsNullOrEmpty(packingUnit) &&
                                   !string.Equals(mainUnit, packingUnit, StringComparison.OrdinalIgnoreCase);
            

            // Reset column indices
            COL_CATEGORY = 0;
            // All indices return to -1 so a column left out of this layout cannot keep a stale
            // position from an earlier call.
            COL_PRICE = -1;
            COL_PRICE_DU = -1;
            COL_PRICE_PU = -1;
            COL_MRP = -1;
            COL_DISCOUNT = -1;
            COL_COMPOUND_DISC = -1;
            COL_MARKUP = -1;
            COL_COMPOUND_MARKUP = -1;

            // Reset freeze flags
            _freezePrice = false;
            _freezePriceDU = false;
            _freezePricePU = false;
            _freezeMRP = false;
            _freezeDiscount = false;
            _freezeCompoundDisc = false;
            _freezeMarkup = false;
            _freezeCompoundMarkup = false;

            // Pricing mode 1 hides the price and MRP columns, mode 2 hides discount and markup,
            // and any other value shows both groups.
            bool priceApplicable = _pricingMode != 1;
            bool discountApplicable = _pricingMode != 2;

            // Build columns list
            var colDefs = new List<GridColDef>();

            // Column 0: Category (always present)
            COL_CATEGORY = 0;
            // colDefs does not include the category column, so colDefs[i] becomes grid column i +
            // 1 and nextCol starts at 1.
            int nextCol = 1;

            // Price columns
            if (priceApplicable)
            {
                // Price on Sales/Purchase
                if (pricingAppliedOn == 0 || pricingAppliedOn == 2)
                {
                    // Applied-on value 0 shows only the main-unit price, 1 only the dual-unit
                    // price, and 2 both. With 2, Price takes column 1 and the dual-unit price
                    // column 2.
                    colDefs.Add(new GridColDef
                    {
                        Name = string.IsNullOrEmpty(mainUnit) ? "Price" : $"Price({mainUnit})",
                        Width = 120,
                        EditorType = "QuaraNex",
                        BoxType = 1,
                        MaxChar = 12,
                        MaxDecimal = CompSettings.CurDecimal
                    });
                    COL_PRICE = nextCol++;
                }

                // Price On Dual Unit
                if (pricingAppliedOn == 1 || pricingAppliedOn == 2)
                {
                    colDefs.Add(new GridColDef
                    {
                        Name = string.IsNullOrEmpty(dualUnit) ? "Price (Alt)" : $"Price ({dualUnit})",
                        Width = 120,
                        EditorType = "QuaraNex",
                        BoxType = 1,
                        MaxChar = 12,
                        MaxDecimal = CompSettings.CurDecimal
                    });
                    COL_PRICE_DU = nextCol++;
                }

                // Price On Pricing Unit (Packing Unit)
                if (showPricingUnit)
                {
                    colDefs.Add(new GridColDef
                    {
                        Name = string.IsNullOrEmpty(packingUnit) ? "Price (Pkg)" : $"Price ({packingUnit})",
                        Width = 120,
                        EditorType = "QuaraNex",
                        BoxType = 1,
                        MaxChar = 12,
                        MaxDecimal = CompSettings.CurDecimal
                    });
                    COL_PRICE_PU = nextCol++;
                }

                // MRP column
                colDefs.Add(new GridColDef
                {
                    Name = string.IsNullOrEmpty(mainUnit) ? "MRP" : $"MRP({mainUnit})",
                    Width = 120,
                    EditorType = "QuaraNex",
                    BoxType = 1,
                    MaxChar = 12,
                    MaxDecimal = CompSettings.CurDecimal
                });
                // MRP is added whenever prices apply, after whichever price columns were added.
                COL_MRP = nextCol++;
            }

            if (discountApplicable)
            {
                // Percent Discount
                if (_itemWiseDiscountType != 3)
                {
                    // Width and decimals follow ItemwiseDiscDecimal; with 2 decimals the cell
                    // allows 8 characters and 2 decimals. The markup column below uses the same
                    // discount decimal setting.
                    colDefs.Add(new GridColDef
                    {
                        Name = "Discount(%)",
                        Width = 100,
                        EditorType = "QuaraNex",
                        BoxType = 1,
                        MaxChar = 6 + CompSettings.ItemwiseDiscDecimal,
                        MaxDecimal = CompSettings.ItemwiseDiscDecimal
                    });
                    COL_DISCOUNT = nextCol++;

                    // Compound Discount
                    if (_itemWiseDiscountType == 1)
                    {
                        // Compound values are kept as raw text (BoxType 0, 20 characters) and
                        // stored as strings, not parsed. Example layout: mode 0, applied-on 0, no
                        // packing unit, discount type 1, markup type 0 gives Price 1, MRP 2,
                        // Discount 3, Compound Discount 4, Markup 5.
                        colDefs.Add(new GridColDef
                        {
                            Name = "Compound Discount",
                            Width = 130,
                            EditorType = "QuaraNex",
                            BoxType = 0,
                            MaxChar = 20
                        });
                        COL_COMPOUND_DISC = nextCol++;
                    }
                }

                // Percent Markup
                if (_itemWiseMarkupType != 3)
                {
                    colDefs.Add(new GridColDef
                    {
                        Name = "Markup (%)",
                        Width = 100,
                        EditorType = "QuaraNex",
                        BoxType = 1,
                        MaxChar = 6 + CompSettings.ItemwiseDiscDecimal,
                        MaxDecimal = CompSettings.ItemwiseDiscDecimal
                    });
                    COL_MARKUP = nextCol++;

                    // Compound Markup
                    if (_itemWiseMarkupType == 1)
                    {
                        colDefs.Add(new GridColDef
                        {
                            Name = "Compound Markup",
                            Width = 130,
                            EditorType = "QuaraNex",
                            BoxType = 0,
                            MaxChar = 20
                        });
                        COL_COMPOUND_MARKUP = nextCol++;
                    }
                }
            }

            // Columns must exist before rows are added and before headers, labels and editors are
            // set on them.
            BusyGridItemPrices.LoadColumns(colDefs);
            BusyGridItemPrices.AddRows(MAX_ROW_INGRID);

            // Set column header and width
            BusyGridItemPrices.SetColumnHeader( 0, "Category");
            BusyGridItemPrices.SetColumnWidth(0, 80);

            // Set category labels (A-Z)
            for (int i = 0; i < MAX_ROW_INGRID; i++)
            {
                // Rows 0 to 25 are labelled A to Z; the leading spaces pad the label inside the
                // cell.
                char label = (char)('A' + i);
                BusyGridItemPrices.SetGridText(i,  COL_CATEGORY, "      " + label);
            }

            // Attach editors to data columns
            var editors = new List<QuaraNex>();
            // One editor per colDefs entry, in the same order, carrying that column's box type and
            // length limits; c = i + 1 converts back to the grid column number.
            for (int i = 0; i < colDefs.Count; i++)
            {
                var editor = new QuaraNex
                {
                    BoxType = colDefs[i].BoxType,
                    MaxChar = colDefs[i].MaxChar,
                    MaxDecimal = colDefs[i].MaxDecimal
                };
                // Attach PreviewTextInput to compound cells - allows only '+', digits, '.', blocks: letters, comma
                int c = i + 1;
                // Only the compound text columns get the character filter; the numeric columns
                // rely on their editor settings and ValidateCol.
                if (c == COL_COMPOUND_DISC || c == COL_COMPOUND_MARKUP)
                    editor.PreviewTextInput += CompoundCell_PreviewTextInput;
                editors.Add(editor);
            }
            BusyGridItemPrices.AssignEditors(editors);

            // Styling is queued at Loaded priority so the row and cell containers exist when it
            // runs.
            this.Dispatcher.BeginInvoke(new Action(() => { ApplyFrozenColumnStyles(); }),
                System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// Apply frozen column styles
        private void ApplyFrozenColumnStyles()
        {
            // Any exception while styling is caught and ignored, so the grid then shows without
            // the gray styling and loading goes on.
            try
            {
                // grid field 
                var dataGrid = FindVisualChild<DataGrid>(BusyGridItemPrices);
                if (dataGrid == null) return;

                // Only columns that are both frozen and present in the current layout get styled.
                var frozenColumns = new List<int>();
                if (_freezePrice && COL_PRICE >= 0) frozenColumns.Add(COL_PRICE);
                if (_freezePriceDU && COL_PRICE_DU >= 0) frozenColumns.Add(COL_PRICE_DU);
                if (_freezePricePU && COL_PRICE_PU >= 0) frozenColumns.Add(COL_PRICE_PU);
                if (_freezeMRP && COL_MRP >= 0) frozenColumns.Add(COL_MRP);
                if (_freezeDiscount && COL_DISCOUNT >= 0) frozenColumns.Add(COL_DISCOUNT);
                if (_freezeCompoundDisc && COL_COMPOUND_DISC >= 0) frozenColumns.Add(COL_COMPOUND_DISC);
                if (_freezeMarkup && COL_MARKUP >= 0) frozenColumns.Add(COL_MARKUP);
                if (_freezeCompoundMarkup && COL_COMPOUND_MARKUP >= 0) frozenColumns.Add(COL_COMPOUND_MARKUP);

                if (frozenColumns.Count == 0) return;

                // Frozen cells get a light gray background and mid-gray text.
                var gray = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xF0, 0xF0, 0xF0));
                var grayText = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x80, 0x80, 0x80));

                // Iterate through items
                foreach (var item in dataGrid.Items)
                {
                    // Rows with no generated container, such as rows virtualized out of view,
                    // return null here and are skipped.
                    var row = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    if (row != null)
                    {
                        foreach (int colIdx in frozenColumns)
                        {
                            // Get the cell presenter and find the cell
                            var cell = GetDataGridCell(dataGrid, row, colIdx);
                            if (cell != null)
                            {
                                cell.Background = gray;
                                cell.Foreground = grayText;
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Helper to find visual child of specific type
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search that checks each child before descending into it and returns the
            // first match, or null if there is none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild) return typedChild;
                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Helper to get DataGridCell from row at specific column index
        /// </summary>
        private DataGridCell GetDataGridCell(DataGrid dataGrid, DataGridRow row, int columnIndex)
        {
            // Rejects out-of-range column indices before any container lookup.
            if (row == null || columnIndex < 0 || columnIndex >= dataGrid.Columns.Count)
                return null;

            // Get the cell presenter
            var cellPresenter = FindVisualChild<DataGridCellsPresenter>(row);
            if (cellPresenter == null)
            {
                // The cells presenter exists only once the row template is applied, so the
                // template is forced and the search retried.
                row.ApplyTemplate();
                cellPresenter = FindVisualChild<DataGridCellsPresenter>(row);
            }

            if (cellPresenter == null) return null;

            // Get container from index
            var cell = cellPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            // A cell outside the visible area may not be generated; scrolling it into view creates
            // it for a second attempt.
            if (cell == null)
            {
                // Scroll into view may be required
                dataGrid.ScrollIntoView(row, dataGrid.Columns[columnIndex]);
                cell = cellPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            }

            return cell;
        }

       
        //Grid Event Handlers
        private void BusyGridItemPrices_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Writes each edit straight into CurrentPriceData at the row and column it came from,
            // so a date change or row delete sees the latest values.
            int row = e.p_Row;
            int col = e.p_Col;
            // Null contents are treated as an empty string.
            string text = e.p_Contents ?? "";

            var pricing = viewModel.CurrentPriceData;
            // Edits with no price data or outside rows 0 to 25 are ignored.
            if (pricing == null || row < 0 || row >= MAX_ROW_INGRID) return;

            if (col == COL_PRICE && COL_PRICE >= 0)
            {
                // ParseDouble turns empty or non-numeric text into 0, so "12.5" stores 12.5 and
                // "abc" stores 0.
                pricing.Prices[row] = ParseDouble(text);
            }
            else if (col == COL_PRICE_DU && COL_PRICE_DU >= 0)
            {
                pricing.PricesDU[row] = ParseDouble(text);
            }
            else if (col == COL_PRICE_PU && COL_PRICE_PU >= 0)
            {
                pricing.PricesPU[row] = ParseDouble(text);
            }
            else if (col == COL_MRP && COL_MRP >= 0)
            {
                pricing.MRP[row] = ParseDouble(text);
            }
            else if (col == COL_DISCOUNT && COL_DISCOUNT >= 0)
            {
                pricing.Discounts[row] = ParseDouble(text);
            }
            else if (col == COL_COMPOUND_DISC && COL_COMPOUND_DISC >= 0)
            {
                // Compound texts are stored unparsed, exactly as typed.
                pricing.CompoundDiscounts[row] = text;
            }
            else if (col == COL_MARKUP && COL_MARKUP >= 0)
            {
                pricing.Markups[row] = ParseDouble(text);
            }
            else if (col == COL_COMPOUND_MARKUP && COL_COMPOUND_MARKUP >= 0)
            {
                pricing.CompoundMarkups[row] = text;
            }
        }

        private void BusyGridItemPrices_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }
        /// <summary>
        /// Rejects the whole input if any character is not a digit, '+' or '.', so "5+2.5" is
        /// accepted and "5,2" is blocked entirely.
        /// </summary>
        private void CompoundCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char ch in e.Text)
                if (!((ch >= '0' && ch <= '9') || ch == '+' || ch == '.'))
                { e.Handled = true; return; }
        }
        /// <summary>
        /// Numeric columns have invalid text cleared, while compound columns only have the
        /// disallowed characters removed. Because &amp;&amp; binds tighter than ||, each test pairs
        /// a column match with its &gt;= 0 check.
        /// </summary>
        private void BusyGridItemPrices_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            int col = e.p_ColNo;
            int row = e.p_RowNo;

            // Price columns - validate decimal numbers only
            if (col == COL_PRICE && COL_PRICE >= 0 || 
                col == COL_PRICE_DU && COL_PRICE_DU >= 0 || 
                col == COL_PRICE_PU && COL_PRICE_PU >= 0 || 
                col == COL_MRP && COL_MRP >= 0 || 
                col == COL_DISCOUNT && COL_DISCOUNT >= 0 || 
                col == COL_MARKUP && COL_MARKUP >= 0)
            {
                // Ensure decimal value only
                string text = BusyGridItemPrices.GetGridText(row, col);
                // Non-empty text that double.TryParse rejects under the current culture is
                // cleared; an empty cell is left as it is.
                if (!string.IsNullOrEmpty(text) && !double.TryParse(text, out _))
                {
                    BusyGridItemPrices.SetGridText(row, col, "");
                }
                return;
            }

            // Compound Discount Validate here - only numbers, dots, and plus signs used in validation
            if (col == COL_COMPOUND_DISC && COL_COMPOUND_DISC >= 0 || col == COL_COMPOUND_MARKUP && COL_COMPOUND_MARKUP >= 0)
            {
                string text = BusyGridItemPrices.GetGridText(row, col);
                // Example: "10+5a" is cleaned to "10+5". The cell is rewritten only when something
                // was removed.
                if (string.IsNullOrEmpty(text))  return;

                var sb = new System.Text.StringBuilder(text.Length);
                foreach (char c in text)
                    if ((c >= '0' && c <= '9') || c == '+' || c == '.') sb.Append(c);
                string cleaned = sb.ToString();
                if (cleaned != text) BusyGridItemPrices.SetGridText(row, col, cleaned);
                return;
            }
        }

        /// <summary>
        /// Category cells are never editable. A frozen column cancels the edit and returns a
        /// message naming the column.
        /// </summary>
        private void BusyGridItemPrices_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            int col = e.ColNo;

            // Category column - always read-only
            if (col == COL_CATEGORY)
            {
                e.Cancel = true;
                return;
            }

            // Freeze checks
            if (col == COL_PRICE && _freezePrice) { e.Cancel = true; e.strError = "Price can not be specified here."; return; }
            if (col == COL_PRICE_DU && _freezePriceDU) { e.Cancel = true; e.strError = "Price can not be specified here."; return; }
            if (col == COL_PRICE_PU && _freezePricePU) { e.Cancel = true; e.strError = "Price can not be specified here."; return; }
            if (col == COL_MRP && _freezeMRP) { e.Cancel = true; e.strError = "MRP can not be specified here."; return; }
            if (col == COL_DISCOUNT && _freezeDiscount) { e.Cancel = true; e.strError = "Discount(%) can not be specified here."; return; }
            if (col == COL_COMPOUND_DISC && _freezeCompoundDisc) { e.Cancel = true; e.strError = "Compound Discount can not be specified here."; return; }
            if (col == COL_MARKUP && _freezeMarkup) { e.Cancel = true; e.strError = "MarkUp(%) can not be specified here."; return; }
            if (col == COL_COMPOUND_MARKUP && _freezeCompoundMarkup) { e.Cancel = true; e.strError = "Compound MarkUp can not be specified here."; return; }
        }

        /// <summary>
        /// When navigation lands on the category column, focus moves to the first editable column
        /// of the same row. It is queued at Background priority so it runs after the grid finishes
        /// its own navigation.
        /// </summary>
        private void BusyGridItemPrices_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            // Skip category column when navigating
            if (e.NewCol == COL_CATEGORY)
            {
                // Move to first editable column
                int targetCol = GetFirstEditableColumn();
                if (targetCol > COL_CATEGORY)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetGridFocus(e.NewRow, targetCol);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Checks price, dual-unit price, discount and markup in that order and falls back to
        /// column 1. With prices hidden (pricing mode 1), discount sits at column 1 and is
        /// returned.
        /// </summary>
        private int GetFirstEditableColumn()
        {
            if (COL_PRICE >= 0) return COL_PRICE;
            if (COL_PRICE_DU >= 0) return COL_PRICE_DU;
            if (COL_DISCOUNT >= 0) return COL_DISCOUNT;
            if (COL_MARKUP >= 0) return COL_MARKUP;
            return 1;
        }

        /// <summary>
        /// Exits quietly when the grid is missing or the row or column is out of range. It sets the
        /// current cell, makes it the only selected cell, scrolls to it and focuses the grid; any
        /// exception is ignored.
        /// </summary>
        private void SetGridFocus(int row, int col)
        {
            try
            {
                var dataGrid = FindVisualChild<DataGrid>(BusyGridItemPrices);
                if (dataGrid == null || row < 0 || row >= dataGrid.Items.Count ||
                    col < 0 || col >= dataGrid.Columns.Count) return;

                dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[row], dataGrid.Columns[col]);
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(dataGrid.CurrentCell);
                dataGrid.ScrollIntoView(dataGrid.Items[row], dataGrid.Columns[col]);
                dataGrid.Focus();
            }
            catch { }
        }

        
        //ViewModel Event Handlers
        private void OnAfterSetData(object sender, EventArgs e)
        {
            // Update title
            this.Title = viewModel.TitleText;

            // Setup dynamic grid based on settings
            SetupDynamicGrid();
            // Load data to grid
            if (this.IsLoaded)
            {
                // Filling and focusing need the page in the visual tree, so before Loaded the work
                // is only flagged for Page_Loaded.
                LoadDataToGrid();
            }
            else
            {
                // Defer data loading until page is fully loaded
                _pendingDataLoad = true;
            }
        }


        /// Load MultiPricesDateWiseCol data to grid
        /// Called after SetupDynamicGrid() to populate loaded data
        
        private void LoadDataToGrid()
        {
            // Fills all 26 rows of every visible column from CurrentPriceData; arrays for hidden
            // columns are not shown. Zero numbers appear as blank cells.
            var pricing = viewModel.CurrentPriceData;
            if (pricing == null) return;

            // Set WEFDate (from viewmodel's WEFDate which is set in SetData)
            txtWEFDate.DateVal = viewModel.WEFDate;

            // Fill Item Prices array to grid
            for (int i = 0; i < MAX_ROW_INGRID; i++)
            {
                if (COL_PRICE >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_PRICE, FormatDouble(pricing.Prices[i]));

                if (COL_PRICE_DU >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_PRICE_DU, FormatDouble(pricing.PricesDU[i]));

                if (COL_PRICE_PU >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_PRICE_PU, FormatDouble(pricing.PricesPU[i]));

                if (COL_MRP >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_MRP, FormatDouble(pricing.MRP[i]));

                if (COL_DISCOUNT >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_DISCOUNT, FormatDouble(pricing.Discounts[i]));

                // A null compound text is shown as an empty cell.
                if (COL_COMPOUND_DISC >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_COMPOUND_DISC, pricing.CompoundDiscounts[i] ?? "");

                if (COL_MARKUP >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_MARKUP, FormatDouble(pricing.Markups[i]));

                if (COL_COMPOUND_MARKUP >= 0)
                    BusyGridItemPrices.SetGridText( i, COL_COMPOUND_MARKUP, pricing.CompoundMarkups[i] ?? "");
            }

            // Apply frozen column styles after data loading
            this.Dispatcher.BeginInvoke(new Action(() => { ApplyFrozenColumnStyles(); }),
                System.Windows.Threading.DispatcherPriority.Background);

            // Set initial focus to first editable cell after all processing is complete
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Both follow-ups are queued: focus at Loaded priority and styling at Background.
                // Loaded is the higher priority, so focusing on row 0 runs before the styling
                // pass.
                int firstEditableCol = GetFirstEditableColumn();
                SetGridFocus(0, firstEditableCol);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        
        //ViewModel → Grid: Called BEFORE ViewModel saves (LoadToCurrent)
        private void OnBeforeSave(object sender, EventArgs e)
        {
            // Update WEFDate in ViewModel from the date control
            viewModel.WEFDate = txtWEFDate.DateVal;
            
            // Create NEW pricing data from grid (don't modify CurrentPriceData which may be original from InputData)
            var newPricing = new MultiPriceDateWiseUI { WEFDate = viewModel.WEFDate };
            
            // Values are read from the cell text, not from the arrays updated while typing. Arrays
            // for columns not in the layout keep the new object's defaults and are not copied from
            // CurrentPriceData.
            for (int i = 0; i < MAX_ROW_INGRID; i++)
            {
                if (COL_PRICE >= 0)
                    newPricing.Prices[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_PRICE));

                if (COL_PRICE_DU >= 0)
                    newPricing.PricesDU[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_PRICE_DU));

                if (COL_PRICE_PU >= 0)
                    newPricing.PricesPU[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_PRICE_PU));

                if (COL_MRP >= 0)
                    newPricing.MRP[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_MRP));

                if (COL_DISCOUNT >= 0)
                    newPricing.Discounts[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_DISCOUNT));

                if (COL_COMPOUND_DISC >= 0)
                    newPricing.CompoundDiscounts[i] = BusyGridItemPrices.GetGridText( i, COL_COMPOUND_DISC) ?? "";

                if (COL_MARKUP >= 0)
                    newPricing.Markups[i] = ParseDouble(BusyGridItemPrices.GetGridText( i, COL_MARKUP));

                if (COL_COMPOUND_MARKUP >= 0)
                    newPricing.CompoundMarkups[i] = BusyGridItemPrices.GetGridText( i, COL_COMPOUND_MARKUP) ?? "";
            }

            // Update ViewModel's CurrentPriceData with new pricing (this will update the existing entry in MultiPricesDateWiseCol)
            viewModel.UpdateCurrentPriceData(newPricing);
        }

        //Helper Methods
        private string FormatDouble(double value)
        {
            // Zero is shown as an empty cell, so 0 and "not entered" look the same; other values
            // use the current culture, so 12.5 becomes "12.5".
            if (value == 0) return "";
            return value.ToString();
        }

        private double ParseDouble(string text)
        {
            // Empty, whitespace or unparseable text gives 0, the reverse of FormatDouble's blank
            // for 0.
            if (string.IsNullOrWhiteSpace(text)) return 0;
            if (double.TryParse(text, out double value)) return value;
            return 0;
        }
    }
}
