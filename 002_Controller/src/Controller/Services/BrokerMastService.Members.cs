using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class BrokerMastService
    {
        public BrokerMastService()
            : this(ServiceRegistry.Resolve<IBrokerMastRepository>())
        {
        }

        public BrokerMastService(IBrokerMastRepository repository)
        {
            _repository = repository;
        }

        public bool createBroker(string items, ref string msg) => _repository.createBroker(items, ref msg);
        public bool modifyBroker(string filldata, string fieldnames, ref string msg) => _repository.modifyBroker(filldata, fieldnames, ref msg);
        public string getBrokerByName(string strName) => _repository.getBrokerByName(strName);
    }
}
