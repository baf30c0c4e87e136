using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System;

namespace Controller.Services
{
    public partial class BCNAutoStructService
    {
        public BCNAutoStructService()
            : this(ServiceRegistry.Resolve<IBCNAutoStructRepository>())
        {
        }

        public BCNAutoStructService(IBCNAutoStructRepository repository)
        {
            _repo = repository;
        }

        public bool saveBCNAutoStructConfig(BCNAutoStructDTO BCNAutoStruct, ref string message) => _repo.saveBCNAutoStructConfig(BCNAutoStruct, ref message);
        public BCNAutoStructDTO loadBCNAutoStructConfig(string formatName) => _repo.loadBCNAutoStructConfig(formatName);
        public bool isBCNAutoStructureExists(string formatName) => _repo.isBCNAutoStructureExists(formatName);
        public List<string> getAllBCNAutoStructureFormats() => _repo.getAllBCNAutoStructureFormats();
    }
}
