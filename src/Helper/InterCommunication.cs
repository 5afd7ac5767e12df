/*
 * Carries messages between this WPF process and a separate Forms/webview process over the
 * XDMessaging WindowsMessaging transport. A single shared instance is built when the type is first
 * used; its constructor creates the client and broadcaster. Init must be called once with this
 * process's channel before anything is sent or received, and Dispose stops listening and turns
 * later sends into no-ops. Outgoing calls wrap an event type and a key/value payload in an
 * EventHandlingObject, serialize it to JSON and send it to a channel, mostly ChannelFORMS.
 * Incoming messages on the registered channel go through MessageHandler, which branches on the
 * event type to update tabs, window geometry and download state, marshalling UI work onto the WPF
 * dispatcher and raising the static events.
 */
using Newtonsoft.Json;
using ElbeVex.View.Controls.CloasableTab;
using PWResources.CommunicationHandling;
using PWResources.Downloads;
using PWResources.Favorites;
using PWResources.SecureHandling;
using PWResources.BaseObjects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using XDMessaging;
using XDMessaging.Entities;
using XDMessaging.Entities.Listeners;
using ElbeVex.ViewModel.ViewModels;
using System.Windows;
using ElbeVex.View.Windows;
using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.View.Controls;

namespace ElbeVex.Helper
{
    /// <summary>
    /// InterCommunication-Class
    /// singleton
    /// communication between different processes over windowsMessages and UnicastChannel
    /// </summary>
    class InterCommunication
    {
        #region Variables

        /// <summary>
        /// Created by the static field initializer, so the private constructor runs once when the
        /// type is first touched and GetInstance never returns null.
        /// </summary>
        private static InterCommunication instance = new InterCommunication(); //InterCommunication-singleton-object
        /// <summary>
        /// Created in the constructor, so it exists before Init; every send still waits for Init
        /// because all SendMessage overloads check initialized.
        /// </summary>
        private IXDBroadcaster broadcaster; //XDMessaging-Broadcaster
        /// <summary>
        /// Source of both the broadcaster (constructor) and the listener (Init); both use
        /// WindowsMessaging mode, so the two processes share one transport.
        /// </summary>
        private XDMessagingClient client; //XDMessaging-Client
        /// <summary>
        /// Assigned only in Init. Dispose called before Init reaches a null reference here, and its
        /// try blocks absorb the resulting exception.
        /// </summary>
        private IXDListener listener; //XDMessaging-Listener
        /// <summary>
        /// Channel registered by Init. MessageHandler drops any datagram whose channel differs from
        /// it, and Dispose unregisters it.
        /// </summary>
        private string usedchannel; //used channel in this process
        /// <summary>
        /// Shared lock taken by the ADDTAB, download and FULLSCREEN branches of MessageHandler, so
        /// those branches never overlap when messages are handled on more than one thread.
        /// </summary>
        private static readonly object webLock = new object(); // Locking-object
        /// <summary>
        /// Set by the first Init call with a usable channel. Repeat Init calls return early because
        /// of it, and every send passes through a SendMessage overload that requires it to be true.
        /// </summary>
        public bool initialized = false; //true, if listener and also the channels are initialized


        //Channels used for the communication

        /// <summary>
        /// Channel in the WPF-process
        /// </summary>
        public static readonly string ChannelWPF = "1c1010ff62db8a3fda4c75beef11f654f85a38267f650ef3449c1516d1a6659d";

        /// <summary>
        /// Channel in the Webview-process
        /// </summary>
        public static readonly string ChannelFORMS = "531d86cb3eec24c5a03b604e289069d48ce9ba93f63f19f805480bc1a5d63d9a";

        /// <summary>
        /// Set by Dispose and never cleared; Init does not reset it, so once disposed all
        /// SendMessage overloads stay no-ops for the life of the process.
        /// </summary>
        private bool disposed = false; //true, if InterCommunication is disposed

        #region EventHandlers

        /// <summary>
        /// Event, which is invoked, if alarm is displayed to refresh this
        /// </summary>
        public static event EventHandler<object> DownloadAlarm = null;

        /// <summary>
        /// Event, which is invoked, if a download is added to refresh this
        /// </summary>
        public static event EventHandler<object> DownloadAdded = null;

        /// <summary>
        /// Event, which is invoked, if a download is removed from list and to update
        /// </summary>
        public static event EventHandler<object> DownloadDeleted = null;

        /// <summary>
        /// Event, which is invoked, if a new tab is added
        /// </summary>
        public static event EventHandler<object> Tabloaded = null;



        /// <summary>
        /// Writes the number of DownloadAdded subscribers and each delegate's ToString to the
        /// console; with no subscribers it prints nothing.
        /// </summary>
        public static void PrintInvocations()
        {
            if (DownloadAdded != null)
            {
                Console.WriteLine("------------------------\r\nPrinting invocations");
                Console.WriteLine(DownloadAdded.GetInvocationList().Length);
                // GetInvocationList builds a new array on each call, so the count and each element
                // are read from separate snapshots of the subscriber list.
                for (int i = 0; i < DownloadAdded.GetInvocationList().Length; i++)
                {
                    Console.WriteLine(DownloadAdded.GetInvocationList()[i].ToString());
                }
                Console.WriteLine("------------------------\r\n");
            }

        }

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Private constructor for singleton-implementation
        /// </summary>
        private InterCommunication()
        {
            // Only the sending side is set up here; the listener is created later in Init, once
            // the channel to listen on is known.
            client = new XDMessagingClient();
            broadcaster = client.Broadcasters.GetBroadcasterForMode(XDTransportMode.WindowsMessaging);
        }
        #endregion

        #region Functions

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns>InterCommunication-singleton-instance</returns>
        public static InterCommunication GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Method which unregister the listener and sets bool for disabled broadcast-messages
        /// </summary>
        public void Dispose()
        {
            // Set before tearing down the listener, so a send issued while Dispose runs is already
            // refused.
            disposed = true;
            try
            {
                // Each teardown step sits in its own try, so a failure while unregistering the
                // channel still lets the listener's Dispose be attempted.
                listener.UnRegisterChannel(usedchannel);
            }
            catch (Exception e)
            {
            }

            try
            {
                listener.Dispose();

            }
            catch (Exception e)
            {
            }

        }
        #endregion

        #region Implementation

        #region Variables

        /// <summary>
        /// When false, MessageHandler ignores every incoming message, because all of its handling
        /// sits inside the JSON branch; outgoing object messages are serialized to JSON either way.
        /// </summary>
        public bool JSON = true; //should message in JSON-format be encoded?

        /// <summary>
        /// time of last change
        /// </summary>
        public DateTime sizeWasChanged = DateTime.Now;

        #endregion

        #region Functions
        /// <summary>
        /// decodes an object in a base 64 formatted string
        /// </summary>
        /// <param name="o">o, which includes an base 64 formatted string</param>
        /// <returns>decoded string</returns>
        private string DecodeStringObject(object o)
        {
            // The payload value is cast to string first, so a value that deserialized as a number
            // or bool throws InvalidCastException before any decoding.
            return Base64.GetStringFromBase64((string)o);
        }

        /// <summary>
        /// Initializes the listener and registers the channel, which should be used for fast communication
        /// </summary>
        /// <param name="channel">UnicastChannel for fast communication</param>
        /// <param name="useJSON">is Message in JSON-Format</param>
        public void Init(string channel, bool useJSON = true)
        {
            // Returns without effect for a null, empty or whitespace channel or after a successful
            // Init, so the first valid channel wins and useJSON from later calls is ignored.
            if (String.IsNullOrWhiteSpace(channel) || initialized)
            {
                return;
            }
            JSON = useJSON;
            initialized = true;
            usedchannel = channel;
            // Uses the same WindowsMessaging mode as the broadcaster, so the other process reaches
            // this channel with SendToChannel.
            listener = client.Listeners.GetListenerForMode(XDTransportMode.WindowsMessaging);
            listener.RegisterChannel(usedchannel);
            if (listener != null)
            {
                // The sender is dropped and only the event args reach MessageHandler. The handler
                // is attached once, since Init cannot get this far twice.
                listener.MessageReceived += (object o, XDMessageEventArgs e) => MessageHandler(e);
            }
        }

        /// <summary>
        /// Invoke the event DownloadDeleted
        /// </summary>
        public static void TriggerDownloadDeleted()
        {
            // Raises DownloadDeleted on a new thread with null sender and null args, so the caller
            // does not wait and subscribers run off the calling thread and must marshal UI work
            // themselves.
            if(DownloadDeleted != null)
            {
                Thread thr = new Thread(() => {
                    DownloadDeleted(null, null);
                });
                thr.Start();
            }
        }

        #region SendMessage

        /// <summary>
        /// sends a message over the UnicastChannel
        /// </summary>
        /// <param name="channel">UnicastChannel for fast communication</param>
        /// <param name="type">payload format</param>
        public void SendMessage(string channel, EventHandlingObject.EventType type)
        {
            // Builds a payload with only the event type and no keys, then delegates to the object
            // overload, which repeats the same guard.
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(type);
                SendMessage(channel, eho);
            }
        }
        /// <summary>
        /// sends a message over the UnicastChannel
        /// </summary>
        /// <param name="channel">UnicastChannel for fast communication</param>
        /// <param name="eho">EventHandlingObject</param>
        public void SendMessage(string channel, EventHandlingObject eho)
        {
            if (initialized && !disposed)
            {
                // The whole object, including keyValues, is serialized to JSON; this is the same
                // format MessageHandler parses back into an EventHandlingObject.
                var jMessage = JsonConvert.SerializeObject(eho);
                broadcaster.SendToChannel(channel, jMessage);
            }
        }
        /// <summary>
        /// sends a message over the UnicastChannel
        /// </summary>
        /// <param name="channel">name of the channel</param>
        /// <param name="message">payload data</param>
        public void SendMessage(string channel, string message)
        {
            if (initialized && !disposed)
            {
                // The string goes out as-is, with no JSON wrapping, so the receiver must already
                // know its format.
                broadcaster.SendToChannel(channel, message);
            }
        }

        #endregion

        #region SendSpecialMessages

        /// <summary>
        /// send the current Banking-Mode-State to the forms-process
        /// </summary>
        /// <param name="state">current state</param>
        public void SendBankingModeState(bool state)
        {
            if (initialized && !disposed)
            {
                EventHandlingObject eho = new EventHandlingObject(EventHandlingObject.EventType.BANKINGMODE);
                // The state travels as a JSON boolean under "bankingmode".
                eho.keyValues.Add("bankingmode", state);
                GetInstance().SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// Send the favorites used as whitelist to the forms-process
        /// </summary>
        public void SendFavoritesForWhitelist()
        {
            // SENDWHITELIST goes out before any user or password check, so the Forms side always
            // gets it, even when no link list follows.
            EventHandlingObject eho = new EventHandlingObject(EventHandlingObject.EventType.SENDWHITELIST);
            GetInstance().SendMessage(ChannelFORMS, eho);

            // The link list is only sent when a current user exists, a user password is set and
            // the favorites list is non-empty.
            if (App.Settings.lastOrCurrentUser != null && SecureContainer.HasUserPassword())
            {
                var list = Global.secureFavorites.GetFavorites();
                if(list != null && list.Count > 0)
                {
                    eho = new EventHandlingObject(EventHandlingObject.EventType.WHITELISTFAVORITESLINKS);
                    //add favorites links to whitelist
                    var favorites = Global.secureFavorites.GetFavorites();
                    // The array is sized from the second GetFavorites result. For example, three
                    // favorites produce a three-element string array of their url values, sent
                    // under "whitelist".
                    string[] array = new string[favorites.Count];
                    for (int i = 0; i < favorites.Count; i++)
                    {
                        array[i] = favorites[i].url;
                    }
                    eho.keyValues.Add("whitelist", array);
                    GetInstance().SendMessage(ChannelFORMS, eho);
                }
            }

        }

        /// <summary>
        /// Enables or disables the TopMost-Function in the OS
        /// </summary>
        /// <param name="enable">true, if window should be TopMost</param>
        public void SendTopMost(bool enable)
        {

            if (initialized && !disposed)
            {
                // Two separate event types carry the on/off state; the payload itself has no flag.
                if (enable)
                {
                    var eho = new EventHandlingObject(EventHandlingObject.EventType.ON_TOPMOST);
                    GetInstance().SendMessage(ChannelFORMS, eho);
                }
                else
                {
                    var eho = new EventHandlingObject(EventHandlingObject.EventType.OFF_TOPMOST);
                    GetInstance().SendMessage(ChannelFORMS, eho);
                }
            }
        }

        /// <summary>
        /// send message to bring applications to front
        /// </summary>
        public void SendMessageBringToFront()
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(EventHandlingObject.EventType.BRINGTOFRONT);
                GetInstance().SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// send message to prints the current page
        /// </summary>
        public void SendMessagePrint()
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(EventHandlingObject.EventType.PRINT);
                GetInstance().SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// send message to set a new tab to active one
        /// </summary>
        /// <param name="tabid">id of new active tab</param>
        public void SendMessageSetTab(string tabid)
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(EventHandlingObject.EventType.SETTAB);
                // The tab id is sent in plain form, while ids arriving in MessageHandler are
                // Base64-decoded.
                eho.keyValues.Add("tabid", tabid);
                GetInstance().SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// send message about an SecureDownload to the forms-process
        /// </summary>
        /// <param name="type">type of SecureDownload</param>
        /// <param name="sd">SecureDoanload of message</param>
        public void SendMessageDownloadStatus(EventHandlingObject.EventType type, SecureDownload sd)
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(type);
                // The SecureDownload object is nested in the payload and serialized with it; the
                // caller picks the event type, so one method serves several download events.
                eho.keyValues.Add("secureDownload", sd);

                SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// send message to create an tab on the forms-process
        /// </summary>
        /// <param name="url">url to load</param>
        public void SendMessageLoadUrl(string url)
        {
            if (initialized && !disposed)
            {
                // The url is placed in the payload dictionary at construction, under the key
                // "url".
                var eho = new EventHandlingObject(EventHandlingObject.EventType.LOADRESOURCE, new Dictionary<string, object>() { { "url", url } });
                SendMessage(ChannelFORMS, eho);
                
                // Runs on the caller's thread right after the send, and only when the guard let
                // the send through.
                MainViewModel.thisInstance.setFavoriteIfUrlIsKnown(url, null);
            }
        }

        /// <summary>
        /// send message to set the visibility of the forms-framework
        /// </summary>
        /// <param name="visibility">visibility</param>
        public void SendMessageVisibility(bool visibility)
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(EventHandlingObject.EventType.SETVISIBILITY);
                eho.keyValues.Add("visibility", visibility);
                GetInstance().SendMessage(ChannelFORMS, eho);
            }
        }

        /// <summary>
        /// send message to close the forms-framework
        /// </summary>
        public void SendMessageClose()
        {
            if (initialized && !disposed)
            {
                var eho = new EventHandlingObject(EventHandlingObject.EventType.CLOSE);
                GetInstance().SendMessage(ChannelFORMS, eho);
                // Blocks the calling thread for one second after CLOSE is sent; on the UI thread
                // the interface freezes for that time.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Has no guard of its own; the initialized/disposed check still applies through
        /// SendMessage. A null or empty url is replaced by the current user's defaultURL, which
        /// needs lastOrCurrentUser to be non-null. The tab id is sent empty, select is always true,
        /// and type travels as the enum member's name.
        /// </summary>
        public void createnewselectedTab(string url, ClosableTab.menuType type)
        {
            //create a new tab when the user tries "ctrl+t"
            //or clicks on the "+"-button
            var eho = new EventHandlingObject(EventHandlingObject.EventType.CREATENEWTAB);
            eho.keyValues.Add("tabid", "");
            eho.keyValues.Add("url", (url == null || url == "") ? App.Settings.lastOrCurrentUser.defaultURL : url);
            eho.keyValues.Add("type", type.ToString());
            eho.keyValues.Add("select", true);
            GetInstance().SendMessage(ChannelFORMS, eho);
        }

        /// <summary>
        /// sends a message to the forms-process, which proxy should be used
        /// </summary>
        public void SendMessageSetProxy()
        {
            if (initialized && !disposed)
            {
                // Needs lastOrCurrentUser to be non-null. With a proxy set, SETPROXY carries its
                // dns name, serial id, id and country; without one, DELETEPROXY is sent with no
                // payload.
                if (App.Settings.lastOrCurrentUser.currentusedProxy != null)
                {
                    var eho = new EventHandlingObject(EventHandlingObject.EventType.SETPROXY);
                    eho.keyValues.Add("proxyurl", App.Settings.lastOrCurrentUser.currentusedProxy.dnsName);
                    eho.keyValues.Add("serialid", App.Settings.lastOrCurrentUser.currentusedProxy.serialId);
                    eho.keyValues.Add("id", App.Settings.lastOrCurrentUser.currentusedProxy.id);
                    eho.keyValues.Add("country", App.Settings.lastOrCurrentUser.currentusedProxy.country);
                    GetInstance().SendMessage(ChannelFORMS, eho);
                }
                else
                {
                    var eho = new EventHandlingObject(EventHandlingObject.EventType.DELETEPROXY);
                    GetInstance().SendMessage(ChannelFORMS, eho);
                }
            }
        }
        #endregion

        #region MessageHandler

        /// <summary>
        /// Runs on the listener's callback thread. It keeps only non-blank messages on usedchannel
        /// and only when JSON is true, deserializes them, then tests the event type against a chain
        /// of independent ifs, each handling one type. Json.NET fills object-typed dictionary
        /// values with primitives (string, bool, long) or JSON tokens for nested objects, which is
        /// why strings are cast, numbers are parsed from ToString and nested downloads are
        /// deserialized a second time. A missing key throws inside the branch that reads it.
        /// </summary>
        private void MessageHandler(XDMessageEventArgs e)
        {
            if (e.DataGram.Channel == usedchannel)
            {
                var message = e.DataGram.Message;

                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (JSON)
                    {
                        var obj = JsonConvert.DeserializeObject<EventHandlingObject>(message);
                        if (obj != null)
                        {
                            // create new tab
                            if (obj.eventType == EventHandlingObject.EventType.ADDTAB)
                            {
                                lock (webLock)
                                {
                                    // id and url arrive Base64-encoded and select as a JSON
                                    // boolean.
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    string id = DecodeStringObject(dict["id"]);
                                    string url = DecodeStringObject(dict["url"]);
                                    bool select = (bool)dict["select"];

                                    // Dispatcher.Invoke is synchronous, so the tab exists before
                                    // Tabloaded is raised below on the listener thread with the
                                    // url as its args.
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MainViewModel.thisInstance.AddItem(url, ClosableTab.menuType.none, url, select, false, id);
                                    });

                                    if (Tabloaded != null)
                                        Tabloaded(null, url);
                                }
                            }

                            //window size changed
                            if (obj.eventType == EventHandlingObject.EventType.WINDOW_SIZECHANGED)
                            {
                                // Size reports are ignored while the main window is maximized; w
                                // and h are parsed from their text form, so both integer and
                                // decimal JSON numbers work.
                                if (!MainWindow.thisInstance.maximized)
                                {
                                    sizeWasChanged = DateTime.Now;
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    float w = float.Parse(dict["w"].ToString());
                                    float h = float.Parse(dict["h"].ToString());

                                    MainWindow.thisInstance.Dispatcher.Invoke(() =>
                                    {
                                        float WPFDpiX = 0;
                                        float WPFDpiY = 0;
                                        // A Graphics object for the null window handle reports the
                                        // screen's DPI. Dividing w by 96/Dpi scales it by Dpi/96:
                                        // at 144 DPI the factor is 0.667, so w = 1500 gives 2250;
                                        // at 96 DPI w passes through unchanged.
                                        using (Graphics gfx = Graphics.FromHwnd(IntPtr.Zero))
                                        {
                                            WPFDpiX = 96.0f / gfx.DpiX;
                                            WPFDpiY = 96.0f / gfx.DpiY;
                                        }
                                        // The WPF position keeps its own height and takes only the
                                        // scaled width. The Forms position takes the scaled height
                                        // plus topAddition, while setHeightAndWidth gets the
                                        // unscaled w and the window's current ActualHeight.
                                        BaseGlobal.windowWPFPosition.UpdateWH(w / WPFDpiX, BaseGlobal.windowWPFPosition.h);
                                        BaseGlobal.windowFORMSPosition.UpdateWH(w / WPFDpiX, h / WPFDpiY + BaseGlobal.topAddition);
                                        MainWindow.thisInstance.setHeightAndWidth(w, MainWindow.thisInstance.ActualHeight);
                                    });
                                }

                            }

                            #region Downloads

                            //new Download
                            if (obj.eventType == EventHandlingObject.EventType.NEW_DOWNLOAD)
                            {
                                lock (webLock)
                                {
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    // The nested download comes back as a JSON token, so it is
                                    // turned into text and deserialized into SecureDownload.
                                    // SetDownload runs for every NEW_DOWNLOAD.
                                    SecureDownload sd = JsonConvert.DeserializeObject<SecureDownload>((dict["secureDownload"]).ToString());
                                    Global.secureDownloads.SetDownload(sd);
                                    // AddDownload, the blink animation and the popup only happen
                                    // when DownloadAdded has subscribers; the event is raised
                                    // synchronously on the listener thread while webLock is held.
                                    if (DownloadAdded != null)
                                    {
                                        DownloadAdded(null, sd);
                                        Global.secureDownloads.AddDownload(sd);

                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            var mbc = MainViewModel.thisInstance.getMenuBar(null);

                                            mbc.setDownloadBlinkAnimation(true);
                                            // The user setting chooses between opening the
                                            // download overview and showing a small
                                            // NewDownloadWindow anchored at a corner.
                                            if (App.Settings.lastOrCurrentUser.popupDownloadWindowOnNewDownload)
                                            {
                                                mbc.showOrHideDownloadOverview(true);
                                            }
                                            else
                                            {
                                                double x = 0;
                                                double y = 0;
                                                // For tabs of type none, process, quota or register
                                                // the anchor is the bottom-right corner of the Forms
                                                // window; for example, x = 100 and w = 800 give x =
                                                // 900. Other tab types anchor to the bottom-right of
                                                // the WPF main window.
                                                if (MainViewModel.thisInstance.SelectedItem.type == ClosableTab.menuType.none || MainViewModel.thisInstance.SelectedItem.type == ClosableTab.menuType.process
                                                || MainViewModel.thisInstance.SelectedItem.type == ClosableTab.menuType.quota || MainViewModel.thisInstance.SelectedItem.type == ClosableTab.menuType.register)
                                                {
                                                    x = BaseGlobal.windowFORMSPosition.x + BaseGlobal.windowFORMSPosition.w;
                                                    y = BaseGlobal.windowFORMSPosition.y + BaseGlobal.windowFORMSPosition.h;
                                                }
                                                else
                                                {
                                                    x = MainWindow.thisInstance.Left + MainWindow.thisInstance.ActualWidth;
                                                    y = MainWindow.thisInstance.Top + MainWindow.thisInstance.ActualHeight;
                                                }
                                                NewDownloadWindow ndw = new NewDownloadWindow(sd.name, x, y );
                                                ndw.Show(); 
                                            }
                                        });
                                    }
                                }
                            }

                            //alarm for a Download
                            if (obj.eventType == EventHandlingObject.EventType.NEW_DOWNLOAD_ALARM)
                            {
                                lock (webLock)
                                {
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    // Same nested-download decoding as NEW_DOWNLOAD; the store is
                                    // updated and DownloadAlarm raised, with no UI work here.
                                    SecureDownload sd = JsonConvert.DeserializeObject<SecureDownload>((dict["secureDownload"]).ToString());
                                    Global.secureDownloads.SetDownload(sd);
                                    if (DownloadAlarm != null)
                                    {
                                        DownloadAlarm(null, sd);
                                    }
                                }
                            }

                            //delete a Download
                            if (obj.eventType == EventHandlingObject.EventType.DOWNLOAD_DELETION)
                            {
                                lock (webLock)
                                {
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    // The stored record is updated through SetDownload with the
                                    // received state, then DownloadDeleted is raised synchronously
                                    // on the listener thread with the download as args, unlike
                                    // TriggerDownloadDeleted, which uses a new thread and null
                                    // args.
                                    SecureDownload sd = JsonConvert.DeserializeObject<SecureDownload>((dict["secureDownload"]).ToString());
                                    Global.secureDownloads.SetDownload(sd);
                                    if (DownloadDeleted != null)
                                    {
                                        DownloadDeleted(null, sd);
                                    }
                                }
                            }
                            #endregion
                            //set the FullScreen
                            if(obj.eventType == EventHandlingObject.EventType.FULLSCREEN)
                            {
                                lock (webLock)
                                {
                                    var dict = (Dictionary<string, object>)obj.keyValues;
                                    // Uses the selected tab's dispatcher, so a tab must be
                                    // selected. Fullscreen hides the main window and removes it
                                    // from the taskbar; leaving fullscreen restores both.
                                    bool fullscreen = (bool)dict["fullscreen"];

                                    MainViewModel.thisInstance.SelectedItem.Dispatcher.Invoke(() =>
                                    {
                                        if (fullscreen)
                                        {
                                            MainWindow.thisInstance.Visibility = Visibility.Hidden;
                                            MainWindow.thisInstance.ShowInTaskbar = false;
                                        }
                                        else
                                        {
                                            MainWindow.thisInstance.Visibility = Visibility.Visible;
                                            MainWindow.thisInstance.ShowInTaskbar = true;
                                        }
                                    });
                                }
                            }

                            //show messagebox
                            if (obj.eventType == EventHandlingObject.EventType.SENDMESSAGEBOX)
                            {
                                // titletag and texttag are Base64-encoded resource keys, resolved
                                // through L.G on the UI thread.
                                string titleTag = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["titletag"]));
                                string textTag = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["texttag"]));

                                // The worker thread only calls Dispatcher.Invoke, so the listener
                                // thread returns at once. The main window stays disabled until the
                                // box's okClicked handler re-enables it.
                                Thread thr = new Thread(() =>
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MainWindow.thisInstance.IsEnabled = false;
                                        ElbeVex.View.Controls.MessageBox mb = new ElbeVex.View.Controls.MessageBox(
                                         L.G(titleTag),
                                             L.G(textTag)
                                            );
                                        mb.okClicked += (sender, ex) =>
                                        {
                                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                MainWindow.thisInstance.IsEnabled = true;
                                            });

                                        };
                                    });
                                });

                                thr.Start();
                            }

                            //changes title of tab
                            if (obj.eventType == EventHandlingObject.EventType.CHANGETITLE)
                            {
                                string title = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["title"]));
                                string id = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["id"]));
                                // time is a delay in milliseconds, applied on a new thread so the
                                // listener thread is not held up by it.
                                int sleepTime = int.Parse(((Dictionary<string, object>)obj.keyValues)["time"].ToString());

                                Thread thr = new Thread(() =>
                                {
                                    System.Threading.Thread.Sleep(sleepTime);
                                    // With no selected tab nothing changes. On this worker thread
                                    // CheckAccess is normally false, so the Invoke branch runs;
                                    // both branches rename only the first tab whose id matches.
                                    if (MainViewModel.thisInstance.SelectedItem != null)
                                    {
                                        if (MainViewModel.thisInstance.SelectedItem.Dispatcher.CheckAccess())
                                        {
                                            foreach (ClosableTab ct in MainViewModel.thisInstance.Items)
                                            {
                                                if (ct.id.Equals(id))
                                                {
                                                    ct.TabText = title;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            MainViewModel.thisInstance.SelectedItem.Dispatcher.Invoke(() =>
                                            {
                                                foreach (ClosableTab ct in MainViewModel.thisInstance.Items)
                                                {
                                                    if (ct.id.Equals(id))
                                                    {
                                                        ct.TabText = title;
                                                        break;
                                                    }
                                                }
                                            });
                                        }
                                    }
                                });

                                thr.Start();

                            }

                            //changes url of tab
                            if (obj.eventType == EventHandlingObject.EventType.CHANGEURL)
                            {
                                string address = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["address"]));
                                string id = DecodeStringObject((((Dictionary<string, object>)obj.keyValues)["id"]));
                                // Same delayed pattern as CHANGETITLE, but with the application
                                // dispatcher, and with no selected-tab check.
                                int sleepTime = int.Parse(((Dictionary<string, object>)obj.keyValues)["time"].ToString());

                                Thread thr = new Thread(() =>
                                {
                                    System.Threading.Thread.Sleep(sleepTime);
                                    if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                                    {
                                        foreach (ClosableTab ct in MainViewModel.thisInstance.Items)
                                        {
                                            if (ct.id.Equals(id))
                                            {
                                                // A tab with stayStill set keeps its url and address
                                                // bar text; the loop still stops at the first id
                                                // match.
                                                if (ct.stayStill)
                                                {
                                                    break;
                                                }
                                                ct.url = address;
                                                MainViewModel.thisInstance.getMenuBar(ct).UrlText = address;
                                                break;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            foreach (ClosableTab ct in MainViewModel.thisInstance.Items)
                                            {
                                                if (ct.id.Equals(id))
                                                {
                                                    if (ct.stayStill)
                                                    {
                                                        break;
                                                    }
                                                    ct.url = address;
                                                    MainViewModel.thisInstance.getMenuBar(ct).UrlText = address;
                                                    break;
                                                }
                                            }
                                        });
                                    }
                                });

                                thr.Start();
                            }

                            //destroyBrowser
                            if (obj.eventType == EventHandlingObject.EventType.DESTROYBROWSER)
                            {
                                // No id is read: the currently selected tab is closed, then the
                                // registerAdvertisementBox of the first tab of type none is
                                // collapsed. The nested Invoke already runs on the UI thread, so
                                // it executes inline, and failures from either step are logged.
                                Thread thr = new Thread(() =>
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            MainViewModel.thisInstance.CloseItem(MainViewModel.thisInstance.SelectedItem);
                                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                for (int i = 0; i < MainViewModel.thisInstance.Items.Count; i++)
                                                {
                                                    if (MainViewModel.thisInstance.Items[i].type == ClosableTab.menuType.none)
                                                    {
                                                        ((TabView)MainViewModel.thisInstance.Items[i].Content).registerAdvertisementBox.Visibility = Visibility.Collapsed;
                                                        break;
                                                    }
                                                }
                                            });
                                        }
                                        catch (Exception ee)
                                        {
                                            AbLog.Log.Instance.Error(ee);
                                        }
                                    });
                                });

                                thr.Start();
                            }

                            //the window handle
                            if (obj.eventType == EventHandlingObject.EventType.SENDWINDOWHANDLE)
                            {
                                // The handle arrives as a decimal string and is parsed as Int64,
                                // so 64-bit handle values fit in the IntPtr.
                                BaseGlobal.formsWindowHandle = new IntPtr(Int64.Parse((string)((Dictionary<string, object>)obj.keyValues)["handle"]));
                            }

                            //the loading state
                            if (obj.eventType == EventHandlingObject.EventType.LOADINGSTATE)
                            {
                                // loadingState is a JSON boolean and id is Base64-encoded; the
                                // reload button is shown while the tab is not loading, i.e.
                                // !loadingState.
                                bool loadingState = (bool)((Dictionary<string, object>)obj.keyValues)["loadingState"];
                                string id = DecodeStringObject(((Dictionary<string, object>)obj.keyValues)["id"]);

                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    foreach (ClosableTab ct in MainViewModel.thisInstance.Items)
                                    {
                                        if (ct.id.Equals(id))
                                        {
                                            MainViewModel.thisInstance.getMenuBar(ct).showReloadButton(!loadingState, ct);
                                            break;
                                        }
                                    }
                                });
                            }

                            //should bring the WPF-window to top
                            if (obj.eventType == EventHandlingObject.EventType.BRINGTOFRONT)
                            {
                                // Only acts once the main window exists and has initiated. Setting
                                // Topmost to true and then back to false lifts the window above
                                // others without leaving it pinned on top.
                                if (MainWindow.thisInstance != null && MainWindow.thisInstance.initiated)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MainWindow.thisInstance.Topmost = true;
                                        MainWindow.thisInstance.Topmost = false;
                                    });
                                }
                            }

                            //should send the WPF-window back
                            if (obj.eventType == EventHandlingObject.EventType.SENDTOBACK)
                            {
                                if (MainWindow.thisInstance != null && MainWindow.thisInstance.initiated)
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // Topmost is cleared both before and after
                                        // SendWpfWindowBack.
                                        MainWindow.thisInstance.Topmost = false;
                                        GeneralHelper.SendWpfWindowBack(MainWindow.thisInstance);
                                        MainWindow.thisInstance.Topmost = false;
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
