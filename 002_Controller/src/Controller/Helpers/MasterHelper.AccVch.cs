using System.Collections.Generic;
using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Account group tests and the save scope the account vouchers use. Sale and purchase ledgers
    /// are found like the other reserved groups with no code of their own (underNamedGroup):
    /// income covers the sales accounts and the direct and indirect income groups, expense covers
    /// the purchase accounts and the expense groups. Within a save scope (beginSaveScope ..
    /// clearSaveScope) each group test is worked out once per account.
    /// </summary>
    public static partial class MasterHelper
    {
        private static Dictionary<string, bool> saveScopeCache;

        public static void beginSaveScope() => saveScopeCache = new Dictionary<string, bool>();

        public static void clearSaveScope() => saveScopeCache = null;

        private static bool scoped(string test, long code, System.Func<long, bool> work)
        {
            if (saveScopeCache == null) return work(code);
            string key = test + ":" + code;
            if (!saveScopeCache.TryGetValue(key, out bool result))
            {
                result = work(code);
                saveScopeCache[key] = result;
            }
            return result;
        }

        /// <summary>An account (or group) under the sales accounts or an income group.</summary>
        public static bool ifSaleIncome(long code) => scoped("SI", code, c =>
            underNamedGroup(c, "Sales Accounts") || underNamedGroup(c, "Income (Direct/Opr.)") || underNamedGroup(c, "Income (Indirect)"));

        /// <summary>An account (or group) under the purchase accounts or an expense group.</summary>
        public static bool ifPurchaseExpense(long code) => scoped("PE", code, c =>
            underNamedGroup(c, "Purchase Accounts") || underNamedGroup(c, "Expenses (Direct/Mfg.)") || ifExpense(c));

        /// <summary>The PAN check on sales and receipts applies to parties (accounts under debtors or creditors).</summary>
        public static bool ifPANApplicable(long grpCode) => scoped("PAN", grpCode, ifParty);

        /// <summary>
        /// True when a master of the type has this name; exactName gets the name as the master
        /// spells it (the given text when there is none).
        /// </summary>
        public static bool MasterNameExist(string name, int masterType, out string exactName)
        {
            int code = MasterName2CodeIfExist(name, masterType);
            exactName = code != 0 ? masterCode2NameIfExist(code) : name;
            return code != 0;
        }

        public static bool MasterNameExist(string name, MasterType masterType, out string exactName)
            => MasterNameExist(name, (int)masterType, out exactName);

        /// <summary>
        /// False, with the message in error, when a non-blank account name of the voucher's rows is
        /// no account master.
        /// </summary>
        public static bool ValidateAccVchAccountsExist(IEnumerable<string> accountNames, out string error)
        {
            error = "";
            var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            foreach (string name in accountNames)
            {
                if (CommonFnc.BlankStr(name) || !seen.Add(name.Trim())) continue;
                if (MasterName2CodeIfExist(name, (int)MasterType.Account) == 0)
                {
                    error = "Account '" + name.Trim() + "' does not exist.";
                    return false;
                }
            }
            return true;
        }
    }
}
