/*
 * Sends the typed name and password, plus the e-mail when signing up, as JSON to the login or
 * register address and reads the meta and data of the reply. On success Finish hands the returned
 * user id to SecureContainer, starts traffic polling and sends the favourites for the whitelist.
 * The requests block the UI thread for up to ApiGlobal's ten-second timeout.
 */
using ElbeVex.Helper;
using ElbeVex.Model;
using ElbeVex.Model.CommApi;
using ElbeVex.Model.CommApi.ApiErrorCodes;
using Newtonsoft.Json;
using PWResources.SecureHandling;
using System.Windows;
using System.Windows.Controls;

namespace ElbeVex.View.Windows
{
    /// <summary>
    /// Content of the main-site tab: sign in and sign up against the API.
    /// </summary>
    public partial class SignInView : UserControl
    {
        public SignInView()
        {
            InitializeComponent();
        }

        private void SignIn_Click(object sender, RoutedEventArgs e)
        {
            var request = new ApiLoginRequest { username = username.Text, password = password.Password };
            var response = Read<ApiLoginResponse>(ApiGlobal.Post(ApiGlobal.ApiLoginUrl, ApiGlobal.ToJson(request)));
            Finish(response?.Meta?.ApiCode, response?.Meta?.Error, response?.Data?.UserId);
        }

        private void SignUp_Click(object sender, RoutedEventArgs e)
        {
            var request = new ApiRegisterRequest { username = username.Text, password = password.Password, email = email.Text };
            var response = Read<ApiRegisterResponse>(ApiGlobal.Post(ApiGlobal.ApiRegisterUrl, ApiGlobal.ToJson(request)));
            Finish(response?.Meta?.ApiCode, response?.Meta?.Error, response?.Data?.UserId);
        }

        private static T Read<T>(string json) where T : class
        {
            try
            {
                // A failed request gives null, turned into an empty string; Json.NET returns null
                // for empty text, so Finish receives only nulls.
                return JsonConvert.DeserializeObject<T>(json ?? "");
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Holds the user id on success, else shows the server's error.</summary>
        private void Finish(ApiCode? code, string error, string userId)
        {
            // A null code, from no reply or unreadable JSON, is not Success and lands here too, as
            // does a success without a user id.
            if (code != ApiCode.Success || userId == null)
            {
                // The server's error text is shown when there is one; otherwise, for example with
                // no reply at all, the localized no-connection text is shown.
                status.Text = error ?? L.G("ElbeVex.noConnection");
                return;
            }
            SecureContainer.SetUserPassword(userId);
            Global.StartTrafficPolling();
            InterCommunication.GetInstance().SendFavoritesForWhitelist();
            status.Text = L.G("ElbeVex.signedIn");
        }
    }
}
