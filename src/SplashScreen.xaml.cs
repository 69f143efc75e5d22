/*
 * A window that loads its XAML content and closes itself from its SplashVideo_MediaEnded handler
 * when playback ends.
 */
using System.Windows;

namespace ASADedicatedManager
{
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashVideo_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
