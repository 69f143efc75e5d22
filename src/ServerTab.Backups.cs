using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    /// <summary>
    /// World and player-profile backups: zips, pruning, the backup lists, restore and the
    /// periodic backup timer.
    /// </summary>
    public partial class ServerTab
    {
        // When the running backup timer fires next.
        private DateTime nextBackupTime;

        /// <summary>
        /// Writes a line to the tab's management log.
        /// </summary>
        private void AddLog(string message)
        {
            ShowMessageModAuto(message, true);
        }

        /// <summary>
        /// True when the RCON connection exists and has not been disposed.
        /// </summary>
        private bool checkRCONauthenticated()
        {
            return _rconManager != null && !_rconManager.IsDisposed;
        }

        #region World backups

        /// <summary>
        /// Adds every file under sourceDir to the archive as {entryRoot}/{path relative to
        /// sourceDir}. Files are read with FileShare.ReadWrite, so those the running server keeps
        /// open can still be copied.
        /// </summary>
        private void AddDirectoryToZip(string sourceDir, ZipArchive archive, CompressionLevel level, string entryRoot)
        {
            foreach (string filePath in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
            {
                string entryName = entryRoot + "/" + Path.GetRelativePath(sourceDir, filePath).Replace('\\', '/');
                ZipArchiveEntry entry = archive.CreateEntry(entryName, level);
                using (var source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var target = entry.Open())
                {
                    source.CopyTo(target);
                }
            }
        }

        /// <summary>
        /// Zips the whole map folder into backupDir as {mapName}_{yyyyMMddHHmmss}.zip, the same
        /// zip ZipAndSaveWorld makes.
        /// </summary>
        private Task CreateBackupZipEntire(string mapDirPath, string mapName, string backupDir)
        {
            return Task.Run(() =>
            {
                Directory.CreateDirectory(backupDir);
                var zipFilePath = Path.Combine(backupDir, $"{mapName}_{DateTime.Now:yyyyMMddHHmmss}.zip");
                using (var zipStream = new FileStream(zipFilePath, FileMode.Create))
                using (var zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    AddDirectoryToZip(mapDirPath, zipArchive, CompressionLevel.Optimal, mapName);
                }
            });
        }

        /// <summary>
        /// Keeps the filesToKeep newest zips of backupDir and deletes the others, as
        /// DeleteOldPlayerProfileBackups does for one player's zips.
        /// </summary>
        private Task DeleteOldBackups(string backupDir, int filesToKeep)
        {
            return Task.Run(() =>
            {
                try
                {
                    var zipFiles = new DirectoryInfo(backupDir).GetFiles("*.zip")
                                                               .OrderByDescending(f => f.LastWriteTime)
                                                               .ToList();

                    for (int i = filesToKeep; i < zipFiles.Count; i++)
                    {
                        try
                        {
                            zipFiles[i].Delete();
                            AddLog("Purging old backup files: '" + zipFiles[i].FullName + "'");
                        }
                        catch (Exception ex)
                        {
                            AddLog($"Error deleting backup file '{zipFiles[i].FullName}': " + ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddLog("Error retrieving backup files: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Lists the world-backup zips of the backup folder, newest first. An empty backup box
        /// falls back to the default folder, as in ZipAndSaveWorld.
        /// </summary>
        private void LoadFullBackups()
        {
            string backupDir = BackupFolderTextBox.Text;
            if (string.IsNullOrEmpty(backupDir))
            {
                backupDir = Path.Combine(GetMapDirectoryPath(), "Full_Serveur_Backup");
            }

            var backups = new List<BackupFileInfo>();
            if (Directory.Exists(backupDir))
            {
                backups = new DirectoryInfo(backupDir).GetFiles("*.zip")
                                                      .OrderByDescending(f => f.CreationTime)
                                                      .Select(f => new BackupFileInfo { FileName = f.Name, CreationTime = f.CreationTime, FullPath = f.FullName })
                                                      .ToList();
            }
            FullBackupsDataGrid.ItemsSource = backups;
        }

        /// <summary>
        /// Restores the selected world backup with the server stopped. The zip's entries start
        /// with the map folder's name, so extracting it into the map directory puts the files back
        /// in the folder they came from; files of that folder that the zip does not hold are kept.
        /// </summary>
        private async void RestoreBackupButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(FullBackupsDataGrid.SelectedItem is BackupFileInfo selectedBackup))
            {
                MessageBox.Show("Please select a backup to restore.", "No Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (IsServerRunning)
            {
                MessageBox.Show("Please stop the server before restoring a backup.", "Server Running", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string mapDirectoryPath = GetMapDirectoryPath();
            var result = MessageBox.Show($"Restore '{selectedBackup.FileName}'? The files it holds will overwrite those in '{mapDirectoryPath}'.", "Confirm Restore", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                await Task.Run(() => ZipFile.ExtractToDirectory(selectedBackup.FullPath, mapDirectoryPath, true));
                AddLog("Backup restored: " + selectedBackup.FullPath);
                MessageBox.Show("Backup restored successfully.", "Restore Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while restoring the backup: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Locks the manual backup while a full backup runs. Once it is over, the backup list
        /// shows the new zip and the Dashboard's Save world and Stop server buttons work again.
        /// </summary>
        private void UpdateButtonsState(bool enabled)
        {
            ManualBackupButton.IsEnabled = enabled;
            if (enabled)
            {
                LoadFullBackups();
                DashboardCtrl.gamecmdbutton.IsEnabled = true;
                DashboardCtrl.serstopbutton.IsEnabled = true;
            }
        }

        #endregion

        #region Backup timer

        /// <summary>
        /// Starts the periodic full backup. The interval is the first number of the selected
        /// BackupIntervalComboBox item, in minutes. Also called with (null, null) when the server
        /// starts; then it starts only if EnableBackupCheckBox is ticked.
        /// </summary>
        private void StartBackupTimerButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null && EnableBackupCheckBox.IsChecked != true) return;
            int minutes = 0;
            if (BackupIntervalComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                var match = Regex.Match(selectedItem.Content.ToString(), @"\d+");
                if (match.Success)
                {
                    int.TryParse(match.Value, out minutes);
                }
            }
            if (minutes <= 0)
            {
                AddLog("Error: no valid backup interval is selected. The backup timer was not started.");
                return;
            }

            backupTimer.Interval = TimeSpan.FromMinutes(minutes);
            backupTimer.Start();
            nextBackupTime = DateTime.Now.Add(backupTimer.Interval);
            StartBackupTimerButton.IsEnabled = false;
            StopBackupTimerButton.IsEnabled = true;
            AddLog($"Backup timer started: a full backup every {minutes} minutes.");
        }

        /// <summary>
        /// Stops the periodic full backup. Also called with (null, null) whenever the server stops.
        /// </summary>
        private void StopBackupTimerButton_Click(object sender, RoutedEventArgs e)
        {
            backupTimer?.Stop();
            // Both buttons locked because RCON is not set up stay locked; otherwise Start is
            // offered again.
            StartBackupTimerButton.IsEnabled = StartBackupTimerButton.IsEnabled || StopBackupTimerButton.IsEnabled;
            StopBackupTimerButton.IsEnabled = false;
            AddLog("Backup timer stopped.");
        }

        private async void BackupTimer_Tick(object sender, EventArgs e)
        {
            nextBackupTime = DateTime.Now.Add(backupTimer.Interval);
            try
            {
                await PerformFullBackupAsync();
            }
            catch (Exception ex)
            {
                AddLog(ex.Message);
            }
        }

        private void LabelUpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateTimerStatusLabel();
        }

        /// <summary>
        /// Shows when the backup timer fires next, or that no backup is planned.
        /// </summary>
        private void UpdateTimerStatusLabel()
        {
            NextBackupLabel.Text = backupTimer != null && backupTimer.IsEnabled
                ? ResourceWrapper.GetResourceString("NextBackupPrefix") + nextBackupTime.ToString("HH:mm:ss")
                : ResourceWrapper.GetResourceString("NoNextBackup");
        }

        #endregion

        #region Player profile backups

        /// <summary>
        /// Zips one profile file into {backup folder}\PlayerProfile (the map directory stands in
        /// for an empty backup folder) as {id}_{yyyyMMddHHmmss}_{reason}_{name}.zip, where id is
        /// the profile's file name; the entry is {mapName}/{profile file}. Returns the zip's path.
        /// </summary>
        private Task<string> CreatePlayerProfileBackupZip(string profileFilePath, string mapName, string backupDir, string name = "", string reason = "manual")
        {
            if (string.IsNullOrEmpty(backupDir))
            {
                backupDir = GetMapDirectoryPath();
            }
            string playerProfileDir = Path.Combine(backupDir, "PlayerProfile");
            string id = Path.GetFileNameWithoutExtension(profileFilePath);
            // Characters a file name cannot hold are replaced, so any player name fits.
            string safeName = string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            string zipFilePath = Path.Combine(playerProfileDir, $"{id}_{DateTime.Now:yyyyMMddHHmmss}_{reason}_{safeName}.zip");

            return Task.Run(() =>
            {
                Directory.CreateDirectory(playerProfileDir);
                using (var zipStream = new FileStream(zipFilePath, FileMode.Create))
                using (var zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    ZipArchiveEntry entry = zipArchive.CreateEntry(mapName + "/" + Path.GetFileName(profileFilePath), CompressionLevel.Optimal);
                    using (var source = new FileStream(profileFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var target = entry.Open())
                    {
                        source.CopyTo(target);
                    }
                }
                return zipFilePath;
            });
        }

        /// <summary>
        /// Backs up {map dir}\{map}\{id}.arkprofile of a player who joined or left (reason
        /// "connect" or "disconnect"), prunes that player's old zips and tells them in chat. It is
        /// not awaited by its caller; one profile save runs at a time.
        /// </summary>
        private async void SavePlayerProfile(string name, string id, string reason)
        {
            await semaphoresavplayerprofile.WaitAsync();
            try
            {
                string mapName = null;
                string backupDir = null;
                bool isPlayerProfileFilesToKeepValid = false;
                int playerProfileFilesToKeep = 0;
                Dispatcher.Invoke(() =>
                {
                    mapName = MapFoldersComboBox.SelectedItem?.ToString();
                    backupDir = BackupFolderTextBox.Text;
                    if (BackupPlayerProfileFilesToKeepComboBox.SelectedItem is ComboBoxItem selectedItem)
                    {
                        isPlayerProfileFilesToKeepValid = int.TryParse(selectedItem.Content.ToString(), out playerProfileFilesToKeep);
                    }
                });
                if (mapName == null)
                {
                    AddLog("Error: no map folder is selected. The profile of " + name + " was not backed up.");
                    return;
                }

                string profileFilePath = Path.Combine(GetMapDirectoryPath(), mapName, id + ".arkprofile");
                if (!File.Exists(profileFilePath))
                {
                    AddLog("Profile file not found: " + profileFilePath);
                    return;
                }

                string zipFilePath = await CreatePlayerProfileBackupZip(profileFilePath, mapName, backupDir, name, reason);
                AddLog($"Player profile of {name} backed up ({reason}): {zipFilePath}");

                if (isPlayerProfileFilesToKeepValid)
                {
                    DeleteOldPlayerProfileBackups(Path.GetDirectoryName(zipFilePath), playerProfileFilesToKeep, id);
                }
                else
                {
                    AddLog("Error: 'ArkPlayerProfile Files to Keep' combobox isn't valid. Unable to delete old backups.");
                }

                await SavePlayerProfileRconMessage(name);
                Dispatcher.Invoke(() => LoadPlayerProfileBackups());
            }
            catch (Exception ex)
            {
                AddLog("Error while backing up the profile of " + name + ": " + ex.Message);
            }
            finally
            {
                semaphoresavplayerprofile.Release();
            }
        }

        /// <summary>
        /// Fills Backups from the zips of {backup folder}\PlayerProfile, newest first, reading
        /// ID, Time, Status and Name back from the {id}_{yyyyMMddHHmmss}_{reason}_{name}.zip file
        /// name. Zips named otherwise are not listed.
        /// </summary>
        private void LoadPlayerProfileBackups()
        {
            Backups.Clear();
            string backupDir = BackupFolderTextBox.Text;
            string playerProfileDir = Path.Combine(string.IsNullOrEmpty(backupDir) ? GetMapDirectoryPath() : backupDir, "PlayerProfile");
            if (!Directory.Exists(playerProfileDir))
            {
                return;
            }

            // The id is taken up to the first "_{14 digits}_", so a map name used as id (manual
            // backups) may hold underscores, and so may the player name at the end.
            var fileNameRegex = new Regex(@"^(?<id>.+?)_(?<time>\d{14})_(?<status>[^_]+)_(?<name>.*)$");
            foreach (var file in new DirectoryInfo(playerProfileDir).GetFiles("*.zip").OrderByDescending(f => f.LastWriteTime))
            {
                var match = fileNameRegex.Match(Path.GetFileNameWithoutExtension(file.Name));
                if (!match.Success || !DateTime.TryParseExact(match.Groups["time"].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                {
                    continue;
                }
                Backups.Add(new PlayerBackup
                {
                    Time = time.ToString("yyyy-MM-dd HH:mm:ss"),
                    Name = match.Groups["name"].Value,
                    ID = match.Groups["id"].Value,
                    FilePath = file.FullName,
                    Status = match.Groups["status"].Value
                });
            }
        }

        #endregion
    }
}
