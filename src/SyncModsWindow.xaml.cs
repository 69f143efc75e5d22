/*
 * Copies mod lists from one server profile's JSON file into the JSON files of other profiles. At
 * construction the source file is read once, and a checkbox is built for each other profile and
 * for each source mod. The user picks target profiles and a mode. Merge adds the checked mods to
 * each target's own list and updates the download URL of any mod whose project id is already
 * there. Replace overwrites each target with the source file's full list. SyncButton_Click asks
 * for confirmation, runs SyncModsToProfile once per target, logs each outcome and closes the
 * window only when every target succeeded.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    public partial class SyncModsWindow : Window, IDisposable
    {
        /// <summary>
        /// Makes Dispose(bool) act once, although both the Closed handler and the finalizer can
        /// reach it.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Path of the source profile's mod file; PopulateProfiles also uses it to leave that
        /// profile out of the targets.
        /// </summary>
        private readonly string sourceProfilePath;
        private readonly List<(string ProfileName, string ProfilePath)> profilePaths;
        /// <summary>
        /// Read once at construction; it fills ModsListBox and supplies DownloadUrl values in
        /// GetSelectedMods, while Replace mode reads the file again.
        /// </summary>
        private readonly List<ServerTab.ModInfo> sourceMods;

        public SyncModsWindow(string sourceProfilePath, List<(string ProfileName, string ProfilePath)> profilePaths)
        {
            InitializeComponent();
            this.sourceProfilePath = sourceProfilePath;
            this.profilePaths = profilePaths;

            // Must run before PopulateModsList, which iterates this list; a read failure shows an
            // error and yields an empty list, so the window still opens with no mods.
            sourceMods = LoadModsFromFile(sourceProfilePath);

            PopulateProfiles();
            PopulateModsList();

            // Loaded sets the initial list visibility, because SyncOption_Checked skips its work
            // while ModsListBox is still null during InitializeComponent.
            this.Loaded += SyncModsWindow_Loaded;
            this.Closed += SyncModsWindow_Closed;
        }

        private void SyncModsWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A true argument comes from Dispose and unhooks both handlers; the finalizer path passes
        /// false and only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            if (disposing)
            {
                this.Loaded -= SyncModsWindow_Loaded;
                this.Closed -= SyncModsWindow_Closed;
            }
            disposed = true;
        }

        ~SyncModsWindow()
        {
            Dispose(false);
        }

        private void SyncModsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only ModsListBox is set here; SelectAllCheckBox keeps whatever visibility the XAML
            // gives it until a radio button changes.
            if (MergeModsRadioButton.IsChecked == true)
            {
                ModsListBox.Visibility = Visibility.Visible;
            }
            else
            {
                ModsListBox.Visibility = Visibility.Collapsed;
            }
        }

        private void PopulateProfiles()
        {
            foreach (var profile in profilePaths)
            {
                string profileName = profile.ProfileName;
                string profilePath = profile.ProfilePath;

                // Plain string equality, so a path that differs only in letter case or separators
                // is still offered as a target.
                if (profilePath == this.sourceProfilePath)
                    continue;

                // The Tag carries the file path that SyncButton_Click reads back for each checked
                // profile.
                CheckBox checkBox = new CheckBox
                {
                    Content = profileName,
                    Tag = profilePath,
                    Margin = new Thickness(5)
                };
                ProfilesPanel.Children.Add(checkBox);
            }
        }

        private void PopulateModsList()
        {
            ModsListBox.Items.Clear();

            foreach (var mod in sourceMods)
            {
                // The Tag carries the ProjectId, which GetSelectedMods uses to find the matching
                // source mod.
                CheckBox checkBox = new CheckBox
                {
                    Content = mod.ModName,
                    Tag = mod.ProjectId
                };

                ModsListBox.Items.Add(checkBox);
            }
        }

        private List<ServerTab.ModInfo> LoadModsFromFile(string filePath)
        {
            try
            {
                string json = File.ReadAllText(filePath);
                // A JSON body that deserializes to null, such as the literal null, becomes an
                // empty list.
                return JsonConvert.DeserializeObject<List<ServerTab.ModInfo>>(json) ?? new List<ServerTab.ModInfo>();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load mods from file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return new List<ServerTab.ModInfo>();
            }
        }

        private void LogMessage(string message)
        {
            LogTextBox.AppendText($"{DateTime.Now}: {message}\n");
            LogTextBox.ScrollToEnd();
        }

        private void SyncOption_Checked(object sender, RoutedEventArgs e)
        {
            // Radio Checked events can fire during InitializeComponent, before ModsListBox is
            // assigned; this check skips that case.
            if (ModsListBox == null)
            {
                return;
            }

            if (!(sender is RadioButton rb))
            {
                return;
            }

            if (rb == MergeModsRadioButton)
            {
                SelectAllCheckBox.Visibility = Visibility.Visible;
                ModsListBox.Visibility = Visibility.Visible;
            }
            else if (rb == ReplaceModsRadioButton)
            {
                // Replace hides the selection and unchecks every mod and Select all, so a hidden
                // selection does not come back if the user switches back to Merge.
                SelectAllCheckBox.Visibility = Visibility.Collapsed;
                ModsListBox.Visibility = Visibility.Collapsed;
                foreach (var item in ModsListBox.Items)
                {
                    if (item is CheckBox cb)
                    {
                        cb.IsChecked = false;
                        // If Select all was checked, this change raises
                        // SelectAllCheckBox_Unchecked, which clears every item as well.
                        SelectAllCheckBox.IsChecked = false;
                    }
                }
            }
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ModsListBox.Items)
            {
                if (item is CheckBox cb)
                {
                    cb.IsChecked = true;
                }
            }
        }

        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ModsListBox.Items)
            {
                if (item is CheckBox cb)
                {
                    cb.IsChecked = false;
                }
            }
        }

        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            // Each Tag holds the profile file path set in PopulateProfiles.
            List<string> selectedProfiles = ProfilesPanel.Children
                .OfType<CheckBox>()
                .Where(cb => cb.IsChecked == true)
                .Select(cb => cb.Tag.ToString())
                .ToList();

            if (selectedProfiles.Count == 0)
            {
                LogMessage("No profiles selected.");
                MessageBox.Show("Please select at least one profile to sync.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var result = MessageBox.Show(MergeModsRadioButton.IsChecked == true
                ? "The selected mods will be added to the mods of these profiles, which keep their own mods. Do you want to continue?"
                : "The destination file(s) will be overwritten, and the mods in these profiles will be replaced by all the mods of the source profile. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
            {
                LogMessage("Mod synchronization cancelled by the user.");
                return;
            }

            LogMessage("Starting mod synchronization...");
            bool allSynchronized = true;

            // Each profile is attempted on its own, so one failure is logged and the loop goes on
            // to the rest.
            foreach (string profilePath in selectedProfiles)
            {
                try
                {
                    SyncModsToProfile(profilePath);
                    LogMessage("Mods synchronized to profile: " + profilePath);
                }
                catch (Exception ex)
                {
                    LogMessage("Error syncing to profile " + profilePath + ": " + ex.Message);
                    allSynchronized = false;
                }
            }

            LogMessage("Mod synchronization completed.");
            // When a profile failed, the window stays open so its log shows which one.
            if (!allSynchronized)
            {
                MessageBox.Show("Some profiles could not be synchronized. See the log for details.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBox.Show("Mods have been synchronized.\nDon't forget to click on the reload mods button of the synchronized profile(s) to see the synchronization appear !", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            this.Close();
        }

        private void SyncModsToProfile(string destinationProfilePath)
        {
            // The locals shadow the field and the parameter; every later step in this method uses
            // them.
            string sourceProfilePath = this.sourceProfilePath;
            string destinationProfilePathLocal = destinationProfilePath;

            // The source file is read again from disk here, not taken from the list loaded at
            // startup, so Replace copies what the file holds now. Each failure below is thrown on
            // to SyncButton_Click, which logs the profile as failed.
            if (!File.Exists(sourceProfilePath))
            {
                MessageBox.Show($"Source mod file not found: {sourceProfilePath}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                throw new FileNotFoundException("Source mod file not found.", sourceProfilePath);
            }

            List<ServerTab.ModInfo> sourceMods;
            List<ServerTab.ModInfo> destinationMods;

            try
            {
                sourceMods = JsonConvert.DeserializeObject<List<ServerTab.ModInfo>>(File.ReadAllText(sourceProfilePath)) ?? new List<ServerTab.ModInfo>();
                // The destination is read only in Merge mode, where its mods are kept; in Replace
                // mode a missing or broken destination file is simply overwritten.
                destinationMods = MergeModsRadioButton.IsChecked == true
                    ? JsonConvert.DeserializeObject<List<ServerTab.ModInfo>>(File.ReadAllText(destinationProfilePathLocal)) ?? new List<ServerTab.ModInfo>()
                    : new List<ServerTab.ModInfo>();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to read mod files: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }

            // Merge takes the checked items from the startup list, while Replace copies the list
            // just read from disk.
            if (MergeModsRadioButton.IsChecked == true)
            {
                // With no mod checked this list is empty, so the destination is rewritten with its
                // own mods, only reformatted.
                List<ServerTab.ModInfo> selectedMods = GetSelectedMods();
                destinationMods = CombineMods(selectedMods, destinationMods);
            }
            else
            {
                destinationMods = new List<ServerTab.ModInfo>(sourceMods);
            }

            try
            {
                string jsonData = JsonConvert.SerializeObject(destinationMods, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(destinationProfilePathLocal, jsonData);
                // Written straight to the log without a timestamp, unlike LogMessage.
                LogTextBox.AppendText("Successfully copied mods to " + destinationProfilePathLocal + "\n");
            }
            catch (Exception ex)
            {
                LogTextBox.AppendText("Failed to copy mods to " + destinationProfilePathLocal + ": " + ex.Message + "\n");
                throw;
            }
        }

        /// <summary>
        /// Builds new ModInfo objects from each checked checkbox's Content and Tag and takes
        /// DownloadUrl from the startup list by ProjectId; when no source mod matches, DownloadUrl
        /// is null.
        /// </summary>
        private List<ServerTab.ModInfo> GetSelectedMods()
        {
            return ModsListBox.Items
                .OfType<CheckBox>()
                .Where(cb => cb.IsChecked == true)
                .Select(cb => {
                    var sourceMod = sourceMods
                                    .FirstOrDefault(m => m.ProjectId == cb.Tag.ToString());
                    return new ServerTab.ModInfo
                    {
                        ModName = cb.Content.ToString(),
                        ProjectId = cb.Tag.ToString(),
                        DownloadUrl = sourceMod?.DownloadUrl
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Starts from a copy of the destination list and walks the selected mods in order. A known
        /// ProjectId keeps its place and entry and only gets the new URL; an unknown one is
        /// appended. Example: destination [A url1, B url2] with selected [B url3, C url4] gives [A
        /// url1, B url3, C url4]. ProjectIds are matched case-sensitively, and only the first of
        /// any duplicates is updated.
        /// </summary>
        private List<ServerTab.ModInfo> CombineMods(List<ServerTab.ModInfo> sourceMods, List<ServerTab.ModInfo> destinationMods)
        {
            List<ServerTab.ModInfo> combinedMods = new List<ServerTab.ModInfo>(destinationMods);

            foreach (var sourceMod in sourceMods)
            {
                // The new list holds the same objects, so updating existingMod changes the entry
                // that was deserialized from the destination file.
                var existingMod = combinedMods.FirstOrDefault(mod => mod.ProjectId == sourceMod.ProjectId);

                if (existingMod != null)
                {
                    // URLs are compared ignoring case, so one that differs only in letter case is
                    // left as it is in the destination.
                    if (!string.Equals(existingMod.DownloadUrl, sourceMod.DownloadUrl, StringComparison.OrdinalIgnoreCase))
                    {
                        existingMod.DownloadUrl = sourceMod.DownloadUrl;
                    }
                }
                else
                {
                    combinedMods.Add(sourceMod);
                }
            }

            return combinedMods;
        }
    }
}
