/*
 * Returns the Xamarin.Forms Android renderer for an element, creating one against the current
 * activity and attaching it when the element has none yet, so later lookups get the same renderer.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TachoGraphApp.Droid.DependencyImplement
{
    internal static class PlatformExtension
    {
        public static IVisualElementRenderer GetOrCreateRenderer(this VisualElement bindable)
        {
            var renderer = Platform.GetRenderer(bindable);

            if (renderer == null)
            {
                renderer = Platform.CreateRendererWithContext(bindable,Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
                Platform.SetRenderer(bindable, renderer);
            }

            return renderer;
        }
    }
}
