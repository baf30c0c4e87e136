/*
 * Holds one address under two sets of JSON keys at once. The upper-case keys bind to
 * auto-properties, and the short-key properties below have no storage of their own but forward to
 * them. Reading either form of payload therefore fills the same values, and when both keys for a
 * field are present, whichever appears later in the JSON wins. Serializing writes each forwarded
 * value twice, so {"bno":"12"} comes back out as "BUILDINGNUMBER":"12" plus "bno":"12".
 */
using Newtonsoft.Json;

namespace CrossCutting.API.DTOs.GWS
{
    /// <summary>
    /// Address DTO for GST Web Service (GWS)
    /// </summary>
    public class GWSAddressDTO
    {
        /// <summary>
        /// PREMISENAMES, CITYCD, PONAME, DISTRICTCD and STATENAME have no short-key alias, so they
        /// are filled only from their upper-case keys.
        /// </summary>
        [JsonProperty("PREMISENAMES")]
        public string PREMISENAMES { get; set; }
        
        [JsonProperty("BUILDINGNAMES")]
        public string BUILDINGNAMES { get; set; }
        
        [JsonProperty("FLOORNUMBER")]
        public string FLOORNUMBER { get; set; }
        
        [JsonProperty("STREET")]
        public string STREET { get; set; }
        
        [JsonProperty("LOCATION")]
        public string LOCATION { get; set; }
        
        [JsonProperty("CITY")]
        public string CITY { get; set; }
        
        [JsonProperty("CITYCD")]
        public string CITYCD { get; set; }
        
        [JsonProperty("PONAME")]
        public string PONAME { get; set; }
        
        [JsonProperty("DISTRICTCD")]
        public string DISTRICTCD { get; set; }
        
        [JsonProperty("PINCD")]
        public string PINCD { get; set; }
        
        [JsonProperty("STATENAME")]
        public string STATENAME { get; set; }
        
        [JsonProperty("STATECD")]
        public string STATECD { get; set; }
        
        [JsonProperty("DISTRICTNAME")]
        public string DISTRICTNAME { get; set; }
        
        [JsonProperty("BUILDINGNUMBER")]
        public string BUILDINGNUMBER { get; set; }

        /// <summary>
        /// The GST portal's short keys for the same fields (bno, flno, bnm, st, loc, dst, pncd, stcd);
        /// each reads and writes the member above it stands for. "city" is CITY itself.
        /// </summary>
        [JsonProperty("bno")] public string Bno { get => BUILDINGNUMBER; set => BUILDINGNUMBER = value; }
        [JsonProperty("flno")] public string Flno { get => FLOORNUMBER; set => FLOORNUMBER = value; }
        [JsonProperty("bnm")] public string Bnm { get => BUILDINGNAMES; set => BUILDINGNAMES = value; }
        [JsonProperty("st")] public string St { get => STREET; set => STREET = value; }
        [JsonProperty("loc")] public string Loc { get => LOCATION; set => LOCATION = value; }
        [JsonProperty("dst")] public string Dst { get => DISTRICTNAME; set => DISTRICTNAME = value; }
        [JsonProperty("pncd")] public string Pncd { get => PINCD; set => PINCD = value; }
        [JsonProperty("stcd")] public string Stcd { get => STATECD; set => STATECD = value; }
        /// <summary>
        /// City has no JsonProperty, so Newtonsoft uses the property name "City" as its key. Like
        /// the aliases above, it forwards to CITY, so a serialized address carries the city under
        /// both "CITY" and "City".
        /// </summary>
        public string City { get => CITY; set => CITY = value; }
    }
}
