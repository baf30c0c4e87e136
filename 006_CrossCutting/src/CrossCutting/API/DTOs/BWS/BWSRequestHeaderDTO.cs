/*
 * Holds one request header as a flat set of JSON keys, each bound by JsonProperty to a key spelled
 * exactly as written in the attribute, so the attribute string, not the C# name, decides the wire
 * name. Every field except RequestID is a string, so dates, coordinates and consent periods pass
 * through unparsed and unchecked, in whatever format the sender used.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.BWS
{
    /// <summary>
    /// Request header DTO for Biometric Web Service (BWS) matching frontend expectations
    /// </summary>
    public class BWSRequestHeaderDTO
    {
        /// <summary>
        /// The only non-text field. A JSON number or a numeric string such as "42" becomes 42, a
        /// non-numeric string makes deserialization fail, and a missing key leaves 0. The response
        /// header types keep this value as a string instead.
        /// </summary>
        [JsonProperty("RequestID")]
        public int RequestID { get; set; }
        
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
        
        [JsonProperty("ConsentVaidFrom")]
        public string ConsentVaidFrom { get; set; }
        
        [JsonProperty("ConsentVaidTo")]
        public string ConsentVaidTo { get; set; }
        
        [JsonProperty("BioType")]
        public string BioType { get; set; }
        
        [JsonProperty("DeviceManufacturer")]
        public string DeviceManufacturer { get; set; }
        
        [JsonProperty("DeviceModel")]
        public string DeviceModel { get; set; }
        
        [JsonProperty("DeviceMacID")]
        public string DeviceMacID { get; set; }
        
        [JsonProperty("DeviceSrNo")]
        public string DeviceSrNo { get; set; }
        
        [JsonProperty("CaptureDateTime")]
        public new string CaptureDateTime { get; set; }
        
        [JsonProperty("Latitude")]
        public string Latitude { get; set; }
        
        [JsonProperty("Longitude")]
        public string Longitude { get; set; }
        
        [JsonProperty("SW_Name")]
        public string SW_Name { get; set; }
        
        [JsonProperty("SW_Version")]
        public string SW_Version { get; set; }
        
        [JsonProperty("SW_OTPTxnNumber")]
        public string SW_OTPTxnNumber { get; set; }
        
        [JsonProperty("SW_OTP")]
        public string SW_OTP { get; set; }
        
        /// <summary>
        /// RequestPayload is a string, so a payload object has to be serialized to JSON text before
        /// it is assigned; a raw JSON object under this key cannot be read into a string property
        /// and deserialization fails.
        /// </summary>
        [JsonProperty("RequestPayload")]
        public new string RequestPayload { get; set; }
    }
}
