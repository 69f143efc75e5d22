using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ASADedicatedManager.Properties;
using Newtonsoft.Json;

namespace ASADedicatedManager
{
    /// <summary>
    /// Keeps the sign-in token of the logged-in user alive: shortly before it expires the stored
    /// refresh token buys a new pair, which replaces the stored one.
    /// </summary>
    public class TokenManager
    {
        public static TokenManager Instance { get; } = new TokenManager();

        /// <summary>Lifetime of an access token, in minutes.</summary>
        public int TokenDuration { get; set; }

        private static readonly HttpClient httpClient = new HttpClient();
        private Timer refreshTimer;

        private TokenManager()
        {
        }

        /// <summary>
        /// Schedules a refresh one minute before the stored token expires; each successful refresh
        /// schedules the next one.
        /// </summary>
        public void StartTokenRefreshCycle()
        {
            TimeSpan due = Settings.Default.TokenExpiration - DateTime.UtcNow - TimeSpan.FromMinutes(1);
            refreshTimer?.Dispose();
            refreshTimer = new Timer(async _ =>
            {
                if (await RefreshTokenAsync())
                {
                    StartTokenRefreshCycle();
                }
            }, null, due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Trades the stored refresh token for a new token pair and saves it; false when the
        /// service refuses or cannot be reached.
        /// </summary>
        public async Task<bool> RefreshTokenAsync()
        {
            var request = new { Token = Settings.Default.Token, RefreshToken = Settings.Default.RefreshToken };
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            try
            {
                var response = await httpClient.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/refresh-token", content);
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine($"TokenManager: token refresh refused: {response.StatusCode}");
                    return false;
                }

                var loginResponse = JsonConvert.DeserializeObject<LoginResponse>(await response.Content.ReadAsStringAsync());
                TokenDuration = loginResponse.TokenDuration;
                Settings.Default.Token = loginResponse.Token;
                Settings.Default.RefreshToken = loginResponse.RefreshToken;
                Settings.Default.TokenExpiration = DateTime.UtcNow.AddMinutes(loginResponse.TokenDuration);
                Settings.Default.RefreshTokenExpiration = loginResponse.RefreshTokenExpiration.ToUniversalTime();
                Settings.Default.Save();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("TokenManager: token refresh failed: " + ex.Message);
                return false;
            }
        }
    }
}
