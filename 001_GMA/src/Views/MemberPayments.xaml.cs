/*
 * Code-behind for the member payments page: it sets up the view model and a shell route, opens
 * invoice downloads in the system browser with the current auth token, and navigates to recurring
 * payments.
 */
using GMA.Helpers;
using GMA.ViewModels;
using System;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberPayments : ContentPage
    {

        public MemberPayments()
        {
            InitializeComponent();
            BindingContext = new MemberPaymentsViewModel();
            // This route name must match the string passed by GoToRecurrentPayments.
            Routing.RegisterRoute("recurrent_payments", typeof(RecurrentPayments));
        }

        async void DownloadInvoice_Clicked(object sender, EventArgs e)
        {
            // The clicked button's CommandParameter carries the invoice id.
            string invoice_id = ((Button)sender).CommandParameter.ToString();

            string token = await AuthToken.GetToken();

            // Only the invoice id is escaped before being placed in the query string.
            await Launcher.OpenAsync(new Uri($"https://portal.members-hub.example/v2/accounts/generate_invoice?invoice_id={Uri.EscapeDataString(invoice_id)}&token={token}"));
        }

        private async void GoToRecurrentPayments(object sender, EventArgs e)
        {
            await NavigateToPageAsync("recurrent_payments");
        }

        private async System.Threading.Tasks.Task NavigateToPageAsync(string page)
        {
            await Shell.Current.GoToAsync(page);
            // The flyout is closed only after navigation has completed.
            Shell.Current.FlyoutIsPresented = false;

        }
    }
}
