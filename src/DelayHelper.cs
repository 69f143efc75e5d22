using System;
using System.Threading.Tasks;

namespace ASADedicatedManager
{
    /// <summary>
    /// Staggers tabs whose timers fire at the same moment.
    /// </summary>
    public static class DelayHelper
    {
        /// <summary>
        /// Waits between one and five seconds, chosen at random.
        /// </summary>
        public static Task WaitRandomDelayAsync()
        {
            return Task.Delay(Random.Shared.Next(1000, 5001));
        }
    }
}
