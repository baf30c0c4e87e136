using System;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// An account's opening balance and opening bills as its master screen saves them (AccountService), read by
    /// the voucher screens' balance lookup and bill-by-bill popup, and a receipt saved against them.
    /// </summary>
    [Collection("ContextFactory")]
    public class OpeningBalanceAndBillTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public OpeningBalanceAndBillTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IAccountRepository>(new AccountRepository(db));
            db.master(10, 2, "Cash", 111);
        }

        /// <summary>As CustomerMastViewModel gives the account: OPBal debit negative, the bills its opening popup made.</summary>
        private long account(string oldName, params BillByBillDetDto[] bills)
        {
            string err = "";
            var dto = new AccountDTO { Name = "Ravi Traders", OPBal = -1000, BillByBillBalancing = true, BillByBillDetail = bills.ToList() };
            Assert.True(oldName == null ? new AccountService().createAccount(dto, ref err) : new AccountService().modifyAccount(oldName, dto, ref err), err);
            return dto.Code;
        }

        /// <summary>As CreateAccVchSingleEntryViewModel.populateDTO gives a receipt: cash debited, the party credited with its bill rows.</summary>
        private void receipt(double amount, params ReferenceDTO[] rows)
        {
            var dto = new InvoiceDTO { VchType = 14, VchNo = "R-" + amount, Date = day, MasterName1 = "Cash" };
            dto.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 1, AmtMainCur = amount });
            var party = new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = amount };
            party.BillRefs.AddRange(rows);
            dto.AccEntries.Add(party);
            save(dto);
        }

        [Fact]
        public void OpeningBalance_InTheBalanceBeforeAndAfterAReceipt()
        {
            account(null);
            // The screens show a negative balance as Dr.
            Assert.Equal(-1000, service.getAccountBalance("Ravi Traders", day));
            receipt(600);
            Assert.Equal(-400, service.getAccountBalance("Ravi Traders", day));
            Assert.Equal(-1000, new AccountService().getAccountByName("Ravi Traders").OPBal);
        }

        [Fact]
        public void OpeningBill_PendingUntilAReceiptAgainstItClearsIt()
        {
            var ob1 = new BillByBillDetDto { Method = 1, RefNo = "OB-1", Date = new DateTime(2025, 3, 20), Value1 = -1000 };
            long code = account(null, ob1);
            var refs = new BillReferenceService(ServiceRegistry.Resolve<IInvoiceRepository>());
            // A receipt's credit line lists the debit bills.
            var bill = refs.GetPendingReferencesForDisplay(code, 1, null, 0, 0, 0, false).Single().reference;
            Assert.Equal(("OB-1", -1000.0, new DateTime(2025, 3, 20)), (bill.No, bill.tmpBalance1, bill.Date));

            var row = refs.adjustmentAgainst(bill, 1000, Enumerable.Empty<ReferenceDTO>());
            row.tmpRecType = 1;
            receipt(1000, row);
            Assert.Empty(refs.GetPendingReferencesForDisplay(code, 1, null, 0, 0, 0, false));
            // The account saved again keeps the bill's code, so the receipt still clears it.
            account("Ravi Traders", ob1);
            Assert.Empty(refs.GetPendingReferencesForDisplay(code, 1, null, 0, 0, 0, false));
        }

        [Fact]
        public void AccountWithOpeningBalanceAndBill_DeletedWithThem_OneInAVoucherRefused()
        {
            string err = "";
            long code = account(null, new BillByBillDetDto { Method = 1, RefNo = "OB-1", Value1 = -1000 });
            Assert.True(db.Folio1Set.Any(f => f.Number == code) && db.Tran3Set.Any(t => t.MasterCode1 == code));
            Assert.True(new MasterService().deleteMasterByCode((int)code, ref err), err);
            Assert.False(db.Folio1Set.Any(f => f.Number == code) || db.Tran3Set.Any(t => t.MasterCode1 == code));

            code = account(null);
            receipt(600);
            Assert.False(new MasterService().deleteMasterByCode((int)code, ref err));
            Assert.Equal("Transactions exist for 'Ravi Traders'.", err);
        }
    }
}
