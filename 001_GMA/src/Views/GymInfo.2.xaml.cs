using GMA.Helpers;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GymInfo : ContentPage
    {
        private CircleImage gym_logo;
        private Entry gym_email;
        private Entry gym_phone;
        private Entry gym_address;
        private Entry gym_city;
        private Entry gym_county;
        private Button gym_web_address;
        private Button facebook_url;
        private Frame ClosedPeriodSection;
        private ListView closed_period;
        private ListView gym_opening_hours;

        public GymInfo()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BackgroundColor = Resource<Color>("PageBackgroundColor");
            Visual = VisualMarker.Material;
            BackgroundImageSource = ImageSource.FromFile("main_page_bg.jpg");

            var content = new StackLayout();

            gym_logo = new CircleImage
            {
                BorderThickness = 1f,
                Margin = new Thickness(5),
                BorderColor = Color.DarkGray,
                WidthRequest = 150,
                HeightRequest = 150,
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(gym_logo, new Rectangle(0.5, 10, 100, 100));
            AbsoluteLayout.SetLayoutFlags(gym_logo, AbsoluteLayoutFlags.XProportional);
            content.Children.Add(gym_logo);

            gym_email = CreateInfoEntry("Email");
            gym_phone = CreateInfoEntry("Phone");
            gym_address = CreateInfoEntry("Address");
            gym_city = CreateInfoEntry("City");
            gym_county = CreateInfoEntry("County");

            gym_web_address = new Button
            {
                BackgroundColor = Resource<Color>("Accent"),
                Text = Translate("Web"),
                CommandParameter = ""
            };
            gym_web_address.Clicked += gym_web_address_Clicked;

            facebook_url = new Button
            {
                Margin = new Thickness(0, 10),
                Text = Translate("FacebookUrl"),
                BackgroundColor = Resource<Color>("Primary"),
                CommandParameter = ""
            };
            facebook_url.Clicked += facebook_url_Clicked;

            var detailsGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(60) }
                }
            };
            detailsGrid.Children.Add(CreateRow(0, gym_email));
            detailsGrid.Children.Add(CreateRow(1, gym_phone));
            detailsGrid.Children.Add(CreateRow(2, gym_address));
            detailsGrid.Children.Add(CreateRow(3, gym_city));
            detailsGrid.Children.Add(CreateRow(4, gym_county));
            detailsGrid.Children.Add(CreateRow(5, gym_web_address));
            detailsGrid.Children.Add(CreateRow(6, facebook_url));

            content.Children.Add(new Frame
            {
                Margin = new Thickness(5),
                CornerRadius = 5f,
                HasShadow = true,
                IsVisible = true,
                Content = detailsGrid
            });

            closed_period = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(closed_period, 1);
            var closedPeriodTemplate = new ClosedPeriodTemplate { root = this };
            closed_period.ItemTemplate = new DataTemplate(closedPeriodTemplate.LoadDataTemplate);

            var closedPeriodGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition { Height = new GridLength(220) }
                }
            };
            closedPeriodGrid.Children.Add(CreateTitle("ClosedPeriod"));
            closedPeriodGrid.Children.Add(closed_period);

            var closedPeriodLayout = new StackLayout();
            closedPeriodLayout.Children.Add(closedPeriodGrid);

            ClosedPeriodSection = new Frame
            {
                Margin = new Thickness(5),
                CornerRadius = 5f,
                HasShadow = true,
                IsVisible = false,
                Content = closedPeriodLayout
            };
            content.Children.Add(ClosedPeriodSection);

            gym_opening_hours = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(gym_opening_hours, 1);
            var openingHoursTemplate = new OpeningHoursTemplate { root = this };
            gym_opening_hours.ItemTemplate = new DataTemplate(openingHoursTemplate.LoadDataTemplate);

            var openingHoursGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(560) }
                }
            };
            openingHoursGrid.Children.Add(CreateTitle("OpeningHours"));
            openingHoursGrid.Children.Add(gym_opening_hours);

            content.Children.Add(new Frame
            {
                Margin = new Thickness(5),
                CornerRadius = 5f,
                HasShadow = true,
                IsVisible = true,
                Content = openingHoursGrid
            });

            Content = new ScrollView { Content = content };
        }

        /// <summary>
        /// Entries are read-only, so the translated placeholder serves as the field label until
        /// text is set.
        /// </summary>
        private static Entry CreateInfoEntry(string placeholderKey)
        {
            return new Entry
            {
                Placeholder = Translate(placeholderKey),
                PlaceholderColor = Resource<Color>("PrimaryTextColor"),
                TextColor = Resource<Color>("PrimaryTextColor"),
                BackgroundColor = Resource<Color>("FrameBackgroundColor"),
                IsReadOnly = true
            };
        }

        private static Grid CreateRow(int row, View view)
        {
            var layout = new StackLayout { Padding = new Thickness(5) };
            layout.Children.Add(view);

            var grid = new Grid();
            // The row is set on the wrapper grid, not on the view, because the wrapper is what the
            // caller adds to the details grid.
            Grid.SetRow(grid, row);
            grid.Children.Add(layout);
            return grid;
        }

        private static Label CreateTitle(string textKey)
        {
            var label = new Label
            {
                Text = Translate(textKey),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The title takes row 0, and each list is placed in row 1 beneath it.
            Grid.SetRow(label, 0);
            return label;
        }

        private static string Translate(string key)
        {
            // No service provider is passed; the translated text is looked up from the key alone.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T Resource<T>(string key)
        {
            // A missing key or a value of another type throws here, so every key used on this page
            // must exist in the application resources.
            return (T)Application.Current.Resources[key];
        }
    }
}
