/*
 * Edits a game server's GameUserSettings.ini through generated controls, and runs a countdown that
 * restarts that server on a schedule. CreateControlElement builds one control per setting and
 * records it in iniControlDictionary by (section, key). Button_Click_Save reads the values back
 * from that dictionary, writes the file, then calls Reload_Click to rebuild the controls. The
 * rebuild also refreshes labelControlDictionary, which the text search and the PvP/PvE filters
 * walk through the expanders in MyPanel. The restart countdown ticks once a second, sends RCON
 * warnings near set minutes, and at zero restarts the server under a RestartManager lock before
 * rearming itself.
 */
using CoreRCON;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using IniParser;
using IniParser.Model;
using IniParser.Model.Configuration;
using System.Runtime.CompilerServices;
using ASADedicatedManager;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using System.Media;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;

namespace ASADedicatedManager
{
    public partial class ServerTab : System.Windows.Controls.UserControl, System.IDisposable, IServerTab, INotifyPropertyChanged
    {

        /// <summary>
        /// Chooses the editor from how the raw text parses. Text that parses as a bool gets a
        /// checkbox. A number in (0, 100] that passes IsDecimalSignificant gets a text box paired
        /// with a slider. Anything else gets a scrolling single-line text box. The result is also
        /// recorded in iniControlDictionary, which Button_Click_Save reads.
        /// </summary>
        private UIElement CreateControlElement(string sectionName, string key, string value)
        {
            UIElement control = null;

            // bool.TryParse accepts "True"/"false" in any case, so "0" and "1" fall through to the
            // number branch rather than becoming checkboxes.
            if (bool.TryParse(value, out bool boolValue))
            {
                control = new CheckBox { IsChecked = boolValue, VerticalAlignment = VerticalAlignment.Center };
            }
            else if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue))
            {
                // Since zero is excluded, the range is effectively above 0 up to 100. Worked
                // cases: "50" and "2.5" get a slider; "0", "150" and "0.25" get a plain text box,
                // the last because it has two significant decimals.
                if (doubleValue != 0 && doubleValue >= 0 && doubleValue <= 100 && IsDecimalSignificant(value))
                {
                    var sp = new StackPanel { Orientation = Orientation.Horizontal };

                    var textBox = new TextBox
                    {
                        Text = value,
                        VerticalAlignment = VerticalAlignment.Center,
                        MinWidth = 45
                    };
                    var slider = new Slider
                    {
                        Minimum = 0,
                        Maximum = 100,
                        Value = Math.Max(0, Math.Min(100, doubleValue)),
                        SmallChange = 0.1,
                        LargeChange = 1,
                        VerticalAlignment = VerticalAlignment.Center,
                        Width = 1000,
                        Margin = new Thickness(5, 0, 0, 0),
                        IsSnapToTickEnabled = false,
                        TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight 
                    };

                    // Typing keeps the slider in step. Text that does not parse leaves the slider
                    // where it was, and numbers outside 0..100 pin it to the nearest end.
                    textBox.TextChanged += (sender, args) =>
                    {
                        if (double.TryParse(((TextBox)sender).Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double num))
                        {
                            slider.Value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, num)); 
                        }
                    };

                    // Writes back only while the user is on the slider. A slider move caused by
                    // typing therefore does not rewrite the text box and reformat what is being
                    // typed.
                    slider.ValueChanged += (s, e) =>
                    {
                        if (slider.IsMouseOver || slider.IsKeyboardFocusWithin)
                        {
                            // Keeps the original value's style: a value first shown with a dot is
                            // written with one decimal (e.g. 37.5), and one without is written as
                            // a whole number (e.g. 38).
                            textBox.Text = slider.Value.ToString(value.Contains(".") ? "F1" : "N0", CultureInfo.InvariantCulture);
                        }
                    };

                    // The text box must stay the first child, because Button_Click_Save reads the
                    // first TextBox inside the StackPanel as the value to save.
                    sp.Children.Add(textBox);
                    sp.Children.Add(slider);

                    control = sp;
                }
                else
                {
                    // Numbers that do not qualify for a slider use the same scrolling text box as
                    // non-numeric values, so Button_Click_Save handles both through its
                    // ScrollViewer branch.
                    control = new ScrollViewer
                    {
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                        Content = new TextBox
                        {
                            Text = value,
                            MinWidth = 100,
                            TextWrapping = TextWrapping.NoWrap,
                            AcceptsReturn = false,
                            VerticalAlignment = VerticalAlignment.Center
                        }
                    };
                }
            }
            else
            {
                control = new ScrollViewer
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                    Content = new TextBox
                    {
                        Text = value,
                        MinWidth = 100,
                        TextWrapping = TextWrapping.NoWrap,
                        AcceptsReturn = false,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                };
            }

            if (control != null)
            {
                // Assigning by index means a key repeated within the same section replaces the
                // earlier control, so only the last one created for that pair is saved.
                iniControlDictionary[(sectionName, key)] = control;
            }

            return control;
        }



        /// <summary>
        /// Returns true when the text has no dot, exactly one digit after the first dot, or only
        /// zeros after it. Examples: "5" true, "2.5" true, "3.000" true, "0.25" false.
        /// </summary>
        private bool IsDecimalSignificant(string value)
        {
            if (value.Contains("."))
            {
                var decimals = value.Substring(value.IndexOf('.') + 1);
                if (decimals.Length == 1 || decimals.All(c => c == '0'))
                {
                    return true; 
                }
                return false; 
            }
            return true; 
        }


        /// <summary>
        /// Backs up the file, sets aside the [Beacon] section, and merges control values into the
        /// rest. It then writes the result, appends the Beacon lines, and reloads the controls from
        /// the new file. If the backup cannot be made, nothing is written.
        /// </summary>
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            var filePath = System.IO.Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
            var backupFilePath = filePath + ".bak";

            if (!System.IO.File.Exists(filePath))
            {
                MessageBox.Show("The GameUserSettings.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return; 
            }

            try
            {
                // The .bak is overwritten each save, so it only ever holds the file as it was just
                // before the latest save.
                System.IO.File.Copy(filePath, backupFilePath, overwrite: true);

                System.Windows.MessageBox.Show($"Backup created successfully to {backupFilePath}", "Backup Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to create a backup: {ex.Message}", "Backup Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var lines = System.IO.File.ReadAllLines(filePath).ToList();
            var mainConfigLines = new List<string>();
            var beaconLines = new List<string>();
            bool inBeaconSection = false;

            // Every line from a "[Beacon]" header up to the next line starting with "[" goes to
            // beaconLines unparsed; both inner branches add it there. The next header closes the
            // section and is kept with the main config.
            foreach (var line in lines)
            {
                if (line.StartsWith("[Beacon]"))
                {
                    inBeaconSection = true;
                    beaconLines.Add(line);
                    continue;
                }
                if (inBeaconSection)
                {
                    if (line.StartsWith("ManagedKeys"))
                    {
                        beaconLines.Add(line);
                        continue;
                    }
                    if (line.StartsWith("["))
                    {
                        inBeaconSection = false;
                        mainConfigLines.Add(line); 
                    }
                    else
                    {
                        beaconLines.Add(line);
                    }
                }
                else
                {
                    mainConfigLines.Add(line);
                }
            }

            // Duplicate keys are tolerated, with the last value winning, so a file that repeats a
            // key still parses. The empty spacer writes entries as key=value with no spaces around
            // the equals sign.
            var parser = new FileIniDataParser();
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.OverrideDuplicateKeys = true;
            parser.Parser.Configuration.AssigmentSpacer = "";
            // Only the non-Beacon lines are parsed, so the Beacon text never passes through the
            // parser and is written back exactly as read.
            IniData data = parser.Parser.Parse(string.Join("\n", mainConfigLines));

            // Each recorded control overwrites its key in the parsed data. Keys with no control
            // keep whatever the file held.
            foreach (var kvp in iniControlDictionary)
            {
                var sectionName = kvp.Key.Item1;
                var key = kvp.Key.Item2;
                UIElement control = kvp.Value;

                if (control is System.Windows.Controls.CheckBox cb)
                {
                    // Booleans are always written as "True" or "False", whatever case the file
                    // used before.
                    UpdateIniData(data, sectionName, key, cb.IsChecked.Value ? "True" : "False");
                }
                else if (control is StackPanel sp)
                {
                    // The slider itself is skipped; the value saved is the text box's text,
                    // exactly as typed.
                    foreach (var child in sp.Children)
                    {
                        if (child is TextBox sliderTextBox)
                        {
                            UpdateIniData(data, sectionName, key, sliderTextBox.Text);
                            break;
                        }
                    }
                }
                else if (control is ScrollViewer sv && sv.Content is TextBox tb)
                {
                    UpdateIniData(data, sectionName, key, tb.Text);
                }
            }

            try
            {
                // After the parsed data is written, a newline and the saved Beacon lines are
                // appended, so the Beacon section always ends up at the bottom of the file.
                parser.WriteFile(filePath, data);
                System.IO.File.AppendAllText(filePath, Environment.NewLine);
                System.IO.File.AppendAllLines(filePath, beaconLines);
               
                // Rebuilds the controls and the search state from the file just written, so the
                // screen shows what was actually saved.
                Reload_Click(null, null);

                MessageBox.Show("Saved file: GameUserSettings.ini", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while saving the file: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// Adds the section when it is missing before setting the key, so a control whose section
        /// is not in the file still gets written.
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
        /// Rebuilds the label-to-control map from the current expanders. Each expander's content is
        /// a StackPanel of Grid rows, with the label as the first child and its control as the
        /// second. The map is cleared first so labels from an earlier build are dropped.
        /// </summary>
        private void UpdateLabelControlDictionary()
        {
            labelControlDictionary.Clear(); 
            foreach (var expander in MyPanel.Children.OfType<Expander>())
            {
                if (expander.Content is StackPanel contentPanel)
                {
                    foreach (var child in contentPanel.Children)
                    {
                        if (child is Grid grid && grid.Children.Count >= 2)
                        {
                            if (grid.Children[0] is TextBlock label && grid.Children[1] is UIElement control)
                            {
                                labelControlDictionary[label] = control;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting the index to -1 makes the next search click collect matches again instead of
        /// cycling through the old list.
        /// </summary>
        private void ResetSearch()
        {
            foundItems.Clear();
            currentIndex = -1;
            foreach (var label in labelControlDictionary.Keys)
            {
                label.Background = Brushes.Transparent;
            }
        }



        private void ShowAddSectionWindow()
        {
            ServerTabAddSectionGusiniWindow Add =  new ServerTabAddSectionGusiniWindow();
            // Once the dialog reports a new section, the whole configuration is reloaded so the
            // new section gets its controls.
            Add.SectionAddedSuccessfully += ReloadConfiguration;
            Add.ShowDialog();
        }

        private void ReloadConfiguration(object sender, EventArgs e)
        {
            Reload_Click(sender, null);
        }
        /// <summary>
        /// Picks the description CSV for the checked language radio button, with EN as the
        /// fallback. It rebuilds the setting controls from it, then refreshes the search map. The
        /// map must be rebuilt after the controls, or search would point at labels that are no
        /// longer shown.
        /// </summary>
        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            string selectedLanguage = "EN";
            if (RadioEnglish.IsChecked == true) selectedLanguage = "EN";
            else if (RadioFrench.IsChecked == true) selectedLanguage = "FR";
            else if (RadioGerman.IsChecked == true) selectedLanguage = "DE";
            else if (RadioPortuguese.IsChecked == true) selectedLanguage = "PT";
            else if (RadioRussian.IsChecked == true) selectedLanguage = "RU";
            else if (RadioItalian.IsChecked == true) selectedLanguage = "IT";

            // The CSV is looked up under the WikiTemplate folder next to the application, named by
            // the two-letter code, e.g. ArkWIKI_GameUserSettings_FR.csv.
            var descriptionsFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"WikiTemplate", $"ArkWIKI_GameUserSettings_{selectedLanguage}.csv");
            var descriptions = ReadDescriptionsFromCsvGame(descriptionsFile);
            LoadIniSettingsAndCreateControls(descriptions);

            UpdateLabelControlDictionary();
            ResetSearch();
        }




        /// <summary>
        /// Any edit to the search text forces the next click to collect matches for the new term.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            currentIndex = -1;
        }

        /// <summary>
        /// Each click moves to the next label containing the term, ignoring case, and wraps to the
        /// first match after the last one. Matches are collected again only when the index is -1 or
        /// the list is empty, so repeated clicks step through the same list.
        /// </summary>
        private async void Button_OnSearchClick(object sender, RoutedEventArgs e)
        {
            string searchTerm = SearchBox.Text.Trim().ToLower();
            if (string.IsNullOrEmpty(searchTerm))
            {
                MessageBox.Show("Please enter a search term.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                currentIndex = -1;
                return;
            }

            if (currentIndex == -1 || foundItems.Count == 0)
            {
                // Clears every highlight before collecting, so labels matched by an earlier term
                // do not stay yellow.
                foreach (var label in labelControlDictionary.Keys)
                {
                    label.Background = Brushes.Transparent;
                }
                foundItems.Clear();

                foreach (var label in labelControlDictionary.Keys)
                {
                    if (label.Text.ToLower().Contains(searchTerm))
                    {
                        foundItems.Add(label);
                    }
                }
            }

            if (foundItems.Count > 0)
            {

                // Cycling example: with 3 matches, the index goes 0, 1, 2, then (2 + 1) % 3 wraps
                // back to 0. The first click starts from -1 and lands on 0.
                currentIndex = (currentIndex + 1) % foundItems.Count;
                var currentLabel = foundItems[currentIndex];

                foreach (var label in foundItems)
                {
                    label.Background = label == currentLabel ? Brushes.Yellow : Brushes.Transparent;
                }

                // Labels inside collapsed expanders cannot be scrolled to, so every expander is
                // opened. The short delay lets layout run before BringIntoView.
                OpenAllExpanders();
                await System.Threading.Tasks.Task.Delay(100);
                currentLabel.BringIntoView();
            }
            else
            {
                MessageBox.Show("Variable not found.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                currentIndex = -1;
            }
        }


        /// <summary>
        /// Opens the expanders that sit directly in MyPanel; it does not look inside nested panels.
        /// </summary>
        private void OpenAllExpanders()
        {
            foreach (var expander in MyPanel.Children.OfType<Expander>())
            {
                expander.IsExpanded = true;
            }
        }

        private void CheckBoxGUS_CheckedChanged(object sender, RoutedEventArgs e)
        {
            FilterOptionsGUS();
        }

        private void PvpCheckBoxGUS_Checked(object sender, RoutedEventArgs e)
        {
            // Turning on one filter clears the other, so at most one is active; clearing it also
            // fires its Unchecked handler, which turns search back on and filters again, so
            // search is turned off after it.
            PveCheckBoxGUS.IsChecked = false;
            OnSearchClick.IsEnabled = false;
            FilterOptionsGUS(); 
        }

        private void PveCheckBoxGUS_Checked(object sender, RoutedEventArgs e)
        {
            PvpCheckBoxGUS.IsChecked = false;
            OnSearchClick.IsEnabled = false;
            FilterOptionsGUS(); 
        }

        private void PvpCheckBoxGUS_Unchecked(object sender, RoutedEventArgs e)
        {
            OnSearchClick.IsEnabled = true;
            FilterOptionsGUS(); 
        }

        private void PveCheckBoxGUS_Unchecked(object sender, RoutedEventArgs e)
        {
            OnSearchClick.IsEnabled = true;
            FilterOptionsGUS(); 
        }


        /// <summary>
        /// With no filter on, collapses every expander and shows every row again. Otherwise shows
        /// only rows whose first TextBlock contains "pvp" or "pve", depending on which box is
        /// checked, and opens an expander only when it still has a visible row.
        /// </summary>
        private void FilterOptionsGUS()
        {
            bool PvpCheckBoxGUSchecked = PvpCheckBoxGUS.IsChecked ?? false;
            bool pveChecked = PveCheckBoxGUS.IsChecked ?? false;

            if (!PvpCheckBoxGUSchecked && !pveChecked)
            {
                CloseAllExpandersGUS();
                ResetVisibilityForAllGUS();
                return;
            }


            foreach (var child in MyPanel.Children)
            {
                if (child is Expander expander)
                {
                    bool anyVisible = false;
                    if (expander.Content is StackPanel contentPanel)
                    {
                        foreach (var variablePanel in contentPanel.Children)
                        {
                            if (variablePanel is Grid grid)
                            {
                                var labelText = grid.Children.OfType<TextBlock>().FirstOrDefault();
                                if (labelText != null)
                                {
                                    // Rows without a TextBlock are left with their current
                                    // visibility and do not count toward opening the expander.
                                    bool isVisible = DetermineVisibility(labelText.Text, PvpCheckBoxGUSchecked, pveChecked);
                                    grid.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                                    if (isVisible) anyVisible = true;
                                }
                            }
                        }
                    }
                    // An expander with no matching rows stays in the panel but is collapsed.
                    expander.IsExpanded = anyVisible;
                }
            }
        }

        /// <summary>
        /// The match is a case-insensitive substring test, so a label such as "PvPStructureDecay"
        /// matches the PvP filter. A label containing both "pvp" and "pve" matches either filter.
        /// </summary>
        private bool DetermineVisibility(string labelText, bool pvpChecked, bool pveChecked)
        {
            return (pvpChecked && labelText.ToLower().Contains("pvp")) ||
                   (pveChecked && labelText.ToLower().Contains("pve"));
        }

        /// <summary>
        /// Shows every row again but leaves the expanders' open state alone; FilterOptionsGUS
        /// collapses them separately.
        /// </summary>
        private void ResetVisibilityForAllGUS()
        {
            foreach (var child in MyPanel.Children)
            {
                if (child is Expander expander && expander.Content is StackPanel contentPanel)
                {
                    foreach (var variablePanel in contentPanel.Children)
                    {
                        if (variablePanel is Grid grid)
                        {
                            grid.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }


        private void CloseAllExpandersGUS()
        {
            foreach (var expander in MyPanel.Children.OfType<Expander>())
            {
                expander.IsExpanded = false;
            }
        }

        /// <summary>
        /// Expands all expanders when any one is collapsed, and collapses all only when every one
        /// is already open. With two open and one closed, a click opens all three.
        /// </summary>
        private void ToggleExpandersGUS_Click(object sender, RoutedEventArgs e)
        {
            bool expand = MyPanel.Children.OfType<Expander>().Any(exp => !exp.IsExpanded);
            foreach (var expander in MyPanel.Children.OfType<Expander>())
            {
                expander.IsExpanded = expand;
            }
        }


        public bool IsAutoUpdateDedicatedEnabled { get; private set; }





        public event PropertyChangedEventHandler PropertyChanged;
        private string _selectedTime;
        /// <summary>
        /// Replacing the collection raises PropertyChanged, so bindings pick up the new list built
        /// by PopulateTimeComboBoxAsync.
        /// </summary>
        public ObservableCollection<string> Times
        {
            get { return _times; }
            set
            {
                _times = value;
                OnPropertyChanged(nameof(Times));
            }
        }

        public string SelectedTime
        {
            get { return _selectedTime; }
            set
            {
                _selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));
            }
        }

        /// <summary>
        /// Copies Players on the application's dispatcher thread from inside a thread-pool task.
        /// The caller gets a separate List, so later changes to Players do not show up in the
        /// returned list.
        /// </summary>
        public async Task<List<Player>> GetPlayersListAsync()
        {
            var playersList = new List<Player>();

            await Task.Run(() =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    playersList = Players.ToList();
                });
            });

            return playersList;
        }




        /// <summary>
        /// Sets the RCON and session fields from GameUserSettings.ini, letting the UI override some
        /// values. A checked RCON box forces RCON on. The port override box takes both ports from
        /// the text boxes. The query port and session name always come from the file. When the file
        /// cannot be read, every field is cleared.
        /// </summary>
        private void InitializeRconSettings()
        {
            IniData iniData = ReadGameUserSettings(); 
            if (iniData != null)
            {

                if (RCONEnabledCheckBox.IsChecked == true)
                {
                    rconEnabled = true;
                }
                else
                {
                    // The comparison is exact and case-sensitive: "True" enables RCON, while
                    // "true" or a missing key leaves it off.
                    rconEnabled = iniData["ServerSettings"]["RCONEnabled"] == "True";
                }
                rconPassword = iniData["ServerSettings"]["ServerAdminPassword"];
                // An empty text box gives null rather than an empty string, so callers can tell
                // "no value" apart.
                maxPlayers = (!string.IsNullOrEmpty(MaxPlayersTextBox.Text)) ? MaxPlayersTextBox.Text : null;


                if (OverrideIniPortsCheckBox.IsChecked == true)
                {
                    rconPortValue = RCONPortTextBox.Text; 
                    port = ServerPortTextBox.Text; 
                }
                else
                {
                    rconPortValue = iniData["ServerSettings"]["RCONPort"]; 
                    port = iniData["SessionSettings"]["Port"]; 
                }

                queryPort = iniData["SessionSettings"]["QueryPort"];
                sessionName = iniData["SessionSettings"]["SessionName"];
            }
            else
            {
                rconEnabled = false;
                rconPortValue = null;
                rconPassword = null;
                maxPlayers = null;
                port = null;
                sessionName = null;
                queryPort = null;
            }
        }





        /// <summary>
        /// The countdown timer, the time left on it, and a flag that tracks whether a restart is
        /// currently scheduled, for the button and border state.
        /// </summary>
        private DispatcherTimer timerBasicrestart;
        private TimeSpan timeRemainingBasicrestart;
        private bool isTimeBasicrestartrRunning = false;

        /// <summary>
        /// Only creates the timer and wires its tick. The interval and the start come later in
        /// ConfigureAndStartTimer, so this must run before the start/stop button is used.
        /// </summary>
        private void InitializeTimerRestartServer()
        {
            timerBasicrestart = new DispatcherTimer();
            timerBasicrestart.Tick += TimerRestartServer_Tick;
        }

        // Method to configure and start the timer
        private void ConfigureAndStartTimer()
        {
            // Reads the length from the selected item's Tag. With no selection, or a Tag that is
            // not an integer, a message is shown and the timer is left stopped, which
            // StartStopTimerButton_Click detects through IsEnabled.
            var selectedItem = TimerIntervalComboBox.SelectedItem as ComboBoxItem;
            if (selectedItem != null)
            {
                if (int.TryParse(selectedItem.Tag.ToString(), out int minutes))
                {
                    // The Tag number is taken as milliseconds: a Tag of 3600000 gives one hour and
                    // shows "01:00:00", while 1800000 gives 30 minutes and shows "30:00".
                    timeRemainingBasicrestart = TimeSpan.FromMilliseconds(Convert.ToInt32(selectedItem.Tag));
                    // Each countdown starts with the full warning set; entries are removed as
                    // warnings go out.
                    BasicnotifiedMinutes = new HashSet<int> { 30, 15, 10, 5, 4, 3, 2, 1 };
                    timerBasicrestart.Interval = TimeSpan.FromSeconds(1); // Adjust the interval as needed
                    timerBasicrestart.Start();
                    if (timeRemainingBasicrestart.TotalHours >= 1)
                    {
                        TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"hh\:mm\:ss")}";
                    }
                    else
                    {
                        TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"mm\:ss")}";
                    }
                    StartStopTimerButton.Content = "Cancel server restart";
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid time interval selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Please select a time interval.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }



        private void StartStopTimerButton_Click(object sender, RoutedEventArgs e)
        {
            // This flag tracks the button state; it is set only when ConfigureAndStartTimer has
            // started the timer.
            if (isTimeBasicrestartrRunning)
            {
                // Cancelling stops the ticks but leaves timeRemainingBasicrestart as it was. The
                // next start replaces it with the full selected length.
                BorderBasicSchedule.BorderBrush = new SolidColorBrush(Colors.DarkRed);
                timerBasicrestart.Stop();
                StartStopTimerButton.Content = "Schedule a server restart";
                TimerCountdownLabel.Content = $"Next shutdown not scheduled";
                isTimeBasicrestartrRunning = false;
            }
            else
            {
                ConfigureAndStartTimer();
                // Reading IsEnabled rather than assuming success keeps the flag false, and the
                // border dark red, when ConfigureAndStartTimer refused an empty or invalid
                // selection.
                isTimeBasicrestartrRunning = timerBasicrestart.IsEnabled;
                BorderBasicSchedule.BorderBrush = new SolidColorBrush(isTimeBasicrestartrRunning ? Colors.DarkGreen : Colors.DarkRed);
            }
        }


        /// <summary>
        /// Runs once a second on the UI thread. It counts down, refreshes the label, sends restart
        /// warnings, and at zero stops the server, relaunches it and rearms the countdown, all
        /// under the RestartManager lock.
        /// </summary>
        private async void TimerRestartServer_Tick(object sender, EventArgs e)
        {
            // Decrement the timeRemainingBasicrestart by one second
            timeRemainingBasicrestart = timeRemainingBasicrestart.Subtract(TimeSpan.FromSeconds(1));


            // Udpate the countdown label based on the timeRemainingBasicrestart value
            if (timeRemainingBasicrestart.TotalHours >= 1)
            {
                TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"hh\:mm\:ss")}";
            }
            else
            {
                TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"mm\:ss")}";
            }
            // The set is copied so entries can be removed inside the loop. A warning fires when
            // the time left falls in (minute - 1, minute]; at 4:30 left (4.5 minutes) the 5-minute
            // warning goes out. Removing it means each warning is sent at most once per countdown.
            // A countdown that starts at 20 minutes never falls into the 30 window, so the
            // 30-minute warning is never sent.
            foreach (var minute in BasicnotifiedMinutes.ToList())
            {
                if (timeRemainingBasicrestart.TotalMinutes <= minute && timeRemainingBasicrestart.TotalMinutes > minute - 1 && BasicnotifiedMinutes.Contains(minute))
                {
                    // The RCON message is sent on the thread pool without waiting, so a slow or
                    // failing send does not hold up the countdown.
                    _ = Task.Run(async () =>
                    {
                        await ProcessRconMessageAsync(minute, isFromButton: false);
                    });
                    BasicnotifiedMinutes.Remove(minute);
                }
            }

            if (timeRemainingBasicrestart.TotalSeconds <= 0)
            {
                bool canRestart = false;

                try
                {
                    // Stops the ticks before the first check and await, so a second tick cannot
                    // enter this block; until a restart succeeds and rearms the countdown, the
                    // button, label and flag say that no restart is scheduled.
                    timerBasicrestart.Stop();
                    StartStopTimerButton.Content = "Schedule a server restart";
                    TimerCountdownLabel.Content = $"Next shutdown not scheduled";
                    isTimeBasicrestartrRunning = false;
                    if (!IsServerRunning)
                    {
                        ShowMessageModAuto($"Server is not running Exit", true);
                        return;
                    }
                    // A random wait comes before the lock request, so countdowns that reach zero
                    // together do not all ask for it at the same moment.
                    await DelayHelper.WaitRandomDelayAsync();
                    ShowMessageModAuto("Attempting to acquire RestartManager semaphore for restarting the server.", true);
                    // Waits up to 14400 seconds, as the failure message states, for the restart
                    // lock. If it is not obtained, the countdown stays stopped.
                    canRestart = await RestartManager.Instance.WaitToRestartAsync(14400);
                    if (!canRestart)
                    {
                        ShowMessageModAuto("Error: Unable to acquire restart lock within 14400 seconds.", true);
                        return;
                    }

                    ShowMessageModAuto("RestartManager semaphore acquired.", true);

                    // Checked again because the lock wait can be long, and the server may have
                    // stopped in the meantime.
                    if (!IsServerRunning)
                    {
                        ShowMessageModAuto($"Server is not running Exit", true);
                        return;
                    }

                    await Automatic_StopServer();
                    // After asking the server to stop, polls once a second until the recorded
                    // process id no longer exists, so the new launch does not overlap the old
                    // process.
                    while (serverProcessId > 0 && ProcessExists(serverProcessId))
                    {
                        await Task.Delay(1000);
                    }

                    await Automatic_LaunchServer();

                    bool serverRestarted = false;

                    // Gives the relaunched process up to 60 one-second checks to show up under
                    // serverProcessId.
                    for (int attempts = 0; !serverRestarted && attempts < 60; ++attempts)
                    {
                        await Task.Delay(1000);

                        if (serverProcessId > 0 && ProcessExists(serverProcessId))
                        {
                            serverRestarted = true;
                            // On success the countdown is restarted with whatever length is
                            // selected in the combo box right now, which also refills the warning
                            // set.
                            ConfigureAndStartTimer();
                            isTimeBasicrestartrRunning = true;
                            StartStopTimerButton.Content = "Cancel server restart";
                            ShowMessageModAuto($"Server with PID {serverProcessId} restarted successfully.", true);
                        }
                    }

                    if (!serverRestarted)
                    {
                        ShowMessageModAuto("Error: The server was unable to restart within the 60 seconds allotted time.", true);
                        StartStopTimerButton.Content = "Schedule a server restart";
                        isTimeBasicrestartrRunning = false;
                        ShowMessageModAuto($"Failed to restart server with PID {serverProcessId} within allotted time.", true);
                    }
                    // Runs after both outcomes. When the restart worked, the next tick replaces
                    // this text with the new countdown.
                    TimerCountdownLabel.Content = $"Next shutdown not scheduled";

                }
                catch (Exception ex)
                {
                    ShowMessageModAuto("Error during server restart: " + ex.Message, true);
                }
                finally
                {
                    // The lock is released only if it was acquired. It is held five seconds longer
                    // after the restart work before being handed back.
                    if (canRestart)
                    {
                        ShowMessageModAuto("Cooldown started before releasing semaphore.", true);
                        await Task.Delay(TimeSpan.FromSeconds(5));
                        RestartManager.Instance.Release();
                        ShowMessageModAuto("RestartManager semaphore released after cooldown.", true);

                    }
                }
            }
        }






        // Helper method to update the timer display
        private void UpdateTimerDisplay()
        {

            // Whichever branch runs, the last assignment leaves the label saying that no shutdown
            // is scheduled.
            if (timeRemainingBasicrestart.TotalHours >= 1)
            {
                // Display hours, minutes, and seconds
                TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"hh\:mm\:ss")}";
            }
            else
            {
                // Display only minutes and seconds
                TimerCountdownLabel.Content = $"Next shutdown in: {timeRemainingBasicrestart.ToString(@"mm\:ss")}";
            }

            TimerCountdownLabel.Content = $"Next shutdown not scheduled";

        }



        /// <summary>
        /// Returns true when the process id names a running process. Ids of zero or below are
        /// rejected up front. GetProcessById throws ArgumentException for an id with no process,
        /// and any other exception is also read as "not running".
        /// </summary>
        private bool ProcessExists(int processId)
        {
            if (processId <= 0) return false;

            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    return process != null;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>
        /// Fills Times before loading the profile, because SetDefaultTime picks from Times. It then
        /// restores the saved timer length by matching a combo item's Tag to the profile's
        /// TimerInterval, where 0 means none was saved.
        /// </summary>
        private async void InitializeApplicationAsync()
        {
            await PopulateTimeComboBoxAsync();
            LoadProfileSelection();


            var profile = profileManager.LoadProfile("serverProfil");


            if (profile != null && profile.TimerInterval != 0)
            {

                // The Tag is compared as the same integer ConfigureAndStartTimer reads, so a saved
                // value that matches no item leaves the selection unchanged.
                var item = TimerIntervalComboBox.Items.OfType<ComboBoxItem>()
                    .FirstOrDefault(i => Convert.ToInt32(i.Tag) == profile.TimerInterval);

                if (item != null)
                {
                    TimerIntervalComboBox.SelectedItem = item;
                }

            }
        }


        /// <summary>
        /// Builds the 288 five-minute slots of a day, "00:00" through "23:55", off the UI thread.
        /// The finished collection is assigned on the dispatcher because Times raises
        /// PropertyChanged for bindings.
        /// </summary>
        private async Task PopulateTimeComboBoxAsync()
        {

            var times = new ObservableCollection<string>();



            await Task.Run(() =>
            {
                for (int hour = 0; hour < 24; hour++)
                {
                    for (int minute = 0; minute < 60; minute += 5)
                    {
                        string time = $"{hour:D2}:{minute:D2}";
                        times.Add(time);
                    }
                }
            });


            Application.Current.Dispatcher.Invoke(() =>
            {
                Times = times;
            });
        }



        /// <summary>
        /// A saved AdvancedShutdownTime is used as-is without checking it against Times. Without
        /// one, the current time rounded to five minutes is chosen.
        /// </summary>
        private void LoadProfileSelection()
        {

            var profile = profileManager.LoadProfile("serverProfil");
            if (profile != null && !string.IsNullOrEmpty(profile.AdvancedShutdownTime))
            {
                SelectedTime = profile.AdvancedShutdownTime;
            }
            else
            {
                SetDefaultTime();
            }
        }




        /// <summary>
        /// Rounds the current minute to the nearest multiple of five. Examples: 14:32 gives 6.4,
        /// rounded to 6, so "14:30". 14:58 gives 11.6, rounded to 12, so 60 minutes, which rolls
        /// over to "15:00". At 23:58 the hour wraps to "00:00". Minute/5.0 can never land on .5, so
        /// the rounding mode never comes into play.
        /// </summary>
        private void SetDefaultTime()
        {
            DateTime now = DateTime.Now;
            int roundedMinutes = (int)Math.Round(now.Minute / 5.0) * 5;
            string formattedNow = $"{now.Hour:D2}:{roundedMinutes:D2}";
            if (roundedMinutes == 60)
            {
                formattedNow = $"{(now.Hour + 1) % 24:D2}:00";
            }

            // Falls back to the first slot, "00:00", when there is no exact match, or to null when
            // Times is empty.
            var closestTime = Times.FirstOrDefault(t => t == formattedNow) ?? Times.FirstOrDefault();
            SelectedTime = closestTime;
        }





        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Initialisez votre minuteur dans la méthode d'initialisation ou le constructeur
        private void InitializeCountdownTimer()
        {
            // Only creates and wires the timer with a one-second interval; it is not started here.
            countdownTimer = new DispatcherTimer();
            countdownTimer.Interval = TimeSpan.FromSeconds(1);
            countdownTimer.Tick += CountdownTimer_Tick;
        }


        /// <summary>
        /// Unlike the other timers, this one starts as soon as it is created and ticks every second
        /// for the life of the control.
        /// </summary>
        private void InitializeServerStartTimer()
        {
            // Initialisation du timer dans le constructeur ou une méthode d'initialisation
            timerstartserver = new DispatcherTimer();
            timerstartserver.Interval = TimeSpan.FromSeconds(1); // Mise à jour chaque seconde
            timerstartserver.Tick += ServerStartTimer_Tick;
            timerstartserver.Start();

        }


        /// <summary>
        /// Shows the time elapsed since serverStartTime in local time. The resource format gets a
        /// newline as argument {0}, followed by days, hours, minutes and seconds as {1} to {4}.
        /// </summary>
        private void ServerStartTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan timeSinceStart = DateTime.Now - serverStartTime;
            LabelServerUpIime.Text = string.Format(
                ResourceWrapper.GetResourceString("ServerUptimeFormat"),
                Environment.NewLine, // Add a line break between Server Uptime: and the time 
                timeSinceStart.Days,
                timeSinceStart.Hours,
                timeSinceStart.Minutes,
                timeSinceStart.Seconds);
        }


    }
}
