using Newtonsoft.Json.Linq;

namespace Controller.OCR
{
    public partial class OcrUnmappedDataDTO
    {
        /// <summary>
        /// The text at the path of property names in the raw payload (e.g. voucher_details / notes);
        /// null when a step is missing or the value is an object or array.
        /// </summary>
        public string Get(params string[] path)
        {
            JToken token = OriginalPayload;
            foreach (string name in path ?? new string[0])
            {
                if (!(token is JObject obj) || !obj.TryGetValue(name, out token)) return null;
            }
            return token is JValue value ? value.ToString() : null;
        }
    }
}
