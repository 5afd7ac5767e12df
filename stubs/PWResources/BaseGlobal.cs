// Replacement of the maker's PWResources library: state shared by the client's windows and threads.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PWResources.BaseObjects
{
    public class BaseGlobal
    {
        public class WindowPosition
        {
            public double x, y, w, h;

            public void UpdateWH(double w, double h)
            {
                this.w = w;
                this.h = h;
            }
        }

        public static IntPtr formsWindowHandle = IntPtr.Zero;
        public static volatile bool AppWantsToQuit = false;
        public static WindowPosition windowWPFPosition = new WindowPosition();
        public static WindowPosition windowFORMSPosition = new WindowPosition();
        /// <summary>Height of the client's window above the forms window.</summary>
        public static double topAddition = 0;
        /// <summary>Distance from the main window's top to the bottom of its menu bar.</summary>
        public static double topAdditionWPF = 0;
        public static string lastEnteredUrl = "";
        private static readonly List<Thread> threads = new List<Thread>();

        /// <summary>Keeps the client's worker threads; each ends once AppWantsToQuit is set.</summary>
        public static void RegisterThread(Thread thread)
        {
            lock (threads)
                threads.Add(thread);
        }
    }
}
