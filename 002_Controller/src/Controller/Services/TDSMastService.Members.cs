using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class TDSMastService
    {
        public TDSMastService()
            : this(ServiceRegistry.Resolve<ITDSMastRepository>())
        {
        }

        public TDSMastService(ITDSMastRepository repository)
        {
            tdsMastRepository = repository;
        }

        public string getTDSMastByName(short tdsCatNo, string name) => tdsMastRepository.getTDSMastByName(tdsCatNo, name);
        public List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, System.DateTime fromDate) => tdsMastRepository.loadDataFromMasterSupport(masterCode, fromDate);
    }
}
