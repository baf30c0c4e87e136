using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Interest calculation slabs (config record type 24 = days basis, 25 = amount basis) for the slab
    /// screen and the interest report options, kept through the IMasterServiceRepository registered in
    /// ServiceRegistry (looked up on first use).
    /// </summary>
    public class InterestSlabService
    {
        private IMasterServiceRepository repository;

        private IMasterServiceRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        public List<IntSlabDTO> loadSlabs(int recType) => Repo.loadInterestSlabs(recType);

        public bool saveSlabs(List<IntSlabDTO> slabs, int recType, out string errorMsg) => Repo.saveInterestSlabs(slabs, recType, out errorMsg);
    }
}
