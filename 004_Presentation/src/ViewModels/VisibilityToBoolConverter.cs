/*
 * Converts between WPF Visibility and bool for bindings: only Visible gives true, and any other or
 * non-Visibility value gives false; back, true gives Visible and false gives Collapsed, never
 * Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Presentation.ViewModels
{
    public class VisibilityToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility vis) return vis == Visibility.Visible;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
