/*
 * Loads memberships page by page from RESTApi into an infinite-scroll collection that a view binds
 * to. The constructor starts DownloadDataAsync without awaiting it, and that method fetches page
 * 1, keeps the total page count and sets NoResults. OnLoadMore advances page_no and fetches each
 * later page, while OnCanLoadMore allows loading only while page_no is below pages. A null result
 * on any page shows the login page with a session-expired toast.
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
    public class MembershipViewModel : BaseViewModel
    {
        /// <summary>
        /// Getter-only, so the bound collection is never replaced. Page 1 and every later page are
        /// appended to it.
        /// </summary>
        public InfiniteScrollCollection<Membership> Items { get; }
    private bool _isBusy;
        private bool _NoResults;
        /// <summary>
        /// True while a request runs. The setter raises a change notification under the literal
        /// property name.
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
        /// <summary>
        /// Set only after page 1 arrives, and true when that page holds no memberships.
        /// </summary>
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
        /// first load fetches page 2.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// Until page 1 sets the real count, this 1 keeps OnCanLoadMore false.
        /// </summary>
        public int pages = 1;

        public MembershipViewModel()
        {
            Items = new InfiniteScrollCollection<Membership>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsBusy = true;
                    page_no++;
                    MembershipList listPost = await RESTApi.GetMemberships(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<Membership>();
                    }
                    List<Membership> posts = new List<Membership>(listPost.response);
                    IsBusy = false;
                    return posts;
                },
                OnCanLoadMore = () =>
                {
                    // Example: pages = 3 lets pages 2 and 3 load, then loading stops.
                    return page_no < pages;
                }
            };

            // Not awaited, so Items is empty when the constructor returns.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            MembershipList listPost = await RESTApi.GetMemberships(1);
            if (listPost != null && listPost.response != null)
            {
                // Later pages do not update the count; only this first response does.
                pages = listPost.pagination.pages;
                List<Membership> posts = new List<Membership>(listPost.response);
                Items.AddRange(posts);
                // IsBusy is cleared here before NoResults is set, and the view gets a separate
                // notification for each.
                IsBusy = false;
                if (posts.Count > 0)
                {
                    NoResults = false;
                }
                else
                {
                    NoResults = true;
                }
            }
            else
            {
                Application.Current.MainPage = new Views.Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }
        }
    }
}
