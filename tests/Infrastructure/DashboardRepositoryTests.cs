using System;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class DashboardRepositoryTests
    {
        [Fact]
        public void SalePurchaseNet_SumsPeriodVouchersLessReturns()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, Date = new DateTime(2025, 4, 2), VchSalePurcAmt = 1000 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, Date = new DateTime(2025, 4, 30), VchSalePurcAmt = 500 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, Date = new DateTime(2025, 5, 1), VchSalePurcAmt = 700 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 4, VchType = 3, Date = new DateTime(2025, 4, 10), VchSalePurcAmt = 200 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = 2, Date = new DateTime(2025, 4, 5), VchSalePurcAmt = 800 });
            var repo = new DashboardRepository(db);

            Assert.Equal(1500, repo.getTotalSalesAmt(new DateTime(2025, 4, 1), new DateTime(2025, 4, 30)));
            repo.getSalePurchaseNet(new DateTime(2025, 4, 1), new DateTime(2025, 4, 30), out double netSale, out double netPurchase);
            Assert.Equal(1300, netSale);
            Assert.Equal(800, netPurchase);
        }
    }
}
