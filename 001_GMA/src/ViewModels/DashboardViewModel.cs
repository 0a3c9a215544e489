using Acr.UserDialogs;
using GMA.Api;
using GMA.Models;
using GMA.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GMA.ViewModels
{
    /// <summary>
    /// The home page's dashboard: the member's figures and the flags that decide which tiles the
    /// page shows, loaded once when the view model is built.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        private bool _isBusy;
        private Dashboard _dashboard;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        public Dashboard Dashboard
        {
            get { return _dashboard; }
            set
            {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
                OnPropertyChanged("HasFacebookUrl");
            }
        }
        /// <summary>
        /// The Facebook tile shows only when the dashboard carries a link.
        /// </summary>
        public bool HasFacebookUrl
        {
            get { return !string.IsNullOrEmpty(_dashboard?.facebook_url); }
        }

        public DashboardViewModel()
        {
            // Not awaited, so the constructor returns before the dashboard arrives and bindings
            // update through property change notifications.
            DownloadDataAsync();
        }

        async Task DownloadDataAsync()
        {
            IsBusy = true;

            Dashboard dashboard = await RESTApi.GetDashboard();
            // A null dashboard is treated as an expired session, as in the list view models. The
            // user goes back to login with a 15-second toast.
            if (dashboard != null)
            {
                Dashboard = dashboard;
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
