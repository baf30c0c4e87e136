using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TaxCategoryMastDTO members the program reads and sets.
    /// </summary>
    public partial class TaxCategoryMastDTO
    {
        public List<object> BranchEntries { get; set; }
        public int GSType { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        public string StockAccName { get; set; }
        public int tmpCode { get; set; }
    }
}
