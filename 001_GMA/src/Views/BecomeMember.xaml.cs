/*
 * Loads a web signup form for the given subdomain and shows a busy indicator until a page load
 * completes. The login link and toolbar item both replace the app's root page with a new login
 * page.
 */
using GMA.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BecomeMember : ContentPage
	{
		public BecomeMember(string subdomain)
        {
			InitializeComponent();

			string url = "https://" + subdomain + ".clubhost.example/leads/new?mobile_app=true";
			BecomeMemberView.Source = url;

			ActivityIndicator.IsVisible = true;
			ActivityIndicator.IsRunning = true;
		}

		public void OnNavigating(object sender, WebNavigatingEventArgs e)
		{
		}

		public void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			// The indicator is only turned on in the constructor, so later navigations show no
			// indicator.
			ActivityIndicator.IsVisible = false;
			ActivityIndicator.IsRunning = false;
		}

		private void Login_Tapped(object sender, EventArgs e)
		{
            // Replacing MainPage drops this page and its history instead of pushing Login onto the
            // stack.
            App.Current.MainPage = new NavigationPage(new Login());
		}

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new NavigationPage(new Login());
        }
    }
}
