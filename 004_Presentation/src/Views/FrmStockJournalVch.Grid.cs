// The stock journal page's two item grids, as the invoice page loads its grid (CreateInvoice.Grid.cs):
// their columns and editors, what is typed in a cell taken into the view model's side (takeItemGridEntry), a row
// deleted or inserted there with its line, and both sides drawn from the view model when it loads, clears or
// changes series (RequestRefreshItemGrid, RequestRefreshItemList).
using System;
using System.Collections.Generic;
using System.Windows;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using SJ = Presentation.ViewModels.frmStockJournalVchViewModel;

namespace Presentation.Views
{
    public partial class frmStockJournalVch
    {
        private void initItemGrids()
        {
            foreach (var grid in new[] { BusyGridItemsGen, BusyGridItemsCon })
            {
                bool consumed = grid == BusyGridItemsCon;
                grid.FixedCols = 1;                 // column 0: S.N.; the named columns are SJ.COL_ITEM to SJ.COL_MC
                grid.LoadColumns(new List<GridColDef>
                {
                    new GridColDef { Name = "Item", Width = 250 },
                    new GridColDef { Name = "Qty", Width = 100, Alignment = TextAlignment.Right },
                    new GridColDef { Name = "Unit", Width = 80 },
                    new GridColDef { Name = "Price", Width = 100, Alignment = TextAlignment.Right },
                    new GridColDef { Name = "Amount", Width = 120, Alignment = TextAlignment.Right },
                    new GridColDef { Name = "Warehouse", Width = 150 }
                });
                grid.SetColumnHeader(0, "S.N.");
                grid.AssignEditors(new List<QuaraNex>
                {
                    new QuaraNex { BoxType = 5, Hint = "Select Item", MaxChar = 40, MasterType = MasterConstants.ITEM_MAST, RecType = MasterConstants.H1_ITEM },
                    new QuaraNex { BoxType = 1, MaxDecimal = CompSettings.QtyDecimal },
                    new QuaraNex { BoxType = 0, MaxChar = 40 },
                    new QuaraNex { BoxType = 1, MaxDecimal = CompSettings.CurDecimal },
                    new QuaraNex { BoxType = 1, MaxDecimal = CompSettings.CurDecimal },
                    new QuaraNex { BoxType = 5, Hint = "Select Warehouse", MaxChar = 40, MasterType = MasterConstants.MC_MAST, RecType = MasterConstants.H1_MC }
                });
                // A warehouse per item only where the company keeps them so; else each side has its own above the grid.
                grid.SetColumnVisibility(SJ.COL_MC, CompSettings.MultiGodown && vm.m_MCAtItemLevel);
                // SetGridText raises the change too; the rows drawn from the view model are not taken back into it.
                grid.MyGridTextChanged += (s, e) =>
                {
                    if (drawingItemGrid) return;
                    vm.takeItemGridEntry(consumed, e.p_Row, e.p_Col, e.p_Contents);
                    drawItemGrid(grid);
                };
                grid.MyRowDeleted += (s, e) =>
                {
                    vm.itemGridRowDeletedOrInserted(consumed, e.RowNo, false);
                    drawItemGrid(grid);
                };
                // The grid inserts its blank row once this returns.
                grid.MyCanInsertRow += (s, e) =>
                {
                    vm.itemGridRowDeletedOrInserted(consumed, e.RowNo, true);
                    Dispatcher.BeginInvoke(new Action(() => drawItemGrid(grid)));
                };
            }
            vm.RequestRefreshItemGrid += (s, e) => drawItemGrids();
            vm.RequestRefreshItemList += (s, e) => drawItemGrids();
            drawItemGrids();
        }

        private void drawItemGrids()
        {
            drawItemGrid(BusyGridItemsGen);
            drawItemGrid(BusyGridItemsCon);
        }

        private bool drawingItemGrid;

        /// <summary>Writes every line of the grid's side into its rows, and blanks the rows below them.</summary>
        private void drawItemGrid(BusyGrid grid)
        {
            bool wasDrawing = drawingItemGrid;
            drawingItemGrid = true;
            try { drawItemRows(grid); }
            finally { drawingItemGrid = wasDrawing; }
        }

        private void drawItemRows(BusyGrid grid)
        {
            var lines = grid == BusyGridItemsCon ? vm.ItemsConsumed : vm.ItemsGenerated;
            int need = Math.Max(lines.Count + 1, 10);
            if (grid.RowCount < need) grid.AppendRows(need - grid.RowCount);
            string qty(double v) => CommonFnc.FormatNum(v, 16, CompSettings.QtyDecimal);
            string cur(double v) => CommonFnc.FormatNum(v, 16, CompSettings.CurDecimal);
            for (int i = 0; i < grid.RowCount; i++)
            {
                var r = i < lines.Count ? lines[i] : null;
                bool named = !string.IsNullOrWhiteSpace(r?.ItemName);
                grid.SetGridText(i, 0, named ? (i + 1).ToString() : "");
                grid.SetGridText(i, SJ.COL_ITEM, r?.ItemName ?? "");
                grid.SetGridText(i, SJ.COL_QTY, named ? qty(r.Qty) : "");
                grid.SetGridText(i, SJ.COL_UNIT, r?.MainUnit ?? "");
                grid.SetGridText(i, SJ.COL_PRICE, named ? cur(r.Price) : "");
                grid.SetGridText(i, SJ.COL_AMOUNT, named ? cur(r.Amount) : "");
                grid.SetGridText(i, SJ.COL_MC, r?.ItemMCName ?? "");
            }
        }
    }
}
