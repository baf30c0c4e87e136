/*
 * Builds a page of four entry grids for the sub-details of a stock line: parameters, MRP, batch
 * and serial number. Each grid has seven numbered rows behind a fixed "#" column. Every
 * constructor makes a view model, sets it as DataContext and builds all four grids, whatever form
 * type is passed. Outside popup mode, the view model's RequestClose is wired to navigate back.
 * Loaded and Unloaded attach and detach a handler on the hosting window's Deactivated event.
 */
using System;
using System.Windows;
using Controller.Enum;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Physical Stock Sub-Details form - Sub Details popup for Stock Adjustment/Physical Stock Entry
    /// </summary>
    public partial class FrmPhyStkSubDet : System.Windows.Controls.Page
    {
        /// <summary>
        /// Created once per constructor and never replaced, so DataContext and the RequestClose
        /// subscription always refer to the same instance.
        /// </summary>
        private FrmPhyStkSubDetViewModel viewModel;

        /// <summary>
        /// Default constructor
        /// </summary>
        public FrmPhyStkSubDet()
        {
            // InitializeComponent must run first, because it assigns the named grids
            // (GrdParameter, GrdMRP, GrdBatch, GrdSerialNo) that SetupAllGrids touches; calling
            // the setup earlier would dereference null fields.
            InitializeComponent();
            viewModel = new FrmPhyStkSubDetViewModel();
            this.DataContext = viewModel;
            // IsPopupMode is read after construction, so the parameterless view model decides its
            // own default. In popup mode no handler is added here, so raising RequestClose does
            // not change the navigation stack.
            if (!viewModel.IsPopupMode) viewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Setup grids
            SetupAllGrids();

            // Wire up window events when loaded
            this.Loaded += FrmPhyStkSubDet_Loaded;
            // Unloaded is paired with Loaded so the Deactivated subscription made on load is
            // undone when the page leaves the visual tree.
            this.Unloaded += FrmPhyStkSubDet_Unloaded;
        }

        /// <summary>
        /// Constructor with form type (Parameter, MRP, Batch, or SerialNo)
        /// </summary>
        public FrmPhyStkSubDet(PhyStkSubDetFormType formType, bool isPopupMode = false)
        {
            InitializeComponent();
            // Only the view model receives formType and isPopupMode; the grid layout built below
            // is identical for every form type.
            viewModel = new FrmPhyStkSubDetViewModel(formType, isPopupMode);
            this.DataContext = viewModel;
            if (!viewModel.IsPopupMode) viewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Setup grids
            SetupAllGrids();

            // Wire up window events when loaded
            this.Loaded += FrmPhyStkSubDet_Loaded;
            this.Unloaded += FrmPhyStkSubDet_Unloaded;
        }

        /// <summary>
        /// Constructor with form type and initial data
        /// </summary>
        public FrmPhyStkSubDet(PhyStkSubDetFormType formType, int snNo, string itemName, 
            string warehouse, decimal qtyAvailable, string unit, bool isPopupMode = false)
        {
            InitializeComponent();
            // The item's serial number, name, warehouse, available quantity and unit go only to
            // the view model; nothing in this page reads them.
            viewModel = new FrmPhyStkSubDetViewModel(formType, snNo, itemName, warehouse, qtyAvailable, unit, isPopupMode);
            this.DataContext = viewModel;
            if (!viewModel.IsPopupMode) viewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Setup grids
            SetupAllGrids();

            // Wire up window events when loaded
            this.Loaded += FrmPhyStkSubDet_Loaded;
            this.Unloaded += FrmPhyStkSubDet_Unloaded;
        }

        /// <summary>
        /// Window.GetWindow returns null while the page is not inside a Window, so the subscription
        /// is skipped in that case. Loaded can fire again if the page is re-inserted, and each
        /// firing adds one more subscription.
        /// </summary>
        private void FrmPhyStkSubDet_Loaded(object sender, RoutedEventArgs e)
        {
            // Attach to parent window's Deactivated event
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated += Window_Deactivated;
            }
        }

        /// <summary>
        /// When the parent window loses activation.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The window is looked up again rather than cached, and removing a delegate that is not
        /// subscribed leaves the event unchanged, so this is harmless when Loaded found no window.
        /// </summary>
        private void FrmPhyStkSubDet_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detach event handler to prevent memory leaks
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
            }
        }

        /// <summary>
        /// The four setups are independent of each other; each one sizes its grid, loads columns,
        /// numbers the rows and assigns editors in that order.
        /// </summary>
        private void SetupAllGrids()
        {
            SetupParameterGrid();
            SetupMRPGrid();
            SetupBatchGrid();
            SetupSerialNoGrid();
        }

        /// <summary>
        /// The list holds ten definitions, but the first ("#") only documents the fixed column.
        /// LoadColumns receives the other nine. The fixed column's header and width are then set by
        /// index 0.
        /// </summary>
        private void SetupParameterGrid()
        {
            GrdParameter.FixedCols = 1; // Sl. No. fixed
            GrdParameter.GridWidth = 850; // Wider for all columns
            GrdParameter.GridHeight = 220;

            // Define columns: Param1-5, Qty, MRP, Price, SalesPrice
            var columns = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef { Name = "#", Width = 50 },
                new Presentation.Data.GridColDef { Name = "Param1", Width = 80, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20 },
                new Presentation.Data.GridColDef { Name = "Param2", Width = 80, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20 },
                new Presentation.Data.GridColDef { Name = "Param3", Width = 80, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20 },
                new Presentation.Data.GridColDef { Name = "Param4", Width = 80, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20 },
                new Presentation.Data.GridColDef { Name = "Param5", Width = 80, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20 },
                new Presentation.Data.GridColDef { Name = "Qty", Width = 80, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "MRP", Width = 80, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Price", Width = 80, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Sales Price", Width = 90, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };

            // Rows must exist before SetGridText writes to them; the loop below assumes exactly
            // the 7 rows added here.
            GrdParameter.AddRows(7);
            // GetRange(1, Count - 1) is GetRange(1, 9) here, which yields Param1 through Sales
            // Price. If a definition is added or removed, the editor list below must change with
            // it.
            GrdParameter.LoadColumns(columns.GetRange(1, columns.Count - 1)); // Skip first column (fixed)
            GrdParameter.SetColumnHeader(0, "#"); // Set fixed column header
            GrdParameter.SetColumnWidth(0, 50);

            // Populate sl. no.
            for (int i = 0; i < 7; i++)
            {
                // Row index i gets the label i + 1, so the rows read 1 to 7 in the fixed column.
                GrdParameter.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors
            var editors = new System.Collections.Generic.List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 20 },
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 20 },
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 20 },
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 20 },
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 20 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };
            // The nine editors follow the loaded columns in order: five with BoxType 0 and a
            // 20-character limit, then four with BoxType 3, a 15-character limit and the "0.00"
            // hint, mirroring the column definitions above.
            GrdParameter.AssignEditors(editors);
        }

        /// <summary>
        /// Two editable columns, MRP then Qty, follow the fixed "#" column; both use the same
        /// numeric settings as the parameter grid's amount columns.
        /// </summary>
        private void SetupMRPGrid()
        {
            GrdMRP.FixedCols = 1; // Sl. No. fixed
            GrdMRP.GridWidth = 300;
            GrdMRP.GridHeight = 220;

            // Define columns: MRP, Qty
            var columns = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef { Name = "#", Width = 50 },
                new Presentation.Data.GridColDef { Name = "MRP", Width = 100, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Qty", Width = 100, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };

            // Seven rows, matching the numbering loop below and the other three grids.
            GrdMRP.AddRows(7);
            // GetRange(1, 2) passes MRP and Qty, leaving "#" to the fixed column set up next.
            GrdMRP.LoadColumns(columns.GetRange(1, columns.Count - 1)); // Skip first column (fixed)
            GrdMRP.SetColumnHeader(0, "#"); // Set fixed column header
            GrdMRP.SetColumnWidth(0, 50);

            // Populate sl. no.
            for (int i = 0; i < 7; i++)
            {
                GrdMRP.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors
            var editors = new System.Collections.Generic.List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };
            // The editor list has two entries, one per loaded column and in the same order; its
            // length must stay in step with the column list.
            GrdMRP.AssignEditors(editors);
        }

        /// <summary>
        /// Six editable columns follow "#": batch number (30 characters), three numeric amounts,
        /// and manufacture and expiry dates.
        /// </summary>
        private void SetupBatchGrid()
        {
            GrdBatch.FixedCols = 1; // Sl. No. fixed
            GrdBatch.GridWidth = 700;
            GrdBatch.GridHeight = 220;

            // Define columns: Batch No., Qty, MRP, Sales Price, Mfg. Date, Exp. Date
            var columns = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef { Name = "#", Width = 50 },
                new Presentation.Data.GridColDef { Name = "Batch No.", Width = 100, EditorType = "QuaraNex", BoxType = 0, MaxChar = 30 },
                new Presentation.Data.GridColDef { Name = "Qty", Width = 80, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "MRP", Width = 80, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Sales Price", Width = 90, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Mfg. Date", Width = 100, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 },
                new Presentation.Data.GridColDef { Name = "Exp. Date", Width = 100, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 }
            };

            // Row count 7 again has to agree with the numbering loop.
            GrdBatch.AddRows(7);
            // GetRange(1, 6) loads Batch No. through Exp. Date.
            GrdBatch.LoadColumns(columns.GetRange(1, columns.Count - 1)); // Skip first column (fixed)
            GrdBatch.SetColumnHeader(0, "#"); // Set fixed column header
            GrdBatch.SetColumnWidth(0, 50);

            // Populate sl. no.
            for (int i = 0; i < 7; i++)
            {
                GrdBatch.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors
            var editors = new System.Collections.Generic.List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 30 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 },
                new Presentation.Controls.QuaraNex { Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 }
            };
            // The date editors cap input at 10 characters, which is exactly the length of the
            // DD-MM-YYYY hint (for example 05-11-2024), so a full date fits and nothing longer can
            // be typed.
            GrdBatch.AssignEditors(editors);
        }

        /// <summary>
        /// Four editable columns follow "#": a number of up to 50 characters, a date with the same
        /// 10-character limit as the batch dates, and two numeric prices.
        /// </summary>
        private void SetupSerialNoGrid()
        {
            GrdSerialNo.FixedCols = 1; // Sl. No. fixed
            GrdSerialNo.GridWidth = 500;
            GrdSerialNo.GridHeight = 220;

            // Define columns: No., Date, MRP, Sales Price
            var columns = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef { Name = "#", Width = 50 },
                new Presentation.Data.GridColDef { Name = "No.", Width = 120, EditorType = "QuaraNex", BoxType = 0, MaxChar = 50 },
                new Presentation.Data.GridColDef { Name = "Date", Width = 100, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 },
                new Presentation.Data.GridColDef { Name = "MRP", Width = 90, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Data.GridColDef { Name = "Sales Price", Width = 90, EditorType = "QuaraNex", Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };

            // Seven rows, the same count the loop below numbers.
            GrdSerialNo.AddRows(7);
            // GetRange(1, 4) loads No., Date, MRP and Sales Price.
            GrdSerialNo.LoadColumns(columns.GetRange(1, columns.Count - 1)); // Skip first column (fixed)
            GrdSerialNo.SetColumnHeader(0, "#"); // Set fixed column header
            GrdSerialNo.SetColumnWidth(0, 50);

            // Populate sl. no.
            for (int i = 0; i < 7; i++)
            {
                GrdSerialNo.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors
            var editors = new System.Collections.Generic.List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { BoxType = 0, MaxChar = 50 },
                new Presentation.Controls.QuaraNex { Hint = "DD-MM-YYYY", BoxType = 0, MaxChar = 10 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 },
                new Presentation.Controls.QuaraNex { Hint = "0.00", BoxType = 3, MaxChar = 15 }
            };
            // Editor order and settings repeat the column definitions one for one.
            GrdSerialNo.AssignEditors(editors);
        }
    }
}
