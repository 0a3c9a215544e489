/*
 * Loads recurrent payments page by page from RESTApi into an infinite-scroll collection for a
 * bound view. The constructor starts DownloadDataAsync without awaiting it, and that method
 * fetches the page held in page_no, which is still 1. It then stores the total page count and sets
 * NoResults. OnLoadMore advances page_no and fetches each later page until OnCanLoadMore sees
 * page_no reach pages. A null result on any page shows the login page with a session-expired
 * toast.
 */
using Acr.UserDialogs;
using GMA.Api;
using GMA.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using GMA.Resources;

namespace GMA.ViewModels
{
    public class RecurrentPaymentsViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled first by DownloadDataAsync and then extended in place by the OnLoadMore callback.
        /// </summary>
        public InfiniteScrollCollection<RecurrentPayment> Items { get; }
        private bool _isBusy;
        private bool _NoResults;
        private bool _hasRecurrentPayment = false;
        /// <summary>
        /// True while a page request is running. The setter notifies the view under the literal
        /// name.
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
        /// True only when the first page returned no recurrent payments.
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
        /// Holds the last page requested. It is 1 when the constructor runs, which makes
        /// DownloadDataAsync fetch page 1.
        /// </summary>
        public int page_no = 1;
        /// <summary>
        /// Keeps OnCanLoadMore false until the first response supplies the real count.
        /// </summary>
        public int pages = 1;

        public RecurrentPaymentsViewModel()
        {
            Items = new InfiniteScrollCollection<RecurrentPayment>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    IsBusy = true;
                    // Incremented before the request, so from 1 the first scroll load fetches page
                    // 2.
                    page_no++;
                    RecurrentPaymentList listPost = await RESTApi.GetRecurrentPayments(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<RecurrentPayment>();
                    }
                    List<RecurrentPayment> recurrentPayments = new List<RecurrentPayment>(listPost.response);
                    IsBusy = false;
                    return recurrentPayments;
                },
                OnCanLoadMore = () =>
                {
                    // With pages = 3, scroll loads fetch pages 2 and 3, after which page_no equals
                    // pages and loading ends.
                    return page_no < pages;
                }
            };

            // Not awaited, so the constructor returns before the first page arrives.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            // Requests page_no rather than a literal 1. This method is called only from the
            // constructor, where page_no is still 1.
            RecurrentPaymentList listPost = await RESTApi.GetRecurrentPayments(page_no);
            // A null list or null response is taken as an expired session. The user returns to
            // login with a 15-second toast.
            if (listPost == null || listPost.response == null)
            {
                Application.Current.MainPage = new Views.Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                return;
            }
            List<RecurrentPayment> recurrentPayments = new List<RecurrentPayment>(listPost.response);
            // Only this first-page response sets pages; scroll loads never change it.
            pages = listPost.pagination.pages;
            Items.AddRange(recurrentPayments);
            if (recurrentPayments.Count > 0)
            {
                NoResults = false;
            }
            else
            {
                NoResults = true;
            }
            // On the success path IsBusy is cleared last, after Items and NoResults are updated.
            IsBusy = false;
        }
    }
}
