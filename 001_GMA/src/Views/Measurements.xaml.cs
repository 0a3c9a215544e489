using GMA.ViewModels;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Measurements : ContentPage
    {
        public Measurements()
        {
            InitializeComponent();
            // Each new page gets its own view model, so no state is shared between instances.
            BindingContext = new MeasurementsViewModel();
        }
    }
}
