using System;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Initializer;
using Xunit;
using SJ = Presentation.ViewModels.frmStockJournalVchViewModel;

namespace Tests.Vouchers
{
    /// <summary>
    /// The stock journal page's two sides taken through its view model, and the dashboard's closing stock once a
    /// stock transfer exists (vouchers saved through InvoiceService as their pages save them).
    /// </summary>
    [Collection("ContextFactory")]
    public class StockJournalAndTransferStockTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 3, 10);
        private readonly DateTime savedCurFY = CompSettings.CurFY;

        public StockJournalAndTransferStockTests()
        {
            InfrastructureInitializer.RegisterRepositories(db);
            db.master(11, MasterConstants.ACC_MAST, "Ravi Traders");
            db.master(20, MasterConstants.ITEM_MAST, "Pen");
            db.master(21, MasterConstants.ITEM_MAST, "Ink");
            db.master(50, MasterConstants.SERIES_MAST, "08Main", option1: VoucherConstants.STOCK_JOURNAL);
            db.master(30, MasterConstants.MC_MAST, "Main Store");
            db.master(31, MasterConstants.MC_MAST, "Godown 2");
        }

        public override void Dispose()
        {
            CompSettings.CurFY = savedCurFY;
            base.Dispose();
        }

        /// <summary>
        /// The voucher saveRec hands InvoiceService once its confirmations are answered: writeData2Object (which holds a
        /// WPF page and does not load under Mono) puts the view model's two sides of ItemDetail lines in it.
        /// </summary>
        private static InvoiceDTO asSaved(SJ journal)
        {
            var dto = new InvoiceDTO { VchType = VoucherConstants.STOCK_JOURNAL, VchSeriesName = journal.SeriesName, VchNo = journal.VchNumber, Date = day, MasterName1 = "Main Store", ConMCName = "Main Store" };
            dto.ItemEntries.AddRange(journal.m_udtItemData);
            dto.ItemEntries1.AddRange(journal.m_udtRMData);
            return dto;
        }

        [Fact]
        public void StockJournal_ItemsTypedOnEachSide_AreTotalledSavedAndOpenedAgain()
        {
            // What the page's grids hand the view model as cells are typed (FrmStockJournalVch.Grid.cs).
            var journal = new SJ(1, 0) { VchNumber = "SJ-1" };
            journal.takeItemGridEntry(false, 0, SJ.COL_ITEM, "Pen");
            journal.takeItemGridEntry(false, 0, SJ.COL_QTY, "5");
            journal.takeItemGridEntry(false, 0, SJ.COL_PRICE, "12");
            journal.takeItemGridEntry(true, 0, SJ.COL_ITEM, "Ink");
            journal.takeItemGridEntry(true, 0, SJ.COL_QTY, "2");
            journal.takeItemGridEntry(true, 0, SJ.COL_AMOUNT, "30");
            Assert.Equal((5.0, 60.0, 2.0, 30.0), (journal.QtyTotalGenerated, journal.AmountTotalGenerated, journal.QtyTotalConsumed, journal.AmountTotalConsumed));

            // Saved as saveRec saves it once its confirmations are answered, then opened again to be modified.
            long code = save(asSaved(journal));
            var open = new SJ(2, code);
            // Its last step refreshes the image commands through WPF's CommandManager, which does not load under Mono.
            try { open.loadVars(); } catch (FileNotFoundException) { }
            Assert.Equal(("Pen", 5.0, 60.0), (open.ItemsGenerated.Single().ItemName, open.ItemsGenerated.Single().Qty, open.ItemsGenerated.Single().Amount));
            Assert.Equal(("Ink", 2.0, 15.0), (open.ItemsConsumed.Single().ItemName, open.ItemsConsumed.Single().Qty, open.ItemsConsumed.Single().Price));

            // A quantity changed on the opened voucher is saved with it.
            open.takeItemGridEntry(false, 0, SJ.COL_QTY, "6");
            save(asSaved(open), code);
            var again = new InvoiceService().getInvoiceByCode(code, VoucherConstants.STOCK_JOURNAL);
            Assert.Equal((6.0, 72.0), (again.ItemEntries.Single().Qty, again.ItemEntries.Single().Amt));
        }

        [Fact]
        public void ClosingStock_ATransferBetweenStoresChangesNeitherTheValueNorTheRate()
        {
            var purchase = new InvoiceDTO { VchType = VoucherConstants.PURCHASE, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 10, Amt = 100 });
            save(purchase);
            var transfer = new InvoiceDTO { VchType = VoucherConstants.STOCK_TRANSFER, VchNo = "ST-1", Date = day, MasterName1 = "Main Store", ConMCName = "Godown 2" };
            transfer.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 4, Price = 0, Amt = 0 });
            save(transfer);
            var dashboard = ServiceRegistry.Resolve<IDashboardRepository>();

            Assert.Equal(100, dashboard.getClosingStock(day), 2);
            // Bought for 100 and still held: no profit, no loss.
            Assert.Equal(0, dashboard.getProfitAndLossAmt(day, day), 2);
            // The next year opens with that stock (the gross-profit method's opening stock).
            CompSettings.CurFY = new DateTime(2025, 4, 1);
            Assert.Equal(100, new MasterService().getClosingStockWithGPRatio(25, 1), 2);
        }
    }
}
