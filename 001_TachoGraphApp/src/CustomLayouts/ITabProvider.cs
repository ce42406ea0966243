/*
 * Tab contract exposing an image source string, with Preserve keeping its members from linker
 * stripping.
 */
namespace TachoGraphApp.CustomLayouts
{
    using Xamarin.Forms.Internals;

    [Preserve(AllMembers = true)]
    public interface ITabProvider
    {
        string ImageSource { get; set; }
    }
}
