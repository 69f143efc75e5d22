/*
 * Chooses a tab's background from three bound values, in order: selected, an open flag, and
 * whether the tab is marked premium. Non-bool values count as false. Selection wins with a fixed
 * #303030 brush, a marked tab turns Gold when the flag is set, and everything else is DarkRed.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace ASADedicatedManager
{
    public class TabItemBackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than three values it returns UnsetValue, so the binding falls back to its
            // default.
            if (values.Length < 3)
                return System.Windows.DependencyProperty.UnsetValue;

            bool isSelected = values[0] is bool b && b;
            bool isOpenPremiumOrangeTab = values[1] is bool o && o;
            bool isPremiumTabItem = values[2] is bool t && t;

            if (isSelected)
                return (Brush)new BrushConverter().ConvertFromString("#303030");

            if (isPremiumTabItem)
                return isOpenPremiumOrangeTab ? Brushes.Gold : Brushes.DarkRed;
            
            return Brushes.DarkRed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
    }
}
