using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class SmsService
    {
        /// <summary>
        /// Checks the mobile numbers typed for an SMS (separated by ';' or ','): each must be 10 to 15 digits, a
        /// leading '+' allowed. False with the first bad number named in errMsg.
        /// </summary>
        public bool validMobileNosForSMS(string mobileNos, ref string errMsg)
        {
            var numbers = (mobileNos ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            if (numbers.Count == 0)
            {
                errMsg = "Please enter a mobile number.";
                return false;
            }
            foreach (string n in numbers)
            {
                string digits = n.StartsWith("+") ? n.Substring(1) : n;
                if (digits.Length < 10 || digits.Length > 15 || !digits.All(char.IsDigit))
                {
                    errMsg = "Invalid Mobile No. '" + n + "'.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>The message without the line feeds (CR / LF) it ends with.</summary>
        public string removeLineFeedFromStringLast(string text) => (text ?? "").TrimEnd('\r', '\n');

        /// <summary>
        /// Sends an SMS through a JSON API: posts body (the API's JSON with the number and message filled in) to
        /// url, with basic authentication when a user id is given. The gateway's reply is kept in a file whose path
        /// goes to outPath. False with the reason in errMsg on a refusal; terminate is set when the gateway refuses
        /// the sign-in, as every further message would be refused too.
        /// </summary>
        public bool sendSMSThroughInternetAsJson(string url, string body, string uid, string pwd, ref string outPath, ref string errMsg, ref bool terminate)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(body ?? "", Encoding.UTF8, "application/json") })
                {
                    if (!string.IsNullOrEmpty(uid))
                        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(uid + ":" + (pwd ?? ""))));
                    var response = Task.Run(() => client.SendAsync(request)).GetAwaiter().GetResult();
                    string reply = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                    outPath = keepReply(reply);
                    if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                        terminate = true;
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

        /// <summary>Writes a gateway reply to SMSResponse.txt in the temporary folder and returns the file's path.</summary>
        internal static string keepReply(string reply)
        {
            string path = Path.Combine(Path.GetTempPath(), "SMSResponse.txt");
            try { File.WriteAllText(path, reply ?? ""); } catch (IOException) { return ""; }
            return path;
        }
    }
}
