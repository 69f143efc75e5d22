/*
 * Picks a check box foreground from a multi-binding of three values in fixed order: popup flag,
 * checked state, premium flag. The popup flag overrides the other two.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ASADedicatedManager
{
    public class CheckBoxForegroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three values yields UnsetValue, so the property falls back to its
            // default.
            if (values.Length < 3)
                return DependencyProperty.UnsetValue;

            // A null or non-bool entry counts as false, so a null IsChecked gives dark red.
            bool useLightThemeForPopup = values[0] is bool b1 && b1;
            bool isChecked = values[1] is bool b2 && b2;
            bool isPremium = values[2] is bool b3 && b3;

            // For popups (using light theme), make the foreground white
            if (useLightThemeForPopup)
            {
                return new SolidColorBrush(Colors.White);
            }

            // For main window with default dark theme, assign colors:
            if (isChecked)
            {
                return isPremium ? Brushes.Gold : Brushes.Green;
            }
            else
            {
                return Brushes.DarkRed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
