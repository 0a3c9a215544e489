/*
 * Shows the signed-in user's name and QR code list from the profile API, and opens a popup for a
 * chosen code. The profile is loaded when the page is built, after each popup closes and on
 * pull-to-refresh, and a missing profile sends the user to Login. Three profile values are kept in
 * fields and passed to each popup. Screen brightness is raised on appearing and the saved value is
 * restored on disappearing.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.Api;
using GMA.Helpers;
using GMA.Models;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;


namespace GMA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QrCode : ContentPage
	{
		/// <summary>
		/// Static, so every instance shares it; OnAppearing overwrites it each time and
		/// OnDisappearing writes it back.
		/// </summary>
		public static float initialBrightness;	
		public bool set_timer_on_qr;
		public bool has_associated_account;
		public int account_id;

		public QrCode()
		{
			InitializeComponent();
			// Not awaited, so the page shows before the profile arrives, and until then the fields
			// stay false and zero.
			GetMyProfile();
		}

		async Task GetMyProfile()
		{
			var data = await RESTApi.GetMyProfile();
			if (data != null)
			{
				set_timer_on_qr = data.set_timer_on_qr;
				has_associated_account = data.has_associated_account;
				account_id = data.account_id;
			}
			// A profile with no first name is handled like a null one, even though the three
			// fields above were already updated from it.
			if (data != null && data.first_name != null)
			{
				name.Text = data.first_name + " " + data.last_name;
				qr_code_list.ItemsSource = data.qr_code_lists;
			}
			else
			{
				Application.Current.MainPage = new Login();
				UserDialogs.Instance.Toast(GMA.Resources.AppResources.SessionExpired, TimeSpan.FromSeconds(15));
			}
		}

		private async void ShowQrCode(object sender, EventArgs e)
		{		
			// The tapped button's CommandParameter supplies the code string given to the popup.
			var popup = new PopUp(((Button)sender).CommandParameter.ToString(), set_timer_on_qr, has_associated_account, account_id);
			popup.Animation = new ScaleAnimation
			{
				PositionIn = MoveAnimationOptions.Right, PositionOut = MoveAnimationOptions.Left
			};
			await PopupNavigation.PushAsync(popup);
			// The handler is added on every tap and removes itself when the popup closes, so each
			// close reloads the profile once.
			PopupNavigation.Instance.Popped += Instance_Popped;		
		}

		void Instance_Popped(object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e)
		{
			PopupNavigation.Instance.Popped -= Instance_Popped;
			GetMyProfile();
		}

		protected async void ListItems_Refreshing(object sender, EventArgs e)
		{
			var data = await RESTApi.GetMyProfile();
			// A null profile is an expired session, as in GetMyProfile.
			if (data == null)
			{
				Application.Current.MainPage = new Login();
				UserDialogs.Instance.Toast(GMA.Resources.AppResources.SessionExpired, TimeSpan.FromSeconds(15));
				return;
			}
			name.Text = data.first_name + " " + data.last_name;
			qr_code_list.ItemsSource = data.qr_code_lists;
			// Only reached on success, because the Login path returns before the spinner is
			// cleared.
			qr_code_list.IsRefreshing = false;
		}

		protected override void OnAppearing()
		{
			var brightnessService = DependencyService.Get<IBrightnessService>();
			initialBrightness = brightnessService.GetBrightness();
			if (Device.RuntimePlatform == Device.iOS)
			{
				if (initialBrightness < 0.5)
				{
					brightnessService.SetBrightness(0.5f);
				}
			}
			else if (Device.RuntimePlatform == Device.Android)
			{
				if (initialBrightness < 98f)
				{
					brightnessService.SetBrightness(0.5f);
				}
			}
		}

		protected override void OnDisappearing()
		{
			var brightnessService = DependencyService.Get<IBrightnessService>();
			brightnessService.SetBrightness(initialBrightness);
		}
	}
}
