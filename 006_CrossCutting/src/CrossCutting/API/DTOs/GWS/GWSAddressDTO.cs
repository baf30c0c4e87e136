using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Address DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSAddressDTO
    {
        /// <summary>
        /// Upper-case keys mirror the service fields. All values, including codes such as PINCD and
        /// STATECD, stay strings, so leading zeros are kept.
        /// </summary>
        [JsonProperty("PREMISENAMES")]
        public string PREMISENAMES { get; set; }
        
        [JsonProperty("BUILDINGNAMES")]
        public string BUILDINGNAMES { get; set; }
        
        [JsonProperty("FLOORNUMBER")]
        public string FLOORNUMBER { get; set; }
        
        [JsonProperty("STREET")]
        public string STREET { get; set; }
        
        [JsonProperty("LOCATION")]
        public string LOCATION { get; set; }
        
        [JsonProperty("CITY")]
        public string CITY { get; set; }
        
        [JsonProperty("CITYCD")]
        public string CITYCD { get; set; }
        
        [JsonProperty("PONAME")]
        public string PONAME { get; set; }
        
        [JsonProperty("DISTRICTCD")]
        public string DISTRICTCD { get; set; }
        
        /// <summary>
        /// Kept as a string, which preserves leading zeros and allows an empty value instead of a
        /// numeric default.
        /// </summary>
        [JsonProperty("PINCD")]
        public string PINCD { get; set; }
        
        [JsonProperty("STATENAME")]
        public string STATENAME { get; set; }
        
        [JsonProperty("STATECD")]
        public string STATECD { get; set; }
        
        [JsonProperty("DISTRICTNAME")]
        public string DISTRICTNAME { get; set; }
        
        [JsonProperty("BUILDINGNUMBER")]
        public string BUILDINGNUMBER { get; set; }
    }
}
