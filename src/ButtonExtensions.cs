using System.Windows;

namespace ASADedicatedManager
{
    /// <summary>
    /// Provides extensions for buttons in the application.
    /// </summary>
    public static class ButtonExtensions
    {
        // Define a DependencyProperty named "IsPremiumButton".
        public static readonly DependencyProperty IsPremiumButtonProperty =
            DependencyProperty.RegisterAttached("IsPremiumButton", typeof(bool), typeof(ButtonExtensions), new PropertyMetadata(false));

        // Setter for the IsPremiumButton property.
        public static void SetIsPremiumButton(UIElement element, bool value)
        {
            // Attached flag marking a button as premium; it defaults to false, so unmarked buttons
            // read as not premium.
            element.SetValue(IsPremiumButtonProperty, value);
        }

        // Getter for the IsPremiumButton property.
        public static bool GetIsPremiumButton(UIElement element)
        {
            // The cast cannot fail because the property was registered as bool with a bool
            // default.
            return (bool)element.GetValue(IsPremiumButtonProperty);
        }
    }
}
