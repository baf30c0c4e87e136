/*
 * Code-behind for a WPF page that edits an item's critical levels: minimum, reorder and maximum,
 * each as a quantity and in days. In MC mode it also shows a grid with one row per warehouse, kept
 * in step with vm.MCWiseCriticalLevels. Cell edits write into those records, and row inserts and
 * deletes shift the list. When the ViewModel raises AfterSetItemDTO, the grid is filled, either at
 * once or on Loaded. When it raises BeforeSave, the grid is validated and then rebuilt into the
 * list, or ValidationFailed is set. SharedIsMCMode and SharedViewModel are static, so callers must
 * set them before constructing the page.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmItemCriticalLevels : Page
    {
        // Static flag to track MC mode - must be set before the page is created
        public static bool SharedIsMCMode { get; set; } = true;

        // Initial number of grid rows
        private const int MAX_ROW_INGRID = 128;

        // Track actual grid row count
        private int _gridRowCount = 0;

        // Flag to track pending data load
        private bool _pendingDataLoad = false;

        /// <summary>
        /// Set once in the constructor and used as the DataContext. Every grid handler reads and
        /// changes its MCWiseCriticalLevels list in place.
        /// </summary>
        public frmItemCriticalLevelsViewModel vm { get; private set; }

        // Static reference for sharing ViewModel from Hub to Hub2
        public static frmItemCriticalLevelsViewModel? SharedViewModel { get; set; }

        /// <summary>
        /// The order of steps matters. The ViewModel must exist before IsMCMode is read, and the
        /// grid is built only in MC mode. The events are hooked last, so AfterSetItemDTO can arrive
        /// before Loaded and be deferred.
        /// </summary>
        public frmItemCriticalLevels()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            // Use shared ViewModel if available, otherwise create new one
            if (SharedViewModel != null)
            {
                vm = SharedViewModel;
                // Consumed once, so the next page constructed without a new hand-off creates its
                // own ViewModel instead of reusing this one.
                SharedViewModel = null; // Clear after use
            }
            else
            {
                // Pass the static flag to ViewModel so it knows the initial mode
                vm = new frmItemCriticalLevelsViewModel(SharedIsMCMode);
                // Reset the static flag to its default after the ViewModel is created
                SharedIsMCMode = true;
            }
            
            // Bindings in the XAML resolve against vm from here on. Setting it after the if/else
            // means both the shared and the new ViewModel get bound.
            this.DataContext = vm;

            // Setup MC grid if in MC mode
            if (vm.IsMCMode)
            {
                // The columns and editors must exist before any AfterSetItemDTO fill can write
                // text into the grid.
                setupGrid();
                setupGridEventHandlers();
            }

            // Subscribe to ViewModel events
            vm.BeforeSave += Vm_BeforeSave;
            // AfterSetItemDTO drives filling the grid, and BeforeSave drives validating and
            // collecting it. Neither handler does anything outside MC mode.
            vm.AfterSetItemDTO += Vm_AfterSetItemDTO;

            // Handle Page.Loaded to ensure data is loaded after page is fully displayed
            this.Loaded += Page_Loaded;
        }

        /// <summary>
        /// Runs each time the page is loaded. It first replays a grid fill that arrived before the
        /// page was displayed, then moves focus.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Load pending data now that page is loaded
            if (_pendingDataLoad && vm.IsMCMode)
            {
                col2GridUDT();
                _pendingDataLoad = false;
            }

            // Posting at Loaded priority lets layout finish first, so the focus request targets a
            // control that is already rendered.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (vm.IsMCMode)
                    grdMCWiseDetails.Focus();
                else
                {
                    txtMinLevelQty.Focus();
                    // Keyboard.Focus is called as well as Focus so the text box also gets keyboard
                    // focus, not only logical focus within its scope.
                    Keyboard.Focus(txtMinLevelQty);
                }
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Filling the grid before the page is loaded is deferred through _pendingDataLoad, which
        /// Page_Loaded checks and clears.
        /// </summary>
        private void Vm_AfterSetItemDTO(object? sender, EventArgs e)
        {
            if (vm.IsMCMode)
            {
                if (this.IsLoaded)
                {
                    // Page already loaded, populate immediately
                    col2GridUDT();
                }
                else
                {
                    // Page not loaded yet, defer until Loaded event
                    _pendingDataLoad = true;
                }
            }
        }

        /// <summary>
        /// Runs before the ViewModel saves. On a validation failure it shows the message, sets
        /// vm.ValidationFailed and leaves the list untouched. Otherwise it replaces the list with
        /// the rows read back from the grid.
        /// </summary>
        private void Vm_BeforeSave(object? sender, EventArgs e)
        {
            if (vm.IsMCMode)
            {
                if (!gridUDT2Col(out string errMsg))
                {
                    // gridUDT2Col has already filled errMsg with the row-specific text, such as
                    // "Data in Row No. - 3 is Incomplete."
                    Services.PopupService.Instance.FieldInvalidMsg(errMsg, "Validation");
                    vm.ValidationFailed = true;
                    return;
                }

                // Convert grid data directly to list of MCWiseCriticalInfo and set it
                collectGridDataToViewModel();
            }
        }

        /// <summary>
        /// Fills the grid from the ViewModel's MCWiseCriticalLevels collection
        /// </summary>
        private void col2GridUDT()
        {
            // Writes the records into rows 0 to Count-1 and leaves any rows beyond them as they
            // are. An empty or null list returns without touching the grid.
            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            if (records == null || records.Count == 0)
                return;

            // Grow the grid if there are more records than rows
            int requiredRows = Math.Max(records.Count, _gridRowCount);
            // The grid only ever grows here. For example, with 128 rows and 130 records,
            // requiredRows is 130, so AddRows(2) runs and _gridRowCount becomes 130.
            if (_gridRowCount < requiredRows)
            {
                grdMCWiseDetails.AddRows(requiredRows - _gridRowCount);
                _gridRowCount = requiredRows;
            }

            for (int row = 0; row < records.Count; row++)
            {
                MCWiseCriticalInfo record = records[row];

                // Column 0 holds the 1-based serial number. Columns 1 to 7 follow the order of the
                // column definitions in setupGrid.
                grdMCWiseDetails.SetGridText(row, 0, (row + 1).ToString());
                grdMCWiseDetails.SetGridText(row, 1, record.MCNameCL ?? "");
                grdMCWiseDetails.SetGridText(row, 2, record.MinimumLevelMCWise.ToString());
                grdMCWiseDetails.SetGridText(row, 3, record.ReorderLevelMCWise.ToString());
                grdMCWiseDetails.SetGridText(row, 4, record.MaximumLevelMCWise.ToString());
                grdMCWiseDetails.SetGridText(row, 5, record.MinimumDaysMCWise.ToString());
                grdMCWiseDetails.SetGridText(row, 6, record.ReorderDaysMCWise.ToString());
                grdMCWiseDetails.SetGridText(row, 7, record.MaximumDaysMCWise.ToString());
            }
        }

        /// <summary>
        /// Collects grid data directly into the ViewModel's MCWiseCriticalLevels collection
        /// </summary>
        private void collectGridDataToViewModel()
        {
            // Builds a fresh list from the grid text rather than from the records kept by the
            // text-changed handler. Rows with a blank warehouse are dropped, so the saved list has
            // no gaps.
            List<MCWiseCriticalInfo> records = new List<MCWiseCriticalInfo>();

            for (int row = 0; row < _gridRowCount; row++)
            {
                // A null cell reads as "", so BlankStr treats an untouched row the same as a
                // cleared one.
                string mcName = grdMCWiseDetails.GetGridText(row, 1)?.Trim() ?? "";

                // Skip blank rows
                if (CommonFnc.BlankStr(mcName))
                    continue;

                string minLevelStr = grdMCWiseDetails.GetGridText(row, 2) ?? "";
                string reorderLevelStr = grdMCWiseDetails.GetGridText(row, 3) ?? "";
                string maxLevelStr = grdMCWiseDetails.GetGridText(row, 4) ?? "";
                string minDaysStr = grdMCWiseDetails.GetGridText(row, 5) ?? "";
                string reorderDaysStr = grdMCWiseDetails.GetGridText(row, 6) ?? "";
                string maxDaysStr = grdMCWiseDetails.GetGridText(row, 7) ?? "";

                // Any cell that does not parse, including an empty one, is stored as 0. tmpMCCode
                // is not set on these new records.
                MCWiseCriticalInfo record = new MCWiseCriticalInfo
                {
                    MCNameCL = mcName,
                    MinimumLevelMCWise = double.TryParse(minLevelStr, out double minLevel) ? minLevel : 0,
                    ReorderLevelMCWise = double.TryParse(reorderLevelStr, out double reorderLevel) ? reorderLevel : 0,
                    MaximumLevelMCWise = double.TryParse(maxLevelStr, out double maxLevel) ? maxLevel : 0,
                    MinimumDaysMCWise = int.TryParse(minDaysStr, out int minDays) ? minDays : 0,
                    ReorderDaysMCWise = int.TryParse(reorderDaysStr, out int reorderDays) ? reorderDays : 0,
                    MaximumDaysMCWise = int.TryParse(maxDaysStr, out int maxDays) ? maxDays : 0
                };

                records.Add(record);
            }

            // Set the collection directly on the ViewModel
            vm.SetMCWiseCriticalLevels(records);
        }

        /// <summary>
        /// Every grid event this page listens to is wired here, once, from the constructor and only
        /// in MC mode.
        /// </summary>
        private void setupGridEventHandlers()
        {
            grdMCWiseDetails.MyGridTextChanged += GrdMCWiseDetails_MyGridTextChanged;
            grdMCWiseDetails.MyColEntryDone += GrdMCWiseDetails_MyColEntryDone;
            grdMCWiseDetails.KeyPress += GrdMCWiseDetails_KeyPress;
            grdMCWiseDetails.KeyDown += GrdMCWiseDetails_KeyDown;
            grdMCWiseDetails.ValidateRow += GrdMCWiseDetails_ValidateRow;
            grdMCWiseDetails.MyGotFocus += GrdMCWiseDetails_MyGotFocus;
            grdMCWiseDetails.MyLostFocus += GrdMCWiseDetails_MyLostFocus;
            grdMCWiseDetails.MyRowDeleted += GrdMCWiseDetails_MyRowDeleted;
            grdMCWiseDetails.MyRowChanged += GrdMCWiseDetails_MyRowChanged;
            grdMCWiseDetails.RowColChange += GrdMCWiseDetails_RowColChange;
            grdMCWiseDetails.MyCanDeleteRow += GrdMCWiseDetails_MyCanDeleteRow;
            grdMCWiseDetails.MyCanInsertRow += GrdMCWiseDetails_MyCanInsertRow;
            grdMCWiseDetails.MyCanEditCol += GrdMCWiseDetails_MyCanEditCol;
        }

        /// <summary>
        /// Defines the eight columns, adds the initial rows with their serial numbers and assigns
        /// one QuaraNex editor for each editable column.
        /// </summary>
        private void setupGrid()
        {
            // The single fixed column is the "#" serial column, which
            // GrdMCWiseDetails_MyCanEditCol also makes read-only.
            grdMCWiseDetails.FixedCols = 1;
            grdMCWiseDetails.GridHeight = 300;

            var gridCols = new List<GridColDef>
        {
            new GridColDef { Name = "#", Width = 50 },
            new GridColDef
            {
                Name = "Warehouse",
                Width = 200,
                EditorType = "QuaraNex",
                Hint = "Enter Warehouse",
                HasList = true,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Masters,
                MaxChar=40,
                MasterType=Controller.Constants.MasterConstants.MC_MAST,
                RecType=10, // warehouse browse list (record type 10, as FrmItemParameterCriticalLevels uses)
                MaxElmt=10,
                ShowAllMasters=false,
                ShowListAtStartup=true
            },
            new GridColDef
            {
                Name = "Minimum Level(Qty.)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=16,
                MaxDecimal=CompSettings.QtyDecimal
            },
            new GridColDef
            {
                Name = "Reorder Level(Qty.)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=16,
                MaxDecimal=CompSettings.QtyDecimal
            },
            new GridColDef
            {
                Name = "Maximum Level(Qty.)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=16,
                MaxDecimal=CompSettings.QtyDecimal
            },
            new GridColDef
            {
                Name = "Minimum Level(Days)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=3,
                MaxDecimal=0
            },
            new GridColDef
            {
                Name = "Reorder Level(Days)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=3,
                MaxDecimal=0
            },
            new GridColDef
            {
                Name = "Maximum Level(Days)",
                Width = 120,
                EditorType = "QuaraNex",
                Hint = "",
                HasList = false,
                BoxType=Presentation.Controls.QuaraNex.InputBoxType.Numeric,
                MaxChar=3,
                MaxDecimal=0
            }
        };

            double tmpGridWidth = 0;
            foreach (var col in gridCols)
            {
                tmpGridWidth += col.Width;
            }
            // The width is the sum of the column widths plus 20. Here that is 50 + 200 + 6 × 120 =
            // 970, giving 990.
            grdMCWiseDetails.GridWidth = tmpGridWidth + 20;

            // The "#" definition only feeds the width total. Its header and width are set on
            // column 0 directly below.
            grdMCWiseDetails.LoadColumns(gridCols.GetRange(1, gridCols.Count - 1)); // Skip "#" column
            grdMCWiseDetails.SetColumnHeader(0, "#");
            grdMCWiseDetails.SetColumnWidth(0, 50);

            // Add initial rows to grid
            grdMCWiseDetails.AddRows(MAX_ROW_INGRID);
            _gridRowCount = MAX_ROW_INGRID;

            // Initialize row numbers
            for (int i = 0; i < MAX_ROW_INGRID; i++)
            {
                // Numbers the rows 1 to 128. Insert and delete handlers renumber them later.
                grdMCWiseDetails.SetGridText(i, 0, (i + 1).ToString());
            }

            // The warehouse editor repeats the Masters settings of its column definition and adds
            // a CBrHelp1 browse helper through UpdateBrowse.
            QuaraNex txtMCNameCL = new QuaraNex { Hint = "Enter Warehouse" };
            txtMCNameCL.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters;
            txtMCNameCL.MaxChar = 40;
            txtMCNameCL.MaxElmt = 10;
            txtMCNameCL.ShowListAtStartup = true;
            txtMCNameCL.MasterType = Controller.Constants.MasterConstants.MC_MAST;
            CBrHelp1 hlpWareHouse = new CBrHelp1();
            hlpWareHouse.MaxElmt = 10;
            hlpWareHouse.ShowAllMasters = false;
            hlpWareHouse.RecType = 10; // warehouse browse list
            txtMCNameCL.UpdateBrowse(hlpWareHouse, false);

            QuaraNex txtMinLevelQtyMC = new QuaraNex { Hint = "" };
            txtMinLevelQtyMC.MaxChar = 16;
            txtMinLevelQtyMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtMinLevelQtyMC.MaxDecimal = CompSettings.QtyDecimal;

            QuaraNex txtReorderLevelQtyMC = new QuaraNex { Hint = "" };
            txtReorderLevelQtyMC.MaxChar = 16;
            txtReorderLevelQtyMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtReorderLevelQtyMC.MaxDecimal = CompSettings.QtyDecimal;

            QuaraNex txtMaxLevelQtyMC = new QuaraNex { Hint = "" };
            txtMaxLevelQtyMC.MaxChar = 16;
            txtMaxLevelQtyMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtMaxLevelQtyMC.MaxDecimal = CompSettings.QtyDecimal;

            QuaraNex txtMinLevelDaysMC = new QuaraNex { Hint = "" };
            txtMinLevelDaysMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtMinLevelDaysMC.MaxChar = 3;
            txtMinLevelDaysMC.MaxDecimal = 0;

            QuaraNex txtReorderLevelDaysMC = new QuaraNex { Hint = "" };
            txtReorderLevelDaysMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtReorderLevelDaysMC.MaxChar = 3;
            txtReorderLevelDaysMC.MaxDecimal = 0;

            QuaraNex txtMaxLevelDaysMC = new QuaraNex { Hint = "" };
            txtMaxLevelDaysMC.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            txtMaxLevelDaysMC.MaxChar = 3;
            txtMaxLevelDaysMC.MaxDecimal = 0;

            // The seven editors are listed in the same order as grid columns 1 to 7, so the list
            // order decides which editor serves which column.
            List<QuaraNex> GridEditors = new List<QuaraNex>
        {
            txtMCNameCL,
            txtMinLevelQtyMC,
            txtReorderLevelQtyMC,
            txtMaxLevelQtyMC,
            txtMinLevelDaysMC,
            txtReorderLevelDaysMC,
            txtMaxLevelDaysMC
        };
            grdMCWiseDetails.AssignEditors(GridEditors);
        }

        /// <summary>
        /// Mirrors each committed cell into vm.MCWiseCriticalLevels at the same row index. Column
        /// numbers map to fields as in setupGrid, and other columns are ignored.
        /// </summary>
        private void GrdMCWiseDetails_MyGridTextChanged(object? sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int rowIdx = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;

            // The list is padded with blank records up to rowIdx. For example, editing row 5 while
            // the list holds 2 adds 4 records, so rows 2 to 4 become empty entries.
            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            // Ensure we have enough records
            while (records.Count <= rowIdx)
            {
                records.Add(new MCWiseCriticalInfo());
            }

            MCWiseCriticalInfo record = records[rowIdx];

            switch (col)
            {
                case 1: // Warehouse
                    record.MCNameCL = contents?.Trim() ?? "";
                    // The warehouse code is stored next to the name. compareUdt and validEntry
                    // match on both, and text that matches no master gets whatever code
                    // masterName2CodeIfExist returns for it.
                    record.tmpMCCode = MasterHelper.masterName2CodeIfExist(record.MCNameCL, Controller.Constants.MasterConstants.MC_MAST);
                    break;
                case 2: // Minimum Level(Qty.)
                    // Text that does not parse, or empty text, stores 0 rather than keeping the
                    // previous value.
                    record.MinimumLevelMCWise = double.TryParse(contents, out double minLevel) ? minLevel : 0;
                    break;
                case 3: // Reorder Level(Qty.)
                    record.ReorderLevelMCWise = double.TryParse(contents, out double reorderLevel) ? reorderLevel : 0;
                    break;
                case 4: // Maximum Level(Qty.)
                    record.MaximumLevelMCWise = double.TryParse(contents, out double maxLevel) ? maxLevel : 0;
                    break;
                case 5: // Minimum Level(Days)
                    record.MinimumDaysMCWise = int.TryParse(contents, out int minDays) ? minDays : 0;
                    break;
                case 6: // Reorder Level(Days)
                    record.ReorderDaysMCWise = int.TryParse(contents, out int reorderDays) ? reorderDays : 0;
                    break;
                case 7: // Maximum Level(Days)
                    record.MaximumDaysMCWise = int.TryParse(contents, out int maxDays) ? maxDays : 0;
                    break;
            }
        }

        private void GrdMCWiseDetails_MyColEntryDone(object? sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdMCWiseDetails_KeyPress(object? sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdMCWiseDetails_KeyDown(object? sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdMCWiseDetails_ValidateRow(object? sender, BusyGrid.ValidateRowEventArgs e)
        {
            // Setting e.Cancel rejects the row. A fully blank row passes, a row with a maximum
            // level but no warehouse fails, and a warehouse already used in another row fails.
            int rowNo = e.p_RowNo;

            // Fetch from grid as validation happens before grid text changed event
            string prodCenter = grdMCWiseDetails.GetGridText(rowNo, 1)?.Trim() ?? "";
            double minLevel = 0;
            double reorderLevel = 0;
            double maxLevel = 0;
            int minDays = 0;
            int reorderDays = 0;
            int maxDays = 0;
            double.TryParse(grdMCWiseDetails.GetGridText(rowNo, 2), out minLevel);
            double.TryParse(grdMCWiseDetails.GetGridText(rowNo, 3), out reorderLevel);
            double.TryParse(grdMCWiseDetails.GetGridText(rowNo, 4), out maxLevel);
            int.TryParse(grdMCWiseDetails.GetGridText(rowNo, 5), out minDays);
            int.TryParse(grdMCWiseDetails.GetGridText(rowNo, 6), out reorderDays);
            int.TryParse(grdMCWiseDetails.GetGridText(rowNo, 7), out maxDays);

            // A fully blank row is accepted, so the user can leave empty rows while moving through
            // the grid.
            if (blankEntry(prodCenter, minLevel, reorderLevel, maxLevel, minDays, reorderDays, maxDays))
                return;

            if (incompleteEntry(prodCenter, maxLevel))
            {
                e.Cancel = true;
                e.ErrorMessage = $"Invalid Data (S.No. - {rowNo + 1})";
                // This case also shows a popup, while the duplicate case below only sets
                // e.ErrorMessage.
                Services.PopupService.Instance.FieldInvalidMsg($"Invalid Data (S.No. - {rowNo + 1})", "Validation");
                return;
            }

            if (!CommonFnc.BlankStr(prodCenter))
            {
                // Compares against the ViewModel records of every other row, using the code of
                // the warehouse entered in this row.
                if (compareUdt(rowNo, prodCenter))
                {
                    // The duplicate check reads the ViewModel records of other rows. Those rows
                    // must already have been committed through MyGridTextChanged to be seen.
                    e.Cancel = true;
                    e.ErrorMessage = "Duplicate Warehouse entry.";
                    return;
                }
            }
        }

        private void GrdMCWiseDetails_MyGotFocus(object? sender, EventArgs e)
        {
        }

        private void GrdMCWiseDetails_MyLostFocus(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// The grid has already removed the row. Removing the record at the same index keeps list
        /// indices matched to grid rows, and an index past the list end only renumbers.
        /// </summary>
        private void GrdMCWiseDetails_MyRowDeleted(object? sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            int rowNo = e.RowNo;

            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            // Remove record from list if within bounds
            if (rowNo < records.Count)
            {
                records.RemoveAt(rowNo);
            }

            // Update row numbers after deletion
            for (int i = 0; i < _gridRowCount; i++)
            {
                // Serial numbers are rewritten for all _gridRowCount rows, because every row after
                // the deleted one has shifted up by one.
                grdMCWiseDetails.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        private void GrdMCWiseDetails_MyRowChanged(object? sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdMCWiseDetails_RowColChange(object? sender, BusyGrid.RowColChangeEventArgs e)
        {
        }

        private void GrdMCWiseDetails_MyCanDeleteRow(object? sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
            // Allow deletion
        }

        /// <summary>
        /// A blank record is inserted at the same index so later records shift down with their grid
        /// rows. The index may equal Count, which appends.
        /// </summary>
        private void GrdMCWiseDetails_MyCanInsertRow(object? sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
            int rowNo = e.RowNo;

            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            // Insert new blank record at the specified position
            if (rowNo <= records.Count)
            {
                records.Insert(rowNo, new MCWiseCriticalInfo());
            }

            // _gridRowCount is incremented whether or not a record was inserted. Later loops over
            // the grid rely on it.
            _gridRowCount++;

            // Update row numbers after insertion
            for (int i = 0; i < _gridRowCount; i++)
            {
                grdMCWiseDetails.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        /// <summary>
        /// Column 0 is the serial number, which this page rewrites itself, so editing it is
        /// blocked.
        /// </summary>
        private void GrdMCWiseDetails_MyCanEditCol(object? sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Prevent editing row number column
            if (e.ColNo == 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Checks the grid before save and returns false with a message on the first problem found.
        /// It then runs validEntry on the ViewModel records for duplicates.
        /// </summary>
        private bool gridUDT2Col(out string errorMessage)
        {
            errorMessage = "";
            // Despite its name, this becomes true once a filled row has been seen. Rows are
            // scanned from the bottom, so a blank row above any filled row is an error.
            bool allBlanks = false;

            // Scanning bottom-up lets trailing blank rows pass. For example, with rows 1 and 3
            // filled and row 2 empty, row 3 sets the flag, and row 2 then fails with "Row No. - 2
            // is Blank."
            for (int row = _gridRowCount - 1; row >= 0; row--)
            {
                string prodCenter = grdMCWiseDetails.GetGridText(row, 1)?.Trim() ?? "";
                double minLevel = 0;
                double reorderLevel = 0;
                double maxLevel = 0;
                int minDays = 0;
                int reorderDays = 0;
                int maxDays = 0;
                double.TryParse(grdMCWiseDetails.GetGridText(row, 2), out minLevel);
                double.TryParse(grdMCWiseDetails.GetGridText(row, 3), out reorderLevel);
                double.TryParse(grdMCWiseDetails.GetGridText(row, 4), out maxLevel);
                int.TryParse(grdMCWiseDetails.GetGridText(row, 5), out minDays);
                int.TryParse(grdMCWiseDetails.GetGridText(row, 6), out reorderDays);
                int.TryParse(grdMCWiseDetails.GetGridText(row, 7), out maxDays);

                // This check comes before the blank check. A row with no warehouse but a nonzero
                // maximum level is reported as incomplete, never as blank.
                if (incompleteEntry(prodCenter, maxLevel))
                {
                    errorMessage = $"Data in Row No. - {row + 1} is Incomplete.";
                    return false;
                }

                if (blankEntry(prodCenter, minLevel, reorderLevel, maxLevel, minDays, reorderDays, maxDays))
                {
                    if (allBlanks)
                    {
                        errorMessage = $"Row No. - {row + 1} is Blank.";
                        return false;
                    }
                }
                else if (!CommonFnc.BlankStr(prodCenter))
                {
                    // Validate Warehouse exists in master
                    long tmpProdCenterCode = MasterHelper.masterName2CodeIfExist(prodCenter, Controller.Constants.MasterConstants.MC_MAST);
                    // The name is resolved to a code and back. A code of 0, or a code with no
                    // name, means the warehouse is not in the MC_MAST master.
                    string prodCenterName = MasterHelper.masterCode2NameIfExist(tmpProdCenterCode);

                    if (tmpProdCenterCode == 0 || CommonFnc.BlankStr(prodCenterName))
                    {
                        errorMessage = $"Warehouse in Row No. - {row + 1} does not exist.";
                        return false;
                    }
                    // A row with a valid warehouse counts as filled for the blank-gap rule.
                    allBlanks = true;
                }
                else
                {
                    // This branch covers a blank warehouse with some nonzero value other than the
                    // maximum level. It counts as filled, not blank.
                    allBlanks = true;
                }
            }

            // Errors from the grid scan return first. Duplicates are only checked once every row
            // has passed.
            if (!validEntry(out errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares every pair of non-blank ViewModel records, matching the name without regard to
        /// case and requiring the stored tmpMCCode to be equal.
        /// </summary>
        private bool validEntry(out string errorMessage)
        {
            errorMessage = "";

            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            // Check for duplicate Warehouse entries
            for (int i = 0; i < records.Count; i++)
            {
                string prodCenter1 = records[i].MCNameCL?.Trim() ?? "";
                long tmpProdCenterCode1 = records[i].tmpMCCode;

                // Blank records are not duplicates of each other
                if (CommonFnc.BlankStr(prodCenter1))
                    continue;

                for (int j = 0; j < records.Count; j++)
                {
                    if (i != j)
                    {
                        string prodCenter2 = records[j].MCNameCL?.Trim() ?? "";
                        long tmpProdCenterCode2 = records[j].tmpMCCode;

                        // Both the name and the code must match, so the same name with different
                        // stored codes is not flagged.
                        if (prodCenter1.Equals(prodCenter2, StringComparison.OrdinalIgnoreCase) &&
                            tmpProdCenterCode1 == tmpProdCenterCode2)
                        {
                            // The outer index reaches a pair first, so the lower serial number
                            // comes first, for example "Duplicate Data at S.N. 2 & 5".
                            errorMessage = $"Duplicate Data at S.N. {i + 1} & {j + 1}";
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A row is blank only when the warehouse is blank and all six numbers are zero. Unparsed
        /// cells already arrive here as 0.
        /// </summary>
        private bool blankEntry(string prodCenter, double minLevel, double reorderLevel, double maxLevel,
            int minDays, int reorderDays, int maxDays)
        {
            return CommonFnc.BlankStr(prodCenter) &&
                   CommonFnc.IfZero(minLevel) &&
                   CommonFnc.IfZero(reorderLevel) &&
                   CommonFnc.IfZero(maxLevel) &&
                   minDays == 0 &&
                   reorderDays == 0 &&
                   maxDays == 0;
        }

        /// <summary>
        /// Only the maximum quantity level is tested. A blank warehouse with only a minimum or
        /// reorder value is not incomplete here.
        /// </summary>
        private bool incompleteEntry(string prodCenter, double maxLevel)
        {
            return CommonFnc.BlankStr(prodCenter) && CommonFnc.IfNotZero(maxLevel);
        }

        /// <summary>
        /// Looks only at the warehouse cell and ignores the numeric columns.
        /// </summary>
        private bool isBlankEntry(int row)
        {
            string prodCenter = grdMCWiseDetails.GetGridText(row, 1)?.Trim();
            return CommonFnc.BlankStr(prodCenter);
        }

        /// <summary>
        /// A row with a blank warehouse counts as incomplete when any of columns 2 to 7 parses as a
        /// nonzero number. Text that does not parse is skipped.
        /// </summary>
        private bool isIncompleteEntry(int row)
        {
            string prodCenter = grdMCWiseDetails.GetGridText(row, 1)?.Trim();
            if (CommonFnc.BlankStr(prodCenter))
            {
                for (int col = 2; col <= 7; col++)
                {
                    string cellValue = grdMCWiseDetails.GetGridText(row, col)?.Trim();
                    if (!CommonFnc.BlankStr(cellValue) && double.TryParse(cellValue, out double val) && val != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when another row's ViewModel record has the same warehouse name, ignoring
        /// case, and the same code as the name entered in currentRow.
        /// </summary>
        private bool compareUdt(int currentRow, string prodCenter)
        {
            if (CommonFnc.BlankStr(prodCenter)) return false;

            List<MCWiseCriticalInfo> records = vm.MCWiseCriticalLevels;

            // Ensure we have enough records
            while (records.Count <= currentRow)
            {
                // The list is padded up to currentRow so index checks line up with grid rows, as
                // in the text-changed handler.
                records.Add(new MCWiseCriticalInfo());
            }

            // The code is looked up from the entered text, because the grid cell may not have been
            // committed to the record yet.
            long currentProdCenterCode = MasterHelper.masterName2CodeIfExist(prodCenter, Controller.Constants.MasterConstants.MC_MAST);

            for (int row = 0; row < _gridRowCount; row++)
            {
                // Rows past the end of the record list have never been committed, so they are
                // skipped.
                if (row != currentRow && row < records.Count)
                {
                    string otherProdCenter = records[row].MCNameCL?.Trim() ?? "";
                    long otherProdCenterCode = records[row].tmpMCCode;

                    // Blank names are skipped, so padding records never count as duplicates.
                    if (!CommonFnc.BlankStr(otherProdCenter) &&
                        otherProdCenter.Equals(prodCenter, StringComparison.OrdinalIgnoreCase) &&
                        otherProdCenterCode == currentProdCenterCode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
