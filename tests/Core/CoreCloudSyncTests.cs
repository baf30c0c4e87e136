// The cloud-sync steps a company close runs (CloudSyncUIHelper.PerformCloudSyncBeforeClose): the vouchers and masters
// entered on the mobile app are fetched from the company's cloud-sync service, and the bulk-upload record is asked of
// the cloud-sync login service; both against HTTP stand-ins on 127.0.0.1. Also the discount/markup form a master's
// pricing takes before it reaches the voucher grid.
using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Helpers;
using Controller.Services;
using CrossCutting.Configuration;
using Xunit;
using static Tests.Services.LoopbackHttp;

namespace Tests.Core
{
    [Collection("ApiBaseUrl")]
    public class CoreCloudSyncTests
    {
        [Fact]
        public async Task CloudVouchersAreFetchedWithTheirServiceCode_NothingPendingIsFalse()
        {
            var listener = listen(out string url);
            try
            {
                var server = answer(listener, (req, _) => req.Headers["SC"] == "2030" && req.Headers["UID"] == "77" ? "[{\"VchNo\":\"1\"}]" : "F");
                string json = null, err = null;
                bool ok = await Task.Run(() => OtherServicesExt.GetClodSyncVchJSON("77", url, ref json, ref err));
                await server;
                Assert.True(ok);
                Assert.Equal("[{\"VchNo\":\"1\"}]", json);

                server = answer(listener, (req, _) => req.Headers["SC"] == "4011" ? "F" : "[{}]");
                ok = await Task.Run(() => OtherServicesExt.GetClodSyncmasterJSON("77", url, ref json, ref err));
                await server;
                Assert.False(ok);
                Assert.Equal("", json);
            }
            finally { listener.Close(); }
        }

        [Fact]
        public async Task BulkUploadRecordIsReadFromTheLoginService_NoRecordIsFalseWithItsReason()
        {
            var listener = listen(out string url);
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                ApiConfig.initialize();
                var server = answer(listener, (req, sent) => sent.Contains("\"UID\":5") && sent.Contains("\"SC\":5006")
                    ? "{\"Found\":true,\"Status\":2,\"ComputerName\":\"PC1\",\"CSUser\":\"u\",\"BDEPID\":\"B1\",\"CSProvider\":1,\"MigrationDone\":true,\"LastBulkUploadTime\":\"2026-04-01T10:00:00\"}"
                    : "{\"Found\":false}");
                int status = 0, provider = 0; bool mig = false;
                string pc = "", user = "", bdep = "", err = "";
                DateTime bulk = DateTime.MinValue, incr = DateTime.MinValue;
                bool ok = await Task.Run(() => CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(5, ref status, ref pc, ref user, ref bdep, ref provider, ref mig, ref err, ref bulk, ref incr));
                await server;
                Assert.True(ok);
                Assert.Equal(2, status);
                Assert.Equal("PC1", pc);
                Assert.True(mig);
                Assert.Equal(new DateTime(2026, 4, 1, 10, 0, 0), bulk);

                server = answer(listener, (req, sent) => "{\"Found\":false,\"Message\":\"No upload yet\"}");
                status = 9;
                ok = await Task.Run(() => CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(6, ref status, ref pc, ref user, ref bdep, ref provider, ref mig, ref err, ref bulk, ref incr));
                await server;
                Assert.False(ok);
                Assert.Equal(9, status);
                Assert.Equal("No upload yet", err);
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
                listener.Close();
            }
        }

        [Fact]
        public void SingleStageCompoundDiscountBecomesTheSimpleOne_SeveralStagesStayCompound()
        {
            double pct = 0, amt = 0; string compound = "12.5";
            CommonFnc.InterChangeDiscountAndMarkupVariable(ref pct, ref amt, ref compound);
            Assert.Equal(12.5, pct);
            Assert.Equal("", compound);

            pct = 0; compound = "10+5";
            CommonFnc.InterChangeDiscountAndMarkupVariable(ref pct, ref amt, ref compound);
            Assert.Equal(0, pct);
            Assert.Equal("10+5", compound);
        }
    }
}
