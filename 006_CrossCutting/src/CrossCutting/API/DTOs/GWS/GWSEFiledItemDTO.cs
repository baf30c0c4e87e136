/*
 * Describes one filed-return entry in a list. All five fields are strings, so Pdt and CreatedDate
 * stay in the service's text format, and any ordering on them is textual rather than by date.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// E-filed item DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSEFiledItemDTO
    {
        [JsonProperty("Pdt")]
        public string Pdt { get; set; }
        
        [JsonProperty("CreatedDate")]
        public string CreatedDate { get; set; }
        
        [JsonProperty("RetType")]
        public string RetType { get; set; }
        
        [JsonProperty("MTyp")]
        public string MTyp { get; set; }
        
        [JsonProperty("Status")]
        public string Status { get; set; }
    }
}
