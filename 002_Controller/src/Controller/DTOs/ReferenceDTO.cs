/*
 * Describes one bill reference row. It records the transaction and detail it belongs to, the
 * ledger, amounts in base and foreign currency with exchange rates, the original reference
 * details, and pricing data. No field is initialized, so numbers start at zero, strings and
 * TransactionDetails at null, and dates at DateTime.MinValue.
 */
using System;
using System.Net.Http;

namespace Controller.DTOs
{
    public partial class ReferenceDTO
    {
        /// <summary>
        /// TransactionId (int) and TransactionID (long) are distinct fields because C# names are
        /// case-sensitive, so setting one leaves the other unchanged.
        /// </summary>
        public int TransactionId;
        public int TransactionDetailId;
        public string TransactionDetailAltUID;
        public DateTime roi_VoucherDate;
        public DateTime TransactionDate;
        /// <summary>
        /// AmountCurr, Amount and ExchRate are stored separately, and nothing here derives one from
        /// another.
        /// </summary>
        public double AmountCurr;
        public double Amount;
        public int CrDr;
        public long LedgerId;
        public int LedgerCCId;
        public double ExchRate;
        public double TransactionExchRate;
        public double AdvanceAdjusted;
        public DateTime OriginalReferenceDate;
        public int LedgerOrderId;
        public string OriginalRefNo;
        public int OriginalBillId;
        public double OriginalAmount;
        public double OriginalAmountCurr;
        public string OriginalLedgerAltId;
        public string OriginalLedgerName;
        public long OriginalLedgerId;
        public int RefTypeId;
        public string LedgerName;
        public string LedgerAltId;
        public long MaterialCentreIdFlg;
        public double RateOfInterest;
        public double TotalExcisableAmtCurr;
        public double TotalExcisableAmt;
        public long ParticularsID;
        public double ForPercentCalc;
        public DateTime BaseTransactionDate;
        public long VoucherNoOrdering;
        public long TransactionID;
        public long StockGroupID;
        public long BaseTransactionTypeID;
        public long GSTRTransactionTypeID;
        public double PriceRate;
        public double TotalPODocCentsQty;
        public double PriceRateMrp;
        public long BaseTransactionMasterID;
        public string transprefix_nocounter;
        public int ForPayTermReset;
        public string BaseTransactionAltId;
        public double lf_InningInvoiceAmt;
        public string VoucherNo;
        public string Narration;
        public string VoucherTypeName;
        public long LastTransactionID;
        public double AmountDiff;
        public string BaseTransactionNo;
        public long BillRefId;
        public long VoucherTypeId;
        public long MRIReferenceId;
        /// <summary>
        /// It is declared as object, so any value fits and a reader must cast it.
        /// </summary>
        public object TransactionDetails;
        public int LedgerAltCodeInt;
        public double InterestBalance;
        public long BaseTransactionDetailID;
    }
}
