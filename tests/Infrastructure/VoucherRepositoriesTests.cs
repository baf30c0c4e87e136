using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class VoucherRepositoriesTests
    {
        private static InMemoryMasterDbContext withVouchers()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, VchSeriesCode = 5, Date = new DateTime(2025, 4, 2), VchNo = "S/7", AutoVchNo = 7 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 5, Date = new DateTime(2025, 4, 3), VchNo = "S/12", AutoVchNo = 12 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 5, Date = new DateTime(2025, 5, 1), VchNo = "S/30", AutoVchNo = 30 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 4, VchType = 9, VchSeriesCode = 6, Date = new DateTime(2025, 4, 1), VchNo = "99", AutoVchNo = 99 });
            return db;
        }

        [Fact]
        public void Numbering_SaveLoad_LastNumber_Renumber()
        {
            var db = withVouchers();
            var repo = new VoucherNumberingRepository(db);
            string err = "";
            Assert.False(repo.modify(new VoucherNumberingDTO(), ref err));
            Assert.Equal(1, repo.load(5).StartingNo);
            Assert.False(repo.TryGetVchNumberingConfig(5, out _, out _));

            Assert.True(repo.modify(new VoucherNumberingDTO { VSCode = 5, Prefix = "S/", NoOfDigits = 3, StartingNo = 1, NumberingType = 1 }, ref err));
            Assert.True(repo.TryGetVchNumberingConfig(5, out int digits, out _));
            Assert.Equal(3, digits);
            Assert.True(repo.getVchSeriesStampFromCode(5) > 0);

            // Later vouchers' numbers count too; renumbered, only the month's (the day's when daily).
            Assert.Equal(30, repo.getLastAutoVchNo(5, 0, new DateTime(2025, 4, 30)));
            Assert.Equal(12, repo.getLastAutoVchNo(5, 1, new DateTime(2025, 4, 30)));
            Assert.True(repo.modify(new VoucherNumberingDTO { VSCode = 5, Prefix = "S/", NoOfDigits = 3, StartingNo = 1, NumberingType = 1, ReNumFrequency = 1 }, ref err));
            Assert.Equal(7, repo.getLastAutoVchNo(5, 1, new DateTime(2025, 4, 2)));

            Assert.True(repo.renumVchNos(5, new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), 0, 9, null, "S/", true, 3, "", false, 0, 0, null, false));
            Assert.Equal("S/001", db.Tran1Set.Single(t => t.VchCode == 3).VchNo);
            // Renumbered daily, each day's vouchers start again.
            Assert.Equal(("S/001", 1), (db.Tran1Set.Single(t => t.VchCode == 1).VchNo, db.Tran1Set.Single(t => t.VchCode == 1).AutoVchNo));
            Assert.Equal("S/30", db.Tran1Set.Single(t => t.VchCode == 2).VchNo);
            Assert.Equal("99", db.Tran1Set.Single(t => t.VchCode == 4).VchNo);
        }

        [Fact]
        public void Numbering_MobileTagging()
        {
            var db = withVouchers();
            db.VchDataMobileAppSet.Add(new VchDataMobileAppEntity { transID = "1", userID = 7 });
            var repo = new VoucherNumberingRepository(db);
            string err = "";
            Assert.True(repo.CheckCSUserTagging(1, ref err, false, 7));
            Assert.False(repo.CheckCSUserTagging(1, ref err, false, 8));
            Assert.NotEmpty(err);
            Assert.True(repo.CheckCSUserTagging4SameSeries(5));
            Assert.False(repo.CheckCSUserTagging4SameSeries(6));
        }
    
        [Fact]
        public void PartyOpStock_SerialPerPartyAndItem()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new PartyOpStockRepository(db);
            Assert.True(repo.Insert(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 200, StockType = 1, D1 = 5 }));
            Assert.True(repo.Insert(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 200, StockType = 1, D1 = 7 }));
            Assert.True(repo.Insert(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 201, StockType = 1 }));
            Assert.False(repo.Insert(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 200, StockType = 1, SrNo = 2 }));
            Assert.False(repo.Insert(new Tran6Entity { MasterCode1 = 0, MasterCode2 = 200 }));
            Assert.Equal(3, repo.GetNextSrNo(10, 200));

            Assert.True(repo.Modify(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 200, StockType = 1, SrNo = 2, D1 = 9 }));
            Assert.Equal(new double[] { 5, 9, 0 }, repo.LoadByParty(10, 1).Select(t => t.D1));
            Assert.True(repo.Delete(10, 200, 1));
            Assert.False(repo.Delete(10, 200, 1));
            Assert.Single(repo.LoadByParty(10, 1));
        }

        [Fact]
        public void VchSeries_SaveByTypeAndName_GroupTagsAndConfig()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new VchSeriesConfigRepository(db);
            int main = repo.saveVchSeries(new VchSeriesIDDTO { SeriesName = "Main", VchSeriesPrefix = "S/" }, 9, null, 0);
            Assert.True(main > 0);
            Assert.Equal(0, repo.saveVchSeries(new VchSeriesIDDTO { SeriesName = "main " }, 9, null, 0));
            Assert.True(repo.saveVchSeries(new VchSeriesIDDTO { SeriesName = "Main" }, 2, null, 0) > main);
            var got = repo.getVchSeriesByCode(main);
            Assert.Equal(9, got.VchType);
            Assert.Equal("S/", got.VchSeriesPrefix);

            repo.saveVchSeriesGrpConfig(new VchSeriesGrpConfigDTO { TmpVchSerGrpCode = 70, VchSeriesCodeCol = new System.Collections.Generic.List<object> { main } });
            repo.saveVchSeriesGrpConfig(new VchSeriesGrpConfigDTO { TmpVchSerGrpCode = 71, VchSeriesCodeCol = new System.Collections.Generic.List<object> { 99 } });
            Assert.Equal(new[] { main }, repo.getSeriesCodesTaggedInOtherGroups(71).ToArray());

            Assert.Equal(main, repo.loadConfig(main).VsCode);
            string err = null;
            Assert.False(repo.saveVoucherConfiguration(new VchConfigDTO { VsCode = 555 }, ref err));
            Assert.Contains("555", err);
            Assert.True(repo.saveVoucherConfiguration(new VchConfigDTO { VsCode = main, NoOfFld = 3 }, ref err));
            Assert.Equal(3, repo.loadConfig(main).NoOfFld);
        }

        [Fact]
        public void VchSeries_RemovedOptionalField_ClearedOnlyInItsSeries()
        {
            var db = withVouchers();
            var gst = new GSTRepository(db);
            gst.saveVchOptionalFields(3, new VchOtherInfoDTO { OFValues = new List<string> { "a", "red" } });
            gst.saveVchOptionalFields(4, new VchOtherInfoDTO { OFValues = new List<string> { "a", "blue" } });

            new VchSeriesConfigRepository(db).initAllTablesContainingOFMast(2, 9, 5);

            Assert.Equal(new[] { "a", "" }, gst.loadVchOtherInfo(3).OFValues);
            Assert.Equal("blue", gst.loadVchOtherInfo(4).OFValues[1]);
        }

        [Fact]
        public void ImportFormats_KeepApartFromTheProgramsOwnRowsOfTheSameNumber()
        {
            var db = withVouchers();
            var formats = new BankFeedRepository(db);
            var field = new List<OtherServicesExt.ImportBankStatementFormatField> { new OtherServicesExt.ImportBankStatementFormatField() };
            Assert.True(formats.SaveImportBankStatementFormatName("DN", 251, out _));
            Assert.True(formats.SaveImportBankStatementFormatConfig("DN", 251, field, 3, out _));
            Assert.True(formats.SaveImportBankStatementFormatName("CN", 252, out _));
            new PrintRepository(db).saveLandscapeMode(true, 1);
            new GSTRepository(db).updateITCClaimedStatusInTable(true, 9, 1, "", DateTime.Today, "", DateTime.Today, 2, 5, false, 0, 0, 0, out _);

            Assert.Equal(new[] { "DN" }, formats.GetImportBankStatementFormatNames(251));
            Assert.True(formats.LoadImportBankStatementFormatConfig("DN", 251, out var fields, out int row, out _));
            Assert.Equal((1, 3), (fields.Count, row));
            Assert.Equal(new[] { "CN" }, formats.GetImportBankStatementFormatNames(252));
            bool landscape = false;
            Assert.True(new PrintRepository(db).getLandscapeMode(1, ref landscape) && landscape);
            Assert.Equal(5, new GSTRepository(db).getVchITCTag(1).Month);
        }
    }
}
