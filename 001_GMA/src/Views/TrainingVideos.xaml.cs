/*
 * Shows a paged list of training videos for the category passed in the tvc_id query parameter, and
 * opens a player page when one is tapped. RefreshData fetches page 1 and resets the shared page_no
 * and pages counters. The collection's OnLoadMore then fetches later pages one at a time until
 * page_no reaches pages. OnAppearing refreshes only when the category differs from the one last
 * saved in secure storage. Both load paths send the user to the login page when the response or
 * its list is null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GMA.Api;
using GMA.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace GMA.Views
{
    [QueryProperty(nameof(TrainingVideoCategoryId), "tvc_id")]
    public partial class TrainingVideos : ContentPage
    {
        string tvc_id = "";
        public bool isBusy;
        public InfiniteScrollCollection<TrainingVideo> Items { get; }
        /// <summary>
        /// Last page fetched. It starts at 1 because RefreshData loads page 1 directly.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// Total page count from the latest response. It stays 1 until a response arrives, so
        /// OnCanLoadMore is false before any load.
        /// </summary>
        public int pages = 1;
        public string TrainingVideoCategoryId
        {
            get
            {
                return tvc_id;
            }

            set
            {
                // A null value becomes empty before unescaping, so "a%20b" is stored as "a b".
                tvc_id = Uri.UnescapeDataString(value ?? string.Empty);
            }
        }
        public TrainingVideos()
        {
            InitializeComponent();

            LoadingText.IsVisible = true;

            Routing.RegisterRoute("playvideo", typeof(PlayVideo));

            TrainingVideoView.RefreshCommand = new Command(async () =>
            {
                await RefreshData();
                // Runs after RefreshData returns on either path, so the spinner stops even when
                // the session has expired.
                TrainingVideoView.IsRefreshing = false;

            });

            Items = new InfiniteScrollCollection<TrainingVideo>
            {
                OnLoadMore = async () =>
                {
                    FooterLoader.IsEnabled = true;
                    FooterLoader.IsRunning = true;
                    FooterLoader.IsVisible = true;
                    // load the next page   
                    page_no++;

                    // page_no has already been advanced, so right after a refresh the first call
                    // asks for page 2.
                    var items = await RESTApi.GetTrainingVideos(tvc_id, page_no.ToString());
                    // A null result or null list is an expired session, as on the first page.
                    if (items == null || items.response == null)
                    {
                        Application.Current.MainPage = new Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(GMA.Resources.AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        // Returning an empty list adds nothing to Items.
                        return new List<TrainingVideo>();
                    }
                    var items_new = new List<TrainingVideo>(items.response);
                    // The count is refreshed from every page, so OnCanLoadMore follows the
                    // server's latest total.
                    pages = items.pagination.pages;
                    FooterLoader.IsEnabled = false;
                    FooterLoader.IsRunning = false;
                    FooterLoader.IsVisible = false;

                    return items_new;
                },

                OnCanLoadMore = () =>
                {
                    // return true as long as there are more items on server            
                    return page_no < pages;
                }
            };




        }



        public async Task RefreshData()
        {
            Items.Clear();
            NoResult.IsVisible = false;
            // Resetting before the fetch makes the next OnLoadMore request page 2 again.
            page_no = 1;

            var items = await RESTApi.GetTrainingVideos(TrainingVideoCategoryId, "1");
            // A null result or null list is treated as an expired session and sends the user to
            // sign-in.
            if (items == null || items.response == null)
            {
                Application.Current.MainPage = new Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(GMA.Resources.AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                return;
            }
            pages = items.pagination.pages;

            Items.AddRange(items.response);

            TrainingVideoView.ItemsSource = Items;

            LoadingText.IsVisible = false;
            if (items.response.Count > 0)
            {
                NoResult.IsVisible = false;
            }
            else
            {
                NoResult.IsVisible = true;
            }
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The URL comes from the CommandParameter of the tapped Frame's first gesture
            // recognizer, so the item layout must set it there.
            string url = ((TapGestureRecognizer)((Frame)sender).GestureRecognizers[0]).CommandParameter.ToString();


            var title = "Video";
            await NavigateToPageAsync(url, title);
        }

        async Task NavigateToPageAsync(string url, string title)
        {

            await Navigation.PushAsync(new PlayVideo(url, title));
        }


        protected override async void OnAppearing()
        {
            // GetAsync yields null for a missing key, which never equals the property's non-null
            // value, so the first visit always loads. Coming back to the same category keeps the
            // current list.
            if (await SecureStorage.GetAsync("TrainingVideoCategoryId") != TrainingVideoCategoryId)
            {

                await SecureStorage.SetAsync("TrainingVideoCategoryId", TrainingVideoCategoryId);

                RefreshData();
            }

        }

    }
}
