using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchListingTotalsDTO members the program reads and sets.
    /// </summary>
    public partial class VchListingTotalsDTO
    {
        public int ClearedCount { get; set; }
        public int TotalCount { get; set; }
        public int OverdueCount { get; set; }
        public decimal TotalBalance { get; set; }
        public int NACount { get; set; }
        public int PartialCount { get; set; }
        public int PdcCount { get; set; }
        public int PendingCount { get; set; }
        public int RegularCount { get; set; }
    }
}
