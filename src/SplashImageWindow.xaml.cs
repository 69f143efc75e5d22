/*
 * A window whose code only loads its XAML-defined content when it is constructed.
 */
using System.Windows;

namespace ASADedicatedManager
{
    public partial class SplashImageWindow : Window
    {
        public SplashImageWindow()
        {
            InitializeComponent();
        }
    }
}
