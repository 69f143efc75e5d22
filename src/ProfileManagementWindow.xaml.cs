/*
 * Keeps a list of server profiles (a name plus a server directory) in a JSON file under the user's
 * application-data folder, and lets the user pick, create, copy, move, rename or delete them in a
 * WPF dialog. The constructor loads the list once and binds it to ProfilesComboBox, and
 * SaveProfiles rewrites the whole file after each change. The button handlers switch controls on
 * and off to step the dialog through its new-profile, copy and browse modes; a create or copy
 * button then commits the change. Copy, move, rename and delete also change files on disk: the
 * server directory, its Profile/serverProfil.json, an API_File_Installation.txt list of paths, and
 * SavedTab.json, which records open tabs by profile name. Confirming a selection stores it in
 * SelectedProfile and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Newtonsoft.Json;
using Microsoft.VisualBasic;
using System.Threading.Tasks;

namespace ASADedicatedManager
{
    public partial class ProfileManagementWindow : Window
    {
        /// <summary>
        /// Path of the profile list. LoadProfiles reads it and SaveProfiles overwrites it with the
        /// whole collection.
        /// </summary>
        private readonly string profilesFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager", "profils.json");
        /// <summary>
        /// Set by SelectButton_Click just before the dialog closes with a true result, and cleared
        /// by NewProfileButton_Click. Callers read it after ShowDialog returns.
        /// </summary>
        public Profile SelectedProfile { get; private set; }
        /// <summary>
        /// Guards Dispose(bool) so that its teardown runs at most once.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// In-memory list bound as the combo box's ItemsSource. Because it is an
        /// ObservableCollection, Add and Remove show up in the combo box without rebinding. Dispose
        /// sets it to null.
        /// </summary>
        private ObservableCollection<Profile> profiles;

        /// <summary>
        /// InitializeComponent must come before LoadProfiles, because loading sets ItemsSource and
        /// SelectedIndex on ProfilesComboBox.
        /// </summary>
        public ProfileManagementWindow()
        {
            InitializeComponent();
            LoadProfiles();
            // Closing the window runs Dispose, which unhooks the handlers and empties the profile
            // list.
            this.Closed += ProfileManagementWindow_Closed;
        }

        private void ProfileManagementWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }
        /// <summary>
        /// disposing is true only when called from Dispose(). The finalizer passes false, so
        /// managed objects are never touched from the finalizer thread. Once disposed is set, later
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    this.Closed -= ProfileManagementWindow_Closed;
                    ProfilesComboBox.SelectionChanged -= ProfilesComboBox_SelectionChanged;
                    // Clearing before dropping the reference also empties the bound combo box,
                    // because the collection raises change events.
                    profiles?.Clear();
                    profiles = null;
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The managed teardown has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        ~ProfileManagementWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// A missing file, or JSON that deserializes to null, gives an empty collection. JSON that
        /// cannot be parsed throws, and this method does not catch it, so the exception reaches
        /// whoever constructs the window.
        /// </summary>
        private void LoadProfiles()
        {
            if (System.IO.File.Exists(profilesFilePath))
            {
                string json = System.IO.File.ReadAllText(profilesFilePath);
                profiles = JsonConvert.DeserializeObject<ObservableCollection<Profile>>(json) ?? new ObservableCollection<Profile>();
            }
            else
            {
                profiles = new ObservableCollection<Profile>();
            }
            ProfilesComboBox.ItemsSource = profiles;

            // With at least one profile, the first one is selected. UpdateTextBoxes then fills the
            // name and path boxes directly instead of relying on SelectionChanged.
            if (profiles.Count > 0)
            {
                ProfilesComboBox.SelectedIndex = 0;
                UpdateTextBoxes();
            }
        }

        private void UpdateTextBoxes()
        {
            Profile selectedProfile = ProfilesComboBox.SelectedItem as Profile;
            if (selectedProfile != null)
            {
                ProfileNameTextBox.Text = selectedProfile.Name;
                ProfilePathTextBox.Text = selectedProfile.ServerPath;
            }
        }

        /// <summary>
        /// Serializes the whole collection without indentation and replaces the file. Every add,
        /// remove, rename or move goes through this method.
        /// </summary>
        private void SaveProfiles()
        {
            string json = JsonConvert.SerializeObject(profiles);
            System.IO.File.WriteAllText(profilesFilePath, json);
        }

        /// <summary>
        /// Enters copy mode. The copy button and the option list are shown, the plain create button
        /// is hidden, and the combo box stays enabled so the user can pick the source profile. The
        /// copy button is enabled later, by BrowseButton_Click, once a destination folder is
        /// chosen.
        /// </summary>
        private void CopyProfileButton_Click(object sender, RoutedEventArgs e)
        {
            CreateCopyprofilebutton.Visibility = Visibility.Visible;
            CopyOptionComboBox.Visibility = Visibility.Visible;
            Createprofilebutton.Visibility = Visibility.Hidden;
            ProfileExpander.IsExpanded = true;
            ProfileNameTextBox.Clear();
            ProfilePathTextBox.Clear();
            Createprofilebutton.IsEnabled = false;
            ProfileNameTextBox.IsEnabled = true;
            ProfilBrowsButton.IsEnabled = true;
            Loadprofilebutton.IsEnabled = false;
            Renameprofilebutton.IsEnabled = false;
            Deleteprofilebutton.IsEnabled = false;
            ProfilesComboBox.IsEnabled = true;
        }

        /// <summary>
        /// Enters new-profile mode. The selection and SelectedProfile are cleared, and only the
        /// browse button stays usable. BrowseButton_Click then enables the name box and the Create
        /// button.
        /// </summary>
        private void NewProfileButton_Click(object sender, RoutedEventArgs e)
        {
            CreateCopyprofilebutton.Visibility = Visibility.Hidden;
            CopyOptionComboBox.Visibility = Visibility.Hidden;
            Createprofilebutton.Visibility = Visibility.Visible;
            ProfileExpander.IsExpanded = true;
            ProfileNameTextBox.Clear();
            ProfilePathTextBox.Clear();
            ProfilesComboBox.SelectedIndex = -1;
            SelectedProfile = null;
            Createprofilebutton.IsEnabled = false;
            ProfilBrowsButton.IsEnabled = true;
            Loadprofilebutton.IsEnabled = false;
            Renameprofilebutton.IsEnabled = false;
            Deleteprofilebutton.IsEnabled = false;
            ProfilesComboBox.IsEnabled = false;
            ProfileNameTextBox.IsEnabled = false;
        }

        /// <summary>
        /// Returns the dialog to normal mode and selects the first profile. If the list is not
        /// empty, SelectionChanged refills the text boxes after they are cleared here.
        /// </summary>
        private void CancelNewProfileButton_Click(object sender, RoutedEventArgs e)
        {
            Loadprofilebutton.IsEnabled = true;
            Renameprofilebutton.IsEnabled = true;
            Deleteprofilebutton.IsEnabled = true;
            ProfilesComboBox.IsEnabled = true;
            Createprofilebutton.IsEnabled = false;
            ProfileNameTextBox.IsEnabled = false;
            ProfilBrowsButton.IsEnabled = false;
            ProfileExpander.IsExpanded = false;
            CreateCopyprofilebutton.IsEnabled = false;
            ProfileNameTextBox.Clear();
            ProfilePathTextBox.Clear();
            ProfilesComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// CopyOptionComboBox picks the action. Index 0 copies only the source's Profile subfolder
        /// into a new profile, index 1 copies the whole server directory into a new profile, and
        /// index 2 moves the whole directory and renames the existing profile in place. The input
        /// is checked in order: name and path present, a source selected, the source not open in a
        /// tab, and the new name not already used (ignoring case).
        /// </summary>
        private async void CreateCopyButton_Click(object sender, RoutedEventArgs e)
        {
            string profileName = ProfileNameTextBox.Text;
            string serverPath = ProfilePathTextBox.Text;

            if (string.IsNullOrWhiteSpace(profileName) || string.IsNullOrWhiteSpace(serverPath))
            {
                System.Windows.MessageBox.Show("Please enter both a profile name and a path for the server.", "Missing information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            Profile selectedProfileToCopy = ProfilesComboBox.SelectedItem as Profile;

            if (selectedProfileToCopy == null)
            {
                System.Windows.MessageBox.Show("Please select a profile to update.", "No profile selected", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }
            // The open-tab check runs only when the application's main window is a MainWindow.
            // Otherwise it is skipped.
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow && mainWindow.IsProfileOpenInTab(selectedProfileToCopy.Name))
            {
                System.Windows.MessageBox.Show("This profile is currently open in a tab. Please close the tab before update the profile.", "Profile Open", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // Check for duplicate profile name
            if (profiles.Any(p => p.Name.Equals(profileName, StringComparison.OrdinalIgnoreCase)))
            {
                System.Windows.MessageBox.Show("A profile with this name already exists. Please choose a different name.", "Duplicate profile name", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // The target is the chosen folder plus the profile name. For example, "D:\Servers" and
            // "Island2" give "D:\Servers\Island2". It is created before the copy starts, whichever
            // option is chosen.
            string newProfileFullPath = System.IO.Path.Combine(serverPath, profileName);
            EnsureDirectoryExists(newProfileFullPath);

            // Progress<int> is created on the UI thread, so reports from the Task.Run workers are
            // posted back to it and can touch the controls. The first report makes the bar
            // visible.
            var progressIndicator = new Progress<int>(value =>
            {
                CopyProgressBar.Visibility = Visibility.Visible;
                CopyProgressBar.Value = value;
            });

            try
            {
                string oldName = selectedProfileToCopy.Name;
                string oldServerPath = selectedProfileToCopy.ServerPath;
                string newServerPath = System.IO.Path.Combine(serverPath, profileName);
                // Points at the API file in the new location, so it is read only after the files
                // have arrived there.
                string ApifilePath = System.IO.Path.Combine(newServerPath, "API_File_Installation.txt");

                if (CopyOptionComboBox.SelectedIndex == 2)
                {
                    // Moving the files keeps the same Profile object. Its name and path are
                    // updated afterwards and saved, and tabs saved under the old name are renamed.
                    await Task.Run(() => MoveDirectoryWithProgress(oldServerPath, newProfileFullPath, progressIndicator));
                    selectedProfileToCopy.Name = profileName;
                    selectedProfileToCopy.ServerPath = newServerPath;
                    SaveProfiles();
                    UpdateSavedTabsAfterProfileRenaming(oldName, profileName);
                    UpdateCustomMapPath(oldServerPath, newProfileFullPath);
                    // UpdateCustomMapPath and UpdatePathsInAPITxtFileAsync are async void, so they
                    // are not awaited here. Each one reports its own errors in a message box.
                    UpdatePathsInAPITxtFileAsync(oldServerPath, newProfileFullPath, ApifilePath);
                }
                else if (CopyOptionComboBox.SelectedIndex == 1)
                {
                    // Full copy, leaving out .log and .zip files (see CopyDirectoryWithProgress).
                    // The copied Profile/serverInfo.txt is then deleted so that the new profile
                    // does not carry the source's copy.
                    await Task.Run(() => CopyDirectoryWithProgress(selectedProfileToCopy.ServerPath, newProfileFullPath, progressIndicator));
                    string serverInfoFilePath = System.IO.Path.Combine(newProfileFullPath, "Profile", "serverInfo.txt");
                    if (File.Exists(serverInfoFilePath))
                    {
                        try
                        {
                            File.Delete(serverInfoFilePath);
                        }
                        catch (Exception ex)
                        {
                            // A failed delete is reported, but the new profile is still created.
                            System.Windows.MessageBox.Show("Failed to delete serverInfo.txt: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                    Profile newProfile = new Profile { Name = profileName, ServerPath = newProfileFullPath };
                    profiles.Add(newProfile);
                    SaveProfiles();
                    // Clears the custom map settings in the copy's serverProfil.json. The API file
                    // paths are then moved from the source root to the new root.
                    ResetCustomMapSettings(newProfileFullPath);
                    UpdatePathsInAPITxtFileAsync(oldServerPath, newProfileFullPath, ApifilePath);
                    ProfilesComboBox.ItemsSource = profiles;
                    // Selecting the new profile raises SelectionChanged, which puts its name and
                    // path into the text boxes.
                    ProfilesComboBox.SelectedItem = newProfile;
                }
                else if (CopyOptionComboBox.SelectedIndex == 0)
                {
                    // Only the Profile subfolder is copied. Without it there is nothing to copy,
                    // so no profile is added.
                    string sourceProfileDirPath = System.IO.Path.Combine(selectedProfileToCopy.ServerPath, "Profile");
                    string destinationProfileDirPath = System.IO.Path.Combine(newProfileFullPath, "Profile");

                    if (System.IO.Directory.Exists(sourceProfileDirPath))
                    {
                        await Task.Run(() => CopyDirectoryWithProgress(sourceProfileDirPath, destinationProfileDirPath, progressIndicator));
                        string serverInfoFilePath = System.IO.Path.Combine(newProfileFullPath, "Profile", "serverInfo.txt");
                        if (File.Exists(serverInfoFilePath))
                        {
                            try
                            {
                                File.Delete(serverInfoFilePath);
                            }
                            catch (Exception ex)
                            {
                                System.Windows.MessageBox.Show("Failed to delete serverInfo.txt: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                        }
                        Profile newProfile = new Profile { Name = profileName, ServerPath = newProfileFullPath };
                        profiles.Add(newProfile);
                        SaveProfiles();
                        ResetCustomMapSettings(newProfileFullPath);
                        ProfilesComboBox.ItemsSource = profiles;
                        ProfilesComboBox.SelectedItem = newProfile;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("The source profile directory does not exist.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        // Returning inside the try block still runs the finally block, so the
                        // controls are restored here too.
                        return; // Does not create a new profile if the source profile directory does not exist
                    }
                }

                // Reached after any of the three branches finishes without throwing.
                System.Windows.MessageBox.Show("Profile updated successfully.", "Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error has occurred while copying the profile: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success, after an error, and after the early return. It refreshes the
                // combo box and puts the dialog back in normal mode. Whenever option 2 is
                // selected, the application restarts here.
                RefreshComboBox();
                CopyProgressBar.Visibility = Visibility.Collapsed;
                Loadprofilebutton.IsEnabled = true;
                Renameprofilebutton.IsEnabled = true;
                Deleteprofilebutton.IsEnabled = true;
                ProfilesComboBox.IsEnabled = true;
                ProfileExpander.IsExpanded = false;
                if (CopyOptionComboBox.SelectedIndex == 2)
                {
                    RestartApplication();
                }
            }
        }

        /// <summary>
        /// Tells the user, starts a new instance from the current executable's path
        /// (Environment.ProcessPath), and then shuts down this one.
        /// </summary>
        private void RestartApplication()
        {
            System.Windows.MessageBox.Show("The application will now restart to complete the profile update.", "Restarting", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            System.Diagnostics.Process.Start(Environment.ProcessPath);
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Lists every file under sourceDir recursively, skips .log and .zip (ignoring case), and
        /// copies each file to the same relative path under destinationDir, creating folders as
        /// needed. Files that fail to copy are skipped and are not counted toward the progress.
        /// </summary>
        private void CopyDirectoryWithProgress(string sourceDir, string destinationDir, IProgress<int> progress)
        {
            var files = System.IO.Directory.GetFiles(sourceDir, "*.*", System.IO.SearchOption.AllDirectories).Where(file => !file.EndsWith(".log", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)).ToArray();
            var totalFiles = files.Length;
            var completedFiles = 0;

            foreach (var file in files)
            {
                // sourceDir must not end with a separator, since one extra character is cut for
                // it. For example, source "D:\S\A" and file "D:\S\A\Profile\x.json" give
                // "Profile\x.json".
                var relativePath = file.Substring(sourceDir.Length + 1);
                var destFile = System.IO.Path.Combine(destinationDir, relativePath);

                try
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destFile));
                    System.IO.File.Copy(file, destFile, true); // true pour remplacer le fichier s'il existe déjà
                    completedFiles++;
                    // Percentage of files done, rounded down. For example, 3 of 8 gives 37.5,
                    // reported as 37. With no files the loop never runs, so there is no division
                    // by zero.
                    var progressPercentage = (int)((double)completedFiles / totalFiles * 100);
                    progress.Report(progressPercentage);
                }
                catch (Exception)
                {
                    // this exception could happen when some file are locked, but not relevant for copying the profile
                }
            }
        }

        /// <summary>
        /// Moves the files one by one with File.Move, which also works across volumes, unlike
        /// Directory.Move. It then deletes the emptied source tree. Unlike the copy, there is no
        /// .log or .zip filter here.
        /// </summary>
        private void MoveDirectoryWithProgress(string sourceDir, string destinationDir, IProgress<int> progress)
        {
            if (!System.IO.Directory.Exists(destinationDir))
            {
                System.IO.Directory.CreateDirectory(destinationDir);
            }

            var allFiles = System.IO.Directory.GetFiles(sourceDir, "*.*", System.IO.SearchOption.AllDirectories);
            var totalFiles = allFiles.Length;
            var completedFiles = 0;

            foreach (var file in allFiles)
            {
                // Same relative-path rule as in CopyDirectoryWithProgress: sourceDir must not end
                // with a separator.
                var relativePath = file.Substring(sourceDir.Length + 1);
                var destFile = System.IO.Path.Combine(destinationDir, relativePath);
                var destDir = System.IO.Path.GetDirectoryName(destFile);

                if (!System.IO.Directory.Exists(destDir))
                {
                    System.IO.Directory.CreateDirectory(destDir);
                }

                // File.Move without the overwrite flag throws if the target exists, so an existing
                // file is deleted first.
                if (System.IO.File.Exists(destFile))
                {
                    System.IO.File.Delete(destFile);
                }

                // There is no try block per file. The first failure ends the loop and passes
                // through Task.Run to the caller's await, which shows the error. Files already
                // moved stay in the destination.
                System.IO.File.Move(file, destFile);
                completedFiles++;
                var progressPercentage = (int)((double)completedFiles / totalFiles * 100);
                progress.Report(progressPercentage);
            }

            try
            {
                // Recursive delete of the original folder. If it fails, the user is told, but the
                // moved files stay where they are.
                System.IO.Directory.Delete(sourceDir, true);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Failed to delete the original directory: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates folder/name and its Profile subfolder. modInfos.json and serverProfil.json are
        /// created empty only if they are missing, so existing content is kept. The profile is then
        /// added, saved and selected. Any exception is shown before Add if it happens during folder
        /// or file creation, and the list is left unchanged.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            string profileName = ProfileNameTextBox.Text;
            string serverPath = ProfilePathTextBox.Text;

            if (string.IsNullOrWhiteSpace(profileName))
            {
                System.Windows.MessageBox.Show("Please enter a profile name.", "Missing information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            if (string.IsNullOrWhiteSpace(serverPath))
            {
                System.Windows.MessageBox.Show("Please enter a path for the server.", "Missing information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // Check for duplicate profile name
            if (profiles.Any(p => p.Name.Equals(profileName, StringComparison.OrdinalIgnoreCase)))
            {
                System.Windows.MessageBox.Show("A profile with this name already exists. Please choose a different name.", "Duplicate profile name", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                string mainDirPath = System.IO.Path.Combine(serverPath, profileName);
                EnsureDirectoryExists(mainDirPath);

                // Create Profile subdirectory
                string profileDirPath = System.IO.Path.Combine(mainDirPath, "Profile");
                EnsureDirectoryExists(profileDirPath);

                // Create necessary files in Profile subdirectory
                string modInfosFilePath = System.IO.Path.Combine(profileDirPath, "modInfos.json");
                string serverProfilePath = System.IO.Path.Combine(profileDirPath, "serverProfil.json");

                // InitializeFile never overwrites, so pointing at an existing server folder keeps
                // its files.
                InitializeFile(modInfosFilePath, "");
                InitializeFile(serverProfilePath, "");

                Profile newProfile = new Profile { Name = profileName, ServerPath = mainDirPath };
                profiles.Add(newProfile);
                SaveProfiles();

                // Refresh and select the new profile in the ComboBox
                ProfilesComboBox.ItemsSource = profiles;
                ProfilesComboBox.SelectedItem = newProfile;

                // Disable the button after the profile is added
                Createprofilebutton.IsEnabled = false;
                // Puts the dialog back in normal mode after a successful create.
                ProfileNameTextBox.IsEnabled = false;
                ProfilBrowsButton.IsEnabled = false;
                ProfileNameTextBox.IsEnabled = false;
                Loadprofilebutton.IsEnabled = true;
                Renameprofilebutton.IsEnabled = true;
                Deleteprofilebutton.IsEnabled = true;
                ProfilesComboBox.IsEnabled = true;
                ProfileExpander.IsExpanded = false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error has occurred : " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void EnsureDirectoryExists(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Writes defaultContent only when the file does not exist yet.
        /// </summary>
        private void InitializeFile(string filePath, string defaultContent)
        {
            if (!System.IO.File.Exists(filePath))
            {
                System.IO.File.WriteAllText(filePath, defaultContent);
            }
        }

        /// <summary>
        /// Setting DialogResult also closes a window shown with ShowDialog, and WPF allows it only
        /// in that case.
        /// </summary>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedProfile = ProfilesComboBox.SelectedItem as Profile;
            if (SelectedProfile != null)
            {
                DialogResult = true;
                Close();
            }
            else
            {
                System.Windows.MessageBox.Show("No profile selected.", "Missing information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Refuses when the profile is open in a tab. Otherwise it asks for confirmation, deletes
        /// the whole server directory, removes the profile, saves the list, and removes the
        /// profile's saved tabs.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            Profile selectedProfile = ProfilesComboBox.SelectedItem as Profile;
            if (selectedProfile != null)
            {
                // Check if the profile is currently open in a tab
                if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow && mainWindow.IsProfileOpenInTab(selectedProfile.Name))
                {
                    System.Windows.MessageBox.Show("This profile is currently open in a tab. Please close the tab before deleting the profile.", "Profile Open", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    return;
                }
                // Path.Combine with a single argument returns that argument, so this is the
                // profile's ServerPath.
                string profileDirectoryPath = System.IO.Path.Combine(selectedProfile.ServerPath);
                // Paths of config files
                string gameIniPath = System.IO.Path.Combine(selectedProfile.ServerPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
                string gameUserSettingsIniPath = System.IO.Path.Combine(selectedProfile.ServerPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");

                // Remove the Read-Only attribute if it is set
                RemoveReadOnlyAttribute(gameIniPath);
                // A recursive Directory.Delete throws on read-only files, so these two config
                // files are cleared first. This happens before the confirmation prompt.
                RemoveReadOnlyAttribute(gameUserSettingsIniPath);

                if (System.Windows.MessageBox.Show("Are you sure you want to delete this profile and its associated directory: " + profileDirectoryPath + Environment.NewLine + Environment.NewLine + "WARNING THIS WILL DELETE ALL FILES FROM YOUR SERVER PLEASE CONFIRM !", "Confirm Deletion", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
                {
                    try
                    {
                        if (System.IO.Directory.Exists(profileDirectoryPath))
                        {
                            // If this throws, the catch shows the error and the profile stays in
                            // the list, because the remove comes after the delete.
                            System.IO.Directory.Delete(profileDirectoryPath, true); // Delete the directory and all its contents
                        }

                        profiles.Remove(selectedProfile);
                        SaveProfiles();
                        // Update the SavedTab.json to remove the deleted profile's tab
                        UpdateSavedTabsAfterProfileDeletion(selectedProfile.Name);

                        // Clear text boxes
                        ProfilePathTextBox.Clear();
                        ProfileNameTextBox.Clear();
                        // Selects the first remaining profile, which refills the text boxes that
                        // were just cleared.
                        ProfilesComboBox.SelectedIndex = 0;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("An error occurred while trying to delete the profile directory: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("No profile selected.", "Missing information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Clears only the ReadOnly bit and keeps the other attributes. A missing file does
        /// nothing, and any error is swallowed.
        /// </summary>
        public void RemoveReadOnlyAttribute(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Reads SavedTab.json as a list of MainWindow.TabData, drops every tab whose ProfileName
        /// matches exactly (case-sensitive), and writes the file back indented. If the file is
        /// missing or the JSON is null, nothing is written. Exceptions are not caught here.
        /// </summary>
        private void UpdateSavedTabsAfterProfileDeletion(string profileName)
        {
            string savedTabsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager", "SavedTab.json");

            if (System.IO.File.Exists(savedTabsPath))
            {
                string json = System.IO.File.ReadAllText(savedTabsPath);
                var savedTabs = JsonConvert.DeserializeObject<List<MainWindow.TabData>>(json);

                if (savedTabs != null)
                {
                    savedTabs.RemoveAll(tab => tab.ProfileName == profileName);
                    json = JsonConvert.SerializeObject(savedTabs, Formatting.Indented);
                    System.IO.File.WriteAllText(savedTabsPath, json);
                }
            }
        }

        /// <summary>
        /// On OK with a non-blank folder, the path box is filled, browsing is disabled, and the
        /// name box and both create buttons are enabled (only the visible one can be clicked). The
        /// combo box is locked so the source profile cannot change after the destination is chosen.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    ProfileNameTextBox.Clear();
                    ProfilePathTextBox.Text = dialog.SelectedPath;
                    ProfilBrowsButton.IsEnabled = false;
                    Createprofilebutton.IsEnabled = true;
                    ProfileNameTextBox.IsEnabled = true;
                    CreateCopyprofilebutton.IsEnabled = true;
                    ProfilesComboBox.IsEnabled = false;
                }
                else
                {
                    // Cancelling the dialog keeps the combo box enabled only in copy mode, where
                    // the source profile is still to be picked.
                    ProfilesComboBox.IsEnabled = CreateCopyprofilebutton.Visibility == Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// A null selection leaves the text boxes as they are.
        /// </summary>
        private void ProfilesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Profile selectedProfile = ProfilesComboBox.SelectedItem as Profile;
            if (selectedProfile != null)
            {
                ProfileNameTextBox.Text = selectedProfile.Name;
                ProfilePathTextBox.Text = selectedProfile.ServerPath;
            }
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Renames both the profile and its folder. The new folder sits under the same parent:
        /// "D:\S\Island" renamed to "Ragna" becomes "D:\S\Ragna". The saved data is updated first
        /// and the folder is moved last. If any step throws, the catch reverses the name, the path,
        /// the saved list, the tab names, the map path and the API file.
        /// </summary>
        private void RenameProfileButton_Click(object sender, RoutedEventArgs e)
        {
            Profile selectedProfile = ProfilesComboBox.SelectedItem as Profile;
            if (selectedProfile == null)
            {
                System.Windows.MessageBox.Show("Please select a profile to rename.", "No profile selected", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow && mainWindow.IsProfileOpenInTab(selectedProfile.Name))
            {
                System.Windows.MessageBox.Show("This profile is currently open in a tab. Please close the tab before renaming the profile.", "Profile Open", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }


            // Prompt the user to enter the new name
            string newName = PromptForNewName(selectedProfile.Name);


            // The same-name test is case-sensitive, and the duplicate test below leaves the profile
            // itself out, so a rename that only changes case goes through.
            if (string.IsNullOrEmpty(newName) || newName == selectedProfile.Name)
            {
                System.Windows.MessageBox.Show("No name entered or same name provided. Please enter a valid and new profile name.", "Invalid Name", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // Compares without case against every profile except the one being renamed.
            if (profiles.Any(p => p != selectedProfile && p.Name.Equals(newName, StringComparison.OrdinalIgnoreCase)))
            {
                System.Windows.MessageBox.Show("A profile with this name already exists. Please choose a different name.", "Duplicate Name", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }
            string oldProfilePath = selectedProfile.ServerPath;
            string newProfilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(oldProfilePath), newName);

            string oldName = selectedProfile.Name;
            selectedProfile.Name = newName;
            selectedProfile.ServerPath = newProfilePath;
            string ApifilePath = System.IO.Path.Combine(newProfilePath, "API_File_Installation.txt");

            try
            {
                SaveProfiles();
                UpdateSavedTabsAfterProfileRenaming(oldName, newName);
                RefreshComboBox();

                // Directory.Move only works within one volume, and it fails if files in the folder
                // are in use. The catch block's message to the user covers that case.
                System.IO.Directory.Move(oldProfilePath, newProfilePath);

                UpdateCustomMapPath(oldProfilePath, newProfilePath);
                UpdatePathsInAPITxtFileAsync(oldProfilePath, newProfilePath, ApifilePath);
                System.Windows.MessageBox.Show("Profile name and directory updated successfully.", "Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                // On success the application restarts, so everything reloads with the new name and
                // path.
                RestartApplication();
            }
            catch (Exception ex)
            {
                // Reverting calls the same helpers with old and new swapped.
                selectedProfile.Name = oldName;
                selectedProfile.ServerPath = oldProfilePath;
                SaveProfiles();
                RefreshComboBox();
                UpdateSavedTabsAfterProfileRenaming(newName, oldName);
                UpdateCustomMapPath(newProfilePath, oldProfilePath);
                UpdatePathsInAPITxtFileAsync(newProfilePath, oldProfilePath, ApifilePath);

                System.Windows.MessageBox.Show("Failed to rename the profile directory ! Be sure to have closed the folder or files inside if the problem persists, restart the computer and try again. Error: " + ex.Message, "I/O Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes the combo box rebuild its items, so a changed
        /// Name is shown. Rebinding clears the selection, so the selection is saved first and
        /// restored afterwards.
        /// </summary>
        private void RefreshComboBox()
        {
            // Ensure the ComboBox is updated to show the new name
            var currentSelection = ProfilesComboBox.SelectedItem;
            ProfilesComboBox.ItemsSource = null; // Reset the ItemsSource
            ProfilesComboBox.ItemsSource = profiles; // Rebind the ItemsSource
            ProfilesComboBox.SelectedItem = currentSelection; // Restore the selection
        }

        /// <summary>
        /// The Visual Basic InputBox returns an empty string when the user cancels. The caller's
        /// IsNullOrEmpty check handles that.
        /// </summary>
        private string PromptForNewName(string currentName)
        {
            return Microsoft.VisualBasic.Interaction.InputBox("Enter new profile name:", "Rename Profile", currentName);
        }

        /// <summary>
        /// Renames the ProfileName of every saved tab that exactly matches oldName
        /// (case-sensitive), then rewrites the file indented. A missing file or null JSON leaves it
        /// untouched. It is also called with the arguments swapped to undo a rename.
        /// </summary>
        private void UpdateSavedTabsAfterProfileRenaming(string oldName, string newName)
        {
            string savedTabsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager", "SavedTab.json");

            if (System.IO.File.Exists(savedTabsPath))
            {
                string json = System.IO.File.ReadAllText(savedTabsPath);
                var savedTabs = JsonConvert.DeserializeObject<List<MainWindow.TabData>>(json);

                if (savedTabs != null)
                {
                    foreach (var tab in savedTabs)
                    {
                        if (tab.ProfileName == oldName)
                        {
                            tab.ProfileName = newName;
                        }
                    }

                    json = JsonConvert.SerializeObject(savedTabs, Formatting.Indented);
                    System.IO.File.WriteAllText(savedTabsPath, json);
                }
            }
        }

        /// <summary>
        /// Reads Profile/serverProfil.json under the new root as a dynamic JObject. If CutomMapPath
        /// starts with the old root (ignoring case), that prefix is replaced with the new one. For
        /// example, old "D:\S\Island", new "D:\S\Ragna" and value "D:\S\Island\Maps\m" give
        /// "D:\S\Ragna\Maps\m". A file created empty deserializes to null, so the null-conditional
        /// read gives null and the method returns without writing.
        /// </summary>
        private async void UpdateCustomMapPath(string oldProfileFullPath, string newProfileFullPath)
        {
            string configFilePath = System.IO.Path.Combine(newProfileFullPath, "Profile", "serverProfil.json");

            if (!System.IO.File.Exists(configFilePath))
            {
                System.Windows.MessageBox.Show("Configuration file not found at path: " + configFilePath, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            try
            {
                // Read the JSON file
                string jsonContent;
                using (var reader = new StreamReader(configFilePath))
                {
                    jsonContent = await reader.ReadToEndAsync();
                }

                // Deserialize JSON content
                dynamic config = JsonConvert.DeserializeObject(jsonContent);

                // Verify and update the CutomMapPath 
                string currentCustomMapPath = config?.CutomMapPath;

                // A blank or absent CutomMapPath has nothing to rebase, so the file is left
                // untouched.
                if (string.IsNullOrWhiteSpace(currentCustomMapPath))
                {
                    return; // Quit the method if the path is null or empty
                }

                if (currentCustomMapPath.StartsWith(oldProfileFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    string updatedCustomMapPath = newProfileFullPath + currentCustomMapPath.Substring(oldProfileFullPath.Length);
                    config.CutomMapPath = updatedCustomMapPath;

                    // Serialize the updated configuration to JSON
                    string updatedJsonContent = JsonConvert.SerializeObject(config, Formatting.Indented);

                    // Write the updated JSON back to the file
                    using (var writer = new StreamWriter(configFilePath, false))
                    {
                        await writer.WriteAsync(updatedJsonContent);
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred while updating CustomMapPath: " + ex.Message, "Erreur", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rewrites every line that starts with the old root (ignoring case) so that it starts with
        /// the new root, and keeps all other lines. A missing file means there is nothing to
        /// update. The whole file is read into memory before the writer opens it, because a
        /// StreamWriter with append set to false empties the file.
        /// </summary>
        private async void UpdatePathsInAPITxtFileAsync(string oldProfileFullPath, string newProfileFullPath, string txtFilePath)
        {
            if (!System.IO.File.Exists(txtFilePath))
            {
                //no api installed
                return;
            }

            try
            {
                List<string> lines = new List<string>();

                // Read the existing file content
                using (var reader = new StreamReader(txtFilePath))
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Update paths if they start with the old profile path
                        if (line.StartsWith(oldProfileFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            line = newProfileFullPath + line.Substring(oldProfileFullPath.Length);
                        }
                        lines.Add(line);
                    }
                }

                // Write the updated lines back to the file
                using (var writer = new StreamWriter(txtFilePath, false))
                {
                    foreach (var line in lines)
                    {
                        await writer.WriteLineAsync(line);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred while updating API uninstall file paths: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Sets CutomMapPath to an empty string and CutomMapActivated to false in the new profile's
        /// serverProfil.json, so the copy does not take over the source's custom map. An empty file
        /// deserializes to null, so the first assignment throws and the error box is shown. A
        /// missing file is reported and nothing is written.
        /// </summary>
        private async void ResetCustomMapSettings(string newProfileFullPath)
        {
            string configFilePath = System.IO.Path.Combine(newProfileFullPath, "Profile", "serverProfil.json");

            if (!System.IO.File.Exists(configFilePath))
            {
                System.Windows.MessageBox.Show("Configuration file not found at path: " + configFilePath, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            try
            {
                // Read the JSON file
                string jsonContent;
                using (var reader = new StreamReader(configFilePath))
                {
                    jsonContent = await reader.ReadToEndAsync();
                }

                // Deserialize JSON content
                dynamic config = JsonConvert.DeserializeObject(jsonContent);

                // Reset CustomMapPath and CustomMapActivated
                config.CutomMapPath = "";
                config.CutomMapActivated = false;

                // Serialize the updated configuration to JSON
                string updatedJsonContent = JsonConvert.SerializeObject(config, Formatting.Indented);

                // Write the updated JSON back to the file
                using (var writer = new StreamWriter(configFilePath, false))
                {
                    await writer.WriteAsync(updatedJsonContent);
                }

                System.Windows.MessageBox.Show("CustomMap settings have been reset successfully.", "Success", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred while resetting CustomMap settings: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
