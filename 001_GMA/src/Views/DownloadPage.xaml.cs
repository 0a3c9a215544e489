/*
 * Hosts a web view that loads a caller-supplied URL, then hides the loading spinner when
 * navigation finishes.
 */
using Xamarin.Forms;

namespace GMA.Views
{
    public partial class DownloadPage : ContentPage
    {
        public DownloadPage(string url)
        {
            // InitializeComponent must run first, since it creates the named controls used below.
            InitializeComponent();
            DownloadPageView.Source = url;
        }

        public void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// The navigation result is not checked, so the spinner also stops after a failed load.
        /// </summary>
        public void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            ActivityIndicator.IsVisible = false;
            ActivityIndicator.IsRunning = false;
        }
    }
}
