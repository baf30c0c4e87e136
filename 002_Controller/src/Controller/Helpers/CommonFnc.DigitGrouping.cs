using System.Globalization;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>The digit grouping symbol amounts are written with (FormatNum's invariant "#,##0").</summary>
        public static string DigitGroupingSymbol => CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator;
    }
}
