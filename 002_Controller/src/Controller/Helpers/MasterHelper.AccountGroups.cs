using System.Collections.Generic;

namespace Controller.Helpers
{
    /// <summary>
    /// What an account group is, by the reserved group it lies under (ifChild walks the parents):
    /// 104 Fixed Assets, 109 expenses, 111 Cash-in-Hand, 112 Bank Accounts, 128 Bank O/D (codes as
    /// CustomerMast, the voucher screens and the dashboard use them). Groups the program names by
    /// no code are found by their reserved name. Also the ledger type texts and state names of the
    /// account master.
    /// </summary>
    public static partial class MasterHelper
    {
        public const int GRP_FIXED_ASSETS = 104;
        public const int GRP_EXPENSES = 109;
        public const int GRP_CASH = 111;
        public const int GRP_BANK = 112;
        public const int GRP_BANK_OD = 128;

        private static bool underNamedGroup(long code, string groupName)
        {
            long grp = MasterName2CodeIfExist(groupName, (int)MasterTypes.Group);
            return grp != 0 && ifChild(code, grp);
        }

        public static bool ifBank(long code) => ifChild(code, GRP_BANK);
        public static bool ifBankOD(long code) => ifChild(code, GRP_BANK_OD);
        public static bool ifCash(long code) => ifChild(code, GRP_CASH);
        public static bool ifFixedAsset(long code) => ifChild(code, GRP_FIXED_ASSETS);
        public static bool ifExpense(long code) => ifChild(code, GRP_EXPENSES) || underNamedGroup(code, "Expenses (Indirect/Admn.)");
        public static bool ifCapital(long code) => underNamedGroup(code, "Capital Account");
        public static bool ifLoan(long code) => ifBankOD(code) || underNamedGroup(code, "Loans (Liability)");
        public static bool ifDutiesTaxes(long code) => underNamedGroup(code, "Duties & Taxes");
        public static bool ifPartyCashBank(long code) => ifParty(code) || ifCash(code) || ifBank(code) || ifBankOD(code);

        /// <summary>Bills are kept bill by bill for parties (Sundry Debtors and Creditors).</summary>
        public static bool ifBillByBillApplicable(long code) => ifParty(code);

        private static readonly string[] ledgerTypeTexts = { "General Ledger", "Sub Ledger" };

        /// <summary>Type of ledger: 0 general, 1 sub ledger.</summary>
        public static string getLedgerTypeStr(int ledgerType) => ledgerType >= 0 && ledgerType < ledgerTypeTexts.Length ? ledgerTypeTexts[ledgerType] : "";
        public static string GetLedgerTypeStr(int ledgerType) => getLedgerTypeStr(ledgerType);
        public static int GetLedgerTypeNum(string text) => string.Equals((text ?? "").Trim(), ledgerTypeTexts[1], System.StringComparison.OrdinalIgnoreCase) ? 1 : 0;

        public static string getDealerStr4GST(int dealerType) => CommonFnc.getDealerStr(dealerType);

        public static string getStateName(long stateCode) => CommonFnc.stateCode2Name(stateCode);
    }
}
