/*
 * Adds a section to GameUserSettings.ini when the button is clicked. The file's [Beacon] lines are
 * split off and the rest is parsed with IniParser. The rest is then checked for a section of the
 * same name, merged with the typed section and written back, and the [Beacon] lines are appended
 * after it. ServerPath must be set before the click. Success raises SectionAddedSuccessfully and
 * closes the window; a failure shows a message and leaves it open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using IniParser;
using IniParser.Model;

namespace ASADedicatedManager
{
    /// <summary>
    /// Adds a new section, with optional key=value lines, to the server's GameUserSettings.ini.
    /// </summary>
    public partial class ServerTabAddSectionGusiniWindow : Window
    {
        /// <summary>
        /// Root of the server install; a null value makes Path.Combine throw, which the catch
        /// reports as an error.
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>Raised after the section has been written to the file.</summary>
        public event EventHandler SectionAddedSuccessfully;

        public ServerTabAddSectionGusiniWindow()
        {
            InitializeComponent();
        }

        private void AddSectionButton_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed first, so a name made only of spaces is refused like an empty one.
            string sectionName = SectionNameTextBox.Text.Trim();
            if (string.IsNullOrEmpty(sectionName))
            {
                MessageBox.Show("Please enter a section name.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                string filePath = Path.Combine(ServerPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                if (!File.Exists(filePath))
                {
                    MessageBox.Show("The GameUserSettings.ini file does not exist. Please install the server first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // As in the tab's save, the [Beacon] section stays out of the parser and is
                // appended back unchanged after the write.
                var mainConfigLines = new List<string>();
                var beaconLines = new List<string>();
                bool inBeaconSection = false;
                foreach (string line in File.ReadAllLines(filePath))
                {
                    // A section runs until the next line starting with '['. For example, a file
                    // with [ServerSettings], [Beacon] and [SessionSettings] puts only the [Beacon]
                    // header and its keys into beaconLines, so they move to the end of the file
                    // after the write.
                    if (line.StartsWith("[Beacon]"))
                        inBeaconSection = true;
                    else if (line.StartsWith("["))
                        inBeaconSection = false;
                    (inBeaconSection ? beaconLines : mainConfigLines).Add(line);
                }

                var parser = new FileIniDataParser();
                // With both flags, a key repeated in a section keeps its last value instead of
                // failing the parse.
                parser.Parser.Configuration.AllowDuplicateKeys = true;
                parser.Parser.Configuration.OverrideDuplicateKeys = true;
                // No spaces around '=', so lines are written back as key=value.
                parser.Parser.Configuration.AssigmentSpacer = "";
                IniData data = parser.Parser.Parse(string.Join("\n", mainConfigLines));

                // [Beacon] was split off before parsing, so a request for it is checked against
                // beaconLines instead.
                if (data.Sections.ContainsSection(sectionName) || (sectionName == "Beacon" && beaconLines.Count > 0))
                {
                    MessageBox.Show($"The section [{sectionName}] already exists.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The key lines are read by the same parser, under the new section's header.
                IniData newSection = parser.Parser.Parse("[" + sectionName + "]\n" + KeysTextBox.Text);
                data.Merge(newSection);

                parser.WriteFile(filePath, data);
                if (beaconLines.Count > 0)
                {
                    File.AppendAllText(filePath, Environment.NewLine);
                    File.AppendAllLines(filePath, beaconLines);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while adding the section: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Reached only after the write succeeded, because the warning and error paths all
            // return first.
            SectionAddedSuccessfully?.Invoke(this, EventArgs.Empty);
            Close();
        }
    }
}
