/*
 * Builds a page for choosing which users may audit each voucher type and series, backed by a
 * VoucherAuditConfigurationViewModel that is also the data context. The constructor lays out a
 * five-row BusyGrid with a fixed row-number column and three pick-list columns, then registers
 * fourteen grid event handlers. Only the text-changed handler acts: it copies each edited cell
 * into the matching AuditItems entry, so grid row N maps to AuditItems[N] and columns 1 to 3 map
 * to voucher type, series and auditing users.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Presentation.ViewModels.VoucherAuditConfigurationViewModel;

namespace Presentation.Views
{
    public partial class VoucherAuditConfiguration : Page
    {
        /// <summary>
        /// Created once in the constructor and read by the text-changed handler to find the row's
        /// audit item.
        /// </summary>
        private VoucherAuditConfigurationViewModel viewModel;
        /// <summary>
        /// isPopupMode goes only to the view model; the page builds the same grid either way.
        /// </summary>
        public VoucherAuditConfiguration(bool isPopupMode = false)
        {
            InitializeComponent();
            viewModel = new VoucherAuditConfigurationViewModel(isPopupMode);
            DataContext = viewModel;

            // Initialize Voucher Audit BusyGrid
            SetupVoucherAuditGrid();

            // Wire up BusyGrid event handlers for Voucher Audit
            grdVoucherAudit.MyGridTextChanged += GrdVoucherAudit_MyGridTextChanged;
            grdVoucherAudit.MyColEntryDone += GrdVoucherAudit_MyColEntryDone;
            grdVoucherAudit.KeyPress += GrdVoucherAudit_KeyPress;
            grdVoucherAudit.KeyDown += GrdVoucherAudit_KeyDown;
            grdVoucherAudit.ValidateRow += GrdVoucherAudit_ValidateRow;
            grdVoucherAudit.ValidateCol += GrdVoucherAudit_ValidateCol;
            grdVoucherAudit.MyGotFocus += GrdVoucherAudit_MyGotFocus;
            grdVoucherAudit.MyLostFocus += GrdVoucherAudit_MyLostFocus;
            grdVoucherAudit.MyRowDeleted += GrdVoucherAudit_MyRowDeleted;
            grdVoucherAudit.MyRowChanged += GrdVoucherAudit_MyRowChanged;
            grdVoucherAudit.RowColChange += GrdVoucherAudit_RowColChange;
            grdVoucherAudit.MyCanDeleteRow += GrdVoucherAudit_MyCanDeleteRow;
            grdVoucherAudit.MyCanInsertRow += GrdVoucherAudit_MyCanInsertRow;
            grdVoucherAudit.MyCanEditCol += GrdVoucherAudit_MyCanEditCol;
        }

        /// <summary>
        /// Setup Voucher Audit BusyGrid
        /// </summary>
        private void SetupVoucherAuditGrid()
        {
            // One fixed column, the row-number column filled below.
            grdVoucherAudit.FixedCols = 1;
            grdVoucherAudit.GridWidth = 700;
            grdVoucherAudit.GridHeight = 250;

            // The first entry describes the "#" column but is not loaded; GetRange(1, Count - 1)
            // below passes only the three list columns, so their order here fixes grid columns 1,
            // 2 and 3 that the text-changed handler switches on.
            var cols = new List<Presentation.Data.GridColDef>()
            {
                new Presentation.Data.GridColDef() { Name = "#", Width = 60 }, 
                new Presentation.Data.GridColDef() { Name = "Voucher Type", Width = 200, EditorType = "QuaraNex", Hint = "Select Vch Type", HasList = true, BoxType = Presentation.Controls.BusyBoxType.CONTROLLED_LIST, ShowListAtStartup = true, 
                    FixedListItems = new List<string> { "Sale", "Purchase", "Sale Return", "Purchase Return", "Receipt", "Payment", "Journal", "Contra" } },                
                new Presentation.Data.GridColDef() { Name = "Voucher Series", Width = 180, EditorType = "QuaraNex", Hint = "Select", HasList = true, BoxType = Presentation.Controls.BusyBoxType.CONTROLLED_LIST, ShowListAtStartup = true,
                    FixedListItems = new List<string> { "Main", "Cash", "Credit" } },
                new Presentation.Data.GridColDef() { Name = "Users who can Audit", Width = 200, EditorType = "QuaraNex", Hint = "Select User", HasList = true, BoxType = Presentation.Controls.BusyBoxType.CONTROLLED_LIST, ShowListAtStartup = true,
                    FixedListItems = new List<string> { "Admin", "Manager", "Supervisor", "Accountant" } }
            };


            // Add rows
            grdVoucherAudit.AddRows(5);

            // Load columns (skip # column since it's auto-generated)
            grdVoucherAudit.LoadColumns(cols.GetRange(1, cols.Count - 1));

            // Set row number column
            grdVoucherAudit.SetColumnHeader(0, "#");
            grdVoucherAudit.SetColumnWidth(0, 60);

            // Fill row numbers
            for (int i = 0; i < 5; i++)
            {
                // Writes 1 to 5 into column 0 of rows 0 to 4, matching the five rows added above.
                grdVoucherAudit.SetGridText(i, 0, (i+1).ToString());
            }

            // Assign editors for columns 1-3 (skip # column)
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Select Vch Type" },
                new QuaraNex { Hint = "Select" },
                new QuaraNex { Hint = "Select User" }
            };

            // One editor per loaded column, in the same order, with hints matching the column
            // definitions.
            grdVoucherAudit.AssignEditors(editors);

        }

        #region ---------------------Voucher Audit BusyGrid Events---------------------
        private void GrdVoucherAudit_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int p_Row = e.p_Row;
            int p_Col = e.p_Col;
            string p_Contents = e.p_Contents;

            // Guards against rows the view model has no item for: the grid has five rows, so if
            // AuditItems holds fewer, edits in the extra rows are dropped.
            if (viewModel == null || p_Row >= viewModel.AuditItems.Count)
                return;

            var item = viewModel.AuditItems[p_Row];

            try
            {
                // Column 0 holds row numbers and any other index falls through the switch, so
                // those edits change nothing; for example an edit to row 2, column 3 with
                // "Manager" sets AuditItems[2].UsersWhoCanAudit to "Manager".
                switch (p_Col)
                {
                    case 1:
                        item.VoucherType = p_Contents;
                        break;
                    case 2:
                        item.VoucherSeries = p_Contents;
                        break;
                    case 3:
                        item.UsersWhoCanAudit = p_Contents;
                        break;
                }
            }
            catch (Exception)
            {
                // Silently ignore errors in grid text change
            }
        }

        /// <summary>
        /// This and the handlers below are registered in the constructor but take no action when
        /// their grid event fires.
        /// </summary>
        private void GrdVoucherAudit_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            // Column entry complete
        }

        private void GrdVoucherAudit_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
            // Handle key press events
        }

        private void GrdVoucherAudit_KeyDown(object sender, BusyGrid.KeyDownEventArgs e)
        {
            // Handle key down events
        }

        private void GrdVoucherAudit_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            // Row validation
        }

        private void GrdVoucherAudit_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Column validation
        }

        private void GrdVoucherAudit_MyGotFocus(object sender, EventArgs e)
        {
            // Grid got focus
        }

        private void GrdVoucherAudit_MyLostFocus(object sender, EventArgs e)
        {
            // Grid lost focus
        }

        private void GrdVoucherAudit_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Row deleted
        }

        private void GrdVoucherAudit_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
            // Row changed
        }

        private void GrdVoucherAudit_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            // Row/column changed
        }

        private void GrdVoucherAudit_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
            // Can delete row
        }

        private void GrdVoucherAudit_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
            // Can insert row
        }

        private void GrdVoucherAudit_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Can edit column
        }
        #endregion
    }
}
