using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Orders of the previous financial year brought into the open one (Select Pending Orders From Previous
    /// Year: SelectOrderVchViewModel lists them through getPenOrderItemsInVchForYear and carries them with
    /// InvoiceService.carryForwardOrder), then taken by an invoice as the invoice screen hands them (AO).
    /// Each year is its own data (ContextFactory), here the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class OrderTakingTests : VoucherTestData
    {
        private readonly InMemoryMasterDbContext prevDb = new InMemoryMasterDbContext(), curDb = new InMemoryMasterDbContext();
        private readonly (string comp, int fy, string path, bool sql, Func<string, IMasterDbContext> open) saved
            = (ContextFactory.compCode, ContextFactory.fy, ContextFactory.accessDbPath, ContextFactory.isSqlDb, ContextFactory.openAccessFile);

        public OrderTakingTests()
        {
            ContextFactory.compCode = "T27";
            ContextFactory.fy = 2025;
            ContextFactory.accessDbPath = "";
            ContextFactory.isSqlDb = false;
            ContextFactory.openAccessFile = path => path.EndsWith("DB2024.bds") ? prevDb : throw new InvalidOperationException(path);
            // The same masters under other codes in each year: the carried order finds them by name.
            foreach (var (db, shift) in new[] { (prevDb, 0), (curDb, 30) })
            {
                db.Master1Set.Add(new Master1Entity { Code = 11 + shift, MasterType = 2, Name = "Ravi Traders", ParentGroupCode = 116 });
                db.Master1Set.Add(new Master1Entity { Code = 12 + shift, MasterType = 2, Name = "Sales" });
                db.Master1Set.Add(new Master1Entity { Code = 20 + shift, MasterType = 6, Name = "Pen" });
                db.Master1Set.Add(new Master1Entity { Code = 30 + shift, MasterType = 11, Name = "Main Store" });
            }
        }

        public override void Dispose()
        {
            (ContextFactory.compCode, ContextFactory.fy, ContextFactory.accessDbPath, ContextFactory.isSqlDb, ContextFactory.openAccessFile) = saved;
            base.Dispose();
        }

        private InvoiceService openYear(InMemoryMasterDbContext db)
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            return new InvoiceService();
        }

        private static InvoiceDTO vch(int vchType, string vchNo, DateTime date, double qty, long takes = 0)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchNo = vchNo, Date = date, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", ItemMCName = "Main Store", Qty = qty, Price = 50, Amt = qty * 50 });
            if (takes != 0)
                dto.AO.Add(new AORADTO { RefArr = new List<ReferenceDTO> { new ReferenceDTO { Method = 2, tmpRefCode = takes, No = "SO-7", Value1 = qty, ItemSrNo = 1 } } });
            return dto;
        }

        [Fact]
        public void PendingOrderOfLastYear_CarriedForward_PendingHereUntilAnInvoiceTakesIt()
        {
            // Last year: an order of 10, of which a sale took 4.
            openYear(prevDb);
            long orderCode = save(vch(12, "SO-7", new DateTime(2025, 3, 10), 10));
            save(vch(9, "S-90", new DateTime(2025, 3, 20), 4, VchHelper.getPendingRefs(4, 1, 11, 20, 0, null, 0, 0).Single().tmpRefCode));

            var service = openYear(curDb);
            var listed = ServiceRegistry.Resolve<IInvoiceRepository>().getPenOrderItemsInVchForYear(2024).Items.Values.Single();
            Assert.Equal(("SO-7", orderCode, 6.0), (listed.VchNo, listed.VchId, listed.Quantity));
            string err = "";
            Assert.True(service.carryForwardOrder(orderCode, 2024, ref err), err);

            // Here the order is pending for what was left of it, under its number, at its price.
            var pending = VchHelper.getPendingRefs(4, 1, 41, 50, 0, null, 0, 0).Single();
            Assert.Equal(("SO-7", 6.0, 50.0), (pending.RefNo, pending.tmpBalance1, pending.NewRefPrice));
            long saleCode = save(vch(9, "S-1", new DateTime(2025, 4, 15), 6, pending.tmpRefCode));
            Assert.Empty(VchHelper.getPendingRefs(4, 1, 41, 50, 0, null, 0, 0));
            // The invoice opened for modification hands back the orders it took (AO): saved again, it still takes them.
            save(service.getInvoiceByCode(saleCode, 9), saleCode);
            Assert.Empty(VchHelper.getPendingRefs(4, 1, 41, 50, 0, null, 0, 0));

            Assert.False(service.carryForwardOrder(orderCode, 2024, ref err));
            Assert.Equal("Order SO-7 is in this year already.", err);
        }

        [Fact]
        public void OrderOfLastYear_ModifiedInItsYear_SavedThereNotOverThisYearsVoucherOfTheSameCode()
        {
            openYear(prevDb);
            long orderCode = save(vch(12, "SO-7", new DateTime(2025, 3, 10), 10));
            var service = openYear(curDb);
            Assert.Equal(orderCode, save(vch(12, "SO-1", new DateTime(2025, 4, 5), 3)));

            // As Enter on the listed order does: its type from its year, the invoice screen reads and saves it there.
            Assert.True(ServiceRegistry.Resolve<IInvoiceRepository>().getVchTypeAndDateForYear(orderCode, 2024, out int vchType, out DateTime date));
            Assert.Equal((12, new DateTime(2025, 3, 10)), (vchType, date));
            var order = service.getInvoiceFromOtherFY(orderCode, vchType, 2024);
            order.ItemEntries[0].Qty = 8;
            string err = "";
            long code = orderCode;
            Assert.True(service.createInvoice(order, ref err, true, 5, ref code, 2024), err);

            var there = service.getInvoiceFromOtherFY(orderCode, 12, 2024);
            var here = service.getInvoiceByCode(orderCode, 12);
            Assert.Equal(("SO-7", 8.0), (there.VchNo, there.ItemEntries.Single().Qty));
            Assert.Equal(("SO-1", 3.0), (here.VchNo, here.ItemEntries.Single().Qty));
        }
    }
}
