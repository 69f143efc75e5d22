/*
 * Manages the map folders and mod list behind a WPF server tab. Map folders sit under the
 * directory returned by GetMapDirectoryPath, and each holds one empty .ark file. The grid lists
 * them by creation time. A fixed set of official map folders can be recreated but never deleted.
 * Mods are fetched from the configured mod search service with the decrypted token appended to
 * each request, and the results fill AvailableMods. Mods the user adds go into modInfos, whose
 * order and flags build the -mods and -passivemods arguments, and each change to modInfos that is
 * kept is written back with SaveData.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    public partial class ServerTab
    {
        /// <summary>
        /// Creates a new custom map as a folder plus an empty .ark file of the given name, for
        /// example folder "MyMap" and file "MyMap" giving MyMap\MyMap.ark. It then refreshes the
        /// map grid and the folder combo box.
        /// </summary>
        private void AddMapButton_Click(object sender, RoutedEventArgs e)
        {
            string folderName = AddMapFolderTextBox.Text;
            string fileName = AddMapFileTextBox.Text;

            // Both fields are required, because the folder and the file are created together.
            if (string.IsNullOrWhiteSpace(folderName) || string.IsNullOrWhiteSpace(fileName))
            {
                MessageBox.Show("Please enter both a folder name and a file name.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The check ignores case, so "map.ARK" is kept as typed while "map" becomes "map.ark".
            if (!fileName.EndsWith(".ark", StringComparison.OrdinalIgnoreCase))
            {
                fileName += ".ark";
            }

            string basePath = GetMapDirectoryPath();
            string folderPath = Path.Combine(basePath, folderName);

            try
            {
                // An existing folder is refused outright rather than reused, so an existing map's
                // contents are never touched.
                if (Directory.Exists(folderPath))
                {
                    MessageBox.Show($"The folder '{folderName}' already exists.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                string filePath = Path.Combine(folderPath, fileName);
                if (File.Exists(filePath))
                {
                    MessageBox.Show($"The file '{fileName}' already exists in the folder '{folderName}'.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The folder is created before the file because File.Create needs its parent
                // directory to exist.
                Directory.CreateDirectory(folderPath);

                // The using disposes the stream at once, leaving a zero-length file that is not
                // held open.
                using (File.Create(filePath))
                {
                    // File is created
                }

                // The grid is refreshed first, then the combo box is reloaded with the new folder
                // name passed in.
                ListDirectories();

                LoadFoldersIntoComboBox(folderName);
            }
            catch (IOException ioEx)
            {
                MessageBox.Show($"An I/O error occurred: {ioEx.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (UnauthorizedAccessException accessEx)
            {
                MessageBox.Show($"Access denied: {accessEx.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Rebuilds CustomMapDataGrid from the subfolders of the map directory, skipping the
        /// "Full_Serveur_Backup" folder, ordered oldest first by creation time. If the directory
        /// does not exist, the grid is left as it was.
        /// </summary>
        private void ListDirectories()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                if (!Directory.Exists(basePath))
                {
                    return;
                }

                var directoryInfo = new DirectoryInfo(basePath);
                var directories = directoryInfo.GetDirectories()
                                               .Where(d => d.Name != "Full_Serveur_Backup")
                                               .Select(d => new FolderInfo
                                               {
                                                   Name = d.Name,
                                                   CreationDate = d.CreationTime
                                               })
                                               .OrderBy(d => d.CreationDate)
                                               .ToList();

                // The list is rebuilt on each call and the grid gets a new ItemsSource, so it
                // shows a fresh snapshot of the disk.
                CustomMapDataGrid.ItemsSource = directories;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Deletes each selected map folder and its contents after one Yes/No confirmation. The six
        /// official map folder names are refused, compared without case.
        /// </summary>
        private void DeleteMapButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a list first, because the grid is refreshed after the
            // loop and its selection would change.
            List<FolderInfo> selectedFiles = CustomMapDataGrid.SelectedItems.Cast<FolderInfo>().ToList();
            if (selectedFiles.Count > 0)
            {
                var result = MessageBox.Show("Are you sure you want to delete the selected folders?", "Delete Confirmation", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (FolderInfo folder in selectedFiles)
                    {
                        // Only these six names are protected. Any other folder, including one with
                        // a similar name, is deleted recursively.
                        if (folder.Name.Equals("TheIsland_WP", StringComparison.OrdinalIgnoreCase) ||
                            folder.Name.Equals("ScorchedEarth_WP", StringComparison.OrdinalIgnoreCase) ||
                            folder.Name.Equals("BobsMissions", StringComparison.OrdinalIgnoreCase) ||
                            folder.Name.Equals("TheCenter_WP", StringComparison.OrdinalIgnoreCase) ||
                            folder.Name.Equals("Aberration_WP", StringComparison.OrdinalIgnoreCase) ||
                            folder.Name.Equals("Extinction_WP", StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show($"The folder '{folder.Name}' cannot be deleted. It is impossible to delete folders of official maps.", "Operation Not Allowed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            string folderPath = Path.Combine(GetMapDirectoryPath(), folder.Name);
                            try
                            {
                                // Passing true removes the folder together with its .ark file. An
                                // I/O or access error is shown for that folder, and the loop moves
                                // on to the others.
                                Directory.Delete(folderPath, true);
                            }
                            catch (IOException ioEx)
                            {
                                MessageBox.Show("Error deleting folder: " + ioEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            catch (UnauthorizedAccessException accessEx)
                            {
                                MessageBox.Show("Access denied: " + accessEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                    // These three steps run once, after all deletions: refresh the grid, reload
                    // the combo box with an empty name, then call RestoreMapFile.
                    ListDirectories();
                    LoadFoldersIntoComboBox("");
                    RestoreMapFile();
                }
            }
            else
            {
                MessageBox.Show("Please select a map file to delete.", "No Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Opens the map directory in Windows Explorer, or reports the path when it is missing.
        /// </summary>
        private void OpenMapFolderButton_Click(object sender, RoutedEventArgs e)
        {
            string basePath = GetMapDirectoryPath();
            if (Directory.Exists(basePath))
            {
                Process.Start("explorer.exe", basePath);
            }
            else
            {
                MessageBox.Show($"The directory '{basePath}' does not exist.", "Directory Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Runs on every text change and saves the custom map path straight into the "serverProfil"
        /// profile, so no separate save step is needed.
        /// </summary>
        private void CustomMapPathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The activation checkbox can be used only while the path holds something other than
            // whitespace.
            CustomMapActivatedCheckBox.IsEnabled = !string.IsNullOrWhiteSpace(CustomMapPathTextBox.Text);
            try
            {
                // If no profile exists yet, a new one is created, so the first edit also creates
                // the profile.
                UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                profile.CutomMapPath = CustomMapPathTextBox.Text;
                profileManager.SaveProfile(profile, "serverProfil");
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while saving the custom map path: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Recreates the ScorchedEarth_WP folder and an empty ScorchedEarth_WP.ark file when they
        /// are missing. Existing files are left untouched, and any error is swallowed so startup
        /// goes on.
        /// </summary>
        private void EnsureScorchedEarthMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string scorchedEarthFolder = Path.Combine(basePath, "ScorchedEarth_WP");
                if (!Directory.Exists(scorchedEarthFolder))
                {
                    Directory.CreateDirectory(scorchedEarthFolder);
                }

                string scorchedEarthFile = Path.Combine(scorchedEarthFolder, "ScorchedEarth_WP.ark");
                if (!File.Exists(scorchedEarthFile))
                {
                    using (File.Create(scorchedEarthFile))
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same pattern for TheIsland_WP: create the folder and the empty .ark file only if
        /// missing, and ignore errors.
        /// </summary>
        private void EnsureTheIslandMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string theIslandFolder = Path.Combine(basePath, "TheIsland_WP");
                if (!Directory.Exists(theIslandFolder))
                {
                    Directory.CreateDirectory(theIslandFolder);
                }

                string theIslandFile = Path.Combine(theIslandFolder, "TheIsland_WP.ark");
                if (!File.Exists(theIslandFile))
                {
                    using (File.Create(theIslandFile))
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same pattern for TheCenter_WP: the folder and the empty TheCenter_WP.ark are created
        /// only if absent, and errors are ignored.
        /// </summary>
        private void EnsureTheCenterMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string theCenterFolder = Path.Combine(basePath, "TheCenter_WP");
                if (!Directory.Exists(theCenterFolder))
                {
                    Directory.CreateDirectory(theCenterFolder);
                }

                string theCenterFile = Path.Combine(theCenterFolder, "TheCenter_WP.ark");
                if (!File.Exists(theCenterFile))
                {
                    using (File.Create(theCenterFile))
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes sure the BobsMissions map exists. Unlike the other maps, its folder is
        /// "BobsMissions" while its file keeps the _WP suffix.
        /// </summary>
        private void EnsureBobsMissionsMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string bobsMissionsFolder = Path.Combine(basePath, "BobsMissions");
                string unwantedFolder = Path.Combine(basePath, "BobsMissions_WP");

                // A folder named "BobsMissions_WP" is deleted with its contents before the
                // expected folder is made, so only the unsuffixed folder remains.
                if (Directory.Exists(unwantedFolder))
                {
                    Directory.Delete(unwantedFolder, true);
                }

                if (!Directory.Exists(bobsMissionsFolder))
                {
                    Directory.CreateDirectory(bobsMissionsFolder);
                }

                string bobsMissionsFile = Path.Combine(bobsMissionsFolder, "BobsMissions_WP.ark");
                if (!File.Exists(bobsMissionsFile))
                {
                    using (File.Create(bobsMissionsFile))
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same pattern for Aberration_WP: create the folder and empty .ark file only when absent,
        /// and ignore errors.
        /// </summary>
        private void EnsureAberrationMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string aberrationFolder = Path.Combine(basePath, "Aberration_WP");
                if (!Directory.Exists(aberrationFolder))
                {
                    Directory.CreateDirectory(aberrationFolder);
                }

                string aberrationFile = Path.Combine(aberrationFolder, "Aberration_WP.ark");
                if (!File.Exists(aberrationFile))
                {
                    using (File.Create(aberrationFile))
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern for Extinction_WP. Here a failure is written to the console instead of
        /// being silently dropped.
        /// </summary>
        private void EnsureExtinctionMapExists()
        {
            try
            {
                string basePath = GetMapDirectoryPath();
                string extinctionFolder = Path.Combine(basePath, "Extinction_WP");
                if (!Directory.Exists(extinctionFolder))
                {
                    Directory.CreateDirectory(extinctionFolder);
                }

                string extinctionFile = Path.Combine(extinctionFolder, "Extinction_WP.ark");
                if (!File.Exists(extinctionFile))
                {
                    using (File.Create(extinctionFile))
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred: {ex.Message}");
            }
        }
        /// <summary>
        /// Loads the first page of mods with no search filter, first collapsing the expanders whose
        /// auto-close boxes are ticked.
        /// </summary>
        private async void FetchModsButton_Click(object sender, RoutedEventArgs e)
        {
            if (AutoCloseServerManagementCheckBox.IsChecked == true)
            {
                ServerManagementExpander.IsExpanded = false;
            }
            if (AutoCloseSearchModsCheckBox.IsChecked == true)
            {
                SearchModstExpander.IsExpanded = false;
            }

            // The page is reset before fetching, because FetchPopularModsAsync computes its offset
            // from currentPage.
            currentPage = 1;
            await FetchPopularModsAsync();
        }
        /// <summary>
        /// Starts a filtered search from page 1 with the trimmed text, after the same optional
        /// collapsing of the expanders.
        /// </summary>
        private async void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if (AutoCloseServerManagementCheckBox.IsChecked == true)
            {
                ServerManagementExpander.IsExpanded = false;
            }
            if (AutoCloseSearchModsCheckBox.IsChecked == true)
            {
                SearchModstExpander.IsExpanded = false;
            }

            currentPage = 1;

            string searchTerm = SearchTextBox.Text.Trim();
            await FetchPopularModsAsync(searchTerm);
        }
        /// <summary>
        /// Returns to the unfiltered first page. It clears both the search text and the mod id, and
        /// disables Previous until the fetch sets it again.
        /// </summary>
        private async void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            SearchModstExpander.IsExpanded = true;

            SearchTextBox.Text = string.Empty;
            ModIdTextBox.Text = string.Empty;
            currentPage = 1;
            PreviousPageButton.IsEnabled = false;

            await FetchPopularModsAsync();
        }
        /// <summary>
        /// Fetches one page of mods from the search service and replaces AvailableMods with the
        /// results, then updates the page label and the pager buttons. The page size comes from
        /// MaxmodsComboBox, the sort field from SortComboBox's Tag, and the offset from
        /// currentPage. Errors are shown in a message box and leave the current list in place.
        /// </summary>
        private async Task FetchPopularModsAsync(string searchTerm = null)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");

                    var comboBoxItem = (ComboBoxItem)MaxmodsComboBox.SelectedItem;
                    // The selected combo item's text is parsed as the page size, so each item's
                    // content must be a number.
                    int pageSize = int.Parse(comboBoxItem.Content.ToString());
                    // The offset counts from zero. For example, page 3 with a page size of 20
                    // gives index 40.
                    int index = (currentPage - 1) * pageSize;

                    // The offset is clamped so that offset plus page size never goes past
                    // maxIndex. With a page size of 50 and maxIndex 10000, page 202 gives 10050,
                    // which is pulled back to 9950, so pages past the limit show the last allowed
                    // window again.
                    if (index + pageSize > maxIndex)
                    {
                        index = maxIndex - pageSize;
                        // This guards the case where the page size is larger than maxIndex, which
                        // would otherwise give a negative offset.
                        if (index < 0) index = 0;
                    }

                    var selectedSortItem = (ComboBoxItem)SortComboBox.SelectedItem;
                    string sortField = selectedSortItem.Tag.ToString();

                    string authToken = GetDecryptedAuthToken();

                    // The game id, sort, page size, offset and token are always sent. Results are
                    // always sorted in descending order of the chosen field.
                    var urlBuilder = new StringBuilder($"{Properties.Settings.Default.ModSearchServiceUrl}/curseforge-api/mods/search?gameId=83374");
                    urlBuilder.Append("&sortField=" + sortField);
                    urlBuilder.Append("&sortOrder=desc");
                    urlBuilder.Append($"&pageSize={pageSize}");
                    urlBuilder.Append($"&index={index}");
                    urlBuilder.Append("&token=" + authToken);

                    // Only a non-empty term adds a searchFilter, and it is URL-escaped so spaces
                    // and symbols survive the query string.
                    if (!string.IsNullOrEmpty(searchTerm))
                    {
                        string encodedSearchTerm = Uri.EscapeDataString(searchTerm);
                        urlBuilder.Append("&searchFilter=" + encodedSearchTerm);
                    }

                    string url = urlBuilder.ToString();

                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<List<Mod>>>(result);

                        // The previous page is cleared only after a successful response, so a
                        // failed call keeps the old results on screen.
                        AvailableMods.Clear();
                        foreach (var mod in apiResponse.Data)
                        {
                            // Logo and Links may be missing, so the null-conditional reads leave
                            // ImageUrl or Url null instead of throwing. The download URL is built
                            // from the slug and id.
                            AvailableMods.Add(new ModInfo
                            {
                                ModName = mod.Name,
                                ProjectId = mod.Id.ToString(),
                                DownloadUrl = $"https://www.curseforge.com/ark-survival-ascended/mods/{mod.Slug}/download/{mod.Id}",
                                Summary = mod.Summary,
                                ImageUrl = mod.Logo?.Url,
                                Url = mod.Links?.WebsiteUrl
                            });
                        }

                        int totalCount = apiResponse.Pagination.TotalCount;
                        // The page count is rounded up, so 123 results at 50 per page give 3
                        // pages.
                        int totalPages = (int)Math.Ceiling((double)totalCount / pageSize);

                        PageNumberTextBlock.Text = $"Page {currentPage} sur {totalPages}";
                        this.Dispatcher.Invoke(() =>
                        {
                            // Paging in either direction also requires isPremium, so when it is
                            // false both buttons stay disabled whatever the page.
                            PreviousPageButton.IsEnabled = currentPage > 1 && isPremium;
                            NextPageButton.IsEnabled = currentPage < totalPages && isPremium;
                        });
                    }
                    else
                    {
                        MessageBox.Show("API Error: " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error calling the API: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up a single mod by its id. Both expanders are collapsed first, and the search
        /// expander is reopened if the id box is empty.
        /// </summary>
        private async void ModIdSearchButton_Click(object sender, RoutedEventArgs e)
        {
            ServerManagementExpander.IsExpanded = false;
            SearchModstExpander.IsExpanded = false;

            string modId = ModIdTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(modId))
            {
                await GetModByIdAsync(modId);
            }
            else
            {
                SearchModstExpander.IsExpanded = true;
                MessageBox.Show("Please enter a Mod ID.");
            }
        }
        /// <summary>
        /// Moves forward one page and keeps the current search text, so paging stays within the
        /// same filter.
        /// </summary>
        private async void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            currentPage++;
            await FetchPopularModsAsync(SearchTextBox.Text.Trim());
        }
        /// <summary>
        /// Goes back one page only from page 2 or later, so currentPage never drops below 1 and no
        /// request is sent on page 1.
        /// </summary>
        private async void PreviousPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage > 1)
            {
                currentPage--;
                await FetchPopularModsAsync(SearchTextBox.Text.Trim());
            }
        }
        /// <summary>
        /// Fetches one mod by id and, if found, replaces AvailableMods with just that mod, using
        /// the same field mapping as the search.
        /// </summary>
        private async Task GetModByIdAsync(string modId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string authToken = GetDecryptedAuthToken();
                    string url = $"{Properties.Settings.Default.ModSearchServiceUrl}/curseforge-api/mods/" + modId + "?token=" + authToken;
                    HttpResponseMessage response = await client.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        var apiResponse = JsonConvert.DeserializeObject<ApiResponse<Mod>>(result);

                        // A successful HTTP status can still carry no data, which is reported as
                        // "Mod not found." and leaves the list unchanged.
                        if (apiResponse != null && apiResponse.Data != null)
                        {
                            var mod = apiResponse.Data;
                            AvailableMods.Clear();
                            AvailableMods.Add(new ModInfo
                            {
                                ModName = mod.Name,
                                ProjectId = mod.Id.ToString(),
                                DownloadUrl = $"https://www.curseforge.com/ark-survival-ascended/mods/{mod.Slug}/download/{mod.Id}",
                                Summary = mod.Summary,
                                ImageUrl = mod.Logo?.Url,
                                Url = mod.Links?.WebsiteUrl
                            });
                        }
                        else
                        {
                            MessageBox.Show("Mod not found.");
                        }
                    }
                    else
                    {
                        MessageBox.Show("API Error: " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error calling the API: " + ex.Message);
            }
        }
        /// <summary>
        /// Decrypts the stored EncryptedAuthToken each time it is called. The token is not cached;
        /// both request methods call this for each request.
        /// </summary>
        private string GetDecryptedAuthToken()
        {
            string encryptedAuthToken = EncryptedAuthToken;
            string decryptedToken = EncryptionHelper.Decrypt(encryptedAuthToken);
            return decryptedToken;
        }
        /// <summary>
        /// Opens a URL with the shell, so the system's default handler opens it. An empty or null
        /// URL is reported instead of being started.
        /// </summary>
        private void OpenModUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to open link: " + ex.Message);
                }
            }
            else
            {
                MessageBox.Show("The URL is empty or null.");
            }
        }
        /// <summary>
        /// Adds a mod to modInfos unless one with the same ProjectId is already there, then saves
        /// the whole list. The comparison is exact string equality on the id.
        /// </summary>
        private void AddModToDataGrid(ModInfo mod)
        {
            if (!modInfos.Any(m => m.ProjectId == mod.ProjectId))
            {
                modInfos.Add(mod);
                SaveData(modInfos);
                MessageBox.Show("Mod '" + mod.ModName + "' has been added");
            }
            else
            {
                MessageBox.Show("Mod '" + mod.ModName + "' is already present.");
            }
        }
        /// <summary>
        /// The mod to add comes from the clicked button's Tag. A sender that is not a Button, or a
        /// Tag that is not a ModInfo, falls through to the prompt.
        /// </summary>
        private void AddModButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var mod = button.Tag as ModInfo;
                if (mod != null)
                {
                    AddModToDataGrid(mod);
                    return;
                }
            }
            MessageBox.Show("Select a mod to add.");
        }
        /// <summary>
        /// Moves the selected mod up one place. The bounds check in MoveSelectedItem makes this a
        /// no-op for the first row.
        /// </summary>
        private void MoveItemUp_Click(object sender, RoutedEventArgs e)
        {
            if (modDataGrid.SelectedItem == null)
            {
                ShowMessageModAuto("Please select a mod to move.", false);
                return;
            }
            MoveSelectedItem(-1);
        }
        /// <summary>
        /// Moves the selected mod down one place. It does nothing for the last row.
        /// </summary>
        private void MoveItemDown_Click(object sender, RoutedEventArgs e)
        {
            if (modDataGrid.SelectedItem == null)
            {
                ShowMessageModAuto("Please select a mod to move.", false);
                return;
            }
            MoveSelectedItem(1);
        }
        /// <summary>
        /// Moves every selected mod to the top of the list. Unlike the single-step moves, this
        /// handles a selection of several rows.
        /// </summary>
        private void MoveItemToTop_Click(object sender, RoutedEventArgs e)
        {

            if (modDataGrid.SelectedItems == null || modDataGrid.SelectedItems.Count == 0)
            {
                ShowMessageModAuto("Please select one or more mods to move.", false);
                return;
            }

            MoveSelectedItemsToTop();
        }
        /// <summary>
        /// Removes the selected mods from modInfos, then reinserts them at index 0 in reverse so
        /// they end up first, in the order of the SelectedItems collection, and saves the list.
        /// </summary>
        private void MoveSelectedItemsToTop()
        {
            var selectedItems = modDataGrid.SelectedItems.Cast<ModInfo>().ToList();
            if (selectedItems.Count == 0) return;

            foreach (var item in selectedItems)
            {
                modInfos.Remove(item);
            }

            // Inserting backwards keeps the order. With the selection [C, A], A is inserted at 0
            // and then C at 0, giving [C, A, ...].
            for (int i = selectedItems.Count - 1; i >= 0; i--)
            {
                modInfos.Insert(0, selectedItems[i]);
            }

            // Setting ItemsSource to null and back makes the grid rebuild its rows from the
            // reordered list.
            modDataGrid.ItemsSource = null;
            modDataGrid.ItemsSource = modInfos;

            // The selection is restored on the moved rows, so repeated moves act on the same mods.
            modDataGrid.SelectedItems.Clear();
            foreach (var item in selectedItems)
            {
                modDataGrid.SelectedItems.Add(item);
            }
            SaveData(modInfos);
        }
        /// <summary>
        /// Swaps the selected mod with its neighbour in the given direction, -1 for up and +1 for
        /// down. The grid's SelectedIndex is used as an index into modInfos, so the grid must show
        /// modInfos in list order.
        /// </summary>
        private void MoveSelectedItem(int direction)
        {
            int currentIndex = modDataGrid.SelectedIndex;
            // A move is skipped when there is no selection or the target would fall outside the
            // list. For example, index 0 with direction -1 returns without change.
            if (currentIndex < 0 || currentIndex + direction < 0 || currentIndex + direction >= modInfos.Count)
                return;
            var selectedItem = modInfos[currentIndex];
            modInfos.RemoveAt(currentIndex);
            // After RemoveAt, inserting at currentIndex + direction places the item exactly one
            // step away. Index 2 moving up becomes index 1.
            modInfos.Insert(currentIndex + direction, selectedItem);
            // The selection is set again so the highlight follows the moved mod to its new row.
            modDataGrid.SelectedItem = selectedItem;
            modDataGrid.SelectedIndex = currentIndex + direction;
            SaveData(modInfos);
        }
        private void DeleteLibraryJsonButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteLibraryJson();
        }
        /// <summary>
        /// Deletes library.json from the server's ModsUserData folder for game id 83374 under
        /// serverPath. The result is always shown in its own message box, including when the file
        /// is absent.
        /// </summary>
        private void DeleteLibraryJson()
        {
            string libraryJsonPath = Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ShooterGame", "ModsUserData", "83374", "library.json");
            try
            {
                if (File.Exists(libraryJsonPath))
                {
                    File.Delete(libraryJsonPath);
                    MessageBox.Show("library.json deleted successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("library.json file does not exist.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while deleting library.json: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Removes the selected mods from the list after a confirmation that names each one. It
        /// also deletes each mod's installed folder, collecting a result line per mod for one
        /// summary box at the end.
        /// </summary>
        private void DeleteSelectedRows_Click(object sender, RoutedEventArgs e)
        {
            var selectedMods = modDataGrid.SelectedItems.Cast<ModInfo>().ToList();

            if (!selectedMods.Any())
            {
                ShowMessageModAuto("No mods selected for deletion.", false);
                return;
            }

            var message = new StringBuilder("Are you sure you want to delete the following mods and their folders?\n\n");
            foreach (var mod in selectedMods)
            {
                message.AppendLine($"- {mod.ModName} (ID: {mod.ProjectId})");
            }

            var result = MessageBox.Show(
                message.ToString(),
                "Confirm Deletion",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            );

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            var deletionMessages = new StringBuilder();

            // Each mod is removed from modInfos whether or not its folder was found or deleted, so
            // a failure is only reported, never kept in the list.
            foreach (var mod in selectedMods)
            {
                if (string.IsNullOrEmpty(mod.DownloadUrl))
                {
                    deletionMessages.AppendLine($"No download URL for mod {mod.ModName} (ID: {mod.ProjectId}). Cannot delete folder.");
                }
                else
                {
                    try
                    {
                        // The folder name is the ProjectId, an underscore, and the last path
                        // segment of DownloadUrl. A URL ending in ".../download/123" for project
                        // 123 gives the folder "123_123".
                        string fileName = mod.DownloadUrl.Split('/').Last();
                        string folderPath = Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ShooterGame", "Mods", "83374", $"{mod.ProjectId}_{fileName}");

                        if (Directory.Exists(folderPath))
                        {
                            Directory.Delete(folderPath, true);
                            deletionMessages.AppendLine($"Successfully deleted folder: {folderPath}");
                        }
                        else
                        {
                            deletionMessages.AppendLine($"Folder not found: {folderPath}");
                        }
                    }
                    catch (Exception ex)
                    {
                        deletionMessages.AppendLine($"Error deleting folder for mod {mod.ModName} (ID: {mod.ProjectId}): {ex.Message}");
                    }
                }

                modInfos.Remove(mod);
            }

            // The list is saved once after the loop. library.json is deleted next, which shows its
            // own message before the summary.
            SaveData(modInfos);

            DeleteLibraryJson();

            MessageBox.Show(
                deletionMessages.ToString(),
                "Delete Mod Folders",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );
        }
        /// <summary>
        /// Deletes every subfolder of the server's mods folder after confirmation. Files directly
        /// in that folder are kept.
        /// </summary>
        private void CleanModsFolder_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(
                "Are you sure you want to clean the mods folder? This will delete all subfolders in the mods directory.",
                "Confirm Clean Mods Folder",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            );

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // The second question is asked before anything is deleted. Answering No also empties
            // modInfos once the folders are gone.
            var keepModListResult = MessageBox.Show(
                "Do you want to keep the mod list in the DataGrid as well?",
                "Keep Mod List",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            try
            {
                string modsFolder = Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ShooterGame", "Mods", "83374");
                if (Directory.Exists(modsFolder))
                {
                    foreach (var subDir in Directory.GetDirectories(modsFolder))
                    {
                        Directory.Delete(subDir, true);
                    }

                    // library.json is removed together with the mod folders, and only when the
                    // mods folder exists.
                    DeleteLibraryJson();

                    ShowMessageModAuto("Mods folder cleaned successfully.", false);

                    if (keepModListResult == MessageBoxResult.No)
                    {
                        modInfos.Clear();
                        SaveData(modInfos);
                        ShowMessageModAuto("Mod list cleared successfully.", false);
                    }
                }
                else
                {
                    ShowMessageModAuto("Mods folder does not exist.", false);
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto("Error cleaning mods folder: " + ex.Message, false);
            }
        }
        /// <summary>
        /// Opens the server's mods folder through the shell's "open" verb, or shows a message if it
        /// does not exist.
        /// </summary>
        private void OpenModsFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string modsFolder = Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ShooterGame", "Mods", "83374");
                if (Directory.Exists(modsFolder))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = modsFolder,
                        UseShellExecute = true,
                        Verb = "open"
                    });
                }
                else
                {
                    ShowMessageModAuto("Mods folder does not exist.", false);
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto("Error opening mods folder: " + ex.Message, false);
            }
        }
        /// <summary>
        /// Builds the -mods launch argument from the mods marked IsSelected, in list order, adding
        /// "-dev" to dev mods. For ids 111 and 222 where 222 is a dev mod, the result is
        /// "-mods=111,222-dev".
        /// </summary>
        private string GetFormattedModIds()
        {
            var activatedModIds = modInfos
                .Where(modInfo => modInfo.IsSelected)
                .Select(modInfo => modInfo.ProjectId + (modInfo.IsDevMod ? "-dev" : string.Empty))
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .ToList();

            // With no active mods an empty string is returned, so no bare "-mods=" reaches the
            // command line.
            if (!activatedModIds.Any())
                return string.Empty;

            return "-mods=" + string.Join(",", activatedModIds);
        }
        /// <summary>
        /// Builds the -passivemods argument from the mods flagged IsPassiveMod, for example
        /// "-passivemods=333,444". This does not depend on IsSelected, and it returns an empty
        /// string when there are none.
        /// </summary>
        private string GetFormattedPassiveModIds()
        {
            var activatedModIds = modInfos
                .Where(modInfo => modInfo.IsPassiveMod)
                .Select(modInfo => modInfo.ProjectId)
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .ToList();

            if (!activatedModIds.Any())
                return string.Empty;

            return "-passivemods=" + string.Join(",", activatedModIds);
        }
        private void CheckSelectedMods()
        {
            var selectedModIds = modInfos
                .Where(mod => mod.IsSelected)
                .ToList();
            if (selectedModIds.Any())
            {
                foreach (var modInfo in selectedModIds)
                {
                }
            }
        }
        /// <summary>
        /// Parses text of the form "Name,Id[,third];Name,Id..." and adds each valid entry to
        /// modInfos. The optional third field is stored as DownloadUrl.
        /// </summary>
        private void AddModsManually(string modList)
        {
            // Empty entries are dropped, so a trailing ";" or ";;" creates no error message.
            var modEntries = modList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var entry in modEntries)
            {
                // Because empty parts are dropped, "A,,123" still counts as two parts. Entries
                // with one part or more than three are rejected with a format message.
                var parts = entry.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 || parts.Length == 3)
                {
                    var modName = parts[0].Trim();
                    var modId = parts[1].Trim();
                    var activatedModId = parts.Length == 3 ? parts[2].Trim() : string.Empty;

                    // The id must parse as an integer, but it is stored as the trimmed string. The
                    // parsed number is used only for this check.
                    if (!string.IsNullOrWhiteSpace(modName) && int.TryParse(modId, out int parsedModId))
                    {
                        var modInfo = new ModInfo
                        {
                            ModName = modName,
                            ProjectId = modId,
                            DownloadUrl = activatedModId
                        };

                        // Duplicates are found by ProjectId. Each duplicate or invalid entry gets
                        // its own message, and the remaining entries still go on.
                        if (!modInfos.Any(mi => mi.ProjectId == modId))
                        {
                            modInfos.Add(modInfo);
                        }
                        else
                        {
                            ShowMessageModAuto($"Mod with ID {modId} is already in the list.", false);
                        }
                    }
                    else
                    {
                        ShowMessageModAuto("Invalid mod entry: " + entry, false);
                    }
                }
                else
                {
                    ShowMessageModAuto($"Incorrect format for mod entry: {entry}. Correct format is ModName,ModId[,DownloadUrl]", false);
                }
            }

            // The list is saved whenever modInfos is not empty, even if this call added nothing
            // new.
            if (modInfos.Any())
            {
                SaveData(modInfos);
            }
        }
    }
}
