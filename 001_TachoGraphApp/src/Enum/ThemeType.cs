/*
 * Concrete theme, matching ThemeMode's LIGHT 0 and DARK 1 but without AUTO.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum ThemeType
    {
        LIGHT = 0,
        DARK = 1
    }
}
