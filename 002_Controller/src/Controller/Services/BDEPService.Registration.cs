using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using CrossCutting.Configuration;

namespace Controller.Services
{
    // The BDEP ID screen's calls to the BDEP web service (its address from ApiConfig, ApiServiceType.BDEP;
    // each request names its service code, as CheckBDEPLogin does) and the company's stored BDEP settings.
    public partial class BDEPService
    {
        /// <summary>What the BDEP service answers to the requests below: success, its message, and a text / number value.</summary>
        public class BDEPAnswer
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string Value { get; set; }
            public long Number { get; set; }
        }

        private bool ask(object body, out BDEPAnswer answer, out string errMsg)
        {
            answer = null;
            errMsg = "";
            try
            {
                var response = Task.Run(() => _client.PostAsync<BDEPAnswer>(ApiConfig.getUrl(ApiServiceType.BDEP), ApiServiceType.BDEP, body))
                    .GetAwaiter().GetResult();
                if (response == null || response.statusCode != HttpStatusCode.OK || response.body == null)
                {
                    errMsg = "BDEP service did not answer.";
                    return false;
                }
                answer = response.body;
                if (!answer.Success) errMsg = string.IsNullOrWhiteSpace(answer.Message) ? "BDEP service refused the request." : answer.Message;
                return answer.Success;
            }
            catch (Exception ex)
            {
                errMsg = "BDEP service could not be reached: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True when the BDEP ID is free (not registered yet, SC_BDEP_VALIDATE_BDEP_ID); false with the reason when
        /// it is already taken or the service can not be asked.
        /// </summary>
        public bool CheckBDEPID(string bdepId, out string errMsg)
        {
            if (!ask(new { SC = BDEPConstants.SC_BDEP_VALIDATE_BDEP_ID, BDEPID = (bdepId ?? "").Trim() }, out BDEPAnswer answer, out errMsg))
                return false;
            bool exists = answer.Number != 0;
            if (exists) errMsg = "BDEP ID - '" + (bdepId ?? "").Trim() + "' already exists.";
            return !exists;
        }

        /// <summary>CheckBDEPLogin off the calling thread: success, the service's record of the ID, and the reason on failure.</summary>
        public Task<(bool success, BDEPConfigDTO data, string errMsg)> CheckBDEPLoginAsync(string bdepId, string password)
            => Task.Run(() =>
            {
                bool ok = CheckBDEPLogin(bdepId, password, out string msg, out BDEPConfigDTO data);
                return (ok, data, msg);
            });

        /// <summary>The company the ID is used by ("name ÿ GUID ÿ code", SC_BDEP_GET_COMP_DET_USED); "" when none.</summary>
        public bool GetBDEPIDComDetStr(string bdepId, ref string compDetStr, ref string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_BDEP_GET_COMP_DET_USED, BDEPID = (bdepId ?? "").Trim() }, out BDEPAnswer answer, out string err);
            errMsg = err;
            compDetStr = ok ? answer.Value ?? "" : compDetStr;
            return ok;
        }

        /// <summary>Records the company ("name ÿ GUID ÿ code") as the one using the ID (SC_BDEP_UPDATE_COMP_USED_IN_CUSTREG).</summary>
        public bool UpdateBDEPIDComDetStr(string bdepId, string compDetStr, out string errMsg)
            => ask(new { SC = BDEPConstants.SC_BDEP_UPDATE_COMP_USED_IN_CUSTREG, BDEPID = (bdepId ?? "").Trim(), CompDet = compDetStr ?? "" }, out _, out errMsg);

        /// <summary>The counter of the ID's logo image (SC_BDEP_GET_BDEP_DETAILS); 0 when it has none or the service can not be asked.</summary>
        public bool GetBDEPIDImageCtr(string bdepId, out long imageCtr, out string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_BDEP_GET_BDEP_DETAILS, BDEPID = (bdepId ?? "").Trim(), Field = "ImageCtr" }, out BDEPAnswer answer, out errMsg);
            imageCtr = ok ? answer.Number : 0;
            return ok;
        }

        /// <summary>The link of the ID's logo image (SC_BDEP_GET_BDEP_DETAILS); left as it was when the service can not be asked.</summary>
        public bool GetBDEPIDImageLink(string bdepId, ref string imageLink, ref string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_BDEP_GET_BDEP_DETAILS, BDEPID = (bdepId ?? "").Trim(), Field = "ImageLink" }, out BDEPAnswer answer, out string err);
            errMsg = err;
            if (ok) imageLink = answer.Value ?? "";
            return ok;
        }

        /// <summary>The e-mail address the ID is registered with (SC_BDEP_GET_EMAILID).</summary>
        public bool GetBDEPEmailID(string bdepId, out string emailId, out string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_BDEP_GET_EMAILID, BDEPID = (bdepId ?? "").Trim() }, out BDEPAnswer answer, out errMsg);
            emailId = ok ? answer.Value ?? "" : "";
            return ok;
        }

        /// <summary>Has the service mail the ID's password to its registered address (SC_BDEP_EMAIL_FORGOT_PASSWORD).</summary>
        public bool SendBDEPRegistrationPwdMail(string bdepId, out string errMsg)
            => ask(new { SC = BDEPConstants.SC_BDEP_EMAIL_FORGOT_PASSWORD, BDEPID = (bdepId ?? "").Trim() }, out _, out errMsg);

        /// <summary>
        /// What deleting the ID would remove (the service's summary text, SC_BDEP_DELETE_BDEP_ID asked for its
        /// summary only); false with the reason when the ID and password are refused.
        /// </summary>
        public bool GetBDEPIDDeleteSummary(string bdepId, string password, out string deleteSummary, out string errMsg)
        {
            bool ok = ask(new { SC = BDEPConstants.SC_BDEP_DELETE_BDEP_ID, BDEPID = (bdepId ?? "").Trim(), Pwd = password ?? "", SummaryOnly = true },
                out BDEPAnswer answer, out errMsg);
            deleteSummary = ok ? answer.Value ?? "" : "";
            return ok;
        }

        /// <summary>Deletes the ID and its data on the service (SC_BDEP_DELETE_BDEP_ID).</summary>
        public bool DeleteBDEPID(string bdepId, string password, out string errMsg)
            => ask(new { SC = BDEPConstants.SC_BDEP_DELETE_BDEP_ID, BDEPID = (bdepId ?? "").Trim(), Pwd = password ?? "", SummaryOnly = false }, out _, out errMsg);

        /// <summary>
        /// Downloads the ID's logo (imageLink: its address) into the temporary folder; localPath is the file.
        /// False when there is no link or it can not be fetched.
        /// </summary>
        public bool DownloadBDEPImage(string imageLink, out string localPath)
        {
            localPath = "";
            if (string.IsNullOrWhiteSpace(imageLink)) return false;
            try
            {
                string name = Path.GetFileName(new Uri(imageLink).LocalPath);
                localPath = Path.Combine(Path.GetTempPath(), "bdep_" + (string.IsNullOrEmpty(name) ? "logo" : name));
                using (var web = new WebClient())
                    web.DownloadFile(imageLink, localPath);
                return File.Exists(localPath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Keeps the BDEP ID's details as the company's settings and saves them.</summary>
        public bool SaveBDEPConfig(BDEPConfigDTO config)
        {
            if (config == null) return false;
            CompSettings.BdepID = config.BDEPID ?? "";
            CompSettings.BdepPwd = config.Pwd ?? "";
            CompSettings.BdepName = config.Name ?? "";
            CompSettings.BdepWhatsApp = config.WhatsAppNo ?? "";
            CompSettings.BdepMobile = config.Mobile ?? "";
            CompSettings.BdepEmailID = config.EMail ?? "";
            CompSettings.BdepImageCtr = config.ImageCtr == null ? 0 : Convert.ToInt32(config.ImageCtr);
            CompSettings.BdepImageLink = config.ImageLink ?? "";
            string result = "";
            return new CompanyService().saveCompSettings(ref result);
        }

        /// <summary>Removes the company's BDEP ID settings and saves them.</summary>
        public bool ClearBDEPConfig() => SaveBDEPConfig(new BDEPConfigDTO { ImageCtr = 0 });
    }
}
