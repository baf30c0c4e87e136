using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchSeriesDTO members the program reads and sets.
    /// </summary>
    public partial class VchSeriesDTO
    {
        public string SeriesName { get; set; }
        public int VchSeriesCode { get; set; }
        public int VchType { get; set; }
    }
}
