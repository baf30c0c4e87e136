/*
 * Maps the taxpayer record inside a response, mostly as strings, plus two lists and a nested
 * address. The address can arrive under either PRIMARY_ADDRESS or pradr and lands in the same
 * member. lgnm and tradeNam have no upper-case counterpart and are filled only from those keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// GSTIN response DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSGSTINResponseDTO
    {
        [JsonProperty("ADHARVFLAG")]
        public string ADHARVFLAG { get; set; }
        
        [JsonProperty("AUTHSTATUS")]
        public string AUTHSTATUS { get; set; }
        
        [JsonProperty("PANSTATUSCD")]
        public string PANSTATUSCD { get; set; }
        
        [JsonProperty("TXPYPAN")]
        public string TXPYPAN { get; set; }
        
        [JsonProperty("MOBNUM")]
        public string MOBNUM { get; set; }
        
        /// <summary>
        /// Expects a JSON array of strings. A missing key leaves the list null, not empty, so
        /// callers must null-check it before iterating.
        /// </summary>
        [JsonProperty("INE_STATUS")]
        public List<string> INE_STATUS { get; set; }
        
        [JsonProperty("STINFONRMSTATCD")]
        public string STINFONRMSTATCD { get; set; }
        
        [JsonProperty("CETSTATUS")]
        public string CETSTATUS { get; set; }
        
        [JsonProperty("ADHR_MSG")]
        public string ADHR_MSG { get; set; }
        
        [JsonProperty("DTDADDEXMP")]
        public string DTDADDEXMP { get; set; }
        
        [JsonProperty("LAST_UPDATE")]
        public string LAST_UPDATE { get; set; }
        
        [JsonProperty("CDGJN")]
        public string CDGJN { get; set; }
        
        [JsonProperty("DTYUPD")]
        public string DTYUPD { get; set; }
        
        [JsonProperty("CGSTINSANM")]
        public string CGSTINSANM { get; set; }
        
        [JsonProperty("EMLADR")]
        public string EMLADR { get; set; }
        
        [JsonProperty("MSCD")]
        public string MSCD { get; set; }
        
        [JsonProperty("BYADDER")]
        public string BYADDER { get; set; }
        
        [JsonProperty("PRIMARY_ADDRESS")]
        public GWSPrimaryAddressDTO PRIMARY_ADDRESS { get; set; }
        
        /// <summary>
        /// The items are typed as object, so Newtonsoft fills them with JToken instances such as
        /// JObject or JValue, which the caller has to inspect or convert.
        /// </summary>
        [JsonProperty("CTPSTS")]
        public List<object> CTPSTS { get; set; }
        
        [JsonProperty("GSTAPIID")]
        public string GSTAPIID { get; set; }
        
        [JsonProperty("ORGINTAX")]
        public string ORGINTAX { get; set; }

        /// <summary>
        /// Legal and trade name, and the principal address under the GST portal's own key names
        /// (pradr), which the activation screen reads; pradr fills the same member as PRIMARY_ADDRESS.
        /// </summary>
        [JsonProperty("lgnm")]
        public string Lgnm { get; set; }

        /// <summary>
        /// tradeNam is camel-cased unlike the surrounding keys. Exact-case matching is tried first,
        /// so the attribute text should be kept as written.
        /// </summary>
        [JsonProperty("tradeNam")]
        public string TradeNam { get; set; }

        /// <summary>
        /// Because Pradr forwards to PRIMARY_ADDRESS, serializing writes the address object twice,
        /// once under each key. When both keys are present in the input, the later one replaces the
        /// earlier.
        /// </summary>
        [JsonProperty("pradr")]
        public GWSPrimaryAddressDTO Pradr { get => PRIMARY_ADDRESS; set => PRIMARY_ADDRESS = value; }
    }
}
