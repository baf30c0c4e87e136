using Controller.DTOs;

namespace Controller.Services
{
    // Saving the cost centre master screen's record through the repository.
    public partial class CCMastService
    {
        /// <summary>Creates the master from the screen's record (names, group, flags, opening balance); false with message when the repository refuses.</summary>
        public bool saveCCMaster(CCMastDTO dto, ref string message) => Repo.saveCCMaster(dto, ref message);

        /// <summary>Saves the record over the master oldName of the type; false with message when the repository refuses.</summary>
        public bool modifyCCMaster(short masterType, string oldName, CCMastDTO dto, ref string message) => Repo.modifyCCMaster(masterType, oldName, dto, ref message);
    }
}
