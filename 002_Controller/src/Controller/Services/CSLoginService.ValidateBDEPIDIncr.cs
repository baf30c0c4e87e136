using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>The BDEP ID answer with the times and provider the incremental upload screen shows.</summary>
        public class ValidateBDEPIDIncrResponse : ValidateBDEPIDResponse
        {
            public DateTime LastIncrUploadTime { get; set; }
            public int ExtProvider { get; set; }
        }

        /// <summary>
        /// The BDEP ID check (SC_CS_VALIDATE_BDEP_ID) as the incremental upload reads it: uid, the data-service
        /// address, whether the ID is tied to another company (and which), the cloud provider, the last bulk export
        /// time, the last incremental upload time and the external provider. False with the reason in errMsg
        /// (led by msgToUser when given); the values are then left as they were.
        /// </summary>
        public bool ValidateBDEPIDForCloudSync(ref long uid, ref string serviceUrl, ref string errMsg, ref bool linkedToOtherComp,
            ref string linkedCompName, ref int csProvider, ref DateTime lastExportTime, ref DateTime lastIncrUploadTime,
            ref int extProvider, string msgToUser)
        {
            string lead = string.IsNullOrWhiteSpace(msgToUser) ? "" : msgToUser.Trim() + " ";
            if (string.IsNullOrWhiteSpace(CompSettings.BdepID))
            {
                errMsg = lead + "BDEP ID is not configured for the company.";
                return false;
            }
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_VALIDATE_BDEP_ID, BDEPID = CompSettings.BdepID.Trim(), Pwd = CompSettings.BdepPwd ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<ValidateBDEPIDIncrResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null || !r.Valid)
                {
                    errMsg = lead + (string.IsNullOrWhiteSpace(r?.Message) ? "Invalid BDEP ID for Cloud Sync." : r.Message);
                    return false;
                }
                uid = r.UID;
                serviceUrl = r.ServiceURL ?? "";
                linkedToOtherComp = r.LinkedToOtherCompany;
                linkedCompName = r.LinkedCompanyName ?? "";
                csProvider = r.CSProvider;
                lastExportTime = r.LastExportTime;
                lastIncrUploadTime = r.LastIncrUploadTime;
                extProvider = r.ExtProvider;
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = lead + "Cloud Sync login service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
