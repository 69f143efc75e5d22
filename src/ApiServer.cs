/*
 * Runs an HTTP or HTTPS control API inside the desktop manager so remote clients can query and
 * drive the server profiles that MainWindow holds. Start binds a certificate for https addresses,
 * starts the HttpListener, opens the /ui page in the default browser and launches a background
 * accept loop; Stop ends that loop by stopping and closing the listener. Each request goes through
 * ProcessRequest, which lowercases the path, checks a bearer token with the per-instance token
 * manager unless the path is public, then dispatches to one handler. Profile handlers find the
 * matching tab through the MainWindow dispatcher, act on it and answer through WriteResponseAsync,
 * and ProcessRequest closes every response afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Text;
using System.Windows;
using Newtonsoft.Json;

namespace ASADedicatedManager
{
    /// <summary>
    /// One instance owns one listener and one token manager, and it reaches MainWindow's ServerTabs
    /// only through that window's Dispatcher so the list is read on the UI thread.
    /// </summary>
    public class ApiServer
    {
        /// <summary>
        /// Created once in the constructor with a single prefix. Stop closes it, and a closed
        /// HttpListener cannot be started again, so this instance listens at most once.
        /// </summary>
        private readonly HttpListener _listener;
        // Variables para guardar los defaults del config
        private string _baseUrl;
        private string _listeningUrl;
        // Hacemos ApiServerTokenManager una instancia no estática para que cada ApiServer tenga su propio manejador de tokens.
        private readonly ApiServerTokenManager _tokenManager;

        /// <summary>
        /// Every profile handler depends on this window: ServerTabs and CollectGusIniPaths are
        /// reached only through its Dispatcher.
        /// </summary>
        private readonly MainWindow _mainWindow;
        private readonly string ConfigFilePath;
        /// <summary>
        /// Matched by prefix in ProcessRequest, so any path beginning with one of these, such as
        /// "/ui/app.js", skips the token check. "/favicon.ico" skips it too but falls to the 404
        /// handler, because no route serves it.
        /// </summary>
        private readonly string[] _publicEndpoints = { "/help", "/ui", "/config", "/favicon.ico" };
        // The application id netsh records with the https certificate binding.
        private const string CertificateAppId = "87371685-6706-46ee-bdef-32786cd1246c";

        /// <summary>Whether the listener runs.</summary>
        public bool IsListening => _listener.IsListening;

        /// <summary>The tokens this server accepts; MainWindow shows and renews them.</summary>
        public ApiServerTokenManager TokenManager => _tokenManager;

        /// <summary>
        /// Only records settings and registers the prefix; nothing listens until Start.
        /// HttpListener requires a prefix ending in "/", so a ListeningUrl without one makes
        /// Prefixes.Add throw here.
        /// </summary>
        public ApiServer(ApiConfig config, MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            // Inicializamos el manejador de tokens por instancia
            _tokenManager = new ApiServerTokenManager();

            // Ruta de configuración (se puede reusar config.json)
            ConfigFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager", "config.json");
            // Both URLs are copied once, so later changes to the config object don't reach this
            // instance.
            _listeningUrl = config.ListeningUrl;
            _baseUrl = config.BaseUrl;

            _listener = new HttpListener();
            _listener.Prefixes.Add(_listeningUrl);
        }

        /// <summary>
        /// Does nothing if the listener already runs. Every failure in the setup below, including
        /// certificate creation or binding, is caught, logged and shown in a message box, so
        /// callers get no exception and must read IsListening to learn whether it started.
        /// </summary>
        public void Start()
        {
            if (_listener.IsListening) return;

            try
            {
                // An https address needs the self-signed certificate bound to its port first.
                if (_listeningUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    var certificate = CertificateManager.GetOrCreateCertificate();
                    CertificateManager.BindCertificateToPort(CertificateManager.GetCertificateThumbprint(certificate), $"0.0.0.0:{GetPortFromBaseUrl(_baseUrl)}", CertificateAppId);
                }

                // An HttpListenerException from this call lands in the first catch, and the
                // browser and accept loop below are then never started.
                _listener.Start();
                Console.WriteLine($"API Server started at {_listeningUrl}");

                string LOCAL_URL = _baseUrl.TrimEnd('/') + "/ui";
                Console.WriteLine($"API Server LOCAL_URL {LOCAL_URL}");
                // Iniciar el navegador en modo dedicado para el API
                try
                {
                    // UseShellExecute hands the URL to the shell, which opens it in the default
                    // browser. A failure here is only logged, and the accept loop still starts.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = LOCAL_URL,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to open the browser: {ex.Message}");
                }

                // Iniciar el ciclo de escucha de peticiones
                Task.Run(() => HandleIncomingConnections());
            }
            catch (HttpListenerException httpEx)
            {
                // Raised by HttpListener itself. The listener stays stopped and the message is
                // shown to the user.
                Console.WriteLine($"HttpListenerException: {httpEx.Message}");
                System.Windows.MessageBox.Show($"Failed to start API server: {httpEx.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // Catches everything else, including certificate errors from the https branch.
                Console.WriteLine($"Exception starting API server: {ex.Message}");
                System.Windows.MessageBox.Show($"Failed to start API server: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Does nothing if the listener isn't running. Stop makes the pending GetContextAsync in
        /// the accept loop fail, which ends the loop. Close then releases the listener for good, so
        /// a later Start on this instance ends in its error message box.
        /// </summary>
        public void Stop()
        {
            if (!_listener.IsListening) return;

            try
            {
                _listener.Stop();
                _listener.Close();
                Console.WriteLine("API Server stopped.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error stopping API server: {ex.Message}");
                System.Windows.MessageBox.Show($"Error stopping API server: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Helper Methods

        /// <summary>
        /// Obtiene el puerto a partir de BaseApiUrl.
        /// Si BaseApiUrl es "http://localhost:5000/", devuelve 5000.
        /// </summary>
        private int GetPortFromBaseUrl(string baseUrl)
        {
            try
            {
                Uri uri = new Uri(baseUrl);
                return uri.Port;
            }
            catch
            {
                return 5000; // puerto por defecto
            }
        }
        #endregion

        /// <summary>
        /// Accept loop, run on a thread-pool thread by Start. Each context is handed to
        /// ProcessRequest without awaiting, so requests run concurrently and a slow handler doesn't
        /// hold up the next accept.
        /// </summary>
        private async Task HandleIncomingConnections()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = await _listener.GetContextAsync();
                    // The discarded task handles handler errors itself: ProcessRequest catches
                    // them and closes the response in its finally block.
                    _ = ProcessRequest(context);
                }
                catch (HttpListenerException)
                {
                    // Stop interrupts the pending accept with this exception, and breaking here
                    // ends the loop instead of retrying on a stopped listener.
                    break; // Se detiene el listener
                }
                catch (Exception ex)
                {
                    // Logged and retried. If the failure came from a closed listener, IsListening
                    // is now false and the loop ends.
                    Console.WriteLine($"Error handling incoming connections: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Authenticates, routes and closes the response. The path comes from AbsolutePath and is
        /// lowercased, so "/Status?x=1" routes to "/status" and the query string plays no part.
        /// </summary>
        private async Task ProcessRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;

            try
            {
                string path = request.Url.AbsolutePath.ToLower();
                // Only the path is logged; the token itself is never written to the console.
                Console.WriteLine($"Request received: {path}");

                // Definir los endpoints que requieren autenticación
                bool requiresAuth = true;

                // La ruta "/list-tokens" siempre requiere autenticación
                if (path == "/list-tokens" && !_tokenManager.HasTokens())
                {
                    requiresAuth = true;
                }
                // Si la ruta es pública, no se requiere autenticación
                else if (path != "/list-tokens" && _publicEndpoints.Any(publicPath => path.StartsWith(publicPath)))
                {
                    // Reached only for paths other than "/list-tokens" that start with a public
                    // entry. "/list-tokens" never reaches this branch, so it needs a token whether
                    // or not any tokens exist.
                    requiresAuth = false;
                }

                // Every non-public path, unknown ones included, needs a valid token before
                // routing, so an unauthenticated caller gets 401 rather than 404 for a path that
                // doesn't exist.
                if (requiresAuth)
                {
                    // Verificar si el token está presente en el header
                    string authHeader = request.Headers["Authorization"];
                    // The prefix check is case-sensitive and expects exactly "Bearer " with one
                    // space, so "bearer abc" or a bare "Bearer" is rejected with 401 before the
                    // token manager is asked.
                    if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Bearer "))
                    {
                        Console.WriteLine("Authorization header missing or invalid format.");
                        response.StatusCode = (int)HttpStatusCode.Unauthorized;
                        await WriteResponseAsync(response, "Unauthorized", "text/plain");
                        return;
                    }
                
                    // Strips the scheme and the surrounding whitespace: "Bearer  abc " gives
                    // "abc".
                    string clientToken = authHeader.Substring("Bearer ".Length).Trim();
                    Console.WriteLine("Validating token.");
                
                    // Usar la instancia para validar el token
                    bool isValid = _tokenManager.ValidateToken(clientToken);
                
                    if (isValid)
                    {
                        Console.WriteLine("Token is valid.");
                    }
                    else
                    {
                        Console.WriteLine("Token is invalid.");
                        // StatusCode is set before WriteResponseAsync because the first write
                        // sends the headers.
                        response.StatusCode = (int)HttpStatusCode.Unauthorized;
                        await WriteResponseAsync(response, "Invalid token", "text/plain");
                        return;
                    }
                
                }


                // Exact match on the lowercased path. The HTTP method is never checked, so the
                // body-reading routes parse a JSON profileName from whatever body arrives.
                switch (path)
                {
                    // "/server-status" and "/status" are not in the public list, so both need a
                    // token.
                    case "/server-status":
                        await HandleServerStatus(response);
                        break;
                    case "/status":
                        await HandleStatus(response);
                        break;
                    case "/profiles":
                        await HandleGetProfiles(response);
                        break;
                    case "/start":
                        await HandleStartServer(request, response);
                        break;
                    case "/stop":
                        await HandleStopServer(request, response);
                        break;
                    case "/players":
                        await HandleGetPlayers(request, response);
                        break;
                    case "/rcon":
                        await HandleSendRcon(request, response);
                        break;
                    case "/saveworld":
                        await HandleSaveWorld(request, response);
                        break;
                    case "/fullbackup":
                        await HandleFullBackup(request, response);
                        break;
                    case "/update":
                        await HandleUpdateServer(request, response);
                        break;
                    case "/destroy":
                        await HandleDestroyDinos(request, response);
                        break;
                    // "/config" is also in the public list, so it answers without a token.
                    case "/config":
                        await HandleConfig(response);
                        break;
                    case "/list-tokens":
                        await HandleListTokens(request, response);
                        break;
                    

                    // -------------------------------------------------------
                    // HELP Y UI
                    // -------------------------------------------------------
                    case "/help":
                        await HandleHelp(response);
                        break;
                    case "/ui":
                        await HandleUi(response);
                        break;

                    // Only paths that passed authentication or matched a public prefix arrive
                    // here.
                    default:
                        await HandleNotFound(response);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions that escape a handler. In most profile handlers this includes
                // a body that isn't JSON, and an empty body, where reading profileName from the
                // null parse result throws. The caller then gets a plain 500.
                Console.WriteLine($"Error processing request: {ex.Message}");
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                byte[] errorBytes = Encoding.UTF8.GetBytes("Internal Server Error");
                await response.OutputStream.WriteAsync(errorBytes, 0, errorBytes.Length);
            }
            finally
            {
                // Closing the output stream ends the response. No handler closes it itself; they
                // all rely on this.
                response.OutputStream.Close();
            }
        }

        /// <summary>
        /// Answers {"message":"API is running"} without touching MainWindow or its dispatcher.
        /// </summary>
        private async Task HandleStatus(HttpListenerResponse response)
        {
            string json = JsonConvert.SerializeObject(new { message = "API is running" });
            await WriteResponseAsync(response, json, "application/json");
        }

        /// <summary>
        /// Asks MainWindow for its profile list on the UI thread, then maps each named tuple to
        /// ProfileInfo. Serialized directly, a value tuple comes out with Item1 and Item2 keys
        /// instead of the ProfileInfo property names.
        /// </summary>
        private async Task HandleGetProfiles(HttpListenerResponse response)
        {
            try
            {
                Console.WriteLine("Handling /profiles request.");

                MainWindow mainWindow = _mainWindow;

                // Invocar CollectGusIniPaths en el hilo de la UI
                var rawProfiles = await mainWindow.Dispatcher.InvokeAsync(() =>
                {
                    Console.WriteLine("Calling CollectGusIniPaths on UI thread.");
                    return mainWindow.CollectGusIniPaths();
                });

                Console.WriteLine($"Collected profiles: {JsonConvert.SerializeObject(rawProfiles)}");

                // Mapear las tuplas a objetos ProfileInfo antes de serializar
                var profiles = rawProfiles.Select(p => new ProfileInfo
                {
                    ProfileName = p.profileName,
                    FilePath = p.filePath
                }).ToList();

                Console.WriteLine($"Mapped profiles: {JsonConvert.SerializeObject(profiles)}");

                // Serializar y enviar la respuesta
                string json = JsonConvert.SerializeObject(profiles);
                await WriteResponseAsync(response, json, "application/json");
                Console.WriteLine("Responded with profiles successfully.");
            }
            catch (Exception ex)
            {
                // Answers 500 in plain text; the stack trace goes only to the console.
                Console.WriteLine($"Error in HandleGetProfiles: {ex.Message}");
                Console.WriteLine($"Stack Trace: {ex.StackTrace}");
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await WriteResponseAsync(response, "Internal Server Error", "text/plain");
            }
        }

        /// <summary>
        /// The body is read and parsed outside the try, so malformed or empty JSON surfaces in
        /// ProcessRequest as a plain 500. The launch is queued on the dispatcher without awaiting,
        /// so the reply goes out before the server starts, and launch errors are only logged.
        /// </summary>
        private async Task HandleStartServer(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                var body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                // A missing profileName key yields null, which matches no tab and ends in 404.
                string profileName = data.profileName;
                Console.WriteLine($"Received /start request for profile: {profileName}");

                MainWindow mainWindow = _mainWindow;

                try
                {
                    // Find returns the first tab whose name matches ignoring case, or null.
                    // Running it inside InvokeAsync keeps the list read on the UI thread.
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        // With an async lambda the dispatcher operation finishes at the lambda's
                        // first await, and the operation is discarded anyway, so nothing here
                        // waits for the launch to end.
                        _ = mainWindow.Dispatcher.InvokeAsync(async () =>
                        {
                            try
                            {
                                await serverTab.Automatic_LaunchServer();
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error in Automatic_LaunchServer: {ex.Message}");
                            }
                        });

                        string successJson = JsonConvert.SerializeObject(new { success = $"Command to start Server {profileName} launched Please check the status (it is not checked automatically)." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        Console.WriteLine($"ServerTab not found for profile: {profileName}");
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleStartServer: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }


        /// <summary>
        /// Same body parsing and lookup as /start. Automatic_StopServer is awaited on the request
        /// thread rather than through the dispatcher, and the reply goes out only after it
        /// finishes. Its exceptions become a 500 carrying the exception message.
        /// </summary>
        private async Task HandleStopServer(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        await serverTab.Automatic_StopServer();

                        string successJson = JsonConvert.SerializeObject(new { success = $"Server {profileName} stopped." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleStopServer: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        /// <summary>
        /// Same lookup pattern. GetPlayersListAsync is awaited on the request thread, and its
        /// result is wrapped as {"players": ...}.
        /// </summary>
        private async Task HandleGetPlayers(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        var playersList = await serverTab.GetPlayersListAsync();
                        // Convertir la lista interna en la propiedad "players"
                        string json = JsonConvert.SerializeObject(new { players = playersList });
                        await WriteResponseAsync(response, json, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleGetPlayers: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        /// <summary>
        /// Reads both profileName and message from the body. The message is passed unchanged to the
        /// tab, and a missing message key passes null.
        /// </summary>
        private async Task HandleSendRcon(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;
                string message = data.message;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        await serverTab.SendRconMessageFromBotAsync(message);

                        string successJson = JsonConvert.SerializeObject(new { success = $"RCON message sent to {profileName}." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleSendRcon: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        /// <summary>
        /// Awaits the tab's world save before answering, so the success reply means SaveWorld
        /// returned without throwing.
        /// </summary>
        private async Task HandleSaveWorld(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        await serverTab.SaveWorld();

                        string successJson = JsonConvert.SerializeObject(new { success = $"World saved for {profileName}." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleSaveWorld: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        /// <summary>
        /// The request stays open for the whole backup, because the reply is written only after
        /// PerformFullBackupAsync completes.
        /// </summary>
        private async Task HandleFullBackup(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        await serverTab.PerformFullBackupAsync();

                        string successJson = JsonConvert.SerializeObject(new { success = $"Full backup completed for {profileName}." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleFullBackup: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        /// <summary>
        /// Unlike the other profile handlers, this one parses defensively: malformed JSON and a
        /// missing or blank profileName both answer 400, and every reply here is JSON with a
        /// success or error key instead of plain text.
        /// </summary>
        private async Task HandleUpdateServer(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string requestBody = await reader.ReadToEndAsync();
                dynamic data;
                try
                {
                    data = JsonConvert.DeserializeObject(requestBody);
                }
                catch (JsonException)
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    string invalidJsonResponse = JsonConvert.SerializeObject(new { error = "Invalid JSON format." });
                    await WriteResponseAsync(response, invalidJsonResponse, "application/json");
                    return;
                }

                // The null-conditional covers an empty body, where DeserializeObject returns null.
                // For example, "" leads to a null profileName and the 400 below.
                string profileName = data?.profileName;

                if (string.IsNullOrWhiteSpace(profileName))
                {
                    response.StatusCode = (int)HttpStatusCode.BadRequest;
                    string missingProfileResponse = JsonConvert.SerializeObject(new { error = "ProfileName is required." });
                    await WriteResponseAsync(response, missingProfileResponse, "application/json");
                    return;
                }

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        try
                        {
                            // SimpleShutdownOrRestartServer runs on the UI thread. An exception
                            // from it comes back through the awaited dispatcher operation and gets
                            // its own 500 message, separate from lookup failures in the outer
                            // catch.
                            await mainWindow.Dispatcher.InvokeAsync(() => serverTab.SimpleShutdownOrRestartServer());
                            string successJson = JsonConvert.SerializeObject(new { success = $"Command to update Server {profileName} launched Please check the status (it is not checked automatically)." });
                            await WriteResponseAsync(response, successJson, "application/json");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Error in SimpleShutdownOrRestartServer: {ex.Message}");
                            response.StatusCode = (int)HttpStatusCode.InternalServerError;
                            string targetError = JsonConvert.SerializeObject(new { error = "Failed to update the server." });
                            await WriteResponseAsync(response, targetError, "application/json");
                        }
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        string notFound = JsonConvert.SerializeObject(new { error = "Profile not found." });
                        await WriteResponseAsync(response, notFound, "application/json");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleUpdateServer: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    // Only failures outside the inner try, such as the tab lookup, arrive here.
                    string internalError = JsonConvert.SerializeObject(new { error = "Internal Server Error." });
                    await WriteResponseAsync(response, internalError, "application/json");
                }
            }
        }



        /// <summary>
        /// Same lookup pattern. DestroyWildDinos(true) is awaited before the success reply.
        /// </summary>
        private async Task HandleDestroyDinos(HttpListenerRequest request, HttpListenerResponse response)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                string body = await reader.ReadToEndAsync();
                dynamic data = JsonConvert.DeserializeObject(body);
                string profileName = data.profileName;

                MainWindow mainWindow = _mainWindow;

                try
                {
                    var serverTab = await mainWindow.Dispatcher.InvokeAsync(() =>
                        mainWindow.ServerTabs.Find(tab => tab.ProfileName.Equals(profileName, StringComparison.OrdinalIgnoreCase)));

                    if (serverTab != null)
                    {
                        await serverTab.DestroyWildDinos(true);

                        string successJson = JsonConvert.SerializeObject(new { success = $"Destroyed wild dinos on server {profileName}." });
                        await WriteResponseAsync(response, successJson, "application/json");
                    }
                    else
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        await WriteResponseAsync(response, "Profile not found", "text/plain");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in HandleDestroyDinos: {ex.Message}");
                    response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    await WriteResponseAsync(response, ex.Message, "text/plain");
                }
            }
        }

        private async Task HandleConfig(HttpListenerResponse response)
        {
            string json = JsonConvert.SerializeObject(new
            {
                baseUrl = _baseUrl,
                apiServerActive = (_listeningUrl.StartsWith("http://+"))
            }, Formatting.Indented);
            await WriteResponseAsync(response, json, "application/json");
        }

        /// <summary>
        /// Handler para listar todos los access tokens.
        /// </summary>
        private async Task HandleListTokens(HttpListenerRequest request, HttpListenerResponse response)
        {
            try
            {
                // Reached only with a valid token, because ProcessRequest never treats
                // "/list-tokens" as public. The reply holds whatever GetAllTokens returns, under a
                // tokens key.
                var tokens = _tokenManager.GetAllTokens();
                string json = JsonConvert.SerializeObject(new { tokens = tokens }, Formatting.Indented);
                await WriteResponseAsync(response, json, "application/json");
                Console.WriteLine("Tokens listed successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in HandleListTokens: {ex.Message}");
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await WriteResponseAsync(response, "Internal Server Error", "text/plain");
            }
        }

        /// <summary>
        /// Builds every tab's status inside one dispatcher call. ToList sits inside the lambda so
        /// the deferred Select runs there on the UI thread, not later during serialization. Running
        /// takes precedence over Starting, and anything else counts as Stopped. Both version calls
        /// also run on the UI thread for each tab, so the UI stays busy for the whole list.
        /// </summary>
        private async Task HandleServerStatus(HttpListenerResponse response)
        {
            try
            {
                var statusList = await _mainWindow.Dispatcher.InvokeAsync(() =>
                    _mainWindow.ServerTabs.Select(tab =>
                    {
                        string emoji, statusStr;
                        if (tab.IsServerRunning)
                        {
                            statusStr = "Running";
                            emoji = "🟢";
                        }
                        else if (tab.IsServerStarting)
                        {
                            statusStr = "Starting";
                            emoji = "🟡";
                        }
                        else
                        {
                            statusStr = "Stopped";
                            emoji = "🔴";
                        }

                        // Read the local server version
                        string localVersion = tab.GetServerVersion();
                        // Get the official server version
                        string officialVersion = tab.GetOfficialServerVersion();

                        // ProfileName comes straight from the tab, so names keep their original
                        // case even though routes match them case-insensitively.
                        return new ServerStatus
                        {
                            ProfileName = tab.ProfileName,
                            Status = statusStr,
                            StatusEmoji = emoji,
                            ServerVersion = localVersion,
                            OfficialServerVersion = officialVersion
                        };
                    }).ToList()
                );

                // The emoji are written as raw characters, and each counts as four UTF-8 bytes in
                // the length that WriteResponseAsync sets.
                string json = JsonConvert.SerializeObject(new { serverStatuses = statusList }, Formatting.Indented);
                await WriteResponseAsync(response, json, "application/json");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in HandleServerStatus: {ex.Message}");
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await WriteResponseAsync(response, "Internal Server Error", "text/plain");
            }
        }
        /// <summary>
        /// A hand-built list sent as indented JSON, so a route added to ProcessRequest appears here
        /// only if it is also added to this list.
        /// </summary>
        private async Task HandleHelp(HttpListenerResponse response)
        {
            string helpInfo = JsonConvert.SerializeObject(new
            {
                endpoints = new[]
                {
                new { path = "/help", description = "Show available commands" },
                new { path = "/status", description = "Check API status" },
                new { path = "/profiles", description = "List available profiles" },
                new { path = "/start", description = "Start a specific profile" },
                new { path = "/stop", description = "Stop a specific profile" },
                new { path = "/update", description = "Update a specific profile" },
                new { path = "/players", description = "List players connected to the server" },
                new { path = "/rcon", description = "Send an RCON message to the server" },
                new { path = "/saveworld", description = "Save the world for a specific profile" },
                new { path = "/fullbackup", description = "Perform a full backup for a specific profile" },
                new { path = "/destroy", description = "Destroy wild dinos on the server" },
                new { path = "/list-tokens", description = "List all access tokens" },
                new { path = "/ui", description = "Open the web interface" }
            }
            }, Formatting.Indented);
            await WriteResponseAsync(response, helpInfo, "application/json");
        }

        /// <summary>
        /// Used for any path the route switch doesn't know, after authentication.
        /// </summary>
        private async Task HandleNotFound(HttpListenerResponse response)
        {
            response.StatusCode = (int)HttpStatusCode.NotFound;
            await WriteResponseAsync(response, "Endpoint not found", "text/plain");
        }

        /// <summary>
        /// Reads ui.html from the application's base directory on every request, so replacing the
        /// file changes the page without a restart. The text is re-encoded as UTF-8, and the byte
        /// length is set before the write for the same header reason as in WriteResponseAsync.
        /// </summary>
        private async Task HandleUi(HttpListenerResponse response)
        {
            try
            {
                // Construye la ruta al archivo ui.html
                string uiFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ui.html");
                // A missing file answers 404 in plain text instead of throwing.
                if (File.Exists(uiFilePath))
                {
                    // Lee el contenido del archivo
                    string htmlContent;
                    using (StreamReader reader = new StreamReader(uiFilePath))
                    {
                        htmlContent = await reader.ReadToEndAsync();
                    }

                    byte[] buffer = Encoding.UTF8.GetBytes(htmlContent);
                    response.ContentType = "text/html";
                    response.ContentLength64 = buffer.Length;
                    await response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
                }
                else
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    await WriteResponseAsync(response, "UI file not found", "text/plain");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error serving UI: {ex.Message}");
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                await WriteResponseAsync(response, "Internal Server Error", "text/plain");
            }
        }

        /// <summary>
        /// Shared writer. It encodes the content as UTF-8 and sets Content-Type and Content-Length
        /// before writing, because the first write sends the headers, so callers set StatusCode
        /// before calling. The length counts bytes, not characters: "🟢" is two chars but four
        /// bytes. The stream stays open here; ProcessRequest closes it.
        /// </summary>
        private async Task WriteResponseAsync(HttpListenerResponse response, string content, string contentType = "text/plain")
        {
            byte[] buffer = Encoding.UTF8.GetBytes(content);
            response.ContentType = contentType;
            response.ContentLength64 = buffer.Length;
            await response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
        }
    }
}
