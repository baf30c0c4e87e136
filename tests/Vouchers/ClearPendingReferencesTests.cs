using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Pending orders cleared as the screens clear them: all of a kind from Clear Pending References
    /// (PendingRefViewModel), one from the report's cancel-reference dialog (FrmCancelRefViewModel).
    /// </summary>
    [Collection("ContextFactory")]
    public class ClearPendingReferencesTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly (DateTime fy, DateTime beg) saved = (CompSettings.CurFY, CompSettings.BegDate);

        public ClearPendingReferencesTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(14, 2, "Mohan Stores", 116);
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            CompSettings.CurFY = CompSettings.BegDate = new DateTime(2025, 4, 1);
        }

        public override void Dispose()
        {
            (CompSettings.CurFY, CompSettings.BegDate) = saved;
            base.Dispose();
        }

        private static long order(string vchNo, string party, double qty)
        {
            var dto = new InvoiceDTO { VchType = 12, VchNo = vchNo, Date = day, MasterName1 = party, ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = qty, Price = 50, Amt = qty * 50 });
            return save(dto);
        }

        private static ReferenceDTO pending(long party) => VchHelper.getPendingRefs(4, 1, party, 20, 0, null, 0, 0).SingleOrDefault();

        [Fact]
        public void PendingRef_ClearsTheKindsPendingReferencesOfTheChosenParty_DatedWithTheRemarks()
        {
            order("SO-1", "Ravi Traders", 10);
            order("SO-2", "Mohan Stores", 4);
            long refCode = pending(11).tmpRefCode;

            // Purchase orders: none of these.
            Assert.Equal(0, PendingRefViewModel.clearPendingReferences(13, 4, 0, null, day, "", 0, 0, 0));
            // Sales orders of the account Ravi Traders.
            Assert.Equal(1, PendingRefViewModel.clearPendingReferences(12, 4, 0, null, day.AddDays(5), "Closed", 0, 11, 0));
            Assert.Null(pending(11));
            Assert.Equal("SO-2", pending(14).RefNo);
            Assert.True(ServiceRegistry.Resolve<IInvoiceRepository>().getCancelRefDateNarration(refCode, out DateTime date, out string remarks));
            Assert.Equal((day.AddDays(5), "Closed"), (date, remarks));
        }

        [Fact]
        public void PendingRef_ByReferenceDateTypedInItsDateBox_ClearsWhatIsPendingNow()
        {
            order("SO-1", "Ravi Traders", 10);
            var sale = new InvoiceDTO { VchType = 9, VchNo = "S-1", Date = day.AddDays(10), MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 4, Price = 50, Amt = 200 });
            sale.AO.Add(new AORADTO { RefArr = new List<ReferenceDTO> { new ReferenceDTO { Method = 2, tmpRefCode = pending(11).tmpRefCode, No = "SO-1", Value1 = 4, ItemSrNo = 1 } } });
            save(sale);
            long refCode = pending(11).tmpRefCode;

            // The Reference Date as the screen's date box (BoxType 2) leaves it, with the company's separator and order.
            var (sep, format) = (CompSettings.DateSeperator, CompSettings.DateFormat);
            (CompSettings.DateSeperator, CompSettings.DateFormat) = ("/", 1);
            DateTime? refDate = PendingRefViewModel.parseDate("10/06/2025");
            (CompSettings.DateSeperator, CompSettings.DateFormat) = (sep, format);
            Assert.Equal(day, refDate);
            Assert.Equal(1, PendingRefViewModel.clearPendingReferences(12, 4, 0, refDate, day.AddDays(15), "", 0, 0, 0));
            Assert.Null(pending(11));
            Assert.Empty(ServiceRegistry.Resolve<IInvoiceRepository>().getPendingOrderRefCol(DateTime.MaxValue, 0, 12, 0, 0, 4, 0, 0L, 0, 0));
            double clearedQty = 0, clearedAltQty = 0;
            ServiceRegistry.Resolve<IInvoiceRepository>().ifCancelRefExist(refCode, ref clearedQty, ref clearedAltQty);
            Assert.Equal(6, Math.Abs(clearedQty));
        }

        [Fact]
        public void ClearBillRef_PartlyClearedPurchaseOrder_ClearsTheRestOfBothUnitsAgainstTheOrder()
        {
            var order = new InvoiceDTO { VchType = 13, VchNo = "PO-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            order.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 10, QtyMainUnit = 10, QtyAltUnit = 5, Price = 50, Amt = 500 });
            save(order);
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            var pendingRef = repo.getPendingOrderRefCol(day, 0, 13, 0, 0, 4, 0, 0L, 0, 0).Single();
            // 4 of 10 (2 of 5 in the alternate unit) already cleared, as the cancel-reference dialog leaves it.
            Assert.True(repo.saveCanceledRef(new ReferenceDTO { tmpRefCode = pendingRef.tmpRefCode, Value1 = -4, Value2 = -2, Date = day }));

            // Clear Pending References on the rest, as ClearBillRefViewModel.saveRec does (its constructor needs WPF).
            bool alternateUnit = CompSettings.AlternateUnit;
            CompSettings.AlternateUnit = true;
            try
            {
                var vm = (ClearBillRefViewModel)FormatterServices.GetUninitializedObject(typeof(ClearBillRefViewModel));
                var type = typeof(ClearBillRefViewModel);
                type.GetField("_tempRefDataCol", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, repo.getPendingOrderRefCol(day, 0, 13, 0, 0, 4, 0, 0L, 0, 0));
                Assert.True((bool)type.GetMethod("saveRec", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { day.AddDays(5) }));
            }
            finally
            {
                CompSettings.AlternateUnit = alternateUnit;
            }
            double clearedQty = 0, clearedAltQty = 0;
            Assert.True(repo.ifCancelRefExist(pendingRef.tmpRefCode, ref clearedQty, ref clearedAltQty));
            Assert.Equal((-10.0, -5.0), (clearedQty, clearedAltQty));
        }

        [Fact]
        public void CancelRefDialog_ShowsTheReference_SavesTheClearedQuantity_ReopensIt()
        {
            long orderCode = order("SO-7", "Ravi Traders", 10);
            long refCode = pending(11).tmpRefCode;
            FrmCancelRefViewModel dialog() => new FrmCancelRefViewModel(1601, orderCode, 20, 11, refCode, 12, 0, day, "", "SO-7", 1, "", "", "", "", "", false, 0, 0);

            var vm = dialog();
            Assert.Equal(("Clear Pending Order", "Order No. - SO-7  :  Dated - 10-06-2025", "10-06-2025", "10"), (vm.HeadingText, vm.RefNoDisplay, vm.ClearingDate, vm.QtyMainUnit));
            bool? closed = null;
            vm.RequestClose += (s, ok) => closed = ok;
            vm.QtyMainUnit = "4";
            vm.Remarks = "Short supply";
            vm.OkCommand.Execute(null);
            Assert.True(closed);
            Assert.Equal(6, pending(11).tmpBalance1);

            var reopened = dialog();
            Assert.Equal(("4", "Short supply"), (reopened.QtyMainUnit, reopened.Remarks));
        }

        [Fact]
        public void CancelRefDialog_ParametrisedClearingChanged_ReferenceTotalFollowsTheChange()
        {
            long orderCode = order("SO-9", "Ravi Traders", 10);
            long refCode = pending(11).tmpRefCode;
            db.ItemParamDetSet.Add(new ItemParamDetEntity { RecordType = MasterServiceRepository.RECORD_PARAM_STOCK, VoucherCode = (int)orderCode, ItemCode = 20, ItemSrNo = 1, SerialNo = 1, Date = day, ParamText1 = "Red", ParamValue1 = 10 });
            db.SaveChanges();
            bool multiParam = CompSettings.EnableMultiParamStock;
            CompSettings.EnableMultiParamStock = true;
            try
            {
                FrmCancelRefViewModel dialog() => new FrmCancelRefViewModel(1601, orderCode, 20, 11, refCode, 12, 0, day, "", "SO-9", 1, "Red", "", "", "", "", true, 0, 0);

                // Red cleared 4, then the clearing changed to 6: 4 of the order's 10 stay pending.
                var vm = dialog();
                vm.QtyMainUnit = "4";
                vm.OkCommand.Execute(null);
                Assert.Equal(6, pending(11).tmpBalance1);
                vm = dialog();
                Assert.Equal("4", vm.QtyMainUnit);
                vm.QtyMainUnit = "6";
                vm.OkCommand.Execute(null);
                Assert.Equal(4, pending(11).tmpBalance1);
            }
            finally
            {
                CompSettings.EnableMultiParamStock = multiParam;
            }
        }
    }
}
