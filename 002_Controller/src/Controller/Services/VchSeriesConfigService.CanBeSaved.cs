using Controller.DTOs;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// Last check before a series' voucher configuration is written: the series must exist, and a
        /// discount or markup structure named for item-wise use must have resolved to a master code.
        /// False with the reason otherwise.
        /// </summary>
        public bool canBeSaved(VchConfigDTO dto, ref string errMess)
        {
            if (dto == null || vchSeriesConfigRepository.getVchSeriesByCode((int)dto.VsCode) == null)
            {
                errMess = "Voucher series not found.";
                return false;
            }
            if (dto.ItemwiseDiscount && !string.IsNullOrWhiteSpace(dto.DiscStructName) && dto.TmpDsCode == 0)
            {
                errMess = "Invalid Discount Structure name.";
                return false;
            }
            if (dto.ItemwiseMarkup && !string.IsNullOrWhiteSpace(dto.MarkupStructName) && dto.TmpMsCode == 0)
            {
                errMess = "Invalid Markup Structure name.";
                return false;
            }
            return true;
        }
    }
}
