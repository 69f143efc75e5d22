/*
 * Controls the dedicated server process for one server tab. It picks and applies CPU affinity,
 * watches the server log to detect startup and the version, and polls for the process ending. It
 * also fetches the public network status and runs the stop flow with timed RCON warnings that can
 * be cancelled. Control runs InitializeLogWatcher → SetupLogWatcher → OnLogChanged. The first log
 * write starts _processCheckTimer. The startup line calls UpdateServerStatus(true) and tears down
 * both the watcher and the timer. If CheckProcess finds the process gone first,
 * HandleProcessTermination resets the UI and the timers. _isCancellationRequested is shared
 * between the stop countdown and CancelStopButton_Click.
 */
using AffinityExample;
using CoreRCON;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.XPath;

namespace ASADedicatedManager
{
    /// <summary>
    /// Class ServerTab.
    /// Implements the <see cref="System.Windows.Controls.UserControl" />
    /// Implements the <see cref="System.IDisposable" />
    /// Implements the <see cref="System.ComponentModel.INotifyPropertyChanged" />
    /// Implements the <see cref="System.Windows.Markup.IComponentConnector" />
    /// Implements the <see cref="System.Windows.Markup.IStyleConnector" />
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="System.IDisposable" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    /// <seealso cref="System.Windows.Markup.IStyleConnector" />
    /// <seealso cref="ASADedicatedManager.IServerTab" />
    public partial class ServerTab : System.Windows.Controls.UserControl, System.IDisposable, ASADedicatedManager.IServerTab, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Gets the child processes.
        /// </summary>
        /// <param name="parentId">The parent identifier.</param>
        /// <returns>System.Collections.Generic.List&lt;System.Diagnostics.Process&gt;.</returns>
        private System.Collections.Generic.List<System.Diagnostics.Process> GetChildProcesses(int parentId)
        {
            // Collects the direct children of a process through a WMI query on Win32_Process. On
            // any query failure the error is logged and whatever was gathered so far is returned,
            // possibly an empty list, so callers never get null.
            System.Collections.Generic.List<System.Diagnostics.Process> childProcesses = new System.Collections.Generic.List<System.Diagnostics.Process>();
            try
            {
                // parentId is formatted from an int, so the WHERE clause only ever contains digits
                // and an optional minus sign.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(string.Format("SELECT ProcessId FROM Win32_Process WHERE ParentProcessId={0}", parentId)))
                {
                    foreach (System.Management.ManagementObject obj in searcher.Get())
                    {
                        // A missing or non-numeric ProcessId property gives null or a failed
                        // parse, and that row is simply skipped.
                        if (int.TryParse(obj["ProcessId"]?.ToString(), out int childPid))
                        {
                            // A child can exit between the WMI query and GetProcessById, which
                            // then throws; the empty catch drops that child instead of aborting
                            // the whole list.
                            try
                            {
                                System.Diagnostics.Process childProcess = System.Diagnostics.Process.GetProcessById(childPid);
                                childProcesses.Add(childProcess);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto(string.Format("LOG: \u00c9chec de la r\u00e9cup\u00e9ration des processus enfants pour PID {0}: {1}", parentId, ex.Message), true);
            }
            // The returned Process objects are live handles opened here; the caller receives them
            // as they are.
            return childProcesses;
        }

        /// <summary>
        /// Hides the window.
        /// </summary>
        /// <param name="pid">The pid.</param>
        private void HideWindow(int pid)
        {
            // Zero and negative ids are returned at once; serverProcessId uses -1 as its "no
            // process" value elsewhere in this class.
            if (pid <= 0)
            {
                return;
            }
            try
            {
                System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById(pid);
                // MainWindowHandle is zero when the process has no visible main window yet, so
                // that case only logs and does nothing else.
                System.IntPtr handle = process.MainWindowHandle;
                if (handle != System.IntPtr.Zero)
                {
                    // Passes 0 as the show command for the window handle; the log line that
                    // follows reports the window as hidden.
                    ShowWindow(handle, 0);
                    ShowMessageModAuto(string.Format("LOG: Hidden window for process {0}.", process.Id), true);
                }
                else
                {
                    ShowMessageModAuto(string.Format("LOG: No window handle found for process {0}.", process.Id), true);
                }
            }
            catch (System.Exception ex)
            {
                // Covers a pid that no longer exists (GetProcessById throws) as well as failures
                // reading the window handle; both only log.
                ShowMessageModAuto(string.Format("LOG: Failed to hide window for process {0}: {1}", pid, ex.Message), true);
            }
        }

        /// <summary>
        /// Handles the cpu core list
        /// </summary>
        private void InitializeCpuCoreList()
        {
            try
            {
                // The list box and the coreCheckBoxes list are cleared together so that both
                // always hold the same set of checkboxes.
                CpuCoreListBox.Items.Clear();
                coreCheckBoxes.Clear();
                // Saved per-core states come from the "serverProfil" profile, and a fresh empty
                // profile is used when none is stored.
                ASADedicatedManager.ServerTab.UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new ASADedicatedManager.ServerTab.UserProfile();
                // When affinity is disabled the method stops after clearing, leaving both lists
                // empty; SetProcessAffinity and the select/clear/invert buttons then have nothing
                // to act on.
                if (EnableAffinityCheckBox.IsChecked.GetValueOrDefault())
                {
                    // The count is capped at 64, so on a machine with 96 logical processors only
                    // cores 0 to 63 get a checkbox.
                    int max = System.Math.Min(System.Environment.ProcessorCount, 64);
                    for (int core = 0; core < max; core++)
                    {
                        // Names are 1-based while Tag and the displayed label are 0-based: core 0
                        // is saved under "Core1CheckBox" but shown as "Core 0". Profile keys must
                        // keep this naming.
                        string name = string.Format("Core{0}CheckBox", core + 1);
                        // A core with no saved state starts checked, so a first run selects every
                        // listed core.
                        bool isChecked = true;
                        if (profile.CpuCoreStates.ContainsKey(name))
                        {
                            isChecked = profile.CpuCoreStates[name];
                        }
                        // Tag holds the 0-based core index as a boxed int; SetProcessAffinity
                        // casts it back with (int), so Tag must stay an int.
                        System.Windows.Controls.CheckBox checkBox = new System.Windows.Controls.CheckBox { Name = name, Content = string.Format("Core {0}", core), Tag = core, IsChecked = new System.Nullable<bool>(isChecked) };
                        // WeakEventManager subscriptions do not keep this tab alive through the
                        // checkbox; both Checked and Unchecked go to the same handler.
                        System.Windows.WeakEventManager<System.Windows.Controls.CheckBox, System.Windows.RoutedEventArgs>.AddHandler(checkBox, "Checked", new System.EventHandler<System.Windows.RoutedEventArgs>(this.CheckBox_CheckedChanged));
                        System.Windows.WeakEventManager<System.Windows.Controls.CheckBox, System.Windows.RoutedEventArgs>.AddHandler(checkBox, "Unchecked", new System.EventHandler<System.Windows.RoutedEventArgs>(this.CheckBox_CheckedChanged));
                        CpuCoreListBox.Items.Add(checkBox);
                        coreCheckBoxes.Add(checkBox);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto("Set Affinity Error in InitializeCpuCoreList: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Handles the select all button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Acts on coreCheckBoxes, so it reaches exactly the boxes built by the last
            // InitializeCpuCoreList call.
            foreach (System.Windows.Controls.CheckBox checkBox in coreCheckBoxes)
            {
                checkBox.IsChecked = new System.Nullable<bool>(true);
            }
        }

        /// <summary>
        /// Handles the clean all button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnClearAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unchecks every listed core; applying affinity afterwards is refused until at least
            // one box is checked again.
            foreach (System.Windows.Controls.CheckBox checkBox in coreCheckBoxes)
            {
                checkBox.IsChecked = new System.Nullable<bool>(false);
            }
        }

        /// <summary>
        /// Handles the invert button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnInvert_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (System.Windows.Controls.CheckBox checkBox in coreCheckBoxes)
            {
                System.Windows.Controls.CheckBox checkBox2 = checkBox;
                bool? isChecked = checkBox.IsChecked;
                // True becomes false and false becomes true; an indeterminate (null) box stays
                // null.
                checkBox2.IsChecked = (isChecked.HasValue ? new bool?(!isChecked.GetValueOrDefault()) : default);
            }
        }

        /// <summary>
        /// Handles the Click event of the ApplyAffinityButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private async void ApplyAffinityButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the stored serverProcessId, which is -1 after HandleProcessTermination has run.
            await SetProcessAffinityAsync(serverProcessId);
        }

        private void SetProcessAffinity(int pid)
        {
            // Does nothing except report when affinity is disabled, so the checkbox gates both
            // list building and applying.
            if (!EnableAffinityCheckBox.IsChecked.GetValueOrDefault())
            {
                ShowMessageModAuto("Affinity is disabled (checkbox unchecked).", true);
                return;
            }
            // Maps each 0-based core index to its checked state, read from the list box items. For
            // example, with four cores and only 1 and 3 checked the map is {0:false, 1:true,
            // 2:false, 3:true}.
            System.Collections.Generic.Dictionary<int, bool> coreStates = new System.Collections.Generic.Dictionary<int, bool>();
            foreach (object item in CpuCoreListBox.Items)
            {
                System.Windows.Controls.CheckBox checkBox = item as System.Windows.Controls.CheckBox;
                if (checkBox != null)
                {
                    // The unboxing cast needs Tag to be an int, as InitializeCpuCoreList sets it;
                    // any other tag value throws here.
                    int core = (int)checkBox.Tag;
                    bool isChecked = checkBox.IsChecked.GetValueOrDefault();
                    coreStates[core] = isChecked;
                }
            }
            // Applying with no core selected is refused before the process is even looked up.
            bool anySelected = false;
            foreach (System.Collections.Generic.KeyValuePair<int, bool> kvp in coreStates)
            {
                if (kvp.Value)
                {
                    anySelected = true;
                    break;
                }
            }
            if (!anySelected)
            {
                ShowMessageModAuto("No CPU cores selected. Please select at least one core.", true);
                return;
            }
            System.Diagnostics.Process targetProcess;
            try
            {
                // GetProcessById throws for an unknown pid such as -1, and that is reported by the
                // catch below; a process that is found but has exited is reported separately.
                targetProcess = System.Diagnostics.Process.GetProcessById(pid);
                if (targetProcess.HasExited)
                {
                    ShowMessageModAuto("Process has already exited.", true);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto(string.Format("Failed to retrieve process by PID {0}: {1}", pid, ex.Message), true);
                return;
            }
            try
            {
                // The full core-state map, false entries included, is handed to
                // ProductionProcessAffinityManager, which turns it into the process affinity; any
                // exception it raises is only shown as a message.
                ProductionProcessAffinityManager.SetProcessAffinity(targetProcess, coreStates);
                ShowMessageModAuto("Affinity applied successfully.", true);
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto("Error setting CPU affinity: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Gets the priority class.
        /// </summary>
        /// <param name="priorityTag">The priority tag.</param>
        /// <returns>System.Diagnostics.ProcessPriorityClass.</returns>
        private System.Diagnostics.ProcessPriorityClass GetPriorityClass(string priorityTag)
        {
            // Matching is exact and case-sensitive, so "High" maps but "high" or "realtime" fall
            // to the default.
            switch (priorityTag)
            {
                case "AboveNormal":
                    return System.Diagnostics.ProcessPriorityClass.AboveNormal;
                case "BelowNormal":
                    return System.Diagnostics.ProcessPriorityClass.BelowNormal;
                case "High":
                    return System.Diagnostics.ProcessPriorityClass.High;
                case "Idle":
                    return System.Diagnostics.ProcessPriorityClass.Idle;
                case "Normal":
                    return System.Diagnostics.ProcessPriorityClass.Normal;
                case "RealTime":
                    return System.Diagnostics.ProcessPriorityClass.RealTime;
                default:
                    // Any tag outside the six names, including null, throws ArgumentException
                    // instead of falling back to Normal.
                    throw new System.ArgumentException("Invalid priority tag", "priorityTag");
            }
        }

        /// <summary>
        /// Setups the watcher.
        /// </summary>
        public void InitializeLogWatcher()
        {
            // Clears the startup flag so a later CheckProcess tick does not treat the new launch
            // as already started.
            isServerStartupComplete = false;
            try
            {
                // The log path is fixed relative to serverPath:
                // ShooterGame\Saved\Logs\ShooterGame.log.
                _logFilePath = System.IO.Path.Combine(new[] { serverPath, "ShooterGame", "Saved", "Logs", "ShooterGame.log" });
                string logDirectory = System.IO.Path.GetDirectoryName(_logFilePath);
                if (!System.IO.Directory.Exists(logDirectory))
                {
                    System.IO.Directory.CreateDirectory(logDirectory);
                }
                if (!System.IO.File.Exists(_logFilePath))
                {
                    // An empty log file is created so the watcher has a file to filter on. The
                    // stream that File.Create returns is disposed at once so no handle stays open
                    // while the server writes to it.
                    System.IO.File.Create(_logFilePath).Dispose();
                }
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto("ERROR InitializeLogWatcher: Error reading dedicated server logs to know the server status : " + ex.Message, true);
            }
            // Runs after the try block even if preparing the directory or file failed, so the
            // watcher is set up in every case.
            SetupLogWatcher();
        }

        /// <summary>
        /// Setups the watcher.
        /// </summary>
        private void SetupLogWatcher()
        {
            // Watches only the one log file name, and only for LastWrite changes; creation, rename
            // and size-only notifications are ignored.
            _logWatcher = new System.IO.FileSystemWatcher
            {
                Path = System.IO.Path.GetDirectoryName(_logFilePath),
                Filter = System.IO.Path.GetFileName(_logFilePath),
                NotifyFilter = System.IO.NotifyFilters.LastWrite
            };
            // Hooked through WeakEventManager; StopLogWatcher removes the same handler before
            // disposing the watcher.
            System.Windows.WeakEventManager<System.IO.FileSystemWatcher, System.IO.FileSystemEventArgs>.AddHandler(_logWatcher, "Changed", new System.EventHandler<System.IO.FileSystemEventArgs>(this.OnLogChanged));
            // Events flow only after this flag is set, and they arrive on a thread-pool thread
            // rather than the UI thread.
            _logWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Called when [log changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
        private void OnLogChanged(object sender, System.IO.FileSystemEventArgs e)
        {
            try
            {
                System.DateTime now = System.DateTime.Now;
                // Changes within one second of the last read are skipped. A burst of writes at
                // 10.0 s, 10.4 s and 11.2 s reads the log at 10.0 s and 11.2 s only.
                if ((now - _lastRead).TotalSeconds < 1.0)
                {
                    return;
                }
                _lastRead = now;
                // Scans the last 2000 lines on each accepted change, so lines already seen are
                // examined again on the next change.
                System.Collections.Generic.IEnumerable<string> lines = ReadLastLinesFromFile(e.FullPath, 2000);
                // The first accepted change starts the process check at once and every 5 seconds
                // after; later changes reuse the running timer.
                if (_processCheckTimer == null)
                {
                    _processCheckTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.CheckProcess), null, 0, 5000);
                }
                foreach (string line in lines)
                {
                    // This startup marker is the only signal that marks the server as started
                    // here.
                    if (line.Contains("Server has completed startup and is now advertising for join."))
                    {
                        UpdateServerStatus(true);
                        // The watcher is torn down as soon as startup is seen, but the loop keeps
                        // going through the remaining lines, so a later version line in the same
                        // batch is still handled.
                        StopLogWatcher();
                        isServerStartupComplete = true;
                        // The timer is disabled before disposal, and the field is nulled so a
                        // CheckProcess tick still waiting sees null and exits.
                        _processCheckTimer?.Change(-1, -1);
                        _processCheckTimer?.Dispose();
                        _processCheckTimer = null;
                    }
                    if (line.Contains("ARK Version:"))
                    {
                        // Captures the first digits-dot-digits after the version marker, so a line
                        // ending "Version: 45.12" yields "45.12"; a version with no dot does not
                        // match.
                        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(line, "ARK Version:\\s*(\\d+\\.\\d+)");
                        if (match.Success)
                        {
                            string versionNumber = match.Groups[1].Value;
                            UpdateVersionLabel(versionNumber);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any read or parse error stops watching for good; startup then cannot be detected
                // from the log until InitializeLogWatcher runs again.
                StopLogWatcher();
                ShowMessageModAuto("ERROR OnLogChanged: Error reading dedicated server logs to know the server status : " + ex.Message, true);
            }
        }

        /// <summary>
        /// Checks the process.
        /// </summary>
        /// <param name="state">The state.</param>
        private async void CheckProcess(object state)
        {
            // Each tick waits a further 5 seconds before checking, so a missing process is found 5
            // to 10 seconds after it ends. Ticks can overlap because this void async callback is
            // not awaited by the timer; a tick whose timer was stopped while it waited does nothing.
            await System.Threading.Tasks.Task.Delay(5000);
            // Exits when the startup path or an earlier tick has already disposed and nulled the
            // timer during the wait above.
            if (_processCheckTimer == null)
                return;
            try
            {
                // Only a missing process triggers cleanup; a running one leaves everything as is
                // until the next tick.
                if (!ProcessExists(this.serverProcessId))
                {
                    ShowMessageModAuto("CheckProcess: Server process does not exist launch HandleProcessTermination", true);
                    HandleProcessTermination();
                }
                return;
            }
            catch (System.Exception ex)
            {
                ShowMessageModAuto("CheckProcess: Exception in CheckProcess: " + ex.Message, true);
                return;
            }
            finally
            {
                // Runs even after the returns above, so the timer is stopped once the process is
                // gone or startup has completed. ProcessExists is called a second time here, so
                // the process can be seen as gone here even if it existed a moment earlier.
                if (!ProcessExists(this.serverProcessId) || this.isServerStartupComplete)
                {
                    _processCheckTimer?.Change(-1, -1);
                    _processCheckTimer?.Dispose();
                    _processCheckTimer = null;
                }
            }
        }

        /// <summary>
        /// Starts the destroy dinos timersave.
        /// </summary>
        private void StartdestroyDinosTimersave()
        {
            // Only runs when the destroy-wild-dinos option is checked; UpdateServerStatus also
            // checks the box before calling here.
            if (EnableDestroyWildDinosCheckBox.IsChecked.GetValueOrDefault())
            {
                string stateFilePath = System.IO.Path.Combine(System.IO.Path.Combine(serverPath, "Profile"), "destroyWildDinosTimerState.json");
                // A saved state file in the Profile folder resumes the previous schedule; without
                // it a new timer is set and the update timer is configured.
                if (System.IO.File.Exists(stateFilePath))
                {
                    LoadTimerState();
                }
                else
                {
                    SetTimerDestroyWildDinos();
                    ConfigureUpdateTimerDestroyDinos(true);
                }
                // Due time 0 makes the first state save happen at once, and then one save runs
                // every 60 seconds.
                this.destroyDinosTimersaveTimer = new System.Threading.Timer(this.TimerCallbackSaveState, null, 0, 60000);
            }
        }

        /// <summary>
        /// Timers the callback state of the save.
        /// </summary>
        /// <param name="state">The state.</param>
        private void TimerCallbackSaveState(object state)
        {
            // Moves the async save onto the thread pool. The timer callback returns without
            // waiting, so a slow save can overlap the next tick.
            System.Threading.Tasks.Task.Run(async delegate
            {
                await SaveTimerState();
            });
        }

        /// <summary>
        /// Handles the termination of the server process.
        /// </summary>
        private void HandleProcessTermination()
        {
            try
            {
                ShowMessageModAuto("Handle Process Termination: No server process is currently running.", true);
                // Clears the process fields and the running flag on the UI thread, since this is
                // reached from the CheckProcess timer thread.
                this.Dispatcher.Invoke(delegate
                {
                    serverProcess = null;
                    serverProcessId = -1;
                    IsServerRunning = false;
                    ResetUIState();
                });
            }
            catch (System.Exception)
            {
            }
            // A second try block keeps timer and label cleanup running even if resetting the
            // process state above threw; errors in either block are swallowed.
            try
            {
                this.Dispatcher.Invoke(delegate
                {
                    // Reuses the stop-backup button handler with null sender and args to halt any
                    // backup timer.
                    StopBackupTimerButton_Click(null, null);
                    if (rconTimer != null)
                    {
                        rconTimer.Stop();
                        // Each DispatcherTimer is stopped, unhooked and nulled, so starting the
                        // server again creates fresh timers and no handler fires twice.
                        rconTimer.Tick -= new System.EventHandler(this.RconTimer_Tick);
                        rconTimer = null;
                    }
                    if (timerstartserver != null)
                    {
                        timerstartserver.Stop();
                        timerstartserver.Tick -= new System.EventHandler(this.ServerStartTimer_Tick);
                        timerstartserver = null;
                    }
                    // The save timer is swapped for a new one created disabled (-1, -1), so the
                    // field stays non-null while no saves run, and the destroy timer is paused but
                    // kept.
                    if (destroyDinosTimer != null)
                    {
                        destroyDinosTimersaveTimer?.Dispose();
                        destroyDinosTimersaveTimer = new System.Threading.Timer(this.TimerCallbackSaveState, null, -1, -1);
                        destroyDinosTimer.Change(-1, -1);
                    }
                    ConfigureUpdateTimerDestroyDinos(false);
                    // Labels go back to their resource texts with no values filled in.
                    LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                    LabelServerUpIime.Text = ResourceWrapper.GetResourceString("ServerUptimeLabel");
                    PlayersCountTextBlock.Text = ResourceWrapper.GetResourceString("PlayerConnectedSingular");
                    LabelServerPID.Text = ResourceWrapper.GetResourceString("ServerPIDLabel");
                    StopLogWatcher();
                    StopRconManager();
                    string pathGameIni = System.IO.Path.Combine(new[] { serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini" });
                    string pathGameUserSettingsIni = System.IO.Path.Combine(new[] { serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini" });
                    // Clears the read-only attribute on Game.ini and GameUserSettings.ini in
                    // Saved\Config\WindowsServer once the server is gone.
                    RemoveReadOnlyAttribute(pathGameIni);
                    RemoveReadOnlyAttribute(pathGameUserSettingsIni);
                });
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Updates the label version.
        /// </summary>
        /// <param name="versionNumber">The version number.</param>
        private void UpdateVersionLabel(string versionNumber)
        {
            // Called from the log watcher thread, so the label and profile update are run
            // synchronously on the UI thread.
            this.Dispatcher.Invoke(delegate
            {
                VersionLabel.Text = string.Format(ResourceWrapper.GetResourceString("ServerVersionText"), versionNumber);
                // The version is written to the profile only after a profile is loaded; the stored
                // value is the formatted resource text, not the bare number.
                if (isProfileLoaded)
                {
                    try
                    {
                        // Load, change and save of "serverProfil" happen together in this block; a
                        // failure at any step is swallowed and leaves only the label updated.
                        ASADedicatedManager.ServerTab.UserProfile userProfile = profileManager.LoadProfile("serverProfil") ?? new ASADedicatedManager.ServerTab.UserProfile();
                        userProfile.ServerVersion = string.Format(ResourceWrapper.GetResourceString("ServerVersionText"), versionNumber);
                        profileManager.SaveProfile(userProfile, "serverProfil");
                    }
                    catch (System.Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Loads the status of the official server.
        /// </summary>
        private async void LoadOfficialServerStatusAsync()
        {
            try
            {
                // async void, so any failure, including a network error, must be caught here; the
                // label then shows the error text instead of a status.
                UpdateOfficialStatusLabel(await GetOfficialServerStatusAsync());
            }
            catch (System.Exception ex)
            {
                UpdateOfficialStatusLabel("Erreur lors de la r\u00e9cup\u00e9ration du statut : " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the status of the official server asynchronous.
        /// </summary>
        /// <returns>System.Threading.Tasks.Task&lt;System.String&gt;.</returns>
        private async System.Threading.Tasks.Task<string> GetOfficialServerStatusAsync()
        {
            // A new HttpClient is created and disposed on each call; the status file is fetched as
            // plain text over HTTPS.
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                string iniUrl = "https://cdn2.arkdedicated.com/asa/officialserverstatus.ini";
                string iniContent = await client.GetStringAsync(iniUrl);
                return ParseOfficialServerStatus(iniContent);
            }
        }

        /// <summary>
        /// Parses the status of the official server.
        /// </summary>
        /// <param name="iniContent">Content of the ini.</param>
        /// <returns>System.String.</returns>
        private string ParseOfficialServerStatus(string iniContent)
        {
            string identifier = "ARK Official Server Network Status:";
            // Splits on '\n' only, so lines from CRLF text keep a trailing '\r' until the Trim
            // below removes it.
            string[] lines = iniContent.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] array = lines;
            foreach (string line in array)
            {
                if (line.Contains(identifier))
                {
                    // Takes the text after the first occurrence of the marker in the first
                    // matching line; later matching lines are ignored.
                    string status = line.Substring(line.IndexOf(identifier) + identifier.Length).Trim();
                    // Removes tag-like markup with a non-greedy match, so "<b>Online</b>" becomes
                    // "Online".
                    status = System.Text.RegularExpressions.Regex.Replace(status, "<.*?>", string.Empty);
                    return "Official Server Network Status: " + status;
                }
            }
            // When no line has the marker the method returns "Unknown" rather than throwing.
            return "Official Server Network Status: Unknown";
        }

        /// <summary>
        /// Updates the label official status.
        /// </summary>
        /// <param name="status">The status.</param>
        private void UpdateOfficialStatusLabel(string status)
        {
            // Marshals the label update to the UI thread, because the caller may resume on another
            // thread after the await.
            this.Dispatcher.Invoke(delegate
            {
                OfficialStatusLabel.Text = status;
            });
        }

        /// <summary>
        /// Reads the last lines from file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="lineCount">The line count.</param>
        /// <returns>System.Collections.Generic.IEnumerable&lt;System.String&gt;.</returns>
        private System.Collections.Generic.IEnumerable<string> ReadLastLinesFromFile(string filePath, int lineCount)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // FileShare.ReadWrite allows opening the log while the server process still has it
            // open for writing.
            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fs))
            {
                while (!sr.EndOfStream)
                {
                    list.Add(sr.ReadLine());
                    // At most lineCount + 1 lines are held before the oldest is dropped.
                    if (list.Count > lineCount)
                    {
                        list.RemoveAt(0);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Updates the server status.
        /// </summary>
        /// <param name="isRunning">if set to <c>true</c> [is running].</param>
        private void UpdateServerStatus(bool isRunning)
        {
            // When called from a non-UI thread, the else branch re-invokes this same method on the
            // dispatcher, so all control changes below run on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                IsServerRunning = isRunning;
                // Without RCON enabled plus a port and a password, the stop, restart, save,
                // affinity, message and backup controls stay disabled even while running. The
                // destroy-dinos option is also forced off.
                if (!rconEnabled || string.IsNullOrEmpty(rconPortValue) || string.IsNullOrEmpty(rconPassword))
                {
                    StopServer.IsEnabled = false;
                    Restart.IsEnabled = false;
                    SaveWorldButton.IsEnabled = false;
                    ApplyAffinityButton.IsEnabled = false;
                    BtnSelectAll.IsEnabled = false;
                    BtnClearAll.IsEnabled = false;
                    BtnInvert.IsEnabled = false;
                    SendRCONMessage.IsEnabled = false;
                    // Unchecking the option here means the destroy-dinos save timer further down
                    // is never started when RCON is not configured.
                    EnableDestroyWildDinosCheckBox.IsChecked = false;
                    EnableDestroyWildDinosCheckBox.IsEnabled = false;
                    ManualBackupButton.IsEnabled = false;
                    StartBackupTimerButton.IsEnabled = false;
                    StopBackupTimerButton.IsEnabled = false;
                }
                else
                {
                    // With RCON configured, controls follow the running state, and the
                    // destroy-dinos option is enabled either way.
                    StopServer.IsEnabled = isRunning;
                    SaveWorldButton.IsEnabled = isRunning;
                    ApplyAffinityButton.IsEnabled = isRunning;
                    BtnSelectAll.IsEnabled = isRunning;
                    BtnClearAll.IsEnabled = isRunning;
                    BtnInvert.IsEnabled = isRunning;
                    Restart.IsEnabled = isRunning;
                    SendRCONMessage.IsEnabled = isRunning;
                    EnableDestroyWildDinosCheckBox.IsEnabled = true;
                }
                // Crash detection is switched on or off to match the running state.
                CrashDetectionCheckBox.IsChecked = isRunning;
                // Only the running case clears the starting flag, starts the RCON timer and may
                // start the destroy-dinos save timer.
                if (isRunning)
                {
                    isServerStarting = false;
                    OnServerStatusChanged();
                    InitializeRconTimer();
                    ShowMessageModAuto("Server started successfully.", true);
                    if (EnableDestroyWildDinosCheckBox.IsChecked.GetValueOrDefault())
                    {
                        StartdestroyDinosTimersave();
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(delegate
                {
                    UpdateServerStatus(isRunning);
                });
            }
        }

        /// <summary>
        /// Stops the log watcher.
        /// </summary>
        private void StopLogWatcher()
        {
            // Copies the field first so the null check and teardown act on one instance, then
            // nulls the field so repeated calls do nothing.
            System.IO.FileSystemWatcher watcher = _logWatcher;
            if (watcher != null)
            {
                // Event raising is turned off before the handler is removed and the watcher is
                // disposed.
                watcher.EnableRaisingEvents = false;
                System.Windows.WeakEventManager<System.IO.FileSystemWatcher, System.IO.FileSystemEventArgs>.RemoveHandler(watcher, "Changed", new System.EventHandler<System.IO.FileSystemEventArgs>(this.OnLogChanged));
                watcher.Dispose();
                _logWatcher = null;
            }
        }

        /// <summary>
        /// Cancels the StopButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private async void CancelStopButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked ;
            // Sets the flag that the countdown loop in Button_StopServer_Click reads. The loop
            // checks it once per 5-second pass, so cancelling can take up to 5 seconds to show.
            _isCancellationRequested = true;
            // Crash detection is turned back on at once, since the stop flow turned it off at its
            // start.
            CrashDetectionCheckBox.IsChecked = true;
            // Players are only told of the cancellation when an RCON manager exists and is not
            // disposed; otherwise only the flag changes.
            if (_rconManager != null && !_rconManager.IsDisposed)
            {
                try
                {
                    string refundMessage = "The server shutdown or restart has been canceled by the Administrator !";
                    isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                    // The checkbox value is read through the application dispatcher before
                    // choosing which RCON command carries the message.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked ?? false;
                    });
                    // When checked the message goes as an am.sendnotification command; otherwise
                    // it goes as a ServerChat line.
                    if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                    {
                        await _rconManager.SendCommandAsync("am.sendnotification 0 \"" + refundMessage + "\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");

                    }
                    else
                    {
                        await _rconManager.SendCommandAsync("ServerChat " + refundMessage);
                    }
                }
                catch (System.InvalidOperationException ex)
                {
                    ShowMessageModAuto("Error sending RCON message: " + ex.Message, false);
                }
                catch (System.Exception ex2)
                {
                    ShowMessageModAuto("Unexpected error while sending RCON message: " + ex2.Message, false);
                }
            }
        }

        /// <summary>
        /// Buttons the stop server click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private async void Button_StopServer_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // The wording of the confirmation depends on the backup option; any answer except Yes
            // returns before anything changes.
            if (PerformFullBackupCheckBox.IsChecked ?? false)
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to stop the dedicated server? A full backup will be performed to secure the data, which may take up to 30 seconds depending on the size of the backup.", "Confirm Server Stop", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else if (System.Windows.MessageBox.Show("Are you sure you want to stop the dedicated server?", "Confirm Server Stop", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                return;
            }
            // The log watcher is stopped before shutdown and the cancellation flag is cleared, so
            // an earlier cancel cannot abort this new stop.
            StopLogWatcher();
            _isCancellationRequested = false;
            Dispatcher.Invoke(delegate
            {
                CrashDetectionCheckBox.IsChecked = false;
                Launch.IsEnabled = false;
                StopServer.IsEnabled = false;
                Restart.IsEnabled = false;
                ServerPortTextBox.IsEnabled = false;
                RCONPortTextBox.IsEnabled = false;
                OverrideIniPortsCheckBox.IsEnabled = false;
                // Cancel is only offered when a warning countdown will run, since the direct stop
                // path has nothing to cancel.
                CancelStopButton.IsEnabled = StopWarnPlayerCheckBox.IsChecked.GetValueOrDefault();
            });
            if (StopWarnPlayerCheckBox.IsChecked ?? false)
            {
                Dispatcher.Invoke(delegate
                {
                    ProgressBar_StopServer.Value = 0.0;
                    ProgressBar_StopServer.Visibility = System.Windows.Visibility.Visible;
                });
                // The selected item must be a ComboBoxItem whose content is in the format
                // ConvertTimeToSeconds reads, such as "5m" or "30s".
                string warnTimeText = ((ComboBoxItem)StopWarnPlayerComboBox.SelectedItem).Content.ToString();
                int totalWaitTime = ConvertTimeToSeconds(warnTimeText);
                string baseMessage = PersonalwarnmessageTextBox.Text;
                int timeRemaining = totalWaitTime;
                // Each pass waits 5 seconds and subtracts 5. With 120 seconds, warnings go out at
                // 120, then 60, 55, 50 and so on down to 5, and the loop ends at 0.
                while (timeRemaining > 0)
                {
                    // With no usable RCON manager the loop exits at once and the stop below goes
                    // ahead without waiting out the remaining time.
                    if (_rconManager == null || _rconManager.IsDisposed)
                    {
                        ShowMessageModAuto("RCON Manager is not initialized or has been disposed. Continuing countdown without RCON messages.", false);
                        break;
                    }
                    // A cancel restores the running-server controls, hides the progress bar and
                    // returns without stopping the server.
                    if (_isCancellationRequested)
                    {
                        ShowMessageModAuto("Server stop has been cancelled by the user.", false);
                        Dispatcher.Invoke(delegate
                        {
                            CrashDetectionCheckBox.IsChecked = true;
                            Launch.IsEnabled = false;
                            StopServer.IsEnabled = true;
                            Restart.IsEnabled = true;
                            ServerPortTextBox.IsEnabled = false;
                            RCONPortTextBox.IsEnabled = false;
                            OverrideIniPortsCheckBox.IsEnabled = false;
                            ProgressBar_StopServer.Visibility = System.Windows.Visibility.Collapsed;
                            CancelStopButton.IsEnabled = false;
                        });
                        return;
                    }
                    try
                    {
                        int minutesLeft = timeRemaining / 60;
                        int secondsLeft = timeRemaining % 60;
                        string timeRemainingFormatted = string.Format(" {0} minutes and {1} seconds", minutesLeft, secondsLeft);
                        // Above one minute a warning goes out only on whole minutes (120, 180 …);
                        // at 60 seconds and below it goes out on every multiple of 5.
                        if (timeRemaining > 60 && timeRemaining % 60 == 0)
                        {
                            bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked ?? false;
                            });
                            if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                            {
                                await _rconManager.SendCommandAsync("am.sendnotification 0 \"" + baseMessage + " " + timeRemainingFormatted + "\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");

                            }
                            else
                            {
                                await _rconManager.SendCommandAsync("ServerChat " + baseMessage + " " + timeRemainingFormatted);
                            }
                        }
                        else if (timeRemaining <= 60 && timeRemaining % 5 == 0)
                        {
                            bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked ?? false;
                            });
                            if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                            {
                                await _rconManager.SendCommandAsync("am.sendnotification 0 \"" + baseMessage + " " + timeRemainingFormatted + "\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");

                            }
                            else
                            {
                                await _rconManager.SendCommandAsync("ServerChat " + baseMessage + " " + timeRemainingFormatted);
                            }
                        }
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        // Each catch logs and exits the loop, so the server is then stopped
                        // straight away instead of finishing the countdown.
                        ShowMessageModAuto("RCON connection error: " + ex.Message + ". Continuing countdown.", false);
                        break;
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        ShowMessageModAuto("Periodic warning command was canceled. Continuing countdown.", false);
                        break;
                    }
                    catch (System.Exception ex3)
                    {
                        ShowMessageModAuto("Error while sending periodic warning command: " + ex3.Message + ". Continuing countdown.", false);
                        break;
                    }
                    Dispatcher.Invoke(delegate
                    {
                        // Progress is the elapsed share of the total: with 120 seconds and 60
                        // remaining it shows 50.
                        ProgressBar_StopServer.Value = (double)(totalWaitTime - timeRemaining) / (double)totalWaitTime * 100.0;
                    });
                    // Counting is by fixed 5-second steps, not by the clock, so time spent sending
                    // RCON commands adds to the real duration.
                    await System.Threading.Tasks.Task.Delay(5000);
                    timeRemaining -= 5;
                }
                Dispatcher.Invoke(delegate
                {
                    ProgressBar_StopServer.Value = 100.0;
                });
            }
            else
            {
                // Without warnings the server is stopped at once, and any error is only shown as a
                // message.
                try
                {
                    await BoolStopServer(false);
                }
                catch (System.Exception ex4)
                {
                    ShowMessageModAuto("Error while stopping the server directly: " + ex4.Message, false);
                }
                Dispatcher.Invoke(delegate
                {
                    ProgressBar_StopServer.Visibility = System.Windows.Visibility.Collapsed;
                    CancelStopButton.IsEnabled = false;
                });
                return;
            }
            // Checked again because a cancel during the last 5-second wait ends the loop without
            // passing its cancellation check; in that case the server is not stopped.
            if (!_isCancellationRequested)
            {
                try
                {
                    await BoolStopServer(false);
                }
                catch (System.Exception ex5)
                {
                    ShowMessageModAuto("Error while stopping the server: " + ex5.Message, false);
                }
            }
            // Whatever the outcome, the progress bar is hidden and Cancel is disabled at the end.
            Dispatcher.Invoke(delegate
            {
                ProgressBar_StopServer.Visibility = System.Windows.Visibility.Collapsed;
                CancelStopButton.IsEnabled = false;
            });
        }

        /// <summary>
        /// Converts the time to seconds.
        /// </summary>
        /// <param name="timeString">The time string.</param>
        /// <returns>System.Int32.</returns>
        private int ConvertTimeToSeconds(string timeString)
        {
            // Returns 0 for text that has no "m" and does not end in "s".
            int totalSeconds = 0;
            // Text containing "m" is split on spaces and each part is summed: "5m 30s" gives 5×60
            // + 30 = 330.
            if (timeString.Contains("m"))
            {
                string[] parts = timeString.Split(new char[] { ' ' });
                string[] array = parts;
                foreach (string part in array)
                {
                    if (part.EndsWith("m"))
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric part such as
                        // "xm", and that exception reaches the caller.
                        totalSeconds += System.Convert.ToInt32(part.TrimEnd(new char[] { 'm' })) * 60;
                    }
                    else if (part.EndsWith("s"))
                    {
                        totalSeconds += System.Convert.ToInt32(part.TrimEnd(new char[] { 's' }));
                    }
                }
            }
            else if (timeString.EndsWith("s"))
            {
                // Pure seconds such as "45s" give 45; the whole string must be a number once the
                // trailing 's' is trimmed.
                totalSeconds = System.Convert.ToInt32(timeString.TrimEnd(new char[] { 's' }));
            }
            return totalSeconds;
        }
    }
}
