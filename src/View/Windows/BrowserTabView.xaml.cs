/*
 * Tab content control that keeps its tab's name, menu type, url and owning ClosableTab, and hosts
 * a menu bar that it starts on construction and disposes on Dispose. Fullscreen hides the grid's
 * first row and the menu bar, and Loaded limits the menu bar to navigation buttons for some tab
 * types.
 */
using ElbeVex.View.Controls;
using ElbeVex.View.Controls.CloasableTab;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using XDMessaging;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Interaction logic for BrowserTabView.xaml
    /// </summary>
    public partial class BrowserTabView : UserControl, System.IDisposable
    {
        public ClosableTab.menuType type = ClosableTab.menuType.none;
        public string name = "";
        public string url;
        public ClosableTab theTab;
        /// <summary>
        /// Volatile so other threads see the value Dispose sets without a stale cached copy.
        /// </summary>
        public volatile bool quit;
        bool isFullscreen;
        string lastProxy;

        public BrowserTabView(string name, ClosableTab.menuType type, ClosableTab theTab, string url = null)
        {
            this.url = url;
            this.theTab = theTab;
            this.type = type;
            this.name = name;
            // Must run before menuBar is touched, since the XAML-generated fields are assigned
            // here.
            InitializeComponent(); // insert Controls
            menuBar.startquotaRefreshThread();

            

        }
        public void setOrUnsetFullscreen(bool fullscreen)
        {
            if (fullscreen)
            {
                isFullscreen = true;
                // A zero-height first row removes the space the menu bar occupied.
                mainGrid.RowDefinitions[0].Height = new GridLength(0);
                menuBar.Visibility = Visibility.Collapsed;

            }
            else
            {
                isFullscreen = false;
                // Restores the first row to 28 units so the menu bar is visible again.
                this.mainGrid.RowDefinitions[0].Height = new GridLength(28);
                menuBar.Visibility = Visibility.Visible;
            }

        }



        public void Dispose()
        {
            quit = true;
            menuBar.Dispose();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (type == ClosableTab.menuType.process || type == ClosableTab.menuType.register || type == ClosableTab.menuType.quota)
                menuBar.activatOnlyNavigationButtons();

        }

      
    }



}
