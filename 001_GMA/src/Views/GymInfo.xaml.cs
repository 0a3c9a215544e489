/*
 * Builds a gym information page entirely in code and fills it from two REST calls. The constructor
 * lays out a logo, read-only contact fields, two link buttons and two list cards, then starts
 * GetGymInfo. GetGymInfo fills the fields, shows each link button only when it has a URL, and
 * binds the opening-hours and closed-period lists. Opening hours arrive as JSON text, which
 * GetOpeninHoursList turns into per-day rows carrying a localized day name, display text and
 * colour. A shared card template binds those rows by property name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GMA.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GMA.ViewModels;
using GMA.Api;
using GMA.Models;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GMA.Helpers;
using ImageCircle.Forms.Plugin.Abstractions;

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
            // InitializeComponent has to run first because GetGymInfo writes into the controls it
            // creates. The constructor does not wait for the load, so the page can appear before
            // its fields are filled.
            GetGymInfo();
        }
        public async Task GetGymInfo()
        {
            var gym_info = await RESTApi.GetGymInfo();

            Title = gym_info.gym_name;
            gym_email.Text = gym_info.email;
            gym_address.Text = gym_info.address;
            gym_city.Text = gym_info.city;
            gym_county.Text = gym_info.county;
            gym_phone.Text = gym_info.phone;
            // Each URL is stored on its own button so the click handlers can read it back from the
            // sender.
            gym_web_address.CommandParameter = gym_info.web_address;
            facebook_url.CommandParameter = gym_info.facebook_url;

            //Web site and Facebook url
            if(gym_info.web_address!=null && gym_info.web_address != "")
            {
                gym_web_address.IsVisible = true;
            }
            else
            {
                gym_web_address.IsVisible = false;
            }

            if (gym_info.facebook_url != null && gym_info.facebook_url != "")
            {
                facebook_url.IsVisible = true;
            }
            else
            {
                facebook_url.IsVisible = false;
            }

            // The logo field holds only a path, which is appended to a fixed image base address.
            gym_logo.Source = "https://images.sample-club.example/" + gym_info.logo;


            // The opening hours come as a JSON string and must be parsed into row objects before
            // the list can bind them.
            gym_opening_hours.ItemsSource = GetOpeninHoursList(gym_info.opening_hours); 
            var gym_closed_period = await RESTApi.GetClosedPeriods();
            // The closed-period section stays hidden, as InitializeComponent leaves it, when the
            // list is empty; only a non-empty list makes it visible.
            if(gym_closed_period.Count>0)
            {
                ClosedPeriodSection.IsVisible = true;
                closed_period.ItemsSource = gym_closed_period;
            }
        }

        /// <summary>
        /// Parses the JSON list and decorates each entry for display. For example, an active second
        /// entry with timeFrom "08:00" and timeTill "20:00" gets the Tuesday name, hours
        /// "08:00-20:00" and colour "Green". An inactive entry gets the localized Closed text and
        /// "Red".
        /// </summary>
        public List<GymOpeningHours> GetOpeninHoursList(string gym_opening_hours)
        {
            var gymOpeninHours = JsonConvert.DeserializeObject<List<GymOpeningHours>>(gym_opening_hours);
            int i = 0;
            string[] weekDays = { AppResources.Monday, AppResources.Tuesday, AppResources.Wednesday, AppResources.Thursday, AppResources.Friday, AppResources.Saturday, AppResources.Sunday };
     
            foreach (var day in gymOpeninHours)
            {
                // The day name comes from the entry's position in the list, not from any field of
                // the entry, so the list is taken to run from Monday onward.
                day.dayName = weekDays[i];
                if (day.isActive)
                {
                    day.hours = day.timeFrom + "-" + day.timeTill;
                    day.color = "Green";
                }
                else 
                {
                    day.hours = AppResources.Closed;
                    day.color = "Red";
                }
                i++;
            }
            return gymOpeninHours;
        }

        public async void facebook_url_Clicked(object sender, EventArgs e)
        {
            // Both handlers have the same body. Casting the sender lets each one open the URL
            // stored on its own button.
            await Browser.OpenAsync(((Button)sender).CommandParameter.ToString());
        }

      
        public async void gym_web_address_Clicked(object sender, EventArgs e)
        {
            await Browser.OpenAsync(((Button)sender).CommandParameter.ToString());
        }

        /// <summary>
        /// Builds the whole view tree in this order: logo, details card, closed-period card,
        /// opening-hours card, all inside a ScrollView. The closed-period card starts hidden.
        /// </summary>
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
        /// The fields are read-only, so they only display gym data. The translated placeholder
        /// shows while a field is still empty.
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

        /// <summary>
        /// Wraps the view in a padded StackLayout inside a one-cell Grid. The row is set on that
        /// outer grid so the parent details grid places it.
        /// </summary>
        private static Grid CreateRow(int row, View view)
        {
            var layout = new StackLayout { Padding = new Thickness(5) };
            layout.Children.Add(view);

            var grid = new Grid();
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
            // In both list grids, row 0 holds the title and row 1 holds the ListView.
            Grid.SetRow(label, 0);
            return label;
        }

        private static string Translate(string key)
        {
            // Uses the translation markup extension outside XAML by calling ProvideValue directly
            // with no service provider, which yields the localized string for the key.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T Resource<T>(string key)
        {
            // The key must exist in the application resources, and its value must be of type T for
            // the cast to succeed.
            return (T)Application.Current.Resources[key];
        }

        private class OpeningHoursTemplate
        {
            /// <summary>
            /// The page sets this so the template can look up the icon font through the page's
            /// FindResource.
            /// </summary>
            internal GymInfo root;

            /// <summary>
            /// The binding path for the middle label. The closed-period subclass overrides only
            /// this to reuse the same card layout.
            /// </summary>
            protected virtual string TitlePath => "dayName";

            /// <summary>
            /// Returns a ViewCell, typed as object so it can serve as the template-loading delegate.
            /// The factory runs once per realized cell, so every card gets its own controls rather
            /// than sharing one set.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The star widths of 10, 50 and 40 give the icon, the name and the hours one
                // tenth, one half and two fifths of the row width.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                    }
                };

                var iconLabel = new Label
                {
                    // The resource is an OnPlatform<string>, which converts to the platform's font name.
                    FontFamily = (OnPlatform<string>)root.FindResource("MaterialFontFamily"),
                    Text = "免",
                    FontSize = 20,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The icon takes its colour from each item's color property.
                iconLabel.SetBinding(Label.TextColorProperty, "color");
                Grid.SetColumn(iconLabel, 0);
                Grid.SetRow(iconLabel, 0);
                grid.Children.Add(iconLabel);

                var dayLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Center
                };
                dayLabel.SetBinding(Label.TextProperty, TitlePath);
                Grid.SetColumn(dayLabel, 1);
                Grid.SetRow(dayLabel, 0);
                grid.Children.Add(dayLabel);

                var hoursLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End
                };
                hoursLabel.SetBinding(Label.TextProperty, "hours");
                // The hours take the row's colour too: green when open, red when closed.
                hoursLabel.SetBinding(Label.TextColorProperty, "color");
                Grid.SetColumn(hoursLabel, 2);
                Grid.SetRow(hoursLabel, 0);
                grid.Children.Add(hoursLabel);

                var stack = new StackLayout();
                stack.Children.Add(grid);

                var frame = new Frame
                {
                    Margin = new Thickness(5),
                    BorderColor = Color.DarkGray,
                    CornerRadius = 25,
                    HasShadow = true,
                    IsClippedToBounds = true,
                    Content = stack
                };

                return new ViewCell { View = frame };
            }
        }

        /// <summary>
        /// The same card for a closed period, bound by "color", "PeriodTitle" and "hours".
        /// </summary>
        private sealed class ClosedPeriodTemplate : OpeningHoursTemplate
        {
            protected override string TitlePath => "PeriodTitle";
        }

        /// <summary>
        /// Checks the page's own resources first, then the application resources. Returns null when
        /// neither holds the key or when there is no current application.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
