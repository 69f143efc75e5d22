/*
 * Runs the login dialog. On load it restores a remembered DPAPI-protected password and, when
 * auto-login is enabled, signs in with the stored email and password. PerformLoginAsync posts the
 * credentials to the auth service and branches on the reply: a returned token is stored, a
 * reported active session leads to a confirmed forced takeover, and other failures lead to a
 * forced logout and retry, an error message or an offer to resend the activation email.
 * HandleSuccessfulLogin writes tokens and preferences to Settings.Default, starts the TokenManager
 * refresh cycle and closes the window. The _isLoggingIn, _isRegistering and LoginSuccessful flags
 * are shared with OnActivated and the Closing handler, which decide whether closing asks for
 * confirmation and shuts the application down.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using ASADedicatedManager.Properties;
using System.Security.Cryptography;

namespace ASADedicatedManager
{
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Set only by HandleSuccessfulLogin, right before it calls Close, so that the Closing
        /// handler skips the exit prompt for a successful login.
        /// </summary>
        public bool LoginSuccessful { get; private set; } = false;
        /// <summary>
        /// Read from the checkbox each time it is accessed rather than from Settings; a null
        /// IsChecked counts as false.
        /// </summary>
        public bool ShowSplashScreen => ShowSplashCheckBox.IsChecked ?? false;

        /// <summary>
        /// Stops PerformLoginAsync from running twice at once. It stays true after a successful
        /// login and while the register window is open, and LoginWindow_Closing shows no exit
        /// prompt while it is true.
        /// </summary>
        private bool _isLoggingIn = false; // Flag to track if login is in progress

        /// <summary>
        /// Set while the window is hidden behind RegisterWindow, so that coming back clears the
        /// flag that the register button set, and a running login keeps its own.
        /// </summary>
        private bool _isRegistering = false;

        /// <summary>
        /// Fills the email box and both checkboxes from Settings; the remembered password is
        /// restored later, in the Loaded handler.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();

            // Subscribed here so that every close, including the this.Close() after a successful
            // login, passes through the exit-confirmation check.
            Closing += LoginWindow_Closing;

            // Charger l'e-mail depuis les paramètres
            string savedEmail = Settings.Default.Email;
            // An empty saved email leaves the text box with whatever the XAML gives it.
            if (!string.IsNullOrEmpty(savedEmail))
            {
                EmailTextBox.Text = savedEmail;
            }

            // Charger l'état "Autologin"
            AutoLoginCheckBox.IsChecked = Settings.Default.AutoLogin;

            // Charger l'état "Show Splash"
            ShowSplashCheckBox.IsChecked = Settings.Default.ShowSplash;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Coming back from registration clears the flag, so a manual close asks for
            // confirmation again. A login that is still running keeps it until it ends.
            if (_isRegistering)
            {
                _isRegistering = false;
                _isLoggingIn = false; // Reset the login process flag when the window is reactivated
            }
        }

        /// <summary>
        /// The password is restored before auto-login so that RememberPasswordCheckBox is already
        /// ticked when HandleSuccessfulLogin reads it. In the other order, a successful auto-login
        /// would find the box unticked and erase the saved password.
        /// </summary>
        private async void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadRememberedPassword();
            await AttemptAutoLoginAsync();
        }

        #region Methods

        /// <summary>
        /// Acts only when a token or a refresh token is stored. It posts to the logout endpoint,
        /// sending the token as a Bearer header if there is one, logs the outcome to the console,
        /// and then clears every stored session value.
        /// </summary>
        private async Task InvalidateExistingSessionAsync()
        {
            string token = Settings.Default.Token;
            string refreshToken = Settings.Default.RefreshToken;

            if (!string.IsNullOrEmpty(token) || !string.IsNullOrEmpty(refreshToken))
            {
                // When only a refresh token is stored, the logout request goes out with no
                // Authorization header.
                using (var client = new HttpClient())
                {
                    // Ajouter l'en-tête d'autorisation avec le token actif
                    if (!string.IsNullOrEmpty(token))
                    {
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", token);
                    }

                    try
                    {
                        // Effectuer l'appel à l'endpoint Logout
                        var response = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/logout", null);

                        if (response.IsSuccessStatusCode)
                        {
                            Console.WriteLine("LoginWindow: Successfully invalidated existing session.");
                        }
                        else
                        {
                            Console.WriteLine($"LoginWindow: Failed to invalidate session with status code: {response.StatusCode}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("LoginWindow: Error during session invalidation: " + ex.Message);
                    }
                }

                // Effacer les tokens et informations de session stockés
                Settings.Default.Token = string.Empty;
                // This runs whether the logout call succeeded, failed or threw, because the catch
                // above only logs. Expirations are reset to DateTime.MinValue.
                Settings.Default.RefreshToken = string.Empty;
                Settings.Default.TokenExpiration = DateTime.MinValue;
                Settings.Default.RefreshTokenExpiration = DateTime.MinValue;
                Settings.Default.SessionId = string.Empty;
                Settings.Default.SessionExpiration = DateTime.MinValue;
                Settings.Default.Save();

                Console.WriteLine("LoginWindow: Cleared stored tokens and session information.");
            }
        }

        /// <summary>
        /// The email is trimmed of surrounding spaces, but the password is passed exactly as typed.
        /// </summary>
        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            string email = EmailTextBox.Text.Trim();
            string password = PasswordBox.Password;

            await PerformLoginAsync(email, password);
        }

        /// <summary>
        /// Makes the first login request and then walks a tree of fallbacks: success, session
        /// takeover, forced logout and retry, activation resend, or an error message. Every exit
        /// except a successful one resets _isLoggingIn in the finally block.
        /// </summary>
        private async Task PerformLoginAsync(string email, string password, bool forceLogin = false)
        {
            if (_isLoggingIn) return; // Avoid multiple clicks
            _isLoggingIn = true;      // Prevent concurrent login attempts

            // Read by the finally block. Only a successful path sets it, which leaves _isLoggingIn
            // true so that the later Close does not prompt.
            bool successfulLogin = false; // Flag to track successful login

            try
            {
                // This return still runs the finally block, so the user can try again straight
                // away.
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    MessageBox.Show("Please fill in all fields.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The first attempt sends the stored SessionId, which is empty before any login
                // has been saved.
                var lrequest = new
                {
                    Email = email,
                    Password = password,
                    ForceLogin = false,
                    CurrentSessionId = Settings.Default.SessionId // Include current session ID if available
                };
                var content = new StringContent(JsonConvert.SerializeObject(lrequest), Encoding.UTF8, "application/json");

                using (var client = new HttpClient())
                {
                    try
                    {
                        // Network errors, and JSON errors in this block, land in the inner catch
                        // and are shown as a message box.
                        var response = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/login", content);
                        var responseString = await response.Content.ReadAsStringAsync();

                        // Debugging: Output the response
                        Console.WriteLine($"Login response status: {response.StatusCode}");
                        Console.WriteLine($"Login response content length: {responseString.Length}");

                        // A success status leads to three branches: a non-empty Token means the
                        // login succeeded, SessionActive means another session blocks it, and
                        // anything else is treated as a login error.
                        if (response.IsSuccessStatusCode)
                        {
                            var loginResponse = JsonConvert.DeserializeObject<LoginResponse>(responseString);
                            Console.WriteLine($"Deserialized LoginResponse: TokenReceived={!string.IsNullOrEmpty(loginResponse.Token)}, Message={loginResponse.Message}");

                            if (!string.IsNullOrEmpty(loginResponse.Token))
                            {
                                HandleSuccessfulLogin(loginResponse, email);
                                successfulLogin = true;
                                return; // No need to proceed further
                            }
                            else if (loginResponse.SessionActive)
                            {
                                // Prompt the user with a custom confirmation dialog including a progress bar
                                var result = await ShowConfirmationDialogAsync(
                                    "You did not log out properly during your last session, or a session is already active on another device. Do you want to take over this session now?",
                                    30);

                                // A Timeout result counts the same as Yes, so a dialog left
                                // unanswered goes ahead with the takeover.
                                if (result == DialogResultType.Yes || result == DialogResultType.Timeout)
                                {
                                    // The takeover request sets ForceLogin to true and carries no
                                    // CurrentSessionId. It is sent on the same HttpClient.
                                    var forceLoginData = JsonConvert.SerializeObject(new
                                    {
                                        Email = email,
                                        Password = password,
                                        ForceLogin = true
                                    });
                                    var contentForce = new StringContent(forceLoginData, Encoding.UTF8, "application/json");
                                    var forceResponse = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/login", contentForce);
                                    var forceResponseString = await forceResponse.Content.ReadAsStringAsync();

                                    if (forceResponse.IsSuccessStatusCode)
                                    {
                                        var forceLoginResponse = JsonConvert.DeserializeObject<LoginResponse>(forceResponseString);
                                        HandleSuccessfulLogin(forceLoginResponse, email);
                                        successfulLogin = true;
                                        return; // No need to proceed further
                                    }
                                    else
                                    {
                                        // Handle specific error responses
                                        if (forceResponseString.Contains("Account not activated") || forceResponseString.Contains("not activated"))
                                        {
                                            // The server's reply is matched as a raw substring, so
                                            // any body containing "not activated" (which includes
                                            // "Account not activated") reaches this prompt.
                                            var resendResult = MessageBox.Show(
                                                "Your account is not activated. Would you like to receive a new activation email?",
                                                "Account not activated",
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Warning);

                                            if (resendResult == MessageBoxResult.Yes)
                                            {
                                                await ResendActivationEmailAsync(email);
                                            }
                                        }
                                        else if (forceResponseString.Contains("Invalid session."))
                                        {
                                            // Matches the exact substring "Invalid session.", with
                                            // its period. Other failure bodies fall through to the
                                            // generic error at the end of the chain.
                                            var logoutResult = await ShowConfirmationDialogAsync(
                                                "The previous session appears to be invalid. Do you want to force logout and try again?",
                                                30);

                                            if (logoutResult == DialogResultType.Yes || logoutResult == DialogResultType.Timeout)
                                            {
                                                // The logout body carries only the stored SessionId;
                                                // this client sets no Authorization header.
                                                var logoutRequest = new
                                                {
                                                    SessionId = Settings.Default.SessionId
                                                };
                                                var logoutContent = new StringContent(JsonConvert.SerializeObject(logoutRequest), Encoding.UTF8, "application/json");
                                                var logoutResponse = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/logout", logoutContent);

                                                if (logoutResponse.IsSuccessStatusCode)
                                                {
                                                    // The forced login is retried only after the logout
                                                    // succeeds. It reuses the takeover request content
                                                    // built above.
                                                    var retryForceResponse = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/login", contentForce);
                                                    var retryForceResponseString = await retryForceResponse.Content.ReadAsStringAsync();

                                                    if (retryForceResponse.IsSuccessStatusCode)
                                                    {
                                                        var retryForceLoginResponse = JsonConvert.DeserializeObject<LoginResponse>(retryForceResponseString);
                                                        HandleSuccessfulLogin(retryForceLoginResponse, email);
                                                        successfulLogin = true;
                                                        return; // No need to proceed further
                                                    }
                                                    else
                                                    {
                                                        await ShowMessageAsync($"Error forcing session takeover: {retryForceResponseString}", "Error", MessageBoxImage.Error);
                                                    }
                                                }
                                                else
                                                {
                                                    await ShowMessageAsync($"Error forcing logout: {logoutResponse.ReasonPhrase}", "Error", MessageBoxImage.Error);
                                                }
                                            }
                                            else
                                            {
                                                await ShowMessageAsync("Cannot proceed without logging out from the other session.", "Session Active", MessageBoxImage.Warning);
                                            }
                                        }
                                        else
                                        {
                                            await ShowMessageAsync($"Error forcing session takeover: {forceResponseString}", "Error", MessageBoxImage.Error);
                                        }
                                        // Every failed takeover path ends here, and the finally
                                        // block clears _isLoggingIn.
                                        return;
                                    }
                                }
                                else
                                {
                                    await ShowMessageAsync("Cannot proceed without logging out from the other session.", "Session Active", MessageBoxImage.Warning);
                                    return;
                                }
                            }
                            else
                            {
                                // Handle other error responses
                                var logoutResult = await ShowConfirmationDialogAsync(
                                    "An error occurred during login. Do you want to force logout and try again?",
                                    30);

                                // As with the takeover prompt, a Timeout counts as consent, here
                                // to a forced logout followed by a forced login.
                                if (logoutResult == DialogResultType.Yes || logoutResult == DialogResultType.Timeout)
                                {
                                    var logoutRequest = new
                                    {
                                        SessionId = Settings.Default.SessionId
                                    };
                                    var logoutContent = new StringContent(JsonConvert.SerializeObject(logoutRequest), Encoding.UTF8, "application/json");
                                    var logoutResponse = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/logout", logoutContent);

                                    // The forced login is attempted only after the server accepts
                                    // the logout; otherwise the logout's ReasonPhrase is shown.
                                    if (logoutResponse.IsSuccessStatusCode)
                                    {
                                        var forceLoginData = JsonConvert.SerializeObject(new
                                        {
                                            Email = email,
                                            Password = password,
                                            ForceLogin = true
                                        });
                                        var contentForce = new StringContent(forceLoginData, Encoding.UTF8, "application/json");
                                        var forceResponse = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/login", contentForce);
                                        var forceResponseString = await forceResponse.Content.ReadAsStringAsync();

                                        if (forceResponse.IsSuccessStatusCode)
                                        {
                                            var forceLoginResponse = JsonConvert.DeserializeObject<LoginResponse>(forceResponseString);
                                            HandleSuccessfulLogin(forceLoginResponse, email);
                                            successfulLogin = true;
                                            return; // No need to proceed further
                                        }
                                        else
                                        {
                                            await ShowMessageAsync($"Error forcing session takeover: {forceResponseString}", "Error", MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        await ShowMessageAsync($"Error forcing logout: {logoutResponse.ReasonPhrase}", "Error", MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    await ShowMessageAsync("Cannot proceed without resolving login issues.", "Login Error", MessageBoxImage.Warning);
                                }
                                return;
                            }
                        }
                        else
                        {
                            // Handle HTTP errors
                            if (responseString.Contains("Account not activated") || responseString.Contains("not activated"))
                            {
                                // A non-success status is inspected only for the activation text.
                                // Any other body is shown verbatim as a connection error.
                                var resendResult = MessageBox.Show(
                                    "Your account is not activated. Would you like to receive a new activation email?",
                                    "Account not activated",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning);

                                if (resendResult == MessageBoxResult.Yes)
                                {
                                    await ResendActivationEmailAsync(email);
                                }
                            }
                            else
                            {
                                await ShowMessageAsync($"Connection error : {responseString}", "Error", MessageBoxImage.Error);
                            }
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        await ShowMessageAsync($"Error : {ex.Message}", "Error", MessageBoxImage.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, including any thrown by ShowMessageAsync
                // inside the inner catch.
                await ShowMessageAsync($"Unexpected Error : {ex.Message}", "Error", MessageBoxImage.Error);
            }
            finally
            {
                // After a success the flag is left set, so the window that is closing, or any
                // later click, cannot start another login.
                if (!successfulLogin)
                {
                    _isLoggingIn = false; // Reset the flag only if login failed
                }
            }
        }

        /// <summary>
        /// Runs MessageBox.Show through the window's Dispatcher. Because the message box is modal,
        /// the returned task completes only after the user dismisses it.
        /// </summary>
        private async Task ShowMessageAsync(string message, string title, MessageBoxImage icon)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                MessageBox.Show(message, title, MessageBoxButton.OK, icon);
            });
        }

        /// <summary>
        /// The dialog is owned by this window. Its ShowDialogAsync result is returned unchanged,
        /// and callers treat Yes and Timeout alike.
        /// </summary>
        private async Task<DialogResultType> ShowConfirmationDialogAsync(string message, int timeoutSeconds = 30)
        {
            ConfirmationDialog dialog = new ConfirmationDialog
            {
                Message = message,
                TimeoutSeconds = timeoutSeconds,
                Owner = this
            };

            return await dialog.ShowDialogAsync();
        }

        /// <summary>
        /// Saves a login response and ends the dialog. It returns early with an error box, without
        /// setting LoginSuccessful or closing, when the token or the refresh token is empty.
        /// </summary>
        private void HandleSuccessfulLogin(LoginResponse loginResponse, string email)
        {
            // Récupérer toutes les informations nécessaires depuis la réponse
            string token = loginResponse.Token;
            string refreshToken = loginResponse.RefreshToken;
            // ToUniversalTime leaves a value of Utc kind unchanged and shifts a Local or
            // Unspecified value by the machine's offset.
            DateTime refreshTokenExpiration = loginResponse.RefreshTokenExpiration.ToUniversalTime();
            string sessionId = loginResponse.SessionId;
            DateTime sessionExpiration = loginResponse.SessionExpiration.ToUniversalTime();

            // Vérifier que les informations requises sont présentes
            if (string.IsNullOrEmpty(token))
            {
                System.Windows.MessageBox.Show(
                    "Error: Authentication token is missing.",
                    "Login Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Calculer l'expiration du token
            DateTime tokenExpiration = DateTime.UtcNow.AddMinutes(loginResponse.TokenDuration);


            // Vérifier que les tokens et la session sont toujours présents
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(refreshToken))
            {
                System.Windows.MessageBox.Show(
                    "Error: Authentication tokens are empty.",
                    "Login Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Sauvegarder les paramètres dans les Properties.Settings
            Settings.Default.Token = token;
            Settings.Default.RefreshToken = refreshToken;
            // These values are already UTC, so the second ToUniversalTime does not change them.
            Settings.Default.TokenExpiration = tokenExpiration.ToUniversalTime();
            Settings.Default.RefreshTokenExpiration = refreshTokenExpiration.ToUniversalTime();
            Settings.Default.SessionId = sessionId;
            Settings.Default.SessionExpiration = sessionExpiration.ToUniversalTime();
            Settings.Default.Email = email;
            // Auto-login and splash preferences are persisted only when a login succeeds.
            Settings.Default.AutoLogin = AutoLoginCheckBox.IsChecked ?? false;
            Settings.Default.ShowSplash = ShowSplashCheckBox.IsChecked ?? false;

            Settings.Default.Save();

            // Gérer le mot de passe
            if (RememberPasswordCheckBox.IsChecked ?? false)
            {
                // The password is read from PasswordBox, not from the request. In an auto-login,
                // that box was filled earlier by LoadRememberedPassword.
                SavePassword(PasswordBox.Password);
            }
            else
            {
                RemoveSavedPassword();
            }

            // The duration is set before the cycle starts, so TokenManager has it when
            // StartTokenRefreshCycle runs.
            TokenManager.Instance.TokenDuration = loginResponse.TokenDuration;
            TokenManager.Instance.StartTokenRefreshCycle();

            // Must come before Close; otherwise LoginWindow_Closing would treat the close as a
            // cancelled login.
            LoginSuccessful = true;
            this.Close();
        }

        /// <summary>
        /// Encrypts the password with DPAPI for the CurrentUser scope and no extra entropy, so only
        /// the same Windows user can decrypt it. The bytes are stored as Base64 because the setting
        /// is a string.
        /// </summary>
        private void SavePassword(string password)
        {
            try
            {
                byte[] protectedData = System.Security.Cryptography.ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(password),
                    null,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser
                );

                string encryptedPassword = Convert.ToBase64String(protectedData);
                Settings.Default.EncryptedPassword = encryptedPassword;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    "Failed to save password securely: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Fills the password box from the DPAPI-protected setting. Bad Base64 or data protected by
        /// another user produces an error box and leaves the box empty.
        /// </summary>
        private void LoadRememberedPassword()
        {
            string encryptedPassword = Settings.Default.EncryptedPassword;

            if (!string.IsNullOrEmpty(encryptedPassword))
            {
                try
                {
                    byte[] protectedData = Convert.FromBase64String(encryptedPassword);

                    byte[] unprotectedData = ProtectedData.Unprotect(
                        protectedData,
                        null,
                        DataProtectionScope.CurrentUser
                    );

                    string decryptedPassword = Encoding.UTF8.GetString(unprotectedData);

                    PasswordBox.Password = decryptedPassword;
                    // Ticking the box means the next successful login saves the password again
                    // instead of removing it.
                    RememberPasswordCheckBox.IsChecked = true;
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        "Failed to load saved password: " + ex.Message,
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        private void RemoveSavedPassword()
        {
            try
            {
                // An empty string is what both the load and the auto-login code read as "no saved
                // password".
                Settings.Default.EncryptedPassword = string.Empty;
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    "Failed to remove saved password: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs only when AutoLogin is on and both the email and the encrypted password are stored.
        /// It decrypts on its own, independently of the password box, and then goes through the
        /// normal PerformLoginAsync flow.
        /// </summary>
        private async Task AttemptAutoLoginAsync()
        {

            if (Settings.Default.AutoLogin)
            {
                string email = Settings.Default.Email;
                string encryptedPassword = Settings.Default.EncryptedPassword;

                if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(encryptedPassword))
                {
                    try
                    {
                        byte[] protectedData = Convert.FromBase64String(encryptedPassword);

                        byte[] unprotectedData = ProtectedData.Unprotect(
                            protectedData,
                            null,
                             DataProtectionScope.CurrentUser
                        );

                        string decryptedPassword = Encoding.UTF8.GetString(unprotectedData);

                        // Tentez de vous connecter
                        await PerformLoginAsync(email, decryptedPassword);
                    }
                    catch (Exception ex)
                    {
                        // Only decryption errors reach this catch; PerformLoginAsync reports its
                        // own failures.
                        System.Windows.MessageBox.Show(
                            "Error during autologin: " + ex.Message,
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }


        }
        #endregion

        /// <summary>
        /// Posts the email to the resend endpoint and reports the outcome in a message box. Network
        /// errors are caught and shown rather than thrown to the caller.
        /// </summary>
        private async Task ResendActivationEmailAsync(string email)
        {
            try
            {
                var resendData = JsonConvert.SerializeObject(new
                {
                    Email = email
                });

                var content = new StringContent(resendData, Encoding.UTF8, "application/json");

                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync($"{Settings.Default.AuthServiceUrl}/api/Auth/resend-activation-email", content);

                    if (response.IsSuccessStatusCode)
                    {
                        MessageBox.Show(
                            "A new activation email has been sent. Please check your inbox.",
                            "Information",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                    else
                    {
                        // The server's error body is shown to the user verbatim.
                        var result = await response.Content.ReadAsStringAsync();

                        MessageBox.Show(
                            "Error while resending activation email : " + result,
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "An error has occurred: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses the trimmed address in the email box; an empty box only shows a warning.
        /// </summary>
        private async void ResendActivationEmailButton_Click(object sender, RoutedEventArgs e)
        {
            string email = EmailTextBox.Text.Trim();

            if (string.IsNullOrEmpty(email))
            {
                MessageBox.Show(
                    "Please enter your email address.",
                    "Warning",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            await ResendActivationEmailAsync(email);
        }

        private void GoToRegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // Hide does not raise Closing, but setting _isLoggingIn keeps the exit prompt away if
            // this window is closed while registering. OnActivated clears both flags when this
            // window is activated again.
            _isLoggingIn = true;
            _isRegistering = true;
            RegisterWindow registerWindow = new RegisterWindow(this);
            registerWindow.Show();
            this.Hide();
        }

        private void ForgotPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            ForgotAndResetPasswordWindow forgotPasswordWindow = new ForgotAndResetPasswordWindow();
            // ShowDialog is modal, so this window is blocked until the password window closes.
            forgotPasswordWindow.ShowDialog();
        }

        private void LoginWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The prompt appears only for a manual close with no successful login and no login or
            // registration in progress. Yes shuts down the whole application, and No cancels the
            // close.
            if (!LoginSuccessful && !_isLoggingIn)
            {
                var result = MessageBox.Show(
                    "Do you really want to exit?",
                    "Confirm Exit",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }

        public void SetStatusMessage(string message)
        {
            // This sets a control, so it must be called on the UI thread.
            StatusLabel.Text = message;
        }
    }
}
