using Controller.DTOs;

namespace Controller.Services
{
    // The whole scheme master (FrmSchemeMast): the master with every setting of its SchemeMasterDTO.
    public partial class SchemeMastService
    {
        /// <summary>Creates the scheme of dto; false with the reason in errorMessage.</summary>
        public bool createSchemeMast(SchemeMasterDTO dto, ref string errorMessage)
            => schemeMastRepository.saveSchemeMastDTO(dto, null, ref errorMessage);

        /// <summary>Saves dto over the scheme oldName (renaming it); false with the reason in errorMessage.</summary>
        public bool modifySchemeMast(string oldName, SchemeMasterDTO dto, ref string errorMessage)
            => schemeMastRepository.saveSchemeMastDTO(dto, oldName, ref errorMessage);
    }
}
