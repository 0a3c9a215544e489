using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GymInfo : ContentPage
    {
        public GymInfo ()
        {
			InitializeComponent();
		}

        /// <summary>
        /// Builds one opening-hours card per item. Bindings are by the names "color", "dayName" and
        /// "hours", so each item must expose those exact property names or the labels stay blank.
        /// </summary>
        private DataTemplate CreateOpeningHoursTemplate()
        {
			// The factory runs once per realized cell, so every card gets its own controls rather
			// than sharing one set.
			return new DataTemplate(() =>
			{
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
					FontFamily = FindResource("MaterialFontFamily") as string,
					Text = "免",
					FontSize = 20,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				// Only the colour is bound; the glyph text is the same on every card.
				iconLabel.SetBinding(Label.TextColorProperty, "color");
				Grid.SetColumn(iconLabel, 0);
				Grid.SetRow(iconLabel, 0);
				grid.Children.Add(iconLabel);

				var dayLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					VerticalTextAlignment = TextAlignment.Center
				};
				dayLabel.SetBinding(Label.TextProperty, "dayName");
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
			});
		}

        /// <summary>
        /// Page resources are searched before application resources, so a page-level key with the
        /// same name wins.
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
