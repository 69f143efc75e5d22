/*
 * Reacts to checkbox toggles and text edits on a server tab. One dispatcher, keyed by checkbox
 * name, keeps options consistent: it disables and clears dependent boxes, makes groups of boxes
 * mutually exclusive, and checks prerequisites, warning the user and unticking the box that was
 * just ticked when they are not met. Some cases also start or stop the timers held in fields, such
 * as destroyDinosTimer, updateTimer and countdownTimer. Every setting that is saved goes through
 * the same load, modify and save cycle on the "serverProfil" profile, and a new UserProfile is
 * used when loading returns null. The longest flow is the store conversion: it launches the
 * server, waits for it, stops it, then locks the store mode both in the profile and in the UI.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ASADedicatedManager
{
    public partial class ServerTab
    {
        #region Public Methods For Checkboxes

        /// <summary>
        /// Applies the side effects of one checkbox changing state, chosen by matching checkBoxName
        /// against the case labels. A name with no matching case does nothing. It is async void, so
        /// callers cannot await it. The two cases that await return control to the UI thread
        /// mid-way, and other events can run before they finish. An exception thrown outside their
        /// try blocks is not caught here.
        /// </summary>
        private async void AdditionalCheckBoxProcessing(string checkBoxName, bool isChecked)
        {
            // Until the profile has been loaded, toggles cause no side effects and nothing is
            // saved.
            if (!isProfileLoaded) return;

            // The case labels are literal control names, so renaming a control in XAML without
            // updating its label here silently disables that case.
            switch (checkBoxName)
            {
                case "CustomMapActivatedCheckBox":
                    // Saving and refreshing the map UI are handled by UpdateCustomMapSettings,
                    // which checks isProfileLoaded again on its own.
                    UpdateCustomMapSettings(isChecked);
                    break;

                case "EnableAffinityCheckBox":
                    if (isChecked)
                    {
                        // The core list is rebuilt before the list box becomes visible, so the
                        // user never sees a stale list of cores.
                        InitializeCpuCoreList();
                        CpuCoreListBox.Visibility = Visibility.Visible;
                        ApplyAffinityButton.Visibility = Visibility.Visible;
                        BtnSelectAll.Visibility = Visibility.Visible;
                        BtnClearAll.Visibility = Visibility.Visible;
                        BtnInvert.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Unticking only hides the affinity controls; it does not clear any saved
                        // core selection.
                        CpuCoreListBox.Visibility = Visibility.Collapsed;
                        ApplyAffinityButton.Visibility = Visibility.Collapsed;
                        BtnSelectAll.Visibility = Visibility.Collapsed;
                        BtnClearAll.Visibility = Visibility.Collapsed;
                        BtnInvert.Visibility = Visibility.Collapsed;
                    }
                    break;

                case "MultiHomeCheckBox":
                    // The IP text box is editable only while multi-home is on. The use-IP box is
                    // ticked or unticked along with it.
                    MultiHomeTextBox.IsEnabled = isChecked;
                    UseMultiHomeIpCheckBox.IsChecked = isChecked;
                    break;

                case "UseMultiHomeIpCheckBox":
                    // The IP combo box and the multi-home IP are alternatives: the combo is
                    // enabled exactly when UseMultiHomeIpCheckBox is unticked.
                    ipAddressComboBox.IsEnabled = !isChecked;
                    break;

                case "ShutdownServerCheckBox":
                    HandleShutdownServerCheckBox(isChecked);
                    break;

                case "EnableClusterCheckBox":
                    if (isChecked)
                    {
                        // A cluster cannot be enabled until a Cluster ID exists. On a blank or
                        // whitespace-only ID the box is unticked again and the method returns, so
                        // the dependent boxes stay disabled.
                        if (string.IsNullOrWhiteSpace(ClutserIdTextBox.Text))
                        {
                            MessageBox.Show("Please generate the Cluster ID before continuing.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                            EnableClusterCheckBox.IsChecked = false;
                            return;
                        }
                        EnableClusterCustomPathCheckBox.IsEnabled = true;
                        EnableNoTransferFromFilteringCheckBox.IsEnabled = true;
                    }
                    else
                    {
                        // Each dependent box is cleared before it is disabled, so a disabled box
                        // is never left ticked. Here isChecked is false, so IsEnabled becomes
                        // false.
                        EnableClusterCustomPathCheckBox.IsChecked = false;
                        EnableClusterCustomPathCheckBox.IsEnabled = isChecked;
                        EnableNoTransferFromFilteringCheckBox.IsChecked = false;
                        EnableNoTransferFromFilteringCheckBox.IsEnabled = isChecked;
                    }
                    break;

                case "EnableClusterCustomPathCheckBox":
                    // The custom path option needs a non-blank path. When it is missing, the
                    // no-transfer filtering box is cleared as well.
                    if (isChecked && string.IsNullOrWhiteSpace(ClutserPathTextBox.Text))
                    {
                        MessageBox.Show("Please fill in the Clutser Path before continuing.", "Attention", MessageBoxButton.OK, MessageBoxImage.Warning);
                        EnableClusterCustomPathCheckBox.IsChecked = false;
                        EnableNoTransferFromFilteringCheckBox.IsChecked = false;
                    }
                    break;

                case "ServerRCONOutputTribeLogsCheckBox":
                    if (isChecked)
                    {
                        servergamelogincludetribelogsCheckBox.IsEnabled = true;
                    }
                    else
                    {
                        // The tribe-log option depends on this one. Unticking clears it and then
                        // disables it; isChecked is false here.
                        servergamelogincludetribelogsCheckBox.IsChecked = false;
                        servergamelogincludetribelogsCheckBox.IsEnabled = isChecked;
                    }
                    break;

                case "NoDinosCheckBox":
                    if (isChecked)
                    {
                        // With no dinos at all, none of the four "except" variants can apply, so
                        // they are cleared first and then locked.
                        NoDinosExceptForcedSpawnCheckBox.IsChecked = false;
                        NoDinosExceptStreamingSpawnCheckBox.IsChecked = false;
                        NoDinosExceptManualSpawnCheckBox.IsChecked = false;
                        NoDinosExceptWaterSpawnCheckBox.IsChecked = false;

                        NoDinosExceptForcedSpawnCheckBox.IsEnabled = false;
                        NoDinosExceptStreamingSpawnCheckBox.IsEnabled = false;
                        NoDinosExceptManualSpawnCheckBox.IsEnabled = false;
                        NoDinosExceptWaterSpawnCheckBox.IsEnabled = false;
                    }
                    else
                    {
                        // Unticking re-enables all four variants, each starting unticked because
                        // the branch above cleared them.
                        NoDinosExceptForcedSpawnCheckBox.IsEnabled = true;
                        NoDinosExceptStreamingSpawnCheckBox.IsEnabled = true;
                        NoDinosExceptManualSpawnCheckBox.IsEnabled = true;
                        NoDinosExceptWaterSpawnCheckBox.IsEnabled = true;
                    }
                    break;

                case "EnableDestroyWildDinosCheckBox":
                    // A schedule starts only when the box is ticked and the server is running.
                    // Ticking it while the server is stopped takes the else branch, and the label
                    // reads "not scheduled".
                    if (isChecked && IsServerRunning)
                    {
                        SetTimerDestroyWildDinos();
                        ConfigureUpdateTimerDestroyDinos(true);
                    }
                    else
                    {
                        // Passing Timeout.Infinite for both due time and period stops the
                        // threading timer from firing without disposing it.
                        destroyDinosTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        ConfigureUpdateTimerDestroyDinos(false);
                        remainingTimeLabel.Content = "Next execution not scheduled";
                    }
                    break;

                case "NoDinosExceptForcedSpawnCheckBox":
                    // The four "except" variants exclude one another. Ticking one clears and locks
                    // the other three; unticking unlocks them.
                    ManageExclusiveCheckBoxes(isChecked, NoDinosExceptStreamingSpawnCheckBox, NoDinosExceptManualSpawnCheckBox, NoDinosExceptWaterSpawnCheckBox);
                    break;

                case "NoDinosExceptStreamingSpawnCheckBox":
                    ManageExclusiveCheckBoxes(isChecked, NoDinosExceptForcedSpawnCheckBox, NoDinosExceptManualSpawnCheckBox, NoDinosExceptWaterSpawnCheckBox);
                    break;

                case "NoDinosExceptManualSpawnCheckBox":
                    ManageExclusiveCheckBoxes(isChecked, NoDinosExceptForcedSpawnCheckBox, NoDinosExceptStreamingSpawnCheckBox, NoDinosExceptWaterSpawnCheckBox);
                    break;

                case "NoDinosExceptWaterSpawnCheckBox":
                    ManageExclusiveCheckBoxes(isChecked, NoDinosExceptForcedSpawnCheckBox, NoDinosExceptStreamingSpawnCheckBox, NoDinosExceptManualSpawnCheckBox);
                    break;

                case "onethreadCheckBox":
                    // The three thread options form a second exclusive group of the same kind. For
                    // example, ticking onethreadCheckBox unticks and disables
                    // forceuseperfthreadsCheckBox and noperfthreadsCheckBox.
                    ManageExclusiveCheckBoxes(isChecked, forceuseperfthreadsCheckBox, noperfthreadsCheckBox);
                    break;

                case "forceuseperfthreadsCheckBox":
                    ManageExclusiveCheckBoxes(isChecked, onethreadCheckBox, noperfthreadsCheckBox);
                    break;

                case "noperfthreadsCheckBox":
                    ManageExclusiveCheckBoxes(isChecked, onethreadCheckBox, forceuseperfthreadsCheckBox);
                    break;

                case "EnableAPICheckBox":
                    // Both console options need the API, so disabling the API clears and locks
                    // them and blanks the DLL status text.
                    if (!isChecked)
                    {
                        ShowAPIConsoleCheckBox.IsChecked = false;
                        ShowAPIConsoleCheckBox.IsEnabled = false;

                        UseOldconsoleCheckBox.IsChecked = false;
                        UseOldconsoleCheckBox.IsEnabled = false;
                        LabelDllStatus.Content = "";
                    }
                    else
                    {
                        // The API loader and the DLL mode exclude each other. Enabling the API
                        // unticks the DLL box, calls DisableDllLoaderFiles, and tells the user the
                        // DLL was removed.
                        ShowAPIConsoleCheckBox.IsEnabled = true;
                        UseOldconsoleCheckBox.IsEnabled = true;

                        UseDllInsteadApiloaderCheckBox.IsChecked = false;
                        DisableDllLoaderFiles();
                        LabelDllStatus.Content = "Version.dll removed. Reinstall DLL if you want to use it again.";
                    }
                    break;

                case "UseDllInsteadApiloaderCheckBox":
                    if (isChecked)
                    {
                        try
                        {
                            // EnableAPICheckBox is unticked only after InstallModeDll completes.
                            // If it throws, the message is shown and the API box and the DLL box
                            // keep their current states.
                            await InstallModeDll();
                            EnableAPICheckBox.IsChecked = false;
                            LabelDllStatus.Content = "";
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Erreur : " + ex.Message);
                        }
                    }
                    break;

                case "ShowAPIConsoleCheckBox":
                    if (isChecked)
                    {
                        // The comparison is against false, so an indeterminate (null) API box
                        // passes this check.
                        if (EnableAPICheckBox.IsChecked == false)
                        {
                            MessageBox.Show(
                                "The API is disabled. Please enable it using the Enable API checkbox.",
                                "API Disabled",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                            );
                            ShowAPIConsoleCheckBox.IsChecked = false;
                            return;
                        }
                        else if (!System.IO.Directory.Exists(System.IO.Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ArkApi")))
                        {
                            MessageBox.Show(
                                "The ArkAPI is not installed. Please install the API using the dedicated button before proceeding.",
                                "API Not Installed",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                            ShowAPIConsoleCheckBox.IsChecked = false;
                        }
                    }
                    break;

                case "UseOldconsoleCheckBox":
                    if (isChecked)
                    {
                        // The dependent boxes are changed before the API checks run: the old
                        // console forces the API console on and locked, and turns off hiding the
                        // console.
                        HideConsoleCheckBox.IsEnabled = false;
                        HideConsoleCheckBox.IsChecked = false;

                        ShowAPIConsoleCheckBox.IsChecked = true;
                        ShowAPIConsoleCheckBox.IsEnabled = false;

                        if (EnableAPICheckBox.IsChecked == false)
                        {
                            MessageBox.Show(
                                "The API is disabled. Please enable it using the Enable API checkbox.",
                                "API Disabled",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                            );
                            // On either failed check only UseOldconsoleCheckBox itself is unticked
                            // here. The boxes changed above are restored by the else branch when
                            // the box is unticked.
                            UseOldconsoleCheckBox.IsChecked = false;
                            return;
                        }
                        else if (!System.IO.Directory.Exists(System.IO.Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ArkApi")))
                        {
                            MessageBox.Show(
                                "The ArkAPI is not installed. Please install the API using the dedicated button before proceeding.",
                                "API Not Installed",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                            UseOldconsoleCheckBox.IsChecked = false;
                        }
                    }
                    else
                    {
                        // Unticking the old console unlocks the hide-console and API console boxes
                        // but leaves their checked states as they are.
                        HideConsoleCheckBox.IsEnabled = true;
                        ShowAPIConsoleCheckBox.IsEnabled = true;
                    }
                    break;

                case "OverrideIniPortsCheckBox":
                    if (isChecked)
                    {
                        // Either way, RCON ends disabled, so it cannot be toggled by the user
                        // while this option drives it. When the ports are overridden it is forced
                        // on.
                        RCONEnabledCheckBox.IsEnabled = true;
                        RCONEnabledCheckBox.IsChecked = true;
                        RCONEnabledCheckBox.IsEnabled = false;
                    }
                    else
                    {
                        // Without the override, RCON is forced off and stays locked.
                        RCONEnabledCheckBox.IsChecked = false;
                        RCONEnabledCheckBox.IsEnabled = false;
                    }
                    break;

                case "UseZenvabexAdvancedMessagesAscendedCheckBox":
                    if (isChecked)
                    {
                        // The plugin has three prerequisites, checked in order: the API is
                        // enabled, the API folder exists, and the plugin folder exists. Each
                        // failure unticks the box.
                        if (EnableAPICheckBox.IsChecked == false)
                        {
                            MessageBox.Show(
                                "The API is disabled. Please enable it using the Enable API checkbox.",
                                "API Disabled",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                            );
                            UseZenvabexAdvancedMessagesAscendedCheckBox.IsChecked = false;
                            return;
                        }
                        else if (!System.IO.Directory.Exists(System.IO.Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ArkApi")))
                        {
                            MessageBox.Show(
                                "The ArkAPI is not installed. Please install the API using the dedicated button before proceeding.",
                                "API Not Installed",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                            UseZenvabexAdvancedMessagesAscendedCheckBox.IsChecked = false;
                            return;
                        }

                        // The plugin is detected only by its directory under the API Plugins
                        // folder; the folder's contents are not inspected.
                        string pluginPath = Path.Combine(serverPath, "ShooterGame", "Binaries", "Win64", "ArkApi", "Plugins", "AdvancedMessagesAscended");
                        if (!Directory.Exists(pluginPath))
                        {
                            var result = MessageBox.Show(
                                "The plugin 'AdvancedMessagesAscended' is not installed. Would you like to install it now?",
                                "Plugin Not Found",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning
                            );

                            if (result == MessageBoxResult.Yes)
                            {
                                // Answering Yes passes the same path that was just tested to the
                                // installer and leaves the box ticked.
                                InstallAdvancedMessagesAscendedPlugin(pluginPath);
                            }
                            else
                            {
                                UseZenvabexAdvancedMessagesAscendedCheckBox.IsChecked = false;
                            }
                        }
                    }
                    break;

                case "AutoUpdateCheckBox":
                    HandleAutoUpdateCheckBox(isChecked);
                    break;

                case "RestartAfterShutdownCheckBox":
                    if (isChecked)
                    {
                        // The wild-dino destruction on shutdown depends on restart-after-shutdown.
                        // It is enabled only while this box is ticked, and cleared and locked
                        // otherwise.
                        DestroyWildDinoAfterShutdownCheckBox.IsEnabled = true;
                    }
                    else
                    {
                        DestroyWildDinoAfterShutdownCheckBox.IsChecked = false;
                        DestroyWildDinoAfterShutdownCheckBox.IsEnabled = false;
                    }
                    break;

                case "converttostoreCheckBox":
                    if (isChecked)
                    {
                        // Before any prompt, the store option is forced on and both boxes are
                        // locked. Every exit path below has to undo this: it unticks the
                        // conversion box, unlocks it, and leaves usestore unticked and locked.
                        var usestoreCheckBox = (CheckBox)FindName("usestoreCheckBox");
                        usestoreCheckBox.IsChecked = true;
                        usestoreCheckBox.IsEnabled = false;
                        ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = false;

                        var result = MessageBox.Show(
                            "- This process is critical and irreversible. It will convert non-stored data to stored data, and this change cannot be undone.\n\n" +
                            "- The server will be automatically launched and then stopped 60 seconds after it has started.\n\n" +
                            "- Please ensure that the server is stopped before starting this process.\n\n" +
                            "- Do not interrupt the process, wait for the conversion to complete.\n\n" +
                            "- Do you want to proceed?",
                            "Confirm Critical Conversion Process",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Warning
                        );

                        // Any answer other than Yes restores the boxes and aborts before the
                        // server is touched.
                        if (result != MessageBoxResult.Yes)
                        {
                            ((CheckBox)FindName("converttostoreCheckBox")).IsChecked = false;
                            ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = true;
                            usestoreCheckBox.IsChecked = false;
                            usestoreCheckBox.IsEnabled = false;
                            return;
                        }

                        // Conversion must start from a stopped server. The running check comes
                        // after the confirmation, so the user is asked first and then told to stop
                        // the server.
                        if (IsServerRunning)
                        {
                            MessageBox.Show(
                                "The server is currently running. Please stop the server before starting the conversion process.",
                                "Server Running",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information
                            );
                            ((CheckBox)FindName("converttostoreCheckBox")).IsChecked = false;
                            ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = true;
                            usestoreCheckBox.IsChecked = false;
                            usestoreCheckBox.IsEnabled = false;
                            return;
                        }

                        MessageBox.Show(
                            "📌 Conversion Process Overview 📌\n\n" +
                            "This process converts non-stored data into stored data, which is irreversible. Please follow these steps carefully:\n\n" +
                            "1️⃣ Ensure the server is stopped before starting the conversion.\n" +
                            "2️⃣ The server will automatically launch and the system will wait up to 1 hour (3600 seconds) for it to fully start.\n" +
                            "3️⃣ Once the server is running, the system will wait an additional 60 seconds to ensure stability.\n" +
                            "4️⃣ After this delay, the server will be automatically stopped.\n" +
                            "5️⃣ The conversion process will be finalized, and the system will enforce the new storage mode.\n\n" +
                            "⚠ Important Notes:\n" +
                            " - Do not interrupt the process.\n" +
                            " - If the server does not start within 1 hour, an error will be displayed.\n" +
                            " - If an issue occurs, use the Emergency Unlock feature only as a last resort.\n\n" +
                            "✅ Once completed successfully, the 'Use Store' option will be locked to prevent further modifications.",
                            "Conversion Information",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information
                        );

                        try
                        {
                            // The main window is kept on top during the run, and its earlier
                            // Topmost value is restored on both normal outcomes.
                            var mainWindow = Application.Current.MainWindow;
                            bool originalTopmost = mainWindow.Topmost;
                            mainWindow.Topmost = true;

                            var conversionProgressBar = (ProgressBar)FindName("ConversionProgressBar");
                            conversionProgressBar.Visibility = Visibility.Visible;
                            conversionProgressBar.Value = 0;
                            // 3660 seconds matches the polling cap: 720 polls × 5 s = 3600 s, plus
                            // the 60 s stabilisation phase.
                            conversionProgressBar.Maximum = 3660;

                            // Elapsed time is measured from this moment, so the time LaunchServer
                            // takes to return already counts toward the progress bar.
                            var processStart = DateTime.Now;

                            // LaunchServer(true) is awaited first; the loop below then waits for
                            // IsServerRunning to become true.
                            await LaunchServer(true);

                            int maxAttempts = 720;
                            int attempt = 0;
                            // Polls every 5 s, up to 720 times. If the server is already running
                            // when LaunchServer returns, the loop body never runs and the bar
                            // stays at 0.
                            while (!IsServerRunning && attempt < maxAttempts)
                            {
                                await Task.Delay(5000);
                                attempt++;
                                // The bar shows elapsed seconds capped at its Maximum. For
                                // example, after 40 polls roughly 200 s have passed, so Value is
                                // about 200 of 3660.
                                var elapsedTime = (DateTime.Now - processStart).TotalSeconds;
                                if (elapsedTime > conversionProgressBar.Maximum)
                                {
                                    elapsedTime = conversionProgressBar.Maximum;
                                }
                                conversionProgressBar.Value = elapsedTime;
                            }

                            if (IsServerRunning)
                            {
                                // The server control buttons are disabled for the stabilisation
                                // wait and the stop, so the user cannot interfere.
                                Launch.IsEnabled = false;
                                Restart.IsEnabled = false;
                                StopServer.IsEnabled = false;
                                KillServer.IsEnabled = false;

                                // The second phase continues from wherever the first stopped. For
                                // example, if the server came up after 3 polls, Value is about 15,
                                // Maximum becomes 75, and the 60 one-second steps fill the bar to
                                // exactly 75.
                                double phase1Elapsed = conversionProgressBar.Value;

                                conversionProgressBar.Maximum = phase1Elapsed + 60;
                                for (int i = 0; i < 60; i++)
                                {
                                    await Task.Delay(1000);
                                    conversionProgressBar.Value = phase1Elapsed + i + 1;
                                }

                                // The server is stopped before the profile is changed, so the
                                // success flags are written only after a full start, stability
                                // wait and stop.
                                await BoolStopServer(true);

                                // The saved profile records success, forces usestore on and clears
                                // the pending conversion flag. The usestore case later reads
                                // converttostoresucces to refuse unticking.
                                var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                                profile.converttostoresucces = true;
                                profile.usestore = true;
                                profile.converttostore = false;
                                profileManager.SaveProfile(profile, "serverProfil");

                                ((CheckBox)FindName("usestoreCheckBox")).IsChecked = true;
                                ((CheckBox)FindName("usestoreCheckBox")).IsEnabled = false;
                                ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = false;
                                ((CheckBox)FindName("converttostoreCheckBox")).IsChecked = false;
                                ((CheckBox)FindName("BackupTransferPlayerDatasCheckBox")).IsEnabled = true;

                                // Topmost and the progress bar are reset before the success
                                // message, so the dialog is not blocked by the topmost window.
                                mainWindow.Topmost = originalTopmost;
                                conversionProgressBar.Visibility = Visibility.Collapsed;
                                MessageBox.Show(
                                    "Conversion process completed successfully.",
                                    "Conversion Complete",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information
                                );
                            }
                            else
                            {
                                // Timeout path: after 720 polls the server is still not running.
                                // The window and boxes are restored, and no profile change is
                                // made.
                                mainWindow.Topmost = originalTopmost;
                                conversionProgressBar.Visibility = Visibility.Collapsed;
                                MessageBox.Show(
                                    "The server did not start within the allocated time (1 hour). Please check the server logs.",
                                    "Server Startup Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error
                                );
                                ((CheckBox)FindName("converttostoreCheckBox")).IsChecked = false;
                                ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = true;
                                ((CheckBox)FindName("usestoreCheckBox")).IsChecked = false;
                                ((CheckBox)FindName("usestoreCheckBox")).IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the flow clears Topmost, hides the bar and restores
                            // the boxes the same way the timeout does. The profile is not updated.
                            Application.Current.MainWindow.Topmost = false;
                            ((ProgressBar)FindName("ConversionProgressBar")).Visibility = Visibility.Collapsed;
                            MessageBox.Show(
                                "An error occurred during the conversion process: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                            );
                            ((CheckBox)FindName("converttostoreCheckBox")).IsChecked = false;
                            ((CheckBox)FindName("converttostoreCheckBox")).IsEnabled = true;
                            ((CheckBox)FindName("usestoreCheckBox")).IsChecked = false;
                            ((CheckBox)FindName("usestoreCheckBox")).IsEnabled = false;
                        }
                    }
                    break;

                case "usestoreCheckBox":
                    if (!isChecked)
                    {
                        // Once a conversion has succeeded, usestore cannot be turned off: the box
                        // is ticked again. If no profile loads, or it has no success flag,
                        // unticking is allowed.
                        var profileCheck = profileManager.LoadProfile("serverProfil");
                        if (profileCheck != null && profileCheck.converttostoresucces)
                        {
                            MessageBox.Show(
                                "The 'usestore' option is mandatory after a successful conversion. It has been re-enabled automatically.",
                                "Option Required",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                            );
                            ((CheckBox)FindName("usestoreCheckBox")).IsChecked = true;
                        }
                    }
                    break;

                case "BackupTransferPlayerDatasCheckBox":
                    var backupTransferPlayerDatasCheckBox = (CheckBox)FindName("BackupTransferPlayerDatasCheckBox");
                    var usestoreCheckBoxRef = (CheckBox)FindName("usestoreCheckBox");
                    // The backup option needs usestore ticked. An unticked or indeterminate
                    // usestore box forces the backup box off.
                    if (usestoreCheckBoxRef?.IsChecked != true)
                    {
                        // Detaching CheckBox_CheckedChanged first means the programmatic uncheck
                        // on the box does not raise it. The handler is reattached afterwards, so
                        // later user clicks are handled again.
                        backupTransferPlayerDatasCheckBox.Checked -= CheckBox_CheckedChanged;
                        backupTransferPlayerDatasCheckBox.Unchecked -= CheckBox_CheckedChanged;

                        MessageBox.Show(
                            "The 'BackupTransferPlayerDatas' option requires 'usestore' to be enabled. It has been disabled automatically.",
                            "Option Dependency",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning
                        );

                        backupTransferPlayerDatasCheckBox.IsChecked = false;

                        backupTransferPlayerDatasCheckBox.Checked += CheckBox_CheckedChanged;
                        backupTransferPlayerDatasCheckBox.Unchecked += CheckBox_CheckedChanged;
                    }
                    break;
            }
        }

        #endregion // Public Methods For Checkboxes


        #region checkboxes Functions

        /// <summary>
        /// Re-applies the shutdown schedule UI from the checkbox's current state. A null checkbox
        /// state counts as unticked.
        /// </summary>
        private void InitializeShutdownServerState()
        {
            bool isChecked = ShutdownServerCheckBox.IsChecked ?? false;
            HandleShutdownServerCheckBox(isChecked);
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so it can be called from
        /// timer or worker threads. Both ticking and unticking cancel any running countdown, and
        /// the border colour reflects the new state.
        /// </summary>
        private void HandleShutdownServerCheckBox(bool isChecked)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Stops the countdown only when it exists and is running. Ticking the box never
                // starts it here, so the label always reads not scheduled afterwards.
                if (countdownTimer != null && countdownTimer.IsEnabled)
                    countdownTimer.Stop();
                CountdownLabel.Content = "Next shutdown not scheduled";

                if (isChecked)
                {
                    BorderAdvancedSchedule.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGreen);
                }
                else
                {
                    BorderAdvancedSchedule.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                }
            });
        }

        /// <summary>
        /// Re-applies the auto-update state from the checkbox. A null checkbox state counts as
        /// unticked.
        /// </summary>
        private void InitializeAutoUpdateState()
        {
            bool isChecked = AutoUpdateCheckBox.IsChecked ?? false;
            HandleAutoUpdateCheckBox(isChecked);
        }

        /// <summary>
        /// Turns the hourly update check on or off. Dispatcher.Invoke makes the calls synchronous
        /// on the UI thread, so the timer, flag, nextUpdateTime and border change together.
        /// </summary>
        private void HandleAutoUpdateCheckBox(bool isChecked)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (isChecked)
                {
                    IsAutoUpdateDedicatedEnabled = true;
                    // The threading timer first fires one hour from now and then every hour.
                    // nextUpdateTime is stored in UTC to match.
                    updateTimer.Change(TimeSpan.FromHours(1), TimeSpan.FromHours(1));
                    nextUpdateTime = DateTime.UtcNow.Add(TimeSpan.FromHours(1));
                    // The interval combo value is read only after the one-hour default schedule
                    // has been set.
                    IntervalAutoUpdateReadDefaultComboBoxValue();
                    StartUiUpdateTimer();
                    Borderautoupdate.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGreen);
                }
                else
                {
                    IsAutoUpdateDedicatedEnabled = false;
                    updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    // DateTime.MinValue stands for "no check scheduled" once the timer is stopped
                    // with Timeout.Infinite.
                    nextUpdateTime = DateTime.MinValue;
                    StopUiUpdateTimer();
                    Borderautoupdate.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                    TimeRemainingLabel.Content = "Next check for update not scheduled";
                }
            });
        }

        /// <summary>
        /// Keeps one box in a group exclusive against the boxes passed in. Every passed box is
        /// unticked in both directions: ticking also locks them, and unticking unlocks them. With
        /// no boxes passed, it does nothing.
        /// </summary>
        private void ManageExclusiveCheckBoxes(bool isChecked, params CheckBox[] checkBoxesToManage)
        {
            foreach (var checkBox in checkBoxesToManage)
            {
                checkBox.IsChecked = false;
                checkBox.IsEnabled = !isChecked;
            }

            if (!isChecked)
            {
                foreach (var checkBox in checkBoxesToManage)
                {
                    checkBox.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Saves the custom-map flag to the profile immediately, then refreshes the directory list,
        /// folder combo and map file in both directions. Only the save-directory name, the border
        /// colour and the label differ between the two branches.
        /// </summary>
        private void UpdateCustomMapSettings(bool isEnabled)
        {
            if (!isProfileLoaded) return;

            var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
            profile.CutomMapActivated = isEnabled;
            profileManager.SaveProfile(profile, "serverProfil");

            if (isEnabled)
            {
                ListDirectories();
                LoadFoldersIntoComboBox("");
                RestoreMapFile();
                // The alternate save directory name is the last segment of the trimmed custom map
                // path. For example, C:\Maps\MyMap gives MyMap. A path ending in a separator gives
                // an empty name.
                AltSaveDirectoryNameTextBox.Text = System.IO.Path.GetFileName(CustomMapPathTextBox.Text.Trim());
                // The normal-map border turns red while a custom map is active and green
                // otherwise, the reverse of the checkbox borders elsewhere in this file.
                NormalMapBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                LabelCustomMap.Text = "Custom map folder enabled";
            }
            else
            {
                ListDirectories();
                LoadFoldersIntoComboBox("");
                RestoreMapFile();
                AltSaveDirectoryNameTextBox.Text = "";
                NormalMapBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DarkGreen);
                LabelCustomMap.Text = "";
            }
        }

        /// <summary>
        /// Records one core's ticked state, keyed by checkbox name, in the profile's CpuCoreStates.
        /// The indexer adds a new key or overwrites an existing one. The whole profile is saved on
        /// every toggle, and unlike the dispatcher this method does not check isProfileLoaded.
        /// </summary>
        private void UpdateCpuCoreStates(string checkBoxName, bool isChecked)
        {
            var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
            profile.CpuCoreStates[checkBoxName] = isChecked;
            profileManager.SaveProfile(profile, "serverProfil");
        }

        #endregion // checkboxes Functions





        #region TextBox TextChanged Event Handlers

        /// <summary>
        /// Each keystroke loads, updates and saves the whole profile, storing the raw text with no
        /// validation. Edits made before isProfileLoaded is set are not saved.
        /// </summary>
        private void MultiHomeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isProfileLoaded) return;

            if (sender is TextBox textBox)
            {
                try
                {
                    string value = textBox.Text;
                    var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.MultiHomeIp = value;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (System.Exception error)
                {
                    // A load or save failure is shown to the user. The typed text stays in the
                    // box, so the next edit tries to save again.
                    MessageBox.Show("An error occurred while saving MultiHomeIp in profile: " + error.Message);
                }
            }
        }
        /// <summary>
        /// Same save-on-keystroke cycle as the other text handlers, storing the raw text in
        /// ServerIpstring.
        /// </summary>
        private void ServerIpTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isProfileLoaded) return;

            if (sender is TextBox textBox)
            {
                try
                {
                    string value = textBox.Text;
                    var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.ServerIpstring = value;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (System.Exception error)
                {
                    MessageBox.Show("An error occurred while saving ServerIp in profile: " + error.Message);
                }
            }
        }

        /// <summary>
        /// Saves the Cluster ID text as typed. The cluster checkbox case reads this box only for
        /// blankness, so whitespace-only text fails that check even though it is saved here.
        /// </summary>
        private void ClutserIdTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isProfileLoaded) return;

            if (sender is TextBox textBox)
            {
                try
                {
                    string value = textBox.Text;
                    var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.ClutserId = value;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (System.Exception error)
                {
                    MessageBox.Show("An error occurred while saving ClutserId in profile:" + error.Message);
                }
            }
        }

        /// <summary>
        /// MaxPlayers is stored as the raw string. An empty or non-numeric entry is saved as typed.
        /// </summary>
        private void MaxPlayersTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isProfileLoaded) return;

            if (sender is TextBox textBox)
            {
                try
                {
                    string value = textBox.Text;
                    var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.MaxPlayers = value;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (System.Exception error)
                {
                    MessageBox.Show("An error occurred while saving ClutserId in profile:" + error.Message);
                }
            }
        }

        /// <summary>
        /// ServerPort is also kept as text, with no range or number check before saving.
        /// </summary>
        private void ServerPortTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isProfileLoaded) return;

            if (sender is TextBox textBox)
            {
                try
                {
                    string value = textBox.Text;
                    var profile = profileManager.LoadProfile("serverProfil") ?? new UserProfile();
                    profile.ServerPort = value;
                    profileManager.SaveProfile(profile, "serverProfil");
                }
                catch (System.Exception error)
                {
                    MessageBox.Show("An error occurred while saving ClutserId in profile:" + error.Message);
                }
            }
        }
        #endregion // TextBox TextChanged Event Handlers
    }
}
