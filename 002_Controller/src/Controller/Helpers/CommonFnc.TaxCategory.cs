using System;
using System.Collections.Generic;

namespace Controller.Helpers
{
    /// <summary>
    /// Option texts of the tax category and sale/purchase type masters (CreateTaxCategory,
    /// CreateSaleType) and their codes: MRP mode, goods/services, price-wise basis and operator,
    /// zero-tax type and cess basis. Each pair converts both ways over one table, so a text the
    /// screen shows reads back as the code it came from.
    /// </summary>
    public static partial class CommonFnc
    {
        // 1 is the default MRP mode ("Exclusive of Discount", CreateSaleTypeViewModel); 2 is the
        // "MRP over and above" mode (MRPOverNAbove).
        private static readonly Dictionary<int, string> mrpConfigTexts = new Dictionary<int, string>
        { { 1, "Exclusive of Discount" }, { 2, "Inclusive of Discount" } };

        // GSType: 0 goods, 1 services.
        private static readonly Dictionary<int, string> taxCatTypeTexts = new Dictionary<int, string>
        { { 0, "Goods" }, { 1, "Services" } };

        // Price the price-wise rate compares against; 1 (alternate unit) is offered only with
        // alternate units on.
        private static readonly Dictionary<int, string> priceWiseBasisTexts = new Dictionary<int, string>
        { { 0, "Main Unit Price" }, { 1, "Alt. Unit Price" }, { 4, "MRP" } };

        private static readonly Dictionary<int, string> operandTexts = new Dictionary<int, string>
        { { 0, "Equal To" }, { 1, "Not Equal To" }, { 2, "Less Than" }, { 3, "Greater Than" }, { 4, "Less Than or Equal To" }, { 5, "Greater Than or Equal To" } };

        // Taxation type of a zero-rate category.
        private static readonly Dictionary<int, string> zeroTaxTexts = new Dictionary<int, string>
        { { 1, "Exempt" }, { 2, "Nil Rated" }, { 6, "Non-GST" }, { 13, "Zero Rated" } };

        // Cess basis, in the texts OcrBsOptions gives the bill sundry bases; 3 needs alternate
        // units, 4 packaging units.
        private static readonly Dictionary<int, string> cessBasisTexts = new Dictionary<int, string>
        { { 0, "Percentage" }, { 1, "Absolute Amount" }, { 2, "Per Main Qty." }, { 3, "Per Alt. Qty." }, { 4, "Per Packaging Qty." } };

        private static string codeText(Dictionary<int, string> table, int code) => table.TryGetValue(code, out var text) ? text : "";

        private static int textCode(Dictionary<int, string> table, string text, int otherwise)
        {
            string t = (text ?? "").Trim();
            foreach (var pair in table)
                if (string.Equals(pair.Value, t, StringComparison.OrdinalIgnoreCase)) return pair.Key;
            return otherwise;
        }

        public static string getMRPConfigNum2Str(int mode) => codeText(mrpConfigTexts, mode);
        public static int getMRPConfigStr2Num(string text) => textCode(mrpConfigTexts, text, 1);

        public static string getTaxCatTypeStr(int gsType) => codeText(taxCatTypeTexts, gsType);
        public static int getTaxCatType(string text) => textCode(taxCatTypeTexts, text, 0);

        public static string getTaxCatPriceWiseBasisStr(int basis) => codeText(priceWiseBasisTexts, basis);
        public static int getTaxCatPriceWiseBasis(string text) => textCode(priceWiseBasisTexts, text, 0);

        public static string operandType2Str(int operand) => codeText(operandTexts, operand);
        public static int operandStr2Type(string text) => textCode(operandTexts, text, 3);

        public static string taxType2Str(int taxationType) => codeText(zeroTaxTexts, taxationType);
        public static int taxStr2Type(string text) => textCode(zeroTaxTexts, text, 0);

        public static string cessBasis2Str(int basis) => codeText(cessBasisTexts, basis);
        public static int cessStr2Basis(string text) => textCode(cessBasisTexts, text, 0);
    }
}
