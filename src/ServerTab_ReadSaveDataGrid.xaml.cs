using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab
    {
        // Reading and wrinting INI files for ConfigOverrideItemMaxQuantity parameters
        // ----------------------------------------------------------------------------------------------------

        // Method to read INI files
        private void LoadDataFromIniFilItemMax()
        {
            // A failure while loading leaves the grid as it was and is reported, as on the refresh
            // path below.
            try
            {
                string iniFilePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");

                // Checks if the file exists
                if (!File.Exists(iniFilePath))
                {
                    return;
                }

                // Reading the file and filtering the desired lines
                string[] lines = File.ReadAllLines(iniFilePath);
                foreach (string lineItemMax in lines)
                {
                    if (lineItemMax.StartsWith("ConfigOverrideItemMaxQuantity="))
                    {
                        // Only the text after the key is passed on. StartsWith is case-sensitive
                        // and expects the key at column 0, so indented or differently cased lines
                        // are ignored.
                        ParseAndAddToDataGridsItemMax(lineItemMax.Substring("ConfigOverrideItemMaxQuantity=".Length));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshItemMaxDataGrid_ButtonClick(object sender, RoutedEventArgs e)
        {
            RefreshDataGridFromIni();
        }

        private void RefreshDataGridFromIni()
        {
            // Method to build the data grid with updates based on the ini file
            try
            {
                // Defines the path to the INI file
                string iniFilePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");

                // Checks if the file exists
                if (!File.Exists(iniFilePath))
                {
                    return;
                }

                // Reads the file
                var lines = File.ReadAllLines(iniFilePath);

                // Clears the DataGrid's data source before importing updates
                itemMaxDataGridModels.Clear();

                // The grid collection was cleared just before this loop, so a refresh replaces the
                // rows instead of appending duplicates.
                foreach (var line in lines)
                {
                    if (line.StartsWith("ConfigOverrideItemMaxQuantity="))
                    {
                        ParseAndAddToDataGridsItemMax(line.Substring("ConfigOverrideItemMaxQuantity=".Length));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ParseAndAddToDataGridsItemMax(string lineItemMax)
        {
            try
            {
                // Collapses any spaces around commas and equals signs so the regex below can
                // assume a tight layout, e.g. `ItemClassString = "X" , Quantity=(...)` becomes
                // `ItemClassString="X",Quantity=(...)`.
                string updatedLine = Regex.Replace(Regex.Replace(lineItemMax, @"\s*,\s*", ","), @"\s*=\s*", "=");
                // Group 1 is the class string, group 2 the quantity (digits and dots only, so a
                // signed or exponent value fails to match), and group 3 the flag. A line that does
                // not match adds no row and shows no error.
                string regex = @"ItemClassString=""([^""]+)"",Quantity=\(MaxItemQuantity=([\d\.]+),bIgnoreMultiplier=(True|False)\)";
                Match match = Regex.Match(updatedLine.Trim(), regex, RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    // The quantity stays a string and is written back unchanged on save, so a
                    // value such as "1.0" round-trips as "1.0" and is not normalised to a number.
                    string itemClassString = match.Groups[1].Value;
                    string maxItemQuantity = match.Groups[2].Value;
                    // The regex matches case-insensitively, so group 3 may be "true" or "TRUE";
                    // bool.Parse ignores case, so these parse the same as "True".
                    bool ignoreMultiplier = bool.Parse(match.Groups[3].Value);

                    // Find the matching ItemClassInfoItemMax object or create one
                    ItemClassInfoItemMax foundItemMax = comboBoxDataItemMax?.FirstOrDefault(x => x.ClassName == itemClassString)
                                        ?? new ItemClassInfoItemMax
                                        {
                                            ClassName = itemClassString,
                                            Category = "Saved",
                                            Name = itemClassString
                                        };

                    // Create the collection to assign
                    var selectedItemMaxTypeCollection = new ObservableCollection<ItemClassInfoItemMax> { foundItemMax };

                    // Create a new ItemMaxQuantityModel and add it to DataGrid
                    var model = new ItemMaxQuantityModel(selectedItemMaxTypeCollection)
                    {
                        MaxItemQuantity = maxItemQuantity,
                        IgnoreMultiplier = ignoreMultiplier
                    };

                    // Classes not found in the combo box data still get a row, under the "Saved"
                    // category with the class string as its name, so entries from the file are
                    // never dropped from the grid.
                    itemMaxDataGridModels.Add(model);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error parsing data from Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Action for the save game button
        private void SaveItemMax_ButtonClick(object sender, RoutedEventArgs e)
        {
            // The save rebuilds Game.ini from its current contents on disk, so edits made
            // elsewhere and not yet written to the file are not included.
            var warningResult = MessageBox.Show("Have you saved all changes to other settings in Game.ini? Unsaved changes will be lost. Do you want to continue?",
                                               "Warning",
                                               MessageBoxButton.YesNo,
                                               MessageBoxImage.Warning);
            if (warningResult == MessageBoxResult.No)
            {
                return; // Cancels the save operation
            }

            string filePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");
            string backupFilePath = filePath + "-ConfigOverrideItemMaxQuantity.bak";

            // Verificar se o arquivo INI existe
            if (!File.Exists(filePath))
            {
                MessageBox.Show("The Game.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Backup the original INI file if the file already exists
            try
            {
                // File.Copy with overwrite fails when the destination is read-only, so that
                // attribute is cleared first.
                if (File.Exists(backupFilePath))
                {
                    FileInfo backupFileInfo = new FileInfo(backupFilePath);
                    if (backupFileInfo.IsReadOnly)
                    {
                        backupFileInfo.IsReadOnly = false; // Removes the read-only attribute from the backup file if it exists
                    }
                }

                // Each save overwrites the same backup file, so it only ever holds the Game.ini
                // contents as they were just before the latest item-max save.
                File.Copy(filePath, backupFilePath, overwrite: true);
                MessageBox.Show("Backup created successfully to " + backupFilePath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to create a backup: {ex.Message}", "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // If no backup could be made, nothing is written to Game.ini.
                return;
            }

            // Read the file content
            try
            {
                List<string> linesItemMax;
                using (StreamReader reader = new StreamReader(filePath))
                {
                    linesItemMax = new List<string>();
                    while (!reader.EndOfStream)
                    {
                        linesItemMax.Add(reader.ReadLine()); // Adds each line individually to the list
                    }
                }

                // Find the [/script/shootergame.shootergamemode] section
                int sectionIndexItemMax = linesItemMax.FindIndex(line => line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase));

                // Lines before the header are kept as they are. Only item-max lines after the
                // header are removed, and the insert point is searched afterwards so it counts
                // against the shortened list.
                if (sectionIndexItemMax != -1) // If the section exists
                {
                    // Remove ConfigOverrideItemMaxQuantity lines after the [/script/shootergame.shootergamemode] section header
                    linesItemMax.RemoveAll(lineItemMax => lineItemMax.StartsWith("ConfigOverrideItemMaxQuantity=") && linesItemMax.IndexOf(lineItemMax) > sectionIndexItemMax);

                    // Find where the next section starts or set insert position to end of section
                    int nextSectionIndexItemMax = linesItemMax.FindIndex(sectionIndexItemMax + 1, lineItemMax => lineItemMax.StartsWith("[") && lineItemMax.EndsWith("]"));
                    // A section header is any line that starts with "[" and ends with "]" as
                    // written, with no trimming. With no later header, the rows go at the end of
                    // the file.
                    if (nextSectionIndexItemMax == -1) // If no new section found, insert at the end of the current section
                    {
                        nextSectionIndexItemMax = linesItemMax.Count;
                    }

                    // Add new ConfigOverrideItemMaxQuantity lines at the end of the target section
                    foreach (var modelItemMax in itemMaxDataGridModels)
                    {
                        // A bool formats as "True" or "False", which the load regex accepts, so
                        // saved rows read back with the same flag.
                        string updatedLine = $"ConfigOverrideItemMaxQuantity=(ItemClassString=\"{modelItemMax.SelectedItemMaxType.ClassName}\",Quantity=(MaxItemQuantity={modelItemMax.MaxItemQuantity},bIgnoreMultiplier={modelItemMax.IgnoreMultiplier}))";
                        // The post-increment keeps grid order. If the next header sits at index
                        // 10, three rows land at 10, 11 and 12, and the header moves to 13.
                        linesItemMax.Insert(nextSectionIndexItemMax++, updatedLine);
                    }
                }
                else // If the section ShooterGameMode does not exist
                {
                    // If section not found, add the data at the end of file as a fallback
                    foreach (var modelItemMax in itemMaxDataGridModels)
                    {
                        string updatedLine = $"ConfigOverrideItemMaxQuantity=(ItemClassString=\"{modelItemMax.SelectedItemMaxType.ClassName}\",Quantity=(MaxItemQuantity={modelItemMax.MaxItemQuantity},bIgnoreMultiplier={modelItemMax.IgnoreMultiplier}))";
                        linesItemMax.Add(updatedLine);
                    }
                }

                // Remove empty lines from the file
                var cleanedLinesItemMax = linesItemMax.Where(lineItemMax => !string.IsNullOrWhiteSpace(lineItemMax)).ToList();

                // Write the cleaned lines back to Game.ini
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    // Every blank or whitespace-only line in the whole file is dropped here,
                    // including ones that separated other sections.
                    foreach (var lineItemMax in cleanedLinesItemMax) // Write the cleaned list to the file
                    {
                        writer.WriteLine(lineItemMax);
                    }
                }
                MessageBox.Show("Configurations saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error writing to file Game.ini file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // The reload runs after both a successful and a failed write, but not when the save
            // stopped early at the prompt, the missing-file check or the backup step.
            Button_ReloadGame_Click(null, null);
        }

        // Reading and wrinting INI files for PlayerBaseStatMultipliers parameters
        // ----------------------------------------------------------------------------------------------------
        public CreatureStats SelectedCreature
        {
            get => selectedCreature;
            set
            {
                selectedCreature = value;
                // The change is raised before the value is pushed to each per-level row, so
                // bindings see the new creature before the rows do.
                OnPropertyChanged(nameof(SelectedCreature)); // Notify about changes
                UpdateSelectedCreatureInModels();
            }
        }
        private void UpdateSelectedCreatureInModels()
        {
            foreach (var model in statMultipliers)
            {
                // Every row shares the same selected creature, so changing it here changes it for
                // all rows.
                model.SelectedCreature = SelectedCreature;
            }
        }

        // Method to read INI files
        private void LoadDataFromIniFilePlayerBaseStats()
        {
            try
            {
                string iniFilePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");

                // Checks if the file exists
                if (!File.Exists(iniFilePath))
                {
                    return;
                }

                // Reading the file and filtering the desired lines
                string[] lines = File.ReadAllLines(iniFilePath);
                foreach (string line in lines)
                {
                    // Verify if the line contains the desired key
                    if (line.StartsWith("PlayerBaseStatMultipliers["))
                    {
                        // Rows are only collected here. Each row's attribute choices depend on
                        // every loaded index, so they are built once after the loop.
                        ParseAndAddToDataGridsPlayerBaseStats(line);
                    }
                }

                // Initialize available attributes for each model after loading the entire DataGrid to ensure correct binding
                UpdateAvailableAttributesForAllModels();

            }
            catch (Exception ex)
            {
                // Rows are appended, not replaced, so a caller that reloads must clear the
                // collection first.
                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Method to build the data grid based on the ini file and add the rows to the data grid
        private void ParseAndAddToDataGridsPlayerBaseStats(string line)
        {
            try
            {
                // Use regex to extract the attribute and value
                var match = Regex.Match(line, @"PlayerBaseStatMultipliers\[(\d+)\]=([\d\.]+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    // The regex only takes unsigned digits, so a negative index or value adds no
                    // row. An index too large for an int throws and is reported below.
                    int attributeIndex = int.Parse(match.Groups[1].Value);
                    // The value is read with the invariant culture so "1.5" parses the same on any
                    // system locale, then rounded, e.g. 1.256 becomes 1.26.
                    if (float.TryParse(match.Groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out float multiplier))
                    {
                        // Round the multiplier to 2 decimal places
                        float roundedMultiplier = (float)Math.Round(multiplier, 2);

                        // Create a new model instance and add it to the ObservableCollection
                        var model = new PlayerBaseStatMultiplierModel
                        {
                            AttributeIndex = attributeIndex,
                            Multiplier = roundedMultiplier
                        };
                        playerBaseStatMultiplierModels.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error parsing player base stats from Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Method to ensure all models only show available attributes
        private void UpdateAvailableAttributesForAllModels()
        {
            // Create a HashSet of selected indices for faster lookup
            var selectedIndices = new HashSet<int>(playerBaseStatMultiplierModels.Select(m => m.AttributeIndex));

            // Each row may pick any unused index plus its own current one. With rows on 0 and 3,
            // the row on 0 can choose 0 or any index except 3.
            foreach (var model in playerBaseStatMultiplierModels)
            {
                // Filter attributes to include only those that are not selected unless it's the currently selected attribute for this model
                model.AvailableAttributes = new ObservableCollection<AttributeInfo>(
                    PlayerBaseStatAttributes
                        .Where(attr => !selectedIndices.Contains(attr.Key) || attr.Key == model.AttributeIndex)
                        .Select(attr => new AttributeInfo { Index = attr.Key, Name = attr.Value })
                );
            }
        }

        private void SavePlayerBaseStats()
        {
            var warningResult = MessageBox.Show("Have you saved all changes to other settings in Game.ini? Unsaved changes will be lost. Do you want to continue?",
                                               "Warning",
                                               MessageBoxButton.YesNo,
                                               MessageBoxImage.Warning);
            if (warningResult == MessageBoxResult.No)
            {
                return; // Cancels the save operation if the user selects 'No'
            }

            string filePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");
            string backupFilePath = filePath + "-PlayerBaseStatMultipliers.bak";

            // Check if the config file exists
            if (!File.Exists(filePath))
            {
                MessageBox.Show("The Game.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Backup the original INI file if the file already exists
            try
            {
                if (File.Exists(backupFilePath))
                {
                    FileInfo backupFileInfo = new FileInfo(backupFilePath);
                    if (backupFileInfo.IsReadOnly)
                    {
                        backupFileInfo.IsReadOnly = false; // Removes the read-only attribute from the backup file if it exists
                    }
                }

                File.Copy(filePath, backupFilePath, overwrite: true);
                MessageBox.Show("Backup created successfully to " + backupFilePath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to create a backup: {ex.Message}", "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Read the file content
            try
            {
                List<string> lines;
                using (StreamReader reader = new StreamReader(filePath))
                {
                    lines = new List<string>();
                    while (!reader.EndOfStream)
                    {
                        lines.Add(reader.ReadLine()); // Adds each line individually to the list
                    }
                }

                // Find the [/script/shootergame.shootergamemode] section
                int sectionIndex = lines.FindIndex(line => line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase));

                if (sectionIndex != -1) // If the section exists
                {
                    // Remove PlayerBaseStatMultipliers lines after the [/script/shootergame.shootergamemode] section header
                    lines.RemoveAll(line => line.StartsWith("PlayerBaseStatMultipliers[") && lines.IndexOf(line) > sectionIndex);

                    // Find where the next section starts or set insert position to end of section
                    int nextSectionIndex = lines.FindIndex(sectionIndex + 1, line => line.StartsWith("[") && line.EndsWith("]"));
                    if (nextSectionIndex == -1) // If no new section found, insert at the end of the current section
                    {
                        nextSectionIndex = lines.Count;
                    }

                    // Add new PlayerBaseStatMultipliers lines at the end of the target section
                    foreach (var model in playerBaseStatMultiplierModels)
                    {
                        // "F2" with the invariant culture always writes two decimals with a dot,
                        // e.g. 1.5 is written as "1.50".
                        string updatedLine = $"PlayerBaseStatMultipliers[{model.AttributeIndex}]={(model.Multiplier.ToString("F2", CultureInfo.InvariantCulture))}";
                        lines.Insert(nextSectionIndex++, updatedLine);
                    }
                }
                else // If the section ShooterGameMode does not exist
                {
                    // If section not found, add the data at the end of file as a fallback
                    foreach (var model in playerBaseStatMultiplierModels)
                    {
                        string updatedLine = $"PlayerBaseStatMultipliers[{model.AttributeIndex}]={(model.Multiplier.ToString("F2", CultureInfo.InvariantCulture))}";
                        lines.Add(updatedLine);
                    }
                }

                // Remove empty lines from the file
                var cleanedLines = lines.Where(line => !string.IsNullOrWhiteSpace(line)).ToList();

                // Write the cleaned lines back to Game.ini
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    foreach (var line in cleanedLines) // Write the cleaned list to the file
                    {
                        writer.WriteLine(line);
                    }
                }
                MessageBox.Show("Configurations saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error writing to Game.ini file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        // Button action to add the missing rows
        private void AddPlayerStat_ButtonClick(object sender, RoutedEventArgs e)
        {
            foreach (var attribute in PlayerBaseStatAttributes.Keys)
            {
                // Indices 6, 8, 9, 10 and 11 are never added by this shortcut, and existing rows
                // are not duplicated. New rows start at 1.0.
                if (attribute != 6 && attribute != 8 && attribute != 9 && attribute != 10 && attribute != 11 &&
                    !playerBaseStatMultiplierModels.Any(model => model.AttributeIndex == attribute))
                {
                    var newModel = new PlayerBaseStatMultiplierModel
                    {
                        AttributeIndex = attribute,
                        Multiplier = GetDefaultMultiplier(attribute)
                    };
                    playerBaseStatMultiplierModels.Add(newModel);
                }
            }

            // Ensure only the first row is selected after adding the new row
            if (PlayerBaseStatDataGrid.Items.Count > 0)
            {
                // Selecting the first row avoids leaving several rows highlighted after the bulk
                // add.
                PlayerBaseStatDataGrid.SelectedItem = PlayerBaseStatDataGrid.Items[0];
            }

            // Call this to ensure all models are updated after adding new row from the shorcut
            UpdateAvailableAttributesForAllModels();
        }

        private void DeletePlayerStatRow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.DataContext is PlayerBaseStatMultiplierModel itemToDelete)
            {
                playerBaseStatMultiplierModels.Remove(itemToDelete);
                // After deletion, update available attributes
                UpdateAvailableAttributesForAllModels();
            }
        }

        private void RefreshPlayerStatDataGrid_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Method to build the data grid with updates based on the ini file
            playerBaseStatMultiplierModels.Clear(); // Prevent duplicate rows for not clearing data source
            LoadDataFromIniFilePlayerBaseStats();
        }

        private void SavePlayerBaseStats_ButtonClick(object sender, RoutedEventArgs e)
        {
            SavePlayerBaseStats();
        }

        private int GetFirstAvailableAttributeIndex()
        {
            var selectedIndices = new HashSet<int>(playerBaseStatMultiplierModels.Select(m => m.AttributeIndex));

            // The first key not in use, in dictionary order, is returned. When every key is used,
            // the result is -1.
            foreach (var key in PlayerBaseStatAttributes.Keys)
            {
                if (!selectedIndices.Contains(key))
                {
                    return key;
                }
            }

            return -1; // No available attributes
        }

        private void ParseMultiplier(string line)
        {
            if (line.StartsWith("PerLevelStatsMultiplier_"))
            {
                try
                {
                    // A key such as "PerLevelStatsMultiplier_DinoTamed[3]" splits on '=' into key
                    // and value. A line with no '=' throws on parts[1] and is reported in the
                    // catch.
                    string[] parts = line.Split('=');
                    string key = parts[0];
                    if (double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                    {
                        double roundedValue = Math.Round(value, 2);
                        // Splitting on the brackets turns "PerLevelStatsMultiplier_DinoTamed[3]"
                        // into "PerLevelStatsMultiplier_DinoTamed" and "3". Any other shape goes
                        // to the else branch.
                        string[] keyParts = key.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                        if (keyParts.Length == 2)
                        {
                            string statType = keyParts[0].Replace("PerLevelStatsMultiplier_", "");
                            int attributeIndex = int.Parse(keyParts[1]);

                            // One row exists per attribute index and is shared by all stat types,
                            // so Player and Dino lines for index 3 fill the same row.
                            StatMultiplierModel model = statMultipliers.FirstOrDefault(m => m.AttributeIndex == attributeIndex);
                            if (model == null)
                            {
                                model = new StatMultiplierModel { AttributeIndex = attributeIndex };
                                statMultipliers.Add(model);
                            }

                            // An unknown stat type still creates the row but sets no value and no
                            // save flag.
                            switch (statType)
                            {
                                case "Player":
                                    model.PlayerMultiplier = roundedValue;
                                    model.SavePlayerMultiplier = true;
                                    foundPlayerMultipliers.Add(attributeIndex);
                                    break;
                                case "DinoWild":
                                    model.DinoWildMultiplier = roundedValue;
                                    model.SaveDinoWildMultiplier = true;
                                    foundDinoWildMultipliers.Add(attributeIndex);
                                    break;
                                case "DinoTamed":
                                    model.DinoTamedMultiplier = roundedValue;
                                    model.SaveDinoTamedMultiplier = true;
                                    foundDinoTamedMultipliers.Add(attributeIndex);
                                    break;
                                case "DinoTamed_Add":
                                    model.DinoTamedAddMultiplier = roundedValue;
                                    model.SaveDinoTamedAddMultiplier = true;
                                    foundDinoTamedAddMultipliers.Add(attributeIndex);
                                    break;
                                case "DinoTamed_Affinity":
                                    model.DinoTamedAffinityMultiplier = roundedValue;
                                    model.SaveDinoTamedAffinityMultiplier = true;
                                    foundDinoTamedAffinityMultipliers.Add(attributeIndex);
                                    break;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Key format invalid, expected 3 parts in the key: " + line, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error parsing line: " + line + ". " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void UpdateCheckboxStatesAfterLoading()
        {
            foreach (var model in statMultipliers)
            {
                // A row's save flag is true only when the file contained that stat type for that
                // index.
                model.SavePlayerMultiplier = foundPlayerMultipliers.Contains(model.AttributeIndex);
                model.SaveDinoWildMultiplier = foundDinoWildMultipliers.Contains(model.AttributeIndex);
                model.SaveDinoTamedMultiplier = foundDinoTamedMultipliers.Contains(model.AttributeIndex);
                model.SaveDinoTamedAddMultiplier = foundDinoTamedAddMultipliers.Contains(model.AttributeIndex);
                model.SaveDinoTamedAffinityMultiplier = foundDinoTamedAffinityMultipliers.Contains(model.AttributeIndex);
            }
        }

        private void LoadPerLevelPlayerStats()
        {
            string filePath = Path.Combine(serverPath, @"ShooterGame\Saved\Config\WindowsServer\Game.ini");
            if (!File.Exists(filePath)) return;

            try
            {
                string[] lines = File.ReadAllLines(filePath);
                // The found-sets are cleared with the rows, since the checkbox pass below relies
                // on them holding only this file's keys.
                statMultipliers.Clear(); // Clear existing data to avoid duplication
                foundPlayerMultipliers.Clear();
                foundDinoWildMultipliers.Clear();
                foundDinoTamedMultipliers.Clear();
                foundDinoTamedAddMultipliers.Clear();
                foundDinoTamedAffinityMultipliers.Clear();

                foreach (var line in lines)
                {
                    ParseMultiplier(line);
                }

                // The grid is re-pointed at the collection after parsing so it shows the reloaded
                // rows.
                StatMultipliersDataGrid.ItemsSource = statMultipliers; // This binds the updated ObservableCollection to the DataGrid

                // The checkboxes are recomputed from the found-sets, so any flag left true on a
                // row not present in the file is turned off.
                UpdateCheckboxStatesAfterLoading();
                UpdateSelectedCreatureInModels();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading Game.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshPerLevelPlayerStatDataGrid_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Method to build the data grid with updates based on the ini file
            LoadPerLevelPlayerStats();
        }

        // Button action to add the missing rows
        private void AddDinoTamedStat_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Unlike the player base-stat shortcut, every known index is added here, including 6
            // and 8 to 11. All five multipliers start from the default.
            foreach (var attribute in PlayerBaseStatAttributes.Keys)
            {
                if (!statMultipliers.Any(sm => sm.AttributeIndex == attribute))
                {
                    var newModel = new StatMultiplierModel
                    {
                        AttributeIndex = attribute,
                        PlayerMultiplier = GetDefaultMultiplier(attribute),
                        DinoTamedMultiplier = GetDefaultMultiplier(attribute),
                        DinoTamedAddMultiplier = GetDefaultMultiplier(attribute),
                        DinoTamedAffinityMultiplier = GetDefaultMultiplier(attribute),
                        DinoWildMultiplier = GetDefaultMultiplier(attribute)
                    };
                    statMultipliers.Add(newModel);
                }
            }
            UpdateSelectedCreatureInModels();

            // Ensure only the first row is selected after adding a new row from the shortcut
            if (StatMultipliersDataGrid.Items.Count > 0)
            {
                StatMultipliersDataGrid.SelectedItem = StatMultipliersDataGrid.Items[0];
            }
        }

        /// <summary>
        /// Every listed index, and any other value, currently returns 1.0. The cases only mark
        /// where per-stat defaults would differ.
        /// </summary>
        private float GetDefaultMultiplier(int attributeIndex)
        {
            switch (attributeIndex)
            {
                case 0: // Health
                    return 1.0f;
                case 1: // Stamina
                    return 1.0f;
                case 2: // Torpidity
                    return 1.0f;
                case 3: // Oxygen
                    return 1.0f;
                case 4: // Food
                    return 1.0f;
                case 5: // Water
                    return 1.0f;
                case 6: // Temperature
                    return 1.0f;
                case 7: // Weight
                    return 1.0f;
                case 8: // Melee Damage
                    return 1.0f;
                case 9: // Movement Speed
                    return 1.0f;
                case 10: // Fortitude
                    return 1.0f;
                case 11: // Crafting Speed
                    return 1.0f;
                default:
                    return 1.0f;
            }
        }

        private void SavePerLevelBaseStats_ButtonClick(object sender, RoutedEventArgs e)
        {
            SavePerLevelPlayerStat();
        }
    }
}
