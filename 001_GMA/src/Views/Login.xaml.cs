/*
 * Runs the sign-in page. On construction it refills the form from secure storage. While an email
 * is typed it fetches that user's gyms into a picker, and on login it maps the chosen gym name
 * back to its subdomain and posts the credentials with the OneSignal push id. A 200 reply stores
 * the credentials and token, registers the device and replaces the main page with AppShell. A 423
 * reply shows a locked-device alert, and any other status shows an error and clears the password.
 */
using System;
using GMA.Helpers;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Resources;
using Plugin.Multilingual;
using System.Linq;
using System.Net;
using GMA.Models;
using GMA.Api;
using GMA.Resources;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Acr.UserDialogs;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Last gym lookup reply for the typed email, overwritten on each lookup.
        /// </summary>
        Models.SubdomainList subdomainList;
        /// <summary>
        /// Pairs each gym name shown in the picker with its subdomain, so Login_Clicked can turn
        /// the picker's text back into the subdomain the API expects.
        /// </summary>
        List<KeyValuePair<String, String>> subdomains = new List<KeyValuePair<string, string>>();

        public Login()
        {
            InitializeComponent();
            Routing.RegisterRoute("forgot_password", typeof(ForgotPassword));
            // SetCredentials is async void and not awaited, so the page is shown before the fields
            // are filled.
            this.SetCredentials();
        }

        public async void SetCredentials()
        {
            String email = await SecureStorage.GetAsync("email");
            String password = await SecureStorage.GetAsync("password");
            String saveCredentials = await SecureStorage.GetAsync("saveCredentials");

            // Fields are refilled only when all three values are stored and the flag is "True",
            // which is how bool.ToString writes it when the login succeeds.
            if (email != null && password != null && saveCredentials != null && Convert.ToBoolean(saveCredentials))
            {
                EmailEntry.Text = email;
                PasswordEntry.Text = password;
                SaveCredentials.IsChecked = Convert.ToBoolean(saveCredentials);
            }
            else if (saveCredentials != null && !Convert.ToBoolean(saveCredentials))
            {
                // A stored "False" only unticks the box and leaves email and password empty.
                SaveCredentials.IsChecked = Convert.ToBoolean(saveCredentials);
            }
        }

        public async void Login_Clicked(object sender, EventArgs e)
        {
            Models.LoginToken token = new Models.LoginToken();
            string sub = null;
            // With no gym selected, sub stays null and the login is sent without a gym.
            if (GymName.SelectedItem != null)
            {
                string selected_item = GymName.SelectedItem.ToString();
                if (selected_item != null && subdomains != null)
                {
                    // Lookups insert their pairs at the front of the list, so First finds the
                    // newest subdomain for a name that appears more than once.
                    sub = subdomains.Where(s => s.Key == selected_item).First().Value;
                }
            }

            LoginFormData user = new LoginFormData
            {
                Email = EmailEntry.Text,
                Password = PasswordEntry.Text,
                SaveCredentials = SaveCredentials.IsChecked,
                GymName = sub,
                DeviceId = OneSignal.Default.PushSubscriptionState.userId
            }; 

            var result = await RESTApi.Login(user.Email, user.Password, user.GymName, user.DeviceId);

            // A null result means no response. The toast appears only when the device has no
            // internet, otherwise the tap ends silently.
            if (result == null)
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    UserDialogs.Instance.Toast(AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                }
                return;
            }
            else if (result.StatusCode == HttpStatusCode.OK)
            {
                String jsonResult = await result.Content.ReadAsStringAsync();
                token = JsonConvert.DeserializeObject<Models.LoginToken>(jsonResult);
                // Email and password are stored whatever the checkbox says; the stored flag alone
                // decides whether SetCredentials refills them later. The empty catch lets a
                // storage failure still reach AppShell.
                try
                {
                    await SecureStorage.SetAsync("email", user.Email);
                    await SecureStorage.SetAsync("password", user.Password);
                    await SecureStorage.SetAsync("saveCredentials", user.SaveCredentials.ToString());
                    await SecureStorage.SetAsync("oauth_token", token.access_token);
                    var id = OneSignal.Default.PushSubscriptionState.userId;
                    // AddPlayer is not awaited, so device registration may finish after the page
                    // has switched.
                    AddPlayer(id);
                }
                catch (Exception)
                {
                }

                Application.Current.MainPage = new AppShell();
            }
            else if (Convert.ToInt32(result.StatusCode) == 423)
            {
                LoginFailed.Text = AppResources.DeviceLockedMessage;
                await DisplayAlert(AppResources.DeviceLockedTitle, AppResources.DeviceLockedMessage, AppResources.Cancel);
                return;
            }
            else
            {
                LoginFailed.Text = AppResources.LoginErrorMessage;
                // Only the password is cleared, so the user retypes just that.
                PasswordEntry.Text = string.Empty;
            }
        }

        public void ShowPass(System.Object sender, System.EventArgs args)
        {
            // The icon follows the new state: eye-off while the text is masked, open eye while it
            // is visible.
            PasswordEntry.IsPassword = !PasswordEntry.IsPassword;
            if (PasswordEntry.IsPassword)
                ShowPasswordIcon.Source = "eye32off.png";
            else
                ShowPasswordIcon.Source = "eye32.png";
        }


        private void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            // Replaces the whole main page instead of pushing, so there is no back navigation to
            // this page.
            Application.Current.MainPage = new NavigationPage(new ForgotPassword());
        }

        private void Lead_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new FindGym());
        }

        private void Romanian_Tapped(object sender, EventArgs e)
        {
            setLanguage("ro");
        }

        private void English_Tapped(object sender, EventArgs e)
        {
            setLanguage("en");
        }

        private async void AddPlayer(String userID)
        {
            // Platform name as text, for example "Android" or "iOS", sent alongside the push id.
            string mobile_type = DeviceInfo.Platform.ToString();
            await RESTApi.AddPlayer(userID, mobile_type);
        }

        private void setLanguage(string lang)
        {
            // The write is not awaited, so it can still be running while the culture switches.
            SecureStorage.SetAsync("lang", lang);
            CrossMultilingual.Current.CurrentCultureInfo = new System.Globalization.CultureInfo(lang);
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;
            // A new Login page is built so every XAML string reloads in the new culture; this also
            // reruns SetCredentials.
            Application.Current.MainPage = new NavigationPage(new Login());
        }

        private async void EmailEntry_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fires on every keystroke; once the text matches the email pattern each further change
        /// starts another lookup, and a reply for an address typed over since is dropped.
        /// </summary>
        private async void EmailEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            String email = (sender as Entry).Text;
            if (IsValidEmail(email))
            {
                GymLoader.IsVisible = true;
                subdomainList = await RESTApi.GetSubdomains(email);
                // If the field changed during the request, the reply belongs to an older address
                // and is dropped.
                if ((sender as Entry).Text != email)
                {
                    GymLoader.IsVisible = false;
                    return;
                }
                if (subdomainList != null && subdomainList.subdomains.Count > 0)
                {
                    GymName.Items.Clear();
                    int i = 0;
                    foreach (Subdomain result in subdomainList.subdomains)
                    {
                        GymName.Items.Add(result.gym_name);
                        subdomains.Insert(i, new KeyValuePair<string, string>(result.gym_name, result.subdomain));
                        i++;
                    }
                    // Selecting the first gym means Login_Clicked always has a gym to map when any
                    // were found.
                    GymName.SelectedIndex = 0;
                    GymName.IsVisible = true;
                }
                else
                {
                    GymName.Items.Clear();
                    // An empty or failed lookup resets both the picker and the name-to-subdomain
                    // map.
                    subdomains = new List<KeyValuePair<string, string>>();
                    GymName.IsVisible = false;
                }
                GymLoader.IsVisible = false;
            }
        }

        public bool IsValidEmail(string emailaddress)
        {
            string MatchEmailPattern =
                @"^([0-9a-zA-Z]+([\+\-_\.][0-9a-zA-Z]+)*)@(([0-9a-zA-Z][-\w]*\.)+[a-zA-Z0-9]{2,17})$";

            return Regex.IsMatch(emailaddress, MatchEmailPattern);
        }
    }
}
