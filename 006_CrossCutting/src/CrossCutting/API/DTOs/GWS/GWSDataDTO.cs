using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Data DTO for GST Web Service (GWS) containing GSTIN information
    /// </summary>
    public class GWSDataDTO
    {
        /// <summary>
        /// Either member is null when its key is absent, so check before dereferencing.
        /// </summary>
        [JsonProperty("gstin_data")]
        public GWSGSTINResponseDTO gstin_data { get; set; }
        
        [JsonProperty("app_wise_add_det")]
        public GWSAppWiseAddDetDTO app_wise_add_det { get; set; }
    }
}
