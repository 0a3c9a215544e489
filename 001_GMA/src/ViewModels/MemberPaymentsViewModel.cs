/*
 * Loads member payments page by page from RESTApi into an infinite-scroll collection for a bound
 * view. It also records whether the dashboard reports recurrent payments. The constructor starts
 * DownloadDataAsync without awaiting it, and that method first reads the dashboard and then
 * fetches page 1, the total page count and NoResults. OnLoadMore advances page_no and fetches each
 * later page until OnCanLoadMore sees page_no reach pages. A null payment list on any page shows
 * the login page with a session-expired toast.
 */
using Acr.UserDialogs;
using GMA.Api;
using GMA.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GMA.Resources;

namespace GMA.ViewModels
{
    public class MemberPaymentsViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled with page 1 by DownloadDataAsync, then extended in place by the OnLoadMore
        /// callback.
        /// </summary>
        public InfiniteScrollCollection<MemberPayment> Items { get; }
        private bool _isBusy;
        private bool _NoResults;
        private bool _hasRecurrentPayment = false;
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
        /// Reflects the dashboard's has_recurrent_payments value, which is read once per first-page
        /// download.
        /// </summary>
        public bool HasRecurrentPayment
        {
            get { return _hasRecurrentPayment; }
            set
            {
                _hasRecurrentPayment = value;
                OnPropertyChanged("HasRecurrentPayment");
            }
        }
        /// <summary>
        /// Holds the last page requested. It starts at 1 because DownloadDataAsync loads page 1.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// The value 1 keeps OnCanLoadMore false until the first response replaces it.
        /// </summary>
        public int pages = 1;

        public MemberPaymentsViewModel()
        {
            Items = new InfiniteScrollCollection<MemberPayment>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsBusy = true;
                    // Incremented before the request, so the first scroll load asks for page 2.
                    page_no++;
                    MemberPaymentList listPost = await RESTApi.GetMemberPayments(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<MemberPayment>();
                    }
                    List<MemberPayment> posts = new List<MemberPayment>(listPost.response);
                    IsBusy = false;
                    return posts;
                },
                OnCanLoadMore = () =>
                {
                    // With pages = 2, only page 2 is loaded, after which page_no equals pages and
                    // loading ends.
                    return page_no < pages;
                }
            };
            // Not awaited: the constructor returns while both requests are still pending.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            // The dashboard is awaited before the payment list, so IsBusy stays true across both
            // requests. A null dashboard only leaves the flag false and does not count as an
            // expired session.
            Dashboard dashboard = await RESTApi.GetDashboard();
            HasRecurrentPayment = dashboard != null && dashboard.has_recurrent_payments;

            // Page 1 is requested explicitly, independent of page_no.
            MemberPaymentList listPost = await RESTApi.GetMemberPayments(1);
            if (listPost != null && listPost.response != null)
            {
                // Only this first response sets pages.
                pages = listPost.pagination.pages;
                List<MemberPayment> posts = new List<MemberPayment>(listPost.response);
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
