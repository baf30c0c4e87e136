using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The queued records of one branch that the head office applies in one run (masters first, then vouchers,
    /// in queue order).
    /// </summary>
    public partial class SyncBatchDTO
    {
        public long BranchCode { get; set; }
        public List<SyncRecordDTO> Records { get; } = new List<SyncRecordDTO>();
    }
}
