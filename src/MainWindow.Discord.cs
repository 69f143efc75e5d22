using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ASADedicatedManager.Properties;
using Discord;
using Discord.WebSocket;

namespace ASADedicatedManager
{
    /// <summary>
    /// The Discord bot: it takes commands from the saved user in the saved channel, runs them on
    /// the open server tabs and tells the channel when a server runs or stops.
    /// </summary>
    public partial class MainWindow
    {
        private static string botLogFilePath => Path.Combine(appDataPath, "botLogs.txt");
        private static readonly object botLogLock = new object();

        private const string BotHelpText = @"Available commands:
!help - Show available commands
!list - List available profiles
!start <ProfileName> - Start a specific profile
!stop <ProfileName> - Stop a specific profile
!update <ProfileName> - Stop a specific profile immediately, update it and restart it
!status - Show the status of all servers
!players <ProfileName> - List all players connected to the server
!destroy <ProfileName> - Remove all untamed creatures on the map
!saveworld <ProfileName> - Save a specific profile
!fullbackup <ProfileName> - Perform a full backup with a zip for a specific profile
!rcon <ProfileName> <Message> - Send an in-game chat message: !rcon MyServerProfile Hello players
Max 450 characters. Only a-z, A-Z, 0-9, spaces and ? @ ! % $ . , / \ : < > * - + [ ] { } ' "" | &";

        /// <summary>
        /// The characters DiscordWindow allows in a !rcon message, at most 450 of them.
        /// </summary>
        private static readonly Regex BotRconMessageRegex = new Regex(@"^[a-zA-Z0-9 ?@!%$.,/\\:<>*\-+\[\]{}'""|&]{1,450}$");

        private DiscordSocketClient discordClient;

        /// <summary>
        /// The open DiscordWindow, which shows the bot log as it comes; null when it is closed.
        /// </summary>
        private DiscordWindow discordWindow;

        /// <summary>
        /// The last state ("running", "starting", "stopped") told for each profile, so the channel
        /// hears only of real changes.
        /// </summary>
        private readonly Dictionary<string, string> lastBotServerStates = new Dictionary<string, string>();

        private void DiscordBotMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            discordWindow = new DiscordWindow(this) { Owner = this };
            discordWindow.ShowDialog();
            discordWindow = null;
        }

        /// <summary>
        /// Logs the bot in with the saved token. Does nothing while the bot runs: DiscordWindow
        /// calls this again when it opens with the bot active.
        /// </summary>
        public async Task StartBotAsync()
        {
            if (discordClient != null)
            {
                return;
            }
            var client = new DiscordSocketClient(new DiscordSocketConfig
            {
                GatewayIntents = GatewayIntents.Guilds | GatewayIntents.GuildMessages | GatewayIntents.MessageContent
            });
            client.Log += logMessage =>
            {
                AddBotLog(logMessage.ToString());
                return Task.CompletedTask;
            };
            client.MessageReceived += message =>
            {
                // A command can run for minutes (an update), so it does not hold up the gateway.
                _ = HandleBotMessageAsync(message);
                return Task.CompletedTask;
            };
            discordClient = client;
            try
            {
                await client.LoginAsync(TokenType.Bot, Settings.Default.botToken);
                await client.StartAsync();
                AddBotLog("Discord bot started.");
            }
            catch (Exception ex)
            {
                AddBotLog("Discord bot failed to start: " + ex.Message);
                if (discordClient == client)
                {
                    discordClient = null;
                }
                client.Dispose();
            }
        }

        public async Task StopBotAsync()
        {
            var client = discordClient;
            if (client == null)
            {
                return;
            }
            discordClient = null;
            try
            {
                await client.StopAsync();
                await client.LogoutAsync();
                AddBotLog("Discord bot stopped.");
            }
            catch (Exception ex)
            {
                AddBotLog("Discord bot failed to stop: " + ex.Message);
            }
            client.Dispose();
        }

        /// <summary>
        /// Appends a timestamped line to botLogs.txt, which DiscordWindow shows when it opens.
        /// </summary>
        public void AddLogToFile(string message)
        {
            try
            {
                // The bot logs from its own threads, so lines are written one at a time.
                lock (botLogLock)
                {
                    Directory.CreateDirectory(appDataPath);
                    File.AppendAllText(botLogFilePath, $"{DateTime.Now}: {message}{Environment.NewLine}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("MainWindow: bot log write failed: " + ex.Message);
            }
        }

        /// <summary>
        /// A bot log line goes to the open DiscordWindow, which also writes it to the file, or
        /// else to the file alone.
        /// </summary>
        private void AddBotLog(string message)
        {
            var window = discordWindow;
            if (window != null && !window.IsClosing)
            {
                window.AddLog(message);
            }
            else
            {
                AddLogToFile(message);
            }
        }

        /// <summary>
        /// Answers a command only when it comes from the saved user in the saved channel.
        /// </summary>
        private async Task HandleBotMessageAsync(SocketMessage message)
        {
            if (message.Author.Id.ToString() != Settings.Default.discordUserId
                || message.Channel.Id != Settings.Default.discordChannelId
                || !message.Content.StartsWith("!"))
            {
                return;
            }
            AddBotLog($"Command from {message.Author.Username}: {message.Content}");
            IMessageChannel channel = message.Channel;
            string[] parts = message.Content.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            try
            {
                switch (command)
                {
                    case "!help":
                        await SendBotMessageAsync(channel, BotHelpText);
                        break;
                    case "!list":
                        var profileNames = await Dispatcher.InvokeAsync(() => ServerTabs.Select(tab => tab.ProfileName).ToList());
                        await SendBotMessageAsync(channel, profileNames.Count == 0 ? "No profile is open." : "Open profiles:\n" + string.Join("\n", profileNames));
                        break;
                    case "!status":
                        var statusLines = await Dispatcher.InvokeAsync(() => ServerTabs.Select(tab =>
                        {
                            IServerTab serverTab = tab;
                            return $"{GetBotServerStateEmoji(serverTab)} {serverTab.ProfileName}: {GetBotServerState(serverTab)}, version {serverTab.GetServerVersion()}";
                        }).ToList());
                        await SendBotMessageAsync(channel, statusLines.Count == 0 ? "No profile is open." : string.Join("\n", statusLines));
                        break;
                    case "!start":
                        await RunOnServerTabAsync(channel, argument, $"Starting {argument}...", async serverTab =>
                        {
                            serverTab.IsDiscordBotStartCommand = true;
                            try
                            {
                                await serverTab.Automatic_LaunchServer();
                            }
                            finally
                            {
                                serverTab.IsDiscordBotStartCommand = false;
                            }
                            return $"Server {serverTab.ProfileName} launched.";
                        });
                        break;
                    case "!stop":
                        await RunOnServerTabAsync(channel, argument, $"Stopping {argument}...", async serverTab =>
                        {
                            await serverTab.StopServerMethodeAsync();
                            return $"Stop of {serverTab.ProfileName} done.";
                        });
                        break;
                    case "!update":
                        await RunOnServerTabAsync(channel, argument, $"Updating {argument}...", async serverTab =>
                        {
                            // Update is a premium button on the tab, so without premium the tab is
                            // left alone.
                            if (!serverTab.isPremium)
                            {
                                return $"{serverTab.ProfileName} was left alone, because updating needs a premium account.";
                            }
                            serverTab.IsDiscordBotUpdateCommand = true;
                            try
                            {
                                await serverTab.SimpleShutdownOrRestartServer();
                            }
                            finally
                            {
                                serverTab.IsDiscordBotUpdateCommand = false;
                            }
                            return $"Update and restart of {serverTab.ProfileName} done.";
                        });
                        break;
                    case "!players":
                        await RunOnServerTabAsync(channel, argument, null, async serverTab =>
                        {
                            var players = await serverTab.GetPlayersListAsync();
                            return players.Count == 0
                                ? $"No player is connected to {serverTab.ProfileName}."
                                : $"Players on {serverTab.ProfileName} ({players.Count}):\n" + string.Join("\n", players.Select(player => $"{player.Name} ({player.ID})"));
                        });
                        break;
                    case "!destroy":
                        await RunOnServerTabAsync(channel, argument, $"Destroying wild dinos on {argument}...", async serverTab =>
                        {
                            await serverTab.DestroyWildDinos(true);
                            return $"Destroy wild dinos on {serverTab.ProfileName} done.";
                        });
                        break;
                    case "!saveworld":
                        await RunOnServerTabAsync(channel, argument, null, async serverTab =>
                        {
                            await serverTab.SaveWorld();
                            return $"World saved for {serverTab.ProfileName}.";
                        });
                        break;
                    case "!fullbackup":
                        await RunOnServerTabAsync(channel, argument, $"Full backup of {argument} in progress...", async serverTab =>
                        {
                            await serverTab.PerformFullBackupAsync();
                            return $"Full backup completed for {serverTab.ProfileName}.";
                        });
                        break;
                    case "!rcon":
                        string[] rconParts = argument.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        string rconMessage = rconParts.Length > 1 ? rconParts[1].Trim() : string.Empty;
                        if (!BotRconMessageRegex.IsMatch(rconMessage))
                        {
                            await SendBotMessageAsync(channel, "Usage: !rcon <ProfileName> <Message>. Max 450 characters. Only a-z, A-Z, 0-9, spaces and ? @ ! % $ . , / \\ : < > * - + [ ] { } ' \" | &");
                            break;
                        }
                        await RunOnServerTabAsync(channel, rconParts[0], null, async serverTab =>
                        {
                            await serverTab.SendRconMessageFromBotAsync(rconMessage);
                            return $"RCON message sent to {serverTab.ProfileName}.";
                        });
                        break;
                    default:
                        await SendBotMessageAsync(channel, "Unknown command, type !help.");
                        break;
                }
            }
            catch (Exception ex)
            {
                AddBotLog($"Command {message.Content} failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Finds the open tab of the profile, runs the action on it on the UI thread and answers
        /// the channel with its text or the error; pendingText, when given, is sent first.
        /// </summary>
        private async Task RunOnServerTabAsync(IMessageChannel channel, string profileName, string pendingText, Func<IServerTab, Task<string>> action)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                await SendBotMessageAsync(channel, "Please give a profile name, type !help.");
                return;
            }
            IServerTab serverTab = await Dispatcher.InvokeAsync(() =>
                ServerTabs.Find(tab => string.Equals(tab.ProfileName, profileName, StringComparison.OrdinalIgnoreCase)));
            if (serverTab == null)
            {
                await SendBotMessageAsync(channel, $"Profile {profileName} is not open.");
                return;
            }
            if (pendingText != null)
            {
                await SendBotMessageAsync(channel, pendingText);
            }
            string answer;
            try
            {
                answer = await await Dispatcher.InvokeAsync(() => action(serverTab));
            }
            catch (Exception ex)
            {
                AddBotLog($"{profileName}: {ex.Message}");
                answer = $"Error on {profileName}: {ex.Message}";
            }
            await SendBotMessageAsync(channel, answer);
        }

        /// <summary>
        /// Discord takes at most 2000 characters a message, so a long answer goes out in several,
        /// cut at line ends.
        /// </summary>
        private static async Task SendBotMessageAsync(IMessageChannel channel, string text)
        {
            var part = new StringBuilder();
            foreach (string line in text.Split('\n'))
            {
                if (part.Length + line.Length + 1 > 2000)
                {
                    await channel.SendMessageAsync(part.ToString());
                    part.Clear();
                }
                part.Append(line).Append('\n');
            }
            await channel.SendMessageAsync(part.ToString());
        }

        private static string GetBotServerState(IServerTab serverTab)
        {
            return serverTab.IsServerRunning ? "running" : serverTab.IsServerStarting ? "starting" : "stopped";
        }

        private static string GetBotServerStateEmoji(IServerTab serverTab)
        {
            return serverTab.IsServerRunning ? "🟢" : serverTab.IsServerStarting ? "🟡" : "🔴";
        }

        /// <summary>
        /// Called on the UI thread on each status change of a tab: when its server has come to
        /// run or to stop, the channel is told, if the bot is connected.
        /// </summary>
        private async Task NotifyBotOfServerStatusAsync(IServerTab serverTab)
        {
            string profileName = serverTab.ProfileName ?? string.Empty;
            string state = GetBotServerState(serverTab);
            // A tab starts stopped, so "stopped" is the state before the first change.
            if (!lastBotServerStates.TryGetValue(profileName, out string lastState))
            {
                lastState = "stopped";
            }
            lastBotServerStates[profileName] = state;
            if (state == lastState || state == "starting")
            {
                return;
            }
            var client = discordClient;
            if (client == null || client.ConnectionState != ConnectionState.Connected)
            {
                return;
            }
            try
            {
                if (client.GetChannel(Settings.Default.discordChannelId) is IMessageChannel channel)
                {
                    await channel.SendMessageAsync($"{GetBotServerStateEmoji(serverTab)} Server {profileName} is {state}.");
                }
            }
            catch (Exception ex)
            {
                AddBotLog($"Status notice for {profileName} failed: {ex.Message}");
            }
        }
    }
}
