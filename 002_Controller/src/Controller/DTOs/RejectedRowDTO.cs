/*
 * Describes one rejected record by its user, ids, reason and section. RejectedAt is nullable, so
 * the time may be missing.
 */
using System;

namespace Controller.DTOs
{
    public partial class RejectedRowDTO
    {
        public long   UserID;
        public int    StockitemID;
        public int    EntityType;
        public string RecordID;
        public string RecordName;
        public string Reason;
        public DateTime? RejectedAt;
        public string SectionHeader;
    }
}
