/*
 * Handles clicks in a settings menu window: opening the downloads or settings tab, signing off,
 * loading the home tab and redeeming a promo code. The downloads and settings handlers first hide
 * the other menus. They then select an existing tab of the same menuType or add one, so these
 * clicks create no duplicate of such a tab. The promo flow posts the entered code as JSON to
 * ApiPromoUrl and reports success only when the reply deserializes and its ApiCode is Success.
 */
using AbLanguage;
using ElbeVex.Helper;
using ElbeVex.Model.CommApi;
using ElbeVex.Model.CommApi.ApiErrorCodes;
using ElbeVex.Model.CommApi.ApiLoginResponseJsonTypes;
using ElbeVex.Model.CommApi.ApiPromoResponseJsonTypes;
using ViewModels = ElbeVex.ViewModel.ViewModels;
using PWResources.SecureHandling;
using System;
using System.Windows;
using System.Windows.Markup;

namespace ElbeVex.View.Controls.MenuBars
{
    /// <summary>
    /// Interaction logic for SettingsMenuBar.xaml
    /// </summary>
    public partial class SettingsMenuBar : Window
    {
       public SettingsMenuBar()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns as soon as a downloads tab is found and selected; AddItem runs only when the
        /// loop finds none.
        /// </summary>
        private void MenuDownloads_Click(object sender, RoutedEventArgs e)
        {
            MenuBarControl.hideMenus(MenuBarControl.menutype.downloads);
            foreach (CloasableTab.ClosableTab t in ViewModels.MainViewModel.thisInstance.Items)
            {
                if (t.type == CloasableTab.ClosableTab.menuType.downloads)
                {
                    ViewModels.MainViewModel.thisInstance.selectItem(t);
                    return;
                }
            }
            ViewModels.MainViewModel.thisInstance.AddItem(L.G("ElbeVex.Downloads", false), CloasableTab.ClosableTab.menuType.downloads, null, true, true, null);
        }

        private void MenuSettings_Click(object sender, RoutedEventArgs e)
        {
            MenuBarControl.hideMenus(MenuBarControl.menutype.settings);
            foreach (CloasableTab.ClosableTab t in ViewModels.MainViewModel.thisInstance.Items) 
            {
                if (t.type == CloasableTab.ClosableTab.menuType.settings)
                {
                    ViewModels.MainViewModel.thisInstance.selectItem(t);
                    return;
                }
            }
            ViewModels.MainViewModel.thisInstance.AddItem(L.G("ElbeVex.settings", false), CloasableTab.ClosableTab.menuType.settings, null, true, true, null);
        }

        /// <summary>
        /// Stored passwords are cleared first, then all tabs close with the argument false, and a
        /// single main tab is added.
        /// </summary>
        private void MenuSignOffUser_Click(object sender, RoutedEventArgs e)
        {
            SecureContainer.ClearPasswords();
            ViewModels.MainViewModel.thisInstance.CloseAllTabs(false);
            ViewModels.MainViewModel.thisInstance.AddItem(L.G("ElbeVex.mainsite", false), CloasableTab.ClosableTab.menuType.main, null, false, true, null);
        }

        /// <summary>
        /// Adds a new main tab on every click; unlike the downloads and settings handlers, it does
        /// not look for an existing one.
        /// </summary>
        private void MenuLoadHome_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.MainViewModel.thisInstance.AddItem(L.G("ElbeVex.mainsite", false), CloasableTab.ClosableTab.menuType.main, null, false, true, null);
        }

        /// <summary>
        /// All of the request work runs inside the okClicked handler, after the user confirms the
        /// entered code.
        /// </summary>
        private void MenuPromoCode_Click(object sender, RoutedEventArgs e)
        {
            MessageTextBox mtb = new MessageTextBox(L.G("promocode", false), L.G("enterpromocode", false));
            mtb.okClicked += (s, ex) =>
            {
                string inputText = mtb.getInputText();

                ApiPromoRequest request = new ApiPromoRequest();
                request.userid = SecureContainer.GetUserPassword().ToString();
                request.promocode = inputText;

                string result = ApiGlobal.Post(ApiGlobal.ApiPromoUrl, ApiGlobal.ToJson(request));
                ApiPromoResponse response = null;
                // A deserialization exception is logged and leaves response null, which leads to
                // the error message just as a non-success ApiCode does.
                try
                {
                    response = (ApiPromoResponse)Newtonsoft.Json.JsonConvert.DeserializeObject(result, typeof(ApiPromoResponse));
                }
                catch (Exception exception)
                {
                    AbLog.Log.Instance.Error("Error on processing webrequest: ", exception);
                }
                if (response != null && response.Meta.ApiCode == ApiCode.Success)
                {
                    new MessageBox(L.G("promocode", false), L.G("promocodeSuccess", false));
                }
                else
                {
                    new MessageBox(L.G("promocode", false), L.G("promocodeError", false));
                }

            };
        }
    }
}
