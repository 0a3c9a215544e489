/*
 * Starts the app by reading saved settings from secure storage into the token, lang and
 * allowPushNotifications fields, applying them, and then choosing the first page. The constructor
 * loads the XAML and starts an async chain that reads the language, then the token, then the push
 * setting, then the theme. It then sets up OneSignal push. An opened notification shows an alert,
 * and the alert's text is stored when the user cancels it.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Multilingual;

using OneSignalSDK.Xamarin;
using GMA.Resources;
using GMA.Themes;
using GMA.Helpers;
using GMA.Views;

namespace GMA
{
    public partial class App : Application
    {
        string token;
        private string lang = "ro";
        private bool allowPushNotifications = true;

        public static float initialBrightness;
        public App()
        {
            InitializeComponent();
            // Start is async void, so the constructor returns before any of its awaits complete,
            // and MainPage is set only later.
            Start();
        }

        /// <summary>
        /// Reads the saved language, token, push setting and theme, each read finished before the
        /// next (the theme's label is compared in the saved language), then shows the first page.
        /// </summary>
        async void Start()
        {
            await SetLang();
            await GetToken();
            await GetPushNotificationSettings();
            await LoadTheme();

            OneSignal.Default.Initialize("YOUR_ONESIGNAL_APP_ID");
            OneSignal.Default.PromptForPushNotificationsWithUserResponse();
            OneSignal.Default.NotificationOpened += _notificationOpened;

            // The same flag is written both to the "SetSubcription" preference and to OneSignal's
            // PushEnabled, so the two stay in agreement.
            if (allowPushNotifications)
            {
                Preferences.Set("SetSubcription", true);
                OneSignal.Default.PushEnabled = true;
            }
            else
            {
                Preferences.Set("SetSubcription", false);
                OneSignal.Default.PushEnabled = false;
            }

            // A token of "error" or null opens Login inside a NavigationPage, which allows pushing
            // further pages. Any other value goes straight to AppShell.
            if (token == "error" || token == null)
            {
                MainPage = new NavigationPage(new Login());
            }
            else
            {
                Application.Current.MainPage = new AppShell();
            }
        }

        private void _notificationOpened(OneSignalSDK.Xamarin.Core.NotificationOpenedResult result)
        {
            SetNotificationMessage(result.notification.title, result.notification.body);
        }

        private async void SetNotificationMessage(string title, string body)
        {
            bool answer = await Application.Current.MainPage.DisplayAlert(title, body, "OK", AppResources.Cancel);

            // DisplayAlert returns true for "OK" and false for the Cancel button, so title and
            // body are saved only when the user cancels.
            if (!answer)
            {
                await SecureStorage.SetAsync("notification_title", title);
                await SecureStorage.SetAsync("notification_body", body);
            }
        }

        public async Task LoadTheme()
        {

            string theme_mode = await SecureStorage.GetAsync("theme_mode");
            var darkModeText = AppResources.DarkMode;
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                // Clear removes every merged dictionary, not only an earlier theme, before exactly
                // one theme is added.
                mergedDictionaries.Clear();
                // Any other value, including null when nothing is saved, falls through to
                // LightTheme.
                if (theme_mode == darkModeText)
                {
                    mergedDictionaries.Add(new DarkTheme());
                }
                else
                {
                    mergedDictionaries.Add(new LightTheme());
                }

            }
        }


        public async Task SetLang()
        {

            string saved_lang = await SecureStorage.GetAsync("lang");
            // When no language is saved, the default "ro" stays in use.
            if (saved_lang != null)
            {
                lang = saved_lang;
            }

            // For a saved "en", this builds CultureInfo("en") and gives that culture to both the
            // plugin and AppResources, so resource strings are looked up in English.
            CrossMultilingual.Current.CurrentCultureInfo = new System.Globalization.CultureInfo(lang);
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;

        }

        public async Task GetPushNotificationSettings()
        {
            string saved_push = await SecureStorage.GetAsync("allowPushNotifications");
            if (saved_push != null)
            {
                // Convert.ToBoolean accepts "True" or "false" in any case, and throws
                // FormatException for any other string.
                allowPushNotifications = Convert.ToBoolean(saved_push);
            }
        }

        public async Task GetToken()
        {
            token = await AuthToken.GetToken();
        }
    }
}
