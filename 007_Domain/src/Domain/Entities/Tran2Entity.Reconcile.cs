using System;

namespace Domain.Entities
{
    /// <summary>
    /// The ledger reconciliation of a voucher line (F4 in the ledger): whether it is reconciled, the
    /// remarks and the date it was reconciled on.
    /// </summary>
    public partial class Tran2Entity
    {
        public bool Reconciled { get; set; }
        public string ReconRemarks { get; set; }
        public DateTime? ReconDate { get; set; }
    }
}
