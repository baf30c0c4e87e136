using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AdvanceVchConfigDTO members the program reads and sets.
    /// </summary>
    public partial class AdvanceVchConfigDTO
    {
        public long L1 { get; set; }
        public int L11 { get; set; }
        public int L12 { get; set; }
        public long L13 { get; set; }
        public int L2 { get; set; }
        public int L3 { get; set; }
        public int L4 { get; set; }
        public int L5 { get; set; }
        public int L6 { get; set; }
        public int L7 { get; set; }
        public int L8 { get; set; }
        public int L9 { get; set; }
    }
}
