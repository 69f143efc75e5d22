/*
 * Lets a user pick individual settings from one INI file and copy their values into the INI files
 * of other profiles. On construction the source file is parsed, and every key outside the excluded
 * sections is sorted into colour-coded category expanders by a chain of section/key filter
 * methods. Each key becomes a checkbox whose text "Section:Key" also serves as the lookup key into
 * settingsToSync, which holds the source value. Checkbox events keep selectedSettings in step with
 * what is ticked. The sync button writes those values into each ticked profile's file after
 * backing it up, setting the [Beacon] block aside as raw lines before parsing and appending it
 * back at the end.
 */
using IniParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using IniParser.Model;

namespace ASADedicatedManager
{
    public partial class ServerTabGameUserSettingsSync : Window, IDisposable
    {
        // Déclarations des variables
        private readonly HashSet<string> sectionsToExclude = new HashSet<string>
{
            "/Script/Engine.GameUserSettings",
            "/Script/ShooterGame.ShooterGameUserSettings",
            "ScalabilityGroups",
            "Beacon"
        };

        /// <summary>
        /// Display name and path pairs, read by position, so the constructor's differently named
        /// tuple elements fill it directly; each pair becomes one profile checkbox whose Tag
        /// carries the path.
        /// </summary>
        private readonly List<(string profileName, string profilePath)> profilePaths;
        /// <summary>
        /// Holds the "Section:Key" text of every setting checkbox currently ticked, kept in step by
        /// CheckBox_Checked and CheckBox_Unchecked; its default comparer is case-sensitive, which
        /// fits because the strings always come from the same checkbox Content.
        /// </summary>
        private readonly HashSet<string> selectedSettings;
        /// <summary>
        /// Maps each "Section:Key" text shown in the window to the value read from the source file;
        /// it is filled only while the expanders are built, so every string that can reach
        /// selectedSettings has an entry here for SyncSelectedSettings to look up.
        /// </summary>
        private readonly Dictionary<string, string> settingsToSync;
        /// <summary>
        /// Read once, during construction; later changes to that file are not reflected in an open
        /// window, whose values were captured when it was built.
        /// </summary>
        private readonly string sourceFilePath;
        /// <summary>
        /// Guards Dispose(bool) so the panels are cleared at most once, even if both the Closed
        /// handler and an explicit Dispose call run.
        /// </summary>
        private bool disposed = false;

        // Constructeur
        public ServerTabGameUserSettingsSync(string sourceFilePath, List<(string profilename, string filepath)> profilePaths)
        {
            // Must run before the two loaders below, because MainPanel and ProfilesPanel, which
            // they fill, are the elements created from the XAML.
            InitializeComponent(); // Activez cette ligne pour lier le XAML à ce code-behind
            this.sourceFilePath = sourceFilePath;
            this.profilePaths = profilePaths;
            this.settingsToSync = new Dictionary<string, string>();
            selectedSettings = new HashSet<string>();

            // Fills settingsToSync and the category expanders; if the source cannot be read, both
            // stay empty, nothing can be ticked, and the sync button stops at its first warning.
            LoadSettingsFromSourceFile();
            PopulateProfiles();

            // Disposing on close empties both panels, releasing the generated controls as soon as
            // the window closes.
            this.Closed += ServerTabGameUserSettingsSync_Closed;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void ServerTabGameUserSettingsSync_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Only the managed path clears the panels; when reached from the finalizer with disposing
        /// false it just marks the object disposed, since the fields shown hold no unmanaged
        /// resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ProfilesPanel.Children.Clear();
                    MainPanel.Children.Clear();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization for this
        /// object.
        /// </summary>
        ~ServerTabGameUserSettingsSync()
        {
            Dispose(false);
        }

        /// <summary>
        /// Adds one unticked checkbox per profile pair, in list order; the path goes into Tag so
        /// SyncButton_Click can recover it from ticked boxes with no separate lookup. Two pairs
        /// with the same path give two checkboxes, and ticking both syncs that file twice.
        /// </summary>
        private void PopulateProfiles()
        {
            foreach (var profile in profilePaths)
            {
                string profileName = profile.profileName;
                string profilePath = profile.profilePath;

                CheckBox profileCheckBox = new CheckBox
                {
                    Content = profileName,
                    Tag = profilePath,
                    Margin = new Thickness(5)
                };
                ProfilesPanel.Children.Add(profileCheckBox);
            }
        }

        /// <summary>
        /// Parses the source file and builds sixteen category expanders in a fixed order in
        /// MainPanel, each given the same parsed data and its own filter method.
        /// </summary>
        private void LoadSettingsFromSourceFile()
        {
            FileIniDataParser parser = new FileIniDataParser();
            // Read like the targets, so repeated keys (as in [Beacon]) keep their last value.
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            IniData data;
            try
            {
                // Any exception, such as a missing file or malformed INI, shows a message and
                // returns before any expander is built, leaving the window with only the profile
                // list.
                data = parser.ReadFile(sourceFilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while reading the source INI file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // FindResource throws if the template key is absent from the window's or application's
            // resources, so each key named in this method must be defined there.
            var templateRed = (DataTemplate)FindResource("ExpanderHeaderTemplateRed");
            CreateCategoryExpander("Basic Server Settings", templateRed, MainPanel, data, IsBasicServerSetting);

            var templateDarkRed = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkRed");
            CreateCategoryExpander("Full Server Settings", templateDarkRed, MainPanel, data, IsFullServerSetting);

            var templateOrangeRed = (DataTemplate)FindResource("ExpanderHeaderTemplateOrangeRed");
            CreateCategoryExpander("Rcon Server Settings", templateOrangeRed, MainPanel, data, IsRconServerSetting);

            var templateGreen = (DataTemplate)FindResource("ExpanderHeaderTemplateGreen");
            CreateCategoryExpander("Gameplay Settings", templateGreen, MainPanel, data, IsGameplaySetting);

            var templateLightBlue = (DataTemplate)FindResource("ExpanderHeaderTemplateLightBlue");
            CreateCategoryExpander("Chat and Message Settings", templateLightBlue, MainPanel, data, IsChatSetting);

            var templateDarkGreen = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen");
            CreateCategoryExpander("World and Environment Settings", templateDarkGreen, MainPanel, data, IsWorldAndEnvironmentSetting);

            var templateSteelGray = (DataTemplate)FindResource("ExpanderHeaderTemplateSteelGray");
            CreateCategoryExpander("Structures and Building Settings", templateSteelGray, MainPanel, data, IsStructuresAndBuildingSetting);

            var templateOrange = (DataTemplate)FindResource("ExpanderHeaderTemplateOrange");
            CreateCategoryExpander("Player Settings", templateOrange, MainPanel, data, IsPlayerSettingsSetting);

            var templateOliveGreen = (DataTemplate)FindResource("ExpanderHeaderTemplateOliveGreen");
            CreateCategoryExpander("Dino Settings", templateOliveGreen, MainPanel, data, IsDinoSettings);

            var templateBlueGray = (DataTemplate)FindResource("ExpanderHeaderTemplateBlueGray");
            CreateCategoryExpander("Resource Management Settings", templateBlueGray, MainPanel, data, IsResourceManagementSetting);

            var templateIceBlue = (DataTemplate)FindResource("ExpanderHeaderTemplateIceBlue");
            CreateCategoryExpander("Cryopod Settings", templateIceBlue, MainPanel, data, IsCryopodSetting);

            var templateRedBrown = (DataTemplate)FindResource("ExpanderHeaderTemplateRedBrown");
            CreateCategoryExpander("Tribe Settings", templateRedBrown, MainPanel, data, IsTribeSetting);

            var templateDarkBlue = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkBlue");
            CreateCategoryExpander("Download and Upload Settings", templateDarkBlue, MainPanel, data, IsDownloadUploadSetting);

            var templatePurple = (DataTemplate)FindResource("ExpanderHeaderTemplatePurple");
            CreateCategoryExpander("Ragnarok Settings", templatePurple, MainPanel, data, IsRagnarokSetting);

            var templateDarkGray = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGray");
            CreateCategoryExpander("Deprecated Options Settings", templateDarkGray, MainPanel, data, IsDeprecatedOptionsSetting);

            var templateCoral = (DataTemplate)FindResource("ExpanderHeaderTemplateCoral");
            // Built last and filtered by IsUnclassifiedSetting, so every non-excluded key that no
            // category above accepts still gets a checkbox here.
            CreateCategoryExpander("Mod Settings Or Unclassified Settings", templateCoral, MainPanel, data, IsUnclassifiedSetting);
        }


        /// <summary>
        /// Acts as the complement of the fifteen named filters: adding a key to one of their sets
        /// moves it out of this expander with no change here. Keys in the four excluded sections
        /// never reach any filter, because CreateCategoryExpander skips those sections first.
        /// </summary>
        private bool IsUnclassifiedSetting(string sectionName, string key)
        {
            // Returns true if the setting does not belong to any other category
            return !IsBasicServerSetting(sectionName, key) &&
                   !IsFullServerSetting(sectionName, key) &&
                   !IsRconServerSetting(sectionName, key) &&
                   !IsGameplaySetting(sectionName, key) &&
                   !IsChatSetting(sectionName, key) &&
                   !IsWorldAndEnvironmentSetting(sectionName, key) &&
                   !IsStructuresAndBuildingSetting(sectionName, key) &&
                   !IsPlayerSettingsSetting(sectionName, key) &&
                   !IsDinoSettings(sectionName, key) &&
                   !IsResourceManagementSetting(sectionName, key) &&
                   !IsCryopodSetting(sectionName, key) &&
                   !IsTribeSetting(sectionName, key) &&
                   !IsDownloadUploadSetting(sectionName, key) &&
                   !IsRagnarokSetting(sectionName, key) &&
                   !IsDeprecatedOptionsSetting(sectionName, key);
        }


        /// <summary>
        /// Builds one collapsed expander for a category: a Select All box first, then one checkbox
        /// per key the filter accepts, walking sections and keys in file order. Each accepted key
        /// also stores its source value in settingsToSync under the same "Section:Key" text the
        /// checkbox shows. The expander is added even when nothing matches, and then it holds only
        /// the Select All box.
        /// </summary>
        private void CreateCategoryExpander(string header, DataTemplate headerTemplate, StackPanel parent, IniData data, Func<string, string, bool> filter)
        {
            var expander = new Expander
            {
                Header = header,
                HeaderTemplate = headerTemplate,
                IsExpanded = false
            };

            var stackPanel = new StackPanel();
            expander.Content = stackPanel;

            var selectAllCheckBox = new CheckBox { Content = "Select All" };
            // The lambdas capture this call's stackPanel, so Select All only touches the boxes
            // inside its own expander.
            selectAllCheckBox.Checked += (s, e) => SelectAllInCategory(stackPanel, true);
            selectAllCheckBox.Unchecked += (s, e) => SelectAllInCategory(stackPanel, false);

            stackPanel.Children.Add(selectAllCheckBox);

            // Records the section titles this call has already written, so each title appears
            // once, just above the first matching key of that section.
            var addedSections = new HashSet<string>();
            foreach (var section in data.Sections)
            {
                // This lookup is exact and case-sensitive, unlike the category filters, so a
                // section name with different casing is not excluded.
                if (sectionsToExclude.Contains(section.SectionName))
                    continue; // Skip excluded sections

                foreach (var key in section.Keys)
                {
                    if (filter(section.SectionName, key.KeyName))
                    {
                        // Titles are added only in the unclassified list, which mixes keys from
                        // any section, while the named categories match fixed sections. The test
                        // compares the header text, so renaming that header in
                        // LoadSettingsFromSourceFile would stop the titles from appearing.
                        if (header == "Mod Settings Or Unclassified Settings" && !addedSections.Contains(section.SectionName))
                        {
                            // Ajoute un TextBlock pour le titre de la section s'il n'a pas encore été ajouté
                            addedSections.Add(section.SectionName);
                            var sectionHeader = new TextBlock
                            {
                                Text = section.SectionName,
                                FontWeight = FontWeights.Bold,
                                Margin = new Thickness(0, 10, 0, 2) // Ajoutez de l'espace autour du titre de la section
                            };
                            stackPanel.Children.Add(sectionHeader);
                        }

                        // Ajoute les CheckBox pour les clés
                        string settingKey = $"{section.SectionName}:{key.KeyName}";
                        // The checkbox text is the setting's identity: the Checked and Unchecked
                        // handlers copy it into selectedSettings, and SyncSelectedSettings splits
                        // it on ':' to get the section and key back.
                        var settingCheckBox = new CheckBox { Content = settingKey };
                        settingCheckBox.Checked += CheckBox_Checked;
                        settingCheckBox.Unchecked += CheckBox_Unchecked;
                        stackPanel.Children.Add(settingCheckBox);
                        // Indexer assignment rather than Add, so meeting the same "Section:Key"
                        // again, for instance when two filters accept it, overwrites the entry
                        // instead of throwing.
                        settingsToSync[settingKey] = key.Value;
                    }
                }
            }
            parent.Children.Add(expander);
        }


        /// <summary>
        /// HashSet.Add ignores repeats, so a box ticked again by Select All, or two boxes with the
        /// same text, leave a single entry.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Ajout aux paramètres sélectionnés en utilisant le contenu de la CheckBox qui identifie le paramètre.
            if (sender is CheckBox checkBox && checkBox.Content != null)
            {
                selectedSettings.Add(checkBox.Content.ToString());
            }
        }

        /// <summary>
        /// Removing a string that is not in the set does nothing, so clearing Select All over boxes
        /// that are already unticked leaves the set unchanged.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Suppression des paramètres sélectionnés en utilisant le contenu de la CheckBox qui identifie le paramètre.
            if (sender is CheckBox checkBox && checkBox.Content != null)
            {
                selectedSettings.Remove(checkBox.Content.ToString());
            }
        }


        /// <summary>
        /// Checks that at least one setting and one profile are ticked, then hands the same
        /// selection to SyncSelectedSettings for each ticked profile path.
        /// </summary>
        private void SyncButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedSettings.Count == 0)
            {
                MessageBox.Show("Please select at least one setting to sync.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Paths come from the Tag of each ticked box, in ProfilesPanel order; boxes whose
            // IsChecked is false or null are left out.
            List<string> selectedProfiles = ProfilesPanel.Children.OfType<CheckBox>()
                               .Where(cb => cb.IsChecked == true)
                               .Select(cb => cb.Tag.ToString())
                               .ToList();

            if (selectedProfiles.Count == 0)
            {
                MessageBox.Show("Please select at least one profile to sync.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Profiles are synced one at a time, and a failure shows a message and moves on to the
            // next one. The success message below appears only when every profile was synced;
            // otherwise the window stays open.
            bool allSynchronized = true;
            foreach (var profilePath in selectedProfiles)
            {
                // The &= operator still calls SyncSelectedSettings after an earlier failure,
                // unlike &&, and each call gets its own list copy of the selection; results true,
                // false, true leave allSynchronized false.
                allSynchronized &= SyncSelectedSettings(selectedSettings.ToList(), profilePath);
            }
            if (!allSynchronized)
            {
                MessageBox.Show("Some profiles could not be synchronized.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("The selected settings have been synchronized.\nDon't forget to click on the reload button of the synchronized profile(s) to see the synchronization appear !", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            // Closing also disposes the window, through the Closed handler registered in the
            // constructor.
            this.Close();  // Fermez la fenêtre après la synchronisation réussie
        }


        /// <summary>
        /// Rewrites one destination file. It checks that the file parses, copies it to a backup,
        /// sets the [Beacon] block aside as raw lines, parses the rest, sets each selected key to
        /// its source value, writes the parsed data back and appends the Beacon lines. Returns
        /// false after showing a message when reading, backing up or writing fails. The
        /// selectedSettings parameter shadows the field of the same name, so the loop below reads
        /// the copy passed in.
        /// </summary>
        private bool SyncSelectedSettings(List<string> selectedSettings, string destinationFilePath)
        {
            FileIniDataParser parser = new FileIniDataParser();
            IniData destData;

            // Configure the parser to handle INI files with ini with duplicate keys and remove '=' spacing.
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            // The source parser never writes, so only this parser's empty spacer affects output,
            // which takes the form Key=Value with no spaces around the equals sign.
            parser.Parser.Configuration.AssigmentSpacer = "";

            try
            {
                using (var streamReader = new StreamReader(destinationFilePath, Encoding.UTF8))
                {
                    // A read or parse failure here returns false before any backup is made or any
                    // line is changed.
                    destData = parser.ReadData(streamReader); // Utilisation de ReadData directement avec un StreamReader
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to read the destination INI file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Avant de continuer avec le traitement, faire une sauvegarde du fichier de destination.
            string backupFilePath = destinationFilePath + "-Sync.bak";
            try
            {
                // Overwrite is allowed, so each sync replaces the backup from any earlier sync of
                // the same file, and only the content from just before the latest sync is kept.
                File.Copy(destinationFilePath, backupFilePath, true);
                // Appears once per profile, so syncing three profiles shows three backup dialogs
                // before the final result message.
                MessageBox.Show("Backup created successfully to " + backupFilePath, "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create a backup: " + ex.Message, "Backup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false; // Arrêter si la sauvegarde ne réussit pas.
            }

            // Read again as raw lines so the [Beacon] block can be kept word for word instead of
            // going through the parser; the file is still unchanged at this point, so these lines
            // match the backup.
            var allLines = File.ReadAllLines(destinationFilePath).ToList();
            var firstSectionLines = new List<string>();
            var beaconLines = new List<string>();
            bool inBeaconSection = false;

            // Lines from a [Beacon] header up to, but not including, the next line starting with
            // '[' go to beaconLines, and every other line goes to firstSectionLines. For example
            // [ServerSettings], X=1, [Beacon], K=2, [SessionSettings], Y=3 gives firstSectionLines
            // [ServerSettings], X=1, [SessionSettings], Y=3 and beaconLines [Beacon], K=2, so
            // Beacon ends up last in the rewritten file.
            foreach (var line in allLines)
            {
                // Matching is case-sensitive and must start at the first character, so an indented
                // or differently cased header is handled as an ordinary line.
                if (line.StartsWith("[Beacon]"))
                {
                    inBeaconSection = true;
                    beaconLines.Add(line);
                }
                else if (inBeaconSection)
                {
                    if (line.StartsWith("ManagedKeys"))
                    {
                        beaconLines.Add(line);
                    }
                    else if (line.StartsWith("["))
                    {
                        // The header that ends the Beacon block belongs to the following section,
                        // so it goes back to firstSectionLines and normal collection resumes from
                        // here.
                        inBeaconSection = false;
                        firstSectionLines.Add(line);
                    }
                    else
                    {
                        beaconLines.Add(line);
                    }
                }
                else
                {
                    firstSectionLines.Add(line);
                }
            }

            // Now parse the cleaned lines without Beacon's lines.
            IniData sectionData = parser.Parser.Parse(string.Join("\n", firstSectionLines));

            // Update the parsed data with selected settings.
            foreach (var setting in selectedSettings)
            {
                // Exactly one colon is expected: "ServerSettings:XPMultiplier" gives
                // ServerSettings and XPMultiplier, while a section or key containing ':' gives
                // more parts, and that setting is skipped without a message.
                var parts = setting.Split(':');
                if (parts.Length == 2)
                {
                    var sectionName = parts[0];
                    var key = parts[1];
                    // Every string a checkbox can show has an entry in settingsToSync, so this
                    // yields the value captured from the source file when the window opened.
                    var value = settingsToSync[setting];
                    if (!sectionData.Sections.ContainsSection(sectionName))
                    {
                        sectionData.Sections.AddSection(sectionName);
                    }
                    // An existing key keeps its place and takes the new value; a missing key is
                    // added to the section.
                    UpdateIniData(sectionData, sectionName, key, value);
                }
            }

            // Write the updated data back to the destination file.
            try
            {
                // StreamWriter truncates the file, so until the append below it holds only the
                // parsed sections; this constructor writes UTF-8 without a byte order mark.
                using (var streamWriter = new StreamWriter(destinationFilePath))
                {
                    parser.WriteData(streamWriter, sectionData);
                }
                // After writing the parsed data back to the file, append Beacon's lines back at the end.
                File.AppendAllText(destinationFilePath, Environment.NewLine); // Add a new line to separate parsed data and Beacon's lines.
                // Beacon lines go back exactly as read, at the end of the file; when the
                // destination has no [Beacon] header, beaconLines is empty and only the separating
                // newline is added.
                File.AppendAllLines(destinationFilePath, beaconLines);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while saving the file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }




        /// <summary>
        /// Assigning through the section's key indexer sets an existing key's value or adds the key
        /// when it is absent, so no separate key check is needed. The else branch covers callers
        /// that have not created the section first.
        /// </summary>
        private void UpdateIniData(IniData data, string sectionName, string key, string value)
        {
            if (data.Sections.ContainsSection(sectionName))
            {
                data.Sections[sectionName][key] = value;
            }
            else
            {
                data.Sections.AddSection(sectionName);
                data.Sections[sectionName][key] = value;
            }
        }

        /// <summary>
        /// Setting IsChecked raises Checked or Unchecked on each setting box whose state changes,
        /// so selectedSettings is updated through the normal handlers. Section title TextBlocks
        /// fail the type test. The Select All box is skipped by its text, which no setting box can
        /// have because setting texts always contain ':'.
        /// </summary>
        private void SelectAllInCategory(StackPanel stackPanel, bool isChecked)
        {
            foreach (var child in stackPanel.Children)
            {
                if (child is CheckBox checkBox && checkBox.Content != null && checkBox.Content.ToString() != "Select All")
                {
                    checkBox.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Accepts only these seven keys, and only when they sit in one of these three sections,
        /// ignoring case in both checks; ServerSettings with MaxPlayers matches, while
        /// ServerSettings with RCONPort does not.
        /// </summary>
        private bool IsBasicServerSetting(string sectionName, string key)
        {
            var basicSections = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings", "SessionSettings", "/Script/Engine.GameSession" };
            var basicKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerPassword", "SessionName", "SpectatorPassword", "MaxPlayers", "Port", "QueryPort", "ServerAdminPassword" };
            return basicSections.Contains(sectionName) && basicKeys.Contains(key);
        }

        /// <summary>
        /// Only the ServerSettings section qualifies here, as in most of the filters below; both
        /// checks ignore case, and the sets are rebuilt on every call.
        /// </summary>
        private bool IsFullServerSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var fullServerSettingKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                        "ActiveMapMod",
                        "ActiveMods",
                        "ActiveTotalConversion",
                        "AdminLogging",
                        "AdminListURL",
                        "AutoSavePeriodMinutes",
                        "AllowedCheatersURL",
                        "AllowSharedConnections",
                        "BadWordListURL",
                        "BadWordWhiteListURL",
                        "BanListURL",
                        "CustomDynamicConfigUrl",
                        "CustomLiveTuningUrl",
                        "DontRestoreBackup",
                        "EnableAFKKickPlayerCountPercent",
                        "KickIdlePlayersPeriod",
                        "NPCNetworkStasisRangeScalePercentEnd",
                        "NPCNetworkStasisRangeScalePlayerCountEnd",
                        "NPCNetworkStasisRangeScalePlayerCountStart",
                        "ServerAutoForceRespawnWildDinosInterval",
                        "ServerCrosshair",
                        "ServerEnableMeshChecking",
                        "ServerForceNoHUD",
                        "ServerHardcore",
                        "UpdateAllowedCheatersInterval",
                        "UseExclusiveList",
                        "bFilterCharacterNames",
                        "StartTimeHour",
                        "ImplantSuicideCD",
            };

            return serverSettingsSection.Contains(sectionName) && fullServerSettingKeys.Contains(key);
        }

        /// <summary>
        /// Matches the three RCON keys only inside ServerSettings; the same keys in any other
        /// section fall through to the unclassified category.
        /// </summary>
        private bool IsRconServerSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var rconSettingKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "RCONEnabled", "RCONPort", "RCONServerGameLogBuffer" };

            return serverSettingsSection.Contains(sectionName) && rconSettingKeys.Contains(key);
        }

        private bool IsGameplaySetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var gameplayKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "AllowHideDamageSourceFromLogs",
                "AllowHitMarkers",
                "AllowMultipleAttachedC4",
                "AllowTekSuitPowersInGenesis",
                "AllowThirdPersonPlayer",
                "AlwaysNotifyPlayerLeft",
                "ClampItemSpoilingTimes",
                "DontAlwaysNotifyPlayerJoined",
                "DifficultyOffset",
                "DisablePvEGamma",
                "EnableMeshBitingProtection",
                "EnablePvPGamma",
                "ExtinctionEventTimeInterval",
                "MaxHexagonsPerCharacter",
                "PreventOfflinePvP",
                "PreventOfflinePvPInterval",
                "PreventSpawnAnimations",
                "OverrideOfficialDifficulty",
                "serverPVE",
                "ShowFloatingDamageText",
                "UseFjordurTraversalBuff",
                "XPMultiplier",
            };
            return serverSettingsSection.Contains(sectionName) && gameplayKeys.Contains(key);
        }

        /// <summary>
        /// Accepts either ServerSettings or MessageOfTheDay, so MessageOfTheDay's Message and
        /// Duration entries appear in this category, and any of these nine keys under
        /// ServerSettings matches as well.
        /// </summary>
        private bool IsChatSetting(string sectionName, string key)
        {
            var chatSections = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings", "MessageOfTheDay" };
            var chatKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "ChatLogFileSplitIntervalSeconds",
                "ChatLogFlushIntervalSeconds",
                "LogChatMessages",
                "ProximityChat",
                "bFilterChat",
                "globalVoiceChat",
                "ChatLogMaxAgeInDays",
                "Message",
                "Duration",
            };
            return chatSections.Contains(sectionName) && chatKeys.Contains(key);
        }

        private bool IsWorldAndEnvironmentSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var environmentKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "DayCycleSpeedScale",
                "DayTimeSpeedScale",
                "DisableWeatherFog",
                "NightTimeSpeedScale",
            };
            return serverSettingsSection.Contains(sectionName) && environmentKeys.Contains(key);
        }

        private bool IsStructuresAndBuildingSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var buildingKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
{
                "AllowCaveBuildingPvE",
                "AllowCaveBuildingPvP",
                "AllowCrateSpawnsOnTopOfStructures",
                "AllowIntegratedSPlusStructures",
                "AlwaysAllowStructurePickup",
                "AutoDestroyOldStructuresMultiplier",
                "DestroyUnconnectedWaterPipes",
                "DisableStructureDecayPvE",
                "EnableExtraStructurePreventionVolumes",
                "FastDecayUnsnappedCoreStructures",
                "ForceAllStructureLocking",
                "IgnoreLimitMaxStructuresInRangeTypeFlag",
                "MaxPlatformSaddleStructureLimit",
                "MaxStructuresInSmallRadius",
                "MaxStructuresToProcess",
                "MaxGateFrameOnSaddles",
                "OnlyAutoDestroyCoreStructures",
                "OnlyDecayUnsnappedCoreStructures",
                "OverrideStructurePlatformPrevention",
                "PerPlatformMaxStructuresMultiplier",
                "PlatformSaddleBuildAreaBoundsMultiplier",
                "RadiusStructuresInSmallRadius",
                "RandomSupplyCratePoints",
                "PvEAllowStructuresAtSupplyDrops",
                "PvEStructureDecayPeriodMultiplier",
                "PvPStructureDecay",
                "StructureDamageMultiplier",
                "StructurePickupHoldDuration",
                "StructurePickupTimeAfterPlacement",
                "StructurePreventResourceRadiusMultiplier",
                "StructureResistanceMultiplier",
                "TheMaxStructuresInRange"
            };
            return serverSettingsSection.Contains(sectionName) && buildingKeys.Contains(key);
        }

        private bool IsPlayerSettingsSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var playerKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "OxygenSwimSpeedStatMultiplier",
                "PlayerCharacterFoodDrainMultiplier",
                "PlayerCharacterHealthRecoveryMultiplier",
                "PlayerCharacterStaminaDrainMultiplier",
                "PlayerCharacterWaterDrainMultiplier",
                "PlayerDamageMultiplier",
                "PlayerResistanceMultiplier",
                "PreventDiseases",
                "NonPermanentDiseases",
                "ShowMapPlayerLocation",
            };
            return serverSettingsSection.Contains(sectionName) && playerKeys.Contains(key);
        }

        /// <summary>
        /// Lookups compare whole names, not prefixes, so MaxTamedDinos and
        /// MaxTamedDinos_SoftTameLimit each need their own entry, as they have.
        /// </summary>
        private bool IsDinoSettings(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var dinoKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "AutoDestroyDecayedDinos",
                "AllowFlyerCarryPvE",
                "AllowAnyoneBabyImprintCuddle",
                "AllowRaidDinoFeeding",
                "AllowFlyingStaminaRecovery",
                "DisableDinoDecayPvE",
                "DinoCountMultiplier",
                "DinoDamageMultiplier",
                "DinoResistanceMultiplier",
                "DinoCharacterFoodDrainMultiplier",
                "DinoCharacterHealthRecoveryMultiplier",
                "DinoCharacterStaminaDrainMultiplier",
                "DisableImprintDinoBuff",
                "FreezeReaperPregnancy",
                "bForceCanRideFliers",
                "MaxPersonalTamedDinos",
                "MaxTamedDinos",
                "DestroyTamesOverTheSoftTameLimit",
                "MaxTamedDinos_SoftTameLimit",
                "MaxTamedDinos_SoftTameLimit_CountdownForDeletionDuration",
                "PersonalTamedDinosSaddleStructureCost",
                "PreventMateBoost",
                "PvEDinoDecayPeriodMultiplier",
                "PvPDinoDecay",
                "RaidDinoCharacterFoodDrainMultiplier",
                "TamedDinoDamageMultiplier",
                "TamedDinoResistanceMultiplier",
                "TamingSpeedMultiplier",
            };
            return serverSettingsSection.Contains(sectionName) && dinoKeys.Contains(key);
        }

        private bool IsResourceManagementSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var resourceKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "ClampResourceHarvestDamage",
                "HarvestAmountMultiplier",
                "HarvestHealthMultiplier",
                "ItemStackSizeMultiplier",
                "ClampItemStats",
                "ResourcesRespawnPeriodMultiplier",
                "UseOptimizedHarvestingHealth"
            };
            return serverSettingsSection.Contains(sectionName) && resourceKeys.Contains(key);
        }

        private bool IsCryopodSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var cryopodKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "CryopodNerfDamageMult",
                "CryopodNerfDuration",
                "CryopodNerfIncomingDamageMultPercent",
                "EnableCryopodNerf",
                "EnableCryoSicknessPVE",
                "DisableCryopodEnemyCheck",
                "AllowCryoFridgeOnSaddle",
                "DisableCryopodFridgeRequirement"
            };
            return serverSettingsSection.Contains(sectionName) && cryopodKeys.Contains(key);
        }

        private bool IsTribeSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var tribeKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "PreventTribeAlliances",
                "PreventOutOfTribePinCodeUse",
                "TribeLogDestroyedEnemyStructures",
                "TribeMergeAllowed",
                "TribeMergeCooldown",
                "TribeNameChangeCooldown",
                "bFilterTribeNames",
            };
            return serverSettingsSection.Contains(sectionName) && tribeKeys.Contains(key);
        }

        private bool IsDownloadUploadSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var downloadUploadKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
                "PreventDownloadSurvivors",
                "noTributeDownloads",
                "PreventDownloadItems",
                "CrossARKAllowForeignDinoDownloads",
                "PreventDownloadDinos",
                "PreventUploadItems",
                "PreventUploadSurvivors",
                "MaxTributeCharacters",
                "MaxTributeDinos",
                "MaxTributeItems",
                "MinimumDinoReuploadInterval",
                "PreventUploadDinos",
                "TributeCharacterExpirationSeconds",
                "TributeDinoExpirationSeconds",
                "TributeItemExpirationSeconds"
        };

            return serverSettingsSection.Contains(sectionName) && downloadUploadKeys.Contains(key);
        }

        /// <summary>
        /// This is the only filter that accepts the Ragnarok section; keys from that section that
        /// are not in this set are shown as unclassified.
        /// </summary>
        private bool IsRagnarokSetting(string sectionName, string key)
        {
            var ragnarokSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Ragnarok" };
            var ragnarokKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "AllowMultipleTamedUnicorns",
                "EnableVolcano",
                "UnicornSpawnInterval",
                "VolcanoIntensity",
                "VolcanoInterval"
            };

            return ragnarokSection.Contains(sectionName) && ragnarokKeys.Contains(key);
        }

        /// <summary>
        /// Case is ignored, yet bDisableStructureDecayPvE still lands here while
        /// DisableStructureDecayPvE belongs to the building filter, because the two names differ by
        /// the leading b and not only by case.
        /// </summary>
        private bool IsDeprecatedOptionsSetting(string sectionName, string key)
        {
            var serverSettingsSection = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ServerSettings" };
            var deprecatedOptionsKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "AllowDeprecatedStructures",
                "ForceFlyerExplosives",
                "bAllowFlyerCarryPVE",
                "bDisableStructureDecayPvE",
                "MaxStructuresInRange",
                "NewMaxStructuresInRange",
                "PvEStructureDecayDestructionPeriod",
            };

            return serverSettingsSection.Contains(sectionName) && deprecatedOptionsKeys.Contains(key);
        }

        /// <summary>
        /// If any expander is open, all of them collapse; only when all are closed do they all
        /// open. With two of sixteen open, a first click collapses all and a second expands all.
        /// </summary>
        private void ToggleExpandersButton_Click(object sender, RoutedEventArgs e)
        {
            bool isAnyCollapsed = true;
            if (MainPanel.Children.OfType<Expander>().Any(exp => exp.IsExpanded))
            {
                isAnyCollapsed = false;
            }

            foreach (Expander expander in MainPanel.Children.OfType<Expander>())
            {
                expander.IsExpanded = isAnyCollapsed;
            }
        }
    }
}
