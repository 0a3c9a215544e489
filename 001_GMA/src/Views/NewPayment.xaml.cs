/*
 * Shows a hosted payment form in a web view and hides a loading spinner once a page finishes
 * loading. The constructor starts an asynchronous token fetch without awaiting it, and the form's
 * address is set only when the token returns. The toolbar button leaves by replacing the
 * application's root page.
 */
using GMA.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewPayment : ContentPage
    {
        string token;
        public NewPayment(string subscription_id)
        {
            InitializeComponent();

            // GetToken is async void and not awaited, so the constructor returns and shows the
            // spinner before the token arrives.
            GetToken(subscription_id);

            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;
        }

        /// <summary>
        /// The form's URL is built once the token has been read.
        /// </summary>
        public async void GetToken(string subscription_id)
        {
            token = await AuthToken.GetToken();

            var source = "https://portal.payments.example/member_payments/new?locale=en&access_token=" + token;
            // An empty or null id leaves the address without a subscription parameter.
            if (subscription_id != null && subscription_id != "")
            {
                source = source + "&subscription_id=" + subscription_id;
            }
            NewPaymentView.Source = source;
        }

        public void OnNavigating(Object sender, WebNavigatingEventArgs e)
        {
        }

        public void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // This runs after every completed navigation, not only the first.
            ActivityIndicator.IsVisible = false;
            ActivityIndicator.IsRunning = false;
        }

        public async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Setting MainPage discards the current navigation stack instead of popping back.
            Application.Current.MainPage = new AppShell();
        }
    }
}
