using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The MasterControl members the program reads and sets.
    /// </summary>
    public partial class MasterControl
    {
        public bool applyControlsOnMasters { get; set; }
        public Domain.Enums.MasterControlType masterAllowed { get; set; }
        public int masterCode { get; set; }
        public Domain.Enums.MasterControlType masterGroupAllowed { get; set; }
        public int masterGrpCode { get; set; }
        public int masterType { get; set; }
        public object orderOfEntity { get; set; }
    }
}
