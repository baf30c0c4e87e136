using Controller.Enum;
using Domain.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>
        /// The print-details layout (which columns of item serial nos., bill references, batches ... are printed and
        /// how wide) kept for the mode; the layout is kept as JSON in the mode's print-detail config record (Code =
        /// the mode). A new DTO (nothing required) when none is kept.
        /// </summary>
        public ItemSerialNoPrintDetDTO loadPrintDetConfig(PrintConfigMode mode)
        {
            ConfigEntity row = printRepository.getPrintDetConfig((int)mode);
            if (row == null || string.IsNullOrWhiteSpace(row.Value)) return new ItemSerialNoPrintDetDTO();
            return JsonConvert.DeserializeObject<ItemSerialNoPrintDetDTO>(row.Value) ?? new ItemSerialNoPrintDetDTO();
        }

        /// <summary>Keeps the mode's print-details layout (see loadPrintDetConfig).</summary>
        public void savePrintDetConfig(ItemSerialNoPrintDetDTO dto, PrintConfigMode mode)
        {
            printRepository.savePrintDetConfig(new ConfigEntity { Code = (int)mode, Value = JsonConvert.SerializeObject(dto) });
        }
    }
}
