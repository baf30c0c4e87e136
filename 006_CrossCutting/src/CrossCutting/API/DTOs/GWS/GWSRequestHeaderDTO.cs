/*
 * Carries the leading subset of the request header fields, with the same keys and order as
 * BWSRequestHeaderDTO. RequestID is a string here, so an int RequestID from that type must be
 * converted to text when filling this one.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Request header DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSRequestHeaderDTO
    {
        [JsonProperty("RequestID")]
        public string RequestID { get; set; }
        
        [JsonProperty("BWPayLoadType")]
        public string BWPayLoadType { get; set; }
        
        [JsonProperty("ServiceType")]
        public string ServiceType { get; set; }
        
        [JsonProperty("AppSource")]
        public string AppSource { get; set; }
        
        [JsonProperty("APIModule")]
        public string APIModule { get; set; }
        
        [JsonProperty("CorrelationID")]
        public string CorrelationID { get; set; }
        
        [JsonProperty("ConsentTakenFrom")]
        public string ConsentTakenFrom { get; set; }
        
        [JsonProperty("ConsentGivenDatetime")]
        public string ConsentGivenDatetime { get; set; }
    }
}
