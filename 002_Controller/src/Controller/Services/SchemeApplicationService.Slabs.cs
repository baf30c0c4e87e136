using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    // Voucher-level scheme slabs and the scheme discount added to an item's compound discount.
    public partial class SchemeApplicationService
    {
        /// <summary>The scheme's compound discount stacked after the item's own ("10" and "5" give "10+5").</summary>
        public static string AppendSMDiscInCompDisc(string itemCompDisc, string schemeCompDisc)
        {
            if (Helpers.CommonFnc.BlankCompDiscStr(itemCompDisc)) return schemeCompDisc ?? "";
            if (Helpers.CommonFnc.BlankCompDiscStr(schemeCompDisc)) return itemCompDisc;
            return itemCompDisc + "+" + schemeCompDisc;
        }

        /// <summary>
        /// Position of the slab that fits the voucher amount best: of the slabs whose condition holds
        /// (basis 1: slab amount at least the voucher amount, basis 2: below it), the one whose amount is
        /// nearest; -1 when none holds.
        /// </summary>
        public int GetVchSMBestMatchPos(double amt, List<SchemeDetailDTO> details)
        {
            int best = -1;
            double bestGap = double.MaxValue;
            for (int i = 0; i < (details?.Count ?? 0); i++)
            {
                var d = details[i];
                if (d == null) continue;
                bool holds = (d.Basis == 1 && d.Amount >= amt) || (d.Basis == 2 && d.Amount < amt);
                double gap = Math.Abs(d.Amount - amt);
                if (holds && gap < bestGap)
                {
                    best = i;
                    bestGap = gap;
                }
            }
            return best;
        }
    }
}
