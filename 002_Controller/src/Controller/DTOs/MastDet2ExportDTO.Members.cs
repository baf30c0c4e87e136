using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MastDet2ExportDTO members the program reads and sets.
    /// </summary>
    public partial class MastDet2ExportDTO
    {
        public bool MastApplicable { get; set; }
        public bool MastCreated { get; set; }
        public bool MastModified { get; set; }
        public int MasterType { get { return masterType; } set { masterType = value; } }
        public long tmpParentGrpCode { get; set; }
    }
}
