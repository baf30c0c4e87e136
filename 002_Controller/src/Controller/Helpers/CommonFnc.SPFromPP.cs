using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Sale price worked out from a purchase price by the item's "sale price from purchase price" settings
        /// (ItemDTO.SPFromPPMode / SPFromPPValue / SPFromPPRoundOffLimit / SPFromPPRoundOffNearestTo, coded as
        /// the item's sale price configuration lists them): mode 0 adds value percent of the purchase price,
        /// 1 makes value percent of the sale price the margin (purchase price * 100 / (100 - value)), any other
        /// mode adds value as an amount. The result is then rounded to a multiple of nearestTo (1 when 0):
        /// round-off 0 upwards, 1 downwards, 3 not at all, any other to the nearest.
        /// </summary>
        public static double CalculateSPFromPPValue(double purcPrice, int mode, double value, int roundOffLimit, int nearestTo)
        {
            double sp;
            switch (mode)
            {
                case 0: sp = purcPrice + purcPrice * value / 100; break;
                case 1: sp = value < 100 ? purcPrice * 100 / (100 - value) : purcPrice; break;
                default: sp = purcPrice + value; break;
            }
            if (roundOffLimit == 3) return sp;
            double step = nearestTo > 0 ? nearestTo : 1;
            double units = sp / step;
            switch (roundOffLimit)
            {
                // a tiny allowance keeps 10.000000001 (a division's noise) from rounding up to the next step
                case 0: units = Math.Ceiling(units - 1e-9); break;
                case 1: units = Math.Floor(units + 1e-9); break;
                default: units = Math.Round(units, MidpointRounding.AwayFromZero); break;
            }
            return units * step;
        }

        /// <summary>The items of a voucher as a collection of their own (a new list over the same items, blank rows left out).</summary>
        public static List<ItemDetail> convertItemArr2Col(List<ItemDetail> items)
        {
            return (items ?? new List<ItemDetail>()).Where(i => i != null && !BlankStr(i.ItemName)).ToList();
        }
    }
}
