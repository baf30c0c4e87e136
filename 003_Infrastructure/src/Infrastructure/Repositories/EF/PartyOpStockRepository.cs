using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// A party's opening stock rows (Tran6): MasterCode1 is the party, MasterCode2 the item, with
    /// a serial number per party and item.
    /// </summary>
    public class PartyOpStockRepository : IPartyOpStockRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public PartyOpStockRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        public List<Tran6Entity> LoadByParty(int partyCode, int stockType)
            => oDbcontext.Tran6Set.Where(t => t.MasterCode1 == partyCode && t.StockType == stockType)
                .OrderBy(t => t.MasterCode2).ThenBy(t => t.SrNo).ToList();

        /// <summary>
        /// Adds the row; a row with no serial number gets the next one of its party and item.
        /// </summary>
        public bool Insert(Tran6Entity tran6)
        {
            if (tran6 == null || tran6.MasterCode1 <= 0 || tran6.MasterCode2 <= 0) return false;
            if (tran6.SrNo <= 0) tran6.SrNo = GetNextSrNo(tran6.MasterCode1, tran6.MasterCode2);
            else if (find(tran6.MasterCode1, tran6.MasterCode2, tran6.StockType, tran6.SrNo) != null) return false;
            oDbcontext.Tran6Set.Add(tran6);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool Modify(Tran6Entity tran6)
        {
            if (tran6 == null) return false;
            var stored = find(tran6.MasterCode1, tran6.MasterCode2, tran6.StockType, tran6.SrNo);
            if (stored == null) return false;
            stored.D1 = tran6.D1;
            stored.D2 = tran6.D2;
            stored.D3 = tran6.D3;
            oDbcontext.SaveChanges();
            return true;
        }

        public bool Delete(int partyCode, int itemCode, int stockType)
        {
            var rows = oDbcontext.Tran6Set.Where(t => t.MasterCode1 == partyCode && t.MasterCode2 == itemCode && t.StockType == stockType).ToList();
            if (rows.Count == 0) return false;
            foreach (var r in rows) oDbcontext.Tran6Set.Remove(r);
            oDbcontext.SaveChanges();
            return true;
        }

        public int GetNextSrNo(int partyCode, int itemCode)
            => (oDbcontext.Tran6Set.Where(t => t.MasterCode1 == partyCode && t.MasterCode2 == itemCode).Select(t => (int?)t.SrNo).Max() ?? 0) + 1;

        private Tran6Entity find(int party, int item, short stockType, int srNo)
            => oDbcontext.Tran6Set.FirstOrDefault(t => t.MasterCode1 == party && t.MasterCode2 == item && t.StockType == stockType && t.SrNo == srNo);
    }
}
