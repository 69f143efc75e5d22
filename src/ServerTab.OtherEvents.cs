/*
 * Event handlers and helpers for one server tab. They cover file and folder chores (recopying
 * steamcmd, opening the ini folder, clearing the custom map, cluster id and path), filling IP
 * fields, and a crash-detection loop. Ticking the crash box waits 10 s, then starts a thread-pool
 * timer that runs CheckAndRestartServerAsync once a minute, with the isChecking flag preventing
 * overlapping runs. Both that check and RetrieveAndControlServerProcess read the three-line
 * serverInfo.txt written by SaveServerInfo, then match the process by PID, start time and
 * SessionName in its command line. The last methods schedule the wild-dino destroy timer and its
 * countdown label.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Newtonsoft.Json;

using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Timer = System.Threading.Timer;

namespace ASADedicatedManager
{
    public partial class ServerTab
    {
        /// <summary>
        /// Deletes any steamcmd folder directly under rootPath, rebuilds an empty steamcmd folder
        /// under serverPath, and copies in the steamcmd.exe shipped in the application's
        /// SteamCMDInstall folder. Any exception stops the remaining steps. A failure after a
        /// delete therefore leaves the target folder empty or missing. The error is shown by type,
        /// and the more specific catches come before the general one.
        /// </summary>
        private void Button_RecopySteamCMD_Clickl(object sender, RoutedEventArgs e)
        {
            string oldSteamCMDPath = Path.Combine(rootPath, "steamcmd");
            string targetServerPath = Path.Combine(serverPath, "steamcmd");
            string targetSteamCmdExe = Path.Combine(targetServerPath, "steamcmd.exe");
            string sourceSteamCmdExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SteamCMDInstall", "steamcmd.exe");

            try
            {
                // The copy under rootPath is only removed, never refreshed; the new executable
                // goes under serverPath alone.
                if (Directory.Exists(oldSteamCMDPath)) { Directory.Delete(oldSteamCMDPath, true); }
                // CreateDirectory does nothing if the folder exists, so this only ensures the
                // parent is present before the subfolder is rebuilt.
                Directory.CreateDirectory(serverPath);

                // Deleting the whole folder also discards every other file steamcmd had placed
                // there, so afterwards only steamcmd.exe remains.
                if (Directory.Exists(targetServerPath)) { Directory.Delete(targetServerPath, true); }
                Directory.CreateDirectory(targetServerPath);

                // The overwrite flag is true, so the copy also succeeds if a file somehow already
                // exists at the target.
                File.Copy(sourceSteamCmdExe, targetSteamCmdExe, true);

                MessageBox.Show("Copy ok", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (IOException ioEx) { MessageBox.Show("An I/O error occurred: " + ioEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (UnauthorizedAccessException authEx) { MessageBox.Show("Access denied: " + authEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception ex) { MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        private void OpeniniFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // This is the folder holding the server's Game.ini and GameUserSettings.ini, the same
            // paths used by the crash and resume code below.
            string directoryPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer");
            // Explorer runs as a separate process that is not awaited; the handler returns at
            // once.
            if (Directory.Exists(directoryPath)) { Process.Start("explorer.exe", directoryPath); }
            else { MessageBox.Show($"The directory '{directoryPath}' does not exist.", "Directory Not Found", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Clears the custom map path and its activation flag in the "serverProfil" profile, then
        /// blanks the matching UI fields. If no profile can be loaded, a default UserProfile is
        /// created and saved with these two fields cleared.
        /// </summary>
        private void RemoveSpecialMapBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();

                profile.CutomMapPath = "";
                profile.CutomMapActivated = false;

                // The profile is saved before the UI is touched, so if saving throws, the text
                // boxes keep their old values and the error is shown.
                profileManager.SaveProfile(profile, "serverProfil");

                CustomMapPathTextBox.Text = "";
                AltSaveDirectoryNameTextBox.Text = "";
                CustomMapActivatedCheckBox.IsChecked = false;
            }
            catch (Exception ex) { MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Produces a random GUID in the standard hyphenated form (8-4-4-4-12 hex digits). It is
        /// only placed in the text box and is not saved here.
        /// </summary>
        private void GenerateIdButton_Click(object sender, RoutedEventArgs e)
        {
            Guid guid = Guid.NewGuid();
            string clutserIdValue = guid.ToString();
            ClutserIdTextBox.Text = clutserIdValue;
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog from WPF, and the using block disposes it.
        /// Cancelling, or a blank selection, leaves the text box unchanged.
        /// </summary>
        private void BrowseClusterPathButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true; 
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                    ClutserPathTextBox.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// After an explicit Yes, resets the stored conversion state so a conversion can be
        /// attempted again: success and store use are cleared and converttostore is set. The
        /// checkboxes are then locked to match, with store use off and disabled and the conversion
        /// box enabled but unchecked. This means the user must opt in again before anything runs.
        /// </summary>
        private void EmergencyUnlockButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var confirmResult = MessageBox.Show(
            "⚠ WARNING ⚠\n\nThis action should only be used in case of an issue during the conversion process.\n\nIt will override the stored data status and allow another conversion attempt.\n\nOnly proceed if you are fully aware of the consequences.\n\nDo you want to continue?",
            "Emergency Unlock Confirmation",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

            // A YesNo box offers only the two buttons, so anything other than Yes leaves the
            // profile and the UI untouched.
            if (confirmResult != MessageBoxResult.Yes) return;

            // Like the map reset above, a missing profile is replaced by a default one, so the
            // flags are always written.
            var data = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
            data.converttostoresucces = false;
            data.usestore = false;
            data.converttostore = true;
            profileManager.SaveProfile(data, "serverProfil");
            this.usestoreCheckBox.IsChecked = false;
            this.usestoreCheckBox.IsEnabled = false;
            this.converttostoreCheckBox.IsEnabled = true;
            this.converttostoreCheckBox.IsChecked = false;
            this.BackupTransferPlayerDatasCheckBox.IsEnabled = false;

            MessageBox.Show(
            "Emergency unlock has been successfully applied.\n\nYou can now retry the conversion process.",
            "Emergency Unlock Successful",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the add-section window modally for this server's folder. ReloadConfiguration is
        /// subscribed while the window is open, so a successful add refreshes this tab.
        /// </summary>
        private void OpenAddSectionWindow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var addSectionWindow = new ServerTabAddSectionGusiniWindow();
            try
            {
                addSectionWindow.ServerPath = this.serverPath;
                addSectionWindow.SectionAddedSuccessfully += ReloadConfiguration;

                addSectionWindow.ShowDialog();
            }
            finally
            {
                // The handler is removed in finally, so it is detached even if ShowDialog throws
                // and the window keeps no reference back to this tab.
                addSectionWindow.SectionAddedSuccessfully -= ReloadConfiguration;
            }
        }

        /// <summary>
        /// Copies the address chosen in the RCON IP combo box into the MultiHome field, using the
        /// selected item's ToString text.
        /// </summary>
        private void UseLocalIpButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ipAddressComboBox.SelectedItem != null)
                MultiHomeTextBox.Text = ipAddressComboBox.SelectedItem.ToString();
            else
                MessageBox.Show("Please select an IP address from: ip Address selected for RCON.", "Information");
        }

        /// <summary>
        /// Takes the public IP the main window has already fetched. If that fetch has not finished,
        /// the text may be empty and an empty value is copied.
        /// </summary>
        private void UseExternalIpButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Application.Current.MainWindow is MainWindow mainWindow)
                ServerIpTextBox.Text = mainWindow.PublicIpText;
            else
                MessageBox.Show("Unable to retrieve public IP address.");
        }

        /// <summary>
        /// Runs only when auto IP is ticked, polling every 100 ms for up to 10 s until the main
        /// window has a public IP. For example, if the IP arrives after 2.3 s, about 23 polls run
        /// before the box is filled. The loop also ends early if the main window is not a
        /// MainWindow, and then nothing is written. Being async void, its exceptions cannot be
        /// caught by the caller.
        /// </summary>
        private async void UpdateServerIpIfAutoSelected()
        {
            if (AutoServerIpCheckBox.IsChecked == true)
            {
                TimeSpan timeout = TimeSpan.FromSeconds(10);
                DateTime start = DateTime.Now;
                while (Application.Current.MainWindow is MainWindow mainWindow && string.IsNullOrEmpty(mainWindow.PublicIpText))
                {
                    // Once 10 s have passed without an IP, a message is shown and the field keeps
                    // its previous value.
                    if (DateTime.Now - start > timeout)
                    {
                        MessageBox.Show("Timeout reached without retrieving public IP address.");
                        return;
                    }
                    await Task.Delay(100);
                }
                // After an await on the UI context the code is already on the UI thread, so this
                // Invoke runs inline. The fallback text applies only if the property reads null at
                // this moment.
                this.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.MainWindow is MainWindow mainWindow)
                        ServerIpTextBox.Text = mainWindow.PublicIpText ?? "Public IP address not available";
                });
            }
        }

        /// <summary>
        /// Ticking the box, including setting IsChecked from code, starts monitoring through the
        /// Checked event.
        /// </summary>
        private void CrashDetectionCheckBox_Checked(object sender, RoutedEventArgs e) { StartServerProcessMonitoring(); }

        /// <summary>
        /// Unticking, including from code during a crash restart, stops monitoring.
        /// </summary>
        private void CrashDetectionCheckBox_Unchecked(object sender, RoutedEventArgs e) { StopServerProcessMonitoring(); }

        /// <summary>
        /// The isMonitoring flag makes repeated Checked events start only one monitor. A new
        /// cancellation source is made for each session. After a cancellable 10 s grace period
        /// shown in yellow, a timer is created that fires at once and then every minute, with the
        /// status shown in green.
        /// </summary>
        private void StartServerProcessMonitoring()
        {
            if (isMonitoring) return;
            isMonitoring = true;
            monitoringCancellationTokenSource = new CancellationTokenSource();
            var token = monitoringCancellationTokenSource.Token;
            ShowMessageModAuto("CRASH DETECTION: Pending monitoring (10 Seconds)", true);
            this.Dispatcher.Invoke(() => SetEllipseYellow());
            TimeSpan delay = TimeSpan.FromSeconds(10);
            TimeSpan period = TimeSpan.FromMinutes(1);
            // The continuation is also registered with the token, so a cancel during the delay
            // skips it. The check inside covers a cancel that arrives just as the delay completes.
            // UI changes go through Dispatcher.Invoke because the continuation may run off the UI
            // thread.
            Task.Delay(delay, token).ContinueWith(t =>
            {
                if (t.IsCanceled || token.IsCancellationRequested) return;
                ShowMessageModAuto("CRASH DETECTION: Start monitoring", true);
                this.Dispatcher.Invoke(() => SetEllipseGreen());
                // A due time of zero makes the first check run about 10 s after monitoring was
                // enabled, then once per period of 1 minute.
                serverMonitorTimer = new System.Threading.Timer(OnServerMonitorTimerElapsed, null, TimeSpan.Zero, period);
            }, token);
        }

        /// <summary>
        /// Runs on a timer thread. One check can last over 30 s (two 15 s waits plus a restart), so
        /// isChecking makes a tick return at once while a previous check is still running.
        /// </summary>
        private void OnServerMonitorTimerElapsed(object state)
        {
            if (isChecking) return;
            isChecking = true;
            // The token is captured now. If monitoring was stopped and the source nulled,
            // CancellationToken.None is used instead.
            var token = monitoringCancellationTokenSource?.Token ?? System.Threading.CancellationToken.None;
            // The continuation clears isChecking however the check ends, including a fault or
            // cancellation, so later ticks are not blocked for good.
            _ = Task.Run(async () => { await CheckAndRestartServerAsync(token); }, token).ContinueWith(t => isChecking = false);
        }

        /// <summary>
        /// Can be called when nothing is running, because the null checks skip the missing parts.
        /// isMonitoring is cleared so the next tick of the box can start a fresh session.
        /// </summary>
        private void StopServerProcessMonitoring()
        {
            if (monitoringCancellationTokenSource != null)
            {
                // Cancel comes before Dispose so the pending 10 s delay, and any check that is
                // waiting or retrying, see the cancellation.
                monitoringCancellationTokenSource.Cancel();
                monitoringCancellationTokenSource.Dispose();
                monitoringCancellationTokenSource = null;
            }
            if (serverMonitorTimer != null)
            {
                serverMonitorTimer.Dispose();
                serverMonitorTimer = null;
            }
            isMonitoring = false;
            ShowMessageModAuto("CRASH DETECTION: Monitoring stopped", true);
            this.Dispatcher.Invoke(() => SetEllipseRed());
        }

        /// <summary>
        /// Sets the monitoring dot's colour on the UI thread. It assigns directly when already
        /// there and otherwise marshals with Invoke.
        /// </summary>
        private void SetEllipseColor(Color color)
        {
            if (this.Dispatcher.CheckAccess())
                MonitoringStatusEllipse.Fill = new SolidColorBrush(color);
            else
                this.Dispatcher.Invoke(() =>
                {
                    MonitoringStatusEllipse.Fill = new SolidColorBrush(color);
                });
        }

        private void SetEllipseRed() { SetEllipseColor(Colors.Red); }

        private void SetEllipseGreen() { SetEllipseColor(Colors.SpringGreen); }

        private void SetEllipseYellow() { SetEllipseColor(Colors.Yellow); }

        /// <summary>
        /// Runs one crash check. It returns early on cancellation, while the server is starting, or
        /// when a shutdown was intentional, in which case that flag is used up. Otherwise it tries
        /// up to three times, 15 s apart, to match the process recorded in serverInfo.txt. If every
        /// attempt fails, it resets the tab on the UI thread and restarts the server.
        /// </summary>
        private async Task CheckAndRestartServerAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                isChecking = false;
                return;
            }
            // A server that is still starting may not match yet, so the whole check is skipped
            // rather than counted as a crash.
            if (isServerStarting)
            {
                isChecking = false;
                return;
            }
            // An intentional stop is used up by one tick: both flags are cleared on the UI thread
            // and no restart happens. The next tick checks normally.
            if (isServerShutdownIntentional)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (wasAutomaticShutdown) wasAutomaticShutdown = false;
                    isServerShutdownIntentional = false;
                });
                isChecking = false;
                return;
            }
            // These defaults remain when the file is missing or has fewer than three lines. A
            // failed TryParse writes 0 to storedPid. In every such case storedStartTime stays
            // MinValue, so no process can match and each attempt counts as not running.
            int storedPid = -1;
            DateTime storedStartTime = DateTime.MinValue;
            string storedSessionName = string.Empty;
            try
            {
                string profileFolder = Path.Combine(serverPath, "Profile");
                string serverInfoFile = Path.Combine(profileFolder, "serverInfo.txt");
                if (File.Exists(serverInfoFile))
                {
                    string[] lines = File.ReadAllLines(serverInfoFile);
                    // The file is written with the "O" round-trip format, which keeps full 100 ns
                    // precision. This matters because DateTime equality compares exact tick counts
                    // against Process.StartTime.
                    if (lines.Length >= 3 && int.TryParse(lines[0], out storedPid) && DateTime.TryParse(lines[1], null, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime parsedTime))
                    {
                        storedStartTime = parsedTime;
                        // Surrounding quotes are removed so the name can be wrapped in quotes
                        // again below for the SessionName="..." match.
                        storedSessionName = lines[2].Trim('"');
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while trying to autostart dedicated server: {ex.Message}", true);
                return;
            }
            // A restart needs three failed attempts in a row, at roughly 0 s, 15 s and 30 s, so a
            // brief lookup failure does not trigger one.
            bool isProcessRunning = false;
            for (int attempt = 1; attempt <= 3; attempt++)
            {
                if (token.IsCancellationRequested)
                {
                    isChecking = false;
                    return;
                }
                isProcessRunning = false;
                try
                {
                    // GetProcessById throws ArgumentException when no process has that id, and
                    // that case is handled by the filtered catch below.
                    using (Process process = Process.GetProcessById(storedPid))
                    {
                        if (process != null && !process.HasExited)
                        {
                            // Comparing start times guards against the PID having been reused by
                            // another process. The SessionName test then confirms it is this tab's
                            // server.
                            if (process.StartTime == storedStartTime)
                            {
                                // WMI can return quotes escaped with a backslash, so for example
                                // SessionName=\"My Server\" is normalised to SessionName="My
                                // Server" before the match.
                                string commandLine = GetCommandLineOfProcess(storedPid).Replace("\\\"", "\"");
                                if (!string.IsNullOrEmpty(commandLine) && commandLine.Contains("SessionName=\"" + storedSessionName + "\""))
                                    isProcessRunning = true;
                                else
                                    ShowMessageModAuto($"CRASH DETECTION: Process PID: {storedPid} does not match the stored SessionName: '{storedSessionName}' Command line mismatch. Restarting...", true);
                            }
                            else
                                ShowMessageModAuto($"CRASH DETECTION: PID: {storedPid} found but StartTime mismatch. Restarting...", true);
                        }
                    }
                }
                catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is Win32Exception)
                {
                    ShowMessageModAuto($"CRASH DETECTION: Process PID {storedPid} check exception: {ex.Message}", true);
                }
                if (!isProcessRunning)
                {
                    ShowMessageModAuto($"CRASH DETECTION: Server process not found or mismatch. Attempt {attempt} of 3.", true);
                    // The wait observes the token, so stopping the monitor ends the pass. No wait
                    // follows the third attempt.
                    if (attempt < 3) try { await Task.Delay(TimeSpan.FromSeconds(15), token); } catch (TaskCanceledException) { isChecking = false; return; }
                }
                else
                {
                    // A single match ends the check; the server counts as alive.
                    isChecking = false;
                    return;
                }
            }
            if (!isProcessRunning)
            {
                if (token.IsCancellationRequested)
                {
                    isChecking = false;
                    return;
                }
                ShowMessageModAuto("CRASH DETECTION: Server is not running (or mismatch) after 3 attempts. Attempting to restart the server.", true);
                // Resets the tab to the stopped state on the UI thread. Unticking the crash box
                // fires Unchecked, which cancels the token and disposes the monitor timer, so no
                // further ticks run during the restart.
                this.Dispatcher.Invoke(() =>
                {
                    CrashDetectionCheckBox.IsChecked = false;
                    serverProcess = null;
                    serverProcessId = -1;
                    IsServerRunning = false;
                    // The button handler is called directly with null arguments to reuse its logic
                    // for stopping backups.
                    StopBackupTimerButton_Click(null, null);
                    // Each timer is stopped and its handler detached before the reference is
                    // dropped, so no callbacks fire against the dead server.
                    if (rconTimer != null) { rconTimer.Stop(); rconTimer.Tick -= RconTimer_Tick; rconTimer = null; }
                    if (timerstartserver != null) { timerstartserver.Stop(); timerstartserver.Tick -= ServerStartTimer_Tick; timerstartserver = null; }
                    // The dino timer is paused with infinite times, and its save timer is replaced
                    // by one that never fires.
                    if (destroyDinosTimer != null)
                    {
                        destroyDinosTimersaveTimer?.Dispose();
                        destroyDinosTimersaveTimer = new Timer(TimerCallbackSaveState, null, Timeout.Infinite, Timeout.Infinite);
                        destroyDinosTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                    // Passing false stops the one-second countdown timer and discards it.
                    ConfigureUpdateTimerDestroyDinos(false);
                    LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                    LabelServerUpIime.Text = ResourceWrapper.GetResourceString("ServerUptimeLabel");
                    PlayersCountTextBlock.Text = ResourceWrapper.GetResourceString("PlayerConnectedSingular");
                    LabelServerPID.Text = ResourceWrapper.GetResourceString("ServerPIDLabel");
                    Launch.IsEnabled = true;
                    // Update, rollback and validate become available again only when isPremium is
                    // true.
                    Update.IsEnabled = isPremium;
                    OpenRollbackWindow.IsEnabled = isPremium;
                    Validate.IsEnabled = isPremium;
                    ServerPortTextBox.IsEnabled = true;
                    RCONPortTextBox.IsEnabled = true;
                    OverrideIniPortsCheckBox.IsEnabled = true;
                    Reset.IsEnabled = true;
                    Wipe.IsEnabled = true;
                    RestoreBackupButton.IsEnabled = true;
                    AddModManuallyButton.IsEnabled = true;
                    MoveUpModButton.IsEnabled = true;
                    MoveDownModButton.IsEnabled = true;
                    DeleteModButton.IsEnabled = true;
                    SyncModListButton.IsEnabled = true;
                    CleanModsFolderButton.IsEnabled = true;
                    StopServer.IsEnabled = false;
                    Restart.IsEnabled = false;
                    KillServer.IsEnabled = false;
                    SaveWorldButton.IsEnabled = false;
                    ApplyAffinityButton.IsEnabled = false;
                    BtnSelectAll.IsEnabled = false;
                    BtnClearAll.IsEnabled = false;
                    BtnInvert.IsEnabled = false;
                    StopLogWatcher();
                    StopRconManager();
                    string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
                    string gameUserSettingsIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                    // Clears the read-only flag that the resume path sets on the ini files, so
                    // they can be edited while the server is down.
                    RemoveReadOnlyAttribute(gameIniPath);
                    RemoveReadOnlyAttribute(gameUserSettingsIniPath);
                });
                // The restart runs even though unticking the box cancelled the token; the token is
                // not checked after this point.
                await TriggerServerRestart();
            }
            isChecking = false;
        }

        /// <summary>
        /// Sets isCrashDetectionRestart for the duration of StartServerAutomatically on the UI
        /// thread. Awaiting the dispatcher operation of an async lambda yields its inner task
        /// without awaiting it. As a result, this method can return while the start is still
        /// running and the flag is still true.
        /// </summary>
        private async Task TriggerServerRestart()
        {
            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                isCrashDetectionRestart = true;
                ShowMessageModAuto("Trigger Server Restart called, server start", true);
                await StartServerAutomatically();
                isCrashDetectionRestart = false;
            });
        }

        /// <summary>
        /// Overwrites the three-line record (PID, start time, session name) that both the crash
        /// check and the resume path read, creating the Profile folder if needed.
        /// </summary>
        private void SaveServerInfo(int pid, DateTime startTime, string sessionName)
        {
            string profileFolder = Path.Combine(serverPath, "Profile");
            Directory.CreateDirectory(profileFolder);
            string filePath = Path.Combine(profileFolder, "serverInfo.txt");
            // The "O" format round-trips the exact ticks, which the equality test against
            // Process.StartTime depends on.
            string content = pid + Environment.NewLine + startTime.ToString("O") + Environment.NewLine + sessionName;
            File.WriteAllText(filePath, content);
        }

        /// <summary>
        /// Reads a process's command line through a WMI Win32_Process query. It returns an empty
        /// string when there is no match, when CommandLine is null, or when any exception is
        /// swallowed.
        /// </summary>
        private string GetCommandLineOfProcess(int pid)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {pid}"))
                using (var results = searcher.Get())
                {
                    // The return inside the loop yields the first result only, and the using block
                    // disposes that management object.
                    foreach (System.Management.ManagementObject mo in results)
                        using (mo)
                            return mo["CommandLine"]?.ToString() ?? string.Empty;
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Re-attaches to a server that is still running from an earlier session. It applies the
        /// same PID, start-time and SessionName checks as the crash check, but makes a single
        /// attempt. Each failure is logged and returns with nothing changed. On success it makes
        /// the ini files read-only, starts the backup, memory and RCON timers, puts the UI into the
        /// running state, and turns crash detection on.
        /// </summary>
        public async Task RetrieveAndControlServerProcess()
        {
            string profileFolder = Path.Combine(serverPath, "Profile");
            string serverInfoFile = Path.Combine(profileFolder, "serverInfo.txt");
            if (!File.Exists(serverInfoFile))
            {
                ShowMessageModAuto($"Warning while trying to resume on dedicated server process: The file serverInfo.txt does not exist.", true);
                return;
            }
            string[] data = null;
            try
            {
                // The file is read on the thread pool to keep the UI responsive.
                data = await Task.Run(() => File.ReadAllLines(serverInfoFile));
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process. Error while reading serverInfo.txt: {ex.Message}", true);
                return;
            }
            if (data.Length < 3)
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Malformed file (requires 3 lines: PID + StartTime + sessionName).", true);
                return;
            }
            if (!int.TryParse(data[0], out int storedPid))
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Invalid PID in serverInfo.txt", true);
                return;
            }
            if (!DateTime.TryParse(data[1], null, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime storedStartTime))
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Invalid StartTime in serverInfo.txt", true);
                return;
            }
            string storedSessionName = data[2].Trim('"');
            ShowMessageModAuto($"Stored PID: {storedPid}, StartTime: {storedStartTime}, SessionName: {storedSessionName}", true);
            Process process;
            try
            {
                process = Process.GetProcessById(storedPid);
                ShowMessageModAuto($"Process with PID {storedPid} found.", true);
            }
            catch (ArgumentException)
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Process with PID {storedPid}  not found => no resume.", true);
                return;
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: {ex.Message}", true);
                return;
            }
            // A different start time means the PID now belongs to another process, so nothing is
            // resumed.
            if (process.StartTime != storedStartTime)
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: PID {storedPid} reused or process restarted => not the same. Or startTime mismatch: Stored={storedStartTime}, Actual={process.StartTime}", true);
                return;
            }
            // Unlike the crash check, an empty command line here stops the resume outright instead
            // of counting as a mismatch.
            string commandLine = GetCommandLineOfProcess(storedPid);
            if (string.IsNullOrEmpty(commandLine))
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Unable to retrieve the command line for PID {storedPid}.", true);
                return;
            }
            string normalizedCommandLine = commandLine.Replace("\\\"", "\"");
            ShowMessageModAuto($"Normalized Command Line for PID {storedPid}: {normalizedCommandLine}", true);
            if (!normalizedCommandLine.Contains("SessionName=\"" + storedSessionName + "\""))
            {
                ShowMessageModAuto($"Error while trying to resume on dedicated server process: Either the command line could not be retrieved or it does not contain the expected sessionName.", true);
                ShowMessageModAuto($"SessionName mismatch for PID {storedPid}: Expected=\"{storedSessionName}\", Found in cmdLine=\"{normalizedCommandLine}\"", true);
                return;
            }
            // serverProcessId is set only after every check has passed.
            serverProcessId = storedPid;
            ShowMessageModAuto($"Process PID {serverProcessId} with matching SessionName found.", true);
            string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
            string gameUserSettingsIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
            // The ini files are locked while the server runs. The crash-reset path unlocks them.
            SetFileAsReadOnly(gameIniPath);
            SetFileAsReadOnly(gameUserSettingsIniPath);
            StartBackupTimerButton_Click(null, null);
            ConfigurerTimerMemory();
            InitializeRconTimer();
            InitializeRconSettings();
            
            // The wild-dino timers start only when that option is ticked.
            if (EnableDestroyWildDinosCheckBox.IsChecked == true) StartdestroyDinosTimersave();
            this.Dispatcher.Invoke(() =>
            {
                ServerPortTextBox.IsEnabled = false;
                RCONPortTextBox.IsEnabled = false;
                OverrideIniPortsCheckBox.IsEnabled = false;
                Launch.IsEnabled = false;
                Update.IsEnabled = false;
                OpenRollbackWindow.IsEnabled = false;
                Validate.IsEnabled = false;
                Reset.IsEnabled = false;
                Wipe.IsEnabled = false;
                StopServer.IsEnabled = true;
                Restart.IsEnabled = true;
                KillServer.IsEnabled = true;
                SaveWorldButton.IsEnabled = true;
                ApplyAffinityButton.IsEnabled = true;
                BtnSelectAll.IsEnabled = true;
                BtnClearAll.IsEnabled = true;
                BtnInvert.IsEnabled = true;
                IsServerRunning = true;
                // The stored start time is reused so the uptime display counts from the original
                // launch, not from this resume.
                serverStartTime = storedStartTime;
                InitializeServerStartTimer();
                InitializeRconManager();
                InitializeLogViewer();
                LabelServerPID.Text = string.Format(ResourceWrapper.GetResourceString("ServerPIDText"), serverProcessId);
                UpdateStatusEllipse();
                // Ticking the box raises Checked, which starts crash monitoring with its 10 s
                // grace period.
                CrashDetectionCheckBox.IsChecked = true;
            });
        }

        /// <summary>
        /// Timer callback that starts DestroyWildDinos without waiting for it. A fault is reported
        /// from the first inner exception of the task's AggregateException.
        /// </summary>
        private void TimerCallbackDestroyWildDinos(object state)
        {
            DestroyWildDinos(false).ContinueWith(task =>
            {
                if (task.Exception != null)
                {
                    var innerException = task.Exception.InnerException;
                    ShowMessageModAuto($"Error in DestroyWildDinos: {innerException.Message}", true);
                }
            });
        }

        /// <summary>
        /// Turns the selected interval text into minutes: the first word is the number and the unit
        /// word picks the multiplier. For example, "2 hours" gives 2 × 60 = 120 and "1 day" gives
        /// 1440. The timer is then rescheduled with that value as both due time and period.
        /// destroyDinosTimer must already exist.
        /// </summary>
        private void SetTimerDestroyWildDinos()
        {
            if (DestroyIntervalComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                string selectedContent = selectedItem.Content.ToString();
                int intervalInMinutes = 0;
                if (selectedContent.Contains("day"))
                    intervalInMinutes = int.Parse(selectedContent.Split(' ')[0]) * 1440;
                else if (selectedContent.Contains("hour"))
                    intervalInMinutes = int.Parse(selectedContent.Split(' ')[0]) * 60;
                else if (selectedContent.Contains("minute"))
                    intervalInMinutes = int.Parse(selectedContent.Split(' ')[0]);
                destroyDinosTimer.Change(TimeSpan.FromMinutes(intervalInMinutes), TimeSpan.FromMinutes(intervalInMinutes));
                // Resets the countdown baseline so the label counts down from the full new
                // interval.
                destroyDinoslastExecutionTime = DateTime.Now;
                destroyDinosinterval = TimeSpan.FromMinutes(intervalInMinutes);
            }
        }

        private void UpdateTimerDestroyDinos_Tick(object sender, EventArgs e)
        {
            TimeSpan remainingTime = GetRemainingTimeDestroyDinos();
            // Adds a days field only from one day up. For example, 1 day 2 h 3 m 4 s shows as "1d
            // 02h 03m 04s", and 5 minutes shows as "00h 05m 00s".
            string timeFormat = remainingTime.TotalDays >= 1 ? "d'd 'hh'h 'mm'm 'ss's'" : "hh'h 'mm'm 'ss's'";
            remainingTimeLabel.Content = "Next execution in : " + remainingTime.ToString(timeFormat);
        }
 
        /// <summary>
        /// Computes the interval minus the time since the last reset, clamped at zero so an overdue
        /// run shows 00h 00m 00s rather than a negative value.
        /// </summary>
        private TimeSpan GetRemainingTimeDestroyDinos()
        {
            var elapsedTime = DateTime.Now - destroyDinoslastExecutionTime;
            var remainingTime = destroyDinosinterval - elapsedTime;
            return remainingTime > TimeSpan.Zero ? remainingTime : TimeSpan.Zero;
        }

        /// <summary>
        /// Creates the one-second countdown timer the first time it is needed. Passing false stops
        /// it, detaches its handler and discards it, so the next true builds a fresh timer.
        /// </summary>
        private void ConfigureUpdateTimerDestroyDinos(bool start)
        {
            if (updateTimerrdestroydinos == null)
            {
                updateTimerrdestroydinos = new DispatcherTimer();
                updateTimerrdestroydinos.Interval = TimeSpan.FromSeconds(1);
                updateTimerrdestroydinos.Tick += UpdateTimerDestroyDinos_Tick;
            }
            if (start)
                updateTimerrdestroydinos.Start();
            else
            {
                updateTimerrdestroydinos.Stop();
                updateTimerrdestroydinos.Tick -= UpdateTimerDestroyDinos_Tick;
                updateTimerrdestroydinos = null;
            }
        }
    }
}
