using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.View.Controls;
using ElbeVex.View.Controls.CloasableTab;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ElbeVex.ViewModel.ViewModels
{
    /// <summary>
    /// The tabs of the main window. Selecting a web tab shows the forms window with that tab;
    /// selecting any other tab hides it.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public static MainViewModel thisInstance;
        private ClosableTab selectedItem;

        public event PropertyChangedEventHandler PropertyChanged;

        public ActionCommand NewTabCommand { get; } = new ActionCommand(() => InterCommunication.GetInstance().createnewselectedTab(null, ClosableTab.menuType.none));

        public MainViewModel()
        {
            thisInstance = this;
            Global.Tabs = new ObservableCollection<ClosableTab>();
        }

        public ObservableCollection<ClosableTab> Items { get { return Global.Tabs; } }

        public ClosableTab SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                    return;
                selectedItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
                if (value != null && ClosableTab.IsWeb(value.type))
                {
                    InterCommunication.GetInstance().SendMessageSetTab(value.id);
                    InterCommunication.GetInstance().SendMessageVisibility(true);
                }
                else
                {
                    InterCommunication.GetInstance().SendMessageVisibility(false);
                }
            }
        }

        public void selectItem(ClosableTab tab)
        {
            SelectedItem = tab;
        }

        /// <summary>
        /// Adds a tab; without an id it gets a new one, and a web tab with a url is then opened in
        /// the forms process.
        /// </summary>
        public void AddItem(string name, ClosableTab.menuType type, string url, bool select, bool stayStill, string id = null)
        {
            bool newHere = id == null;
            var tab = new ClosableTab(name, type, url, id ?? Guid.NewGuid().ToString(), stayStill);
            Items.Add(tab);
            if (select)
                SelectedItem = tab;
            if (newHere && url != null && ClosableTab.IsWeb(type))
            {
                InterCommunication.GetInstance().SendMessageSetTab(tab.id);
                InterCommunication.GetInstance().SendMessageLoadUrl(url);
            }
        }

        public void CloseItem(ClosableTab tab)
        {
            int index = Items.IndexOf(tab);
            if (index < 0)
                return;
            (tab.Content as IDisposable)?.Dispose();
            Items.Remove(tab);
            if (SelectedItem == tab || SelectedItem == null)
                SelectedItem = Items.Count > 0 ? Items[Math.Max(0, index - 1)] : null;
        }

        public void CloseAllTabs(bool quitting)
        {
            foreach (var tab in Items.ToList())
                CloseItem(tab);
        }

        /// <summary>
        /// The menu bar of the tab, null where it has none; with a null tab, the selected tab's, or
        /// else another open tab's (null only when no tab has one).
        /// </summary>
        public MenuBarControl getMenuBar(ClosableTab tab)
        {
            if (tab == null)
                return Items.Prepend(SelectedItem).Where(t => t != null).Select(getMenuBar).FirstOrDefault(m => m != null);
            return (tab.Content as FrameworkElement)?.FindName("menuBar") as MenuBarControl;
        }

        /// <summary>Colours the bookmark of the menu bar (null: the selected tab's) when the url is a favourite.</summary>
        public void setFavoriteIfUrlIsKnown(string url, MenuBarControl menuBar)
        {
            menuBar = menuBar ?? (SelectedItem == null ? null : getMenuBar(SelectedItem));
            if (menuBar != null)
                menuBar.setFavoriteAsKnown(Global.secureFavorites.GetFavorites().Exists(f => f.url == url));
        }
    }
}
