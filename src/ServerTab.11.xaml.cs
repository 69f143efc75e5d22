/*
 * Schedules the shutdown and restart of one dedicated server, sends RCON chat notices and keeps
 * the connected-player list for a server tab. A countdown timer compares nextShutdownTime with the
 * clock and sends RCON warnings at set minute marks. When the time arrives, it takes the shared
 * RestartManager lock, stops the server, updates it if needed and relaunches it, then works out
 * the next slot from the weekday check boxes and the time combo box. A separate 30-second timer
 * polls ListPlayers over _rconManager and compares the result with the previous list to record
 * connects and disconnects. The other handlers copy player details, kick players and toggle the
 * read-only attribute on two config files along with the save controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ASADedicatedManager
{
    public partial class ServerTab : UserControl, IServerTab, IDisposable, INotifyPropertyChanged

    {
        /// <summary>
        /// Returns at once while no shutdown is scheduled. When the time is up, it runs the full
        /// stop, update and restart cycle, and its finally block reschedules. That includes the
        /// early returns inside try, because a return from try still runs finally.
        /// </summary>
        private async void CountdownTimer_Tick(object sender, EventArgs e)
        {
            if (!nextShutdownTime.HasValue)
                return;

            // This value goes negative once the scheduled moment has passed, which the zero test
            // below relies on.
            TimeSpan timeLeft = nextShutdownTime.Value - DateTime.Now;
            // The cast truncates toward zero: 15 min 40 s left gives 15, which matches the 15
            // mark, while 14 min 59 s gives 14, which matches none.
            int totalMinutesLeft = (int)timeLeft.TotalMinutes;

            // Vérifier si c'est un moment de notification.
            if (AdvancednotifiedMinutes.Contains(totalMinutesLeft))
            {
                // Runs fire-and-forget on the thread pool so the tick handler does not wait on
                // RCON; exceptions from this task are not observed here.
                _ = Task.Run(async () =>
                {
                    await ProcessRconMessageAsync(totalMinutesLeft, isFromButton: false);
                });
                // The mark is removed right away, not after the send finishes, so later ticks
                // within the same minute do not queue a second message.
                AdvancednotifiedMinutes.Remove(totalMinutesLeft); // Retirer le moment de notification une fois qu'il est atteint.
            }

            if (timeLeft <= TimeSpan.Zero)
            {
                // While stopped, no further tick can re-enter this restart sequence during the
                // awaits below.
                countdownTimer.Stop(); // Stoppe le Timer pour éviter d'autres notifications.

                // Records whether the lock was taken, so the finally block releases it only in
                // that case.
                bool canRestart = false;

                try
                {
                    // Vérifier si le serveur est en cours d'exécution.
                    if (!IsServerRunning)
                    {
                        ShowMessageModAuto("Server is not running Exit", true);
                        return;
                    }

                    // Waits for a delay decided inside DelayHelper before contending for the lock
                    // that all users of RestartManager.Instance share.
                    await DelayHelper.WaitRandomDelayAsync();

                    ShowMessageModAuto($"Attempting to acquire RestartManager semaphore for restarting the server.", true);

                    // Attendre l'autorisation de redémarrage.
                    canRestart = await RestartManager.Instance.WaitToRestartAsync(14400);
                    // WaitToRestartAsync was given 14400, which the message treats as seconds
                    // (four hours). False means the lock was not obtained, and nothing is released
                    // later.
                    if (!canRestart)
                    {
                        ShowMessageModAuto("Error: Unable to acquire restart lock within 14400 seconds.", true);
                        return;
                    }

                    ShowMessageModAuto("RestartManager semaphore acquired.", true);

                    // Re-vérifier si le serveur est toujours en cours d'exécution.
                    if (!IsServerRunning)
                    {
                        ShowMessageModAuto("Server is not running Exit", true);
                        return;
                    }

                    // Arrêter ou redémarrer le serveur.
                    await ShutdownOrRestartServer();

                }
                catch (Exception ex)
                {
                    // Any failure while stopping, updating or restarting is only logged, and the
                    // finally block still reschedules.
                    ShowMessageModAuto($"Error during server restart: {ex.Message}", true);
                }
                finally
                {
                    // Releases only the lock that this tick acquired.
                    if (canRestart)
                    {
                        // Cooldown de 5 secondes pour assurer que le serveur est complètement arrêté.
                        ShowMessageModAuto("Cooldown for 5 Seconds started before releasing semaphore.", true);
                        await Task.Delay(TimeSpan.FromSeconds(5));
                        RestartManager.Instance.Release(); // Libérer le sémaphore.
                        ShowMessageModAuto("RestartManager semaphore released after cooldown.", true);
                    }

                    // Calculer et programmer le prochain redémarrage.
                    CalculateNextShutdownTime();
                    // The timer and the notification marks are reset only when a slot was
                    // computed.
                    if (nextShutdownTime.HasValue)
                    {
                        UpdateCountdownDisplay();
                        countdownTimer.Start(); // Démarrer le Timer pour le prochain arrêt.

                        // Réinitialiser les notifications pour le prochain arrêt.
                        AdvancednotifiedMinutes = new HashSet<int> { 30, 15, 10, 5, 4, 3, 2, 1 };
                    }
                }
            }
            else
            {
                // On every tick that is not the shutdown moment, only the label is refreshed.
                UpdateCountdownDisplay();
            }
        }

        /// <summary>
        /// Recomputes the remaining time from the clock rather than counting down, so a late tick
        /// still shows the correct value.
        /// </summary>
        private void UpdateCountdownDisplay()
        {
            if (!nextShutdownTime.HasValue)
                return;

            TimeSpan timeLeft = nextShutdownTime.Value - DateTime.Now;
            // Formatez le temps restant puis mettez à jour le Label
            string formattedTime = timeLeft.ToString(@"dd\:hh\:mm\:ss");
            // dd is the whole-day count, so 1 day 2 h 3 min 4 s shows as "01:02:03:04".
            CountdownLabel.Content = $"Next shutdown in: {formattedTime}";
        }

        /// <summary>
        /// The weekday boxes go through the same logic as the other schedule controls.
        /// </summary>
        private void DayOfWeekCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ScheduleChanged(sender, e);
        }

        /// <summary>
        /// Starts the countdown only when shutdown is enabled and at least one weekday is ticked;
        /// otherwise it stops the timer and shows the not-scheduled text. Neither argument is read,
        /// which is why callers may pass null for both.
        /// </summary>
        private void ScheduleChanged(object sender, RoutedEventArgs e)
        {
            bool isDayChecked = SundayCheckBox.IsChecked == true || MondayCheckBox.IsChecked == true ||
                                TuesdayCheckBox.IsChecked == true || WednesdayCheckBox.IsChecked == true ||
                                ThursdayCheckBox.IsChecked == true || FridayCheckBox.IsChecked == true ||
                                SaturdayCheckBox.IsChecked == true;

            // Déclenche l'arrêt du serveur si les conditions sont remplies
            if (ShutdownServerCheckBox.IsChecked == true && isDayChecked)
            {
                CalculateNextShutdownTime();
                countdownTimer.Start();
            }
            else
            {
                countdownTimer.Stop();
                if (CountdownLabel != null)
                {
                    CountdownLabel.Content = "Next shutdown not scheduled";
                }
            }
        }

        /// <summary>
        /// Each step starts only after the previous one has finished: stop, then wait for the
        /// process to exit, then update, then relaunch. At the end, ScheduleChanged refreshes the
        /// schedule.
        /// </summary>
        private async Task ShutdownOrRestartServer()
        {
            if (ShutdownServerCheckBox.IsChecked == true)
            {
                // The loop below polls once a second for as long as serverProcessId is positive
                // and that process exists; it has no upper bound.
                await Automatic_StopServer();

                // Pendant que le PID est valide et le processus associé existe, attendez
                while (serverProcessId > 0 && ProcessExists(serverProcessId))
                {
                    await Task.Delay(1000);  // Attendez 1 seconde
                }
            }

            // Compared with true, so the update runs only when Checkmanifest reports one is needed
            // and the user has enabled updates.
            if (await Checkmanifest() == true)
            {
                if (PerformUpdateCheckBox.IsChecked == true)
                {
                    ShowMessageModAuto($"Update needed server the server is not up to date", true);
                    await PerformUpdateAsync(true, false, 0);
                }
            }

            // The relaunch is controlled by its own check box, separately from the stop step
            // above.
            if (RestartAfterShutdownCheckBox.IsChecked == true)
            {
                await AttemptServerRestart();
            }

            // Re-reads the check boxes to restart or stop the countdown after the cycle.
            ScheduleChanged(null, null);
        }

        /// <summary>
        /// Launches the server, then confirms the launch through serverProcessId. A failure is only
        /// logged, and nothing is retried.
        /// </summary>
        private async Task AttemptServerRestart()
        {
            await Automatic_LaunchServer();

            bool serverRestarted = false;
            // Up to 60 checks spaced 5 s apart, so about 300 s in all. Stops at the first check
            // that sees the process alive.
            for (int attempts = 0; attempts < 60 && !serverRestarted; attempts++)
            {
                await Task.Delay(5000);  // Attendez 5 seconde3
                // The server counts as restarted once serverProcessId is positive and a process
                // with that ID exists.
                if (serverProcessId > 0 && ProcessExists(serverProcessId))
                {
                    ShowMessageModAuto("Check if the server has restarted...", true);
                    serverRestarted = true;
                }
            }

            if (!serverRestarted)
            {
                ShowMessageModAuto("Error the server was unable to restart within the 300 seconds allotted time.", true);
            }
        }

        /// <summary>
        /// Builds nextShutdownTime from the selected time of day and the checked weekdays. When no
        /// time is selected, it returns without touching the previous value.
        /// </summary>
        private void CalculateNextShutdownTime()
        {
            if (ShutdownTimeComboBox.SelectedItem == null)
            {
                return;
            }

            // The selected item must be a string that TimeSpan.Parse accepts, such as "03:00";
            // anything else throws here.
            var shutdownTime = TimeSpan.Parse((string)ShutdownTimeComboBox.SelectedItem);

            // The array follows DayOfWeek order (Sunday 0 to Saturday 6), so the index is the
            // weekday. If today is Wednesday (3) and Monday (1) is checked, (1 - 3 + 7) % 7 = 5,
            // which is five days ahead; today's own weekday gives 0.
            var nextShutdownTimes = new[] { SundayCheckBox, MondayCheckBox, TuesdayCheckBox, WednesdayCheckBox, ThursdayCheckBox, FridayCheckBox, SaturdayCheckBox }
                .Select((dayCheckBox, index) => new { DayCheckBox = dayCheckBox, Index = index })
                .Where(x => x.DayCheckBox.IsChecked == true)
                .Select(x => DateTime.Today.AddDays((x.Index - (int)DateTime.Today.DayOfWeek + 7) % 7))
                .OrderBy(x => x)
                .ToList();

            DateTime? nextShutdownTimeValue = null;
            // Picks the earliest candidate still in the future. Dates 1 to 6 days ahead always
            // qualify, so only today's date can be skipped, and only when its time has passed.
            foreach (var dt in nextShutdownTimes)
            {
                var currentScheduledTime = dt.Date + shutdownTime;
                if (currentScheduledTime > DateTime.Now)
                {
                    nextShutdownTimeValue = currentScheduledTime;
                    break;
                }
            }

            // Reached only when today is the sole checked day and its time has passed. For
            // example, Wednesday 03:00 checked at Wednesday 10:00 gives next Wednesday at 03:00.
            if (!nextShutdownTimeValue.HasValue && nextShutdownTimes.Any())
            {
                nextShutdownTimeValue = nextShutdownTimes.First().AddDays(7) + shutdownTime;
            }

            // Becomes null when no weekday is checked, because the candidate list is then empty.
            nextShutdownTime = nextShutdownTimeValue;
            if (nextShutdownTimeValue.HasValue)
            {
                var timeLeft = nextShutdownTimeValue.Value - DateTime.Now;
                // Uses the same label text as UpdateCountdownDisplay, so the new slot shows
                // immediately.
                CountdownLabel.Content = $"Next shutdown in: {timeLeft:dd\\:hh\\:mm\\:ss}";
            }
        }


        /// <summary>
        /// Saves the chosen time into the "serverProfil" profile, creating a new UserProfile if
        /// none loads, then reschedules. Any failure while loading, saving or rescheduling is shown
        /// in a message box.
        /// </summary>
        private void ShutdownTimeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ShutdownTimeComboBox.SelectedItem != null)
            {
                try
                {
                    // Récupérer la valeur sélectionnée du ComboBox
                    string newShutdownTime = ShutdownTimeComboBox.SelectedItem.ToString();

                    // Charger le profil actuel ou en créer un nouveau
                    var existingProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    existingProfile.AdvancedShutdownTime = newShutdownTime;

                    // Sauvegarder le profil mis à jour
                    profileManager.SaveProfile(existingProfile, "serverProfil");
                    // AdvencedScheduleChanged starts the timer only when a slot was actually
                    // computed.
                    AdvencedScheduleChanged(sender, e);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"An error occurred while saving the ShutdownTime to serverProfil: {ex.Message}", "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Applies the same rule as ScheduleChanged, but starts the timer only if a time was
        /// computed, and allows countdownTimer to be null.
        /// </summary>
        private void AdvencedScheduleChanged(object sender, RoutedEventArgs e)
        {
            bool isDayChecked = SundayCheckBox.IsChecked == true || MondayCheckBox.IsChecked == true ||
                                TuesdayCheckBox.IsChecked == true || WednesdayCheckBox.IsChecked == true ||
                                ThursdayCheckBox.IsChecked == true || FridayCheckBox.IsChecked == true ||
                                SaturdayCheckBox.IsChecked == true;

            // Déclenche l'arrêt du serveur si les conditions sont remplies
            if (ShutdownServerCheckBox.IsChecked == true && isDayChecked)
            {
                CalculateNextShutdownTime();
                if (nextShutdownTime.HasValue)
                {
                    UpdateCountdownDisplay();
                    countdownTimer.Start();
                }
            }
            else
            {
                countdownTimer?.Stop();
                CountdownLabel.Content = "Next shutdown not scheduled";
            }
        }

        /// <summary>
        /// Manual send: uses the button's text box and no minute count.
        /// </summary>
        private async void SendRCONMessageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await ProcessRconMessageAsync(null, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred when sending RCON message: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Greedy word wrap: words go on the current line until the next one would push it past
        /// maxLineLength, then a line break starts a new line. With a limit of 6, "aaaa bbb" puts
        /// "aaaa" on the first line; then 4 + 3 = 7 &gt; 6, so "bbb" goes on a new line. A word
        /// longer than the limit stays whole on its own line.
        /// </summary>
        private string NormalizeMessageForRcon(string message, int maxLineLength = 64)
        {
            // Splitting on single spaces keeps empty entries, so a double space gives an empty
            // word that still adds a separator.
            string[] words = message.Split(' ');
            StringBuilder normalizedMessage = new StringBuilder();

            int currentLineLength = 0;
            foreach (string word in words)
            {
                if (currentLineLength + word.Length > maxLineLength && currentLineLength > 0) // Ajoutez une condition pour s'assurer que currentLineLength n'est pas 0
                {
                    // AppendLine inserts Environment.NewLine, which is "\r\n" on Windows.
                    normalizedMessage.AppendLine();
                    currentLineLength = 0;
                }

                if (currentLineLength > 0)  // N'ajoutez l'espace que si ce n'est pas le début d'une ligne.
                {
                    normalizedMessage.Append(' ');
                    currentLineLength++;
                }

                normalizedMessage.Append(word);
                currentLineLength += word.Length;
            }

            return normalizedMessage.ToString();
        }

        /// <summary>
        /// Builds the chat text, then sends it over _rconManager as ServerChat or as
        /// am.sendnotification, depending on a check box. minutesLeft comes from the countdown and
        /// is null for the button. The body runs on the thread pool, so UI reads go through
        /// Dispatcher.Invoke. RCON errors are caught and logged inside the task.
        /// </summary>
        private async Task ProcessRconMessageAsync(int? minutesLeft = null, bool isFromButton = false)
        {
            // Vérifier si le serveur est en cours d'exécution
            if (!IsServerRunning)
            {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command Send Message for Now. ", true);
                return;
            }

            await Task.Run(async () =>
            {
                string chatMessage = string.Empty;

                // Invoke blocks the worker until the UI thread has run the lambda, so chatMessage
                // is filled in before it is used below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (isFromButton)
                    {
                        string temp = ScheduleRconMessageTextbox.Text;  // Utilisez la TextBox spécifiée par l'utilisateur
                        chatMessage = NormalizeMessageForRcon(temp);
                    }
                    else if (PersonalMessageRconCheckBox.IsChecked == true)
                    {
                        string personalMessage = PersonaleScheduleRconMessageTextbox.Text;  // Utilisez la TextBox personnelle
                        string rconNormalizedMessage = NormalizeMessageForRcon(personalMessage);
                        // For example, the personal text "Server restart in" with 5 becomes
                        // "Server restart in 5 minute(s)".
                        chatMessage = minutesLeft.HasValue ? $"{rconNormalizedMessage} {minutesLeft} minute(s)" : rconNormalizedMessage;
                    }
                    else
                    {
                        chatMessage = Properties.Strings.ScheduledShutdownWarning; // Messsage par défaut
                        if (minutesLeft.HasValue)
                        {
                            // The minute count fills a {0} placeholder in the resource string;
                            // without a count, the string is sent unchanged.
                            chatMessage = string.Format(chatMessage, minutesLeft);
                        }
                    }
                });

                // Vérifie si le serveur est toujours en cours d'exécution juste avant d'envoyer la commande RCON
                if (!IsServerRunning)
                {
                    ShowMessageModAuto("Server is not running. Cannot execute RCON command Send Message for Now.", true);
                    return;
                }

                // Checked after building the message, so a manager disposed in the meantime is
                // caught before the send.
                if (_rconManager == null || _rconManager.IsDisposed)
                {
                    ShowMessageModAuto("RCON Manager is not initialized or has been disposed.", true);
                    return;
                }

                try
                {
                    // Vérifie si le serveur est toujours en cours d'exécution juste avant d'envoyer la commande RCON
                    if (!IsServerRunning)
                    {
                        ShowMessageModAuto("Server is not running. Cannot execute RCON command Send Message for Now.", true);
                        return;
                    }

                    bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked == true;
                    });

                    if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                    {
                        // Double quotes become single quotes because the message sits inside
                        // double quotes in the command. The trailing numbers and the texture path
                        // are passed as fixed arguments.
                        await _rconManager.SendCommandAsync($"am.sendnotification 0 \"{chatMessage.Replace("\"", "'")}\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");
                    }
                    else
                    {
                        await _rconManager.SendCommandAsync($"ServerChat {chatMessage}");
                    }

                    ShowMessageModAuto($"RCON chat message sent successfully.", true);
                }
                catch (InvalidOperationException ex)
                {
                    ShowMessageModAuto($"ProcessRconMessage RCON connection error: {ex.Message}", true);
                }
                catch (TaskCanceledException)
                {
                    ShowMessageModAuto("RCON command for ServerChat was canceled.", true);
                }
                catch (Exception ex)
                {
                    ShowMessageModAuto($"Error while executing RCON command for ServerChat: {ex.Message}", true);
                }
            });
        }
        /// <summary>
        /// The DispatcherTimer ticks on the UI thread every 30 seconds, and each tick polls the
        /// player list.
        /// </summary>
        private void InitializeRconTimer()
        {
            rconTimer = new DispatcherTimer();
            rconTimer.Interval = TimeSpan.FromSeconds(30);
            rconTimer.Tick += RconTimer_Tick;
            rconTimer.Start();
        }

        private async void RconTimer_Tick(object sender, EventArgs e)
        {
            // Vérifiez si le serveur est en cours d'exécution avant d'envoyer la commande
            if (!IsServerRunning)
            {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command List Players for Now.", true);
                return;
            }

            // ProcessRconListPlayersAsync catches its own RCON exceptions, so this async void
            // handler only awaits it.
            await ProcessRconListPlayersAsync();
        }

        private async Task ProcessRconListPlayersAsync()
        {
            // Vérifiez si le serveur est en cours d'exécution
            if (!IsServerRunning)
            {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command List Players for Now.", true);
                return;
            }

            if (_rconManager == null || _rconManager.IsDisposed)
            {
                ShowMessageModAuto("RCON Manager is not initialized or has been disposed.", true);
                return;
            }

            try
            {
                string response = await _rconManager.SendCommandAsync("ListPlayers"); // Utilisation du _rconManager persistant
                // Parsing runs on the UI thread because it rewrites Players and reads a check box.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProcessPlayersList(response);
                });
            }
            catch (InvalidOperationException ex)
            {
                ShowMessageModAuto($"ProcessRconListPlayers RCON connection error: {ex.Message}", true);
            }
            catch (TaskCanceledException)
            {
                ShowMessageModAuto("RCON command for ListPlayers was canceled.", true);
            }
            catch (Exception ex)
            {
                ShowMessageModAuto($"Error while executing RCON command for ListPlayers: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Replaces Players with the entries in the response and compares IDs against a snapshot of
        /// the old list. When profile backup is enabled, IDs new to the list are saved as "connect"
        /// and IDs that disappeared as "disconnect".
        /// </summary>
        private void ProcessPlayersList(string response)
        {

            // The snapshot is taken before Clear; otherwise nothing would be left to compare
            // against.
            var previousPlayers = new ObservableCollection<Player>(Players);
            Players.Clear();
            // Drops the first line of the response as a header. With no newline, IndexOf returns
            // -1, the start index becomes 0, and the whole response is parsed.
            var playerLines = response.Substring(response.IndexOf('\n') + 1).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Regex pour extraire le nom et l'ID du joueur
            var playerRegex = new System.Text.RegularExpressions.Regex(@"(\d+)\.\s([^\,]+),\s([a-fA-F0-9]+)", System.Text.RegularExpressions.RegexOptions.Compiled);

            foreach (var line in playerLines)
            {
                // A line such as "0. Name, 0123abcd" gives index "0", name "Name" and ID
                // "0123abcd". The name cannot contain a comma and the ID must be hex digits; lines
                // that do not match are skipped.
                var match = playerRegex.Match(line);
                if (match.Success)
                {
                    var index = match.Groups[1].Value;
                    var name = match.Groups[2].Value;
                    var id = match.Groups[3].Value;

                    if (!previousPlayers.Any(p => p.ID == id))
                    {
                        // Profile for backup
                        if (EnableBackupPlayerProfileCheckBox.IsChecked == true)
                        {
                            SavePlayerProfile(name, id, "connect");
                        }
                        // Profile for backup
                    }

                    // Each add raises Players_CollectionChanged, so the count text is refreshed
                    // per player as well as on Clear.
                    AddPlayerToList(index, name, id);
                }
            }

            foreach (var player in previousPlayers)
            {
                if (!Players.Any(p => p.ID == player.ID))
                {
                    // Profile for backup
                    if (EnableBackupPlayerProfileCheckBox.IsChecked == true)
                    {
                        SavePlayerProfile(player.Name, player.ID, "disconnect");
                    }
                    // Profile for backup
                }
            }
        }

        /// <summary>
        /// Invoke called from the UI thread runs the lambda at once, so adds made from
        /// ProcessPlayersList keep their order.
        /// </summary>
        private void AddPlayerToList(string index, string name, string id)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Players.Add(new Player { Index = index, Name = name, ID = id });
            });
        }

        private void PlayersListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled whether or not a row is selected, so Ctrl+C never falls
            // through to the list's default copy.
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                var selectedPlayer = PlayersListView.SelectedItem as Player;
                if (selectedPlayer != null)
                {
                    Clipboard.SetText($"Index: {selectedPlayer.Index}, Name: {selectedPlayer.Name}, ID: {selectedPlayer.ID}");
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Does nothing when no row is selected, like the other copy handlers.
        /// </summary>
        private void CopyNameAndID_Click(object sender, RoutedEventArgs e)
        {
            var selectedPlayer = PlayersListView.SelectedItem as Player;
            if (selectedPlayer != null)
            {
                Clipboard.SetText($"Name: {selectedPlayer.Name}, ID: {selectedPlayer.ID}");
            }
        }

        private void CopyPlayerName_Click(object sender, RoutedEventArgs e)
        {
            var selectedPlayer = PlayersListView.SelectedItem as Player;
            if (selectedPlayer != null)
            {
                Clipboard.SetText(selectedPlayer.Name);
            }
        }

        private void CopyPlayerID_Click(object sender, RoutedEventArgs e)
        {
            var selectedPlayer = PlayersListView.SelectedItem as Player;
            if (selectedPlayer != null)
            {
                Clipboard.SetText(selectedPlayer.ID);
            }
        }

        private void Players_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The resource string receives the current player count and maxPlayers as its two
            // format arguments.
            var playersText = string.Format(ResourceWrapper.GetResourceString("PlayersConnectedPlural"), Players.Count, maxPlayers);
            Application.Current.Dispatcher.Invoke(() =>
            {
                PlayersCountTextBlock.Text = playersText;
            });
        }

        /// <summary>
        /// Optionally announces the kick in chat, then sends KickPlayer with the selected ID.
        /// Results and errors appear as message boxes, and nothing happens when no row is selected.
        /// </summary>
        private async void KickPlayerID_Click(object sender, RoutedEventArgs e)
        {
            bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked;

            var selectedPlayer = PlayersListView.SelectedItem as Player;
            if (selectedPlayer != null)
            {
                string playerId = selectedPlayer.ID;
                string playerName = selectedPlayer.Name;

                // Vérifiez si le serveur est en cours d'exécution
                if (!IsServerRunning)
                {
                    ShowMessageModAuto("Server is not running. Cannot execute RCON command Save World for Now.", true);
                    return;
                }

                if (_rconManager == null || _rconManager.IsDisposed)
                {
                    MessageBox.Show($"RCON Manager is not initialized or has been disposed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Whether to announce the kick is decided by showSaveMessageCheckBox, read once
                // before the sends.
                bool isShowMessageCheckBoxChecked = showSaveMessageCheckBox.IsChecked == true;

                try
                {
                    isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;

                    // Vérifiez si le message pendant la sauvegarde avant le kick doit être montré
                    if (isShowMessageCheckBoxChecked)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked == true;
                        });

                        if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked)
                        {
                            // Uses the same quote replacement as ProcessRconMessageAsync, because
                            // the name is embedded in a double-quoted argument.
                            await _rconManager.SendCommandAsync($"am.sendnotification 0 \"Player {playerName.Replace("\"", "'")} was kicked by the admin\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");
                        }
                        else
                        {
                            await _rconManager.SendCommandAsync($"ServerChat Player {playerName} was kicked by the admin");
                        }                        
                    }

                    // Envoyez la commande RCON pour kicker le joueur
                    await _rconManager.SendCommandAsync($"KickPlayer {playerId}");
                    // Reached only after both awaited sends complete without throwing; a failed
                    // announcement also skips the kick.
                    MessageBox.Show($"Player {playerName} was kicked successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (InvalidOperationException ex)
                {
                    MessageBox.Show($"RCON connection error: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (TaskCanceledException)
                {
                    MessageBox.Show("RCON command for KickPlayer was canceled.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error while executing RCON command KickPlayer {playerName}: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        private void Button_Click_RemoveReadOnlyGAMEClick(object sender, RoutedEventArgs e)
        {
            string filePath;
            // Both config files live under serverPath\ShooterGame\Saved\Config\WindowsServer.
            filePath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "Game.ini");
            RemoveReadOnlyAttribute(filePath);
        }

        private void Button_Click_RemoveReadOnlyGUSClick(object sender, RoutedEventArgs e)
        {
            string filePath;
            filePath = Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
            RemoveReadOnlyAttribute(filePath);
        }
        /// <summary>
        /// Sets read-only on an existing file and disables the save buttons, the add-section button
        /// and the backup interval selector, leaving the two remove-read-only buttons enabled. A
        /// missing file changes nothing, and exceptions are ignored.
        /// </summary>
        public void SetFileAsReadOnly(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    fileInfo.Attributes |= FileAttributes.ReadOnly;

                    Save.IsEnabled = false;
                    SaveGame.IsEnabled = false;
                    RemoveReadOnlyGAME.IsEnabled = true;
                    RemoveReadOnlyGUS.IsEnabled = true;

                    OpenAddSectionWindow.IsEnabled = false;

                    BackupIntervalComboBox.IsEnabled = false;

                    ButtonSaveOverrideItem.IsEnabled = false;
                    ButtonSaveItemMax.IsEnabled = false;
                    ButtonSaveNPCReplacements.IsEnabled = false;
                    ButtonSavePerLevelPlayerStat.IsEnabled = false;
                    ButtonSavePlayerStat.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The reverse of SetFileAsReadOnly: clears read-only and re-enables the same controls.
        /// Those control states are shared by both files, so clearing either file enables all the
        /// save controls. Errors go to the log.
        /// </summary>
        public void RemoveReadOnlyAttribute(string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Exists)
                {
                    // ANDing with the complement clears only the ReadOnly flag and keeps every
                    // other attribute.
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;

                    Save.IsEnabled = true;
                    SaveGame.IsEnabled = true;
                    RemoveReadOnlyGAME.IsEnabled = true;
                    RemoveReadOnlyGUS.IsEnabled = true;

                    OpenAddSectionWindow.IsEnabled = true;

                    BackupIntervalComboBox.IsEnabled = true;

                    ButtonSaveOverrideItem.IsEnabled = true;
                    ButtonSaveItemMax.IsEnabled = true;
                    ButtonSaveNPCReplacements.IsEnabled = true;
                    ButtonSavePerLevelPlayerStat.IsEnabled = true;
                    ButtonSavePlayerStat.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                ShowMessageModAuto("Error removing the read-only attribute: " + ex.Message, true);
            }
        }
    }
}
