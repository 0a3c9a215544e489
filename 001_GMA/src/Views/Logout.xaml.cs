/*
 * Logging out starts a request to unregister this device's push subscription, resets the app to
 * the light theme, deletes the stored theme setting and switches the main page to Login.
 */
using GMA.Api;
using GMA.Helpers;
using GMA.Themes;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logout : ContentPage
    {
        public Logout()
        {
            InitializeComponent();

            string userID = OneSignal.Default.PushSubscriptionState.userId;
            // The constructor does not wait for this async void call, so the code below runs while
            // the request is still pending.
            RemovePlayer(userID);

            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            // Clearing first leaves LightTheme as the only merged dictionary.
            mergedDictionaries.Clear();
            mergedDictionaries.Add(new LightTheme());

            SecureStorage.Remove("theme_mode");

            Application.Current.MainPage = new Login();

        }


        private async void RemovePlayer(string userID)
        {
            string token = await AuthToken.GetToken();
            await RESTApi.RemovePlayer(userID, token);
            // The token is removed only after the request that needs it has completed.
            AuthToken.RemoveToken();
        }

    }
}
