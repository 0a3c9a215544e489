/*
 * Lets a user ask for a password reset. When the typed address matches the email pattern, a gym
 * lookup fills the GymName picker and a list pairing each gym name with its subdomain. Tapping
 * reset maps the chosen gym name back to its subdomain and sends it with the address to the reset
 * call. The message string in the reply picks the label text and colour. The shared `subdomains`
 * list links the two handlers, so a subdomain is only sent after a lookup has filled the picker
 * and a gym is selected.
 */
using GMA.Api;
using GMA.Helpers;
using GMA.Models;
using GMA.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        /// <summary>
        /// Holds the latest lookup reply; each lookup overwrites it, even when the handler then
        /// discards that reply because the text changed.
        /// </summary>
        SubdomainList subdomainList;
        /// <summary>
        /// Pairs a gym's display name (key) with its subdomain (value); the click handler searches
        /// it by the picker's selected text.
        /// </summary>
        List<KeyValuePair<string, string>> subdomains = new List<KeyValuePair<string, string>>();

        public ForgotPassword()
        {
            InitializeComponent();
        }

        void Login_Tapped(object sender, EventArgs e)
        {
            // Replaces the whole navigation stack with a new one rooted at Login, rather than
            // pushing onto the current stack.
            Application.Current.MainPage = new NavigationPage(new Login());
        }

        private async void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            var email = RecoverEmailEntry.Text;
            // Stays null when no gym is selected, so the reset request is then sent without a
            // subdomain.
            string subdomain = null;
            if (GymName.SelectedItem != null)
            {
                string selected_item = GymName.SelectedItem.ToString();
                if (selected_item != null && subdomains != null)
                {
                    // Takes the first pair whose key equals the selected name, so if two gyms
                    // share a name, the first one's subdomain is used.
                    subdomain = subdomains.Where(s => s.Key == selected_item).First().Value;
                }
            }

            ForgotPasswordModel forgotPasswordResponse = await RESTApi.ResetPassword(email, subdomain);

            switch(forgotPasswordResponse.message)
            {
                case "password_reset_link":

                    MessageLabel.Text = AppResources.PasswordResetLink;
                    MessageLabel.TextColor = Color.Black;
                    // The alert is not awaited, so the push to Login runs while the alert is still
                    // showing.
                    _ = Application.Current.MainPage.DisplayAlert("Info", AppResources.PasswordResetLink, "Ok");
                    await Application.Current.MainPage.Navigation.PushAsync(new Login());

                    break;

                case "email_not_found":
                    MessageLabel.Text = AppResources.EmailNotFound;
                    MessageLabel.TextColor = Color.Red;
                    break;

                // Any other message shows the same reset-link text as success, but with no alert
                // and no navigation.
                default:
                    MessageLabel.Text = AppResources.PasswordResetLink;
                    MessageLabel.TextColor = Color.Black;
                    break;
            }
        }

        private async void RecoverEmailEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var email = entry.Text;
            // An address that fails the pattern leaves the picker and loader as they were.
            if(IsValidEmail(email))
            {
                GymLoader.IsVisible = true;

                // Every keystroke that forms a valid address starts a new lookup; responses can
                // arrive out of order, so a reply for an address typed over since is dropped.
                subdomainList = await RESTApi.GetSubdomains(email);
                if (entry.Text != email)
                {
                    GymLoader.IsVisible = false;
                    return;
                }
                if (subdomainList != null && subdomainList.subdomains.Count > 0)
                {
                    GymName.Items.Clear();
                    var i = 0;
                    foreach (Subdomain subdomain in subdomainList.subdomains)
                    {
                        GymName.Items.Add(subdomain.gym_name);
                        subdomains.Insert(i, new KeyValuePair<string, string>(subdomain.gym_name, subdomain.subdomain));
                        i++;

                    }
                    // Preselects the first gym so the click handler always finds a selection after
                    // a successful lookup.
                    GymName.SelectedIndex = 0;

                    GymName.IsVisible = true;
                }
                else
                {
                    GymName.Items.Clear();
                    // Replaced with an empty list so no earlier name can still be matched to a
                    // subdomain.
                    subdomains = new List<KeyValuePair<string, string>> ();
                    GymName.IsVisible = false;
                }

                GymLoader.IsVisible = false;
            }
        }

        public bool IsValidEmail(string emailaddress)
        {
            string pattern = @"^([0-9a-zA-Z]+([\+\-_\.][0-9a-zA-Z]+)*)@(([0-9a-zA-Z][-\w]*\.)+[a-zA-Z0-9]{2,17})$";
            return Regex.IsMatch(emailaddress, pattern);
        }
    }
}
