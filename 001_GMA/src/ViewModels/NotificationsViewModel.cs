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
    /// <summary>
    /// Notification list shown page by page: page 1 loads when the view model is built and on
    /// pull to refresh, later pages load as the user scrolls.
    /// </summary>
    public class NotificationsViewModel : BaseViewModel
    {
        public InfiniteScrollCollection<Notification> Items { get; }
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public Command RefreshCommand { get; }
        public int page_no = 1;
        public int pages = 1;

        public NotificationsViewModel()
        {
            Items = new InfiniteScrollCollection<Notification>()
            {
                OnLoadMore = async () =>
                {
                    // load the next page
                    // Incremented before the request because page 1 came from DownloadDataAsync,
                    // so the first scroll asks for page 2.
                    page_no++;
                    NotificationList listPost = await RESTApi.GetNotifications(page_no);
                    // A null list or null response is an expired session, as on the first page.
                    if (listPost == null || listPost.response == null)
                    {
                        Application.Current.MainPage = new Views.Login();
                        Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
                        return new List<Notification>();
                    }
                    List<Notification> posts = new List<Notification>(listPost.response);
                    return posts;
                },
                OnCanLoadMore = () =>
                {
                    // pages stays 1 until the first response sets it from its pagination data.
                    return page_no < pages;
                }
            };
            // The RefreshView sets IsRefreshing when pulled and runs this command; it is cleared
            // once page 1 is loaded again.
            RefreshCommand = new Command(async () =>
            {
                page_no = 1;
                Items.Clear();
                await DownloadDataAsync();
                IsRefreshing = false;
            });
            // Not awaited, so the constructor returns before any data arrives and bindings update
            // through property change notifications.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            NotificationList listPost = await RESTApi.GetNotifications(1);
            // A null list or null response is treated as an expired session. The user goes back to
            // login with a 15-second toast.
            if (listPost != null && listPost.response != null)
            {
                pages = listPost.pagination.pages;
                Items.AddRange(listPost.response);
            }
            else
            {
                Application.Current.MainPage = new Views.Login();
                Acr.UserDialogs.UserDialogs.Instance.Toast(AppResources.SessionExpired, TimeSpan.FromSeconds(15));
            }
        }
    }
}
