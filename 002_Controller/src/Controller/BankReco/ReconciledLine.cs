using System;
using System.Collections.Generic;

namespace Controller.BankReco
{
    /// <summary>
    /// A statement line that a voucher was reconciled on (the AI bank-reconciliation listing): the voucher, the
    /// day and amount it cleared on, the line's key (BankRecoLineMemory.LineKey) and where it was seen.
    /// Source is "save" for a line remembered when the user saved it, "seen" for one only shown reconciled.
    /// </summary>
    public class ReconciledLine
    {
        public int VchCode { get; set; }
        public DateTime ClearDate { get; set; }
        public decimal Amount { get; set; }
        public string LineKey { get; set; }
        public string StatementId { get; set; }
        public long TxnId { get; set; }
        public string Source { get; set; }
    }

    /// <summary>Where the reconciled lines of a bank account are kept, one line per voucher.</summary>
    public interface IReconciledLineStore
    {
        /// <summary>The kept lines by voucher code.</summary>
        Dictionary<int, ReconciledLine> Load();

        /// <summary>Keeps the lines, each in place of the line its voucher had.</summary>
        void Remember(IEnumerable<ReconciledLine> lines);

        /// <summary>Drops the lines of the vouchers.</summary>
        void Forget(IEnumerable<int> vchCodes);
    }
}
