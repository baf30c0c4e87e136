using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BranchWisePriceInfo members the program reads and sets.
    /// </summary>
    public partial class BranchWisePriceInfo
    {
        public string CompoundPurcDiscount { get; set; }
        public string CompoundPurcMarkup { get; set; }
        public string CompoundSaleDiscount { get; set; }
        public string CompoundSaleMarkup { get; set; }
        public double MRP { get; set; }
        public double MinSalePrice { get; set; }
        public double MinSalePriceDU { get; set; }
        public double PurcDiscount { get; set; }
        public double PurcMarkup { get; set; }
        public double PurcPriceDU { get; set; }
        public double PurcPricePU { get; set; }
        public double PurchasePrice { get; set; }
        public double SalePrice { get; set; }
        public double SalePriceDU { get; set; }
        public double SalePricePU { get; set; }
        public double SalesDiscount { get; set; }
        public double SalesMarkup { get; set; }
        public double SelfValPrice { get; set; }
        public DateTime WEFDate { get; set; }
        public long tmpBranchCode { get; set; }
        public int tmpItemCode { get; set; }

        /// <summary>A separate row with the same values.</summary>
        public BranchWisePriceInfo Copy() => (BranchWisePriceInfo)MemberwiseClone();
    }
}
