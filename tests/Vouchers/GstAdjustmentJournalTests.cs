using System;
using System.Linq;
using Controller;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// A GST summary adjustment journal (RepID 3701, tmpRecType 2) posted as AdvanceRCMJVViewModel posts it.
    /// The view model can't be built under Mono (its Page event needs WPF), so these are the calls its save
    /// makes, with the type it computes: the series list, the existence check, the config save, the journal
    /// handed to the double-entry screen and saved there through InvoiceService, and the config read back.
    /// </summary>
    [Collection("ContextFactory")]
    public class GstAdjustmentJournalTests : VoucherTestData
    {
        private readonly IInvoiceRepository repo;
        private static readonly DateTime day = new DateTime(2025, 6, 30);

        public GstAdjustmentJournalTests()
        {
            repo = new InvoiceRepository(db);
            register(repo);
            register<IVchListingRepository>(new VchListingRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(13, 2, "IGST Input");
            db.master(14, 2, "CGST Payable");
            db.master(15, 2, "SGST Payable");
            db.master(50, 21, "Receipts", option1: 14);
            db.master(51, 21, "Journal Main", option1: 16);
        }

        [Fact]
        public void RegularAdjustment_SavedAndListedAsJournal_ChoiceReloadsAsJournal()
        {
            // InitializeLists: the "Journal Voucher Series" list.
            Assert.Equal(new[] { "Journal Main" }, new InvoiceService().GetSeriesList(TVchType.Receipt));
            long found = 0;
            Assert.False(repo.gstSummaryVchExist(ref found, day.AddDays(-29), day, 2, 0, 0));

            // saveConfigDataForAdvanceVchPosting (config 127: regular adjustment), L13 from the Journal choice.
            repo.saveConfigDataForAdvanceVchPosting(127, 0, new AdvanceVchConfigDTO { L1 = 51, L2 = 13, L5 = 14, L7 = 15, L13 = TVchType.Receipt });

            // buildGSTSummaryDTO: IGST adjustable -60, CGST and SGST 30 each, single rows.
            var dto = new InvoiceDTO { VchType = (short)TVchType.Receipt, VchSeriesName = "Journal Main", VchNo = "J-1", Date = day, GSTRectype = 2,
                GSTInfo = new GstJvDTO { RecType = 2, Type = 0 } };
            dto.AccEntries.Add(new AccDetail { Date = day, VchType = TVchType.Receipt, SrNo = 1, AccountName = "IGST Input", AmountType = TobeCreditedType.Dr, AmtMainCur = 60 });
            dto.AccEntries.Add(new AccDetail { Date = day, VchType = TVchType.Receipt, SrNo = 2, AccountName = "CGST Payable", AmountType = TobeCreditedType.Cr, AmtMainCur = 30 });
            dto.AccEntries.Add(new AccDetail { Date = day, VchType = TVchType.Receipt, SrNo = 3, AccountName = "SGST Payable", AmountType = TobeCreditedType.Cr, AmtMainCur = 30 });
            long code = save(dto);

            var stored = new InvoiceService().getInvoiceByCode(code, 16);
            Assert.Equal((16, "Journal Main"), ((int)stored.VchType, stored.VchSeriesName));
            Assert.Equal("J-1", new VchListingService().getVchList4VchWisePaged(16, 0, 10, null, null).rows.Single().C2);
            Assert.Empty(new VchListingService().getVchList4VchWisePaged(14, 0, 10, null, null).rows);
            Assert.True(repo.gstSummaryVchExist(ref found, day.AddDays(-29), day, 2, 0, 0));
            Assert.Equal(code, found);

            // loadConfigDataForAdvanceVchPosting puts L13 in _udtGen.L1; detectGSTPaymentVchTypeName reads 16 as "Journal".
            Assert.Equal(16, repo.loadConfigDataForAdvanceVchPosting(127, 0).L13);
        }
    }
}
