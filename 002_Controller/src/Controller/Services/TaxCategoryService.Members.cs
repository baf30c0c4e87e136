using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class TaxCategoryService
    {
        public TaxCategoryService()
            : this(ServiceRegistry.Resolve<ITaxCategoryRepository>())
        {
        }

        public TaxCategoryService(ITaxCategoryRepository repository)
        {
            taxCategoryRepository = repository;
        }

        public Controller.DTOs.TaxCategoryMastDTO getTaxCategoryByName(short taxCat, string name) => taxCategoryRepository.getTaxCategoryDTOByName(taxCat, name);
    }
}
