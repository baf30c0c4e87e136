using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Response body DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSResponseBodyDTO:GWSBaseResponseDTO
    {
        /// <summary>
        /// Error fields come from the base class. The data member is null when the key is absent.
        /// </summary>
        [JsonProperty("data")]
        public GWSDataDTO data { get; set; }
    }
}
