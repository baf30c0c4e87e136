using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Primary address DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSPrimaryAddressDTO
    {
        /// <summary>
        /// The structured address. ADDRBNW alongside it is plain text.
        /// </summary>
        [JsonProperty("ADDR")]
        public GWSAddressDTO ADDR { get; set; }
        
        [JsonProperty("ADDRBNW")]
        public string ADDRBNW { get; set; }

        /// <summary>The portal's key for ADDR; both fill the same member.</summary>
        [JsonProperty("addr")]
        public GWSAddressDTO Addr { get => ADDR; set => ADDR = value; }
    }
}
