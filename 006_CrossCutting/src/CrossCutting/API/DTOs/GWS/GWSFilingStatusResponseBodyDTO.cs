using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Response body DTO for filing status GST Web Service (GWS)
    /// </summary>
    public class GWSFilingStatusResponseBodyDTO:GWSBaseResponseDTO
    {
        /// <summary>
        /// Error fields come from GWSBaseResponseDTO. The data member can be null when the service
        /// returns only an error.
        /// </summary>
        [JsonProperty("data")]
        public GWSFilingStatusDataDTO data { get; set; }
    }
}
