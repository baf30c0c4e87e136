using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ControlMastersInVchDTO members the program reads and sets.
    /// </summary>
    public partial class ControlMastersInVchDTO
    {
        public ControlMasterForVchDTO AccControl { get; set; }
        public ControlMasterForVchDTO BSControl { get; set; }
        public ControlMasterForVchDTO CcControl { get; set; }
        public ControlMasterForVchDTO ItemControl { get; set; }
        public ControlMasterForVchDTO MCControl { get; set; }
        public ControlMasterForVchDTO STPTControl { get; set; }
        public int VchSeriesCode { get; set; }
    }
}
