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
