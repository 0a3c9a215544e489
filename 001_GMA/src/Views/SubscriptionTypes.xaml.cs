/*
 * Loads subscription types grouped by category from the REST API and binds them to a layout when
 * the page is built. If the result or its list is null, the login page replaces the main page and
 * a session-expired toast appears. Buttons carry their data in CommandParameter: details text
 * opens an alert, and a type id opens a modal payment page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.Models;
using GMA.Api;
using Acr.UserDialogs;
using GMA.Resources;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionTypes : ContentPage
    {

        bool HasOnlinePayments;
        public SubscriptionTypes()
        {
            InitializeComponent();
            // The task is not awaited, so the constructor returns before the data is bound.
            RefreshData();

           

        }


        public async Task RefreshData()
        {
            SubscriptionCategoriesList data_list = await RESTApi.GetSubscriptionTypesByCategories();
            if (data_list != null && data_list.results != null)
            {
                BindableLayout.SetItemsSource(SubscriptionsListLayout, data_list.results); //loadin data into the categories
            }
            else
            {

                Application.Current.MainPage = new Login();
                UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }

        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            string details = ((Button)sender).CommandParameter.ToString();    
            // An empty details string shows no alert.
            if (details != "")
            {
                await DisplayAlert(AppResources.Details, details, "Ok");
            }

        }



        void BuyMemberships(object sender, EventArgs e)
       {
            
            string subscrition_type_id = ((Button)sender).CommandParameter.ToString();
            Navigation.PushModalAsync(new NavigationPage(new NewPayment(subscrition_type_id)));


        }

    }
}
