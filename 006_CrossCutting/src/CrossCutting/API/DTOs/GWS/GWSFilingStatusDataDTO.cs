using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Filing status data DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSFilingStatusDataDTO
    {
        /// <summary>
        /// Same shape as GWSDataDTO, but the filing list takes the place of gstin_data. The member
        /// is null when the key is absent.
        /// </summary>
        [JsonProperty("eFiledlist")]
        public GWSFilingStatusResponseDTO eFiledlist { get; set; }
        
        [JsonProperty("app_wise_add_det")]
        public GWSAppWiseAddDetDTO app_wise_add_det { get; set; }
    }
}
