using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for TDS masters within a TDS category number.
    /// </summary>
    public interface ITDSMastRepository
    {
        bool createTDSMast(short tdsCatNo, string name, ref string errorMessage);
        /// <summary>
        /// applicableDate is passed only when a master is modified.
        /// </summary>
        bool modifyTDSMast(short tdsCatNo, string oldName, string newName, System.DateTime applicableDate, ref string errorMessage);
        string getTDSMastByName(short tdsCatNo, string name);
        /// <summary>
        /// Loads category details for a master starting from fromDate.
        /// </summary>
        List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, System.DateTime fromDate);
        /// <summary>
        /// The TDS category with its rates in force on asOn (those of the latest date not after it); null
        /// when there is no category of the name.
        /// </summary>
        TDSCatMastDTO getTDSCatMastDTO(short tdsCatNo, string name, System.DateTime asOn);
        /// <summary>
        /// oldName null/blank: creates dto.TDSCatName under tdsCatNo dto.MasterType; else updates the category
        /// oldName (rename allowed when free). The rates become those of date wef (that date's rates replaced).
        /// </summary>
        bool saveTDSCatMast(TDSCatMastDTO dto, string oldName, System.DateTime wef, ref string err);
        bool multipleDateExistInTDSCatDet(long code);
        bool removeTDSCatDetForDate(long code, System.DateTime date);
    }
}
