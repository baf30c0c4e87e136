using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>
        /// The cloud-sync login service's record of a cloud-sync user's bulk upload (SC_CS_CHECK_BULK_UPLOAD_STATUS):
        /// its status, the computer that did it, the cloud-sync user and BDEP ID, the cloud provider, whether the
        /// data was migrated, and the times of the last bulk and last incremental upload.
        /// </summary>
        public class BulkUploadStatusResponse
        {
            public bool Found { get; set; }
            public string Message { get; set; }
            public int Status { get; set; }
            public string ComputerName { get; set; }
            public string CSUser { get; set; }
            public string BDEPID { get; set; }
            public int CSProvider { get; set; }
            public bool MigrationDone { get; set; }
            public DateTime LastBulkUploadTime { get; set; }
            public DateTime LastIncrUploadTime { get; set; }
        }

        /// <summary>
        /// Asks the cloud-sync login service for the bulk-upload record of uid. True when the server keeps one
        /// (the values filled in from it); false when it keeps none or cannot be reached, with the reason in errMsg.
        /// </summary>
        public bool CheckBulkUploadStatusFromCSLoginServer(long uid, ref int status, ref string computerName, ref string csUser,
            ref string bdepId, ref int extProvider, ref bool migDone, ref string errMsg, ref DateTime lastBulkUploadTime,
            ref DateTime lastIncrUploadTime)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_CHECK_BULK_UPLOAD_STATUS, UID = uid };
                var response = Task.Run(() => ValidateClient.PostAsync<BulkUploadStatusResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    errMsg = "Cloud Sync login service did not answer.";
                    return false;
                }
                if (!r.Found)
                {
                    errMsg = r.Message ?? "";
                    return false;
                }
                status = r.Status;
                computerName = r.ComputerName ?? "";
                csUser = r.CSUser ?? "";
                bdepId = r.BDEPID ?? "";
                extProvider = r.CSProvider;
                migDone = r.MigrationDone;
                errMsg = r.Message ?? "";
                lastBulkUploadTime = r.LastBulkUploadTime;
                lastIncrUploadTime = r.LastIncrUploadTime;
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Cloud Sync login service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
