using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Code of the parameter BCN generation basis (CompSettings.BCNGenerationBasis): 1 item parameter values,
        /// 0 continuous numbering (either spelling, and any other text).
        /// </summary>
        public static int bcnGenerationBasisName2Code(string basis)
            => string.Equals((basis ?? "").Trim(), BCN_GENERATION_BASIS_ITEM_PARAM_TEXT, StringComparison.OrdinalIgnoreCase) ? 1 : 0;

        /// <summary>The date part of a generated BCN: today's date as yyMMdd.</summary>
        public static string ConvertDate2BCNStr() => DateTime.Today.ToString("yyMMdd", System.Globalization.CultureInfo.InvariantCulture);

        private const string BcnAlphaDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>The running number of an alpha-numeric BCN: the number in base 36 (digits 0-9, then A-Z).</summary>
        public static string ConvertBCNNum2Str(long num)
        {
            if (num <= 0) return "0";
            var sb = new StringBuilder();
            while (num > 0)
            {
                sb.Insert(0, BcnAlphaDigits[(int)(num % 36)]);
                num /= 36;
            }
            return sb.ToString();
        }

        /// <summary>Whether the voucher is a sale challan (VchHelper.ifSaleChallan: material issue with tran type 3).</summary>
        public static bool IfSaleChallan(int vchType, int tranType) => VchHelper.ifSaleChallan(vchType, tranType);

        private static readonly Regex SizingUnit = new Regex(@"^(?<expr>.*?)(?<unit>[A-Za-z]+\.?)\s*$", RegexOptions.Compiled);

        /// <summary>
        /// The size a parameter value stands for when it is used as a conversion factor: its expression
        /// evaluated, "x" taken as times ("10x12" is 120); a unit written after it ("10x12 ft") is returned in
        /// unitCode with isCodePicked set. 0 for text that is no size.
        /// </summary>
        public static double GetItemSizingValue(string paramValue, ref string unitCode, ref bool isCodePicked)
        {
            string text = (paramValue ?? "").Trim();
            if (text.Length == 0) return 0;
            var m = SizingUnit.Match(text);
            if (m.Success && m.Groups["expr"].Value.Trim().Length > 0 && !Regex.IsMatch(m.Groups["unit"].Value, "^[xX]$"))
            {
                unitCode = m.Groups["unit"].Value.TrimEnd('.');
                isCodePicked = true;
                text = m.Groups["expr"].Value.Trim();
            }
            try
            {
                double value = Convert.ToDouble(new DataTable().Compute(text.Replace('x', '*').Replace('X', '*'), string.Empty),
                    System.Globalization.CultureInfo.InvariantCulture);
                return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The full parameter value an entry stands for in a fixed value list: the value whose alias is the
        /// row's alias or the typed text, else the value typed in full (any case); the typed text when none.
        /// </summary>
        public static string GetValueFromAlias(List<StockParamValue> values, string typed, string alias)
        {
            if (values == null) return typed;
            string t = (typed ?? "").Trim();
            string a = (alias ?? "").Trim();
            foreach (var v in values)
                if (!string.IsNullOrEmpty(v.Alias) && ((a.Length > 0 && string.Equals(v.Alias.Trim(), a, StringComparison.OrdinalIgnoreCase))
                    || string.Equals(v.Alias.Trim(), t, StringComparison.OrdinalIgnoreCase)))
                    return v.Value;
            foreach (var v in values)
                if (string.Equals((v.Value ?? "").Trim(), t, StringComparison.OrdinalIgnoreCase))
                    return v.Value;
            return typed;
        }
    }
}
