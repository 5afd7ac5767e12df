/*
 * Shows one favorite as a short link whose tooltip is the favorite's name, and keeps the favorite
 * object in a public field.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.Helper.Favorites
{
    /// <summary>
    /// Interaktionslogik für SecureFavoriteControl.xaml
    /// </summary>
    public partial class SecureFavoriteControl : UserControl
    {
        public PWResources.Favorites.BaseSecureFavorite secureFavorite;
        public SecureFavoriteControl()
        {
            InitializeComponent();
        }
        public SecureFavoriteControl(PWResources.Favorites.BaseSecureFavorite sf)
        {
            InitializeComponent();
            this.favoriteLink.Content = sf.url;
            // A 30-character URL shows as its first 22 characters plus "..."; 22 or fewer show
            // unchanged.
            if (sf.url.Length > 22)
            {
                this.favoriteLink.Content = sf.url.Substring(0, 22) + "...";
            } else
            {
                this.favoriteLink.Content = sf.url;
            }
            this.secureFavorite = sf;

            this.FavoriteForm.ToolTip = sf.name;
        }

    }
}
