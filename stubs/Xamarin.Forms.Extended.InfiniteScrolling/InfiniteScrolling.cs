// Stand-in for Xamarin.Forms.Extended.InfiniteScrolling: a collection that loads its next page on
// demand, and a ListView behavior that asks for it when the last row appears.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Forms.Extended
{
    public interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        public Func<bool> OnCanLoadMore { get; set; }

        /// <summary>
        /// Changes to IsLoadingMore raise no PropertyChanged here, so a binding to it does not
        /// update; the library's collection notifies on each change.
        /// </summary>
        public bool IsLoadingMore { get; private set; }

        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null)
                return;
            IsLoadingMore = true;
            try
            {
                var items = await OnLoadMore();
                if (items != null)
                    AddRange(items);
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        ListView view;

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (view?.ItemsSource is IInfiniteScrollLoader loader && view.ItemsSource is System.Collections.IList items
                && items.Count > 0 && Equals(items[items.Count - 1], e.Item) && loader.CanLoadMore)
                await loader.LoadMoreAsync();
        }
    }
}
