/*
 * Theme setting; unlike ThemeType it adds AUTO as 2.
 */
namespace TachoGraphApp.Enum
{
    public enum ThemeMode
    {
        LIGHT = 0,
        DARK = 1,
        AUTO = 2
    }
}
