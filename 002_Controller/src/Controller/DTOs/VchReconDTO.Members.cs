using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchReconDTO members the program reads and sets.
    /// </summary>
    public partial class VchReconDTO
    {
        public long AutoVchNo { get; set; }
        public int NumberingType { get; set; }
        public string OldVchNo { get; set; }
        public string ProposedVchNo { get; set; }
        public object SourceVchData { get; set; }
        public long VchSeriesCode { get; set; }
    }
}
