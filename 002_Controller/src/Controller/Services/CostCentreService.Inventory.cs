using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>How a voucher type takes cost centres: not at all, or over the whole voucher's value (inventory vouchers).</summary>
    public enum CCVchMode
    {
        CC_NONE = 0,
        CC_FULL = 1,
    }

    public static partial class CostCentreService
    {
        /// <summary>
        /// The cost-centre mode of a voucher type: with cost centres kept, the vouchers that consume and generate
        /// stock (stock journal, production, unassemble) allocate their whole value; the account vouchers allocate
        /// per account row (GetCCDetInVch), and other types take none.
        /// </summary>
        public static CCVchMode GetModeForVchType(int vchType)
        {
            if (!CompSettings.CostCentres) return CCVchMode.CC_NONE;
            return vchType == VoucherConstants.STOCK_JOURNAL || vchType == VoucherConstants.PRODUCTION || vchType == VoucherConstants.UNASSEMBLE
                ? CCVchMode.CC_FULL : CCVchMode.CC_NONE;
        }

        /// <summary>
        /// Asks the popup (no account, the consumed total, the current allocations, voucher type, inventory voucher,
        /// the generated total) for the allocation of an inventory voucher and puts its rows in ccEntries in place of
        /// the old ones. Nothing is asked when both totals are zero. False when the popup is cancelled.
        /// </summary>
        public static bool GetCCInputForInvVch(List<CCDataDTO> ccEntries, double liabTotal, double assetTotal, int vchType,
            Func<string, double, List<CCDataDTO>, int, bool, double, (bool saved, List<CCDataDTO> newRows)> showPopup)
        {
            if (ccEntries == null) return true;
            if (Math.Abs(liabTotal) < Tolerance && Math.Abs(assetTotal) < Tolerance) return true;
            var (ok, rows) = showPopup("", liabTotal, ccEntries.Where(c => c != null).ToList(), vchType, true, assetTotal);
            if (!ok) return false;
            ccEntries.Clear();
            foreach (var cc in rows ?? new List<CCDataDTO>())
            {
                if (cc == null) continue;
                cc.VchType = vchType;
                ccEntries.Add(cc);
            }
            return true;
        }
    }
}
