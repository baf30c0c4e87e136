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
    }
}
