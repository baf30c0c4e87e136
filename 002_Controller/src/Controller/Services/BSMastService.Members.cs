using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class BSMastService
    {
        public BSMastService()
            : this(ServiceRegistry.Resolve<IBSMastRepository>())
        {
        }

        public BSMastService(IBSMastRepository repository)
        {
            _repository = repository;
        }

        public bool createBSMast(string items, ref string msg) => _repository.createBSMast(items, ref msg);
        public bool modifyBSMast(string filldata, string fieldnames, ref string msg) => _repository.modifyBSMast(filldata, fieldnames, ref msg);
    }
}
