using Domain.DTOs;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>Keeps the printer (hardware) configuration of the HardwareConfiguration screen; false when it is not saved.</summary>
        public bool saveHardwareConfig(PrinterConfigDTO config) => printRepository.saveHardwareConfig(config);
    }
}
