// Stand-in for Rg.Plugins.Popup: a stack of popup pages that the phone (stubs/Phone) shows on top
// of the app's page. Animations are kept as set; the phone does not draw them. A new phone starts
// with an empty stack (Reset).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

[assembly: InternalsVisibleTo("Phone")]

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation { }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public Animations.IPopupAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }
        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        event EventHandler<PopupNavigationEventArgs> Popped;
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; private set; } = new PopupStackNavigation();

        internal static void Reset() => Instance = new PopupStackNavigation();

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

        sealed class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack;

            public event EventHandler<PopupNavigationEventArgs> Popped;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // A page already on the stack is added again here, where the library's PushAsync
                // throws InvalidOperationException.
                stack.Add(page);
                return Task.CompletedTask;
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                // A page that is not on the stack is ignored here, where the library's
                // RemovePageAsync throws InvalidOperationException.
                if (stack.Remove(page))
                    Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
                return Task.CompletedTask;
            }

            /// <summary>
            /// An empty stack gives a finished task here, where the library's PopAsync throws
            /// IndexOutOfRangeException.
            /// </summary>
            public Task PopAsync(bool animate = true) =>
                stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(stack[stack.Count - 1], animate);
        }
    }
}
