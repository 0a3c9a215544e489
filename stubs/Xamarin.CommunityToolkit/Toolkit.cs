// Stand-in for Xamarin.CommunityToolkit: its initializer and the Expander view, whose header
// toggles IsExpanded on a tap and which shows what its ContentTemplate makes while expanded.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).Build());

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).Build());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Build());

        /// <summary>
        /// The four animation settings are only stored: expanding and collapsing happen at once
        /// here, where the toolkit animates them with these lengths and easings.
        /// </summary>
        public static readonly BindableProperty ExpandAnimationLengthProperty = BindableProperty.Create(nameof(ExpandAnimationLength), typeof(uint), typeof(Expander), 250u);
        public static readonly BindableProperty CollapseAnimationLengthProperty = BindableProperty.Create(nameof(CollapseAnimationLength), typeof(uint), typeof(Expander), 250u);
        public static readonly BindableProperty ExpandAnimationEasingProperty = BindableProperty.Create(nameof(ExpandAnimationEasing), typeof(Easing), typeof(Expander));
        public static readonly BindableProperty CollapseAnimationEasingProperty = BindableProperty.Create(nameof(CollapseAnimationEasing), typeof(Easing), typeof(Expander));

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        View expandedContent;

        public Expander() => base.Content = layout;

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public uint ExpandAnimationLength { get => (uint)GetValue(ExpandAnimationLengthProperty); set => SetValue(ExpandAnimationLengthProperty, value); }
        public uint CollapseAnimationLength { get => (uint)GetValue(CollapseAnimationLengthProperty); set => SetValue(CollapseAnimationLengthProperty, value); }
        public Easing ExpandAnimationEasing { get => (Easing)GetValue(ExpandAnimationEasingProperty); set => SetValue(ExpandAnimationEasingProperty, value); }
        public Easing CollapseAnimationEasing { get => (Easing)GetValue(CollapseAnimationEasingProperty); set => SetValue(CollapseAnimationEasingProperty, value); }

        void Build()
        {
            layout.Children.Clear();
            if (Header != null)
            {
                // A header that already has any gesture recognizer gets no toggle here, unlike the
                // toolkit, which adds its tap recognizer to every header.
                if (Header.GestureRecognizers.Count == 0)
                    Header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
                layout.Children.Add(Header);
            }
            if (IsExpanded && ContentTemplate != null)
            {
                expandedContent = expandedContent ?? (View)ContentTemplate.CreateContent();
                layout.Children.Add(expandedContent);
            }
        }
    }
}
