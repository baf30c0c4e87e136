/*
 * Reads a JSON file and builds a new JSON object that holds only the requested top-level keys,
 * with each value turned into a string, ready for signing. A missing file throws
 * FileNotFoundException, and any absent key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrossCuttingConcerns
{
    public class JsonPayloadReaderService
    {
        public string ReadPayload(string payloadPath, List<string> keysToBeSigned)
        {
            if(!File.Exists(payloadPath))
            {
                throw new FileNotFoundException("File not found: " + payloadPath);
            }

            string jsonString = File.ReadAllText(payloadPath);

            var jsonObj = JObject.Parse(jsonString);

            var payload = new Dictionary<string, string>();

            foreach (string key in keysToBeSigned)
            {
                if(jsonObj[key] == null)
                {
                    throw new KeyNotFoundException("Keys not found in json file: " + key);
                }
                else
                {
                    // A number 1 becomes the string "1". A key listed twice makes Add throw.
                    payload.Add(key, jsonObj[key].ToString());
                }
            }

            var payloadJsonString = JsonConvert.SerializeObject(payload);

            return payloadJsonString;
        }
    }
}
