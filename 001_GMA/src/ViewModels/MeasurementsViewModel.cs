/*
 * Loads measurements page by page from RESTApi into an infinite-scroll collection for a bound
 * view, and also offers a refresh command. The constructor starts DownloadDataAsync without
 * awaiting it, and that method fetches page 1, records the total page count and sets NoResults.
 * OnLoadMore then fetches each later page by advancing page_no, until OnCanLoadMore sees page_no
 * reach pages. LoadItemsCommand resets page_no, clears Items and reruns the first-page download. A
 * null API result on any path shows the login page with a session-expired toast.
 */
using Acr.UserDialogs;
using GMA.Api;
using GMA.Models;
using GMA.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace GMA.ViewModels
{
    public class MeasurementsViewModel : BaseViewModel
    {
        /// <summary>
        /// A single collection that both the scroll callbacks and LoadItemsCommand work on in
        /// place.
        /// </summary>
        public InfiniteScrollCollection<Measurement> Items { get; }
        private bool _isBusy;
        private bool _NoResults;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        public bool NoResults
        {
            get { return _NoResults; }
            set
            {
                _NoResults = value;
                OnPropertyChanged("NoResults");
            }
        }
        /// <summary>
        /// Holds the last page requested. It is incremented before each scroll load, so from 1 the
        /// first load asks for page 2.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// Stays at 1 until page 1 arrives, so no scroll load can start before the real count is
        /// known.
        /// </summary>
        public int pages = 1;
        /// <summary>
        /// A refresh action for the view. It is created once in the constructor and reuses the same
        /// Items collection.
        /// </summary>
        public Command LoadItemsCommand { get; }

        public MeasurementsViewModel()
        {
            Items = new InfiniteScrollCollection<Measurement>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsBusy = true;
                    page_no++;
                    MeasurementList listPost = await RESTApi.GetMeasurements(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<Measurement>();
                    }
                    List<Measurement> posts = new List<Measurement>(listPost.response);
                    IsBusy = false;
                    return posts;
                },
                OnCanLoadMore = () =>
                {
                    // Example: pages = 4 allows loads of pages 2, 3 and 4, then stops.
                    return page_no < pages;
                }
            };
            // Reloads from page 1; a load already running (IsBusy) is left to finish instead.
            LoadItemsCommand = new Command(async () =>
            {
                if (IsBusy)
                    return;
                // Reset before the reload so the next scroll load after a refresh asks for page 2
                // again.
                page_no = 1;
                // Cleared first so DownloadDataAsync's AddRange does not append page 1 below the
                // old rows.
                Items.Clear();
                await DownloadDataAsync();
            });
            // Not awaited, so the constructor returns before any data is present.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            // Always page 1, whatever page_no holds.
            MeasurementList listPost = await RESTApi.GetMeasurements(1);
            if (listPost != null && listPost.response != null)
            {
                // Refreshed on every first-page load, including those from LoadItemsCommand.
                pages = listPost.pagination.pages;
                List<Measurement> posts = new List<Measurement>(listPost.response);
                Items.AddRange(posts);
                if (posts.Count > 0)
                {
                    NoResults = false;
                }
                else
                {
                    NoResults = true;
                }
                IsBusy = false;
            }
            else
            {
                Application.Current.MainPage = new Views.Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }
        }
    }
}
