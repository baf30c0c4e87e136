using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSPrevYrVchDTO members the program reads and sets.
    /// </summary>
    public partial class IMSPrevYrVchDTO
    {
        public DateTime TVDate { get; set; }
        public string TVNum { get; set; }
    }
}
