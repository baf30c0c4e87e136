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
        /// The cloud-sync login service's answer to SC_CS_VALIDATE_BDEP_ID when a financial year is asked for too:
        /// the cloud-sync user id and service address, the server's date, the cloud provider and the storage
        /// (bucket, access keys, region) that holds the data of that year.
        /// </summary>
        public class ValidateBDEPServiceResponse
        {
            public bool Valid { get; set; }
            public string Message { get; set; }
            public long UID { get; set; }
            public string ServiceURL { get; set; }
            public DateTime ServerDate { get; set; }
            public int CSProvider { get; set; }
            public string BucketName { get; set; }
            public string AccessKey { get; set; }
            public string SecretKey { get; set; }
            public string Region { get; set; }
        }

        /// <summary>Checks the company's BDEP ID with the cloud-sync login service; see the full form below.</summary>
        public bool ValidateBDEPService(ref long uid, ref string serviceUrl, ref DateTime serverDate, ref int extProvider)
        {
            string bucketName = "", accessKey = "", secretKey = "", region = "";
            return ValidateBDEPService(ref uid, ref serviceUrl, ref serverDate, ref extProvider, "", ref bucketName, ref accessKey, ref secretKey, ref region);
        }

        /// <summary>
        /// Checks the company's BDEP ID and password (CompSettings.BdepID / BdepPwd) with the cloud-sync login service
        /// for the financial year finYear (blank: the company's data as a whole) and fills in the cloud-sync user id,
        /// the service address, the server's date, the cloud provider and the year's storage details. False (the
        /// values left as they were) when the company has no BDEP ID, the service refuses it or cannot be reached.
        /// </summary>
        public bool ValidateBDEPService(ref long uid, ref string serviceUrl, ref DateTime serverDate, ref int extProvider, string finYear,
            ref string bucketName, ref string awsAccessKey, ref string awsSecretKey, ref string region)
        {
            if (string.IsNullOrWhiteSpace(CompSettings.BdepID)) return false;
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_VALIDATE_BDEP_ID, BDEPID = CompSettings.BdepID.Trim(), Pwd = CompSettings.BdepPwd ?? "", FY = finYear ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<ValidateBDEPServiceResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null || !r.Valid) return false;
                uid = r.UID;
                serviceUrl = r.ServiceURL ?? "";
                serverDate = r.ServerDate;
                extProvider = r.CSProvider;
                bucketName = r.BucketName ?? "";
                awsAccessKey = r.AccessKey ?? "";
                awsSecretKey = r.SecretKey ?? "";
                region = r.Region ?? "";
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
