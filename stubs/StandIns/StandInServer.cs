// Stand-in: a small HTTP server that plays the maker's web services for this program, which
// cannot reach the real ones. Each service is a class of its own that adds its routes here.
using System.Net;
using System.Text;
using System.Text.Json;

namespace StandIns
{
    public record Reply(int Status, object Body, string ContentType = "application/json");

    public class StandInServer : IDisposable
    {
        private static readonly JsonSerializerOptions jsonOptions = new() { PropertyNameCaseInsensitive = true };
        private readonly HttpListener listener = new();
        private readonly Dictionary<string, Func<HttpListenerRequest, string, Reply>> routes = new(StringComparer.OrdinalIgnoreCase);
        private readonly List<(string Prefix, Func<HttpListenerRequest, string, Reply> Handler)> prefixRoutes = new();

        public string BaseUrl { get; }
        public AuthStandIn Auth { get; }
        public LicenceStandIn Licence { get; }
        public ShopStandIn Shop { get; }
        public ModSearchStandIn ModSearch { get; }
        public DepotInfoStandIn DepotInfo { get; }

        /// <param name="baseUrl">Where to listen, such as http://localhost:5080/</param>
        public StandInServer(string baseUrl)
        {
            BaseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
            listener.Prefixes.Add(BaseUrl);
            Auth = new AuthStandIn(this);
            Licence = new LicenceStandIn(this);
            Shop = new ShopStandIn(this);
            ModSearch = new ModSearchStandIn(this);
            DepotInfo = new DepotInfoStandIn(this);
        }

        public void Route(string method, string path, Func<HttpListenerRequest, string, Reply> handler) => routes[method + " " + path] = handler;

        // For paths that end in an id, such as /curseforge-api/mods/{id}.
        public void RoutePrefix(string method, string pathPrefix, Func<HttpListenerRequest, string, Reply> handler) => prefixRoutes.Add((method + " " + pathPrefix, handler));

        public static T Read<T>(string body) => string.IsNullOrWhiteSpace(body) ? default : JsonSerializer.Deserialize<T>(body, jsonOptions);

        public static Reply Json(int status, object body) => new(status, body);

        public static Reply Error(int status, string message) => new(status, new { Message = message });

        public static string BearerToken(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        public void Start()
        {
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            string key = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
            Reply reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var handler = routes.TryGetValue(key, out var exact) ? exact
                    : prefixRoutes.FirstOrDefault(r => key.StartsWith(r.Prefix, StringComparison.OrdinalIgnoreCase)).Handler;
                reply = handler == null ? Error(404, "Not found.") : handler(context.Request, body);
            }
            catch (JsonException)
            {
                reply = Error(400, "Malformed JSON.");
            }
            Console.WriteLine($"{key} -> {reply.Status}");

            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body as string ?? JsonSerializer.Serialize(reply.Body));
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
