/*
 * Shows a paged, pull-to-refresh list of training video categories fetched from the REST API, and
 * opens a category's videos when one is tapped. The constructor registers the route, wires the
 * refresh and infinite-scroll callbacks, then starts loading page 1. RefreshData resets page_no to
 * 1 and refills Items, while OnLoadMore advances page_no and appends later pages until it reaches
 * pages. Both paths take pages from the latest response's pagination.
 */
using GMA.Api;
using GMA.Models;
using GMA.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    public partial class TrainingVideoCatogories : ContentPage
    {
        public bool isBusy;
        public Xamarin.Forms.Extended.InfiniteScrollCollection<TrainingVideoCategory> Items { get; }

        /// <summary>
        /// page_no is the last page requested and pages is the total reported by the server;
        /// OnCanLoadMore compares the two.
        /// </summary>
        public int page_no = 1;
        public int pages = 1;


        public TrainingVideoCatogories()
        {
            InitializeComponent();
            // The route name must match the one GoToAsync uses in NavigateToPageAsync.
            Routing.RegisterRoute("trainig_videos", typeof(TrainingVideos));


            TrainingVideoCategoryView.RefreshCommand = new Command(async () =>
            {
                await RefreshData();
                // The pull-to-refresh spinner is cleared only after RefreshData has finished.
                TrainingVideoCategoryView.IsRefreshing = false;
            });

            Items = new Xamarin.Forms.Extended.InfiniteScrollCollection<TrainingVideoCategory>
            {
                OnLoadMore = async () =>
                {
                    FooterLoader.IsEnabled = true;
                    FooterLoader.IsRunning = true;
                    FooterLoader.IsVisible = true;

                    page_no++;
                    TrainingVideoCategoryList page_Data = await RESTApi.GetTrainingVideoCategories(page_no.ToString());
                    // A null result or null list is an expired session, as on the first page.
                    if (page_Data == null || page_Data.response == null)
                    {
                        Application.Current.MainPage = new Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<TrainingVideoCategory>();
                    }
                    // The returned list is appended to Items by the collection, after the pages
                    // already shown.
                    var items = new List<TrainingVideoCategory>(page_Data.response);
                    pages = page_Data.pagination.pages;

                    FooterLoader.IsEnabled = false;
                    FooterLoader.IsRunning = false;
                    FooterLoader.IsVisible = false;

                    return items;
                },
                OnCanLoadMore = () =>
                {
                    // Paging continues while page_no < pages; page_no is incremented before each
                    // fetch, so with pages = 3, pages 2 and 3 are requested and then loading stops
                    // at page_no 3.
                    return page_no < pages;
                }
            };

            // This call is not awaited, so the constructor returns before page 1 arrives and
            // LoadingText stays visible until then.
            RefreshData();
        }

        public async Task RefreshData()
        {
            Items.Clear();
            // Resetting to 1 here makes the next scroll load page 2 again after a refresh.
            page_no = 1;
            NoResult.IsVisible = false;
            TrainingVideoCategoryList DataPage1 = await RESTApi.GetTrainingVideoCategories("1"); // Page 1
            if (DataPage1 != null && DataPage1.response != null)
            {
                pages = DataPage1.pagination.pages;
                Items.AddRange(DataPage1.response);
                // ItemsSource is set only after a successful first load.
                TrainingVideoCategoryView.ItemsSource = Items;
                LoadingText.IsVisible = false;
                if (DataPage1.response.Count > 0)
                {
                    NoResult.IsVisible = false;
                }
                else
                {
                    // An empty first page shows the NoResult message instead of the list.
                    NoResult.IsVisible = true;
                }
            }
            else
            {
                Application.Current.MainPage = new Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The category id comes from the CommandParameter of the first gesture recognizer on
            // the tapped Frame.
            var id = ((sender as Frame).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter.ToString();
            await NavigateToPageAsync(id);
        }

        private async Task NavigateToPageAsync(string tvc_id)
        {
            await Shell.Current.GoToAsync("trainig_videos?tvc_id=" + tvc_id);
            // The flyout is closed only after navigation completes.
            Shell.Current.FlyoutIsPresented = false;
        }

        protected async override void OnAppearing()
        {
            // The stored category id is removed each time the page appears.
            SecureStorage.Remove("TrainingVideoCategoryId");
        }

    }
}
