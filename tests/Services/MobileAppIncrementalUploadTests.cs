// Sync Data / the incremental upload summary (FrmUploadMobileDataIncrSummaryViewModel.ExecuteUploadCommand): the
// changes kept since the bulk upload go through IncrementalSyncService to the company's cloud-sync data service (the
// web services stand-in started by HeadOfficeExchangeTests), where the mobile app's side asks for them by its UID.
using System.Linq;
using System.Net;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Newtonsoft.Json.Linq;
using Tests.DataSync;
using Tests.Infrastructure;
using Xunit;
using Initializer = global::Infrastructure.Initializer.InfrastructureInitializer;

namespace Tests.Services
{
    [Collection("ContextFactory")]
    public class MobileAppIncrementalUploadTests
    {
        [Fact]
        public void UploadMadeWithItsUid_IsHandedToTheMobileSideAskingWithThatUid()
        {
            Initializer.RegisterRepositories(new InMemoryMasterDbContext());
            var changes = ServiceRegistry.Resolve<ICloudSyncRepository>();
            changes.SaveEntryInCloudSyncIncr(1, 10, 501, 0, "1", 0, "", false);   // a master saved after the bulk upload
            changes.SaveXMLForCloudSyncIncr(changes.GetLastCodeFromCloudSyncIncr(), "<Mast Code=\"501\"/>");
            string url = HeadOfficeExchangeTests.server.Value + "CloudSync/";
            string err = "";
            bool show = true;

            Assert.True(new IncrementalSyncService().UploadMobileDataIncr(1001, url, ref err, ref show), err);
            Assert.False(changes.CheckIncrementalDataFound());
            string askWith(string uid)
            {
                using (var web = new WebClient())
                {
                    web.Headers.Add("UID", uid);
                    return web.DownloadString(url);
                }
            }
            Assert.Contains(JArray.Parse(askWith("1001")), u => (string)u["record"]["Updatequerystr"] == "<Mast Code=\"501\"/>");
            Assert.Equal("F", askWith("1002"));
        }
    }
}
