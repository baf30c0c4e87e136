using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class GSTRepositoryTests
    {
        [Fact]
        public void VchOtherInfo_TransportAndEInvoiceKeptTogether_EWayBillFoundAndCleared()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = 9, VchNo = "S5", Date = new DateTime(2025, 5, 2) });
            var repo = new GSTRepository(db);

            repo.saveVchOtherInfo(5, "Fast Cargo", "GR1", new DateTime(2025, 5, 2), 1, 120, "DL01AB1234", "Agra", "331000000001", "", new DateTime(2025, 5, 2));
            repo.updateEInvDetails(5, "ACK9", new DateTime(2025, 5, 3), "IRN9");

            var info = repo.loadVchOtherInfo(5);
            Assert.Equal("Fast Cargo", info.TransportName);
            Assert.Equal("ACK9", info.EInvoiceAckNo);
            Assert.Equal("ACK9", db.Tran1Set.Single().EInvAckNo);
            Assert.Equal(new DateTime(2025, 5, 3), repo.loadEInvDetails(5).AckDate);
            Assert.Null(repo.loadEInvDetails(6).AckDate);
            Assert.Equal("S5", repo.getVchByEWayBillNo("331000000001").VchNo);

            Assert.True(repo.DeleteEWayBillDet(5));
            Assert.False(repo.DeleteEWayBillDet(5));
            Assert.Null(repo.getVchByEWayBillNo("331000000001"));
            Assert.Equal("DL01AB1234", repo.loadVchOtherInfo(5).VehicleNo);
        }

        [Fact]
        public void ReportNotes_ByReportAndYear()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new GSTRepository(db);
            int id = repo.getNewReportNoteID();
            repo.insertReportNote(id, 30, 4, 2025, "first", DateTime.Today, "admin", DateTime.Now);
            repo.insertReportNote(repo.getNewReportNoteID(), 30, 4, 2024, "old", DateTime.Today, "admin", DateTime.Now);
            repo.updateReportNotes(id, "edited", DateTime.Now);

            Assert.Equal("edited", repo.loadReportNotes(30, 2025).Single().NoteText);
            repo.deleteReportNote(id);
            Assert.Empty(repo.loadReportNotes(30, 2025));
            Assert.Single(repo.loadReportNotes(30, 2024));
        }

        [Fact]
        public void GstinBulk_AccountsOfTheGroupWithSavedStatusAndDealerType_AndBillingDetails()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 1, Name = "Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 2, MasterType = 2, Name = "Ram", ParentGroupCode = 1 });
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 2, Name = "Shyam" });
            db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 1, CMASTERID = "2", CTXREGCODE = "07ABCDE1234F1Z5" });
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 2, Value = "{\"TypeOfDealerGST\":\"Regular\",\"GSTReturnFilingPeriod\":2}" });
            var master = new MasterServiceRepository(db);
            master.saveGSTINStatusDet(new global::Controller.DTOs.GSTStatusDetDTO { GstinNo = "07abcde1234f1z5", Status = "Inactive" });
            var repo = new GSTRepository(db, master);

            var row = repo.getGSTINDataForBulk(true, false, 1).Single();
            Assert.Equal("Ram", row.S1);
            Assert.Equal("Inactive", row.S3);
            Assert.Equal("Regular", row.S17);
            Assert.Equal(2, row.I2);
            Assert.Equal(2, repo.getGSTINDataForBulk(true, false, 0).Count);
            db.BillingDetSet.Add(new BillingDetEntity { VchCode = 9, PartyName = "Walk-in", GSTNo = "07WALKI1234F1Z5", TypeOfDealer = 1 });
            Assert.Equal(("Walk-in", "Billing Details", "Regular"), repo.getGSTINDataForBulk(false, true, 0).Select(r => (r.S1, r.S5, r.S17)).Single());
        }
    }
}
