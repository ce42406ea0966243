/*
 * Platform contract that draws a badge with the given text and colours on a page's toolbar item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.DependencyInterfaces
{
    [Preserve(AllMembers = true)]
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
