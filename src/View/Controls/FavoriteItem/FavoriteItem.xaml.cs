/*
 * One tile of the favourites box: it shows a favourite's name, its url as tooltip and its picture,
 * and a click hands the url to InterCommunication's load message.
 */
using ElbeVex.Helper;
using PWResources.Favorites;
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Controls.FavoriteItem
{
    /// <summary>
    /// A favourite's picture and name; a click loads its url.
    /// </summary>
    public partial class FavoriteItem : UserControl
    {
        private readonly BaseSecureFavorite favorite;

        public FavoriteItem(BaseSecureFavorite favorite)
        {
            InitializeComponent();
            this.favorite = favorite;
            name.Text = favorite.name;
            ToolTip = favorite.url;
            // TabView passes this control's image to MakeScreenshot when the favourite has no
            // thumbnail, so the picture can arrive after construction.
            image.Source = favorite.GetThumbnail();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            InterCommunication.GetInstance().SendMessageLoadUrl(favorite.url);
        }
    }
}
