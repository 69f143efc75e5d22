/*
 * Backs one server tab of a WPF manager for dedicated game servers. It writes each edited setting
 * straight into the shared "serverProfil" profile and validates the custom launch command line. It
 * also exposes start, stop, update, chat and wild-dino-wipe operations that a Discord bot can call
 * through IServerTab. The constructor wires timers, grids and weak event handlers and restores
 * saved state before setting isProfileLoaded, which every save handler checks so the restore does
 * not write the profile back. Bot-facing methods read controls through Dispatcher.Invoke, and the
 * update and restart flows refuse a new request while isUpdating is set. Status changes flow from
 * IsServerRunning and IsServerStarting into OnServerStatusChanged, which notifies subscribers, the
 * status ellipse and the main window.
 */
using CommunityToolkit.Mvvm.Input;
using CoreRCON;
using CoreRCON.Parsers.Standard;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using static Microsoft.Win32.TaskScheduler.TaskDefinition;
using CheckBox = System.Windows.Controls.CheckBox;
using Cursors = System.Windows.Input.Cursors;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using Image = System.Windows.Controls.Image;
using Task = System.Threading.Tasks.Task;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Threading.Timer;
namespace ASADedicatedManager {
    public partial class ServerTab : System.Windows.Controls.UserControl, IDisposable, IServerTab, INotifyPropertyChanged {
        #region Profile save
        /// <summary>
        /// Saves the RCON port on every keystroke. The profile is loaded fresh, one field is
        /// changed and the whole profile is saved, so the other fields keep whatever is currently
        /// stored. The port is stored exactly as typed, with no parsing or range check, even when
        /// it is empty or not numeric.
        /// </summary>
        private void RCONPortTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            // Controls raise TextChanged while the constructor restores saved values. Returning
            // until isProfileLoaded is set keeps that restore from writing the profile back.
            if (!isProfileLoaded) {
                return;
            }
            if (sender is System.Windows.Controls.TextBox textBox) {
                try {
                    var portText = textBox.Text;
                    // A missing profile yields a fresh UserProfile, so the first save writes a
                    // profile with this one field set and the others at their UserProfile
                    // defaults.
                    var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    userProfile.RCONPort = portText;
                    profileManager.SaveProfile(userProfile, "serverProfil");
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving ClutserId in profile:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Stores the personal warning message through the same reload-change-save cycle. An empty
        /// box saves an empty string.
        /// </summary>
        private void PersonalwarnmessageTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (sender is System.Windows.Controls.TextBox textBox) {
                try {
                    var idText = textBox.Text;
                    var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    userProfile.Personalwarnmessage = idText;
                    profileManager.SaveProfile(userProfile, "serverProfil");
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving ClutserId in profile:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Stores the cluster path as typed. The path is not checked for existence, so each partly
        /// typed path is saved on every keystroke.
        /// </summary>
        private void ClutserPathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (sender is System.Windows.Controls.TextBox textBox) {
                try {
                    var pathText = textBox.Text;
                    var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    userProfile.ClutserPath = pathText;
                    profileManager.SaveProfile(userProfile, "serverProfil");
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving ClutserPath in profile:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Stores the backup folder path exactly as typed. It is saved on each keystroke without
        /// any check that the folder exists.
        /// </summary>
        private void BackupPathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (sender is System.Windows.Controls.TextBox textBox) {
                try {
                    var pathText = textBox.Text;
                    var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    userProfile.BackupPath = pathText;
                    profileManager.SaveProfile(userProfile, "serverProfil");
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving BackupPath in profile:" + ex.Message);
                }
            }
        }
        private void ScheduleRconMessageTextbox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
        }
        /// <summary>
        /// The pattern check only exits when the event did not come from a TextBox. The saved text
        /// is read from the ScheduleRconMessageTextbox field itself.
        /// </summary>
        private void ScheduleRconMessageTextbox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (!(sender is System.Windows.Controls.TextBox textBox)) {
                return;
            }
            try {
                var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                userProfile.ScheduleRconMessageText = ScheduleRconMessageTextbox.Text;
                profileManager.SaveProfile(userProfile, "serverProfil");
            } catch (System.Exception ex) {
                System.Windows.MessageBox.Show("An error occurred while saving RCON message in profile: " + ex.Message);
            }
        }
        /// <summary>
        /// Same cycle as above for the personal scheduled RCON message, taking the text from the
        /// sender.
        /// </summary>
        private void PersonaleScheduleRconMessageTextbox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (!(sender is System.Windows.Controls.TextBox textBox)) {
                return;
            }
            try {
                var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                userProfile.PersonaleScheduleRconMessageText = textBox.Text;
                profileManager.SaveProfile(userProfile, "serverProfil");
            } catch (System.Exception ex) {
                System.Windows.MessageBox.Show("An error occurred while saving RCON message in profile: " + ex.Message);
            }
        }
        /// <summary>
        /// Validates the custom launch command line before saving it. Validation runs on every
        /// keystroke. An invalid line shows a message box and leaves the stored command untouched,
        /// so the profile keeps the last line that passed.
        /// </summary>
        private void Userlaunchcommandline_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (sender is System.Windows.Controls.TextBox textBox) {
                try {
                    var commandLineText = textBox.Text;
                    var (isValid, errorMessage) = IsValidCommandLine(commandLineText);
                    if (!isValid) {
                        System.Windows.MessageBox.Show("The command line is invalid: " + errorMessage);
                    } else {
                        var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                        userProfile.CustomCommand = commandLineText;
                        profileManager.SaveProfile(userProfile, "serverProfil");
                    }
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving CustomCommand in profile:" + ex.Message);
                }
            }
        }
        /// <summary>
        /// Returns whether the line has the expected shape and, if not, a message for the user.
        /// Empty or null input is valid. The checks run in order and the first failure wins: a
        /// leading dash must come after exactly one space, and a leading question mark must not
        /// come after a space. ContainsUnseparatedCommands must find nothing, and every
        /// space-separated token must start with ? or -. Once a - token appears, no ? token may
        /// follow.
        /// </summary>
        private (bool IsValid, string ErrorMessage) IsValidCommandLine(string commandLineText) {
            if (string.IsNullOrEmpty(commandLineText)) {
                return (true, "");
            }
            // Example: "-NoBattlEye" fails, because TrimStart finds a leading dash but the raw
            // text does not start with " -". " -NoBattlEye" passes. "  -NoBattlEye" with two
            // spaces also fails, since it does not start with " -".
            if (commandLineText.TrimStart().StartsWith("-") && !commandLineText.StartsWith(" -")) {
                return (false, "The command line must not start with '-' without being preceded by a space");
            }
            // Example: " ?Port=7777" fails here, while "?Port=7777" passes this check.
            if (commandLineText.TrimStart().StartsWith("?") && commandLineText.StartsWith(" ?")) {
                return (false, "The command line must not start with '?' with a preceding space.");
            }
            if (ContainsUnseparatedCommands(commandLineText)) {
                return (false, "Commands must be separated by spaces.");
            }
            // Empty entries are dropped, so several spaces between tokens do not produce empty
            // commands.
            var commands = commandLineText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Once true it stays true for the rest of the loop, so every ? token must come before
            // the first - token. Example: "?A=1 -B" passes, while "-B ?A=1" fails on its second
            // token.
            bool dashEncountered = false;
            foreach (var command in commands) {
                if (!command.StartsWith("?") && !command.StartsWith("-")) {
                    return (false, "Each command must start with ? Or -");
                }
                if (command.StartsWith("-")) {
                    dashEncountered = true;
                }
                if (dashEncountered && command.StartsWith("?")) {
                    return (false, "A command ? cannot follow a - command");
                }
            }
            return (true, "");
        }
        /// <summary>
        /// Scans from the second character on and returns true at the first match. A match is a ?
        /// preceded by whitespace, a ? preceded by anything other than whitespace, another ?, a
        /// letter or a digit, or a - not preceded by whitespace. So ? options must be chained
        /// without spaces and each - option must follow a space. Example: "?Map?Port=7777 -log"
        /// returns false, "?Map ?Port" returns true at the second ?, and "-log-x" returns true. A
        /// hyphen inside a value, as in "?SessionName=My-Server", also returns true. Index 0 is
        /// never examined.
        /// </summary>
        private bool ContainsUnseparatedCommands(string commandLineText) {
            for (int i = 1; i < commandLineText.Length; i++) {
                if (commandLineText[i] == '?' && char.IsWhiteSpace(commandLineText[i - 1])) {
                    return true;
                } else if (commandLineText[i] == '?' && !char.IsWhiteSpace(commandLineText[i - 1]) && commandLineText[i - 1] != '?' && !char.IsLetterOrDigit(commandLineText[i - 1])) {
                    return true;
                } else if (commandLineText[i] == '-' && !char.IsWhiteSpace(commandLineText[i - 1])) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Applies a new auto-update interval at once and persists it. The selected item's Tag
        /// holds whole minutes as text. Example: a Tag of "30" becomes a 30-minute TimeSpan, the
        /// update timer is rearmed to fire 30 minutes from now and every 30 minutes after that,
        /// nextUpdateTime is set to that first due moment in UTC, and "30" is saved. A Tag that is
        /// not an integer throws in int.Parse before any timer change and is shown in the error
        /// box.
        /// </summary>
        private void IntervalAutoUpdateComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (IntervalAutoUpdateComboBox.SelectedItem != null) {
                try {
                    if (IntervalAutoUpdateComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedItem) {
                        int selectedDelay = int.Parse(selectedItem.Tag.ToString());
                        updateInterval = System.TimeSpan.FromMinutes(selectedDelay);
                        // Change restarts the countdown from now, so choosing an interval discards
                        // any part of the current wait that has already elapsed.
                        updateTimer.Change(updateInterval, updateInterval);
                        nextUpdateTime = System.DateTime.UtcNow.Add(updateInterval);
                        var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                        userProfile.SelectedUpdateInterval = selectedItem.Tag.ToString();
                        profileManager.SaveProfile(userProfile, "serverProfil");
                    }
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving the update interval to serverProfil: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Stores how many minutes before an auto-update players are warned. The field is assigned
        /// before the try, so it takes the new value even if saving the profile then fails.
        /// </summary>
        private void Warnplayerbeforeautoupdate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (!isProfileLoaded) {
                return;
            }
            if (Warnplayerbeforeautoupdate.SelectedItem is System.Windows.Controls.ComboBoxItem selectedItem) {
                selectedDelayMinutes = int.Parse(selectedItem.Tag.ToString());
                try {
                    var userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    userProfile.WarnDelayMinutes = selectedItem.Tag.ToString();
                    profileManager.SaveProfile(userProfile, "serverProfil");
                } catch (System.Exception ex) {
                    System.Windows.MessageBox.Show("An error occurred while saving the warn delay to serverProfil: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
        #endregion
        /// <summary>
        /// PropertyChanged is raised only when the value actually differs, so bindings are not
        /// refreshed for no change. IsPremiumOptionEnabled below follows the same rule.
        /// </summary>
        public bool IsPremiumTabEnabled {
            get => _isPremiumTabEnabled;
            set {
                if (_isPremiumTabEnabled != value) {
                    _isPremiumTabEnabled = value;
                    OnPropertyChanged(nameof(IsPremiumTabEnabled));
                }
            }
        }
        public bool IsPremiumOptionEnabled {
            get => _isPremiumOptionEnabled;
            set {
                if (_isPremiumOptionEnabled != value) {
                    _isPremiumOptionEnabled = value;
                    OnPropertyChanged(nameof(IsPremiumOptionEnabled));
                }
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification. UpdatePremiumStatus sets it and then
        /// applies the premium gating to the controls.
        /// </summary>
        public bool isPremium { get; set; }
        // Set while UpdatePremiumStatus unticks the update boxes, so that change is not saved.
        private bool isPremiumGateApplying;
        public bool IsStartAllServersButtonClicked { get; set; }
        public bool IsUpdateAllServersButtonClicked { get; set; }
        public bool IsDiscordBotStartCommand { get; set; }
        public bool IsDiscordBotUpdateCommand { get; set; }
        public bool IsAutoStartEnabled { get; set; }
        public ICommand OpenModUrlCommand { get; }
        /// <summary>
        /// Order matters here. The profile is applied before application setup and data binding,
        /// and the timers exist before anything that could start them. Grids receive their
        /// collections before the INI and creature loaders run. isProfileLoaded is set only after
        /// the restore steps. OpenModUrlCommand is a get-only property, so it can only be assigned
        /// here in the constructor.
        /// </summary>
        public ServerTab(Profile selectedProfile) {
            InitializeComponent();
            InitializeWithProfile(selectedProfile);
            isPremium = false;
            // A constructor cannot await, so construction continues without waiting for this call
            // to finish.
            InitializeApplicationAsync();
            // Binding paths in the XAML resolve against this control's own properties.
            this.DataContext = this;
            InitializeTimerRestartServer();
            backupTimer = new System.Windows.Threading.DispatcherTimer();
            backupTimer.Tick += BackupTimer_Tick;
            labelUpdateTimer = new System.Windows.Threading.DispatcherTimer();
            labelUpdateTimer.Interval = System.TimeSpan.FromSeconds(1);
            labelUpdateTimer.Tick += LabelUpdateTimer_Tick;
            labelUpdateTimer.Start();
            // Both threading timers start disabled, with Timeout.Infinite as due time and period,
            // and fire only after a later Change call, such as the one that sets the auto-update
            // interval. Their callbacks run on thread-pool threads, not on the UI thread.
            destroyDinosTimer = new Timer(TimerCallbackDestroyWildDinos, null, Timeout.Infinite, Timeout.Infinite);
            updateTimer = new Timer(CheckForDedicatedUpdates, null, Timeout.Infinite, Timeout.Infinite);
            LoadIPAddress();
            modDataGrid.ItemsSource = modInfos;
            ItemClassStringDataGrid.ItemsSource = dataGridRowModels;
            CraftingRequirementsDataGrid.ItemsSource = craftingDataGridRowModels;
            ItemMaxDataGrid.ItemsSource = itemMaxDataGridModels;
            NPCReplacementsDataGrid.ItemsSource = npcReplacementModels;
            PlayerBaseStatDataGrid.ItemsSource = playerBaseStatMultiplierModels;
            StatMultipliersDataGrid.ItemsSource = statMultipliers;
            // WeakEventManager subscriptions keep Players and PlayersListView from holding this
            // tab alive through these handlers.
            WeakEventManager<ObservableCollection<Player>, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler(Players, "CollectionChanged", Players_CollectionChanged);
            PlayersListView.ItemsSource = Players;
            BackupsDataGrid.ItemsSource = Backups;
            WeakEventManager<UIElement, System.Windows.Input.KeyEventArgs>.AddHandler(PlayersListView, "PreviewKeyDown", PlayersListView_PreviewKeyDown);
            LoadDataFromIniFile();
            LoadDataFromIniFilItemMax();
            LoadCreatureData();
            LoadDataFromIniFileNPCReplacements();
            LoadDataFromIniFilePlayerBaseStats();
            LoadPerLevelPlayerStats();
            RestoreSettingsserver();
            EnsureTheIslandMapExists();
            EnsureScorchedEarthMapExists();
            EnsureTheCenterMapExists();
            EnsureBobsMissionsMapExists();
            EnsureAberrationMapExists();
            EnsureExtinctionMapExists();
            LoadCustomMapPath();
            ListDirectories();
            LoadFoldersIntoComboBox();
            RestoreMapFile();
            LoadLoadCustomMapActivatedCheckBox();
            UpdateTimerStatusLabel();
            LoadCreatureStats();
            InitializeCountdownTimer();
            // From this point the TextChanged and SelectionChanged handlers write to the profile,
            // so the two ReadDefault calls that follow run with saving active.
            isProfileLoaded = true;
            IntervalAutoUpdateReadDefaultComboBoxValue();
            WarnPlayerBeforeUpdateReadDefaultComboBoxValue();
            UpdateFromSelectedMapFolder();
            LoadCustomBackupPath();
            InitializeBackupFolder();
            LoadFullBackups();
            LoadPlayerProfileBackups();
            UpdateServerIpIfAutoSelected();
            UpdateLabelCustomMapVisibility();
            LoadOfficialServerStatusAsync();
            InitializeCpuCoreList();
            InitializeRconSettings();
            InitializeAutoUpdateState();
            InitializeShutdownServerState();
            // Every Unloaded event persists the wild-dino timer state through SaveTimerState.
            this.Unloaded += OnServerTabUnloaded;
            OpenModUrlCommand = new RelayCommand<string>(OpenModUrl);
        }
        public System.Windows.Shapes.Ellipse StatusEllipse { get; set; }
        /// <summary>
        /// Standard dispose pattern: managed cleanup runs in Dispose(true), and finalization is
        /// suppressed because nothing is left for the finalizer to do.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The private setter calls OnServerStatusChanged only on a real transition. Setting the
        /// same value twice does not notify subscribers, the ellipse or the main window a second
        /// time.
        /// </summary>
        public bool IsServerRunning {
            get {
                return isServerRunning;
            }
            private set {
                if (isServerRunning != value) {
                    isServerRunning = value;
                    OnServerStatusChanged();
                }
            }
        }
        public bool IsServerStarting {
            get {
                return isServerStarting;
            }
            private set {
                if (isServerStarting != value) {
                    isServerStarting = value;
                    OnServerStatusChanged();
                }
            }
        }
        /// <summary>
        /// Null when no profile is loaded, through the null-conditional access.
        /// </summary>
        public string ProfileName => currentProfile?.Name;
        /// <summary>
        /// Exposes the XAML button named Launch to outside callers.
        /// </summary>
        public System.Windows.Controls.Button LaunchButton => Launch;
        #region Interface IServerTab for Discord Communication
        /// <summary>
        /// Loads the profile on a thread-pool thread so a caller on the UI thread does not wait on
        /// the load. A missing profile comes back as a new default UserProfile rather than null.
        /// </summary>
        public async Task<UserProfile> GetUserProfileAsync() {
            return await Task.Run(() => {
                return profileManager.LoadProfile("serverProfil") ?? new UserProfile();
            });
        }
        /// <summary>
        /// async void, so callers cannot await it, and any exception goes to the synchronization
        /// context instead of the caller. When premium, the two update boxes are restored from the
        /// saved profile and enabled, then a manifest check runs. Otherwise both boxes are unticked
        /// and disabled, with isPremiumGateApplying raised around that change.
        /// </summary>
        public async void UpdatePremiumStatus(bool premiumStatus) {
            isPremium = premiumStatus;
            CheckAndSetControlAvailability();
            UserProfile userProfile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
            if (isPremium) {
                AutoUpdateCheckBox.IsChecked = userProfile.AutoUpdate;
                AutoUpdateCheckBox.IsEnabled = true;
                PerformUpdateCheckBox.IsChecked = userProfile.PerformUpdate;
                PerformUpdateCheckBox.IsEnabled = true;
                await Checkmanifest();
            } else {
                isPremiumGateApplying = true;
                AutoUpdateCheckBox.IsChecked = false;
                AutoUpdateCheckBox.IsEnabled = false;
                PerformUpdateCheckBox.IsChecked = false;
                PerformUpdateCheckBox.IsEnabled = false;
                isPremiumGateApplying = false;
            }
        }
        /// <summary>
        /// Throws instead of returning quietly, so the bot caller learns that the launch was
        /// refused. Otherwise it delegates to LaunchServer with true.
        /// </summary>
        public async Task Automatic_LaunchServer() {
            if (IsServerRunning) {
                throw new InvalidOperationException("Server is already running, automatic launch aborted.");
            }
            await LaunchServer(true);
        }
        /// <summary>
        /// WPF controls may only be read on their owning thread, so the label text is fetched
        /// through Dispatcher.Invoke. This blocks the caller until the UI thread has run the
        /// lambda, and it runs the lambda directly when already on the UI thread.
        /// </summary>
        public string GetServerVersion() {
            return Dispatcher.Invoke(() => VersionLabel.Text);
        }
        public string GetOfficialServerVersion() {
            return Dispatcher.Invoke(() => OfficialStatusLabel.Text);
        }
        /// <summary>
        /// Sends a chat line to the running server over RCON. The two precondition failures throw
        /// InvalidOperationException before the try. Every failure inside the try is rethrown as
        /// InvalidOperationException carrying the original message text, so a bot caller only needs
        /// to catch that one type.
        /// </summary>
        public async Task SendRconMessageFromBotAsync(string message) {
            bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked;
            if (!IsServerRunning) {
                throw new InvalidOperationException("Server is not running.");
            }
            if (_rconManager == null || _rconManager.IsDisposed) {
                throw new InvalidOperationException("RCON Manager is not initialized or has been disposed.");
            }
            try {
                isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                // The checkbox is read on the UI thread into the local. The default false stands
                // when the box is unset.
                System.Windows.Application.Current.Dispatcher.Invoke(() => isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked ?? false);
                if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked) {
                    // The command wraps the message in double quotes, so inner double quotes
                    // become single quotes to keep it one argument, and null becomes empty.
                    // Example: He said "hi" is sent as "He said 'hi'".
                    string safeMessage = (message ?? "").Replace("\"", "'");
                    await _rconManager.SendCommandAsync("am.sendnotification 0 \"" + safeMessage + "\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");
                } else {
                    // On this path the message goes after ServerChat unquoted and unchanged.
                    await _rconManager.SendCommandAsync($"ServerChat {message}");
                }
            } catch (InvalidOperationException ex) {
                throw new InvalidOperationException("SendRconMessageFromBot RCON connection error: " + ex.Message);
            } catch (TaskCanceledException) {
                throw new InvalidOperationException("RCON command for ServerChat was canceled.");
            } catch (Exception ex) {
                throw new InvalidOperationException("Error while executing RCON command for ServerChat: " + ex.Message);
            }
        }
        /// <summary>
        /// Both stop entry points behave identically and pass true to BoolStopServer.
        /// </summary>
        public async Task StopServerMethodeAsync() {
            await BoolStopServer(true);
        }
        public async Task Automatic_StopServer() {
            await BoolStopServer(true);
        }
        /// <summary>
        /// Launches the server unless a previously launched one is still alive.
        /// Profile/serverInfo.txt needs at least three lines: a PID, its start time in round-trip
        /// format, and the session name, possibly quoted. The launch is skipped only when that PID
        /// is alive, has the same start time, and its command line contains SessionName="name". A
        /// missing file, malformed lines, a mismatch or a caught process error all end in
        /// LaunchServer(true). A failure to read the file returns without launching.
        /// </summary>
        public async Task StartServerAutomatically() {
            ShowMessageModAuto("Start Server Automatically called, server start", true);
            var clusterConfigPath = Path.Combine(serverPath, "Profile");
            var serverInfoFile = Path.Combine(clusterConfigPath, "serverInfo.txt");
            if (File.Exists(serverInfoFile)) {
                string[] lines = null;
                try {
                    lines = await Task.Run(() => File.ReadAllLines(serverInfoFile));
                } catch (Exception ex) {
                    ShowMessageModAuto("Error while trying to autostart dedicated server. Error while reading serverInfo.txt: " + ex.Message, true);
                    return;
                }
                if (lines.Length >= 3 &&
                    int.TryParse(lines[0], out int pid) &&
                    DateTime.TryParse(lines[1], null, DateTimeStyles.RoundtripKind, out DateTime startTime) &&
                    !string.IsNullOrEmpty(lines[2])) {
                    // Trim('"') strips quote characters from both ends, so the name with or
                    // without surrounding quotes yields the same sessionName.
                    string sessionName = lines[2].Trim('"');
                    try {
                        using var process = Process.GetProcessById(pid);
                        // DateTime equality compares ticks only, so the stored time must
                        // round-trip to exactly the process's start ticks. A different start time,
                        // as with a PID later reused by another program, skips the command-line
                        // check and falls through to launching.
                        if (!process.HasExited && process.StartTime == startTime) {
                            string commandLine = GetCommandLineOfProcess(pid);
                            // Escaped quotes in the retrieved command line become plain quotes, so
                            // the SessionName="..." search matches either form.
                            string normalizedCommandLine = commandLine.Replace("\\\"", "\"");
                            ShowMessageModAuto("Normalized Command Line: " + normalizedCommandLine, true);
                            if (!string.IsNullOrEmpty(normalizedCommandLine) && normalizedCommandLine.Contains("SessionName=\"" + sessionName + "\"")) {
                                ShowMessageModAuto($"The dedicated server with session '{sessionName}' is already running (PID: {pid}).", true);
                                return;
                            }
                            ShowMessageModAuto($"Process PID: {pid} does not match the stored sessionName: '{sessionName}'", true);
                        }
                    } catch (ArgumentException) {
                        ShowMessageModAuto("Error while trying to autostart dedicated server: Process not found (invalid or reused PID).", true);
                    } catch (InvalidOperationException) {
                        ShowMessageModAuto("Error while trying to autostart the dedicated server: The process has exited in the meantime.", true);
                    } catch (Win32Exception) {
                        ShowMessageModAuto("Error while trying to autostart dedicated server: Access denied or other WMI related errors.", true);
                    }
                }
            }
            await LaunchServer(true);
        }
        /// <summary>
        /// Stops the server, updates it if needed, and restarts it. While isUpdating is set a
        /// second request is refused, and the finally block clears the flag even when a step
        /// throws. After the stop, the process is polled once a second, and the wait lasts as long
        /// as the process exists. PerformUpdateAsync runs before AttemptServerRestart only when
        /// Checkmanifest returns true.
        /// </summary>
        public async Task SimpleShutdownOrRestartServer() {
            if (isUpdating) {
                ShowMessageModAuto("Update already in progress. Shutdown or restart request has been cancelled...", true);
                return;
            }
            isUpdating = true;
            try {
                // Crash detection is switched off on the UI thread before the deliberate stop
                // begins.
                Dispatcher.Invoke(() => CrashDetectionCheckBox.IsChecked = false);
                // A PID of zero or less means no tracked process, so both the stop and the wait
                // are skipped.
                bool serverProcessExists = serverProcessId > 0 && ProcessExists(serverProcessId);
                if (serverProcessExists) {
                    await Automatic_StopServer();
                    while (serverProcessExists) {
                        await Task.Delay(1000);
                        serverProcessExists = serverProcessId > 0 && ProcessExists(serverProcessId);
                    }
                }
                bool updateNeeded = await Checkmanifest();
                if (updateNeeded) {
                    ShowMessageModAuto("Update needed server the server is not up to date", true);
                    await PerformUpdateAsync(true);
                }
                await AttemptServerRestart();
            } finally {
                isUpdating = false;
            }
        }
        /// <summary>
        /// Uses the same isUpdating guard and stop-and-wait sequence as
        /// SimpleShutdownOrRestartServer. Here the update always runs and no restart is attempted.
        /// </summary>
        public async Task SimpleShutdownAndUpdateServer() {
            if (isUpdating) {
                ShowMessageModAuto("Update already in progress. Shutdown and update request has been cancelled...", true);
                return;
            }
            isUpdating = true;
            try {
                Dispatcher.Invoke(() => CrashDetectionCheckBox.IsChecked = false);
                bool serverProcessExists = serverProcessId > 0 && ProcessExists(serverProcessId);
                if (serverProcessExists) {
                    await Automatic_StopServer();
                    while (serverProcessExists) {
                        await Task.Delay(1000);
                        serverProcessExists = serverProcessId > 0 && ProcessExists(serverProcessId);
                    }
                }
                await PerformUpdateAsync(true);
            } finally {
                isUpdating = false;
            }
        }
        /// <summary>
        /// Backs up the selected map, then announces and runs DestroyWildDinos over RCON while
        /// holding semaphoresave. With no map selected, the backup is skipped and the wipe still
        /// runs. The early return for a missing RCON manager still passes through finally, which
        /// releases the semaphore. Unless isFromBot is true, finally also calls
        /// SetTimerDestroyWildDinos, ConfigureUpdateTimerDestroyDinos(true) and one
        /// UpdateTimerDestroyDinos_Tick on the UI thread. Bot-triggered runs leave that schedule
        /// untouched.
        /// </summary>
        public async Task DestroyWildDinos(bool isFromBot = false) {
            if (!IsServerRunning) {
                ShowMessageModAuto("Server is not running. Cannot execute RCON command Destroy Wild Dinos for now.", true);
                return;
            }
            ShowMessageModAuto("DestroyWildDinos backup in progress before executing the command please wait.", true);
            string selectedMapName = null;
            // The combo box is read on the UI thread, and selectedMapName stays null when nothing
            // is selected.
            Dispatcher.Invoke(() => {
                if (MapFoldersComboBox.SelectedItem != null) {
                    selectedMapName = MapFoldersComboBox.SelectedItem.ToString();
                }
            });
            if (selectedMapName != null) {
                await ZipAndSaveWorld(selectedMapName);
            }
            // The backup above runs before the semaphore is taken, so only the RCON part is held
            // under it.
            await semaphoresave.WaitAsync();
            try {
                if (_rconManager == null || _rconManager.IsDisposed) {
                    ShowMessageModAuto("RCON Manager is not initialized or has been disposed.", true);
                    return;
                }
                ShowMessageModAuto("DestroyWildDinos executing the command.", true);
                try {
                    bool isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = false;
                    System.Windows.Application.Current.Dispatcher.Invoke(() => isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked = UsePelayoriAdvancedMessagesAscendedCheckBox.IsChecked ?? false);
                    if (isUsePelayoriAdvancedMessagesAscendedCheckBoxChecked) {
                        // Players are warned before the wipe starts: through the advanced
                        // notification when that box is ticked, otherwise through ServerChat.
                        await _rconManager.SendCommandAsync("am.sendnotification 0 \"A destruction of the dinosaurs is in progress you may encounter lags during execution be patient\" 30 60 255 255 0 /Game/PrimalEarth/UI/Inventory/Textures/IconToolTip.IconToolTip");
                    } else {
                        await _rconManager.SendCommandAsync("ServerChat A destruction of the dinosaurs is in progress you may encounter lags during execution be patient");
                    }
                    await _rconManager.SendCommandAsync($"DestroyWildDinos");
                    ShowMessageModAuto("DestroyWildDinos executed successfully.", true);
                } catch (InvalidOperationException ex) {
                    ShowMessageModAuto("DestroyWildDinos RCON connection error: " + ex.Message, true);
                } catch (TaskCanceledException) {
                    ShowMessageModAuto("DestroyWildDinos RCON command for DestroyWildDinos was canceled.", true);
                } catch (Exception ex) {
                    ShowMessageModAuto("DestroyWildDinos Error while executing RCON command: " + ex.Message, true);
                }
            } finally {
                semaphoresave.Release();
                if (!isFromBot) {
                    Dispatcher.Invoke(() => {
                        SetTimerDestroyWildDinos();
                        ConfigureUpdateTimerDestroyDinos(true);
                        // Passing nulls invokes the tick handler once immediately rather than
                        // waiting for the next timer tick.
                        UpdateTimerDestroyDinos_Tick(null, null);
                    });
                }
            }
        }
        /// <summary>
        /// Writes Profile/destroyWildDinosTimerState.json under serverPath, creating the folder if
        /// needed and overwriting any earlier file. An empty or null serverPath writes nothing. Any
        /// exception is discarded, so callers such as the Unloaded handler never see a failure.
        /// </summary>
        public async Task SaveTimerState() {
            try {
                if (string.IsNullOrEmpty(serverPath)) {
                    return;
                }
                var clusterConfigPath = Path.Combine(serverPath, "Profile");
                if (!Directory.Exists(clusterConfigPath)) {
                    Directory.CreateDirectory(clusterConfigPath);
                }
                var stateFilePath = Path.Combine(clusterConfigPath, "destroyWildDinosTimerState.json");

                TimeSpan remainingTime = GetRemainingTimeDestroyDinos();// Calculate remaining time

                // The anonymous type's property names become the JSON keys, so
                // destroyDinoslastExecutionTime keeps that exact name and any reader must match
                // it. Example: a 120-minute interval with 30 minutes left saves interval 120 and
                // remainingTimeSeconds 1800. saveTime is local time, not UTC.
                string jsonData = JsonConvert.SerializeObject(new {
                    destroyDinoslastExecutionTime,
                    interval = destroyDinosinterval.TotalMinutes,
                    saveTime = DateTime.Now,
                    remainingTimeSeconds = remainingTime.TotalSeconds
                });
                using (StreamWriter writer = new StreamWriter(stateFilePath, false)) {
                    await writer.WriteAsync(jsonData);
                }
            } catch (Exception) {
            }
        }
        #endregion
        public event EventHandler ServerStatusChanged;
        /// <summary>
        /// Order: external subscribers first, then the status ellipse, then the Discord
        /// notification through the main window.
        /// </summary>
        protected virtual void OnServerStatusChanged() {
            ServerStatusChanged?.Invoke(this, EventArgs.Empty);
            UpdateStatusEllipse();
            NotifyDiscordOfStatusChange();
        }
        /// <summary>
        /// async void, so OnServerStatusChanged may return before the notification finishes. On the
        /// UI thread, the first open MainWindow is called directly; from another thread the same
        /// work is queued with InvokeAsync. Awaiting InvokeAsync with an async lambda completes
        /// once the lambda hands back its Task, not when HandleServerStatusChange has finished.
        /// With no MainWindow open, nothing is sent.
        /// </summary>
        private async void NotifyDiscordOfStatusChange() {
            if (System.Windows.Application.Current.Dispatcher.CheckAccess()) {
                var mainWindow = System.Windows.Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                if (mainWindow != null) {
                    await mainWindow.HandleServerStatusChange(this);
                }
            } else {
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () => {
                    var mainWindow = System.Windows.Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                    if (mainWindow != null) {
                        await mainWindow.HandleServerStatusChange(this);
                    }
                });
            }
        }
        /// <summary>
        /// Event handlers cannot return Task, hence async void. SaveTimerState discards its own
        /// exceptions, so nothing escapes from here.
        /// </summary>
        private async void OnServerTabUnloaded(object sender, RoutedEventArgs e) {
            await SaveTimerState();
        }
        /// <summary>
        /// The disposed flag makes repeated calls do nothing. With disposing true, each dispatcher
        /// timer is stopped, has its Tick handler removed and is nulled. The core checkbox weak
        /// handlers are removed, and both semaphores are disposed and nulled. Called from the
        /// finalizer, disposing is false and only the flag is set, because other managed objects
        /// may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    NettoyerGetMemoryRessources();
                    memoryDispoCounter = null;
                    ci = null;
                    _rconManager?.Dispose();
                    if (backupTimer != null) {
                        backupTimer.Stop();
                        backupTimer.Tick -= BackupTimer_Tick;
                        backupTimer = null;
                    }
                    if (labelUpdateTimer != null) {
                        labelUpdateTimer.Stop();
                        labelUpdateTimer.Tick -= LabelUpdateTimer_Tick;
                        labelUpdateTimer = null;
                    }
                    if (timerBasicrestart != null) {
                        timerBasicrestart.Stop();
                        timerBasicrestart.Tick -= TimerRestartServer_Tick;
                        timerBasicrestart = null;
                    }
                    if (countdownTimer != null) {
                        countdownTimer.Stop();
                        countdownTimer.Tick -= CountdownTimer_Tick;
                        countdownTimer = null;
                    }
                    if (rconTimer != null) {
                        rconTimer.Stop();
                        rconTimer.Tick -= RconTimer_Tick;
                        rconTimer = null;
                    }
                    if (timerstartserver != null) {
                        timerstartserver.Stop();
                        timerstartserver.Tick -= ServerStartTimer_Tick;
                        timerstartserver = null;
                    }
                    foreach (var checkBox in coreCheckBoxes) {
                        WeakEventManager<CheckBox, RoutedEventArgs>.RemoveHandler(checkBox, "Checked", CheckBox_CheckedChanged);
                        WeakEventManager<CheckBox, RoutedEventArgs>.RemoveHandler(checkBox, "Unchecked", CheckBox_CheckedChanged);
                    }
                    StopLogWatcher();
                    if (semaphoresave != null) {
                        semaphoresave.Dispose();
                        semaphoresave = null;
                    }
                    if (semaphoresavplayerprofile != null) {
                        semaphoresavplayerprofile.Dispose();
                        semaphoresavplayerprofile = null;
                    }
                    // Clearing the event drops every subscriber, so none of them receives a status
                    // notification after disposal.
                    this.ServerStatusChanged = null;
                    StopServerProcessMonitoring();
                    UnsubscribeEvents();
                }
                disposed = true;
            }
        }
        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~ServerTab() {
            Dispose(false);
        }
    }
}
