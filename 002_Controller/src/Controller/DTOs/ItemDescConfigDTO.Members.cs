using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemDescConfigDTO members the program reads and sets.
    /// </summary>
    public partial class ItemDescConfigDTO
    {
        public int EndLineForItemSizingInfo { get; set; }
        public string FormulaStrForItemSizingInfo { get; set; }
        public int NoOfLines { get; set; }
        public bool SpecifyFormulaForItemSizingInfo { get; set; }
        public int StartLineForItemSizingInfo { get; set; }
        public string[] Titles { get; set; }
    }
}
