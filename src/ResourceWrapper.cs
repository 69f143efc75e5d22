namespace ASADedicatedManager
{
    /// <summary>
    /// Looks up a UI string of Properties/Strings.resx by its key; an unknown key comes back as
    /// itself.
    /// </summary>
    public static class ResourceWrapper
    {
        public static string GetResourceString(string key)
        {
            return Properties.Strings.ResourceManager.GetString(key, Properties.Strings.Culture) ?? key;
        }
    }
}
