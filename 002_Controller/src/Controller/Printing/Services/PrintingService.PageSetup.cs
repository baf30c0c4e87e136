using System.Collections.Generic;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    // The page setup of a report as the print page-settings screens enter it (field name -> value).
    public partial class PrintingService
    {
        /// <summary>The saved page setup of the report; empty when none is saved.</summary>
        public Dictionary<string, string> loadPageSetup(int repId)
        {
            string json = printRepository.getPageSetupJson(repId);
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(json)) ?? new Dictionary<string, string>();
        }

        public void savePageSetup(int repId, Dictionary<string, string> values)
            => printRepository.savePageSetupJson(repId, JsonConvert.SerializeObject(values ?? new Dictionary<string, string>()));
    }
}
