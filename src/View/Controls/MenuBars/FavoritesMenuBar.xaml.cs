using System.Windows;

namespace ElbeVex.View.Controls.MenuBars
{
    /// <summary>
    /// The favourites menu below the menu bar; the menu bar fills it on every open.
    /// </summary>
    public partial class FavoritesMenuBar : Window
    {
        public FavoritesMenuBar()
        {
            InitializeComponent();
        }
    }
}
