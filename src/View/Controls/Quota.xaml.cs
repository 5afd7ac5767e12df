/*
 * Shows a storage quota bar and turns byte counts into display strings. SetValues is static and
 * writes its results into the static current, max and percent fields, so every Quota instance
 * shares one set of values. The button opens the buy-quota page in a new tab.
 */
using ElbeVex.Model.CommApi;
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.ViewModel.ViewModels;
using System;
using System.Windows.Controls;

namespace ElbeVex.View.Controls
{
    /// <summary>
    /// Interaction logic for Quota.xaml
    /// </summary>
    public partial class Quota : UserControl
    {
        /// <summary>
        /// The setter updates both the backing field and the bar's live Foreground; the constructor
        /// applies the red default after InitializeComponent has created the bar.
        /// </summary>
        public System.Windows.Media.Brush ProgressForeground
        {
            get
            {
                return progressForeground;
            }
            set
            {
                progressForeground = value;
                ProgressB.Foreground = value;
            }
        }

        public static string current = "0";

        public static string max = "0";

        public static int percent = 0;

        private System.Windows.Media.Brush progressForeground = System.Windows.Media.Brushes.Red;

        public Quota()
        {
            InitializeComponent();
            ProgressB.Foreground = progressForeground;
        }

        public static void SetValues(double current, double max)
        {
            double widthForOnePercent = 100.0 / max;
            // This is the percent left, not used: with max 2048 and current 512, each byte is
            // 0.0488 percent, giving 75.
            double percent = 100 - widthForOnePercent * current;

            // From here, current is the remaining amount, floored at zero when usage exceeds max.
            current = max - current;
            if (current < 0)
            {
                current = 0;
            }

            string nextOne = "KB";
            string nextTwo = "KB";

            double d = current / 1024;
            double a = max / 1024;

            // Inputs are shown as KB first. Above 1023 KB they become MB, and above 500 MB they go
            // straight to GB, so 600 MB shows as 0.59 GB.
            if (d > 1023)
            {
                d /= 1024;
                nextOne = "MB";

                if (d > 500)
                {
                    d /= 1024;
                    nextOne = "GB";
                }
            }

            if (d > 1023)
            {
                d /= 1024;
                nextOne = "GB";
            }

            if (a > 1023)
            {
                a /= 1024;
                nextTwo = "MB";

                if (a > 500)
                {
                    a /= 1024;
                    nextTwo = "GB";
                }
            }

            if (a > 1023)
            {
                a /= 1024;
                nextTwo = "GB";
            }

            Quota.current = Math.Round(d, 2) + " " + nextOne;
            Quota.max = Math.Round(a, 2) + " " + nextTwo;

            // The cast truncates toward zero, so 74.9 becomes 74.
            Quota.percent = (int)percent;
        }

        private void QuaotaButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MainViewModel.thisInstance.AddItem(Helper.L.G("buynewquota", false), ClosableTab.menuType.quota, ApiGlobal.BuyNewQuotaUrl, true, true, null);
        }
    }
}
