using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SyncProgressDTO members the program reads and sets.
    /// </summary>
    public partial class SyncProgressDTO
    {
        public bool Done { get; set; }
        public Domain.Enums.SyncPhase Phase { get; set; }
        public SyncRecordDTO Record { get; set; }
        public long RejCount { get; set; }
        public long SaveCount { get; set; }
        public bool Saved { get; set; }
        public long Total { get; set; }
    }
}
