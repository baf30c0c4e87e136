using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Where a voucher's stock goes: each batch of a line kept with its dates and offered as pending batch
    /// stock at the warehouse (as the batch screen reads it), and a stock journal whose warehouse is
    /// changed on modify (as its view model stamps the lines) stored there.
    /// </summary>
    [Collection("ContextFactory")]
    public class BatchStockAndWarehouseTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly InvoiceService service = new InvoiceService();

        public BatchStockAndWarehouseTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IItemRepository>(new ItemRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(20, 6, "Pen");
            db.master(22, 6, "Ink Pen");
            db.master(30, 11, "Main Store");
            db.master(31, 11, "Shop");
        }

        private static List<(string, double, DateTime)> pendingBatches(long mc, long exclVchCode = 0)
            => ServiceRegistry.Resolve<IItemRepository>().GetItemBatchesPendingRefs(20, mc, exclVchCode, 2, DateTime.MinValue, day, false, false)
                .Select(b => (b.BatchNo, b.Qty, b.ExpiryDate)).ToList();

        [Fact]
        public void LineBatches_KeptWithTheirDates_PendingAtTheWarehouseUntilSold()
        {
            DateTime exp1 = new DateTime(2026, 3, 31), exp2 = new DateTime(2026, 6, 30);
            var purchase = new InvoiceDTO { VchType = 2, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 5, Price = 40, Amt = 200, tmpItemBatchesDet = new List<BatchReference>
            {
                new BatchReference { BatchNo = "B1", Qty = 3, MfgDate = day, ExpiryDate = exp1 },
                new BatchReference { BatchNo = "B2", Qty = 2, ExpiryDate = exp2 }
            } });
            long code = save(purchase);

            var batches = service.getInvoiceByCode(code, 2).ItemEntries.Single().tmpItemBatchesDet;
            Assert.Equal(new[] { ("B1", 3.0, day, exp1), ("B2", 2.0, DateTime.MinValue, exp2) }, batches.Select(b => (b.BatchNo, b.Qty, b.MfgDate, b.ExpiryDate)).ToArray());
            Assert.Equal(new[] { ("B1", 3.0, exp1), ("B2", 2.0, exp2) }, pendingBatches(30));
            Assert.Empty(pendingBatches(31));

            var sale = new InvoiceDTO { VchType = 9, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 1, Price = 50, Amt = 50, tmpItemBatchesDet = new List<BatchReference> { new BatchReference { BatchNo = "B1" } } });
            long saleCode = save(sale);
            Assert.Equal(new[] { ("B1", 2.0, exp1), ("B2", 2.0, exp2) }, pendingBatches(30));
            // The sale opened for modification sees its own batch as pending.
            Assert.Equal(3, pendingBatches(30, saleCode)[0].Item2);
        }

        [Fact]
        public void StockJournal_WarehouseChangedOnModify_MovesItsLines()
        {
            var journal = new InvoiceDTO { VchType = 8, VchNo = "SJ-1", Date = day, MasterName1 = "Main Store", ConMCName = "Main Store" };
            journal.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Ink Pen", Qty = 3, Price = 60, Amt = 180 });
            journal.ItemEntries1.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 3, Price = 50, Amt = 150 });
            long code = save(journal);

            // Reopened, its rows keep Main Store; the header is changed to Shop as writeData2Object gives it.
            var open = service.getInvoiceByCode(code, 8);
            (open.MasterName1, open.tmpMasterCode1, open.ConMCName, open.tmpOtherMCCode) = ("Shop", 31, "Shop", 31);
            frmStockJournalVchViewModel.stampItemMCName(open, true);
            Assert.Equal("Main Store", open.ItemEntries.Single().ItemMCName);
            frmStockJournalVchViewModel.stampItemMCName(open, false);
            save(open, code);

            var reopened = service.getInvoiceByCode(code, 8);
            Assert.Equal(new[] { "Shop", "Shop" }, reopened.ItemEntries.Concat(reopened.ItemEntries1.OfType<ItemDetail>()).Select(d => d.ItemMCName).ToArray());
            Assert.All(db.Tran2Set.Where(l => l.VchCode == code), l => Assert.Equal(31, l.MasterCode2));
        }
    }
}
