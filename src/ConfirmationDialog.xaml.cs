using System;
using System.Threading.Tasks;
using System.Windows;

namespace ASADedicatedManager
{
    /// <summary>
    /// Logique d'interaction pour ConfirmationDialog.xaml
    /// </summary>
    public partial class ConfirmationDialog : Window
    {
        private TaskCompletionSource<DialogResultType> _tcs;
        private System.Windows.Threading.DispatcherTimer _timer;
        private int _timeLeft;

        /// <summary>
        /// Gets or sets the timeout duration in seconds.
        /// Defaults to 30 seconds.
        /// </summary>
        public int TimeoutSeconds { get; set; } = 30;

        /// <summary>
        /// Gets or sets the message displayed in the dialog.
        /// </summary>
        public string Message
        {
            get => MessageTextBlock.Text;
            set => MessageTextBlock.Text = value;
        }

        public ConfirmationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dialog asynchronously and waits for the user's response or timeout.
        /// </summary>
        /// <returns>A task that represents the result of the dialog.</returns>
        public Task<DialogResultType> ShowDialogAsync()
        {
            // A fresh completion source on each call, so the dialog is built to be shown once per
            // call.
            _tcs = new TaskCompletionSource<DialogResultType>();
            Loaded += ConfirmationDialog_Loaded;
            // ShowDialog blocks until the window closes, so the returned task is already complete
            // and awaiting it does not yield; a close with no button (the title-bar X) answers No.
            ShowDialog();
            _timer?.Stop();
            _tcs.TrySetResult(DialogResultType.No);
            return _tcs.Task;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the Loaded event to start the countdown timer.
        /// </summary>
        private void ConfirmationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The countdown starts on Loaded, so time before the window appears does not count.
            _timeLeft = TimeoutSeconds;
            UpdateTimerText();

            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        /// <summary>
        /// Handles the Tick event of the countdown timer.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // At the default of 30, the dialog times out after 30 ticks, about 30 seconds; a
            // TimeoutSeconds of 1 or less ends it on the first tick.
            _timeLeft--;
            if (_timeLeft <= 0)
            {
                _timer?.Stop();
                // Timeout has its own result value even though the text shows 'Yes', so the caller
                // decides how to treat it.
                _tcs?.TrySetResult(DialogResultType.Timeout);
                Close();
            }
            else
            {
                UpdateTimerText();
            }
        }

        /// <summary>
        /// Updates the timer text with the remaining time.
        /// </summary>
        private void UpdateTimerText()
        {
            // The plural "s" is dropped only when exactly one second remains.
            TimerTextBlock.Text = $"Automatically selecting 'Yes' in {_timeLeft} second{(_timeLeft > 1 ? "s" : "")}...";
        }

        /// <summary>
        /// Handles the Click event of the Yes button.
        /// </summary>
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            _timer?.Stop();
            // TrySetResult means whichever of Yes, No or timeout comes first wins; later calls do
            // nothing.
            _tcs?.TrySetResult(DialogResultType.Yes);
            Close();
        }

        /// <summary>
        /// Handles the Click event of the No button.
        /// </summary>
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            _timer?.Stop();
            _tcs?.TrySetResult(DialogResultType.No);
            Close();
        }
        #endregion
    }
}
