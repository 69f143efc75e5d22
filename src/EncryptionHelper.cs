// The maker's token for the mod-search service and its decryption are not part of this project:
// EncryptedAuthToken stays empty and Decrypt hands its argument back, so the mod-search request
// goes without a token.
namespace ASADedicatedManager
{
    /// <summary>
    /// Turns a stored token into the one sent to the mod-search service.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Decrypt(string encrypted)
        {
            return encrypted;
        }
    }

    public partial class ServerTab
    {
        private const string EncryptedAuthToken = "";
    }
}
