/*
 * Fetches the current user's subscription status from the licensing service through an
 * authenticated client, returning the parsed reply or throwing on any non-success status.
 */
using ASADedicatedManager.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ASADedicatedManager.Services
{
    public static class SubscriptionService
    {
        public static async Task<SubscriptionStatusResult> GetSubscriptionStatus()
        {
            return await ApiClient.SendAuthenticatedRequestAsync(async (HttpClient client) =>
            {
                // The endpoint path is appended to the LicensingServiceUrl setting, so that
                // setting must not end with a slash.
                var response = await client.GetAsync($"{Properties.Settings.Default.LicensingServiceUrl}/api/user/subscription-status");

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    var objResponse = JsonConvert.DeserializeObject<SubscriptionStatusResult>(responseContent);

                    return objResponse;
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    // The error body is included so callers see the service's reason alongside the
                    // status code.
                    throw new Exception($"Error verifying subscription: {response.StatusCode} - {errorContent}");
                }
            });
        }
    }
}
