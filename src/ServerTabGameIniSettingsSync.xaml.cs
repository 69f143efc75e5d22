/*
 * Reads a source Game.ini, sorts its keys into collapsible category lists of checkboxes, and
 * copies the checked settings into the INI files of the checked destination profiles. The
 * constructor loads the source file once: normal keys are parsed, and each key's value is stored
 * in settingsToSync under a "Section:Key" label. Lines beginning with a special prefix are kept
 * out of parsing and offered as whole lines. Checking or unchecking a box adds or removes its text
 * in selectedSettings or selectedSpecialLines. The sync button passes both sets to
 * SyncSelectedSettings for each checked profile, which backs up, edits and rewrites that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IniParser;

namespace ASADedicatedManager
{
    /// <summary>
    /// Interaction logic for ServerTabGameIniSettingsSync.xaml
    /// </summary>
    public partial class ServerTabGameIniSettingsSync : Window, IDisposable
    {
        /// <summary>
        /// Name and file path of each destination profile, in the order the caller gives them; each
        /// pair becomes one checkbox in ProfilesPanel, with the path held in the checkbox's Tag.
        /// </summary>
        private readonly List<(string profileName, string profilePath)> profilePaths;
        /// <summary>
        /// Labels of the checked normal settings, each in "Section:Key" form; kept in step with the
        /// checkboxes by CheckBox_Checked and CheckBox_Unchecked.
        /// </summary>
        private readonly HashSet<string> selectedSettings;
        /// <summary>
        /// Maps every "Section:Key" label shown in a category list to its value in the source file.
        /// SyncSelectedSettings looks values up here, so each label in selectedSettings must also
        /// be a key in this dictionary.
        /// </summary>
        private readonly Dictionary<string, string> settingsToSync;
        /// <summary>
        /// Game.ini being copied from; it is read only once, during construction.
        /// </summary>
        private readonly string sourceFilePath;

        // Hashset to store the sections to exclude
        private readonly HashSet<string> sectionsToExclude = new HashSet<string>();

        // Hashset to store the selected special lines
        private readonly HashSet<string> selectedSpecialLines = new HashSet<string>();

        /// <summary>
        /// Loading must come before PopulateProfiles only for display order; the two steps fill
        /// separate panels and share no state.
        /// </summary>
        public ServerTabGameIniSettingsSync(string sourceFilePath, List<(string profileName, string profilePath)> profilePaths)
        {
            InitializeComponent();
            this.sourceFilePath = sourceFilePath;
            this.profilePaths = profilePaths;
            settingsToSync = new Dictionary<string, string>();
            selectedSettings = new HashSet<string>();

            // When reading fails, this shows an error and returns before any category is built,
            // but the profile list is still filled and the window still opens.
            LoadSettingsFromSourceFile();
            PopulateProfiles();

            // Closing the window runs Dispose, so the panels are emptied as soon as the window
            // closes.
            Closed += ServerTabGameIniSettingsSync_Closed;
        }

        /// <summary>
        /// Standard dispose pattern: the managed cleanup runs once, and the finalizer is then
        /// skipped.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs from the Closed event hooked up in the constructor.
        /// </summary>
        private void ServerTabGameIniSettingsSync_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        private bool disposed = false;

        /// <summary>
        /// The disposed flag makes a second call a no-op, so closing the window and then calling
        /// Dispose explicitly clears the panels only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // UI elements are touched only when called from Dispose(), not from the finalizer,
            // which may run on another thread.
            if (disposing)
            {
                // Code to dispose managed resources
                ProfilesPanel.Children.Clear();
                MainPanel.Children.Clear();
            }

            disposed = true;
        }

        /// <summary>
        /// Calls Dispose(false), so no UI element is touched here.
        /// </summary>
        ~ServerTabGameIniSettingsSync()
        {
            Dispose(false);
        }

        /// <summary>
        /// Adds one checkbox per profile; SyncButton_Click later reads the checked ones back
        /// through their Tag to get the file path.
        /// </summary>
        private void PopulateProfiles()
        {
            foreach (var (profileName, profilePath) in profilePaths)
            {
                // The checkbox has no Checked handler; its state is read only when the sync button
                // is clicked.
                var checkBox = new CheckBox
                {
                    Content = profileName,
                    Tag = profilePath,
                    Margin = new Thickness(5)
                };

                ProfilesPanel.Children.Add(checkBox);
            }
        }

        /// <summary>
        /// Keys that begin with a special prefix are skipped in the category lists, because those
        /// settings are offered as whole lines in the Special Settings group. The test is a
        /// case-sensitive prefix match, so "DinoClassDamageMultipliers" is skipped because it
        /// begins with "DinoClass".
        /// </summary>
        private bool IsKeyToExclude(string keygame)
        {
            // Check if the key starts with any of the specified prefixes
            return keygame.StartsWith("OverrideEngramEntries") ||
                   keygame.StartsWith("OverrideNamedEngramEntries") ||
                   keygame.StartsWith("OverridePlayerLevelEngramPoints") ||
                   keygame.StartsWith("LevelExperienceRampOverrides") ||
                   keygame.StartsWith("EngramEntryAutoUnlocks") ||
                   keygame.StartsWith("DinoSpawnWeightMultipliers") ||
                   keygame.StartsWith("DinoClass") ||
                   keygame.StartsWith("TamedDinoClass") ||
                   keygame.StartsWith("HarvestResourceItemAmountClassMultipliers") ||
                   keygame.StartsWith("NPCReplacements") ||
                   keygame.StartsWith("ConfigOverride") ||
                   keygame.StartsWith("ConfigAdd") ||
                   keygame.StartsWith("ConfigSubtract") ||
                   keygame.StartsWith("MutagenLevelBoost") ||
                   keygame.StartsWith("PerLevelStatsMultiplier") ||
                   keygame.StartsWith("PlayerBaseStatMultipliers") ||
                   keygame.StartsWith("ItemStatClamps") ||
                   keygame.StartsWith("MutagenLevelBoost_Bred");
        }

        /// <summary>
        /// Builds the whole settings tree. It reads the file as UTF-8 and splits off the special
        /// lines, then parses the remainder with IniParser. It then adds one expander per category
        /// in a fixed order, and finally adds the Special Settings expander with the lines it split
        /// off.
        /// </summary>
        private void LoadSettingsFromSourceFile()
        {
            var parser = new FileIniDataParser();
            // With duplicate keys allowed and overridden, a key that repeats in a section keeps
            // its last value instead of making parsing fail.
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            // An empty spacer makes the parser write "key=value" with no spaces around the equals
            // sign.
            parser.Parser.Configuration.AssigmentSpacer = "";
            IniParser.Model.IniData data;

            // Initialize the list to store special lines
            var specialLines = new List<string>();

            // Any read or parse failure ends up in the single catch below.
            try
            {
                // Read all lines from the source file
                var lines = File.ReadAllLines(sourceFilePath, System.Text.Encoding.UTF8);

                // Separate special lines from the rest
                var filteredLines = new List<string>();

                foreach (var line in lines)
                {
                    // A line is special only if the prefix starts at its first character; an
                    // indented line is parsed as a normal key instead. Special lines are kept as
                    // full text, value included.
                    if (line.StartsWith("OverrideEngramEntries") ||
                        line.StartsWith("OverrideNamedEngramEntries") ||
                        line.StartsWith("OverridePlayerLevelEngramPoints") ||
                        line.StartsWith("LevelExperienceRampOverrides") ||
                        line.StartsWith("EngramEntryAutoUnlocks") ||
                        line.StartsWith("DinoSpawnWeightMultipliers") ||
                        line.StartsWith("DinoClass") ||
                        line.StartsWith("TamedDinoClass") ||
                        line.StartsWith("HarvestResourceItemAmountClassMultipliers") ||
                        line.StartsWith("NPCReplacements") ||
                        line.StartsWith("ConfigOverride") ||
                        line.StartsWith("ConfigAdd") ||
                        line.StartsWith("ConfigSubtract") ||
                        line.StartsWith("MutagenLevelBoost") ||
                        line.StartsWith("PerLevelStatsMultiplier") ||
                        line.StartsWith("PlayerBaseStatMultipliers") ||
                        line.StartsWith("ItemStatClamps") ||
                        line.StartsWith("MutagenLevelBoost_Bred"))
                    {
                        specialLines.Add(line);
                    }
                    else
                    {
                        filteredLines.Add(line);
                    }
                }

                // Join the filtered lines back together
                var filteredContent = string.Join(Environment.NewLine, filteredLines);

                // Use the filtered content to read the data
                using (var memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(filteredContent)))
                using (var reader = new StreamReader(memStream))
                {
                    // The parser reads the lines that were kept, joined again in memory, so the
                    // file on disk is not opened a second time.
                    data = parser.ReadData(reader);
                }
            }
            catch (Exception ex)
            {
                // The method returns without building any expander; MainPanel stays empty, and the
                // sync button then reports that nothing is selected.
                MessageBox.Show("An error occurred while reading the source INI file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Category: Player settings
            CreateCategoryExpander("Player Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateRed"), MainPanel, data, IsPlayergameSetting);

            // Category: World settings
            CreateCategoryExpander("World Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen"), MainPanel, data, IsWorldSettingsgameSetting);

            // Category: Crops settings
            CreateCategoryExpander("Crops Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateOliveGreen"), MainPanel, data, IsCropsgameSetting);

            // Category: Dino baby settings
            CreateCategoryExpander("Dino Baby Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen"), MainPanel, data, IsDinoBabygameSetting);

            // Category: Dino settings
            CreateCategoryExpander("Dino Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateGreen"), MainPanel, data, IsDinogameSetting);

            // Category: Tribe settings
            CreateCategoryExpander("Tribe Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateRedBrown"), MainPanel, data, IsTribegameSetting);

            // Category: Engrams settings
            CreateCategoryExpander("Engrams Settings", (DataTemplate)FindResource("ExpanderHeaderTemplatePurple"), MainPanel, data, IsEngramsgameSetting);

            // Category: Resources settings
            CreateCategoryExpander("Resources Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateBlueGray"), MainPanel, data, IsResourcesgameSetting);

            // Category: Turrets settings
            CreateCategoryExpander("Turrets Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateOrange"), MainPanel, data, IsTurretsgameSetting);

            // Uncategorized entries
            CreateCategoryExpander("Unclassified Settings", (DataTemplate)FindResource("ExpanderHeaderTemplateNeutralGray"), MainPanel, data, IsUnclassifiedSetting);

            // Category: Special settings
            DisplaySpecialLines(specialLines);
        }

        /// <summary>
        /// Builds an expander, open by default, with one checkbox per special line. The full line
        /// text is the checkbox content, and that content is what later gets written to destination
        /// files.
        /// </summary>
        private void DisplaySpecialLines(List<string> specialLines)
        {
            // Create a new Expander for special settings
            var specialExpander = new Expander
            {
                Header = "Special Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateNeutralGray"),
                IsExpanded = true
            };

            // Create a new StackPanel to hold the special settings
            var specialSettingsPanel = new StackPanel();

            // Create the "Select All" toggle button
            var selectAllCheckboxSpecial = new CheckBox { Content = "Select All" };
            // Setting each child's IsChecked fires its Checked or Unchecked handler, which is how
            // Select All fills or empties selectedSpecialLines.
            selectAllCheckboxSpecial.Checked += (s, e) => SelectAllInCategory(specialSettingsPanel, true);
            selectAllCheckboxSpecial.Unchecked += (s, e) => SelectAllInCategory(specialSettingsPanel, false);
            specialSettingsPanel.Children.Add(selectAllCheckboxSpecial);

            // Add special lines to the new StackPanel
            foreach (var line in specialLines)
            {
                // Create a CheckBox for each special line
                var checkBox = new CheckBox
                {
                    Content = line,
                    Margin = new Thickness(5)
                };
                // These handlers send the line to selectedSpecialLines, since IsSpecialLine
                // matches its prefix.
                checkBox.Checked += CheckBox_Checked;
                checkBox.Unchecked += CheckBox_Unchecked;
                specialSettingsPanel.Children.Add(checkBox);
            }

            // Assign the special settings panel as content for the Expander
            specialExpander.Content = specialSettingsPanel;

            // Add the special settings expander to the main panel
            MainPanel.Children.Add(specialExpander);
        }

        /// <summary>
        /// Catch-all filter: a key lands here only when none of the nine named category filters
        /// accept it, so every parsed key that survives IsKeyToExclude shows up in at least one
        /// list.
        /// </summary>
        private bool IsUnclassifiedSetting(string sectionName, string key)
        {
            return !IsPlayergameSetting(sectionName, key) &&
                   !IsWorldSettingsgameSetting(sectionName, key) &&
                   !IsCropsgameSetting(sectionName, key) &&
                   !IsDinoBabygameSetting(sectionName, key) &&
                   !IsDinogameSetting(sectionName, key) &&
                   !IsTribegameSetting(sectionName, key) &&
                   !IsEngramsgameSetting(sectionName, key) &&
                   !IsResourcesgameSetting(sectionName, key) &&
                   !IsTurretsgameSetting(sectionName, key);
        }

        /// <summary>
        /// Every category filter ignores sectionName and tests only the key name, so a key with the
        /// same name in two sections goes to the same category both times.
        /// </summary>
        private bool IsPlayergameSetting(string sectionName, string key)
        {
            var playerSettings = new List<string>
            {
                "HarvestXPMultiplier",
                "PlayerHarvestingDamageMultiplier",
                "LimitNonPlayerDroppedItemsCount",
                "LimitNonPlayerDroppedItemsRange",
                "OverrideMaxExperiencePointsPlayer",
                "CraftingSkillBonusMultiplier",
                "CraftXPMultiplier",
                "HairGrowthSpeedMultiplier",
                "GenericXPMultiplier",
                "KillXPMultiplier",
                "MaxFallSpeedMultiplier",
                "PoopIntervalMultiplier",
                "UseCorpseLifeSpanMultiplier"
            };

            // List.Contains is case-sensitive and exact, so "harvestxpmultiplier" would fall
            // through to Unclassified.
            return playerSettings.Contains(key);
        }

        private bool IsWorldSettingsgameSetting(string sectionName, string key)
        {
            var worldSettings = new List<string>
            {
                "bAutoPvETimer",
                "bAutoPvEUseSystemTime",
                "BaseTemperatureMultiplier",
                "bIncreasePvPRespawnInterval",
                "FastDecayInterval",
                "FishingLootQualityMultiplier",
                "FuelConsumptionIntervalMultiplier",
                "GlobalCorpseDecompositionTimeMultiplier",
                "GlobalItemDecompositionTimeMultiplier",
                "GlobalSpoilingTimeMultiplier",
                "IncreasePvPRespawnIntervalBaseAmount",
                "IncreasePvPRespawnIntervalCheckPeriod",
                "IncreasePvPRespawnIntervalMultiplier",
                "PreventOfflinePvPConnectionInvincibleInterval",
                "PvPZoneStructureDamageMultiplier",
                "SpecialXPMultiplier",
                "SupplyCrateLootQualityMultiplier",
                "AdjustableMutagenSpawnDelayMultiplier",
                "BaseHexagonRewardMultiplier",
                "HexagonCostMultiplier",
                "bAllowCustomRecipes",
                "CustomRecipeEffectivenessMultiplier",
                "CustomRecipeSkillMultiplier",
                "bAllowPlatformSaddleMultiFloors",
                "AutoPvEStartTimeSeconds",
                "AutoPvEStopTimeSeconds",
                "bAllowUnlimitedRespecs",
                "bDisableFriendlyFire",
                "bDisableLootCrates",
                "bDisableStructurePlacementCollision",
                "bIgnoreStructuresPreventionVolumes",
                "bPvEDisableFriendlyFire",
                "bShowCreativeMode",
                "bUseCorpseLocator",
                "bUseSingleplayerSettings",
                "bUseTameLimitForStructuresOnly",
                "DestroyTamesOverLevelClamp",
                "ExcludeItemIndices",
                "GlobalPoweredBatteryDurabilityDecreasePerSecond",
                "PreventBreedingForClassNames",
                "PreventTransferForClassNames",
                "StructureDamageRepairCooldown",
                "bDisableHexagonStore",
                "bDisableDefaultMapItemSets",
                "bDisableGenesisMissions",
                "bDisableWorldBuffs",
                "bEnableWorldBuffScaling",
                "bGenesisUseStructuresPreventionVolumes",
                "WorldBuffScalingEfficacy"
            };

            return worldSettings.Contains(key);
        }

        private bool IsCropsgameSetting(string sectionName, string key)
        {
            var cropsSettings = new List<string>
            {
                "CropDecaySpeedMultiplier",
                "CropGrowthSpeedMultiplier"
            };

            return cropsSettings.Contains(key);
        }

        private bool IsDinoBabygameSetting(string sectionName, string key)
        {
            var dinoBabySettings = new List<string>
            {
                "BabyCuddleGracePeriodMultiplier",
                "BabyCuddleIntervalMultiplier",
                "BabyCuddleLoseImprintQualitySpeedMultiplier",
                "BabyFoodConsumptionSpeedMultiplier",
                "BabyImprintAmountMultiplier",
                "BabyImprintingStatScaleMultiplier",
                "BabyMatureSpeedMultiplier"
            };

            return dinoBabySettings.Contains(key);
        }

        private bool IsDinogameSetting(string sectionName, string key)
        {
            var dinoSettings = new List<string>
            {
                "bAllowFlyerSpeedLeveling",
                "bAllowSpeedLeveling",
                "bAllowUnclaimDinos",
                "bDisableDinoBreeding",
                "bDisableDinoRiding",
                "bDisableDinoTaming",
                "bFlyerPlatformAllowUnalignedDinoBasing",
                "bPassiveDefensesDamageRiderlessDinos",
                "bUseDinoLevelUpAnimations",
                "OverrideMaxExperiencePointsDino",
                "PreventDinoTameClassNames",
                "DinoHarvestingDamageMultiplier",
                "TamedDinoCharacterFoodDrainMultiplier",
                "TamedDinoTorporDrainMultiplier",
                "WildDinoCharacterFoodDrainMultiplier",
                "WildDinoTorporDrainMultiplier",
                "EggHatchSpeedMultiplier",
                "LayEggIntervalMultiplier",
                "MatingIntervalMultiplier",
                "MatingSpeedMultiplier",
                "PassiveTameIntervalMultiplier"
            };

            return dinoSettings.Contains(key);
        }

        private bool IsTribegameSetting(string sectionName, string key)
        {
            var tribeSettings = new List<string>
            {
                "MaxNumberOfPlayersInTribe",
                "bPvEAllowTribeWar",
                "bPvEAllowTribeWarCancel",
                "MaxAlliancesPerTribe",
                "MaxTribeLogs",
                "MaxTribesPerAlliance",
                "TribeSlotReuseCooldown"
            };

            return tribeSettings.Contains(key);
        }

        private bool IsEngramsgameSetting(string sectionName, string key)
        {
            var engramsSettings = new List<string>
            {
                "bAutoUnlockAllEngrams",
                "bOnlyAllowSpecifiedEngrams",
                "bHexStoreAllowOnlyEngramTradeOption"
            };

            return engramsSettings.Contains(key);
        }

        private bool IsResourcesgameSetting(string sectionName, string key)
        {
            var resourcesSettings = new List<string>
            {
                "ResourceNoReplenishRadiusPlayers",
                "ResourceNoReplenishRadiusStructures"
            };

            return resourcesSettings.Contains(key);
        }

        private bool IsTurretsgameSetting(string sectionName, string key)
        {
            var turretsSettings = new List<string>
            {
                "bHardLimitTurretsInRange",
                "bLimitTurretsInRange",
                "DinoTurretDamageMultiplier",
                "LimitTurretsNum",
                "LimitTurretsRange"
            };

            return turretsSettings.Contains(key);
        }

        /// <summary>
        /// Adds one expander listing every parsed key, across all sections, that the filter
        /// accepts. Each label is "Section:Key", and the key's value is stored in settingsToSync. A
        /// Select All box at the top toggles all of them. The expander is added even when no key
        /// matches, and then holds only Select All.
        /// </summary>
        private void CreateCategoryExpander(string header, DataTemplate headerTemplate, StackPanel parent, IniParser.Model.IniData data, Func<string, string, bool> filter)
        {
            var expander = new Expander
            {
                Header = header,
                HeaderTemplate = headerTemplate,
                IsExpanded = false
            };

            // Create a StackPanel for the expander content
            var stackPanel = new StackPanel();
            expander.Content = stackPanel;

            // Create the "Select All" toggle button
            var selectAllCheckbox = new CheckBox { Content = "Select All" };
            selectAllCheckbox.Checked += (s, e) => SelectAllInCategory(stackPanel, true);
            selectAllCheckbox.Unchecked += (s, e) => SelectAllInCategory(stackPanel, false);
            stackPanel.Children.Add(selectAllCheckbox);

            // Iterate over each section and key
            foreach (var sectionData in data.Sections)
            {
                // Check if the current section should be excluded
                if (sectionsToExclude.Contains(sectionData.SectionName))
                {
                    // Sections listed in sectionsToExclude are left out entirely.
                    continue;
                }

                // Each key of each section is first checked against the special prefixes, then
                // against the category filter.
                foreach (var keyData in sectionData.Keys)
                {
                    // Check if the key should be excluded based on prefixes
                    if (IsKeyToExclude(keyData.KeyName)) continue;

                    // Example: section "/script/shootergame.shootergamemode" with key
                    // "CropGrowthSpeedMultiplier" passes IsCropsgameSetting and becomes the label
                    // "/script/shootergame.shootergamemode:CropGrowthSpeedMultiplier".
                    if (filter(sectionData.SectionName, keyData.KeyName))
                    {
                        // Create a checkbox with the key name
                        string content = sectionData.SectionName + ":" + keyData.KeyName;
                        // The label doubles as the lookup key in settingsToSync and is later split
                        // on ':' to recover the section and key.
                        var checkbox = new CheckBox { Content = content };
                        checkbox.Checked += CheckBox_Checked;
                        checkbox.Unchecked += CheckBox_Unchecked;
                        // Indexer assignment overwrites an earlier value for the same label.
                        stackPanel.Children.Add(checkbox);

                        // Store the setting key-value to the dictionary
                        settingsToSync[content] = keyData.Value;
                    }
                }
            }

            parent.Children.Add(expander);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox && checkBox.Content != null)
            {
                string content = checkBox.Content.ToString();

                // Check if the checked box is for a special line
                if (IsSpecialLine(content))
                {
                    // Normal labels start with a section name rather than a special prefix, so in
                    // practice only Special Settings lines take this branch.
                    selectedSpecialLines.Add(content);
                }
                else
                {
                    selectedSettings.Add(content);
                }
            }
        }

        /// <summary>
        /// Mirrors CheckBox_Checked; removing a label that is not in the set changes nothing.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox && checkBox.Content != null)
            {
                string content = checkBox.Content.ToString();

                // Check if the unchecked box is for a special line
                if (IsSpecialLine(content))
                {
                    selectedSpecialLines.Remove(content);
                }
                else
                {
                    selectedSettings.Remove(content);
                }
            }
        }

        /// <summary>
        /// Uses the same prefix set as IsKeyToExclude and the split in LoadSettingsFromSourceFile.
        /// It works on checkbox labels and on raw destination lines, so all of these checks must
        /// change together.
        /// </summary>
        private bool IsSpecialLine(string content)
        {
            // Check if the content corresponds to a special line based on its prefix
            return content.StartsWith("OverrideEngramEntries") ||
                   content.StartsWith("OverrideNamedEngramEntries") ||
                   content.StartsWith("OverridePlayerLevelEngramPoints") ||
                   content.StartsWith("LevelExperienceRampOverrides") ||
                   content.StartsWith("EngramEntryAutoUnlocks") ||
                   content.StartsWith("DinoSpawnWeightMultipliers") ||
                   content.StartsWith("DinoClass") ||
                   content.StartsWith("TamedDinoClass") ||
                   content.StartsWith("HarvestResourceItemAmountClassMultipliers") ||
                   content.StartsWith("NPCReplacements") ||
                   content.StartsWith("ConfigOverride") ||
                   content.StartsWith("ConfigAdd") ||
                   content.StartsWith("ConfigSubtract") ||
                   content.StartsWith("MutagenLevelBoost") ||
                   content.StartsWith("PerLevelStatsMultiplier") ||
                   content.StartsWith("PlayerBaseStatMultipliers") ||
                   content.StartsWith("ItemStatClamps") ||
                   content.StartsWith("MutagenLevelBoost_Bred");
        }

        /// <summary>
        /// Checks that at least one setting or special line is selected, then that at least one
        /// profile is checked. It then syncs each profile and closes the window only when every
        /// profile succeeded.
        /// </summary>
        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            // Both sets count, so a sync with only special lines checked is allowed.
            if (selectedSettings.Count == 0 && selectedSpecialLines.Count == 0)
            {
                MessageBox.Show("Please select at least one setting to sync.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Tag holds the profile path set in PopulateProfiles.
            var selectedDests = ProfilesPanel.Children.OfType<CheckBox>()
                .Where(cb => cb.IsChecked == true)
                .Select(cb => cb.Tag.ToString())
                .ToList();

            // Returns with the window open, so the selection is kept for another try.
            if (selectedDests.Count == 0)
            {
                MessageBox.Show("Please select at least one profile to sync.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A profile that fails has shown its own message; the success message below appears
            // only when every profile was synced, otherwise the window stays open.
            bool allSynchronized = true;
            // The compound "&=" always evaluates its right side, so every profile is attempted
            // even after one fails. Fresh lists are handed over each time, so one profile's sync
            // cannot change the selection used for the next.
            foreach (var destFile in selectedDests)
            {
                // Call the sync function, passing only the selected settings and special lines (when they are checked) for each profile
                allSynchronized &= SyncSelectedSettings(selectedSettings.ToList(), selectedSpecialLines.ToList(), destFile);
            }
            // The window stays open on partial failure, while profiles that did succeed have
            // already been rewritten.
            if (!allSynchronized)
            {
                MessageBox.Show("Some profiles could not be synchronized.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only the file on disk changes; profiles already open elsewhere see it after
            // reloading.
            MessageBox.Show($"The selected settings have been synchronized.\nDon't forget to click on the reload button of the synchronized profile(s) to see the synchronization appear!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            Close();
        }

        /// <summary>
        /// Rewrites one destination file. It reads the file and sets aside its special lines and
        /// its Beacon block. It then writes a backup and parses the rest. Next it overwrites each
        /// selected key with the source value and writes the parsed data back. Finally it reinserts
        /// the special lines into the game mode section and appends the Beacon block. Returns false
        /// after showing a message on any failure.
        /// </summary>
        private bool SyncSelectedSettings(List<string> selectedSettings, List<string> selectedSpecialLines, string destinationFilePath)
        {
            // Same parser settings as the source load, so duplicate keys behave the same on both
            // sides.
            var parser = new FileIniDataParser();
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            parser.Parser.Configuration.AssigmentSpacer = "";

            // Creating a list to store special lines present in the destination profile INI file
            List<string> specialLinesInDestination = new List<string>();

            // The parameters hide the fields of the same name; the lists passed in are the only
            // selection this method sees.
            IniParser.Model.IniData destinationData;
            List<string> iniContent;

            // Only the read and the special-line split are covered here; the file is not yet
            // modified.
            try
            {
                // Read the entire contents of the target file
                iniContent = File.ReadAllLines(destinationFilePath, System.Text.Encoding.UTF8).ToList();

                // Retrieve special lines from the destination INI file
                specialLinesInDestination = iniContent.Where(line => IsSpecialLine(line)).ToList();

                // Remove special lines from the list before parsing the data
                iniContent = iniContent.Where(line => !IsSpecialLine(line)).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to read the destination INI file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // A failure only abandons this one profile. SyncButton_Click continues with the
                // remaining profiles and then reports that not all were synced.
                return false;
            }

            // Create a backup before making any further modifications
            string backupFilePath = destinationFilePath + "-Sync.bak";
            // The backup is taken before the file is rewritten, so a failure while saving still
            // leaves a copy of the original.
            try
            {
                // Overwrite is true, so each sync replaces the backup of the previous one, and the
                // backup shows the state just before this sync.
                File.Copy(destinationFilePath, backupFilePath, true);
                MessageBox.Show("Backup created successfully to " + backupFilePath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create a backup: " + ex.Message, "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Isolation of Beacon sections to prevent them from modifications
            bool isBeaconPresent = false;
            // Lines collected here are appended unchanged after everything else is written.
            List<string> beaconSectionContent = new List<string>();

            // Loop to isolate Beacon sections
            foreach (var line in iniContent)
            {
                // Once "[Beacon]" is seen, every following line is collected until the next
                // header. That header stays with the parsed content, and collection stops there.
                // The block is written back at the very end of the file.
                if (line.StartsWith("[Beacon]"))
                {
                    // The "[Beacon]" header itself opens the block and is kept as its first line.
                    isBeaconPresent = true; // Start isolating Beacon sections
                    beaconSectionContent.Add(line);
                }
                else if (isBeaconPresent)
                {
                    // Special handling for ManagedKeys which stays inside the Beacon section
                    if (line.StartsWith("ManagedKeys"))
                    {
                        // Inside the block a ManagedKeys line is kept like any other line; both
                        // branches add it.
                        beaconSectionContent.Add(line);
                    }
                    // A new section header ends the Beacon section
                    else if (line.StartsWith("["))
                    {
                        // The header that ends the block is not added, so it remains a normal
                        // section for the parser.
                        isBeaconPresent = false; // Stop isolating Beacon sections
                    }
                    else
                    {
                        beaconSectionContent.Add(line);
                    }
                }
            }

            // Remove Beacon sections from the main INI content before parsing
            iniContent = iniContent.Where(line => !line.StartsWith("[Beacon]") && !line.StartsWith("ManagedKeys")).ToList();

            // Parse INI file contents without Beacon sections
            try
            {
                // The destination is rejoined in memory and parsed without touching the file
                // again.
                string destinationContent = string.Join(Environment.NewLine, iniContent);
                using (var memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(destinationContent)))
                using (var reader = new StreamReader(memStream))
                {
                    // A parse failure returns false after the backup was made but before the file
                    // is written, so the original file stays in place.
                    destinationData = parser.ReadData(reader);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to parse the destination INI data: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Loop through each setting in selectedSettings
            foreach (var key in selectedSettings)
            {
                // Labels have the form "Section:Key". A label holding more than one colon splits
                // into more than two parts and is skipped without error.
                var keyParts = key.Split(':');
                // Example: "/script/shootergame.shootergamemode:MaxTribeLogs" splits into exactly
                // two parts, so it is applied.
                if (keyParts.Length == 2)
                {
                    string sectionName = keyParts[0];
                    string keyName = keyParts[1];
                    // The lookup cannot miss, because every label in selectedSettings came from a
                    // checkbox that CreateCategoryExpander also recorded in settingsToSync.
                    string value = settingsToSync[key];

                    // Ensure the section exists before attempting to update it
                    if (!destinationData.Sections.ContainsSection(sectionName))
                    {
                        // A section missing from the destination is created, so the key can be
                        // added there.
                        destinationData.Sections.AddSection(sectionName);
                    }

                    // Values are replaced in place; keys that were not selected keep their
                    // destination values.
                    UpdateIniData(destinationData, sectionName, keyName, value);
                }
            }

            // Retrieve special lines from selectedSpecialLines that aren't already present (whether checked or not)
            var specialLinesToAdd = selectedSpecialLines.Where(line => !specialLinesInDestination.Contains(line)).ToList();

            // Save the modified data to the destination file
            try
            {
                // StreamWriter truncates the file, and everything written below replaces the
                // original. The order is: parsed settings, the destination's own special lines,
                // then new special lines, then the Beacon block.
                using (var streamWriter = new StreamWriter(destinationFilePath))
                {
                    // Writing the parsed data truncates the file; this using block must close
                    // before the file is read again below.
                    parser.WriteData(streamWriter, destinationData);
                }

                // Special lines are game mode settings, so they go inside the shootergamemode
                // section, before the next section header; without that section it is added at
                // the end of the file.
                var specialLines = specialLinesInDestination.Concat(specialLinesToAdd).ToList();
                // The file is reread as plain lines so that the special lines can be inserted at
                // an exact position.
                var writtenLines = File.ReadAllLines(destinationFilePath).ToList();
                // Header match ignores case and surrounding spaces, so
                // "[/Script/ShooterGame.ShooterGameMode]" is found as well.
                int sectionIndex = writtenLines.FindIndex(line => line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase));
                // The header is created only when there are special lines to place; otherwise the
                // file stays as the parser wrote it.
                if (sectionIndex == -1 && specialLines.Count > 0)
                {
                    writtenLines.Add("[/script/shootergame.shootergamemode]");
                    sectionIndex = writtenLines.Count - 1;
                }
                // Searches for the next line that looks like a header, starting just after the
                // game mode header. Example: for lines "[A]", "x=1",
                // "[/script/shootergame.shootergamemode]", "y=2", "[B]", the header is at 2 and
                // "[B]" is at 4, so the special lines go in at 4.
                int insertIndex = sectionIndex == -1 ? -1 : writtenLines.FindIndex(sectionIndex + 1, line => line.StartsWith("[") && line.EndsWith("]"));
                // When no later header exists, or no game mode section exists, the lines go at the
                // end. An empty list leaves the file unchanged.
                writtenLines.InsertRange(insertIndex == -1 ? writtenLines.Count : insertIndex, specialLines);
                File.WriteAllLines(destinationFilePath, writtenLines);

                // Append Beacon section to the end of the file
                File.AppendAllLines(destinationFilePath, beaconSectionContent);
            }
            catch (Exception ex)
            {
                // At this point the file may be partly written; the backup taken above holds the
                // earlier content.
                MessageBox.Show("An error occurred while saving the file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // True only after the parsed data, the special lines and the Beacon block were all
            // written.
            return true;
        }

        /// <summary>
        /// Sets a key's value, adding the key when it is missing. SyncSelectedSettings adds the
        /// section before calling, so on that path the first branch is taken.
        /// </summary>
        private void UpdateIniData(IniParser.Model.IniData data, string sectionName, string key, string value)
        {
            // If the section exists, directly update the key-value pair
            if (data.Sections.ContainsSection(sectionName))
            {
                // Update the key-value pair without deleting the key
                data.Sections[sectionName][key] = value;
            }
            else
            {
                // Create a new section if it doesn't exist
                data.Sections.AddSection(sectionName);

                data.Sections[sectionName][key] = value;
            }
        }

        /// <summary>
        /// Used by every Select All box; each state change fires the child's own handler, which
        /// keeps the selection sets in step.
        /// </summary>
        private void SelectAllInCategory(StackPanel stackPanel, bool isChecked)
        {
            foreach (var child in stackPanel.Children)
            {
                // The Select All box is recognised by its text and skipped, so it never sets
                // itself. No setting label can match it, because labels hold a colon and special
                // lines start with a fixed prefix.
                if (child is CheckBox checkBox && checkBox.Content != null && checkBox.Content.ToString() != "Select All")
                {
                    checkBox.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// One button both opens and closes every category. If any expander is open, all of them
        /// close; otherwise all of them open.
        /// </summary>
        private void ToggleExpandersButton_Click(object sender, RoutedEventArgs e)
        {
            // Check if any Expander is currently expanded
            bool shouldExpand = true;
            // Special Settings starts expanded, so the first click after opening collapses
            // everything.
            foreach (var child in MainPanel.Children.OfType<Expander>())
            {
                if (child.IsExpanded)
                {
                    shouldExpand = false;
                    break;
                }
            }

            // Toggle all Expanders based on the shouldExpand flag
            foreach (var child in MainPanel.Children.OfType<Expander>())
            {
                // Only direct Expander children of MainPanel are affected.
                child.IsExpanded = shouldExpand;
            }
        }
    }
}
