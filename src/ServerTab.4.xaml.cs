/*
 * Manages one server's settings from this part of the tab: the mod list, NPC replacements, item
 * crafting-cost overrides and item max-quantity rows. Mods are read from and written to
 * Profile\modInfos.json under serverPath, copied to the clipboard as text, or passed with the
 * other servers' mod files to a sync window. NPC replacements and crafting costs are parsed from
 * Game.ini lines into row models in shared collections and edited in grids. Saving first backs up
 * Game.ini, then rewrites the matching lines inside the [/script/shootergame.shootergamemode]
 * section. Creature and item choices come from CSV files in the ItemsTemplate folder beside the
 * executable, and allCreatures must be loaded before NPC rows can be parsed or added.
 */
using Discord;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;


namespace ASADedicatedManager
{
    /// <summary>
    /// Interaction logic for ServerTab.xaml
    /// </summary>
    public partial class ServerTab : UserControl, IDisposable, IServerTab, INotifyPropertyChanged
    {
        /// <summary>
        /// Passes the text box content unchanged to AddModsManually; empty or whitespace-only text
        /// does nothing.
        /// </summary>
        private void AddModsManuallyButton_Click(object sender, RoutedEventArgs e)
        {
            string modIdsOrIds = AddModsManuallyTextBox.Text;

            if (!string.IsNullOrWhiteSpace(modIdsOrIds))
            {
                AddModsManually(modIdsOrIds);
            }
        }

        /// <summary>
        /// Builds one "name,projectId" entry per mod, adds ",url" only when a download URL is set,
        /// and joins the entries with semicolons. For example, mod A with id 1 and URL u and mod B
        /// with id 2 and no URL give "A,1,u;B,2".
        /// </summary>
        private void CopyModListToClipboard()
        {
            // Vorbereiten (falls nötig) der Modliste
            CheckSelectedMods(); // Sicherstellen, dass alle ausgewählten Mods bereit sind

            // Überprüfung, ob es Mods gibt, die kopiert werden können
            if (modInfos.Any())
            {
                StringBuilder modListBuilder = new StringBuilder();

                foreach (var mod in modInfos)
                {
                    modListBuilder.AppendFormat("{0},{1}", mod.ModName, mod.ProjectId);
                    if (!string.IsNullOrWhiteSpace(mod.DownloadUrl))
                    {
                        modListBuilder.AppendFormat(",{0}", mod.DownloadUrl);
                    }
                    modListBuilder.Append(";");
                }

                // Entferne das letzte Semikolon
                if (modListBuilder.Length > 0)
                {
                    // Each entry ends with ";", so this removes only the final separator; the list
                    // is known to be non-empty inside this branch.
                    modListBuilder.Length--;
                }

                // Errors from the clipboard call are reported through the message area instead of
                // propagating out of the click handler.
                try
                {
                    Clipboard.SetText(modListBuilder.ToString());
                    ShowMessageModAuto("Mod list copied to clipboard !");
                }
                catch (Exception ex)
                {
                    ShowMessageModAuto($"Failed to copy mod list to clipboard: {ex.Message}");
                }
            }
            else
            {
                ShowMessageModAuto("No mods to copy.");
            }
        }

        #region Mod Information Sync

        private void RefreshModList_Click(object sender, RoutedEventArgs e)
        {
            LoadModInfos();
        }

        /// <summary>
        /// Reads serverPath\Profile\modInfos.json, the same path SaveData writes and
        /// GetModInfoFilePath returns, and replaces the contents of modInfos. When the file is
        /// missing, deserializes to null, or throws, a message is shown and the current list is
        /// left as it was.
        /// </summary>
        public void LoadModInfos()
        {
            try
            {
                string profilePath = Path.Combine(serverPath, "Profile");
                string modInfoPath = Path.Combine(profilePath, "modInfos.json");

                if (File.Exists(modInfoPath))
                {
                    string json = File.ReadAllText(modInfoPath);
                    // An empty or whitespace-only file is read as an empty array, so the list is
                    // cleared rather than reported as corrupted.
                    if (string.IsNullOrWhiteSpace(json)) json = "[]";
                    var loadedModInfos = JsonConvert.DeserializeObject<List<ModInfo>>(json);

                    if (loadedModInfos != null)
                    {
                        // Clearing and refilling keeps the same collection instance, so anything
                        // holding a reference to modInfos sees the new items.
                        modInfos.Clear(); // Clear the existing collection

                        foreach (var modInfo in loadedModInfos)
                        {
                            modInfos.Add(modInfo); // Add the loaded mod information
                        }
                    }
                    else
                    {
                        ShowMessageModAuto("Mod information could not be loaded. The file may be corrupted.");
                    }
                }
                else
                {
                    ShowMessageModAuto("No mod information file found.");
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while loading mods from file: {ex.Message}");
            }
        }

        /// <summary>
        /// Sets IsSelected on every ModInfo the grid currently lists. Unlike CheckBox_Checked,
        /// nothing is written to disk here.
        /// </summary>
        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in modDataGrid.Items)
            {
                if (item is ModInfo modInfo)
                {
                    modInfo.IsSelected = true;
                }
            }
        }

        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in modDataGrid.Items)
            {
                if (item is ModInfo modInfo)
                {
                    modInfo.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Each time a row check box is checked, the whole modInfos collection is written to
        /// modInfos.json.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SaveData(modInfos);
        }

        // Saves the passed data (such as ObservableCollection<ModInfo>) in a JSON file
        private void SaveData(IEnumerable<ModInfo> modInfoList)
        {
            try
            {
                string profilePath = Path.Combine(serverPath, "Profile");
                string modInfoFilePath = Path.Combine(profilePath, "modInfos.json");

                string jsonContent = JsonConvert.SerializeObject(modInfoList.ToList(), Formatting.Indented);

                // Create directory if it does not exist
                if (!Directory.Exists(profilePath))
                {
                    Directory.CreateDirectory(profilePath);
                }

                File.WriteAllText(modInfoFilePath, jsonContent);
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while saving mods to file: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the same path used by LoadModInfos and SaveData. The sync window uses it as its
        /// source, and it is also used to remove this server from the target list.
        /// </summary>
        public string GetModInfoFilePath()
        {
            return System.IO.Path.Combine(serverPath, "Profile", "modInfos.json");
        }

        private void OpenSyncModsWindow_Click(object sender, RoutedEventArgs e)
        {
            string sourceFilePath = GetModInfoFilePath();
            // Targets come from every server path the main window collects, minus the entry whose
            // path equals this tab's path by exact string comparison.
            List<(string ServerName, string FilePath)> targetServerPaths
                = ((MainWindow)Application.Current.MainWindow).CollectModInfoPaths()
                .Where(pp => pp.FilePath != sourceFilePath).ToList();

            var syncModsWindow = new SyncModsWindow(sourceFilePath, targetServerPaths);

            // Make main window non-topmost temporarily
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow == null || !mainWindow.IsVisible)
            {
                MessageBox.Show("The main window is not available or not visible.");
                return;
            }
            // The main window's Topmost flag is cleared so it does not cover the modal dialog. It
            // is restored in the finally block after ShowDialog returns, even if the dialog
            // throws.
            bool wasTopmost = mainWindow.Topmost;
            mainWindow.Topmost = false;
            // The click handler already runs on the UI thread, so Invoke runs the delegate
            // synchronously and ShowDialog blocks until the window closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Setting Owner keeps the dialog above the main window while it is open.
                    syncModsWindow.Owner = mainWindow;
                    syncModsWindow.ShowDialog();
                }
                finally
                {
                    mainWindow.Topmost = wasTopmost;
                }
            });

        }

        #endregion Mod Information Sync

        private void CopyModListButton_Click(object sender, RoutedEventArgs e)
        {
            CopyModListToClipboard();
        }

        #region NPCReplacements

        /// <summary>
        /// Skips the first line as a header and splits every other line on commas, with no handling
        /// for quotes. Lines with fewer than six fields are dropped, and any extra fields are
        /// ignored. For example, "m,n,c,t,E_C,/p" gives Map m, Name n, Category c, NameTag t,
        /// EntityID E_C and BlueprintPath /p. A missing file yields an empty collection, not null.
        /// </summary>
        private ObservableCollection<CreatureInfo> LoadCreatureDataFromCsv(string filePathCreatures)
        {
            var creatures = new ObservableCollection<CreatureInfo>();
            if (File.Exists(filePathCreatures))
            {
                using (StreamReader sr = new StreamReader(filePathCreatures))
                {
                    sr.ReadLine(); // Skip header
                    while (!sr.EndOfStream)
                    {
                        string[] data = sr.ReadLine().Split(',');
                        if (data.Length >= 6)
                        {
                            creatures.Add(new CreatureInfo
                            {
                                Map = data[0].Trim(),
                                Name = data[1].Trim(),
                                Category = data[2].Trim(),
                                NameTag = data[3].Trim(),
                                EntityID = data[4].Trim(),
                                BlueprintPath = data[5].Trim()
                            });
                        }
                    }
                }
            }
            return creatures;
        }

        /// <summary>
        /// Replaces allCreatures with a freshly read collection from
        /// ItemsTemplate\ARK_Creature_IDs.csv. The NPC parser and the add button read allCreatures,
        /// so this is expected to run before them.
        /// </summary>
        private void LoadCreatureData()
        {
            string filePathCreatures = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemsTemplate", "ARK_Creature_IDs.csv");
            allCreatures = LoadCreatureDataFromCsv(filePathCreatures);
            // Check if creatures were loaded
            if (allCreatures == null || !allCreatures.Any())
            {
                MessageBox.Show("ARK_Creature_IDs.csv Data is not available.");
            }
        }


        #region Refresh Button Logic

        private void RefreshNPCReplacements_ButtonClick(object sender, RoutedEventArgs e)
        {
            LoadDataFromIniFileNPCReplacements();
        }


        /// <summary>
        /// Reads Game.ini and rebuilds npcReplacementModels. The whole file is scanned, not only
        /// one section. A line counts only if it begins at column 0 with the exact case-sensitive
        /// text "NPCReplacements=(". When the file is missing, the method returns before clearing,
        /// so the current rows stay.
        /// </summary>
        private void LoadDataFromIniFileNPCReplacements()
        {
            try
            {
                string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");

                if (!File.Exists(gameIniPath))
                {
                    return; // Exit the method if the file doesn't exist
                }

                var lines = File.ReadAllLines(gameIniPath);

                // The rows are cleared only after the file has been read, so a read error leaves
                // the previous rows in place.
                npcReplacementModels.Clear(); // Clear existing rows

                foreach (var line in lines)
                {
                    if (line.StartsWith("NPCReplacements=("))
                    {
                        ParseAndAddToDataGridsNPCReplacements(line);
                        // Without creature data no line can be read, and the first one has said so.
                        if (!allCreatures.Any()) break;
                    }
                }

            }
            catch (Exception ex)
            {

                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Normalizes whitespace around commas and equals signs, then matches the line
        /// case-insensitively. For example, NPCReplacements=(FromClassName = "A_C", ToClassName =
        /// "B_C") becomes NPCReplacements=(FromClassName="A_C",ToClassName="B_C") and yields A_C
        /// and B_C. Spaces right after "(" or before ")" are not removed, so such a line does not
        /// match and is skipped without a message.
        /// </summary>
        private void ParseAndAddToDataGridsNPCReplacements(string line)
        {
            // The loader stops after the first line when the creature list is empty, so this
            // message shows once.
            if (!allCreatures.Any())
            {
                MessageBox.Show("Creature data is not loaded or is empty.");
                return;
            }

            // Remove spaces after the comma and around the equals sign
            string simplifiedLine = Regex.Replace(line, @"\s*,\s*", ",");
            simplifiedLine = Regex.Replace(simplifiedLine, @"\s*=\s*", "=");

            // Each class name must have at least one character and no quotes, so FromClassName=""
            // does not match.
            string pattern = @"NPCReplacements=\(FromClassName=""([^""]+)"",ToClassName=""([^""]+)""\)";
            Match match = Regex.Match(simplifiedLine.Trim(), pattern, RegexOptions.IgnoreCase);


            if (match.Success)
            {
                string fromClassName = match.Groups[1].Value;
                string toClassName = match.Groups[2].Value;

                // The class name must equal EntityID exactly, case included. A creature missing
                // from the CSV, such as a modded one, is added to the list under its class name,
                // so the line is shown and saving keeps it in Game.ini.
                var fromCreature = allCreatures.FirstOrDefault(c => c.EntityID == fromClassName);
                if (fromCreature == null)
                {
                    fromCreature = new CreatureInfo { Name = fromClassName, EntityID = fromClassName };
                    // Because the placeholder joins the shared list, a later line that uses the
                    // same unknown name finds it here and does not add a second entry.
                    allCreatures.Add(fromCreature);
                }
                var toCreature = allCreatures.FirstOrDefault(c => c.EntityID == toClassName);
                if (toCreature == null)
                {
                    toCreature = new CreatureInfo { Name = toClassName, EntityID = toClassName };
                    allCreatures.Add(toCreature);
                }

                // Each row gets allCreatures as its list of choices, and both sides are set to the
                // found entries or placeholder entries.
                var model = new NpcReplacementModel(allCreatures)
                {
                    FromCreature = fromCreature,
                    ToCreature = toCreature
                };
                npcReplacementModels.Add(model);
            }
        }
        #endregion



        /// <summary>
        /// A new row starts with both sides set to the first entry of allCreatures. It is selected
        /// and scrolled into view, and it exists only in memory until the save button writes
        /// Game.ini.
        /// </summary>
        private void AddNPCReplacements_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (!allCreatures.Any())
            {
                MessageBox.Show("No creature data available to add a new replacement.");
                return;
            }
            var newRow = new NpcReplacementModel(allCreatures)
            {
                FromCreature = allCreatures.FirstOrDefault(),
                ToCreature = allCreatures.FirstOrDefault()
            };
            npcReplacementModels.Add(newRow);
            NPCReplacementsDataGrid.SelectedItem = newRow;
            NPCReplacementsDataGrid.ScrollIntoView(newRow);
        }

        /// <summary>
        /// The clicked button's DataContext is the row model of its grid row. Removing it changes
        /// only the in-memory list until the next save.
        /// </summary>
        private void DeleteNpcReplacementRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                var rowModel = button.DataContext as NpcReplacementModel;
                if (rowModel != null && npcReplacementModels.Contains(rowModel))
                {
                    npcReplacementModels.Remove(rowModel);
                }
            }
        }

        /// <summary>
        /// After the user confirms, this backs up Game.ini and then rewrites its NPCReplacements
        /// lines from npcReplacementModels. Answering No, a missing file, or a failed backup all
        /// return before Game.ini is written.
        /// </summary>
        private void SaveNPCReplacements_ButtonClick(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Have you saved all changes to other settings in Game.ini? Unsaved changes will be lost. Do you want to continue?",
                        "Warning",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }
            string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
            // The suffix is added to the full file name, giving Game.ini-NPCReplacements.bak in
            // the same folder. It is overwritten on each save, so it holds the file as it was just
            // before the latest save.
            string backupPath = gameIniPath + "-NPCReplacements.bak";

            if (!File.Exists(gameIniPath))
            {
                MessageBox.Show("The Game.ini file does not exist. Please check the server installation.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Backup logic
            try
            {
                // File.Copy with overwrite throws UnauthorizedAccessException when the destination
                // is read-only, so that flag is cleared first.
                if (File.Exists(backupPath))
                {
                    var backupInfo = new FileInfo(backupPath);
                    if (backupInfo.IsReadOnly)
                    {
                        backupInfo.IsReadOnly = false;
                    }
                }
                File.Copy(gameIniPath, backupPath, true);
                MessageBox.Show("Backup created successfully to " + backupPath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create a backup: " + ex.Message, "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Save new NPC replacements
            try
            {
                // ReadLine accepts CRLF, LF and CR line ends. WriteLine later writes
                // Environment.NewLine, so every line end is rewritten in that form.
                List<string> lines;
                using (StreamReader sr = new StreamReader(gameIniPath))
                {
                    lines = new List<string>();
                    while (!sr.EndOfStream)
                    {
                        lines.Add(sr.ReadLine());
                    }
                }

                // Matches the trimmed header case-insensitively and takes only its first
                // occurrence.
                int sectionIndex = lines.FindIndex(line => line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase));
                // If the file has no [/script/shootergame.shootergamemode] section, it is appended
                // with the replacements, as the crafting-cost save does.
                if (sectionIndex != -1)
                {
                    // A line is removed when it starts with the case-sensitive "NPCReplacements=("
                    // and IndexOf places it after the header. This test also reaches lines under
                    // later sections.
                    lines.RemoveAll(line => line.StartsWith("NPCReplacements=(") && lines.IndexOf(line) > sectionIndex);
                    // The insert point is the next line that starts with "[" and ends with "]",
                    // which is the following section header. A header with trailing spaces is not
                    // recognized. Without a following header, new lines go at the end of the file.
                    int insertIndex = lines.FindIndex(sectionIndex + 1, line => line.StartsWith("[") && line.EndsWith("]"));
                    if (insertIndex == -1)
                    {
                        insertIndex = lines.Count;
                    }
                    foreach (var model in npcReplacementModels)
                    {
                        // This writes the quoted form that the loader's pattern reads back, using
                        // EntityID for both sides.
                        string newLine = $"NPCReplacements=(FromClassName=\"{model.FromCreature.EntityID}\",ToClassName=\"{model.ToCreature.EntityID}\")";
                        // Incrementing after each insert keeps the rows in grid order. For
                        // example, with the next header at index 7, two rows go to 7 and 8 and the
                        // header moves to 9. An empty grid leaves the section with no replacement
                        // lines.
                        lines.Insert(insertIndex++, newLine);
                    }
                }
                else
                {
                    lines.Add("[/script/shootergame.shootergamemode]");
                    foreach (var model in npcReplacementModels)
                    {
                        lines.Add($"NPCReplacements=(FromClassName=\"{model.FromCreature.EntityID}\",ToClassName=\"{model.ToCreature.EntityID}\")");
                    }
                }

                // This overwrites Game.ini in full. If writing fails, the backup made above still
                // holds the previous content.
                using (StreamWriter sw = new StreamWriter(gameIniPath))
                {
                    foreach (var line in lines)
                    {
                        sw.WriteLine(line);
                    }
                }

                MessageBox.Show("NPC replacements saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Item Stat Settings


        /// <summary>
        /// Unlike the creature loader, no header line is skipped: every line with at least five
        /// comma-separated fields becomes an item, using fields 0, 1 and 4. A missing file yields
        /// an empty list.
        /// </summary>
        private List<ItemClassInfo> LoadCsvData(string filePathItems)
        {
            var items = new List<ItemClassInfo>();
            if (File.Exists(filePathItems))
            {
                using (StreamReader sr = new StreamReader(filePathItems))
                {
                    while (!sr.EndOfStream)
                    {
                        string[] data = sr.ReadLine().Split(',');
                        if (data.Length >= 5)
                        {
                            items.Add(new ItemClassInfo
                            {
                                Name = data[0].Trim(),
                                Category = data[1].Trim(),
                                ClassName = data[4].Trim() // Optional: Only if ClassName is required for other uses
                            });
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// The CSV is read again on every call and replaces comboBoxData, so each new override row
        /// gets a fresh list.
        /// </summary>
        private void BindDataToItemClassStringComboBox()
        {
            string filePathItems = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemsTemplate", "ArkPrimalItem.csv");
            comboBoxData = LoadCsvData(filePathItems); // Add items only if items are available
            // Check if items were loaded
            if (comboBoxData == null || !comboBoxData.Any())
            {
                MessageBox.Show("ArkPrimalItem.csv Data is not available.");
            }
        }

        #region Refresh Button Logic 
        /// <summary>
        /// Binds the detail grid to the selected row's own CraftingRequirements collection. When
        /// the selection is not a row model, the detail grid keeps its previous source.
        /// </summary>
        private void ItemClassStringDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (ItemClassStringDataGrid.SelectedItem is DataGridRowModel selectedRowModel)
            {
                CraftingRequirementsDataGrid.ItemsSource = selectedRowModel.CraftingRequirements;
            }
        }

        /// <summary>
        /// Selecting the new row fires SelectionChanged, which binds the detail grid to the row's
        /// new, empty requirements collection.
        /// </summary>
        private void AddNewOverrideItem_ButtonClick(object sender, RoutedEventArgs e)
        {
            BindDataToItemClassStringComboBox();
            if (comboBoxData != null && comboBoxData.Any())
            {
                var newRowModel = new DataGridRowModel(comboBoxData)
                {
                    CraftingRequirements = new ObservableCollection<CraftingRequirementRowModel>()
                };
                dataGridRowModels.Add(newRowModel);
                ItemClassStringDataGrid.SelectedItem = newRowModel; // Select the new item
                                                                    // No ScrollIntoView here—it's not needed if you want to keep the scroll position
            }
            else
            {
                MessageBox.Show("Data is not available.");
            }

        }

        /// <summary>
        /// Deleting changes only the in-memory list. Game.ini changes only when the override save
        /// runs.
        /// </summary>
        private void DeleteItemClassStringRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                var rowModel = button.DataContext as DataGridRowModel;
                if (rowModel != null)
                {
                    if (ItemClassStringDataGrid.SelectedItem == rowModel)
                    {
                        CraftingRequirementsDataGrid.ItemsSource = null; // Clear secondary data source to prevent WPF warning.
                    }
                    dataGridRowModels.Remove(rowModel);
                }
            }
        }

        /// <summary>
        /// Rereads the item CSV, then adds an empty requirement to the selected override row. When
        /// no row is selected, nothing is added and no message is shown.
        /// </summary>
        private void AddCraftingCostEntry_ButtonClick(object sender, RoutedEventArgs e)
        {
            string filePathItems = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemsTemplate", "ArkPrimalItem.csv");
            comboBoxData = LoadCsvData(filePathItems); // Add items only if items are available


            // Check if items were loaded
            if (comboBoxData == null || !comboBoxData.Any())
            {
                MessageBox.Show("ArkPrimalItem.csv Data is not available.");
                return;
            }

            if (ItemClassStringDataGrid.SelectedItem is DataGridRowModel selectedRow)
            {
                var newRequirement = new CraftingRequirementRowModel(comboBoxData);
                selectedRow.CraftingRequirements.Add(newRequirement);
            }
        }

        /// <summary>
        /// The detail grid shows the selected row's requirements, so the clicked requirement is
        /// removed from that row. If it is not there, Remove simply does nothing.
        /// </summary>
        private void DeleteCraftingRequirementRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                var requirementRowModel = button.DataContext as CraftingRequirementRowModel;
                if (requirementRowModel != null)
                {
                    // We need to find to which parent row the subrow belongs
                    if (ItemClassStringDataGrid.SelectedItem is DataGridRowModel selectedRow)
                    {
                        selectedRow.CraftingRequirements.Remove(requirementRowModel);
                    }
                }
            }
        }
        #endregion

        private void RefreshDataGrid_ButtonClick(object sender, RoutedEventArgs e)
        {
            LoadDataFromIniFile();
        }

        /// <summary>
        /// Rebuilds dataGridRowModels from the first [/script/shootergame.shootergamemode] section
        /// only. Reading starts after the trimmed, case-insensitive header and stops at the next
        /// line that starts with "[" and ends with "]". When the file is missing, the method
        /// returns before clearing, so the current rows stay.
        /// </summary>
        private void LoadDataFromIniFile()
        {
            try
            {
                string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");

                if (!File.Exists(gameIniPath))
                {
                    return; // Exit the method if the file doesn't exist
                }

                var lines = File.ReadAllLines(gameIniPath);

                // Clear existing rows before adding new ones
                dataGridRowModels.Clear();


                bool isInSection = false;
                foreach (var line in lines)
                {
                    if (line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase))
                    {
                        isInSection = true;
                        continue;
                    }

                    if (isInSection && line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break; // Exit if a new section starts
                    }

                    // The key must begin at column 0 with exact case, and no space is allowed
                    // before "=".
                    if (isInSection && line.StartsWith("ConfigOverrideItemCraftingCosts="))
                    {
                        // Only the value after "=" is passed on, for example
                        // (ItemClassString="X",BaseCraftingResourceRequirements=((...))).
                        ParseAndAddToDataGrids(line.Substring("ConfigOverrideItemCraftingCosts=".Length));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parses the provided line and extracts item class information and their associated crafting requirements, then adds them to the data grid.
        /// </summary>
        /// <remarks>
        /// This method performs the following steps:
        /// 1. Uses regular expressions to simplify the line by removing unnecessary spaces around commas, equal signs, and parentheses.
        /// 2. Tries to match the line to a specific pattern that identifies item class strings and base crafting resource requirements.
        /// 3. If a match is found, it creates a new ItemClassInfo and DataGridRowModel to represent the crafting data.
        /// 4. It then parses the resource requirements and adds them as children of the ItemClassInfo in the data grid.
        /// </remarks>
        /// <param name="line">The input string to be parsed, containing item class string and crafting requirement details.</param>
        private void ParseAndAddToDataGrids(string line)
        {
            try
            {
                // Remove spaces after the comma
                string simplifiedLine = Regex.Replace(line, @"\s*,\s*", ",");
                // Remove spaces around the equals sign
                simplifiedLine = Regex.Replace(simplifiedLine, @"\s*=\s*", "=");
                // Remove spaces directly inside parentheses
                simplifiedLine = Regex.Replace(simplifiedLine, @"\s*\(\s*", "(");
                simplifiedLine = Regex.Replace(simplifiedLine, @"\s*\)\s*", ")");

                // This match is case-sensitive, unlike the inner one. The greedy group stops
                // before the last two ")". For example, "=((A),(B)))" gives group 2 "A),(B)". The
                // inner parser is not anchored, so the stray parentheses do not matter.
                string pattern = @"ItemClassString=""([^""]+)"",BaseCraftingResourceRequirements=\(\((.+)\)\)";
                Match match = Regex.Match(simplifiedLine.Trim(), pattern);

                if (match.Success)
                {
                    string itemClassString = match.Groups[1].Value;

                    // Here, create an ItemClassInfo and DataGridRowModel for each match
                    var itemClassInfo = new ItemClassInfo { ClassName = itemClassString, Category = "Saved", Name = itemClassString };
                    // A loaded row's list of choices holds only its saved class, marked with
                    // category "Saved", not the CSV items.
                    var newRowModel = new DataGridRowModel(new List<ItemClassInfo> { itemClassInfo })
                    {
                        SelectedItemClass = itemClassInfo
                    };

                    string resourceRequirements = match.Groups[2].Value;
                    ParseResourceRequirements(resourceRequirements, newRowModel);

                    dataGridRowModels.Add(newRowModel);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error parsing data from Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Finds every requirement entry case-insensitively after normalizing whitespace. The
        /// amount pattern allows only digits and dots, so an entry such as "1.2.3" matches the
        /// regex but fails TryParse and shows a format message. Amounts are reformatted, so 2 is
        /// stored as "2.0". bool.TryParse ignores case, so "true" parses too.
        /// </summary>
        private void ParseResourceRequirements(string requirementsString, DataGridRowModel dataGridRowModel)
        {
            string simplifiedLine = Regex.Replace(requirementsString, @"\s*,\s*", ",");
            simplifiedLine = Regex.Replace(simplifiedLine, @"\s*=\s*", "=");

            string pattern = @"ResourceItemTypeString=""([^""]+)"",BaseResourceRequirement=([\d.]+),bCraftingRequireExactResourceType=(True|False)";
            MatchCollection matches = Regex.Matches(simplifiedLine.Trim(), pattern, RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    string resourceClassString = match.Groups[1].Value;
                    bool parseSuccess = double.TryParse(match.Groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double baseResourceRequirement);
                    bool parseBoolSuccess = bool.TryParse(match.Groups[3].Value, out bool craftingRequireExactResourceType);

                    if (parseSuccess && parseBoolSuccess)
                    {
                        var itemClassInfo = new ItemClassInfo { ClassName = resourceClassString, Category = "Saved", Name = resourceClassString };
                        var requirementRow = new CraftingRequirementRowModel(new List<ItemClassInfo> { itemClassInfo })
                        {
                            SelectedResourceItem = itemClassInfo,
                            BaseResourceRequirement = baseResourceRequirement.ToString("0.0#####", CultureInfo.InvariantCulture),
                            CraftingRequireExactResourceType = craftingRequireExactResourceType
                        };

                        // Add resource requirement to data grid row
                        dataGridRowModel.CraftingRequirements.Add(requirementRow);
                    }
                    else
                    {
                        MessageBox.Show($"Format error in resource requirements: {match.Value}");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the value written after "ConfigOverrideItemCraftingCosts=". For example, class X
        /// with one requirement R, amount "2" and exact False gives
        /// (ItemClassString="X",BaseCraftingResourceRequirements=((ResourceItemTypeString="R",BaseResourceRequirement=2.0,bCraftingRequireExactResourceType=False))).
        /// A bool interpolates as "True" or "False", which the loader's (True|False) reads back.
        /// </summary>
        private string BuildConfigLine(DataGridRowModel rowModel)
        {
            var requirementsList = new List<string>();

            foreach (var requirement in rowModel.CraftingRequirements)
            {
                // A requirement whose amount does not parse as a number is left out of the line
                // without warning. If all of them fail, the line ends with
                // BaseCraftingResourceRequirements=(). A decimal comma is read as a decimal point.
                bool parseSuccess = double.TryParse(requirement.BaseResourceRequirement?.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double baseResourceRequirement);
                if (parseSuccess)
                {
                    // "0.0#####" writes at least one decimal place and keeps up to six, so 5
                    // becomes "5.0" and 2.25 stays "2.25".
                    string formattedBaseResourceRequirement = baseResourceRequirement.ToString("0.0#####", CultureInfo.InvariantCulture);
                    string formattedLine = $"(ResourceItemTypeString=\"{requirement.SelectedResourceItem.ClassName}\",BaseResourceRequirement={formattedBaseResourceRequirement},bCraftingRequireExactResourceType={requirement.CraftingRequireExactResourceType})";
                    requirementsList.Add(formattedLine);
                }
            }

            // The entries are joined with commas inside one more pair of parentheses, giving the
            // "((...))" form the loader's pattern expects.
            string allRequirements = string.Join(",", requirementsList);
            return $"(ItemClassString=\"{rowModel.SelectedItemClass.ClassName}\",BaseCraftingResourceRequirements=({allRequirements}))";
        }


        /// <summary>
        /// Follows the same confirm, backup and section rewrite as the NPC save, with its own
        /// backup suffix. Here the old key lines are matched case-insensitively. The rows are
        /// written in grid order through BuildConfigLine.
        /// </summary>
        private void SaveDataToIniFile()
        {
            if (MessageBox.Show("Have you saved all changes to other settings in Game.ini? Unsaved changes will be lost. Do you want to continue?",
                        "Warning",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            string gameIniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
            // The separate suffix keeps this backup apart from the NPC replacement backup of the
            // same file.
            string backupPath = gameIniPath + "-ConfigOverrideItemCraftingCosts.bak";
            // Existence check
            if (!File.Exists(gameIniPath))
            {

                MessageBox.Show("The Game.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Backup logic
            try
            {
                if (File.Exists(backupPath))
                {
                    var backupInfo = new FileInfo(backupPath);
                    if (backupInfo.IsReadOnly)
                    {
                        backupInfo.IsReadOnly = false;
                    }
                }
                File.Copy(gameIniPath, backupPath, true);
                MessageBox.Show("Backup created successfully to " + backupPath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create a backup: " + ex.Message, "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // Read all lines
                List<string> lines;
                using (StreamReader sr = new StreamReader(gameIniPath))
                {
                    lines = new List<string>();
                    while (!sr.EndOfStream)
                    {
                        lines.Add(sr.ReadLine());
                    }
                }

                // find the  string index
                int sectionIndex = lines.FindIndex(line => line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase));
                if (sectionIndex != -1)
                {
                    // remove old content
                    lines.RemoveAll(line => line.StartsWith("ConfigOverrideItemCraftingCosts=", StringComparison.OrdinalIgnoreCase)
                                        && lines.IndexOf(line) > sectionIndex);
                    // Find index for new inserted data
                    int insertIndex = lines.FindIndex(sectionIndex + 1, line => line.StartsWith("[") && line.EndsWith("]"));
                    // When no section follows, the override lines go at the end of the file.
                    if (insertIndex == -1)
                    {
                        insertIndex = lines.Count;
                    }
                    foreach (var rowModel in dataGridRowModels)
                    {
                        string newLine = $"ConfigOverrideItemCraftingCosts={BuildConfigLine(rowModel)}";
                        // Incrementing after each insert keeps the overrides in grid order before
                        // the next section header.
                        lines.Insert(insertIndex++, newLine);
                    }

                }
                else // append [/script/shootergame.shootergamemode]
                {
                    lines.Add("[/script/shootergame.shootergamemode]");
                    foreach (var rowModel in dataGridRowModels)
                    {
                        string newLine = $"ConfigOverrideItemCraftingCosts={BuildConfigLine(rowModel)}";
                        lines.Add(newLine);
                    }

                }

                // Write back all lines
                using (StreamWriter sw = new StreamWriter(gameIniPath))
                {
                    foreach (var line in lines)
                    {
                        sw.WriteLine(line);
                    }
                }
                MessageBox.Show("Configurations saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to file Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // This runs after the write attempt, whether it succeeded or failed, but not after the
            // earlier returns. It is passed a null sender and null arguments.
            Button_ReloadGame_Click(null, null);
        }





        private void SaveOverrideItem_ButtonClick(object sender, RoutedEventArgs e)
        {
            SaveDataToIniFile();
        }


        #endregion


        #region ItemMaxTypeString
        /// <summary>
        /// Parses the item CSV the same way as LoadCsvData, with no header skip and fields 0, 1 and
        /// 4 from lines with at least five fields, but fills an ObservableCollection of
        /// ItemClassInfoItemMax.
        /// </summary>
        private ObservableCollection<ItemClassInfoItemMax> ItemMaxLoadCsvData(string filePathItems)
        {
            var items = new ObservableCollection<ItemClassInfoItemMax>();
            if (File.Exists(filePathItems))
            {
                using (StreamReader sr = new StreamReader(filePathItems))
                {
                    while (!sr.EndOfStream)
                    {
                        string[] data = sr.ReadLine().Split(',');
                        if (data.Length >= 5)
                        {
                            items.Add(new ItemClassInfoItemMax
                            {
                                Name = data[0].Trim(),
                                Category = data[1].Trim(),
                                ClassName = data[4].Trim() // Optional: Only if ClassName is required for other uses
                            });
                        }
                    }
                }
            }
            return items;
        }
        /// <summary>
        /// Rereads the CSV into comboBoxDataItemMax on every call and shows a message when no items
        /// were read.
        /// </summary>
        private void BindDataToComboBoxItemMaxTypeString()
        {
            string filePathItems = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemsTemplate", "ArkPrimalItem.csv");
            comboBoxDataItemMax = ItemMaxLoadCsvData(filePathItems); // Add items only if items are available
            // Check if items were loaded
            if (comboBoxDataItemMax == null || !comboBoxDataItemMax.Any())
            {
                MessageBox.Show("ArkPrimalItem.csv Data is not available.");
            }
        }
        #region ItemMaxTypeString 

        /// <summary>
        /// Unlike the crafting-cost add, the row is added even when the CSV yielded no items; the
        /// message appears and the new row has no choices. The new row is then selected.
        /// </summary>
        private void AddItemMax_ButtonClick(object sender, RoutedEventArgs e)
        {
            BindDataToComboBoxItemMaxTypeString();
            var newRow = new ItemMaxQuantityModel(comboBoxDataItemMax);
            itemMaxDataGridModels.Add(newRow);
            ItemMaxDataGrid.SelectedItem = newRow;
        }


        /// <summary>
        /// Removes the clicked row's model from the in-memory list only.
        /// </summary>
        private void DeleteItemMaxRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                var itemMaxRowModel = button.DataContext as ItemMaxQuantityModel;
                if (itemMaxRowModel != null)
                {
                    itemMaxDataGridModels.Remove(itemMaxRowModel);
                }
            }
        }






        #endregion

        #endregion
    }
}
