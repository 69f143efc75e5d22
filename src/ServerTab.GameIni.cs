using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IniParser;
using IniParser.Model;

namespace ASADedicatedManager
{
    /// <summary>
    /// The generic Game.ini editor: its rows, reload, search reset and save, beside their
    /// GameUserSettings twins.
    /// </summary>
    public partial class ServerTab
    {
        private const string GameModeSection = "/script/shootergame.shootergamemode";

        /// <summary>
        /// Null when GameUserSettings.ini does not exist yet.
        /// </summary>
        private IniData ReadGameUserSettings()
        {
            string filePath = GetGameUserSettingsFilePath();
            if (!File.Exists(filePath))
            {
                return null;
            }
            var parser = new FileIniDataParser();
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            return parser.ReadFile(filePath);
        }

        /// <summary>
        /// Builds the label and editor row of one Game.ini key, as CreateControlForKey does for
        /// GameUserSettings.ini, and registers the editor under its key for SaveGame_Click.
        /// </summary>
        private UIElement CreateControlForKeyGame(string key, string value, Dictionary<string, Tuple<string, string, string>> descriptions)
        {
            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(CalculateMaxLabelWidth(descriptions.Keys)) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var tooltip = descriptions.ContainsKey(key) ? descriptions[key].Item3 : string.Empty;
            var label = new TextBlock
            {
                Text = $"{key}:",
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.CornflowerBlue,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = !string.IsNullOrWhiteSpace(tooltip) ? new ToolTip { Content = tooltip } : null
            };
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            var control = CreateControlElement(GameModeSection, key, value);
            // CreateControlElement registers every editor for the GameUserSettings save; a Game.ini
            // key must not be written there.
            iniControlDictionary.Remove((GameModeSection, key));
            Grid.SetColumn(control, 1);
            grid.Children.Add(control);
            iniControlDictionaryGame[key] = control;
            labelControlDictionaryGame[label] = control;
            return grid;
        }

        private void UpdateLabelControlDictionaryGame()
        {
            labelControlDictionaryGame.Clear();
            foreach (var expander in MyPanelGame.Children.OfType<Expander>())
            {
                if (expander.Content is StackPanel contentPanel)
                {
                    foreach (var grid in contentPanel.Children.OfType<Grid>().Where(g => g.Children.Count >= 2))
                    {
                        if (grid.Children[0] is TextBlock label)
                        {
                            labelControlDictionaryGame[label] = grid.Children[1];
                        }
                    }
                }
            }
        }

        private void ResetSearchGame()
        {
            foundItemsgame.Clear();
            currentIndexgame = -1;
            foreach (var label in labelControlDictionaryGame.Keys)
            {
                label.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Reloads every Game.ini editor from the file: the generic settings in the selected help
        /// language and the grids.
        /// </summary>
        private void Button_ReloadGame_Click(object sender, RoutedEventArgs e)
        {
            string selectedLanguage = "EN";
            if (RadioFrenchGame.IsChecked == true) selectedLanguage = "FR";
            else if (RadioGermanGame.IsChecked == true) selectedLanguage = "DE";
            else if (RadioPortugueseGame.IsChecked == true) selectedLanguage = "PT";
            else if (RadioRussianGame.IsChecked == true) selectedLanguage = "RU";
            else if (RadioItalianGame.IsChecked == true) selectedLanguage = "IT";

            var descriptionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WikiTemplate", $"ArkWIKI_Game_{selectedLanguage}.csv");
            LoadIniSettingsAndCreateControlsGame(ReadDescriptionsFromCsvGame(descriptionsFile));
            UpdateLabelControlDictionaryGame();
            ResetSearchGame();

            LoadDataFromIniFile();
            RefreshDataGridFromIni();
            LoadDataFromIniFileNPCReplacements();
            RefreshPlayerStatDataGrid_ButtonClick(sender, e);
            LoadPerLevelPlayerStats();
        }

        /// <summary>
        /// Writes the generic editors back into the game mode section of Game.ini, line by line,
        /// so the repeated structured lines that the grids own stay as they are.
        /// </summary>
        private void SaveGame_Click(object sender, RoutedEventArgs e)
        {
            string filePath = GetGameSettingsFilePath();
            if (!File.Exists(filePath))
            {
                MessageBox.Show("The Game.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                File.Copy(filePath, filePath + ".bak", overwrite: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to create a backup: {ex.Message}", "Backup Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var values = new Dictionary<string, string>();
            foreach (var kvp in iniControlDictionaryGame)
            {
                if (kvp.Value is CheckBox cb)
                    values[kvp.Key] = cb.IsChecked == true ? "True" : "False";
                else if (kvp.Value is StackPanel sp && sp.Children.OfType<TextBox>().FirstOrDefault() is TextBox sliderTextBox)
                    values[kvp.Key] = sliderTextBox.Text;
                else if (kvp.Value is ScrollViewer sv && sv.Content is TextBox tb)
                    values[kvp.Key] = tb.Text;
            }

            try
            {
                var lines = File.ReadAllLines(filePath).ToList();
                int sectionIndex = lines.FindIndex(line => line.Trim().Equals($"[{GameModeSection}]", StringComparison.OrdinalIgnoreCase));
                if (sectionIndex == -1)
                {
                    lines.Add($"[{GameModeSection}]");
                    sectionIndex = lines.Count - 1;
                }
                int sectionEnd = lines.FindIndex(sectionIndex + 1, line => line.StartsWith("["));
                if (sectionEnd == -1)
                {
                    sectionEnd = lines.Count;
                }
                for (int i = sectionIndex + 1; i < sectionEnd; i++)
                {
                    int equals = lines[i].IndexOf('=');
                    if (equals > 0 && values.TryGetValue(lines[i].Substring(0, equals).Trim(), out string value))
                    {
                        lines[i] = $"{lines[i].Substring(0, equals).Trim()}={value}";
                    }
                }
                File.WriteAllLines(filePath, lines);
                Button_ReloadGame_Click(null, null);
                MessageBox.Show("Saved file: Game.ini", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while saving the file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
