using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ControlMasterForVchDTO members the program reads and sets.
    /// </summary>
    public partial class ControlMasterForVchDTO
    {
        public long MastCode { get; set; }
        public int MastType { get; set; }
        public bool Restriction { get; set; }
        public int RestrictionType { get; set; }
    }
}
