using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>
        /// What the cloud-sync login service answers for a company's BDEP ID (service code SC_CS_VALIDATE_BDEP_ID):
        /// the cloud-sync user id and the address of the service keeping the company's data, whether the ID is
        /// already tied to another company (and which), the cloud provider, and the last export's time and result.
        /// </summary>
        public class ValidateBDEPIDResponse
        {
            public bool Valid { get; set; }
            public string Message { get; set; }
            public long UID { get; set; }
            public string ServiceURL { get; set; }
            public bool LinkedToOtherCompany { get; set; }
            public string LinkedCompanyName { get; set; }
            public int CSProvider { get; set; }
            public DateTime LastExportTime { get; set; }
            public int LastExportResult { get; set; }
        }

        private ApiClient validateClient;
        private ApiClient ValidateClient => validateClient ?? (validateClient = new ApiClient());

        /// <summary>
        /// Checks the company's BDEP ID and password (CompSettings.BdepID / BdepPwd) with the cloud-sync login
        /// service (its address from ApiConfig, ApiServiceType.CSLogin) and gives back its answer. False with the
        /// reason in errMsg when the company has no BDEP ID, the service refuses the ID or cannot be reached;
        /// msgToUser, when given, leads the reason.
        /// </summary>
        public bool ValidateBDEPIDForCloudSync(out long uid, out string serviceUrl, out string errMsg, out bool linkedToOtherComp,
            out string linkedCompName, out int csProvider, out DateTime lastExportTime, out int lastExportResult, string msgToUser = "")
        {
            uid = 0; serviceUrl = ""; errMsg = ""; linkedToOtherComp = false; linkedCompName = ""; csProvider = 0;
            lastExportTime = DateTime.MinValue; lastExportResult = 0;
            var r = requestBDEPIDCheck<ValidateBDEPIDResponse>(msgToUser, out errMsg);
            if (r == null) return false;
            uid = r.UID;
            serviceUrl = r.ServiceURL ?? "";
            linkedToOtherComp = r.LinkedToOtherCompany;
            linkedCompName = r.LinkedCompanyName ?? "";
            csProvider = r.CSProvider;
            lastExportTime = r.LastExportTime;
            lastExportResult = r.LastExportResult;
            return true;
        }

        /// <summary>
        /// Asks the cloud-sync login service (ApiConfig, ApiServiceType.CSLogin) to check the company's BDEP ID and
        /// password (CompSettings.BdepID / BdepPwd); the answer when it accepts them, else null with the reason in
        /// errMsg (led by msgToUser when given): no BDEP ID, the service refused it, or it could not be reached.
        /// </summary>
        private T requestBDEPIDCheck<T>(string msgToUser, out string errMsg) where T : ValidateBDEPIDResponse
        {
            errMsg = "";
            string lead = string.IsNullOrWhiteSpace(msgToUser) ? "" : msgToUser.Trim() + " ";
            if (string.IsNullOrWhiteSpace(CompSettings.BdepID))
            {
                errMsg = lead + "BDEP ID is not configured for the company.";
                return null;
            }
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_VALIDATE_BDEP_ID, BDEPID = CompSettings.BdepID.Trim(), Pwd = CompSettings.BdepPwd ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<T>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null || !r.Valid)
                {
                    errMsg = lead + (string.IsNullOrWhiteSpace(r?.Message) ? "Invalid BDEP ID for Cloud Sync." : r.Message);
                    return null;
                }
                return r;
            }
            catch (Exception ex)
            {
                errMsg = lead + "Cloud Sync login service could not be reached: " + ex.Message;
                return null;
            }
        }
    }
}
