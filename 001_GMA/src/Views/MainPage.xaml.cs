/*
 * Dashboard page: the constructor registers Shell route names for the other pages, sets a
 * DashboardViewModel, checks for a stored auth token and shows a random header image with version
 * and build text. Tap and click handlers mostly navigate through NavigateToPageAsync using those
 * route names; the payment button pushes a modal page, and other handlers open the system browser.
 * Each time the page appears it replaces the view model, checks the token again, re-rolls the
 * image and compares the installed build with the versions the server reports, showing a popup
 * when the build is older.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.Views;
using GMA.Helpers;
using GMA.Models;
using GMA.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Track must run before CurrentVersion and CurrentBuild are read below, since
            // Xamarin.Essentials builds its version history from this call.
            VersionTracking.Track();
            InitializeComponent();
            // Each route string must match, character for character, the string later passed to
            // NavigateToPageAsync, or GoToAsync cannot resolve the page.
            Routing.RegisterRoute("memberships", typeof(Memberships));
            Routing.RegisterRoute("checkins", typeof(Checkins));
            Routing.RegisterRoute("member_payments", typeof(MemberPayments));
            Routing.RegisterRoute("measurements", typeof(Measurements));
            Routing.RegisterRoute("qr_code", typeof(QrCode));
            Routing.RegisterRoute("schedulers", typeof(Schedulers));
            Routing.RegisterRoute("payments", typeof(NewPayment));
            Routing.RegisterRoute("myschedules", typeof(MySchedules));
            Routing.RegisterRoute("trainig_video_categories", typeof(TrainingVideoCatogories));
            Routing.RegisterRoute("notifications", typeof(Notifications));
            Routing.RegisterRoute("gymInfo", typeof(GymInfo));

            this.BindingContext = new DashboardViewModel();
            GetToken();

            Random r = new Random();
            // The upper bound of Next is exclusive, so the value is 1 to 6, selecting
            // main_page_1.jpeg through main_page_6.jpeg.
            int randomNumber = r.Next(1, 7);
            main_page_img.Source = string.Format("main_page_{0}.jpeg", randomNumber.ToString());

            build_vers.Text = "Vers: "+VersionTracking.CurrentVersion+" | Build: "+ VersionTracking.CurrentBuild;
        }

      

        private async void Measurements_Tapped(object sender, EventArgs e)
        {
            await NavigateToPageAsync("measurements");

        }
        private async void Checkins_Tapped(object sender, EventArgs e)
        {
            await NavigateToPageAsync("checkins");
        }
        private async void Memberships_Tapped(object sender, EventArgs e)
        {
            await NavigateToPageAsync("memberships");
        }
        private async void MemberPayments_Tapped(object sender, EventArgs e)
        {
            await NavigateToPageAsync("member_payments");
        }
        private async void MySchdulesButton_Pressed(object sender, EventArgs e)
        {
            await NavigateToPageAsync("myschedules");
        }

        private async Task NavigateToPageAsync(string page)
        {
            await Shell.Current.GoToAsync(page);
            // The flyout is closed only after the navigation task completes.
            Shell.Current.FlyoutIsPresented = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A new view model replaces the one set in the constructor or on the previous
            // appearance.
            this.BindingContext = new DashboardViewModel();
            GetToken();
            GetAppVersions();

            Random r = new Random();
            int randomNumber = r.Next(1, 7);
            main_page_img.Source = string.Format("main_page_{0}.jpeg", randomNumber.ToString());
        }

        protected override async void OnDisappearing()
        {

        }

        private async void GoTo_Schedulers_Clicked(object sender, EventArgs e)
        {
            await NavigateToPageAsync("schedulers");

        }

        private async void GoTo_Payment_Clicked(object sender, EventArgs e)
        {
            // The payment page is opened modally inside its own NavigationPage rather than through
            // the "payments" route, and the push is not awaited.
            _ = Navigation.PushModalAsync(new NavigationPage(new NewPayment("")));
        }

        private async void GoTo_QRCode_Clicked(object sender, EventArgs e)
        {
            await NavigateToPageAsync("qr_code");
        }

        private async void GoTo_TrainingVideos_Clicked(object sender, EventArgs e)
        {
            await NavigateToPageAsync("trainig_video_categories");
        }


        public async void GetToken()
        {
            try
            {
                // With no token, the whole application root is replaced by the Login page; any
                // exception is swallowed and the dashboard stays.
                if ((await AuthToken.GetToken()) == null)
                {
                    Application.Current.MainPage = new Login();
                }
            } catch { }
        }

        public async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            //open browser
            await Browser.OpenAsync((((Frame)sender).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter.ToString(),
            BrowserLaunchMode.SystemPreferred);
        }



        public async void GetAppVersions()
        {
           
            double version = 0.0;
            double android_app = 0.0;
            double ios_app = 0.0;
            // The server call sits outside the try block, so only the numeric conversions below
            // are guarded.
            var appVer = await Api.RESTApi.GetAppVersions();

            try
            {
                // Conversions stop at the first failure; values not yet parsed stay 0.0, and a 0.0
                // server value means the comparison below is false for any non-negative build.
                version = Convert.ToDouble(VersionTracking.CurrentBuild.ToString());

                android_app = Convert.ToDouble(appVer.android_app);
                ios_app = Convert.ToDouble(appVer.ios_app);
            }
            catch(Exception)
            {

            }
   
            // && binds tighter than ||, so each platform is compared only with its own value; for
            // example, Android build 41 against android_app 42 shows the popup.
            if (DeviceInfo.Platform.ToString() == "Android" && version < android_app ||
                DeviceInfo.Platform.ToString() == "iOS" && version < ios_app)
            {
                var popupPage = new VersionInfo();
                ScaleAnimation animation = new ScaleAnimation()
                {
                    PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Right,
                    PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Left
                };
                popupPage.Animation = animation;
                await PopupNavigation.Instance.PushAsync(popupPage, true);
            }
        }


        public async void GreenCertificateClicked(object sender, EventArgs e)
        {
            string token = await AuthToken.GetToken();
            // The current token is appended as the access_token query parameter of the opened
            // page.
            await Browser.OpenAsync("https://members.fitclub-hub.example/green_cards?access_token="+token,
                BrowserLaunchMode.SystemPreferred);
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await NavigateToPageAsync("notifications");
        }
        private async void Opening_Hours_Tapped(object sender, EventArgs e)
        {
            await NavigateToPageAsync("gymInfo");
        }
    }

}
