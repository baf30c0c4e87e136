/*
 * Reports sync progress: the current phase and record, skip and abort flags, and long counts of
 * processed, successful and skipped records.
 */
using Domain.Enums;

namespace Controller.DTOs
{
    public partial class SyncProgressDTO
    {
        public SyncPhase arnPhase { get; set; }
        public SyncRecordDTO arnRecord { get; set; }
        public bool arnSkipped { get; set; }
        public bool IsDBEntryAborted { get; set; }
        public long arnProcessed { get; set; }
        public long arnSuccessCount { get; set; }
        public long arnSkippedCount { get; set; }
    }
}
