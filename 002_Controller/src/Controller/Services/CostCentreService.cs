using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;

namespace Controller.Services
{
    /// <summary>
    /// Cost centre allocation of the account vouchers' rows. Amounts are signed as the cost centre
    /// popup (FrmCCDetails) keeps them: debit negative, credit positive. Rows whose account keeps
    /// cost centres (AccountDTO.CostCenterApplicable) need allocations totalling the row's amount;
    /// the popup is asked for each row whose allocations do not.
    /// </summary>
    public static partial class CostCentreService
    {
        private const double Tolerance = 0.005;

        /// <summary>Copies of the voucher's account rows with AmtMainCur signed by AmountType (1 Dr negative, 2 Cr positive).</summary>
        public static List<AccDetail> ToSignedAmounts(List<AccDetail> accEntries)
        {
            var signed = new List<AccDetail>();
            if (accEntries == null) return signed;
            foreach (var a in accEntries)
            {
                if (a == null || CommonFnc.BlankStr(a.AccountName)) continue;
                signed.Add(new AccDetail
                {
                    AccountName = a.AccountName,
                    AmountType = a.AmountType,
                    AmtMainCur = a.AmountType == VoucherConstants.DEBIT ? -Math.Abs(a.AmtMainCur) : Math.Abs(a.AmtMainCur),
                    SrNo = a.SrNo,
                    tmpAccCode = a.tmpAccCode,
                    tmpAccMast = a.tmpAccMast,
                });
            }
            return signed;
        }

        private static bool keepsCostCentres(AccDetail row)
        {
            var mast = row.tmpAccMast;
            if (mast == null)
            {
                int code = row.tmpAccCode > 0 ? row.tmpAccCode : MasterHelper.MasterName2CodeIfExist(row.AccountName, (int)Constants.MasterType.Account);
                mast = code > 0 ? MasterHelper.getAccountDTO(code) : null;
            }
            return mast != null && mast.CostCenterApplicable;
        }

        private static bool sameAccount(CCDataDTO cc, AccDetail row)
            => string.Equals((cc.AccName ?? "").Trim(), (row.AccountName ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Asks the popup (account, signed amount, its current allocations, voucher type, inventory
        /// voucher) for every row that keeps cost centres and whose allocations do not total its
        /// amount, and puts the popup's rows in ccEntries in place of the old ones. False when the
        /// popup is cancelled.
        /// </summary>
        public static bool GetCCDetInVch(List<AccDetail> signedEntries, List<CCDataDTO> ccEntries, int vchType,
            Func<string, double, List<CCDataDTO>, int, bool, (bool, List<CCDataDTO>)> showPopup)
        {
            if (signedEntries == null || ccEntries == null) return true;
            foreach (var row in signedEntries)
            {
                if (!keepsCostCentres(row)) continue;
                var existing = ccEntries.Where(c => c != null && sameAccount(c, row)).ToList();
                if (existing.Count > 0 && Math.Abs(existing.Sum(c => c.AmtMainCur) - row.AmtMainCur) < Tolerance) continue;

                var (ok, rows) = showPopup(row.AccountName, row.AmtMainCur, existing, vchType, false);
                if (!ok) return false;
                ccEntries.RemoveAll(c => c != null && sameAccount(c, row));
                foreach (var cc in rows ?? new List<CCDataDTO>())
                {
                    if (cc == null) continue;
                    cc.AccName = row.AccountName;
                    cc.tmpAccCode = row.tmpAccCode;
                    cc.VchType = vchType;
                    ccEntries.Add(cc);
                }
            }
            return true;
        }

        /// <summary>
        /// Drops allocations of accounts no longer on the voucher and, with checkAmounts, those of
        /// accounts whose allocations no longer total the row's amount.
        /// </summary>
        public static void RemoveOrphanCCEntries(List<CCDataDTO> ccEntries, List<AccDetail> signedEntries, bool checkAmounts = true)
        {
            if (ccEntries == null) return;
            var rows = signedEntries ?? new List<AccDetail>();
            ccEntries.RemoveAll(c => c == null || !rows.Any(r => sameAccount(c, r)));
            if (!checkAmounts) return;
            foreach (var row in rows)
            {
                var mine = ccEntries.Where(c => sameAccount(c, row)).ToList();
                if (mine.Count > 0 && Math.Abs(mine.Sum(c => c.AmtMainCur) - row.AmtMainCur) >= Tolerance)
                    ccEntries.RemoveAll(c => sameAccount(c, row));
            }
        }
    }
}
