/*
 * Loads check-ins page by page from RESTApi into an infinite-scroll collection that a view binds
 * to. The constructor starts DownloadDataAsync without awaiting it, and that method fetches page
 * 1, stores the total page count in pages and sets NoResults. Later pages come from OnLoadMore,
 * which advances page_no first, and OnCanLoadMore stops loading once page_no reaches pages. A null
 * result on any page shows the login page with a session-expired toast.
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
    public class CheckInsViewModel : BaseViewModel
    {
        /// <summary>
        /// The same instance for the view model's whole life: DownloadDataAsync fills it with page
        /// 1, then the collection's own OnLoadMore callback appends to it.
        /// </summary>
        public InfiniteScrollCollection<CheckIn> Items { get; }
        private bool _isBusy;
        private bool _NoResults;
        /// <summary>
        /// True while a page request is in flight. The setter notifies under the literal name, so
        /// renaming the property means changing the string too.
        /// </summary>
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
        /// Holds the last page requested. It starts at 1 because DownloadDataAsync fetches page 1.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// The initial 1 keeps OnCanLoadMore false until page 1 has set the real count.
        /// </summary>
        public int pages = 1;

        public CheckInsViewModel()
        {
            Items = new InfiniteScrollCollection<CheckIn>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsBusy = true;
                    page_no++;
                    CheckInList listPost = await RESTApi.GetCheckIns(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<CheckIn>();
                    }
                    List<CheckIn> posts = new List<CheckIn>(listPost.response);
                    IsBusy = false;
                    return posts;
                },
                OnCanLoadMore = () =>
                {
                    // With pages = 3, loads fetch pages 2 and 3, after which page_no equals pages
                    // and scrolling stops.
                    return page_no < pages;
                }
            };
            // Not awaited, so the constructor returns with Items still empty and page 1 arrives
            // later.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            CheckInList listPost = await RESTApi.GetCheckIns(1);
            if (listPost != null && listPost.response != null)
            {
                // Only the first response sets pages, and later pages never update it.
                pages = listPost.pagination.pages;
                List<CheckIn> posts = new List<CheckIn>(listPost.response);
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
