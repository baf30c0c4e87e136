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

        public TDSCatMastDTO getTDSMastByName(short tdsCatNo, string name) => tdsMastRepository.getTDSCatMastDTO(tdsCatNo, name, DateTime.MaxValue);
        public List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, System.DateTime fromDate) => tdsMastRepository.loadDataFromMasterSupport(masterCode, fromDate);
    }
}
