/*
 * Builds a server tab's settings editor from the server's GameUserSettings.ini. It rebuilds
 * MyPanel as sixteen colored, collapsible groups, parses the file, and places one labeled row for
 * each (section, key) pair into the first group whose Is…Setting predicate accepts it. Each
 * predicate tests a fixed set of section names and a fixed key list, both without regard to case,
 * and the order in which they are tried decides where a key lands. Keys that no predicate accepts
 * go into the last group under a bold header naming their section. CreateControlForKey builds each
 * row as a two-column grid and records its input control in iniControlDictionary and
 * labelControlDictionary. If the file is absent, only a notice is shown; parse or row errors are
 * rethrown with the file path attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using IniParser.Model;
using System.IO;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using CheckBox = System.Windows.Controls.CheckBox;
using Label = System.Windows.Controls.Label;
using IniParser;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab
    {
        /// <summary>
        /// Rebuilds the whole settings view on every call, so running it again replaces the old
        /// rows instead of appending to them. descriptions maps a bare key name to a three-string
        /// tuple, and only its third item is read, as the label tooltip in CreateControlForKey. The
        /// method creates WPF elements and touches MyPanel, so it has to run on the UI thread.
        /// </summary>
        private void LoadIniSettingsAndCreateControls(Dictionary<string, Tuple<string, string, string>> descriptions)
        {  

            //-----------------------------------------
            // Clear existing content if updating or reloading
            MyPanel.Children.Clear();

            // Define categories/expanders for the INI settings
            var basicServerSettingsExpander = new Expander
            {
                Header = "Basic Server Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateRed")
            };

            // Every expander pulls its header template with FindResource, which throws if no
            // resource with that key can be found. In that case the method fails here, after
            // MyPanel has already been cleared and before anything is added back.
            var fullServerSettingsExpander = new Expander
            {
                Header = "Full Server Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkRed")
            };

            // Only three ServerSettings keys end up in this group, and only the ones that the
            // Basic and Full predicates, which are tried first, have not already claimed.
            var rconServerSettingsExpander = new Expander
            {
                Header = "Rcon Server Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateOrangeRed")
            };

            // Each group's colour comes from its DataTemplate resource. The header strings set
            // here are what those templates display.
            var gameplaySettingsExpander = new Expander
            {
                Header = "Gameplay Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateGreen")
            };

            // This group also collects the Message and Duration keys of a MessageOfTheDay section,
            // besides chat keys from ServerSettings.
            var chatAndMessageSettingsExpander = new Expander
            {
                Header = "Chat and Message Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateLightBlue")
            };

            // Receives the day and night speed scales and the weather fog switch from
            // ServerSettings.
            var worldAndEnvironmentSettingsExpander = new Expander
            {
                Header = "World and Environment Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen")
            };

            // Receives the structure-related ServerSettings keys that the earlier predicates in
            // the chain do not match.
            var structuresAndBuildingSettingsExpander = new Expander
            {
                Header = "Structures and Building Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateSteelGray")
            };

            // New: Player Settings Expander
            var playerSettingsExpander = new Expander
            {
                Header = "Player Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateOrange")
            };

            // New: Dino Settings Expander
            var dinoSettingsExpander = new Expander
            {
                Header = "Dino Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateOliveGreen")
            };

            // New: Resource Management Settings Expander
            var resourceManagementSettingsExpander = new Expander
            {
                Header = "Resource Management Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateBlueGray")
            };

            // Update: Cryopod Settings Expander
            var cryopodSettingsExpander = new Expander
            {
                Header = "Cryopod Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateIceBlue")
            };


            // Tribe keys are checked after the cryopod keys and before the download and upload
            // keys; the expanders appear on screen in this same order.
            var tribeSettingsExpander = new Expander
            {
                Header = "Tribe Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateRedBrown")
            };

            // The variable name is used as it stands by the Content assignment and the
            // MyPanel.Children.Add call below, so renaming it means changing all three places.
            var downloadAndUploadSettingsAxpander = new Expander
            {
                Header = "Download and Upload Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkBlue")
            };

            // This is the only group whose predicate looks at a section other than ServerSettings,
            // SessionSettings, GameSession or MessageOfTheDay. It accepts only a section named
            // Ragnarok.
            var ragnarokSettingsExpander = new Expander
            {
                Header = "Ragnarok Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplatePurple")
            };

            // Holds the older key names that are still listed, such as bAllowFlyerCarryPVE, which
            // sits next to the AllowFlyerCarryPvE key in the Dino group.
            var deprecatedoptionsSettingsExpander = new Expander
            {
                Header = "Deprecated Options Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGray")
            };

            // Catch-all group. Every key that none of the fifteen predicates accepts lands here,
            // including every key of any section those predicates never check. Rows are grouped
            // under a bold header per section.
            var modSettingsExpander = new Expander
            {
                Header = "Mod Settings Or Unclassified Settings",
                HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateCoral")
            };


            // StackPanels within each expander for specific settings
            var basicServerSettingsStackPanel = new StackPanel();
            // Each StackPanel receives its rows in the order the parser returns sections and keys,
            // so rows inside a group follow the file rather than being sorted.
            var fullServerSettingsStackPanel = new StackPanel();
            var rconServerSettingsStackPanel = new StackPanel();
            var gameplaySettingsStackPanel = new StackPanel();
            var chatAndMessageSettingsStackPanel = new StackPanel();
            var worldAndEnvironmentSettingsStackPanel = new StackPanel();
            var structuresAndBuildingSettingsStackPanel = new StackPanel();
            var playerSettingsStackPanel = new StackPanel();
            var dinoSettingsStackPanel = new StackPanel();
            var resourceManagementSettingsStackPanel = new StackPanel();
            var cryopodSettingsStackPanel = new StackPanel();
            var tribeSettingsStackPanel = new StackPanel();
            var downloadAndUploadSettingsStackPanel = new StackPanel();
            var ragnarokSettingsStackPanel = new StackPanel();
            var deprecatedoptionsSettingsStackPanel = new StackPanel();
            var modSettingsStackPanel = new StackPanel();




            // Assign the stack panels to their respective expanders
            basicServerSettingsExpander.Content = basicServerSettingsStackPanel;
            // Each StackPanel becomes the Content of its expander here. The loop later adds rows
            // only to the StackPanels, so they appear inside the expanders without touching the
            // expanders again.
            fullServerSettingsExpander.Content = fullServerSettingsStackPanel;
            rconServerSettingsExpander.Content = rconServerSettingsStackPanel;
            gameplaySettingsExpander.Content = gameplaySettingsStackPanel;
            chatAndMessageSettingsExpander.Content = chatAndMessageSettingsStackPanel;
            worldAndEnvironmentSettingsExpander.Content = worldAndEnvironmentSettingsStackPanel;
            structuresAndBuildingSettingsExpander.Content = structuresAndBuildingSettingsStackPanel;
            playerSettingsExpander.Content = playerSettingsStackPanel;
            dinoSettingsExpander.Content = dinoSettingsStackPanel;
            resourceManagementSettingsExpander.Content = resourceManagementSettingsStackPanel;
            cryopodSettingsExpander.Content = cryopodSettingsStackPanel;
            tribeSettingsExpander.Content = tribeSettingsStackPanel;
            downloadAndUploadSettingsAxpander.Content = downloadAndUploadSettingsStackPanel;
            ragnarokSettingsExpander.Content = ragnarokSettingsStackPanel;
            deprecatedoptionsSettingsExpander.Content = deprecatedoptionsSettingsStackPanel;
            modSettingsExpander.Content = modSettingsStackPanel;
            


            // Builds the path from the tab's serverPath field. For example, serverPath "D:\Ark"
            // gives "D:\Ark\ShooterGame\Saved\Config\WindowsServer\GameUserSettings.ini".
            string iniPath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");

            // The check comes after MyPanel was cleared, so a missing file leaves the notice below
            // as the panel's only child.
            if (!File.Exists(iniPath))
            {
                // A plain TextBlock with a bold, padded message stands in for the settings when
                // the file does not exist.
                var noInstall = new TextBlock
                {
                    Text = "Please install the server first! This window is automatically generated from the GameUserSettings.ini file.",
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(5, 10, 5, 5)
                };
                MyPanel.Children.Add(noInstall);
                // Returning here skips both adding the expanders and parsing, so
                // iniControlDictionary and labelControlDictionary get no new entries on this path.
                return;
            }

            // Add all expanders to MyPanel here, before parsing begins:
            MyPanel.Children.Add(basicServerSettingsExpander);
            // The order of these Add calls is the top-to-bottom order of the groups on screen.
            // Because they are attached before the try block, the groups stay visible, possibly
            // half filled, if parsing later throws.
            MyPanel.Children.Add(fullServerSettingsExpander);
            MyPanel.Children.Add(rconServerSettingsExpander);
            MyPanel.Children.Add(gameplaySettingsExpander);
            MyPanel.Children.Add(chatAndMessageSettingsExpander);
            MyPanel.Children.Add(worldAndEnvironmentSettingsExpander);
            MyPanel.Children.Add(structuresAndBuildingSettingsExpander);
            MyPanel.Children.Add(playerSettingsExpander);
            MyPanel.Children.Add(dinoSettingsExpander);
            MyPanel.Children.Add(resourceManagementSettingsExpander);
            MyPanel.Children.Add(cryopodSettingsExpander);
            MyPanel.Children.Add(tribeSettingsExpander);
            MyPanel.Children.Add(downloadAndUploadSettingsAxpander);
            MyPanel.Children.Add(ragnarokSettingsExpander);
            MyPanel.Children.Add(deprecatedoptionsSettingsExpander);
            MyPanel.Children.Add(modSettingsExpander);

            // Wrap the parsing logic in a try-catch block to handle potential exceptions
            try
            {
                // A new parser is built on every load, so the configuration set below applies only
                // to this read.
                var parser = new FileIniDataParser();

                // Configure the parser to handle duplicate keys effectively (if needed)
                parser.Parser.Configuration.AllowDuplicateKeys = true; // Allow duplicate keys; last one wins
                // With both flags set, a key repeated inside one section does not raise an error
                // during parsing, and the section keeps one entry for it. As a result the view
                // shows at most one row per key within a section.
                parser.Parser.Configuration.OverrideDuplicateKeys = true; // Override earlier duplicate keys with the latest one

                // This sets the parser configuration's assignment spacer to an empty string.
                parser.Parser.Configuration.AssigmentSpacer = "";
                IniData data;
                // The file is read as UTF-8. The using block disposes the reader right after
                // ReadData, so the file is not kept open while the controls are built.
                using (var sr = new StreamReader(iniPath, System.Text.Encoding.UTF8))
                {
                    // After this call, data holds every section with its keys in the order the
                    // parser produced them, and the loop below walks that order.
                    data = parser.ReadData(sr);
                }

                // Track added keys across the entire panel
                var globalAddedKeys = new HashSet<string>();

                // Track if section headers have been added across the entire panel
                var addedSectionHeaders = new HashSet<string>();

                // Sections named here are dropped whole, together with all their keys. The match
                // uses the HashSet's default comparer, which compares case-sensitively. So
                // "[ScalabilityGroups]" is skipped, but "[scalabilitygroups]" would fall through
                // and its keys would end up in the catch-all group.
                HashSet<string> settingsToSkip = new HashSet<string>
                {
                    "/Script/Engine.GameUserSettings",
                    "/Script/ShooterGame.ShooterGameUserSettings",
                    "ScalabilityGroups",
                    "Beacon"
                };

                // Track added (Section, Key) pairs to avoid duplicates
                var addedSectionKeyPairs = new HashSet<(string Section, string Key)>();

                // Sections are visited in parse order, which also decides the order of the section
                // headers in the catch-all group.
                foreach (SectionData section in data.Sections)
                {
                    // Skip unwanted sections
                    if (settingsToSkip.Contains(section.SectionName))
                    {
                        // A skipped section creates no row, header or dictionary entry.
                        continue;
                    }

                    // This name is passed to every predicate, to CreateControlForKey, and into the
                    // (section, key) pairs, which keeps rows from different sections apart even
                    // when their keys share a name.
                    string sectionName = section.SectionName;

                    // Every remaining key gets a row; categorisation only decides which panel that
                    // row goes into.
                    foreach (KeyData keyData in section.Keys)
                    {
                        // The key text is kept exactly as parsed. Predicates ignore case, but the
                        // de-duplication set and the dictionaries compare it as written.
                        string key = keyData.KeyName;
                        // The value is passed on as the raw string from the file; turning it into
                        // a control is left to CreateControlElement.
                        string value = keyData.Value;

                        // Create a unique (Section, Key) pair
                        var sectionKeyPair = (sectionName, key);

                        // Skip if this (Section, Key) pair has already been added
                        if (addedSectionKeyPairs.Contains(sectionKeyPair))
                            continue;

                        // Mark this (Section, Key) pair as added
                        addedSectionKeyPairs.Add(sectionKeyPair);

                        // Create a control for the key
                        UIElement control = CreateControlForKey(sectionName, key, value, descriptions);

                        // Add the control to the appropriate expander
                        if (IsBasicServerkSetting(sectionName, key))
                        {
                            // The if/else chain stops at the first predicate that returns true, so
                            // its order decides the group for each key. For example,
                            // "[ServerSettings] RCONPort=27020" fails the Basic and Full checks
                            // and then passes the Rcon check, so it lands in the Rcon group.
                            // Likewise ServerAdminPassword in ServerSettings goes to Basic,
                            // because Basic is tested first.
                            basicServerSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsFullServerkSetting(sectionName, key))
                            {
                            // Reached only for ServerSettings keys that the Basic predicate did
                            // not take.
                            fullServerSettingsStackPanel.Children.Add(control);
                            }
                        else if (IsRconServerkSetting(sectionName, key))
                            {
                            // Holds the three RCON keys, matched without regard to case.
                            rconServerSettingsStackPanel.Children.Add(control);
                            }
                        else if (IsGameplaySetting(sectionName, key))
                        {
                            // Reached once the Basic, Full and Rcon checks have all failed.
                            gameplaySettingsStackPanel.Children.Add(control);
                        }
                        else if (IsChatSetting(sectionName, key))
                        {
                            // Besides chat keys from ServerSettings, this branch catches Message
                            // and Duration in a MessageOfTheDay section.
                            chatAndMessageSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsWorldandEnvironmentSetting(sectionName, key))
                        {
                            worldAndEnvironmentSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsStructuresandBuildingSetting(sectionName, key))
                        {
                            structuresAndBuildingSettingsStackPanel.Children.Add(control);
                        }

                        // New: Categorize Player Settings
                        else if (IsPlayerSettingsSetting(sectionName, key))
                        {
                            // Player keys are tested after the structure keys; a key in both lists
                            // would show up only under Structures.
                            playerSettingsStackPanel.Children.Add(control);
                        }

                        // New: Categorize Dino Settings
                        else if (IsDinoSettings(sectionName, key))
                        {
                            // The Dino list includes soft tame limit keys such as
                            // MaxTamedDinos_SoftTameLimit, which are matched as whole names, not
                            // by prefix.
                            dinoSettingsStackPanel.Children.Add(control);
                        }

                        // New: Categorize Resource Management Settings
                        else if (IsResourceManagementSetting(sectionName, key))
                        {
                            // Resource keys are tested only after the Player and Dino predicates
                            // have declined them.
                            resourceManagementSettingsStackPanel.Children.Add(control);
                        }

                        // Update: Categorize Cryopod Settings
                        else if (IsCryopodSetting(sectionName, key))
                        {
                            // Takes the cryopod keys, including AllowCryoFridgeOnSaddle.
                            cryopodSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsTribeSetting(sectionName, key))
                        {
                            // Takes the tribe keys, such as TribeMergeAllowed and
                            // bFilterTribeNames.
                            tribeSettingsStackPanel.Children.Add(control);
                        }

                        else if (IsDownloadUploadSetting(sectionName, key))
                        {
                            // Takes the tribute, upload and download keys, such as
                            // MaxTributeDinos.
                            downloadAndUploadSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsRagnarokSetting(sectionName, key))
                        {
                            // Only keys inside a Ragnarok section can reach this panel.
                            ragnarokSettingsStackPanel.Children.Add(control);
                        }
                        else if (IsDeprecatedoptionsSetting(sectionName, key))
                            {
                            // The last named category; any key that fails here falls through to
                            // the catch-all branch.
                            deprecatedoptionsSettingsStackPanel.Children.Add(control);
                            }

                        else
                        {
                            // Default categorization: Create a section label in the mod settings panel if not already added
                            if (!addedSectionHeaders.Contains(section.SectionName))
                            {
                                // Add section header to the mod settings panel
                                var sectionLabel = new TextBlock
                                {
                                    Text = section.SectionName,
                                    FontWeight = FontWeights.Bold,
                                    Margin = new Thickness(0, 10, 0, 2)
                                };
                                // The header goes in just before the first unclassified row of its
                                // section. For example, the first unmatched key of a
                                // "[MyModSection]" produces a bold "MyModSection" line, and later
                                // unmatched keys of that section follow it with no new header.
                                modSettingsStackPanel.Children.Add(sectionLabel);
                                // Recording the name makes sure each section gets its header at
                                // most once during this load, however many of its keys fall
                                // through.
                                addedSectionHeaders.Add(section.SectionName);
                            }

                // The row is added after the header check, so it always sits below its section's
                // header in the catch-all group.
                modSettingsStackPanel.Children.Add(control);

                        }

                        // Track the added key
                        globalAddedKeys.Add(key);
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions related to INI parsing or control creation
                throw new Exception($"Error while parsing the INI file '{iniPath}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Helper method to determine if a setting belongs to Basic Server Settings.
        /// </summary>
        private bool IsBasicServerkSetting(string sectionName, string key)
        {
            // ServerSettings, SessionSettings or GameSession section and specific keys
            var basicSections = new HashSet<string> { "ServerSettings", "SessionSettings", "/Script/Engine.GameSession" };
            // The LINQ Contains overload is given StringComparer.OrdinalIgnoreCase, so the match
            // ignores case. For example, "[sessionsettings] maxplayers" returns true. Both sets
            // are rebuilt on every call.
            return basicSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "ServerPassword", "SessionName", "SpectatorPassword", "MaxPlayers", "Port", "QueryPort", "ServerAdminPassword" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only for ServerSettings keys in the fixed list below. For example, "ActiveMods"
        /// returns true, while the same key in SessionSettings returns false.
        /// </summary>
        private bool IsFullServerkSetting(string sectionName, string key)
        {
            // As in every predicate here, the section must match first; if it doesn't, the &&
            // short-circuits and the key list is never built.
            var fullSettingsSections = new HashSet<string> { "ServerSettings" };
            return fullSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { 
                       "ActiveMapMod", "ActiveMods", "ActiveTotalConversion", "AdminLogging", "AdminListURL", "AutoSavePeriodMinutes",
                       "AllowedCheatersURL", "AllowSharedConnections", "BadWordListURL", "BadWordWhiteListURL", "BanListURL",
                    "CustomDynamicConfigUrl","CustomLiveTuningUrl","DontRestoreBackup","EnableAFKKickPlayerCountPercent",
                    "KickIdlePlayersPeriod","NPCNetworkStasisRangeScalePercentEnd","NPCNetworkStasisRangeScalePlayerCountEnd",
                    "NPCNetworkStasisRangeScalePlayerCountStart","ServerAutoForceRespawnWildDinosInterval","ServerCrosshair",
                    "ServerEnableMeshChecking","ServerForceNoHUD","ServerHardcore","UpdateAllowedCheatersInterval",
                    "UseExclusiveList","bFilterCharacterNames","StartTimeHour","ImplantSuicideCD"
}.Contains(key, StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Matches RCONEnabled, RCONPort and RCONServerGameLogBuffer only within ServerSettings.
        /// </summary>
        private bool IsRconServerkSetting(string sectionName, string key)
        {
            var rconServerSettingsSections = new HashSet<string> { "ServerSettings" };
            return rconServerSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "RCONEnabled", "RCONPort", "RCONServerGameLogBuffer" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }



        /// <summary>
        /// Helper method to determine if a setting belongs to Gameplay Settings.
        /// </summary>
        private bool IsGameplaySetting(string sectionName, string key)
        {
            // ServerSettings section and specific keys related to gameplay
            var gameplaySettingsSections = new HashSet<string> { "ServerSettings" };
            // Because case is ignored, "serverPVE", "ServerPvE" and "serverpve" all return true
            // here.
            return gameplaySettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "AllowHideDamageSourceFromLogs", "AllowHitMarkers", "AllowMultipleAttachedC4", "AllowTekSuitPowersInGenesis", "AllowThirdPersonPlayer", "AlwaysNotifyPlayerLeft", "ClampItemSpoilingTimes", "DontAlwaysNotifyPlayerJoined", "DifficultyOffset", "DisablePvEGamma", "EnableMeshBitingProtection", "EnablePvPGamma", "ExtinctionEventTimeInterval", "MaxHexagonsPerCharacter", "PreventOfflinePvP", "PreventOfflinePvPInterval", "PreventSpawnAnimations", "OverrideOfficialDifficulty", "serverPVE", "ShowFloatingDamageText", "UseFjordurTraversalBuff", "XPMultiplier" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts two sections. This means "Message" and "Duration" match whether they appear
        /// under MessageOfTheDay or under ServerSettings.
        /// </summary>
        private bool IsChatSetting(string sectionName, string key)
        {
            var chatSettingsSections = new HashSet<string> { "ServerSettings", "MessageOfTheDay" };
            return chatSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "ChatLogFileSplitIntervalSeconds", "ChatLogFlushIntervalSeconds", "LogChatMessages", "ProximityChat", "bFilterChat", "globalVoiceChat", "ChatLogMaxAgeInDays",
                       "Message",
"Duration",
                   }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches four keys within ServerSettings: DayCycleSpeedScale, DayTimeSpeedScale,
        /// DisableWeatherFog and NightTimeSpeedScale.
        /// </summary>
        private bool IsWorldandEnvironmentSetting(string sectionName, string key)
        {
            var worldandenvironmentSection = new HashSet<string> { "ServerSettings" };
            return worldandenvironmentSection.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "DayCycleSpeedScale","DayTimeSpeedScale","DisableWeatherFog",
                       "NightTimeSpeedScale"
                   }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Names are matched whole, so MaxStructuresInRange does not match the
        /// TheMaxStructuresInRange entry in this list and is left to the Deprecated predicate.
        /// </summary>
        private bool IsStructuresandBuildingSetting(string sectionName, string key)
        {
            var structuresandbuildingSet = new HashSet<string> { "ServerSettings" };
            return structuresandbuildingSet.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "AllowCaveBuildingPvE", "AllowCaveBuildingPvP", "AllowCrateSpawnsOnTopOfStructures", "AllowIntegratedSPlusStructures", "AlwaysAllowStructurePickup", "AutoDestroyOldStructuresMultiplier", "DestroyUnconnectedWaterPipes", "DisableStructureDecayPvE", "EnableExtraStructurePreventionVolumes", "FastDecayUnsnappedCoreStructures", "ForceAllStructureLocking", "IgnoreLimitMaxStructuresInRangeTypeFlag", "MaxPlatformSaddleStructureLimit", "MaxStructuresInSmallRadius", "MaxStructuresToProcess", "MaxGateFrameOnSaddles", "OnlyAutoDestroyCoreStructures", "OnlyDecayUnsnappedCoreStructures", "OverrideStructurePlatformPrevention",  "PerPlatformMaxStructuresMultiplier", "PlatformSaddleBuildAreaBoundsMultiplier", "RadiusStructuresInSmallRadius", "RandomSupplyCratePoints", "PvEAllowStructuresAtSupplyDrops", "PvEStructureDecayPeriodMultiplier", "PvPStructureDecay", "StructureDamageMultiplier", "StructurePickupHoldDuration", "StructurePickupTimeAfterPlacement", "StructurePreventResourceRadiusMultiplier", "StructureResistanceMultiplier", "TheMaxStructuresInRange"
                   }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        // New: Player Settings Categorization
        private bool IsPlayerSettingsSetting(string sectionName, string key)
        {
            // Matches the listed player multipliers, the disease switches and
            // ShowMapPlayerLocation within ServerSettings.
            var playerSettingsSections = new HashSet<string> { "ServerSettings" };
            return playerSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "OxygenSwimSpeedStatMultiplier", "PlayerCharacterFoodDrainMultiplier", "PlayerCharacterHealthRecoveryMultiplier", "PlayerCharacterStaminaDrainMultiplier", "PlayerCharacterWaterDrainMultiplier", "PlayerDamageMultiplier", "PlayerResistanceMultiplier", "PreventDiseases", "NonPermanentDiseases","ShowMapPlayerLocation"
                   }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        // New: Dino Settings Categorization
        private bool IsDinoSettings(string sectionName, string key)
        {
            // Matches tame limits, decay, imprinting and dino multipliers within ServerSettings.
            // It is tested after the Player predicate.
            var dinoSettingsSections = new HashSet<string> { "ServerSettings" };
            return dinoSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "AutoDestroyDecayedDinos", "AllowFlyerCarryPvE", "AllowAnyoneBabyImprintCuddle", "AllowRaidDinoFeeding", "AllowFlyingStaminaRecovery", "DisableDinoDecayPvE", "DinoCountMultiplier", "DinoDamageMultiplier", "DinoResistanceMultiplier", "DinoCharacterFoodDrainMultiplier", "DinoCharacterHealthRecoveryMultiplier", "DinoCharacterStaminaDrainMultiplier", "DisableImprintDinoBuff", "FreezeReaperPregnancy", "bForceCanRideFliers", "MaxPersonalTamedDinos", "MaxTamedDinos", "DestroyTamesOverTheSoftTameLimit", "MaxTamedDinos_SoftTameLimit", "MaxTamedDinos_SoftTameLimit_CountdownForDeletionDuration", "PersonalTamedDinosSaddleStructureCost", "PreventMateBoost", "PvEDinoDecayPeriodMultiplier", "PvPDinoDecay", "RaidDinoCharacterFoodDrainMultiplier", "TamedDinoDamageMultiplier", "TamedDinoResistanceMultiplier", "TamingSpeedMultiplier"
                   }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Helper method to determine if a setting belongs to Resource Management.
        /// </summary>
        private bool IsResourceManagementSetting(string sectionName, string key)
        {
            // Matches the harvest, stack size and respawn keys within ServerSettings.
            var resourceManagementSections = new HashSet<string> { "ServerSettings" };
            return resourceManagementSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "ClampResourceHarvestDamage", "HarvestAmountMultiplier", "HarvestHealthMultiplier", "ItemStackSizeMultiplier", "ClampItemStats", "ResourcesRespawnPeriodMultiplier", "UseOptimizedHarvestingHealth" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Helper method to determine if a setting belongs to Cryopod Settings.
        /// </summary>
        private bool IsCryopodSetting(string sectionName, string key)
        {
            // Matches the cryopod nerf, cryo sickness and fridge keys within ServerSettings.
            var cryopodSettingsSections = new HashSet<string> { "ServerSettings" };
            return cryopodSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "CryopodNerfDamageMult", "CryopodNerfDuration", "CryopodNerfIncomingDamageMultPercent", "EnableCryopodNerf", "EnableCryoSicknessPVE", "DisableCryopodEnemyCheck", "AllowCryoFridgeOnSaddle", "DisableCryopodFridgeRequirement" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches the alliance, merge, name-change and pin-code keys within ServerSettings.
        /// </summary>
        private bool IsTribeSetting(string sectionName, string key)
        {
            var tribeSettingsSections = new HashSet<string> { "ServerSettings" };
            return tribeSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "PreventTribeAlliances", "PreventOutOfTribePinCodeUse", "TribeLogDestroyedEnemyStructures", "TribeMergeAllowed", "TribeMergeCooldown", "TribeNameChangeCooldown", "bFilterTribeNames" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Matches the tribute limits, expirations and upload/download switches within
        /// ServerSettings.
        /// </summary>
        private bool IsDownloadUploadSetting(string sectionName, string key)
        {
            var downloaduploadSettingsSections = new HashSet<string> { "ServerSettings" };
            return downloaduploadSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "PreventDownloadSurvivors", "noTributeDownloads", "PreventDownloadItems", "CrossARKAllowForeignDinoDownloads", "PreventDownloadDinos", "PreventUploadItems", "PreventUploadSurvivors", "MaxTributeCharacters", "MaxTributeDinos", "MaxTributeItems", "MinimumDinoReuploadInterval", "PreventUploadDinos","TributeCharacterExpirationSeconds","TributeDinoExpirationSeconds","TributeItemExpirationSeconds" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// The only predicate that checks the Ragnarok section. Any other key in that section falls
        /// through to the catch-all group.
        /// </summary>
        private bool IsRagnarokSetting(string sectionName, string key)
        {
            var ragnarokSettingsSections = new HashSet<string> { "Ragnarok" };
            return ragnarokSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "AllowMultipleTamedUnicorns", "EnableVolcano", "UnicornSpawnInterval", "VolcanoIntensity", "VolcanoInterval" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Matches the listed older key names within ServerSettings. It is the last check before
        /// the catch-all branch.
        /// </summary>
        private bool IsDeprecatedoptionsSetting(string sectionName, string key)
        {
            var deprecatedoptionsSettingsSections = new HashSet<string> { "ServerSettings" };
            return deprecatedoptionsSettingsSections.Contains(sectionName, StringComparer.OrdinalIgnoreCase) &&
                   new HashSet<string> { "AllowDeprecatedStructures", "ForceFlyerExplosives", "bAllowFlyerCarryPVE", "bDisableStructureDecayPvE", "MaxStructuresInRange", "NewMaxStructuresInRange", "PvEStructureDecayDestructionPeriod" }.Contains(key, StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Creates a grid containing the label, description, and control for a given key.
        /// </summary>
        private UIElement CreateControlForKey(string sectionName, string key, string value, Dictionary<string, Tuple<string, string, string>> descriptions)
        {
            // Calculate the maximum label width based on keys in the descriptions dictionary
            double maxLabelWidth = CalculateMaxLabelWidth(descriptions.Keys);

            // Create a grid with two columns: label and input
            var grid = new Grid { Margin = new Thickness(5) };

            // Define the first column with fixed width based on the longest key
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(maxLabelWidth) });
            // Second column remains star-sized

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Fetch the tooltip description; if missing, use empty string
            var tooltip = descriptions.ContainsKey(key) ? descriptions[key].Item3 : string.Empty;

            // The label shows the key followed by a colon, for example "RCONPort:". The
            // description is looked up by key alone, so the same key in two sections shows the
            // same tooltip.
            var label = new TextBlock
            {
                Text = $"{key}:",
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.CornflowerBlue,
                VerticalAlignment = VerticalAlignment.Center, // Ensure vertical centering within the grid
                
            };

            // Add tooltip to the label if description exists
            label.ToolTip = !string.IsNullOrWhiteSpace(tooltip) ? new ToolTip { Content = tooltip } : null;

            // Set the column for the label control
            Grid.SetColumn(label, 0);
            // The label always goes into column 0 and is always added, even when no input control
            // can be built.
            grid.Children.Add(label);

            // The result's exact type is not known here, so it is cast to UIElement at each use
            // below.
            var control = CreateControlElement(sectionName, key, value);

            // When this is null, a message box appears for that key during loading. The row that
            // comes back then holds only its label, and nothing is recorded in either dictionary
            // for that key.
            if (control != null)
            {
                // Set the column for the input control
                Grid.SetColumn((UIElement)control, 1);
                // The input fills the star-sized column 1, taking whatever width is left after the
                // fixed label column.
                grid.Children.Add((UIElement)control);

                // Map the control to its (Section, Key) for future reference
                iniControlDictionary[(sectionName, key)] = (UIElement)control;

                // Map the label to its corresponding control
                labelControlDictionary[label] = (UIElement)control;
            }
            else
            {
                // Display an error if control creation fails
                MessageBox.Show($"Unable to create a control for key '{key}'.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The caller adds this grid to a group panel whether or not an input control was
            // created.
            return grid;
        }

        /// <summary>
        /// Gives the same width of 470 device-independent units on every call, whatever keys are
        /// passed in. This keeps the label column aligned across all rows and groups.
        /// </summary>
        private double CalculateMaxLabelWidth(IEnumerable<string> keys)
        {
            return 470;
        }

    }
}
