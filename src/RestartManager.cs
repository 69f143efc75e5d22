using System;
using System.Threading;
using System.Threading.Tasks;

namespace ASADedicatedManager
{
    /// <summary>
    /// One slot shared by every server tab, so that only one server restarts or updates at a time.
    /// </summary>
    public class RestartManager
    {
        public static RestartManager Instance { get; } = new RestartManager();

        private readonly SemaphoreSlim _slot = new SemaphoreSlim(1, 1);

        private RestartManager()
        {
        }

        /// <summary>
        /// Waits for the slot; false when it is still taken after timeoutSeconds.
        /// </summary>
        public Task<bool> WaitToRestartAsync(int timeoutSeconds)
        {
            return _slot.WaitAsync(TimeSpan.FromSeconds(timeoutSeconds));
        }

        /// <summary>
        /// Frees the slot for the next waiting tab.
        /// </summary>
        public void Release()
        {
            _slot.Release();
        }
    }
}
