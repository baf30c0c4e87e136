using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for scheme masters and the scheme codes used in a voucher.
    /// </summary>
    public interface ISchemeMastRepository
    {
        bool createSchemeMast(string schemeName, ref string errorMessage);
        bool modifySchemeMast(string oldName, string newName, ref string errorMessage);
        string getSchemeMastByName(string schemeName);
        List<SchemeMasterDTO> GetAllSchemeMasters();
        /// <summary>
        /// Gives the scheme codes at voucher level, while GetItemSchemeCodes gives those at item
        /// level.
        /// </summary>
        List<long> GetVchSchemeCodes(int vchCode);
        List<long> GetItemSchemeCodes(int vchCode);
        SchemeMasterDTO GetSchemeMastDataByCode(long schemeCode);
        /// <summary>
        /// The scheme as the last saveSchemeMastDTO kept it (code, name, alias and print name from the
        /// master); null when there is no scheme of the name.
        /// </summary>
        SchemeMasterDTO getSchemeMastDTOByName(string name);
        /// <summary>
        /// oldName null/blank: creates dto.Name; else updates the scheme oldName (rename allowed when the
        /// name is free). Name, alias and print name go to the master, the whole DTO is kept; false with
        /// the reason.
        /// </summary>
        bool saveSchemeMastDTO(SchemeMasterDTO dto, string oldName, ref string errorMessage);
    }
}
