/*
 * Part of the ServerTab control that edits server config files, tracks the server process's memory
 * and stores the user's dropdown choices. SavePerLevelPlayerStat backs up Game.ini, strips every
 * existing PerLevelStatsMultiplier_ line and writes the rows held in statMultipliers back under
 * the [/script/shootergame.shootergamemode] section. LoadCreatureStats fills CreatureStatsList
 * from a CSV shipped next to the executable. A 10-second DispatcherTimer reads the working set of
 * the process whose id is in serverProcessId and shows it in megabytes and as a share of memory in
 * use. The SelectionChanged handlers each do nothing until isProfileLoaded is true, then reload
 * the "serverProfil" profile, change one field and save it. Some handlers have side effects:
 * listing .ark files, rewriting AutoSavePeriodMinutes in GameUserSettings.ini, or restarting the
 * restart countdown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Discord;
using Discord.Rest;
using Discord.WebSocket;
using IniParser;
using IniParser.Model;
using Markdig;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Newtonsoft.Json;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;

namespace ASADedicatedManager
{
    /// <summary>
    /// Interaction logic for ServerTab.xaml
    /// </summary>
    public partial class ServerTab : UserControl, IDisposable, IServerTab
    {
        #region Construction /

        public ServerTab()
        {
            InitializeComponent();
            // ComputerInfo supplies the total physical memory used as the base of the memory
            // percentage in ObtenirPourcentageUtilisationMemoire.
            ci = new ComputerInfo();
            try
            {
                // Creating the counter can throw, for example when the "Memory" category cannot be
                // read. A null counter is then stored, and the percentage falls back to using
                // total physical memory as its divisor.
                memoryDispoCounter = new PerformanceCounter("Memory", "Available Bytes");
            }
            catch (Exception)
            {
                memoryDispoCounter = null;
            }
        }
        #endregion
        #region Stat Multiplier /
        private void SavePerLevelPlayerStat()
        {
            // Game.ini is rewritten below from the lines read off disk, so edits to other settings
            // that have not been saved yet would be lost.
            if (MessageBox.Show("Have you saved all changes to other settings in Game.ini? Unsaved changes will be lost. Do you want to continue?",
                "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            string iniFilePath = System.IO.Path.Combine(
                serverPath,
                "ShooterGame",
                "Saved",
                "Config",
                "WindowsServer",
                "Game.ini"
            );

            // One fixed backup name is used, so each save replaces the previous backup of this
            // kind.
            string backupFilePath = iniFilePath + "-PerLevelStatsMultipliers.bak";

            if (!File.Exists(iniFilePath))
            {
                MessageBox.Show("The Game.ini file does not exist. Please install the server first.",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                if (File.Exists(backupFilePath))
                {
                    FileInfo fileInfo = new FileInfo(backupFilePath);
                    // File.Copy with overwrite fails on a read-only destination, so the flag is
                    // cleared on an existing backup first.
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }

                File.Copy(iniFilePath, backupFilePath, true);
                MessageBox.Show($"Backup created successfully to {backupFilePath}", "Backup Info",
                                MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception backupEx)
            {
                MessageBox.Show("Failed to create a backup: " + backupEx.Message, "Backup Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // If no backup could be made, Game.ini is left untouched.
                return;
            }

            try
            {
                List<string> allLines;
                using (StreamReader sr = new StreamReader(iniFilePath))
                {
                    allLines = new List<string>();
                    while (!sr.EndOfStream)
                    {
                        allLines.Add(sr.ReadLine());
                    }
                }

                // Existing multiplier lines are removed wherever they appear before the new ones
                // are inserted, so re-saving never duplicates keys. Only lines that start with the
                // prefix in their first column are removed; an indented line would be kept.
                allLines.RemoveAll(line => line.StartsWith("PerLevelStatsMultiplier_"));

                // The header is matched after trimming and without regard to case, so
                // "[/Script/ShooterGame.ShooterGameMode]" is found too. This runs after the
                // removal so that the indices used below stay valid.
                int shooterGameModeSectionIndex = allLines.FindIndex(line =>
               line.Trim().Equals("[/script/shootergame.shootergamemode]", StringComparison.OrdinalIgnoreCase)
              );


                if (shooterGameModeSectionIndex != -1)
                {
                    // The new lines go just before the next section header, or at the end of the
                    // file if this is the last section. The header test here is not trimmed, so
                    // only lines that start with "[" and end with "]" exactly count as headers.
                    int insertionIndex = allLines.FindIndex(shooterGameModeSectionIndex + 1, line =>
                        line.StartsWith("[") && line.EndsWith("]"));
                    if (insertionIndex == -1)
                    {
                        insertionIndex = allLines.Count;
                    }

                    // Each row may emit up to five keys, one for each Save flag that is set, all
                    // using the row's AttributeIndex. Incrementing insertionIndex after each
                    // insert keeps the lines in row order.
                    foreach (var multiplier in statMultipliers)
                    {
                        if (multiplier.SavePlayerMultiplier)
                        {
                            // F2 gives two decimals in the current culture. Replacing "," with "."
                            // keeps a dot separator, so 1.5 under a comma-decimal culture becomes
                            // "1,50" and then "1.50", giving
                            // "PerLevelStatsMultiplier_Player[0]=1.50".
                            allLines.Insert(insertionIndex++,
                                $"PerLevelStatsMultiplier_Player[{multiplier.AttributeIndex}]={multiplier.PlayerMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoWildMultiplier)
                        {
                            allLines.Insert(insertionIndex++,
                                $"PerLevelStatsMultiplier_DinoWild[{multiplier.AttributeIndex}]={multiplier.DinoWildMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedMultiplier)
                        {
                            allLines.Insert(insertionIndex++,
                                $"PerLevelStatsMultiplier_DinoTamed[{multiplier.AttributeIndex}]={multiplier.DinoTamedMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedAddMultiplier)
                        {
                            allLines.Insert(insertionIndex++,
                                $"PerLevelStatsMultiplier_DinoTamed_Add[{multiplier.AttributeIndex}]={multiplier.DinoTamedAddMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedAffinityMultiplier)
                        {
                            allLines.Insert(insertionIndex++,
                                $"PerLevelStatsMultiplier_DinoTamed_Affinity[{multiplier.AttributeIndex}]={multiplier.DinoTamedAffinityMultiplier:F2}".Replace(",", "."));
                        }
                    }
                }
                else
                {
                    // Without the section header the keys are appended at the very end of the
                    // file, and no header is added for them.
                    foreach (var multiplier in statMultipliers)
                    {
                        if (multiplier.SavePlayerMultiplier)
                        {
                            allLines.Add(
                                $"PerLevelStatsMultiplier_Player[{multiplier.AttributeIndex}]={multiplier.PlayerMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoWildMultiplier)
                        {
                            allLines.Add(
                                $"PerLevelStatsMultiplier_DinoWild[{multiplier.AttributeIndex}]={multiplier.DinoWildMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedMultiplier)
                        {
                            allLines.Add(
                                $"PerLevelStatsMultiplier_DinoTamed[{multiplier.AttributeIndex}]={multiplier.DinoTamedMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedAddMultiplier)
                        {
                            allLines.Add(
                                $"PerLevelStatsMultiplier_DinoTamed_Add[{multiplier.AttributeIndex}]={multiplier.DinoTamedAddMultiplier:F2}".Replace(",", "."));
                        }
                        if (multiplier.SaveDinoTamedAffinityMultiplier)
                        {
                            allLines.Add(
                                $"PerLevelStatsMultiplier_DinoTamed_Affinity[{multiplier.AttributeIndex}]={multiplier.DinoTamedAffinityMultiplier:F2}".Replace(",", "."));
                        }
                    }
                }

                // All blank lines in the whole file are dropped before writing, including the
                // blank lines between sections.
                List<string> filteredLines = allLines.Where(line => !string.IsNullOrWhiteSpace(line)).ToList();

                // StreamWriter truncates and rewrites Game.ini in full from the filtered list.
                using (StreamWriter sw = new StreamWriter(iniFilePath))
                {
                    foreach (string line in filteredLines)
                    {
                        sw.WriteLine(line);
                    }
                }

                MessageBox.Show("PerLevelStatsMultipliers saved successfully!",
                    "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing to Game.ini file: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each row's delete button is bound to its StatMultiplierModel through DataContext.
        /// Removing the model from the ObservableCollection updates the grid, but Game.ini keeps
        /// the row until SavePerLevelPlayerStat runs.
        /// </summary>
        private void DeletePerLevelStatRow_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                var statModel = btn.DataContext as StatMultiplierModel;
                if (statModel != null)
                {
                    statMultipliers.Remove(statModel);
                }
            }
        }

        private void LoadCreatureStats()
        {
            try
            {
                // The CSV is read from the application's own folder, not from the server's folder.
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CreaturesTemplate", "CreatureStats.csv");

                if (!File.Exists(filePath))
                {
                    MessageBox.Show("The file CreatureStats.csv was not found.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                using (StreamReader sr = new StreamReader(filePath))
                {
                    sr.ReadLine();

                    int lineNumber = 1;
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        lineNumber++;
                        // Lines are split on every comma with no quote handling, so every value is
                        // taken by its position.
                        string[] columns = line.Split(',');

                        // Rows need at least 23 columns because column 22 is read; shorter rows
                        // are skipped without any message. The wild values come from columns 2, 5,
                        // 8, 11, 14, 17 and 22.
                        if (columns.Length > 22)
                        {
                            CreatureStats creature = new CreatureStats
                            {
                                Creature = columns[0],
                                HealthWild = ParseDoubleSafe(columns[2], lineNumber, "HealthWild"),
                                StaminaWild = ParseDoubleSafe(columns[5], lineNumber, "StaminaWild"),
                                OxygenWild = ParseDoubleSafe(columns[8], lineNumber, "OxygenWild"),
                                FoodWild = ParseDoubleSafe(columns[11], lineNumber, "FoodWild"),
                                WeightWild = ParseDoubleSafe(columns[14], lineNumber, "WeightWild"),
                                DamageWild = ParseDoubleSafe(columns[17], lineNumber, "DamageWild"),
                                TorpidityWild = ParseDoubleSafe(columns[22], lineNumber, "TorpidityWild")
                            };

                            // Rows are appended to whatever CreatureStatsList already holds; the
                            // list is not cleared first.
                            CreatureStatsList.Add(creature);
                        }
                    }
                }

                // "Rex" becomes the initial selection if present; otherwise SelectedCreature
                // becomes null.
                SelectedCreature = CreatureStatsList.FirstOrDefault(c => c.Creature == "Rex");

                OnPropertyChanged(nameof(CreatureStatsList));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading the CreatureStats.csv file: " + ex.Message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Blank or unparsable text becomes 0 instead of throwing, so one bad cell does not stop
        /// the load. lineNumber and fieldName do not affect the result.
        /// </summary>
        private double ParseDoubleSafe(string input, int lineNumber, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(input))
                return 0;

            // The invariant culture makes "1.5" parse as 1.5 on every machine. NumberStyles.Any
            // also accepts signs, thousands separators, currency symbols and exponents.
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                return result;

            return 0;
        }

        public List<CreatureStats> CreatureStatsList { get; set; } = new List<CreatureStats>();
        private HashSet<int> foundPlayerMultipliers = new HashSet<int>();
        private HashSet<int> foundDinoWildMultipliers = new HashSet<int>();
        private HashSet<int> foundDinoTamedMultipliers = new HashSet<int>();
        private HashSet<int> foundDinoTamedAddMultipliers = new HashSet<int>();
        private HashSet<int> foundDinoTamedAffinityMultipliers = new HashSet<int>();
        private ObservableCollection<PlayerBaseStatMultiplierModel> playerBaseStatMultiplierModels = new ObservableCollection<PlayerBaseStatMultiplierModel>();
        /// <summary>
        /// These rows feed SavePerLevelPlayerStat, and DeletePerLevelStatRow_Click removes entries
        /// from it.
        /// </summary>
        private ObservableCollection<StatMultiplierModel> statMultipliers = new ObservableCollection<StatMultiplierModel>();
        #endregion
        #region Ima /
        public ObservableCollection<ModInfo> modInfos { get; set; } = new ObservableCollection<ModInfo>();
        public ObservableCollection<NpcReplacementModel> npcReplacementModels { get; set; } = new ObservableCollection<NpcReplacementModel>();
        private readonly ObservableCollection<CraftingRequirementRowModel> craftingDataGridRowModels = new ObservableCollection<CraftingRequirementRowModel>();
        private readonly ObservableCollection<DataGridRowModel> dataGridRowModels = new ObservableCollection<DataGridRowModel>();
        private readonly ObservableCollection<ItemMaxQuantityModel> itemMaxDataGridModels = new ObservableCollection<ItemMaxQuantityModel>();
        #endregion
        #region Mod/
        public ObservableCollection<ModInfo> AvailableMods { get; set; } = new ObservableCollection<ModInfo>();
        private ObservableCollection<CreatureInfo> allCreatures = new ObservableCollection<CreatureInfo>();
        /// <summary>
        /// One HttpClient instance is kept for the whole lifetime of the tab.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();
        private readonly List<CheckBox> coreCheckBoxes = new List<CheckBox>();
        #endregion
        #region Update /
        /// <summary>
        /// With an initial and maximum count of 1, only one caller can hold this semaphore at a
        /// time.
        /// </summary>
        private SemaphoreSlim semaphoresave = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The value -1 means no server process is known; AfficherMemoireProcessus treats any id of
        /// 0 or below as no server.
        /// </summary>
        private int serverProcessId = -1;
        #endregion
        #region Graphisme/
        /// <summary>
        /// Starting at -1 means the first real working-set reading always differs from it, so the
        /// label is updated on the first tick.
        /// </summary>
        private long previousMemoryValue = -1;
        private DateTime _lastRead = DateTime.MinValue;
        #endregion
        #region Autobackup&restart/
        private int selectedDelayMinutes = 10;
        private TimeSpan updateInterval = TimeSpan.FromHours(1);
        private SemaphoreSlim semaphoresavplayerprofile = new SemaphoreSlim(1, 1);
        #endregion
        #region searchGameUserSetting/
        private List<TextBlock> foundItemsgame = new List<TextBlock>();
        private int currentIndexgame = -1;
        private readonly Dictionary<string, UIElement> iniControlDictionaryGame = new Dictionary<string, UIElement>();
        private readonly Dictionary<TextBlock, UIElement> labelControlDictionaryGame = new Dictionary<TextBlock, UIElement>();
        #endregion
        #region searchGame
        private List<TextBlock> foundItems = new List<TextBlock>();
        private int currentIndex = -1;
        /// <summary>
        /// Unlike iniControlDictionaryGame, controls here are looked up by a pair of strings
        /// instead of a single string.
        /// </summary>
        private readonly Dictionary<(string, string), UIElement> iniControlDictionary = new Dictionary<(string, string), UIElement>();
        private readonly Dictionary<TextBlock, UIElement> labelControlDictionary = new Dictionary<TextBlock, UIElement>();
        #endregion
        #region Player/
        public ObservableCollection<Player> Players { get; set; } = new ObservableCollection<Player>();
        public ObservableCollection<PlayerBackup> Backups { get; set; } = new ObservableCollection<PlayerBackup>();
        private int currentPage = 1;
        #endregion
        #region BasicRestartCode /
        private ObservableCollection<string> _times = new ObservableCollection<string>();
        private HashSet<int> AdvancednotifiedMinutes = new HashSet<int> { 30, 15, 10, 5, 4, 3, 2, 1 };
        private HashSet<int> BasicnotifiedMinutes = new HashSet<int> { 30, 15, 10, 5, 4, 3, 2, 1 };
        #endregion



        #region Memprocess /
        /// <summary>
        /// Each call creates a new timer and starts it. NettoyerGetMemoryRessources stops the
        /// timer, after which no more ticks arrive until this method runs again.
        /// </summary>
        private void ConfigurerTimerMemory()
        {
            timerMemory = new DispatcherTimer();
            timerMemory.Interval = TimeSpan.FromSeconds(10);
            timerMemory.Tick += new EventHandler(Timer_Tick);
            timerMemory.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the tick handler returns at once and the memory
            // read runs later on the dispatcher.
            AfficherMemoireProcessusAsync().ConfigureAwait(false);
        }

        private async Task AfficherMemoireProcessusAsync()
        {
            // Once the tab is disposed, no more memory reads are queued.
            if (disposed) return;
            // Background priority places the read after input and rendering work on the UI thread.
            // Awaiting the operation completes when AfficherMemoireProcessus has run.
            await this.Dispatcher.BeginInvoke(
                new Action(AfficherMemoireProcessus),
                DispatcherPriority.Background
            );
        }

        /// <summary>
        /// The result is the process's share of the memory currently in use, computed as total
        /// physical memory minus the counter's available bytes. For example, with 16 GiB total and
        /// 6 GiB available, 10 GiB is in use, and a 2 GiB working set gives 20. Any exception gives
        /// 0.
        /// </summary>
        private double ObtenirPourcentageUtilisationMemoire(long memoireProcess)
        {
            try
            {
                ci = ci ?? new ComputerInfo();
                ulong memoireTotaleSysteme = ci.TotalPhysicalMemory;
                // This counter reads "Available Bytes", so this value is free memory. It becomes 0
                // when there is no counter, and the divisor is then the full physical memory.
                long memoireUtiliseeSysteme = memoryDispoCounter != null ? Convert.ToInt64(memoryDispoCounter.NextValue()) : 0;
                long memoireUtilise = (long)memoireTotaleSysteme - memoireUtiliseeSysteme;
                return (memoireProcess / (double)memoireUtilise) * 100.0;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        private void AfficherMemoireProcessus()
        {
            // The id is copied once, so the existence check and the process lookup use the same
            // value even if serverProcessId changes meanwhile.
            var currentserverProcessId = serverProcessId;
            try
            {
                if (currentserverProcessId > 0 && ProcessExists(currentserverProcessId))
                {
                    using (Process process = Process.GetProcessById(currentserverProcessId))
                    {
                        long memoireTotaleWorkingSet = process.WorkingSet64;
                        // An unchanged working set skips the percentage calculation and the label
                        // update.
                        if (memoireTotaleWorkingSet == previousMemoryValue)
                            return;

                        previousMemoryValue = memoireTotaleWorkingSet;
                        double pourcentageUtilise = ObtenirPourcentageUtilisationMemoire(memoireTotaleWorkingSet);

                        Dispatcher.Invoke(() =>
                        {
                            // Dividing by 1024 twice in integer math gives whole megabytes; for
                            // example, 3,221,225,472 bytes shows as 3072.
                            LabelMemoire.Text = string.Format(ResourceWrapper.GetResourceString("ServerMemoryUsage"), memoireTotaleWorkingSet / 1024 / 1024, pourcentageUtilise);
                        });
                    }
                }
                else
                {
                    // With no running server the label is reset, then the counter is disposed and
                    // the timer is stopped.
                    Dispatcher.Invoke(() =>
                    {
                        LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                    });
                    NettoyerGetMemoryRessources();
                }
            }
            catch (ArgumentException)
            {
                Dispatcher.Invoke(() =>
                {
                    LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsed");
                });
                NettoyerGetMemoryRessources();
            }
            catch (Exception)
            {
                Dispatcher.Invoke(() =>
                {
                    LabelMemoire.Text = ResourceWrapper.GetResourceString("MemoryUsageError");
                });
            }
        }

        /// <summary>
        /// The counter is disposed but the field keeps its reference. The timer is only stopped, so
        /// ConfigurerTimerMemory must run to resume readings.
        /// </summary>
        private void NettoyerGetMemoryRessources()
        {
            memoryDispoCounter?.Dispose();
            timerMemory?.Stop();
        }
        #endregion
        #region saveprofil/

        /// <summary>
        /// Every handler in this region follows the same pattern: it ignores changes made before
        /// isProfileLoaded is set, then reloads the stored profile, or a new one if none is
        /// returned, changes one field and saves. Reloading each time keeps the other stored fields
        /// as they were.
        /// </summary>
        private void IpAddressComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (ipAddressComboBox.SelectedItem != null)
            {
                try
                {
                    string selectedIPAddress = ipAddressComboBox.SelectedItem.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.SelectedIPAddress = selectedIPAddress;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Ip Address to serverProfil : " + ex.Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void CultureComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (CultureComboBox.SelectedItem != null)
            {
                try
                {
                    // The saved value is the display text of the chosen ComboBoxItem.
                    string culture = (CultureComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.Culturelang = culture;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the culture to serverProfil: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void StopWarnPlayerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (StopWarnPlayerComboBox.SelectedItem != null)
            {
                try
                {
                    string time = (StopWarnPlayerComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.ManualWarnPlayerTime = time;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the culture to serverProfil: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void GBUsageToForceRestartComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (GBUsageToForceRestartComboBox.SelectedItem != null)
            {
                try
                {
                    string GBUsage = (GBUsageToForceRestartComboBox.SelectedItem as ComboBoxItem)?.Content.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.GBUsage = GBUsage;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the GBUsage to serverProfil: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void CpuPriorityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (CpuPriorityComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                try
                {
                    // Unlike the other dropdowns, the priority is stored from the item's Tag, not
                    // from its displayed Content.
                    string cpuPriority = selectedItem.Tag.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.SelectedCpuPriority = cpuPriority;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the CPU priority to serverProfil: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void MapFoldersComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFromSelectedMapFolder();
        }

        /// <summary>
        /// This saves the chosen map folder, then refills ArkFilesComboBox with the .ark files
        /// found in that folder under GetMapDirectoryPath().
        /// </summary>
        private void UpdateFromSelectedMapFolder()
        {
            if (!isProfileLoaded)
                return;
            if (MapFoldersComboBox.SelectedItem != null)
            {
                string selectedFolder = MapFoldersComboBox.SelectedItem.ToString();

                UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                profile.MapFolder = selectedFolder;
                profileManager.SaveProfile(profile, "serverProfil");

                string directoryPath = System.IO.Path.Combine(GetMapDirectoryPath(), selectedFolder);
                var directory = new DirectoryInfo(directoryPath);

                if (directory.Exists)
                {
                    FileInfo[] files = directory.GetFiles("*.ark");

                    // Clearing the items raises ArkFilesComboBox_SelectionChanged with no selected
                    // item, and that handler's null check makes it do nothing.
                    ArkFilesComboBox.Items.Clear();

                    // The pattern matches names ending in an underscore, three dot-separated
                    // number groups of 2, 2 and 4 digits, another underscore and three two-digit
                    // groups before ".ark". Files named that way are left out of the list.
                    Regex regex = new Regex(@"_\d{2}\.\d{2}\.\d{4}_\d{2}\.\d{2}\.\d{2}\.ark$");

                    foreach (var file in files)
                    {
                        // GetFiles with a three-letter extension pattern can also return files
                        // whose longer extension begins with ".ark", so the extension is compared
                        // exactly here.
                        if (file.Extension.Equals(".ark", StringComparison.OrdinalIgnoreCase) && !regex.IsMatch(file.Name))
                        {
                            ArkFilesComboBox.Items.Add(file.Name);
                        }
                    }

                    if (ArkFilesComboBox.Items.Count > 0)
                    {
                        // Selecting the first file raises ArkFilesComboBox_SelectionChanged, which
                        // stores that file as MapFile in the profile.
                        ArkFilesComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    MessageBox.Show("The directory '" + directoryPath + "' does not exist.", "Directory Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ArkFilesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (ArkFilesComboBox.SelectedItem != null)
            {
                try
                {
                    string selectedArkFile = ArkFilesComboBox.SelectedItem.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.MapFile = selectedArkFile;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Map Ark File to serverProfil : " + ex.Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void BackupIntervalComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (BackupIntervalComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                string selectedValue = selectedItem.Content.ToString();

                // The first run of digits in the item text is taken as the interval in minutes, so
                // an item reading "30 minutes" gives 30.
                var match = System.Text.RegularExpressions.Regex.Match(selectedValue, @"\d+");
                if (match.Success && int.TryParse(match.Value, out int totalMinutes))
                {
                    // The auto-save period is written 2 minutes shorter than the chosen interval,
                    // with a ".0" suffix; for example, 30 becomes "28.0".
                    int adjustedMinutes = totalMinutes - 2;
                    string adjustedMinutesFormatted = adjustedMinutes.ToString() + ".0";

                    try
                    {
                        string filePath = System.IO.Path.Combine(serverPath, "ShooterGame", "Saved", "Config", "WindowsServer", "GameUserSettings.ini");
                        var parser = new IniParser.FileIniDataParser();
                        // Duplicate keys are accepted, and a later duplicate replaces an earlier
                        // one, so reading does not fail on repeated keys.
                        parser.Parser.Configuration.AllowDuplicateKeys = true;
                        parser.Parser.Configuration.OverrideDuplicateKeys = true;
                        // An empty spacer writes lines as "key=value" with no spaces around the
                        // equals sign.
                        parser.Parser.Configuration.AssigmentSpacer = "";
                        var data = parser.ReadFile(filePath);
                        data["ServerSettings"]["AutoSavePeriodMinutes"] = adjustedMinutesFormatted;
                        parser.WriteFile(filePath, data);
                        // The settings view is reloaded so that it shows the value just written to
                        // the file.
                        Reload_Click(null, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occurred while processing the GameUserSettings.ini file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // The profile is saved in its own try block, so the interval is stored even
                    // when the INI update failed.
                    try
                    {
                        UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                        profile.BackupInterval = selectedValue;
                        profileManager.SaveProfile(profile, "serverProfil");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occurred while saving Backup Interval: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Please select a backup interval.");
                }
            }
        }
        private void BackupfilesToKeepComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (BackupfilesToKeepComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                try
                {
                    // int.Parse throws on non-numeric text; the catch reports that, and neither
                    // the dashboard nor the profile is changed.
                    int selectedValue = int.Parse(selectedItem.Content.ToString());
                    // The dashboard's backup count is updated before the profile is saved.
                    DashboardCtrl.NumberBackups.Text = selectedValue.ToString();

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.BackupFilesToKeep = selectedValue;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Backup File To Keep to serverProfil : " + ex.Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }
        private void BackupPlayerProfilefilesToKeepComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (BackupPlayerProfileFilesToKeepComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                try
                {
                    int selectedValue = int.Parse(selectedItem.Content.ToString());

                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.BackupPlayerProfileFilesToKeep = selectedValue;
                    profileManager.SaveProfile(profile, "serverProfil");

                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Backup File To Keep to serverProfil : " + ex.Message, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }
        private void TimerIntervalComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isProfileLoaded)
                return;

            if (TimerIntervalComboBox.SelectedItem is ComboBoxItem selectedItem)
            {
                try
                {
                    // The Tag holds the interval in milliseconds, as TimeSpan.FromMilliseconds
                    // below shows; a Tag of 3600000 gives one hour.
                    int timerValue = Convert.ToInt32(selectedItem.Tag);
                    UserProfile profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.TimerInterval = timerValue;
                    profileManager.SaveProfile(profile, "serverProfil");

                    // A running countdown is stopped and started again through
                    // ConfigureAndStartTimer. Otherwise the shown remaining time is reset to the
                    // full new interval.
                    if (isTimeBasicrestartrRunning)
                    {
                        timerBasicrestart.Stop();
                        ConfigureAndStartTimer();
                    }
                    else
                    {
                        timeRemainingBasicrestart = TimeSpan.FromMilliseconds(timerValue);
                        UpdateTimerDisplay();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the Timer Interval: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion
    }
}
