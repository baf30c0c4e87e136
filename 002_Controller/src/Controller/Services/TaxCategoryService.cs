using Controller.Interfaces;

namespace Controller.Services
{
    public class TaxCategoryService
    {
        private readonly ITaxCategoryRepository taxCategoryRepository;
    }
}
