/*
 * Holds application-wide static state on top of BaseGlobal: open tabs, downloads, favorites and
 * the country list. It applies the user's current proxy to Chromium browsers or request contexts.
 * One background thread polls the traffic API about every five seconds, stores the quota and
 * raises trafficChanged. RefreshQuoatas raises the same event on the UI dispatcher.
 */
using CefSharp;
using CefSharp.OffScreen;
using Newtonsoft.Json;
using ElbeVex.CountryHandling;
using ElbeVex.Model.CommApi;
using ElbeVex.View.Controls;
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.View.Controls.FavoriteItem;
using ElbeVex.ViewModel.ViewModels;
using PWResources.BaseObjects;
using PWResources.Favorites;
using PWResources.SecureHandling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using PWResources.Downloads;

namespace ElbeVex.Model
{
    public class Global : BaseGlobal
    {
        public static ObservableCollection<ClosableTab> Tabs { get; set; }
        public static SecureDownloads secureDownloads = new SecureDownloads();
        public static BaseSecureFavorites secureFavorites = new BaseSecureFavorites();
        public static Countries countries = new Countries(Assembly.GetExecutingAssembly());

        /// <summary>
        /// This method is async void, so it returns before the preference is applied, and it does
        /// nothing when the user has no current proxy. The preferences are changed on the CEF UI
        /// thread, as CefSharp requires.
        /// </summary>
        public static async void SetCurrentProxyToBrowserControl(ChromiumWebBrowser browser)
        {
            if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
            {
                await Cef.UIThreadTaskFactory.StartNew(delegate
                {
                    var rq = browser.RequestContext;
                    var val = new Dictionary<string, object>
                    {
                        { "mode", "fixed_servers" },
                        { "server", "https://" + App.Settings.lastOrCurrentUser.currentusedProxy.dnsName + ":2095" }
                    };
                    string error;
                    // The proxy preference is cleared first, then set to a fixed https server
                    // built from the proxy's dnsName and port 2095.
                    rq.SetPreference("proxy", null, out error);
                    bool success = rq.SetPreference("proxy", val, out error);
                });
            }
        }

        public static async void SetCurrentProxyToBrowserControl(RequestContext context)
        {
            if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
            {
                await Cef.UIThreadTaskFactory.StartNew(delegate
                {
                    var val = new Dictionary<string, object>
                    {
                        { "mode", "fixed_servers" },
                        { "server", "https://" + App.Settings.lastOrCurrentUser.currentusedProxy.dnsName + ":2095" }
                    };
                    string error = "";
                    // This overload sets "no-proxy-server" before "proxy" instead of clearing the
                    // proxy first.
                    bool sucess1 = context.SetPreference("no-proxy-server", "1", out error);
                    bool success = context.SetPreference("proxy", val, out error);
                });
            }
        }

        public static void DisposeAllTabs(bool quitting = false)
        {
            if (MainViewModel.thisInstance != null)
            {
                MainViewModel.thisInstance.CloseAllTabs(quitting);
            }
        }

        /// <summary>
        /// Raised with a null sender and null args. When raised by polling it runs on the
        /// background thread, and from RefreshQuoatas it runs on the UI thread, so handlers that
        /// touch WPF must cope with both.
        /// </summary>
        public static event EventHandler<object> trafficChanged;

        private static Thread trafficPollingThread = null;
        public static void StartTrafficPolling()
        {
            // Only the first call starts the thread; later calls return at once.
            if (trafficPollingThread != null)
                return;

            trafficPollingThread = new Thread(() =>
            {
                var watch = new Stopwatch();

                while (!AppWantsToQuit)
                {
                    if (SecureContainer.HasUserPassword())
                    {
                        // The user's password value is appended to the traffic url as its only
                        // parameter.
                        var response = ApiGlobal.Get(ApiGlobal.ApiTrafficUrl + SecureContainer.GetUserPassword().ToString());
                        ApiTrafficResponse apiTrafficResponse = null;
                        if (response != null)
                        {
                            try
                            {
                                apiTrafficResponse = (ApiTrafficResponse)JsonConvert.DeserializeObject(response, typeof(ApiTrafficResponse));

                                if (apiTrafficResponse != null)
                                {
                                    // Used and total quota are stored before listeners are
                                    // notified. A response without a data block throws here, is
                                    // swallowed by the catch, and is still followed by the wait.
                                    Quota.SetValues(apiTrafficResponse.Data.UsedTrafficOuota, apiTrafficResponse.Data.TotalTrafficOuota);
                                    if (trafficChanged != null)
                                        trafficChanged.Invoke(null, null);
                                }
                            }
                            catch (Exception)
                            {

                            }

                            // Waits 5000 ms in 1 ms steps so that a quit request ends the wait
                            // almost at once. The failure and no-password branches use a plain 5 s
                            // sleep instead.
                            watch.Start();
                            var delay = 5000;
                            while (watch.ElapsedMilliseconds < delay)
                            {
                                Thread.Sleep(1);
                                if (AppWantsToQuit)
                                    break;
                            }
                            watch.Stop();
                            watch.Reset();
                        }
                        else
                        {
                            AbLog.Log.Instance.Info("(global.cs trafficpollingthread): Could not get traffic response from server, retrying later.");
                            Thread.Sleep(5000);
                        }
                    }
                    else Thread.Sleep(5000);
                }
            });
            trafficPollingThread.Name = "TrafficPolling Thread";
            RegisterThread(trafficPollingThread);
            // Background, so this thread does not keep the process alive on exit.
            trafficPollingThread.IsBackground = true;
            trafficPollingThread.Start();
        }

        public static void RefreshQuoatas()
        {
            // Dispatcher.Invoke blocks the caller until the handlers have run on the UI thread.
            App.Current.Dispatcher.Invoke(() =>
            {
                if (trafficChanged != null)
                    trafficChanged.Invoke(null, null);
            });
        }
    }
}
