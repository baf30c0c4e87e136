using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Filing status response DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSFilingStatusResponseDTO
    {
        /// <summary>
        /// The list is null if the key is missing and empty if the array is empty. Callers must
        /// handle both.
        /// </summary>
        [JsonProperty("items")]
        public List<GWSEFiledItemDTO> items { get; set; }
    }
}
