// Stand-in for the maker's licence service (api.licensing.example): the subscription status of
// the signed-in account. No payment can be made through the stand-ins, so every account answers
// that it has no subscription.
namespace StandIns
{
    public class LicenceStandIn
    {
        private readonly AuthStandIn auth;

        public LicenceStandIn(StandInServer server)
        {
            auth = server.Auth;
            server.Route("GET", "/api/user/subscription-status", (request, _) => Status(auth.EmailOfToken(StandInServer.BearerToken(request))));
        }

        private Reply Status(string email)
        {
            if (email == null)
                return StandInServer.Error(401, "Invalid or expired token.");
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
        }
    }
}
