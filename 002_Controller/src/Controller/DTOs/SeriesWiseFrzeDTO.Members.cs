using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SeriesWiseFrzeDTO members the program reads and sets.
    /// </summary>
    public partial class SeriesWiseFrzeDTO
    {
        public DateTime FrzeDate { get; set; }
        public int SrNo { get; set; }
        public int VchSeriesCode { get; set; }
        public string VchSeriesName { get; set; }
        public int VchType { get; set; }
    }
}
