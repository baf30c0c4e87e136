using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TaxCategoryMastDTO members the program reads and sets.
    /// </summary>
    public partial class TaxCategoryMastDTO
    {
        public List<BranchTaxDetail> BranchEntries { get { return branchTaxDetails; } set { branchTaxDetails = value; } }
        public int GSType { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        public string StockAccName { get; set; }
        public int tmpCode { get; set; }
    }
}
