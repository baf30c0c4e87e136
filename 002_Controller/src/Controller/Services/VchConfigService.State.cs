using Controller.DTOs;

namespace Controller.Services
{
    public partial class VchConfigService
    {
        private VchConfigDTO currentConfig;

        /// <summary>Makes dto the configuration being edited (as VoucherNumberingService.SetState does for numbering).</summary>
        public void SetState(VchConfigDTO dto)
        {
            currentConfig = dto;
        }

        /// <summary>
        /// The last check before the configuration (dto, or the one SetState made current) is written, as
        /// VchSeriesConfigService.canBeSaved makes it; false with the reason in errMess.
        /// </summary>
        public bool CanBeSaved(VchConfigDTO dto, out string errMess)
        {
            errMess = "";
            return new VchSeriesConfigService(vchSeriesConfigRepository).canBeSaved(dto ?? currentConfig, ref errMess);
        }
    }
}
