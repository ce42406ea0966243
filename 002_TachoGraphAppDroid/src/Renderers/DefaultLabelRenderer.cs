/*
 * Subclasses the stock Android label renderer without changes and registers it with
 * DependencyService rather than as an exported renderer.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using TachoGraphApp.Droid.Renderers;

[assembly: Dependency(typeof(DefaultLabelRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class DefaultLabelRenderer : LabelRenderer
    {
        public DefaultLabelRenderer(Context context) : base(context)
        {
        }
    }
}
