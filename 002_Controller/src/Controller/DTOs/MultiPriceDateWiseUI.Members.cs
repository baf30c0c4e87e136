using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MultiPriceDateWiseUI members the program reads and sets.
    /// </summary>
    public partial class MultiPriceDateWiseUI
    {
        public object CompoundDiscounts { get; set; }
        public object CompoundMarkups { get; set; }
        public object Discounts { get; set; }
        public double MRP { get; set; }
        public object Markups { get; set; }
        public object Prices { get; set; }
        public object PricesDU { get; set; }
        public object PricesPU { get; set; }
        public DateTime WEFDate { get; set; }
    }
}
