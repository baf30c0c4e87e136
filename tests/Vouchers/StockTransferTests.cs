using System;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Vouchers
{
    /// <summary>A stock transfer (M08-03) saved through InvoiceService as its page saves it, on the repositories InfrastructureInitializer registers.</summary>
    [Collection("ContextFactory")]
    public class StockTransferTests
    {
        [Fact]
        public void Transfer_MovesStockOutOfItsSource_ReopensWithIt_ListedOnBothSides()
        {
            var db = new InMemoryMasterDbContext();
            db.master(20, MasterConstants.ITEM_MAST, "Pen");
            db.master(30, MasterConstants.MC_MAST, "Main Store");
            db.master(31, MasterConstants.MC_MAST, "Godown 2");
            InfrastructureInitializer.RegisterRepositories(db);
            DateTime day = new DateTime(2025, 6, 10);
            // The page's party box is the source, its warehouse the destination.
            var dto = new InvoiceDTO { VchType = VoucherConstants.STOCK_TRANSFER, VchNo = "ST-1", Date = day, MasterName1 = "Godown 2", ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 4, Price = 10, Amt = 40 });
            long code = save(dto);

            double alt = 0;
            (double, double) stock() => (CommonFnc.GetItemMCClosingBals(20, 31, day, ref alt, 0), CommonFnc.GetItemMCClosingBals(20, 30, day, ref alt, 0));
            Assert.Equal((-4.0, 4.0), stock());
            var open = new InvoiceService().getInvoiceByCode(code, VoucherConstants.STOCK_TRANSFER);
            Assert.Equal(("Godown 2", "Main Store", 4.0), (open.MasterName1, open.ConMCName, open.ItemEntries.Single().Qty));
            Assert.Equal("Godown 2", open.ItemEntries1.OfType<ItemDetail>().Single().ItemMCName);
            var list = ServiceRegistry.Resolve<IVchListingRepository>();
            Assert.Equal((30, 31), (list.getVchList4StockTransfer(VoucherConstants.STOCK_TRANSFER, true).Single().MasterCode2,
                list.getVchList4StockTransfer(VoucherConstants.STOCK_TRANSFER, false).Single().MasterCode2));

            // Reopened and saved with 5 (its outgoing lines given back too): moved once, not twice.
            open.ItemEntries.Single().Qty = 5;
            save(open, code);
            Assert.Equal((-5.0, 5.0), stock());
        }
    }
}
