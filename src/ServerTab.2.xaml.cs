/*
 * Covers two jobs of the server tab: pruning and managing player-profile backup zip files, and
 * finding and applying dedicated-server updates. An update check starts in
 * CheckForDedicatedUpdates, which the one-second UI timer tick calls once nextUpdateTime is due.
 * It calls Checkmanifest, which compares the manifest id in the local app manifest file with the
 * public gid returned by a depot info web service. When they differ and auto-update is on,
 * AutoUpdateShutdownOrRestartServer warns players, stops the server, updates it and restarts it
 * while holding the shared RestartManager lock. The flags isChekingInProgress, isUpdating and
 * semaphoreacquired, together with nextUpdateTime, are shared by these methods and decide whether
 * a tick is skipped and whether the timers are re-armed.
 */
using Discord;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.CodeDom;

namespace ASADedicatedManager
{
    /// <summary>
    /// Logique d'interaction pour ServerTab.xaml
    /// </summary>
    public partial class ServerTab : UserControl, IDisposable, IServerTab, INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the newest filesToKeep zip files whose names contain id and deletes the rest. For
        /// example, with 7 matches and filesToKeep 5, indexes 5 and 6 (the two oldest by
        /// LastWriteTime) are removed. With filesToKeep 0, every match is deleted.
        /// </summary>
        private void DeleteOldPlayerProfileBackups(string backupDir, int filesToKeep, string id)
        {
            try
            {
                var directoryInfo = new DirectoryInfo(backupDir);
                // Sorting newest first puts the files to keep at the front, so deletion can start
                // at index filesToKeep.
                var zipFiles = directoryInfo.GetFiles("*" + id + "*.zip")
                                              .OrderByDescending(f => f.LastWriteTime)
                                              .ToList();

                if (zipFiles.Count > filesToKeep)
                {
                    for (int i = filesToKeep; i < zipFiles.Count; i++)
                    {
                        // The per-file try lets one locked or failing file be logged while the
                        // loop goes on to the remaining older files.
                        try
                        {
                            zipFiles[i].Delete();
                            // Dispatcher.Invoke runs synchronously, so the lambda still sees the
                            // current value of i. FullName stays readable after Delete because
                            // FileInfo keeps the path it was created with.
                            Dispatcher.Invoke(() => AddLog("Purging old Player Profile backup files: '" + zipFiles[i].FullName + "'"));
                        }
                        catch (Exception ex)
                        {
                            Dispatcher.Invoke(() => AddLog($"Error deleting Player rofile file '{zipFiles[i].FullName}': " + ex.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures in listing the directory, such as a missing
                // backupDir. In that case nothing is deleted.
                Dispatcher.Invoke(() => AddLog("Error retrieving backup Player Profile files: " + ex.Message));
            }
        }
        /// <summary>
        /// Sends only an in-game notice naming the player; the profile save itself happens
        /// elsewhere. Nothing is sent when the server is down, when RCON is missing or when the
        /// show-save-message checkbox is off.
        /// </summary>
        private async Task SavePlayerProfileRconMessage(string name)
        {
            if (!IsServerRunning)
            {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command Save Player Profile for Now.", true);
                return;
            }
            bool shouldShowSaveMessage = false;
            // The checkbox is read through the Dispatcher because this async method may continue
            // on a non-UI thread.
            Dispatcher.Invoke(() =>
            {
                shouldShowSaveMessage = showSaveMessageCheckBox.IsChecked == true;
            });
            if (_rconManager == null)
            {
                Dispatcher.Invoke(() => AddLog("RCON Manager is not initialized."));
                return;
            }
            try
            { 
                var currentTime = DateTime.Now.ToString("HH:mm:ss");
                // Double quotes become single quotes so the name cannot close the quoted
                // notification text. CR and LF become spaces so the RCON command stays on one
                // line. A null name interpolates as an empty string.
                string safeName = name?.Replace("\"", "'").Replace("\r", " ").Replace("\n", " ");
                bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                if (shouldShowSaveMessage)
                {
                    Dispatcher.Invoke(() =>
                    {
                        isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked == true;
                    });
                    // The checkbox picks the notification command, with its fixed display
                    // arguments and icon path, over a plain ServerChat line.
                    if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                        await _rconManager.SendCommandAsync($"am.sendnotification 0 \"{safeName} your profile was saved at {currentTime}\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");
                    else
                        await _rconManager.SendCommandAsync($"ServerChat {safeName} your profile was saved at {currentTime}");
                }
            }
            catch (Exception ex)
            {
                // Send failures are only logged; the caller is not told that the message was not
                // delivered.
                Dispatcher.Invoke(() => AddLog("Error while executing RCON command for Save Player Profile: " + ex.Message));
            }
        }
        private void RefreshPlayerProfileBackupsButton_Click(object sender, RoutedEventArgs e)
        {
            LoadPlayerProfileBackups();
        }
        /// <summary>
        /// Deletes the backup files behind the grid's selected rows after confirmation, then
        /// removes those rows from Backups.
        /// </summary>
        private void DeletePlayerProfileBackupButton_Click(object sender, RoutedEventArgs e)
        {
            IList selectedBackups = BackupsDataGrid.SelectedItems;
            if (selectedBackups != null && selectedBackups.Count > 0)
            {
                var result = MessageBox.Show("Are you sure you want to delete the selected backup(s)?", "Confirm Deletion", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Each selected item is cast to PlayerBackup. A file already gone from
                        // disk produces a warning box but does not stop the loop.
                        foreach (PlayerBackup selectedBackup in selectedBackups)
                        {
                            var backupFilePath = selectedBackup.FilePath;
                            if (File.Exists(backupFilePath))
                            {
                                File.Delete(backupFilePath);
                            }
                            else
                            {
                                MessageBox.Show($"The file '{backupFilePath}' does not exist.", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        // The remaining list is built from the selection before Backups is
                        // cleared. Rows whose file was missing are dropped too, since the filter
                        // uses the selection and not the deletions. Backups is then refilled from
                        // the remaining items.
                        List<PlayerBackup> updatedBackups = Backups.ToList();
                        updatedBackups.RemoveAll(item => selectedBackups.Contains(item));
                        Backups.Clear();
                        foreach (PlayerBackup backup in updatedBackups)
                        {
                            Backups.Add(backup);
                        }
                        MessageBox.Show("Selected backups deleted successfully.", "Files Deleted", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        // If a deletion throws midway, files deleted before it stay deleted but
                        // Backups is left unchanged.
                        MessageBox.Show("An error occurred while deleting files: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select one or more backups to delete.", "No Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Opens the PlayerProfile subfolder of the folder typed in BackupFolderTextBox, or of the
        /// map directory when the box is empty. For example, "X" becomes "X\PlayerProfile".
        /// </summary>
        private void OpenPlayerProfileBackupFolderButton_Click(object sender, RoutedEventArgs e)
        {
            string fullBackupPath = BackupFolderTextBox.Text;
            if (string.IsNullOrEmpty(fullBackupPath))
            {
                fullBackupPath = Path.Combine(GetMapDirectoryPath(), "PlayerProfile");
            }
            else
            {
                fullBackupPath = Path.Combine(fullBackupPath, "PlayerProfile");
            }

            if (Directory.Exists(fullBackupPath))
            {
                Process.Start("explorer.exe", fullBackupPath);
            }
            else
            {
                MessageBox.Show($"The directory '{fullBackupPath}' does not exist.", "Directory Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// The object parameter fits a timer callback. The work is moved to the UI thread. Invoke
        /// returns once the async lambda reaches its first unfinished await, so the calling thread
        /// does not wait for the check to finish.
        /// </summary>
        private void CheckForDedicatedUpdates(object state)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                // While a check is running, the UI timer's ticks and the update timer find it
                // and leave it to finish; it sets the next due time itself.
                if (isChekingInProgress)
                    return;
                if (IsServerRunning)
                {
                    await CheckManifestAndReact();
                }
                else
                {
                    ShowMessageModAuto("The server is not currently active. The update has not been performed, but verification continues. It will be effective when the server is turned on.", true);
                }
                // The next due time is counted from the end of this check, including any update
                // run inside it, and not from when the check started.
                nextUpdateTime = DateTime.UtcNow.Add(updateInterval);
                // The thread timer is re-armed only when auto-update is on and neither an update
                // nor the restart lock is active. Otherwise it is stopped, and the UI tick still
                // triggers checks once nextUpdateTime passes.
                if (IsAutoUpdateDedicatedEnabled && !isUpdating && !semaphoreacquired)
                {
                    updateTimer.Change(updateInterval, updateInterval);
                }
                else
                {
                    updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            });
        }
        /// <summary>
        /// Checkmanifest also returns false when the check fails or is skipped. Those cases, and a
        /// found change with auto-update off, all end in the "no update found" message with the
        /// full interval as the wait.
        /// </summary>
        private async Task CheckManifestAndReact()
        {
            if (await Checkmanifest() && IsAutoUpdateDedicatedEnabled)
            {
                ShowMessageModAuto("An update of the dedicated server was found on Steam. The server will be stopped, updated, and restarted", true);
                await AutoUpdateShutdownOrRestartServer();
            }
            else
            {
                string remaining = FormatTimeSpan(updateInterval);
                ShowMessageModAuto($"No new dedicated server update found on Steam. Next check in {remaining}.", true);
            }
        }
        /// <summary>
        /// Builds a coarse text from the largest unit reached, dropping smaller units. For example,
        /// 1 day 2 h 30 min gives "1 day(s) 2 hour(s) 30 minute(s)", 90 min gives "1 hour(s) 30
        /// minute(s)" and 45 s gives "45 second(s)".
        /// </summary>
        private string FormatTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan.TotalDays >= 1)
            {
                int days = (int)timeSpan.TotalDays;
                int hours = timeSpan.Hours;
                int minutes = timeSpan.Minutes;
                return $"{days} day(s) {hours} hour(s) {minutes} minute(s)";
            }
            else if (timeSpan.TotalHours >= 1)
            {
                int hours = (int)timeSpan.TotalHours;
                int minutes = timeSpan.Minutes;
                return $"{hours} hour(s) {minutes} minute(s)";
            }
            else if (timeSpan.TotalMinutes >= 1)
            {
                int minutes = (int)timeSpan.TotalMinutes;
                return $"{minutes} minute(s)";
            }
            else
            {
                int seconds = (int)timeSpan.TotalSeconds;
                return $"{seconds} second(s)";
            }
        }
        /// <summary>
        /// Performs the automatic server update sequence: stops the server (with delay and notifications),
        /// updates the dedicated server files, and restarts the server if required.
        /// </summary>
        private async Task AutoUpdateShutdownOrRestartServer()
        {
            // canUpdate records whether the RestartManager lock was taken. The finally block
            // releases the lock only in that case, including after any early return taken once the
            // lock is held.
            bool canUpdate = false;
            try
            {
                ShowMessageModAuto("Stopping server for update...", true);
                updateTimer.Change(Timeout.Infinite, Timeout.Infinite);   // Stop the update timer.
                StopUiUpdateTimer();
                TimeRemainingLabel.Content = "Updating...";
                // isUpdating makes UiUpdateTimer_Tick return early for the whole sequence, so no
                // new check starts while the server is being stopped or updated.
                isUpdating = true;
                await DelayHelper.WaitRandomDelayAsync();
                ShowMessageModAuto("Attempting to acquire RestartManager semaphore for automatic update.", true);
                // Waits for the shared restart lock with the argument 14400, which the log message
                // reports as seconds. This keeps this update from overlapping another restart or
                // update that holds the same lock.
                canUpdate = await RestartManager.Instance.WaitToRestartAsync(14400);
                if (!canUpdate)
                {
                    ShowMessageModAuto("Error: Unable to acquire update lock within 14400 seconds.", true);
                    return;
                }
                semaphoreacquired = true;
                ShowMessageModAuto("RestartManager semaphore acquired for automatic update.", true);
                if (!IsServerRunning)
                {
                    ShowMessageModAuto("Server is not running Exit", true);
                    return;
                }
                // The manifest is checked again after the possibly long wait for the lock. With
                // auto-update on and no change found, the sequence ends here and the finally block
                // releases the lock.
                if (!await Checkmanifest() && IsAutoUpdateDedicatedEnabled)
                {
                    ShowMessageModAuto("Update not needed server already up to date", true);
                    return;
                }
                // Delay before stopping the server, using the selected minutes from the UI.
                for (int minutesLeft = selectedDelayMinutes; minutesLeft > 0; minutesLeft--)
                {
                    // Auto-update is rechecked before each minute, so turning it off during the
                    // countdown stops the sequence before the server is stopped. For example,
                    // selectedDelayMinutes 3 gives warnings at 3, 2 and 1 minutes, which is three
                    // minutes in all. A value of 0 or less skips the countdown.
                    if (!IsAutoUpdateDedicatedEnabled)
                    {
                        isUpdating = false;
                        TimeRemainingLabel.Content = "Automatic update canceled before stopping the server";
                        ShowMessageModAuto("Automatic update canceled before stopping the server", true);
                        await Checkmanifest();
                        return;
                    }
                    await ProcessRconMessageAsync(minutesLeft, false);
                    await Task.Delay(TimeSpan.FromMinutes(1));
                    ShowMessageModAuto($"Update in progress. Please wait for {minutesLeft - 1} minute(s) to warn players in game every minute before shutdown.", true);
                }
                // Disable crash detection to avoid unwanted behavior during automatic backup/restart.
                Dispatcher.Invoke(() => CrashDetectionCheckBox.IsChecked = false);
                // Waits for the process to exit by polling once per second, so the update does not
                // start while the server files may still be in use. A serverProcessId of 0 or less
                // skips the wait.
                await Automatic_StopServer();
                // Wait until the server process has fully exited.
                while (serverProcessId > 0 && ProcessExists(serverProcessId))
                {
                    await Task.Delay(1000);
                }
                // The update runs only after the process has exited, and the restart runs only
                // after the update has completed.
                await PerformUpdateAsync(true, false, 0);
                await AttemptServerRestart();
            }
            catch (Exception ex)
            {
                // Both timers are stopped here. If auto-update is still on, the finally block
                // starts them again.
                ShowMessageModAuto("Error during automatic update: " + ex.Message, true);
                updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                StopUiUpdateTimer();
            }
            finally
            {
                // The five-second pause comes before Release, so the next holder of the shared
                // lock starts a little after this tab's restart.
                if (canUpdate)
                {
                    ShowMessageModAuto("Cooldown started before releasing semaphore.", true);
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    RestartManager.Instance.Release();
                    ShowMessageModAuto("RestartManager semaphore released after cooldown.", true);
                }
                semaphoreacquired = false;
                isUpdating = false;
                // The timers are restored only when auto-update is on. The label uses the hh
                // specifier, which shows only the hours component, so a wait of 1 day 2 hours
                // reads 02:00:00.
                if (IsAutoUpdateDedicatedEnabled)
                {
                    updateTimer.Change(updateInterval, updateInterval);
                    StartUiUpdateTimer();
                    TimeSpan remaining = GetTimeUntilNextUpdate();
                    TimeRemainingLabel.Content = $"Next check for update in: {remaining:hh\\:mm\\:ss}";
                }
            }
        }
        /// <summary>
        /// DateTime.MinValue means no check has set a due time yet. Past due times are clamped to
        /// zero, so the result is never negative.
        /// </summary>
        public TimeSpan GetTimeUntilNextUpdate()
        {
            if (nextUpdateTime == DateTime.MinValue)
                return TimeSpan.Zero;
            TimeSpan remaining = nextUpdateTime - DateTime.UtcNow;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
        /// <summary>
        /// Runs every second on the UI thread. When the due time has passed, it starts a check
        /// directly. Otherwise it refreshes the countdown label.
        /// </summary>
        private void UiUpdateTimer_Tick(object sender, EventArgs e)
        {
            if (isUpdating)
                return;
            if (nextUpdateTime <= DateTime.UtcNow)
            {
                CheckForDedicatedUpdates(null);
            }
            else
            {
                TimeSpan remaining = nextUpdateTime - DateTime.UtcNow;
                TimeRemainingLabel.Content = $"Next check for update in: {remaining:hh\\:mm\\:ss}";
            }
        }
        /// <summary>
        /// Creates the timer lazily and starts it only if it is not running, so repeated calls do
        /// not stack Tick handlers.
        /// </summary>
        private void StartUiUpdateTimer()
        {
            if (uiUpdateTimer == null)
            {
                uiUpdateTimer = new DispatcherTimer();
                uiUpdateTimer.Interval = TimeSpan.FromSeconds(1);
                uiUpdateTimer.Tick += UiUpdateTimer_Tick;
            }
            if (!uiUpdateTimer.IsEnabled)
            {
                uiUpdateTimer.Start();
            }
        }
        /// <summary>
        /// Detaches the handler and drops the timer, so the next StartUiUpdateTimer builds a fresh
        /// one. Calling this when no timer exists does nothing.
        /// </summary>
        private void StopUiUpdateTimer()
        {
            if (uiUpdateTimer != null)
            {
                uiUpdateTimer.Stop();
                uiUpdateTimer.Tick -= UiUpdateTimer_Tick;
                uiUpdateTimer = null;
            }
        }
        /// <summary>
        /// Manual check button handler. LoadOfficialServerStatusAsync is started without awaiting,
        /// so this handler does not wait for it. The catch only sees exceptions that escape
        /// Checkmanifest, which handles most of its own errors.
        /// </summary>
        private async void Button_Click_Verify_Update(object sender, RoutedEventArgs e)
        {
            try
            {
                await Checkmanifest();
                LoadOfficialServerStatusAsync();
            }
            catch (Exception)
            {
                UpdateStatusLabel.Content = ResourceWrapper.GetResourceString("UnableRetrieveServerVersion");
                UpdateStatusLabel.Foreground = new SolidColorBrush(Colors.Red);
            }
        }
        /// <summary>
        /// Returns true only when the local and remote manifest ids both exist and differ under
        /// ordinal comparison. A skip, a missing file, a failed parse or three failed requests all
        /// return false with a message.
        /// </summary>
        public async Task<bool> Checkmanifest()
        {
            // The binaries path is computed before the try so the finally block can re-enable the
            // check button only when those binaries exist and isPremium is set.
            string serverExePath = Path.Combine(Path.Combine(serverPath, "ShooterGame"), "Binaries", "Win64");
            bool shooterGameBinariesExists = Directory.Exists(serverExePath);
            // Both skip returns happen before the try, so the finally block does not run for them
            // and the button is left as it was.
            if (isChekingInProgress)
            {
                ShowMessageModAuto("Manifest check skipped because a check is currently in progress.", true);
                return false;
            }
            if (isUpdateInProgress)
            {
                ShowMessageModAuto("Manifest check skipped because an update is currently in progress.", true);
                return false;
            }
            Dispatcher.Invoke(() =>
            {
                // The flag is set before any await. A second call then sees it and skips,
                // including one started by the timer paths in CheckForDedicatedUpdates.
                isChekingInProgress = true;
                CheckUpdate.IsEnabled = false;
            });
            try
            {
                Dispatcher.Invoke(() =>
                {
                    UpdateStatusLabel.Foreground = new SolidColorBrush(Colors.DeepSkyBlue);
                    UpdateStatusLabel.Content = ResourceWrapper.GetResourceString("Checkingupdate");
                });
                string localAcfPath = Path.Combine(serverPath, "steamapps", "appmanifest_2430930.acf");
                if (!File.Exists(localAcfPath))
                    throw new FileNotFoundException($"The file '{localAcfPath}' was not found.");
                // Reads the manifest id of the depot installed under the app from the local
                // manifest file. The same app and depot ids are used in the web request and in the
                // JSON path.
                string manifestValue = GetManifestValueFromAcf(localAcfPath, "2430931");
                if (string.IsNullOrEmpty(manifestValue))
                    throw new Exception("Unable to retrieve manifest value from appmanifest file.");
                // Ensure manifestValue is formatted consistently
                manifestValue = manifestValue.Trim();
                // The service base URL comes from application settings, so the endpoint can be
                // changed without code edits.
                string apiUrl = $"{Properties.Settings.Default.DepotInfoServiceUrl}/v1/info/2430930";
                string currentManifest = "";
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.UserAgent.ParseAdd("ASADedicatedManagerApp/1.0");
                    client.DefaultRequestHeaders.Referrer = null;
                    int retryCount = 0;
                    JToken depot2430931 = null;
                    // Each attempt either fills currentManifest from the public gid or throws into
                    // the catch below, which counts the failure and backs off; the loop runs until
                    // the gid is read, not merely the depot.
                    while (retryCount < 3 && string.IsNullOrEmpty(currentManifest))
                    {
                        try
                        {
                            var response = await client.GetStringAsync(apiUrl);
                            var apiData = JObject.Parse(response);
                            var statusToken = apiData.SelectToken("status");
                            // A status of "failed" is thrown as an exception so it counts as a
                            // failed attempt and is retried like a network error.
                            if (statusToken != null && statusToken.ToString().Equals("failed", StringComparison.OrdinalIgnoreCase))
                            {
                                throw new HttpRequestException("API response status failed.");
                            }
                            var app2430930 = apiData.SelectToken("data.2430930");
                            if (app2430930 == null || !app2430930.HasValues)
                            {
                                throw new HttpRequestException("Missing or empty app data for 2430930 in the API response.");
                            }
                            depot2430931 = app2430930.SelectToken("depots.2430931");
                            if (depot2430931 == null)
                                throw new HttpRequestException("Missing depot 2430931 in the API response.");
                            // The JSON path data.<app>.depots.<depot>.manifests.public.gid must be
                            // present at every level. Any missing level throws into the retry
                            // catch.
                            var gidToken = depot2430931.SelectToken("manifests.public.gid");
                            if (gidToken == null)
                                throw new Exception("Missing 'gid' in public manifests in the API response.");
                            // Ensure currentManifest is formatted consistently
                            currentManifest = gidToken.ToString().Trim();
                        }
                        catch (Exception)
                        {
                            retryCount++;
                            if (retryCount < 3)
                            {
                                // Exponential backoff with jitter: after the first failure the
                                // wait is 2000 to 2999 ms, and after the second it is 4000 to 4999
                                // ms. The third failure stops the check and returns false. The
                                // message shows whole seconds, for example 2 or 4.
                                int delayMs = (int)(Math.Pow(2, retryCount) * 1000) + random.Next(0, 1000);
                                ShowMessageModAuto($"Retrying in {delayMs / 1000} seconds...", true);
                                await Task.Delay(delayMs);
                            }
                            else
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    UpdateStatusLabel.Content = ResourceWrapper.GetResourceString("Checkupdatefailed");
                                    UpdateStatusLabel.Foreground = new SolidColorBrush(Colors.Red);
                                });
                                ShowMessageModAuto($"API response failed after {retryCount} attempts. Update check aborted.", true);
                                return false;
                            }
                        }
                    }
                }
                // The ids are compared as trimmed strings with no numeric parsing, so any
                // difference in text counts as an update.
                bool hasChanged = !string.Equals(manifestValue, currentManifest, StringComparison.Ordinal);
                Dispatcher.Invoke(() =>
                {
                    UpdateStatusLabel.Content = ResourceWrapper.GetResourceString(hasChanged ? "ServerUpdateRequired" : "ServerIsUpToDate");
                    UpdateStatusLabel.Foreground = new SolidColorBrush(hasChanged ? Colors.Red : Colors.GreenYellow);
                });
                ShowMessageModAuto("Local Manifest Value: " + manifestValue, true);
                ShowMessageModAuto("Current Manifest from API: " + currentManifest, true);
                ShowMessageModAuto($"Update needed: {hasChanged}", true);
                return hasChanged;
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() =>
                {
                    UpdateStatusLabel.Content = ResourceWrapper.GetResourceString("Checkupdatefailed");
                    UpdateStatusLabel.Foreground = new SolidColorBrush(Colors.Red);
                });
                ShowMessageModAuto("An error occurred: " + ex.Message, true);
                return false;
            }
            finally
            {
                // The flag is cleared on whatever thread the method resumes on. The button is
                // updated through the Dispatcher.
                isChekingInProgress = false;
                Dispatcher.Invoke(() => CheckUpdate.IsEnabled = (shooterGameBinariesExists && isPremium));
            }
        }
        /// <summary>
        /// Walks AppState, then InstalledDepots, then depotId, then manifest in the parsed tree. A
        /// missing key or a non-dictionary node at any level returns null, which Checkmanifest
        /// turns into an error. Parse errors from ParseAcfFile pass through to the caller.
        /// </summary>
        private string GetManifestValueFromAcf(string acfFilePath, string depotId)
        {
            string acfContent = File.ReadAllText(acfFilePath);
            var acfData = ParseAcfFile(acfContent);
            if (acfData.TryGetValue("AppState", out dynamic appState))
            {
                if (appState is Dictionary<string, object> appStateDict)
                {
                    if (appStateDict.TryGetValue("InstalledDepots", out dynamic installedDepots))
                    {
                        if (installedDepots is Dictionary<string, object> installedDepotsDict)
                        {
                            if (installedDepotsDict.TryGetValue(depotId, out dynamic depot))
                            {
                                if (depot is Dictionary<string, object> depotDict)
                                {
                                    if (depotDict.TryGetValue("manifest", out dynamic manifest))
                                    {
                                        return manifest as string;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Line-based parser for the quoted key/value text format. A stack of dictionaries tracks
        /// nesting, with the current innermost dictionary on top. An empty file gives an empty root
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> ParseAcfFile(string content)
        {
            // Splitting on both CR and LF with RemoveEmptyEntries handles CRLF and LF files alike.
            var lines = content.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var rootDict = new Dictionary<string, object>();
            var stack = new Stack<Dictionary<string, object>>();
            stack.Push(rootDict);
            string currentKey = null;
            foreach (var line in lines)
            {
                string trimmedLine = line.Trim();
                if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith("//"))
                {
                    continue;
                }
                try
                {
                    // A "{" line opens a child dictionary under the key named on the previous
                    // line. For example, the lines "AppState" then "{" create root["AppState"] and
                    // make it the target for the lines that follow.
                    if (trimmedLine == "{")
                    {
                        if (currentKey == null)
                            throw new FormatException("Unexpected '{' without key");
                        var newDict = new Dictionary<string, object>();
                        stack.Peek()[currentKey] = newDict;
                        stack.Push(newDict);
                        currentKey = null;
                    }
                    else if (trimmedLine == "}")
                    {
                        // The root is never popped. A closing brace with only the root left
                        // throws.
                        if (stack.Count > 1)
                            stack.Pop();
                        else
                            throw new FormatException("Unexpected '}' without matching '{'");
                    }
                    else if (trimmedLine.StartsWith("\""))
                    {
                        // One quoted token on a line holds a key until the next "{". Two tokens
                        // store a string value, and a repeated key overwrites the earlier value.
                        // For example, "manifest" "123" stores manifest = 123 in the current
                        // dictionary. Three or more tokens throw.
                        var matches = Regex.Matches(trimmedLine, @"""([^""]*)""");
                        if (matches.Count == 1)
                        {
                            currentKey = matches[0].Groups[1].Value;
                        }
                        else if (matches.Count == 2)
                        {
                            string key = matches[0].Groups[1].Value;
                            string value = matches[1].Groups[1].Value;
                            stack.Peek()[key] = value;
                            currentKey = null;
                        }
                        else
                        {
                            throw new FormatException("Invalid line format: " + trimmedLine);
                        }
                    }
                    else
                    {
                        throw new FormatException("Invalid line format: " + trimmedLine);
                    }
                }
                catch (FormatException ex)
                {
                    // Only FormatException is caught here. It is logged and rethrown with its
                    // original stack, so GetManifestValueFromAcf and Checkmanifest still see the
                    // failure.
                    ShowMessageModAuto("Error parsing ACF file: " + ex.Message, true);
                    throw;
                }
            }
            // More than one dictionary left on the stack means a "{" was never closed.
            if (stack.Count != 1)
                throw new FormatException("Mismatched braces in ACF file");
            return rootDict;
        }
    }
}
