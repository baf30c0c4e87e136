using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Controller.BusyObjects;
using Controller.Constants;
using CrossCutting.Configuration;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    // The download step of the mobile app onboarding (FrmMobileAppOnboarding): the handshake with the cloud-sync
    // login service before a download, the download itself through the engine (as FrmConfigMobileApp does) and the
    // check that it left entries to take in.
    public partial class OtherServicesExt
    {
        // Where a failed download stopped, as reported to the login service with UpdateDownloadStatusToCSLoginServer.
        // No constant exists in the tree; 1 = the engine's download (the only step done here), 0 = none.
        private const int DOWNLOAD_ERR_ORIGIN_ENGINE = 1;

        /// <summary>
        /// Downloads the masters and vouchers entered on the mobile app from the company's cloud-sync service
        /// (serviceURL) into the engine's store. False with the reason in errMsg, the service code of the step in sc,
        /// where it failed in errOrigin and the exception type in errCode.
        /// </summary>
        public bool DownloadDataFromMobileApp(long uid, string serviceURL, ref string errMsg, ref long sc, ref int errOrigin, ref string errCode)
        {
            bool newDataFound = false, isLocalHostUrl = false;
            string err = "";
            try
            {
                if ((bool)BusyObj.fi1.DownloadMobileData(BusyObj.cProcess, uid, serviceURL ?? "", ref newDataFound, ref err, ref isLocalHostUrl))
                    return true;
                errMsg = err;
                errCode = "";
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                errCode = ex.GetType().Name;
            }
            sc = CloudSyncConstants.SC_GET_VOUCHERS;
            errOrigin = DOWNLOAD_ERR_ORIGIN_ENGINE;
            return false;
        }

        /// <summary>Whether the download left any voucher (recType 1) or master (recType 2) waiting to be taken in.</summary>
        public bool CheckIfDataExistForDownload()
        {
            string err = "";
            var records = new List<string>();
            return LoadMobileAppVchEntries(ref records, 1, ref err) || LoadMobileAppVchEntries(ref records, 2, ref err);
        }

        /// <summary>
        /// Asks the cloud-sync login service (SC_HANDSHAKE_FOR_DOWNLOAD) whether a download of uid may start. When it
        /// refuses, lastDownloadStatus tells why (1 = a download is in progress, 3 = the last one failed, its reason
        /// in lastDownloadErrMsg); a service that cannot be reached refuses with status 0 and the reason.
        /// </summary>
        public async Task<(bool okToProceed, int lastDownloadStatus, string lastDownloadStatusStr, string lastSyncErrMsg,
            DateTime lastDownloadStatusTime, string lastDownloadErrMsg)> HandshakeFromCSLoginServerForDownload(long uid)
        {
            try
            {
                var body = new { SC = CloudSyncConstants.SC_HANDSHAKE_FOR_DOWNLOAD, UID = uid };
                var response = await new CrossCutting.API.Http.Classes.ApiClient().PostAsync<JObject>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body).ConfigureAwait(false);
                if (response == null || response.statusCode != HttpStatusCode.OK || response.body == null)
                    return (false, 0, "", "", DateTime.MinValue, "Cloud Sync login service did not answer.");
                JObject r = response.body;
                return (r.Value<bool?>("Result") ?? false, r.Value<int?>("LastDownloadStatus") ?? 0,
                    r.Value<string>("LastDownloadStatusStr") ?? "", r.Value<string>("LastSyncErrMsg") ?? "",
                    r.Value<DateTime?>("LastDownloadStatusTime") ?? DateTime.MinValue, r.Value<string>("LastDownloadErrMsg") ?? "");
            }
            catch (Exception ex)
            {
                return (false, 0, "", "", DateTime.MinValue, "Cloud Sync login service could not be reached: " + ex.Message);
            }
        }
    }
}
