using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Domain.Constants;

namespace Controller.Printing.Barcode_Printing.Services
{
    /// <summary>
    /// Texts of the label designer's codes. Each code is named by its constant in BCConstants: data
    /// fields BC_DF_*, barcode / QR values BC_VALUE_*, image sources BC_*_IMAGE; the text is the
    /// constant's name without its prefix (and suffix), in title case ("BC_DF_ITEM_NAME" gives
    /// "Item Name"). The reverse lookups compare texts case-insensitively and give -1 (and false)
    /// for a text that names no code.
    /// </summary>
    public partial class BarCodeService
    {
        private static readonly Dictionary<int, string> dataFieldTexts = codeTexts("BC_DF_", "");
        private static readonly Dictionary<int, string> valueTexts = codeTexts("BC_VALUE_", "");
        private static readonly Dictionary<int, string> imageTexts = codeTexts("BC_", "_IMAGE");

        /// <summary>Data fields whose value is a number (quantities, rates, prices, factors, discounts).</summary>
        private static readonly HashSet<int> numericDataFields = new HashSet<int>
        {
            BCConstants.BC_DF_CONVERSION_FACTOR, BCConstants.BC_DF_MRP, BCConstants.BC_DF_SALES_PRICE,
            BCConstants.BC_DF_TRAN_PRICE, BCConstants.BC_DF_BATCH_CON_FACTOR, BCConstants.BC_DF_SR_NO_ALT_QTY,
            BCConstants.BC_DF_PARAM_CON_FACTOR, BCConstants.BC_DF_RATE_OF_TAX, BCConstants.BC_DF_DISCOUNT_PERCENT,
            BCConstants.BC_DF_DISCOUNT_AMT, BCConstants.BC_DF_PARAM_QTY_MAIN, BCConstants.BC_DF_PARAM_QTY_ALT,
            BCConstants.BC_DF_TRAN_PRICE_MAIN, BCConstants.BC_DF_TRAN_PRICE_ALT,
        };

        private static Dictionary<int, string> codeTexts(string prefix, string suffix)
        {
            var texts = new Dictionary<int, string>();
            var words = CultureInfo.InvariantCulture.TextInfo;
            foreach (FieldInfo f in typeof(BCConstants).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!f.IsLiteral || f.FieldType != typeof(int) || !f.Name.StartsWith(prefix) || !f.Name.EndsWith(suffix)) continue;
                string core = f.Name.Substring(prefix.Length, f.Name.Length - prefix.Length - suffix.Length);
                if (core.Length == 0) continue;
                int code = (int)f.GetRawConstantValue();
                if (!texts.ContainsKey(code))
                    texts[code] = words.ToTitleCase(core.Replace('_', ' ').ToLowerInvariant());
            }
            return texts;
        }

        private static int textCode(Dictionary<int, string> texts, string text, out bool found)
        {
            string t = (text ?? "").Trim();
            foreach (var pair in texts)
                if (string.Equals(pair.Value, t, StringComparison.OrdinalIgnoreCase)) { found = true; return pair.Key; }
            found = false;
            return -1;
        }

        public static string BCDF2Str(int dataField) => dataFieldTexts.TryGetValue(dataField, out string s) ? s : "";
        public static int Str2BCDF(string text, out bool found) => textCode(dataFieldTexts, text, out found);

        public static string BCValue2Str(int value) => valueTexts.TryGetValue(value, out string s) ? s : "";
        public static int Str2BCValue(string text, out bool found) => textCode(valueTexts, text, out found);

        public static string BCImageValue2Str(int image) => imageTexts.TryGetValue(image, out string s) ? s : "";
        public static int Str2BCImageValue(string text, out bool found) => textCode(imageTexts, text, out found);

        public static bool isDataFieldNumeric(int dataField) => numericDataFields.Contains(dataField);
    }
}
