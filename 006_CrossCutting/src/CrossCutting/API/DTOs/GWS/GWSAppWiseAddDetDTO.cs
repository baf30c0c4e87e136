/*
 * A flat set of additional detail fields returned alongside the main record, all held as strings.
 * The date fields and flags are not parsed or validated, so callers compare or convert the raw
 * text themselves. A key missing from the response leaves its property null rather than empty.
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// App-wise additional details DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSAppWiseAddDetDTO
    {
        [JsonProperty("GWBCUST")]
        public string GWBCUST { get; set; }
        
        [JsonProperty("PANVALIDATRISKFLAG")]
        public string PANVALIDATRISKFLAG { get; set; }
        
        [JsonProperty("GRPCODE")]
        public string GRPCODE { get; set; }
        
        [JsonProperty("GWIMPORTANT")]
        public string GWIMPORTANT { get; set; }
        
        [JsonProperty("ACE")]
        public string ACE { get; set; }
        
        [JsonProperty("SBTDATE")]
        public string SBTDATE { get; set; }
        
        [JsonProperty("LUTDATE")]
        public string LUTDATE { get; set; }
        
        [JsonProperty("DOC")]
        public string DOC { get; set; }
        
        [JsonProperty("CXINVALLEFTSTATUS")]
        public string CXINVALLEFTSTATUS { get; set; }
        
        [JsonProperty("CXINVALLEFTDATE")]
        public string CXINVALLEFTDATE { get; set; }
    }
}
