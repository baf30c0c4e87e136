using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The GeneralDTO members the program reads and sets.
    /// </summary>
    public partial class GeneralDTO
    {
        public bool B1 { get; set; }
        public bool B2 { get; set; }
        public bool B3 { get; set; }
        public bool B4 { get; set; }
        public List<object> Col1 { get; set; }
        public double D1 { get; set; }
        public double D10 { get; set; }
        public double D11 { get; set; }
        public double D12 { get; set; }
        public double D2 { get; set; }
        public double D3 { get; set; }
        public double D4 { get; set; }
        public double D5 { get; set; }
        public double D6 { get; set; }
        public double D7 { get; set; }
        public double D8 { get; set; }
        public double D9 { get; set; }
        public DateTime Date1 { get; set; }
        public DateTime Date2 { get; set; }
        public short I1 { get; set; }
        public short I2 { get; set; }
        public short I3 { get; set; }
        public short I4 { get; set; }
        public short I5 { get; set; }
        public short I6 { get; set; }
        public short I7 { get; set; }
        public short I8 { get; set; }
        public int L1 { get; set; }
        public int L10 { get; set; }
        public int L2 { get; set; }
        public int L3 { get; set; }
        public int L4 { get; set; }
        public int L5 { get; set; }
        public int L6 { get; set; }
        public int L7 { get; set; }
        public int L8 { get; set; }
        public int L9 { get; set; }
        public int NumberingType { get; set; }
        public string S1 { get; set; }
        public string S10 { get; set; }
        public string S11 { get; set; }
        public string S12 { get; set; }
        public string S2 { get; set; }
        public string S3 { get; set; }
        public string S4 { get; set; }
        public string S5 { get; set; }
        public string S6 { get; set; }
        public string S7 { get; set; }
        public string S8 { get; set; }
        public string S9 { get; set; }
    }
}
