using Microsoft.VisualBasic;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// The address of a taxpayer from the GST portal's GSTIN details reply (JSON with data.response, or
        /// data as a JSON string holding response): the principal place of business (pradr), or with
        /// principalPlace false the first additional place (adadr). Items (1-based): 1 building no., 2 building
        /// name, 3 floor, 4 street, 5 location, 6 landmark, 7 district, 8 state, 9 station (the city, else the
        /// district), 10 locality, 11 PIN code, 12 the filing period passed in. Added to into when given, else to a
        /// new collection; an unreadable reply gives no address items.
        /// </summary>
        public static Collection GetAddressFromGSTINValidateAPINew(string json, bool principalPlace, Collection into, int filingPeriod)
        {
            var col = into ?? new Collection();
            JToken response = null;
            try
            {
                var data = JObject.Parse(json ?? "")["data"];
                if (data != null && data.Type == JTokenType.String) data = JObject.Parse(data.ToString());
                response = data?["response"] ?? data;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return col;
            }
            JToken place = principalPlace ? response?["pradr"] : (response?["adadr"] as JArray)?.First;
            JToken addr = place?["addr"];
            if (addr == null) return col;
            string s(string name) => addr[name]?.ToString() ?? "";
            string city = s("city");
            foreach (string v in new[] { s("bno"), s("bnm"), s("flno"), s("st"), s("loc"), s("landMark"), s("dst"), s("stcd"),
                string.IsNullOrWhiteSpace(city) ? s("dst") : city, s("locality"), s("pncd") })
                col.Add(v);
            col.Add(filingPeriod);
            return col;
        }
    }
}
