using GMA.Helpers;
using GMA.Models;
using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Measurements: ContentPage
    {
        readonly MeasurementsViewModel viewModel;

        public Measurements()
        {
            InitializeComponent();

            this.viewModel = new MeasurementsViewModel();
            BindingContext = this.viewModel;
        }
        protected override void OnAppearing()
        {
            // Loads only when the list is empty, so returning to this page keeps loaded entries;
            // later pages come from the list's infinite-scroll behavior.
            if (this.viewModel.Items.Count == 0)
                this.viewModel.LoadItemsCommand.Execute(true);
        }
    }
}
