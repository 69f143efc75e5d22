// Stand-in for the maker's shop (api.shop.example) and its site (shop.example): checkout
// sessions, cancellation and the pages a checkout returns to. No payment can be made: the checkout
// page only says so and links to the cancel page, so the subscription status stays unpaid and a
// cancellation finds no subscription.
using System.Collections.Concurrent;
using System.Net;

namespace StandIns
{
    public class ShopStandIn
    {
        private record CheckoutRequest(string SuccessUrl, string CancelUrl, string PriceId);

        private readonly ConcurrentDictionary<string, string> cancelUrls = new(); // checkout session -> cancel URL
        private readonly AuthStandIn auth;
        private readonly string baseUrl;

        public ShopStandIn(StandInServer server)
        {
            auth = server.Auth;
            baseUrl = server.BaseUrl;
            server.Route("POST", "/api/stripe/create-checkout-session", (request, body) => CreateCheckout(auth.EmailOfToken(StandInServer.BearerToken(request)), StandInServer.Read<CheckoutRequest>(body)));
            server.Route("GET", "/checkout", (request, _) => Checkout(request.QueryString["session"]));
            server.Route("POST", "/api/stripe/cancel-subscription", (request, _) => Cancel(auth.EmailOfToken(StandInServer.BearerToken(request))));
            server.Route("GET", "/Stripe/success.html", (_, _) => Page("Payment received", "<p>You can close this page and go back to the program.</p>"));
            server.Route("GET", "/Stripe/cancel.html", (_, _) => Page("Payment cancelled", "<p>No payment was made. You can close this page and go back to the program.</p>"));
        }

        private static Reply Page(string title, string html) =>
            new(200, $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body><h1>{title}</h1>{html}</body></html>", "text/html; charset=utf-8");

        private Reply CreateCheckout(string email, CheckoutRequest request)
        {
            if (email == null)
                return StandInServer.Error(401, "Invalid or expired token.");
            if (string.IsNullOrEmpty(request?.PriceId))
                return StandInServer.Error(400, "A price id is required.");
            string session = Guid.NewGuid().ToString("N");
            cancelUrls[session] = request.CancelUrl;
            return StandInServer.Json(200, new { url = $"{baseUrl}checkout?session={session}" });
        }

        private Reply Checkout(string session)
        {
            if (session == null || !cancelUrls.TryGetValue(session, out var cancelUrl))
                return Page("Checkout", "<p>This checkout session does not exist.</p>");
            string link = string.IsNullOrEmpty(cancelUrl) ? "" : $"<p><a href=\"{WebUtility.HtmlEncode(cancelUrl)}\">Back</a></p>";
            return Page("Checkout", "<p>No payment can be made with this stand-in of the shop: the subscription stays unpaid.</p>" + link);
        }

        private Reply Cancel(string email)
        {
            if (email == null)
                return StandInServer.Error(401, "Invalid or expired token.");
            return StandInServer.Error(400, "You have no active subscription to cancel.");
        }
    }
}
