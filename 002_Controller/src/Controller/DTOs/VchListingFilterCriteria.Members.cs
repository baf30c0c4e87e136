using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchListingFilterCriteria members the program reads and sets.
    /// </summary>
    public partial class VchListingFilterCriteria
    {
        public long? BranchCode { get; set; }
        public long? MastSeriesGrpCode { get; set; }
        public long? VchSeriesCode { get; set; }
        public long? VchSeriesGrpCode { get; set; }
    }
}
