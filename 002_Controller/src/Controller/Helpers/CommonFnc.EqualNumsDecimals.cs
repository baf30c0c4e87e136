using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// num1 equals num2 when both are rounded to decimals places (a negative decimals compares them unrounded,
        /// within the zero tolerance, as equalNums(num1, num2) does).
        /// </summary>
        public static bool equalNums(double num1, double num2, int decimals)
            => decimals < 0 ? EqualNums(num1, num2) : EqualNums(Math.Round(num1, decimals), Math.Round(num2, decimals));
    }
}
