using System;
using System.Globalization;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// How the month of a date shows when monthly numbering embeds it, by the embedding format's name (the
        /// numbering screen's list, enuEmbedFormatType): "Jan To Dec" the short month name (Mar), "January" the
        /// full name (March), "Jan Numeric" the two-digit month (03), "M" the month number (3); "Every Day" the
        /// month with the short year (0325) and "Every Month" with the full year (032025). An unknown name gives "".
        /// </summary>
        public static string getMonthFormatSample(string formatName, DateTime date)
        {
            int fmt = new VoucherNumberingService(null).embedFormatStr2Num(formatName);
            switch (fmt)
            {
                case (int)enuEmbedFormatType.EveryDay: return date.ToString("MMyy", CultureInfo.InvariantCulture);
                case (int)enuEmbedFormatType.EveryMonth: return date.ToString("MMyyyy", CultureInfo.InvariantCulture);
                case (int)enuEmbedFormatType.JanToDec: return date.ToString("MMM", CultureInfo.InvariantCulture);
                case (int)enuEmbedFormatType.January: return date.ToString("MMMM", CultureInfo.InvariantCulture);
                case (int)enuEmbedFormatType.JanNumeric: return date.ToString("MM", CultureInfo.InvariantCulture);
                case (int)enuEmbedFormatType.M: return date.Month.ToString(CultureInfo.InvariantCulture);
                default: return "";
            }
        }
    }
}
