using System;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Barcode_Printing.Interfaces;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>A physical stock count saved, listed and opened through InvoiceService as the physical stock screen saves it.</summary>
    [Collection("ContextFactory")]
    public class PhysicalStockTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public PhysicalStockTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IVchListingRepository>(new VchListingRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IBarCodeRepository>(new BarCodeRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(13, 2, "Purchases");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            db.master(50, 21, "Main", option1: 61);
        }

        [Fact]
        public void Count_SavedListedAndOpened_BookStockUnchanged()
        {
            var purchase = new InvoiceDTO { VchType = 2, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Purchases", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 20, Price = 50, Amt = 1000 });
            save(purchase);
            // Load Item offers the items in stock at the material centre with their book stock.
            Assert.Equal(("Pen", 20.0), (new BarCodeService().getItemStockList("Main Store", null, day).Single().Item_Name, new BarCodeService().getItemStockList("Main Store", null, day).Single().PhyStock));

            // As CreatePhysicalStockViewModel's Save gives it: 18 pens found.
            var count = new InvoiceDTO { VchType = 61, VchSeriesName = "Main", VchNo = "PS-1", Date = day, ConMCName = "Main Store", VchOtherInfoDetails = new VchOtherInfoDTO { Narration1 = "Year-end count" } };
            count.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 18, QtyMainUnit = 18, ItemMCName = "Main Store" });
            long code = save(count);

            Assert.Equal("PS-1", new VchListingService().getVchList4VchWisePaged(61, 0, 10, null, null).rows.Single().C2);
            var open = new InvoiceService().getInvoiceByCode(code, 61);
            Assert.Equal(("Main", "Main Store", "Year-end count"), (open.VchSeriesName, open.ConMCName, open.VchOtherInfoDetails.Narration1));
            Assert.Equal(("Pen", 18.0, "Main Store"), (open.ItemEntries.Single().ItemName, open.ItemEntries.Single().Qty, open.ItemEntries.Single().ItemMCName));
            // The count is no stock movement: the books still hold 20.
            Assert.Equal(20, new BarCodeService().getItemStockList("Main Store", "Pen", day).Single().PhyStock);
        }
    }
}
