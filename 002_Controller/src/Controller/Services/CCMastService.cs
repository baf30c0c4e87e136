using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System.Data.Entity;
using System;

namespace Controller.Services
{
    /// <summary>
    /// CCMastService for the screens: each member goes to the ICCMastRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class CCMastService
    {
        private ICCMastRepository repository;

        public CCMastService()
        {
        }

        public CCMastService(ICCMastRepository repository)
        {
            this.repository = repository;
        }

        private ICCMastRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<ICCMastRepository>());

        public bool modifyCCMaster(short ccMastCode, string costCategoryName, string currCostCategoryName, ref string message) => Repo.modifyCCMaster(ccMastCode, costCategoryName, currCostCategoryName, ref message);
        /// <summary>The cost centre / category of the name as its master screen reads it; null when there is none.</summary>
        public Controller.DTOs.CCMastDTO getCCMasterByName(short ccMastCode, string costCategoryName) => Repo.getCCMasterDTOByName(ccMastCode, costCategoryName);
    }
}
