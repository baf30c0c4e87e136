namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for STPT masters, found by name or by code within a master type.
    /// </summary>
    public interface ISTPTMastRepository
    {
        /// <summary>
        /// Reports failure by returning false and filling errorMessage.
        /// </summary>
        bool createStPtMaster(short mastType, string stptName, ref string errorMessage);
        bool modifyStPtMaster(short mastType, string oldName, string newName, ref string errorMessage);
        string getStPtMasterByName(short stPtMastType, string name);
        string getStPtMasterByCode(short stPtMastType, long masterCode);

        /// <summary>
        /// The sale/purchase type of the name with every member its last save stored; null when absent.
        /// </summary>
        Controller.DTOs.STPTMastDTO getStPtMasterDTOByName(short mastType, string name);

        /// <summary>
        /// Creates dto.Name under dto.MasterType (oldName blank) or updates (and may rename) the one
        /// named oldName, keeping the whole DTO.
        /// </summary>
        bool saveStPtMasterDTO(Controller.DTOs.STPTMastDTO dto, string oldName, ref string errorMessage);
    }
}
