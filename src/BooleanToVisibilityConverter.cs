/*
 * Turns a bound value into a WPF Visibility for one-way bindings; anything but a true bool,
 * including null, collapses the element so it takes no layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASADedicatedManager
{
    /// <summary>
    /// Converts a boolean to Visible (true) or Collapsed (false or non-boolean).
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool isVisible)
            {
                return isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back through a two-way binding throws.
            throw new NotSupportedException();
        }
    }
}
