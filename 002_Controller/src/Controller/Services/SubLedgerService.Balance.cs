using System;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class SubLedgerService
    {
        /// <summary>
        /// Closing balance of a sub-ledger account (an account master) on the date, leaving out the voucher being
        /// edited (exclVchCode); negative = debit. dcType gets its side: -1 debit, 1 credit, 0 nil.
        /// </summary>
        public double GetSubAccClosingBals(int subAccCode, DateTime date, ref double dcType, long exclVchCode, bool doZero)
        {
            double balance = ServiceRegistry.Resolve<IInvoiceRepository>().getAccountBalance(subAccCode, date, exclVchCode, doZero);
            dcType = CommonFnc.IfZero(balance) ? 0 : (balance < 0 ? -1 : 1);
            return balance;
        }

        /// <summary>
        /// The amount in company currency decimals with " Dr"/" Cr" (CommonFnc.formatAmountWithDC).
        /// </summary>
        public string FormatAmountWithDC(double amount, int numWidth, bool forceNegative)
            => amount.formatAmountWithDC(numWidth, CompSettings.CurDecimal, forceNegative);
    }
}
