using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Lists and choice names of the report option screens.
    /// </summary>
    public partial class OtherServices
    {
        /// <summary>Stock of the stock type option (680): opening 1, closing 2.</summary>
        public enum StockType
        {
            OpeningStk = 1,
            ClosingStk = 2,
        }

        /// <summary>Detail of the detail type option (681): balance only 1, detailed 2.</summary>
        public enum DetailType
        {
            BalanceOnly = 1,
            Detailed = 2,
        }

        // Post-dated cheque entries to include: all (0), pending (1), post dated (2).
        private static readonly string[] PDCEntryTypeNames = { "All", "Pending", "Post Dated Entries" };

        public static string getPDCEntryTypeNo2Str(int type) => type >= 0 && type < PDCEntryTypeNames.Length ? PDCEntryTypeNames[type] : PDCEntryTypeNames[0];

        public static int getPDCEntryTypeStr2No(string name)
        {
            int i = Array.FindIndex(PDCEntryTypeNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        /// <summary>Full name of a calendar month (1-12); the second argument is the date type the callers pass (0).</summary>
        public string GetFullMonthStr(int month, int dateType = 0) => CommonFnc.GetFullMonthStr(month);

        /// <summary>Names of the current user's series of a voucher type.</summary>
        public static List<string> getVchSeriesNames(int vchType) => getVchSeriesNamesInGroup(vchType, 0);

        /// <summary>Names of the masters of a type (under group grpCode; all of them when 0).</summary>
        public static List<string> getMasterNamesList(int masterType, int grpCode)
        {
            return (masterRepository().getMastersNameList(masterType, grpCode, 0, 0) ?? new List<(string, int)>())
                .Select(m => m.Item1).ToList();
        }

        /// <summary>Names of the master series groups.</summary>
        public static List<string> getMasterSeriesGroupNames() => getMasterNamesList(MasterConstants.MAST_SERIES_GRP_MAST, 0);
    }
}
