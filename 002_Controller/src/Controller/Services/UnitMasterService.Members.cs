using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class UnitMasterService
    {
        public UnitMasterService()
            : this(ServiceRegistry.Resolve<IUnitMastRepository>())
        {
        }

        public UnitMasterService(IUnitMastRepository repository)
        {
            unitMastRepository = repository;
        }

        public bool createUnitMaster(string unitName, ref string errorMessage) => unitMastRepository.createUnitMaster(unitName, ref errorMessage);
        public bool modifyUnitMaster(string oldName, string newName, ref string errorMessage) => unitMastRepository.modifyUnitMaster(oldName, newName, ref errorMessage);
    }
}
