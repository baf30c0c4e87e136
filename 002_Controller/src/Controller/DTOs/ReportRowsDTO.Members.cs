using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ReportRowsDTO members the program reads and sets.
    /// </summary>
    public partial class ReportRowsDTO
    {
        public string C1 { get; set; }
        public string C10 { get; set; }
        public string C11 { get; set; }
        public string C12 { get; set; }
        public string C13 { get; set; }
        public string C14 { get; set; }
        public string C15 { get; set; }
        public string C16 { get; set; }
        public string C17 { get; set; }
        public string C18 { get; set; }
        public string C19 { get; set; }
        public string C2 { get; set; }
        public string C20 { get; set; }
        public string C21 { get; set; }
        public string C22 { get; set; }
        public string C3 { get; set; }
        public string C4 { get; set; }
        public string C5 { get; set; }
        public string C6 { get; set; }
        public string C7 { get; set; }
        public string C8 { get; set; }
        public string C9 { get; set; }
        public bool IsTempVoucher { get; set; }
        public long L1 { get; set; }
        public int L2 { get; set; }
        public string VchSeriesName { get; set; }
    }
}
