using System;
using System.Globalization;

namespace Controller.Helpers
{
    /// <summary>
    /// Text/number/date conversions the screens use: parsing typed amounts, formatting them back,
    /// fixed-width padding for list text and the engine's zero date.
    /// </summary>
    public static class ConvertHelper
    {
        /// <summary>The engine's empty date: day 0 of the OLE automation calendar (30-Dec-1899).</summary>
        public static DateTime GetZeroDate() => DateTime.FromOADate(0);

        /// <summary>
        /// Parses typed text as a number (current culture, group separators allowed, then invariant);
        /// text that is empty or does not parse gives defaultValue.
        /// </summary>
        public static double string2Double(string text, double defaultValue = 0)
        {
            if (string.IsNullOrWhiteSpace(text)) return defaultValue;
            string t = text.Trim();
            if (double.TryParse(t, NumberStyles.Any, CultureInfo.CurrentCulture, out double v)) return v;
            if (double.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out v)) return v;
            return defaultValue;
        }

        /// <summary>Formats a number with the given .NET format (e.g. "N2"); null gives "".</summary>
        public static string double2String(double? value, string format)
        {
            if (!value.HasValue) return "";
            return string.IsNullOrEmpty(format) ? value.Value.ToString(CultureInfo.CurrentCulture) : value.Value.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The shown form of a stored (indexed, fixed-width) key such as Tran1.VchNo: at most
        /// width characters, without the padding.
        /// </summary>
        public static string Index2Actual(string indexed, int width)
        {
            if (indexed == null) return "";
            if (width > 0 && indexed.Length > width) indexed = indexed.Substring(0, width);
            return indexed.Trim();
        }

        /// <summary>Left-aligns text in a field of width characters (cut when longer).</summary>
        public static string PadRight(string text, int width)
        {
            text = text ?? "";
            return text.Length >= width ? text.Substring(0, Math.Max(0, width)) : text.PadRight(width);
        }

        /// <summary>Right-aligns text in a field of width characters (cut when longer).</summary>
        public static string PadLeft(string text, int width) => PadLeftWithChar(text, width, " ");

        /// <summary>Right-aligns text in a field of width characters, filling with padChar's first character.</summary>
        public static string PadLeftWithChar(string text, int width, string padChar)
        {
            text = text ?? "";
            char c = string.IsNullOrEmpty(padChar) ? ' ' : padChar[0];
            return text.Length >= width ? text.Substring(0, Math.Max(0, width)) : text.PadLeft(width, c);
        }

        /// <summary>Centres text in a field of width characters, filling both sides with padChar's first character.</summary>
        public static string PadCentreWithChar(string text, int width, string padChar)
        {
            text = text ?? "";
            if (text.Length >= width) return text.Substring(0, Math.Max(0, width));
            char c = string.IsNullOrEmpty(padChar) ? ' ' : padChar[0];
            int left = (width - text.Length) / 2;
            return new string(c, left) + text + new string(c, width - text.Length - left);
        }
    }
}
