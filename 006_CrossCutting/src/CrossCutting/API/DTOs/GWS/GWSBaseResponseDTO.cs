/*
 * Shared error and action fields inherited by the response body types, so every response exposes
 * its error code and message independently of its data member.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Base response DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSBaseResponseDTO
    {
        [JsonProperty("error_cd")]
        public string error_cd { get; set; }
        
        [JsonProperty("error_msg")]
        public string error_msg { get; set; }
        
        [JsonProperty("action_cd")]
        public string action_cd { get; set; }
        
        [JsonProperty("action_msg")]
        public string action_msg { get; set; }
    }
}
