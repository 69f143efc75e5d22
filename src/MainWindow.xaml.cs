using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    /// <summary>
    /// The main window: one tab per open server profile, and the way to the profile window.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager");

        /// <summary>
        /// One open tab as SavedTab.json keeps it.
        /// </summary>
        public class TabData
        {
            public string ProfileName { get; set; }
        }

        public MainWindow()
        {
            InitializeComponent();
            // profils.json and SavedTab.json live here, and the profile window expects the folder.
            Directory.CreateDirectory(appDataPath);
        }

        public bool IsProfileOpenInTab(string profileName)
        {
            return ServerTabControl.Items.OfType<TabItem>().Any(tab => (string)tab.Header == profileName);
        }

        private void ProfilesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var profileWindow = new ProfileManagementWindow { Owner = this };
            profileWindow.ShowDialog();
        }
    }
}
