using System.Windows;

namespace ASADedicatedManager
{
    /// <summary>
    /// Represents a custom message box window with a title, message content, and an OK button.
    /// </summary>
    public partial class CustomMessageBox : Window
    {

        /// <summary>
        /// Initializes a new instance of the CustomMessageBox class.
        /// </summary>
        public CustomMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the event when the OK button is clicked.
        /// Closes the message box.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
