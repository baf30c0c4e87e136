using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchDet2ExportDTO members the program reads and sets.
    /// </summary>
    public partial class VchDet2ExportDTO
    {
        public long MCCode { get; set; }
        public int MCMasterRange { get; set; }
        public bool VchApplicable { get; set; }
        public int VchSeriesCode { get; set; }
    }
}
