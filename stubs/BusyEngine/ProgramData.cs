// What the legacy accounting engine's stand-in (a host program that is not rebuilt here) reads from what the program
// keeps. The engine reads these from the open company's data and the signed-in user's rights; the stand-in keeps
// none, so the program that opens a company (InfrastructureInitializer) hands in its own readers, as it hands in
// the stores of CFixedInterface1, and each answer below is worked out from them. None set: the answer is the empty
// one (nothing found, no right, false).
using System;
using System.Collections.Generic;

namespace BusyEngine
{
    public static partial class ProgramData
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
        /// <summary>Rebuilds the master name lists (HELP1) of the master type (0: all masters).</summary>
        public static Action<int> RegenHelp1;
        /// <summary>The code of the master of the type (name, master type) with the name; 0 when there is none.</summary>
        public static Func<string, int, int> MasterCode;
        /// <summary>How many masters and vouchers the open company holds.</summary>
        public static Func<long> MastersCount, VouchersCount;
        /// <summary>The user's right for a voucher type: action 0 to list it, 1 to add, 2 to modify, 3 to delete.</summary>
        public static Func<int, int, bool> VoucherRight;
        /// <summary>Whether the user may change the financial year, as master/voucher approval goes.</summary>
        public static Func<bool> CanChangeFYForApproval;
        /// <summary>Whether the user may open the GST configuration.</summary>
        public static Func<bool> CanConfigureGST;
        /// <summary>The branch a voucher series belongs to (the series' code); 0 when none.</summary>
        public static Func<long, long> SeriesBranch;
        /// <summary>
        /// Whether clearing dates go over the data sync: from this branch to its head office (branch 0: the configuration
        /// the branch keeps from its head office), or from the head office to the branch of the code (the head office's
        /// configuration of that branch).
        /// </summary>
        public static Func<long, bool> BankRecoSynced;
        /// <summary>
        /// Queues the clearing date kept for a voucher's entry of a bank account in the data-sync queue: record type (7 for
        /// the branch, 8 from this branch for its head office), branch, voucher type, series, voucher number, bank account;
        /// false when the voucher is not found or no clearing date of the account is kept.
        /// </summary>
        public static Func<int, long, int, int, string, int, bool> QueueBankReco;
        /// <summary>The folder under which the online (hosted) mode shows image paths.</summary>
        public static Func<string> ImagePathShownOnline;
        /// <summary>The tables of the company's data model.</summary>
        public static Func<IEnumerable<string>> CompanyTables;
        /// <summary>The size in bytes of a company's database of a financial year (its code, the starting year).</summary>
        public static Func<string, int, long> YearDataSize;

        /// <summary>The years of a company as the engine hands them: a 1-based collection.</summary>
        internal static Microsoft.VisualBasic.Collection Years(string compCode)
        {
            var years = new Microsoft.VisualBasic.Collection();
            foreach (int year in CompanyYears?.Invoke(compCode ?? "") ?? new int[0]) years.Add(year);
            return years;
        }
    }
}
