using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class TaxCategoryMastDTO
    {
        public partial class BranchTaxDetail
        {
            public string BranchName { get { return branchName; } set { branchName = value; } }
            public List<DateWiseTaxInfo> DateWiseInfo { get { return dateWiseTaxInfo; } set { dateWiseTaxInfo = value; } }
        }
    }
}
