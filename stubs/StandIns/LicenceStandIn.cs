// Stand-in for the maker's licence service (api.licensing.example): the subscription status of
// the signed-in account. No payment can be made through the stand-ins, so every account answers
// that it has no subscription, unless a test marked it paid through MarkPaid, which no route
// reaches.
using System.Collections.Concurrent;

namespace StandIns
{
    public class LicenceStandIn
    {
        public const decimal MonthlyPrice = 9.99m;

        private class Subscription
        {
            public DateTime LastPayment;
            public bool CancelAtPeriodEnd;
        }

        private readonly ConcurrentDictionary<string, Subscription> subscriptions = new(StringComparer.OrdinalIgnoreCase);
        private readonly AuthStandIn auth;

        public LicenceStandIn(StandInServer server)
        {
            auth = server.Auth;
            server.Route("GET", "/api/user/subscription-status", (request, _) => Status(auth.EmailOfToken(StandInServer.BearerToken(request))));
        }

        /// <summary>For tests only: gives the account a monthly subscription paid today.</summary>
        public void MarkPaid(string email) => subscriptions[email] = new Subscription { LastPayment = DateTime.UtcNow };

        /// <summary>Ends the account's subscription at the close of its period; false when it has none.</summary>
        public bool CancelAtPeriodEnd(string email)
        {
            if (email == null || !subscriptions.TryGetValue(email, out var subscription))
                return false;
            subscription.CancelAtPeriodEnd = true;
            return true;
        }

        private Reply Status(string email)
        {
            if (email == null)
                return StandInServer.Error(401, "Invalid or expired token.");
            if (!subscriptions.TryGetValue(email, out var subscription))
                return StandInServer.Json(200, new
                {
                    Email = email,
                    SubscriptionStatus = "none",
                    SubscriptionEndDate = (DateTime?)null,
                    NextBillingDate = (DateTime?)null,
                    CancelAtPeriodEnd = false,
                    LastPaymentDate = (DateTime?)null,
                    AmountPaid = (decimal?)null,
                    RenewalPrice = (decimal?)null
                });

            DateTime periodEnd = subscription.LastPayment.AddMonths(1);
            return StandInServer.Json(200, new
            {
                Email = email,
                SubscriptionStatus = "active",
                SubscriptionEndDate = (DateTime?)periodEnd,
                NextBillingDate = subscription.CancelAtPeriodEnd ? null : (DateTime?)periodEnd,
                subscription.CancelAtPeriodEnd,
                LastPaymentDate = (DateTime?)subscription.LastPayment,
                AmountPaid = (decimal?)MonthlyPrice,
                RenewalPrice = subscription.CancelAtPeriodEnd ? null : (decimal?)MonthlyPrice
            });
        }
    }
}
