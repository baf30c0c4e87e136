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

        /// <summary> To Get Cost Category Master Name </summary>
        string getCCMasterByName(short ccMastCode, string costCategoryName);

        /// <summary> To Get cost center opening balance from Financial Folio1 </summary>
        double? getCCOpBalFromFolio1(int intCACode);
    }
}
