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
        /// Deletes the mobile-app (cloud sync) data kept on the server under a BDEP ID (SC_CS_DELETE_DATA_BY_BDEPID):
        /// success, and the server's reason when it refuses or can not be reached.
        /// </summary>
        public async Task<(bool success, string message)> DeleteCloudSyncDataByBDEPIDAsync(string bdepId, string password)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_DELETE_DATA_BY_BDEPID, BDEPID = (bdepId ?? "").Trim(), Pwd = password ?? "" };
                var response = await ValidateClient.PostAsync<ValidateBDEPIDResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body).ConfigureAwait(false);
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                    return (false, "Cloud Sync login service did not answer.");
                return r.Valid ? (true, "") : (false, string.IsNullOrWhiteSpace(r.Message) ? "The data could not be deleted." : r.Message);
            }
            catch (Exception ex)
            {
                return (false, "Cloud Sync login service could not be reached: " + ex.Message);
            }
        }
    }
}
