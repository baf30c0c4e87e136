// What the legacy accounting engine's stand-in (a host program that is not rebuilt here) reads from what the program
// keeps. The engine reads these from the open company's data and the signed-in user's rights; the stand-in keeps
// none, so the program that opens a company (InfrastructureInitializer) hands in its own readers, as it hands in
// the stores of CFixedInterface1, and each answer below is worked out from them. None set: the answer is the empty
// one (nothing found, no right, false).
using System;
using System.Collections.Generic;

namespace BusyEngine
{
    public static class ProgramData
    {
        /// <summary>A company setting by the engine's member name (IntelliSenseType, CurDecimal, QtyDecimal, MCAtItemLevel).</summary>
        public static Func<string, object> CompanySetting;
        /// <summary>Whether the open company has a database for the financial year (its starting year).</summary>
        public static Func<int, bool> FinancialYearExists;
        /// <summary>The starting year of the open financial year.</summary>
        public static Func<int> OpenFinancialYear;
        /// <summary>The financial years of a company (its code; empty for the open company).</summary>
        public static Func<string, IEnumerable<int>> CompanyYears;
        /// <summary>Whether a master of the type other than the given code has the text as its name or alias.</summary>
        public static Func<int, string, long, bool> MasterNameOrAliasExists;
        /// <summary>The name of a master by its code; empty when there is none.</summary>
        public static Func<long, string> MasterName;
        /// <summary>How many masters and vouchers the open company holds.</summary>
        public static Func<long> MastersCount, VouchersCount;
        /// <summary>The user's right for a voucher type: action 0 to list it, 1 to add, 2 to modify, 3 to delete.</summary>
        public static Func<int, int, bool> VoucherRight;
        /// <summary>Whether the user may change the financial year, as master/voucher approval goes.</summary>
        public static Func<bool> CanChangeFYForApproval;
        /// <summary>Whether the user may open the GST configuration.</summary>
        public static Func<bool> CanConfigureGST;

        /// <summary>The years of a company as the engine hands them: a 1-based collection.</summary>
        internal static Microsoft.VisualBasic.Collection Years(string compCode)
        {
            var years = new Microsoft.VisualBasic.Collection();
            foreach (int year in CompanyYears?.Invoke(compCode ?? "") ?? new int[0]) years.Add(year);
            return years;
        }
    }
}
