using System.Windows;

namespace ASADedicatedManager
{
    /// <summary>
    /// Provides extensions for checkboxes in the application.
    /// </summary>
    public static class CheckBoxExtensions
    {
        // Define a DependencyProperty named "IsPremiumCheckBox".
        public static readonly DependencyProperty IsPremiumCheckBoxProperty =
            DependencyProperty.RegisterAttached("IsPremiumCheckBox", typeof(bool), typeof(CheckBoxExtensions), new PropertyMetadata(false));

        // Setter for the IsPremiumCheckBox property.
        public static void SetIsPremiumCheckBox(UIElement element, bool value)
        {
            // Attached flag marking a checkbox as premium; CheckBoxForegroundConverter reads it as
            // its third binding value.
            element.SetValue(IsPremiumCheckBoxProperty, value);
        }

        // Getter for the IsPremiumCheckBox property.
        public static bool GetIsPremiumCheckBox(UIElement element)
        {
            // Unset elements return the registered default of false.
            return (bool)element.GetValue(IsPremiumCheckBoxProperty);
        }
    }
}
