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
        /// Returns all rates and options for a tax category through the out parameters, so a caller
        /// reads them in one call.
        /// </summary>
        void GetTaxRateFromTaxCategoryCode(long taxCategoryCode, out double inputRate, out double outputRate, out double purcRate, out double saleRate,
                        out double cessOnExcRate, out double cessOnValueRate, out int calcInExcOption, out int taxApplOn);
    }
}
