using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class MasterServiceRepositoryTests
    {
        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 2, MasterType = 1, Name = "Delhi Debtors", ParentGroupCode = 1 });
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 2, Name = "Ram Traders", Alias = "RT", ParentGroupCode = 2 });
            db.Master1Set.Add(new Master1Entity { Code = 4, MasterType = 2, Name = "Shyam & Co", ParentGroupCode = 1 });
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 56, Name = "Delhi", Alias = "07" });
            return db;
        }

        [Fact]
        public void Lookups_NameAliasTinAndGroupTree()
        {
            var repo = new MasterServiceRepository(company());

            Assert.Equal(3, repo.getMasterCode(" ram traders ", 2));
            Assert.Equal(3, repo.getMasterCode("Ram Traders", 0));
            Assert.Equal(0, repo.getMasterCode("Ram Traders", 6));
            Assert.Equal(3, repo.getMasterCodeByNameOrAlias("rt", 2));
            Assert.True(repo.nameOrAliasExists(2, "RT", 0));
            Assert.False(repo.nameOrAliasExists(2, "RT", 3));
            Assert.Equal(5, repo.tinDigit2StateCode("07"));
            Assert.Equal("07", repo.stateCode2TinDigit(5));
            Assert.Equal("", repo.stateCode2TinDigit(3));
            Assert.Equal(4, repo.getNextMaster("Ram Traders", 2));
            Assert.Equal(0, repo.getPrevMaster("Ram Traders", 2));
            Assert.Equal(new long[] { 4, 3 }, repo.getAllChildArr(1, 2).ToArray());
            Assert.Equal(new long[] { 2, 4, 3 }, repo.getAllChildArr(1, 2, -1, true).ToArray());
            Assert.Equal(new long[] { 4 }, repo.getAllChildArr(1, 2, 1).ToArray());
        }

        [Fact]
        public void DeleteMaster_RefusedWhenUsedOrAGroup()
        {
            var db = company();
            db.Tran2Set.Add(new Tran2Entity { VchCode = 9, RecType = 1, MasterCode1 = 3, Value1 = 10 });
            var repo = new MasterServiceRepository(db);
            string err = "";

            Assert.False(repo.deleteMasterByCode(3, ref err));
            Assert.Contains("Transactions exist", err);
            Assert.False(repo.deleteMasterByCode(2, ref err));
            Assert.Contains("under", err);
            Assert.True(repo.deleteMasterByCode(4, ref err));
            Assert.Null(db.Master1Set.FirstOrDefault(m => m.Code == 4));
        }

        [Fact]
        public void Settings_ReviewSkippedUntilTheFlagIsOn()
        {
            var repo = new MasterServiceRepository(new InMemoryMasterDbContext());
            Assert.True(repo.isVchReviewSkipped());
            repo.updateVchReviewFlag(true);
            repo.updateVchReconcileFlag(false);
            Assert.False(repo.isVchReviewSkipped());
            repo.getVchReviewAndReconcileFlags(out bool review, out bool reconcile);
            Assert.True(review);
            Assert.False(reconcile);
        }

        [Fact]
        public void MappingDet_ReplacesTheTypesRowsNumberedInOrder()
        {
            var db = company();
            var repo = new MasterServiceRepository(db);
            Assert.True(repo.saveMappingDet(2, new[] {
                new global::Controller.DTOs.MasterMappingDTO { Name = "RAM T", MappedWithCode = 3 },
                new global::Controller.DTOs.MasterMappingDTO { Name = " " },
                new global::Controller.DTOs.MasterMappingDTO { Name = "SHYAM", MappedWithCode = 4 } }));
            var rows = repo.loadMappingDet(2);
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.SrNo).ToArray());
            Assert.Equal("Ram Traders", rows[0].MappedWithName);
            Assert.Empty(repo.loadMappingDet(6));
        }

        [Fact]
        public void CCMaster_DtoSaveKeepsGroupAliasAndOpeningBalance()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 3, Name = "Projects" });
            var repo = new CCMastRepository(db);
            string msg = "";

            Assert.False(repo.saveCCMaster(new global::Controller.DTOs.CCMastDTO { MasterType = 4, Name = "Site A", ParentGroup = "Nowhere" }, ref msg));
            Assert.True(repo.saveCCMaster(new global::Controller.DTOs.CCMastDTO { MasterType = 4, Name = "Site A", Alias = "SA", ParentGroup = "projects", OPBal = 250, MasterBlocked = true }, ref msg));
            var dto = repo.getCCMasterDTOByName(4, "site a");
            Assert.Equal("SA", dto.Alias);
            Assert.Equal("Projects", dto.ParentGroup);
            Assert.Equal(250, dto.OPBal);
            Assert.True(dto.MasterBlocked);

            Assert.True(repo.modifyCCMaster(4, "Site A", new global::Controller.DTOs.CCMastDTO { Name = "Site B", OPBal = 100 }, ref msg));
            Assert.Null(repo.getCCMasterDTOByName(4, "Site A"));
            Assert.Equal(100, repo.getCCOpBalFromFolio1(repo.getCCMasterDTOByName(4, "Site B").Code));
        }

        [Fact]
        public void VoucherReview_TempVouchersRenumberedOnceTheNumberIsFree()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 3, VchNo = "5", AutoVchNo = 5 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 3, VchNo = "T-1", AutoVchNo = 9 });
            db.ConfigSet.Add(new ConfigEntity { RecType = 155, Code = 2, Value = "{\"SameSeriesTempVchFlag\":true}" });
            var repo = new MasterServiceRepository(db);

            Assert.Equal(2, repo.loadVchsToReview(out string err).Single().VchCode);
            Assert.Equal(5, repo.getLastPermanentAutoVchNo(3, 9));
            Assert.False(repo.renumberReviewedVch(2, "5", 5, out err));
            Assert.True(repo.renumberReviewedVch(2, "6", 6, out err));
            Assert.Empty(repo.loadVchsToReview(out err));
            Assert.Equal(6, repo.getLastPermanentAutoVchNo(3, 9));
        }

        [Fact]
        public void GroupCodes_AndAccountAttributesByGstin()
        {
            var db = company();
            db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 1, CMASTERID = "3", CTXREGCODE = "07ABCDE1234F1Z5" });
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 3, Value = "{\"GSTReturnFilingPeriod\":1}" });
            var repo = new MasterServiceRepository(db);

            Assert.Equal(new[] { 1, 2 }, repo.getGroupCodeList(1).ToArray());
            Assert.Equal(new[] { "Delhi Debtors", "Sundry Debtors" }, repo.updateGrpList(1).ToArray());
            repo.UpdateFilingFreqOfGSTIN("07abcde1234f1z5", 2);
            Assert.Equal(2, repo.getFilingFrequencyFromPartyCode(3));
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 4, Value = "{\"TaxType\":7}" });
            string name = "";
            Assert.Equal(4, repo.getAccCodeFromTaxType(7, ref name, 1));
            Assert.Equal("Shyam & Co", name);
            Assert.Equal(0, repo.getAccCodeFromTaxType(8, ref name, 1));
            Assert.Equal(new[] { ("Ram Traders", 3) }, repo.getMastersNameList(2, 2).ToArray());
        }

        [Fact]
        public void ItemSerialAutoNumStructures_SaveRenameDelete_SerialAndBatchApart()
        {
            var repo = new MasterServiceRepository(new InMemoryMasterDbContext());
            string err = "";
            Assert.False(repo.saveItemSrAutoNumConfig(new global::Controller.DTOs.ItemSrAutoNumStructDTO { StructureName = " " }, ref err));
            Assert.True(repo.saveItemSrAutoNumConfig(new global::Controller.DTOs.ItemSrAutoNumStructDTO { StructureName = "SN-A" }, ref err));
            Assert.True(repo.saveItemSrAutoNumConfig(new global::Controller.DTOs.ItemSrAutoNumStructDTO { StructureName = "SN-B" }, ref err));
            Assert.False(repo.isItemBatchAutoNumStructureExists("SN-A"));

            Assert.False(repo.updateItemSrAutoNumStructure("sn-a", "SN-B"));
            Assert.True(repo.updateItemSrAutoNumStructure("sn-a", "SN-C"));
            Assert.Equal(new[] { "SN-C", "SN-B" }, repo.getAllItemSrAutoNumFormats().ToArray());
            Assert.True(repo.deleteItemSrAutoNumConfig("SN-B"));
            Assert.False(repo.isItemSrAutoNumStructureExists("SN-B"));
        }
    }
}
