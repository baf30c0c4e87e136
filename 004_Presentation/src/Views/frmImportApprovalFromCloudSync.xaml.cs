/*
 * Sets up a page with two editable grids, one for masters and one for vouchers, and binds the page
 * to a new view model. The constructor builds the XAML tree, sets the data context, and gives each
 * grid its size, rows, columns and editors. Only after that does it attach one handler per grid
 * event. Every handler body is empty, so the page adds no behavior of its own to grid input, and
 * the view model is the only state the page holds.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Presentation.Views
{
    public partial class frmImportApprovalFromCloudSync : Page { 
        #region ── Members ──────────────────────────────────────────────────────
        /// <summary>
        /// Created once in the constructor and used as the page's data context; no other member of
        /// this page reads it.
        /// </summary>
        private ImportApprovalFromCloudSyncViewModel viewModel;
        #endregion

        #region ── Constructors ────────────────────────────────────────────────
        public frmImportApprovalFromCloudSync()
        {
            // Must run first, because it builds the XAML tree and assigns GrdMasters and
            // GrdVouchers, which every later line dereferences.
            InitializeComponent();

            viewModel = new ImportApprovalFromCloudSyncViewModel();
            // From here on, bindings in the page's XAML resolve against this view model.
            this.DataContext = viewModel;

            // Both grids are shaped before any handler is attached, so an event raised while rows
            // and columns are built reaches none of the handlers below.
            SetupMastersGrid();
            SetupVouchersGrid();

            // One handler per grid event, mirrored for GrdVouchers below; subscribing a second
            // method to the same event would make both run, so new logic belongs inside these
            // existing handlers.
            GrdMasters.MyGridTextChanged += GrdMasters_MyGridTextChanged;
            GrdMasters.MyColEntryDone += GrdMasters_MyColEntryDone;
            GrdMasters.KeyPress += GrdMasters_KeyPress;
            GrdMasters.KeyDown += GrdMasters_KeyDown;
            GrdMasters.ValidateRow += GrdMasters_ValidateRow;
            GrdMasters.ValidateCol += GrdMasters_ValidateCol;
            GrdMasters.MyGotFocus += GrdMasters_MyGotFocus;
            GrdMasters.MyLostFocus += GrdMasters_MyLostFocus;
            GrdMasters.MyRowDeleted += GrdMasters_MyRowDeleted;
            GrdMasters.MyRowChanged += GrdMasters_MyRowChanged;
            GrdMasters.RowColChange += GrdMasters_RowColChange;
            GrdMasters.MyCanDeleteRow += GrdMasters_MyCanDeleteRow;
            GrdMasters.MyCanInsertRow += GrdMasters_MyCanInsertRow;
            GrdMasters.MyCanEditCol += GrdMasters_MyCanEditCol;

            GrdVouchers.MyGridTextChanged += GrdVouchers_MyGridTextChanged;
            GrdVouchers.MyColEntryDone += GrdVouchers_MyColEntryDone;
            GrdVouchers.KeyPress += GrdVouchers_KeyPress;
            GrdVouchers.KeyDown += GrdVouchers_KeyDown;
            GrdVouchers.ValidateRow += GrdVouchers_ValidateRow;
            GrdVouchers.ValidateCol += GrdVouchers_ValidateCol;
            GrdVouchers.MyGotFocus += GrdVouchers_MyGotFocus;
            GrdVouchers.MyLostFocus += GrdVouchers_MyLostFocus;
            GrdVouchers.MyRowDeleted += GrdVouchers_MyRowDeleted;
            GrdVouchers.MyRowChanged += GrdVouchers_MyRowChanged;
            GrdVouchers.RowColChange += GrdVouchers_RowColChange;
            GrdVouchers.MyCanDeleteRow += GrdVouchers_MyCanDeleteRow;
            GrdVouchers.MyCanInsertRow += GrdVouchers_MyCanInsertRow;
            GrdVouchers.MyCanEditCol += GrdVouchers_MyCanEditCol;
        }
        #endregion

        #region ── Grid Setup ──────────────────────────────────────────────────
        /// <summary>
        /// Builds the masters grid with no fixed columns, an 800 by 200 size, six starting rows,
        /// five columns and five editors.
        /// </summary>
        private void SetupMastersGrid()
        {
            GrdMasters.FixedCols = 0;
            GrdMasters.GridWidth = 800;
            GrdMasters.GridHeight = 200;

            // List order is column order: an unlabelled check box column, then serial number,
            // master type, master name and mobile app user; widths 40+80+150+350+150 sum to 770,
            // inside the 800 grid width.
            List<GridColDef> cols = new List<GridColDef>
            {
                new GridColDef { Name = "", Width = 40, EditorType = "CheckBox", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Sr. No.", Width = 80, EditorType = "QuaraNex", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Master Type", Width = 150, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Master Name", Width = 350, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Mobile App User", Width = 150, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            // Rows first, then columns, then editors; SetupVouchersGrid keeps the same order.
            GrdMasters.AddRows(6);
            GrdMasters.LoadColumns(cols);
            // Five editors for the five columns above; the vouchers grid keeps the same one-to-one
            // count.
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }
            };
            GrdMasters.AssignEditors(editors);
        }

        /// <summary>
        /// Builds the vouchers grid in the same order as the masters grid, with an 1100 by 180
        /// size, five starting rows and eleven columns.
        /// </summary>
        private void SetupVouchersGrid()
        {
            GrdVouchers.FixedCols = 0;
            GrdVouchers.GridWidth = 1100;
            GrdVouchers.GridHeight = 180;

            // Widths 40+60+80+80+70+80+120+90+90+120+90 sum to 920, inside the 1100 grid width;
            // only Vch. Date and Amount use a BoxType other than 0.
            List<GridColDef> cols = new List<GridColDef>
            {
                new GridColDef { Name = "", Width = 40, EditorType = "CheckBox", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Sr. No.", Width = 60, EditorType = "QuaraNex", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Vch. Series", Width = 80, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Vch. Date", Width = 80, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 2 },
                new GridColDef { Name = "Type", Width = 70, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Vch No.", Width = 80, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Party Name", Width = 120, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Amount", Width = 90, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 1 },
                new GridColDef { Name = "App User", Width = 90, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Narration", Width = 120, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "E-Way/E-Inv", Width = 90, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            // Five rows here against six for masters, because each grid sets its own starting
            // count.
            GrdVouchers.AddRows(5);
            GrdVouchers.LoadColumns(cols);
            // Eleven editors, one for each of the eleven columns defined above.
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }, new QuaraNex { Hint = "" }
            };
            GrdVouchers.AssignEditors(editors);
        }
        #endregion

        #region ── Grid Events ─────────────────────────────────────────────────
        /// <summary>
        /// Masters grid handlers, one for each event attached in the constructor; every body is
        /// empty, so none of them reads e or changes anything on it.
        /// </summary>
        private void GrdMasters_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e) { }
        private void GrdMasters_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e) { }
        private void GrdMasters_KeyPress(object sender, BusyGrid.KeyPressEventArgs e) { }
        private void GrdMasters_KeyDown(object sender, BusyGrid.KeyDownEventArgs e) { }
        private void GrdMasters_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e) { }
        private void GrdMasters_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e) { }
        private void GrdMasters_MyGotFocus(object sender, EventArgs e) { }
        private void GrdMasters_MyLostFocus(object sender, EventArgs e) { }
        private void GrdMasters_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e) { }
        private void GrdMasters_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e) { }
        private void GrdMasters_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e) { }
        /// <summary>
        /// These three permission handlers leave e untouched, so the grid gets back whatever the
        /// event args held when the event was raised.
        /// </summary>
        private void GrdMasters_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e) { }
        private void GrdMasters_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e) { }
        private void GrdMasters_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e) { }

        /// <summary>
        /// Vouchers grid handlers match the masters set one for one, each with an empty body.
        /// </summary>
        private void GrdVouchers_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e) { }
        private void GrdVouchers_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e) { }
        private void GrdVouchers_KeyPress(object sender, BusyGrid.KeyPressEventArgs e) { }
        private void GrdVouchers_KeyDown(object sender, BusyGrid.KeyDownEventArgs e) { }
        private void GrdVouchers_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e) { }
        private void GrdVouchers_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e) { }
        private void GrdVouchers_MyGotFocus(object sender, EventArgs e) { }
        private void GrdVouchers_MyLostFocus(object sender, EventArgs e) { }
        private void GrdVouchers_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e) { }
        private void GrdVouchers_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e) { }
        private void GrdVouchers_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e) { }
        /// <summary>
        /// As with the masters grid, the permission handlers set nothing on e.
        /// </summary>
        private void GrdVouchers_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e) { }
        private void GrdVouchers_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e) { }
        private void GrdVouchers_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e) { }
        #endregion
    }
}
