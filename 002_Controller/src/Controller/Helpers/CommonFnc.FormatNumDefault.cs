using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// A price/amount in the company's currency decimals (the multi-parameter stock grid shows MRP and
        /// prices with it).
        /// </summary>
        public static string FormatNum(double num) => FormatNum(num, 16, CompSettings.CurDecimal);
    }
}
