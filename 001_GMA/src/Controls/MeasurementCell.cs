/*
 * Builds a measurement card in code and shows the measurement given to it. A Grid of labels sits
 * in a StackLayout, then a Frame, then an outer Grid that becomes Content. Setting Measurement
 * makes it the BindingContext of Content, so every label reads its path from that object. A tap on
 * the Frame raises OpenMeasurement with the cell as sender. The change handler uses Content, so it
 * relies on the constructor having set Content first.
 */
using System;
using GMA.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GMA.Controls
{
    /// <summary>
    /// One measurement card, built in code rather than XAML. It shows the measurement it is given
    /// and raises OpenMeasurement when the card is tapped.
    /// </summary>
    public class MeasurementCell : ContentView
    {
        /// <summary>
        /// The change handler runs when the stored value changes. The default is null, so nothing
        /// is bound until a measurement is set. Because the context is set on Content directly, the
        /// labels follow Measurement and not the cell's own inherited BindingContext.
        /// </summary>
        public static readonly BindableProperty MeasurementProperty = BindableProperty.Create(nameof(Measurement), typeof(Measurement), typeof(MeasurementCell),
            propertyChanged: (bindable, oldValue, newValue) => ((MeasurementCell)bindable).Content.BindingContext = newValue);

        /// <summary>
        /// Bindings that target MeasurementProperty call SetValue directly and skip this setter, so
        /// any logic that must run on change belongs in the propertyChanged handler above.
        /// </summary>
        public Measurement Measurement
        {
            get { return (Measurement)GetValue(MeasurementProperty); }
            set { SetValue(MeasurementProperty, value); }
        }

        /// <summary>
        /// Subscribers get the cell as sender and read its Measurement to learn which card was
        /// tapped. EventArgs.Empty carries nothing.
        /// </summary>
        public event EventHandler OpenMeasurement;

        /// <summary>
        /// Every binding path is a lowercase property name of the measurement, and a wrong path
        /// leaves the label empty without raising an error.
        /// </summary>
        public MeasurementCell()
        {
            // Three rows are declared: 20 units for the header, 1 for the divider and 20 for the
            // first value. The star columns split free width 10:50:40, so 200 free units give 20,
            // 100 and 80. Rows 3 to 17 used below are not declared here, so their heights are not
            // set by these definitions.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition{Height = new GridLength(20)},
                    new RowDefinition{Height = new GridLength(1)},
                    new RowDefinition{Height = new GridLength(20)},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(10, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(50, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(40, GridUnitType.Star)},
                },
            };
            // Each resource lookup needs Application.Current to exist with these keys. The cast
            // means MaterialFontFamily must hold an OnPlatform<string>, not a plain string.
            var icon = new Label
            {
                FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"],
                Text = "\uf5a1",
                FontSize = 20,
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Row 0 and column 0 are where the icon would go anyway. The header text below also
            // starts in column 0, so the two overlap: the icon is start-aligned and the text is
            // centred across columns 0 and 1.
            Grid.SetColumnSpan(icon, 1);
            Grid.SetRow(icon, 0);
            grid.Children.Add(icon);
            var line = new BoxView
            {
                BackgroundColor = (Color)Application.Current.Resources["Primary"],
                HeightRequest = 1,
                WidthRequest = 1,
            };
            // The divider spans all three columns in the 1-unit row, so it draws a full-width rule
            // under the header.
            Grid.SetColumnSpan(line, 3);
            Grid.SetRow(line, 1);
            grid.Children.Add(line);
            var Created = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The translated text is used as the String.Format pattern for created_at. It needs a
            // {0} placeholder, or the label shows the caption without the date.
            Created.SetBinding(Label.TextProperty, "created_at", stringFormat: (string)new Helpers.TranslateExtension
            {
                Text = "MeasurementCreatedAt",
            }.ProvideValue(null));
            // A span of 2 from column 0 covers the 10 and 50 star columns, which leaves column 2
            // for the age.
            Grid.SetColumnSpan(Created, 2);
            Grid.SetRow(Created, 0);
            grid.Children.Add(Created);
            var Age = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The translated text is the format for age, so it also needs a {0} placeholder.
            Age.SetBinding(Label.TextProperty, "age", stringFormat: (string)new Helpers.TranslateExtension
            {
                Text = "MeasurementAge",
            }.ProvideValue(null));
            // Add(view, left, top) takes the column first, so this is column 2, row 0: the
            // header's right end, with End alignment.
            grid.Children.Add(Age, 2, 0);
            // From here on each value gets its own row in column 0, spanning all three columns.
            // Weight starts at row 2 and metabolic age ends at row 17, so there are sixteen rows.
            // These labels have no string format and show the bound value with no caption.
            var Weight = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Weight.SetBinding(Label.TextProperty, "weight");
            // Column 0, row 2, which is the last declared 20-unit row.
            grid.Children.Add(Weight, 0, 2);
            Grid.SetColumnSpan(Weight, 3);

            // This local named Height hides the view's inherited Height property for the rest of
            // the constructor. There, Height means this label.
            var Height = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Height.SetBinding(Label.TextProperty, "height");
            grid.Children.Add(Height, 0, 3);
            Grid.SetColumnSpan(Height, 3);
            var BPS = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Each path must match a public property of the Measurement type exactly, letter case
            // included.
            BPS.SetBinding(Label.TextProperty, "blood_pressure_systolic");
            grid.Children.Add(BPS, 0, 4);
            Grid.SetColumnSpan(BPS, 3);
            var BPD = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            BPD.SetBinding(Label.TextProperty, "blood_pressure_diastolic");
            // The pattern continues one row down, with the row number equal to the previous
            // label's plus one. Adding a value means taking the next free row, 18.
            grid.Children.Add(BPD, 0, 5);
            Grid.SetColumnSpan(BPD, 3);
            var HR = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            HR.SetBinding(Label.TextProperty, "heart_rate");
            grid.Children.Add(HR, 0, 6);
            Grid.SetColumnSpan(HR, 3);
            var Shoulders = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Shoulders.SetBinding(Label.TextProperty, "shoulders");
            grid.Children.Add(Shoulders, 0, 7);
            Grid.SetColumnSpan(Shoulders, 3);
            var Bust = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Bust.SetBinding(Label.TextProperty, "bust");
            grid.Children.Add(Bust, 0, 8);
            Grid.SetColumnSpan(Bust, 3);
            var Arm = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Arm.SetBinding(Label.TextProperty, "arm");
            grid.Children.Add(Arm, 0, 9);
            Grid.SetColumnSpan(Arm, 3);
            var BF = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The body_fat label sits at row 10, between arm and body_mass_index.
            BF.SetBinding(Label.TextProperty, "body_fat");
            grid.Children.Add(BF, 0, 10);
            Grid.SetColumnSpan(BF, 3);
            var BMI = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            BMI.SetBinding(Label.TextProperty, "body_mass_index");
            grid.Children.Add(BMI, 0, 11);
            Grid.SetColumnSpan(BMI, 3);
            var Waist = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Waist.SetBinding(Label.TextProperty, "waist");
            grid.Children.Add(Waist, 0, 12);
            Grid.SetColumnSpan(Waist, 3);
            var Thigh = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Thigh.SetBinding(Label.TextProperty, "thigh");
            grid.Children.Add(Thigh, 0, 13);
            Grid.SetColumnSpan(Thigh, 3);
            var Buttock = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Buttock.SetBinding(Label.TextProperty, "buttock");
            grid.Children.Add(Buttock, 0, 14);
            Grid.SetColumnSpan(Buttock, 3);
            var MARB = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            MARB.SetBinding(Label.TextProperty, "metabolic_active_rate");
            grid.Children.Add(MARB, 0, 15);
            Grid.SetColumnSpan(MARB, 3);
            var MBR = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The path is written exactly as the property is named. Changing its spelling here
            // alone leaves the label empty.
            MBR.SetBinding(Label.TextProperty, "metabolic_baze_rate");
            grid.Children.Add(MBR, 0, 16);
            Grid.SetColumnSpan(MBR, 3);
            var MA = new Label
            {
                TextColor = (Color)Application.Current.Resources["PrimaryTextColor"],
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            MA.SetBinding(Label.TextProperty, "metabolic_age");
            // Row 17 is the last row used, so this label is the bottom of the card.
            grid.Children.Add(MA, 0, 17);
            Grid.SetColumnSpan(MA, 3);
            // The stack holds only the grid, so the grid's measured height sets the card's height.
            var stack = new StackLayout
            {
                Children = { grid }
            };
            // The 5-unit margin lies outside the Frame, so taps there fall outside the gesture
            // recognizer added below.
            var frame = new Frame
            {
                HasShadow = true,
                Margin = 5d,
                BorderColor = Color.FromHex("#B7B6B6"),
                Content = stack,
            };
            // The outer Grid wraps the Frame and is what becomes Content. The Measurement handler
            // sets its BindingContext, which flows down through the Frame and stack to every
            // label.
            var cellGrid = new Grid
            {
                Children = { frame }
            };
            // Sets a row on cellGrid, but cellGrid is the Content of the card rather than the
            // child of a Grid, so the row has no effect on layout.
            Grid.SetRow(cellGrid, 1);
            // The recognizer is on the Frame and not the cell. With no subscriber, the ?. call
            // skips the invoke and a tap does nothing.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OpenMeasurement?.Invoke(this, EventArgs.Empty);
            frame.GestureRecognizers.Add(tap);
            // Every card gets the same StyleId, so it does not tell one card from another.
            frame.StyleId = "measurement";
            // Content must be set here before Measurement can be assigned, because the change
            // handler dereferences Content.
            Content = cellGrid;
            // Gives the cell a new, empty name scope of its own. No element built here registers a
            // name in it.
            NameScope.SetNameScope(this, new NameScope());
        }
    }
}
