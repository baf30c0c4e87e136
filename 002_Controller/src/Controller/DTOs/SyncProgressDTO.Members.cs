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
        public object Phase { get; set; }
        public SyncRecordDTO Record { get; set; }
        public int RejCount { get; set; }
        public bool SaveCount { get; set; }
        public bool Saved { get; set; }
        public double Total { get; set; }
    }
}
