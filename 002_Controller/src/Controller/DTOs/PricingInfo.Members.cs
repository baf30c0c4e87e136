using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PricingInfo members the program reads and sets.
    /// </summary>
    public partial class PricingInfo
    {
        public string CompoundDisc { get; set; }
        public string CompoundMarkup { get; set; }
        public double DiscAmt { get; set; }
        public double DiscPercentage { get; set; }
        public double MRP { get; set; }
        public double MarkupAmt { get; set; }
        public double MarkupPercentage { get; set; }
        public double Price { get; set; }
        public double PriceDU { get; set; }
        public double PricePU { get; set; }
        public bool tmpCategoryPriceFound { get; set; }
    }
}
