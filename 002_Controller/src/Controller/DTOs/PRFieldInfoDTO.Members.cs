using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PRFieldInfoDTO members the program reads and sets.
    /// </summary>
    public partial class PRFieldInfoDTO
    {
        public string Category { get; set; }
        public int FldCode { get; set; }
        public int FldTypeCode { get; set; }
        public int MaxChar { get; set; }
        public string Name { get; set; }
    }
}
