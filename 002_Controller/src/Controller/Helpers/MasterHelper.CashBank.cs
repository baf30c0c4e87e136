namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>A cash or bank account: under Cash-in-Hand, Bank Accounts or Bank O/D (the groups ifPartyCashBank adds to parties).</summary>
        public static bool ifCashBank(long code) => ifCash(code) || ifBank(code) || ifBankOD(code);
    }
}
