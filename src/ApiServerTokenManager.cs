using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace ASADedicatedManager
{
    /// <summary>
    /// Holds API tokens keyed by the token string, with a description as the value, mirrored to
    /// tokens.json under the per-user application data folder.
    /// </summary>
    public class ApiServerTokenManager
    {
        private readonly string TokenFilePath; // Path to the JSON file that stores the token

        private readonly Dictionary<string, string> _tokens;

        // Constructor for ApiServerTokenManager
        public ApiServerTokenManager()
        {
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager");

            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }

            TokenFilePath = Path.Combine(appDataPath, "tokens.json");

            if (File.Exists(TokenFilePath))
            {
                string json = File.ReadAllText(TokenFilePath);
                // A file holding the JSON literal null deserializes to null, so fall back to an
                // empty set rather than leaving the dictionary unassigned.
                _tokens = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            else
            {
                _tokens = new Dictionary<string, string>();
            }
        }

        // Generate a new token and save it
        public string GenerateToken(string description)
        {
            // Only one token is kept at a time: generating a new one drops every earlier token,
            // which stops validating from then on.
            _tokens.Clear();
            // The "N" format gives 32 hex digits with no hyphens.
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = description;
            SaveTokens();
            return token;
        }

        // Check if a token is valid
        public bool ValidateToken(string token)
        {
            // Validation only checks membership in memory; a null token makes ContainsKey throw
            // ArgumentNullException.
            return _tokens.ContainsKey(token);
        }

        // Revoke (delete) a token
        public void RevokeToken(string token)
        {
            // The file is rewritten only when something was actually removed.
            if (_tokens.Remove(token))
            {
                SaveTokens();
            }
        }

        // Return all tokens with their description (for display)
        public Dictionary<string, string> GetAllTokens()
        {
            // Returns a copy so callers cannot change the stored set.
            return new Dictionary<string, string>(_tokens);
        }

        /// <summary>
        /// Checks if there is at least one token registered.
        /// </summary>
        /// <returns>True if there's at least one token; otherwise, false.</returns>
        public bool HasTokens()
        {
            return _tokens.Count > 0;
        }

        // Save tokens to the JSON file
        private void SaveTokens()
        {
            string json = JsonConvert.SerializeObject(_tokens, Formatting.Indented);
            // Overwrites the whole file each time, so the file always mirrors the full in-memory
            // set.
            File.WriteAllText(TokenFilePath, json);
        }
    }
}
