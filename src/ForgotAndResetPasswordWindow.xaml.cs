/*
 * Both buttons check the form and then hand a JSON body to PostAsync, which posts it to the
 * sign-in service's Auth route and returns true on a success status. On failure PostAsync shows
 * the error itself, so each handler only shows its success message. Both requests read the same
 * email box.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ASADedicatedManager.Properties;
using Newtonsoft.Json;

namespace ASADedicatedManager
{
    /// <summary>
    /// Asks the sign-in service for a reset code by email, then sets a new password with it.
    /// </summary>
    public partial class ForgotAndResetPasswordWindow : Window
    {
        public ForgotAndResetPasswordWindow()
        {
            InitializeComponent();
        }

        private async void SendResetCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed before the check, so a box holding only spaces counts as empty.
            if (string.IsNullOrEmpty(EmailTextBox.Text.Trim()))
            {
                MessageBox.Show("Please enter your email address.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (await PostAsync("forgot-password", new { Email = EmailTextBox.Text.Trim() }))
            {
                MessageBox.Show("A reset code has been sent. Please check your inbox.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private async void ResetPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // The new password is checked and sent untrimmed, so only an empty box is rejected.
            if (string.IsNullOrEmpty(EmailTextBox.Text.Trim()) || string.IsNullOrEmpty(ResetCodeTextBox.Text.Trim()) || string.IsNullOrEmpty(NewPasswordBox.Password))
            {
                MessageBox.Show("Please fill in all fields.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (await PostAsync("reset-password", new { Email = EmailTextBox.Text.Trim(), ResetCode = ResetCodeTextBox.Text.Trim(), NewPassword = NewPasswordBox.Password }))
            {
                MessageBox.Show("Your password has been reset. You can now log in.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                // The window closes only on success; after an error it stays open for another try.
                Close();
            }
        }

        private async Task<bool> PostAsync(string endpoint, object body)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    // For example, endpoint "forgot-password" posts to
                    // {AuthServiceUrl}/api/Auth/forgot-password.
                    var response = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/{endpoint}", content);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    var responseString = await response.Content.ReadAsStringAsync();
                    // A null result or a null Message falls back to the raw body; a body that is
                    // not JSON throws here and lands in the catch below.
                    var error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                    MessageBox.Show("Error : " + (error?.Message ?? responseString), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Reached after any error message has been shown, so callers do nothing further.
            return false;
        }
    }
}
