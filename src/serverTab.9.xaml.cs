/*
 * Restores the wild-dino destroy countdown from a JSON state file and switches the tab between
 * RCON-enabled and RCON-disabled states. It also opens the ini sync and rollback dialogs and
 * builds the Game.ini settings panel. For that panel, a CSV of descriptions keyed by setting name
 * is passed to CreateControlForKeyGame, and fixed name lists sort each generated control into one
 * of ten category expanders. Most file paths are built from serverPath, so it must be set before
 * these methods run. Tab clicks collapse the server management expander when the main window's
 * auto-collapse option is on.
 */
using ASATools;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using static ASADedicatedManager.MainWindow;
using Path = System.IO.Path;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using File = System.IO.File;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using static System.Net.WebRequestMethods;
using Path2 = System.IO.Path;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab
    {

        /// <summary>
        /// Lets the wild-dino destroy countdown resume where it stopped instead of starting over.
        /// When the state file is absent nothing changes. Read or parse errors are not caught here,
        /// so they reach the caller. serverPath and destroyDinosTimer are both used without null
        /// checks.
        /// </summary>
        private void LoadTimerState()
        {
          
                string filePathsavestate = Path.Combine(Path.Combine(serverPath, "Profile"), "destroyWildDinosTimerState.json");
                if (File.Exists(filePathsavestate))
                {
                    // The JSON is read as dynamic, with the names SaveTimerState writes: interval
                    // is in minutes and remainingTimeSeconds is in seconds. A saved interval of 0
                    // (no countdown ran yet) starts a fresh countdown instead.
                    var state = JsonConvert.DeserializeObject<dynamic>(File.ReadAllText(filePathsavestate));
                    TimeSpan interval = TimeSpan.FromMinutes((double)state.interval);
                    TimeSpan remainingTimeAtShutdown = TimeSpan.FromSeconds((double)state.remainingTimeSeconds);
                    if (interval <= TimeSpan.Zero)
                    {
                        SetTimerDestroyWildDinos();
                        ConfigureUpdateTimerDestroyDinos(true);
                        return;
                    }
                    // Back-dates the last run by the part of the cycle already elapsed. Example:
                    // an interval of 60 minutes with 15 minutes remaining gives 45 minutes
                    // elapsed, so the last execution time is set to 45 minutes before now.
                    destroyDinoslastExecutionTime = DateTime.Now - (interval - remainingTimeAtShutdown);
                    destroyDinosinterval = interval;
                    // The first callback fires after the remaining time and then repeats every
                    // full interval. With 15 of 60 minutes left it fires in 15 minutes and then
                    // hourly.
                    destroyDinosTimer.Change(remainingTimeAtShutdown, interval);
                    ConfigureUpdateTimerDestroyDinos(true);
                }
           
        }
        /// <summary>
        /// Creates the RCON client only when RCON is enabled and both port and password are
        /// non-empty; otherwise the tab is put into a no-RCON state. On an address or port failure
        /// it shows a message and returns without assigning _rconManager, so any earlier instance
        /// stays in the field.
        /// </summary>
        private void InitializeRconManager()
        {
            if (!rconEnabled || string.IsNullOrEmpty(rconPortValue) || string.IsNullOrEmpty(rconPassword))
            {
                StopServer.IsEnabled = false;
                Restart.IsEnabled = false;
                SaveWorldButton.IsEnabled = false;
                ApplyAffinityButton.IsEnabled = false;
                BtnSelectAll.IsEnabled = false;
                BtnClearAll.IsEnabled = false;
                BtnInvert.IsEnabled = false;
                SendRCONMessage.IsEnabled = false;
                EnableDestroyWildDinosCheckBox.IsChecked = false;
                EnableDestroyWildDinosCheckBox.IsEnabled = false;
                ManualBackupButton.IsEnabled = false;
                StartBackupTimerButton.IsEnabled = false;
                StopBackupTimerButton.IsEnabled = false;
                // Calls the stop-backup handler directly with null sender and arguments, so a
                // running backup timer is stopped through the same code as the button. That
                // handler therefore has to accept null arguments.
                StopBackupTimerButton_Click(null, null);
                // The Tick handler is detached before the reference is dropped, so the timer no
                // longer holds a delegate pointing back at this tab.
                if (rconTimer != null)
                {
                    rconTimer.Stop();
                    rconTimer.Tick -= RconTimer_Tick;
                    rconTimer = null;
                }
                if (timerstartserver != null)
                {
                    timerstartserver.Stop();
                    timerstartserver.Tick -= ServerStartTimer_Tick;
                    timerstartserver = null;
                }
                if (destroyDinosTimer != null)
                {
                    // The save-state timer is replaced rather than dropped: the new one has
                    // infinite due time and period, so it exists but never fires. The countdown
                    // timer is suspended with Change instead of being disposed, so it can later be
                    // restarted with Change, as LoadTimerState does.
                    destroyDinosTimersaveTimer?.Dispose();
                    destroyDinosTimersaveTimer = new Timer(TimerCallbackSaveState, null, Timeout.Infinite, Timeout.Infinite);
                    destroyDinosTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                ConfigureUpdateTimerDestroyDinos(false);
                PlayersCountTextBlock.Text = "RCON not Enable";
                // Disposes any existing RCON client; as StopRconManager shows, the field itself is
                // not reset.
                StopRconManager();
                return;
            }
            System.Net.IPAddress? ipAddress = null;
            ushort rconPort;
            try
            {
                // The MultiHome address wins when its checkbox is ticked and its text is not
                // blank. Otherwise the text of the selected combo box entry is parsed. If neither
                // applies, ipAddress stays null and is reported below.
                if (UseMultiHomeIpCheckBox.IsChecked == true && !string.IsNullOrWhiteSpace(MultiHomeTextBox.Text))
                {
                    ipAddress = System.Net.IPAddress.Parse(MultiHomeTextBox.Text);
                }
                else if (ipAddressComboBox.SelectedItem != null)
                {
                    ipAddress = System.Net.IPAddress.Parse(ipAddressComboBox.SelectedItem.ToString());
                }
                // The port must fit an unsigned 16-bit value. "27020" parses, while "70000" throws
                // OverflowException and lands in the general handler below. Non-numeric text
                // throws FormatException and is reported with the IP format message.
                rconPort = ushort.Parse(rconPortValue);
            }
            catch (FormatException formatEx)
            {
                ShowMessageModAuto($"RCON IP address format error: {formatEx.Message}", true);
                return;
            }
            catch (Exception parseEx)
            {
                ShowMessageModAuto($"Unexpected error parsing RCON IP address: {parseEx.Message}", true);
                return;
            }
            if (ipAddress == null)
            {
                ShowMessageModAuto("Warning no RCON IP address is selected.", true);
                return;
            }
            _rconManager = new RconManager(ipAddress.ToString(), rconPort, rconPassword);
        }


        /// <summary>
        /// Does nothing when no client exists. After disposal the field still holds its reference,
        /// because it is not set to null here.
        /// </summary>
        private void StopRconManager()
        {
            _rconManager?.Dispose();
        }
        /// <summary>
        /// Builds the GameUserSettings.ini path in the server's WindowsServer config folder. If
        /// serverPath is null, Path.Combine throws ArgumentNullException despite the null-forgiving
        /// operator.
        /// </summary>
        public string GetGameUserSettingsFilePath()
        {

            return System.IO.Path.Combine(serverPath!, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
        }
        /// <summary>
        /// The Game.ini counterpart; LoadIniSettingsAndCreateControlsGame builds the same path
        /// inline.
        /// </summary>
        public string GetGameSettingsFilePath()
        {

            return System.IO.Path.Combine(serverPath!, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
        }

        /// <summary>
        /// Opens the GameUserSettings sync dialog with this server's file as the source and the
        /// other collected paths as targets. Paths are compared with plain string equality, so the
        /// same path in a different casing or form is not filtered out.
        /// </summary>
        private void OpenSyncSettingsWindow_Click(object sender, RoutedEventArgs e)
        {
            string sourceFilePath = GetGameUserSettingsFilePath();
            var main = Application.Current.MainWindow as MainWindow;
            if (main is null)
            {
                MessageBox.Show("Unable to access the main window. Make sure the application is running correctly.");
                return;
            }
            var filteredPaths = ((MainWindow)Application.Current.MainWindow).CollectGusIniPaths()
                .Where(pp => pp.Item2 != sourceFilePath).ToList();
            var syncWindow = new ServerTabGameUserSettingsSync(sourceFilePath, filteredPaths);
            // The main window's Topmost flag is cleared while the modal dialog runs. The finally
            // block restores the saved value even if ShowDialog throws.
            var mwTopmost = main.Topmost;
            main.Topmost = false;
            try
            {
                syncWindow.Owner = main;
                syncWindow.ShowDialog();
            }
            finally
            {
                main.Topmost = mwTopmost;
            }
        }
        /// <summary>
        /// Same flow as the GameUserSettings variant but for Game.ini, with one more guard. When
        /// the main window is not visible it warns and returns, and the sync window it already
        /// created is never shown.
        /// </summary>
        private void OpenSyncGameSettingsWindow_Click(object sender, RoutedEventArgs e)
        {
            string sourceFilePath = GetGameSettingsFilePath();
            var main = Application.Current.MainWindow as MainWindow;
            if (main is null)
            {
                MessageBox.Show("Unable to access the main window. Make sure the application is running correctly.");
                return;
            }
            var filteredPaths = main.CollectGameIniPaths()
                .Where(pp => pp.Item2 != sourceFilePath).ToList();
            var syncWindow = new ServerTabGameIniSettingsSync(sourceFilePath, filteredPaths);
            if (!main.IsVisible)
            {
                MessageBox.Show("The main window must be visible to set it as the owner.");
                return;
            }
            var mwTopmost = main.Topmost;
            main.Topmost = false;
            try
            {
                syncWindow.Owner = main;
                syncWindow.ShowDialog();
            }
            finally
            {
                main.Topmost = mwTopmost;
            }
        }
        /// <summary>
        /// Collapses the server management expander on a selection change, but only when the main
        /// window exists and auto-collapse is enabled. Clicking the tab that is already selected
        /// raises no selection change; MainTabControl_PreviewMouseLeftButtonDown covers that case.
        /// </summary>
        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;

            if (mainWindow == null || !mainWindow.isAutoCollapseEnabled)
                return;

            if (ServerManagementExpander != null)
            {
                ServerManagementExpander.IsExpanded = false;
            }
        }

        /// <summary>
        /// Collapsing and then expanding leaves the expander open after load. If it started open,
        /// Collapsed and then Expanded are raised; if it started closed, only Expanded is raised.
        /// Either way, Expanded handlers run at load.
        /// </summary>
        private void ServerManagementExpander_Loaded(object sender, RoutedEventArgs e)
        {
            ServerManagementExpander.IsExpanded = false;

            ServerManagementExpander.IsExpanded = true;
        }


        /// <summary>
        /// Handles a click on the tab that is already selected, which the selection handler never
        /// sees. Because this is a Preview event, SelectedItem still holds the old tab when a
        /// different tab is clicked, so those clicks are left to MainTabControl_SelectionChanged.
        /// </summary>
        private void MainTabControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            var mainWindow = Application.Current.MainWindow as MainWindow;

            if (mainWindow == null || !mainWindow.isAutoCollapseEnabled)
                return;

            if (sender is TabControl tabControl)
            {
                var source = e.OriginalSource as FrameworkElement;
                // Walks up the visual tree from the clicked element to its TabItem. If the source
                // or an ancestor is not a FrameworkElement, the walk ends at null and nothing is
                // collapsed.
                while (source != null && !(source is TabItem))
                {
                    source = System.Windows.Media.VisualTreeHelper.GetParent(source) as FrameworkElement;
                }

                if (source is TabItem clickedTab && clickedTab == tabControl.SelectedItem)
                {

                    if (ServerManagementExpander != null)
                    {
                        ServerManagementExpander.IsExpanded = false;
                    }
                }
            }
        }


        /// <summary>
        /// The same folder LoadTimerState reads its destroy-dinos timer state file from.
        /// </summary>
        public string GetProfileFolderPath()
        {

            return Path.Combine(serverPath!, "Profile");
        }
        /// <summary>
        /// Only FormatException is caught, so any other failure while building or showing the
        /// dialog propagates to the caller. No Owner is set on the dialog.
        /// </summary>
        private void OpenRollbackWindow_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                RollbackWindow rollbackWindow = new RollbackWindow { ServerPath = this.serverPath };
                rollbackWindow.ShowDialog();
            }
            catch (FormatException ex)
            {
                ShowMessageModAuto($"Error on loading Rollback Window: {ex.Message}", true);
            }
        }
        /// <summary>
        /// Reads the comma-separated description file into a lookup keyed by the third column. Each
        /// entry holds section, type and description from columns one, two and four, and
        /// TextFieldParser treats quoted text as a single field by default. Rows with fewer than
        /// four fields are skipped, extra columns are ignored, and for a repeated key the first row
        /// wins. Example: the row S,T,K,D adds K mapped to (S, T, D); a header row with four
        /// columns is added like any other.
        /// </summary>
        private Dictionary<string, Tuple<string, string, string>> ReadDescriptionsFromCsvGame(string filePathgame)
        {
            var descriptionsgame = new Dictionary<string, Tuple<string, string, string>>();

            using (var parser = new TextFieldParser(filePathgame))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");

                while (!parser.EndOfData)
                {
                    var fields = parser.ReadFields();
                    if (fields.Length > 3)
                    {
                        string sectiongame = fields[0];
                        string typegame = fields[1];
                        string valuegame = fields[2];
                        string descriptiongame = fields[3];

                        if (!descriptionsgame.ContainsKey(valuegame))
                        {
                            descriptionsgame.Add(valuegame, new Tuple<string, string, string>(sectiongame, typegame, descriptiongame));
                        }
                    }
                }
            }

            return descriptionsgame;
        }

        private void LoadIniSettingsAndCreateControlsGame(Dictionary<string, Tuple<string, string, string>> descriptionsgame)
        {
            // Earlier content is cleared first so that reloading does not stack a second set of
            // expanders.
            MyPanelGame.Children.Clear();

            // Each header template is looked up with FindResource, which throws if the key cannot
            // be found in the resource lookup chain.
            var PlayerSettingsExpander = new Expander { Header = "Player Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateRed") };
            var WorldSettingsExpander = new Expander { Header = "World Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen") };
            var CropsExpander = new Expander { Header = "Crops Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateOliveGreen") };
            var DinoBabyExpander = new Expander { Header = "Dino Baby Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateDarkGreen") };
            var DinoExpander = new Expander { Header = "Dino Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateGreen") };
            var TribeExpander = new Expander { Header = "Tribe Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateRedBrown") };
            var EngramsExpander = new Expander { Header = "Engrams Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplatePurple") };
            var ResourcesExpander = new Expander { Header = "Resources Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateBlueGray") };
            var TurretsExpander = new Expander { Header = "Turrets Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateOrange") };
            var UnclassifiedExpander = new Expander { Header = "Unclassified Settings", HeaderTemplate = (DataTemplate)FindResource("ExpanderHeaderTemplateNeutralGray") };


            var PlayerPanel = new StackPanel();
            var WorldSettingsPanel = new StackPanel();
            var CropsPanel = new StackPanel();
            var DinoBabyPanel = new StackPanel();
            var DinoPanel = new StackPanel();
            var TribePanel = new StackPanel();
            var EngramsPanel = new StackPanel();
            var ResourcesPanel = new StackPanel();
            var TurretsPanel = new StackPanel();
            var UnclassifiedPanel = new StackPanel();


            PlayerSettingsExpander.Content = PlayerPanel;
            WorldSettingsExpander.Content = WorldSettingsPanel;
            CropsExpander.Content = CropsPanel;
            DinoBabyExpander.Content = DinoBabyPanel;
            DinoExpander.Content = DinoPanel;
            TribeExpander.Content = TribePanel;
            EngramsExpander.Content = EngramsPanel;
            ResourcesExpander.Content = ResourcesPanel;
            TurretsExpander.Content = TurretsPanel;
            UnclassifiedExpander.Content = UnclassifiedPanel;
            // The same path GetGameSettingsFilePath returns. When the file is absent only a
            // warning is shown and none of the expanders are added.
            string filePathgame = System.IO.Path.Combine(serverPath!, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
            if (!File.Exists(filePathgame))
            {
                TextBlock warningTextBlock = new TextBlock
                {
                    Text = "Please install the server first ! this window is automatically generated from the Game.ini file.",
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(5, 10, 5, 5)
                };
                MyPanelGame.Children.Add(warningTextBlock);
                
                return;
            }


            // Expanders are added in this fixed order and stay visible even when no key lands in
            // them.
            MyPanelGame.Children.Add(PlayerSettingsExpander);
            MyPanelGame.Children.Add(WorldSettingsExpander);
            MyPanelGame.Children.Add(CropsExpander);
            MyPanelGame.Children.Add(DinoBabyExpander);
            MyPanelGame.Children.Add(DinoExpander);
            MyPanelGame.Children.Add(TribeExpander);
            MyPanelGame.Children.Add(EngramsExpander);
            MyPanelGame.Children.Add(ResourcesExpander);
            MyPanelGame.Children.Add(TurretsExpander);
            MyPanelGame.Children.Add(UnclassifiedExpander);


            try
            {
                // With duplicate keys allowed and overriding, a key repeated in a section yields
                // one entry holding its last value instead of a parse error.
                var parsergame = new IniParser.FileIniDataParser();
                parsergame.Parser.Configuration.AllowDuplicateKeys = true;
                parsergame.Parser.Configuration.OverrideDuplicateKeys = true;
                parsergame.Parser.Configuration.AssigmentSpacer = ""; // Define como vazio para não haver espaços automaticamente

                var dataGame = parsergame.ReadFile(filePathgame);
                var processedKeysGame = new HashSet<string>();
                // Only this section is read. The membership test uses the set's default
                // case-sensitive string comparison.
                var desiredSectionsGame = new HashSet<string> { "/script/shootergame.shootergamemode" };

                foreach (var section in dataGame.Sections)
                {
                    if (desiredSectionsGame.Contains(section.SectionName))
                    {
                        foreach (var key in section.Keys)
                        {
                            string keyGame = key.KeyName;
                            // Keys beginning with any of these prefixes get no generated control.
                            // Longer names that merely start with one of them are skipped as well.
                            if (keyGame.StartsWith("OverrideEngramEntries") ||
                                keyGame.StartsWith("OverrideNamedEngramEntries") ||
                                keyGame.StartsWith("OverridePlayerLevelEngramPoints") ||
                                keyGame.StartsWith("LevelExperienceRampOverrides") ||
                                keyGame.StartsWith("EngramEntryAutoUnlocks") ||
                                keyGame.StartsWith("DinoSpawnWeightMultipliers") ||
                                keyGame.StartsWith("DinoClass") ||
                                keyGame.StartsWith("TamedDinoClass") ||
                                keyGame.StartsWith("HarvestResourceItemAmountClassMultipliers") ||
                                keyGame.StartsWith("NPCReplacements") ||
                                keyGame.StartsWith("ConfigOverride") ||
                                keyGame.StartsWith("ConfigAdd") ||
                                keyGame.StartsWith("ConfigSubtract") ||
                                keyGame.StartsWith("MutagenLevelBoost") ||
                                keyGame.StartsWith("PerLevelStatsMultiplier") ||
                                keyGame.StartsWith("PlayerBaseStatMultipliers") ||
                                keyGame.StartsWith("ItemStatClamps") ||
                                keyGame.StartsWith("MutagenLevelBoost_Bred"))
                            {
                                continue;
                            }

                            string valueGame = key.Value;
                            // Each key name gets at most one control; a name seen before is
                            // skipped.
                            if (!processedKeysGame.Contains(keyGame))
                            {
                                UIElement control = CreateControlForKeyGame(keyGame, valueGame, descriptionsgame);

                                // The category checks run in this order and the first match
                                // decides the panel; names in no list go to the Unclassified
                                // panel. Example: CropGrowthSpeedMultiplier is not in the player
                                // or world lists, so it lands in CropsPanel.
                                if (IsPlayergameSetting(keyGame))
                                {
                                    PlayerPanel.Children.Add(control);
                                }
                                else if (IsWorldSettingsgameSetting(keyGame))
                                {
                                    WorldSettingsPanel.Children.Add(control);
                                }
                                else if (IsCropsgameSetting(keyGame))
                                {
                                    CropsPanel.Children.Add(control);
                                }
                                else if (IsDinoBabygameSetting(keyGame))
                                {
                                    DinoBabyPanel.Children.Add(control);
                                }
                                else if (IsDinogameSetting(keyGame))
                                {
                                    DinoPanel.Children.Add(control);
                                }
                                else if (IsTribegameSetting(keyGame))
                                {
                                    TribePanel.Children.Add(control);
                                }
                                else if (IsEngramsgameSetting(keyGame))
                                {
                                    EngramsPanel.Children.Add(control);
                                }
                                else if (IsResourcesgameSetting(keyGame))
                                {
                                    ResourcesPanel.Children.Add(control);
                                }
                                else if (IsTurretsgameSetting(keyGame))
                                {
                                    TurretsPanel.Children.Add(control);
                                }
                                else
                                {
                                    UnclassifiedPanel.Children.Add(control);
                                }

                                processedKeysGame.Add(keyGame);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped with the file path, including one raised while
                // building a control. The expanders already added stay in MyPanelGame with
                // whatever controls were created before the error.
                throw new Exception($"Error while parsing the INI file '{filePathgame}'.", ex);
            }
        }



        /// <summary>
        /// Each category check builds its list anew on every call and uses List.Contains, which is
        /// an exact, case-sensitive match. A key written with different casing matches none of the
        /// lists and ends up in Unclassified.
        /// </summary>
        private bool IsPlayergameSetting(string keygame)
        {
            var playerKeysgame = new List<string>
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

            return playerKeysgame.Contains(keygame);
        }



        /// <summary>
        /// The largest list; as the second check it receives any of its keys not already matched by
        /// the player list.
        /// </summary>
        private bool IsWorldSettingsgameSetting(string keygame)
        {
            var worldSettingsKeysgame = new List<string>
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

            return worldSettingsKeysgame.Contains(keygame);
        }




        /// <summary>
        /// Checked third, before the baby and dino lists.
        /// </summary>
        private bool IsCropsgameSetting(string keygame)
        {
            var cropsKeysgame = new List<string>
    {
        "CropDecaySpeedMultiplier",
        "CropGrowthSpeedMultiplier"
    };

            return cropsKeysgame.Contains(keygame);
        }

        /// <summary>
        /// Checked before the general dino list, so these Baby keys never reach it.
        /// </summary>
        private bool IsDinoBabygameSetting(string keygame)
        {
            var dinoBabyKeysgame = new List<string>
    {
        "BabyCuddleGracePeriodMultiplier",
        "BabyCuddleIntervalMultiplier",
        "BabyCuddleLoseImprintQualitySpeedMultiplier",
        "BabyFoodConsumptionSpeedMultiplier",
        "BabyImprintAmountMultiplier",
        "BabyImprintingStatScaleMultiplier",
        "BabyMatureSpeedMultiplier"
    };

            return dinoBabyKeysgame.Contains(keygame);
        }




        /// <summary>
        /// Breeding and egg timing keys such as MatingIntervalMultiplier sort here, since the baby
        /// list checked earlier does not contain them.
        /// </summary>
        private bool IsDinogameSetting(string keygame)
        {
            var dinoKeysgame = new List<string>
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

            return dinoKeysgame.Contains(keygame);
        }




        /// <summary>
        /// Tribe and alliance limits; checked after the dino list.
        /// </summary>
        private bool IsTribegameSetting(string keygame)
        {
            var tribeKeysgame = new List<string>
    {
        "MaxNumberOfPlayersInTribe",
        "bPvEAllowTribeWar",
        "bPvEAllowTribeWarCancel",
        "MaxAlliancesPerTribe",
        "MaxTribeLogs",
        "MaxTribesPerAlliance",
        "TribeSlotReuseCooldown"
    };

            return tribeKeysgame.Contains(keygame);
        }
        /// <summary>
        /// Engram switches only. Keys starting with OverrideEngramEntries and similar prefixes are
        /// excluded before classification and never reach this check.
        /// </summary>
        private bool IsEngramsgameSetting(string keygame)
        {
            var engramSettingsKeysgame = new List<string>
    {
        "bAutoUnlockAllEngrams",
        "bOnlyAllowSpecifiedEngrams",
        "bHexStoreAllowOnlyEngramTradeOption"
    };

            return engramSettingsKeysgame.Contains(keygame);
        }

        /// <summary>
        /// Checked after engrams and before turrets.
        /// </summary>
        private bool IsResourcesgameSetting(string keygame)
        {
            var resourcesKeysgame = new List<string>
    {
        "ResourceNoReplenishRadiusPlayers",
        "ResourceNoReplenishRadiusStructures"
    };

            return resourcesKeysgame.Contains(keygame);
        }
        /// <summary>
        /// The last category tried; a key not found here goes to the Unclassified panel.
        /// </summary>
        private bool IsTurretsgameSetting(string keygame)
        {
            var turretsKeysgame = new List<string>
    {
        "bHardLimitTurretsInRange",
        "bLimitTurretsInRange",
        "DinoTurretDamageMultiplier",
        "LimitTurretsNum",
        "LimitTurretsRange"
    };

            return turretsKeysgame.Contains(keygame);
        }

    }
}
