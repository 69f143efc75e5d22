/*
 * Shows the signed-in user's subscription and lets them start a paid checkout or cancel a running
 * subscription. The window binds to itself, and each public property raises PropertyChanged so the
 * XAML follows the fields. InitializeSubscriptionStatus reads premium state and subscription
 * details from the two services and then builds the display strings. It runs at construction, from
 * the check button, after a cancel request and at the end of each polling run. Subscribing posts
 * the chosen price id, opens the returned checkout page, then checks premium status every five
 * seconds until it turns on or the attempts run out.
 */
using ASADedicatedManager.Models;
using ASADedicatedManager.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ASADedicatedManager
{
    public partial class SubscriptionWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Saved login token, read once at construction; in this class only its presence is
        /// checked.
        /// </summary>
        private readonly string token;
        private bool isCheckingStatus;
        private bool isPremiumUser;
        /// <summary>
        /// Set when polling sees premium turn on. Nothing here resets it, so a later poll skips its
        /// loop, shows no message and goes straight to the final refresh.
        /// </summary>
        private bool isPremiumActivated = false;

        private string email;
        private string subscriptionStatus;
        private string subscriptionStatusText;
        private DateTime? subscriptionEndDate;
        private string endDateText;
        private DateTime? nextBillingDate;
        private string nextBillingDateText;
        private bool cancelAtPeriodEnd;
        private string cancelAtPeriodEndText;
        private string lastPaymentDateText;
        private DateTime? lastPaymentDate;
        private decimal? amountPaid;
        private string amountPaidText;
        private decimal? renewalPrice;
        private string renewalPriceText;
        private bool canCancelSubscription;
        /// <summary>
        /// Created for each poll and disposed in that poll's finally block. Cancelling it makes the
        /// pending Task.Delay throw TaskCanceledException, which the poll reports as a cancelled
        /// check.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool CanCancelSubscription
        {
            get => canCancelSubscription;
            set { canCancelSubscription = value; OnPropertyChanged(nameof(CanCancelSubscription)); }
        }

        public bool IsCheckingStatus
        {
            get => isCheckingStatus;
            set { isCheckingStatus = value; OnPropertyChanged(nameof(IsCheckingStatus)); }
        }

        public bool IsPremiumUser
        {
            get => isPremiumUser;
            set { isPremiumUser = value; OnPropertyChanged(nameof(IsPremiumUser)); }
        }

        public string Email
        {
            get => email;
            set { email = value; OnPropertyChanged(nameof(Email)); }
        }

        public string SubscriptionStatus
        {
            get => subscriptionStatus;
            set { subscriptionStatus = value; OnPropertyChanged(nameof(SubscriptionStatus)); }
        }

        public DateTime? SubscriptionEndDate
        {
            get => subscriptionEndDate;
            set { subscriptionEndDate = value; OnPropertyChanged(nameof(SubscriptionEndDate)); }
        }

        public DateTime? NextBillingDate
        {
            get => nextBillingDate;
            set { nextBillingDate = value; OnPropertyChanged(nameof(NextBillingDate)); }
        }

        public bool CancelAtPeriodEnd
        {
            get => cancelAtPeriodEnd;
            set { cancelAtPeriodEnd = value; OnPropertyChanged(nameof(CancelAtPeriodEnd)); }
        }

        public DateTime? LastPaymentDate
        {
            get => lastPaymentDate;
            set { lastPaymentDate = value; OnPropertyChanged(nameof(LastPaymentDate)); }
        }

        public string SubscriptionStatusText
        {
            get => subscriptionStatusText;
            set { subscriptionStatusText = value; OnPropertyChanged(nameof(SubscriptionStatusText)); }
        }

        public string EndDateText
        {
            get => endDateText;
            set { endDateText = value; OnPropertyChanged(nameof(EndDateText)); }
        }

        public string NextBillingDateText
        {
            get => nextBillingDateText;
            set { nextBillingDateText = value; OnPropertyChanged(nameof(NextBillingDateText)); }
        }

        public string CancelAtPeriodEndText
        {
            get => cancelAtPeriodEndText;
            set { cancelAtPeriodEndText = value; OnPropertyChanged(nameof(CancelAtPeriodEndText)); }
        }

        public string LastPaymentDateText
        {
            get => lastPaymentDateText;
            set { lastPaymentDateText = value; OnPropertyChanged(nameof(LastPaymentDateText)); }
        }

        public decimal? AmountPaid
        {
            get => amountPaid;
            set { amountPaid = value; OnPropertyChanged(nameof(AmountPaid)); }
        }

        public string AmountPaidText
        {
            get => amountPaidText;
            set { amountPaidText = value; OnPropertyChanged(nameof(AmountPaidText)); }
        }

        public decimal? RenewalPrice
        {
            get => renewalPrice;
            set { renewalPrice = value; OnPropertyChanged(nameof(RenewalPrice)); }
        }

        public string RenewalPriceText
        {
            get => renewalPriceText;
            set { renewalPriceText = value; OnPropertyChanged(nameof(RenewalPriceText)); }
        }

        public SubscriptionWindow()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach the properties below directly, and the
            // setters' notifications keep it current.
            this.DataContext = this;

            token = Properties.Settings.Default.Token;

            // With no saved token the login window opens and this one closes as soon as it is
            // loaded, so the caller's Show still works; no status request is made.
            if (string.IsNullOrEmpty(token))
            {
                MessageBox.Show("You need to log in.");
                var login = new LoginWindow();
                login.Show();
                Loaded += (s, e) => this.Close();
                return;
            }

            // Not awaited: the constructor returns while the status requests run, and any error is
            // caught inside the method and shown in a message box.
            InitializeSubscriptionStatus();
        }

        /// <summary>
        /// Refreshes premium state first, then subscription details, then derives every *Text
        /// property from them. If the details call returns null, the earlier property values stay
        /// and the text is rebuilt from them; on first load that means an empty status, so
        /// cancelling stays disabled. IsCheckingStatus is true for the whole run and is cleared in
        /// finally, even after an error.
        /// </summary>
        private async Task InitializeSubscriptionStatus()
        {
            try
            {
                IsCheckingStatus = true;
                await PremiumStatusService.Instance.UpdatePremiumStatusAsync();
                IsPremiumUser = PremiumStatusService.Instance.IsPremiumUser;

                SubscriptionStatusResult subscriptionDetails = await SubscriptionService.GetSubscriptionStatus();
                if (subscriptionDetails != null)
                {
                    Email = subscriptionDetails.Email;
                    SubscriptionStatus = subscriptionDetails.SubscriptionStatus;
                    // Forcing the kind to Utc makes the later ToLocalTime calls convert from UTC
                    // whatever kind the service result carried. A value marked Local would
                    // otherwise be shown unconverted.
                    SubscriptionEndDate = subscriptionDetails.SubscriptionEndDate.HasValue ? DateTime.SpecifyKind(subscriptionDetails.SubscriptionEndDate.Value, DateTimeKind.Utc) : (DateTime?)null;
                    NextBillingDate = subscriptionDetails.NextBillingDate.HasValue ? DateTime.SpecifyKind(subscriptionDetails.NextBillingDate.Value, DateTimeKind.Utc) : (DateTime?)null;
                    CancelAtPeriodEnd = subscriptionDetails.CancelAtPeriodEnd ?? false;
                    LastPaymentDate = subscriptionDetails.LastPaymentDate.HasValue ? DateTime.SpecifyKind(subscriptionDetails.LastPaymentDate.Value, DateTimeKind.Utc) : (DateTime?)null;
                    AmountPaid = subscriptionDetails.AmountPaid;
                    RenewalPrice = subscriptionDetails.RenewalPrice;
                }

                // A lifetime plan, matched case-insensitively, has no billing cycle. Cancelling is
                // disabled, and the end date, billing date and renewal lines get fixed N/A text;
                // only the last payment and the amount come from data.
                if (!string.IsNullOrEmpty(SubscriptionStatus) && SubscriptionStatus.Equals("lifetime", StringComparison.OrdinalIgnoreCase))
                {
                    CanCancelSubscription = false;

                    SubscriptionStatusText = "Subscription Status: Lifetime Access";
                    EndDateText = "Subscription end date: N/A (Lifetime)";
                    NextBillingDateText = "Next billing date: N/A (Lifetime)";
                    CancelAtPeriodEndText = "Subscription cancelled at the end of the period: N/A";
                    LastPaymentDateText = LastPaymentDate.HasValue ? $"Date of last payment: {LastPaymentDate.Value.ToLocalTime().ToString("f", CultureInfo.CurrentCulture)}" : "Last payment date: N/A";
                    // A fixed fr-FR culture formats the currency whatever the user's culture, so
                    // 9.99 becomes "Amount paid: 9,99 €".
                    AmountPaidText = AmountPaid.HasValue ? string.Format(new CultureInfo("fr-FR"), "Amount paid: {0:C}", AmountPaid.Value) : "Amount paid: N/A";
                    RenewalPriceText = "Renewal price: N/A";
                }
                else
                {
                    // Cancelling is offered only to premium users with a known status other than
                    // canceled. A premium user with "active" gives true, while "Canceled" or an
                    // empty status gives false.
                    CanCancelSubscription = IsPremiumUser && !string.IsNullOrEmpty(SubscriptionStatus) && !SubscriptionStatus.Equals("canceled", StringComparison.OrdinalIgnoreCase);

                    // A subscription set to stop at period end has no next charge, so the billing
                    // line gets fixed text even when NextBillingDate has a value.
                    if (CancelAtPeriodEnd)
                    {
                        SubscriptionStatusText = "Subscription Status: Active (cancelled at the end of the period)";
                        NextBillingDateText = "Next billing date: N/A (subscription canceled)";
                    }
                    else
                    {
                        SubscriptionStatusText = $"Subscription Status: {SubscriptionStatus}";
                        // Format "f" is the current culture's long date with short time, applied
                        // after converting from UTC to local time.
                        NextBillingDateText = NextBillingDate.HasValue ? $"Next billing date: {NextBillingDate.Value.ToLocalTime().ToString("f", CultureInfo.CurrentCulture)}" : "Next billing date: N/A";
                    }
                    EndDateText = SubscriptionEndDate.HasValue ? $"Subscription end date: {SubscriptionEndDate.Value.ToLocalTime().ToString("f", CultureInfo.CurrentCulture)}" : "Subscription End Date: N/A";
                    CancelAtPeriodEndText = $"Subscription cancelled at the end of the period: {CancelAtPeriodEnd}";
                    LastPaymentDateText = LastPaymentDate.HasValue ? $"Date of last payment: {LastPaymentDate.Value.ToLocalTime().ToString("f", CultureInfo.CurrentCulture)}" : "Last payment date: N/A";
                    AmountPaidText = AmountPaid.HasValue ? string.Format(new CultureInfo("fr-FR"), "Amount paid: {0:C}", AmountPaid.Value) : "Amount paid: N/A";
                    RenewalPriceText = RenewalPrice.HasValue ? string.Format(new CultureInfo("fr-FR"), "Renewal price: {0:C}", RenewalPrice.Value) : "Renewal price: N/A";
                }

                // Visibility is set on the named element directly rather than through a binding.
                PremiumFeaturesText.Visibility = IsPremiumUser ? Visibility.Visible : Visibility.Collapsed;

                // These properties already raised PropertyChanged in their setters; these calls
                // send the same notifications again.
                OnPropertyChanged(nameof(SubscriptionStatusText));
                OnPropertyChanged(nameof(NextBillingDateText));
                OnPropertyChanged(nameof(EndDateText));
                OnPropertyChanged(nameof(CancelAtPeriodEndText));
                OnPropertyChanged(nameof(LastPaymentDateText));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message);
            }
            finally
            {
                IsCheckingStatus = false;
            }
        }

        /// <summary>
        /// Waits for a payment to take effect by checking premium status up to 60 times, five
        /// seconds apart, which is about five minutes at most. The loop stops early once premium is
        /// seen. Whatever the outcome, finally clears the busy flag, disposes the token source and
        /// reloads the full status, which also replaces the status text set here.
        /// </summary>
        private async Task PollSubscriptionStatusAsync()
        {
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = _cancellationTokenSource.Token;

                IsCheckingStatus = true;
                SubscriptionStatusText = "Checking the status of the current subscription...";
                PremiumFeaturesText.Visibility = System.Windows.Visibility.Collapsed;

                int maxAttempts = 60;
                int attempts = 0;

                while (!isPremiumActivated && attempts < maxAttempts)
                {
                    // The delay comes before each check, so the first check happens five seconds
                    // after the checkout page is opened.
                    await Task.Delay(5000, cancellationToken);

                    await PremiumStatusService.Instance.UpdatePremiumStatusAsync();

                    if (PremiumStatusService.Instance.IsPremiumUser)
                    {
                        isPremiumActivated = true;
                        SubscriptionStatusText = "Subscription Status: Active";
                        PremiumFeaturesText.Visibility = System.Windows.Visibility.Visible;

                        MessageBox.Show("Your premium subscription has been activated !");
                        break;
                    }

                    attempts++;
                }

                // True only when all 60 checks ran without seeing premium.
                if (!isPremiumActivated)
                {
                    SubscriptionStatusText = "Subscription Status: Pending Confirmation";
                    MessageBox.Show("Payment was not confirmed. Please check your payment.");
                }
            }
            catch (TaskCanceledException)
            {
                SubscriptionStatusText = "Verification cancelled.";
            }
            catch (Exception ex)
            {
                SubscriptionStatusText = "Error while verifying.";
                MessageBox.Show("Error : " + ex.Message);
            }
            finally
            {
                IsCheckingStatus = false;
                _cancellationTokenSource?.Dispose();
                await InitializeSubscriptionStatus();
            }
        }

        /// <summary>
        /// The plan's price id comes from the selected ComboBoxItem's Tag. A missing selection or
        /// an empty tag stops with a message before any request is sent.
        /// </summary>
        private async void SubscribeButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedItem = SubscriptionTypeComboBox.SelectedItem as ComboBoxItem;
            if (selectedItem == null)
            {
                MessageBox.Show("Please select a subscription plan.");
                return;
            }

            string priceId = selectedItem.Tag?.ToString();
            if (string.IsNullOrEmpty(priceId))
            {
                MessageBox.Show("An error occurred while retrieving the subscription plan.");
                return;
            }

            // The success and cancel pages are built from the configured shop site URL. The
            // anonymous object serialises with exactly these property names: successUrl, cancelUrl
            // and priceId.
            var requestData = new { successUrl = $"{Properties.Settings.Default.ShopSiteUrl}/Stripe/success.html", cancelUrl = $"{Properties.Settings.Default.ShopSiteUrl}/Stripe/cancel.html", priceId = priceId };
            try
            {
                await ApiClient.SendAuthenticatedRequestAsync(async (client) =>
                {
                    var jsonPayload = JsonConvert.SerializeObject(requestData);
                    var httpContent = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync($"{Properties.Settings.Default.ShopServiceUrl}/api/stripe/create-checkout-session", httpContent);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // Only the url field of the JSON body is read. A missing field yields null
                        // and ends in the invalid URL message.
                        dynamic json = JObject.Parse(responseContent);
                        string sessionUrl = json["url"]?.ToString();

                        // Only an absolute, well-formed URL is passed to the shell, which opens it
                        // with the default handler for its scheme.
                        if (string.IsNullOrEmpty(sessionUrl) || !Uri.IsWellFormedUriString(sessionUrl, UriKind.Absolute))
                        {
                            MessageBox.Show("The URL returned by Stripe is invalid.");
                            return false;
                        }

                        Process.Start(new ProcessStartInfo { FileName = sessionUrl, UseShellExecute = true });
                        // Polling runs inside the request callback, so both this handler and the
                        // send call stay pending until polling ends, up to about five minutes.
                        await PollSubscriptionStatusAsync();
                        return true;
                    }
                    else
                    {
                        // The raw response body is shown as the error text.
                        string error = await response.Content.ReadAsStringAsync();
                        MessageBox.Show("Error creating payment session: " + error);
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message);
            }
        }

        private async void CheckSubscriptionButton_Click(object sender, RoutedEventArgs e)
        {
            await InitializeSubscriptionStatus();
        }

        /// <summary>
        /// Asks for confirmation, posts an empty cancel request, then reloads the status whether
        /// the server accepted the request or not. A No answer sends nothing and only shows a
        /// message.
        /// </summary>
        private async void CancelSubscriptionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show("Are you sure you want to cancel your subscription? You will keep your benefits until the end of the current period.",
                                    "Confirm Cancellation",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    await ApiClient.SendAuthenticatedRequestAsync(async (client) =>
                    {
                        HttpResponseMessage response = await client.PostAsync($"{Properties.Settings.Default.ShopServiceUrl}/api/stripe/cancel-subscription", null);

                        if (response.IsSuccessStatusCode)
                        {
                            MessageBox.Show("Your subscription has been cancelled. You will keep your benefits until the end of the current period.");
                        }
                        else
                        {
                            MessageBox.Show("Error canceling subscription: " + await response.Content.ReadAsStringAsync());
                        }

                        // The callback returns true on both outcomes, so the HTTP result is
                        // reported only through the message boxes above.
                        return true;
                    });
                    await InitializeSubscriptionStatus();
                }
                else
                {
                    MessageBox.Show("Subscription cancellation aborted.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Negates a bound bool. Any non-bool value, including null, becomes false, and ConvertBack
        /// throws, so the converter suits only one-way bindings.
        /// </summary>
        public class InverseBooleanConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool b) return !b;
                return false;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
        }
    }
}
