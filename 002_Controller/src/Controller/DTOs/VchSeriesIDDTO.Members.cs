using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchSeriesIDDTO members the program reads and sets.
    /// </summary>
    public partial class VchSeriesIDDTO
    {
        public string SeriesName { get; set; }
        public int Source { get; set; }
        public int TmpCode { get; set; }
    }
}
