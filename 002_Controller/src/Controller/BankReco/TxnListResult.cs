using System.Collections.Generic;

namespace Controller.BankReco
{
    /// <summary>
    /// The statement's transactions as the AI bank-reconciliation service lists them (the listing's ApplyTxns).
    /// Field names are those of the service's JSON.
    /// </summary>
    public class TxnListResult
    {
        public string statement_id { get; set; }
        /// <summary>True when the service could not give every transaction of the statement.</summary>
        public bool partial_load { get; set; }
        public decimal? total_deposit { get; set; }
        public decimal? total_withdrawal { get; set; }
        public List<BankTxn> txns { get; set; }
    }

    /// <summary>One statement transaction; status "cleared" when it is matched to matched_voucher.</summary>
    public class BankTxn
    {
        public long txn_id { get; set; }
        public string status { get; set; }
        public string transaction_date { get; set; }
        public string narration { get; set; }
        public string chq_ref_no { get; set; }
        public decimal? deposit { get; set; }
        public decimal? withdrawl { get; set; }
        public MatchedVoucher matched_voucher { get; set; }
    }

    /// <summary>The voucher the service matched or suggests for a transaction.</summary>
    public class MatchedVoucher
    {
        public long? vch_primary_key { get; set; }
        /// <summary>The voucher code in the books, as the vouchers were sent.</summary>
        public string vch_id { get; set; }
        /// <summary>As the vouchers were sent: "receipt", "payment", ...</summary>
        public string vch_type { get; set; }
        public string vch_date { get; set; }
        public string party_name { get; set; }
        public decimal? amount { get; set; }
        public string reference_no { get; set; }
    }

    /// <summary>The counts of the service's reconcile call (the listing's ApplyReconcile).</summary>
    public class ReconcileResult
    {
        public int total { get; set; }
        public int cleared { get; set; }
        public int uncleared { get; set; }
        public int uncleared_with_recom { get; set; }
    }
}
