using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// The questions the screens ask about saved vouchers, the billing details saved for them and the
    /// posting screens' saved choices, through InvoiceService and the invoice repository as the screens
    /// reach them, on the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherQuestionsTests : IDisposable
    {
        private readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();
        private readonly InvoiceService service = new InvoiceService();
        private readonly IInvoiceRepository oldInvoiceRepo = ServiceRegistry.IsRegistered<IInvoiceRepository>() ? ServiceRegistry.Resolve<IInvoiceRepository>() : null;
        private readonly IInvoiceRepository repo;
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public VoucherQuestionsTests()
        {
            repo = new InvoiceRepository(db);
            ServiceRegistry.Register(repo);
            void master(int code, short type, string name, int parent = 0, short option1 = 0)
                => db.Master1Set.Add(new Master1Entity { Code = code, MasterType = type, Name = name, ParentGroupCode = parent, Option1 = option1 });
            master(111, 1, "Cash-in-hand");
            master(10, 2, "Cash", 111);
            master(11, 2, "Ravi Traders", 116);
            master(12, 2, "Sales");
            master(13, 2, "IGST Payable");
            master(20, 6, "Pen");
            master(21, 6, "Ink");
            master(50, 21, "Main", option1: 9);
            master(51, 21, "Main", option1: 16);
        }

        public void Dispose()
        {
            if (oldInvoiceRepo != null) ServiceRegistry.Register(oldInvoiceRepo);
        }

        private long save(InvoiceDTO dto)
        {
            string err = "";
            long code = 0;
            Assert.True(service.createInvoice(dto, ref err, false, 0, ref code), err);
            return code;
        }

        private long sale(string no, DateTime date, double penQty, double price)
        {
            var dto = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = no, Date = date, MasterName1 = "Ravi Traders", MasterName2 = "Sales" };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", UnitName = "Pcs", Qty = penQty, Price = price, Amt = penQty * price });
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Ink", UnitName = "Btl", Qty = 1, Price = 45, Amt = 45 });
            return save(dto);
        }

        private InvoiceDTO journal(string no, DateTime date, double amount)
        {
            var dto = new InvoiceDTO { VchType = 16, VchSeriesName = "Main", VchNo = no, Date = date };
            dto.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 1, AmtMainCur = amount });
            dto.AccEntries.Add(new AccDetail { AccountName = "IGST Payable", AmountType = 2, AmtMainCur = amount });
            return dto;
        }

        [Fact]
        public void LastTransactionsOfAnItem_PDCsDue_AndTheOriginalOfAReturn()
        {
            sale("S-1", day.AddDays(-2), 10, 50);
            long second = sale("S-2", day, 4, 55);
            sale("S-3", day.AddDays(5), 1, 60);

            // The invoice screen's last transactions: the party's Pen lines up to the day, latest first.
            var last = service.getItemLastTransactionsForSalePurc("Ravi Traders", "Pen", 9, 5, day, 0, 1);
            Assert.Equal(new[] { ("S-2", 4.0, 55.0, "Pcs"), ("S-1", 10.0, 50.0, "Pcs") }, last.Select(t => (t.VchNo, t.Qty, t.NettPrice, t.MainUnit)).ToArray());
            Assert.Equal("S-1", service.getItemLastTransactionsForSalePurc("Ravi Traders", "Pen", 9, 5, day, second, 1).Single().VchNo);
            Assert.Equal(4, service.getItemLastTransactionsForSalePurc("Ravi Traders", "", 9, 100, day, 0, 0).Count);

            // A sale return names its original sale by number: found with its date and first item's unit.
            long vchCode = 0;
            DateTime vchDate = DateTime.MinValue;
            string hsn = "", unit = "";
            Assert.True(repo.checkVchNo4SalePurcRetValidation(50, " s-1 ", 3, 11, ref vchCode, ref vchDate, ref hsn, ref unit));
            Assert.Equal((day.AddDays(-2), "Pcs"), (vchDate, unit));
            Assert.False(repo.checkVchNo4SalePurcRetValidation(50, "S-9", 3, 11, ref vchCode, ref vchDate, ref hsn, ref unit));

            // A post-dated receipt is due on its cheque date.
            var pdc = new InvoiceDTO { VchType = 14, VchSeriesName = "Main", VchNo = "R-1", Date = day, TranType = 1, PDCDate = day.AddDays(20) };
            pdc.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 1, AmtMainCur = 100 });
            pdc.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 100 });
            save(pdc);
            Assert.False(service.checkIfPDCExistsTillDate(day.AddDays(19)));
            Assert.True(service.checkIfPDCExistsTillDate(day.AddDays(20)));
        }

        [Fact]
        public void GeneratedVouchers_FoundAgainByKind_RCMInvoiceNumberAndSection()
        {
            // As AdvanceRCMJVViewModel builds its vouchers: the kind in AutoGeneratedType, the GST JV in GSTInfo.
            var advance = journal("J-1", day, 180);
            advance.AutoGeneratedType = 13;
            long advanceCode = save(advance);
            var summary = journal("J-2", day.AddDays(3), 90);
            summary.GSTInfo = new GstJvDTO { RecType = 2, Type = 0 };
            long summaryCode = save(summary);
            var rcm = journal("J-3", day, 50);
            rcm.GSTRectype = 61;
            rcm.VchGstSumAcc = new VchGstSumDTO { ItemGstDet = new List<ItemGstDetDTO> { new ItemGstDetDTO { RCMNature = 102, OrgVchNo = "RCM/7", DCNoteSection = 3, ITCClaimedStatus = 2 } } };
            long rcmCode = save(rcm);

            long found = 0;
            Assert.True(repo.advanceTaxAccVchExist(ref found, day, 13, 0));
            Assert.Equal(advanceCode, found);
            Assert.False(repo.advanceTaxAccVchExist(ref found, day, 14, 0));
            Assert.Equal((short)13, service.getInvoiceByCode(advanceCode, 16).AutoGeneratedType);
            Assert.True(repo.gstSummaryVchExist(ref found, day, day.AddDays(30), 2, 0, 0));
            Assert.Equal(summaryCode, found);
            Assert.False(repo.gstSummaryVchExist(ref found, day, day.AddDays(30), 1, 0));

            Assert.True(repo.checkForDuplicateRCMInvoiceNo("rcm/7", 0));
            Assert.False(repo.checkForDuplicateRCMInvoiceNo("RCM/7", rcmCode));
            Assert.Equal(3, repo.getDrCrNoteSectionFromVoucher("J-3", day, 16));
            Assert.Equal((short)2, service.getITCClaimedStatus(rcmCode));
            Assert.Equal(1, new VchListingRepository(db).getNoOfConsolidatedRCMVch(day));
        }

        [Fact]
        public void BillingDetails_SavedReadBackAndFoundByMobile()
        {
            long first = sale("S-1", day, 1, 50);
            long second = sale("S-2", day.AddDays(1), 1, 50);

            // The billing details screen, one voucher: saved and read back.
            Assert.True(repo.saveBillingDet(first, new BillingDetDTO { PartyName = "Anil Kumar", Address1 = "12 Park Road", MobileNo = "9800000001", StateCode = 301 }));
            var back = repo.loadBillingDet(first);
            Assert.Equal(("Anil Kumar", "12 Park Road", "9800000001", 301L), (back.PartyName, back.Address1, back.MobileNo, back.StateCode));
            Assert.Null(repo.loadBillingDet(second));
            Assert.False(repo.saveBillingDet(999, new BillingDetDTO { PartyName = "Nobody" }));

            // Date-wise: the period's vouchers come with their details, edited rows are saved together.
            var rows = repo.loadVouchersForDateWiseBilling(day, day.AddDays(1), 9, 0, 1, 11);
            Assert.Equal(new[] { ("S-1", "Anil Kumar"), ("S-2", (string)null) }, rows.Select(r => (r.VchNo, r.BDet.PartyName)).ToArray());
            rows[1].BDet.PartyName = "Sunita Rao";
            rows[1].BDet.MobileNo = "9800000002";
            Assert.True(repo.saveBulkBillingDet(rows));

            // The billing screen looks a customer up by mobile, leaving out the voucher being edited.
            Assert.Equal("Sunita Rao", repo.getDataAccToBillingKeyField(1, " 9800000002 ", 11).PartyName);
            Assert.False(repo.getDataAccToBillingKeyField(1, "9800000002", 11, 0, second).tmpFound);

            string err = "";
            Assert.True(service.delete(second, 9, ref err), err);
            Assert.False(repo.getDataAccToBillingKeyField(1, "9800000002").tmpFound);
        }

        [Fact]
        public void PostingScreensChoices_SavedAndReadBack()
        {
            // The interest screen (type 113, by kind) and the RCM screen (type 122, by series group) keep theirs apart.
            Assert.Null(repo.loadConfigDataForAdvanceVchPosting(113, 1));
            repo.saveConfigDataForAdvanceVchPosting(113, 1, new AdvanceVchConfigDTO { L1 = 51, L2 = 13, L5 = 1 });
            repo.saveConfigDataForAdvanceVchPosting(113, 2, new AdvanceVchConfigDTO { L1 = 51, L2 = 10 });
            repo.saveConfigDataForAdvanceVchPosting(122, 0, new AdvanceVchConfigDTO { L1 = 51, L13 = 16 });
            Assert.Equal((51L, 13, 1), (repo.loadConfigDataForAdvanceVchPosting(113, 1).L1, repo.loadConfigDataForAdvanceVchPosting(113, 1).L2, repo.loadConfigDataForAdvanceVchPosting(113, 1).L5));
            Assert.Equal(10, repo.loadConfigDataForAdvanceVchPosting(113, 2).L2);
            Assert.Equal(16, repo.loadConfigDataForAdvanceVchPosting(122, 0).L13);

            // The clear-balances dialog saves the account of the side it posts; the other side's stays.
            Assert.False(repo.loadClearAccBalConfig(out _, out _, out _, out _, out _, out _));
            repo.saveClearAccBalConfig(51, 13, 0, true, false, 5);
            repo.saveClearAccBalConfig(51, 0, 12, false, true, 10);
            Assert.True(repo.loadClearAccBalConfig(out int series, out int payable, out int receivable, out bool clearRefs, out bool separate, out double cutoff));
            Assert.Equal((51, 13, 12, false, true, 10.0), (series, payable, receivable, clearRefs, separate, cutoff));
        }
    }
}
