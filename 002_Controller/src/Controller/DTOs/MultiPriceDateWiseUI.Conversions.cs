using System;
using Newtonsoft.Json.Linq;

namespace Controller.DTOs
{
    /// <summary>
    /// The item master (ItemMast) keeps its date-wise price lists as MultiPriceDateWiseUI rows for the item prices
    /// screen and hands them to the ItemDTO as SaleMultiPricesInfo / PurcMultiPricesInfo sets; these convert one
    /// row each way (arrays are copied, so neither side shares the other's arrays). A set read back from a saved
    /// item may arrive as JSON (kept as JSON).
    /// </summary>
    public partial class MultiPriceDateWiseUI
    {
        public SaleMultiPricesInfo ToSaleMultiPricesInfo() => new SaleMultiPricesInfo
        {
            WEFDate = WEFDate, Prices = copy(Prices), PricesDU = copy(PricesDU), PricesPU = copy(PricesPU), MRP = copy(MRP),
            Discounts = copy(Discounts), Markups = copy(Markups), CompoundDiscounts = copy(CompoundDiscounts), CompoundMarkups = copy(CompoundMarkups),
            MultiMRPDateWise = MultiMRPDateWise.FromArray(MRP)
        };

        public PurcMultiPricesInfo ToPurcMultiPricesInfo() => new PurcMultiPricesInfo
        {
            WEFDate = WEFDate, Prices = copy(Prices), PricesDU = copy(PricesDU), PricesPU = copy(PricesPU), MRP = copy(MRP),
            Discounts = copy(Discounts), Markups = copy(Markups), CompoundDiscounts = copy(CompoundDiscounts), CompoundMarkups = copy(CompoundMarkups),
            MultiMRPDateWise = MultiMRPDateWise.FromArray(MRP)
        };

        public static MultiPriceDateWiseUI FromSaleMultiPricesInfo(object info)
        {
            var s = info as SaleMultiPricesInfo ?? (info as JObject)?.ToObject<SaleMultiPricesInfo>();
            if (s == null) return new MultiPriceDateWiseUI();
            return build(s.WEFDate, s.Prices, s.PricesDU, s.PricesPU, s.MRP, s.Discounts, s.Markups, s.CompoundDiscounts, s.CompoundMarkups);
        }

        public static MultiPriceDateWiseUI FromPurcMultiPricesInfo(object info)
        {
            var p = info as PurcMultiPricesInfo ?? (info as JObject)?.ToObject<PurcMultiPricesInfo>();
            if (p == null) return new MultiPriceDateWiseUI();
            return build(p.WEFDate, p.Prices, p.PricesDU, p.PricesPU, p.MRP, p.Discounts, p.Markups, p.CompoundDiscounts, p.CompoundMarkups);
        }

        private static MultiPriceDateWiseUI build(DateTime wef, double[] prices, double[] pricesDU, double[] pricesPU, double[] mrp,
            double[] discounts, double[] markups, string[] compoundDiscounts, string[] compoundMarkups)
        {
            var ui = new MultiPriceDateWiseUI { WEFDate = wef };
            fill(ui.Prices, prices); fill(ui.PricesDU, pricesDU); fill(ui.PricesPU, pricesPU); fill(ui.MRP, mrp);
            fill(ui.Discounts, discounts); fill(ui.Markups, markups); fill(ui.CompoundDiscounts, compoundDiscounts); fill(ui.CompoundMarkups, compoundMarkups);
            return ui;
        }

        private static T[] copy<T>(T[] a) => a == null ? null : (T[])a.Clone();

        private static void fill<T>(T[] target, T[] source)
        {
            if (source == null) return;
            Array.Copy(source, target, Math.Min(source.Length, target.Length));
        }
    }
}
