/*
 * Shows a WPF page holding a 14-row grid of BDEP IDs and returns what the user typed there. Column
 * 0 shows the row numbers 1 to 14, and column 1 is the text column filled through a QuaraNex
 * editor. The constructor creates the view model and makes it the DataContext, lays out the grid,
 * then subscribes to its events, in that order. GetBDEPIDs later reads column 1 of every row and
 * returns the non-blank values in row order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmBlockBDEPID : Page
    {
        /// <summary>
        /// Created once in the constructor and also used as the page's DataContext.
        /// </summary>
        FrmBlockBDEPIDViewModel vm;

        public FrmBlockBDEPID()
        {
            // Runs first because grdBDEPID is not declared in this class; it comes from the XAML
            // markup that InitializeComponent loads, so setupGrid would fail if it ran before
            // this.
            this.InitializeComponent();

            this.vm = new FrmBlockBDEPIDViewModel();
            this.DataContext = this.vm;

            // Layout comes before event subscription, so any grid events raised while the rows are
            // filled reach none of the handlers below.
            this.setupGrid();
            this.setupGridEventHandlers();
        }

        private void setupGrid()
        {
            // Keeps the row-number column fixed while the text column can be edited.
            grdBDEPID.FixedCols = 1;
            grdBDEPID.GridWidth = 350;
            grdBDEPID.GridHeight = 400;

            // The "#" entry here is never loaded: GetRange(1, Count - 1) passes only the BDEP ID
            // definition, and column 0 gets its header and width from the two calls after
            // LoadColumns. The widths add up to 50 + 280 = 330, which fits inside GridWidth 350.
            List<GridColDef> cols = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef { Name = "BDEP ID", Width = 280, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            // The row count 14 is repeated in the loop below and in GetBDEPIDs, so all three must
            // change together.
            grdBDEPID.AddRows(14);
            grdBDEPID.LoadColumns(cols.GetRange(1, cols.Count - 1));
            grdBDEPID.SetColumnHeader(0, "#");
            grdBDEPID.SetColumnWidth(0, 50);

            for (int rwCtr = 0; rwCtr < 14; rwCtr++)
            {
                // Row numbers are one-based: row index 0 shows "1" and index 13 shows "14".
                grdBDEPID.SetGridText(rwCtr, 0, (rwCtr + 1).ToString());
                grdBDEPID.SetGridText(rwCtr, 1, "");
            }

            // The list holds one editor, and MaxChar on it is set to 100.
            var editors = new List<QuaraNex> { new QuaraNex { Hint = "" } };
            editors[0].MaxChar = 100;
            grdBDEPID.AssignEditors(editors);
        }

        private void setupGridEventHandlers()
        {
            grdBDEPID.MyGridTextChanged += new EventHandler<BusyGrid.MyGridTextChangedEventArgs>(this.GrdBDEPID_MyGridTextChanged);
            grdBDEPID.MyColEntryDone += new EventHandler<BusyGrid.MyColEntryDoneEventArgs>(this.GrdBDEPID_MyColEntryDone);
            grdBDEPID.KeyPress += new EventHandler<BusyGrid.KeyPressEventArgs>(this.GrdBDEPID_KeyPress);
            grdBDEPID.KeyDown += new EventHandler<BusyGrid.KeyDownEventArgs>(this.GrdBDEPID_KeyDown);
            grdBDEPID.ValidateRow += new EventHandler<BusyGrid.ValidateRowEventArgs>(this.GrdBDEPID_ValidateRow);
            grdBDEPID.ValidateCol += new EventHandler<BusyGrid.ValidateColEventArgs>(this.GrdBDEPID_ValidateCol);
            grdBDEPID.MyGotFocus += new EventHandler(this.GrdBDEPID_MyGotFocus);
            grdBDEPID.MyLostFocus += new EventHandler(this.GrdBDEPID_MyLostFocus);
            grdBDEPID.MyRowDeleted += new EventHandler<BusyGrid.MyRowDeletedEventArgs>(this.GrdBDEPID_MyRowDeleted);
            grdBDEPID.MyRowChanged += new EventHandler<BusyGrid.MyRowChangedEventArgs>(this.GrdBDEPID_MyRowChanged);
            grdBDEPID.RowColChange += new EventHandler<BusyGrid.RowColChangeEventArgs>(this.GrdBDEPID_RowColChange);
            grdBDEPID.MyCanDeleteRow += new EventHandler<BusyGrid.MyCanDeleteRowEventArgs>(this.GrdBDEPID_MyCanDeleteRow);
            grdBDEPID.MyCanInsertRow += new EventHandler<BusyGrid.MyCanInsertRowEventArgs>(this.GrdBDEPID_MyCanInsertRow);
            grdBDEPID.MyCanEditCol += new EventHandler<BusyGrid.MyCanEditColEventArgs>(this.GrdBDEPID_MyCanEditCol);
        }

        private void GrdBDEPID_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e) { }
        private void GrdBDEPID_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e) { }
        private void GrdBDEPID_KeyPress(object sender, BusyGrid.KeyPressEventArgs e) { }
        private void GrdBDEPID_KeyDown(object sender, BusyGrid.KeyDownEventArgs e) { }
        private void GrdBDEPID_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e) { }
        private void GrdBDEPID_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e) { }
        private void GrdBDEPID_MyGotFocus(object sender, EventArgs e) { }
        private void GrdBDEPID_MyLostFocus(object sender, EventArgs e) { }
        private void GrdBDEPID_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e) { }
        private void GrdBDEPID_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e) { }
        private void GrdBDEPID_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e) { }
        private void GrdBDEPID_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e) { }
        private void GrdBDEPID_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e) { }
        private void GrdBDEPID_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e) { }

        /// <summary>
        /// Blank rows are skipped, so a value's position in the result need not match its row. For
        /// example, if rows 1 and 3 hold "A" and "B" and row 2 holds only spaces, the result is
        /// ["A", "B"]. Values are returned as read, without trimming. If no row has text, the list
        /// is empty rather than null.
        /// </summary>
        public List<string> GetBDEPIDs()
        {
            var result = new List<string>();
            for (int rwCtr = 0; rwCtr < 14; rwCtr++)
            {
                string val = grdBDEPID.GetGridText(rwCtr, 1);
                if (!string.IsNullOrWhiteSpace(val))
                {
                    result.Add(val);
                }
            }
            return result;
        }
    }
}
