/*
 * Stops the dedicated game server either gracefully or by force, then returns the tab's controls,
 * timers and watchers to their idle state, and streams the server's game log and crash log into
 * rich text boxes. A graceful stop can back up first, then asks the server to exit over RCON and
 * polls the process for up to a minute. If any of those steps fails or times out, it falls back to
 * the forced kill path. Both paths take the two save semaphores first, so a stop waits for any
 * save under way, and both end by deleting the profile's serverInfo.txt. Status messages pass
 * through one helper that marshals to the UI dispatcher and either logs them in colour or shows a
 * topmost dialog. Each log viewer keeps a byte offset and a FileSystemWatcher per file, so every
 * change event appends only the lines written since the last read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Graceful stop. isAutomatic is recorded in wasAutomaticShutdown and passed on to every
        /// forced-kill fallback. The whole body runs with isServerShuttingDown set, and the outer
        /// finally clears it again, also on the early returns.
        /// </summary>
        private async Task BoolStopServer(bool isAutomatic)
        {
            // Logs the four flags that decide the guard below, so a refused stop can be traced in
            // the management log.
            ShowMessageModAuto(string.Format("Shutdown server requested. isServerShuttingDown: {0}, isServerStarting: {1}, isUpdating: {2}, isUpdateInProgress: {3}", isServerShuttingDown, isServerStarting, isUpdating, isUpdateInProgress), true);
            // A stop is refused while another stop, a start or an update is under way, unless
            // isUpdating is set. For example, isServerStarting true with isUpdating false drops
            // the request, while isUpdateInProgress and isUpdating both true let it go ahead.
            if (isServerShuttingDown || isServerStarting || isUpdateInProgress)
            {
                if (!isUpdating)
                {
                    ShowMessageModAuto("Shutdown already in progress or server is starting/updating. The server stop request has been cancelled...", true);
                    return;
                }
            }
            Dispatcher.Invoke(() => CancelStopButton.IsEnabled = false);
            isServerShuttingDown = true;
            try
            {
                // WPF controls may only be read on their own UI thread, so the checkbox value is
                // copied out through the dispatcher before it is tested.
                bool? isBackupChecked = default(bool?);
                await base.Dispatcher.InvokeAsync(delegate
                {
                    isBackupChecked = PerformFullBackupCheckBox.IsChecked;
                });
                // Only true starts the backup: an unchecked box and a null (indeterminate) value
                // both take the skip branch.
                if (isBackupChecked == true)
                {
                    ShowMessageModAuto("Perform backup before stop...", isAutomatic: true);
                    // The backup warning panel stays visible for as long as the awaited backup
                    // runs and is hidden again once it returns.
                    base.Dispatcher.Invoke(delegate
                    {
                        BackupserverWarningPanel.Visibility = System.Windows.Visibility.Visible;
                    });
                    await PerformFullBackupAsync();
                    base.Dispatcher.Invoke(delegate
                    {
                        BackupserverWarningPanel.Visibility = System.Windows.Visibility.Hidden;
                    });
                    ShowMessageModAuto("End of the backup phase before stop...", isAutomatic: true);
                }
                else
                {
                    ShowMessageModAuto("Backup skipped as 'Perform Full Backup' is not checked.", isAutomatic: true);
                }
                ShowMessageModAuto("Shutdown started...", isAutomatic: true);
                // Crash detection is unchecked before the server is asked to exit, and the kind of
                // shutdown is recorded from isAutomatic.
                Dispatcher.Invoke(() => CrashDetectionCheckBox.IsChecked = false);
                wasAutomaticShutdown = isAutomatic;
                // This only logs a notice; the actual wait for a running save happens at the
                // semaphore acquisitions below.
                if (isBackupInProgress)
                {
                    ShowMessageModAuto("Please wait, a save is in progress... The server has received the shutdown order and will be stopped after saving", isAutomatic: true);
                }
                Dispatcher.Invoke(delegate
                {
                    StopServer.IsEnabled = false;
                    Restart.IsEnabled = false;
                });
                // Both save semaphores are held for the rest of the stop, so no world or
                // player-profile save can begin while the process goes down. They are taken in the
                // same order as in KillServerMethode: save first, player profile second.
                await semaphoresave.WaitAsync();
                await semaphoresavplayerprofile.WaitAsync();
                try
                {
                    // The flags are updated before OnServerStatusChanged, so it sees the server as
                    // deliberately stopping and no longer starting.
                    isServerShutdownIntentional = true;
                    isServerStarting = false;
                    OnServerStatusChanged();
                    // Without a live RCON connection no clean exit can be requested, so the forced
                    // kill is used. It is started on a separate task rather than awaited.
                    // KillServerMethode waits for the same two semaphores, which this method
                    // releases in its finally once the return is taken.
                    if (_rconManager == null || _rconManager.IsDisposed)
                    {
                        Task.Run(async () =>
                        {
                            await KillServerMethode(isAutomatic);
                        });
                        return;
                    }
                    try
                    {
                        // DoExit asks the game server to shut itself down. Success here only means
                        // the command was sent, which is why the process is polled below.
                        await _rconManager.SendCommandAsync("DoExit");
                    }
                    catch (Exception ex) when (ex is InvalidOperationException || ex is TaskCanceledException || ex is NullReferenceException)
                    {
                        ShowMessageModAuto("Error sending RCON command: " + ex.Message + ". Forcing shutdown...", isAutomatic: true);
                        Task.Run(async () =>
                        {
                            await KillServerMethode(isAutomatic);
                        });
                        return;
                    }
                    catch (Exception ex2)
                    {
                        ShowMessageModAuto("Unexpected error: " + ex2.Message + ". Forcing shutdown...", isAutomatic: true);
                        Task.Run(async () =>
                        {
                            await KillServerMethode(isAutomatic);
                        });
                        return;
                    }
                    // Polls once per second for at most 60000 ms, which is 60 checks. A
                    // serverProcessId of -1, or any other value ≤ 0, means no tracked process and
                    // skips the wait entirely. The bar shows the share of time used: after 15
                    // polls waitTime is 15000, and 15000 / 60000 × 100 gives 25.
                    int waitTime = 0;
                    while (waitTime < 60000 && serverProcessId > 0 && ProcessExists(serverProcessId))
                    {
                        await Task.Delay(1000);
                        waitTime += 1000;
                        base.Dispatcher.Invoke(delegate
                        {
                            KillServerWarningPanel.Visibility = System.Windows.Visibility.Visible;
                            KillServerProgressBar.Value = 0.0;
                        });
                        base.Dispatcher.Invoke(delegate
                        {
                            KillServerProgressBar.Value = (double)waitTime / 60000.0 * 100.0;
                        });
                    }
                    // Reached only when the full minute has passed and the process is still
                    // present. An exit during the last second falls through to the normal cleanup
                    // instead.
                    if (waitTime >= 60000 && serverProcessId > 0 && ProcessExists(serverProcessId))
                    {
                        ShowMessageModAuto("The server did not stop within the allotted time. Forcing shutdown...", isAutomatic: true);
                        Task.Run(async () =>
                        {
                            await KillServerMethode(isAutomatic);
                        });
                        return;
                    }
                    // Normal-exit cleanup runs in one dispatcher call because it touches controls
                    // and DispatcherTimers, which belong to the UI thread. It clears the tracked
                    // process and stops the backup, RCON and start timers. It also disarms the
                    // dino timers, resets the status labels and re-enables the controls that are
                    // only usable while stopped.
                    base.Dispatcher.Invoke(delegate
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        IsServerRunning = false;
                        StopBackupTimerButton_Click(null, null);
                        // Each timer is stopped and its Tick handler detached before the field is
                        // nulled, so a later start can create a fresh timer without a stale
                        // handler still attached.
                        if (rconTimer != null)
                        {
                            rconTimer.Stop();
                            rconTimer.Tick -= RconTimer_Tick;
                            rconTimer = null;
                        }
                        if (timerstartserver != null)
                        {
                            timerstartserver.Stop();
                            timerstartserver.Tick -= ServerStartTimer_Tick;
                            timerstartserver = null;
                        }
                        // Both System.Threading timers are left disarmed. The save-state timer is
                        // replaced by one created with due time and period -1 (Timeout.Infinite),
                        // which never fires until Change is called, and the dino timer is paused
                        // the same way.
                        if (destroyDinosTimer != null)
                        {
                            destroyDinosTimersaveTimer?.Dispose();
                            destroyDinosTimersaveTimer = new System.Threading.Timer(TimerCallbackSaveState, null, -1, -1);
                            destroyDinosTimer.Change(-1, -1);
                        }
                        ConfigureUpdateTimerDestroyDinos(start: false);
                        LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                        LabelServerUpIime.Text = ResourceWrapper.GetResourceString("ServerUptimeLabel");
                        PlayersCountTextBlock.Text = ResourceWrapper.GetResourceString("PlayerConnectedSingular");
                        LabelServerPID.Text = ResourceWrapper.GetResourceString("ServerPIDLabel");
                        // Update, Validate and the rollback window follow isPremium. Port, mod,
                        // reset, wipe and restore controls become usable, and everything that
                        // needs a running server is disabled.
                        Launch.IsEnabled = true;
                        Update.IsEnabled = isPremium;
                        Validate.IsEnabled = isPremium;
                        OpenRollbackWindow.IsEnabled = isPremium;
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
                        // Both server config files under Saved/Config/WindowsServer have their
                        // read-only attribute removed once the server is down.
                        string gameUserSettingsFilePathReadOnly = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
                        string gameFilePathReadOnly = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                        RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                        RemoveReadOnlyAttribute(gameFilePathReadOnly);
                        StopLogViewer();
                    });
                    // Runs after the UI cleanup and before the semaphores are released. It catches
                    // every exception from the delete itself, so the success message still
                    // follows.
                    await DeleteServerInfoFileAsync();
                    ShowMessageModAuto("Server stopped successfully.", isAutomatic: true);
                }
                finally
                {
                    // Released in the order they were taken, also on the early-return kill paths,
                    // and the kill-progress panel is hidden here in every case.
                    semaphoresave.Release();
                    semaphoresavplayerprofile.Release();
                    base.Dispatcher.Invoke(delegate
                    {
                        KillServerWarningPanel.Visibility = System.Windows.Visibility.Hidden;
                    });
                }
            }
            finally
            {
                isServerShuttingDown = false;
            }
        }

        /// <summary>
        /// The kill runs through Task.Run so that the semaphore waits and the blocking
        /// Process.WaitForExit inside KillServerMethode stay off the UI thread. Passing isAutomatic
        /// false makes its non-automatic messages appear as dialogs rather than log lines.
        /// </summary>
        private async void Button_KillServer_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Warning: Killing the server process may result in data loss and server instability. Are you sure you want to proceed? This action will forcibly stop the dedicated server.", "Confirm Kill Server", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                await Task.Run(async () =>
                {
                    await KillServerMethode(isAutomatic: false);
                });
            }
            else
            {
                System.Windows.MessageBox.Show("The server kill action was canceled.", "Action Canceled", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Forced stop, shared by the Kill button and by every fallback in BoolStopServer. It sets
        /// the cancellation flag, unchecks crash detection and stops the log watcher before
        /// waiting. Then, holding both save semaphores, it kills the process if one is tracked and
        /// tears down timers, RCON and log viewers as a graceful stop does. wasAutomaticShutdown is
        /// set to false whatever isAutomatic is; isAutomatic only decides whether some messages
        /// become dialogs or log lines.
        /// </summary>
        public async Task KillServerMethode(bool isAutomatic)
        {
            _isCancellationRequested = true;
            Dispatcher.Invoke(() => CrashDetectionCheckBox.IsChecked = false);
            wasAutomaticShutdown = false;
            StopLogWatcher();
            // Only a notice; the semaphore waits below are what hold the kill back until a running
            // save finishes.
            if (isBackupInProgress)
            {
                ShowMessageModAuto("Please wait, a save is in progress... The server has received the kill order and will be stopped after saving", isAutomatic: true);
            }
            Dispatcher.Invoke(delegate
            {
                KillServer.IsEnabled = false;
            });
            // Same acquisition order as BoolStopServer: save first, player profile second.
            await semaphoresave.WaitAsync();
            await semaphoresavplayerprofile.WaitAsync();
            try
            {
                isServerShutdownIntentional = true;
                isServerStarting = false;
                OnServerStatusChanged();
                string gameUserSettingsFilePathReadOnly = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
                string gameFilePathReadOnly = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                base.Dispatcher.Invoke(delegate
                {
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                });
                // ProcessExists is checked first, so a stale PID never reaches GetProcessById. In
                // both branches the tracked process is reset to null and -1 and the idle control
                // layout is restored on the UI thread.
                if (serverProcessId > 0 && ProcessExists(serverProcessId))
                {
                    try
                    {
                        // Kill only requests termination, so WaitForExit blocks this thread until
                        // the process is gone; callers therefore run this method off the UI
                        // thread.
                        using (Process process = Process.GetProcessById(serverProcessId))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                        ShowMessageModAuto("Server process terminated successfully", isAutomatic: true);
                    }
                    catch (Exception ex)
                    {
                        // Reported with the caller's isAutomatic, so a manual kill shows this
                        // failure as a dialog. The finally below still resets the tracked process
                        // and the controls.
                        ShowMessageModAuto("Error occurred while trying to kill the server process: " + ex.Message, isAutomatic);
                    }
                    finally
                    {
                        base.Dispatcher.Invoke(delegate
                        {
                            serverProcess = null;
                            serverProcessId = -1;
                            IsServerRunning = false;
                            ResetUIState();
                        });
                    }
                }
                else
                {
                    base.Dispatcher.Invoke(delegate
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        IsServerRunning = false;
                        ResetUIState();
                    });
                }
                ShowMessageModAuto("No server process is currently running.", isAutomatic);
                // Same teardown as the graceful path: timers are stopped and detached, dino timers
                // disarmed, labels reset, and the log watcher, RCON manager and log viewers
                // stopped.
                base.Dispatcher.Invoke(delegate
                {
                    StopBackupTimerButton_Click(null, null);
                    if (rconTimer != null)
                    {
                        rconTimer.Stop();
                        rconTimer.Tick -= RconTimer_Tick;
                        rconTimer = null;
                    }
                    if (timerstartserver != null)
                    {
                        timerstartserver.Stop();
                        timerstartserver.Tick -= ServerStartTimer_Tick;
                        timerstartserver = null;
                    }
                    if (destroyDinosTimer != null)
                    {
                        destroyDinosTimersaveTimer?.Dispose();
                        destroyDinosTimersaveTimer = new System.Threading.Timer(TimerCallbackSaveState, null, -1, -1);
                        destroyDinosTimer.Change(-1, -1);
                    }
                    ConfigureUpdateTimerDestroyDinos(start: false);
                    LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                    LabelServerUpIime.Text = ResourceWrapper.GetResourceString("ServerUptimeLabel");
                    PlayersCountTextBlock.Text = ResourceWrapper.GetResourceString("PlayerConnectedSingular");
                    LabelServerPID.Text = ResourceWrapper.GetResourceString("ServerPIDLabel");
                    StopLogWatcher();
                    StopRconManager();
                    StopLogViewer();
                });
                // Deleted while both semaphores are still held, as in BoolStopServer.
                await DeleteServerInfoFileAsync();
            }
            finally
            {
                semaphoresave.Release();
                semaphoresavplayerprofile.Release();
            }
        }

        /// <summary>
        /// Removes Profile/serverInfo.txt under serverPath, running the delete on the thread pool.
        /// Every exception is caught and written to the management log, so callers can await it
        /// without their own try block. A missing file is logged and not treated as a failure.
        /// </summary>
        private async Task DeleteServerInfoFileAsync()
        {
            string profileFolder = Path.Combine(serverPath, "Profile");
            string serverInfoFile = Path.Combine(profileFolder, "serverInfo.txt");
            try
            {
                if (File.Exists(serverInfoFile))
                {
                    await Task.Run(delegate
                    {
                        File.Delete(serverInfoFile);
                    });
                    ShowMessageModAuto("LOG: serverInfo.txt successfully deleted.", isAutomatic: true);
                }
                else
                {
                    ShowMessageModAuto("LOG: serverInfo.txt does not exist.", isAutomatic: true);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                ShowMessageModAuto("LOG: Access denied while deleting serverInfo.txt: " + ex.Message, isAutomatic: true);
            }
            catch (IOException ex2)
            {
                ShowMessageModAuto("LOG: I/O error while deleting serverInfo.txt: " + ex2.Message, isAutomatic: true);
            }
            catch (Exception ex3)
            {
                ShowMessageModAuto("LOG: Failed to delete serverInfo.txt: " + ex3.Message, isAutomatic: true);
            }
        }

        /// <summary>
        /// Shows a modal, OK-only window that stays above other windows, passing the main window as
        /// owner when one exists.
        /// </summary>
        public static void ShowMessageBoxOnTop(string message, string title)
        {
            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                new System.Windows.Interop.WindowInteropHelper(mainWindow);
                ShowTopmostMessageBox(mainWindow, message, title);
            }
            else
            {
                ShowTopmostMessageBox(null, message, title);
            }
        }

        /// <summary>
        /// Builds a minimal dialog by hand: a tool window sized to its content, holding a wrapped
        /// TextBlock and an OK button that closes it. Topmost and CenterScreen apply whether or not
        /// there is an owner. The owner is assigned only when visible, because WPF refuses an Owner
        /// window that has not been shown. ShowDialog blocks the calling thread until OK or the
        /// close box dismisses the window.
        /// </summary>
        private static void ShowTopmostMessageBox(Window owner, string message, string title)
        {
            Window messageBoxWindow = new Window
            {
                Title = title,
                WindowStyle = System.Windows.WindowStyle.ToolWindow,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                Topmost = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
            if (owner != null && owner.IsVisible)
            {
                messageBoxWindow.Owner = owner;
            }
            Button okButton = new Button
            {
                Content = "OK",
                Width = 75.0,
                Margin = new System.Windows.Thickness(10.0)
            };
            okButton.Click += delegate
            {
                messageBoxWindow.Close();
            };
            StackPanel stackPanel = new StackPanel
            {
                Margin = new System.Windows.Thickness(10.0)
            };
            stackPanel.Children.Add(new TextBlock
            {
                Text = message,
                Margin = new System.Windows.Thickness(0.0, 0.0, 0.0, 10.0),
                TextWrapping = System.Windows.TextWrapping.Wrap
            });
            stackPanel.Children.Add(okButton);
            messageBoxWindow.Content = stackPanel;
            messageBoxWindow.ShowDialog();
        }

        /// <summary>
        /// Entry point for status messages from any thread. It invokes Application.Current's
        /// dispatcher synchronously, so a background caller waits until the message is logged or,
        /// for a non-automatic message, until the user closes the dialog.
        /// </summary>
        public void ShowMessageModAuto(string message, bool isAutomatic = false)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                ShowMessageModAutoInternal(message, isAutomatic);
            });
        }

        /// <summary>
        /// The colour comes from a case-insensitive substring test, with "error" checked before
        /// "warning". So "Warning: RCON error" is red, "WARNING low disk" is orange, and anything
        /// else is lime green. Non-automatic messages go to a topmost dialog instead and are never
        /// logged, so their colour goes unused.
        /// </summary>
        private void ShowMessageModAutoInternal(string message, bool isAutomatic)
        {
            string timestamp = DateTime.Now.ToString("HH:mm:ss");
            Brush messageColor;
            if (message.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                messageColor = System.Windows.Media.Brushes.Red;
            }
            else if (message.IndexOf("warning", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                messageColor = System.Windows.Media.Brushes.Orange;
            }
            else
            {
                messageColor = System.Windows.Media.Brushes.LimeGreen;
            }
            if (!isAutomatic)
            {
                ShowMessageBoxOnTop(message, "Information");
                return;
            }
            // Each automatic message becomes one timestamped paragraph, such as "[14:05:09]
            // Shutdown started...". After scrolling to it, the log is trimmed to the newest 500
            // paragraphs.
            System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph();
            paragraph.Inlines.Add(new System.Windows.Documents.Run("[" + timestamp + "] " + message)
            {
                Foreground = messageColor
            });
            ManagementLogRichTextBox.Document.Blocks.Add(paragraph);
            ManagementLogRichTextBox.ScrollToEnd();
            LimitRichTextBoxLines(ManagementLogRichTextBox, 500);
        }

        /// <summary>
        /// Removes the oldest paragraphs so that at most maxLines remain, counting only Paragraph
        /// blocks. With 503 paragraphs and maxLines 500, numToRemove is 3 and paragraphs[0] to
        /// paragraphs[2] are removed. The list is a snapshot taken before any removal, so its
        /// indices stay valid while the document changes.
        /// </summary>
        private void LimitRichTextBoxLines(RichTextBox richTextBox, int maxLines)
        {
            List<System.Windows.Documents.Paragraph> paragraphs = richTextBox.Document.Blocks.OfType<System.Windows.Documents.Paragraph>().ToList();
            if (paragraphs.Count <= maxLines)
            {
                return;
            }
            int numToRemove = paragraphs.Count - maxLines;
            for (int i = 0; i < numToRemove; i++)
            {
                richTextBox.Document.Blocks.Remove(paragraphs[i]);
            }
        }

        /// <summary>
        /// Restarts the game-log view from an empty box and byte offset 0, so the whole current
        /// ShooterGame.log is loaded again, then sets up the crash-log view the same way.
        /// </summary>
        private void InitializeLogViewer()
        {
            LogFileRichTextBox.Document.Blocks.Clear();
            lastFilePosition = 0L;
            string logFilePath = Path.Combine(serverPath, "ShooterGame", "Saved", "Logs", "ShooterGame.log");
            SetupLogViewer(logFilePath, LogFileRichTextBox);
            InitializeCrashLogViewer();
        }

        /// <summary>
        /// Events are switched off before each watcher is disposed. Both offsets go back to 0, so
        /// the next InitializeLogViewer reads each file from its start.
        /// </summary>
        private void StopLogViewer()
        {
            if (logFileWatcher != null)
            {
                logFileWatcher.EnableRaisingEvents = false;
                logFileWatcher.Dispose();
                logFileWatcher = null;
            }
            lastFilePosition = 0L;
            if (crashLogFileWatcher != null)
            {
                crashLogFileWatcher.EnableRaisingEvents = false;
                crashLogFileWatcher.Dispose();
                crashLogFileWatcher = null;
            }
            lastCrashFilePosition = 0L;
        }

        /// <summary>
        /// The watcher reports size and last-write changes of this one file. Its events arrive on a
        /// thread-pool thread and are marshalled to the UI thread, since UpdateLogContent touches
        /// the RichTextBox. The direct call at the end loads whatever the file already holds. The
        /// watcher is kept in logFileWatcher, which StopLogViewer disposes.
        /// </summary>
        private void SetupLogViewer(string logFilePath, RichTextBox logRichTextBox)
        {
            string directory = Path.GetDirectoryName(logFilePath);
            string fileName = Path.GetFileName(logFilePath);
            logFileWatcher = new FileSystemWatcher(directory, fileName)
            {
                NotifyFilter = (NotifyFilters.Size | NotifyFilters.LastWrite)
            };
            logFileWatcher.Changed += delegate
            {
                base.Dispatcher.Invoke(delegate
                {
                    UpdateLogContent(logFilePath, logRichTextBox);
                });
            };
            logFileWatcher.EnableRaisingEvents = true;
            UpdateLogContent(logFilePath, logRichTextBox);
        }

        /// <summary>
        /// Same pattern for crashcallstack.txt, with its own offset, watcher and box.
        /// </summary>
        private void InitializeCrashLogViewer()
        {
            LogCrashFileRichTextBox.Document.Blocks.Clear();
            lastCrashFilePosition = 0L;
            string crashLogFilePath = Path.Combine(serverPath, "ShooterGame", "Saved", "Logs", "crashcallstack.txt");
            SetupCrashLogViewer(crashLogFilePath, LogCrashFileRichTextBox);
        }

        /// <summary>
        /// FileName is included in the filter and Created is handled because the crash file may not
        /// exist yet; its appearance triggers the first read. The initial read happens only if the
        /// file is already present.
        /// </summary>
        private void SetupCrashLogViewer(string logFilePath, RichTextBox logRichTextBox)
        {
            string directory = Path.GetDirectoryName(logFilePath);
            string fileName = Path.GetFileName(logFilePath);
            crashLogFileWatcher = new FileSystemWatcher(directory, fileName)
            {
                NotifyFilter = (NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite)
            };
            crashLogFileWatcher.Changed += delegate
            {
                base.Dispatcher.Invoke(delegate
                {
                    UpdateCrashLogContent(logFilePath, logRichTextBox);
                });
            };
            crashLogFileWatcher.Created += delegate
            {
                base.Dispatcher.Invoke(delegate
                {
                    UpdateCrashLogContent(logFilePath, logRichTextBox);
                });
            };
            crashLogFileWatcher.EnableRaisingEvents = true;
            if (File.Exists(logFilePath))
            {
                UpdateCrashLogContent(logFilePath, logRichTextBox);
            }
        }

        /// <summary>
        /// Reads the crash-log lines appended since lastCrashFilePosition. A missing file clears
        /// the box, shows "Last Crash: N/A" and resets the offset, so a later file is read from
        /// byte 0. Otherwise the label shows the file's last write time.
        /// </summary>
        private void UpdateCrashLogContent(string logFilePath, RichTextBox logRichTextBox)
        {
            try
            {
                if (!File.Exists(logFilePath))
                {
                    logRichTextBox.Document.Blocks.Clear();
                    LastCrashDateLabel.Content = "Last Crash: N/A";
                    lastCrashFilePosition = 0;
                    return;
                }
                DateTime lastWriteTime = File.GetLastWriteTime(logFilePath);
                LastCrashDateLabel.Content = "Last Crash: " + lastWriteTime.ToString();
                List<string> newLines = new List<string>();
                // FileShare.ReadWrite lets the file be opened while another process still holds it
                // open for writing.
                using (FileStream fileStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // A file recreated shorter than the last read is read from its start.
                    if (fileStream.Length < lastCrashFilePosition) lastCrashFilePosition = 0;
                    fileStream.Seek(lastCrashFilePosition, SeekOrigin.Begin);
                    // The reader consumes up to end of file, so the stream position afterwards
                    // equals the file length at read time, and that becomes the next starting
                    // offset.
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        string line;
                        while ((line = streamReader.ReadLine()) != null)
                        {
                            newLines.Add(line);
                        }
                        lastCrashFilePosition = fileStream.Position;
                    }
                }
                // When nothing was appended since the last read, the box is left untouched.
                if (newLines.Count == 0)
                {
                    return;
                }
                // Each new line becomes its own paragraph, coloured by the same
                // "error"-before-"warning" rule as the management log. The box is then trimmed to
                // 500 paragraphs and scrolled to the end.
                logRichTextBox.Dispatcher.Invoke(delegate
                {
                    foreach (string newLine in newLines)
                    {
                        System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph();
                        Brush messageColor;
                        if (newLine.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            messageColor = System.Windows.Media.Brushes.Red;
                        }
                        else if (newLine.IndexOf("warning", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            messageColor = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            messageColor = System.Windows.Media.Brushes.LimeGreen;
                        }
                        paragraph.Inlines.Add(new System.Windows.Documents.Run(newLine)
                        {
                            Foreground = messageColor
                        });
                        logRichTextBox.Document.Blocks.Add(paragraph);
                    }
                    LimitRichTextBoxLines(logRichTextBox, 500);
                    logRichTextBox.ScrollToEnd();
                });
            }
            catch (Exception ex)
            {
                // A failure while reading is shown in a modal message box. The offset keeps its
                // old value, so the same range is read again on the next event.
                System.Windows.MessageBox.Show("Error reading crash log file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Same incremental read for ShooterGame.log, tracked by lastFilePosition. A missing file
        /// is reported with a warning dialog, and neither the box nor the offset changes.
        /// </summary>
        private void UpdateLogContent(string logFilePath, RichTextBox logRichTextBox)
        {
            List<string> newLines;
            try
            {
                if (!File.Exists(logFilePath))
                {
                    System.Windows.MessageBox.Show("Log file not found: " + logFilePath, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                newLines = new List<string>();
                using (FileStream fileStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Seeking to the saved offset reads only what was appended. The offset goes
                    // back to 0 only through InitializeLogViewer and StopLogViewer.
                    fileStream.Seek(lastFilePosition, SeekOrigin.Begin);
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        string line;
                        while ((line = streamReader.ReadLine()) != null)
                        {
                            newLines.Add(line);
                        }
                        lastFilePosition = fileStream.Position;
                    }
                }
                if (newLines.Count == 0)
                {
                    return;
                }
                logRichTextBox.Dispatcher.Invoke(delegate
                {
                    foreach (string newLine in newLines)
                    {
                        System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph();
                        Brush messageColor;
                        if (newLine.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            messageColor = System.Windows.Media.Brushes.Red;
                        }
                        else if (newLine.IndexOf("warning", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            messageColor = System.Windows.Media.Brushes.Orange;
                        }
                        else
                        {
                            messageColor = System.Windows.Media.Brushes.LimeGreen;
                        }
                        paragraph.Inlines.Add(new System.Windows.Documents.Run(newLine)
                        {
                            Foreground = messageColor
                        });
                        logRichTextBox.Document.Blocks.Add(paragraph);
                    }
                    LimitRichTextBoxLines(logRichTextBox, 500);
                    logRichTextBox.ScrollToEnd();
                });
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error reading log file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Empties the management log; new messages keep appending and trimming as before.
        /// </summary>
        private void ClearLogsServerManagementButton_Click(object sender, RoutedEventArgs e)
        {
            ManagementLogRichTextBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// Clears only what is displayed. The file offsets are kept, so this view and the crash
        /// view below resume with lines written after the clear rather than reloading the file.
        /// </summary>
        private void ClearServerLogsButton_Click(object sender, RoutedEventArgs e)
        {
            LogFileRichTextBox.Document.Blocks.Clear();
        }

        private void ClearServerCrashLogsButton_Click(object sender, RoutedEventArgs e)
        {
            LogCrashFileRichTextBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// Idle control layout used by the kill path, matching the enable and disable set in
        /// BoolStopServer's cleanup. It touches controls, so callers run it through the dispatcher.
        /// It ends by raising OnServerStatusChanged with isServerStarting already false.
        /// </summary>
        private void ResetUIState()
        {
            isServerStarting = false;
            Launch.IsEnabled = true;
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
            OnServerStatusChanged();
        }

        /// <summary>
        /// Manual world save. It refuses with a log message when the server is not running, and
        /// with an error dialog when RCON is missing or disposed. Otherwise it awaits SaveWorld and
        /// maps InvalidOperationException to a connection error, TaskCanceledException to a
        /// cancelled save, and anything else to a generic failure. As an async void handler nothing
        /// awaits it, so every exception has to be caught here.
        /// </summary>
        private async void Button_SaveWorld_Click(object sender, RoutedEventArgs e)
        {
            if (!IsServerRunning)
            {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command Save World for Now.", isAutomatic: true);
                return;
            }
            if (_rconManager == null || _rconManager.IsDisposed)
            {
                System.Windows.MessageBox.Show("RCON Manager is not initialized or has been disposed.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            try
            {
                await SaveWorld();
                System.Windows.MessageBox.Show("World saved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.MessageBox.Show("RCON connection error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (TaskCanceledException)
            {
                System.Windows.MessageBox.Show("RCON command for SaveWorld was canceled.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex2)
            {
                System.Windows.MessageBox.Show("Error while executing RCON command: " + ex2.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
