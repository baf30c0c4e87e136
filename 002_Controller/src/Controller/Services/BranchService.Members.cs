using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class BranchService
    {
        public BranchService()
            : this(ServiceRegistry.Resolve<IBranchRepository>())
        {
        }

        public BranchService(IBranchRepository repository)
        {
            _repository = repository;
        }

        public List<Master1Entity> getBranchList() => _repository.getBranchList();
        public bool deleteBranch(long lngBranchCode) => _repository.deleteBranch(lngBranchCode);
        public bool validBranchAlias(string branchName, string newAlias, ref string errorMessage) => _repository.validBranchAlias(branchName, newAlias, ref errorMessage);
    }
}
