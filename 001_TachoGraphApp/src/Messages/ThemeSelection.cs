/*
 * Declares no members at all, not even an explicit constructor.
 */
namespace TachoGraphApp.Messages
{
    public class ThemeSelection
    {
    }
}
