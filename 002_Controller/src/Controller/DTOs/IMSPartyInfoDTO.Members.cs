using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSPartyInfoDTO members the program reads and sets.
    /// </summary>
    public partial class IMSPartyInfoDTO
    {
        public string Section { get; set; }
    }
}
