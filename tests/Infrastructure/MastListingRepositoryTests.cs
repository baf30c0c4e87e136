using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class MastListingRepositoryTests
    {
        private static InMemoryMasterDbContext accounts()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 1, Name = "Current Assets" });
            db.Master1Set.Add(new Master1Entity { Code = 2, MasterType = 1, Name = "Sundry Debtors", ParentGroupCode = 1 });
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 1, Name = "Expenses" });
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 2, Name = "Ravi Traders", ParentGroupCode = 2 });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = 2, Name = "Amit & Co", Alias = "RAV2", ParentGroupCode = 2, RecordStatus = 2 });
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = 2, Name = "Rent", ParentGroupCode = 3, I20 = 7 });
            db.Master1Set.Add(new Master1Entity { Code = 13, MasterType = 2, Name = "Rent - Shop", ParentGroupCode = 12 });
            return db;
        }

        [Fact]
        public void Paged_FiltersByStatusSearchAndGroupTree_Sorted()
        {
            var repo = new MastListingRepository(accounts());

            var page = repo.getMastListPaged(2, 0, 10, "rav", "All", 1, null, "Name", true);
            Assert.Equal(new[] { 11, 10 }, page.Select(m => m.Code));
            Assert.Equal(new[] { 10 }, repo.getMastListPaged(2, 0, 10, "rav", "Active", 1, null, "Name", true).Select(m => m.Code));
            Assert.Equal(new[] { 13, 12, 10 }, repo.getAllMatchingCodes(2, null, "Active", null, null).OrderByDescending(c => c));
            Assert.Equal(new[] { 12, 13 }, repo.getMastListPaged(2, 0, 10, null, "All", null, new List<int> { 1 }, "Code", true).Select(m => m.Code));
            Assert.Equal(new[] { 12 }, repo.getMastListPaged(2, 1, 1, null, null, null, null, "Name", false).Select(m => m.Code));

            Assert.Equal(1, repo.getMastListCount(2, "rav", "Inactive", null, null, out int all, out int active));
            Assert.Equal(2, all);
            Assert.Equal(1, active);
        }

        [Fact]
        public void SubLedgersTagsAndOpeningReferences()
        {
            var db = accounts();
            var repo = new MastListingRepository(db);

            Assert.Equal(12, repo.getGLCodeForSubLedger("rent - shop"));
            Assert.Equal(0, repo.getGLCodeForSubLedger("Rent"));
            Assert.True(repo.IsSLExistUnderGL(12));
            Assert.True(repo.IfAnySLExist());
            Assert.Equal(new[] { "12" }, repo.getAccCodesByBSTag(7));
            Assert.True(repo.updateMaster1I20I21(10, 7, 3));
            Assert.Equal(2, repo.getAccCodesByBSTag(7).Count);

            db.Tran3Set.Add(new Tran3Entity { MasterCode1 = 10, VchCode = 55, Value1 = 9 });
            repo.saveTran3BBDetails(10, new List<Tran3Entity> { new Tran3Entity { Value1 = 100 }, new Tran3Entity { Value1 = 50 } });
            repo.saveTran3BBDetails(10, new List<Tran3Entity> { new Tran3Entity { Value1 = 70 } });
            Assert.Equal(new[] { 70.0 }, repo.getTran3BBDetails(10).Select(t => t.Value1));
            Assert.Equal(2, db.Tran3Set.Count());
        }
    }
}
