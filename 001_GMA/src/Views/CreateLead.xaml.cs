/*
 * Builds a page whose web view, declared in XAML, opens a fixed new-lead web address.
 */
using Xamarin.Forms;

namespace GMA.Views
{
    public partial class CreateLead : ContentPage
    {
        public CreateLead()
        {
            InitializeComponent();
            CreateLeadPage.Source = "https://fitness-club.example/leads/new";
        }
    }
}
