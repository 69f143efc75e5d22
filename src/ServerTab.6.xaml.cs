/*
 * Event handlers for the server tab that save the user's choices and, where needed, rebuild the
 * UI. Each handler returns early until isProfileLoaded is set, so values pushed into the controls
 * during loading are not written back. Interval, platform and checkbox changes use the same
 * read-modify-write cycle: load the "serverProfil" profile (or a new one if none comes back),
 * change one property, and save it. The two language handlers pick a CSV by language code, rebuild
 * the matching settings controls and search, and store the code in application Settings. Any
 * failure in these steps is shown in a message box instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ASADedicatedManager.Properties;
using CoreRCON;
using Microsoft.VisualBasic;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IDisposable, IServerTab
    {
        private void DestroyIntervalComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes made while the profile is still being loaded.
            if (!isProfileLoaded) return; 

            if (DestroyIntervalComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                // The saved timer state is deleted before the new interval is stored. A failed
                // delete is ignored so that the interval is still saved.
                string timerStateFolder = Path.Combine(serverPath, "Profile");
                string timerStateFile = Path.Combine(timerStateFolder, "destroyWildDinosTimerState.json");
                try
                {
                    if (File.Exists(timerStateFile)) File.Delete(timerStateFile);

                }
                catch { }
                try
                {
                    // The number before the first space is scaled by its unit: "2 days" gives 2 ×
                    // 1440 = 2880, "6 hours" gives 360 and "30 minutes" gives 30. "day" is tested
                    // first, so plural forms also match.
                    int intervalMinutes = 0;
                    string selectedIntervalText = selectedItem.Content.ToString();
                    if (selectedIntervalText.Contains("day"))
                    {
                        intervalMinutes = int.Parse(selectedIntervalText.Split(' ')[0]) * 1440;
                    }
                    else if (selectedIntervalText.Contains("hour"))
                    {
                        intervalMinutes = int.Parse(selectedIntervalText.Split(' ')[0]) * 60;
                    }
                    else if (selectedIntervalText.Contains("minute"))
                    {
                        intervalMinutes = int.Parse(selectedIntervalText.Split(' ')[0]);
                    }
                    else
                    {
                        // Text with no known unit, or with no number at its start (int.Parse
                        // throws), ends in the catch below, and the profile is left unchanged.
                        throw new Exception("Invalid format for dinosaur kill interval.");
                    }
                    // The profile is reloaded and only DestroyDinosInterval is replaced, so its
                    // other saved fields are kept.
                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.DestroyDinosInterval = intervalMinutes;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"An error occurred while saving the destroy dinos interval to serverProfil: {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // This runs even if saving failed above. The timer is only reconfigured when
            // destruction is enabled and the server is running.
            if (EnableDestroyWildDinosCheckBox.IsChecked == true && IsServerRunning)
            {
                SetTimerDestroyWildDinos();
                ConfigureUpdateTimerDestroyDinos(true);
            }
        }

        private void RadioLanguage_Checked(object sender, RoutedEventArgs e)
        {
            if (!isProfileLoaded) return; 
            // Checked only matters for the button that is now ticked. Other senders or unticked
            // buttons are ignored.
            if (!(sender is RadioButton radioButton) || radioButton.IsChecked != true) return;

            string selectedLanguage = radioButton.Content.ToString();
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string csvFilePath;

            // The code is matched exactly, and any unlisted code falls back to the EN file.
            if (selectedLanguage == "EN")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_EN.csv");
            else if (selectedLanguage == "FR")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_FR.csv");
            else if (selectedLanguage == "DE")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_DE.csv");
            else if (selectedLanguage == "PT")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_PT.csv");
            else if (selectedLanguage == "RU")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_RU.csv");
            else if (selectedLanguage == "IT")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_IT.csv");
            else
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_GameUserSettings_EN.csv");

            // Failures while reading the CSV or rebuilding the controls are shown, and the
            // language choice is still saved below even when the help text could not be shown.
            try
            {
                // The CSV descriptions are read with ReadDescriptionsFromCsvGame and passed to the
                // GameUserSettings control builder.
                var descriptions = ReadDescriptionsFromCsvGame(csvFilePath);
                // The controls are rebuilt first, then the label-to-control lookup and the search
                // state are refreshed.
                LoadIniSettingsAndCreateControls(descriptions);
                UpdateLabelControlDictionary();
                ResetSearch();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading the language file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (sender is RadioButton radioButtonSettings)
            {
                try
                {
                    string selectedLanguageGameUserSettings = radioButtonSettings.Content.ToString();
                    // The language is kept in application Settings, not in the server profile,
                    // under a key separate from the Game.ini language.
                    Settings.Default.SelectedLanguageGameUserSettings = selectedLanguageGameUserSettings;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"An error occurred while saving the Selected Language to serverProfil : {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void RadioLanguageGame_Checked(object sender, RoutedEventArgs e)
        {
            if (!isProfileLoaded) return; 
            if (!(sender is RadioButton radioButton) || radioButton.IsChecked != true) return;

            // Mirrors the GameUserSettings handler but reads the ArkWIKI_Game CSVs and rebuilds
            // the Game controls.
            string selectedLanguage = radioButton.Content.ToString();
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string csvFilePath;

            // Exact match on the code, and unknown codes fall back to the EN file.
            if (selectedLanguage == "EN")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_EN.csv");
            else if (selectedLanguage == "FR")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_FR.csv");
            else if (selectedLanguage == "DE")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_DE.csv");
            else if (selectedLanguage == "PT")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_PT.csv");
            else if (selectedLanguage == "RU")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_RU.csv");
            else if (selectedLanguage == "IT")
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_IT.csv");
            else
                csvFilePath = System.IO.Path.Combine(baseDirectory, "WikiTemplate", "ArkWIKI_Game_EN.csv");

            // As in the GameUserSettings handler, a missing or unreadable CSV is shown, and the
            // language is still saved.
            try
            {
                var descriptions = ReadDescriptionsFromCsvGame(csvFilePath);

                // The Game-specific builder, lookup refresh and search reset are called in that
                // order.
                LoadIniSettingsAndCreateControlsGame(descriptions);
                UpdateLabelControlDictionaryGame();  // Met à jour la correspondance
                ResetSearchGame();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading the language file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (sender is RadioButton)
            {
                try
                {
                    string selectedLanguageGame = radioButton.Content.ToString();
                    // Saved under SelectedLanguageGame, so the two language choices can differ.
                    Settings.Default.SelectedLanguageGame = selectedLanguageGame;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"An error occurred while saving the Selected Language to serverProfil : {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ServerPlatform_Checked(object sender, RoutedEventArgs e)
        {
            if (!isProfileLoaded) return;
            if (sender is RadioButton radioButton)
            {
                try
                {
                    // The radio button's displayed text is stored as is as the platform value.
                    string platform = radioButton.Content.ToString();
                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.ServerPlatform = platform;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"An error occurred while saving Server Platform: {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!isProfileLoaded) return; 
            if (!(sender is CheckBox checkBox)) return;
            bool isChecked = checkBox.IsChecked == true;

            try
            {
                // Any checkbox whose name contains "Core" is routed to the CPU core state
                // handling. All other checkboxes map to a profile property.
                if (checkBox.Name.Contains("Core"))
                {
                    UpdateCpuCoreStates(checkBox.Name, isChecked);
                }
                else
                {
                    UpdateUserProfile(checkBox.Name, isChecked);
                }
            }
            catch (Exception ex)
            {
                // Errors from either path land here, including a reflection SetValue on a property
                // that is not a bool.
                MessageBox.Show($"An error occurred while saving: {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdateUserProfile(string checkBoxName, bool isChecked)
        {
            if (!isProfileLoaded) return; 
            // The property name is found by removing "CheckBox" from the control name:
            // "FooCheckBox" maps to the property "Foo".
            string settingName = checkBoxName.Replace("CheckBox", "");
            UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();

            // If no writable property has that name, nothing is set, but the profile is still
            // saved and the extra processing still runs.
            PropertyInfo pi = typeof(UserProfile).GetProperty(settingName);
            if (pi != null && pi.CanWrite)
            {
                pi.SetValue(profile, isChecked);
            }

            // The premium gate's unticking is not saved, so the profile keeps the user's choice.
            if (!isPremiumGateApplying)
            {
                profileManager.SaveProfile(profile, "serverProfil");
            }
            // This runs whether or not the save happened, so its side effects also follow changes
            // made while the premium gate is applying.
            AdditionalCheckBoxProcessing(checkBoxName, isChecked);
        }
    }
}
