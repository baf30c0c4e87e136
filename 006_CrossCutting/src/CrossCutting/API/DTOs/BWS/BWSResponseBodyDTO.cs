/*
 * Maps the body of a response as flat string fields read by exact key. Because every field is a
 * string, numeric codes and timestamps arrive as text, and any check against them is a string
 * comparison. Keys absent from the JSON leave their property null.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.BWS
{
    /// <summary>
    /// Response body DTO for Biometric Web Service (BWS)
    /// </summary>
    public class BWSResponseBodyDTO
    {
        [JsonProperty("Txn")]
        public string Txn { get; set; }
        
        [JsonProperty("Ts")]
        public string Ts { get; set; }
        
        [JsonProperty("Status")]
        public string Status { get; set; }
        
        [JsonProperty("StatusCode")]
        public string StatusCode { get; set; }
        
        [JsonProperty("StatusComments")]
        public string StatusComments { get; set; }
        
        [JsonProperty("AuthToken")]
        public string AuthToken { get; set; }
        
        [JsonProperty("ResponseToken")]
        public string ResponseToken { get; set; }
        
        [JsonProperty("OTPTxnNumber")]
        public string OTPTxnNumber { get; set; }
        
        /// <summary>
        /// ErrorCode and StatusCode are independent strings, and neither is ever filled from the
        /// other.
        /// </summary>
        [JsonProperty("ErrorCode")]
        public string ErrorCode { get; set; }

        /// <summary>Link of the demo video shown on the dashboard.</summary>
        [JsonProperty("demoVideoLink")]
        public string demoVideoLink { get; set; }
    }
}
