using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// A voucher of each kind saved, opened, modified and deleted through InvoiceService as the voucher
    /// screens call it, on the repositories over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherLifecycleTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public VoucherLifecycleTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IVchListingRepository>(new VchListingRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(111, 1, "Cash-in-hand");
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(13, 2, "Bank Charges");
            db.master(20, 6, "Pen");
            db.master(21, 6, "Ink");
            db.master(22, 6, "Ink Pen");
            db.master(30, 11, "Main Store");
            db.master(31, 11, "Shop");
            db.master(40, 9, "Freight", option2: 1);
            db.master(41, 4, "Office");
            db.master(50, 21, "Main", option1: 9);
            db.master(51, 21, "Main", option1: 14);
            db.master(52, 21, "Main", option1: 8);
        }

        private void delete(long vchCode, int vchType)
        {
            string err = "";
            Assert.True(service.delete(vchCode, vchType, ref err), err);
            Assert.Null(service.getInvoiceByCode(vchCode, vchType));
            Assert.DoesNotContain(db.Tran2Set, l => l.VchCode == vchCode);
            Assert.DoesNotContain(db.Tran3Set, r => r.VchCode == vchCode);
        }

        [Fact]
        public void Sale_TwoItems_SavedListedOpenedModifiedDeleted()
        {
            // As CreateInvoiceViewModel.toInvoiceDTO gives it.
            var sale = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store", ShortNar = "Counter sale" };
            sale.ItemEntries.Add(new ItemDetail { tmpItemMast = new ItemDTO(), ItemName = "Pen", UnitName = "Pcs", Qty = 10, Price = 50, Amt = 500, STPercent = 18, STAmount = 90, tmpItemBatchesDet = new List<BatchReference> { new BatchReference { BatchNo = "B7" } } });
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Ink", UnitName = "Btl", Qty = 2, Price = 45, Amt = 90 });
            sale.BSDetails.Add(new BSDetail { BSName = "Freight", Amt = 10 });
            long code = save(sale);

            Assert.Equal("S-1", new VchListingService().getVchList4VchWisePaged(9, 0, 10, null, null).rows.Single().C2);
            var open = service.getInvoiceByCode(code, 9);
            Assert.Equal(("Ravi Traders", "Sales", "Main Store", "Main", "Counter sale"), (open.MasterName1, open.MasterName2, open.ConMCName, open.VchSeriesName, open.ShortNar));
            Assert.Equal(new[] { ("Pen", 10.0, "Pcs", 500.0), ("Ink", 2.0, "Btl", 90.0) }, open.ItemEntries.Select(i => (i.ItemName, i.Qty, i.UnitName, i.Amt)).ToArray());
            Assert.Equal((18.0, 90.0, "B7"), (open.ItemEntries[0].STPercent, open.ItemEntries[0].STAmount, open.ItemEntries[0].tmpItemBatchesDet.Single().BatchNo));
            Assert.Equal(("Freight", 10.0), (open.BSDetails.Single().BSName, open.BSDetails.Single().Amt));
            Assert.Equal(600, open.NetAmt);
            // The sale goes out of stock and the party owes its amount.
            Assert.Equal(-12, db.Tran2Set.Where(l => l.RecType == VoucherConstants.T2_ITEM_DATA).Sum(l => l.Value1));
            Assert.Equal(-600, service.getAccountBalance(11, day));

            int stamp = service.getVchStamp(code);
            var modified = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            modified.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 4, Price = 50, Amt = 200 });
            Assert.Equal(code, save(modified, code));
            Assert.Equal(("Pen", 4.0), (service.getInvoiceByCode(code, 9).ItemEntries.Single().ItemName, service.getInvoiceByCode(code, 9).ItemEntries.Single().Qty));
            Assert.True(service.getVchStamp(code) > stamp);
            Assert.Equal(-200, service.getAccountBalance(11, day));

            delete(code, 9);
            Assert.Equal(0, service.getAccountBalance(11, day));
        }

        [Fact]
        public void Receipt_TwoAccounts_WithBillReference_OpenedModifiedCancelledDeleted()
        {
            // As CreateAccVchDoubleEntryViewModel.populateDTO gives it (bill reference: debit negative).
            InvoiceDTO receipt(double amount, long refCode = 0)
            {
                var dto = new InvoiceDTO { VchType = 14, VchSeriesName = "Main", VchNo = "R-1", Date = day, VchOtherInfoDetails = new VchOtherInfoDTO { Narration1 = "Paid by Ravi" }, tmpVchConfig = new VchConfigDTO() };
                dto.AccEntries.Add(new AccDetail { AccountName = "Cash", tmpAccMast = new AccountDTO(), AmountType = 1, AmtMainCur = amount });
                var party = new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = amount, ShortNar = "Bill 7" };
                party.BillRefs.Add(new ReferenceDTO { Method = 1, No = "INV-7", Value1 = amount, tmpRefCode = refCode, tmpRecType = 1 });
                dto.AccEntries.Add(party);
                return dto;
            }
            long code = save(receipt(1000));

            var open = service.getInvoiceByCode(code, 14);
            Assert.Equal(new[] { ("Cash", 1, 1000.0), ("Ravi Traders", 2, 1000.0) }, open.AccEntries.Select(a => (a.AccountName, a.AmountType, a.AmtMainCur)).ToArray());
            Assert.Equal("Bill 7", open.AccEntries[1].ShortNar);
            Assert.Equal("Paid by Ravi", open.VchOtherInfoDetails.Narration1);
            var bill = Assert.IsType<ReferenceDTO>(open.AccEntries[1].BillRefs.Single());
            Assert.Equal(("INV-7", 1000.0), (bill.No, bill.Value1));
            Assert.Equal(1000, service.getAccountBalance(11, day));
            // The party's credit of the day, all of it in cash.
            double cash = 0;
            Assert.Equal(-1000, service.getDrCrAmtIn1DayWithCash(11, day, 2, 0, ref cash));
            Assert.Equal(1000, cash);

            Assert.Equal(code, save(receipt(1200, bill.tmpRefCode), code));
            Assert.Equal(1200, service.getInvoiceByCode(code, 14).AccEntries[1].AmtMainCur);
            Assert.Equal(bill.tmpRefCode, db.Tran3Set.Single().RefCode);
            Assert.Equal(1200, service.getAccountBalance(11, day));

            string err = "";
            Assert.True(service.cancelInvoice(code, "Cheque returned", 14, ref err), err);
            Assert.True(service.isVchCancelled(code));
            Assert.Equal(0, service.getAccountBalance(11, day));
            Assert.True(service.getInvoiceByCode(code, 14).Cancelled);

            delete(code, 14);
        }

        [Fact]
        public void StockJournal_GeneratedAndConsumedItems_WithCostCentre()
        {
            // As frmStockJournalVchViewModel.writeData2Object gives it.
            InvoiceDTO journal(double qty)
            {
                var dto = new InvoiceDTO { VchType = 8, VchSeriesName = "Main", VchNo = "SJ-1", Date = day, MasterName1 = "Main Store", ConMCName = "Shop", VchOtherInfoDetails = new VchOtherInfoDTO { Narration1 = "Assembly" } };
                dto.ItemEntries.Add(new ItemDetail { SrNo = 1, ItemName = "Ink Pen", Qty = qty, Price = 60, Amt = 60 * qty });
                dto.ItemEntries1.Add(new ItemDetail { SrNo = 1, ItemName = "Pen", Qty = qty, Price = 50, Amt = 50 * qty });
                dto.ItemEntries1.Add(new ItemDetail { SrNo = 2, ItemName = "Ink", Qty = qty, Price = 10, Amt = 10 * qty });
                dto.CCEntries = new List<CCDataDTO> { new CCDataDTO { CCName = "Office", AccName = "Bank Charges", AmtMainCur = 5 } };
                return dto;
            }
            // The screen's series list: the series masters of the type.
            Assert.Equal(new[] { "Main" }, service.GetSeriesList(8));
            long code = save(journal(3));

            var open = service.getInvoiceByCode(code, 8);
            Assert.Equal(("Main Store", "Shop", "Assembly"), (open.MasterName1, open.ConMCName, open.VchOtherInfoDetails.Narration1));
            Assert.Equal(("Ink Pen", 3.0, "Main Store"), (open.ItemEntries.Single().ItemName, open.ItemEntries.Single().Qty, open.ItemEntries.Single().ItemMCName));
            var consumed = open.ItemEntries1.Select(o => Assert.IsType<ItemDetail>(o)).ToList();
            Assert.Equal(new[] { (1, "Pen", "Shop"), (2, "Ink", "Shop") }, consumed.Select(i => (i.SrNo, i.ItemName, i.ItemMCName)).ToArray());
            Assert.Equal(("Office", "Bank Charges", 5.0), (service.getCCEntriesByVchCode(code).Single().CCName, service.getCCEntriesByVchCode(code).Single().AccName, service.getCCEntriesByVchCode(code).Single().AmtMainCur));
            // Generated items come into stock, consumed ones go out.
            Assert.Equal(new[] { 3.0, -3.0, -3.0 }, db.Tran2Set.Where(l => l.RecType == VoucherConstants.T2_ITEM_DATA).OrderBy(l => l.SrNo).Select(l => l.Value1).ToArray());

            Assert.Equal(code, save(journal(5), code));
            Assert.Equal(5, service.getInvoiceByCode(code, 8).ItemEntries.Single().Qty);
            delete(code, 8);
        }

        [Fact]
        public void SecondVoucherWithTheSameNumber_RefusedWhereTheSeriesForbidsIt()
        {
            string err = "";
            Assert.True(new VoucherNumberingRepository(db).modify(new VoucherNumberingDTO { VSCode = 50, NumberingType = (int)enuNumType.Manual, DuplicateBillNo = (int)enuDuplicateActionType.NotAllowed }, ref err), err);
            InvoiceDTO sale(string series)
            {
                var dto = new InvoiceDTO { VchType = 9, VchSeriesName = series, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders" };
                dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 1, Price = 50, Amt = 50 });
                return dto;
            }
            long first = save(sale("Main"));

            long code = 0;
            Assert.False(service.createInvoice(sale("Main"), ref err, false, 0, ref code));
            Assert.Contains("already exists", err);
            Assert.Single(db.Tran1Set);
            // The voucher itself may keep its number when modified.
            Assert.Equal(first, save(sale("Main"), first));
        }

        [Fact]
        public void AutoNumberedVoucher_DeleteIsQuestionedButAllowed()
        {
            string err = "";
            Assert.True(new VoucherNumberingRepository(db).modify(new VoucherNumberingDTO { VSCode = 50, NumberingType = (int)enuNumType.Automatic, StartingNo = 1 }, ref err), err);
            var sale = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", Date = day, MasterName1 = "Ravi Traders" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 1, Price = 50, Amt = 50 });
            long code = save(sale);
            // The screens ask before deleting an automatically numbered voucher (cancelling keeps the sequence).
            Assert.False(service.canBeDeleted(code, 9, ref err));
            Assert.Equal(InvoiceRepository.AUTO_VCH_NUM_WARN_DELETE, err);
            delete(code, 9);
        }
    }
}
