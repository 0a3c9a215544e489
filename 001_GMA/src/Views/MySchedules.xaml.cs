/*
 * Shows the signed-in user's scheduled calendar entries in a pull-to-refresh list. From that list
 * the user can cancel a reservation, open a QR code popup, open a meeting link, or go to the
 * personal trainings page. Entries come from RESTApi.GetMySchedules and are bound to CalendarView.
 * A null response or a null calendars list is treated as an expired session, and Login replaces
 * the main page. Cancelling asks for confirmation, shows the server's message, then reloads the
 * list.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GMA.Api;
using GMA.Models;
using GMA.Resources;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySchedules : ContentPage
    {
        public MySchedules()
        {
            InitializeComponent();
            // The command awaits the reload before clearing IsRefreshing, so the pull-to-refresh
            // spinner stays visible until the new data is bound.
            CalendarView.RefreshCommand = new Command(async ()=>
            {
                    await RefreshData();
                    CalendarView.IsRefreshing = false;
            });

            // The route has to be registered before NavigateToPageAsync can use
            // "personal_trainings".
            Routing.RegisterRoute("personal_trainings", typeof(PersonalTrainings));

            // This call is not awaited, so the constructor returns while the first load is still
            // running.
            RefreshData();
        }



        public async Task RefreshData()
        {
            NoResult.IsVisible = false;
            var items = await RESTApi.GetMySchedules();
            if(items != null  &&  items.calendars != null)
            {
                CalendarView.ItemsSource = items.calendars;
                LoadingText.IsVisible = false;
                // LoadingText is hidden whenever data arrives, and NoResult appears only for an
                // empty list.
                if (items.calendars.Count > 0)
                {
                    NoResult.IsVisible = false; 
                }
                else
                {
                    NoResult.IsVisible = true;
                }
            }
            else
            {
                Application.Current.MainPage = new Login();
                UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }
        }

        private void RemoveAttendee(object sender, EventArgs e){
            // The button's CommandParameter carries the calendar id as text.
            var calendar_id = ((Button)sender).CommandParameter.ToString();
            RemoveAttendeeFromCalendar(calendar_id);
        }

        public async Task RemoveAttendeeFromCalendar(string calendar_id)
        {

            var action =  await DisplayAlert(AppResources.RemoveReservation, AppResources.RemoveScheduleMessage, AppResources.Yes, AppResources.No);
            if (action)
            {
                var results = await RESTApi.RemoveAttendee(calendar_id);
                if(results.message != "" && results.message != null){
                    string messageText = "";
                    // Any message other than these two keys leaves messageText empty, so the info
                    // alert shows no body text.
                    switch(results.message)
                    {
                        case "attendee_removed":
                            messageText = AppResources.AttendeeRemoved; 
                            break;
                        case "calendar_not_found":
                            messageText = AppResources.RemoveAttendeesErrorMessage;
                            break;
                    }

                    DisplayAlert("Info", messageText  ,"OK");
                }
                // The list is reloaded after any confirmed removal, whatever message came back.
                RefreshData();
            }
        }

        async void ShowQrCode(object sender, EventArgs e)
        {
            var popup = new PopUp(((Button)sender).CommandParameter.ToString(),false,false,0);
            var animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Right,
                PositionOut = MoveAnimationOptions.Left,
            };
            popup.Animation = animation;
            await PopupNavigation.PushAsync(popup);
        }

      async void ZoomUrlClick(object sender, EventArgs e)
        {
            var url = ((Button)sender).CommandParameter.ToString();
            // If opening the link throws, the exception is caught and nothing is shown to the
            // user.
            try
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                
            }
        }

        async void PT_button_Clicked(object sender, EventArgs e)
        {
            await NavigateToPageAsync("personal_trainings");
        }

        async Task NavigateToPageAsync(string page)
        {
            await Shell.Current.GoToAsync(page);
            // The flyout is closed only after navigation has finished.
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
