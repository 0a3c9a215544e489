/*
 * Page for listing recurrent payments and cancelling one. A button's CommandParameter supplies the
 * payment id. After the user confirms, the REST call cancels the payment, any message it returns
 * is shown, and the shell moves to the member payments route.
 */
using GMA.Api;
using GMA.Helpers;
using GMA.Models;
using GMA.Resources;
using GMA.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecurrentPayments : ContentPage
    {
        public RecurrentPayments()
        {
            InitializeComponent();
            BindingContext = new RecurrentPaymentsViewModel();
            // The route must be registered here, before CancelRecurrentPayment navigates to
            // "member_payments".
            Routing.RegisterRoute("member_payments", typeof(MemberPayments));

        }

        private void Cancel_Recurrent_Payment_Clicked(object sender, System.EventArgs e)
        {
            var payment_id = ((Button)sender).CommandParameter.ToString();
            // The task is not awaited, so the handler returns while the confirmation dialog is
            // still open.
            CancelRecurrentPayment(payment_id);
        }

        public async Task CancelRecurrentPayment(string payment_id)
        {
            if (await DisplayAlert(AppResources.CancelRecurringPayment,AppResources.CancelRecurringPaymentMessage, AppResources.Yes, AppResources.No))
            {

                CancelRecurrentPayment payment = await RESTApi.CancelRecurrentPayment(payment_id);

                // A null or empty message skips the info alert.
                if (payment.message != "" && payment.message != null)
                {
                    // The alert is discarded rather than awaited, so navigation starts without
                    // waiting for OK.
                    _ = DisplayAlert("Info", payment.message, "OK");
                }

                await Shell.Current.GoToAsync("member_payments");
                Shell.Current.FlyoutIsPresented = false;
            }
        }
    }
}
