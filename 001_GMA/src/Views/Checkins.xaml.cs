/*
 * Code-behind for a compiled XAML page that builds its controls and binds them to a
 * CheckInsViewModel.
 */
using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checkins : ContentPage
    {
        public Checkins()
        {
            InitializeComponent();
            // Each page instance gets its own new view model, which the controls created above
            // inherit for their bindings.
            BindingContext = new CheckInsViewModel();
        }
    }
}
