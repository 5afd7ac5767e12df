/*
 * Shows one download's state in a user control and turns its buttons into actions on that
 * download. The constructor stores the download, builds the XAML tree and calls Refresh, which
 * copies the name, progress and a status line into the labels; Refresh must be called again to
 * show later changes. Close removes a finished, canceled or unstarted download from the global
 * list, but only flags a running one and sends a cancel message.
 */
using ElbeVex.Model;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace ElbeVex.Helper.Downloads
{
    public partial class SecureDownloadControl : UserControl
    {
        /// <summary>
        /// Set only by the parameterized constructor; the parameterless one leaves it null and
        /// skips InitializeComponent.
        /// </summary>
        public PWResources.Downloads.SecureDownload secureDownload;

        public void SetColor(Brush br)
        {
            downloadTitle.Foreground = br;
            downloadUrl.Foreground = br;
            donwloadText.Foreground = br;

            // Icons take the brush's string form, so a SolidColorBrush passes its #AARRGGBB text.
            downloadIcon.Color = br.ToString();
            refreshIcon.Color = br.ToString();
            closeIcon.Color = br.ToString();

        }
      
        public SecureDownloadControl()
        {

        }
        public SecureDownloadControl(PWResources.Downloads.SecureDownload secureDownload)
        {
            this.secureDownload = secureDownload;
            this.InitializeComponent();
            this.downloadUrl.Content = this.secureDownload.url;
            this.Refresh();
        }
        public void Refresh()
        {
            // The user's cancel flag outranks isComplete and isCanceled, so the entry shows as
            // canceled before the download itself reports it.
            if (!this.secureDownload.cancel)
            {
                this.downloadTitle.Content = this.secureDownload.name;
                this.downloadProgress.Value = this.secureDownload.percentComplete;
                if(this.secureDownload.isComplete) {
                    this.downloadProgress.Value = 100;
                    this.donwloadText.Text = L.G("ElbeVex.Download.completed");
                } 
                else if(this.secureDownload.isCanceled) {
                    this.downloadTitle.Content = this.secureDownload.name;
                    this.downloadProgress.Value = 0;
                    this.donwloadText.Text = L.G("ElbeVex.Download.canceled");
                }
                else
                {
                    // Speed is divided by 1024 once and byte counts twice, so the line reads in
                    // kb/s and Mb.
                    this.donwloadText.Text = this.secureDownload.currentSpeed/1024 + " kb/s " + this.secureDownload.receivedBytes / 1024/1024 + " Mb " + L.G("ElbeVex.Download.from") + " " + this.secureDownload.totalBytes / 1024/1024+ " Mb " + L.G("ElbeVex.Download.downloaded") + ".";

                }
            
            }
            else
            {
                if (this.secureDownload.cancel)
                {
                    this.downloadTitle.Content = this.secureDownload.name;
                    this.downloadProgress.Value = 0;
                    this.donwloadText.Text = L.G("ElbeVex.Download.canceled");
                }
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The third case treats zero received and zero total bytes as not started, so that
            // download is removed like a finished one.
            if (this.secureDownload.isComplete || this.secureDownload.isCanceled || (!this.secureDownload.isCanceled && !this.secureDownload.isComplete && this.secureDownload.receivedBytes == 0 && this.secureDownload.totalBytes==0)) 
            {
                this.secureDownload.cancel = true;
                Global.secureDownloads.RemoveDownload(this.secureDownload);
                this.CloseButton.Visibility = Visibility.Collapsed;
                InterCommunication.TriggerDownloadDeleted();
            }
            else
            {
                // A running download stays in the list; only the flag and the message reach it.
                this.secureDownload.cancel = true;
                InterCommunication.GetInstance().SendMessageDownloadStatus(
                PWResources.CommunicationHandling.EventHandlingObject.EventType.DOWNLOAD_UILIST_REFRESH_CANCEL, this.secureDownload);
            }
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.secureDownload.isCanceled || this.secureDownload.isComplete)
            {
                // Starts the same URL again as a new download tab rather than reusing this
                // download object.
                ViewModel.ViewModels.MainViewModel.thisInstance.AddItem("Download", View.Controls.CloasableTab.ClosableTab.menuType.none, this.secureDownload.url, true, true, null);

            }
            
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.secureDownload != null && this.secureDownload.isComplete)
            {
                try
                {
                    // Opens the saved file with its shell-associated program; any failure to start
                    // is ignored.
                    Process.Start(new ProcessStartInfo(this.secureDownload.savePath) { UseShellExecute = true });
                }
                catch (System.Exception)
                {
                }
            }
        }

    }
}
