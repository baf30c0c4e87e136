using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class InvoiceRepositoryTests
    {
        [Fact]
        public void VchNumbers_DuplicateInSeriesRefused_LastVchByDate()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 3, VchNo = "S-1", Date = new DateTime(2025, 4, 5) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 3, VchNo = "S-2", Date = new DateTime(2025, 4, 9) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, VchSeriesCode = 4, VchNo = "T-1", Date = new DateTime(2025, 4, 20) });
            var repo = new InvoiceRepository(db);
            string err = "";

            Assert.False(repo.check4BlankDuplicateVchNo(9, 3, " s-1 ", ref err, "Main", 0));
            Assert.Contains("already exists", err);
            Assert.True(repo.check4BlankDuplicateVchNo(9, 3, "S-1", ref err, "Main", 1));
            Assert.False(repo.check4BlankDuplicateVchNo(9, 3, "", ref err, "Main", 0));
            Assert.True(repo.vchNoExistInSeries(3, "s-2", out DateTime d, out long code, out long refCode, 0, 0, out int type));
            Assert.Equal(2, code);
            Assert.Equal("S-2", repo.getLastVchInSeries(3, true, true).VchNo);
            Assert.Equal("T-1", repo.getLastVch(9, true, true).VchNo);
        }

        [Fact]
        public void AccountBalance_OpeningPlusLinesUpToDate_VoucherLeftOut()
        {
            var db = new InMemoryMasterDbContext();
            db.Folio1Set.Add(new Folio1Entity { Number = 40, Amount1 = 1000 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 1, MasterCode1 = 40, Value1 = -300, Date = new DateTime(2025, 4, 5) });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 2, RecType = 1, MasterCode1 = 40, Value1 = 200, Date = new DateTime(2025, 4, 6) });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 3, RecType = 1, MasterCode1 = 40, Value1 = 50, Date = new DateTime(2025, 4, 7) });
            var repo = new InvoiceRepository(db);

            Assert.Equal(900, repo.getAccountBalance(40, new DateTime(2025, 4, 6)));
            Assert.Equal(1200, repo.getAccountBalance(40, new DateTime(2025, 4, 6), 1));
        }

        [Fact]
        public void TransportList_ReadsTheVouchersTransportDetails_PendingOnlyWithoutEWayBill()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "S1", Date = new DateTime(2025, 4, 5) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchNo = "S2", Date = new DateTime(2025, 4, 6) });
            var gst = new GSTRepository(db);
            gst.saveVchOtherInfo(1, "Fast Cargo", "", DateTime.MinValue, 1, 0, "", "", "", "", DateTime.MinValue);
            gst.saveVchOtherInfo(2, "Road Lines", "", DateTime.MinValue, 1, 0, "", "", "3310", "", DateTime.MinValue);
            var repo = new InvoiceRepository(db);

            Assert.Equal("S1", repo.getVouchersForTransportDet(9, new DateTime(2025, 4, 1), new DateTime(2025, 4, 30)).Single().VchNo);
            Assert.Equal(2, repo.getVouchersForTransportDet(9, new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), pendingOnly: false).Count);
            var names = new TransporterRepository(db, repo).LoadTransportersFromVouchers().Select(t => t.S10).ToArray();
            Assert.Equal(new[] { "Fast Cargo", "Road Lines" }, names);
        }
    }
}
