/*
 * Restores a server tab's controls from the saved "serverProfil" profile and the application
 * settings, and handles picking a custom map save folder. RestoreSettingsserver fills missing
 * profile values with defaults and saves them. It then copies the stored flags and texts into the
 * matching checkboxes, text boxes, radios and combo boxes, sets the enabled and visibility states
 * that depend on them, and reloads the mod list from Profile\modInfos.json. The smaller loaders
 * each load the profile again and apply one part of it. SpecialMapBrowseButton_Click saves a new
 * map folder to the profile before calling RestoreMapFile, which reads that profile back to select
 * it.
 */
using ASADedicatedManager.Properties;
using CoreRCON;
using CoreRCON.Parsers.Standard;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using EventLog = System.Diagnostics.EventLog;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using ListBox = System.Windows.Controls.ListBox;
using Path = System.IO.Path;
using UserControl = System.Windows.Controls.UserControl;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable
    {

        /// <summary>
        /// Runs in a fixed order: the two language radio groups and their description CSVs come
        /// first, then profile defaults, then control values, then dependent states, and the mod
        /// list last. The mod list step sits outside the profile null check, so it runs even when
        /// no profile could be loaded.
        /// </summary>
        private void RestoreSettingsserver()
        {

            // Called only after all checkboxes have their restored values, because it looks at
            // which boxes are checked to decide which ones to lock.
            void HandleExclusiveCheckBoxesOnLoad()
            {
                // The four "NoDinos except" spawn options are treated as one exclusive group.
                DisableNonCheckedCheckBoxes(new[] { NoDinosExceptForcedSpawnCheckBox, NoDinosExceptStreamingSpawnCheckBox, NoDinosExceptManualSpawnCheckBox, NoDinosExceptWaterSpawnCheckBox });
                // The three thread options form a second exclusive group, handled the same way.
                DisableNonCheckedCheckBoxes(new[] { onethreadCheckBox, forceuseperfthreadsCheckBox, noperfthreadsCheckBox });
            }
            // If any box in the group is checked, each unchecked box is disabled. For example,
            // with forceuseperfthreads checked, onethread and noperfthreads are disabled. If none
            // is checked, nothing changes, so this method never re-enables a box.
            void DisableNonCheckedCheckBoxes(CheckBox[] checkBoxes)
            {
                // IsChecked is a nullable bool, so the comparison with true counts only a real
                // check and treats null as unchecked.
                if (checkBoxes.Any(csb => csb.IsChecked == true))
                {
                    foreach (var cb in checkBoxes)
                    {
                        // A checked box stays enabled so the user can still uncheck it.
                        if (cb.IsChecked != true)
                        {
                            cb.IsEnabled = false;
                        }
                    }
                }
            }

            // Restore description language
            MultiHomeTextBox.IsEnabled = MultiHomeCheckBox.IsChecked == true;
            // Only FR, PT, DE, RU and IT select their own radio. Any other stored code, including
            // an empty one, selects English.
            string selectedLanguageGame = Settings.Default.SelectedLanguageGame;
            if (selectedLanguageGame == "FR")
            {
                RadioFrenchGame.IsChecked = true;
            }
            else if (selectedLanguageGame == "PT")
            {
                RadioPortugueseGame.IsChecked = true;
            }
            else if (selectedLanguageGame == "DE")
            {
                RadioGermanGame.IsChecked = true;
            }
            else if (selectedLanguageGame == "RU")
            {
                RadioRussianGame.IsChecked = true;
            }
            else if (selectedLanguageGame == "IT")
            {
                RadioItalianGame.IsChecked = true;
            }
            else
            {
                // The CSV name below still uses the stored code as it is, not the radio chosen
                // here. A code such as "ES" checks English but asks for ArkWIKI_Game_ES.csv.
                RadioEnglishGame.IsChecked = true;
            }

            // For "FR" this builds <app folder>\WikiTemplate\ArkWIKI_Game_FR.csv.
            string csvPathGame = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WikiTemplate", $"ArkWIKI_Game_{selectedLanguageGame}.csv");
            // The descriptions read here feed the control builder for the Game settings.
            var descriptionsGame = ReadDescriptionsFromCsvGame(csvPathGame);
            LoadIniSettingsAndCreateControlsGame(descriptionsGame);


            // Restore description language
            string selectedLanguageGameUserSettings = Settings.Default.SelectedLanguageGameUserSettings;
            // Same mapping as above for the GameUserSettings description language, driving a
            // separate radio group.
            if (selectedLanguageGameUserSettings == "FR")
            {
                RadioFrench.IsChecked = true;
            }
            else if (selectedLanguageGameUserSettings == "PT")
            {
                RadioPortuguese.IsChecked = true;
            }
            else if (selectedLanguageGameUserSettings == "DE")
            {
                RadioGerman.IsChecked = true;
            }
            else if (selectedLanguageGameUserSettings == "RU")
            {
                RadioRussian.IsChecked = true;
            }
            else if (selectedLanguageGameUserSettings == "IT")
            {
                RadioItalian.IsChecked = true;
            }
            else
            {
                RadioEnglish.IsChecked = true;
            }

            // For "DE" this builds <app folder>\WikiTemplate\ArkWIKI_GameUserSettings_DE.csv.
            string csvPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WikiTemplate", $"ArkWIKI_GameUserSettings_{selectedLanguageGameUserSettings}.csv");
            // The same CSV reader is used as for the Game file. The result goes to the
            // GameUserSettings control builder.
            var descriptions = ReadDescriptionsFromCsvGame(csvPath);
            LoadIniSettingsAndCreateControls(descriptions);



            // When the profile is null, the whole restore block is skipped and the controls keep
            // their XAML defaults.
            var profileSetting = profileManager.LoadProfile("serverProfil");
            if (profileSetting != null)
            {

                // Each missing value is defaulted and saved on its own. A failed save is ignored,
                // but the default stays on the in-memory profile and is still applied to the
                // controls below.
                if (string.IsNullOrEmpty(profileSetting.MapFolder))
                {
                    // The profile is saved to disk here so later loaders that reload
                    // "serverProfil" see the same default map folder.
                    try
                    {
                        profileSetting.MapFolder = "TheIsland_WP";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }

                // The default map file pairs with the TheIsland_WP folder set just above.
                if (string.IsNullOrEmpty(profileSetting.MapFile))
                {

                    try
                    {
                        profileSetting.MapFile = "TheIsland_WP.ark";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }
                // An empty command is left empty; this only turns a null value into an empty
                // string, so the text box below never gets null.
                if (string.IsNullOrEmpty(profileSetting.CustomCommand))
                {
                    try
                    {
                        // Saving here stores the empty string in place of null.
                        profileSetting.CustomCommand = "";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }
                // Same null-to-empty step as for CustomCommand, for the MultiHome address shown in
                // MultiHomeTextBox.
                if (string.IsNullOrEmpty(profileSetting.MultiHomeIp))
                {
                    try
                    {
                        profileSetting.MultiHomeIp = "";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }
                // BackupInterval is a string, and "10" must match an item's text in
                // BackupIntervalComboBox for the selection below to find it.
                if (string.IsNullOrEmpty(profileSetting.BackupInterval))
                {
                    try
                    {
                        // The default is stored as text because the combo box lookup below
                        // compares it with item Content strings.
                        profileSetting.BackupInterval = "10";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }



                // Zero is taken as "never set", so a stored value of 0 becomes 50.
                if (profileSetting.BackupFilesToKeep == 0)
                {
                    try
                    {
                        profileSetting.BackupFilesToKeep = 50;
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }
                // Zero is read the same way here and becomes 10.
                if (profileSetting.BackupPlayerProfileFilesToKeep == 0)
                {
                    try
                    {
                        profileSetting.BackupPlayerProfileFilesToKeep = 10;
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }






                // "ALL" is one of the two values the platform radios below recognise.
                if (string.IsNullOrEmpty(profileSetting.ServerPlatform))
                {
                    try
                    {
                        profileSetting.ServerPlatform = "ALL";
                        profileManager.SaveProfile(profileSetting, "serverProfil");
                    }
                    catch (Exception)
                    {
                    }
                }

                // Both combo boxes are matched by item value, so the stored strings must equal an
                // entry already in their lists for a selection to happen.
                MapFoldersComboBox.SelectedItem = profileSetting.MapFolder;
                ArkFilesComboBox.SelectedItem = profileSetting.MapFile;
                // The stored values are applied in bulk here. Dependent enabled states are set
                // only after the values they depend on.
                userlaunchcommandline.Text = profileSetting.CustomCommand;
                // Restaurer les valeurs du profil pour les autres contrôles
                AutoStartServerCheckBox.IsChecked = profileSetting.AutoStartServer;
                showSaveMessageCheckBox.IsChecked = profileSetting.showSaveMessage;
                EnableBackupPlayerProfileCheckBox.IsChecked = profileSetting.EnableBackupPlayerProfile;
                EnableBackupCheckBox.IsChecked = profileSetting.EnableBackup;
                ServerIpTextBox.Text = profileSetting.ServerIpstring;
                ServerIpCheckBox.IsChecked = profileSetting.ServerIp;
                BattlEyeCheckBox.IsChecked = profileSetting.BattlEye;
                CustomMapActivatedCheckBox.IsChecked = profileSetting.CutomMapActivated;
                EnableClusterCheckBox.IsChecked = profileSetting.EnableCluster;
                EnableClusterCustomPathCheckBox.IsChecked = profileSetting.EnableClusterCustomPath;
                EnableNoTransferFromFilteringCheckBox.IsChecked = profileSetting.EnableNoTransferFromFiltering;
                ClutserIdTextBox.Text = profileSetting.ClutserId;
                MaxPlayersTextBox.Text = profileSetting.MaxPlayers;
                RCONPortTextBox.Text = profileSetting.RCONPort;
                ServerPortTextBox.Text = profileSetting.ServerPort;
                PersonalwarnmessageTextBox.Text = profileSetting.Personalwarnmessage;
                ClutserPathTextBox.Text = profileSetting.ClutserPath;

                // The custom cluster path and the no-transfer filter only make sense with
                // clustering on, so both follow EnableCluster.
                bool isAnyCheckBoxChecked = (bool)EnableClusterCheckBox.IsChecked;
                EnableClusterCustomPathCheckBox.IsEnabled = isAnyCheckBoxChecked;
                EnableNoTransferFromFilteringCheckBox.IsEnabled = isAnyCheckBoxChecked;

                AutoCloseServerManagementCheckBox.IsChecked = profileSetting.AutoCloseServerManagement;
                AutoCloseSearchModsCheckBox.IsChecked = profileSetting.AutoCloseSearchMods;
                ShutdownServerCheckBox.IsChecked = profileSetting.ShutdownServer;
                SundayCheckBox.IsChecked = profileSetting.Sunday;
                MondayCheckBox.IsChecked = profileSetting.Monday;
                TuesdayCheckBox.IsChecked = profileSetting.Tuesday;
                WednesdayCheckBox.IsChecked = profileSetting.Wednesday;
                ThursdayCheckBox.IsChecked = profileSetting.Thursday;
                FridayCheckBox.IsChecked = profileSetting.Friday;
                SaturdayCheckBox.IsChecked = profileSetting.Saturday;
                RestartAfterShutdownCheckBox.IsChecked = profileSetting.RestartAfterShutdown;
                PersonalMessageRconCheckBox.IsChecked = profileSetting.PersonalMessageRcon;

                ScheduleRconMessageTextbox.Text = profileSetting.ScheduleRconMessageText;
                PersonaleScheduleRconMessageTextbox.Text = profileSetting.PersonaleScheduleRconMessageText;

                EnableDestroyWildDinosCheckBox.IsChecked = profileSetting.EnableDestroyWildDinos;
                RespawnDinosCheckBox.IsChecked = profileSetting.RespawnDinos;
                MultiHomeCheckBox.IsChecked = profileSetting.MultiHome;
                UseMultiHomeIpCheckBox.IsChecked = profileSetting.UseMultiHomeIp;
                MultiHomeTextBox.Text = profileSetting.MultiHomeIp;
                // When the MultiHome address is used, the address picker is locked, since that
                // address replaces its choice.
                bool isMultiHomeIpChecked = (bool)UseMultiHomeIpCheckBox.IsChecked;
                ipAddressComboBox.IsEnabled = !isMultiHomeIpChecked;
                AutoServerIpCheckBox.IsChecked = profileSetting.AutoServerIp;
                NoWildBabiesCheckBox.IsChecked = profileSetting.NoWildBabies;
                ForceAllowCaveFlyersCheckBox.IsChecked = profileSetting.ForceAllowCaveFlyers;
                EnableAPICheckBox.IsChecked = profileSetting.EnableAPI;
                // The label text depends on order. If both the API flag and the DLL flag are on,
                // the second block runs last and leaves the label empty.
                if (EnableAPICheckBox.IsChecked == true)
                {
                    LabelDllStatus.Content = "Version.dll removed. Reinstall DLL if you want to use it again.";
                }
                // Restored after EnableAPI so that when this flag is on it clears the removal
                // notice written above.
                UseDllInsteadApiloaderCheckBox.IsChecked = profileSetting.UseDllInsteadApiloader;
                if (UseDllInsteadApiloaderCheckBox.IsChecked == true)
                {
                    LabelDllStatus.Content = "";
                }
                ShowAPIConsoleCheckBox.IsChecked = profileSetting.ShowAPIConsole;
                UseOldconsoleCheckBox.IsChecked = profileSetting.UseOldconsole;

                HideConsoleCheckBox.IsChecked = profileSetting.HideConsole;
                PerformFullBackupCheckBox.IsChecked = profileSetting.PerformFullBackup;
                UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked = profileSetting.UsePelayoriAdvancedMessagesAscended;








                CultureCheckBox.IsChecked = profileSetting.Culture;
                DisableCustomCosmeticsCheckBox.IsChecked = profileSetting.DisableCustomCosmetics;
                DisablenoundermeshcheckingCheckBox.IsChecked = profileSetting.Disablenoundermeshchecking;
                DisablenoundermeshkillingCheckBox.IsChecked = profileSetting.Disablenoundermeshkilling;
                servergamelogCheckBox.IsChecked = profileSetting.servergamelog;
                servergamelogincludetribelogsCheckBox.IsChecked = profileSetting.servergamelogincludetribelogs;
                ServerRCONOutputTribeLogsCheckBox.IsChecked = profileSetting.ServerRCONOutputTribeLogs;
                // Including tribe logs in the game log is allowed only while RCON tribe-log output
                // is on.
                bool isServerRCONOutputTribeLogsChecked = ServerRCONOutputTribeLogsCheckBox.IsChecked == true;
                servergamelogincludetribelogsCheckBox.IsEnabled = isServerRCONOutputTribeLogsChecked;

                NoAICheckBox.IsChecked = profileSetting.NoAI;
                NoDinosCheckBox.IsChecked = profileSetting.NoDinos;
                NoDinosExceptForcedSpawnCheckBox.IsChecked = profileSetting.NoDinosExceptForcedSpawn;
                NoDinosExceptStreamingSpawnCheckBox.IsChecked = profileSetting.NoDinosExceptStreamingSpawn;
                NoDinosExceptManualSpawnCheckBox.IsChecked = profileSetting.NoDinosExceptManualSpawn;
                NoDinosExceptWaterSpawnCheckBox.IsChecked = profileSetting.NoDinosExceptWaterSpawn;

                // Check if any checkbox should be checked and update the enabled property accordingly
                bool isNoDinosCheckBoxChecked = NoDinosCheckBox.IsChecked == true;
                // With NoDinos on, all four exception options are disabled.
                // HandleExclusiveCheckBoxesOnLoad only ever disables boxes, so they stay disabled
                // after it runs.
                NoDinosExceptForcedSpawnCheckBox.IsEnabled = !isNoDinosCheckBoxChecked;
                NoDinosExceptStreamingSpawnCheckBox.IsEnabled = !isNoDinosCheckBoxChecked;
                NoDinosExceptManualSpawnCheckBox.IsEnabled = !isNoDinosCheckBoxChecked;
                NoDinosExceptWaterSpawnCheckBox.IsEnabled = !isNoDinosCheckBoxChecked;


                disabledinonetrangescalingCheckBox.IsChecked = profileSetting.disabledinonetrangescaling;

                UnstasisDinoObstructionCheckBox.IsChecked = profileSetting.UnstasisDinoObstruction;
                AlwaysTickDedicatedSkeletalMeshesCheckBox.IsChecked = profileSetting.AlwaysTickDedicatedSkeletalMeshes;
                ForceWipeTinkerExploitNoDinosCheckBox.IsChecked = profileSetting.ForceWipeTinkerExploitNoDinos;
                ForceClampItemQualityCheckBox.IsChecked = profileSetting.ForceClampItemQuality;
                ForceWipeTinkerExploitCheckBox.IsChecked = profileSetting.ForceWipeTinkerExploit;
                ForceClearItemTraitsCheckBox.IsChecked = profileSetting.ForceClearItemTraits;
                onethreadCheckBox.IsChecked = profileSetting.onethread;
                forceuseperfthreadsCheckBox.IsChecked = profileSetting.forceuseperfthreads;
                noperfthreadsCheckBox.IsChecked = profileSetting.noperfthreads;
                nosoundCheckBox.IsChecked = profileSetting.nosound;
                AutoDestroyStructuresCheckBox.IsChecked = profileSetting.AutoDestroyStructures;
                StasisKeepControllersCheckBox.IsChecked = profileSetting.StasisKeepControllers;
                disableCharacterTrackerCheckBox.IsChecked = profileSetting.disableCharacterTracker;
                UseServerNetSpeedCheckCheckBox.IsChecked = profileSetting.UseServerNetSpeedCheck;
                exclusivejoinCheckBox.IsChecked = profileSetting.exclusivejoin;
                ignoredupeditemsCheckBox.IsChecked = profileSetting.ignoredupeditems;
                NoAntiSpeedHackCheckBox.IsChecked = profileSetting.NoAntiSpeedHack;
                PrideColorsCheckBox.IsChecked = profileSetting.PrideColors;
                OlympicColorsCheckBox.IsChecked = profileSetting.OlympicColors;
                HalloweenColorsCheckBox.IsChecked = profileSetting.HalloweenColors;
                DoCustomCosmeticValidationCheckBox.IsChecked = profileSetting.DoCustomCosmeticValidation;
                logPrintCosmeticCRCCheckBox.IsChecked = profileSetting.logPrintCosmeticCRC;
                DestroyWildDinoAfterShutdownCheckBox.IsChecked = profileSetting.DestroyWildDinoAfterShutdown;
                EnableAffinityCheckBox.IsChecked = profileSetting.EnableAffinity;
                NoHangDetectionCheckBox.IsChecked = profileSetting.NoHangDetection;
                // The conversion box always starts unchecked, so loading the tab never asks for a
                // new conversion.
                converttostoreCheckBox.IsChecked = false;
                // Once a conversion has succeeded, the conversion box is locked. Before that it
                // stays usable.
                converttostoreCheckBox.IsEnabled = profileSetting.converttostoresucces == true ? false : true ;
                // The store options only become usable after a successful conversion. Otherwise
                // they are forced off and locked, whatever the profile holds.
                if (profileSetting.converttostoresucces)
                {
                    usestoreCheckBox.IsChecked = profileSetting.usestore;
                    usestoreCheckBox.IsEnabled = true;
                    BackupTransferPlayerDatasCheckBox.IsChecked = profileSetting.BackupTransferPlayerDatas;
                    BackupTransferPlayerDatasCheckBox.IsEnabled = true;
                }
                else
                {
                    usestoreCheckBox.IsChecked = false;
                    usestoreCheckBox.IsEnabled = false;
                    BackupTransferPlayerDatasCheckBox.IsChecked = false;
                    BackupTransferPlayerDatasCheckBox.IsEnabled = false;
                }

                // The core list and its four buttons are shown or hidden together, following the
                // affinity flag.
                if (EnableAffinityCheckBox.IsChecked == true)
                {
                    CpuCoreListBox.Visibility = Visibility.Visible;
                    ApplyAffinityButton.Visibility = Visibility.Visible;
                    BtnSelectAll.Visibility = Visibility.Visible;
                    BtnClearAll.Visibility = Visibility.Visible;
                    BtnInvert.Visibility = Visibility.Visible;

                }
                else
                {
                    CpuCoreListBox.Visibility = Visibility.Collapsed;
                    ApplyAffinityButton.Visibility = Visibility.Collapsed;
                    BtnSelectAll.Visibility = Visibility.Collapsed;
                    BtnClearAll.Visibility = Visibility.Collapsed;
                    BtnInvert.Visibility = Visibility.Collapsed;

                }
                // Shows the server version text kept in the profile.
                VersionLabel.Text = profileSetting.ServerVersion;
                StopWarnPlayerCheckBox.IsChecked = profileSetting.StopWarnPlayer;
                DynamicConfigCheckBox.IsChecked = profileSetting.DynamicConfig;

                OverrideIniPortsCheckBox.IsChecked = profileSetting.OverrideIniPorts;
                // Overriding the ports forces RCON on and locks the box. When the override is off,
                // the RCON box keeps its current enabled state.
                if (OverrideIniPortsCheckBox.IsChecked == true)
                {
                    RCONEnabledCheckBox.IsChecked = true;
                    RCONEnabledCheckBox.IsEnabled = false;
                }

                // The basic schedule border is set to dark red on each restore, whatever the
                // profile holds.
                BorderBasicSchedule.BorderBrush = new SolidColorBrush(Colors.DarkRed);

                // Must run after all checkbox values above are set, or it would judge the
                // exclusive groups on stale states.
                HandleExclusiveCheckBoxesOnLoad();
                // Sélectionner l'élément correspondant à la valeur sauvegardée dans la ComboBox
                string selectedBackupInterval = profileSetting.BackupInterval;
                // Items are matched by their Content text. If none matches, the combo box keeps
                // whatever it had selected before.
                foreach (ComboBoxItem item in BackupIntervalComboBox.Items)
                {
                    if (item.Content.ToString() == selectedBackupInterval)
                    {
                        BackupIntervalComboBox.SelectedItem = item;
                        break;
                    }
                }

                // CPU priority is matched by Content text in the same way.
                string selectedCpuPriority = profileSetting.SelectedCpuPriority;
                foreach (ComboBoxItem item in CpuPriorityComboBox.Items)
                {
                    if (item.Content.ToString() == selectedCpuPriority)
                    {
                        CpuPriorityComboBox.SelectedItem = item;
                        break;
                    }
                }
                // A value of zero or below falls back to 50. With a stored 25, the item whose text
                // is "25" is chosen if it exists.
                int BackupfilesToKeep = profileSetting.BackupFilesToKeep > 0 ? profileSetting.BackupFilesToKeep : 50;
                foreach (ComboBoxItem item in BackupfilesToKeepComboBox.Items)
                {
                    if (item.Content.ToString() == BackupfilesToKeep.ToString())
                    {
                        BackupfilesToKeepComboBox.SelectedItem = item;
                        break;
                    }
                }
                // The dashboard count is copied from the selected item, not from the profile
                // value, so it shows the item the loop above chose.
                DashboardCtrl.NumberBackups.Text = ((ComboBoxItem)BackupfilesToKeepComboBox.SelectedItem).Content.ToString();
                // Player profile backups follow the same rule, with 10 as the fallback.
                int BackupPlayerProfileFilesToKeep = profileSetting.BackupPlayerProfileFilesToKeep > 0 ? profileSetting.BackupPlayerProfileFilesToKeep : 10;
                foreach (ComboBoxItem item in BackupPlayerProfileFilesToKeepComboBox.Items)
                {
                    if (item.Content.ToString() == BackupPlayerProfileFilesToKeep.ToString())
                    {
                        BackupPlayerProfileFilesToKeepComboBox.SelectedItem = item;
                        break;
                    }
                }

                // The culture language is matched by Content text in the same way.
                string selectedcultuer = profileSetting.Culturelang;
                foreach (ComboBoxItem item in CultureComboBox.Items)
                {
                    if (item.Content.ToString() == selectedcultuer)
                    {
                        CultureComboBox.SelectedItem = item;
                        break;
                    }
                }
                // GBUsage is compared as a string with the item text, so its stored form must
                // match the item exactly.
                var GBUsageToForceRestart = profileSetting.GBUsage;
                foreach (ComboBoxItem item in GBUsageToForceRestartComboBox.Items)
                {
                    if (item.Content.ToString() == GBUsageToForceRestart)
                    {
                        GBUsageToForceRestartComboBox.SelectedItem = item;
                        break;
                    }
                }
                string selectedStopPlayerWarning = profileSetting.ManualWarnPlayerTime;
                foreach (ComboBoxItem item in StopWarnPlayerComboBox.Items)
                {
                    if (item.Content.ToString() == selectedStopPlayerWarning)
                    {
                        StopWarnPlayerComboBox.SelectedItem = item;
                        break;
                    }
                }
                // Only "ALL" and "PC" are handled. Any other value leaves both radios as they
                // were.
                string serverTarget = profileSetting.ServerPlatform;

                if (serverTarget == "ALL")
                {
                    RadioAll.IsChecked = true;
                }
                else if (serverTarget == "PC")
                {
                    RadioPC.IsChecked = true;
                }

                // The stored interval is in minutes. It is turned into the text the combo box
                // items use.
                int DestroyDinosvalue = profileSetting.DestroyDinosInterval;

                // Convertir minutes en la plus grande unité entière possible
                string readableTime;
                // Days win only for whole multiples of 1440. For example, 2880 gives "2 days", 120
                // gives "2 hours", and 90 gives "90 minutes". A value of 0 fails both ">= 1" tests
                // and becomes "0 minutes".
                if (DestroyDinosvalue % 1440 == 0 && (DestroyDinosvalue / 1440) >= 1)
                {
                    int days = DestroyDinosvalue / 1440;
                    readableTime = days == 1 ? "1 day" : $"{days} days";
                }
                else if (DestroyDinosvalue % 60 == 0 && (DestroyDinosvalue / 60) >= 1)
                {
                    int hours = DestroyDinosvalue / 60;
                    readableTime = hours == 1 ? "1 hour" : $"{hours} hours";
                }
                else
                {
                    // Singular forms ("1 day", "1 hour", "1 minute") are chosen so the text
                    // matches the item wording.
                    readableTime = DestroyDinosvalue == 1 ? "1 minute" : $"{DestroyDinosvalue} minutes";
                }

                // Recherche dans DestroyIntervalComboBox
                foreach (ComboBoxItem item in DestroyIntervalComboBox.Items)
                {
                    // The match ignores case, so "2 Hours" in the XAML still matches "2 hours".
                    if (item.Content.ToString().Equals(readableTime, StringComparison.OrdinalIgnoreCase))
                    {
                        DestroyIntervalComboBox.SelectedItem = item;
                        break;
                    }
                }
            }
            // serverPath is the server root, so the mod list lives in
            // <server>\Profile\modInfos.json.
            string modInfoPath = Path.Combine(serverPath, "Profile", "modInfos.json");

            ObservableCollection<ModInfo> modInfoCollection = null;
            // If the file is missing, modInfos is left as it was.
            if (File.Exists(modInfoPath))
            {
                try
                {
                    string json = File.ReadAllText(modInfoPath);
                    // An empty or whitespace-only file counts as "no mods", so the list below is
                    // cleared and stays empty.
                    if (string.IsNullOrWhiteSpace(json))
                    {
                        modInfoCollection = new ObservableCollection<ModInfo>();
                    }
                    else
                    {
                        // JSON of "null" deserializes to null. The check below then leaves
                        // modInfos cleared but empty.
                        modInfoCollection = JsonConvert.DeserializeObject<ObservableCollection<ModInfo>>(json);
                    }

                    // The existing modInfos collection is refilled in place rather than replaced.
                    // Clear runs only after reading and parsing succeed, so a read or parse error
                    // keeps the previous mods.
                    modInfos.Clear();
                    if (modInfoCollection != null)
                    {
                        foreach (var modInfo in modInfoCollection)
                        {
                            modInfos.Add(modInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors go to the mod message area, not a blocking dialog. The boolean passed
                    // with the text is used by ShowMessageModAuto.
                    ShowMessageModAuto("Error reading modInfos.json: " + ex.Message, true);
                }
            }
        }
        /// <summary>
        /// Loads the profile again and syncs only the custom map checkbox and its two text boxes.
        /// </summary>
        private void LoadLoadCustomMapActivatedCheckBox()
        {
            var profileSetting = profileManager.LoadProfile("serverProfil");
            if (profileSetting != null)
            {
                CustomMapActivatedCheckBox.IsChecked = profileSetting.CutomMapActivated;
                if (CustomMapActivatedCheckBox.IsChecked == true)
                {
                    CustomMapPathTextBox.Text = profileSetting.CutomMapPath;
                    // The alternate save directory name is the last segment of the custom path.
                    // For example, "D:\Srv\ShooterGame\Saved\MyMap" gives "MyMap".
                    AltSaveDirectoryNameTextBox.Text = System.IO.Path.GetFileName(profileSetting.CutomMapPath);
                }
                else
                {
                    // When the custom map is off, the alternate name is cleared, but
                    // CustomMapPathTextBox keeps its current text.
                    AltSaveDirectoryNameTextBox.Text = "";
                }

            }
        }

        /// <summary>
        /// Overwrites the path box only when the profile holds a non-empty path, so a blank profile
        /// value never wipes typed text.
        /// </summary>
        private void LoadCustomMapPath()
        {
            var profileSetting = profileManager.LoadProfile("serverProfil");
            if (profileSetting != null && !string.IsNullOrEmpty(profileSetting.CutomMapPath))
            {
                CustomMapPathTextBox.Text = profileSetting.CutomMapPath;
            }
        }

        /// <summary>
        /// Same rule as LoadCustomMapPath, applied to the backup folder box.
        /// </summary>
        private void LoadCustomBackupPath()
        {
            var profileSetting = profileManager.LoadProfile("serverProfil");
            if (profileSetting != null && !string.IsNullOrEmpty(profileSetting.BackupPath))
            {
                BackupFolderTextBox.Text = profileSetting.BackupPath;
            }
        }

        /// <summary>
        /// Selects the map folder, not the map file. It reads the profile again, so a folder saved
        /// just before the call is picked up.
        /// </summary>
        private void RestoreMapFile()
        {
            try
            {
                // Charger le profil utilisateur
                var profileSetting = profileManager.LoadProfile("serverProfil");
                // Tenter de restaurer la sélection
                if (profileSetting != null && !string.IsNullOrEmpty(profileSetting.MapFolder) && MapFoldersComboBox.Items.Contains(profileSetting.MapFolder))
                {
                    // Items.Contains compares by value, so the stored folder name must equal a
                    // listed string exactly.
                    MapFoldersComboBox.SelectedItem = profileSetting.MapFolder;
                }
                else if (MapFoldersComboBox.Items.Count > 0)
                {
                    // Sélectionner TheIsland_WP si disponible, sinon le premier item
                    MapFoldersComboBox.SelectedItem =
                        MapFoldersComboBox.Items.Contains("TheIsland_WP")
                            ? "TheIsland_WP"
                            : MapFoldersComboBox.Items[0];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the IP list on each call and then restores the saved choice if it is still
        /// present.
        /// </summary>
        private void LoadIPAddress()
        {
            // Charger le profil utilisateur
            var profileSetting = profileManager.LoadProfile("serverProfil");

            // Obtenir la liste des adresses IP
            var ipAddresses = GetIPAddresses();

            // Remplir la ComboBox
            ipAddressComboBox.ItemsSource = ipAddresses;

            // Chercher l'adresse IP enregistrée dans le profil
            if (profileSetting != null && !string.IsNullOrEmpty(profileSetting.SelectedIPAddress) && ipAddresses.Contains(profileSetting.SelectedIPAddress))
            {
                // A saved address that no longer appears in the list, for example after a network
                // change, falls through to SelectDefaultIPAddress.
                ipAddressComboBox.SelectedItem = profileSetting.SelectedIPAddress;
            }
            else
            {
                // Si l'adresse IP enregistrée n'est pas trouvée, sélectionner l'adresse IP par défaut
                SelectDefaultIPAddress();
            }
        }

        // Reads the update interval from the profile
        private void IntervalAutoUpdateReadDefaultComboBoxValue()
        {
            // A missing profile is replaced by a fresh UserProfile, so the empty check below is
            // the only guard before reading.
            var profileSetting = profileManager.LoadProfile("serverProfil") ?? new UserProfile();

            if (!string.IsNullOrEmpty(profileSetting.SelectedUpdateInterval))
            {
                foreach (ComboBoxItem item in IntervalAutoUpdateComboBox.Items)
                {
                    // Items are matched by Tag, not by displayed text. The Tag holds the interval
                    // as a minutes string.
                    if (item.Tag.ToString() == profileSetting.SelectedUpdateInterval)
                    {
                        IntervalAutoUpdateComboBox.SelectedItem = item;  // Use SelectedItem for consistency
                        break;
                    }
                }

                // int.Parse expects the stored value to be whole minutes. For example, "30" gives
                // an interval of 30 minutes.
                int interval = int.Parse(profileSetting.SelectedUpdateInterval);
                updateInterval = TimeSpan.FromMinutes(interval);
                // If the timer exists, it is rescheduled so the first tick and the period both
                // equal the new interval. The displayed next time is set to now plus that interval
                // in UTC. Without a timer, only updateInterval is stored.
                if (updateTimer != null)
                {
                    updateTimer.Change(updateInterval, updateInterval);
                    nextUpdateTime = DateTime.UtcNow.Add(updateInterval);
                }
            }
        }

        // Reads the warning delay minutes from the profile
        private void WarnPlayerBeforeUpdateReadDefaultComboBoxValue()
        {
            // Mirrors the update interval reader, for the warning delay before an automatic
            // update.
            var profileSetting = profileManager.LoadProfile("serverProfil") ?? new UserProfile();

            if (!string.IsNullOrEmpty(profileSetting.WarnDelayMinutes))
            {
                foreach (ComboBoxItem item in Warnplayerbeforeautoupdate.Items)
                {
                    if (item.Tag.ToString() == profileSetting.WarnDelayMinutes)
                    {
                        Warnplayerbeforeautoupdate.SelectedItem = item;  // Use SelectedItem for consistency
                        break;
                    }
                }
                // The delay is kept as whole minutes in selectedDelayMinutes. The stored string
                // must parse as an integer.
                selectedDelayMinutes = int.Parse(profileSetting.WarnDelayMinutes);
            }

        }

        /// <summary>
        /// The flow is: name prompt, create the folder under Saved, pick a folder starting there,
        /// check that it lies inside Saved, ask for the map folder and .ark name, create both if
        /// missing, save the profile, then refresh the lists. Any exception ends the flow with an
        /// error box.
        /// </summary>
        private void SpecialMapBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Target path inside ShooterGame
                string shootergameSavedPath = Path.Combine(serverPath, "ShooterGame", "Saved");

                // Prompt user for a new folder name
                string newFolderName = Microsoft.VisualBasic.Interaction.InputBox("Enter the name for the new map folder:", "New Map Folder Name", "MyCustomMap");

                // InputBox returns an empty string when cancelled, so cancelling lands in the "No
                // folder name" branch.
                if (!string.IsNullOrWhiteSpace(newFolderName))
                {
                    // Full path to the new folder
                    string newFolderPath = Path.Combine(shootergameSavedPath, newFolderName);

                    // Create the new folder if it doesn't exist
                    if (!Directory.Exists(newFolderPath))
                    {
                        // The folder is created before the browse dialog opens, so it exists even
                        // if the dialog is then cancelled.
                        Directory.CreateDirectory(newFolderPath);
                    }

                    // Restrict the folder browser dialog to the Saved folder
                    using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        folderBrowserDialog.Description = "Select a folder within ShooterGame\\Saved";
                        folderBrowserDialog.SelectedPath = newFolderPath;
                        folderBrowserDialog.ShowNewFolderButton = false;

                        // Cancelling the dialog does nothing further. The folder created above
                        // remains.
                        if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The prefix test ends with a separator, so a sibling folder whose
                            // name starts with "Saved", such as "SavedOld", does not pass.
                            if ((folderBrowserDialog.SelectedPath + "\\").StartsWith(shootergameSavedPath + "\\"))
                            {
                                // Strips the Saved prefix to get the part below it. For example,
                                // "D:\Srv\ShooterGame\Saved\MyCustomMap" gives "MyCustomMap",
                                // which is then rebuilt under serverPath. Choosing Saved itself
                                // gives an empty part and the Saved folder.
                                string relativePath = folderBrowserDialog.SelectedPath.Substring(shootergameSavedPath.Length).TrimStart('\\');
                                string selectedFolderPath = System.IO.Path.Combine(serverPath, "ShooterGame", "Saved", relativePath);
                                CustomMapPathTextBox.Text = selectedFolderPath;

                                // Demander le nom du dossier de la carte et du fichier .ark
                                string shootergameSavedFolder = Microsoft.VisualBasic.Interaction.InputBox("Enter the folder map name:", "Map Folder Name", "TheIsland_WP");
                                // Neither answer is checked. If a later step throws, the outer
                                // catch shows the error, and the profile is not saved because
                                // saving comes after.
                                string shootergameSavedFile = Microsoft.VisualBasic.Interaction.InputBox("Enter the map file name .ark :", "ARK Map File Name", "TheIsland_WP.ark");

                                string folder = Path.Combine(selectedFolderPath, shootergameSavedFolder);
                                string arkFile = Path.Combine(folder, shootergameSavedFile);

                                // CreateDirectory does nothing if the folder already exists, so an
                                // existing map folder is reused.
                                Directory.CreateDirectory(folder);
                                // OpenOrCreate makes the file only when it is missing and leaves
                                // an existing save as it is. The empty using block only closes the
                                // handle.
                                using (new FileStream(arkFile, FileMode.OpenOrCreate))
                                {
                                }

                                // Only the path and the two map names are written. The custom map
                                // flag is set on the checkbox below, not in this profile save.
                                var profileSetting = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                                profileSetting.CutomMapPath = selectedFolderPath;
                                profileSetting.MapFolder = shootergameSavedFolder;
                                profileSetting.MapFile = shootergameSavedFile;
                                profileManager.SaveProfile(profileSetting, "serverProfil");

                                // The order matters: the profile is saved first, the folder lists
                                // are rebuilt, and then RestoreMapFile reloads the profile to
                                // select the new MapFolder if it is listed.
                                ListDirectories();
                                LoadFoldersIntoComboBox("");
                                RestoreMapFile();

                                // Uses the same last-segment rule as
                                // LoadLoadCustomMapActivatedCheckBox. "...\Saved\MyCustomMap"
                                // gives "MyCustomMap".
                                AltSaveDirectoryNameTextBox.Text = System.IO.Path.GetFileName(CustomMapPathTextBox.Text.Trim());
                                // Checked last, after the path and names are in place.
                                CustomMapActivatedCheckBox.IsChecked = true;
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Please select a folder within ShooterGame\\Saved.", "Invalid Folder", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("No folder name was provided.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns &lt;server&gt;\ShooterGame\Saved\SavedArks by default, or
        /// &lt;server&gt;\ShooterGame\Saved\&lt;last segment of the custom path&gt; when a custom
        /// map is active.
        /// </summary>
        private string GetMapDirectoryPath()
        {
            string savedFolderPath = System.IO.Path.Combine(serverPath, "ShooterGame");
            // The default save folder name is used when the custom map is off or its path box is
            // empty.
            string mapPath = "SavedArks";

            // Dispatcher.Invoke runs the control reads on the UI thread and waits for them, so the
            // method can be called from a background thread and mapPath is set before the return.
            Dispatcher.Invoke(() =>
            {
                if (CustomMapActivatedCheckBox.IsChecked == true && !string.IsNullOrEmpty(CustomMapPathTextBox.Text))
                {
                    mapPath = System.IO.Path.GetFileName(CustomMapPathTextBox.Text.Trim());

                }
            });

            // Only the final segment of the custom path is used. "E:\Elsewhere\MyMap" still
            // resolves to ShooterGame\Saved\MyMap under serverPath.
            return System.IO.Path.Combine(savedFolderPath, "Saved", mapPath);
        }

    }


}
