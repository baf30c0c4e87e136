using System;
using Controller.BusyObjects;
using Controller.Constants;

namespace Controller.Services
{
    public partial class CloudSyncService
    {
        /// <summary>
        /// Bulk upload of the company's data to the cloud-sync data service: the engine (CProcessesWithEvents)
        /// sends a full data dump to serviceUrl for uid through the storage bucket the handshake gave, for the
        /// financial year fy ("" = the open one); an Access database is re-indexed after a good upload. False with
        /// the engine's reason in errMsg. multiFY only tells the caller's popups apart; the upload is the same.
        /// </summary>
        public bool PerformBulkUpload(long uid, string serviceUrl, string bucketName, string accessKey, string secretKey,
            string region, ref string errMsg, string fy = "", bool multiFY = false)
        {
            try
            {
                dynamic proc = BusyObj.cPWE;
                string err = errMsg ?? "";
                bool ok = (bool)proc.CloudSyncBulkUpload(uid, serviceUrl ?? "", (int)GlobalVars.CloudSyncDBUploadMode.FullDataDump,
                    ref err, fy ?? "", bucketName ?? "", accessKey ?? "", secretKey ?? "", region ?? "");
                errMsg = err;
                if (ok && ShouldReindexDb()) proc.ReIndexingDB();
                return ok;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// After a bulk upload the database is re-indexed when it is an MS Access database (the engine's
        /// ReIndexingDB works on the Access file); SQL Server keeps its own indexes.
        /// </summary>
        public bool ShouldReindexDb() => GlobalVars.provider == Provider.access;

        /// <summary>
        /// Turns the raw reason of a failed cloud-sync upload (err) into the text the screens show (superMsg):
        /// mode 1 = the bulk upload, any other = a data upload. An empty reason still gives a message.
        /// </summary>
        public static void RaiseCloudSyncError(ref string err, ref string superMsg, int mode)
        {
            string what = mode == 1 ? "Bulk upload of data to the Mobile App server failed" : "Upload of data to the Mobile App server failed";
            err = (err ?? "").Trim();
            superMsg = err.Length == 0 ? what + "." : what + " due to - '" + err + "'.";
        }
    }
}
