using System;
using System.Windows;
using System.Windows.Documents;
using System.IO;

namespace ASADedicatedManager
{
    public partial class DiscordWindow : Window, IDisposable
    {
        // Maximum allowed log lines in the RichTextBox.
        private const int MaxLogLines = 1000;
        /// <summary>
        /// Path of botLogs.txt, which is read on Loaded to fill the log view.
        /// </summary>
        private readonly string logFilePath;

        // Reference pour appeler les méthodes du bot dans MainWindow.
        private readonly MainWindow mainWindow;

        private bool disposed = false;

        /// <summary>
        /// Indique si la fenêtre est en cours de fermeture.
        /// </summary>
        public bool IsClosing { get; private set; } = false;

        public DiscordWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;

            // Determine the path for the log file.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager");
            logFilePath = Path.Combine(folder, "botLogs.txt");

            // Ensure the directory exists.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            this.Loaded += DiscordWindow_Loaded;
            this.Closing += DiscordWindow_Closing;

            // Settings load before the Loaded event, so the inputs are filled before the window
            // appears.
            LoadSettings();
            // Turns off activation when a setting is empty, which would undo a saved ActivateBot
            // flag.
            UpdateActivateBotCheckBoxState();
            DisplayAvailableCommands();
        }

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DiscordWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadLogsFromFile();
        }

        private void DiscordWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosing = true;
            // Closing only unhooks events; the window still closes.
            Dispose();
        }

        private void DisplayAvailableCommands()
        {
            // Shown as plain text; these lines describe the bot's commands but do not change how
            // it parses them.
            string commands = @"Available commands in discord:
!help - Show available commands
!list - List available profiles
!start <ProfileName> - Start a specific profile
!stop <ProfileName> - Stop a specific profile
!update <ProfileName> - Update a specific profile by stopping the server immediately without warning updates it and restarts it
!status - Show the status of all servers
!players <ProfileName> This command list all players connected to the server!destroy <ProfileName> - This command removes all untamed creatures on the map
!saveworld <ProfileName>  Save a specific profile
!fullbackup <ProfileName> Perform a full backup with a zip for a specific profile
!rcon <ProfileName> <Message> - This command sends an in-game chat message: !rcon MyServerProfile Hello players
Max 450 characters. Only Lowercase letters (a-z), Uppercase letters (A-Z), Numbers (0-9), Special characters listed: ? @ ! % $ . , / \ : < > * - + [ ] { } ' "" | &
";
            CommandsTextBlock.Text = commands;
        }
        #endregion


        #region LoadSettings
        /// <summary>
        /// Charge les paramètres du bot (token, userID, channelID) et les affiche dans les TextBoxes.
        /// </summary>
        private void LoadSettings()
        {
            BotTokenTextBox.Text = ASADedicatedManager.Properties.Settings.Default.botToken;
            DiscordUserIdTextBox.Text = ASADedicatedManager.Properties.Settings.Default.discordUserId;
            // The channel ID is stored as an unsigned 64-bit number, so it is turned into text for
            // the box.
            ChannelIdTextBox.Text = ASADedicatedManager.Properties.Settings.Default.discordChannelId.ToString();
            ActivateBotCheckBox.IsChecked = ASADedicatedManager.Properties.Settings.Default.ActivateBot;

            bool activateBot = ASADedicatedManager.Properties.Settings.Default.ActivateBot;
            BotTokenTextBox.IsEnabled = !activateBot;
            DiscordUserIdTextBox.IsEnabled = !activateBot;
            ChannelIdTextBox.IsEnabled = !activateBot;
            SaveBotInfos.IsEnabled = !activateBot;
            // This label follows the saved ActivateBot flag, as the inputs do.
            EmergencyUnlock.Content = activateBot ? "Manual Unlock" : "Manual Lock";

            UpdateActivateBotCheckBoxState();
        }
        #endregion

        #region SaveButton_Click
        /// <summary>
        /// Saves the entered settings (Bot Token, Discord User ID, Channel ID) to the user settings.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // All three fields are required; whitespace-only text passes this check.
            if (string.IsNullOrEmpty(BotTokenTextBox.Text) || string.IsNullOrEmpty(DiscordUserIdTextBox.Text) || string.IsNullOrEmpty(ChannelIdTextBox.Text))
            {
                MessageBox.Show("Bot Token, Discord User ID, and Channel ID cannot be empty.");
                return;
            }

            try
            {
                ASADedicatedManager.Properties.Settings.Default.botToken = BotTokenTextBox.Text;
                ASADedicatedManager.Properties.Settings.Default.discordUserId = DiscordUserIdTextBox.Text;
                // Convert.ToUInt64 throws FormatException on non-digits or a minus sign and
                // OverflowException above ulong.MaxValue, which are handled below; token and user
                // ID are set before this, so a bad channel ID leaves them changed in memory but
                // not saved.
                ASADedicatedManager.Properties.Settings.Default.discordChannelId = Convert.ToUInt64(ChannelIdTextBox.Text);
                ASADedicatedManager.Properties.Settings.Default.Save();

                MessageBox.Show("Settings saved.");
            }
            catch (FormatException)
            {
                MessageBox.Show("Channel ID must be a valid numeric value.");
            }
            catch (OverflowException)
            {
                MessageBox.Show("Channel ID is too large. Please enter a valid ID.");
            }
        }
        #endregion

        #region ActivateBotCheckBox_Click
        /// <summary>
        /// Saves the current setting for the bot activation and calls the bot-start or bot-stop method in MainWindow asynchronously.
        /// </summary>
        private async void ActivateBotCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The same handler serves Checked and Unchecked; the fields are checked only when the
            // bot is being turned on.
            if (ActivateBotCheckBox.IsChecked == true && (string.IsNullOrEmpty(BotTokenTextBox.Text) || string.IsNullOrEmpty(DiscordUserIdTextBox.Text) || string.IsNullOrEmpty(DiscordUserIdTextBox.Text)))
            {
                MessageBox.Show("Bot Token and Discord User ID cannot be empty.");
                // Resetting IsChecked raises Unchecked, which re-enters this handler on the stop
                // path.
                ActivateBotCheckBox.IsChecked = false;
                return;
            }

            // Disable inputs while processing
            BotTokenTextBox.IsEnabled = false;
            DiscordUserIdTextBox.IsEnabled = false;
            ChannelIdTextBox.IsEnabled = false;
            SaveBotInfos.IsEnabled = false;
            EmergencyUnlock.Content = "Manual Unlock";
            // The visible log is cleared on every toggle; the log file is left as it is.
            LogsRichTextBox.Document.Blocks.Clear();

            // The flag is saved before the start or stop is awaited, so it records the intent even
            // if that call fails.
            ASADedicatedManager.Properties.Settings.Default.ActivateBot = ActivateBotCheckBox.IsChecked ?? false;
            ASADedicatedManager.Properties.Settings.Default.Save();

            if (ASADedicatedManager.Properties.Settings.Default.ActivateBot)
            {
                // When the bot starts, the inputs stay locked.
                await mainWindow.StartBotAsync();
            }
            else
            {
                await mainWindow.StopBotAsync();
                // Re-enable inputs after bot stops
                BotTokenTextBox.IsEnabled = true;
                DiscordUserIdTextBox.IsEnabled = true;
                ChannelIdTextBox.IsEnabled = true;
                SaveBotInfos.IsEnabled = true;
                // The inputs are re-enabled only after the stop has completed.
                EmergencyUnlock.Content = "Manual Lock";
            }
        }
        #endregion

        #region Manage Input Fields

        /// <summary>
        /// Checks if all required fields (Bot Token, Discord User ID, and Channel ID) are filled.
        /// If any field is empty, the bot activation checkbox is disabled and unchecked.
        /// </summary>
        private void UpdateActivateBotCheckBoxState()
        {
            bool allFieldsFilled = !string.IsNullOrEmpty(BotTokenTextBox.Text) &&
                                   !string.IsNullOrEmpty(DiscordUserIdTextBox.Text) &&
                                   !string.IsNullOrEmpty(ChannelIdTextBox.Text);

            // Emptying any field unchecks the box, which runs the stop path in the handler.
            if (!allFieldsFilled)
            {
                // Automatically uncheck the bot activation if any field is empty
                ActivateBotCheckBox.IsChecked = false;
            }

            // Update the IsEnabled property of the checkbox based on field availability
            ActivateBotCheckBox.IsEnabled = allFieldsFilled;
        }

        // Event to detect when the BotTokenTextBox text changes
        private void BotTokenTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateActivateBotCheckBoxState();
        }

        // Event to detect when the DiscordUserIdTextBox text changes
        private void DiscordUserIdTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateActivateBotCheckBoxState();
        }

        // Event to detect when the ChannelIdTextBox text changes
        private void ChannelIdTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateActivateBotCheckBoxState();
        }
        #endregion


        #region Logs Discord Bot

        /// <summary>
        /// Adds a new log message to the UI and appends it to the log file.
        /// </summary>
        /// <param name="message">The log message to be added.</param>
        public void AddLog(string message)
        {
            // Blank and whitespace-only messages are dropped entirely, both from the file and from
            // the view.
            if (string.IsNullOrWhiteSpace(message))
                return;

            // Append the message to the log file using the MainWindow method.
            mainWindow.AddLogToFile(message);

            // Update the UI on the dispatcher thread.
            this.Dispatcher.Invoke(() =>
            {
                // Limit the number of lines in the RichTextBox.
                if (LogsRichTextBox.Document.Blocks.Count > MaxLogLines)
                {
                    // Removes only one block per added message, so the view holds up to
                    // MaxLogLines + 1 paragraphs; the count is of paragraphs, one per message.
                    LogsRichTextBox.Document.Blocks.Remove(LogsRichTextBox.Document.Blocks.FirstBlock);
                }

                // Create a new Paragraph and add the message.
                Paragraph paragraph = new Paragraph(new Run(message))
                {
                    Margin = new Thickness(0)  // Remove the vertical margins.
                };
                LogsRichTextBox.Document.Blocks.Add(paragraph);
                LogsRichTextBox.ScrollToEnd();
            });
        }

        /// <summary>
        /// Loads logs from the log file into the UI.
        /// </summary>
        private void LoadLogsFromFile()
        {
            try
            {
                if (File.Exists(logFilePath))
                {
                    // Every file line is loaded with no cap, so a long file can go well past
                    // MaxLogLines until new messages trim it one at a time.
                    string[] logLines = File.ReadAllLines(logFilePath);
                    foreach (var line in logLines)
                    {
                        Paragraph paragraph = new Paragraph(new Run(line))
                        {
                            Margin = new Thickness(0)  // Remove the vertical margins.
                        };
                        LogsRichTextBox.Document.Blocks.Add(paragraph);
                    }
                    // Scrolling is deferred until after layout, so it reaches the real end of the
                    // added text.
                    LogsRichTextBox.Dispatcher.InvokeAsync(() => LogsRichTextBox.ScrollToEnd());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to load Discord bot log file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region EmergencyUnlock_Click
        // This method handles the Click event of the EmergencyUnlock button.
        private void EmergencyUnlock_Click(object sender, RoutedEventArgs e)
        {
            // This toggles the inputs only; it does not stop or start the bot.
            // The inputs' own state decides, since the bot activation also locks and unlocks them.
            if (!BotTokenTextBox.IsEnabled)
            {
                // Unlock the inputs
                BotTokenTextBox.IsEnabled = true;
                DiscordUserIdTextBox.IsEnabled = true;
                ChannelIdTextBox.IsEnabled = true;
                SaveBotInfos.IsEnabled = true;
                EmergencyUnlock.Content = "Manual Lock";
            }
            else
            {
                // Lock the inputs
                BotTokenTextBox.IsEnabled = false;
                DiscordUserIdTextBox.IsEnabled = false;
                ChannelIdTextBox.IsEnabled = false;
                SaveBotInfos.IsEnabled = false;
                EmergencyUnlock.Content = "Manual Unlock";
            }
        }
        #endregion

        #region Cleanup
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Unsubscribe and dispose managed resources.
                    this.Loaded -= DiscordWindow_Loaded;
                    this.Closing -= DiscordWindow_Closing;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer does only the flag update, since event handlers cannot be touched safely
        /// there.
        /// </summary>
        ~DiscordWindow()
        {
            Dispose(false);
        }
        #endregion
    }
}
