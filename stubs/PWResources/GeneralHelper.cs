// Replacement of the maker's PWResources library: device id and window geometry.
using PWResources.BaseObjects;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace PWResources
{
    public class GeneralHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>A stable id of this machine and user, sent with every API request.</summary>
        public static string GetComputerId()
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
            return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
        }

        /// <summary>Reads the screen rectangle of the window into BaseGlobal.windowWPFPosition.</summary>
        public static void GetWindoLocationAndSize(IntPtr handle)
        {
            if (GetWindowRect(handle, out RECT r))
            {
                BaseGlobal.windowWPFPosition.x = r.Left;
                BaseGlobal.windowWPFPosition.y = r.Top;
                BaseGlobal.windowWPFPosition.UpdateWH(r.Right - r.Left, r.Bottom - r.Top);
            }
        }
    }
}
