/*
 * Holds one part of the server tab: saved settings profiles, small row models, the manual world
 * and player-profile backup buttons, and helpers for the launched server process. UserProfile is a
 * flat settings bag that ProfileManager writes to and reads from {game path}\Profile\{name}.json
 * with Json.NET. Both backup handlers need an authenticated RCON connection. They send saveworld,
 * wait a fixed time for the save to finish, zip the map folder or each player's profile file into
 * the folder from BackupFolderTextBox, then prune old archives by the count chosen in a combo box.
 * The process helpers look up a server process by PID to apply CPU affinity or to move and resize
 * its main window.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using CoreRCON;
using CoreRCON.Parsers.Standard;
using System.IO;
using IniParser;
using IniParser.Model;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.IO.Compression;
using System.Management;
using WinForms = System.Windows.Forms;
using System.Windows.Shapes;
using Microsoft.Win32.TaskScheduler;
using System.Security.Cryptography;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ColorConverter = System.Windows.Media.ColorConverter;
using Application = System.Windows.Application;
using System.Windows.Media.Animation;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MessageBox = System.Windows.MessageBox;
using MinimizeBehavior = ASADedicatedManager.Properties.Settings;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Markdig.Wpf;
using Application_Settings = ASADedicatedManager.Properties.Settings;
using System.Security.Policy;
using System.Security.RightsManagement;
using Window = System.Windows.Window;
using Control = System.Windows.Controls.Control;
using File = System.IO.File;
using Discord.WebSocket;
using Discord;
using SearchOption = System.IO.SearchOption;
using Microsoft.Extensions.Logging.Abstractions;
using System.Windows.Automation;


namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab, INotifyPropertyChanged
    {

        #region CreateUserProfile

        public partial class UserProfile
        {
            /// <summary>
            /// Every public get/set property is a JSON key in the saved profile. If a key is
            /// missing from an older file, Json.NET leaves that property at its default (null,
            /// false or 0) when loading.
            /// </summary>
            public string ScheduleRconMessageText { get; set; }
            public string PersonaleScheduleRconMessageText { get; set; }
            public string AdvancedShutdownTime { get; set; }
            public int TimerInterval { get; set; }
            
            public bool EnableCluster { get; set; }
            public bool EnableClusterCustomPath { get; set; }
            /// <summary>
            /// The property names are the JSON keys, so renaming ClutserId or ClutserPath would
            /// stop existing profile files from filling them.
            /// </summary>
            public string ClutserId { get; set; }
            public string ClutserPath { get; set; }
            public string SelectedIPAddress { get; set; }
            public string SelectedCpuPriority { get; set; } 
            public bool EnableAPI { get; set; }
            public bool UseDllInsteadApiloader { get; set; }
            public bool ShowAPIConsole { get; set; }
            public bool UseOldconsole { get; set; }
            public bool HideConsole { get; set; }
            public bool PerformFullBackup { get; set; }
            public bool UsePelayoriAdvancedMessagesAscended { get; set; }
            public string Culturelang { get; set; }
            public bool Culture { get; set; }
            public bool EnableNoTransferFromFiltering { get; set; }

            public string GBUsage { get; set; }
            public bool DisableCustomCosmetics { get; set; }

            public bool Disablenoundermeshchecking { get; set; }
            public bool Disablenoundermeshkilling { get; set; }
            public bool servergamelog { get; set; }
            public bool servergamelogincludetribelogs { get; set; }
            public bool ServerRCONOutputTribeLogs { get; set; }

            public bool NoAI { get; set; }
            public bool NoDinos { get; set; }
            public bool NoDinosExceptForcedSpawn { get; set; }
            public bool NoDinosExceptStreamingSpawn { get; set; }
            public bool NoDinosExceptManualSpawn { get; set; }
            public bool NoDinosExceptWaterSpawn { get; set; }
            public bool onethread { get; set; }

            public bool forceuseperfthreads { get; set; }
            public bool noperfthreads { get; set; }
            public bool nosound { get; set; }
            public string ServerIpstring { get; set; }
            public bool ServerIp { get; set; }
            public bool AutoServerIp { get; set; }
            public bool disabledinonetrangescaling { get; set; }
            public bool UnstasisDinoObstruction { get; set; }
            public bool AlwaysTickDedicatedSkeletalMeshes { get; set; }
            public bool ForceWipeTinkerExploitNoDinos { get; set; }
            public bool ForceClampItemQuality { get; set; }
            public bool ForceWipeTinkerExploit { get; set; }
            public bool ForceClearItemTraits { get; set; }
            public bool AutoDestroyStructures { get; set; }
            public bool StasisKeepControllers { get; set; }
            public bool disableCharacterTracker { get; set; }
            public bool UseServerNetSpeedCheck { get; set; }
            public bool exclusivejoin { get; set; }
            public bool ignoredupeditems { get; set; }
            public string ServerVersion { get; set; }
            public bool PersonalMessageRcon { get; set; }
            public bool AutoStartServer { get; set; }
            public bool EnableDestroyWildDinos { get; set; }
            public bool PreventHibernation { get; set; }
            public int DestroyDinosInterval { get; set; }
            public bool showSaveMessage { get; set; }
            public bool EnableBackupPlayerProfile { get; set; }

            public bool EnableBackup { get; set; }
            public bool NoAntiSpeedHack { get; set; }
            public bool PrideColors { get; set; }
            public bool OlympicColors { get; set; }
            public bool HalloweenColors { get; set; }
            public bool DoCustomCosmeticValidation { get; set; }
            public bool logPrintCosmeticCRC { get; set; }

            public bool DestroyWildDinoAfterShutdown { get; set; }
            public string DiscordUserId { get; set; }
            public string DiscordBotToken { get; set; }
            public string discordChannelId { get; set; }
            public string BackupPath { get; set; }
            public bool EnableAffinity { get; set; }

            public string ManualWarnPlayerTime { get; set; }
            public bool StopWarnPlayer { get; set; }
            public string Personalwarnmessage { get; set; }
            public string SelectedUpdateInterval { get; set; }

            public string MaxPlayers { get; set; }
            public string RCONPort { get; set; }
            public string ServerPort { get; set; }
            public bool AutoUpdate { get; set; }
            public string WarnDelayMinutes { get; set; }
            public bool AutoCloseSearchMods { get; set; }
            public bool AutoCloseServerManagement { get; set; }
            public bool DynamicConfig { get; set; }
            public bool OverrideIniPorts { get; set; }
            public bool converttostore { get; set; }

            public bool usestore { get; set; }
            public bool BackupTransferPlayerDatas { get; set; }
            public bool converttostoresucces { get; set; }

            public bool NoHangDetection { get; set; }

            /// <summary>
            /// Builds one entry per logical processor reported by Environment.ProcessorCount and
            /// marks every entry as enabled. This gives a profile with no saved core choices a
            /// default where all cores are selected.
            /// </summary>
            private void InitializeDefaultCpuCoreStatesProfile()
            {
                // Déterminer le nombre de cœurs de l'utilisateur
                int coreCount = Environment.ProcessorCount;

                // Générer les cœurs et les ajouter à CpuCoreStates
                for (int i = 0; i < coreCount; i++)
                {
                    // Core names are 1-based for display. With 8 logical processors the keys run
                    // from "Core 1" to "Core 8", each set to true.
                    string coreName = $"Core {i + 1}";
                    CpuCoreStates[coreName] = true; 
                }

            }
        }

        #region JsonUserManager

        /// <summary>
        /// Maps a profile name to a JSON file in the server's Profile folder and converts between
        /// that file and a UserProfile. The folder is fixed by the constructor and can be changed
        /// later with SetProfileFolderPath.
        /// </summary>
        public class ProfileManager
        {
            /// <summary>
            /// Always set through SetProfileFolderPath, starting in the constructor, so every save
            /// and load after a path change uses the new folder.
            /// </summary>
            private string profileFolderPath;
            // Constructor to set the profile folder path based on the selected server ID
            public ProfileManager(string serverPathGame)
            {
                SetProfileFolderPath(serverPathGame);
            }

            // Method to set the profile folder path based on the server ID
            public void SetProfileFolderPath(string serverPathGame)
            {
                // Only builds the path and does not create the folder, so saving depends on the
                // Profile folder already existing.
                profileFolderPath = System.IO.Path.Combine(serverPathGame, "Profile");
            }

            /// <summary>
            /// Serializes the whole profile and writes it under the given name, replacing any file
            /// already there. Failures are shown to the user, not thrown, so the caller cannot tell
            /// whether the save worked.
            /// </summary>
            public void SaveProfile(UserProfile profile, string profileName)
            {
                try
                {
                    string filePath = System.IO.Path.Combine(profileFolderPath, profileName + ".json");
                    // File.WriteAllText overwrites the file, so saving under an existing name
                    // replaces that profile completely.
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(profile));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error saving profile : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            /// <summary>
            /// Returns the stored profile, or null in three cases: the file does not exist, it is
            /// empty or whitespace, or reading or parsing threw. Callers must treat null as "no
            /// profile" whatever the cause.
            /// </summary>
            public UserProfile LoadProfile(string profileName)
            {
                try
                {
                    string filePath = System.IO.Path.Combine(profileFolderPath, profileName + ".json");
                    if (File.Exists(filePath))
                    {
                        string json = File.ReadAllText(filePath);
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            // An empty file is treated like a missing one instead of being passed
                            // to the deserializer.
                            return null;
                        }

                        // Properties not present in the JSON keep their defaults, so partial or
                        // older files still load.
                        return JsonConvert.DeserializeObject<UserProfile>(json);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error loading profile: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Reached when the file does not exist, or after an error has been shown in a
                // message box.
                return null; 
            }

        }
        #endregion
        #endregion

        #region PlayerList
        /// <summary>
        /// Equality for Process objects by PID alone. Two Process instances fetched separately for
        /// the same running process count as the same item.
        /// </summary>
        private class ProcessComparer : IEqualityComparer<Process>
        {
            public bool Equals(Process x, Process y)
            {
                // Compare processes by their PID
                return x.Id == y.Id;
            }

            public int GetHashCode(Process obj)
            {
                // The hash is taken from the same Id that Equals compares, so equal processes
                // always land in the same bucket.
                return obj.Id.GetHashCode();
            }
        }
        #endregion

        #region PlayerList
        /// <summary>
        /// One player entry with every field kept as text, including the index and ID.
        /// </summary>
        public class Player
        {
            public string Index { get; set; }
            public string Name { get; set; }
            public string ID { get; set; }
        }
        #endregion

        #region savedelete Profiling

        /// <summary>
        /// One row describing a player-profile backup: its time, player name and ID, archive path
        /// and a status text, all as strings.
        /// </summary>
        public class PlayerBackup
        {
            public string Time { get; set; }
            public string Name { get; set; }
            public string ID { get; set; }
            public string FilePath { get; set; }
            public string Status { get; set; }
        }
        #endregion

        #region Backup player profile

        /// <summary>
        /// Runs a full map backup. It checks RCON, sends saveworld, waits 30 seconds, zips the
        /// selected map's folder into the backup folder, then removes old archives if a valid keep
        /// count is selected. Any exception is logged instead of thrown, and the finally block
        /// re-enables the button and reloads the backup list.
        /// </summary>
        private async void ManualBackup_Click(object sender, RoutedEventArgs e)
        {
            string mapName;

            // Disabling the button blocks a second backup from starting during the long wait. It
            // is re-enabled only in the finally block.
            Dispatcher.Invoke(() => ManualBackupButton.IsEnabled = false);

            try
            {
                // Step 1: Check if there is an RCON connection
                if (!checkRCONauthenticated())
                {
                    AddLog("No RCON connection established.");
                    // This early return still runs the finally block, so the button is re-enabled
                    // and the list refreshed.
                    return;
                }
                else
                {
                    Dispatcher.Invoke(() => AddLog("Attempting to Save the World with RCON"));
                    // Step 2: Send the saveworld command
                    await _rconManager.SendCommandAsync("saveworld");

                    Dispatcher.Invoke(() => AddLog("Wait 30 seconds before zip compression"));
                    // Step 3: Wait for 30 seconds
                    await Task.Delay(30000); // Delay for 30 seconds

                    Dispatcher.Invoke(() => AddLog("Compressing the world into a zip file"));

                    // Step 4: Get Map Name
                    mapName = MapFoldersComboBox.SelectedItem.ToString();

                    Dispatcher.Invoke(() => AddLog("Map Name: " + mapName));

                    // Step 5: Find the Saved Folder of the selected server
                    string savedArksDir = System.IO.Path.Combine(GetMapDirectoryPath(), mapName, "Saved", "SaveGames");

                    // savedArksDir is only logged. The archive is built from mapDirPath, one level
                    // up, so it covers the whole map folder.
                    Dispatcher.Invoke(() => AddLog("Map Directory: " + savedArksDir));

                    string mapDirPath = System.IO.Path.Combine(GetMapDirectoryPath(), mapName);
                    Dispatcher.Invoke(() => AddLog("Full Map Directory: " + mapDirPath));

                    // Step 6: Find the backup folder
                    string backupDir = null;
                    // The text box value is copied into a local through the Dispatcher so it can
                    // be used after the following awaits.
                    Dispatcher.Invoke(() => backupDir = BackupFolderTextBox.Text);
                    Dispatcher.Invoke(() => AddLog("Backup Directory: " + backupDir));

                    bool isFilesToKeepValid = false;
                    int filesToKeep = 0;

                    Dispatcher.Invoke(() =>
                    {
                        if (BackupfilesToKeepComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedItem)
                        {
                            // The keep count is the item's text parsed as an integer. For example,
                            // "5" gives filesToKeep = 5. Text that is not a number leaves
                            // isFilesToKeepValid false, so pruning is skipped.
                            isFilesToKeepValid = int.TryParse(selectedItem.Content.ToString(), out filesToKeep);
                        }
                    });

                    // Step 7: Create zip backup
                    await CreateBackupZipEntire(mapDirPath, mapName, backupDir);
                    // Logged only if CreateBackupZipEntire completed without throwing. A throw
                    // goes straight to the catch block.
                    Dispatcher.Invoke(() => AddLog("zip file created successfully"));

                    // Step 8: Delete old backups based on the number to keep
                    if (isFilesToKeepValid)
                    {
                        // Pruning runs only after the new archive exists, so the newest backup
                        // counts toward the number kept.
                        await DeleteOldBackups(backupDir, filesToKeep);
                    }
                    else
                    {
                        // The backup is kept even when the count is unusable. Only the deletion of
                        // old archives is skipped.
                        Dispatcher.Invoke(() => AddLog("Error Backup files To Keep: no item is selected or the content is not a number old backups cannot be deleted"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from saving, zipping or pruning are all reported here, and the steps
                // after the failing one do not run.
                Dispatcher.Invoke(() => AddLog("Error during backup process: " + ex.Message));
            }
            finally
            {
                Dispatcher.Invoke(() =>
                {
                    ManualBackupButton.IsEnabled = true;
                    // The list reloads on success and on failure, so it reflects whatever is now
                    // in the backup folder.
                    LoadFullBackups();
                });
            }
        }
        #endregion
        #region manual backup player profile

        /// <summary>
        /// Manual player-profile backup. It requires a selected map and an authenticated RCON
        /// connection, saves the world, then zips each player's profile file of the map.
        /// </summary>
        private async void BackupPlayerProfileManualButton_Click(object sender, RoutedEventArgs e)
        {
            // Checked before RCON so the user gets a dialog instead of a log line when no map is
            // chosen.
            if (MapFoldersComboBox.SelectedItem == null)
            {
                MessageBox.Show("Please select a map folder before proceeding with the backup.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (!checkRCONauthenticated())
            {
                AddLog("No RCON connection established.");
                // Both checks return before the try block, so nothing is saved or zipped in either
                // case.
                return;
            }
            try
            {
                // Save the world
                await _rconManager.SendCommandAsync("saveworld");
                // Waits 10 seconds so the save can finish before the profile files are read.
                await Task.Delay(10000); // Wait for 10 seconds

                // Get Map Name
                string selectedMapName = MapFoldersComboBox.SelectedItem.ToString();

                // Find the backup folder
                string backupDir = BackupFolderTextBox.Text;

                bool isPlayerProfileFilesToKeepValid = false;
                int playerProfileFilesToKeep = 0;
                if (BackupPlayerProfileFilesToKeepComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedItem)
                {
                    // Parsed the same way as the full-backup count. For example, an item reading
                    // "3" keeps the three newest archives per player.
                    isPlayerProfileFilesToKeepValid = int.TryParse(selectedItem.Content.ToString(), out playerProfileFilesToKeep);
                }

                // Players' profiles are {map dir}\{map}\{id}.arkprofile, as SavePlayerProfile reads them.
                string mapDirPath = Path.Combine(GetMapDirectoryPath(), selectedMapName);
                // Only files directly in the map folder match, because Directory.GetFiles searches
                // the top directory only by default.
                string[] profileFilePaths = Directory.GetFiles(mapDirPath, "*.arkprofile");
                if (profileFilePaths.Length == 0)
                {
                    // The handler continues after logging. The loop then does nothing, and the
                    // backup list is still reloaded.
                    AddLog("Profile file not found in: " + mapDirPath);
                }
                foreach (string profileFilePath in profileFilePaths)
                {
                    // Each profile gets its own archive. The returned path shows which folder the
                    // pruning step must look in.
                    string zipFilePath = await CreatePlayerProfileBackupZip(profileFilePath, selectedMapName, backupDir);

                    // Delete old backups based on the number to keep
                    if (isPlayerProfileFilesToKeepValid)
                    {
                        // Pruning is keyed by the profile file name without its extension, e.g.
                        // "12345.arkprofile" gives "12345". This lets one player's archives be
                        // trimmed without touching another's.
                        DeleteOldPlayerProfileBackups(Path.GetDirectoryName(zipFilePath), playerProfileFilesToKeep, Path.GetFileNameWithoutExtension(profileFilePath));
                    }
                    else
                    {
                        // With an invalid count this message is logged once for every profile file
                        // found.
                        AddLog("Error: 'ArkPlayerProfile Files to Keep' combobox isn't valid. Unable to delete old backups.");
                    }
                }
                // Reloaded only when the loop finishes without throwing. An exception skips
                // straight to the log in the catch block.
                LoadPlayerProfileBackups();
            }
            catch (Exception ex)
            {
                AddLog("Error during the player profile backup: " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Looks up the PID and passes it to SetProcessAffinity only if that process is still
        /// running. Each failure is reported through ShowMessageModAuto instead of being thrown to
        /// the caller.
        /// </summary>
        private async Task SetProcessAffinityAsync(int pid)
        {
            try
            {
                Process serverProcess = Process.GetProcessById(pid);
                // A PID can still resolve while the process is already ending. Checking HasExited
                // avoids applying affinity to it.
                if (serverProcess.HasExited)
                {
                    ShowMessageModAuto("Process is already finished. Can't set affinity.", true);
                    return;
                }

                // Receives the PID, not the Process object, so it works from the ID that was just
                // checked.
                SetProcessAffinity(pid);
            }
            catch (ArgumentException)
            {
                // Process.GetProcessById throws ArgumentException when no process has that ID, for
                // example when the server closed before this ran.
                ShowMessageModAuto("Set Affinity: The process no longer exists (invalid PID).", true);
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Set Affinity Error: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Moves the server process's main window to the center of the screen it is on and resizes
        /// it to a fixed 1200 by 800. It does nothing when the process has no main window handle,
        /// and all errors are ignored.
        /// </summary>
        private static async Task CenterMainWindowAsync(int pid)
        {
            try
            {
                Process serverProcess = Process.GetProcessById(pid);
                // Refresh clears the cached process data, so MainWindowHandle is read again
                // instead of reusing an older value.
                serverProcess.Refresh();

                IntPtr mainWindowHandle = serverProcess.MainWindowHandle;
                // A zero handle means the process has no main window yet, for example while the
                // console is still opening, so nothing is moved.
                if (mainWindowHandle != IntPtr.Zero)
                {
                    // Get the screen where the window is
                    WinForms.Screen screen = WinForms.Screen.FromHandle(mainWindowHandle);
                    int screenWidth = screen.WorkingArea.Width;
                    int screenHeight = screen.WorkingArea.Height;

                    // Desired width and height for the window
                    int windowWidth = 1200;
                    // The size is fixed and does not depend on the screen. On a working area
                    // smaller than 1200 by 800 the computed offsets become negative.
                    int windowHeight = 800;

                    // Calculate the center position based on the screen size
                    int posX = screen.WorkingArea.Left + (screenWidth - windowWidth) / 2;
                    // Example: a working area at (0,0) sized 1920 by 1040 gives posX = (1920 -
                    // 1200) / 2 = 360 and posY = (1040 - 800) / 2 = 120. Left and Top are added so
                    // this also holds on secondary monitors.
                    int posY = screen.WorkingArea.Top + (screenHeight - windowHeight) / 2;

                    // Keep the z-order and show the window
                    SetWindowPos(mainWindowHandle, IntPtr.Zero, posX, posY, windowWidth, windowHeight, 0x0044u);
                }
            }
            catch (Exception)
            {
                // Silently catch the exception, no need to notify the user
            }
        }

    }





}
