using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ASADedicatedManager.Properties;
using ASADedicatedManager.Services;
using Path = System.IO.Path;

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

        /// <summary>The open server tabs, in tab order.</summary>
        public List<ServerTab> ServerTabs { get; } = new List<ServerTab>();

        /// <summary>This machine's public address, once the lookup at start has answered.</summary>
        public string PublicIpText { get; private set; }

        public bool isAutoCollapseEnabled => AutoCollapseMenuItem.IsChecked;

        public MainWindow()
        {
            InitializeComponent();
            // profils.json and SavedTab.json live here, and the profile window expects the folder.
            Directory.CreateDirectory(appDataPath);
            AutoCollapseMenuItem.IsChecked = Settings.Default.AutoCollapseEnabled;
            _ = LoadPublicIpAsync();
            // Every tab follows the premium status: now, after the login, and whenever the
            // subscription window updates it.
            PremiumStatusService.Instance.PremiumStatusChanged += (s, e) => Dispatcher.Invoke(() =>
            {
                foreach (var serverTab in ServerTabs)
                {
                    serverTab.UpdatePremiumStatus(PremiumStatusService.Instance.IsPremiumUser);
                }
            });
            _ = UpdatePremiumStatusAsync();
            if (Settings.Default.ActivateBot)
            {
                _ = StartBotAsync();
            }
            Closed += async (s, e) => await StopBotAsync();
        }

        private async Task UpdatePremiumStatusAsync()
        {
            try
            {
                await PremiumStatusService.Instance.UpdatePremiumStatusAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("MainWindow: premium status check failed: " + ex.Message);
            }
        }

        private void SubscriptionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new SubscriptionWindow { Owner = this }.ShowDialog();
        }

        private async Task LoadPublicIpAsync()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    PublicIpText = (await client.GetStringAsync(Settings.Default.PublicIpServiceUrl)).Trim();
                }
            }
            catch (Exception ex)
            {
                PublicIpText = string.Empty;
                Console.WriteLine("MainWindow: public IP lookup failed: " + ex.Message);
            }
            PublicIpTextBlock.Text = PublicIpText;
        }

        public bool IsProfileOpenInTab(string profileName)
        {
            return ServerTabs.Any(tab => tab.ProfileName == profileName);
        }

        private void ProfilesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var profileWindow = new ProfileManagementWindow { Owner = this };
            if (profileWindow.ShowDialog() == true && profileWindow.SelectedProfile != null)
            {
                if (IsProfileOpenInTab(profileWindow.SelectedProfile.Name))
                {
                    MessageBox.Show("This profile is already open.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                OpenServerTab(profileWindow.SelectedProfile);
            }
        }

        /// <summary>
        /// Opens a profile as a tab whose header holds the server's status light, its name and a
        /// close button.
        /// </summary>
        private ServerTab OpenServerTab(Profile profile)
        {
            var serverTab = new ServerTab(profile);
            serverTab.UpdatePremiumStatus(PremiumStatusService.Instance.IsPremiumUser);
            serverTab.StatusEllipse = new Ellipse { Width = 10, Height = 10, Fill = Brushes.Red, Margin = new Thickness(0, 0, 5, 0) };
            var closeButton = new Button { Content = "x", Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(4, 0, 4, 0) };
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(serverTab.StatusEllipse);
            header.Children.Add(new TextBlock { Text = profile.Name });
            header.Children.Add(closeButton);
            var tabItem = new TabItem { Header = header, Content = serverTab };
            closeButton.Click += (s, e) => CloseServerTab(tabItem, serverTab);

            ServerTabs.Add(serverTab);
            ServerTabControl.Items.Add(tabItem);
            ServerTabControl.SelectedItem = tabItem;
            RefreshLaunchButtons();
            // A server started before the manager last closed is taken back under control.
            _ = serverTab.RetrieveAndControlServerProcess();
            return serverTab;
        }

        private void CloseServerTab(TabItem tabItem, ServerTab serverTab)
        {
            ServerTabs.Remove(serverTab);
            ServerTabControl.Items.Remove(tabItem);
            serverTab.Dispose();
            RefreshLaunchButtons();
        }

        /// <summary>
        /// "Start all" is offered while some tab can start its server and no all-server action
        /// runs; "Update all" while no all-server action runs.
        /// </summary>
        public void RefreshLaunchButtons()
        {
            StartAllServersButton.IsEnabled = !isAllServersActionRunning && ServerTabs.Any(tab => tab.LaunchButton.IsEnabled);
            UpdateAllServersButton.IsEnabled = !isAllServersActionRunning && ServerTabs.Count > 0;
        }

        private bool isAllServersActionRunning;

        /// <summary>
        /// Runs one action on every open tab in turn; a tab that fails is reported and the next
        /// one goes on.
        /// </summary>
        private async Task ForEachServerTabAsync(Func<ServerTab, Task> action)
        {
            isAllServersActionRunning = true;
            RefreshLaunchButtons();
            try
            {
                foreach (var serverTab in ServerTabs.ToList())
                {
                    try
                    {
                        await action(serverTab);
                    }
                    catch (Exception ex)
                    {
                        serverTab.ShowMessageModAuto($"{serverTab.ProfileName}: {ex.Message}", true);
                    }
                }
            }
            finally
            {
                isAllServersActionRunning = false;
                RefreshLaunchButtons();
            }
        }

        private async void StartAllServersButton_Click(object sender, RoutedEventArgs e)
        {
            await ForEachServerTabAsync(async serverTab =>
            {
                if (serverTab.IsServerRunning || serverTab.IsServerStarting)
                {
                    return;
                }
                serverTab.IsStartAllServersButtonClicked = true;
                try
                {
                    await serverTab.Automatic_LaunchServer();
                }
                finally
                {
                    serverTab.IsStartAllServersButtonClicked = false;
                }
            });
        }

        /// <summary>
        /// A running server is stopped, updated when a newer build is out, and started again; a
        /// stopped one is only updated.
        /// </summary>
        private async void UpdateAllServersButton_Click(object sender, RoutedEventArgs e)
        {
            await ForEachServerTabAsync(async serverTab =>
            {
                serverTab.IsUpdateAllServersButtonClicked = true;
                try
                {
                    if (serverTab.IsServerRunning)
                    {
                        await serverTab.SimpleShutdownOrRestartServer();
                    }
                    else
                    {
                        await serverTab.SimpleShutdownAndUpdateServer();
                    }
                }
                finally
                {
                    serverTab.IsUpdateAllServersButtonClicked = false;
                }
            });
        }

        /// <summary>
        /// Called on the UI thread when a tab's server starts, runs or stops.
        /// </summary>
        public Task HandleServerStatusChange(ServerTab serverTab)
        {
            RefreshLaunchButtons();
            return NotifyBotOfServerStatusAsync(serverTab);
        }

        public List<(string profileName, string filePath)> CollectGusIniPaths()
        {
            return ServerTabs.Select(tab => (tab.ProfileName, tab.GetGameUserSettingsFilePath())).ToList();
        }

        public List<(string profileName, string filePath)> CollectGameIniPaths()
        {
            return ServerTabs.Select(tab => (tab.ProfileName, tab.GetGameSettingsFilePath())).ToList();
        }

        public List<(string ServerName, string FilePath)> CollectModInfoPaths()
        {
            return ServerTabs.Select(tab => (tab.ProfileName, tab.GetModInfoFilePath())).ToList();
        }

        private void AutoCollapseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.AutoCollapseEnabled = AutoCollapseMenuItem.IsChecked;
            Settings.Default.Save();
        }
    }
}
