/*
 * Tests that the shared RestartManager.Instance grants its restart slot to one caller at a time
 * and hands it to a waiting caller once the holder releases it.
 */
using System.Threading.Tasks;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// The one-at-a-time restart slot shared by the server tabs.
    /// </summary>
    public class RestartManagerTests
    {
        [Fact]
        public async Task OnlyOneHolderAtATime()
        {
            Assert.True(await RestartManager.Instance.WaitToRestartAsync(1));

            Assert.False(await RestartManager.Instance.WaitToRestartAsync(1));

            Task<bool> next = RestartManager.Instance.WaitToRestartAsync(10);
            RestartManager.Instance.Release();
            Assert.True(await next);
            // This last Release leaves the shared instance free again for any later use.
            RestartManager.Instance.Release();
        }
    }
}
