using System;
using System.Collections.Generic;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Pricing mode codes (CompSettings.PricingMode / PricingModeForPurc) as the code reads them:
        // 0 picks from the item master (date-wise pricing in ItemMast), 2 is the party-item matrix
        // (sidebar "Sales/Purchase Matrix"), 3 the item quantity-wise structure (sidebar "QRT Matrix").
        // 1, 4 and 5 take the remaining entries of the pricing configuration screen in its order.
        private static readonly Dictionary<int, string> SalePricingModes = new Dictionary<int, string>
        {
            { 1, "Show Party's Last Prices in Sales Vouchers" },
            { 2, "Party-Item-wise Price/Discount Structure" },
            { 3, "Item Quantity-wise Price/Discount Structure" },
            { 4, "Multiple Price List for Items" },
            { 5, "Last Item Price" },
            { 0, "Default (Pick from Item Master)" },
        };

        private static readonly Dictionary<int, string> PurchasePricingModes = new Dictionary<int, string>
        {
            { 1, "Show Party's Last Prices in Purchase Vouchers" },
            { 2, "Party-Item-wise Price/Discount Structure" },
            { 3, "Item Quantity-wise Price, Discount Structure" },
            { 4, "Multiple Price List for Items" },
            { 5, "Last Item Price" },
            { 0, "Default (Pick from Item Master)" },
        };

        // "Applicable to": 0 both, 1 discount/markup only, 2 price/MRP only (frmQtySlabDiscount and
        // frmPIRConfig hide the other columns by these values).
        private static readonly string[] PricingApplicableToNames = { "Both", "Discount/Markup", "Price/MRP" };

        // PIR price modes as frmPIRConfig reads them: 4 party-item, 3 party-item group, 2 party group-item,
        // 1 party group-item group, 0 mixed.
        private static readonly string[] PirModeNames =
            { "Mixed Mode", "Party Group-Item Group-wise", "Party Group-Item-wise", "Party-Item Group-wise", "Party-Item-wise" };

        public static string pricingModeCode2Name(int code) =>
            SalePricingModes.TryGetValue(code, out var n) ? n : SalePricingModes[0];

        public static string pricingModeCode2NameForPurchase(int code) =>
            PurchasePricingModes.TryGetValue(code, out var n) ? n : PurchasePricingModes[0];

        /// <summary>Code of a sale or purchase pricing mode name; 0 (item master) when unknown.</summary>
        public static int pricingModeName2Code(string name)
        {
            foreach (var table in new[] { SalePricingModes, PurchasePricingModes })
                foreach (var e in table)
                    if (string.Equals(e.Value, name?.Trim(), StringComparison.OrdinalIgnoreCase)) return e.Key;
            return 0;
        }

        public static string pricingModeApplicableToCode2Name(int code) =>
            code >= 0 && code < PricingApplicableToNames.Length ? PricingApplicableToNames[code] : PricingApplicableToNames[0];

        public static int pricingModeApplicableToName2Code(string name)
        {
            int i = Array.FindIndex(PricingApplicableToNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        public static string pirMode2FullName(int mode) =>
            mode >= 0 && mode < PirModeNames.Length ? PirModeNames[mode] : PirModeNames[0];

        public static int pirFullName2Mode(string name)
        {
            int i = Array.FindIndex(PirModeNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }
    }
}
