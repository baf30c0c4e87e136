using System.Collections.Generic;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    // The header or footer section of a report format as the report header screen enters it (field name -> value).
    public partial class PrintingService
    {
        private static string reportHeaderKey(int repSubId, string formatName) => (formatName ?? "").Trim().ToUpperInvariant() + "|" + repSubId;

        private Dictionary<string, Dictionary<string, string>> reportHeaders(int repId)
        {
            string json = printRepository.getReportHeaderJson(repId);
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json))
                ?? new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>The saved section (repSubId) of the report's format; empty when none is saved.</summary>
        public Dictionary<string, string> loadReportHeader(int repId, int repSubId, string formatName)
            => reportHeaders(repId).TryGetValue(reportHeaderKey(repSubId, formatName), out var values) ? values : new Dictionary<string, string>();

        public void saveReportHeader(int repId, int repSubId, string formatName, Dictionary<string, string> values)
        {
            var all = reportHeaders(repId);
            all[reportHeaderKey(repSubId, formatName)] = values ?? new Dictionary<string, string>();
            printRepository.saveReportHeaderJson(repId, JsonConvert.SerializeObject(all));
        }
    }
}
