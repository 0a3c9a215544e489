using GMA.Convertors;
using GMA.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySchedules : ContentPage
    {
        #region Declarations

        DateTime SelectedDate = DateTime.Now;

        #endregion

        #region Constructors

        public MySchedules()
        {
            InitializeComponent();

            this.Title = AppResources.MySchedules;
        }
        #endregion

        #region Layout

        /// <summary>
        /// Builds the whole page in code and assigns LoadingText, NoResult and CalendarView, so it
        /// must run before anything uses those fields.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "schedulerBorderColorConverter", new SchedulerBorderColorConverter() }
            };

            Visual = VisualMarker.Material;
            BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
            Title = AppResources.MySchedules;

            var content = new StackLayout();

            var header = new Grid
            {
                HeightRequest = 370d,
                BackgroundColor = (Color)Application.Current.Resources["Primary"]
            };
            header.Children.Add(new Image
            {
                Source = "my_schedules.jpg",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            });
            content.Children.Add(header);

            var personalTrainingButton = new Button
            {
                BackgroundColor = (Color)Application.Current.Resources["Accent"],
                Text = AppResources.PersonalTraining,
                Margin = new Thickness(5d)
            };
            personalTrainingButton.Clicked += PT_button_Clicked;
            content.Children.Add(personalTrainingButton);

            LoadingText = new Label
            {
                Text = AppResources.Loading,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label))
            };
            content.Children.Add(LoadingText);

            NoResult = new Label
            {
                Text = AppResources.NoResult,
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["Accent"],
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label))
            };
            content.Children.Add(NoResult);

            CalendarView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"],
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            CalendarView.Behaviors.Add(new InfiniteScrollBehavior());
            CalendarView.ItemTemplate = new DataTemplate(LoadDataTemplate);

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(VisualElement.IsEnabledProperty, new Binding("isBusy"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("isBusy"));
            CalendarView.Footer = busyIndicator;
            content.Children.Add(CalendarView);

            Content = content;
        }

        #endregion
    }
}
