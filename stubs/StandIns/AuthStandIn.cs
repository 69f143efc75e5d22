// Stand-in for the maker's sign-in service (api.authservice.example): accounts, activation,
// login sessions, token refresh and password reset, held in memory. Mails are not sent: the
// activation link and the reset code are printed on the console instead.
using System.Collections.Concurrent;
using System.Net;

namespace StandIns
{
    public class AuthStandIn
    {
        public const int TokenDurationMinutes = 60;

        private class Account
        {
            public string Password;
            public bool Activated;
            public string ActivationCode;
            public string ResetCode;
            public string SessionId;
        }

        private record Credentials(string Email, string Password, bool ForceLogin, string CurrentSessionId);
        private record SessionRequest(string SessionId);
        private record RefreshRequest(string Token, string RefreshToken);
        private record ResetRequest(string Email, string ResetCode, string NewPassword);

        private readonly ConcurrentDictionary<string, Account> accounts = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> tokens = new();        // access token -> email
        private readonly ConcurrentDictionary<string, string> refreshTokens = new(); // refresh token -> email
        private readonly string baseUrl;

        public AuthStandIn(StandInServer server)
        {
            baseUrl = server.BaseUrl;
            server.Route("POST", "/api/Auth/register", (_, body) => Register(StandInServer.Read<Credentials>(body)));
            server.Route("GET", "/api/Auth/activate", (request, _) => Activate(request.QueryString["email"], request.QueryString["code"]));
            server.Route("POST", "/api/Auth/resend-activation-email", (_, body) => ResendActivation(StandInServer.Read<Credentials>(body)?.Email));
            server.Route("POST", "/api/Auth/login", (_, body) => Login(StandInServer.Read<Credentials>(body)));
            server.Route("POST", "/api/Auth/logout", (request, body) => Logout(StandInServer.BearerToken(request), StandInServer.Read<SessionRequest>(body)?.SessionId));
            server.Route("POST", "/api/Auth/refresh-token", (_, body) => Refresh(StandInServer.Read<RefreshRequest>(body)));
            server.Route("POST", "/api/Auth/forgot-password", (_, body) => ForgotPassword(StandInServer.Read<Credentials>(body)?.Email));
            server.Route("POST", "/api/Auth/reset-password", (_, body) => ResetPassword(StandInServer.Read<ResetRequest>(body)));
        }

        /// <summary>The account that holds this access token, or null.</summary>
        public string EmailOfToken(string token) => token != null && tokens.TryGetValue(token, out var email) ? email : null;

        /// <summary>For tests: the activation code last mailed to this account, or null.</summary>
        public string ActivationCodeOf(string email) => email != null && accounts.TryGetValue(email, out var account) ? account.ActivationCode : null;

        private static string NewCode() => Guid.NewGuid().ToString("N");

        private Reply Register(Credentials credentials)
        {
            if (string.IsNullOrWhiteSpace(credentials?.Email) || string.IsNullOrEmpty(credentials.Password))
                return StandInServer.Error(400, "Email and password are required.");
            var account = new Account { Password = credentials.Password };
            if (!accounts.TryAdd(credentials.Email, account))
                return StandInServer.Error(409, "An account with this email already exists.");
            SendActivation(credentials.Email, account);
            return StandInServer.Json(200, new { Message = "Account created. Check your email to activate it." });
        }

        private void SendActivation(string email, Account account)
        {
            account.ActivationCode = NewCode();
            Console.WriteLine($"[mail to {email}] Activate your account: {baseUrl}api/Auth/activate?email={WebUtility.UrlEncode(email)}&code={account.ActivationCode}");
        }

        private Reply Activate(string email, string code)
        {
            if (email == null || !accounts.TryGetValue(email, out var account) || code == null || code != account.ActivationCode)
                return new Reply(400, "Invalid activation link.", "text/plain");
            account.Activated = true;
            return new Reply(200, "Your account is activated. You can now log in.", "text/plain");
        }

        private Reply ResendActivation(string email)
        {
            if (email == null || !accounts.TryGetValue(email, out var account))
                return StandInServer.Error(404, "No account with this email.");
            if (account.Activated)
                return StandInServer.Error(400, "Account already activated.");
            SendActivation(email, account);
            return StandInServer.Json(200, new { Message = "Activation email sent." });
        }

        private Reply Login(Credentials credentials)
        {
            if (credentials?.Email == null || !accounts.TryGetValue(credentials.Email, out var account) || account.Password != credentials.Password)
                return StandInServer.Error(401, "Invalid email or password.");
            if (!account.Activated)
                return StandInServer.Error(403, "Account not activated.");
            // Another device holds the session: the caller must agree to take it over.
            if (account.SessionId != null && !credentials.ForceLogin && credentials.CurrentSessionId != account.SessionId)
                return StandInServer.Json(200, new { SessionActive = true, Message = "A session is already active." });

            EndSession(credentials.Email);
            account.SessionId = NewCode();
            return IssueTokens(credentials.Email, account.SessionId);
        }

        private Reply IssueTokens(string email, string sessionId)
        {
            string token = NewCode(), refreshToken = NewCode();
            tokens[token] = email;
            refreshTokens[refreshToken] = email;
            return StandInServer.Json(200, new
            {
                SessionActive = false,
                Token = token,
                RefreshToken = refreshToken,
                RefreshTokenExpiration = DateTime.UtcNow.AddDays(30),
                SessionId = sessionId,
                SessionExpiration = DateTime.UtcNow.AddDays(30),
                TokenDuration = TokenDurationMinutes,
                Message = "Login successful."
            });
        }

        // Drops the account's session with every token it was given.
        private void EndSession(string email)
        {
            foreach (var pair in tokens.Where(t => t.Value.Equals(email, StringComparison.OrdinalIgnoreCase)).ToList()) tokens.TryRemove(pair.Key, out _);
            foreach (var pair in refreshTokens.Where(t => t.Value.Equals(email, StringComparison.OrdinalIgnoreCase)).ToList()) refreshTokens.TryRemove(pair.Key, out _);
            if (accounts.TryGetValue(email, out var account)) account.SessionId = null;
        }

        private Reply Logout(string bearerToken, string sessionId)
        {
            string email = EmailOfToken(bearerToken)
                ?? accounts.FirstOrDefault(a => sessionId != null && a.Value.SessionId == sessionId).Key;
            if (email == null)
                return StandInServer.Error(400, "Invalid session.");
            EndSession(email);
            return StandInServer.Json(200, new { Message = "Logged out." });
        }

        private Reply Refresh(RefreshRequest request)
        {
            if (request?.RefreshToken == null || !refreshTokens.TryRemove(request.RefreshToken, out var email))
                return StandInServer.Error(401, "Invalid refresh token.");
            if (request.Token != null) tokens.TryRemove(request.Token, out _);
            return IssueTokens(email, accounts[email].SessionId);
        }

        private Reply ForgotPassword(string email)
        {
            if (email != null && accounts.TryGetValue(email, out var account))
            {
                account.ResetCode = NewCode().Substring(0, 8);
                Console.WriteLine($"[mail to {email}] Your password reset code: {account.ResetCode}");
            }
            return StandInServer.Json(200, new { Message = "If the account exists, a reset code has been sent." });
        }

        private Reply ResetPassword(ResetRequest request)
        {
            if (request?.Email == null || !accounts.TryGetValue(request.Email, out var account) || account.ResetCode == null || request.ResetCode != account.ResetCode)
                return StandInServer.Error(400, "Invalid reset code.");
            if (string.IsNullOrEmpty(request.NewPassword))
                return StandInServer.Error(400, "The new password is required.");
            account.Password = request.NewPassword;
            account.ResetCode = null;
            EndSession(request.Email);
            return StandInServer.Json(200, new { Message = "Password reset." });
        }
    }
}
