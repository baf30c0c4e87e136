using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Saving a whole sale/purchase type (CreateSaleType): a new one, or the one of mastType now
    /// named oldName.
    /// </summary>
    public partial class STPTMastService
    {
        public bool saveStPtMaster(STPTMastDTO dto, ref string errorMessage) => stptMastRepository.saveStPtMasterDTO(dto, null, ref errorMessage);

        public bool modifyStPtMaster(short mastType, string oldName, STPTMastDTO dto, ref string errorMessage)
        {
            if (dto != null && dto.MasterType == 0) dto.MasterType = mastType;
            return stptMastRepository.saveStPtMasterDTO(dto, oldName, ref errorMessage);
        }
    }
}
