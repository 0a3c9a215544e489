/*
 * Shows the user manual in a web view, with a busy indicator that spins from page construction
 * until navigation finishes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class UserManual : ContentPage
        {
              public UserManual()
              {
                   // Must run first, because it creates the web view and indicator from the XAML;
                   // touching them earlier would fail.
                   InitializeComponent();

                 // User manual web view
                  UserManualWebView.Source = "https://help.example/support/solutions/articles/77000547231";

                 // Start Activity Indicator
                  ActivityIndicator.IsVisible = true;
                  ActivityIndicator.IsRunning = true;
              }
              /// <summary>
              /// Navigated is raised on success and on failure, so the spinner also stops after a
              /// load error.
              /// </summary>
              public void OnNavigated(object sender, WebNavigatedEventArgs e)
              {
                 // Stop Activity Indicator
                    ActivityIndicator.IsVisible = false;
                    ActivityIndicator.IsRunning = false;
              }

             public void OnNavigating(object sender, WebNavigatingEventArgs e)
             {
              } 
       }
}
