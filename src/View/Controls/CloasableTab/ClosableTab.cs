/*
 * A tab item that carries its own id, url and kind, builds a header from a loading mark, the title
 * and a close button, and picks its content view from the kind. Closing goes through the shared
 * MainViewModel, which removes the tab. The id is what the view model sends to the forms process
 * to switch pages, and IsWeb decides which kinds have such a page.
 */
using ElbeVex.View.Windows;
using ElbeVex.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Controls.CloasableTab
{
    /// <summary>
    /// A tab with a title, a loading mark and a close button; its content follows its type.
    /// </summary>
    public class ClosableTab : TabItem
    {
        public enum menuType { none, main, downloads, settings, quota, register, process }

        public string id;
        public string url;
        public menuType type;
        public bool stayStill;
        private readonly TextBlock title = new TextBlock { MaxWidth = 160, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBlock loading = new TextBlock { Text = "\u231B ", Visibility = Visibility.Collapsed };

        public ClosableTab(string name, menuType type, string url, string id, bool stayStill)
        {
            this.type = type;
            this.url = url;
            this.id = id;
            this.stayStill = stayStill;
            var close = new Button { Content = "x", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(4, 0, 4, 0) };
            // The handler captures this tab, so CloseItem gets the exact object to look up in
            // Items.
            close.Click += (s, e) => MainViewModel.thisInstance.CloseItem(this);
            Header = new StackPanel { Orientation = Orientation.Horizontal, Children = { loading, title, close } };
            TabText = name;
            switch (type)
            {
                case menuType.none: Content = new TabView(); break;
                case menuType.main: Content = new SignInView(); break;
                case menuType.downloads: Content = new DownloadsView(); break;
                case menuType.settings: Content = new SettingsView(); break;
                // The kinds not listed, quota, register and process, get a browser view that is
                // handed this tab and the url.
                default: Content = new BrowserTabView(name, type, this, url); break;
            }
        }

        /// <summary>Tabs of these types show a page of the forms process.</summary>
        public static bool IsWeb(menuType type)
        {
            // none is the ordinary web tab; only main, downloads and settings are left out, and
            // for them the view model hides the forms window.
            return type == menuType.none || type == menuType.process || type == menuType.register || type == menuType.quota;
        }

        public string TabText
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public void setLoadingAnimationVisibile(bool visible)
        {
            // Collapsed rather than Hidden, so the title moves left while the mark is not shown.
            loading.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
