namespace Controller.Services
{
    /// <summary>
    /// Outcome of queuing bank reconciliation entries in a bulk voucher sync, as the bulk sync screen reports it.
    /// </summary>
    public partial class BulkBankRecoResult
    {
        public bool Success { get; set; }
        public string ErrMsg { get; set; }
        public int EntriesQueued { get; set; }
        /// <summary>Entries left out because the user has no sync right for them.</summary>
        public int SkippedNoRight { get; set; }
        /// <summary>Entries left out because their series is outside the branch's voucher-series group.</summary>
        public int SkippedNotInGroup { get; set; }
    }
}
