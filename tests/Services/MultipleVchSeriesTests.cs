// Creating one series for many voucher types at once (FrmMultipleVchSeries, and a new branch's series in frmVchSeries),
// through VchSeriesConfigService as the screens call it, over the in-memory company data.
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    [Collection("Controller.ServiceRegistry")]
    public class MultipleVchSeriesTests
    {
        [Fact]
        public void MultipleSeries_RetailAndTaxPerType_InOneGroup_ExistingOnesAskFirst()
        {
            var db = new InMemoryMasterDbContext();
            var masterRepo = new MasterServiceRepository(db);
            ServiceRegistry.Register<IMasterServiceRepository>(masterRepo);
            var repo = new VchSeriesConfigRepository(db, masterRepo);
            var svc = new VchSeriesConfigService(repo);

            // The series configuration is copied from the type's own series named in CopyFromSeries.
            string err = "", done = "";
            var main = new VchSeriesIDDTO { SeriesName = "Main", VchType = 9 };
            Assert.True(svc.saveVchSeries(main, 1, null, 21, ref err));
            repo.saveConfig(new VchConfigDTO { VsCode = main.VchSeriesID, TmpDsCode = 77 }, ref err);

            var dto = new VchSeriesMultipleCreationDTO
            {
                SeriesGroupName = "BR1", SeparateNumericSeries = true, RetailPrefix = "R-", TaxPrefix = "T-",
                CreateVchSeriesGroup = true, CopyFromSeries = "Main"
            };
            dto.VchTypes.Add(9);
            dto.VchTypes.Add(2);
            Assert.True(svc.SaveSeriesForMultipleVouchers(dto, (m, t) => (true, false), ref err, ref done));
            Assert.Equal("4 Voucher Series created successfully.", done);
            var made = masterRepo.loadAllVchSeries(9).Where(s => s.SeriesName != "Main").ToList();
            Assert.Equal(new[] { "R-BR1", "T-BR1" }, made.Select(s => s.SeriesName).OrderBy(n => n).ToArray());
            Assert.Equal(77, repo.loadConfig(made[0].VchSeriesID).TmpDsCode);
            Assert.Equal(4, repo.getSeriesCodesTaggedInOtherGroups(0).Count);

            // Again: every series exists; skipping makes none, cancelling stops with no error to show.
            dto.CreateVchSeriesGroup = false;
            Assert.True(svc.SaveSeriesForMultipleVouchers(dto, (m, t) => (true, false), ref err, ref done));
            Assert.Equal("0 Voucher Series created successfully.", done);
            err = "x";
            Assert.False(svc.SaveSeriesForMultipleVouchers(dto, (m, t) => (false, false), ref err, ref done));
            Assert.Equal("", err);
        }
    }
}
