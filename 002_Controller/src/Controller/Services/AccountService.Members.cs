using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class AccountService
    {
        public AccountService()
            : this(ServiceRegistry.Resolve<IAccountRepository>())
        {
        }

        public AccountService(IAccountRepository repository)
        {
            _repository = repository;
        }

        public bool createAccount(string items, ref string msg) => _repository.createAccount(items, ref msg);
        public bool modifyAccount(string filldata, string fieldnames, ref string msg) => _repository.modifyAccount(filldata, fieldnames, ref msg);
        public bool ifMultiCurrencyEnableInAccMast(long intMasterCode) => _repository.ifMultiCurrencyEnableInAccMast(intMasterCode);
        public string IsAadhaarNoAlreadyExist(string aadhaarNo, long mastCode = 0) => _repository.IsAadhaarNoAlreadyExist(aadhaarNo, mastCode);
        public string IsTin_GSTAlreadyExist(string vat, bool GSTINorTIN, long mastCode = 0) => _repository.IsTin_GSTAlreadyExist(vat, GSTINorTIN, mastCode);
    }
}
