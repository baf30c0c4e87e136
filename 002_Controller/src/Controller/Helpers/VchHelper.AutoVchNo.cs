using System;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>
        /// Next automatic number of a series with automatic numbering: one past the last auto number
        /// saved in the series (counted within the month for monthly and daily renumbering), at least
        /// the series' starting number; a number already given to this voucher (autoVchNo) is kept
        /// when it is not below that. vchNo gets the formatted number: prefix, the date embedded
        /// before or after the number, the number padded to the digit count, suffix. Series with
        /// manual or no numbering leave vchNo as it is and return autoVchNo.
        /// </summary>
        public static long GenerateAutoVchNumber(VoucherNumberingDTO numbering, ref string vchNo, DateTime vchDate, long autoVchNo = 0)
        {
            if (numbering == null || numbering.NumberingType != (int)enuNumType.Automatic) return autoVchNo;

            int seriesCode = numbering.VSCode > 0 ? numbering.VSCode : numbering.VchSeries;
            int setNumber = numbering.ReNumFrequency == (int)enuNumFreqType.Monthly || numbering.ReNumFrequency == (int)enuNumFreqType.Daily ? 1 : 0;
            long last = ServiceRegistry.Resolve<IVoucherNumberingRepository>().getLastAutoVchNo(seriesCode, setNumber, vchDate);
            long next = Math.Max(last + 1, numbering.StartingNo > 0 ? numbering.StartingNo : 1);
            if (autoVchNo >= next) next = autoVchNo;
            vchNo = FormatAutoVchNo(numbering, next, vchDate);
            return next;
        }

        /// <summary>
        /// The voucher number the series gives the automatic number on the date: prefix, the date embedded
        /// before or after the number, the number padded to the digit count with the pad character, suffix.
        /// </summary>
        public static string FormatAutoVchNo(VoucherNumberingDTO numbering, long autoVchNo, DateTime vchDate)
        {
            string number = autoVchNo.ToString();
            if (numbering.NoOfDigits > number.Length)
            {
                char pad = string.IsNullOrEmpty(numbering.PadChar) ? '0' : numbering.PadChar[0];
                number = number.PadLeft(numbering.NoOfDigits, pad);
            }
            string date = embeddedDate(numbering.AutoEmbedFormat, vchDate);
            string sep = numbering.EmbbededDateSeparator ?? "";
            if (numbering.EmbedDateAsPrefixSuffix == (int)enuEmbedDateType.BeforeNo) number = date + sep + number;
            else if (numbering.EmbedDateAsPrefixSuffix == (int)enuEmbedDateType.AfterNo) number = number + sep + date;

            return (numbering.Prefix ?? "") + number + (numbering.Suffix ?? "");
        }

        /// <summary>The voucher date as the series embeds it (enuEmbedFormatType).</summary>
        private static string embeddedDate(int format, DateTime date)
        {
            switch (format)
            {
                case (int)enuEmbedFormatType.EveryDay: return date.ToString("ddMMyy");
                case (int)enuEmbedFormatType.EveryMonth: return date.ToString("MMyy");
                case (int)enuEmbedFormatType.JanToDec: return date.ToString("MMM");
                case (int)enuEmbedFormatType.January: return date.ToString("MMMM");
                case (int)enuEmbedFormatType.JanNumeric: return date.ToString("MM");
                case (int)enuEmbedFormatType.M: return date.ToString("MMM").Substring(0, 1);
                default: return "";
            }
        }
    }
}
