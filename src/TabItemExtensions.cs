/*
 * Defines an attached bool property, defaulting to false, that XAML can set on any element through
 * the usual static Get and Set accessors; no change callback is registered.
 */
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    public static class TabItemExtensions
    {
        public static readonly DependencyProperty IsPremiumTabItemProperty =
            DependencyProperty.RegisterAttached("IsPremiumTabItem", typeof(bool), typeof(TabItemExtensions), new PropertyMetadata(false));

        public static void SetIsPremiumTabItem(UIElement element, bool value) => element.SetValue(IsPremiumTabItemProperty, value);

        public static bool GetIsPremiumTabItem(UIElement element) => (bool)element.GetValue(IsPremiumTabItemProperty);
    }

}
