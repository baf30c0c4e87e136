using Controller.DTOs;
namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for tax categories, each kept under a tax category number.
    /// </summary>
    public interface ITaxCategoryRepository
    {
        bool createTaxCategory(short taxCat, string taxName, ref string errorMessage);
        bool modifyTaxCategory(short taxCat, string oldName, string newName, ref string errorMessage);
        string getTaxCategoryByName(short taxCat, string name);
        string getTaxCategoryByCode(short taxCat, long masterCode);

        /// <summary>
        /// The category of tax type taxCat named name with the details its last save stored; null
        /// when there is none.
        /// </summary>
        TaxCategoryMastDTO getTaxCategoryDTOByName(short taxCat, string name);

        /// <summary>
        /// Creates the category dto.Name under tax type dto.MasterType (oldName blank), or updates
        /// (and may rename) the category named oldName; keeps GSType, StockAccName and BranchEntries.
        /// </summary>
        bool saveTaxCategoryDTO(TaxCategoryMastDTO dto, string oldName, ref string errorMessage);
        /// <summary>
        /// Returns all rates and options for a tax category through the out parameters, so a caller
        /// reads them in one call.
        /// </summary>
        void GetTaxRateFromTaxCategoryCode(long taxCategoryCode, out double inputRate, out double outputRate, out double purcRate, out double saleRate,
                        out double cessOnExcRate, out double cessOnValueRate, out int calcInExcOption, out int taxApplOn);
    }
}
