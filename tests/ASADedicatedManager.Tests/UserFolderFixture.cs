using System;
using System.IO;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// Points the per-user application data folder at a temporary folder, so that no test reads
    /// or writes the real one.
    /// </summary>
    public class UserFolderFixture : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "asadm-tests-" + Guid.NewGuid().ToString("N"));

        public UserFolderFixture()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            // Settings.Save writes the user settings under the local application data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Root);
            Assert.StartsWith(Root, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            Assert.StartsWith(Root, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        }

        public void Clear()
        {
            Directory.Delete(Root, true);
            Directory.CreateDirectory(Root);
        }

        public void Dispose() => Directory.Delete(Root, true);
    }

    [CollectionDefinition(Name)]
    public class UserFolderCollection : ICollectionFixture<UserFolderFixture>
    {
        public const string Name = "User folder";
    }
}
