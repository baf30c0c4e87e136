using Domain.DTOs;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    // A report's standard document (voucher print) settings, kept by the print repository as JSON.
    public partial class PrintingService
    {
        /// <summary>
        /// The standard format settings of the report (its large format with isLargeFormat); new defaults, with
        /// formatFlagNotFound set, when none are saved for it.
        /// </summary>
        public StdConfigDTO loadStdConfigDTO(int repId, ref bool formatFlagNotFound, bool isLargeFormat)
        {
            string json = printRepository.getStdConfigJson(repId, isLargeFormat);
            formatFlagNotFound = string.IsNullOrEmpty(json);
            return formatFlagNotFound ? new StdConfigDTO() : JsonConvert.DeserializeObject<StdConfigDTO>(json) ?? new StdConfigDTO();
        }

        /// <summary>Saves the report's standard format settings (its large format with isLargeFormat).</summary>
        public void saveStdConfigDTO(StdConfigDTO config, int repId, bool isLargeFormat)
            => printRepository.saveStdConfigJson(repId, isLargeFormat, JsonConvert.SerializeObject(config ?? new StdConfigDTO()));
    }
}
