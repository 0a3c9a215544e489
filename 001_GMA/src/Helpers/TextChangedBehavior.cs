/*
 * Turns every text change in a search bar into a run of its SearchCommand with the new text, so
 * searching happens as the user types instead of on submit.
 */
using Xamarin.Forms;

namespace GMA.Helpers
{
    public class TextChangedBehavior : Behavior<SearchBar>
    {
        protected override void OnAttachedTo(SearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += Bindable_TextChanged;
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unhooking here stops the handler from firing for a bar the behavior is no longer
            // attached to.
            bindable.TextChanged -= Bindable_TextChanged;
        }
        void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBar = (SearchBar)sender;
            searchBar.SearchCommand?.Execute(e.NewTextValue);
        }
    }
}
