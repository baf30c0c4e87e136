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
        /// What the cloud-sync login service answers to the handshake (SC_CS_HANDSHAKE) for the company's BDEP ID:
        /// whether the ID may use cloud sync, the refusal reasons the screens tell apart, and the storage bucket and
        /// credentials the bulk upload sends the company's data to.
        /// </summary>
        public class HandshakeResponse
        {
            public bool Valid { get; set; }
            public string Message { get; set; }
            public bool PwdExpired { get; set; }
            public bool BDEPIDNotFound { get; set; }
            public bool AuthFailed { get; set; }
            public string ErrCode { get; set; }
            public string BucketName { get; set; }
            public string AccessKey { get; set; }
            public string SecretKey { get; set; }
            public string Region { get; set; }
        }

        /// <summary>Handshake without the storage credentials (see the full form).</summary>
        public bool HandshakeForCloudSync(out string msgToUser, out bool pwdExpired, out bool bdepIdNotFound, out bool authFailed,
            out string errCode) =>
            HandshakeForCloudSync(out msgToUser, out pwdExpired, out bdepIdNotFound, out authFailed, out errCode,
                out _, out _, out _, out _);

        /// <summary>
        /// Hands the company's BDEP ID and password (CompSettings.BdepID / BdepPwd) and the financial year to the
        /// cloud-sync login service. True when the service accepts them; the storage bucket, keys and region come
        /// back for the upload. On refusal the service's reason is in msgToUser and the flags say why; when the
        /// service cannot be reached the reason is in errCode.
        /// </summary>
        public bool HandshakeForCloudSync(out string msgToUser, out bool pwdExpired, out bool bdepIdNotFound, out bool authFailed,
            out string errCode, out string bucketName, out string accessKey, out string secretKey, out string region, string fy = "")
        {
            msgToUser = ""; pwdExpired = false; bdepIdNotFound = false; authFailed = false; errCode = "";
            bucketName = ""; accessKey = ""; secretKey = ""; region = "";
            if (string.IsNullOrWhiteSpace(CompSettings.BdepID))
            {
                bdepIdNotFound = true;
                msgToUser = "BDEP ID is not configured for the company.";
                return false;
            }
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_HANDSHAKE, BDEPID = CompSettings.BdepID.Trim(), Pwd = CompSettings.BdepPwd ?? "", FY = fy ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<HandshakeResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    errCode = "Cloud Sync login service did not answer.";
                    return false;
                }
                msgToUser = r.Message ?? "";
                pwdExpired = r.PwdExpired;
                bdepIdNotFound = r.BDEPIDNotFound;
                authFailed = r.AuthFailed;
                errCode = r.ErrCode ?? "";
                bucketName = r.BucketName ?? "";
                accessKey = r.AccessKey ?? "";
                secretKey = r.SecretKey ?? "";
                region = r.Region ?? "";
                return r.Valid;
            }
            catch (Exception ex)
            {
                errCode = "Cloud Sync login service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
