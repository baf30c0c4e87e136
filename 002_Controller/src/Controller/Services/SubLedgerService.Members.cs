using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class SubLedgerService
    {
        public SubLedgerService()
            : this(ServiceRegistry.Resolve<IMastListingRepository>())
        {
        }

        public SubLedgerService(IMastListingRepository repository)
        {
            mastListingRepository = repository;
        }

        public int getGLCodeForSubLedger(string SubLedgerCode) => mastListingRepository.getGLCodeForSubLedger(SubLedgerCode);
        public bool IfAnySLExist() => mastListingRepository.IfAnySLExist();
    }
}
