/*
 * Hosts the tab strip and keeps a separate Windows Forms window over the selected web tab's
 * content, below its menu bar. Window_Loaded takes the native handle and sets initiated; from then
 * on Window_Changed schedules placeFormsWindow, which measures the tab content on screen, stores
 * the rectangle in BaseGlobal and moves the forms window through GeneralHelper.
 */
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.ViewModel.ViewModels;
using PWResources.BaseObjects;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// The tabs; the forms window is kept over the tab area below the menu bar.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor, so it refers to the newest window.
        /// </summary>
        public static MainWindow thisInstance;
        public bool initiated = false;
        public bool maximized = false;
        public IntPtr windowHandle = IntPtr.Zero;
        private const double menuBarHeight = 28;

        public MainWindow()
        {
            thisInstance = this;
            InitializeComponent();
            DataContext = new MainViewModel();
        }

        public void setHeightAndWidth(double w, double h)
        {
            Width = w;
            Height = h;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            windowHandle = new WindowInteropHelper(this).Handle;
            initiated = true;
            Window_Changed(sender, e);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            maximized = WindowState == WindowState.Maximized;
        }

        private void Window_Changed(object sender, EventArgs e)
        {
            // Loaded priority runs after layout, so the content's size and position are current;
            // calls before Window_Loaded are dropped.
            if (initiated)
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(placeFormsWindow));
        }

        private void placeFormsWindow()
        {
            ClosableTab tab = MainViewModel.thisInstance.SelectedItem;
            var content = tab?.Content as FrameworkElement;
            // Non-web tabs have no forms page, and content that is not visible has no screen
            // position to measure, so nothing is moved.
            if (content == null || !ClosableTab.IsWeb(tab.type) || !content.IsVisible)
                return;
            // PointToScreen gives device pixels; the next line converts them to device-independent
            // units, so at 150% scaling a device point (300, 450) becomes (200, 300).
            Point device = content.PointToScreen(new Point(0, menuBarHeight));
            Point dip = PresentationSource.FromVisual(content).CompositionTarget.TransformFromDevice.Transform(device);
            double w = content.ActualWidth;
            // Clamped at zero, so content shorter than the menu bar gives no negative height.
            double h = Math.Max(0, content.ActualHeight - menuBarHeight);
            // The offset of the forms area from the window's top edge, in device-independent
            // units.
            BaseGlobal.topAdditionWPF = dip.Y - Top;
            BaseGlobal.windowFORMSPosition.x = dip.X;
            BaseGlobal.windowFORMSPosition.y = dip.Y;
            BaseGlobal.windowFORMSPosition.UpdateWH(w, h);
            Helper.GeneralHelper.SetWindowsFormsScreenPosition(device.X, device.Y, w, h);
        }
    }
}
