using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Saving a whole tax category (CreateTaxCategory): a new one, or the one now named oldName.
    /// </summary>
    public partial class TaxCategoryService
    {
        public bool saveTaxCategory(TaxCategoryMastDTO dto, ref string msg) => taxCategoryRepository.saveTaxCategoryDTO(dto, null, ref msg);

        public bool modifyTaxCategory(string oldName, TaxCategoryMastDTO dto, ref string msg) => taxCategoryRepository.saveTaxCategoryDTO(dto, oldName, ref msg);
    }
}
