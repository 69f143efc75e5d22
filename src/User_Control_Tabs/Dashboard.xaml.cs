using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ASADedicatedManager.User_Control_Tabs
{
    /// <summary>
    /// World-backup dashboard of a ServerTab: last backup step, save and stop buttons, and the
    /// number of full backups to keep.
    /// </summary>
    public partial class Dashboard : UserControl
    {
        private string _lastCommand;

        public Dashboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The last step reported by the backup, shown as "Last command: ...".
        /// </summary>
        public string lastCommand
        {
            get => _lastCommand;
            set
            {
                _lastCommand = value;
                LastCommandText.Text = "Last command: " + value;
            }
        }

        /// <summary>
        /// The ServerTab that holds this dashboard, found up the visual tree; null if there is none.
        /// </summary>
        private ServerTab FindServerTab()
        {
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is ServerTab))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as ServerTab;
        }

        private async void Gamecmdbutton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await (FindServerTab()?.SaveWorld() ?? System.Threading.Tasks.Task.CompletedTask);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Save world failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void Serstopbutton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await (FindServerTab()?.Automatic_StopServer() ?? System.Threading.Tasks.Task.CompletedTask);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Stop server failed: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
