using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GMA.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.ViewModels;
using GMA.Api;
using GMA.Models;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GymInfo : ContentPage
    {
        public GymInfo()
        {
            InitializeComponent();
            // The returned task is not awaited, so the page shows before the data arrives and any
            // exception from the fetch goes unobserved.
            GetGymInfo();
        }
        public async Task GetGymInfo()
        {
            var gym_info = await RESTApi.GetGymInfo();

            Title = gym_info.gym_name;
            gym_email.Text = gym_info.email;
            gym_address.Text = gym_info.address;
            gym_city.Text = gym_info.city;
            gym_county.Text = gym_info.county;
            gym_phone.Text = gym_info.phone;
            gym_web_address.CommandParameter = gym_info.web_address;
            facebook_url.CommandParameter = gym_info.facebook_url;

            //Web site and Facebook url
            if(gym_info.web_address!=null && gym_info.web_address != "")
            {
                gym_web_address.IsVisible = true;
            }
            else
            {
                gym_web_address.IsVisible = false;
            }

            if (gym_info.facebook_url != null && gym_info.facebook_url != "")
            {
                facebook_url.IsVisible = true;
            }
            else
            {
                facebook_url.IsVisible = false;
            }

            gym_logo.Source = "https://images.sample-club.example/" + gym_info.logo;


            gym_opening_hours.ItemsSource = GetOpeninHoursList(gym_info.opening_hours); 
            var gym_closed_period = await RESTApi.GetClosedPeriods();
            // The closed-period section stays in its XAML default state when the list is empty;
            // only a non-empty list makes it visible.
            if(gym_closed_period.Count>0)
            {
                ClosedPeriodSection.IsVisible = true;
                closed_period.ItemsSource = gym_closed_period;
            }
        }

        public List<GymOpeningHours> GetOpeninHoursList(string gym_opening_hours)
        {
            // A null or malformed opening_hours string makes deserialization return null or throw,
            // and the foreach would then fail.
            var gymOpeninHours = JsonConvert.DeserializeObject<List<GymOpeningHours>>(gym_opening_hours);
            int i = 0;
            string[] weekDays = { AppResources.Monday, AppResources.Tuesday, AppResources.Wednesday, AppResources.Thursday, AppResources.Friday, AppResources.Saturday, AppResources.Sunday };
     
            foreach (var gmg in gymOpeninHours)
            {
                // Days are assigned by list position, so the first JSON entry is always Monday;
                // more than seven entries would index past the end of weekDays.
                gmg.dayName = weekDays[i];
                if (gmg.isActive)
                {
                    // For example, timeFrom "06:00" and timeTill "22:00" give "06:00-22:00".
                    gmg.hours = gmg.timeFrom + "-" + gmg.timeTill;
                    gmg.color = "Green";
                }
                else 
                {
                    gmg.hours = AppResources.Closed;
                    gmg.color = "Red";
                }
                i++;
            }
            return gymOpeninHours;
        }

        public async void facebook_url_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync(((Button)sender).CommandParameter.ToString());
        }

      
        public async void gym_web_address_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync(((Button)sender).CommandParameter.ToString());
        }
    }
}
