// A branch's data sync configuration (frmConfigDataSyncBO): auto sync chosen from the page's list ("Later") at
// company login, saved as WriteData2Object fills it and read back as LoadDataFromObject shows it, through
// DataSyncBOConfigService.
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Enums;
using Initializer = global::Infrastructure.Initializer.InfrastructureInitializer;
using Tests.Infrastructure;
using Xunit;

namespace Tests.DataSync
{
    [Collection("ContextFactory")]
    public class BranchAutoSyncConfigTests
    {
        [Fact]
        public void AutoSyncAtCompanyLoginIsSavedAndComesBackWithItsMode()
        {
            Initializer.RegisterRepositories(new InMemoryMasterDbContext());
            DataSyncBOConfigService.SaveCentralServerConfig(new CentralServerConfigDTO
            {
                CentralSvrIP = "127.0.0.1", BranchCode = "Pune", CompanyCode = "C1", UserName = "ADMIN",
                AskForSyncHOData = (AskForSyncMode)CommonFnc.AskForSyncStr2Int("Later"),
                DataSyncAtCompLogin = true,
            });

            var back = DataSyncBOConfigService.LoadCentralServerConfig();
            Assert.Equal("Later", CommonFnc.AskForSyncInt2Str((int)back.AskForSyncHOData));
            Assert.Equal((true, false, false, "Pune"), (back.DataSyncAtCompLogin, back.DataSyncAtCompClose, back.DataSyncPeriodic, back.BranchCode));
        }
    }
}
