using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        private static string lastWhatsAppUrl;

        /// <summary>The print id of a voucher type's document print (vchType2PRID without the accounting print).</summary>
        public static int vchType2PRID(int vchType) => vchType2PRID(vchType, false);

        /// <summary>An SMS API that sends through the WhatsApp desktop application (a whatsapp:// address).</summary>
        public static bool checkIfWhatsAppAPI(string smsApi)
            => (smsApi ?? "").Trim().StartsWith("whatsapp", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Sends the SMS of the API's address (its number, message and parameters already filled in): a WhatsApp
        /// address is handed to the WhatsApp desktop application (the same message twice in a row only once when
        /// avoidDuplicateWhatsAppMsgs is set), any other is called over HTTP (GET) and the gateway's reply kept in a
        /// file whose path goes to outPath. False with the reason in errMsg.
        /// </summary>
        public static bool sendSMSThroughInternet(SmsApiDTO smsInfo, ref string outPath, ref string errMsg)
        {
            string url = (smsInfo?.smsApi ?? "").Trim();
            if (url.Length == 0)
            {
                errMsg = "SMS API is not configured.";
                return false;
            }
            if (checkIfWhatsAppAPI(url))
            {
                if (smsInfo.avoidDuplicateWhatsAppMsgs && url == lastWhatsAppUrl) return true;
                try
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    lastWhatsAppUrl = url;
                    return true;
                }
                catch (Exception ex)
                {
                    errMsg = "WhatsApp could not be opened: " + ex.Message;
                    return false;
                }
            }
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                {
                    var response = Task.Run(() => client.GetAsync(url)).GetAwaiter().GetResult();
                    string reply = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                    outPath = SmsService.keepReply(reply);
                    if (!response.IsSuccessStatusCode)
                    {
                        errMsg = "SMS gateway refused the message (" + (int)response.StatusCode + "): " + reply;
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                errMsg = "SMS gateway could not be reached: " + (ex.InnerException?.Message ?? ex.Message);
                return false;
            }
        }

        /// <summary>The API's address with its message placeholder replaced by the message, encoded for the address.</summary>
        public static string fillSmsMessage(string smsApi, string messageParameter, string message)
            => string.IsNullOrEmpty(messageParameter) ? smsApi : (smsApi ?? "").Replace(messageParameter, Uri.EscapeDataString(message ?? ""));

        /// <summary>
        /// Sends the message with a file attached: the API's address, with its number and message placeholders
        /// filled in, is posted the file (when it exists) and the number and message as form fields. The reply and
        /// errors as sendSMSThroughInternet; terminate is set when the gateway refuses the sign-in.
        /// </summary>
        public static bool sendSMSThroughInternetWithFile(SmsApiDTO smsInfo, string message, string filePath, ref string outPath,
            ref string errMsg, ref bool terminate)
        {
            string url = (smsInfo?.smsApi ?? "").Trim();
            if (url.Length == 0)
            {
                errMsg = "SMS API is not configured.";
                return false;
            }
            string mobile = smsInfo.mobileParameterValue ?? "";
            if (!string.IsNullOrEmpty(smsInfo.mobileParameter)) url = url.Replace(smsInfo.mobileParameter, mobile);
            url = fillSmsMessage(url, smsInfo.messageParameter, message);
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) })
                using (var form = new MultipartFormDataContent())
                {
                    form.Add(new StringContent(mobile, Encoding.UTF8), string.IsNullOrEmpty(smsInfo.mobileParameter) ? "mobile" : smsInfo.mobileParameter);
                    form.Add(new StringContent(message ?? "", Encoding.UTF8), string.IsNullOrEmpty(smsInfo.messageParameter) ? "message" : smsInfo.messageParameter);
                    if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                        form.Add(new ByteArrayContent(File.ReadAllBytes(filePath)), "file", Path.GetFileName(filePath));
                    var response = Task.Run(() => client.PostAsync(url, form)).GetAwaiter().GetResult();
                    string reply = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                    outPath = SmsService.keepReply(reply);
                    if ((int)response.StatusCode == 401 || (int)response.StatusCode == 403) terminate = true;
                    if (!response.IsSuccessStatusCode)
                    {
                        errMsg = "SMS gateway refused the message (" + (int)response.StatusCode + "): " + reply;
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                errMsg = "SMS gateway could not be reached: " + (ex.InnerException?.Message ?? ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stand-in: uploading a document to the file store that gives SMS recipients a download link. That store
        /// (and its sign-in) is not reachable from this build, so nothing is uploaded and no link is made up: the
        /// upload fails with its reason.
        /// </summary>
        public static bool uploadSMSFileThroughAWS(string fileName, string filePath, ref string fileUrl, ref string errMsg)
        {
            fileUrl = "";
            errMsg = "Uploading '" + fileName + "' is not available in this build (no file store for SMS attachments).";
            return false;
        }

        /// <summary>
        /// The notification sent to a party for a voucher: the voucher's name, number and date (read by its
        /// code), the amount when there is one, and the company's short name as the sender.
        /// </summary>
        public static string generateNotificationMsgVchtypeWise(string partyName, double amount, int vchType, int prid, long vchCode, SmsNotificationDTO dto)
        {
            string vchName = prid2Name(prid);
            if (BlankStr(vchName)) vchName = vchType2FullName(vchType);
            string vchNo = "", date = "";
            if (vchCode > 0 && ServiceRegistry.IsRegistered<IVchListingRepository>())
            {
                var tran1 = ServiceRegistry.Resolve<IVchListingRepository>().getTran1ByVchCode((int)vchCode);
                vchNo = tran1?.VchNo?.Trim() ?? "";
                date = tran1?.Date?.ToString("dd-MM-yyyy") ?? "";
            }
            var sb = new StringBuilder();
            sb.Append("Dear ").Append(BlankStr(partyName) ? "Customer" : partyName.Trim()).Append(", ");
            sb.Append("your ").Append(vchName);
            if (vchNo.Length > 0) sb.Append(" No. ").Append(vchNo);
            if (date.Length > 0) sb.Append(" dated ").Append(date);
            if (IfNotZero(amount)) sb.Append(" of ").Append((CompSettings.CurSymbol ?? "").Trim()).Append(' ').Append(amount.ToString("0.00"));
            sb.Append(" has been generated.");
            string sender = BlankStr(CompSettings.CompanyShortName) ? CompSettings.CompanyName : CompSettings.CompanyShortName;
            if (!BlankStr(sender)) sb.Append(" - ").Append(sender.Trim());
            return sb.ToString();
        }
    }
}
