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
    }
}
