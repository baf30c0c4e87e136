/*
 * Value converters for report grid bindings turn dates, numbers and Dr/Cr balances into display
 * text, and turn a string match into Visibility; the partial ReportGridView also gains a nested
 * RowEnterAction enum. The date, number and balance converters read the company settings
 * (CompSettings and CommonFnc.getCompanyNumberFormat) on every call, so a settings change shows up
 * at the next conversion. Their ConvertBack methods parse the text back and return the input
 * unchanged when parsing fails.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class ReportGridView : Page, Presentation.Interfaces.IExportable
    {
        /// <summary>
        /// No explicit values are assigned, so None is 0 and is the enum's default.
        /// </summary>
        private enum RowEnterAction
        {
            None,
            OpenVoucher,
            OpenReport,
            OpenMaster
        }
    }

    public class DateFormatConverter : IValueConverter
    {
        /// <summary>
        /// This is the OLE Automation zero date; any date on or before it, including
        /// default(DateTime), is shown blank.
        /// </summary>
        private static readonly DateTime VB6DefaultDate = new DateTime(1899, 12, 30);
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime) {
                DateTime dateValue = (DateTime)value;
                if (dateValue <= VB6DefaultDate || dateValue == default(DateTime)) {
                    return string.Empty;
                }
                return dateValue.ToString(dateFormat(parameter));
            }
            // Values that are not DateTime pass through as text, and null becomes an empty string.
            return value?.ToString() ?? string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? strValue = value as string;
            // The exact display format under the current culture is tried first and a general
            // parse second; if both fail, the original value is returned.
            if (strValue != null && (DateTime.TryParseExact(strValue, dateFormat(parameter), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dt) || DateTime.TryParse(strValue, out dt))) {
                return dt;
            }
            return value;
        }
        private static string dateFormat(object parameter)
        {
            string? formatStr = parameter as string;
            // With no string parameter the company format is built, e.g. DateFormat 2 with
            // separator "/" gives "MM/dd/yyyy" and any other DateFormat gives "dd/MM/yyyy"; a null
            // separator falls back to "-".
            if (string.IsNullOrEmpty(formatStr)) {
                string dateSeparator = Controller.Constants.CompSettings.DateSeperator ?? "-";
                formatStr = Controller.Constants.CompSettings.DateFormat == 2 ? "MM" + dateSeparator + "dd" + dateSeparator + "yyyy" : "dd" + dateSeparator + "MM" + dateSeparator + "yyyy";
            }
            return formatStr;
        }
    }
    public class NumberFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value) {
                return string.Empty;
            }
            NumberFormatInfo nfi = Controller.Helpers.CommonFnc.getCompanyNumberFormat();
            // The default format takes its decimals from CurDecimal, e.g. 3 gives "N3"; zero or
            // negative gives "N2".
            string format = "N" + (Controller.Constants.CompSettings.CurDecimal > 0 ? Controller.Constants.CompSettings.CurDecimal : 2).ToString();
            string? explicitFormat = parameter as string;
            bool showZero = explicitFormat != null && explicitFormat.StartsWith("showzero:", StringComparison.OrdinalIgnoreCase);
            // A parameter of "showzero:N0" sets showZero and uses "N0"; a bare "showzero:" leaves
            // an empty format, which the next check replaces with the default.
            string activeFormat = showZero ? explicitFormat.Substring("showzero:".Length) : (explicitFormat ?? format);
            if (string.IsNullOrEmpty(activeFormat)) {
                activeFormat = format;
            }
            // zero values stay blank unless the parameter carries the "showzero:" prefix
            if (value is decimal) {
                decimal dv = (decimal)value;
                return dv == 0m && !showZero ? string.Empty : dv.ToString(activeFormat, nfi);
            }
            if (value is double) {
                double dv = (double)value;
                return dv == 0.0 && !showZero ? string.Empty : dv.ToString(activeFormat, nfi);
            }
            if (value is float) {
                float fv = (float)value;
                return fv == 0f && !showZero ? string.Empty : fv.ToString(activeFormat, nfi);
            }
            if (value is int) {
                int iv = (int)value;
                return iv == 0 && !showZero ? string.Empty : iv.ToString(activeFormat, nfi);
            }
            if (value is long) {
                long lv = (long)value;
                return lv == 0L && !showZero ? string.Empty : lv.ToString(activeFormat, nfi);
            }
            // Other types such as short or string are returned as plain text, ignoring both the
            // format and showZero.
            return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? str = value as string;
            if (str != null) {
                NumberFormatInfo nfi = Controller.Helpers.CommonFnc.getCompanyNumberFormat();
                // The result is always a decimal, whatever numeric type was bound, and
                // NumberStyles.Any accepts group separators and currency symbols.
                if (decimal.TryParse(str, NumberStyles.Any, nfi, out decimal dv)) return dv;
            }
            return value;
        }
    }
    /// <summary>
    /// Formats a double balance as "X.XX Dr" / "X.XX Cr" - no leading sign.
    /// Below -0.0001 " Dr" is appended, above 0.0001 " Cr"; a zero balance
    /// gets three spaces instead of a suffix.
    /// </summary>
    public class BalanceFormatConverter : IValueConverter
    {
        /// <summary>
        /// Magnitudes within this threshold count as zero, so -0.00005 shows the zero form with no
        /// suffix.
        /// </summary>
        private const double ZERO_VAL = 0.0001;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            double dv;
            if (value is double) {
                dv = (double)value;
            } else if (value is decimal) {
                decimal dmv = (decimal)value;
                dv = (double)dmv;
            } else if (value is float) {
                float fv = (float)value;
                dv = fv;
            } else {
                // Integer types are not matched above, so an int or long balance comes back as
                // plain ToString text without Dr or Cr.
                return value?.ToString() ?? string.Empty;
            }
            int curDec = Controller.Constants.CompSettings.CurDecimal > 0 ? Controller.Constants.CompSettings.CurDecimal : 2;
            // The sign is carried only by the suffix, e.g. -1234.5 is formatted from 1234.5 and
            // then gets " Dr".
            string magnitude = Controller.Helpers.CommonFnc.formatNum(System.Math.Abs(dv), 15, curDec, true, false);
            if (dv < -ZERO_VAL)
                return magnitude + " Dr";
            if (dv > ZERO_VAL)
                return magnitude + " Cr";
            // The three spaces match the length of " Dr" and " Cr".
            return magnitude + "   ";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str) {
                // A " Dr" suffix marks a negative balance, so "5.00 Dr" comes back as -5 and
                // "5.00 Cr" as 5.
                bool isDebit = str.Contains(" Dr");
                // Trim also removes the three trailing spaces of a zero balance, so that text
                // parses as 0.
                str = str.Replace(" Dr", "").Replace(" Cr", "").Trim();
                NumberFormatInfo nfi = Controller.Helpers.CommonFnc.getCompanyNumberFormat();
                if (decimal.TryParse(str, NumberStyles.Any, nfi, out decimal dv)) return isDebit ? -dv : dv;
            }
            return value;
        }
    }

    /// <summary>
    /// Visible when the bound value equals the ConverterParameter (case-insensitive),
    /// otherwise Collapsed.
    /// </summary>
    public class OptionTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing value or parameter always collapses the element.
            if (value == null || parameter == null)
                return Visibility.Collapsed;
            string selected = value.ToString()!;
            string candidate = parameter.ToString()!;
            return selected.Equals(candidate, StringComparison.OrdinalIgnoreCase)
                ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// The converter is one-way only, so a binding that writes back through it throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
