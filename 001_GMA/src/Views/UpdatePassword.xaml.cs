using GMA.Resources;
using System;
using GMA.Models;
using GMA.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using GMA.Api;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePassword : ContentPage
    {
        public UpdatePassword()
        {
            InitializeComponent();
        }

        void UpdatePassword_Clicked(object sender, EventArgs e)
        {
            string message;

            //Check if the passwords are the same
            if ((Password.Text != PasswordConfirmation.Text) && (Password.Text != null || PasswordConfirmation.Text != null))
            {
                //Assign alert message
                message = AppResources.PasswordDoesntMatch;

                //Display alert in case input is wrong
                DisplayAlert("Info", message, "OK");
                return;
            }

            // An entry left empty, or emptied, gets the missing-password message before any call.
            if (string.IsNullOrEmpty(Password.Text) || string.IsNullOrEmpty(PasswordConfirmation.Text))
            {
                //Assign alert message
                if (string.IsNullOrEmpty(Password.Text))
                {
                    message = AppResources.PasswordMissing;
                }
                else
                {
                    message = AppResources.PasswordConfirmationMissing;
                }

                //Display alert in case input is wrong
                DisplayAlert("Info", message, "OK");
                return;
            }

            // The task is not awaited, so this handler returns before the server answers.
            ChangePassword();
        }

        public async System.Threading.Tasks.Task ChangePassword()
        {
            // Both entries are sent; any server-side rejection comes back in response.errors.
            UpdatePasswordResponse response = await RESTApi.UpdatePassword(Password.Text, PasswordConfirmation.Text);

            //Check the status of the response and display a message depending on the action made
            if (response.status == "ok")
            {
                // Sign-out and the switch to Login wait until the alert is closed.
                await DisplayAlert("Info", AppResources.PasswordChangeSuccess, "OK");

                //Reset User
                AuthToken.RemoveToken();

                //Return to login
                Application.Current.MainPage = new Login();
            }
            else
            {
                DisplayAlert("Info", response.errors, "OK");
            }
        }

        public void ShowPass(object sender, EventArgs args)
        {
            Password.IsPassword = !Password.IsPassword;
            // Masked pairs with eye32off.png, matching the starting values in the XAML, so the
            // icon stays in step with each tap.
            if (Password.IsPassword)
            {
                ShowPassIcon.Source = "eye32off.png";
            }
            else
            {
                ShowPassIcon.Source = "eye32.png";
            }
        }

        public void ShowPassConfirmation(object sender, EventArgs args)
        {
            PasswordConfirmation.IsPassword = !PasswordConfirmation.IsPassword;
            if (PasswordConfirmation.IsPassword)
            {
                ShowPassConfirmationIcon.Source = "eye32off.png";
            }
            else
            {
                ShowPassConfirmationIcon.Source = "eye32.png";
            }
        }
    }
}
