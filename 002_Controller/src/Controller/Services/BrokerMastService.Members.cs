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
        /// <summary>The broker master of the name as its screens read it (the stored master record's fields by name), null when there is none.</summary>
        public Controller.DTOs.BrokerMastDTO getBrokerByName(string strName)
        {
            string json = _repository.getBrokerByName(strName);
            return string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.DTOs.BrokerMastDTO>(json);
        }
    }
}
