/*
 * Exposes a server tab's state, its start/stop/update actions and its RCON-style commands to
 * callers outside the tab.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ASADedicatedManager
{
    /// <summary>
    /// What MainWindow, the REST API and the Discord bot call on a server tab.
    /// </summary>
    public interface IServerTab
    {
        string ProfileName { get; }
        bool IsServerRunning { get; }
        bool IsServerStarting { get; }
        /// <summary>
        /// Callers set these flags just before a start or update call and clear them in a finally
        /// block.
        /// </summary>
        bool IsDiscordBotStartCommand { get; set; }
        bool IsDiscordBotUpdateCommand { get; set; }
        bool isPremium { get; }
        string GetServerVersion();
        Task Automatic_LaunchServer();
        Task StopServerMethodeAsync();
        Task SimpleShutdownOrRestartServer();
        Task<List<ServerTab.Player>> GetPlayersListAsync();
        /// <summary>
        /// The Discord bot passes true.
        /// </summary>
        Task DestroyWildDinos(bool isFromBot = false);
        Task SaveWorld();
        Task PerformFullBackupAsync();
        Task SendRconMessageFromBotAsync(string message);
    }
}
