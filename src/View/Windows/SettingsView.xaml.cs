/*
 * Fills the form from the shared App.Settings user entry when created and, on Save, writes the
 * form back into that same object and stores the whole settings file; nothing changes until Save
 * is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Content of the settings tab: edits the user's settings and saves them to the settings file.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
            var user = App.Settings.lastOrCurrentUser;
            defaultURL.Text = user.defaultURL;
            popupDownloadWindow.IsChecked = user.popupDownloadWindowOnNewDownload;
            createNewTabOnFavoriteClick.IsChecked = user.createNewTabOnFavoriteClick;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var user = App.Settings.lastOrCurrentUser;
            user.defaultURL = defaultURL.Text;
            // IsChecked is a bool?, so an undetermined check box counts as false.
            user.popupDownloadWindowOnNewDownload = popupDownloadWindow.IsChecked == true;
            user.createNewTabOnFavoriteClick = createNewTabOnFavoriteClick.IsChecked == true;
            App.Settings.Save();
        }
    }
}
