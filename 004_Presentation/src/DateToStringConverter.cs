/*
 * Converts between DateTime values and "dd-MM-yyyy" text for WPF bindings. Convert formats dates
 * for display and shows empty text for null. ConvertBack tries the full format first, then a bare
 * day number, then "dd-MM", and fills any missing parts from today's date. Input that matches none
 * of these returns Binding.DoNothing, so the bound property keeps its previous value.
 */
using System; using System.Globalization; using System.Windows.Data; namespace Presentation.ViewModels { public class DateToStringConverter : IValueConverter { private const string DateFormat = "dd-MM-yyyy";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            if (value is DateTime dateValue)
                return dateValue.ToString(DateFormat);

            if (value is DateTime?)
            {
                DateTime? nullableDate = (DateTime?)value;
                return nullableDate.HasValue ? nullableDate.Value.ToString(DateFormat) : string.Empty;
            }

            // Anything that is not a date is shown through its own ToString rather than rejected.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string dateString = value as string;

            // Blank input, or a value that is not a string, returns null and so clears the bound
            // date.
            if (string.IsNullOrWhiteSpace(dateString))
                return null;

            dateString = dateString.Trim();

            if (DateTime.TryParseExact(
                    dateString,
                    DateFormat,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime parsedDate))
            {
                return parsedDate;
            }

            DateTime today = DateTime.Today;

            if (int.TryParse(dateString, out int dayOnly) && dayOnly >= 1 && dayOnly <= 31)
            {
                try
                {
                    // Typing "7" gives the 7th of the current month; "31" in a 30-day month makes
                    // the constructor throw.
                    return new DateTime(today.Year, today.Month, dayOnly);
                }
                catch
                {
                    return Binding.DoNothing; // Never update ViewModel with invalid date
                }
            }

            if (DateTime.TryParseExact(
                    dateString,
                    "dd-MM",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime dayMonth))
            {
                try
                {
                    // Only the day and month are taken from the parsed value, so "15-08" becomes
                    // 15 August of the current year.
                    return new DateTime(today.Year, dayMonth.Month, dayMonth.Day);
                }
                catch
                {
                    return Binding.DoNothing;
                }
            }

            return Binding.DoNothing; // For Invalid or incomplete input, keep last valid date instead of overwriting ViewModel
        }
    }
}
