using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MRPDetails members the program reads and sets.
    /// </summary>
    public partial class MRPDetails
    {
        public double Amount { get { return amount; } set { amount = value; } }
        public double ItemMRP { get; set; }
        public string ItemName { get; set; }
        public string MCName { get; set; }
        public double QtyInAltUnit { get; set; }
        public double QtyInMainUnit { get; set; }
        public int RecType { get; set; }
        public double SalesPrice { get; set; }
        public double SalesPriceCatA { get; set; }
        public int SrNo { get { return srNo; } set { srNo = value; } }
        public int tmpItemCode { get; set; }
        public int tmpMCCode { get; set; }
    }
}
