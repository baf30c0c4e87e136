using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// The data-freezing rules the screens ask before they save: a voucher date inside a frozen
    /// period (full freeze, or partial per voucher type / series), and the account-level freeze
    /// of balances (accounts or groups frozen up to a date). The configuration is read from
    /// CompSettings (FREEZE_INFO, FREEZE_INFO_COLL) as ReloadFreezeConfig loads it.
    /// </summary>
    public static partial class FreezingService
    {
        /// <summary>
        /// True when a voucher of this type and series dated <paramref name="date"/> falls in a
        /// frozen period; <paramref name="msg"/> then says up to when.
        /// </summary>
        public static bool IsDateFrozen(int vchType, int vchSeriesCode, DateTime date, out string msg)
        {
            msg = "";
            FreezeConfigDTO cfg = CompSettings.FREEZE_INFO ?? CompSettings.FreezConfig;
            if (cfg == null || !cfg.DataFreezed) return false;

            if (cfg.FreezeType == FreezeType.Full)
            {
                if (date.Date <= cfg.FreezeDate.Date)
                {
                    msg = frozenMsg(cfg.FreezeDate);
                    return true;
                }
                return false;
            }

            if (cfg.FreezeType != FreezeType.Partial || cfg.PartialFreezConfig == null) return false;
            if (!cfg.PartialFreezConfig.TryGetValue(vchType, out FreezeVchConfigDTO vchCfg) || vchCfg == null || !vchCfg.Frze)
                return false;

            if (vchCfg.FrzeType == PartialFreezeMode.ApplyOnSeries)
            {
                if (vchCfg.FrzeCol == null) return false;
                foreach (SeriesWiseFrzeDTO s in vchCfg.FrzeCol)
                {
                    // Series 0 means the caller does not know the series: any frozen series counts.
                    if (s == null || (vchSeriesCode != 0 && s.VchSeriesCode != vchSeriesCode)) continue;
                    if (date.Date <= s.FrzeDate.Date)
                    {
                        msg = frozenMsg(s.FrzeDate);
                        return true;
                    }
                }
                return false;
            }

            if (date.Date <= vchCfg.FrzeDate.Date)
            {
                msg = frozenMsg(vchCfg.FrzeDate);
                return true;
            }
            return false;
        }

        private static string frozenMsg(DateTime upTo) =>
            string.Format("Data has been frozen up to {0:dd-MM-yyyy}. Entries on or before this date can not be added, modified or deleted.", upTo);

        /// <summary>
        /// True when <paramref name="date"/> lies in the current financial year (on or after
        /// CurFY, within the year that begins on BegDate). Same rule as the screens' own check.
        /// </summary>
        public static bool ValidDateInCurFY(DateTime date, string dateTypeStr, out string errMsg)
        {
            errMsg = "";
            bool ret = date >= CompSettings.CurFY;
            if (ret)
            {
                CommonFnc.GetDayMonthYear(out int bDay, out int bMonth, out int bYear, CompSettings.BegDate, CompSettings.DateType);
                CommonFnc.GetDayMonthYear(out int dDay, out int dMonth, out int dYear, date, CompSettings.DateType);
                if (dYear == bYear) ret = dMonth >= bMonth;
                else if (dYear == bYear + 1) ret = dMonth < bMonth;
                else ret = false;
            }
            if (!ret)
            {
                if (date >= CompSettings.CurFY && date < CompSettings.BooksStart)
                    errMsg = string.Format("{0:dd-MM-yyyy} is before the books commencing date ( {1:dd-MM-yyyy} ).", date, CompSettings.BooksStart);
                else
                    errMsg = dateTypeStr + " is out of range in current financial year.";
            }
            return ret;
        }

        // ---------------- account-level freezing ----------------

        /// <summary>The account/group freeze rows, loaded once from the repository.</summary>
        private static IList<AccountFreezeEntryDTO> accountFreezeRows()
        {
            if (CompSettings.FREEZE_INFO_COLL == null)
            {
                var repo = ServiceRegistry.Resolve<IFreezingRepository>();
                CompSettings.FREEZE_INFO_COLL = repo.LoadAccountFreezeRows() ?? new List<AccountFreezeEntryDTO>();
            }
            return CompSettings.FREEZE_INFO_COLL;
        }

        private static AccountFreezeEntryDTO findAccountFreeze(int masterCode)
        {
            if (masterCode <= 0 || !CompSettings.DataFreezed4Account) return null;
            foreach (AccountFreezeEntryDTO e in accountFreezeRows())
                if (e != null && e.MasterCode == masterCode) return e;
            // A frozen group freezes the accounts and groups under it.
            foreach (AccountFreezeEntryDTO e in accountFreezeRows())
                if (e != null && e.MasterType == MasterConstants.AGRP_MAST && MasterHelper.ifChild(masterCode, e.MasterCode)) return e;
            return null;
        }

        /// <summary>
        /// True when the balance of the account or group <paramref name="masterCode"/> is frozen
        /// on <paramref name="date"/> (DateTime.MinValue: frozen at all). <paramref name="msg"/>
        /// then holds the reason.
        /// </summary>
        public static bool IsAccountBalanceFrozen(int masterCode, DateTime date, out string msg)
        {
            msg = "";
            AccountFreezeEntryDTO e = findAccountFreeze(masterCode);
            if (e == null) return false;
            if (date != DateTime.MinValue && date.Date > e.FrzeDate.Date) return false;
            string name = string.IsNullOrEmpty(e.MasterName) ? MasterHelper.masterCode2NameIfExist(masterCode) : e.MasterName;
            msg = string.Format("Balance of {0} has been frozen up to {1:dd-MM-yyyy}.", name, e.FrzeDate);
            return true;
        }

        /// <summary>True when any of the voucher's accounts is frozen on the voucher date.</summary>
        public static bool CheckVoucherAccountsFrozen(DateTime vchDate, IEnumerable<int> accCodes, out string msg)
        {
            msg = "";
            if (accCodes == null) return false;
            foreach (int code in accCodes)
                if (IsAccountBalanceFrozen(code, vchDate, out msg)) return true;
            return false;
        }

        /// <summary>
        /// Whether an account's group may change: not while account-level freezing is applied
        /// and the account has a balance or transactions.
        /// </summary>
        public static bool CanChangeGroup(bool balanceExists, out string msg)
        {
            msg = "";
            if (!CompSettings.DataFreezed4Account || !balanceExists) return true;
            msg = "Group can not be changed as Account level freezing is applied and balance / transactions exist for this account.";
            return false;
        }

        /// <summary>Whether an account master may be deleted: not while its balance is frozen.</summary>
        public static bool CanDeleteAccountMaster(int accCode, out string msg)
        {
            if (IsAccountBalanceFrozen(accCode, DateTime.MinValue, out msg))
            {
                msg = "Account can not be deleted. " + msg;
                return false;
            }
            msg = "";
            return true;
        }

        /// <summary>
        /// Whether an account master may be saved under account-level freezing: the opening
        /// balance of a frozen account (or of an account in a frozen group) may not change, and
        /// an account with a balance may not move into or out of a frozen group.
        /// </summary>
        public static bool CanSaveAccountMaster(bool modifyMode, int accCode, int newGroupCode, int oldGroupCode,
            double newOpBal, double oldOpBal, string oldGroupName, string newGroupName, ref string msg)
        {
            if (!CompSettings.DataFreezed4Account) return true;
            bool opBalChanged = !modifyMode ? newOpBal != 0 : Math.Abs(newOpBal - oldOpBal) > 0.0000001;
            bool groupChanged = modifyMode && newGroupCode != oldGroupCode;

            if (modifyMode && opBalChanged && IsAccountBalanceFrozen(accCode, DateTime.MinValue, out string accMsg))
            {
                msg = "Opening balance can not be changed. " + accMsg;
                return false;
            }
            if (opBalChanged && IsAccountBalanceFrozen(newGroupCode, DateTime.MinValue, out _))
            {
                msg = "Opening balance can not be changed as Account level freezing is applied in " + (newGroupName ?? "") + ".";
                return false;
            }
            if (groupChanged && (newOpBal != 0 || oldOpBal != 0))
            {
                if (oldGroupCode > 0 && IsAccountBalanceFrozen(oldGroupCode, DateTime.MinValue, out _))
                {
                    msg = "Group can not be changed as Account level freezing is applied in " + (oldGroupName ?? "") + ".";
                    return false;
                }
                if (IsAccountBalanceFrozen(newGroupCode, DateTime.MinValue, out _))
                {
                    msg = "Group can not be changed as Account level freezing is applied in " + (newGroupName ?? "") + ".";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the rows of the account-balance freeze grid before they are saved: each row
        /// names an account or group, its date lies in the current financial year, and no master
        /// appears twice. On failure <paramref name="errMsg"/> says why and
        /// <paramref name="errRow"/> is the 0-based row.
        /// </summary>
        public static bool ValidateAccountBalanceFreeze(IList<AccountFreezeEntryDTO> entries, ref string errMsg, ref int errRow)
        {
            if (entries == null) return true;
            var seen = new HashSet<int>();
            for (int i = 0; i < entries.Count; i++)
            {
                AccountFreezeEntryDTO e = entries[i];
                if (e == null || e.MasterCode <= 0)
                {
                    errMsg = "Row No. - " + (i + 1) + " : Account / Group is not valid.";
                    errRow = i;
                    return false;
                }
                if (!ValidDateInCurFY(e.FrzeDate, "Date", out string fyErr))
                {
                    errMsg = "Row No. - " + (i + 1) + " : " + fyErr;
                    errRow = i;
                    return false;
                }
                if (!seen.Add(e.MasterCode))
                {
                    errMsg = "Row No. - " + (i + 1) + " : " + (e.MasterName ?? "") + " is repeated.";
                    errRow = i;
                    return false;
                }
            }
            return true;
        }
    }
}
