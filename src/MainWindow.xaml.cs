using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
using Newtonsoft.Json;
using Path = System.IO.Path;

namespace ASADedicatedManager
{
    /// <summary>
    /// The main window: one tab per open server profile, and the way to the profile window.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager");
        private static readonly string savedTabsPath = Path.Combine(appDataPath, "SavedTab.json");
        private static readonly string profilesPath = Path.Combine(appDataPath, "profils.json");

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
            Loaded += async (s, e) => await RestoreSavedTabsAsync();
        }

        /// <summary>
        /// Reopens the tabs that were open when the program last closed, then starts the servers
        /// whose profile asks to be started with the program.
        /// </summary>
        private async Task RestoreSavedTabsAsync()
        {
            if (!File.Exists(savedTabsPath) || !File.Exists(profilesPath))
            {
                return;
            }
            var savedTabs = JsonConvert.DeserializeObject<List<TabData>>(File.ReadAllText(savedTabsPath)) ?? new List<TabData>();
            var profiles = JsonConvert.DeserializeObject<List<Profile>>(File.ReadAllText(profilesPath)) ?? new List<Profile>();
            var reopened = savedTabs
                .Select(tab => profiles.FirstOrDefault(profile => profile.Name == tab.ProfileName))
                .Where(profile => profile != null && !IsProfileOpenInTab(profile.Name))
                .Select(OpenServerTab)
                .ToList();

            foreach (var serverTab in reopened)
            {
                if (!(await serverTab.GetUserProfileAsync()).AutoStartServer)
                {
                    continue;
                }
                serverTab.IsAutoStartEnabled = true;
                try
                {
                    await serverTab.StartServerAutomatically();
                }
                catch (Exception ex)
                {
                    serverTab.ShowMessageModAuto($"Auto start failed: {ex.Message}", true);
                }
                finally
                {
                    serverTab.IsAutoStartEnabled = false;
                }
            }
        }

        // SavedTab.json mirrors the open tabs, in tab order.
        private void SaveOpenTabs()
        {
            var tabs = ServerTabs.Select(tab => new TabData { ProfileName = tab.ProfileName }).ToList();
            File.WriteAllText(savedTabsPath, JsonConvert.SerializeObject(tabs, Formatting.Indented));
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

        private void ReleaseNotesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new MainWindowReleaseNotes { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Contributors/contributors.json beside the program holds the two lists.
        /// </summary>
        private class ContributorsFile
        {
            public ObservableCollection<Contributor> Donations { get; set; } = new ObservableCollection<Contributor>();
            public ObservableCollection<NonFinancialContributor> OtherContributions { get; set; } = new ObservableCollection<NonFinancialContributor>();
        }

        private void ContributorsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Contributors", "contributors.json");
                var contributors = JsonConvert.DeserializeObject<ContributorsFile>(File.ReadAllText(filePath)) ?? new ContributorsFile();
                new ContributorWindow(contributors.Donations, contributors.OtherContributions) { Owner = this }.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to load the contributors: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
            SaveOpenTabs();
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
            SaveOpenTabs();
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
                if (serverTab.IsServerRunning || serverTab.IsServerStarting || !serverTab.LaunchButton.IsEnabled)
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
        /// stopped one is only updated. Update is a premium button on the tab, so a tab without
        /// premium is left alone and named in a message at the end.
        /// </summary>
        private async void UpdateAllServersButton_Click(object sender, RoutedEventArgs e)
        {
            var notPremiumTabs = new List<string>();
            await ForEachServerTabAsync(async serverTab =>
            {
                if (!serverTab.isPremium)
                {
                    notPremiumTabs.Add(serverTab.ProfileName);
                    return;
                }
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
            if (notPremiumTabs.Count > 0)
            {
                MessageBox.Show("These servers were left alone, because updating needs a premium account:\n" + string.Join("\n", notPremiumTabs), "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Called on the UI thread when a tab's server starts, runs or stops. The launch buttons are
        /// refreshed once the tab's current work is done, as a stopping tab re-enables its Launch
        /// only after it tells of the change.
        /// </summary>
        public Task HandleServerStatusChange(ServerTab serverTab)
        {
            Dispatcher.InvokeAsync(RefreshLaunchButtons);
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
