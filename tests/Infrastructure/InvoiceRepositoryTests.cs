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
            Assert.True(repo.checkIfVchExist4CSData(9, " s-2", 3, out long csCode));
            Assert.Equal(2, csCode);
            Assert.False(repo.checkIfVchExist4CSData(9, "S-2", 4, out csCode));
            Assert.Equal("S-2", repo.getLastVchInSeries(3, true, true).VchNo);
            Assert.Equal("T-1", repo.getLastVch(9, true, true).VchNo);
            Assert.Equal(2, repo.getNextVch(1, 3, new DateTime(2025, 4, 5), "S-1"));
            Assert.Null(repo.getPrevVch(1, 3, new DateTime(2025, 4, 5), "S-1"));
            Assert.Equal(1, repo.getPrevVch(2, 3, new DateTime(2025, 4, 9), "S-2"));
            Assert.False(repo.isVchCancelled(1));
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 11, MasterCode1 = 5, Value1 = 10 });
            Assert.True(repo.isVchCancelled(1));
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

            Assert.Equal(1100, repo.getAccountBalance(40, new DateTime(2025, 4, 6)));
            Assert.Equal(800, repo.getAccountBalance(40, new DateTime(2025, 4, 6), 1));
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

        [Fact]
        public void Delete_RefusedWhileItsReferencesAreAdjusted_ElseRemovesTheVoucher()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "S1" });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 1, MasterCode1 = 5, Value1 = 100 });
            db.Tran3Set.Add(new Tran3Entity { VchCode = 1, RefCode = 7, Method = 1, MasterCode1 = 5, Value1 = 100 });
            var adj = new Tran3Entity { VchCode = 2, RefCode = 7, Method = 2, MasterCode1 = 5, Value1 = -100 };
            db.Tran3Set.Add(adj);
            var repo = new InvoiceRepository(db);
            string err = "";

            Assert.False(repo.delete(1, 9, ref err));
            Assert.Contains("adjusted", err);
            db.Tran3Set.Remove(adj);
            Assert.False(repo.delete(1, 2, ref err));
            Assert.True(repo.delete(1, 9, ref err));
            Assert.Empty(db.Tran1Set);
            Assert.Empty(db.Tran2Set);
            Assert.Empty(db.Tran3Set);
        }

        [Fact]
        public void NewRefValues_AutoNumberOrder_EWayBillUpdateKeepsTransport()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "S1", AutoVchNo = 4 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchNo = "S2", AutoVchNo = 9 });
            db.Tran3Set.Add(new Tran3Entity { VchCode = 1, RefCode = 7, Method = 1, Value1 = -250, Date = new DateTime(2025, 4, 1), DueDate = new DateTime(2025, 5, 1) });
            var repo = new InvoiceRepository(db);

            repo.GetNewRefValuesFromRefcode(7, out double dr, out double cr);
            Assert.Equal(0, dr);
            Assert.Equal(250, cr);
            Assert.Equal(new DateTime(2025, 5, 1), repo.GetNewRefDueDate(7));
            Assert.Equal(new long[] { 2, 1 }, repo.orderByAutoVchNoDesc(new System.Collections.Generic.List<long> { 1, 2 }).Select(x => x.vchCode).ToArray());

            var gst = new GSTRepository(db);
            gst.saveVchOtherInfo(1, "Fast Cargo", "GR1", DateTime.MinValue, 1, 50, "", "", "", "", DateTime.MinValue);
            repo.updateVchOtherInfoForEWayBill(1, "3310", new DateTime(2025, 4, 2), new DateTime(2025, 4, 5), false);
            var info = gst.loadVchOtherInfo(1);
            Assert.Equal("3310", info.EWayBillNo);
            Assert.Equal(new DateTime(2025, 4, 5), info.EWayBillValidDate);
            Assert.Equal("Fast Cargo", info.TransportName);
        }

        [Fact]
        public void InvoiceByCode_HeaderAndLinesInRowOrder()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 2, Name = "Ravi Traders" });
            db.Master1Set.Add(new Master1Entity { Code = 6, MasterType = 6, Name = "Pen" });
            db.Master1Set.Add(new Master1Entity { Code = 7, MasterType = 6, Name = "Ink" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "S/12", Date = new DateTime(2026, 4, 5), MasterCode1 = 5, VchAmtBaseCur = 590 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 2, SrNo = 2, MasterCode1 = 7, Value1 = -1, Value2 = 90, Value3 = -90 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 2, SrNo = 1, MasterCode1 = 6, Value1 = -10, Value2 = 50, Value3 = -500 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 1, SrNo = 1, MasterCode1 = 5, Value1 = 590 });
            var repo = new InvoiceRepository(db);

            var dto = Newtonsoft.Json.JsonConvert.DeserializeObject<global::Controller.DTOs.InvoiceDTO>(repo.getInvoiceByCode(1));
            Assert.Equal("Ravi Traders", dto.MasterName1);
            Assert.Equal(590, dto.NetAmt);
            Assert.Equal(new[] { "Pen", "Ink" }, dto.ItemEntries.Select(i => i.ItemName).ToArray());
            Assert.Equal(10, dto.ItemEntries[0].Qty);
            Assert.Equal(590, dto.AccEntries.Single().AmtMainCur);
            Assert.Null(repo.getInvoiceByCode(2));
        }

        [Fact]
        public void PurchaseBillNo_FoundInOtherPurchaseOfTheSeriesAndParty()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 2, VchSeriesCode = 3, MasterCode1 = 5, Date = new DateTime(2025, 4, 5) });
            new GSTRepository(db).savePurcBillDet(1, "INV/77", new DateTime(2025, 4, 3));
            var repo = new InvoiceRepository(db);

            Assert.True(repo.purcBillNoExistInSeries(3, " inv/77 ", out DateTime billDate, out long vch, out long rc, 0, 5));
            Assert.Equal(new DateTime(2025, 4, 3), billDate);
            Assert.Equal(1, vch);
            Assert.False(repo.purcBillNoExistInSeries(3, "INV/77", out billDate, out vch, out rc, 1));
            Assert.False(repo.purcBillNoExistInSeries(0, "INV/77", out billDate, out vch, out rc, 0, 6));
        }
    }
}
