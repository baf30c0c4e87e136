using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchSeriesMultipleCreationDTO members the program reads and sets.
    /// </summary>
    public partial class VchSeriesMultipleCreationDTO
    {
        public string CopyFromSeries { get; set; }
        public bool CreateVchSeriesGroup { get; set; }
        public string RetailPrefix { get; set; }
        public string RetailSuffix { get; set; }
        public bool SeparateNumericSeries { get; set; }
        public string SeriesGroupName { get; set; }
        public string TaxPrefix { get; set; }
        public string TaxSuffix { get; set; }
        public List<object> VchTypes { get; set; } = new List<object>();
    }
}
