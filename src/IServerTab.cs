namespace ASADedicatedManager
{
    /// <summary>
    /// What MainWindow, the REST API and the Discord bot call on a server tab.
    /// </summary>
    public interface IServerTab
    {
    }
}
