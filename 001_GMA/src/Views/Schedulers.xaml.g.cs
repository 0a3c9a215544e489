using GMA.Convertors;
using GMA.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;

namespace GMA.Views {
    
    public partial class Schedulers : ContentPage {
        
        private void InitializeComponent() {
            SchedulerBorderColorConverter schedulerBorderColorConverter = new SchedulerBorderColorConverter();
            ResourceDictionary schedulers_Resources = new ResourceDictionary();
            Grid header = new Grid();
            StackLayout headerLayout = new StackLayout();
            Frame frame = new Frame();
            StackLayout stackLayout = new StackLayout();
            Label label = new Label();
            ImageButton previousDayBtn = new ImageButton();
            ImageButton nextDayBtn = new ImageButton();
            Xamarin.Forms.DatePicker _DatePicker = new Xamarin.Forms.DatePicker();
            Xamarin.Forms.TimePicker _TimePicker = new Xamarin.Forms.TimePicker();
            Picker _ResourcePicker = new Picker();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            Image resourceArrow = new Image();
            Label loadingText = new Label();
            Label noResult = new Label();
            InfiniteScrollBehavior infiniteScrollBehavior = new InfiniteScrollBehavior();
            DataTemplate schedulersTemplate = new DataTemplate();
            ActivityIndicator footerLoader = new ActivityIndicator();
            ListView calendarView = new ListView(ListViewCachingStrategy.RecycleElement);

            DatePicker = _DatePicker;
            TimePicker = _TimePicker;
            ResourcePicker = _ResourcePicker;
            LoadingText = loadingText;
            NoResult = noResult;
            CalendarView = calendarView;
            FooterLoader = footerLoader;

            this.Resources = schedulers_Resources;
            schedulers_Resources.Add("schedulerBorderColorConverter", schedulerBorderColorConverter);
            this.Visual = VisualMarker.Material;
            this.BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
            this.Title = AppResources.Schedulers;

            frame.Margin = new Thickness(5.0);
            frame.IsClippedToBounds = true;

            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            label.Text = AppResources.StartDate;
            Grid.SetColumnSpan(label, 3);
            label.HeightRequest = 20.0;
            label.Margin = new Thickness(15, 0, 0, 0);
            Grid.SetRow(label, 0);
            label.TextColor = (Color)Application.Current.Resources["Accent"];
            label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            header.Children.Add(label);

            previousDayBtn.BackgroundColor = Color.White;
            previousDayBtn.Source = "arrow_2.png";
            previousDayBtn.WidthRequest = 20.0;
            previousDayBtn.HorizontalOptions = LayoutOptions.Center;
            previousDayBtn.VerticalOptions = LayoutOptions.End;
            previousDayBtn.Clicked += this.PreviousDayScheduler;
            Grid.SetRow(previousDayBtn, 1);
            Grid.SetColumn(previousDayBtn, 0);
            header.Children.Add(previousDayBtn);

            nextDayBtn.BackgroundColor = Color.White;
            nextDayBtn.Source = "arrow_1.png";
            nextDayBtn.WidthRequest = 20.0;
            nextDayBtn.HorizontalOptions = LayoutOptions.Center;
            nextDayBtn.VerticalOptions = LayoutOptions.End;
            nextDayBtn.Clicked += this.NextDayScheduler;
            Grid.SetRow(nextDayBtn, 1);
            Grid.SetColumn(nextDayBtn, 3);
            header.Children.Add(nextDayBtn);

            Grid.SetColumn(_DatePicker, 1);
            Grid.SetRow(_DatePicker, 1);
            _DatePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.DatePicker));
            _DatePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            _DatePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            _DatePicker.DateSelected += this.DatePicker_DateSelected;
            header.Children.Add(_DatePicker);

            Grid.SetColumn(_TimePicker, 2);
            Grid.SetRow(_TimePicker, 1);
            _TimePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.TimePicker));
            _TimePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            _TimePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            _TimePicker.PropertyChanged += this.TimePicker_PropertyChanged;
            header.Children.Add(_TimePicker);

            _ResourcePicker.Visual = VisualMarker.Material;
            Grid.SetRow(_ResourcePicker, 2);
            Grid.SetColumnSpan(_ResourcePicker, 3);
            _ResourcePicker.Title = AppResources.SelectGymResource;
            _ResourcePicker.TitleColor = (Color)Application.Current.Resources["Accent"];
            _ResourcePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            _ResourcePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            _ResourcePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
            _ResourcePicker.HorizontalTextAlignment = TextAlignment.Start;
            _ResourcePicker.SelectedIndexChanged += this.ResourcePicker_SelectedIndexChanged;
            header.Children.Add(_ResourcePicker);

            resourceArrow.Source = "arrow_down.png";
            Grid.SetRow(resourceArrow, 2);
            Grid.SetColumn(resourceArrow, 3);
            resourceArrow.VerticalOptions = LayoutOptions.End;
            resourceArrow.HorizontalOptions = LayoutOptions.Start;
            resourceArrow.WidthRequest = 20.0;
            tapGestureRecognizer.Tapped += this.TapGestureRecognizer_Tapped;
            resourceArrow.GestureRecognizers.Add(tapGestureRecognizer);
            header.Children.Add(resourceArrow);

            headerLayout.Children.Add(header);
            frame.Content = headerLayout;
            stackLayout.Children.Add(frame);

            loadingText.Text = AppResources.Loading;
            loadingText.Margin = new Thickness(0.0, 10.0);
            loadingText.VerticalTextAlignment = TextAlignment.Center;
            loadingText.HorizontalTextAlignment = TextAlignment.Center;
            loadingText.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            stackLayout.Children.Add(loadingText);

            noResult.Text = AppResources.NoResult;
            noResult.Margin = new Thickness(0.0, 10.0);
            noResult.IsVisible = false;
            noResult.VerticalTextAlignment = TextAlignment.Center;
            noResult.HorizontalTextAlignment = TextAlignment.Center;
            noResult.TextColor = (Color)Application.Current.Resources["Accent"];
            noResult.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            stackLayout.Children.Add(noResult);

            calendarView.BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
            calendarView.IsPullToRefreshEnabled = true;
            calendarView.HasUnevenRows = true;
            calendarView.SeparatorVisibility = SeparatorVisibility.None;
            calendarView.Behaviors.Add(infiniteScrollBehavior);
            ScheduleItemTemplate schedulersTemplateLoader = new ScheduleItemTemplate();
            schedulersTemplateLoader.parentValues = new object[] { schedulersTemplate, calendarView, stackLayout, this };
            schedulersTemplateLoader.root = this;
            ((IDataTemplate)schedulersTemplate).LoadTemplate = schedulersTemplateLoader.LoadDataTemplate;
            calendarView.ItemTemplate = schedulersTemplate;

            footerLoader.HorizontalOptions = LayoutOptions.Center;
            footerLoader.Visual = VisualMarker.Material;
            footerLoader.WidthRequest = 30.0;
            footerLoader.Color = (Color)Application.Current.Resources["Primary"];
            footerLoader.VerticalOptions = LayoutOptions.Center;
            calendarView.Footer = footerLoader;

            stackLayout.Children.Add(calendarView);
            this.Content = stackLayout;
        }
    }
}
