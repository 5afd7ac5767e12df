/*
 * Runs the browser's top bar: the address box, navigation buttons, quota display, proxy icon and
 * four drop-down menu windows for favorites, downloads, settings and proxies. Those four windows
 * are static, so every instance of this control shares them, and hideMenus keeps at most the
 * requested one open. Navigation requests go out as messages through InterCommunication rather
 * than to a browser object directly. A background thread started by startquotaRefreshThread polls
 * quota and proxy state and pushes it onto the UI thread until Dispose sets quit or the
 * application signals that it wants to quit.
 */
using CefSharp;
using Newtonsoft.Json;
using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.View.Windows;
using ElbeVex.ViewModel.ViewModels;
using PWResources;
using PWResources.BaseObjects;
using PWResources.CommunicationHandling;
using PWResources.SecureHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.IO.Path;

namespace ElbeVex.View.Controls
{
  /// <summary>
  /// Interaktionslogik für MenuBarControl.xaml
  /// </summary>
  public partial class MenuBarControl : UserControl
  {
    /// <summary>
    /// Polling thread created by startquotaRefreshThread; it ends on its own once quit or
    /// BaseGlobal.AppWantsToQuit is set.
    /// </summary>
    private Thread quotaRefresh = null;
    /// <summary>
    /// Volatile so that Dispose, running on the UI thread, is seen by the polling loop on its next
    /// check.
    /// </summary>
    private volatile Boolean quit = false;
    /// <summary>
    /// Set on an Enter key-down and consumed on the matching key-up; guarded by enterlock.
    /// </summary>
    private bool enterpressed = false;
    /// <summary>
    /// Selects which menu hideMenus leaves alone; none means every menu is hidden.
    /// </summary>
    public enum menutype
    {
      favorites = 0, downloads = 1, settings = 2, proxy = 3, none = 4
    }

    /// <summary>
    /// Shared across all instances; the constructor shows them once per process and then hides
    /// them, and click handlers position them next to the main window.
    /// </summary>
    public static ElbeVex.View.Controls.MenuBars.DownloadsMenuBar downloadsMenuBar = new MenuBars.DownloadsMenuBar();
    public static ElbeVex.View.Controls.MenuBars.SettingsMenuBar settingsMenuBar = new MenuBars.SettingsMenuBar();
    public static ElbeVex.View.Controls.MenuBars.FavoritesMenuBar favoritesMenuBar = new MenuBars.FavoritesMenuBar();
    public static ElbeVex.View.Controls.MenuBars.ProxyMenuBar proxyMenuBar = new MenuBars.ProxyMenuBar();
    public static bool initialized = false;
    private static readonly object hidemenulock = new object();
    public static bool menuchange = false;
    public static readonly object openmenulock = new object();
    private static readonly object enterlock = new object();

    /// <summary>
    /// Each loop pass sleeps 100 ms. The counter starts at 50 so the first pass updates the quota
    /// at once, then resets to 0; quota runs again when the counter is back at 50 (about every 5 s)
    /// and the proxy icon whenever it is a multiple of 10 (about every 1 s). Trace: 50 → quota,
    /// reset to 0 → 0 % 10 == 0 → proxy icon; 10, 20, 30, 40 → proxy only; 50 → both again.
    /// </summary>
    public void startquotaRefreshThread()
    {
      quotaRefresh = new Thread(() =>
      {
        int proxyRefresh = 50;
        while (!BaseGlobal.AppWantsToQuit && !quit)
            {
                if (proxyRefresh == 50)
                {
                    try
                    {
                        // InvokeAsync queues the update without blocking the polling thread; the
                        // quota bar turns red below 20 percent and green otherwise. Errors on
                        // either thread are caught and ignored.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                try
                                {
                                    this.Quota.GbCurrent.Content = ElbeVex.View.Controls.Quota.current;
                                    this.Quota.GbMax.Content = ElbeVex.View.Controls.Quota.max;
                                    this.Quota.ProgressB.Value = ElbeVex.View.Controls.Quota.percent;
                                    if (ElbeVex.View.Controls.Quota.percent < 20)
                                    {
                                        this.Quota.ProgressB.Foreground = System.Windows.Media.Brushes.Red;
                                    }
                                    else
                                    {
                                        this.Quota.ProgressB.Foreground = System.Windows.Media.Brushes.Green;
                                    }
                                }
                                catch (Exception e1) { };
                            });
                    }
                    catch (Exception e2) { };
                    proxyRefresh = 0;
                }
                if (proxyRefresh % 10 == 0)
                {
                    try
                    {
                        // setProxyIconColor touches UI elements, so it is marshalled to the
                        // dispatcher.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                                {
                                    setProxyIconColor();
                                });


                    }
                    catch (Exception e2) { }
                }
                Thread.Sleep(100);
                proxyRefresh++;
            }
      });
      quotaRefresh.Name = "QuotaRefresh Thread";
      // Registered and marked as background so it does not keep the process alive at shutdown.
      BaseGlobal.RegisterThread(quotaRefresh);
      quotaRefresh.IsBackground = true;
      quotaRefresh.Start();

    }

    /// <summary>
    /// Stops traffic updates at once; the polling thread exits at its next loop check, within about
    /// 100 ms.
    /// </summary>
    public void Dispose()
    {
      Global.trafficChanged -= Global_trafficChanged;
      quit = true;
    }

    string _urlText = "";
    bool focus = false;
    int count = 0;
    IntPtr windowHandle = IntPtr.Zero;
    /// <summary>
    /// Subscribes to traffic changes first, then, for the first instance only, shows each shared
    /// menu window once and hides them all, so WPF has laid them out and their ActualWidth holds a
    /// measured value when the click handlers position them.
    /// </summary>
    public MenuBarControl()
    {
      InitializeComponent();
      Global.trafficChanged += Global_trafficChanged;
      if (!initialized)
      {
        initialized = true;
        downloadsMenuBar.Show();
        settingsMenuBar.Show();
        favoritesMenuBar.Show();
        proxyMenuBar.Show();
        hideMenus(menutype.none);
      }
      proxyMenuBar.setProxyGraphics();
      setProxyIconColor();

            // Called directly so the quota display is filled immediately rather than waiting for
            // the first traffic event or the refresh thread.
            Global_trafficChanged(null, null);

    }

    public void showLockSymbol()
    {
        lockSymbol.Visibility = System.Windows.Visibility.Visible;
        lockSymbol_negative.Visibility = System.Windows.Visibility.Collapsed;
  }
  public void showLockSymbol_negative()
  {
    lockSymbol.Visibility = System.Windows.Visibility.Collapsed;
        lockSymbol_negative.Visibility = System.Windows.Visibility.Visible;
  }

  /// <summary>
  /// Same quota update as the polling thread, driven by the traffic event; sender and e are
  /// ignored, which lets the constructor pass nulls.
  /// </summary>
  private void Global_trafficChanged(object sender, object e)
  {
      try
 {

    Application.Current.Dispatcher.InvokeAsync(new Action(() =>
    {
        try{
            this.Quota.GbCurrent.Content = Quota.current;
            this.Quota.GbMax.Content = Quota.max;
            this.Quota.ProgressB.Value = Quota.percent;
            if (Quota.percent < 20)
            {
                this.Quota.ProgressB.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                this.Quota.ProgressB.Foreground = System.Windows.Media.Brushes.Green;
            }
        }
        catch (Exception e1)
        {; }
    }));}
    catch (Exception e2)
    {; }

    }

  private ClosableTab getCurrentTab()
  {
    // May be null when no tab is selected; callers such as TextBox_KeyUp read .type on it
    // directly.
    return MainViewModel.thisInstance.SelectedItem;
  }

  /// <summary>
  /// Stop before Begin restarts the storyboard from its start on every true call; false only stops
  /// it.
  /// </summary>
  public void setDownloadBlinkAnimation(bool isTrue)
  {
    var animation = (System.Windows.Media.Animation.Storyboard)this.FindResource("blinkanimation");
    if (isTrue)
    {
      animation.Stop();
      animation.Begin();
    }
    else
    {
      animation.Stop();
    }
  }

  public void setFavoritesBlinkAnimation(bool isTrue)
  {
    var animation = (System.Windows.Media.Animation.Storyboard)this.FindResource("blinkanimation2");
    if (isTrue)
    {
      animation.Stop();
      animation.Begin();
    }
    else
    {
      animation.Stop();
    }
  }

  public BrowserTabView getCurrentBrowserTabView()
  {
    // Uses an exact type comparison, so content whose type merely derives from BrowserTabView also
    // yields null.
    if (MainViewModel.thisInstance.SelectedItem != null && MainViewModel.thisInstance.SelectedItem.Content != null && MainViewModel.thisInstance.SelectedItem.Content.GetType().Equals(typeof(BrowserTabView)))
    {
      return (BrowserTabView)MainViewModel.thisInstance.SelectedItem.Content;
    }
    return null;
  }

  /// <summary>
  /// Invoke runs synchronously on the UI thread, so any thread may call this; the blue color marks
  /// the current URL as a saved favorite.
  /// </summary>
  public void setFavoriteAsKnown(bool isFavorite)
  {
    Application.Current.Dispatcher.Invoke(new Action(() =>
    {
      if (isFavorite)
      {
                        bookmark.Color = "#4955ee";
      }
      else {
                        bookmark.Color = "#292927";
      }
    }));
  }

  /// <summary>
  /// Saves the selected tab as a favorite named after its tab text; a null URL aborts without
  /// saving. After adding, it takes a screenshot for the entry, refreshes the favorites box and
  /// starts the favorites blink until the menu is next opened.
  /// </summary>
  private void SaveFavorite_Click(object sender, RoutedEventArgs e)
  {
    if (MainViewModel.thisInstance.SelectedItem != null)
    {
            String url = MainViewModel.thisInstance.SelectedItem.url;
            if (url==null)
            {
                return;
            }
      PWResources.Favorites.BaseSecureFavorite fav = new PWResources.Favorites.BaseSecureFavorite(MainViewModel.thisInstance.SelectedItem.TabText, url);
      Global.secureFavorites.AddFavorit(fav);
      ElbeVex.Helper.GeneralHelper.MakeScreenshot(fav);                
      Application.Current.Dispatcher.Invoke(new Action(() => { View.Windows.TabView.thisInstance.setFavoriteBox(0); }));
      setFavoritesBlinkAnimation(true);
    }
  }

  private void browser_home_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.none);
     // Loads the home page configured for the last or current user.
     InterCommunication.GetInstance().SendMessageLoadUrl(App.Settings.lastOrCurrentUser.defaultURL);

  }

  /// <summary>
  /// show true means loading has ended: reload is visible, stop is collapsed and the tab's loading
  /// animation is off; false gives the reverse. A null tab falls back to the selected tab, and
  /// errors inside the UI update are ignored.
  /// </summary>
  public void showReloadButton(bool show, ClosableTab tab = null)
  {
    if (show)
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        try
        {


          browser_stop_loading.Visibility = System.Windows.Visibility.Collapsed;
          browser_reload.Visibility = System.Windows.Visibility.Visible;
          if (tab == null)
            tab = getCurrentTab();
          if (tab != null)
          {
            tab.setLoadingAnimationVisibile(false);
          }
        }
        catch (Exception ex)
        { }
      }));
    }
    else
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        try
        {


          browser_reload.Visibility = System.Windows.Visibility.Collapsed;
          browser_stop_loading.Visibility = System.Windows.Visibility.Visible;
          if (tab == null)
            tab = getCurrentTab();
          if (tab != null)
          {
            tab.setLoadingAnimationVisibile(true);
          }
        }
        catch (Exception ex)
        { }
      }));
    }



  }

  private void browser_reload_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.none);
    // Reloads whatever is currently typed in the address box, so an edited but unsubmitted address
    // is what gets loaded.
    InterCommunication.GetInstance().SendMessageLoadUrl(UrlText);
    MainViewModel.thisInstance.SelectedItem.stayStill = false;
  }

  private void browser_stop_loading_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.none);
    InterCommunication.GetInstance().SendMessage(InterCommunication.ChannelFORMS, EventHandlingObject.EventType.cmdStopLoading);
    }

  private void browser_forward_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.none);
    InterCommunication.GetInstance().SendMessage(InterCommunication.ChannelFORMS, EventHandlingObject.EventType.cmdForward);
        }

  private void browser_back_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.none);
    InterCommunication.GetInstance().SendMessage(InterCommunication.ChannelFORMS, EventHandlingObject.EventType.cmdBack);
    }


  /// <summary>
  /// TryEnter does not wait: if another call already holds hidemenulock, this call returns without
  /// hiding anything. Off the UI thread it marshals synchronously through Invoke; on it, it hides
  /// directly, since Invoke from the dispatcher thread is not needed.
  /// </summary>
  public static void hideMenus(menutype except)
  {
    if (Monitor.TryEnter(hidemenulock))
    {
     if ( !Application.Current.Dispatcher.CheckAccess())
      Application.Current.Dispatcher.Invoke(new Action(() =>{
                if (except != menutype.downloads)
                    downloadsMenuBar.Hide();
                if (except != menutype.settings)
                    settingsMenuBar.Hide();
                if (except != menutype.favorites)
                    favoritesMenuBar.Hide();
                if (except != menutype.proxy)
                    proxyMenuBar.Hide();
            }));        
      else{
                if (except != menutype.downloads)
                    downloadsMenuBar.Hide();
                if (except != menutype.settings)
                    settingsMenuBar.Hide();
                if (except != menutype.favorites)
                    favoritesMenuBar.Hide();
                if (except != menutype.proxy)
                    proxyMenuBar.Hide();
            }
      Monitor.Exit(hidemenulock);
    }
  }

  /// <summary>
  /// Toggles the favorites menu. When opening, it hides the other menus and places the window
  /// against the main window's right edge. Example: window Left 100, Width 1200, SettingsMenu 40,
  /// PrintButton 30, menu 300 gives Left = 1300 − (20 + 30 + 288 + 56) = 906.
  /// </summary>
  private void FavoritesMenu_Click(object sender, RoutedEventArgs e)
  {
    setFavoritesBlinkAnimation(false);
    if (favoritesMenuBar.Visibility == Visibility.Visible)
    {
      favoritesMenuBar.Hide();
    }
    else
    {
      hideMenus(menutype.favorites);
      Point screenpoint = FavoritesMenu.PointToScreen(new Point(0, 0));
      PWResources.GeneralHelper.GetWindoLocationAndSize(View.Windows.MainWindow.thisInstance.windowHandle);
      favoritesMenuBar.Left = View.Windows.MainWindow.thisInstance.Left + View.Windows.MainWindow.thisInstance.Width - ((SettingsMenu.ActualWidth / 2) + PrintButton.ActualWidth + (favoritesMenuBar.ActualWidth-12)+56);
      favoritesMenuBar.Top = View.Windows.MainWindow.thisInstance.Top + BaseGlobal.topAdditionWPF;
      // The list is rebuilt from Global.secureFavorites on every opening, so it always reflects
      // the stored set.
      favoritesMenuBar.FavoritesList.Items.Clear();
      List<PWResources.Favorites.BaseSecureFavorite> favs = null;
      Global.secureFavorites.GetFavorites(out favs);
      if (favs.Count > 0)
      {
        favoritesMenuBar.FavoritesList.Visibility = Visibility.Visible;
        favoritesMenuBar.nofavorites.Visibility = Visibility.Collapsed;
        for (int pos = 0; pos < favs.Count; pos++)
        {
          // ctrl is declared inside the loop, so each handler below captures its own control and
          // favorite.
          ElbeVex.Helper.Favorites.SecureFavoriteControl ctrl = new Helper.Favorites.SecureFavoriteControl(favs[pos]);

          // Removes the entry from the view and from the local list, then writes the whole list
          // back; the last removal switches to the empty-state text.
          ctrl.favoriteClose.Click += (object s, RoutedEventArgs args) =>
          {
            favoritesMenuBar.FavoritesList.Items.Remove(ctrl);
            favs.Remove(ctrl.secureFavorite);
            Global.secureFavorites.SetFavorites(favs);
            if (favs.Count == 0)
            {
              favoritesMenuBar.FavoritesList.Visibility = Visibility.Collapsed;
              favoritesMenuBar.nofavorites.Visibility = Visibility.Visible;
            }
          };
          // With createNewTabOnFavoriteClick off, a tab whose type is none loads the favorite in
          // place and updates its address text, while any other tab type gets a new tab; with the
          // setting on, a new tab is always opened.
          ctrl.favoriteLink.Click += (object s, RoutedEventArgs args) =>
          {
            if (App.Settings.lastOrCurrentUser.createNewTabOnFavoriteClick == false)
                            {
                                if (MainViewModel.thisInstance.SelectedItem.type != ClosableTab.menuType.none)
                                {
                                    MainViewModel.thisInstance.AddItem(ctrl.secureFavorite.name, ClosableTab.menuType.none, ctrl.secureFavorite.url,true,false);
                                }
                                else
                                {
                                    InterCommunication.GetInstance().SendMessageLoadUrl(ctrl.secureFavorite.url);
                                    MainViewModel.thisInstance.getMenuBar(MainViewModel.thisInstance.SelectedItem).UrlText = ctrl.secureFavorite.url;
                                }
                            }
            else MainViewModel.thisInstance.AddItem(ctrl.secureFavorite.name, ClosableTab.menuType.none, ctrl.secureFavorite.url,true,false);
          };
          favoritesMenuBar.FavoritesList.Items.Add(ctrl);
        }
      }
      else
      {
        favoritesMenuBar.FavoritesList.Visibility = Visibility.Collapsed;
        favoritesMenuBar.nofavorites.Visibility = Visibility.Visible;
      }
      favoritesMenuBar.Show();
    }
  }

  private void DownloadMenu_Click(object sender, RoutedEventArgs e)
  {
            this.showOrHideDownloadOverview();

    }

    /// <summary>
    /// Toggles the downloads menu; with forceView true an already visible menu stays open and
    /// opening does not stop the blink animation. It uses Visibility directly instead of Show/Hide,
    /// keeps the window topmost and refreshes its list before showing.
    /// </summary>
    public void showOrHideDownloadOverview( bool forceView = false)
    {
        if (downloadsMenuBar.Visibility == Visibility.Visible)
        {
            if (forceView == false)
            {
                downloadsMenuBar.Visibility = Visibility.Hidden;
                setDownloadBlinkAnimation(false);
            }
        }
        else
        {
            hideMenus(menutype.none);
            PWResources.GeneralHelper.GetWindoLocationAndSize(View.Windows.MainWindow.thisInstance.windowHandle);
            // Same right-edge placement as favorites, but with 28 instead of 56 in the offset.
            downloadsMenuBar.Left = View.Windows.MainWindow.thisInstance.Left + View.Windows.MainWindow.thisInstance.Width - ((SettingsMenu.ActualWidth / 2) + PrintButton.ActualWidth + (downloadsMenuBar.ActualWidth - 12) + 28);
            downloadsMenuBar.Top = View.Windows.MainWindow.thisInstance.Top + BaseGlobal.topAdditionWPF;
            downloadsMenuBar.Topmost = true;
            downloadsMenuBar.refreshDownloadList(null, 2);
            downloadsMenuBar.Visibility = Visibility.Visible;
            if (forceView == false)
                setDownloadBlinkAnimation(false);
        }
    }

  private void SettingsMenu_Click(object sender, RoutedEventArgs e)
  {

    // Toggles the settings menu; its offset omits the print button width, so it sits closest to
    // the window's right edge.
    if (settingsMenuBar.Visibility == Visibility.Visible)
    {
      settingsMenuBar.Hide();
    }
    else
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        hideMenus(menutype.settings);
        PWResources.GeneralHelper.GetWindoLocationAndSize(View.Windows.MainWindow.thisInstance.windowHandle);
        settingsMenuBar.Left = View.Windows.MainWindow.thisInstance.Left + View.Windows.MainWindow.thisInstance.Width - ((SettingsMenu.ActualWidth / 2) + (settingsMenuBar.ActualWidth-12));
        settingsMenuBar.Top = View.Windows.MainWindow.thisInstance.Top + BaseGlobal.topAdditionWPF;
        settingsMenuBar.Show();
      }));
    }
  }

  /// <summary>
  /// Selects the first existing downloads tab if there is one; only when none exists is a new
  /// downloads tab added.
  /// </summary>
  private void showAllDownloads_Click(object sender, RoutedEventArgs e)
  {
    hideMenus(menutype.downloads);
    
    foreach (var tab in MainViewModel.thisInstance.Items)
    {
      if(tab.type == ClosableTab.menuType.downloads)
      {
        MainViewModel.thisInstance.selectItem(tab);
        return;
      }
    }
        MainViewModel.thisInstance.AddItem(L.G("ElbeVex.Downloads", false), ClosableTab.menuType.downloads, null, true, true);
  }

  /// <summary>
  /// Enter is handled in two phases: key-down arms the flag and marks the event handled, key-up
  /// performs the navigation. An Enter release whose press was not seen here, for example one
  /// pressed in another control, does nothing.
  /// </summary>
  private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
  {
    lock(enterlock)
    {
      if(!enterpressed && e.Key == Key.Return)
      {
        enterpressed = true;
        e.Handled = true;
      }
    } 
  }

  public string UrlText
  {
    get
    {
      _urlText = UrlTextBox.Text;
      return _urlText;
    }
    set
    {
      _urlText = value;
      UrlTextBox.Text = value;
      MainViewModel.thisInstance.setFavoriteIfUrlIsKnown(value, this);
      if (value.ToLower().StartsWith("https"))
        this.showLockSymbol();
      else
        this.showLockSymbol_negative();
    }
  }

  public void focusAnmdSelectAllForUrlText()
  {
    this.UrlTextBox.Focus();
    UrlTextBox.SelectAll();
  }

  public void setEnableStateUrlText(bool enabled)
  {
    UrlTextBox.IsEnabled = enabled;
  }

  /// <summary>
  /// Address entry and menus are enabled while every navigation button is disabled.
  /// </summary>
  public void activatOnlyUrlText()
  {
    MenuItems.IsEnabled = true;
    BrowserItems.IsEnabled = true;
    this.setEnableStateUrlText(true);
    this.browser_back.IsEnabled = false; ;
    this.browser_forward.IsEnabled = false; ;
    this.browser_home.IsEnabled = false; ;
    this.browser_reload.IsEnabled = false; ;
    this.browser_stop_loading.IsEnabled = false; ;
  }

  /// <summary>
  /// The reverse state: navigation (except home) is enabled, while the address box and the menu
  /// items are disabled.
  /// </summary>
  public void activatOnlyNavigationButtons()
  {
    MenuItems.IsEnabled = false;
    BrowserItems.IsEnabled = true;
    this.setEnableStateUrlText(false);
    this.browser_back.IsEnabled = true; ;
    this.browser_forward.IsEnabled = true; ;
    this.browser_home.IsEnabled = false; ;
    this.browser_reload.IsEnabled = true; ;
    this.browser_stop_loading.IsEnabled = true; ;
        }

  private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
  {
    lock (enterlock)
    {
      if (enterpressed && e.Key == Key.Return)
      {        
        // Tabs of type none, downloads or settings get a new tab titled with the typed address;
        // any other tab loads the address in place and records it as the last entered URL.
        if (getCurrentTab().type == ClosableTab.menuType.none || getCurrentTab().type == ClosableTab.menuType.downloads || getCurrentTab().type == ClosableTab.menuType.settings)
        {
          MainViewModel.thisInstance.AddItem(UrlText, ClosableTab.menuType.none, UrlText,true,false);
        }
        else
        {
          BaseGlobal.lastEnteredUrl = UrlText;
          InterCommunication.GetInstance().SendMessageLoadUrl(UrlText);
          MainViewModel.thisInstance.SelectedItem.stayStill = false;    
        }
        e.Handled = true;    
        // Clearing the flag here means each press navigates once, at release.
        enterpressed = false;
      }
    } 
  }

  /// <summary>
  /// Toggles the proxy menu with the widest right-edge offset of all the menus and reloads its
  /// proxy list before showing.
  /// </summary>
  private void showProxies_Click(object sender, RoutedEventArgs e)
  {
    if (proxyMenuBar.Visibility == Visibility.Visible)
    {
      proxyMenuBar.Hide();
    }
    else
    {
      hideMenus(menutype.proxy);
      PWResources.GeneralHelper.GetWindoLocationAndSize(View.Windows.MainWindow.thisInstance.windowHandle);
      proxyMenuBar.Left = View.Windows.MainWindow.thisInstance.Left + View.Windows.MainWindow.thisInstance.Width - ((SettingsMenu.ActualWidth / 2) + (PrintButton.ActualWidth+12) + (proxyMenuBar.ActualWidth-12) + 204);

      proxyMenuBar.Top = View.Windows.MainWindow.thisInstance.Top + BaseGlobal.topAdditionWPF;
      proxyMenuBar.refreshProxyList();
      proxyMenuBar.Show();
    }
  }

  /// <summary>
  /// Green only when a user password exists and a proxy is selected; gray otherwise. The brush is
  /// assigned only when it differs, since the polling thread calls this about once per second.
  /// </summary>
  public void setProxyIconColor()
  {
    if (SecureContainer.HasUserPassword())
    {
      if (App.Settings.lastOrCurrentUser.currentusedProxy == null)
      {
        if (proxyIcon.FillWith != Brushes.Gray)
          proxyIcon.FillWith = Brushes.Gray;
      }
      else
      {
        if (proxyIcon.FillWith != Brushes.Green)
          proxyIcon.FillWith = Brushes.Green;
      }
    }
    else
    {
      if (proxyIcon.FillWith != Brushes.Gray)
        proxyIcon.FillWith = Brushes.Gray;
    }
  }
  private void UrlText_GotFocus(object sender, RoutedEventArgs e)
  {
    focus = true;
  }

  private void UrlText_LostFocus(object sender, RoutedEventArgs e)
  {
    // Resetting count re-arms the select-all for the next click after focus returns.
    focus = false;
    count = 0;
  }
  
  private void UrlText_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
  { 
  }

  /// <summary>
  /// Only the first click after the box gains focus selects all; later clicks place the caret
  /// normally. The select-all is deferred on a short-lived thread so it runs after the current
  /// mouse-up has been processed.
  /// </summary>
  private void UrlText_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
  {
    if (count == 0)
    {
      count++;
      Thread sele = new Thread(() =>
      {
        Thread.Sleep(10);
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          UrlTextBox.SelectAll();
        }));
      });
      sele.Start();
    }
  }

  private void UrlText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
  {
    UrlTextBox.SelectAll();
  }

  /// <summary>
  /// Same branching as pressing Enter in the address box, triggered by the go button.
  /// </summary>
  private void surfto_Click(object sender, RoutedEventArgs e)
    {
        if (getCurrentTab().type == ClosableTab.menuType.none || getCurrentTab().type == ClosableTab.menuType.downloads || getCurrentTab().type == ClosableTab.menuType.settings)
        {
            MainViewModel.thisInstance.AddItem(UrlText, ClosableTab.menuType.none, UrlText,true,false);
        }
        else
        {
            BaseGlobal.lastEnteredUrl = UrlText;
            InterCommunication.GetInstance().SendMessageLoadUrl(UrlText);
            MainViewModel.thisInstance.SelectedItem.stayStill = false;
        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {

    }

    private void PrintButton_Click(object sender, RoutedEventArgs e)
    {

            // Sends a print request as a message; the page content is not handled here.
            InterCommunication.GetInstance().SendMessagePrint();
  }
  }
}
