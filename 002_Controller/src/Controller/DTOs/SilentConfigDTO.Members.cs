using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SilentConfigDTO members the program reads and sets.
    /// </summary>
    public partial class SilentConfigDTO
    {
        public string SPFromPPConfigAtVchSaving { get; set; }
    }
}
