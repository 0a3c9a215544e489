/*
 * Shows a list of measurements through a view model the page creates and binds itself. When the
 * page appears, it loads items only if the list is still empty. Tapping a card pops up an alert
 * listing that measurement's values.
 */
using System;
using System.Linq;
using GMA.Controls;
using GMA.Helpers;
using GMA.Models;
using GMA.Resources;
using GMA.ViewModels;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Measurements : ContentPage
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
            // Loading only when the list is empty stops a reload each time the user returns to
            // this page.
            if (this.viewModel.Items.Count == 0)
                this.viewModel.LoadItemsCommand.Execute(true);
        }

        /// <summary>
        /// Opens the tapped card's measurement as an alert listing each of its values by name.
        /// </summary>
        private async void openMeasurement(object sender, EventArgs e)
        {
            // The cast throws if this handler is ever attached to a sender that is not a
            // MeasurementCell.
            Measurement measurement = ((MeasurementCell)sender).Measurement;
            // Reflection gives one "Name: value" line per public property; a null value ends in an
            // empty text.
            string details = string.Join("\n", typeof(Measurement).GetProperties().Select(p => p.Name + ": " + p.GetValue(measurement)));
            await DisplayAlert(AppResources.Details, details, "Ok");
        }
    }
}
