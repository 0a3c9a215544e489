using Xamarin.Forms;

namespace GMA.Views
{
    public partial class UserProfile : ContentPage
    {
    }
}
