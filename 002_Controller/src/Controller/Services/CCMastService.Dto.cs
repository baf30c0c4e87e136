using Controller.DTOs;

namespace Controller.Services
{
    // Saving the cost centre master screen's record through the repository.
    public partial class CCMastService
    {
        /// <summary>Creates the master of the record's type under its name; false with message when the repository refuses.</summary>
        public bool saveCCMaster(CCMastDTO dto, ref string message) => Repo.saveCCMaster(dto.MasterType, dto.Name?.Trim(), ref message);

        /// <summary>Renames the master oldName of the type to the record's name; false with message when the repository refuses.</summary>
        public bool modifyCCMaster(short masterType, string oldName, CCMastDTO dto, ref string message) => Repo.modifyCCMaster(masterType, dto.Name?.Trim(), oldName, ref message);
    }
}
