using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Bill references, order references and the ledger reconciliation as the voucher, reference and
    /// report screens reach them (InvoiceService, BillReferenceService, VchHelper, the repositories)
    /// over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class BillReferenceTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public BillReferenceTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(14, 2, "State Bank", 112);
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
        }

        private static InvoiceDTO vch(int vchType, string vchNo, params (string acc, int side, double amount, ReferenceDTO bill)[] lines)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchNo = vchNo, Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            foreach (var (acc, side, amount, bill) in lines)
            {
                var line = new AccDetail { AccountName = acc, AmountType = side, AmtMainCur = amount };
                if (bill != null) line.BillRefs.Add(bill);
                dto.AccEntries.Add(line);
            }
            return dto;
        }

        [Fact]
        public void SaleWithNewReference_ReceiptAdjustsIt_NoLongerPending()
        {
            var refs = new BillReferenceService(ServiceRegistry.Resolve<IInvoiceRepository>());
            // The sale as the invoice screen gives it (no account lines), its party kept bill by bill: the
            // invoice makes its default reference under its number.
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 11, Value = "{\"BillByBillBalancing\":true}" });
            var sale = vch(9, "S-1");
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 118, Amt = 1180 });
            bool billByBill = CompSettings.BillByBill;
            CompSettings.BillByBill = true;
            try
            {
                long saleCode = save(sale);

                // A receipt's credit line is offered the party's debit bills, not its credit ones.
                var pending = refs.GetPendingReferencesForDisplay(11, 1, null, 0, 0, 0, false);
                var bill = pending.Single().reference;
                Assert.Equal(("S-1", -1180.0, day), (bill.No, bill.tmpBalance1, bill.DueDate));
                Assert.EndsWith(" Dr, Due on " + day.ToString("dd-MM-yyyy"), pending.Single().displayText);
                Assert.Empty(refs.GetPendingReferencesForDisplay(11, -1, null, 0, 0, 0, false));
                Assert.True(refs.NewRefExist(1, 11, 0, " s-1 ", out long madeBy, out int type, out _, out string vchNo));
                Assert.Equal((saleCode, 9, "S-1"), (madeBy, type, vchNo));

                // The popup's adjustment names the bill by its number only.
                save(vch(14, "R-1", ("Cash", 1, 1180, null), ("Ravi Traders", 2, 1180, new ReferenceDTO { Method = 2, No = "S-1", Value1 = 1180, tmpRecType = 1 })));

                Assert.Empty(refs.GetPendingReferencesForDisplay(11, 1, null, 0, 0, 0, false));
                double qty = 0, alt = 0, amount = 0;
                ServiceRegistry.Resolve<IInvoiceRepository>().getRefBalancesByRefCode(bill.tmpRefCode, ref qty, ref alt, ref amount);
                Assert.Equal(0, qty);
                // Modified, the sale keeps its bill (and the receipt's adjustment of it); it can no longer go.
                string err = "";
                Assert.True(service.createInvoice(sale, ref err, true, 5, ref saleCode), err);
                Assert.Empty(refs.GetPendingReferencesForDisplay(11, 1, null, 0, 0, 0, false));
                Assert.False(service.delete(saleCode, 9, ref err));
            }
            finally { CompSettings.BillByBill = billByBill; }
        }

        [Fact]
        public void OrderTakenByInvoice_NoLongerPending_PendingAgainWhenTheInvoiceGoes_ThenCleared()
        {
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            var order = new InvoiceDTO { VchType = 12, VchNo = "SO-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            order.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500 });
            long orderCode = save(order);
            // The order entry of a sale (direction 1) lists the sale orders of the party and item.
            var pending = VchHelper.getPendingRefs(4, 1, 11, 20, 0, null, 0, 0).Single();
            Assert.Equal(("SO-1", 10.0, 50.0), (pending.RefNo, pending.tmpBalance1, pending.NewRefPrice));
            Assert.Empty(VchHelper.getPendingRefs(4, 2, 11, 20, 0, null, 0, 0));

            var sale = new InvoiceDTO { VchType = 9, VchNo = "S-2", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = 10, Price = 50, Amt = 500 });
            sale.AO.Add(new AORADTO { MasterCode1 = 20, RefArr = new List<ReferenceDTO> { new ReferenceDTO { Method = 2, tmpRefCode = pending.tmpRefCode, No = "SO-1", Value1 = 10, ItemSrNo = 1 } } });
            long saleCode = save(sale);

            Assert.Empty(VchHelper.getPendingRefs(4, 1, 11, 20, 0, null, 0, 0));
            Assert.Equal(0, db.Tran2Set.Single(l => l.VchCode == orderCode).Balance1);
            Assert.True(repo.checkIfOrderAdjustmentExist(orderCode));
            Assert.Equal(pending.tmpRefCode, Assert.IsType<ReferenceDTO>(service.getInvoiceByCode(saleCode, 9).AO.Single().RefArr.Single()).tmpRefCode);

            string err = "";
            Assert.True(service.delete(saleCode, 9, ref err), err);
            Assert.Equal(10, db.Tran2Set.Single(l => l.VchCode == orderCode).Balance1);

            // Clear Pending References (ClearBillRefViewModel.saveRec) clears what is pending on the day.
            var toClear = repo.getPendingOrderRefCol(day, 0, 12, 11, 0, 4, 0, 0L, 0, 0).Single();
            toClear.Value1 = -toClear.Value1;
            Assert.True(repo.saveCanceledRef(toClear));
            Assert.Empty(VchHelper.getPendingRefs(4, 1, 11, 20, 0, null, 0, 0));
            double cleared = 0, alt = 0;
            Assert.True(repo.ifCancelRefExist(pending.tmpRefCode, ref cleared, ref alt));
            Assert.Equal(-10, cleared);
            Assert.False(service.delete(orderCode, 12, ref err));
        }

        [Fact]
        public void PdcRetainOptions_ReadBackWhereTheyAreSaved()
        {
            // frmPDC saves Save PDC Date, Chq Rcvd Date and Retain Voucher Date, and reads them back on opening.
            var config = new MastConfigService(new MastConfigRepository(db));
            config.LoadRetainPDCDateForVch(out bool pdcDate, out bool rcvdDate, out bool vchDate);
            Assert.Equal((false, false, false), (pdcDate, rcvdDate, vchDate));
            config.SaveRetainPDCDateForVch(true, false, true);
            config.LoadRetainPDCDateForVch(out pdcDate, out rcvdDate, out vchDate);
            Assert.Equal((true, false, true), (pdcDate, rcvdDate, vchDate));
        }

        [Fact]
        public void ReconciledBankLine_KeepsItsDate_UntilUnreconciled()
        {
            long code = save(vch(14, "R-2", ("State Bank", 1, 500, null), ("Ravi Traders", 2, 500, null)));
            var ledger = ServiceRegistry.Resolve<IMasterServiceRepository>();

            ledger.updateReconStatusInLedger(true, "Seen on statement", code, VoucherConstants.T2_ACC_DATA, 17, day.AddDays(2));
            Assert.All(db.Tran2Set.Where(l => l.VchCode == code), l => Assert.Equal((true, "Seen on statement", (DateTime?)day.AddDays(2)), (l.Reconciled, l.ReconRemarks, l.ReconDate)));
            // Reconciled again with no date given, the line keeps the date it has.
            ledger.updateReconStatusInLedger(true, "Checked", code, VoucherConstants.T2_ACC_DATA, 17, DateTime.MinValue);
            Assert.Equal(day.AddDays(2), db.Tran2Set.First(l => l.VchCode == code).ReconDate);

            ledger.updateReconStatusInLedger(false, "", code, VoucherConstants.T2_ACC_DATA, 17, DateTime.MinValue);
            Assert.All(db.Tran2Set.Where(l => l.VchCode == code), l => Assert.Null(l.ReconDate));
            Assert.Throws<InvalidOperationException>(() => ledger.updateReconStatusInLedger(true, "", 999, VoucherConstants.T2_ACC_DATA, 17, day));
        }
    }
}
