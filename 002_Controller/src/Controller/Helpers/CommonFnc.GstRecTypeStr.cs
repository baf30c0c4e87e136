using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Text of GST nature p_Num of an account voucher (the table the account voucher screens keep as
        /// their own gstRecTypeNum2Str; screens without that view model read it here). Code 0 reads
        /// "Not Applicable" for receipt, journal, debit/credit note and payment vouchers and
        /// "Not Applicable/Non-GST" for others; unknown codes give "".
        /// </summary>
        public static string gstRecTypeNum2Str(int p_Num, int p_VchType = 0)
        {
            switch (p_Num)
            {
                case 54: return "Cr. Note Received against Purchase";
                case 52: return "Cr. Note Issued against Sale";
                case 53: return "Dr. Note Received against Purchase";
                case 51: return "Dr. Note Issued against Sale";
                case 0:
                    if (p_VchType == VoucherConstants.RECEIPT || p_VchType == VoucherConstants.DR_NOTE ||
                        p_VchType == VoucherConstants.CR_NOTE || p_VchType == VoucherConstants.JOURNAL ||
                        p_VchType == VoucherConstants.PAYMENT)
                        return "Not Applicable";
                    return "Not Applicable/Non-GST";
                case 56: return "Advance Receipt";
                case 57: return "Refund against Advance Receipt";
                case 1: return "GST Payment to Government";
                case 2: return "GST Tax Adjustments";
                case 61: return "Consolidated RCM Payable";
                case 62: return "RCM Expense";
                case 63: return "Registered Expense (B2B)";
                case 65: return "Exempt Expense";
                case 66: return "Tax Paid Expense (B2C)";
                case 67: return "Advance Payment to Unreg. Dealer";
                case 68: return "Refund against Advance Payment";
                case 70: return "Composition Expense";
                case 71: return "Non-GST Expense";
                case 106: return "Payment against Reverse Charge Invoices";
                default: return "";
            }
        }
    }
}
