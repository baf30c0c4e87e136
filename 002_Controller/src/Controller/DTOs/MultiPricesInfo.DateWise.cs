using System;

namespace Controller.DTOs
{
    /// <summary>
    /// One date-wise set of an item's multiple sale price list (ItemDTO.SaleMultiPrices): the date it takes effect
    /// and, per price-list column (MultiPriceDateWiseUI.MaxRows), the main, dual and packing unit price, MRP,
    /// discount, markup and compound discount/markup, as the item prices screen (FrmItemPrices) enters them.
    /// </summary>
    public partial class SaleMultiPricesInfo
    {
        public DateTime WEFDate { get; set; }
        public double[] Prices { get; set; }
        public double[] PricesDU { get; set; }
        public double[] PricesPU { get; set; }
        public double[] MRP { get; set; }
        public double[] Discounts { get; set; }
        public double[] Markups { get; set; }
        public string[] CompoundDiscounts { get; set; }
        public string[] CompoundMarkups { get; set; }

        /// <summary>The MRPs of the set by price-list column (MRPDateWise1..), as the voucher screens read them.</summary>
        public MultiMRPDateWise MultiMRPDateWise { get => multiMRP; set => multiMRP = value; }
    }

    /// <summary>The same for the multiple purchase price list (ItemDTO.PurcMultiPrices).</summary>
    public partial class PurcMultiPricesInfo
    {
        public DateTime WEFDate { get; set; }
        public double[] Prices { get; set; }
        public double[] PricesDU { get; set; }
        public double[] PricesPU { get; set; }
        public double[] MRP { get; set; }
        public double[] Discounts { get; set; }
        public double[] Markups { get; set; }
        public string[] CompoundDiscounts { get; set; }
        public string[] CompoundMarkups { get; set; }

        public MultiMRPDateWise MultiMRPDateWise { get => MPrcAvgMRP; set => MPrcAvgMRP = value; }
    }

    /// <summary>MRPs of one date-wise price set, one per price-list column (1..26).</summary>
    public partial class MultiMRPDateWise
    {
        public double? MRPDateWise1 { get => mrp1; set => mrp1 = value; }

        /// <summary>The set's MRPs from an array by column (index 0 = column 1); columns past the array stay empty.</summary>
        public static MultiMRPDateWise FromArray(double[] mrp)
        {
            var m = new MultiMRPDateWise();
            if (mrp == null) return m;
            for (int i = 0; i < mrp.Length && i < 26; i++)
                typeof(MultiMRPDateWise).GetField("mrp" + (i + 1), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(m, (double?)mrp[i]);
            return m;
        }
    }
}
