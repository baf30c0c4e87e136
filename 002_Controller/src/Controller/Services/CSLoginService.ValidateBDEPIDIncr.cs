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
            var r = requestBDEPIDCheck<ValidateBDEPIDIncrResponse>(msgToUser, out string err);
            if (r == null)
            {
                errMsg = err;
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
    }
}
