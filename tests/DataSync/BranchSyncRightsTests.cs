using System.Collections.Generic;
using Domain.Enums;
using global::Controller.DTOs;
using global::Controller.Interfaces;
using global::Controller.Registry;
using global::Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.DataSync
{
    [Collection("Controller.ServiceRegistry")]
    public class BranchSyncRightsTests
    {
        [Fact]
        public void MasterRightsComeFromTheSyncConfigTheBranchSaved()
        {
            ServiceRegistry.Register<IDataSyncBORepository>(new DataSyncBORepository(new InMemoryMasterDbContext()));
            var services = new ReceiveDataFromBoServices();
            Assert.Null(services.GetMasterRights(5));

            var config = new HoBoSyncConfigDTO
            {
                UseHOBOSync = true,
                MasterSyncRights = new List<SyncRightDTO> { new SyncRightDTO { EntityKind = SyncEntityKind.Master, F_AddAll = false, F_EditAll = true } },
            };
            DataSyncBOConfigService.SaveSilentHOOfflineConfig(true, BOOfflineConfigCodec.Serialize(config));

            var right = Assert.Single(services.GetMasterRights(5));
            Assert.False(right.F_AddAll);
            Assert.True(right.F_EditAll);
        }
    }
}
