/*
 * Contract for loading, inserting, modifying and deleting Tran6Entity rows by party, item and
 * stock type, and for getting a next serial number.
 */
using Domain.Entities;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    public interface IPartyOpStockRepository
    {
        List<Tran6Entity> LoadByParty(int partyCode, int stockType);
        bool Insert(Tran6Entity tran6);
        bool Modify(Tran6Entity tran6);
        bool Delete(int partyCode, int itemCode, int stockType);
        int GetNextSrNo(int partyCode, int itemCode);
    }
}
