using System;
using System.Globalization;
using System.Windows.Data;

namespace Presentation.Helpers
{
    /// <summary>
    /// The settings screens keep their switches as "Y" / "N" (or "Yes" / "No") text: a toggle bound through this
    /// shows "Y" or "Yes" as on and gives "Y" / "N" back.
    /// </summary>
    public class YesNoToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Equals(value as string, "Y", StringComparison.OrdinalIgnoreCase) || string.Equals(value as string, "Yes", StringComparison.OrdinalIgnoreCase);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool on && on ? "Y" : "N";
    }
}
