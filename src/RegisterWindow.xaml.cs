/*
 * The click handler checks the form, posts the email and password as JSON to the configured auth
 * service's register endpoint and, on a success status, fills the login window's email box and
 * status before closing. RegisterWindow_Closed shows the login window again.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Windows;
using ASADedicatedManager.Properties;
using Newtonsoft.Json;

namespace ASADedicatedManager
{
    /// <summary>
    /// Creates an account on the sign-in service, then hands back to the login window, which
    /// shows again whenever this window closes.
    /// </summary>
    public partial class RegisterWindow : Window
    {
        /// <summary>
        /// The window that opened this one; it gets the outcome and is shown again.
        /// </summary>
        private readonly LoginWindow loginWindow;

        public RegisterWindow(LoginWindow owner)
        {
            InitializeComponent();
            loginWindow = owner;
        }

        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            string email = EmailTextBox.Text.Trim();
            // The email is trimmed but the password is checked as typed; an empty value stops
            // before any request is made.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(PasswordBox.Password))
            {
                MessageBox.Show("Please fill in all fields.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Only the confirm box must match; nothing else about the password is checked here.
            if (PasswordBox.Password != ConfirmPasswordBox.Password)
            {
                MessageBox.Show("The passwords do not match.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var content = new StringContent(JsonConvert.SerializeObject(new { Email = email, Password = PasswordBox.Password }), Encoding.UTF8, "application/json");
            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/register", content);
                    var responseString = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        // A JSON body without a Message shows the raw body text instead; a body
                        // that is not JSON throws and ends in the catch below.
                        var error = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
                        MessageBox.Show("Registration failed: " + (error?.Message ?? responseString), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Network failures and unreadable error bodies end here, with the login window
                // left unchanged.
                MessageBox.Show("Error : " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Reached only after a success status; the email carries over into the login form.
            loginWindow.EmailTextBox.Text = email;
            loginWindow.SetStatusMessage("Account created. Activate it with the link sent by email, then log in.");
            Close();
        }

        private void BackToLoginButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void RegisterWindow_Closed(object sender, EventArgs e)
        {
            loginWindow.Show();
        }
    }
}
