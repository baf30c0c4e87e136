using System;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Where a salesman's commission is debited in sales (voucher type 9) or purchases (2): 0 an account
        /// specified in the salesman master (its debit account box is then filled), 1 the party of the voucher,
        /// 2 the voucher's sales / purchase account.
        /// </summary>
        public static string getBrokerageDebitAccFromNum2Str(int mode, int vchType)
        {
            switch (mode)
            {
                case 1: return "Party A/c";
                case 2: return vchType == VoucherConstants.PURCHASE ? "Purchase A/c" : "Sales A/c";
                default: return "Specified A/c";
            }
        }

        /// <summary>The code of a name getBrokerageDebitAccFromNum2Str gives (either voucher type); an unknown name gives 0.</summary>
        public static int getBrokerageDebitAccFromStr2Num(string name)
        {
            string n = (name ?? "").Trim();
            for (int mode = 1; mode <= 2; mode++)
                if (string.Equals(n, getBrokerageDebitAccFromNum2Str(mode, VoucherConstants.SALE), StringComparison.OrdinalIgnoreCase)
                    || string.Equals(n, getBrokerageDebitAccFromNum2Str(mode, VoucherConstants.PURCHASE), StringComparison.OrdinalIgnoreCase))
                    return mode;
            return 0;
        }
    }
}
