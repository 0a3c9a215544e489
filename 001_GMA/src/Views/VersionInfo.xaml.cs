/*
 * A popup page whose update button opens the app's store listing in an external browser, picking
 * the Google Play page on Android and the Apple App Store page otherwise.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;

namespace GMA.Views
{
    public partial class VersionInfo : PopupPage
    {
        public VersionInfo()
        {
            InitializeComponent();
        }
        private async void UpdateBtn_Clicked(object sender, EventArgs e)
        {
            string link;
            // Every platform other than Android, not only iOS, falls through to the Apple listing.
            if (DeviceInfo.Platform.ToString() == "Android")
            {
                link = "https://play.google.com/store/apps/details?id=com.companyname.gma&hl=en_US&gl=US";
            }
            else
            {
                link = "https://apps.apple.com/us/app/gma-gym-management-app/id1496040256";
            }
            await Browser.OpenAsync(link, BrowserLaunchMode.External);

        }
    }
}
