/*
 * Shows a paged, scrolling list of calendar entries for one gym resource, date and start time, and
 * lets the user book or cancel a place, open a QR popup, a join link or details. The constructor
 * fills the resource picker through GetGymResourcesAsync, which restores the stored resource and
 * calls RefreshData. RefreshData fetches page 1 and sets page_no, pages and
 * first_page_items_count, which the collection's OnLoadMore then uses to fetch later pages. The
 * picker, date and time handlers reset paging and refresh, while onInitialize keeps selections
 * made in code from refreshing twice. A null answer from the API sends the user to the Login page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using GMA.Api;
using GMA.Models;
using GMA.Resources;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Schedulers : ContentPage
    {
        /// <summary>
        /// Bound to CalendarView; RefreshData clears and refills it, and its OnLoadMore appends
        /// later pages as the list scrolls.
        /// </summary>
        public InfiniteScrollCollection<Calendar> Items { get; }
        /// <summary>
        /// Maps resource id to display name, with key 0 for the all-resources entry. Picker items
        /// are names only, so handlers find the id by searching the values; a name with no match
        /// yields the default pair, whose key 0 becomes resource_id "0".
        /// </summary>
        private Dictionary<int, string> gym_resources_list = new Dictionary<int, string>();

        /// <summary>
        /// Last page requested. RefreshData sets it to 1, or to 0 when the first page was short,
        /// and OnLoadMore increments it before fetching.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// Page count from the last response's pagination; loading more stops once page_no exceeds
        /// it.
        /// </summary>
        public int pages = 1;
        /// <summary>
        /// Number of items shown from a short first page, which the next load skips because it
        /// refetches page 1; zero means nothing to skip.
        /// </summary>
        public int first_page_items_count;
        /// <summary>
        /// Selected resource id as text, passed to the API and kept in secure storage; RefreshData
        /// does nothing while it is "-1".
        /// </summary>
        public string resource_id;
        public bool isBusy = false;
        /// <summary>
        /// While true, selection and time changes made in code do not trigger a refresh.
        /// </summary>
        public bool onInitialize = false;
        public Schedulers()
        {
            
            InitializeComponent();
            onInitialize = true;

            DateTime minDate = DateTime.Today;
            // The start time defaults to 06:00, and the date is limited to today through 30 days
            // ahead.
            TimePicker.Time = new TimeSpan(6, 0, 0);
            DatePicker.MinimumDate = minDate;
            DatePicker.MaximumDate = minDate.AddDays(30);

            // IsRefreshing is cleared once the reload has finished.
            CalendarView.RefreshCommand = new Command(
             execute: async () => {
                 await RefreshData(false);
                 CalendarView.IsRefreshing = false;
             });
            Items = new InfiniteScrollCollection<Calendar>
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    FooterLoader.IsEnabled = true;
                    FooterLoader.IsRunning = true;
                    FooterLoader.IsVisible = true;
                    // Trace: after RefreshData got 10 items, page_no is 0, so this makes it 1 and
                    // page 1 is fetched again, skipping the 10 already shown. After a first page
                    // of 15 or more, page_no goes from 1 to 2.
                    page_no++;
                    List<Calendar> calendars;
                    SchedulerList scheduler_list;
                    scheduler_list = await RESTApi.GetSchedulers(resource_id, page_no.ToString(), DatePicker.Date.ToString("yyyy-MM-dd"), TimePicker.Time.ToString(),false);
                    // A null response or null list is an expired session, as in RefreshData.
                    if (scheduler_list == null || scheduler_list.response == null)
                    {
                        Application.Current.MainPage = new Login();
                        UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<Calendar>();
                    }
                    if (first_page_items_count != 0)
                    {
                        calendars = new List<Calendar>(scheduler_list.response.Skip(first_page_items_count));
                       // Cleared so that later pages are appended whole.
                       first_page_items_count = 0;

                    }
                    else
                    {
                        calendars = new List<Calendar>(scheduler_list.response);
                    }
                    // Updated on each load so OnCanLoadMore follows the server's current page
                    // count.
                    pages = scheduler_list.pagination.pages;

                    FooterLoader.IsEnabled = false;
                    FooterLoader.IsRunning = false;
                    FooterLoader.IsVisible = false;
                    return calendars;
                },
                OnCanLoadMore = () => page_no <= pages
            };
            // Not awaited; the resource list loads in the background and ends by calling
            // RefreshData, which loads the first page.
            GetGymResourcesAsync();

            onInitialize = false;


        }

        public async Task GetGymResourcesAsync()
        {
            GymResources gym_resources = await RESTApi.GetGymResources();
            ResourcePicker.Items.Clear();
            // The all-resources entry goes in first, under key 0, before the server's resources.
            gym_resources_list[0] = AppResources.AllResources;
            ResourcePicker.Items.Add(AppResources.AllResources);
            foreach (var gym_resource in gym_resources.response)
            {
                gym_resources_list[gym_resource.id] = gym_resource.name;
                ResourcePicker.Items.Add(gym_resource.name);
            }
            // The last selected resource is restored from secure storage. When nothing is stored,
            // or the stored resource is no longer listed, the first key is used, which is 0, the
            // "all" entry.
            resource_id = await SecureStorage.GetAsync("resource_id");
            if (resource_id == null || !gym_resources_list.ContainsKey(Convert.ToInt32(resource_id)))
             {
                resource_id = gym_resources_list.Keys.First().ToString();
             }
            if (gym_resources_list.Count > 0)
            {
                // Raised so the SelectedIndexChanged handler that this selection fires does not
                // refresh; the RefreshData call below loads instead.
                onInitialize = true;
                string selected_resource = gym_resources_list.FirstOrDefault(x => x.Key == Convert.ToInt32(resource_id)).Value;
                ResourcePicker.SelectedItem = selected_resource;
                onInitialize = false;
            }
            // Not awaited, and it passes false for only_a_day, unlike the picker, date and time
            // handlers, which pass true.
            RefreshData(false);
        }

        public async  Task RefreshData(bool only_a_day)
        {

            if (resource_id != "-1")
            {
                // Every refresh clears the list and restarts paging from page 1.
                Items.Clear();
                LoadingText.IsVisible = true;
                NoResult.IsVisible = false;
                pages = 1;
                page_no = 1;
                SchedulerList scheduler_list = await RESTApi.GetSchedulers(resource_id, "1", DatePicker.Date.ToString("yyyy-MM-dd"), TimePicker.Time.ToString(), only_a_day);
                if (scheduler_list != null && scheduler_list.response != null)
                {
                    // A first page of fewer than 15 items sets page_no to 0, so the next
                    // OnLoadMore asks for page 1 again and skips what is shown. Example: 10 items
                    // give first_page_items_count 10 and page_no 0; 15 or more leave page_no at 1
                    // with nothing to skip.
                    if (scheduler_list.response.Count < 15)
                    {
                        first_page_items_count = scheduler_list.response.Count;
                        page_no = 0;
                     }
                    else
                    {
                        first_page_items_count = 0;
                    }
                    pages = scheduler_list.pagination.pages;
                    Items.AddRange(scheduler_list.response);
                    CalendarView.ItemsSource = Items;
                    LoadingText.IsVisible = false;
                    // The empty-result label follows the total count from pagination, not the size
                    // of this page.
                    if (scheduler_list.pagination.count > 0)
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
                    // A null reply or null list is treated as an expired session, and the page is
                    // replaced by Login.
                    Application.Current.MainPage = new Login();
                    UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15)); 
                }
            }
            
        }
        private void RemoveAttendee(object sender, System.EventArgs e)
        {
            // The button's CommandParameter carries the calendar id; the resulting task is not
            // awaited.
            var calendar_id = ((Button)sender).CommandParameter.ToString();
            RemoveAttendeeFromCalendar(calendar_id);
        }

        private void AddAttendee(object sender, System.EventArgs e)
        {
            var calendar_id = ((Button)sender).CommandParameter.ToString();
            AddAttendeeToCalendar(calendar_id);
        }
        public async Task AddAttendeeToCalendar(string calendar_id)
        {
            
                AttendeeResponse response = await RESTApi.AddAttendee(calendar_id);
            
                // Known message codes map to localized text. An unknown code shows an alert with
                // empty text, and a null or empty message shows none.
                if (response.message != "" && response.message != null)
                {
                    string res = "";
                    switch (response.message)
                    {
                        case "attendee_added":
                            res = AppResources.AttendeeAdded;
                            break;
                        case "attendee_added_with_warning":
                            res = AppResources.AttendeeAddedWarning;
                            break;
                        case "attendee_no_seat":
                            res = AppResources.HasSeatWarning;
                            break;
                        case "error_attendee":
                            res = AppResources.AddAttendeesErrorMessage;
                            break;
                        case "calendar_not_found":
                            res = AppResources.AddAttendeesErrorMessage;
                            break;
                    }

                    // The alert is not awaited, so the list reloads while it is still open; the
                    // reload runs whatever the reply was.
                    DisplayAlert("Info", res, "OK");
                }
                RefreshData(false);
            
        }
        public async Task RemoveAttendeeFromCalendar(string calendar_id)
        {
            // Nothing is sent unless the user confirms, and declining also skips the reload.
            if (await DisplayAlert(AppResources.RemoveReservation, AppResources.RemoveScheduleMessage, AppResources.Yes, AppResources.No))
            {
                AttendeeResponse response = await RESTApi.RemoveAttendee(calendar_id);

                if (response.message != "" && response.message != null)
                {
                    string res = "";
                    switch (response.message)
                    {
                        case "attendee_removed":
                            res = AppResources.AttendeeRemoved;
                            break;
                        case "calendar_not_found":
                            res = AppResources.RemoveAttendeesErrorMessage;
                            break;
                    }

                    DisplayAlert("Info", res, "OK");
                }
                RefreshData(false);
            }
           
        }

        private async void ResourcePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
            pages = 1;
            page_no = 1;
            // The id is found by matching the selected name against the dictionary values; paging
            // was reset above before any refresh.
            resource_id = gym_resources_list.FirstOrDefault(x => x.Value == selectedItem  ).Key.ToString();
            if (!onInitialize)
            {
                RefreshData(true);
            }
            // The choice is stored so the next visit opens on the same resource; the flag above
            // is read before this await, while the selection made during setup still holds it.
            await SecureStorage.SetAsync("resource_id", resource_id);
        }

        private async void ShowQrCode(object sender, EventArgs e)
        {
            string url = ((Button)sender).CommandParameter.ToString();
            
            PopUp commonPopup;
            // The popup gets the button's CommandParameter text, and its scale animation brings it
            // in from the right and takes it out to the left.
            commonPopup = new PopUp(url, false, false, 0);
            ScaleAnimation animation = new ScaleAnimation();
            animation.PositionIn = MoveAnimationOptions.Right;
            animation.PositionOut = MoveAnimationOptions.Left;
            commonPopup.Animation = animation;
            await PopupNavigation.PushAsync(commonPopup, true);
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            
            pages = 1;
            page_no = 1;
            // A null selection matches no name, so the key defaults to 0, the all-resources entry.
            // This handler has no onInitialize check, so every date change, including those from
            // the day buttons, refreshes.
            resource_id = gym_resources_list.FirstOrDefault(x => x.Value == ResourcePicker.SelectedItem?.ToString()).Key.ToString();
            RefreshData(true);
        }

        private void TimePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Time trigger a refresh. Other property notifications from the picker
            // are ignored, and so is the default time the constructor sets before any resource
            // is selected.
            if (e.PropertyName == "Time" && !onInitialize)
            {
                pages = 1;
                page_no = 1;
                resource_id = gym_resources_list.FirstOrDefault(x => x.Value == ResourcePicker.SelectedItem?.ToString()).Key.ToString();
                RefreshData(true);
            }
           
        }

        private async void ZoomUrlClick(object sender, EventArgs e)
        {
            string url = ((Button)sender).CommandParameter.ToString();
            // Any exception from opening the link is caught and ignored, so the user sees nothing.
            try
            {
               await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                
            }
            
        }

        private async void Show_Details_Clicked(object sender, EventArgs e)
        {
            string details = ((Button)sender).CommandParameter.ToString();
            // An empty details text shows no alert.
            if (details != "")
            {
                await DisplayAlert(AppResources.Details, details, "Ok");
            }
            
        }

        private void NextDayScheduler(object sender, EventArgs e)
        {
            // Setting Date raises DateSelected, so DatePicker_DateSelected reloads the list for
            // the new day.
            DatePicker.Date = DatePicker.Date.AddDays(1);
        }

        private void PreviousDayScheduler(object sender, EventArgs e)
        {
            DatePicker.Date = DatePicker.Date.Subtract(TimeSpan.FromDays(1));
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker brings up its selection list, so tapping this area works like
            // tapping the picker.
            ResourcePicker.Focus();
        }
    }
}
