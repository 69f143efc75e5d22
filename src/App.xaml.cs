using System.Windows;

namespace ASADedicatedManager
{
    /// <summary>
    /// The login gate comes first; closing it without a login, even while one is in progress,
    /// ends the program. After a login the splash screen, when asked for, covers the main
    /// window's start.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Shown modeless: the login window hides while RegisterWindow is open, which would end
            // a modal loop.
            var loginWindow = new LoginWindow();
            loginWindow.Closed += (s, args) =>
            {
                if (loginWindow.LoginSuccessful)
                {
                    ShowMainWindow(loginWindow.ShowSplashScreen);
                }
                else
                {
                    Shutdown();
                }
            };
            loginWindow.Show();
        }

        private void ShowMainWindow(bool showSplash)
        {
            SplashScreen splash = null;
            if (showSplash)
            {
                splash = new SplashScreen();
                splash.Show();
            }

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.ContentRendered += (s, args) => splash?.Close();
            mainWindow.Show();
        }
    }
}
