using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ShortMasterDTO members the program reads and sets.
    /// </summary>
    public partial class ShortMasterDTO
    {
        public short AddInfo { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        public int RecType { get; set; }
        public string TinDigit { get; set; }
    }
}
