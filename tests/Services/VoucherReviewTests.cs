using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>The review of vouchers saved with temporary numbers (frmXMPPVchReview) through SameSeriesReconcileService.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class VoucherReviewTests
    {
        [Fact]
        public void ReviewedVouchersTakeTheirFinalNumber_ABlankNumberKeepsTheOldOne_AndATakenOneIsRefused()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 3, VchNo = "7", AutoVchNo = 7 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 3, VchNo = "Temp-M/1", AutoVchNo = 0 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, VchSeriesCode = 3, VchNo = "Temp-M/2", AutoVchNo = 0 });
            db.ConfigSet.Add(new ConfigEntity { RecType = 155, Code = 2, Value = "{\"SameSeriesTempVchFlag\":true}" });
            db.ConfigSet.Add(new ConfigEntity { RecType = 155, Code = 3, Value = "{\"SameSeriesTempVchFlag\":true}" });
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var svc = new SameSeriesReconcileService();

            Assert.True(svc.LoadReconsileVouchers(out List<VchReconDTO> pending, out string err));
            Assert.Equal(new long[] { 2, 3 }, pending.Select(v => v.VchCode).ToArray());
            Assert.Equal(7, svc.GetLastPermanentAutoVchNo(3, 9));

            string final = "", error = "";
            Assert.False(svc.ReconcileVch(pending[0], ref error, ref final, "Temp-M/1", "7"));
            Assert.Contains("7", error);
            Assert.Equal("", final);

            pending[0].AutoVchNo = 8;
            Assert.True(svc.ReconcileVch(pending[0], ref error, ref final, "Temp-M/1", " 8 "));
            Assert.Equal("8", final);
            Assert.True(svc.ReconcileVch(pending[1], ref error, ref final, "Temp-M/2", ""));
            Assert.Equal("Temp-M/2", final);

            Assert.True(svc.LoadReconsileVouchers(out pending, out err));
            Assert.Empty(pending);
            Assert.Equal(8, svc.GetLastPermanentAutoVchNo(3, 9));
        }
    }
}
