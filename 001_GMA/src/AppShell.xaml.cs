/*
 * Builds the app's shell, then fills the menu header from gym and profile data fetched over REST
 * and shows any stored notification as an alert. Both async methods start from the constructor
 * without being awaited, so the shell appears before either finishes and their order of completion
 * is not fixed. If either fetch returns null, the stored token is removed and the app returns to
 * the login page.
 */
using GMA.Api;
using GMA.Helpers;
using GMA.Models;
using GMA.Resources;
using GMA.Views;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace GMA
{    
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            // This must run first so that member_name, gym_logo and gym_info_name exist before
            // MenuInfo sets them.
            InitializeComponent();
            MenuInfo();
            GetNotification();
        }

        private async void MenuInfo()
        {
            Gym gym_info = await RESTApi.GetGymInfo();

            if (gym_info == null)
            {
                AuthToken.RemoveToken();
                Application.Current.MainPage = new Login();
            }
            else
            {
                MyProfile my_profile = await RESTApi.GetMyProfile();
                
                if (my_profile != null)
                {
                    var text = AppResources.WelcomeMessage;
                    member_name.Text = text + " " + my_profile.first_name;
                    gym_logo.Source = "https://images.example/" + gym_info.logo;
                    gym_info_name.Title = gym_info.gym_name;
                }
                else
                {
                    AuthToken.RemoveToken();
                    Application.Current.MainPage = new Login();
                }
            }
        }

        private async void GetNotification()
        {
            string notification_title = await SecureStorage.GetAsync("notification_title");
            string notification_body = await SecureStorage.GetAsync("notification_body");

            if (notification_title != null && notification_body != null)
            {
                bool answer = await DisplayAlert(notification_title, notification_body, "Ok", AppResources.Cancel);

                // Only choosing "Ok" clears the stored title and body; Cancel leaves them in
                // place, so the alert shows again the next time the shell is built.
                if(answer)
                {
                    SecureStorage.Remove("notification_title");
                    SecureStorage.Remove("notification_body");
                }
            }    
        }
    }
}
