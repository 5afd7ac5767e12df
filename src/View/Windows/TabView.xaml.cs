using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.View.Controls.CloasableTab;
using ElbeVex.View.Controls.FavoriteItem;
using ElbeVex.ViewModel.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Content of a web tab: the menu bar, the sign-up box and the favourites.
    /// </summary>
    public partial class TabView : UserControl, IDisposable
    {
        /// <summary>The newest tab view.</summary>
        public static TabView thisInstance;

        public TabView()
        {
            InitializeComponent();
            thisInstance = this;
            menuBar.startquotaRefreshThread();
            setFavoriteBox(0);
        }

        /// <summary>Shows one tile a favourite, from index first on; a favourite without picture gets one made.</summary>
        public void setFavoriteBox(int first)
        {
            favoriteBox.Children.Clear();
            var favorites = Global.secureFavorites.GetFavorites();
            for (int i = first; i < favorites.Count; i++)
            {
                var item = new FavoriteItem(favorites[i]);
                if (favorites[i].thumbnail == null)
                    GeneralHelper.MakeScreenshot(favorites[i], item.image);
                favoriteBox.Children.Add(item);
            }
        }

        private void MainSite_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.thisInstance.AddItem(L.G("ElbeVex.mainsite"), ClosableTab.menuType.main, null, true, true);
        }

        public void Dispose()
        {
            menuBar.Dispose();
        }
    }
}
