/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and binds it to a new
 * notifications view model.
 */
using GMA.Helpers;
using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace GMA.Views
{
    public partial class Notifications : ContentPage
    {
        public Notifications()
        {
            InitializeComponent();
            // Each page instance gets its own view model, set after the XAML controls exist.
            BindingContext = new NotificationsViewModel();
        }
    }
}
