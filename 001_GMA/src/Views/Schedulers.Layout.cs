using GMA.Convertors;
using GMA.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace GMA.Views {
    
    public partial class Schedulers : ContentPage {
        
        /// <summary>
        /// These fields are assigned only in InitializeComponent and stay null until it has run.
        /// </summary>
        private Xamarin.Forms.DatePicker DatePicker;
        private Xamarin.Forms.TimePicker TimePicker;
        private Picker ResourcePicker;
        private Label LoadingText;
        private Label NoResult;
        private ListView CalendarView;
        private ActivityIndicator FooterLoader;

        /// <summary>
        /// Builds the page in code. The converter must be in this.Resources before any row is
        /// created, because CreateSchedulerCell fetches it through FindResource, which throws when
        /// the key is missing from both dictionaries.
        /// </summary>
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
            DatePicker = new Xamarin.Forms.DatePicker();
            TimePicker = new Xamarin.Forms.TimePicker();
            ResourcePicker = new Picker();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            Image resourceArrow = new Image();
            LoadingText = new Label();
            NoResult = new Label();
            InfiniteScrollBehavior infiniteScrollBehavior = new InfiniteScrollBehavior();
            // Each row of CalendarView is a card from CreateSchedulerCell.
            DataTemplate schedulersTemplate = new DataTemplate(CreateSchedulerCell);
            FooterLoader = new ActivityIndicator();
            CalendarView = new ListView(ListViewCachingStrategy.RecycleElement);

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

            Grid.SetColumn(DatePicker, 1);
            Grid.SetRow(DatePicker, 1);
            DatePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.DatePicker));
            DatePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            DatePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            DatePicker.DateSelected += this.DatePicker_DateSelected;
            header.Children.Add(DatePicker);

            Grid.SetColumn(TimePicker, 2);
            Grid.SetRow(TimePicker, 1);
            TimePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Xamarin.Forms.TimePicker));
            TimePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            TimePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            TimePicker.PropertyChanged += this.TimePicker_PropertyChanged;
            header.Children.Add(TimePicker);

            ResourcePicker.Visual = VisualMarker.Material;
            Grid.SetRow(ResourcePicker, 2);
            Grid.SetColumnSpan(ResourcePicker, 3);
            ResourcePicker.Title = AppResources.SelectGymResource;
            ResourcePicker.TitleColor = (Color)Application.Current.Resources["Accent"];
            ResourcePicker.BackgroundColor = (Color)Application.Current.Resources["FrameBackgroundColor"];
            ResourcePicker.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            ResourcePicker.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker));
            ResourcePicker.HorizontalTextAlignment = TextAlignment.Start;
            ResourcePicker.SelectedIndexChanged += this.ResourcePicker_SelectedIndexChanged;
            header.Children.Add(ResourcePicker);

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

            LoadingText.Text = AppResources.Loading;
            LoadingText.Margin = new Thickness(0.0, 10.0);
            LoadingText.VerticalTextAlignment = TextAlignment.Center;
            LoadingText.HorizontalTextAlignment = TextAlignment.Center;
            LoadingText.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            stackLayout.Children.Add(LoadingText);

            NoResult.Text = AppResources.NoResult;
            NoResult.Margin = new Thickness(0.0, 10.0);
            NoResult.IsVisible = false;
            NoResult.VerticalTextAlignment = TextAlignment.Center;
            NoResult.HorizontalTextAlignment = TextAlignment.Center;
            NoResult.TextColor = (Color)Application.Current.Resources["Accent"];
            NoResult.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            stackLayout.Children.Add(NoResult);

            CalendarView.BackgroundColor = (Color)Application.Current.Resources["PageBackgroundColor"];
            CalendarView.IsPullToRefreshEnabled = true;
            CalendarView.HasUnevenRows = true;
            CalendarView.SeparatorVisibility = SeparatorVisibility.None;
            CalendarView.Behaviors.Add(infiniteScrollBehavior);
            CalendarView.ItemTemplate = schedulersTemplate;

            FooterLoader.HorizontalOptions = LayoutOptions.Center;
            FooterLoader.Visual = VisualMarker.Material;
            FooterLoader.WidthRequest = 30.0;
            FooterLoader.Color = (Color)Application.Current.Resources["Primary"];
            FooterLoader.VerticalOptions = LayoutOptions.Center;
            CalendarView.Footer = FooterLoader;

            stackLayout.Children.Add(CalendarView);
            this.Content = stackLayout;
        }

        /// <summary>
        /// Builds one card for a scheduled class; every binding path is resolved against the item
        /// the ViewCell is bound to, not against the page.
        /// </summary>
        private ViewCell CreateSchedulerCell()
        {
            // Looked up each time a row is created, in the page dictionary first and then in the
            // application one.
            var primary = (Color)FindResource("Primary");
            var accent = (Color)FindResource("Accent");
            // Orange warning colour, shared by the waiting-list and seat-warning rows.
            var warning = Color.FromHex("#FF9E00");
            // Registered under this key by InitializeComponent. This one instance colors both the
            // status bar and the status text.
            var statusColorConverter = (IValueConverter)FindResource("schedulerBorderColorConverter");
            double small = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Rows 0-10 hold a fixed 20/1 unit layout (rows 1 and 3 are the 1-unit divider rows),
            // and the last row takes the remaining height; the buttons sit in rows 11 and 12,
            // which Grid creates implicitly as auto rows.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Column 0 is the 3-unit status bar, column 1 the icons, and columns 2 and 3 split the
            // rest evenly (45:45 of the 94 star parts).
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });

            var statusBar = new BoxView { WidthRequest = 2d };
            statusBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("status", converter: statusColorConverter));
            Grid.SetColumn(statusBar, 0);
            // The row span of 13 reaches past the 11 defined rows; Grid clamps it, so the bar
            // covers the whole card height.
            Grid.SetRowSpan(statusBar, 13);
            grid.Children.Add(statusBar);

            AddIcon(grid, "肋", 0, primary, small);

            var hoursLabel = new Label { TextColor = accent, FontSize = small };
            hoursLabel.SetBinding(Label.TextProperty, "event_hours");
            Grid.SetColumn(hoursLabel, 2);
            Grid.SetRow(hoursLabel, 0);
            grid.Children.Add(hoursLabel);

            var dateLabel = new Label { TextColor = primary, HorizontalTextAlignment = TextAlignment.End, FontSize = small };
            dateLabel.SetBinding(Label.TextProperty, "event_start_date");
            Grid.SetColumn(dateLabel, 3);
            Grid.SetRow(dateLabel, 0);
            grid.Children.Add(dateLabel);

            AddDivider(grid, 1, 4, primary);

            AddIcon(grid, "\uFE6E", 2, primary, small);
            var titleLabel = AddTextLabel(grid, new Binding("online_title"), 2, 2, small);
            titleLabel.FontAttributes = FontAttributes.Bold;

            AddDivider(grid, 3, 4, primary);

            AddIcon(grid, "\uF1A4", 4, primary, small);
            // Each AppResources format string must hold a {0} placeholder, or the bound value does
            // not appear. The strings are read when the cell is built.
            var resourceLabel = AddTextLabel(grid, new Binding("gym_resource", stringFormat: AppResources.GymResource), 4, 3, small);
            resourceLabel.TextColor = primary;

            AddIcon(grid, "\uF2E6", 5, primary, small);
            AddTextLabel(grid, new Binding("trainer_name", stringFormat: AppResources.Trainer), 5, 2, small);

            AddIcon(grid, "￤", 6, primary, small);
            var statusLabel = AddTextLabel(grid, new Binding("status_labels", stringFormat: AppResources.Status), 6, 2, small);
            // Uses the same status value and converter as the bar, so the text and the bar always
            // share a color.
            statusLabel.SetBinding(Label.TextColorProperty, new Binding("status", converter: statusColorConverter));

            // This divider shares row 3 with the one above and is drawn over it with a span of 3
            // instead of 4.
            AddDivider(grid, 3, 3, primary);

            AddIcon(grid, "\uF199", 7, primary, small);
            AddTextLabel(grid, new Binding("online_total_appointments", stringFormat: AppResources.ReservationCount), 7, 2, small);

            // The seat icon and label are bound to the same flag so they always show or hide
            // together; the waiting-list and warning rows below follow the same rule.
            var seatsIcon = AddIcon(grid, "ﲟ", 8, primary, small);
            seatsIcon.SetBinding(VisualElement.IsVisibleProperty, "display_seats_occupied");
            var seatsLabel = AddTextLabel(grid, new Binding("online_left_appointments", stringFormat: AppResources.LeftSeats), 8, 2, small);
            seatsLabel.StyleId = "equipmentId";
            seatsLabel.SetBinding(VisualElement.IsVisibleProperty, "display_seats_occupied");

            var waitingIcon = AddIcon(grid, "ﲠ", 9, warning, small);
            waitingIcon.SetBinding(VisualElement.IsVisibleProperty, "display_waiting_list_count");
            var waitingLabel = AddTextLabel(grid, new Binding("waiting_list_count", stringFormat: AppResources.WaitingListCount), 9, 2, small);
            waitingLabel.TextColor = warning;
            waitingLabel.SetBinding(VisualElement.IsVisibleProperty, "display_waiting_list_count");

            var warningIcon = AddIcon(grid, "\uF17D", 10, warning, small);
            warningIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowHasSeatWarning");
            // Uses a fixed size of 9 rather than the Small named size, so the warning text can fit
            // on its 20-unit row.
            var warningLabel = AddTextLabel(grid, new Binding("HasSeatWarning"), 10, 2, 9d);
            warningLabel.TextColor = warning;
            warningLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowHasSeatWarning");

            var detailsButton = new Button { Margin = new Thickness(10d, 0d, 0d, 0d), BackgroundColor = Color.RoyalBlue };
            Grid.SetColumn(detailsButton, 1);
            Grid.SetColumnSpan(detailsButton, 2);
            Grid.SetRow(detailsButton, 11);
            // No Command is bound, so the Clicked handlers get the item's value from the button's
            // CommandParameter.
            detailsButton.Clicked += Show_Details_Clicked;
            // The same "description" value is both the command parameter and the button text, the
            // latter passed through the Details format string.
            detailsButton.SetBinding(Button.CommandParameterProperty, "description");
            // ShowDetails only enables or disables the button; the button stays visible either
            // way.
            detailsButton.SetBinding(VisualElement.IsEnabledProperty, "ShowDetails");
            detailsButton.SetBinding(Button.TextProperty, new Binding("description", stringFormat: AppResources.Details));
            grid.Children.Add(detailsButton);

            // The reserve and cancel buttons share column 3 of row 11; only their visibility
            // bindings ("isVisible" and "has_subscribed") keep them from overlapping.
            var reserveButton = new Button { Margin = new Thickness(10d, 0d, 0d, 0d), BackgroundColor = accent, Text = AppResources.AddReservation };
            Grid.SetColumn(reserveButton, 3);
            Grid.SetRow(reserveButton, 11);
            reserveButton.SetBinding(VisualElement.IsVisibleProperty, "isVisible");
            reserveButton.Clicked += AddAttendee;
            reserveButton.SetBinding(Button.CommandParameterProperty, "id");
            reserveButton.SetBinding(VisualElement.IsEnabledProperty, "CanReserve");
            grid.Children.Add(reserveButton);

            var cancelButton = new Button { Margin = new Thickness(10d, 0d, 0d, 0d), Text = AppResources.RemoveReservation };
            Grid.SetColumn(cancelButton, 3);
            Grid.SetRow(cancelButton, 11);
            cancelButton.SetBinding(VisualElement.IsVisibleProperty, "has_subscribed");
            cancelButton.SetBinding(VisualElement.IsEnabledProperty, "CanRemoveAppointment");
            // If the item has no CancelButtonColor property, the binding fails without an error
            // and the button keeps its default background.
            cancelButton.SetBinding(VisualElement.BackgroundColorProperty, "CancelButtonColor");
            cancelButton.Clicked += RemoveAttendee;
            cancelButton.SetBinding(Button.CommandParameterProperty, "id");
            grid.Children.Add(cancelButton);

            var zoomButton = new Button { BackgroundColor = Color.LightBlue, Margin = new Thickness(10d, 0d, 0d, 0d), Text = AppResources.ZoomButtonText };
            Grid.SetColumn(zoomButton, 1);
            Grid.SetColumnSpan(zoomButton, 2);
            Grid.SetRow(zoomButton, 12);
            // The button stays visible for online classes even without a URL, but is then
            // disabled.
            zoomButton.SetBinding(VisualElement.IsEnabledProperty, "hasZoomUrl");
            zoomButton.SetBinding(VisualElement.IsVisibleProperty, "is_online");
            zoomButton.Clicked += ZoomUrlClick;
            zoomButton.SetBinding(Button.CommandParameterProperty, "host_url");
            grid.Children.Add(zoomButton);

            // The check-in QR button takes the zoom button's place for classes that are not
            // online, as showCheckInButton is the opposite of is_online.
            var qrButton = new Button { BackgroundColor = accent, Margin = new Thickness(10d, 0d, 0d, 0d), Text = AppResources.QrCode };
            Grid.SetColumn(qrButton, 1);
            Grid.SetColumnSpan(qrButton, 2);
            Grid.SetRow(qrButton, 12);
            qrButton.SetBinding(VisualElement.IsVisibleProperty, "showCheckInButton");
            qrButton.Clicked += ShowQrCode;
            qrButton.SetBinding(Button.CommandParameterProperty, "qr_code");
            grid.Children.Add(qrButton);

            var stack = new StackLayout();
            stack.Children.Add(grid);

            var frame = new Frame
            {
                HasShadow = true,
                Padding = new Thickness(7d),
                Margin = new Thickness(5d),
                Content = stack
            };

            // The list uses RecycleElement caching, so a cell is reused for other items. Anything
            // that varies per item must come from a binding, because values set directly here stay
            // the same for every item.
            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Places a glyph from the MaterialFontFamily resource in the icon column (column 1) of the
        /// given row and returns the label, so callers can add bindings.
        /// </summary>
        private Label AddIcon(Grid grid, string glyph, int row, Color color, double fontSize)
        {
            var label = new Label
            {
                FontFamily = (OnPlatform<string>)FindResource("MaterialFontFamily"),
                Text = glyph,
                FontSize = fontSize,
                TextColor = color
            };
            // Column 1 is the 4* icon column, next to the status bar.
            Grid.SetColumn(label, 1);
            Grid.SetRow(label, row);
            grid.Children.Add(label);
            return label;
        }

        /// <summary>
        /// Text labels always start in column 2; a span of 2 covers the two text columns, and a
        /// span of 3 reaches past the last column and is clamped by Grid.
        /// </summary>
        private Label AddTextLabel(Grid grid, BindingBase textBinding, int row, int columnSpan, double fontSize)
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Start, FontSize = fontSize };
            label.SetBinding(Label.TextProperty, textBinding);
            Grid.SetColumn(label, 2);
            Grid.SetColumnSpan(label, columnSpan);
            Grid.SetRow(label, row);
            grid.Children.Add(label);
            return label;
        }

        /// <summary>
        /// Dividers start at column 0, so with the 10-unit left margin the line begins just after
        /// the status bar.
        /// </summary>
        private void AddDivider(Grid grid, int row, int columnSpan, Color color)
        {
            // The height of 1 matches the 1-unit rows 1 and 3 that hold the dividers.
            var divider = new BoxView
            {
                Margin = new Thickness(10d, 0d, 0d, 0d),
                BackgroundColor = color,
                HeightRequest = 1d,
                WidthRequest = 1d
            };
            // A span of 4 covers every column, while a span of 3 stops before column 3.
            Grid.SetColumnSpan(divider, columnSpan);
            Grid.SetRow(divider, row);
            grid.Children.Add(divider);
        }

        /// <summary>
        /// Page resources take precedence over application resources; a key present in neither
        /// makes the application dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private object FindResource(string key)
        {
            // A key found in the page dictionary is returned without consulting the application
            // dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
