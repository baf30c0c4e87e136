using System;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Infrastructure
{
    public class ShortMasterRepositoriesTests
    {
        [Fact]
        public void SchemeMast_CreateRenameAndList()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new SchemeMastRepository(db);
            string err = "";

            Assert.True(repo.createSchemeMast("Diwali Offer", ref err));
            Assert.False(repo.createSchemeMast(" diwali offer ", ref err));
            Assert.Contains("already exists", err);
            Assert.True(repo.modifySchemeMast("Diwali Offer", "Festive Offer", ref err));

            var master = JsonConvert.DeserializeObject<Master1Entity>(repo.getSchemeMastByName("festive offer"));
            Assert.Equal(32, master.MasterType);
            Assert.Null(repo.getSchemeMastByName("Diwali Offer"));
            Assert.Equal("Festive Offer", repo.GetSchemeMastDataByCode(master.Code).Name);
            Assert.Single(repo.GetAllSchemeMasters());
        }

        [Fact]
        public void DSMast_ModifyToAnotherMastersNameIsRefused()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new DSMastRepository(db);
            string err = "";
            Assert.True(repo.createDSMast(30, "Structure A", ref err));
            Assert.True(repo.createDSMast(30, "Structure B", ref err));

            // The renamed record is the first of the type, so it is found first by its new name too.
            Assert.False(repo.modifyDSMast(30, "Structure A", "{\"Name\":\"structure b\",\"Alias\":\"SA\"}", ref err));
            Assert.Contains("already exists", err);
            // A refused change leaves the record untouched (the context is shared, a later save would write it).
            Assert.Null(JsonConvert.DeserializeObject<Master1Entity>(repo.getDSMastByName(30, "Structure A")).Alias);
            Assert.True(repo.modifyDSMast(30, "Structure A", "{\"Name\":\"Structure C\"}", ref err));
        }

        [Fact]
        public void TDSMast_UniqueNames_RatesByDate()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new TDSMastRepository(db);
            string err = "";

            Assert.True(repo.createTDSMast(1, "Contractors", ref err));
            Assert.False(repo.createTDSMast(1, "CONTRACTORS", ref err));
            // Screens find a category's code by name within the master type alone, so a name is not
            // reused under another category either.
            Assert.False(repo.createTDSMast(2, "Contractors", ref err));
            Assert.False(repo.modifyTDSMast(1, "Rent", "Rent 2", DateTime.Today, ref err));
            Assert.Contains("not found", err);

            int code = JsonConvert.DeserializeObject<Master1Entity>(repo.getTDSMastByName(1, "contractors")).Code;
            db.Tran6Set.Add(new Tran6Entity { MasterCode1 = code, MasterCode2 = 20240401, SrNo = 1, D1 = 1, D2 = 30000 });
            db.Tran6Set.Add(new Tran6Entity { MasterCode1 = code, MasterCode2 = 20250401, SrNo = 1, D1 = 2, D2 = 30000 });

            Assert.Equal(1, repo.loadDataFromMasterSupport(code, new DateTime(2025, 3, 31)).Single().TDSNormalRate);
            Assert.Equal(2, repo.loadDataFromMasterSupport(code, new DateTime(2025, 4, 1)).Single().TDSNormalRate);
            Assert.Empty(repo.loadDataFromMasterSupport(code, new DateTime(2024, 1, 1)));
        }

        [Fact]
        public void BranchSync_SettingsPerBranch_OthersListed()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 24, Name = "Pune" });
            db.Master1Set.Add(new Master1Entity { Code = 6, MasterType = 24, Name = "Delhi" });
            db.Master1Set.Add(new Master1Entity { Code = 9, MasterType = 21, Name = "Pune Sales", BranchCode = 5 });
            db.UserProfileSet.Add(new UserProfileEntity { branchID = 6 });
            var repo = new BranchSyncRepository(db);

            Assert.False(repo.Load(5).IsSyncRequired);
            repo.UpdateSyncConfig(5, true, "PN", 6);
            repo.UpdateSyncConfig(6, true, "DL", 5);
            var pune = repo.Load(5);
            Assert.True(pune.IsSyncRequired);
            Assert.Equal("PN", pune.SessionId);
            Assert.Equal(6, pune.GroupId);
            Assert.Null(repo.Load(77));

            Assert.Equal("DL", repo.LoadOtherSyncBranchNotes(5).Single(kv => kv.Key == 6).Value);
            Assert.Equal(new long[] { 9 }, repo.LoadGroupSeriesCodes(5));
            Assert.True(repo.IsBranchTaggedInAnyUser(6));
            Assert.False(repo.IsBranchTaggedInAnyUser(5));
            Assert.Equal(2, repo.ListBranches().Count);
        }

        [Fact]
        public void BarCode_FormatsByName_LatestSalePrice()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BarCodeRepository(db);

            repo.saveFormat(new BarcodePrintFormatEntity { Formatname = "Small", Formatstring = "a" });
            repo.saveFormat(new BarcodePrintFormatEntity { Formatname = "small", Formatstring = "b" });
            Assert.Single(repo.getAllFormatNames());
            Assert.Equal("b", repo.loadFormat("SMALL").Formatstring);
            repo.renameFormat("Small", "Tiny");
            Assert.False(repo.formatExists("Small"));
            repo.deleteFormat("tiny");
            Assert.Empty(repo.getAllFormatNames());

            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 6, Name = "Pen", Alias = "8901" });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { ItemCode = 3, VoucherType = 9, Date = new DateTime(2025, 1, 1), Price = 10 });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { ItemCode = 3, VoucherType = 9, Date = new DateTime(2025, 2, 1), Price = 12 });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { ItemCode = 3, VoucherType = 2, Date = new DateTime(2025, 3, 1), Price = 8 });
            Assert.Equal(12, repo.getBCNLatestSalesPrice(3, "Pcs"));
            Assert.Equal("8901", repo.getBCData(3).BarCode);
            Assert.True(repo.isAnyItemExists());
        }
    }
}
