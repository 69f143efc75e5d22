/*
 * Creates a new HttpClient for each call. Its handler attaches the stored token to every request
 * the callback sends, and on a 401 it refreshes the token through TokenManager and resends that
 * request once.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ASADedicatedManager.Properties;

namespace ASADedicatedManager.Services
{
    /// <summary>
    /// Runs a request against the maker's services with the stored bearer token. When a service
    /// answers 401 the token is refreshed through TokenManager and that request is sent once more.
    /// </summary>
    public static class ApiClient
    {
        public static async Task<T> SendAuthenticatedRequestAsync<T>(Func<HttpClient, Task<T>> request)
        {
            // The callback's task is awaited inside the using, so the client lives until it
            // completes and must not be kept beyond it.
            using (var client = new HttpClient(new BearerTokenHandler()))
            {
                return await request(client);
            }
        }

        private class BearerTokenHandler : DelegatingHandler
        {
            public BearerTokenHandler() : base(new HttpClientHandler())
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Default.Token);
                var response = await base.SendAsync(request, cancellationToken);
                // A refresh is tried only on a 401; if the refresh fails, that 401 is handed back
                // unchanged.
                if (response.StatusCode != HttpStatusCode.Unauthorized || !await TokenManager.Instance.RefreshTokenAsync())
                {
                    return response;
                }

                response.Dispose();
                var retry = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content };
                retry.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Default.Token);
                // base.SendAsync skips this handler's check, so a second 401 is returned as it is
                // rather than refreshed again.
                return await base.SendAsync(retry, cancellationToken);
            }
        }
    }
}
