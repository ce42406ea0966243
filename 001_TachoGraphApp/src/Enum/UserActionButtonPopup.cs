/*
 * Button choices for a user action popup, from YES 0 to GOTIT 4.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum UserActionButtonPopup
    {
        YES,
        NO,
        CANCEL,
        BUYNOW,
        GOTIT
    }
}
