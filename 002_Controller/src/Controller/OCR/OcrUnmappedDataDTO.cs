/*
 * Holds a JSON object payload that starts as an empty object rather than null.
 */
using Newtonsoft.Json.Linq;

namespace Controller.OCR
{
    public partial class OcrUnmappedDataDTO
    {
        public JObject OriginalPayload { get; set; } = new();

    }
}
