using Controller.DTOs;
using System.Data.Entity;

namespace Controller.Interfaces
{
    /// <summary>
    /// Interface for Cost Category Master operations
    /// </summary>
    public interface ICCMastRepository
    {
        /// <summary> To Insert/Update CostCategoryType in Master1 Table - Import Cost Center Master </summary>
        bool saveCCMaster(short ccMastCode, string costCategoryName, ref string message);

        /// <summary> To Insert/Update CostCategoryType in Master1 Table - Import Cost Center Master </summary>
        bool modifyCCMaster(short ccMastCode, string costCategoryName, string currCostCategoryName, ref string message);
        /// <summary>
        /// Creates / updates a cost centre (or cost centre group, dto.MasterType) from the whole DTO: name,
        /// alias, print name and parent group (by name, a CCGRP_MAST master) in Master1, the opening balance
        /// in Folio1, the DTO itself kept so getCCMasterDTOByName gives it back; false with the reason.
        /// </summary>
        bool saveCCMaster(CCMastDTO dto, ref string message);
        bool modifyCCMaster(short masterType, string oldName, CCMastDTO dto, ref string message);
        /// <summary>
        /// The DTO the last save kept (Code, Name, Alias, PrintName, ParentGroup, OPBal from the rows); null when absent.
        /// </summary>
        CCMastDTO getCCMasterDTOByName(short masterType, string name);

        /// <summary> To Get Cost Category Master Name </summary>
        string getCCMasterByName(short ccMastCode, string costCategoryName);

        /// <summary> To Get cost center opening balance from Financial Folio1 </summary>
        double? getCCOpBalFromFolio1(int intCACode);
    }
}
