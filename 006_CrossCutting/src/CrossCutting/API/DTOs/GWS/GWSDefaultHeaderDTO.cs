/*
 * Collects request header values as strings under their JSON keys, and each attribute here repeats
 * its property name exactly. Many fields only matter for some actions. Any left null are still
 * written out as "key": null under Newtonsoft's default settings, unless the serializer is set to
 * ignore nulls.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Default header DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSDefaultHeaderDTO
    {
        [JsonProperty("action")]
        public string action { get; set; }
        
        [JsonProperty("gstin")]
        public string gstin { get; set; }
        
        [JsonProperty("username")]
        public string username { get; set; }
        
        [JsonProperty("clientID")]
        public string clientID { get; set; }
        
        [JsonProperty("merchantID")]
        public string merchantID { get; set; }
        
        [JsonProperty("clientIP")]
        public string clientIP { get; set; }
        
        [JsonProperty("nrtaxenabled")]
        public string nrtaxenabled { get; set; }
        
        [JsonProperty("aspuserflag")]
        public string aspuserflag { get; set; }
        
        [JsonProperty("authuserflag")]
        public string authuserflag { get; set; }
        
        /// <summary>
        /// The period, start, end and iteration values and the financial-year and tax-period pairs
        /// are free text. Their format is set entirely by whoever fills them, because nothing here
        /// parses or checks them.
        /// </summary>
        [JsonProperty("period")]
        public string period { get; set; }
        
        [JsonProperty("start")]
        public string start { get; set; }
        
        [JsonProperty("end")]
        public string end { get; set; }
        
        [JsonProperty("iteration")]
        public string iteration { get; set; }
        
        [JsonProperty("IRNType")]
        public string IRNType { get; set; }
        
        [JsonProperty("status")]
        public string status { get; set; }
        
        [JsonProperty("filingType")]
        public string filingType { get; set; }
        
        [JsonProperty("finyear")]
        public string finyear { get; set; }
        
        [JsonProperty("taxperiod")]
        public string taxperiod { get; set; }
        
        [JsonProperty("applicationfinyear")]
        public string applicationfinyear { get; set; }
        
        [JsonProperty("applicationtaxperiod")]
        public string applicationtaxperiod { get; set; }
        
        /// <summary>
        /// The lower-case names such as type, status and action are bound to keys that match them
        /// exactly, so renaming a property without its attribute keeps the same wire key.
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }
        
        [JsonProperty("eWaySoftwareId")]
        public string eWaySoftwareId { get; set; }
        
        [JsonProperty("apiver")]
        public string apiver { get; set; }
    }
}
