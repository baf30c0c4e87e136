using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Domain.Enums;
using global::Controller.Interfaces;
using global::Controller.Registry;
using global::Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.DataSync
{
    /// <summary>The head office's bulk master push: the chosen masters are queued for the branches in the data-sync queue.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class BulkSyncTests
    {
        [Fact]
        public void BulkMasterPush_QueuesEachMasterOfTheTypeOnce()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 101, MasterType = 2, Name = "Party A" });
            db.Master1Set.Add(new Master1Entity { Code = 102, MasterType = 2, Name = "Party B" });
            db.Master1Set.Add(new Master1Entity { Code = 201, MasterType = 6, Name = "Pen" });
            global::Infrastructure.Initializer.InfrastructureInitializer.RegisterRepositories(db);
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();

            var result = new DataSyncBulkMasterWriter().WriteMastersToBranches(
                new List<BulkMasterSelection> { new BulkMasterSelection { MasterType = 2, Name = "Account" } },
                new List<int> { 7, 8 }, null);

            Assert.True(result.Success, result.ErrMsg);
            Assert.Equal(2, result.MastersResolved);
            var queued = queue.GetDataSyncDetail(0, SyncEntityKind.Master, 101, SyncRecordType.HoToBo);
            Assert.Single(queued);
            Assert.Contains("Party A", queued[0].Payload);
            Assert.Empty(queue.GetDataSyncDetail(0, SyncEntityKind.Master, 201, SyncRecordType.HoToBo));
        }
    }
}
