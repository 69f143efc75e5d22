namespace ASADedicatedManager
{
    /// <summary>
    /// The REST API's addresses, read from config.json: ListeningUrl is the HttpListener prefix,
    /// BaseUrl the address a browser opens.
    /// </summary>
    public class ApiConfig
    {
        public string ListeningUrl { get; set; }
        public string BaseUrl { get; set; }
    }

    // One item of the /profiles answer.
    public class ProfileInfo
    {
        public string ProfileName { get; set; }
        public string FilePath { get; set; }
    }

    // One item of the /server-status answer.
    public class ServerStatus
    {
        public string ProfileName { get; set; }
        public string Status { get; set; }
        public string StatusEmoji { get; set; }
        public string ServerVersion { get; set; }
        public string OfficialServerVersion { get; set; }
    }
}
