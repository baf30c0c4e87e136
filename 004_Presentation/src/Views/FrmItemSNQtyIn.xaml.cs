/*
 * Shows a WPF page where the user enters one serial number per row for an item quantity, and each
 * row also holds alternate quantity, MRP, sale price and up to ten description fields. The
 * constructor builds the grid columns from company settings and records their indices, then
 * subscribes to grid and view-model events. Grid edits flow one way into the view model through
 * UpdateSerialDetailFromGrid and OnColumnEntryDone. After view-model commands run, the page
 * rewrites the affected rows through RefreshRowFromViewModel or RefreshGridFromViewModel. Column
 * visibility, editability and header text follow the view model's Show flags, ItemSNDescLines and
 * the stored input data. Function keys map to view-model commands, and while the embedded
 * auto-generation page is open in its overlay, only F2 and Escape reach that page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;
using Presentation.Services;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using ControllerConstants = Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Serial Number Input Page (Converted to WPF Page for Frame Navigation)
    /// </summary>
    public partial class FrmItemSNQtyIn : System.Windows.Controls.Page
    {
        #region Fields

        /// <summary>
        /// Assigned in every constructor before anything else uses it; handlers still guard with
        /// null checks or the null-forgiving operator.
        /// </summary>
        private ItemSNQtyInViewModel? _vm;
        /// <summary>
        /// Last grid row reported by text, entry-done or row-changed events; F7, Alt+F7 and F9 act
        /// on this row.
        /// </summary>
        private int _currentRow = 0;

        // Stored input/item data for column header updates
        private ItemSerialNoInputDTO? _inputData;
        /// <summary>
        /// Kept only so UpdateColumnVisibility can build the MRP and Sales Price headers; both stay
        /// null until SetData or a data-taking constructor runs.
        /// </summary>
        private ItemDTO? _itemMast;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public FrmItemSNQtyIn()
        {
            // Must run first so that GrdSerialDetails, TxtWarrantyMonths and the other named XAML
            // elements exist before the setup calls below touch them.
            InitializeComponent();
            ThemeManager.Attach(this);

            // Initialize ViewModel
            _vm = new ItemSNQtyInViewModel();
            // Set before any data is loaded so XAML bindings resolve against this view model.
            this.DataContext = _vm;

            // Order matters: setupSerialDetailsGrid assigns the column index fields that later
            // refresh, visibility and edit checks depend on.
            initializeControls();
            setupSerialDetailsGrid();
            wireUpViewModelEvents();

            // Focus is set in Loaded rather than here because the grid's inner visual tree does
            // not exist yet.
            this.Loaded += Page_Loaded;
        }

        /// <summary>
        /// Constructor with master repository for item lookup
        /// </summary>
        /// <param name="masterRepository">Repository for master data lookups</param>
        public FrmItemSNQtyIn(IMasterServiceRepository masterRepository)
        {
            // Same sequence as the default constructor, except the view model receives the
            // repository for item lookups.
            InitializeComponent();
            ThemeManager.Attach(this);

            // Initialize ViewModel with repository
            _vm = new ItemSNQtyInViewModel(masterRepository);
            this.DataContext = _vm;

            initializeControls();
            setupSerialDetailsGrid();
            wireUpViewModelEvents();

            this.Loaded += Page_Loaded;
        }

        /// <summary>
        /// Constructor with all required parameters
        /// </summary>
        public FrmItemSNQtyIn(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig) : this()
        {
            // The ": this()" chain has already run the default constructor, so the view model here
            // has no repository.
            _inputData = input;
            _itemMast = itemMast;

            // The grid is refreshed only after the view model has its data, so that rows exist for
            // every SerialDetails entry; visibility comes last so that headers can use _inputData.
            _vm?.SetData(input, itemMast, vchConfig);
            RefreshGridFromViewModel();
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Constructor with input parameters and master repository
        /// </summary>
        /// <param name="input">Serial number input data</param>
        /// <param name="itemMast">Item master DTO</param>
        /// <param name="vchConfig">Voucher configuration</param>
        /// <param name="masterRepository">Repository for master data lookups</param>
        public FrmItemSNQtyIn(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig,
            IMasterServiceRepository masterRepository)
        {
            // Repeats the full initialisation instead of chaining, because the repository has to
            // reach the view-model constructor.
            InitializeComponent();
            ThemeManager.Attach(this);

            // Initialize ViewModel with repository
            _vm = new ItemSNQtyInViewModel(masterRepository);
            this.DataContext = _vm;

            initializeControls();
            setupSerialDetailsGrid();
            wireUpViewModelEvents();

            this.Loaded += Page_Loaded;

            _inputData = input;
            _itemMast = itemMast;

            // _vm was assigned just above, so no null-conditional is needed here.
            _vm.SetData(input, itemMast, vchConfig);
            RefreshGridFromViewModel();
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Page Loaded event handler
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Post focus to grid after layout is complete to avoid
            // ContextQueryAccessibilityHelper COM errors.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // GrdSerialDetails wraps an inner DataGrid; findChild walks its visual tree to
                // reach it.
                var grid = findChild<System.Windows.Controls.DataGrid>(GrdSerialDetails);
                // Needs at least one row, and more columns than the serial column index (1), so
                // that the cell lookup below stays in range.
                if (grid != null && grid.Items.Count > 0 && grid.Columns.Count > _colSerialNo)
                {
                    grid.Focus();
                    // Puts the caret on row 0 of the serial number column and makes that the only
                    // selected cell.
                    grid.CurrentCell = new System.Windows.Controls.DataGridCellInfo(grid.Items[0], grid.Columns[_colSerialNo]);
                    grid.SelectedCells.Clear();
                    grid.SelectedCells.Add(grid.CurrentCell);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Find a child element of a specific type in the visual tree
        /// </summary>
        private static T? findChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search: each child is tested before its own subtree, so the first
            // matching element in pre-order wins; returns null when the tree holds no element of
            // type T.
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    return match;

                var result = findChild<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize custom controls
        /// </summary>
        private void initializeControls()
        {
            // Warranty months: numeric only
            TxtWarrantyMonths.BoxType = Presentation.Controls.QuaraNex.Types.Numeric;
            // Limits warranty entry to three numeric characters.
            TxtWarrantyMonths.MaxChar = 3;
        }

        /// <summary>
        /// Setup the serial details grid with columns.
        /// </summary>
        private void setupSerialDetailsGrid()
        {
            int descLines = ControllerConstants.CompSettings.ItemSNDescLines;

            // Build column list dynamically from config
            var columns = new List<GridColDef>();
            // Parallel to columns but without the "#" entry: columns ends with 15 entries and
            // editors with 14, so editors line up by position with the range passed to
            // LoadColumns.
            var editors = new List<QuaraNex>();

            // Column 0: Serial row number (fixed)
            columns.Add(new GridColDef { Name = "#", Width = 60 });

            // Column 1: Serial Number (always visible)
            _colSerialNo = 1;
            // Indices count the fixed "#" column as 0, the same numbering SetGridText and the grid
            // events use.
            columns.Add(new GridColDef
            {
                Name = "Item Serial Number",
                Width = 170,
                EditorType = "QuaraNex",
                Hint = "Enter serial number",
                HasList = false,
                BoxType = Presentation.Controls.QuaraNex.Types.Alphanum,
                MaxChar = 50
            });
            editors.Add(new QuaraNex
            {
                Hint = "Enter serial number",
                BoxType = Presentation.Controls.QuaraNex.Types.Alphanum,
                MaxChar = 50
            });

            // Column 2: Alt Qty
            _colAltQty = 2;
            columns.Add(new GridColDef
            {
                Name = "Alt Qty",
                Width = 90,
                EditorType = "QuaraNex",
                Hint = "0",
                HasList = false,
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 10
            });
            editors.Add(new QuaraNex
            {
                Hint = "0",
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 10
            });

            // Column 3: MRP
            _colMRP = 3;
            columns.Add(new GridColDef
            {
                Name = "MRP",
                Width = 100,
                EditorType = "QuaraNex",
                Hint = "0.00",
                HasList = false,
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 15
            });
            editors.Add(new QuaraNex
            {
                Hint = "0.00",
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 15
            });

            // Column 4: Sale Price
            _colSalePrice = 4;
            columns.Add(new GridColDef
            {
                Name = "Sale Price",
                Width = 100,
                EditorType = "QuaraNex",
                Hint = "0.00",
                HasList = false,
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 15
            });
            editors.Add(new QuaraNex
            {
                Hint = "0.00",
                BoxType = Presentation.Controls.QuaraNex.Types.Numeric,
                MaxChar = 15
            });

            // Columns 5+: Description columns (always 10; visibility follows ItemSNDescLines)
            _colDesc1 = 5;
            // All ten description columns are always created, so indices 5 to 14 never shift;
            // UpdateColumnVisibility hides the ones beyond ItemSNDescLines.
            for (int i = 1; i <= 10; i++)
            {
                // The settings arrays are read from index 1 to 10, and element 0 is never used; a
                // null array, a too-short array or an empty entry falls back to "Description i".
                string descName = ControllerConstants.CompSettings.ItemSNDesc != null && i < ControllerConstants.CompSettings.ItemSNDesc.Length
                    && !string.IsNullOrEmpty(ControllerConstants.CompSettings.ItemSNDesc[i])
                    ? ControllerConstants.CompSettings.ItemSNDesc[i]
                    : $"Description {i}";

                // Get column width from settings (ItemSNDescWidth contains Word twips)
                int descColWidth = 115; // Default width
                if (ControllerConstants.CompSettings.ItemSNDescWidth != null &&
                    i < ControllerConstants.CompSettings.ItemSNDescWidth.Length &&
                    ControllerConstants.CompSettings.ItemSNDescWidth[i] > 0)
                {
                    // Word twips to display pixels: divide by 15
                    descColWidth = (int)(ControllerConstants.CompSettings.ItemSNDescWidth[i] / 15.0f);
                    if (descColWidth < 50) descColWidth = 50;
                    if (descColWidth > 300) descColWidth = 300;
                }

                columns.Add(new GridColDef
                {
                    Name = descName,
                    Width = descColWidth,
                    EditorType = "QuaraNex",
                    Hint = "",
                    HasList = false,
                    BoxType = Presentation.Controls.QuaraNex.Types.Alphanum,
                    MaxChar = 50
                });
                editors.Add(new QuaraNex
                {
                    Hint = "",
                    BoxType = Presentation.Controls.QuaraNex.Types.Alphanum,
                    MaxChar = 50
                });
            }

            // Calculate grid width
            double totalWidth = 0;
            // With every default width this is 60+170+90+100+100+10×115 = 1670, so GridWidth
            // becomes 1690.
            foreach (var col in columns)
            {
                totalWidth += col.Width;
            }

            // Configure grid
            GrdSerialDetails.FixedCols = 1;
            // The extra 20 is padding beyond the column sum; UpdateColumnVisibility later passes
            // the same 20 to RefreshGridWidth.
            GrdSerialDetails.GridWidth = totalWidth + 20;
            GrdSerialDetails.GridHeight = 337;

            // Load columns (skip first "#" column which is handled by FixedCols)
            if (columns.Count > 1)
            {
                // GetRange(1, 14) loads the serial, quantity, price and description columns; the
                // "#" column is the grid's fixed column and is set up separately below.
                GrdSerialDetails.LoadColumns(columns.GetRange(1, columns.Count - 1));
            }

            // Configure row number column
            GrdSerialDetails.SetColumnHeader(0, "#");
            GrdSerialDetails.SetColumnWidth(0, 60);

            // Assign editors
            GrdSerialDetails.AssignEditors(editors);

            // Wire up grid events
            GrdSerialDetails.MyGridTextChanged += grdSerialDetails_MyGridTextChanged;
            // Entry-done drives view-model recalculation and focus, ValidateRow can block leaving
            // a row, and MyCanEditCol blocks hidden columns.
            GrdSerialDetails.MyColEntryDone += grdSerialDetails_MyColEntryDone;
            GrdSerialDetails.ValidateRow += grdSerialDetails_ValidateRow;
            GrdSerialDetails.ValidateCol += grdSerialDetails_ValidateCol;
            GrdSerialDetails.MyRowDeleted += grdSerialDetails_MyRowDeleted;
            GrdSerialDetails.MyRowChanged += grdSerialDetails_MyRowChanged;
            GrdSerialDetails.MyCanEditCol += grdSerialDetails_MyCanEditCol;
        }

        /// <summary>
        /// Wire up ViewModel events
        /// </summary>
        private void wireUpViewModelEvents()
        {
            // Every constructor assigns _vm before this call, so the guard only protects against
            // future misuse.
            if (_vm == null) return;

            _vm.RequestClose += OnViewModelRequestClose;
            _vm.ShowMessage += OnViewModelShowMessage;
            _vm.AskConfirmation += OnViewModelAskConfirmation;
            _vm.PropertyChanged += OnViewModelPropertyChanged;
            _vm.RequestOpenAutoGenPopup += OnViewModelRequestOpenAutoGenPopup;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set data for the page
        /// </summary>
        /// <param name="input">Serial number input data</param>
        /// <param name="itemMast">Item master DTO</param>
        /// <param name="vchConfig">Voucher configuration</param>
        public void SetData(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig)
        {
            // Public entry used after the parameterless constructor: it stores data for the
            // headers, loads the view model, then refreshes rows and columns in the same order as
            // the data constructors.
            _inputData = input;
            _itemMast = itemMast;

            _vm?.SetData(input, itemMast, vchConfig);
            RefreshGridFromViewModel();
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Get serial number data after user confirmation
        /// </summary>
        public List<ItemSerialNoDataDTO>? GetData(out ItemSerialNoInputDTO? updatedInput)
        {
            // updatedInput is produced by the view model alongside the serial list; _vm is assumed
            // non-null.
            return _vm!.GetData(out updatedInput);
        }

        /// <summary>
        /// Check if entry was completed successfully
        /// </summary>
        public bool EntryDone => _vm?.EntryDone ?? false;

        #endregion

        #region Grid Event Handlers

        /// <summary>
        /// Records position and forwards raw cell text to the view model; the grid is not rewritten
        /// here, so values the view model derives appear only on a later row refresh.
        /// </summary>
        private void grdSerialDetails_MyGridTextChanged(object? sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Sync grid TEXT -> view model SerialDetails (one-directional)
            int rowIndex = e.p_Row;
            int colIndex = e.p_Col;
            string text = e.p_Contents;

            _currentRow = rowIndex;
            _currentCol = colIndex;

            if (_vm == null) return;
            _vm.UpdateSerialDetailFromGrid(rowIndex, colIndex, text);
        }

        private void grdSerialDetails_MyColEntryDone(object? sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            int rowIndex = e.p_Row;
            int colIndex = e.p_Col;

            // Only the row is tracked here; the view model recalculates and the row is redrawn
            // before validation runs.
            _currentRow = rowIndex;

            if (_vm == null) return;

            // Update ViewModel (CHANGE -> QTYCHANGE -> LOSTFOCUS)
            _vm.OnColumnEntryDone(rowIndex, colIndex);

            // Refresh affected row
            RefreshRowFromViewModel(rowIndex);

            // Validate on serial number column exit
            if (colIndex == 1) // Serial No column
            {
                var validationResult = _vm.ValidateRow(rowIndex);
                if (!validationResult.Success)
                {
                    PopupService.Instance.ShowWarning("Validation Error", validationResult.Message, null);
                }
            }

            // Check if fully adjusted after editing the last editable column
            if (colIndex == lastEditableSerialColumn() && _vm.isFullyAdjusted())
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BtnOk.Focus();
                    Keyboard.Focus(BtnOk);
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Returns the column index of the last visible editable column.
        /// </summary>
        private int lastEditableSerialColumn()
        {
            // Checked from the rightmost column group leftwards. Example: descriptions shown with
            // ItemSNDescLines 3 gives 5+3-1 = 7; a setting of 12 is capped to 10, giving 14. With
            // no optional column shown, the serial column is returned.
            if (_vm!.ShowDescriptionColumns && _colDesc1 >= 0 && ControllerConstants.CompSettings.ItemSNDescLines > 0)
                return _colDesc1 + Math.Min(ControllerConstants.CompSettings.ItemSNDescLines, 10) - 1;
            if (_vm.ShowSalePriceColumn && _colSalePrice >= 0)
                return _colSalePrice;
            if (_vm.ShowMRPColumn && _colMRP >= 0)
                return _colMRP;
            if (_vm.ShowAltQtyColumn && _colAltQty >= 0)
                return _colAltQty;
            return _colSerialNo;
        }

        /// <summary>
        /// Setting Cancel keeps the user on the failing row after the warning is shown.
        /// </summary>
        private void grdSerialDetails_ValidateRow(object? sender, BusyGrid.ValidateRowEventArgs e)
        {
            int rowIndex = e.p_RowNo;

            if (_vm == null) return;

            var result = _vm.ValidateRow(rowIndex);
            if (!result.Success)
            {
                PopupService.Instance.ShowWarning("Validation Error", result.Message, null);
                e.Cancel = true;
            }
        }

        private void grdSerialDetails_ValidateCol(object? sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        /// <summary>
        /// The grid has already removed its row; the view model deletes the same index and the
        /// whole grid is redrawn so that row numbers and contents line up again.
        /// </summary>
        private void grdSerialDetails_MyRowDeleted(object? sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // e.RowNo is the row that was deleted
            if (_vm?.DeleteRowCommand?.CanExecute(e.RowNo) == true)
            {
                _vm.DeleteRowCommand.Execute(e.RowNo);
                RefreshGridFromViewModel();
            }
        }

        /// <summary>
        /// Keeps the view model's notion of the current row in step with the grid for row-based
        /// commands.
        /// </summary>
        private void grdSerialDetails_MyRowChanged(object? sender, BusyGrid.MyRowChangedEventArgs e)
        {
            _currentRow = e.NewRowNo;
            _vm?.SetCurrentGridRow(e.NewRowNo);
        }

        /// <summary>
        /// Starts at the serial number column and is updated from text-change events.
        /// </summary>
        private int _currentCol = 1; // Track current column

        // Column indices (cached during setupSerialDetailsGrid)
        private int _colSerialNo = 1;
        /// <summary>
        /// -1 marks an unassigned index; setupSerialDetailsGrid sets all of these during
        /// construction.
        /// </summary>
        private int _colAltQty = -1;
        private int _colMRP = -1;
        private int _colSalePrice = -1;
        private int _colDesc1 = -1;

        /// <summary>
        /// Cancels entry into any column the view model currently hides. Example: column 8 gives
        /// descIndex 8-5+1 = 4, so with ItemSNDescLines 3 it is blocked even when descriptions are
        /// shown.
        /// </summary>
        private void grdSerialDetails_MyCanEditCol(object? sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Prevent editing of hidden columns
            int colNo = e.ColNo;

            if (colNo == _colAltQty && !_vm!.ShowAltQtyColumn)
            {
                e.Cancel = true;
                return;
            }
            if (colNo == _colMRP && !_vm!.ShowMRPColumn)
            {
                e.Cancel = true;
                return;
            }
            if (colNo == _colSalePrice && !_vm!.ShowSalePriceColumn)
            {
                e.Cancel = true;
                return;
            }
            if (colNo >= _colDesc1 && colNo < (_colDesc1 + 10))
            {
                int descIndex = colNo - _colDesc1 + 1; // 1-based
                if (!_vm!.ShowDescriptionColumns || descIndex > ControllerConstants.CompSettings.ItemSNDescLines)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        #endregion

        #region ViewModel Event Handlers

        private void OnViewModelRequestClose(object? sender, bool result)
        {
            // Page mode: navigation is handled externally
        }

        /// <summary>
        /// View-model messages are shown as info popups under a fixed title.
        /// </summary>
        private void OnViewModelShowMessage(object? sender, string message)
        {
            PopupService.Instance.ShowInfo("Serial Number Input", message, null);
        }

        /// <summary>
        /// The view model waits on this answer: the handler returns the user's Yes/No choice
        /// directly to it.
        /// </summary>
        private bool OnViewModelAskConfirmation(string message, string? title)
        {
            return PopupService.Instance.AskYesNo(message, title);
        }

        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any Show flag change redoes all visibility and headers; CanEditGrid enables or
            // disables the whole grid control.
            switch (e.PropertyName)
            {
                case nameof(ItemSNQtyInViewModel.ShowAltQtyColumn):
                case nameof(ItemSNQtyInViewModel.ShowMRPColumn):
                case nameof(ItemSNQtyInViewModel.ShowSalePriceColumn):
                case nameof(ItemSNQtyInViewModel.ShowDescriptionColumns):
                    UpdateColumnVisibility();
                    break;
                case nameof(ItemSNQtyInViewModel.CanEditGrid):
                    GrdSerialDetails.IsEnabled = _vm!.CanEditGrid;
                    break;
            }
        }

        /// <summary>
        /// Handle RequestOpenAutoGenPopup event from ViewModel.
        /// Opens ItemSNAutoGen as an embedded nested popup (no separate Window).
        /// </summary>
        private void OnViewModelRequestOpenAutoGenPopup(object? sender, GenerateSerialNoEventArgs e)
        {
            // Copy the current entry for the auto-gen page
            var currentEntry = new ItemSerialNoInput
            {
                ItemName = e.Input.ItemName,
                ItemAlias = e.Input.ItemAlias,
                MCName = e.Input.MCName,
                MainCurUnitName = e.Input.MainCurUnitName,
                AltCurUnitName = e.Input.AltCurUnitName,
                AltCurUnitReq = e.Input.AltCurUnitReq,
                MainQty = e.Input.MainQty,
                AltQty = e.Input.AltQty,
                ConFactor = e.Input.ConFactor,
                ItemMRP = e.Input.ItemMRP,
                SalesPrice = e.Input.SalesPrice,
                tmpItemCode = (int)e.Input.tmpItemCode,
                tmpMCCode = (int)e.Input.tmpMCCode,
                tmpVchCode = (int)e.Input.tmpVchCode,
                VchType = e.Input.VchType,
                VchNo = e.Input.VchNo,
                VchDate = e.Input.VchDate
            };
            // The last-serial history is converted only when it has entries; otherwise
            // currentEntry keeps its own default for LastSerialNo.
            if (e.Input.LastSerialNo != null && e.Input.LastSerialNo.Count > 0)
            {
                currentEntry.LastSerialNo = e.Input.LastSerialNo.Select(s => new ItemSerialNoDetail
                {
                    SerialNo = s.SerialNo,
                    AltQty = s.AltQty,
                    MRP = s.MRP,
                    SalesPrice = s.SalesPrice,
                    AutoSrNo = (int)s.AutoSrNo
                }).ToList();
            }

            // Current row's serial data
            var currentSerialData = new ItemSerialNoDetail
            {
                SerialNo = e.SerialData?.SerialNo ?? "",
                AltQty = e.SerialData?.AltQty ?? 0,
                MRP = e.SerialData?.MRP ?? 0,
                SalesPrice = e.SerialData?.SalesPrice ?? 0
            };
            // Row 0 uses its own data as the starting point; any later row starts from the
            // previous view-model row, with its texts parsed by text2Dbl. Example: CurrentRow 3
            // reads SerialDetails[2]. If that index is missing, the value stays null.
            ItemSerialNoDetail? cumulativeData = null;
            if (e.CurrentRow == 0)
            {
                cumulativeData = currentSerialData;
            }
            else if (e.CurrentRow > 0 && _vm!.SerialDetails.Count > (e.CurrentRow - 1))
            {
                var prevRow = _vm.SerialDetails[e.CurrentRow - 1];
                cumulativeData = new ItemSerialNoDetail
                {
                    SerialNo = prevRow.ItemSerialNumber ?? "",
                    AltQty = CommonFnc.text2Dbl(prevRow.AltQty),
                    MRP = CommonFnc.text2Dbl(prevRow.MRP),
                    SalesPrice = CommonFnc.text2Dbl(prevRow.SalePrice)
                };
            }

            // Create ItemSNAutoGen page with current mode context
            var autoGenPage = new ItemSNAutoGen();
            // The auto-gen page receives a 1-based row number, so CurrentRow 0 is passed as 1.
            autoGenPage.ViewModel.SetData(currentSerialData, e.CurrentRow + 1, cumulativeData, currentEntry);

            // Set IsPopupMode = true so auto-gen returns data On Ok without SerialDone
            autoGenPage.ViewModel.IsPopupMode = true;

            // Mark nested popup as open to suppress parent key handling
            _isNestedPopupOpen = true;
            // Both flags are needed: the page flag steers OnPreviewKeyDown and HandleNestedEscape,
            // while the view-model flag is set for the view model's own use.
            _vm!.IsNestedPopupOpen = true;

            // Display inside embedded nested popup Frame
            NestedPopupFrame.Content = autoGenPage;
            // The auto-gen page is shown inside this page's overlay Frame instead of a separate
            // window.
            NestedPopupOverlay.Visibility = Visibility.Visible;

            // Wire RequestClose for auto-close on loop completion
            autoGenPage.ViewModel.RequestClose += (s, args) =>
            {
                // Close nested overlay & prevent recursion
                closeNestedPopup();

                // Process result on close
                if (autoGenPage.ViewModel.EntryDone)
                {
                    // The overlay is closed before the result is read; the result is applied to
                    // the row captured when the popup opened, and then every row is redrawn.
                    var result = autoGenPage.ViewModel.GetData();
                    // Call new handler with current row
                    _vm.HandleAutoGenPopupResult(result, e.CurrentRow);
                    RefreshGridFromViewModel();
                }

                // Restore focus to the generate button
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Posted at Input priority so focus moves only after the overlay has
                    // collapsed.
                    BtnGenerateSerialNo.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// Tracks whether nested popup is open to suppress parent key handling
        /// </summary>
        private bool _isNestedPopupOpen = false;

        /// <summary>
        /// Shared cleanup logic for closing the embedded nested popup.
        /// </summary>
        private void closeNestedPopup()
        {
            // Clears both open flags and detaches the auto-gen page; this path does not read any
            // result, so closing with the X button discards it.
            _isNestedPopupOpen = false;
            _vm!.IsNestedPopupOpen = false;
            NestedPopupFrame.Content = null;
            NestedPopupOverlay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// X button (title bar close) handler for the popup.
        /// </summary>
        private void BtnCloseNestedPopup_Click(object sender, RoutedEventArgs e)
        {
            closeNestedPopup();
        }

        /// <summary>
        /// Handle Escape key for the embedded nested popup. Called by MainWindow
        /// so it can decide whether to route the key here.
        /// </summary>
        public bool HandleNestedEscape()
        {
            // Returns true whenever the auto-gen page is open, even if Quit cannot execute, so the
            // caller treats Escape as consumed.
            if (_isNestedPopupOpen && NestedPopupFrame.Content is ItemSNAutoGen autoGenPage)
            {
                var cmd = autoGenPage.ViewModel.QuitCommand;
                if (cmd?.CanExecute(null) == true)
                    cmd.Execute(null);
                return true;
            }
            return false;
        }

        #endregion

        #region Key Handling

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Base handling runs first; this override only marks keys handled when a command
            // actually ran, except for Alt+F7.
            base.OnPreviewKeyDown(e);

            // Alt combinations arrive as Key.System with the real key in SystemKey, so Alt+F7 and
            // Alt+M are matched on the unwrapped key.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var isAltPressed = e.Key == Key.System || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;

            // When nested popup is open, route F2/Escape to nested page
            if (_isNestedPopupOpen)
            {
                // While the popup is open, only F2 (without Alt) and Escape are forwarded; the
                // return below stops every parent shortcut, and other keys are left unhandled.
                if (NestedPopupFrame.Content is ItemSNAutoGen autoGenPage)
                {
                    if (key == Key.F2 && !isAltPressed)
                    {
                        var cmd = autoGenPage.ViewModel.OkCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            e.Handled = true;
                        }
                    }
                    else if (key == Key.Escape)
                    {
                        var cmd = autoGenPage.ViewModel.QuitCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            e.Handled = true;
                        }
                    }
                }
                return; // Don't route parent keys when popup is open
            }

            switch (key)
            {
                case Key.F2:  // OK / Save
                    // Commits the value still in the active cell editor before OkCommand checks
                    // the rows.
                    GrdSerialDetails?.ForceCommitCurrentEditor();
                    {
                        var cmd = _vm!.OkCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.F7:  // Alt+F7 — Generate Serial No; F7 — Pick Last
                    if (isAltPressed)
                    {
                        var cmd = _vm!.GenerateNextSerialNoCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            // Generation affects only the current row, so only that row is
                            // redrawn.
                            RefreshRowFromViewModel(_currentRow);
                        }
                        // Alt+F7 is this popup's key even when nothing can be generated (the window's Alt+F7 opens a journal voucher).
                        e.Handled = true;
                    }
                    else
                    {
                        // Plain F7 is marked handled only when a last serial number could be
                        // picked.
                        var cmd = _vm!.PickLastSerialNoCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            RefreshRowFromViewModel(_currentRow);
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.F9:  // Delete Row
                    {
                        var cmd = _vm!.DeleteRowCommand;
                        // The tracked row is passed as the command parameter; the full redraw
                        // renumbers the remaining rows.
                        if (cmd?.CanExecute(_currentRow) == true)
                        {
                            cmd.Execute(_currentRow);
                            RefreshGridFromViewModel();
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.M:  // Alt+M - Switch to manual mode
                    if (isAltPressed)
                    {
                        // Alt+M only; a plain M keystroke falls through to the grid editor as
                        // normal typing.
                        var cmd = _vm!.SwitchToManualCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            e.Handled = true;
                        }
                    }
                    break;
                case Key.Escape:  // Cancel
                    {
                        // Escape reaches CancelCommand only when no nested popup is open, because
                        // that case returned earlier.
                        var cmd = _vm!.CancelCommand;
                        if (cmd?.CanExecute(null) == true)
                        {
                            cmd.Execute(null);
                            e.Handled = true;
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Grid Refresh

        /// <summary>
        /// Refresh entire grid from ViewModel data
        /// </summary>
        public void RefreshGridFromViewModel()
        {
            if (_vm == null) return;

            // Grid rows are only ever added here; rows beyond the view-model count are neither
            // removed nor rewritten.
            int currentRows = GrdSerialDetails.RowCount;
            int vmRows = _vm.SerialDetails.Count;

            // Add missing rows
            if (vmRows > currentRows)
            {
                GrdSerialDetails.AddRows(vmRows - currentRows);
            }

            // Refresh all rows
            for (int i = 0; i < _vm.SerialDetails.Count; i++)
            {
                RefreshRowFromViewModel(i);
            }
        }

        /// <summary>
        /// Refresh a single row from ViewModel data.
        /// </summary>
        private void RefreshRowFromViewModel(int rowIndex)
        {
            // Out-of-range indices, including a -1 from an unset row, are ignored silently.
            if (_vm == null || rowIndex < 0 || rowIndex >= _vm.SerialDetails.Count)
                return;

            var svm = _vm.SerialDetails[rowIndex];

            // Column 0 shows a 1-based row number: row index 0 displays "1".
            GrdSerialDetails.SetGridText(rowIndex, 0, (rowIndex + 1).ToString());
            GrdSerialDetails.SetGridText(rowIndex, _colSerialNo, svm.ItemSerialNumber ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colAltQty, svm.AltQty ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colMRP, svm.MRP ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colSalePrice, svm.SalePrice ?? "");
            // All ten description cells are written even when hidden, so the text is already in
            // place if the columns are shown later.
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1, svm.Description1 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 1, svm.Description2 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 2, svm.Description3 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 3, svm.Description4 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 4, svm.Description5 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 5, svm.Description6 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 6, svm.Description7 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 7, svm.Description8 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 8, svm.Description9 ?? "");
            GrdSerialDetails.SetGridText(rowIndex, _colDesc1 + 9, svm.Description10 ?? "");
        }

        /// <summary>
        /// Update column visibility based on ViewModel flags.
        /// Also updates grid width and column header text.
        /// </summary>
        public void UpdateColumnVisibility()
        {
            // Also called from SetData and the data constructors, so headers are rebuilt each time
            // input data changes.
            if (_vm == null) return;

            GrdSerialDetails.SetColumnVisible(_colAltQty, _vm.ShowAltQtyColumn);
            GrdSerialDetails.SetColumnVisible(_colMRP, _vm.ShowMRPColumn);
            GrdSerialDetails.SetColumnVisible(_colSalePrice, _vm.ShowSalePriceColumn);

            // Description columns
            for (int i = 0; i < 10; i++)
            {
                int colIdx = _colDesc1 + i;
                // Example: with ItemSNDescLines 4, loop indices 0 to 3 (columns 5 to 8) are shown
                // and 4 to 9 are hidden; all ten are hidden when the description flag is off.
                bool show = _vm.ShowDescriptionColumns && (i + 1) <= ControllerConstants.CompSettings.ItemSNDescLines;
                GrdSerialDetails.SetColumnVisible(colIdx, show);
            }

            // Update column header text with unit names
            if (_inputData != null)
            {
                string warnUnitName;
                // The sale price header uses the alternate unit only when setting 1 applies and
                // the item requires an alternate unit; in every other case it uses the main unit.
                if (_inputData.DefaultPricesAppliedOnSales == 1 && _inputData.AltCurUnitReq)
                    warnUnitName = _inputData.AltCurUnitName;
                else
                    warnUnitName = _inputData.MainCurUnitName;

                string mrpUnitSuffix = "";
                if (_itemMast != null)
                {
                    // No unit suffix when DefaultPricesAppliedOnSales==1, OR ==2 with zero sale price and non-zero SalePriceDU
                    bool primaryUnit = _inputData.DefaultPricesAppliedOnSales == 1 ||
                        (_inputData.DefaultPricesAppliedOnSales == 2 &&
                        CommonFnc.ifZero(_itemMast.SalePrice) && !CommonFnc.ifZero(_itemMast.SalePriceDU));
                    if (!primaryUnit)
                        mrpUnitSuffix = " (" + _inputData.MainCurUnitName + ")";
                }
                else
                {
                    // Without an item master, the main-unit suffix is always added.
                    mrpUnitSuffix = " (" + _inputData.MainCurUnitName + ")";
                }

                GrdSerialDetails.SetColumnHeader(_colMRP, "MRP" + mrpUnitSuffix);
                GrdSerialDetails.SetColumnHeader(_colSalePrice, "Sales Price (" + warnUnitName + ")");
            }

            // Update grid width so auto-fit computes correctly
            GrdSerialDetails.RefreshGridWidth(20);
        }

        #endregion

    }
}
