using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// Merging the sub-details of two voucher rows of the same item when the voucher consolidates them (the stock
    /// journal): removed is the row that goes, kept the row that stays. Entries of the same batch / parameter set /
    /// BCN add up their quantities and amounts; the others are appended, and the serial numbers are renumbered.
    /// </summary>
    public partial class OtherServices
    {
        private static bool sameText(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        public static List<BatchReference> consolidateBatch(ItemDetail removed, ItemDetail kept)
        {
            var result = new List<BatchReference>(kept?.tmpItemBatchesDet ?? new List<BatchReference>());
            foreach (var b in removed?.tmpItemBatchesDet ?? new List<BatchReference>())
            {
                var same = result.FirstOrDefault(r => sameText(r.BatchNo, b.BatchNo) && r.MCCode == b.MCCode);
                if (same == null)
                {
                    result.Add(b);
                    continue;
                }
                same.Qty += b.Qty;
                same.QtyAltUnit += b.QtyAltUnit;
                same.Value1 += b.Value1;
                same.Value2 += b.Value2;
                same.TotalAmt += b.TotalAmt;
            }
            for (int i = 0; i < result.Count; i++) result[i].SrNo = i + 1;
            return result;
        }

        public static List<ItemSerialNoDataDTO> consolidateItemSrNo(ItemDetail removed, ItemDetail kept)
        {
            var result = new List<ItemSerialNoDataDTO>(kept?.ItemSerialNoDet ?? new List<ItemSerialNoDataDTO>());
            result.AddRange(removed?.ItemSerialNoDet ?? new List<ItemSerialNoDataDTO>());
            return result;
        }

        private static List<ParamStockDetails> paramRows(ItemDetail row) =>
            (row?.MultiParamStockDet ?? new List<object>()).OfType<ParamStockDetails>().ToList();

        private static List<ParamStockDetails> mergeParamRows(ItemDetail removed, ItemDetail kept, Func<ParamStockDetails, ParamStockDetails, bool> same)
        {
            var result = paramRows(kept);
            foreach (var p in paramRows(removed))
            {
                var match = result.FirstOrDefault(r => same(r, p));
                if (match == null)
                {
                    result.Add(p);
                    continue;
                }
                match.MainQty += p.MainQty;
                match.AltQty += p.AltQty;
                match.Amount += p.Amount;
                match.NettAmount += p.NettAmount;
            }
            for (int i = 0; i < result.Count; i++) result[i].SrNo = i + 1;
            return result;
        }

        public static List<ParamStockDetails> consolidateParams(ItemDetail removed, ItemDetail kept) =>
            mergeParamRows(removed, kept, (a, b) => sameText(a.Param1, b.Param1) && sameText(a.Param2, b.Param2) && sameText(a.Param3, b.Param3)
                && sameText(a.Param4, b.Param4) && sameText(a.Param5, b.Param5) && a.MCCode == b.MCCode);

        public static List<ParamStockDetails> consolidateBCN(ItemDetail removed, ItemDetail kept) =>
            mergeParamRows(removed, kept, (a, b) => sameText(a.BCN, b.BCN) && a.MCCode == b.MCCode);
    }
}
