using ElbeVex.Helper;
using ElbeVex.Helper.Downloads;
using ElbeVex.Model;
using System;
using System.Windows.Controls;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// The listed downloads, one line each, rebuilt whenever a download is added, changes or is removed.
    /// </summary>
    public partial class DownloadsView : UserControl, IDisposable
    {
        public DownloadsView()
        {
            InitializeComponent();
            InterCommunication.DownloadAdded += refreshDownloadList;
            InterCommunication.DownloadAlarm += refreshDownloadList;
            InterCommunication.DownloadDeleted += refreshDownloadList;
            refreshDownloadList(null, null);
        }

        /// <summary>Rebuilds the list later on the UI thread, so a download added after the call is in it.</summary>
        public void refreshDownloadList(object sender, object e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                DownloadList.Children.Clear();
                foreach (var download in Global.secureDownloads.GetDownloads())
                    DownloadList.Children.Add(new SecureDownloadControl(download));
            });
        }

        public void Dispose()
        {
            InterCommunication.DownloadAdded -= refreshDownloadList;
            InterCommunication.DownloadAlarm -= refreshDownloadList;
            InterCommunication.DownloadDeleted -= refreshDownloadList;
        }
    }
}
