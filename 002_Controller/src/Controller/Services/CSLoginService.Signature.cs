using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    // The mobile app configuration's calls to the cloud-sync login service: whether the company already has a
    // cloud-sync user, and the super user's signature image kept there.
    public partial class CSLoginService
    {
        /// <summary>What the service answers to the requests below.</summary>
        public class CSAnswer
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public long UID { get; set; }
            public string ServiceURL { get; set; }
            public string BDEPID { get; set; }
            public string Link { get; set; }
        }

        private CSAnswer askCS(object body, string serviceUrl = null)
        {
            string url = string.IsNullOrWhiteSpace(serviceUrl) ? ApiConfig.getUrl(ApiServiceType.CSLogin) : serviceUrl;
            var response = Task.Run(() => ValidateClient.PostAsync<CSAnswer>(url, ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
            return response != null && response.statusCode == HttpStatusCode.OK ? response.body : null;
        }

        /// <summary>
        /// Whether the company's BDEP ID (CompSettings.BdepID) already has a cloud-sync user (SC_CS_CHECK_UID_EXISTS):
        /// its user id, the address of the service keeping its data and the BDEP ID. False when there is none or the
        /// service can not be reached.
        /// </summary>
        public bool CheckIfUIDExistsForCloudSync(out long uid, out string serviceUrl, out string bdepId)
        {
            uid = 0; serviceUrl = ""; bdepId = CompSettings.BdepID ?? "";
            if (string.IsNullOrWhiteSpace(bdepId)) return false;
            try
            {
                var r = askCS(new { SC = BDEPConstants.SC_CS_CHECK_UID_EXISTS, BDEPID = bdepId.Trim() });
                if (r == null || !r.Success || r.UID == 0) return false;
                uid = r.UID;
                serviceUrl = r.ServiceURL ?? "";
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the signature image at signatureLink into the temporary folder; the local file, or "" when
        /// there is no link or it can not be fetched.
        /// </summary>
        public string DownloadUserSignature(string signatureLink, string serviceUrl, string localFolder, long uid, string userName)
        {
            if (string.IsNullOrWhiteSpace(signatureLink)) return "";
            try
            {
                string folder = string.IsNullOrWhiteSpace(localFolder) ? Path.GetTempPath() : localFolder;
                string name = Path.GetFileName(new Uri(signatureLink).LocalPath);
                string file = Path.Combine(folder, "sign_" + uid + "_" + (string.IsNullOrEmpty(name) ? "signature" : name));
                using (var web = new WebClient())
                    web.DownloadFile(signatureLink, file);
                return file;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Uploads the signature image (its content under fileName; localPath: the file) for the user of the
        /// cloud-sync user uid (SC_CS_UPLOAD_SIGNATURE); localPath then holds the link the service keeps it under.
        /// </summary>
        public bool UploadSignature(string fileName, string serviceUrl, ref string localPath, long uid, string userName, ref string errMsg)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(localPath) || !File.Exists(localPath))
                {
                    errMsg = "Signature file not found.";
                    return false;
                }
                var r = askCS(new
                {
                    SC = BDEPConstants.SC_CS_UPLOAD_SIGNATURE, UID = uid, UserName = userName ?? "",
                    FileName = fileName ?? Path.GetFileName(localPath), Content = Convert.ToBase64String(File.ReadAllBytes(localPath))
                }, serviceUrl);
                if (r == null || !r.Success)
                {
                    errMsg = string.IsNullOrWhiteSpace(r?.Message) ? "The signature could not be uploaded." : r.Message;
                    return false;
                }
                localPath = r.Link ?? "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Cloud Sync service could not be reached: " + ex.Message;
                return false;
            }
        }

        /// <summary>Removes the user's signature on the service (SC_CS_REMOVE_SIGNATURE); signatureLink is what the service then keeps ("").</summary>
        public bool RemoveSignature(long uid, string serviceUrl, string userName, out string signatureLink, out string errMsg)
        {
            signatureLink = ""; errMsg = "";
            try
            {
                var r = askCS(new { SC = BDEPConstants.SC_CS_REMOVE_SIGNATURE, UID = uid, UserName = userName ?? "" }, serviceUrl);
                if (r == null || !r.Success)
                {
                    errMsg = string.IsNullOrWhiteSpace(r?.Message) ? "The signature could not be removed." : r.Message;
                    return false;
                }
                signatureLink = r.Link ?? "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Cloud Sync service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
