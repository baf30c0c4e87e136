// The cloud-sync steps of the mobile-app upload and import screens (FrmUploadMobileData, FrmUploadMobileDataIncrSummary,
// ImportVchFromCloudSync): the handshake, UID check and server-date check with the cloud-sync login service, the status
// report to the company's cloud-sync data service, and reading a mobile-app voucher; services are HTTP stand-ins on
// 127.0.0.1 started here.
using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using CrossCutting.Configuration;
using Xunit;
using static Tests.Services.LoopbackHttp;

namespace Tests.Services
{
    [Collection("ApiBaseUrl")]
    public class CloudSyncTests
    {
        // Runs work against a login-service stand-in at API_BASE_URL, with the company's BDEP ID set.
        private static async Task withLoginService(Func<HttpListener, Task> work)
        {
            var listener = listen(out string url);
            try
            {
                await withCloudLogin(url, () => work(listener));
            }
            finally
            {
                listener.Close();
            }
        }

        // Runs work with API_BASE_URL at url and the company's BDEP ID BD01 (password pw).
        internal static async Task withCloudLogin(string url, Func<Task> work)
        {
            string oldId = CompSettings.BdepID, oldPwd = CompSettings.BdepPwd;
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                ApiConfig.initialize();
                CompSettings.BdepID = "BD01";
                CompSettings.BdepPwd = "pw";
                await work();
            }
            finally
            {
                CompSettings.BdepID = oldId;
                CompSettings.BdepPwd = oldPwd;
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
            }
        }

        [Fact]
        public Task Handshake_GivesTheUploadCredentials_RefusalSaysWhy() => withLoginService(async listener =>
        {
            var server = answer(listener, (req, sent) => sent.Contains("\"SC\":5008") && sent.Contains("\"BDEPID\":\"BD01\"") && sent.Contains("\"FY\":\"2026\"")
                ? "{\"Valid\":true,\"BucketName\":\"bk\",\"AccessKey\":\"ak\",\"SecretKey\":\"sk\",\"Region\":\"r1\"}" : "{\"Valid\":false}");
            string msg = null, code = null, bucket = null, ak = null, sk = null, region = null;
            bool expired = true, notFound = true, authFailed = true;
            bool ok = await Task.Run(() => CSLoginService.Instance.HandshakeForCloudSync(out msg, out expired, out notFound, out authFailed, out code,
                out bucket, out ak, out sk, out region, "2026"));
            await server;
            Assert.True(ok);
            Assert.Equal("bk|ak|sk|r1", bucket + "|" + ak + "|" + sk + "|" + region);
            Assert.False(authFailed);

            server = answer(listener, (req, sent) => "{\"Valid\":false,\"AuthFailed\":true,\"Message\":\"Wrong password\"}");
            ok = await Task.Run(() => CSLoginService.Instance.HandshakeForCloudSync(out msg, out expired, out notFound, out authFailed, out code));
            await server;
            Assert.False(ok);
            Assert.True(authFailed);
            Assert.Equal("Wrong password", msg);
        });

        [Fact]
        public Task CheckUID_AdoptsTheServersUidAndAddress_UnknownUidKeepsThem() => withLoginService(async listener =>
        {
            var server = answer(listener, (req, sent) => sent.Contains("\"SC\":5001") && sent.Contains("\"UID\":10")
                ? "{\"Found\":true,\"UID\":11,\"ServiceURL\":\"http://127.0.0.1/cs12/\",\"Active\":true,\"CSProvider\":2,\"ExtProvider\":3}" : "{\"Found\":false}");
            long uid = 10; string url = "http://127.0.0.1/cs1/", err = ""; bool active = false; int cs = 0, ext = 0;
            bool ok = await Task.Run(() => CSLoginService.Instance.CheckUID(ref uid, ref url, ref err, ref active, ref cs, ref ext));
            await server;
            Assert.True(ok);
            Assert.Equal(11, uid);
            Assert.Equal("http://127.0.0.1/cs12/", url);
            Assert.True(active);
            Assert.Equal(3, ext);

            server = answer(listener, (req, sent) => "{\"Found\":false,\"Message\":\"Unknown UID\"}");
            ok = await Task.Run(() => CSLoginService.Instance.CheckUID(ref uid, ref url, ref err, ref active, ref cs, ref ext));
            await server;
            Assert.False(ok);
            Assert.Equal(11, uid);
            Assert.Equal("Unknown UID", err);
        });

        [Fact]
        public Task ServerDate_UploadOnlyWhenTheSystemDateIsTheServers() => withLoginService(async listener =>
        {
            string today = DateTime.Now.ToString("yyyy-MM-ddT10:00:00");
            var server = answer(listener, (req, sent) => sent.Contains("\"SC\":5016") ? "{\"ServerDate\":\"" + today + "\"}" : "{}");
            string err = null; DateTime srv = DateTime.MinValue;
            bool ok = await Task.Run(() => CSLoginService.Instance.GetCSLoginServerDate(ref err, ref srv));
            await server;
            Assert.True(ok);
            Assert.Equal(DateTime.Now.Date, srv.Date);

            server = answer(listener, (req, sent) => "{\"ServerDate\":\"2001-01-02T10:00:00\"}");
            ok = await Task.Run(() => CSLoginService.Instance.GetCSLoginServerDate(ref err, ref srv));
            await server;
            Assert.False(ok);
            Assert.Contains("02-01-2001", err);
        });

        [Fact]
        public async Task VoucherStatusGoesToTheDataServiceWithItsServiceCode_RefusalGivesItsReason()
        {
            var listener = listen(out string url);
            try
            {
                var server = answer(listener, (req, sent) => req.Headers["SC"] == "2036" && req.Headers["UID"] == "77" && sent.Contains("\"AutoCode\":5")
                    ? "{\"Result\":true,\"SyncStatus\":1,\"SyncStatusDet\":4}" : "{\"Result\":false}");
                var (ok, err, status, det) = await new OtherServicesExt().UpdateVchStatusInCloudDB(1, 5, url, "77", "PC1", "C1", 0);
                await server;
                Assert.True(ok);
                Assert.Equal(1, status);
                Assert.Equal(4, det);

                server = answer(listener, (req, sent) => "{\"Result\":false,\"ErrorMessage\":\"Entry not found\"}");
                (ok, err, status, det) = await new OtherServicesExt().UpdateMasterStatusInCloudDB(1, 6, url, "77", "PC1", "C1", 0);
                await server;
                Assert.False(ok);
                Assert.Equal("Entry not found", err);
            }
            finally { listener.Close(); }
        }

        [Fact]
        public void MobileVoucher_DatesAreReadByTheScreensParser_BadJsonGivesAReason()
        {
            string err = "";
            var dto = CloudSyncJsonParser.ParseVoucherData("{\"VchNo\":\"A1\",\"Date\":\"5 Apr 2026\",\"Cancelled\":true}", true,
                s => DateTime.ParseExact(s, "d MMM yyyy", System.Globalization.CultureInfo.InvariantCulture), ref err);
            Assert.Equal("", err);
            Assert.Equal("A1", dto.VchNo);
            Assert.True(dto.Cancelled);
            Assert.Equal(new DateTime(2026, 4, 5), dto.Date);

            Assert.Null(CloudSyncJsonParser.ParseVoucherData("{\"VchNo\":", true, s => DateTime.MinValue, ref err));
            Assert.StartsWith("Invalid voucher data", err);
        }
    }
}
