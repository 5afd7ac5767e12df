using System.Windows.Controls;
using System.Windows.Media;

namespace ElbeVex.View.Controls.MenuBars
{
    /// <summary>
    /// A row of the proxy menu: flag, country name and the button that chooses the proxy.
    /// </summary>
    public partial class ProxyItem : UserControl
    {
        public ProxyItem()
        {
            InitializeComponent();
        }

        public void setLanguage(string countryName)
        {
            language.Text = countryName;
        }

        public void setButton(string text, Brush background, Brush border)
        {
            button.Content = text;
            button.Background = background;
            button.BorderBrush = border;
        }
    }
}
