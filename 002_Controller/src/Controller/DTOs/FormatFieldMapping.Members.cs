using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FormatFieldMapping members the program reads and sets.
    /// </summary>
    public partial class FormatFieldMapping
    {
        public string ExcelColLetter { get; set; }
        public int FldType { get; set; }
        public int SrNo { get; set; }
    }
}
