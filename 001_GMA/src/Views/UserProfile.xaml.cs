/*
 * Shows the signed-in member's profile and lets them change their notification settings,
 * birthdate, app theme and account from one page. GetMyProfile fetches the profile from RESTApi
 * and fills the controls. It runs from both the constructor and OnAppearing without being awaited,
 * so the controls fill in later. The field theme_mode links GetThemeType and the picker handler,
 * so that selecting the saved theme on startup does not re-apply it. The toggle and date handlers
 * each send a single changed field back to the server.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.Helpers;
using GMA.Api;
using GMA.Models;
using Xamarin.Essentials;
using GMA.Themes;
using OneSignalSDK.Xamarin;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfile : ContentPage
    {
        bool Busy;
        /// <summary>
        /// Holds the theme name that is stored or assumed; the picker handler compares each
        /// selection against it.
        /// </summary>
        string theme_mode;
        /// <summary>
        /// Reads the "SetSubcription" preference and returns false when it has never been set.
        /// </summary>
        public bool IsToggledValue => Preferences.Get("SetSubcription", false);

        public UserProfile()
        {
            InitializeComponent();

            // The returned task is not awaited, so construction carries on while the request is
            // still running.
            GetMyProfile();

            // The items must exist before GetThemeType runs, because it selects one of these two
            // strings.
            ThemePicker.Items.Add(GMA.Resources.AppResources.DarkMode);
            ThemePicker.Items.Add(GMA.Resources.AppResources.LightMode);

            GetThemeType();
        }

        public async Task GetMyProfile()
        {
            Busy = true;
            MyProfile MyProfileResult = await RESTApi.GetMyProfile();

            // The photo value is joined directly after the portal host to form the image URL.
            profile_image.Source = "https://portal.example/" + MyProfileResult.photo;
            FirstName.Text = MyProfileResult.first_name;
            LastName.Text = MyProfileResult.last_name;
            City.Text = MyProfileResult.city;
            County.Text = MyProfileResult.county;
            Address.Text = MyProfileResult.address;
            Phone.Text = MyProfileResult.phone;
            Email.Text = MyProfileResult.email;
            // DateTime.Parse uses the current culture and throws if the birthdate is null or
            // cannot be parsed.
            Birthdate.Date = DateTime.Parse(MyProfileResult.birthdate);
            // These flags are nullable, and .Value throws InvalidOperationException if the server
            // leaves one out.
            AllowEmailNotifications.IsToggled = MyProfileResult.email_notifications.Value;
            AllowPushNotifications.IsToggled = MyProfileResult.push_notifications.Value;
            AllowSmsNotifications.IsToggled = MyProfileResult.sms_notifications.Value;
            SmsNotificationsGrid.IsVisible = MyProfileResult.has_sms_notifications;
            // Any gender value other than exactly "Male", including null, shows the Female label.
            Sex.Text = (MyProfileResult.gender == "Male") ? GMA.Resources.AppResources.Male : GMA.Resources.AppResources.Female;
            DownloadContract.IsVisible = MyProfileResult.show_member_contract.Value;
            // Delete_Portal_User reads this id back from the button.
            delete_portal_button.CommandParameter = MyProfileResult.portal_user_id;
            Busy = false;
        }

        async void Button_Pressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new UpdatePassword());
        }

        async void DownloadContractButton_Clicked(object sender, EventArgs e)
        {
            string AccessToken = await AuthToken.GetToken();
            // The access token goes in the query string so the browser that opens the PDF can
            // authenticate.
            await Launcher.OpenAsync(new Uri($"https://portal.example/v2/accounts/generate_pdf_contract?token={AccessToken}"));
        }

        async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // The choice is stored locally as the string "true" or "false", and OneSignal push is
            // switched before the server is told.
            if (e.Value == true)
            {
                await SecureStorage.SetAsync("allowPushNotifications", "true");
                OneSignal.Default.PushEnabled = true;
            }
            else
            {
                await SecureStorage.SetAsync("allowPushNotifications", "false");
                OneSignal.Default.PushEnabled = false;
            }
            await RESTApi.UpdateMemberNotification("push_notifications", e.Value);
        }

        protected override async void OnAppearing()
        {
            // Runs again each time the page is shown, so on the first display the profile is
            // fetched twice.
            GetMyProfile();
        }

        async void ThemePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            object item = picker.SelectedItem;
            // When GetThemeType selects the saved theme, theme_mode already equals it, so nothing
            // is stored and the shell is not rebuilt.
            if (theme_mode != item.ToString())
            {
                await SecureStorage.SetAsync("theme_mode", item.ToString());

                string dark = GMA.Resources.AppResources.DarkMode;

                var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
                if (mergedDictionaries != null)
                {
                    // Clearing first leaves exactly one theme dictionary merged, and replacing
                    // MainPage with a new AppShell rebuilds the UI against it.
                    mergedDictionaries.Clear();
                    if (item.ToString() == dark)
                    {
                        mergedDictionaries.Add(new DarkTheme());
                    }
                    else
                    {
                        mergedDictionaries.Add(new LightTheme());
                    }
                    Application.Current.MainPage = new AppShell();
                }
            }
        }

        public async Task GetThemeType()
        {
            // Returns null when no theme has ever been saved.
            theme_mode = await SecureStorage.GetAsync("theme_mode");
            if (theme_mode != null)
            {
                ThemePicker.SelectedItem = theme_mode;
            }
            else
            {
                // theme_mode is set before SelectedItem, so the change handler this triggers sees
                // no difference and skips re-applying Light.
                theme_mode = GMA.Resources.AppResources.LightMode;
                ThemePicker.SelectedItem = GMA.Resources.AppResources.LightMode;
            }
        }

        async void AllowEmailNotifications_Toggled(object sender, ToggledEventArgs e)
        {
            // Sends only the field name and its new value.
            await RESTApi.UpdateMemberNotification("email_notifications", e.Value);
        }

        async void AllowSmsNotifications_Toggled(object sender, ToggledEventArgs e)
        {
            await RESTApi.UpdateMemberNotification("sms_notifications", e.Value);
        }

        async void Green_Certificate_Pressed(object sender, EventArgs e)
        {
            var AccessToken = await AuthToken.GetToken();
            Device.OpenUri(new System.Uri("https://portal.example/green_cards?access_token=" + AccessToken));
        }

        async void Delete_Portal_User(object sender, EventArgs e)
        {
            // Takes the id that GetMyProfile stored on the button; before the profile has loaded
            // there is none and the tap does nothing.
            string portal_user_id = ((Button)sender).CommandParameter?.ToString();
            if (portal_user_id == null)
            {
                return;
            }
            bool answer = await DisplayAlert(GMA.Resources.AppResources.CancelAccount, GMA.Resources.AppResources.CancelAccountMessage, GMA.Resources.AppResources.Yes, GMA.Resources.AppResources.No);
            if (answer)
            {
                AttendeeResponse response = await RESTApi.DeletePortalUser(portal_user_id);
                if (response.message != "" && response.message != null)
                {
                    await DisplayAlert("Info", response.message, "OK");
                }
                // The token is removed and the page switched to login, after any message has been
                // read.
                AuthToken.RemoveToken();
                Application.Current.MainPage = new Login();
            }
        }

        async void Birthdate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Date already holds the newly picked date and is sent as year-month-day, for example
            // 1990-04-07.
            await RESTApi.UpdateProfile(Birthdate.Date.ToString("yyyy-MM-dd"));
        }
    }
}
