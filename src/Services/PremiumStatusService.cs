using System;
using System.Threading.Tasks;

namespace ASADedicatedManager.Services
{
    /// <summary>
    /// Whether the logged-in user has a paid subscription, as the licence service last said.
    /// Anything but an active or lifetime subscription, or no answer, counts as not premium.
    /// </summary>
    public class PremiumStatusService
    {
        public static PremiumStatusService Instance { get; } = new PremiumStatusService();

        public bool IsPremiumUser { get; private set; }

        /// <summary>Raised after every update, so the open server tabs can follow.</summary>
        public event EventHandler PremiumStatusChanged;

        private PremiumStatusService()
        {
        }

        public async Task UpdatePremiumStatusAsync()
        {
            try
            {
                var status = await SubscriptionService.GetSubscriptionStatus();
                IsPremiumUser = status != null
                    && (string.Equals(status.SubscriptionStatus, "active", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(status.SubscriptionStatus, "lifetime", StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
                IsPremiumUser = false;
                throw;
            }
            finally
            {
                PremiumStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
