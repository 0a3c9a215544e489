using GMA.Helpers;
using GMA.Models;
using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GymInfo : ContentPage
    {
        /// <summary>
        /// Code-behind for the page; layout, bindings and the Clicked/ItemTapped handler names live
        /// in GymInfo.xaml.
        /// </summary>
        public GymInfo()
        {
            // Must run first: it builds the XAML tree and assigns named elements such as
            // gym_email.
            InitializeComponent();
        }
    }
}
