using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ASADedicatedManager.Properties;
using ASADedicatedManager.Services;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// The subscription status that SubscriptionService reads from the licence stand-in, started
    /// here on a free local port; the settings point at it in memory only.
    /// </summary>
    [Collection(UserFolderCollection.Name)]
    public class SubscriptionServiceTests : IDisposable
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly StandInServer server;

        public SubscriptionServiceTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer($"http://localhost:{port}/");
            server.Start();
            // BaseUrl always ends with a slash, and it is trimmed off before the URL goes into
            // both settings.
            Settings.Default.AuthServiceUrl = Settings.Default.LicensingServiceUrl = server.BaseUrl.TrimEnd('/');
        }

        public void Dispose() => server.Dispose();

        // Registers, activates and logs in a new account, whose token becomes the stored one.
        private async Task<string> SignIn()
        {
            // A random address gives each call an account of its own.
            string email = Guid.NewGuid().ToString("N") + "@test.example";
            StringContent Credentials() => new StringContent($"{{\"Email\":\"{email}\",\"Password\":\"secret\"}}", Encoding.UTF8, "application/json");
            (await http.PostAsync(server.BaseUrl + "api/Auth/register", Credentials())).EnsureSuccessStatusCode();
            (await http.GetAsync($"{server.BaseUrl}api/Auth/activate?email={email}&code={server.Auth.ActivationCodeOf(email)}")).EnsureSuccessStatusCode();
            var login = await http.PostAsync(server.BaseUrl + "api/Auth/login", Credentials());
            var tokens = JObject.Parse(await login.Content.ReadAsStringAsync());
            Settings.Default.Token = (string)tokens["Token"];
            Settings.Default.RefreshToken = (string)tokens["RefreshToken"];
            return email;
        }

        [Fact]
        public async Task UnpaidUserHasNoSubscription()
        {
            string email = await SignIn();

            var status = await SubscriptionService.GetSubscriptionStatus();

            Assert.Equal(email, status.Email);
            Assert.Equal("none", status.SubscriptionStatus);
            Assert.Null(status.SubscriptionEndDate);
            Assert.Null(status.AmountPaid);
        }

        [Fact]
        public async Task StaleTokenIsRefreshedAndTheRequestRetried()
        {
            string email = await SignIn();
            Settings.Default.Token = "expired";

            var status = await SubscriptionService.GetSubscriptionStatus();

            Assert.Equal(email, status.Email);
            Assert.NotEqual("expired", Settings.Default.Token);
            Assert.Equal(email, server.Auth.EmailOfToken(Settings.Default.Token));
        }

        [Fact]
        public async Task RefusedTokenThrowsWithTheStatusCode()
        {
            Settings.Default.Token = "unknown";
            Settings.Default.RefreshToken = "unknown";

            var error = await Assert.ThrowsAsync<Exception>(() => SubscriptionService.GetSubscriptionStatus());

            Assert.Contains(nameof(HttpStatusCode.Unauthorized), error.Message);
        }
    }
}
