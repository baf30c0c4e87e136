using Controller.DTOs;

namespace Controller.Services
{
    public partial class VoucherNumberingService
    {
        /// <summary>
        /// Saves the numbering of a series (checked first with CanBeSaved when validate is set); false with the reason
        /// in errMess. The saved numbering becomes the current one (see SetState).
        /// </summary>
        public bool Save(VoucherNumberingDTO dto, ref string errMess, bool validate)
        {
            if (validate && !CanBeSaved(dto, ref errMess)) return false;
            if (!voucherNumberingRepository.modify(dto, ref errMess)) return false;
            if (!ReferenceEquals(currentNumbering, dto)) SetState(dto, false);
            return true;
        }
    }
}
