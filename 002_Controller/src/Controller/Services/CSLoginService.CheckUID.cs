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
        /// What the cloud-sync login service answers for a cloud-sync user id (SC_CS_CHECK_UID_EXISTS): whether it
        /// is known, the id and data-service address to use from now on, whether the company is active under it
        /// (the id is then to be stored in the company), and the cloud and external providers.
        /// </summary>
        public class CheckUIDResponse
        {
            public bool Found { get; set; }
            public string Message { get; set; }
            public long UID { get; set; }
            public string ServiceURL { get; set; }
            public bool Active { get; set; }
            public int CSProvider { get; set; }
            public int ExtProvider { get; set; }
        }

        /// <summary>
        /// Checks uid (with its data-service address and the company's BDEP ID) with the cloud-sync login service.
        /// True when the service knows it; uid and serviceUrl are then replaced by the values the service gives
        /// (when it gives any), compActive says whether the company is active under it, csProvider / extProvider are
        /// the providers. False with the reason in errMsg when the service does not know it or cannot be reached.
        /// </summary>
        public bool CheckUID(ref long uid, ref string serviceUrl, ref string errMsg, ref bool compActive, ref int csProvider,
            ref int extProvider)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_CHECK_UID_EXISTS, UID = uid, ServiceURL = serviceUrl ?? "", BDEPID = (CompSettings.BdepID ?? "").Trim() };
                var response = Task.Run(() => ValidateClient.PostAsync<CheckUIDResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    errMsg = "Cloud Sync login service did not answer.";
                    return false;
                }
                errMsg = r.Message ?? "";
                if (!r.Found) return false;
                if (r.UID != 0) uid = r.UID;
                if (!string.IsNullOrWhiteSpace(r.ServiceURL)) serviceUrl = r.ServiceURL;
                compActive = r.Active;
                csProvider = r.CSProvider;
                extProvider = r.ExtProvider;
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
