/*
 * Mirrors the request header key for key but ends in ResponsePayload instead of RequestPayload, so
 * header fields can be echoed back by copying them by name. Unlike the request type, RequestID is
 * a string here, so copying between the two needs a conversion. Going from int to string always
 * works, while going from string to int fails on non-numeric text. All other fields are plain
 * strings left null when their key is absent.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.BWS
{
    /// <summary>
    /// Response header DTO for Biometric Web Service (BWS)
    /// </summary>
    public class BWSResponseHeaderDTO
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
        public string CaptureDateTime { get; set; }
        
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
        /// Like the request payload, this is a string, so a nested result must arrive already
        /// serialized as JSON text. An object value under this key does not fit a string property
        /// and makes deserialization fail.
        /// </summary>
        [JsonProperty("ResponsePayload")]
        public string ResponsePayload { get; set; }
    }
}
