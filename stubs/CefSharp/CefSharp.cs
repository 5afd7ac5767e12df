// Stand-in for the Chromium browser engine: loads nothing, raises the loading events and draws a plain picture of the address.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace CefSharp
{
    public enum PopupBlending { Main, Popup, Blend }

    public interface IRequestHandler { }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
    }

    public class BrowserSettings
    {
        public int WindowlessFrameRate { get; set; }
        public uint BackgroundColor { get; set; }
    }

    public class RequestContext : IDisposable
    {
        private readonly Dictionary<string, object> preferences = new Dictionary<string, object>();

        public bool SetPreference(string name, object value, out string error)
        {
            error = "";
            lock (preferences)
                preferences[name] = value;
            return true;
        }

        public void Dispose() { }
    }

    public static class Cef
    {
        /// <summary>
        /// This stub uses the thread pool here; CefSharp's factory runs tasks on its UI thread.
        /// </summary>
        public static TaskFactory UIThreadTaskFactory { get; } = new TaskFactory();
    }
}

namespace CefSharp.OffScreen
{
    public class ChromiumWebBrowser : IDisposable
    {
        private string address;

        public ChromiumWebBrowser(string address, BrowserSettings settings, RequestContext requestContext)
        {
            this.address = address;
            RequestContext = requestContext;
        }

        public RequestContext RequestContext { get; }
        public IRequestHandler RequestHandler { get; set; }
        /// <summary>
        /// Always true here; in CefSharp it is false until the browser exists.
        /// </summary>
        public bool IsBrowserInitialized { get { return true; } }
        public bool IsLoading { get; private set; }

        public event EventHandler BrowserInitialized;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public void Load(string url)
        {
            address = url;
            IsLoading = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs { IsLoading = true });
            Task.Run(() =>
            {
                IsLoading = false;
                LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs { IsLoading = false });
            });
        }

        public void Stop() { IsLoading = false; }

        public Task<Bitmap> ScreenshotAsync(bool ignoreExistingScreenshot, PopupBlending blend)
        {
            return Task.Run(() =>
            {
                var bmp = new Bitmap(1000, 804);
                using (var g = Graphics.FromImage(bmp))
                using (var font = new Font(FontFamily.GenericSansSerif, 40))
                {
                    g.Clear(Color.LightSteelBlue);
                    g.DrawString(address, font, Brushes.Black, new RectangleF(20, 20, 960, 764));
                }
                return bmp;
            });
        }

        public void Dispose() { }
    }
}
