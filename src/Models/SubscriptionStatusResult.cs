/*
 * Holds one subscription answer as settable properties; every date, both amounts and the cancel
 * flag are nullable, so each can be left without a value.
 */
using System;

namespace ASADedicatedManager.Models
{
    /// <summary>
    /// The licence service's answer to subscription-status.
    /// </summary>
    public class SubscriptionStatusResult
    {
        public string Email { get; set; }
        public string SubscriptionStatus { get; set; }
        public DateTime? SubscriptionEndDate { get; set; }
        public DateTime? NextBillingDate { get; set; }
        /// <summary>
        /// Null means no value, which is not the same as false.
        /// </summary>
        public bool? CancelAtPeriodEnd { get; set; }
        public DateTime? LastPaymentDate { get; set; }
        public decimal? AmountPaid { get; set; }
        public decimal? RenewalPrice { get; set; }
    }
}
