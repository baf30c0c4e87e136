using System;
using System.Globalization;

namespace Controller.Helpers
{
    /// <summary>
    /// Reads a voucher date as the voucher import takes it, from the screen's default-date box or from a sheet
    /// cell: day-first text (dd-MM-yyyy, d-M-yyyy, dd/MM/yyyy, d/M/yyyy, dd.MM.yyyy, dd-MMM-yyyy, with two- or
    /// four-digit years), ISO yyyy-MM-dd, or an Excel date serial number.
    /// </summary>
    public static class ImportVchDateParser
    {
        private static readonly string[] Formats =
        {
            "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd.MM.yyyy", "d.M.yyyy",
            "dd-MMM-yyyy", "d-MMM-yyyy", "dd MMM yyyy", "d MMM yyyy", "dd/MMM/yyyy",
            "dd-MM-yy", "d-M-yy", "dd/MM/yy", "d/M/yy",
            "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss",
            "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy H:mm:ss",
        };

        /// <summary>The date in text, or null when it is blank or not a date.</summary>
        public static DateTime? Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            string s = text.Trim();
            if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime d))
                return d.Date;
            // An Excel date cell read as a number: days since 30-12-1899 (1 = 01-01-1900).
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double serial)
                && serial >= 1 && serial < 2958466)
                return DateTime.FromOADate(serial).Date;
            return null;
        }
    }
}
