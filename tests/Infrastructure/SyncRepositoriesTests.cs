using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class SyncRepositoriesTests
    {
        [Fact]
        public void CloudSync_IncrementalRecords_CountDeleteAndBulkStatus()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new CloudSyncRepository(db);
            repo.SaveEntryInCloudSyncIncr(1, 10, 501, 0, "1", 0, "", false);
            repo.SaveEntryInCloudSyncIncr(1, 0, 9001, 0, "0", 0, "", true);
            int last = repo.GetLastCodeFromCloudSyncIncr();
            repo.SaveXMLForCloudSyncIncr(last, "<Vch/>");
            db.CloudSyncIncrDetSet.Add(new CloudSyncIncrDetEntity { Crid = last, Entrynofield = 1, Incrid = "a" });

            Assert.Equal(2, last);
            Assert.Equal(1, repo.CountMasterRecords());
            Assert.Equal(1, repo.CountVoucherRecords());
            Assert.Equal("<Vch/>", repo.GetAllIncrRecords().Last().Updatequerystr);
            Assert.Single(repo.GetIncrDetailRecords(last));

            repo.DeleteIncrRecord(last);
            Assert.Empty(repo.GetIncrDetailRecords(last));
            Assert.Equal(0, repo.CountVoucherRecords());

            Assert.False(repo.CheckBulkUploadStatus(out int none));
            Assert.Equal(0, none);
            repo.UpdateBulkUploadStatusInBusy(77, "up.zip");
            Assert.True(repo.CheckBulkUploadStatus(out int done));
            Assert.Equal(77, done);
            repo.EnforceCloudSyncBulkUpload();
            Assert.False(repo.CheckIfBulkUploadCompleted());
            Assert.True(repo.CheckIncrementalDataFound());
        }
    }
}
