/*
 * Positions and orders the separate forms window through Win32 calls, and renders page thumbnails
 * for favorites in an offscreen Chromium browser. Thumbnail requests go into a shared set guarded
 * by screenshotlock. One background worker takes them one at a time, hands each to makeshot, and
 * waits on autoEventMakescreenshot before removing it. makeshot only sets up the browser and a
 * watchdog thread and then returns. Whichever of the render callback or the watchdog finishes
 * first disposes the browser, and the watchdog signals the event, so renders never overlap.
 */
using CefSharp;
using CefSharp.OffScreen;
using ElbeVex.Model;
using ElbeVex.Model.CommApi;
using ElbeVex.Model.Handler;
using PWResources.BaseObjects;
using PWResources.Favorites;
using PWResources.SecureHandling;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ElbeVex.Helper
{
    internal class GeneralHelper
    {
        /// <summary>
        /// One queued thumbnail request: the favorite to render, an optional Image to refresh once
        /// the thumbnail exists, and a name. The class does not override equality, so
        /// MakeScreenshot de-duplicates the queue by comparing favorite references.
        /// </summary>
        public class scrnsObj
        {
            public BaseSecureFavorite favorite;
            public System.Windows.Controls.Image img;
            public string name;
            public bool scrndone;

            public scrnsObj(BaseSecureFavorite favorite, System.Windows.Controls.Image img = null, string name = null)
            {
                this.favorite = favorite;
                this.img = img;
                this.name = name;
            }
        }

        /// <summary>
        /// Serialises the two paths that may dispose a thumbnail browser, the render continuation
        /// and the watchdog thread, so that only the first of them disposes it.
        /// </summary>
        private static readonly object disposeLock = new object();
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);

        private const short SWP_NOMOVE = 0X2;
        private const short SWP_NOSIZE = 1;
        private const short SWP_NOZORDER = 0X4;
        private const int SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// Last values passed to SetWindowsFormsScreenPosition, truncated to int. -1 means there
        /// has been no call yet, so the first call always resizes.
        /// </summary>
        private static int lx = -1;
        private static int ly = -1;
        private static int lw = -1;
        private static int lh = -1;
        private static readonly object timerefreshlock = new object();

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("User32.dll")]
        public static extern Int32 SetForegroundWindow(int hWnd);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        /// <summary>
        /// Inserting after HWND_BOTTOM with SWP_NOSIZE and SWP_NOMOVE changes only the Z order. The
        /// window goes behind all others without moving or resizing.
        /// </summary>
        public static void SendWpfWindowBack(System.Windows.Window window)
        {
            SetWindowPos(new WindowInteropHelper(window).Handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        public static void SetWindowsFormsScreenPosition(double x, double y, double w, double h, bool dpiaware = true)
        {
            // The ping runs on its own thread so this call does not wait for it. Monitor.TryEnter
            // makes a call skip the ping while another thread is still sending one.
            var thread = new Thread(() =>
            {
                if (Monitor.TryEnter(timerefreshlock))
                {
                    InterCommunication.GetInstance().SendMessage(InterCommunication.ChannelFORMS, PWResources.CommunicationHandling.EventHandlingObject.EventType.PING_IF_RECTANGLE_CHANGED);
                    Monitor.Exit(timerefreshlock);
                }
            });
            thread.Start();

            if (BaseGlobal.formsWindowHandle != null && BaseGlobal.formsWindowHandle != IntPtr.Zero)
            {
                float dpix = 1;
                float dpiy = 1;
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // Scale factors relative to 96 DPI, read from the screen's device context. At
                    // 144 DPI both become 1.5.
                    dpix = g.DpiX / 96;
                    dpiy = g.DpiY / 96;
                }
                if (dpiaware)
                {
                    // Only width and height are scaled, while x and y pass through unchanged. At
                    // 1.5 scale, w 800 and h 600 become 1200 by 900 and x 100 stays 100.
                    // Insert-after 0 without SWP_NOZORDER also raises the window to the top.
                    if ((int)w != lw || (int)h != lh)
                    {
                        SetWindowPos(BaseGlobal.formsWindowHandle, 0, (int)x, (int)y, (int)(w * dpix), (int)(h * dpiy), SWP_SHOWWINDOW);
                    }
                    else
                    {
                        // The size equals the previous call's size, so SWP_NOSIZE makes this a
                        // move-only call and the zero width and height are ignored.
                        SetWindowPos(BaseGlobal.formsWindowHandle, 0, (int)x, (int)y, 0, 0, SWP_NOSIZE | SWP_SHOWWINDOW);
                    }
                }
                else
                {
                    if ((int)w != lw || (int)h != lh)
                    {
                        SetWindowPos(BaseGlobal.formsWindowHandle, 0, (int)x, (int)y, (int)w, (int)h, SWP_SHOWWINDOW);
                    }
                    else
                    {
                        SetWindowPos(BaseGlobal.formsWindowHandle, 0, (int)x, (int)y, 0, 0, SWP_NOSIZE | SWP_SHOWWINDOW);
                    }
                }
            }
            else
            {
                // Without a known handle nothing is moved; the forms side is asked for its window
                // handle instead.
                InterCommunication.GetInstance().SendMessage(InterCommunication.ChannelFORMS, PWResources.CommunicationHandling.EventHandlingObject.EventType.READ_FORMS_WINDOW_HANDLE);
            }

            lx = (int)(x);
            ly = (int)(y);
            lw = (int)(w);
            lh = (int)(h);
        }

        public static void BringFORMStoFront()
        {
            // The forms window is activated first and the process's main window second, so the
            // main window is the one left in the foreground.
            SetForegroundWindow(BaseGlobal.formsWindowHandle.ToInt32());
            SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle.ToInt32());
        }

        /// <summary>
        /// Pending thumbnail requests, at most one per favorite. An entry stays here until its
        /// render finishes or times out, so a repeat request for that favorite during this time is
        /// dropped.
        /// </summary>
        private static HashSet<scrnsObj> screenshotlist = new HashSet<scrnsObj>();
        private static readonly object screenshotlock = new object();
        private static Thread ScreenshotThread = new Thread(screenshotthread);

        private static void screenshotthread()
        {
            // Runs until the app quits and takes whichever entry the set enumerates first. A
            // HashSet gives no order guarantee, so requests are not strictly first in, first out.
            // When the set is empty, the loop repeats immediately.
            while (!BaseGlobal.AppWantsToQuit)
            {
                scrnsObj listobj = null;

                lock (screenshotlock)
                {
                    if (screenshotlist.Count > 0)
                        foreach (var obj in screenshotlist)
                        {
                            listobj = obj;
                            break;
                        }
                }
                if (listobj != null)
                {
                    // makeshot returns once the browser and watchdog are set up, so the lock is
                    // held only briefly and MakeScreenshot can keep queueing during the wait
                    // below.
                    lock (screenshotlock)
                    {
                        makeshot(listobj);
                    }
                    // Blocks until makeshot's watchdog signals that this request finished or was
                    // abandoned after about 30 seconds.
                    autoEventMakescreenshot.WaitOne();
                    if (BaseGlobal.AppWantsToQuit)
                        return;
                    lock (screenshotlock)
                    {
                        // The entry is removed only after the signal, which keeps the favorite
                        // counted as queued while it renders.
                        screenshotlist.Remove(listobj);
                    }
                }
            }
        }

        /// <summary>
        /// Auto-reset, so each Set releases one waiting call. makeshot's watchdog thread sets it
        /// once per render.
        /// </summary>
        public static AutoResetEvent autoEventMakescreenshot = new AutoResetEvent(false);

        public static void MakeScreenshot(BaseSecureFavorite favorite, System.Windows.Controls.Image img = null, string name = null)
        {
            scrnsObj newScrn = new scrnsObj(favorite, img, name);

            // If an entry for the same favorite reference is already pending, the new image and
            // name are discarded.
            bool found = false;
            lock (screenshotlock)
            {
                foreach (scrnsObj scr in screenshotlist)
                {
                    if (scr.favorite == newScrn.favorite)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    screenshotlist.Add(newScrn);
            }

            if (ScreenshotThread != null && !ScreenshotThread.IsAlive && !BaseGlobal.AppWantsToQuit)
            {
                ScreenshotThread.IsBackground = true;
                ScreenshotThread.Start();
            }
        }

        /// <summary>
        /// The caller must then wait on autoEventMakescreenshot. Once setup reaches the watchdog
        /// start at the end, the watchdog sets the event whether the render succeeded, produced
        /// nothing or hung.
        /// </summary>
        public static void makeshot(scrnsObj o)
        {
            var favorite = o.favorite;
            var img = o.img;
            var name = o.name;
            try
            {
                // Shared by the load callback, the render continuation and the watchdog. Once it
                // is true the browser counts as disposed, and later callbacks return early.
                bool disposed = false;
                ChromiumWebBrowser browser = null;

                BrowserSettings settings = new BrowserSettings();
                settings.WindowlessFrameRate = 60;
                // With a white background, any area the page has not painted comes out white, and
                // the all-white check below treats that as no result.
                settings.BackgroundColor = (uint)System.Drawing.Color.White.ToArgb();

                var requestContext = new RequestContext();
                Global.SetCurrentProxyToBrowserControl(requestContext);

                browser = new ChromiumWebBrowser("", settings, requestContext);
                browser.RequestHandler = new SimpleRequestHandler();
                browser.LoadingStateChanged += (object sender, LoadingStateChangedEventArgs e) =>
                {
                    // LoadingStateChanged fires on every state change. Only a change to not
                    // loading, while the browser is still alive, triggers a screenshot.
                    if (disposed || e.IsLoading)
                        return;

                    //waiting until its loaded completely
                    while (browser != null && browser.IsLoading)
                    {
                        Thread.Sleep(1);
                    }

                    var task = browser.ScreenshotAsync(false, PopupBlending.Popup);
                    task.ContinueWith(x =>
                    {
                        Bitmap bmp;

                        try
                        {
                            bmp = task.Result;
                            if (bmp == null)
                                return;
                            // The screenshot is stretched to exactly 250 by 201 pixels, whatever
                            // the page's aspect ratio.
                            bmp = GraphicsHelper.ShrinkBitmap(bmp, 250, 201);
                            // Scans column by column and stops at the first pixel that is not
                            // opaque white. A fully white thumbnail, such as one from a blank
                            // page, is not stored.
                            bool isallwhite = true;
                            for (int w = 0; w < bmp.Width; w++)
                            {
                                for (int h = 0; h < bmp.Height; h++)
                                {
                                    var col = bmp.GetPixel(w, h);
                                    if (col.A != 255 || col.R != 255 || col.G != 255 || col.B != 255)
                                    {
                                        isallwhite = false;
                                        break;
                                    }
                                }
                                if (!isallwhite)
                                    break;
                            }
                            if (!isallwhite)
                            {
                                try
                                {
                                    // Stored as JPEG bytes. If encoding fails, the previous
                                    // thumbnail stays in place.
                                    favorite.thumbnail = GraphicsHelper.BitmapToByteArray(bmp);
                                }
                                catch (Exception ex)
                                {

                                }
                                // The Image is updated through its own dispatcher, because a WPF
                                // control may only be touched on the thread that owns it.
                                if (img != null)
                                    App.Current.Dispatcher.Invoke(() =>
                                    {
                                        img.Dispatcher.Invoke(() =>
                                        {
                                            img.Source = favorite.GetThumbnail();
                                        });
                                    });
                            }
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            // Disposes only if the watchdog has not already done so. Setting
                            // disposed here lets the watchdog see completion within a second and
                            // signal the worker.
                            lock (disposeLock)
                            {
                                if (!disposed)
                                {
                                    try
                                    {
                                        browser.Dispose();
                                        requestContext.Dispose();
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    disposed = true;
                                }
                            }
                        }
                    }, TaskScheduler.Default);
                };

                if (browser.IsBrowserInitialized)
                {
                    browser.Stop();
                    browser.Load(favorite.url);
                }
                else
                {
                    browser.BrowserInitialized += (object sender, EventArgs e) =>
                    {
                        browser.Stop();
                        browser.Load(favorite.url);
                    };

                }

                // Watchdog: checks disposed once a second, up to 30 times, which is about 30
                // seconds. If the render path disposed first, it only signals. Otherwise it marks
                // the browser disposed and queues disposal on the CEF UI thread, signalling the
                // worker in either case.
                var thread = new Thread(() =>
                {
                    var counter = 0;

                    while (!disposed)
                    {
                        Thread.Sleep(1000);
                        counter++;
                        if (counter == 30)
                        {
                            //browser not rendering in time => browser got stuck.. gets terminated
                            break;
                        }
                    }

                    if (disposed)
                    {
                        autoEventMakescreenshot.Set();
                        return;
                    }
                    lock (disposeLock)
                    {
                        disposed = true;
                        try
                        {
                            Cef.UIThreadTaskFactory.StartNew(() =>
                            {
                                browser.Dispose();
                                requestContext.Dispose();
                            });
                        }
                        catch (Exception ex)
                        {

                        }
                        finally
                        {
                            autoEventMakescreenshot.Set();
                        }
                    }
                })
                { Name = "Offline Browser dispose thread" };
                thread.Start();

            }
            catch (Exception ex)
            {
                AbLog.Log.Instance.Error(ex);
            }
        }
    }
}
