using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SilentConfigDTO members the program reads and sets.
    /// </summary>
    public partial class SilentConfigDTO
    {
        /// <summary>
        /// Whether rejected entries are offered for approval (2 = yes).
        /// </summary>
        public int IncludeRejectedOptForApproval { get; set; }
        public string SPFromPPConfigAtVchSaving { get; set; }
    }
}
