namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>A party (under Sundry Debtors / Creditors) or a loan account (Loans (Liability), Bank O/D).</summary>
        public static bool ifPartyLoan(long code) => ifParty(code) || ifLoan(code);
    }
}
