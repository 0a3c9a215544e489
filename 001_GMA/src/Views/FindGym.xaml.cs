/*
 * Searches gyms as the user types and sends them on to the login page or the member sign-up page.
 * A query of three or more characters is lowercased, stripped of spaces and sent to the REST
 * search. Results fill the list; otherwise the no-results label shows. A button's CommandParameter
 * carries the gym subdomain to the sign-up page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindGym : ContentPage
    {
        /// <summary>
        /// Holds the latest search results and is reassigned on every search that reaches the API.
        /// </summary>
        List<Models.Account> accounts;

        public FindGym()
        {
            InitializeComponent();
            NoResults.IsVisible = false;
        }

        void Login_Tapped(System.Object sender, System.EventArgs e)
        {
            // Replaces the root page rather than pushing one, so this page leaves the navigation
            // stack.
            Application.Current.MainPage = new NavigationPage(new Login());
        }

        async Task OpenCreateLead(string subdomain)
        {
           
            // For example, "Fit Club" becomes "FitClub" before it is passed on.
            subdomain = subdomain.Replace(" ", "");
            Application.Current.MainPage = new NavigationPage(new BecomeMember(subdomain));
        }

        async void searchBar_TextChanged(Object sender, TextChangedEventArgs e)
        {
            loader.IsVisible = true;
            loader.IsRunning = true;
            var entry = (Entry)sender;
            // Null or fewer than three characters, such as "gy", skips the API call and shows no
            // results.
            if(entry.Text != null && entry.Text.Length >= 3){
                // For example, "My Gym" is sent as "mygym".
                accounts = await GMA.Api.RESTApi.SearchGymList(entry.Text.ToLower().Replace(" ", ""));
                if (accounts.Count > 0)
                {
                    GymList.ItemsSource = accounts;
                    NoResults.IsVisible = false;
                    loader.IsVisible = false;
                    loader.IsRunning = false;
                }else{
                    GymList.ItemsSource = null;
                    NoResults.IsVisible = true;
                    loader.IsVisible = false;
                    loader.IsRunning = false;
                }
            }else{
                GymList.ItemsSource = null;
                NoResults.IsVisible = true;
                loader.IsVisible = false;
                loader.IsRunning = false;
            }
        }

        async void Button_Clicked(Object sender, System.EventArgs e)
        {
            // CommandParameter must be non-null, or ToString throws.
            string subdomain = ((Button)sender).CommandParameter.ToString();
            OpenCreateLead(subdomain);
        }

        void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new Login());
        }
    }
}
