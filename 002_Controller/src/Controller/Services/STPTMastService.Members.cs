using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class STPTMastService
    {
        public STPTMastService()
            : this(ServiceRegistry.Resolve<ISTPTMastRepository>())
        {
        }

        public STPTMastService(ISTPTMastRepository repository)
        {
            stptMastRepository = repository;
        }

        public bool modifyStPtMaster(short mastType, string oldName, string newName, ref string errorMessage) => stptMastRepository.modifyStPtMaster(mastType, oldName, newName, ref errorMessage);
        public Controller.DTOs.STPTMastDTO getStPtMasterByName(short stPtMastType, string name) => stptMastRepository.getStPtMasterDTOByName(stPtMastType, name);
    }
}
