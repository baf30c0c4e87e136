using Newtonsoft.Json.Linq;

namespace Heimdall.Licensing
{
    /// <summary>
    /// One answer of the licence server: Success and ErrorMessage from the server's envelope, Data
    /// its "data" object; IsNetworkError when no answer came back at all.
    /// </summary>
    public class ApiResponse
    {
        public bool Success { get; set; }
        public bool IsNetworkError { get; set; }
        public string ErrorMessage { get; set; }
        public JObject Data { get; set; }

        /// <summary>
        /// The text of Data[key], or null when Data, the key or its value is missing.
        /// </summary>
        public string GetString(string key)
        {
            JToken token = Data?[key];
            if (token == null || token.Type == JTokenType.Null)
                return null;
            return token.ToString();
        }
    }

    /// <summary>
    /// Answer to an activation-key check: whether the key may be used, and for a key already
    /// activated elsewhere the contacts it was registered with.
    /// </summary>
    public class KeyCheckResult
    {
        public bool Ok { get; set; }
        public bool IsNetworkError { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsReactivation { get; set; }
        public string RegisteredMobile { get; set; }
        public string RegisteredEmail { get; set; }
    }
}
