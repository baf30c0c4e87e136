using System;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class VchListingRepositoryTests
    {
        [Fact]
        public void VchWisePaged_ListsVouchersOfTypeWithinDates()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, Date = new DateTime(2025, 4, 2), VchNo = "S1" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, Date = new DateTime(2025, 4, 30), VchNo = "S2" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, Date = new DateTime(2025, 5, 1), VchNo = "S3" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 4, VchType = 2, Date = new DateTime(2025, 4, 5), VchNo = "P1" });
            var repo = new VchListingRepository(db);
            DateTime from = new DateTime(2025, 4, 1), to = new DateTime(2025, 4, 30);

            Assert.Equal(2, repo.getVchList4VchWiseCount(9, from, to));
            var page = repo.getVchList4VchWisePaged(9, 1, 10, from, to);
            Assert.Single(page);
            Assert.Equal("S2", page[0].VchNo);
        }
    }
}
