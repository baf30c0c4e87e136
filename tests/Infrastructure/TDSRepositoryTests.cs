using System;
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
    }
}
