using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ConfigMatchResultDTO members the program reads and sets.
    /// </summary>
    public partial class ConfigMatchResultDTO
    {
        public bool HasManualMsg { get; set; }
        public List<string> Lines { get; set; }
        public string ManualMsg { get; set; }
        public bool Matched { get; set; }
    }
}
