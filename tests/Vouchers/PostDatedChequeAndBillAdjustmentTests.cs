using System;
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
    /// The accounting voucher screens' post-dated receipt and the bill-by-bill popup's adjustment against a
    /// pending bill, saved through InvoiceService and read back by the PDC register and the popup.
    /// </summary>
    [Collection("ContextFactory")]
    public class PostDatedChequeAndBillAdjustmentTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public PostDatedChequeAndBillAdjustmentTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(13, 2, "Purchases");
            db.master(14, 2, "State Bank", 112);
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
        }

        [Fact]
        public void ReceiptEnteredAsPdc_InTheRegisterButNotTheBalance_ReopenedAsPdc()
        {
            // As CreateAccVchSingleEntryViewModel.populateDTO gives it with Type "PDC" and a PDC date.
            var receipt = new InvoiceDTO { VchType = 14, VchNo = "R-1", Date = day, MasterName1 = "State Bank", TranType = 1, PDCDate = day.AddDays(20) };
            receipt.AccEntries.Add(new AccDetail { AccountName = "State Bank", AmountType = 1, AmtMainCur = 500, InstrumentNo = "000123", InstrumentType = 1 });
            receipt.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 500 });
            long code = save(receipt);

            // The PDC register (frmPDC) lists post-dated vouchers up to the last one's date.
            Assert.Equal(day, OtherServices.getLastPDCVchDate());
            Assert.Equal(0, service.getAccountBalance(11, day.AddDays(30)));
            var open = service.getInvoiceByCode(code, 14);
            Assert.Equal((1, day.AddDays(20), "000123"), (open.TranType, open.PDCDate, open.AccEntries[0].InstrumentNo));
        }

        [Fact]
        public void PaymentAgainstAPendingBill_LeavesItsBalanceReduced()
        {
            var refs = new BillReferenceService(ServiceRegistry.Resolve<IInvoiceRepository>());
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 11, Value = "{\"BillByBillBalancing\":true}" });
            var purchase = new InvoiceDTO { VchType = 2, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Purchases", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 20, Price = 50, Amt = 1000 });
            bool billByBill = CompSettings.BillByBill;
            CompSettings.BillByBill = true;
            try
            {
                save(purchase);
                // The popup of a payment's debit line (Value1 -400) lists the party's credit bills; picking one
                // adds a row against it for the line's amount.
                var bill = refs.GetPendingReferencesForDisplay(11, -1, null, 0, 0, 0, false).Single().reference;
                var row = refs.adjustmentAgainst(bill, -400, Enumerable.Empty<ReferenceDTO>());
                Assert.Equal((VoucherConstants.METHOD_ADJUSTMENT, "P-1", bill.tmpRefCode, -400.0), (row.Method, row.No, row.tmpRefCode, row.Value1));
                // A second pick, with the line allocated, adds nothing more.
                Assert.Equal(0, refs.adjustmentAgainst(bill, -400, new[] { row }).Value1);

                // As CreateAccVchSingleEntryViewModel.populateDTO gives the payment: the cash leg, then the party with the row.
                var payment = new InvoiceDTO { VchType = 19, VchNo = "PY-1", Date = day, MasterName1 = "Cash" };
                payment.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 2, AmtMainCur = 400 });
                var party = new AccDetail { AccountName = "Ravi Traders", AmountType = 1, AmtMainCur = 400 };
                row.tmpRecType = 1;
                party.BillRefs.Add(row);
                payment.AccEntries.Add(party);
                save(payment);

                var left = refs.GetPendingReferencesForDisplay(11, -1, null, 0, 0, 0, false).Single();
                Assert.Equal(("P-1", 600.0), (left.reference.No, left.reference.tmpBalance1));
                Assert.Equal(600, service.getAccountBalance(11, day));
            }
            finally { CompSettings.BillByBill = billByBill; }
        }
    }
}
