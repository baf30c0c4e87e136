using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class BankRepositoriesTests
    {
        [Fact]
        public void BankFeed_FormatRenameDelete_MappingsPerStatementRow()
        {
            var db = new InMemoryMasterDbContext();
            db.ConfigSet.Add(new ConfigEntity { RecType = BankFeedRepository.RECTYPE_IMPORT_FORMAT, Code = 1, Value = "{\"Name\":\"HDFC\",\"Type\":259,\"Fields\":[]}" });
            db.ConfigSet.Add(new ConfigEntity { RecType = BankFeedRepository.RECTYPE_IMPORT_FORMAT, Code = 2, Value = "{\"Name\":\"SBI\",\"Type\":259}" });
            var repo = new BankFeedRepository(db);

            Assert.False(repo.UpdateImportBankStatementFormat("hdfc", "SBI", 259, out string err));
            Assert.Contains("already exists", err);
            Assert.True(repo.UpdateImportBankStatementFormat("hdfc", "HDFC Bank", 259, out err));
            Assert.Contains("\"Fields\"", db.ConfigSet.Single(c => c.Code == 1).Value);
            Assert.Equal(new[] { "HDFC Bank", "SBI" }, repo.GetImportBankStatementFormatNames(259).ToArray());
            Assert.False(repo.DeleteImportBankStatementFormat("HDFC", 259, out err));
            Assert.True(repo.DeleteImportBankStatementFormat("HDFC BANK", 259, out err));
            Assert.Single(db.ConfigSet.Where(c => c.RecType == BankFeedRepository.RECTYPE_IMPORT_FORMAT));

            Assert.True(repo.UpdateBankFeedMapping(40, 7, 19, "CHQ1", "Rent", "first", out err));
            Assert.True(repo.UpdateBankFeedMapping(40, 8, 19, "chq1", "Rent paid", "second", out err));
            Assert.Contains("Rent paid", db.ConfigSet.Single(c => c.RecType == BankFeedRepository.RECTYPE_BANK_FEED_MAP).Value);
            Assert.True(repo.DeleteBankFeedMapping(40, 19, "CHQ1", out err));
            Assert.False(repo.DeleteBankFeedMapping(40, 19, "CHQ1", out err));
            Assert.False(repo.UpdateBankFeedMapping(0, 7, 19, "X", "", "", out err));
        }

        [Fact]
        public void BankRecoExport_ClearOnlyTheBanksVouchers_UnclearGivesDatesBack()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, VchType = 19, RecType = 1, MasterCode1 = 40, Value1 = -500, Date = new System.DateTime(2025, 4, 3) });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 2, VchType = 14, RecType = 1, MasterCode1 = 40, Value1 = 800, Date = new System.DateTime(2025, 4, 4) });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 3, VchType = 14, RecType = 1, MasterCode1 = 41, Value1 = 100, Date = new System.DateTime(2025, 4, 4) });
            var repo = new BankRecoExportRepository(db);

            var d = new System.DateTime(2025, 4, 10);
            int n = repo.ClearBankEntries(new System.Collections.Generic.List<(long, System.DateTime)> { (1, d), (3, d) }, 40, out var dates, out var codes);
            Assert.Equal(1, n);
            Assert.Equal(new[] { "10-04-2025" }, dates.ToArray());
            Assert.Equal(2, repo.GetUnclearedBankEntries(40).Single().VchId);
            Assert.Equal(1, repo.GetClearedBankEntries(40).Single().VchId);
            Assert.Single(repo.GetUnclearedBankEntries(41));

            Assert.Equal(1, repo.UnclearBankEntries(new System.Collections.Generic.List<long> { 1, 2 }, 40, out dates));
            Assert.Equal(new[] { "10-04-2025" }, dates.ToArray());
            Assert.Equal(2, repo.GetUnclearedBankEntries(40).Count);
        }

        [Fact]
        public void BankFeed_FormatConfigAndNameMappings()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = 2, Name = "HDFC Bank" });
            db.Master1Set.Add(new Master1Entity { Code = 41, MasterType = 2, Name = "Rent" });
            db.Master1Set.Add(new Master1Entity { Code = 42, MasterType = 2, Name = "Power" });
            var repo = new BankFeedRepository(db);

            Assert.True(repo.SaveImportBankStatementFormatName("HDFC", 259, out string err));
            Assert.False(repo.SaveImportBankStatementFormatName("hdfc", 259, out err));
            var fields = new System.Collections.Generic.List<global::Controller.Services.OtherServicesExt.ImportBankStatementFormatField>
                { new global::Controller.Services.OtherServicesExt.ImportBankStatementFormatField { SrNo = 1, FldName = "Date", ExcelColValue = "A" } };
            Assert.True(repo.SaveImportBankStatementFormatConfig("HDFC", 259, fields, 3, out err));
            Assert.True(repo.LoadImportBankStatementFormatConfig("hdfc", 259, out var back, out int start, out err));
            Assert.Equal(3, start);
            Assert.Equal("A", back.Single().ExcelColValue);
            Assert.Equal(new[] { "HDFC" }, repo.GetImportBankStatementFormatNames(259).ToArray());
            Assert.Null(repo.LoadImportVchKeyField("HDFC", 259));
            Assert.True(repo.SaveImportVchKeyField("hdfc", 259, new global::Controller.DTOs.GeneralDTO { S1 = "Main", L1 = 7 }, out err));
            Assert.Equal("Main", repo.LoadImportVchKeyField("HDFC", 259).S1);
            Assert.True(repo.LoadImportBankStatementFormatConfig("HDFC", 259, out back, out start, out err));
            Assert.Equal(3, start);
            Assert.False(repo.SaveImportVchKeyField("SBI", 259, null, out err));

            Assert.True(repo.SaveBankFeedMapping("HDFC Bank", "Rent", "NEFT RENT", out err));
            Assert.False(repo.SaveBankFeedMapping("HDFC Bank", "Power", "neft rent", out err));
            Assert.True(repo.UpdateBankFeedMapping("HDFC Bank", "Rent", "Power", "NEFT RENT", "NEFT POWER", out err));
            Assert.False(repo.DeleteBankFeedMapping("HDFC Bank", "Rent", "NEFT POWER", out err));
            Assert.True(repo.DeleteBankFeedMapping("HDFC Bank", "Power", "neft power", out err));
        }
    }
}
