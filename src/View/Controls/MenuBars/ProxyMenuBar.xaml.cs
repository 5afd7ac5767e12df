/*
 * Builds and maintains a window that lists proxies and lets the user pick or drop one for the
 * current user. refreshProxyList redraws the header flags through setProxyGraphics. It then
 * rebuilds one ProxyItem per non-null proxy from ProxyApiGeneral.GetProxies, marking the one whose
 * dnsName matches the user's currentusedProxy. Choosing or disconnecting writes
 * App.Settings.lastOrCurrentUser.currentusedProxy, announces the change with InterCommunication's
 * SendMessageSetProxy, then rebuilds the list on the dispatcher so the labels follow the new
 * choice. After each rebuild, every open tab's menu bar recolours its proxy icon.
 */
using ElbeVex.CountryHandling;
using ElbeVex.Helper;
using ElbeVex.Model.ProxyApi;
using ViewModels = ElbeVex.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace ElbeVex.View.Controls.MenuBars
{
    /// <summary>
    /// Interaction logic for ProxyMenuBar.xaml
    /// </summary>
    public partial class ProxyMenuBar : Window
    {
        public ProxyMenuBar()
        {
            InitializeComponent();

        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Rebuilds the list from scratch; clearing Items first keeps entries from piling up on
        /// repeated calls. When GetProxies returns null, the list stays empty and the tab menu bars
        /// are not recoloured.
        /// </summary>
        public void refreshProxyList()
        {
            setProxyGraphics();

            ProxyList.Items.Clear();
            List<Proxy> proxies = ProxyApiGeneral.GetProxies();
            if (proxies != null)
            {
                foreach (Proxy p in proxies)
                {
                    if (p != null)
                    {
                        // The defaults describe an unselected proxy: transparent text, a white
                        // border and the select label. Only the entry whose dnsName equals the
                        // current proxy's gets blue text, no border and the current label.
                        Brush foreground = Brushes.Transparent;
                        Brush border = Brushes.White;
                        string text = L.G("ElbeVex.selectProxy", false);
                        if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
                        {
                            if (p != null && p.dnsName.Equals(App.Settings.lastOrCurrentUser.currentusedProxy.dnsName))
                            {
                                foreground = GraphicsHelper.HexToBrush("#3d7ef9");
                                border = Brushes.Transparent;
                                text = L.G("ElbeVex.currentProxy", false);
                            }
                        }
                        ProxyItem proxyItem = new ProxyItem();
                        // Looks up the country name in the lowercased selected UI language; a null
                        // result falls back to the localized unknown label.
                        string countryName = Countries.GetCountryName(p.country, AbLanguage.LanguageHelper.Instance.SelectedLanguage.LanguageName.ToLower());
                        if (countryName == null)
                            countryName = L.G("General.lang.unknown", true);
                        proxyItem.setLanguage(countryName);
                        proxyItem.flag.Source = Countries.GetLanguageFlag(p.country);
                        proxyItem.setButton(text, foreground, border);
                        // The lambda captures p, so each button acts on its own proxy. Clicking
                        // the proxy that is already current changes only the header graphics. With
                        // a different proxy current, the clicked one gets connectiontries reset to
                        // 0 before it is stored. With none current, it is stored without that
                        // reset.
                        proxyItem.button.Click += (source, e) =>
                        {
                            if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
                            {
                                if (!App.Settings.lastOrCurrentUser.currentusedProxy.dnsName.Equals(p.dnsName))
                                {
                                    p.connectiontries = 0;
                                    App.Settings.lastOrCurrentUser.currentusedProxy = p;
                                    InterCommunication.GetInstance().SendMessageSetProxy();
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        refreshProxyList();
                                    }));
                                }
                            }
                            else
                            {
                                App.Settings.lastOrCurrentUser.currentusedProxy = p;

                                InterCommunication.GetInstance().SendMessageSetProxy();

                                InterCommunication.GetInstance().SendMessageSetProxy();
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    refreshProxyList();
                                }));
                            }
                            // Updates the header through the instance held in
                            // MenuBarControl.proxyMenuBar rather than through this.
                            MenuBarControl.proxyMenuBar.setProxyGraphics();
                        };
                        ProxyList.Items.Add(proxyItem);
                    }
                }
                // Each tab's menu bar is fetched from MainViewModel; tabs that return null are
                // skipped.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    for (int i = 0; i < ViewModels.MainViewModel.thisInstance.Items.Count; i++)
                    {
                        CloasableTab.ClosableTab tab = ViewModels.MainViewModel.thisInstance.Items[i];
                        MenuBarControl menuBar = ViewModels.MainViewModel.thisInstance.getMenuBar(tab);
                        if (menuBar != null)
                            menuBar.setProxyIconColor();
                    }
                }));
            }
        }

        /// <summary>
        /// Does nothing when no proxy is set. Otherwise it clears the proxy, sends the set-proxy
        /// message and rebuilds the list, so every entry shows the select label again.
        /// </summary>
        private void disconnectProxies_Click(object sender, RoutedEventArgs e)
        {
            if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
            {
                App.Settings.lastOrCurrentUser.currentusedProxy = null;
                InterCommunication.GetInstance().SendMessageSetProxy();

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    refreshProxyList();
                }));
                setProxyGraphics();
            }
        }

        /// <summary>
        /// setGraphics assigns properties of WPF elements, which only the dispatcher thread may
        /// touch, so calls from other threads are marshalled there with Invoke.
        /// </summary>
        public void setProxyGraphics()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    setGraphics();
                }));
            }
            else
            {
                setGraphics();
            }
        }
        /// <summary>
        /// Does nothing without a current user. With a proxy, the destination flag shows the
        /// proxy's country and the protected view is shown. Without one, both flags show the UI
        /// language and the not-protected view is shown.
        /// </summary>
        public void setGraphics()
        {
            if (App.Settings.lastOrCurrentUser != null)
            {
                if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
                {
                    ///Source
                    sourceLanguage.Source = Countries.GetLanguageFlag(AbLanguage.LanguageHelper.Instance.SelectedLanguage.LanguageName);
                    ///Destination
                    destinationLanguage.Source = Countries.GetLanguageFlag(App.Settings.lastOrCurrentUser.currentusedProxy.country);

                    protectedView.Visibility = Visibility.Visible;
                    notProtectedView.Visibility = Visibility.Collapsed;
                }
                else
                {
                    /// Source and destination both show the selected language
                    sourceLanguage.Source = Countries.GetLanguageFlag(AbLanguage.LanguageHelper.Instance.SelectedLanguage.LanguageName);
                    destinationLanguage.Source = Countries.GetLanguageFlag(AbLanguage.LanguageHelper.Instance.SelectedLanguage.LanguageName);

                    protectedView.Visibility = Visibility.Collapsed;
                    notProtectedView.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
