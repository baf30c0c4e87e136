using System;
using Newtonsoft.Json.Linq;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// The error the GST portal put in a return's JSON answer: the message (with its code) of its
        /// "error" object, found at the top or under the first section that holds one; "" when the
        /// text is no JSON or holds no error.
        /// </summary>
        public static string getErrStrFromGSTR1JSON(string jsonStr, int reportType)
        {
            if (string.IsNullOrWhiteSpace(jsonStr)) return string.Empty;
            JToken root;
            try { root = JToken.Parse(jsonStr); }
            catch (Newtonsoft.Json.JsonException) { return string.Empty; }
            JToken error = root.SelectToken("error") ?? root.SelectToken("$..error");
            if (error == null) return string.Empty;
            if (error.Type == JTokenType.String) return error.ToString().Trim();
            string message = error["message"]?.ToString()?.Trim() ?? string.Empty;
            string code = error["error_cd"]?.ToString()?.Trim() ?? string.Empty;
            if (message.Length == 0) return code;
            return code.Length == 0 ? message : message + " (" + code + ")";
        }

        /// <summary>
        /// True when the portal's error asks for a new sign-in: the OTP is wrong or expired, or the
        /// session / auth token is no longer valid.
        /// </summary>
        public static bool ifErrorReceived4OTPFromGSTCafe(string errStr)
        {
            if (string.IsNullOrWhiteSpace(errStr)) return false;
            string e = errStr.ToUpperInvariant();
            return e.Contains("OTP") || e.Contains("SESSION") || e.Contains("AUTH TOKEN") || e.Contains("AUTH_TOKEN") || e.Contains("TOKEN EXPIRED");
        }
    }
}
