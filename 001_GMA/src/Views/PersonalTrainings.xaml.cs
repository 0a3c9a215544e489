/*
 * Loads personal training schedules from RESTApi.GetMyPTSchedules into CalendarView, shows
 * NoResult when the list is empty, and opens a button's link in the system browser. The
 * constructor and pull-to-refresh both go through RefreshData.
 */
using System;
using System.Threading.Tasks;
using Plugin.Multilingual;
using GMA.Api;
using GMA.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalTrainings : ContentPage
    {

        public PersonalTrainings()
        {
            InitializeComponent();

            CalendarView.RefreshCommand = new Command(async () =>
            {
                await RefreshData();
                // Cleared only after the await, so the refresh spinner stays until the new data is
                // shown.
                CalendarView.IsRefreshing = false;
            });

            // Not awaited, because a constructor cannot await, so the first load finishes after
            // the page is built.
            RefreshData();
        }

        public async Task RefreshData(){
            NoResult.IsVisible = false;
            PtScheduleList pt_schedule_list = await RESTApi.GetMyPTSchedules();

            CalendarView.ItemsSource = pt_schedule_list.pt_schedules;

            LoadingText.IsVisible = false;
            if(pt_schedule_list.pt_schedules.Count > 0){
                NoResult.IsVisible = false;
            }
            else
            {
                NoResult.IsVisible = true;
            }

        }

        private async void ZoomUrlClick(object sender, EventArgs e)
        {
            var url = ((Button)sender).CommandParameter.ToString();

            try
            {
                // Any failure to open the link is swallowed, so no exception escapes this async
                // void handler.
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                
            }
        }
    }
}
