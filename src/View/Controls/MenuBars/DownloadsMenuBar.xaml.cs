using System.Windows;

namespace ElbeVex.View.Controls.MenuBars
{
    /// <summary>
    /// The download overview below the menu bar; its list follows the download messages.
    /// </summary>
    public partial class DownloadsMenuBar : Window
    {
        public DownloadsMenuBar()
        {
            InitializeComponent();
        }

        public void refreshDownloadList(object sender, object e)
        {
            view.refreshDownloadList(sender, e);
        }
    }
}
