// Stand-in for the forms process (the browser renderer): prints what the client sends and answers as the renderer would, without drawing pages.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PWResources.CommunicationHandling;
using PWResources.Downloads;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using XDMessaging;
using XDMessaging.Entities;
using Type = PWResources.CommunicationHandling.EventHandlingObject.EventType;

namespace FormsProcess
{
    public static class Program
    {
        public const string ChannelWPF = "1c1010ff62db8a3fda4c75beef11f654f85a38267f650ef3449c1516d1a6659d";
        public const string ChannelFORMS = "531d86cb3eec24c5a03b604e289069d48ce9ba93f63f19f805480bc1a5d63d9a";

        private static readonly XDMessagingClient client = new XDMessagingClient();
        private static readonly IXDBroadcaster broadcaster = client.Broadcasters.GetBroadcasterForMode(XDTransportMode.WindowsMessaging);
        private static readonly Dictionary<string, CancellationTokenSource> downloads = new Dictionary<string, CancellationTokenSource>();
        private static readonly HashSet<string> downloadedUrls = new HashSet<string>();
        private static readonly ManualResetEvent closed = new ManualResetEvent(false);
        private static string activeTab = "";

        public static void Main()
        {
            IXDListener listener = client.Listeners.GetListenerForMode(XDTransportMode.WindowsMessaging);
            listener.MessageReceived += (o, e) => Receive(e.DataGram);
            listener.RegisterChannel(ChannelFORMS);
            Console.WriteLine("Forms process stand-in listening. Commands: download URL, fullscreen on|off, messagebox TITLETAG TEXTTAG, destroy, front, back");
            new Thread(ReadCommands) { IsBackground = true }.Start();
            closed.WaitOne();
            listener.Dispose();
        }

        private static string B64(string text) { return Base64.GetBase64FromString(text); }

        private static void Send(Type type, Dictionary<string, object> values = null)
        {
            broadcaster.SendToChannel(ChannelWPF, JsonConvert.SerializeObject(new EventHandlingObject(type, values)));
        }

        private static void Receive(DataGram dataGram)
        {
            Console.WriteLine("<- " + dataGram.Message);
            var eho = JsonConvert.DeserializeObject<EventHandlingObject>(dataGram.Message);
            var values = eho.keyValues;
            switch (eho.eventType)
            {
                case Type.CREATENEWTAB:
                    string newTab = Guid.NewGuid().ToString();
                    Send(Type.ADDTAB, new Dictionary<string, object> { { "id", B64(newTab) }, { "url", B64((string)values["url"]) }, { "select", values["select"] } });
                    Load(newTab, (string)values["url"]);
                    break;
                case Type.SETTAB:
                    activeTab = (string)values["tabid"];
                    break;
                case Type.LOADRESOURCE:
                    Load(activeTab, (string)values["url"]);
                    break;
                case Type.READ_FORMS_WINDOW_HANDLE:
                    Send(Type.SENDWINDOWHANDLE, new Dictionary<string, object> { { "handle", Process.GetCurrentProcess().MainWindowHandle.ToInt64().ToString() } });
                    break;
                case Type.DOWNLOAD_UILIST_REFRESH_CANCEL:
                    var sd = JsonConvert.DeserializeObject<SecureDownload>(((JObject)values["secureDownload"]).ToString());
                    lock (downloads)
                        if (downloads.TryGetValue(sd.id, out var cts))
                            cts.Cancel();
                    break;
                case Type.CLOSE:
                    closed.Set();
                    break;
            }
        }

        /// <summary>Reports the tab's new address and title; a url downloaded before in this run is downloaded again.</summary>
        private static void Load(string tab, string url)
        {
            string id = B64(tab);
            Send(Type.LOADINGSTATE, new Dictionary<string, object> { { "loadingState", true }, { "id", id } });
            Send(Type.CHANGEURL, new Dictionary<string, object> { { "address", B64(url) }, { "id", id }, { "time", 0 } });
            string title = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Host : url;
            Send(Type.CHANGETITLE, new Dictionary<string, object> { { "title", B64(title) }, { "id", id }, { "time", 0 } });
            Send(Type.LOADINGSTATE, new Dictionary<string, object> { { "loadingState", false }, { "id", id } });
            lock (downloads)
                if (downloadedUrls.Contains(url))
                    new Thread(() => Download(url)) { IsBackground = true }.Start();
        }

        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                switch (words[0])
                {
                    case "download" when words.Length > 1:
                        string url = words[1];
                        new Thread(() => Download(url)) { IsBackground = true }.Start();
                        break;
                    case "fullscreen" when words.Length > 1:
                        Send(Type.FULLSCREEN, new Dictionary<string, object> { { "fullscreen", words[1] == "on" } });
                        break;
                    case "messagebox" when words.Length > 2:
                        Send(Type.SENDMESSAGEBOX, new Dictionary<string, object> { { "titletag", B64(words[1]) }, { "texttag", B64(words[2]) } });
                        break;
                    case "destroy":
                        Send(Type.DESTROYBROWSER);
                        break;
                    case "front":
                        Send(Type.BRINGTOFRONT);
                        break;
                    case "back":
                        Send(Type.SENDTOBACK);
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
        }

        /// <summary>
        /// Fetches the file into the user's Downloads folder; reports it as new once the response
        /// headers arrived, then its progress.
        /// </summary>
        private static void Download(string url)
        {
            var sd = new SecureDownload { id = Guid.NewGuid().ToString(), url = url };
            sd.name = Path.GetFileName(new Uri(url).LocalPath);
            if (string.IsNullOrEmpty(sd.name))
                sd.name = "download";
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(folder);
            sd.savePath = Path.Combine(folder, sd.name);
            var cts = new CancellationTokenSource();
            lock (downloads)
            {
                downloads[sd.id] = cts;
                downloadedUrls.Add(url);
            }
            try
            {
                using (var http = new HttpClient())
                using (var response = http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token).GetAwaiter().GetResult())
                using (var input = response.EnsureSuccessStatusCode().Content.ReadAsStream(cts.Token))
                using (var output = File.Create(sd.savePath))
                {
                    sd.totalBytes = response.Content.Headers.ContentLength ?? 0;
                    Send(Type.NEW_DOWNLOAD, new Dictionary<string, object> { { "secureDownload", sd } });
                    var buffer = new byte[81920];
                    var watch = Stopwatch.StartNew();
                    var lastReport = watch.Elapsed;
                    int read;
                    while ((read = input.ReadAsync(buffer, 0, buffer.Length, cts.Token).GetAwaiter().GetResult()) > 0)
                    {
                        output.Write(buffer, 0, read);
                        sd.receivedBytes += read;
                        if (watch.Elapsed - lastReport > TimeSpan.FromMilliseconds(500))
                        {
                            lastReport = watch.Elapsed;
                            sd.currentSpeed = (long)(sd.receivedBytes / watch.Elapsed.TotalSeconds);
                            sd.percentComplete = sd.totalBytes > 0 ? (int)(sd.receivedBytes * 100 / sd.totalBytes) : 0;
                            Send(Type.NEW_DOWNLOAD_ALARM, new Dictionary<string, object> { { "secureDownload", sd } });
                        }
                    }
                }
                sd.percentComplete = 100;
                sd.isComplete = true;
            }
            catch (Exception e)
            {
                Console.WriteLine("download " + url + ": " + e.Message);
                sd.isCanceled = true;
            }
            lock (downloads)
                downloads.Remove(sd.id);
            Send(Type.NEW_DOWNLOAD_ALARM, new Dictionary<string, object> { { "secureDownload", sd } });
        }
    }
}
