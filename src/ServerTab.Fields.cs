using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using ASATools;
using Microsoft.VisualBasic.Devices;

namespace ASADedicatedManager
{
    /// <summary>
    /// The state of a server tab that the other parts share.
    /// </summary>
    public partial class ServerTab
    {
        // The profile this tab was opened for, and the dedicated server folder every path is built from.
        private Profile currentProfile;
        private string serverPath;
        private ProfileManager profileManager;
        // The program's folder, where older versions kept steamcmd.
        private readonly string rootPath = AppDomain.CurrentDomain.BaseDirectory;
        // The mod search cannot page past this many results.
        private const int maxIndex = 10000;
        private CreatureStats selectedCreature;
        private bool disposed;

        // RCON and the server settings read from GameUserSettings.ini.
        private RconManager _rconManager;
        private bool rconEnabled;
        private string rconPortValue;
        private string rconPassword;
        private string port;
        private string queryPort;
        private string sessionName;
        private string maxPlayers;

        // The server process and its logs.
        private Process serverProcess;
        private DateTime serverStartTime;
        private string _logFilePath;
        private FileSystemWatcher _logWatcher;
        private FileSystemWatcher logFileWatcher;
        private FileSystemWatcher crashLogFileWatcher;
        private long lastFilePosition;
        private long lastCrashFilePosition;
        private System.Threading.Timer _processCheckTimer;
        private ComputerInfo ci;
        private PerformanceCounter memoryDispoCounter;
        private CancellationTokenSource monitoringCancellationTokenSource;

        // Timers.
        private System.Threading.Timer destroyDinosTimer;
        private System.Threading.Timer destroyDinosTimersaveTimer;
        private System.Threading.Timer serverMonitorTimer;
        private System.Threading.Timer updateTimer;
        private DispatcherTimer backupTimer;
        private DispatcherTimer labelUpdateTimer;
        private DispatcherTimer countdownTimer;
        private DispatcherTimer rconTimer;
        private DispatcherTimer timerstartserver;
        private DispatcherTimer timerMemory;
        private DispatcherTimer uiUpdateTimer;
        private DispatcherTimer updateTimerrdestroydinos;
        private TimeSpan destroyDinosinterval;
        private DateTime destroyDinoslastExecutionTime;
        private DateTime? nextShutdownTime;
        private DateTime nextUpdateTime;

        // Flags.
        private bool isProfileLoaded;
        private bool isServerRunning;
        private bool isServerStarting;
        private bool _isPremiumTabEnabled;
        private bool _isPremiumOptionEnabled;
        private bool isUpdating;
        private bool isUpdateInProgress;
        private bool isChekingInProgress;
        private bool isChecking;
        private bool isMonitoring;
        private bool isServerShuttingDown;
        private bool isServerShutdownIntentional;
        private bool isServerStartupComplete;
        private bool isBackupInProgress;
        private bool isCrashDetectionRestart;
        private bool isLaunchButtonClicked;
        private bool isRestartButtonClicked;
        private bool semaphoreacquired;
        private bool wasAutomaticShutdown;
        private bool _isCancellationRequested;

        // Item catalogues of the Game.ini grids.
        private List<ItemClassInfo> comboBoxData;
        private ObservableCollection<ItemClassInfoItemMax> comboBoxDataItemMax;
    }
}
