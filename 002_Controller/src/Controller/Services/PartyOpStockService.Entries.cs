using System.Collections.Generic;
using System.Linq;
using Controller.Helpers;
using Domain.Entities;

namespace Controller.Services
{
    // A party's opening stock of material receivable (voucher type 4) or returnable (11) as frmOrderOpDet edits it:
    // one Tran6 row per item (D1 stock, D2 alternate stock, D3 amount), kept under the voucher type as stock type.
    public partial class PartyOpStockService
    {
        /// <summary>The stock type the rows of the voucher type are kept under: the voucher type itself.</summary>
        public static int GetStockType(int vchType) => vchType;

        /// <summary>
        /// Refuses the rows when an item stands twice (the rows of an item are saved and removed together).
        /// </summary>
        public bool ValidateEntries(List<Tran6Entity> rows, ref string error)
        {
            var seen = new HashSet<int>();
            for (int i = 0; i < rows.Count; i++)
            {
                if (!seen.Add(rows[i].MasterCode2))
                {
                    error = "Item '" + MasterHelper.masterCode2NameIfExist(rows[i].MasterCode2) + "' is repeated at S.No. " + (i + 1) + ".";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the party's stored rows of the stock type (loaded, as the screen read them) with rows: the items
        /// loaded are removed, then every row is added. False with the reason in error when a row cannot be added.
        /// </summary>
        public bool SaveEntries(int partyCode, int stockType, List<Tran6Entity> loaded, List<Tran6Entity> rows, ref string error)
        {
            foreach (int itemCode in (loaded ?? new List<Tran6Entity>()).Select(t => t.MasterCode2).Distinct())
                partyOpStockRepository.Delete(partyCode, itemCode, stockType);
            foreach (Tran6Entity row in rows)
            {
                row.MasterCode1 = partyCode;
                row.StockType = (short)stockType;
                if (!partyOpStockRepository.Insert(row))
                {
                    error = "Stock of item '" + MasterHelper.masterCode2NameIfExist(row.MasterCode2) + "' could not be saved.";
                    return false;
                }
            }
            return true;
        }
    }
}
