/*
 * Installs, updates and removes a server API loader in one of two modes, a loader executable or a
 * Version.dll package, copies bundled plugins into the server's plugin folder, and makes
 * timestamped zip backups of a map's save folder. The install button first runs a bundled VC++
 * redistributable if one ships with the app, then runs the DLL or EXE path, each of which asks the
 * GitHub releases API for the latest asset, downloads it to a temp file and extracts it under
 * ShooterGame\Binaries\Win64, writing a journal of extracted paths into serverPath. After install
 * or uninstall, the checkboxes are set from which loader files exist on disk. Backups are
 * serialized through semaphoresave: the world is saved, the code waits, the map folder is zipped,
 * and old archives are pruned. serverPath and _httpClient are shared by every download and file
 * step.
 */
using ASADedicatedManager.Properties;
using ASADedicatedManager.User_Control_Tabs;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using msBox = System.Windows.MessageBox;

namespace ASADedicatedManager
{
    /// <summary>
    /// Interaction logic for ServerTab.xaml
    /// </summary>
    public partial class ServerTab : UserControl, IDisposable, IServerTab, INotifyPropertyChanged
    {

        #region API

        /// <summary>
        /// Async void click handler, so every failure must be caught here: errors thrown by either
        /// install mode reach the catch and show one message, and finally always hides the progress
        /// UI, even after a failure.
        /// </summary>
        private async void ButtonInstallUpdateApi_Click(object sender, RoutedEventArgs e)
        {
            // Show progress bar and label while installation or update APIloader is in progress
            APIInstallationProgress.Visibility = Visibility.Visible;
            LabelAPIInstallInProgress.Visibility = Visibility.Visible;

            try
            {
                // Runs before either mode. A failed redistributable install shows its own message
                // and does not throw, so the API install still goes ahead.
                await InstallerVCRedist();

                // IsChecked is a nullable bool, so comparing with true treats both unchecked and
                // indeterminate as EXE mode.
                if (UseDllInsteadApiloaderCheckBox.IsChecked == true)
                {
                    await InstallModeDll();
                }
                else
                {
                    await InstallModeExe();
                }

                // Syncs the checkboxes with what is now on disk, not with the mode the user
                // picked.
                UpdateEnableAPICheckBox();
                msBox.Show("Installation/Update completed successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                msBox.Show("Failed to install/update API : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                APIInstallationProgress.Visibility = Visibility.Hidden;
                LabelAPIInstallInProgress.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// When IsOldApiFilesInstalled is false, the EXE release package is extracted first and the
        /// Version.dll package is then laid over it. When it is true, only the DLL package is
        /// fetched. Any AsaApiLoader.exe extracted by the first step stays in place.
        /// </summary>
        private async Task InstallModeDll()
        {
            // Check if old files installed 
            if (!IsOldApiFilesInstalled())
            {
                // Old files not installed, install them before installing Version.dll
                await TelechargerEtExtraireZipAsync_Exe();
                // Runs second, so files from the DLL package overwrite files of the same name that
                // the EXE package just wrote.
                await TelechargerEtExtraireZipAsync_Dll();
            }
            else
            {
                // Old files already installed, only install Version.dll
                await TelechargerEtExtraireZipAsync_Dll();
            }        
        }

        /// <summary>
        /// The Version.dll and its journal are removed first, so after this only the EXE loader
        /// files from the new package remain for that mode.
        /// </summary>
        private async Task InstallModeExe()
        {
            // Remove DLL loader files, then install exe API loader files
            DisableDllLoaderFiles();
            await TelechargerEtExtraireZipAsync_Exe();
        }

        /// <summary>
        /// Returns true when both ArkApi and Lib folders exist, or when AsaApiLoader.exe exists on
        /// its own. Example: only an ArkApi folder and no exe gives false, so DLL mode does a full
        /// install.
        /// </summary>
        private bool IsOldApiFilesInstalled()
        {
            string serverInstallPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
            string oldApiFolderPath = Path.Combine(serverInstallPath, "ArkApi");
            string oldLibFolderPath = Path.Combine(serverInstallPath, "Lib");
            string apiLoaderPath = Path.Combine(serverInstallPath, "AsaApiLoader.exe");

            // Check for the presence of folders or files indicating old API files
            if (Directory.Exists(oldApiFolderPath) && Directory.Exists(oldLibFolderPath))
            {
                return true;
            }
            if(File.Exists(apiLoaderPath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for VC_redist.x64.exe in the app's APIPrerequisites folder. If it is absent the
        /// step is skipped silently, and if it is present it runs quietly without a restart.
        /// </summary>
        public async Task InstallerVCRedist()
        {
            // Check if the installer exists in the Prerequisites folder
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "APIPrerequisites", "VC_redist.x64.exe");

            if (!File.Exists(filePath))
            {
                // VC_redist.x64.exe file not found, not needed, skip this step
                return;
            }

            // Create ProcessStartInfo with installer arguments
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                FileName = filePath,
                Arguments = "/install /quiet /norestart",
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // The process exit code is not read, so an installer that runs but fails still counts
            // as done here.
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    // WaitForExit blocks, so it runs on a pool thread and the UI thread stays
                    // responsive while the installer runs.
                    await Task.Run(() => process.WaitForExit());
                }
            }
            catch (Exception ex)
            {
                msBox.Show("Error installing prerequisite VC_redist.x64.exe: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Downloads the latest AsaApi release zip and extracts it, keeping folder structure, under
        /// Win64. It lists every written file in API_File_Installation.txt, and that list replaces
        /// the previous one. Any failure is rethrown with an EXE-mode prefix. The temp file is
        /// always deleted.
        /// </summary>
        public async Task TelechargerEtExtraireZipAsync_Exe()
        {
            // GetTempFileName creates an empty file right away, which is why finally deletes it
            // even if the download never starts.
            string tempZipFilePath = Path.GetTempFileName();
            string journalFilePath = Path.Combine(serverPath, "API_File_Installation.txt");

            try
            {
                string downloadUrl = await ObtenirUrlDerniereVersionAsync_Exe();

                // Release URL lookup and download share _httpClient, so the User-Agent header
                // added in the lookup is present here too.
                using (HttpResponseMessage response = await _httpClient.GetAsync(downloadUrl))
                {
                    response.EnsureSuccessStatusCode();

                    using (FileStream fileStream = new FileStream(tempZipFilePath, FileMode.Create, FileAccess.Write))
                    {
                        await response.Content.CopyToAsync(fileStream);
                    }
                }

                string cheminExtraction = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
                Directory.CreateDirectory(cheminExtraction);

                // A trailing separator is added so the prefix test below cannot match a sibling
                // folder. For example, root D:\Ark\Win64\ must not accept D:\Ark\Win64Old\a.dll,
                // which a bare D:\Ark\Win64 prefix would.
                string racineExtraction = Path.GetFullPath(cheminExtraction);
                if (!racineExtraction.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    racineExtraction += Path.DirectorySeparatorChar;
                }

                using (ZipArchive archive = ZipFile.Open(tempZipFilePath, ZipArchiveMode.Read))
                {
                    StringBuilder fichiersExtraits = new StringBuilder();

                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string cheminDestination = Path.Combine(cheminExtraction, entry.FullName);
                        // GetFullPath resolves ".." segments. An entry named ..\..\x.dll resolves
                        // above the root and stops the whole extraction with InvalidDataException
                        // before anything else is written.
                        string cheminComplet = Path.GetFullPath(cheminDestination);
                        if (!cheminComplet.StartsWith(racineExtraction, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidDataException("Archive entry is outside the extraction folder: " + entry.FullName);
                        }

                        // Entries with an empty Name are folder entries, such as
                        // "ArkApi/Plugins/". They are skipped, because folders are created as
                        // needed from each file's path.
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            // An existing Permissions config.json is left untouched so an update
                            // keeps its settings. It is still written when missing, as on a first
                            // install.
                            if (cheminDestination.EndsWith("ArkApi\\Plugins\\Permissions\\config.json", StringComparison.OrdinalIgnoreCase))
                            {
                                if (File.Exists(cheminDestination))
                                {
                                    continue;
                                }
                            }

                            Directory.CreateDirectory(Path.GetDirectoryName(cheminDestination));
                            // Overwrite is true, so files from an older version are replaced in
                            // place.
                            entry.ExtractToFile(cheminDestination, true);
                            fichiersExtraits.AppendLine(cheminDestination);
                        }
                    }

                    // Written only after every entry succeeds. A failure partway leaves the
                    // earlier journal as it was, even though some files were already replaced.
                    File.WriteAllText(journalFilePath, fichiersExtraits.ToString());
                }
            }
            catch (Exception ex)
            {
                // Wraps only the message, so callers see text like "Failed to install API (EXE
                // mode) : ..." and the original exception type is dropped.
                throw new Exception("Failed to install API (EXE mode) : " + ex.Message);
            }
            finally
            {
                if (File.Exists(tempZipFilePath))
                {
                    File.Delete(tempZipFilePath);
                }
            }
        }

        /// <summary>
        /// Same download and cleanup flow as the EXE path, but for the VersionLoader package, with
        /// its own journal API_DLL_Installation.txt.
        /// </summary>
        public async Task TelechargerEtExtraireZipAsync_Dll()
        {
            string tempZipFilePath = Path.GetTempFileName();
            string journalFilePath = Path.Combine(serverPath, "API_DLL_Installation.txt");

            try
            {
                string downloadUrl = await ObtenirUrlDerniereVersionAsync_Dll();

                using (HttpResponseMessage response = await _httpClient.GetAsync(downloadUrl))
                {
                    response.EnsureSuccessStatusCode();

                    using (FileStream fileStream = new FileStream(tempZipFilePath, FileMode.Create, FileAccess.Write))
                    {
                        await response.Content.CopyToAsync(fileStream);
                    }
                }

                string cheminExtraction = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
                Directory.CreateDirectory(cheminExtraction);

                using (ZipArchive archive = ZipFile.Open(tempZipFilePath, ZipArchiveMode.Read))
                {
                    StringBuilder fichiersExtraits = new StringBuilder();

                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (!string.IsNullOrEmpty(entry.Name))
                        {
                            // Only entry.Name is used, so the archive's folder structure is
                            // flattened and every file lands directly in Win64. Two entries with
                            // the same file name in different folders end as one file, the last
                            // one extracted.
                            string destinationPath = Path.Combine(cheminExtraction, entry.Name);
                            entry.ExtractToFile(destinationPath, true);
                            fichiersExtraits.AppendLine(destinationPath);
                        }
                    }

                    File.WriteAllText(journalFilePath, fichiersExtraits.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to install API (DLL mode) : " + ex.Message);
            }
            finally
            {
                if (File.Exists(tempZipFilePath))
                {
                    File.Delete(tempZipFilePath);
                }
            }
        }

        /// <summary>
        /// The GitHub REST API rejects requests with no User-Agent, hence the header. The first
        /// asset of the latest release is taken as the download, whatever its name.
        /// </summary>
        private async Task<string> ObtenirUrlDerniereVersionAsync_Exe()
        {
            string latestReleaseUrl = "https://api.github.com/repos/ArkServerApi/AsaApi/releases/latest";

            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("request");
            string responseBody = await _httpClient.GetStringAsync(latestReleaseUrl);

            dynamic releaseInfo = JsonConvert.DeserializeObject(responseBody);
            // dynamic access fails at runtime with a binder exception when the release has no
            // assets. The caller wraps it as an EXE-mode install failure.
            return releaseInfo.assets[0].browser_download_url;
        }

        /// <summary>
        /// Unlike the EXE lookup, this walks every asset and picks the first whose name contains
        /// VersionLoader.zip, ignoring case, so asset order does not matter.
        /// </summary>
        private async Task<string> ObtenirUrlDerniereVersionAsync_Dll()
        {
            string latestReleaseUrl = "https://api.github.com/repos/ArkServerApi/AsaApiLoader/releases/latest";

            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("request");
            string responseBody = await _httpClient.GetStringAsync(latestReleaseUrl);

            dynamic releaseInfo = JsonConvert.DeserializeObject(responseBody);

            // Find the asset containing "VersionLoader.zip"
            foreach (var asset in releaseInfo.assets)
            {
                // The assignment converts the dynamic JSON value to string, which makes the later
                // IndexOf call a normal typed call.
                string assetName = asset.name;
                if (assetName.IndexOf("VersionLoader.zip", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return asset.browser_download_url;
                }
            }

            // Reached only when no asset name matches. The exception surfaces as a DLL-mode
            // install failure.
            throw new Exception("No VersionLoader.zip found in the latest release assets.");
        }

        /// <summary>
        /// Deletes the exe loader, its pdb and the EXE journal if they exist. Missing files are not
        /// an error. The ArkApi and Lib folders are left alone.
        /// </summary>
        private void DisableExeLoaderFiles()
        {
            // Define paths
            string serverInstallPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
            string apiLoaderPath = Path.Combine(serverInstallPath, "AsaApiLoader.exe");
            string apiLoaderPdbPath = Path.Combine(serverInstallPath, "AsaApiLoader.pdb");

            // Delete the files if they exist
            if (File.Exists(apiLoaderPath))
            {
                File.Delete(apiLoaderPath);
            }

            if (File.Exists(apiLoaderPdbPath))
            {
                File.Delete(apiLoaderPdbPath);
            }

            string journalInstallApiFilePath = Path.Combine(serverPath, "API_File_Installation.txt");
            if (File.Exists(journalInstallApiFilePath))
            {
                File.Delete(journalInstallApiFilePath);
            }
        }

        /// <summary>
        /// Mirror of DisableExeLoaderFiles for Version.dll, its pdb and the DLL journal. Both
        /// install-to-EXE and uninstall call it.
        /// </summary>
        private void DisableDllLoaderFiles()
        {
            // Define paths
            string serverInstallPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");

            // Paths for Version.dll
            string versionDll = Path.Combine(serverInstallPath, "Version.dll");
            string versionPdb = Path.Combine(serverInstallPath, "Version.pdb");

            // Delete the files if they exist
            if (File.Exists(versionDll))
            {
                File.Delete(versionDll);
            }

            if (File.Exists(versionPdb))
            {
                File.Delete(versionPdb);
            }

            string journalInstallApiFilePath = Path.Combine(serverPath, "API_DLL_Installation.txt");
            if (File.Exists(journalInstallApiFilePath))
            {
                File.Delete(journalInstallApiFilePath);
            }
        }

        /// <summary>
        /// EnableAPICheckBox follows only AsaApiLoader.exe, and UseDllInsteadApiloaderCheckBox
        /// follows only Version.dll. Example: with only Version.dll present, EnableAPI is unchecked
        /// and disabled, while the DLL box is checked.
        /// </summary>
        private void UpdateEnableAPICheckBox()
        {
            // Define paths
            string serverInstallPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
            string apiLoaderPath = Path.Combine(serverInstallPath, "AsaApiLoader.exe");
            string versionDll = Path.Combine(serverInstallPath, "Version.dll");

            // Check if files exist and update the CheckBox accordingly
            bool apiLoaderExists = File.Exists(apiLoaderPath);
            bool versionDllExists = File.Exists(versionDll);

            EnableAPICheckBox.IsEnabled = apiLoaderExists;
            EnableAPICheckBox.IsChecked = apiLoaderExists;
            UseDllInsteadApiloaderCheckBox.IsChecked = versionDllExists;

            // When neither loader is on disk, all three properties end unchecked or disabled.
            if (!apiLoaderExists && !versionDllExists)
            {
                // Neither version exists, set EnableAPICheckBox to unchecked and disabled
                EnableAPICheckBox.IsChecked = false;
                UseDllInsteadApiloaderCheckBox.IsChecked = false;
                EnableAPICheckBox.IsEnabled = false;
            }
        }

        private void ButtonUninstallApi_Click(object sender, RoutedEventArgs e)
        {
            // Both loaders and their journals are removed before the ArkApi and Lib folders.
            // Removing the folders deletes every installed plugin and its config, including
            // Permissions config.json.
            // A file the running server holds stops the uninstall with a message; the checkboxes
            // then show what is left.
            try
            {
                DisableExeLoaderFiles();
                DisableDllLoaderFiles();
                RemoveArkApiFolders();

                msBox.Show("Uninstallation of EXE, DLL and ArkApi folders completed.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                msBox.Show($"An error occurred during the uninstallation: {ex.Message}", "Uninstallation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            UpdateEnableAPICheckBox();
        }

        /// <summary>
        /// Both deletes are recursive. A locked file throws partway, so ArkApi may be gone while
        /// Lib remains. The uninstall handler reports that and refreshes the checkboxes.
        /// </summary>
        private void RemoveArkApiFolders()
        {
            string serverInstallPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64");
            string arkApiFolderPath = Path.Combine(serverInstallPath, "ArkApi");
            string libFolderPath = Path.Combine(serverInstallPath, "Lib");

            // Delete the ArkApi folder if it exists
            if (Directory.Exists(arkApiFolderPath))
            {
                Directory.Delete(arkApiFolderPath, true);
            }

            // Delete the Lib folder if it exists
            if (Directory.Exists(libFolderPath))
            {
                Directory.Delete(libFolderPath, true);
            }
        }

        /// <summary>
        /// Opens Explorer on ArkApi\Plugins only when that folder exists, so after an uninstall the
        /// user gets a message instead.
        /// </summary>
        private void OpenApiFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Define the path to the Plugins folder
            string apiPluginsPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64\ArkApi\Plugins");

            // Check if the folder exists
            if (Directory.Exists(apiPluginsPath))
            {
                // Open the folder using Process.Start
                Process.Start("explorer.exe", apiPluginsPath);
            }
            else
            {
                msBox.Show($"The directory '{apiPluginsPath}' does not exist.", "Directory Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies only the top-level files of the bundled AdvancedMessagesAscended folder into
        /// apiPluginspath. Subfolders are not copied. On any early exit or failure the checkbox is
        /// unchecked so the UI does not show the plugin as installed.
        /// </summary>
        private void InstallAdvancedMessagesAscendedPlugin(string apiPluginspath)
        {
            // Path for the source plugin files
            string sourcePluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Plugin\AdvancedMessagesAscended");

            if (!Directory.Exists(sourcePluginPath))
            {
                msBox.Show($"Source plugin path does not exist: {sourcePluginPath}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Unchecking here keeps the checkbox in line with the fact that nothing was
                // copied.
                UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked = false;
                return;
            }

            // Check if there are files in the source plugin path
            var pluginFiles = Directory.GetFiles(sourcePluginPath);
            if (pluginFiles.Length == 0)
            {
                msBox.Show("No files found in the source plugin directory to copy.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked = false;
                return;
            }

            // An error inside InstallUnicodeRCONASAPlugin is caught there, so it does not reach
            // this catch and does not trigger the cleanup below.
            try
            {
                // Create plugin directory if it doesn't exist
                Directory.CreateDirectory(apiPluginspath);

                // Copy each file from the source plugin path to the API plugin directory
                foreach (var file in pluginFiles)
                {
                    string destFilePath = Path.Combine(apiPluginspath, Path.GetFileName(file));
                    File.Copy(file, destFilePath, true); // Overwrite the file if it already exists
                }

                // Show success message
                msBox.Show("The plugin 'AdvancedMessagesAscended' has been successfully installed.", "Plugin Installed", MessageBoxButton.OK, MessageBoxImage.Information);

                // Ask the user if they want to install UnicodeRCONASA
                MessageBoxResult result = msBox.Show("Do you want to install the 'UnicodeRCONASA' plugin as well? \rTurns \"???? ???\" to pretty \"Γειά σου\" in RCON (word used is Hello)", "Install UnicodeRCONASA", MessageBoxButton.YesNo, MessageBoxImage.Question);

                // The second plugin is offered only after the first one copies successfully.
                if (result == MessageBoxResult.Yes)
                {
                    // UnicodeRCONASA always goes under serverPath's ArkApi\Plugins, whatever
                    // apiPluginspath was passed in.
                    string pluginsPath = Path.Combine(serverPath, @"ShooterGame\Binaries\Win64\ArkApi\Plugins");
                    InstallUnicodeRCONASAPlugin(pluginsPath);
                }
            }
            catch (Exception ex)
            {
                // Clean up if anything goes wrong
                if (Directory.Exists(apiPluginspath))
                {
                    // Deletes the whole destination folder recursively, including any files that
                    // were there before this copy started.
                    Directory.Delete(apiPluginspath, true);
                }

                UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked = false; // Uncheck the checkbox on error

                msBox.Show($"An error occurred during the plugin installation: {ex.Message}", "Installation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Copies the bundled UnicodeRCONASA files into their own UnicodeRCONASA subfolder of
        /// pluginsPath. Failures only show a message, and files already copied are left in place.
        /// </summary>
        private void InstallUnicodeRCONASAPlugin(string pluginsPath)
        {
            // Path for the source plugin files
            string sourcePluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Plugin\UnicodeRCONASA");

            if (!Directory.Exists(sourcePluginPath))
            {
                msBox.Show($"Source plugin path does not exist: {sourcePluginPath}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Check if there are files in the source plugin path
            var pluginFiles = Directory.GetFiles(sourcePluginPath);
            if (pluginFiles.Length == 0)
            {
                msBox.Show("No files found in the source plugin directory to copy.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // Create the main plugins directory if it doesn't exist
                Directory.CreateDirectory(pluginsPath);

                // Define the UnicodeRCONASA subdirectory
                string unicodeRCONASAPluginPath = Path.Combine(pluginsPath, "UnicodeRCONASA");

                // Create the UnicodeRCONASA subdirectory if it doesn't exist
                Directory.CreateDirectory(unicodeRCONASAPluginPath);

                // Copy each file from the source plugin path to the UnicodeRCONASA subdirectory
                foreach (var file in pluginFiles)
                {
                    string destFilePath = Path.Combine(unicodeRCONASAPluginPath, Path.GetFileName(file));
                    File.Copy(file, destFilePath, true); // Overwrite the file if it already exists
                }

                // Show success message
                msBox.Show("The plugin 'UnicodeRCONASA' has been successfully installed.", "Plugin Installed", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                msBox.Show($"An error occurred during the plugin installation: {ex.Message}", "Installation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Backup

        /// <summary>
        /// An empty text box gets the default Full_Serveur_Backup folder under the map directory.
        /// Non-empty text is replaced by the serverProfil profile's BackupPath, but only when that
        /// path is set.
        /// </summary>
        private void InitializeBackupFolder()
        {
            // Set the backup folder to a default path
            if (string.IsNullOrEmpty(BackupFolderTextBox.Text))
            {
                string defaultBackupFolder = Path.Combine(GetMapDirectoryPath(), "Full_Serveur_Backup");
                BackupFolderTextBox.Text = defaultBackupFolder;
            }
            else
            {
                // Load from profile if available
                var settings = profileManager.LoadProfile("serverProfil");
                if (settings != null && !string.IsNullOrEmpty(settings.BackupPath))
                {
                    BackupFolderTextBox.Text = settings.BackupPath;
                }
            }
        }
        /// <summary>
        /// Uses the WinForms folder picker. The backup list is reloaded only when the user confirms
        /// with OK.
        /// </summary>
        private void SelectBackupFolderButton_Click(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                BackupFolderTextBox.Text = folderBrowserDialog.SelectedPath;
                LoadFullBackups();
            }
        }
        /// <summary>
        /// Reads the selected map on the UI dispatcher, because this may run off the UI thread. It
        /// then runs the zip work on a pool thread and awaits it to the end. Any error is rethrown
        /// as InvalidOperationException, so the caller must handle it.
        /// </summary>
        public async Task PerformFullBackupAsync()
        {
            try
            {
                string selectedMapName = null;
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (MapFoldersComboBox.SelectedItem != null)
                    {
                        selectedMapName = MapFoldersComboBox.SelectedItem.ToString();
                    }
                    else
                    {
                        // Thrown inside the dispatcher delegate. InvokeAsync's awaited result
                        // rethrows it here, and the catch below wraps it.
                        throw new InvalidOperationException("Please select a Map folder and Map file from the list before backup.");
                    }
                });

                // Run the zip and save operation asynchronously
                await Task.Run(() => ZipAndSaveWorld(selectedMapName));
            }
            catch (Exception ex)
            {
                // Errors inside ZipAndSaveWorld are shown there and not rethrown, so mostly the
                // missing-selection case reaches this point.
                throw new InvalidOperationException("An error occurred during backup: " + ex.Message);
            }
        }

        /// <summary>
        /// semaphoresave lets only one backup run at a time. A second call waits for the first to
        /// release it, and isBackupInProgress is true while a backup holds it.
        /// </summary>
        private async Task ZipAndSaveWorld(string mapName)
        {
            await semaphoresave.WaitAsync();
            isBackupInProgress = true;

            try
            {
                // Disable buttons while backup is in progress
                await Dispatcher.InvokeAsync(() =>
                {
                    UpdateButtonsState(false);
                    DashboardCtrl.lastCommand = "Server Backup started";
                });

                // Perform save on the server
                await SaveWorld();
                // Use Dispatcher to manipulate DashboardCtrl lastCommand
                await Dispatcher.InvokeAsync(() =>
                {
                    DashboardCtrl.lastCommand = "Server Backup ongoing...";
                });

                // Gives the save triggered just above time to finish writing before the map files
                // are read into the archive.
                await Task.Delay(TimeSpan.FromSeconds(30));

                // Retrieve directories on the main thread
                var savedArksDir = GetMapDirectoryPath();
                var backupDir = string.Empty;

                await Dispatcher.InvokeAsync(() =>
                {
                    backupDir = BackupFolderTextBox.Text;
                });

                // Same default folder as InitializeBackupFolder, so an emptied text box still gets
                // a usable target.
                if (string.IsNullOrEmpty(backupDir))
                {
                    backupDir = Path.Combine(savedArksDir, "Full_Serveur_Backup");
                }

                // Determine the directory path for the selected map
                var mapDirPath = Path.Combine(savedArksDir, mapName);

                // Ensure the backup directory exists
                if (!Directory.Exists(backupDir))
                {
                    Directory.CreateDirectory(backupDir);
                }

                // Update UI to indicate that backup is in progress
                await Dispatcher.InvokeAsync(() =>
                {
                    DashboardCtrl.lastCommand = "Server Backup ongoing...";
                    DashboardCtrl.lastCommand = "Creating Zip Archive";
                    DashboardCtrl.gamecmdbutton.IsEnabled = false;
                    DashboardCtrl.serstopbutton.IsEnabled = false;
                });

                // Create a zip file with a timestamp in its name
                var zipFilePath = Path.Combine(backupDir, $"{mapName}_{DateTime.Now:yyyyMMddHHmmss}.zip");
                // Both usings close before pruning, so the new archive is complete on disk before
                // DeleteOldBackups sees it.
                using (var zipStream = new FileStream(zipFilePath, FileMode.Create))
                using (var zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    // Add map data to the zip archive
                    AddDirectoryToZip(mapDirPath, zipArchive, CompressionLevel.Optimal, mapName);
                }

                await Dispatcher.InvokeAsync(() =>
                {
                    DashboardCtrl.lastCommand = "Backup created";
                });

                // Load the number of backups to keep
                int filesToKeep = 0;
                bool isFilesToKeepValid = false;

                // The count is read from the Dashboard text box on the UI thread. Text that does
                // not parse skips pruning, but the new archive is still kept.
                await Dispatcher.InvokeAsync(() =>
                {
                    isFilesToKeepValid = int.TryParse((DashboardCtrl.NumberBackups.Text), out filesToKeep);
                });

                // Manage backup files
                if (isFilesToKeepValid)
                {
                    // Example: "5" in NumberBackups calls DeleteOldBackups(backupDir, 5), while
                    // "abc" shows the error below and deletes nothing.
                    DeleteOldBackups(backupDir, filesToKeep);
                }
                else
                {
                    await Dispatcher.InvokeAsync(() =>
                    {
                        msBox.Show("Please select a valid Number Backups from Dashboard.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are shown rather than rethrown, so PerformFullBackupAsync's caller does
                // not see them.
                await Dispatcher.InvokeAsync(() =>
                {
                    msBox.Show($"Error in ZipAndSaveWorld: {ex.Message}");
                });
            }
            finally
            {
                // Re-enable buttons after the backup process
                await Dispatcher.InvokeAsync(() =>
                {
                    // The finally block runs on every path, so buttons come back and the semaphore
                    // is released even after a failed backup. Without the release, every later
                    // backup would wait forever.
                    UpdateButtonsState(true);
                });
                isBackupInProgress = false;
                semaphoresave.Release();
            }
        }

        #endregion

    }
}
