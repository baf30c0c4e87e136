/*
 * Holds the ITaxCategoryRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class TaxCategoryService
    {
        private readonly ITaxCategoryRepository taxCategoryRepository;
    }
}
