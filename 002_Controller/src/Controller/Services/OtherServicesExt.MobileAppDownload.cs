using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using CrossCutting.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    // Taking the masters and vouchers entered on the mobile app into the company (frmImportVchFromCloudSync):
    // the entries the engine downloaded (BusyObj.fi1.DownloadMobileData) wait in the engine's store with a download
    // status; each one saved or deleted here is marked there and reported to the company's cloud-sync data service
    // (serviceURL, service codes of CloudSyncConstants) and to the cloud-sync login service.
    public partial class OtherServicesExt
    {
        /// <summary>
        /// The downloaded entries still waiting to be taken in, one JSON text each, of recType 1 (vouchers) or
        /// 2 (masters); false with the engine's reason in errStr when none are there or they cannot be read.
        /// </summary>
        public bool LoadMobileAppVchEntries(ref List<string> records, int recType, ref string errStr)
        {
            try
            {
                object col = null;
                string err = errStr ?? "";
                bool ok = (bool)BusyObj.osExt.LoadMobileAppVchEntries(ref col, recType, ref err);
                errStr = err;
                records = new List<string>();
                if (col is IEnumerable items && !(col is string))
                    foreach (object item in items) records.Add(Convert.ToString(item));
                return ok && records.Count > 0;
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Marks the downloaded entry autoCode (recType 1 voucher / 2 master) with status (1 saved, 2 saved over an
        /// existing one) and the engine's note of the save; false when the engine refuses.
        /// </summary>
        public bool UpdateDownloadStatusInBusy(long autoCode, int status, int recType, string savedDet, string errStr)
        {
            try
            {
                return (bool)BusyObj.osExt.UpdateDownloadStatusInBusy(autoCode, status, recType, savedDet ?? "", errStr ?? "");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Drops the downloaded entry autoCode (recType 1 voucher / 2 master) from the engine's store.</summary>
        public bool DeleteMobileAppVchFromBusy(long autoCode, int recType, string errStr)
        {
            try
            {
                return (bool)BusyObj.osExt.DeleteMobileAppVchFromBusy(autoCode, recType, errStr ?? "");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The download status the engine keeps for entry autoCode (1 = already taken in); -1 when unknown.</summary>
        public int GetDownloadSyncStatus(long autoCode)
        {
            try
            {
                return Convert.ToInt32(BusyObj.osExt.GetDownloadSyncStatus(autoCode));
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Whether the company already holds the voucher the mobile app sent (same type, number and series); its
        /// code in vchCode.
        /// </summary>
        public bool CheckIfVchExist4CSData(int vchType, string vchNo, int seriesCode, ref long vchCode)
        {
            bool found = ServiceRegistry.Resolve<IInvoiceRepository>().checkIfVchExist4CSData((short)vchType, vchNo ?? "", seriesCode, out long code);
            if (found) vchCode = code;
            return found;
        }

        /// <summary>Tells the cloud-sync data service the state of voucher entry autoCode (SC_UPDATE_VCH_STATUS).</summary>
        public Task<(bool Result, string ErrorMessage, int TmpSyncStatus, int TmpSyncStatusDet)> UpdateVchStatusInCloudDB(int status,
            long autoCode, string serviceURL, string uid, string computerName, string compCode, int flag) =>
            postCloudStatusAsync(serviceURL, CloudSyncConstants.SC_UPDATE_VCH_STATUS, uid, new
            { Status = status, AutoCode = autoCode, ComputerName = computerName ?? "", CompCode = compCode ?? "", Flag = flag });

        /// <summary>Tells the cloud-sync data service the state of master entry autoCode (SC_UPDATE_MASTER_STATUS).</summary>
        public Task<(bool Result, string ErrorMessage, int TmpSyncStatus, int TmpSyncStatusDet)> UpdateMasterStatusInCloudDB(int status,
            long autoCode, string serviceURL, string uid, string computerName, string compCode, int flag) =>
            postCloudStatusAsync(serviceURL, CloudSyncConstants.SC_UPDATE_MASTER_STATUS, uid, new
            { Status = status, AutoCode = autoCode, ComputerName = computerName ?? "", CompCode = compCode ?? "", Flag = flag });

        /// <summary>
        /// After a batch (service code sc) is taken in: drops the entries the engine marked as saved from its store
        /// and reports the download as completed to the cloud-sync data service (SC_UPDATE_DOWNLOAD_STATUS).
        /// </summary>
        public async Task<(bool Result, string ErrorMessage, int TmpSyncStatus, int TmpSyncStatusDet)> DeleteSyncedDataFromBusy(string serviceURL,
            long uid, long sc)
        {
            try
            {
                string err = "";
                if (!(bool)BusyObj.osExt.DeleteSyncedDataFromBusy(ref err))
                    return (false, err, CloudSyncConstants.CS_STATUS_DOWNLOAD_ERROR, 0);
            }
            catch (Exception ex)
            {
                return (false, ex.Message, CloudSyncConstants.CS_STATUS_DOWNLOAD_ERROR, 0);
            }
            return await postCloudStatusAsync(serviceURL, CloudSyncConstants.SC_UPDATE_DOWNLOAD_STATUS, uid.ToString(), new
            { Status = CloudSyncConstants.CS_STATUS_DOWNLOAD_COMPLETED, BatchSC = sc }).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports the state of a download from the mobile app (0 none / 1 started / 2 completed / 3 error, with its
        /// details) to the cloud-sync login service (SC_UPDATE_DOWNLOAD_STATUS); the screens pass the data that
        /// failed and the count of records done in blsRenewSKU / isTestVch. False when the service refuses or cannot
        /// be reached.
        /// </summary>
        public async Task<bool> UpdateDownloadStatusToCSLoginServer(long uid, int downloadStatus, string downloadStatusDet,
            string blsValidTillDate, string blsRenewSKU, long isTestVch, long scNumber, int errOrigin, string errCode)
        {
            try
            {
                var body = new
                {
                    SC = CloudSyncConstants.SC_UPDATE_DOWNLOAD_STATUS, UID = uid, DownloadStatus = downloadStatus,
                    DownloadStatusDet = downloadStatusDet ?? "", BLSValidTillDate = blsValidTillDate ?? "", BLSRenewSKU = blsRenewSKU ?? "",
                    IsTestVch = isTestVch, SCNumber = scNumber, ErrOrigin = errOrigin, ErrCode = errCode ?? ""
                };
                var response = await new CrossCutting.API.Http.Classes.ApiClient().PostAsync<JObject>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body).ConfigureAwait(false);
                return response != null && response.statusCode == HttpStatusCode.OK &&
                       (response.body == null || response.body.Value<bool?>("Result") != false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Posts a status to the company's cloud-sync data service the way getCloudSyncJSON asks it (service code and
        // UID in the headers) and reads its answer {Result, ErrorMessage, SyncStatus, SyncStatusDet}.
        private static async Task<(bool, string, int, int)> postCloudStatusAsync(string serviceURL, int sc, string uid, object payload)
        {
            if (string.IsNullOrWhiteSpace(serviceURL))
                return (false, "Cloud sync service URL is not available.", CloudSyncConstants.CS_STATUS_DOWNLOAD_ERROR, 0);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceURL);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("SC", sc.ToString());
                request.Headers.Add("UID", uid ?? "");
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload));
                using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                    await stream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
                using (var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string text = await reader.ReadToEndAsync().ConfigureAwait(false);
                    var answer = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    bool ok = answer.Value<bool?>("Result") ?? true;
                    return (ok, answer.Value<string>("ErrorMessage") ?? "", answer.Value<int?>("SyncStatus") ?? 0,
                        answer.Value<int?>("SyncStatusDet") ?? 0);
                }
            }
            catch (Exception ex)
            {
                return (false, ex.Message, CloudSyncConstants.CS_STATUS_DOWNLOAD_ERROR, 0);
            }
        }
    }
}
