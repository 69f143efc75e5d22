/*
 * Builds the launch command for this tab's dedicated server from the tab's settings, starts the
 * executable, and then works out which running process is the real server. LaunchServer first
 * turns away overlapping requests through the starting, shutdown and update flags. It then checks
 * RCON, map, IP, port and player-count settings and turns each checked option into a command-line
 * switch. After the launch it waits and matches a new process by the SessionName in its command
 * line, which is read through WMI or taken from the built arguments if WMI returns nothing. With
 * the API loader the server runs as a separate process, found by comparing process snapshots. Once
 * serverProcessId is known, the method sets priority and affinity, starts timers and RCON, and
 * locks editing controls. Validation failures and launch errors clear the process fields and reset
 * the UI, while a server that cannot be identified is passed to HandleProcessTermination.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using CoreRCON;
using CoreRCON.Parsers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab, System.ComponentModel.INotifyPropertyChanged
    {
        #region Start Server
        /// <summary>
        /// Starts the server for this tab; isAutomatic is true for starts not driven by the user,
        /// and it switches blocking dialogs off in favour of logged messages. The method is async
        /// because it waits on Task.Delay for the new processes to appear. Callers get control back
        /// at the first await, well before the server has been identified.
        /// </summary>
        private async Task LaunchServer(bool isAutomatic)
        {
            // Records all four flags before the guard acts on them, so a refused request can be
            // explained from the log.
            ShowMessageModAuto($"Start server requested. isServerShuttingDown: {isServerShuttingDown}, isServerStarting: {isServerStarting}, isUpdating: {isUpdating}, isUpdateInProgress: {isUpdateInProgress}", true);

            // A start is refused while another start, a shutdown or an update is running, unless
            // isUpdating is true. For example, isUpdateInProgress = true with isUpdating = false
            // returns here, while the same state with isUpdating = true carries on to launch.
            if (isServerShuttingDown || isServerStarting || isUpdateInProgress)
            {
                if (!isUpdating)
                {
                    ShowMessageModAuto("Server is already starting, shutting down, or updating. The start request has been cancelled...", true);
                    return;
                }
            }

            // Set before the try so that a second request arriving during the awaits below is
            // rejected by the guard; the finally block clears it on every exit path, including the
            // early returns.
            isServerStarting = true;

            try
            {
                isServerStarting = true;
                // Stores whether this start was automatic in a shared field, so other code in the
                // class can tell how the current run began.
                wasAutomaticShutdown = isAutomatic;

                ShowMessageModAuto("Start server initiated...", true);

                // Called before the checks below, which read rconEnabled, rconPortValue,
                // rconPassword and sessionName.
                InitializeRconSettings();
                // Raises the status notification once the starting flag is already set, so
                // listeners see the server as starting.
                OnServerStatusChanged();

                // Both config-file paths exist only so every failure exit can strip the read-only
                // attribute from Game.ini and GameUserSettings.ini before returning.
                string gameUserSettingsFilePathReadOnly = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");
                string gameFilePathReadOnly = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\GameUserSettings.ini");
                // The log path is assigned here, before InitializeLogWatcher and
                // InitializeLogViewer run later in this method.
                _logFilePath = Path.Combine(serverPath, @"ShooterGame\Saved\Logs\ShooterGame.log");

                // Only null or empty counts as missing here; a value made of spaces passes these
                // checks.
                bool isPortValid = !string.IsNullOrEmpty(rconPortValue);
                bool isPasswordValid = !string.IsNullOrEmpty(rconPassword);
                bool isSessionNamev = !string.IsNullOrEmpty(sessionName);

                // An incomplete RCON setup does not stop the launch by itself. A manual start asks
                // the user and stops only on a No answer, while an automatic start logs the same
                // text and continues.
                if (!rconEnabled || !isPortValid || !isPasswordValid)
                {
                    string messageText = "RCON is not fully configured. If you continue, RCON features (Stop Server, Save World) will not work.\n" +
                                         "See the necessary corrections below.\nDo you want to continue?";

                    if (!rconEnabled)
                        messageText += "\n- RCON is not enabled (RCONEnabled should be True).";
                    if (!isPortValid)
                        messageText += "\n- RCON port is not set.";
                    if (!isPasswordValid)
                        messageText += "\n- Server admin password is not set.";
                    // The missing SessionName line is added only when one of the three RCON checks
                    // above has already raised the warning; a missing name with complete RCON
                    // settings produces no message here.
                    if (!isSessionNamev)
                        messageText += "\n- Server SessioNname is not set.";

                    if (!isAutomatic)
                    {
                        // Only the Yes button continues; closing the dialog or choosing No leads
                        // to the cleanup and return below.
                        if (MessageBox.Show(messageText, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        {
                            // The failure exit used throughout this method removes the read-only
                            // attribute from both config files, then clears serverProcess and sets
                            // serverProcessId to -1 on the dispatcher thread, where ResetUIState
                            // updates the controls.
                            RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                            RemoveReadOnlyAttribute(gameFilePathReadOnly);
                            this.Dispatcher.Invoke(() =>
                            {
                                serverProcess = null;
                                serverProcessId = -1;
                                ResetUIState();
                            });
                            return;
                        }
                    }
                    else
                    {
                        ShowMessageModAuto(messageText, isAutomatic);
                    }
                }

                // A blank or missing map folder stops the launch before any process is created.
                if (string.IsNullOrWhiteSpace(MapFoldersComboBox.SelectedItem as string))
                {
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                    ShowMessageModAuto("Start server error Please select a map folder.", isAutomatic);
                    this.Dispatcher.Invoke(() =>
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        ResetUIState();
                    });
                    return;
                }

                // The selected map file supplies the map name placed first on the command line.
                string? selectedMap = ArkFilesComboBox.SelectedItem as string;
                if (string.IsNullOrWhiteSpace(selectedMap))
                {
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                    ShowMessageModAuto("Start server error Please select a map file.", isAutomatic);
                    this.Dispatcher.Invoke(() =>
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        ResetUIState();
                    });
                    return;
                }

                // When either MultiHome box is checked, the text box must hold an address that
                // IPAddress.Parse accepts, IPv4 or IPv6. Otherwise the address chosen in
                // ipAddressComboBox is checked the same way, and with neither the start is
                // refused.
                if (MultiHomeCheckBox.IsChecked == true || UseMultiHomeIpCheckBox.IsChecked == true)
                {
                    string multiHomeIp = MultiHomeTextBox.Text;

                    if (string.IsNullOrWhiteSpace(multiHomeIp))
                    {
                        RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                        RemoveReadOnlyAttribute(gameFilePathReadOnly);
                        ShowMessageModAuto("Start server error Please enter a MultiHome IP address.", isAutomatic);
                        this.Dispatcher.Invoke(() =>
                        {
                            serverProcess = null;
                            serverProcessId = -1;
                            ResetUIState();
                        });
                        return;
                    }

                    try
                    {
                        // Only the parse result matters; a FormatException is the signal for an
                        // invalid address, and the parsed value is discarded.
                        System.Net.IPAddress.Parse(multiHomeIp);
                    }
                    catch (FormatException)
                    {
                        RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                        RemoveReadOnlyAttribute(gameFilePathReadOnly);
                        ShowMessageModAuto("Start server error the MultiHome IP address is not valid.", isAutomatic);
                        this.Dispatcher.Invoke(() =>
                        {
                            serverProcess = null;
                            serverProcessId = -1;
                            ResetUIState();
                        });
                        return;
                    }
                }
                else if (ipAddressComboBox.SelectedItem is not null)
                {
                    // The selected item's ToString text is what gets parsed, so the combo box must
                    // hold plain address strings or items whose ToString gives one.
                    string selectedIp = ipAddressComboBox.SelectedItem.ToString();

                    try
                    {
                        System.Net.IPAddress.Parse(selectedIp);
                    }
                    catch (FormatException)
                    {
                        RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                        RemoveReadOnlyAttribute(gameFilePathReadOnly);
                        // This branch only checks the address; the combo box value is not added to
                        // the launch arguments anywhere in this method.
                        ShowMessageModAuto("Warning The selected RCON IP address is not valid.", isAutomatic);
                        this.Dispatcher.Invoke(() =>
                        {
                            serverProcess = null;
                            serverProcessId = -1;
                            ResetUIState();
                        });
                        return;
                    }
                }
                else
                {
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                    ShowMessageModAuto("Warning no RCON IP address is selected.", isAutomatic);
                    this.Dispatcher.Invoke(() =>
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        ResetUIState();
                    });
                    return;
                }

                // Removes only the extension, so a selection of "Map.ark" gives the launch map
                // name "Map".
                string mapAliasName = Path.GetFileNameWithoutExtension(selectedMap);

                // Ensure port is correctly retrieved
                if (string.IsNullOrEmpty(port) || string.IsNullOrEmpty(maxPlayers))
                {
                    // Port and maxPlayers feed the -port and -WinLiveMaxPlayers switches below, so
                    // an empty value would produce a switch with no number.
                    ShowMessageModAuto("Warning Port or maxPlayers is empty. Please check the GameUserSettings.ini", isAutomatic);
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                    this.Dispatcher.Invoke(() =>
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        ResetUIState();
                    });
                    return;
                }

                // Define the executable to use (vanilla or API)
                string serverExecutablePath;
                // The API checkbox chooses the loader executable, and the later branch that finds
                // the real server process depends on which of the two files was started.
                if (EnableAPICheckBox.IsChecked == true)
                {
                    serverExecutablePath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64\AsaApiLoader.exe");
                }
                else
                {
                    serverExecutablePath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64\ArkAscendedServer.exe"); // classic vanilla ArkAscendedServer
                }

                // Define other settings
                string platform = RadioAll.IsChecked == true ? "ALL" : "PC";
                // The multi-line custom arguments box is flattened by turning each newline into a
                // space, so every line ends up on a single command line. The platform switch later
                // gets ALL only when RadioAll is checked and PC in every other case.
                string customArgs = userlaunchcommandline.Text.Replace(Environment.NewLine, " ");

                // Read once into a local and used near the end of the switch list.
                bool backupTransferPlayerDatas = BackupTransferPlayerDatasCheckBox.IsChecked == true;

                // Always quote the map
                string arguments = $"\\\"{mapAliasName}\\\"?SessionName=\\\"{sessionName}\\\"";

                if (CustomMapActivatedCheckBox.IsChecked == true)
                {
                    // The save-directory option is appended without quotes, directly to the
                    // ?-separated option chain that follows the map name.
                    arguments += $"?AltSaveDirectoryName={AltSaveDirectoryNameTextBox.Text}"; // for a custom map don't quote bc of the ?
                }

                if (!string.IsNullOrWhiteSpace(customArgs))
                {
                    // Custom arguments are appended with no leading space, so text starting with ?
                    // continues the map option chain, while a switch starting with - needs its own
                    // leading space in the box.
                    arguments += $"{customArgs}";
                }

                // From here on, each switch carries its own leading space, which separates it from
                // the ?-option chain.
                arguments += $" -port={port}";

                // Safely determine if the server is an API-based server
                bool isUsingApi = serverExecutablePath.EndsWith("AsaApiLoader.exe", StringComparison.OrdinalIgnoreCase);

                // The RCON switches depend on the checkbox only; rconEnabled above only decides
                // whether the warning is shown.
                if (RCONEnabledCheckBox.IsChecked == true)
                {
                    arguments += $" -RCONEnabled -RCONPort={rconPortValue}";
                }

                // Add Active Mods
                string formattedModIds = GetFormattedModIds();
                // The mod ID text comes ready-formatted from GetFormattedModIds and is added only
                // if it is not blank; passive mods below follow the same rule.
                if (!string.IsNullOrWhiteSpace(formattedModIds))
                {
                    arguments += $" {formattedModIds}";
                }

                // Add Passive Mods
                string formattedPassiveModIds = GetFormattedPassiveModIds();
                if (!string.IsNullOrWhiteSpace(formattedPassiveModIds))
                {
                    arguments += $" {formattedPassiveModIds}";
                }

                // Finalize arguments
                arguments += $" -ServerPlatform={platform} -WinLiveMaxPlayers={maxPlayers}";

                // Each checked option adds one fixed switch, in this order. Checking the BattlEye
                // box adds -NoBattlEye, and most boxes map to exactly one switch.
                if (BattlEyeCheckBox.IsChecked == true)
                    arguments += " -NoBattlEye";
                if (RespawnDinosCheckBox.IsChecked == true)
                    arguments += " -ForceRespawnDinos";
                if (NoWildBabiesCheckBox.IsChecked == true)
                    arguments += " -NoWildBabies";
                if (ForceAllowCaveFlyersCheckBox.IsChecked == true)
                    arguments += " -ForceAllowCaveFlyers";
                // Only MultiHomeCheckBox adds -MULTIHOME; UseMultiHomeIpCheckBox took part in the
                // address check above but adds nothing here.
                if (MultiHomeCheckBox.IsChecked == true)
                    arguments += $" -MULTIHOME={MultiHomeTextBox.Text}";
                if (UseOldconsoleCheckBox.IsChecked == true)
                    arguments += " -OldConsole";
                // The cluster ID text is inserted as typed, with no validation or quoting.
                if (EnableClusterCheckBox.IsChecked == true)
                    arguments += $" -clusterid={ClutserIdTextBox.Text}";
                // The cluster path is quoted with the same backslash-quote form as the map and
                // session names, so a path with spaces stays one argument.
                if (EnableClusterCustomPathCheckBox.IsChecked == true)
                    arguments += $" -ClusterDirOverride=\\\"{ClutserPathTextBox.Text}\\\""; // Quote these bc it is a path with spaces, no quotes was causing issues
                if (EnableNoTransferFromFilteringCheckBox.IsChecked == true)
                    arguments += $" -NoTransferFromFiltering";
                if (CultureCheckBox.IsChecked == true)
                {
                    // The culture switch is written only when the box is checked and the combo box
                    // holds a ComboBoxItem; its displayed content becomes the value.
                    if (CultureComboBox.SelectedItem is ComboBoxItem selectedItem)
                    {
                        string? culturev = selectedItem.Content.ToString();
                        arguments += $" -culture={culturev}";
                    }
                }
                // The restart threshold is read from the item's content as an integer. Content
                // that does not parse, or a value of 0, adds no switch, so a selection of "0"
                // disables it and "8" gives -GBUsageToForceRestart=8.
                if (GBUsageToForceRestartComboBox.SelectedItem != null)
                {
                    var selectedItem = GBUsageToForceRestartComboBox.SelectedItem as ComboBoxItem;
                    if (selectedItem != null && int.TryParse(selectedItem.Content.ToString(), out int gbUsageValue))
                    {
                        if (gbUsageValue != 0)
                        {
                            arguments += $" -GBUsageToForceRestart={gbUsageValue}";
                        }
                    }
                }
                if (DisablenoundermeshcheckingCheckBox.IsChecked == true)
                    arguments += " -noundermeshchecking";
                if (DisablenoundermeshkillingCheckBox.IsChecked == true)
                    arguments += " -noundermeshkilling";
                if (servergamelogCheckBox.IsChecked == true)
                    arguments += " -servergamelog";
                if (servergamelogincludetribelogsCheckBox.IsChecked == true)
                    arguments += " -servergamelogincludetribelogs";
                if (ServerRCONOutputTribeLogsCheckBox.IsChecked == true)
                    arguments += " -ServerRCONOutputTribeLogs";
                if (NoAICheckBox.IsChecked == true)
                    arguments += " -NoAI";
                if (NoDinosCheckBox.IsChecked == true)
                    arguments += " -NoDinos";
                if (NoDinosExceptForcedSpawnCheckBox.IsChecked == true)
                    arguments += " -NoDinosExceptForcedSpawn";
                if (NoDinosExceptStreamingSpawnCheckBox.IsChecked == true)
                    arguments += " -NoDinosExceptStreamingSpawn";
                if (NoDinosExceptManualSpawnCheckBox.IsChecked == true)
                    arguments += " -NoDinosExceptManualSpawn";
                if (NoDinosExceptWaterSpawnCheckBox.IsChecked == true)
                    arguments += " -NoDinosExceptWaterSpawn";
                if (onethreadCheckBox.IsChecked == true)
                    arguments += " -onethread";
                if (forceuseperfthreadsCheckBox.IsChecked == true)
                    arguments += " -forceuseperfthreads";
                if (noperfthreadsCheckBox.IsChecked == true)
                    arguments += " -noperfthreads";
                if (nosoundCheckBox.IsChecked == true)
                    arguments += " -nosound";
                if (ServerIpCheckBox.IsChecked == true)
                    arguments += $" -ServerIP={ServerIpTextBox.Text}";
                if (disabledinonetrangescalingCheckBox.IsChecked == true)
                    arguments += " -disabledinonetrangescaling";
                if (UnstasisDinoObstructionCheckBox.IsChecked == true)
                    arguments += " -UnstasisDinoObstructionCheck";
                if (AlwaysTickDedicatedSkeletalMeshesCheckBox.IsChecked == true)
                    arguments += " -AlwaysTickDedicatedSkeletalMeshes";
                if (AutoDestroyStructuresCheckBox.IsChecked == true)
                    arguments += " -AutoDestroyStructures";
                if (StasisKeepControllersCheckBox.IsChecked == true)
                    arguments += " -StasisKeepControllers";
                if (disableCharacterTrackerCheckBox.IsChecked == true)
                    arguments += " -disableCharacterTracker";
                if (UseServerNetSpeedCheckCheckBox.IsChecked == true)
                    arguments += " -UseServerNetSpeedCheck";
                if (exclusivejoinCheckBox.IsChecked == true)
                    arguments += " -exclusivejoin";
                if (ignoredupeditemsCheckBox.IsChecked == true)
                    arguments += " -ignoredupeditems";
                if (NoAntiSpeedHackCheckBox.IsChecked == true)
                    arguments += " -noantispeedhack";
                if (PrideColorsCheckBox.IsChecked == true)
                    arguments += " -PrideColors";
                if (OlympicColorsCheckBox.IsChecked == true)
                    arguments += " -OlympicColors";
                if (HalloweenColorsCheckBox.IsChecked == true)
                    arguments += " -HalloweenColors";
                if (DoCustomCosmeticValidationCheckBox.IsChecked == true)
                    arguments += " -DoCustomCosmeticValidation";
                // This one option adds two switches, -log and -PrintCosmeticCRC.
                if (logPrintCosmeticCRCCheckBox.IsChecked == true)
                    arguments += " -log -PrintCosmeticCRC";
                if (DynamicConfigCheckBox.IsChecked == true)
                    arguments += " -UseDynamicConfig";
                if (converttostoreCheckBox.IsChecked == true)
                    arguments += " -converttostore";
                if (usestoreCheckBox.IsChecked == true)
                    arguments += " -usestore";
                // Uses the value captured earlier from BackupTransferPlayerDatasCheckBox.
                if (backupTransferPlayerDatas)
                    arguments += " -BackupTransferPlayerDatas";
                if (NoHangDetectionCheckBox.IsChecked == true)
                    arguments += " -NoHangDetection";
                if (ForceWipeTinkerExploitNoDinosCheckBox.IsChecked == true)
                    arguments += " -ForceWipeTinkerExploitNoDinos";
                if (ForceClampItemQualityCheckBox.IsChecked == true)
                    arguments += " -ForceClampItemQuality";
                if (ForceWipeTinkerExploitCheckBox.IsChecked == true)
                    arguments += " -ForceWipeTinkerExploit";
                if (ForceClearItemTraitsCheckBox.IsChecked == true)
                    arguments += " -ForceClearItemTraits";
                // -ForceRespawnDinos is added here only when both the destroy-wild-dinos and
                // shutdown boxes are checked and none of the listed start triggers is set: launch
                // button, restart, start-all, update-all, bot start or update, auto-start or
                // crash-detection restart. If RespawnDinosCheckBox is also checked, the switch
                // appears twice.
                if (DestroyWildDinoAfterShutdownCheckBox.IsChecked == true && ShutdownServerCheckBox.IsChecked == true && !isLaunchButtonClicked && !isRestartButtonClicked && !IsStartAllServersButtonClicked && !IsUpdateAllServersButtonClicked && !IsDiscordBotStartCommand && !IsDiscordBotUpdateCommand && !IsAutoStartEnabled && !isCrashDetectionRestart)
                    arguments += " -ForceRespawnDinos";

                // Create a ProcessStartInfo instance
                try
                {
                    // UseShellExecute = false with CreateNoWindow = false starts the executable
                    // directly with its own console window, which is later hidden or centred by
                    // PID.
                    ProcessStartInfo processStartInfo = new ProcessStartInfo
                    {
                        FileName = serverExecutablePath,
                        Arguments = arguments,
                        WindowStyle = ProcessWindowStyle.Normal,
                        UseShellExecute = false,
                        CreateNoWindow = false
                    };

                    // Logs the exact argument string, so a failed start can be compared with what
                    // the server actually received.
                    ShowMessageModAuto($"Launching server with arguments: " + processStartInfo.Arguments, true);

                    // Build a normalized "full command line" that we’ll use either from WMI or as fallback:
                    string savedFullCommandLine = $"\"{serverExecutablePath}\" {arguments}";
                    ShowMessageModAuto("fallback arguments from code => " + savedFullCommandLine, true);

                    // Capture processes (ArkAscendedServer.exe) BEFORE launching
                    List<Process> beforeLaunchArkProcesses = Process.GetProcessesByName("ArkAscendedServer").ToList();

                    // Capture processes (AsaApiLoader.exe) BEFORE launching
                    List<Process> beforeLaunchApiProcesses = Process.GetProcessesByName("AsaApiLoader").ToList();

                    // Start the process
                    var initialProcess = Process.Start(processStartInfo);

                    // The null branch near the end of this try block handles a start that returned
                    // no process object.
                    if (initialProcess != null)
                    {
                        ShowMessageModAuto($"Process started with ID: {initialProcess.Id}", true);

                        // Wait for background processes to initialize
                        await Task.Delay(20000);

                        // Initialize log watcher for ShooterGame.log
                        InitializeLogWatcher();

                        // --- API vs. Non-API ---

                        ShowMessageModAuto($"isUsingApi: {isUsingApi}", true);

                        // With the API, the process started above is the loader, so the server PID
                        // has to be found among processes created after launch. Without it, the
                        // started process is itself the server and is checked directly.
                        if (isUsingApi)
                        {
                            // API: Retrieve any new "ArkAscendedServer" processes
                            List<Process> afterLaunchArkProcesses = Process.GetProcessesByName("ArkAscendedServer").ToList();
                            // Taken once here and reused in step 5, so a loader process appearing
                            // after this point is not considered.
                            List<Process> afterLaunchApiProcesses = Process.GetProcessesByName("AsaApiLoader").ToList();

                            // 1) Try to find brand-new Ark processes
                            var newArkProcesses = afterLaunchArkProcesses
                                .Except(beforeLaunchArkProcesses, new ProcessComparer())
                                .ToList();

                            // 2) Fallback: Check child processes of the initial process
                            if (newArkProcesses.Count == 0)
                            {
                                // If the snapshot difference finds nothing, server processes whose
                                // parent is the loader's PID are tried instead.
                                newArkProcesses = GetChildProcesses(initialProcess.Id)
                                    .Where(p => p.ProcessName.Equals("ArkAscendedServer", StringComparison.OrdinalIgnoreCase))
                                    .ToList();
                            }

                            ShowMessageModAuto($"New ArkAscendedServer Processes Count: {newArkProcesses.Count}", true);

                            // Collect processes matching our sessionName
                            List<Process> matchingArkProcesses = new List<Process>();

                            // 3) For each new Ark process, fetch the command line (with retry) and check SessionName
                            foreach (var process in newArkProcesses)
                            {
                                string cmdLine = string.Empty;
                                // Up to four WMI reads per process, with a 5-second wait after
                                // each empty result, including the last. A process whose command
                                // line never appears therefore costs 20 seconds before the
                                // fallback is used.
                                for (int attempt = 1; attempt <= 4; attempt++)
                                {
                                    cmdLine = GetCommandLineOfProcess(process.Id);
                                    if (!string.IsNullOrEmpty(cmdLine))
                                        break;

                                    ShowMessageModAuto(
                                        $"Attempt #{attempt}: WMI returned empty cmdLine for process {process.Id}. Retrying in 5s...",
                                        true
                                    );
                                    await Task.Delay(5000);
                                }

                                // If WMI STILL fails, fallback
                                if (string.IsNullOrEmpty(cmdLine))
                                {
                                    ShowMessageModAuto(
                                        $"WMI ultimately returned empty command line for process {process.Id}, Using fallback arguments from code => {savedFullCommandLine}",
                                        true
                                    );
                                    // The fallback is the command line built by this method, so a
                                    // process whose WMI read failed is matched against this
                                    // launch's own SessionName.
                                    cmdLine = savedFullCommandLine;
                                }

                                // Normalize quotes so "SessionName="<sessionName>"" is consistent
                                cmdLine = cmdLine.Replace("\\\"", "\"");

                                ShowMessageModAuto(
                                    $"Checking ArkAscendedServer process {process.Id} with Command Line: {cmdLine}",
                                    true
                                );

                                // A plain substring test: a session name that also appears inside
                                // another server's longer quoted name would not match, because the
                                // closing quote is part of the pattern.
                                if (cmdLine.Contains($"SessionName=\"{sessionName}\""))
                                {
                                    matchingArkProcesses.Add(process);
                                }
                            }

                            // 4) If we found a matching Ark process, we use its ID
                            if (matchingArkProcesses.Count > 0)
                            {
                                // If several new server processes carry the same SessionName, the
                                // first in the list is taken as this tab's server.
                                var matchedArkProcess = matchingArkProcesses.First();
                                serverProcessId = matchedArkProcess.Id;

                                // Save server info
                                SaveServerInfo(serverProcessId, matchedArkProcess.StartTime, sessionName);
                                ShowMessageModAuto(
                                    $"ArkAscendedServer using API process {serverProcessId} matching \"{sessionName}\" was found.",
                                    true
                                );

                                // Just wait 5 seconds, then handle window
                                await Task.Delay(5000);

                                if (HideConsoleCheckBox.IsChecked == true)
                                {
                                    // Immediately hide
                                    HideWindow(serverProcessId);
                                }
                                else
                                {
                                    // Resize
                                    await CenterMainWindowAsync(serverProcessId);
                                }
                            }
                            else
                            {
                                ShowMessageModAuto(
                                    "Error: using API No ArkAscendedServer process matching '" + sessionName + "' was found.",
                                    true
                                );
                                ShowMessageModAuto("Error: Your server has probably crashed during startup! Disable mods 1 by 1 to identify a mod causing the crash. Look at the crash logs in the Crash logs tab to identify the origin of the problem",
                                    true
                                );
                                // Handle process termination if necessary
                                HandleProcessTermination();
                                // Returning here skips the log viewer, priority, affinity and
                                // timer setup; the finally block still clears isServerStarting.
                                return;
                            }

                            // 5) Now handle the newly launched AsaApiLoader.exe
                            var afterLaunchApiProcessesDiff = afterLaunchApiProcesses
                                .Except(beforeLaunchApiProcesses, new ProcessComparer())
                                .ToList();

                            if (afterLaunchApiProcessesDiff.Count > 0)
                            {
                                var apiProcess = afterLaunchApiProcessesDiff.First();

                                // The loader's console window is shown or hidden by its own
                                // checkbox, separately from the server console.
                                if (ShowAPIConsoleCheckBox.IsChecked == true)
                                {
                                    // If "Show API Console" is checked, resize the API window to ensure it's visible
                                    await CenterMainWindowAsync(apiProcess.Id);
                                    ShowMessageModAuto($"Resizing the API window for the process: {apiProcess.Id}.", true);
                                }
                                else
                                {
                                    // Otherwise hide the API window
                                    HideWindow(apiProcess.Id);
                                    ShowMessageModAuto($"Attempting to hide window for API process: {apiProcess.Id}.", true);
                                }
                            }
                        }
                        else
                        {
                            // NON-API: The original WMI-based approach
                            string cmdLine = string.Empty;
                            // Same retry rule as the API branch: four reads, 5 seconds after each
                            // empty one, then the built command line is used instead.
                            for (int attempt = 1; attempt <= 4; attempt++)
                            {
                                cmdLine = GetCommandLineOfProcess(initialProcess.Id);
                                if (!string.IsNullOrEmpty(cmdLine))
                                    break;

                                ShowMessageModAuto(
                                    $"Attempt #{attempt}: Command line is empty, waiting a bit more...",
                                    true
                                );
                                await Task.Delay(5000);
                            }

                            // If WMI STILL fails, fallback
                            if (string.IsNullOrEmpty(cmdLine))
                            {
                                ShowMessageModAuto("WMI failed to retrieve command line. Using fallback arguments from code.", true);
                                cmdLine = savedFullCommandLine;
                            }

                            // Normalize quotes for comparison
                            cmdLine = cmdLine.Replace("\\\"", "\"");

                            ShowMessageModAuto("Initial Process Command Line (normalized): " + cmdLine, true);

                            // Only this branch stores the Process object in serverProcess; the API
                            // branch sets serverProcessId alone.
                            if (!string.IsNullOrEmpty(cmdLine) && cmdLine.Contains($"SessionName=\"{sessionName}\""))
                            {
                                serverProcess = initialProcess;
                                serverProcessId = serverProcess.Id;

                                SaveServerInfo(serverProcessId, serverProcess.StartTime, sessionName);
                                ShowMessageModAuto(
                                    $"ArkAscendedServer process {serverProcessId} matching \"{sessionName}\" was found.",
                                    true
                                );

                                if (HideConsoleCheckBox.IsChecked == true)
                                {
                                    // Hide the server window
                                    HideWindow(serverProcessId);
                                }
                                else
                                {
                                    // Resize the server window to visible (for example)
                                    await CenterMainWindowAsync(serverProcessId);
                                }
                            }
                            else
                            {
                                ShowMessageModAuto(
                                    "Error: No ArkAscendedServer process matching '" + sessionName + "' was found.",
                                    true
                                );
                                ShowMessageModAuto("Error: Your server has probably crashed during startup! Disable mods 1 by 1 to identify a mod causing the crash. Look at the crash logs in the Crash logs tab to identify the origin of the problem",
                                    true
                                );
                                // Terminate the process as it's not the expected server process
                                HandleProcessTermination();
                                // A started process that does not carry the expected SessionName
                                // is handed to HandleProcessTermination, and none of the later
                                // setup runs.
                                return;
                            }
                        }

                        // Initialize the log viewer
                        InitializeLogViewer();

                        // Set the CPU priority using GetPriorityClass method
                        try
                        {
                            // The priority name comes from the Tag of the selected ComboBoxItem
                            // and is turned into a ProcessPriorityClass by GetPriorityClass. With
                            // no ComboBoxItem selected, the launch is treated as failed and the
                            // server is terminated.
                            if (CpuPriorityComboBox.SelectedItem is ComboBoxItem selectedCpuPriorityItem)
                            {
                                // GetProcessById throws ArgumentException if the server has
                                // already exited; that case, like a Win32Exception from setting
                                // the priority, is only logged and the launch continues.
                                Process processcpu = Process.GetProcessById(serverProcessId);
                                string strpriority = selectedCpuPriorityItem.Tag.ToString();
                                processcpu.PriorityClass = GetPriorityClass(strpriority);
                                ShowMessageModAuto($"Set CPU Priority to: {strpriority} ", true);
                            }
                            else
                            {
                                ShowMessageModAuto("Set CPU Priority Error: No valid CPU priority selected.", true);
                                HandleProcessTermination();
                                return;
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            ShowMessageModAuto($"Set CPU Priority Error setting CPU priority: {ex.Message}", true);
                            HandleProcessTermination();
                            return;
                        }
                        catch (ArgumentException ex)
                        {
                            ShowMessageModAuto($"Set CPU Priority Invalid priority or process not found: {ex.Message}", true);
                        }
                        catch (System.ComponentModel.Win32Exception ex)
                        {
                            ShowMessageModAuto($"Set CPU Priority Failed to set CPU priority (access denied): {ex.Message}", true);
                        }
                        catch (NullReferenceException ex)
                        {
                            ShowMessageModAuto($"Set CPU Priority Object reference not set to an instance of an object: {ex.Message}", true);
                            HandleProcessTermination();
                            return;
                        }
                        catch (Exception ex)
                        {
                            ShowMessageModAuto($"Set CPU Priority An unexpected error occurred while setting CPU priority: {ex.Message}", true);
                            HandleProcessTermination();
                            return;
                        }

                        // Set process affinity
                        SetProcessAffinityAsync(serverProcessId).ContinueWith(t =>
                        {
                            if (t.Exception != null)
                                ShowMessageModAuto($"Failed to set process affinity.", isAutomatic);
                        });

                        // Refresh launch buttons in MainWindow
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ((MainWindow)Application.Current.MainWindow)?.RefreshLaunchButtons();
                        });
                    }
                    else
                    {
                        // The same cleanup as the validation failures, for when the start call
                        // returned no process.
                        RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                        RemoveReadOnlyAttribute(gameFilePathReadOnly);
                        ShowMessageModAuto("Failed to start the server process.", isAutomatic);
                        this.Dispatcher.Invoke(() =>
                        {
                            serverProcess = null;
                            serverProcessId = -1;
                            ResetUIState();
                        });
                        return;
                    }
                }
                catch (Exception ex)
                {
                    RemoveReadOnlyAttribute(gameUserSettingsFilePathReadOnly);
                    RemoveReadOnlyAttribute(gameFilePathReadOnly);
                    ShowMessageModAuto($"Error starting the server: {ex.Message}", isAutomatic);
                    this.Dispatcher.Invoke(() =>
                    {
                        serverProcess = null;
                        serverProcessId = -1;
                        ResetUIState();
                    });
                    return;
                }

                // process timers and ui controls
                StartdestroyDinosTimersave();
                StartBackupTimerButton_Click(null, null);
                ConfigurerTimerMemory();
                // Controls that rewrite files, ports or mods are disabled while the server runs,
                // and only the kill button is enabled.
                Launch.IsEnabled = false;
                Update.IsEnabled = false;
                OpenRollbackWindow.IsEnabled = false;
                Validate.IsEnabled = false;
                Reset.IsEnabled = false;
                Wipe.IsEnabled = false;
                ServerPortTextBox.IsEnabled = false;
                RCONPortTextBox.IsEnabled = false;
                OverrideIniPortsCheckBox.IsEnabled = false;
                RestoreBackupButton.IsEnabled = false;
                AddModManuallyButton.IsEnabled = false;
                MoveUpModButton.IsEnabled = false;
                MoveDownModButton.IsEnabled = false;
                DeleteModButton.IsEnabled = false;
                SyncModListButton.IsEnabled = false;
                CleanModsFolderButton.IsEnabled = false;
                KillServer.IsEnabled = true;
                // Recorded just before the start timer is initialised, so the measured launch time
                // begins here.
                serverStartTime = DateTime.Now;
                InitializeServerStartTimer(); // Initialize server start timer to measure server launch time
                InitializeRconManager();
                // Shows the identified PID through a resource format string.
                LabelServerPID.Text = string.Format(ResourceWrapper.GetResourceString("ServerPIDText"), serverProcessId);
            }
            finally
            {
                // Runs on every return and on exceptions, so a failed or refused start never
                // leaves the tab blocked from starting again.
                isServerStarting = false;
            }
        }
        #endregion Start Server
    }
}
