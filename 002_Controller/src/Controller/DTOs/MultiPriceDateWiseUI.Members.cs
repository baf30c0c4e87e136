using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MultiPriceDateWiseUI members the program reads and sets.
    /// </summary>
    public partial class MultiPriceDateWiseUI
    {
        /// <summary>Rows of the item prices grid (FrmItemPrices MAX_ROW_INGRID).</summary>
        public const int MaxRows = 26;

        public MultiPriceDateWiseUI()
        {
            Prices = new double[MaxRows];
            PricesDU = new double[MaxRows];
            PricesPU = new double[MaxRows];
            MRP = new double[MaxRows];
            Discounts = new double[MaxRows];
            Markups = new double[MaxRows];
            CompoundDiscounts = new string[MaxRows];
            CompoundMarkups = new string[MaxRows];
        }

        public string[] CompoundDiscounts { get; set; }
        public string[] CompoundMarkups { get; set; }
        public double[] Discounts { get; set; }
        public double[] MRP { get; set; }
        public double[] Markups { get; set; }
        public double[] Prices { get; set; }
        public double[] PricesDU { get; set; }
        public double[] PricesPU { get; set; }
        public DateTime WEFDate { get; set; }
    }
}
