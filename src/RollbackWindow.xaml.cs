/*
 * When the window loads, it reads the installed build id and depot manifest from the server's app
 * manifest with regular expressions and shows them. A rollback click checks the manifest id, finds
 * steamcmd.exe under ServerPath and asks for confirmation. It then waits for SteamCMD's
 * download_depot, copies the downloaded depot over ServerPath on a worker thread and rewrites the
 * depot's manifest id in the ACF. ServerPath must be set before the window loads, because both
 * handlers build their paths from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace ASATools
{
    /// <summary>
    /// Rolls the dedicated server back to an earlier build: SteamCMD downloads depot 2430931 at
    /// the chosen manifest, and the download is copied over the server folder.
    /// </summary>
    public partial class RollbackWindow : Window
    {
        /// <summary>
        /// Root folder of the dedicated server; steamcmd and steamapps live under it.
        /// </summary>
        public string ServerPath { get; set; }

        public RollbackWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the build id and the depot 2430931 manifest written by SteamCMD in
        /// steamapps\appmanifest_2430930.acf.
        /// </summary>
        private void RollbackWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null ServerPath makes Path.Combine throw, and the catch below turns that into
                // the error text.
                string acfPath = Path.Combine(ServerPath, "steamapps", "appmanifest_2430930.acf");
                if (!File.Exists(acfPath))
                {
                    InstalledBuildTextBlock.Text = $"The file '{acfPath}' was not found. Please install the server first.";
                    return;
                }
                string content = File.ReadAllText(acfPath);
                // The first quoted "buildid" number anywhere in the file is taken; for example
                // "buildid"  "123" gives 123.
                Match buildId = Regex.Match(content, @"""buildid""\s+""(\d+)""");
                // The manifest sits in the "2430931" block under "InstalledDepots".
                Match manifest = Regex.Match(content, @"""2430931""\s*\{\s*""manifest""\s+""(\d+)""");
                // A pattern that finds nothing shows "unknown" for that value only, not an error.
                InstalledBuildTextBlock.Text = $"Build: {(buildId.Success ? buildId.Groups[1].Value : "unknown")}    Manifest: {(manifest.Success ? manifest.Groups[1].Value : "unknown")}";
            }
            catch (Exception ex)
            {
                InstalledBuildTextBlock.Text = "Unable to read the installed build: " + ex.Message;
            }
        }

        private async void RollbackButton_Click(object sender, RoutedEventArgs e)
        {
            // ulong parsing rejects empty text, signs and letters; leading zeros are dropped when
            // the id is formatted back into messages and arguments.
            if (!ulong.TryParse(ManifestIdTextBox.Text.Trim(), out ulong manifestId))
            {
                MessageBox.Show("Please enter a valid manifest id (a number).", "Invalid Manifest", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string steamCmdExe = Path.Combine(ServerPath, "steamcmd", "steamcmd.exe");
            if (!File.Exists(steamCmdExe))
            {
                MessageBox.Show($"The file '{steamCmdExe}' does not exist. Please reinstall SteamCMD first.", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Any answer but Yes, including closing the box, cancels before anything is changed.
            if (MessageBox.Show($"The server files will be replaced by the build of manifest {manifestId}. The server must be stopped. Do you want to continue?", "Confirm Rollback", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // The button stays disabled for the whole run, so a second click cannot start another
            // download; finally turns it back on.
            RollbackButton.IsEnabled = false;
            try
            {
                StatusTextBlock.Text = $"Downloading manifest {manifestId} with SteamCMD...";
                int exitCode;
                // The working directory is the steamcmd folder, the root under which the depot
                // path below is looked for.
                using (Process process = Process.Start(new ProcessStartInfo
                {
                    FileName = steamCmdExe,
                    Arguments = $"+login anonymous +download_depot 2430930 2430931 {manifestId} +quit",
                    WorkingDirectory = Path.GetDirectoryName(steamCmdExe),
                    UseShellExecute = false
                }))
                {
                    // The UI thread stays free while SteamCMD runs, and the exit code is read
                    // before the process object is disposed.
                    await process.WaitForExitAsync();
                    exitCode = process.ExitCode;
                }

                // SteamCMD puts the downloaded depot under its own steamapps\content folder.
                string depotPath = Path.Combine(ServerPath, "steamcmd", "steamapps", "content", "app_2430930", "depot_2430931");
                // A non-zero exit or a missing depot folder stops the rollback before anything is
                // copied.
                if (exitCode != 0 || !Directory.Exists(depotPath))
                {
                    MessageBox.Show($"The download of manifest {manifestId} failed (SteamCMD exit code {exitCode}). The server files were not changed.", "Rollback Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                StatusTextBlock.Text = "Copying the downloaded files over the server folder...";
                // The copy runs off the UI thread. A file that cannot be overwritten throws into
                // the catch, and files copied before it stay replaced.
                await Task.Run(() => CopyDirectory(depotPath, ServerPath));
                // The ACF gets the rolled-back id as InstalledDepots/2430931/manifest, so that
                // Checkmanifest and SteamCMD see the build now installed.
                string acfPath = Path.Combine(ServerPath, "steamapps", "appmanifest_2430930.acf");
                // Group 1 keeps everything from "InstalledDepots" up to the manifest's opening
                // quote, and only the digits after it are replaced. For example, "2430931" {
                // "manifest" "111" ends with the new id instead of 111. Blocks of other depots
                // nested one level deep are skipped by the lazy match. If nothing matches, the
                // file is written back unchanged. A missing ACF throws here, after the files were
                // already copied.
                File.WriteAllText(acfPath, Regex.Replace(File.ReadAllText(acfPath), @"(""InstalledDepots""\s*\{(?:[^{}]|\{[^{}]*\})*?""2430931""\s*\{\s*""manifest""\s+"")\d+", "${1}" + manifestId));
                MessageBox.Show($"The server was rolled back to manifest {manifestId}.", "Rollback Done", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred during the rollback: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success, failure and the early return alike.
                StatusTextBlock.Text = "";
                RollbackButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Copies every folder and file of sourceDir into targetDir, overwriting existing files.
        /// </summary>
        private static void CopyDirectory(string sourceDir, string targetDir)
        {
            // Folders, empty ones included, are created first, so each file's target folder exists
            // before File.Copy.
            foreach (string directory in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
            {
                // A path relative to the source maps onto the target, so sourceDir\a\b becomes
                // targetDir\a\b.
                Directory.CreateDirectory(Path.Combine(targetDir, Path.GetRelativePath(sourceDir, directory)));
            }
            foreach (string file in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
            {
                // Existing files are overwritten; target files that the source does not hold are
                // left as they were.
                File.Copy(file, Path.Combine(targetDir, Path.GetRelativePath(sourceDir, file)), true);
            }
        }
    }
}
