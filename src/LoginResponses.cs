using System;

namespace ASADedicatedManager
{
    /// <summary>
    /// A success response holds either a token set or SessionActive with no token, and
    /// PerformLoginAsync branches on that difference. TokenDuration is in minutes.
    /// </summary>
    public class LoginResponse
    {
        public bool SessionActive { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime RefreshTokenExpiration { get; set; }
        public string SessionId { get; set; }
        public DateTime SessionExpiration { get; set; }
        public int TokenDuration { get; set; }
        public string Message { get; set; }
    }
    public class LogoutRequest
    {
        public string SessionId { get; set; }

        /// <summary>
        /// SessionId begins as an empty string, not null, so serializing a new instance sends an
        /// empty value.
        /// </summary>
        public LogoutRequest()
        {
            // Par défaut, initialiser SessionId avec une chaîne vide
            SessionId = string.Empty;
        }
    }
    
    // Classe pour désérialiser la réponse de l'API en cas d'erreur
    public class ErrorResponse
    {
        public string Message { get; set; }
        public string Title { get; set; }
    }
}
