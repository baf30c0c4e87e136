using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class SchemeMastService
    {
        public SchemeMastService()
            : this(ServiceRegistry.Resolve<ISchemeMastRepository>())
        {
        }

        public SchemeMastService(ISchemeMastRepository repository)
        {
            schemeMastRepository = repository;
        }

        public bool createSchemeMast(string schemeName, ref string errorMessage) => schemeMastRepository.createSchemeMast(schemeName, ref errorMessage);
        public bool modifySchemeMast(string oldName, string newName, ref string errorMessage) => schemeMastRepository.modifySchemeMast(oldName, newName, ref errorMessage);
        public SchemeMasterDTO getSchemeMastByName(string schemeName) => schemeMastRepository.getSchemeMastDTOByName(schemeName);
    }
}
