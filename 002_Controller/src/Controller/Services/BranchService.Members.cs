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
        public bool validBranchAlias(string aliasFormat, string newAlias, ref string aliasNo) => _repository.validBranchAlias(aliasFormat, newAlias, ref aliasNo);
    }
}
