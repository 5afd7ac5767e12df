using System.Windows;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Tells of a new download; its bottom-right corner stands at x, y.
    /// </summary>
    public partial class NewDownloadWindow : Window
    {
        public NewDownloadWindow(string name, double x, double y)
        {
            InitializeComponent();
            fileName.Text = name;
            Left = x - Width;
            Top = y - Height;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
