/*
 * Two tab indicator styles, Underline 0 and Traditional 1, kept from linker stripping.
 */
namespace TachoGraphApp.CustomLayouts
{
    using Xamarin.Forms.Internals;

    [Preserve(AllMembers = true)]
    public enum TabIndicatorStyle
    {
        Underline,
        Traditional
    }
}
