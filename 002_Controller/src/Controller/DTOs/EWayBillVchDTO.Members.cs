using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The EWayBillVchDTO members the program reads and sets.
    /// </summary>
    public partial class EWayBillVchDTO
    {
        public string PartyName { get; set; }
        public int VchCode { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public string VchSeries { get; set; }
        public int VchTypeCode { get; set; }
    }
}
