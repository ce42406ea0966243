// Stand-in for the Rg.Plugins.Popup package (not served here): a popup page and a real stack of
// popups over the application's pages, with the INavigation extensions the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// The platform part: the activity hands its back press to the popups first.
    /// </summary>
    public static class Popup
    {
        /// <summary>The popups are shown by the host's screen; nothing to keep from the activity.</summary>
        public static void Init(object context, object bundle)
        {
        }

        /// <summary>
        /// With a popup shown, the top popup gets the back press and true is returned (the caller
        /// closes it); otherwise backPressedHandler runs and false is returned.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = Services.PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top != null)
            {
                top.SendBackButtonPressed();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        class PopupStackNavigation : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack { get { lock (stack) return stack.ToList(); } }

            // The stack changes at the call, as the package's does; the page comes and goes on the
            // main thread.
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                lock (stack) stack.Add(page);
                return Device.InvokeOnMainThreadAsync(() =>
                {
                    page.Parent = Application.Current;
                    page.SendAppearing();
                });
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage top;
                lock (stack) top = stack.LastOrDefault();
                return top == null ? Task.CompletedTask : RemovePageAsync(top, animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                foreach (var page in PopupStack.Reverse())
                    await RemovePageAsync(page, animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                bool removed;
                lock (stack) removed = stack.Remove(page);
                if (!removed) return Task.CompletedTask;
                return Device.InvokeOnMainThreadAsync(() =>
                {
                    page.SendDisappearing();
                    page.Parent = null;
                });
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync(animate);
    }
}
