using System;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Infrastructure
{
    public class SettingsRepositoriesTests
    {
        [Fact]
        public void BackupLog_StartThenEnd_LastSuccessfulWins()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BackupLogRepository(db);
            Assert.True(repo.IsNewCompany("Acme"));

            repo.InsertBackupLogStart("Full", "Local", "1.0", "Acme", true, new DateTime(2025, 1, 1, 10, 0, 0));
            repo.UpdateBackupLogStatus("Acme", true, new DateTime(2025, 1, 1, 10, 5, 0), 1, "admin", 1024);
            repo.InsertBackupLogStart("Full", "Local", "1.0", "Acme", false, new DateTime(2025, 1, 2, 10, 0, 0));
            repo.UpdateBackupLogStatus("Acme", false, new DateTime(2025, 1, 2, 10, 1, 0), 1, "admin", 0);

            var last = repo.GetLastBackupInfo("acme");
            Assert.Equal(new DateTime(2025, 1, 1, 10, 5, 0), last.dtLastBackupDate);
            Assert.True(last.blnIsBackgroundBackup);
            Assert.False(repo.IsNewCompany("Acme"));
            Assert.True(repo.IsNewCompany("Other"));
            Assert.Equal(DateTime.MinValue, repo.GetLastBackupInfo("Other").dtLastBackupDate);
        }

        [Fact]
        public void FAQGroup_AddModifyDelete_OthersStay()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new FAQGroupRepository(db);
            string err = "";
            Assert.True(repo.saveFAQGroup(313, new FAQGroupDTO { Name = "Others", MasterType = 103 }, 1, ref err));
            Assert.True(repo.saveFAQGroup(0, new FAQGroupDTO { Name = "Billing", MasterType = 103 }, 1, ref err));
            Assert.False(repo.saveFAQGroup(0, new FAQGroupDTO { Name = "billing", MasterType = 103 }, 1, ref err));
            Assert.Equal(314, repo.faqGroupName2Code("BILLING", 103));
            Assert.True(repo.saveFAQGroup(314, new FAQGroupDTO { Name = "Invoices", MasterType = 103 }, 2, ref err));
            Assert.Equal("Invoices", repo.loadFAQGroup(314, 103, ref err).GroupName);

            Assert.False(repo.deleteFAQGroup(313, ref err));
            Assert.True(repo.deleteFAQGroup(314, ref err));
            Assert.Equal(string.Empty, repo.faqGroupCode2Name(314));
        }

        [Fact]
        public void MastConfig_OptionalFieldsPerType()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new MastConfigRepository(db);
            string msg = "";
            Assert.False(repo.HasOptionalFields(2));
            Assert.False(repo.SaveConfig(new MastConfigDTO { MasterType = 2, NoOfFld = -1 }, ref msg));
            Assert.True(repo.SaveConfig(new MastConfigDTO { MasterType = 2, NoOfFld = 3, OF = new[] { "Size", "Colour", "Fit" } }, ref msg));
            repo.SaveActionData(2, true);

            Assert.True(repo.HasOptionalFields(2));
            Assert.Equal(3, repo.GetOptionalFieldCount(2));
            Assert.Equal(new[] { "Size", "Colour", "Fit" }, repo.LoadConfig(2).OF);
            Assert.Equal(0, repo.GetOptionalFieldCount(6));
        }

        [Fact]
        public void WarningAlarm_SaveBoth_ReadCopyIsDetached()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new WarningAlarmRepository(db);
            string err = "";
            Assert.Null(repo.getWarningConfig().Value);
            Assert.True(repo.save(new ConfigEntity { Value = "W1" }, new ConfigEntity { Value = "T1" }, ref err));
            Assert.True(repo.save(new ConfigEntity { Value = "W2" }, null, ref err));

            Assert.Equal("W2", repo.getWarningConfig().Value);
            Assert.Equal("T1", repo.getTdsConfig().Value);
            repo.getWarningConfigForRead().Value = "changed";
            Assert.Equal("W2", repo.getWarningConfig().Value);
            Assert.Equal(2, db.ConfigSet.Count());
        }
    
        [Fact]
        public void BCNAutoStruct_SaveRenameDelete()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BCNAutoStructRepository(db);
            string msg = "";
            Assert.False(repo.saveBCNAutoStructConfig(new BCNAutoStructDTO { StructureName = " " }, ref msg));
            Assert.True(repo.saveBCNAutoStructConfig(new BCNAutoStructDTO { StructureName = "Std" }, ref msg));
            Assert.True(repo.saveBCNAutoStructConfig(new BCNAutoStructDTO { StructureName = "Alt" }, ref msg));
            Assert.True(repo.saveBCNAutoStructConfig(new BCNAutoStructDTO { StructureName = "std" }, ref msg));
            Assert.Equal(new[] { "Alt", "std" }, repo.getAllBCNAutoStructureFormats());

            Assert.False(repo.updateBCNAutoStructureName("Std", "ALT"));
            Assert.True(repo.updateBCNAutoStructureName("Std", "Main"));
            Assert.True(repo.isBCNAutoStructureExists("main"));
            Assert.True(repo.deleteBCNAutoStructure("Main"));
            Assert.Null(repo.loadBCNAutoStructConfig("Main"));
        }

        [Fact]
        public void BCNAutoStruct_NewStructureForFiveParams_WithinTwentyCharacters()
        {
            var repo = new BCNAutoStructRepository(new InMemoryMasterDbContext());
            var vm = Tests.Presentation.Bare.bare<Config_ParamStructViewModel>();
            vm.GetType().GetField("_service", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new BCNAutoStructService(repo));
            vm.NoOfParam = 5;
            Assert.True(vm.CreateAndSaveStructure("Std", out string err), err);
            var widths = repo.loadBCNAutoStructConfig("Std").ComponentEntries.Select(c => c.Width).ToList();
            Assert.Equal(6, widths.Count);
            Assert.True(widths.Sum() <= 20, string.Join(",", widths));
        }
    
        [Fact]
        public void Freezing_FullFreezePerYear()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new FreezingRepository(db);

            repo.UpdateFullFreeze(new DateTime(2025, 3, 31), false, 2024);
            repo.UpdateFullFreeze(new DateTime(2026, 3, 31), false, 2025);
            Assert.Equal(2, db.ConfigSet.Count());
            repo.UpdateFullFreeze(new DateTime(2025, 6, 30), true, 2024);
            Assert.Equal(2, db.ConfigSet.Count());
        }

        [Fact]
        public void AILog_ActiveScans_StaleScanReset_BankMappings()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new AILogInfoRepository(db);
            int a = repo.Insert(new AILogInfoDTO { FileName = "a.pdf", ScanDateTime = new DateTime(2025, 1, 1) });
            int b = repo.Insert(new AILogInfoDTO { FileName = "b.pdf", ScanDateTime = new DateTime(2025, 1, 2) });
            repo.UpdateStatus(a, AILogInfoDTO.ST_SCANNING, null, @"C:\scan\a.pdf");
            repo.Dismiss(b);
            repo.SaveBankRecoStatementBank("NEFT HDFC", "HDFC Bank");
            repo.SaveBankRecoStatementBank("NEFT HDFC", "HDFC Bank A/c 2");

            repo.ResetStaleScanning();

            var active = Assert.Single(repo.GetActive());
            Assert.Equal(a, active.LogID);
            Assert.Equal(AILogInfoDTO.ST_PENDING, active.Status);
            Assert.Equal(@"C:\scan\a.pdf", active.FilePath);
            Assert.Null(active.StandardJson);
            repo.SaveStandardJson(a, "{\"VchNo\":\"S1\"}");
            repo.SaveStandardJson(99, "{}");
            Assert.Equal("{\"VchNo\":\"S1\"}", repo.GetById(a).StandardJson);
            Assert.Equal("{\"VchNo\":\"S1\"}", repo.GetActive().Single().StandardJson);
            Assert.Equal("HDFC Bank A/c 2", repo.GetBankRecoStatementBank("NEFT HDFC"));
            Assert.Single(repo.GetAllBankRecoStatementBanks());
        }
    }
}
