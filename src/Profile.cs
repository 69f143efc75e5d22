namespace ASADedicatedManager
{
    /// <summary>
    /// One entry of profils.json: the display name of a server profile and the folder of its
    /// dedicated server.
    /// </summary>
    public class Profile
    {
        public string Name { get; set; }
        public string ServerPath { get; set; }
    }
}
