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
        /// Deletes the company's data kept on the cloud sync server (the company's cloud sync id lstid, on the sync
        /// service serviceUrl) so that the next bulk upload sends it again (SC_CS_DELETE_DATA_FOR_BULK_UPLOAD).
        /// False with the server's reason in errMsg when it refuses or can not be reached.
        /// </summary>
        public bool DeleteCloudSyncDataForBulkUpload(long lstid, string serviceUrl, ref string errMsg)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_DELETE_DATA_FOR_BULK_UPLOAD, UID = lstid, ServiceURL = serviceUrl ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<ValidateBDEPIDResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    errMsg = "Cloud Sync login service did not answer.";
                    return false;
                }
                if (!r.Valid)
                {
                    errMsg = string.IsNullOrWhiteSpace(r.Message) ? "The cloud data could not be deleted." : r.Message;
                    return false;
                }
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
