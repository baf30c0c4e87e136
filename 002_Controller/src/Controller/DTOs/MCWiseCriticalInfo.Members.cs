using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MCWiseCriticalInfo members the program reads and sets.
    /// </summary>
    public partial class MCWiseCriticalInfo
    {
        public string MCNameCL { get; set; }
        public object MaximumDaysMCWise { get; set; }
        public object MaximumLevelMCWise { get; set; }
        public object MinimumDaysMCWise { get; set; }
        public object MinimumLevelMCWise { get; set; }
        public object ReorderDaysMCWise { get; set; }
        public object ReorderLevelMCWise { get; set; }
        public int tmpMCCode { get; set; }
    }
}
