using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class TDSRepositoryTests
    {
        [Fact]
        public void AccountFacts_PanFromGstin_CategoryAndPayeeRates()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 22, Name = "194C Contractors" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 2, Name = "Freight" });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 2, Name = "Ram Transport" });
            db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 1, CMASTERID = "30", CTXREGCODE = "07ABCDE1234F1Z5" });
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 20,
                Value = "{\"TDSApplicable\":true,\"TDSCatName\":\"194c contractors\"}" });
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 30,
                Value = "{\"TDSDeducteeCatCode\":2}" });
            db.Tran6Set.Add(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 20250401, SrNo = 1, D1 = 1, D2 = 30000 });
            db.Tran6Set.Add(new Tran6Entity { MasterCode1 = 10, MasterCode2 = 20250401, SrNo = 2, D1 = 2, D2 = 30000 });
            var repo = new TDSRepository(db);

            Assert.Equal("ABCDE1234F", repo.getITPANForMastercode(30));
            Assert.Equal(10, repo.getExpTDSCategoryCode(20));
            Assert.True(repo.checkforTDSTaxType(20));
            Assert.False(repo.checkforTDSTaxType(30));
            var det = repo.getPayeeTDSCategroyDetails(30, 10, new DateTime(2025, 6, 1));
            Assert.Equal(2, det.TDSNormalRate);
            Assert.Null(repo.getPayeeTDSCategroyDetails(30, 10, new DateTime(2025, 3, 1)));
        }

        [Fact]
        public void TDSCategoryMaster_RatesPerDate_LatestNotAfterAsOn()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new TDSMastRepository(db);
            string err = "";
            var dto = new global::Controller.DTOs.TDSCatMastDTO { TDSCatName = "194J", MasterType = 1, TDSSecCode = "94J",
                TDSCategoryDetails = new System.Collections.Generic.List<global::Controller.DTOs.TDSCatMastDTO.TDSCategoryDet>
                { new global::Controller.DTOs.TDSCatMastDTO.TDSCategoryDet { TDSNormalRate = 10, TDSNormalRateWithoutPAN = 20 } } };
            Assert.True(repo.saveTDSCatMast(dto, null, new DateTime(2025, 4, 1), ref err));
            dto.TDSCategoryDetails[0].TDSNormalRate = 2;
            Assert.True(repo.saveTDSCatMast(dto, "194J", new DateTime(2025, 10, 1), ref err));

            var april = repo.getTDSCatMastDTO(1, "194j", new DateTime(2025, 6, 1));
            Assert.Equal("94J", april.TDSSecCode);
            Assert.Equal(10, april.TDSCategoryDetails.Single().TDSNormalRate);
            Assert.Equal(20, april.TDSCategoryDetails.Single().TDSNormalRateWithoutPAN);
            Assert.Equal(2, repo.getTDSCatMastDTO(1, "194J", new DateTime(2025, 12, 1)).TDSCategoryDetails.Single().TDSNormalRate);
            long code = db.Master1Set.Single().Code;
            Assert.True(repo.multipleDateExistInTDSCatDet(code));
            Assert.True(repo.removeTDSCatDetForDate(code, new DateTime(2025, 10, 1)));
            Assert.False(repo.multipleDateExistInTDSCatDet(code));
            Assert.Equal(10, repo.getTDSCatMastDTO(1, "194J", new DateTime(2025, 12, 1)).TDSCategoryDetails.Single().TDSNormalRate);
        }

        [Fact]
        public void SchemeMaster_DtoKeptBesideTheMaster()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new SchemeMastRepository(db);
            string err = "";
            Assert.True(repo.saveSchemeMastDTO(new global::Controller.DTOs.SchemeMasterDTO { Name = "Diwali", Alias = "DW" }, null, ref err));
            Assert.False(repo.saveSchemeMastDTO(new global::Controller.DTOs.SchemeMasterDTO { Name = "diwali" }, null, ref err));
            Assert.True(repo.saveSchemeMastDTO(new global::Controller.DTOs.SchemeMasterDTO { Name = "Holi", Alias = "HL" }, "Diwali", ref err));
            Assert.Null(repo.getSchemeMastDTOByName("Diwali"));
            Assert.Equal("HL", repo.getSchemeMastDTOByName("holi").Alias);
        }
    }
}
