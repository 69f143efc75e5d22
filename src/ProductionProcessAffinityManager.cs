using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AffinityExample
{
    /// <summary>
    /// Pins a process to a chosen set of CPU cores.
    /// </summary>
    public static class ProductionProcessAffinityManager
    {
        /// <summary>
        /// Builds the affinity mask from the enabled zero-based cores and applies it. Throws when no
        /// core is enabled or a core does not exist (only the first 64 cores can be used).
        /// </summary>
        public static void SetProcessAffinity(Process process, Dictionary<int, bool> coreStates)
        {
            int coreCount = Math.Min(Environment.ProcessorCount, 64);
            long mask = 0;
            foreach (KeyValuePair<int, bool> core in coreStates)
            {
                if (core.Key < 0 || core.Key >= coreCount)
                    throw new ArgumentException(string.Format("Core {0} does not exist on this machine.", core.Key));
                if (core.Value)
                    mask |= 1L << core.Key;
            }
            if (mask == 0)
                throw new ArgumentException("No CPU core is enabled.");
            process.ProcessorAffinity = new IntPtr(mask);
        }
    }
}
