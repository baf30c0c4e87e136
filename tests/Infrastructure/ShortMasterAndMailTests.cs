using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class ShortMasterAndMailTests
    {
        [Fact]
        public void ShortMaster_StateCodeKept_RenameAndDeleteRules()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new ShortMasterRepository(db);
            string err = "";

            Assert.True(repo.createShortMaster(new ShortMasterDTO { Name = "Punjab", MasterType = 56, TinDigit = "03" }, ref err));
            Assert.True(repo.createShortMaster(new ShortMasterDTO { Name = "Goa", MasterType = 56, TinDigit = "30" }, ref err));
            Assert.Equal("03", repo.getShortMasterByName("punjab", 56).TinDigit);

            Assert.False(repo.modifyShortMaster("Punjab", new ShortMasterDTO { Name = "GOA", MasterType = 56 }, ref err));
            Assert.True(repo.modifyShortMaster("Punjab", new ShortMasterDTO { Name = "Panjab", MasterType = 56, TinDigit = "3" }, ref err));
            Assert.Equal("3", repo.getShortMasterByName("Panjab", 56).TinDigit);

            int goa = db.Master1Set.Single(m => m.Name == "Goa").Code;
            db.Master1Set.Add(new Master1Entity { Code = 90, MasterType = 57, Name = "Panaji", ParentGroupCode = goa });
            Assert.False(repo.deleteShortMaster(goa, 56, ref err));
            Assert.Contains("used", err);
            int panjab = db.Master1Set.Single(m => m.Name == "Panjab").Code;
            Assert.True(repo.deleteShortMaster(panjab, 56, ref err));
            Assert.Null(repo.getShortMasterByName("Panjab", 56));
        }

        [Fact]
        public void ShortMaster_TransporterSavedOncePerName()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new ShortMasterRepository(db);
            string err = "";
            Assert.True(repo.saveTransporter("Blue Dart", "27AAACB1234A1Z5", ref err));
            Assert.True(repo.saveTransporter("blue dart", "27AAACB1234A1Z6", ref err));
            Assert.Contains("1Z6", db.Help2Set.Single().Value);
            Assert.False(repo.saveTransporter(" ", "", ref err));
        }

        [Fact]
        public void WholeRecordSaves_UnitByEntity_SaleTypeByDto()
        {
            var db = new InMemoryMasterDbContext();
            var units = new UnitMastRepository(db);
            string err = "";
            Assert.True(units.createUnitMaster(new Master1Entity { Name = "Pcs", Alias = "PCS", Value1 = 2 }, ref err));
            Assert.True(units.createUnitMaster(new Master1Entity { Name = "Box" }, ref err));
            Assert.False(units.modifyUnitMaster("Pcs", new Master1Entity { Name = "box" }, ref err));
            Assert.True(units.modifyUnitMaster("Pcs", new Master1Entity { Name = "Nos", Alias = "NOS" }, ref err));
            var nos = db.Master1Set.Single(m => m.Name == "Nos");
            Assert.Equal(8, nos.MasterType);
            Assert.Null(nos.Value1);

            var stpt = new STPTMastRepository(db);
            Assert.True(stpt.saveStPtMasterDTO(new STPTMastDTO { MasterType = 13, Name = "Local 18%", AddSchgPercent = 1.5 }, null, ref err));
            Assert.True(stpt.saveStPtMasterDTO(new STPTMastDTO { MasterType = 13, Name = "Local 18% Tax", AddSchgPercent = 2 }, "local 18%", ref err));
            var read = stpt.getStPtMasterDTOByName(13, "LOCAL 18% TAX");
            Assert.Equal(2, read.AddSchgPercent);
            Assert.Null(stpt.getStPtMasterDTOByName(13, "Local 18%"));
        }

        [Fact]
        public void Branch_ModifyKeepsAddressRow_ReadBackWithRecord()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BranchRepository(db);
            string msg = "";
            Assert.True(repo.createBranch("{\"Name\":\"Pune\"}", ref msg));
            Assert.True(repo.modifyBranch("{\"Name\":\"Pune\",\"AddressInfo\":{\"CADDRESS1\":\"MG Road\",\"CEMAILADDRESS\":\"pune@x.in\"}}", "", ref msg));
            Assert.True(repo.modifyBranch("{\"Name\":\"Pune\",\"AddressInfo\":{\"CPHONE1\":\"020-1\"}}", "", ref msg));

            var row = db.MasterAddressInfoSet.Single();
            Assert.Equal("MG Road", row.CADDRESS1);
            Assert.Equal("020-1", row.CPHONE1);
            Assert.Contains("pune@x.in", repo.getBranchByName("pune"));
        }

        [Fact]
        public void Account_DtoSave_UnderNamedGroup_RoundTrips()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 1, Name = "Sundry Debtors" });
            var repo = new AccountRepository(db);
            string err = "";
            Assert.True(repo.saveAccountDTO(new AccountDTO { Name = "Ravi", ParentGroup = "sundry debtors", Alias = "R1" }, null, ref err));
            Assert.False(repo.saveAccountDTO(new AccountDTO { Name = "Ravi" }, null, ref err));
            Assert.True(repo.saveAccountDTO(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors" }, "ravi", ref err));

            var dto = repo.getAccountDTOByName("RAVI TRADERS");
            Assert.Equal(5, dto.tmpParentGrpCode);
            Assert.Equal("Sundry Debtors", dto.ParentGroup);
            Assert.Null(dto.Alias);
            Assert.Null(repo.getAccountDTOByName("Ravi"));
        }

        [Fact]
        public void UserPref1_CcBccAndConfigPerIdentity()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserPref1Repository(db);

            repo.saveEmailToHelp2("cc@x.in", true, out _);
            repo.saveEmailToHelp2("bcc@x.in", false, out _);
            repo.saveEmailToHelp2("cc2@x.in", true, out _);
            Assert.Equal("cc2@x.in", repo.getEmailsFromHelp2(true, out _));
            Assert.Equal("bcc@x.in", repo.getEmailsFromHelp2(false, out _));

            repo.saveEmailConfig(new UserPreferences1Entity { Text01 = "Gmail", Text02 = "smtp.test" }, false, false, out _);
            repo.saveEmailConfig(new UserPreferences1Entity { Text01 = "gmail", Text02 = "smtp.prod" }, false, true, out _);
            Assert.Equal("smtp.prod", repo.getEmailConfig("GMAIL", out _).Text02);
            repo.saveEmailConfig(new UserPreferences1Entity { Text01 = "Gmail" }, true, true, out _);
            Assert.Equal("smtp.test", repo.getEmailConfig("Gmail", out _).Text02);
            repo.saveEmailConfig(new UserPreferences1Entity(), false, true, out string err);
            Assert.NotEqual("", err);
        }
    }
}
