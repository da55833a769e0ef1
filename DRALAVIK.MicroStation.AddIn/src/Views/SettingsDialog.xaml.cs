/*
 * Shows the shared user settings object as this window's data context, and the OK handler saves it
 * to disk and then closes the window.
 */
using System.Windows;

namespace DRALAVIK.MicroStation.AddIn.Views
{
    /// <summary>
    /// Edits the user settings; OK saves them.
    /// </summary>
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
            DataContext = PluginSettings.Instance.User;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Saving comes before Close, so the user settings are written before the window goes
            // away.
            PluginSettings.Instance.SaveUserSettings();
            Close();
        }
    }
}
