namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// A group whose balance is normally a debit, so a new account's opening balance defaults to
        /// "D" (CustomerMast, frmBranchwiseOpBal): fixed assets, cash, bank, debtors and expenses.
        /// </summary>
        public static bool ifSeemsToBeAsset(long grpCode) =>
            ifFixedAsset(grpCode) || ifCash(grpCode) || ifBank(grpCode) ||
            ifChild(grpCode, GRP_SUNDRY_DEBTORS) || ifExpense(grpCode);

        /// <summary>
        /// A group whose balance is normally a credit, so the default is "C": creditors, bank O/D,
        /// capital, loans and duties &amp; taxes.
        /// </summary>
        public static bool ifSeemsToBeLiability(long grpCode) =>
            ifChild(grpCode, GRP_SUNDRY_CREDITORS) || ifBankOD(grpCode) || ifCapital(grpCode) ||
            ifLoan(grpCode) || ifDutiesTaxes(grpCode);
    }
}
