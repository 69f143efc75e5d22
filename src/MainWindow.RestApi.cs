using System;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;

namespace ASADedicatedManager
{
    /// <summary>
    /// The program's own REST API: started and stopped from the "REST API" menu, with the access
    /// token its routes require.
    /// </summary>
    public partial class MainWindow
    {
        private ApiServer _apiServer;

        /// <summary>
        /// Reads the API addresses from config.json in the folder ApiServer names, writing one with
        /// local defaults when it is missing.
        /// </summary>
        private ApiConfig LoadApiConfig()
        {
            string configFilePath = Path.Combine(appDataPath, "config.json");
            if (!File.Exists(configFilePath))
            {
                var defaultConfig = new ApiConfig { ListeningUrl = "http://localhost:5000/", BaseUrl = "http://localhost:5000" };
                File.WriteAllText(configFilePath, JsonConvert.SerializeObject(defaultConfig, Formatting.Indented));
                return defaultConfig;
            }
            return JsonConvert.DeserializeObject<ApiConfig>(File.ReadAllText(configFilePath));
        }

        private void StartApiServerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A stopped listener is closed for good, so every start takes a new server.
                _apiServer = new ApiServer(LoadApiConfig(), this);
                _apiServer.Start();
                Closed -= StopApiServerOnClosed;
                Closed += StopApiServerOnClosed;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to start API server: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            RefreshApiServerMenuItems();
        }

        private void StopApiServerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            _apiServer?.Stop();
            RefreshApiServerMenuItems();
        }

        private void StopApiServerOnClosed(object sender, EventArgs e)
        {
            _apiServer?.Stop();
        }

        private void RefreshApiServerMenuItems()
        {
            bool isRunning = _apiServer != null && _apiServer.IsListening;
            StartApiServerMenuItem.IsEnabled = !isRunning;
            StopApiServerMenuItem.IsEnabled = isRunning;
        }

        private void ShowApiTokenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowApiToken(newToken: false);
        }

        private void NewApiTokenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ShowApiToken(newToken: true);
        }

        /// <summary>
        /// Shows the access token and copies it to the clipboard; one is generated when asked or
        /// when none exists, replacing the old one.
        /// </summary>
        private void ShowApiToken(bool newToken)
        {
            try
            {
                // The running server's own manager, so a new token is accepted at once.
                var tokenManager = _apiServer?.TokenManager ?? new ApiServerTokenManager();
                string token = !newToken && tokenManager.HasTokens()
                    ? tokenManager.GetAllTokens().Keys.First()
                    : tokenManager.GenerateToken("REST API");
                Clipboard.SetText(token);
                MessageBox.Show($"REST API access token (copied to the clipboard):\n\n{token}\n\nSend it as the header \"Authorization: Bearer {token}\".", "REST API token", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to get the API token: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
