// Import Vouchers from Cloud Sync as the menu opens it (M10-17-14 / M10-17-93, MainWindowViewModel.openImportVchFromCloud):
// the cloud-sync user and service come from the company's BDEP ID check, then the screen's save
// (ImportVchFromCloudSyncViewModel.SaveRecAsync) takes the downloaded entry in through the engine, marks it and reports
// the download completed; against the web services stand-in (stubs/WebServices) started by HeadOfficeExchangeTests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Services;
using Newtonsoft.Json.Linq;
using Tests.DataSync;
using Xunit;

namespace Tests.Services
{
    [Collection("ApiBaseUrl")]
    public class CloudSyncImportTests
    {
        [Fact]
        public Task ImportOpenedFromTheMenu_SavesTheDownloadedSale_AndTheServiceNoLongerHandsItOut()
        {
            string server = HeadOfficeExchangeTests.server.Value;
            File.WriteAllText(Path.Combine(HeadOfficeExchangeTests.standInData, "accounts.txt"), "BD01|pw\n");
            string engineEntries = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileAppData");   // the engine stand-in's store
            if (Directory.Exists(engineEntries)) Directory.Delete(engineEntries, true);
            return CloudSyncTests.withCloudLogin(server, async () =>
            {
                long uid = 0;
                string url = "";
                Assert.True(OtherServicesExt.ValidateBDEPService_I(ref uid, ref url));   // as the menu gets them for the screen
                string mobileAppService(string body)
                {
                    using (var web = new WebClient())
                    {
                        web.Headers.Add("SC", CloudSyncConstants.SC_GET_VOUCHERS.ToString());
                        web.Headers.Add("UID", uid.ToString());
                        return body == null ? web.DownloadString(url) : web.UploadString(url, body);
                    }
                }
                mobileAppService("{\"UserName\":\"app\",\"VchDataJson\":{\"VchType\":" + VoucherConstants.SALE + ",\"VchNo\":\"M-1\",\"MasterName1\":\"Ravi Traders\"}}");
                var services = new OtherServicesExt();
                string err = "", errCode = "";
                long sc = 0;
                int origin = 0;
                Assert.True(services.DownloadDataFromMobileApp(uid, url, ref err, ref sc, ref origin, ref errCode), err);

                // The screen's save, with the user id and address the page was given.
                string pageUid = uid.ToString();
                var entries = new List<string>();
                Assert.True(services.LoadMobileAppVchEntries(ref entries, 1, ref err), err);
                var entry = JObject.Parse(entries.Single());
                string saved = "";
                int vchCode = 0;
                bool existed = false;
                Assert.True((bool)BusyObj.cProcess.SaveVchFromJsonWrapper((short)VoucherConstants.SALE, entry["VchDataJson"].ToString(), ref saved, ref vchCode,
                    false, "app", false, true, (int)entry["AutoCode"], 0, ref existed, ref err));
                Assert.True(services.UpdateDownloadStatusInBusy((long)entry["AutoCode"], 1, 1, saved, err));
                var (ok, why, _, _) = await services.DeleteSyncedDataFromBusy(url, Convert.ToInt64(pageUid), sc);
                Assert.True(ok, why);

                Assert.Equal("F", mobileAppService(null));
                Assert.False(services.CheckIfDataExistForDownload());
            });
        }
    }
}
