/*
 * Appends timestamped messages to appupdate.log in the application's base directory, and reports
 * write failures in a dialog instead of throwing.
 */
using System;
using System.IO;

public class LoggerUpdate
{
    private static readonly string logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appupdate.log");

    public static void LogErrorUpdate(string message)
    {
        try
        {
            var logMessage = $"{DateTime.Now}: {message}\n";
            // Locking on the one static path string makes threads in this process append one at a
            // time.
            lock (logFilePath)
            {
                var directoryPath = Path.GetDirectoryName(logFilePath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                File.AppendAllText(logFilePath, logMessage);
            }
        }
        catch (Exception ex)
        {
            // The error is shown to the user and swallowed, so callers never get an exception from
            // logging.
            System.Windows.MessageBox.Show("Failed to log error: " + ex.Message, "Logging Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
