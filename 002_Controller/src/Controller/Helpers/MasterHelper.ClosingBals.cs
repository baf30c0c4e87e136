using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Closing balance of an account on the date, leaving out the voucher being edited (exclVchCode);
        /// negative = debit. dcType gets its side: -1 debit, 1 credit, 0 nil (as SubLedgerService.GetSubAccClosingBals).
        /// appendBalType is taken for the callers that pass it; the figure is the same either way.
        /// </summary>
        public static double getAccClosingBals(long accCode, DateTime date, ref double dcType, long exclVchCode, bool doZero, bool appendBalType = false)
        {
            double balance = ServiceRegistry.Resolve<IInvoiceRepository>().getAccountBalance(accCode, date, exclVchCode, doZero);
            dcType = CommonFnc.IfZero(balance) ? 0 : (balance < 0 ? -1 : 1);
            return balance;
        }

        /// <summary>
        /// Closing balance of an account in the branch on the date, leaving out the voucher being edited.
        /// includeAll / exclVchCode go to the repository; doZero and the last code are taken for the callers that pass them.
        /// </summary>
        public static double getAccClosingBalForBranch(long accCode, long branchCode, DateTime date, long exclVchCode, bool includeAll, bool doZero, long otherCode = 0L)
        {
            return repository().getAccClosingBalForBranchTransBal((int)accCode, date, includeAll, exclVchCode, new List<int> { (int)branchCode });
        }

        /// <summary>
        /// Closing balance of an account in the currency (returned) and in company currency (baseBal), on the
        /// date, leaving out the voucher being edited.
        /// </summary>
        public static double getAccClosingBalForCur(long accCode, long curCode, DateTime date, ref double baseBal, long exclVchCode, long otherCode1 = 0L, long otherCode2 = 0L)
        {
            (double main, double cur) = repository().getAccClosingBalForCurTransBal((int)accCode, (int)curCode, date, exclVchCode);
            baseBal = main;
            return cur;
        }

        /// <summary>
        /// Closing balance of an account in the branch and currency (returned) and in company currency
        /// (baseBal), on the date, leaving out the voucher being edited.
        /// </summary>
        public static double getAccClosingBalForBranchAndCur(long accCode, long branchCode, long curCode, DateTime date, ref double baseBal, long exclVchCode, bool includeAll, long otherCode = 0L)
        {
            (double main, double cur) = repository().getAccClosingBalForBranchAndCurTransBal((int)accCode, date, exclVchCode, new List<int> { (int)branchCode }, includeAll, (int)curCode);
            baseBal = main;
            return cur;
        }

        /// <summary>A party, or a loan account that is not a bank O/D account.</summary>
        public static bool ifPartyLoanWithoutBankOD(long code) => ifParty(code) || (ifLoan(code) && !ifBankOD(code));
    }
}
