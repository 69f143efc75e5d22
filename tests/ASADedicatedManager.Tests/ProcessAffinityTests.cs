using System;
using System.Collections.Generic;
using System.Diagnostics;
using AffinityExample;
using Xunit;

namespace ASADedicatedManager.Tests
{
    /// <summary>
    /// The CPU cores a launched server may run on, applied to a child process of the test.
    /// </summary>
    public class ProcessAffinityTests
    {
        [Fact]
        public void OnlyTheEnabledCoresAreApplied()
        {
            // sort exists on Windows and Linux and waits for the end of its input, which is held open.
            using var process = Process.Start(new ProcessStartInfo("sort") { RedirectStandardInput = true });
            try
            {
                ProductionProcessAffinityManager.SetProcessAffinity(process, new Dictionary<int, bool> { [0] = true });

                Assert.Equal(new IntPtr(1), process.ProcessorAffinity);
                Assert.Throws<ArgumentException>(() => ProductionProcessAffinityManager.SetProcessAffinity(process, new Dictionary<int, bool> { [0] = false }));
                Assert.Throws<ArgumentException>(() => ProductionProcessAffinityManager.SetProcessAffinity(process, new Dictionary<int, bool> { [Environment.ProcessorCount] = true }));
            }
            finally
            {
                process.Kill();
            }
        }
    }
}
