using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace ASADedicatedManager
{
    public partial class ServerTab
    {
        /// <summary>
        /// Installs or updates the dedicated server (Steam app 2430930) in serverPath with SteamCMD,
        /// adding "validate" when asked. retryCount counts the failed runs so far: a failed run is
        /// tried again until three have failed. Progress goes to the management log, the outcome
        /// through ShowMessageModAuto with isAutomatic, and the update status is checked afterwards.
        /// </summary>
        private async Task PerformUpdateAsync(bool isAutomatic, bool validate = false, int retryCount = 0)
        {
            if (IsServerRunning)
            {
                ShowMessageModAuto("Error the server is running. Stop it before updating the dedicated server.", isAutomatic);
                return;
            }
            if (isUpdateInProgress)
            {
                ShowMessageModAuto("An update is already in progress. The update request has been cancelled...", isAutomatic);
                return;
            }
            // Blocks start, stop and the manifest check until SteamCMD has finished.
            isUpdateInProgress = true;
            Dispatcher.Invoke(() =>
            {
                Launch.IsEnabled = false;
                Update.IsEnabled = false;
                Validate.IsEnabled = false;
                OpenRollbackWindow.IsEnabled = false;
            });
            int exitCode = -1;
            try
            {
                string steamCmdExe = Path.Combine(serverPath, "steamcmd", "steamcmd.exe");
                // A missing steamcmd.exe is copied from SteamCMDInstall beside the program, as
                // Button_RecopySteamCMD_Clickl does.
                if (!File.Exists(steamCmdExe))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(steamCmdExe));
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SteamCMDInstall", "steamcmd.exe"), steamCmdExe, true);
                }
                ShowMessageModAuto(validate ? "SteamCMD: validating the dedicated server files..." : "SteamCMD: installing or updating the dedicated server...", true);
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = steamCmdExe,
                    Arguments = $"+force_install_dir \"{serverPath}\" +login anonymous +app_update 2430930{(validate ? " validate" : "")} +quit",
                    WorkingDirectory = Path.GetDirectoryName(steamCmdExe),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (Process process = new Process { StartInfo = startInfo })
                {
                    // Every SteamCMD output line is shown in the management log as progress.
                    process.OutputDataReceived += (s, args) =>
                    {
                        if (!string.IsNullOrWhiteSpace(args.Data))
                        {
                            ShowMessageModAuto("SteamCMD: " + args.Data, true);
                        }
                    };
                    process.Start();
                    process.BeginOutputReadLine();
                    await process.WaitForExitAsync();
                    exitCode = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto("Error while running SteamCMD: " + ex.Message, true);
            }
            finally
            {
                isUpdateInProgress = false;
                // Update, Validate and Rollback come back only when isPremium is set, as in
                // ResetUIState.
                Dispatcher.Invoke(() =>
                {
                    Launch.IsEnabled = true;
                    Update.IsEnabled = isPremium;
                    Validate.IsEnabled = isPremium;
                    OpenRollbackWindow.IsEnabled = isPremium;
                });
            }

            if (exitCode == 0)
            {
                WriteDefaultConfigFiles();
                ShowMessageModAuto(validate ? "The dedicated server files were validated successfully." : "The dedicated server was installed or updated successfully.", isAutomatic);
            }
            else if (retryCount < 2)
            {
                ShowMessageModAuto($"Warning SteamCMD ended with exit code {exitCode}. New attempt {retryCount + 2} of 3...", true);
                await PerformUpdateAsync(isAutomatic, validate, retryCount + 1);
                return;
            }
            else
            {
                ShowMessageModAuto($"Error SteamCMD ended with exit code {exitCode} after 3 attempts. The dedicated server was not updated.", isAutomatic);
            }
            // SteamCMD rewrites steamapps\appmanifest_2430930.acf, which Checkmanifest compares
            // with the current build to refresh the update status.
            await Checkmanifest();
        }

        private async void Update_Click(object sender, RoutedEventArgs e)
        {
            await PerformUpdateAsync(false);
        }

        private async void Validate_Click(object sender, RoutedEventArgs e)
        {
            await PerformUpdateAsync(false, true);
        }

        /// <summary>
        /// Deletes the save of the selected map (world, players, tribes) after a confirmation, with
        /// the server stopped. An empty .ark is put back, as for a new map, so the map stays
        /// selectable.
        /// </summary>
        private void Wipe_Click(object sender, RoutedEventArgs e)
        {
            if (IsServerRunning)
            {
                MessageBox.Show("The server is running. Stop it before wiping the server.", "Server Running", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (MapFoldersComboBox.SelectedItem == null)
            {
                MessageBox.Show("Please select a map folder.", "No Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string selectedMapName = MapFoldersComboBox.SelectedItem.ToString();
            string selectedArkFile = ArkFilesComboBox.SelectedItem as string;
            string mapDirPath = Path.Combine(GetMapDirectoryPath(), selectedMapName);

            if (MessageBox.Show($"All the save data of the map '{selectedMapName}' (world, players and tribes) will be deleted. Make a backup first if you may need it. Do you want to continue?", "Confirm Wipe", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                if (Directory.Exists(mapDirPath))
                {
                    Directory.Delete(mapDirPath, true);
                }
                Directory.CreateDirectory(mapDirPath);
                if (!string.IsNullOrEmpty(selectedArkFile))
                {
                    using (File.Create(Path.Combine(mapDirPath, selectedArkFile)))
                    {
                        // File is created
                    }
                }
                UpdateFromSelectedMapFolder();
                MessageBox.Show($"The map '{selectedMapName}' was wiped.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (IOException ioEx)
            {
                MessageBox.Show("An I/O error occurred: " + ioEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (UnauthorizedAccessException authEx)
            {
                MessageBox.Show("Access denied: " + authEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resets GameUserSettings.ini and Game.ini after a confirmation, with the server stopped:
        /// each is copied to its .bak and replaced by the default one. Both editors are reloaded
        /// afterwards.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            if (IsServerRunning)
            {
                MessageBox.Show("The server is running. Stop it before resetting the server config.", "Server Running", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (MessageBox.Show("GameUserSettings.ini and Game.ini will be reset to their defaults: a .bak copy of each is kept. Do you want to continue?", "Confirm Reset", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                string configPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer");
                foreach (string fileName in new[] { "GameUserSettings.ini", "Game.ini" })
                {
                    string filePath = Path.Combine(configPath, fileName);
                    if (File.Exists(filePath))
                    {
                        // The file may still carry the read-only lock set while the server runs.
                        RemoveReadOnlyAttribute(filePath);
                        File.Copy(filePath, filePath + ".bak", true);
                        File.Delete(filePath);
                    }
                }
                WriteDefaultConfigFiles();
                Reload_Click(null, null);
                Button_ReloadGame_Click(null, null);
                MessageBox.Show("The server config was reset.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (IOException ioEx)
            {
                MessageBox.Show("An I/O error occurred: " + ioEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (UnauthorizedAccessException authEx)
            {
                MessageBox.Show("Access denied: " + authEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The dedicated server writes no config until its first start, but the launch reads its
        /// ports, RCON settings and session name from GameUserSettings.ini. A missing file gets
        /// these settings (RCON on, with a random admin password) and a missing Game.ini an empty
        /// game mode section, so the editors and the first launch have something to read.
        /// </summary>
        private void WriteDefaultConfigFiles()
        {
            string configPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer");
            Directory.CreateDirectory(configPath);
            string gameUserSettingsPath = Path.Combine(configPath, "GameUserSettings.ini");
            if (!File.Exists(gameUserSettingsPath))
            {
                File.WriteAllLines(gameUserSettingsPath, new[]
                {
                    "[ServerSettings]",
                    "RCONEnabled=True",
                    "RCONPort=27020",
                    "ServerAdminPassword=" + Guid.NewGuid().ToString("N").Substring(0, 12),
                    "[SessionSettings]",
                    "SessionName=" + ProfileName,
                    "Port=7777",
                    "QueryPort=27015"
                });
            }
            string gameIniPath = Path.Combine(configPath, "Game.ini");
            if (!File.Exists(gameIniPath))
            {
                File.WriteAllLines(gameIniPath, new[] { "[/script/shootergame.shootergamemode]" });
            }
        }
    }
}
