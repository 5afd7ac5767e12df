/*
 * Startup and exit handlers that share the static Settings and the InterCommunication singleton;
 * the channel is set up before the main window exists and is closed only after all tabs are
 * disposed.
 */
using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.View.Windows;
using ElbeVex.ViewModel.ViewModels;
using PWResources.BaseObjects;
using System.Windows;

namespace ElbeVex
{
    /// <summary>
    /// Loads the settings, joins the forms process's messages and shows the main window; at exit it
    /// closes the tabs and the forms process and saves the settings.
    /// </summary>
    public partial class App : Application
    {
        public static Settings Settings { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Read before Load, so the first-start popup reflects whether settings existed
            // beforehand.
            bool firstStart = !Settings.Exists();
            Settings = Settings.Load();
            InterCommunication.GetInstance().Init(InterCommunication.ChannelWPF);
            InterCommunication.GetInstance().SendMessageSetProxy();
            Global.secureFavorites.Changed += (s, args) => InterCommunication.GetInstance().SendFavoritesForWhitelist();

            MainWindow = new View.Windows.MainWindow();
            MainWindow.Show();
            // With select true this goes through MainViewModel.SelectedItem, which sends the forms
            // process a visibility message.
            MainViewModel.thisInstance.AddItem(L.G("ElbeVex.mainsite"), ClosableTab.menuType.main, null, true, true);
            if (firstStart)
                new FirstStartPopup().Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Runs while the channel is still open, before the close message and Dispose.
            Global.DisposeAllTabs(true);
            InterCommunication.GetInstance().SendMessageClose();
            InterCommunication.GetInstance().Dispose();
            // Registered worker threads end once this flag is set.
            BaseGlobal.AppWantsToQuit = true;
            Settings.Save();
        }
    }
}
