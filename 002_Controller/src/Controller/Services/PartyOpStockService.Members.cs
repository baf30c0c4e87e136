using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class PartyOpStockService
    {
        public PartyOpStockService()
            : this(ServiceRegistry.Resolve<IPartyOpStockRepository>())
        {
        }

        public PartyOpStockService(IPartyOpStockRepository repository)
        {
            partyOpStockRepository = repository;
        }

        public List<Tran6Entity> LoadByParty(int partyCode, int stockType) => partyOpStockRepository.LoadByParty(partyCode, stockType);
    }
}
