using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CountryDTO members the program reads and sets.
    /// </summary>
    public partial class CountryDTO
    {
        public short AddInfo { get; set; }
        public int Code { get; set; }
        public int MasterType { get; set; }
        public string Name { get; set; }
        public string TinDigit { get; set; }
    }
}
