using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SROnEnterInfoDTO members the program reads and sets.
    /// </summary>
    public partial class SROnEnterInfoDTO
    {
        public bool Bool1 { get; set; }
        public double D1 { get; set; }
        public DateTime Date1 { get; set; }
        public int Int1 { get; set; }
        public int Int2 { get; set; }
        public int Int3 { get; set; }
        public long Long1 { get; set; }
        public long Long2 { get; set; }
        public long Long3 { get; set; }
        public long Long4 { get; set; }
        public string Str1 { get; set; }
        public string Str2 { get; set; }
        public string Str3 { get; set; }
        public string Str4 { get; set; }
        public string Str5 { get; set; }
        public string Str6 { get; set; }
        public string Str7 { get; set; }
    }
}
