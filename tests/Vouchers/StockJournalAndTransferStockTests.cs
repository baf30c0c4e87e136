using System;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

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
        private readonly DashboardRepository dashboard;

        public StockJournalAndTransferStockTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IDashboardRepository>(dashboard = new DashboardRepository(db));
            db.master(11, MasterConstants.ACC_MAST, "Ravi Traders");
            db.master(20, MasterConstants.ITEM_MAST, "Pen");
            db.master(30, MasterConstants.MC_MAST, "Main Store");
            db.master(31, MasterConstants.MC_MAST, "Godown 2");
        }

        public override void Dispose()
        {
            CompSettings.CurFY = savedCurFY;
            base.Dispose();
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

            Assert.Equal(100, dashboard.getClosingStock(day), 2);
            // Bought for 100 and still held: no profit, no loss.
            Assert.Equal(0, dashboard.getProfitAndLossAmt(day, day), 2);
            // The next year opens with that stock (the gross-profit method's opening stock).
            CompSettings.CurFY = new DateTime(2025, 4, 1);
            Assert.Equal(100, new MasterService().getClosingStockWithGPRatio(25, 1), 2);
        }
    }
}
