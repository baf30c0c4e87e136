/*
 * Holds an _id, an OcrJsonData payload, a processing status string and insertdate as a plain long.
 */
using Newtonsoft.Json;

namespace Controller.OCR
{
    public class OcrResponseData
    {
       public string _id {  get; set; }
        public OcrJsonData json {  get; set; }
        public long insertdate {  get; set; }
        public string processingstatus {  get; set; }

    }
}
